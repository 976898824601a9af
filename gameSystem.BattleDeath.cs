/*
 * Resolves the death of one battle slot: idx values below app.btl_ply_max are party members, and
 * higher values are monsters whose per-monster arrays are read at idx - app.btl_ply_max.
 * btl_death_set first saves several flag bits. It then zeroes HP, clears the slot and removes it
 * from the action queue. Next it runs either the party cleanup (animations, effect objects, HP and
 * SP caps) or the monster path (death effects, experience, gold and skill point totals, item drops
 * into app.getItem, counters and quest tallies). Last, it sets the saved bits again. The three
 * tables declared above feed the monster reward and effect choices, and each destroyed object held
 * in app's effect arrays sets GSYS.res_unload_req_flg to 1. Killing monster 89 or 999 calls
 * btl_death_set again with mode 0 for each monster still alive.
 */
using System;
using System.Linq;
using UnityEngine;

public partial class gameSystem
{

    // {-, quest flag, cap, counter, monster, kind, scr_hensu/scr_flg, area}: no quest counts kills
    private short[,] sub_quest_mon_cnt = new short[0, 8];
    /// <summary>
    /// Static, so one value is shared by all gameSystem instances.
    /// </summary>
    public static int res_unload_req_flg;
    // by monster image 0-3 and difficulty 0-3 (scr_flg[140]): percents, 6 experience and 7 gold; all 100
    private short[,,] emy_nanido_per_tbl = new short[,,]{
        { { 100, 100, 100, 100, 100, 100, 100, 100 }, { 100, 100, 100, 100, 100, 100, 100, 100 }, { 100, 100, 100, 100, 100, 100, 100, 100 }, { 100, 100, 100, 100, 100, 100, 100, 100 } },
        { { 100, 100, 100, 100, 100, 100, 100, 100 }, { 100, 100, 100, 100, 100, 100, 100, 100 }, { 100, 100, 100, 100, 100, 100, 100, 100 }, { 100, 100, 100, 100, 100, 100, 100, 100 } },
        { { 100, 100, 100, 100, 100, 100, 100, 100 }, { 100, 100, 100, 100, 100, 100, 100, 100 }, { 100, 100, 100, 100, 100, 100, 100, 100 }, { 100, 100, 100, 100, 100, 100, 100, 100 } },
        { { 100, 100, 100, 100, 100, 100, 100, 100 }, { 100, 100, 100, 100, 100, 100, 100, 100 }, { 100, 100, 100, 100, 100, 100, 100, 100 }, { 100, 100, 100, 100, 100, 100, 100, 100 } },
    };
    // by field (scr_hensu[299], 0-28 and 99): the skill point base of a defeated enemy, 1 (the reader's default) in every area
    private int[][] skill_point_base_tbl = new int[][]{
        new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 },
        new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 },
        new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 },
    }.Concat(Enumerable.Repeat(new int[]{ 1 }, 71)).ToArray();
    // monsters with the other death effect: none
    private int[] death_efe_chg_mon_tbl = new int[]{};
    /// <summary>
    /// Kills battle slot idx. The mode values the code tests are 2, 3 and 4. Mode 2 plays no death
    /// effect and grants no rewards. Mode 3 raises gold by 30%, skips kill counter 1099 and counts
    /// quest rows of kind 1. Mode 4 counts quest rows of either kind. Any other value, such as the
    /// 0 used for chained kills, takes the default path.
    /// </summary>
    private void btl_death_set(gameSystem.GameLib app, int idx, int mode)
    {
        long work;
        long work2;
        long work3;
        long work4;
        int def_idx;
        int cnt;
        int por_mon;
        int efe_wait;
        int medal_flg;
        int drop_item_no;
        int weapon_no;
        // These are drop chances in percent: percentage_base for the common item (monster data
        // column KEY_DIR_2) and everafter_percentage_base for the rare one (column KEY_DIR_3).
        // They hold 0 and 1 until the drop code sets them to 10 and 2.
        int percentage_base = 0;
        int everafter_percentage_base = 1;
        int gold_up = 1;
        // Set by any drop added for this kill; the equipment effect 68 copy of the last drop
        // requires it.
        bool dropitem_flg = false;
        // These flags copy bits of btl_chr_flg, btl_chr_flg2 and btl_chr_flg3 before btl_chr_clear
        // runs, so the same bits can be set again at the end of the method.
        bool fuyuu_flg = false;
        bool fuyuu_chr_flg = false;
        bool maeuke_flg = false;
        bool nigaoe_flg = false;
        bool bitmap_flg = false;
        bool tag_disp_flg = false;

        // Only a monster slot inside the battle range is reported to monster_zukan_info_set_req,
        // with its monster number and the value 2.
        if ((idx >= app.btl_ply_max) && (idx < app.btl_chr_max))
        {
            monster_zukan_info_set_req(app, app.btl_emy_no[idx - app.btl_ply_max], 2);
        }

        // For bit 4 of btl_chr_flg2, a monster keeps the bit: fuyuu_flg sets it again later,
        // together with stat bit 16384. A party member instead has btl_fuyuu_pos_reset called and
        // loses the bit.
        if ((app.btl_chr_flg2[idx] & 4) != 0)
        {
            if (idx >= app.btl_ply_max)
            {
                fuyuu_flg = true;
            }
            else
            {
                btl_fuyuu_pos_reset(app, idx);
            }
        }

        // Read only on the party path, where it asks for the scale kept in btl_chr_scale_kp to be
        // applied again.
        if ((app.btl_chr_flg2[idx] & 33554432) != 0)
        {
            maeuke_flg = true;
        }

        // The dying slot is the one acting now (head of btl_act_que_tbl). The KEY_DIR_2 bit set in
        // other_flg here later blocks the equipment effect 68 drop copy, and this method never
        // clears it.
        if (idx == app.btl_act_que_tbl[0])
        {
            app.other_flg = (short)((app.other_flg | KEY_DIR_2));
            app.bcombo_ply_flg = false;
        }

        if ((app.btl_chr_flg[idx] & 33554432) != 0)
        {
            fuyuu_chr_flg = true;
        }

        if ((app.btl_chr_flg3[idx] & 128) != 0)
        {
            nigaoe_flg = true;
        }

        if ((app.btl_chr_flg3[idx] & KEY_DIR_2) != 0)
        {
            bitmap_flg = true;
        }

        if ((app.btl_chr_flg3[idx] & 4) != 0)
        {
            tag_disp_flg = true;
        }

        // Either bit triggers a colour request: 102,102,255 when flg2 bit 16777216 is also set,
        // plain white otherwise.
        if (((app.btl_chr_flg2[idx] & SYS_KEY_BUTTON_ON) != 0) || ((app.btl_chr_flg[idx] & 8388608) != 0))
        {
            if ((app.btl_chr_flg2[idx] & 16777216) != 0)
            {
                btl_chr_color_req_set(app, idx, 102, 102, 255, KEY_DIR_16, 0);
            }
            else
            {
                btl_chr_color_req_set(app, idx, 255, 255, 255, KEY_DIR_16, 0);
            }
        }

        // A monster slot stores its HP in keep_death_hp before the HP is zeroed below. If a party
        // member is acting, that member's gauge gains 10 through tr_gauge_add, or 2 when
        // btl_esc_flg is set.
        if (idx >= app.btl_ply_max)
        {
            app.keep_death_hp[idx - app.btl_ply_max] = app.btl_chr_hp[idx];

            if (app.btl_act_que_tbl[0] < app.btl_ply_max)
            {
                if (app.btl_esc_flg == false)
                {
                    tr_gauge_add(app, 10, app.btl_act_que_tbl[0]);
                }
                else
                {
                    tr_gauge_add(app, 2, app.btl_act_que_tbl[0]);
                }
            }
        }

        // From here the slot counts as dead: HP and written HP are 0, the slot is cleared and
        // taken out of the queue, and btl_chr_death rises. Every flag bit and HP value needed
        // later was read above, before this clear.
        app.btl_chr_hp[idx] = 0;
        app.btl_chr_hp_write[idx] = 0;
        btl_chr_clear(app, idx);
        btl_que_chr_del(app, idx);
        app.btl_chr_death++;

        Animator[] comps;

        // Party path. The value at scr_hensu[269 + idx] indexes this member's object, effect
        // object, stat and limit entries.
        if (idx < app.btl_ply_max)
        {
            comps = GSYS.cobj_data_obj[(int)app.scr_hensu[269 + idx]].GetComponentsInChildren<Animator>();
            foreach (Animator c in comps)
            {
                // Each Animator under the member's object gets its speed set to spd_base *
                // ply_speed.
                c.speed = spd_base * ply_speed;
            }
            app.btl_ply_death++;
            app.scr_hensu[800 + app.scr_hensu[269 + idx]] = 0;
            app.btl_chr_bp_write[idx] = 0;
            tr_gauge_add(app, -20, idx);

            // Any monster whose tag_lock_idx names this member is set to -1, so no lock still
            // points at the dead slot.
            for (cnt = app.btl_ply_max; cnt < app.btl_chr_max; cnt++)
            {
                if (app.tag_lock_idx[cnt - app.btl_ply_max] == idx)
                {
                    app.tag_lock_idx[cnt - app.btl_ply_max] = -1;
                }
            }
            // All running animations are stopped and queued requests cleared before the two new
            // requests (3, then 1) are made, so older requests cannot run after them.
            chr_btl_animation_all_stop(app, app.scr_hensu[269 + idx], -1);
            btl_obj_animation_req_clear(app, app.scr_hensu[269 + idx]);
            btl_animation_req(app.scr_hensu[269 + idx], 3, 0f, 0);
            btl_animation_req(app.scr_hensu[269 + idx], 1, 0f, 0);

            // Each stored effect object is destroyed and its slot set to null, so later null
            // checks skip it, and res_unload_req_flg becomes 1.
            if (app.btl_efe_obj_id[(int)app.scr_hensu[269 + idx]] != null)
            {//死亡時のエフェクトID削除
                UnityEngine.Object.Destroy(app.btl_efe_obj_id[(int)app.scr_hensu[269 + idx]]);
                app.btl_efe_obj_id[(int)app.scr_hensu[269 + idx]] = null;
                GSYS.res_unload_req_flg = 1;
            }

            if (app.btl_efe_obj_id_ijou[idx] != null)
            {
                UnityEngine.Object.Destroy(app.btl_efe_obj_id_ijou[idx]);
                app.btl_efe_obj_id_ijou[idx] = null;
                GSYS.res_unload_req_flg = 1;
            }

            if (app.limit_efe_obj_id[idx] != null)
            {//limit削除
                UnityEngine.Object.Destroy(app.limit_efe_obj_id[idx]);
                app.limit_efe_obj_id[idx] = null;
                GSYS.res_unload_req_flg = 1;
            }
            {
                // A scene object named limit plus the member number, for example limit3 for member
                // 3, is also found and destroyed. The monster path uses the slot index in this
                // name instead. When Find returns null, nothing is destroyed.
                GameObject limit_char = GameObject.Find(string.Format("limit{0}", app.scr_hensu[(int)(269 + idx)]));
                if (limit_char != null)
                {
                    UnityEngine.Object.Destroy(limit_char);
                }
            }
            // Entry 0 of btl_ply_zoku is reset whichever member died.
            app.btl_ply_zoku[0] = 0;

            // An HP max above the value from chr_para_get with 8 is cut back to it: a max of 1200
            // over a value of 1000 becomes 1000.
            if (app.btl_chr_hp_max[idx] > chr_para_get(app, app.scr_hensu[269 + idx], 8))
            {
                app.btl_chr_hp_max[idx] = chr_para_get(app, app.scr_hensu[269 + idx], 8);
            }

            // SP max is capped at the sum of the scr_hensu entries at 418, 554 and 730 plus the
            // member number. The cap comes before the written SP is clamped to it, and btl_chr_sp
            // is then read back through get_btl_chr_sp_write.
            if (app.btl_chr_sp_max[idx] > app.scr_hensu[418 + app.scr_hensu[269 + idx]] + app.scr_hensu[554 + app.scr_hensu[269 + idx]] + app.scr_hensu[730 + app.scr_hensu[269 + idx]])
            {
                app.btl_chr_sp_max[idx] = app.scr_hensu[418 + app.scr_hensu[269 + idx]] + app.scr_hensu[554 + app.scr_hensu[269 + idx]] + app.scr_hensu[730 + app.scr_hensu[269 + idx]];
            }

            if (app.btl_chr_sp_write[idx] > app.btl_chr_sp_max[idx])
            {
                app.btl_chr_sp_write[idx] = app.btl_chr_sp_max[idx];
            }

            app.btl_chr_sp[idx] = get_btl_chr_sp_write(app, idx);
            if (maeuke_flg == true)
            {//前受状態は復活
                // The kept scale is passed as a whole percent: 1.0 becomes 100, 0.75 becomes 75.
                btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * 100f), KEY_DIR_16, 10);
            }
            // A dead member does not stay in btl_dam_kabau_chr; the marker is cleared when it
            // names idx.
            if ((app.btl_dam_kabau_chr != -1) && (app.btl_dam_kabau_chr == idx))
            {
                app.btl_dam_kabau_chr = -1;
            }
        }
        else
        {//モンスター
            // com_set_selUse is compared with the monster index, not the slot index; when it names
            // this monster, the selection and area check are reset to -1.
            if (app.com_set_selUse == idx - app.btl_ply_max)
            {
                //倒しました！
                app.com_set_selUse = -1;
                app.com_set_area_check = -1;
            }

            // Death effects play only when non_jaaku_mon_chk returns 0 and mode is not 2.
            if ((non_jaaku_mon_chk(app, idx) == 0) && (mode != 2))
            {
                // This test passes for monster numbers below 999 or from 1005 upward, so 999 to
                // 1004 get no effect here. Effects also need btl_auto_flg off and
                // sys_save[KEY_DIR_8] equal to 1.
                if ((app.btl_emy_no[idx - app.btl_ply_max] < 999) || ((app.btl_emy_no[idx - app.btl_ply_max] >= 999) && ((app.btl_emy_no[idx - app.btl_ply_max] < 999) || (app.btl_emy_no[idx - app.btl_ply_max] >= 1005))))
                {
                    if ((app.btl_auto_flg == false) && (app.sys_save[KEY_DIR_8] == 1))
                    {
                        efe_pos_set(app, idx, 0);
                        // Linear search of death_efe_chg_mon_tbl: cnt ends below the table length
                        // only on a match. With the empty table, cnt stays 0 and the length test
                        // fails.
                        for (cnt = 0; cnt < death_efe_chg_mon_tbl.Length; cnt++)
                        {
                            if (death_efe_chg_mon_tbl[cnt] == app.btl_emy_no[idx - app.btl_ply_max])
                            {
                                break;
                            }
                        }
                        // Monsters 89 and 93 get six effect 7 requests, at offsets 0, -100 and
                        // +100 on the third coordinate, each twice, with a different value in the
                        // argument where drop effects pass efe_wait. Monster 999 and table matches
                        // get three requests, and any other monster gets one.
                        if ((app.btl_emy_no[idx - app.btl_ply_max] == 89) || (app.btl_emy_no[idx - app.btl_ply_max] == 999) || (app.btl_emy_no[idx - app.btl_ply_max] == 999) || (app.btl_emy_no[idx - app.btl_ply_max] == 93) || (cnt < death_efe_chg_mon_tbl.Length))
                        {
                            if ((app.btl_emy_no[idx - app.btl_ply_max] == 89) || (app.btl_emy_no[idx - app.btl_ply_max] == 93))
                            {
                                effect_request2(7, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), new Vector3((float)(0), (float)(0), (float)(0)), new Vector3((float)(0), (float)(0), (float)(0)));
                                effect_request2(7, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2] - 100, idx + 1, 6, btl_efe_size_get(app, idx), new Vector3((float)(0), (float)(0), (float)(0)), new Vector3((float)(0), (float)(0), (float)(0)));
                                effect_request2(7, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2] + 100, idx + 1, KEY_DIR_SC_UP, btl_efe_size_get(app, idx), new Vector3((float)(0), (float)(0), (float)(0)), new Vector3((float)(0), (float)(0), (float)(0)));
                                effect_request2(7, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, KEY_DIR_4, btl_efe_size_get(app, idx), new Vector3((float)(0), (float)(0), (float)(0)), new Vector3((float)(0), (float)(0), (float)(0)));
                                effect_request2(7, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2] - 100, idx + 1, KEY_DIR_10, btl_efe_size_get(app, idx), new Vector3((float)(0), (float)(0), (float)(0)), new Vector3((float)(0), (float)(0), (float)(0)));
                                effect_request2(7, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2] + 100, idx + 1, KEY_DIR_16, btl_efe_size_get(app, idx), new Vector3((float)(0), (float)(0), (float)(0)), new Vector3((float)(0), (float)(0), (float)(0)));
                            }
                            else
                            {
                                effect_request2(7, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), new Vector3((float)(0), (float)(0), (float)(0)), new Vector3((float)(0), (float)(0), (float)(0)));
                                effect_request2(7, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2] - 100, idx + 1, 9, btl_efe_size_get(app, idx), new Vector3((float)(0), (float)(0), (float)(0)), new Vector3((float)(0), (float)(0), (float)(0)));
                                effect_request2(7, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2] + 100, idx + 1, KEY_DIR_4, btl_efe_size_get(app, idx), new Vector3((float)(0), (float)(0), (float)(0)), new Vector3((float)(0), (float)(0), (float)(0)));
                            }
                        }
                        else
                        {
                            effect_request2(7, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), new Vector3((float)(0), (float)(0), (float)(0)), new Vector3((float)(0), (float)(0), (float)(0)));
                        }
                    }
                }
            }

            if (app.limit_efe_obj_id[idx] != null)
            {//limit削除
                UnityEngine.Object.Destroy(app.limit_efe_obj_id[idx]);
                app.limit_efe_obj_id[idx] = null;
                GSYS.res_unload_req_flg = 1;
            }
            {

                GameObject limit_char = GameObject.Find(string.Format("limit{0}", idx));
                if (limit_char != null)
                {
                    UnityEngine.Object.Destroy(limit_char);
                }
            }
            // The monster count falls and the slot's area data is removed in every mode, 2
            // included.
            app.btl_mst_max--;
            area_data_del(app, idx);
            // Rewards and drops run only when hoshoku_flg is off and mode is not 2.
            if ((!app.hoshoku_flg) && (mode != 2))
            {
                // The level margin before a penalty is 4, or 11 when scr_flg[140] is 2, or 18 when
                // it is 3.
                int lv_sa_hosei = 4;
                if (app.scr_flg[140] == 2)
                {
                    lv_sa_hosei += 7;
                }
                else if (app.scr_flg[140] == 3)
                {
                    lv_sa_hosei += 14;
                }
                int percent = 100;
                // Each level by which btl_chr_lv_ave exceeds enemy level plus margin lowers
                // percent: 5 for the first, 2 for each further level. For 30 against enemy level
                // 20 with margin 4, work is 6 and percent is 100 - (5 + 5 * 2) = 85.
                if (app.btl_chr_lv_ave > app.btl_emy_lv[idx - app.btl_ply_max])
                {

                    work = app.btl_chr_lv_ave - (app.btl_emy_lv[idx - app.btl_ply_max] + lv_sa_hosei);

                    if (work > 0)
                    {

                        percent -= 5 + (((int)work - 1) * 2);
                    }
                }

                // The penalty never takes percent below KEY_DIR_ANA_ALL.
                if (percent < KEY_DIR_ANA_ALL)
                {
                    percent = KEY_DIR_ANA_ALL;
                }

                work = work2 = 0L;
                // The monster's data row is at idx - btl_ply_max; column 14 holds experience and
                // column KEY_DIR_1 gold. Bit 2048 of column KEY_DIR_7 multiplies both by 10.
                if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 2048) != 0)
                {	//敵タイプ
                    work = app.monster_dat_tbl[idx - app.btl_ply_max][14] * 100 / 100 * 10;
                    work2 = app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_1] * 100 / 100 * 10;
                }
                else
                {
                    work = app.monster_dat_tbl[idx - app.btl_ply_max][14] * 100 / 100;//モンスターの経験値
                    work2 = app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_1] * 100 / 100;//モンスターの金貨
                }

                // Mode 3 raises gold by 30% with integer division: 50 becomes 65, 7 becomes 9.
                if (mode == 3)
                {
                    work2 = work2 * 130 / 100;
                }



                // With btl_esc_flg set and flg2 bit 4194304, experience and gold are both tripled.
                if ((app.btl_esc_flg == true) && ((app.btl_chr_flg2[idx] & 4194304) != 0))
                {
                    work = work * 300 / 100;
                    work2 = work2 * 300 / 100;
                }

                {
                    // The table row is column 0 of the monster data masked to its low 8 bits. The
                    // middle index is scr_flg[140], and entry 6 scales experience while entry 7
                    // scales gold. With every entry 100, values pass unchanged.
                    work = (work * emy_nanido_per_tbl[(((app.monster_dat_tbl[idx - app.btl_ply_max][0]) < 0) ? -1 : ((app.monster_dat_tbl[idx - app.btl_ply_max][0]) & 255)), (int)app.scr_flg[140], 6] / 100);
                    work2 = (work2 * emy_nanido_per_tbl[(((app.monster_dat_tbl[idx - app.btl_ply_max][0]) < 0) ? -1 : ((app.monster_dat_tbl[idx - app.btl_ply_max][0]) & 255)), (int)app.scr_flg[140], 7] / 100);
                }

                // Flag bit 134217728 of btl_chr_flg2 multiplies both values by 40.
                if ((app.btl_chr_flg2[idx] & 134217728) != 0)
                {
                    work = work * 4000 / 100;
                    work2 = work2 * 4000 / 100;
                }

                // The level percent is applied. Experience is raised to at least 1, so 3 at 25%
                // gives 0 and then 1. Gold has no floor and can end at 0.
                work = (work * (percent) / 100);

                if (work == 0)
                {
                    work = 1;

                }

                work2 = (work2 * (percent) / 100);

                // Difficulty 2 gives gold ×1.5 and experience ×1.25. Every other difficulty gives
                // ×1.25 and ×1.17, so 100 experience becomes 117.
                if (app.scr_flg[140] == 2)
                {
                    work2 = (work2 * (150) / 100);
                    work = (work * (125) / 100);
                }
                else
                {
                    work2 = (work2 * (125) / 100);
                    work = (work * (117) / 100);
                }
                // A non-zero scr_flg[96] adds a further ×1.5 on gold and ×1.3 on experience.
                if (app.scr_flg[96] != 0)
                {
                    work2 = (work2 * (150) / 100);
                    work = (work * (130) / 100);
                }

                // The overkill bonus applies only when over_kill_num is above 1. The experience
                // bonus is 5% per hit past the first, so a count of 3 gives 10% of work. Each
                // bonus is at least 1.
                if (app.over_kill_num[idx] > 1)
                {
                    work3 = (work * (5 * (app.over_kill_num[idx] - 1)) / 100);
                    if (work3 <= 0)
                    {
                        work3 = (1);
                    }
                    app.btl_get_exp_bonus = (int)(app.btl_get_exp_bonus + work3);

                    // The gold bonus percent is (count - 2) / 2 + 5, capped at 10. A count of 3
                    // gives 5 and a count of 12 gives 10; a count of 20 would give 14 and is
                    // capped.
                    work4 = (((app.over_kill_num[idx] - 2) / 2) + 5);
                    if (work4 > 10)
                    {
                        work4 = (10);
                    }
                    work3 = (work2 * (work4) / 100);
                    if (work3 <= 0)
                    {
                        work3 = (1);
                    }
                    app.btl_get_gold_bonus = (int)(app.btl_get_gold_bonus + work3);
                }
                // Battle totals accumulate over all kills in the battle, and each total is capped
                // at 9999999.
                app.btl_get_exp = (int)(app.btl_get_exp + work);
                app.btl_get_gold = (int)(app.btl_get_gold + work2);
                app.btl_get_exp_bonus = (int)(app.btl_get_exp_bonus + (work * (gold_up - 1)));
                app.btl_get_gold_bonus = (int)(app.btl_get_gold_bonus + (work2 * (everafter_percentage_base - 1)));

                if (app.btl_get_exp > 9999999)
                {
                    app.btl_get_exp = 9999999;
                }
                if (app.btl_get_gold > 9999999)
                {
                    app.btl_get_gold = 9999999;
                }
                if (app.btl_get_exp_bonus > 9999999)
                {
                    app.btl_get_exp_bonus = 9999999;
                }
                if (app.btl_get_gold_bonus > 9999999)
                {
                    app.btl_get_gold_bonus = 9999999;
                }

                // When scr_flg[142] is 2, all four totals are zeroed, including amounts from
                // earlier kills in this battle.
                if (app.scr_flg[142] == 2)
                {
                    app.btl_get_exp = 0;
                    app.btl_get_gold = 0;
                    app.btl_get_exp_bonus = 0;
                    app.btl_get_gold_bonus = 0;
                }

                // The field row is chosen by scr_hensu[299]. A row with one entry gives that
                // value. A longer row is read at Project3D.FieldManager.AreaID when that index is
                // in range; otherwise the default 1 stays.
                def_idx = 1;
                if (skill_point_base_tbl[(int)app.scr_hensu[299]].Length == 1)
                {
                    def_idx = skill_point_base_tbl[(int)app.scr_hensu[299]][0];
                }
                else if (Project3D.FieldManager.AreaID < skill_point_base_tbl[(int)app.scr_hensu[299]].Length)
                {
                    def_idx = skill_point_base_tbl[(int)app.scr_hensu[299]][Project3D.FieldManager.AreaID];
                }

                // btl_chr_def equal to -1 multiplies the base by 5, monster 63 replaces it with
                // 60, and every result is then multiplied by 10. Base 1 with def -1 gives 50, and
                // monster 63 gives 600.
                if (app.btl_chr_def[idx] == -1)
                {
                    def_idx = (def_idx * (5));
                }

                if (app.btl_emy_no[idx - app.btl_ply_max] == 63)
                {
                    def_idx = (60);
                }

                def_idx = (def_idx * (10));

                // Overkill adds count - 1 bonus skill points, which is 0 for a count of 1. Both
                // skill totals are capped at 9999.
                if (app.over_kill_num[idx] > 0)
                {
                    app.btl_get_skill_point_bonus = (app.btl_get_skill_point_bonus + app.over_kill_num[idx] - 1);
                }
                app.btl_get_skill_point = (app.btl_get_skill_point + (def_idx * (100) / 100));

                if (app.btl_get_skill_point >= 9999)
                {
                    app.btl_get_skill_point = (9999);
                }
                if (app.btl_get_skill_point_bonus >= 9999)
                {
                    app.btl_get_skill_point_bonus = (9999);
                }
                // Drops are rolled only while fewer than 8 items are collected and scr_flg[142] is
                // not 1. efe_wait spaces the drop effects of one kill 10 apart.
                if ((app.get_item_cnt < 8) && (app.scr_flg[142] != 1))
                {
                    efe_wait = 0;
                    if (app.btl_esc_flg == false)
                    {
                        // When scr_flg[142] is 2, one drop is sure. With chance KEY_DIR_ANA_ALL
                        // percent, the rare item (column KEY_DIR_3) comes first and the common one
                        // (KEY_DIR_2) is the fallback; otherwise the order is reversed. A -1 in a
                        // column means that column holds no item.
                        if (app.scr_flg[142] == 2)
                        {
                            if ((srnd(app) % 100) < KEY_DIR_ANA_ALL)
                            {
                                if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] != -1)
                                {
                                    app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                    app.getItemRareLv[app.get_item_cnt] = 1;//レアレベル指定
                                    app.getItem[app.get_item_cnt++] = (short)(app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3]);
                                    dropitem_flg = true;
                                }
                                else if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2] != -1)
                                {
                                    app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                    app.getItemRareLv[app.get_item_cnt] = 0;//レアレベル指定
                                    app.getItem[app.get_item_cnt++] = (short)(app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2]);
                                    dropitem_flg = true;
                                }
                            }
                            else
                            {
                                if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2] != -1)
                                {
                                    app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                    app.getItemRareLv[app.get_item_cnt] = 0;//レアレベル指定
                                    app.getItem[app.get_item_cnt++] = (short)(app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2]);
                                    dropitem_flg = true;
                                }
                                else if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] != -1)
                                {
                                    app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                    app.getItemRareLv[app.get_item_cnt] = 1;//レアレベル指定
                                    app.getItem[app.get_item_cnt++] = (short)(app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3]);
                                    dropitem_flg = true;
                                }
                            }
                        }
                        else
                        {
                            // The normal drop rates are 10% common and 2% rare. Each overkill hit
                            // past the first adds 1 to both, so a count of 4 gives 13% and 5%.
                            percentage_base = 10;

                            everafter_percentage_base = 2;
                            if (app.over_kill_num[idx] > 1)
                            {
                                percentage_base = percentage_base + app.over_kill_num[idx] - 1;
                                everafter_percentage_base = everafter_percentage_base + app.over_kill_num[idx] - 1;
                            }

                            // Equipment effect 183 raises both rates and effect 92 only the rare
                            // one. Likewise drop_percentage_up raises both, and rare_percentage_up
                            // only the rare one.
                            percentage_base += soubi_kouka_chk(app, -1, 183);
                            everafter_percentage_base += soubi_kouka_chk(app, -1, 183);
                            everafter_percentage_base += soubi_kouka_chk(app, -1, 92);

                            //	ドロップ率UPフラグセット
                            if (app.drop_percentage_up > 0)
                            {
                                percentage_base += app.drop_percentage_up;
                                everafter_percentage_base += app.drop_percentage_up;

                            }

                            if (app.rare_percentage_up > 0)
                            {
                                everafter_percentage_base += app.rare_percentage_up;
                            }

                            // Two separate srnd(app) % 100 rolls decide the drops, so one kill can
                            // yield both the common and the rare item.
                            if (((srnd(app) % 100) < percentage_base) && (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2] != -1))
                            {
                                app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                app.getItemRareLv[app.get_item_cnt] = 0;//レアレベル指定
                                app.getItem[app.get_item_cnt++] = (short)(app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2]);
                                dropitem_flg = true;
                            }

                            if (((srnd(app) % 100) < everafter_percentage_base) && (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] != -1))
                            {
                                app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                app.getItemRareLv[app.get_item_cnt] = 1;//レアレベル指定
                                app.getItem[app.get_item_cnt++] = (short)(app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3]);
                                dropitem_flg = true;
                            }
                        }
                    }
                    else
                    {
                        // On the btl_esc_flg path the rates are the same, but the rare roll comes
                        // first. Drop effects are also requested, and a drop may be swapped for a
                        // medal item.
                        medal_flg = 0;
                        percentage_base = 10;
                        everafter_percentage_base = 2;
                        if (app.over_kill_num[idx] > 1)
                        {
                            percentage_base = percentage_base + app.over_kill_num[idx] - 1;
                            everafter_percentage_base = everafter_percentage_base + app.over_kill_num[idx] - 1;
                        }

                        percentage_base += soubi_kouka_chk(app, -1, 183);
                        everafter_percentage_base += soubi_kouka_chk(app, -1, 183);
                        everafter_percentage_base += soubi_kouka_chk(app, -1, 92);

                        //	ドロップ率UPフラグセット
                        if (app.drop_percentage_up > 0)
                        {
                            percentage_base += app.drop_percentage_up;
                            everafter_percentage_base += app.drop_percentage_up;
                        }

                        if (app.rare_percentage_up > 0)
                        {
                            everafter_percentage_base += app.rare_percentage_up;
                        }

                        if (((srnd(app) % 100) < everafter_percentage_base) && (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] != -1))
                        {
                            app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                            app.getItemRareLv[app.get_item_cnt] = 1;//レアレベル指定
                            drop_item_no = app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3];
                            // With chance KEY_DIR_ANA_ALL percent, the drop becomes item 96 when
                            // flg2 has any bit of 20971520 and medal_compare(app, 9999, 0) is
                            // below 0. Otherwise it becomes item 97 when btl_chr_def is -1 and
                            // medal_compare(app, 9999, 1) is below 0.
                            if ((srnd(app) % 100) < KEY_DIR_ANA_ALL)
                            {
                                if ((app.btl_chr_flg2[idx] & 20971520) != 0)
                                {
                                    if (medal_compare(app, 9999, 0) < 0)
                                    {
                                        medal_flg = 1;
                                        drop_item_no = 96;
                                    }
                                }
                                else if ((app.btl_chr_def[idx] == -1) && (medal_compare(app, 9999, 1) < 0))
                                {
                                    medal_flg = 1;
                                    drop_item_no = 97;
                                }
                            }
                            app.getItem[app.get_item_cnt++] = (short)(drop_item_no);
                            dropitem_flg = true;
                            if ((app.btl_auto_flg == false) && (app.sys_save[KEY_DIR_8] == 1))
                            {
                                efe_pos_set(app, idx, 0);
                                effect_request2(drop_item_efe_no_get(app, drop_item_no, 1), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, efe_wait, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                                efe_wait += 10;
                            }
                        }

                        if (((srnd(app) % 100) < percentage_base) && (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2] != -1))
                        {
                            app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                            app.getItemRareLv[app.get_item_cnt] = 0;//レアレベル指定
                            drop_item_no = app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2];
                            // medal_flg allows only one medal swap per kill: if the rare drop
                            // became a medal, the common drop keeps its own item.
                            if ((medal_flg == 0) && ((srnd(app) % 100) < KEY_DIR_ANA_ALL))
                            {
                                if ((app.btl_chr_flg2[idx] & 20971520) != 0)
                                {
                                    if (medal_compare(app, 9999, 0) < 0)
                                    {
                                        medal_flg = 1;
                                        drop_item_no = 96;
                                    }
                                }
                                else if ((app.btl_chr_def[idx] == -1) && (medal_compare(app, 9999, 1) < 0))
                                {
                                    medal_flg = 1;
                                    drop_item_no = 97;
                                }
                            }
                            app.getItem[app.get_item_cnt++] = (short)(drop_item_no);
                            dropitem_flg = true;
                            if ((app.btl_auto_flg == false) && (app.sys_save[KEY_DIR_8] == 1))
                            {
                                efe_pos_set(app, idx, 0);
                                effect_request2(drop_item_efe_no_get(app, drop_item_no, 0), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, efe_wait, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                                efe_wait += 10;
                            }
                        }

                        // For btl_chr_def -1 or the 20971520 bits, randam_weapon_get is called
                        // with the enemy level. Here the returned number only selects the effect
                        // request, and -1 requests none.
                        if ((app.btl_chr_def[idx] == -1) || ((app.btl_chr_flg2[idx] & 20971520) != 0))
                        {
                            weapon_no = randam_weapon_get(app, app.btl_emy_lv[idx - app.btl_ply_max]);
                            if ((weapon_no != -1) && (app.btl_auto_flg == false) && (app.sys_save[KEY_DIR_8] == 1))
                            {
                                efe_pos_set(app, idx, 0);
                                effect_request2(drop_item_efe_no_get(app, weapon_no, 0), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, efe_wait, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                                efe_wait += 10;
                            }
                        }
                    }

                    // Equipment effect 68 of the acting slot copies the last collected drop once
                    // more. This needs a drop this kill, a clear KEY_DIR_2 bit in other_flg and a
                    // count still below 8.
                    if ((dropitem_flg == true) && ((app.other_flg & KEY_DIR_2) == 0) && (app.get_item_cnt < 8) && (soubi_kouka_chk(app, app.btl_act_que_tbl[0], 68) != 0))
                    {
                        app.getItemEmyLv[app.get_item_cnt] = app.getItemEmyLv[app.get_item_cnt - 1];
                        app.getItemRareLv[app.get_item_cnt] = app.getItemRareLv[app.get_item_cnt - 1];
                        app.getItem[app.get_item_cnt] = app.getItem[app.get_item_cnt - 1];
                        if ((app.btl_auto_flg == false) && (app.sys_save[KEY_DIR_8] == 1))
                        {
                            efe_pos_set(app, idx, 0);
                            // The copy's effect uses the current efe_wait without adding 10
                            // afterwards.
                            effect_request2(drop_item_efe_no_get(app, app.getItem[app.get_item_cnt], app.getItemRareLv[app.get_item_cnt]), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, efe_wait, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                        }
                        app.get_item_cnt += 1;
                    }

                    // rare_percentage_up is reset after each drop pass, so it lasts for one kill;
                    // drop_percentage_up is not reset here.
                    app.rare_percentage_up = 0;
                }

                // Kill counter 1099 rises by one in every mode except 3.
                if (mode != 3)
                {
                    Update_Counter(app, 1099, 1);
                }

            }
            // This bit is set for every monster death, mode 2 included. btldeathTime is KEY_DIR_7
            // by default, KEY_DIR_25 for monster 999 or a table match, and KEY_DIR_ANA_ALL2 for 89
            // and 93.
            app.btl_chr_flg[idx] |= (int)(KEY_DIR_18);//キャラ消滅終了
            app.btldeathTime = (KEY_DIR_7);

            for (cnt = 0; cnt < death_efe_chg_mon_tbl.Length; cnt++)
            {
                if (death_efe_chg_mon_tbl[cnt] == app.btl_emy_no[idx - app.btl_ply_max])
                {
                    break;
                }
            }
            if ((app.btl_emy_no[idx - app.btl_ply_max] == 89) || (app.btl_emy_no[idx - app.btl_ply_max] == 999) || (app.btl_emy_no[idx - app.btl_ply_max] == 999) || (app.btl_emy_no[idx - app.btl_ply_max] == 93) || (cnt < death_efe_chg_mon_tbl.Length))
            {
                app.btldeathTime = (KEY_DIR_25);
                if ((app.btl_emy_no[idx - app.btl_ply_max] == 89) || (app.btl_emy_no[idx - app.btl_ply_max] == 93))
                {
                    app.btldeathTime = (KEY_DIR_ANA_ALL2);
                }
            }

            // Monsters 89 and 999 take each other living monster with them, each through a full
            // btl_death_set in mode 0, so each one grants rewards and drops. Dead slots, this one
            // included, are skipped, so the recursion ends.
            if ((app.btl_emy_no[idx - app.btl_ply_max] == 89) || (app.btl_emy_no[idx - app.btl_ply_max] == 999))
            {//一緒に倒せ
                for (cnt = app.btl_ply_max; cnt < app.btl_chr_max; cnt++)
                {
                    if (app.btl_chr_hp[cnt] > 0)
                    {
                        btl_death_set(app, cnt, 0);
                    }
                }
            }
            // A row counts this kill when its quest flag is 1, its monster matches, and its area
            // is -1 or equals scr_hensu[260]. Kind 0 counts in every mode except 3, and kind 1
            // only in modes 3 and 4. Column 6 equal to 0 picks a scr_hensu counter, any other
            // value a scr_flg one; either stops rising at the cap in column 2.
            for (por_mon = 0; por_mon < sub_quest_mon_cnt.GetLength(0); por_mon++)
            {
                if ((app.scr_flg[sub_quest_mon_cnt[por_mon, 1]] == 1) && (app.btl_emy_no[idx - app.btl_ply_max] == sub_quest_mon_cnt[por_mon, 4]))
                {
                    if ((sub_quest_mon_cnt[por_mon, 7] == -1) || ((app.scr_hensu[260]) == sub_quest_mon_cnt[por_mon, 7]))
                    {
                        if (((sub_quest_mon_cnt[por_mon, 5] == 0) && ((mode == 4) || (mode != 3))) || ((sub_quest_mon_cnt[por_mon, 5] == 1) && ((mode == 4) || (mode == 3))))
                        {
                            if (sub_quest_mon_cnt[por_mon, 6] == 0)
                            {
                                if (app.scr_hensu[sub_quest_mon_cnt[por_mon, 3]] < sub_quest_mon_cnt[por_mon, 2])
                                {
                                    app.scr_hensu[(int)(sub_quest_mon_cnt[por_mon, 3])]++;
                                }
                            }
                            else
                            {
                                if (app.scr_flg[(int)sub_quest_mon_cnt[por_mon, 3]] < sub_quest_mon_cnt[por_mon, 2])
                                {
                                    app.scr_flg[(int)(sub_quest_mon_cnt[por_mon, 3])]++;
                                }
                            }
                        }
                    }
                }
            }

            // The monster's own effect object is destroyed and nulled the same way as the party
            // effect objects.
            if (app.btl_efe_obj_id_emy[idx - app.btl_ply_max] != null)
            {//敵アビリティエフェクトID削除
                UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[idx - app.btl_ply_max]);
                app.btl_efe_obj_id_emy[idx - app.btl_ply_max] = null;
                GSYS.res_unload_req_flg = 1;
            }

            for (por_mon = 0; por_mon < 4; por_mon++)
            {//対象者対策ゼロに(死ぬ直前の対象者対策が残ている)
                app.emy_chk_think_target[idx - app.btl_ply_max, 0, por_mon] = 0;
                app.emy_chk_think_skill[idx - app.btl_ply_max, 0] = -1;
            }

            // Counter 1077 counts kills under the same condition that tripled rewards, and it runs
            // even in mode 2.
            if ((app.btl_esc_flg == true) && ((app.btl_chr_flg2[idx] & 4194304) != 0))
            {
                Update_Counter(app, 1077, 1);
            }
        }

        // For a party member, the now-zero HP is written through sint_set2 to scr_hensu at 394 and
        // 1115 plus the member number.
        if (idx < app.btl_ply_max)
        {
            sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[269 + idx], 1115 + app.scr_hensu[269 + idx], app.btl_chr_hp[idx]);
        }

        // Each slot with flg3 bit 67108864 whose madmaddo_idx names the dead slot loses that bit,
        // and its madmaddo_idx is set to 0.
        for (por_mon = 0; por_mon < app.btl_chr_max; por_mon++)
        {//マッドマドする変身解除
            if (((app.btl_chr_flg3[por_mon] & 67108864) != 0) && (app.madmaddo_idx[por_mon] == idx))
            {
                app.btl_chr_flg3[por_mon] &= (int)(~67108864);
                app.madmaddo_idx[por_mon] = 0;
            }
        }

        // The saved bits are set again now that btl_chr_clear has run. fuyuu_flg is true only for
        // monsters, and it also sets stat bit 16384.
        if (fuyuu_chr_flg == true)
        {
            app.btl_chr_flg[idx] = (int)(app.btl_chr_flg[idx] | 33554432);
        }

        if (nigaoe_flg == true)
        {
            app.btl_chr_flg3[idx] = (int)(app.btl_chr_flg3[idx] | 128);
        }
        if (bitmap_flg == true)
        {
            app.btl_chr_flg3[idx] = (int)(app.btl_chr_flg3[idx] | KEY_DIR_2);
        }
        if (tag_disp_flg == true)
        {
            app.btl_chr_flg3[idx] = (int)(app.btl_chr_flg3[idx] | 4);
        }
        if (fuyuu_flg == true)
        {
            app.btl_chr_flg2[idx] = (int)(app.btl_chr_flg2[idx] | 4);
            app.btl_chr_stat[idx] = (int)(app.btl_chr_stat[idx] | 16384);
        }

        // For a monster, counter 1009 adds the overkill hits past the first; over_kill_num for
        // this slot is then zeroed in every case.
        if ((app.over_kill_num[idx] > 1) && (idx >= app.btl_ply_max))
        {
            Update_Counter(app, 1009, app.over_kill_num[idx] - 1);
        }
        app.over_kill_num[idx] = 0;

    }
}
