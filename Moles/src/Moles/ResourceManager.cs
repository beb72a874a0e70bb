/*
 * Caches textures by path, loading them through the shared ContentManager and recording how long
 * each load took. Each load on the calling thread also gives the loading screen a chance to draw a
 * frame, because no normal Draw call runs while the game is blocked loading. The cache is searched
 * linearly under a lock, because a worker loop, ThreadedUpdate, can also add to it. That loop
 * takes textures from the m_toLoad queue whenever the m_waitForMe event is set, and resets the
 * event once the queue is empty. The constructor must run before any fbTexture2D is created,
 * because new entries start out holding NoTextureTexture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Branorio;

using System.Diagnostics;

namespace Moles
{
    public class fbTexture2D
    {
        public Texture2D Texture;
        public string Path;
        public long TimeToLoad; //debugging info

        public fbTexture2D()
        {
            // A new entry can be drawn before its real texture arrives, because until then it
            // shows the placeholder texture.
            Texture = ResourceManager.NoTextureTexture;
        }
    }

	public class ResourceManager
	{
		public static Texture2D NoTextureTexture;

		ContentManager m_content;

        /// <summary>
        /// Guarded by locking the list itself, since ThreadedUpdate adds to it from another thread.
        /// </summary>
        List<fbTexture2D> m_textures;

        public enum Priority
        {
            Immediately, //block main thread, load now
            Whenever //add to list, load when main thread sleeps
        }

        /// <summary>
        /// A FIFO queue for ThreadedUpdate, guarded by locking the list itself.
        /// </summary>
        List<fbTexture2D> m_toLoad;
        
        Thread m_asyncLoadThread;
        /// <summary>
        /// ThreadedUpdate waits on this event and resets it itself when it finds the queue empty,
        /// so the event must be set again before the worker resumes.
        /// </summary>
        ManualResetEvent m_waitForMe;

        // OpenGL draws only on the thread that owns the device, so the loading screen is drawn on
        // the main thread, between the loads, while this is set.
        bool loadingScreenActive;
        long loadingScreenLastTime;
        string backgroundInfo;

        GameTime loadStartTime;

        float m_splashTimer;
        /// <summary>
        /// The logo takes 3 seconds to fade in and shrink to its full size.
        /// </summary>
        float m_splashAnimDuration = 3.0f;

		public ResourceManager( ContentManager contentMan )
		{
			m_content = contentMan;
            m_textures = new List<fbTexture2D>();
            m_toLoad = new List<fbTexture2D>();
			// This is static, so every ResourceManager constructed replaces the placeholder shared
			// by all entries.
			NoTextureTexture = contentMan.Load<Texture2D>("Textures/notexture");
            m_waitForMe = new ManualResetEvent(false);

            backgroundInfo = "";
		}


        public void Dispose()
        {
            if ( m_asyncLoadThread != null )
            {
                // Blocks until the loader thread ends.
                m_asyncLoadThread.Join();
                m_asyncLoadThread = null;
            }
        }

		/// <summary>
		/// Only looks in the cache. It never loads, and returns null for a path not yet loaded.
		/// </summary>
		public fbTexture2D TextureLoaded( string path )
		{
			lock( m_textures )
			{
				for (int i=0; i<m_textures.Count; ++i)
				{
					if (m_textures[i].Path == path)
					{
						return m_textures[i];
					}
				}
			}
			return null;
		}

		public Texture2D LoadTexture2D( string path ) { return LoadTexture2D( path, Priority.Immediately ).Texture; }

		public fbTexture2D LoadTexture2D( string path, Priority priority )
		{
			lock ( m_textures )
			{
				// Returns the cached entry for a path that is already loaded, so each path is
				// loaded and timed once.
				for (int i=0; i<m_textures.Count; ++i)
				{
					if (m_textures[i].Path == path)
					{
						return m_textures[i];
					}
				}
			}

			fbTexture2D ret = new fbTexture2D();
			ret.Path = path;

			Stopwatch watch = new Stopwatch();
			watch.Start();

			ret.Texture = m_content.Load<Texture2D>(path);

			watch.Stop();
			ret.TimeToLoad = watch.ElapsedMilliseconds;

			lock ( m_textures )
			{
				m_textures.Add( ret );
			}

            lock( backgroundInfo ) 
            {
                backgroundInfo = path;
            }
            // Each texture loaded gives the loading screen a chance to draw, which is what keeps
            // it animating during long loads.
            DrawLoadingScreen();

			return ret;
		}

        public void PrintDebugInfo()
        {
            Trace.WriteLine("-------------------------------------");
            Trace.WriteLine("LoadingInfo");
            Trace.WriteLine("-------------------------------------");

            for (int i = 0; i < m_textures.Count; ++i)
            {
                Trace.WriteLine(m_textures[i].Path + ", " + m_textures[i].TimeToLoad);
            }
            Trace.WriteLine("-------------------------------------");
        }

        public void StartLoadingScreen()
        {
            // Repeated calls while the screen is already active do not reset its clock.
            if( !loadingScreenActive )
            {
                loadStartTime = new GameTime();
                loadingScreenLastTime = Stopwatch.GetTimestamp();
                loadingScreenActive = true;
            }
        }

        public void StopLoadingScreen()
        {
            loadingScreenActive = false;

            // Starts a two-second fade-out transition using the interstitial texture.
            Transition.Start(Transition.Direction.kOut, Transition.Style.kFade, 2.0f, Color.White, MoleGame.Instance.m_frontend.m_interstitialTex);
        }

        private GameTime GetGameTime( ref long lastTime ){
            long now = Stopwatch.GetTimestamp();
            long delta = now - lastTime;
            lastTime = now;
            // Converts Stopwatch ticks to TimeSpan ticks, which are 100 ns each. For example, a
            // delta of 100,000 at a frequency of 3,000,000 gives 333,333 ticks, about 33.3 ms.
            TimeSpan elapsedTime = TimeSpan.FromTicks((delta * 10000000L) / Stopwatch.Frequency);
            GameTime time = new GameTime(loadStartTime.TotalGameTime + elapsedTime, elapsedTime);
            return time;
        }

        public void DrawLoadingScreen()
        {
            Texture2D logo = MoleGame.Instance.m_logo;

            // Called after each load: draws a frame once 33 ms have passed since the last one,
            // roughly 30 frames a second while loading goes on.
            if ( loadingScreenActive && Stopwatch.GetTimestamp() - loadingScreenLastTime >= Stopwatch.Frequency * 33 / 1000 )
            {
                //create fake gametime
                GameTime time = GetGameTime(ref loadingScreenLastTime);

                float dt = (float)time.ElapsedGameTime.TotalSeconds;

                float old = m_splashTimer;
                m_splashTimer += dt;
                // t runs from 0 to 1 over the 3-second animation. At 1.5 s, t = 0.5, giving alpha
                // 127 and scale 1.5.
                float t = m_splashTimer / m_splashAnimDuration;
                t = MathHelper.Clamp( t, 0, 1 );

                Color c = new Color( 255, 255, 255, (int)(t * 255) );

                float scale = 1.0f + (1 - t) * 1.0f;

                Vector2 pos = MoleGame.kScreen * 0.5f;
                // Offsets by half the scaled size so the logo stays centred as it shrinks. A
                // 200-wide logo at scale 1.5 is 300 wide and starts 150 left of centre.
                pos.X -= logo.Width * scale * 0.5f;
                pos.Y -= logo.Height * scale * 0.5f;

                Rectangle r = new Rectangle( (int)pos.X, (int)pos.Y, (int)(logo.Width * scale), (int)(logo.Height * scale) );

                // Fires only on the frame where the splash timer crosses 10 s. Nothing resets the
                // timer, so this happens at most once per ResourceManager.
                if (old < 10.0f && m_splashTimer > 10.0f)
                {
                    Transition.Start(Transition.Direction.kIn, Transition.Style.kFade, 2.0f, Color.White, MoleGame.Instance.m_frontend.m_interstitialTex);
                }

                Transition.Update( dt );

                // The loading screen clears, draws and presents on its own, outside Game.Draw.
                MoleGame.Instance.GraphicsDevice.Clear(Color.White);
                MoleGame.Instance.m_spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                MoleGame.Instance.m_spriteBatch.Draw(logo, r, c);
                Transition.Draw(MoleGame.Instance.m_spriteBatch);
                MoleGame.Instance.m_spriteBatch.End();
                FBDebug.Draw();

                // Present is called by hand, because this frame is drawn outside the game's normal
                // draw cycle.
                MoleGame.Instance.GraphicsDevice.Present();
            }
        }

        public bool WantsToAsyncLoad()
        {
            lock( m_toLoad )
            {
                if ( m_toLoad.Count > 0 ) return true;
            }

            return false;
        }

        public void ThreadedUpdate()
        {
            fbTexture2D toLoad = null;

            while ( true )
            {
                // Blocks here while the event is unset.
                m_waitForMe.WaitOne();

                lock( m_toLoad )
                {
                    if ( m_toLoad.Count > 0 )
                    {
                        toLoad = m_toLoad[0];
                        m_toLoad.RemoveAt( 0 );
                    }
                }

                if ( toLoad != null )
                {
                    Console.WriteLine( "loading:" + toLoad.Path );

                    // Until this assignment, the entry still holds the placeholder from its
                    // constructor.
                    toLoad.Texture = m_content.Load<Texture2D>(toLoad.Path);

                    lock( m_textures )
                    {
                        m_textures.Add( toLoad );
                    }

                    toLoad = null;
                }
                else
                {
                    Console.WriteLine( "nothing to load" );
                    // With the queue empty, resetting the event makes the next WaitOne block
                    // instead of spinning.
                    m_waitForMe.Reset();
                }

            }
        } 
	}
}
