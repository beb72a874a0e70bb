/*
 * Checks that stats and award progress are written as XML files in the HolyMoley folder under
 * Harness.SaveDir and then read back. Two tests write inside Peek.FullGame, and the trial test
 * runs without it and expects nothing on disk. The stats test and the trial test delete the folder
 * before playing, so that files left by earlier runs cannot satisfy their asserts.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;
using H = Moles.Mole.PlayMode;
using FE = Moles.Frontend.FEMenuSystem.FEState;

namespace Moles.Tests
{
    public class SaveTests
    {
        /// <summary>
        /// Every test builds its file paths from this folder.
        /// </summary>
        static string Container { get { return Path.Combine(Harness.SaveDir, "HolyMoley"); } }

        static void PlayOneRound(TestGame g, DiggingGame game)
        {
            g.Seconds(1.1f);
            g.Press(0, Keys.Up);
            // Player 0 presses Up as the round starts, and the round reaches its summary within 3
            // s.
            g.StepUntil(() => game.GameState == DiggingGame.GamePlayingState.kSummary, 3);
        }

        [Fact]
        public void RoundEndSavesTheStatsThatAFreshLoadBringsBack()
        {
            Harness.Run(g =>
            {
                using (Peek.FullGame())
                {
                    if (Directory.Exists(Container))
                        Directory.Delete(Container, true);
                    DiggingGame game = MatchTests.Play(g, "World 1/02", DiggingGame.Rules.kFirstToN, 5, H.kHuman, H.kHuman, H.kNotPlaying, H.kNotPlaying);
                    PlayOneRound(g, game);
                    // One stats file is written for each of the four slots, including the two that
                    // are not playing.
                    for (int i = 0; i < 4; i++)
                        Assert.True(File.Exists(Path.Combine(Container, "MoleStats_" + i + ".xml")));

                    Stats saved = game.m_moles[0].m_stats;
                    Assert.True(saved.KilledByCount[(int)Collider.CollisionType.kWall] > 0);
                    Assert.True(saved.Distance > 0);
                    long points = game.m_moles[1].m_stats.TotalPoints;
                    // The in-memory stats are wiped so that the values checked below must come
                    // from the files.
                    foreach (Mole m in game.m_moles)
                        m.m_stats = new Stats();

                    // The statistics screen reads them back on entry.
                    Peek.GoTo(g, FE.kStats);
                    Stats loaded = game.m_moles[0].m_stats;
                    Assert.Equal(saved.Distance, loaded.Distance);
                    Assert.Equal(saved.KilledByCount, loaded.KilledByCount);
                    Assert.Equal(saved.RankingPositionCount, loaded.RankingPositionCount);
                    Assert.Equal(points, game.m_moles[1].m_stats.TotalPoints);
                }
            });
        }

        [Fact]
        public void UnlockedAwardsAreSavedAndShowAsUnlockedAfterLoading()
        {
            Harness.Run(g =>
            {
                using (Peek.FullGame())
                {
                    Peek.GoTo(g, FE.kMainMenu);
                    Awards.m_awardProgress = new AwardProgress();
                    Awards.Unlock(Awards.AwardName.kHoleyMoley, DiggingGame.Instance.m_moles[3]);
                    // The raw XML must hold a true flag right after Unlock, so the file is written
                    // immediately.
                    Assert.Contains("<boolean>true</boolean>", File.ReadAllText(Path.Combine(Container, "AwardProgress.xml")));

                    // Fresh progress followed by LoadData restores Holey Moley only; Wet Mole
                    // stays locked, so loading does not unlock everything.
                    Awards.m_awardProgress = new AwardProgress();
                    Awards.LoadData();
                    Assert.False(Awards.IsLocked(Awards.AwardName.kHoleyMoley));
                    Assert.True(Awards.IsLocked(Awards.AwardName.kWetMole));
                }
            });
        }

        [Fact]
        public void TrialModeWritesNothing()
        {
            Harness.Run(g =>
            {
                if (Directory.Exists(Container))
                    Directory.Delete(Container, true);
                DiggingGame game = MatchTests.Play(g, "World 1/02", DiggingGame.Rules.kFirstToN, 5, H.kHuman, H.kHuman, H.kNotPlaying, H.kNotPlaying);
                PlayOneRound(g, game);
                Awards.Unlock(Awards.AwardName.kHoleyMoley, game.m_moles[0]);
                Peek.GoTo(g, FE.kMainMenu);
                // The test passes if the folder was never created or exists with no files.
                Assert.False(Directory.Exists(Container) && Directory.EnumerateFiles(Container).Any());
            });
        }
    }
}
