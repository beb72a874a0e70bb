using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Branorio.Particles
{
    /// <summary>
    /// This is the main class responsible for updating all particle systems
    /// and drawing them with a shared orthographic camera.
    /// </summary>
    public class ParticleManager
    {
        /// <summary>
        /// The projection spans screen pixels, y down, so particle positions are in screen units,
        /// and depth runs from 10 to 2000.
        /// </summary>
        private static Matrix ms_orthoProjMat = Matrix.CreateOrthographicOffCenter(0.0f, Moles.MoleGame.kScreen.X, Moles.MoleGame.kScreen.Y, 0.0f, 10, 2000);
        private static Matrix ms_orthoViewMat = Matrix.CreateLookAt(Vector3.Backward, Vector3.Forward, Vector3.Up);
        /// <summary>
        /// Systems stay in this list until DeInit. Adding one during Update or Draw would break the
        /// foreach.
        /// </summary>
        List<ParticleSystem> m_particleSystems = new List<ParticleSystem>();

		public void DeInit()
		{
			m_particleSystems.Clear();
		}
		
        public void Add(ParticleSystem ps)
        {
            m_particleSystems.Add(ps);
        }
		
		public void Update(GameTime gameTime)
        {
            foreach(ParticleSystem ps in m_particleSystems)
            {
                ps.Update(gameTime);
            }
        }

        public void Draw(GraphicsDevice gd)
        {
            foreach (ParticleSystem ps in m_particleSystems)
            {
                // Every system gets the same camera before it is drawn.
                ps.SetCamera(ms_orthoViewMat, ms_orthoProjMat);
                ps.Draw(gd);
            }
        }
    }
}
