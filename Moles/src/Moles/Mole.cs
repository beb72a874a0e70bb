using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Branorio;
using Microsoft.Xna.Framework.Audio;
#if XBOX
using System.IO.IsolatedStorage;
#endif // XBOX

namespace Moles
{
    public class Mole:Entity
    {
        private int m_playerId;
        private int m_characterId;//0 standard, 1 heavy weight, 2 speedo, 3 sticky, 4 ninja

        int m_holyMolyDropProbability = 5;//when a mole has the holymoly powerup on this is the probablity he will release a powerup [lower is higher probablity]

        private Vector2 m_oldPos;
        
        private float m_distSinceDirectionChange = 100.0f;
        private Mole.State m_previousTurn = Mole.State.kLeft;
        public int m_score;
        private float m_speed;
        private float m_defaultSpeed;
        float m_canvasTimer;
        float m_canvasSpacingTime;
        bool m_drawMudBlob;
        Color m_collisionColour;
        static Texture2D[] ms_mudblob;
        static Texture2D m_sharedCollisionTex;
        static Vector2 m_collisionHalfSize;
        static Vector2 m_collisionSize;
        static Texture2D ms_deadMole;
        public static int ms_worldId;
        static Texture2D ms_snorkelTex;

        private AnimatedSprite m_drownMole;
        public Powerup m_powerup;
        public int m_overallGameRank;//used during summary
        public int m_scoreForLastRound;

        bool m_inWaterLastFrame;
        bool m_inWater;
        float m_inWaterTimer;//time spent in water
        

        public static Color[] Colours = new Color[]{
            new Color(128, 128, 255),
            new Color(255, 255, 128),
            new Color(128, 255, 128),
            new Color(255, 128, 128)
        };

        public enum PlayMode{
            kHuman,
            kCPU,
            kNotPlaying
        }

        public enum State
        {
            kNone,
            kRight,
            kDown,
            kLeft,
            kUp,
            kDigDown,
            kDigUp,
            kWin,
            kDead,
            kNotPlaying,
            kNumStates
        }

        public State m_state;
        
        private AnimatedSprite m_sprite;

        public bool m_waitingToPlay;//used to tell if the mole has requested to join the game
        private AnimatedSprite m_speedUpEffect;

        private float[] m_fxRotation = new float[]{
            -90.0f,
            0.0f,
            90,
            180
        };

        private Vector2[] m_fxOffset = new Vector2[]{
            new Vector2(-38, 154),
            new Vector2(0, 0),
            new Vector2(162, 32),
            new Vector2(128, 190)
        };
        
        private static Vector2[] StartDir = new Vector2[]{
            new Vector2(1, 0),
            new Vector2(-1, 0),
            new Vector2(1, 0),
            new Vector2(-1, 0)
        };

        private static State[] StartState = new State[]{
            State.kRight,
            State.kLeft,
            State.kRight,
            State.kLeft
        };

        private static string[] CharacterFileSuffix = new string[]{
            "",//1 player
            "b",//heavywight
            "c",//speedo
            "d",//sticky
            "e"//ninja
        };

        private AnimatedSprite m_swimmingSprite;
        private AnimatedSprite m_diggingSprite;

        
        
        private Texture2D m_myMoleTex;
	    Collider.CollisionType m_killedBy;//(used to display different animations)

        public int PlayerID
        {
            get { return m_playerId; }
        }
        
        public int CharacterID
        {
            get { return m_characterId; }
            set { m_characterId = value; }
        }

        public AnimatedSprite Sprite
        {
            get
            {
                return m_sprite;
            }
        } 

        private Stats m_aiStats;
        public Stats m_stats;
        public Stats MyStats
        {
            get 
            {
                if(m_ai.Active) return m_aiStats;
                return m_stats;
            }
        }

        static Random ms_rand = new Random();
        
        //ai
        public CPUPlayer m_ai;

        private Input.AnyDirection m_queuedMove;

