/*
 * Draws selection windows (optional text lines, a row or column of buttons or member portraits,
 * and a touch area for each enabled button) and composes the cockpit overlay each frame. cock_disp
 * takes the pending app.cptDrw request bits and zeroes the field. It lets cock_wrt draw what it
 * can, then ORs back the requested bits that were not drawn, so they are asked for again on a
 * later call. It then draws the remaining layers in a fixed order. black_draw_chk runs its screen
 * cover only while black_draw_chk_flg is 0, and sets that flag on entry.
 */
using System;
using UnityEngine;

public partial class gameSystem
{


	// the four weapon groups of the icons 468, 509, 508, 510
	private string[] wep_grp_str_tbl = new string[]{ "グループ1", "グループ2", "グループ3", "グループ4" };
	/// <summary>
	/// 0 lets black_draw_chk run its cover check; any nonzero value skips it.
	/// </summary>
	private int black_draw_chk_flg;

	/// <summary>
	/// Button key ids count up from key_start, or down when key_add is nonzero. For example,
	/// key_start 10 with key_add 1 and three buttons gives 10, 9 and 8. sel_btn_pos_tbl row pos_row
	/// supplies the start offset (column 0), the button width (column 1) and the step between
	/// buttons (column 2).
	/// </summary>
	private void sel_window_draw_sub(GameLib app, int x, int y, string[] str_tbl, string[] btn_str_tbl, int[] btn_enable_tbl, int sel_max, int sel, int key_start, int key_add, int cur_use, int ico_mode, int str_ofs = 0)
	{
		int layout_kind = 0;
		int mark_max = 0;
		// Text buttons use row sel_max - 1, so three buttons use row 2.
		int pos_row = sel_max - 1;
		// Five slots, so mark_max must not exceed 5.
		string[] mark_str_tbl = new string[5];
		int[] icon_tbl = new int[4] { 468, 509, 508, 510 };
		// A first entry of "%P" or "%P2" replaces the labels with one mark per member. With "%P2",
		// a member whose scr_hensu[269 + i] is 0 gets "%P0" and is drawn dimmed below.
		if (btn_str_tbl[0] == "%P" || btn_str_tbl[0] == "%P2")
		{
			if (ico_mode == 0 || ico_mode == 4)
			{
				mark_max = player_num_get(app);
			}
			else
			{
				mark_max = sel_max;
			}
			for (int i = 0; i < mark_max; i++)
			{
				if (btn_str_tbl[0] == "%P2" && app.scr_hensu[269 + i] == 0)
				{
					mark_str_tbl[i] = "%P0";
					continue;
				}
				mark_str_tbl[i] = "%P";
			}
			btn_str_tbl = mark_str_tbl;
			// Mark rows sit after the text rows: mode 5 uses row 10, and the others shift by 5, so
			// sel_max 3 uses row 7.
			if (ico_mode == 5)
			{
				pos_row = 10;
			}
			else
			{
				pos_row += 5;
			}
		}
		if (str_tbl != null)
		{
			// Modes 3 to 6 draw the lines at size 32 with a 31 px step and end at size 24. The
			// other modes draw pattern 1297 behind the text, use a 30 px step, turn size 32 into
			// 30, and set the font back to the value setFont returned.
			if (ico_mode == 3 || ico_mode == 4 || ico_mode == 5 || ico_mode == 6)
			{
				__setColor(app, 16777215);
				setShadowColor(app, 0);
				setFont(0, 32);
				for (int j = 0; j < str_tbl.Length; j++)
				{
					drawString_sub(app, str_tbl[j], 480, str_ofs + y + 50 + j * 31, 9);
				}
				setFont(0, 24);
			}
			else
			{
				draw_ptn(app, 1297, x, y);
				__setColor(app, 16777215);
				int fontSize = setFont(0, 999);
				if (fontSize == 32)
				{
					setFont(0, fontSize - 2);
				}
				setShadowColor(app, 0);
				for (int k = 0; k < str_tbl.Length; k++)
				{
					drawString_sub(app, str_tbl[k], 480, y + str_ofs + 80 + k * 30, 9);
				}
				setFont(0, fontSize);
			}
		}
		for (int l = 0; l < sel_max; l++)
		{
			__setColor(app, 2892051);
			int col_par = 0;
			int win_mode = 16;
			int num5 = 100;
			// The 0x4000 bit marks the highlighted frame and later selects the selected shades. A
			// button is highlighted only when it is sel and either sys_save[31] or cur_use is
			// nonzero.
			if (l == sel && (app.sys_save[31] != 0 || cur_use != 0))
			{
				col_par = 0;
				win_mode |= 0x4000;
				__setColor(app, 16776960);
			}
			// Disabled buttons get alpha 50 and grey, and no touch key is registered for them
			// below.
			if (btn_enable_tbl != null && btn_enable_tbl[l] != 0)
			{
				num5 = 50;
				__setColor(app, 9737364);
			}
			if (btn_str_tbl[l].IndexOf("%P") >= 0)
			{
				// Outside modes 3 to 6, num5 becomes a shade index. Selected marks give 2 (normal)
				// or 3 (dimmed) with col_par from icade_col_par_get. Unselected marks give 0 or 1
				// and keep the old 100/50 value in col_par; for example, an unselected "%P0"
				// yields col_par 50 and num5 1.
				if (ico_mode != 3 && ico_mode != 4 && ico_mode != 5 && ico_mode != 6)
				{
					if (btn_str_tbl[l] == "%P0")
					{
						num5 = 50;
						__setColor(app, 9737364);
					}
					if ((win_mode & 0x4000) != 0)
					{
						col_par = icade_col_par_get();
						num5 = ((num5 == 100) ? 2 : 3);
					}
					else
					{
						col_par = num5;
						num5 = ((num5 == 100) ? 0 : 1);
					}
				}
				// layout_kind records the layout kind so the touch area below matches the drawn shape: 0
				// text, 1 portrait row, 2 vertical list, 3 horizontal face tiles.
				layout_kind = 1;
				if (ico_mode == 0)
				{
					menu_bup_draw_sub(app, x + sel_btn_pos_tbl[pos_row, 0] + l * sel_btn_pos_tbl[pos_row, 2], y + 124, app.scr_hensu[269 + l], 7, 0, num5, 0, -1);
				}
				else if (ico_mode == 2)
				{
					draw_ptn_sub2(app, 469, x + sel_btn_pos_tbl[pos_row, 0] + l * sel_btn_pos_tbl[pos_row, 2] + 5, y + 124, 133, 133, 0, 100, col_par, 0, 0, 0, 0, 0, 0);
				}
				else if (ico_mode == 3 || ico_mode == 5)
				{
					window_draw(app, x, y + sel_btn_pos_tbl[pos_row, 0] + l * sel_btn_pos_tbl[pos_row, 2], sel_btn_pos_tbl[pos_row, 1], 72, win_mode, col_par, num5);
					// icon_tbl holds 4 icons, so modes 3 and 5 support at most 4 rows.
					draw_ptn_sub2(app, icon_tbl[l], x + 86, y + sel_btn_pos_tbl[pos_row, 0] + l * sel_btn_pos_tbl[pos_row, 2] + 16, 75, 75, 0, 100, 100, 0, 0, 0, 0, 0, 0);
					drawString_sub(app, wep_grp_str_tbl[l], x + 174, y + sel_btn_pos_tbl[pos_row, 0] + l * sel_btn_pos_tbl[pos_row, 2] + 22, 8);
					layout_kind = 2;
				}
				else if (ico_mode == 4 || ico_mode == 6)
				{
					window_draw(app, x + sel_btn_pos_tbl[pos_row, 0] + l * sel_btn_pos_tbl[pos_row, 2], y, sel_btn_pos_tbl[pos_row, 1], 72, win_mode, col_par, num5);
					// Centres the face in a box that is column-1 wide and 72 high: offset = (box -
					// face size) / 2.
					int face_ofx = (sel_btn_pos_tbl[pos_row, 1] - get_ptn_width(app, menu_face_tbl[2, (int)app.scr_hensu[269 + l]])) / 2;
					int face_ofy = (72 - get_ptn_height(app, menu_face_tbl[2, (int)app.scr_hensu[269 + l]])) / 2;
					draw_ptn(app, menu_face_tbl[2, (int)app.scr_hensu[269 + l]], x + sel_btn_pos_tbl[pos_row, 0] + face_ofx + l * sel_btn_pos_tbl[pos_row, 2], y + face_ofy);
					layout_kind = 3;
				}
			}
			else
			{
				// Labels are centred in 46 px buttons; with font_size 24 the text starts (46 - 24)
				// / 2 = 11 px down.
				int btn_top = y + 170;
				int btn_ht = 46;
				window_draw(app, x + sel_btn_pos_tbl[pos_row, 0], btn_top + l * sel_btn_pos_tbl[pos_row, 2], sel_btn_pos_tbl[pos_row, 1], btn_ht, win_mode, col_par, num5);
				drawString_sub(app, btn_str_tbl[l], x + sel_btn_pos_tbl[pos_row, 0] + sel_btn_pos_tbl[pos_row, 1] / 2, btn_top + l * sel_btn_pos_tbl[pos_row, 2] + (btn_ht - font_size) / 2, 9);
				layout_kind = 0;
			}
			// A key_start of -1 draws the buttons without registering touch areas.
			if (key_start == -1)
			{
				continue;
			}
			if (btn_enable_tbl == null || btn_enable_tbl[l] == 0)
			{
				// Each touch rectangle mirrors the drawn shape: 46 high for text buttons, 90 high
				// from y + 123 for portraits, and 72 high for vertical and horizontal windows.
				if (layout_kind == 0)
				{
					if (key_add == 0)
					{
						sys_key_req(key_start + l, x + sel_btn_pos_tbl[pos_row, 0], y + 170 + l * sel_btn_pos_tbl[pos_row, 2], sel_btn_pos_tbl[pos_row, 1], 46, 1, 2);
					}
					else
					{
						sys_key_req(key_start - l, x + sel_btn_pos_tbl[pos_row, 0], y + 170 + l * sel_btn_pos_tbl[pos_row, 2], sel_btn_pos_tbl[pos_row, 1], 46, 1, 2);
					}
				}
				else if (layout_kind == 1)
				{
					if (key_add == 0)
					{
						sys_key_req(key_start + l, x + sel_btn_pos_tbl[pos_row, 0] + l * sel_btn_pos_tbl[pos_row, 2], y + 123, sel_btn_pos_tbl[pos_row, 1], 90, 1, 2);
					}
					else
					{
						sys_key_req(key_start - l, x + sel_btn_pos_tbl[pos_row, 0] + l * sel_btn_pos_tbl[pos_row, 2], y + 123, sel_btn_pos_tbl[pos_row, 1], 90, 1, 2);
					}
				}
				else if (layout_kind == 2)
				{
					if (key_add == 0)
					{
						sys_key_req(key_start + l, x, y + sel_btn_pos_tbl[pos_row, 0] + l * sel_btn_pos_tbl[pos_row, 2], sel_btn_pos_tbl[pos_row, 1], 72, 1, 2);
					}
					else
					{
						sys_key_req(key_start - l, x, y + sel_btn_pos_tbl[pos_row, 0] + l * sel_btn_pos_tbl[pos_row, 2], sel_btn_pos_tbl[pos_row, 1], 72, 1, 2);
					}
				}
				else if (key_add == 0)
				{
					sys_key_req(key_start + l, x + sel_btn_pos_tbl[pos_row, 0] + l * sel_btn_pos_tbl[pos_row, 2], y, sel_btn_pos_tbl[pos_row, 1], 72, 1, 2);
				}
				else
				{
					sys_key_req(key_start - l, x + sel_btn_pos_tbl[pos_row, 0] + l * sel_btn_pos_tbl[pos_row, 2], y, sel_btn_pos_tbl[pos_row, 1], 72, 1, 2);
				}
			}
		}
	}

