/*
 * Draws the field main menu and picks the current quest, and runs conveyor-floor and ice-floor
 * sliding for up to two tracked characters. It also works out skill SP cost, weapon type lookups
 * and a clock readout. Floor movement shares per-slot state on app: mov_yuka_chk_chr holds the
 * character index of each slot (200 marks an empty slot), and mov_yuka_x/y hold that slot's step
 * per move. mov_yuka_chk_init must seed the slots before anything else; mov_yuka_ctrl_chr_set and
 * mov_yuka_ctrl_chr_clr then add and remove characters. jidou_yuka_mov_chk and ice_yuka_mov_chk
 * walk the slots and call their _sub methods once a character has reached its gchr_object target;
 * those methods set the step, push the target one cell further and set or clear gchr_flg bits.
 */
global using GSYS = gameSystem;
using UnityEngine;
using UnityEngine.UI;

using GAME = gameSystem.GameLib;

public partial class gameSystem
{
	/// <summary>
	/// Nonzero while the share button, not the icon grid, holds focus: menu_main_draw then stops
	/// pulsing the selected icon and highlights the share button instead.
	/// </summary>
	int twitter_button_flg;

	// no,len,data
	short[][] MyukaTbl = {
		new short[]{
			-1,-1,
			124, 120,
			125, 121,
			126, 122,
			127, 123,
		},
		new short[]{ 217,  34,  35,  36,  37 },
		new short[]{ 219,  38,  39,  40,  41 },
		new short[]{ 221,  42,  43,  44,  45 },
		new short[]{ 224,  46,  47,  48,  49 },
		new short[]{ 226,  50,  51,  52,  53 },
		new short[]{ 228,  54,  55,  56,  57 },
		new short[]{ 229,  58,  59,  60,  61 },
		new short[]{ 252, 104, 105, 106, 107 },
		new short[]{ 254, 108, 109, 110, 111 },
		new short[]{ 255, 112, 113, 114, 115 },
		new short[]{ 256, 116, 117, 118, 119 },
		new short[]{ 441, 152, 153, 154, 155 },
		new short[]{ 443, 156, 157, 158, 159 },
		new short[]{ 445, 160, 161, 162, 163 },
		new short[]{ 447, 164, 165, 166, 167 },
		new short[]{ 449, 168, 169, 170, 171 },
		new short[]{ 459, 176, 177, 178, 179 },
		new short[]{ 462, 180, 181, 182, 183 },
		new short[]{ 607, 188, 185, 186, 187 },		// 全滅後の再開始地点・宿屋
		new short[]{ 609, 189, 196, 197, 198 },		// 全滅後の再開始地点・フィールド
		new short[]{ 611, 190, 199, 200, 201 },		// 全滅後の再開始地点・ダンジョン
		new short[]{ 615, 191, 192, 193, 194 },
		new short[]{ 643, 203, 204, 195, 205 },
		new short[]{ 645, 206, 207, 208, 209 },
		new short[]{ 647, 210, 211, 212, 213 },
	};
	/// <summary>
	/// Ice floor table with a single row: [0] is the ice pattern number (-1 disables) and [1] is
	/// passed as the last argument of map_ptn_no_get.
	/// </summary>
	short[][] KyukaTbl = {
		new short[]{ -1, 65 },
	};
	/// <summary>
	/// One row per character with up to three weapon types, where -1 is an empty entry;
	/// get_wep_type reads column 0 and get_wep_type_tbl_idx searches all three.
	/// </summary>
	sbyte[][] chr_soubi_wep_tbl = {
		new sbyte[]{ 0, -1, -1 },		// ルキウス
		new sbyte[]{ 2, -1, -1 },		// シャオ
		new sbyte[]{ 4, -1, -1 },		// ゼンキ
		new sbyte[]{ 5, -1, -1 },		// アロエ
		new sbyte[]{ 3, -1, -1 },		// Ｋ
		new sbyte[]{ 1, -1, -1 },		// ティナ
		new sbyte[]{ -1, -1, -1 },
		new sbyte[]{ -1, -1, -1 },
		new sbyte[]{ 0, -1, -1 },		// ケン
		new sbyte[]{ 6, -1, -1 },		// ロゼ
		new sbyte[]{ 6, -1, -1 },		// エリザベス
		new sbyte[]{ 7, -1, -1 },		// レオン
		new sbyte[]{ 7, -1, -1 },		// シャーロット
		new sbyte[]{ 1, -1, -1 },		// シャンティ
		new sbyte[]{ 5, -1, -1 },		// ジル
		new sbyte[]{ 8, -1, -1 },		// ロキ
		new sbyte[]{ 9, -1, -1 },		// クルミ
	};

	/// <summary>
	/// get_now_quest scans the row chosen by its mode and returns the first quest whose flag at 400
	/// + number equals 1, so a quest listed earlier wins over a later one.
	/// </summary>
	short[][] quest_narabi_tbl = {
		// 0:ルキウス編、1:仲間編
		new short[]{
			400, 401, 402, 404, 405, 406, 407, 408, 409, 410,
			411, 412, 413, 414, 415, 416, 439, 440, 441, 450,
			451, 452, 470, 490, 482, 414, 415, 416, 418, 419,
			420, 421, 422, 423, 424, 425, 426, 427, 428, 429,
			430, 431, 432, 433, 434, 435, 436, 437, 438, 442,
			443, 444, 445, 446, 447, 448, 449,
			JIZOKU_QUEST1,
			JIZOKU_QUEST2,
			JIZOKU_QUEST3,
			JIZOKU_QUEST4,
		}
		, new short[]{
			463, 464, 465, 466, 467, 468, 469,   217, 218, 219,
			220, 221, 222, 223, 224, 225, 226, 227, 228, 229,
			230, 231, 232, 233, 234, 235, 236, 237, 238, 239,
			240, 241, 242, 243, 244, 245, 246, 247, 248, 249,
			250, 251, 252, 253, 254, 255, 256, 257, 258, 259,
			260, 261, 262, 263, 264, 265,
		}
	};

