/*
 * Draws the mid-round overall-ranking podiums: one column per playing mole, with its podium height
 * growing toward a target set by its overall rank. LoadContent must run first, because it loads a
 * three-part podium texture set for each world and also sets the column spacing. Show then sets
 * the layout origin and the target heights, starts a floating score text for each mole that scored
 * last round, and makes the element visible. Update eases each height toward its target, and Draw
 * stacks the bottom, a cropped middle and the top of each podium, with a mole face and hat on top.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Moles.Frontend;

namespace Moles
{
    public class MidRoundStats : UIElement
    {
        /// <summary>
        /// Index into the second dimension of m_podiumTex; NumSections sizes that dimension.
        /// </summary>
        enum Section
        {
            Top,
            Mid,
            Bot,
            NumSections,
        }
        Vector2[] m_molePositions;
        Texture2D[,] m_podiumTex;
        Texture2D[] m_moleTex;
        Texture2D m_hatTex;
        /// <summary>
        /// Bottom-left origin of the first podium column, set by Show.
        /// </summary>
        Vector2 m_bl;
        Vector2 m_spacing;
        float[] m_height;
        float[] m_targetHeight;
        /// <summary>
        /// Height in pixels of the middle section for the top-ranked mole.
        /// </summary>
        float m_maxHeight = 200;

        /// <summary>
        /// Zero-based world index that chooses which podium texture set is drawn.
        /// </summary>
        int m_world;

        public MidRoundStats() : base()
        {
            Vector2 offset = new Vector2(0, 72);
            Vector2 firstPos = new Vector2(640, 180);

            m_molePositions = new Vector2[MoleGame.kMaxPlayers];
            m_height = new float[MoleGame.kMaxPlayers];
            m_targetHeight = new float[MoleGame.kMaxPlayers];
            for (int i = 0; i < MoleGame.kMaxPlayers; i++)
            {
                m_molePositions[i] = firstPos + offset * i;
                m_height[i] = 0;
                m_targetHeight[i] = 0;
            }

            // Fade time, in seconds, for the inherited UIElement alpha that Draw checks.
            m_fadeDuration = 0.5f;
        }

        public void LoadContent(ResourceManager rm)
        {
            m_podiumTex = new Texture2D[MoleGame.kNumWorlds, (int)Section.NumSections];
            for (int i = 0; i < MoleGame.kNumWorlds; i++)
            {
                // World folders are numbered from 1, so index i loads "World " + (i + 1).
                m_podiumTex[i, (int)Section.Top] = rm.LoadTexture2D("Levels/Multiplayer/World " + (i + 1) + "/common/podiumTop");
                m_podiumTex[i, (int)Section.Mid] = rm.LoadTexture2D("Levels/Multiplayer/World " + (i + 1) + "/common/podiumMid");
                m_podiumTex[i, (int)Section.Bot] = rm.LoadTexture2D("Levels/Multiplayer/World " + (i + 1) + "/common/podiumBot");
            }

            // Index 0 is the happy sheet and index 1 the sad sheet; Draw chooses between them by
            // rank.
            m_moleTex = new Texture2D[2];
            m_moleTex[0] = rm.LoadTexture2D("Textures/podiumMolesHappy");
            m_moleTex[1] = rm.LoadTexture2D("Textures/podiumMolesSad");

            m_hatTex = rm.LoadTexture2D("Textures/podiumHats");

            // Each column is as wide as world 0's podium bottom, so all worlds are assumed to
            // share that width.
            m_spacing = new Vector2(m_podiumTex[0, (int)Section.Bot].Width, m_podiumTex[0, (int)Section.Bot].Height);
        }

        public void Show()
        {

            // Centres the row of columns horizontally and drops the base by half of 200 + 128 +
            // 48. With 128-wide columns and 4 players, X = 640 - 256 = 384 and Y = 360 + 188 =
            // 548.
            m_bl = MoleGame.kScreen / 2f - new Vector2(m_spacing.X * DiggingGame.Instance.NumPlayers / 2f, -(m_maxHeight + 128 + 48) / 2);


            int columnToPutThisbodyOn = 0;
            for (int i = 0; i < MoleGame.kMaxPlayers; i++)
            {
                if (DiggingGame.Instance.m_moles[i].m_state != Mole.State.kNotPlaying)
                {
                    // The target height is 200 / 4 * (3 - rank): rank 0 gives 150, rank 3 gives 0.
                    m_targetHeight[i] = m_maxHeight / MoleGame.kMaxPlayers * (MoleGame.kMaxPlayers - 1 - DiggingGame.Instance.m_moles[i].m_overallGameRank);
                    Mole aMole = DiggingGame.Instance.m_moles[i];
                    if ( aMole.m_scoreForLastRound != 0 )
                    {
                        // Columns are counted only for playing moles, so absent players leave no
                        // gaps. The text starts just above the column's podium bottom.
                        Vector2 textPos = m_bl + new Vector2(m_spacing.X * columnToPutThisbodyOn + 48 - 2, -m_podiumTex[m_world, (int)Section.Bot].Height);
                        string text = (aMole.m_scoreForLastRound > 0 ? "+" : "") + "" + aMole.m_scoreForLastRound;
                        // The float distance scales with the score: +2 rises 64 pixels and -1
                        // sinks 32 pixels.
                        Vector2 finalPos = textPos - new Vector2(0, 32) * aMole.m_scoreForLastRound;
                        MoleGame.Instance.m_texticles.Start(text, textPos, Color.White, 1f, 2f, Vector2.One, Vector2.One, finalPos, 0);
                    }
                    columnToPutThisbodyOn++;
                }
                
            }
            // Turns the level's world number into a zero-based index into m_podiumTex.
            m_world = DiggingGame.Instance.m_level.GetWorld() - 1;
            
            m_drawMe = true;
            
        }

        public void Hide()
        {
            m_drawMe = false;
        }

        public override void Update(float dt)
        {
            for (int i = 0; i < MoleGame.kMaxPlayers; i++)
            {
                // Each call closes 5% of the remaining gap, so a podium climbing from 0 to 150
                // reaches 7.5 and then 14.625.
                m_height[i] = MathHelper.Lerp(m_height[i], m_targetHeight[i], 0.05f);
            }

            base.Update(dt);
        }

        public void Draw(SpriteBatch activeSB)
        {
            // Nothing is drawn once the inherited fade has taken alpha to zero or below.
            if (m_alpha <= 0)
                return;

            SimpleDraw.Text.Draw("Overall Ranking", new Vector2(MoleGame.kScreen.X / 2, 128), SimpleDraw.Text.Alignment.CenterMiddle, m_colour, MoleGame.Instance.m_fontGameSmall, activeSB);

            Vector2 hatOffset = new Vector2(32, -24);
            int columnToDrawOn = 0;
            for (int i = 0; i < MoleGame.kMaxPlayers; i++)
            {
                Mole aMole = DiggingGame.Instance.m_moles[i];
                if (aMole.m_state != Mole.State.kNotPlaying)
                {
                    Vector2 blPos = m_bl + new Vector2(m_spacing.X * columnToDrawOn, -m_podiumTex[m_world, (int)Section.Bot].Height);
                    columnToDrawOn++;
                    activeSB.Draw(m_podiumTex[m_world, (int)Section.Bot], blPos, m_colour);
                    // The middle section is raised by its height less one pixel, so it overlaps
                    // the bottom by a pixel.
                    blPos.Y -= (m_height[i] - 1);
                    // Source and destination have the same height, so the middle texture is
                    // cropped from its top rather than stretched.
                    Rectangle rect = new Rectangle(0, 0, m_podiumTex[m_world, (int)Section.Mid].Width, (int)m_height[i]);
                    Rectangle destRect = new Rectangle((int)blPos.X, (int)blPos.Y, m_podiumTex[m_world, (int)Section.Mid].Width, (int)m_height[i]);
                    
                    activeSB.Draw(m_podiumTex[m_world, (int)Section.Mid], destRect, rect, m_colour);
                    
                    blPos.Y -= m_podiumTex[m_world, (int)Section.Top].Height;
                    activeSB.Draw(m_podiumTex[m_world, (int)Section.Top], blPos, m_colour);

                    // The 128-pixel mole image sits right on top of the podium cap, shifted 10
                    // pixels left.
                    blPos.Y -= 128;

                    blPos.X -= 10f;

                    destRect.X = (int)blPos.X;
                    destRect.Y = (int)blPos.Y;
                    destRect.Width = 128;
                    destRect.Height = 128;

                    // The mole sheet is a grid of 128-pixel cells: the column is the player slot
                    // and the row is the character.
                    rect = new Rectangle(128 * i, 128 * aMole.CharacterID, 128, 128);

                    // Only the overall leader uses the happy sheet; every other rank uses the sad
                    // one.
                    int happyMelancholy = aMole.m_overallGameRank == 0 ? 0 : 1;

                    activeSB.Draw(m_moleTex[happyMelancholy], destRect, rect, m_colour);

                    // The hat is placed 32 right and 24 up from the mole's top-left, read from a
                    // 64-pixel grid laid out the same way.
                    blPos += hatOffset;

                    destRect.X = (int)blPos.X;
                    destRect.Y = (int)blPos.Y;
                    destRect.Width = 64;
                    destRect.Height = 64;

                    rect = new Rectangle(64 * i, 64 * aMole.CharacterID, 64, 64);
                    activeSB.Draw(m_hatTex, destRect, rect, m_colour);
                }
            }
        }
    }
}
