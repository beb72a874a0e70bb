/*
 * Lets the players pick one of two rule sets, shown side by side as ItemPreview tiles. Any player
 * can move the selection left or right with wrap-around, and only for kFirstToN can they raise or
 * lower the target in steps of 5. Action confirms: it writes TargetScore, flashes the chosen tile
 * and, once the flash ends, waits on a short timer before asking for LevelSelect. Cancel goes back
 * to CharacterSelect. Exit copies the selected rule set into DiggingGame on any departure. Rule
 * values double as indices into arrays of length kNumModes, so they must fall in 0..1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace Moles.Frontend
{
    class GameModeSelect: Menu
    {
        private const int kNumModes = 2;

        private GraphicsDevice m_graphicsDevice;

        private fbTexture2D[] m_modeInstructionTex;
        private Vector2 m_instructionPos = new Vector2(866f, 179f);

        private Flasher[] m_flasher;
        private ItemPreview[] m_item;

        /// <summary>
        /// Per-mode targets; only the kFirstToN entry is ever changed or drawn, and the kUpAndDown
        /// entry keeps its default.
        /// </summary>
        private Vector2[] m_targetTextPos;
        private int[] m_targetMax;
        private int[] m_targetGames;
        private int m_targetStep;

        private bool m_selectionMade;
        private int m_selectionId;

        private bool m_exitToNext;
        private float m_exitTimer;

        public GameModeSelect(FEMenuSystem m): base(m)
        {
            m_modeInstructionTex = new fbTexture2D[kNumModes];
            m_item = new ItemPreview[kNumModes];

            m_flasher = new Flasher[kNumModes];

            m_targetTextPos = new Vector2[kNumModes];

            m_targetMax = new int[kNumModes];
            m_targetGames = new int[kNumModes];
            // The step is also the lower clamp bound, so the target can never go below 5.
            m_targetStep = 5;
        }

        public  override  void LoadContent(ResourceManager rm)
        {
            m_bgTexture = rm.LoadTexture2D("FrontEnd/GameMode/fe_gameModeBG");
            for (int i = 0; i < kNumModes; i++)
            {
                m_item[i] = new ItemPreview();

                // Tile textures are numbered from 1, giving fe_gameMode1 and fe_gameMode2 for
                // indices 0 and 1.
                m_item[i].m_texture = rm.LoadTexture2D("FrontEnd/GameMode/fe_gameMode" + (i+1), ResourceManager.Priority.Whenever);
            }

            // Indexed by rule value, which Draw relies on when it picks this texture with
            // m_selectionId.
            m_modeInstructionTex[(int)DiggingGame.Rules.kFirstToN] = rm.LoadTexture2D("FrontEnd/GameMode/fe_gameModeText01", ResourceManager.Priority.Whenever);
            m_modeInstructionTex[(int)DiggingGame.Rules.kUpAndDown] = rm.LoadTexture2D("FrontEnd/GameMode/fe_gameModeText02", ResourceManager.Priority.Whenever);
        }

        public override void Init()
        {
            m_graphicsDevice = MoleGame.Instance.GraphicsDevice;

            Vector2 pos0 = new Vector2(107f, 158f);
            Vector2 textPos0 = new Vector2(260f, 375f);

            Vector2 itemOffset = new Vector2(376f, 0f);

            for (int i = 0; i < kNumModes; i++)
            {
                // Tiles sit 376 pixels apart, so tile 0 is at (107,158) and tile 1 is at
                // (483,158); the target text follows the same offset.
                m_item[i].m_pos = pos0 + itemOffset * i;
                m_item[i].m_picSize = ItemPreview.m_bigPicSize;
                m_item[i].m_frameTex = ItemPreview.ms_bigFrameTex;

                Vector2 colliderPos = m_item[i].m_pos + ItemPreview.ms_picOffset;
                Vector2 colliderSize = m_item[i].m_picSize;
                // The flash rectangle is built from the picture's offset position and size, so it
                // covers the picture rather than the whole frame.
                m_flasher[i] = new Flasher((int)colliderPos.X, (int)colliderPos.Y, (int)colliderSize.X, (int)colliderSize.Y);

                m_targetTextPos[i] = textPos0 + itemOffset * i;

                // Each mode starts at a target of 10 with a maximum of 500.
                m_targetMax[i] = 500;
                m_targetGames[i] = 10;
            }
        }

        public override void Enter()
        {
            // Only the flags are reset. m_selectionId, the targets and m_exitTimer keep their
            // values from the previous visit.
            m_selectionMade = false;
            m_exitToNext = false;
        }

        public override void Exit()
        {
            // The menu system calls this on every departure, including Cancel back to
            // CharacterSelect, so backing out also writes the highlighted rule set.
            switch (m_selectionId)
            {
                case (int)DiggingGame.Rules.kFirstToN:
                    DiggingGame.Instance.m_ruleSet = DiggingGame.Rules.kFirstToN;
                    break;
                case (int)DiggingGame.Rules.kUpAndDown:
                    DiggingGame.Instance.m_ruleSet = DiggingGame.Rules.kUpAndDown;
                    break;
            }
        }

        public override void Update(float dt)
        {
            // After confirming, no input is read. If m_exitTimer was left at zero or below, the
            // first subtraction makes it negative and the exit happens at once. SetMenu may be
            // called again on later frames, which only repeats the same request.
            if (m_exitToNext)
            {
                m_exitTimer -= dt;
                if (m_exitTimer < 0)
                {
                    m_parent.SetMenu(FEMenuSystem.FEState.kLevelSelect);
                }
                return;
            }

            // Every player's input acts on the one shared selection, so two players pressing right
            // in the same frame move it twice.
            for (int i = 0; i < MoleGame.kMaxPlayers; i++)
            {
                if (m_selectionMade == false)
                {
                    // Movement
                    if (Branorio.Input.AnyInputPressed(i, Branorio.Input.AnyDirection.kRight))
                    {
                        FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Navigate);
                        m_selectionId++;
                        // With two modes, moving right from 1 wraps to 0, and moving left from 0
                        // wraps to 1.
                        if (m_selectionId >= kNumModes)
                        {
                            m_selectionId = 0;
                        }
                    }
                    if (Branorio.Input.AnyInputPressed(i, Branorio.Input.AnyDirection.kLeft))
                    {
                        FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Navigate);
                        m_selectionId--;
                        if (m_selectionId < 0)
                        {
                            m_selectionId = kNumModes - 1;
                        }
                    }

                    // Value changes (specific to mode selected)
                    if (Branorio.Input.AnyInputPressed(i, Branorio.Input.AnyDirection.kUp) && m_selectionId == (int)DiggingGame.Rules.kFirstToN)
                    {
                        FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Navigate);
                        m_targetGames[m_selectionId] += m_targetStep;
                    }
                    if (Branorio.Input.AnyInputPressed(i, Branorio.Input.AnyDirection.kDown) && m_selectionId == (int)DiggingGame.Rules.kFirstToN)
                    {
                        FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Navigate);
                        m_targetGames[m_selectionId] -= m_targetStep;
                    }

                    // Applied every frame to the selected mode. For example, from 10 one press
                    // down gives 5, and another gives 0, which is clamped back to 5; the upper
                    // bound is 500.
                    m_targetGames[m_selectionId] = MathHelper.Clamp(m_targetGames[m_selectionId], m_targetStep, m_targetMax[m_selectionId]);

                    // Finalise
                    if (Branorio.Input.Pressed(i, Branorio.Input.ButtonId.kAction))
                    {
                        FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Finalise);

                        // For kUpAndDown this is its unedited default of 10.
                        DiggingGame.Instance.TargetScore = m_targetGames[m_selectionId];
                        m_flasher[m_selectionId].Flash();

                        m_selectionMade = true;
                    }

                    // Back
                    if (Branorio.Input.Pressed(i, Branorio.Input.ButtonId.kCancel))
                    {
                        FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Back);
                        
                        m_parent.SetMenu(FEMenuSystem.FEState.kCharacterSelect);
                    }
                }
            }

            for (int i = 0; i < kNumModes; i++)
            {
                // Highlighting is recomputed each frame from the selection, and Draw uses it to
                // choose the text colour.
                m_item[i].m_highlighted = (i == m_selectionId);
                m_item[i].Update(dt);
                m_flasher[i].Update(dt);
            }

            // The exit waits until the chosen tile's flash has finished.
            if (m_selectionMade && !m_flasher[m_selectionId].IsFlashing)
            {
                // A 0.26 s delay with the loading icon is set only when the texture lookup returns
                // null; otherwise the timer keeps its old value.
                if (MoleGame.Instance.Resources.TextureLoaded("FrontEnd/fe_levelSelect_randAll") == null) 
                {
                    m_exitTimer = 0.26f;
                    MoleGame.Instance.LoadingIcon.m_drawMe = true;
                }
                m_exitToNext = true;
            }
        }

        public override void Draw(SpriteBatch activeSB)
        {
            activeSB.Draw(m_bgTexture, Vector2.Zero, Color.White);

            // The instruction text always matches the highlighted mode.
            activeSB.Draw(m_modeInstructionTex[m_selectionId].Texture, m_instructionPos, Color.White);

            for (int i = 0; i < kNumModes; i++)
            {
                m_item[i].Draw(activeSB, Vector2.Zero);

                // Unselected tiles show their value in dark grey (64,64,64).
                Color textCol = (m_item[i].m_highlighted) ? Color.White : new Color(64, 64, 64, 255);

                // Only the first-to-N mode shows a number.
                if (i == (int)DiggingGame.Rules.kFirstToN)
                {
                    SimpleDraw.Text.Draw(m_targetGames[i].ToString(), m_targetTextPos[i], SimpleDraw.Text.Alignment.CenterMiddle, textCol, MoleGame.Instance.m_fontGameBig, activeSB);
                }
                
                m_flasher[i].Draw(activeSB);
            }
        }
    }
}
