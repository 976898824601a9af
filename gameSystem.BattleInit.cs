/*
 * Prepares a battle. btl_init returns the per-character, per-enemy and per-request tables in
 * GameLib to their empty values, and btl_chr_make then fills one combatant slot per call with
 * scaled stats, image and screen position. Slots are taken in call order from btl_chr_max, so
 * btl_init has to run first to zero that counter and btl_ply_max and btl_emy_max. A retry
 * (btl_retry_flg nonzero) keeps some state, such as the kept treasure entries and the tag effect
 * handles. The fusion helpers keep a gauge in scr_hensu[279] and a member list read from the party
 * ids at scr_hensu[269] onward. The two texture lookups search packed image/colour tables.
 */
using UnityEngine;

public partial class gameSystem
{

	/// <summary>
	/// Model size class per image, indexed by img_no. It selects the position table block in
	/// btl_chr_make.
	/// </summary>
	// monster images 0-3 (emy_chr_img_tbl): all of size class 0, the plain block
	private sbyte[] btl_mon_model_size = new sbyte[]{ 0, 0, 0, 0 };



	/// <summary>
	/// Width and height per image, indexed by img_no. btl_chr_make reads [0] into btl_chr_width and
	/// [1] into btl_chr_height for enemies, so img_no must stay within the table's four rows.
	/// </summary>
	private short[][] btl_mon_size_tbl = new short[][]{ new short[]{ 100, 200 }, new short[]{ 100, 200 }, new short[]{ 100, 200 }, new short[]{ 100, 200 } };

	// monsters whose texture changes as a boss or when petrified: none
	private short[] boss_tex_chg_monster = new short[]{};

	/// <summary>
	/// Read as (packed image/colour, value) pairs by btl_kachin_tex_chg_emy_chk, so entries come in
	/// twos.
	/// </summary>
	private short[] kachin_tex_chg_monster = new short[]{};

	/// <summary>
	/// Centre positions (x, y) indexed by area, or by the shifted area for larger enemy models.
	/// </summary>
	// players' areas 0-4 in a row along the bottom; enemies' areas 5-13 (and the blocks for larger models
	// from 14, 23, 32 and 41) a grid of three by three above
	private short[][] btl_chr_cen_pos_tbl = new short[][]{
		new short[]{ 240, 480 }, new short[]{ 360, 480 }, new short[]{ 480, 480 }, new short[]{ 600, 480 }, new short[]{ 720, 480 },
		new short[]{ 240, 120 }, new short[]{ 480, 120 }, new short[]{ 720, 120 }, new short[]{ 240, 220 }, new short[]{ 480, 220 }, new short[]{ 720, 220 }, new short[]{ 240, 320 }, new short[]{ 480, 320 }, new short[]{ 720, 320 },
		new short[]{ 240, 120 }, new short[]{ 480, 120 }, new short[]{ 720, 120 }, new short[]{ 240, 220 }, new short[]{ 480, 220 }, new short[]{ 720, 220 }, new short[]{ 240, 320 }, new short[]{ 480, 320 }, new short[]{ 720, 320 },
		new short[]{ 240, 120 }, new short[]{ 480, 120 }, new short[]{ 720, 120 }, new short[]{ 240, 220 }, new short[]{ 480, 220 }, new short[]{ 720, 220 }, new short[]{ 240, 320 }, new short[]{ 480, 320 }, new short[]{ 720, 320 },
		new short[]{ 240, 120 }, new short[]{ 480, 120 }, new short[]{ 720, 120 }, new short[]{ 240, 220 }, new short[]{ 480, 220 }, new short[]{ 720, 220 }, new short[]{ 240, 320 }, new short[]{ 480, 320 }, new short[]{ 720, 320 },
		new short[]{ 240, 120 }, new short[]{ 480, 120 }, new short[]{ 720, 120 }, new short[]{ 240, 220 }, new short[]{ 480, 220 }, new short[]{ 720, 220 }, new short[]{ 240, 320 }, new short[]{ 480, 320 }, new short[]{ 720, 320 },
	};