	/// <summary>
	/// Row j belongs to bit j of app.menu_spe_job_flg; menu_main_draw tests eight bits, one for
	/// each of the eight rows.
	/// </summary>
	int[,] spe_item_list = {	// セリフ, アイテム, 対象キャラ, バトルスキル, エフェクト
		{ 78, 8005, 0, 2, 119, },
		{ 79, 8005, 1, 3, 120, },
		{ 80, 8005, 4, 4, 121, },
		{ 81, 8005, 3, 5, 122, },
		{ 82, 8006, 8, 6, 123, },
		{ 83, 8006, 11, 7, 124, },
		{ 84, 8006, 13, 8, 125, },
		{ 85, 8007, 9, 9, 126, },
	};

	/// <summary>
	/// Maps icon slot 0-11 to a menu id for draw_menu_icon_button; the order must match
	/// icon_pos_tbl in menu_main_draw and lock_tbl in main_menu_lock_chk.
	/// </summary>
	short[] fld_menu_idx_tbl = {		// FLDMEN_START それぞれのインデックス
		FLDMEN_CHR_SEL,
		FLDMEN_STATUS,
		FLDMEN_SECULE,
		FLDMEN_ITEM,
		FLDMEN_STORE,
		FLDMEN_SKILL,
		FLDMEN_DEVICE,
		FLDMEN_SYSTEM,
		FLDMEN_HIRE,		// 申請
		FLDMEN_TERA,		// テラ
		FLDMEN_AIDMIN,		// 管理メニュー
		FLDMEN_PHOTO,	// シャオちゃんのカメラ
	};

