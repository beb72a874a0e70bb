/*
 * Shows a pause box over gameplay in which the pad of every playing mole moves its own cursor over
 * Resume, Restart and Quit. Show opens the box and resets all cursors. Update reads pads only
 * while the base box is active and closes it once any pad confirms an option or presses Start or
 * Cancel. Draw places the option text and each player's cursor sprite. Restart and Quit are
 * carried out through DiggingGame and MoleGame before the box closes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Branorio;
using Moles;
using Moles.Frontend;

namespace Moles.Frontend
{
    public class PauseMenu : MessageBox
    {
        /// <summary>
        /// The order must match m_options and the m_molePos and m_textPos indexes; kNumOptions is
        /// the count.
        /// </summary>
        enum Options
        {
            kResume,
            kRestart,
            kQuit,

            kNumOptions,
        };

        Mole m_pausedByPlayer;

        string[] m_options = { "Resume", "Restart", "Quit" };

        /// <summary>
        /// Each text line sits 112 pixels right of and 24 below its cursor position, and options
        /// are 64 pixels apart.
        /// </summary>
        Vector2[] m_textPos = new Vector2[(int)Options.kNumOptions];
        Vector2[] m_molePos = new Vector2[(int)Options.kNumOptions];
        /// <summary>
        /// Multiplied by the player index in Draw so that cursors on the same option sit side by
        /// side.
        /// </summary>
        Vector2 m_molePosOffset = new Vector2(16.0f, 0.0f);

        /// <summary>
        /// One cursor per pad, so players can point at different options.
        /// </summary>
        Options[] m_selectedOption = new Options[MoleGame.kMaxPlayers];

        public PauseMenu()
        {
            m_molePos[0] = new Vector2(32.0f, 112.0f);
            m_molePos[1] = new Vector2(32.0f, 176.0f);
            m_molePos[2] = new Vector2(32.0f, 240.0f);

            m_textPos[0] = new Vector2(144.0f, 136.0f);
            m_textPos[1] = new Vector2(144.0f, 200.0f);
            m_textPos[2] = new Vector2(144.0f, 264.0f);
        }

        public void Show(Mole pausedByPlayer)
        {
            // Ignored while the box is already active or while AlphaByte is nonzero, so a second
            // pause request cannot reopen it before its alpha has returned to zero.
            if (m_isActive || AlphaByte != 0x00) return;
            base.Show("Pause", "");
            m_pausedByPlayer = pausedByPlayer;

            for (int i = 0; i < MoleGame.kMaxPlayers; ++i)
            {
                m_selectedOption[i] = Options.kResume;

            }

        }

        public override void Update(float dt)
        {
            base.Update(dt);
            if (!m_isActive)
                return;

            bool resume = false;

            for (int i = 0; i < MoleGame.kMaxPlayers; ++i)
            {
                // Only pads whose mole is not in kNotPlaying can drive the menu.
                if (DiggingGame.Instance.m_moles[i].m_state != Mole.State.kNotPlaying)
                {
                    if (Input.AnyInputPressed(i, Input.AnyDirection.kDown))
                    {
                        FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Navigate);
                        // Uses enum arithmetic: Quit + 1 equals kNumOptions and wraps to Resume,
                        // and below, Resume - 1 wraps to Quit.
                        m_selectedOption[i] = m_selectedOption[i] + 1;
                        if (m_selectedOption[i] >= Options.kNumOptions)
                        {
                            m_selectedOption[i] = Options.kResume;
                        }
                    }

                    if (Input.AnyInputPressed(i, Input.AnyDirection.kUp))
                    {
                        FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Navigate);
                        m_selectedOption[i] = m_selectedOption[i] - 1;
                        if (m_selectedOption[i] < Options.kResume)
                        {
                            m_selectedOption[i] = Options.kQuit;
                        }
                    }

                    if (Input.Pressed(i, Input.ButtonId.kAction))
                    {
                        FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Confirm);

                        switch (m_selectedOption[i])
                        {
                            case Options.kRestart:
                                DiggingGame.Instance.RestartRound();
                                break;
                            case Options.kQuit:
                                MoleGame.Instance.SetState(MoleGame.GameState.kFrontend);
                                break;
                            case Options.kResume:
                            default:
                                break;
                        }

                        // Every option, Resume included, closes the menu; if several pads confirm
                        // in one frame, each pad's option runs in pad order.
                        resume = true;
                    }

                    if (Input.Pressed(i, Input.ButtonId.kStart) || Input.Pressed(i, Input.ButtonId.kCancel))
                    {
                        FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Back);
                        resume = true;
                    }
                }
            }

            // The flags are cleared only after the loop, so every pad is still read this frame.
            if (resume)
            {
                m_drawMe = false;
                m_isActive = false;
            }
        }

        public override void Draw(SpriteBatch activeSB)
        {
            base.Draw(activeSB);

            for (int i = 0; i < (int)Options.kNumOptions; ++i)
            {

                activeSB.DrawString(MoleGame.Instance.m_fontGameSmall, m_options[i], m_pos + m_textPos[i], m_colour);

            }


            for (int i = 0; i < MoleGame.kMaxPlayers; ++i)
            {
                if (DiggingGame.Instance.m_moles[i].m_state != Mole.State.kNotPlaying)
                {
                    // Frame 5 of the mole's sprite marks its cursor; player 2 on Restart draws at
                    // m_pos + (32, 176) + (32, 0) = m_pos + (64, 176).
                    DiggingGame.Instance.m_moles[i].Sprite.DrawFrame(5, activeSB, m_pos + m_molePos[(int)m_selectedOption[i]] + m_molePosOffset * (float)i, m_colour);
                }
            }
        }
    }
}
