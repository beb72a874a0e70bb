/*
 * Runs a character-select screen for MoleGame.kMaxPlayers pads. Update moves each slot through
 * idle, selecting and confirmed states from that pad's input, AddCPUPlayer fills or clears CPU
 * slots, and Draw renders windows, flashers and prompts from the same per-slot arrays. Enter
 * resets the slot states before use, and Exit copies each slot's playing mode and chosen character
 * into DiggingGame's moles. Leaving is driven by m_exitToNext and m_exitTimer: they are set when a
 * human confirms while nobody is selecting, and later Update calls count down before switching to
 * game-mode select.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Branorio;

namespace Moles.Frontend
{
    class CharacterSelect : Menu
    {
        /// <summary>
        /// Per-slot state; Update runs only the branch for a slot's current state each frame, so
        /// one press moves a slot at most one step.
        /// </summary>
        enum PlayerState
        {
            kIdle,
            kSelecting,
            kConfirmed,

            kMaxPlayerstates
        }

        GraphicsDevice m_graphicsDevice;

        // graphics resources
        Texture2D[,,] m_CharTex;
        Texture2D[] m_cpuTex;
        Texture2D[] m_newCpuTex;
        Texture2D[] m_pressStartTex;

        Texture2D m_overlayTex;

        // position of our four selection windows
        Vector2[] m_pos;


        /// <summary>
        /// Recomputed on every Update as kMaxPlayers minus the slots that are selecting or
        /// confirmed, and read by Draw to decide whether the add-CPU prompt appears.
        /// </summary>
        int m_numEmptySlots;

        PlayerWindow[] m_windows;
        /// <summary>
        /// Static and indexed by character ID. Both constructor literals hold five entries with the
        /// first two true, so the random pick in AddCPUPlayer can always finish, and Enter's loop
        /// limits kMaxCharacters to at most five.
        /// </summary>
        public static bool[] ms_characterAvailable;

        PlayerState[] m_playerState;
        /// <summary>
        /// Enter does not clear this, so a slot that enters selection again starts on the character
        /// it last had.
        /// </summary>
        int[] m_selectedCharacter;
        /// <summary>
        /// True for slots filled by AddCPUPlayer; cleared when the slot is cancelled, taken over by
        /// its pad or removed.
        /// </summary>
        bool[] m_isCPU;

        Flasher[] m_flashers;

        /// <summary>
        /// Set once a human confirms while nobody is selecting; Update then waits for m_exitTimer
        /// to drop below zero.
        /// </summary>
        bool m_exitToNext;
        float m_exitTimer;

        /// <summary>
        /// Phase for the pulsing alpha of the press-start prompt, advanced in Update.
        /// </summary>
        double m_startAlphaTick;
        byte m_startAlpha;

        public CharacterSelect(FEMenuSystem m) : base(m)
        {
            m_CharTex = new Texture2D[MoleGame.kMaxPlayers, MoleGame.kMaxCharacters, 2];
            m_pos = new Vector2[MoleGame.kMaxPlayers];
            m_playerState = new PlayerState[MoleGame.kMaxPlayers];
            m_selectedCharacter = new int[MoleGame.kMaxPlayers];
            m_isCPU = new bool[MoleGame.kMaxPlayers];
            m_cpuTex = new Texture2D[MoleGame.kMaxPlayers];
            m_newCpuTex = new Texture2D[MoleGame.kMaxPlayers];
            m_pressStartTex = new Texture2D[MoleGame.kMaxPlayers];

            PlayerWindow.InitStatics();
            m_windows = new PlayerWindow[MoleGame.kMaxPlayers];

            for (int i = 0; i < MoleGame.kMaxPlayers; ++i)
            {
                // Each slot occupies a 320-pixel column: slot 2 sits at x = 640, its window at 51
                // + 640 = 691 and its flasher at 695.
                m_pos[i] = new Vector2(i * 320, 0);
                m_playerState[i] = PlayerState.kIdle;
                m_selectedCharacter[i] = 0;
                m_isCPU[i] = false;
                m_windows[i] = new PlayerWindow(i, 51 + 320 * i, 150);
            }

            // The four flashers are listed by hand at x = 55 + 320·i, so this constructor requires
            // kMaxPlayers to be exactly four; any other count leaves a null flasher or indexes
            // past the array.
            m_flashers = new Flasher[MoleGame.kMaxPlayers];
            m_flashers[0] = new Flasher(55, 157, 208, 409);
            m_flashers[1] = new Flasher(375, 157, 208, 409);
            m_flashers[2] = new Flasher(695, 157, 208, 409);
            m_flashers[3] = new Flasher(1015, 157, 208, 409);


            // In trial mode only the first two characters can be confirmed; picking any other
            // plays the error sound.
            if (Guide.IsTrialMode)
            {
                ms_characterAvailable = new bool[] { true, true, false, false, false };
            }
            else
            {
                ms_characterAvailable = new bool[] { true, true, true, true, true };
            }
        }

        public override void LoadContent(ResourceManager rm)
        {
            m_bgTexture = rm.LoadTexture2D("FrontEnd/fe_characterBg");
            m_overlayTex = rm.LoadTexture2D("Frontend/fe_characterOverlay");

            // Shared window content is loaded once here, after the constructor has called
            // PlayerWindow.InitStatics.
            PlayerWindow.LoadSharedContent(rm);

            for (int i = 0; i < MoleGame.kMaxPlayers; ++i )
            {
                // Per-slot textures take the slot index as a suffix, so slot 3 loads
                // FrontEnd/CPU_3, FrontEnd/newCPU_3 and FrontEnd/pressA_3.
                m_cpuTex[i] = rm.LoadTexture2D("FrontEnd/CPU_" + i);
                m_newCpuTex[i] = rm.LoadTexture2D("FrontEnd/newCPU_" + i);
                m_pressStartTex[i] = rm.LoadTexture2D("FrontEnd/pressA_" + i);
            }
        }
        public override void Init()
        {
            // The graphics device is captured in Init rather than in the constructor.
            m_graphicsDevice = MoleGame.Instance.GraphicsDevice;
        }

        public override void Enter()
        {
            // Outside trial mode every character is enabled again on each entry; in trial mode the
            // array is left as the constructor set it.
            if (!Guide.IsTrialMode)
            {
                for (int i = 0; i < MoleGame.kMaxCharacters; ++i)
                {
                    ms_characterAvailable[i] = true;
                }
            }

            for (int i = 0; i < MoleGame.kMaxPlayers; ++i)
            {
                m_playerState[i] = PlayerState.kIdle;
                m_isCPU[i] = false;
                m_windows[i].Reset();
            }

            // All slots start empty; Update recomputes this count every frame.
            m_numEmptySlots = MoleGame.kMaxPlayers;
            // Clearing the flag stops a leftover exit from firing; m_exitTimer is set again
            // whenever the flag is set.
            m_exitToNext = false;
        }

        public override void Exit()
        {
            // Counts confirmed slots, CPU ones included, so one human plus the automatically added
            // CPU gives 2.
            int numPlaying = 0;
            for (int i = 0; i < MoleGame.kMaxPlayers; ++i)
            {
                if (m_playerState[i] == PlayerState.kConfirmed) 
                    ++numPlaying;

                if (m_playerState[i] == PlayerState.kConfirmed)
                {
                    if (!m_isCPU[i])
                    {
                        DiggingGame.Instance.m_moles[i].SetPlaying(Mole.PlayMode.kHuman);
                    }
                    else
                    {
                        DiggingGame.Instance.m_moles[i].SetPlaying(Mole.PlayMode.kCPU);
                    }
                }
                else
                {
                    // Slots that are idle or still selecting are marked as not playing.
                    DiggingGame.Instance.m_moles[i].SetPlaying(Mole.PlayMode.kNotPlaying);
                }

                // The character ID is written for every slot, whether it is playing or not.
                DiggingGame.Instance.m_moles[i].CharacterID = m_selectedCharacter[i];
            }

            DiggingGame.Instance.SetNumPlaying(numPlaying);
        }
        public override void Update(float dt)
        {
            // This check runs before input is read, so the countdown starts on the frame after the
            // flag is set; a timer of 0 switches on the next Update with a positive dt, and 0.5
            // waits about half a second.
            if (m_exitToNext)
            {
                m_exitTimer -= dt;
                if (m_exitTimer < 0.0f)
                {
                    m_parent.SetMenu(FEMenuSystem.FEState.kGameModeSelect);
                }
            }

            // dt × 3 gives a period of 2π/3, about 2.1 s; the alpha swings around 160 by up to 96.
            m_startAlphaTick += dt * 3.0f;
            m_startAlpha = (byte)(Math.Sin(m_startAlphaTick) * 96.0 + 160.0);

            // Reset here and decremented in the switch for each selecting or confirmed slot, so
            // two selecting slots and one confirmed slot leave it at 1.
            m_numEmptySlots = MoleGame.kMaxPlayers;

            for (int i = 0; i < MoleGame.kMaxPlayers; ++i)
            {
                m_windows[i].Update(dt);

                // Y on any pad, in any slot state, calls AddCPUPlayer, which acts on the first
                // idle slot and not necessarily on pad i's own slot.
                if (Input.Pressed(i, Input.ButtonId.kY))
                {
                    AddCPUPlayer();
                }

                switch (m_playerState[i])
                {
                    case PlayerState.kIdle:
                        if (Input.Pressed(i, Input.ButtonId.kAction))
                        {
                            FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Confirm);
                            m_playerState[i] = PlayerState.kSelecting;
                            // The window starts on the slot's previous character, so the cursor
                            // resumes where it was.
                            m_windows[i].StartSelecting(m_selectedCharacter[i]);
                        }

                        // Cancel on an idle slot goes back to the main menu whatever the other
                        // slots are doing.
                        if (Input.Pressed(i, Input.ButtonId.kCancel))
                        {
                            FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Back);
                            m_parent.SetMenu(FEMenuSystem.FEState.kMainMenu);
                        }
                        break;
                    case PlayerState.kSelecting:
                        m_numEmptySlots--;
                        if (Input.AnyInputPressed(i, Input.AnyDirection.kRight) ||
                            Input.AnyInputPressed(i, Input.AnyDirection.kDown))
                        {
                            FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Navigate);
                            // Wraps forward: with five characters, 4 becomes 0. The true flag
                            // tells the window that the move was forward.
                            ++m_selectedCharacter[i];
                            if (m_selectedCharacter[i] >= MoleGame.kMaxCharacters)
                            {
                                m_selectedCharacter[i] = 0;
                            }

                            m_windows[i].Select(m_selectedCharacter[i], true);
                        }

                        if (Input.AnyInputPressed(i, Input.AnyDirection.kLeft) ||
                            Input.AnyInputPressed(i, Input.AnyDirection.kUp))
                        {
                            FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Navigate);
                            // Wraps backward: 0 becomes kMaxCharacters - 1, and false marks a
                            // backward move.
                            --m_selectedCharacter[i];
                            if (m_selectedCharacter[i] < 0)
                            {
                                m_selectedCharacter[i] = MoleGame.kMaxCharacters - 1;
                            }

                            m_windows[i].Select(m_selectedCharacter[i], false);
                        }

                        if (Input.Pressed(i, Input.ButtonId.kAction))
                        {
                            // Locked characters can be browsed but not confirmed.
                            if (ms_characterAvailable[m_selectedCharacter[i]] == true)
                            {
                                FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Finalise);
                                m_playerState[i] = PlayerState.kConfirmed;
                                m_flashers[i].Flash();
                            }
                            else
                            {
                                FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Error);
                            }
                        }

                        if (Input.Pressed(i, Input.ButtonId.kCancel))
                        {
                            FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Back);
                            // Returning to idle stops the window's selecting view but keeps
                            // m_selectedCharacter.
                            m_playerState[i] = PlayerState.kIdle;
                            m_windows[i].StopSelecting();
                        }
                        break;

                    case PlayerState.kConfirmed:
                        m_numEmptySlots--;
                        // Cancel on a confirmed slot reopens selection; if the slot was a CPU, its
                        // pad takes it over as a human.
                        if (Input.Pressed(i, Input.ButtonId.kCancel))
                        {
                            FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Back);
                            m_playerState[i] = PlayerState.kSelecting;
                            m_isCPU[i] = false;
                        }

                        if (Input.Pressed(i, Input.ButtonId.kStart) || Input.Pressed(i, Input.ButtonId.kAction))
                        {
                            // Start or Action on a CPU slot's own pad turns it into a human slot
                            // in the selecting state.
                            if (m_isCPU[i] == true)
                            {
                                FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Confirm);
                                m_playerState[i] = PlayerState.kSelecting;
                                m_isCPU[i] = false;
                            }
                            else
                            {
                                // Scans every slot: any slot still selecting blocks leaving, and
                                // the confirmed count decides whether a CPU opponent is added.
                                bool noneSelecting = true;
                                int numConfirmed = 0;
                                for (int j = 0; j < MoleGame.kMaxPlayers; ++j)
                                {
                                    if (m_playerState[j] == PlayerState.kSelecting)
                                    {
                                        noneSelecting = false;
                                    }
                                    if (m_playerState[j] == PlayerState.kConfirmed)
                                    {
                                        // Every confirmed slot counts, CPU players included.
                                        ++numConfirmed;
                                    }
                                }

                                if (noneSelecting == true)
                                {
                                    FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Confirm);
                                    // With only one confirmed slot and nobody selecting, the other
                                    // slots are idle, so AddCPUPlayer fills one and the exit waits
                                    // 0.5 s; with two or more confirmed slots the exit happens on
                                    // the next frame.
                                    if(numConfirmed == 1)
                                    {
                                        AddCPUPlayer();
                                        m_exitTimer = 0.5f;
                                    }
                                    else
                                    {
                                        m_exitTimer = 0.0f;
                                    }
                                    m_exitToNext = true;
                                }
                                else
                                {
                                    // Error sound while some slot is still choosing.
                                    FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Error);
                                }
                            }
                        }
                        break;
                }

                // Flashers advance every frame whatever the slot state.
                m_flashers[i].Update(dt);
            }
        }

        /// <summary>
        /// Gives the first idle slot a confirmed CPU on a random available character and returns.
        /// Only when no slot is idle does it fall through and return every confirmed CPU to idle,
        /// so when all four slots are taken, Y removes all CPUs at once.
        /// </summary>
        private void AddCPUPlayer()
        {
            for (int i = 0; i < MoleGame.kMaxPlayers; ++i)
            {
                if (m_playerState[i] == PlayerState.kIdle)
                {
                    FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Finalise);
                    m_selectedCharacter[i] = DiggingGame.ms_rand.Next(MoleGame.kMaxCharacters);
                    // Draws again until an available character comes up; index 0 is available in
                    // both constructor arrays, so the loop ends.
                    while (ms_characterAvailable[m_selectedCharacter[i]] == false)
                    {
                        m_selectedCharacter[i] = DiggingGame.ms_rand.Next(MoleGame.kMaxCharacters);
                    }
                    m_playerState[i] = PlayerState.kConfirmed;
                    // StartSelecting is reused so the window shows the chosen character, even
                    // though the slot goes straight to confirmed.
                    m_windows[i].StartSelecting(m_selectedCharacter[i]);
                    m_isCPU[i] = true;
                    m_flashers[i].Flash();
                    return;
                }
            }

            for (int i = 0; i < MoleGame.kMaxPlayers; ++i)
            {
                if (m_isCPU[i] && m_playerState[i] == PlayerState.kConfirmed)
                {
                    FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Back);
                    m_playerState[i] = PlayerState.kIdle;
                    m_isCPU[i] = false;
                    m_windows[i].StopSelecting();
                }
            }
        }

        public override void Draw(SpriteBatch activeSB)
        {
            activeSB.Draw(m_bgTexture, new Vector2(0, 0), Color.White);
            
            for (int i = 0; i < MoleGame.kMaxPlayers; ++i)
            {
                // Each window is told whether its slot is confirmed.
                m_windows[i].Draw(activeSB, m_playerState[i] == PlayerState.kConfirmed);
                if (m_playerState[i] != PlayerState.kIdle)
                {
                    switch (m_playerState[i])
                    {
                        case PlayerState.kSelecting:
                            break;
                        case PlayerState.kConfirmed:
                            if (m_isCPU[i])
                            {
                                // The CPU label is centred on m_pos + (159, 536) by subtracting
                                // half its texture size; a 100×40 texture in slot 1 lands at (320
                                // + 159 - 50, 536 - 20) = (429, 516).
                                Vector2 cpuPos = m_pos[i] + new Vector2(159, 536);
                                Vector2 cpuOffset = cpuPos - new Vector2(m_cpuTex[i].Width * 0.5f, m_cpuTex[i].Height * 0.5f);
                                activeSB.Draw(m_cpuTex[i], cpuOffset, Color.White);
                            }                            
                            break;
                    }

                    // Active human slots show the add-CPU prompt while m_numEmptySlots, as last
                    // computed by Update, is above zero.
                    if(m_isCPU[i] == false && m_numEmptySlots > 0)
                    {
                        Vector2 cpuPos = m_pos[i] + new Vector2(159, 188);
                        Vector2 cpuOffset = cpuPos - new Vector2(m_newCpuTex[i].Width * 0.5f, m_newCpuTex[i].Height * 0.5f);
                        activeSB.Draw(m_newCpuTex[i], cpuOffset, Color.White);
                    }
                }

                m_flashers[i].Draw(activeSB);
            }

            // allConfirmed means no slot is selecting and allIdle false means at least one slot is
            // active; together they match the condition Update uses to accept Start.
            bool allConfirmed = true;
            bool allIdle = true;
            for (int i = 0; i < MoleGame.kMaxPlayers; ++i)
            {
                if (m_playerState[i] != PlayerState.kIdle)
                {
                    allIdle = false;
                }
                if (m_playerState[i] == PlayerState.kSelecting)
                {
                    allConfirmed = false;
                }
            }

            if (allConfirmed == true && allIdle == false)
            {
                for (int i = 0; i < MoleGame.kMaxPlayers; ++i)
                {
                    // Only confirmed human slots show the pulsing prompt, at the same spot where a
                    // CPU label would be drawn.
                    if (m_playerState[i] == PlayerState.kConfirmed && m_isCPU[i] == false)
                    {
                        if (m_isCPU[i] == false)
                        {
                            Vector2 cpuPos = m_pos[i] + new Vector2(159, 536);
                            Vector2 cpuOffset = cpuPos - new Vector2(m_pressStartTex[i].Width * 0.5f, m_pressStartTex[i].Height * 0.5f);
                            activeSB.Draw(m_pressStartTex[i], cpuOffset, new Color(255, 255, 255, (int)m_startAlpha));
                        }
                    }
                }
            }

            // The overlay is drawn last so it sits on top of the windows, flashers and prompts.
            activeSB.Draw(m_overlayTex, new Vector2(0, 0), Color.White);
        }
    }
}
