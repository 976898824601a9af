/* Partial class — contains chk_scr_area, bonus_status_up, char_font_set, win_col_ofs_get. */
public partial class gameSystem {
    private short[] sys00_ptn, sys01_ptn, sys03_ptn, sys04_ptn, sys05_ptn;
    private short[] sys06_ptn, sys07_ptn, sys08_ptn, sys09_ptn;
    private short[] kumo00_ptn, kumo01_ptn, kumo02_ptn;

    /// <summary>
    /// Returns true if the character's box, grown by ofs plus a 60-pixel margin, overlaps any view
    /// from 0 through scr_hensu[290] inclusive. It also returns true for the main screen area when
    /// scr_flg[13] is set.
    /// </summary>
    private bool chk_scr_area(GameLib app, int num, int x, int y, int ofs) {
        int ex = app.gchr_atr_size_x[num];
        int ey = app.gchr_atr_size_y[num];

        // A missing or zero width falls back to a single 60 by 60 cell.
        if (ex <= 0) {
            ex = ey = 60;
        }

        for (int i = 0; i <= app.scr_hensu[290]; i++) {
            int sx = app.v2_scr_x[i];
            int sy = app.v2_scr_y[i];
            int ssx = app.v2_scr_put_dot_size_x[i];
            int ssy = app.v2_scr_put_dot_size_y[i];

            // When zoomed, the view grows by screen_width across and 640 down. It is shifted half
            // a screen left and 380 up, then clamped to the scroll limits.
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

            // The comparisons are strict, so a box that exactly touches the margin edge counts as
            // outside.
            if (((x + ex) > (sx - ofs - 60))
                && (x < (sx + ofs + ssx + 60))
                && ((y + ey) > (sy - ofs - 60))
                && (y < (sy + ofs + ssy + 60))) {
                return true;
            }
        }

        if (app.scr_flg[13] != 0
            && ((x + ex) > (app.scr_x - ofs - 60))
            && (x < (app.view_x + ofs + app.scr_put_dot_size_x + 60))
            && ((y + ey) > (app.scr_y - ofs - 60))
            && (y < (app.scr_y + ofs + app.scr_put_dot_size_y + 60))) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Each up_no from 0 to 5 raises one stat slot. Cases 3 and 5 pass 2 as spd. Any other up_no
    /// changes nothing.
    /// </summary>
    private void bonus_status_up(GameLib app, int up_no, int idx) {
        int spd, acc;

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
    /// flg is a bit mask. The groups load in the order 0x1, 0x80, 0x10, 0x2, 0x20, 0x40, whichever
    /// bits are set.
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
            // Rounds up to whole 60-pixel cells, so a width of 1080 gives 18 and 1081 gives 19.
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
            // This flag stays true only while the load call below runs.
            app.cut_cen_data_flg = true;

            // Load mode 2 is used when the stored value is not -1 and is at least sys_save[43];
            // otherwise mode 1 is used.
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
            // Entry 0 is left unchanged. Entry 1 is overwritten with 46 after the loop, so that
            // assignment must stay after it.
            for (i = 1; i < n; i++) {
                app.image_ptn[i] = chr_ptn_idx_tbl[i][0];
            }
            app.image_ptn[1] = 46;
        }

        if ((flg & 0x20) != 0) {
            image_ptn_set_name_png(app, "set1", 11, null, -1, 21, 120);
            image_ptn_set_name_png(app, "set1", 49, kumo01_ptn, 1316, 24, 120);
            if (app.map_op_del_flg) {
                image_ptn_set_name_png(app, "set1", 39, null, -1, 25, 120);
                image_ptn_set_name_png(app, "set", 44, sys01_ptn, 403, 5, 120);
                menu_bup_img_reset(app);
                app_image_load();
            }
        }

        if ((flg & 0x40) != 0) {
            image_ptn_set_name_png(app, "set1", 11, null, -1, 19, 120);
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

    /// <summary>
    /// Steps through 0,0,1,1,2,2,1,1, advancing once every wait ticks. For example, wait 4 and time
    /// 20 give step 5, which is 2. A wait of 0 throws DivideByZeroException.
    /// </summary>
    private int win_col_ofs_get(int wait, int time) {
        int ret = 0;
        int[] t_tbl = new int[9]{0,0,1,1,2,2,1,1,(-1)};

        // Counts the entries before the -1 terminator (8) and uses that count as the cycle length.
        for (ret=0; t_tbl[ret] != -1; ret++) {
        }

        return t_tbl[((time / wait) % ret)];
    }
}
