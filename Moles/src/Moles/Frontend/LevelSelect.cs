/*
 * Front-end menu that lays level thumbnails over five pages, each one screen width to the right of
 * the last. Page 0 offers random levels, with one tall preview covering slots 0 and 3. Pages 1 to
 * 4 each hold six levels read from a "World N" folder. Enter builds the grid; Update lets any
 * player's pad move a (page, slot) cursor, change page, confirm or back out. After a confirm, a
 * flash plays over the chosen picture, and the menu moves to game start once the flash ends. Exit
 * hands the chosen path to the game.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework.GamerServices;
using Moles.Frontend;
using System.IO;

namespace Moles.Frontend
{
  public class LevelSelect : Menu
  {
    //
    // Definitions/Consts:
    //
    enum GameMode
    {
      kNone = 0,
      kMultiPlayer,
    }

    /// <summary>
    /// One random page plus kMaxNumWorlds world pages.
    /// </summary>
    private const int kMaxNumPages = 5; // Including extra page for Randoms already sorted...
    public const int kMaxNumWorlds = 4;
    public const int kMaxNumLevelsPerPage = 6;
    private const int kNumLevelsPerRow = 3;

    //
    // Public Data
    //

    // Shared level availability - for trial mode etc...:
    public static bool[,] ms_levelAvailable = new bool[,]{ {true, true, false, false, false, false}, 
                                                              {true, true, false, false, false, false}, 
                                                              {true, true, false, false, false, false}, 
                                                              {true, true, false, false, false, false} } ;


    /// <summary>
    /// Slot positions are column times 375 and row times 222 from this corner. Example: slot 4 is
    /// column 1, row 1, which gives (482, 380) on page 0.
    /// </summary>
    private Vector2 m_ItemPreviewPosTL = new Vector2(107 , 158); // Position of top left one (i.e [0/0]) in the virtual 1280x720 space (spacing below)
    private Vector2 m_ItemPreviewSpacing = new Vector2(375,222);

    //
    // Private Data
    //
    // Textures:
    private string            m_baseDir;
    private Texture2D[]	      m_bgTextures;
    private Vector2[]         m_bgTexturePos;
    private ItemPreview[,]    m_previews;

    // Big Random preview:
    private ItemPreview m_bigPreview;

    // UI related:
    private int m_selectedLevel;
    private int m_currentPage = 1; // Start on second page in case we're in Trial Mode (and the other ones will be full of locks!)


    private Flasher m_flasher;
    /// <summary>
    /// Once set, the input loop stops and the menu only waits for the flash to finish.
    /// </summary>
    private bool	m_levelSelected;

    // Sliding...:
    private Vector2 m_drawOffset = new Vector2(0,0);
    private Vector2 m_drawOffsetTarget = new Vector2(0, 0);


    //
    // Implement menu interface
    //
    public LevelSelect(FEMenuSystem m) : base(m)
    {
      m_flasher = new Flasher(0, 0, 5, 5);
    }

    //
    // LOAD Content
    //
    public override void LoadContent(ResourceManager rm)
    {
      m_bgTextures = new Texture2D[kMaxNumPages];
      m_bgTextures[0] = rm.LoadTexture2D("FrontEnd/fe_levelSelectSpecial");
      m_bgTextures[1] = rm.LoadTexture2D("FrontEnd/fe_levelSelectGrass");
      m_bgTextures[2] = rm.LoadTexture2D("FrontEnd/fe_levelSelectWood");
      m_bgTextures[3] = rm.LoadTexture2D("FrontEnd/fe_levelSelectSnow");
      m_bgTextures[4] = rm.LoadTexture2D("FrontEnd/fe_levelSelectDesert");

      m_bgTexturePos = new Vector2[kMaxNumPages];
      for (int i = 0; i < kMaxNumPages; i++)
      {
        // Each background sits one screen width further right, which matches the page offsets
        // Enter gives the previews.
        m_bgTexturePos[i] = new Vector2(i * MoleGame.kScreen.X, 0);
      }

    }

    // Inits shared variables between sessions:
    public override void Init()
    {
      // Outside trial mode every level is unlocked. In trial mode the table keeps its values,
      // which open the first two levels of each world. The table is static, so an unlock persists
      // between visits.
      if (!Guide.IsTrialMode)
      {
        // Outside Trial Mode, every level is available!
        for (int i = 0; i < kMaxNumWorlds; i++)
        {
          for (int j = 0; j < kMaxNumLevelsPerPage; j++)
          {
            ms_levelAvailable[i,j] = true;
          }
        }
      }

    }

    //
    // Menu Interface:
    //
    public override void Enter()
    {
      // Runs on every entry, so the availability table is current before the lock flags are set
      // below.
      Init();

      //
      // Cache level info:
      //
      m_baseDir = "Levels/Multiplayer";
      // s is a file path under the content root and goes into the stored level paths. Textures are
      // loaded with m_baseDir, which is relative to the content manager.
      string s = MoleGame.Instance.Content.RootDirectory + "/" + m_baseDir;
      DirectoryInfo levelsDir = new DirectoryInfo(s);

      // 6 items per page...
      m_previews = new ItemPreview[kMaxNumPages, kMaxNumLevelsPerPage];

      //
      // Special case first one:
      //
      int currPage = 0; // Randoms...
      Vector2 pageOffset = new Vector2(currPage * MoleGame.kScreen.X, 0);
      for (int j = 0; j < kMaxNumLevelsPerPage; j++)
      {

        m_previews[currPage, j] = new ItemPreview();

        // Slots run row by row, three per row: slot 5 is column 2, row 1.
        int colIdx = j % kNumLevelsPerRow;
        int rowIdx = j / kNumLevelsPerRow;
        m_previews[currPage, j].m_pos = new Vector2(colIdx * m_ItemPreviewSpacing.X, rowIdx * m_ItemPreviewSpacing.Y) + m_ItemPreviewPosTL + pageOffset;
      }

      // Directly specify level path...
      // first slot gets OVERRIDEN by the big slot in the same position!
      m_bigPreview = new ItemPreview();
      m_bigPreview.m_path = "";
      // The tall preview starts where slot 0 is. Its height of 391 is one row spacing of 222 plus
      // a small picture of 169, so it covers slots 0 and 3 exactly.
      m_bigPreview.m_pos = m_ItemPreviewPosTL + pageOffset;
      m_bigPreview.m_picSize = ItemPreview.m_bigPicSize;
      m_bigPreview.m_frameTex = ItemPreview.ms_bigFrameTex; // fb haxor as const init in statics no work...

      ResourceManager rm = MoleGame.Instance.Resources;
      m_bigPreview.m_texture = rm.LoadTexture2D("FrontEnd/fe_levelSelect_randAll", ResourceManager.Priority.Whenever);
      // Slots 0 and 3 share this texture and the path "Random 0", so either cursor position under
      // the tall preview picks the same random level.
      m_previews[currPage, 0].m_texture = m_bigPreview.m_texture;
      m_previews[currPage, 0].m_path = "Random 0";

      m_previews[currPage, 1].m_texture = rm.LoadTexture2D("FrontEnd/fe_levelSelect_randGrass", ResourceManager.Priority.Whenever);
      m_previews[currPage, 1].m_path = "Random 1";

      m_previews[currPage, 2].m_texture = rm.LoadTexture2D("FrontEnd/fe_levelSelect_randJungle", ResourceManager.Priority.Whenever);
      m_previews[currPage, 2].m_path = "Random 2";

      m_previews[currPage, 3].m_texture = m_bigPreview.m_texture;
      m_previews[currPage, 3].m_path = "Random 0";

      m_previews[currPage, 4].m_texture = rm.LoadTexture2D("FrontEnd/fe_levelSelect_randSnow", ResourceManager.Priority.Whenever);
      m_previews[currPage, 4].m_path = "Random 3";

      m_previews[currPage, 5].m_texture = rm.LoadTexture2D("FrontEnd/fe_levelSelect_randDesert", ResourceManager.Priority.Whenever);
      m_previews[currPage, 5].m_path = "Random 4";

      //
      // Procedural Worlds:
      //
      DirectoryInfo[] worldsDir = levelsDir.GetDirectories();
      // Always four worlds; the folder listing above does not change this count.
      int numWorlds = kMaxNumWorlds; // Make slots for available worlds only...

      // worldNum 1 to 4 is both the page index and the folder number; the availability table is
      // indexed from zero, hence worldNum-1 below.
      for (int worldNum = 1; worldNum < (numWorlds + 1); worldNum++) // (world] - because 0 is Randoms...
      {
        string subStr = s + "/World " + worldNum;
        DirectoryInfo worldDir = new DirectoryInfo(subStr);

        int numLevels = kMaxNumLevelsPerPage; // 6.
        pageOffset = new Vector2(worldNum * MoleGame.kScreen.X, 0); 

        for (int levelNum = 0; levelNum < numLevels; levelNum++)
        {
          m_previews[worldNum, levelNum] = new ItemPreview();
          // Two-digit level folder numbered from 1. Example: world 2, level index 0 gives the
          // world folder path followed by "/01".
          m_previews[worldNum, levelNum].m_path = worldDir + "/" + string.Format("{0:00}", levelNum+1);
          m_previews[worldNum, levelNum].m_texture = MoleGame.Instance.Resources.LoadTexture2D(m_baseDir + "/World " + worldNum + "/" + string.Format("{0:00}", levelNum+1) + "/" + "preview", ResourceManager.Priority.Whenever);
          int colIdx = levelNum % kNumLevelsPerRow;
          int rowIdx = levelNum / kNumLevelsPerRow;
          m_previews[worldNum, levelNum].m_pos = new Vector2(colIdx * m_ItemPreviewSpacing.X, rowIdx * m_ItemPreviewSpacing.Y) + m_ItemPreviewPosTL + pageOffset;

          // If in trial mode, mark as locked if not in trial set:
          if (Guide.IsTrialMode)
          {
            // Locking happens only in trial mode; otherwise m_isLocked keeps its default of false.
            m_previews[worldNum, levelNum].m_isLocked = !ms_levelAvailable[worldNum-1,levelNum];
          }
        }

      }

      //
      // Set default...
      //
      m_currentPage = 1; // don't start from randoms page... (especially good for trial mode!)
      // m_selectedLevel is not reset, so the cursor keeps its slot from the previous visit.
      m_levelSelected = false;

      // HIDE IT
      MoleGame.Instance.LoadingIcon.m_drawMe = false;
    }

    public override void Exit()
    {
      // On page 0, slots 0 and 3 both give "Random 0".
      DiggingGame.Instance.SetLevel(m_previews[m_currentPage, m_selectedLevel].m_path);
    }



    public override void Update(float dt)
    {
      // All four pads are polled, so any player can drive the menu. Several presses in one frame
      // are applied in order, until a level is confirmed.
      for (int i = 0; i < MoleGame.kMaxPlayers && !m_levelSelected; i++)
      {
        if (Branorio.Input.AnyInputPressed(i, Branorio.Input.AnyDirection.kLeft))  
        {
          FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Navigate);

          m_selectedLevel--;
          // After the decrement, (slot+1)%3 is 0 only when the cursor has left the left column: 0
          // becomes -1, or 3 becomes 2. It then moves to the previous page and adds 3 to land on
          // the same row's right column. Example: page 2, slot 3 becomes page 1, slot 5. On page 0
          // it stays put.
          if (((m_selectedLevel+1) % kNumLevelsPerRow) == 0)
          {
            m_currentPage--;
            if (m_currentPage < 0)
            {
              m_currentPage = 0;
              m_selectedLevel ++;
            }
            else
            {
              m_selectedLevel += kNumLevelsPerRow;
            }

          }
        }

        if (Branorio.Input.AnyInputPressed(i, Branorio.Input.AnyDirection.kRight))  
        {
          FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Navigate);
          m_selectedLevel++;

          // A slot that is a multiple of 3 after the increment means the cursor went past the
          // right column: 2 becomes 3, or 5 becomes 6. On the next page it subtracts 3, landing on
          // the same row's left column.
          if ((m_selectedLevel % kNumLevelsPerRow) == 0)
          {
            m_currentPage++;
            // The page bound is checked first, so the array is never indexed with page 5.
            if ( (m_currentPage >= kMaxNumPages) || (m_previews[m_currentPage,0] == null) )
            {
              m_currentPage--;
              m_selectedLevel--;
            }
            else
            {
              m_selectedLevel-=kNumLevelsPerRow;
            }
          }

        }


        // Clamp...:
        m_currentPage = MathHelper.Clamp(m_currentPage, 0, kMaxNumPages - 1);

        if (Branorio.Input.AnyInputPressed(i, Branorio.Input.AnyDirection.kDown))
        {
          FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Navigate);

          // Down works only from the top row, so a press on the bottom row does nothing.
          if (m_selectedLevel < kNumLevelsPerRow)
          {
            m_selectedLevel += kNumLevelsPerRow;
          }
        }

        if (Branorio.Input.AnyInputPressed(i, Branorio.Input.AnyDirection.kUp))
        {
          FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Navigate);

          if (m_selectedLevel >= kNumLevelsPerRow)
          {
            m_selectedLevel -= kNumLevelsPerRow;
          }
        }

        // The bumpers change page but keep the slot.
        if (Branorio.Input.Pressed(i, Branorio.Input.ButtonId.kRightBumper))
        {
          FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Navigate);
          m_currentPage++;
          if (m_currentPage >= kMaxNumPages)
          {
            m_currentPage--;
          }
        }

        if (Branorio.Input.Pressed(i, Branorio.Input.ButtonId.kLeftBumper))
        {
          FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Navigate);
          m_currentPage--;
          if (m_currentPage < 0)
          {
            m_currentPage = 0;
          }
        }

        if (Branorio.Input.Pressed(i, Branorio.Input.ButtonId.kAction))
        {
          // A locked slot only plays the error sound.
          if (m_previews[m_currentPage, m_selectedLevel].m_isLocked)
          {
            FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Error);
          }
          else
          {
            FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Finalise);
            m_flasher.Flash();
            // This also stops the loop for the remaining pads this frame.
            m_levelSelected = true;
          }
        }

        if (Branorio.Input.Pressed(i, Branorio.Input.ButtonId.kCancel))
        {
          FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Back);
          // Goes back to game mode select without waiting for the flash.
          m_parent.SetMenu(FEMenuSystem.FEState.kGameModeSelect);
        }

      }

      // Update them all, deal with highlight ourselves:
      if (m_bigPreview != null)
      {
        // Update runs before the flags are cleared and set again, so each tint follows the
        // highlight from the previous frame.
        m_bigPreview.Update(dt);
        m_bigPreview.m_highlighted = false;
      }
      for (int i = 0; i < kMaxNumPages; i++)
      {
        for (int j = 0; j < kMaxNumLevelsPerPage; j++)
        {
          if (m_previews[i, j] != null)
          {
            m_previews[i, j].Update(dt);
            m_previews[i, j].m_highlighted = false;
          }
        }
      }

      // Literaly select m_selectedLevel for special case (display) later on...
      m_previews[m_currentPage, m_selectedLevel].m_highlighted = true;

      // The tall preview lights up when the cursor is on either of the two slots it covers.
      if (m_bigPreview != null && m_currentPage == 0) 
      {
        if (m_selectedLevel == 0 || m_selectedLevel == 3)
        {
          m_bigPreview.m_highlighted = true;
        }
      }

      // Slider:
      m_drawOffsetTarget.X = -(m_currentPage * MoleGame.kScreen.X);
      // Closes 15% of the remaining gap each frame, whatever dt is. Example: from 0 toward -1280
      // gives -192, then -355.2.
      m_drawOffset = Vector2.Lerp(m_drawOffset, m_drawOffsetTarget, 0.15f);

      // And flasher is chuffing everywhere, so put it back to item:
      if (m_levelSelected)
      {
        ItemPreview p;

        // The flash covers the tall picture, not the small slot beneath it, when that is the
        // selection.
        if (m_bigPreview != null && m_bigPreview.m_highlighted == true)
        {
          p = m_bigPreview;
        }
        else
        {
          p = m_previews[m_currentPage, m_selectedLevel];
        }

        // The flash area is set again each frame, so it follows the picture while the page is
        // still sliding.
        Vector2 screenPos = p.m_pos + ItemPreview.ms_picOffset;
        screenPos += m_drawOffset;
        Vector2 picSize = p.m_picSize;

        m_flasher.SetRect((int)screenPos.X, (int)screenPos.Y, (int)picSize.X, (int)picSize.Y);
      }


      m_flasher.Update(dt);
      // Game start waits until the flash has finished.
      if (m_levelSelected && !m_flasher.IsFlashing)
      {
        m_parent.SetMenu(FEMenuSystem.FEState.kStartGame);
      }

    }

    /// <summary>
    /// Valid only after Enter has filled the grid; world 0 here means the random page.
    /// </summary>
    public string GetPath(int world, int level)
    {
      return m_previews[world, level].m_path;
    }

    public override void Draw(SpriteBatch activeSB)
    {
      for (int i = 0; i < kMaxNumPages; i++)
      {
        // All five backgrounds are drawn every frame, so neighbouring pages show during a slide.
        activeSB.Draw(m_bgTextures[i], (m_bgTexturePos[i] + m_drawOffset), Color.White);
      }


      // Only the current page's previews are drawn, so the previous page's pictures vanish at once
      // while its background slides away.
      for (int i = 0; i < kMaxNumLevelsPerPage; i++)
      {
        if (m_previews[m_currentPage, i] != null)
        {
          m_previews[m_currentPage, i].Draw(activeSB, m_drawOffset);
        }
      }
       
      if (m_bigPreview != null)
      {
          // Drawn after the page 0 slots, on top of slots 0 and 3. It is drawn on every page, but
          // its position is on page 0, so the offset moves it off screen elsewhere.
          m_bigPreview.Draw(activeSB, m_drawOffset);
      }

      // Drawn last so the flash sits above everything.
      m_flasher.Draw(activeSB);
      
    }

  }
}