        public Mole(int playerId)
        {
            m_playerId = playerId;
            m_characterId = 0;
            m_oldPos = new Vector2(0, 0);
            m_speed = 150;
            m_defaultSpeed = m_speed;

            m_diggingSprite = new AnimatedSprite();
            m_swimmingSprite = new AnimatedSprite();
            m_speedUpEffect = new AnimatedSprite();
            m_sprite = m_diggingSprite;
            m_state = State.kNotPlaying;
            m_colour = Color.White;
            m_canvasTimer = 0;
            m_canvasSpacingTime = 0.02f;
            m_drawMudBlob = false;

            m_score = 0;
            m_inWater = false;

            m_aiStats = new Stats();
            m_stats = new Stats();
            
            m_overallGameRank = -1;

            int collisionId = (int)Collider.CollisionType.kMole0 + m_playerId;
            m_collisionColour = Collider.CollisionColour[collisionId];
            
            m_ai = new CPUPlayer(this);
        }

        public void Initialize(Level level)
        {
            StartRound(level);
        }

        public void SetPlaying(PlayMode playMode)
        {
            switch (playMode)
            {
                case Mole.PlayMode.kHuman:
                    m_state = State.kDown;
                    m_ai.Deactivate();
                    break;
                case Mole.PlayMode.kCPU:
                    m_state = Mole.State.kDown;
                    m_ai.Activate(100);
                    break;
                default:
                    m_state = Mole.State.kNotPlaying;
                    m_ai.Deactivate();
                    break;
            }
        }

        public void StartRound(Level level)
        {
            DeactivatePowerup();

            m_pos.X = level.m_playerStartPos[m_playerId].X;
            m_pos.Y = level.m_playerStartPos[m_playerId].Y;

            m_vel.X = (StartDir[m_playerId].X * m_speed) / 2.0f;
            m_vel.Y = (StartDir[m_playerId].Y * m_speed) / 2.0f;

            m_oldPos.X = m_pos.X;
            m_oldPos.Y = m_pos.Y;
            m_colour = Color.White;

            if(m_state == State.kNotPlaying)
                return;
            
            m_state = StartState[m_playerId];
            m_waitingToPlay = false;
            
            m_diggingSprite.SetTexture(m_myMoleTex);

            m_diggingSprite.StartAnim((int)m_state);
            
            m_sprite = m_diggingSprite;
            m_inWaterTimer = 0;
            
            MyStats.CharacterUseCount[m_characterId]++;
            m_scoreForLastRound = 0;
        }

        public void SetSpriteTexture(Texture2D tex)
        {
            m_diggingSprite.SetTexture(tex);
        }

        public static void LoadSharedContent(ResourceManager rm)
        {
            m_sharedCollisionTex = rm.LoadTexture2D("Moles/moleCollision");
            m_collisionSize = new Vector2(m_sharedCollisionTex.Width, m_sharedCollisionTex.Height);
            m_collisionHalfSize = m_collisionSize/2.0f;

            ms_mudblob = new Texture2D[MoleGame.kNumWorlds];
            ms_mudblob[0] = rm.LoadTexture2D("Levels/Multiplayer/World 1/common/blob");
            ms_mudblob[1] = rm.LoadTexture2D("Levels/Multiplayer/World 2/common/blob");
            ms_mudblob[2] = rm.LoadTexture2D("Levels/Multiplayer/World 3/common/blob");
            ms_mudblob[3] = rm.LoadTexture2D("Levels/Multiplayer/World 4/common/blob");

            ms_snorkelTex = rm.LoadTexture2D("Moles/periscope");
            ms_deadMole = rm.LoadTexture2D("Moles/fallDeath");
        }

