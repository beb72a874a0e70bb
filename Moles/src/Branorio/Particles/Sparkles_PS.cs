/*
 * Configures a particle system of short-lived sparkles: up to 1000 particles that live around 1.5
 * seconds. They scatter with horizontal and vertical speeds between -50 and 50, feel no gravity,
 * and take colours between white and yellow.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System;
using Branorio;

namespace Branorio.Particles
{
    public class Sparkles_PS : ParticleSystem
    {
        public Sparkles_PS(Game game, ContentManager content, ParticleManager manager) : base(game, content, manager) { }

        protected override void InitSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles/sparkle";

            settings.MaxParticles = 1000;

            settings.Duration = TimeSpan.FromSeconds(1.5f);
            settings.DurationRandomness = 0.5f;
            settings.EmitterVelocitySensitivity = 0.01f;

            settings.MinHorizontalVelocity = -50f;
            settings.MaxHorizontalVelocity = 50f;

            settings.MinVerticalVelocity = -50f;
            settings.MaxVerticalVelocity = 50f;

            settings.EndVelocity = 0;

            settings.Gravity = new Vector3(0f, 0f, 0f);

            settings.MinColor = Color.White;
            settings.MaxColor = Color.Yellow;

            settings.MinRotateSpeed = 0f;
            settings.MaxRotateSpeed = 0f;

            settings.MinStartSize =  3f;
            settings.MaxStartSize =  4f;

            // Particles swell from a start size of 3 to 4 up to an end size of 64 to 128.
            settings.MinEndSize = 64f;
            settings.MaxEndSize = 128f;

            // Standard alpha blending: the source is weighted by its alpha and the destination by
            // one minus that alpha.
            settings.BlendOperation = BlendFunction.Add;
            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.InverseSourceAlpha;
        }
    }
}
