/*
 * Counts treasure chests per map, changes party values (percentage damage, skill gauge), and draws
 * the party status panels, bars and equipment lists. get_map_item_init builds the chest tables
 * from tbox_data once, and each get_* helper calls it before reading them. Character values live
 * in app.scr_hensu, indexed by an offset plus the character id, and the shown party slots hold ids
 * at 269 onwards. The draw code reads the same HP entries that party_dmg lowers. party_stat_draw
 * and ply_stat_one_draw_sub lay out the slots and hand each one to ply_stat_one_draw, which picks
 * field, battle or save data and draws its gauges through stat_gage_draw3.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem{
  /// <summary>
  /// Status icon patterns; entry j is drawn when the bit stat_darw_list[j] is set in the state, so
  /// the two tables go in step.
  /// </summary>
  short[] stat_darw_icon_tbl2 = new short[]{ 168, 169, 170, 171, 172, 173, 174, 175, 176, 177, 178, 179 };    //表示リスト



  /// <summary>
  /// Pairs of (scr_hensu index, count). While that variable is 0, the count is taken off the total
  /// in get_box_data_cnt. The table is empty here, so nothing is taken off.
  /// </summary>
  short[] takara_sousuu_minus_chk = new short[]{};		//宝箱個数テーブルチェック
  // rows of 15 ending at -1: no map has a chest
  // rows of 15: map, x, y, param, item, count, attribute, 0...; one chest on field 8 with item 73
  // (an item no chest picture names, so the chest is the plain image 51)
  short[] tbox_data = new short[]{ 8, 7, 8, 0, 73, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, -1 };			//宝箱テーブル
  /// <summary>
  /// Start offset of each map 0..99 in a numbering where each map's block begins at a multiple of
  /// 8, or -1 for a map with no record.
  /// </summary>
  int[] map_item_max_sum = new int[100];		//マップアイテム数累積
  /// <summary>
  /// Number of chest records per map.
  /// </summary>
  int[] map_item_max_tbl = new int[100];		//マップアイテムテーブル
  /// <summary>
  /// 0 means not built yet; after the build it holds the record count, or -1 when there were none,
  /// so the build runs only once.
  /// </summary>
  int map_item_max_tbl_cnt;
  /// <summary>
  /// Chests on a map other than -1 whose flag or item is nonzero.
  /// </summary>
  int tbox_all_box_cnt;
  /// <summary>
  /// Nonzero makes both party draw functions return at once.
  /// </summary>
  int party_stat_draw_disable;

  private void get_map_item_init(gameSystem.GameLib app) {
    int cnt = 0;
    int sum = 0;

    //空でなければなにもしない
    if (map_item_max_tbl_cnt == 0) {
      tbox_all_box_cnt = 0;		//マップ宝箱全数カウンタリセット

      //宝箱をカウントして累積数を記録
      for(int i=0; i<100; i++) {
        // -1 marks a map whose start offset is still unset, as tested below.
        map_item_max_sum[i] = -1;
        map_item_max_tbl[i] = 0;
      }
      // The loop stops at a -1 only when it is the last element; a -1 elsewhere in the first
      // column is read as a record on no map.
      for(int i=0; i<tbox_data.Length && (tbox_data[i] != -1 || i+1 < tbox_data.Length);) {
        //配置マップ,コード,出現条件1,出現条件2,出現条件3
        int mapno = tbox_data[i  ];					//配置マップ
        int f_get = tbox_data[i+1];					//アイテム取得フラグ
        int item   = tbox_data[i+2];					//アイテムＩＤ
        // Only records with a nonzero flag or item, placed on a real map (not -1), count toward
        // the overall total. Every record still gets a slot; records on a real map get a per-map count.
        if(f_get != 0 || item != 0) {
          if(mapno != -1)
            tbox_all_box_cnt++;		//マップ宝箱全数カウンタ
        }

        // Map numbers from 100 up share the slot of their value mod 100, so 108 is counted as map
        // 8.
        if(mapno >= 100) 
          mapno %= 100;
        if(mapno >= 0 && map_item_max_sum[mapno] == -1) {
          // A map's first record rounds the running record count up to a multiple of 8 and stores
          // it as the map's start: counts 0, 3 and 8 give 0, 8 and 8.
          cnt = (cnt+7)/8*8;
          map_item_max_sum[mapno] = cnt;
        }
        if(mapno >= 0 && mapno < map_item_max_tbl.Length)
          map_item_max_tbl[mapno] = map_item_max_tbl[mapno]+1;
        // KEY_DIR_1 is the step between records. With the shown data, the first record makes the
        // total 1, map 8's start 0 and map 8's count 1.
        i += KEY_DIR_1;
        sum++;
        cnt++;
      }
      // sum counts every record, including those on map -1. A count of 0 is stored as -1 so that
      // the guard does not rebuild on every call.
      map_item_max_tbl_cnt = sum;
      if(sum == 0)
        map_item_max_tbl_cnt = -1;
    }
  }

  // マップアイテム取得
  private int get_box_data_cnt(GameLib app) {
    int i;
    int cnt = 0;

    get_map_item_init(app);

    // Each pair subtracts its count while its variable is 0.
    for(i=0; i<takara_sousuu_minus_chk.Length/2; i++) {
      if(app.scr_hensu[takara_sousuu_minus_chk[i*2]] == 0)
        cnt += takara_sousuu_minus_chk[i*2+1];
    }
    // Total chests minus those taken off by the table.
    return tbox_all_box_cnt - cnt;
  }
  /// <summary>
  /// Returns the record count of one map. map must lie in 0..99; numbers from 100 up are folded
  /// only during the build, not here.
  /// </summary>
  private int get_map_item_num(GameLib app, int map, int pla) {
    int mapnum = 0;

    get_map_item_init(app);
    mapnum = map_item_max_tbl[map];
    return mapnum;
  }
  /// <summary>
  /// Returns the same per-map count as get_map_item_num.
  /// </summary>
  private int get_map_item_cnt(GameLib app, int map, int pla) {
    get_map_item_init(app);
    int mapsum = map_item_max_tbl[map];
    return mapsum;
  }

  private int party_dmg(GameLib app, int idx, int dmg) {
    int i, a, b;
    int cnt = 0;
    for(i=0; i<6; i++) {
      a = app.scr_hensu[269+i];	// 仲間ＩＤ
      if(a >= 0) {
        // A negative idx hits every member; otherwise only the member whose id equals idx is hit.
        if(idx == a || 0 > idx) {
          // Members with bit 16384 set in their entry at 1040 are skipped and not counted.
          if((app.scr_hensu[1040 + a] & 16384) == 0) {
            // Damage is dmg percent of parameter 8, the value drawn as the HP maximum, and at
            // least 1. Parameter 250 with dmg 10 gives 25; parameter 5 gives 0, which is raised to
            // 1. HP never drops below 1.
            b  = chr_para_get(app, a, 8);
            b *= dmg;
            b /= 100;
            if(b == 0)
              b = 1;
            // 減算
            sint_add2(app, app.scr_hensu, 394 + a, 1115 + a, b * -1);
            // 0なら１だけ戻す
            if(0 >= sint_get2(app,app.scr_hensu, 394 + a, 1115 + a))
              sint_set2(app,app.scr_hensu, 394 + a, 1115 + a, 1);
            cnt++;
          }
        }
      }
    }
    // Number of members hit.
    return cnt;
  }

  private void chr_bskill_gauge_add(GameLib app, int chr, int num) {
    // Only gains are boosted: k from equipment effect 58 adds k percent, so num 10 with k 50
    // becomes 15. Losses pass unchanged.
    if(0 < num) {
      int k;
      int tmp = btl_narabi_idx_get2(app, chr);
      // A character with no battle slot (-1) gets no boost.
      if(tmp != -1) {
        k = soubi_kouka_chk(app, tmp, 58);	/* スキル増強 */
        if(k != 0)
          num = num + num * k / 100;
      }
    }
    // The gauge is clamped to 0..100 after the add.
    app.scr_hensu[800 + chr] += (short)(num);
    //上限と下限
    if(app.scr_hensu[800 + chr] > 100)
      app.scr_hensu[800 + chr] = 100;
    else if(app.scr_hensu[800 + chr] < 0)
      app.scr_hensu[800 + chr] = 0;
  }

  /// <summary>
  /// An action charges the skill gauge of the party member in battle slot idx by num (attack and
  /// item 2, defence 10). Enemies have no gauge.
  /// </summary>
  private void ply_charge(GameLib app, int idx, int num) {
    // idx is a battle slot; the member id is read from the party table at 269.
    if(idx < app.btl_ply_max)
      chr_bskill_gauge_add(app, app.scr_hensu[269 + idx], num);
  }

  /// <summary>
  /// Same as stat_gage_draw_sub, with frame and bar both at 100 percent.
  /// </summary>
  private void stat_gage_draw(gameSystem.GameLib app, long num, long num_max, int x, int y, int col) {
    stat_gage_draw_sub(app, num, num_max, x, y, col, 100, 100);
  }
  private void stat_gage_draw_sub(gameSystem.GameLib app, long num, long num_max, int x, int y, int col, int f_scale, int b_scale) {
    long wid;
    int k;
    int c = 0;
    // Each gg row, chosen by col, holds the frame pattern and the fill pattern. Row 2 holds -1,
    // and col must be 0..4.
    int[,] gg = new int[,] {{0, 0}, {0, 0}, {-1, -1}, {0, 0}, {217, 218}};

    //台
    draw_ptn_sub(app, gg[col,0], x, y, f_scale, 100, c);
    // With num_max at 0 or less, only the frame is drawn.
    if(num_max > 0) {
      if(col != 4) {
        // The bar scale is num/num_max of b_scale: 30 of 60 at b_scale 100 gives 50. A nonzero
        // value that comes to 1 or less is drawn at 2, and a full value gets exactly b_scale.
        wid = num*b_scale/num_max;
        if(num > 0 && wid <= 1) {
          wid = 2;
        } else if(num_max == num) {
          wid = b_scale;
        }
        draw_ptn_sub(app, gg[col,1], x + (3 * b_scale / 100), y, (int)wid, 100, c);
      }	else {
        // Col 4 crops the fill image instead of scaling it. k indexes the pattern's four entries
        // in all_ptn, and the third entry, the source width, is replaced by wid.
        k = gg[col,1] * 4;
        // 16.16 fixed point. Width 200, maximum 1000 and num 30 give 13107, then 5, which is
        // raised to 8.
        wid = app.all_ptn[k+2] * 65536 / num_max;
        wid = wid * num / 65536;
        if(num > 0 && wid < 8) {
          wid = 8;
        } else if(num_max == num) {
          wid = app.all_ptn[k+2];
        }
        // A value of 0 draws no fill.
        if(num != 0)
          SprReq(shared_data.all_img[app.all_idx[gg[col,1]]],x,y,app.all_ptn[k],app.all_ptn[k+1],(int)wid,app.all_ptn[k+3],0,0,100,100,0,-1,0);
      }
    }
  }
  /// <summary>
  /// Draws a three-piece frame from patterns 82, 83 and 84 across wid pixels, fills num/num_max of
  /// it, and places pattern 86 at the end of the fill.
  /// </summary>
  private void vol_gage_draw(gameSystem.GameLib app, int num, int num_max, int x, int y, int wid) {
    int x2;
    draw_ptn_sub2(app, 82, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
    draw_ptn_sub2f(app, 83, x + 8, y, (float)(wid - KEY_DIR_2) / (float)get_ptn_width(app, 83), 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
    draw_ptn_sub2(app, 84, x + wid - 8, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
    // 16.16 fixed point: wid 208 with 50 of 100 gives (200<<16)/100 = 131072, then 100 pixels.
    // num_max must be above zero.
    x2 = ((wid-8)<<16) / num_max;
    x2 = (x2 * num) / 65536;
    // A nonzero value under one pixel shows 2 pixels; a full value shows wid-4.
    if(num > 0 && x2 == 0)
      x2 = 2;
    else if(num_max == num)
      x2 = wid-4;
    if(x2 > 0) {
      // Packed RGB 255, 144, 0.
      __setColor(app, 255<<16 | 144<<8 | 0);
      _fillRect(x + 2, y + 4, x2, 8);
    }
    // The marker's x follows x2, so it moves with the end of the fill.
    draw_ptn_sub(app, 86, x + 2 - KEY_DIR_SC_UP - 5 + x2, y - 4 - 5, 100, 100, 0);
  }

  /// <summary>
  /// The frame has three pieces: left cap gg[col,0], middle gg[col,0]+1 stretched to width-2k, and
  /// right cap gg[col,0]+2. The fill starts at x+3 and spans at most width-6.
  /// </summary>
  private void stat_gage_draw2(gameSystem.GameLib app, long num, long num_max, int x, int y, int col, int width) {
    float wid;
    int k;
    int[,] gg = new int[,] {{82, 82 }, {82, 82 }, {-1, -1 }, {82, 82 }, {217, 218  },
			  {82, 82 }};
    k = get_ptn_width(app, gg[col,0]);

    draw_ptn_sub2f(app, gg[col,0], x, y, 1f, 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
    draw_ptn_sub2f(app, gg[col,0]+1, x+k, y, (float)(width-k*2)/(float)get_ptn_width(app, gg[col,0]+1), 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
    draw_ptn_sub2f(app, gg[col,0]+2, x+width-k, y, 1f, 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
    if(num_max > 0 && num > 0) {
      // The fill length is num/num_max of width-6; width 100 with 25 of 100 gives 23.5 pixels.
      wid = (float)num / (float)num_max;
      wid *= width - 6;
      // At one pixel or less, only the fill's end piece is drawn, unscaled.
      if(num > 0 && wid <= 1f) {
        draw_ptn_sub2f(app, gg[col,1], x+3, y, 1f, 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
      } else	{
        if(num_max == num)
          wid = width-6;
        // The stretched body is drawn first, then the end piece at x+3 over its start.
        draw_ptn_sub2f(app, gg[col,1]+1, x+3, y, wid/get_ptn_width(app, gg[col,1]+1), 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        draw_ptn_sub2f(app, gg[col,1] , x+3, y, 1f, 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
      }
    }
  }
  // Progress bar of the start and download screens: len is the progress in percent, drawn 600
  // wide across the lower middle of the screen.
  private void draw_gage(gameSystem.GameLib app, int len) {
    // Col 0 with maximum 100 takes len as a percent; len 50 fills 297 of the 600 pixels.
    stat_gage_draw2(app, len, 100, 180, 560, 0, 600);
  }
  /// <summary>
  /// Draws a frame from patterns gg[col,0]-1, gg[col,0] and gg[col,0]+1, then a fill from
  /// gg[col,1]-1, gg[col,1] and gg[col,1]+1 up to num/num_max of width. k, the width of the left
  /// frame cap, is also used as the cap width of the fill.
  /// </summary>
  private void stat_gage_draw3(gameSystem.GameLib app, long num, long num_max, int x, int y, int col, int width, int height) {
    float x2;
    int k;
    int[,] gg = new int[,] {{257, 260}, {257, 263}, {257, 619 }};
    k = get_ptn_width(app, gg[col,0]-1);
    //台
    draw_ptn_sub2(app, gg[col,0]-1, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
    draw_ptn_sub2f(app, gg[col,0], x+k, y, (float)(width-k*2)/(float)get_ptn_width(app, gg[col,0]), 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
    draw_ptn_sub2(app, gg[col,0]+1, x+width-k, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
    //ゲージ
    if(num_max > 0 && num > 0) {
      // x2 is the fill in pixels: width 82 with 41 of 82 gives 41.
      x2 = width*(float)num/num_max;
      // Below 4 pixels, only the left fill cap is drawn, with 4-k in its adjustment argument.
      if(num > 0 && x2 < 4f) {
        draw_ptn_sub2(app, gg[col,1]-1, x, y, 100, 100, 0, 100, 100, 0, 0, 4-k, 0, 0, 0);
      } else	{
        if(num_max == num)
          x2 = width;
        // Narrower than k, only the left cap is drawn, with x2-k in that argument.
        if(x2 < k)
          draw_ptn_sub2(app, gg[col,1]-1, x, y, 100, 100, 0, 100, 100, 0, 0, (int)x2-k, 0, 0, 0);
        else {
          draw_ptn_sub2(app, gg[col,1]-1, x, y, 100, 100, 0, 100, 100, 0, 0,    0, 0, 0, 0);
          // Past width-k, the right cap gets x2-width (0 when full) and the middle spans the whole
          // inner width. Otherwise the middle is stretched to x2-k pixels after the cap.
          if(x2 > width-k) {
            draw_ptn_sub2(app, gg[col,1]+1, x+width-k, y, 100, 100, 0, 100, 100, 0, 0, (int)x2-(width-k)-k, 0, 0, 0);
            draw_ptn_sub2f(app, gg[col,1]  , x+k,      y, (float)(width-k*2)/(float)get_ptn_width(app, gg[col,1]), 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
          } else {
            draw_ptn_sub2f(app, gg[col,1]  , x+k,      y, (float)((int)x2-k)/(float)get_ptn_width(app, gg[col,1]), 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
          }
        }
      }
    }
  }

  //************************************************************
  //■パーティードロー
  //************************************************************
  private void party_stat_draw(gameSystem.GameLib app, int cur, int _lock, int mode, int key_req, int ofs_y, int ofs_mode) {
    // Draws up to four party panels in a row, 180 pixels apart.
    int i, chr, dx, dy, act, max;
    int btl_ofy = 0;
    int base_x;
    int ofx = 0;
    int ofy = 0;
    // Start x for a party of 1 to 5, so player_num_get must return a value in that range. With 2
    // members the start is 302, so the panels sit at 302 and 482.
    int[] base_x_tbl = new int[] {382, 302, 212, 122, 14};

    if(party_stat_draw_disable != 0)
      return;
    // ofs_mode 0 draws against the screen offset by subtracting it.
    if(ofs_mode == 0) {
      ofx -= screen_ofx;
      ofy -= screen_ofy;
    }
    // In battle outside a menu, the panels move down by screen_ofy.
    if(app.battle_flg && app.mnuFlg == 0)
      btl_ofy = screen_ofy;
    base_x = base_x_tbl[player_num_get(app) - 1];
    for(max=4, i=0; i<max; i++) {
      chr = app.scr_hensu[269+i];	// 仲間ＩＤ
      dx = base_x + i*180 + ofx;
      dy = 534 + btl_ofy + ofs_y + ofy;
      if(mode == 0) {
        if(chr >= 0) {
          act = 0;
          // A locked slot lights only when the cursor is on it. Other slots light when the cursor
          // is on them or when cur is 99, which lights all of them; a negative cur lights none.
          if(i == _lock) {
            if(cur >= 0 && i == cur)
              act = 1;
          } else if(cur >= 0) {
            if(i == cur || cur == 99)
              act = 1;
          }
          // Mode 0 draws the window first and the stats over it. Mode 1 reverses that order and
          // adds a second frame for the locked slot.
          window_draw(app, dx, dy, 174, 106, USER_KEY_BUTTON_MAX, 0, 100);
          ply_stat_one_draw(app, dx, dy, i, 5, act);
          if(key_req == 1) {
            // The touch area adds the screen offsets back, removing the shift applied to dx and
            // dy.
            if(ofs_mode == 0)
              sys_key_req(KEY_DIR_13 + i, dx + screen_ofx, dy + screen_ofy, 174, 106, 1, 2);
            else
              sys_key_req(KEY_DIR_13 + i, dx, dy, 174, 106, 1, 2);
          } else if(key_req == 2) {
            if(ofs_mode == 0)
              sys_key_req(KEY_DIR_14 + i, dx + screen_ofx, dy + screen_ofy, 174, 106, 1, 2);
            else
              sys_key_req(KEY_DIR_14 + i, dx, dy, 174, 106, 1, 2);
          }
        }
      } else if(mode == 1) {
        if(chr >= 0) {
          act = 0;
          if(i == _lock) {
            if(cur >= 0 && i == cur)
              act = 1;
          } else if(cur >= 0) {
            if(i == cur || cur == 99)
              act = 1;
          }
          ply_stat_one_draw(app, dx, dy, i, 5, act);
          window_draw(app, dx, dy, 158, 92, KEY_DIR_2, 11, 100);
          if(i == _lock)
            window_draw(app, dx, dy, 158, 92, SYS_KEY_BUTTON_ON, 11, 100);
          if(key_req == 1) {
            if(ofs_mode == 0)
              sys_key_req(KEY_DIR_13 + i, dx + screen_ofx, dy + screen_ofy, 158, 92, 1, 2);
            else
              sys_key_req(KEY_DIR_13 + i, dx, dy, 158, 92, 1, 2);
          } else if(key_req == 2) {
            if(ofs_mode == 0)
              sys_key_req(KEY_DIR_14 + i, dx + screen_ofx, dy + screen_ofy, 158, 92, 1, 2);
            else
              sys_key_req(KEY_DIR_14 + i, dx, dy, 158, 92, 1, 2);
          }
        }
      } else {
        // Other modes draw every slot without frames or touch areas; empty slots are dropped
        // inside ply_stat_one_draw.
        act = 0;
        ply_stat_one_draw(app, dx, dy, i, 5, act);
      }
    }
  }

  //ステ単品描画
  private void ply_stat_one_draw_sub(gameSystem.GameLib app, int xx, int yy, int mode) {
    if(party_stat_draw_disable != 0)
      return;
    int i, dx, dy, act, cur, chr, max;
    bool hit;
    if(mode == 1) {
      // In battle, the lit slot is the head of the action queue. No slot is lit while
      // btl_scr_ofs_x differs from btl_scr_ofs_x_sub or while the head is not a player slot.
      cur = app.btl_act_que_tbl[0];
      if(shared_data.btl_scr_ofs_x != shared_data.btl_scr_ofs_x_sub || app.btl_act_que_tbl[0] >= app.btl_ply_max)
        cur = -1;
      max = 4;
    } else {
      cur = app.selCurPos;
      max = 4;
    }
    if(mode != 1) {
      for(i=0; i<max; i++) {
        act = 0;
        chr = app.scr_hensu[269+i];
        // Mode 7 lays the slots in a row 180 apart with windows, mode 2 puts all of them at 0,0,
        // and other modes stack them 144 apart and light the cursor slot.
        if(mode == 7) {
          dx = xx + i*180;
          dy = yy;
          if(chr >= 0)
            window_draw(app, dx, dy, 174, 106, USER_KEY_BUTTON_MAX, 0, 100);
        } else if(mode == 2) {
          dx = dy = 0;
        } else {
          dx = xx;
          dy = yy + i*144;
          if(chr >= 0) {
            if(i == cur && mode != 7 && mode != 8)
              act = 1;
          }
        }
        if(chr >= 0)
          ply_stat_one_draw(app, dx, dy, i, mode, act);
      }
    } else {
      for(i=0; i<max; i++) {
        act = 0;
        dx = xx;
        dy = yy + i*KEY_DIR_17;
        hit = false;
        // In phase 6, the slots that target_set_chk marks are lit. Otherwise, while a player acts,
        // the acting slot is lit, and with brave_arts_use so is the slot holding member id 0.
        if(app.btl_pha == 6) {
          if(target_set_chk(app, i) != 0)
            hit = true;
        } else if(i < app.btl_ply_max && app.act_chr_flg && cur != -1) {
          if(i == cur || (app.brave_arts_use && app.scr_hensu[269+i] == 0))
            hit = true;
        }
        if(hit)
          act = 1;
        if(app.scr_hensu[269+i] >= 0)
          ply_stat_one_draw(app, dx, dy, i, 1, act);
      }
      // The second pass draws in mode KEY_DIR_SC_UP after all the mode 1 drawings, so its output
      // lies above every slot's mode 1 output.
      for(i=0; i<max; i++) {
        act = 0;
        dx = xx;
        dy = yy + i*KEY_DIR_17;
        if(app.scr_hensu[269+i] >= 0) {
          hit = false;
          if(app.btl_pha == 6) {
            if(target_set_chk(app, i) != 0)
              hit = true;
          } else if(i < app.btl_ply_max && app.act_chr_flg && cur != -1) {
            if(i == cur || (app.brave_arts_use && app.scr_hensu[269+i] == 0))
              hit = true;
          }
          if(hit)
            act = 1;
          ply_stat_one_draw(app, dx, dy, i, KEY_DIR_SC_UP, act);
        }
      }
    }
    // ply_stat_draw_flg counts down once per call while not_flip_cnt is 0.
    if(app.ply_stat_draw_flg > 0 && app.not_flip_cnt == 0)
      app.ply_stat_draw_flg--;
  }

  private void ply_stat_one_draw(gameSystem.GameLib app, int x, int y, int party_idx, int mode, int act_flg) {
    int save_idx = 0;
    int icon_num, icon_cnt, hp, hp_max, mp, mp_max, col, chr, stat, ret;
    string name;

    // Mode 10 takes party_idx as the character id itself. Other modes read the id from the slot,
    // and an empty slot draws nothing.
    if(mode == 10)
      chr = party_idx;
    else
      chr = app.scr_hensu[269+party_idx];
    if(chr < 0)
      return;

    if(mode == 10) {
      save_idx = app.save_item_chr_idx;
      // Mode 10 reads from the save data under menu_csr at save_item_chr_idx. HP values are split
      // across two entries, which sint_get2 reads together.
      hp     = sint_get2(app, app.sav_tmp_dat[app.menu_csr], KEY_DIR_10 + save_idx, 89 + save_idx);
      mp     = app.sav_tmp_dat[app.menu_csr][KEY_DIR_18 + save_idx];
      hp_max = sint_get2(app, app.sav_tmp_dat[app.menu_csr], KEY_DIR_SHARP + save_idx, 97 + save_idx);
      mp_max = app.sav_tmp_dat[app.menu_csr][KEY_DIR_MAX + save_idx];
      stat   = app.sav_tmp_dat[app.menu_csr][KEY_DIR_26 + save_idx] & 65535;
    } else if(mode != 1 && mode != 12 && !app.battle_flg) {
      // Field data: HP from the entries at 394 and 1115, the HP maximum from parameter 8, the MP
      // maximum as the sum of three entries, and the state as the low 16 bits.
      hp     = sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr);
      mp     = app.scr_hensu[410+chr];
      hp_max = chr_para_get(app, chr, 8);
      mp_max = app.scr_hensu[418+chr] + app.scr_hensu[554+chr] + app.scr_hensu[730+chr];
      stat   = app.scr_hensu[1040+chr] & 65535;
    } else {
      // Battle modes, and any mode during battle, use the per-slot battle arrays.
      hp     = app.btl_chr_hp_write[party_idx];
      mp     = get_btl_chr_sp_write(app, party_idx);
      hp_max = app.btl_chr_hp_max[party_idx];
      mp_max = app.btl_chr_sp_max[party_idx];
      stat   = app.btl_chr_stat[party_idx];
    }

    if(mode == 10)
      name = app.sav_tmp_dat_name[app.menu_csr][save_idx];
    else
      name = get_chr_name(app, chr);

    // In mode 6, when the item menu is open (mnuFlg bit 128) and the used item's kind is in the
    // listed set, the four values from get_stat 2 to 5 replace the gauges.
    if(mode == 6) {
      bool para_disp = false;
      __setColor(app, 16777215);
      setShadowColor(app, 0);
      if((app.mnuFlg & 128) != 0) {
        int kind = item_dat_tbl[app.use_item_num][2];
        if(kind >= KEY_DIR_25 && kind < KEY_DIR_30 || kind == 80 || kind == KEY_DIR_29) {
          para_disp = true;
          __setColor(app, 16777215);
          setFont(0, KEY_DIR_4);
          draw_ptn(app, menu_face_tbl[1, chr], x + 8, y + 8);
          fillRectGradationRGB(x + KEY_DIR_MENU, y + 6, KEY_DIR_ANA_ALL, 94, 2103078, 2103078, 0, 100, 1);
          fillRectGradationRGB(x + KEY_DIR_MENU + KEY_DIR_ANA_ALL, y + 6, 70, 94, 2103078, 0, 100, 100, 1);
          drawString_sub(app, "STR", x + 80, y + 8, 8);
          draw_kazu_str_sub(app, get_stat(app, chr, 2, 0), 1, x + 156, y + 8, 0, 8, 9);
          drawString_sub(app, "VIT", x + 80, y + 8 + KEY_DIR_10, 8);
          draw_kazu_str_sub(app, get_stat(app, chr, 3, 0), 1, x + 156, y + 8 + KEY_DIR_10, 0, 8, 9);
          drawString_sub(app, "INT", x + 80, y + 8 + KEY_DIR_SHARP, 8);
          draw_kazu_str_sub(app, get_stat(app, chr, 4, 0), 1, x + 156, y + 8 + KEY_DIR_SHARP, 0, 8, 9);
          drawString_sub(app, "SPD", x + 80, y + 8 + 72, 8);
          draw_kazu_str_sub(app, get_stat(app, chr, 5, 0), 1, x + 156, y + 8 + 72, 0, 8, 9);
        }
      }
      if(!para_disp) {
        setFont(0, KEY_DIR_6);
        draw_ptn(app, menu_face_tbl[1, chr], x + 8, y + 8);
        fillRectGradationRGB(x + KEY_DIR_MENU, y + 6, KEY_DIR_ANA_ALL, 94, 2103078, 2103078, 0, 100, 1);
        fillRectGradationRGB(x + KEY_DIR_MENU + KEY_DIR_ANA_ALL, y + 6, 70, 94, 2103078, 0, 100, 100, 1);
        stat_gage_draw3(app, hp, hp_max, x + 84, y + KEY_DIR_8 + KEY_DIR_2, 0, 82, KEY_DIR_2);
        stat_gage_draw3(app, mp, mp_max, x + 84, y + KEY_DIR_8 + KEY_DIR_16 + KEY_DIR_2, 1, 82, KEY_DIR_2);
        drawString_sub(app, "HP", x + 94, y + 6 + KEY_DIR_2, 8);
        drawString_sub(app, "MP", x + 94, y + 6 + KEY_DIR_16 + KEY_DIR_2, 8);
        __setColor(app, 16768512);
        col = 16777215;
        // HP gets one colour at 0 or below and another below a fifth of the maximum (with maximum
        // 250, 49 qualifies and 50 does not); otherwise it keeps the default. MP keeps only the 0
        // case.
        if(hp <= 0)
          col = 9737364;
        else if(hp_max / 5 > hp)
          col = 16728878;
        __setColor(app, col);
        draw_kazu_str_sub(app, hp, 1, x + 152, y + 6 + KEY_DIR_2, 0, 8, 10);
        if(col != 9737364)
          col = 16777215;
        __setColor(app, col);
        draw_kazu_str_sub(app, mp, 1, x + 152, y + 6 + KEY_DIR_16 + KEY_DIR_2, 0, 8, 10);
      }
      icon_cnt = 0;
      // Only state bits within mask 50688 get icons. The row starts 11 pixels further left per
      // icon and steps KEY_DIR_10 to the right.
      icon_num = st_icon_draw_num_get(app, stat & 50688, 1);
      for(int j=0; j<stat_darw_list.Length; j++) {
        if((stat & 50688 & stat_darw_list[j]) != 0) {
          draw_ptn_sub(app, stat_darw_icon_tbl2[j], x + KEY_DIR_MENU - icon_num*11 + icon_cnt*KEY_DIR_10, y + 76, 100, 100, 0);
          icon_cnt++;
        }
      }
      setFont(0, KEY_DIR_10);
    } else if(mode != 2) {
      // Field menu modes draw the same panel as mode 6, without the parameter case.
      if(mode != 1 && mode != 12 && mode != 7 && mode != 8) {
        draw_ptn(app, menu_face_tbl[1, chr], x + 8, y + 8);
        setFont(0, KEY_DIR_6);
        __setColor(app, 16777215);
        setShadowColor(app, 0);
        fillRectGradationRGB(x + KEY_DIR_MENU, y + 6, KEY_DIR_ANA_ALL, 94, 2103078, 2103078, 0, 100, 1);
        fillRectGradationRGB(x + KEY_DIR_MENU + KEY_DIR_ANA_ALL, y + 6, 70, 94, 2103078, 0, 100, 100, 1);
        stat_gage_draw3(app, hp, hp_max, x + 84, y + KEY_DIR_8 + KEY_DIR_2, 0, 82, KEY_DIR_2);
        stat_gage_draw3(app, mp, mp_max, x + 84, y + KEY_DIR_8 + KEY_DIR_16 + KEY_DIR_2, 1, 82, KEY_DIR_2);
        drawString_sub(app, "HP", x + 94, y + 6 + KEY_DIR_2, 8);
        drawString_sub(app, "MP", x + 94, y + 6 + KEY_DIR_16 + KEY_DIR_2, 8);
        __setColor(app, 16768512);
        col = 16777215;
        if(hp <= 0)
          col = 9737364;
        else if(hp_max / 5 > hp)
          col = 16728878;
        __setColor(app, col);
        draw_kazu_str_sub(app, hp, 1, x + 152, y + 6 + KEY_DIR_2, 0, 8, 10);
        if(col != 9737364)
          col = 16777215;
        __setColor(app, col);
        draw_kazu_str_sub(app, mp, 1, x + 152, y + 6 + KEY_DIR_16 + KEY_DIR_2, 0, 8, 10);
        icon_cnt = 0;
        icon_num = st_icon_draw_num_get(app, stat & 50688, 1);
        for(int j=0; j<stat_darw_list.Length; j++) {
          if((stat & 50688 & stat_darw_list[j]) != 0) {
            draw_ptn_sub(app, stat_darw_icon_tbl2[j], x + KEY_DIR_MENU - icon_num*11 + icon_cnt*KEY_DIR_10, y + 76, 100, 100, 0);
            icon_cnt++;
          }
        }
        setFont(0, KEY_DIR_10);
      } else if(mode != 7) {
        // Battle panels: nothing is drawn when bit 524288 of btl_chr_flg is set, and bit 2097152
        // of btl_chr_flg2 shows HP as 0.
        if((app.btl_chr_flg[party_idx] & 524288) == 0) {
          if((app.btl_chr_flg2[party_idx] & 2097152) != 0)
            hp = 0;
          if(mode == 1) {
            // Gauges are drawn when both no_big flags are clear, or in any phase other than
            // KEY_DIR_19, 4 and KEY_DIR_18.
            if(!app.btl_no_big_flg3 && !app.btl_no_big_flg2 || app.btl_pha != KEY_DIR_19 && app.btl_pha != 4 && app.btl_pha != KEY_DIR_18) {
              stat_gage_draw3(app, hp, hp_max, x + 590, y + KEY_DIR_4, 0, 82, KEY_DIR_2);
              stat_gage_draw3(app, mp, mp_max, x + 678, y + KEY_DIR_4, 1, 82, KEY_DIR_2);
            }
          }
          if(mode == KEY_DIR_SC_UP) {
            if(!app.btl_no_big_flg3 && !app.btl_no_big_flg2 || app.btl_pha != KEY_DIR_19 && app.btl_pha != 4 && app.btl_pha != KEY_DIR_18) {
              ret = btl_stat_ptn_draw(app, party_idx, x + 414 + 96, y + 8, stat);
              setFont(0, KEY_DIR_6);
              // The name is drawn only when btl_stat_ptn_draw returns 0. Its colour marks an
              // active slot first, then a slot whose btl_chr_hp is 0 or below.
              if(ret == 0) {
                if(act_flg != 0)
                  __setColor(app, 16776960);
                else if(app.btl_chr_hp[party_idx] <= 0)
                  __setColor(app, 9737364);
                else
                  __setColor(app, 16777215);
                drawString_sub(app, name, x + 480, y + 10, 9);
              }
              setFont(0, KEY_DIR_4);
              __setColor(app, 16768512);
              setShadowColor(app, 0);
              drawString_sub(app, "HP", x + 602, y + 6, 8);
              drawString_sub(app, "MP", x + 688, y + 6, 8);
              col = 16777215;
              if(hp <= 0)
                col = 9737364;
              else if(hp_max / 5 > hp)
                col = 16728878;
              __setColor(app, col);
              draw_kazu_str_sub(app, hp, 1, x + 654, y + 6, 0, 8, 10);
              draw_kazu_str_sub(app, mp, 1, x + 742, y + 6, 0, 8, 10);
              setFont(0, KEY_DIR_10);
            }
          }
        }
      } else {
        // Mode 7 draws only the face and the background.
        draw_ptn(app, menu_face_tbl[1, chr], x + 8, y + 8);
        fillRectGradationRGB(x + KEY_DIR_MENU, y + 6, KEY_DIR_ANA_ALL, 94, 2103078, 2103078, 0, 100, 1);
        fillRectGradationRGB(x + KEY_DIR_MENU + KEY_DIR_ANA_ALL, y + 6, 70, 94, 2103078, 0, 100, 100, 1);
      }
    }
  }

  // 武器防具アイテムリスト
  private void soubi_list_set(gameSystem.GameLib app, int soubi_chr, int mode) {
    int wi, wk, i;
    // 消去用データ
    int sakujo = 0;
    // wi is the item-type bit mask for equipment slot mode; an item qualifies when column 0 of its
    // row shares a bit with it.
    wi = item_type_tbl[soubi_type_tbl[mode]];	//アイテムタイプのテーブル参照
    app.have_item_list_max = 0;
    // Character bit checked against column 3. With soubi_chr -1 these masks are never read,
    // because each test checks for -1 first.
    int t_bit_j = 1 << soubi_chr;
    int t_bit = 1 << soubi_chr;
    // 装備欄のアイテムを一番上に持ってくる
    if (soubi_chr != -1 && app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] != -1) {
      app.have_item_list[app.have_item_list_max] = 9999;
      app.have_item_list_max++;
      sakujo = 1;
    }

    // Mode 0 lists the owned weapon slots from 1740 onwards. The low 8 bits plus 100 give the item
    // row, so 517 reads row 105. The list stores the slot index i, not the row.
    if (mode == 0) {
		    for (i=0; i<get_now_wep_have_max(app); i++)
		      if (app.scr_hensu[1740+i] != -1) {
				    wk = (short)(app.scr_hensu[1740+i] & 255) + 100;
				//アイテムタイプ比較　& 複数可能(EXコード)
				    if ((item_dat_tbl[wk][0] & wi) != 0) {
				      if (soubi_chr == -1 || (item_dat_tbl[wk][3] & (1<<soubi_chr)) != 0) {
								app.have_item_list[app.have_item_list_max] = (short)i;
								app.have_item_list_max++;
				      }
				    }
		      }
		    wep_sort_list(app, app.have_item_list,sakujo,app.have_item_list_max);
    } else {
      // Modes 1 and 2 walk soubi_item_narabi_chg_tbl entries 120 to 199 in order and store the ids
      // of items held at least once.
      if (mode == 1 || mode == 2) {
		    for (i=220; i<300; i++) {
		      //アイテムタイプ比較
		      if (item_get(app, soubi_item_narabi_chg_tbl[i-100]) > 0
			  && (item_dat_tbl[soubi_item_narabi_chg_tbl[i-100]][0] & wi) != 0) {
		      	if (soubi_chr == -1 || (item_dat_tbl[soubi_item_narabi_chg_tbl[i-100]][3] & t_bit_j) != 0) {
								app.have_item_list[app.have_item_list_max] = (short)soubi_item_narabi_chg_tbl[i-100];
								app.have_item_list_max++;
		      	}
		      }
		    }
      } else {
				// Other modes check item ids 0 to 399 in id order.
				for(i=0; i<400; i++) {
		      //アイテムタイプ比較
		      if (item_get(app, i) > 0 && (item_dat_tbl[i][0] & wi) != 0) {
						if (soubi_chr == -1 || (item_dat_tbl[i][3] & t_bit) != 0) {
						  app.have_item_list[app.have_item_list_max] = (short)i;
						  app.have_item_list_max++;
						}
		      }
				}
      }
    }
  }
}
