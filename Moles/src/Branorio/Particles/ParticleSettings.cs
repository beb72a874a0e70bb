using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Branorio.Particles
{
    /// <summary>
    /// The look and motion of one particle system, filled in by its InitSettings. Velocities,
    /// gravity and sizes are in screen pixels; a particle's random share of each Min..Max range is
    /// picked when it is added.
    /// </summary>
    public class ParticleSettings
    {
        public string TextureName = null;

        public int MaxParticles = 100;

        public TimeSpan Duration = TimeSpan.FromSeconds(1);
        // A particle lives between Duration and Duration * (1 + DurationRandomness).
        public float DurationRandomness = 0;

        // Share of the velocity given to AddParticle that the particle keeps.
        public float EmitterVelocitySensitivity = 1;

        public float MinHorizontalVelocity = 0;
        public float MaxHorizontalVelocity = 0;

        // Up the screen.
        public float MinVerticalVelocity = 0;
        public float MaxVerticalVelocity = 0;

        // Speed at the end of its life as a share of the starting speed: 0 stops, 1 keeps going.
        public float EndVelocity = 1;

        // Its Y points up the screen, as the vertical velocity does.
        public Vector3 Gravity = Vector3.Zero;

        public Color MinColor = Color.White;
        public Color MaxColor = Color.White;

        // Radians per second.
        public float MinRotateSpeed = 0;
        public float MaxRotateSpeed = 0;

        public float MinStartSize = 100;
        public float MaxStartSize = 100;

        public float MinEndSize = 100;
        public float MaxEndSize = 100;

        public BlendFunction BlendOperation = BlendFunction.Add;
        public Blend SourceBlend = Blend.SourceAlpha;
        public Blend DestinationBlend = Blend.InverseSourceAlpha;
    }
}
