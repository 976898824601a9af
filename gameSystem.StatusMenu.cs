/*
 * Draws and drives the party status screens. menu_stat_init resets the selection state, starts
 * loading the shown character's portrait, and pushes menu_stat_ctrl with the two-argument
 * menu_stat_draw and menu_stat_ret as one menu. Each frame the ctrl reads key and touch triggers
 * and changes show_chr, selGrp (page 0 stats, page 1 profile), selOptSta (portrait row or page
 * focus) and the scroll offset; the draw reads the same fields to place the pages. Select, or a
 * selSys shortcut, pushes the skill list through menu_stat_skill_init. A single-argument draw and
 * ret pair renders another stats layout with a rename overlay, and menu_status_init opens the uGUI
 * status menu instead.
 */
using System;
using System.IO;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using uGUI;

public partial class gameSystem {

	// for menu_stat
	private sbyte menu_stat_img_set_flg;

	// skill points to the next skill level, for levels 0-98
	private short[] ply_next_skill_lv = new short[]{
		10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 110, 120, 130, 140, 150,
		160, 170, 180, 190, 200, 210, 220, 230, 240, 250, 260, 270, 280, 290, 300,
		310, 320, 330, 340, 350, 360, 370, 380, 390, 400, 410, 420, 430, 440, 450,
		460, 470, 480, 490, 500, 510, 520, 530, 540, 550, 560, 570, 580, 590, 600,
		610, 620, 630, 640, 650, 660, 670, 680, 690, 700, 710, 720, 730, 740, 750,
		760, 770, 780, 790, 800, 810, 820, 830, 840, 850, 860, 870, 880, 890, 900,
		910, 920, 930, 940, 950, 960, 970, 980, 990,
	};
	/// <summary>
	/// Labels of the three profile texts on page 1, each drawn in its col_adr colour. personal_data
	/// below has one row per chr_idx 0-7: the texts in columns 0-2, the height without a unit in
	/// column 3, and the weight with its unit in column 4.
	/// </summary>
	private string[] personal_data_idx = new string[]{ "項目1", "項目2", "項目3" };
	// by character 0-7: the three profile texts, height (cm), weight
	private string[,] personal_data = new string[,]{
		{ "項目1の内容", "項目2の内容", "項目3の内容", "160", "50kg" },
		{ "項目1の内容", "項目2の内容", "項目3の内容", "160", "50kg" },
		{ "項目1の内容", "項目2の内容", "項目3の内容", "160", "50kg" },
		{ "項目1の内容", "項目2の内容", "項目3の内容", "160", "50kg" },
		{ "項目1の内容", "項目2の内容", "項目3の内容", "160", "50kg" },
		{ "項目1の内容", "項目2の内容", "項目3の内容", "160", "50kg" },
		{ "項目1の内容", "項目2の内容", "項目3の内容", "160", "50kg" },
		{ "項目1の内容", "項目2の内容", "項目3の内容", "160", "50kg" },
	};



