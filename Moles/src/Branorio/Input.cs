/*
 * Combines keyboard and gamepad state behind static queries keyed by a player index and a logical
 * ButtonId. Init and Update forward to FBKeyboard and FBPad, so Update has to run each frame
 * before any query reads that frame's state. Each ButtonId indexes the parallel PadMap and
 * KeyboardMap arrays, which gives one pad button and one key per logical button. Per-player
 * keyboard queries count only while that player's number key is held. The index-free overloads
 * read the keyboard directly and the pad of player one. The AnyInput methods fold the D-pad and
 * both sticks into one direction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Branorio
{
    class Input
    {
        public static void Init()
        {
            FBKeyboard.Init();
            FBPad.Init();
        }
        /// <summary>
        /// Only the pad update receives the frame time dt; the keyboard update takes none.
        /// </summary>
        public static void Update(float dt)
        {
            FBKeyboard.Update();
            FBPad.Update(dt);
        }
        /// <summary>
        /// idx is cast straight to PlayerIndex, so 0 is PlayerIndex.One and 3 is PlayerIndex.Four;
        /// every per-player method uses the same cast.
        /// </summary>
        public static bool Connected(int idx)
        {
            return FBPad.Connected((PlayerIndex)idx);
        }
        public static float LeftTrigger(int idx)
        {
            return FBPad.LeftTrigger((PlayerIndex)idx);
        }
        public static float RightTrigger(int idx)
        {
            return FBPad.RightTrigger((PlayerIndex)idx);
        }
        /// <summary>
        /// idx is ignored: for any player this returns whether Escape was pressed on the keyboard,
        /// and no pad button is checked.
        /// </summary>
        public static bool Exit(int idx)
        {
            return FBKeyboard.KeyPressed(Keys.Escape);
        }
        public static bool IsAnalogInput(int idx, FBPad.ThumbSticks stick)
        {
            return FBPad.IsAnalogInput((PlayerIndex)idx, stick);
        }
        /// <summary>
        /// Any stick value other than left falls through to the else branch and returns the right
        /// stick's vector.
        /// </summary>
        public static Vector2 GetThumbStickVector(int idx, FBPad.ThumbSticks stick)
        {
            if (stick == FBPad.ThumbSticks.left)
            {
                GamePadThumbSticks gpThumb = FBPad.GetThumbSticks((PlayerIndex)idx);
                return gpThumb.Left;
            }
            else
            {
                return FBPad.GetThumbSticks((PlayerIndex)idx).Right;
            }
        }

        /// <summary>
        /// The player's number key acts as a modifier. (Keys)('1' + idx) is the digit key for idx +
        /// 1 because XNA's digit keys share their character codes, so idx 1 gives '2', which is
        /// Keys.D2. Since &amp;&amp; binds tighter than ||, the result is (digit held and mapped
        /// key pressed) or pad button pressed. For example, player two triggers kAction from the
        /// keyboard by holding 2 and pressing Z.
        /// </summary>
        public static bool Pressed(int idx, ButtonId b)
        {
            return (FBKeyboard.KeyDown((Keys)('1' + idx)) && FBKeyboard.KeyPressed(KeyboardMap[(int)b]) || 
                    FBPad.ButtonPressed((PlayerIndex)idx, PadMap[(int)b]));
        }

        /// <summary>
        /// Same modifier rule as Pressed; when the digit key is not held, only the pad can report a
        /// release.
        /// </summary>
        public static bool Released(int idx, ButtonId b)
        {
            return (FBKeyboard.KeyDown((Keys)('1' + idx)) && FBKeyboard.KeyReleased(KeyboardMap[(int)b]) ||
                    FBPad.ButtonReleased((PlayerIndex)idx, PadMap[(int)b]));
        }

        public static bool Up(int idx, ButtonId b)
        {
            return (FBKeyboard.KeyDown((Keys)('1' + idx)) && FBKeyboard.KeyUp(KeyboardMap[(int)b]) ||
                    FBPad.ButtonUp((PlayerIndex)idx, PadMap[(int)b]));
        }

        public static bool Down(int idx, ButtonId b)
        {
            return (FBKeyboard.KeyDown((Keys)('1' + idx)) && FBKeyboard.KeyDown(KeyboardMap[(int)b]) ||
                    FBPad.ButtonDown((PlayerIndex)idx, PadMap[(int)b]));
        }


        /// <summary>
        /// These overloads need no digit key: any press of the mapped key counts, and only the pad
        /// of PlayerIndex.One is checked.
        /// </summary>
        public static bool Pressed(ButtonId b)
        {
            return (FBKeyboard.KeyPressed(KeyboardMap[(int)b]) ||
                    FBPad.ButtonPressed(PlayerIndex.One, PadMap[(int)b]));
        }

        public static bool Released(ButtonId b)
        {
            return (FBKeyboard.KeyReleased(KeyboardMap[(int)b]) ||
                    FBPad.ButtonReleased(PlayerIndex.One, PadMap[(int)b]));
        }

        public static bool Up(ButtonId b)
        {
            return (FBKeyboard.KeyUp(KeyboardMap[(int)b]) ||
                    FBPad.ButtonUp(PlayerIndex.One, PadMap[(int)b]));
        }

        public static bool Down(ButtonId b)
        {
            return (FBKeyboard.KeyDown(KeyboardMap[(int)b]) ||
                    FBPad.ButtonDown(PlayerIndex.One, PadMap[(int)b]));
        }

        /// <summary>
        /// These Buttons overloads skip both maps and the keyboard and read the given raw pad
        /// button for that player.
        /// </summary>
        public static bool Pressed(int idx, Buttons b)
        {
            return FBPad.ButtonPressed((PlayerIndex)idx, b);
        }

        public static bool Released(int idx, Buttons b)
        {
            return FBPad.ButtonReleased((PlayerIndex)idx, b);
        }

        public static bool Up(int idx, Buttons b)
        {
            return FBPad.ButtonUp((PlayerIndex)idx, b);
        }

        public static bool Down(int idx, Buttons b)
        {
            return FBPad.ButtonDown((PlayerIndex)idx, b);
        }

        /// <summary>
        /// For each direction the result is true when at least one of its D-pad, left-stick or
        /// right-stick mappings is up. Each check goes through Up(idx, ButtonId) and so follows the
        /// digit-key rule.
        /// </summary>
        public static bool AnyInputUp(int idx, AnyDirection b)
        {
            switch(b)
            {
                case AnyDirection.kUp:
                    return (Up(idx, ButtonId.kDPadUp) || Up(idx, ButtonId.kLeftStickUp) || Up(idx, ButtonId.kRightStickUp));
                case AnyDirection.kDown:
                    return (Up(idx, ButtonId.kDPadDown) || Up(idx, ButtonId.kLeftStickDown) || Up(idx, ButtonId.kRightStickDown));
                case AnyDirection.kLeft:
                    return (Up(idx, ButtonId.kDPadLeft) || Up(idx, ButtonId.kLeftStickLeft) || Up(idx, ButtonId.kRightStickLeft));
                case AnyDirection.kRight:
                    return (Up(idx, ButtonId.kDPadRight) || Up(idx, ButtonId.kLeftStickRight) || Up(idx, ButtonId.kRightStickRight));
            }

            return false;
        }

        /// <summary>
        /// For example, kLeft is true if the D-pad left, left stick left or right stick left reads
        /// down, whether from the pad or from the Left arrow, A or NumPad4 with the digit key held.
        /// </summary>
        public static bool AnyInputDown(int idx, AnyDirection b)
        {
            switch (b)
            {
                case AnyDirection.kUp:
                    return (Down(idx, ButtonId.kDPadUp) || Down(idx, ButtonId.kLeftStickUp) || Down(idx, ButtonId.kRightStickUp));
                case AnyDirection.kDown:
                    return (Down(idx, ButtonId.kDPadDown) || Down(idx, ButtonId.kLeftStickDown) || Down(idx, ButtonId.kRightStickDown));
                case AnyDirection.kLeft:
                    return (Down(idx, ButtonId.kDPadLeft) || Down(idx, ButtonId.kLeftStickLeft) || Down(idx, ButtonId.kRightStickLeft));
                case AnyDirection.kRight:
                    return (Down(idx, ButtonId.kDPadRight) || Down(idx, ButtonId.kLeftStickRight) || Down(idx, ButtonId.kRightStickRight));
            }

            return false;
        }

        public static bool AnyInputPressed(int idx, AnyDirection b)
        {
            switch (b)
            {
                case AnyDirection.kUp:
                    return (Pressed(idx, ButtonId.kDPadUp) || Pressed(idx, ButtonId.kLeftStickUp) || Pressed(idx, ButtonId.kRightStickUp));
                case AnyDirection.kDown:
                    return (Pressed(idx, ButtonId.kDPadDown) || Pressed(idx, ButtonId.kLeftStickDown) || Pressed(idx, ButtonId.kRightStickDown));
                case AnyDirection.kLeft:
                    return (Pressed(idx, ButtonId.kDPadLeft) || Pressed(idx, ButtonId.kLeftStickLeft) || Pressed(idx, ButtonId.kRightStickLeft));
                case AnyDirection.kRight:
                    return (Pressed(idx, ButtonId.kDPadRight) || Pressed(idx, ButtonId.kLeftStickRight) || Pressed(idx, ButtonId.kRightStickRight));
            }

            return false;
        }

        public static bool AnyInputReleased(int idx, AnyDirection b)
        {
            switch (b)
            {
                case AnyDirection.kUp:
                    return (Released(idx, ButtonId.kDPadUp) || Released(idx, ButtonId.kLeftStickUp) || Released(idx, ButtonId.kRightStickUp));
                case AnyDirection.kDown:
                    return (Released(idx, ButtonId.kDPadDown) || Released(idx, ButtonId.kLeftStickDown) || Released(idx, ButtonId.kRightStickDown));
                case AnyDirection.kLeft:
                    return (Released(idx, ButtonId.kDPadLeft) || Released(idx, ButtonId.kLeftStickLeft) || Released(idx, ButtonId.kRightStickLeft));
                case AnyDirection.kRight:
                    return (Released(idx, ButtonId.kDPadRight) || Released(idx, ButtonId.kLeftStickRight) || Released(idx, ButtonId.kRightStickRight));
            }

            return false;
        }

        /// <summary>
        /// kNone has no case in any AnyInput method, so it always reaches return false.
        /// </summary>
        public enum AnyDirection
        {
            kNone = 0,
            kUp,
            kDown,
            kLeft,
            kRight
        }

        /// <summary>
        /// Each value is a position in PadMap and KeyboardMap, so this order must match both
        /// arrays. A value added without an entry at the same position in each array makes the
        /// lookups throw IndexOutOfRangeException.
        /// </summary>
        public enum ButtonId
        {
            kAction = 0,
            kCancel,
            kX,
            kY,
            kStart,
            kBack,
            kDPadUp,
            kDPadDown,
            kDPadLeft,
            kDPadRight,
            kLeftStickUp,
            kLeftStickDown,
            kLeftStickLeft,
            kLeftStickRight,
            kRightStickUp,
            kRightStickDown,
            kRightStickLeft,
            kRightStickRight,
            kLeftBumper,
            kRightBumper
        };

       /// <summary>
       /// Twenty entries, one per ButtonId in declaration order; for example, kLeftBumper (18) maps
       /// to LeftShoulder.
       /// </summary>
       static Buttons[] PadMap =
        {
            Buttons.A,
            Buttons.B,
            Buttons.X,
            Buttons.Y,
            Buttons.Start,
            Buttons.Back,
            Buttons.DPadUp,
            Buttons.DPadDown,
            Buttons.DPadLeft,
            Buttons.DPadRight,
            Buttons.LeftThumbstickUp,
            Buttons.LeftThumbstickDown,
            Buttons.LeftThumbstickLeft,
            Buttons.LeftThumbstickRight,
            Buttons.RightThumbstickUp,
            Buttons.RightThumbstickDown,
            Buttons.RightThumbstickLeft,
            Buttons.RightThumbstickRight,
            Buttons.LeftShoulder,
            Buttons.RightShoulder
        };

        /// <summary>
        /// Keyboard counterpart of PadMap, in the same order: Z, X, C and V for the face buttons,
        /// Enter and Backspace for Start and Back, arrow keys for the D-pad, W, S, A and D for the
        /// left stick, NumPad 8, 2, 4 and 6 for the right stick, and N and M for the bumpers.
        /// </summary>
        static Keys[] KeyboardMap =
        {
            Keys.Z,
            Keys.X,
            Keys.C,
            Keys.V,
            Keys.Enter,
            Keys.Back,
            Keys.Up,
            Keys.Down,
            Keys.Left,
            Keys.Right,
            Keys.W,
            Keys.S,
            Keys.A,
            Keys.D,
            Keys.NumPad8,
            Keys.NumPad2,
            Keys.NumPad4,
            Keys.NumPad6,
            Keys.N,
            Keys.M
        };
    }
}
