/*
 * Holds nested helper types of gameSystem: a holder for tilt input state, a family of image
 * effects that move a camera effect value over a set number of frames, animation table entries, a
 * monster message record and a delegate taking a GameLib. An effect gets its effect property
 * assigned and is then set up by Init with an int array of mode, target and frame count. Effects
 * held in the shared static list are stepped once per Draw call, and those that set endFlag are
 * dropped from it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using UnityStandardAssets.ImageEffects;

public partial class gameSystem
{
    public class KATAMUKI_KEY
    {
        public KATAMUKI _katamuki_key_pos = new KATAMUKI();
        public KATAMUKI _katamuki_key_pos_old = new KATAMUKI();
        public KATAMUKI _katamuki_key_move_spd = new KATAMUKI();
        public long _katamuki_key;
        public int _key_asobix;
        public int _key_asobiy;
        public short base_degx;
        public short base_degy;
        public short base_degz;
        public short nor_degx;
        public short nor_degy;
        public short nor_degz;
        public short now_degx;
        public short now_degy;
        public short now_degz;
        public short mv_degx;
        public short mv_degy;
        public short mv_degz;
        public short spd_degx;
        public short spd_degy;
        public short spd_degz;
        public short _katamuki_power_right_left;
        public short _katamuki_power_up_down;
    }

    public class ImageEffect
    {
        protected int mode;
        protected int cnt, time;
        protected float value, param;

        public static List<ImageEffect> _list = new List<ImageEffect>();

        public bool endFlag { get; set; }

        /// <summary>
        /// num needs at least three entries: num[0] is the mode, num[1] the target value and num[2]
        /// the number of frames. Resetting cnt and endFlag lets one instance be set up again.
        /// </summary>
        public virtual void Init(int[] num)
        {
            mode = num[0];
            param = num[1];
            time = num[2];
            cnt = 0;
            endFlag = false;
        }

        public virtual void Run()
        {
        }

        /// <summary>
        /// Each effect runs first and the end flags are ORed together. Remove is called only after
        /// the foreach, so the list is not changed while it is being enumerated.
        /// </summary>
        public static void Draw()
        {
            if (_list.Count == 0) return;

            bool f = false;

            foreach (ImageEffect d in _list)
            {
                d.Run();
                f |= d.endFlag;
            }
            if (f)
            {
                Remove();
            }
        }

        public static void Remove()
        {
            // Walking backward keeps RemoveAt from shifting the entries that are still to be
            // checked.
            for (int i = _list.Count - 1; i >= 0; i--)
            {
                if (_list[i].endFlag)
                {
                    _list.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Empties the list without running any effect, so each camera effect keeps whatever value
        /// and enabled state it last had.
        /// </summary>
        public static void ResetImageEfeList()
        {
          for (int i = _list.Count - 1; i >= 0; i--)
          {
              _list.RemoveAt(i);
          }
        }
    }

    public class Twirl : ImageEffect
    {
        public UnityStandardAssets.ImageEffects.Twirl effect { get; set; }

        public override void Init(int[] num)
        {
            base.Init(num);
            // Mode 0 turns the effect off, but the tween still runs toward param.
            effect.enabled = (mode == 0 ? false : true);

            // Per-frame step from the current angle to the target. For example, an angle of 0 with
            // param 90 and time 30 gives 3 per frame.
            value = (param - effect.angle) / time;
        }

        public override void Run()
        {
            // Once time steps are done, the value is set to param exactly so float drift cannot
            // remain. A target of 0 also switches the effect off.
            if (cnt >= time)
            {
                endFlag = true;
                effect.angle = param;
                if (param == 0) effect.enabled = false;
            }
            else
            {
                effect.angle += value; cnt++;
            }
        }
    }

    public class Bloom : ImageEffect
    {
        public UnityStandardAssets.ImageEffects.Bloom effect { get; set; }

        public override void Init(int[] num)
        {
            base.Init(num);
            // num[1] is given in hundredths. For example, 150 becomes an intensity of 1.5 before
            // the step is worked out.
            param /= 100f;
            effect.enabled = (mode == 0 ? false : true);

            value = (param - effect.bloomIntensity) / time;
        }

        public override void Run()
        {
            if (cnt >= time)
            {
                endFlag = true;
                effect.bloomIntensity = param;
                if (param == 0) effect.enabled = false;
            }
            else
            {
                effect.bloomIntensity += value; cnt++;
            }
        }
    }

    public class SepiaTone : ImageEffect
    {
        public UnityStandardAssets.ImageEffects.SepiaTone effect { get; set; }

        /// <summary>
        /// Only toggles the effect by mode and finishes at once. Run does nothing, and the instance
        /// is removed on the first Draw it takes part in.
        /// </summary>
        public override void Init(int[] num)
        {
            mode = num[0];
            effect.enabled = (mode == 0 ? false : true);
            endFlag = true;
        }
    }

    public class Vignette : ImageEffect
    {
        public UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration effect { get; set; }

        public override void Init(int[] num)
        {
            base.Init(num);
            // Same hundredths scale as Bloom. For example, 40 gives an intensity of 0.4.
            param /= 100f;
            effect.enabled = (mode == 0 ? false : true);

            value = (param - effect.intensity) / time;
        }

        public override void Run()
        {
            if (cnt >= time)
            {
                endFlag = true;
                effect.intensity = param;
                if (param == 0) effect.enabled = false;
            }
            else
            {
                effect.intensity += value; cnt++;
            }
        }
    }

    public class Vortex : ImageEffect
    {
        public UnityStandardAssets.ImageEffects.Vortex effect { get; set; }

        public override void Init(int[] num)
        {
            base.Init(num);
            effect.enabled = (mode == 0 ? false : true);

            value = (param - effect.angle) / time;
        }

        public override void Run()
        {
            if (cnt >= time)
            {
                endFlag = true;
                effect.angle = param;
                if (param == 0) effect.enabled = false;
            }
            else
            {
                effect.angle += value; cnt++;
            }
        }
    }
    
    /// <summary>
    /// Pairs an animation name with a time and a trigger flag. The constructor defaults these to 0
    /// and true.
    /// </summary>
    private class MANIME
    {
        public string animation;
        public int anime_time;
        public bool anime_trg;

        public MANIME() { }
        
        public MANIME(string anime, int time = 0, bool trg = true)
        {
            animation = anime;
            anime_time = time;
            anime_trg = trg;
        }
    }
    // field model animations by gchr_anime (0 is idle), named as the character animations of anime_name_tbl
    private static MANIME[] model_anime_tbl = new MANIME[]{
        new MANIME("stand"), new MANIME("stand2"), new MANIME("warai"), new MANIME("warai_big"), new MANIME("guu_big"),
        new MANIME("damage_front"), new MANIME("damage_back"), new MANIME("kougeki_front"), new MANIME("kougeki2_front"), new MANIME("item_use"),
    };
    /// <summary>
    /// Holds a single entry, the walk animation.
    /// </summary>
    private static MANIME[] model_anime_walk_tbl = new MANIME[]{ new MANIME("walk") };
    
    /// <summary>
    /// Stores a monster number with its two messages exactly as given.
    /// </summary>
    public class MON_MSG
    {
        public int mon_no;
        public string like_msg;
        public string place_msg;

        public MON_MSG(int no,string msg1,string msg2)
        {
            mon_no = no;
            like_msg = msg1;
            place_msg = msg2;
        }
    }

    /// <summary>
    /// Within gameSystem this name hides System.Delegate.
    /// </summary>
    private delegate void Delegate(GameLib app);
}
