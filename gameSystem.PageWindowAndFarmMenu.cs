/*
 * Draws skill entries and star ratings, runs the page-dot row and flick paging used by paged
 * menus, and drives a three-plot farm menu. Paging state is kept on app (menu_pos_add_x,
 * menu_pos_spd_x, menu_flick_jump_idx and menu_flick_jump_csr) and in the page_window_touch_*
 * fields. menu_flick_chk or menu_flick_set starts a slide, menu_flick_ctrl advances it each frame
 * and reports when it ends, and the caller then applies any pending jump. menu_farm_init resets
 * that state and registers menu_farm_ctrl. Its per-frame state machine moves between plot choice,
 * material picking, a YES/NO ask flagged by mnuFlg bit 0x20000000, and the harvest effect, with
 * plot data held in scr_hensu at 3201, 3204 and 3207 plus the plot index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public partial class gameSystem {

	/// <summary>
	/// Touch slot (0 to 2) that pressed a page dot, or -1 when none is being followed;
	/// page_window_touch_ctrl sets and clears it.
	/// </summary>
	int page_window_touch_id;
	/// <summary>
	/// Dot index recorded with page_window_touch_id; it drops to -1 if the same touch later hits a
	/// different dot, which cancels the jump.
	/// </summary>
	int page_window_touch_idx;
	/// <summary>
	/// Per-slot positions that page_window_touch_ctrl tests for a fresh press; the 3 entries match
	/// its three touch slots.
	/// </summary>
	int[] first_touch_pos_x = new int[3];
	int[] first_touch_pos_y = new int[3];
	
	// patterns 413-441 of set_018 (up to sys05_ptn's 442): x, y, w, h of 64 px cells, 8 a row
	short[] sys02_ptn = new short[] {
		0, 0, 64, 64, 64, 0, 64, 64, 128, 0, 64, 64, 192, 0, 64, 64, 256, 0, 64, 64, 320, 0, 64, 64, 384, 0, 64, 64, 448, 0, 64, 64,
		0, 64, 64, 64, 64, 64, 64, 64, 128, 64, 64, 64, 192, 64, 64, 64, 256, 64, 64, 64, 320, 64, 64, 64, 384, 64, 64, 64, 448, 64, 64, 64,
		0, 128, 64, 64, 64, 128, 64, 64, 128, 128, 64, 64, 192, 128, 64, 64, 256, 128, 64, 64, 320, 128, 64, 64, 384, 128, 64, 64, 448, 128, 64, 64,
		0, 192, 64, 64, 64, 192, 64, 64, 128, 192, 64, 64, 192, 192, 64, 64, 256, 192, 64, 64,
	};
	// power thresholds of the stars shown for a skill (skills, magic)
	short[] skl_iryoku_tbl = new short[]{ 100, 200, 300, 400, 500 };
	/// <summary>
	/// Chosen over skl_iryoku_tbl whenever btl_com_dat_get does not return 9; both tables need the
	/// same length because len is taken from skl_iryoku_tbl only.
	/// </summary>
	short[] mag_iryoku_tbl = new short[]{ 100, 200, 300, 400, 500 };
	
	/// <summary>
	/// rgb_col is the icon colour percentage, and any value other than 100 also dims the text and
	/// numbers to 0x949494. The battle and field branches draw the same things. Rows whose column 9
	/// is 386 show the item ids from columns KEY_DIR_SC_DN and KEY_DIR_SC_UP with their held
	/// counts. Other rows show an MP cost unless column 2 equals KEY_DIR_5.
	/// </summary>
	void skill_data_draw(GameLib app, int xw, int yw, int show_chr, int skill_no, int rgb_col) {
		int have_sp = app.scr_hensu[ 269 + show_chr ];
		int col_par = 0xFFFFFF;
		
		setFont( 0, KEY_DIR_6 );
		if ( rgb_col != 100 ) {
			__setColor( app, 0x949494 );
			col_par = 0x949494;
		}
		
		if ( app.battle_flg ) {

			// Rows marked 386 list up to two items: the KEY_DIR_SC_DN item at yw+58, and the
			// KEY_DIR_SC_UP item KEY_DIR_6 higher, but only when that column is not -1.
			if(skill_data_tbl[skill_no][9] ==386){
				drawString_sub(app, item_nam_tbl[skill_data_tbl[skill_no][KEY_DIR_SC_DN]],xw+164-84, yw+58,8);
				if ( skill_data_tbl[skill_no][KEY_DIR_SC_UP] != -1 ) {
					drawString_sub(app, item_nam_tbl[skill_data_tbl[skill_no][KEY_DIR_SC_UP]],xw+164-84, yw+58-KEY_DIR_6,8);

					draw_kazu_ptn( app, item_get(app,skill_data_tbl[skill_no][KEY_DIR_SC_UP]), 1, xw +164,yw +58-KEY_DIR_6, 1, 0, -1, col_par );
				}
				draw_kazu_ptn( app, item_get(app,skill_data_tbl[skill_no][KEY_DIR_SC_DN]), 1, xw +164,yw +58, 1, 0, -1, col_par );
				
			}else{
				/* 消費HP/MP */
				if ( skill_data_tbl[skill_no][  2 ] != KEY_DIR_5 ) {
					drawString_sub( app, "消費MP", xw + 252, yw + KEY_DIR_10, 8 );
					// The cost is looked up for app.show_chr, not for the show_chr parameter.
					draw_kazu_str_sub( app, ace_shouhi_sp_get( app, app.show_chr, skill_data_tbl[skill_no][ 0 ], skill_no, 0 ),
							  1, xw + 352, yw + KEY_DIR_10, 0, 8, KEY_DIR_SC_UP );
				}
				
			}
		
		} else {
			/* 消費HP/MP */
			if(skill_data_tbl[skill_no][9] ==386){
				
				drawString_sub(app, item_nam_tbl[skill_data_tbl[skill_no][KEY_DIR_SC_DN]],xw+164-84, yw+58,8);
				if ( skill_data_tbl[skill_no][KEY_DIR_SC_UP] != -1 ) {
					drawString_sub(app, item_nam_tbl[skill_data_tbl[skill_no][KEY_DIR_SC_UP]],xw+164-84, yw+58-KEY_DIR_6,8);
					
					draw_kazu_ptn( app, item_get(app,skill_data_tbl[skill_no][KEY_DIR_SC_UP]), 1, xw +164,yw +58-KEY_DIR_6, 1, 0, -1, col_par );
				}
				draw_kazu_ptn( app, item_get(app,skill_data_tbl[skill_no][KEY_DIR_SC_DN]), 1, xw +164,yw +58, 1, 0, -1, col_par );
				
			}else{
				
				if ( skill_data_tbl[skill_no][  2 ] != KEY_DIR_5 ) {
					drawString_sub( app, "消費MP", xw + 252, yw + KEY_DIR_10, 8 );
					draw_kazu_str_sub( app, ace_shouhi_sp_get( app, app.show_chr, skill_data_tbl[skill_no][ 0 ], skill_no, 0 ),
					  1, xw + 352, yw + KEY_DIR_10, 0, 8, KEY_DIR_SC_UP );
				}
			}
		}
		
		int lv = skill_lv_get( app, have_sp, skill_no );
		string el;
		if ( app.battle_flg ) {
			
			el = skill_name_tbl[skill_no];
			drawString_sub( app, el, xw + 66, yw + KEY_DIR_10, 8 );
			int ptn_no = get_skill_icon( skill_no );
			if ( ptn_no != -1 )
				draw_ptn_sub2( app, ptn_no, xw+KEY_DIR_4, yw+KEY_DIR_4, 75, 75, 0, 100, rgb_col, 0, 0, 0, 0, 0, 0 );
		} else {
			el = skill_name_tbl[skill_no];
			drawString_sub( app, el, xw + 66, yw + KEY_DIR_10, 8 );
			
			int ptn_no = get_skill_icon( skill_no );
			if ( ptn_no != -1 )
				draw_ptn_sub2( app, ptn_no, xw+KEY_DIR_4, yw+KEY_DIR_4, 75, 75, 0, 100, rgb_col, 0, 0, 0, 0, 0, 0 );
		}
		// Sets the font to KEY_DIR_10 before returning, so text drawn after this call uses that
		// setting rather than KEY_DIR_6.
		setFont( 0, KEY_DIR_10 );
	}
	
	/// <summary>
	/// Column 8 picks the rule. For KEY_DIR_27 the stars are column 11 divided by 10, so 30 gives
	/// 3. For KEY_DIR_ASTER the count is len/2 (2 of 5) when column 11 is 0, otherwise 5. In every
	/// other case the power pw is placed in a threshold table.
	/// </summary>
	int skl_star_num_get( GameLib app, int skl_no, int pow_mode, int chr_idx ) {
		int star_num = 0;
		
		int star;
		int pw, i;
		
		int len = skl_iryoku_tbl.Length;

		if ( skill_data_tbl[skl_no][8] == KEY_DIR_27 )
			star_num = skill_data_tbl[skl_no][11] / 10;
		else
		if ( skill_data_tbl[skl_no][8] == KEY_DIR_ASTER ) {
			if ( skill_data_tbl[skl_no][11] == 0 )
				star_num = len/2;
			else
				star_num = len;
		} else {
			star = btl_com_dat_get( app, skl_no );
			
			pw = skl_pw_data_get( app,  skl_no, chr_idx, pow_mode);

			// Finds the first threshold at or above pw. With pw 250, the entries 100 and 200 fall
			// short and 300 stops the loop at i 2, giving 3 stars. A pw of 100 or less gives 1,
			// and a pw above 500 runs the loop out to i 5, giving 6.
			for ( i = 0;i < len;i++ ) {
				if ( star == 9 ) {
					if ( skl_iryoku_tbl[i] >= pw )
						break;
				} else {
					if ( mag_iryoku_tbl[i] >= pw )
						break;
				}
			}
			
			star_num = i+1;
		}
		
		return star_num;
	}

	int chr_zoku_chk( GameLib app, int chr, int skill_no ) {
		int[] nori_skl = { 896, 904, 912, 920, 928 };
		int chr_idx = btl_narabi_idx_get( app, chr );
		int zoku = skill_zoku_get( skill_no );
		int start = 0;
		
		start = 0;
		int value = 0;
		byte end = 0;
		
		return 1;
	}
	
	/// <summary>
	/// Draws max dots, or ceil(max/page) of them when page is above 1, centred on x with ofx
	/// between them, and overlays pattern 266 on the selected one. For example, x 480, width 10,
	/// ofx 20 and max 3 put the dots at 455, 475 and 495, so the middle dot's left edge is
	/// x-width/2.
	/// </summary>
	void page_window_draw(GameLib app, int x, int y, int width, int ofx, int max, int sel, int add, int dist, int page = 1) {
		
		// add:負の数=<ﾌﾘｯｸ、正の数>ﾌﾘｯｸ
		// dist:未使用
		int i, num, per = width * 100 / get_ptn_width(app,265 );
		
		// Groups page entries per dot. max 10 with page 3 gives 3 plus 1 for the remainder, so 4
		// dots, and sel 7 becomes dot 2.
		if(page >1){
			// 写真ﾍﾟｰｼﾞ枚数
			num = (int)max / page;
			if((max %page)!=0)num++;
			// 写真全体数=写真ﾍﾟｰｼﾞ枚数
			max = (int)num;
			if((add<0 && (sel+1) % page != 0) ||(add>0 && sel % page !=0)){
				add=0;
			}
			sel = sel/page;
		}
		
		for ( i = 0;i < max;i++ ) {
			draw_ptn( app, 265, (x - width/2) - (max-1)*(ofx/2)+i*ofx, y+4 );

			
			if ( i == sel )
				draw_ptn_sub2( app, 266, (x - width/2) - (int)(max-1)*(ofx/2)+i*ofx, y+4, 100, 100, 0, 100, icade_col_par_get(), 0, 0, 0, 0, 0, 0 );
		}
	}

	void page_window_touch_init( GameLib app ) {
		page_window_touch_id = -1;
		page_window_touch_idx = -1;
		
	}
	
	/// <summary>
	/// Returns 0, or the index of a tapped dot plus 1 (dot 2 gives 3). Dot rectangles match
	/// page_window_draw, with exclusive edges and a height of KEY_DIR_14. Page grouping is applied
	/// the same way, and x and y are moved into touch space by the screen and camera offsets.
	/// </summary>
	int page_window_touch_ctrl( GameLib app, int x, int y, 
							   int width, int ofx, int max, int sel, int page = 1 ) {
		int i, j = 0, now_page;
		int jump = 0, px;
		
		if(page>1){
			now_page = max/page;
			if(max % page!=0)now_page++;
			max = (int)now_page;
		}
		
		
		x += screen_ofx + gameSystem.G2dCameraOffsetX;
		y += screen_ofy + gameSystem.G2dCameraOffsetY;
		// A slot counts only when it is down now but was not down last frame, and only when no
		// slot is being followed yet or it is the followed slot. Its first position, or for the
		// followed slot its current one, must lie on some dot.
		for ( i = 0;i < 3;i++ ) {
			if ( touch_pos_x[i] != -1 && last_touch_pos_x[i] == -1 ) {
				if ( page_window_touch_id == -1 || page_window_touch_id == i ) {
					for ( j = 0;j < max;j++ ) {
						px = (x - width/2) - (max-1)*(ofx/2)+j*ofx;
						if ( first_touch_pos_x[i] > px && first_touch_pos_x[i] < px + width &&
							 first_touch_pos_y[i] > y && first_touch_pos_y[i] < y + KEY_DIR_14 )
							break;
						if ( page_window_touch_id != -1 && 
							touch_pos_x[i] > px && touch_pos_x[i] < px + width &&
							touch_pos_y[i] > y && touch_pos_y[i] < y + KEY_DIR_14 )
							break;
					}
					if ( j < max )
						break;
				}
			}
		}
		if ( i < 3 ) {	// タッチしたとき
			// A first hit records the slot and dot; a hit on another dot by the followed touch
			// clears the dot so nothing fires.
			if ( page_window_touch_id == -1 ) {
				page_window_touch_id = i;
				page_window_touch_idx = j;
			} else
				if ( page_window_touch_idx != -1 &&
				page_window_touch_idx != j )
				page_window_touch_idx = -1;
		} else {	// ボタンを離したとき
			// On a frame with no fresh hit, a recorded dot fires only if the followed slot's last
			// position is still on that same dot. Both fields are reset whether or not it fires.
			if ( page_window_touch_idx != -1 ) {
				for ( i = 0;i < 3;i++ ) {
					if ( last_touch_pos_x[i] != -1 && page_window_touch_id == i ) {
						for ( j = 0;j < max;j++ ) {
							px = (x - width/2) - (max-1)*(ofx/2)+j*ofx;
							if ( last_touch_pos_x[i] > px && last_touch_pos_x[i] < px + width &&
								 last_touch_pos_y[i] > y && last_touch_pos_y[i] < y + KEY_DIR_14 )
								break;
						}
						if ( j < max && page_window_touch_idx == j )
							break;
					}
				}
				if ( i < 3 ) {
					jump = page_window_touch_idx+1;
				}
			}
			page_window_touch_id = -1;
			page_window_touch_idx = -1;
		}
		return jump;
	}
	
	/// <summary>
	/// Converts the shown start index into a page number, grouped by page. For example, start 16
	/// with disp_max 8 gives page 2. Only a different target plays sound KEY_DIR_11 and starts a
	/// slide; tapping the current page just clears the touch state.
	/// </summary>
	void page_window_touch_jump_set( GameLib app, int jump_page_idx, int now_start_idx, int disp_max, int page = 1 )
	{
		// 写真タッチ処理
		//	int jump_page_idx:タップした写真番号
		//	int now_start:表示写真の表示先番号
		//	int disp_max:1ページに表示する最大量
		int now_page;
		now_page = now_start_idx /disp_max;
		
		if(page>1)now_page = now_page/page;
		
		if ( jump_page_idx != now_page ) {
			snd_req_sub( app, KEY_DIR_11, 1 );
			menu_flick_set( app, jump_page_idx, now_start_idx, disp_max, 0,page );
		} else {
			page_window_touch_init( app );
		}
	}
	
	/// <summary>
	/// Stops any slide and clears the pending jump; -1 in the jump fields means the next finished
	/// slide steps one page instead of jumping.
	/// </summary>
	void menu_flick_init( GameLib app ) {
		app.menu_pos_add_x = 0;
		app.menu_pos_spd_x = 0;
		app.menu_flick_jump_idx = -1;
		app.menu_flick_jump_csr = -1;
	}
	
	int menu_flick_chk( GameLib app, int now_start_idx, int last_start_idx ) {
		int add_x, add_y, key_on, ofs_x, ofs_y, ret;
		// A sideways flick in drag area 0 turns the page: a slide starts (menu_pos_spd_x -1 to the
		// next page, 1 to the one before) and 1 is returned. Past the last page it returns 2 and
		// before the first 3, for the caller to wrap round. 0: no flick, or a slide is running.
		if ( app.menu_pos_spd_x != 0 || last_start_idx <= 0 ) {
			return 0;
		}
		ret = drag_ctrl( 0, out add_x, out add_y, out key_on, out ofs_x, out ofs_y, true, 10, 6 );
		// drag_ctrl results 10 to 13 move forward and 2 to 5 move back; any other value counts as
		// no flick.
		if ( ret >= 10 && ret < 14 ) {
			if ( now_start_idx >= last_start_idx ) {
				return 2;
			}
			app.menu_pos_add_x = 0;
			app.menu_pos_spd_x = -1;
			return 1;
		}
		if ( ret >= 2 && ret < 6 ) {
			if ( now_start_idx <= 0 ) {
				return 3;
			}
			app.menu_pos_add_x = 0;
			app.menu_pos_spd_x = 1;
			return 1;
		}
		return 0;
	}
	
	void menu_flick_set( GameLib app, int jump_page_idx, int now_start_idx, int disp_max, int loop, int page = 1 ) {
		int now_page = now_start_idx / disp_max / page;
		// Slides to page jump_page_idx (in groups of page pages); the next menu_flick_ctrl to end
		// hands the caller its start in menu_flick_jump_idx. The slide goes the way of the page
		// order, or the other way for a wrap round (loop 1).
		app.menu_flick_jump_idx = jump_page_idx * disp_max * page;
		app.menu_flick_jump_csr = -1;
		app.menu_pos_add_x = 0;
		// For example, from start 8 with disp_max 8 and page 1, now_page is 1, so a jump to page 0
		// sets speed 1. With loop 1 it becomes -1, so wrapping from the last page to the first
		// still slides forward.
		app.menu_pos_spd_x = ( jump_page_idx > now_page ) ? -1 : 1;
		if ( loop != 0 ) {
			app.menu_pos_spd_x = -app.menu_pos_spd_x;
		}
	}
	
	int menu_flick_ctrl( GameLib app, ref int start_idx, int pitch ) {
		// Runs the page slide 120 dots a frame. When a whole page (960) has passed the slide ends,
		// start_idx moves one page unless a jump is pending, and 1 is returned once.
		if ( app.menu_pos_spd_x == 0 ) {
			return 0;
		}
		// Eight frames of 120 reach ±960, which is no longer strictly inside the range, so the
		// slide ends on the eighth call.
		app.menu_pos_add_x += app.menu_pos_spd_x * 120;
		if ( app.menu_pos_add_x > -960 && app.menu_pos_add_x < 960 ) {
			return 0;
		}
		// A negative speed is a forward slide and adds pitch. When a jump is pending, start_idx is
		// left alone and the caller copies menu_flick_jump_idx itself.
		if ( app.menu_flick_jump_idx < 0 ) {
			start_idx += ( app.menu_pos_spd_x < 0 ) ? pitch : -pitch;
		}
		app.menu_pos_add_x = 0;
		app.menu_pos_spd_x = 0;
		return 1;
	}
	
	/// <summary>
	/// key_ofs, when given, needs at least 4 entries: the x and y shifts for the left key, then for
	/// the right key. The arrows are drawn at 70 percent and move by one dot every 4 sysTim ticks
	/// in a 4-step cycle: the left one from 2 down to -1, the right one from 920 up to 923.
	/// </summary>
	void draw_page_allow( GameLib app, int y,int[] key_ofs = null) {
		int ofs_x, ofs_y, ofs_x2, ofs_y2;
		ofs_x = ofs_y = ofs_x2 = ofs_y2 = 0;
		
		if ( key_ofs != null ) {
			ofs_x = key_ofs[ 0 ];
			ofs_y = key_ofs[ 1 ];
			ofs_x2 = key_ofs[ 2 ];
			ofs_y2 = key_ofs[ 3 ];
		}
		
		draw_ptn_sub2( app, 72, 2 - ( app.sysTim / 4 ) % 4, y, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
		
		// Registers touch areas that raise KEY_DIR_SC_UP (left, 84 by 60) and KEY_DIR_SC_DN
		// (right, at 878, 82 by 60), so drawing and input stay tied together.
		sys_key_req( KEY_DIR_SC_UP, ofs_x, y +2 +ofs_y, 84, 60, 1, 2 );
		
		draw_ptn_sub2( app, 73, 920 + ( app.sysTim / 4 ) % 4, y, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
		
		sys_key_req( KEY_DIR_SC_DN, 878 +ofs_x2, y +2+ofs_y2, 82, 60, 1, 2 );
	}
	
	
	
	/// <summary>
	/// Must run before the first menu_farm_ctrl frame. It clears the cursor, item list indices, ask
	/// state and harvest flag, resets flick and page-dot state, sets up a 3-entry plot selector,
	/// loads patterns 413 onward from sys02_ptn, and then pushes the ctrl, draw and return
	/// handlers.
	/// </summary>
	void menu_farm_init(GameLib app) {
		app.show_quest = ( sbyte ) app.selSys;
		
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		
		app.selCurPos = 0;
		app.selPos = 0;
		
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		
		app.genCnt = 0;		// 素材選択中
		app.genFlg = 0;
		
		app.selAsk = 0;		// YES NO問いあわせ判定
		app.selOdr = 0;		// 位置

		app.selOpt = 0;		// 処理mode=決定 処理なし
		
		app.farm_efe_set = 0;
		app.menu_title = "ガーデン";
		
		
		// ふりっくタッチ処理
		menu_flick_init(app);
		
		
		page_window_touch_init(app);

		draw_2d_req_init(app);

		app.sub_cock_draw_cancel_flg = 1;	//キャンセルしてあるかどうか	0=キャンセルなし 1=キャンセルしている
		
		sel_ctrl_sub_init( app, 1, app.selCurPos, 3, 1, 1 );
		
		ueki_time_reset_chk(app);
		
		image_ptn_set_name_png( app, "set", KEY_DIR_31, sys02_ptn, 413, KEY_DIR_4, KEY_ALL_WORK_IDX);
		
		add_menu( new Delegate( menu_farm_ctrl ), new Delegate( menu_farm_draw ), new Delegate( menu_farm_ret ) );
		
	}

	/// <summary>
	/// Called every frame. Without the 0x20000000 bit, it either finishes a running harvest effect,
	/// handles plot choice (genCnt 0) or handles material picking (genCnt not 0). With the bit, it
	/// runs the YES/NO ask whose action selOpt picks: 1 uses leaves, 2 spends 100 SEP, 4 plants.
	/// selOpt 3 marks material picking.
	/// </summary>
	void menu_farm_ctrl(GameLib app) {
		int use_touch=0;
		int max,item_btn = 0, sta, chk_item_idx;
		int[] choki_num=new int[]{0,100,200,400};
		var setsu_koyohin = new int[,]{{1,3,4},{8,20,30}};
		
		var set_syouhin = new int[] {5,10,25};
		
		bool reset_flg=false;
		
		if ( ( app.mnuFlg & 0x20000000 ) == 0 ) {
			// 畑畝本体:タッチ不要
			if(app.farm_efe_set !=0){
				
				// メニューキー無条件制御無し
				app.sftKeyChg = 0;

				
				// Harvest is paid out once req_efe_idx reaches 0. A crop id of 100 or more is
				// handled as a weapon, and a lower one as a stack of scr_hensu[3207+pos] items.
				// Either way, clearing scr_hensu[3201+pos] empties the plot.
				if(req_efe_idx==0){
					
					app.selOpt = 0;
					app.dialogFlg = 4;
					
					app.farm_efe_set = 0;
					app.sftKeyChg = 3;
					
					if(app.scr_hensu[ 3204 +app.selCurPos] >=100){
						dialog(app, item_nam_tbl[app.scr_hensu[ 3204 +app.selCurPos]]+ "　を収穫した！" );
						
						add_have_wep_item(app,app.scr_hensu[ 3204 +app.selCurPos],0,new short[]{0,9,30});
						app.scr_hensu[ 3201 +app.selCurPos] = 0;
						Update_Counter(app, 1037, 1);
						
					}else{
						
						dialog(app, item_nam_tbl[app.scr_hensu[ 3204 +app.selCurPos]] + "　を" + get_str_large_num( app,  app.scr_hensu[ 3207 +app.selCurPos] , 1)+ "個収穫した！" );
						
						app.item_chk_cnt = app.scr_hensu[ 3207 +app.selCurPos];
						Update_Counter(app, 1037, 1);
						item_chk(app,app.scr_hensu[ 3204 +app.selCurPos],1);
						
						
						app.scr_hensu[ 3201 +app.selCurPos] = 0;
					}
					// 収穫！
					syuukaku_time_keep(app);
					
				}
				
			} else if ( app.genCnt == 0 ) {
				
				// Touch keys in mask 0xFC000 map to a button index, and index % 3 becomes the
				// plot. A touch then confirms at once through use_touch, with no second tap
				// needed.
				if ( ( app.joyCnt & 0x4C9 ) == 0 && ( app.joyTrg & 0xFC000 ) != 0 ) {
					int prev_pos = app.selCurPos;
					item_btn = get_sc_key_idx( app.joyTrg & 0xFC000 );
					app.selPos = (short)( item_btn / 3 );
					app.selCurPos = (short)( item_btn % 3 );
					sel_ctrl_sub_init( app, 1, app.selCurPos, 3, 1, 1 );
					use_touch=1;
				}
				
				if ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || use_touch!=0) {	// 作る開始③
					snd_req_sub( app, 25, 1 );
					
					// A non-zero sys_save[130+plot] means the plot needs 100 SEP first (selOpt 2).
					// Otherwise a value of 25 or more in scr_hensu[3201+plot] marks a planted
					// material, since planting stores ids 25 to 34 there.
					if ( app.sys_save[ 130 + app.selCurPos]==0 ) {
						if ( app.scr_hensu[ 3201 +app.selCurPos] >= 25 ) {	// 収穫カウント
							
							int t0 =  ueki_time_get( app, app.selCurPos, 0);
							int t1 =  ueki_time_get( app, app.selCurPos, 1);
							int t2 =  ueki_time_get( app, app.selCurPos, 2);
							
							// Leaves needed are t0 plus one if t1 or t2 is non-zero. For example,
							// t0 2, t1 0 and t2 5 need 3. All three at zero means the crop is
							// ready.
							int use_leaf=t0;
							
							if(t1!=0 || t2!=0)use_leaf++;
							
							if( t1 == 0 && t0==0 && t2==0){
								// Harvest is refused when the weapon bag is full, or when the held
								// count plus the yield would reach 99; otherwise the effect starts
								// and is paid out in a later frame.
								if(app.scr_hensu[ 3204 +app.selCurPos] >=100 && get_have_wep_num(app) >= get_now_wep_have_max(app)){
									app.selOpt = 0;
									app.dialogFlg = 2;
									
									app.diaSubStr = "所持数を減らしてから収穫してください。";
									dialog(app, "武器これ以上持てません！" );
									
								}else if(app.scr_hensu[ 3204 +app.selCurPos] <100 && get_have_item_num( app, app.scr_hensu[ 3204 +app.selCurPos], 1, 0 )+ app.scr_hensu[ 3207 +app.selCurPos] >=99){
									
									app.selOpt = 0;
									app.dialogFlg = 2;
									app.diaSubStr = "所持数を減らしてから収穫してください。";
									dialog(app, item_nam_tbl[app.scr_hensu[ 3204 +app.selCurPos]] + "はこれ以上収穫できません！" );
								}else{

									
									app.sftKeyChg = 0;
									app.farm_efe_set = 1;
									draw_2d_req_init( app );
									
									if(app.scr_hensu[ 3204 +app.selCurPos] >=100 || app.scr_hensu[ 3207 +app.selCurPos] >=6){
										
										//収穫演出用
									}
								}
							}else if(get_have_item_num(app,KEY_DIR_ANA_ALL,1,0)>=use_leaf){
								app.selOpt = 1;
								app.selAsk = 1;
								app.selOdr = 0;
								app.mnuFlg |= 0x20000000;
							}else {
								app.dialogFlg = 2;
								app.dia_str_col_num = 1;
								app.diaSubStr = "リーフ強化剤は【メニュー】⇒【ショップ】から";
								app.dia_sub_str[0] = "購入できます。";
								//リーフ強化剤が足りません。
								dialog(app, "所持しているリーフ強化剤が足りません！" );
							}
						} else {
							// An empty plot opens material picking. The list collects item ids 25
							// to 34 that are held, in id order, so itemIdx indexes have_item_list
							// rather than item ids.
							app.selOpt = 3;
							
							app.genCnt = 1;
							
							app.itemIdx = 0;
							app.itemIdxSta = 0;
							
							app.have_item_list_max = 0;

							for ( int i = 25;i <= 34;i++ )
							{
								if ( item_get(app,i) > 0 )
									app.have_item_list[ app.have_item_list_max++ ] = ( short ) i;
							}
						}
					}else{
						if ( sint_get( app, app.kakin_hensu, 0 ) >= 100 ) {
							app.selOpt = 2;
							app.selAsk = 1;
							app.selOdr = 0;
							app.mnuFlg |= 0x20000000;
						}else {
							app.dialogFlg = 4;
							dialog( app, "所持しているSEPが足りません！" );
						}
					}

					
				} else if ( ( app.joyCnt & 0xC0 ) != 0 ) {
					
					app.selCurPos = (short)sel_ctrl( app );
				}

				
			}else{	// 収集してアップさせている
				
				if ( ( app.joyCnt & 0x4C9 ) == 0 && ( app.joyTrg & 0xFFC000 ) != 0 ) {
					// Touch buttons are relative to the shown page, so itemIdxSta is added. The
					// first tap moves the cursor and a second tap on the same item confirms.
					item_btn = get_sc_key_idx( app.joyTrg & 0xFFC000 ) + app.itemIdxSta;
					if ( app.itemIdx != ( short ) item_btn ) {
						snd_req_sub( app, 24, 1 );
						app.itemIdx = (short)item_btn;
					} else {
						use_touch = 1;
					}
				}

				
				//アイテム送り可能？
				max = (int)app.have_item_list_max / 8 * 8;
				if ( max == app.have_item_list_max )
					max -= 8;
				sta = menu_flick_chk( app, app.itemIdxSta, max );
				if ( sta == 0 ) {
				} else if ( sta == 2 ) {
					menu_flick_set( app, 0, app.itemIdxSta, 8, 1, 1 );
				} else if ( sta == 3 ) {
					menu_flick_set( app, max / 8, app.itemIdxSta, 8, 1, 1 );
				}

				
				
				// Confirm and cursor keys are handled only on frames with no new flick, so a flick
				// never also moves or confirms.
				if ( sta == 0 ) {
					if ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || use_touch != 0) {
					//決定
					
						if ( app.have_item_list_max > 0 ) {
							snd_req_sub( app, 25, 1 );	// 決定音
							app.selOpt = 4;
							app.selAsk = 1;
							app.selOdr = 0;
							app.mnuFlg |= 0x20000000;
						}
					} else {
						//もとのidxと比較をして
						chk_item_idx = app.itemIdx;
						item_csr_ctrl3( app, 4, (int) app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta );
						if(chk_item_idx == app.itemIdx){	// 同じ位置ならば
							
							// When item_csr_ctrl3 left the cursor in place, joyCnt bit 1 jumps to
							// the same column in the lowest filled row. For example, with 5 items,
							// index 1 goes to 7, then 5, then 3. Bit 8 jumps to the top row with
							// index % 2.
							if (  ( app.joyCnt & 1 ) != 0 ){
								app.itemIdx =(int)app.itemIdx + 8 -2;
								while( app.itemIdx >= (int)app.have_item_list_max ){
									app.itemIdx -= 2 ;
								}
								if ( app.itemIdx < 0 ) {
									
									app.itemIdx += 2;
								}
								
							}else if ((app.joyCnt & 8) !=0){
								app.itemIdx = app.itemIdx % 2;
							}
							if(chk_item_idx != app.itemIdx){
								snd_req_sub( app, 24, 1 );
							}
							
							
								
						}
					}
				}
				
				/* 選択カーソルスクロール処理 */
				chk_item_idx = app.itemIdxSta;
				sta = menu_flick_ctrl( app, ref app.itemIdxSta, 8 );


				// After a finished slide, a pending jump sets both indices to its start. Otherwise
				// the cursor moves by the same step as the page. In both cases it is clamped to
				// the last item, which matters on a short final page.
				if ( sta != 0 ) {
					if ( app.menu_flick_jump_idx >= 0 ) {
						app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
						if ( app.menu_flick_jump_csr >= 0 )
							app.itemIdx = app.menu_flick_jump_csr;
						app.menu_flick_jump_idx = -1;
						app.menu_flick_jump_csr = -1;
					} else {
						app.itemIdx += app.itemIdxSta - chk_item_idx;
					}
					
					if ( app.itemIdx >= app.have_item_list_max ) {
						app.itemIdx = (int)app.have_item_list_max - 1;
					}
				}
				
				
				
			}
			
		} else {
			/* 素材混ぜYES/NO */
			use_touch = 0;
			
			if ( ( app.joyCnt & 0x4C9 ) == 0 ) {
				if ( app.selAsk == 1 ) {
					if ( ( app.joyTrg & 0x600000 ) != 0 ) {
						
						int prev_selodr = app.selOdr;
						// Keys in mask 0x600000 give button indices starting at 7, so the two
						// answers become selOdr 0 (NO) and 1. A tap on the already chosen answer
						// confirms. A tap that changes it confirms at once outside touch_mode 0;
						// in touch_mode 0 it only plays a sound.
						app.selOdr = get_sc_key_idx( app.joyTrg & 0x600000 ) -7;
						
						if ( prev_selodr != app.selOdr ) {
							if ( touch_mode == 0 ) {
								snd_req_sub( app, 24, 1 );	// 効果音をだしたい
							} else {
								use_touch = 2;
							}
						} else {
							use_touch = 1;
						}
					}
				} else {
					if ( ( app.joyTrg & _KEY_DIR_9 ) != 0 ) {
						use_touch = 1;
					}
				}
			}
			if ( ( app.joyTrg & ( _KEY_DIR_SELECT | _KEY_DIR_SOFT1 ) ) != 0 || use_touch != 0 ) {
				if ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || use_touch != 0) {
					snd_req_sub( app, 25, 1 );
					// selAsk 1 is the question and selAsk 2 the follow-up message. Leaf use and
					// SEP spending move to stage 2, while planting (selOpt 4) goes straight to the
					// planting block below.
					if(app.selAsk == 1){
						if ( app.selOdr == 0 ) {	// NO
							app.mnuFlg &= ~0x20000000;
						} else {
							
							if(app.selOpt !=4){
								app.selAsk = 2;
								if(app.selOpt==1){
									int t0 =  ueki_time_get( app, app.selCurPos, 0);
									int t1 =  ueki_time_get( app, app.selCurPos, 1);
									int t2 =  ueki_time_get( app, app.selCurPos, 2);
									int use_leaf=t0;
									
									if(t1!=0 || t2!=0)use_leaf++;
									
									app.item_chk_cnt = use_leaf;
									//使ったリーフ強化剤を消す
									
									
									item_chk(app,KEY_DIR_ANA_ALL,0);
									
									use_seichouzai(app,app.selCurPos);
								}else if(app.selOpt == 2){
									
									app.sys_save[ 130 + app.selCurPos] = 0;
									
									// The 100 SEP are spent and the plot unlock is saved to
									// storage together, through the two data_idx_save calls,
									// before the point display is refreshed.
									sint_add( app, app.kakin_hensu, 0, -100 );
									data_idx_save( app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
									
									data_idx_save_short( app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
									kakin_point_update(app);
								}
							}else{
								
								reset_flg = true;	//リセットする
							}
						}
					}else if ( app.selAsk == 2 ) {
						app.mnuFlg &= ~0x20000000;
						app.selAsk = 0;
						app.selOdr = 0;
					}
				} else if ( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ) {
					snd_req_sub( app, 25, 1 );
					app.mnuFlg &= ~0x20000000;
				}
			} else if ( ( app.joyCnt & 0x9 ) != 0&&app.selAsk == 1) {
					snd_req_sub( app, 24, 1 );
					// Precedence makes this (selOdr + 1) & 1, so the answer toggles between 0 and
					// 1.
					app.selOdr = app.selOdr + 1 & 1;
			} 
			
			// Planting takes one unit of the chosen material. It stores the material in 3201+plot
			// and the crop id in 3204+plot, offset from KEY_DIR_24 by the material's distance from
			// KEY_DIR_11. A random yield goes in 3207+plot, and the grow timer is started.
			if ( reset_flg == true ) {
				//ここで素材ちょきん
				
				
				int[] choki_per = new int[]{70,86,96,100};
				var set_choki_item = new short[,]{{3,4,5,8},{2,3,4,6},{1,2,3,5}};
				
				
				app.mnuFlg &= ~0x20000000;
				
				app.selAsk = 0;
				app.selOdr = 0;
				
				app.genCnt = 0;
				
				item_add( app, app.have_item_list[ app.itemIdx ], -1 );
				
				// （４）生育時間用に素材を保存
				app.scr_hensu[ 3201 + app.selCurPos ] = app.have_item_list[ app.itemIdx ];
				app.scr_hensu[ 3204 + app.selCurPos ] = (short)(KEY_DIR_24 + ( app.have_item_list[ app.itemIdx ] - KEY_DIR_11 ));
				
				
				int rnd_wk;
				rnd_wk = srnd(app)%100;
				
				
				int rnd_idx =0;
				
				// Maps a roll from 0 to 99 onto the cumulative limits. Below 70 gives column 0, 70
				// to 85 column 1, 86 to 95 column 2, and 96 to 99 column 3. For example, a roll of
				// 90 with a material below KEY_DIR_17 yields 5.
				for(rnd_idx = 0;rnd_idx<4;rnd_idx++){
					if(rnd_wk<choki_per[rnd_idx]){
						break;
					}
				}
				
				if(app.have_item_list[ app.itemIdx ] < KEY_DIR_17){
					app.scr_hensu[3207+app.selCurPos] = set_choki_item[0,rnd_idx];
				}else if(app.have_item_list[ app.itemIdx ] < KEY_DIR_19){
					app.scr_hensu[3207+app.selCurPos] = set_choki_item[1,rnd_idx];
				}else{
					app.scr_hensu[3207+app.selCurPos] = set_choki_item[2,rnd_idx];
				}
				
				
				
				// （６）生成カウンターの代入
				app.scr_hensu[ 3228 ] ++;
				
				set_ueki_time( app, app.selCurPos );	// 畑畝
				
				app.itemIdx = 0;
				app.itemIdxSta = 0;
				
				// 一度ループ抜けるまで待機
				app.joy_wait = 5;
			}
		}
		
		
	}

}
