/*
 * Checks that starting the game shows the title screen first, with its menu state, screen colour,
 * title texture and first music track.
 */
using Microsoft.Xna.Framework;
using Moles.Frontend;
using Xunit;

namespace Moles.Tests
{
    public class StartTests
    {
        [Fact]
        public void GameStartsToTheTitleScreen()
        {
            Harness.Run(g =>
            {
                Assert.Equal(FEMenuSystem.FEState.kTitleScreen, Harness.FirstMenu);
                // The match is exact on all three channels, and the alpha defaults to opaque.
                Assert.Equal(new Color(120, 80, 40), Harness.FirstScreen);
                Assert.NotNull(g.Resources.TextureLoaded("FrontEnd/fe_titlepage"));
                Assert.Equal("music00", Harness.FirstMusic);
            });
        }
    }
}
