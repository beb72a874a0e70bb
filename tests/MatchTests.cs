/*
 * Plays matches of the running game: Play sets up moles, rules and level as the menus would and
 * then enters the game state. Each test steps frames and checks the collision map, mole deaths and
 * their causes, particles, awards and the music cue. StillObjects switches off every entity except
 * the moles, so a test can steer them undisturbed, and KilledBy reads a mole's private cause of
 * death. Outcomes are forced with Press chords or by moving an object right next to a mole.
 */
using System;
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

namespace Moles.Tests
{
    public class MatchTests
    {
        /// <summary>Joins a match as the menus do: play modes, rules, target, level, then the game state.</summary>
        internal static DiggingGame Play(TestGame g, string level, DiggingGame.Rules rules, int target, params H[] modes)
        {
            Peek.GoTo(g, FE.kMainMenu);
            DiggingGame game = DiggingGame.Instance;
            for (int i = 0; i < 4; i++)
            {
                // modes needs four entries, one for each mole slot, and every mole gets character
                // 0.
                game.m_moles[i].SetPlaying(modes[i]);
                game.m_moles[i].CharacterID = 0;
            }
            // Only modes other than kNotPlaying count, so two kHuman and two kNotPlaying give 2.
            game.SetNumPlaying(modes.Count(m => m != H.kNotPlaying));
            game.m_ruleSet = rules;
            game.TargetScore = target;
            // A name starting with Random is passed as it stands; any other becomes a multiplayer
            // path, so World 1/01 becomes Content/Levels/Multiplayer/World 1/01.
            game.SetLevel(level.StartsWith("Random") ? level : "Content/Levels/Multiplayer/" + level);
            g.SetState(MoleGame.GameState.kGame);
            // One frame is stepped so the match has entered its intro before the state is checked.
            g.Step();
            Assert.Equal(DiggingGame.GamePlayingState.kIntro, game.GameState);
            return game;
        }

        internal static void StillObjects(DiggingGame game)
        {
            // Every entity that is not a mole, such as an explosive or the laser, is made
            // inactive.
            foreach (Entity e in game.m_entities.Where(e => !(e is Mole)))
                e.m_active = false;
        }

        static CT KilledBy(Mole m) { return Peek.Get<CT>(m, "m_killedBy"); }

        [Fact]
        public void RoundLoadsTheLevelPlaysItsMusicAndStartsAfterTheIntro()
        {
            Harness.Run(g =>
            {
                DiggingGame game = Play(g, "World 1/01", DiggingGame.Rules.kFirstToN, 5, H.kHuman, H.kHuman, H.kNotPlaying, H.kNotPlaying);
                Assert.Equal("music01", Peek.Get<Cue>(g, "m_currentMusic").Name);
                // These are sample points of the World 1/01 collision map: water, a hole, the wall
                // at the top edge and free dirt in the middle.
                Assert.Equal(CT.kWater, game.m_collision.GetCollisionTypeAt(new Vector2(400, 550)));
                Assert.Equal(CT.kHole, game.m_collision.GetCollisionTypeAt(new Vector2(920, 370)));
                Assert.Equal(CT.kWall, game.m_collision.GetCollisionTypeAt(new Vector2(640, 3)));
                Assert.Equal(CT.kNone, game.m_collision.GetCollisionTypeAt(new Vector2(640, 360)));
                Assert.Equal(new Vector2(1088, 110), game.m_level.m_playerStartPos[1]);
                Assert.Contains(game.m_entities, e => e is Explosive);
                Assert.Contains(game.m_entities, e => e is PredatorLaser);

                // With Play's single step, the match is still in its intro after 0.9 seconds and
                // playing by 1.1.
                g.Seconds(0.9f);
                Assert.Equal(DiggingGame.GamePlayingState.kIntro, game.GameState);
                g.Seconds(0.2f);
                Assert.Equal(DiggingGame.GamePlayingState.kPlaying, game.GameState);

                // A random level is one the player may play: trial opens levels 1 and 2.
                Peek.GoTo(g, FE.kLevelSelect);
                // While in trial, a random level is drawn from worlds 1 to 4, levels 1 and 2 only.
                // Its music cue is named after the world, so world 3 plays music03.
                game = Play(g, "Random 0", DiggingGame.Rules.kFirstToN, 5, H.kHuman, H.kHuman, H.kNotPlaying, H.kNotPlaying);
                Assert.InRange(game.m_level.GetWorld(), 1, 4);
                Assert.InRange(game.m_level.GetId(), 1, 2);
                Assert.Equal("music0" + game.m_level.GetWorld(), Peek.Get<Cue>(g, "m_currentMusic").Name);
            });
        }

        [Fact]
        public void MolesDigTunnelsAndCrashIntoWallsAndTunnels()
        {
            Harness.Run(g =>
            {
                DiggingGame game = Play(g, "World 1/02", DiggingGame.Rules.kFirstToN, 5, H.kHuman, H.kHuman, H.kHuman, H.kNotPlaying);
                Mole[] moles = game.m_moles;
                g.Seconds(1.5f);
                // After 1.5 seconds, the point 30 pixels left of mole 0 is marked as its own
                // tunnel, kMole0.
                Assert.Equal(CT.kMole0, game.m_collision.GetCollisionTypeAt(moles[0].m_pos - new Vector2(30, 0)));

                // Mole 2 turns back round into its own tunnel.
                g.Press(1, Keys.Down);
                g.Seconds(0.4f);
                g.Press(1, Keys.Right);
                g.Seconds(0.4f);
                g.Press(1, Keys.Up);
                // Within a second of turning up, mole 1 meets its own tunnel and dies with kMole1
                // as the cause.
                g.StepUntil(() => moles[1].m_state == Mole.State.kDead, 1);
                Assert.Equal(CT.kMole1, KilledBy(moles[1]));

                g.Press(0, Keys.Up);
                // Up sets mole 0's vertical velocity to -150, up the screen, and it hits a wall
                // within two seconds.
                Assert.Equal(-150, moles[0].m_vel.Y);
                g.StepUntil(() => moles[0].m_state == Mole.State.kDead, 2);
                Assert.Equal(CT.kWall, KilledBy(moles[0]));
                // The crash leaves a sprite effect and sets the camera timer above zero.
                Assert.Contains(Effects.ms_activeFX, fx => fx.m_sprite != null);
                Assert.True(Peek.Get<float>(g, "m_camTimer") > 0);
            });
        }

