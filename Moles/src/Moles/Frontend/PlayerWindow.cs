/*
 * Draws one player's character-select column: three 218 by 420 cells for the characters above, at
 * and below the selection, stacked vertically, scrolled by a timed animation and clipped to a
 * 420-high window. InitStatics must run before LoadSharedContent, which fills the texture array
 * that InitStatics allocates. Select, StartSelecting, StopSelecting and Reset choose the
 * characters and restart the timer. Update turns the timer into m_progress, and Draw turns that
 * progress into cell offsets and source rectangles, with a lock image over unavailable characters.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Branorio;

namespace Moles.Frontend
{
	class PlayerWindow
	{
		public int m_belowSelection;
		public int m_aboveSelection = -2;
		public int m_selection = -1;
		float m_timer = 0f;
		float m_duration = 0.3f;
		float m_progress = 0f;
		bool m_goingDown = true;
		int m_playerId;

		Rectangle m_aboveRect;
		Rectangle m_centerRect;
		Rectangle m_belowRect;

		int m_xpos;
		int m_ypos;

		static Texture2D[] ms_charSheet;
		static Texture2D ms_lockTex;
		static Rectangle ms_lockRect;
		static Rectangle[,] ms_charRect;
		static Rectangle[] ms_playerDestRect;

		public static void InitStatics()
		{
			ms_charSheet = new Texture2D[MoleGame.kMaxCharacters];
			ms_charRect = new Rectangle[MoleGame.kMaxPlayers,2];
			ms_playerDestRect = new Rectangle[MoleGame.kMaxPlayers];

			for (int i = 0; i < MoleGame.kMaxPlayers; ++i)
			{
				// Each player reads a 218-wide column of every character sheet; row 0 holds the
				// normal art and the outlined art used when confirmed sits 420 pixels lower.
				ms_charRect[i,0] = new Rectangle(i * 218,   0, 218, 420);
				ms_charRect[i,1] = new Rectangle(i * 218, 420, 218, 420);
				ms_playerDestRect[i] = new Rectangle(51 + (320 * i), 150, 218, 420);
			}

			ms_lockRect = new Rectangle(0, 0, 218, 420);
		}

		public static void LoadSharedContent(ResourceManager rm)
		{
			for (int i = 0; i < MoleGame.kMaxCharacters; i++)
				ms_charSheet[i] = rm.LoadTexture2D("FrontEnd/Moles/fe_mole" + (i+1));

			ms_lockTex = rm.LoadTexture2D("FrontEnd/fe_charSelectLocked");
		}

		public PlayerWindow(int playerId, int x, int y)
		{
			m_xpos = x;
			m_ypos = y;
			m_playerId = playerId;

			m_aboveRect = new Rectangle(x, y-420, 218, 420);
			m_centerRect = new Rectangle(x, y, 218, 420);
			m_belowRect = new Rectangle(x, y+420, 218, 420);
		}

		public void StartSelecting(int selection)
		{
			m_aboveSelection = -1;
			m_selection = selection;

			m_belowSelection = selection + 1;
			// The below cell shows the previous character, wrapping 0 to kMaxCharacters - 1; going
			// up slides the centre cell in from beneath.
			m_belowSelection = selection - 1;
			if (m_belowSelection < 0)
				m_belowSelection = MoleGame.kMaxCharacters - 1;

			m_timer = m_duration;
			m_goingDown = false;
			m_progress = 0f;
		}

		public void StopSelecting()
		{
			// The old selection moves to the below cell and the centre empties, so the downward
			// scroll carries the old character out of view.
			m_belowSelection = m_selection;
			m_aboveSelection = -1;
			m_selection = -1;
			m_timer = m_duration;
			m_goingDown = true;
			m_progress = 0f;
		}

		public void Reset()
		{
			m_belowSelection = -1;
			m_aboveSelection = -1;
			m_selection = -1;
			m_timer = 0f;
			m_goingDown = true;
			m_progress = 0f;
		}

		public void Select(int id, bool goDown)
		{
			m_selection = id;

			// Neighbours wrap: id 0 gives a below index of kMaxCharacters - 1, and the last id
			// gives an above index of 0.
			m_aboveSelection = id + 1;
			if (m_aboveSelection >= MoleGame.kMaxCharacters)
				m_aboveSelection = 0;

			m_belowSelection = id - 1;
			if (m_belowSelection < 0)
				m_belowSelection = MoleGame.kMaxCharacters - 1;

			m_timer = m_duration;
			m_goingDown = goDown;
			m_progress = 0f;
		}

		public void Update(float dt)
		{
			if (m_timer > 0)
			{
				m_timer -= dt;
				// Clamping at zero caps the elapsed fraction at 1; with a duration of 0.3, 0.15
				// seconds after a change the fraction is 0.5.
				if (m_timer <= 0)
					m_timer = 0;
			}

			m_progress = Maths.LerpSin(0.0f, 1.0f, 1.0f - (m_timer/m_duration));
		}

		Rectangle ClipRect(Rectangle r)
		{
			int y = m_ypos;
			int h = 420;

			// Trims anything above m_ypos or below m_ypos + 420; a cell at m_ypos - 100 keeps
			// height 320 and moves to m_ypos.
			if (r.Top < y)
			{
				int newHeight = r.Bottom - y;
				r.Height = newHeight;
				r.Y = y;
			}

			if (r.Bottom > (y + h))
			{
				int newHeight = ((y + h)  - r.Top);
				r.Height = newHeight;
			}

			return r;
		}

		//bool confirmed - Change the art to a outlined in white version of each character
		public void Draw(SpriteBatch activeSB, bool confirmed)
		{
			//Be aware, the rects are clipped
			int confirmCell = confirmed ? 1 : 0;
			// Both directions end at dy 420, which puts the centre cell exactly at m_ypos; going
			// down, dy runs 0 to 420, so cells enter from above.
			int dy;
			if (m_goingDown)
			{
				dy = (int)(m_progress * 420);
			}
			else
			{
				// Going up, dy runs 840 down to 420, so the centre cell slides from y + 420 to y.
				dy = (int)((1.0f - m_progress) * 420) + 420;
			}

			//Update Rects Y
			m_aboveRect.Y = m_ypos + dy - 840;
			m_aboveRect.Height = 420;
			m_centerRect.Y = m_ypos + dy - 420;
			m_centerRect.Height = 420;
			m_belowRect.Y = m_ypos + dy;
			m_belowRect.Height = 420;

			//Clip the rects
			m_aboveRect = ClipRect(m_aboveRect);
			m_centerRect = ClipRect(m_centerRect);
			m_belowRect = ClipRect(m_belowRect);

			//Now draw the rects as needed
			if (m_aboveSelection >= 0)
			{
				// The above cell loses its top, so the source takes the bottom of the art: a
				// visible height of 300 reads from y 120.
				ms_charRect[m_playerId,0].Height = m_aboveRect.Height;
				ms_charRect[m_playerId,0].Y = 420 - m_aboveRect.Height;
				activeSB.Draw(ms_charSheet[m_aboveSelection], m_aboveRect, ms_charRect[m_playerId,0], Color.White);

				if (!CharacterSelect.ms_characterAvailable[m_aboveSelection])
				{
					ms_lockRect = ms_charRect[m_playerId, 0];
					ms_lockRect.X = 0;
					activeSB.Draw(ms_lockTex, m_aboveRect, ms_lockRect, Color.White);
				}
			}

			if (m_selection >= 0)
			{
				ms_charRect[m_playerId, confirmCell].Height = m_centerRect.Height;
				// After clipping, a centre cell lower than m_ypos can only have lost its bottom,
				// so its source starts at the top of the art; otherwise it takes the bottom part.
				if (m_centerRect.Y > m_ypos)
					ms_charRect[m_playerId, confirmCell].Y = 0;
				else
					ms_charRect[m_playerId, confirmCell].Y = 420 - m_centerRect.Height;

				// Copied before the confirmed 420 offset is added, so the lock uses the same
				// height and vertical offset but, with X zeroed, the lock texture's left edge.
				ms_lockRect = ms_charRect[m_playerId, confirmCell];
				if (confirmed)
					ms_charRect[m_playerId, confirmCell].Y += 420;

				activeSB.Draw(ms_charSheet[m_selection], m_centerRect, ms_charRect[m_playerId, confirmCell], Color.White);
				if (!CharacterSelect.ms_characterAvailable[m_selection])
				{
					ms_lockRect.X = 0;
					activeSB.Draw(ms_lockTex, m_centerRect, ms_lockRect, Color.White);
				}
			}

			if (m_belowSelection >= 0)
			{
				ms_charRect[m_playerId, 0].Height = m_belowRect.Height;
				// The below cell loses only its bottom, so its source starts at the top.
				ms_charRect[m_playerId, 0].Y = 0;
				activeSB.Draw(ms_charSheet[m_belowSelection], m_belowRect, ms_charRect[m_playerId, 0], Color.White);

				if (!CharacterSelect.ms_characterAvailable[m_belowSelection])
				{
					ms_lockRect = ms_charRect[m_playerId, 0];
					ms_lockRect.X = 0;
					activeSB.Draw(ms_lockTex, m_belowRect, ms_lockRect, Color.White);
				}
			}
		}
	}
}
