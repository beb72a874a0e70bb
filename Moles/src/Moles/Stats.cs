/*
 * Holds cumulative play statistics (time, distance, turns, points, finishing places, causes of
 * death, pickups by type and character use) as public serializable fields, and renders them as a
 * three-column text panel. The arrays are sized from game and enum constants and indexed by enum
 * casts, so the order of those enums sets which slot means what. Nothing here changes the counts:
 * TotalPickupCount and Draw only read them.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Moles
{
    //the stats information

    [Serializable]
    public class Stats
    {
        /// <summary>
        /// Draw shows TimePlaying and TimeAlive in whole seconds by casting them to long, which
        /// truncates, so 59.9 appears as 59.
        /// </summary>
        public double TimePlaying;
        public double TimeAlive;
        /// <summary>
        /// Turns is a double and is printed with default formatting as "Corners Turned".
        /// </summary>
        public double Turns;
        public float TotalPickupCount
        {
            get
            {
                long sum = 0;

                // Sums every type, bombs included, though Draw does not list them.
                for (int i = 0; i < (int)Powerup.Type.kNumTypes; i++)
                    sum += PickupTypeCount[i];

                // The long sum is converted implicitly to float on return.
                return sum;
            }
        }

        /// <summary>
        /// Draw divides Distance by 320 and shows two decimals, so 800 appears as "2.50 Meters".
        /// </summary>
        public double Distance;
        public long TotalPoints;
        /// <summary>
        /// GamesWon and TimesKnockedOff1stPlace are not drawn; the "Won" line in Draw reads
        /// RankingPositionCount[0] instead.
        /// </summary>
        public long GamesWon;
        public long TimesKnockedOff1stPlace;


        //0 = 1st place
        //1 = 2nd place
        //2 = 3rd place
        //3 = 4th place
        public long[] RankingPositionCount = new long[MoleGame.kMaxPlayers];

        //0 = null
        //1 = walls
        //2-5 = player #'s
        //6 = big bomb
        //7 = small bomb
        //8 = laser
        //9 = water
        //10 = fall
        public long[] KilledByCount = new long[(int)Collider.CollisionType.kNumCollisionTypes];

        //0 = speedup
        //1 = speeddown
        //2 = convert
        //3 = invincible
        //4 = holymoley
        //5 = bombsaway
        //6 = random
        public long[] PickupTypeCount = new long[(int)Powerup.Type.kNumTypes];

        //as indexed by the player number, reveal which characters have been used the most
        public long[] CharacterUseCount = new long[MoleGame.kMaxCharacters];

        /// <summary>
        /// The body is empty because the field initializers already create every array,
        /// zero-filled.
        /// </summary>
        public Stats() : base()
        {

        }

        /// <summary>
        /// Lays out three columns of labelled values. Each DrawString passes RunningPos +=
        /// LineSpacing, so the position moves down one line before drawing and the first row sits
        /// one line below startPos. A bare RunningPos += LineSpacing leaves a blank row between
        /// groups.
        /// </summary>
        public void Draw(SpriteBatch activeSB, Vector2 startPos)
        {
            // Uses the game's shared font, so MoleGame.Instance must exist before Draw is called.
            SpriteFont font = MoleGame.Instance.m_fontFixed;

            Vector2 LineSpacing = new Vector2(0, font.LineSpacing);
            // The second column starts 460 pixels right of startPos; the third adds ThirdSection
            // to it, placing it 760 pixels right.
            Vector2 RightColumn = new Vector2(460, 0);
            Vector2 ThirdSection = new Vector2(300, 0);

            Vector2 RunningPos = startPos;

            activeSB.DrawString(font, "Time Playing:       " + (long)TimePlaying + " seconds", RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            activeSB.DrawString(font, "Time Alive:         " + (long)TimeAlive + " seconds", RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            RunningPos += LineSpacing;
            activeSB.DrawString(font, "Distance Traveled:  " + String.Format("{0:0.00}", Distance / 320) + " Meters", RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            activeSB.DrawString(font, "Corners Turned:     " + Turns, RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            RunningPos += LineSpacing;
            activeSB.DrawString(font, "Total Score:        " + TotalPoints + " points", RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            RunningPos += LineSpacing;
            activeSB.DrawString(font, "Won:       " + RankingPositionCount[0] + " games", RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            activeSB.DrawString(font, "2nd Place: " + RankingPositionCount[1] + " times", RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            activeSB.DrawString(font, "3rd Place: " + RankingPositionCount[2] + " times", RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            activeSB.DrawString(font, "4th Place: " + RankingPositionCount[3] + " times", RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);

            // Resetting RunningPos from startPos makes this column start level with the first
            // instead of below it.
            RunningPos = startPos + RightColumn;

            // A header row, then a blank row, then one row per cause of death.
            activeSB.DrawString(font, "Killed By", RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            RunningPos += LineSpacing;
            activeSB.DrawString(font, "Player 1:     " + KilledByCount[(int)Collider.CollisionType.kMole0], RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            activeSB.DrawString(font, "Player 2:     " + KilledByCount[(int)Collider.CollisionType.kMole1], RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            activeSB.DrawString(font, "Player 3:     " + KilledByCount[(int)Collider.CollisionType.kMole2], RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            activeSB.DrawString(font, "Player 4:     " + KilledByCount[(int)Collider.CollisionType.kMole3], RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            activeSB.DrawString(font, "Walls:        " + KilledByCount[(int)Collider.CollisionType.kWall], RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            activeSB.DrawString(font, "Big Bombs:    " + KilledByCount[(int)Collider.CollisionType.kBigExplosive], RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            activeSB.DrawString(font, "Small Bombs:  " + KilledByCount[(int)Collider.CollisionType.kSmallExplosive], RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            activeSB.DrawString(font, "Lasers:       " + KilledByCount[(int)Collider.CollisionType.kPredExplosive], RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            activeSB.DrawString(font, "Drowning:     " + KilledByCount[(int)Collider.CollisionType.kWater], RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            activeSB.DrawString(font, "Falling:      " + KilledByCount[(int)Collider.CollisionType.kHole], RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);

            // The pickup column starts at the same height as the other two.
            RunningPos = startPos + RightColumn + ThirdSection;

            activeSB.DrawString(font, "Collected", RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            RunningPos += LineSpacing;
            // Only seven pickup types are listed here, one row each, in the order of the existing
            // index comment.
            activeSB.DrawString(font, "Speed Up:       " + PickupTypeCount[(int)Powerup.Type.kSpeedUp], RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            activeSB.DrawString(font, "Speed Down:     " + PickupTypeCount[(int)Powerup.Type.kSpeedDown], RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            activeSB.DrawString(font, "Conversion:     " + PickupTypeCount[(int)Powerup.Type.kConversion], RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            activeSB.DrawString(font, "Invincibility:  " + PickupTypeCount[(int)Powerup.Type.kInvincible], RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            activeSB.DrawString(font, "Holy Moley:     " + PickupTypeCount[(int)Powerup.Type.kHolyMoly], RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            activeSB.DrawString(font, "Bomb's Away:    " + PickupTypeCount[(int)Powerup.Type.kBombsAway], RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
            activeSB.DrawString(font, "Random:         " + PickupTypeCount[(int)Powerup.Type.kQuestionMark], RunningPos += LineSpacing, Microsoft.Xna.Framework.Color.White);
        }
    }
}
