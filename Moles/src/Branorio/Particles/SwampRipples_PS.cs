/*
 * Supplies the settings for a mud-ripple particle system: particles keep to the ground plane,
 * drift slowly sideways and grow from nothing to a ripple 50 to 60 units across before they
 * expire.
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
    public class SwampRipples_PS : ParticleSystem
    {
        public SwampRipples_PS( Game game, ContentManager content, ParticleManager manager ) :
            base( game, content, manager ) { }

        protected override void InitSettings( ParticleSettings settings )
        {
            settings.TextureName = "Textures/rippleMud";

            settings.MaxParticles = 1000;

            settings.Duration = TimeSpan.FromSeconds( 2 );
            // With a randomness of 1 the two-second lifetime varies per particle, so ripples
            // started together do not all vanish at once.
            settings.DurationRandomness = 1;
            settings.EmitterVelocitySensitivity = 0;
            settings.MinHorizontalVelocity = -25;
            settings.MaxHorizontalVelocity = 25;
            // Vertical speed and gravity are zero, so particles move only sideways, between -25
            // and 25 units per second.
            settings.MinVerticalVelocity = 0;
            settings.MaxVerticalVelocity = 0;
            settings.EndVelocity = 0;
            settings.Gravity = new Vector3( 0, 0, 0 );

            settings.MinColor = Color.White;
            // Each particle's tint falls somewhere between white and gray.
            settings.MaxColor = Color.Gray;
            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 0;

            // Start size is 0 and end size is 50 to 60, so every ripple grows outward from a
            // point.
            settings.MinStartSize = 0;
            settings.MaxStartSize = 0;
            settings.MinEndSize = 50;
            settings.MaxEndSize = 60;

            settings.BlendOperation = BlendFunction.Add;
            // Standard alpha blending, so the texture's alpha sets how much of the ground shows
            // through.
            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.InverseSourceAlpha;
        }
    }
}
