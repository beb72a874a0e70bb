/*
 * Shows one player's score panel in one of four screen corners picked by player id.
 * LoadSharedContent has to run before Init, since Init takes its background texture and position
 * from the static arrays by that id, and Init needs the game's mole for that player. Update copies
 * the mole's score each frame and plays a tick sound when it goes up. Draw paints the background,
 * then the score as lit bulbs or a number, then a Start button, a "Wait!" label or a smaller Start
 * button depending on the mole's state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Moles.Frontend;
using SimpleDraw;

namespace Moles
{
	class Scoreboard : UIElement
    {
        /// <summary>
        /// Indexed by player id: top-left, top-right, bottom-left, bottom-right, each 32 pixels in
        /// from the left or top edge where it sits there.
        /// </summary>
        static private Vector2[] ms_positions = new Vector2[] { 
            new Vector2( 32,32), 
            new Vector2( MoleGame.kScreen.X - 149 - 32, 32),
            new Vector2( 32, MoleGame.kScreen.Y - 60 - 32),
            new Vector2( MoleGame.kScreen.X - 149 - 32, MoleGame.kScreen.Y - 60 - 32) };
        /// <summary>
        /// Offset of the first bulb inside the panel, and the spacing between bulb cells.
        /// </summary>
        static private Vector2 ms_topLeftBulb = new Vector2( 4, 8);
        private static Vector2 ms_bulbWH = new Vector2( 28, 24);

        private const int kNumBulbs = 10;
        /// <summary>
        /// Ten bulbs laid out as two rows of five.
        /// </summary>
        private const int kNumBulbsInRow = kNumBulbs/2;

        private static Texture2D[] ms_bgTextures;
        private static Texture2D[] ms_bulb;

        public enum Mode 
        { 
            kCounter,
            kBulbs,
        };

        public static void LoadSharedContent()
        {
            ResourceManager resources = MoleGame.Instance.Resources;

            // The array length is kMaxPlayers but only the first four slots are filled here; slot
            // order matches ms_positions.
            ms_bgTextures = new Texture2D[ MoleGame.kMaxPlayers ];
            ms_bgTextures[0] = resources.LoadTexture2D( "UI/scoreBGBlue" );
            ms_bgTextures[1] = resources.LoadTexture2D( "UI/scoreBGYellow" );
            ms_bgTextures[2] = resources.LoadTexture2D( "UI/scoreBGGreen" );
            ms_bgTextures[3] = resources.LoadTexture2D( "UI/scoreBGRed" );
            
            // Slot 0 is the lit bulb, slot 1 the faded one.
            ms_bulb = new Texture2D[ 2 ];
            ms_bulb[0] = resources.LoadTexture2D( "UI/haloLit" );
            ms_bulb[1] = resources.LoadTexture2D( "UI/haloFaded" );
        }

        public Mode m_mode;

        private int m_score;
        private Texture2D m_bgTexture;

        private Vector2 m_pos;
        private int m_playerId;
        
        public Vector2 m_center;

        private Mole m_myMole;

        public Scoreboard()
        {
        }

        public void LoadContent()
        {
        }

        public void Init( int playerId )
        {
            this.m_playerId = playerId;
            m_bgTexture = ms_bgTextures[ playerId ];
            m_pos = ms_positions[playerId];
            m_drawMe = true;
            // The center sits 5 pixels below the texture's middle; Update recomputes it from m_pos
            // each frame, so outside writes to m_center do not last.
            m_center = m_pos + new Vector2( m_bgTexture.Width * 0.5f, m_bgTexture.Height * 0.5f + 5f );
            m_myMole = DiggingGame.Instance.m_moles[ m_playerId ];
        }

        public override void Update(float dt)
        {
            m_center.X = m_pos.X + m_bgTexture.Width * 0.5f;
            m_center.Y = m_pos.Y + m_bgTexture.Height * 0.5f + 5f;

            // The cue plays only when the score rises, once per Update however many points were
            // gained; a fall updates silently.
            if ( m_score != m_myMole.m_score )
            {
                if ( m_myMole.m_score > m_score )
                {
                    Cue effect = MoleGame.Instance.SoundBank.GetCue( "scoreTickUp" );
                    effect.Play();
                }
            }

            m_score = m_myMole.m_score;

            base.Update( dt );
        }

		public void Draw( SpriteBatch activeSB )
		{
			// A fully transparent panel draws nothing at all.
			if (m_alpha <= 0.0f)
			{
				return;
			}

			activeSB.Draw( m_bgTexture, m_pos, m_colour);

			// The score shows only for a mole that is playing and not waiting.
			if ( m_myMole.m_state != Mole.State.kNotPlaying && !m_myMole.m_waitingToPlay )
			{
				if ( m_mode == Mode.kBulbs )
				{
					for ( int i = 0; i < kNumBulbs; ++i )
					{
						int column = i % kNumBulbsInRow;
						int row = i / kNumBulbsInRow;
						// Bulbs with index below the score are lit; a score of 3 lights bulbs 0 to
						// 2, and any score of 10 or more lights all ten.
						Texture2D tex = i < m_score ? ms_bulb[ 0 ] : ms_bulb[ 1 ];
						activeSB.Draw( tex, m_pos + ms_topLeftBulb + new Vector2( column * ms_bulbWH.X, row * ms_bulbWH.Y ), m_colour );
					}

				}
				else
				{
					Text.Draw( m_score.ToString(), m_center, Text.Alignment.CenterMiddle, m_colour, MoleGame.Instance.m_fontGameSmall, activeSB );
				}
			}

			// Checks run in order and return early: not playing shows Start, waiting shows
			// "Wait!", and only then is the AI case checked.
			if ( m_myMole.m_state == Mole.State.kNotPlaying ) 
			{
				Vector2 drawPos = m_center;
                drawPos.Y -= 5; //tweak to move it up a tiny bit...
				UIButtons.Draw( m_playerId, UIButtons.Buttons.Start, drawPos, AlphaByte, true, activeSB );
				return;
			}
			
			if ( m_myMole.m_waitingToPlay ) 
			{
				Vector2 drawPos = m_center;
				Text.Draw( "Wait!", drawPos, 0.75f, Text.Alignment.CenterMiddle, m_colour, MoleGame.Instance.m_fontGameSmall, activeSB );
				return;
			}

			if ( m_myMole.m_ai.Active ) 
			{
				// The button's own size positions it so it hangs partly over the panel's
				// bottom-right corner, drawn at 0.65 scale.
				Texture2D tex = UIButtons.GetTexture( UIButtons.Buttons.Start );
				
				// Bottom right corner so it overlaps.
				Vector2 drawPos = new Vector2(
					m_pos.X + (m_bgTexture.Width - tex.Width/2.2f),
					m_pos.Y + (m_bgTexture.Height - tex.Height/3) );
				
				UIButtons.Draw( m_playerId, UIButtons.Buttons.Start, drawPos, 0.65f, AlphaByte, true, activeSB );
			}
		}
	}
}
