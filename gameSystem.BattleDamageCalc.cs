/*
 * Runs the core of a turn-based battle over the shared arrays in GameLib. It keeps the action
 * queue btl_act_que_tbl ordered by agility and lets a character be removed or moved within it,
 * resets a character's temporary battle state, rolls hits, criticals and party combo attacks,
 * computes damage, and picks a new target when the current one is unusable. Hit and critical
 * results travel through app fields rather than return values: atk_hit_chk and skl_critical_chk
 * write attack_hit_flg, the SYS_KEY_BUTTON_ON bit of other_flg and atk_critical_flg, and
 * btl_damage_get reads them, so those rolls must run before the damage call. Party members use
 * indices 0 to btl_ply_max - 1 and enemies btl_ply_max to btl_chr_max - 1.
 */
using System.IO.Compression;
using System.Net.Security;
using System.Security.Cryptography;
using UnityEngine.UI;
using UnityEngine;


public partial class gameSystem
{
    
    /// <summary>
    /// Removes character idx from the live queue and from btl_act_que_tbl_back. In each, every
    /// later entry within the first btl_chr_max - btl_chr_death slots shifts one place toward the
    /// front, and nothing is written to the last slot of that range, so it keeps its old value. The
    /// two queues are searched separately, so idx may sit at different positions in each. When idx
    /// is absent, the search returns KEY_DIR_SC_UP and the shift starts past it.
    /// </summary>
    private void btl_que_chr_del(GameLib app, int idx)
    {
        int a = que_tbl_pos_get(app, idx);

        a++;

        for (; a < app.btl_chr_max - app.btl_chr_death; a++)
        {
            app.btl_act_que_tbl[a - 1] = app.btl_act_que_tbl[a];
        }

        a = que_tbl_pos_get2(app, idx);

        a++;

        for (; a < app.btl_chr_max - app.btl_chr_death; a++)
        {
            app.btl_act_que_tbl_back[a - 1] = app.btl_act_que_tbl_back[a];
        }
    }

    /// <summary>
    /// Linear search of the first KEY_DIR_SC_UP slots that returns the position of idx, or
    /// KEY_DIR_SC_UP when idx is not there; btl_que_chr_pos_set treats that value as not found.
    /// </summary>
    private int que_tbl_pos_get(GameLib app, int idx)
    {
        int a = 0;

        for (; a < KEY_DIR_SC_UP && app.btl_act_que_tbl[a] != idx; a++)
        {
        }

        return a;
    }

    /// <summary>
    /// Same search as que_tbl_pos_get, but on btl_act_que_tbl_back.
    /// </summary>
    private int que_tbl_pos_get2(GameLib app, int idx)
    {
        int a = 0;

        for (; a < KEY_DIR_SC_UP && app.btl_act_que_tbl_back[a] != idx; a++)
        {
        }

        return a;
    }

    /// <summary>
    /// Moves character idx to queue slot set_idx and pushes the entries from that slot onward one
    /// place back. Example with four live slots [3,1,4,2], moving 2 to slot 1: the delete leaves
    /// [3,1,4,2] because 2 was last, the loop copies slot 2 into 3 and slot 1 into 2 to give
    /// [3,1,1,4], then writes 2 into slot 1 to give [3,2,1,4].
    /// </summary>
    private void btl_que_chr_pos_set(GameLib app, int idx, int set_idx)
    {
        // Only negative HP stops the move; a character at exactly 0 HP is still moved.
        if (app.btl_chr_hp[idx] < 0)
        {
            return;
        }

        int a;
        int b = que_tbl_pos_get(app, idx);

        if (b >= KEY_DIR_SC_UP)
        {
            return;
        }
   
        btl_que_chr_del(app, idx);

        // The loop walks down from the last live slot, so when set_idx is at or beyond it, idx is
        // placed in the last live slot without any shifting.
        a = app.btl_chr_max - app.btl_chr_death - 1;
        for (; a >= 0; a--)
        {
            if (a <= set_idx)
            {
                app.btl_act_que_tbl[a] = (short)idx;
                break;
            }
            else if (a > 0)
            {
                app.btl_act_que_tbl[a] = app.btl_act_que_tbl[a - 1];
            }
        }

        // In a tutorial battle, every queue time counter is zeroed after the move.
        if (app.btl_tut_flg != 0)
        {
            a = 0;
            for (; a < KEY_DIR_SC_UP; a++)
            {
                app.btl_act_que_time_cnt[a] = 0;
            }
        }
    }

    /// <summary>
    /// Marks every pending-position slot empty with -1; btl_que_chr_pos_ini is indexed by queue
    /// position and holds the character to move there.
    /// </summary>
    private void btl_que_chr_pos_ini_init(GameLib app)
    {
        for (int a = 0; a < KEY_DIR_SC_UP; a++)
        {
            app.btl_que_chr_pos_ini[a] = -1;
        }
    }
    
