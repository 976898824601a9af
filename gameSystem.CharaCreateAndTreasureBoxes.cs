/*
 * Sets up character slots and treasure-box state in a partial gameSystem that works on the
 * parallel gchr_* arrays of a GameLib instance. gchr_Chara fills one slot from its spawn
 * parameters, converts tile positions to units of 60, and applies warp, continue and ride
 * positions for special slots. For box images it reads the opened bits kept in scr_hensu from
 * index 320 upward. tbox_open, tbox_close and tbox_open_chk all derive the same word and bit from
 * map_item_max_sum and map_item_max_tbl. The top_draw functions queue at most two draw requests
 * and replay them later through draw_chr or draw_chr_alpha.
 */
using System;
using UnityEngine;
using Project3D;

public partial class gameSystem
{
    /// <summary>
    /// Turned on only around the draw calls in top_draw_chr_disp for image mode 0; draw_chr_alpha
    /// reads it to draw at a rate of 50 instead of 100.
    /// </summary>
    private int chr_draw_scale_half_flg;
    //------------------------.
    //	主人公作成	   .
    //------------------------.
	private void gchr_Chara( GameLib app, int num, short x, short y, sbyte image_num, sbyte muki, sbyte char_type, sbyte move_type, short char_hp, short char_str, 
								short char_def1, short char_def2, short char_spd, sbyte char_think, sbyte char_dam, sbyte char_alp, short char_eve, sbyte char_ang ) {
		int wari_flg = 0;
		int wk_x, wk_y;
		int[] wk_msize	= { 5,3,3 };
		short old_x, old_y;
		int load_cnt = 0;
		int worp_flg = 0;
		float rate;
		// Rows are picked by char_think 1 to 8: column 0 is ORed into gchr_flg and column 1 into
		// gchr_flg2, so any char_think above 8 would index past the table.
		int[][] dir_num = {
			new int[]{	USER_KEY_BUTTON_MAX,			0 },
			new int[]{	SYS_KEY_BUTTON_ON,			0 },
			new int[]{	128,			0 },
			new int[]{	128,			8 },
			new int[]{	192,			8 },
			new int[]{	(1<<21),		0 },
			new int[]{	(1<<22),		0 },
			new int[]{	(1<<23),		0 }
		};
		//	キャラ数チェック
		if( num >= 200 ) return;
		//
		app.gchr_record[num] = (sbyte)-1;

		// Unless muki is 127, the tens digit becomes the starting animation count and the units
		// digit stays as the direction, so muki 23 gives load_cnt 2 and muki 3.
		if (muki != 127)
		{
			load_cnt = (muki / 10);
			muki %= 10;
		}
		// For char_type 5 with a box image, the height comes from char_def2, which is then zeroed
		// so the later offset code adds nothing, and the image is replaced from tbox_item (96
		// gives 110, anything else gives 82).
		if ((char_type == 5) && ((image_num == KEY_DIR_ANA_ALL2) || (image_num == KEY_DIR_ANA_ALL4) || (image_num == KEY_DIR_ALL)))
		{
			app.gchr_h[ num ] = char_def2;
			char_def2 = 0;
			if ( tbox_item == 96)
			{
				image_num = 110;
			}
			else if ( tbox_item == 97)
			{
				image_num = 82;
			}
			else
			{
				image_num = 82;    
			}
            wari_flg = 1;
        }
		else if ((image_num != KEY_DIR_ANA_ALL2) && (image_num != KEY_DIR_ANA_ALL4) && (image_num != KEY_DIR_ALL))
		{
            app.gchr_h[ num ] = char_hp;
            char_hp = 0;
		}
		else
		{
			app.gchr_h[ num ] = 0;
		}

		app.gchr_zoom[num] = 100;
		// Only the low byte of char_ang is kept, so an sbyte of -56 gives a zoom of 200.
		if ( char_ang != 0){
            app.gchr_zoom[num] = (short)(char_ang & 0xff );
		}
        app.gchr_image[num] = -1;
        app.gchr_angle[ num ] = 0;
        app.gchr_load[num] = (short)(-1);
        app.gchr_s_chr[ num ] = (sbyte)(99 );
        app.gchr_anime[ num ] = (short)load_cnt;
        app.gchr_anime_wait[ num ] = System.DateTime.MinValue;
        app.gchr_muki_wait[ num ] = 0;
        app.gchr_move_muki_dir[ num ] = 0;

        app.gchr_col[num] = 0;
		if ( char_alp == 0){
			app.gchr_alpha[num] = 100;
		}
		else{
			int wk_rgb;
			// The low byte is split three ways: 240 and up select colour wk_rgb-237 at full alpha
			// (241 gives 4); 100 to 239 put the hundreds digit in gchr_col and the remainder minus
			// one in alpha (150 gives colour 1, alpha 49); below 100, alpha is the value minus
			// one.
			wk_rgb = (int)( char_alp & 0xff);
			if ( wk_rgb >= 240){
				wk_rgb = wk_rgb -240 +3;
				app.gchr_col[num] = (short)wk_rgb;
				app.gchr_alpha[num] = 100;
			}
			else {
				if ( wk_rgb >= 100){
					int wk_scol = wk_rgb / 100;
					wk_rgb = wk_rgb % 100;
					app.gchr_col[ num ] = (short)wk_scol;
				}
				app.gchr_alpha[num] = (sbyte)( wk_rgb -1);
			}
		}
						//	パターン初期化
		if( char_def2 == 255 ){
			old_x = (short)( 5880 +char_spd*2 );
			if ( app.scr_hensu[ old_x ] != 0){
				x = app.scr_hensu[ old_x ];
				y = app.scr_hensu[ old_x +1 ];
			}
			app.gchr_record[ num ] = (sbyte)( char_spd *2);
		}
		if( num == app.plyIdx ) {
			// Maps the direction to degrees in the range -180 to 90: muki 1 gives 0, 2 gives 90, 3
			// gives -180, 4 gives -90.
			rate = ((muki - 1) & 3) * 90 < 180 ? ((muki - 1) & 3) * 90 : ((muki - 1) & 3) * 90 - 360;
			app.gchr_image[ num ] = (short)( -1 );
            app.gchr_angle[ num ] = 0;
            app.gchr_load[ num ] = (short)( -1 );
			// The player model comes from player_model_tbl, indexed by scr_hensu[269] and offset
			// by 2, and is built with mode 1 instead of 0.
			image_num = (sbyte)(player_model_tbl[ app.scr_hensu[ 269 ] ]+2);
			gchr_model_make( app, 1, num, image_num, char_type, x, y, app.gchr_h[num], muki, char_str, char_def1, app.gchr_zoom[num],0, 0 );
		}
		else {
			rate = ((muki - 1) & 3) * 90 < 180 ? ((muki - 1) & 3) * 90 : ((muki - 1) & 3) * 90 - 360;
			if ( wari_flg != 0)
			{
				gchr_model_make( app, 0, num, image_num, char_type, x, y, app.gchr_h[num], muki, 1, 1, app.gchr_zoom[num],0, char_dam );
			}
			else if ((image_num != KEY_DIR_ANA_ALL2) && (image_num != KEY_DIR_ANA_ALL4) && (image_num != KEY_DIR_ALL))
			{
				gchr_model_make( app, 0, num, image_num, char_type, x, y, app.gchr_h[num], muki, char_str, char_def1, app.gchr_zoom[num],0, char_dam );
			}
			else
			{
				gchr_model_make( app, 0, num, image_num, char_type, x, y, app.gchr_h[num], muki, 1, 1, app.gchr_zoom[num],0, char_dam );
			}
		}
		wk_x = wk_y = wk_msize[0]*0;
		// For char_type 0 and 1, char_hp and char_str act as sub-tile offsets after scaling (x 3
		// with char_hp 10 gives 190) and are then zeroed, which also zeroes the later collision
		// width and spc_type that read them.
		if( char_type == 0 || char_type == 1 ) {
			x *= 60;				//	サイズ変換
			x += char_hp;			//	微調整
			char_hp = 0;
			y *= 60;
			y += char_str;
			char_str = 0;
		}
		else {
			x *= 60;			//	サイズ変換
			y *= 60;
		}
		// The position saved here is the one before the warp target replaces it; worpFlg is
		// consumed, and the local worp_flg carries the warp on to the player block below.
		if( num == app.plyIdx && (app.worpFlg!=0) ) {   //key078可変
			app.scr_hensu[ 1111 ] = x;	//	ワープ前の位置を保存
			app.scr_hensu[ 1112 ] = y;
			app.scr_hensu[ 316 ] = (short)( muki );		//	向き
			//	ワープ先変数設定
			if( app.worpPosX >= 0 ) {	//	位置変数を使用する場合
				x = (short)( app.worpPosX );
				y = (short)( app.worpPosY );
				muki = app.worpMuki;
			}
			if( app.worpFlg == 2 ) {
				app.worpWalk = 0;
				app.quick_save_flg = 2;
			}
			app.worpFlg = 0;
			worp_flg = 1;
		}
        app.gchr_spc[ num ] = (sbyte)(-1);
        app.gchr_eve[ num ] = (sbyte)char_eve;
        app.gchr_flg[ num ] |= (int)gframe.flag.GCHR_STATUS_APPEAR;
        app.gchr_image_num[ num ] = (sbyte)( image_num );
        app.gchr_ofs_x[ num ] = (sbyte)( 0 );
        app.gchr_ofs_y[ num ] = (sbyte)( 0 );
		// Box images keep char_hp as a parameter; for other images, char_def2 and char_spd above
		// 100 become sprite offsets (105 gives 5), while smaller values shift the position
		// directly.
		if( image_num == KEY_DIR_ANA_ALL2 || image_num == KEY_DIR_ANA_ALL4 || image_num == KEY_DIR_ALL ) {
            app.gchr_para1[ num ] = (short)( char_hp );
		} else {
			if( char_def2 != 255 ) {
				if( (int)char_def2 > 100 ) {
                    app.gchr_ofs_x[ num ] = (sbyte)( (int)char_def2 - 100);
				} else {
					x += char_def2;
				}
				if( char_spd > 100 ) {
                    app.gchr_ofs_y[ num ] = (sbyte)( (int)char_spd - 100);
				} else {
					y += char_spd;
				}
			}
		}
        app.gchr_flg_old[ num ] = (sbyte)( 0 );	//	旧状態
        app.gchr_ofy[ num ] = (sbyte)( 0 );		//	ジャンプ変数
        app.gchr_ofy_tim[ num ] = 0;
		//  出現位置
        app.gchr_make_x[ num ] = old_x = x;
        app.gchr_make_y[ num ] = old_y = y;
        app.gchr_make_muki[ num ] = app.gchr_muki[ num ] = app.gchr_move_muki[ num ] = muki;
        app.gchr_make_ang[ num ] = char_ang;
		app.gchr_ang[ num ] = app.gchr_make_ang[ num ];
        app.gchr_move_type[ num ] = move_type;
        app.gchr_ptn_cnt[ num ] = (sbyte)( 0 );
        app.gchr_think_cnt[ num ] = (sbyte)( 0 );
        app.gchr_muki_chg[ num ] = app.gchr_act_cnt[ num ] = app.gchr_stp_cnt[ num ] = (sbyte)( 0 );
		//  現在位置
        app.gchr_object_h[ num ] = 0;
        app.gchr_object_h_spd[ num ] = 0;
        app.gchr_old_x[ num ] = app.gchr_object_x[ num ] = app.gchr_x[ num ] = x;
        app.gchr_old_y[ num ] = app.gchr_object_y[ num ] = app.gchr_y[ num ] = y;
        //  キャラクター設定
        app.gchr_char_type[ num ] = char_type;
        app.gchr_atr_type[ num ] = (int)gframe.map_atr_mode.HITATR_HIT;
		if( image_num == KEY_DIR_ANA_ALL2 || image_num == KEY_DIR_ANA_ALL4 || image_num == KEY_DIR_ALL ) {
            app.gchr_atr_size_x[ num ] = (short)( 60 );
            app.gchr_atr_size_y[ num ] = (short)( 60 );
		}
		else {
            app.gchr_atr_size_x[num] = (short)(char_str * 60);
            app.gchr_atr_size_y[num] = (short)(char_def1 * 60);
		}
		// Must run before the event branch below, which assigns gchr_flg2 outright and would
		// discard the bits added here.
		if( char_think != 0 ) {
            app.gchr_flg[ num ] |= dir_num[char_think - 1][ 0 ];
            app.gchr_flg2[ num ] |= dir_num[char_think - 1][ 1 ];
		}

		// A low byte above 100 also marks the character for additive blending, matching the 101 to
		// 239 colour split applied to gchr_alpha earlier.
		if ( char_alp != 0){
			int alp = (int)( char_alp & 0xff);
			if (alp > 100){
				char_alp = (sbyte)( alp -100 );
                app.gchr_flg[ num ] |= (int)gframe.flag.GCHR_STATUS_ADD_BLEND;
			}
		}
		
		if (char_alp <= 0 || char_alp > 100)
		{
			char_alp = 100;
		}
		else if ( char_alp == 1 )
		{
			char_alp = 0;
		}

		// Boxes get one hit point and no special type; other characters store char_hp as their
		// special type with zero hit points.
		if (image_num == KEY_DIR_ANA_ALL2 || image_num == KEY_DIR_ANA_ALL4 || image_num == KEY_DIR_ALL) {
			app.gchr_spc_type[ num ] = 0;
			app.gchr_hp[ num ] = app.gchr_hp_max[ num ] = (short)( 1 );
		} else {
			app.gchr_spc_type[ num ] = (sbyte)( char_hp );
			app.gchr_hp[ num ] = app.gchr_hp_max[ num ] = (short)( 0 );
		}
        //  移動設定
        app.gchr_spd[ num ] = 12;
        app.gchr_bas_spd[ num ] = (short)( 6 );
        app.gchr_make_z[ num ] = app.gchr_old_z[ num ] = app.gchr_object_z[ num ] = app.gchr_z[ num ] = app.gchr_bef_z[ num ] = app.gchr_add_pru[ num ] = (short)(0);
		//	モーションブラー
        app.gchr_add_pru_cnt[ num ] = app.gchr_rot_add[ num ] = app.gchr_rot_add_frame[ num ] = (sbyte)( 0 );
		//	会話中
        app.gchr_talk_flg[ num ] = (sbyte)( -1 );
		//	回転方向データ決定
        app.gchr_ang_idx[ num ] = 0;
		//	ブレンド残像
        app.gchr_blend_add_cnt[ num ] = 0;

        if ( num == app.plyIdx ) {
			//	メイン位置設定
            app.con_mst_flg = 0;
			//	コンティニューデータセット
			if( app.continue_flg != 0 ) {
				float fx = player_pos_hensu_get_f( app, app.scr_hensu, 0 );
				float fy = player_pos_hensu_get_f( app, app.scr_hensu, 1 );
				float fh = player_pos_hensu_get_f( app, app.scr_hensu, 2 );
				x = app.gchr_x[ num ] = app.gchr_object_x[ num ] = app.gchr_old_x[ num ] = (short)( fx *60 );	//キー095
				y = app.gchr_y[ num ] = app.gchr_object_y[ num ] = app.gchr_old_y[ num ] = (short)( fy *60 );
				// The new spawn position in scr_hensu 296 and 297 is held in old_x and old_y, then
				// written back to the same slots and to gchr_make_* below.
				old_x = (short)( app.scr_hensu[ 296 ] );		//	新出現位置を一時保存	//キー123
				old_y = (short)( app.scr_hensu[ 297 ] );
				muki = app.gchr_muki[ num ] = app.gchr_move_muki[ num ] = app.gchr_make_muki[ num ] = (sbyte)( app.scr_hensu[ 1110 ] );
				char_ang = app.gchr_ang[ num ] = app.gchr_make_ang[ num ] = 0;
        		app.con_mst_flg = 1;
				app.continue_flg = 0;
				app.quick_save_cansel = 0;
				//
				app.continue_pos_chk_flg = 1;
				app.ply_old_x = x;
				app.ply_old_y = y;
				FieldManager.ObjectPosSet( num , fx , fh , fy , player_pos_hensu_get_f( app, app.scr_hensu, 3 ) , 0.0f );
			} else if( app.worpWalk!=0 ) {//key078可変
				// Even directions move x and odd directions move y by worpWalk/4 tiles; (muki&2)-1
				// is -1 or +1, so muki 2 with worpWalk 8 adds 120 to x, while muki 3 moves y by
				// -120.
				if( (muki & 1) == 0 ) {
					x += (short)( (((muki & 2) -1) *(app.worpWalk/4)) *60 );
					app.gchr_old_x[ num ] = app.gchr_object_x[ num ] = app.gchr_x[ num ] = x;
				} else {
					y += (short)( ((1-(muki & 2)) *(app.worpWalk/4)) *60 );
					app.gchr_old_y[ num ] = app.gchr_object_y[ num ] = app.gchr_y[ num ] = y;
				}
			} else if( worp_flg != 0 ) {
				if (worp_flg == 1){//key078可変(1)
					rate = ((muki - 1) & 3) * 90 < 180 ? ((muki - 1) & 3) * 90 : ((muki - 1) & 3) * 90 - 360;
				}else{
					rate = player_pos_hensu_get_f( app, app.scr_hensu, 3 );
				}
				// A height of 9999 is passed to ObjectPosSet instead of a real height.
				FieldManager.ObjectPosSet( num , x /60.0f , 9999.0f , y /60.0f , rate , 0.0f );
			}
			// A positive scr_hensu[299], the same value the box code uses as the map number,
			// triggers chara_worp below; otherwise the player position is stored in slots 251 and
			// 252.
			if( app.scr_hensu[ 299 ] <= 0 ) {
				app.scr_hensu[ 251 ] = app.gchr_x[ app.plyIdx ];
				app.scr_hensu[ 252 ] = app.gchr_y[ app.plyIdx ];
			}
			app.gchr_hp[ num ] = app.gchr_hp_max[ num ] = (short)( 1 );
			app.scr_hensu[ 296 ] = app.gchr_make_x[ num ] = (short)( old_x );	//	新出現位置を戻す
			app.scr_hensu[ 297 ] = app.gchr_make_y[ num ] = (short)( old_y );
			//	仮の位置をセット
			player_pos_hensu_set( app, app.scr_hensu, (short)(x), (short)(y), (short)(muki) );

			//	ワープチェック
			if( app.scr_hensu[ 299 ] > 0 ) {
				chara_worp( app, FieldManager.ObjectPosGet( app.plyIdx ) , FieldManager.ObjectAngleGet( app.plyIdx ) );	//ワープ
			}
			//	登録判定実行
			app.gchr_flg[ num ] |= (int)gframe.flag.GCHR_STATUS_MAP | (int)gframe.flag.GCHR_STATUS_HANTE;
			app.gchr_atr_type[ num ] = (int)gframe.map_atr_mode.HITATR_HIT;
			app.scr_hensu[ 92 ] = (short)( app.gchr_muki[ app.plyIdx ] );
			//	演出設定
			gctrl_play_make( app, num );
			//	エリア設定
			emy_pos_area_set( app, x, y );
			app.con_mst_flg++;
		}
		else if (num == 1 && image_num == 98)
		{
			// Slots 1 and 2 with images 98 and 99 take their position and direction from
			// world_ride_pos_get entries 0 and 1; slot 2 is also flagged as flying.
			app.gchr_x[num] = app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_make_x[num] = world_ride_pos_get(app,0,0);
			app.gchr_y[num] = app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_make_y[num] = world_ride_pos_get(app,0,1);
			muki = app.gchr_muki[num] = app.gchr_move_muki[num] = app.gchr_make_muki[num] = (sbyte)world_ride_pos_get(app,0, 2);
			char_ang = app.gchr_ang[num] = app.gchr_make_ang[num] = 0;
		}
		else if (num == 2 && image_num == 99)
		{
			app.gchr_x[num] = app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_make_x[num] = world_ride_pos_get(app,1,0);
			app.gchr_y[num] = app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_make_y[num] = world_ride_pos_get(app,1,1);
			muki = app.gchr_muki[num] = app.gchr_move_muki[num] = app.gchr_make_muki[num] = (sbyte)world_ride_pos_get(app,1, 2);
			char_ang = app.gchr_ang[num] = app.gchr_make_ang[num] = 0;
			app.gchr_flg[num] |= (int)gframe.flag.GCHR_STATUS_FLY;
		}
		else if( image_num == KEY_DIR_ANA_ALL2 || image_num == KEY_DIR_ANA_ALL4 || image_num == KEY_DIR_ALL ) {
			
			// The first box slot created becomes tboxIdx, and each box's index on the map is its
			// slot distance from that one, so boxes must occupy consecutive slots in map order.
			if (app.tboxIdx == -1)
			{
				app.tboxIdx = num;
			}

			wk_y = num - app.tboxIdx;
			wk_x = get_map_item_cnt(app, app.scr_hensu[299], app.scr_hensu[300]);

			//宝箱
			if ((wk_y < 64) && (wk_y < wk_x )&& (tbox_open_chk(app, app.scr_hensu[299], wk_y ) != 0))
			{
				//開けた
				tbx_open_set(app,num, 1);
				//宝箱用マーク登録
				mini_map_point_set(app,x, y , app.gchr_atr_size_x[num], app.gchr_atr_size_y[num],-1);
			}
			else
			{
				var  pChr = getClassItemTbxPicChangeTbl( app,num,0 );
				//開けていない	//宝箱
				if (pChr != null)
				{
					app.gchr_image_num[num] = (sbyte)pChr.picCl;
				}
				//宝箱用マーク登録
				mini_map_point_set(app,x, y , app.gchr_atr_size_x[num], app.gchr_atr_size_y[num],3);
			}
		
			map_item_max_add(app, -1, wk_y);
		}
		else if( char_type == KEY_DIR_SC_UP ) {				//	メインOBJ
			mini_map_point_set( app, app.gchr_x[num], app.gchr_y[num] , app.gchr_atr_size_x[num], app.gchr_atr_size_y[num],2 );
		}
		else if( char_type == KEY_DIR_SC_DN ) {			//	イベント動作用
			// The assignment replaces every earlier gchr_flg2 bit; cases 1 and 2 keep the lowest
			// slot number in mst_chr_idx or obj_chr_idx, and case 3 changes nothing further.
			app.gchr_flg2[num] = (int)gframe.flag2.GCHR2_EVE;
			switch( move_type ) {
			case 0:			//	会話（ワープ使用前提）
				app.worp_chr_idx = num;
                app.gchr_flg[ num ] |= KEY_DIR_2;
                app.gchr_char_type[ num ] = (sbyte)(2);
                app.gchr_move_type[ num ] = (sbyte)(1);
				break;
			case 1:			//	会話のみ
				if( (int)app.mst_chr_idx > num ) app.mst_chr_idx = num;
                app.gchr_flg[ num ] |= KEY_DIR_2;
                app.gchr_char_type[ num ] = (sbyte)(2);
                app.gchr_move_type[ num ] = (sbyte)(1);
				break;
			case 2:			//	イベント物
				if( (int)app.obj_chr_idx > num ) app.obj_chr_idx = num;
                app.gchr_flg[ num ] |= KEY_DIR_2;
                app.gchr_char_type[ num ] = (sbyte)(2);
                app.gchr_move_type[ num ] = (sbyte)(1);
				break;
			case 3:			//	不明
				break;
			}
		}
		else if( move_type == 5 ) {					//	重みつき板
			mov_flor_init( app, num );
		}
		else if( move_type >= 10 && move_type <= 13 ) {		//	転ぶ板
			app.gchr_hp[num] = 1;
			app.gchr_spd[ num ] = app.gchr_bas_spd[ num ] = (short)( 6 );
		}
		//	高さ取得
		gchr_hig_get( app, num, app.gchr_x[num], app.gchr_y[num] );
	}
	//
	private void tbx_open_set( GameLib app, int num, int init_flg = 0 ) {
		// Rows map a closed box image to its open image and end at the -1 sentinel; an image found
		// in no row leaves image_num at 0.
		sbyte[][] dat_tbl = {
			new sbyte[]{ KEY_DIR_ANA_ALL2, KEY_DIR_ANA_ALL3 },
			new sbyte[]{ KEY_DIR_ANA_ALL4, KEY_SENSOR_INIT },
            new sbyte[]{KEY_DIR_ALL, KEY_DIR_MAX },
            new sbyte[] { -1,   0 }
		};
		int cnt = 0;
		sbyte image_num = 0;

		ItemTbxPicChangeTbl pChr = getClassItemTbxPicChangeTbl( app,num,0 );
		if (pChr != null)
		{
			//個別指定がある。
			image_num = (sbyte)pChr.picOp;
		}
		else
		{
			while( dat_tbl[cnt][0] != -1 ) {
				if( app.gchr_image_num[num] == dat_tbl[cnt][0] ) {
					image_num = (sbyte)dat_tbl[cnt][1];
					break;
				}
				cnt++;
			}
		}
		app.gchr_image_num[num] = image_num;
		app.gchr_flg[num] |= (int)gframe.flag.GCHR_STATUS_OPEN;

		// init_flg picks the "Open State" animation for a box that is already open at creation,
		// and "Open" for one being opened now.
		if (init_flg != 0)
		{
			FieldManager.ObjectAnimeReset( num );
			FieldManager.ObjectAnimeSet( num , "Open State" , true );
		}
		else
		{
			FieldManager.ObjectAnimeReset( num );
			FieldManager.ObjectAnimeSet( num , "Open" , true );			
		}
	}
	//
	private void tbox_open( GameLib app, int map_num, int cnt ) {
		// A map with a sum of -1 has no boxes; cnt must be below that map's count. The global box
		// number cnt+sum selects word 320+num/KEY_DIR_2 and bit num%KEY_DIR_2, masked to 16 bits.
		if( map_item_max_sum[ map_num ] == -1 ) return;
		if( map_item_max_tbl[ map_num ] <= cnt ) return;
		int flg;
		int num = cnt + map_item_max_sum[ map_num ];
		int s_cnt = num %KEY_DIR_2;
		int a_cnt = num /KEY_DIR_2;

		flg = 320 +a_cnt;
		app.scr_hensu[ flg ] = (short)( (int)(app.scr_hensu[ flg ] &0xffff ) | (int)(1 << s_cnt) & 0xffff);
	}
	//
	private void tbox_all_close( GameLib app ) {
		int map_num, cnt;
		int num;
		get_map_item_init(app);
		// Loads the item tables first, then clears every box bit on maps 0 to 99.
		for( map_num = 0; map_num < 100; map_num++ ) {
			for( cnt = 0; cnt < map_item_max_tbl[ map_num ]; cnt++ ) {
				tbox_close( app, map_num, cnt );
			}
		}

	}
	private void tbox_close( GameLib app, int map_num, int cnt ) {
		if( map_item_max_sum[ map_num ] == -1 ) return;
		if( map_item_max_tbl[ map_num ] <= cnt ) return;
		int flg;
		int num = cnt + map_item_max_sum[ map_num ];
		int s_cnt = num %KEY_DIR_2;
		int a_cnt = num /KEY_DIR_2;

		flg = 320 +a_cnt;
		// Clears the same bit that tbox_open sets, leaving the other boxes in that word unchanged.
		app.scr_hensu[ flg ] = (short)( (int)(app.scr_hensu[ flg ] &0xffff ) & ~(1 << s_cnt) &0xffff);
	}
	//
	private int tbox_open_chk( GameLib app, int map_num, int cnt ) {
		get_map_item_init(app);
		if( map_item_max_sum[ map_num ] == -1 ) return 0;
		// A nonzero scr_hensu[319] requests a reset: on the next check for a map that has boxes,
		// every box is closed and the request is cleared before the bit is read.
		if (app.scr_hensu[319] != 0)
		{
			tbox_all_close(app);
			app.scr_hensu[319] = 0;
		}
		if( map_item_max_tbl[ map_num ] <= cnt ) return 0;
		int flg;
		int num = cnt + map_item_max_sum[ map_num ];
		int s_cnt = num %KEY_DIR_2;
		int a_cnt = num /KEY_DIR_2;
		if (app.scr_hensu[319] != 0)
		{
			tbox_all_close(app);
		}
		flg = 320 + a_cnt;
		// Returns 1 when the box bit is set and 0 otherwise, including for an unknown map or an
		// out-of-range cnt.
		if( ((int)app.scr_hensu[ flg ] &0xffff &(1 << s_cnt)) != 0 ) return 1;
		return 0;
	}
	private int tbx_open_num_get( GameLib app, int map_num ) {
		int cnt;
		int ret = 0;
		get_map_item_init(app);
		// Counts open boxes by checking each index below the map's count.
		for( cnt = 0; cnt < map_item_max_tbl[ map_num ]; cnt++) {
			if( tbox_open_chk( app, map_num, cnt ) != 0 ) ret++;
		}
		return ret;
	}

