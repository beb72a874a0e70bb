/*
 * Plays short one-shot sprite effects from a static pool. Each effect type gets kNumEachEffect
 * sprites built from its texture, and up to kMaxNumEffects of them can be shown at once through
 * shared slots. Do claims an idle sprite of the requested type and a free slot, records the
 * position, marks big and small explosions as deadly, shakes the camera, plays the type's sound
 * and starts the animation; if no sprite or slot is free, the request is dropped. Update advances
 * the occupied slots and frees each one when its sprite stops playing, and Draw renders the
 * occupied slots. LoadSharedContent must run before Init because Init reads the textures.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Moles
{
    class Effects
    {
        private static AnimatedSprite[,] ms_effectAnim;
        private static Texture2D[] ms_effectTex;
        /// <summary>
        /// An effect shows only if one of its type's 4 sprites is idle and one of the 8 shared
        /// slots is free.
        /// </summary>
        private static int kNumEachEffect = 4;
        private static int kMaxNumEffects = 8;
        public static SpecialFX[] ms_activeFX;

        public enum EffectType
        {
            kExplosionBig,
            kExplosionSmall,
            kExplosionPreadator,
            kCrashDirt,
            kCrashSnow,
            kFlash,
            kNumEffects
        }

        public static void LoadSharedContent()
        {
            ms_effectTex = new Texture2D[(int)EffectType.kNumEffects];

            ms_effectTex[(int)EffectType.kExplosionBig] = MoleGame.Instance.Resources.LoadTexture2D("effects/boom");
            ms_effectTex[(int)EffectType.kExplosionSmall] = MoleGame.Instance.Resources.LoadTexture2D("effects/BoomSmall");
            ms_effectTex[(int)EffectType.kExplosionPreadator] = MoleGame.Instance.Resources.LoadTexture2D("effects/PredBoom");
            ms_effectTex[(int)EffectType.kCrashDirt] = MoleGame.Instance.Resources.LoadTexture2D("effects/crashDirt");
            ms_effectTex[(int)EffectType.kCrashSnow] = MoleGame.Instance.Resources.LoadTexture2D("effects/crashSnow");
            ms_effectTex[(int)EffectType.kFlash] = MoleGame.Instance.Resources.LoadTexture2D("effects/flash");
        }

        // Actual init is kept separate, as it is assumed that LoadSharedContent happens first.

        public static void Init()
        {
            ms_effectAnim = new AnimatedSprite[(int)EffectType.kNumEffects, kNumEachEffect];

            for(int i=0;i<(int)EffectType.kNumEffects;i++)
            {
                for (int j = 0; j < kNumEachEffect; j++)
                {
                    ms_effectAnim[i, j] = new AnimatedSprite();
                    ms_effectAnim[i, j].m_animMode = AnimatedSprite.AnimMode.kOneShot;
                    ms_effectAnim[i, j].m_drawMode = AnimatedSprite.DrawMode.kCentered;

                    // For example, a 256-pixel-wide strip gives 64×64 frames; the frame height is
                    // taken to equal the width.
                    int frameSize = ms_effectTex[i].Width / 4;      // assume each effect has 4 frames.
                    ms_effectAnim[i, j].SetTexture(ms_effectTex[i], frameSize, frameSize, 1f/30f);
                }
            }

            ms_activeFX = new SpecialFX[kMaxNumEffects];

            for (int i = 0; i < kMaxNumEffects; i++)
            {
                ms_activeFX[i] = new SpecialFX();
            }
        }

        public static void Update(float dt)
        {
            for (int j = 0; j < kMaxNumEffects; j++)
            {
                if (ms_activeFX[j].m_sprite != null)
                {
                    ms_activeFX[j].m_sprite.Update(dt);

                    if (!ms_activeFX[j].m_sprite.m_playing)
                    {
                        // Only the slot is freed; the sprite stays in its type's pool and becomes
                        // available to Do again.
                        ms_activeFX[j].m_sprite = null;
                    }
                }
            }
        }

        public static void Draw(SpriteBatch activeSB)
        {
            for (int j = 0; j < kMaxNumEffects; j++)
            {
                if (ms_activeFX[j].m_sprite != null)
                {
                    ms_activeFX[j].m_sprite.Draw(activeSB, ms_activeFX[j].m_pos, ms_activeFX[j].m_colour);
                }
            }
        }

        public static void Do(EffectType fxType, Vector2 pos, float scale)
        {
            int fx = (int)fxType;

            AnimatedSprite aSprite = null;
            for (int i = 0; i < kNumEachEffect; i++)
            {
                if (ms_effectAnim[fx,i].m_playing == false)
                {
                    aSprite = ms_effectAnim[fx,i];
                    // Scale is applied before a slot is found, so a dropped request still changes
                    // the scale of that idle sprite.
                    aSprite.Scale = scale;
                    break;
                }
            }

            if (aSprite != null)
            {
                for (int i=0;i<kMaxNumEffects;i++)
                {
                    if (ms_activeFX[i].m_sprite == null)
                    {
                        ms_activeFX[i].m_pos = pos;
                        ms_activeFX[i].m_sprite = aSprite;
                        
                        // The predator explosion is not marked deadly.
                        if (fxType == EffectType.kExplosionBig || fxType == EffectType.kExplosionSmall)
                        {
                            ms_activeFX[i].m_isDeadly = true;
                        }
                        else
                        {
                            ms_activeFX[i].m_isDeadly = false;
                        }

                        // kFlash gets no shake or sound, and the snow crash reuses the dirt
                        // explosion sound.
                        switch (fxType)
                        {
                            case EffectType.kCrashDirt:
                                MoleGame.Instance.ShakeCamera(10, 0.25f);
                                Cue c1 = MoleGame.Instance.SoundBank.GetCue("explosion_dirt");
                                c1.Play();
                                break;
                            case EffectType.kCrashSnow:
                                MoleGame.Instance.ShakeCamera(10, 0.25f);
                                Cue c2 = MoleGame.Instance.SoundBank.GetCue("explosion_dirt");
                                c2.Play();
                                break;
                            case EffectType.kExplosionBig:
                                MoleGame.Instance.ShakeCamera(100, 0.5f);
                                Cue c3 = MoleGame.Instance.SoundBank.GetCue("explosion_big");
                                c3.Play();
                                break;
                            case EffectType.kExplosionPreadator:
                                MoleGame.Instance.ShakeCamera(40, 0.5f);
                                Cue c4 = MoleGame.Instance.SoundBank.GetCue("explosion_pred");
                                c4.Play();
                                break;
                            case EffectType.kExplosionSmall:
                                MoleGame.Instance.ShakeCamera(25, 0.5f);
                                Cue c5 = MoleGame.Instance.SoundBank.GetCue("explosion_small");
                                c5.Play();
                                break;
                        }


                        aSprite.StartAnim(0);

                        break; 
                    }
                }
            }
        }
    }
}
