/*
 * Tracks award progress for the local player and stores it as XML in a storage container. Game
 * events call the AwardProgress counters (PlayLevel, HitBomb, Drown, PlayRound). When a counter
 * reaches its threshold it calls Awards.Unlock, which sets the collected flag on the shared
 * Awards.m_awardProgress, queues a notification and saves. Awards.LoadData must run before any
 * unlock or IsLocked check, because those read m_awardProgress. LoadContent must run before Update
 * shows a notification, because Update uses m_customTex. Update shows queued awards one at a time,
 * each after the previous notification has faded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;

namespace Moles
{
    /// <summary>
    /// XmlSerializer writes the public fields and needs the public parameterless constructor below.
    /// </summary>
    [Serializable]
    public class AwardProgress
    {
        public bool[] m_awardCollected;
        public int m_roundsPlayed;
        public int m_bombsHit;
        public int m_drownedMoles;
        public bool[] m_levelPlayed;

        public AwardProgress()
        {
            m_roundsPlayed = 0;
            m_bombsHit = 0;
            m_drownedMoles = 0;

            // One collected flag per AwardName value, indexed by the enum's integer value.
            m_awardCollected = new bool[(int)Awards.AwardName.kNumAwards];
            for (int i = 0; i < (int)Awards.AwardName.kNumAwards; ++i)
            {
                m_awardCollected[i] = false;
            }

            // One flag per level slot. PlayLevel indexes it as world * 6 + level, so the result
            // must fall in 0 to 23; for example, world 2, level 3 gives 15.
            m_levelPlayed = new bool[24];
            for (int i = 0; i < 24; ++i)
            {
                m_levelPlayed[i] = false;
            }
        }

        public void PlayLevel(int world, int level, Mole mole)
        {
            // Once the award is collected, nothing more is recorded or saved. This guard reads
            // this instance's flags, while Unlock sets the flags on Awards.m_awardProgress, so the
            // two agree only when this object is that shared instance.
            if (m_awardCollected[(int)Awards.AwardName.kAllLevels])
            {
                return;
            }

            m_levelPlayed[(world * 6) + level] = true;

            // Do we have them all?
            bool all = true;
            // Scans every slot on each call and stops at the first unplayed level.
            for (int i = 0; i < 24; ++i)
            {
                if (!m_levelPlayed[i])
                {
                    all = false;
                    break;
                }
            }

            // Awesome, they're all played :D
            if (all)
            {
                Awards.Unlock(Awards.AwardName.kAllLevels, mole);
            }

            // Saves after every call that gets past the guard, even when no award unlocks.
            AwardProgress.Save(this);
        }

        public void HitBomb(Mole mole)
        {
            if (m_awardCollected[(int)Awards.AwardName.k3Bombs])
            {
                return;
            }

            m_bombsHit++;

            // An exact match, so Unlock is requested as the count reaches three; the guard above
            // stops counting once the flag is set.
            if (m_bombsHit == 3)
            {
                Awards.Unlock(Awards.AwardName.k3Bombs, mole);
            }

            AwardProgress.Save(this);
        }

        public void Drown(Mole mole)
        {
            if (m_awardCollected[(int)Awards.AwardName.kOxygen])
            {
                return;
            }

            m_drownedMoles++;

            // Likewise, Unlock is requested when the fifth drowning is counted.
            if (m_drownedMoles == 5)
            {
                Awards.Unlock(Awards.AwardName.kOxygen, mole);
            }

            AwardProgress.Save(this);
        }

        public void PlayRound(Mole mole)
        {
            // Only the 200-round award stops the counting. Between 10 and 199 rounds, kMP10Games
            // is requested again every round, and Unlock ignores the repeat because its flag is
            // already set.
            if (m_awardCollected[(int)Awards.AwardName.k200Rounds])
            {
                return;
            }

            m_roundsPlayed++;

            if (m_roundsPlayed >= 10)
            {
                Awards.Unlock(Awards.AwardName.kMP10Games, mole);
            }

            if (m_roundsPlayed >= 200)
            {
                Awards.Unlock(Awards.AwardName.k200Rounds, mole);
            }

            AwardProgress.Save(this);
        }

        // Deserialize object and return it.
        public static AwardProgress Load()
        {
            // Returns null when there is no storage device or no saved file; LoadData substitutes
            // a fresh instance in that case.
            AwardProgress result = null;
            StorageDevice device = MoleGame.Instance.StorageDeviceMan.Device;

            if (device != null)
            {
                // The container is disposed after the read, so each load opens and closes it
                // again.
                StorageContainer container = device.OpenContainer("HolyMoley");
                string filename = Path.Combine(container.Path, "AwardProgress.xml");

                if (File.Exists(filename))
                {
                    FileStream stream = File.OpenRead(filename);

                    XmlSerializer serializer = new XmlSerializer(typeof(AwardProgress));

                    result = (AwardProgress)serializer.Deserialize(stream);

                    stream.Close();
                }
                container.Dispose();
            }
            return result;
        }

        // Serialize our object into AwardProgress.xml
        public static void Save(AwardProgress APToSave)
        {
            // Don't save in trial mode!
            if (Guide.IsTrialMode)
            {
                return;
            }

            if (APToSave == null)
            {
                return;
            }

            // With no storage device the save does nothing, and progress stays only in memory.
            StorageDevice device = MoleGame.Instance.StorageDeviceMan.Device;

            if (device != null)
            {
                StorageContainer container = device.OpenContainer("HolyMoley");
                string filename = Path.Combine(container.Path, "AwardProgress.xml");

                // Deletes any existing file first, so File.Create writes a new document rather
                // than leaving old bytes behind.
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }

                FileStream stream = File.Create(filename);
                XmlSerializer serializer = new XmlSerializer(typeof(AwardProgress));
                serializer.Serialize(stream, APToSave);
                stream.Close();
                container.Dispose();
            }
        }
    }

    /// <summary>
    /// Static tables of award text and icons, plus the shared progress and the notification queue;
    /// all of its state is static.
    /// </summary>
    class Awards
    {
        // Enumeration
        public enum AwardName
        {
            /// <summary>
            /// Each value's integer indexes ms_awardTitle, ms_awardTexture, m_customTex and
            /// m_awardCollected, so entries must stay in the same order in every table. kCollectAll
            /// must stay just before kNumAwards, because Unlock's all-collected scan stops one
            /// short of kNumAwards.
            /// </summary>
            kMP10Games = 0,         // 10 passes through the game
            kMP30Seconds,           // Stay alive for 30 secs
            kQuadSpeed,             // Get to 4x speed
            kWetMole,               // I died...
            kHoleyMoley,            // In a hole...
            kSlowlyMoley,           // Slowly...
            kOxygen,                // Drown 5 moles
            kAllLevels,             // 6 levels from every world
            k200Rounds,             // Play 200 rounds
            k3Bombs,                // Hit 3 bombs
            kBuyMe,                 // Download the game
            kCollectAll,            // The rest of them
            /// <summary>
            /// Its value, 12, is the number of awards and sizes each per-award array.
            /// </summary>
            kNumAwards,             // Not a name
        };

        /// <summary>
        /// One row per award, in enum order. Column 0 is the notification title and column 1 is its
        /// description.
        /// </summary>
        public static string[,] ms_awardTitle = 
        {
            // 10 Times!
            {"10 Times", "Play 10 Rounds"},
            // Still Alive…
            {"Still Alive", "Stay alive for 30s"},
            // XXXX
            {"XXXX", "Get up to 4x Speed"},
            // Wet Mole Smell...
            {"Wet Mole Smell", "Went for a swim"},
            // Holey Moley!
            {"Holey Moley", "Fell down a hole"},
            // Slowly Moley...
            {"Slowly Moley", "Collect 2 speed downs"},
            // Oxygen!
            {"Oxygen", "Drown 5 Moles"},
            // Underground
            {"Underground", "Play every level"},
            // 200!
            {"200", "Play 200 Rounds"},
            // Boom!
            {"Boom", "Hit 3 bombs"},
            // Buy Molar!
            {"Buy Molar", "Buy the Game"},
            // Pokey Mole!
            {"Pokey Mole", "Get all the Awards"},
        };

        /// <summary>
        /// Texture asset names in enum order, loaded from the Frontend/Awards/ folder by
        /// LoadContent.
        /// </summary>
        public static string[] ms_awardTexture = 
        {
            // 10 Times!
            "10Rounds",
            // Still Alive…
            "stayAlive",
            // XXXX
            "4Speed",
            // Wet Mole Smell...
            "wetMole",
            // Holey Moley!
            "fellDownHole",
            // Slowly Moley...
            "2SpeedDowns",
            // Oxygen!
            "oxygen",
            // Underground
            "underground",
            // 200!
            "playXXXLevels",
            // Boom!
            "boom",
            // Buy Molar!
            "buyGame",
            // Pokey Mole!
            "pokeyMole",

        };

        /// <summary>
        /// Award icons indexed by award, filled by LoadContent and read by Update.
        /// </summary>
        public static Texture2D[] m_customTex;

        public static AwardProgress m_awardProgress;

        // Notifications
        static List<AwardName> m_queue = new List<AwardName>();

        public static void Init()
        {
        }

        public static void Save()
        {
            AwardProgress.Save(m_awardProgress);
        }

        public static void LoadData()
        {
            // Keeps stored progress when present; otherwise it starts with every flag false and
            // every counter at zero. The save that follows writes the file on first run.
            AwardProgress stored = AwardProgress.Load();

            if (stored != null)
            {
                m_awardProgress = stored;
            }
            else
            {
                m_awardProgress = new AwardProgress();
            }
            AwardProgress.Save(m_awardProgress);
        }

        public static void LoadContent(ResourceManager rm)
        {
            // Requires ms_awardTexture to hold at least kNumAwards names.
            m_customTex = new Texture2D[(int)AwardName.kNumAwards];

            for (int i = 0; i < (int)AwardName.kNumAwards; ++i)
            {
                m_customTex[i] = rm.LoadTexture2D("Frontend/Awards/" + ms_awardTexture[i]);
            }
        }

        public static void Unlock(AwardName award, Mole mole)
        {
            // I'm an AI
            if (mole.m_ai.Active)
            {
                // Moles driven by AI never earn awards.
                return;
            }

            int awardInt = (int)award;

            // A repeat unlock skips this block, so each award is queued and saved only once.
            if (!m_awardProgress.m_awardCollected[awardInt])
            {
                m_queue.Add(award);

                m_awardProgress.m_awardCollected[awardInt] = true;

                AwardProgress.Save(m_awardProgress);
            }

            // kCollectAll is excluded here, so the recursive call below goes at most one level
            // deep.
            if (award != AwardName.kCollectAll)
            {
                // Collected them all?
                bool all = true;
                // Checks indices 0 through 10, which is every award except kCollectAll.
                for(int i = 0; i < (int)(AwardName.kNumAwards - 1); ++i)
                {
                    if (m_awardProgress.m_awardCollected[i] == false)
                    {
                        all = false;
                        break;
                    }
                }

                if (all)
                {
                    Unlock(AwardName.kCollectAll, mole);
                }
            }
        }

        public static void Update(float dt)
        {
            // Shows the oldest queued award only once the notification's alpha has dropped to zero
            // or below, so awards earned together appear one after another.
            if (m_queue.Count != 0 && MoleGame.Instance.m_notification.Alpha <= 0.0f)
            {
                int awardInt = (int)m_queue[0];
                MoleGame.Instance.m_notification.Show(ms_awardTitle[awardInt, 0], ms_awardTitle[awardInt, 1], m_customTex[awardInt]);
                m_queue.RemoveAt(0);
            }
        }

        public static bool IsLocked(AwardName award)
        {
            int awardInt = (int)award;
            // Stays true until Unlock sets the flag. Requires LoadData to have created
            // m_awardProgress first.
            return m_awardProgress.m_awardCollected[awardInt] == false;
        }
    }
}
