/*
 * Runs the front end as a state machine over one Menu per FEState, stored in an array indexed by
 * the enum. SetMenu only records a request; the next Update exits the current menu, enters the
 * requested one and then updates it. The kStartGame slot is null: there Update runs a fade-in
 * transition and then switches the game state to kGame, and Draw does nothing. LoadContent and
 * Init are each passed to every non-null menu, and the constructor queues the title screen as the
 * first menu to enter.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace Moles.Frontend
{
    public class FEMenuSystem
    {
        public enum FEState
        {
            kTitleScreen,
            kMainMenu,
            kCharacterSelect,
            kGameModeSelect,
            kLevelSelect,
            kHowToPlay,
            kCredits,
            kStats,
            kAwards,
            kStartGame,
            kNumMenuTypes
        }

        public enum Sounds
        {
            Navigate,
            Confirm,
            Finalise,
            Back,
            Error,
            NumSounds
        }

        public Texture2D m_interstitialTex;
        private GraphicsDevice m_graphicsDevice;

        /// <summary>
        /// Indexed by (int)FEState; the kStartGame slot stays null, so any code reaching into it
        /// must check for null or skip that state.
        /// </summary>
        private Menu[] m_menu;

        private FEState m_currentMenu;
        private FEState m_nextMenu;

        public LevelSelect TheLevelSelect
        {
            get
            {
                // The cast holds only because the constructor puts a LevelSelect in this slot.
                return (LevelSelect)m_menu[(int)FEState.kLevelSelect];
            }
        }

        /// <summary>
        /// Ordered to match the Sounds enum, with no entry for NumSounds, so PlaySound(NumSounds)
        /// would index past the end.
        /// </summary>
        static private string[] ms_soundNames = new string[]{"feNav", "feConfirm", "feFinalise", "feBack", "feError"};

        public FEMenuSystem()
        {
            m_menu = new Menu[(int)FEState.kNumMenuTypes];

            m_menu[(int)FEState.kTitleScreen] = new TitleScreen(this);
            m_menu[(int)FEState.kMainMenu] = new MainMenu(this);
            m_menu[(int)FEState.kCharacterSelect] = new CharacterSelect(this);
            m_menu[(int)FEState.kGameModeSelect] = new GameModeSelect(this);
            m_menu[(int)FEState.kLevelSelect] = new LevelSelect(this);
            m_menu[(int)FEState.kHowToPlay] = new Menu(this);
            m_menu[(int)FEState.kCredits] = new Menu(this);
            m_menu[(int)FEState.kStats] = new StatsScreen(this);
            m_menu[(int)FEState.kAwards] = new AwardsScreen(this);
            m_menu[(int)FEState.kStartGame] = null;          // Don't attempt to draw or update a nonexistent menu!

            // Current starts at the null kStartGame slot, so the first Update skips Exit and only
            // enters the title screen.
            m_currentMenu = FEState.kStartGame;
            m_nextMenu = FEState.kTitleScreen;
        }

        public static void LoadSharedContent()
        {
            ItemPreview.LoadSharedContent();
        }

        public static void PlaySound(Sounds sound)
        {
            // Looks the cue up by name in the shared sound bank on every call and plays it
            // straight away.
            Cue c = MoleGame.Instance.SoundBank.GetCue(ms_soundNames[(int)sound]);
            c.Play();
        }

        public void LoadContent()
        {
            ResourceManager r = MoleGame.Instance.Resources;

            m_interstitialTex = r.LoadTexture2D("Frontend/fe_interstitial");

            for (int i = 0; i < (int)FEState.kNumMenuTypes; i++)
            {
                if (m_menu[i] != null)
                {
                    m_menu[i].LoadContent(r);
                }
            }

            // These are just simple static image screens
            m_menu[(int)FEState.kHowToPlay].LoadContent(r, "Frontend/fe_howToPlay");
            // These two run after the loop has already called the plain LoadContent(r) on the same
            // plain Menu instances, so they get their image on top of that.
            m_menu[(int)FEState.kCredits].LoadContent(r, "Frontend/fe_credits");
        }

        public void Init()
        {
            m_graphicsDevice = MoleGame.Instance.GraphicsDevice;

            for (int i = 0; i < (int)FEState.kNumMenuTypes; i++)
            {
                if (m_menu[i] != null)
                {
                    m_menu[i].Init();
                }
            }
        }

        public void Enter()
        {
            // Current and next are set equal, so Update sees no pending change. The main menu is
            // therefore entered here directly, and the previous current menu is not exited.
            m_currentMenu = FEState.kMainMenu;
            m_nextMenu = FEState.kMainMenu;
            m_menu[(int)m_nextMenu].Enter();
        }

        public void Exit()
        {
        }

        public void Update(float dt)
        {
            // The switch is deferred to the start of Update, so a SetMenu call made inside a
            // menu's Update takes effect on the following frame.
            if (m_nextMenu != m_currentMenu)
            {
                if (m_menu[(int)m_currentMenu] != null)
                {
                    m_menu[(int)m_currentMenu].Exit();
                }

                if (m_menu[(int)m_nextMenu] != null)
                {
                    m_menu[(int)m_nextMenu].Enter();
                }

                m_currentMenu = m_nextMenu;
            }

            // On the first frame with no transition active, a one-second white fade starts over
            // the interstitial texture. When it finishes, the game state changes, and Draw has
            // returned early throughout.
            if (m_currentMenu == FEState.kStartGame)
            {
                if (Transition.TransitionInFinished())
                {
                    MoleGame.Instance.SetState(MoleGame.GameState.kGame);
                }
                else if (!Transition.IsActive())
                {
                    Transition.Start(Transition.Direction.kIn, Transition.Style.kFade, 1f, Color.White, m_interstitialTex);            
                }
            }
            else
            {
                m_menu[(int)m_currentMenu].Update(dt);
            }
        }

        public void SetMenu(FEState m)
        {
            m_nextMenu = m;
        }

        public void Draw()
        {
            // This is done earlier - everything must be shown on the interstitial image before switching over.
            if (m_currentMenu == FEState.kStartGame)
            {
                return;
            }

            // Each menu draws into this one deferred, non-premultiplied batch between Begin and
            // End and must not call Begin itself.
            m_graphicsDevice.Clear(Color.Firebrick);
            
            SpriteBatch activeSB = MoleGame.Instance.m_spriteBatch;
            activeSB.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            m_menu[(int)m_currentMenu].Draw(activeSB);

            activeSB.End();
        }
    }
}
