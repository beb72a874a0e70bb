/*
 * Keeps a persistent drawing surface, sized to the back buffer, that moles paint onto and that is
 * then stretched over the screen. Init creates the surface and Clear wipes it. Update adds each
 * mole's canvas items on top of what is already there, and Draw draws the result into a sprite
 * batch the caller has already begun. Init must come before the other methods, and Update must run
 * before Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Moles
{
    public class Canvas
    {
        private RenderTarget2D m_canvasRenderTarget;                    //!< Surface to draw to
        private Texture2D m_canvasTexture;                              //!< Result of drawing activity

        public Canvas()
        {
        }

        public void LoadContent()
        {
        }

        public void Init()
        {
            GraphicsDevice device = MoleGame.Instance.GraphicsDevice;

            // PreserveContents keeps earlier drawing between frames, so marks build up until Clear
            // is called. The size is taken from the back buffer at the time Init runs.
            m_canvasRenderTarget = new RenderTarget2D(device, device.PresentationParameters.BackBufferWidth, device.PresentationParameters.BackBufferHeight, false,
                SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
        }

        public void Clear()
        {
            GraphicsDevice device = MoleGame.Instance.GraphicsDevice;
            device.SetRenderTarget(m_canvasRenderTarget);
            // Clears to fully transparent, so only painted areas show when the surface is drawn.
            device.Clear(new Color(0, 0, 0, 0));
            device.SetRenderTarget(null);
        }

        public void Update(float dt)
        {
            GraphicsDevice device = MoleGame.Instance.GraphicsDevice;
            device.SetRenderTarget(m_canvasRenderTarget);

            MoleGame.Instance.m_spriteBatch.Begin(
                SpriteSortMode.Deferred,
                BlendState.NonPremultiplied);

            // Mole sprites
            for (int i = 0; i < MoleGame.kMaxPlayers; ++i)
            {
                DiggingGame.Instance.m_moles[i].DrawCanvasItems(MoleGame.Instance.m_spriteBatch);
            }

            MoleGame.Instance.m_spriteBatch.End();

            // The target must be unset before its texture is drawn.
            device.SetRenderTarget(null);
            m_canvasTexture = m_canvasRenderTarget;
        }

        public void Draw(SpriteBatch activeSpriteBatch)
        {
            // m_canvasTexture is null until the first Update.
            activeSpriteBatch.Draw(m_canvasTexture,
                new Rectangle(0, 0, (int)MoleGame.kScreen.X, (int)MoleGame.kScreen.Y),
                Color.White);
        }
    }
}