	//
	private bool gchr_chk_life( GameLib app, int num ) {
		// True only when the flags masked with KEY_DIR_3 equal exactly 1.
		if( ((int)app.gchr_flg[ num ] &KEY_DIR_3) == 1 ) return true;
		return false;
	}
	//
	private void gchr_Reset( GameLib app, int num ) {
		//	現位置の判定消去
		set_hit_atr( app, app.gchr_object_x[ num ], app.gchr_object_y[ num ], (int)app.gchr_atr_size_x[ num ], (int)app.gchr_atr_size_y[ num ], false );
		//	位置再セット
		app.gchr_old_x[ num ] =
        app.gchr_object_x[ num ] =
        app.gchr_x[ num ] = app.gchr_make_x[ num ];
		app.gchr_old_y[ num ] =
        app.gchr_object_y[ num ] =
        app.gchr_y[ num ] = app.gchr_make_y[ num ];
		app.gchr_muki[ num ] = app.gchr_move_muki[ num ] = app.gchr_make_muki[ num ];
		app.gchr_ang[ num ] = app.gchr_make_ang[ num ];
	}
	//
	private void top_draw_chr_init( GameLib app ) {
		app.top_draw_cnt = 0;
	}
	private void top_draw_chr_req( GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int img_mode ) {
		// Requests past the second are dropped; trans_mode is captured now so replay uses the mode
		// active at request time.
		if( app.top_draw_cnt >= 2 ) return;
		int cnt = app.top_draw_cnt;
		app.top_draw_idx[ cnt ] = idx;
		app.top_draw_x[ cnt ] = x;
		app.top_draw_y[ cnt ] = y;
		app.top_draw_pat[ cnt ] = pat;
		app.top_draw_alpha[ cnt ] = alpha;
		app.top_draw_rgb_alpha[ cnt ] = rgb_alpha;
		app.top_draw_kage[ cnt ] = kage;
		app.top_draw_mode[ cnt ] = app.trans_mode;
		app.top_draw_img_mode[ cnt ] = (short)( img_mode );
		app.top_draw_cnt++;
	}
    //key78改修
	private void top_draw_chr_disp( GameLib app ) {
		int cnt;
		for( cnt = 0; cnt < app.top_draw_cnt; cnt++ ) {
			// Each entry restores its own trans_mode, and the mode is reset to 0 after the loop.
			app.trans_mode = app.top_draw_mode[ cnt ];
			// Full alpha and full colour alpha use draw_chr; any other value uses draw_chr_alpha.
			// Image modes 0 and 2 draw a character pattern, and other modes draw a plain pattern.
			if( app.top_draw_alpha[ cnt ] == 100 &&
				app.top_draw_rgb_alpha[ cnt ] == 100 ) {
				if( app.top_draw_img_mode[ cnt ] == 0 || app.top_draw_img_mode[ cnt ] == 2 ) {
					if( app.top_draw_img_mode[ cnt ] == 0 ) {
						chr_draw_scale_half_flg = 1;
					}
					draw_chr( app, app.top_draw_idx[ cnt ], app.top_draw_x[ cnt ], app.top_draw_y[ cnt ], app.top_draw_pat[ cnt ], app.top_draw_kage[ cnt ],0 );
					chr_draw_scale_half_flg = 0; 
				}
				else {
					draw_ptn_sub2( app, app.top_draw_pat[ cnt ], app.top_draw_x[ cnt ], app.top_draw_y[ cnt ], 100, 100, 0, app.top_draw_alpha[ cnt ], app.top_draw_rgb_alpha[ cnt ], 0, 0, 0, 0, 0, 0 );
				}
			}
			else {
				if( app.top_draw_img_mode[ cnt ] == 0 || app.top_draw_img_mode[ cnt ] == 2 ) {
					if( app.top_draw_img_mode[ cnt ] == 0 ) {
						chr_draw_scale_half_flg = 1; 
					}
					draw_chr_alpha( app, app.top_draw_idx[ cnt ], app.top_draw_x[ cnt ], app.top_draw_y[ cnt ], app.top_draw_pat[ cnt ], app.top_draw_alpha[ cnt ], app.top_draw_rgb_alpha[ cnt ], app.top_draw_kage[ cnt ],0 );
					chr_draw_scale_half_flg = 0; 
				}
				else {
					draw_ptn_sub2( app, app.top_draw_pat[ cnt ], app.top_draw_x[ cnt ], app.top_draw_y[ cnt ], 100, 100, 0, app.top_draw_alpha[ cnt ], app.top_draw_rgb_alpha[ cnt ], 0, 0, 0, 0, 0, 0 );
				}
			}
		}
		app.trans_mode = 0;
	}

