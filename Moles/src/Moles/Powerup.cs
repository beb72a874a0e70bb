/*
 * A pickup that drops onto a random free spot, bounces to rest, can be collected by a mole, and
 * then stays active for a per-type duration. Positions are 3D: X is screen x, Z is the ground row
 * on screen and Y is height above the ground. Draw turns Y into an upward screen offset. The state
 * moves from kDead to kIdle on Drop, from kIdle to kActive on collection, and back to kDead when
 * the timer runs out or Kill is called.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Moles
{
    public class Powerup
    {
        /// <summary>
        /// Values 0 to 7 index ms_iconTexture, ms_soundEffect and ms_activeDuration, so all three
        /// follow this order; kRandom is a request that Drop resolves before any lookup.
        /// </summary>
        public enum Type
        {
            kRandom = -1,
            kSpeedUp = 0,
            kSpeedDown,
            kConversion,
            kInvincible,
            kHolyMoly,
            kBombsAway,
            kQuestionMark,
            kBomb,
            kNumTypes
        }

        public enum State
        {
            kDead,
            kIdle,
            kActive
        }

        public static string[] ms_soundEffect = {
                                                   "powerup_speedUp",
                                                   "powerup_speedDown",
                                                   "powerup_conversion",
                                                   "powerup_invincible",
                                                   "powerup_holyMoly", 
                                                   "powerup_bombsAway",
                                                   "powerup_random",
                                                   "powerup_bomb"
                                               };
        private static float ms_gravity = 980.0f;
        /// <summary>
        /// The fraction of vertical speed kept, reversed, at each bounce; landing at -300 per
        /// second leaves about +100.
        /// </summary>
        private static float ms_bounceAmt = 0.333f;
        private static Texture2D[] ms_iconTexture;
        private static Texture2D ms_shadow;
        private Vector2 m_halfSize;
        private Vector2 m_shadowOffset;
        public State m_state;
        private float m_timer;
        private Type m_type;
        private static Random ms_rand = new Random();
        /// <summary>
        /// Seconds each type stays active, in enum order; kQuestionMark and kBomb have 0, so they
        /// die on the first Update after collection.
        /// </summary>
        private static float[] ms_activeDuration = { 2.0f, 2.0f, 2.0f, 4.0f, 2.0f, 4.0f, 0.0f, 0.0f };
        private Texture2D m_texture;
        private Vector3 m_vel;
        private Vector3 m_pos;

        /// <summary>
        /// Reads 0 right after Drop, because m_timer starts at the full duration, then rises toward
        /// Duration as the active countdown runs.
        /// </summary>
        public float Timer { get { return ms_activeDuration[(int)m_type] - m_timer; } }
        public float Duration { get { return ms_activeDuration[(int)m_type]; } }
        /// <summary>
        /// The fraction of active time left, falling from 1 to 0; zero-duration types report 1
        /// instead of dividing by zero.
        /// </summary>
        public float Progress
        {
            get
            {
                if (ms_activeDuration[(int)m_type] == 0)
                {
                    return 1.0f;
                }
                else
                {
                    return (m_timer / ms_activeDuration[(int)m_type]);
                }
            }
        }
        public Type TheType
        {
            get { return m_type; }
        }

        public Powerup()
        {
            m_texture = null;
            m_pos = new Vector3(640.0f, 720.0f, 360.0f);
            m_vel = new Vector3(0.0f, 0.0f, 0.0f);
            m_state = State.kDead;
            m_timer = 0.0f;
            m_type = Type.kSpeedUp;
        }

        public static void LoadSharedContent()
        {
            ms_iconTexture = new Texture2D[(int)Type.kNumTypes];
            ms_iconTexture[(int)Type.kSpeedUp] = MoleGame.Instance.Resources.LoadTexture2D("Powerups/speedUp");
            ms_iconTexture[(int)Type.kSpeedDown] = MoleGame.Instance.Resources.LoadTexture2D("Powerups/speedDown");
            ms_iconTexture[(int)Type.kBomb] = MoleGame.Instance.Resources.LoadTexture2D("Powerups/bomb");
            ms_iconTexture[(int)Type.kHolyMoly] = MoleGame.Instance.Resources.LoadTexture2D("Powerups/holyMoly");
            ms_iconTexture[(int)Type.kConversion] = MoleGame.Instance.Resources.LoadTexture2D("Powerups/convert");
            ms_iconTexture[(int)Type.kInvincible] = MoleGame.Instance.Resources.LoadTexture2D("Powerups/invincible");
            ms_iconTexture[(int)Type.kBombsAway] = MoleGame.Instance.Resources.LoadTexture2D("Powerups/bombsaway");
            ms_iconTexture[(int)Type.kQuestionMark] = MoleGame.Instance.Resources.LoadTexture2D("Powerups/random");
            ms_shadow = MoleGame.Instance.Resources.LoadTexture2D("Textures/pickupShadow");
        }

        public void LoadContent()
        {

        }

        public void Drop(Type t)
        {
            Drop(t, true);
        }

        public void Drop(Type t, bool bombsOK)
        {
            if (t == Type.kRandom)
            {
                if (bombsOK)
                {
                    // Next(8) gives 0 to 7, which can be any type; Next(7) stops at 6 and so
                    // leaves out kBomb, the last type.
                    t = (Type)ms_rand.Next((int)Type.kNumTypes);	
                }
                else
                {
                    t = (Type)ms_rand.Next((int)Type.kNumTypes - 1);	
                }
            }
            bool bGoodToSpawn = false;
            // Retries random screen points until one reads kNone, which needs a built collision
            // map with some free space: before Collider.Clear every query returns kNotTested, and
            // no point is accepted.
            while (bGoodToSpawn == false)
            {
                Vector2 spawnPos = new Vector2((float)(ms_rand.NextDouble() * MoleGame.kScreen.X), (float)(ms_rand.NextDouble() * MoleGame.kScreen.Y));
                Collider.CollisionType colType = DiggingGame.Instance.m_collision.GetCollisionTypeAt(spawnPos);
                if (colType == Collider.CollisionType.kNone)
                {
                    m_pos.X = spawnPos.X;
                    m_pos.Y = 720.0f;
                    m_pos.Z = spawnPos.Y;
                    bGoodToSpawn = true;
                }
            }
           
            m_type = t;
            m_texture = ms_iconTexture[(int)t];
            m_vel = new Vector3(0.0f, 0.0f, 0.0f);
            m_state = State.kIdle;
            m_timer = ms_activeDuration[(int)t];

            // Calc the half size from the texture
            m_halfSize = new Vector2(ms_iconTexture[(int)m_type].Width / 2, ms_iconTexture[(int)m_type].Height / 2);

                    // Half size uses integer division, so a 33-pixel-wide icon gives 16. Icons
                    // wider than 32 pixels shift the shadow right by the extra half-width; a
                    // 48-wide icon, for example, gets an offset of 8.
                    if (m_halfSize.X > 16.0f)
                    {
                        m_shadowOffset = new Vector2(m_halfSize.X-16.0f, 0.0f);
                    }
                    else
                    {
                        m_shadowOffset = Vector2.Zero;
                    }
        }

        public void Kill()
        {
            m_state = State.kDead;
        }

        public void Update( float dt )
        {
            switch (m_state)
            {
                case State.kIdle:
                    // Gravity of 980 units per second squared lowers Y; a drop that passes below 0
                    // is clamped to the ground and bounced.
                    m_vel.Y -= (ms_gravity * dt);

                    m_pos += (m_vel*dt);
                    if (m_pos.Y < 0.0f)
                    {
                        m_pos.Y = 0.0f;
                        m_vel.Y *= -ms_bounceAmt;
                    }
                    break;

                case State.kActive:
                    if (m_timer > 0.0f)
                    {
                        m_timer -= dt;
                    }

                    if (m_timer <= 0.0f)
                    {
                        m_state = State.kDead;
                    }
                    break;
            }
        }

        public void Draw(SpriteBatch activeSB)
        {
            if (m_state == State.kIdle)
            {
                // The shadow stays on the ground row, half a height below centre, while the icon
                // is drawn Y pixels higher, so the icon appears to fall onto its shadow.
                Vector2 pos = new Vector2(m_pos.X, m_pos.Z + m_halfSize.Y);
                activeSB.Draw(ms_shadow, pos - m_halfSize + m_shadowOffset, Color.White);
                pos = new Vector2(m_pos.X, -m_pos.Y + m_pos.Z);
                activeSB.Draw(m_texture, pos - m_halfSize, Color.White);
            }
        }

        /// <summary>
        /// Activates without the state, height or distance checks, so it also acts on a dead or
        /// already active pickup.
        /// </summary>
        public void ForceCollect(Mole mole)
        {
            m_state = State.kActive;
            mole.Collect(this);
        }

        public void TryToCollect(Mole mole)
        {
            if (m_state != State.kIdle)
            {
                return;
            }

            // Higher than half height? Then we can't reach it.
            if (m_pos.Y > m_halfSize.Y)
            {
                return;
            }

            Vector2 pos2d = new Vector2(m_pos.X, m_pos.Z);
            Vector2 diff = pos2d - mole.m_pos;

            // Reach is the icon's full width, or half of it for bombs. With a half-width of 24, a
            // mole within 48 collects a pickup, and within 24 for a bomb. The comparison is done
            // squared, so no square root is needed.
            float difThresh = m_halfSize.X*2;
            if (m_type == Type.kBomb)
            {
                difThresh = m_halfSize.X;
            }

            if (diff.LengthSquared() < difThresh*difThresh)
            {
                m_state = State.kActive;
                mole.Collect(this);
            }
        }
    }
}
