/* Partial class — contains chk_scr_area, bonus_status_up, char_font_set, win_col_ofs_get. */
using System.Linq;

public partial class gameSystem {
    // Cut rectangles (x, y, w, h) of the patterns each table sets from its ptnIdx on: a grid of equal
    // cells over the image that char_font_set and map_img_set load it with. Each table ends where the
    // next one starts. sys00: 0-402 of set_006, the 20 px window pieces, 32 a row (640x260)
    private short[] sys00_ptn = Enumerable.Range(0, 403 * 4).Select(i => (short)(i % 4 == 0 ? i / 4 % 32 * 20 : i % 4 == 1 ? i / 4 / 32 * 20 : 20)).ToArray(),
        // sys01: 403-412 of set_005 (sys02_ptn starts at 413), 64 px cells, 8 a row (512x128)
        sys01_ptn = new short[]{
            0, 0, 64, 64, 64, 0, 64, 64, 128, 0, 64, 64, 192, 0, 64, 64, 256, 0, 64, 64, 320, 0, 64, 64, 384, 0, 64, 64, 448, 0, 64, 64,
            0, 64, 64, 64, 64, 64, 64, 64,
        },
        // sys03: the gatya banners 432-434 of set_020, 64 px cells (192x64)
        sys03_ptn = new short[]{
            0, 0, 64, 64, 64, 0, 64, 64, 128, 0, 64, 64,
        },
        // sys04: the gatya buttons 435-441 of set_026, cells of their 292x88 touch area, one a row (292x616)
        sys04_ptn = new short[]{
            0, 0, 292, 88, 0, 88, 292, 88, 0, 176, 292, 88, 0, 264, 292, 88, 0, 352, 292, 88, 0, 440, 292, 88, 0, 528, 292, 88,
        },
        // sys05: 442 of set_019, one 64 px cell (64x64)
        sys05_ptn = new short[]{ 0, 0, 64, 64 };
    // sys06: 443-466 of set_021, 64 px cells, 8 a row (512x192); sys07: 467-622 of set_024, 64 px icons,
    // 16 a row (1024x640); sys08: 623-1295 of set_027, 64 px cells, 32 a row (2048x1408); sys09: 1296-1302
    // of set_023 (worldmap_ptn starts at 1303), cells of the 114x62 touch area of tabs 1301-1302 (114x434)
    private short[] sys06_ptn = new short[]{
            0, 0, 64, 64, 64, 0, 64, 64, 128, 0, 64, 64, 192, 0, 64, 64, 256, 0, 64, 64, 320, 0, 64, 64, 384, 0, 64, 64, 448, 0, 64, 64,
            0, 64, 64, 64, 64, 64, 64, 64, 128, 64, 64, 64, 192, 64, 64, 64, 256, 64, 64, 64, 320, 64, 64, 64, 384, 64, 64, 64, 448, 64, 64, 64,
            0, 128, 64, 64, 64, 128, 64, 64, 128, 128, 64, 64, 192, 128, 64, 64, 256, 128, 64, 64, 320, 128, 64, 64, 384, 128, 64, 64, 448, 128, 64, 64,
        },
        sys07_ptn = Enumerable.Range(0, 156 * 4).Select(i => (short)(i % 4 == 0 ? i / 4 % 16 * 64 : i % 4 == 1 ? i / 4 / 16 * 64 : 64)).ToArray(),
        sys08_ptn = Enumerable.Range(0, 673 * 4).Select(i => (short)(i % 4 == 0 ? i / 4 % 32 * 64 : i % 4 == 1 ? i / 4 / 32 * 64 : 64)).ToArray(),
        sys09_ptn = new short[]{
            0, 0, 114, 62, 0, 62, 114, 62, 0, 124, 114, 62, 0, 186, 114, 62, 0, 248, 114, 62, 0, 310, 114, 62, 0, 372, 114, 62,
        };
    // the three leaves (1316-1318) of set1_023 and set1_024 and the three clouds (1319-1321) of
    // set1_026, 64 px cells (192x64 each)
    private short[] kumo00_ptn = new short[]{ 0, 0, 64, 64, 64, 0, 64, 64, 128, 0, 64, 64 },
        kumo01_ptn = new short[]{ 0, 0, 64, 64, 64, 0, 64, 64, 128, 0, 64, 64 },
        kumo02_ptn = new short[]{ 0, 0, 64, 64, 64, 0, 64, 64, 128, 0, 64, 64 };