        public override void LoadContent()
        {
            string moleGraphic = "Moles/mole" + (m_playerId+1) + CharacterFileSuffix[m_characterId];
            
            m_myMoleTex = MoleGame.Instance.Resources.LoadTexture2D(moleGraphic);

            m_diggingSprite.SetTexture(m_myMoleTex, 64, 64, 0.125f);
                       
            m_texHalfSize = new Vector2(32, 32);
               
            m_speedUpEffect.LoadContent("effects/speedUpBoost", 128, 128, 5.0f / 150.0f);
            m_speedUpEffect.StartAnim(0);
            m_diggingSprite.AddAnim(0, 3, 0.125f);
            m_diggingSprite.AddAnim(4, 7, 0.125f);
            m_diggingSprite.AddAnim(8, 11, 0.125f);
            m_diggingSprite.AddAnim(12, 15, 0.125f);
            m_diggingSprite.StartAnim(2);

            //load swimming mole
            m_swimmingSprite.SetTexture(ms_snorkelTex, ms_snorkelTex.Height/4, ms_snorkelTex.Width/4, 0.125f);
            m_swimmingSprite.AddAnim(m_playerId  * 4, m_playerId * 4, 0.125f);
            m_swimmingSprite.AddAnim(m_playerId * 4 + 1, m_playerId * 4 + 1, 0.125f);
            m_swimmingSprite.AddAnim(m_playerId * 4 + 2, m_playerId * 4 + 2, 0.125f);
            m_swimmingSprite.AddAnim(m_playerId * 4 + 3, m_playerId * 4 + 3, 0.125f);
            m_swimmingSprite.StartAnim(1);

            m_drownMole = new AnimatedSprite();
            m_drownMole.LoadContent("Moles/waterDeath", 64, 64, 0.2f);
            m_drownMole.m_drawMode = AnimatedSprite.DrawMode.kTopLeft;
        }

        public void Stop()
        {
            m_vel.X = 0;
            m_vel.Y = 0;
        }

