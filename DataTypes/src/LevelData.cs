/*
 * Holds a level's start positions and the objects placed in it.
 */
using Microsoft.Xna.Framework;

namespace DataTypes
{
    public class LevelData
    {
        public Vector2[] StartPositions;
        public Object[] Objects;
    }
}
