/*
 * Runs the main menu: a vertical list of five entries over a background image. Update polls every
 * player slot, moves a cursor that wraps at both ends, and on action or cancel asks the parent
 * menu system to switch screens. A latch in m_selectionMade stops all further input once a choice
 * is made, and Enter clears it each time the menu is shown again. Draw lays the entries out top to
 * bottom from a fixed centre and highlights the one under the cursor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using Branorio;

namespace Moles.Frontend
{
    internal class MainMenu : Menu
    {
        /// <summary>
        /// Once true, Update ignores all input until Enter clears it, so a second player in the
        /// same frame cannot override a choice already made.
        /// </summary>
        private bool m_selectionMade;

        // Hack.  Just domt tell anyone about this enum ok.
        private enum Selections
        {
            kStart,
            kHowToPlay,
            kAwards,
            kStats,
            kCredits,
            /// <summary>
            /// kNumSelections is the count of entries (5). It bounds the cursor wrap and the draw
            /// loop, so m_selectionString needs one string per value before it, in the same order.
            /// </summary>
            kNumSelections
        }

        /// <summary>
        /// Enter does not reset this, so the cursor is still on the last entry used when the menu
        /// is shown again.
        /// </summary>
        private int m_selectionId;
        private string[] m_selectionString =
            {
                "Start Playing",
                "How To Play",
                "Awards",
                "Statistics",
                "Credits"
            };

        // The center of the menu
        private Vector2 m_textPos = new Vector2( MoleGame.kScreen.X / 2, 215 );
        // The spacing/padding between each menu item
        private Vector2 m_textSpacing = new Vector2( 0, 72 );

        public MainMenu( FEMenuSystem m )
            : base( m ) { }

        public override void LoadContent( ResourceManager rm )
        {
            m_bgTexture = rm.LoadTexture2D( "FrontEnd/fe_mainMenu" );
        }

        public override void Enter()
        {
            Awards.LoadData();
            // Clears the latch so the menu takes input again after coming back from another
            // screen.
            m_selectionMade = false;
        }

        public override void Init()
        {
        }

        public override void Update( float dt )
        {
            // Any player's controller can drive the menu. Moves from several players in one frame
            // add up, so two players pressing down at once move the cursor two steps.
            for ( int i = 0; i < MoleGame.kMaxPlayers; i++ )
            {
                if ( !m_selectionMade )
                {
                    if ( Input.AnyInputPressed( i, Input.AnyDirection.kDown ) )
                    {
                        FEMenuSystem.PlaySound( FEMenuSystem.Sounds.Navigate );
                        m_selectionId++;
                        // Wraps from the last entry (4) back to the first (0).
                        if ( m_selectionId >= (int)Selections.kNumSelections ) m_selectionId = 0;
                    }
                    if ( Input.AnyInputPressed( i, Input.AnyDirection.kUp ) )
                    {
                        FEMenuSystem.PlaySound( FEMenuSystem.Sounds.Navigate );
                        m_selectionId--;
                        // Wraps from the first entry (0) to the last (4).
                        if ( m_selectionId < 0 ) m_selectionId = (int)Selections.kNumSelections - 1;
                    }

                    if ( Input.Pressed( i, Input.ButtonId.kAction ) )
                    {
                        FEMenuSystem.PlaySound( FEMenuSystem.Sounds.Confirm );
                        m_selectionMade = true;

                        // The cursor index maps straight onto the enum, because the enum values
                        // run 0 to 4 in the same order as the strings.
                        switch ( (Selections)m_selectionId )
                        {
                            case Selections.kStart:
                                m_parent.SetMenu( FEMenuSystem.FEState.kCharacterSelect );
                                break;
                            case Selections.kHowToPlay:
                                m_parent.SetMenu( FEMenuSystem.FEState.kHowToPlay );
                                break;
                            case Selections.kAwards:
                                m_parent.SetMenu( FEMenuSystem.FEState.kAwards );
                                break;
                            case Selections.kStats:
                                m_parent.SetMenu( FEMenuSystem.FEState.kStats );
                                break;
                            case Selections.kCredits:
                                m_parent.SetMenu( FEMenuSystem.FEState.kCredits );
                                break;
                        }
                    }
                    // Cancel counts only when action was not pressed; the first choice in a frame
                    // stands.
                    else if ( Input.Pressed( i, Input.ButtonId.kCancel ) )
                    {
                        FEMenuSystem.PlaySound( FEMenuSystem.Sounds.Back );
                        m_selectionMade = true;
                        // Cancel leaves the menu and returns to the title screen.
                        m_parent.SetMenu( FEMenuSystem.FEState.kTitleScreen );
                    }
                }
            }
        }

        public override void Draw( SpriteBatch activeSB )
        {
            activeSB.Draw( m_bgTexture, new Vector2( 0, 0 ), Color.White );

            Vector2 pos = m_textPos;
            // With a start of y = 215 and a step of 72, the entries are centred at y = 215, 287,
            // 359, 431 and 503.
            for ( int i = 0; i < (int)Selections.kNumSelections; i++ )
            {
                // Unselected entries are drawn white at alpha 32 of 255, so only the selected
                // entry stands out at full strength.
                SimpleDraw.Text.Draw( m_selectionString[i], pos, 
                    SimpleDraw.Text.Alignment.CenterMiddle,
                    m_selectionId == i ? Color.White : new Color( 255, 255, 255, 32 ),
                    MoleGame.Instance.m_fontGameSmall,
                    activeSB );
                pos += m_textSpacing;
            }
        }
    }
}
