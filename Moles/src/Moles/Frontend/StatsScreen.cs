/*
 * A statistics menu in which the first four input slots step left or right through the moles while
 * the chosen mole's stats are drawn; confirm or back returns to the main menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Moles.Frontend
{
    class StatsScreen : Menu
    {
        /// <summary>
        /// Used as both the number of input slots polled and the number of selectable moles, so
        /// DiggingGame's m_moles needs at least four entries.
        /// </summary>
        const int kNumSelections = 4;
        int m_selectionId;

        bool m_selectionMade;

        public StatsScreen(FEMenuSystem m)
            : base(m)
        {

        }

        public override void LoadContent(ResourceManager rm)
        {
            m_bgTexture = rm.LoadTexture2D("FrontEnd/fe_statsScreen");
        }

        /// <summary>
        /// Runs DiggingGame.LoadData each time the screen is entered, ahead of any Draw.
        /// </summary>
        public override void Enter()
        {
            Moles.DiggingGame.Instance.LoadData();
        }

        public override void Init()
        {
        }

        public override void Update(float dt)
        {
            // Slots are handled in turn, so two slots pressing right in one frame move the
            // selection twice. Going right past mole 4 wraps to mole 1, and going left past mole 1
            // wraps to mole 4.
            for (int i = 0; i < kNumSelections; i++)
            {
                if (m_selectionMade == false)
                {
                    if (Branorio.Input.AnyInputPressed(i, Branorio.Input.AnyDirection.kRight))
                    {
                        FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Navigate);
                        m_selectionId++;
                        if (m_selectionId >= kNumSelections)
                        {
                            m_selectionId = 0;
                        }
                    }
                    if (Branorio.Input.AnyInputPressed(i, Branorio.Input.AnyDirection.kLeft))
                    {
                        FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Navigate);
                        m_selectionId--;
                        if (m_selectionId < 0)
                        {
                            m_selectionId = kNumSelections - 1;
                        }
                    }
                    // The up and down results are not used, so vertical presses leave the
                    // selection unchanged.
                    Branorio.Input.AnyInputPressed(i, Branorio.Input.AnyDirection.kUp);
                    Branorio.Input.AnyInputPressed(i, Branorio.Input.AnyDirection.kDown);
                    // Action and cancel both return to the main menu and differ only in the sound
                    // played.
                    if (Branorio.Input.Pressed(i, Branorio.Input.ButtonId.kAction))
                    {
                        FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Confirm);
                        m_parent.SetMenu(FEMenuSystem.FEState.kMainMenu);
                    }
                    if (Branorio.Input.Pressed(i, Branorio.Input.ButtonId.kCancel))
                    {
                        FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Back);
                        m_parent.SetMenu(FEMenuSystem.FEState.kMainMenu);
                    }
                }
            }
        }

        public override void Draw(SpriteBatch activeSB)
        {
            activeSB.Draw(m_bgTexture, new Vector2(0, 0), Color.White);

            SimpleDraw.Text.Draw("Statistics", new Vector2(640, 90), SimpleDraw.Text.Alignment.CenterMiddle, Color.White, MoleGame.Instance.m_fontGameSmall, activeSB);

            // m_selectionId is zero-based, so it is shown plus one; for example, 0 reads "< Mole 1
            // >".
            SimpleDraw.Text.Draw("< Mole " + (m_selectionId+1) + " >", new Vector2(640, 190), SimpleDraw.Text.Alignment.CenterMiddle, Color.White, MoleGame.Instance.m_fontGameSmall, activeSB);

            Vector2 statsOff = new Vector2(160, 250);
            DiggingGame.Instance.m_moles[m_selectionId].MyStats.Draw(activeSB, statsOff);
        }
    }
}
