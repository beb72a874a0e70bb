/*
 * Moves an object that bounces by reversing its horizontal or vertical velocity when the collision
 * map reports a wall or hole just ahead on that axis. It also flickers its alpha every frame
 * before calling the Object base Update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Branorio;
using Branorio.Particles;

namespace Moles
{
    class PredatorLaser : Object
    {
        double sinVal;

        public PredatorLaser()
        {
            m_vel.X = 100;
            m_vel.Y = 100;
        }

        public override void Update(float dt)
        {
            // Zero velocity skips the probes, which also avoids normalising a zero vector.
            if (m_vel.LengthSquared() > 0.0f)
            {
                Vector2 vNorm = Vector2.Normalize(m_vel);
                // Probes sit at the normalised direction times half the texture size; at the
                // starting velocity of (100, 100), each offset is about 0.707 of the half width or
                // half height.
                Vector2 offX = new Vector2(vNorm.X * m_texHalfSize.X, 0);
                Vector2 offY = new Vector2(0, vNorm.Y * m_texHalfSize.Y);

                Collider.CollisionType ct = DiggingGame.Instance.m_collision.GetCollisionTypeAt(m_pos + offX);
                if (ct == Collider.CollisionType.kWall || ct == Collider.CollisionType.kHole)
                {
                    m_vel.X *= -1;

                    // After the flip, one step along the new velocity moves the object away from
                    // the surface.
                    m_pos += m_vel * dt;
                }

                ct = DiggingGame.Instance.m_collision.GetCollisionTypeAt(m_pos + offY);
                if (ct == Collider.CollisionType.kWall || ct == Collider.CollisionType.kHole)
                {
                    m_vel.Y *= -1;
                    m_pos += m_vel * dt;
                }

            }
            
            sinVal += dt;
            double slowWave = Math.Sin(sinVal) * 0.5 + 0.5;
            double fastWave = Math.Sin(sinVal * 7.0) * 0.5 + 0.5;
            // The product of two waves in 0..1, times 96, gives 0..96; adding 132 and a random
            // 0..27 keeps alpha between 132 and 255.
            byte colVal = (byte)(slowWave * fastWave * 96.0);

            m_colour.A = (byte)(colVal + 132 + ms_rand.Next(28));

            base.Update(dt);
        }

        static Random ms_rand = new Random();

        public override Collider.CollisionType CollideWith(Vector2 testPt, Vector2 testHalfSz, Collider.Interaction interaction)
        {
            return base.CollideWith(testPt, testHalfSz, interaction);
        }


    }
}