    /// <summary>
    /// Applies each pending request through btl_que_chr_pos_set in ascending slot order, so a later
    /// request can push a character placed by an earlier one one slot back.
    /// </summary>
    private void btl_que_chr_pos_ini_chk(GameLib app)
    {
        for (int a = 0; a < KEY_DIR_SC_UP; a++)
        {
            if (app.btl_que_chr_pos_ini[a] != -1)
            {
                btl_que_chr_pos_set(app, app.btl_que_chr_pos_ini[a], a);
            }
        }
    }

    /// <summary>
    /// Resets a character's temporary battle state. It clears btl_chr_flg, btl_chr_stat and every
    /// add and second-level stat bonus, and keeps only the btl_chr_flg2 and btl_chr_flg3 bits
    /// inside the fixed masks. It restores btl_chr_str, def, mnd, mdef and agl from their _keep
    /// copies and sets alpha to full. btl_chr_hp and btl_chr_vit are not touched.
    /// </summary>
    private void btl_chr_clear(GameLib app, int idx)
    {                           
        app.btl_chr_flg[idx] = 0;
        app.btl_chr_flg2[idx] &= 155190272;
        app.btl_chr_flg3[idx] &= 65536;
        app.btl_chr_stat[idx] = 0;
        app.btl_chr_add_str[idx] = 0;
        app.btl_chr_add_def[idx] = 0;
        app.btl_chr_add_agl[idx] = 0;
        app.btl_chr_add_mnd[idx] = 0;
        app.btl_chr_add_mdef[idx] = 0;
        app.btl_chr_add_str2[idx] = 0;
        app.btl_chr_add_def2[idx] = 0;
        app.btl_chr_add_agl2[idx] = 0;
        app.btl_chr_add_mnd2[idx] = 0;
        app.btl_chr_add_mdef2[idx] = 0;
        app.btl_chr_atk2[idx] = 0;
        app.btl_chr_mnd2[idx] = 0;
        app.btl_chr_mdef2[idx] = 0;
        app.btl_chr_alpha[idx] = 100;
        app.btl_chr_alpha_now[idx] = 1.0f;
        app.btl_chr_str[idx] = app.btl_chr_str_keep[idx];
        app.btl_chr_def[idx] = app.btl_chr_def_keep[idx];
        app.btl_chr_mnd[idx] = app.btl_chr_mnd_keep[idx];
        app.btl_chr_mdef[idx] = app.btl_chr_mdef_keep[idx];
        app.btl_chr_agl[idx] = app.btl_chr_agl_keep[idx];
        app.kp_add_fuyuu_ofs_y[idx] = 0;
        app.kp_add_mini_ofs_x[idx] = 0;
        app.btl_up_damage[idx] = 0;

        // Zeroes all 57 status counters through stat_counter_set, with both count arguments 0.
        for (int a = 0; a < 57; a++)
        {
            stat_counter_set(app, idx, a, 0, 0);
        }
    }
    
    /// <summary>
    /// Returns 1 when bit skill_no + 1 among bits 1 to 156 of the character's block at 3229 + cha *
    /// KEY_DIR_18 is set, otherwise 0.
    /// </summary>
    private int cha_skill_master_chk(GameLib app, int cha, int skill_no)
    {
        int a, b = 0;

        // The loop only ever tests the bit when a equals skill_no, so any skill_no outside 0 to
        // 155 returns 0 without reading the bits.
        for (a = 0; a < 156; a++)
        {
            if (a == skill_no && sint_bit_get(app, app.scr_hensu, 3229 + cha * KEY_DIR_18, KEY_DIR_18, a + 1) != 0)
            {
                b = 1;
                break;
            }
        }

        return b;
    }

