/*
 * Draws the field mini map and the fading messages at the top of the screen, and gives the drawing
 * and menu code counts, lookups and text it needs. Party position idx is turned into a character
 * number through scr_hensu[269 + idx], and that number then indexes per-character tables kept in
 * scr_hensu, such as equipment slots, semi-auto actions and remembered skill cursors. The two mini
 * map writers clip a window of the half-resolution map image (all_img[57]) around the focused
 * character, draw it at double scale, hand the same window to mini_map_parts_set and then draw a
 * blinking marker. top_msg_draw counts each message slot down, fades it in and out, and moves it
 * into the message history when its time runs out. skl_setumei_chk and skl_setumei_chk2 expand
 * number markers in skill descriptions.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// グラフィック系ライブラリクラス
/// </summary>
public partial class gameSystem{

	// colours of the top messages by kind: white, yellow, red, green, blue, cyan, magenta, grey
	private int[] top_msg_col_tbl = new int[]{ 0xffffff, 0xffff00, 0xff0000, 0x00ff00, 0x0000ff, 0x00ffff, 0xff00ff, 0x949494 };
	//説明書きで使用するスキルデータテーブル
	//ステータス項目表示でループして表示させる用
	// status bits of the ailments 8-19 (btl_status_set sets 1 << ailment)
	private int[] stat_darw_list = new int[]{ 256, 512, 1024, 2048, 4096, 8192, 16384, 32768, 65536, 131072, 262144, 524288 };

	/// <summary>
	/// ミニマップを描画する
	/// </summary>
	/// <param name="app">mycanvas</param>
	/// <param name="mode"></param>
	/// <param name="sx_base">x開始座標</param>
	/// <param name="sy_base">y開始座標</param>
	/// <param name="sizex">x長さ</param>
	/// <param name="sizey">y長さ</param>
	/// <param name="map_px">x座標</param>
	/// <param name="map_py">y座標</param>
	/// <param name="ofx">x縁</param>
	/// <param name="ofy">y縁</param>
	private void mini_map_write(gameSystem.GameLib app,int mode,int sx_base,int sy_base,int sizex,int sizey,ref int map_px,int map_py,int ofx,int ofy,int pos = -1) {
        int ARRAY_NUM_25 = 498;
        int ARRAY_NUM_8 = 22;

		int m;
		int cx;
		int cy;
		int ay;
		int bi;
		int bj;
		int bn;
		int bo;
		int bp;
		int bq;
		int bu;
		int bv;
		int bw;
		int bx;
		int bC;
		int bD;
		int bI;
		int bJ;
		int bK;
		int bL;
        // Mini Mapがないなら帰る
        if ( app.map_size_x == 0 || shared_data.all_img[57] == -1) {
            return;
        }
		int @as2=app.scr_hensu[90];
		{
			int[] array = new int[2];
			// Splits the scroll origin into whole cells (bI, bJ) and the pixel remainder inside a
			// cell (bK, bL); with a cell of 60 and sx_base 130, bI is 2 and bK is 10.
			bI = sx_base / app.map_cel_size;
			bJ = sy_base / app.map_cel_size;
			bK = sx_base % app.map_cel_size;
			bL = sy_base % app.map_cel_size;
			bn = (short)((this.screen_width + 59) / 60) / 2 * 4;
			bo = (short)((this.screen_height + 59) / 60) / 2 * 4;
			bn = (app.scr_max_x - app.scr_min_x) / 60;
			bo = (app.scr_max_y - app.scr_min_y) / 60;
			bp = bn;
			bq = bo;
			int num = 100;
            int bR = 8;
            int bS = 8;
            // Both branches share the same steps and differ only in window size:
            // USER_KEY_BUTTON_MAX cells when sys_save[65] is 2, otherwise KEY_DIR_18 cells, with m
            // = 4 mini map pixels per cell.
            if (app.sys_save[65] == 2) {
                m = 4;
                bp = USER_KEY_BUTTON_MAX * m;
                bq = USER_KEY_BUTTON_MAX * m;
                // Character position relative to the scroll origin in mini map pixels: whole cells
                // times m plus the leftover pixels divided by 60 / m (15). With 60-pixel cells,
                // ofx 0 and an offset of 250 this gives 4 * 4 + 10 / 15 = 16.
                cx = ofx * m + (app.gchr_x[app.v2_scr_chr] - sx_base) / app.map_cel_size * m + (app.gchr_x[app.v2_scr_chr] - sx_base) % app.map_cel_size / (60 / m);
                cy = ofy * m + (app.gchr_y[app.v2_scr_chr] - sy_base) / app.map_cel_size * m + (app.gchr_y[app.v2_scr_chr] - sy_base) % app.map_cel_size / (60 / m);
                // Moves the window origin back by KEY_DIR_2 cells so the character sits inside the
                // window rather than at its left or top edge.
                cx -= KEY_DIR_2 * m;
                cy -= KEY_DIR_2 * m;
                // Keeps the window from reaching past the map's right and bottom edges; the later
                // clamps to zero run after these, so on a map smaller than the window the left and
                // top edges win.
                if (cx + USER_KEY_BUTTON_MAX * m > (app.scr_max_x - sx_base) / app.map_cel_size * m) {
                    cx = (app.scr_max_x - sx_base) / app.map_cel_size * m - USER_KEY_BUTTON_MAX * m;
                }
                if (cy + USER_KEY_BUTTON_MAX * m > (app.scr_max_y - sy_base) / app.map_cel_size * m) {
                    cy = (app.scr_max_y - sy_base) / app.map_cel_size * m - USER_KEY_BUTTON_MAX * m;
                }
                if (cx < 0) {
                    cx = 0;
                }
                if (cy < 0) {
                    cy = 0;
                }
                // The window is never wider or taller than the whole scrollable map measured in
                // mini map pixels.
                if (bp > (app.scr_max_x - app.scr_min_x) / app.map_cel_size * m) {
                    bp = (app.scr_max_x - app.scr_min_x) / app.map_cel_size * m;
                }
                if (bq > (app.scr_max_y - app.scr_min_y) / app.map_cel_size * m) {
                    bq = (app.scr_max_y - app.scr_min_y) / app.map_cel_size * m;
                }
                // If the mini map would run past the right limit (960 plus screen_ofx) it is
                // pulled left, and the horizontal margin becomes -8 instead of 8; map_px is passed
                // by ref so the caller sees the moved position.
                if (map_px + bp > 960 + screen_ofx) {
                    map_px = 960 + screen_ofx - bp;
                    bR = -8;
                }
                // When the character is within the window height of the top of the scroll area,
                // the map is drawn with alpha 65 instead of 100.
                if (app.gchr_y[app.v2_scr_chr] - sy_base < bq) {
                    num = 65;
                }

                // Source rectangle and size are halved because the mini map image stores one pixel
                // per two mini map pixels, and the 200 percent scale on both axes restores the
                // size on screen.
                SprReqSub(shared_data.all_img[57], map_px + bR, map_py + bS, (bI * m + bK / (60 / m) + cx) / 2, (bJ * m + bL / (60 / m) + cy) / 2, bp / 2, bq / 2, 0, 0, 100 * 2, 100 * 2, 0, -1, 0, num, 100);

                bC = bp;
                bD = bq;
                bu = (bI + bK / 60) / 5;
                bv = (bJ + bL / 60) / 5;
                bw = (bI + bK / 60) % 5;
                bx = (bJ + bL / 60) % 5;
                bp = bp / m + bw;
                bq = bq / m + bx;
                bi = ((app.scr_max_x - app.scr_min_x) / 60 + 4) / 5;
                bj = ((app.scr_max_y - app.scr_min_y) / 60 + 4) / 5;
                ay = bq;
                // Overlay parts receive the unhalved window origin and size (bC, bD, saved before
                // bp and bq are reused) and the same screen position as the map image.
                mini_map_parts_set(app, bI * m + bK / (60 / m) + cx, bJ * m + bL / (60 / m) + cy, bC, bD,0,0, map_px + bR, map_py + bS);
                // The marker colour toggles every 8 ticks of sysTim, so it blinks.
                if ((app.sysTim / 8 & 1) == 0) {
                    __setColor( app,1052896);
                } else {
                    __setColor( app,16777215);
                }
                // Draws an m by m square at the character's spot: its offset in half cells times m
                // / 2, minus the window origin, plus the margins.
                _fillRect( map_px - cx + (app.gchr_x[app.v2_scr_chr] - sx_base) / (app.map_cel_size / 2) * m / 2 + bR, map_py - cy + (app.gchr_y[app.v2_scr_chr] - sy_base) / (app.map_cel_size / 2) * m / 2 + bS, m, m);
            } else {
                // Same steps as the branch above with KEY_DIR_18 as the window size.
                m = 4;
                bp = KEY_DIR_18 * m;
                bq = KEY_DIR_18 * m;
                cx = ofx * m + (app.gchr_x[app.v2_scr_chr] - sx_base) / app.map_cel_size * m + (app.gchr_x[app.v2_scr_chr] - sx_base) % app.map_cel_size / (60 / m);
                cy = ofy * m + (app.gchr_y[app.v2_scr_chr] - sy_base) / app.map_cel_size * m + (app.gchr_y[app.v2_scr_chr] - sy_base) % app.map_cel_size / (60 / m);
                cx -= KEY_DIR_2 * m;
                cy -= KEY_DIR_2 * m;
                if (cx + KEY_DIR_18 * m > (app.scr_max_x - sx_base) / app.map_cel_size * m) {
                    cx = (app.scr_max_x - sx_base) / app.map_cel_size * m - KEY_DIR_18 * m;
                }
                if (cy + KEY_DIR_18 * m > (app.scr_max_y - sy_base) / app.map_cel_size * m) {
                    cy = (app.scr_max_y - sy_base) / app.map_cel_size * m - KEY_DIR_18 * m;
                }
                if (cx < 0) {
                    cx = 0;
                }
                if (cy < 0) {
                    cy = 0;
                }
                if (bp > (app.scr_max_x - app.scr_min_x) / app.map_cel_size * m) {
                    bp = (app.scr_max_x - app.scr_min_x) / app.map_cel_size * m;
                }
                if (bq > (app.scr_max_y - app.scr_min_y) / app.map_cel_size * m) {
                    bq = (app.scr_max_y - app.scr_min_y) / app.map_cel_size * m;
                }
                if (map_px + bp > 960 + screen_ofx) {
                    map_px = 960 + screen_ofx - bp;
                    bR = -8;
                }
                if (app.gchr_y[app.v2_scr_chr] - sy_base < bq) {
                    num = 65;
                }

                SprReqSub(shared_data.all_img[57], map_px + bR, map_py + bS, (bI * m + bK / (60 / m) + cx) / 2, (bJ * m + bL / (60 / m) + cy) / 2, bp / 2, bq / 2, 0, 0, 100 * 2, 100 * 2, 0, -1, 0, num, 100);
                bC = bp;
                bD = bq;
                bu = (bI + bK / 60) / 5;
                bv = (bJ + bL / 60) / 5;
                bw = (bI + bK / 60) % 5;
                bx = (bJ + bL / 60) % 5;
                bp = bp / m + bw;
                bq = bq / m + bx;
                bi = ((app.scr_max_x - app.scr_min_x) / 60 + 4) / 5;
                bj = ((app.scr_max_y - app.scr_min_y) / 60 + 4) / 5;
                ay = bq;
                mini_map_parts_set(app, bI * m + bK / (60 / m) + cx, bJ * m + bL / (60 / m) + cy, bC, bD,0,0, map_px + bR, map_py + bS);


                if ((app.sysTim / 8 & 1) == 0) {
                    __setColor( app,1052896);
                } else {
                    __setColor( app,16777215);
                }
                _fillRect( map_px - cx + (app.gchr_x[app.v2_scr_chr] - sx_base) / (app.map_cel_size / 2) * m / 2 + bR, map_py - cy + (app.gchr_y[app.v2_scr_chr] - sy_base) / (app.map_cel_size / 2) * m / 2 + bS, m, m);


            }
			
		}
	}

	/// <summary>
	/// Second mini map layout that works directly in mini map pixels: one mini map pixel stands for
	/// 15 world pixels (DISP_CEL_SIZE), and the window is built from a half size of KEY_DIR_2
	/// cells, or KEY_DIR_18 cells when sys_save[65] is 2, centred on the focused character.
	/// </summary>
	private void mini_map_write2(gameSystem.GameLib app,int mode,int sx_base,int sy_base,int sizex,int sizey,int map_px,int map_py,int ofx,int ofy) {
        int ARRAY_NUM_25 = 498;
        int ARRAY_NUM_8 = 22;


        int[] imgData = new int[2];

        int MINMAP_CEL_SIZE = 4;
        int C_NUM_2 = 2;
        int DISP_CEL_SIZE = 15;
        int alpha = 100;
        int md_x = 8;
        int md_y = 8;
        int MD_MJ_PARTS_SIZE = KEY_DIR_2;
        int MD_MN_PARTS_SIZE = KEY_DIR_2;

		int x_mod;
		int y_mod;
		int szx;
		int szy;

        if (app.map_size_x == 0 || shared_data.all_img[57] == -1) {
            return;
        }

        int zx = MD_MJ_PARTS_SIZE;
        int zy = MD_MN_PARTS_SIZE;

            // zx and zy are half sizes in cells; szx2 and szy2 are the full window size in cells.
            if(app.sys_save[65] == 2) {
                zx = KEY_DIR_18;
                zy = KEY_DIR_18;
            }
            int szx2 = zx*2;
            int szy2 = zy*2;
			// Character position in mini map pixels; j_x and j_y are the window's top-left corner,
			// half a window (zx cells of 4 pixels) before it.
			int j_s_x=app.gchr_x[app.v2_scr_chr]/DISP_CEL_SIZE;
			int j_s_y=app.gchr_y[app.v2_scr_chr]/DISP_CEL_SIZE;
                    	int j_x =j_s_x - zx*MINMAP_CEL_SIZE;
                    	int j_y =j_s_y - zy*MINMAP_CEL_SIZE;
			x_mod=0;
			y_mod=0;
            // Clamping applies only when scr_loop_flg is 0; on a looping map the window may start
            // before the map origin, and that case is handled below by masking.
            if (app.scr_loop_flg == 0) {
                if (j_x < (app.scr_min_x/DISP_CEL_SIZE)) {
                    j_x = (app.scr_min_x/DISP_CEL_SIZE);
                }
                if (j_y < (app.scr_min_y/DISP_CEL_SIZE)) {
                    j_y = (app.scr_min_y/DISP_CEL_SIZE);
                }
                if (szx2 > (app.scr_max_x - app.scr_min_x) / app.map_cel_size) {
                    szx2 = (app.scr_max_x - app.scr_min_x) / app.map_cel_size;
                }
                if (szy2 > (app.scr_max_y - app.scr_min_y) / app.map_cel_size) {
                    szy2 = (app.scr_max_y - app.scr_min_y) / app.map_cel_size;
                }
                // These right and bottom clamps run after the left and top clamps, so they take
                // precedence when the map is narrower than the window.
                if (j_x + szx2 * MINMAP_CEL_SIZE > (app.scr_max_x/DISP_CEL_SIZE)) {
                    j_x = (app.scr_max_x/DISP_CEL_SIZE) - szx2 * MINMAP_CEL_SIZE;
                }
                if (j_y +szy2 * MINMAP_CEL_SIZE > (app.scr_max_y/DISP_CEL_SIZE)) {
                    j_y = (app.scr_max_y/DISP_CEL_SIZE) - szy2 * MINMAP_CEL_SIZE;
                }
			}
            // Offset of the character inside the window, used to place the blinking marker.
            int j_xp = j_s_x - j_x;
            int j_yp = j_s_y - j_y;

            md_x = 8;
            md_y = 8;
            // szx and szy add 4 cells of margin and are used only to pull the map left when it
            // would run past the right limit (960 plus screen_ofx).
            szx = szx2+MINMAP_CEL_SIZE;
            szy = szy2+MINMAP_CEL_SIZE;
            if (map_px + szx * MINMAP_CEL_SIZE > 960 + screen_ofx) {
                map_px = 960 + screen_ofx - szx * MINMAP_CEL_SIZE;
            }
            // Unless scr_hensu[299] is 99, the source rectangle is read at half resolution and any
            // part of it that lies before the image origin is cut off and painted over.
            if (app.scr_hensu[299] != 99) {
                int map_dot_minx = j_x / C_NUM_2;
                int map_dot_miny = j_y / C_NUM_2;
                int map_width_dot = szx2 * MINMAP_CEL_SIZE / C_NUM_2;
                int map_height_dot = szy2 * MINMAP_CEL_SIZE / C_NUM_2;

                int idisp_dot_width = map_width_dot * C_NUM_2;
                int idisp_dot_height = map_height_dot * C_NUM_2;

                int map_ofx = 0;
                int map_ofy = 0;

                if(map_dot_minx < 0 )
                {
                    // A negative source start is trimmed: with j_x of -6, map_dot_minx is -3, so 6
                    // screen pixels are painted black and the source width loses 3 pixels. With
                    // alpha at 100 the fill colour has a full alpha byte and zero colour channels.
                    map_ofx = map_dot_minx * -1 * C_NUM_2;
                    map_width_dot = map_width_dot + map_dot_minx;
                    map_dot_minx = 0;
                    // Hide Left
                    fillRectRGB(map_px + md_x, map_py + md_y, map_ofx, idisp_dot_height, (0) | ((255 * alpha / 100 & 255) << (24)) | (0), 0, 1);
                }
                if (map_dot_miny < 0) {

                    map_ofy = map_dot_miny * -1 * C_NUM_2;
                    map_height_dot = map_height_dot + map_dot_miny;
                    map_dot_miny = 0;
                    // Hide Top
                    fillRectRGB(map_px + md_x, map_py + md_y, idisp_dot_width, map_ofy, (0) | ((255 * alpha / 100 & 255) << (24)) | (0), 0, 1);
                }
                // The image is drawn after the cut-off band, at double scale, so the band and the
                // image line up.
                SprReqSub(shared_data.all_img[57], map_px + md_x + map_ofx, map_py + md_y+map_ofy, map_dot_minx, map_dot_miny, map_width_dot, map_height_dot, 0, 0, 100 * C_NUM_2, 100 * C_NUM_2, 0, -1, 0, alpha, 100);
            } else

            {
                // When scr_hensu[299] is 99, the source window is offset by 80 pixels on each axis
                // and no masking is done.
                SprReqSub(shared_data.all_img[57], map_px + md_x, map_py + md_y, 80 + j_x / C_NUM_2, 80 + j_y / C_NUM_2, szx2 * MINMAP_CEL_SIZE / C_NUM_2, szy2 * MINMAP_CEL_SIZE / C_NUM_2, 0, 0, 100 * C_NUM_2, 100 * C_NUM_2, 0, -1, 0,   alpha, 100);
            }
            // Overlay parts get the window origin rounded down to an even pixel so they match the
            // half-resolution source.
            mini_map_parts_set(app, j_x / C_NUM_2 * C_NUM_2, j_y / C_NUM_2 * C_NUM_2, szx2 * MINMAP_CEL_SIZE, szy2 * MINMAP_CEL_SIZE,0,0, map_px + md_x, map_py + md_y);
            if ((app.sysTim / 8 & 1) == 0) {
                __setColor( app,1052896);
            } else {
                __setColor( app,16777215);
            }
            // Blinking 4 by 4 marker at the character's offset inside the window.
            _fillRect( map_px + md_x + j_xp, map_py + md_y + j_yp ,MINMAP_CEL_SIZE,MINMAP_CEL_SIZE);

                int bH = 123;
                if (app.sys_save[65] == 1) {
                    bH = 124;
                }
        }

    private void mini_map_point_set(gameSystem.GameLib app,int x,int y,int size_x,int size_y,int mode) {
    }

	/// <summary>
	/// Draws num minus signs leftward from x, each ofs pixels further left; mode picks the
	/// half-width (0) or full-width (1) sign, and any other mode is out of range for strs.
	/// </summary>
	private void minus_draw_str(gameSystem.GameLib app,int x,int y,int num,int mode,int type,int ofs) {
		int i;
		string[] strs = new string[]{"-","－"};

		for(i=0;i<num;i++) {
			drawString_sub(app, strs[mode], x-i*ofs, y,type);
		}
	}
	/// <summary>
	/// Same right-to-left repeat as minus_draw_str, drawing pattern KEY_DIR_9 instead of text.
	/// </summary>
	private void minus_draw_ptn(gameSystem.GameLib app,int x,int y,int num,int ofs) {
		int i;
		for(i=0;i<num;i++) {
			draw_ptn(app,KEY_DIR_9,x-i*ofs,y);
		}
	}
	/// <summary>
	/// ステータス内の表示アイコン数をカウントする
	/// </summary>
	/// <param name="app"></param>
	/// <param name="stat"></param>
	/// <param name="mode"></param>
	/// <returns></returns>
	private int st_icon_draw_num_get(gameSystem.GameLib app,int stat,int mode) {
		int num = 0;
		// For enemies each test is one icon, so a mask with two bits such as 0x44 adds one even
		// when both bits are set.
		if (mode == 0) {	//Enemys
			if ((stat & KEY_DIR_3) != 0) {
				num++;
			}
			if ((stat & KEY_DIR_20) != 0) {
				num++;
			}
			if ((stat & 0x44) != 0) {
				num++;
			}
			if ((stat & 0x88) != 0) {
				num++;
			}
        }
        else{
            //Characters
            int length = stat_darw_list.Length;
            // For party members each entry of stat_darw_list adds one icon when its bit is set;
            // stat 0x300 gives 2.
            for (int i = 0; i < length; i++) {
                if ((stat & stat_darw_list[i]) != 0) {
                    num++;
                }
            }
        }

        return num;
	}
	/// <summary>
	/// ステータス内の表示アイコン数をカウントする
	/// </summary>
	/// <param name="app"></param>
	/// <param name="idx"></param>
	/// <returns></returns>
	private int st_icon_draw_num_get_ex(gameSystem.GameLib app,int idx) {
		// Counts icon slots from the three battle flag words of combatant idx; a slot that tests
		// several bits or words still adds at most one, so the result runs from 0 to 12.
		int num = 0;
		if ((app.btl_chr_flg[idx] & 0x40400000L) != 0) {
			num++;
		}
		// The two tests share one icon slot: the else-if is checked only when the first set of
		// bits is clear.
		if ((app.btl_chr_flg[idx] & 0x4000L) != 0 || (app.btl_chr_flg2[idx] & 0x4100008) != 0) {
			num++;
		} else if ((app.btl_chr_flg[idx] & 0x2000L) != 0 || (app.btl_chr_flg2[idx] & 0x14010) != 0) {
			num++;
		}
		if ((app.btl_chr_flg3[idx] & 0x4000000) != 0) {
			num++;
		}
		if ((app.btl_chr_flg3[idx] & 0x8000000) != 0) {
			num++;
		}
		if ((app.btl_chr_flg[idx] & 0x2000000) != 0 || (app.btl_chr_flg3[idx] & KEY_DIR_6) != 0) {
			num++;
		}
		if ((app.btl_chr_flg3[idx] & 0x0c00) != 0) {
			num++;
		}
		if ((app.btl_chr_flg[idx] & 0x800000) != 0 || (app.btl_chr_flg3[idx] & 0x3800000) != 0) {
			num++;
		}
		if ((app.btl_chr_flg2[idx] & 0x2000) != 0) {
			num++;
		}
		if ((app.btl_chr_flg2[idx] & 0x20000000) != 0) {
			num++;
		}
		if ((app.btl_chr_flg3[idx] & 0x00020000) != 0) {
			num++;
		}
		if ((app.btl_chr_flg3[idx] & 0x1) != 0) {
			num++;
		}
		if ((app.btl_chr_flg[idx] & 0x4000000) != 0) {
			num++;
		}
		return num;
	}
	//アイテムのある配列の番号を引き渡す
	private int have_item_list_idx_get(gameSystem.GameLib app,int item_idx) {
		int i;
		// Returns the first position within the first have_item_list_max entries that holds
		// item_idx, or -1 when it is absent or the list is empty.
		int ret=-1;
		for(i=0;i<app.have_item_list_max;i++) {
			if(app.have_item_list[i] == item_idx) {
				ret = i;
				break;
			}
		}
		return ret;
	}
	//選んだアイテムを装備済みかどうか
	private int all_chr_soubi_chk(gameSystem.GameLib app,int item_no,int mode) {
		int max;
		int i;
		int ret=0;

		// Mode 0 checks the field party (player_num_get); any other mode checks the first
		// btl_ply_max battle members. The result is the sum of chr_soubi_chk over them.
		if(mode == 0) {
			max = player_num_get(app);
		}else {
			max = app.btl_ply_max;
		}

		for(i=0;i<max;i++) {
			ret += chr_soubi_chk(app,i,item_no );
		}

		return ret;
	}
	/// <summary>
	/// Counts how many of the six equipment slots of the character at party position idx hold
	/// item_no, so an item in two slots counts 2. Each slot is a scr_hensu table indexed by the
	/// character number from scr_hensu[269 + idx]. Returns 0 in battle for positions at or beyond
	/// btl_ply_max.
	/// </summary>
	private int ace_soubi_chk(gameSystem.GameLib app,int idx,int item_no) {
		int ret = 0;
		if (!app.battle_flg || idx < app.btl_ply_max) {
            //右手
            if (app.scr_hensu[530 + app.scr_hensu[269 + idx]] == item_no) {
                ret++;
            }
            //左手
            if (app.scr_hensu[466 + app.scr_hensu[269 + idx]] == item_no) {
                ret++;
            }
            //頭
            if (app.scr_hensu[594 + app.scr_hensu[269 + idx]] == item_no) {
                ret++;
            }
            //扉
            if (app.scr_hensu[1219 + app.scr_hensu[269 + idx]] == item_no) {
                ret++;
            }
            //胴
            if (app.scr_hensu[1227 + app.scr_hensu[269 + idx]] == item_no) {
                ret++;
            }
            //ハート
            if (app.scr_hensu[1235 + app.scr_hensu[269 + idx]] == item_no) {
                ret++;
            }
		}
		return ret;
	}

	/// <summary>
	/// Same slot tests as ace_soubi_chk, but returns a bit mask of the matching slots; an item in
	/// the right hand and on the head gives 0x05.
	/// </summary>
	private int ace_soubi_pos_chk(gameSystem.GameLib app,int idx,int item_no) {
		int ret = 0;
		//戦闘外or味方
		if (!app.battle_flg || idx < app.btl_ply_max) {
			//右手
			if (app.scr_hensu[530 + app.scr_hensu[269 + idx]] == item_no) {
				// 右手
				ret = ret | 0x01;
			}
			//左手
			if (app.scr_hensu[466 + app.scr_hensu[269 + idx]] == item_no) {
				// 左手
				ret = ret | 0x02;
			}
			//頭
			if (app.scr_hensu[594 + app.scr_hensu[269 + idx]] == item_no) {
				// 頭
				ret = ret | 0x04;
			}
			//扉
			if (app.scr_hensu[1219 + app.scr_hensu[269 + idx]] == item_no) {
				// 扉
				ret = ret | 0x08;
			}
			//胴
			if (app.scr_hensu[1227 + app.scr_hensu[269 + idx]] == item_no) {
				// 胴
				ret = ret | 0x10;
			}
			//ハート
			if (app.scr_hensu[1235 + app.scr_hensu[269 + idx]] == item_no) {
				// ハート
				ret = ret | 0x20;
			}
		}
		return ret;
	}
	/// <summary>
	/// top　メッセージを表示
	/// </summary>
	/// <param name="app"></param>
	private void top_msg_draw(gameSystem.GameLib app) {
        // Each call resets the idle-key counters and the script message draw counters before the
        // message slots are processed.
        app.not_key_zero_cnt_time = 3;
		app.key_zero_cnt_time =0;
		app.scr_msg_draw_cnt_old = app.scr_msg_draw_cnt = 0;

		int i;
		int mode;
		int r;
		int g;
		int b;
		int bg;
		int myfont_size;
		int chr_num;
		int top_msg_h;
		for(i=0;i<KEY_DIR_16;i++) {

			// Column 0 holds x, and 9999 marks a free slot. Column 5 is a delay before showing,
			// column 6 the frames left, column 7 the total frames, column 3 the colour kind and
			// column 8 the font size.
			if(app.top_msg_tbl[i][0] != 9999) {
				// The delay and display counters stop while the message history is on screen, so
				// messages neither advance nor expire then.
				if(app.top_msg_tbl[i][5]>0) {
					if(app.rireki_disp_flg == 0)
						app.top_msg_tbl[i][5]--;
				} else {
					if(app.top_msg_tbl[i][6]>0) {
						// Flag bit 2 selects draw mode 0 instead of 4, and flag bit 1 adds 1 to
						// the mode.
						mode = 4;
						setHutiColor(app, 0);
						if((app.top_msg_tbl[i][4]&2)!=0) {
							mode = 0;
						}
						if((app.top_msg_tbl[i][4]&1)==1) {
							mode |= 1;
							setHutiColor(app, 0);
						}
						bg = 96;
						// Fades the text and its band in and out. During the first three frames
						// shown, or with three or fewer left, the colour is 33 percent and the
						// band alpha KEY_DIR_17; in the next three, or with six or fewer left, 66
						// percent and alpha 63. Otherwise the full colour is used with band alpha
						// 96. With 60 total frames, frames left 60 to 58 are dim, 57 to 55 half,
						// 54 to 7 full.
						if((app.top_msg_tbl[i][7] - app.top_msg_tbl[i][6])/3 ==0 || app.top_msg_tbl[i][6] <= 3  ) {
							r = (top_msg_col_tbl[(int)app.top_msg_tbl[i][3]]>>KEY_DIR_2 &0xff)*33/100;
							g = (top_msg_col_tbl[(int)app.top_msg_tbl[i][3]]>> 8 & 0xff)*33/100;
							b = (top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] &0xff)*33/100;
							__setColor( app,(r << 16)|(g << 8)|(b));
							bg = KEY_DIR_17;
						} else if((app.top_msg_tbl[i][7] - app.top_msg_tbl[i][6])/3 ==1 || app.top_msg_tbl[i][6] <= 6  ) {
							r = (top_msg_col_tbl[(int)app.top_msg_tbl[i][3]]>>KEY_DIR_2 &0xff)*66/100;
							g = (top_msg_col_tbl[(int)app.top_msg_tbl[i][3]]>> 8 & 0xff)*66/100;
							b = (top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] &0xff)*66/100;
							__setColor( app,(r << 16)|(g<<   8)|(b));
							bg = 63;
						} else {
							__setColor( app, top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] ); 
						}
						// The dark band spans the screen: 960 wide from x 0, or screen_width wide
						// from -screen_ofx when the screen is offset. Its height of 44 grows or
						// shrinks with a custom font size measured from 32.
						if(app.scr_flg[179] == 1) {
							myfont_size=0;
							chr_num=960;
							top_msg_h = 44;
							if(screen_ofx != 0) {
								myfont_size = -screen_ofx;
								chr_num = screen_width;
							}
							if(app.top_msg_tbl[i][8] !=0) {
                                top_msg_h += app.top_msg_tbl[i][8] -32 ;
                            }

                            fillRectRGB(myfont_size, (int)app.top_msg_tbl[i][1]-4,chr_num,top_msg_h , (0) | ((bg & 255) << (24)) |(0)  ,0,1);

						}
						// A font size of 0 means the default KEY_DIR_18; the font is set back to
						// KEY_DIR_10 after drawing so later text is unaffected.
						if(app.top_msg_tbl[i][8] ==0) {
							setFont(0, KEY_DIR_18);
                        }else {
							setFont(0, app.top_msg_tbl[i][8]);
                        }

                        // Column 2 selects the text from top_msg, and get_pname_chg is applied to
                        // it before drawing.
                        drawString_sub(app, get_pname_chg(app, app.top_msg[(int)app.top_msg_tbl[i][2]] ), (int)app.top_msg_tbl[i][0], (int)app.top_msg_tbl[i][1], mode);
                            setFont(0, KEY_DIR_10);
                        if (app.rireki_disp_flg == 0) {
                            app.top_msg_tbl[i][6]--;
                        }
                    }

                    //メッセージ履歴
                    if (app.top_msg_tbl[i][6] == 0) {
                        app.keep_scr_name = string.Empty;
                        app.keep_scr_name_idx = -1;
                        app.save_now_scr_msg[0] = string.Empty;
                        // Builds a history entry with only its second line filled, then
                        // msg_rireki_set records it.
                        app.save_now_scr_msg[1] = get_pname_chg(app, app.top_msg[i]);
                        for (int j = 2; j < 11; j++)
                        {
                            app.save_now_scr_msg[j] = string.Empty;
                        }
                        msg_rireki_set(app);

                        // Sets the idle-key counter to 300 once a message has been archived,
                        // instead of the 3 set at the start of each call.
                        app.not_key_zero_cnt_time = 300;

                        app.key_zero_cnt_time = 0;
						// Frees the slot and lowers the count of active top messages.
						app.top_msg_tbl[i][0] = 9999;
						app.top_msg[i]=string.Empty;
						app.top_msg_tbl_cnt--;
					}
				}
			}
		}
	}
	/// <summary>
	/// キャラクターのパーティ内配置インデックス入手
	/// </summary>
	/// <param name="app">mycanvas</param>
	/// <param name="chr"></param>
	/// <returns></returns>
	private int btl_narabi_idx_get(gameSystem.GameLib app,int chr) {
		int i;
		// Searches the four party positions for character chr; a character not found returns 0,
		// the same as position 0, so use btl_narabi_idx_get2 when absence matters.
		int ret=0;
		for(i=0;i<4;i++) {
			if(app.scr_hensu[269+i] == chr) {
				ret = i;
				break;
			}
		}
		return ret;
	}
	/// <summary>
	/// キャラクターのパーティ内配置インデックス入手
	/// </summary>
	/// <param name="app">mycanvas</param>
	/// <param name="chr"></param>
	/// <returns>エラー時は-1</returns>
	private int btl_narabi_idx_get2(gameSystem.GameLib app,int chr) {
		int i;
		// Same search, but returns -1 when chr is not in the first four party positions.
		int ret=-1;
		for(i=0;i<4;i++) {
			if(app.scr_hensu[269+i] == chr) {
				ret = i;
				break;
			}
		}
		return ret;
	}

    /// <summary>
    /// semi_auto行動データを設定する
    /// </summary>
    /// <param name="idx">パーティ内配置インデックス</param>
    /// <param name="koudou">自動戦闘行動種類</param>
    /// <param name="dat">代入データ</param>
	private void semi_auto_dat_set(gameSystem.GameLib app,int idx,int koudou,int dat) {
		// Stores the automatic battle action kind and its data in per-character tables, unless a
		// fusion action is in progress (btl_fusion_act_flg not 0). The values pass through a short
		// cast, so values outside its range wrap.
		if (app.btl_fusion_act_flg == 0) {
			app.scr_hensu[984 + app.scr_hensu[269 + idx]] = (short) koudou;
			app.scr_hensu[992 + app.scr_hensu[269 + idx]] = (short) dat;
		}
	}

	/// <summary>
	/// 「おぼえる」でセットしたスキルかどうかチェック
	/// </summary>
	/// <param name="idx"></param>
	/// <param name="itemidx"></param>
	/// <param name="mode"></param>
	private void skl_pos_dat_set(gameSystem.GameLib app,int idx,int itemidx,int mode) {
        //おぼえるで覚えたスキルにチェックが入るように制御
		if(mode == 0) {
			// Mode 0 remembers the skill chosen with the learning command; any other mode writes
			// the table at SYS_KEY_BUTTON_MOVE.
			app.scr_hensu[784 + app.scr_hensu[269 + idx]] = (short)itemidx;
		} else {
			app.scr_hensu[SYS_KEY_BUTTON_MOVE + app.scr_hensu[269 + idx]] = (short)itemidx;
		}

	}

	/// <summary>
	/// Restores the skill cursor of the character at party position idx: it reads the remembered
	/// skill, rebuilds the selectable list and points itemIdx at that skill. With a mode other than
	/// 0 or 1, no list is rebuilt and skill 0 is searched for.
	/// </summary>
	private void skl_pos_dat_get(gameSystem.GameLib app,int idx,int mode) {
		int i;
		int itemidx=0;
		int use_chr = app.scr_hensu[269 + idx];
		
		app.selGrp = 0;
        if (mode == 0) {
            //おぼえるで覚えたの　反映
            itemidx = app.scr_hensu[784 + use_chr];
            use_skill_list_set(app, 1<<app.use_zoku_tbl[0], use_chr, 1);
            app.item_show_mode = 2;
        } else if (mode == 1) {
            //たたかう時の初期値を打ち分け 
            itemidx = app.scr_hensu[768 + use_chr];
            use_skill_list_set(app, 0, use_chr, KEY_DIR_3);
            app.item_show_mode = 3;
        }
		// The selection is reset before the remembered skill is searched for; when
		// have_item_list_idx_get returns -1, the cursor stays where sel_ctrl_init left it.
		sel_ctrl_init(app,1, app.selGrp, app.use_zoku_max);
		i = have_item_list_idx_get(app, itemidx);
		if(i!=-1) {
			app.itemIdx = i;
			// Moves the list's first shown row to the page that contains the restored cursor.
			app.itemIdxSta = bitem_idx_start_get(app,app.selBtl);
		}
	}

     private void ace_skill_reset(gameSystem.GameLib app, int chr)
    {
    }

    private void ace_soubi_hensu_chk(gameSystem.GameLib app) {
	}

	/// <summary>
	/// 選択インデックスの最初の項目を返す
	/// </summary>
	/// <param name="mode"></param>
	/// <returns></returns>
	private int bitem_idx_start_get(gameSystem.GameLib app,int mode) {
		// Returns the first index of the six-row page holding itemIdx, by rounding down to a
		// multiple of 6: itemIdx 13 gives 12, and 0 to 5 give 0.
		int at=0;
		int max = 6;
		if(app.itemIdx >= max) {
			at = app.itemIdx/max * max;
		}
		return at;
	}

	/// <summary>
	/// かいふくにて回復する量を算出する
	/// </summary>
	/// <param name="use_chr_mnd"></param>
	/// <returns></returns>
	private int heel_hp_damage_get(gameSystem.GameLib app,int use_chr_mnd,int skl_no,int idx) {
		int ret;
		int min_lmt;
		int max_lmt;
		int base_pw;
		int use_chr;
		// Column 7 of the skill row is the base power and column 11 the upper limit, where -1
		// means no limit.
		base_pw = skill_data_tbl[skl_no][7];
		max_lmt = skill_data_tbl[skl_no][11];
		min_lmt = 0;
		// Party members (all characters outside battle, the first btl_ply_max in battle) get their
		// base power and limit adjusted by bskill_pw_get for that character.
		if (!app.battle_flg || idx < app.btl_ply_max) {
			use_chr = app.scr_hensu[269 + idx];
			base_pw = bskill_pw_get(app, use_chr, skl_no, base_pw, 0, 0);
			if (skill_data_tbl[skl_no][11] != -1) {
				max_lmt = bskill_pw_get(app, use_chr, skl_no, max_lmt, 0, 0);
			}
		}
		// Power scales with use_chr_mnd as a percentage: base 50 and 120 give 60, which a limit of
		// 40 cuts to 40. Results below 0 are raised to 0 only when a limit exists.
		ret = base_pw * use_chr_mnd / 100;
		if (skill_data_tbl[skl_no][11] != -1) {
			if (ret < min_lmt) {
				ret = min_lmt;
			}
			if (ret > max_lmt) {
				ret = max_lmt;
			}
		}
		return ret;
	}

	/// <summary>
	/// Returns str with every "&amp;n&amp;" replaced by the number n, adjusted by bskill_pw_get for
	/// chr unless chr is -1, and every "$n$" replaced by column n of the skill's row. Text between
	/// markers is copied as it is; a string without markers comes back whole, and an empty string
	/// gives an empty result.
	/// </summary>
	private string skl_setumei_chk(gameSystem.GameLib app,int chr,string str,int skl_no) {
		int i;
		int bpos;
		int slen;
		int dat;
		string s = string.Empty;
		bpos=0;
		// bpos is the index where the next plain text copy starts; 0 means no marker seen yet.
		// Inside a marker it is reused as the distance to the closing sign.
		slen = str.Length;
		for(i=0;i<slen;i++) {
			// Copies the plain text before this marker: from the end of the previous marker, or
			// from the start of the string for the first marker.
			if(str[i] == '&') {
				if (bpos != 0) {
					s += str.Substring(bpos, i - bpos);
				} else if (i != 0) {
					s = str.Substring(0, i);
				}
				bpos = 1;
				// Scans for the closing sign. If none is found, bpos runs to the end of the
				// string, the marker takes the rest of the text, and no tail is copied afterwards.
				for (; i + bpos < slen; bpos++) {
					if (str[i + bpos] == '&') {
						break;
					}
				}
				if (chr == -1) {
					// The marker text must parse as an integer; an empty or non-numeric "&...&"
					// throws a FormatException from Int32.Parse, as nothing here catches it.
					dat = Int32.Parse(str.Substring(i + 1, bpos - 1));
				} else {
					dat = bskill_pw_get(app, chr, skl_no, Int32.Parse(str.Substring(i + 1, bpos - 1)), 0, 0);
				}
				s += get_str_large_num(app, dat, 1);
				// Moves to the closing marker and makes the character after it the new copy start. Example: "Heals
				// &30& HP" gives "Heals " + the text for 30 + " HP", and i moves from 6 to 9.
				i = i + bpos;
				bpos = i + 1;
			} else if(str[i] == '$') {
					if (bpos != 0) {
						s += str.Substring(bpos, i - bpos);
					} else if (i != 0) {
						s = str.Substring(0, i);
					}
					bpos = 1;
					for (; i + bpos < slen; bpos++) {
						if (str[i + bpos] == '$') {
							break;
						}
				}
				// Unlike the "&" marker, a "$" marker that fails to parse is treated as column 0.
				try {
					dat = Int32.Parse(str.Substring(i + 1, bpos - 1));
				} catch (System.Exception) {
					dat = 0;
				}
				s += spe_skill_setumei_add(app,skl_no,dat);
				i = i + bpos;
				bpos = i + 1;
			}
		}
		// Copies any text after the last marker; after the loop i equals the string length.
		if (bpos < slen) {
			s += str.Substring(bpos, i - bpos);
		}
		return s;
	}

	/// <summary>
	/// The text of a "$n$" marker: column n of the skill's row of skill_data_tbl as a number, or
	/// nothing when the row has no such column.
	/// </summary>
	private string spe_skill_setumei_add(gameSystem.GameLib app,int skl_no,int dat) {
		// Out-of-range columns, including negative ones, give empty text instead of an index
		// error.
		if (dat < 0 || dat >= skill_data_tbl[skl_no].Length) {
			return string.Empty;
		}
		return get_str_large_num(app, skill_data_tbl[skl_no][dat], 1);
	}

	/// <summary>
	/// Replaces every "#" in str with the skill's base power (column 7), adjusted for chr unless
	/// chr is -1, right-aligned to 4 characters: 35 becomes "  35". Longer numbers are written in
	/// full, not cut.
	/// </summary>
	private string skl_setumei_chk2(gameSystem.GameLib app,int chr,string str,int skl_no) {
		StringBuilder strbld = new StringBuilder(str);
		int dat;
		if (chr == -1) {
			dat = skill_data_tbl[skl_no][7];
		} else {
			dat = bskill_pw_get(app, chr, skl_no, skill_data_tbl[skl_no][7], 0, 0);
		}
		strbld.Replace("#", String.Format("{0,4}", dat));
		return strbld.ToString();
	}

}
