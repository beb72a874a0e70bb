/*
 * Describes a level object by type, position and four texture names defaulting to "null".
 */
using Microsoft.Xna.Framework;

namespace DataTypes
{
    public class Object
    {
        public enum ObjectType
        {
            Explosive,
            PredatorLaser,
            /// <summary>
            /// Last entry, so its value (2) equals the count of types above.
            /// </summary>
            kNumTypes
        }
        public ObjectType Type;
        public Vector2 Position;
        public string Texture = "null";
        public string ForegroundTexture = "null";
        public string BackgroundTexture = "null";
        public string CollisionTexture = "null";
    }
}