    	//
	private void draw_chr_alpha( GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int kage_ofy ) {
		int w, h, ox, oy;
		int[] src_data = new int[4];

        int sprRate = 100;
		// chr_ptn holds six values per pattern: source x, source y, width, height, origin x and
		// origin y.
		pat *= 6;
		h		= (int)( chr_ptn[ pat +3 ] );
		ox		= (int)( chr_ptn[ pat +4 ] );
		oy		= (int)( chr_ptn[ pat +5 ] );
		w		= (int)( chr_ptn[ pat +2 ] );

		int draw_left = -screen_ofx;
		int draw_right = app.scr_put_dot_size_x;
		// When the layer is zoomed, the visible range is widened by half a screen on each side so
		// sprites near the edge are not culled.
		if ( layer_zoom[1] != 1.0f || zoom_normal_flg != 0)
		{
			draw_left = -screen_ofx - screen_width/2;
			draw_right = app.scr_put_dot_size_x + screen_width/2;
		}

		// Horizontal culling only: a sprite is skipped when its right edge is at or left of the
		// visible range, or when clipping its width at the right edge leaves nothing.
		if( x-ox +w > draw_right ) {
			w = draw_right -( x -ox );
			if( w <= 0 ) return;
		}
		else if( x-ox +w <= draw_left ) return;
		x += app.scr_ofs_x;
		y += app.scr_ofs_y;
		if( kage != 0 ) {
            // The shadow uses pattern 119 at 70 percent of the sprite's alpha, so alpha 50 gives a
            // shadow alpha of 35.
            int calcAlpha = (70 * alpha) / 100;
            draw_ptn_sub2(app, 119, (x + 11) - ox, (y + 36) + kage_ofy, 100, 100, 0, calcAlpha, 100, 0, 0, 0, 0, 0, 0);
		}
		if( app.trans_mode == 4) shared_data.sprite_hanten_flg = 1;

        int flip_v		= 0;
        int flip_h      = 0;
        // The low two bits of trans_mode give quarter turns, rotated around half the width and
        // height; mode 4 sets the flip flag only for this call.
        int rot			= app.trans_mode &0x03;
        if( rot != 0 ) {
            w = chr_ptn[ pat +2 ];
            rot *= 90;
            flip_h = (int)( w /2 );
            flip_v = (int)( h /2 );
        }

        int pal = 0;
		if( shared_data.alpha_mode == 1 ) {
			pal = 0x1000;
		}

        if( chr_draw_scale_half_flg != 0 ) sprRate = 50;

        SprReqSub( shared_data.all_img[ idx ],
            (int)( x - ox ), (int)( y - oy ),
            chr_ptn[ (int)pat ], chr_ptn[ pat +1 ], chr_ptn[ pat +2 ], h,
            flip_h, flip_v,
            sprRate, sprRate, rot,
            -1, pal, alpha, rgb_alpha );

        shared_data.sprite_hanten_flg = 0;
	}

