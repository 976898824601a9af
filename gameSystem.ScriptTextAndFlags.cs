/*
 * Draws script dialogue each frame and applies the script's writes to its flag and variable
 * tables. scr_msg_draw places the message lines and any choice windows. It reveals the text letter
 * by letter through _code_drawString and counts scr_msg_draw_chk down. When that count reaches
 * zero, the finished message goes to msg_rireki_set. scr_flg_set and scr_hensu_set store values
 * only for allowed index ranges, unless the flag set through variable 9999 opens all of them, and
 * some indices trigger side effects. A write to variable 3998 leaves a value in
 * code_analytics_value, and the next write to 3999 sends it.
 */
using System;
using System.Text;
using UnityEngine;

public partial class gameSystem
{

    /// <summary>
    /// Indexed by name_win_idx in scr_name_draw; any index of 4 or more uses the last entry.
    /// </summary>
    int[] chr_name_col = new int[]{ 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff };         //名前ウィンドウの色情報
    // (script variable, min, max) triples: no variable is clamped
    short[] hensu_min_max_chk_tbl = new short[]{};
    /// <summary>
    /// Set by a write to script variable 3998 and used by the next write to 3999, which sends it (0
    /// is sent as 1) and then resets it to 0.
    /// </summary>
    int code_analytics_value;


    void scr_name_draw(GameLib app)
    {
        int x, y;

        int disp_x = 22;
        // 376 + screen_ofy is the top of the message area, the same base scr_msg_draw adds to its
        // line positions.
        int disp_y = 376 + screen_ofy + 8;

        // Draws only when there is a current or earlier name code, when the effect mode in the low
        // 7 bits of efe_draw_flg is not 1, 2 or 3 (unless no effect runs or mov_next_flg is set),
        // and when queued effect requests do not exceed tefe_lock_cnt (unless gamPha equals
        // KEY_DIR_MAX).
        if ((app.name_win_cod != 999 || app.name_win_cod_old != 999) && (app.efe_draw_flg == 0 || app.mov_next_flg || ((app.efe_draw_flg & 127) != 2 && (app.efe_draw_flg & 127) != 3 && (app.efe_draw_flg & 127) != 1)) && (shared_data.effect_req_cnt <= app.tefe_lock_cnt || app.gamPha ==
                KEY_DIR_MAX))
        {
            // name_win_cod_old keeps the last code other than 999. After the name closes, the
            // outer test still passes, but only the font reset below runs.
            if (app.name_win_cod != 999)
            {
                app.name_win_cod_old = app.name_win_cod;
            }

            if (app.name_win_cod != 999)
            {
                int h = name_window_draw(app, disp_x, disp_y, 0, 0);

                setFont(0, 30);

                x = disp_x + 153;
                // Centres the text in the window height h returned by name_window_draw. For
                // example, h 50 with font size 30 gives disp_y + 11, and the string is drawn 3 px
                // above that.
                y = disp_y + (h - font_size) / 2 + 1;
                if (app.name_win_idx < 4)
                {
                    __setColor(app, chr_name_col[app.name_win_idx]);
                }
                else
                {
                    __setColor(app, chr_name_col[4]);
                }
                setShadowColor(app, 0);
                drawString_sub(app, get_chr_name(app, app.name_win_idx), x, y - 3, 9);
            }
            // Puts the font back to size 24 for later drawing, whether or not a name was drawn.
            setFont(0, 24);
        }
    }

