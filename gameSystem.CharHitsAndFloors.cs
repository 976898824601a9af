/*
 * Tests game characters, kept as parallel per-index arrays on app, against points, boxes, circles
 * and map tiles, and keeps the state of moving and fixed floors and of tracked characters. The hit
 * scans walk character indices, skip the acting players and some types and flags, and return the
 * index they stop on or -1. switch_on_chr_chk builds on the circle test to fire a script event
 * when the player steps onto or off a switch. Pixel positions become map tiles by dividing by 60.
 * Tracked characters and moving floors keep their position, image and direction in scr_hensu
 * slots: sp_chr_init must clear the slot count at 3736 before sp_chr_req fills it, sp_chr_save
 * writes the same values that sp_chr_save_chk compares, and a floor with no flo_thk_tbl row is
 * registered as a fixed floor that kotei_flo_chk looks up by tile.
 */
using System.Linq;

public partial class gameSystem
{
	// by field (scr_hensu[299], 0-28 and 99), place 0-3: moving floors whose positions are saved; none
	private sbyte[][] map_flo_max_tbl = new sbyte[][]{
		new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 },
		new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 },
		new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 },
		new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 },
		new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 }, new sbyte[]{ 0, 0, 0, 0 },
	}.Concat(Enumerable.Repeat(new sbyte[]{ 0, 0, 0, 0 }, 71)).ToArray();
	// moving floors {map key, index, axis, end tile, end tile, wait, speed, scr_flg that starts it (999: none)}
	// ending at -1: none, as map_flo_max_tbl
	private short[][] flo_thk_tbl = new short[][]{ new short[]{ -1, 0, 0, 0, 0, 0, 0, 999 } };

	/// <summary>
	/// Finds the character whose box contains the point (x, y) for num and returns its index, or
	/// -1. chk_mode 1 scans from eveChrCnt - 1 down to 0, and any other mode scans upward. Move
	/// type 11 narrows the scan to indices 1 then 0.
	/// </summary>
	private int chr_hit_chk_sub(GameLib app, int num, short x, short y, int mod, int chk_mode, int not_chk)
	{

		int i, init, end, lop, aaa;
		int bbb;

		bbb = 1;
		if(chk_mode == 1){
			bbb = 0;
		}
		if(bbb == 0){
			// aaa ends up equal to eveChrCnt - 1 in both scan orders, and to 1 for move type 11.
			// It is only used to gate the screen, life and flag checks further down.
			init = app.eveChrCnt - 1;
			end = 0;
			lop = -1;
			aaa = init;
		} else {
			init = 0;
			end = app.eveChrCnt - 1;
			lop = 1;
			aaa = end;
		}
		
		if(app.gchr_move_type[num] == 11){
			init = 1;
			end = 0;
			lop = -1;
			aaa = init;
		}
		
		// One condition serves both directions: lop > 0 runs up to end inclusive and lop < 0 runs
		// down to end inclusive.
		for(i = init; (lop > 0 && (i <= end)) || (lop < 0 && (i >= end)); i += lop) {
			if(i == not_chk){
				continue;
			}
			// Move type 9 candidates only take part when chk_mode is 0.
			if(app.gchr_move_type[i] == 9 && chk_mode != 0){
				continue;
			}
			if ((i == num)
				|| (i == app.ply_act_num)
				|| ((num == app.ply_sub_num) && (i == app.plyIdx))
				|| ((ply_npc_chk(app) != 0)	&& (i == ply_npc_get(app)) && (num == app.plyIdx))
				|| (app.gchr_char_type[i] == 14)
				){
				continue;
			}
			// The sub player is hit-tested only when num is not move type 5, mod is neither 0 nor
			// 2, and bit 2 of scr_hensu[3700] is set.
			if (i == app.ply_sub_num && app.gchr_move_type[num] != 5) {
				switch (mod) {
				case 0:
					continue;
				case 2:
					continue;
				default:
					if ((app.scr_hensu[3700] & 2) == 0){
						continue;
					}
					break;
				}
			}
			// With flag 0x20000, num ignores the one character stored in its gchr_bur_chr.
			if ((app.gchr_flg[num] & 0x20000) != 0 && app.gchr_bur_chr[num] == i) {
				continue;
			}
			if ((app.gchr_flg2[num] & 0x80) != 0){ //引かれてる時はあたり判定なし
				continue;
			}
			// The checks in this block are skipped when aaa is 1, for example when eveChrCnt is 2
			// or num has move type 11. In those cases off-screen, dead or 0x20-flagged characters
			// can still be hit.
			if (aaa != 1) {
				if (!chk_scr_area(app, i,
					app.gchr_x[i], app.gchr_y[i], KEY_ALL_WORK_IDX,
					0)) {
					continue;
				}
				if (!gchr_chk_life(app, i)) {
					continue;
				}
				if ((app.gchr_flg[i] & 0x00000020) != 0) {
					continue;
				}
				if ((app.gchr_flg2[i] & 0x80) != 0){ //引かれてる時はあたり判定なし
					continue;
				}
			}
			int a = 0, c = 0;
			// bos_correc_pos returns pos - 60 when num moves along that axis and pos lies ahead of
			// it; otherwise it returns 0. For example, with num at x = 120 moving along x and x =
			// 150, a = 90, so the point one tile back is tested instead.
			if (app.gchr_move_type[num] == 9) {
				a = bos_correc_pos(app, num, 0, x);
				c = bos_correc_pos(app, num, 1, y);
				if (a != 0) {
					if (a >= app.gchr_x[i]
						&& a < app.gchr_x[i]
							+ app.gchr_atr_size_x[i]
						&& y >= app.gchr_y[i]
						&& y < app.gchr_y[i]
							+ app.gchr_atr_size_y[i]) {
						break;
					}
				} else if (c != 0
					&& x >= app.gchr_x[i]
					&& x < app.gchr_x[i]
						+ app.gchr_atr_size_x[i]
					&& c >= app.gchr_y[i]
					&& c < app.gchr_y[i]
						+ app.gchr_atr_size_y[i]) {
					break;
				}
			}
			// Types 2, 9, 11 and 12 never match here. They can only be hit through the else
			// branch, by a type 1 num with mod 2.
			if (app.gchr_char_type[i] != 2
				&& app.gchr_char_type[i] != 9
				&& app.gchr_char_type[i] != 11
				&& app.gchr_char_type[i] != 12
				&& x >= app.gchr_x[i] && x < app.gchr_x[i]
					+ app.gchr_atr_size_x[i] && y >= app.gchr_y[i]
				&& y < app.gchr_y[i] + app.gchr_atr_size_y[i]) {
				{	//高さ判定
					// When either character has SYS_KEY_BUTTON_OFF, they collide only if any of
					// num's four corner heights, set by chr_height_set, equals any of i's four.
					// Otherwise height is ignored.
					bool bl_hei = false;
					//ボタン設定されてる時は高さ判定ナシ
					if((app.gchr_flg2[num] & SYS_KEY_BUTTON_OFF) != 0 || (app.gchr_flg2[i] & SYS_KEY_BUTTON_OFF) != 0){
						for(int j1 = 0;j1 < 4;j1++){
							for(int l1 = 0;l1 < 4;l1++){
								if(app.gchr_height[num][j1] == app.gchr_height[i][l1]){
									bl_hei = true;
								}
							}
						}
					}else{
						bl_hei = true;
					}
					if(bl_hei){
						// Even with overlap and matching height, i counts only if its image number
						// is nonzero, it is type 3 or 10, or nul_floor_chk reports a non-walkable
						// tile under it.
						if (app.gchr_image_num[i] != 0
								|| app.gchr_char_type[i] == 3
								|| app.gchr_char_type[i] == 10
								|| nul_floor_chk(app, app.gchr_x[i],
										app.gchr_y[i])) {
						break;
						}
					}
				}
			} else if (app.gchr_char_type[num] == 1 && mod == 2
					&& (app.gchr_char_type[i] == 2
					|| app.gchr_char_type[i] == 9
					|| app.gchr_char_type[i] == 11
					|| app.gchr_char_type[i] == 12)
					&& (x >= app.gchr_x[i]
							&& x < app.gchr_x[i]
									+ app.gchr_atr_size_x[i]
							&& y >= app.gchr_y[i]
							&& y < app.gchr_y[i]
									+ app.gchr_atr_size_y[i])) {
				break;
			}
		}

		// An upward scan that found nothing leaves i at end + 1, so it is turned into -1. A
		// downward scan already ends at -1.
		if (lop > 0 && i > end) {
			i = -1;
		}
		
		// While the ship height offset is positive and scr_flg[KEY_DIR_23] is 2, the player
		// collides only with type 10. Any other result, including a miss, becomes -1.
		if(app.air_ship_ofy > 0){	//船の高さが一定以上なら
			if(num == app.plyIdx){
				if(app.scr_flg[KEY_DIR_23] == 2){
					if(i >= 0){
						if(app.gchr_char_type[i] != 10){
							return -1;
						}
					} else {
						return -1;
					}
				}
			}
		}
		return i;
	}
	
	//壁抜けできない当たり判定チェック
	private int chr_hit_chk2(GameLib app, int num, int x, int y) {
		// Box-against-box test, with num's box placed at (x, y). It scans from the top index down
		// and returns the first live overlapping character, or -1 when the loop runs out.
		int x_end = x + app.gchr_atr_size_x[num];
		int y_end = y + app.gchr_atr_size_y[num];

		int i = app.eveChrCnt - 1;

		for (; i >= 0; i--) {
				if ((i == num)
					|| (i == app.ply_act_num)
					|| (i == app.ply_sub_num)
					|| (app.gchr_char_type[i] == 14)
					){
					continue;
				}
				int p_x_end = x_end; 
				int p_y_end = y_end; 
				// Characters flagged 0x20 are passed through here. tbox_tmp_think toggles this
				// flag.
				if (gchr_chk_life(app, i)	&& (app.gchr_flg[i] & 0x00000020) == 0){
					if (app.gchr_char_type[i] != 2
						&& app.gchr_char_type[i] != 9
						&& app.gchr_char_type[i] != 11
						&& app.gchr_char_type[i] != 12
						) {
						
								int chr_x_end = app.gchr_x[i]
										+ app.gchr_atr_size_x[i];
							int chr_y_end = app.gchr_y[i]
									+ app.gchr_atr_size_y[i];

							// The edges are half-open, so boxes that only touch do not hit. For
							// example, num at x = 0 with width 60 gives x_end = 60, and a
							// character at x = 60 fails 60 > 60.
							if (x < chr_x_end && p_x_end > app.gchr_x[i]
									&& y < chr_y_end && p_y_end > app.gchr_y[i]) {
								break;
							}
					}
			}
		}
		return i;
	}
	
	//箱あたり判定(引く箱用)
	public int chr_box_hit_chk(GameLib app, int num, int x, int y) {
		int i;
		int bo = 0;
		// Both boxes are fixed at 60 by 60 here, whatever the character sizes are.
		int x_end = x + 60;
		int y_end = y + 60;

		for (i = app.eveChrCnt - 1; i >= 0; i--) {
				if ((i == num)
					|| (i == app.ply_act_num)
					|| (i == app.ply_sub_num)
					|| (app.gchr_char_type[i] == 14)
					){
					continue;
				}
				bo = 0;
				int p_x_end = x_end; 
				int p_y_end = y_end; 
				if (gchr_chk_life(app, i)){
					// Only image numbers 51 to 58 set bo; every other character is ignored by this
					// test.
					switch(app.gchr_image_num[i]){
						case 51: //キノコのオバケ
							bo = 1;
							break;
						case 52: //キノコのオバケ
							bo = 1;
							break;
						case 53: //ガラス箱
							bo = 1;
							break;
						case 54: //ガラス箱
							bo = 1;
							break;
						case 55: //岩
							bo = 1;
							break;
						case 56: //岩
							bo = 1;
							break;
						case 57: //カボチャ
							bo = 1;
							break;
						case 58: //カボチャ
							bo = 1;
							break;
					}
					if(bo != 0){
						int chr_x_end = app.gchr_x[i] + 60;
						int chr_y_end = app.gchr_y[i] + 60;

						if (x < chr_x_end && p_x_end > app.gchr_x[i]
								&& y < chr_y_end && p_y_end > app.gchr_y[i]) {
							return i;
						}
					}
			}
		}
		return -1;
	}
	
	//四角あたり判定
	// The live characters whose square (at their target position) overlaps num's square put at (x, y):
	// returns the last one found, -1 for none, and leaves how many in squ_hit_cnt.
	private int squ_hit_chk(GameLib app, int num, int x, int y, int mode) {
		int ret = -1;
		// Reset on every call, so the count only reflects this call.
		app.squ_hit_cnt = 0;
		// Unlike the other scans, this one runs upward, does not stop at a hit and uses
		// gchr_object_x/y. As a result, ret is the highest overlapping index.
		for (int i = 0; i < app.eveChrCnt; i++) {
			if (i == num || !gchr_chk_life(app, i) || (app.gchr_flg[i] & 32) != 0) {
				continue;
			}
			if (x < app.gchr_object_x[i] + app.gchr_atr_size_x[i] && x + app.gchr_atr_size_x[num] > app.gchr_object_x[i]
					&& y < app.gchr_object_y[i] + app.gchr_atr_size_y[i] && y + app.gchr_atr_size_y[num] > app.gchr_object_y[i]) {
				ret = i;
				app.squ_hit_cnt++;
			}
		}
		return ret;
	}

	//壁抜けできない当たり判定(箱無視版) 移動床{ws5]移動用
	public int chr_hit_chk3(GameLib app, int num, int x, int y) {
		// Same scan as chr_hit_chk2, but both boxes are fixed at 60 by 60 instead of using the
		// attribute sizes.
		int x_end = x + 60;
		int y_end = y + 60;

		int i = app.eveChrCnt - 1;

		for (; i >= 0; i--) {
				if ((i == num)
					|| (i == app.ply_act_num)
					|| (i == app.ply_sub_num)
					|| (app.gchr_char_type[i] == 14)
					){
					continue;
				}
				int p_x_end = x_end; 
				int p_y_end = y_end; 
				if (gchr_chk_life(app, i)	&& (app.gchr_flg[i] & 0x00000020) == 0){ //バネ対策
					if (app.gchr_char_type[i] != 2
						&& app.gchr_char_type[i] != 9
						&& app.gchr_char_type[i] != 11
						&& app.gchr_char_type[i] != 12
						) {
						
						int chr_x_end = app.gchr_x[i] + 60;
						int chr_y_end = app.gchr_y[i] + 60;

						if (x < chr_x_end && p_x_end > app.gchr_x[i]
								&& y < chr_y_end && p_y_end > app.gchr_y[i]) {
							break;
						}
					}
			}
		}
		return i;
	}
	
	
	//汎用の範囲あたり判定
	private int chr_area_hit_chk(GameLib app, int num, int x, int y, int chk, int par) {
		int n_x, n_y;
		int t_x, t_y;
		int dis;
		
		int rtn = -1;

		if (gchr_chk_life(app, chk)
				&& (app.gchr_flg[chk] & 0x00000020) == 0) { //バネ対策
			if (app.gchr_char_type[chk] != 2
				&& app.gchr_char_type[chk] != 9
				&& app.gchr_char_type[chk] != 11
				&& app.gchr_char_type[chk] != 12
				)	{
				// The hit radius is the average of the two widths scaled by par percent. For
				// example, widths of 60 and 60 give f = 60, and par 80 gives 48. The test passes
				// when the distance between the two centres is at most f.
				int f = (app.gchr_atr_size_x[num] + app.gchr_atr_size_x[chk]) / 2;
				
				f = f * par / 100;
				
				n_x = x + app.gchr_atr_size_x[num] / 2;
				n_y = y + app.gchr_atr_size_y[num] / 2;
				t_x = app.gchr_x[chk] + app.gchr_atr_size_x[chk] / 2;
				t_y = app.gchr_y[chk] + app.gchr_atr_size_y[chk] / 2;
		
				dis = sub_dis_get(app, n_x, n_y, t_x, t_y);
				
				if (dis <= f) {
					rtn = chk;
				}
			}
		}
		return rtn;
	}

	//キャラがスイッチに乗ったか判断
	private void switch_on_chr_chk(GameLib app, int num) {
		int i;
		int bit = 0;
		int j;
		int f = 0;
		int num1 = 6;
		// Index into scr_hensu chosen by the sub player's number. Later it must be 0 or 1 to let
		// the other of the two lowest indices count.
		int ans = app.scr_hensu[269 + app.ply_sub_num];

        // The check below runs only when the player's stored moving position equals its pixel
        // position shifted left by 16, that is, when the two agree exactly.
        int g = app.gchr_x[app.plyIdx] << 16;
        int h = app.gchr_y[app.plyIdx] << 16;
		
		if ((app.ply_fmov_x[app.plyIdx] == g) && (app.ply_fmov_y[app.plyIdx] == h)) {
		
			// Only character indices 0 and 1 are tested against the switch num.
			for (i = 0; i < 2; i++) {
				if ((i == app.plyIdx) || ((ans >= 0) && (ans < 2) && ((app.scr_hensu[3700] & 2) != 0))) {
					int par = KEY_DIR_ANA_ALL;
					if ((app.scr_flg[num1] & (1 << (1 + i))) != 0) { //前回踏んでいたら当たり判定を少し広げる
						par = 80;
					}
					if (chr_area_hit_chk(app, num, app.gchr_x[num], app.gchr_y[num], i, par) != -1) {
						// Index 0 sets bit 1 and index 1 sets bit 2. This pattern is stored in
						// scr_flg[6] as the previous-frame state.
						bit |= 1 << (1 + i);
					}
					f = 1;
				}
			}
		}

		// The event fires only on a change between no bits and some bits. For example, 0 to 2
		// (stepping on) fires, 2 to 0 (stepping off) fires, and 2 to 4 does not. If f stays 0,
		// scr_flg[6] is left as it was.
		if (f != 0) {
			j = -1;
			if (app.scr_flg[num1] == 0) { //前回踏んでいない場合はイベント起動
				if (bit != 0) {
					j = num;
				}
			} else {
				if (bit == 0) {
					j = num;
				}
			}
			app.scr_flg[num1] = (sbyte) bit;
			if (j != -1) {
				// scr_hensu[KEY_DIR_SC_DN] is set to 1 before the event check runs.
				app.scr_hensu[KEY_DIR_SC_DN] = 1;
				Scr_event_go_chk(app, (short) num);
			}
		}
		return;
	}
	/**
	 * @param app
	 * @param num
	 *            移動床{the式用
	 */
	private void tbox_tmp_think(GameLib app, int num) {
		// Counts gchr_think_cnt down once per call while KEY_DIR_2 is clear. It raises flag 0x20
		// on even counts below 6. From 6, the ticks go 5 clear, 4 set, 3 clear, 2 set, 1 clear, 0
		// set and KEY_DIR_2, after which calls do nothing. While flag 0x20 is set, chr_hit_chk2,
		// chr_hit_chk3 and squ_hit_chk skip the character.
		if ((app.gchr_flg[num] & KEY_DIR_2) == 0) {
			if (app.gchr_think_cnt[num] > 0) {
				app.gchr_think_cnt[num]--;
				app.gchr_flg[num] &= ~0x00000020;
				if ((app.gchr_think_cnt[num] < 6)
						&& ((app.gchr_think_cnt[num] & 1) == 0)) {
					app.gchr_flg[num] |= 0x00000020;
				}
				if (app.gchr_think_cnt[num] == 0) {
					app.gchr_flg[num] |= KEY_DIR_2;
				}
			}

		}

	}

	private bool nul_floor_chk(GameLib app, int x, int y) {
		int atr;
		int chr_x = x / 60;
		int chr_y = y / 60;
		
		// Only the low 12 bits of the tile are compared. Coordinates are expected to lie inside
		// map_data.
		atr = app.map_data[chr_x][chr_y] & 0x00000fff;

		// The range atrWlk[KEY_DIR_7] to atrWlk[3] is the walkable range. A tile in it returns
		// false, and any other tile returns true.
		if (atr >= app.atrWlk[KEY_DIR_7] && atr <= app.atrWlk[3]) {
			return false;
		}
		
		return true;
	}

	//キャラの足下に移動床があるか判断
	private int mov_flo_dis_chk(GameLib app, int num, int ofsx, int ofsy) {
		int i;
		int x = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2 + ofsx;
		int y;
		int chk_y;
		
		// The probe x is num's centre plus ofsx. A negative ofsy probes above num's top, and
		// setting chk_y to -1 makes the bottom-limit tests below always pass. Otherwise the probe
		// sits one move step (60 / cel_move_cnt) above num's bottom.
		if(ofsy<0){ //上に箱がいるときはそちらを優先
			y = app.gchr_y[num] + ofsy;
			chk_y = -1;
		} else {
			y = app.gchr_y[num] + app.gchr_atr_size_y[num] - 60/cel_move_cnt + ofsy;
			chk_y = app.gchr_y[num] + app.gchr_atr_size_y[num];
		}
		
		i = app.eveChrCnt - 1;
		
		// Only live move type 5 characters are candidates; the scan runs from the top index down.
		for (; i >= 0; i--) {
			if (app.gchr_move_type[i] == 5 && gchr_chk_life(app, i)) {	//移動床キャラ
				int size_x, size_y;
				
				if (app.plyIdx == num) {//プレイヤーの移動用チェック
					size_x = app.gchr_atr_size_x[i];
					size_y = app.gchr_atr_size_y[i];
					if (x >= app.gchr_x[i] 
							&& x <= app.gchr_x[i] + size_x
							&& y >= app.gchr_y[i]
							&& y <= app.gchr_y[i] + size_y) {
						if(app.now_mov_flg == 0){
							// The player's bottom may extend below the floor by three steps when
							// now_mov_flg is 0, and by one step otherwise. For example, with
							// cel_move_cnt 4 the step is 15, so a floor at y = 120 with height 60
							// accepts a bottom up to 225 when idle.
							if(chk_y <= app.gchr_y[i] + size_y + (60 / cel_move_cnt * 3)){
								return i;
							}
						} else {				
							if(chk_y <= app.gchr_y[i] + size_y + (60 / cel_move_cnt)){
								return i;
							}
						}
					}
				} else { //移動床上のキャラ用チェック
					if (app.lif_thw_flg == 0) {	//退避値がない場合
						size_x = app.gchr_atr_size_x[i];
						size_y = app.gchr_atr_size_y[i];
						if (x >= app.gchr_x[i] 
						&& x <= app.gchr_x[i] + size_x) {
							if(num == app.plyIdx || num == app.ply_sub_num){
								if(ofsy == 0 && ofsx == 0){
									// For either player with no offset, a probe in the floor's
									// lower half is tested one step up against the floor's top to
									// middle plus two steps. Any other probe is tested one step
									// down against the whole floor.
									if(y > app.gchr_y[i] + size_y / 2){
										if (y - (60 / cel_move_cnt) >= app.gchr_y[i] 
										&& y - (60 / cel_move_cnt) <= (app.gchr_y[i] + size_y / 2 + (60 / cel_move_cnt * 2))) {
											return i;
										}									
									} else {
										if (y + (60 / cel_move_cnt) >= app.gchr_y[i] 
										&& y + (60 / cel_move_cnt) <= (app.gchr_y[i] + size_y)) {
											return i;
										}
									}
								} else {
									if (y + (60 / cel_move_cnt) >= app.gchr_y[i] 
									&& y + (60 / cel_move_cnt) <= (app.gchr_y[i] + size_y)) {
										return i;
									}
								}
							} else {
								if (y + (60 / cel_move_cnt) >= app.gchr_y[i] 
								&& y + (60 / cel_move_cnt) <= (app.gchr_y[i] + size_y)) {
									return i;
								}							
							}
						}
					} else {
						// When lif_thw_flg is set, type 0 characters use a strict interior test.
						// Any other type returns -1 at the first live floor met.
						if (app.gchr_char_type[num] == 0) {	//プレイヤーチェンジのちび用
							size_x = app.gchr_atr_size_x[i];
							size_y = app.gchr_atr_size_y[i];
							if (x > app.gchr_x[i] && x < app.gchr_x[i] + size_x
									&& y > app.gchr_y[i]
									&& y < app.gchr_y[i] + size_y) {
								return i;
							}	
						} else { //リフトとして使う場合
							return -1;
						}
					}
				}
			}
		}
		// With no floor found, the loop leaves i at -1.
		return i;
	}

	//チップが落とす床なら蹴落とす
	private int map_fal_chk(GameLib app, int num) {
		int atr;
		int atr2;
		// Returns 1 only when the tile under num's centre and the tile at three quarters of its
		// height are both in the walkable range and no cobweb sits on the centre tile. Both early
		// exits return 0.
		if(app.scr_hensu[3] == KEY_DIR_MENU){
			return 0;		//どうしん専用であれば捨て床じゃない
		}
		if (app.ply_ent_flg != 0)  { //入場中であれば捨て床じゃない
			return 0;
		}
		int carX = (app.gchr_x[num]
							+ app.gchr_atr_size_x[num] / 2) / 60;
		int carY = (app.gchr_y[num]
							+ app.gchr_atr_size_y[num] / 2) / 60;
		atr = map_hit_get(app, num, carX, carY, 0);
		if (atr >= app.atrWlk[KEY_DIR_7] && atr <= app.atrWlk[3]) {
			int siz_y;
			siz_y =	(app.gchr_y[num]
			+ app.gchr_atr_size_y[num] * 3/ 4) / 60;
			atr2 = map_hit_get(app, num, carX, siz_y, 0);
						if (atr2 < app.atrWlk[KEY_DIR_7] || atr2 > app.atrWlk[3]) {
							return 0;
						}
			//蜘蛛の巣に引っかかってないか
			if(cobweb_pos_chk(app,carX*60,carY*60) != -1){				
				return 0;
			}
			return 1;
		}
		return 0;
	}

	//敵の移動方向のチップのはんてい
	private int mov_srp_chk(GameLib app, int num, int spd, int mod) {
		int atr;
		int pos_x;
		int pos_y;
		
		int mov_num;
		
		// A nonzero mod uses the facing direction and probes the leading edge. mod 0 uses the move
		// direction and probes the centre after a one-pixel nudge for some directions.
		if(mod != 0){
			mov_num = app.gchr_muki[num];
		} else {
			mov_num = app.gchr_move_muki[num];
		}
		
		
		pos_x = muki_pos_get2(app, 0, app.gchr_x[num], (sbyte) mov_num, spd);
		pos_y = muki_pos_get2(app, 1, app.gchr_y[num], (sbyte) mov_num, spd);
		
		if(mod == 0){
				switch(mov_num){
					case 1:
					case 5:
					case 4:
						pos_y--;
						break;
				}
				switch(mov_num){
					case 2:
					case 5:
					case 6:
						pos_x--;
						break;
				}
				if(mov_num == 4){	
					pos_x++;
				}
			pos_x = pos_x + app.gchr_atr_size_x[num] / 2;
			pos_y = pos_y + app.gchr_atr_size_y[num] / 2;
		} else {
			// Even directions move along x, so the probe is centred in y, and odd directions are
			// centred in x. Direction 0 moves the probe to the far x edge and direction 3 to the
			// far y edge.
			if((mov_num & 1) == 0){
				pos_y += app.gchr_atr_size_y[num] / 2;
			} else {
				pos_x += app.gchr_atr_size_x[num] / 2;
			}
			if(mov_num == 0){
				pos_x += app.gchr_atr_size_x[num] - 1;
			}
			if(mov_num == 3){
				pos_y += app.gchr_atr_size_y[num] - 1;
			}
		}

		pos_x = pos_x / 60;
		pos_y = pos_y / 60;
						// This mask keeps bit 0x2000 together with the low byte of the tile value.
						atr = app.map_data[pos_x][pos_y] & 0x20ff;
		if(mod == 0){
			// mod 0 returns the full speed when the tile lies above atrWlk[3] and up to atrWlk[5],
			// and half the speed otherwise.
			if ((atr > app.atrWlk[3]) && (atr <= app.atrWlk[5])) {
        	    return spd;
        	}
		} else {
			// Above atrWlk[3], the speed is cut to the distance to the tile boundary. For example,
			// x = 130 gives 120 - 130 = -10, which becomes 10; for direction 0 or 3 it becomes 60
			// - 10 = 50. An aligned position gives 0.
			if(atr > app.atrWlk[3]){
				if((mov_num & 1) == 0){
					spd = (app.gchr_x[num] / 60) * 60 - app.gchr_x[num];
				} else {
					spd = (app.gchr_y[num] / 60) * 60 - app.gchr_y[num];
				}
				if(spd < 0){
					spd = spd * - 1;
				}
				if(mov_num == 0 || mov_num == 3){
					if(spd > 0){
						spd = 60 - spd;
					}
				}
				
			}
        	return spd;
		}
		return spd / 2; //移動床用
	}
	
	//AMIを押した時の補正
	private int bos_correc_pos(GameLib app, int num, int cod, int pos){
		// Returns 0 when no correction applies. A corrected value of exactly 0 (pos 60) is
		// therefore read as no correction by chr_hit_chk_sub.
		int spd = 0;
		if(cod == 0 && (app.gchr_move_muki[num] & 1) == 0){
			if(pos - app.gchr_x[num] > 0){
				spd = pos - 60;
			}
		} else if(cod == 1 && (app.gchr_move_muki[num] & 1) == 1){
			if(pos - app.gchr_y[num] > 0){
				spd = pos - 60;
			}
		}
		return spd;
	}
	
	//キャラに，当たり判定タイプを直上セット
	private void chr_height_set(GameLib app, int num) {
		int dir;
		int pos_x;
		int pos_y;
		
		if((app.gchr_flg2[num] & SYS_KEY_BUTTON_MOVE_END) != 0){//　動く用ボタン踏んでたら高さ判定取らないぜ
			return;
		}
		
		// The four probes are the object box's top-left, top-right, bottom-left and bottom-right
		// pixels, offset by size minus 1. Each corner's tile height, masked with KEY_DIR_1, goes
		// into gchr_height[num][dir]. A corner outside the map keeps its previous value.
		int siz_x = app.gchr_atr_size_x[num] - 1;
		int siz_y = app.gchr_atr_size_y[num] - 1;

		
		for (dir = 0; dir < 4; dir++) {
			pos_x = app.gchr_object_x[num];
			pos_y = app.gchr_object_y[num];
			switch (dir) {
			case 1:
				pos_x += siz_x;
				break;
			case 2:
				pos_y += siz_y;
				break;
			case 3:
				pos_x += siz_x;
				pos_y += siz_y;
				break;
			}
			int x = pos_x / 60;
			int y = pos_y / 60;
			if(x >= 0 && x < app.map_size_x && y >= 0 && y < app.map_size_y){
				app.gchr_height[num][dir] = (sbyte)(app.map_dat_height[x][y] & KEY_DIR_1);
			}
		}
		return;
	}
	/// <summary>
	/// Sums map_flo_max_tbl[map] over places 0 to pla - 1 when mod is 0; any other mod gives 0. For
	/// example, pla 2 adds entries 0 and 1. pla must not exceed 4.
	/// </summary>
	private int get_map_item_num2(GameLib app, int map, int pla, int mod) {
		int i;
		int j = 0;
		
		for (i = 0; i < pla; i++) {
			if (mod == 0) { //配置配列全て
				j += map_flo_max_tbl[map][i];
			}
		}
		return j;
	}
	//キャラ座標保存
	private void sp_chr_init(GameLib app) {
		// The slot layout is x at 3740+j, y at 3760+j, character index at 3780+j, image at 3800+j
		// and direction at 3820+j, with the count at 3736.
		for (int i = 0; i < KEY_DIR_6; i++) {
			app.scr_hensu[3780 + i] = 0;
		}
		app.scr_hensu[3736] = 0;
	}
	private void sp_chr_req(GameLib app, int num) {
		int i;
		int j = 0;

		{
			// A character already registered gets its position, image and direction restored from
			// its slot, in both gchr_x/y and gchr_object_x/y. An unregistered one is appended with
			// its current object position, if fewer than KEY_DIR_6 slots are in use.
			int k = app.scr_hensu[3736];

			for (i = 0; i < k; i++) {
				j = i;
				if (app.scr_hensu[3780 + j] == num) {
					app.gchr_x[num] = app.gchr_object_x[num] = app.scr_hensu[3740
							+ j];
					app.gchr_y[num] = app.gchr_object_y[num] = app.scr_hensu[3760
							+ j];
					app.gchr_image_num[num] = (sbyte) (app.scr_hensu[3800 + j] & 0xff);
					app.gchr_move_muki[num] = app.gchr_muki[num] = (sbyte) (app.scr_hensu[3820 + j] & 0xff);
					break;
				}
			}
			// i equals k only when the search loop ended without finding num.
			if ((i == k) && (i < KEY_DIR_6)) {
				j = i;
				app.scr_hensu[3780 + j] = (short) num;
				app.scr_hensu[3740 + j] = app.gchr_object_x[num];
				app.scr_hensu[3760 + j] = app.gchr_object_y[num];
				app.scr_hensu[3800 + j] = (short) (app.gchr_image_num[num] & 0xff);
				app.scr_hensu[3820 + j] = (short) (app.gchr_muki[num] & 0xff);
				app.scr_hensu[3736]++;
			}
		}
	}
	private int sp_chr_idx_get(GameLib app, int num) {
		int i;
		int j = -1;

		{
			int k = app.scr_hensu[3736];

			for (i = 0; i < k; i++) {
				int lx = app.scr_hensu[3780 + i];

				// Slots holding index 0 are skipped, so character 0 is never found and this
				// returns -1 for it.
				if (lx == 0) {
					continue;
				}
				if (num == lx) {
					j = i;
					break;
				}
			}
		}
		return j;
	}
	private void sp_chr_hensu_set(GameLib app, int num) {
		int i = sp_chr_idx_get(app, num);

		if (i >= 0) {
			// This writes gchr_x/y, not the object position that sp_chr_req stored. Nothing
			// happens for a character that is not registered.
			app.scr_hensu[3740 + i] = app.gchr_x[num];
			app.scr_hensu[3760 + i] = app.gchr_y[num];
			app.scr_hensu[3800 + i] = (short) (app.gchr_image_num[num] & 0xff);
			app.scr_hensu[3820 + i] = (short) (app.gchr_muki[num] & 0xff);
		}

		return;
	}

	private int sp_chr_save_chk(GameLib app) {
		int i;
		int j;
		int k;
		int idx = 0;
		int map;
		int pla;
		map = app.scr_hensu[299];
		pla = app.scr_hensu[300];
		// Returns 1 as soon as any live moving floor of the current field and place, or any
		// tracked character, differs from its saved values; otherwise it returns 0. The walk must
		// match sp_chr_save so the same slots are compared.
		j = map_flo_max_tbl[map][pla];

		if (j > 0) {
			// The scan starts at 2 because, per the existing comment, the player characters occupy
			// indices 0 and 1 and need no saving.
			i = 2; // プレイヤーキャラは保存の必要がないのでパス
			for (; i < app.eveChrCnt; i++) {
				if (app.gchr_move_type[i] == 5 && gchr_chk_life(app, i)) { // 移動床
					// Once idx reaches flo_idx_max, every later floor is skipped, because continue
					// does not advance idx.
					if (idx == app.flo_idx_max) {
						continue; // 保存可能以上がある時は無視
					}
					k = app.flo_start_idx
							+ flo_thk_tbl[app.gchr_think_val[i]][1];
					if (app.scr_hensu[3737 + k] != app.gchr_x[i]
							|| app.scr_hensu[3738 + k] != app.gchr_y[i]
							|| app.scr_hensu[3739 + k] != (short) (app.gchr_spd[i] << 8 | app.gchr_move_muki[i])) {
						return 1;
					}

					idx++;
				}
			}
		}

		j = app.scr_hensu[3736];

		for (i = 0; i < j; i++) {
			int num = i;

			k = app.scr_hensu[3780 + num];
			// Slots holding index 0 are treated as empty here too.
			if (k > 0) {
				if (app.scr_hensu[3740 + num] != app.gchr_x[k]
						|| app.scr_hensu[3760 + num] != app.gchr_y[k]
						|| app.scr_hensu[3800 + num] != (short) (app.gchr_image_num[k] & 0xff)
						|| app.scr_hensu[3820 + num] != (short) (app.gchr_muki[k] & 0xff)) {
					return 1;
				}
			}
		}

		return 0;
	}

	private void sp_chr_save(GameLib app, int map, int pla) {
		int i;
		int j;
		int k;
		int idx = 0;

		// Writes the same floor triplets and tracked-character slots that sp_chr_save_chk
		// compares, but takes map and pla from the caller instead of from scr_hensu.
		j = map_flo_max_tbl[map][pla];
		if (j > 0) {
			i = 2; //プレイヤーキャラは保存の必要がないのでパス
			for (; i < app.eveChrCnt; i++) {
				if (app.gchr_move_type[i] == 5 && gchr_chk_life(app, i)) { // 移動床
					if (idx == app.flo_idx_max) {
						continue; // 保存可能以上がある時は無視
					}
					k = app.flo_start_idx
							+ flo_thk_tbl[app.gchr_think_val[i]][1];
					app.scr_hensu[3737 + k] = app.gchr_x[i];
					app.scr_hensu[3738 + k] = app.gchr_y[i];
					app.scr_hensu[3739 + k] = (short) (app.gchr_spd[i] << 8 | app.gchr_move_muki[i]);
					idx++;
				}
			}
		}
		j = app.scr_hensu[3736];

		for (i = 0; i < j; i++) {
			int num = i;

			k = app.scr_hensu[3780 + num];
			if (k > 0) {
				app.scr_hensu[3740 + num] = app.gchr_x[k];
				app.scr_hensu[3760 + num] = app.gchr_y[k];
				app.scr_hensu[3800 + num] = (short) (app.gchr_image_num[k] & 0xff);
				app.scr_hensu[3820 + num] = (short) (app.gchr_muki[k] & 0xff);
			}
		}

		return;
		
	}
	/**
	 * @param app
	 * @param map
	 * @param pla
	 *            エリア内のキャラ全数分の配列保存し直し
	 */
	private void chr_lift_save(GameLib app, int map, int pla, int num, int mode) {
		{
			int i;
			int j = app.scr_hensu[3736];

			for (i = 0; i < j; i++) {
				int k = i;
				int lx = app.scr_hensu[3780 + k];

				// mode 0 refreshes every tracked slot from the current positions. Any other mode
				// refreshes only num's slot and then stops.
				if (mode == 0) {
					if (lx == 0) {
						continue;
					}
					app.scr_hensu[3740 + k] = app.gchr_x[lx];
					app.scr_hensu[3760 + k] = app.gchr_y[lx];
					app.scr_hensu[3800 + k] = (short) (app.gchr_image_num[lx] & 0xff);
					app.scr_hensu[3820 + k] = (short) (app.gchr_muki[lx] & 0xff);
				} else {
					if (lx == 0) {
						continue;
					}
					if (lx == num) {
						app.scr_hensu[3740 + k] = app.gchr_x[lx];
						app.scr_hensu[3760 + k] = app.gchr_y[lx];
						app.scr_hensu[3800 + k] = (short) (app.gchr_image_num[lx] & 0xff);
						app.scr_hensu[3820 + k] = (short) (app.gchr_muki[lx] & 0xff);
						break;
					}
				}
			}
		}

		return;
	}
	/**
	 * @param app
	 * @param num
	 * @param x
	 * @param y
	 * @param sizX
	 * @param sizY
	 * @return true or false キャラが他のキャラの画面上かどうか は判断 (足の幅だけで判断する方向に変更
	 */
	private bool lift_suc_chk(GameLib app, int num, int x, int y, int sizX, int sizY) {
		int i;
		int chr_id;
		int idx;
		int cnt;

		int s_x = x;
		int e_x;
		int s_y = y;
		int e_y;
		int ix;
		int ix2;
		int iy;
		int iy2;

		e_x = s_x + sizX;
		e_y = s_y + sizY;

		// Compares the box from (x, y) to (x + sizX, y + sizY) against each other tracked
		// character's saved 60 by 60 box. Because the saved positions are used, chr_lift_save or
		// sp_chr_hensu_set must have been run for them to be current.
		for (cnt = app.scr_hensu[3736], i = 0; i < cnt; i++) {
			idx = i;
			chr_id = app.scr_hensu[3780 + idx];

			if (chr_id == 0 || chr_id == num) {
				continue;
			}
			ix = app.scr_hensu[3740 + idx];
			iy = app.scr_hensu[3760 + idx];
			ix2 = ix + 60 - 1;
			iy2 = iy + 60 - 1;

			// The ends are inclusive, so touching counts as overlap. For example, x = 0 and sizX =
			// 60 give e_x = 60, which overlaps a saved ix of 60.
			if (s_x <= ix2 && e_x >= ix && s_y <= iy2 && e_y >= iy) {
				return false;
			}
		}

		// The player's live box is also checked, unless num is the player.
		if (num != app.plyIdx) {
			ix = app.gchr_x[app.plyIdx];
			iy = app.gchr_y[app.plyIdx];
			ix2 = ix + app.gchr_atr_size_x[app.plyIdx] - 1;
			iy2 = iy + app.gchr_atr_size_y[app.plyIdx] - 1;

			if (s_x <= ix2 && e_x >= ix && s_y <= iy2 && e_y >= iy) {
				return false;
			}
		}
		return true;
	}

	private void kotei_flo_init(GameLib app) {
		app.kotei_flo_cnt = 0;

		for (int i = 0; i < KEY_DIR_2; i++) {
			app.kotei_flo_num[i] = -1;
		}
		return;
	}

	private void kotei_flo_req(GameLib app, int num) {
		int i;
		int j = -1;

		// Remembers the first free slot but keeps scanning. If num is already present, the loop
		// breaks early, so i stays below KEY_DIR_2 and the floor is not registered twice. When no
		// slot is free, j stays -1 and nothing is stored.
		for (i = 0; i < KEY_DIR_2; i++) {
			if ((app.kotei_flo_num[i] == -1) && j == -1) {
				j = i;
			} else if (app.kotei_flo_num[i] == num) {
				j = i;
				break;
			}
		}
		if (i == KEY_DIR_2 && j != -1) {
			app.kotei_flo_num[j] = (short) num;
			// Positions and sizes are stored in whole tiles, and division truncates. For example,
			// a width of 90 becomes 1 tile.
			app.kotei_flo_x[j] = (short) (app.gchr_x[num] / 60);
			app.kotei_flo_y[j] = (short) (app.gchr_y[num] / 60);
			app.kotei_flo_sx[j] = (short) (app.gchr_atr_size_x[num] / 60);
			app.kotei_flo_sy[j] = (short) (app.gchr_atr_size_y[num] / 60);
			app.kotei_flo_cnt++;
		}
		return;
	}

	private void kotei_flo_free(GameLib app, int num) {
		int i;
		int j = -1;

		for (i = 0; i < KEY_DIR_2; i++) {
			if (app.kotei_flo_num[i] == num) {
				j = i;
				break;
			}
		}
		if (j != -1) {
			app.kotei_flo_num[j] = -1;
			app.kotei_flo_cnt--;

			if (app.kotei_flo_cnt < 0) {
				// A negative count resets every slot and the count itself.
				kotei_flo_init(app); // 保険
			}
		}
		return;
	}

	private int kotei_flo_chk(GameLib app, int mx, int my) {
		int i;
		int j;
		
		int k = 0;

		// mx and my are tile coordinates. j counts the occupied slots tested, so the scan stops
		// after kotei_flo_cnt of them even if free slots lie between.
		for (i = 0, j = 0; j < app.kotei_flo_cnt && i < KEY_DIR_2; i++) {
			if (app.kotei_flo_num[i] != -1) {
				if (mx >= app.kotei_flo_x[i]
						&& mx < app.kotei_flo_x[i] + app.kotei_flo_sx[i]
						&& my >= app.kotei_flo_y[i]
						&& my < app.kotei_flo_y[i] + app.kotei_flo_sy[i]) {
					k = 1; // 移動床エリア
					break;
				}
				j++; // 出現している数を数える
			}
		}

		return k;
	}

	private void mov_flor_init(GameLib app, int num) {
		int i;
		int k;
		int be_pos;
		int ix;
		int muk;
		int flg = 0;
		int max_idx;
		int map;
		int pla;

		//移動床限定型
		map = app.scr_hensu[299];
		pla = app.scr_hensu[300];

		// The key packs the field's low 6 bits with the place. For example, field 5 and place 2
		// give 5 << 2 | 2 = 22.
		max_idx = (map & 63) << 2 | pla;
		
		for (i = 0; flo_thk_tbl[i][0] != -1; i++) {
			// A row matches only if its index column equals flo_idx_max, the number of floors
			// already set up in this area. Floors therefore have to be initialised in the same
			// order each time for the saved slots to line up.
			if (flo_thk_tbl[i][0] == max_idx && flo_thk_tbl[i][1] == app.flo_idx_max) {
				flg = 1;
				app.gchr_think_val[num] = (short) i;
				app.gchr_think_cnt[num] = (sbyte) flo_thk_tbl[i][5];
				app.gchr_bas_spd[num] = (short) (flo_thk_tbl[i][6] * 2);
				app.gchr_flg[num] |= 0x80;
				app.gchr_spd[num] = app.gchr_bas_spd[num];

				// A row whose start flag is not 999 stays at speed 0 while that scr_flg is 0.
				// mov_flor_flg_chk restarts it later.
				if (flo_thk_tbl[i][7] != 999) {
					if (app.scr_flg[flo_thk_tbl[i][7]] == 0) {
						app.gchr_spd[num] = 0;
					}
				}

				// An even axis starts in direction 0 when the first end tile is not beyond the
				// second, and in 2 otherwise. An odd axis uses 3 or 1 in the same way.
				if ((flo_thk_tbl[i][2] & 1) == 0) {
					muk = flo_thk_tbl[i][3] <= flo_thk_tbl[i][4] ? 0 : 2;
				} else {
					muk = flo_thk_tbl[i][3] <= flo_thk_tbl[i][4] ? 3 : 1;
				}
				app.gchr_move_muki[num] = (sbyte) muk;

				be_pos = flo_thk_tbl[i][4] * 60;

				k = app.flo_start_idx + app.flo_idx_max;
				// The speed byte of the saved packed value comes from sp_chr_save. A -1 x or a
				// speed byte of 0 or less counts as nothing saved yet, and the current object
				// position is stored instead.
				ix = app.scr_hensu[3739 + k] >> 8 & 0xff;
				if (app.scr_hensu[3737 + k] == -1 || ix <= 0) {
					app.scr_hensu[3737 + k] = app.gchr_object_x[num];
					app.scr_hensu[3738 + k] = app.gchr_object_y[num];
				} else {
					app.gchr_x[num] = app.gchr_object_x[num] = app.scr_hensu[3737 + k];
					app.gchr_y[num] = app.gchr_object_y[num] = app.scr_hensu[3738 + k];
					app.gchr_move_muki[num] = (sbyte) (app.scr_hensu[3739 + k] & 0xff);
					app.gchr_think_cnt[num] = 0;
					// A restored direction that differs from the start direction sends the floor
					// toward the first end tile instead of the second.
					if (muk != app.gchr_move_muki[num]) {
						be_pos = flo_thk_tbl[i][3] * 60;
					}
				}
				// Axis 0 keeps its target in gchr_bef_x, and any other axis keeps it in
				// gchr_bef_y.
				if (flo_thk_tbl[i][2] == 0) {
					app.gchr_bef_x[num] = (short) be_pos;
				} else {
					app.gchr_bef_y[num] = (short) be_pos;
				}

				app.flo_idx_max++;
				break;
			}
		}
		// A floor with no matching row becomes a fixed floor, which kotei_flo_chk then reports by
		// tile.
		if (flg == 0) {
			kotei_flo_req(app, num);
		} // 固定エリアで使用される
		return;
	}

	//spdを0にしたり，飛び越えぞうが動かないため絶望
	private int mov_flor_flg_chk(GameLib app, int num) {
		// Returns 1 on the call where a stopped floor's start flag has become nonzero, restoring
		// its base speed; otherwise it returns 0. num must have been set up by mov_flor_init so
		// that gchr_think_val indexes a table row.
		int rtn = 0;
		int idx = app.gchr_think_val[num];

		if (flo_thk_tbl[idx][7] != 999) {
			if (app.gchr_spd[num] == 0) {
				if (app.scr_flg[flo_thk_tbl[idx][7]] != 0) {
					app.gchr_spd[num] = app.gchr_bas_spd[num];
					rtn = 1;
				}
			}
		}
		return rtn;
	}
}
