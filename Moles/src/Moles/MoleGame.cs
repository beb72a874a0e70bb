/*
 * Runs the game as a whole. It holds the single instance other code reaches through Instance,
 * along with the fonts, particle systems, floating texts, audio and the switch between frontend
 * and gameplay. Each Update reads input and the UI, then applies any state change queued by
 * SetState, but only while no UI input blocker is up. After that it passes the frame time to the
 * frontend or the game, and it advances audio and the camera shake last. Draw renders the current
 * state first, then particles, then transitions and UI, then the game's post-transition pass, and
 * finally floating text, the loading icon and notifications on top.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Branorio.Particles;
using Branorio;
using Moles.Frontend;

namespace Moles
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class MoleGame : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Player slots; arrays in other classes, such as MidRoundStats, are sized by it.
        /// </summary>
        public const int kMaxPlayers = 4;
        public const int kMaxCharacters = 5;
        /// <summary>
        /// Podium textures are loaded once for each of these worlds.
        /// </summary>
        public const int kNumWorlds = 4;

        public enum GameState
        {
            kFrontend,
            kGame,
        }
        /// <summary>
        /// The state that is currently running; it only changes inside Update, copied from
        /// m_nextGameState.
        /// </summary>
        GameState m_gameState = GameState.kFrontend;
        GameState m_nextGameState = GameState.kFrontend;

        GraphicsDeviceManager graphics;
        public SpriteBatch m_spriteBatch;
        /// <summary>
        /// Camera transform whose translation UpdateCamera rewrites every frame with the shake
        /// offset.
        /// </summary>
        public static Matrix ms_cameraMatrix;

        /// <summary>
        /// Logical screen size; it sets the back buffer size and is used for centring layout.
        /// </summary>
        public static Vector2 kScreen = new Vector2(1280, 720);

        public Notification m_notification;


        Texture2D m_trialOverScreen;

        public LoadingIcon LoadingIcon = new LoadingIcon();

        public SpriteFont m_fontPlain;
        public SpriteFont m_fontFixed;
        public SpriteFont m_fontGameSmall;
        public SpriteFont m_fontGameBig;

        static MoleGame m_theProgram = null;

        Random m_rand = new Random();
        Vector3 m_camPos = new Vector3(0, 0, 0);
        /// <summary>
        /// Together with the timer, these give the current shake strength as m_camMagnitude *
        /// m_camTimer / m_camDuration.
        /// </summary>
        float m_camMagnitude = 100;
        float m_camDuration = 1;

        ParticleManager m_particles = new ParticleManager();
        ParticleManager m_undergroundParticles = new ParticleManager();

        public Texticles m_texticles = new Texticles();
        FBDebug m_debug;

        // linked to custom content
        AudioEngine m_audioEngine;
        SoundBank m_soundBank;
        WaveBank m_waveBank;
        Cue m_currentMusic = null;

        public ParticleManager GeneralParticles
        {
            get { return m_particles; }
        }

        public ParticleManager UndergroundParticles
        {
            get { return m_undergroundParticles; }
        }

        public SoundBank SoundBank
        {
            get { return m_soundBank; }
        }

        public Frontend.FEMenuSystem m_frontend = new Frontend.FEMenuSystem();
        public DiggingGame m_game;

        public ResourceManager Resources;
        public StorageDeviceManager StorageDeviceMan;

        public AnimatedSprite m_loadingIcon;
        public Texture2D m_logo;

        public static MoleGame Instance
        {
            get { return m_theProgram; }
        }


        GameTime m_gameTime;

        /// <summary>
        /// Constructor.
        /// </summary>
        public MoleGame()
        {
            // Assigned first so that Instance is already valid for any object built later in this
            // constructor or afterward.
            m_theProgram = this;

            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            graphics.PreferredBackBufferWidth = (int)kScreen.X;
            graphics.PreferredBackBufferHeight = (int)kScreen.Y;
            // 32-bit back buffer (OpenGL has no Bgr32, the 3.1 format without alpha).
            graphics.PreferredBackBufferFormat = SurfaceFormat.Color;
            

            // DiggingGame is created up front, but its Init and LoadData only run from Initialize
            // and LoadContent.
            m_game = new DiggingGame();

            m_gameState = GameState.kFrontend;
            m_nextGameState = GameState.kFrontend;

            m_fontFixed = null;
            m_fontGameSmall = null;
            m_fontGameBig = null;

            m_notification = new Notification();

            m_debug = new FBDebug(this);

            // The audio engine is built here, but its sound and wave banks are only created in
            // LoadContent.
            m_audioEngine = new AudioEngine(@"Content\Audio\Moles.xgs");
            Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));

            StorageDeviceMan = new StorageDeviceManager(this);
            // The storage prompt is raised before the manager is added as a component, which then
            // gets updated each frame.
            StorageDeviceMan.PromptForDevice();
            Components.Add(StorageDeviceMan);

            ms_cameraMatrix = Matrix.Identity;
        }


        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            Input.Init();
            // In XNA, base.Initialize initialises the components and calls LoadContent, so the
            // game, UI and transition Init calls below run with content already loaded.
            base.Initialize();

            m_game.Init();
            UI.Init();
            Transition.Init();
        }
        
        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Must exist before anything calls Resources.LoadTexture2D, including the logo used by
            // the loading screen.
            Resources = new ResourceManager(Content);

            m_spriteBatch = new SpriteBatch(GraphicsDevice);
            // The plain font is loaded ahead of the rest because FBDebug.Init needs it.
            m_fontPlain = Content.Load<SpriteFont>("Fonts/Normal");
            FBDebug.Init(GraphicsDevice, m_fontPlain);
            m_logo = Resources.LoadTexture2D("Textures/logo");
            // The loading screen is started once the logo is loaded and stopped at the end of this
            // method, so it covers the slower loads in between.
            Resources.StartLoadingScreen();

            m_fontFixed = Content.Load<SpriteFont>("Fonts/Fixed");

            // The game fonts must be loaded before the texticles, which receive the small one.
            m_fontGameSmall = Content.Load<SpriteFont>("Fonts/holey");
            m_fontGameBig = Content.Load<SpriteFont>("Fonts/holeyBig");

            Frontend.FEMenuSystem.LoadSharedContent();
            m_frontend.LoadContent();
            m_frontend.Init();

            Frontend.Flasher.LoadSharedContent();
            Notification.LoadSharedContent();

            // Award content is loaded here, while Awards.Init is called further down, after the
            // game data has loaded.
            Awards.LoadContent(Resources);

            

            UI.LoadSharedContent();

            m_texticles.LoadContent(this, Content, m_spriteBatch, m_fontGameSmall);

            m_soundBank = new SoundBank(m_audioEngine, @"Content\Audio\Sound Bank.xsb");
            m_waveBank = new WaveBank(m_audioEngine, @"Content\Audio\Wave Bank.xwb");
            // Gives the engine one update right after the banks are registered.
            m_audioEngine.Update();

            DiggingGame.Instance.LoadData();

            Awards.Init();

            Resources.StopLoadingScreen();
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            Resources.Dispose();
        }

        public void SetState(GameState state)
        {
            // Only queues the change; Update applies it at the start of a later frame with no
            // active input blocker.
            m_nextGameState = state;
        }

        public void SetMusic(string cueName)
        {
            // Asking for the cue that is already playing leaves it untouched rather than
            // restarting it.
            if (m_currentMusic != null && m_currentMusic.Name == cueName)
                return;
            if (m_currentMusic != null)
                m_currentMusic.Stop(AudioStopOptions.Immediate);
            m_currentMusic = null;

            // An empty cue name stops the current music and starts nothing.
            if (cueName != "")
            {
                m_currentMusic = m_soundBank.GetCue(cueName);
            }
            if (m_currentMusic != null)
                m_currentMusic.Play();
        }

        public void StopMusic()
        {
            if (m_currentMusic != null)
                m_currentMusic.Stop(AudioStopOptions.Immediate);
            m_currentMusic = null;
        }

        public GameTime GameTime
        {
            get { return m_gameTime; }
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            m_gameTime = gameTime;
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            FBDebug.Update();

            Input.Update(dt);
            // Taken before the box reads its input, so the frame in which a press closes it (the
            // pause menu's Quit) stays blocked and the screen behind does not read the press again.
            bool inputBlocked = UI.InputBlockerActive();
            UI.Update(dt);
            LoadingIcon.Update(dt);
            Transition.Update(dt);

            m_particles.Update(gameTime);
            m_texticles.Update(gameTime);
            m_undergroundParticles.Update(gameTime);
            m_notification.Update(dt);
            
            if (!inputBlocked)
            {
                // Switching states exits the old side before entering the new one. Returning to
                // the frontend also sets the "music00" cue.
                if (m_nextGameState != m_gameState)
                {
                    m_gameState = m_nextGameState;
                    if (m_nextGameState == GameState.kFrontend)
                    {
                        m_game.Exit();
                        m_frontend.Enter();
                        Instance.SetMusic("music00");
                    }
                    if (m_nextGameState == GameState.kGame)
                    {
                        m_frontend.Exit();
                        m_game.Enter();
                        
                    }
                }

                // The X button on pad 0 or 1 prints the resource manager's debug information.
                if (Input.Pressed(0, Input.ButtonId.kX) || Input.Pressed(1, Input.ButtonId.kX))
                {
                    Resources.PrintDebugInfo();
                }

                // While a notification blocks or the window is inactive, the frontend or game gets
                // a zero time step and pauses. Particles, texticles and the UI have already been
                // updated with the real time step.
                if (Notification.BlockerActive || !IsActive )
                    dt = 0;

                switch (m_gameState)
                {
                    case GameState.kFrontend:
                        m_frontend.Update(dt);
                        break;
                    case GameState.kGame:
                        m_game.Update(dt);
                        break;
                }
            }
            else
            {
                // While blocked, gameplay still gets UpdateInputBlocked with the real time step,
                // and the frontend is not updated at all.
                switch (m_gameState)
                {
                    case GameState.kGame:
                        m_game.UpdateInputBlocked(dt);
                        break;
                    case GameState.kFrontend:
                        break;
                }
            }

            // Always do this or hell will break loose

            m_audioEngine.Update();

            // Uses the same dt, so a zeroed time step also freezes the shake timer.
            UpdateCamera(dt);
            
            base.Update(gameTime);
        }

        public void ShakeCamera(float magnitude, float duration)
        {
            m_camMagnitude = magnitude;
            m_camDuration = duration;

            // Restarts the countdown at the full duration, so the shake begins at full strength.
            m_camTimer = duration;
        }

        float m_camTimer = 0.0f;

        private void UpdateCamera(float dt)
        {
            if (m_camTimer > 0)
            {
                m_camTimer -= dt;
                if (m_camTimer <= 0)
                {
                    m_camTimer = 0;
                }
            }
            // Strength fades linearly with the remaining time. With magnitude 20 and duration 1,
            // after 0.5 s the multiplier is 10, and each axis gets an offset in [-5, 5).
            float multiplier = m_camTimer / m_camDuration;
            multiplier *= m_camMagnitude;

            m_camPos.X = ((float)m_rand.NextDouble() * multiplier) - multiplier * 0.5f;
            m_camPos.Y = ((float)m_rand.NextDouble() * multiplier) - multiplier * 0.5f;

            // Once the timer reaches 0 the multiplier is 0, so the translation returns to the
            // origin.
            ms_cameraMatrix.Translation = m_camPos;
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            switch (m_gameState)
            {
                case GameState.kFrontend:
                    m_frontend.Draw();
                    break;
                case GameState.kGame:
                    m_game.Draw();
                    break;
            }

            // Draws the registered components after the current state and before the particles and
            // overlays.
            base.Draw(gameTime);

            m_particles.Draw(GraphicsDevice);


            m_spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            Transition.Draw(m_spriteBatch);


            UI.Draw(m_spriteBatch);
            m_spriteBatch.End();
            // Runs after the transition and UI batch has ended, so whatever it draws lands above
            // them.
            m_game.DrawPostTransition();

            // Text always over the transition.

            m_spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            m_texticles.Draw();
            LoadingIcon.Draw(m_spriteBatch);
            m_notification.Draw(m_spriteBatch);
            m_spriteBatch.End();

            FBDebug.Draw();

            // In trial mode, while the window is inactive and the running time is past this
            // threshold in seconds, a trial-over image is drawn over everything.
            if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode && !IsActive)
            {
                if (gameTime.TotalGameTime.TotalSeconds > 468.0000114440918)
                {
                    // The image is loaded the first time it is needed.
                    if (m_trialOverScreen == null)
                    {
                        m_trialOverScreen = Resources.LoadTexture2D("Frontend/trialOver");
                    }

                    m_spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                    m_spriteBatch.Draw(m_trialOverScreen, Vector2.Zero, Color.White);
                    m_spriteBatch.End();
                }
            }
        }

        public void DrawLoadingScreen()
        {
            // Does nothing until a loading icon has been assigned.
            if (m_loadingIcon == null)
                return;

            GraphicsDevice.Clear(Color.Firebrick);
            m_spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            
            
            // Advances the animation by a fixed 0.2 on each call, whatever time has passed, since
            // each call draws one frame.
            m_loadingIcon.Update(0.2f);
            m_loadingIcon.Draw(m_spriteBatch, kScreen * 0.0125f, Color.White);

            m_spriteBatch.End();

            // Presents the frame straight away rather than waiting for the framework's
            // end-of-frame present.
            GraphicsDevice.Present();
        }

        public void DrawParticles()
        {
            m_particles.Draw(GraphicsDevice);
        }

        public void DrawUndergroundParticles()
        {
            m_undergroundParticles.Draw(GraphicsDevice);
        }

    }
}
