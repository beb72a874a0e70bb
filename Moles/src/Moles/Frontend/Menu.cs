/*
 * Defines front-end screens driven by an FEMenuSystem passed at construction, which each screen
 * calls through m_parent to switch screens. The base Menu draws a background texture at the
 * origin. In Update it sends every player back to the main menu on action or cancel, each with its
 * own sound. TitleScreen loads a fixed background, starts a cue and music in Enter, fades out with
 * that background in Exit and responds only to the action button. TestClass is a serializable pair
 * of fields.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Moles.Frontend
{
    public class Menu
    {
        protected FEMenuSystem m_parent;
        public Texture2D m_bgTexture;

        public Menu(FEMenuSystem m)
        {
            m_parent = m;
        }

        /// <summary>
        /// Leaves m_bgTexture untouched, so the other overload or a subclass has to set it before
        /// Draw uses it.
        /// </summary>
        public virtual void LoadContent(ResourceManager rm)
        {
        }

        public virtual void LoadContent(ResourceManager rm, string bgFileName)
        {
            m_bgTexture = rm.LoadTexture2D(bgFileName);
        }

        public virtual void Init()
        {
        }

        public virtual void Update(float dt)
        {
            // Every player index below kMaxPlayers is polled, so any player can confirm or cancel.
            // Both buttons lead to the main menu and differ only in the sound played.
            for (int i = 0; i < MoleGame.kMaxPlayers; ++i)
            {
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
        public virtual void Enter()
        {
        }
        public virtual void Exit()
        {
        }

        public virtual void Draw(SpriteBatch activeSB)
        {
            activeSB.Draw(m_bgTexture, new Vector2(0, 0), Color.White);
        }
    }

    class TitleScreen : Menu
    {
        public TitleScreen(FEMenuSystem m)
            : base(m)
        {
        }

        public override void LoadContent(ResourceManager rm)
        {
            m_bgTexture = rm.LoadTexture2D("FrontEnd/fe_titlepage");
        }

        public override void Enter()
        {
            Microsoft.Xna.Framework.Audio.Cue c = MoleGame.Instance.SoundBank.GetCue("powerup_holyMoly");
            c.Play();

            MoleGame.Instance.SetMusic("music00");
        }

        public override void Exit()
        {
            // Passes the title background to the outgoing fade transition.
            Transition.Start(Transition.Direction.kOut, Transition.Style.kFade, 0.5f, Color.White, m_bgTexture);
        }

        public override void Init()
        {
        }
        /// <summary>
        /// Cancel is not checked here, so the title screen advances only on the action button.
        /// </summary>
        public override void Update(float dt)
        {
            for( int i = 0; i < MoleGame.kMaxPlayers; ++i)
            {
                if( Branorio.Input.Pressed(i, Branorio.Input.ButtonId.kAction))
                {
                    FEMenuSystem.PlaySound(FEMenuSystem.Sounds.Confirm);
                    m_parent.SetMenu(FEMenuSystem.FEState.kMainMenu);
                }
            }
        }
        public override void Draw(SpriteBatch activeSB)
        {
            activeSB.Draw(m_bgTexture, new Vector2(0, 0), Color.White);
        }
    }

    [Serializable]
    public class TestClass
    {
        public float time;
        public int distance;
    }
}
