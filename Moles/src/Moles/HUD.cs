/*
 * Static heads-up display. For each player slot it draws either a Start button prompt, when that
 * mole is not playing, or the mole's score in black. Draw reads the game's mole array on every
 * call and indexes it from 0 to kMaxPlayers-1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Moles
{
  class HUD
  {
    // Private Data:
    public static Texture2D m_starTex; // For Timed power-up... public for now...
    /// <summary>
    /// Indexed by player: top-left, top-right, bottom-left, bottom-right.
    /// </summary>
    private static Vector2[] m_scorePos = new Vector2[] { new Vector2(90,0), new Vector2(1150,0), new Vector2(90,610), new Vector2(1150,610) };
    private static Vector2[] m_iconPos = new Vector2[] { new Vector2(80,20), new Vector2(1140,20), new Vector2(80,634), new Vector2(1120,634) };


    public static void LoadContent()
    {
      m_starTex =   MoleGame.Instance.Resources.LoadTexture2D("Textures/star");
    }

    public static void Init()
    {
    }


    public static void Update(float dt)
    {
    }

    public static void Draw(SpriteBatch activeSB)
    {
      Mole[] moles = DiggingGame.Instance.m_moles;
      for (int i = 0; i < MoleGame.kMaxPlayers; i++)
      {
        if (moles[i].m_state == Mole.State.kNotPlaying)
        {
          UIButtons.Draw(i, UIButtons.Buttons.Start, m_iconPos[i], 255, false, activeSB);
        }
        else
        {
          activeSB.DrawString(MoleGame.Instance.m_fontGameSmall, "" + moles[i].m_score, m_scorePos[i], Color.Black);
        }
      }


    }
  }
}
