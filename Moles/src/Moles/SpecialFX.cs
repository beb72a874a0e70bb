/*
 * Holds an animated sprite with its position, a deadly flag and a tint that starts as white.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Moles
{
    class SpecialFX
    {
        public AnimatedSprite m_sprite;
        public Vector2 m_pos;
        public bool m_isDeadly;
        public Color m_colour = Color.White;
    }
}
