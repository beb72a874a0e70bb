/*
 * A menu screen that only loads the sky background and draws it at the origin; Init and Update are
 * empty, so it reads no input and never leaves on its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Branorio;

namespace Moles.Frontend
{
    internal class Options : Menu
    {
        public Options( FEMenuSystem m )
            : base( m ) { }

        public override void LoadContent( ResourceManager rm )
        {
            m_bgTexture = rm.LoadTexture2D( "FrontEnd/fe_skyBg" );
        }

        public override void Init()
        {
        }

        public override void Update( float dt )
        {
        }

        public override void Draw( SpriteBatch activeSB )
        {
            activeSB.Draw( m_bgTexture, new Vector2( 0, 0 ), Color.White );
        }
    }
}