        [Fact]
        public void WaterRipplesThenDrownsAfterFiveSecondsAndHolesSwallowMoles()
        {
            Harness.Run(g =>
            {
                // Fresh award progress keeps awards from earlier tests from carrying over.
                Awards.m_awardProgress = new AwardProgress();
                DiggingGame game = Play(g, "World 1/01", DiggingGame.Rules.kFirstToN, 5, H.kNotPlaying, H.kHuman, H.kHuman, H.kHuman);
                StillObjects(game);
                Mole swimmer = game.m_moles[2];
                // The test waits until mole 2 is over water, then steps one more frame before
                // ripple particles are counted.
                g.StepUntil(() => game.m_collision.GetCollisionTypeAt(swimmer.m_pos) == CT.kWater, 2);
                g.Step();
                Assert.True(Peek.Particles(game.RippleParticles) > 0);
                Assert.IsType<Ripples_PS>(game.RippleParticles);
                Assert.False(Awards.IsLocked(Awards.AwardName.kWetMole));

                // Mole 2 heads down into the hole meanwhile.
                Mole faller = game.m_moles[1];
                // Mole 1 moves left until its X is at most 935, near the hole sampled at 920,370,
                // and then turns down into it.
                g.StepUntil(() => faller.m_pos.X <= 935, 2);
                g.Press(1, Keys.Down);
                g.StepUntil(() => faller.m_state == Mole.State.kDead, 2);
                Assert.Equal(CT.kHole, KilledBy(faller));
                Assert.True(Peek.Particles(game.PuffParticles) > 0);
                Assert.False(Awards.IsLocked(Awards.AwardName.kHoleyMoley));

                // The swimmer is still alive half a second later; it then has 2.5 seconds in which
                // it must drown with kWater as the cause.
                g.Seconds(0.5f);
                Assert.NotEqual(Mole.State.kDead, swimmer.m_state);
                g.StepUntil(() => swimmer.m_state == Mole.State.kDead, 2.5f);
                Assert.Equal(CT.kWater, KilledBy(swimmer));

                // A World 2 level uses the swamp ripple system instead.
                game = Play(g, "World 2/01", DiggingGame.Rules.kFirstToN, 5, H.kHuman, H.kHuman, H.kNotPlaying, H.kNotPlaying);
                Assert.IsType<SwampRipples_PS>(game.RippleParticles);
            });
        }

        [Fact]
        public void ExplosivesBlowWhenDugIntoAndThePredatorLaserBouncesAndKills()
        {
            Harness.Run(g =>
            {
                DiggingGame game = Play(g, "World 1/01", DiggingGame.Rules.kFirstToN, 5, H.kHuman, H.kHuman, H.kHuman, H.kNotPlaying);
                Explosive bomb = game.m_entities.OfType<Explosive>().Single();
                PredatorLaser laser = game.m_entities.OfType<PredatorLaser>().Single();
                Mole[] moles = game.m_moles;
                // After 1.1 seconds the match is past its intro.
                g.Seconds(1.1f);

                // Power-ups drop on free dirt only: not in water, holes, walls or tunnels.
                for (int i = 0; i < 40; i++)
                {
                    // DropPowerup returns a 3D position whose Z holds the map's y, so each of the
                    // 40 drops is checked at (X, Z).
                    Vector3 at = Peek.Get<Vector3>(game.DropPowerup(Powerup.Type.kRandom), "m_pos");
                    Assert.Equal(CT.kNone, game.m_collision.GetCollisionTypeAt(new Vector2(at.X, at.Z)));
                }

                // The bomb is placed 60 pixels right of mole 0, which reaches it within a second;
                // this kills the mole with kBigExplosive, deactivates the bomb and leaves a deadly
                // sprite effect.
                bomb.m_pos = moles[0].m_pos + new Vector2(60, 0);
                g.StepUntil(() => moles[0].m_state == Mole.State.kDead, 1);
                Assert.Equal(CT.kBigExplosive, KilledBy(moles[0]));
                Assert.False(bomb.m_active);
                Assert.Contains(Effects.ms_activeFX, fx => fx.m_sprite != null && fx.m_isDeadly);

                // The laser starts near the right edge moving right and down. After 0.3 seconds
                // its X velocity has reversed, while it has kept moving down past y 320.
                laser.m_pos = new Vector2(1240, 300);
                laser.m_vel = new Vector2(100, 100);
                g.Seconds(0.3f);
                Assert.True(laser.m_vel.X < 0);
                Assert.True(laser.m_pos.Y > 320);

                // A stationary laser 70 pixels left of mole 1 kills it within 1.5 seconds, with
                // kPredExplosive as the cause.
                laser.m_pos = moles[1].m_pos + new Vector2(-70, 0);
                laser.m_vel = Vector2.Zero;
                g.StepUntil(() => moles[1].m_state == Mole.State.kDead, 1.5f);
                Assert.Equal(CT.kPredExplosive, KilledBy(moles[1]));
            });
        }
    }
}
