/*
 * Draws and drives list menus: framed item, weapon, skill and encounter lists, a paged list that
 * slides one screen while dragged, and three wrap-around drum rolls, plus monster-book helpers and
 * a map menu registered through add_menu. Each draw routine clips to its box with g2d_req_init
 * while app.list_camera_cancel is 0, shifts x and y into that box's local space, draws rows, then
 * resets the clip and clip_enable_flg. Control routines read drag or drum taps and shortcut keys,
 * update the selection, play sound 24 on a move, and OR _KEY_DIR_SELECT into app.joyTrg to
 * confirm. The drum arrays, indexed by drag_id 0-2, tie dram_roll_item_draw to
 * dram_item_list_ctrl.
 */
using UnityEngine;
using System.Security.Cryptography;


public partial class gameSystem
{
	/// <summary>
	/// Per drum, as dram_roll_item_draw reads them: the y offset of the button area inside the drum
	/// box, the row height, the entry count rows wrap over, and the rows shown.
	/// </summary>
	int[] drag_key_area_ofy = new int[3];
	int[] drag_btn_height = new int[3];
	int[] drag_btn_list_all_num = new int[3];
	int[] drag_btn_gyo = new int[3];
	// drum rolls 0-2: the selected row (the middle one of five), entries 0-5 with their texts and icon patterns,
	// size, and whether it turns (0: it stands)
	int[] drag_btn_select_idx = new int[]{ 2, 2, 2 };
	short[][] dram_roll_list = new short[][]{ new short[]{ 0, 1, 2, 3, 4, 5 }, new short[]{ 0, 1, 2, 3, 4, 5 }, new short[]{ 0, 1, 2, 3, 4, 5 } };
	/// <summary>
	/// Type 2 rows index these texts and the icon table through dram_roll_list; types 3 and 5 and
	/// the default case index them by wrapped slot directly.
	/// </summary>
	string[][] dram_roll_str_list = new string[][]{
		new string[]{ "項目0", "項目1", "項目2", "項目3", "項目4", "項目5" },
		new string[]{ "項目0", "項目1", "項目2", "項目3", "項目4", "項目5" },
		new string[]{ "項目0", "項目1", "項目2", "項目3", "項目4", "項目5" },
	};
	short[][] dram_roll_icon_list = new short[][]{ new short[]{ 0, 0, 0, 0, 0, 0 }, new short[]{ 0, 0, 0, 0, 0, 0 }, new short[]{ 0, 0, 0, 0, 0, 0 } };
	int[] dram_roll_width = new int[]{ 300, 300, 300 };
	int[] dram_roll_height = new int[]{ 240, 240, 240 };
	/// <summary>
	/// While a drum turns, dram_roll_item_draw fills, draws and frames only the selected row
	/// instead of the whole box.
	/// </summary>
	sbyte[] dram_roll_move_flg = new sbyte[]{ 0, 0, 0 };
	// window colours by scheme 0-4; [4] fills the drum rolls
	int[][] win_col_tbl = new int[][]{ new int[]{ 1708084 }, new int[]{ 1708084 }, new int[]{ 1708084 }, new int[]{ 1708084 }, new int[]{ 1708084 } };
	// shortcut keys by index, the same as sc_key_tbl, so get_sc_key_idx gives the index back
	long[] key_def_tbl = sc_key_tbl;
	// monster attribute 0-4
	string[] zukan_zoku_name_tbl = new string[]{ "なし", "属性1", "属性2", "属性3", "属性4" };
	// title items 0-5, as changeNextPhasePhaTit runs them
	string[] title_str_tbl = new string[]{ "はじめから", "つづきから", "ロード", "オプション", "ヘルプ", "ショップ" };

	/// <summary>
	/// Returns 1 only when mon_no lies inside monster_life_tbl, the low 16 bits of its entry are
	/// all set and monster_boss_chk gives 0; mon_no -1 or an index past the table returns 0.
	/// </summary>
	int monster_trap_only_chk(GameLib app , int mon_no )
	{
		if( mon_no == -1 ){
			return 0;
		}
		if( monster_life_tbl.GetLength(0) <= mon_no ){
			return 0;
		}
		if( ( monster_life_tbl[mon_no] & 0xFFFF ) == 0xFFFF && monster_boss_chk( app , mon_no ) == 0 ){
			return 1;	
		}
		return 0;
	}

