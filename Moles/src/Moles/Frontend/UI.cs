/*
 * Static owner of the shared message box and the pause menu, which also tracks whichever box is
 * currently shown. Boxes register themselves as active when shown. Each frame Update updates both
 * boxes and drops the active reference once that box has closed and fully faded.
 * InputBlockerActive tells callers when an open box should swallow input. LoadSharedContent must
 * run before Init, because constructing a MessageBox reads its shared texture.
 */
using System.Timers;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Branorio;

namespace Moles.Frontend
{
	internal class UI
	{
        private static MessageBox ms_generalMessages;
        private static PauseMenu ms_pauseMenu;

        private static MessageBox ms_activeBox;

        public static MessageBox MessageBox { get { return ms_generalMessages; } }
        public static PauseMenu PauseMenu { get { return ms_pauseMenu; } }
        public static MessageBox ActiveBox { set { ms_activeBox = value; } }

	    public static void LoadSharedContent()
	    {
            MessageBox.LoadSharedContent();
            UIButtons.LoadContent();
	    }

		public static void Init()
		{
            ms_generalMessages = new MessageBox();
		    ms_pauseMenu = new PauseMenu();
            ms_activeBox = null;
		}

		public static void Update( float dt )
		{
		    // The closed box stays referenced until its alpha reaches 0, so Draw can keep drawing
		    // it while it fades out.
		    if ( ms_activeBox != null && !ms_activeBox.IsActive && ms_activeBox.AlphaByte == 0 )
		    {
		        ms_activeBox = null;
		    }

            ms_generalMessages.Update( dt );
		    ms_pauseMenu.Update( dt );
		}

		public static bool InputBlockerActive()
		{
            // Only a box that is still open blocks input; a box that is fading out after closing
            // is drawn but lets input through.
            if ( ms_activeBox != null && ms_activeBox.IsActive ) return true;

		    return false;
		}
		
		public static void Draw( SpriteBatch activeSB )
		{
            if( ms_activeBox != null )
			    ms_activeBox.Draw( activeSB );
		}
	}
}