	// Draws the cockpit parts asked for in req and returns the bits it drew: the quest board (bit
	// 0x1000) and the weapon workshop (0x1000000), which their ctrls ask for while they run outside
	// the menu stack; the open menu level draws
	// itself when its mnuFlg bits are asked for (dialog adds mnuFlg to cptDrw), a screen over the field
	// menu's icons on the menu's back, and the members' panels take a touch while an item is used.
	private int cock_wrt(GameLib app, int req)
	{
		// The quest board and the workshop return at once, so other bits in the same request stay
		// undrawn and cock_disp keeps them pending.
		if ((req & 0x1000) != 0)
		{
			menu_mission_draw(app);
			return 0x1000;
		}
		if ((req & 0x1000000) != 0)
		{
			menu_custom_draw(app);
			return 0x1000000;
		}
		// Draws nothing when no requested bit is in mnuFlg, when no menu level is open, or when
		// the open level has no entry at index 1.
		if ((req & app.mnuFlg) == 0 || delegate_idx == 0 || menu_func_tbl[delegate_idx - 1][1] == null)
		{
			return 0;
		}
		// Deeper levels first redraw the main menu beneath, then menu_exec(app, 1) draws the
		// current level.
		if (delegate_idx > 1)
		{
			menu_main_draw(app, 0, app.mnuFlg);
		}
		menu_exec(app, 1);
		if ((app.mnuFlg & 0x2080) != 0)
		{
			party_stat_draw(app, app.selUse, -1, 0, 2, 0, 1);
		}
		// Only bits that were both requested and active count as drawn.
		return req & app.mnuFlg;
	}