        public override void Update(float dt)
        {
            //player wants to join
            if ((m_state == State.kNotPlaying || m_ai.Active))
            {
                if (Input.Down(m_playerId, Input.ButtonId.kStart))
                {
                    if (m_ai.Active)
                    {
                        Effects.Do(Effects.EffectType.kCrashDirt, m_pos, 1.0f);
                        Kill(Collider.CollisionType.kNone);
                        m_ai.Deactivate();
                    }
                    else
                    {
                        m_state = State.kDead;
                    }
                    m_waitingToPlay = true;
                    DiggingGame.Instance.NumPlayers++;
                    return;
                }
            }
            if (m_state == State.kNotPlaying)
            {
                return;
            }


                

            if (!m_ai.Active)
            {
                if (Input.Connected(m_playerId) == false)
                {
                    padConnected = false;

                    if(!MoleGame.Instance.m_notification.m_drawMe)
                    {
                        MoleGame.Instance.m_notification.Show("Controller " + (m_playerId +1)+ " Disconnected", "Please Reconnect it", true);
                    }
                }
                else
                {
                    if (!padConnected)
                    {
                        MoleGame.Instance.m_notification.Dismiss();
                    }

                    padConnected = true;
                }
            }
            m_ai.Update(dt);

            MyStats.TimePlaying += dt;

            m_sprite.Update(dt);
            m_speedUpEffect.Update(dt);
            if (m_state == State.kDead)
            {
                UpdateDead(dt);
                return;
            }
            else
            {
                MyStats.TimeAlive += dt;
            }

            UpdatePowerup(dt);

            State lastState = m_state;
            m_oldPos.X = m_pos.X;
            m_oldPos.Y = m_pos.Y;

            //determine if mole has moved to new grid square since last directional change
            //used to reset when last dir turn was
            bool hasMovedGridPos = m_distSinceDirectionChange > m_collisionHalfSize.X;

            if (m_distSinceDirectionChange > 2)
            {
                if (Input.AnyInputPressed(m_playerId, Input.AnyDirection.kRight) || m_queuedMove == Input.AnyDirection.kRight || m_ai.GoDirection == CPUPlayer.Direction.kRight)
                {
                    if (m_state != State.kLeft)
                    {
                        if (m_previousTurn == State.kLeft && hasMovedGridPos == false)
                        {
                            m_queuedMove = Input.AnyDirection.kRight;
                        }
                        else
                        {
                            m_vel.X = m_speed;
                            m_vel.Y = 0;
                            m_state = State.kRight;
                        }
                    }
                }

                if (Input.AnyInputPressed(m_playerId, Input.AnyDirection.kLeft) || m_queuedMove == Input.AnyDirection.kLeft || m_ai.GoDirection == CPUPlayer.Direction.kLeft)
                {
                    if (m_state != State.kRight)
                    {
                        if(m_previousTurn == State.kRight && hasMovedGridPos == false)
                        {
                            m_queuedMove = Input.AnyDirection.kLeft;
                        }
                        else
                        {
                            m_vel.X = -m_speed;
                            m_vel.Y = 0;
                            m_state = State.kLeft;
                        }
                    }
                }

                if (Input.AnyInputPressed(m_playerId, Input.AnyDirection.kUp) || m_queuedMove == Input.AnyDirection.kUp || m_ai.GoDirection == CPUPlayer.Direction.kUp)
                {
                    if (m_state != State.kDown)
                    {
                        if (m_previousTurn == State.kDown && hasMovedGridPos == false)
                        {
                            m_queuedMove = Input.AnyDirection.kUp;
                        }
                        else
                        {
                            m_vel.X = 0;
                            m_vel.Y = -m_speed;
                            m_state = State.kUp;
                        }
                    }
                }

                if (Input.AnyInputPressed(m_playerId, Input.AnyDirection.kDown) || m_queuedMove == Input.AnyDirection.kDown || m_ai.GoDirection == CPUPlayer.Direction.kDown)
                {
                    if (m_state != State.kUp)
                    {
                        if (m_previousTurn == State.kUp && hasMovedGridPos == false)
                        {
                            m_queuedMove = Input.AnyDirection.kDown;
                        }
                        else
                        {
                            m_vel.X = 0;
                            m_vel.Y = m_speed;
                            m_state = State.kDown;
                        }
                    }
                }
            }

            if (m_state != lastState)
            {
                m_diggingSprite.StartAnim((int)m_state);
                m_swimmingSprite.StartAnim((int)m_state);
                MyStats.Turns++;
                m_distSinceDirectionChange = 0;

                m_previousTurn = lastState;
                m_queuedMove = Input.AnyDirection.kNone;
            }
  
            if (FBKeyboard.KeyPressed(Keys.P))
            {
                DiggingGame.Instance.DoPuff(m_pos + new Vector2(0, 0));
            }

            #region Distance and gravity stats

            float speed = System.Math.Abs(m_vel.X) * dt + System.Math.Abs(m_vel.Y) * dt;//approx speed
            MyStats.Distance += speed;
            m_distSinceDirectionChange += speed;

            if (m_inWater)
            {
                m_inWaterTimer += dt;
            }

            if (m_inWaterTimer > 5)
            {
                Kill(Collider.CollisionType.kWater);
            }
            #endregion
            if (DiggingGame.Instance.GameState != DiggingGame.GamePlayingState.kEndRound &&
                DiggingGame.Instance.GameState != DiggingGame.GamePlayingState.kSummary)
            {
                base.Update(dt);
            }

            if (m_vel.LengthSquared() > 0)
            {
                if (m_canvasTimer > 0)
                {
                    m_canvasTimer -= dt;
                }
                else
                {
                    m_drawMudBlob = true;
                    m_canvasTimer = m_canvasSpacingTime;
                }
            }
            if (dt > 0)
            {
                CheckForCollision();
            }
        }

        void UpdateDead(float dt)
        {
            if (m_killedBy == Collider.CollisionType.kHole)
            {
                if (m_pos.Y < MoleGame.kScreen.Y + (m_collisionSize.Y))
                {
                    m_vel.Y += 980 * dt;
                }
                byte delta = (byte)((dt * 255.0f) * 1.5f);
                if (m_colour.A > delta)
                {
                    m_colour.A -= delta;
                }
                else
                {
                    m_colour.A = 0;
                }
            }
            if(m_killedBy == Collider.CollisionType.kWater)
            {
                //is mole still in water?
                Collider.CollisionType Ct = GetCollisionType(m_texHalfSize.X/0.75f, Collider.Interaction.kInteract);
                if(Ct != Collider.CollisionType.kWater)
                {
                    m_vel.X = 0;
                    m_vel.Y = 0;
                }
                else
                {
                    m_vel.X *= 0.98f;
                    m_vel.Y *= 0.98f;
                }

                m_drownMole.Update(dt);
            }
            base.Update(dt);
        }

