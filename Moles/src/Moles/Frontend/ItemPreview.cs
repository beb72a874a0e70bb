/*
 * One level thumbnail on the level select screen. It draws a picture stretched into a rectangle
 * inset from the frame, adds a lock overlay when locked, and then draws the frame. The frame and
 * lock textures are static. LoadSharedContent has to run before any instance is built, because the
 * constructor copies the small frame reference at that moment. Update sets the tint from the
 * highlight flag, and Draw adds the caller's page slide offset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Moles.Frontend
{
  public class ItemPreview
  {
    //
    // Shared stuffaroos:
    //
    static public Vector2 m_smallPicSize = new Vector2(306, 169);
    static public Vector2 m_bigPicSize = new Vector2(306, 391);
    static public fbTexture2D ms_smallFrameTex = null;
    static public fbTexture2D ms_bigFrameTex = null;
    static public fbTexture2D ms_lockedTex = null;

    // This is to the TOP LEFT of the picture contents not to the frame itself.
    static public Vector2 ms_picOffset = new Vector2(5, 5);

    public static void LoadSharedContent()
    {
      ms_smallFrameTex = MoleGame.Instance.Resources.LoadTexture2D("FrontEnd/fe_levelSelectFrame", ResourceManager.Priority.Whenever);
      ms_bigFrameTex = MoleGame.Instance.Resources.LoadTexture2D("FrontEnd/fe_levelSelectFrameBig", ResourceManager.Priority.Whenever);
      ms_lockedTex = MoleGame.Instance.Resources.LoadTexture2D("FrontEnd/fe_levelSelectLocked", ResourceManager.Priority.Whenever);
    }

    //
    // Public:
    //
    public Vector2 m_pos = new Vector2(-720, 64);
    public fbTexture2D m_texture;
    public fbTexture2D m_frameTex;
    public string m_path = ""; // Folder of level...path...
    public bool m_highlighted = false;
    public Color m_colour = Color.White;
    public Vector2 m_picSize = new Vector2(305, 169);
    public bool m_isLocked = false;

    //
    // Public
    //
    public ItemPreview()
    {
      // Copies whatever the static holds right now; the reference stays null when
      // LoadSharedContent has not yet run.
      m_frameTex = ms_smallFrameTex; // fb haxor as const init in statics no work...
    }

    public void Update(float dt)
    {
      // Dims unselected items to dark grey; the lock overlay uses the same tint.
      m_colour = (m_highlighted) ? Color.White : new Color(64, 64, 64, 255);
    }

    public void Draw(SpriteBatch activeSB, Vector2 offset)
    {
      // Example: m_pos (107, 158) plus (5, 5) plus a slide offset of (-1280, 0) gives (-1168,
      // 163).
      Vector2 picPos = m_pos + ms_picOffset + offset;

      // The texture is stretched to m_picSize whatever its own size, with coordinates cut to whole
      // pixels.
      activeSB.Draw(m_texture.Texture, new Rectangle((int)picPos.X, (int)picPos.Y, (int)m_picSize.X, (int)m_picSize.Y), m_colour);  

      if (m_isLocked)
      {            
        activeSB.Draw(ms_lockedTex.Texture, new Rectangle((int)picPos.X, (int)picPos.Y, (int)m_picSize.X, (int)m_picSize.Y), m_colour);  
      }

      // The frame sits at m_pos without the picture inset and is never dimmed.
      activeSB.Draw(m_frameTex.Texture, m_pos + offset, Color.White);          
    }
  }

}
