// Stand-in for the game pads (a device this machine does not have). With MOLES_VIRTUAL_PADS=1 it
// attaches four SDL virtual game controllers once MonoGame has started SDL, so pads 1-4 report
// connected and nobody is told to reconnect a controller; the players use the keyboard chords of
// Branorio/Input.cs. Left unset, real pads are used as they are.
using System;
using System.Runtime.InteropServices;

namespace Stubs
{
    public static class VirtualPads
    {
        const int SDL_JOYSTICK_TYPE_GAMECONTROLLER = 1;

        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);

        public static void AttachIfSet()
        {
            if (Environment.GetEnvironmentVariable("MOLES_VIRTUAL_PADS") != "1")
                return;

            for (int i = 0; i < 4; i++)
                SDL_JoystickAttachVirtual(SDL_JOYSTICK_TYPE_GAMECONTROLLER, 6, 15, 1);
        }
    }
}
