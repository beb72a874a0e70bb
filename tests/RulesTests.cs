/*
 * Plays short matches on level World 1/02 set up by MatchTests.Play, forces events, and checks the
 * resulting mole, score, award, audio and frontend state. The events include collected power-ups,
 * explosions, rule-specific round ends, pause input and debug keys. Collect skips movement by
 * dropping a power-up and forcing a chosen mole to take it. Idle counts power-ups lying unclaimed,
 * so a before and after count shows new drops. Most tests advance 1.1 s before acting, and the
 * round tests step until DiggingGame.GameState reaches a named phase, with a time limit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Branorio.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Moles.Frontend;
using Xunit;
using H = Moles.Mole.PlayMode;
using FE = Moles.Frontend.FEMenuSystem.FEState;
using CT = Moles.Collider.CollisionType;
using PT = Moles.Powerup.Type;

namespace Moles.Tests
{
    public class RulesTests
    {
        static Powerup Collect(DiggingGame game, Mole mole, PT type)
        {
            // Returns the power-up so callers can inspect it, though most tests only check its
            // effect on the mole.
            Powerup p = game.DropPowerup(type);
            p.ForceCollect(mole);
            return p;
        }

        static int Idle(DiggingGame game, PT type)
        {
            // Matches both the kIdle state and the type, so power-ups already held or of other
            // types do not count.
            return Peek.Get<Powerup[]>(game, "m_powerups").Count(p => p.m_state == Powerup.State.kIdle && p.TheType == type);
        }

        [Fact]
        public void SpeedConversionQuestionMarkAndHolyMolyPowerups()
        {
            Harness.Run(g =>
            {
                // A fresh AwardProgress makes the unlock asserts below depend only on this test.
                Awards.m_awardProgress = new AwardProgress();
                DiggingGame game = MatchTests.Play(g, "World 1/02", DiggingGame.Rules.kFirstToN, 5, H.kHuman, H.kHuman, H.kHuman, H.kNotPlaying);
                Mole[] moles = game.m_moles;
                g.Seconds(1.1f);

                // Debug keys NumPad 1-9 drop each type.
                int before = Idle(game, PT.kSpeedUp);
                // Hold with no keys releases NumPad1 after one step, so exactly one drop is
                // expected.
                TestGame.Hold(Keys.NumPad1);
                g.Step();
                TestGame.Hold();
                Assert.Equal(before + 1, Idle(game, PT.kSpeedUp));

                // Two speed-downs give 37.5, which is 150 halved twice, and unlock Slowly Moley.
                Collect(game, moles[1], PT.kSpeedDown);
                Collect(game, moles[1], PT.kSpeedDown);
                Assert.Equal(37.5f, moles[1].m_vel.Length(), 1);
                Assert.False(Awards.IsLocked(Awards.AwardName.kSlowlyMoley));
                // After 2.1 s the effect has expired, the power-up slot is empty and the base
                // speed of 150 returns.
                g.Seconds(2.1f);
                Assert.Null(moles[1].m_powerup);
                Assert.Equal(150, moles[1].m_vel.Length(), 1);

                // Conversion makes mole 2's digging sprite use mole 1's own texture, checked by
                // reference.
                Collect(game, moles[1], PT.kConversion);
                object tex = Peek.Get<object>(moles[1], "m_myMoleTex");
                Assert.Same(tex, Peek.Get<object>(Peek.Get<AnimatedSprite>(moles[2], "m_diggingSprite"), "m_texture"));

                // A question mark is swapped for some other type as it is collected, so the held
                // type is never kQuestionMark.
                Collect(game, moles[2], PT.kQuestionMark);
                Assert.NotEqual(PT.kQuestionMark, moles[2].m_powerup.TheType);

                // Holy Moly rains power-ups while it lasts.
                int dropped = Peek.Get<Powerup[]>(game, "m_powerups").Count(p => p.m_state == Powerup.State.kIdle);
                Collect(game, moles[1], PT.kHolyMoly);
                g.Seconds(1);
                Assert.True(Peek.Get<Powerup[]>(game, "m_powerups").Count(p => p.m_state == Powerup.State.kIdle) > dropped + 3);

                // Each speed-up doubles the speed: 150 becomes 300, then 600, which is four times
                // the base and unlocks Quad Speed.
                Collect(game, moles[0], PT.kSpeedUp);
                Assert.Equal(300, moles[0].m_vel.Length(), 1);
                Collect(game, moles[0], PT.kSpeedUp);
                Assert.Equal(600, moles[0].m_vel.Length(), 1);
                Assert.False(Awards.IsLocked(Awards.AwardName.kQuadSpeed));
            });
        }

        [Fact]
        public void InvincibleBombsAwayAndBombPowerups()
        {
            Harness.Run(g =>
            {
                DiggingGame game = MatchTests.Play(g, "World 1/02", DiggingGame.Rules.kFirstToN, 5, H.kHuman, H.kHuman, H.kHuman, H.kNotPlaying);
                Mole[] moles = game.m_moles;
                g.Seconds(1.1f);

                // Invincible: a blast on top of it does not kill; the same blast kills a plain mole,
                // once, though it is digging into the wall at the screen's edge in that frame.
                Collect(game, moles[0], PT.kInvincible);
                Effects.Do(Effects.EffectType.kExplosionBig, moles[0].m_pos, 1f);
                g.Step();
                Assert.NotEqual(Mole.State.kDead, moles[0].m_state);
                // X 1275 puts mole 2 against the wall at the screen's edge for the explosion
                // frame.
                moles[2].m_pos.X = 1275;
                Effects.Do(Effects.EffectType.kExplosionBig, moles[2].m_pos, 1f);
                g.Step();
                Assert.Equal(Mole.State.kDead, moles[2].m_state);
                // The killer is recorded as kBigExplosive, and Assert.Single then requires the
                // death in m_deathOrder just once.
                Assert.Equal(CT.kBigExplosive, Peek.Get<CT>(moles[2], "m_killedBy"));
                Assert.Single(Peek.Get<Mole[]>(game, "m_deathOrder"), m => m == moles[2]);

                // Bombs Away keeps its mole safe and drops bombs; a collected bomb blows up a plain mole.
                Collect(game, moles[0], PT.kBombsAway);
                g.Seconds(1);
                Assert.True(Idle(game, PT.kBomb) > 0);
                // The Bombs Away holder survives its own bomb and keeps Bombs Away as its power-up
                // instead of the bomb.
                Collect(game, moles[0], PT.kBomb);
                g.Step();
                Assert.NotEqual(Mole.State.kDead, moles[0].m_state);
                Assert.Equal(PT.kBombsAway, moles[0].m_powerup.TheType);
                Collect(game, moles[1], PT.kBomb);
                g.Step();
                Assert.Equal(Mole.State.kDead, moles[1].m_state);
            });
        }

        [Fact]
        public void PowerupsAreCollectedWhereAMoleDigs()
        {
            Harness.Run(g =>
            {
                DiggingGame game = MatchTests.Play(g, "World 1/02", DiggingGame.Rules.kFirstToN, 5, H.kHuman, H.kHuman, H.kNotPlaying, H.kNotPlaying);
                Mole mole = game.m_moles[0];
                g.Seconds(1.1f);
                Powerup p = game.DropPowerup(PT.kSpeedUp);
                // The power-up's position is 3D: the mole's screen X plus 40 goes in X, 0 in Y and
                // the mole's screen Y in Z, putting it 40 units along +X from the mole.
                Peek.Set(p, "m_pos", new Vector3(mole.m_pos.X + 40, 0, mole.m_pos.Y));
                // Within a second mole 0 is expected to dig through that spot and hold the same
                // instance, now kActive.
                g.Seconds(1);
                Assert.Same(p, mole.m_powerup);
                Assert.Equal(Powerup.State.kActive, p.m_state);
            });
        }

        [Fact]
        public void CpuMolesSteerAndPlayersTakeOverOrJoinForTheNextRound()
        {
            Harness.Run(g =>
            {
                DiggingGame game = MatchTests.Play(g, "World 1/02", DiggingGame.Rules.kFirstToN, 5, H.kCPU, H.kCPU, H.kCPU, H.kNotPlaying);
                Mole[] moles = game.m_moles;
                // After 12 s of CPU-only play, turns show the AI steering, and at least one of the
                // three playing moles is alive.
                g.Seconds(12);
                Assert.True(moles.Take(3).Sum(m => m.MyStats.Turns) > 0);
                Assert.Contains(moles.Take(3), m => m.m_state != Mole.State.kDead);

                // The players take over during play, not in the next round's intro.
                g.StepUntil(() => game.GameState == DiggingGame.GamePlayingState.kPlaying, 5);
                // Each key pair is held for one step: D1 with Enter takes over mole 0 and turns
                // its AI off, and D4 with Enter enters the unused slot 3; both moles are then
                // flagged as waiting to play.
                TestGame.Hold(Keys.D1, Keys.Enter);
                g.Step();
                TestGame.Hold(Keys.D4, Keys.Enter);
                g.Step();
                TestGame.Hold();
                Assert.False(moles[0].m_ai.Active);
                Assert.True(moles[0].m_waitingToPlay && moles[3].m_waitingToPlay);

                // Up to 30 s is allowed for the next intro, where both new players are alive and
                // mole 3 is human.
                g.StepUntil(() => game.GameState == DiggingGame.GamePlayingState.kIntro, 30);
                Assert.NotEqual(Mole.State.kDead, moles[0].m_state);
                Assert.NotEqual(Mole.State.kDead, moles[3].m_state);
                Assert.False(moles[3].m_ai.Active);
            });
        }

        [Fact]
        public void FirstToNScoresTheSurvivorUntilTheWinnersBannerThenBackToTheMenu()
        {
            Harness.Run(g =>
            {
                DiggingGame game = MatchTests.Play(g, "World 1/02", DiggingGame.Rules.kFirstToN, 2, H.kHuman, H.kHuman, H.kNotPlaying, H.kNotPlaying);
                Mole[] moles = game.m_moles;
                // The stars system is read once and checked for live particles each round.
                Stars_PS stars = Peek.Get<Stars_PS>(game, "m_stars");
                for (int round = 1; round <= 2; round++)
                {
                    g.Seconds(1.1f);
                    // Player 0 presses Up each round and is expected to die, leaving mole 1 as the
                    // survivor, which scores 1 per round.
                    g.Press(0, Keys.Up);
                    g.StepUntil(() => game.GameState == DiggingGame.GamePlayingState.kSummary, 3);
                    Assert.Equal(round, moles[1].m_score);
                    Assert.Equal(0, moles[0].m_score);
                    Assert.Equal(1, moles[1].m_scoreForLastRound);
                    Assert.True(Peek.Particles(stars) > 0);
                    Assert.Same(moles[1], game.RankedMole[0]);
                    Assert.True(game.IsWinning(moles[1]));
                    Assert.False(game.IsWinning(moles[0]));
                    Assert.True(Peek.Get<MidRoundStats>(game, "m_midRoundStatsScreen").m_drawMe);
                    Assert.NotEmpty(Peek.Get<System.Collections.IList>(g.m_texticles, "m_texticles"));
                    // In round 1 the summary is still up 2.4 s after it began and gives way to the
                    // intro within 0.2 s more.
                    if (round == 1)
                    {
                        g.Seconds(2.4f);
                        Assert.Equal(DiggingGame.GamePlayingState.kSummary, game.GameState);
                        g.StepUntil(() => game.GameState == DiggingGame.GamePlayingState.kIntro, 0.2f);
                    }
                }

                // Mole 1 reaches the target of 2 in round 2, so the end game follows within 2.6 s,
                // showing the player 2 banner with no music playing.
                g.StepUntil(() => game.GameState == DiggingGame.GamePlayingState.kEndGame, 2.6f);
                Assert.Same(g.Resources.LoadTexture2D("Frontend/win_player2"), Peek.Get<object>(game, "m_winTexture"));
                Assert.Null(Peek.Get<Cue>(g, "m_currentMusic"));
                // Another 6.5 s brings the game back to the main menu, and the menu music starts.
                g.Seconds(6.5f);
                Assert.Equal(MoleGame.GameState.kFrontend, Peek.Get<MoleGame.GameState>(g, "m_gameState"));
                Assert.Equal(FE.kMainMenu, Peek.Menu(g));
                Assert.Equal("music00", Peek.Get<Cue>(g, "m_currentMusic").Name);

                // Stopped music starts again, as a new cue, when the same track is asked for.
                Cue stopped = Peek.Get<Cue>(g, "m_currentMusic");
                g.StopMusic();
                g.SetMusic("music00");
                Assert.NotSame(stopped, Peek.Get<Cue>(g, "m_currentMusic"));
            });
        }

        [Fact]
        public void UpAndDownScoresByDeathOrderAndOnlyASurvivorWins()
        {
            Harness.Run(g =>
            {
                DiggingGame game = MatchTests.Play(g, "World 1/02", DiggingGame.Rules.kUpAndDown, 1, H.kHuman, H.kHuman, H.kHuman, H.kHuman);
                Mole[] moles = game.m_moles;
                g.Seconds(1.1f);
                // The deaths are staggered by 0.2 s so that death order is fixed: moles 0, 1 and 2
                // die in that order, and mole 3 survives.
                g.Press(0, Keys.Up);
                g.Seconds(0.2f);
                g.Press(1, Keys.Up);
                g.Seconds(0.2f);
                g.Press(2, Keys.Down);
                g.StepUntil(() => game.GameState == DiggingGame.GamePlayingState.kSummary, 4);

                // Scores follow death order: first dead -2, second -1, third +1, survivor +2.
                Assert.Equal(new[] { -2, -1, 1, 2 }, moles.Select(m => m.m_scoreForLastRound));
                // Clamped to 0..target, and the dead mole that reached the target is held one short.
                Assert.Equal(new[] { 0, 0, 0, 1 }, moles.Select(m => m.m_score));
                // Only mole 3 both survived and reached the target of 1, so the end game shows the
                // player 4 banner.
                g.Seconds(2.6f);
                Assert.Equal(DiggingGame.GamePlayingState.kEndGame, game.GameState);
                Assert.Same(g.Resources.LoadTexture2D("Frontend/win_player4"), Peek.Get<object>(game, "m_winTexture"));
            });
        }

        [Fact]
        public void PauseMenuResumesRestartsAndQuitsForEachPlayersCursor()
        {
            Harness.Run(g =>
            {
                DiggingGame game = MatchTests.Play(g, "World 1/02", DiggingGame.Rules.kFirstToN, 5, H.kHuman, H.kHuman, H.kNotPlaying, H.kNotPlaying);
                Mole[] moles = game.m_moles;
                g.Seconds(1.1f);

                // Any player can pause; here player 1 does, and mole 0 must not move for the
                // following 0.5 s.
                g.Press(1, Keys.Enter);
                Assert.True(UI.PauseMenu.IsActive);
                Vector2 at = moles[0].m_pos;
                g.Seconds(0.5f);
                Assert.Equal(at, moles[0].m_pos);

                // Player 2 moves its cursor to Restart; player 1's still says Resume.
                g.Press(1, Keys.Down);
                // Player 0's cursor is still on Resume, so its Z unpauses play and mole 0 moves
                // again.
                g.Press(0, Keys.Z);
                Assert.False(UI.PauseMenu.IsActive);
                Assert.Equal(DiggingGame.GamePlayingState.kPlaying, game.GameState);
                g.Seconds(0.5f);
                Assert.NotEqual(at, moles[0].m_pos);

                // Restart from player 1's cursor ends the round at once, going to kSummary and
                // then to the intro within 3 s.
                g.Press(0, Keys.Enter);
                g.Press(1, Keys.Down);
                g.Press(1, Keys.Z);
                Assert.Equal(DiggingGame.GamePlayingState.kSummary, game.GameState);
                g.StepUntil(() => game.GameState == DiggingGame.GamePlayingState.kIntro, 3);

                g.Seconds(1.1f);
                g.Press(0, Keys.Enter);
                // Player 0's cursor has not moved since it chose Resume, and one Up from there
                // selects the option that quits to the main menu.
                g.Press(0, Keys.Up);
                g.Press(0, Keys.Z);
                g.Seconds(0.2f);
                Assert.Equal(MoleGame.GameState.kFrontend, Peek.Get<MoleGame.GameState>(g, "m_gameState"));
                Assert.Equal(FE.kMainMenu, Peek.Menu(g));
            });
        }

        [Fact]
        public void ParticleBurstsMoveShowAndExpire()
        {
            Harness.Run(g =>
            {
                DiggingGame game = MatchTests.Play(g, "World 1/02", DiggingGame.Rules.kFirstToN, 5, H.kHuman, H.kHuman, H.kNotPlaying, H.kNotPlaying);
                // Each burst spawns 5 sparkles, and the first sits 32 units from the spawn point.
                MatchTests.StillObjects(game);
                Sparkles_PS sparkles = game.SparkleParticles;
                Vector2 at = new Vector2(640, 400);
                game.Sparkle(at);
                Assert.Equal(5, Peek.Particles(sparkles));
                Vector3 start = sparkles.ParticlePosition(0);
                Assert.Equal(32, Vector2.Distance(new Vector2(start.X, start.Y), at), 1);

                // After 0.5 s the first sparkle has moved, and the drawn frame is checked for it.
                g.Seconds(0.5f);
                Assert.NotEqual(start, sparkles.ParticlePosition(0));
                g.DrawFrame();
                Color ground = g.Pixel(640, 700);
                bool seen = false;
                // A 160 by 160 box around the spawn point is sampled every 4 pixels against the
                // ground colour at (640, 700), and the search stops at the first differing pixel.
                for (int x = 560; x <= 720 && !seen; x += 4)
                    for (int y = 320; y <= 480 && !seen; y += 4)
                        seen = g.Pixel(x, y) != ground;
                Assert.True(seen);

                // Two more seconds is enough for every sparkle to expire.
                g.Seconds(2);
                Assert.Equal(0, Peek.Particles(sparkles));
            });
        }

        [Fact]
        public void AwardsUnlockDuringPlayAndShowTheirNotification()
        {
            Harness.Run(g =>
            {
                Awards.m_awardProgress = new AwardProgress();
                DiggingGame game = MatchTests.Play(g, "World 1/02", DiggingGame.Rules.kFirstToN, 5, H.kCPU, H.kHuman, H.kHuman, H.kNotPlaying);
                Mole[] moles = game.m_moles;

                // Mole 0 is CPU-driven, and crediting an award to it leaves the award locked.
                Awards.Unlock(Awards.AwardName.kWetMole, moles[0]);
                Assert.True(Awards.IsLocked(Awards.AwardName.kWetMole));

                // The tenth round credited to a CPU unlocks nothing; the next one a human leads does.
                Awards.m_awardProgress.m_roundsPlayed = 9;
                Awards.m_awardProgress.PlayRound(moles[0]);
                Assert.True(Awards.IsLocked(Awards.AwardName.kMP10Games));
                // With the count at 10, only a round credited to human mole 1 unlocks the 10-game
                // award.
                Awards.m_awardProgress.PlayRound(moles[1]);
                Assert.False(Awards.IsLocked(Awards.AwardName.kMP10Games));

                // Still Alive goes to the first human in the round once it has run 30 s.
                g.Seconds(1.1f);
                // Setting the timer to 29.5 and waiting 1.2 s puts the round past 30 s while still
                // kPlaying.
                Peek.Set(game, "m_stateTimer", 29.5f);
                g.Seconds(1.2f);
                Assert.Equal(DiggingGame.GamePlayingState.kPlaying, game.GameState);
                // Moles 1 and 2 are human, yet the award stays locked while mole 0 is CPU; the
                // step after its AI is turned off unlocks the award, and the notification shows on
                // the step after that.
                Assert.True(Awards.IsLocked(Awards.AwardName.kMP30Seconds));
                moles[0].m_ai.Deactivate();
                g.Step();
                Assert.False(Awards.IsLocked(Awards.AwardName.kMP30Seconds));
                g.Step();
                Assert.True(g.m_notification.m_drawMe);
            });
        }

        /// <summary>
        /// Gathers every trace write into Text, so the test can search what the C debug key prints.
        /// </summary>
        class Lines : TraceListener
        {
            public string Text = "";
            public override void Write(string message) { Text += message; }
            public override void WriteLine(string message) { Text += message + "\n"; }
        }

        [Fact]
        public void DebugKeysRebuildTheCollisionMapPuffAndListTheTextures()
        {
            Harness.Run(g =>
            {
                DiggingGame game = MatchTests.Play(g, "World 1/02", DiggingGame.Rules.kFirstToN, 5, H.kHuman, H.kHuman, H.kNotPlaying, H.kNotPlaying);
                Mole mole = game.m_moles[0];
                g.Seconds(1.5f);
                // After 1.5 s the spot 40 units behind mole 0 on X is marked as its trail, and R
                // rebuilds the collision map, clearing that spot to kNone.
                Vector2 trail = mole.m_pos - new Vector2(40, 0);
                Assert.Equal(CT.kMole0, game.m_collision.GetCollisionTypeAt(trail));
                TestGame.Hold(Keys.R);
                g.Step();
                TestGame.Hold();
                Assert.Equal(CT.kNone, game.m_collision.GetCollisionTypeAt(trail));

                // One P press adds exactly 40 puff particles to the current count.
                int puffs = Peek.Particles(game.PuffParticles);
                TestGame.Hold(Keys.P);
                g.Step();
                TestGame.Hold();
                Assert.Equal(puffs + 40, Peek.Particles(game.PuffParticles));

                Lines lines = new Lines();
                // Trace.Listeners is global, so the listener is attached only around the C press
                // and removed in finally.
                Trace.Listeners.Add(lines);
                try
                {
                    g.Press(1, Keys.C);
                }
                finally
                {
                    Trace.Listeners.Remove(lines);
                }
                Assert.Contains("LoadingInfo", lines.Text);
                Assert.Contains("Moles/mole1,", lines.Text);
            });
        }

        [Fact]
        public void DebugLinesAreDrawnForOneFrame()
        {
            Harness.Run(g =>
            {
                Peek.GoTo(g, FE.kMainMenu);
                g.Seconds(1);
                // The line is queued once, drawn in the next frame and gone from the frame after,
                // so debug lines last a single frame.
                Branorio.FBDebug.Line(new Vector3(100, 650, 0), new Vector3(1100, 650, 0), Color.Red);
                g.DrawFrame();
                Assert.Equal(Color.Red, g.Pixel(600, 650));
                g.DrawFrame();
                Assert.NotEqual(Color.Red, g.Pixel(600, 650));
            });
        }
    }
}
