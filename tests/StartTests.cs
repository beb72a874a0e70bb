using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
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
                g.Seconds(2.5f);
                g.DrawFrame();
                Assert.Equal(new Color(120, 80, 40), g.Pixel(20, 20));
            });
        }
    }
}
