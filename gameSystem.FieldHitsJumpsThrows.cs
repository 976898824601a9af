/*
 * Collision and reach tests for characters on a map of 60-unit tiles, covering walking, the
 * player's jump and where a thrown object lands. Each test samples the leading corners of a
 * character's box, chosen through the direction tables. For each corner it reads the tile's
 * attribute code (low 12 bits) and height (low 4 bits) and compares them with thresholds held in
 * app.atrWlk. Codes in the partial-tile bands are refined by the hedge, L and block shape tests,
 * and other characters are probed through chr_hit_chk. Results go into shared GameLib arrays such
 * as gchr_height, ply_hit_mst, ply_act_mov_pos and throw_chk_pos. The throw scan also keeps
 * per-corner tile memory in oldMapX/oldMapY, which ply_status_init clears.
 */
using UnityEngine;

public partial class gameSystem {

	/// <summary>
	/// Rows 0–7 are directions, and each entry is a corner of the box. Corner 0 is the top-left, 1
	/// adds width-1 to x, 2 adds height-1 to y, and 3 adds both. Cardinal rows list two corners and
	/// diagonal rows list three. The same index selects the corner's stored height in
	/// gchr_height[num].
	/// </summary>
	private sbyte[][] move_point_tbl = new sbyte[][]{
		new sbyte[]{ 0,1 },		//ウエ
		new sbyte[]{ 2,3 },		//シタ
		new sbyte[]{ 0,2 },		//ヒダリ
		new sbyte[]{ 1,3 },		//ミギ
		new sbyte[]{ 0,2,1 },  	//ウエヒダリ
		new sbyte[]{ 0,1,3 },   //ウエミギ
		new sbyte[]{ 2,0,3 },   //シタヒダリ
		new sbyte[]{ 2,3,1 } , //シタミギ
	};

	
	/// <summary>
	/// Holds all four corners for each cardinal direction; map_floor_chk indexes it with vec&amp;3.
	/// </summary>
	private sbyte[][] move_point_tbl2 = new sbyte[][]{
		new sbyte[]{ 0,1,2,3 },	//ウエ
		new sbyte[]{ 3,2,1,0 },	//シタ
		new sbyte[]{ 2,0,3,1 },		//ヒダリ
		new sbyte[]{ 1,3,0,2 },		//ミギ
	};

		/// <summary>
		/// A one-unit (dx, dy) shift per cardinal direction, added to the player's object position
		/// when the jump scan starts from the second corner.
		/// </summary>
		private short[][] jmp_chk_hosei_tbl = new short[][]{
		new short[]{  0, (short)(-1)},		//ウエ
		new short[]{ 0, 1,},			//シタ
		new short[]{-1,  0},		//ヒダリ
		new short[]{ 1 , 0},		//ミギ
	};

