/*
 * Loads one texture per controller button and draws button prompts, either at a fixed tint or
 * greyed while that button is held on a given pad. The enum's names double as keys into the XNA
 * Buttons flags, and its positions index the texture array. LoadContent must run before GetTexture
 * or any Draw, since the array is null until then. Every Draw overload ends in the one that takes
 * scale and colour and builds the destination rectangle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace Moles
{
    class UIButtons
    {
        /// <summary>
        /// Each name is that of the XNA Buttons flag it stands for: the mapping to XNA buttons
        /// looks the flag up by name.
        /// </summary>
        public enum Buttons
        {
            DPadUp,
            DPadDown,
            DPadLeft,
            DPadRight,
            Start,
            Back,
            LeftStick,
            RightStick,
            LeftShoulder,
            RightShoulder,
            BigButton,
            A,
            B,
            X,
            Y,
            LeftThumbstickLeft,
            RightTrigger,
            LeftTrigger,
            RightThumbstickUp,
            RightThumbstickDown,
            RightThumbstickRight,
            RightThumbstickLeft,
            LeftThumbstickUp,
            LeftThumbstickDown,
            LeftThumbstickRight,
            /// <summary>
            /// Sizes the texture array; it has no XNA counterpart, so converting it by name would
            /// make Enum.Parse throw.
            /// </summary>
            kNumButtons
        }

        static Texture2D[] ms_buttonTex;

        /// <summary>
        /// Converts by name, e.g. A gives Buttons.A (4096), so the flags' gaps and the BigButton bit
        /// need no care here.
        /// </summary>
        static Microsoft.Xna.Framework.Input.Buttons UIButtonToXNAButton(Buttons button)
        {
            return (Microsoft.Xna.Framework.Input.Buttons)Enum.Parse(typeof(Microsoft.Xna.Framework.Input.Buttons), button.ToString());
        }

        public static void LoadContent()
        {
            ContentManager cm = MoleGame.Instance.Content;
            // Buttons without their own art, BigButton and the thumbstick directions, all share
            // this one texture.
            Texture2D nullTex = cm.Load<Texture2D>("UI/Buttons/null");
            // n is 25, and every one of those slots is assigned below, so no entry stays null.
            int n = (int) Buttons.kNumButtons;
            ms_buttonTex = new Texture2D[n];
            ms_buttonTex[(int)Buttons.DPadUp] = cm.Load<Texture2D>("UI/Buttons/dpad_up");
            ms_buttonTex[(int)Buttons.DPadDown] = cm.Load<Texture2D>("UI/Buttons/dpad_down");
            ms_buttonTex[(int)Buttons.DPadLeft] = cm.Load<Texture2D>("UI/Buttons/dpad_left");
            ms_buttonTex[(int)Buttons.DPadRight] = cm.Load<Texture2D>("UI/Buttons/dpad_right");
            ms_buttonTex[(int)Buttons.Start] = cm.Load<Texture2D>("UI/Buttons/button_start");
            ms_buttonTex[(int)Buttons.Back] = cm.Load<Texture2D>("UI/Buttons/button_back");
            ms_buttonTex[(int)Buttons.LeftStick] = cm.Load<Texture2D>("UI/Buttons/stick_left");
            ms_buttonTex[(int)Buttons.RightStick] = cm.Load<Texture2D>("UI/Buttons/stick_right");
            ms_buttonTex[(int)Buttons.LeftShoulder] = cm.Load<Texture2D>("UI/Buttons/bumper_left");
            ms_buttonTex[(int)Buttons.RightShoulder] = cm.Load<Texture2D>("UI/Buttons/bumper_right");
            ms_buttonTex[(int)Buttons.BigButton] = nullTex;
            ms_buttonTex[(int)Buttons.A] = cm.Load<Texture2D>("UI/Buttons/button_a");
            ms_buttonTex[(int)Buttons.B] = cm.Load<Texture2D>("UI/Buttons/button_b");
            ms_buttonTex[(int)Buttons.X] = cm.Load<Texture2D>("UI/Buttons/button_x");
            ms_buttonTex[(int)Buttons.Y] = cm.Load<Texture2D>("UI/Buttons/button_y");
            ms_buttonTex[(int)Buttons.LeftThumbstickLeft] = nullTex;
            ms_buttonTex[(int)Buttons.RightTrigger] = cm.Load<Texture2D>("UI/Buttons/trigger_right");
            ms_buttonTex[(int)Buttons.LeftTrigger] = cm.Load<Texture2D>("UI/Buttons/trigger_left");
            ms_buttonTex[(int)Buttons.RightThumbstickUp] = nullTex;
            ms_buttonTex[(int)Buttons.RightThumbstickDown] = nullTex;
            ms_buttonTex[(int)Buttons.RightThumbstickRight] = nullTex;
            ms_buttonTex[(int)Buttons.RightThumbstickLeft] = nullTex;
            ms_buttonTex[(int)Buttons.LeftThumbstickUp] = nullTex;
            ms_buttonTex[(int)Buttons.LeftThumbstickDown] = nullTex;
            ms_buttonTex[(int)Buttons.LeftThumbstickRight] = nullTex;
        }

        /// <summary>
        /// Returns the texture LoadContent stored for this button; kNumButtons is past the end of
        /// the array.
        /// </summary>
        public static Texture2D GetTexture(Buttons button)
        {
            return ms_buttonTex[(int)button];
        }

        public static void Draw(Buttons button, Vector2 pos, byte alpha, bool centered, SpriteBatch activeSpriteBatch)
        {
            // There is no pad check here: the button is always drawn with a full white tint at
            // scale 1 and the given alpha.
            Draw(button, pos, 1.0f, new Color(255, 255, 255, (int)alpha), centered, activeSpriteBatch);
        }

        public static void Draw(int pad, Buttons button, Vector2 pos, byte alpha, bool centered, SpriteBatch activeSpriteBatch)
        {
            Color col;
            // Reads live input for this pad on each call; a held button is drawn at 128 of 255
            // brightness with the caller's alpha kept.
            if (Branorio.Input.Down(pad, UIButtonToXNAButton(button)))
            {
                col = new Color((byte)128, (byte)128, (byte)128, alpha);
            }
            else
            {
                col = new Color(255, 255, 255, (int)alpha);
            }
            Draw(button, pos, 1.0f, col, centered, activeSpriteBatch);
        }

        /// <summary>
        /// Same as the overload above, with a scale passed through.
        /// </summary>
        public static void Draw(int pad, Buttons button, Vector2 pos, float scale, byte alpha, bool centered, SpriteBatch activeSpriteBatch)
        {
            Color col;
            if (Branorio.Input.Down(pad, UIButtonToXNAButton(button)))
            {
                col = new Color((byte)128, (byte)128, (byte)128, alpha);
            }
            else
            {
                col = new Color((byte)255, (byte)255, (byte)255, alpha);
            }
            Draw(button, pos, scale, col, centered, activeSpriteBatch);
        }

        /// <summary>
        /// The drawn size is the texture size times scale, truncated to whole pixels. A centred
        /// draw shifts back by half that size: a 64×64 texture at scale 0.5 centred at (100, 100)
        /// gives the rectangle (84, 84, 32, 32).
        /// </summary>
        public static void Draw(Buttons button, Vector2 pos, float scale, Color col, bool centered, SpriteBatch activeSpriteBatch)
        {
            Rectangle rect;
            float w = ms_buttonTex[(int)button].Width * scale;
            float h = ms_buttonTex[(int)button].Height * scale;
            if (centered)
            {
                rect = new Rectangle((int)(pos.X - w * 0.5f), (int)(pos.Y - h * 0.5f), (int)w, (int)h);
            }
            else
            {
                rect = new Rectangle((int)(pos.X), (int)(pos.Y), (int)w, (int)h);
            }
           
            activeSpriteBatch.Draw(ms_buttonTex[(int)button], rect, col);
        }
    }
}