	/// <summary>
	/// For selGrp 0 or 2, draws the portrait, name, level, HP/MP, six stats, four equipment slots,
	/// three skill levels and a skill button, with a rename button for chr_idx 0-3 only. For selGrp
	/// 2 the name-entry overlay is drawn last, on top. For selGrp 1 only the skill view and the
	/// title are drawn.
	/// </summary>
	private void menu_stat_draw(GameLib app) {
		if (app.selGrp == 0 || app.selGrp == 2) {
			draw_chara_tab(app, (app.selOpt == 1), KEY_DIR_1);
			int view_x = 0, view_y = 0;
			// scr_hensu[269 + slot] turns a party slot into the character index that every table
			// and save slot below is keyed by.
			int chr_idx = app.scr_hensu[269 + app.show_chr];
			setFont(0, KEY_DIR_6);
			// While the portrait is still loading, a text takes its place.
			if (menu_stat_img_set_flg != 0) {
				__setColor(app, 0xffffff);
				setHutiColor(app, 0x000000);
				drawString_sub(app, "Ｎｏｗ Ｌｏａｄｉｎｇ", 740, 290, 9);
			} else {
				menu_bup_draw(app, 342, -300, chr_idx, 0, 0, 100 );
			}
			view_x = KEY_DIR_MENU;
			view_y = 80;
			window_draw(app, view_x, view_y, 484, 76, 1, 11, 100);
			menu_title_draw(app, KEY_DIR_4, 0, null, 486);
			__setColor(app, 0xffffff);
			setShadowColor(app, 0x000000);
			drawString_sub(app, get_chr_name(app, chr_idx), view_x + KEY_DIR_ANA_ALL + KEY_DIR_SC_UP, view_y + KEY_DIR_10, 8);
			if (chr_idx <= 3) {
				draw_button(app, view_x + 270 + KEY_DIR_SC_UP, view_y + 14, 148, KEY_DIR_SHARP, KEY_DIR_2, KEY_DIR_5, (app.selSys == 0 && app.selOpt == 0 && app.selGrp == 0), 100 );
				__setColor(app, 0x2c2113);
				// The focused label turns yellow only while sys_save[KEY_DIR_17] is set; otherwise
				// it keeps the dark button colour.
				if (app.selGrp == 0 && app.selSys == 0 && app.selOpt == 0 && app.sys_save[KEY_DIR_17] != 0) {
					__setColor(app, 0xffff00);
				}
				drawString_sub(app, "名前変更", view_x + 270 + 74 + KEY_DIR_SC_UP, view_y + 14 + KEY_DIR_SC_UP, 9);
				__setColor(app, 0xffffff);
			}
			view_x = KEY_DIR_MENU;	view_y = 80 + 82;
			window_draw(app, KEY_DIR_MENU, 80 + 82, 484, 374, 1, 11, 100);
			setFont(0, KEY_DIR_5);
			drawString_sub(app, "Lv.", view_x + KEY_DIR_ANA_ALL, view_y + 14, 8);
			// Levels are stored zero-based and shown plus one, so stored 0 reads Lv.1.
			draw_kazu_str_sub(app, app.scr_hensu[738 + chr_idx] + 1, 1, view_x + 110, view_y + 14, 0, 8, 12);
			drawString_sub(app, "Next EXP", view_x + 220 + KEY_DIR_SC_UP, view_y + 18, 8);
			// From stored level 98 (shown 99) there is no next value, so minus_draw_str draws in
			// place of the number that sint_get reads from the pair at 746 + chr_idx*2.
			if (app.scr_hensu[738 + chr_idx] < 98) {
				draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 746 + chr_idx * 2), 1, view_x + 390 + KEY_DIR_SC_UP, view_y + 18, 0, 8, 12);
			} else {
				minus_draw_str(app, view_x + 390 + KEY_DIR_SC_UP, view_y + 18, 0x07, 0, 8, 12);
			}
			// chr_para_get indices 6/8 are current/maximum HP and 7/9 current/maximum MP, as the
			// numbers drawn below pair them.
			stat_gage_draw3(app, chr_para_get(app, chr_idx, 6), chr_para_get(app, chr_idx, 8), view_x + KEY_DIR_28 - KEY_DIR_SC_UP, view_y + USER_KEY_BUTTON_MAX, 0, 184, KEY_DIR_2);
			stat_gage_draw3(app, chr_para_get(app, chr_idx, 7), chr_para_get(app, chr_idx, 9), view_x + KEY_DIR_28 + KEY_DIR_SC_UP + 184 + 8, view_y + USER_KEY_BUTTON_MAX, 1, 184, KEY_DIR_2);
			drawString_sub(app, "HP",	view_x + 60 - KEY_DIR_SC_UP, view_y + KEY_DIR_30, 8);
			draw_kazu_str_sub(app, chr_para_get(app, chr_idx, 6), 1, view_x + 146 - KEY_DIR_SC_UP, view_y + KEY_DIR_30, 0, 8, 12);
			drawString_sub(app, "/", view_x + 146 + KEY_DIR_2 - KEY_DIR_SC_UP, view_y + KEY_DIR_30, 8);
			draw_kazu_str_sub(app, chr_para_get(app, chr_idx, 8), 1, view_x + 206 - KEY_DIR_SC_UP, view_y + KEY_DIR_30, 0, 8, 12);
			drawString_sub(app, "MP", view_x + 60 + 192 + KEY_DIR_SC_UP, view_y + KEY_DIR_30, 8);
			draw_kazu_str_sub(app, chr_para_get(app, chr_idx, 7), 1, view_x + 146 + 192 + KEY_DIR_SC_UP, view_y + KEY_DIR_30, 0, 8, 12);
			drawString_sub(app, "/", view_x + 146 + 192 + KEY_DIR_2 + KEY_DIR_SC_UP, view_y + KEY_DIR_30, 8);
			draw_kazu_str_sub(app, chr_para_get(app, chr_idx, 9), 1, view_x + 206 + 192 + KEY_DIR_SC_UP, view_y + KEY_DIR_30, 0, 8, 12);
			setFont(0, KEY_DIR_4);
			string[] wk_tbl1 = new string[6]{"ATK", "DEF", "STR", "VIT", "INT", "SPD"};
			int[] stat_para_tbl = new int[6]{chr_para_get(app, chr_idx, 0), chr_para_get(app, chr_idx, 1), chr_para_get(app, chr_idx, 2), chr_para_get(app, chr_idx, 3), chr_para_get(app, chr_idx, 4), chr_para_get(app, chr_idx, 5)};
			for (var n = 0; n < 6; n++) {
				// Two rows by three columns: n/2 picks a column 114 pixels wide and n%2 picks a
				// row. For example, n = 3 (VIT) lands in column 1, row 1.
				drawString_sub(app, wk_tbl1[n],	KEY_DIR_30 + view_x + KEY_DIR_30 - KEY_DIR_SC_UP + 114 * (n / 2), view_y + 94 + KEY_DIR_16 * (n % 2), 8);
				draw_kazu_str_sub(app, stat_para_tbl[n], 1, KEY_DIR_30 + view_x + KEY_DIR_30 - KEY_DIR_SC_UP + 114 * (n / 2 + 1) - KEY_DIR_30, view_y + 96 + KEY_DIR_16 * (n % 2), 0, 8, 11);
			}
			
			for (var n = 0 ; n < 4 ; n++) {
				draw_soubi(app, chr_idx, n, view_x + 6, view_y + 147 + n * KEY_DIR_MOVE, 1);
			}