	/// <summary>
	/// The bits are tested in a fixed order, so 0x400 wins over 0x20000, which wins over 0x10000;
	/// kind 0x10400 gives 3, not 1.
	/// </summary>
	int GetZukanType( int kind )
	{
		if( ( kind & 0x400 ) != 0 )return 3;//EYE
		if( ( kind & 0x20000 ) != 0 )return 2;//TOI
		if( ( kind & 0x10000 ) != 0 )return 1;//BOS
		return 0;
	}
	///////////////////////////////////////////////////////////
	#region zukan
	void zukan_emy_status_draw(GameLib app , int mon_no , int x , int y , int mode )
	{
		// Mode 1 hides attribute, HP, EXP and MANA behind question marks; otherwise they come from
		// entries 13, 6, 14 and 15 of app.zukan_monster_dat_tbl, the attribute naming an index
		// into zukan_zoku_name_tbl.
		string[] dat_tbl = {
			"属性："+(((mode!=1)?zukan_zoku_name_tbl[app.zukan_monster_dat_tbl[13]]:"？")),
			
			((mode!=1)?string.Format("HP:{0,7}",app.zukan_monster_dat_tbl[6]):string.Format("HP:{0,7}","????")),
			((mode!=1)?string.Format("EXP:{0,9}",(app.zukan_monster_dat_tbl[14]*100/100)):string.Format("EXP:{0,9}","????")),
			((mode!=1)?string.Format("MANA:{0,9}",(app.zukan_monster_dat_tbl[15]*100/100)):string.Format("MANA:{0,9}","????")),
			"ドロップアイテム",
			"レアドロップアイテム"
		};
		// The four stats share one line, each placed at its own offset from x.
		drawString_sub( app , dat_tbl[0] , x+KEY_DIR_4+148/2 , y+KEY_DIR_2 , 8);
		drawString_sub( app , dat_tbl[1] , x+KEY_DIR_4+156  , y+KEY_DIR_2 , 8);
		drawString_sub( app , dat_tbl[2] , x+KEY_DIR_4+256  , y+KEY_DIR_2 , 8);
		drawString_sub( app , dat_tbl[3] , x+KEY_DIR_4+398  , y+KEY_DIR_2 , 8);

		// Entries 16 and 17 hold the drop and rare drop item ids; -1 shows the text for none, any
		// other value names an item_nam_tbl entry.
		string[] item_list = new string[]{
			(app.zukan_monster_dat_tbl[16] != -1)?(item_nam_tbl[app.zukan_monster_dat_tbl[16]]):("なし"),
			(app.zukan_monster_dat_tbl[17] != -1)?(item_nam_tbl[app.zukan_monster_dat_tbl[17]]):("なし")
		};
		// Two lines KEY_DIR_12 apart, label on the left and name at +226; mode 1 masks the names
		// too.
		for(int i = 0 ; i < 2 ; i++ ){
			drawString_sub( app , dat_tbl[4+i] , x+KEY_DIR_4 , y+KEY_DIR_2+KEY_DIR_12+i*KEY_DIR_12 , 8);
			drawString_sub( app , "："+"\u3000"+((mode!=1)?item_list[i]:"？？？？？？？") , x+KEY_DIR_4+226 , y+KEY_DIR_2+KEY_DIR_12+i*KEY_DIR_12 , 8);
		}
	}

	/// <summary>
	/// Turns a list position into a 1-based entry number that skips header rows. The loop stops at
	/// the first header position above idx, so i counts the headers at or before it. With headers
	/// at 0 and 5: idx 3 gives i 1 and returns 3; idx 6 gives i 2 and returns 5.
	/// </summary>
	int zukan_no_get( GameLib app , int idx )
	{
		int i;
		for( i = 0 ; i != app.mon_zukan_atama_tbl_max ; i++ ){
			if( app.mon_zukan_atama_tbl[i] > idx ){
				break;
			}
		}
		return idx - ( i - 1 );	
	}





	
	void zukan_atama_init( GameLib app )
	{
		// Built once; later calls keep the first result.
		if( app.mon_zukan_atama_tbl == null ){//モンスター図鑑リスト初期化
			app.mon_zukan_atama_tbl = new short[17];
			app.mon_zukan_atama_tbl_max = 0;
			// Collects, in ascending order, each position whose mon_zukan_narabi_tbl value is
			// negative; zukan_no_get depends on that order. The table holds 17 positions.
			for( int i = 0 , col = mon_zukan_narabi_tbl.Length ; i != col ; i++ ){
				if( mon_zukan_narabi_tbl[i] < 0 ){
					app.mon_zukan_atama_tbl[app.mon_zukan_atama_tbl_max++] = (short)i;
				}
			}
		}
	}
	
	void zukan_mon_img_get( GameLib app , int img_no , int idx , float scalex , float scaley , float scalez )
	{
		// The low byte of img_no picks the model and the next byte goes as the second argument; a
		// negative img_no passes -1. The model lands in object slot 9+idx.
		btl_mon_fbx_road( app, (img_no < 0)?-1:(img_no&0xFF), (img_no>>8)&0xFF , idx , -2 );
		// Scaling is skipped when the load left the slot empty.
		if( GSYS.cobj_data_obj[9+idx] != null ){
			M_postScale(9+idx , scalex , scaley , scalez );
		}
	}
	/// <summary>
	/// Frees what zukan_mon_img_get loaded for the same idx: object 9+idx and textures 108+idx and
	/// 114+idx, then flags resources for unloading.
	/// </summary>
	void zukan_mon_img_del( GameLib app , int idx )
	{
		deleteGameObjectRec(9+idx);
		deleteTexRec(108+idx);
		deleteTexRec(114+idx);
		keep_read_tex_name_reset();
		GSYS.res_unload_req_flg = 1;
	}