    /// <summary>
    /// Sets per-character flags, status bits, counters and dcount values from fly_down_chk,
    /// equipment, script variables or monster data; jskl_set_flg is true only while the body runs.
    /// </summary>
    private void jskill_chk(GameLib app, int idx)
    {
        app.jskl_set_flg = true;

        // Party members are handled here, while enemies read bits of column KEY_DIR_7 in their
        // monster_dat_tbl row, indexed by idx - btl_ply_max.
        if (idx < app.btl_ply_max)
        {
            int a = app.scr_hensu[269 + idx];

            if (fly_down_chk(app, idx) == 0)
            {
                app.btl_chr_flg2[idx] |= 4;
                app.btl_chr_stat[idx] |= 16384;
                stat_counter_set(app, idx, KEY_DIR_17, 5, 5);
            }

            if (soubi_kouka_chk(app, idx, 84) != 0)
            {
                dcount_dat_set(app, idx, 3 + srnd(app) % 3);
            }

            // When scr_flg[142] is 1, the value scr_hensu[KEY_DIR_4] * 3 + scr_hensu[KEY_DIR_5]
            // picks the dcount value: 6 gives 9, 7 gives 7, 8 gives 5, and any other value sets
            // nothing. This call comes after the equipment roll above.
            if (app.scr_flg[142] == 1)
            {
                if (app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 6) { dcount_dat_set(app, idx, 9); }
                else if (app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 7) { dcount_dat_set(app, idx, 7); }
                else if (app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 8) { dcount_dat_set(app, idx, 5); }
            }
        }
        else
        {
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 16) != 0) { app.btl_chr_flg2[idx] |= 262144; }
            // Bit 4096 sets the same btl_chr_flg2 bit 4 and status bit 16384 as the party branch,
            // but with counter values 99 instead of 5.
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 4096) != 0) { app.btl_chr_flg2[idx] |= 4; app.btl_chr_stat[idx] |= 16384; stat_counter_set(app, idx, KEY_DIR_17, 99, 99); }
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & KEY_DIR_18) != 0) { app.btl_chr_flg[idx] |= 8192; stat_counter_set(app, idx, 7, 5, 5); }
        }

        app.jskl_set_flg = false;
    }

    /// <summary>
    /// Returns the damage use_idx deals to target_idx for command btl_com_dat and skill
    /// skillIdxSta. Mode 0 divides squared attack by the target's defence, and any other mode
    /// divides squared mnd by mdef. Fixed results, misses and special skill kinds return early. The
    /// formula path adds critical and random spread, halves for a flagged party target and ends in
    /// damage_counter_stop. A nonzero chk skips the critical bonus and the spread.
    /// </summary>
    private int btl_damage_get(GameLib app, int use_idx, int target_idx, int mode, int chk = 0)
    {
        // damage starts as the target's total defence and later serves as the divisor of the mode
        // 0 formula; a and b are the user's total mnd and the target's total mdef.
        int damage = app.btl_chr_def[target_idx] + app.btl_chr_def2[target_idx] + hinshi_param_get(app, target_idx, app.btl_chr_vit[target_idx]);
        int a = app.btl_chr_mnd[use_idx] + app.btl_chr_mnd2[use_idx] + hinshi_param_get(app, use_idx, app.btl_chr_mnd[use_idx]);
        int b = app.btl_chr_mdef[target_idx] + app.btl_chr_mdef2[target_idx] + hinshi_param_get(app, target_idx, app.btl_chr_mdef[target_idx]);
        int atk;
        int c = 0;
        int d;
        
        atk = app.btl_chr_str[use_idx] + app.btl_chr_atk2[use_idx] + hinshi_param_get(app, use_idx, app.btl_chr_str2[use_idx]);

        // For commands 9 and 2 with skillIdxSta of 156 or more, the mode argument is replaced.
        // Command 2 always uses mode 1, and command 9 uses mode 1 only when skill column 9 is 121
        // or column KEY_DIR_SC_UP is -109.
        if (app.btl_com_dat == 9 || app.btl_com_dat == 2)
        {
            if (app.skillIdxSta >= 156)
            {
                mode = 0;
                if (skill_data_tbl[app.skillIdxSta][9] == 121 || skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] == -109  || app.btl_com_dat == 2)
                {
                    mode = 1;   //Magic type skill and Heal use me count full
                }
            }
        }

        if (mode == 0)
        {
            // With a target btl_chr_def of -1 or below, and no equipment effect 112 on the user,
            // damage is not computed normally. A plain attack with effect KEY_DIR_SHARP returns
            // that effect's value, and a skill with column 8 of 82 returns its column 7. A
            // non-critical hit returns 0 (70 percent) or 1. Only a critical goes on, with defence
            // set to 100.
            if (app.btl_chr_def[target_idx] <= -1 && soubi_kouka_chk(app, use_idx, 112) == 0)
            {
                if (app.btl_com_dat == 1)
                {
                    if ((c = soubi_kouka_chk(app, use_idx, KEY_DIR_SHARP)) != 0)
                    {
                        return c;
                    }
                }

                if (skill_data_tbl[app.skillIdxSta][8] == 82)
                {
                    d = skill_data_tbl[app.skillIdxSta][7];
                    return d;
                }
                else if ((app.other_flg & SYS_KEY_BUTTON_ON) == 0 && !app.renkei_atk_clr_flg[use_idx] && !app.nor_atk_cri_flg[target_idx] && !app.atk_critical_flg)
                {
                    d = 1;
                    if (srnd(app) % 100 < 70)
                    {
                        // The 0 result also clears attack_hit_flg; effect 67 on a plain attack
                        // then raises the result to 1 without setting the flag back.
                        app.attack_hit_flg = false;
                        d = 0;
                    }
                    if (app.btl_com_dat == 1 && soubi_kouka_chk(app, use_idx, 67) != 0)
                    {
                        d = 1;
                    }
                    return d;
                }
                else
                {
                    damage = 100;
                }
            }
        }
        else if (app.btl_chr_def[target_idx] == -1 && soubi_kouka_chk(app, use_idx, 112) == 0 && !app.atk_critical_flg)
        {
            d = 1;

            if (srnd(app) % 100 < 70)
            {
                app.attack_hit_flg = false;
                d = 0;
            }

            return d;
        }

        // Column 8 equal to KEY_DIR_27 deals a percentage (column 11) of the target's
        // btl_chr_hp_write, but only with the escape flag set or a party target; otherwise the
        // normal formula runs. For example, 800 at 25 percent gives 200, which is halved to 100
        // after damage_counter_stop for a party target with btl_chr_flg bit 1.
        if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_27)
        {
            if (app.btl_esc_flg || target_idx < app.btl_ply_max)
            {
                d = skill_data_tbl[app.skillIdxSta][11];
                int e = app.btl_chr_hp_write[target_idx];
                d = e * d / 100;
                d = damage_counter_stop(app, d);
                if ((app.btl_chr_flg[target_idx] & 1) != 0 && target_idx < app.btl_ply_max) { d /= 2; }
                return d;
            }
        }

        // Column 8 equal to KEY_SENSOR_INIT returns the user's own btl_chr_hp_write unchanged.
        if (skill_data_tbl[app.skillIdxSta][8] == KEY_SENSOR_INIT)
        {
            return app.btl_chr_hp_write[use_idx];
        }

        // Column 8 equal to KEY_DIR_ASTER sets dam_limit_flg and returns 9999, or 99999 when
        // column 11 is nonzero.
        if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_ASTER)
        {
            app.dam_limit_flg = true;
            if (skill_data_tbl[app.skillIdxSta][11] == 0) { return 9999; }
            else { return 99999; }
        }


        // Column 8 equal to 73 treats column 11 as a percent chance. On success against a party
        // target, or with the escape flag, it sets hinshi_hit_flg and returns one less than the
        // target's btl_chr_hp_write. The roll is spent even when the target check then fails.
        if (skill_data_tbl[app.skillIdxSta][8] == 73 && srnd(app) % 100 < skill_data_tbl[app.skillIdxSta][11])
        {
            if (app.btl_esc_flg || target_idx < app.btl_ply_max)
            {
                app.dam_limit_flg = true;
                app.hinshi_hit_flg = true;
                d = app.btl_chr_hp_write[target_idx] - 1;
                return d;
            }
        }

        // Every path that reaches the formulas sets dam_limit_flg.
        app.dam_limit_flg = true;

        // A party user gets (a * 150 / 100)^2 / b + 10, and an enemy gets (2a)^2 / b. For example,
        // with a = 40 and b = 30, a party user deals 60 * 60 / 30 + 10 = 130 and an enemy deals 80
        // * 80 / 30 = 213.
        if (mode != 0)
        {
            if (use_idx < app.btl_ply_max)
            {
                atk = a * 150 / 100 * (a * 150 / 100) / b;
                atk += 10;
            }
            else
            {
                atk = a * 2 * (a * 2) / b;
            }

            atk = add_para_hosei_dam_get(app, use_idx, target_idx, atk, mode);
        }
        else
        {
            // Squared attack over defence: 50 * 50 / 25 = 100. In the critical case above, the
            // divisor is 100.
            atk = atk * atk / damage;
            atk = add_para_hosei_dam_get(app, use_idx, target_idx, atk, mode);
            if (use_idx < app.btl_ply_max)
            {
                // c is scr_hensu[269 + use_idx]. When scr_hensu[514 + c] is negative, or
                // btl_chr_flg2 bit 0x40000000 is clear and that item's item_dat_tbl column 1 is
                // not 3, the user's own btl_chr_pos cuts the damage: position 1 by a quarter,
                // position 2 by a third (120 becomes 80).
                c = app.scr_hensu[269 + use_idx];
                if (app.scr_hensu[514 + c] < 0 || ((app.btl_chr_flg2[use_idx] & 0x40000000) == 0 && item_dat_tbl[app.scr_hensu[514 + c]][1] != 3))
                {
                    if (app.btl_chr_pos[use_idx] == 1)
                    {
                        atk -= atk / 4;
                    }
                    else if (app.btl_chr_pos[use_idx] == 2)
                    {
                        atk -= atk / 3;
                    }
                }

                // Damage from one party member to another is quartered, after the position cut.
                if (target_idx < app.btl_ply_max)
                {
                    atk /= 4;
                }
            }
            else if (app.btl_chr_pos[target_idx] == 2)
            {
                atk -= atk / 3;
            }
            else if (app.btl_chr_pos[target_idx] == 1)
            {
                atk -= atk / 4;
            }
        }

        if (app.btl_com_dat == 9 || app.btl_com_dat == 2 || mode != 0)
        {
            atk = zoku_hosei_chk(app, use_idx, target_idx, atk, skill_data_tbl[app.skillIdxSta][1]);
        }

        if (chk == 0)
        {
            // A critical is any of: the SYS_KEY_BUTTON_ON bit, the user's renkei_atk_clr_flg, the
            // target's nor_atk_cri_flg, or atk_critical_flg. It adds half again, and equipment
            // effect 201 then scales the result by its value as a percent, so 150 at 120 becomes
            // 180.
            if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0 || app.renkei_atk_clr_flg[use_idx] || app.nor_atk_cri_flg[target_idx] || app.atk_critical_flg)
            {
                atk += atk / 2;
                d = soubi_kouka_chk(app, use_idx, 201);
                if (d > 0)
                {
                    atk = atk * d / 100;
                }
                // Random spread of plus or minus atk / 10: with atk 180, srnd % 37 - 18 gives -18
                // to 18 when srnd is non-negative.
                d = srnd(app) % (atk / 10 * 2 + 1) - atk / 10;
                atk += d;
                // The damage draw request is skipped for skills whose column 3 is KEY_DIR_SC_DN,
                // KEY_DIR_1, 11, 8 or 6, or whose column 2 is 1 or 2.
                if (skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_SC_DN && skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_1 && skill_data_tbl[app.skillIdxSta][3] != 11 && skill_data_tbl[app.skillIdxSta][3] != 8 && skill_data_tbl[app.skillIdxSta][3] != 6 && skill_data_tbl[app.skillIdxSta][2] != 2 && skill_data_tbl[app.skillIdxSta][2] != 1)
                {
                    dam_draw_req(app, target_idx, 0, 3, 4, 0);
                }
            }
            else
            {
                d = srnd(app) % (atk / 10 * 2 + 1) - atk / 10;
                atk += d;
            }
        }

        // Same halving as the percentage skill above: a party target with btl_chr_flg bit 1 takes
        // half.
        if ((app.btl_chr_flg[target_idx] & 1) != 0 && target_idx < app.btl_ply_max)
        {
            atk >>= 1;
        }

        // On the formula path, damage_counter_stop is the last step; of the early returns, only
        // the KEY_DIR_27 percentage also passes through it.
        atk = damage_counter_stop(app, atk);

        return atk;
    }

    private int zoku_hosei_chk(GameLib app, int use_idx, int target_idx, int damage, int zoku)
    {
        return damage;
    }

    /// <summary>
    /// Returns 2 when the attack's element beats the target's, 1 when the target's element is the
    /// same or beats it, and 0 when either has none. The attack's element is the skill's (column 1
    /// bits 1, 2 and 4 are elements 1, 2 and 3) for commands 9 and 2, and the attacker's own for a
    /// plain attack (command 1). Elements go round as in btl_status_rnd_get: 1 beats 3, 2 beats 1
    /// and 3 beats 2.
    /// </summary>
    private int weak_zoku_action_chk(GameLib app, int use_idx, int target_idx)
    {
        int atk = 0;
        int def = get_btl_chr_zoku(app, target_idx);
        if (app.btl_com_dat == 9 || app.btl_com_dat == 2)
        {
            int bit = skill_data_tbl[app.skillIdxSta][1];
            // Only a single bit 1, 2 or 4 counts; any other column 1 value, including combined
            // bits, means no element and a result of 0.
            atk = (bit == 1) ? 1 : (bit == 2) ? 2 : (bit == 4) ? 3 : 0;
        }
        else if (app.btl_com_dat == 1)
        {
            // Commands other than 1, 2 and 9 leave atk at 0, so the result is 0.
            atk = get_btl_chr_zoku(app, use_idx);
        }
        if (atk == 0 || def == 0)
        {
            return 0;
        }
        // For example, atk 2 gives (2 + 1) % 3 + 1 = 1, so a target of element 1 returns 2, while
        // a target of element 2 or 3 returns 1.
        return (def == (atk + 1) % 3 + 1) ? 2 : 1;
    }

    /// <summary>
    /// Lets other party members join an attack on enemy tag as a combo. Each qualifying member who
    /// wins a 50 percent roll, or has equipment effect 108, gets its own hit and critical roll
    /// through atk_hit_chk mode 2, which cannot start another combo. other_flg and atk_btl_wait are
    /// saved at entry and restored before returning, and attack_hit_flg is set back to true.
    /// Returns the number of joiners.
    /// </summary>
    private int renkei_set(GameLib app, int tag)
    {
        int a, b = 0, c = 0, fset;
        short other = app.other_flg;
        sbyte save = app.atk_btl_wait;

        fset = 6;
        app.atk_btl_wait = 5;
        for (a = 0; a < app.btl_ply_max; a++)
        {
            // Candidates are alive, not at the head of the queue, not tag, have btl_chr_vector 0
            // and equipment effect 79, and have none of the masked bits in btl_chr_stat,
            // btl_chr_flg2 or btl_chr_flg.
            if (a != app.btl_act_que_tbl[0] && app.btl_chr_hp[a] > 0 && (app.btl_chr_stat[a] & 11520) == 0 && soubi_kouka_chk(app, a, 79) != 0 && (app.btl_chr_flg2[a] & 1107820544) == 0 && tag != a && app.btl_chr_vector[a] == 0 && (app.btl_chr_flg[a] & 17432580) == 0)
            {
                if (srnd(app) % 100 < 50 || soubi_kouka_chk(app, a, 108) != 0)
                {
                    app.btl_chr_flg2[a] |= 524288;
                    // The critical bit is cleared before each joiner's roll, so renkei_atk_clr_flg
                    // records only that joiner's critical.
                    app.other_flg &= ~SYS_KEY_BUTTON_ON;
                    atk_hit_chk(app, a, tag, 2);
                    app.renkei_atk_hit_flg[a] = app.attack_hit_flg;
                    app.renkei_atk_clr_flg[a] = false;
                    if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0)
                    {
                        app.renkei_atk_clr_flg[a] = true;
                    }

                    app.renkei_atk_chr_idx[a] = (sbyte)tag;
                    // Moves are queued only for joiners that hit, and only when
                    // sys_save[KEY_DIR_8] is 1 and neither auto flag is set; a joiner that misses
                    // still gets the animation request below.
                    if (app.attack_hit_flg && !app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_8] == 1 && !app.btl_auto_flg)
                    {
                        // The joiner goes to enemy object 9 + tag - btl_ply_max, offset by 0.7 *
                        // (c + 1) in z, with c counting joiners already moved. In x it is offset
                        // by minus (1 + btl_chr_width * 105 / 100 / 200), where the first division
                        // is integer. It then returns to its own object's position, using fset
                        // shifted by KEY_DIR_16.
                        Vector3 b2 = GSYS.cobj_data_obj[9 + tag - app.btl_ply_max].transform.position;
                        Vector3 a2 = GSYS.cobj_data_obj[app.scr_hensu[269 + a]].transform.position;
                        b2.z += 0.7f * (c + 1);
                        b2.x -= (1f + app.btl_chr_width[tag] * 105 / 100 / 200f);

                        if (app.scr_hensu[317] == 999)
                        {
                            b2.y += 2.0f;
                        }
                        btl_chr_trans_req_set(app, a, b2, 10f, app.atk_btl_wait, fset);
                        btl_chr_trans_req_set(app, a, a2, 10f, app.atk_btl_wait, KEY_DIR_16 + fset);
                        c++;
                        app.battle_efe_idx = (short)(btl_nor_atk_efe_set(app, a, tag + 1, fset, Vector3.zero, 0));
                    }
                    btl_animation_req2(app, app.scr_hensu[269 + a], 5, 0, 0, fset);
                    b++;
                    // fset starts at 6 and grows by 6 per joiner, so each joiner's transition and
                    // animation requests carry a distinct fset.
                    fset += 6;
                }
            }
        }

        app.other_flg = other;
        app.attack_hit_flg = true;
        // With at least one joiner, the head of the queue has btl_chr_flg bit 2 cleared and gets
        // the joiners' btl_chr_flg2 bit. Its renkei_atk_clr_flg follows the critical bit as it was
        // on entry, and that bit is then cleared.
        if (b != 0)
        {
            app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~2;
            app.btl_chr_flg2[app.btl_act_que_tbl[0]] |= 524288;
            app.renkei_atk_clr_flg[app.btl_act_que_tbl[0]] = false;
            if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0)
            {
                app.renkei_atk_clr_flg[app.btl_act_que_tbl[0]] = true;
            }
            if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_8] == 1 && !app.btl_auto_flg)
            {
                app.battle_efe_idx = (short)(btl_nor_atk_efe_set(app, app.btl_act_que_tbl[0], tag + 1, 0, Vector3.zero, 0));
            }
            app.other_flg &= ~SYS_KEY_BUTTON_ON;
        }

        app.atk_btl_wait = save;
        return b;
    }

    /// <summary>
    /// Rolls a skill critical into atk_critical_flg, which is cleared first, so any party target
    /// leaves it false. The chance starts at 3 percent. A party user adds weapon parameter 24
    /// (unless -1), equipment effect 152, and effect 186 against a target with btl_chr_def of -1.
    /// cri_per_num is added when btl_chr_flg2 bit 536870912 is set. Weapon 5 plus effect 152 of 4
    /// gives 12 percent.
    /// </summary>
    private void skl_critical_chk(GameLib app, int idx, int tag, int vib_chk_off = 0)
    {
        int a = 3;

        app.atk_critical_flg = false;
        if (tag >= app.btl_ply_max)
        {
            if (idx < app.btl_ply_max)
            {
                int b = get_wep_param_chk(app, app.scr_hensu[1734 + app.scr_hensu[269 + idx]], 24);
                if (b != -1)
                {
                    a += b;
                }
                int c = soubi_kouka_chk(app, idx, 152);
                if (c != 0)
                {
                    a += c;
                }
                c = soubi_kouka_chk(app, idx, 186);
                if (c != 0 && app.btl_chr_def[tag] == -1)
                {
                    a += c;
                }
            }

            if ((app.btl_chr_flg2[idx] & 536870912) != 0)
            {
                a += app.cri_per_num[idx];
            }

            if (srnd(app) % 100 < a)
            {
                app.atk_critical_flg = true;
                // A nonzero vib_chk_off suppresses the vibration on a critical.
                if (vib_chk_off == 0)
                {
                    vib_time_set(app, 3);
                }
            }
        }
    }

    /// <summary>
    /// Rolls hit and critical for a normal attack by idx on target. The miss chance is 2 percent,
    /// or 0 with equipment effect 67 or btl_chr_flg3 bit 4194304. The critical chance is built as
    /// in skl_critical_chk, plus effect 86 against a target with btl_chr_flg2 bit 134217728.
    /// Results go to attack_hit_flg and the SYS_KEY_BUTTON_ON bit of other_flg; the target's
    /// nor_atk_hit_flg and nor_atk_cri_flg are only cleared here.
    /// </summary>
    private void atk_hit_chk(GameLib app, int idx, int target, int mode)
    {
        int a = 3;
        int b = 2;

        if ((app.btl_chr_flg2[idx] & 536870912) != 0)
        {
            a += app.cri_per_num[idx];
            // The 100 cap covers only the base plus cri_per_num; the additions after it can push
            // the chance above 100.
            if (a > 100)
            {
                a = 100;
            }
        }

        if (idx < app.btl_ply_max)
        {
            int c = get_wep_param_chk(app, app.scr_hensu[1734 + app.scr_hensu[269 + idx]], 24);
            if (c != -1)
            {
                a += c;
            }
            int d = soubi_kouka_chk(app, idx, 152);
            if (d != 0)
            {
                a += d;
            }
            d = soubi_kouka_chk(app, idx, 186);
            if (d != 0 && app.btl_chr_def[target] == -1)
            {
                a += d;
            }
        }

        if ((app.btl_chr_flg2[target] & 134217728) != 0)
        {
            a += soubi_kouka_chk(app, idx, 86);
        }

        if (soubi_kouka_chk(app, idx, 67) != 0 || (app.btl_chr_flg3[idx] & 4194304) != 0)
        {
            b = 0;
        }

        app.other_flg &= ~SYS_KEY_BUTTON_ON;
        app.nor_atk_hit_flg[target] = false;
        app.nor_atk_cri_flg[target] = false;
        app.attack_hit_flg = true;

        // Tutorial battles always hit, never crit, start no combo and add no gauge.
        if (app.btl_tut_flg != 0)
        {
            return;
        }

        // The critical roll happens only when the miss roll fails, so a miss is never a critical;
        // each roll draws its own srnd.
        if (srnd(app) % 100 < b)
        {
            app.attack_hit_flg = false;
        }
        else if (srnd(app) % 100 < a)
        {
            app.other_flg |= SYS_KEY_BUTTON_ON;
        }

        // Status bits 3328 on the target force a hit even after a miss roll, still without a
        // critical.
        if ((app.btl_chr_stat[target] & 3328) != 0)
        {
            app.attack_hit_flg = true;
        }

        // Combos start only from a party member's hit on an enemy with mode 0 and other_flg bit 8
        // clear. renkei_set restores other_flg, so this attack's critical bit survives the combo.
        if (idx < app.btl_ply_max && (app.other_flg & 8) == 0 && mode == 0 && app.attack_hit_flg && target >= app.btl_ply_max)
        {
            if (renkei_set(app, target) != 0)
            {
                item_kouka_msg_set(app, app.kouka_hatudou_soubi, 0);
            }
        }

        // A critical passes 1 to tr_gauge_add for a party attacker and -2 for an enemy one, both
        // with the attacker's index.
        if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0)
        {
            if (idx < app.btl_ply_max)
            {
                tr_gauge_add(app, 1, idx);
            }
            else
            {
                tr_gauge_add(app, -2, idx);
            }
        }
    }

    /// <summary>
    /// Returns idx unchanged while that character is alive and lacks btl_chr_flg bit 16777216.
    /// Otherwise it picks a replacement from idx's own side. Mode 3 takes the first usable one
    /// whose btl_chr_pos is neither 1 nor 2, mode 0 picks in a fixed order, and any other mode
    /// picks at random.
    /// </summary>
    private short target_reset(GameLib app, int idx, int mode)
    {
        int a = 0;
        int b = 0;
        int c, d = 0;
        int e = 5;
        int f = e + 9;

        if (app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & 16777216) != 0)
        {
            a = app.btl_ply_max;
            b = app.btl_chr_max;
            if (idx < app.btl_ply_max)
            {
                a = 0;
                b = app.btl_ply_max;
            }
            c = a;
            if (mode == 3)
            {
                for (; a < b; a++)
                {
                    if (app.btl_chr_hp[a] > 0 && ((app.btl_chr_flg[a] & 16777216) == 0) && app.btl_chr_pos[a] != 2 && app.btl_chr_pos[a] != 1)
                    {
                        break;
                    }
                }
                if (a != b)
                {
                    return (short)a;
                }
                // When mode 3 finds nobody, the start is reset and, since mode is not 0, the
                // random pick below runs.
                a = c;
            }
            // On the party side, mode 0 takes the first usable member in index order. For enemies,
            // e walks btl_chr_area values 5 to 13 and takes the first usable enemy in the lowest
            // area that has one. Failing that, it tries the first enemy and repeats the search. If
            // nothing qualifies, 0 is returned.
            if (mode == 0)
            {
                idx = 0;
                for (; a < b; a++)
                {
                    d = a;
                    if (c == app.btl_ply_max)
                    {
                        while (true)
                        {
                            d = c;
                            for (; d < b; d++)
                            {
                                if (e == app.btl_chr_area[d] && app.btl_chr_hp[d] > 0 && (app.btl_chr_flg[d] & 16777216) == 0)
                                {
                                    break;
                                }
                            }
                            if (d != b)
                            {
                                break;
                            }
                            e++;
                            if (e >= f)
                            {
                                if (c == app.btl_ply_max)
                                {
                                    e = 5;
                                }
                                else
                                {
                                    e = 0;
                                }
                                d = c;
                                break;
                            }
                        }
                    }
                    if (app.btl_chr_hp[d] > 0 && (app.btl_chr_flg[d] & 16777216) == 0)
                    {
                        idx = d;
                        break;
                    }
                }
            }
            else
            {
                // Each pass takes each usable candidate in index order with a 50 percent chance.
                // With two candidates, the first is chosen 50 percent of the time, the second 25
                // percent, and the other 25 percent starts a new pass. A pass with no usable
                // candidate returns the first index of the side.
                while (true)
                {
                    idx = -1;
                    a = c;
                    d = 0;
                    for (; a < b; a++)
                    {
                        if (app.btl_chr_hp[a] > 0 && ((app.btl_chr_flg[a] & 16777216) == 0))
                        {
                            d++;
                            if (srnd(app) % 100 < 50)
                            {
                                idx = a;
                                break;
                            }
                        }
                    }
                    if (idx != -1)
                    {
                        break;
                    }
                    if (d == 0)
                    {
                        idx = c;
                        break;
                    }
                }
            }
        }
        return (short)idx;
    }

    /// <summary>
    /// Builds the action queue. Mode 1 puts the party first, then the enemies, each group by
    /// descending agility; mode 2 puts the enemies first, then the party; any other mode sorts all
    /// characters together. Each group's first entry is written before que_tbl_fset, which expects
    /// it to be there.
    /// </summary>
    private void btl_que_tbl_set(GameLib app, int mode)
    {
        int a;

        app.moji_time = 6;
        if (mode == 1)
        {
            app.btl_moji_flg |= 4;
            app.btl_act_que_tbl[0] = 0;
            que_tbl_fset(app, 0, 0, app.btl_ply_max);
            app.btl_act_que_tbl[app.btl_ply_max] = app.btl_ply_max;
            que_tbl_fset(app, app.btl_ply_max, app.btl_ply_max, app.btl_emy_max);
            act_time_ini(app, 2, 0);
            // Unless scr_hensu[317] is 999, each enemy whose btl_emy_no is not 999 gets
            // btl_chr_vector 1 and its object 9 + a - btl_ply_max is passed to M_postRotate2 with
            // 0, 180, 0.
            if (app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999)
            {
                a = app.btl_ply_max;
                for (; a < app.btl_chr_max; a++)
                {
                    if (app.btl_emy_no[a - app.btl_ply_max] != 999)
                    {
                        app.btl_chr_vector[a] = 1;
                        M_postRotate2(9 + a - app.btl_ply_max, 0, 180f, 0);
                    }
                }
            }
        }
        else if (mode == 2)
        {
            app.btl_moji_flg |= 8;
            app.btl_act_que_tbl[0] = app.btl_ply_max;
            que_tbl_fset(app, 0, app.btl_ply_max, app.btl_emy_max);
            app.btl_act_que_tbl[app.btl_emy_max] = 0;
            que_tbl_fset(app, app.btl_emy_max, 0, app.btl_ply_max);
            a = 0;
            // Each party member gets btl_chr_vector 1, and btl_chr_pos 0 becomes 1 while any other
            // value becomes 0. It is then repositioned with that pos times 0.21, and its object
            // gets the same 180 rotation.
            for (; a < app.btl_ply_max; a++)
            {
                app.btl_chr_vector[a] = 1;
                if (app.btl_chr_pos[a] == 0)
                {
                    app.btl_chr_pos[a] = 1;
                }
                else
                {
                    app.btl_chr_pos[a] = 0;
                }
                btl_chr_pos_reset(app, a, 0, app.btl_chr_pos[a] * 0.21f, 1.0f, 1.0f, 1.0f);
                M_postRotate2(app.scr_hensu[269 + a], 0, 180f, 0);
            }
            act_time_ini(app, 3, 0);
        }
        else
        {
            // Also zeroes btlaniTime and the moji_time set just above, and calls act_time_ini for
            // both 0 and 1.
            app.btlaniTime = 0;
            app.moji_time = 0;
            app.btl_act_que_tbl[0] = 0;
            que_tbl_fset(app, 0, 0, app.btl_chr_max);
            act_time_ini(app, 0, 1);
            act_time_ini(app, 1, 1);
        }
    }

    /// <summary>
    /// Insertion sort that places character indices min_idx to min_idx + max - 1 into
    /// btl_act_que_tbl from str_idx, highest btl_chr_agl first. The caller must already have
    /// written min_idx into slot str_idx. Ties keep the lower index first, since only a strictly
    /// smaller agility is shifted. Agilities 10, 30, 20 for characters 0, 1, 2 give [1, 0] after i
    /// = 1 and [1, 2, 0] after i = 2.
    /// </summary>
    private void que_tbl_fset(GameLib app, int str_idx, int min_idx, int max)
    {
        for (int i = 1; i < max; i++)
        {
            int j = i - 1;
            for (; j >= 0; j--)
            {
                int a = app.btl_chr_agl[app.btl_act_que_tbl[j + str_idx]];
                int b = app.btl_chr_agl[i + min_idx];
                if (a < b)
                {
                    // i - (i - (j + 1)) equals j + 1, so the slower entry moves one slot back.
                    app.btl_act_que_tbl[i - (i - (j + 1)) + str_idx] = app.btl_act_que_tbl[j + str_idx];
                }
                else
                {
                    break;
                }
            }
            app.btl_act_que_tbl[j + 1 + str_idx] = (short)(i + min_idx);
        }
    }
}