			setFont(0, KEY_DIR_6);
			drawString_sub(app, "スキル LV", view_x + 310, view_y + 168 + 60, 8);
			setFont(0, KEY_DIR_4);
			view_y += 214;
			// Three skill tracks per character, stored with a stride of 8 (one entry per
			// character), so track n of chr_idx is at base + chr_idx + n*8.
			for (var n = 0 ; n < 3 ; n++) {
				draw_ptn_sub(app, 514 + n, view_x + 320 - 8, view_y + KEY_DIR_30, 50, 50, 0);
				draw_kazu_str_sub(app, app.scr_hensu[896 + chr_idx + n * 8]+1, 1, view_x + 310 + KEY_DIR_28, view_y + KEY_DIR_30 + 3, 0, 8, 11);
				drawString_sub(app, "Next", view_x + 370, view_y + KEY_DIR_MENU, 8);
				// Next = ply_next_skill_lv[stored level] minus the skill points at 426 + chr_idx +
				// n*8. For stored level 4 with 32 points, 50 - 32 shows 18. Shown level 99 gets
				// minus_draw_str instead.
				if (app.scr_hensu[896 + chr_idx + n * 8]+1 < 99) {
					draw_kazu_str_sub(app, ply_next_skill_lv[app.scr_hensu[896 + chr_idx + n * 8]] - app.scr_hensu[426 + chr_idx + n * 8], 1, view_x + 380 + 72, view_y + KEY_DIR_MENU, 0, 8, 11);
				} else {
					minus_draw_str(app, view_x + 380 + 72, view_y + KEY_DIR_MENU, 0x04, 0, 8, 11);
				}
				view_y += KEY_DIR_24;
			}

			setFont(0, KEY_DIR_6);

			view_x = 0; view_y = 0;
			// The bottom skill button is the selSys 1 entry of the same selection that holds the
			// rename button as selSys 0.
			draw_button(app, view_x + 202, view_y + 540, 148, KEY_DIR_SHARP, KEY_DIR_2, KEY_DIR_6, (app.selSys == 1 && app.selOpt == 0 && app.selGrp == 0), 100 );
			__setColor(app, 0x2c2113);
			if (app.selGrp == 0 && app.selSys == 1 && app.selOpt == 0 && app.sys_save[KEY_DIR_17] != 0) {
				__setColor(app, 0xffff00);
			}
			// Subtracting the font size from the button height and halving it centres the text
			// vertically in the button.
			drawString_sub(app, "スキル", view_x + 202 + 74, view_y + 540 + (KEY_DIR_SHARP - font_size) / 2, 9);
			__setColor(app, 0xffffff);

