/*
 * Supplies the settings for one particle system by overriding InitSettings on the ParticleSystem
 * base, which gets the game, content manager and particle manager through the constructor. Every
 * value is a fixed constant, so any spread between particles comes only from the min/max pairs set
 * here.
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
    public class Puff_PS : ParticleSystem
    {
        public Puff_PS(Game game, ContentManager content, ParticleManager manager) : base(game, content, manager)
        {

        }

        protected override void InitSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles/puff";
            settings.MaxParticles = 1000;

            // Lifetime is 1.5 s with randomness 0.5; horizontal velocity spans -25 to 25 but
            // vertical spans -5 to 50, so the vertical range is not centred on zero.
            settings.Duration = TimeSpan.FromSeconds(1.5);
            settings.DurationRandomness = 0.5f;
            settings.EmitterVelocitySensitivity = 0.01f;
            settings.MinHorizontalVelocity = -25;
            settings.MaxHorizontalVelocity = 25;
            settings.MinVerticalVelocity = -5;
            settings.MaxVerticalVelocity = 50;

            settings.EndVelocity = 0;
            settings.Gravity = new Vector3(0, -20, 0);
            settings.MinColor = Color.Brown;
            settings.MaxColor = Color.BurlyWood;

            settings.MinRotateSpeed = -10;
            settings.MaxRotateSpeed = 10;

            settings.MinStartSize = 3;
            settings.MaxStartSize = 4;

            settings.MinEndSize = 100;
            settings.MaxEndSize = 150;

            // Add with SourceAlpha and InverseSourceAlpha is ordinary alpha blending, not additive
            // blending.
            settings.BlendOperation = BlendFunction.Add;

            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.InverseSourceAlpha;
        }
    }
}
