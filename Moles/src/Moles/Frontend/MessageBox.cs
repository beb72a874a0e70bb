/*
 * Shows a centred modal box with a title and a body over a shared background texture. Show stores
 * the text, marks the box active and registers it with UI as the active box, so UI draws it and
 * blocks other input. Update closes it when any of four players presses action or cancel, though
 * PauseMenu instances skip that step. LoadSharedContent must run before any box is constructed,
 * because the constructor reads the texture's size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Branorio;

namespace Moles.Frontend
{
    public class MessageBox : UIElement
    {
        protected Vector2 m_pos;
        protected bool m_isActive;

        private string m_title;
        private string m_body;

        private static Texture2D ms_bgTexture;
        /// <summary>
        /// Text offsets are measured from the box's top-left corner, not from the screen.
        /// </summary>
        private static Vector2 ms_titlePos = new Vector2( 16, 8 );
        private static Vector2 ms_bodyPos = new Vector2( 24, 112 );

        public bool IsActive { get { return m_isActive; } }

        public MessageBox()
        {
            Vector2 dim = new Vector2( ms_bgTexture.Width, ms_bgTexture.Height );
            // Centres the box on the screen. For example, a 400x200 texture on a 1280x720 screen
            // gives a position of (440, 260).
            m_pos = MoleGame.kScreen / 2f - dim / 2f;
            m_isActive = false;
        }

        public void LoadContent()
        {
        }

        public void Init()
        {
        }

        public virtual void Show( string title, string message )
        {
            m_title = title;
            m_body = message;
            m_isActive = true;
            m_drawMe = true;

            // UI keeps this reference after the box closes, until the box's AlphaByte reaches 0.
            UI.ActiveBox = this;
        }
        
        public override void Update( float dt )
        {
            base.Update( dt );

            if ( !m_isActive ) return;
            // Hack HACK - not the right way to do things.  This whole pause menu thing should be subclassed and overridden, not stuck into two classes
            if ( this is PauseMenu ) return;


            for ( int i = 0; i < 4; i++ )
            {
                // Any of player indices 0 to 3 can close the box, and a press on either button
                // counts.
                if ( Input.Pressed( i, Input.ButtonId.kAction ) || Input.Pressed( i, Input.ButtonId.kCancel ) )
                {
                    FEMenuSystem.PlaySound( FEMenuSystem.Sounds.Confirm );
                    m_drawMe = false;
                    m_isActive = false;
                }
            }
        }

        public virtual void Draw( SpriteBatch activeSB )
        {
            // Nothing is drawn once the base element's alpha is zero.
            if ( AlphaByte <= 0 ) return;

            activeSB.Draw( ms_bgTexture, m_pos, m_colour );
            activeSB.DrawString( MoleGame.Instance.m_fontGameSmall, m_title, m_pos + ms_titlePos, m_colour );
            activeSB.DrawString( MoleGame.Instance.m_fontGameSmall, m_body, m_pos + ms_bodyPos, m_colour );
        }

        public static void LoadSharedContent()
        {
            ms_bgTexture = MoleGame.Instance.Resources.LoadTexture2D( "FrontEnd/messageBoxBg" );
        }
    }
}
