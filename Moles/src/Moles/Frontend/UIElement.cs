/*
 * Fades UI by timers: UIElement ramps its colour's alpha up while m_drawMe is set and back down
 * when it's cleared. Flasher shows a white rectangle at full alpha after each Flash and fades it
 * to zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DataTypes;

namespace Moles.Frontend
{
	public class UIElement
	{
		protected float m_fadePingPong;
		protected float m_fadeDuration;
		protected float m_fadeProgress;
		protected float m_alpha;
		
		public float Alpha
		{
			get { return m_alpha; }
		}

		public Color m_colour;

		public byte AlphaByte
		{
			get { return m_colour.A; }
		}

		public float FadeDuration
		{
			get { return m_fadeDuration; }
		}

		public bool m_drawMe;
		
		public UIElement()
		{
			m_fadePingPong = 0.0f;
			m_fadeDuration = 0.25f;
			m_fadeProgress = 0.0f;
			m_alpha = 0.0f;
			m_drawMe = false;
			m_colour = Color.White;
			m_colour.A = 0;
		}

		/// <summary>
		/// Drops to fully transparent at once, skipping the fade.
		/// </summary>
		public void ForceInvisible()
		{
			m_drawMe = false;
			m_fadePingPong = 0.0f;
			m_colour.A = 0;
		}

		/// <summary>
		/// The ping-pong timer moves toward the fade duration or zero, and alpha is its fraction:
		/// with 0.25 s and dt 0.1, one frame from hidden gives 0.4, which is byte alpha 102.
		/// </summary>
		public virtual void Update(float dt)
		{
			if (m_drawMe && m_fadePingPong < m_fadeDuration)
			{
				m_fadePingPong += dt;
			}
			else if (!m_drawMe && m_fadePingPong > 0.0f)
			{
				m_fadePingPong -= dt;
			}

			m_fadePingPong = MathHelper.Clamp(m_fadePingPong, 0.0f, m_fadeDuration);
			m_fadeProgress = m_fadePingPong / m_fadeDuration;
			m_alpha = m_fadeProgress;
			m_colour.A = (byte)(m_alpha * 255.0f);
		}

	}

	class Flasher
	{
		public Rectangle m_rect;
		public float m_flashDuration;
		private float m_flashTimer;
		private Color m_colour;

		public bool IsFlashing
		{
			get { return m_colour.A > 0; }
		}
		
		public static Texture2D ms_texture;
		
		public static void LoadSharedContent()
		{		
			ms_texture = MoleGame.Instance.Resources.LoadTexture2D("Textures/white");

		}

		public Flasher(int x, int y, int w, int h)
		{
			m_rect = new Rectangle(x, y, w, h);
			m_flashDuration = 0.25f;
			m_flashTimer = 0.0f;
			m_colour = Color.White;
			m_colour.A = 0;
		}

		public void SetRect(int x, int y, int w, int h)
		{ 
			m_rect.X = x;
			m_rect.Y = y;
			m_rect.Width = w;
			m_rect.Height = h;
		}

		/// <summary>
		/// Alpha follows the time left: 0.1 s of 0.25 gives 102. After Flash, A isn't raised until
		/// the next Update runs.
		/// </summary>
		public void Update(float dt)
		{
			if (m_flashTimer > 0.0f)
			{
				m_flashTimer -= dt;
				m_flashTimer = MathHelper.Clamp(m_flashTimer, 0.0f, m_flashDuration);
				float div = m_flashTimer / m_flashDuration;
				m_colour.A = (byte)(div * 255.0f);
			}
		}

		public void Flash()
		{
			m_flashTimer = m_flashDuration;
		}

		public void Draw(SpriteBatch activeSB)
		{
			if (m_colour.A <= 0)
			{
				return;
			}
			activeSB.Draw(ms_texture, m_rect, m_colour);
		}
	}


}