    /// <summary>
    /// Returns 1 for shop messages, for yad_plate_flg 1 and for scr_hensu[277] equal to 5.
    /// Otherwise it returns 0 only when a choice count is active (uin_cnt_copy or uin_cnt nonzero)
    /// and all ten bk_scr_msg entries equal string.Empty; a null entry counts as non-empty.
    /// </summary>
    int scr_window_chk(GameLib app)
    {
        int i;
        var d = 0;

        if (app.scr_msg_shop_msg_flg != 0 || app.yad_plate_flg == 1 || app.scr_hensu[277] == 5)
        {
            return 1;
        }
        if (app.uin_cnt_copy != 0 || app.uin_cnt != 0)
        {
            var cnt = 0;
            for (i = 0; i < 10; i++)
            {
                if (app.bk_scr_msg[i] != string.Empty)
                {
                    cnt++;
                }
            }
            if (cnt == 0)
            {
                d = 1;
            }
        }

        if (d == 0)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Runs once per frame. It first lays out the message area from the flags on app, then draws
    /// any choice windows. Each line is then revealed up to the character count in scr_msg_put_cnt.
    /// Last, scr_msg_draw_chk counts down, and the finished message is recorded in the history
    /// once.
    /// </summary>
    void scr_msg_draw(GameLib app)
    {
        int csr_x = 0;
        int count;       //発声文字数
        int cnt;
        int base_x = 96;
        int msg_y = 108;    //メッセージの表示座標
        int add_y = 0;
        int yesno_se_flg = 0;
        int msg_font_size = KEY_DIR_18;
        int add_x;
        int font_inc = 0;
        int line_inc;
        int sel_flg;

        sbyte csr_put_flg;

        int sbuf, csr_l, csr_sy;
        int sel_win_h = 0;
        int[] dmy_sel_y = new int[10];

        mini_map_write_flg_cnt = 0;

        if (rireki_enable_flg < 4)
        {
            // Raises the value by 2 while it is below 4, so it settles at 4 or 5 depending on
            // where it started.
            rireki_enable_flg += 2;
        }

        msg_bust_clr_flg = 0;

        // Set before the early return, so it is marked even on frames where drawing waits.
        msg_show_flg = 4;
        if (app.msg_draw_wait > 0)
        {
            // While msg_draw_wait is positive, scr_msg_draw_cnt is not counted and nothing is
            // drawn.
            return;
        }
        app.scr_msg_draw_cnt++;

        for (cnt = 0; cnt < 11; cnt++)
        {
            app.scr_keep_msg_line[cnt] = 0;

            // A draw check of 100 or more also empties both history buffers, so no old line leaks
            // into the next record.
            if (app.scr_msg_draw_chk >= 100)
            {
                app.now_scr_msg[cnt] = string.Empty;
                app.save_now_scr_msg[cnt] = string.Empty;
            }
        }
    

        setFont(0, msg_font_size);

        // scr_msg_up_flg and scr_msg_user_x are saved here because the block below may swap in the
        // backed-up values for this frame's layout only; both are put back after positioning.
        csr_put_flg = app.scr_msg_up_flg;
        var user_x = app.scr_msg_user_x;

        if (app.scr_msg_shop_msg_flg == 0)
        {
            if (app.yad_plate_flg == 0 || app.yad_plate_flg == 2)
            {
                // Holds only on the frame where scr_msg_wait has just gone from 1 to 0 with a
                // message index set.
                if (app.scr_msg_wait == 0 && app.old_scr_msg_wait == 1 && app.scr_msg_idx != -1)
                {
                    app.scr_msg_up_flg = app.bk_scr_msg_up_flg;
                    app.scr_msg_user_x = app.bk_scr_msg_user_x;
                    app.scr_msg_user_y = app.bk_scr_msg_user_y;
                }
            }
        }



        // A raised message moves up 10 px when uin_cnt_max is 2, and 20 px otherwise.
        if (app.scr_msg_up_flg != 0)
        {
            if (app.uin_cnt_max == 2)
            {
                msg_y -= 10;
            }
            else
            {
                msg_y -= 20;
            }
        }

        csr_x = base_x;
        // Converts msg_y to a screen position. With screen_ofy 0 and no raise, it gives 376 + 108
        // = 484.
        msg_y = 376 + screen_ofy + msg_y + add_y;
        csr_sy = 40;
        add_x = 0;
        line_inc = 0;

        // Wait mode 2 is the choice layout, in which csr_sy is the spacing between choice windows.
        // The treasure-box window uses 292 and 54. Exactly two windows (uin_cnt_copy / 2 == 2) use
        // a lower start and 76. Any other count uses 66.
        if (app.scr_msg_wait == 2)
        {
            if (app.scr_tbox_msg_flg != 0)
            {
                msg_y = 292;
                csr_sy = 54;
                font_inc = 2;
            }
            else if (app.uin_cnt_copy / 2 == 2)
            {
                msg_y = 376 + screen_ofy + 134 + KEY_DIR_SC_UP - KEY_DIR_8;
                csr_sy = 76;
                font_inc = 2;
            }
            else
            {
                msg_y = 376 + screen_ofy + 108 + KEY_DIR_SC_UP - KEY_DIR_8 - KEY_DIR_4 + 4;
                csr_sy = 66;
                font_inc = 2;
            }
            setFont(0, 24);
        }
        else if (app.scr_msg_user_x >= 0)
        {
            // A non-negative user x overrides the layout; user y is taken relative to the top of
            // the message area.
            csr_x = app.scr_msg_user_x;
            msg_y = 376 + screen_ofy + app.scr_msg_user_y;
        }
        else if (app.scr_tbox_msg_flg != 0)
        {
            // The treasure-box message uses a fixed y of 288, or 278 when the flag is anything
            // other than 1.
            if (app.scr_tbox_msg_flg == 1)
            {
                msg_y = 288;
            }
            else
            {
                msg_y = 288 - 10;
            }
            setFont(0, 24);
        }

        app.scr_msg_up_flg = csr_put_flg;
        app.scr_msg_user_x = user_x;

        // Replaced by 1 before the line loop, which adds one per line drawn.
        app.scr_keep_msg_idx2 = 9999;

        //案内開始
        var y_add = 0;
        // Choice windows appear only in wait mode 2, and only when the third uin_posi entry of the
        // selected choice is nonzero.
        if (app.scr_msg_wait == 2 && app.uin_posi[app.sel_idx][2] != 0)
        {
            int csr_tbl_x = getScrSelWakuX();
            int csr_tbl_h = getScrSelWakuW();
            if (app.scr_msg_shop_msg_flg != 0)
            {
				setFont(0, 24);

				// scr_hensu[303] chooses the value panels. A value of 2 draws none. A value of 3
				// draws two panels at x 620 and 780, with numbers from the variable pairs 255/1249
				// and 1262/1263. Any other value draws one panel at 746 showing variable 308.
				if (app.scr_hensu[303] != 2)
				{

					// 選択ウィンドウ設定
					__setColor(app, 0xFFFFFF);
					// Panel numbers are drawn with font size 24; msg_font_size is restored after
					// the panels.
					setShadowColor(app, 0);
					if (app.scr_hensu[303] == 3)
					{
						y_add = 376 + screen_ofy;

						window_draw(app, 620, y_add, 156, KEY_DIR_ANA_ALL, KEY_DIR_18, 0, 100);
						window_draw(app, 780, y_add, 156, KEY_DIR_ANA_ALL, KEY_DIR_18, 0, 100);

						draw_ptn(app, 367, 642, y_add + 10);

						draw_kazu_str_sub(app, sint_get2(app, app.scr_hensu, 255, 1249), 1, 740, y_add + 10 + 4, 0, 8, KEY_DIR_SC_UP);

						draw_ptn(app, 368, 802, y_add + 10);

						draw_kazu_str_sub(app, sint_get2(app, app.scr_hensu, 1262, 1263), 1, 900, y_add + 10 + 4, 0, 8, KEY_DIR_SC_UP);
					}
					else
					{
						y_add = 376 + screen_ofy;

						window_draw(app, 746, y_add, 170, KEY_DIR_ANA_ALL, KEY_DIR_18, 0, 100);
						draw_ptn(app, 365, 764, y_add + 10);

						draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 308), 1, 880, y_add + 10 + 4, 0, 8, KEY_DIR_SC_UP);
					}
				}
                setFont(0, msg_font_size);
            }
            else if (app.yad_plate_flg == 0)
            {
                if (app.scr_tbox_msg_flg != 0)
                {
                    fillRectGradationRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 127, 0, 30, 30, 0);
                }
            }

