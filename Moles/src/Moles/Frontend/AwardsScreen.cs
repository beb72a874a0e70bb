/*
 * Shows every award as a grid of notifications and reveals them one after another once the screen
 * is entered. The constructor lays the grid out column by column, Enter tints each entry by its
 * locked state and restarts the reveal timer, and Update shows the next award as time passes
 * before it reads input from every player. Left and right move a selection index that wraps
 * around. The action and cancel buttons both return to the main menu. Draw paints the background,
 * a patch over part of it, a title and then every award.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Branorio.Particles;
using Branorio;

namespace Moles.Frontend
{
    class AwardsScreen: Menu
    {
        /// <summary>
        /// One slot per value of the award enum, so adding an award adds a grid cell.
        /// </summary>
        const int kNumSelections = (int)Awards.AwardName.kNumAwards;
        /// <summary>
        /// Awards stacked in each column before the layout moves to the next column.
        /// </summary>
        int kNumInColumn = 4;

        bool m_selectionMade;
        int m_selectionId;
        float m_timer;

        List <Notification> m_awards;

        Vector2 topLeftAward = new Vector2(82, 142);
        Vector2 awardSpacing = new Vector2(372, 107);

        /// <summary>
        /// A thin source strip of the background that Draw stretches across the destination
        /// rectangle below, painting over that area.
        /// </summary>
        Rectangle m_coverInstructionFromRect = new Rectangle(453,607,25,63);
        Rectangle m_coverInstructionToRect = new Rectangle(86,607,353,63);

        public AwardsScreen(FEMenuSystem m) : base(m)
        {
            // Fills the grid column-major: award 0 sits at (82,142), 1 at (82,249), 3 at (82,463),
            // and award 4 starts the next column at (454,142).
            Vector2 currentPos = topLeftAward;

            m_awards = new List<Notification>();
            for (int i = 0; i < kNumSelections; i++)
            {
                Notification n = new Notification();
                // Set on every award when it is built; each entry is later shown through Show and
                // hidden again by Exit.
                n.m_duration = -1;
                n.m_pos = currentPos;
                m_awards.Add(n);

                // After every fourth award, X moves one column right and Y returns to the top row.
                if ((i + 1) % kNumInColumn == 0)
                {
                    currentPos.X += awardSpacing.X;
                    currentPos.Y = topLeftAward.Y;
                }
                else
                {
                    currentPos.Y += awardSpacing.Y;
                }
                
            }
        }

        public override void LoadContent(ResourceManager rm)
        {
            m_bgTexture = rm.LoadTexture2D("FrontEnd/fe_statsScreen");
        }

        public override void Enter()
        {
            for (int i = 0; i < m_awards.Count; i++)
            {
                // Locked awards are drawn in dark grey and unlocked ones in white; the index
                // doubles as the award enum value.
                if (Awards.IsLocked((Awards.AwardName)i))
                    m_awards[i].m_colour = new Microsoft.Xna.Framework.Color(32, 32, 32, 255);
                else
                    m_awards[i].m_colour = Microsoft.Xna.Framework.Color.White;
            }

            // Restarting the timer replays the staggered reveal from the first award on each
            // visit.
            m_timer = 0.0f;
        }

        public override void Exit()
        {
            for (int i = 0; i < m_awards.Count; i++)
            {
                // Hides every award so none is left visible once the screen is left.
                m_awards[i].ForceInvisible();
            }
        }

        public override void Init()
        {
        }

        public override void Update(float dt)
        {
            m_timer += dt;

            // About 6.67 awards are revealed per second; at m_timer = 0.5, 0.5 * 6.66666 truncates
            // to 3, so award 3 is the one shown on that frame.
            int thisOne = (int)(m_timer * 6.66666f);
            if (thisOne >= 0 && thisOne < m_awards.Count)
            {
                // Show is only called for an award that is not yet drawn, so each award is shown
                // once per reveal.
                if (!m_awards[thisOne].m_drawMe)
                    m_awards[thisOne].Show(Awards.ms_awardTitle[thisOne, 0], Awards.ms_awardTitle[thisOne, 1], Awards.m_customTex[thisOne]);
            }
      
           
            for (int i = 0; i < m_awards.Count; i++)
            {
                m_awards[i].Update(dt);    
            }

            // Every player slot is polled, so any controller can move the selection or leave.
            for (int playerID = 0; playerID < MoleGame.kMaxPlayers; playerID++)
            {
                if (!m_selectionMade)
                {
                    if (Input.AnyInputPressed(playerID, Input.AnyDirection.kRight))
                    {
                        FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Navigate);
                        m_selectionId++;
                        // Moving right past the last award wraps round to the first.
                        if (m_selectionId >= kNumSelections)
                        {
                            m_selectionId = 0;
                        }
                    }
                    if (Input.AnyInputPressed(playerID, Input.AnyDirection.kLeft))
                    {
                        FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Navigate);
                        m_selectionId--;
                        // Moving left past the first award wraps round to the last.
                        if (m_selectionId < 0)
                        {
                            m_selectionId = kNumSelections - 1;
                        }
                    }
                    if (Input.AnyInputPressed(playerID, Input.AnyDirection.kUp))
                    {
                        
                    }
                    if (Input.AnyInputPressed(playerID, Input.AnyDirection.kDown))
                    {
                    }

                    // Confirm and cancel both go back to the main menu; they differ only in the
                    // sound played.
                    if (Input.Pressed(playerID, Input.ButtonId.kAction))
                    {
                        FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Confirm);
                        m_parent.SetMenu(FEMenuSystem.FEState.kMainMenu);
                    }
                    if (Input.Pressed(playerID, Input.ButtonId.kCancel))
                    {
                        FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Back);
                        m_parent.SetMenu(FEMenuSystem.FEState.kMainMenu);
                    }
                }
            }

        }

        public override void Draw( SpriteBatch activeSB)
        {
            activeSB.Draw(m_bgTexture, new Vector2(0, 0), Color.White);
            // Copies the 25x63 strip at (453,607) of the background into the 353x63 area at
            // (86,607), stretching it across that region.
            activeSB.Draw(m_bgTexture, m_coverInstructionToRect, m_coverInstructionFromRect, Color.White);

            // CenterMiddle centres the title on (640,90) in both directions.
            SimpleDraw.Text.Draw("Awards", new Vector2(640, 90), SimpleDraw.Text.Alignment.CenterMiddle, Color.White, MoleGame.Instance.m_fontGameSmall, activeSB);
    
            for (int i = 0; i < m_awards.Count; i++)
            {
                m_awards[i].Draw(activeSB);
            }

        }

    }


    
}