			if (app.selGrp == 2) {
				// Dims the whole 960x640 screen before the name-entry window is drawn over the
				// status layout.
				fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
				// windowを使いたいので二重描画
			    NameInput.Enabled = true;

                draw_ptn( app, 1297, 146, 140 );

				__setColor(app, 0x00ff00);
				setFont(0, KEY_DIR_4);
				drawString_sub(app, "(絵文字や一部の漢字は使用できない場合があります。)", 480, view_y + 345 + 64, 9 );
				drawString_sub(app, "＊最大５文字まで入力できます。", 480, view_y + 318 + 64, 9 );
				setFont(0, KEY_DIR_18);
				
				__setColor(app, 0xffffff);
				// The frame around the input field shows only when selPos 1 has focus in key mode.
				if (app.sys_save[KEY_DIR_17] != 0 && app.selPos == 1) {
                    window_draw(app, 349, 220, 257, 76, 16, 0, 100);
				}
				// When CheckString accepts the entered text, a prompt and a live confirm button
				// are shown. Otherwise an error line is shown and the button is drawn with 50
				// instead of 100 and never turns yellow.
				if( CheckString( NameInput.text ) ){
					__setColor(app, 0xffffff);
					drawString_sub( app, "名前を入力してください", 480, view_y + 176, 9 );
					draw_button(app, 390, view_y + 390 - 84, 180, 57, 16, KEY_DIR_7, app.selPos == 0, 100 );
					__setColor(app, 0x2c2113);
					if (app.sys_save[KEY_DIR_17] != 0 && app.selPos == 0) {
						__setColor(app, 0xffff00);
					}
					drawString_sub( app, "決定", 480, view_y + 390 - 84 + 12, 9 );
					__setColor(app, 0xffffff);
				}  else {
					__setColor(app, 0xffffff);
					drawString_sub( app, "使用できない文字が含まれています", 480, view_y + 176, 9 );
					draw_button(app, 390, view_y + 390 - 84, 180, 57, 16, KEY_DIR_7, app.selPos == 0, 50 );
					__setColor(app, 0x2c2113);
					drawString_sub( app, "決定", 480, view_y + 390 - 84 + 12, 9 );
					__setColor(app, 0xffffff);
				}
			}
		} else if (app.selGrp == 1) {
			// Page 1 of this layout is the skill view for the same character.
			chr_skill_draw(app, 4);
			menu_title_draw(app, KEY_DIR_4, 0, null, 486);
		}
	}

	/// <summary>
	/// Back key: from page 0 it closes the screen, deleting image 79 and clearing
	/// sub_cock_draw_cancel_flg. From page 1 or the rename overlay it returns to page 0, and
	/// leaving the overlay also deletes NameInput.
	/// </summary>
	private void menu_stat_ret(GameLib app) {
		if (app.selGrp == 0) {
			image_delete(app, 79);
			app.sub_cock_draw_cancel_flg = 0;
			app.menu_title = "メニュー";
			kill_menu();
		} else if (app.selGrp == 1) {
			app.selGrp = 0;
		} else if (app.selGrp == 2) {
			app.selGrp = 0;
			NameInput.Delete();
		}
	}

	/// <summary>
	/// Opens the uGUI status menu. One CharaStatus is built per party slot from 0 to player_num_get
	/// - 1, using the character index at scr_hensu[269 + slot]. The uGUI handlers are then pushed
	/// with the status draw below.
	/// </summary>
	private void menu_status_init(GameLib app)
	{
		menu_flick_init( app );
		GrowthBoardInit(app);

		uGUI.uGUIObject.Create<uGUI.uGUIMenu>(PrefabData.uGUIMenu);
		// KeyMode is true when sys_save[KEY_DIR_17] is 0.
		uGUI.uGUIMenu.KeyMode = app.sys_save[KEY_DIR_17] == 0;
		uGUI.uGUIMenu.Chara = Enumerable.Range(0, this.player_num_get(app)).Select(x => new CharaStatus(app.scr_hensu[269 + x])).ToList();
		uGUI.uGUIMenu.ChangeMenu(MenuID.Status_TOP);

		add_menu(new Delegate(menu_uGUIMenu_ctrl), new Delegate(this.menu_status_draw), new Delegate(this.menu_uGUIMenu_ret));
	}

	/// <summary>
	/// Draws no content of its own: twice it flushes pending 2D requests, reinitialises the layer
	/// at the camera zoom and draws a blank string.
	/// </summary>
	private void menu_status_draw(GameLib app)
	{
		req_flush(1);
		g2d_req_init(layer_zoom[cam_layer], -1);
		drawString_sub(app, "  ", 0, 0, 9);
		req_flush(1);
		g2d_req_init(layer_zoom[cam_layer], -1);
		drawString_sub(app, "  ", 0, 0, 9);
	}

	/// <summary>
	/// Starts on party slot 0 and page 0, with the page focused (selOptSta 1).
	/// </summary>
	private void menu_stat_init(GameLib app, int dmy) {
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.show_chr_sel = 1;
		app.show_chr = 0;
		int chr_idx = app.scr_hensu[269 + app.show_chr];
		app.selGrp = 0;
		app.selSys = 0;
		app.selOpt = 0;
		app.selOptSta = 1;
		// genCnt is the current second's last digit minus one, wrapped into 0-9. At second 30 it
		// gives -1, then 9, so the draw first advances genFlg at second 39.
		app.genCnt = DateTime.Now.Second % 10 - 1;
		if ( app.genCnt < 0 ) {
			app.genCnt += 10;
		}
		app.genFlg = 0;
		sel_ctrl_init(app, 0, app.selSys, 1);
        // Stays set while the screen is open; both ret methods clear it.
        app.sub_cock_draw_cancel_flg = 1;
		menu_stat_img_set(app, chr_idx);
		app.menu_title = "ステータス";
		menu_flick_init(app);
		page_window_touch_init( app );
		// The two-argument overloads receive a dummy int.
		add_menu(new Delegate(menu_stat_ctrl), new Delegate(this.menu_stat_draw), new Delegate(this.menu_stat_ret));
	}

	private void menu_stat_ctrl(GameLib app, int dmy) {
		int wk;
		int sys_sel_result = 0;
		int try_change = 0;
		if (app.scr_hensu[305] == 1) {		// バトルリザルト
			return ;
		}
		int pre_show_chr = app.show_chr;
		// Shortcut taps count only while none of the held bits in 0x04C9 is down.
		if ((app.joyCnt & 0x04C9L) == 0) {
			if ((app.joyTrg & 0x1C00000L) != 0) {
				// get_sc_key_idx turns the shortcut bit into a key index, and minus 8 gives the
				// selSys value. sys_sel_result 1 later opens the skill list as if select were
				// pressed, provided no flick is running.
				wk = (int)get_sc_key_idx(app.joyTrg & 0x1C00000L) - 8;
				app.selSys = wk;
				sel_ctrl_init(app, 0, app.selSys, 1);
				sys_sel_result = 1;
				app.selOptSta = 1;
			} else if ((app.joyTrg & 0x3E0000L) != 0) {
				// Minus 3 gives a party slot. Only a different slot counts, and sys_sel_result 2
				// lets the portrait-row block below run this frame even while the page has focus.
				wk = (int)get_sc_key_idx(app.joyTrg & 0x3E0000L) - 3;
				if (wk != app.show_chr) {
					app.show_chr = (sbyte)wk;
					sys_sel_result = 2;
				}
				app.selOptSta = 1;
			}
		}
		// selOptSta 0 means the portrait row has focus.
		if (app.selOptSta == 0 || sys_sel_result == 2) {
			if ((app.joyTrg & 0x80L) != 0) {
				app.show_chr--;
				// Left wraps around: from slot 0 with player_max 4, show_chr becomes -1 and then 4
				// + (-1) = 3.
				if (app.show_chr < 0) {
					app.show_chr = (sbyte)(app.player_max + app.show_chr);
				}
			} else if ((app.joyTrg & 0x40L) != 0) {
				app.show_chr++;
				if (app.show_chr >= app.player_max) {
					app.show_chr = 0;
				}
			} else 
			if ((app.joyTrg & 0x01L) != 0) {
				// Keys 0x01 and 0x08 hand focus back to the page, with selSys reset to 0.
				snd_req_sub(app, KEY_DIR_10, 1);
				app.selOptSta = 1;
				app.selSys = 0;
				sel_ctrl_init(app, 0, app.selSys, 1);
			} else if ((app.joyTrg & 0x08L) != 0) {
				snd_req_sub(app, KEY_DIR_10, 1);
				app.selOptSta = 1;
				app.selSys = 0;
				sel_ctrl_init(app, 0, app.selSys, 1);
			}
			// Comparing with the slot saved on entry catches both arrow keys and portrait taps.
			// The portrait reload and the flick and touch resets then follow the new character.
			if (pre_show_chr != app.show_chr) {
				snd_req_sub(app, KEY_DIR_10, 1);
				int chr_idx = app.scr_hensu[269 + app.show_chr];
				app.selOpt 		= 0;

				menu_stat_img_set(app, chr_idx);
				menu_flick_init( app );
				page_window_touch_init( app );
			}
		} else {
			// Two pages: 0 shows stats and 1 shows the profile.
			int selMax = 2;
			int flickRet;
			// A result of 0 means no flick. Results 2 and 3 jump to page 0 and to the last page.
			// Any nonzero result skips the key handling below.
			flickRet = menu_flick_chk( app, app.selGrp, selMax-1 );
			if( flickRet == 0 ){
				// The tapped page tab is reported 1-based. Tapping the current tab only resets the
				// touch state.
				flickRet = page_window_touch_ctrl( app, 480, KEY_DIR_4, KEY_DIR_14, KEY_DIR_22, selMax, app.selGrp, 1 );
				if( flickRet > 0 ){
					if ( flickRet-1 != app.selGrp ){
						snd_req_sub( app, KEY_DIR_11, 1 );
						menu_flick_set( app, flickRet-1, app.selGrp, 1, 0, 1 );
					}else{
						page_window_touch_init( app );
					}
				}
			}else if ( flickRet == 2 ){
				menu_flick_set( app, 0, app.selGrp, 1, 1, 1 );
			}else if ( flickRet == 3 ){
				menu_flick_set( app, selMax-1, app.selGrp, 1, 1, 1 );
			}
			if ( flickRet == 0 ) {
				// Select, or a selSys shortcut taken above, opens the skill list.
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || sys_sel_result == 1) {
					snd_req_sub(app, KEY_DIR_11, 1);
					menu_stat_skill_init(app);
					try_change = 1;
				} else {
					wk = app.selSys;
					app.selSys = sel_ctrl(app);
					// Keys 0x08 and 0x01 clear selOptSta and so move focus to the portrait row.
					if ((app.joyTrg & 0x08L) != 0) {
						snd_req_sub(app, KEY_DIR_10, 1);
						app.selOptSta = 0;
					} else if ((app.joyTrg & 0x01L) != 0) {
						snd_req_sub(app, KEY_DIR_10, 1);
						app.selOptSta = 0;
					} else if ((app.joyCnt & 0x80L) != 0 || (app.joyTrg & _KEY_DIR_SC_UP) != 0) {
						snd_req_sub(app, KEY_DIR_10, 1);
						if (app.selGrp > 0) {
							app.menu_pos_add_x = 0;
							app.menu_pos_spd_x = 1;
						} else {
							menu_flick_set( app, selMax-1, app.selGrp, 1, 1, 1 );
						}
					} else if ((app.joyCnt & 0x40L) != 0 || (app.joyTrg & _KEY_DIR_SC_DN) != 0) {
						snd_req_sub(app, KEY_DIR_10, 1);
						// Down mirrors up: speed -1 below the last page, and a wrap to page 0 from
						// the last page.
						if (app.selGrp <  selMax-1) {
							app.menu_pos_add_x = 0;
							app.menu_pos_spd_x = -1;
						} else {
							menu_flick_set( app, 0, app.selGrp, 1, 1, 1 );
						}
					}
				}
			}
			// Runs every frame. If it reports a result while a jump target is pending, selGrp
			// takes that target and the target is cleared to -1.
			flickRet = menu_flick_ctrl( app, ref app.selGrp, 1 );
			if( flickRet != 0 ){
				if( app.menu_flick_jump_idx >= 0 ){
					app.selGrp = app.menu_flick_jump_idx;
					app.menu_flick_jump_idx = -1;
				}
			}
		}
 	}

	/// <summary>
	/// Draws the page tabs, portrait, name, one button, the party portrait row and the current
	/// page. While menu_pos_add_x is nonzero, a second page is drawn 960 pixels away. The side
	/// arrows follow while the page has focus.
	/// </summary>
	private void menu_stat_draw(GameLib app, int dmy) {
		int tmp, tmp2;
		int x, y;
		int p;
		int list_num = 1;
		int add_dir = 1;
		int ptn_zoom = 100;
		int stat_val;
		int ptn_x = 0, ptn_y = 0;
	
		// For STR, VIT, INT and SPD in that order, the three scr_hensu bases whose entries at base
		// + chr_idx are summed into the shown value.
		int[][] @base = new int[4][]{new int[3]{474,562,936},new int[3]{490,570,944},new int[3]{498,586,960},new int[3]{506,578,952}};
		// Portrait offsets by chr_idx; the five rows cover chr_idx 0-4.
		int[,] view_tbl = new int[5,2]{{0,0},{-45,0},{-32,-2},{0,-90},{46,0}};
		string[] wk_tbl1 = new string[4]{"ＳＴＲ", "ＶＩＴ", "ＩＮＴ", "ＳＰＤ"};
		int[] col_adr = new int[3]{0xfffc00,0xff8caf,0x00fff0};

        // A single button: pattern 0, with -1 meaning no sub pattern.
        int[] has_item = new int[] { 0 };
        int[] has_item_sub = new int[] { -1 };

		int chr_idx = app.scr_hensu[269 + app.show_chr];
		// Here tmp 2 is the page count passed to page_window_draw.
		tmp = 2;
		
		if ( app.menu_flick_jump_idx >= 0 ){
			page_window_draw( app, 480,	KEY_DIR_4, KEY_DIR_14, KEY_DIR_22, tmp, app.menu_flick_jump_idx, 0, 960, 1 );
		}else{
			page_window_draw( app, 480,	KEY_DIR_4, KEY_DIR_14, KEY_DIR_22, tmp, app.selGrp, app.menu_pos_add_x, 960, 1 );
		}


		// Checked every frame, but genCnt moves once it matches, so genFlg steps through 0-3 about
		// every nine seconds. At second 39 with genCnt 9, genCnt becomes 8 and the next step comes
		// at second 48.
		if ( DateTime.Now.Second % 10 == app.genCnt ) {
			app.genFlg++;
			if ( app.genFlg > 3 ) {
				app.genFlg = 0;
			}
			app.genCnt = DateTime.Now.Second % 10 - 1;
			if ( app.genCnt < 0 ) {
				app.genCnt += 10;
			}
		}


		p = chr_idx;
		if (menu_stat_img_set_flg != 0) {
			__setColor(app, 0xffffff);
			setHutiColor(app, 0x000000);
			drawString_sub(app, "Ｎｏｗ Ｌｏａｄｉｎｇ", 664, 300, 9);
		}else{
			tmp = 0;			// 0 = 通常	1 = 戦闘不能	2 = ダメージ	3 = 特殊	4 = 勝利
			menu_bup_draw( app, 432 + view_tbl[chr_idx, 0], 8 + view_tbl[chr_idx, 1], p, app.genFlg, tmp, 100 );
		}

		x = y = 0;
		int dmy_x = 0, dmy_y = 0;
		// The drag area spans the whole screen, shifted by the screen origin.
		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
		setFont(0, KEY_DIR_16);
		__setColor(app, 0xffffff);
		setShadowColor(app, 0x000000);
		drawString_sub(app, get_chr_name(app, chr_idx), 199, 72 - 60 + 10, 9);
		for (var n = 0 ; n < 1 ; n++) {
			ptn_x = 868;
			ptn_y = 46 + n * 70;
			tmp = 100;
			ptn_zoom = 100;
			int c;
			c = 0;
			tmp2 = 0;
			
			if ((n == app.selSys && app.selOptSta != 0) && app.sys_save[KEY_DIR_17] != 0) {
				tmp = icade_col_par_get( );
			}
			
			// While the button's key is held, the pattern shrinks to KEY_ALL_WORK_IDX percent and
			// is offset to stay centred. A width of 80 at 90 percent gives c = (80 - 72)/2 = 4.
			if( ( app.joy & key_idx_flg_tbl[KEY_DIR_8+n] ) != 0 ){		// _KEY_DIR_BUTTON + n
				ptn_zoom = KEY_ALL_WORK_IDX;
				stat_val = get_ptn_width( app, has_item[n] );
				tmp2 = get_ptn_height( app, has_item[n] );
				c = (stat_val-stat_val*ptn_zoom/100)/2;
				tmp2 = (tmp2-tmp2*ptn_zoom/100)/2;
			}
			draw_ptn_sub2( app, has_item[n], ptn_x + c, ptn_y + tmp2, ptn_zoom, ptn_zoom, 0, 100, tmp, 0, 0, 0, 0, 0, 0);
			if ( has_item_sub[n] != -1 ) {
				draw_ptn_sub2( app, has_item_sub[n], ptn_x + c + 6, ptn_y + tmp2 + 50, ptn_zoom, ptn_zoom, 0, 100, tmp, 0, 0, 0, 0, 0, 0);
			}
			// The touch area keeps the full pattern size whatever the zoom.
			sys_key_req( KEY_DIR_8 + n, ptn_x, ptn_y, get_ptn_width( app, has_item[n] ),get_ptn_height( app, has_item[n] ), 1, 2 );
		}
		for (var n = 0 ; n < app.player_max ; n++) {
			// Slots are 90 pixels apart with their left edges balanced around x 190. For
			// player_max 4 they sit at 55, 145, 235 and 325.
			ptn_x = 190 - (app.player_max - 1) * 45 + n * 90;
			ptn_y = 564;
			tmp = 0;
			// Highlight mode 2 applies only while the portrait row has focus and
			// sys_save[KEY_DIR_17] is set.
			if (n == app.show_chr && app.selOptSta == 0 && app.sys_save[KEY_DIR_17] != 0) {
				tmp = 2;
			} else {
				tmp = 0;
			}
			menu_bup_draw_sub(app, ptn_x, ptn_y, app.scr_hensu[269 + n], 0, 0, tmp, 0, -1);
			sys_key_req( KEY_DIR_3 + n, ptn_x, ptn_y, 90, 66, 1, 2 );
			if (n == app.show_chr) {
				window_draw(app, ptn_x, ptn_y, 90, 66, 256, 11, 100);
			}
		}
		// During a scroll both pages go into a reinitialised layer region with clipping off, and x
		// and y are shifted by the negated region origin.
		if ( app.menu_pos_add_x != 0 ){
			list_num = 2;
			req_flush(1);
			g2d_req_init( layer_zoom[cam_layer], 26 + screen_ofx, -screen_ofy - (screen_height - bk_screen_height), 400, 640, 200, 320, -1 );
			clip_enable_flg = false;
			x -= 26 + screen_ofx;
			y -= screen_ofy;
		}

		p = app.selGrp;
		for (var n = 0 ; n < list_num ; n++) {
			dmy_x = x + 56 + app.menu_pos_add_x;
			// While scrolling right (positive offset), the second page is the previous one at
			// -960; otherwise it is the next one at +960. A pending jump target replaces it.
			if( n != 0 && app.menu_pos_add_x > 0 ){
				add_dir = -1;
			}
			if( app.menu_flick_jump_idx >= 0 && n > 0 ){
				p = app.menu_flick_jump_idx;
			}else{
				p += n * add_dir;
			}
			dmy_x += 960 * (n * add_dir);
			dmy_y = y;
			if (p == 0) {
				drawString_sub(app, "ＬＶ", dmy_x + 4, dmy_y + 161 - 60, 8);
				drawString_sub(app, "ＮＥＸＴ", dmy_x + 8, dmy_y + 161 + 40 - 60, 8);
				draw_kazu_str_sub(app, app.scr_hensu[738 + chr_idx] + 1, 1, dmy_x + 266, dmy_y + 161 - 60, 1, 8, 22);
				if (app.scr_hensu[738 + chr_idx] < 98) {
					draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 746 + chr_idx * 2), 1, dmy_x + 266, dmy_y + 161 + 40 - 60, 1, 8, 22);
				} else {
					minus_draw_str(app, dmy_x + 266, dmy_y + 161 + 40 - 60, 0x07, 1, 8, 22);
				}
				drawString_sub(app, "ＨＰ", dmy_x + 8, dmy_y + 161 + 80 - 60, 8);
				tmp2 = chr_para_get(app, chr_idx, 8);
				tmp = 0xffffff;
				// HP turns red when current HP is below a fifth of the maximum by integer
				// division: with a maximum of 500, current values of 99 or less.
				if (tmp2 / 5 > chr_para_get(app, chr_idx, 6)) {
					tmp = 0xff432e;
				}
				__setColor(app, tmp);
				stat_gage_draw(app, chr_para_get(app, chr_idx, 6), tmp2, dmy_x + 177 + 20, dmy_y + 161 + 105 - 60, 0);
				draw_kazu_str_sub(app, chr_para_get(app, chr_idx, 6), 1, dmy_x + 266, dmy_y + 161 + 80 - 60, 1, 8, 22);
				__setColor(app, 0xffffff);
				for (var i = 0 ; i < 4 ; i++) {
					drawString_sub(app, wk_tbl1[i], dmy_x + 8, dmy_y + 161 + 200 + i * 40 - 60, 8);
					// Each summed stat is capped at 999 for display.
					tmp = app.scr_hensu[@base[i][0] + chr_idx] + app.scr_hensu[@base[i][1] + chr_idx] + app.scr_hensu[@base[i][2] + chr_idx];
					if (tmp > 999) {
						tmp = 999;
					}
					draw_kazu_str_sub(app, tmp, 1, dmy_x + 266, dmy_y + 161 + 200 + i * 40 - 60, 1, 8, 22);
				}
				drawString_sub(app, "ＡＴＫ", dmy_x + 8, dmy_y + 161 + 360 - 60, 8);
				tmp = get_equ_wep_atk(app, chr_idx, 0);
				draw_kazu_str_sub(app, tmp, 1, dmy_x + 266, dmy_y + 161 + 360 - 60, 1, 8, 22);
				drawString_sub(app, "ＤＥＦ", dmy_x + 8, dmy_y + 161 + 400 - 60, 8);
				// DEF adds four scr_hensu entries for the character.
				tmp = app.scr_hensu[490 + chr_idx] + app.scr_hensu[570 + chr_idx] + app.scr_hensu[944 + chr_idx] + app.scr_hensu[976 + chr_idx];
				// Values from 220 upward index amr_def_tbl from 0, so 223 adds entry 3; lower
				// values add nothing.
				if (app.scr_hensu[522 + chr_idx] >= 220) {
					tmp += amr_def_tbl[app.scr_hensu[522 + chr_idx] - 220];
				}
				draw_kazu_str_sub(app, tmp, 1, dmy_x + 266, dmy_y + 161 + 400 - 60, 1, 8, 22);
			} else if (p == 1) {
				drawString_sub(app, "身長", dmy_x + 8, dmy_y + 211 - 60 + 10, 8);
				drawString_sub(app, personal_data[chr_idx, 3] + "ｃｍ",	dmy_x + 8 + 81, dmy_y + 211 - 60 + 10, 8);
				drawString_sub(app, "体重", dmy_x + 8, dmy_y + 211 + 40 - 60 + 10, 8);
				drawString_sub(app, personal_data[chr_idx, 4], dmy_x + 8 + 81, dmy_y + 211 + 40 - 60 + 10, 8);
				for (var i = 0; i < 3; i++) {
					__setColor(app, col_adr[i]);
					drawString_sub(app, personal_data_idx[i], dmy_x + 8, dmy_y + 343 + i * 88 - 60, 8);
					__setColor(app, 0xffffff);
					// Each profile text passes through get_quest_setumei_chg before drawing.
					// Blocks are 88 pixels apart, with the text 44 below its label.
					drawString_sub(app, get_quest_setumei_chg(app, personal_data[chr_idx, i]), dmy_x + 8, dmy_y + 343 + 44 + i * 88 - 60, 8);
				}
			} 
		}
		setFont(0, KEY_DIR_10);
		// Restores the normal layer and clipping after a scroll frame.
		if ( app.menu_pos_add_x != 0 ){
			req_flush(1);

			g2d_req_init( layer_zoom[cam_layer], -1 );
			clip_enable_flg = true;
		}
		if ( app.selOptSta != 0 ){
			// The arrows bob outward by (sysTim/4)%4, 0-3 pixels, stepping every four ticks. Their
			// touch areas send KEY_DIR_SC_UP and KEY_DIR_SC_DN, which the ctrl treats as page up
			// and down.
			draw_ptn_sub2(app, 72, 10 - (app.sysTim / 4) % (4), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);	// 表示(L)
			sys_key_req( KEY_DIR_SC_UP, 10, 290, 50, 60, 1, 2 );
			draw_ptn_sub2(app, 73, 900 + (app.sysTim / 4) % (4), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);	// 表示(R)
			sys_key_req( KEY_DIR_SC_DN, 895, 290, 50, 60, 1, 2 );
		}
	}





	/// <summary>
	/// Clears the status-only selection state and restores the main-menu selection at selMnu
	/// through sel_ctrl_sub_init. It then deletes image 4, sets the title and pops this menu.
	/// </summary>
	private void menu_stat_ret(GameLib app, int dmy) {
		app.sftKeyChg2 = 0;
		app.selOpt = 0;
		app.show_chr_sel = 0;
		sel_ctrl_sub_init(app, 2, app.selMnu, 12, 6, 1);
		image_delete(app, 4);
        app.sub_cock_draw_cancel_flg = 0;
		app.genFlg = 0;
		app.menu_title = "MENU";
		kill_menu();
	}

	// The skills the shown member has learned (the list of selSys 0), opened from the skill equip
	// screen; skill_equ_flg takes back there (menu_stat_skill_ret).
	private void menu_skill_init(GameLib app) {
		// selSys 0 picks the character's own list, so menu_stat_skill_init saves no item state.
		app.selSys = 0;
		menu_stat_skill_init(app);
	}

	/// <summary>
	/// Builds the skill list and pushes the skill handlers. For selSys 0 the list comes from the
	/// character. For selSys 1 or 3 and above it comes from the held item's skill table. For selSys
	/// 2 neither branch runs, so the list stays empty.
	/// </summary>
	private void menu_stat_skill_init(GameLib app) {
		// Item cursor, the old selEqu and the held item id are saved before selEqu is overwritten
		// below, so the item view can be restored later.
		if (app.selSys == 1 || app.selSys >= 3) {
			app.itemIdxKeep		= app.itemIdx;
			app.itemIdxStaKeep	= app.itemIdxSta;

			app.bcombo_work_bk[0]  = app.selEqu;
			app.bcombo_work_bk[1]  = app.have_item_list[app.itemIdxKeep];
		}
		app.itemIdx    		= 0;
		app.itemIdxSta 		= 0;
		app.have_item_list_max = 0;
		app.selUse     		= 0;
		app.selPos     		= 1;
		// selEqu keeps the page the status screen was on, and selOpt takes the shown party slot.
		app.selEqu 			= app.selGrp;
		app.selGrp 			= 0;
		app.selOpt 			= app.show_chr;
        app.bcombo_list_show = 0;
        app.menu_title = "魔法・スキル";
        menu_flick_init(app);
        page_window_touch_init( app );
		// selPos ends at 0 unless the list gets entries, in which case it is set to 1 below.
		app.selPos			= 0;
		if (app.selSys == 0) {
			//アビリティは全員対応だからチェックしない
			use_zoku_set(app, app.scr_hensu[269 + app.show_chr], 1);
			use_skill_list_set(app, 0, app.scr_hensu[269 + app.show_chr], 4);
			sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
		} else if (app.selSys == 1 || app.selSys >= 3) {
			int scr_idx;
			int max;
			int wep_flg = 0;
			int skl_flg = 0;
			int itemDefIdx = app.bcombo_work_bk[1];
			// Item ids start at 300 in ace_use_skill_type_tbl. Each row holds triples of source,
			// required skill_data_tbl[6] value, and skill type.
			max = ace_use_skill_type_tbl[itemDefIdx - 300].Length / 3;
			for (var n = 0 ; n < max; n++) {
				// Source 0 scans the skill range of the item's category, item_dat_tbl[item][1];
				// each match is listed and sets wep_flg.
				if (ace_use_skill_type_tbl[itemDefIdx - 300][n * 3 + 0] == 0) {
					for (scr_idx = skl_start_tbl[item_dat_tbl[itemDefIdx][1]] ; scr_idx < skl_start_tbl[item_dat_tbl[itemDefIdx][1]] + skl_max_tbl[item_dat_tbl[itemDefIdx][1]]; scr_idx++) {
						if (skill_type_tbl[scr_idx] == ace_use_skill_type_tbl[itemDefIdx - 300][n * 3 + 2]
						&& skill_data_tbl[scr_idx][6] == ace_use_skill_type_tbl[itemDefIdx - 300][n * 3 + 1]) {
							app.have_item_list[app.have_item_list_max++] = (short)scr_idx;
							wep_flg = 1;
						}
					}
				} else if (ace_use_skill_type_tbl[itemDefIdx - 300][n * 3 + 0] == 1) {
					// Source 1 scans the character's own range at skl_start_tbl[4 + character].
					for (scr_idx = skl_start_tbl[4 + app.scr_hensu[269 + app.show_chr]]; scr_idx < skl_start_tbl[4 + app.scr_hensu[269 + app.show_chr]] + skl_max_tbl[4 + app.scr_hensu[269 + app.show_chr]]; scr_idx++) {
						if (skill_type_tbl[scr_idx] == ace_use_skill_type_tbl[itemDefIdx - 300][n * 3 + 2]
						&& skill_data_tbl[scr_idx][6] == ace_use_skill_type_tbl[itemDefIdx - 300][n * 3 + 1]) {
							// Character matches are listed only while no weapon match exists yet.
							// For triples {0,…} then {1,…}, the second adds entries only if the
							// first found none.
							if (wep_flg == 0) {
							app.have_item_list[app.have_item_list_max++] = (short)scr_idx;
							}
							skl_flg = 1;
						}
					}
				}
			}
			// The category list gets the item's category and/or 4, depending on which sources
			// matched.
			app.use_zoku_max = 0;
			if (wep_flg != 0) {
				app.use_zoku_tbl[app.use_zoku_max++] = (short)item_dat_tbl[itemDefIdx][1];
			}
			if (skl_flg != 0) {
				app.use_zoku_tbl[app.use_zoku_max++] = 4;
			}
		}

		if (app.have_item_list_max > 0) {
			app.selPos = 1;
		}
		add_menu(new Delegate(menu_stat_skill_ctrl), new Delegate(this.menu_stat_skill_draw), new Delegate(this.menu_stat_skill_ret));
	}
}
