/*
 * An Entity that loads up to four textures by name, with the literal string "null" meaning none,
 * and keeps a copy of the collision texture's pixels in memory. Its collision test runs the base
 * box test first. It then maps the test point into pixel space and matches that pixel's colour
 * against the Collider colour table. The index of the first match is the collision type. The box
 * half size comes from the collision texture, so the box and the pixel lookup cover the same area.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Moles
{
  class Object : Entity
  {
    // Private data:
    private Texture2D m_collisionTex;
    private Color[] m_colTexAsColours;

    public Object()
    {
    }


    public void LoadContent(string textureFile, string bgTextureFile, string fgTextureFile, string collisionFile)
    {
      if (textureFile != "null")
      {
        m_texture = MoleGame.Instance.Resources.LoadTexture2D(textureFile);
      }

      if (bgTextureFile != "null")
      {
        m_bgTexture = MoleGame.Instance.Resources.LoadTexture2D(bgTextureFile);
      }

      if (fgTextureFile != "null")
      {
        m_fgTexture = MoleGame.Instance.Resources.LoadTexture2D(fgTextureFile);
      }

      if (collisionFile != "null")
      {
        m_collisionTex = MoleGame.Instance.Resources.LoadTexture2D(collisionFile);
      }

      // Update texture MIDPOINT!:
      m_texHalfSize.X = m_collisionTex.Width / 2;
      m_texHalfSize.Y = m_collisionTex.Height / 2;

      // Row-major copy of every pixel, width times height entries, read once here so collision
      // queries need no texture access.
      m_colTexAsColours = new Color[(m_collisionTex.Width * m_collisionTex.Height)];
      Rectangle sourceRectangle = new Rectangle(0, 0, m_collisionTex.Width, m_collisionTex.Height);
      m_collisionTex.GetData<Color>(0, sourceRectangle, m_colTexAsColours, 0, (m_collisionTex.Width * m_collisionTex.Height));
    }

    // Useful helper
    private int CoordAsCollisionArrayIdx(Vector2 pos)
    {
      int width  = m_collisionTex.Width;
      int height = m_collisionTex.Height;
      int x      = (int)pos.X;
      int y      = (int)pos.Y;

      // A point outside the texture returns -1, which the caller treats as no collision.
      if (x < 0 || x >= width)
      {
        return -1;
      }

      if (y < 0 || y >= height)
      {
        return -1;
      }

      // Example: with width 64, point (10, 2) gives index 138.
      int idx = (y * width) + x;
      return idx;
    }

    //
    // More accurate (texture based) collision detection
    //
    public override Collider.CollisionType CollideWith(Vector2 testPt, Vector2 testHalfSz, Collider.Interaction interaction)
    {
      // An inactive object never collides; Explosive relies on this to fire once.
      if (!m_active)
      {
        return Collider.CollisionType.kNotTested;
      }

      if (base.CollideWith(testPt, testHalfSz, interaction) == Collider.CollisionType.kWall)
      {
        // Moves the point from world space to texture space. Example: m_pos (200, 100), half size
        // (32, 32) and test point (190, 110) give (22, 42). Only the centre point is sampled;
        // testHalfSz is used just in the box test.
        Vector2 localSpacePt = (testPt - m_pos) + m_texHalfSize;
        int colIdx = CoordAsCollisionArrayIdx(localSpacePt);

        if (colIdx < 0)
        {
          return Collider.CollisionType.kNotTested;
        }

        Color texColour = m_colTexAsColours[colIdx];

        // Compare colour with re-mappable list
        for (int i = 0; i < (int)Collider.CollisionType.kNumCollisionTypes; i++)
        {
          if (texColour.R == Collider.CollisionColours[i].R &&
              texColour.G == Collider.CollisionColours[i].G &&
              texColour.B == Collider.CollisionColours[i].B)
          {
            return (Collider.CollisionType)i;
          }
        }
      }

      return Collider.CollisionType.kNotTested;
    }

  }
}