	/// <summary>
	/// Returns the attribute code found at destination (x, y). It returns 0 at once for move type
	/// 5, and atrWlk[23] when a live score cell is touched. It returns 63 when two high cells
	/// differ in height, and otherwise returns the code with bit 0x4000 cleared. The loop treats a
	/// code &gt;= atrWlk[1], or any code with bit 0x2000 set, as blocked. With mod 0, corner
	/// heights are committed to gchr_height.
	/// </summary>
	private int mov_hit_chk(gameSystem.GameLib app,int num , short x,short y ,sbyte vec ,int mod ){
		int		i,j , k , l, m,n, v, num_mem ,ret;
		int		x_mem, y_mem, x_mem_map, y_mem_map, map_x, map_y;

		int[] cell_num = new int[3];
		int[] height_mem = new int[3];
		if (app.gchr_move_type[num] == 5){
			return 0;
		}
		// Cardinal moves test two corners and diagonal moves test three.
		n = 2;
		if ( vec >=4 ){
			n=3;
		}

		k = app.gchr_atr_size_x[num] - 1;
		l = app.gchr_atr_size_y[num] - 1;
		num_mem = v = -1;
		m = ret = cell_num[0] = 0;
		// Move type 11 sets ret, which skips the height-step rule below.
		if ( app.gchr_move_type[num]==11 ){
			ret = 1;
		}

		for ( i=0 ; i<n ; i++){
			// x_mem/y_mem is the corner at the destination and x_mem_map/y_mem_map the same corner
			// at the current object position, so the shape tests can see the span swept between
			// them.
			x_mem = x;			y_mem = y;
			x_mem_map = app.gchr_object_x[num];		y_mem_map = app.gchr_object_y[num];

			int tt;
			sbyte ttt = move_point_tbl[(vec)][i];
			switch ( ttt ) {
			case 1:
				x_mem +=k;		x_mem_map +=k;
				break;
			case 2:
				y_mem += l;		y_mem_map += l;
				break;
			case 3:
				x_mem += k;			y_mem += l;
				x_mem_map +=k;		y_mem_map += l;
				break;
			}
			// Example: x 130 gives column 2. The negative test comes first because integer
			// division truncates toward zero, so -30/60 would otherwise read column 0.
			map_x = (x_mem / 60);
			map_y = (y_mem / 60);

			//マップ外からのチェック
			if (x_mem < 0 || y_mem < 0 || map_over_chk(app,num,map_x ,map_y )){
				m = app.atrWlk[ 1];
				break;
			}

			//マップ情報を取得
			m = cell_num[i] = map_hit_get(app,num,map_x,map_y , 0);
			tt =app.map_hit_base;

			//当たり判定情報取得
			v = app.map_dat_height[map_x][map_y] & 0xf ;
			height_mem[i] = app.gchr_height[num][move_point_tbl[(vec)][i]];	//移動後にセットする地面情報

			// A height change passes only if it is exactly one level and toti_kaidan_chk accepts
			// the cell. When the target is higher (v < 0), the cell under the current position is
			// the one checked. Example: stored 2 and tile 3 give v = -1, then 1; on a stair,
			// height_mem becomes 3.
			if ( height_mem[i] != v && ret == 0 ){
				//地面情報片方異なる場合 移動した後の高度を取得する
				v = height_mem[i] - v ;
				if ( v <0 ){
					cell_num[i] = map_hit_get(app,num,x_mem_map/ 60 ,y_mem_map/ 60 , 0);
					tt =app.map_hit_base;

					v *= -1;
				}
				if (v != 1  || !toti_kaidan_chk(app,cell_num[i]) ){
					m = app.atrWlk[ 1];
					tt = m;
				}
				else {
					height_mem[i] = (sbyte)(app.map_dat_height[map_x][map_y]& 0xf);
				}
			}

			//判定のクエリの数分ヒットチェック
			//マップ属性は1byteで16種類の物があり、大きいほど後に描いてある要素
			//なので、大きいほど優先度が高い	ブロック崩し用特殊
			if ( m > app.atrWlk[22]){
				// The slope band's upper bound is atrWlk[11], falling back to atrWlk[10] and then
				// atrWlk[9] when those are zero.
				v = app.atrWlk[11];

				//下右斜か上右か左斜め以外の場合
				if ( v ==0 ){
					for ( j=10 ;v==0 && j>8 ; j-- ){
						v = app.atrWlk[ j];
					}

				}

				if ( m <= v && app.atrCnt_hedge_hit > 0 ){
					//左右上下の斜め一致判定
					if (hedge_hit_chk(app, m, move_point_tbl[(vec)][i],
						x_mem_map,y_mem_map,x_mem ,y_mem ,map_x,map_y ) < 0 ){
						// Keeps only bit 0x2000, so a cell whose shape the box misses stops
						// counting as a wall. The same holds in the two branches below.
						m &= 0x2000;
					}
				}
				else if ( m <= app.atrWlk[15] && app.atrCnt_L_hit > 0 ) {
					////L字の判定回避
					if (L_hit_chk(app, m, move_point_tbl[(vec)][i],
						x_mem_map ,y_mem_map ,x_mem ,y_mem ,map_x ,map_y ) < 0 ){
						m &= 0x2000;
					}
				}
				else if ( m <= app.atrWlk[19] &&  app.atrCnt_blk_hit > 0 ){
					//ブロック該当チェック//部分隠し機能
					//AABB での判定
					if ( blk_hit_chk(app, m, move_point_tbl[(vec)][i],
					    x ,y ,k ,l ,map_x,map_y ) < 0 ){
						m &= 0x2000;
					}
				}
			}

			//ヒットしたらループ抜ける
			if ( m >= app.atrWlk[ 1] || (m&0x2000)!=0 ) {

				// This applies only to type-0 characters on the first corner of a cardinal move,
				// when no flag is set. The second corner is probed for a character; if one is
				// found, ply_hit_mst is set and m becomes exactly 0x2000.
				if ( app.gchr_char_type[num]==0 && (m&0x2000)==0 && i==0 && vec <= 3 ){
					//２点の内、上もしくは左側に壁がなければプレイヤーか判定する
					x_mem = x;		y_mem = y;

					int ttt2 = move_point_tbl[vec][1];
					switch(ttt2) {
					case 1:
						x_mem +=k;
						break;
					case 2:
						y_mem += l;
						break;
					case 3:
						x_mem +=k; y_mem += l;
						break;
					
					}
					if ( chr_hit_chk(app,num,(short)x_mem, (short)y_mem,0 ) > 0 ){

						//プレイヤーの場合はメッセージ演出
						app.ply_hit_mst = 1;
						m = 0x2000;
					}
					else if ( gctrl_ex_worp_hit_chk(app , num ,(short)x_mem ,(short)y_mem ) == 0 ) {
						//ワープ移動中は侵入不能
						m |= 0x2000;
					}

				}
				break;
			}

			//ブロック崩しの得点オブジェクト取得
			if ( app.gchr_char_type[num]==1 && app.gchr_move_type[num] !=9	//ゲスト解除
				 && app.atrWlk[21] <=m && app.atrWlk[ 3] > 0 &&  m <= app.atrWlk[ 3] ){
				m = app.atrWlk[ 1];
				COBWEB_TCB pTcb = pos_cobweb_tcb_get(app,map_x*60,map_y*60);
				if ( pTcb != null && pTcb.ptn_mem !=-1 ){
					// While ptn is active, the score-cell code is returned at once. Otherwise,
					// when gchr_spc is 0, ptn is restored from ptn_mem.
					if ( pTcb.ptn !=-1 ){
						//スコアセルのインデックスをセットしてリターン
						m = app.atrWlk[ 23];
						return m;
					}
					else if ( app.gchr_spc[num] == 0 ) {
						pTcb.ptn = pTcb.ptn_mem;
					}
				}
				break;
			}


			// Mode 2 yields the index of another character at the corner, or a negative value.
			num_mem =  chr_hit_chk( app , num , (short)x_mem , (short)y_mem , 2);

			//移動先ＣＨＲとの判定
			if ( num_mem >=0 ) {

				if ( num  == app.plyIdx && app.gchr_char_type[num_mem] ==1 ){
					app.ply_hit_mst = 1;
				}
				m |= 0x2000;
				break;
			}

			//イベントワープ用オブジェクト登録
			if ( gctrl_ex_worp_hit_chk( app, num , (short)x_mem , (short)y_mem ) == 0 ) {
				//ワープ移動中は侵入不能
				m |= 0x2000;
				break;
			}

		}
		// Every break in the loop leaves m >= atrWlk[1] or sets 0x2000, so this block runs only
		// after all n corners passed, with cell_num and height_mem fully filled.
		if ( m < app.atrWlk[ 1] && (m&0x2000)==0 ){
			for ( i=1 ; i<n ; i++){

				if ( cell_num[0] >= app.atrWlk[ 23] && cell_num[i] >=app.atrWlk[ 23] && height_mem[0] != height_mem[i] ){
				 		return 63;
				}
			}
			// Any other mod only probes and leaves the stored heights untouched.
			if ( mod == 0 ){
				for ( i=0 ; i<n ; i++){
					//地面情報をセットする
					app.gchr_height[num][move_point_tbl[(vec)][i]] = (sbyte)height_mem[i];
				}
			}
		}


		//移動先の属性コードを返す
		return m & ~0x4000;
	}
	private void gchr_hig_get(gameSystem.GameLib app, int num, short x, short y) {
		
	}
	/// <summary>
	/// Finds a character near pos to talk to, returning its index or -1. The SYS_KEY_BUTTON_ON bit
	/// is split off mode first.
	/// </summary>
	private int talk_chk(gameSystem.GameLib app,int num ,UnityEngine.Vector3 pos , float muki ,int mode ) {
		int idx;
		int ret = -1;
		
		int mode_system  =0 ;
		//システムビットを外部変数に退避
		if ( (mode&SYS_KEY_BUTTON_ON)!=0 ){
			mode &=~SYS_KEY_BUTTON_ON;
			mode_system |= SYS_KEY_BUTTON_ON;
		}
	
		if ( ret == -1 ){
			if ( mode ==0) {
				// Because mode is 0 in this branch, only the second clause of the type test can
				// hold: the found character must be of type 2, 5, 9, 11, KEY_DIR_1 or
				// KEY_DIR_SC_UP.
				idx = gctrl_chr_idx_search( app , num ,pos ,128 | mode_system | mode);

				//話しかけチェック
				if ( idx != -1 ) {
					if ((
						 (mode!=0 && app.gchr_char_type[idx] != 2 && app.gchr_char_type[idx] != 9  && app.gchr_char_type[idx] != 5 && app.gchr_char_type[idx] != KEY_DIR_1 
						  && app.gchr_char_type[idx] != 11 && app.gchr_char_type[idx] != KEY_DIR_SC_UP)
						 || (
						  mode==0 && ( app.gchr_char_type[idx] == 2 || app.gchr_char_type[idx] == 5 || app.gchr_char_type[idx] == KEY_DIR_1 
							 || app.gchr_char_type[idx] == 9 || app.gchr_char_type[idx] == 11 || app.gchr_char_type[idx] == KEY_DIR_SC_UP)
						 ))){
						ret = idx;
					}
				}
			}
			else {
				// This search gets mode with the button bit already removed, and mode_system is
				// not passed.
				if ( (idx = gctrl_chr_idx_search( app , num , pos , mode  )) != -1 ){
					ret = idx;
				}
			}
		}

		return ret;
	}
	private int talk_chk(gameSystem.GameLib app,int num ,short x ,short y ,sbyte vec ,int mode ) {
		int ret ;
		ret = talk_chk_sub(app,num,x,y,vec,mode,-1,-1);

		//平伏防御時はオブジェクトプッシュをしないようにpos_fallを使用する
		if ( mode != 99 && ret > 0 && num < 2 ){
			app.chr_eve_pos_fall_x[num] = app.chr_eve_pos_x;
			app.chr_eve_pos_fall_y[num] = app.chr_eve_pos_y;
		}
		return ret;
	}
	private int talk_chk(gameSystem.GameLib app,int num ,int x ,int y ,int vec ,int mode ) {
		// Narrowing casts wrap out-of-range values, for example vec 300 becomes 44.
		return talk_chk(app,num,(short)x,(short)y,(sbyte)vec,mode);
	}
	