	private void cock_disp(GameLib app)
	{
		if (app.map_rewrite_flg != 0)
		{
			app.map_rewrite_flg = 0;
		}
		soft_key_set(app);
		// The field is zeroed before drawing, so bits that drawing sets survive. For example, with
		// req 0x1001000 cock_wrt returns 0x1000, and 0x1000000 is put back.
		int cptDrw = app.cptDrw;
		app.cptDrw = 0;
		int drawn_bits = cock_wrt(app, cptDrw);
		app.cptDrw |= cptDrw & ~drawn_bits;
		// The later layers are drawn in this order, each after the previous one.
		procSetumeiWinCtrl(app);
		black_draw_chk(app);
		if (app.btl_pha == 17)
		{
			str_canvas_flush();
		}
		// An effect is drawn while either flag is nonzero and that flag's 0x80 bit is clear.
		if (app.efe_draw_flg != 0 && (app.efe_draw_flg & 0x80u) == 0 || app.efe_fade_draw_flg != 0 && (app.efe_fade_draw_flg & 0x80u) == 0)
		{
			efe_draw(app);
		}
		// The frame is skipped in gamPha 34 and while the history is shown.
		if (app.gamPha != 34 && app.rireki_disp_flg == 0)
		{
			cock_waku_draw(app, 0);
		}
		map_name_ctrl(app);
		if (app.top_msg_tbl_cnt > 0)
		{
			top_msg_draw(app);
		}
		if (app.rireki_disp_flg != 0)
		{
			rireki_draw(app);
		}
		if (twitter_req_stat != 0)
		{
			twitter_draw(app);
		}
	}

