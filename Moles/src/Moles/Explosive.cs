/*
 * An Object that explodes when a collision query asks for interaction and the pixel test reports a
 * big or small explosive colour. It plays the matching effect at its position and deactivates
 * itself. The collision type is still returned, so the caller learns what it hit.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Moles
{
  class Explosive : Object
  {
    public Explosive()
    {
    }

    //
    // More accurate (texture based) collision detection
    //
    public override Collider.CollisionType CollideWith(Vector2 testPt, Vector2 testHalfSz, Collider.Interaction interaction)
    {
      Collider.CollisionType type = base.CollideWith(testPt, testHalfSz, interaction);

      if (interaction == Collider.Interaction.kInteract)
      {
        if(type == Collider.CollisionType.kBigExplosive)
        {
          Effects.Do(Effects.EffectType.kExplosionBig, m_pos, 1f);
          // Once inactive, Object.CollideWith returns kNotTested, so the explosion can trigger
          // only once.
          m_active = false;
        }

        if(type == Collider.CollisionType.kSmallExplosive)
        {
          Effects.Do(Effects.EffectType.kExplosionSmall, m_pos, 1f);
          m_active = false;
        }
      }

      return type;
    }

  }
}
