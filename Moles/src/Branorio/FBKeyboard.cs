using Microsoft.Xna.Framework.Input;

namespace Branorio
{
    /// <summary>
    /// Static keyboard wrapper that keeps this frame's state and last frame's state to detect
    /// edges.
    /// </summary>
    class FBKeyboard
    {
        static KeyboardState m_oldKeyboardState;
        static KeyboardState m_newKeyboardState;

        public static void Init()
        {
            // Both states start equal, so a key held at startup does not count as a press on the
            // first frame.
            m_oldKeyboardState = Keyboard.GetState();
            m_newKeyboardState = Keyboard.GetState();
        }

        // update the key states
        public static void Update()
        {
            // perform update
            m_oldKeyboardState = m_newKeyboardState;
            // Must run once per frame before any query; calling it twice in one frame makes the
            // states equal and drops presses.
            m_newKeyboardState = Keyboard.GetState();
        }

        // Key is being held down
        public static bool KeyDown(Keys keyCode)
        {
            return m_newKeyboardState.IsKeyDown(keyCode);
        }

        // key is not being held down
        public static bool KeyUp(Keys keyCode)
        {
            return m_newKeyboardState.IsKeyUp(keyCode);
        }

        // key has been pressed this frame
        public static bool KeyPressed(Keys keyCode)
        {
            // True only on the frame the key goes down.
            return m_newKeyboardState.IsKeyDown(keyCode) 
                && m_oldKeyboardState.IsKeyUp(keyCode);
        }

        // key had been released this frame
        public static bool KeyReleased(Keys keyCode)
        {
            return m_newKeyboardState.IsKeyUp(keyCode)
                && m_oldKeyboardState.IsKeyDown(keyCode);
        }
        
    }
}