        public Collider.CollisionType GetCollisionType(Vector2 ahead, Collider.Interaction interaction)
        {
            Collider.CollisionType Ct = Collider.CollisionType.kNotTested;

            List<Entity> entities = DiggingGame.Instance.m_entities;

            for (int i = 0; i < entities.Count; i++)
            {
                if (entities[i] != this)
                {
                    Ct = entities[i].CollideWith(m_pos + ahead, Vector2.Zero, interaction);
                    if (Ct != Collider.CollisionType.kNotTested)
                        break;
                }
            }
            if (Ct == Collider.CollisionType.kNotTested)
            {
                Ct = DiggingGame.Instance.m_collision.GetCollisionTypeAt(m_pos + ahead);
            }
            return Ct;
        }

        public Collider.CollisionType GetCollisionType(float distAhead, Collider.Interaction interaction)
        {
            Collider.CollisionType Ct = Collider.CollisionType.kNotTested;

            Vector2 ahead = Vector2.Zero;
            if (m_vel.LengthSquared() > 0)
            {
                ahead = Vector2.Normalize(m_vel);
                ahead.X *= (distAhead );
                ahead.Y *= (distAhead );

                List<Entity> entities = DiggingGame.Instance.m_entities;

                for (int i = 0; i < entities.Count; i++)
                {
                    if (entities[i] != this)
                    {
                        #region Rejection Test
                        if(entities[i] is Mole)
                        {
                            Mole mole = (Mole)entities[i];
                            if (mole.m_state == Mole.State.kNotPlaying || 
                                mole.m_state == Mole.State.kDead)
                            {
                                continue;
                            }
                        }
                        #endregion
                        Ct = entities[i].CollideWith(m_pos + ahead, Vector2.Zero, interaction);
                        if (Ct != Collider.CollisionType.kNotTested)
                            break;
                    }
                }
                if (Ct == Collider.CollisionType.kNotTested || Ct == Collider.CollisionType.kNone)
                {
                    Ct = DiggingGame.Instance.m_collision.GetCollisionTypeAt(m_pos + ahead);
                }
            }
            return Ct;
        }

