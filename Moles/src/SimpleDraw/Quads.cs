/*
 * Collects debug quads from any caller into one static vertex list shared by every instance,
 * through static Draw overloads. Each quad becomes six vertices, two triangles lying flat in the
 * XZ plane at the given height. As a game component, LoadContent creates the vertex buffer, vertex
 * declaration and effect, and UnloadContent disposes them and empties the list; ClearDebugQuads
 * empties it between uses.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SimpleDraw
{
	public class Quads : DrawableGameComponent
	{
		/// <summary>
		/// At most 1024 quads (6144 vertices) are kept; later Draw calls are ignored until the list
		/// is cleared.
		/// </summary>
		private const int MAX_DEBUG_QUADS = 1024;

		private VertexBuffer debugQuadVb_;
		private VertexDeclaration debugQuadVdecl_;
		private Effect debugQuadFx_;
		private EffectParameter debugQuadWvp_;
		private Game m_game;

		private static List<QuadVert> debugQuads_ = new List<QuadVert>();

		private struct QuadVert
		{
			public Vector3 pos;
			public uint color;
		}

		public Quads( Game game ) : base( game )
		{
			m_game = game;
		}

		public static void Draw( Vector3 pos, float scale )
		{
			// uint.MaxValue packs as opaque white in ARGB.
			Draw( pos, scale, uint.MaxValue );
		}

		public static void Draw( Vector3 pos, float scale, Color c )
		{
			// Pack as ARGB
			uint packed = (uint)c.B | ((uint)c.G << 8) | ((uint)c.R << 16) | ((uint)c.A << 24);
			Draw( pos, scale, packed );
		}

		public static void Draw( Vector3 pos, float scale, uint c )
		{
			if ( debugQuads_.Count >= MAX_DEBUG_QUADS * 6 )
			{
				return;
			}

			float half = scale * 0.5f;

			// Two triangles in the XZ plane
			Vector3[] corners = new Vector3[6];
			// With scale 2 at the origin the corners are at plus or minus 1 in X and Z; the two
			// triangles share the diagonal from (-1, 0, -1) to (1, 0, 1).
			corners[0] = new Vector3( pos.X - half, pos.Y, pos.Z + half );
			corners[1] = new Vector3( pos.X + half, pos.Y, pos.Z + half );
			corners[2] = new Vector3( pos.X - half, pos.Y, pos.Z - half );
			corners[3] = new Vector3( pos.X - half, pos.Y, pos.Z - half );
			corners[4] = new Vector3( pos.X + half, pos.Y, pos.Z + half );
			corners[5] = new Vector3( pos.X + half, pos.Y, pos.Z - half );

			QuadVert vert = new QuadVert();
			for ( int i = 0; i < 6; i++ )
			{
				vert.pos = corners[i];
				vert.color = c;
				debugQuads_.Add( vert );
			}
		}

		protected override void LoadContent()
		{
			debugQuadVb_ = new DynamicVertexBuffer( GraphicsDevice, typeof( VertexPositionColor ), 65536 / 16, BufferUsage.WriteOnly );

			VertexElement[] elements = new VertexElement[2];
			elements[0].Offset = 0;
			elements[0].VertexElementFormat = VertexElementFormat.Vector3;
			elements[0].VertexElementUsage = VertexElementUsage.Position;
			// Colour starts at byte 12, right after the three 4-byte floats of the position, which
			// matches QuadVert's layout.
			elements[1].Offset = 12;
			elements[1].VertexElementFormat = VertexElementFormat.Color;
			elements[1].VertexElementUsage = VertexElementUsage.Color;
			debugQuadVdecl_ = new VertexDeclaration( elements );

			debugQuadFx_ = new BasicEffect( GraphicsDevice ); // no effect compiler here: stands in for Shaders/lines
			debugQuadWvp_ = debugQuadFx_.Parameters["g_mWorldViewProjection"];
		}

		protected override void UnloadContent()
		{
			// Each resource is disposed and nulled, so a later LoadContent builds fresh ones.
			debugQuadVdecl_.Dispose();
			debugQuadVdecl_ = null;
			debugQuadVb_.Dispose();
			debugQuadVb_ = null;
			debugQuadFx_.Dispose();
			debugQuadFx_ = null;
			debugQuads_.Clear();
		}

		public static void ClearDebugQuads()
		{
			debugQuads_.Clear();
		}

		public override void Draw( GameTime gameTime )
		{
		}
	}
}
