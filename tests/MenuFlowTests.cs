/*
 * Drives the frontend menus with simulated key presses from individual player slots on a TestGame
 * run inside Harness.Run. Menu state is read by field name through Peek, and the results are
 * checked on each screen and on DiggingGame.Instance. Each test jumps straight to a menu with
 * Peek.GoTo and takes that screen from the frontend's m_menu array through Screen. It then presses
 * keys and advances time with Seconds, so that timed transitions finish before the asserts run.
 * The tests cover character joining and CPU slots, game mode targets and rules, level pages and
 * locks, and the trial-over cover.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Moles.Frontend;
using Xunit;
using FE = Moles.Frontend.FEMenuSystem.FEState;

namespace Moles.Tests
{
    public class MenuFlowTests
    {
        /// <summary>
        /// Indexes m_menu by the FEState value cast to int, so the array must follow enum order;
        /// asking for the wrong T throws InvalidCastException at the cast.
        /// </summary>
        static T Screen<T>(TestGame g, FE menu) where T : Menu
        {
            return (T)Peek.Get<Menu[]>(g.m_frontend, "m_menu")[(int)menu];
        }

        [Fact]
        public void CharacterSelectJoinsCyclesConfirmsAndAddsACpu()
        {
            Harness.Run(g =>
            {
                Peek.GoTo(g, FE.kCharacterSelect);
                CharacterSelect cs = Screen<CharacterSelect>(g, FE.kCharacterSelect);
                // The loops below rely on this array reflecting later presses, because it is read
                // once and never fetched again.
                int[] chosen = Peek.Get<int[]>(cs, "m_selectedCharacter");

                // Player 0 steps Right until its index is 4, and the next Right is expected to
                // wrap to 0, which makes 4 the last index.
                g.Press(0, Keys.Z);
                while (chosen[0] != 4)
                    g.Press(0, Keys.Right);
                // From 0, one Right gives character 1 and Z confirms it; the later check that
                // moles[0].CharacterID is 1 traces back to here.
                g.Press(0, Keys.Right);
                Assert.Equal(0, chosen[0]);
                g.Press(0, Keys.Right);
                g.Press(0, Keys.Z);

                // Trial: character 2 is locked, A on it only plays the error sound.
                g.Press(1, Keys.Z);
                while (chosen[1] != 2)
                    g.Press(1, Keys.Right);
                g.Press(1, Keys.Z);
                // Player 1 has joined but is not confirmed, so Enter from player 0 must leave the
                // screen unchanged.
                g.Press(0, Keys.Enter);
                Assert.Equal(FE.kCharacterSelect, Peek.Menu(g));
                // Left moves player 1 from 2 to 1, the same character as player 0, and the asserts
                // below show that two players may share it.
                g.Press(1, Keys.Left);
                g.Press(1, Keys.Z);

                // One V from player 3 fills slot 2, the first slot after the two humans, with a
                // CPU; the asserts expect that CPU to have an available character and slot 3 to
                // stay out of play.
                g.Press(3, Keys.V);
                g.Press(0, Keys.Enter);
                // The screen change is not instant, so 0.2 s passes before the menu is checked.
                g.Seconds(0.2f);
                Assert.Equal(FE.kGameModeSelect, Peek.Menu(g));

                Mole[] moles = DiggingGame.Instance.m_moles;
                Assert.False(moles[0].m_ai.Active);
                Assert.Equal(1, moles[0].CharacterID);
                Assert.Equal(1, moles[1].CharacterID);
                Assert.True(moles[2].m_ai.Active);
                Assert.True(CharacterSelect.ms_characterAvailable[moles[2].CharacterID]);
                Assert.Equal(Mole.State.kNotPlaying, moles[3].m_state);
                // Three counts the two humans plus the added CPU, leaving out the unused slot 3.
                Assert.Equal(3, DiggingGame.Instance.NumPlayers);
            });
        }

        [Fact]
        public void LonePlayerGetsACpuPartnerAndYClearsCpusWhenFull()
        {
            Harness.Run(g =>
            {
                Peek.GoTo(g, FE.kCharacterSelect);
                CharacterSelect cs = Screen<CharacterSelect>(g, FE.kCharacterSelect);
                bool[] isCpu = Peek.Get<bool[]>(cs, "m_isCPU");

                // Only player 2 joins, so the CPU slots gathered below sit around it.
                g.Press(2, Keys.Z);
                // Each V fills one free slot in order 0, 1, 3, skipping the joined slot 2; the
                // fourth V, with every slot taken, clears every CPU flag instead.
                g.Press(0, Keys.V);
                g.Press(0, Keys.V);
                g.Press(0, Keys.V);
                Assert.Equal(new[] { true, true, false, true }, isCpu);
                g.Press(0, Keys.V);
                Assert.Equal(new[] { false, false, false, false }, isCpu);

                // Player 2 confirms and starts alone; the asserts expect a CPU partner in slot 0,
                // which brings NumPlayers to 2.
                g.Press(2, Keys.Z);
                g.Press(2, Keys.Enter);
                g.Seconds(0.7f);
                Assert.Equal(FE.kGameModeSelect, Peek.Menu(g));
                Assert.Equal(2, DiggingGame.Instance.NumPlayers);
                Assert.True(DiggingGame.Instance.m_moles[0].m_ai.Active);

                Peek.GoTo(g, FE.kCharacterSelect);
                // No one has joined after returning here, so X from any player, here player 3,
                // backs out to the main menu.
                g.Press(3, Keys.X);
                Assert.Equal(FE.kMainMenu, Peek.Menu(g));
            });
        }

        [Fact]
        public void GameModeSelectSetsRulesAndTarget()
        {
            Harness.Run(g =>
            {
                Peek.GoTo(g, FE.kGameModeSelect);
                GameModeSelect gm = Screen<GameModeSelect>(g, FE.kGameModeSelect);
                // target is indexed by the mode selection; the loop puts the cursor on mode 0,
                // whose rules are checked as kFirstToN at the end of the test.
                int[] target = Peek.Get<int[]>(gm, "m_targetGames");
                while (Peek.Get<int>(gm, "m_selectionId") != 0)
                    g.Press(0, Keys.Right);

                int before = target[0];
                // Each Up adds 5 and each Down takes 5, clamped to 5..500. For example, 110 Downs
                // bottom out at 5, and 101 Ups from player 1 would reach 510 but stop at 500.
                g.Press(0, Keys.Up);
                Assert.Equal(before + 5, target[0]);
                for (int i = 0; i < 110; i++)
                    g.Press(0, Keys.Down);
                Assert.Equal(5, target[0]);
                for (int i = 0; i < 101; i++)
                    g.Press(1, Keys.Up);
                Assert.Equal(500, target[0]);

                // Up and Down leave the Up-and-Down target alone.
                g.Press(0, Keys.Left);
                int upAndDown = target[1];
                g.Press(0, Keys.Down);
                Assert.Equal(upAndDown, target[1]);

                // X backs out with the highlighted mode still recorded, so the rule set reads
                // kUpAndDown even though nothing was confirmed.
                g.Press(0, Keys.X);
                Assert.Equal(FE.kCharacterSelect, Peek.Menu(g));
                Assert.Equal(DiggingGame.Rules.kUpAndDown, DiggingGame.Instance.m_ruleSet);

                Peek.GoTo(g, FE.kGameModeSelect);
                // Right returns to mode 0, and Z confirms it with the 500 set earlier, which shows
                // the targets persist across visits to the screen.
                g.Press(0, Keys.Right);
                g.Press(0, Keys.Z);
                g.Seconds(1.5f);
                Assert.Equal(FE.kLevelSelect, Peek.Menu(g));
                Assert.Equal(500, DiggingGame.Instance.TargetScore);
                Assert.Equal(DiggingGame.Rules.kFirstToN, DiggingGame.Instance.m_ruleSet);
            });
        }

        [Fact]
        public void LevelSelectPagesLocksTrialLevelsAndStartsAnOpenOne()
        {
            Harness.Run(g =>
            {
                Peek.GoTo(g, FE.kLevelSelect);
                LevelSelect ls = Screen<LevelSelect>(g, FE.kLevelSelect);
                ItemPreview[,] previews = Peek.Get<ItemPreview[,]>(ls, "m_previews");
                // Level select opens on page 1, and the paging below counts from there.
                Assert.Equal(1, Peek.Get<int>(ls, "m_currentPage"));
                // For worlds 1 to 4, levels 0 and 1 are open and levels 2 to 5 are locked, and
                // every preview has a real texture rather than the placeholder.
                for (int world = 1; world <= 4; world++)
                    for (int level = 0; level < 6; level++)
                    {
                        Assert.Equal(level >= 2, previews[world, level].m_isLocked);
                        Assert.NotSame(ResourceManager.NoTextureTexture, previews[world, level].m_texture.Texture);
                    }

                // M twice moves the page from 1 to 3; N goes back to 2, and Left then crosses onto
                // page 1 with level 2 selected.
                g.Press(0, Keys.M);
                g.Press(0, Keys.M);
                Assert.Equal(3, Peek.Get<int>(ls, "m_currentPage"));
                g.Press(0, Keys.N);
                g.Press(0, Keys.Left);
                Assert.Equal(1, Peek.Get<int>(ls, "m_currentPage"));
                Assert.Equal(2, Peek.Get<int>(ls, "m_selectedLevel"));

                // Level 2 is locked, so Z starts nothing and a full second later the screen is
                // still level select.
                g.Press(0, Keys.Z);
                g.Seconds(1);
                Assert.Equal(FE.kLevelSelect, Peek.Menu(g));

                // A step during the confirming flash leaves the chosen level as it is.
                g.Press(0, Keys.Left);
                // Left moves to an open level and Z confirms it; the Right from player 1 falls
                // inside the flash and has no effect.
                g.Press(0, Keys.Z);
                g.Press(1, Keys.Right);
                g.Seconds(3);
                // Three seconds covers the confirm flash and the loading, after which the game
                // state and the loaded level are checked.
                Assert.Equal(MoleGame.GameState.kGame, Peek.Get<MoleGame.GameState>(g, "m_gameState"));
                Assert.Equal(1, DiggingGame.Instance.m_level.GetWorld());
                Assert.Equal(2, DiggingGame.Instance.m_level.GetId());
            });
        }

        [Fact]
        public void TrialOverScreenCoversAnIdleWindowAfterTheTrialTime()
        {
            Harness.Run(g =>
            {
                Peek.GoTo(g, FE.kMainMenu);
                // The cover is tested with the game window inactive; the finally block restores
                // the window so that other tests see an active game.
                g.SetActive(false);
                try
                {
                    g.DrawFrame();
                    // The sampled pixel must not yet show the cover colour, so that a match after
                    // aging cannot be a coincidence.
                    Assert.NotEqual(new Color(140, 40, 40), g.Pixel(640, 360));
                    g.Age(470);
                    g.DrawFrame();
                    Assert.Equal(new Color(140, 40, 40), g.Pixel(640, 360));
                    // With Peek.FullGame in force, one step removes the cover, so it appears only
                    // in trial play.
                    using (Peek.FullGame())
                    {
                        g.Step();
                        g.DrawFrame();
                        Assert.NotEqual(new Color(140, 40, 40), g.Pixel(640, 360));
                    }
                }
                finally
                {
                    g.SetActive(true);
                }
            });
        }
    }
}
