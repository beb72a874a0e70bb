/*
 * Base game object with a position that its velocity moves each update, an axis-aligned box
 * overlap test, and three draw layers (background, main, foreground). Every layer draws its
 * texture with the top-left corner at position minus half size plus draw offset. An inactive
 * entity skips Update and all three draw calls. A layer whose texture is null is skipped.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Moles
{
  public class Entity
  {
    //
    // Fills:
    //
    public Vector2	m_pos		= new Vector2(0, 0);
    public Vector2	m_vel		= new Vector2(0, 0);

    //
    // Entity interface dependant items:
    //

    protected Vector2			m_texHalfSize	= new Vector2(32, 32);
    public float				m_radius		= 32;

    protected Texture2D			m_texture;
    protected Texture2D			m_bgTexture;
    protected Texture2D			m_fgTexture;    
    protected Color				m_colour = Color.White;

    /// <summary>
    /// Moves only the drawn sprite; the collision box stays centred on m_pos.
    /// </summary>
    protected Vector2			m_drawOffset = new Vector2(0, 0);

    //
    // Used by derived entities:
    //
    public bool m_active = true;

    //////////////////////////////////////////////////////////////////////////
    //
    // Public
    //
    public Entity()
    {
    }

    public virtual void LoadContent()
    {
      m_texture  = MoleGame.Instance.Resources.LoadTexture2D( "Textures/notexture");
    }

    public virtual void Update(float dt)
    {
      if (!m_active)
      {
        return;
      }

      // A simple step: a velocity of (10, 0) with dt 0.5 moves the entity 5 units right.
      m_pos += m_vel * dt;
    }

    //
    // Cheap but.... what do we want, testPts or bounding boxes?... force it to be pixel accurate or worry about
    // efficiency?
    //
    public virtual Collider.CollisionType CollideWith(Vector2 testPt, Vector2 testHalfSz, Collider.Interaction interaction)
    {
      // Each test returns early when the boxes are apart on one axis. The comparisons are strict,
      // so edges that just touch count as overlap. Example: an entity at X 100 with half size 32
      // spans 68..132, and a test box at 60 with half size 8 spans 52..68; 68 < 68 is false, so it
      // goes on.
      if ((testPt.X + testHalfSz.X) < (m_pos.X - m_texHalfSize.X))
      {
        return Collider.CollisionType.kNotTested;
      }
      else if ((testPt.X - testHalfSz.X) > (m_pos.X + m_texHalfSize.X))
      {
        return Collider.CollisionType.kNotTested;
      }
      if ((testPt.Y + testHalfSz.Y) < (m_pos.Y - m_texHalfSize.Y))
      {
        return Collider.CollisionType.kNotTested;
      }
      else if ((testPt.Y - testHalfSz.Y) > (m_pos.Y + m_texHalfSize.Y))
      {
        return Collider.CollisionType.kNotTested;
      }

      // Any overlap is reported as a wall; Object replaces this with a per-pixel lookup.
      return Collider.CollisionType.kWall;
    }


    public virtual void Draw(SpriteBatch spriteBatch)
    {
      if (!m_active)
      {
        return;
      }

      if (m_texture == null)
      {
        return;
      }

      // Example: m_pos (100, 100) with half size (32, 32) and no offset draws at (68, 68).
      Vector2 pos = m_pos - m_texHalfSize + m_drawOffset;
      spriteBatch.Draw(m_texture, pos, m_colour);
    }
    
    public virtual void DrawBackground(SpriteBatch spriteBatch)
    {
      if (!m_active)
      {
        return;
      }

      if (m_bgTexture == null)
      {
        return;
      }

      Vector2 pos = m_pos - m_texHalfSize + m_drawOffset;
      spriteBatch.Draw(m_bgTexture, pos, m_colour);
    }

    public virtual void DrawForeground(SpriteBatch spriteBatch)
    {
      if (!m_active)
      {
        return;
      }

      if (m_fgTexture == null)
      {
        return;
      }

      Vector2 pos = m_pos - m_texHalfSize + m_drawOffset;
      spriteBatch.Draw(m_fgTexture, pos, m_colour);
    }
  }
}