	/// <summary>
	/// Puts every battle table and counter back to its start value. Per-slot arrays run up to
	/// KEY_DIR_SC_UP, enemy arrays over 4 entries and request queues over their own fixed sizes. It
	/// ends by building the fusion member list from the current party.
	/// </summary>
	private void btl_init(gameSystem.GameLib app)
	{
		// Cleared first, before any per-slot state.
		app.eve_btl_fade = false;
		// Per-slot reset. -1 marks "none" for ptn, ptn_chg and ptn_chg_req, while stats and
		// counters go to 0, so a slot that btl_chr_make never fills stays inert.
		for (int i = 0; i < gameSystem.KEY_DIR_SC_UP; i++)
		{
			app.btl_chr_ptn[i] = -1;
			app.btl_chr_hp_max[i] = 0;
			app.btl_chr_hp[i] = 0;
			app.btl_chr_hp_write[i] = 0;
			app.btl_chr_sp[i] = 0;
			app.btl_chr_sp_write[i] = 0;
			app.btl_chr_sp_max[i] = 0;
			app.btl_chr_str[i] = 0;
			app.btl_chr_str2[i] = 0;
			app.btl_chr_atk2[i] = 0;
			app.btl_chr_def[i] = 0;
			app.btl_chr_def2[i] = 0;
			app.btl_chr_agl[i] = 0;
			app.btl_chr_agl2[i] = 0;
			app.btl_chr_mnd[i] = 0;
			app.btl_chr_mnd2[i] = 0;
			app.btl_chr_mdef[i] = 0;
			app.btl_chr_mdef2[i] = 0;
			app.btl_chr_str_keep[i] = 0;
			app.btl_chr_def_keep[i] = 0;
			app.btl_chr_mnd_keep[i] = 0;
			app.btl_chr_mdef_keep[i] = 0;
			app.btl_chr_agl_keep[i] = 0;
			app.btl_chr_stat[i] = 0;
			app.btl_chr_size[i] = 0;
			app.btl_chr_area[i] = 0;
			app.btl_chr_pos[i] = 0;
			app.btl_chr_ptn_chg[i] = -1;
			app.btl_act_que_time_cnt[i] = 0;
			app.btl_act_que_tbl[i] = 0;
			app.btl_chr_turn[i] = 0;
			app.btl_ref_draw_time[i] = 0;
			app.btl_chr_vector[i] = 0;
			app.over_kill_num[i] = 0;
			app.renkei_atk_chr_idx[i] = 0;
			app.btl_chr_lv[i] = 0;
			app.skl_count[i] = 0;
			app.btl_chr_ptn_chg_req[i] = -1;
			// btl_chr_clear runs once for each slot in the middle of the reset, the same call
			// btl_chr_make makes when it fills a slot.
			this.btl_chr_clear(app, i);
			app.btl_chr_flg2[i] = 0;
			app.btl_chr_flg3[i] = 0;
			app.nor_atk_hit_flg[i] = false;
			app.nor_atk_cri_flg[i] = false;
			app.renkei_atk_hit_flg[i] = false;
			app.renkei_atk_clr_flg[i] = false;
			app.action_two_flg[i] = false;
			app.btl_chr_drain_damage[i] = 0;
			// All three components of the slot's colour are set to 1, not 0.
			app.btl_chr_col[i, 0] = 1f;
			app.btl_chr_col[i, 1] = 1f;
			app.btl_chr_col[i, 2] = 1f;
			app.btl_up_damage[i] = 0;
			app.madmaddo_idx[i] = 0;
			app.btl_chr_stat_chk[i] = 0;
			app.cri_per_num[i] = 0;
			// -1 marks no effect, while the matching power goes to 0.
			app.rerays_efe[i] = -1;
			app.rerays_power[i] = 0;
			app.btl_one_skill_flg[i] = 0;
		}

		// Only the references are dropped here. Nothing in this loop destroys the objects they
		// pointed to.
		for (int i = 0; i < 8; ++i)
		{
			app.btl_efe_obj_id[i] = null;
            app.btl_efe_obj_id_ijou[i] = null;
            app.limit_efe_obj_id[i] = null;
		}

		for (int i = 0; i < 4; ++i)
		{
			app.lvup_cnt[0][i] = 0;
			app.lvup_cnt[1][i] = 0;
			app.lvup_cnt[2][i] = 0;
			app.lvup_cnt[3][i] = 0;
			app.lvup_ani[0][i] = 0;
			app.lvup_ani[1][i] = 0;
			app.lvup_ani[2][i] = 0;
			app.lvup_ani[3][i] = 0;
			// Copies the party order from scr_hensu[269..272], the same range
			// fusion_skill_list_get reads at the end of this method.
			app.keep_chr_narabi[i] = (sbyte)app.scr_hensu[269 + i];
			app.kabau_dam_draw_wait[i] = 0;
			app.death_dam_req_flg[i] = false;
			app.brain_action_time[i] = 0;
			app.auto_brain_hosei_chk[i] = 0;
			app.kabaware_chr_idx[i] = 0;
			app.btl_chr_charged_flg[i] = 0;
			app.btl_ply_zoku[i] = 0;
		}
		for (int i = 0; i < 4; ++i)
		{
			// Every one of the five skill entries per enemy starts at -120.
			app.btl_emy_skill[i][0] = -120;
			app.btl_emy_skill[i][1] = -120;
			app.btl_emy_skill[i][2] = -120;
			app.btl_emy_skill[i][3] = -120;
			app.btl_emy_skill[i][4] = -120;
			app.btl_mst_skl_tbl_no[i] = 0;
			app.emy_req_use_item[i] = -1;
			app.btl_chr_death_turn[i] = 0;
			app.skill_fore_use_flg[i] = 0;
			app.tag_lock_idx[i] = -1;
			app.btl_emy_atk_tag[i] = 0;
			app.takara_spd[i] = 0;
			app.takara_item_idx[i] = -1;
			app.takara_kara_flg[i] = false;
			app.dam_bar_write_flg[i] = false;
			app.steal_end_chk[i][0] = false;
			app.steal_end_chk[i][1] = false;
			app.steal_end_chk[i][2] = false;
			app.steal_end_chk[i][3] = false;
			app.kibako_open_chr_flg[i] = false;
			app.btl_mon_name[i] = string.Empty;
			app.keep_death_hp[i] = 0;
			app.stat_icon_draw_time[i] = 0;
            app.btl_efe_obj_id_emy[i] = null;
            // On a fresh battle the kept treasure entries are emptied. On a retry they survive,
            // except that the values 98 and 99 are turned into 0.
            if (app.btl_retry_flg == 0)
			{
				app.takara_item_idx_kp[i] = -1;
				app.takara_kara_flg_kp[i] = false;
			}
			else
			{
				if (app.takara_item_idx_kp[i] == 98 || app.takara_item_idx_kp[i] == 99)
				{
					app.takara_item_idx_kp[i] = 0;
				}
			}
			app.emy_chk_think_flg[i] = 0;
			app.emy_chk_think_skill[i, 0] = -1;
			app.emy_chk_think_skill[i, 1] = -1;
			for (int j = 0; j < 4; j++)
			{
				app.emy_chk_think_target[i, 0, j] = 0;
				app.emy_chk_think_target[i, 1, j] = 0;
			}
			app.btl_emy_toppa_lv[i] = 0;
		}
		// Nine entries, the same count as the enemy areas 5 to 13 in btl_chr_cen_pos_tbl. -1 marks
		// an area with no enemy.
		for (int i = 0; i < 9; ++i)
		{
			app.area_emy_idx_tbl[i] = -1;
		}
		for (int i = 0; i < gameSystem.KEY_DIR_16; ++i)
		{
			app.btbg_act_koma[i] = 0;
		}
		// The tag effect handles are cleared only on a fresh battle, so a retry keeps them.
		if (app.btl_retry_flg == 0)
		{
			for (int i = 0; i < 8; ++i)
			{
				app.btl_efe_obj_id_tag[i] = null;
			}
		}
		for (int i = 0; i < gameSystem.KEY_DIR_6; ++i)
		{
			for (int j = 0; j < 4; j++)
			{
				app.btl_mon_ev_cnt[j][i] = 0;
				app.btl_mon_ev_chk[j][i] = false;
			}
		}
		this.get_skill_tbl_clear(app);
		// monster_dat_tbl is indexed [enemy][field], so the outer loop here walks fields and the
		// inner one the four enemies.
		for (int j = 0; j < gameSystem.KEY_DIR_8; ++j)
		{
			for (int i = 0; i < 4; i++)
			{
				app.monster_dat_tbl[i][j] = 0;
			}
		}
		// 4000 damage request rows. Fields 0, 3 and 6 get -1 as empty markers, the rest 0. Each
		// row's six damage-number entries get -1, -1, 0.
		for (int i = 0; i < 4000; ++i)
		{
			app.req_dam_tbl[i][0] = -1;
			app.req_dam_tbl_num[i] = 0;
			app.req_dam_tbl[i][2] = 0;
			app.req_dam_tbl[i][3] = -1;
			app.req_dam_tbl[i][6] = -1;
			app.req_dam_tbl[i][4] = 0;
			app.req_dam_tbl[i][5] = 0;
			app.req_dam_tbl[i][7] = 0;
			app.btl_tag_set_tbl[i] = -1;
			for (int j = 0; j < 6; j++)
			{
				app.btl_dam_moji[i][j][0] = -1;
				app.btl_dam_moji[i][j][1] = -1;
				app.btl_dam_moji[i][j][2] = 0;
			}
		}
		// A new ObjAniReq is allocated for every entry on each init, so earlier requests are not
		// reused. The end-request tables alongside get -1 in their first column.
		for (int i = 0; i < gameSystem.KEY_DIR_MOVE; ++i)
		{
			app.btl_obj_ani_req[i] = null;
			app.btl_obj_ani_req[i] = new gameSystem.ObjAniReq();
			app.btl_obj_ani_req[i].obj_idx = -1;
			app.btl_obj_ani_req[i].mode = 0;
			app.btl_obj_ani_req[i].wait = 0;
			app.btl_obj_ani_req[i].fade_time = 0f;
			app.btl_obj_ani_req[i].ani_name = string.Empty;
			app.obj_ani_end_req_dat[i, 0] = -1;
			app.obj_ani_end_req_dat[i, 1] = 0;
			app.obj_ani_end_req_name[i] = string.Empty;
			app.chr_ani_end_req[i, 0] = -1;
			app.chr_ani_end_req[i, 1] = 0;
			app.chr_ani_end_req[i, 2] = 0;
		}
		// The alpha, colour and scale request tables for KEY_DIR_16 slots are all filled with -1,
		// and the float scale pairs with Vector3.zero.
		for (int i = 0; i < gameSystem.KEY_DIR_16; ++i)
		{
			for (int j = 0; j < 5; j++)
			{
				app.btl_chr_alpha_req[i, j] = -1;
			}
		}
		for (int i = 0; i < gameSystem.KEY_DIR_16; ++i)
		{
			for (int j = 0; j < 7; j++)
			{
				app.btl_chr_color_req[i, j] = -1;
			}
		}
		for (int i = 0; i < gameSystem.KEY_DIR_16; ++i)
		{
			for (int j = 0; j < 6; j++)
			{
				app.btl_chr_scale_req[i, j] = -1;
			}
		}
		for (int i = 0; i < gameSystem.KEY_DIR_16; ++i)
		{
			for (int j = 0; j < 4; j++)
			{
				app.btl_chr_scale_req2[i, j] = -1;
			}
		}
		for (int i = 0; i < gameSystem.KEY_DIR_16; ++i)
		{
			for (int j = 0; j < 2; j++)
			{
				app.btl_chr_scale_req2f[i, j] = Vector3.zero;
			}
		}
		// Ten 2D effect draw requests: three -1 fields and a 0 counter.
		for (int i = 0; i < 10; ++i)
		{
			app.draw_2d_req_efe_tbl[i][0] = -1;
			app.draw_2d_req_efe_tbl[i][1] = -1;
			app.draw_2d_req_efe_tbl[i][2] = -1;
			app.draw_2d_req_efe_tbl[i][3] = 0;
		}
		// Movement and rotation requests, the battle message log and all effects are reset through
		// their own helpers before the scalar state below.
		this.mov_rol_req_reset(app);
		this.btl_msg_log_clear(app);
		this.efe_all_reset(0, 0);
		app.req_sound[0] = -1;
		app.req_sound[1] = 0;
		app.btl_ply_max = 0;
		app.btl_emy_max = 0;
		app.btl_chr_max = 0;
		app.btl_mst_max = 0;
		app.btl_chr_death = 0;
		app.btl_ply_death = 0;
		app.btlemyTime = 0;
		app.btlaniTime = 0;
		app.btldeathTime = 0;
		app.btl_moji_flg = 0;
		// Unlike most counters, btl_act_stn_time and atk_dam_late (further down) start at 1, and
		// draw_req_alpha at 100.
		app.btl_act_stn_time = 1;
		app.btl_damage_point = 0;
		app.forward_cnt = 0;
		app.back_cnt = 0;
		app.other_flg = 0;
		app.Attack_Target = 0;
		app.get_item_cnt = 0;
		app.efe_draw_flg = 0;
		app.battle_efe_idx = -1;
		app.moji_time = 0;
		app.dam_ani_time = 0;
		app.loop_exp_point = 0;
		app.rare_percentage_up = 0;
		app.drop_percentage_up = 0;
		this.shared_data.alpha_mode = 0;
		app.dam_draw_position = 0;
		app.reflect_cnt = 0;
		app.reflect_cnt_keep = 0;
		app.btl_get_hunter_exp = 0;
		app.btl_get_exp = 0;
		app.btl_get_gold = 0;
		app.btl_get_skill_point = 0;
		app.btl_get_exp_bonus = 0;
		app.btl_get_gold_bonus = 0;
		app.btl_get_skill_point_bonus = 0;
		app.keep_get_sp = 0;
		app.skl_combo_num = 0;
		// Both combo draw counters are zeroed by one chained assignment.
		app.skl_combo_draw_num_sub = (app.skl_combo_draw_num = 0);
		app.double_atk_death_time = -1;
		app.atk_dam_late = 1;
		app.result_wait = 0;
		app.get_item_wait = 0;
		app.btl_all_trun = 0;
		app.use_zoku_max = 0;
		this.shared_data.btl_scr_ofs_x = 0;
		this.shared_data.btl_scr_ofs_spd = 0;
		this.shared_data.btl_scr_ofs_x_sub = 0;
		app.btl_scr_mode = 0;
		app.keep_bgm_wait = 0;
		app.get_bskill_num = -1;
		// tag_set_idx_max and dam_req_idx_max both start at 0, so the tag and damage request
		// tables cleared above begin empty.
		app.tag_set_idx_max = (app.dam_req_idx_max = 0);
		app.draw_req_alpha = 100;
		app.skl_combo_draw_num_max = 0;
		app.result_phase = 0;
		app.takara_op_ani_wait = 0;
		app.takara_op_end = false;
		app.btl_menu_flg = false;
		app.btl_esc_flg = false;
		app.btl_all_esc_flg = false;
		app.btl_end_flg = false;
		app.ncall_flg = false;
		this.shared_data.back_shake = 0;
		app.attack_hit_flg = false;
		app.draw_dam_num_chk = false;
		// battle_flg is set true here, while the other flags in this block start false.
		app.battle_flg = true;
		app.btl_auto_flg_keep = (app.btl_auto_flg = false);
		app.battle_end_flg = false;
		this.shared_data.now_effect_draw_flg = 0;
		app.chr_move_flg = false;
		app.flash_req_flg = false;
		app.btl_ranaway_flg = false;
		app.btl_auto_flg_chg_chk_flg = false;
		app.kaiwa_flg = false;
		app.auto_moji_non_kasoku_flg = false;
		// fuiuchi_flg and sensei_flg are cleared only on a fresh battle, so a retry keeps them.
		if (app.btl_retry_flg == 0)
		{
			app.fuiuchi_flg = (app.sensei_flg = false);
		}
		app.kakuri_chk_flg = false;
		app.act_chr_flg = false;
		app.btl_result_flg = false;
		app.res_bonus_end_flg = false;
		app.btl_skl_msg_flg = false;
		app.bcombo_ply_flg = false;
		app.hoshoku_flg = false;
		app.repeat_flg = false;
		app.repeat_end_flg = false;
		app.zenmetu_flg = false;
		app.skill_eisyou_flg = false;
		app.dam_ref_cnt = 0;
		app.auto_lock_flg = false;
		app.skill_dam_up_flg = false;
		app.atk_critical_flg = false;
		app.btl_exp_up_flg = (app.btl_exp_up_flg2 = false);
		app.btl_gold_up_flg = (app.btl_gold_up_flg2 = false);
		app.btl_sp_up_flg = (app.btl_sp_up_flg2 = false);
		app.btl_turn_cnt = 0;
		app.command_ini_wait_time = 0;
		app.btl_act_chr_idx = -1;
		app.ncall_idx = 0;
		app.btl_counter_use_idx = -1;
		app.btl_emy_sum_damage = 0;
		app.btl_skill_idx_bak = -1;
		app.btl_emy_efe_idx = -1;
		app.emy_draw_add_cnt = 0;
		app.ambient_light_chg_tim = 0;
		app.skl_effect_on = false;
		app.boss_cam_flg = false;
		app.bcombo_num_idx = 0;
		app.btl_shouhi_agp_num = 0;
		app.b_menu_act_time_now = (app.b_menu_act_time = 0);
		// This flag lives on GSYS, not on app.
		GSYS.emy_tex_png_flg = false;
		app.effect_set_flg = false;
		app.stan_button_draw_time = 0;
		app.btl_total_dam = 0L;
		app.btl_toppa_klv = 0;
		app.btl_toppa_klv_max_flg = false;
		app.btl_get_kp = 0;
		app.draw_stat_str_chg_tim = 0;
		app.emy_draw_stat_str_chg_tim = 0;
		app.btl_high_total_dam2 = (app.btl_total_dam2 = 0L);
		app.voice_req_dat = -1;
		app.voice_req_wait = 0;
		app.auto_chg_wait = 0;
		app.rupi_dam_goukei = 0L;
		app.moshasu_chr_idx = -1;
		app.com_set_selUse = -1;
		app.com_set_area_check = -1;
		app.chr_hanten_reset_flg = false;
		app.stan_moji_draw_flg = false;
		app.stan_button_draw_flg = false;
		app.non_tex_load_flg = false;
		app.battle_kyousei_end_flg = false;
		app.resist_flg = false;
		app.ijyou_fuyo_flg = false;
		app.non_escape_flg = false;
		app.stat_msg_set = false;
		app.eizoku_doku_flg = false;
		app.eizoku_doku_msg_flg = false;
		app.eizoku_virus_flg = false;
		app.eizoku_virus_msg_flg = false;
		app.eizoku_taida_flg = false;
		app.eizoku_taida_msg_flg = false;
		app.eizoku_hirou_flg = false;
		app.eizoku_hirou_msg_flg = false;
		app.kiri_msg_draw_flg = false;
		app.llboss_death_flg = false;
		app.btl_tw_flg_set = false;
		app.btl_shokai_chart_flg = false;
		app.exp_up_item_use = false;
		app.exp_up_item_use2 = false;
		app.sp_up_item_use = false;
		app.sp_up_item_use2 = false;
		app.gold_up_item_use = false;
		app.gold_up_item_use2 = false;
		// Starts at 6553500, a value used as given.
		app.taihou_hit_per = 6553500;

		// Sized from the array itself, so its length can change without touching this loop.
		for (int i = 0; i < app.pre_action_chk_tbl.Length; i++)
		{
			app.pre_action_chk_tbl[i] = 0;
		}
		// The cursor starts at 5, not 0.
		app.pre_action_csr = 5;
		app.taihou_csr_flg = 0;
		app.taihou_action_flg = 0;
		app.turn_through_chr = -1;
		app.active_copy_chr = -1;
		for (int i = 0; i < 5; i++)
		{
			app.taihou_zoku_lv_tbl[i] = 0;
		}
		app.taihou_bonus_gold = 0;
		app.taihou_bonus_exp = 0;
		app.taihou_bonus_nor_drop = 0;
		app.taihou_bonus_rare_drop = 0;
		app.tougijyou_next_flg = 0;
		app.ply_escape_flg = false;
		app.btl_pha_end_action_flg = 0;
		app.taihou_enable_flg = 0;
		// Four capture entries: -1 marks no enemy, and the three correction values start at 0.
		for (int i = 0; i < 4; i++)
		{
			app.btl_emy_hokaku_idx_tbl[i] = -1;
			app.btl_emy_hokaku_per_hosei[i] = 0;
			app.btl_emy_hokaku_per_hosei2[i] = 0;
			app.btl_emy_hokaku_gage_hosei[i] = 0;
		}
		app.btl_emy_hokaku_idx_tbl_idx = 0;
		app.have_hokaku_tbl_idx = -1;
		app.taihou_active_flg = 0;
		app.taihou_slot_csr = 0;
		app.taihou_slot_csr_start = 0;
		app.btl_mission_flg = 0;
		app.btl_metal_bonus = 0;
		app.btl_skill_use_item = 0;
		app.btl_lv_up_max_flg = 0;
		app.btl_dam_kabau_chr = -1;
		// Rebuilt here so the fusion list matches the party read into keep_chr_narabi above.
		this.fusion_skill_list_get(app);
		// These 300 request entries are reached through Glb.Wk.game_system rather than app, and
		// both columns start at -1.
		for (int i = 0; i < 300; i++)
		{
			Glb.Wk.game_system.cobj_req_cnt[i] = -1;
			Glb.Wk.game_system.cobj_req_layer[i] = -1;
		}
	}

