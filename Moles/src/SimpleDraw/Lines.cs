using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SimpleDraw
{
	/// <summary>
	/// Collects debug lines in a static list shared by every instance, two vertices a line; Draw
	/// renders them in screen units over the frame and empties the list.
	/// </summary>
	public class Lines : DrawableGameComponent
	{
		private BasicEffect debugLineFx_;

		private static List<VertexPositionColor> debugLines_ = new List<VertexPositionColor>();

		public Lines( Game game ) : base( game )
		{
		}

		public static void Draw( Vector3 from, Vector3 to, Color c )
		{
			debugLines_.Add( new VertexPositionColor( from, c ) );
			debugLines_.Add( new VertexPositionColor( to, c ) );
		}

		protected override void LoadContent()
		{
			debugLineFx_ = new BasicEffect( GraphicsDevice );
			debugLineFx_.VertexColorEnabled = true;
		}

		protected override void UnloadContent()
		{
			debugLineFx_.Dispose();
			debugLineFx_ = null;
			debugLines_.Clear();
		}

		public override void Draw( GameTime gameTime )
		{
			if ( debugLines_.Count == 0 )
			{
				return;
			}

			Viewport vp = GraphicsDevice.Viewport;
			debugLineFx_.Projection = Matrix.CreateOrthographicOffCenter( 0, vp.Width, vp.Height, 0, -1000, 1000 );
			debugLineFx_.CurrentTechnique.Passes[0].Apply();
			GraphicsDevice.DrawUserPrimitives( PrimitiveType.LineList, debugLines_.ToArray(), 0, debugLines_.Count / 2 );

			debugLines_.Clear();
		}
	}
}