	//(v2026)
	void menu_zukan_map_init(GameLib app)
	{
		
		world_map_show_init(app);

		// genCnt counts down in menu_zukan_map_ctrl, one per call, and stays at 0.
		app.genCnt = 3;
		app.genFlg = 0;
		app.selOpt = 0;
		app.not_flip_cnt = 1;
		// Registers control, draw and return handlers; the return handler clears the book flags
		// and closes the menu with kill_menu.
		add_menu(this.menu_zukan_map_ctrl, this.menu_zukan_draw, this.menu_zukan_map_ret);
	}

	void menu_zukan_map_ctrl(GameLib app) //(v2026)
	{
		if (app.genCnt != 0)
		{
			app.genCnt--;
		}
	}

	void menu_zukan_map_ret(GameLib app) //(v2026)
	{
		image_delete(app, 1);
		app.zukan_jump_flg = 0;
		app.zukan_map_new_flg = 0;

		kill_menu();
	}

	//(v117)共通
	void item_list_draw(
		GameLib app,
		int x,
		int y,
		int wh,
		int ht,
		int xwh,

		int wht ,
		short[] list ,
		string[] draw_str_tbl ,

		ref int draw_idx_sta,
		int draw_dip_max,
		int list_max,
		int x_line,
		int now_sel,
		int stop_sel ,
		int draw_type ,
		int sys_key_st ) //基本表示
	{
		int i , j , x1 , y1;
		int sel_flg = 1;
		int sel;

		int item_str;
		int ofs_x = 0;
		int x_work , y_work;
		int loop_max;
		int list_xwh;
		string work_str;
		bool clip_enable_save_flg;
	
		//(v163)簡易ウインドウ用
		int col1_r = 0;
		int col1_g = 0;
		int col1_b = 0;
		int col2_r = 0;
		int col2_g = 0;
		int col2_b = 0;

		//
		int y_work2 = 0;
		x_work = x1 = x;
		y_work = y1 = y;
	
		loop_max = draw_dip_max;
		//ドラッグボタン表示

		{
			// While a drag is under way, one more line of x_line rows is drawn so the row sliding
			// in appears, unless the list already shows its last page; sel_flg 0 then suppresses
			// the highlight.
			sel = drag_button_draw_ctrl( 0 , ref x , ref y , ref draw_idx_sta );
			if( sel != 0 ){
				if( draw_idx_sta < list_max - draw_dip_max ){
					draw_dip_max += x_line;
				}
				sel_flg = 0;
			}
		}

		if( draw_type == 9 ){
			// Type 9 widens the clip left by KEY_DIR_2.
			ofs_x = KEY_DIR_2;//底のキレを防ぐためのマージン
		}

		//エリア外を隠す
			clip_enable_save_flg = clip_enable_flg;
		// The clip spans x_line columns of list_xwh (wh when xwh is 0) and loop_max/x_line rows
		// minus the last gap: wht 60, ht 50, loop_max 5, x_line 1 gives 300-10 = 290 pixels tall.
		if (app.list_camera_cancel == 0)
		{
			list_xwh = xwh;
			if( xwh == 0 )list_xwh = wh;
			req_flush(1);

			//(v163)pos,center,disp_siz,r,scale
			g2d_req_init(layer_zoom[cam_layer],
				(x_work - ofs_x + screen_ofx) / 1 ,
				(y_work - screen_ofy-(screen_height-bk_screen_height)) / 1 ,
				(int)(list_xwh*x_line+ofs_x)/1,
				(int)((wht*loop_max/x_line-(wht-ht))),
				(int)((list_xwh*x_line+ofs_x)/1/2+0),
				(int)(((wht*loop_max/x_line-(wht-ht)-0))/2)/1,
				-1);//回転開始

			clip_enable_flg = false;
			// Rows are now drawn relative to the clip origin, so x and y are moved into it.
			x-=((x_work-ofs_x+screen_ofx) / 1 );
			y-=(y_work + screen_ofy) / 1;

		}
		
		item_str = draw_idx_sta;
		for(j = 0 ; j != draw_dip_max ; j++  , item_str++ ) {
			if( x_line == 1 ) {
				x1 = x + ( j % x_line )*xwh;
				y1 = y + (j / x_line )*wht;
			}
			else {
				x1 = x + ( j % x_line )*xwh;
				y1 = y + (j / x_line )*wht;
			}

			int alpha_val = 100;
			int sel_chk;
			int simple = 0;
			sel_chk = KEY_DIR_2;
			__setColor( app , 0x2C2113 );
			setShadowColor( app , 0 );

			// stop_sel -2 turns the highlight off for every row.
			if( item_str == now_sel && sel_flg != 0 && stop_sel != -2 ) {
				sel_chk|=16384;
				simple = 0;
				__setColor( app , 0xFFFF00 );
			}

			if( draw_type == 0 ) {//アイテム一覧
				if( item_str == now_sel && app.selSys != 0 && app.selGrp == 0 ) {
					sel_chk = 65536+16;
					simple = 0;
				}
			}
			else 
			if( draw_type == 13 ) {
			}
			else 
			if( draw_type == 14 ) {
				if( item_str < list_max && list[item_str] >= 9000 ) {
					simple = 0;
				}
			}
			else 
			if( draw_type == 17 ) {
				
			}
			// Rows past list_max keep an empty frame, except type 17, and skip the key request and
			// text.
			if( item_str >= list_max ) {
				//窓表示
				if( draw_type != 17 ) {
						if( simple == 0 ) {
							window_draw( app , x1 , y1 , wh , ht , (KEY_DIR_2) , 0,
							alpha_val );
						}
						else {
							fillRectGradationRGB(x1,y1,wh,ht ,
								(col1_r & 0xFF )|((col1_g & 0xFF )<<8)|((col1_b & 0xFF )<<16),
								(col2_r & 0xFF )|((col2_g & 0xFF )<<8)|((col2_b & 0xFF )<<16),alpha_val,alpha_val,0);
						}
				}
				continue;
			}
			else {
				if( draw_type != 17 ) {
					if( simple == 0 ) {
						window_draw( app , x1 , y1 , wh , ht , 
							sel_chk , 0 , alpha_val );
					}
					else {
						fillRectGradationRGB(x1,y1,wh,ht ,
							(col1_r & 0xFF )|((col1_g & 0xFF )<<8)|((col1_b & 0xFF )<<16),
							(col2_r & 0xFF )|((col2_g & 0xFF )<<8)|((col2_b & 0xFF )<<16),alpha_val,alpha_val,0);
					}
				}
			}
			//初回のみキーリクエスト実行
			if( sys_key_st >= 0 ) {
				// Row j answers to key sys_key_st+j, so a page of five rows from key 100 uses keys
				// 100 to 104.
				sys_key_req( sys_key_st+j , x1, y1 , wh , ht , 1 , 2 );
			}
			//非アクティブ色
			if( alpha_val != 100 )__setColor(app , 0x949494 );

			if( draw_type == 0 ) {
				setFont(0,KEY_DIR_6);//小さいフォント設定
				// Each item owns three strings in draw_str_tbl at list value *3 + 0, 1 and 2: two
				// on the first line, one below.
				drawString_sub( app , draw_str_tbl[list[item_str]*3+0] , x1 + KEY_DIR_10 , y1+10 , (8) );

				drawString_sub( app , draw_str_tbl[list[item_str]*3+1] , x1 + 224 , y1+10 ,(8) );

				drawString_sub( app , draw_str_tbl[list[item_str]*3+2] , x1 + KEY_DIR_10 , y1+10 +KEY_DIR_12 ,(8) );
				
				setFont(0,KEY_DIR_10);
			}
			else {
			if( draw_type == 9 ) {
				// Non-negative entries show the row's own string and a coin when shop_price_list
				// is nonzero. -1 shows an unknown name, -99 a bracketed unknown, and any other
				// negative v names seisoku_point_name[-v-2], so -3 gives index 1.
				if( list[item_str] > -1 ) {
					//(v191)
					drawString_sub( app , draw_str_tbl[item_str] , x1 + KEY_ALL_WORK_IDX , y1+(ht-font_size)/2 ,(9) );

					if( app.shop_price_list[item_str] != 0 ) {
						draw_ptn( app , 195 , x1 , y1 );//金貨
					}

				}
				else {
					if( list[item_str] == -1 ) {
						work_str = "？？？？？？？？？";
					}
					else {
						if(list[item_str] == -99 ) {
							work_str = "【？？？？？？？】";
						}
						else {
						work_str = string.Format("【{0}】",seisoku_point_name[( -list[item_str]-2 )]);
						}
					}
					drawString_sub( app , work_str , x + KEY_ALL_WORK_IDX , y1+(ht-font_size)/2 ,(9) );
				}
			}
			else 
			if( draw_type == 11 ) {
				
				// The half-scale flag is set only around this character draw and cleared straight
				// after.
				chr_draw_scale_half_flg = 1;
				gchr_draw_chr( app , chr_ptn_idx_tbl[app.emy_chr_img[list[item_str]]][1] , x1 + 29 , y1 + 8 + 38 , 
				(short)chr_pat_get( app , app.emy_chr_img[list[item_str]] , 3 , 0 )
				, 100,100,0 , 0 );
				chr_draw_scale_half_flg = 0;

				y_work2 = 0;
				// Each of four slots counts when both emy_btl_no_tbl and emy_pos_set_area are not
				// -1; each counted slot adds a 26-pixel line with both drop names, and the total
				// is printed as the count.
				for( i = 0 ; i != 4 ; i++ ) {
					if( app.emy_btl_no_tbl[list[item_str],i] != -1 ) {
						if( app.emy_pos_set_area[list[item_str],i] != -1 ) {
							if( app.emy_btl_drop_item[list[item_str],i,0] != -1 )work_str = item_nam_tbl[app.emy_btl_drop_item[list[item_str],i,0]];
							else work_str = "なし";
							
							drawString_sub( app , work_str , x1 + 114 , y1+8+y_work2*26 ,(8) );
							if( app.emy_btl_drop_item[list[item_str],i,1] != -1 )work_str = item_nam_tbl[app.emy_btl_drop_item[list[item_str],i,1]];
							else work_str = "なし";
							drawString_sub( app , work_str , x1 + 114+(228) , y1+8+y_work2*26 ,(8) );
							y_work2++;
						}
					}
				}
				drawString_sub( app , "体数　"+get_str_large_num( app , y_work2 , 1) , x1 + 10 , y1+ 88-7 ,(8) );

			}
			else
			if( draw_type == 18 ) {
				drawString_sub( app , draw_str_tbl[item_str] , x1 + 100  , y1 +KEY_DIR_2 ,(9) );
			}
		}
		}

		//エリア外を隠す解除
		if( app.list_camera_cancel == 0 )
		{
			// Ends the clip and restores clip_enable_flg so later drawing is not cut off.
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer] ,-1);
			clip_enable_flg = true;
		}
		
		// Pattern 72 turned 90 or 270 degrees marks more rows above or below, bobbing 0-3 pixels
		// with sysTim/4 % 4; its height sets the x and its width the y because of the turn. Each
		// arrow also requests KEY_DIR_SC_UP or KEY_DIR_SC_DN with 20 pixels of padding.
		if( draw_type == 9 && stop_sel != -2 ) {
			if( draw_idx_sta > 0 || ( sel != 0 && y != 0 ) ) {
				draw_ptn_sub2(app,72,
					(int)(x_work + 135-get_ptn_height(app , 72)/2),
					(int)(y_work - 10 - get_ptn_width(app,72) - app.sysTim/4 % 4),
					100,100 , 0 , 70 , 100 , 0 ,0,0,0, 90 , 0 );
				sys_key_req(KEY_DIR_SC_UP,x_work + 135-get_ptn_height(app , 72)/2-20 ,
					y_work - 10 - get_ptn_width(app,72) - 10,
					get_ptn_height(app , 72)+20,get_ptn_width(app,72)+20,1,2);
			}
			if( draw_idx_sta + draw_dip_max < list_max || ( sel != 0 && y != 0 ) ) {
				draw_ptn_sub2(app,72,
					(int)(x_work + 135-get_ptn_height(app , 72)/2),
					(int)(y_work + wht*(loop_max-1)+ht - 10 + app.sysTim/4 % 4),
					100,100 , 0 , 70 , 100 , 0 ,0,0,0, 270 , 0 );
				sys_key_req(KEY_DIR_SC_DN,x_work + 135-get_ptn_height(app , 72)/2-20 ,
					y_work + wht*(loop_max-1)+ht,
					get_ptn_height(app , 72)+20,get_ptn_width(app,72)+20,1,2);
			}
		}

	}

	/// <summary>
	/// Paged list: draw_dip_max framed rows per page from draw_idx_sta, x_line to a row, wh x ht each,
	/// xwh and wht apart. While the page is dragged (menu_pos_add_x) the page beside it, or the
	/// flick target, slides in one screen away. csr_flg 0 highlights now_sel, 1 shows no highlight
	/// (the focus is elsewhere) and 2 also takes no taps (a prompt is open). Row j gets key
	/// sys_key_st + j unless sys_key_st is negative. draw_type 0 lists items with icon and count, 9
	/// weapons (have_item_list ids, shop_item_list stock entries) with name and options, KEY_DIR_13
	/// quests, and any other type skills with icon.
	/// </summary>
	void item_list_draw2( GameLib app, int x, int y, int wh, int ht, int xwh, int wht, short[] list, string[] draw_str_tbl,
		int draw_idx_sta, int draw_dip_max, int list_max, int x_line, int now_sel, int csr_flg, int draw_type, int ax, int sys_key_st, int mode )
	{
		int page, j, idx, x1, y1, sel_chk, ptn, num;
		// A second page is drawn only while the list is offset by a drag.
		int page_max = ( app.menu_pos_add_x != 0 ) ? 2 : 1;

		for( page = 0 ; page < page_max ; page++ ) {
			idx = draw_idx_sta;
			num = 0;
			if( page != 0 ) {
				// Dragging right brings the previous page in from 960 to the left, dragging left
				// the next page from the right; a flick target overrides the computed start. Start
				// 10, five rows, offset -100: num 1, idx 15, drawn 860 pixels right.
				num = ( app.menu_pos_add_x > 0 ) ? -1 : 1;
				idx = ( app.menu_flick_jump_idx >= 0 ) ? app.menu_flick_jump_idx : draw_idx_sta + num * draw_dip_max;
			}
			for( j = 0 ; j < draw_dip_max ; j++ , idx++ ) {
				x1 = x + app.menu_pos_add_x + 960 * num + ( j % x_line ) * xwh;
				y1 = y + ( j / x_line ) * wht;
				sel_chk = KEY_DIR_2;
				__setColor( app , 0x2C2113 );
				setShadowColor( app , 0 );
				// Only the page under the finger can show the highlight.
				if( page == 0 && idx == now_sel && csr_flg == 0 ) {
					sel_chk |= 16384;
					__setColor( app , 0xFFFF00 );
				}
				window_draw( app , x1 , y1 , wh , ht , sel_chk , 0 , 100 );
				// Rows past the list keep their frame only.
				if( idx < 0 || idx >= list_max || list[idx] < 0 ) {
					continue;
				}
				// Keys are requested only at rest, so rows take no taps mid-slide.
				if( page == 0 && app.menu_pos_add_x == 0 && sys_key_st >= 0 && csr_flg != 2 ) {
					sys_key_req( sys_key_st + j , x1 , y1 , wh , ht , 1 , 2 );
				}
				if( draw_type == 9 ) {
					draw_ptn_sub2( app , get_item_icon( list[idx] ) , x1 + 18 , y1 + 46 , 75 , 75 , 0 , 100 , 100 , 0 , 0 , 0 , 0 , 0 , 0 );
					wep_name_draw( app , app.shop_item_list[idx] , x1 + 64 , y1 + 16 , 0 , 8 );
					// Bits 8-15 of scr_hensu[1740 + stock entry] give the option value passed to
					// wep_option_draw.
					wep_option_draw( app , x1 + 66 , y1 + 52 , ( app.scr_hensu[1740 + app.shop_item_list[idx]] >> 8 ) & 0xff , 0 );
				}
				else if( draw_type == KEY_DIR_13 ) {
					drawString_sub( app , get_pname_chg( app , draw_str_tbl[list[idx]] ) , x1 + KEY_DIR_2 , y1 + ( ht - font_size ) / 2 , 8 );
				}
				else {
					// Type 0 uses item icons, other types skill icons; a negative pattern draws
					// text only, and the icon is centred at 75% of its height.
					ptn = ( draw_type == 0 ) ? get_item_icon( list[idx] ) : get_skill_icon( list[idx] );
					if( ptn >= 0 ) {
						draw_ptn_sub2( app , ptn , x1 + 18 , y1 + ( ht - get_ptn_height( app , ptn ) * 75 / 100 ) / 2 , 75 , 75 , 0 , 100 , 100 , 0 , 0 , 0 , 0 , 0 , 0 );
					}
					drawString_sub( app , draw_str_tbl[list[idx]] , x1 + 64 , y1 + ( ht - font_size ) / 2 , 8 );
					if( draw_type == 0 ) {
						// Materials 93 and 94 are counted in scr_hensu[3575] and [3576], not as items.
						draw_kazu_str_sub( app , ( list[idx] == 93 || list[idx] == 94 ) ? app.scr_hensu[3575 + list[idx] - 93] : item_get( app , list[idx] ) ,
							1 , x1 + wh - 24 , y1 + ( ht - font_size ) / 2 , 0 , 8 , 12 );
					}
				}
			}
		}
	}

	//(v117)共通