	//
	private void draw_chr( GameLib app, int idx, int x, int y, short pat, int kage, int kage_ofy ) {
		int w, h, ox, oy;
		int[] src_data = new int[4];
		pat *= 6;
		h		= (int)( chr_ptn[ pat +3 ] );
		ox		= (int)( chr_ptn[ pat +4 ] );
		oy		= (int)( chr_ptn[ pat +5 ] );
		w		= (int)( chr_ptn[ pat +2 ] );

		int draw_left = -screen_ofx;
		int draw_right = app.scr_put_dot_size_x;
		if ( layer_zoom[1] != 1.0f || zoom_normal_flg != 0)
		{
			draw_left = -screen_ofx - screen_width/2;
			draw_right = app.scr_put_dot_size_x + screen_width/2;
		}

		if( x-ox +w > draw_right ) {
			w = draw_right -( x -ox );
			if( w <= 0 ) return;
		}
		else if( x-ox +w <= draw_left ) return;
		x += app.scr_ofs_x;
		y += app.scr_ofs_y;
		if( kage != 0 ) {
			draw_ptn_sub2( app, 119, x +9, y +38 +kage_ofy, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
		}
		// The flip flag is set only for the duration of this draw and cleared at the end.
		if( app.trans_mode == 4) shared_data.sprite_hanten_flg = 1;

		// Image type 1 draws the pattern cut directly; type 2 reduces the source size by any part
		// left or above the screen and draws only if something remains; other types draw nothing.
		if( app.img_type_tbl[idx] == 1 ) {
			IdrawImageNumCut( idx, x -ox, y -oy, chr_ptn[ (int)pat ], chr_ptn[ pat +1 ], chr_ptn[ pat +2 ], h );
		}else if( app.img_type_tbl[idx] == 2 ) {
			int draw_x = x -ox;
			int draw_y = y -oy;
			src_data[ 0 ] = (int)( chr_ptn[ (int)pat ] );
			src_data[ 1 ] = chr_ptn[ pat +1 ];
			int src_w = (int)( w );
			int src_h = (int)( h );
			if( draw_x < 0 ){
				src_w += draw_x;
				draw_x = 0;
			}
			if( draw_y < 0 ){
				src_h += draw_y;
				draw_y = 0;
			}

			if( src_w > 0 && src_h > 0 ){
				src_data[ 2 ] = (int)( chr_ptn[ pat +2 ] );
				src_data[ 3 ] = (int)( chr_ptn[ pat +3 ] );

				drawTex_cut( app, idx, x -ox, y -oy, 0, 0, 1, src_data );
			}
		}
		shared_data.sprite_hanten_flg = 0;
	}
}
