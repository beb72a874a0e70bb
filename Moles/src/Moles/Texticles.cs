/*
 * Animates short-lived floating text. Start records each item's starting state and precomputed
 * per-second rates. Update advances every item by the elapsed game time and interpolates position,
 * scale, rotation and alpha toward their final values. Draw renders each item's current state
 * centred on its position. Items whose life runs out are drawn once more at their final state and
 * removed at the start of the next Update. LoadContent must supply the font and sprite batch
 * before Draw, and Draw expects that batch to be already begun.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Moles
{
    #region Particle 

    public class Texticles
    {
        public class TexticleData
        {
            // User provided or computed at the start
            public string text;
            public Vector2 initialPos;
            public Vector2 initialScale;
            public float initialRotation;
            public float initialAlpha;
            public float lifetime;

            // Precomputed
            public float lifeRemaining;
            public Vector2 movementPerSecond;
            public float rotationPerSecond;
            public Vector2 finalScale;
            public float finalAlpha;

            // Misc
            public bool finished;

            // Used locally in draw
            public Vector2 pos;
            public Vector2 scale;
            public float rotation;
            public float alpha;
            public Color color;
        }

        private SpriteBatch m_spriteBatch;
        private SpriteFont m_font;
        private Game m_game;
        private List<TexticleData> m_texticles;                               //!< Active texticles
        private List<TexticleData> m_expired;                               //!< To be destroyed

        public Texticles()
        {
            m_texticles = new List<TexticleData>();
            m_expired = new List<TexticleData>();
        }

        public void LoadContent(Game game, ContentManager content, SpriteBatch spriteBatch, SpriteFont font)
        {
            m_game = game;
            m_spriteBatch = spriteBatch;
            m_font = font;
        }

        public void Start(string text, Vector2 pos, Color color, float life)
        {
            // Text that stays in place, at scale 1 and with no rotation, and fades from full
            // opacity to zero over life.
            Start(text, pos, color, 1.0f, life, new Vector2(1.0f, 1.0f), new Vector2(1.0f, 1.0f), pos, 0.0f);
        }

        public void Start(string text, Vector2 pos, Color color, float initialAlpha, float lifetime, Vector2 initialScale, Vector2 finalScale, Vector2 finalPos, float rotationPerSecond)
        {
            TexticleData newTexticle = new TexticleData();

            // Save off & precompute the starting state
            newTexticle.text = text;
            newTexticle.initialPos = pos;
            newTexticle.initialRotation = 0.0f;
            newTexticle.initialScale = initialScale;
            newTexticle.initialAlpha = initialAlpha;
            newTexticle.lifetime = lifetime;
            newTexticle.lifeRemaining = newTexticle.lifetime;
            // Spreads the travel evenly over the lifetime, which must be above zero. For example,
            // moving from (0,0) to (100,0) over 2 s gives (50,0) per second.
            newTexticle.movementPerSecond = (finalPos - pos) / lifetime;
            newTexticle.rotationPerSecond = rotationPerSecond;
            newTexticle.finalScale = finalScale;
            // Every texticle fades to fully transparent.
            newTexticle.finalAlpha = 0.0f;
            newTexticle.color = color;
            newTexticle.finished = false;

            m_texticles.Add(newTexticle);
        }

        public void Update(GameTime gameTime)
        {
            float elapsedSec = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Kill expired items
            foreach (TexticleData ticle in m_expired)
            {
                m_texticles.Remove(ticle);
            }
            m_expired.Clear();

            // Update existing texticles
            for (int i = 0; i < m_texticles.Count; ++i)
            {
                m_texticles[i].lifeRemaining -= elapsedSec;

                // Expired
                if (m_texticles[i].lifeRemaining < 0.0f)
                {
                    m_texticles[i].lifeRemaining = 0.0f;
                    m_texticles[i].finished = true;
                    m_expired.Add(m_texticles[i]);

                    // Snaps to the exact end state instead of overshooting by the frame's extra
                    // time.
                    m_texticles[i].pos = m_texticles[i].initialPos + (m_texticles[i].movementPerSecond * m_texticles[i].lifetime);
                    m_texticles[i].scale = m_texticles[i].finalScale;
                    m_texticles[i].rotation = m_texticles[i].initialRotation + (m_texticles[i].rotationPerSecond * m_texticles[i].lifetime);
                    m_texticles[i].alpha = m_texticles[i].finalAlpha;
                }
                // Interpolate
                else
                {
                    float age = m_texticles[i].lifetime - m_texticles[i].lifeRemaining;

                    // The fraction of life used. In the example above, 0.5 s into a 2 s life gives
                    // t = 0.25, position (25,0), and alpha 0.75 when starting from 1.
                    float t = age / m_texticles[i].lifetime;

                    m_texticles[i].pos = m_texticles[i].initialPos + (m_texticles[i].movementPerSecond * age);
                    m_texticles[i].scale = m_texticles[i].initialScale + ((m_texticles[i].finalScale - m_texticles[i].initialScale) * t);
                    m_texticles[i].rotation = m_texticles[i].initialRotation + (m_texticles[i].rotationPerSecond * age);
                    m_texticles[i].alpha = m_texticles[i].initialAlpha + ((m_texticles[i].finalAlpha - m_texticles[i].initialAlpha) * t);
                }
            }
        }

        public void Draw()
        {
            foreach (TexticleData ticle in m_texticles)
            {
                // Maps alpha from the 0 to 1 range onto 0 to 255.
                byte newAlpha = (byte)(ticle.alpha * 255.0f);
                Color finalColor = new Color(ticle.color.R, ticle.color.G, ticle.color.B, newAlpha);
                Vector2 origin = m_font.MeasureString(ticle.text);
                Vector2 movedPos = ticle.pos;
                // origin holds the text's unscaled size, and subtracting half its scaled size
                // centres the text on pos. Rotation still pivots about the text's top-left corner,
                // because Vector2.Zero is passed as the origin.
                movedPos.X -= (origin.X * ticle.scale.X) / 2.0f;
                movedPos.Y -= (origin.Y * ticle.scale.Y) / 2.0f;

                // The 0.5 layer depth only matters if the caller's batch sorts by depth.
                m_spriteBatch.DrawString(m_font, ticle.text, movedPos, finalColor, ticle.rotation, Vector2.Zero, ticle.scale, SpriteEffects.None, 0.5f);
            }
        }
    }

    #endregion
}
