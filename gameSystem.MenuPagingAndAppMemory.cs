/*
 * Handles paged list menus, cursor menu input, allocation of the nested arrays held on a GameLib
 * instance, sound volume from saved settings, and drawing of patterns and framed windows.
 * menu_page_up and menu_page_down move a page start and a cursor together through ref parameters,
 * wrapping at either end. menu_proc reads trigger and held input from app, plays sounds, and
 * either returns the confirmed cursor or starts a scroll or flick through app fields. app_mem_init
 * only fills inner arrays, so the outer arrays on app must already exist. window_draw3 builds a
 * frame from stretched patterns.
 */
using System;

public partial class gameSystem
{

    /// <summary>
    /// Moves back one page, or wraps from the first page to the last; menu_show_max must be
    /// nonzero. Example: max 10, show 4, start 0, cursor 1 gives start 8 and cursor 9.
    /// </summary>
    void menu_page_up(ref Int32 menu_start, ref Int32 menu_csr, Int32 menu_max, Int32 menu_show_max)
    {
        if (menu_start - menu_show_max < 0) {
            menu_start = (menu_max / menu_show_max) * menu_show_max;
            // When menu_max is an exact multiple of the page size, start would land on an empty
            // page, so it steps back one page. Example: max 8, show 4 gives start 4 and cursor
            // plus 4.
            if (menu_start == menu_max) {
                menu_start = menu_max - menu_show_max;
                menu_csr = menu_csr + (((menu_max - menu_show_max) / menu_show_max) * menu_show_max);
            } else {
                menu_csr = menu_csr + ((menu_max / menu_show_max) * menu_show_max);
            }
            // A short last page can leave the cursor past the end, so it is clamped to the last
            // item.
            if (menu_csr >= menu_max) {
                menu_csr = menu_max - 1;
            }
        } else {
            menu_start = menu_start - menu_show_max;
            menu_csr = menu_csr - menu_show_max;
        }
    }

    /// <summary>
    /// Moves forward one page, or wraps to the first page while keeping the cursor's offset within
    /// its page through the modulo.
    /// </summary>
    void menu_page_down(ref Int32 menu_start, ref Int32 menu_csr, Int32 menu_max, Int32 menu_show_max, Int32 menu_xlen)
    {
        Int32 line;

        if (menu_start + menu_show_max >= menu_max) {
            menu_start = 0;
            menu_csr = menu_csr % menu_show_max;
        } else {
            menu_start = menu_start + menu_show_max;
            menu_csr = menu_csr + menu_show_max;
            if (menu_csr >= menu_max) {
                line = (menu_max - 1) / menu_xlen;
                menu_csr = line * menu_xlen;
            }
        }
    }

    /// <summary>
    /// Returns app.menu_csr when an item is confirmed this frame, otherwise -1; up and down only
    /// start motion and return -1.
    /// </summary>
    int menu_proc(gameSystem.GameLib app, string[] tbl, int dsp_max, int max, int x, int y, int sizex, int sizey, int bcol, int scol, int ncol, int height, int flg)
    {
        int h1 = 0;
        int ret = -1;

        // A bcol of -1 skips the background fill.
        if (bcol != -1)
        {
            __setColor(app, bcol);
            _fillRect(x, y, sizex, sizey);
        }

        // Input is read only with no dialog open, a nonzero item count, and no horizontal scroll
        // still running.
        if (app.dialogFlg == 0 && max > 0 && app.menu_pos_spd_x == 0) {
            // A shortcut trigger with none of the held bits in the first mask sets the cursor from
            // get_sc_key_idx, offset by menu_idx_start minus 4. Pressing the shortcut of the item
            // already under the cursor sets h1 so it confirms below.
            if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 3932160) != 0) {
                int h = app.menu_idx_start + get_sc_key_idx(app.joyTrg & 3932160) - 4;
                if (app.menu_csr != h) {
                    app.menu_csr = h;
                    snd_req_sub(app, KEY_DIR_10, 1);
                } else {
                    h1 = 1;
                }
            }

