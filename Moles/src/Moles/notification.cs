/*
 * Shows a popup with a title and message that hides itself after m_duration seconds by clearing
 * m_drawMe. m_alpha and m_colour come from the UIElement base, whose Update runs after the timer.
 * Draw scales the background and text by LerpSinBounce of m_alpha, so the popup grows and
 * overshoots as alpha rises. A custom texture replaces the background and text. The blocking
 * variant sets a flag shared by all instances that pauses every timer and dims the screen until
 * Dismiss clears it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace Moles
{
    public class Notification : Frontend.UIElement
    {
        public Vector2 m_pos;
        private String m_title;
        private String m_text;
        private float m_timer;
        public float m_duration;

        private Texture2D m_customTex;

        private bool m_blocking;
        /// <summary>
        /// Shared by all instances: while it is set, Update freezes every notification's countdown,
        /// not only the blocking one's.
        /// </summary>
        private static bool ms_blockerActive = false;
        public static bool BlockerActive { get { return ms_blockerActive; } }
        
        private static Texture2D ms_bgTex;
        private static Texture2D ms_plainWhite;
        private static SpriteFont ms_fontPlainBold;
        private static SpriteFont ms_fontPlain;
        
        private static Rectangle ms_FSQRect = new Rectangle(0, 0, (int)MoleGame.kScreen.X, (int)MoleGame.kScreen.Y);

        private static Vector2 ms_titlePos = new Vector2(70f, 27f);
        private static Vector2 ms_textPos = new Vector2(70f, 50f);

        public Notification()
        {
            m_pos = new Vector2(MoleGame.kScreen.X/2f - 167f, 586f);
            m_timer = 0f;
            m_duration = 3f;

            m_title = "";
            m_text = "";
            m_customTex = null;

            m_blocking = false;
        }

        public static void LoadSharedContent()
        {
            ms_bgTex = MoleGame.Instance.Resources.LoadTexture2D("UI/notificationBG");
            ms_plainWhite = MoleGame.Instance.Resources.LoadTexture2D("Textures/white");
            ms_fontPlainBold = MoleGame.Instance.Content.Load<SpriteFont>("Fonts/NormalBold");
            ms_fontPlain = MoleGame.Instance.m_fontPlain;
        }

        public void Init()
        {
        }

        public void Show(String title, String message)
        {
            m_title = title;
            m_text = message;
            // Each Show restarts the countdown from m_duration, so callers can change m_duration
            // beforehand.
            m_timer = m_duration;
            m_drawMe = true;
            m_customTex = null;
            // This clears only the instance flag; the shared blocker flag stays as it was.
            m_blocking = false;
        }

        public void Show(String title, String message, bool block)
        {
            Show(title, message);
            m_blocking = block;
            // Passing false here also clears any blocker set by another notification.
            ms_blockerActive = block;
        }

        public void Show(String title, String message, Texture2D customTex)
        {
            Show(title, message);
            // The plain Show runs first and clears m_customTex, so it is assigned afterwards.
            m_customTex = customTex;
        }

        public void Dismiss()
        {
            ms_blockerActive = false;
            // Dismiss sets the timer to 0.01 rather than zero so the next Update still counts down
            // and hides the popup; at 60 fps, a dt of about 0.0167 ends it on the next frame.
            m_timer = 0.01f;
        }

        public override void Update(float dt)
        {
            // The timer runs only while no blocker is active and a countdown remains.
            if (ms_blockerActive ==  false && m_timer > 0)
            {
                m_timer -= dt;
                if (m_timer <= 0)
                {
                    m_timer = 0;
                    m_drawMe = false;
                }
            }

            base.Update(dt);
        }

        public void Draw(SpriteBatch activeSB)
        {
            // Visibility depends on m_alpha, not m_drawMe, so the popup keeps drawing until alpha
            // reaches zero.
            if (m_alpha > 0)
            {
                if (m_blocking)
                {
                    DrawFullscreenQuad(activeSB);
                }

                if (m_customTex != null)
                {
                    DrawWithNoText(activeSB, m_customTex);
                    return;
                }

                // Alpha 0 gives scale 0, about 0.8 gives the peak of about 1.17, and 1 gives 1;
                // the box grows about its fixed centre.
                float scale = Branorio.Maths.LerpSinBounce(0f, 1f, m_alpha);

                Vector2 centre = m_pos + new Vector2(ms_bgTex.Width*0.5f, ms_bgTex.Height*0.5f);
                Vector2 currSize = new Vector2(ms_bgTex.Width * scale, ms_bgTex.Height * scale);

                Vector2 topLeft = new Vector2(centre.X - currSize.X*0.5f, centre.Y-currSize.Y*0.5f);
                
                Rectangle rect = new Rectangle((int)topLeft.X, (int)topLeft.Y, (int)currSize.X, (int)currSize.Y);

                // The text is black, with the same alpha as the background.
                Color darkColour = new Color(0, 0, 0, (int)m_colour.A);

                activeSB.Draw(ms_bgTex, rect, m_colour);

                // The text offsets are scaled too, so the title and message keep their places
                // within the scaled background.
                activeSB.DrawString(ms_fontPlainBold, m_title, topLeft + ms_titlePos*scale, darkColour, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
                activeSB.DrawString(ms_fontPlain, m_text, topLeft + ms_textPos*scale, darkColour, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
            }
        }

        public void DrawWithNoText(SpriteBatch activeSB, Texture2D customTex)
        {
            float scale = Branorio.Maths.LerpSinBounce(0f, 1f, m_alpha);

            Vector2 centre = m_pos + new Vector2(customTex.Width * 0.5f, customTex.Height * 0.5f);
            Vector2 currSize = new Vector2(customTex.Width * scale, customTex.Height * scale);

            Vector2 topLeft = new Vector2(centre.X - currSize.X * 0.5f, centre.Y - currSize.Y * 0.5f);

            Rectangle rect = new Rectangle((int)topLeft.X, (int)topLeft.Y, (int)currSize.X, (int)currSize.Y);

            activeSB.Draw(customTex, rect, m_colour);
        }

        public void DrawFullscreenQuad(SpriteBatch activeSB)
        {
            if (m_colour.A != 0)
            {
                // The check is on m_colour.A, but the dimming alpha is m_alpha × 196, so it ranges
                // from 0 to 196 black.
                activeSB.Draw(ms_plainWhite, ms_FSQRect, new Color(0, 0, 0, (int)(m_alpha * 196f)));
            }
        }

    }

}
