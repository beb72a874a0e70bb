/*
 * Draws a string with a chosen alignment by moving its anchor point by the measured text size
 * before drawing. One overload draws at the font's natural size and the other at a given scale.
 * For Left alignment the anchor is used unchanged as the top-left corner.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SimpleDraw
{
    class Text
    {
        public enum Alignment
        {
            Left,
            Right,
            Center,
            CenterMiddle,
        }

        /// <summary>
        /// posTL is a copy, so the alignment shift does not affect the caller. For example, a
        /// 200x40 string drawn CenterMiddle at (640,90) starts at (540,70).
        /// </summary>
        public static void Draw(string text, Vector2 posTL, Alignment alignment, Color col, SpriteFont font, SpriteBatch activeSB)
        {
            switch (alignment)
            {
                case Alignment.Center:
                    {
                        Vector2 stringBounds = font.MeasureString(text);
                        posTL.X -= stringBounds.X * 0.5f;
                        break;
                    }
                case Alignment.CenterMiddle:
                    {
                        Vector2 stringBounds = font.MeasureString(text);
                        posTL.X -= stringBounds.X * 0.5f;
                        posTL.Y -= stringBounds.Y * 0.5f;
                        break;
                    }
                case Alignment.Right:
                    {
                        Vector2 stringBounds = font.MeasureString(text);
                        // Right alignment puts the end of the string at the given X.
                        posTL.X -= stringBounds.X;
                        break;
                    }
                case Alignment.Left:
                    break;
            }
            activeSB.DrawString(font, text, posTL, col);
        }

        /// <summary>
        /// Measures at scale 1 and multiplies by scale. A 200-wide string at scale 2 drawn with
        /// Center alignment is shifted 200 to the left.
        /// </summary>
        public static void Draw(string text, Vector2 posTL, float scale, Alignment alignment, Color col, SpriteFont font, SpriteBatch activeSB)
        {
            switch (alignment)
            {
                case Alignment.Center:
                    {
                        Vector2 stringBounds = font.MeasureString(text);
                        posTL.X -= stringBounds.X * scale * 0.5f;
                        break;
                    }
                case Alignment.CenterMiddle:
                    {
                        Vector2 stringBounds = font.MeasureString(text);
                        posTL.X -= stringBounds.X * scale * 0.5f;
                        posTL.Y -= stringBounds.Y * scale * 0.5f;
                        break;
                    }
                case Alignment.Right:
                    {
                        Vector2 stringBounds = font.MeasureString(text);
                        posTL.X -= stringBounds.X * scale;
                        break;
                    }
                case Alignment.Left:
                    break;
            }
            // Draws with no rotation, a zero origin and the same scale used for alignment, so the
            // shifted anchor stays the top-left corner.
            activeSB.DrawString(font, text, posTL, col, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
        }
    }
}
