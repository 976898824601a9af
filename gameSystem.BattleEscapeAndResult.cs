public partial class gameSystem {
    // event battles (scr_hensu[317]) that can always be fled: none
    private short[] eve_btl_esc_tbl = new short[]{};
    // x, y, z, rotation x, y, z: row 0 a lone member, rows 1-5 slots 0-4 (the actor in slot 0), one unit apart
    private float[,] btl_result_pos_tbl = new float[,]{
        { 0f, 0f, 0f, 0f, 0f, 0f },
        { 0f, 0f, 0f, 0f, 0f, 0f }, { -1f, 0f, 0f, 0f, 0f, 0f }, { 1f, 0f, 0f, 0f, 0f, 0f }, { -2f, 0f, 0f, 0f, 0f, 0f }, { 2f, 0f, 0f, 0f, 0f, 0f },
    };
    // per-hit and closing effects and hit waits of multi-hit skills, and the monsters that are not evil: none
    private short[][] ran_efe_draw_tbl = new short[][]{};
    private short[][] ran_end_efe_draw_tbl = new short[][]{};
    private short[][] ran_dam_draw_wait = new short[][]{};
    private int[] non_jaaku_mon_tbl = new int[]{};
    // amounts restored, by item data column 2: HP from 1 (item_dat_tbl holds 1-16), MP from 12, skill gauge from 72
    private int[] item_heal_hp_add_tbl = new int[]{ 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100 };
    private int[] item_heal_mp_add_tbl = new int[]{ 50, 50, 50, 50, 50 };
    private short[] item_skill_gage_add_tbl = new short[]{ 100 };

    /// <summary>
    /// Runs an item use for the acting character, who is btl_act_que_tbl[0] throughout: it sets the
    /// command, effect and phase, uses up one of the item, picks the targets and then queues the
    /// effects and damage numbers. With mode 0 the item takes its skill from item_effect_no_tbl
    /// column 4. Any other mode works out a heal amount into btl_damage_point and leaves
    /// skillIdxSta as it was.
    /// </summary>
    private void btl_item_use_dat_set(GameLib app, int i_idx, int mode, int tag) {
		app.btl_com_dat = 3;
		app.btl_effect = 14;
		app.btl_pha = 4;
		// The use counter goes up once per call and stops at 4, so a fifth use still reads 4.
		app.btl_item_use_cnt++;
		if (app.btl_item_use_cnt > 4) {
            app.btl_item_use_cnt = 4;
        }
		// One unit is taken away first, so the count checked next is what is left after this use.
		// The list is rebuilt only when that count is 0 and the item id is below 100.
		item_add(app, app.have_item_list[i_idx], -1);
		if (item_get(app, app.have_item_list[i_idx]) == 0 && app.have_item_list[i_idx] < 100) {
            have_item_list_reset(app);
        }
		app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 0x10000000;
		app.moji_time = KEY_DIR_6;
		// Mode 0 sets the actor's alpha to 100 and repaints its stored colour at full alpha. Other
		// modes keep the current skillIdxSta, which the skill-type check further down reads.
		if (mode == 0) {
			app.btl_chr_alpha[app.btl_act_que_tbl[0]] = 100;
			g3d_col_set_chr(app, app.btl_act_que_tbl[0], app.btl_chr_col[app.btl_act_que_tbl[0], 0], app.btl_chr_col[app.btl_act_que_tbl[0], 1], app.btl_chr_col[app.btl_act_que_tbl[0], 2], 1f, 0);
			app.skillIdxSta = item_effect_no_tbl[app.have_item_list[i_idx]][4];
		} else {
			// btl_damage_point stays -1 when none of the effect bits below is set. Bits 1 and 2
			// together use row 1 of the HP/MP table. Bit 1 alone indexes the HP table by item data
			// column 2 minus 1, so a column value of 1 reads entry 0, which is 100.
			app.btl_damage_point = -1;
			if ((item_effect_no_tbl[app.have_item_list[i_idx]][2] & 1) != 0) {
				if ((item_effect_no_tbl[app.have_item_list[i_idx]][2] & 2) != 0) {
					app.btl_damage_point = item_heal_hmp_add_tbl[1][item_dat_tbl[app.have_item_list[i_idx]][2] - KEY_DIR_6];
				} else {
					app.btl_damage_point = item_heal_hp_add_tbl[item_dat_tbl[app.have_item_list[i_idx]][2] - 1];
				}
			} else if ((item_effect_no_tbl[app.have_item_list[i_idx]][2] & 2) != 0) {
				app.btl_damage_point = item_heal_mp_add_tbl[item_dat_tbl[app.have_item_list[i_idx]][2] - KEY_DIR_SC_UP];
			} else if ((item_effect_no_tbl[app.have_item_list[i_idx]][2] & 0x800000) != 0) {
				// Column 2 minus 72 indexes the gauge table, so a column value of 72 reads entry
				// 0, which is 100.
				app.btl_damage_point = (int)item_skill_gage_add_tbl[item_dat_tbl[app.have_item_list[i_idx]][2] - 72];
				// A negative table entry -n becomes 1000 * n / 100. For example, -25 becomes 250.
				if (app.btl_damage_point < 0) {
                    app.btl_damage_point = 1000 * (app.btl_damage_point * -1) / 100;
                }
			} else if ((item_effect_no_tbl[app.have_item_list[i_idx]][2] & 0x20000000) != 0) {
				// The heal size comes from the actor's two mind values added together and the
				// skill number in effect column 4.
				app.btl_damage_point = heel_hp_damage_get(app, app.btl_chr_mnd[app.btl_act_que_tbl[0]] + app.btl_chr_mnd2[app.btl_act_que_tbl[0]], item_effect_no_tbl[app.have_item_list[i_idx]][4], app.btl_act_que_tbl[0]);
			}
		}
		// The target list is cleared before it is filled from effect column 1. Attack_Target is
		// then the first target found.
		btl_target_reset(app);
		skl_target_set(app, tag, item_effect_no_tbl[app.have_item_list[i_idx]][1]);
		tag_req_wait_set(app, tag);
		app.Attack_Target = (sbyte)app.btl_tag_set_tbl[0];
        int a, b;
        // Effects and actor motions are only requested when auto battle is off and
        // sys_save[KEY_DIR_8] is 1. Damage is still applied when they are not.
        if (!app.btl_auto_flg && app.sys_save[KEY_DIR_8] == 1) {
			app.btl_acm_mov_wait = KEY_DIR_18;
			byte c = 0;
			skl_item_act_set(app, 0, c, item_effect_no_tbl[app.have_item_list[i_idx]][1], 0);
			skl_item_act_set(app, 1, c, item_effect_no_tbl[app.have_item_list[i_idx]][1], 0);
			skl_item_act_set(app, 3, c, item_effect_no_tbl[app.have_item_list[i_idx]][1], KEY_DIR_16);
		}
		// Skill types 1 and 2 hit Attack_Target b times, and each hit starts 5 frames after the
		// one before. Hit 0 asks for its effect at KEY_DIR_20 and its number at KEY_DIR_21; hit 1
		// at KEY_DIR_20 + 5 and KEY_DIR_21 + 5.
		if (skill_data_tbl[app.skillIdxSta][2] == 2 || skill_data_tbl[app.skillIdxSta][2] == 1) {
			b = skl_atk_num_get(app, app.skillIdxSta, app.btl_chr_hp_write[app.btl_act_que_tbl[0]], get_btl_chr_sp_write(app, app.btl_act_que_tbl[0]), 0, app.btl_act_que_tbl[0]);
			efe_pos_set(app, app.Attack_Target, 0);
			a = 0;
            for (; a < b; a++) {
                if (!app.btl_auto_flg && app.sys_save[KEY_DIR_8] == 1) {
                    app.battle_efe_idx = (short)effect_request(item_effect_no_tbl[app.have_item_list[i_idx]][0], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], app.btl_tag_set_tbl[a] + 1, KEY_DIR_20 + (a * 5), btl_efe_size_get(app, app.btl_tag_set_tbl[a]), tag_pos_vec_get(app, app.btl_act_que_tbl[0]), tag_pos_vec_get(app, app.Attack_Target));
                }
                // Each hit passes -1 to dam_draw_req_sub, and the value it returns replaces
                // btl_damage_point.
                app.btl_damage_point = 1;
                app.btl_damage_point = dam_draw_req_sub(app, (int) app.Attack_Target, app.btl_damage_point * -1, KEY_DIR_21 + (a * 5), KEY_DIR_12);
                if (!app.btl_auto_flg && app.sys_save[KEY_DIR_8] == 1) {
                    app.skl_effect_on = true;
                    app.ambient_light_chg_tim = 10;
                }
                // The damage-number position goes round 0 to 6, so the numbers of hits that follow
                // each other do not sit on top of each other.
                app.dam_draw_position++;
				if (app.dam_draw_position >= 7) {
                    app.dam_draw_position = 0;
                }
			}
		} else if (app.sys_save[KEY_DIR_8] == 1 && !app.btl_auto_flg) {
			a = 0;
            for (; a < app.tag_set_idx_max; a++) {
                if (app.btl_tag_set_tbl[a] != -1) {
                    app.efe_pos[0] = 0;
                    app.efe_pos[1] = 0;
                    app.efe_pos[2] = 0;
                    efe_pos_set(app, app.btl_tag_set_tbl[a], 0);
                    b = effect_request(item_effect_no_tbl[app.have_item_list[i_idx]][0], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], app.btl_tag_set_tbl[a] + 1, KEY_DIR_20 + app.btl_req_wait_time[app.btl_tag_set_tbl[a]], btl_efe_size_get(app, app.btl_tag_set_tbl[a]), tag_pos_vec_get(app, app.btl_act_que_tbl[0]), tag_pos_vec_get(app, app.btl_tag_set_tbl[a]));
					// A request that fails (-1) keeps the last good effect index, so
					// battle_efe_idx always points to a real effect once one has been made.
					if (b != -1) {
                        app.battle_efe_idx = (short)b;
                    }
					app.skl_effect_on = true;
					app.ambient_light_chg_tim = 10;
				}
			}
			app.not_flip_cnt = 3;
		}
		btl_msg_log_set(app, item_nam_tbl[app.have_item_list[i_idx]], string.Empty, -1);
		ply_charge(app, app.btl_act_que_tbl[0], 2);
    }

    /// <summary>
    /// Gives an effect number of 122 plus the character id held in party slot chr_idx, or -1 for an
    /// enemy index. For example, character id 3 gives 125.
    /// </summary>
    private int get_eishou_efe(GameLib app, int chr_idx) {
        int a = -1;
        if (chr_idx < (int) app.btl_ply_max) {
            a = 122 + app.scr_hensu[269 + chr_idx];
        }
        return a;
    }

    /// <summary>
    /// Decides a flee attempt while the actor's KEY_DIR_10 flag bit is clear. While that bit is
    /// set, each call instead counts down the animation and, after a successful escape, fades the
    /// party out.
    /// </summary>
    private void btl_escape_set(GameLib app, int mode) {
        int a;
        if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & KEY_DIR_10) == 0) {
            a = (int)app.btl_ply_max;
			int b = 0;
			int c;
            // Enemy indices run from btl_ply_max to btl_chr_max - 1. Each one adds its speed: base
            // plus second agility plus base times the summed percentage bonuses / 100. For
            // example, 40 + 5 + 40*10/100 gives 49. The sum is then divided by the enemy count.
            for (; a < app.btl_chr_max; a++) {
                c = app.btl_chr_agl[a] + app.btl_chr_agl2[a] + app.btl_chr_agl[a] * ((int)app.btl_chr_add_agl[a] + (int)app.btl_chr_add_agl2[a]) / 100;
                b += c;
            }
			b /= (int) app.btl_emy_max;
			int d;
			int e = KEY_DIR_11;
			a = 0;
			d = 0;
            for (; a < app.btl_ply_max; a++) {
                c = app.btl_chr_agl[a] + app.btl_chr_agl2[a] + app.btl_chr_agl[a] * ((int)app.btl_chr_add_agl[a] + (int)app.btl_chr_add_agl2[a]) / 100;
                d += c;
            }
			// Only a party faster than the enemies raises the chance: it gains twice the gap
			// between the averages. Averages of 30 against 20 add 20 to the KEY_DIR_11 base. The
			// result is then kept between 1 and 100.
			d /= (int) app.btl_ply_max;
            if (d > b) {
                e += (d - b) * 2;
            }
            if (e <= 0) {
                e = 1;
            } else if (e > 100) {
                e = 100;
            }
			b = 0;
			a = 0;
            for (; a < this.eve_btl_esc_tbl.Length; a++) {
                if (this.eve_btl_esc_tbl[a] == app.scr_hensu[317]) {
                    b = 1;
                    break;
                }
            }
			// The flee roll is srnd % 100 and succeeds when the chance is greater than it. Any one
			// of these also succeeds: a skill whose column 8 is KEY_DIR_ANA_ALL3, a nonzero
			// all_chr_soubi_chk(399), sensei_flg on the actor's first turn, or a current event
			// battle listed in eve_btl_esc_tbl.
			a = srnd(app) % 100;
			if ((e > a   || this.skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_ANA_ALL3) || (all_chr_soubi_chk(app, 399, 0) != 0 || (app.sensei_flg && app.btl_chr_turn[app.btl_act_que_tbl[0]] == 1 || b != 0))) {
                // A successful roll still fails with the blocked message unless one of these
                // holds: btl_esc_flg is set, the mode is not 0, or scr_flg[142] is 2.
                if (app.btl_esc_flg || mode != 0 || app.scr_flg[142] == 2) {
                    // Fleeing gives no rewards: experience, gold, bonuses and drop count are all
                    // set to zero before the battle ends.
                    app.btl_mst_max = 0;
                    app.btl_get_hunter_exp = 0;
                    app.btl_get_exp = 0;
                    app.btl_get_gold = 0;
                    app.get_item_cnt = 0;
                    app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = 0;
                    a = 0;
					string f;
                    for (; a < app.btl_chr_max; a++) {
                        ref int q = ref app.btl_chr_flg[app.btl_act_que_tbl[a]];
                        q = 0;
                        // The AND keeps only the bits of the mask in each character's second flag
                        // word and drops all the others.
                        app.btl_chr_flg2[app.btl_act_que_tbl[a]] = (app.btl_chr_flg2[app.btl_act_que_tbl[a]] & 155190276);
                        if (a < app.btl_ply_max) {
                            c = app.scr_hensu[269 + a];
                            app.scr_hensu[1040 + c] = 0;
                            // Only in mode 0 do the living members whose model exists walk 5 units
                            // along x. Any member still facing vector 0 is first turned 180
                            // degrees, so they move away.
                            if (app.btl_chr_hp[a] > 0 && GSYS.cobj_data_obj[app.scr_hensu[269 + a]] != null && mode == 0) {
                                UnityEngine.Vector3 h = GSYS.cobj_data_obj[app.scr_hensu[269 + a]].transform.position;
                                h.x += 5f;
                                if (app.btl_chr_hp[a] > 0 && app.btl_chr_vector[a] == 0) {
                                    app.btl_chr_vector[a] = 1;
                                    M_postRotate2(app.scr_hensu[269 + a], 0f, 180f, 0f);
                                }
                                btl_chr_trans_req_set(app, a, h, 20f, 10, 0);
                            }
                            // A stored limit effect object is deleted if there is one. Otherwise
                            // the scene is searched by the name "limit" plus the character id.
                            if (app.limit_efe_obj_id[a] != null) {
                                g3d_del_req(app.limit_efe_obj_id[a]);
                            } else {
                                UnityEngine.GameObject i = UnityEngine.GameObject.Find(string.Format("limit{0}", c));
                                if (i != null) {
                                    g3d_del_req(i);
                                }
                            }
                        }
                    }
                    // Flag bit 8 on the actor marks a finished escape. The timer set-up and the
                    // fade below both test it.
                    app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 8;
					if (mode == 0) {
						// The plural name form is used whenever more than one party member fought.
						if (app.btl_ply_max != 1) {
							f = string.Format("{0}たちは", get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]));
						} else {
							f = string.Format("{0}は", get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]));
						}
						btl_msg_log_set(app, f, "逃げ出した", KEY_DIR_16);
					}
					efe_all_reset(0, 0);
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 0;
					app.battle_flg = false;
					app.ply_escape_flg = true;
					app.symbol_kill_cancel_cnt = 10;
                    if (app.scr_flg[142] == 2) {
                        app.scr_flg[KEY_DIR_24] = 1;
                    }
                } else {
                    app.btlaniTime = 0;
                    app.sftKeyChg = 0;
                    app.sftKeyChg2 = 0;
                    app.btl_chr_flg[app.btl_act_que_tbl[0]] |= KEY_DIR_2;
                    btl_msg_log_set(app, string.Empty, "まわりこまれた！", KEY_DIR_16);
                }
            } else {
                app.btlaniTime = 0;
                app.sftKeyChg = 0;
                app.sftKeyChg2 = 0;
                app.btl_chr_flg[app.btl_act_que_tbl[0]] |= KEY_DIR_2;
                btl_msg_log_set(app, string.Empty, "まわりこまれた！", KEY_DIR_16);
            }
			// In mode 0, the countdown runs for KEY_DIR_10 frames after an escape, or for
			// moji_time - 1 after a block. Other modes go straight to phase KEY_DIR_2 with no
			// countdown.
			if (mode == 0) {
                if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 8) != 0) {
                    app.btlaniTime = KEY_DIR_10;
                } else {
                    app.btlaniTime = (sbyte)(app.moji_time - 1);
                }
            } else {
                app.btl_pha = KEY_DIR_2;
            }
            app.moji_time = app.btlaniTime;
        } else {
            // The timer drops by ply_speed each call. At zero it moves to phase KEY_DIR_2, or to
            // phase 5 if the actor has the blocked bit KEY_DIR_2.
            app.btlaniTime -= (short)(1f * ply_speed);
			if (app.btlaniTime <= 0) {
				app.btlaniTime = 0;
				app.btl_pha = KEY_DIR_2;
                if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & KEY_DIR_2) != 0) {
                    app.btl_pha = 5;
                    // -17 and -5 are ~16 and ~4, so these clear bits 16 and 4 of the actor's flags
                    // and keep every other bit.
                    app.btl_chr_flg[app.btl_act_que_tbl[0]] &= -17;
                    app.btl_chr_flg[app.btl_act_que_tbl[0]] &= -5;
                }
            }
            if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 8) != 0 && mode == 0) {
				// 0.041666668 is 1/24, and elapsed time counts double, so alpha reaches 0 after 12
				// frames. For example, 6 elapsed frames give 1 - 12/24 = 0.5.
				float k = 1f - 0.041666668f * ((float) ((KEY_DIR_10 - app.btlaniTime) * 2));
				if (k < 0f) {
                    k = 0f;
                }
				a = 0;
                for (; a < app.btl_ply_max; a++) {
                    g3d_col_set_chr(app, a, app.btl_chr_col[a, 0], app.btl_chr_col[a, 1], app.btl_chr_col[a, 2], k, 0);
                }
            }
        }
    }

    /// <summary>
    /// Places the party for the result screen. The actor always takes slot 0, and the others draw
    /// random slots from 1 to btl_ply_max - 1. A member that lands on a taken slot draws again.
    /// After 100 draws it takes the first free slot, scanning from 0.
    /// </summary>
    private void result_chr_pos_set(GameLib app) {
        int a, b, c;
        int[] d = new int[] {
            -1,
            -1,
            -1,
            -1,
            -1
        };
        a = 0;
        for (; a < app.btl_ply_max; a++) {
            c = 0;
            do {
                if (a == app.btl_act_que_tbl[0]) {
                    b = 0;
                } else {
                    b = srnd(app) % ((int) app.btl_ply_max - 1) + 1;
                }
                if (d[b] != -1) {
                    b = -1;
                } else {
                    d[b] = a;
                }
                c++;
                if (c >= 100) {
                    b = 0;
                    for (; b < d.Length; b++) {
                        if (d[b] == -1) {
                            d[b] = a;
                            break;
                        }
                    }
                    break;
                }
            } while (b == -1);
        }
        a = 0;
        for (; a < d.Length; a++) {
            if (d[a] != -1) {
                // A lone member uses row 0. Otherwise slot s uses row s + 1, so slot 3 reads row 4
                // and stands at x -2.
                if (app.btl_ply_max == 1) {
                    M_postTranslate2(app.scr_hensu[269 + d[a]], this.btl_result_pos_tbl[0, 0], this.btl_result_pos_tbl[0, 1], this.btl_result_pos_tbl[0, 2]);
                    M_postRotate(app.scr_hensu[269 + d[a]], this.btl_result_pos_tbl[0, 3], this.btl_result_pos_tbl[0, 4], this.btl_result_pos_tbl[0, 5]);
                } else {
                    // A fallen member in slot 2 or higher is set 1.2 units further along z.
                    if (a >= 2 && app.btl_chr_hp[d[a]] == 0) {
                        M_postTranslate2(app.scr_hensu[269 + d[a]], this.btl_result_pos_tbl[a + 1, 0], this.btl_result_pos_tbl[a + 1, 1], this.btl_result_pos_tbl[a + 1, 2] + 1.2f);
                    } else {
                        M_postTranslate2(app.scr_hensu[269 + d[a]], this.btl_result_pos_tbl[a + 1, 0], this.btl_result_pos_tbl[a + 1, 1], this.btl_result_pos_tbl[a + 1, 2]);
                    }
                    M_postRotate(app.scr_hensu[269 + d[a]], this.btl_result_pos_tbl[a + 1, 3], this.btl_result_pos_tbl[a + 1, 4], this.btl_result_pos_tbl[a + 1, 5]);
                }
            }
        }
        app.gcam_angle = 0f;
    }

    /// <summary>
    /// Turns the raw battle rewards into the amounts shown and paid. Experience (e), gold (g) and
    /// skill points (i) are multiplied and capped. Their bonuses (f, h, k) are built as percentages
    /// of those values, and the results are written back. Drops are then given, gold is added, and
    /// the periodic counters are advanced.
    /// </summary>
    private void btl_pha_result_ini_set(GameLib app) {
        int a, b, c, d;
        long e = (long) app.btl_get_exp;
        long f = (long) app.btl_get_exp_bonus;
        long g = (long) app.btl_get_gold;
        long h = (long) app.btl_get_gold_bonus;
        long i = (long) app.btl_get_skill_point;
        long k = (long) app.btl_get_skill_point_bonus;
        long l;
        b = 0;
        g += (long) app.btl_get_gold * b / 100L;
        h += (long) app.btl_get_gold_bonus * b / 100L;
        app.sftKeyChg = 0;
        app.sftKeyChg2 = 0;
        app.btl_pha = KEY_DIR_5;
        btl_eve_work_init(app);
        // The two rate values are added and 1 is taken away, so rates of 1 and 1 give x1, and
        // rates of 2 and 1 give x2.
        e *= (long) (app.get_exp_late + app.get_exp_late2 - 1);
        g *= (long) (app.get_gold_late + app.get_gold_late2 - 1);
        e *= app.debExpFlg + 1;
        i *= app.debSklExpFlg + 1;
        g *= app.debGldNum + 1;
        if (e > 9999999L) {
            e = 9999999L;
        }
        if (g > 9999999L) {
            g = 9999999L;
        }
        if (i > 9999L) {
            i = 9999L;
        }
        // The experience-up and gold-up flags each add a bonus equal to the capped base, which
        // doubles the total.
        if (app.btl_exp_up_flg) {
            f += e;
        }
        if (app.btl_gold_up_flg) {
            h += g;
        }
        if (app.taihou_bonus_gold > 0) {
            h += (g * app.taihou_bonus_gold) / 100L;
        }
        if (app.taihou_bonus_exp > 0) {
            f += (e * app.taihou_bonus_exp) / 100L;
        }
        // Each living member's weapon can add a percentage bonus to experience, skill points and
        // gold (parameters 9, 10 and 11). A value of -1 means the weapon has none.
        for (c = 0; c < app.btl_ply_max; c++) {
            if (app.btl_chr_hp[c] > 0) {
                l = get_wep_param_chk(app, app.scr_hensu[1734 + app.scr_hensu[269 + c]], 9);
                if (l != -1L) {
                    f += e * l / 100L;
                }
                l = get_wep_param_chk(app, app.scr_hensu[1734 + app.scr_hensu[269 + c]], 10);
                if (l != -1L) {
                    k += i * l / 100L;
                }
                l = get_wep_param_chk(app, app.scr_hensu[1734 + app.scr_hensu[269 + c]], 11);
                if (l != -1L) {
                    h += g * l / 100L;
                }
                // Equipment effect 133 gives a count l. Every set bit among the member's 156 skill
                // bits then gets bskill_exp_add called l times.
                l = soubi_kouka_chk(app, c, 133);
                if (l != 0L) {
                    a = 0;
                    for (; a < 156; a++) {
                        if (sint_bit_get(app, app.scr_hensu, 3229 + app.scr_hensu[269 + c] * KEY_DIR_18, KEY_DIR_18, a + 1) != 0) {
                            b = 0;
                            for (; b < l; b++) {
                                bskill_exp_add(app, c, a);
                            }
                        }
                    }
                }
            }
        }
        if (e > 9999999L) {
            e = 9999999L;
        }
        if (g > 9999999L) {
            g = 9999999L;
        }
        if (f > 9999999L) {
            f = 9999999L;
        }
        if (k > 9999L) {
            k = 9999L;
        }
        if (h > 9999999L) {
            h = 9999999L;
        }
        // Party-wide equipment effects add percentages of the capped base values to the three
        // bonuses. They are capped again afterwards.
        l = soubi_kouka_chk(app, -1, KEY_DIR_28);
        if (l != 0L) {
            f += e * l / 100L;
        }
        l = soubi_kouka_chk(app, -1, KEY_DIR_30);
        if (l != 0L) {
            k += i * l / 100L;
        }
        l = soubi_kouka_chk(app, -1, KEY_DIR_29);
        if (l != 0L) {
            h += g * l / 100L;
        }
        if (e > 9999999L) {
            e = 9999999L;
        }
        if (g > 9999999L) {
            g = 9999999L;
        }
        if (f > 9999999L) {
            f = 9999999L;
        }
        if (k > 9999L) {
            k = 9999L;
        }
        if (h > 9999999L) {
            h = 9999999L;
        }
        if (e > 9999999L) {
            e = 9999999L;
        }
        if (g > 9999999L) {
            g = 9999999L;
        }
        if (i >= 9999L) {
            i = 9999L;
        }
        if (f > 9999999L) {
            f = 9999999L;
        }
        if (h > 9999999L) {
            h = 9999999L;
        }
        if (k >= 9999L) {
            k = 9999L;
        }
        app.btl_get_exp = (int) e;
        app.btl_get_exp_bonus = (int) f;
        app.btl_get_gold = (int) g;
        app.btl_get_gold_bonus = (int) h;
        app.btl_get_skill_point = (int) i;
        app.btl_get_skill_point_bonus = (int) k;
        a = 0;
        // Here a counts the steps while e / 20, e / 200, e / 2000 and e / 20000 stay nonzero, up
        // to 4. For example, e = 150 gives a = 1, so loop_exp_point is 6. e = 5000 gives a = 3, so
        // 8*2*3 + 6 = 54.
        b = 10;
        while (a < 4) {
            if (e / (b * 2) == 0L) {
                break;
            }
            a++;
            b *= 10;
        }
        app.loop_exp_point = (short)(8 * (a - 1) * a + 6);
        a = 0;
        // All six party slots are checked, and an empty slot holds -1. The field at 1040 plus the
        // character id is cleared only for members who fought.
        for (; a < 6; a++) {
            d = app.scr_hensu[269 + a];
            if (d != -1) {
                if (a < app.btl_ply_max) {
                    app.scr_hensu[1040 + d] = 0;
                }
                if (sint_get2(app, app.scr_hensu, 394 + d, 1115 + d) > 0) {
                    if (sint_get(app, app.scr_hensu, 746 + d * 2) < 0) {
                        sint_set(app, app.scr_hensu, 746 + d * 2, 0);
                    }
                }
            }
        }
        a = 0;
        // Ids 100 to 219 are weapons. They are added only while there is room, and getWepSetIdx
        // keeps -1 when there is not. Ids 96/97 add medal kind 0/1, and ids 93/94 add material
        // kind 0/1. Other items are added only while fewer than 99 are held.
        for (; a < app.get_item_cnt; a++) {
            if (app.getItem[a] >= 0) {
                if ((int)app.getItem[a] >= 100 && (int)app.getItem[a] < 220) {
                    if (get_have_wep_num(app) < get_now_wep_have_max(app)) {
                        app.getWepSetIdx[a] = (short)btl_wep_get(app, (int)app.getItem[a], app.getItemEmyLv[a], app.getItemRareLv[a]);
                    } else {
                        app.getWepSetIdx[a] = -1;
                    }
                    Update_Counter(app, 1073, 1);
                } else if ((int)app.getItem[a] == 96 || (int)app.getItem[a] == 97) {
                    GameLib o = app;
                    int p = 1;
                    int q;
                    if ((int)app.getItem[a] == 96) {
                        q = 0;
                    } else {
                        q = 1;
                    }
                    medal_add(o, p, q);
                } else if ((int)app.getItem[a] == 93 || (int)app.getItem[a] == 94) {
                    GameLib s = app;
                    int t = 1;
                    int u;
                    if ((int)app.getItem[a] == 93) {
                        u = 0;
                    } else {
                        u = 1;
                    }
                    custom_sozai_add(s, t, u);
                } else if (get_have_item_num(app, (int)app.getItem[a], 0, 0) < 99) {
                    item_chk(app, (int)app.getItem[a], 1);
                }
            }
        }
        // Base gold and bonus gold are added separately.
        hen_gold_add(app, app.btl_get_gold);
        hen_gold_add(app, app.btl_get_gold_bonus);
        app.eat_gem_no = 0;
        app.genCnt = 0;
        app.result_phase = 0;
        app.btl_result_flg = true;
        app.btlaniTime2 = 0;
        app.kakin_makechisiki_flg = false;
        // This counter runs when btl_short_cut_num is below KEY_DIR_2 and scr_flg[142] is not 2.
        // Every third such battle adds 1 to kakin_hensu[0], capped at 99999, saves it and appends
        // drop 98. That drop is added after the drop loop has run, so the loop does not handle it.
        if (app.btl_short_cut_num < KEY_DIR_2 && app.scr_flg[142] != 2) {
            app.sys_save[KEY_DIR_ANA_ALL3]++;
            if (app.sys_save[KEY_DIR_ANA_ALL3] >= 3) {
                app.sys_save[KEY_DIR_ANA_ALL3] = 0;
                sint_add(app, app.kakin_hensu, 0, 1);
                if (sint_get(app, app.kakin_hensu, 0) >= 99999) {
                    sint_set(app, app.kakin_hensu, 0, 99999);
                }
                data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                kakin_point_update(app);
                short[] w = app.getItem;
                sbyte m;
                app.get_item_cnt = (sbyte)((m = app.get_item_cnt) + 1);
                w[m] = 98;
            }
            // Every sixth counted battle appends item 479 and gives it at once, as long as fewer
            // than 99 are held.
            app.sys_save[69]++;
            if (app.sys_save[69] >= 6) {
                app.getItem[app.get_item_cnt] = 479;
                app.sys_save[69] = 0;
                if (get_have_item_num(app, app.getItem[app.get_item_cnt], 0, 0) < 99) {
                    item_chk(app, app.getItem[app.get_item_cnt], 1);
                }
                app.get_item_cnt++;
            }
        }
    }

    /// <summary>
    /// Adds one weapon item_no to the player's stock and returns what add_have_wep_item returns.
    /// Its level is a random value from 1 to half of emy_lv, with that half kept between 1 and 100.
    /// For example, emy_lv 30 gives a level from 1 to 15, and emy_lv 1 gives level 1.
    /// </summary>
    private int btl_wep_get(GameLib app, int item_no, int emy_lv, int rare) {
        int a = emy_lv / 2;
        int b;
        int c = 0;
        int d = 0;
        int e = 0xA;
        int f = 0;
        int g = 0;
        int h;
        int i = -1;
        int k = 0;
        h = 0;
        // All four option slots are zeroed first, so wep_yusen_option_set starts from empty
        // mode/level pairs.
        for (; h < 4; h++) {
            app.slot_param_mode[h] = 0;
            app.slot_param_lv[h] = 0;
        }
        b = -1;
        if (a > 100) {
            a = 100;
        } else if (a == 0) {
            a = 1;
        }
        d += srnd(app) % a + 1;
        // The slots are packed as mode, level pairs into l for wep_yusen_option_set, then copied
        // back into slot_param_mode and slot_param_lv.
        short[] l = new short[8];
        h = 0;
        for (; h < 4; h++) {
            l[h * 2] = (short)app.slot_param_mode[h];
            l[h * 2 + 1] = (short)app.slot_param_lv[h];
        }
        wep_yusen_option_set(app, item_no, l, 0);
        h = 0;
        for (; h < 4; h++) {
            app.slot_param_mode[h] = l[h * 2];
            app.slot_param_lv[h] = l[h * 2 + 1];
        }
        if (f == 0) {
            i = add_have_wep_item(app, item_no, 2, new short[] {
                (short)d
            });
        } else if (f == 1) {
            i = add_have_wep_item(app, item_no, 2, new short[] {
                (short)d,
                (short)app.slot_param_mode[0],
                (short)app.slot_param_lv[0]
            });
        } else if (f == 2) {
            i = add_have_wep_item(app, item_no, 2, new short[] {
                (short)d,
                (short)app.slot_param_mode[0],
                (short)app.slot_param_lv[0],
                (short)app.slot_param_mode[1],
                (short)app.slot_param_lv[1]
            });
        } else if (f == 3) {
            i = add_have_wep_item(app, item_no, 2, new short[] {
                (short)d,
                (short)app.slot_param_mode[0],
                (short)app.slot_param_lv[0],
                (short)app.slot_param_mode[1],
                (short)app.slot_param_lv[1],
                (short)app.slot_param_mode[2],
                (short)app.slot_param_lv[2]
            });
        } else if (f == 4) {
            i = add_have_wep_item(app, item_no, 2, new short[] {
                (short)d,
                (short)app.slot_param_mode[0],
                (short)app.slot_param_lv[0],
                (short)app.slot_param_mode[1],
                (short)app.slot_param_lv[1],
                (short)app.slot_param_mode[2],
                (short)app.slot_param_lv[2],
                (short)app.slot_param_mode[3],
                (short)app.slot_param_lv[3]
            });
        }
        return i;
    }

    /// <summary>
    /// Rolls one weapon id among 100..219 that some character can equip (item_dat_tbl column 3 not
    /// 0), or -1 when none can. Nothing is added; the caller only shows its drop effect.
    /// </summary>
    private int randam_weapon_get(GameLib app, int emy_lv) {
        int a;
        int cnt = 0;
        // The list holds 120 entries, one for each id from 100 to 219.
        int[] list = new int[120];
        for (a = 100; a < 220; a++) {
            if (item_dat_tbl[a][3] != 0) {
                list[cnt++] = a;
            }
        }
        if (cnt == 0) {
            return -1;
        }
        return list[srnd(app) % cnt];
    }

    /// <summary>
    /// Clears the per-battle event and lock fields before the result phase. The local variables all
    /// refer to app, so each chained assignment just sets two fields to zero.
    /// </summary>
    private void btl_eve_work_init(GameLib app) {
        GameLib c = app;
        GameLib d = app;
        int e = 0;
        short a = (short)e;
        d.btl_last_flg = (short)e;
        c.btl_tut_flg = a;
        app.scr_btl_sakusen_lock = 0;
        GameLib f = app;
        GameLib g = app;
        int h = 0;
        a = (short)h;
        g.unipar_tenmetu_cnt = (short)h;
        f.unipar_tenmetu_flg = a;
        app.gpst_disp_flg = 0;
        btl_que_chr_pos_ini_init(app);
        GameLib i = app;
        GameLib k = app;
        int l = 0;
        sbyte b = (sbyte)l;
        k.efe_tame_lock = (sbyte)l;
        i.que_irekae_lock = b;
    }

    /// <summary>
    /// Clears the four script wait-condition slots, setting their labels to -1. It also resets the
    /// script's skill choice, death rules, end character and event target to their empty values.
    /// </summary>
    private void btl_wait_jyoken_reset(GameLib app) {
        app.scr_btl_wait_idx = -1;
        int a = 0;
        for (; a < 4; a++) {
            app.scr_btl_wait[a] = 0;
            app.scr_btl_wait_chr[a] = 0;
            app.scr_btl_wait_dat[a] = 0;
            app.scr_btl_wait_label[a] = -1;
        }
        app.btl_skl_use_select = -1;
        app.btl_chr_no_death = 0;
        app.btl_chr_one_death = 0;
        app.btl_end_chr = -1;
        app.btl_eve_target = -1;
        app.btl_menu_sel_chr = 0;
        a = 0;
        for (; a < KEY_DIR_SC_UP; a++) {
            app.toki_btl_skl_use_select[a] = -1;
        }
    }

    /// <summary>
    /// Turns a script number into a party slot. A number of 220 or more gives the first empty slot
    /// of the four plus (num - 220), so 221 with three members gives 4. A number from 210 to 219
    /// gives the slot holding character id num - 210, or 0 if none holds it. Anything lower gives
    /// 0.
    /// </summary>
    private int btl_chr_idx_get(GameLib app, int num) {
        int a = 0;
        if (num >= 220) {
            int b = 0;
            for (; b < 4; b++) {
                if (app.scr_hensu[269 + b] < 0) {
                    break;
                }
            }
            a = b + (num - 220);
        } else if (num >= 210) {
            int c = num - 210;
            for (int d = 0; d < 4; d++) {
                if (app.scr_hensu[269 + d] == c) {
                    a = (short)d;
                    break;
                }
            }
            if (a >= 4) {
                a = 0;
            }
        }
        return a;
    }

    /// <summary>
    /// Returns 1 only when idx is an enemy whose btl_emy_no is listed in non_jaaku_mon_tbl. Enemy
    /// numbers are indexed from btl_ply_max upward. Party indices always give 0.
    /// </summary>
    private int non_jaaku_mon_chk(GameLib app, int idx) {
        int a, b;
        int c = 0;
        if (idx >= (int) app.btl_ply_max) {
            for (b = (int) this.non_jaaku_mon_tbl.Length, a = 0; a < b; a++) {
                if (this.non_jaaku_mon_tbl[a] == app.btl_emy_no[idx - (int) app.btl_ply_max]) {
                    c = 1;
                    break;
                }
            }
        }
        return c;
    }

    /// <summary>
    /// Queues one hit's effect for the current skill from the first matching row of
    /// ran_efe_draw_tbl, and on the last hit the closing effect as well. It does nothing unless
    /// auto battle is off and sys_save[KEY_DIR_8] is 1.
    /// </summary>
    private void skl_ran_efe_req(GameLib app, int wait, int tag, int atk_num, int max_atk_num) {
        if (!app.btl_auto_flg && app.sys_save[KEY_DIR_8] == 1) {
            int a, b;
			float c = 1f;
			int d = app.btl_act_que_tbl[0];
			app.effect_set_flg = true;
			efe_pos_set(app, tag, 0);
			b = ran_efe_draw_tbl.Length;
			a = 0;
            for (; a < b; a++) {
                if ((int) ran_efe_draw_tbl[a][0] == app.skillIdxSta) {
                    // Skills from 78 to 155 keep size 1; all other skills use the target's effect
                    // size.
                    if (app.skillIdxSta < 78 || app.skillIdxSta >= 156) {
                        c = btl_efe_size_get(app, tag);
                    }
                    // Column 3 set to 1 delays by wait minus column 2. Any other value scales that
                    // delay by 100 / KEY_DIR_16 and passes it as a negative number.
                    if (ran_efe_draw_tbl[a][3] == 1) {
                        app.battle_efe_idx = (short)effect_request(ran_efe_draw_tbl[a][1], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait - (int) ran_efe_draw_tbl[a][2], c, tag_pos_vec_get(app, d), tag_pos_vec_get(app, tag));
                    } else {
                        app.battle_efe_idx = (short)effect_request(ran_efe_draw_tbl[a][1], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, (wait - (int) ran_efe_draw_tbl[a][2]) * 100 / KEY_DIR_16 * -1, c, tag_pos_vec_get(app, d), tag_pos_vec_get(app, tag));
                    }
                    break;
                }
            }
            // The closing effect is only requested when atk_num is max_atk_num - 1, so it plays
            // once, after the final hit.
            if (max_atk_num - 1 == atk_num) {
                b = ran_end_efe_draw_tbl.Length;
                a = 0;
                for (; a < b; a++) {
                    if (ran_end_efe_draw_tbl[a][0] == app.skillIdxSta) {
                        if (ran_end_efe_draw_tbl[a][3] == 1) {
                            app.battle_efe_idx = (short)effect_request(ran_end_efe_draw_tbl[a][1], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait + ran_end_efe_draw_tbl[a][2], btl_efe_size_get(app, tag), tag_pos_vec_get(app, d), tag_pos_vec_get(app, tag));
                        } else {
                            app.battle_efe_idx = (short)effect_request(ran_end_efe_draw_tbl[a][1], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, (wait + ran_end_efe_draw_tbl[a][2]) * 100 / KEY_DIR_16 * -1, btl_efe_size_get(app, tag), tag_pos_vec_get(app, d), tag_pos_vec_get(app, tag));
                        }
                        break;
                    }
                }
            }
            app.effect_set_flg = false;
        }
    }

    /// <summary>
    /// Gives the delay before damage-number wait_idx of skill skl_idx, using the first matching row
    /// in ran_dam_draw_wait, or 0 when no row matches.
    /// </summary>
    private int skill_draw_dam_wait_get(GameLib app, int skl_idx, int wait_idx, int max) {
        int a, b;
        int c = 0;
        for (b = ran_dam_draw_wait.Length, a = 0; a < b; a++) {
            if ((int)ran_dam_draw_wait[a][0] == skl_idx) {
                // A -1 in column 1 means evenly spaced waits. For example, a row of {s, -1, 10, 4}
                // with wait_idx 2 gives 10 + 8 + wait_ofs.
                if (ran_dam_draw_wait[a][1] == -1) {
                    return (int)ran_dam_draw_wait[a][2] + (int)ran_dam_draw_wait[a][3] * wait_idx + this.shared_data.wait_ofs;
                }
                // Otherwise, columns 1 and up list each wait. Asking past the end returns 0 with
                // no offset, so {s, 5, 9, 14} gives 0 for wait_idx 3.
                if (ran_dam_draw_wait[a].Length <= 1 + wait_idx) {
                    return 0;
                }
                return (int)ran_dam_draw_wait[a][1 + wait_idx] + (int)this.shared_data.wait_ofs;
            }
        }
        return 0;
    }
}
