public partial class gameSystem
{
    /// <summary>
    /// Adjusts or checks the held count of one item and reports the result to the script variables.
    /// flg 1 or 4 adds item_chk_cnt of the item, flg 0 removes it, and flg 2 or 3 only checks
    /// without changing anything. Every mode writes a status to scr_flg[2] (0 none held, 1 some
    /// held, 2 at or over the cap) and returns 1, or 0 when nothing is held or too few are held for
    /// a check. item_chk_cnt is the quantity and is reset to 1 on return, so callers set it before
    /// each call.
    /// </summary>
    int item_chk(gameSystem.GameLib app, int num, int flg)
    {
        {
            int i;
            int wk;
            // rc keeps the slot index from the last add_have_wep_item call; it stays -1 unless a
            // weapon was added, and -1 stops the weapon name lookup further down.
            int rc = (-1);
            int itm = num;
            int miss;
            int flg1;
            int add_total = 0;
            int now_num = 0;
            int camp_add = 1;
            int chk = 0;
            // Cap for ordinary item counts. For items 220..399 it is lowered by the amount
            // get_have_item_num reports, so 99 is the limit across both places.
            int max = 99;
            short[] work = new short[8];
            short[] local_wep_work = new short[10];
            int base_move_x = 720;
            // In the adding modes an item number of 0 means "take it from scr_hensu[302]". The
            // variable is cleared so the same pending item is not given twice.
            if (flg == 1 || flg == 4)
            {
                if (num == 0)
                {
                    num = app.scr_hensu[302];
                    app.scr_hensu[302] = 0;
                    itm = num;
                }
            }
            // This test uses num before it is reduced for numbers of 400 and above, so it sees the
            // real item number.
            if (num >= 220 && num < 400)
            {
                max = 99 - get_have_item_num(app, itm, 2, 0);
            }
            if (num >= 400)
            {
                base_move_x = 600;
                num -= 400;
            }
            if (flg == 1 || flg == 4)
            {
                // A count of 0 or less adds nothing, but the status and return value are still
                // computed below.
                if (app.item_chk_cnt > 0)
                {
                    // An item goes into the held-item list when its count is still 0 or it is not
                    // yet listed. The list only takes items below 100 or from 400 up, so weapons
                    // and the 220..399 range are never added here.
                    if (item_get(app, itm) == 0 || have_item_list_chk(app, itm) == 0)
                    {
                        if (itm < 100 || itm >= 400)
                        {
                            have_item_list_add(app, itm);
                        }
                    }
                    // Items 100..219 are weapons. Each copy is added as a separate entry with its
                    // own options instead of being added to a count.
                    if (itm >= 100 && itm < 220)
                    {
                        {
                            // Clamps the number of copies to the free weapon slots. For example,
                            // with 28 held, a limit of 30 and a request of 5, only 2 are added. If
                            // the list is already over the limit, wk is negative and the loop does
                            // not run.
                            wk = app.item_chk_cnt;
                            if (get_have_wep_num(app) + wk > get_now_wep_have_max(app))
                            {
                                wk = get_now_wep_have_max(app) - get_have_wep_num(app);
                            }
                            // Saves the pending weapon parameters so each copy starts from the
                            // same values. Indexes 0..9 are read, so tbox_wep_param must hold at
                            // least ten entries, and this copy holds ten.
                            for (i = 0; i < app.tbox_wep_param.Length; i++)
                            {
                                local_wep_work[i] = app.tbox_wep_param[i];
                            }
                            for (miss = 0; miss < wk; miss++)
                            {
                                for (i = 0; i < 8; i++)
                                {
                                    work[i] = 0;
                                }
                                // Restores the saved parameters, because the previous copy may
                                // have had its options rewritten by wep_yusen_option_set.
                                for (i = 0; i < app.tbox_wep_param.Length; i++)
                                {
                                    app.tbox_wep_param[i] = local_wep_work[i];
                                }
                                // Entry 0 marks that preset options are present. Entries 2..9 are
                                // the eight option values passed in as a working buffer; without
                                // them the buffer stays zeroed.
                                if (app.tbox_wep_param[0] != 0)
                                {
                                    for (i = 0; i < 8; i++)
                                    {
                                        work[i] = app.tbox_wep_param[(2 + i)];
                                    }
                                }
                                // A nonzero result means the buffer was filled in. It is written
                                // back, and entry 0 is set so this copy is added with the
                                // parameter set.
                                flg1 = wep_yusen_option_set(app, itm, work, 0);
                                if (flg1 != 0)
                                {
                                    for (i = 0; i < 8; i++)
                                    {
                                        app.tbox_wep_param[(2 + i)] = work[i];
                                    }
                                    app.tbox_wep_param[0] = 1;
                                }
                                // Passes entries 1..9 as the weapon parameters when a preset
                                // exists; otherwise the weapon is added with no parameter array.
                                if (app.tbox_wep_param[0] != 0)
                                {
                                    rc = add_have_wep_item(app, itm, 0, new short[]{app.tbox_wep_param[1], app.tbox_wep_param[2], app.tbox_wep_param[3], app.tbox_wep_param[4], app.tbox_wep_param[5], app.tbox_wep_param[6], app.tbox_wep_param[7], app.tbox_wep_param[8], app.tbox_wep_param[9]}
                                    );
                                }
                                else
                                {
                                    rc = add_have_wep_item(app, itm, 0);
                                }
                            }
                            // Clears the preset flag so the next call does not reuse these
                            // parameters. tbox_wep_idx gets the last slot added plus one, which is
                            // 0 if nothing was added.
                            app.tbox_wep_param[0] = 0;
                            app.tbox_wep_idx = ((short)(rc + 1));
                        }
                    }
                    else
                    {
                        // Non-weapon items just add to the stored count and are clamped to max.
                        // For example, 95 held plus 10 requested with max 99 stores 99.
                        wk = (item_get(app, itm) + app.item_chk_cnt);
                        if (wk > max)
                        {
                            wk = max;
                        }
                        item_set(app, itm, wk);
                    }
                }
            }
            else if (flg == 0 && app.item_chk_cnt > 0 && (itm < 100 || itm >= 220))
            {
                // Removal mode. Weapons are excluded by the condition above, so they are never
                // removed here.
                wk = (item_get(app, itm) - app.item_chk_cnt);
                // Reaching zero or below stores 0. For listed item ranges the held-item list is
                // rebuilt, so the emptied item drops out.
                if (wk <= 0)
                {
                    {
                        item_set(app, itm, 0);
                        if (itm < 100 || itm >= 400)
                        {
                            have_item_list_reset(app);
                        }
                    }
                }
                else
                {
                    {
                        if (wk > max)
                        {
                            wk = max;
                        }
                        item_set(app, itm, wk);
                    }
                }
            }
            // Only the adding and removing modes set up the message text and the item code. Check
            // modes 2 and 3 leave them alone.
            if (flg != 2 && flg != 3)
            {
                app.chrMakChk = true;
                if (itm >= 100 && itm < 220)
                {
                    if (rc >= 0)
                    {
                        // The weapon name comes from the entry that was just added. When no copy
                        // fit (rc is -1), code_put_work_str[0] keeps its earlier value.
                        app.code_put_work_str[0] = get_have_wep_name_code(app, rc, 1);
                    }
                }
                else
                {
                    app.code_put_work_str[0] = item_nam_tbl[itm];
                }
                // Finds the first group whose base number is above itm. The group is then i-1, and
                // the offset is measured from that group's base. This needs itm to be at least
                // item_base_tbl[0]; otherwise index -1 would be read.
                for (i = 0; i < 6; i++)
                {
                    if (itm < item_base_tbl[i])
                    {
                        break;
                    }
                }
                // Packs the group into the high byte and the offset into the low byte. For
                // example, if item_base_tbl[1] were 100 and [2] were 220, item 105 would stop at
                // i=2 and store (1<<8)|5 = 261.
                app.scr_hensu[288] = ((short)(((i - 1) << 8) | (itm - item_base_tbl[(i - 1)])));
            }
            // Status for weapons: 2 when every weapon slot is full, 1 when some are held, and a
            // return of 0 when none are held.
            if (itm >= 100 && itm < 220)
            {
                now_num = get_have_wep_num(app);
                if (now_num >= get_now_wep_have_max(app))
                {
                    chk = 2;
                }
                else if (now_num > 0)
                {
                    chk = 1;
                }
                else
                {
                    camp_add = 0;
                }
                add_total = now_num;
                // In check modes the return becomes 0 when fewer weapons are held than
                // item_chk_cnt.
                if (flg == 2 || flg == 3)
                {
                    if (add_total < app.item_chk_cnt)
                    {
                        camp_add = 0;
                    }
                }
            }
            else
            {
                // For other items max is the cap. item_get is called again on each test, so after
                // an add the status reflects the new count.
                if (item_get(app, itm) >= max)
                {
                    chk = 2;
                }
                else if (item_get(app, itm) > 0)
                {
                    chk = 1;
                }
                else
                {
                    camp_add = 0;
                }
                add_total = item_get(app, itm);
                // flg 2 checks whether enough are held: 3 held against a request of 5 returns 0.
                if (flg == 2 && add_total < app.item_chk_cnt)
                {
                    camp_add = 0;
                }
                else if (flg == 3 && (item_get(app, itm) + app.item_chk_cnt) > max)
                {
                    // flg 3 checks whether adding would pass the cap: 97 held plus 5 with max 99
                    // reports 2 while leaving the return value unchanged.
                    chk = 2;
                }
            }
            app.scr_flg[2] = ((sbyte)chk);
            // Restores the default quantity so a later call without a set count handles one item.
            app.item_chk_cnt = 1;
            return camp_add;
        }
    }
    /// <summary>
    /// Writes the low byte of dat straight into the first storage byte of an item. Numbers of 400
    /// and up map to 600+(num-400), and others map to 720+num. Only this byte is written, not the
    /// second one that item_set uses. For example, dat 300 stores 300 &amp; 255 = 44.
    /// </summary>
    void item_dat_set2(gameSystem.GameLib app, int num, int dat)
    {
        int item_no;
        if (num >= 400)
        {
            item_no = (600 + (num - 400));
        }
        else
        {
            item_no = (720 + num);
        }
        app.scr_flg[item_no] = ((sbyte)(dat & 255));
    }
    /// <summary>
    /// Sets an item count, raising negatives to 0 and with no upper clamp here; callers such as
    /// item_chk and medal_add apply the cap. Each count lives in two scr_flg positions, b and c,
    /// handled together by bdat_set2. Item 5 uses 725 and 2125, and item 410 uses 610 and 2010.
    /// </summary>
    void item_set(gameSystem.GameLib app, int item_no, int num)
    {
        int b;
        int c;
        int idx;
        if (item_no < 400)
        {
            idx = item_no;
            b = (720 + idx);
            c = (2120 + idx);
        }
        else
        {
            idx = (item_no - 400);
            b = (600 + idx);
            c = (2000 + idx);
        }
        if (num < 0)
        {
            num = 0;
        }
        bdat_set2(app, app.scr_flg, b, c, num);
    }
    /// <summary>
    /// Adds a signed amount to an item count, using the same b/c positions as item_set. A result
    /// below zero is stored as 0, so removing 10 from 3 leaves 0. There is no upper limit here.
    /// </summary>
    void item_add(gameSystem.GameLib app, int item_no, int num)
    {
        int b;
        int c;
        int idx;
        if (item_no < 400)
        {
            idx = item_no;
            b = (720 + idx);
            c = (2120 + idx);
        }
        else
        {
            idx = (item_no - 400);
            b = (600 + idx);
            c = (2000 + idx);
        }
        num = (bdat_get2(app, app.scr_flg, b, c) + num);
        if (num < 0)
        {
            num = 0;
        }
        bdat_set2(app, app.scr_flg, b, c, num);
    }
    /// <summary>
    /// Reads an item count from the same b/c position pair that item_set and item_add write.
    /// </summary>
    int item_get(gameSystem.GameLib app, int item_no)
    {
        int b;
        int c;
        int idx;
        if (item_no < 400)
        {
            idx = item_no;
            b = (720 + idx);
            c = (2120 + idx);
        }
        else
        {
            idx = (item_no - 400);
            b = (600 + idx);
            c = (2000 + idx);
        }
        return bdat_get2(app, app.scr_flg, b, c);
    }
    /// <summary>
    /// Medals are items 96 (type 0) and 97 (type 1), held like other items but up to 9999.
    /// </summary>
    void medal_add(gameSystem.GameLib app, int num, int type)
    {
        int itm = 96 + type;
        // Only a positive gain puts the medal into the held-item list, so a call with 0 or a
        // negative amount never makes a new entry.
        if (num > 0 && (item_get(app, itm) == 0 || have_item_list_chk(app, itm) == 0))
        {
            have_item_list_add(app, itm);
        }
        num += item_get(app, itm);
        // Negative amounts can push the sum below zero; item_set then stores 0.
        if (num > 9999)
        {
            num = 9999;
        }
        item_set(app, itm, num);
    }
    /// <summary>
    /// Returns the medals held minus num, so 0 or more means at least num are held.
    /// </summary>
    int medal_compare(gameSystem.GameLib app, int num, int type)
    {
        return (item_get(app, 96 + type) - num);
    }
    /// <summary>
    /// Custom materials 93 (type 0) and 94 (type 1) are counted in scr_hensu[3575] and [3576],
    /// kept within 0..9999.
    /// </summary>
    void custom_sozai_add(gameSystem.GameLib app, int num, int type)
    {
        // num may be negative to spend materials. For example, 20 held and num -30 gives -10,
        // which is stored as 0.
        num += app.scr_hensu[3575 + type];
        if (num > 9999)
        {
            num = 9999;
        }
        else if (num < 0)
        {
            num = 0;
        }
        app.scr_hensu[3575 + type] = (short)num;
    }
    /// <summary>
    /// Returns the count held minus num, so a result of 0 or more means at least num are held, as
    /// with medal_compare.
    /// </summary>
    int custom_sozai_compare(gameSystem.GameLib app, int num, int type)
    {
        return (app.scr_hensu[3575 + type] - num);
    }
    /// <summary>
    /// Maps an item number to a group id using upper bounds: below 100 gives 0, below 220 gives 1,
    /// below 400 gives 2, and below 481 gives 5. For example, 450 gives 5. Numbers of 481 and up
    /// match no row and keep the default 0.
    /// </summary>
    int get_item_group(gameSystem.GameLib app, int item_no)
    {
        int i;
        int rc = 0;
        int[,] tbl = new int[,]{{0, 100}
        , {1, 220}
        , {2, 400}
        , {5, 481}
        };
        for (i = 0; i < tbl.GetLength(0); i++)
        {
            if (item_no < tbl[i, 1])
            {
                rc = tbl[i, 0];
                break;
            }
        }
        return rc;
    }
    void draw_item_bar_sub(gameSystem.GameLib app, int x, int y, int idx, int dsp_max, int line_max, int retu, int all_ht)
    {
    }
    void cur_disp(gameSystem.GameLib app, int x, int y, int wh, int ht, int mode)
    {
    }
    void tr_gauge_add(gameSystem.GameLib app, int add, int idx)
    {
    }
    /// <summary>
    /// Returns nonzero when character idx has the item equipped. Numbers below 220 are checked as
    /// weapons, 220..299 as armor, and 300 and up through ace_soubi_chk.
    /// </summary>
    int chr_soubi_chk(gameSystem.GameLib app, int idx, int item_no)
    {
        int ret = 0;
        if (item_no < 220)
        {
            ret = chr_wep_chk(app, idx, item_no);
        }
        else if (item_no < 300)
        {
            ret = chr_amr_chk(app, idx, item_no);
        }
        else
        {
            ret = ace_soubi_chk(app, idx, item_no);
        }
        return ret;
    }
    /// <summary>
    /// scr_hensu[269+idx] gives the character's slot value, and the equipped weapon is read at
    /// scr_hensu[514+slot]. The result is 1 on a match and 0 otherwise.
    /// </summary>
    int chr_wep_chk(gameSystem.GameLib app, int idx, int wep_no)
    {
        int ret = 0;
        // During battle only indices below btl_ply_max are checked; other indices report 0 without
        // reading the tables.
        if (!app.battle_flg || idx < app.btl_ply_max)
        {
            if (app.scr_hensu[(514 + app.scr_hensu[(269 + idx)])] == wep_no)
            {
                ret++;
            }
        }
        return ret;
    }
    /// <summary>
    /// Same lookup as chr_wep_chk, but the equipped armor is read at scr_hensu[522+slot].
    /// </summary>
    int chr_amr_chk(gameSystem.GameLib app, int idx, int amr_no)
    {
        int ret = 0;
        if (!app.battle_flg || idx < app.btl_ply_max)
        {
            if (app.scr_hensu[(522 + app.scr_hensu[(269 + idx)])] == amr_no)
            {
                ret++;
            }
        }
        return ret;
    }
    /// <summary>
    /// Starts a screen effect of type flg lasting time ticks. spd, bg and key_wait mean different
    /// things per type, as read by efe_draw_sub. An effect can go into one of two slots: the main
    /// efe_draw_* fields, or the efe_fade_draw_* slot when a main effect is still running.
    /// </summary>
    void efe_set(gameSystem.GameLib app, int flg, int time, int spd, int bg, int key_wait)
    {
        int i;
        // The duration is doubled here, so the other effect fields work in half-steps of the
        // caller's time.
        time *= 2;
        // For these types the caller's spd and bg are replaced with 480+screen_ofx and
        // 320+screen_ofy, half of the 960 by 640 default area plus the offsets. They become the
        // left and top distances of the closing frame.
        if (flg == KEY_DIR_SC_UP || flg == 11)
        {
            spd = (480 + screen_ofx);
            bg = (320 + screen_ofy);
        }
        // A running main effect goes on when its flag is nonzero, bit 128 is clear, and it is not
        // one of the listed types. The new effect is then queued in the fade slot. Only flg, time
        // and bg are stored there; spd and key_wait are dropped.
        if (app.efe_draw_flg != 0 && (app.efe_draw_flg & 128) == 0 && app.efe_draw_flg != KEY_DIR_1 && app.efe_draw_flg != KEY_DIR_SC_DN && app.efe_draw_flg != KEY_DIR_2 && app.efe_draw_flg != 14)
        {
            app.efe_fade_draw_flg = flg;
            app.efe_fade_draw_st_time = app.efe_fade_draw_time = time;
            app.efe_fade_draw_next_bg = bg;
        }
        else
        {
            app.efe_draw_flg = flg;
            app.efe_draw_st_time = app.efe_draw_time = time;
            app.efe_draw_spd = spd;
            app.efe_draw_next_bg = bg;
            // A bg of 9 takes the next background value from scr_hensu[1090] rather than the
            // literal 9.
            if (bg == 9)
            {
                app.efe_draw_next_bg = app.scr_hensu[1090];
            }
            app.efe_draw_key_wait = key_wait;
            // Gives each row a random start left of the screen and a speed that carries it to 1048
            // by the end. Drawing adds progress*spd/KEY_DIR_18. For example, a start of -60 with
            // time 40 gives a speed of (1108*KEY_DIR_18)/40, which covers about 1108 pixels over
            // 40 ticks. time must be nonzero here.
            if (flg == 5 || flg == 4)
            {
                for (i = 0; i < KEY_DIR_18; i++)
                {
                    app.efe_draw_slide_x[i] = ((short)((-(KEY_DIR_26 + (srnd(app) % KEY_DIR_16) * 5))));
                    app.efe_draw_slide_spd[i] = ((short)((((1048 - app.efe_draw_slide_x[i]) * KEY_DIR_18) / time)));
                }
            }
            else if (flg == KEY_DIR_6 || flg == KEY_DIR_5)
            {
                // Rows before KEY_DIR_2 start staggered 8 pixels further left per row. The rest
                // start from -128 and step 8 right per row. All rows move at 1440/time, so time
                // must be nonzero.
                for (i = 0; i < KEY_DIR_2; i++)
                {
                    app.efe_draw_slide_x[i] = ((short)((-(8 * i))));
                    app.efe_draw_slide_spd[i] = ((short)((1440 / time)));
                }
                for (i = KEY_DIR_2; i < KEY_DIR_18; i++)
                {
                    app.efe_draw_slide_x[i] = ((short)((-128 + (8 * (i - KEY_DIR_2)))));
                    app.efe_draw_slide_spd[i] = ((short)((1440 / time)));
                }
            }
            else if (flg == KEY_DIR_SC_UP || flg == 11)
            {
                // Clears spd and next_bg, and forces time to at least 1 before the divisions.
                // efe_draw_time was already stored with the unguarded value.
                app.efe_draw_spd = app.efe_draw_next_bg = 0;
                if (time <= 0)
                {
                    time = 1;
                }
                // Per-tick growth of the top, bottom, left and right edges, stored shifted left by
                // KEY_DIR_SC_UP. The draw case multiplies by the tick count and divides by 4096.
                // The bottom and right edges use the remaining height and width beyond bg and spd.
                app.efe_para_fix[0] = ((bg << KEY_DIR_SC_UP) / time);
                app.efe_para_fix[1] = (((screen_height - bg) << KEY_DIR_SC_UP) / time);
                app.efe_para_fix[2] = ((spd << KEY_DIR_SC_UP) / time);
                app.efe_para_fix[3] = (((screen_width - spd) << KEY_DIR_SC_UP) / time);
            }
            else if (flg == KEY_DIR_7)
            {
                // Zoom ramp: spd is the target zoom in percent. The start zoom and the per-tick
                // step are stored in 16.16 fixed point. For example, spd 150 from zoom 1.0 over
                // time 30 gives a step of 0.5*65536/30 = 1092. Case 21 of efe_draw_sub rebuilds
                // start + step*progress, which is about 1.4999 at progress 30.
                app.efe_draw_next_bg = ((int)(((spd / 100f - layer_zoom[1]) * 65536f / time)));
                app.efe_para_fix[0] = ((int)((layer_zoom[1] * 65536f)));
            }
        }
        // Called after either slot is set up, on every path.
        unlockFadeOut();
    }
    /// <summary>
    /// Draws the effect queued in the fade slot by copying its flag, times and next_bg into the
    /// main fields, calling efe_draw_sub, and then restoring both sets. efe_draw_spd, the slide
    /// tables and efe_para_fix are not swapped, so the fade effect draws with the main effect's
    /// values.
    /// </summary>
    void efe_fade(gameSystem.GameLib app)
    {
        int next_bg_ok;
        int efe_set_st;
        int efe_set_ok;
        if (app.efe_fade_draw_flg != 0)
        {
            // Set whenever a fade-slot effect is drawn.
            camera_offset_wait = 2;
            int work_flg = app.efe_draw_flg;
            int work_st = app.efe_draw_st_time;
            int work_time = app.efe_draw_time;
            int work_bg = app.efe_draw_next_bg;
            app.efe_draw_flg = app.efe_fade_draw_flg;
            app.efe_draw_st_time = app.efe_fade_draw_st_time;
            app.efe_draw_time = app.efe_fade_draw_time;
            app.efe_draw_next_bg = app.efe_fade_draw_next_bg;
            // Any change efe_draw_sub makes to the swapped fields is copied back into the fade
            // slot below.
            efe_draw_sub(app);
            if (app.efe_draw_flg == KEY_DIR_1 || app.efe_draw_flg == KEY_DIR_SC_DN)
            {
                next_bg_ok = (255 / app.efe_draw_st_time * app.efe_draw_time);
            }
            else
            {
                efe_set_st = (app.efe_draw_st_time - app.efe_draw_time);
                efe_set_ok = (255 / app.efe_draw_st_time * efe_set_st);
                if (efe_set_ok > 255)
                {
                    efe_set_ok = 255;
                }
            }
            app.efe_fade_draw_next_bg = app.efe_draw_next_bg;
            app.efe_fade_draw_st_time = app.efe_draw_st_time;
            app.efe_fade_draw_time = app.efe_draw_time;
            app.efe_fade_draw_flg = app.efe_draw_flg;
            // A fade flag with bit 128 set is cleared, which frees the slot.
            if ((app.efe_fade_draw_flg & 128) != 0)
            {
                app.efe_fade_draw_flg = 0;
            }
            app.efe_draw_flg = work_flg;
            app.efe_draw_next_bg = work_bg;
            app.efe_draw_st_time = work_st;
            app.efe_draw_time = work_time;
        }
    }
    /// <summary>
    /// Draws the main effect first and the fade-slot effect after it, so the fade effect lands on
    /// top.
    /// </summary>
    void efe_draw(gameSystem.GameLib app)
    {
        if (app.efe_draw_flg != 0)
        {
            efe_draw_sub(app);
        }
        if (app.efe_fade_draw_flg != 0)
        {
            efe_fade(app);
        }
    }
    /// <summary>
    /// Draws one frame of the current main effect in black, white or a colour, using efe_draw_flg
    /// as the type. Most types measure progress as efe_draw_st_time minus efe_draw_time. The area
    /// defaults to 960 by 640. A screen offset widens it to the screen size plus a 2-pixel margin
    /// on each side.
    /// </summary>
    void efe_draw_sub(gameSystem.GameLib app)
    {
        int j;
        int i;
        int y_size;
        int x_ofs;
        int y_ofs;
        int ht;
        int wh;
        int rate;
        int cnt;
        int csc;
        int wk;
        x_ofs = 0;
        y_ofs = 0;
        y_size = 640;
        wh = 960;
        // For example, screen_ofx 40 and screen_width 1040 start the fill at x -42 with width
        // 1044, which covers the full screen past both edges.
        if (screen_ofx != 0)
        {
            x_ofs = (-screen_ofx - 2);
            wh = screen_width + 4;
        }
        if (screen_ofy != 0)
        {
            y_ofs = (-screen_ofy - 2);
            y_size = screen_height + 4;
        }
        // In phase KEY_DIR_20 the string canvas is flushed first, so the effect is drawn over the
        // text.
        if (app.gamPha == KEY_DIR_20)
        {
            str_canvas_flush();
        }
        switch (app.efe_draw_flg)
        {
            case 2:
            {
                __setColor(app, 0);
                // Closing bars: there are KEY_DIR_SC_UP columns, each column's bar hugs its right
                // side, and the bar narrows by spd per tick, clamped at 0. A nonzero next_bg sets
                // the bar height instead of y_size.
                rate = (wh / KEY_DIR_SC_UP - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_spd));
                rate -= 2;
                if (rate < 0)
                {
                    rate = 0;
                }
                if (app.efe_draw_next_bg != 0)
                {
                    y_size = app.efe_draw_next_bg;
                }
                for (i = 0; i < KEY_DIR_SC_UP; i++)
                {
                    _fillRect(x_ofs + ((i * KEY_DIR_6) + KEY_DIR_6 - rate), y_ofs, rate, y_size);
                }
                app.map_rewrite_flg = 1;
            }
            break;

            case 3:
            {
                __setColor(app, 0);
                // Opening form of the bars: each starts at the left of its column, grows by spd
                // per tick, and is capped at the column width wh/KEY_DIR_SC_UP.
                rate = (((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_spd));
                rate += 2;
                if (rate > (wh / KEY_DIR_SC_UP))
                {
                    rate = (wh / KEY_DIR_SC_UP);
                }
                if (app.efe_draw_next_bg != 0)
                {
                    y_size = app.efe_draw_next_bg;
                }
                for (i = 0; i < KEY_DIR_SC_UP; i++)
                {
                    _fillRect(x_ofs + (i * KEY_DIR_6), y_ofs, rate, y_size);
                }
                app.map_rewrite_flg = 1;
            }
            break;

            case 5:
            {
                for (j = 0; j < KEY_DIR_18; j++)
                {
                    __setColor(app, 0);
                    // Leading edge of row j, starting from its random offset and moving by the
                    // speed set in efe_set. The stacked rectangles of widths 8, KEY_DIR_2,
                    // KEY_DIR_10 and KEY_DIR_18 form a pointed tip.
                    ht = ((app.efe_draw_slide_x[j] + 8 + (((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j]) / KEY_DIR_18)));
                    _fillRect(x_ofs + ht, j * KEY_DIR_6, 8, 2);
                    _fillRect(x_ofs + ht, (j * KEY_DIR_6) + 2, KEY_DIR_2, 3);
                    _fillRect(x_ofs + ht, (j * KEY_DIR_6) + 5, KEY_DIR_10, 3);
                    _fillRect(x_ofs + ht, (j * KEY_DIR_6) + 8, KEY_DIR_18, 4);
                    _fillRect(x_ofs + ht, (j * KEY_DIR_6) + KEY_DIR_SC_UP, KEY_DIR_10, 3);
                    _fillRect(x_ofs + ht, (j * KEY_DIR_6) + KEY_DIR_1, KEY_DIR_2, 3);
                    _fillRect(x_ofs + ht, (j * KEY_DIR_6) + KEY_DIR_4, 8, 2);
                    _fillRect(app.efe_draw_slide_x[j], x_ofs + (j * KEY_DIR_6), ((8 + (((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j]) / KEY_DIR_18))), KEY_DIR_6);
                }
            }
            break;

            case 4:
            {
                // Rows are 8 pixels tall here. The tip is built from one-pixel lines to the left
                // of ht, and everything from ht to the right edge is filled.
                for (j = 0; j < KEY_DIR_18; j++)
                {
                    __setColor(app, 0);
                    ht = ((app.efe_draw_slide_x[j] + (((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j]) / KEY_DIR_18)));
                    _fillRect(x_ofs + ht - 8, (j * 8), 8, 1);
                    _fillRect(x_ofs + ht - KEY_DIR_2, (j * 8) + 1, KEY_DIR_2, 1);
                    _fillRect(x_ofs + ht - KEY_DIR_10, (j * 8) + 2, KEY_DIR_10, 1);
                    _fillRect(x_ofs + ht - KEY_DIR_18, (j * 8) + 3, KEY_DIR_18, 1);
                    _fillRect(x_ofs + ht - KEY_DIR_10, (j * 8) + 4, KEY_DIR_10, 1);
                    _fillRect(x_ofs + ht - KEY_DIR_2, (j * 8) + 5, KEY_DIR_2, 1);
                    _fillRect(x_ofs + ht - 8, (j * 8) + 6, 8, 1);
                    // When ht passes wh the width would be negative, so it is clamped to 0.
                    _fillRect(x_ofs + ht, (j * 8), ((wh - ht) < 0 ? 0 : (wh - ht)), 8);
                }
            }
            break;

            case 6:
            {
                __setColor(app, 0);
                // Number of horizontal band pairs, drawn from the top and the bottom toward the
                // middle.
                cnt = ((screen_height + KEY_DIR_25) / KEY_DIR_26);
                for (i = 0; i < cnt; i++)
                {
                    // Band i appears only once progress+1 passes i, so bands start one tick apart.
                    if ((1 + app.efe_draw_st_time - app.efe_draw_time) <= i)
                    {
                        break;
                    }
                    // Band thickness grows by 2 per tick after it appears, up to KEY_DIR_6. For
                    // example, band 0 at progress 2 is 5 thick.
                    rate = (1 + ((1 + app.efe_draw_st_time - app.efe_draw_time - i - 1) * 2));
                    if (rate > KEY_DIR_6)
                    {
                        rate = KEY_DIR_6;
                    }
                    // All bands shift up by the progress count, capped at 14.
                    csc = (1 + app.efe_draw_st_time - app.efe_draw_time - 1);
                    if (csc > 14)
                    {
                        csc = 14;
                    }
                    _fillRect(x_ofs, (-screen_ofy + 14 + (i * KEY_DIR_6)) - csc, wh, rate);
                    _fillRect(x_ofs, (640 + screen_ofy - 6 - (i * KEY_DIR_6)) - csc, wh, rate);
                }
            }
            break;

            case 8:
            {
                __setColor(app, 0);
                // 7864320 is 120*65536, so the frame thickness is about time*120/st_time, going
                // from 120 down to 0. For example, st 60 and time 30 gives 131072*30/65536 = 60.
                // Edges are filled top and bottom, then left and right between them.
                rate = (app.efe_draw_time * (7864320 / app.efe_draw_st_time) / 65536);
                for (j = 0; j < 2; j++)
                {
                    _fillRect(x_ofs, 0, wh, rate);
                    _fillRect(x_ofs, 640 - rate, wh, rate);
                }
                for (j = 0; j < 2; j++)
                {
                    _fillRect(x_ofs, rate, rate, 640 - (rate * 2));
                    _fillRect(x_ofs + (wh - rate), rate, rate, 640 - (rate * 2));
                }
                app.map_rewrite_flg = 1;
            }
            break;

            case 9:
            {
                __setColor(app, 0);
                // The same frame driven by progress, growing from 0 to about 120 as progress
                // reaches st_time.
                rate = (((app.efe_draw_st_time - app.efe_draw_time) * (7864320 / app.efe_draw_st_time)) / 65536);
                for (j = 0; j < 2; j++)
                {
                    _fillRect(x_ofs, 0, wh, rate);
                    _fillRect(x_ofs, 640 - rate, wh, rate);
                }
                for (j = 0; j < 2; j++)
                {
                    _fillRect(x_ofs, rate, rate, 640 - (rate * 2));
                    _fillRect(x_ofs + (wh - rate), rate, rate, 640 - (rate * 2));
                }
                app.map_rewrite_flg = 1;
            }
            break;

            case 11:
            case 12:
            {
                __setColor(app, 0);
                // The flag picks the direction: KEY_DIR_SC_UP grows with progress, and the other
                // type shrinks with remaining time. Adding 1 keeps the first frame from being
                // empty.
                cnt = (app.efe_draw_flg != KEY_DIR_SC_UP ? app.efe_draw_time : (app.efe_draw_st_time - app.efe_draw_time));
                cnt++;
                // Edge sizes are the per-tick steps from efe_set times cnt, divided by 4096 to
                // undo the fixed-point shift.
                ht = ((int)((app.efe_para_fix[1] * cnt / 4096f)));
                rate = ((int)((app.efe_para_fix[3] * cnt / 4096f)));
                _fillRect(x_ofs, y_ofs, wh, ((int)((app.efe_para_fix[0] * cnt / 4096f))));
                _fillRect(x_ofs, y_size - ht, wh, ht);
                _fillRect(x_ofs, y_ofs, ((int)((app.efe_para_fix[2] * cnt / 4096f))), y_size);
                _fillRect(x_ofs + (wh - rate), y_ofs, rate, y_size);
            }
            break;

            case 13:
            case 14:
            {
                // Black alpha fade. The KEY_DIR_SC_DN type thins out as time runs down, and the
                // other thickens with progress. Because 255/st_time is truncated first, st_time 60
                // steps by 4 and peaks at 240.
                if (app.efe_draw_flg == KEY_DIR_SC_DN)
                {
                    ht = (255 / app.efe_draw_st_time * app.efe_draw_time);
                }
                else
                {
                    cnt = (app.efe_draw_st_time - app.efe_draw_time);
                    ht = (255 / app.efe_draw_st_time * cnt);
                    // Passing 255 requires (255/st_time)*cnt above 255. For example, st_time 10
                    // gives 25 per tick, so cnt 11 gives 275. On that cap the field speed counter
                    // is set, to 10 for type 14 and to 0 otherwise.
                    if (ht > 255)
                    {
                        ht = 255;
                        if (app.efe_draw_flg == 14)
                        {
                            Project3D.FieldManager.speed_max_cnt = 10;
                        }
                        else
                        {
                            Project3D.FieldManager.speed_max_cnt = 0;
                        }
                    }
                }
                // alpha_mode stays set only for this fill. It is reset to 0 before i3d_flush, so
                // later drawing is unaffected.
                shared_data.alpha_mode = 2;
                if (app.efe_draw_next_bg != 0)
                {
                    y_size = app.efe_draw_next_bg;
                }
                // The alpha is shifted in by KEY_DIR_10 over colour 0.
                fillRectRGB(x_ofs, y_ofs, wh, y_size, 0 | ((ht & 255) << KEY_DIR_10) , 0, 1);
                shared_data.alpha_mode = 0;
                i3d_flush(app);
            }
            break;

            case 15:
            case 16:
            {
                if (app.efe_draw_flg == KEY_DIR_1)
                {
                    // White alpha fade using alpha_mode 1, with the same step as the black fade:
                    // KEY_DIR_1 fades out with time, and the other type fades in with progress.
                    ht = (255 / app.efe_draw_st_time * app.efe_draw_time);
                }
                else
                {
                    cnt = (app.efe_draw_st_time - app.efe_draw_time);
                    ht = (255 / app.efe_draw_st_time * cnt);
                    if (ht > 255)
                    {
                        ht = 255;
                    }
                }
                shared_data.alpha_mode = 1;
                if (app.efe_draw_next_bg != 0)
                {
                    y_size = app.efe_draw_next_bg;
                }
                fillRectRGB(x_ofs, y_ofs, wh, y_size, 0xffffff | ((ht & 255) << KEY_DIR_10) , 0, 1);
                shared_data.alpha_mode = 0;
                i3d_flush(app);
            }
            break;

            case 17:
            case 18:
            {
                // The angle steps by the truncated 180/st_time per tick. For example, st 60 steps
                // by 3 to reach 180 at progress 60, while st 100 steps by 1 and stops at 100. The
                // sin_get value is scaled by spd and divided by 65536 to give the alpha.
                ht = ((180 / app.efe_draw_st_time) * (app.efe_draw_st_time - app.efe_draw_time));
                ht = (app.efe_draw_spd * sin_get(ht) / 65536);
                wk = 0;
                if (app.efe_draw_flg == KEY_DIR_3)
                {
                    shared_data.alpha_mode = 2;
                    // For KEY_DIR_3 the colour is taken from the low three bytes of
                    // efe_draw_next_bg, with alpha_mode 2; the other type flashes white with
                    // alpha_mode 1.
                    wk = ((app.efe_draw_next_bg & 255 & 255) | (((app.efe_draw_next_bg >> 8) & 255 & 255) << 8) | (((app.efe_draw_next_bg >> KEY_DIR_2) & 255 & 255) << KEY_DIR_2) | ((ht & 255) << KEY_DIR_10));
                }
                else
                {
                    shared_data.alpha_mode = 1;
                    wk = (0xffffff | ((ht & 255) << KEY_DIR_10));
                }
                fillRectRGB(x_ofs, y_ofs, wh, y_size, wk, 0, 1);
                shared_data.alpha_mode = 0;
                i3d_flush(app);
            }
            break;

            case 1:
            case 10:
            {
                y_size = screen_height;
                // Blinking fill with col_tbl[next_bg]. With spd 2 the test is (time/2)%4 < 2, so
                // times 0..3 fill and 4..7 do not. spd must be nonzero.
                if (((app.efe_draw_time / 2) % (app.efe_draw_spd * 2)) < 2)
                {
                    __setColor(app, col_tbl[app.efe_draw_next_bg]);
                    _fillRect(x_ofs, y_ofs, wh, y_size);
                }
                app.map_rewrite_flg = 1;
            }
            break;

            case 20:
            {
                __setColor(app, 0);
                // Even rows slide in from the left by (progress+1)*spd. Rows before KEY_DIR_2 use
                // pieces of +8, +4 and +0 width from top to bottom, and later rows reverse that
                // order.
                for (j = 0; j < KEY_DIR_18; j += 2)
                {
                    if (j < KEY_DIR_2)
                    {
                        _fillRect(app.efe_draw_slide_x[j], x_ofs + (j * KEY_DIR_6), ((((app.efe_draw_st_time - app.efe_draw_time) + 1) * app.efe_draw_slide_spd[j]) + 8), 7);
                        _fillRect(app.efe_draw_slide_x[j], x_ofs + (j * KEY_DIR_6) + 7, (((((app.efe_draw_st_time - app.efe_draw_time) + 1) * app.efe_draw_slide_spd[j]) + 4)), 7);
                        _fillRect(app.efe_draw_slide_x[j], x_ofs + (j * KEY_DIR_6) + 14, (((app.efe_draw_st_time - app.efe_draw_time) + 1) * app.efe_draw_slide_spd[j]), 6);
                    }
                    else
                    {
                        _fillRect(app.efe_draw_slide_x[j], x_ofs + (j * KEY_DIR_6), (((app.efe_draw_st_time - app.efe_draw_time) + 1) * app.efe_draw_slide_spd[j]), 6);
                        _fillRect(app.efe_draw_slide_x[j], x_ofs + (j * KEY_DIR_6) + 6, (((((app.efe_draw_st_time - app.efe_draw_time) + 1) * app.efe_draw_slide_spd[j]) + 4)), 7);
                        _fillRect(app.efe_draw_slide_x[j], x_ofs + (j * KEY_DIR_6) + KEY_DIR_SC_DN, (((((app.efe_draw_st_time - app.efe_draw_time) + 1) * app.efe_draw_slide_spd[j]) + 8)), 7);
                    }
                }
                // Odd rows mirror the even ones from the right edge. Their x is wh minus the start
                // offset minus the same widths.
                for (j = 1; j < KEY_DIR_18; j += 2)
                {
                    if (j < KEY_DIR_2)
                    {
                        _fillRect(x_ofs + (wh + (app.efe_draw_slide_x[j] * -1)) - (((((app.efe_draw_st_time - app.efe_draw_time) + 1) * app.efe_draw_slide_spd[j]) + 8)), j * KEY_DIR_6, (((app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[j]) + 8), 7);
                        _fillRect(x_ofs + (wh + (app.efe_draw_slide_x[j] * -1)) - (((((app.efe_draw_st_time - app.efe_draw_time) + 1) * app.efe_draw_slide_spd[j]) + 4)), (j * KEY_DIR_6) + 7, (((((app.efe_draw_st_time - app.efe_draw_time) + 1) * app.efe_draw_slide_spd[j]) + 4)), 7);
                        _fillRect(x_ofs + (wh + (app.efe_draw_slide_x[j] * -1)) - (((app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[j])), (j * KEY_DIR_6) + 14, (((app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[j])), 6);
                    }
                    else
                    {
                        _fillRect(x_ofs + (wh + (app.efe_draw_slide_x[j] * -1)) - (((app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[j])), j * KEY_DIR_6, (((app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[j])), 6);
                        _fillRect(x_ofs + (wh + (app.efe_draw_slide_x[j] * -1)) - (((((app.efe_draw_st_time - app.efe_draw_time) + 1) * app.efe_draw_slide_spd[j]) + 4)), (j * KEY_DIR_6) + 6, (((((app.efe_draw_st_time - app.efe_draw_time) + 1) * app.efe_draw_slide_spd[j]) + 4)), 7);
                        _fillRect(x_ofs + (wh + (app.efe_draw_slide_x[j] * -1)) - (((((app.efe_draw_st_time - app.efe_draw_time) + 1) * app.efe_draw_slide_spd[j]) + 8)), (j * KEY_DIR_6) + KEY_DIR_SC_DN, (((((app.efe_draw_st_time - app.efe_draw_time) + 1) * app.efe_draw_slide_spd[j]) + 8)), 7);
                    }
                }
            }
            break;

            case 19:
            {
                __setColor(app, 0);
                for (j = 0; j < KEY_DIR_18; j += 2)
                {
                    if (j < KEY_DIR_2)
                    {
                        // Closing-out form: even rows shrink from wh+KEY_ALL_WORK_IDX by
                        // progress*spd, keeping the same stepped widths.
                        _fillRect(x_ofs + app.efe_draw_slide_x[j], j * KEY_DIR_6, (((wh + KEY_ALL_WORK_IDX) - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j]) + 8)), 7);
                        _fillRect(x_ofs + app.efe_draw_slide_x[j], (j * KEY_DIR_6) + 7, (((wh + KEY_ALL_WORK_IDX) - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j]) + 4)), 7);
                        _fillRect(x_ofs + app.efe_draw_slide_x[j], (j * KEY_DIR_6) + 14, (((wh + KEY_ALL_WORK_IDX) - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j]))), 6);
                    }
                    else
                    {
                        _fillRect(x_ofs + app.efe_draw_slide_x[j], j * KEY_DIR_6, (((wh + KEY_ALL_WORK_IDX) - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j]))), 6);
                        _fillRect(x_ofs + app.efe_draw_slide_x[j], (j * KEY_DIR_6) + 6, (((wh + KEY_ALL_WORK_IDX) - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j]) + 4)), 7);
                        _fillRect(x_ofs + app.efe_draw_slide_x[j], (j * KEY_DIR_6) + KEY_DIR_SC_DN, (((wh + KEY_ALL_WORK_IDX) - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j]) + 8)), 7);
                    }
                }
                for (j = 1; j < KEY_DIR_18; j += 2)
                {
                    if (j < KEY_DIR_2)
                    {
                        // Odd rows start further right as progress grows. Their widths are 1080
                        // minus the distance moved, so they retreat off the right side.
                        _fillRect(x_ofs - KEY_ALL_WORK_IDX + (app.efe_draw_slide_x[j] * -1) + ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j]), j * KEY_DIR_6, (1080 - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j])), 7);
                        _fillRect(x_ofs - KEY_ALL_WORK_IDX + (app.efe_draw_slide_x[j] * -1) + ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j]) + 4, (j * KEY_DIR_6) + 7, (1080 - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j]) - 4), 7);
                        _fillRect(x_ofs - KEY_ALL_WORK_IDX + (app.efe_draw_slide_x[j] * -1) + ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j]) + 8, (j * KEY_DIR_6) + 14, (1080 - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j]) - 8), 6);
                    }
                    else
                    {
                        _fillRect(x_ofs - KEY_ALL_WORK_IDX + (app.efe_draw_slide_x[j] * -1) + ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j]) + 8, j * KEY_DIR_6, (1080 - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j]) - 8), 6);
                        _fillRect(x_ofs - KEY_ALL_WORK_IDX + (app.efe_draw_slide_x[j] * -1) + ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j]) + 4, (j * KEY_DIR_6) + 6, (1080 - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j]) - 4), 7);
                        _fillRect(x_ofs - KEY_ALL_WORK_IDX + (app.efe_draw_slide_x[j] * -1) + ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j]), (j * KEY_DIR_6) + KEY_DIR_SC_DN, (1080 - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j])), 7);
                    }
                }
            }
            break;

            case 21:
            {
                // Rebuilds the zoom from the 16.16 start value and step stored by efe_set.
                layer_zoom[1] = ((float)(app.efe_para_fix[0]) / 65536f) + ((float)(app.efe_draw_next_bg) / 65536f) * (app.efe_draw_st_time - app.efe_draw_time);
                // Camera zoom is 120 - 60*zoom. For example, zoom 1.0 gives 60 and zoom 1.5 gives
                // 30.
                Project3D.FieldManager.SetCameraZoom(60f - (60f * layer_zoom[1] - 60f));
            }
            break;

            case 22:
            {
                // Progress is halved, so each animation frame lasts two ticks. Frames 0..7 play at
                // cnt 3..10, and from cnt 11 the whole 960 by 640 area is black.
                cnt = ((app.efe_draw_st_time - app.efe_draw_time) / 2);
                if (cnt >= 3 && cnt < 11)
                {
                    cnt -= 3;
                    // Frames alternate columns of the sheet and go down a row every two frames.
                    // For example, cnt 5 becomes frame 2 at column 0, row y 128. The frame is
                    // scaled to cover the effect area.
                    SprReqSubF(shared_data.all_img[KEY_DIR_25], x_ofs, y_ofs, ((cnt % 2) * SYS_KEY_BUTTON_ON), ((cnt / 2) * 128), SYS_KEY_BUTTON_ON, 128, 0, 0, ((wh + 2) / 256f), ((y_size + 2) / 128f), 0, (-1), 0, 100, 100);
                }
                else if (cnt >= 11)
                {
                    __setColor(app, 0);
                    _fillRect(0, 0, 960, 640);
                }
            }
            break;
        }
    }
    /// <summary>
    /// Advances the main effect and then the fade-slot effect through disp_efe_ctrl_sub. Returns
    /// true when either call returns true.
    /// </summary>
    bool disp_efe_ctrl(gameSystem.GameLib app)
    {
        int work_flg;
        int work_st;
        int work_time;
        bool rc_init = false;
        bool rc = false;
        // The main effect is always processed before the fade slot is swapped in.
        rc_init = disp_efe_ctrl_sub(app);
        if (app.efe_fade_draw_flg != 0)
        {
            // A fade flag with bit 128 set is cleared without being processed.
            if ((app.efe_fade_draw_flg & 128) != 0)
            {
                app.efe_fade_draw_flg = 0;
            }
            else
            {
                // Only the flag and the two times are swapped, unlike efe_fade, so
                // efe_draw_next_bg keeps the main effect's value during this call.
                work_flg = app.efe_draw_flg;
                work_st = app.efe_draw_st_time;
                work_time = app.efe_draw_time;
                app.efe_draw_flg = app.efe_fade_draw_flg;
                app.efe_draw_st_time = app.efe_fade_draw_st_time;
                app.efe_draw_time = app.efe_fade_draw_time;
                rc = disp_efe_ctrl_sub(app);
                app.efe_fade_draw_st_time = app.efe_draw_st_time;
                app.efe_fade_draw_time = app.efe_draw_time;
                app.efe_fade_draw_flg = app.efe_draw_flg;
                app.efe_draw_flg = work_flg;
                app.efe_draw_st_time = work_st;
                app.efe_draw_time = work_time;
            }
        }
        // Both results are kept so that a true from either slot is reported.
        if (rc_init || rc)
        {
            return true;
        }
        return false;
    }
}