        bool padConnected;
        public void CheckForCollision()
        {
            if (m_state == Mole.State.kDead) return;


            if (DiggingGame.Instance.GameState != DiggingGame.GamePlayingState.kPlaying) return;//grace period


            Collider.CollisionType Ct = GetCollisionType(m_texHalfSize.X/2, Collider.Interaction.kInteract);

            if (m_state != Mole.State.kDead)
            {
                for (int i = 0; i < Effects.ms_activeFX.Length; i++)
                {
                    if (Effects.ms_activeFX[i].m_sprite != null && Effects.ms_activeFX[i].m_isDeadly)
                    {
                        if (IsInvincible) continue;
                        float diameterOfMole = 50 * Effects.ms_activeFX[i].m_sprite.Scale;
                        diameterOfMole *= diameterOfMole;//distance squared is faster to calc
                        float radii = (m_radius * m_radius) + diameterOfMole;

                        Vector2 delta = Effects.ms_activeFX[i].m_pos - m_pos;

                        float distance = delta.LengthSquared();


                        if (distance < radii)
                        {
                            Effects.Do(Effects.EffectType.kCrashDirt, m_pos, 1.0f);
                            Kill(Collider.CollisionType.kBigExplosive);
                            break;
                        }
                    }
                }
            }
            // A blast that killed the mole above is its only death this frame.
            if (m_state == Mole.State.kDead) return;
            switch (Ct)
            {
                case Collider.CollisionType.kPredExplosive:
                    Effects.Do(Effects.EffectType.kExplosionPreadator, m_pos, 2.0f);
                    if (!IsInvincible)
                    {
                        Kill(Ct);
                    }
                    break;
                case Collider.CollisionType.kSmallExplosive:
                    if (!IsInvincible)
                    {
                        Kill(Ct);
                    }
                    break;
                case Collider.CollisionType.kBigExplosive:
                    if (!IsInvincible)
                    {
                        Kill(Ct);
                    }
                    break;
                case Collider.CollisionType.kWall:
                    Effects.Do(Effects.EffectType.kCrashDirt, m_pos, 1.0f);
                    {
                        Kill(Ct);
                    }
                    break;
                case Collider.CollisionType.kMole0:
                case Collider.CollisionType.kMole1:
                case Collider.CollisionType.kMole2:
                case Collider.CollisionType.kMole3:
                    if (!IsInvincible)
                    {
                        Effects.Do(Effects.EffectType.kCrashDirt, m_pos, 1.0f);
                        Kill(Ct);
                    }
                    break;
                case Collider.CollisionType.kHole:
                    if (m_vel.Y > 0)
                    {
                        DiggingGame.Instance.DoPuff(m_pos + new Vector2(0, 32));
                    }
                    Kill(Ct);
                    Awards.Unlock(Awards.AwardName.kHoleyMoley, this);

                    Cue sfx = MoleGame.Instance.SoundBank.GetCue("moleFall");
                    sfx.Play();
                    break;
                case Collider.CollisionType.kWater:
                    Awards.Unlock(Awards.AwardName.kWetMole, this);
                    break;

            }
            m_inWaterLastFrame = m_inWater;
            m_inWater = false;

            Collider.CollisionType Ct2 = DiggingGame.Instance.m_collision.GetCollisionTypeAt(m_pos);
            switch (Ct2)
            {
                case Collider.CollisionType.kWater:
                    m_inWater = true;
                    m_sprite = m_swimmingSprite;
                    DiggingGame.Instance.RippleParticles.AddParticle(new Vector3(m_pos.X, m_pos.Y, 0), Vector3.Zero);
                    
                    if (m_inWaterLastFrame == false)
                    {
                        Cue sfx = MoleGame.Instance.SoundBank.GetCue("waterEnter");
                        sfx.Play();
                    }
                    break;
                default:
                    m_sprite = m_diggingSprite;
                    m_inWaterTimer = 0;
                    break;
            }

        }

        bool IsInvincible
        {
            get { return m_powerup != null && (m_powerup.TheType == Powerup.Type.kInvincible || m_powerup.TheType == Powerup.Type.kBombsAway); }
        }

        void Kill(Collider.CollisionType killedBy)
        {
            m_state = State.kDead;
            DiggingGame.Instance.InformOfDeath(this);
            m_killedBy = killedBy;
            MyStats.KilledByCount[(int)killedBy]++;
            
            if (!m_ai.Active)
            {
                switch (killedBy)
                {
                    default:
                        break;

                    case Collider.CollisionType.kWall:
                        FBPad.Rumble((PlayerIndex)m_playerId, 0.5f, 0.5f);
                        break;

                    case Collider.CollisionType.kPredExplosive:
                        FBPad.Rumble((PlayerIndex)m_playerId, 0.75f, 0.5f);
                        break;
                    case Collider.CollisionType.kSmallExplosive:
                        FBPad.Rumble((PlayerIndex)m_playerId, 0.75f, 0.5f);
                        Awards.m_awardProgress.HitBomb(this);
                        break;

                    case Collider.CollisionType.kBigExplosive:
                        FBPad.Rumble((PlayerIndex)m_playerId, 1.0f, 0.5f);
                        Awards.m_awardProgress.HitBomb(this);
                        break;

                    case Collider.CollisionType.kWater:
                        m_drownMole.StartAnim(0);
                        Awards.m_awardProgress.Drown(this);
                        break;

                    case Collider.CollisionType.kMole0:
                    case Collider.CollisionType.kMole1:
                    case Collider.CollisionType.kMole2:
                    case Collider.CollisionType.kMole3:
                        break;
                }
            }
        }

