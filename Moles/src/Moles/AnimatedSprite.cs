/*
 * Plays frame animations from a sprite sheet cut into a grid of equal-sized frames numbered row by
 * row. SetTexture works out the grid size and registers a default animation over every frame,
 * AddAnim registers further frame ranges, and StartAnim picks one by id and starts it playing.
 * Update advances a timer, steps the frame index, wraps or stops it according to m_animMode, and
 * turns the index into the source rectangle m_frame that Draw then uses. DrawFrame draws any
 * single frame without touching the playback state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Moles
{
	public class AnimatedSprite
	{
		public enum DrawMode
		{
			kTopLeft,
			kCentered,
		}

		public enum AnimMode
		{
			kLooping,
			kOneShot,
		}

		public class Anim
		{
			public Anim( int start, int end, float frameTime, int id )
			{
				m_startFrame = start;
				m_endFrame = end;
				m_frameTime = frameTime;
				m_id = id;
			}
			/// <summary>
			/// Equals the anim's index in m_anims, which is what StartAnim looks it up by.
			/// </summary>
			public int m_id;
			/// <summary>
			/// Start and end are inclusive frame indices, counted row by row across the sheet.
			/// </summary>
			public int m_startFrame;
			public int m_endFrame;
			public float m_frameTime;
		}

		Texture2D m_texture;
		int m_frameWidth;
		int m_frameHeight;
		/// <summary>
		/// Must be at least one once a texture is set, because Update and DrawFrame divide by it.
		/// </summary>
		int m_framesWide;
		int m_framesHigh;
		/// <summary>
		/// Seconds built up since the last frame step; any leftover carries into the next Update.
		/// </summary>
		float m_timer;
		int m_currentFrame;
		Rectangle m_frame;
		Rectangle m_destinationRect;
		float m_scale;
		public DrawMode m_drawMode;
		public AnimMode m_animMode;
		/// <summary>
		/// Starts false, so Update does nothing until StartAnim is called.
		/// </summary>
		public bool m_playing;

		List<Anim> m_anims;
		Anim m_currentAnim;

		public float m_rotation;

		public float Scale
		{
			get { return m_scale; }
			set { m_scale = value; }
		}

		public AnimatedSprite()
		{
			m_timer = 0f;
			m_currentFrame = 0;
			m_frame = new Rectangle( 0, 0, 1, 1);
			m_destinationRect = new Rectangle( 0, 0, 1, 1 );
			m_scale = 1f;
			m_anims = new List<Anim>();
			m_currentAnim = null;
		}

		public void LoadContent( string filename, int frameW, int frameH, float frameTime )
		{
			Texture2D tex = MoleGame.Instance.Resources.LoadTexture2D( filename );
			SetTexture( tex, frameW, frameH, frameTime );
		}

		public void SetTexture( Texture2D texture )
		{
			m_texture = texture;
		}

		public void SetTexture( Texture2D texture, int frameW, int frameH, float frameTime )
		{
			m_texture = texture;
			m_frameWidth = frameW;
			m_frameHeight = frameH;

			// Integer division drops any partial frame; for example a 256x128 texture with 64x64
			// frames gives 4 by 2, and a default anim covering frames 0 to 7.
			m_framesWide = m_texture.Width / m_frameWidth;
			m_framesHigh = m_texture.Height / m_frameHeight;

			m_frame.Width = m_frameWidth;
			m_frame.Height = m_frameHeight;

			m_destinationRect.Width = m_frameWidth;
			m_destinationRect.Height = m_frameHeight;

			// Each call adds another anim, so the default's id is the current list count (0 on the
			// first call); playback still waits for StartAnim.
			m_currentAnim = AddAnim( 0, m_framesWide*m_framesHigh-1, frameTime );
		}

		public Anim AddAnim( int start, int end, float frameTime )
		{
			// Anims are never removed, so an id stays a valid index for StartAnim.
			Anim newAnim = new Anim( start, end, frameTime, m_anims.Count );
			m_anims.Add( newAnim );
			return newAnim;
		}

		public void StartAnim( int id )
		{
			m_currentAnim = m_anims[id];
			m_currentFrame = m_currentAnim.m_startFrame;
			m_timer = 0f;
			m_playing = true;
		}

		public void Init()
		{
		}

		public void Update( float dt )
		{
			if ( !m_playing )
			{
				return;
			}

			m_timer += dt;
			// A looping step lets a long dt skip several frames; with frameTime 0.1 and dt 0.25 it
			// steps twice and leaves 0.05 on the timer.
			while ( m_timer > m_currentAnim.m_frameTime )
			{
				m_timer -= m_currentAnim.m_frameTime;
				m_currentFrame++;

				if ( m_currentFrame > m_currentAnim.m_endFrame )
				{
					if ( m_animMode == AnimMode.kLooping )
					{
						m_currentFrame = m_currentAnim.m_startFrame;
					}
					else if ( m_animMode == AnimMode.kOneShot )
					{
						// One-shot holds the last frame and stops; the break leaves any remaining
						// time on the timer.
						m_currentFrame = m_currentAnim.m_endFrame;
						m_playing = false;
						break;
					}
				}
			}

			// Frame 5 on a 4-wide sheet gives column 1, row 1, so with 64-pixel frames the source
			// rectangle starts at (64, 64).
			int column = m_currentFrame % m_framesWide;
			int row = m_currentFrame / m_framesWide;

			m_frame.X = column * m_frameWidth;
			m_frame.Y = row * m_frameHeight;
		}

		public void Draw( SpriteBatch activeSpriteBatch, Vector2 pos, Color col )
		{
			// Set up the dest position 
			if ( m_drawMode == DrawMode.kTopLeft )
			{
				m_destinationRect.X = (Int32)pos.X;
				m_destinationRect.Y = (Int32)pos.Y;
			}
			else
			{
				// Centering subtracts half the scaled size; a 64-pixel frame at scale 2 shifts
				// left and up by 64.
				m_destinationRect.X = (Int32)pos.X - (Int32)(m_frame.Width*0.5f*m_scale);
				m_destinationRect.Y = (Int32)pos.Y - (Int32)(m_frame.Height*0.5f*m_scale);
			}

			m_destinationRect.Width = (Int32)(m_frame.Width*m_scale);
			m_destinationRect.Height = (Int32)(m_frame.Height*m_scale);

			// m_rotation is in degrees; the origin of (0,0) turns the sprite about its
			// destination's top-left corner, after any centering offset.
			if ( m_rotation == 0f )
			{
				// Textures are loaded with pre-multipled color
				activeSpriteBatch.Draw( m_texture, m_destinationRect, m_frame, col );
			}
            else
            {
                activeSpriteBatch.Draw(m_texture, m_destinationRect, m_frame, col, MathHelper.ToRadians(m_rotation), new Vector2(0f,0f), SpriteEffects.None, 0f);
            }
		}


		public void DrawFrame( int frame, SpriteBatch activeSpriteBatch, Vector2 pos, Color col )
		{
			int column = frame % m_framesWide;
			int row = frame / m_framesWide;


			Rectangle frameRect = new Rectangle( column * m_frameWidth, row * m_frameHeight, m_frameWidth, m_frameHeight );
			Rectangle destinationRect = new Rectangle(0,0, m_frameWidth, m_frameHeight);

			// Set up the dest position 
			if ( m_drawMode == DrawMode.kTopLeft )
			{
				destinationRect.X = (Int32)pos.X;
				destinationRect.Y = (Int32)pos.Y;
			}
			else
			{
				// Size and centering come from m_frame, whose width and height SetTexture sets to
				// the same frame size used here.
				destinationRect.X = (Int32)pos.X - (Int32)(m_frame.Width*0.5f*m_scale);
				destinationRect.Y = (Int32)pos.Y - (Int32)(m_frame.Height*0.5f*m_scale);
			}

			destinationRect.Width = (Int32)(m_frame.Width*m_scale);
			destinationRect.Height = (Int32)(m_frame.Height*m_scale);

			// Textures are loaded with pre-multipled color
			activeSpriteBatch.Draw( m_texture, destinationRect, frameRect, col );
		}
	}
}
