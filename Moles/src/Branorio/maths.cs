/*
 * Sine-shaped easing between two floats: each method maps fraction onto a 0..1 curve and scales it
 * onto from..to, and the bounce variant overshoots before settling on to.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Branorio
{
    class Maths
    {
        public static float LerpSin(float from, float to, float fraction)
        {
            // Fraction 0 gives sin(-π/2) = -1 and so from, 0.5 gives the midpoint, and 1 gives
            // sin(π/2) = 1 and so to.
            double angle = (double)MathHelper.Pi * fraction - MathHelper.PiOver2;
            double s = (Math.Sin(angle) + 1.0) * 0.5;
            float range = to - from;
            return (float)s * range + from;
        }

        public static float LerpSinBounce(float from, float to, float fraction)
        {
            // norm is the curve value at fraction 1 (s ≈ 0.854), so dividing by it lands exactly
            // on to there, while the peak at fraction 0.8 gives about 1.17 of the range.
            double norm = (Math.Sin(MathHelper.Pi * 0.75f) + 1.0) * 0.5;

            double angle = (double)(MathHelper.Pi * 1.25f) * fraction - MathHelper.PiOver2;
            double s = (Math.Sin(angle) + 1.0) * 0.5;
            s /= norm;
            float range = to - from;

            return (float)s * range + from;
        }
    }
}