            if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || h1 != 0)
            {
                snd_req_sub(app, KEY_DIR_11, 1);
                return app.menu_csr;
            }
            else if ((app.joyCnt & 128) != 0 || (app.joyTrg & _KEY_DIR_SC_UP) != 0)
            {
                snd_req_sub(app, KEY_DIR_10, 1);
                // At cursor 0, up hands off to menu_flick_set instead of starting a scroll;
                // otherwise a scroll starts from offset 0 with speed 1.
                if (app.menu_csr == 0) {
                    menu_flick_set(app, 4, app.menu_csr, 1, 1, 1);
                } else {
                    app.menu_pos_add_x = 0;
                    app.menu_pos_spd_x = 1;
                }
            }
            else if ((app.joyCnt & 64) != 0 || (app.joyTrg & _KEY_DIR_SC_DN) != 0)
            {
                snd_req_sub(app, KEY_DIR_10, 1);
                // At cursor 4, down hands off to menu_flick_set; otherwise the scroll speed is -1,
                // the mirror of the up case.
                if (app.menu_csr == 4) {
                    menu_flick_set(app, 0, app.menu_csr, 1, 1, 1);
                } else {
                    app.menu_pos_add_x = 0;
                    app.menu_pos_spd_x = -1;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Each outer array on app must already be at least as long as its loop count, or indexing
    /// throws. A second call replaces every inner array and drops its contents.
    /// </summary>
    void app_mem_init(gameSystem.GameLib app)
    {
        int cnt = 0;
        int cnt1;

        for (cnt = 0; cnt < SYS_KEY_BUTTON_ON; cnt++)
        {
            app.map_emy_data[cnt] = new sbyte[SYS_KEY_BUTTON_ON];
            app.map_ex_data[cnt] = new short[SYS_KEY_BUTTON_ON];
            app.map_ex2_data[cnt] = new short[SYS_KEY_BUTTON_ON];
            app.map_ex_data_hit[cnt] = new short[SYS_KEY_BUTTON_ON];
        }

        for (cnt = 0; cnt < KEY_DIR_ANA_ALL; cnt++)
        {
            app.scr_stop[cnt] = new short[4];
        }

        for (cnt = 0; cnt < 102; cnt++)
        {
            app.map_worp[cnt] = new sbyte[11];
        }

        for (cnt = 0; cnt < 5; cnt++)
        {
            app.sav_tmp_dat[cnt] = new short[145];
            app.sav_tmp_dat_name[cnt] = new string[6];
        }

        for (cnt = 0; cnt < 4; cnt++)
        {
            app.map_item_max_keep_tbl[cnt] = new sbyte[2];
            app.lvup_cnt[cnt] = new sbyte[4];
            app.lvup_ani[cnt] = new sbyte[4];
        }

        for (cnt = 0; cnt < 6; cnt++)
        {
            app.map_mon_put_dat[cnt] = new short[2];
        }

        for (cnt = 0; cnt < 3; cnt++)
        {
            app.map_mon_pat_tbl[cnt] = new short[6];
        }

        for (cnt = 0; cnt < 4; cnt++)
        {
            app.monster_dat_tbl[cnt] = new int[KEY_DIR_8];
            app.btl_mon_ev_cnt[cnt] = new sbyte[KEY_DIR_6];
            app.steal_end_chk[cnt] = new bool[4];
            app.btl_mon_ev_chk[cnt] = new bool[KEY_DIR_6];
            app.btl_emy_skill[cnt] = new short[5];
        }

        for (cnt = 0; cnt < 300; cnt++)
        {
            app._tex_size[cnt] = new short[2];
        }

        for (cnt = 0; cnt < 4; cnt++)
        {
            app.btl_get_skill[cnt] = new short[KEY_DIR_16];
        }

        for (cnt = 0; cnt < 10; cnt++)
        {
            app.draw_2d_req_efe_tbl[cnt] = new int[4];
        }

        // The largest block: 4000 damage entries, each with nine shorts and six rows of three
        // sbytes.
        for (cnt = 0; cnt < 4000; cnt++)
        {
            app.req_dam_tbl[cnt] = new short[9];
            app.btl_dam_moji[cnt] = new sbyte[6][];
            for (cnt1 = 0; cnt1 < 6; cnt1++)
                app.btl_dam_moji[cnt][cnt1] = new sbyte[3];
        }

        for (cnt = 0; cnt < KEY_DIR_SC_UP; cnt++)
        {
            app.btl_chr_stat_counter[cnt] = new sbyte[57];
            app.btl_stat_chk_start_cnt[cnt] = new sbyte[57];
            app.btl_stat_chk_max_cnt[cnt] = new sbyte[57];
        }

        // One set per move slot, each holding KEY_DIR_6 entries; the fset, hset and cmd parameters
        // are three levels deep with a single inner row of two shorts.
        for (cnt = 0; cnt < KEY_DIR_2; cnt++)
        {
            app.move_pos_h[cnt] = new short[KEY_DIR_6];
            app.move_pos_x[cnt] = new short[KEY_DIR_6];
            app.move_pos_y[cnt] = new short[KEY_DIR_6];
            app.move_spd[cnt] = new short[KEY_DIR_6];
            app.move_wait[cnt] = new short[KEY_DIR_6];
            app.move_muki[cnt] = new sbyte[KEY_DIR_6];
            app.move_muki_chr[cnt] = new sbyte[KEY_DIR_6];
            app.move_muki_dir[cnt] = new sbyte[KEY_DIR_6];
            app.move_jmp[cnt] = new sbyte[KEY_DIR_6];
            app.move_pyon_cnt[cnt] = new sbyte[KEY_DIR_6];
            app.move_flg_set[cnt] = new int[KEY_DIR_6];
            app.move_flg_clr[cnt] = new int[KEY_DIR_6];
            app.move_pyon_rot[cnt] = new sbyte[KEY_DIR_6];
            app.move_pru_cnt[cnt] = new sbyte[KEY_DIR_6];
            app.move_ptn_num[cnt] = new short[KEY_DIR_6];
            app.move_ang[cnt] = new sbyte[KEY_DIR_6];
            app.move_ang_cnt[cnt] = new sbyte[KEY_DIR_6];
            app.move_alpha[cnt] = new sbyte[KEY_DIR_6];
            app.move_alpha_time[cnt] = new sbyte[KEY_DIR_6];
            app.move_efe_para[cnt] = new sbyte[KEY_DIR_6][];
            app.move_snd_para[cnt] = new sbyte[KEY_DIR_6][];
            for (cnt1 = 0; cnt1 < KEY_DIR_6; cnt1++) {
                app.move_efe_para[cnt][cnt1] = new sbyte[7];
                app.move_snd_para[cnt][cnt1] = new sbyte[2];
            }
            app.move_fset_para[cnt] = new short[KEY_DIR_6][][];
            app.move_hset_para[cnt] = new short[KEY_DIR_6][][];
            app.move_cmd_para[cnt] = new short[KEY_DIR_6][][];
            for (cnt1 = 0; cnt1 < KEY_DIR_6; cnt1++) {
                app.move_fset_para[cnt][cnt1] = new short[1][];
                app.move_hset_para[cnt][cnt1] = new short[1][];
                app.move_cmd_para[cnt][cnt1] = new short[1][];
                for (int cnt2 = 0; cnt2 < 1; cnt2++) {
                    app.move_fset_para[cnt][cnt1][cnt2] = new short[2];
                    app.move_hset_para[cnt][cnt1][cnt2] = new short[2];
                    app.move_cmd_para[cnt][cnt1][cnt2] = new short[2];
                }
            }
            app.move_pyon_rot_frame[cnt] = new sbyte[KEY_DIR_6];
            app.move_draw_ofx[cnt] = new sbyte[KEY_DIR_6];
            app.move_draw_ofy[cnt] = new sbyte[KEY_DIR_6];
            app.move_blend_add[cnt] = new sbyte[KEY_DIR_6];
            app.move_blend_add_cnt[cnt] = new sbyte[KEY_DIR_6];
            app.move_blend_add_time[cnt] = new sbyte[KEY_DIR_6];
            app.move_pos_z[cnt] = new int[KEY_DIR_6];
            app.move_zspd[cnt] = new int[KEY_DIR_6];
            app.move_anime_no[cnt] = new sbyte[KEY_DIR_6];
            app.move_time[cnt] = new float[KEY_DIR_6];
        }

        // The wk_ arrays match the per-entry shape of one move slot's parameter arrays.
        for (cnt = 0; cnt < KEY_DIR_6; cnt++)
        {
            app.wk_move_efe_para[cnt] = new sbyte[7];
            app.wk_move_snd_para[cnt] = new sbyte[2];
            app.wk_move_fset_para[cnt] = new short[1][];
            app.wk_move_hset_para[cnt] = new short[1][];
            app.wk_move_cmd_para[cnt] = new short[1][];
            for (cnt1 = 0; cnt1 < 1; cnt1++) {
                app.wk_move_fset_para[cnt][cnt1] = new short[2];
                app.wk_move_hset_para[cnt][cnt1] = new short[2];
                app.wk_move_cmd_para[cnt][cnt1] = new short[2];
            }
        }

        for (cnt = 0; cnt < KEY_ALL_WORK_IDX; cnt++)
        {
            app.worp_para[cnt] = new int[4];
        }

        for (cnt = 0; cnt < 4; cnt++)
        {
            app.uin_posi[cnt] = new short[4];
        }

        for (cnt = 0; cnt < KEY_DIR_16; cnt++)
        {
            app.top_msg_tbl[cnt] = new short[9];
        }

        // key_disp_ofs lives in shared_data rather than on app, so it is shared beyond this
        // instance.
        for (cnt = 0; cnt < 11; cnt++)
        {
            shared_data.key_disp_ofs[cnt] = new gameSystem.KeyOfs();
        }

        // Effect work is set up last, after all app arrays exist.
        effect_work_init();
    }

    void app_mem_free(gameSystem.GameLib app)
    {
    }

    /// <summary>
    /// Saved volumes are percentages scaled to 0..1, so a stored 80 becomes 0.8; the main value is
    /// also kept in shared_data.
    /// </summary>
    void snd_vol_chg(gameSystem.GameLib app)
    {
        shared_data.sound_main_vol = (float)(app.sys_save[2]) / 100;
        Slb.SndDrv.vol_set(shared_data.sound_main_vol, (float)(app.sys_save[KEY_DIR_12]) / 100, (float)(app.sys_save[KEY_DIR_13]) / 100);
    }
    /// <summary>
    /// Sets a single channel chosen by idx and passes -1 for the other two; idx outside 0..2 throws
    /// IndexOutOfRangeException.
    /// </summary>
    void snd_vol_chg_idx(Int32 idx, Single vol)
    {
        float[] vol2 = { -1, -1, -1 };

        vol2[idx] = vol / 100;
        Slb.SndDrv.vol_set(vol2[0], vol2[1], vol2[2]);
        // Muting channel 0 also calls se_stop(0).
        if (vol == 0 && idx == 0)
        {
            Slb.SndDrv.se_stop(0);
        }
    }

    /// <summary>
    /// Draws with both scaling flags cleared; the local names are crossed, yet each flag is
    /// restored to its own saved value after draw_ptn.
    /// </summary>
    void draw_ptn2(gameSystem.GameLib app, Int32 ptn, Int32 x, Int32 y)
    {
        int pos_bai_save = draw_cut_bai_flg;
        int cut_bai_save = draw_pos_bai_flg;

        draw_cut_bai_flg = 0;
        draw_pos_bai_flg = 0;

        draw_ptn(app, ptn, x, y);

        draw_cut_bai_flg = pos_bai_save;
        draw_pos_bai_flg = cut_bai_save;
    }

    void draw_ptn_center2(gameSystem.GameLib app, Int32 ptn, Int32 x, Int32 y)
    {
        // all_ptn holds four ints per pattern, and the low 16 bits of the third are used as the
        // width. With width 40, x moves left by 20 through integer division.
        Int32 pp = ptn * 4;
        x -= (app.all_ptn[pp + 2] & 0xffff) / 2;
        draw_ptn2(app, ptn, x, y);
    }

    /// <summary>
    /// COL starts at 100. Bit 0x100000 alternates between KEY_DIR_ANA_ALL and twice that every two
    /// sysTim ticks; otherwise 0x4000 takes icade_col_par_get. Bit 0x8000 overrides both.
    /// </summary>
    void window_draw3(gameSystem.GameLib app, Int32 x, Int32 y, Int32 wh, Int32 ht, Int32 mode)
    {
        Int32 COL = 100;
        Int32 type = 0;
        Int32 mofs = 0;
        Int32 p1 = 60;

        if ((mode & 0x100000) != 0)
        {
            COL = KEY_DIR_ANA_ALL + ((app.sysTim / 2) & 1) * KEY_DIR_ANA_ALL;
        }
        else if ((mode & 0x4000) != 0)
        {
            COL = icade_col_par_get();
        }

        if ((mode & 0x8000) != 0)
        {
            COL = KEY_DIR_16;
        }

        // Nothing is drawn unless one of the 0x1860 bits is set. A nonzero mofs of 8 shifts every
        // border pattern index down to a second set.
        if ((mode & 0x1860) != 0)
        {
            if ((mode & USER_KEY_BUTTON_MAX) != 0)
            {
                mofs = 8;
                p1 = 60;
            }
            else if ((mode & 0x5000) == 0x5000)
            {
                p1 = 60;
            }

            // The fill is scaled to cover the window inset by 4 on each side; bit 0x800 skips it.
            float f2 = (float)(wh - 8) / (float)(get_ptn_width(app, p1));
            float f3 = (float)(ht - 8) / (float)(get_ptn_height(app, p1));
            if ((mode & 0x800) == 0)
            {
                draw_ptn_sub2f(app, p1, x + 4, y + 4, f2, f3, 0, 100, COL, 0, 0, 0, 0, 0, 0);
            }

            // Bit 0x1000 skips the border. The edges are stretched along one axis only, and the
            // four corners are drawn at scale 100.
            if ((mode & 0x1000) == 0)
            {
                f2 = (float)(wh - KEY_DIR_18) / (float)(get_ptn_width(app, KEY_DIR_31 - mofs));
                draw_ptn_sub2f(app, KEY_DIR_31 - mofs, x + KEY_DIR_2, y, f2, 1f, 0, 100, COL, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2f(app, KEY_DIR_ANA_ALL - mofs, x + KEY_DIR_2, y + ht - KEY_DIR_2, f2, 1f, 0, 100, COL, 0, 0, 0, 0, 0, 0);

                f3 = (float)(ht - KEY_DIR_18) / (float)(get_ptn_height(app, KEY_DIR_ASTER - mofs));
                draw_ptn_sub2f(app, KEY_DIR_ASTER - mofs, x, y + KEY_DIR_2, 1f, f3, 0, 100, COL, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2f(app, KEY_DIR_SHARP - mofs, x + wh - KEY_DIR_2, y + KEY_DIR_2, 1f, f3, 0, 100, COL, 0, 0, 0, 0, 0, 0);

                draw_ptn_sub2(app, KEY_DIR_30 - mofs, x, y, 100, 100, 0, 100, COL, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, KEY_DIR_MENU - mofs, x + wh - KEY_DIR_2, y, 100, 100, 0, 100, COL, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, KEY_DIR_MOVE - mofs, x, y + ht - KEY_DIR_2, 100, 100, 0, 100, COL, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, KEY_DIR_ANA_ALL2 - mofs, x + wh - KEY_DIR_2, y + ht - KEY_DIR_2, 100, 100, 0, 100, COL, 0, 0, 0, 0, 0, 0);
            }
        }
    }
}