        public void Collect(Powerup p)
        {
            Powerup oldp = m_powerup;
            m_powerup = p;
            MyStats.PickupTypeCount[(int)p.TheType]++;
            switch (p.TheType)
            {
                case Powerup.Type.kSpeedUp:
                    if (m_vel.LengthSquared() != 0)
                    {
                        m_speed *= 2.0f;
                        m_vel.Normalize();
                        m_vel *= m_speed;

                        if (oldp != null && oldp.TheType == Powerup.Type.kSpeedUp)
                        {
                            Awards.Unlock(Awards.AwardName.kQuadSpeed, this);
                        }
                    }
                    break;
                case Powerup.Type.kSpeedDown:
                    if (m_vel.LengthSquared() != 0)
                    {
                        m_speed *= 0.5f;
                        m_vel.Normalize();
                        m_vel *= m_speed;

                        if (oldp != null && oldp.TheType == Powerup.Type.kSpeedDown)
                        {
                            Awards.Unlock(Awards.AwardName.kSlowlyMoley, this);
                        }
                    }
                    break;
                case Powerup.Type.kBomb:
                    m_powerup = oldp;
                    Effects.Do(Effects.EffectType.kExplosionSmall, m_pos, 1.0f);
                    break;
                case Powerup.Type.kConversion:
                    //change to player's tex
                    for (int i = 0; i < MoleGame.kMaxPlayers; i++)
                    {
                        if (DiggingGame.Instance.m_moles[i].m_state != Mole.State.kNotPlaying && DiggingGame.Instance.m_moles[i].m_state != Mole.State.kDead)
                        {
                            DiggingGame.Instance.m_moles[i].SetSpriteTexture(m_myMoleTex);
                            Effects.Do(Effects.EffectType.kFlash, DiggingGame.Instance.m_moles[i].m_pos, 1.0f);
                        }
                    }
                    break;
                case Powerup.Type.kQuestionMark:
                    Powerup p2 = DiggingGame.Instance.DropPowerup(Powerup.Type.kRandom, false);
                    p2.ForceCollect(this);
                    break;

            }
            Cue instance = MoleGame.Instance.SoundBank.GetCue(Powerup.ms_soundEffect[(int)p.TheType]);
            instance.Play();
        }

        void UpdatePowerup(float dt)
        {
            if (m_powerup != null)
            {
                if (m_powerup.m_state == Powerup.State.kActive)
                {
                    switch (m_powerup.TheType)
                    {
                        case Powerup.Type.kSpeedUp:
                            break;
                        case Powerup.Type.kSpeedDown:

                            break;

                        case Powerup.Type.kHolyMoly:
                            if (ms_rand.Next(m_holyMolyDropProbability) == 0)
                            {
                                DiggingGame.Instance.DropPowerup(Powerup.Type.kRandom);
                            }
                            break;
                        case Powerup.Type.kConversion:

                            break;

                        case Powerup.Type.kQuestionMark:

                            break;


                        case Powerup.Type.kInvincible:
                        {
                            DoInvincibleEffect();
                        }
                        break;


                        case Powerup.Type.kBombsAway:
                        {
                            DoInvincibleEffect();

                            if (m_powerup.Progress > 1.0f / 8.0f && ms_rand.Next(m_holyMolyDropProbability) == 0)
                            {
                                DiggingGame.Instance.DropPowerup(Powerup.Type.kBomb);
                            }
                        }
                        break;

                        case Powerup.Type.kBomb:
                            
                            break;
                    }
                }
                else
                {
                    DeactivatePowerup();
                }
            }
        }

        void DoInvincibleEffect()
        {
            float flashTime = m_powerup.Duration * 0.75f;

            float t = m_powerup.Timer;

            if (t < flashTime)
            {
                DiggingGame.Instance.Sparkle(m_pos);

                float minFlashTime = flashTime * 3.0f / 4.0f;//slowest flashing
                float maxFlashTime = flashTime - minFlashTime;//fastest last period

                float slowTime = t - minFlashTime;
                slowTime = Math.Max(slowTime, 0);
                float fastFraction = slowTime / maxFlashTime;

                float speed = MathHelper.Lerp(30.0f, 100.0f, fastFraction);

                //flash
                float flash = (float)Math.Sin((double)m_powerup.Timer * speed) * 0.5f + 0.5f;
                m_colour.A = (byte)(flash * 255);
            }
            else
            {
                m_colour.A = 255;
            }
        }

