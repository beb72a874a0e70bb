/*
 * Drives the front-end menus of the running game through Harness.Run: keyboard chords are pressed
 * as a player would, and Peek reads private menu state by reflection to check each transition,
 * selection wrap, picture and award tile. All tests share one game instance that the previous test
 * may have left anywhere, so each test first calls Peek.GoTo to return to a known menu.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Moles.Frontend;
using Xunit;
using FE = Moles.Frontend.FEMenuSystem.FEState;

namespace Moles.Tests
{
    public class FrontendTests
    {
        [Fact]
        public void TitleScreenGoesToTheMainMenuOnA()
        {
            Harness.Run(g =>
            {
                Peek.GoTo(g, FE.kTitleScreen);
                // X does not leave the title screen; the Z pressed next moves it to the main menu.
                g.Press(1, Keys.X);
                Assert.Equal(FE.kTitleScreen, Peek.Menu(g));
                g.Press(1, Keys.Z);
                Assert.Equal(FE.kMainMenu, Peek.Menu(g));
            });
        }

        [Fact]
        public void MainMenuWrapsAndOpensEachScreen()
        {
            Harness.Run(g =>
            {
                Peek.GoTo(g, FE.kMainMenu);
                MainMenu menu = (MainMenu)Peek.Get<Menu[]>(g.m_frontend, "m_menu")[(int)FE.kMainMenu];
                // The selection is whatever earlier tests left, so Down is pressed until it is
                // back at entry 0 before wrapping is checked.
                while (Peek.Get<int>(menu, "m_selectionId") != 0)
                    g.Press(0, Keys.Down);

                // Up from entry 0 wraps to the last of the five entries, 4, and Down from 4 wraps
                // back to 0.
                g.Press(0, Keys.Up);
                Assert.Equal(4, Peek.Get<int>(menu, "m_selectionId"));
                g.Press(0, Keys.Down);
                Assert.Equal(0, Peek.Get<int>(menu, "m_selectionId"));

                // These are the entries in selection order. Each is opened with Z, closed with X
                // back to the main menu, and Down then moves to the next one.
                FE[] screens = { FE.kCharacterSelect, FE.kHowToPlay, FE.kAwards, FE.kStats, FE.kCredits };
                for (int i = 0; i < screens.Length; i++)
                {
                    g.Press(2, Keys.Z);
                    Assert.Equal(screens[i], Peek.Menu(g));
                    g.Press(2, Keys.X);
                    Assert.Equal(FE.kMainMenu, Peek.Menu(g));
                    g.Press(2, Keys.Down);
                }

                // X on the main menu goes back to the title screen.
                g.Press(3, Keys.X);
                Assert.Equal(FE.kTitleScreen, Peek.Menu(g));
            });
        }

        [Fact]
        public void HowToPlayAndCreditsShowTheirPictures()
        {
            Harness.Run(g =>
            {
                Peek.GoTo(g, FE.kHowToPlay);
                // A second passes before drawing so the screen has appeared; the pixel at 640,360
                // is then compared with a colour from each picture.
                g.Seconds(1);
                g.DrawFrame();
                Assert.Equal(new Color(100, 140, 100), g.Pixel(640, 360));
                g.Press(0, Keys.Z);
                Peek.GoTo(g, FE.kCredits);
                g.Seconds(1);
                g.DrawFrame();
                Assert.Equal(new Color(100, 100, 140), g.Pixel(640, 360));
            });
        }

        [Fact]
        public void AwardsScreenRevealsTilesOneByOneLockedOnesDimmed()
        {
            Harness.Run(g =>
            {
                // One award is marked collected first, so the screen holds both an unlocked tile,
                // drawn white, and locked ones, drawn dark grey.
                Awards.m_awardProgress.m_awardCollected[(int)Awards.AwardName.kWetMole] = true;
                Peek.GoTo(g, FE.kAwards);
                AwardsScreen screen = (AwardsScreen)Peek.Get<Menu[]>(g.m_frontend, "m_menu")[(int)FE.kAwards];
                var tiles = Peek.Get<System.Collections.Generic.List<Notification>>(screen, "m_awards");

                // Tiles appear over time: after half a second tile 0 is shown but tile 11 is not,
                // and two seconds later all of them are.
                g.Seconds(0.5f);
                Assert.True(tiles[0].m_drawMe);
                Assert.False(tiles[11].m_drawMe);
                g.Seconds(2);
                Assert.All(tiles, t => Assert.True(t.m_drawMe));
                Assert.Equal(Color.White, tiles[(int)Awards.AwardName.kWetMole].m_colour);
                Assert.Equal(new Color(32, 32, 32), tiles[(int)Awards.AwardName.kOxygen].m_colour);

                g.Press(0, Keys.Z);
                Assert.Equal(FE.kMainMenu, Peek.Menu(g));
                // Leaving the screen hides every tile again.
                Assert.All(tiles, t => Assert.False(t.m_drawMe));
            });
        }

        [Fact]
        public void StatsScreenCyclesOverTheFourMoles()
        {
            Harness.Run(g =>
            {
                Peek.GoTo(g, FE.kStats);
                StatsScreen screen = (StatsScreen)Peek.Get<Menu[]>(g.m_frontend, "m_menu")[(int)FE.kStats];
                // Results are checked relative to the starting mole. Left from start s gives (s +
                // 3) % 4, so 0 goes to 3, and four Rights bring it round to the same place.
                int start = Peek.Get<int>(screen, "m_selectionId");
                g.Press(0, Keys.Left);
                Assert.Equal((start + 3) % 4, Peek.Get<int>(screen, "m_selectionId"));
                for (int i = 0; i < 4; i++)
                    g.Press(1, Keys.Right);
                Assert.Equal((start + 3) % 4, Peek.Get<int>(screen, "m_selectionId"));
                // A frame of the stats screen is drawn before X leaves it.
                g.DrawFrame();
                g.Press(1, Keys.X);
                Assert.Equal(FE.kMainMenu, Peek.Menu(g));
            });
        }
    }
}