    /// <summary>
    /// Returns true if the character's box at x, y overlaps, with a margin of ofs + 60 px on each
    /// side, one of the views 0 to scr_hensu[290] or, while scr_flg[13] is set, the main scroll
    /// area. E.g. with a view at sx 0, ssx 960 and ofs 0, x 1000 passes (1000 &lt; 1020), but x
    /// 1020 fails.
    /// </summary>
    private bool chk_scr_area(GameLib app, int num, int x, int y, int ofs) {
        int ex = app.gchr_atr_size_x[num];
        int ey = app.gchr_atr_size_y[num];

        // A character with no width set is treated as a 60x60 box.
        if (ex <= 0) {
            ex = ey = 60;
        }

        // The bound is inclusive, so scr_hensu[290] is the last view index, not a count.
        for (int i = 0; i <= app.scr_hensu[290]; i++) {
            int sx = app.v2_scr_x[i];
            int sy = app.v2_scr_y[i];
            int ssx = app.v2_scr_put_dot_size_x[i];
            int ssy = app.v2_scr_put_dot_size_y[i];

            // While zoomed, each view is widened by half the screen width to the left and 380 px
            // up, and grows by screen_width and 640. It is then clipped to the scroll limits.
            if (layer_zoom[1] != 1f || zoom_normal_flg != 0) {
                sx = (app.v2_scr_x[i] - (screen_width / 2));
                sy = (app.v2_scr_y[i] - (380));
                ssx = (app.v2_scr_put_dot_size_x[i] + screen_width);
                ssy = (app.v2_scr_put_dot_size_y[i] + 640);

                if (sx < app.scr_min_x) {
                    sx = app.scr_min_x;
                }
                if (sy < app.scr_min_y) {
                    sy = app.scr_min_y;
                }
                if (sx + ssx > app.scr_max_x) {
                    ssx = app.scr_max_x - sx;
                }
                if (sy + ssy > app.scr_max_y) {
                    ssy = app.scr_max_y - sy;
                }
            }

            if (((x + ex) > (sx - ofs - 60))
                && (x < (sx + ofs + ssx + 60))
                && ((y + ey) > (sy - ofs - 60))
                && (y < (sy + ofs + ssy + 60))) {
                return true;
            }
        }

        // The main scroll area is tested only when scr_flg[13] is set, with the same margin as the
        // views.
        if (app.scr_flg[13] != 0
            && ((x + ex) > (app.scr_x - ofs - 60))
            && (x < (app.scr_x + ofs + app.scr_put_dot_size_x + 60))
            && ((y + ey) > (app.scr_y - ofs - 60))
            && (y < (app.scr_y + ofs + app.scr_put_dot_size_y + 60))) {
            return true;
        }

        return false;
    }

    private void bonus_status_up(GameLib app, int up_no, int idx) {
        int spd, acc;

        // Maps up_no 0-5 to stat_add_set slots 2, 3, 5, 0, 4 and 1. Cases 3 and 5 pass 2 for spd;
        // all others pass 1. Any other up_no changes nothing.
        switch (up_no) {
        case 0:
            spd = 1;
            acc = 1;
            stat_add_set(app, idx, 2, spd, acc);
            break;
        case 1:
            spd = 1;
            acc = 1;
            stat_add_set(app, idx, 3, spd, acc);
            break;
        case 2:
            spd = 1;
            acc = 1;
            stat_add_set(app, idx, 5, spd, acc);
            break;
        case 3:
            spd = 2;
            acc = 1;
            stat_add_set(app, idx, 0, spd, acc);
            break;
        case 4:
            spd = 1;
            acc = 1;
            stat_add_set(app, idx, 4, spd, acc);
            break;
        case 5:
            spd = 2;
            acc = 1;
            stat_add_set(app, idx, 1, spd, acc);
            break;
        }
    }