	private int talk_chk_sub(gameSystem.GameLib app,int num ,short x ,short y ,sbyte vec ,int mode ,int not_chk ,int dist ) {
		return -1;
	}


	/// <summary>
	/// Returns 1 for flg 1 when all four corners lie in the band (atrWlk[3], atrWlk[5]]. For flg 2
	/// it returns 1 when a corner lies in the band up to atrWlk[7]. It returns 0 otherwise.
	/// </summary>
	private int map_floor_chk(gameSystem.GameLib app,int num ,int x ,int y ,int vec ,int flg ) {
		int		i , mx , my ,cell  ;
		int kabe = 0;


		int jj = app.gchr_atr_size_x[num] - 1;
		int kk = app.gchr_atr_size_y[num] - 1;

		for ( i=0 ; i<4 ; i++){
			mx = x;
			my = y;
			int tt = move_point_tbl2[vec&3][i];
			switch (tt) {
			case 1:
				mx +=jj;
				break;
			case 2:
				my +=kk;
				break;
			case 3:
				mx +=jj;
				my +=kk;
				break;
			}

			int t2 = app.map_data[mx/60][my/60];
			cell =  t2 & 0xfff;

			//マップ属性の指定範囲かどうかを判定
			if 	( (cell >= app.atrWlk[21] && cell <= app.atrWlk[7])
				|| (app.atrWlk[7] == 0   && cell >= app.atrWlk[21] && cell <= app.atrWlk[3] ))
			{
				if ( cell <= app.atrWlk[3] ){
					//侵入不能情報ならスキップ
					continue;
				}
				else if ( cell <= app.atrWlk[5]){

					//崖かどうか判定の場合
					kabe ++;
					// With four corners, kabe reaching 4 means every corner was in the band.
					if ( flg ==1 && kabe >=4 ){
						return 1;
					}
				}
				else if (  (sbyte)app.atrWlk[ 7] != -1  &&  cell <= app.atrWlk[ 7] && flg == 2 ){
					return 1;
				}
			}
		}

		//地面属性かどうか判定の場合
		//flgが1で崖属性４つ以上で該当
		//flgが2で指定地面属性で該当
		return 0;
	}