            if (app.yad_plate_flg != 0)
            {
                // 選択ウィンドウ設定
                __setColor(app, 0xFFFFFF);
                // yad_plate_flg draws the same single panel as the shop's default case, even when
                // this is not a shop message.
                setShadowColor(app, 0);
				setFont(0, 24);

                y_add = 376 + screen_ofy;

                setShadowColor(app, 0);
                window_draw(app, 746, y_add, 170, KEY_DIR_ANA_ALL, KEY_DIR_18, 0, 100);
                draw_ptn(app, 365, 764, y_add + 10);

                draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 308), 1, 880, y_add + 10 + 4, 0, 8, KEY_DIR_SC_UP);

                setFont(0, msg_font_size);
            }

            for (cnt = 0; cnt < app.uin_cnt_copy / 2; cnt++)
            {

                // 選択ウィンドウ設定

                sel_flg = KEY_DIR_2;
                // One window is drawn for each pair counted in uin_cnt_copy. dmy_sel_y has 10
                // entries, so at most 10 choices fit. The selected window adds bit 1048576 while
                // scr_msg_sel_wait runs, and 16384 after it ends.
                csr_l = 0;
                if (cnt == app.sel_idx)
                {
                    csr_l = 0;
                    //案内中は光らせてみる
                    if (app.scr_msg_sel_wait > 0)
                    {
                        sel_flg |= 1048576;
                    }
                    else
                    {
                        sel_flg |= 16384;
                    }
                }

                dmy_sel_y[cnt] = msg_y - KEY_DIR_SC_UP + cnt * csr_sy;

                sel_win_h = KEY_DIR_MENU;

                window_draw(app, 124, dmy_sel_y[cnt], 706, sel_win_h, sel_flg, csr_l, 100);


                if (app.rireki_disp_flg == 0)
                {
                    // Registers input area 14 + cnt over the window, 4 px taller above and below.
                    // It is skipped while the history view is shown.
                    sys_key_req(14 + cnt, 124, dmy_sel_y[cnt] - 4, 706, sel_win_h + 8, 1, 2);
                }
            }
        }
        else
        {
            // Outside the choice layout, bit 0 of sys_window_flg is set every frame unless the
            // wait mode is 5.
            if (app.scr_msg_wait != 5)
            {
                shared_data.sys_window_flg |= 1;
            }
        }

        // cnt is the number of characters revealed so far, because scr_msg_put_cnt advances
        // KEY_DIR_6 units per character.
        cnt = app.scr_msg_put_cnt / KEY_DIR_6;

        sbuf = 0;

        app.scr_keep_msg_idx2 = 1;

        var msgput = 0;

        var msg_zenkai_idx = 0;    //メッセージ送り

        // uin_cnt starts at 0 for this pass, and its value after the loop becomes uin_cnt_copy,
        // which sizes the next frame's choice windows.
        app.uin_cnt = 0;
        for (int i = 0; i < 10 && i <= app.scr_msg_line; i++)
        {
            if (i == 0 || cnt > sbuf)
            {
                msg_zenkai_idx++;
                //--------------------------
                //文字を描画
                //--------------------------
                count = cnt - sbuf;
                // A line drawn in full adds to msgput. When msgput equals msg_zenkai_idx, every
                // line visited is complete.
                if (count >= app.scr_msg_cnt[i])
                {
                    count = app.scr_msg_cnt[i];
                    msgput++;
                }

                // The width of a_msg[i] gains 45 when the script line holds %C7 or %Y0 to %Y3.
                // scr_msg_code_set and _code_drawString2 repeat the same rule.
                app.cur_msg_len = (short)get_str_width(app.a_msg[i].ToString());
                if (app.scr_msg[i].IndexOf("%C7") >= 0 || app.scr_msg[i].IndexOf("%Y0") >= 0 || app.scr_msg[i].IndexOf("%Y1") >= 0 || app.scr_msg[i].IndexOf("%Y2") >= 0 || app.scr_msg[i].IndexOf("%Y3") >= 0)
                {
                    app.cur_msg_len += 45;
                }

                // When the current font differs from msg_font_size outside the choice layout, the
                // difference is added to each line's spacing.
                if (font_size != msg_font_size && app.scr_msg_wait != 2)
                {
                    line_inc = font_size - msg_font_size;
                }
                // sel_win_h is set only by the choice loop, so in that layout line i is centred
                // vertically inside choice window i.
                if (sel_win_h > 0)
                {
                    _code_drawString(app, app.scr_msg[i], 0, 65535, csr_x + add_x, dmy_sel_y[i] + (sel_win_h - font_size) / 2, 0, count, 0, 0, 0);
                }
                else
                {
                    _code_drawString(app, app.scr_msg[i], 0, 65535, csr_x + add_x, font_inc + (msg_y + i * (csr_sy + line_inc)), 0, count, 0, 0, 0);
                }
                sbuf += app.scr_msg_cnt[i];
                cnt = app.scr_msg_put_cnt / KEY_DIR_6;

                if (app.scr_msg[i] != string.Empty)
                {
                    yesno_se_flg = 1;
                }
                // 直前のを格納
                app.scr_keep_msg_idx2++;
            }
            // msg_se_flg counts down by one per visited line while visible text has been drawn and
            // neither flip counter is running.
            if (app.not_flip_cnt_w == 0 && app.not_flip_cnt == 0)
            {
                if (app.msg_se_flg != 0 && yesno_se_flg != 0)
                {
                    if (app.msg_se_flg > 0)
                    {
                        app.msg_se_flg--;
                    }
                }
            }

            //Z0114メッセージの表示が終わった!
            if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max)
            {
                // && binds tighter than ||, so this holds for a check value from 0 to 899, or
                // whenever every visited line is complete. The remaining countdown is then capped
                // at 9 frames when sys_save[6] is 2, and at 4 otherwise.
                if (app.scr_msg_draw_chk >= 0 && app.scr_msg_draw_chk < 900 || msgput == msg_zenkai_idx)
                {
                    //チェック(最終行全て描画したら)

                    if (app.scr_msg_draw_chk != 0)
                    {
                        if (app.sys_save[6] == 2)
                        {
                            if (app.scr_msg_draw_chk > 9)
                            {
                                app.scr_msg_draw_chk = 9;
                            }
                        }
                        else
                        {
                            if (app.scr_msg_draw_chk > 4)
                            {
                                app.scr_msg_draw_chk = 4;
                            }
                        }
                    }
                }
            }
        }
        app.uin_cnt_copy = app.uin_cnt;

        // The next-page arrow needs wait mode 1, scr_hensu[7] at 0, an allowed effect state, no
        // mov_next_flg, and the whole text revealed.
        if (app.scr_msg_wait == 1 && app.scr_hensu[7] == 0)
        {
            //避難訓練特別処理
            if (app.efe_draw_flg == 0 || (app.msg_null_flg == 0 && (app.efe_draw_flg & 128) != 0) || ((app.efe_draw_flg & 128) != 0 &&
                    app.efe_draw_key_wait == 2))
            {
                //次へカーソル表示
                // 文章を全て流し終わったか
                if (app.mov_next_flg == false && app.scr_msg_put_cnt == app.scr_msg_cnt_max)
                {
                    //通常表示
                    if (app.scr_tbox_msg_flg == 0)
                    {
                        // sysTim / 4 % 5 moves the arrow down 0 to 4 px in steps that change every
                        // 4 ticks.
                        draw_ptn(app, 77, 924, 376 + screen_ofy + 234 + add_y + app.sysTim / 4 % 5);
                    }
                    //宝箱窓
                    else
                    {
                        draw_ptn(app, 77, 836, 388 + app.sysTim / 4 % 5);
                    }
                }
            }
        }

        mes_chr_make_chk(app, 0);

        // The count drops by one per drawn frame. When it reaches zero with no flip counter or
        // draw wait, the lines are recorded once.
        if (app.scr_msg_draw_chk != 0 && app.scr_msg_draw_chk > 0)
        {
            if (app.scr_msg_draw_chk > 0)
            {
                app.scr_msg_draw_chk--;
            }
            if (app.scr_msg_draw_chk == 0)
            {
                if (app.not_flip_cnt == 0 && app.not_flip_cnt_w == 0)
                {
                    if (app.msg_draw_wait == 0)
                    {
                        if (app.name_win_idx != -1 && app.name_win_idx != 999)
                        {
                            if (app.name_win_idx != app.keep_scr_name_idx)
                            {
                                app.now_scr_msg[0] = get_chr_name(app, app.name_win_idx);
                            }
                        }

                        for (cnt = 0; cnt < 11; cnt++)
                        {
                            app.save_now_scr_msg[cnt] = app.now_scr_msg[cnt];
                        }

                        msg_rireki_set(app);

                        for (cnt = 0; cnt < 11; cnt++)
                        {
                            // Both buffers are emptied after msg_rireki_set, so the same text is
                            // not recorded again.
                            app.save_now_scr_msg[cnt] = app.now_scr_msg[cnt] = string.Empty;
                        }

                        app.scr_msg_draw_flg_cnt = 0;
                        app.scr_msg_draw_flg_cnt_max = 0;
                    }
                }
            }
        }


        setFont(0, 24);
    }


    /// <summary>
    /// Resets the per-message counters, then draws each line at scr_msg_x and scr_msg_y, one
    /// fontHeight apart. The first pass over a non-empty line marks it in scr_keep_msg_code_flg and
    /// uses a draw limit of 1048575; a marked or empty line uses 65534.
    /// </summary>
    void scr_msg_code_set(GameLib app)
    {
        int i;
        int eff_flg = 0;
        app.mes_fuki_cnt = 0;
        app.mes_flg_cnt = 0;
        app.mes_hen_cnt = 0;
        app.mes_befe_cnt = 0;
        app.item_set_cnt = 0;
        app.item_clr_cnt = 0;
        app.top_msg_set_cnt = 0;
        app.tefe_set_cnt = 0;

        for (i = 0; i < 10 && i <= app.scr_msg_line; i++)
        {
            // A positive wait time makes i 10, so the loop ends before any line is handled.
            if (app.scr_msg_wait_time > 0)
            {
                i = 10;
                continue;
            }
            app.cur_msg_len = (short)get_str_width(app.a_msg[i].ToString());
            if (app.scr_msg[i].IndexOf("%C7") >= 0 || app.scr_msg[i].IndexOf("%Y0") >= 0 || app.scr_msg[i].IndexOf("%Y1") >= 0 || app.scr_msg[i].IndexOf("%Y2") >= 0 || app.scr_msg[i].IndexOf("%Y3") >= 0)
            {
                app.cur_msg_len += 45;
            }

            if (eff_flg == 0 && app.scr_keep_msg_code_flg[i] == 0 && app.scr_msg[i].Length > 0)
            {
                app.scr_keep_msg_code_flg[i] = 1;
                _code_drawString(app, app.scr_msg[i], 0, 65535, app.scr_msg_x, app.scr_msg_y + i * app.fontHeight, 0, 1048575, 0, 0, 0);
            }
            else
            {
                _code_drawString(app, app.scr_msg[i], 0, 65535, app.scr_msg_x, app.scr_msg_y + i * app.fontHeight, 0, 65534, 0, 0, 0);
            }
        }
    }


    /// <summary>
    /// Acts only when the low byte of the flag changed and its new value is 2 or 3, in ranges
    /// 400..450 or 460..479. It then tests three trophy conditions from KEY_DIR_19 or KEY_DIR_22.
    /// Each condition met for the first time sends one analytics event and is marked in
    /// scr_flg[1730 + fp], so it is never sent twice.
    /// </summary>
    void scr_flg_set_analytics_achivement_chk(GameLib app, int idx, int fmem)
    {
        int i;

        // Masked with 255 because flags are stored as sbyte. A stored 200 reads back as -56 but
        // compares here as 200, the same as fmem.
        int now = app.scr_flg[idx] & 255;
        if (now != fmem)
        {
            if (idx >= 400 && idx <= 450)
            {
                if (now == 2 || now == 3)
                {
                    int cnt = 0;
                    for (i = 400; i <= 450; i++)
                    {
                        if (app.scr_flg[i] == 2 || app.scr_flg[i] == 3) cnt = cnt + 1;
                    }

                    int fp;
                    for (i = 0; i < 3; i++)
                    {
                        fp = KEY_DIR_19 + i;
                        if (trophy_jyouken_clear_chk(app, fp) == 1)
                        {
                            if (app.scr_flg[1730 + fp] == 0)
                            {
                                analytics_send_idx(app, KEY_DIR_MENU + i, 1);
                                app.scr_flg[1730 + fp] = 1;
                            }
                        }
                    }
                }
            }
            if (idx >= 460 && idx <= 479)
            {
                if (now == 2 || now == 3)
                {

                    int cnt = 0;
                    for (i = 460; i <= 479; i++)
                    {
                        if (app.scr_flg[i] == 2 || app.scr_flg[i] == 3) cnt = cnt + 1;
                    }
                    int fp;
                    for (i = 0; i < 3; i++)
                    {
                        fp = KEY_DIR_22 + i;
                        if (trophy_jyouken_clear_chk(app, fp) == 1)
                        {
                            if (app.scr_flg[1730 + fp] == 0)
                            {
                                analytics_send_idx(app, KEY_DIR_MOVE + i, 1);
                                app.scr_flg[1730 + fp] = 1;
                            }
                        }
                    }
                }
            }
        }
    }

    void scr_flg_set(GameLib app, int idx, int data)
    {
        int fmem;

        // Flag 139 switches every character pattern on or off before the write check, so it acts
        // even when the write is refused.
        if (idx == 139)
        {
            if (data != 0)
            {
                all_chr_ptn_set(app, USER_KEY_BUTTON_MAX);
            }
            else
            {
                all_chr_ptn_reset(app, USER_KEY_BUTTON_MAX);
            }
        }

        // Any flag from 400 up that is still 0 raises the story notice, even if the write below is
        // refused.
        if (idx >= 400)
        {
            if (app.scr_flg[idx] == 0)
            {
                story_notify_req(app, "シナリオ進行", "クエスト情報が更新されました。");
            }
        }

        // Stores only KEY_DIR_23, KEY_DIR_13 and KEY_DIR_ANA_ALL4..599 unless scr_unprotect_flg is
        // 1; other writes are dropped.
        if (idx == KEY_DIR_23 || (idx >= KEY_DIR_ANA_ALL4 && idx <= 599) || idx == KEY_DIR_13 || app.scr_unprotect_flg == 1)
        {
            fmem = app.scr_flg[idx] & 255;
            // unchecked keeps values above 127 as wrapped bytes; for example, 200 is stored as
            // -56.
            app.scr_flg[idx] = unchecked((sbyte)data);
            switch (idx)
            {
                case 62:
                    // Flag 62 set to 2 while scr_hensu[299] is at most 0 is undone at once. Flags
                    // 62 and 58 are cleared, KEY_DIR_23 becomes 2, air_ship_ofy becomes 96 and
                    // ride slot 2 is cleared.
                    if (app.scr_flg[62] == 2 && app.scr_hensu[299] <= 0)
                    {
                        app.air_ship_ofy = 96;
                        app.scr_flg[62] = 0;
                        app.scr_flg[KEY_DIR_23] = 2;
                        app.scr_flg[58] = 0;
                        world_flg_ride_map_set(app, 2, 0);
                    }
                    break;
                case 63:
                    break;
                case 64:
                    break;
                case 65:

                    // Flags 54, 58 and 65 are copied into ride slots 1, 2 and 3; a 1 in flag 65
                    // also sets KEY_DIR_17 to 2.
                    world_flg_ride_map_set(app, 3, data);
                    if (data == 1)
                    {
                        app.scr_flg[KEY_DIR_17] = 2;
                    }
                    break;
                case 54:
                    world_flg_ride_map_set(app, 1, data);
                    break;
                case 58:
                    world_flg_ride_map_set(app, 2, data);
                    break;
            }
    
            // fmem holds the value from before this write and before the switch's extra writes.
            scr_flg_set_analytics_achivement_chk(app, idx, fmem);
        }
    }

    void scr_hensu_set_analytics_achivement_chk(GameLib app, int idx, int hmem)
    {

        int now = app.scr_hensu[idx];
        if (now != hmem)
        {
        }
    }

    void scr_hensu_set(GameLib app, int idx, int data)
    {
        int f;
        int fmem;

        f = 0;
        // f marks indices writable without the unprotect flag: 5820..5876, 602..701, 1268, 1269
        // and 3577..3594.
        if ((idx >= 5820 && idx < 5877) || (idx >= 602 && idx <= 701) || idx == 1268 || idx == 1269 || (idx >= 3577 && idx <= 3594))
        {
            f = 1;
        }

        if (idx == 5858)
        {
            // Stores the x, y and facing of character data at slot k of three tables whose bases
            // are in variables 5859, 5860 and 5861. A k of -1 skips this step. Because 5858 is in
            // the f range, the value itself is stored further down.
            int k = chk_hensu_chr(app, data);
            int h;

            if (k != -1)
            {
                h = app.scr_hensu[5859];
                app.scr_hensu[h + k] = app.gchr_object_x[data];
                h = app.scr_hensu[5860];
                app.scr_hensu[h + k] = app.gchr_object_y[data];
                h = app.scr_hensu[5861];
                app.scr_hensu[h + k] = app.gchr_muki[data];
            }
        }
        else if (idx == 5821)
        {
            // 99 is passed to set_party_work but not stored, and the general write below never
            // runs for 5821.
            if (data != 99)
            {
                app.scr_hensu[5821] = unchecked((short)data);
            }

            set_party_work(app, data);
            return;
        }

        else if (idx == 5999)
        {
            // Index 5999 only raises not_flip_cnt, never lowers it, and stores nothing in
            // scr_hensu.
            if (app.not_flip_cnt < data)
            {
                app.not_flip_cnt = unchecked((short)(data));
            }
            return;
        }
        else if (idx == 5817)
        {
            // 5817 is stored even while protected; when unprotected, the general branch stores it
            // again.
            app.scr_hensu[idx] = unchecked((short)data);
        }

        // For example, writing 3998 = 5 and then 3999 = 12 sends event 12 with value 5; without
        // the first write, it sends value 1.
        if (idx == 3998)
        {
            //アナリティクスコードの値
            code_analytics_value = data;

        }
        else if (idx == 3999)
        {
            //アナリティクスに送信

            if (data != 0)
            {
                if (code_analytics_value == 0)
                {
                    code_analytics_value = 1;
                }
                analytics_send_idx(app, data, code_analytics_value);
                code_analytics_value = 0;
            }

            // Runs even when data is 0.
            analytics_check_point(app, data);

        }

        else if (idx == 9999)
        {
            // While this is 1, both scr_hensu_set and scr_flg_set accept every index.
            app.scr_unprotect_flg = unchecked((sbyte)data);
        }
        else if ((idx >= 18 && idx <= 268) || app.scr_unprotect_flg == 1 || f != 0)
        {
            // Writing 0 to 251 or 252 moves the map to scr_hensu[299] and does not store the 0.
            if ((idx == 251 && data == 0) || (idx == 252 && data == 0))
            {
                //以下は連続移動の調整
                set_map_pos(app, app.scr_hensu[299]);
            }
            else if (idx == 50 && data == 9999)
            {

                // Writing 9999 to 50 stores a sum over six get_stat values, with the first divided
                // by 10. For example, 120, 30 and 25 with the rest 0 give 12 + 30 + 25 = 67. The
                // cap of 30000 keeps it within a short.
                int lv_sum = 0;
                int l;
                for (l = 0; l < 6; l++)
                {
                    if (l == 0)
                    {
                        lv_sum += (get_stat(app, 1, l, 2) / 10);
                    }
                    else
                    {
                        lv_sum += get_stat(app, 1, l, 2);
                    }
                }
                if (lv_sum > 30000)
                {
                    lv_sum = 30000;
                }

                app.scr_hensu[idx] = unchecked((short)(lv_sum));
            }
            else
            {
                fmem = app.scr_hensu[idx];
                // unchecked wraps values outside the short range; for example, 40000 is stored as
                // -25536.
                app.scr_hensu[idx] = unchecked((short)data);

                scr_hensu_set_analytics_achivement_chk(app, idx, fmem);

                if (idx == 174)
                {
                    if (data != 0)
                    {
                        // A nonzero write to 174 acts as a one-shot trigger: it applies the model
                        // change and the other steps, then puts 174 back to 0.
                        Project3D.FieldManager.ChangeModel(app.plyIdx, 2 + player_model_tbl[app.scr_hensu[269]]);

                        narabi_top_hensu_set(app, 1);
                        fusion_skill_chr_reset(app);
                        app.scr_hensu[174] = 0;
                    }
                }
                else if (idx == 176)
                {
                    // 176 keeps the written value, and a positive value starts the time limit
                    // while any other clears it.
                    if (data > 0)
                    {
                        time_limit_set(app, data);
                    }
                    else
                    {
                        time_limit_clr(app);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads numbers from menustr after the current character until str_num_get reports ')' in
    /// str_end_cod; the loop relies on that call advancing str_num_idx and updating str_end_cod.
    /// Values past pmax are read but dropped. The character after the list is taken from cp_str,
    /// not menustr.
    /// </summary>
    void scr_eve_move_para_set(GameLib app,
        string menustr,
        string cp_str,
        char cod,
        int pcnt,
        int idxcnt,
        int pmax)
    {
        int tbl_cnt;

        tbl_cnt = 0;
        if (cod == 'V')
        {
            // For 'V', slot 0 holds the code letter, so the first number goes to slot 1. With
            // tbl_cnt < 2, only that one number is kept.
            app.wk_move_cmd_para[pcnt][idxcnt][tbl_cnt] = unchecked((short)cod);
            tbl_cnt++;
            pmax++;
        }

        app.str_num_idx++;

        app.str_end_cod = '\0';
        for (; app.str_end_cod != ')'; tbl_cnt++)
        {
            int k = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
            if (tbl_cnt < pmax)
            {
                switch (cod)
                {
                    case 'E':
                        if (tbl_cnt == 3 && app.wk_move_efe_para[pcnt][0] == KEY_DIR_3)
                        {
                            // For the KEY_DIR_3 effect type, the fourth value's upper bits also go
                            // to slots 5 and 6. For example, 4660 puts 18 in slot 5 before slot 3
                            // gets the low byte, 52.
                            app.wk_move_efe_para[pcnt][5] = unchecked((sbyte)(k >> 8 & 255));
                            app.wk_move_efe_para[pcnt][6] = unchecked((sbyte)(k >> KEY_DIR_2 & 255));
                        }
                        else if (app.wk_move_efe_para[pcnt][0] == KEY_DIR_SC_UP || app.wk_move_efe_para[pcnt][0] == 11)
                        {
                            if (tbl_cnt == 2)
                            {
                                app.wk_move_efe_para[pcnt][5] = unchecked((sbyte)(k >> 8 & 255));
                            }
                            else if (tbl_cnt == 3)
                            {
                                app.wk_move_efe_para[pcnt][6] = unchecked((sbyte)(k >> 8 & 255));
                            }
                        }
    
                        // Every 'E' value keeps only its low byte in its own slot, after any high
                        // bits are copied above.
                        app.wk_move_efe_para[pcnt][tbl_cnt] = unchecked((sbyte)(k));
                        break;
                    case 'D':
                    case 'F':
                    case 'U':
    
                        app.wk_move_fset_para[pcnt][idxcnt][tbl_cnt] = unchecked((short)k);
                        break;
                    case 'H':
                        app.wk_move_hset_para[pcnt][idxcnt][tbl_cnt] = unchecked((short)k);
                        break;
                    case 'V':
                        if (tbl_cnt < 2)
                        {
                            app.wk_move_cmd_para[pcnt][idxcnt][tbl_cnt] = unchecked((short)(k));
                        }
                        break;
    
                }
            }
        }
        app.str_end_cod = cp_str[app.str_num_idx];
        app.str_num_idx++;
        switch (cod)
        {
            case 'D':
                // After the loop, tbl_cnt is one past the last value read, so 'D' and 'U' write an
                // end marker (0 or 1) in the next slot.
                app.wk_move_fset_para[pcnt][idxcnt][tbl_cnt] = 0;
                break;
            case 'U':
                app.wk_move_fset_para[pcnt][idxcnt][tbl_cnt] = 1;
                break;
        }

    }

    /// <summary>
    /// Clamps hiki to the first triple whose first entry equals hikisu. For example, a triple (10,
    /// 0, 99) turns 150 into 99 and -5 into 0. With the table empty, hiki is returned unchanged.
    /// </summary>
    int hensu_min_max_chk(int hikisu, int hiki)
    {
        {
            int k;
            int g = hensu_min_max_chk_tbl.Length / 3;
            for (k = 0; k < g; k++)
            {
                if(hensu_min_max_chk_tbl[k * 3] == hikisu)
                {
                    if(hensu_min_max_chk_tbl[k * 3 + 1] > hiki) hiki = hensu_min_max_chk_tbl[k * 3 + 1];
                    else if(hensu_min_max_chk_tbl[k * 3 + 2] < hiki) hiki = hensu_min_max_chk_tbl[k * 3 + 2];
                    break;

                }
            }
     
        }

        return hiki;
    }

    /// <summary>
    /// Draws str from sta up to end at x,y. put_flg packs as in get_put_flg: bit 0 centres each
    /// line on x (x 0 on the screen's middle), bits 8-11 pick the colour and bits 12-14 the bold
    /// style of code_string_draw.
    /// "%C" with a one- or two-digit colour, closed by '%' or not, switches the colour; any other
    /// '%' code of a capital letter and digits is skipped. '\n' starts a line line_h lower
    /// (font_size when 0). Only the first moji_max characters are drawn, which lets a message
    /// appear letter by letter; the count drawn is returned.
    /// </summary>
    int _code_drawString(GameLib app, string str, int sta, int end, int x, int y, int put_flg, int moji_max, int line_h, int line_y, int mode)
    {
        var seg = new StringBuilder();
        int col = (put_flg >> 8) & 15;
        int bold = (put_flg >> KEY_DIR_SC_UP) & 7;
        int put = 0;
        int i, j, k, d, px, pass, lcol, lput;
        int w = 0;

        if (end > str.Length)
        {
            end = str.Length;
        }
        if (line_h == 0)
        {
            line_h = font_size;
        }
        // Each pass of the outer loop covers text up to the next '\n' (index k), or up to end. It
        // stops early once moji_max characters have been drawn.
        for (i = sta; i < end && put < moji_max; i = k + 1, y += line_h)
        {
            k = str.IndexOf('\n', i, end - i);
            if (k < 0)
            {
                k = end;
            }
            lcol = col;
            lput = put;
            // Pass 0 only measures the whole line, so a centred line starts at x - w / 2.
            for (pass = 0; pass < 2; pass++)
            {
                // Both passes start from the colour and count saved at the line's start. Pass 0
                // counts past moji_max, so w is the full line width and a centred line does not
                // shift while letters appear.
                col = lcol;
                put = lput;
                // A centre x of 0 means 480.
                px = ((put_flg & 1) != 0 && pass != 0) ? ((x != 0) ? x : 480) - w / 2 : x;
                for (j = i; j <= k; j++)
                {
                    // A code is '%' followed by a capital letter before the line end; a lone '%'
                    // is drawn as text.
                    bool code = j < k && str[j] == '%' && j + 1 < k && str[j + 1] >= 'A' && str[j + 1] <= 'Z';
                    // In the drawing pass, reaching moji_max stops appending; the segment is then
                    // flushed and the line ends.
                    if (j < k && !code && (pass == 0 || put < moji_max))
                    {
                        seg.Append(str[j]);
                        put++;
                        continue;
                    }
                    // Text is flushed at each code, at the line end and at the limit, and px
                    // advances in both passes so pass 0 can measure.
                    if (seg.Length > 0)
                    {
                        if (pass != 0)
                        {
                            code_string_draw(app, seg.ToString(), px, y, col, 0, bold);
                        }
                        px += get_str_width(seg.ToString());
                        seg.Length = 0;
                    }
                    if (!code)
                    {
                        break;
                    }
                    d = j + 2;
                    // At most two digits are read. For "%C12%ab", col becomes 12, the closing '%'
                    // is skipped and drawing resumes at 'a'.
                    while (d < k && d < j + 4 && str[d] >= '0' && str[d] <= '9')
                    {
                        d++;
                    }
                    if (str[j + 1] == 'C' && d > j + 2)
                    {
                        col = int.Parse(str.Substring(j + 2, d - j - 2));
                    }
                    if (d < k && str[d] == '%')
                    {
                        d++;
                    }
                    j = d - 1;
                }
                if (pass == 0)
                {
                    // Only pass 0 sets w, which pass 1 uses to place a centred line.
                    w = px - x;
                }
            }
        }
        // Counts drawn characters only; codes and newlines are not counted.
        return put;
    }


    //文字列情報（改行付き）お互いに連続しての文字列描画を行う
    int _code_drawString2(GameLib app,
        string base_str,
        int x,
        int y,
        int col_num,
        int cen_flg,
        int bold_num)
    {
        var deststr = new StringBuilder();
        var msgstr = new StringBuilder();
        int i;
        int now_col;
        int now_huti_col;

        // The colour and outline colour are saved so that the %C codes in the string do not change
        // later drawing; both are restored after the draw.
        now_col = shared_data.now_col;
        now_huti_col = app.huti_col;

        if (col_num > 9)
        {
            col_num = 9;        //一旦維持で
        }
        // del_com_str fills deststr, which is used only for the width, and msgstr, which is what
        // gets drawn.
        del_com_str(app, deststr, msgstr, base_str);

        app.cur_msg_len = (short)get_str_width(deststr.ToString());
        if (base_str.IndexOf("%C7") >= 0 || base_str.IndexOf("%Y0") >= 0 || base_str.IndexOf("%Y1") >= 0 || base_str.IndexOf("%Y2") >= 0 || base_str.IndexOf("%Y3") >= 0)
        {
            app.cur_msg_len += 45;
        }
    
        // cen_flg 2 shifts x left by half of cur_msg_len and draws uncentred; cen_flg 1 is passed
        // on as bit 0 for _code_drawString to centre.
        if (cen_flg == 2)
        {
            x -= app.cur_msg_len / 2;
            cen_flg = 0;
        }
    
        i = _code_drawString(app, msgstr.ToString(), 0, 65535, x, y, bold_num << KEY_DIR_SC_UP | col_num << 8 | cen_flg & 1, 65535, 0, 0, 0);

        __setColor(app, now_col);
        setHutiColor(app, now_huti_col);
        return i;

    }

    int get_put_flg(int cen_flg, int col_num = 0, int bold_num = 0, int put_flg = 0)
    {
        // Packs the fields where _code_drawString reads them; a col_num above 15 would spill into
        // the bold field.
        return ((put_flg & 1) << KEY_DIR_1) | (bold_num << KEY_DIR_SC_UP) | (col_num << 8) | (cen_flg & 1);
    }

    /// <summary>
    /// Maps reserved ids to character indices and returns every other id unchanged. Ids 249 and 256
    /// read slot variable 5822, and 250, 251 and 252 read 5823, 5824 and 5825. A slot value s other
    /// than 99 gives scr_hensu[5828 + s], and 99 falls back to 5828, 5829, 5830 or 5831. For
    /// example, id 250 with scr_hensu[5823] at 2 returns scr_hensu[5830]. Ids 253 and 254 read 5832
    /// and 5833 directly, and 255 returns wk_scr_gosub_chr.
    /// </summary>
    int gchr_idx_chg(GameLib app, int idx)
    {
        switch (idx)
        {
            case 256:
                {
                    idx = app.scr_hensu[5822];
                    if (idx != 99)
                    {
                        idx = app.scr_hensu[5828 + idx];
                    }
                    else
                    {
                        idx = app.scr_hensu[5828];
                    }
                }
                break;
            case 255:
                idx = app.wk_scr_gosub_chr;
                break;
            case 249:
                {
                    idx = app.scr_hensu[5822];
                    if (idx != 99)
                    {
                        idx = app.scr_hensu[5828 + idx];
                    }
                    else
                    {
                        idx = app.scr_hensu[5828];
                    }
                }
                break;
            case 250:
                {
                    idx = app.scr_hensu[5823];
                    if (idx != 99)
                    {
                        idx = app.scr_hensu[5828 + idx];
                    }
                    else
                    {
                        idx = app.scr_hensu[5829];
                    }
                }
                break;
            case 251:
                {
                    idx = app.scr_hensu[5824];
                    if (idx != 99)
                    {
                        idx = app.scr_hensu[5828 + idx];
                    }
                    else
                    {
                        idx = app.scr_hensu[5830];
                    }
                }
                break;
            case 252:
                {
                    idx = app.scr_hensu[5825];
                    if (idx != 99)
                    {
                        idx = app.scr_hensu[5828 + idx];
                    }
                    else
                    {
                        idx = app.scr_hensu[5831];
                    }
                }
                break;

            case 253:
                {
                    idx = app.scr_hensu[5832];
                }
                break;
            case 254:
                {
                    idx = app.scr_hensu[5833];
                }
                break;
        }

        return idx;
    }


}
