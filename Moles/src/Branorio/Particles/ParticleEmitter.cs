using System;
using Microsoft.Xna.Framework;

namespace Branorio.Particles
{
    /// <summary>
    /// Emits particles at a fixed rate along the straight path between successive positions,
    /// carrying leftover time between frames so the rate is independent of frame rate.
    /// </summary>
    public class ParticleEmitter
    {
        //Members that track the parent particle system and e mission rate
        ParticleSystem particleSystem;
        /// <summary>
        /// Seconds per particle; particlesPerSecond must be non-zero, and 20 gives 0.05.
        /// </summary>
        float timeBetweenParticles;

        //Members that track the last known emitter position
        Vector3 previousPosition;

        //Member to leave the amount of time left before emitting any particles from the parent particle system
        float timeLeftOver;

        //Our base constructor
        public ParticleEmitter(ParticleSystem particleSystem, float particlesPerSecond, Vector3 initialPosition)
        {
            //Cache off members
            this.particleSystem = particleSystem;

            //Generate time between particles
            this.timeBetweenParticles = 1.0f / particlesPerSecond;

            //Cache off the initial position
            this.previousPosition = initialPosition;
        }

        //Our update function - so the emitter can update its previous position
        public void Update(GameTime gameTime, Vector3 newPosition)
        {
            //If the GameTime is null, bail
            #region Assertions
            if (gameTime == null)
                throw new ArgumentNullException("gameTime");
            #endregion

            //Grab the elapsed time in seconds
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            //If the timer has elapsed
            if (dt > 0.0f)
            {
                //Calculate velocity
                Vector3 velocity = (newPosition - this.previousPosition) / dt;

                //Calculate time
                float time = this.timeLeftOver + dt;

                //Start the current time
                float currentTime = -this.timeLeftOver;

                //While the current time eclipses between particles
                while (time > this.timeBetweenParticles)
                {
                    //Increment based on the time passed
                    currentTime += this.timeBetweenParticles;
                    // Each emitted particle's time is spread along this frame's interval; with
                    // 0.05 between particles and dt 0.12 with nothing left over, particles land at
                    // 0.05 and 0.10 and 0.02 carries over.
                    time -= this.timeBetweenParticles;

                    //Linearly interpolate the starting position
                    float amount = currentTime / dt;

                    //Cache off the position
                    Vector3 pos = Vector3.Lerp(this.previousPosition, newPosition, amount);

                    //Emit the particle
                    this.particleSystem.AddParticle(pos, velocity);
                }

                //Keep the time we've left over
                this.timeLeftOver = time;
            }

            //Update previous position
            this.previousPosition = newPosition;
        }
    }
}