	/// <summary>
	/// Returns -1 when the swept span misses the solid strip of a slope cell, so the caller treats
	/// it as passable; it returns toti on a hit.
	/// </summary>
	private int hedge_hit_chk(gameSystem.GameLib app,int toti ,int point ,int souX ,int souY ,int disX ,int disY ,int mapX , int mapY) {
		int tmp;
		//座標を若い順に並び替える
		if ( souX > disX ){
			tmp = disX;		disX = souX;		souX = tmp;
		}
		if ( souY > disY ){
			tmp = disY;		disY = souY;		souY = tmp;
		}
		// Tile indices become the tile's top-left in units.
		mapX *= 60 ;		mapY *=60;
		//プレイヤーのサイズを考慮して補正をかける
		if ( toti <= app.atrWlk[ 8] && app.atrWlkCnt[ 8] > 0 ){
			if ( souY > mapY+60/cel_move_cnt  || disY < mapY ) {
				if ( (point&2) ==0 || (souY - (mapY+60/cel_move_cnt)) > 60  ) {
					return -1;
				}
			}
		}
		else if ( toti <= app.atrWlk[ 9] && app.atrWlkCnt[ 9] > 0 ){
			// The bottom strip is two steps tall, and a miss counts for bottom-row corners. The
			// left and right cases below mirror these tests on x using point&1.
			if ( souY > mapY+60  || disY < mapY + (60-(60/cel_move_cnt*2)) ) {
				if ( (point&2) ==2 || (mapY + (60-(60/cel_move_cnt*2))) -souY > 60  ) {
					return -1;
				}
			}
		}
		else if ( toti <= app.atrWlk[10] && app.atrWlkCnt[10] > 0 ){
			if ( souX > mapX+60/cel_move_cnt || disX < mapX ) {
				if ( (point&1) ==0 || (souX - (mapX+60/cel_move_cnt)) > 60 ){
					return -1;
				}
			}
		}
		else if ( toti <= app.atrWlk[11] && app.atrWlkCnt[11] > 0 ){
			if ( souX > mapX+60 || disX < mapX + (60-(60/cel_move_cnt*2))  ) {
				if ( (point&1)==1 || (mapX + (60-(60/cel_move_cnt*2)))- souX > 60  ){
					return -1;
				}
			}
		}

		return toti;
	}

	/// <summary>
	/// This is the L-shaped form of the strip test. It returns -1 only when the span misses both
	/// the horizontal and the vertical arm of the cell.
	/// </summary>
	private int L_hit_chk(gameSystem.GameLib app,int toti ,int point ,int souX ,int souY ,int disX ,int disY ,int mapX , int mapY) {
		int tmp;
		//座標を若い順に並び替える
		if ( souX > disX ){
			tmp = disX;		disX = souX;		souX = tmp;
		}
		if ( souY > disY ){
			tmp = disY;		disY = souY;		souY = tmp;
		}
		mapX *= 60 ;		mapY *=60;

		if ( toti <= app.atrWlk[13] && app.atrWlkCnt[13] > 0 ) {
			if ( souY > mapY+60/cel_move_cnt || disY < mapY ) {
				if ( (point&2) ==0 || (souY - (mapY+60/cel_move_cnt)) > 60  ) {
					// Codes up to atrWlk[12] (atrWlk[14] below) use the left arm, and higher codes
					// use the right arm.
					if ( toti <= app.atrWlk[ 12] ) {
						if ( souX > mapX+60/cel_move_cnt || disX < mapX ) {
							if ( (point&1) ==0 || (souX - (mapX+60/cel_move_cnt)) > 60 ){
								return -1;
							}
						}
					}
					else if ( souX > mapX+60 || disX < mapX + (60-(60/cel_move_cnt*2))  ) {
						if ( (point&1)==1 || (mapX + (60-(60/cel_move_cnt*2)))- souX > 60  ){
							return -1;
						}
					}
				}
			}
		}
		else if ( toti <= app.atrWlk[15] && app.atrWlkCnt[15] > 0 ){
			if ( souY > mapY+60 || disY < mapY + (60-(60/cel_move_cnt*2)) ) {
				if ( (point&2) ==2 || (mapY + (60-(60/cel_move_cnt*2))) -souY > 60  ) {
					if ( toti <= app.atrWlk[14] ) {
						if ( souX > mapX+60/cel_move_cnt || disX < mapX ) {
							if ( (point&1) ==0 || (souX - (mapX+60/cel_move_cnt)) > 60 ){
								return -1;
							}
						}
					}
					else if ( souX > mapX+60 || disX < mapX + (60-(60/cel_move_cnt*2))  ) {
						if ( (point&1)==1 || (mapX + (60-(60/cel_move_cnt*2)))- souX > 60  ){
							return -1;
						}
					}
				}
			}
		}

		return toti;
	}
	/// <summary>
	/// AABB test of the box (x, y)–(x+sizX, y+sizY) against one corner square of the tile. It
	/// returns -1 when they do not overlap.
	/// </summary>
	private  int blk_hit_chk(gameSystem.GameLib app,int toti ,int point ,int x ,int y ,int sizX ,int sizY ,int mapX,int mapY) {
		
		mapX *= 60 ;		mapY *=60;
		//プレイヤーのサイズを考慮して補正をかける
		if ( toti <= app.atrWlk[16] && app.atrWlkCnt[16] > 0 ){
			// Top-left square, one step wide; the right and bottom variants below are two steps
			// wide.
			if ( x > mapX+60/cel_move_cnt || (x + sizX) < mapX || y > mapY+60/cel_move_cnt || (y + sizY) < mapY ){
				return -1;
			}
		}
		else if ( toti <= app.atrWlk[17] && app.atrWlkCnt[17] > 0 ){
			if ( x > mapX+60 || (x + sizX) < mapX+(60-60/cel_move_cnt*2) || y > mapY+60/cel_move_cnt || (y + sizY) < mapY ){
				return -1;
			}
		}
		else if ( toti <= app.atrWlk[18] && app.atrWlkCnt[18] > 0 ){
			if ( x > mapX+60/cel_move_cnt || (x + sizX) < mapX || y > mapY+60 || (y + sizY) < mapY+(60-60/cel_move_cnt*2) ){
				return -1;
			}
		}
		else if ( toti <= app.atrWlk[19] && app.atrWlkCnt[19] > 0 ){
			if ( x > mapX+60 || (x + sizX) < mapX+(60-60/cel_move_cnt*2) || y > mapY+60 || (y + sizY) < mapY+(60-60/cel_move_cnt*2) ){
				return -1;
			}
		}
	 
		return toti;
	}

