/*
 * Collects debug text and line and quad drawing behind static calls. The constructor adds
 * SimpleDraw.Lines and SimpleDraw.Quads as game components, and the static Line, DrawAxis and Quad
 * helpers pass their work to those classes' static Draw methods. Text uses shared static state.
 * Init must run before Draw, since Draw uses the sprite batch and font that Init sets. Update
 * empties the buffer, printf calls append to it, and Draw renders whatever has built up since the
 * last Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Branorio
{
    internal class FBDebug
    {
        static string m_debugText;
        static SpriteBatch m_spriteBatch;
        static SpriteFont m_font;
        static Vector2 m_pos;
        static Color m_colour;

        SimpleDraw.Lines m_simpleLines;
        SimpleDraw.Quads m_simpleQuads;

        public FBDebug(Game game)
        {
            m_simpleLines = new SimpleDraw.Lines(game);
            game.Components.Add(m_simpleLines);
            m_simpleQuads = new SimpleDraw.Quads(game);
            game.Components.Add(m_simpleQuads);
        }

        public static void Init(GraphicsDevice gd, SpriteFont font)
        {
            m_font = font;
            m_spriteBatch = new SpriteBatch(gd);
            m_debugText = "";
            m_pos = new Vector2(256, 128);
            m_colour = Color.Red;
        }

        public static void Update()
        {
            m_debugText = "";
        }

        public static void Draw()
        {
            Vector2 pos = m_pos;

            m_spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            m_spriteBatch.DrawString(m_font, m_debugText, pos, m_colour);

            m_spriteBatch.End();
        }

        public static void printf(string s)
        {
            // Appends with no separator, so callers add their own newlines; the text keeps growing
            // until the next Update clears it.
            m_debugText += s;
        }

        public static void Line(Vector3 p, Vector3 d)
        {
            SimpleDraw.Lines.Draw(p, d, Color.White);
        }

        public static void Line(Vector3 p, Vector3 d, Color c)
        {
            SimpleDraw.Lines.Draw(p, d, c);
        }

        /// <summary>
        /// Draws three lines of length 2 * scale centred on p, one along each world axis: red for
        /// X, green for Y, blue for Z.
        /// </summary>
        public static void DrawAxis(Vector3 p, float scale)
        {
            SimpleDraw.Lines.Draw(new Vector3(p.X + scale, p.Y, p.Z), new Vector3(p.X - scale, p.Y, p.Z), Color.Red);
            SimpleDraw.Lines.Draw(new Vector3(p.X, p.Y + scale, p.Z), new Vector3(p.X, p.Y - scale, p.Z), Color.Green);
            SimpleDraw.Lines.Draw(new Vector3(p.X, p.Y, p.Z + scale), new Vector3(p.X, p.Y, p.Z - scale), Color.Blue);
        }

        public static void DrawAxis(Matrix m, float scale)
        {
            // Endpoints start in the matrix's local space and are transformed, so the lines follow
            // its rotation, scale and translation; with scale 1 and a matrix that only translates
            // by (5, 0, 0), the red line runs from (6, 0, 0) to (4, 0, 0).
            Vector3 pxp = Vector3.Transform(new Vector3(scale, 0, 0), m);
            Vector3 pxm = Vector3.Transform(new Vector3(-scale, 0, 0), m);

            Vector3 pyp = Vector3.Transform(new Vector3(0, scale, 0), m);
            Vector3 pym = Vector3.Transform(new Vector3(0, -scale, 0), m);

            Vector3 pzp = Vector3.Transform(new Vector3(0, 0, +scale), m);
            Vector3 pzm = Vector3.Transform(new Vector3(0, 0, -scale), m);

            SimpleDraw.Lines.Draw(pxp, pxm, Color.Red);
            SimpleDraw.Lines.Draw(pyp, pym, Color.Green);
            SimpleDraw.Lines.Draw(pzp, pzm, Color.Blue);
        }

        public static void Quad(Vector3 pos, float scale)
        {
            SimpleDraw.Quads.Draw(pos, scale);
        }

        public static void Quad(Vector3 pos, float scale, Color c)
        {
            SimpleDraw.Quads.Draw(pos, scale, c);
        }        
    }
}