int item_list_ctrl(GameLib app , int now_sel , int sel_sta , int chk_key_str , int chk_key_max , int sel_mode ) {
	int sel;
	int i;
	// drag_button_ctrl returns the tapped row, or -1, and keeps app.itemIdxSta and app.itemIdx
	// current.
	sel = drag_button_ctrl( 0 , ref app.itemIdxSta , ref app.itemIdx,true,10);
	if( sel != -1 ) {
		// In mode 0 the first tap moves the cursor with sound 24 and a second tap on the same row
		// confirms; any other mode confirms on the first tap.
		if( sel_mode == 0 ) {
			if( now_sel != sel_sta+sel ) {
				snd_req_sub(app, 24 , 1 );//即時
				now_sel = sel_sta+sel;
			}
			else {
				app.joyTrg |= _KEY_DIR_SELECT;
			}
		}
		else {
			now_sel = sel_sta+sel;
			app.joyTrg |= _KEY_DIR_SELECT;
		}

		return now_sel;
	}
	// With no tap, the selection follows app.itemIdx as the drag control left it.
	if( now_sel != app.itemIdx ) {
		now_sel = app.itemIdx;
	}
	
	//十字キーで選択状態が変化しているなら変更して効果音再生
	for( i = 0 ; i != chk_key_max ; i++ ) {
		// Keys are only read while none of bits 0x4C9 are held in joyCnt. get_sc_key_idx turns the
		// pressed key back into a table index, giving an offset from chk_key_str; the key of the
		// current row confirms, another moves with sound. Only the first matching key counts.
		if( ( app.joyCnt & 0x4C9 ) == 0 && ( app.joyTrg & key_def_tbl[chk_key_str+i] ) != 0 ) {
			sel = get_sc_key_idx(
			(app.joyTrg & key_def_tbl[chk_key_str+i]) ) - chk_key_str;
			if( now_sel == sel_sta + sel ) {
				app.joyTrg |= _KEY_DIR_SELECT;
			}
			else
			if( now_sel != sel_sta + sel ) {
				snd_req_sub(app, 24 , 1 );//即時
				now_sel = sel_sta + sel;
				
			}
			break;
		}
	}
	return now_sel;	
}



	void dram_roll_item_draw( GameLib app , int drag_id , int x , int y , ref int draw_idx_sta , int stop_sel , int draw_type )
	{
		setFont(0,KEY_DIR_12);
		int j,x1,y1;
		int sel_flg = 1;
		string work_str;

		int w = 75;
		// Fill alpha is 75% or, when sys_save[63] is nonzero, 100%, giving top byte 191 or 255.
		if( app.sys_save[63] != 0 ) w = 100;

		if( dram_roll_move_flg[drag_id] == 0 ) {//とまっている時は全体を塗る
			fillRectRGB( x + 1,y + 1,dram_roll_width[drag_id] - 2,dram_roll_height[drag_id] - 2, win_col_tbl[4][0] | (255*w/100 & 255)<<24 , 0,1);
		}
		else {
			fillRectRGB( x + 1,y + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id]*drag_btn_height[drag_id] + 1,dram_roll_width[drag_id] - 2,drag_btn_height[drag_id] - 2, win_col_tbl[4][0] | (255*w/100 & 255)<<24 , 0,1);
		}
		
		int x_work = x1 = x;
		int y_work = y1 = y;
		

		int loop_max = drag_btn_gyo[drag_id];
		int list_max = drag_btn_list_all_num[drag_id];

		// From here y is the top of the button rows rather than of the drum box.
		y += drag_key_area_ofy[drag_id];

		//ドラッグボタン表示
		int sel = dram_button_draw_ctrl( drag_id , ref x , ref y , ref draw_idx_sta );
		if( sel != 0 ){
			// A turning drum draws one extra row so the entry entering view is covered.
			loop_max++;
			sel_flg = 0;
		}
		if( app.list_camera_cancel == 0 ) {
			req_flush(1);

			//(v163)pos,center,disp_siz,r,scale
			g2d_req_init(layer_zoom[cam_layer],
				(x_work + screen_ofx) / 1 ,
				(y_work + 1 - screen_ofy-(screen_height-bk_screen_height)) / 1 ,
				(int)dram_roll_width[drag_id],
				(int)dram_roll_height[drag_id] - 2 ,
				(int)dram_roll_width[drag_id]/2,
				(int)(dram_roll_height[drag_id] - 2 )/2,
				-1);//回転開始

			clip_enable_flg = false;
			x-=((x_work + screen_ofx) / 1 );
			y-=( y_work + 1 + screen_ofy) / 1;
		}
		int item_chk = draw_idx_sta;
		short[] list_tbl = dram_roll_list[drag_id];
		string[] str_tbl = dram_roll_str_list[drag_id];
		short[] ptn_tbl = dram_roll_icon_list[drag_id];

		for(j = 0 ; j != loop_max ; j++  , item_chk++ ) {
			// While turning, only the middle row loop_max/2 is drawn.
			if( dram_roll_move_flg[drag_id] != 0 && j != loop_max / 2 ) {//動いている時は選択場所以外は表示しない
				continue;
			}
			x1 = x;
			y1 = y + j * drag_btn_height[drag_id];
			// Slots wrap over list_max entries: with 6 entries slot 7 becomes 1 and slot -1
			// becomes 5.
			if( item_chk >= list_max ) {
				for( ; item_chk >= list_max ; item_chk -= list_max );
			}
			else if( item_chk < 0 ) {
				while( item_chk < 0)item_chk += list_max;
			}

			int alpha_val = 100;
			int text_mode = 9;
			__setColor( app , 0xFFFFFF );
			setShadowColor( app , 0 );
			
			// Select index -1 lights every row; otherwise only that row lights, and not while
			// dragging or when stop_sel is -2.
			if( drag_btn_select_idx[drag_id] == -1 || j == drag_btn_select_idx[drag_id] ) {
				if( sel_flg != 0 && stop_sel != -2 ) {
					__setColor( app , 0xFFFF00 );
				}
			}
			
			if( draw_type == 1 ) {
				// Title entry 2 is greyed while app.ttlDsp is 0.
				if( list_tbl[item_chk] == 2 && app.ttlDsp == 0 ) {
					__setColor( app , 0x949494 );
					alpha_val = 50;
				}
				drawString_sub( app , "" + title_str_tbl[list_tbl[item_chk]] , x + dram_roll_width[drag_id]/2 , y1 + drag_btn_height[drag_id]/2 -13,(text_mode));
			}
			else 
			if( draw_type == 2 ) {
				// A stock flag of 1 greys the entry and halves its icon alpha.
				if( app.shop_item_list[item_chk] == 1 ) {
					__setColor( app , 0x949494 );
					alpha_val = 50;	
				}
				work_str = str_tbl[list_tbl[item_chk]];
				int w_work;
				w_work = ptn_tbl[list_tbl[item_chk]];
				drawString_sub( app , "" + work_str , x + dram_roll_width[drag_id]/2 , y1 + drag_btn_height[drag_id]/2 -13,(text_mode));
				draw_ptn_sub2(app,w_work,x + 30 - 5 , y1 + 5,100,100,0,100,alpha_val,0,0,0, 0 ,0 ,0);
			}
			else 
			if( draw_type == 3 ) {
				drawString_sub( app , "" + str_tbl[item_chk] , x + dram_roll_width[drag_id]/2 , y1 + drag_btn_height[drag_id]/2 -13,(text_mode));

			}
			else
			if( draw_type == 4 ) {
				draw_kazu_str_sub( app , 
					list_tbl[item_chk] ,//list
					1 ,//num
					x + dram_roll_width[drag_id]/2 , y1 + drag_btn_height[drag_id]/2 -13,//x,y
					1,//table
					text_mode ,//font size
					19 );//max
			}
			else 
			if( draw_type == 5 ) {
				// As in type 9 of item_list_draw, -1 shows an unknown name and other negative v
				// name seisoku_point_name[-v-2]; -99 has no case of its own here.
				if( list_tbl[item_chk] > -1 ) {
					drawString_sub( app , str_tbl[item_chk] , x + dram_roll_width[drag_id]/2 , y1 + drag_btn_height[drag_id]/2 -13,(text_mode));
				}
				else {
					if( list_tbl[item_chk] == -1 ) {
						work_str = "？？？？？？？？？";
					}
					else {
						work_str = string.Format("【{0}】",seisoku_point_name[( -list_tbl[item_chk]-2 )]);
					}
					drawString_sub( app , work_str , x + dram_roll_width[drag_id]/2 , y1 + drag_btn_height[drag_id]/2 -13,(text_mode));
				}
			}
			else {
				drawString_sub( app , "" + str_tbl[item_chk] , x + dram_roll_width[drag_id]/2 , y1 + drag_btn_height[drag_id]/2 - 13,(text_mode));
			}

		}
		if( app.list_camera_cancel == 0 )
		{
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer] ,-1);
			clip_enable_flg = true;
		}
	
		// At rest, two bands each 30% of the drum height shade the edges: the top fades from 100
		// to 0, the bottom from 0 to 100, red 13, green 23, blue 40 packed low byte first.
		if( dram_roll_move_flg[drag_id] == 0 ) {
			j = dram_roll_height[drag_id] * 30 / 100;
			fillRectGradationRGB( x_work + 2 , y_work + 2 , 
				dram_roll_width[drag_id] - 4 , j ,
				13 | (23<<8) | (40<<16) , 13 | (23<<8) | (40<<16) , 100,00,0);
			fillRectGradationRGB(x_work + 2 , y_work + dram_roll_height[drag_id] - 2 - j,
				dram_roll_width[drag_id] - 4 , j , 13 | (23<<8) | (40<<16),13 | (23<<8) | (40<<16) , 00 , 100 , 0 );
			window_draw( app , x_work,y_work,(int)dram_roll_width[drag_id],(int)dram_roll_height[drag_id] , 16 , 11 , 100 );
		}
		else {
			window_draw( app , x_work,y_work + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id]*drag_btn_height[drag_id],(int)dram_roll_width[drag_id],(int)drag_btn_height[drag_id] , 16 , 11 , 100 );

		}

		// yy is the top of the selected row, where the highlight bar and both side marks go.
		int yy = y_work + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id]*drag_btn_height[drag_id];
		// Fixed point with 65535 as one: width 300 gives hw 2473946, and adding 58982 before
		// dividing rounds up, so ptn_scale is 3775, which is (300+2)*100/8.
		int hw = (int)(dram_roll_width[drag_id]+2)*65535/8;
		int ptn_scale = (hw*100+58982)/65535;
		// The bar's alpha pulses with sysTim through icade_col_par_get_sub.
		draw_ptn_sub2(app,60,x_work-1,yy+3,ptn_scale,100,0,100,icade_col_par_get_sub( 2, app.sysTim ),0,0,0, 0 ,0 ,0);

		draw_ptn( app , 0,x_work-12 ,yy + 3);
		draw_ptn( app , 0,x_work + (int)dram_roll_width[drag_id] - 13 ,yy + 3);

		setFont(0,KEY_DIR_10);

	}
	/// <summary>
	/// dram_button_ctrl fills the drum's start entry into no and a tap or flag into sel_flg.
	/// </summary>
	int dram_item_list_ctrl(GameLib app , int drag_id , long key) {
		int sel;
		int sel_flg = 0;
		int no = 0;
		sel = dram_button_ctrl( drag_id , ref no , ref sel_flg ,true,key);
		int ret_val;
		int c;
		if( sel != -1 ) {
			// A tapped row maps to no+sel, wrapped once by the entry count: start 4, row 3, six
			// entries gives 1; that entry is returned and the tap confirms through joyTrg.
			c = no + sel ;
			if( c >= drag_btn_list_all_num[drag_id] ) {
				c -= drag_btn_list_all_num[drag_id];
			}
			ret_val = c;
			app.joyTrg |= _KEY_DIR_SELECT;
			return ret_val;
		}
		// With no tap, sel_flg from dram_button_ctrl is returned unchanged.
		ret_val = sel_flg;
		return ret_val;
	}

#endregion
	//
	void menu_title_draw(
	GameLib app , int x , int y ,string def_str = null , int ptn = -1 )
	{
		int x1;

		x1 = x;
		setFont(0,KEY_DIR_6);//小さいフォント設定
		// Text begins 102 pixels in, or 128 when an icon takes the left.
		if( ptn == -1 ) {
			x1 += 102;
		}
		else {
			x1 += 128;
		}
		draw_ptn_sub2(app,1300,x,y,100,100,0,100,100,0,0,0, 0 ,0 ,0);
		__setColor( app , 0xFFFFFF );
		// A null def_str falls back to app.menu_title.
		if( def_str != null ) {
			drawString_sub( app , def_str , x1 , y + 14 * 2 ,(9));
		}
		else {
			drawString_sub( app , app.menu_title , x1 , y + 14 * 2 ,(9));
		}
		if( ptn != -1 ) {
			draw_ptn_sub2(app, ptn, x + 26 - 8 , y + 12 , 100,100,
			0,100,100,0,0,0, 0 ,0 ,0);
		}
		// Restores the default font after the small title font.
		setFont(0,KEY_DIR_10);


	}
}
