/*
 * Resets the per-turn battle state before the character at the head of btl_act_que_tbl acts, and
 * supplies helpers used while a battle runs. The helpers request damage popups and keep running
 * damage and overkill totals for enemies, apply grouped status or stat changes behind a percent
 * roll, test whether a target blocks a command, and drive the menu shown after a party wipe. Most
 * of this state lives on the GameLib passed in as app, which every method reads and writes. Retry
 * depends on btl_retry_data_init having copied scr_flg and scr_hensu beforehand, so that btl_retry
 * can copy them back.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// btl_data_ini resets this to an empty string at the start of each turn.
    /// </summary>
    private string del_motion_name;
    // the three choices after a lost battle, by selAsk: revive (0), retry (1), give up (2)
    private string[] retry_str = new string[]{ "復活する", "リトライする", "あきらめる" };
    //--------------------------------------------------------
    // 戦闘データ初期設定
    //--------------------------------------------------------
    private void btl_data_ini(GameLib app)       // 戦闘データ初期設定
    {
        // Restores the auto-battle flag from its kept value; btl_auto_motion_chg runs only when
        // the live flag actually changes value.
        if (app.btl_auto_flg != app.btl_auto_flg_keep)
        {
            bool temp_bool = app.btl_auto_flg;
            app.btl_auto_flg = app.btl_auto_flg_keep;
            if (temp_bool != app.btl_auto_flg)
            {
                btl_auto_motion_chg(app);
            }
        }

        app.trans_action_time = 0;
        app.trans_chg_flg = false;

        app.ret_btl_pha_idx = 0;
        app.skillIdxSta = 0;
        app.moji_time = 0;
        app.btl_moji_flg = 0;
        app.selBtl = 0;
        app.selBtlBk = get_btl_com_to_idx(app, 0, 1);
        app.other_flg = 0;
        app.btlemyTime = 0;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.nor_atk_num = 1;

        // コンボ表記
        if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) == 0) {
            // Turn counters advance only for a fresh action: no combo chain, an actor other than
            // turn_through_chr, and no fusion. The enclosing test on bit 4 of the actor's
            // btl_chr_flg selects this branch.
            if (app.bcombo_ply_flg == false && app.turn_through_chr != app.btl_act_que_tbl[0]
                && app.btl_fusion_act_flg == 0) {
                app.btl_chr_turn[app.btl_act_que_tbl[0]]++;
                if (app.btl_act_que_tbl[0] >= app.btl_ply_max) {
                    //▼公開してるキャラのターン数を記録
                    if(app.btl_act_que_tbl[0] == app.btl_ply_max + 999) {
                        // Adds one to btl_chr_death_turn for each enemy slot whose HP is zero or
                        // below; that array starts at 0, so enemy slot btl_ply_max maps to entry
                        // 0.
                        for(int i = app.btl_ply_max;i<app.btl_chr_max;i++) {
                            if(app.btl_chr_hp[i]<=0) {
                                app.btl_chr_death_turn[i-app.btl_ply_max]++;
                            }
                        }
                    }
                    //▲公開してるキャラのターン数を記録
                    for (int x = 0; x < 4; x++) {
                        // Clears the enemy's stored think targets and skill for its new turn. The
                        // row is the actor minus btl_ply_max; with btl_ply_max 4, actor 5 uses row
                        // 1.
                        app.emy_chk_think_target[app.btl_act_que_tbl[0] - app.btl_ply_max, 0, x] = 0;
                        app.emy_chk_think_skill[app.btl_act_que_tbl[0] - app.btl_ply_max, 0] = -1;
                    }
                } else {
                    int chr_no = app.scr_hensu[269 + app.btl_act_que_tbl[0]];
                    // Uses integer division. For example, a stored value of 89 gives 10 + 90 / 3 =
                    // 40; the next lines cap the result at 100.
                    int hit_rate = 10 + (app.scr_hensu[738 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]] + 1) / 3;
                    if (hit_rate > 100) {
                        hit_rate = 100;
                    }

                    // A party actor with equipment effect 103 adds 5 through tr_gauge_add; any
                    // other party actor adds 1.
                    int soubi_kouka = soubi_kouka_chk(app, app.btl_act_que_tbl[0], 103);
                    if (soubi_kouka != 0) {
                        tr_gauge_add(app, 5, app.btl_act_que_tbl[0]);
                    } else {
                        tr_gauge_add(app, 1, app.btl_act_que_tbl[0]);
                    }
                }

                app.btl_all_trun++;
                if(app.keep_act_chr_idx < app.btl_ply_max) {
                    if(app.btl_high_total_dam2 < app.btl_total_dam2) {
                        app.btl_high_total_dam2 = app.btl_total_dam2;
                    }
                }
                app.btl_total_dam2 = 0;
            }

            // Combo counters return to zero unless a skill combo or a combo chain is in progress.
            if (app.skl_combo_num_flg == false && app.bcombo_ply_flg == false) {
                app.skl_combo_num = app.skl_combo_draw_num = app.skl_combo_draw_num_sub = 0;
            }
        } else {
            // For actors with bit 4 set, the combo counters reset only when the actor differs from
            // the previous one.
            if (app.keep_act_chr_idx != app.btl_act_que_tbl[0]
                 && app.skl_combo_num_flg == false && app.bcombo_ply_flg == false) {
                app.skl_combo_num = app.skl_combo_draw_num = app.skl_combo_draw_num_sub = 0;
            }
        }
        // 表示削り
        if (app.btl_code_msg_draw_flg == true) {
            btl_msg_log_clear(app);
        }

        // Stored only after every comparison above has used the previous actor.
        app.keep_act_chr_idx = (sbyte) app.btl_act_que_tbl[0];

        for (int x = 0; x < 4; x++) {
            app.renkei_atk_clr_flg[x] = false;
            app.ply_zoku_chg_flg[x] = 0;
        }
        for (int x = 0; x < 4; x++) {
            app.fa_tuika_dam_flg2[x, 0] = false;
            app.fa_tuika_dam_flg2[x, 1] = false;
            app.fa_tuika_dam_flg2[x, 2] = false;
        }

        for (int x = 0; x < KEY_DIR_SC_UP; x++) {
            app.btl_chr_drain_damage[x] = 0;
            app.btl_req_wait_time[x] = 0;
            app.buki_kouka_chk_flg[x] = false;
            app.tuigeki_tag_keep[x] = 0;

            // dam_keep_tbl and over_kill_num survive a combo or fusion chain, so dam_draw_req_sub
            // keeps adding to the same totals.
            if (app.bcombo_ply_flg == false && app.btl_fusion_act_flg == 0) {
                app.dam_keep_tbl[x] = 0;
                app.over_kill_num[x] = 0;
            }
        }

        if (app.bcombo_ply_flg == false && app.btl_fusion_act_flg == 0) {
            app.btl_auto_flg_chg_chk_flg = false;
            app.subsuteyu_flg = false;
            app.skill_act_flg = false;
            app.skl_death_set_flg = false;
            app.bcombo_num_idx = 0;
            app.stan_chk_dam_idx = -1;
        } else {
            // Inside a chain, both the animation timer and the text timer start at KEY_DIR_16.
            app.btlaniTime = (short)(app.moji_time = KEY_DIR_16);
            app.skill_act_flg = false;
        }

        app.emy_attack_flg = false;
        app.btl_damage_point = 0;

        app.battle_efe_idx = -1;
        app.selUse = 0;
        app.damage_wait = 0;
        shared_data.effect_data_num = 0;
        app.reflect_cnt = app.reflect_cnt_keep = 0;
        app.double_atk_death_time = -1;

        app.mov_chk_cnt = (sbyte)(app.efe_chk_cnt = 0);
        app.btlaniTime2 = -1;
        app.btl_shouhi_ep = app.btl_shouhi_hp = 0;

        // Each steal slot is emptied: item -1 and an empty message.
        for (int x = 0; x < KEY_DIR_2; x++) {
            app.steal_item_no[x] = -1;
            app.steal_msg[x] = string.Empty;
        }
        app.kibako_idx = 0;
        app.top_tag_idx = -1;
        app.get_bskill_num = -1;
        app.dam_req_num = 0;
        app.dam_req_idx = -1;
        app.steal_msg_draw_idx = app.steal_msg_idx = 0;
        shared_data.wait_ofs = 0;
        app.ref_dam_pt = 0;
        app.btl_keep_sp = app.btl_keep_bp = 0;
        app.stan_button_draw_time = 0;
        app.btl_menu_flg = false;
        app.kaiwa_flg = false;
        app.inferno_flg = false;
        app.d_dnt_chk = false;
        app.esc_win_flg = false;
        app.death_set_flg = false;
        app.non_act_flg = false;
        app.mahi_sleep_flg = false;
        app.rand_dam_req_flg = false;
        app.dam_limit_flg = false;
        app.dam_ref_flg = false;
        app.non_pos_reset_flg = false;
        app.ran_dam_flg = false;
        app.nor_atk_heel_flg = false;
        app.tag_set_flg = false;
        app.nakama_kougeki_flg = false;
        app.steal_msg_flg = false;
        app.semi_auto_flg = false;
        app.trust_skill_flg = false;
        app.she_hit_flg = false;
        app.jyogai_flg = false;
        app.atk_tuigeki_flg = false;
        shared_data.efe_chr_draw_flg = 0;
        app.now_turn_chr = app.btl_act_que_tbl[0];
        app.item_show_mode = 0;

        if (app.bcombo_ply_flg == false) {
            app.skl_combo_num_flg = false;
        }
        app.skill_miss_flg = false;

        // Only party actors get a command cursor, which starts at selBtlBk.
        if (app.btl_act_que_tbl[0] < app.btl_ply_max) {
            sel_ctrl_sub_init(app, 0, app.selBtlBk, 4, 1, 1);
        }
        // A negative log timer also clears the log, except during a combo chain.
        if (app.btl_msg_log_time < 0 && app.bcombo_ply_flg == false) {
            btl_msg_log_clear(app);
        }
        for (int x = 0; x < KEY_DIR_21; x++) {
            shared_data.one_draw_efe_idx[x] = -1;
        }

        app.ply_stat_draw_flg = 1;
        app.dam_ref_cnt = 0;
        app.skill_dam_up_flg = false;
        app.atk_critical_flg = false;
        app.hoshoku_flg = false;
        app.ncall_idx = 0;
        app.btl_counter_use_idx = -1;
        app.btl_emy_sum_damage = 0;
        app.btl_skill_idx_bak = -1;

        app.btl_acm_mov_wait = 0;
        app.death_voi_wait = 0;
        app.atk_hit_draw_flg = app.atk_hit_draw_flg2 = false;
        app.atk_hit_draw_flg_chk = app.atk_hit_draw_flg_chk2 = false;
        app.dam_draw_num = 0;
        app.btl_efe_cam_roll_flg = false;
        app.tag_chg_flg = false;
        app.atk_rot_req_flg = false;
        app.tag_area_draw_wait = 0;
        app.drop_item_msg_idx = 0;
        app.keep_snd_wait = app.keep_atk_wait = 0;

        app.btl_com_pha = 0;
        app.btl_over_kill_max = 0;
        app.btl_damage_max = 0;
        app.btl_item_use_cnt = 0;
        app.kp_tag_lock_idx = -1;
        app.btl_menu_move_set_time = 0;

        // データリクエストリセット
        app.voice_req_dat = -1;
        app.voice_req_wait = 0;
        app.ran_critical_flash_wait = 0;
        app.learning_skill_no = -1;
        app.learning_msg_wait = 0;
        app.moshasu_chg_idx = 0;
        app.moshasu_wait = 0;
        app.tuigeki_tag_keep_idx = 0;
        app.brave_arts_use = false;
        app.btl_menu_move_set_flg = false;
        app.dcounter_end_flg = false;
        app.dcounter_chk_flg = false;
        app.hinshi_hit_flg = false;

        // Scene object references, positions and scale for the actor and target are cleared to
        // null and zero.
        now_act_ply_obj = now_tag_obj = null;

        del_motion_name = string.Empty;
        now_act_ply_pos = now_tag_pos = now_act_ply_scale = Vector3.zero;

        now_ply_motion_name = string.Empty;

        // From the second counted turn on, every turn start releases battle voices, raises
        // GSYS.res_unload_req_flg and forces a garbage collection.
        if (app.btl_all_trun > 1) {
            btl_voi_all_release();
            GSYS.res_unload_req_flg = 1;
            GC.Collect();
        }

        app.atk_spd_up_flg = false;
        app.efe_req_wait_chk = false;
        app.two_active_flg = false;
        app.kiri_kouka_set_flg = false;
        app.stat_wep_kouka_chk = false;
        app.blvup_efe_req_flg = false;
        app.tap_key_select = false;
        app.fa_tuika_dam_flg[0] = false;
        app.fa_tuika_dam_flg[1] = false;
        app.fa_tuika_dam_flg[2] = false;
        app.fa_tuika_dam_flg[3] = false;

        app.pre_action_csr = 5;

        // The value 2 is kept across turns; any other value returns to 0.
        if (app.taihou_csr_flg != 2) {
            app.taihou_csr_flg = 0;
        }

        app.skill_use_flg = false;
        app.doubling_flg = false;
        app.btl_hatudou_motion_end_flg = false;
        app.btl_hatudou_motion_end_flg2 = false;

        app.kanden_skill_cancel = 0;

        cam_shake_flg = false;
        app.skl_first_dam_up_flg = 0;
    }

    /// <summary>
    /// Returns 0 as soon as a party slot with HP above zero holds character chr, using the roster
    /// stored in scr_hensu from 269. Otherwise it returns 1, which includes the case of an empty
    /// party. For example, if slot 2 holds chr with 30 HP, the result is 0.
    /// </summary>
    int chr_death_get(GameLib app, int chr)
    {
        int ret = 1;
        for (int i = 0; i < app.btl_ply_max; i++)
        {
            if (app.btl_chr_hp[i] > 0 && app.scr_hensu[269 + i] == chr)
            {
                ret = 0;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Requests damage popups through dam_draw_req and, for enemies, adds the damage into
    /// dam_keep_tbl and counts overkills in over_kill_num. The popup kind is KEY_DIR_8 unless
    /// dam_flg is nonzero. Negative dam is what grows the stored total. The method returns dam as
    /// it stands after the popup requests.
    /// </summary>
    int dam_draw_req_sub(GameLib app, int idx, int dam, int wait, int dam_flg)
    {
        int set = KEY_DIR_8;
        if(dam_flg != 0)set = dam_flg;

        // Once a target has been overkilled, negative damage can show two popups: a zero at kind
        // KEY_DIR_7, then the real value 4 frames later.
        if(app.over_kill_num[idx] != 0 && dam < 0){
            //ラストバトルの非公開の敵じゃなければ両方
            if((idx >= app.btl_ply_max && app.scr_hensu[317] != 999 
                    && app.btl_emy_no[idx-app.btl_ply_max] != 999
                    && app.btl_emy_no[idx-app.btl_ply_max] != 999
                    &&app.btl_emy_no[idx-app.btl_ply_max] != 999 
                    && app.btl_emy_no[idx - app.btl_ply_max] != 999) || idx < app.btl_ply_max){
                // Party targets show dam divided by KEY_DIR_6. A quotient that rounds to 0 becomes
                // -1, so a hit still shows, and this divided value is what the method returns.
                dam_draw_req(app, idx, 0, KEY_DIR_7, 10, wait);
                if(idx < app.btl_ply_max){
                    dam /= KEY_DIR_6;
                    if(dam == 0)dam = -1;
                    dam_draw_req(app, idx, dam, KEY_DIR_6, 14, wait+4);
                } else {
                    dam = dam_draw_req(app, idx, dam, set, 14, wait+4);
                }
            } else {
                //ラストバトルの非公開の敵は本体のみ
                dam = dam_draw_req(app, idx, dam, set, 14, wait);
            }
        } else {
            //通常
            dam = dam_draw_req(app, idx, dam, set, 14, wait);
        }

        // Totals are kept only for enemies, only for nonzero damage, only when non_death_chk
        // returns 0, and never for kinds 1, KEY_DIR_13, KEY_DIR_14 or KEY_DIR_15.
        if(dam != 0 && non_death_chk(app,idx) == 0
                    && set != 1 && set != KEY_DIR_13 && set != KEY_DIR_15 && set != KEY_DIR_14 && idx >= app.btl_ply_max){
            // Before the first overkill any nonzero damage counts; after it, only negative damage
            // counts.
            if(app.over_kill_num[idx] == 0 || dam < 0){
                //ダメージテーブル取得
                app.dam_keep_tbl[idx] -= dam;
                if(app.dam_keep_tbl[idx] > 99999999) {
                    app.dam_keep_tbl[idx] = 99999999;
                }

                // Kind 8 with no overkill yet keeps the total one below current HP. For example,
                // HP 500 with a total of 620 becomes 499, so this kind alone cannot start an
                // overkill.
                if (set == 8 && app.over_kill_num[idx] == 0 && app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx]) {
                    app.dam_keep_tbl[idx] = app.btl_chr_hp[idx]-1;
                }

                // Each qualifying hit adds one overkill once the total reaches current HP; kinds
                // KEY_DIR_10, 8 and KEY_DIR_16 never add one.
                if(app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx] && set != KEY_DIR_10 && set != 8 && set != KEY_DIR_16) {
                    app.over_kill_num[idx]++;
                }
            }
        }
        return dam;
    }

    /// <summary>
    /// Rolls status 10 with chance rnd. Only if that sets attack_hit_flg does the mode's package
    /// follow. Mode 0 adds status 9 and refreshes mini data. Modes 1 to 3 add statuses 9 and 11 and
    /// flag bit 262144. Mode 1 also adds status KEY_DIR_1, and mode 2 also lowers all stats. Any
    /// other mode changes nothing but attack_hit_flg.
    /// </summary>
    void all_stat_set(GameLib app, int idx, int mode, int rnd, int wait)
    {
        int chk = 0;
        int n = 5;
        int m = 5;

        // Cleared first, so callers see only the outcome of this call.
        app.attack_hit_flg = false;

        if (mode == 0)
        {
            btl_status_set(app, idx, 10, rnd);
            if (app.attack_hit_flg == true)
            {
                chk = 1;
                stat_counter_set(app, idx, 2, n, m);
                btl_status_set(app, idx, 9, 200);
                stat_counter_set(app, idx, 1, n, m);
                btl_mini_dat_set(app, idx);
                efe_pos_set(app, idx, 0);
            }
        }
        else if (mode == 1)
        {
            btl_status_set(app, idx, 10, rnd);
            if (app.attack_hit_flg == true)
            {
                chk = 1;
                stat_counter_set(app, idx, 2, n, m);
                btl_status_set(app, idx, 9, 200);
                stat_counter_set(app, idx, 1, n, m);
                btl_status_set(app, idx, 11, 200);
                stat_counter_set(app, idx, 4, n, m);
                app.btl_chr_flg[idx] |= 262144;
                btl_status_set(app, idx, KEY_DIR_1, 200);
                stat_counter_set(app, idx, KEY_DIR_24, n, m);
                efe_pos_set(app, idx, 0);
            }
        }
        else if (mode == 2)
        {
            btl_status_set(app, idx, 10, rnd);
            if (app.attack_hit_flg == true)
            {
                chk = 1;
                stat_counter_set(app, idx, 2, n, m);
                btl_status_set(app, idx, 9, 200);
                stat_counter_set(app, idx, 1, n, m);
                btl_status_set(app, idx, 11, 200);
                stat_counter_set(app, idx, 4, n, m);
                app.btl_chr_flg[idx] |= 262144;
                efe_pos_set(app, idx, 0);
                para_all_down_set(app, idx, KEY_DIR_11, 200, wait + KEY_DIR_10, 0);
            }
        }
        else if (mode == 3)
        {
            btl_status_set(app, idx, 10, rnd);
            if (app.attack_hit_flg == true)
            {
                chk = 1;
                stat_counter_set(app, idx, 2, n, m);
                btl_status_set(app, idx, 9, 200);
                stat_counter_set(app, idx, 1, n, m);
                btl_status_set(app, idx, 11, 200);
                stat_counter_set(app, idx, 4, n, m);
                app.btl_chr_flg[idx] |= 262144;
                efe_pos_set(app, idx, 0);
            }
        }
        // The calls inside the branches can overwrite attack_hit_flg, so a successful first roll
        // forces it back to true.
        if (chk == 1)
        {
            app.attack_hit_flg = true;
        }
    }

    /// <summary>
    /// Succeeds when srnd % 100 is below rnd; for example, rnd 30 passes on rolls 0 to 29, and 200
    /// passes on any roll from 0 to 99. The stat drops start at wait, wait + 6, wait +
    /// KEY_DIR_SC_UP and wait + KEY_DIR_4. Mode 2 lowers three stats with a different third one,
    /// mode 1 skips the fourth, and any other mode lowers all four.
    /// </summary>
    void para_all_down_set(GameLib app, int idx, int dat, int rnd, int wait, int mode)
    {
        if (srnd(app) % 100 < rnd)
        {
            int adr = -25;
            if (app.btl_esc_flg == false && idx >= app.btl_ply_max && rnd != 200)
            {
                adr = -25;
            }
            // para_chg_dat_set receives the change as a negative value; dat 20 becomes -20.
            int down = dat * -1;
            if (mode == 2)
            {
                para_chg_dat_set(app, idx, down, wait, 4, 5, 8, KEY_DIR_1, adr, 1);
                para_chg_dat_set(app, idx, down, wait + 6, 5, 5, 8, KEY_DIR_2, adr, 1);
                para_chg_dat_set(app, idx, down, wait + KEY_DIR_SC_UP, 6, 5, 8, KEY_DIR_3, adr, 1);
            }
            else
            {
                para_chg_dat_set(app, idx, down, wait, 4, 5, 8, KEY_DIR_1, adr, 1);
                para_chg_dat_set(app, idx, down, wait + 6, 5, 5, 8, KEY_DIR_2, adr, 1);
                para_chg_dat_set(app, idx, down, wait + KEY_DIR_SC_UP, 7, 5, 8, KEY_DIR_4, adr, 1);
                if (mode != 1)
                {
                    para_chg_dat_set(app, idx, down, wait + KEY_DIR_4, 6, 5, 8, KEY_DIR_3, adr, 1);
                }
            }
            // Set only when the roll succeeds; a failed roll leaves the flag unchanged.
            app.attack_hit_flg = true;
        }
    }

    /// <summary>
    /// Uses the same percent roll as para_all_down_set, then a second roll from 0 to 99 picks one
    /// stat. The bands are below KEY_DIR_11, below KEY_DIR_ANA_ALL, below 75, and the remainder
    /// from 75 up.
    /// </summary>
    void para_rand_down_set(GameLib app, int idx, int dat, int rnd, int wait)
    {
        if (srnd(app) % 100 < rnd)
        {
            int adr = -25;
            if (app.btl_esc_flg == false && idx >= app.btl_ply_max && rnd != 200)
            {
                adr = -25;
            }
            int down = dat * -1;
            int sel = srnd(app) % 100;
            if (sel < KEY_DIR_11)
            {
                para_chg_dat_set(app, idx, down, wait, 4, 5, 8, KEY_DIR_1, adr, 1);
            }
            else if (sel < KEY_DIR_ANA_ALL)
            {
                para_chg_dat_set(app, idx, down, wait, 5, 5, 8, KEY_DIR_2, adr, 1);
            }
            else if (sel < 75)
            {
                para_chg_dat_set(app, idx, down, wait, 7, 5, 8, KEY_DIR_4, adr, 1);
            }
            else
            {
                para_chg_dat_set(app, idx, down, wait, 6, 5, 8, KEY_DIR_3, adr, 1);
            }
            app.attack_hit_flg = true;
        }
    }

    /// <summary>
    /// Raises all four stats with no roll, using the same staggered waits as the drops, and leaves
    /// attack_hit_flg untouched.
    /// </summary>
    void para_all_up_set(GameLib app, int idx, int dat, int wait)
    {
        para_chg_dat_set(app, idx, dat, wait, 0, 3, 3, 11, KEY_DIR_11, 1);
        para_chg_dat_set(app, idx, dat, wait + 6, 1, 3, 3, KEY_DIR_SC_UP, KEY_DIR_11, 1);
        para_chg_dat_set(app, idx, dat, wait + KEY_DIR_SC_UP, 2, 3, 3, KEY_DIR_SC_DN, KEY_DIR_11, 1);
        para_chg_dat_set(app, idx, dat, wait + KEY_DIR_4, 3, 3, 3, 14, KEY_DIR_11, 1);
    }

    /// <summary>
    /// Raises one stat chosen by the same roll bands as para_rand_down_set; rolls 75 to 99 land in
    /// the last band.
    /// </summary>
    void para_rand_up_set(GameLib app, int idx, int dat, int wait)
    {
        int rnd = srnd(app) % 100;
        if (rnd < KEY_DIR_11)
        {
            para_chg_dat_set(app, idx, dat, wait, 0, 3, 3, 11, KEY_DIR_11, 1);
        }
        else if (rnd >= KEY_DIR_11 && rnd < KEY_DIR_ANA_ALL)
        {
            para_chg_dat_set(app, idx, dat, wait, 1, 3, 3, KEY_DIR_SC_UP, KEY_DIR_11, 1);
        }
        else if (rnd >= KEY_DIR_ANA_ALL && rnd < 75)
        {
            para_chg_dat_set(app, idx, dat, wait, 2, 3, 3, KEY_DIR_SC_DN, KEY_DIR_11, 1);
        }
        else
        {
            para_chg_dat_set(app, idx, dat, wait, 3, 3, 3, 14, KEY_DIR_11, 1);
        }
    }

    /// <summary>
    /// Returns 0 when equipment effect 69 is present and 1 otherwise.
    /// </summary>
    int fly_down_chk(GameLib app, int idx)
    {
        var chk = 1;
        if (soubi_kouka_chk(app, idx, 69) != 0)
        {
            chk = 0;
        }
        return chk;
    }

    /// <summary>
    /// Returns 1 and plays effect 437 for a party slot, or 440 for an enemy slot, when the target
    /// blocks the current command. Command 2 checks a btl_chr_flg mask or equipment effect 65, even
    /// for dead enemies. Commands 1 and 9 check a btl_chr_flg3 bit when mode is 0; command 9 also
    /// checks equipment effect 126 while brave_arts_use is false. Any other command returns 0.
    /// </summary>
    int ace_shade_chk(GameLib app, int idx, int mode)
    {
        int ret = 0;

        if (app.btl_com_dat == 2)
        {
            //敵は死んでいても関係ない
            if ((app.btl_chr_flg[idx] & 17317888) != 0
                || soubi_kouka_chk(app, idx, 65) != 0)
            {
                ret = 1;
                // Fills app.efe_pos with the target's position before effect_request reads it.
                efe_pos_set(app, idx, 0);
                if (idx < app.btl_ply_max)
                {
                    effect_request(437, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                }
                else
                {
                    effect_request(440, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                }
            }
        }
        else if (app.btl_com_dat == 9 || app.btl_com_dat == 1)
        {
            if (((app.btl_chr_flg3[idx] & 1048576) != 0 && mode == 0)
                || (app.btl_com_dat == 9 && soubi_kouka_chk(app, idx, 126) != 0 && app.brave_arts_use == false))
            {
                ret = 1;
                efe_pos_set(app, idx, 0);
                if (idx < app.btl_ply_max)
                {
                    effect_request(437, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                }
                else
                {
                    effect_request(440, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Clears only negative stat modifiers and keeps positive ones, then makes four
    /// btl_stat_flg_set calls on the target.
    /// </summary>
    void bad_stat_del(GameLib app, int idx)
    {
        if (app.btl_chr_add_agl[idx] < 0) app.btl_chr_add_agl[idx] = 0;
        if (app.btl_chr_add_str[idx] < 0) app.btl_chr_add_str[idx] = 0;
        if (app.btl_chr_add_def[idx] < 0) app.btl_chr_add_def[idx] = 0;
        if (app.btl_chr_add_mnd[idx] < 0) app.btl_chr_add_mnd[idx] = 0;

        btl_stat_flg_set(app, idx, KEY_DIR_2, 1);
        btl_stat_flg_set(app, idx, KEY_DIR_18, 1);
        btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
        btl_stat_flg_set(app, idx, 128, 1);
    }
    /// <summary>
    /// Runs every frame while the defeat menu is up. Input moves selAsk between 0 and 2 and
    /// confirms a choice by setting q_active2; a later frame with bit 128 of efe_draw_flg set
    /// carries out the choice.
    /// </summary>
    void q_select(GameLib app)
    {
        int turn = 800;
        int width, n, m, k;
        int m_val = 0;
        string wk;

        if (app.efe_draw_flg == 0)
        {
            // Direct pick applies when no joyCnt bit in 1225 is held and a joyTrg bit in 114688
            // fires. Picking the entry already selected confirms it. Picking another entry only
            // moves the cursor with a sound when touch_mode is 0; otherwise it confirms at once.
            if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 114688) != 0)
            {
                width = app.selAsk;
                app.selAsk = get_sc_key_idx(app.joyTrg & 114688);
                if (width == app.selAsk)
                {
                    m_val = 1;
                }
                else if (touch_mode == 0)
                {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    m_val = 2;
                }
                else
                {
                    m_val = 1;
                }
            }
            if (m_val != 2)
            {
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || m_val != 0)
                {
                    // && binds tighter than ||, so entries 1 and 2 always confirm. Entry 0 needs
                    // stored points plus the pending btl_shouhi_agp_num to reach KEY_DIR_ANA_ALL,
                    // and llboss_death_flg to be false.
                    if (app.selAsk != 0 || sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num >= KEY_DIR_ANA_ALL && !app.llboss_death_flg)
                    {
                        snd_req_sub(app, KEY_DIR_11, 1);
                        // q_active2 becomes 1 to 3, which also stops the button drawing at the end
                        // of the method.
                        app.q_active2 = (short)(1 + app.selAsk);
                        app.q_selAsk = 1;
                        app.joyTrg &= ~50176L;
                        app.not_flip_cnt = 2;
                        app.sftKeyChg = 3;
                    }
                }
                else if ((app.joyCnt & 1) != 0)
                {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    // joyCnt bit 1 steps back and bit 8 steps forward, wrapping from 0 to 2 and
                    // from 2 to 0.
                    app.selAsk--;
                    if (app.selAsk < 0) app.selAsk = 2;
                }
                else if ((app.joyCnt & 8) != 0)
                {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    app.selAsk++;
                    if (app.selAsk > 2) app.selAsk = 0;
                }
            }
        }
        else if ((app.efe_draw_flg & 128) != 0)
        {
            // The retry choice first adds any pending btl_shouhi_agp_num into kakin_hensu slot 0,
            // saves it, refreshes the display and zeroes the pending amount, then calls btl_retry.
            if (app.selAsk == 1)
            {
                btl_end_fbx_mov_reset(app);
                if (app.btl_shouhi_agp_num != 0)
                {
                    sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
                    data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                    kakin_point_update(app);
                    app.btl_shouhi_agp_num = 0;
                }
                btl_retry(app);
            }
            else if (app.selAsk == 0)
            {
                // Revive checks the same point requirement again. On success it restores the
                // battle phases, marks every party slot in btl_chr_flg3 and clears the wipe flags.
                // It also logs a message, turns auto battle off, lowers the pending amount by 50,
                // restarts the kept BGM and sends analytics label 119 with scr_hensu[317]. Later
                // checks see stored points minus 50 per revive until the pending amount is written
                // back.
                if (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num >= KEY_DIR_ANA_ALL && !app.llboss_death_flg)
                {
                    bool temp_bool = app.btl_auto_flg;
                    app.gamPha = KEY_DIR_20;
                    app.btl_pha = 5;
                    btl_end_fbx_mov_reset(app);
                    for (width = 0; width < app.btl_ply_max; width++) app.btl_chr_flg3[width] |= 128;
                    app.zenmetu_flg = false;
                    app.battle_flg = true;
                    app.battle_end_flg = false;
                    app.scr_flg[KEY_DIR_24] = 0;
                    btl_msg_log_set(app, "全回復で復活！！", string.Empty, KEY_DIR_16);
                    app.btl_auto_flg = app.btl_auto_flg_keep = false;
                    if (temp_bool != app.btl_auto_flg)
                    {
                        btl_auto_motion_chg(app);
                    }
                    app.btl_shouhi_agp_num -= 50;
                    bgm_stop(app);
                    bgm_req(app, app.keep_bgm_no, 0, 0, 1);
                    analytics_send_idx_label_num(app, 119, 1, app.scr_hensu[317]);
                }
            }
            else if (app.scr_flg[142] == 2)
            {
                // Giving up while scr_flg[142] is 2 moves to phase KEY_DIR_ASTER.
                app.gamPha = KEY_DIR_ASTER;
            }
            else
            {
                // Any other give-up moves to phase 5 with a fade. It reloads menu images if
                // map_op_del_flg is set and writes back the pending points.
                app.gamPha = 5;
                app.fade_cnt = 5;
                if (app.map_op_del_flg)
                {
                    image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);
                    image_ptn_set_name_png(app, "set", KEY_DIR_30, sys01_ptn, 403, 5, KEY_ALL_WORK_IDX);
                    menu_bup_img_reset(app);
                    app_image_load();
                    ply_speed = 1f;
                    app.map_op_del_flg = false;
                }
                if (app.btl_shouhi_agp_num != 0)
                {
                    sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
                    data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                    kakin_point_update(app);
                    app.btl_shouhi_agp_num = 0;
                }
            }

            // Retry and give-up discard combo counts and rewards, and destroy each enemy effect
            // object while requesting a resource unload; revive keeps all of these.
            if (app.selAsk != 0)
            {
                app.skl_combo_num = app.skl_combo_draw_num = app.skl_combo_draw_num_sub = 0;
                app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = 0;

                app.btl_get_exp = 0;
                app.btl_get_gold = 0;
                app.get_item_cnt = 0;

                for (width = 0; width < app.btl_chr_max; width++)
                {
                    if (width >= app.btl_ply_max && app.btl_efe_obj_id_emy[width - app.btl_ply_max] != null)
                    {
                        UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[width - app.btl_ply_max]);
                        app.btl_efe_obj_id_emy[width - app.btl_ply_max] = null;
                        GSYS.res_unload_req_flg = 1;
                    }
                }
                efe_all_reset(0, 0);
            }
            // Clearing this flag makes the chosen action run only once.
            app.efe_draw_flg = 0;
        }
        // The three buttons are drawn only while no choice is confirmed. The selected button gets
        // a highlight color, bit 16384 in k and bit 4 in n.
        if (app.q_active2 == 0)
        {
            int pmx, pmy;
            int cmd_w = 100;
            setFont(0, KEY_DIR_12);
            for (width = 0; width < 3; width++)
            {
                m = 0;
                k = KEY_DIR_2;
                n = 1;
                __setColor(app, 2892051);
                if (width == app.selAsk)
                {
                    m = 0;
                    k |= 16384;
                    __setColor(app, 16776960);
                    setHutiColor(app, 0);
                    n |= 4;
                }
                cmd_w = 100;
                if (width == 0)
                {
                    // An unavailable revive is drawn in another color at width KEY_DIR_ANA_ALL
                    // instead of 100, and loses the highlight bit even when selected.
                    if (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num < KEY_DIR_ANA_ALL || app.llboss_death_flg)
                    {
                        if (width == app.selAsk) n &= ~4;
                        __setColor(app, 9737364);
                        cmd_w = KEY_DIR_ANA_ALL;
                    }
                }

                app.sys_key_req_hosei_flg = 0;
                // Buttons step by 82, giving pmx values of 243, 325 and 407 for entries 0, 1 and
                // 2. Their touch regions are sys_key_req ids 14 to 16 at the same step, offset by
                // 2 more.
                pmx = 250 + width * 82 - 7;
                pmy = KEY_DIR_31;
                window_draw(app, 80, pmx, turn, pmy, k, m, cmd_w);
                sys_key_req(14 + width, 80, 250 + width * 82 - 9, turn, KEY_DIR_MOVE, 1, 2);
                app.sys_key_req_hosei_flg = 1;

                if (width == 2 && app.scr_flg[142] == 2)
                {
                    wk = "戦闘を終了する";
                }
                else
                {
                    wk = retry_str[width];
                }
                // The text is offset from pmx by (pmy - font_size) / 2.
                drawString_sub(app, wk, 480, pmx + (pmy - font_size) / 2, n);
            }
            setFont(0, KEY_DIR_10);
        }
    }

    /// <summary>
    /// Snapshots the first 7000 scr_flg entries, the first 26409 scr_hensu entries and the battle
    /// field, so btl_retry can restore them. It must run before the battle starts.
    /// </summary>
    void btl_retry_data_init(GameLib app)
    {
        for (int i = 0; i < 7000; i++)	app.mem_flg_btl[i] = app.scr_flg[i];
        for (int i = 0; i < 26409; i++) app.mem_hensu_btl[i] = app.scr_hensu[i];
        app.mem_scr_btl_field = app.scr_btl_field;
        app.btl_retry_flg = 0;
    }

    /// <summary>
    /// Copies the snapshot back, moves to phase KEY_DIR_MOVE and stops BGM. It then deletes object
    /// records 9 to 12 and texture records 108 to 111 and 114 to 117, and deletes records 139 to
    /// 142 only when shadows are off or scr_hensu[317] is not 999.
    /// </summary>
    void btl_retry(GameLib app)
    {
        for (int i = 0; i < 7000; i++) app.scr_flg[i] = app.mem_flg_btl[i];
        for (int i = 0; i < 26409; i++) app.scr_hensu[i] = app.mem_hensu_btl[i];
        app.gamPha = KEY_DIR_MOVE;
        app.scr_btl_field = app.mem_scr_btl_field;
        bgm_stop(app);
        app.btl_retry_flg = 1;
        for (int i = 0; i < 4; i++)
        {
            deleteGameObjectRec(9 + i);
            if (app.shadow_use_flg == false)
            {
                deleteGameObjectRec(139 + i);
            }
            else if (app.scr_hensu[317] != 999 &&app.scr_hensu[317] != 999 &&app.scr_hensu[317] != 999 )
            {
                deleteGameObjectRec(139 + i);
            }
            deleteTexRec(108 + i);
            deleteTexRec(114 + i);
        }
        // The 2D object at gobj2d_tbl[1] returns to unit scale.
        gobj2d_tbl[1].transform.localScale = new Vector3(1,1,1);
    }

    /// <summary>
    /// Scans all 4000 entries of btl_tag_set_tbl and returns 1 at the first match with tag, or 0 if
    /// none match.
    /// </summary>
    int tag_sel_chk(GameLib app, int tag)
    {
        int chk = 0;
        for (int i = 0; i < 4000; i++)
        {
            if (app.btl_tag_set_tbl[i] == tag)
            {
                chk = 1;
                break;
            }
        }
        return chk;
    }
}
