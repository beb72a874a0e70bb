using System;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Branorio.Particles
{
    // Custom vertex structure for particle which is what will be pushed to the GPU.
    [StructLayout(LayoutKind.Sequential)]
    struct ParticleVertex
    {
        /// <summary>
        /// Must equal the sum of the element sizes below: two Vector3 (12 each) + Color (4) + float
        /// (4) = 32.
        /// </summary>
        public const int SizeInBytes = 32;

        // Stores where the particle currently is in 3D space.
        public Vector3 Position;

        // Stores which direction the particle is currently travelling.
        public Vector3 Velocity;

        // This separate random value is used to give each particle a slightly
        // different looking animation. The Random value is assigned once and does not change.
        public Color Random;

        // The 'Time' parameter indicates how long the particle has been alive.
        // It is incremented during the Update phase and is used as input to the vertex
        // shader to calculate where the desired position is. So the actual values
        // of the 'Position' and 'Velocities' are not used, but the rate at
        // which the particles move along the defined parabolic trajectory
        // and the rate at which they change size, colour and alpha.
        public float Time;

        /// <summary>
        /// Offsets follow the sequential field layout: Position 0, Velocity 12, Random 24, Time 28.
        /// Velocity and Time are passed in the Normal and TextureCoordinate slots for the shader to
        /// read.
        /// </summary>
        public static readonly VertexElement[] VertexElements = new VertexElement[]
		{	
			// This defines the Position.
			new VertexElement(
				0, 
				VertexElementFormat.Vector3, 
				VertexElementUsage.Position, 
				0
			),
			
			// This defines the Velocity.
			new VertexElement(
				12, 
				VertexElementFormat.Vector3, 
				VertexElementUsage.Normal, 
				0
			),
         
         // This defines the Random.
			new VertexElement(
				24, 
				VertexElementFormat.Color, 
				VertexElementUsage.Color, 
				0
			),

			// This defines the time.
			new VertexElement(
				28, 
				VertexElementFormat.Single, 
				VertexElementUsage.TextureCoordinate, 
				0
			),
		};
    }
}
