/*
 * Runs the multiplayer digging match as a singleton that owns the moles, the level, the pooled
 * powerups, collision, canvas, scoreboards and particle systems, and advances them each frame.
 * Update drives a timed state machine: intro, play, a short round-end delay, a summary, and then
 * either a fresh intro or the end screen once a mole reaches the target score. When a round ends,
 * EndRound scores it under the chosen rule set, using the death order that InformOfDeath records.
 * It then re-ranks the moles and writes their stats to storage. Draw stacks the underground,
 * entity and foreground passes under the camera matrix, and DrawPostTransition paints the
 * scoreboards and stats screen over transitions.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using DataTypes;
using Moles.Frontend;
using Branorio.Particles;

namespace Moles 
{
    public class DiggingGame
    {
        /// <summary>
        /// Chooses how EndRound scores a round: kFirstToN gives each survivor one point, while
        /// kUpAndDown adds or removes points according to the order in which moles died.
        /// </summary>
        public enum Rules
        {
            kFirstToN,
            kUpAndDown
        }
        
        /// <summary>
        /// Phases of a match, advanced by Update; m_stateTimer measures time spent in the current
        /// phase and is reset to zero on every change.
        /// </summary>
        public enum GamePlayingState
        {
            kIntro = 0,
            kPlaying,
            kEndRound,
            kSummary,
            kEndGame
        }

        /// <summary>
        /// Set by the constructor, so Instance returns the most recently constructed game and is
        /// null before any is built.
        /// </summary>
        static private DiggingGame m_theGame = null;

        /// <summary>
        /// Shared random source for powerup drop chances and particle burst directions.
        /// </summary>
        public static Random ms_rand = new Random();

        /// <summary>
        /// Up-and-down points, indexed by 3 minus the death slot: the first mole to die (slot 0)
        /// gets -2, slot 1 gets -1, slot 2 gets +1, and the last slot, the survivor, gets +2.
        /// </summary>
        private int[] m_uad_scores = new int[] { 2, 1, -1, -2 };
        private DiggingGame.GamePlayingState m_gamePlayState;

        public static DiggingGame Instance
        {
            get { return m_theGame; }
        }

        /// <summary>
        /// Read by Enter to pick the scoreboard mode and by EndRound to pick the scoring branch.
        /// </summary>
        public DiggingGame.Rules m_ruleSet;
        
        public DiggingGame.GamePlayingState GameState
        {
            get { return m_gamePlayState; }
        }

        /// <summary>
        /// Next free slot in m_deathOrder; PrepareRound resets it to zero and InformOfDeath
        /// advances it.
        /// </summary>
        private int m_nextDeathPointer;

        /// <summary>
        /// Score that ends the game; in up-and-down play it also caps totals through the clamp in
        /// EndRound.
        /// </summary>
        private int m_targetScore = 5;

        public int TargetScore
        {
            get { return m_targetScore; }
            set { m_targetScore = value; }
        }

        /// <summary>
        /// Copy of m_scoreRanking taken in EndRound just before re-sorting, so it holds the
        /// previous round's order.
        /// </summary>
        private Mole[] m_prevRanking = new Mole[MoleGame.kMaxPlayers];
        
        /// <summary>
        /// Moles ordered by descending score after each EndRound; it starts in player order.
        /// </summary>
        private Mole[] m_scoreRanking = new Mole[MoleGame.kMaxPlayers];

        public Mole[] RankedMole
        {
            get { return m_scoreRanking; }
        }


        /// <summary>
        /// Moles in the order they left the round: non-playing moles fill the first slots when the
        /// round is prepared, and survivors are appended when it ends.
        /// </summary>
        private Mole[] m_deathOrder = new Mole[MoleGame.kMaxPlayers];

        private MidRoundStats m_midRoundStatsScreen;

        private Scoreboard[] m_scoreboards;

        /// <summary>
        /// Accumulates time across the whole match and is reset in Enter.
        /// </summary>
        private float m_gameTimer;

        /// <summary>
        /// Seconds spent in the current GamePlayingState, compared against the duration fields
        /// below to move between phases.
        /// </summary>
        private float m_stateTimer;
        private float m_introDuration;
    
        private float m_summaryDuration;

        private float m_roundEndDelayDuration;
        private float m_gameEndDelayDuration;

        /// <summary>
        /// Fade lengths passed to Transition.Start when leaving and entering phases.
        /// </summary>
        private float m_transitionOutTime;
        private float m_transitionInTime;

        /// <summary>
        /// Cleared at the start of each round in PrepareRound and updated every frame.
        /// </summary>
        public Collider m_collision = new Collider();

        public Level m_level;

        /// <summary>
        /// Indexed by player slot; the scoreboards, saved stats files and Input polling all use the
        /// same index.
        /// </summary>
        public Mole[] m_moles;

        /// <summary>
        /// Update and draw list; DepthSortEntities reorders it every frame, so its order is draw
        /// order.
        /// </summary>
        public List<Entity> m_entities;

        /// <summary>
        /// Set by EndRound once a mole reaches the target score; read when the summary expires to
        /// choose between the end screen and another round.
        /// </summary>
        private bool m_endofGame;
        /// <summary>
        /// Winner banner loaded in EndRound, drawn over the level during kEndGame and handed to the
        /// final transition.
        /// </summary>
        private Texture2D m_winTexture;

        /// <summary>
        /// Size of the fixed powerup pool; DropPowerup reuses dead entries instead of allocating
        /// new ones.
        /// </summary>
        private int kNumPowerups = 100;
        private Powerup[] m_powerups;

        private Canvas m_canvas;

        /// <summary>
        /// One-in-N odds, checked on each playing update, that a random powerup drops. At 60
        /// updates a second, a value of 200 averages one drop every 200/60 ≈ 3.3 seconds.
        /// </summary>
        private int m_powerupChance = 200;

        /// <summary>
        /// Asset name that PrepareRound passes to Level.LoadContent; SetLevel replaces it, and the
        /// change takes effect at the next round preparation.
        /// </summary>
        private string m_levelName = "Levels/Multiplayer/01";

        private int m_numPlayers = 1;
        
        /// <summary>
        /// Created in LoadContent; they stay null until that runs.
        /// </summary>
        private Branorio.Particles.Ripples_PS m_ripples;
        private Branorio.Particles.SwampRipples_PS m_swampRipples;
        private Branorio.Particles.Puff_PS m_puffs;
        private Branorio.Particles.Stars_PS m_stars;
        private Branorio.Particles.Sparkles_PS m_sparkles;

        /// <summary>
        /// Level world 2 uses the swamp ripple system, and every other world uses the standard
        /// ripples.
        /// </summary>
        public Branorio.Particles.ParticleSystem RippleParticles
        {
            get { return 2 != m_level.GetWorld() ? (Branorio.Particles.ParticleSystem)m_ripples : (Branorio.Particles.ParticleSystem)m_swampRipples; }
        }

        public Branorio.Particles.Puff_PS PuffParticles
        {
            get { return m_puffs; }
        }
        
        public Branorio.Particles.Sparkles_PS SparkleParticles
        {
            get { return m_sparkles; }
        }
        
        /// <summary>
        /// Builds one mole, scoreboard and ranking entry per player slot and fills the powerup
        /// pool; textures and particle systems aren't loaded until LoadContent, which Enter calls.
        /// </summary>
        public DiggingGame()
        {
            // Registers this instance as the one that Instance returns, which is how other code
            // reaches the game.
            m_theGame = this;

            m_level = new Level();

            m_moles = new Mole[MoleGame.kMaxPlayers];

            m_scoreboards = new Scoreboard[MoleGame.kMaxPlayers];

            for (int i = 0; i < MoleGame.kMaxPlayers; i++)
            {
                m_moles[i] = new Mole(i);
                // Both rankings start fully populated in player order, so EndRound always has a
                // complete array to sort.
                m_prevRanking[i] = m_moles[i];
                m_scoreRanking[i] = m_moles[i];
                m_scoreboards[i] = new Scoreboard();
            }

            // Starts in the intro phase, with timings in seconds: 1 s intro, 2.5 s summary, 1 s
            // round-end delay and 6 s end screen.
            m_stateTimer = 0.0f;
            m_introDuration = 1.0f;
            m_summaryDuration = 2.5f;
            m_gamePlayState = DiggingGame.GamePlayingState.kIntro;
            m_roundEndDelayDuration = 1.0f;
            m_gameEndDelayDuration = 6.0f;
            m_transitionOutTime = 0.5f;
            m_transitionInTime = 0.5f;
            m_canvas = new Canvas();
            m_endofGame = false;

            m_powerups = new Powerup[kNumPowerups];
            for (int i = 0; i < kNumPowerups; i++)
            {
                m_powerups[i] = new Powerup();
            }


            m_midRoundStatsScreen = new MidRoundStats();

            m_entities = new List<Entity>();

        }

        /// <summary>
        /// Loads shared content, initialises each scoreboard for its player index and creates the
        /// particle systems. The ripple systems feed the underground particle layer and the others
        /// feed the general layer, which decides the pass they draw in.
        /// </summary>
        public void LoadContent()
        {
            Mole.LoadSharedContent(MoleGame.Instance.Resources);
            Powerup.LoadSharedContent();
            HUD.LoadContent();
            Scoreboard.LoadSharedContent();
            for (int i = 0; i < MoleGame.kMaxPlayers; i++)
            {
                m_scoreboards[i].Init(i);
            }
            m_collision.Init();
            m_canvas.Init();
            
                Effects.LoadSharedContent();
                Effects.Init();
            m_midRoundStatsScreen.LoadContent(MoleGame.Instance.Resources);

            m_ripples = new Branorio.Particles.Ripples_PS(MoleGame.Instance, MoleGame.Instance.Content, MoleGame.Instance.UndergroundParticles);
            m_swampRipples = new Branorio.Particles.SwampRipples_PS(MoleGame.Instance, MoleGame.Instance.Content, MoleGame.Instance.UndergroundParticles);
            m_puffs = new Branorio.Particles.Puff_PS(MoleGame.Instance, MoleGame.Instance.Content, MoleGame.Instance.GeneralParticles);
            m_stars = new Branorio.Particles.Stars_PS(MoleGame.Instance, MoleGame.Instance.Content, MoleGame.Instance.GeneralParticles);
            m_sparkles = new Branorio.Particles.Sparkles_PS(MoleGame.Instance, MoleGame.Instance.Content, MoleGame.Instance.GeneralParticles);
        }

        public void Init()
        {
            m_level.Initialize();
        }

        public void SetLevel(string level)
        {
            m_levelName = level;
        }

        public int MaxPlayers
        {
            get { return MoleGame.kMaxPlayers; }
        }

        public int NumPlayers
        {
            get { return m_numPlayers; }
            set { m_numPlayers = value; }
        }

        /// <summary>
        /// Same effect as the NumPlayers setter.
        /// </summary>
        public void SetNumPlaying(int n)
        {
            m_numPlayers = n;
        }


        /// <summary>
        /// Loads content, resets timers and the end-of-game flag, then starts the first intro,
        /// which also prepares the level for the first round.
        /// </summary>
        public void Enter()
        {
            // settings forwards the request to the game, so load content, initialise etc.
            LoadContent();

            for (int i = 0; i < MoleGame.kMaxPlayers; i++)
            {
                m_moles[i].LoadContent();
            }


            m_gameTimer = 0.0f;
            m_stateTimer = 0.0f;
            m_endofGame = false;

            // StartIntro runs before scores are zeroed below; the reset still happens before any
            // round can be scored.
            StartIntro();



            // Each mole's total is cleared, and its scoreboard shows a running counter under
            // first-to-N or bulbs under up-and-down.
            for (int i = 0; i < MoleGame.kMaxPlayers; i++)
            {
                m_moles[i].m_score = 0;

                // set the scoreboard to paint counters or bulbs in multiplayer rounds
                if (Rules.kFirstToN == m_ruleSet)
                {
                    m_scoreboards[i].m_mode = Scoreboard.Mode.kCounter;
                }
                else
                {
                    m_scoreboards[i].m_mode = Scoreboard.Mode.kBulbs;
                }
            }
        }

        /// <summary>
        /// Hides the scoreboards and stats screen at once, without a fade.
        /// </summary>
        public void Exit()
        {
            for (int i = 0; i < MoleGame.kMaxPlayers; i++)
            {
                m_scoreboards[i].ForceInvisible();
            }
            m_midRoundStatsScreen.ForceInvisible();
        }

        /// <summary>
        /// Prepares a fresh round, returns to the intro phase, starts the black fade transition and
        /// lets the stats screen fade away.
        /// </summary>
        private void StartIntro()
        {
            PrepareRound();

            m_gamePlayState = DiggingGame.GamePlayingState.kIntro;

            Transition.Start(Transition.Direction.kOut, Transition.Style.kFade, m_transitionOutTime, Color.Black);
            
            m_midRoundStatsScreen.Hide();
        }

        /// <summary>
        /// Scores the finished round, re-sorts the ranking, records placing stats, saves them,
        /// shows the stats screen and fades into the summary.
        /// </summary>
        private void EndRound()
        {

            // Every mole still alive is deactivated and appended to the death order, so after this
            // loop the survivor holds the last filled slot.
            for (int i = 0; i < MoleGame.kMaxPlayers; i++)
            {
                if (Mole.State.kNotPlaying != m_moles[i].m_state
                    && Mole.State.kDead != m_moles[i].m_state)
                {
                    m_moles[i].DeactivatePowerup();
                    InformOfDeath(m_moles[i]);
                }
            }

            switch (m_ruleSet)
            {

                // First-to-N totals player points until the game's over
                // Every round's winner gets a point
                case DiggingGame.Rules.kFirstToN:
                    {
                        // Every playing survivor gains one point, and any playing mole whose total
                        // reaches the target ends the game and sets the win banner. For example,
                        // with a target of 5, a survivor on 4 moves to 5 and wins.
                        for (int m = 0; m < MoleGame.kMaxPlayers; m++)
                        {
                            if (Mole.State.kNotPlaying != m_moles[m].m_state)
                            {
                                if (Mole.State.kDead != m_moles[m].m_state)
                                {
                                    m_moles[m].m_scoreForLastRound = 1;
                                    m_moles[m].m_score++;
                                    m_moles[m].MyStats.TotalPoints++;
                                    m_scoreboards[m].Update(0.0f);
                                    StarBurst(m_scoreboards[m].m_center);

                                }

                                if (m_moles[m].m_score >= m_targetScore)
                                {
                                    // The banner name uses the one-based player number, so
                                    // PlayerID 0 loads win_player1.
                                    m_winTexture = 
                                        MoleGame.Instance.Resources.LoadTexture2D("Frontend/win_player" + (m_moles[m].PlayerID + 1));
                                    m_moles[m].MyStats.GamesWon++;
                                    m_endofGame = true;
                                }
                            }
                        }
                    }
                    break;

                // Up-and-down scores each player based on his death order in the round; 
                // each death gives different numbers of points
                case DiggingGame.Rules.kUpAndDown:
                    {
                        // Slot i takes m_uad_scores[3 - i], and the total is then clamped to
                        // 0..target. With a target of 5, the first to die on 1 drops to -1 and
                        // clamps to 0, while a survivor on 4 rises to 6, clamps to 5 and wins.
                        for (int i = 0; i < MoleGame.kMaxPlayers; i++)
                        {
                            if (Mole.State.kNotPlaying != m_deathOrder[i].m_state)
                            {
                                m_deathOrder[i].m_scoreForLastRound = m_uad_scores[3 - i];

                                m_deathOrder[i].m_score += m_uad_scores[3 - i];

                                m_deathOrder[i].m_score = MathHelper.Clamp(m_deathOrder[i].m_score, 0, m_targetScore);
                                if (Mole.State.kDead != m_deathOrder[i].m_state)
                                {
                                    if (m_deathOrder[i].m_score >= m_targetScore)
                                    {
                                        m_deathOrder[i].MyStats.GamesWon++;

                                        m_winTexture =
                                            MoleGame.Instance.Resources.LoadTexture2D("Frontend/win_player" + (m_deathOrder[i].PlayerID + 1));
                                        
                                        m_endofGame = true;
                                    }
                                }
                                else if (m_deathOrder[i].m_score >= m_targetScore) // someone's gone and died just _before_ reaching 5
                                {
                                    // A dead mole is held one point below the target. For example,
                                    // with a target of 5, a slot-2 mole on 4 earns +1 and reaches
                                    // 5 but is set back to 4.
                                    m_deathOrder[i].m_score = m_targetScore - 1;
                                }
                            }

                            // Scoreboards are refreshed by slot index i, independent of the death
                            // order.
                            m_scoreboards[i].Update(0.0f);
                        }
                        // Stars burst over the scoreboard of the mole in the final death slot, the
                        // round's survivor.
                        StarBurst(m_scoreboards[m_deathOrder[3].PlayerID].m_center);
                    }
                    break;

            }

            // snapshot the ranking
            for (int i = 0; i < MoleGame.kMaxPlayers; i++)
            {
                m_prevRanking[i] = m_scoreRanking[i];
            }

            // who won?
            Mole prevWinner = m_scoreRanking[0];

            // sort the ranking by score
            for (int i = 0; i < MoleGame.kMaxPlayers; i++)
            {
                // Bubble sort into descending score over the three neighbouring pairs of the first
                // four slots, which leaves the highest score at index 0. Only strictly lower
                // scores are swapped, so tied moles keep their previous relative order.
                for (int j = 0; j < 3; j++)
                {
                    if (m_scoreRanking[j].m_score < m_scoreRanking[j + 1].m_score)
                    {
                        Mole swap = m_scoreRanking[j + 1];
                        m_scoreRanking[j + 1] = m_scoreRanking[j];
                        m_scoreRanking[j] = swap;
                    }
                }
            }

            // did someone knock off 1st place?
            if (prevWinner != m_scoreRanking[0])
            {
                // Because ties never swap, a leader who is merely equalled keeps slot 0 and isn't
                // counted as knocked off.
                prevWinner.MyStats.TimesKnockedOff1stPlace++;
            }
            
            // calculate the new placings based on scores
            int placings = 0;

            // Equal scores share a placing, and each new score takes the next number without gaps:
            // scores 5, 3, 3, 1 give ranks 0, 1, 1, 2. RankingPositionCount is incremented at the
            // slot index instead, so the two tied moles count positions 1 and 2.
            m_scoreRanking[0].m_overallGameRank = placings;
            m_scoreRanking[0].MyStats.RankingPositionCount[0]++;

            for (int i = 1; i < MoleGame.kMaxPlayers; i++)
            {
                if (m_scoreRanking[i].m_score != m_scoreRanking[i - 1].m_score)
                {
                    placings++;
                }
                m_scoreRanking[i].m_overallGameRank = placings;
                m_scoreRanking[i].MyStats.RankingPositionCount[i]++;
            }

            // Runs after the ranking counters change, so the saved stats include this round.
            SaveData();

            m_midRoundStatsScreen.Show();

            // transition to the summary
            Transition.Colour = Color.Black;
            Transition.Start(Transition.Direction.kIn, Transition.Style.kFade, m_transitionInTime, Color.Black, null);
        }

        /// <summary>
        /// Loads the level, resets collision, canvas, moles, death order and powerups, and
        /// reactivates every entity for the new round.
        /// </summary>
        private void PrepareRound()
        {
            // add the inhabitants
            if (m_level.LoadContent(m_levelName))
            {
                for (int i = 0; i < MoleGame.kMaxPlayers; i++)
                {
                    m_entities.Add(m_moles[i]);
                }
            }
            // The music cue is named by world number, so world 2 plays music02.
            string musicCue = "music0" + m_level.GetWorld();
            MoleGame.Instance.SetMusic(musicCue);
            
            m_collision.Clear();
            m_canvas.Clear();

            for (int i = 0; i < MoleGame.kMaxPlayers; i++)
            {
                m_moles[i].Initialize(m_level);
                m_deathOrder[i] = null;
            }

            // Non-playing moles take the lowest death slots, which the up-and-down loop skips, so
            // live moles land in the higher-scoring slots. With two players, slots 0 and 1 hold
            // the absent moles, the first death gets +1 in slot 2 and the survivor gets +2 in slot
            // 3.
            m_nextDeathPointer = 0;
            for (int i = 0; i < MoleGame.kMaxPlayers; i++)
            {
                if (Mole.State.kNotPlaying == m_moles[i].m_state)
                {
                    // inform this guy of his certain death
                    InformOfDeath(m_moles[i]);
                }
            }

            for (int i = 0; i < kNumPowerups; i++)
            {
                m_powerups[i].Kill();
            }

            for (int i = 0; i < m_entities.Count; i++)
            {
                m_entities[i].m_active = true;
            }

            MoleGame.Instance.LoadingIcon.m_drawMe = false;

            // force some garbage collection now, so we don't hit it later 
            System.GC.Collect();

            // Outside trial mode, once total game time passes nine minutes (540 s), kBuyMe is
            // unlocked for the first playing mole only, because of the break.
            if (!Guide.IsTrialMode)
            {
                if (MoleGame.Instance.GameTime.TotalGameTime.TotalSeconds > 9 * 60)
                {
                    // this joyous occasion must be Awarded

                    for (int i = 0; i < MoleGame.kMaxPlayers; i++)
                    {
                        if (Mole.State.kNotPlaying != m_moles[i].m_state)
                        {
                            Awards.Unlock(Awards.AwardName.kBuyMe, m_moles[i]);
                            break;
                        }
                    }
                }
            }
        }

        private void StartRound() { }

        /// <summary>
        /// Stops every mole and jumps straight to the summary phase with a fresh timer. When the
        /// summary expires, Update starts another intro or, if the game has been won, the end
        /// screen.
        /// </summary>
        public void RestartRound()
        {
            for (int i = 0; i < MoleGame.kMaxPlayers; i++)
            {
                m_moles[i].Stop();
            }

            m_stateTimer = 0.0f;
            m_gamePlayState = GamePlayingState.kSummary;
        }

        /// <summary>
        /// Records a mole at the next free death slot; once every slot is filled, further calls
        /// return without recording anything.
        /// </summary>
        public void InformOfDeath(Mole mole)
        {
            int check = 0;

            // is this guy already known on our death list?
             if (m_nextDeathPointer >= MoleGame.kMaxPlayers)
             {
                 check++;
                 return;
             }
             
             for (int i = 0; i < MoleGame.kMaxPlayers; i++)
            {
                if (m_deathOrder[i] == mole)
                {
                    check++;
                }
            }

            m_deathOrder[m_nextDeathPointer] = mole;
            m_nextDeathPointer++;
        }

        // am I holding onto the lead out of all the leaders?
        public bool IsWinning(Mole mole)
        {
            // Ties for the top score count as winning, and a score of zero never does, so nobody
            // leads before the first point is scored.
            return mole.m_score != 0 && m_scoreRanking[0].m_score == mole.m_score;
        }


        /// <summary>
        /// Outside trial mode, writes each mole's Stats as XML to its own file in the storage
        /// container. If no device has been chosen, it only asks for one, and this round's stats
        /// aren't written.
        /// </summary>
        private void SaveData()
        {
            if (Guide.IsTrialMode)
            {
                return;
            }

            StorageDevice device = MoleGame.Instance.StorageDeviceMan.Device;
            if (null == device)
            {
                MoleGame.Instance.StorageDeviceMan.PromptForDevice();
            }

            if (null != device)
            {
                StorageContainer container = device.OpenContainer("HolyMoley");

                for (int i = 0; i < MoleGame.kMaxPlayers; i++)
                {
                    // One file per player slot, starting at MoleStats_0.xml; each existing file is
                    // deleted and created again, so it's always written whole.
                    string path = System.IO.Path.Combine(container.Path, "MoleStats_" + i + ".xml");

                    // delete the old one first because it's a bugger to amend it and there's 4 of them
                    if (System.IO.File.Exists(path))
                    {
                        System.IO.File.Delete(path);
                    }

                    // (re-)create a new file
                    System.IO.FileStream file_write = System.IO.File.Create(path);

                    // create a serialiser to serialise the data
                    System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(Stats));

                    // serializer writes to the stream file_write
                    serializer.Serialize(file_write, m_moles[i].m_stats);

                    // The stream is closed before the container is disposed, so the file is
                    // complete when storage is committed.
                    file_write.Close();
                }

                // Dispose of the container to save the seriazlied objects to storage
                container.Dispose();
            }

        }

        /// <summary>
        /// Reads back each slot's XML stats file if it exists; slots without a file keep their
        /// current stats, and nothing happens when no storage device is set.
        /// </summary>
        public void LoadData()
        {
            StorageDevice device = MoleGame.Instance.StorageDeviceMan.Device;
            if (null != device)
            {
                StorageContainer container = device.OpenContainer("HolyMoley");

                for (int i = 0; i < MoleGame.kMaxPlayers; i++)
                {
                    string path = System.IO.Path.Combine(container.Path, "MoleStats_" + i + ".xml");

                    if (System.IO.File.Exists(path))
                    {
                        // create a drag net of sorts
                        System.IO.FileStream file_read = System.IO.File.OpenRead(path);

                        // create a serialiser to serialise the data
                        System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(Stats));

                        // sit on the bank and drag the parcel in...
                        m_moles[i].m_stats = (Stats)serializer.Deserialize(file_read);

                        file_read.Close();
                    }
                }

                container.Dispose();
            }
        }
        
        /// <summary>
        /// Every frame in every phase, advances the level, entities, scoreboards, canvas and
        /// collision and re-sorts entities for drawing. It then runs the current phase's logic and
        /// finishes with awards, effects and the stats screen.
        /// </summary>
        public void Update(float deltaTime)
        {
            m_gameTimer += deltaTime;

            m_level.Update(deltaTime);

            for (int i = 0; i < m_entities.Count; i++)
            {
                m_entities[i].Update(deltaTime);
            }

            for (int i = 0; i < MoleGame.kMaxPlayers; i++)
            {
                m_scoreboards[i].Update(deltaTime);
            }

            // Sorting after the entity updates means drawing uses this frame's positions.
            DepthSortEntities();

            m_canvas.Update(deltaTime);

            m_collision.Update(deltaTime);

            // The timer advances before the switch, so each phase's check includes this frame's
            // time.
            m_stateTimer += deltaTime;

            switch (m_gamePlayState)
            {

                // After the 1 s intro, play begins.
                case DiggingGame.GamePlayingState.kIntro:
                {
                    if (m_stateTimer > m_introDuration)
                    {
                        m_stateTimer = 0.0f;
                        m_gamePlayState = DiggingGame.GamePlayingState.kPlaying;
                        StartRound();
                    }
                }
                break;
                
                case DiggingGame.GamePlayingState.kPlaying:
                {
                    // Ends the round once one or no moles remain alive; the pause check below only
                    // responds to playing, non-waiting, non-AI moles pressing Start.
                    UpdateMultiPlayer(deltaTime);

                    // any human player may pause the game
                    for (int i = 0; i < MoleGame.kMaxPlayers; i++)
                    {
                        if (Mole.State.kNotPlaying != m_moles[i].m_state
                            && !m_moles[i].m_waitingToPlay
                            && !m_moles[i].m_ai.Active
                            && Branorio.Input.Pressed(i, Branorio.Input.ButtonId.kStart))
                        {
                            UI.PauseMenu.Show(m_moles[i]);
                        }
                    }

                    // damn powerups
                    for (int i = 0; i < kNumPowerups; i++)
                    {
                        // Every pool entry is updated and offered to each playing mole, whatever
                        // the entry's state.
                        m_powerups[i].Update(deltaTime);
                        for (int j = 0; j < MoleGame.kMaxPlayers; j++)
                        {
                            if (Mole.State.kNotPlaying != m_moles[j].m_state)
                            {
                                m_powerups[i].TryToCollect(m_moles[j]);
                            }
                        }
                    }
                }
                break;


                case DiggingGame.GamePlayingState.kEndRound:
                {

                    // Passing zero makes UpdateMultiPlayer return at once, so no round-end check,
                    // award or powerup drop runs during this delay.
                    UpdateMultiPlayer(0.0f);

                    // debounce a bit here so that points have time to be processed etc.
                    if (m_stateTimer > m_roundEndDelayDuration)
                    {
                        m_stateTimer = 0.0f;
                        m_gamePlayState = DiggingGame.GamePlayingState.kSummary;

                        // The state is already kSummary when EndRound runs, so the summary timer
                        // starts from zero with the stats screen.
                        EndRound();
                    }
                }
                break;

                case DiggingGame.GamePlayingState.kSummary:
                {
                    // When the summary expires, award progress is credited to the first playing
                    // mole only, with the world and level ids passed zero-based.
                    if (m_stateTimer > m_summaryDuration)
                    {
                        // update some progress first (only the current player) - here, because it's where we lose diegetic context
                        {
                            for (int i = 0; i < MoleGame.kMaxPlayers; i++)
                            {
                                if (Mole.State.kNotPlaying != m_moles[i].m_state)
                                {
                                    Awards.m_awardProgress.PlayRound(m_moles[i]);
                                    {
                                        Awards.m_awardProgress.PlayLevel(m_level.GetWorld() - 1, m_level.GetId() - 1, m_moles[i]);
                                    }
                                    break;
                                }
                            }
                        }

                        m_stateTimer = 0.0f;

                        // A won game hides the stats screen and scoreboards, stops the music,
                        // plays applause and fades out; otherwise the next round's intro starts.
                        if (m_endofGame)
                        {
                            m_gamePlayState = DiggingGame.GamePlayingState.kEndGame;

                            m_midRoundStatsScreen.Hide();

                            for (int i = 0; i < MoleGame.kMaxPlayers; i++)
                            {
                                m_scoreboards[i].m_drawMe = false;
                            }

                            MoleGame.Instance.StopMusic();
                            
                            Cue cue = MoleGame.Instance.SoundBank.GetCue("applause");
                            cue.Play();
                            
                            Transition.Start(Transition.Direction.kOut, Transition.Style.kFade, m_transitionOutTime, Color.Black);
                        }
                        else
                        {
                            StartIntro();
                        }

                    }

                }
                break;
                    
                case DiggingGame.GamePlayingState.kEndGame:
                {
                    // After 6 s on the end screen, control returns to the frontend with a white
                    // fade that shows the win banner.
                    if (m_stateTimer > m_gameEndDelayDuration)
                    {

                        MoleGame.Instance.SetState(MoleGame.GameState.kFrontend);

                        Transition.Colour = Color.White;
                        Transition.Start(Transition.Direction.kOut, Transition.Style.kFade, m_transitionInTime, Color.White, m_winTexture);

                    }
                }
                break;

            }

            Awards.Update(deltaTime);
            Effects.Update(deltaTime);

            // Update calls this at the end of every frame to advance the stats screen's fade.
            UpdateInputBlocked(deltaTime);
        }

        public void UpdateInputBlocked(float deltaTime)
        {
            m_midRoundStatsScreen.Update(deltaTime);
        }

        // for depth sorting, use a bubble sort.
        // worst case = N^2, best case = N - which, this sort being semi-stable, will almost always be happening 
        // so, not that bad.
        private void DepthSortEntities()
        {
            // Sorts by ascending Y so entities lower on screen come later in the list and are
            // drawn over those above them; only strictly greater Y swaps, so entities with equal Y
            // keep their order.
            for (int i = 0; i < m_entities.Count; i++)
            {
                for (int j = 0; j < m_entities.Count - 1; j++)
                {
                    if (m_entities[j].m_pos.Y > m_entities[j + 1].m_pos.Y)
                    {
                        Entity e = m_entities[j + 1];
                        m_entities[j + 1] = m_entities[j];
                        m_entities[j] = e;
                    }
                }
            }
        }

        /// <summary>
        /// Drops the requested type into the first dead pool entry and returns it, or returns null
        /// when every entry is in use.
        /// </summary>
        public Powerup DropPowerup(Powerup.Type ptype, bool bombsOK)
        {
            for (int i = 0; i < kNumPowerups; i++)
            {
                if (Powerup.State.kDead == m_powerups[i].m_state)
                {
                    // drop it!
                    m_powerups[i].Drop(ptype, bombsOK);
                    return m_powerups[i];
                }
            }

            return null; // no more pickies
        }

        /// <summary>
        /// Drops with bombsOK set to false.
        /// </summary>
        public Powerup DropPowerup(Powerup.Type ptype)
        {
            return DropPowerup(ptype, false);
        }

        /// <summary>
        /// Puffs use 20 particles at radius 5 with speed 20; stars use 150 at 30 and 200; sparkles
        /// use 5 at 32 and 20.
        /// </summary>
        public void DoPuff(Vector2 pos)
        {
            ParticleBurst(m_puffs, pos, 20, 5.0f, 20.0f);
        }

        public void StarBurst(Vector2 pos)
        {
            ParticleBurst(m_stars, pos, 150, 30.0f, 200.0f);
        }

        public void Sparkle(Vector2 pos)
        {
            ParticleBurst(m_sparkles, pos, 5, 32.0f, 20.0f);
        }

        /// <summary>
        /// Each particle gets a random direction built from x and y in -0.5..0.5 and normalised.
        /// Its velocity is that direction times velMul, and it spawns at pos plus the direction
        /// times spawnradius, so particles start on a circle and fly outward. For example,
        /// direction (0.6, 0.8) with radius 30 and velMul 200 spawns at pos+(18, 24) moving at
        /// (120, 160).
        /// </summary>
        public void ParticleBurst(Branorio.Particles.ParticleSystem system, Vector2 pos, int number, float spawnradius, float velMul)
        {
            // calculate an offset perimeter point to commence the subsequent burst about
            for (int i = 0; i < number; i++)
            {
                Vector3 burstDir = new Vector3(
                    (float)(ms_rand.NextDouble() - 0.5),
                    (float)(ms_rand.NextDouble() - 0.5),
                    0.0f);
                burstDir.Normalize();
                Vector3 vel = burstDir;
                vel *= velMul;

                burstDir *= spawnradius;
                burstDir.X += pos.X;
                burstDir.Y += pos.Y;

                system.AddParticle(burstDir, vel);
            }
        }

        /// <summary>
        /// During play, grants kMP30Seconds to the first playing mole after 30 s in the phase,
        /// switches to kEndRound once one or no moles are alive, and may drop powerups.
        /// </summary>
        private void UpdateMultiPlayer(float dt)
        {
            if (dt <= 0.0f)
            {
                return;
            }
            if (m_stateTimer > 30.0f)
            {
                for (int i = 0; i < MoleGame.kMaxPlayers; i++)
                {
                    if (Mole.State.kNotPlaying != m_moles[i].m_state)
                    {
                        Awards.Unlock(Awards.AwardName.kMP30Seconds, m_moles[i]);
                        break;
                    }
                }
            }

            // count remaining players
            int numPlaying = 0;
            for (int i = 0; i < MoleGame.kMaxPlayers; i++)
            {
                if (Mole.State.kNotPlaying != m_moles[i].m_state)
                {
                    if (Mole.State.kDead != m_moles[i].m_state)
                    {
                        numPlaying++;
                    }
                }
            }
            // The round also ends with zero moles alive; the state timer restarts for the
            // round-end delay.
            if (numPlaying <= 1)
            {
                m_stateTimer = 0.0f;
                m_gamePlayState = GamePlayingState.kEndRound;
            }

            // drop some powerups
            if (ms_rand.Next(m_powerupChance) == 0)
            {
                DropPowerup(Powerup.Type.kRandom);
            }
            // While held, each numpad key drops its powerup type on every playing update, as long
            // as the pool has dead entries.
            if (Keyboard.GetState().IsKeyDown(Keys.NumPad1))
            {
                DropPowerup(Powerup.Type.kSpeedUp);
            }
            if (Keyboard.GetState().IsKeyDown(Keys.NumPad2))
            {
                DropPowerup(Powerup.Type.kSpeedDown);
            }
            if (Keyboard.GetState().IsKeyDown(Keys.NumPad3))
            {
                DropPowerup(Powerup.Type.kHolyMoly);
            }
            if (Keyboard.GetState().IsKeyDown(Keys.NumPad4))
            {
                DropPowerup(Powerup.Type.kInvincible);
            }
            if (Keyboard.GetState().IsKeyDown(Keys.NumPad5))
            {
                DropPowerup(Powerup.Type.kConversion);
            }
            if (Keyboard.GetState().IsKeyDown(Keys.NumPad6))
            {
                DropPowerup(Powerup.Type.kBomb);
            }
            if (Keyboard.GetState().IsKeyDown(Keys.NumPad7))
            {
                DropPowerup(Powerup.Type.kBombsAway);
            }
            if (Keyboard.GetState().IsKeyDown(Keys.NumPad8))
            {
                DropPowerup(Powerup.Type.kQuestionMark);
            }
            if (Keyboard.GetState().IsKeyDown(Keys.NumPad9))
            {
                DropPowerup(Powerup.Type.kRandom, false);
            }

        }

        public void DrawCollision()
        {
            for (int i = 0; i < MoleGame.kMaxPlayers; i++)
            {
                m_moles[i].DrawCollision();
            }
        }

        /// <summary>
        /// Draws in layers under the camera matrix: terrain, underground particles, the moles'
        /// underground parts, the level background, entity backgrounds, canvas, entities, powerups,
        /// entity foregrounds, effects, the level foreground, collision and finally the win banner.
        /// </summary>
        public void Draw()
        { 
            SpriteBatch sb = MoleGame.Instance.m_spriteBatch;

            MoleGame.Instance.GraphicsDevice.Clear(Color.Black);

            // underground level from terrain textures
            sb.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, null, null, null, null, MoleGame.ms_cameraMatrix);
            {
                m_level.DrawUnderground(sb);
            }
            // Ending the batch here lets the underground particles draw over the terrain but under
            // everything in the next batch.
            sb.End();

            // ripples look a bit weird if drawn on top of dirt like a sprite...
            MoleGame.Instance.DrawUndergroundParticles();

            sb.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, null, null, null, null, MoleGame.ms_cameraMatrix);
            {
                // our fine friends tunnelling away
                for (int i = 0; i < MoleGame.kMaxPlayers; i++)
                {
                    m_moles[i].DrawUnderground(sb);
                }

                // draw the level. This needs to draw background tiles and background sprites i.e. grass on top of dirt,
                // but also needs to draw foreground sprites, so it's done in two stages, interposed with entitiy paintings

                m_level.DrawBackground(sb);

                for (int i = 0; i < m_entities.Count; i++)
                {
                    m_entities[i].DrawBackground(sb);
                }

                m_canvas.Draw(sb);

                for (int i = 0; i < m_entities.Count; i++)
                {
                    m_entities[i].Draw(sb);
                }


                for (int i = 0; i < kNumPowerups; i++)
                {
                    m_powerups[i].Draw(sb);
                }


                for (int i = 0; i < m_entities.Count; i++)
                {
                    m_entities[i].DrawForeground(sb);
                }

                Effects.Draw(sb);

                m_level.DrawForeground(sb);
                
                m_collision.Draw(sb);

                // The banner is drawn last in the batch so it covers the whole level during
                // kEndGame.
                if (m_gamePlayState == DiggingGame.GamePlayingState.kEndGame)
                {
                    if (null != m_winTexture)
                    {
                        sb.Draw(m_winTexture, Vector2.Zero, new Color(255, 255, 255, 255));
                    }
                }
            }
            sb.End();

        }

        // Mirror addressing for texture sampling in the post-transition batch.
        static SamplerState ms_mirrorSampler = new SamplerState { AddressU = TextureAddressMode.Mirror, AddressV = TextureAddressMode.Mirror };

        /// <summary>
        /// Runs after the transition pass: it draws the scoreboards and stats screen in a deferred
        /// batch with mirror addressing, then draws the general particles on top.
        /// </summary>
        public void DrawPostTransition()
        {

            // draw the scoreboard on top of transitions and particles
            SpriteBatch sb = MoleGame.Instance.m_spriteBatch;
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, ms_mirrorSampler, null, null);
            {

                for (int i = 0; i < MoleGame.kMaxPlayers; i++)
                {
                    m_scoreboards[i].Draw(sb);
                }
                m_midRoundStatsScreen.Draw(sb);
            }
            sb.End();
            
            MoleGame.Instance.DrawParticles();

        }


    }
}
