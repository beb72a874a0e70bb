/*
 * Runs a full-screen overlay that fades or drops on and off the screen, kept in static state
 * shared by the whole game. Init picks the default texture and zeroes the alpha so nothing draws.
 * Start arms the timer, Update turns the elapsed fraction into an alpha or a vertical offset, and
 * Draw shows the overlay while its alpha is non-zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Branorio;

namespace Moles
{
	class Transition
	{
		public enum Direction
		{ 
			kIn,
			kOut
		}

		public enum Style
		{
			kFade,
			kDrop
		}

		static Direction m_direction	= Direction.kOut;
		static Style m_style			= Style.kFade;
		static float m_progress			= 1.0f;
		static float m_duration			= 1.0f;
		static float m_timer			= 0.0f;
		static Texture2D m_texture		= null;

		static Rectangle m_destRect		= new Rectangle(0, 0, (int)MoleGame.kScreen.X, (int)MoleGame.kScreen.Y);
		static Color m_colour			= Color.White;

		public static Color Colour 
		{
			// Replaces only the colour channels and keeps the current alpha, which Update
			// controls.
			set
			{ 
				byte a = m_colour.A;
				m_colour = value;
				m_colour.A = a;
			}
		}

		public static bool IsActive()
		{
			if (m_timer != 0.0f)
				return true;

			return false;
		}

		public static bool TransitionInFinished()
		{
			if (m_timer == 0.0f && m_direction == Direction.kIn)
				return true;
			return false;
		}

		public Transition()
		{
			;
		}

		public static void LoadContent()
		{
			;
		}

		public static void Init()
		{
			m_texture = Frontend.Flasher.ms_texture;
			m_colour.A = 0;
		}

		public static void Start(Direction dir, Style style, float time, Color col)
		{
			m_duration = time;
			m_timer = time;
			m_direction = dir;
			m_style = style;
			if (m_direction == Direction.kIn)
				Colour = col;
		}

		public static void Start(Direction dir, Style style, float time, Color col, Texture2D tex)
		{
			Start(dir, style, time, col);
			if (tex == null)
				m_texture = Frontend.Flasher.ms_texture;
			else
				m_texture = tex;

			// Applies the starting alpha or position at once, before the first Draw.
			Update(0);
		}

		public static void Update(float dt)
		{
			// A finished transition keeps its last look, so after a fade in the overlay stays
			// opaque; a zero time also returns here and never reaches the division.
			if (m_timer <= 0)
				return;
			m_timer -= dt;
			m_timer = MathHelper.Max(m_timer, 0);

			m_progress = 1.0f - (m_timer / m_duration);

			float lerp;
			if (m_direction == Direction.kIn)
				lerp=m_progress;
			else
				lerp = 1.0f - m_progress;

			switch(m_style)
			{
				case Style.kFade:
				{
					// Halfway through a fade the alpha is 0.5 * 255, truncated to 127.
					m_colour .A = (byte)(lerp*255f);	
					m_destRect.Y = 0;
					break;
				}
				case Style.kDrop:
				{
					m_colour.A = 255;
					// A drop in starts one screen height above the top and falls to 0; a drop out
					// rises back off the screen.
					m_destRect.Y = -(int)(MoleGame.kScreen.Y * (1.0f - lerp));
					break;
				}
			}
		}

		public static void Draw(SpriteBatch activeSB)
		{
			if (m_colour.A != 0 && m_texture != null)
			{
				activeSB.Draw(m_texture, m_destRect, m_colour);
			}
		}
	}

}
