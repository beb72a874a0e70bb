/*
 * Configures a second particle system with the same base-class pattern as the puff system. It
 * differs in having zero vertical velocity, zero gravity, zero rotation speed and zero start size,
 * so the end size and colour ranges are what vary between particles.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Branorio.Particles
{
    public class Ripples_PS : ParticleSystem
    {
        public Ripples_PS(Game game, ContentManager content, ParticleManager manager) : base(game, content, manager)
        {

        }

        protected override void InitSettings(ParticleSettings settings)
        {
            settings.TextureName = "Textures/ripple";
            settings.MaxParticles = 1000;

            // Duration randomness of 1 against a two-second duration, with emitter velocity
            // sensitivity set to zero rather than the puff system's 0.01.
            settings.Duration = TimeSpan.FromSeconds(2);
            settings.DurationRandomness = 1f;
            settings.EmitterVelocitySensitivity = 0.0f;
            settings.MinHorizontalVelocity = -25;
            settings.MaxHorizontalVelocity = 25;
            settings.MinVerticalVelocity = 0;
            settings.MaxVerticalVelocity = 0;

            settings.EndVelocity = 0;
            settings.Gravity = new Vector3(0, 0, 0);
            settings.MinColor = Color.Blue;
            settings.MaxColor = Color.Cyan;

            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 0;

            // Both start sizes are zero, so the only nonzero size range is the end range of 50 to
            // 60.
            settings.MinStartSize = 0;
            settings.MaxStartSize = 0;

            settings.MinEndSize = 50;
            settings.MaxEndSize = 60;

            settings.BlendOperation = BlendFunction.Add;

            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.InverseSourceAlpha;
        }

    }
}
