/*
 * Steers a Mole by picking a desired direction each frame, which other code reads through
 * GoDirection; while inactive it does nothing. Each Update picks a random direction if the mole
 * has zero velocity, then peeks 32 units for a collision. A blocking result, or a random
 * "mistake", rotates the direction one step either way. ChangeDirection retests the new direction
 * and rotates again if that is blocked too, limited by a per-frame attempt counter that Update
 * resets.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Moles
{
    public class CPUPlayer
    {
        private Mole m_myMole;

        public CPUPlayer(Mole myMole)
        {
            m_myMole = myMole;
            m_desiredDirection = Direction.kNone;
            // Until Activate sets a value, this gives mistake odds of 1 in 32767.
            m_mistakeProbability = short.MaxValue;
            m_active = false;
        }

        public void LoadContent() { }

        private static Random ms_rand = new Random();

        /// <summary>
        /// Ordered to match Direction: up, right, down, left, with negative Y pointing up.
        /// </summary>
        public static Vector2[] ms_directionVector = new Vector2[] {new Vector2(0f, -1f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(-1f, 0f)};

        public enum Direction
        {
            kNone = -1,
            kUp,
            kRight,
            kDown,
            kLeft,
            kNumDirections
        }

        private Direction m_desiredDirection;
        public Direction GoDirection
        {
            get { return m_desiredDirection; }
        }

        private int m_mistakeProbability;

        private bool m_active;
        public bool Active
        {
            get { return m_active; }
        }

        public void Activate(int mistakeProbablility)
        {
            m_active = true;
            m_mistakeProbability = mistakeProbablility;
        }

        public void Deactivate()
        {
            m_active = false;
            m_desiredDirection = Direction.kNone;
        }

        private int m_directionChangeAttemptsThisFrame;
        public void Update(float dt)
        {
            if (!m_active)
            {
                return;
            }

            // The counter is shared by both ChangeDirection calls below and their recursion, so
            // together they make at most two rotations per frame.
            m_directionChangeAttemptsThisFrame = 0;

            // Are we stuck? Default to random movement.
            if (m_myMole.m_vel == Vector2.Zero)
            {
                int rand = ms_rand.Next((int)Direction.kNumDirections);
                m_desiredDirection = (Direction)rand;
            }
            
            // Can we move?
            Collider.CollisionType collType = m_myMole.GetCollisionType(32f, Collider.Interaction.kPeek);
            // Water is not treated as blocking here, so a mole heading into water keeps going.
            if (collType != Collider.CollisionType.kNone
                && collType != Collider.CollisionType.kNotTested
                && collType != Collider.CollisionType.kWater)
            {
                ChangeDirection(ms_rand.Next(2) == 1);
            }

            // Randomly make a mistake (change direction)
            int randomMistake = ms_rand.Next(m_mistakeProbability);
            // Next(n) returns 0..n-1, so the chance is 1 in n when n ≥ 2. A value of 1 or 0 never
            // triggers, and a negative value throws.
            if (randomMistake == 1)
            {
                ChangeDirection(ms_rand.Next(2) == 1);
            }
        }

        private void ChangeDirection(bool goLeftInsteadOfRight)
        {
            m_directionChangeAttemptsThisFrame++;
            // The third call in a frame returns without rotating.
            if (m_directionChangeAttemptsThisFrame >= 3)
            {
                // We have tried too many times this frame - abort!
                return;
            }

            if (goLeftInsteadOfRight)
            {
                // Decrementing steps to the previous enum value (Right→Up), and incrementing steps
                // to the next (Up→Right).
                m_desiredDirection--;
            }
            else
            {
                m_desiredDirection++;
            }

            // Wrap around.
            if ((int)m_desiredDirection >= (int)Direction.kNumDirections)
            {
                m_desiredDirection = Direction.kUp;
            }
            // Decrementing from kUp, or from kNone, gives -1 or -2, which wraps to kLeft; this
            // keeps the index below within 0..3.
            if ((int)m_desiredDirection <= -1)
            {
                m_desiredDirection = Direction.kLeft;
            }

            // ...retest.
            Collider.CollisionType testResult = m_myMole.GetCollisionType(ms_directionVector[(int)m_desiredDirection] * 32f, Collider.Interaction.kPeek);
            // Unlike the forward peek in Update, this tests the new direction's vector, and water
            // ends the search as an accepted result.
            if (testResult != Collider.CollisionType.kNone && testResult != Collider.CollisionType.kNotTested)
            {
                // What we tried failed. Is it because we are swimming? That's OK if we were moving that way on purpose.
                if (testResult == Collider.CollisionType.kWater)
                {
                    return;
                }

                // Otherwise, try again!
                ChangeDirection(ms_rand.Next(2) == 1);
            }
        }

        public void Draw(SpriteBatch activeSB)
        {
        }
    }
}