	// Drops the cockpit parts still waiting to be drawn. With not_clr the bust-up bit stays, so the
	// portraits are kept.
	private void cptDraw_clr(GameLib app, bool not_clr)
	{
		// When not_clr is false every bit is dropped; when it is true only the bits in
		// SYS_KEY_BUTTON_OFF remain.
		app.cptDrw &= not_clr ? SYS_KEY_BUTTON_OFF : 0;
	}

	private void black_draw_chk(GameLib app)
	{
		if (black_draw_chk_flg == 0)
		{
			black_draw_chk_flg = 1;
			// Only in gamPha 13 with scr_flg[59] set. Values 1 and 5 fill black and 3 and 6 fill
			// white. Values 5 and 6 cover 376 + screen_ofy rows, while 1 and 3 cover 960 by 640.
			// Any other value sets black but fills nothing.
			if (app.gamPha == 13 && app.scr_flg[59] != 0)
			{
				__setColor(app, 0);
				if (app.scr_flg[59] == 1 || app.scr_flg[59] == 5)
				{
					if (app.scr_flg[59] == 5)
					{
						_fillRect(0, 0, 960, 376 + screen_ofy);
					}
					else
					{
						_fillRect(0, 0, 960, 640);
					}
				}
				else if (app.scr_flg[59] == 3 || app.scr_flg[59] == 6)
				{
					__setColor(app, 16777215);
					if (app.scr_flg[59] == 6)
					{
						_fillRect(0, 0, 960, 376 + screen_ofy);
					}
					else
					{
						_fillRect(0, 0, 960, 640);
					}
				}
			}
		}
	}
}
