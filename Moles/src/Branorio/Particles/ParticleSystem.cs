using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Branorio.Particles
{
    /// <summary>
    /// Base of every particle effect. A subclass fills in the settings; particles are added at
    /// screen positions, live for the settings' duration and are drawn as textured sprites,
    /// growing, turning and fading out.
    /// </summary>
    public abstract class ParticleSystem
    {
        ParticleSettings m_settings = new ParticleSettings();

        Texture2D m_texture;
        BlendState m_blendState;
        SpriteBatch m_spriteBatch;

        // Position and Velocity as added, Random picks each particle's share of the settings'
        // ranges (R duration, G rotate speed, B size, A colour) and Time is its age in seconds.
        List<ParticleVertex> m_particles = new List<ParticleVertex>();

        Matrix m_view = Matrix.Identity;
        Matrix m_projection = Matrix.Identity;

        static Random ms_random = new Random();

        protected ParticleSystem(Game game, ContentManager content, ParticleManager manager)
        {
            InitSettings(m_settings);

            m_texture = content.Load<Texture2D>(m_settings.TextureName);

            m_blendState = new BlendState();
            m_blendState.ColorBlendFunction = m_settings.BlendOperation;
            m_blendState.AlphaBlendFunction = m_settings.BlendOperation;
            m_blendState.ColorSourceBlend = m_settings.SourceBlend;
            m_blendState.AlphaSourceBlend = m_settings.SourceBlend;
            m_blendState.ColorDestinationBlend = m_settings.DestinationBlend;
            m_blendState.AlphaDestinationBlend = m_settings.DestinationBlend;

            m_spriteBatch = new SpriteBatch(game.GraphicsDevice);

            manager.Add(this);
        }

        protected abstract void InitSettings(ParticleSettings settings);

        /// <summary>
        /// Adds one particle; it is dropped when MaxParticles are already alive.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            if (m_particles.Count >= m_settings.MaxParticles)
                return;

            velocity *= m_settings.EmitterVelocitySensitivity;
            velocity.X += MathHelper.Lerp(m_settings.MinHorizontalVelocity, m_settings.MaxHorizontalVelocity, (float)ms_random.NextDouble());
            // Vertical velocity and gravity point up the screen, whose y runs down.
            velocity.Y -= MathHelper.Lerp(m_settings.MinVerticalVelocity, m_settings.MaxVerticalVelocity, (float)ms_random.NextDouble());

            ParticleVertex particle = new ParticleVertex();
            particle.Position = position;
            particle.Velocity = velocity;
            particle.Random = new Color((byte)ms_random.Next(256), (byte)ms_random.Next(256), (byte)ms_random.Next(256), (byte)ms_random.Next(256));
            particle.Time = 0;
            m_particles.Add(particle);
        }

        float Lifetime(ParticleVertex particle)
        {
            return (float)m_settings.Duration.TotalSeconds * (1 + m_settings.DurationRandomness * particle.Random.R / 255.0f);
        }

        public void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            for (int i = m_particles.Count - 1; i >= 0; i--)
            {
                ParticleVertex particle = m_particles[i];
                particle.Time += dt;
                if (particle.Time >= Lifetime(particle))
                    m_particles.RemoveAt(i);
                else
                    m_particles[i] = particle;
            }
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
            m_view = view;
            m_projection = projection;
        }

        /// <summary>
        /// Where a particle is now: it slows from its starting speed to EndVelocity times it over
        /// its life, and gravity pulls it on.
        /// </summary>
        internal Vector3 ParticlePosition(int index)
        {
            ParticleVertex particle = m_particles[index];
            float t = particle.Time;
            float life = Lifetime(particle);
            float travelled = t - (1 - m_settings.EndVelocity) * t * t / (2 * life);
            Vector3 gravity = new Vector3(m_settings.Gravity.X, -m_settings.Gravity.Y, m_settings.Gravity.Z);
            return particle.Position + particle.Velocity * travelled + gravity * (0.5f * t * t);
        }

        public void Draw(GraphicsDevice device)
        {
            if (m_particles.Count == 0)
                return;

            Matrix viewProjection = m_view * m_projection;
            Viewport viewport = device.Viewport;
            Vector2 origin = new Vector2(m_texture.Width, m_texture.Height) * 0.5f;

            m_spriteBatch.Begin(SpriteSortMode.Deferred, m_blendState);
            for (int i = 0; i < m_particles.Count; i++)
            {
                ParticleVertex particle = m_particles[i];
                float age = particle.Time / Lifetime(particle);

                Vector3 clip = Vector3.Transform(ParticlePosition(i), viewProjection);
                Vector2 screen = new Vector2((clip.X + 1) * 0.5f * viewport.Width, (1 - clip.Y) * 0.5f * viewport.Height);

                float startSize = MathHelper.Lerp(m_settings.MinStartSize, m_settings.MaxStartSize, particle.Random.B / 255.0f);
                float endSize = MathHelper.Lerp(m_settings.MinEndSize, m_settings.MaxEndSize, particle.Random.B / 255.0f);
                float size = MathHelper.Lerp(startSize, endSize, age);

                float rotateSpeed = MathHelper.Lerp(m_settings.MinRotateSpeed, m_settings.MaxRotateSpeed, particle.Random.G / 255.0f);

                Color colour = Color.Lerp(m_settings.MinColor, m_settings.MaxColor, particle.Random.A / 255.0f);
                colour.A = (byte)(colour.A * (1 - age));

                m_spriteBatch.Draw(m_texture, screen, null, colour, rotateSpeed * particle.Time, origin, size / m_texture.Width, SpriteEffects.None, 0);
            }
            m_spriteBatch.End();
        }
    }
}
