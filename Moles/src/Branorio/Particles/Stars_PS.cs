/*
 * Configures a particle system for the star texture by filling in the settings object that the
 * ParticleSystem base hands to InitSettings; the constructor only forwards its arguments.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;

namespace Branorio.Particles
{
    public class Stars_PS : ParticleSystem
    {
        public Stars_PS(Game game, ContentManager content, ParticleManager manager)
            : base(game, content, manager)
        { 
        }

        protected override void InitSettings(ParticleSettings settings)
	    {
            settings.TextureName = "Particles/star";

            settings.MaxParticles = 1000;

            settings.Duration = TimeSpan.FromSeconds(1.5);

            settings.DurationRandomness = 0.5f;
            settings.EmitterVelocitySensitivity = 0.01f;
            settings.MinHorizontalVelocity = -250;
            settings.MaxHorizontalVelocity = 250;

            settings.MinVerticalVelocity = -50;
            // The vertical range leans upward, from -50 to 300, while gravity pulls along negative
            // y at 200.
            settings.MaxVerticalVelocity = 300;

            settings.EndVelocity = 0;

            settings.Gravity = new Vector3(0, -200, 0);

            settings.MinColor = Color.White;
            settings.MaxColor = Color.White;

            settings.MinRotateSpeed = -10;
            settings.MaxRotateSpeed = 10;

            settings.MinStartSize = 3;
            settings.MaxStartSize = 4;

            settings.MinEndSize = 100;
            settings.MaxEndSize = 150;

            // Add with SourceAlpha and InverseSourceAlpha gives standard alpha blending: colour =
            // source × alpha + destination × (1 − alpha).
            settings.BlendOperation = BlendFunction.Add;
            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.InverseSourceAlpha;
	    }
    }
}
