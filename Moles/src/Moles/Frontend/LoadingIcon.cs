/*
 * Draws a "Loading..." label over a full-screen black dim, both faded by the alpha held in
 * UIElement.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Moles;

namespace Moles.Frontend
{
    public class LoadingIcon : UIElement
    {
        Vector2 m_pos;

        public LoadingIcon()
        {
            // Centred horizontally, 72 pixels above the bottom edge.
            m_pos = new Vector2(MoleGame.kScreen.X / 2.0f, MoleGame.kScreen.Y - 72.0f);
            m_fadeDuration = 0.25f;
        }

        public void LoadContent()
        {
        }

        public void Init()
        {

        }

        public override void Update(float dt)
        {
            base.Update(dt);
        }

        public void Draw(SpriteBatch activeSB)
        {
            if (m_alpha <= 0.0f)
            {
                return;
            }

            // The dim's alpha scales with m_alpha: it is 96 at full alpha and (int)48 at 0.5.
            activeSB.Draw(Flasher.ms_texture, new Rectangle(0, 0, (int)MoleGame.kScreen.X, (int)MoleGame.kScreen.Y), new Color(0,0,0, (int)(96.0f*m_alpha)));

            SimpleDraw.Text.Draw("Loading...", m_pos, SimpleDraw.Text.Alignment.CenterMiddle, m_colour, MoleGame.Instance.m_fontGameSmall, activeSB);
        }
    }
}
