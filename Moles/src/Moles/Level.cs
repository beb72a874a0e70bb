/*
 * Loads, updates and draws one playfield. LoadContent resolves the given path, where a "Random"
 * prefix picks a random available level, and reads the world and level numbers from the path's
 * last characters. It then reloads the layer textures through the level's own ContentManager and
 * reads the LevelData asset to get player start positions and the objects it places into
 * DiggingGame's entity list. Drawing is split into underground, background and foreground passes,
 * so callers can draw other things between them. One level (world 3, id 6) also gets blinking
 * eyes, which are animated in Update and drawn with the foreground.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using DataTypes;
using Branorio;


namespace Moles
{
	public class Level
	{
	    public enum Layers
	    {
	        kUnderground,
	        kBackground,
	        kForeground,
	        kCollision,
	        kNumLayers
	    }

		/// <summary>
		/// Indexed by Layers. The underground and foreground entries may be null when a level has
		/// no such texture.
		/// </summary>
		public Texture2D[] m_texture;
		/// <summary>
		/// The constructor fills in defaults, but LoadContent replaces all of them from the level
		/// data.
		/// </summary>
		public Vector2[] m_playerStartPos;

		private static Random ms_rand = new Random();

		/// <summary>
		/// A separate content manager, so unloading it frees only this level's assets.
		/// </summary>
		ContentManager m_contentMan;
		
		private string m_currentLevel;
		
		/// <summary>
		/// Created only on the octopus level. Update and DrawForeground touch it only when
		/// Hack_IsOctopusLevel is true.
		/// </summary>
		private AnimatedSprite m_hack_octopusEyes;
		
		private int m_world;
		private int m_id;
		
		private bool Hack_IsOctopusLevel 
		{ 
			get
			{
				return ( m_world == 3 && m_id == 6 );
			}
		}
		
		Random m_rand = new Random();
		/// <summary>
		/// True while animation 0 is playing, false after Update has switched to animation 1.
		/// </summary>
		bool m_hack_blinking = true;

		public Level()
		{
			m_playerStartPos = new Vector2[MoleGame.kMaxPlayers];
			m_playerStartPos[0] = new Vector2( 233, 110 );
			m_playerStartPos[1] = new Vector2( 233 + 855, 110 );
			m_playerStartPos[2] = new Vector2( 233 - 69, 110 + 432 );
			m_playerStartPos[3] = new Vector2( 233 + 869, 110 + 445 );
			m_texture = new Texture2D[(int)Layers.kNumLayers];
			m_contentMan = new ContentManager( Moles.MoleGame.Instance.Services );
		}

		public void Initialize()
		{
		}

		string GetLevelPath( string from )
		{
			if ( from.StartsWith( "Random" ) )
			{

				// Everything from the eighth character on is parsed as the world number. A value
				// of 0 or less means a random world from 1 to kNumWorlds.
				string substr = from.Substring( 7 );
				int world = Int16.Parse( substr );
				if ( world <= 0 )
				{
					world = ms_rand.Next( MoleGame.kNumWorlds ) + 1;
				}

				int levelId = ms_rand.Next( Frontend.LevelSelect.kMaxNumLevelsPerPage );
				// Keeps drawing random level ids until one is marked available in that world, so
				// the chosen world must have at least one available level.
				while ( !Frontend.LevelSelect.ms_levelAvailable[world - 1, levelId] )
				{
					levelId = ms_rand.Next( Frontend.LevelSelect.kMaxNumLevelsPerPage );
				}
				return Moles.MoleGame.Instance.m_frontend.TheLevelSelect.GetPath( world, levelId );
			}

			return from;
		}

		public int GetWorld()
		{ 
			return m_world;
		}

		public int GetId()
		{
			return m_id;
		}

		public bool LoadContent( string levelDir )
		{
			levelDir = GetLevelPath( levelDir );

			// Asking for the level already loaded returns false and keeps the current assets. A
			// random path can resolve to a different level each time, so it usually reloads.
			if ( levelDir == m_currentLevel )
			{
				return false;
			}

			int size = levelDir.Length;

			// The world is the fourth character from the end and the id is the last two. A path
			// ending in "3_06", for example, gives world 3 and id 6, which is the octopus level.
			m_world = Int32.Parse( levelDir.Substring( size - 4, 1 ) );
			m_id = Int32.Parse( levelDir.Substring( size - 2, 2 ) );

			// Mole's world id is zero-based, one less than m_world.
			Mole.ms_worldId = m_world - 1;

			// Drops every asset of the previous level, including the octopus eyes, before anything
			// new is loaded.
			UnloadContent();

			m_texture[(int)Layers.kBackground] = m_contentMan.Load<Texture2D>( levelDir + "/bg" );
			m_texture[(int)Layers.kCollision] = m_contentMan.Load<Texture2D>( levelDir + "/collision" );

			string path = levelDir + "/fg";
			string xnbPath = path + ".xnb";
			// The foreground is optional. Its presence is tested by looking for the compiled .xnb
			// file on disk, relative to the working directory.
			if ( System.IO.File.Exists( xnbPath ) )
			{
				m_texture[(int)Layers.kForeground] = m_contentMan.Load<Texture2D>( path );
			}
			else
			{
				m_texture[(int)Layers.kForeground] = null;
			}

			path = levelDir + "/underground";
			xnbPath = path + ".xnb";
			if ( System.IO.File.Exists( xnbPath ) )
			{
				m_texture[(int)Layers.kUnderground] = m_contentMan.Load<Texture2D>( path );
			}
			else
			{
				m_texture[(int)Layers.kUnderground] = null;
			}

			LevelData data = m_contentMan.Load<LevelData>( levelDir + "/level" );

			for ( int i = 0; i < MoleGame.kMaxPlayers; i++ )
			{
				// A level with fewer start positions than kMaxPlayers gives every extra player the
				// first start position.
				if ( i < data.StartPositions.Length )
				{
					m_playerStartPos[i] = data.StartPositions[i];
				}
				else
				{
					m_playerStartPos[i] = m_playerStartPos[0];
				}
			}

			// Entities from the previous level are removed. Only Explosive and PredatorLaser
			// objects create entities; every other object type is skipped.
			DiggingGame.Instance.m_entities.Clear();

			foreach ( DataTypes.Object o in data.Objects )
			{
				Object e = null;
				switch ( o.Type )
				{
					case DataTypes.Object.ObjectType.Explosive:
					    e = new Explosive();
						break;
					case DataTypes.Object.ObjectType.PredatorLaser:
					    e = new PredatorLaser();
					    break;
				}
			    if ( e != null )
			    {
			        e.LoadContent( o.Texture, o.BackgroundTexture, o.ForegroundTexture, o.CollisionTexture );
			        e.m_pos = o.Position;
			        DiggingGame.Instance.m_entities.Add( e );
			    }
			}

			m_currentLevel = levelDir;

			if( Hack_IsOctopusLevel )
			{
				// The eyes texture comes from a shared common folder beside the level's folder.
				Texture2D tex = m_contentMan.Load<Texture2D>( m_currentLevel + "/../common/octopusEyes" );
				m_hack_octopusEyes = new AnimatedSprite();
				// The texture height divided by six is passed as the frame height, with the full
				// width as the frame width.
				m_hack_octopusEyes.SetTexture( tex, tex.Width, tex.Height / 6, 1.0f / 80.0f );
				m_hack_octopusEyes.m_animMode = AnimatedSprite.AnimMode.kOneShot;
				m_hack_octopusEyes.AddAnim( 0, 0, 100.0f );
				m_hack_octopusEyes.StartAnim( 0 );
			}

			return true;
		}

		public void UnloadContent()
		{
			m_contentMan.Unload();
		}
		
		public void Update( float deltaTime )
		{
			if( Hack_IsOctopusLevel )
			{
				// When animation 0 has finished, Update switches to animation 1.
				if( m_hack_blinking && !m_hack_octopusEyes.m_playing )
				{
					m_hack_octopusEyes.StartAnim( 1 );
					m_hack_blinking = false;
				}
				
				// While animation 1 is playing, each update has a 1 in 128 chance to restart
				// animation 0, so on average that takes 128 updates.
				if( !m_hack_blinking && m_rand.Next( 128 ) == 1 )
				{
					m_hack_octopusEyes.StartAnim( 0 );
					m_hack_blinking = true;
				}
				
				m_hack_octopusEyes.Update( deltaTime );
			}
		}
		
		public void DrawUnderground( SpriteBatch spriteBatch )
		{
			if( m_texture[(int) Layers.kUnderground] != null )
				spriteBatch.Draw( m_texture[(int) Layers.kUnderground], Vector2.Zero, Color.White );
		}

		public void DrawBackground( SpriteBatch spriteBatch )
		{
			// Unlike the other layers there is no null check, so LoadContent must have succeeded
			// before this is drawn.
			spriteBatch.Draw( m_texture[(int)Layers.kBackground], Vector2.Zero, Color.White );
		}

		public void DrawForeground( SpriteBatch spriteBatch )
		{
			if( m_texture[(int) Layers.kForeground] != null )
				spriteBatch.Draw( m_texture[(int) Layers.kForeground], Vector2.Zero, Color.White );
			
			if( Hack_IsOctopusLevel )
			{
				m_hack_octopusEyes.Draw( spriteBatch, new Vector2( 502, 362 ), Color.White );
			}
		}

	}
}