    /// <summary>
    /// flg is a bit set, and its blocks run in the order 0x1, 0x80, 0x10, 0x2, 0x20, 0x40, whatever
    /// the bit values. For the image loads, the fourth argument is the first pattern index and the
    /// fifth is the set file number from the table comments above. Calls with a null table pass -1
    /// as their start.
    /// </summary>
    private void char_font_set(GameLib app, int flg) {
        if ((flg & 0x1) != 0) {
            image_ptn_set_name_png(app, "set", 52, sys00_ptn, 0, 6, 120);
            image_ptn_set_name_png(app, "set", 44, sys01_ptn, 403, 5, 120);
            image_ptn_set_name_png(app, "set", 31, sys05_ptn, 442, 19, 120);
            image_ptn_set_name_png(app, "set", 59, sys06_ptn, 443, 21, 120);
            image_ptn_set_name_png(app, "set", 61, sys08_ptn, 623, 27, 120);
            image_ptn_set_name_png(app, "set", 60, sys07_ptn, 467, 24, 120);
            image_ptn_set_name_png(app, "set", 53, sys09_ptn, 1296, 23, 120);
            image_ptn_set_name_png(app, "set1", 39, null, -1, 25, 120);
        }

        if ((flg & 0x80) != 0) {
            // (screen_width + 59) / 60 rounds up to whole 60 px cells, e.g. 1280 gives 22 and 960
            // gives 16.
            app.map_put_size_x = (short)((screen_width + 59) / 60);
            app.map_put_size_y = (short)((screen_height + 59) / 60);
            app.map_cel_size = 60;
            app.map_cel_line_x = (short)((screen_width + 59) / 60);
            mov_yuka_chk_init(app);
            app_image_load();
            menu_bup_img_set(app);
        }

        if ((flg & 0x10) != 0) {
            shared_data.cut_cen_idx = 0;
            // The flag stays true only while btl_chr_fbx_road_idx runs.
            app.cut_cen_data_flg = true;

            // Mode 2 is used when this player slot's value is set (not -1) and at least
            // sys_save[43]; otherwise mode 1.
            if (app.scr_hensu[269 + app.ply_fbx_load_idx] != -1
                && app.scr_hensu[269 + app.ply_fbx_load_idx] >= app.sys_save[43]) {
                btl_chr_fbx_road_idx(app, 0, app.ply_fbx_load_idx, 2);
            } else {
                btl_chr_fbx_road_idx(app, 0, app.ply_fbx_load_idx, 1);
            }

            app.cut_cen_data_flg = false;
        }

        if ((flg & 0x2) != 0) {
            int i, n;
            n = chr_ptn_idx_tbl.Length;
            // Entry 0 is left alone and entry 1 is then forced to 46. These base values are what
            // chr_pat_get masks with 0x7fff.
            for (i = 1; i < n; i++) {
                app.image_ptn[i] = chr_ptn_idx_tbl[i][0];
            }
            app.image_ptn[1] = 46;
        }

        if ((flg & 0x20) != 0) {
            image_ptn_set_name_png(app, "set1", 11, null, -1, 21, 120);
            // kumo00_ptn and kumo01_ptn both start at 1316, so whichever block runs later owns
            // those pattern slots.
            image_ptn_set_name_png(app, "set1", 49, kumo01_ptn, 1316, 24, 120);
            // Repeats the set1 39 and sys01 loads of bit 0x1 and reloads the menu images.
            if (app.map_op_del_flg) {
                image_ptn_set_name_png(app, "set1", 39, null, -1, 25, 120);
                image_ptn_set_name_png(app, "set", 44, sys01_ptn, 403, 5, 120);
                menu_bup_img_reset(app);
                app_image_load();
            }
        }

        if ((flg & 0x40) != 0) {
            image_ptn_set_name_png(app, "set1", 11, null, -1, 19, 120);
            // Areas whose first table entry is 2 take the clouds at 1319 from set file 26; the
            // others take the leaves at 1316 from set file 23.
            if (top_obj_make_area_tbl[app.scr_hensu[299]][0] == 2) {
                image_ptn_set_name_png(app, "set1", 49, kumo02_ptn, 1319, 26, 120);
            } else {
                image_ptn_set_name_png(app, "set1", 49, kumo00_ptn, 1316, 23, 120);
            }
            if (app.map_op_del_flg) {
                image_ptn_set_name_png(app, "set1", 39, null, -1, 25, 120);
                image_ptn_set_name_png(app, "set", 44, sys01_ptn, 403, 5, 120);
                menu_bup_img_reset(app);
                app_image_load();
            }
        }
    }

    private int win_col_ofs_get(int wait, int time) {
        int ret = 0;
        int[] t_tbl = new int[9]{0,0,1,1,2,2,1,1,(-1)};

        // Counts the entries before the -1 end mark, giving 8.
        for (ret=0; t_tbl[ret] != -1; ret++) {
        }

        // Steps through 0,0,1,1,2,2,1,1, one entry per wait ticks, e.g. wait 4 and time 10 give
        // entry 2, which is 1.
        return t_tbl[((time / wait) % ret)];
    }
}