	/// <summary>
	/// Draws the menu background first. Unless flg has a bit of 0x82010 set, it then draws either
	/// the twelve-icon grid (show_chr_sel == 0) or the character-select prompt. Next comes the
	/// party status and time/gold panel when mode is 0, then the overlays for the battle
	/// confirmation and the special-skill popup, and last it flushes the queued 2D draws.
	/// </summary>
	void menu_main_draw(GAME app, int mode, int flg)
	{
		// Maps the selected icon (selMnu) to a row of menu_sel_str_tbl for the character-select
		// prompt.
		int[] menu_id_tbl = { -1, 0, 1, -1, -1, 33, 3, -1, -1, -1, 25, -1 };
		// Percent of the way toward the gather point (448, py+70), indexed by -menu_act_time, so
		// only -6..-1 are valid; for icon 0 at x 110 and menu_act_time -2, px = 110 + 338*25/100 =
		// 194.
		int[] mov_tbl = { 0, 5, 25, 40, 60, 100, 100 };
		// x,y pairs for the twelve icons, two rows of six, relative to the window origin.
		int[] icon_pos_tbl = {
			110, 44, 238, 24, 368, 24, 496, 24, 624, 24, 752, 44,
			110, 194, 238, 214, 368, 214, 496, 214, 624, 214, 752, 194,
		};
		int d, x, y, cnt, c, px, py2, par, zoom;
		int py = 80;	// 80始まり
		int tt = 0, tl = 0, v = 1;
		int sy = 0;

		int i, j, k;

		d = 0;
		cnt = 0;

		draw_menu_back(app);

		x = 0;
		y = 0;

		// Any of these bits skips the whole menu window; 0x10 is also tested below to choose the
		// status layout.
		if ((flg & 0x82010) == 0)
		{
			if (app.show_chr_sel == 0)
			{
				cnt = 0;

				window_draw(app, x + 32, y + py, 896, 402, 1, 0, 100);

				menu_title_draw(app, x + 18, (y + py) - 80, null, 497);

				// Runs from 11 down to 0, so icon 0 is drawn last and ends up on top.
				for (i = 11; i >= 0; i--)
				{
					px = x + icon_pos_tbl[i * 2];
					py2 = py + y + icon_pos_tbl[i * 2 + 1];
					zoom = 100;
					if (app.menu_act_time < 0)
					{
						if (i % 4 < 2)
						{
							px += (x + 448 - px) * mov_tbl[app.menu_act_time * -1] / 100;
							py2 += (py + y + 70 - py2) * mov_tbl[app.menu_act_time * -1] / 100;
						}
						else
						{
							px += (x + 448 - px) * mov_tbl[app.menu_act_time * -1] / 100;
							py2 += (py + y + 70 - py2) * mov_tbl[app.menu_act_time * -1] / 100;
						}
					}

					// par is the draw percent; the selected icon pulses only when no animation is
					// running, sys_save[31] is set, and no share focus or share request is active.
					par = 100;
					if (i == app.selMnu)
					{
						if (app.menu_act_time == 0 && app.sys_save[31] != 0 && twitter_button_flg == 0 && twitter_req_stat == 0)
						{
							par = icade_col_par_get();
							__setColor(app, 16773376);
						}
					}
					else
					{
						__setColor(app, 16777215);
					}

					// && binds before ||, so icon 11 dims when crack_flg is set, and any icon dims
					// when main_menu_lock_chk returns 0; a dimmed selected icon pulses at half
					// strength.
					if (shared_data.crack_flg != 0 && i == 11 || main_menu_lock_chk(app, i) == 0)
					{
						par = 50;
						if (i == app.selMnu && app.sys_save[31] != 0 && twitter_button_flg == 0 && twitter_req_stat == 0)
							par = par * icade_col_par_get() / 100;
					}

					// Key code for the touch region of this icon; 0 skips registering it during
					// dialogs, animation, a share request or either overlay.
					c = app.show_chr_sel != 0 ? 20 + i : 14 + i;
					if (app.dialogFlg != 0 || app.menu_act_time != 0)
						c = 0;
					if (twitter_req_stat != 0)
						c = 0;
					if (app.menu_btl_flg != 0 || app.menu_spe_job_flg != 0)		// btl
						c = 0;

					// The touch region is 140x100 and starts 21 pixels left of px, because tt and
					// tl are 0 here.
					draw_menu_icon_button(app, fld_menu_idx_tbl[i], px, py2, 100, 0, zoom, par, screen_ofx, screen_ofy, 0, 0);
					if (c != 0)
						sys_key_req(c, px + tt + 49 - 70, py2 + tl, 140, 100, 1, 2);

					// Bobbing marker over icon 2 (farm harvest ready) and icon 8; the phase
					// changes every 6 ticks over eight steps, so sysTim 18 gives 18/6%8 = 3 and an
					// offset of -1.
					if (i == 2 && farm_syuukaku_chk(app) != 0)
					{
						int[] fuwa_tbl = { 0, -1, -2, -1, 0, 1, 2, 1 };
						draw_ptn_sub2(app, 518, px - get_ptn_width(app, 518) / 2, py2 - get_ptn_height(app, 518) / 2 + fuwa_tbl[app.sysTim / 6 % 8], 100, 100, 0, zoom, par, 0, 0, 0, 0, 0, 0);
					}
					if (i == 8 && rireki_trophy_chk(app) != 0)
					{
						int[] fuwa_tbl = { 0, -1, -2, -1, 0, 1, 2, 1 };
						draw_ptn_sub2(app, 518, px - get_ptn_width(app, 518) / 2, py2 - get_ptn_height(app, 518) / 2 + fuwa_tbl[app.sysTim / 6 % 8], 100, 100, 0, zoom, par, 0, 0, 0, 0, 0, 0);
					}
				}

				// cnt stays 0 in this method, so d is 0 and the share button always sits at
				// y+py+342.
				if (app.sys_save[72] != 0)
				{
					c = 16;
					k = 0;
					__setColor(app, 2892051);
					setShadowColor(app, 0);
					if (twitter_button_flg != 0 && app.sys_save[31] != 0 && twitter_req_stat == 0)
					{
						__setColor(app, 16776960);
						// The extra bit in c is passed on to draw_win_cur_area only while the
						// share button has focus.
						c |= 16384;
						k = 0;
					}

					d = cnt * 4;
					if (d > 180) d = 180;

					int by = y + py + 342 + d;
					int bh = 46;
					draw_win_cur_area(app, x + 32 + 260, by, 376, bh, tt, tl, c, k, 100, app.menu_act_time != 0 ? 0 : 34);
					setFont(0, 20);
					drawString_sub(app, "シェアする", x + 32 + 260 + 188, by + (bh - font_size) / 2, 9);
					setFont(0, 24);
				}
			}
			else
			{
				// Character-select mode: a full-screen window with the prompt for the selected
				// icon; key 14 is disabled (-1) while a dialog is open.
				window_draw(app, 0, 0, 960, 640, 32, 11, 100);

				sel_window_draw_sub(app, 8, 205, menu_sel_str_tbl[menu_id_tbl[app.selMnu]], menu_sel_ans_str_tbl[menu_id_tbl[app.selMnu]],
						null,
						app.player_max, app.show_chr, app.dialogFlg != 0 ? -1 : 14, 0, 0, 0, 0);
			}
		}

		int u;
		int draw_chr1 = -1;
		u = -1;
		// draw_chr1 is the character highlighted in the status panel; for icon 1 the character is
		// passed as u instead, and draw_chr1 stays only when selSys is 2 and sys_save[31] is
		// nonzero.
		if (app.show_chr_sel != 0)
		{
			draw_chr1 = app.show_chr;
			if (app.selMnu == 1)
			{
				u = draw_chr1;
				if (app.selSys != 2 || app.sys_save[31] == 0)
					draw_chr1 = -1;
			}

		}

		// When the uGUI menu is active, its CockDrawFlag decides whether the status panels are
		// drawn.
		if (mode == 0 && app.sub_cock_draw_cancel_flg == 0)
		{
			bool ncflg = true;
			if (uGUI.uGUIMenu.ActiveFlag)
			{
				fillRectRGB(0, 0, 1, 1, 0, 0, 1);
				ncflg = uGUI.uGUIMenu.CockDrawFlag;
			}

			if (ncflg)
			{
				// && binds before ||: time and gold show in grid mode without flag 0x10, or
				// whenever icon 8 is selected.
				if ((flg & 0x10) == 0 && app.show_chr_sel == 0 || app.selMnu == 8)
				{
					time_gold_draw(app, x, y + 486);
				}

				if ((flg & 0x10) == 0)
				{
					d = cnt * 4;
					if (d > 106) d = 106;
					party_stat_draw(app, draw_chr1, u, 0, 0, d, v);
				}
				else
				{
					// While choosing a target for an item (mnuFlg bits 0x2080) the panel
					// highlights selUse, or 99 for item_use_mode 2 and 6.
					if ((app.mnuFlg & 0x2080) != 0 && app.dialogFlg == 0)
					{
						if (app.item_use_mode == 6 || app.item_use_mode == 2)
							draw_chr1 = 99;
						else
							draw_chr1 = app.selUse;
					}

					if ((app.mnuFlg & 0x10002080) == 0)
					{
						// Status is drawn only for icons below 12 other than 5, or for menus 17
						// and 18.
						if (app.selMnu < 12 && app.selMnu != 5 || app.selMnu == 18 || app.selMnu == 17)
						{
							party_stat_draw(app, draw_chr1, u, 0, sy, 0, v);
						}
					}

				}
			}



		}

		if (app.menu_btl_flg != 0)
		{
			// Dims the screen behind the battle confirmation question.
			fillRectRGB(0, 0, 960, 640, unchecked((int)0xb2000000), 0, 1);
			sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_ANA_ALL2], menu_sel_ans_str_tbl[KEY_DIR_ANA_ALL2], 2, app.selAsk, 14, 0, 0);
		}

		if (app.menu_spe_job_flg != 0)
		{
			int[] spj_list = new int[8];

			fillRectRGB(0, 0, 960, 640, unchecked((int)0xb2000000), 0, 1);

			// The window grows 20% per count for the first five counts: at count 2 it is 256 wide
			// at x = 480 - 128 = 352, and from count 5 on it is full size at 160,256.
			if (app.menu_spe_job_cnt < 5)
			{
				window_draw(app, 480 - 320 * app.menu_spe_job_cnt * 20 / 100, 426 - 170 * app.menu_spe_job_cnt * 20 / 100, 640 * app.menu_spe_job_cnt * 20 / 100, 340 * app.menu_spe_job_cnt * 20 / 100, 8, 0, 100);
			}
			else
			{
				window_draw(app, 160, 256, 640, 340, 8, 0, 100);

				k = 0;
				// Collects the indices of the set bits in ascending order; k ends as the number of
				// skills learned.
				for (j = 0; j < 8; j++)
				{
					if ((app.menu_spe_job_flg & (1 << j)) != 0)
					{
						spj_list[k] = j;
						k++;
					}
				}

				__setColor(app, 16777215);
				setShadowColor(app, 0);
				drawString_sub(app, "リボーン原石入手により", 480, 296, 9);
				for (j = 0; j < k; j++)
				{
					// Lines are stacked with KEY_DIR_16 spacing, and the block starts higher by
					// k*KEY_DIR_1 the more lines there are.
					_code_drawString2(app, string.Format("{0}は%C2%{1}%C0%を習得しました！",
						get_chr_name(app, spe_item_list[spj_list[j], 2]), skill_name_tbl[spe_item_list[spj_list[j], 3]]), 480, 446 - k * KEY_DIR_1 + j * KEY_DIR_16, 0, 1, 7);
				}
				// Cycles five frames of the pattern, one frame every 4 ticks.
				draw_ptn(app, 34 + 43, 600, 260 + 306 + app.sysTim / 4 % 5);


				// Key 14 covers the whole screen so that any touch closes the popup.
				sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			}
		}

		draw_2d_req_draw_sub(app, 3);
	}

	/// <summary>
	/// Returns the index in have_item_list (not a quest number) of the first entry whose scr_flg
	/// status is 1, else 3, else 2, or -1 if none; entries of 9000 or more match at once in the
	/// first pass, and the short-circuit keeps them from indexing scr_flg.
	/// </summary>
	short get_top_quest_no(GAME app)
	{
		int i;
		short ret = -1;
		{
			for (i = 0; i < app.have_item_list_max; i++)
			{
				if (app.have_item_list[i] >= 9000 || app.scr_flg[400 + app.have_item_list[i]] == 1)
				{
					ret = (short)i;
					break;
				}
			}

			if (ret == -1)
			{
				for (i = 0; i < app.have_item_list_max; i++)
				{
					if (app.have_item_list[i] >= 9000 || app.scr_flg[400 + app.have_item_list[i]] == 3)
					{
						ret = (short)i;
						break;
					}
				}
				if (ret == -1)
				{
					for (i = 0; i < app.have_item_list_max; i++)
					{
						if (app.have_item_list[i] >= 9000 || app.scr_flg[400 + app.have_item_list[i]] == 2)
						{
							ret = (short)i;
							break;
						}
					}
				}

			}
		}

		return ret;
	}
	/// <summary>
	/// Returns the quest number found in flg (not app.scr_flg) or -1; only mode 0 and 1 name rows,
	/// and mode picks both the row and its length.
	/// </summary>
	short get_now_quest(GAME app, sbyte[] flg, int mode)
	{
		int i;
		int cnt_min = 0, cnt_max = quest_narabi_tbl[0].Length;

		short ret = -1;
		{
			if (mode != 0)
			{
				cnt_min = 0;
				cnt_max = quest_narabi_tbl[1].Length;
			}
			for (i = cnt_min; i < cnt_max; i++)
			{
				if (flg[400 + quest_narabi_tbl[mode][i]] == 1)
				{
					ret = quest_narabi_tbl[mode][i];
					break;
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Returns 0 when icon menu_idx (0-11) is locked and 1 otherwise. lock_tbl holds pairs of a
	/// scr_hensu index and a minimum value; only icon 2 has one, and it stays locked while
	/// scr_hensu[20] is below 75. Icons 9 and 11 are locked while scr_hensu[261] is nonzero.
	/// </summary>
	int main_menu_lock_chk(GAME app, int menu_idx)
	{
		// no, val
		int[] lock_tbl = {
			-1, -1,
			-1, -1,
			20, 75,
			-1, -1,
			-1, -1,
			-1, -1,
			-1, -1,
			-1, -1,
			-1, -1,
			-1, -1,
			-1, -1,
			-1, -1,
		};


		if (lock_tbl[menu_idx * 2 + 0] != -1)
		{
			if (app.scr_hensu[lock_tbl[menu_idx * 2 + 0]] < lock_tbl[menu_idx * 2 + 1])
				return 0;
		}

		if (menu_idx == 99)	// テラ
		{
			if (app.scr_hensu[299] == 999)	// 通信不可
				return 0;
		}

		if ((menu_idx == 11 && app.scr_hensu[261] != 0) ||
			(menu_idx == 9 && app.scr_hensu[261] != 0))
		{
			return 0;
		}

		return 1;
	}

	/// <summary>
	/// Empties both slots and clears their steps, then reserves slot 0 for the player character.
	/// </summary>
	void mov_yuka_chk_init(GAME app)
	{
		for (int i = 0; i < 2; i++)
		{
			app.mov_yuka_x[i] = 0;
			app.mov_yuka_y[i] = 0;
			app.mov_yuka_chk_chr[i] = 200;
		}
		app.mov_yuka_chk_chr[0] = (short)app.plyIdx;
	}

	/// <summary>
	/// Returns the slot holding character cidx, or -1.
	/// </summary>
	int mov_yuka_ctrl_idx_get(GAME app, int cidx)
	{
		for (int i = 0; i < 2; i++)
		{
			if (app.mov_yuka_chk_chr[i] == cidx)
				return i;
		}

		return -1;
	}

	// 戻り値:成功したインデックス -1:失敗
	int mov_yuka_ctrl_chr_set(GAME app, int cidx)
	{
		int n = -1;

		for (int i = 0; i < 2; i++)
		{
			if (app.mov_yuka_chk_chr[i] == 200)
			{
				if (n == -1)
					n = i;
			}
			else if (app.mov_yuka_chk_chr[i] == cidx)
			{
				n = i;
				break;
			}
		}

		if (n != -1)
			app.mov_yuka_chk_chr[n] = (short)cidx;

		return n;
	}

	 // 戻り値:成功したインデックス -1:失敗
	int mov_yuka_ctrl_chr_clr(GAME app, int cidx)
	{
		for (int i = 0; i < 2; i++)
		{
			if (app.mov_yuka_chk_chr[i] == cidx)
			{
				app.mov_yuka_chk_chr[i] = 200;
				app.mov_yuka_x[i] = 0;
				app.mov_yuka_y[i] = 0;
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns 1 while character cidx stands on or is being carried by a conveyor or ice floor, and
	/// 0 otherwise. The player always uses slot 0; any other character needs a slot first. Nothing
	/// is checked unless scr_hensu[299] &gt; 0, and for the player scr_hensu[304] and [1109] must
	/// also be 0.
	/// </summary>
	int mov_yuka_chk(GAME app, int cidx)
	{
		int a, ptno;
		int midx = 0;

		if (cidx != app.plyIdx)
		{
			midx = mov_yuka_ctrl_idx_get(app, cidx);
			if (midx == -1)
				return 0;
		}

		int ans = 0;
		if ((app.scr_hensu[299] > 0))
		{
			if (cidx != app.plyIdx || ((app.scr_hensu[304] == 0) &&
				(app.scr_hensu[1109] == 0)))
			{
				int tchi = gctrl_map_png_idx_get(app);
				if (tchi == -1)
					return 0;

				// Samples the tile at the character's top-left position, while the _sub methods
				// sample its centre (+d/2).
				ptno = map_ptn_no_get(app, app.gchr_x[cidx], app.gchr_y[cidx], MyukaTbl[tchi][2]);
				if (MyukaTbl[tchi][0] != -1 &&
					ptno >= MyukaTbl[tchi][0] &&
					ptno <= MyukaTbl[tchi][1] ||
					app.mov_yuka_x[midx] != 0 ||
					app.mov_yuka_y[midx] != 0)
				{
					// A conveyor counts only when the character sits exactly on the 60-pixel grid
					// and the tile is one of base..base+3.
					if (app.gchr_x[cidx] % 60 == 0 &&
						app.gchr_y[cidx] % 60 == 0)
					{
						for (a = 0; a < 4; a++)
						{
							if (ptno == MyukaTbl[tchi][0] + a)
							{
								ans = 1;
								break;
							}
						}

						if (ans != 0)
							return ans;
					}
				}

				if (KyukaTbl[tchi][0] != -1 ||
					app.mov_yuka_x[midx] != 0 ||
					app.mov_yuka_y[midx] != 0)
				{
					ptno = map_ptn_no_get(app, app.gchr_x[cidx], app.gchr_y[cidx], KyukaTbl[tchi][1]);
					if (app.gchr_x[cidx] % 60 == 0 &&
						app.gchr_y[cidx] % 60 == 0 &&
						ptno == KyukaTbl[tchi][0])
					{
						ans = 1;
					}
				}

				// Falls back to 1 while a slide step is set or the character has not reached its
				// target.
				if (ans == 0)
				{
					if (app.mov_yuka_x[midx] != 0 ||
						app.mov_yuka_y[midx] != 0 ||
						app.gchr_object_x[cidx] != app.gchr_x[cidx] ||
						app.gchr_object_y[cidx] != app.gchr_y[cidx])
					{
						ans = 1;
					}
				}
			}
		}

		return ans;
	}

	/// <summary>
	/// For each occupied slot whose character has reached its target, the conveyor step runs, but
	/// only for slots whose index differs from app.plyIdx.
	/// </summary>
	void jidou_yuka_mov_chk(GAME app)
	{
		for (int i = 0; i < 2; i++)
		{
			int cidx = app.mov_yuka_chk_chr[i];

			if (cidx != 200)
			{
				if (i != app.plyIdx)
				{
					if (app.gchr_object_x[cidx] == app.gchr_x[cidx] &&
						app.gchr_object_y[cidx] == app.gchr_y[cidx])
					{
						jidou_yuka_mov_chk_sub(app, cidx, i);
					}
				}
			}
		}
	}

	/// <summary>
	/// Reads the conveyor tile under the character's centre. It starts a slide once the character
	/// is aligned on the axis across the belt and keeps going while a step is already set. Each
	/// move pushes gchr_object one grid cell along the belt.
	/// </summary>
	void jidou_yuka_mov_chk_sub(GAME app, int cidx, int midx)
	{
		int d, i;
		int ptno, tchi;
		sbyte plyAttFlg = 0;

		d = 60;

		tchi = gctrl_map_png_idx_get(app);
		if (tchi == -1)
			return;

		ptno = map_ptn_no_get(app, app.gchr_x[cidx] + d / 2, app.gchr_y[cidx] + d / 2, MyukaTbl[tchi][2]);
		if ((MyukaTbl[tchi][0] != -1 &&
			 ptno >= MyukaTbl[tchi][0] &&
			 ptno <= MyukaTbl[tchi][1]) ||
			app.mov_yuka_x[midx] != 0 ||
			app.mov_yuka_y[midx] != 0)
		{
			// Resets the route and the next position so a pending walk does not fight the belt.
			GSYS.route_ctrl_init(1);
			ply_next_pos_init(app);

			i = 0;
			if (app.mov_yuka_x[midx] == 0 &&
				app.mov_yuka_y[midx] == 0)
			{
				// base and base+2 move along x, so y is snapped to the nearest cell: y 95 gives
				// (95+30)/60*60 = 120; base+1 and base+3 snap x the same way.
				if (ptno == MyukaTbl[tchi][0] ||
					ptno == MyukaTbl[tchi][0] + 2)
				{
					app.gchr_object_y[cidx] = (short)(((app.gchr_y[cidx] + d / 2) / d) * d);
				}
				else if (ptno == MyukaTbl[tchi][0] + 1 ||
						 ptno == MyukaTbl[tchi][0] + 3)
				{
					app.gchr_object_x[cidx] = (short)(((app.gchr_x[cidx] + d / 2) / d) * d);
				}


				// A new slide starts only when the coordinate across the belt is a multiple of d.
				if (((ptno == MyukaTbl[tchi][0] + 1 ||
					  ptno == MyukaTbl[tchi][0] + 3) && app.gchr_x[cidx] % d == 0) ||
					((ptno == MyukaTbl[tchi][0] + 0 ||
					  ptno == MyukaTbl[tchi][0] + 2) && app.gchr_y[cidx] % d == 0))
				{
					i = 1;
				}
			}
			else
			{
				i = 1;
			}

			if (i != 0)
			{
				// Direction by offset from base: +0 is +x (muki 0), +1 is -y (1), +2 is -x (2), +3
				// is +y (3).
				if (ptno == MyukaTbl[tchi][0])		// 0
				{
					app.mov_yuka_x[midx] = (short)d;
					app.mov_yuka_y[midx] = 0;
					app.gchr_move_muki[cidx] = 0;

					if ((app.gchr_flg[cidx] & 2048) != 0)
						plyAttFlg = 1;
				}
				else if (ptno == MyukaTbl[tchi][0] + 1)
				{
					app.mov_yuka_x[midx] = 0;
					app.mov_yuka_y[midx] = (short)-d;
					app.gchr_move_muki[cidx] = 1;

					if ((app.gchr_flg[cidx] & 2048) != 0)
						plyAttFlg = 1;
				}
				else if (ptno == MyukaTbl[tchi][0] + 2)
				{
					app.mov_yuka_x[midx] = (short)-d;
					app.mov_yuka_y[midx] = 0;
					app.gchr_move_muki[cidx] = 2;

					if ((app.gchr_flg[cidx] & 2048) != 0)
						plyAttFlg = 1;
				}
				else if (ptno == MyukaTbl[tchi][0] + 3)
				{
					app.mov_yuka_x[midx] = 0;
					app.mov_yuka_y[midx] = (short)d;
					app.gchr_move_muki[cidx] = 3;

					if ((app.gchr_flg[cidx] & 2048) != 0)
						plyAttFlg = 1;
				}
				else
				{
					// Off the belt while bit 1024 is set, the slide stops and the 0x440 bits are
					// cleared.
					if ((app.gchr_flg[cidx] & 1024) != 0)
					{
						app.mov_yuka_x[midx] = 0;
						app.mov_yuka_y[midx] = 0;
						app.gchr_flg[cidx] &= ~0x440;
					}
				}
			}
		}

		// Bit 2048 (set by the ice slide as part of 0x840) blocks the belt step unless the belt
		// set plyAttFlg this call.
		if ((app.gchr_flg[cidx] & 2048) == 0 ||
			plyAttFlg == 1)
		{
			if (app.mov_yuka_x[midx] != 0 ||
				app.mov_yuka_y[midx] != 0)
			{
				app.gchr_object_x[cidx] += app.mov_yuka_x[midx];
				app.gchr_object_y[cidx] += app.mov_yuka_y[midx];

				// Rounds the new target to the nearest multiple of d.
				app.gchr_object_x[cidx] = (short)(((app.gchr_object_x[cidx] + d / 2) / d) * d);
				app.gchr_object_y[cidx] = (short)(((app.gchr_object_y[cidx] + d / 2) / d) * d);

				app.gchr_spd[cidx] = (short)(d / cel_move_cnt * 2);
				app.gchr_flg[cidx] |= 0x440;	// オブジェクトと主人公を衝突判定させない

				// For the player, clears pending key changes and jidou_muki so input cannot
				// redirect the slide.
				if (cidx == app.plyIdx)
				{
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 0;
					app.jidou_muki = -1;
				}
			}
		}
	}

	/// <summary>
	/// Same slot walk as jidou_yuka_mov_chk; &amp;&amp; binds before ||, so non-player slot indices
	/// skip the scr_hensu[304]/[1109] test.
	/// </summary>
	void ice_yuka_mov_chk(GAME app)
	{
		if ((app.scr_hensu[299] <= 0))
			return;

		for (int i = 0; i < 2; i++)
		{
			int cidx = app.mov_yuka_chk_chr[i];
			if (cidx != 200)
			{
				if (i != app.plyIdx || app.scr_hensu[304] == 0 &&
					app.scr_hensu[1109] == 0)
				{
					if (app.gchr_object_x[cidx] == app.gchr_x[cidx] &&
						app.gchr_object_y[cidx] == app.gchr_y[cidx])
					{
						ice_yuka_mov_chk_sub(app, cidx, i);
					}
				}
			}
		}
	}

	/// <summary>
	/// Slides a character on ice along gchr_move_muki (0-7, where 4-7 are diagonals) until a wall
	/// stops it. Nothing happens while mnuFlg bit 32 is set.
	/// </summary>
	void ice_yuka_mov_chk_sub(GAME app, int cidx, int midx)
	{
		int i, j, k;
		int d;
		int ptno;
		int tchi;
		int ice_plyx, ice_plyy;
		int tomare_fla;
		int step_x = 0, step_y = 0;
		int muki_v = 0, muki_h = 0;
		int dash_pos;

		if ((app.mnuFlg & 32) != 0)
			return;

		d = 60;

		if (app.scr_hensu[299] <= 0)
			return;

		tchi = gctrl_map_png_idx_get(app);
		if (tchi == -1)
			return;

		ptno = map_ptn_no_get(app,
			app.gchr_x[cidx] + d / 2,
			app.gchr_y[cidx] + d / 2, KyukaTbl[tchi][1]);

		ice_plyx = 0;
		ice_plyy = 0;
		tomare_fla = 0;
		if (KyukaTbl[tchi][0] != -1 ||
			app.mov_yuka_x[midx] != 0 ||
			app.mov_yuka_y[midx] != 0)
		{
			if (ptno == KyukaTbl[tchi][0] ||
				ice_plyx == KyukaTbl[tchi][0] ||
				ice_plyy == KyukaTbl[tchi][0] ||
				tomare_fla == KyukaTbl[tchi][0])
			{
				i = j = 0;

				// ply_next_talk_id is saved and restored because ply_next_pos_init would otherwise
				// reset the dash position.
				dash_pos = app.ply_next_talk_id;	// ダッシュ位置

				GSYS.route_ctrl_init(1);
				ply_next_pos_init(app);

				app.ply_next_talk_id = (short)dash_pos;		// ダッシュ位置


				// Diagonals: 4 is (+d,-d), 5 is (-d,-d), 6 is (-d,+d), 7 is (+d,+d).
				if (app.gchr_move_muki[cidx] == 0)
				{
					i = d;
					j = 0;
				}
				else if (app.gchr_move_muki[cidx] == 1)
				{
					i = 0;
					j = -d;
				}
				else if (app.gchr_move_muki[cidx] == 2)
				{
					i = -d;
					j = 0;
				}
				else if (app.gchr_move_muki[cidx] == 3)
				{
					i = 0;
					j = d;
				}
				else if (app.gchr_move_muki[cidx] == 4)
				{
					i = d;
					j = -d;
				}
				else if (app.gchr_move_muki[cidx] == 7)
				{
					i = d;
					j = d;
				}
				else if (app.gchr_move_muki[cidx] == 5)
				{
					i = -d;
					j = -d;
				}
				else if (app.gchr_move_muki[cidx] == 6)
				{
					i = -d;
					j = d;
				}

				// Tries up to cel_move_cnt offsets: a result of atrWlk[1] or more, or bit 8192,
				// means blocked, and then each nonzero axis shrinks toward 0 by d/cel_move_cnt;
				// the first free offset sets k to 0. The last shortened offset is never tested, so
				// k of 1 means every tested offset was blocked.
				k = 0;
				for (int cnt = 0; cnt < cel_move_cnt; ++cnt)
				{
					k = mov_hit_chk(app, cidx,
						(short)(app.gchr_x[cidx] + i),
						(short)(app.gchr_y[cidx] + j),
						app.gchr_move_muki[cidx], 0);
					if (k >= app.atrWlk[1] || (k & 8192) != 0)
					{
						k = 1;
					}
					else
					{
						k = 0;
						break;
					}

					if (k != 0)
					{
						if (i != 0)
						{
							if (i > 0)
								i -= d / cel_move_cnt;
							else
								i += d / cel_move_cnt;
						}
						if (j != 0)
						{
							if (j > 0)
								j -= d / cel_move_cnt;
							else
								j += d / cel_move_cnt;
						}
					}
				}

				if (k != 0)
				{
					// A blocked diagonal first tries one step along x alone and turns to muki_h;
					// failing that it tries y alone and turns to muki_v, then runs the same
					// shrinking probe on the remaining axis.
					if (app.gchr_move_muki[cidx] >= 4 &&
						app.gchr_move_muki[cidx] <= 7)
					{

						k = 0;
						if (app.gchr_move_muki[cidx] == 4)
						{
							i = d;
							j = -d;
							step_x = d / cel_move_cnt;
							step_y = -(d / cel_move_cnt);
							muki_v = 1;
							muki_h = 0;
						}
						else if (app.gchr_move_muki[cidx] == 7)
						{
							i = d;
							j = d;
							step_x = d / cel_move_cnt;
							step_y = d / cel_move_cnt;
							muki_v = 3;
							muki_h = 0;
						}
						else if (app.gchr_move_muki[cidx] == 5)
						{
							i = -d;
							j = -d;
							step_x = -(d / cel_move_cnt);
							step_y = -(d / cel_move_cnt);
							muki_v = 1;
							muki_h = 2;
						}
						else
						{
							i = -d;
							j = d;
							step_x = -(d / cel_move_cnt);
							step_y = d / cel_move_cnt;
							muki_v = 3;
							muki_h = 2;
						}


						k = mov_hit_chk(app, cidx,
							(short)(app.gchr_x[cidx] + step_x),
							(short)(app.gchr_y[cidx]),
							app.gchr_move_muki[cidx], 0);
						if (k >= app.atrWlk[1] || (k & 8192) != 0)
						{
							k = mov_hit_chk(app, cidx,
								(short)(app.gchr_x[cidx]),
								(short)(app.gchr_y[cidx] + step_y),
								app.gchr_move_muki[cidx], 0);
							if (k >= app.atrWlk[1] || (k & 8192) != 0)
							{
								k = 1;
							}
							else
							{
								k = 0;
								app.gchr_move_muki[cidx] = (sbyte)muki_v;
								i = 0;
							}
						}
						else
						{
							k = 0;
							app.gchr_move_muki[cidx] = (sbyte)muki_h;
							j = 0;
						}

						if (k == 0)
						{
							for (int cnt = 0; cnt < cel_move_cnt; ++cnt)
							{
								k = mov_hit_chk(app, cidx,
									(short)(app.gchr_x[cidx] + i),
									(short)(app.gchr_y[cidx] + j),
									app.gchr_move_muki[cidx], 0);
								if (k >= app.atrWlk[1] || (k & 8192) != 0)
								{
									k = 1;
								}
								else
								{
									k = 0;
									break;
								}
								if (k != 0)
								{
									if (i != 0)
									{
										if (i > 0)
											i -= d / cel_move_cnt;
										else
											i += d / cel_move_cnt;
									}
									if (j != 0)
									{
										if (j > 0)
											j -= d / cel_move_cnt;
										else
											j += d / cel_move_cnt;
									}
								}
							}
						}
					}
				}

				// k of 0 stores the free offset as the slide step; otherwise the slide ends, route
				// key waiting clears and bits 0x840 drop.
				if (k == 0)
				{
					app.mov_yuka_x[midx] = (short)i;
					app.mov_yuka_y[midx] = (short)j;
				}
				else
				{
					GSYS.route_key_wait = 0;
					app.mov_yuka_x[midx] = 0;
					app.mov_yuka_y[midx] = 0;
					app.gchr_flg[cidx] &= ~0x840;
				}
			}
			else if ((app.gchr_flg[cidx] & 2048) != 0)
			{
				app.mov_yuka_x[midx] = 0;
				app.mov_yuka_y[midx] = 0;
				app.gchr_flg[cidx] &= ~0x840;

				app.ply_old_x = app.gchr_object_x[cidx];
				app.ply_old_y = app.gchr_object_y[cidx];
			}
		}

		// Bit 1024 holds the step; for cardinal moves only the moving axis is rounded to the grid,
		// and diagonal targets are not rounded.
		if ((app.gchr_flg[cidx] & 1024) == 0)
		{
			if (app.mov_yuka_x[midx] != 0 ||
				app.mov_yuka_y[midx] != 0)
			{
				app.gchr_object_x[cidx] += app.mov_yuka_x[midx];
				app.gchr_object_y[cidx] += app.mov_yuka_y[midx];

				if (app.gchr_move_muki[cidx] == 0 ||
					app.gchr_move_muki[cidx] == 2)
					app.gchr_object_x[cidx] = (short)(((app.gchr_object_x[cidx] + d / 2) / d) * d);
				else if (app.gchr_move_muki[cidx] == 1 ||
						 app.gchr_move_muki[cidx] == 3)
					app.gchr_object_y[cidx] = (short)(((app.gchr_object_y[cidx] + d / 2) / d) * d);

				app.gchr_flg[cidx] |= 0x840;	// オブジェクトと主人公を衝突判定させない

				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;
			}
		}
	}

	/// <summary>
	/// Returns the SP cost of skill skl_idx for combatant idx, clamped at 0. sp == -1 loads the
	/// base from battle data or from scr_hensu. Equipment effects are applied one after another,
	/// each on the running value with integer division: sp 20 with effect 99 at 10 gives 22, then
	/// effect 63 at 50 gives 22 - 11 = 11.
	/// </summary>
	int ace_shouhi_sp_get(GAME app, int idx, int sp, int skl_idx, int lv = 0)
	{
		if (sp == -1)
		{
			if (app.battle_flg)
			{
				sp = get_btl_chr_sp_write(app, idx);
			}
			else
			{
				sp = app.scr_hensu[410 + app.scr_hensu[269 + idx]];
			}
		}

		// bskill_pw_get applies only outside battle or to party slots below btl_ply_max.
		if (!app.battle_flg || idx < app.btl_ply_max)
		{
			sp = bskill_pw_get(app, app.scr_hensu[269 + idx], skl_idx, sp, 3, lv);
		}

		if (skl_idx < 78 ||
			(skl_idx >= 200 &&
			 skl_idx <  200))
		{
			sp += sp * soubi_kouka_chk(app, idx, 99) / 100;
			sp -= sp * soubi_kouka_chk(app, idx, 135) / 100;
			sp += sp * soubi_kouka_chk(app, idx, 196) / 100;
		}
		sp -= sp * soubi_kouka_chk(app, idx, 63) / 100;

		if (sp < 0)
			sp = 0;

		// In battle, skills 78-155 also take off effect 1 as a percentage.
		if (app.battle_flg)
		{
			if (skl_idx >= 78 &&
				skl_idx <  156)
			{
				sp -= sp * soubi_kouka_chk(app, idx, 1) / 100;
				if (sp < 0)
					sp = 0;
			}

			if (btl_com_dat_get(app, skl_idx) != 2 &&
				btl_com_dat_get(app, skl_idx) == 9 &&
				skill_data_tbl[skl_idx][2] != 0 &&
				skill_data_tbl[skl_idx][9] != 121 && // 重圧じゃない
				skill_data_tbl[skl_idx][12] == -109)  // 確変発動
			{
			}

			if (btl_com_dat_get(app, skl_idx) == 9 &&
				skill_data_tbl[skl_idx][2] != 0 &&
				skill_data_tbl[skl_idx][9] != 121 && // 重圧じゃない
				skill_data_tbl[skl_idx][12] != -109)  // 確変無し
			{
			}
		}

		return sp;
	}


	/// <summary>
	/// Returns column 0 of the character's row, or -1 for a character without a weapon.
	/// </summary>
	int get_wep_type(GAME app, int chr, int mode)
	{
		return chr_soubi_wep_tbl[chr][0];
	}


	/// <summary>
	/// Returns the column (0-2) that holds type, or 0 when it is absent; type -1 looks up the
	/// primary type, so that case returns 0.
	/// </summary>
	int get_wep_type_tbl_idx(GAME app, int chr, int type)
	{
		int i = -1;

		if (type == -1)
			type = get_wep_type(app, chr, 0);

		for( i = 0 ; i < 3 ; i++ ){
			if( chr_soubi_wep_tbl[chr][i] == type )
				break;
		}
		if (i == 3)
			i = 0;

		return i;
	}

	/// <summary>
	/// Draws hour, minute and second with ':' between them, placed left of x; hour == -1 draws
	/// minus_draw_str placeholders in all three fields whatever minute and second hold.
	/// </summary>
	void time_draw(GAME app, int x, int y, int mode, int hour, int minute, int second)
	{
		__setColor(app, 16777215);
		if (hour == -1)
		{
			minus_draw_str(app, x + -72, y, 3, 0, 8, 12);
		}
		else
		{
			draw_kazu_str_sub(app, hour, 1, x + -72, y, 0, 8, 12);
		}

		drawString_sub(app, ":", x + -60, y, 8);

		if (hour == -1)
		{
			minus_draw_str(app, x + -36, y, 2, 0, 8, 12);
		}
		else
		{
			draw_kazu_str_sub(app, minute, 2, x + -36, y, 0, 8, 12);
		}

		drawString_sub(app, ":", x + -24, y, 8);

		if (hour == -1)
		{
			minus_draw_str(app, x + 0, y, 2, 0, 8, 12);
		}
		else
		{
			draw_kazu_str_sub(app, second, 2, x + 0, y, 0, 8, 12);
		}
	}
};