	private int ply_jump_chk(gameSystem.GameLib app, int x, int y , sbyte vec ) {
		return ply_jump_chk_sub(app,x,y,vec,0);
	}
	/// <summary>
	/// Returns 1 for a jump over a one-tile obstacle and 2 for a drop where both corners face lower
	/// ground. It returns -1 or -2 when the jump is refused and -3 when a character blocks the
	/// path. Mode 0 also stores the landing point.
	/// </summary>
	public int ply_jump_chk_sub(gameSystem.GameLib app , int x ,int y ,sbyte vec , int mode ) {
		int		i,j , k , l, v, ret , lev ,cnt;
		int		map_x ,map_y, mmap ;
		int		x_mem, y_mem, map_x_mem, map_y_mem;
		int[] height_mem = new int[2];
		ret = -1;
		// In mode 0, only direction 3 is tested.
		if ( mode==0 && vec != 3 ){
			return -1;
		}
		if ( app.plyIdx == 0 && app.ply_efe_num >= 0 ){
			return -1;
		}
		k = app.gchr_atr_size_x[app.plyIdx] - 1;
		l = app.gchr_atr_size_y[app.plyIdx] - 1;
		cnt = lev = 0;
		map_y =map_x  =0;

		for ( i=0 ; i<2 ; i++){
			x_mem = x;			y_mem = y;
			j = lev = 1;
			int tt = move_point_tbl[(vec)][i];
			switch (tt ) {
			case 1:
				x_mem +=k;
				break;
			case 2:
				y_mem += l;
				break;
			case 3:
				x_mem +=k;		y_mem +=l;
				break;
			}
			map_x = x_mem / 60;
			map_y = y_mem / 60;


			map_x_mem = x_mem;
			map_y_mem = y_mem;
			//マップ外からのチェック
			if (x_mem < 0 || y_mem < 0 || map_over_chk(app, app.plyIdx, map_x, map_y)) {
				break;
			}
			//マップ属性が崖属性OR進入禁止ならばジャンプしない
			//特殊ジャンプが終了しているなら仕掛けも無理！
			//前方の属性が崖属以上の場合何もしない

			int t2 = app.map_data[map_x][map_y] & 0xfff;
			mmap = t2;
			// Refused when atrWlk[20] holds 1499, when the code is above atrWlk[20], or when
			// moving up or left into any code >= atrWlk[1].
			if (app.atrWlk[20] == 1499 || mmap > app.atrWlk[20] || ((vec&1) == 0 && mmap >= app.atrWlk[01])) {
				ret = -2;
				break;
			}

			//当たり判定情報取得
			t2 = app.map_dat_height[map_x][map_y] & 0xf;
 			v = t2;
			height_mem[i] = app.gchr_height[app.plyIdx][move_point_tbl[(vec)][i]];
			//地面情報片方異なる場合 移動した後の高度を取得する
			if (height_mem[i] != v) {
				v = height_mem[i] - v;
				if (v < 0) {
					// A higher, wall-coded tile ahead on a down or right move starts a scan. The
					// scan runs up to two tiles ahead (j) for a lower tile to land on, and skips
					// at most one more wall tile.
					if ((vec&1) == 1 && mmap >= app.atrWlk[1] && mmap <= app.atrWlk[20]) {
						while (true) {
							ret = 0;

							int kk = app.gchr_object_x[app.plyIdx];
							int ll = app.gchr_object_y[app.plyIdx];
							if (i > 0) {
								kk +=jmp_chk_hosei_tbl[vec][0];
								ll +=jmp_chk_hosei_tbl[vec][1];
							}
							map_x_mem = muki_pos_get(app, 0, (short)(kk) , vec, (60 * j ));
							map_y_mem = muki_pos_get(app, 1, (short)(ll), vec , (60 * j));

							map_x = map_x_mem /60 ;
							map_y = map_y_mem /60 ;


							//マップ外からのチェック
							if (map_x_mem < 0 || map_y_mem < 0 || map_over_chk(app, app.plyIdx, map_x, map_y)) {
								ret = -2;
							}

							//進行方向先に障害物がある場合
							else {
								mmap = map_data_get(app,map_x,map_y) ;
								if (mmap >= app.atrWlk[01]) {
									if (mmap <= app.atrWlk[20]) {
										j++;
										if (j <= 2) {
											continue;
										}
									}
									ret = -2;
								} else if (height_mem[i] - (app.map_dat_height[map_x][map_y] & 0xf) > 0) {
									// The ones digit of cnt counts corners that found a landing;
									// the tens digit, added below, counts corners that face lower
									// ground directly.
									cnt++;
								} else {
									ret = -1;
								}
							}
							break;
						}
						if (ret < 0) {
							break;
						}
						map_x_mem = muki_pos_get(app, 0, (short)x_mem, vec , 60 * (j - 1));
						map_y_mem = muki_pos_get(app, 1, (short)y_mem, vec , 60 * (j - 1));
						// The second corner that finds a landing makes cnt%10 equal 2. This yields
						// ret 1 with lev as the landing distance in tiles.
						if (cnt % 10 == 2) {
							//上記判定を行なったことを示す判定
							lev = j;
							ret = 1;
						}
					}
					else {
						//そうでなければNG
						ret = -1;
						break;
					}
				} else {
					// The drop case reaches ret 2 only when the first corner already added 10.
					if (cnt / 10 == 1) {
						ret = 2;
					}
					cnt +=10;
				}
			}

			//移動可能チェック
			for (j=0 ; j < 60/(60/cel_move_cnt) ; j++) {
				x_mem = muki_pos_get(app, 0, (short)map_x_mem, vec, 60/cel_move_cnt * j );
				y_mem = muki_pos_get(app, 1, (short)map_y_mem, vec, 60/cel_move_cnt * j);
				if ( chr_hit_chk(app, app.plyIdx, (short)x_mem, (short)y_mem, 0) >= 0) {
					ret = -3;
					break;
				}
			}

			if (ret == -3) {
				break;	
			}
		}
		//２点横並びで地面属性が異なる場合は失敗　２点縦並びは成功
		if ( ret == 2 && height_mem[0] != height_mem[1] ){
			ret = -1;
		}

		//ＯＫならプレイヤーの座標セット
		if (ret > 0 && mode == 0) {
			// Slot (plyIdx+1)*2 receives the object position moved 60*lev along vec; for example,
			// plyIdx 0 with lev 2 gives indices 2 and 3, 120 units ahead.
			app.ply_act_mov_pos[(app.plyIdx + 1) * 2 + 0] = muki_pos_get(app, 0, (short)app.gchr_object_x[app.plyIdx], vec , 60 * lev);
			app.ply_act_mov_pos[(app.plyIdx + 1) * 2 + 1] = muki_pos_get(app, 1, (short)app.gchr_object_y[app.plyIdx], vec , 60 * lev);
		}
		return ret;
	}

