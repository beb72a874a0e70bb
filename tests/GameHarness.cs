using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Moles;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Moles.Tests
{
    /// <summary>
    /// The real MoleGame, started as Program does, on one thread that owns its OpenGL device. Tests
    /// hand it work with Run; time is stepped by hand, a frame at a time.
    /// </summary>
    public class TestGame : MoleGame
    {
        TimeSpan m_total = TimeSpan.Zero;
        static List<Keys> ms_keys;

        public void Step(float dt = 1 / 60f)
        {
            TimeSpan elapsed = TimeSpan.FromSeconds(dt);
            m_total += elapsed;
            Update(new GameTime(m_total, elapsed));

            // Software OpenGL is slow, so every fifth frame is drawn, and each frame after a switch
            // between the front end and the game.
            GameState state = Peek.Get<GameState>(this, "m_gameState");
            if (++m_frames % 5 == 0 || state != m_drawnState)
                Draw(new GameTime(m_total, elapsed));
            m_drawnState = state;
        }

        int m_frames;
        GameState m_drawnState;

        public void Seconds(float seconds)
        {
            for (float t = 0; t < seconds; t += 1 / 60f)
                Step();
        }

        /// <summary>Steps frames until done, failing if that takes longer than the given seconds.</summary>
        public void StepUntil(Func<bool> done, float seconds)
        {
            for (float t = 0; t < seconds && !done(); t += 1 / 60f)
                Step();
            Assert.True(done());
        }

        /// <summary>Skips the game clock forward, as a long session would.</summary>
        public void Age(double seconds)
        {
            m_total += TimeSpan.FromSeconds(seconds);
        }

        public void DrawFrame()
        {
            Draw(new GameTime(m_total, TimeSpan.FromSeconds(1 / 60f)));
        }

        /// <summary>The colour of a pixel of the frame just drawn.</summary>
        public Color Pixel(int x, int y)
        {
            Color[] c = new Color[1];
            GraphicsDevice.GetBackBufferData(new Rectangle(x, y, 1, 1), c, 0, 1);
            return c[0];
        }

        /// <summary>Holds exactly these keys, as SDL reports them to MonoGame's Keyboard.</summary>
        public static void Hold(params Keys[] keys)
        {
            if (ms_keys == null)
                ms_keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            ms_keys.Clear();
            ms_keys.AddRange(keys);
        }

        /// <summary>Player (0-3) presses a key of Branorio/Input.cs for a frame, then lets go.</summary>
        public void Press(int player, Keys key)
        {
            Keys digit = Keys.D1 + player;
            Hold(digit);
            Step();
            Hold(digit, key);
            Step();
            Hold();
            Step();
        }

        public void SetActive(bool active)
        {
            object platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
            platform.GetType().GetProperty("IsActive").SetValue(platform, active);
        }
    }

    public static class Harness
    {
        static readonly BlockingCollection<Action> ms_work = new BlockingCollection<Action>();
        static TestGame ms_game;
        public static readonly string SaveDir = Path.Combine(Path.GetTempPath(), "moles-tests-" + Environment.ProcessId);

        static Harness()
        {
            Thread t = new Thread(() =>
            {
                foreach (Action a in ms_work.GetConsumingEnumerable())
                    a();
            });
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>Runs the work on the game thread, starting the game first if it is not yet.</summary>
        public static void Run(Action<TestGame> work)
        {
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                ms_work.Add(() =>
                {
                    try
                    {
                        if (ms_game == null)
                            Start();
                        work(ms_game);
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        TestGame.Hold();
                        done.Set();
                    }
                });
                done.Wait();
            }
            if (error != null)
                error.Throw();
        }

        static void Start()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Environment.SetEnvironmentVariable("MOLES_SAVE_DIR", SaveDir);
            Environment.SetEnvironmentVariable("MOLES_VIRTUAL_PADS", "1");
            ms_game = new TestGame();
            Stubs.VirtualPads.AttachIfSet();
            ms_game.RunOneFrame();
            ms_game.SetActive(true);

            // What a player sees once the loading screen has faded out.
            ms_game.Seconds(2.5f);
            ms_game.DrawFrame();
            FirstScreen = ms_game.Pixel(20, 20);
            FirstMenu = Peek.Menu(ms_game);
            FirstMusic = Peek.Get<Microsoft.Xna.Framework.Audio.Cue>(ms_game, "m_currentMusic").Name;
        }

        public static string FirstMusic;

        public static Color FirstScreen;
        public static Moles.Frontend.FEMenuSystem.FEState FirstMenu;
    }
}

namespace Moles.Tests
{
    using Moles.Frontend;
    using Microsoft.Xna.Framework.GamerServices;

    public static class Peek
    {
        const BindingFlags kAll = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

        public static T Get<T>(object o, string field)
        {
            Type t = o as Type ?? o.GetType();
            for (; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, kAll);
                if (f != null)
                    return (T)f.GetValue(o is Type ? null : o);
            }
            throw new MissingFieldException(field);
        }

        public static void Set(object o, string field, object value)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, kAll);
                if (f != null)
                {
                    f.SetValue(o, value);
                    return;
                }
            }
            throw new MissingFieldException(field);
        }

        public static int Particles(Branorio.Particles.ParticleSystem system)
        {
            return Get<System.Collections.IList>(system, "m_particles").Count;
        }

        public static FEMenuSystem.FEState Menu(TestGame g)
        {
            return Get<FEMenuSystem.FEState>(g.m_frontend, "m_currentMenu");
        }

        /// <summary>Back to the front end's given menu, from wherever the last test left the game.</summary>
        public static void GoTo(TestGame g, FEMenuSystem.FEState menu)
        {
            if (UI.PauseMenu.IsActive)
                g.Press(0, Keys.Enter);
            g.SetState(MoleGame.GameState.kFrontend);
            g.Seconds(0.1f);
            g.m_frontend.SetMenu(menu);
            g.Seconds(0.1f);
            Assert.Equal(menu, Menu(g));
        }

        /// <summary>The game as bought, for a test's own call; trial again afterwards.</summary>
        public static IDisposable FullGame()
        {
            return new FullMode();
        }

        class FullMode : IDisposable
        {
            bool[] m_characters = (bool[])CharacterSelect.ms_characterAvailable.Clone();
            bool[,] m_levels = (bool[,])LevelSelect.ms_levelAvailable.Clone();

            public FullMode() { Guide.IsTrialMode = false; }

            public void Dispose()
            {
                Guide.IsTrialMode = true;
                CharacterSelect.ms_characterAvailable = m_characters;
                LevelSelect.ms_levelAvailable = m_levels;
            }
        }
    }
}
