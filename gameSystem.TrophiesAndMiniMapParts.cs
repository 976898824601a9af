/*
 * Tracks trophy records, character names and the mini-map on the game object. Trophy checks read
 * counters from app.scr_hensu and quest states from app.scr_flg, compare them with a goal table,
 * and mark won trophies in scr_flg from 1730 on. A request/exec pair compares a flag byte before
 * and after a change to send an analytics index. Names are stored as length-prefixed UTF-8 bytes
 * in scr_flg and cached in app.ply_name_tbl, which three text routines use to fill %I, %P and &P
 * markers. Skill lists fill app.have_item_list from per-character skill bits, and the mini-map
 * routines show or hide the map, its touch key, the map image, overlay parts and a blinking
 * marker.
 */
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class gameSystem
{
    // by character 0-7: scr_flg offset of the name (count byte, then up to 31 UTF-8 bytes), 6000-6255 used by nothing else
    private int[] name_flg_tbl = new int[]{ 6000, 6032, 6064, 6096, 6128, 6160, 6192, 6224 };
    // names of characters 0-13: 0-6 the player's to change, the others fixed (spe_item_list names 8, 11, 13);
    // 14-18 the speakers of field 8's messages (\(N=idx))
    private static string[] chr_name_tbl = new string[]{
        "キャラ0", "キャラ1", "キャラ2", "キャラ3", "キャラ4", "キャラ5", "キャラ6",
        "キャラ7", "キャラ8", "キャラ9", "キャラ10", "キャラ11", "キャラ12", "キャラ13",
        "村人", "宿屋", "道具屋", "見張り", "鍛冶屋",
    };
    /// <summary>
    /// Shared by tropy_data_analytics_achivement_req and tropy_data_analytics_exec: the watched
    /// index (-1 means no request), the scr_flg slot to watch, and that slot's low byte at request
    /// time (-1 after init).
    /// </summary>
    private int trppy_data_ana_ach_hidx;
    private int trppy_data_ana_ach_fidx;
    private int trppy_data_ana_ach_fmem;
    /// <summary>
    /// While either timer is above 0, mini_map_draw returns at once and leaves the mini-map as it
    /// was.
    /// </summary>
    public static int screen_shot_timer, screen_shot_timer2;
    /// <summary>
    /// Nonzero moves the mini-map touch key 70 units inward from the screen edge it sits on.
    /// </summary>
    public static int iphoneX;

    /// <summary>
    /// With idx -1 it runs once for each of the 16 counters in idx_tbl and passes mode 1 to exec;
    /// any other idx runs once, for that counter only, with mode 0.
    /// </summary>
    private void trophy_data_chk(gameSystem.GameLib app, int idx)
    {
        int count = 1;
        if (idx == -1)
            count = 16;
        for (int i = 0; i < count; ++i)
        {
            int hensu_idx;
            if (idx == -1)
            {
                int[] idx_tbl = new int[16]
                {
                    1097,
                    1099,
                    1101,
                    1003,
                    1012,
                    1009,
                    1085,
                    1103,
                    1010,
                    1105,
                    1079,
                    1005,
                    1048,
                    1057,
                    3190,
                    3191
                };
                hensu_idx = idx_tbl[i];
            }
            else
            {
                hensu_idx = idx;
            }

            // Resets the pending request before each counter; exec returns at once while the
            // watched index is still -1.
            tropy_data_analytics_achivement_init(app);
            long value;
            // Some counters are read through sint_get (1079 through sint_get2 with slots
            // 1079-1081), others straight from scr_hensu; an index not listed gives 0.
            switch (hensu_idx)
            {
                case 1003:
                    value = (long)sint_get(app, app.scr_hensu, 1003);
                    break;
                case 1005:
                    value = (long)sint_get(app, app.scr_hensu, 1005);
                    break;
                case 1009:
                    value = (long)app.scr_hensu[1009];
                    break;
                case 1010:
                    value = (long)sint_get(app, app.scr_hensu, 1010);
                    break;
                case 1012:
                    value = (long)app.scr_hensu[1012];
                    break;
                case 1037:
                    value = (long)app.scr_hensu[1037];
                    break;
                case 1048:
                    value = (long)app.scr_hensu[1048];
                    break;
                case 1057:
                    value = (long)app.scr_hensu[1057];
                    break;
                case 1075:
                    value = (long)sint_get(app, app.scr_hensu, 1075);
                    break;
                case 1078:
                    value = (long)app.scr_hensu[1078];
                    break;
                case 1079:
                    value = (long)sint_get2(app, app.scr_hensu, 1079, 1080, 1081);
                    break;
                case 1085:
                    value = (long)sint_get(app, app.scr_hensu, 1085);
                    break;
                case 1097:
                    value = (long)sint_get(app, app.scr_hensu, 1097);
                    break;
                case 1099:
                    value = (long)sint_get(app, app.scr_hensu, 1099);
                    break;
                case 1101:
                    value = (long)sint_get(app, app.scr_hensu, 1101);
                    break;
                case 1103:
                    value = (long)sint_get(app, app.scr_hensu, 1103);
                    break;
                case 1105:
                    value = (long)app.scr_hensu[1105];
                    break;
                case 3190:
                    value = (long)app.scr_hensu[3190];
                    break;
                case 3191:
                    value = (long)app.scr_hensu[3191];
                    break;
                default:
                    value = 0L;
                    break;
            }

            this.tropy_data_analytics_achivement_exec(app, idx != -1 ? 0 : 1);
        }
    }

    /// <summary>
    /// Trophies go three to a record, in the order Update_Counter checks them: 0-2 counter 1097,
    /// 3-5 1099, 6-8 1085, 9-11 1101, 12-14 3490, 15-17 1103, 18-20 1012, 21-23 1009, 24-26 1078,
    /// 27-29 1048, 30-32 1077, 33-35 quests 400-450 cleared (state 2 or 3), 36-38 quests 460-479
    /// cleared, 39-41 1105. Returns 1 once the record reaches the trophy's goal in
    /// trophy_jyouken_tbl, else 0.
    /// </summary>
    private int[] trophy_jyouken_tbl = {
        10, 50, 100,  10, 50, 100,  10, 50, 100,  10, 50, 100,  10, 50, 100,  10, 50, 100,  10, 50, 100,
        10, 50, 100,  10, 50, 100,  10, 50, 100,  10, 50, 100,  5, 20, 40,  5, 10, 20,  10, 50, 100,
    };
    /// <summary>
    /// Example: trophy 34 gives hensu_tbl[34 / 3] = hensu_tbl[11] = 400, so quest flags 400-450 in
    /// state 2 or 3 are counted against trophy_jyouken_tbl[34] = 20. trophy must be below 42, the
    /// goal table's length.
    /// </summary>
    private int trophy_jyouken_clear_chk(gameSystem.GameLib app, int trophy)
    {
        int[] hensu_tbl = new int[] { 1097, 1099, 1085, 1101, 3490, 1103, 1012, 1009, 1078, 1048, 1077, 400, 460, 1105 };
        int idx = hensu_tbl[trophy / 3];
        long value = 0;
        switch (idx)
        {
            case 400:
            case 460:
                // The upper bound is inclusive: 51 quest slots for 400 and 20 for 460.
                for (int i = idx; i <= (idx == 400 ? 450 : 479); i++)
                {
                    if (app.scr_flg[i] == 2 || app.scr_flg[i] == 3)
                        ++value;
                }
                break;
            case 1097:
            case 1099:
            case 1085:
            case 1101:
            case 1103:
                // These five counters go through sint_get, as in trophy_data_chk; every other
                // record is read raw.
                value = (long)sint_get(app, app.scr_hensu, idx);
                break;
            default:
                value = (long)app.scr_hensu[idx];
                break;
        }
        // Reaching the goal exactly counts, so a value of 50 against a goal of 50 returns 1.
        return value >= trophy_jyouken_tbl[trophy] ? 1 : 0;
    }

    /// <summary>
    /// Returns how many trophies are won (scr_flg[1730 + n] is 1) whose reward the records menu has
    /// not yet handed out; the field menu marks the records icon while this is not 0.
    /// </summary>
    private int rireki_trophy_chk(gameSystem.GameLib app)
    {
        int count = 0;
        for (int i = 0; i < trophy_jyouken_tbl.Length; ++i)
        {
            // Only the value 1 counts; 0 and any other value are skipped.
            if (app.scr_flg[1730 + i] == 1)
                ++count;
        }
        return count;
    }

    /// <summary>
    /// After a new game or a load, every trophy whose goal the records already reach but which was
    /// never marked is marked won, so its reward can be collected. No analytics event is sent.
    /// </summary>
    private void rireki_trophy_housyuu_init(gameSystem.GameLib app)
    {
        for (int i = 0; i < trophy_jyouken_tbl.Length; ++i)
        {
            // Only slots still at 0 can change, so slots holding another value keep it and a
            // second run changes nothing more.
            if (app.scr_flg[1730 + i] == 0 && trophy_jyouken_clear_chk(app, i) == 1)
                app.scr_flg[1730 + i] = 1;
        }
    }

    private void tropy_data_analytics_achivement_init(gameSystem.GameLib app)
    {
        this.trppy_data_ana_ach_hidx = -1;
        this.trppy_data_ana_ach_fmem = -1;
    }

    private void tropy_data_analytics_achivement_req(
      gameSystem.GameLib app,
      int hidx,
      int fidx)
    {
        this.trppy_data_ana_ach_hidx = hidx;
        this.trppy_data_ana_ach_fidx = fidx;
        // Keeps the low 8 bits, as exec does, so both sides compare as values 0-255.
        this.trppy_data_ana_ach_fmem = (int)app.scr_flg[fidx] & (int)byte.MaxValue;
    }

    private void tropy_data_analytics_achivement_exec(gameSystem.GameLib app, int mode)
    {
        this.tropy_data_analytics_exec(app);
    }

    private void tropy_data_analytics_exec(gameSystem.GameLib app)
    {
        // Each row pairs a watched index with the base of its analytics index range.
        int[][] ach_tbl = new int[1][] { new int[2] { -1, -1 } };
        if (this.trppy_data_ana_ach_hidx == -1)
            return;
        for (int index = 0; index < ach_tbl.Length; ++index)
        {
            if (ach_tbl[index][0] == this.trppy_data_ana_ach_hidx)
            {
                int flg = (int)app.scr_flg[this.trppy_data_ana_ach_fidx] & (int)byte.MaxValue;
                // Sends only when the byte changed since the request and is now above 0; example:
                // base 100 and a byte going from 0 to 2 send index 101. The first matching row
                // that sends ends the scan.
                if (this.trppy_data_ana_ach_fmem != flg && flg > 0)
                {
                    int send_idx = ach_tbl[index][1] + flg - 1;
                    analytics_send_idx(app, send_idx, 1L);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds app.have_item_list from scratch: matching skills are appended in skill order and
    /// have_item_list_max ends as their count. A negative chr leaves the list empty.
    /// </summary>
    private void use_skill_list_set(
      gameSystem.GameLib app,
      int zoku,
      int chr,
      int mode)
    {
        int end = 0;
        int start = 0;
        app.have_item_list_max = (short)0;
        if (chr >= 0)
        {
            // Modes up to 2, negative ones included, scan skills 0-77 for mode 2 and 0-155 for the
            // rest.
            if ((int)mode <= 2)
            {
                if ((int)mode == 2)
                {
                    start = 0;
                    end = 78;
                }
                else
                {
                    start = 0;
                    end = 156;
                }

                for (int skill = start; skill < end; ++skill)
                {
                    // Bit skill + 1 of the 32-value block at 3229 + chr * 32 marks the skill for
                    // this character. Mode 2 takes every marked skill, mode 1 those with column 2
                    // below 12, mode 0 types 10 and 12 without column 8 values 260 or 261. The
                    // last alternative has no mode test, so in modes 0 and 1 it also adds other
                    // types whose column 8 or 9 is 253 or 136.
                    if (sint_bit_get(app, app.scr_hensu, 3229 + chr * 32, 32, skill + 1) != 0
                        && ((int)mode == 2
                            || (int)mode == 1 && this.skill_data_tbl[skill][2] < 12
                            || (int)mode == 0 && (this.skill_data_tbl[skill][2] == 10 || this.skill_data_tbl[skill][2] == 12) && this.skill_data_tbl[skill][8] != 260 && this.skill_data_tbl[skill][8] != 261
                            || this.skill_data_tbl[skill][2] != 10 && this.skill_data_tbl[skill][2] != 12 && (this.skill_data_tbl[skill][8] == 253 || this.skill_data_tbl[skill][9] == 253 || this.skill_data_tbl[skill][8] == 136 || this.skill_data_tbl[skill][9] == 136)))
                    {
                        short[] have_item_list = app.have_item_list;
                        int index = app.have_item_list_max;
                        app.have_item_list_max = (short)(index + 1);
                        have_item_list[index] = (short)skill;
                    }
                }
            }
            else if ((int)mode == 19)
            {
                // Like mode 0 over 0-155, but also leaves out column 8 values 20, 21, 22 and 262.
                for (int skill = 0; skill < 156; ++skill)
                {
                    if (sint_bit_get(app, app.scr_hensu, 3229 + chr * 32, 32, skill + 1) != 0
                        && ((this.skill_data_tbl[skill][2] == 10 || this.skill_data_tbl[skill][2] == 12) && this.skill_data_tbl[skill][8] != 260 && this.skill_data_tbl[skill][8] != 261 && this.skill_data_tbl[skill][8] != 20 && this.skill_data_tbl[skill][8] != 21 && this.skill_data_tbl[skill][8] != 262 && this.skill_data_tbl[skill][8] != 22
                            || this.skill_data_tbl[skill][2] != 10 && this.skill_data_tbl[skill][2] != 12 && (this.skill_data_tbl[skill][8] == 253 || this.skill_data_tbl[skill][9] == 253 || this.skill_data_tbl[skill][8] == 136 || this.skill_data_tbl[skill][9] == 136)))
                    {
                        short[] have_item_list = app.have_item_list;
                        int index = app.have_item_list_max;
                        app.have_item_list_max = (short)(index + 1);
                        have_item_list[index] = (short)skill;
                    }
                }
            }
            else if ((int)mode == 4)
            {
                for (int skill = 0; skill < 156; ++skill)
                {
                    // Mode 4 takes marked skills 0-155 whose column 2 is below 12.
                    if (sint_bit_get(app, app.scr_hensu, 3229 + chr * 32, 32, skill + 1) != 0 && (int)this.skill_data_tbl[skill][2] < 12)
                    {
                        short[] have_item_list = app.have_item_list;
                        int index = app.have_item_list_max;
                        app.have_item_list_max = (short)(index + 1);
                        have_item_list[index] = (short)skill;
                    }
                }
            }
            else if ((int)mode != 5 && ((int)mode < 9 || (int)mode > 12))
            {
                if ((int)mode == 13)
                {
                    // Mode 13 scans skills 200-273, which reaches bit 274 of the block.
                    for (int skill = 200; skill < 274; ++skill)
                    {
                        if (sint_bit_get(app, app.scr_hensu, 3229 + chr * 32, 32, skill + 1) != 0)
                        {
                            short[] have_item_list = app.have_item_list;
                            int index = app.have_item_list_max;
                            app.have_item_list_max = (short)(index + 1);
                            have_item_list[index] = (short)skill;
                        }
                    }
                }
                else if ((int)mode != 14 && (int)mode != 15)
                {
                    if ((int)mode == 16)
                    {
                        // Mode 16 takes every marked skill in 0-77.
                        for (int skill = 0; skill < 78; ++skill)
                        {
                            if (sint_bit_get(app, app.scr_hensu, 3229 + chr * 32, 32, skill + 1) != 0)
                            {
                                short[] have_item_list = app.have_item_list;
                                int index = app.have_item_list_max;
                                app.have_item_list_max = (short)(index + 1);
                                have_item_list[index] = (short)skill;
                            }
                        }
                    }
                    else if ((int)mode == 17)
                    {
                        // Mode 17 takes every marked skill in 0-155.
                        start = 0;
                        end = 156;
                        for (int skill = start; skill < end; ++skill)
                        {
                            if (sint_bit_get(app, app.scr_hensu, 3229 + chr * 32, 32, skill + 1) != 0)
                            {
                                short[] have_item_list = app.have_item_list;
                                int index = app.have_item_list_max;
                                app.have_item_list_max = (short)(index + 1);
                                have_item_list[index] = (short)skill;
                            }
                        }
                    }
                    else
                    {
                        // Any other mode (3, 6-8, 18, 20 and up) takes marked skills 78-155.
                        for (int skill = 78; skill < 156; ++skill)
                        {
                            if (sint_bit_get(app, app.scr_hensu, 3229 + chr * 32, 32, skill + 1) != 0)
                            {
                                short[] have_item_list = app.have_item_list;
                                int index = app.have_item_list_max;
                                app.have_item_list_max = (short)(index + 1);
                                have_item_list[index] = (short)skill;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts chr's marked skills in the range of the lowest set bit among zoku's low three bits;
    /// example: zoku 6 picks bit 1, so skills from skl_start_tbl[1] up to skl_start_tbl[1] +
    /// skl_max_tbl[1] - 1. With none of those bits set the range is empty and 0 is returned.
    /// </summary>
    private int skill_zoku_cnt(gameSystem.GameLib app, int chr, int zoku)
    {
        int start = 0;
        int end = 0;
        int cnt = 0;
        for (int index = 0; index < 3; ++index)
        {
            if ((zoku & 1 << index) != 0)
            {
                start = this.skl_start_tbl[index];
                end = start + this.skl_max_tbl[index];
                break;
            }
        }

        for (int skill = start; skill < end; ++skill)
        {
            if (sint_bit_get(app, app.scr_hensu, 3229 + chr * 32, 32, skill + 1) != 0)
                ++cnt;
        }

        return cnt;
    }

    /// <summary>
    /// Copies name one character at a time, replacing %I&lt;digit&gt; with
    /// ply_name_tbl[scr_hensu[269 + digit]] and %P&lt;digit&gt; with ply_name_tbl[digit]. An empty
    /// name gives an empty string.
    /// </summary>
    private string get_pname_chg(gameSystem.GameLib app, string name)
    {
        StringBuilder stringBuilder = new StringBuilder();
        string result = string.Empty;
        int no = -1;
        if (name != string.Empty)
        {
            int length = name.Length;
            for (int pos = 0; pos < length; ++pos)
            {
                string part = name.Substring(pos, 1);
                if (part == "%")
                {
                    ++pos;
                    switch (name[pos])
                    {
                        case 'I':
                            ++pos;
                            no = int.Parse(name.Substring(pos, 1));
                            // When the digit is out of range (player_max for I, 4 for P), part
                            // stays "%" and the letter and digit are dropped, so %P7 becomes %.
                            if (no < app.player_max)
                            {
                                no = (int)app.scr_hensu[269 + no];
                                part = app.ply_name_tbl[no];
                                break;
                            }
                            break;
                        case 'P':
                            ++pos;
                            no = int.Parse(name.Substring(pos, 1));
                            if (no < 4)
                            {
                                part = app.ply_name_tbl[no];
                                break;
                            }
                            break;
                        default:
                            // Any other letter steps back, so the '%' is kept and the letter is
                            // copied on the next pass.
                            --pos;
                            break;
                    }
                }
                stringBuilder.Append(part);
            }
            result = stringBuilder.ToString();
        }
        return result;
    }

    /// <summary>
    /// Characters 0-6 come straight from ply_name_tbl; 7 and up take the fixed table text after %
    /// substitution, so chr_no must be at most 18.
    /// </summary>
    private string get_chr_name(gameSystem.GameLib app, int chr_no)
    {
        if (chr_no < 7)
            return app.ply_name_tbl[chr_no];
        string pnameChg = this.get_pname_chg(app, gameSystem.chr_name_tbl[chr_no]);

        return pnameChg;
    }

    private void name_str_set(gameSystem.GameLib app, int chr_no)
    {
        app.ply_name_tbl[chr_no] = string.Empty;
        // The first slot holds the byte count, and that many bytes follow it.
        byte[] bytes = new byte[(int)app.scr_flg[this.name_flg_tbl[chr_no]]];
        // Casting each stored sbyte back to byte restores its 0-255 value, e.g. -29 gives 227.
        for (int index = 0; index < bytes.Length; ++index)
            bytes[index] = (byte)app.scr_flg[this.name_flg_tbl[chr_no] + 1 + index];
        app.ply_name_tbl[chr_no] = Encoding.UTF8.GetString(bytes);
    }

    private void name_data_set(
      gameSystem.GameLib app,
      string name,
      int chr_no)
    {
        // Writes the layout name_str_set reads back. Slots are 32 apart, so the encoded name must
        // stay within 31 bytes to leave the next character's slot untouched.
        byte[] bytes = Encoding.UTF8.GetBytes(name);
        if (bytes == null)
            return;
        // unchecked stores byte values above 127 as negative sbytes, e.g. 227 as -29.
        app.scr_flg[this.name_flg_tbl[chr_no]] = unchecked((sbyte)bytes.Length);
        for (int index = 0; index < bytes.Length; ++index)
            app.scr_flg[this.name_flg_tbl[chr_no] + 1 + index] = unchecked((sbyte)((int)bytes[index] & (int)byte.MaxValue));
    }

    /// <summary>
    /// Same walk as get_pname_chg with only %P&lt;digit&gt; replaced; a digit of 4 or more keeps
    /// the '%' and drops the letter and digit, and any other letter keeps the '%'.
    /// </summary>
    private string get_quest_setumei_chg(gameSystem.GameLib app, string name)
    {
        StringBuilder stringBuilder = new StringBuilder();
        string result = string.Empty;
        int no = 0;
        if (name != string.Empty)
        {
            int length = name.Length;
            for (int pos = 0; pos < length; ++pos)
            {
                string part = name.Substring(pos, 1);
                if (part == "%")
                {
                    ++pos;
                    if (name[pos] == 'P')
                    {
                        ++pos;
                        no = int.Parse(name.Substring(pos, 1));
                        if (no < 4)
                            part = app.ply_name_tbl[no];
                    }
                    else
                        --pos;
                }
                stringBuilder.Append(part);
            }
            result = stringBuilder.ToString();
        }
        return result;
    }

    /// <summary>
    /// Replaces &amp;P&lt;digit&gt; with ply_name_tbl[digit] only while title_jump is 0, the digit
    /// is at most scr_hensu[31] and below 4; otherwise with ？？？. Example: scr_hensu[31] = 1 turns
    /// &amp;P2 into ？？？.
    /// </summary>
    private string get_tut_pname_chg(gameSystem.GameLib app, string name)
    {
        StringBuilder stringBuilder = new StringBuilder();
        string result = string.Empty;
        int no = 0;
        if (name != string.Empty)
        {
            int length = name.Length;
            for (int pos = 0; pos < length; ++pos)
            {
                string part = name.Substring(pos, 1);
                if (part == "&")
                {
                    ++pos;
                    // If '&' is not followed by P, that next character is consumed and no keeps
                    // its last value (0 at first), so a replacement is still made.
                    if (name[pos] == 'P')
                    {
                        ++pos;
                        no = int.Parse(name.Substring(pos, 1));
                    }
                    if ((int)app.title_jump == 0 && no <= (int)app.scr_hensu[31])
                    {
                        part = no >= 4 ? "？？？" : app.ply_name_tbl[no];
                    }
                    else
                        part = "？？？";
                }
                stringBuilder.Append(part);
            }
            result = stringBuilder.ToString();
        }
        return result;
    }

    /// <summary>
    /// Counts mini_map_wait and mini_map_draw_wait down by one per call, then hides or shows the
    /// mini-map and registers its touch key.
    /// </summary>
    private void mini_map_draw(gameSystem.GameLib app)
    {
        if (gameSystem.screen_shot_timer > 0 || gameSystem.screen_shot_timer2 > 0)
            return;
        // Set on every call that passes the screenshot check.
        gameSystem.mini_map_write_flg = 1;
        if ((int)app.mini_map_wait > 0)
            app.mini_map_wait--;
        if ((int)app.mini_map_draw_wait > 0)
            app.mini_map_draw_wait--;
        // Hidden while the draw wait runs, an effect phase is set, or the low 7 bits of
        // efe_draw_flg are 11, 12, 14 or 22; mini_map_on_cnt is reset then.
        if ((int)app.mini_map_draw_wait > 0 || app.efe_wait_pha != 0 || (int)app.efe_draw_flg != 0 && (((int)app.efe_draw_flg & (int)sbyte.MaxValue) == 11 || ((int)app.efe_draw_flg & (int)sbyte.MaxValue) == 12 || ((int)app.efe_draw_flg & (int)sbyte.MaxValue) == 14 || ((int)app.efe_draw_flg & (int)sbyte.MaxValue) == 22))
        {
            Project3D.FieldManager.MiniMapCtrl(0);
            gameSystem.mini_map_on_cnt = 0;
        }
        else
        {
            // sys_save[65] is the mini-map mode: 1 gets an 80-unit key, 2 a 160-unit key, any
            // other value no key; sys_save[148] picks the left corner.
            Project3D.FieldManager.MiniMapCtrl((int)app.sys_save[65]);
            if ((int)app.sys_save[148] != 0)
            {
                // The left-side key starts 20 units in, moved by screen_ofx.
                int key_x = 20 - this.screen_ofx;
                if (gameSystem.iphoneX != 0)
                    key_x += 70;
                if ((int)app.sys_save[65] == 1)
                    sys_key_req(37, key_x, 20 - this.screen_ofy, 80, 80, 1, 2);
                else if ((int)app.sys_save[65] == 2)
                    sys_key_req(37, key_x, 20 - this.screen_ofy, 160, 160, 1, 2);
            }
            else
            {
                // The right-side key ends at 940 + screen_ofx; example: mode 2, no offset and
                // iphoneX 0 place it at x 780 with width 160.
                int key_x = 940 + this.screen_ofx;
                if (gameSystem.iphoneX != 0)
                    key_x -= 70;
                if ((int)app.sys_save[65] == 1)
                    sys_key_req(37, key_x - 80, 20 - this.screen_ofy, 80, 80, 1, 2);
                else if ((int)app.sys_save[65] == 2)
                    sys_key_req(37, key_x - 160, 20 - this.screen_ofy, 160, 160, 1, 2);
            }
        }
    }

    /// <summary>
    /// Fills rectangles for active warp points and type-12 event characters that overlap the window
    /// from sx, sy of size_x by size_y, at 4 units per cell, moved to ofx, ofy on screen.
    /// </summary>
    private void mini_map_parts_set(
      gameSystem.GameLib app,
      int sx,
      int sy,
      int size_x,
      int size_y,
      int map_px,
      int map_py,
      int ofx,
      int ofy)
    {
        int scale = 4;
        for (int index = 0; index < (int)app.worp_chr_cnt; ++index)
        {
            if ((int)app.worp_flg[index] != 0)
            {
                int visible = 1;
                // When scr_hensu[299] is 0 or below, a warp point near a map_pos_tbl entry shows
                // only if that entry's map bits are set.
                if ((int)app.scr_hensu[299] <= 0)
                {
                    int pos_idx;
                    // Finds the first entry from index 1 whose cell is within a 4 by 4 cell box of
                    // the point: from entry - 2 up to entry + 1 on each axis. With no match the
                    // point stays visible.
                    for (pos_idx = 1; pos_idx < this.map_pos_tbl.Length && ((int)app.worp_x[index] / (int)app.map_cel_size < (int)this.map_pos_tbl[pos_idx][0] - 2 || (int)app.worp_x[index] / (int)app.map_cel_size >= (int)this.map_pos_tbl[pos_idx][0] + 2 || (int)app.worp_y[index] / (int)app.map_cel_size < (int)this.map_pos_tbl[pos_idx][1] - 2 || (int)app.worp_y[index] / (int)app.map_cel_size >= (int)this.map_pos_tbl[pos_idx][1] + 2);
                        ++pos_idx)
                    {
                    }
                    if (pos_idx < this.map_pos_tbl.Length)
                    {
                        for (int bit = 0; bit < 2; ++bit)
                        {
                            // A map_bit_tbl value below 0 needs no bit; any needed bit (value + 1
                            // in the block at 312) that is clear hides the point.
                            if ((int)map_bit_tbl[pos_idx][bit] >= 0 && sint_bit_get(app, app.scr_hensu, 312, 3, (int)map_bit_tbl[pos_idx][bit] + 1) == 0)
                            {
                                visible = 0;
                                break;
                            }
                        }
                    }
                }
                if (visible != 0)
                {
                    // Example: cell size 60 and worp_x 150 give 150 / 60 * 4 = 8, and the
                    // remainder 30 rounds it up to 9.
                    int x = (int)app.worp_x[index] / (int)app.map_cel_size * scale;
                    int y = (int)app.worp_y[index] / (int)app.map_cel_size * scale;
                    if ((int)app.worp_x[index] % (int)app.map_cel_size != 0)
                        ++x;
                    if ((int)app.worp_y[index] % (int)app.map_cel_size != 0)
                        ++y;
                    // Sizes are whole cells times 4, so a size under one cell gives width 0.
                    int w = (int)app.worp_atr_size_x[index] / (int)app.map_cel_size * scale;
                    int h = (int)app.worp_atr_size_y[index] / (int)app.map_cel_size * scale;
                    // Overlap test against the window; a rectangle whose end x + w equals sx still
                    // passes.
                    if (x + w >= sx && x < sx + size_x && (y + h >= sy && y < sy + size_y))
                    {
                        // Trims the part outside the window, one side per axis; e.g. x 10, w 8, sx
                        // 12 give x 12, w 6.
                        if (x < sx)
                        {
                            int over = sx - x;
                            x += over;
                            w -= over;
                        }
                        else if (x + w > sx + size_x)
                        {
                            int over = x + w - (sx + size_x);
                            w -= over;
                        }
                        if (y < sy)
                        {
                            int over = sy - y;
                            y += over;
                            h -= over;
                        }
                        else if (y + h > sy + size_y)
                        {
                            int over = y + h - (sy + size_y);
                            h -= over;
                        }
                        // Window space to screen space.
                        int draw_x = x - sx + ofx;
                        int draw_y = y - sy + ofy;
                        __setColor(app, 65280);
                        _fillRect(draw_x, draw_y, w, h);
                    }
                }
            }
        }
        for (int index = 0; index < (int)app.eveChrCnt; ++index)
        {
            // Event characters get no map-bit check and no rounding up of their position.
            if ((int)app.gchr_flg[index] != 0 && (int)app.gchr_char_type[index] == 12)
            {
                int x = (int)app.gchr_x[index] / (int)app.map_cel_size * scale;
                int y = (int)app.gchr_y[index] / (int)app.map_cel_size * scale;
                int w = (int)app.gchr_atr_size_x[index] / (int)app.map_cel_size * scale;
                int h = (int)app.gchr_atr_size_y[index] / (int)app.map_cel_size * scale;
                if (x + w >= sx && x < sx + size_x && (y + h >= sy && y < sy + size_y))
                {
                    if (x < sx)
                    {
                        int over = sx - x;
                        x += over;
                        w -= over;
                    }
                    else if (x + w > sx + size_x)
                    {
                        int over = x + w - (sx + size_x);
                        w -= over;
                    }
                    if (y < sy)
                    {
                        int over = sy - y;
                        y += over;
                        h -= over;
                    }
                    else if (y + h > sy + size_y)
                    {
                        int over = y + h - (sy + size_y);
                        h -= over;
                    }
                    int draw_x = x - sx + ofx;
                    int draw_y = y - sy + ofy;
                    __setColor(app, 65280);
                    _fillRect(draw_x, draw_y, w, h);
                }
            }
        }
    }

    /// <summary>
    /// Draws a window of map image 57 centred on the scroll character and clamped to the scroll
    /// area, then the overlay parts and a blinking marker for that character. When pos is neither
    /// -1 nor 1, map_px moves left by map_w * 4 and the caller sees it through ref.
    /// </summary>
    private void mini_map_write_new(
      gameSystem.GameLib app,
      int mode,
      int sx_base,
      int sy_base,
      int sizex,
      int sizey,
      ref int map_px,
      int map_py,
      int ofx,
      int ofy,
      int pos = -1)
    {
        int scale = 2;
        int div = 1;
        // Returns without drawing when the map has no width or image slot 57 holds -1.
        if ((int)app.map_size_x == 0 || this.shared_data.all_img[57] == -1)
            return;
        // Offsets of the base position within a cell, added to the source position below.
        int rest_x = sx_base % (int)app.map_cel_size;
        int rest_y = sy_base % (int)app.map_cel_size;
        int spr_prm = 100;
        int base_x = 8;
        int base_y = 8;
        int map_w;
        int map_h;
        // Mode 2 shows 64 by 64 cells, any other mode 32 by 32.
        if ((int)app.sys_save[65] == 2)
        {
            map_w = 64;
            map_h = 64;
        }
        else
        {
            map_w = 32;
            map_h = 32;
        }
        if (pos != -1 && pos != 1)
            map_px = map_px - map_w * scale * 2;

        int chr_x = (int)app.gchr_x[(int)app.v2_scr_chr] / (int)app.map_cel_size;
        int chr_y = (int)app.gchr_y[(int)app.v2_scr_chr] / (int)app.map_cel_size;
        int left = map_w;
        int top = map_h;
        // Scroll area size in cells of 60 units.
        int area_w = ((int)app.scr_max_x - (int)app.scr_min_x) / 60;
        int area_h = ((int)app.scr_max_y - (int)app.scr_min_y) / 60;
        // A scroll area that fits is centred: map_w 32 and area_w 20 give margin 6 and left -6,
        // later turned into a 6-cell skip.
        if (area_w <= left)
        {
            int margin = (left - area_w) / 2;
            if (margin < 0)
                margin *= -1;
            left = -margin;
        }
        else
        {
            // Otherwise the window is centred on the character and clamped; chr_x 50 with scroll
            // range 0-6000 gives 34, kept since 34 + 32 <= 100, while chr_x 90 gives 74, clamped
            // to 68.
            int start_x = chr_x - left / 2;
            if (start_x < (int)app.scr_min_x / 60)
                start_x = (int)app.scr_min_x / 60;
            else if (start_x + left > (int)app.scr_max_x / 60)
                start_x = (int)app.scr_max_x / 60 - left;
            left = start_x;
        }
        if (area_h <= top)
        {
            int margin = (top - area_h) / 2;
            if (margin < 0)
                margin *= -1;
            top = -margin;
        }
        else
        {
            int start_y = chr_y - top / 2;
            if (start_y < (int)app.scr_min_y / 60)
                start_y = (int)app.scr_min_y / 60;
            else if (start_y + top > (int)app.scr_max_y / 60)
                start_y = (int)app.scr_max_y / 60 - top;
            top = start_y;
        }
        int skip_x = 0;
        int skip_y = 0;
        // A negative start becomes a skip: the window narrows and the image is drawn that many
        // cells further right, e.g. 6 cells move it 12 units.
        if (left < 0)
        {
            skip_x = left * -1;
            map_w -= skip_x;
            left = 0;
        }
        if (top < 0)
        {
            skip_y = top * -1;
            map_h -= skip_y;
            top = 0;
        }
        // Marker cell relative to the window at 2 units per cell, doubled again when drawn.
        int mark_x = ((int)app.gchr_x[(int)app.v2_scr_chr] / 60 - left) * scale;
        int mark_y = ((int)app.gchr_y[(int)app.v2_scr_chr] / 60 - top) * scale;
        // With base_x 8 added later, the x offset nets out to skip_x * 2.
        int draw_x = skip_x * scale - 8;
        int draw_y = skip_y * scale;
        // From here positions are in image space, 2 units per cell.
        left *= scale;
        top *= scale;
        map_w *= scale;
        map_h *= scale;
        // Source starts at rest / 30 + left and rest / 30 + top; div is 1, so sizes pass through
        // unchanged.
        SprReqSub(this.shared_data.all_img[57], draw_x + map_px + base_x,
            draw_y + map_py + base_y,
            (rest_x / (60 / scale) + left) / div,
            (rest_y / (60 / scale) + top) / div,
            map_w / div,
            map_h / div,
            0,
            0,
            200 * div,
            200 * div,
            0,
            -1,
            0,
            spr_prm,
            100);

        // Passes the window at 4 units per cell, matching mini_map_parts_set's scale of 4, with
        // the screen origin moved 2 units up and left.
        this.mini_map_parts_set(
            app,
            (rest_x / (60 / scale) + left) * 2,
            (rest_y / (60 / scale) + top) * 2,
            map_w * 2,
            map_h * 2,
            0,
            0,
            draw_x + map_px + base_x - 2,
            draw_y + map_py + base_y - 2);

        // The marker colour flips every 8 ticks of sysTim.
        if (((int)app.sysTim / 8 & 1) == 0)
            __setColor(app, 1052896);
        else
            __setColor(app, 16777215);
        // A 4 by 4 square centred on the marker point, at 4 units per cell.
        _fillRect(
            draw_x + map_px + base_x + mark_x * 2 - 2,
            draw_y + map_py + base_y + mark_y * 2 - 2,
            4,
            4);
    }
}
