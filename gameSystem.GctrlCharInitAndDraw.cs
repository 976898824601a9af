/*
 * Resets per-scene character, bullet, scroll and warp state held in the shared GameLib context,
 * and draws character sprite cuts clipped to the visible area. gctrl_gchr_init clears the
 * character tables and the transient player and event fields when a scene starts.
 * gctrl_char_view_change records where a character stands when a scene ends and moves any scroll
 * view it owns through scr_hensu[290..292]. gctrl_play_make snaps a reappearing player to the
 * movement grid and seeds its 16.16 fixed-point position. The draw helpers clip a cell against the
 * screen width and draw_chr_line, shift it by scr_ofs and zoom, then pass it to SprReqSub or
 * SprReq.
 */
using System;
using System.Linq;

public partial class gameSystem{
	// character sprite cuts: draw_chr reads six entries a pattern (x, y, w, h, origin x, y), draw_chr_sub_sub four
	// stored halved; every entry is 30, so either way a pattern is one cell; patterns 0-433 (cobweb_draw uses 433)
	short[] chr_ptn = Enumerable.Repeat((short)30, 434 * 6).ToArray();
	/// <summary>
	/// Set to 0 by every gctrl_gchr_init.
	/// </summary>
	int cntPlayMoveStop;

	//*****************************************************************
	//*** シーン終了時 ***
	void gctrl_char_view_change(GameLib app, int num) {
		//*** マップ停止座標の現マップにセット ***
		gctrl_map_stop_set(app, app.gchr_x[num], app.gchr_y[num]);

		// chk_scr_area tests scroll views 0 through scr_hensu[290], so 0 here means only view 0 is
		// active and this character becomes its owner.
		if(app.scr_hensu[290] == 0) {
			//*** [290]スクロールリミット_プレイヤー装着のみ ***
			//*** ベースになる位置を現在地 ***
			gctrl_scroll_base_pos_get(app, app.gchr_x[num], app.gchr_y[num]);
			// gctrl_scroll_base_pos_get leaves its result in scr_now_x/y, which becomes the origin
			// of view 0.
			app.v2_scr_x[0] = app.scr_now_x;
			app.v2_scr_y[0] = app.scr_now_y;
			app.scr_hensu[291] = (short)num;	//*** [291]スクロールリミット_キャラクター ***
			gctrl_v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
		} else {
		  // With two views, only the view whose owner slot ([291] for view 0, [292] for view 1)
		  // holds num is moved; if neither matches, no view is changed.
		  for(int a = 0; a < 2; a ++) {
			if(app.scr_hensu[291+a] == num) {
				//*** ベースになる位置を現在地 ***
				gctrl_scroll_base_pos_get(app, app.gchr_x[num], app.gchr_y[num]);
				app.v2_scr_x[a] = app.scr_now_x;
				app.v2_scr_y[a] = app.scr_now_y;
				gctrl_v2_scr_stop_set(app, a, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
				break;
			}
		  }
		}

		//*** NEXT,AREA行くときはスクロール初期化 ***
		app.next_sroll_init += 5;
	}

	/// <summary>
	/// Returns the scroll view owned by chr: 0 when [291] holds it, 1 only when two views are
	/// active and [292] holds it, otherwise -1. [291] is tested first, so a character in both slots
	/// gets 0.
	/// </summary>
	int gctrl_v2_chr_view_chk(GameLib app, int chr) {
		//*** [290]スクロールリミット_プレイヤー装着のみ ***
		if(app.scr_hensu[291] == chr) {
			return 0;
		}
		//*** [291]スクロールリミット_キャラクター ***
		if(app.scr_hensu[290] == 1 && app.scr_hensu[292] == chr) {
			return 1;
		}
		return -1;
	}

	//*** 初期化
	void gctrl_gchr_init(GameLib app) {
		gchr_rinsetu_idx = -1;	//*** フレーム最後にマップキャラとの重なりチェックして処理 ***

		app.move_masu_flg	= 0;

		app.chr_disp_off_x = app.chr_disp_off_y	= 0;

		app.omori_wit_old	= app.omori_wit	= -1;

		//*** アイテム描画テクスチャ
		for(int a = 0; a < 8; a ++) {
			app.itemDspCnt[a] = 0;
		}

		//*** 弾きりかえ ***
		for(int a = 0; a < 1; a ++) {	 
			app.tama_flg[a] = 0;
		}

		//*** 主人公の演出画像描画をクリア ***
		ply_efe_draw_clr(app);

		app.movKey = app.magTrg = app.play_lock_cnt = app.lif_idx_max = 0;

		app.mst_idx_sta		= 0;
		app.mst_idx_max		= -1;
		app.brk_idx_sta		= 0;
		app.brk_idx_max		= -1;
		app.sikake_idx_max		= 0;
		app.flo_idx_max		= 0;
		app.flo_ply_sub_flg = 0;

		app.scr_flg[KEY_DIR_1]				= 0;
		app.iniMesFlg	= 0;
		app.selSys		= app.selMnu = app.selItm = app.selEqu = 0;
		app.mnuFlg		= 0;
		app.plyDth		= 0;
		app.magSelFlg	= 0;
		app.squ_hit_cnt	= 0;
		app.brkChrIdx	= -1;
		app.item_chk_cnt = 1;

		for(int a = 0; a < 2; a ++) {
			app.ply_rep_pos_flg[a] = 0;
		}

		// Clears 200 character slots; DateTime.MinValue is earlier than any real time for the
		// animation wait.
		for(int a = 0; a < 200; a ++) {
			app.gchr_flg[a]		= 0;
			app.gchr_flg_old[a]	= 0;
			app.gchr_flg2[a]		= 0;
			app.gchr_anime_wait[a]	= System.DateTime.MinValue;
			app.gchr_x[a]		= 0;
			app.gchr_y[a]		= 0;
		}

		//*** 描画制御
		app.draw_chr_zoom  = 100;
		// Rounds screen_height up to a multiple of 60, e.g. 544 gives (544+59)/60 = 10, so 600;
		// draw_chr_sub_sub and draw_chr_cut clip at this line.
		app.draw_chr_line  = (short)((screen_height+(60-1))/60)*60;
		app.draw_fall_line = 0;

		app.draw_chr_line_fall[0] = app.draw_chr_line_fall[1] = (short)((screen_height+(60-1))/60)*60;
		app.draw_chr_zoom_fall[0] = app.draw_chr_zoom_fall[1] = 100;
		app.draw_chr_zoom_idx = app.draw_chr_zoom_idx_sub = -1;

		app.draw_fall_line_fall[0] = app.draw_fall_line_fall[1] = 0;

		app.pshChr		= app.pshCnt	= -1;
		app.eveChrCnt	= 0;
		app.tboxIdx		= -1;

		app.mov_vec			= 0;
		app.mov_joy_old		= 0;

		//*** 続けて通るイベント回避 ***
		move_chr_init(app);
		app.player_walk_end_flg = app.player_walk_end_flg_bk;
		app.player_walk_end_flg_bk = 0;

		//*** 通った痕跡クリア
		for(int a = 0; a < app.map_size_x; a++) {
		  for(int b = 0; b < app.map_size_y; b++) {
				// Clears only bit 13 of every map cell; all other bits stay as they were.
				app.map_data[a][b] &= ~(1<<13);
		  }
		}

		app.next_sroll_init = 2;

		app.scr_x = app.scr_y = -9999;

		app.map_jamp_flg = true;
		app.add_scr_x = app.add_scr_y = 0;

		app.ply_sub_jmp_flg_wait	= 0;
		// The chained assignment sets each of these fields to 0, and that 0 is cast to sbyte for
		// ply_buf_chk.
		app.ply_buf_chk	= (sbyte)(app.ply_sub_num = app.ply_sub_jmp_flg =
		app.ply_sub_mov_flg = app.ply_sub_jmp_vec = app.ply_chg_flg =
		app.ply_ent_flg = app.ply_srp_flg = app.ply_sub_srp_flg = 0);

		app.ply_act_flg	= app.ply_act_num = -1;	//こうしないとGAME２戦闘後、障害物に引っかかる
		app.old_ply_act_num = -1;
		app.ply_efe_dis	= 0;

		app.chr_eve_num = app.chr_eve_num_sub = -1;

		app.ply_jmp_cnt	= 0;
		app.ply_hit_mst	= 0;

		app.ply_srp_cnt = app.ply_sub_srp_cnt = app.ply_wit_cnt	= 0;

		app.chr_eve_fal_siz = 0;

		//*** エフェクト関係ちらつき対策 ***
		if ( app.ply_efe_num != 5 ) {	//SNS要望対応
			app.ply_efe_num	= app.ply_efe_cnt = -1;
			app.ply_efe_vec	= app.ply_efe_level = 0;
		}
		app.mag_atk_cnt	= 0;

		app.not_mag_cnt	= 0;

		app.worp_chr_idx = -1;
		app.ship_chr_idx = -1;
		app.ship_ori_idx = -1;
		app.bomb_chr_idx = -1;
		app.bom_act_pha	 = 0;
		app.flo_start_idx = get_map_item_num2(app, app.scr_hensu[299], app.scr_hensu[300], 0);	//*** 起動時のマップ中心地
		app.lif_thw_flg  = 0;

		app.mst_eve_cnt		= 0;
		app.mst_eve_suc		= 0;

		for(int a = 0; a < KEY_DIR_6; a++) {
			app.mst_eve_pat[a] = 0;
		}

		for(int a = 0; a < 10; a++) {
			app.brk_hit_atr[a] = app.brk_hit_cnt[a] = 0;
		}

		for(int a = 0; a < KEY_ALL_WORK_IDX; a ++) {
			app.worp_flg[a] = 0;
		}

		app.bk_talk_id = -1;
		app.now_hit_worp_idx = -1;
		app.now_hit_chr_num = -1;

		app.worpMukiSub = -1;
		app.worpPosXSub = app.worpPosYSub = -1;
		app.worpPosAddX = app.worpPosAddY = 0;

		ply_npc_init(app);

		app.worp_name_bk = -1;
		app.worp_bit_bk = -1;

		ply_next_pos_init(app);

		app.top_chg_flg = 0;
		app.top_chg_x = -1;
		app.top_chg_y = -1;

		//*** 床ダメージ痕跡 ***
		app.yuka_dam_posx = -1;	//教会・病院たまに吹っ飛ぶとき（四つ角のうちいずれかでダメージ床に当たった時）と思われる
		app.yuka_dam_posy = -1;
		app.yuka_dam_ptn = -1;
		// A pending floor-damage record in scr_hensu[1082..1084] is copied in once and [1082] is
		// zeroed, so the next init does not apply it again.
		if(app.scr_hensu[1082] > 0) {
			app.yuka_dam_posx = app.scr_hensu[1083];
			app.yuka_dam_posy = app.scr_hensu[1084];
			app.yuka_dam_ptn = app.scr_hensu[1082];
			app.scr_hensu[1082] = 0;
		}

		app.airship_chg_wait = 0;

		// gchr_talk_id is reset to -1 after its flag is cleared, so this runs once per pending
		// talk.
		if(app.gchr_talk_id != -1) {
			//*** ドア開くイベント中ならキャラクター表示非表示クリア ***
			app.gchr_talk_flg[app.gchr_talk_id] = -1;
			app.gchr_talk_id = -1;
		}

		app.btl_emy_pos_num = -1;

		cntPlayMoveStop = 0;	//追加 2008/08/01
	}

	void gctrl_game_init(GameLib app) {
		sys_dialog_ctrl_init(app);

		app.mst_lok_fall	= 0;
		app.map_png_num = -1;

		app.worpMuki2		= 3;
		app.local_map_jmp	= 0;
		app.chr_make_pos_typ = 0;
	}

	//*** 再生　プレイヤー出現
	void gctrl_play_make(GameLib app, int num) {
		int x, y;

		x = app.gchr_x[num];
		y = app.gchr_y[num];
		// chr_make_pos_typ 1 is set by worp_char_make_set; it is reset right away, so the warp
		// position is used for one spawn only.
		if(app.chr_make_pos_typ == 1) {
			x = app.worpPosX;
			y = app.worpPosY;
		}
		app.chr_make_pos_typ = 0;

		//*** 1~60キーのとき歩数と速度に問題あり対応処理 ***	2008/08/04追加
		x = x / (60/cel_move_cnt) * (60/cel_move_cnt);
		y = y / (60/cel_move_cnt) * (60/cel_move_cnt);

		// Every position copy gets the snapped value, so the old, object and make positions cannot
		// differ from the live one.
		app.gchr_old_x[num]	= app.gchr_object_x[num] = app.gchr_x[num] = app.gchr_make_x[num] = (short)x;
		app.gchr_old_y[num]	= app.gchr_object_y[num] = app.gchr_y[num] = app.gchr_make_y[num] = (short)y;
		if(num == app.plyIdx) {
			app.ply_sub_num = 199;
		}
		// 16.16 fixed point: x 135 becomes 135*65536 = 8847360.
		app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
		app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
		app.ply_fmov_muki[num] = app.gchr_muki[num];

		// Packs the low 6 bits of scr_hensu[299], shifted left 2, with scr_hensu[300]: 5 and 3
		// give 23.
		int flg = (app.scr_hensu[299] & 0x3F) << 2 | app.scr_hensu[300];
		// The three saved values sit in slots two apart, so num 0 and 1 each get their own slot.
		app.scr_hensu[3730 + num] = (short)flg;
		app.scr_hensu[3732 + num] = app.gchr_x[num];
		app.scr_hensu[3734 + num] = app.gchr_y[num];
	}

	//*** 再生　プレイヤー座標
	void gctrl_play_pos_set(GameLib app, int num) {
		// Only indexes 0 and 1 are updated; others are ignored.
		if(num < 2) {	//*** 一応プレイヤーのみ ***
			app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
			app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
			gchr_hig_get(app, num, app.gchr_x[num], app.gchr_y[num]);
		}
	}

	//*** 再生　プレイヤー向き
	void gctrl_play_muki_set(GameLib app, int num) {
		if(num < 2) {	//*** 一応プレイヤーのみ ***
			app.ply_fmov_muki[num] = app.gchr_muki[num];
		}
	}

	//*** レイヤー２の生成します情報をセット
	void worp_char_make_set(GameLib app) {
		// Makes the next gctrl_play_make take worpPosX/Y instead of the character's own position.
		app.chr_make_pos_typ = 1;
		GSYS.route_ctrl_init(1);
		ply_next_pos_init(app);	//*** ここで次の位置を初期化したらNPCは生成しますで使えない ***
	}

	//*** 向きとサイズからオフセット取得 ***
	short muki_pos_get2(GameLib app, int cod, short pos, sbyte muki, int size) {
		// When bit 0 of muki equals cod, muki 0 and 3 add size and muki 1 and 2 subtract it.
		// Otherwise, if bit 2 is set, bit 1 clear subtracts and bit 1 set adds; any other case
		// returns pos unchanged. Example: pos 100, size 30, muki 0, cod 0 gives 130; muki 4, cod 1
		// gives 70.
		if((muki & 1) == cod) {
			if(((muki+1) & 2) == 0) {
				pos += (short)size;
			} else {
				pos -= (short)size;
			}
		} else if((muki & 4) != 0) {
			if((muki & 2) == 0) {
				pos -= (short)size;
			} else {
				pos += (short)size;
			}
		}

		return pos;
	}

	/// <summary>
	/// Manhattan distance: (0,0) to (3,-4) gives 7.
	/// </summary>
	int sub_dis_get2(GameLib app, int x1, int y1, int x2, int y2) {
		int a = (x1 - x2);
		if(a < 0) {
			a *= -1;
		}
		int b = (y2 - y1);
		if(b < 0) {
			b *= -1;
		}

		return a+b;
	}

	//*** 距離(直線)
	int sub_dis_get(GameLib app, int x1, int y1, int x2, int y2) {
		// Differences are squared as long so large coordinates do not overflow before get_sqrt.
		long a = x1 - x2;
		long b = y1 - y2;

		return get_sqrt(app, a*a + b*b);
	}

	// A cheaper straight distance: the longer side plus half the shorter (at most about 12% over).
	int sub_dis_get_light(GameLib app, int x1, int y1, int x2, int y2) {
		int a = Math.Abs(x1 - x2);
		int b = Math.Abs(y1 - y2);

		// (0,0) to (3,4): b 4 plus 3/2 (1) gives 5.
		return (a > b) ? a + b/2 : b + a/2;
	}

	/// <summary>
	/// Straight-line distance, truncated: (0,0) to (3,-4) gives 5.
	/// </summary>
	int get_distance(int x1, int y1, int x2, int y2) {
		long a = x2 - x1;
		long b = y2 - y1;

		return (int)Math.Sqrt(a * a + b * b);
	}

	/// <summary>
	/// Direction from (x1,y1) to (x2,y2) in 4096 steps per turn: 0 is +x and 1024 is +y, so on
	/// the screen it turns clockwise. -1 when the points are the same. mode is not used.
	/// </summary>
	int search_deg4096(int x1, int y1, int x2, int y2, int mode) {
		if(x1 == x2 && y1 == y2) {
			return -1;
		}
		// Radians times 2048/π: straight +y (π/2) gives 1024, straight -x (π) gives 2048. The cast
		// truncates toward zero, and negative results are wrapped, so -1 becomes 4095.
		int deg = (int)(Math.Atan2(y2 - y1, x2 - x1) * 2048 / Math.PI);
		if(deg < 0) {
			deg += 4096;
		}

		return deg % 4096;
	}

	/// <summary>
	/// Multiplies by a 16.16 fixed-point value such as cos_get: mulFX(app, 10, 32768) gives 5.
	/// </summary>
	int mulFX(GameLib app, int a, int b) {
		// The product is taken in long so 16.16 values do not overflow; division truncates toward
		// zero, so mulFX(app, -3, 32768) gives -1.
		return (int)((long)a * b / 65536L);
	}

	//*** speed set
	void chr_spd_set(GameLib app, int num, short deg, int spd) {
		// The x speed is spd times the cosine and the y speed is spd times the negated sine, each
		// cut to short.
		app.gchr_spd_x[num] = (short)mulFX(app, spd, (int)cos_get(deg));
		app.gchr_spd_y[num] = (short)(mulFX(app, spd, (int)sin_get(deg)) * -1);
	}

	//*** speed set
	void tama_spd_set(GameLib app, int num, short deg, int sped) {
		app.tama_spd_x[num] = (short)mulFX(app, sped, (int)cos_get(deg));
		app.tama_spd_y[num] = (short)(mulFX(app, sped, (int)sin_get(deg)) * -1);
	}

	/// <summary>
	/// Only slot 0 is searched, so this returns -1 while a bullet is already live there.
	/// </summary>
	int tama_make(GameLib app) {
		int rtn = -1;
		for(int i = 0; i < 1; i ++) {
			if(app.tama_flg[i] == 0) {
				rtn = i;
				break;
			}
		}
		if(rtn != -1) {
			app.tama_near_search_cnt[rtn] = 0;
			app.tama_near_search_deg[rtn] = -1;
			app.tama_lv[rtn] = 0;
			// Flag 1 marks the slot as in use; time_tama_make ORs more bits onto it.
			app.tama_flg[rtn] = 1;
			app.tama_next[rtn] = 0;
			app.tama_tim[rtn] = 0;
			app.tama_sch[rtn] = -1;
			app.tama_ofs_chr[rtn] = -1;
			app.tama_img[rtn] = 80;
			app.tama_zan_pat[rtn] = -1;
			app.tama_zan_pat2[rtn] = -1;
			app.tama_zof_x[rtn] = 0;
			app.tama_zof_y[rtn] = 0;
			app.tama_deg_add[rtn] = 0;
			app.tama_blink[rtn] = 0;
			app.tama_height[rtn] = 0;
			app.tama_map_not_hit_cnt[rtn] = 1;
			app.tama_efe[rtn] = 99;
			app.tama_img_pat_base[rtn] = 0;
			app.tama_wait[rtn] = 0;
			app.tama_life_cnt[rtn] = 0;
			app.tama_make_chr[rtn] = 0;
			app.tama_alpha[rtn] = 100;
			app.tama_zoom[rtn] = 100;
			app.tama_search_wait[rtn] = 0;
			app.tama_search_dis[rtn] = 0;
			app.tama_data[rtn] = 0;
		}

		return rtn;
	}

	int time_tama_make(GameLib app, short posX, short posY, short sizX, short sizY, short str, short tim, int flg) {
		int num;
		if((num = tama_make(app)) != -1) {
			// Position is stored at 32 times the map coordinate: posX 10 becomes 320.
			app.tama_x[num] = posX * 32;
			app.tama_y[num] = posY * 32;
			app.tama_size_x[num] = sizX;
			app.tama_size_y[num] = sizY;
			app.tama_str[num] = str;
			// Height is the low 4 bits of the map cell containing posX/posY, with cells 60 units
			// wide.
			app.tama_height[num] = (sbyte)(app.map_dat_height[posX/60][posY/60] & 15);
			app.tama_spd[num] = app.tama_spd_x[num] = app.tama_spd_y[num] = 0;
			app.tama_tim[num] = tim;
			app.tama_flg[num] |= flg | 16 | 2 | 32;
			app.tama_near_search_cnt[num] = 1;
			app.tama_near_search_deg[num] = -1;
		}

		return num;
	}

	void draw_chr(GameLib app, int idx, int x, int y, int pat, int pri) {
		// Draws at full alpha and zoom 100.
		draw_chr_sub(app, idx, x, y, pat, pri, 100, 100);
	}

	void draw_chr_center(GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoom) {
		int x2, y2;
		// Shifts left and up by half the cell; with every chr_ptn entry 30 the cell is 60 wide, so
		// the shift is 30.
		int p = pat*4;
		x2 = (chr_ptn[p+2]&0xFF)*2;
		y2 = (chr_ptn[p+3]&0xFF)*2;
		x -= x2/2;
		y -= y2/2;
		draw_chr_sub_sub(app, idx, x, y, pat, pri, alpha, zoom, zoom, 0);
	}

	void draw_chr_sub(GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoom) {
		draw_chr_sub_sub(app, idx, x, y, pat, pri, alpha, zoom, zoom, 0);
	}

	void draw_chr_sub_sub(GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoomX, int zoomY, int zoomFlg) {
		int size_x;
		int size_y;
		int sx = app.chr_disp_off_x;
		int sy = app.chr_disp_off_y;
		int cut_x;
		int cut_y;
		int disp_line = app.draw_chr_line;

		// Below -10000 becomes -1; 0 sorts by the incoming y, before clipping and offset; positive
		// values are raised by 0x2400; -10000 to -1 pass through.
		if(pri < -10000) {
			pri = -1;
		} else if(pri >= 0) {
			if(pri == 0) {
				pri = y;
			} else {
				pri += 0x2400;
			}
		}

		//--------------------------------------------------------------
		//*** キャラクター実表示開始 ***
		pat *= 4;

		//--- Ｘ幅表示チェック ---
		size_x = chr_ptn[pat+2]*2;

		cut_x = 0;

		// Clipping runs only when zoomFlg is 0, which every caller here passes.
		if(zoomFlg == 0) {
			// With scr_put_dot_size_x 480, x 450 and width 60, the width becomes 30. With x -20,
			// cut_x is 20 and x becomes 0, so 40 columns remain.
			if( x + size_x > app.scr_put_dot_size_x ){//-- これから表示する画素は右にはみ出すか
				size_x = app.scr_put_dot_size_x - x;
				if( size_x <= 0 ) return;	//-- 表示できない   
			} else if( x + size_x <= 0 ){//-- 左にはみ出して完全に見えなくなるか
				return;	//-- 表示内容なし
			}
			cut_x = 0;	//-- 左端カット量(カットしなければ０)
			if( x < 0 ) {
				cut_x = (-x);		//-- 左端１ドットの位置が見えない量
				x = 0;				//-- 左端を０にする
			}
		}

		//--- Ｙ幅表示チェック ---
		size_y = chr_ptn[pat+3]*2;

		cut_y = 0;

		if(zoomFlg == 0) {
			// Same clipping as for x, against draw_chr_line instead of the screen width.
			if( y + size_y > disp_line ){//-- これから表示する画素は下にはみ出すか
				size_y = disp_line - y;
				if( size_y <= 0 ) return;	//-- 表示できない   
			} else if( y + size_y <= 0 ){//-- 上にはみ出して完全に見えなくなるか
				return;	//-- 表示内容なし
			}
			cut_y = 0;	//-- 上端カット量(カットしなければ０)
			if( y < 0 ) {
				cut_y = (-y);		//-- 上端１ドットの位置が見えない量
				y = 0;				//-- 上端を０にする
			}
		}
		// The screen offset is added after clipping, so the clip tests use coordinates relative to
		// the view.
		x += app.scr_ofs_x;
		y += app.scr_ofs_y;

		// Zoom below 100 keeps the shrunken cell centered horizontally and on its bottom edge:
		// width and height 60 at zoom 50 move x by 30-15 = 15 and y by 60-30 = 30. Zoom above 100
		// adds no shift.
		if(zoomX < 100 || zoomY < 100) {
			if(zoomX < 1 || zoomY < 1) {	//*** ゼロ割り対策 ***
				return;
			}
			if(zoomFlg == 0) {
				x += size_x / 2 - (size_x / 2 - cut_x) * zoomX / 100;
				y += size_y - (size_y - cut_y) * zoomY / 100;
			}
		}

		//*** DRAW2_SPRITE_REQで下辺が途中までしか表示されない ***
		if(cut_x >= 0 && cut_y >= 0 && size_y - cut_y > 1 && size_x - cut_x > 1 && idx >= 0 && shared_data.all_img[idx] != -1) {
			// Source position and size are halved: a source entry of 30 with cut_x 20 gives
			// (60+20)/2 = 40, with width (60-20)/2 = 20. Zoom is passed doubled. Drawing happens
			// only when more than one pixel remains each way and the image slot is loaded.
			SprReqSub(shared_data.all_img[idx], x, y, ((chr_ptn[pat]*2)+cut_x+sx)/2, ((chr_ptn[pat+1]*2)+cut_y+sy)/2, (size_x - cut_x)/2, (size_y - cut_y)/2, 0, 0, (zoomX*2), (zoomY*2), 0, pri, 0, alpha, 100);
		}
	}

	void draw_chr_cut(GameLib app, int idx, int x, int y, int sx, int sy, int sizX, int sizY, int ofsx, int ofsy, int pri, int alpha, int zoom) {
		// The origin offset is subtracted first; sizes here are full units and are halved only in
		// the SprReq call. Unlike draw_chr_sub_sub, only -1 passes through unchanged, and other
		// negatives from -10000 up get 0x2400 added.
		x -= ofsx;
		y -= ofsy;

		int cut_x;
		int cut_y;
		int disp_line = app.draw_chr_line;

		if(pri < -10000) {
			pri = -1;
		} else if(pri != -1) {
			if(pri == 0) {
				pri = y;
			} else {
				pri += 0x2400;
			}
		}

		//*** キャラクター実表示開始 ***

		//--- Ｘ幅表示チェック ---
		if( x + sizX > app.scr_put_dot_size_x ){//-- これから表示する画素は右にはみ出すか
			sizX = app.scr_put_dot_size_x - x;
			if( sizX <= 0 ) return;	//-- 表示できない   
		} else if( x + sizX <= 0 ){//-- 左にはみ出して完全に見えなくなるか
			return;	//-- 表示内容なし
		}
		cut_x = 0;	//-- 左端カット量(カットしなければ０)
		if( x < 0 ) {
			cut_x = (-x);		//-- 左端１ドットの位置が見えない量
			x = 0;				//-- 左端を０にする
		}

		//--- Ｙ幅表示チェック ---
		if( y + sizY > disp_line ){//-- これから表示する画素は下にはみ出すか
			sizY = disp_line - y;
			if( sizY <= 0 ) return;	//-- 表示できない   
		} else if( y + sizY <= 0 ){//-- 上にはみ出して完全に見えなくなるか
			return;	//-- 表示内容なし
		}
		cut_y = 0;	//-- 上端カット量(カットしなければ０)
		if( y < 0 ) {
			cut_y = (-y);		//-- 上端１ドットの位置が見えない量
			y = 0;				//-- 上端を０にする
		}

		x += app.scr_ofs_x;
		y += app.scr_ofs_y;

		// Same zoom shift as draw_chr_sub_sub, with one zoom value for both axes.
		if(zoom < 100) {
			if(zoom < 1) {	//*** ゼロ割り対策 ***
				return;
			}
			x += sizX / 2 - (sizX / 2 - cut_x) * zoom / 100;
			y += sizY     - (sizY     - cut_y) * zoom / 100;
		}

		//*** DRAW2_SPRITE_REQで下辺が途中までしか表示されない ***
		if(cut_x >= 0 && cut_y >= 0 && sizY - cut_y > 1 && sizX - cut_x > 1 && idx >= 0 && shared_data.all_img[idx] != -1) {
			SprReq(shared_data.all_img[idx], x, y, (sx + cut_x)/2, (sy + cut_y)/2, (sizX - cut_x)/2, (sizY - cut_y)/2, 0, 0, zoom*2, zoom*2, 0, pri, 0);
		}
	}

	//### draw ##################################################
	bool obj_draw_chk(GameLib app, int num) {
		// && binds tighter than ||. This gives false when num is the acting character and
		// ply_act_flg is neither 4 nor 11, or when an effect count is running, num is not 1 and
		// the effect is 3 or 4.
		if (num == app.ply_act_num && app.ply_act_flg != 4 && app.ply_act_flg != 11 || app.ply_efe_cnt >= 0 && num != 1 && (app.ply_efe_num == 3 || app.ply_efe_num == 4)) {
			return false;
		}
		return true;
	}

	int ply_disp_chk(GameLib app, int num) {
		// Returns 1 only when bit 0 of the flag is set and the character type is 1.
		if((app.gchr_flg[num] & 1) == 0 || app.gchr_char_type[num] != 1) {
			return -1;
		}
		return 1;
	}

	int monster_shadow_disp_chk(GameLib app, int num) {
		int rtn = 1;
		// Only the low 16 bits of the status index are used; bit 1 of that status hides the
		// shadow, giving 0.
		int stat = (app.gchr_stat_idx[num] & 0xFFFF);
		if((monster_status_get(app, stat, KEY_DIR_SC_DN) & 0x2) != 0) {
			rtn = 0;
		}
		return rtn;
	}

	//*** 表示エリアチェック ***
	bool chk_scr_area(GameLib app, int num, int x, int y, int ofs, int mod) {
		int size_x;
		int size_y;
		if(mod == 0) {
			if(num < 2 && app.scr_flg[KEY_DIR_1] != 0 || app.ply_act_num == num || (app.gchr_flg[num] & 8192) != 0) {	//*** イベント移動中は表示時チェックしない ***
				return true;
			}
			size_x = app.gchr_atr_size_x[num];
			size_y = app.gchr_atr_size_y[num];
			// A non-positive x size falls back to a 60 by 60 box.
			if(size_x <= 0) {
				size_x = size_y =60;
			}
		} else {
			size_x = app.tama_size_x[num];
			size_y = app.tama_size_y[num];
		}

		// A box counts as visible if it overlaps any active view widened by ofs, plus 60 more on
		// the left and top. With ofs 0 and view x 0, a 60-wide box at x -100 is outside because
		// -40 is not greater than -60.
		for(int c = 0; c <= app.scr_hensu[290]; c++) {
			if(x + size_x > app.v2_scr_x[c] - ofs - 60 && x < app.v2_scr_x[c] + ofs + app.v2_scr_put_dot_size_x[c] && y + size_y > app.v2_scr_y[c] - ofs - 60 && y < app.v2_scr_y[c] + ofs + app.v2_scr_put_dot_size_y[c]) {
				return true;
			}
		}

		return false;
	}

	//*** 演出関係 ***
	void ply_efe_draw_clr(GameLib app) {
		//*** 主人公の演出画像描画をクリア ***
		app.ply_plt_cnt = 0;
	}

	/// <summary>
	/// After KEY_DIR_31 is added and one wrap past 360, quarters 0, 1 and 2 map to 1, 0 and 3, and
	/// any other quarter to 2.
	/// </summary>
	int ChangeDirToVec(float ang) {
		int tmp = (int)ang;

		tmp = tmp + KEY_DIR_31;

		if(tmp >= 360) {
			tmp -= 360;
		}

		tmp /= 90;

		switch(tmp) {
		case 0:
			return 1;
		case 1:
			return 0;
		case 2:
			return 3;
		default:
			return 2;
		}
	}

	int chk_ofs(int a, int b) {
		int rtn;
		// Absolute difference of a and b.
		rtn = a - b;

		if(rtn < 0) {
			rtn *= -1;
		}

		return rtn;
	}

	sbyte get_chr_vec(int idx) {
		sbyte rtn;
		int angle = (int)Project3D.FieldManager.ObjectAngleGetL(idx);
		// Adds 360 until the angle is non-negative, then the modulo brings it below 360 before it
		// is mapped to a direction.
		for(;angle < 0;angle += 360);

		angle = angle % 360;
		rtn = (sbyte)ChangeDirToVec(angle);

		return rtn;
	}
}