	private int chr_throw_chk(gameSystem.GameLib app,int num ,int masu ,int ofsy) {
		int ret;
		// On success, the target goes to slot (num+1)*2 for num 0 or 1, for example indices 4 and
		// 5 for num 1. It goes to slot 0 for any other num.
		if ( (ret=chr_throw_chk_sub(app,num,masu ,ofsy ,app.plyIdx)) == 1) {
			if ( num < 2 ){
				app.ply_act_mov_pos[(num + 1) * 2 + 0] = app.throw_chk_pos[0];
				app.ply_act_mov_pos[(num + 1) * 2 + 1] = app.throw_chk_pos[1];
			}
			else {
				app.ply_act_mov_pos[0] = app.throw_chk_pos[0];
				app.ply_act_mov_pos[1] = app.throw_chk_pos[1];
			}
		}

		return ret;
	}
	//マップ地形で投擲物が届くかどうか 1で届く ０以下で届かない
	private int chr_throw_chk_sub(gameSystem.GameLib app ,int num ,int masu ,int ofsy ,int oya) {
		int i, j, k, l, kbemx, kbemy, cnt, step, dist, atr_top, same_cnt;
		int mx, my, mapx, mapy, mapx_mem, mapy_mem, muki;
		int mx_bk, my_bk, mapx_bk, mapy_bk, kabe, kabe_ret, kaidan;
		int x_mem, y_mem, x_mem_map, y_mem_map;
		int[] cell = new int[2];
		int[] height = new int[2];
		int[] oldMapX_mem = new int[2];
		int[] ret = new int[2];

		mx = my = kabe_ret = 0;
		atr_top = same_cnt = kabe = kaidan = 0;

		// The scan runs along the facing of oya, the holder, while num is the object being
		// checked.
		muki = app.gchr_muki[oya];

		k = app.gchr_atr_size_x[num] - 1;
		l = app.gchr_atr_size_y[num] - 1;

		mx = app.gchr_object_x[oya];
		my = app.gchr_object_y[oya];
		j = KEY_DIR_16;

		if ( num == app.ply_sub_num ){
			j = KEY_DIR_16;
		}

		// Snaps the holder's x to the nearest multiple of j. For example, with j at 20, 47 has
		// distances 7 down and 13 up, so it becomes 40. y is snapped the same way after adding
		// ofsy.
		kbemx = mx - (mx/j*j); 	if ( kbemx <0 ){		kbemx *= -1;		}
		mapx_mem = (mx/j + 1)*j - mx;		if ( mapx_mem <0 ){		mapx_mem *= -1;	}
		if ( kbemx < mapx_mem ) {
			if ( kbemx < j ){
				mx = mx /j*j;
			}
		}
		else if ( mapx_mem < j ){
			mx = (mx+j-1)/j*j;
		}
		mx_bk = mapx_bk = mx;
		my += ofsy;
		kbemy = my - (my/j*j); 	if ( kbemy <0 ){		kbemy *= -1;		}
		mapy_mem = (my/j + 1)*j - my;		if ( mapy_mem <0 ){		mapy_mem *= -1;	}
		if ( kbemy < mapy_mem ) {
			if ( kbemy < j ){
				my = my /j*j;
			}
		}
		else if ( mapy_mem < j ){
			my = (my+j-1)/j*j;
		}
		my_bk = mapy_bk = my;


		// Zero distance for num 0 or 1, or for the bomb carrier, skips the scan and uses the
		// holder's own position.
		if ( masu == 0 && (num < 2 || (app.bomb_chr_idx != -1 && num == app.bomb_chr_idx))){
			//第3引数が０ならば空中高度チェックはしないで必ず 届く場所にセットする
			//ドロップ　ゲスト釣り　テイチャージ
			//ボムは取得中はグリップ有効なので特殊処理
			app.throw_chk_pos[0] = app.gchr_x[oya];
			app.throw_chk_pos[1] = app.gchr_y[oya];
			return 1;
		}

		//マス数
		int sukima = 0;
		// The step budget is six steps per tile plus two.
		cnt = masu * 6 + 2;

		for ( step = 0 ; step < cnt ; step++) {
			// sukima adds extra steps after a gap, and the distance is capped at masu tiles.
			dist = 60 / cel_move_cnt * (step+sukima);
			if ( dist >= masu * 60 ) {
				dist = masu * 60;
			}
			mx = muki_pos_get(app , 0 ,(short)mx_bk , (sbyte)muki , dist);
			my = muki_pos_get(app , 1 ,(short)my_bk , (sbyte)muki , dist);

			ret[0] = ret[1] = i = 0;
			kabe = 0;
			for ( ; i<2 ; i++){
				x_mem = mx;			y_mem = my;
				x_mem_map = mapx_bk;		y_mem_map = mapy_bk;

				int tt = move_point_tbl[muki][i];
				switch (tt){
				case 1:
					x_mem +=k;			x_mem_map +=k;
					break;
				case 2:
					y_mem += l;			y_mem_map += l;
					break;
				case 3:
					x_mem +=k;		y_mem += l;
					x_mem_map +=k;	y_mem_map += l;
					break;
				}

				mapx = x_mem / 60;
				mapy = y_mem / 60;

				//マップ外からのチェック
				if (x_mem < 0 || y_mem < 0 || map_over_chk(app,num ,mapx ,mapy) ){
	 				// Leaving the map with no gap taken ends the call with -1 through the check
	 				// after the corner loop. After a gap, it ends the scan at this step instead.
	 				if ( sukima == 0 ){
						ret[i] = kabe_ret = -1;
						break;
					}
					else {
						cnt = step;
						kabe = -1;
					}
				}
				else {
					//マップ情報を取得
					cell[i] = app.map_data[mapx][mapy] & 0xfff;

					//障害物情報なら判定回避してループ抜ける
					//判定はCHR_HIT_ATRに必要
					if ( cell[i] > app.atrWlk[20]){
						ret[i] = -2;

						if ( cell[i] > app.atrWlk[22]){
							if ( cell[i] <= app.atrWlk[11] ){
								//左右上下の斜め一致判定
								if (hedge_hit_chk(app, cell[i], move_point_tbl[(muki)][i],
									x_mem_map,y_mem_map,x_mem ,y_mem ,mapx ,mapy ) < 0 ) {
									ret[i] = 0;
								}
							}
							else if ( cell[i] <= app.atrWlk[15] ){
								////L字の判定回避
								if (L_hit_chk(app, cell[i], move_point_tbl[(muki)][i],
									x_mem_map ,y_mem_map ,x_mem ,y_mem ,mapx ,mapy ) < 0 ) {
									ret[i] = 0;
								}
							}
							else if ( cell[i] <= app.atrWlk[19]){
								//ブロック該当チェック//部分隠し機能
								//AABB での判定
								if ( blk_hit_chk(app, cell[i], move_point_tbl[(muki)][i],
								    mx ,my ,k ,l ,mapx ,mapy ) < 0 ) {
									ret[i] = 0;
								}
							}
						}
						if ( ret[i] < 0 ){
							// Setting cnt to step makes this step the last one, because the loop
							// then exits.
							cnt = step;
							kabe = -1;
						}
					}

					//プレイヤー・テイチャージ敵用　障害物は判定回避してそのまま行く
					if ( num >= 2 ){
						if (step > 0) {
							int hit = chr_hit_chk_throw(app, num, (short)x_mem, (short)y_mem,1);
							if ( hit >= 0 && hit != oya && hit != app.ply_sub_num && app.gchr_char_type[hit] != 1) {
								cnt = step;
								kabe = -2;
							}
						}
					}
					else if (step > 0 && chr_hit_chk_throw(app, num , (short)x_mem ,(short)y_mem ,1) >= 0 ){
						cnt = step;
						kabe = -2;
					}

					//地面情報取得
					height[i] = app.map_dat_height[mapx][mapy] & 0xf;

					//地面情報チェック
					if (height[i] != app.gchr_height[oya][move_point_tbl[muki][i]] && kaidan != 888 && ret[i] >= 0 && kabe >= 0) {
						kaidan = height[i] - app.gchr_height[oya][move_point_tbl[muki][i]];
						if (kaidan > 0) {
							if (cell[i] >= app.atrWlk[01] && cell[i] <= app.atrWlk[20]) {
								if (cnt - step >= 6 && (muki & 1) == 1) {
									ret[i] = 99;
								} else {
									cnt = step;
									kabe = -3;
								}
							}
							else	if ( step > 1 || kaidan !=1 ){
								cnt = step;
								kabe = -4;
							}
							// A rise of one level marks 888, and that value disables further
							// height checks.
							if ( kaidan == 1 ){
								//カウンタが７になってしまうので判定消し
								ret[i] = 888;
							}
						}
						else {
							// oldMapX/oldMapY persist in app across calls. A new tile whose height
							// differs from this call's previous one, reached with under six steps
							// left, stops the scan.
							if ( app.oldMapX[i] != mapx || app.oldMapY[i] != mapy ) {
							 	if ( oldMapX_mem[i] != height[i] && (cnt - step) < 6 ){
									cnt = step;
									kabe = -5;
								}
								app.oldMapX[i] = mapx;
								app.oldMapY[i] = mapy;
								oldMapX_mem[i] = height[i];
								same_cnt = 0;
							}
							ret[i] =999;
						}
					}
				}
			}
			// i stays below 2 only after the out-of-map break, and ret[i] is then -1.
			if ( i < 2){
				mx = mapx_bk;
				my = mapy_bk;
				int rrr = ret[i];
				return rrr;
			}


			atr_top = app.atrWlk[23];
			if ( kabe >= 0 ){
				if ( cell[0] < app.atrWlk[23] || cell[1] < app.atrWlk[23] ) {
					atr_top = app.atrWlk[23] - 1;
				}
			}


			if ( kabe >= 0 ) {
				if ( ret[0] == 888 || ret[1] == 888 ){
					kaidan = 888;
				}
			}
			if ( ret[0] == 999 || ret[1] == 999) {
				same_cnt++;
			}

			// When the two corners' heights differ, the scan reverts to the last confirmed tile
			// and stops. This happens unless one cell is below atrWlk[23] and the other is not,
			// with no rise marked.
			if (height[0] != height[1] && ( cnt - step < 6 || (cell[0] < app.atrWlk[23] && cell[1] < app.atrWlk[23] ) ) ) {
				if ( atr_top == app.atrWlk[23] || kaidan == 888 ) {
					mx = mapx_bk;
					my = mapy_bk;
					if ( kaidan == 888 ) {
						kabe_ret = -4;
					}
					break;
				}
			}
			else if ( kabe <0 ){
				mx = mapx_bk;
				my = mapy_bk;
				if ( kaidan == 888 ) {
					kaidan = 0;
					kabe_ret = -4;
					break;
				}
			}
			else if ( height[0] == height[1] && ret[0] != 99 && ret[1] != 99 ){
				//１段差で何もなければ１マス先を確定する
				if ( same_cnt == 0 || same_cnt >= 6) {
					mapx_bk = mx;
					mapy_bk = my;
				}
			}
			// A gap repeats the same step index with one more sukima, so the distance grows by one
			// step and the remaining budget is unchanged.
			if ( ret[0] == 99 || ret[1] == 99 ) {
				if ( muki == 1 || muki == 3) {
					sukima++;
					cnt--;
					step--;
				}
			}
			else if ( kaidan == 888 ) {
				cnt=7;
			}

		}

		//崖チェック
		if ( kabe_ret < 0 ){
			return kabe_ret;
		}
		//マス０チェック
		if ( cnt*(60/cel_move_cnt) < 60 ){
			return -5;
		}

		//戻り値が１．初期座標と投擲場所が同じなら崖とする		投げず置ける０
		if ( mx == app.gchr_object_x[oya] && my == app.gchr_object_y[oya] ){
			return -5;
		}

		app.throw_chk_pos[0] =(short)mx ;
		app.throw_chk_pos[1] = (short)my;
		return 1;
	}

/// <summary>
/// Resets the per-corner tile memory used by the throw scan and the six ply_act_mov_sub entries.
/// </summary>
private void ply_status_init( gameSystem.GameLib app ){
	int i;

	//位置リスト値クリア
	i = 0;
	for ( ; i<2 ; i++){
		app.oldMapX[i] = app.oldMapY[i] = 0;
	}

	i=0;
	for ( ; i < 6 ; i++){
		app.ply_act_mov_sub[i] = 0;
	}
}

	private bool psh_chk(gameSystem.GameLib app , int num ){

		return true;
	}

/// <summary>
/// Both wrappers call chr_hit_chk_sub with -1 as the last argument; the throw variant passes 1
/// instead of 0 before it.
/// </summary>
public int chr_hit_chk(gameSystem.GameLib app ,int num ,short x ,short y ,int mod ){
	return chr_hit_chk_sub(app ,num , x , y ,mod , 0 , -1);
}
private int chr_hit_chk_throw(gameSystem.GameLib app ,int num ,short x ,short y ,int mod ){
	return chr_hit_chk_sub(app ,num , x , y ,mod , 1 , -1);
}

}