        public void DeactivatePowerup()
        {
            if (m_powerup != null)
            {
                if (m_vel.LengthSquared() != 0)
                {
                    m_speed = m_defaultSpeed;
                    m_vel.Normalize();
                    m_vel *= m_speed;
                }
                m_colour = Color.White;
                m_powerup = null;
            }
        }

        public void DrawUnderground(SpriteBatch spriteBatch)
        {
            if (m_state != State.kDead) { return; }

            if (m_killedBy == Collider.CollisionType.kHole)
            {
                Vector2 dpos = m_pos - m_texHalfSize - new Vector2(0, m_texHalfSize.Y * 0.5f);
                spriteBatch.Draw(ms_deadMole, dpos, m_colour);
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (m_state == State.kNotPlaying)
            {
                return;
            }
            if (m_state == State.kDead)
            {
                DrawDead(spriteBatch);
                return;
            }

            Vector2 effectPos = m_pos - (m_texHalfSize * 2) - new Vector2(0, m_texHalfSize.Y * 1);
            if (m_powerup != null)
            {
                switch (m_powerup.TheType)
                {
                    case Powerup.Type.kSpeedUp:
                        int dir = (int)m_state - 1;

                        if (dir >= 0 && dir < 4)
                        {
                            m_speedUpEffect.m_rotation = m_fxRotation[dir];
                            effectPos += m_fxOffset[dir];
                        }

                        m_speedUpEffect.Draw(spriteBatch, effectPos, m_colour);
                        break;

                    default:
                        break;
                }
            }
            Vector2 drawPos = m_pos - m_texHalfSize - new Vector2(0, m_texHalfSize.Y * 0.5f);
            m_sprite.Draw(spriteBatch, drawPos, m_colour);

            if (DiggingGame.Instance.IsWinning(this))
            {
                drawPos.X += 6;
                drawPos.Y -= 8;
                spriteBatch.Draw(HUD.m_starTex, drawPos, Color.White);
            }
        }

        private void DrawDead(SpriteBatch spriteBatch)
        {
            if (m_killedBy == Collider.CollisionType.kWater)
            {
                Vector2 drawPos = m_pos - m_texHalfSize - new Vector2(0, m_texHalfSize.Y * 0.5f);
                m_drownMole.Draw(spriteBatch, drawPos, Color.White);
            }
        }


        public void DrawCanvasItems(SpriteBatch spriteBatch)
        {
            if (m_state == State.kDead || m_state == State.kNotPlaying || m_inWater)
            {
                return;
            }

            if (m_drawMudBlob)
            {
                m_drawMudBlob = false;

                Vector2 dpos = m_pos;
                int worldOffset = ms_rand.Next() % 4;
                int tIndX = (worldOffset % 2) * 64;
                int tIndY = (worldOffset / 2) * 64;

                float rand = MathHelper.Lerp(0.9f, 1.5f, (float)ms_rand.NextDouble());
                int size = (int)(rand * 32);

                bool specialDrop = ms_rand.Next(7) == 1;
                Color c = specialDrop ? Colours[m_playerId] : Color.White;

                spriteBatch.Draw(
                    ms_mudblob[ms_worldId], 
                    new Rectangle((int)dpos.X, (int)dpos.Y, size, size),
                    new Rectangle(tIndX, tIndY, 64, 64),
                    c,
                    (float)ms_rand.NextDouble() * 2 * MathHelper.Pi,
                    new Vector2(32.0f, 32.0f),
                    SpriteEffects.None,
                    0.0f);
            }
        }

        public void DrawCollision()
        {
            if (m_state == State.kDead || m_state == State.kNotPlaying || m_inWater)
            {
                return;
            }

            Vector2 drawPos = m_pos - m_collisionHalfSize;

            DiggingGame.Instance.m_collision.DrawRect((int)drawPos.X, (int)drawPos.Y, (int)m_collisionSize.X, (int)m_collisionSize.Y, m_collisionColour);
        }
    }
}