	/// <summary>
	/// The fusion gauge is scr_hensu[279], 0 to 1000. The members who can join a fusion are the
	/// character ids in btl_fusion_list (-1 for none), btl_fusion_list_max of them.
	/// </summary>
	private void fusion_data_init(gameSystem.GameLib app)
	{
		// The gauge is emptied before the member list is reset.
		app.scr_hensu[279] = 0;
		this.fusion_skill_chr_reset(app);
	}

	/// <summary>
	/// Empties the fusion list. Every member entry becomes -1, every repeat flag false, and the
	/// count 0.
	/// </summary>
	private void fusion_skill_chr_reset(gameSystem.GameLib app)
	{
		for (int i = 0; i < app.btl_fusion_list.Length; i++)
		{
			app.btl_fusion_list[i] = -1;
		}
		for (int i = 0; i < app.btl_fusion_repeat_flg.Length; i++)
		{
			app.btl_fusion_repeat_flg[i] = false;
		}
		app.btl_fusion_list_max = 0;
	}

	/// <summary>
	/// Lists the party members, in the order of its six slots, as the fusion members.
	/// </summary>
	private void fusion_skill_list_get(gameSystem.GameLib app)
	{
		this.fusion_skill_chr_reset(app);
		// Negative party entries are skipped, and btl_fusion_list_max advances only on a hit, so
		// the list stays packed. For example, party ids 2, -1, 5 give list [2, 5, -1, ...] with
		// max 2.
		for (int i = 0; i < app.btl_fusion_list.Length; i++)
		{
			if (app.scr_hensu[269 + i] >= 0)
			{
				app.btl_fusion_list[app.btl_fusion_list_max++] = app.scr_hensu[269 + i];
			}
		}
	}

