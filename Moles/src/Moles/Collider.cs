/*
 * Keeps a CPU-side copy of the level's collision layer, one Color per screen pixel, and answers
 * collision queries by matching a pixel's RGB against a fixed colour table. Init must run first to
 * create the render target. Clear then draws the level's collision texture into that target and
 * reads the pixels back into the array. Until Clear has run, GetCollisionTypeAt returns
 * kNotTested. DrawRect edits the array directly, and Draw can upload the array back to the texture
 * as a half-transparent overlay.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Moles
{
    public class Collider
    {
        /// <summary>
        /// Values from kNone to kLevelEnd index CollisionColours, so a new type needs a colour at
        /// the same position.
        /// </summary>
        public enum CollisionType
        {
            kNotTested = -1, // Returned while there is no collision map yet.
            kNone = 0,
            kWall,
            kMole0,
            kMole1,
            kMole2,
            kMole3,
            kBigExplosive,
            kSmallExplosive,
            kPredExplosive,
            kWater,
            kHole,
            kLevelEnd,
            kNumCollisionTypes
        }

        /// <summary>
        /// Twelve colours, one per type from kNone to kLevelEnd in enum order; lookups compare only
        /// R, G and B, so alpha never matters.
        /// </summary>
        public static Color[] CollisionColours = {new Color(0x00, 0x00, 0x00),
                                             new Color(0x80, 0x80, 0x80),
                                             new Color(0x80, 0x80, 0XFF),
                                             new Color(0xFF, 0xFF, 0x80),
                                             new Color(0x80, 0xFF, 0x80),
                                             new Color(0xFF, 0x80, 0x80),
                                             new Color(0xFF, 0x00, 0x00),
                                             new Color(0x80, 0x00, 0x00),
                                             new Color(0x00, 0xFF, 0xFF),
                                             new Color(0x00, 0x00, 0xFF),
                                             new Color(0x00, 0x80, 0x00),
                                             new Color(0xFF, 0xFF, 0x00) };

        public enum Interaction
        {
            kInteract,
            kPeek
        }

        private bool m_renderCollisionMap = false;
        private RenderTarget2D m_collisionRenderTarget = null;
        private Texture2D m_collisionTexture = null;
        private GraphicsDevice m_graphicsDevice = null;

        /// <summary>
        /// Row-major, one entry per screen pixel; collision queries read this array, not the
        /// texture, and DrawRect writes to it.
        /// </summary>
        private Color[] m_colTexAsColours = new Color[(int)MoleGame.kScreen.X * (int)MoleGame.kScreen.Y];


        public Collider()
        {
        }

        public void LoadContent()
        {

        }

        public void Init() 
        {
            m_graphicsDevice = MoleGame.Instance.GraphicsDevice;

            // Clear reads back a kScreen-sized rectangle from this back-buffer-sized target, so
            // the back buffer must be at least kScreen in each dimension.
            m_collisionRenderTarget = new RenderTarget2D(m_graphicsDevice, m_graphicsDevice.PresentationParameters.BackBufferWidth, m_graphicsDevice.PresentationParameters.BackBufferHeight, false, m_graphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);  
        }

        public void Clear()
        {
            // Prepare the rendertarget.
            m_graphicsDevice.SetRenderTarget(m_collisionRenderTarget);
            // Black is the kNone colour, so transparent parts of the collision texture read back
            // as empty space.
            m_graphicsDevice.Clear(new Color(0, 0, 0));

            MoleGame.Instance.m_spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Draw the level geometry
            MoleGame.Instance.m_spriteBatch.Draw(DiggingGame.Instance.m_level.m_texture[(int)Level.Layers.kCollision], Vector2.Zero, Color.White);

            MoleGame.Instance.m_spriteBatch.End();

            // Stop rendering to the resource texture.
            m_graphicsDevice.SetRenderTarget(null);
            // RenderTarget2D derives from Texture2D, so this keeps a reference to the target
            // itself; once set, GetCollisionTypeAt stops returning kNotTested.
            m_collisionTexture = m_collisionRenderTarget;
            Rectangle r = new Rectangle(0, 0, (int)MoleGame.kScreen.X, (int)MoleGame.kScreen.Y);

            // Overwrites the whole array, discarding any edits made through DrawRect since the
            // previous Clear.
            m_collisionTexture.GetData(0, r, m_colTexAsColours, 0, (int)MoleGame.kScreen.X * (int)MoleGame.kScreen.Y);
        }

        public void Update(float dt)
        {
            // The array is rebuilt on every frame that R is held, each time wiping DrawRect's
            // edits.
            if (Keyboard.GetState().IsKeyDown(Keys.R) == true)
            {
                Clear();
            }

            DiggingGame.Instance.DrawCollision();
        }

        public static Color[] CollisionColour
        {
            get { return CollisionColours; }
        }

        /// <summary>
        /// Casting truncates toward zero, so fractions map to the pixel they fall in, but a value
        /// such as -0.5 becomes 0 and counts as on-screen. Returns -1 off-screen, otherwise y *
        /// width + x; for example, (3, 2) on a screen W pixels wide gives 2W + 3.
        /// </summary>
        private int CoordAsCollisionArrayIdx(Vector2 pos)
        {
            int screenW = (int)MoleGame.kScreen.X;
            int screenH = (int)MoleGame.kScreen.Y;

            int x = (int)pos.X;
            int y = (int)pos.Y;

            if (x < 0 || x >= screenW || y < 0 || y >= screenH)
            {
                return -1;
            }
                        
            int idx = y * screenW + x;

            return idx;
        }

        private int CoordAsCollisionArrayIdx(int x, int y)
        {
            int screenW = (int)MoleGame.kScreen.X;
            int screenH = (int)MoleGame.kScreen.Y;

            if (x < 0 || x >= screenW || y < 0 || y >= screenH)
            {
                return -1;
            }

            int idx = y * screenW + x;

            return idx;
        }

        public CollisionType GetCollisionTypeAt(Vector2 pos)
        {
            if (m_collisionTexture == null)
            {
                return CollisionType.kNotTested;
            }

            int idx = CoordAsCollisionArrayIdx(pos);
            Color col;
            // Off-screen positions count as a wall.
            if (idx >= 0)
            {
                col = m_colTexAsColours[idx];
            }
            else
            {
                col = CollisionColours[(int)CollisionType.kWall];
            }

            // First RGB match wins, so the table's colours must stay distinct; a colour missing
            // from the table falls through to kNone.
            for (int i = 0; i < (int)CollisionType.kNumCollisionTypes; i++)
            {
                if (col.R == CollisionColours[i].R && 
                    col.G == CollisionColours[i].G &&
                    col.B == CollisionColours[i].B)
                {
                    return (CollisionType)i;
                }
            }

            return CollisionType.kNone;
        }

        /// <summary>
        /// Paints c over a w×h block at (x, y) in the array only, leaving water pixels as they are.
        /// A negative x or y rejects the whole block. When a cell lands off-screen, the inner loop
        /// stops, so the rest of that column is skipped and the next column is tried.
        /// </summary>
        public void DrawRect(int x, int y, int w, int h, Color c)
        {
            if (x < 0 || y < 0)
            {
                return;
            }

            for (int i = 0; i < w; i++)
            {
                for (int j = 0; j < h; j++)
                {
                    int curX = x + i;
                    int curY = y + j;
                    int idx = CoordAsCollisionArrayIdx(curX, curY);

                    if (idx == -1)
                    {
                        break;
                    }

                    bool isWater = ((m_colTexAsColours[idx].R == CollisionColours[(int)CollisionType.kWater].R) &&
                                      (m_colTexAsColours[idx].G == CollisionColours[(int)CollisionType.kWater].G) &&
                                      (m_colTexAsColours[idx].B == CollisionColours[(int)CollisionType.kWater].B));

                    if (!isWater)
                    {                    
                        m_colTexAsColours[idx] = c;
                    }
                }
            }
        }

        /// <summary>
        /// Only when m_renderCollisionMap is set: uploads the array to the target and draws it over
        /// the whole screen at alpha 0x80. Clear must have run first, because m_collisionTexture is
        /// null until then.
        /// </summary>
        public void Draw(SpriteBatch activeSpriteBatch)
        {
            if (m_renderCollisionMap)
            {
                m_collisionTexture.SetData(m_colTexAsColours, 0, (int)MoleGame.kScreen.X * (int)MoleGame.kScreen.Y);
                activeSpriteBatch.Draw(m_collisionTexture, new Rectangle(0, 0, (int)MoleGame.kScreen.X, (int)MoleGame.kScreen.Y), new Color(0xff, 0xff, 0xff, 0x80));
            }
        }
    }
}