	/// <summary>
	/// Returns the member count that fusion_skill_list_get produced.
	/// </summary>
	private int fusion_skill_set_max(gameSystem.GameLib app)
	{
		return app.btl_fusion_list_max;
	}

	/// <summary>
	/// Returns 1 when a fusion can start: the gauge is full, at least two members are listed and
	/// none is running.
	/// </summary>
	private int fusion_use_chk(gameSystem.GameLib app)
	{
		// For example, gauge 1000 with members [2, 5] and btl_fusion_act_flg 0 returns 1. With
		// only one member listed it returns 0, even on a full gauge.
		if (app.scr_hensu[279] >= 1000 && this.fusion_skill_set_max(app) > 1 && app.btl_fusion_act_flg == 0)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Adds to the gauge and caps it at 1000. Only the upper end is clamped, so a negative add_val
	/// lowers the gauge with no floor.
	/// </summary>
	private void fusion_gage_add(gameSystem.GameLib app, int add_val)
	{
		int gage = app.scr_hensu[279] + add_val;
		// For example, 950 + 80 = 1030 is stored as 1000, while 950 + 30 stays 980.
		app.scr_hensu[279] = (short)((gage > 1000) ? 1000 : gage);
	}

	/// <summary>
	/// Fills one combatant slot. chr_flg 0 is a player, 1 an enemy, and 2 a fixed slot 11 that is
	/// not counted in btl_chr_max. Stats are floored, scaled by battle flags, clamped, stored
	/// together with keep copies, and then the image and screen position are derived from img and
	/// area.
	/// </summary>
	private void btl_chr_make(gameSystem.GameLib app, int chr_flg, int hpmax, int hp, int spmax, int sp, int str, int str2, int def, int vit, int mnd, int mdef, int agl, int img, int ptn, int stat, int size, int area, int lv, int flg)
	{
		// The slot is the next free index, so callers add combatants in the order the slots should
		// have.
		int slot_idx = app.btl_chr_max;
		int group_cnt = 0;
		int que_time = 0;
		int num4 = -1;
		if (chr_flg == 0)
		{
			app.btl_ply_max++;
		}
		else if (chr_flg == 1)
		{
			app.btl_emy_max++;
		}
		else if (chr_flg == 2)
		{
			slot_idx = 11;
		}
		// Stats at or below 0 become 1. def is raised only when exactly 0, so def -1 passes
		// through and the def != -1 checks below leave it unscaled.
		if (agl <= 0)
		{
			agl = 1;
		}
		if (str <= 0)
		{
			str = 1;
		}
		if (def == 0)
		{
			def = 1;
		}
		if (vit <= 0)
		{
			vit = 1;
		}
		if (mnd <= 0)
		{
			mnd = 1;
		}
		if (mdef <= 0)
		{
			mdef = 1;
		}
		if (chr_flg == 1)
		{
			if (app.scr_flg[140] == 2)
			{
				// The multiply is done in long so a large hp cannot overflow before the cap. For
				// example, 90,000,000 * 120 / 100 = 108,000,000, which is capped to 99,999,999.
				hp = (int)System.Math.Min((long)hp * 120 / 100, 99999999L);
				hpmax = (int)System.Math.Min((long)hpmax * 120 / 100, 99999999L);
				if (def != -1)
				{
					// Integer division truncates at each step. For example, def 100 becomes 110
					// and then 101.
					def = def * 110 / 100;
					def = def * 92 / 100;
					mdef = mdef * 110 / 100;
				}
				agl = agl * 104 / 100;
			}
			else
			{
				if (def != -1)
				{
					// Two truncating steps, so def 100 becomes 70 and then 65.
					def = def * 70 / 100;
					def = def * 93 / 100;
				}
				str = str * 90 / 100;
				agl = agl * 105 / 100;
			}
			// The agility bonus depends on hp after the scaling above. For example, agl 50 becomes
			// 60 when hp is below 100 and 59 otherwise.
			if (hp < 100)
			{
				agl = agl * 120 / 100;
			}
			else
			{
				agl = agl * 118 / 100;
			}
			// With fewer than four players, enemies are weakened. For example, str 100 becomes 55
			// and agl 100 becomes 88.
			if (this.player_num_get(app) < 4)
			{
				agl = agl * 88 / 100;
				str = str * 55 / 100;
				if (def != -1)
				{
					def = def * 90 / 100;
					mdef = mdef * 70 / 100;
				}
			}
			// When scr_flg[96] is set, hp and hpmax double (through long, capped like above) and
			// str rises by 20%.
			if (app.scr_flg[96] != 0)
			{
				hp = (int)System.Math.Min((long)hp * 200 / 100, 99999999L);
				hpmax = (int)System.Math.Min((long)hpmax * 200 / 100, 99999999L);
				str = str * 120 / 100;
			}
			// The starting queue delay is random: 0 or 1 for enemies, 0 to 2 for players and slot
			// 11. It is stored only outside the tutorial (btl_tut_flg 0).
			que_time = this.srnd(app) % 2;
		}
		else
		{
			que_time = this.srnd(app) % 3;
		}
		switch (num4)
		{
		case -1:
			break;
		case 1:
			if (app.scr_flg[140] != 2)
			{
				def = def * 80 / 100;
				str = str * 70 / 100;
				agl = agl * 95 / 100;
			}
			else
			{
				def = def * 90 / 100;
				str = str * 70 / 100;
				agl = agl * 77 / 100;
			}
			break;
		case 2:
			if (app.scr_flg[140] != 2)
			{
				hpmax = (hp = hp * 70 / 100);
				str = str * 80 / 100;
				agl = agl * 90 / 100;
				def = def * 80 / 100;
			}
			else
			{
				hpmax = (hp = hp * 70 / 100);
				str = str * 70 / 100;
				agl = agl * 80 / 100;
				def = def * 90 / 100;
			}
			break;
		default:
			if (chr_flg == 1)
			{
				if (app.scr_flg[140] == 2)
				{
                    group_cnt = 0;
					for (int i = 0; i < 4; i++)
					{
						if (app.now_monster_group_tbl[i] >= 0)
						{
							group_cnt++;
						}
					}
					if (!app.btl_esc_flg && group_cnt == 1)
					{
						str = str * 135 / 100;
						mnd = mnd * 126 / 100;
						def = def * 133 / 100;
						mdef = mdef * 130 / 100;
						agl = agl * 131 / 100;
						agl = agl * 110 / 100;
					}
					else
					{
						str = str * 130 / 100;
						mnd = mnd * 126 / 100;
						def = def * 131 / 100;
						mdef = mdef * 130 / 100;
						agl = agl * 130 / 100;
						agl = agl * 110 / 100;
					}
				}
				else
				{
					str = str * 103 / 100;
					agl = agl * 110 / 100;
				}
			}
			else if (app.scr_flg[140] == 2)
			{
				agl = agl * 129 / 100;
				def = def * 103 / 100;
				mdef = mdef * 106 / 100;
			}
			else
			{
				agl = agl * 116 / 100;
			}
			break;
		}
		// Caps keep the stats at 32000 before the (short) casts below. hp and hpmax are capped at
		// 99,999,999 instead.
		if (agl >= 32000)
		{
			agl = 32000;
		}
		if (str >= 32000)
		{
			str = 32000;
		}
		if (def >= 32000)
		{
			def = 32000;
		}
		if (vit >= 32000)
		{
			vit = 32000;
		}
		if (mnd >= 32000)
		{
			mnd = 32000;
		}
		if (mdef >= 32000)
		{
			mdef = 32000;
		}
		if (hpmax >= 99999999)
		{
			hpmax = 99999999;
		}
		if (hp >= 99999999)
		{
			hp = 99999999;
		}
		if (spmax >= 32000)
		{
			spmax = 32000;
		}
		if (sp >= 32000)
		{
			sp = 32000;
		}
		if (app.btl_tut_flg == 0)
		{
			app.btl_act_que_time_cnt[slot_idx] = que_time;
		}
		app.btl_chr_ptn[slot_idx] = ptn;
		app.btl_chr_hp_max[slot_idx] = hpmax;
		app.btl_chr_hp[slot_idx] = hp;
		app.btl_chr_hp_write[slot_idx] = hp;
		app.btl_chr_sp_max[slot_idx] = spmax;
		app.btl_chr_sp[slot_idx] = sp;
		app.btl_chr_sp_write[slot_idx] = sp;
		app.btl_chr_str[slot_idx] = (short)str;
		app.btl_chr_str2[slot_idx] = (short)str2;
		app.btl_chr_def[slot_idx] = (short)def;
		app.btl_chr_vit[slot_idx] = (short)vit;
		app.btl_chr_mnd[slot_idx] = (short)mnd;
		app.btl_chr_mdef[slot_idx] = (short)mdef;
		app.btl_chr_agl[slot_idx] = (short)agl;
		// The keep copies hold the final scaled and clamped stats as stored in this slot.
		app.btl_chr_str_keep[slot_idx] = app.btl_chr_str[slot_idx];
		app.btl_chr_def_keep[slot_idx] = app.btl_chr_def[slot_idx];
		app.btl_chr_mnd_keep[slot_idx] = app.btl_chr_mnd[slot_idx];
		app.btl_chr_mdef_keep[slot_idx] = app.btl_chr_mdef[slot_idx];
		app.btl_chr_agl_keep[slot_idx] = app.btl_chr_agl[slot_idx];
		app.btl_chr_size[slot_idx] = (short)size;
		app.btl_chr_area[slot_idx] = (short)area;
		app.btl_chr_lv[slot_idx] = (sbyte)lv;
		// Called after the stats are stored and before the status and its counters are written.
		this.btl_chr_clear(app, slot_idx);
		app.btl_chr_stat[slot_idx] = stat;
		if (chr_flg == 0)
		{
			// For players, set status bits load their remaining counters from scr_hensu. The index
			// comes from the party member stored at scr_hensu[269 + slot_idx], so player slots 0 to 3
			// must line up with that order.
			if ((app.btl_chr_stat[slot_idx] & 512) != 0)
			{
				this.stat_counter_set(app, slot_idx, 1, 5, 8);
				app.btl_chr_stat_counter[slot_idx][1] = (sbyte)app.scr_hensu[832 + app.scr_hensu[269 + slot_idx]];
			}
			if ((app.btl_chr_stat[slot_idx] & 1024) != 0)
			{
				this.stat_counter_set(app, slot_idx, 2, 5, 8);
				app.btl_chr_stat_counter[slot_idx][2] = (sbyte)app.scr_hensu[824 + app.scr_hensu[269 + slot_idx]];
			}
			if ((app.btl_chr_stat[slot_idx] & 32768) != 0)
			{
				this.stat_counter_set(app, slot_idx, 38, 5, 8);
				app.btl_chr_stat_counter[slot_idx][38] = (sbyte)app.scr_hensu[1021 + app.scr_hensu[269 + slot_idx]];
			}
			if ((app.btl_chr_stat[slot_idx] & 16384) != 0)
			{
				app.btl_chr_flg2[slot_idx] |= 4;
				this.stat_counter_set(app, slot_idx, 31, 5, 5);
				app.btl_chr_stat_counter[slot_idx][31] = (sbyte)app.scr_hensu[1029 + app.scr_hensu[269 + slot_idx]];
			}
		}
		// img packs the image number in its low byte and the colour in the next byte. For example,
		// img 515 (0x0203) gives img_no 3 and col_no 2. A negative img gives img_no -1.
		app.btl_chr_img_no[slot_idx] = (short)((img >= 0) ? (img & 255) : -1);
		app.btl_chr_col_no[slot_idx] = (short)(img >> 8 & 255);
		// A negative img is stored as the image index as is, and no model is set.
		if (img < 0)
		{
			app.btl_chr_img_idx[slot_idx] = (short)img;
		}
		else if (app.btl_short_cut_num < 16)
		{
			// The image and model are set only while btl_short_cut_num is below 16. Otherwise
			// btl_chr_img_idx and the pattern are left as they were.
			app.btl_chr_img_idx[slot_idx] = this.btl_chr_img_set(app, img, 0, slot_idx);
			// The pattern is offset from the image index. For example, index 23 gives 1432, and
			// index 25 gives 1434.
			app.btl_chr_ptn[slot_idx] = 1432 + (int)(app.btl_chr_img_idx[slot_idx] - 23);
			this.btl_emy_model_set(app, slot_idx, area, flg);
		}
		int pos_idx = area;
		if (chr_flg == 1)
		{
			// Enemies take width and height from btl_mon_size_tbl and their table block from
			// btl_mon_model_size, both indexed by img_no.
			app.btl_chr_width[slot_idx] = this.btl_mon_size_tbl[(int)app.btl_chr_img_no[slot_idx]][0];
			app.btl_chr_height[slot_idx] = this.btl_mon_size_tbl[(int)app.btl_chr_img_no[slot_idx]][1];
			app.btl_chr_pos_ofsz[slot_idx] = 0f;
			if (this.btl_mon_model_size[(int)app.btl_chr_img_no[slot_idx]] == 1 || this.btl_mon_model_size[(int)app.btl_chr_img_no[slot_idx]] == 3)
			{
				// Moves the enemy area into a larger-model block. For example, area 5 becomes 14,
				// and area 13 becomes 22, for size class 1 or 3.
				pos_idx = pos_idx - 5 + 14;
			}
			else if (this.btl_mon_model_size[(int)app.btl_chr_img_no[slot_idx]] == 4 || this.btl_mon_model_size[(int)app.btl_chr_img_no[slot_idx]] == 6 || this.btl_mon_model_size[(int)app.btl_chr_img_no[slot_idx]] == 2)
			{
				// Size classes 4, 6 and 2 share the block from 23, so area 5 becomes 23.
				pos_idx = pos_idx - 5 + 23;
			}
			else if (this.btl_mon_model_size[(int)app.btl_chr_img_no[slot_idx]] == 8)
			{
				// Size class 8 uses the last block. Area 13 becomes 49, the table's final row.
				pos_idx = pos_idx - 5 + 41;
			}
		}
		else
		{
			// Players and slot 11 use a fixed 70 by 220 box and the unshifted area.
			app.btl_chr_width[slot_idx] = 70;
			app.btl_chr_height[slot_idx] = 220;
			app.btl_chr_pos_ofsz[slot_idx] = 0f;
			if (chr_flg == 0)
			{
				// Read from scr_hensu[800 + party member id], so this also relies on player slots
				// lining up with scr_hensu[269..].
				app.btl_chr_bp_write[slot_idx] = app.scr_hensu[800 + app.scr_hensu[269 + slot_idx]];
			}
		}
		if (chr_flg == 0)
		{
			app.btl_chr_down_x[slot_idx] = this.btl_chr_cen_pos_tbl[pos_idx][0];
			// The feet sit half the height below the centre. For area 0, centre (240, 480) with
			// height 220 gives down_y 480 + 110 = 590.
			app.btl_chr_down_y[slot_idx] = (short)((int)this.btl_chr_cen_pos_tbl[pos_idx][1] + (app.btl_chr_height[slot_idx] >> 1));
			app.btl_chr_cen_x[slot_idx] = this.btl_chr_cen_pos_tbl[pos_idx][0];
			app.btl_chr_cen_y[slot_idx] = this.btl_chr_cen_pos_tbl[pos_idx][1];
		}
		else if (chr_flg == 1)
		{
			app.btl_chr_down_x[slot_idx] = this.btl_chr_cen_pos_tbl[pos_idx][0];
			// Enemy half-heights are scaled by emy_draw_rate_get as a percentage. For example,
			// area 5 with height 200 at rate 100 gives down_y 220 and top_y 20. Slot 11 gets no
			// position here.
			app.btl_chr_down_y[slot_idx] = (short)((int)this.btl_chr_cen_pos_tbl[pos_idx][1] + (app.btl_chr_height[slot_idx] >> 1) * this.emy_draw_rate_get(app, slot_idx) / 100);
			app.btl_chr_top_y[slot_idx] = (short)((int)this.btl_chr_cen_pos_tbl[pos_idx][1] - (app.btl_chr_height[slot_idx] >> 1) * this.emy_draw_rate_get(app, slot_idx) / 100);
			app.btl_chr_cen_x[slot_idx] = this.btl_chr_cen_pos_tbl[pos_idx][0];
			app.btl_chr_cen_y[slot_idx] = this.btl_chr_cen_pos_tbl[pos_idx][1];
		}
		// Slot 11 leaves btl_chr_max unchanged, so the next call still fills the next counted
		// slot.
		if (chr_flg != 2)
		{
			app.btl_chr_max++;
		}
	}

	/// <summary>
	/// Returns 1 if img_no and col_no match an entry in boss_tex_chg_monster, otherwise 0. Entries
	/// are packed like img in btl_chr_make. With the table empty it returns 0.
	/// </summary>
	private int btl_boss_tex_chg_emy_chk(gameSystem.GameLib app, int img_no, int col_no)
	{
		int ret = 0;
		int tbl_len = this.boss_tex_chg_monster.Length;
		for (int i = 0; i < tbl_len; i++)
		{
			// A negative entry unpacks to image -1, which a non-negative img_no cannot match.
			int tbl_img = (this.boss_tex_chg_monster[i] >= 0) ? (this.boss_tex_chg_monster[i] & 255) : -1;
			int tbl_col = this.boss_tex_chg_monster[i] >> 8 & 255;
			if (tbl_img == img_no && tbl_col == col_no)
			{
				ret = 1;
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Returns the value paired with the first entry matching img_no and col_no, or 0 when none
	/// matches.
	/// </summary>
	private int btl_kachin_tex_chg_emy_chk(gameSystem.GameLib app, int img_no, int col_no)
	{
		int ret = 0;
		// Entries are read two at a time, so an odd final entry is left out of the search.
		int pair_cnt = this.kachin_tex_chg_monster.Length / 2;
		for (int i = 0; i < pair_cnt; i++)
		{
			int tbl_img = (this.kachin_tex_chg_monster[i * 2] >= 0) ? (this.kachin_tex_chg_monster[i * 2] & 255) : -1;
			int tbl_col = this.kachin_tex_chg_monster[i * 2] >> 8 & 255;
			if (tbl_img == img_no && tbl_col == col_no)
			{
				// The second entry of the matching pair is returned as the result.
				ret = (int)this.kachin_tex_chg_monster[i * 2 + 1];
				break;
			}
		}
		return ret;
	}
}
