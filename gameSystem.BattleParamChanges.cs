/*
 * Handles battle status for one combatant index at a time. It draws the combatant's ailment and
 * stat-change icons, checks whether the current skill or item may target it, applies capped stat
 * buffs and debuffs, runs the per-slot duration counters and reorders the action queue. Durations
 * live in three parallel per-character arrays indexed by slot number: btl_chr_stat_counter,
 * btl_stat_chk_start_cnt and btl_stat_chk_max_cnt. stat_counter_set writes them when
 * para_chg_dat_set or rand_ijyou_set lands an effect, and stat_counter_reset later advances the
 * counter and randomly clears the status once it passes the start count. para_chg_dat_set reports
 * success through app.attack_hit_flg, which rand_ijyou_set also reads after each btl_status_set
 * call.
 */
using System;

public partial class gameSystem
{
    // agl, str, def, mnd: the up and down bits para_chg_dat_set keeps, and their icons
    Int32[] stat_up_flg_list = new Int32[]{ 1, 2, 4, 8 };
    Int32[] stat_down_flg_list = new Int32[]{ 16, 32, 64, 128 };
    /// <summary>
    /// Drawn over the animated up or down frame in btl_stat_ptn_draw's second pass; positions match
    /// the two flag lists above.
    /// </summary>
    Int32[] stat_icon_list = new Int32[]{ 164, 165, 166, 167 };
    // icon of each stat_darw_list ailment
    Int16[] stat_darw_icon_tbl = new Int16[]{ 168, 169, 170, 171, 172, 173, 174, 175, 176, 177, 178, 179 };

    /// <summary>
    /// Draws idx's ailment icons in one row, paging four at a time on a timer, then its stat-change
    /// icons from the original x, paging two at a time. stat is a bitmask tested against
    /// stat_darw_list and the up/down lists. Returns the ailment icons drawn this frame plus every
    /// stat with an up or down bit, or 0 during the blank phase of the page cycle.
    /// </summary>
    private Int32 btl_stat_ptn_draw(GameLib app, Int32 idx, Int32 x, Int32 y, Int32 stat)
    {
        Int32 idu, ids, ii, ill, aad3, stat_grp_max, icon_num, ofs;
        Int32 y_add = 0;
        // Ailment icons per page.
        Int32 max_wk = 4;
        Int32 wx, stat_cnt;
        Int32 stat_all_cnt = 0;
        Int32 is_low;

        stat_cnt = 0;
        // ids sets paging for the two-per-page stat-change pass and ill for the four-per-page
        // ailment pass; neither decides which icons are drawn.
        ids = st_icon_draw_num_get(app, stat, 0);
        ill = st_icon_draw_num_get(app, stat, 1);
        // Flag 0x28000000 adds one to ids, which can push the stat-change row onto a second page
        // or lengthen the page cycle.
        if ((app.btl_chr_flg[idx] & 0x28000000) != 0)
        {
            ids += 1;
        }
        // The per-character count from st_icon_draw_num_get_ex joins ill before paging is worked
        // out.
        ill += st_icon_draw_num_get_ex(app, idx);
        // Spacing along x between ailment icons.
        ii = KEY_DIR_8;
        aad3 = 0;
        wx = x;
        is_low = 0;
        // Players and enemies both shift x left by KEY_DIR_SHARP plus KEY_DIR_SC_UP per icon on
        // the page, with the icon count capped at max_wk.
        if (idx < app.btl_ply_max)
        {
            icon_num = ill;
            if (icon_num > max_wk)
            {
                icon_num = max_wk;
            }
            x = x - KEY_DIR_SHARP - (icon_num * KEY_DIR_SC_UP);
        }
        else
        {
            icon_num = ill;
            if (icon_num > max_wk)
            {
                icon_num = max_wk;
            }
            x = x - KEY_DIR_SHARP - (icon_num * KEY_DIR_SC_UP);
        }
        // Pages needed are ceil(ids/2) for stat changes against ceil(ill/4) for ailments; C#
        // truncates -1/n to 0, so a zero count still yields one page. When stat changes need more
        // pages, is_low lets every ailment icon draw on every page. Example: ill 6 and ids 1 give
        // 2 against 1, so stat_grp_max is 2.
        if (((ids - 1) / 2 + 1) > ((ill - 1) / max_wk + 1))
        {
            stat_grp_max = (ids - 1) / 2 + 1;
            is_low = 1;
        }
        else
        {
            stat_grp_max = (ill - 1) / max_wk + 1;
        }
        // The phase steps every KEY_DIR_16 ticks of sysTim through stat_grp_max pages plus one
        // blank slot, where nothing is drawn and 0 is returned. With stat_grp_max 2, phases 0 and
        // 1 show ailments 0-3 and 4-7 and phase 2 is blank.
        idu = (app.sysTim / KEY_DIR_16) % (stat_grp_max + 1);
        if (idu >= stat_grp_max)
        {
            return 0;
        }
        // stat_darw_icon_tbl is indexed in step with stat_darw_list, so it needs an entry for
        // every list position. stat_cnt counts every set ailment; aad3 counts only drawn ones and
        // sets their x position.
        for (ill = 0; ill < stat_darw_list.Length; ++ill)
        {
            if ((stat & stat_darw_list[ill]) != 0)
            {
                // An icon draws only when its running index falls on the current page (page 1
                // takes indices 4-7), or on every page when is_low is set. It is counted either
                // way, so later icons keep their page.
                if (((stat_cnt >= (idu * max_wk)) && (stat_cnt < ((idu + 1) * max_wk))) || (is_low != 0))
                {
                    draw_ptn_sub(app, stat_darw_icon_tbl[ill], x + (aad3 * ii), y, 100, 100, 0);
                    ++aad3;
                }
                ++stat_cnt;
            }
        }
        ofs = 0;
        // Each block below adds one flag-driven icon using the same page window, so the order of
        // the blocks is their order on screen and in paging.
        if ((app.btl_chr_flg[idx] & 0x40400000) != 0)
        {
            if (((stat_cnt >= (idu * max_wk)) && (stat_cnt < ((idu + 1) * max_wk))) || (is_low != 0))
            {
                draw_ptn_sub(app, 131, x + (aad3 * ii), y + y_add, 100, 100, 0);
                ++aad3;
            }
            ++stat_cnt;
        }
        // Only one of this pair draws: this test wins with pattern 144, and the else branch is
        // tried only when it fails.
        if (((app.btl_chr_flg[idx] & 0x4000) != 0) || ((app.btl_chr_flg2[idx] & 0x4100008) != 0))
        {
            if (((stat_cnt >= (idu * max_wk)) && (stat_cnt < ((idu + 1) * max_wk))) || (is_low != 0))
            {
                draw_ptn_sub(app, 144, x + (aad3 * ii), y + y_add, 100, 100, 0);
                ++aad3;
            }
            ++stat_cnt;
        }
        else
            if (((app.btl_chr_flg[idx] & 0x2000) != 0) || ((app.btl_chr_flg2[idx] & 0x14010) != 0))
        {
            if (((stat_cnt >= (idu * max_wk)) && (stat_cnt < ((idu + 1) * max_wk))) || (is_low != 0))
            {
                // Within the else branch, flg2 bit 0x10000 swaps pattern 143 for 144.
                if ((app.btl_chr_flg2[idx] & 0x10000) != 0)
                {
                    draw_ptn_sub(app, 144, x + (aad3 * ii), y + y_add, 100, 100, 0);
                }
                else
                {
                    draw_ptn_sub(app, 143, x + (aad3 * ii), y + y_add, 100, 100, 0);
                }
                ++aad3;
            }
            ++stat_cnt;
        }
        if ((app.btl_chr_flg3[idx] & 0x4000000) != 0)
        {
            if (((stat_cnt >= (idu * max_wk)) && (stat_cnt < ((idu + 1) * max_wk))) || (is_low != 0))
            {
                draw_ptn_sub(app, 144, x + (aad3 * ii), y + y_add, 100, 100, 0);
                ++aad3;
            }
            ++stat_cnt;
        }
        if ((app.btl_chr_flg3[idx] & 0x8000000) != 0)
        {
            if (((stat_cnt >= (idu * max_wk)) && (stat_cnt < ((idu + 1) * max_wk))) || (is_low != 0))
            {
                draw_ptn_sub(app, 143, x + (aad3 * ii), y + y_add, 100, 100, 0);
                ++aad3;
            }
            ++stat_cnt;
        }
        if (((app.btl_chr_flg[idx] & 0x2000000) != 0) || ((app.btl_chr_flg3[idx] & KEY_DIR_6) != 0))
        {
            if (((stat_cnt >= (idu * max_wk)) && (stat_cnt < ((idu + 1) * max_wk))) || (is_low != 0))
            {
                draw_ptn_sub(app, 142, x + (aad3 * ii), y + y_add, 100, 100, 0);
                ++aad3;
            }
            ++stat_cnt;
        }
        if ((app.btl_chr_flg3[idx] & 0xC00) != 0)
        {
            if (((stat_cnt >= (idu * max_wk)) && (stat_cnt < ((idu + 1) * max_wk))) || (is_low != 0))
            {
                draw_ptn_sub(app, 150, x + (aad3 * ii), y + y_add, 100, 100, 0);
                ++aad3;
            }
            ++stat_cnt;
        }
        if ((app.btl_chr_flg2[idx] & 0x2000) != 0)
        {
            if (((stat_cnt >= (idu * max_wk)) && (stat_cnt < ((idu + 1) * max_wk))) || (is_low != 0))
            {
                draw_ptn_sub(app, 149, x + (aad3 * ii), y + y_add, 100, 100, 0);
                ++aad3;
            }
            ++stat_cnt;
        }
        if (((app.btl_chr_flg[idx] & 0x800000) != 0) || ((app.btl_chr_flg3[idx] & 0x3800000) != 0))
        {
            if (((stat_cnt >= (idu * max_wk)) && (stat_cnt < ((idu + 1) * max_wk))) || (is_low != 0))
            {
                draw_ptn_sub(app, 146, x + (aad3 * ii), y + y_add, 100, 100, 0);
                ++aad3;
            }
            ++stat_cnt;
        }
        if ((app.btl_chr_flg2[idx] & 0x20000000) != 0)
        {
            if (((stat_cnt >= (idu * max_wk)) && (stat_cnt < ((idu + 1) * max_wk))) || (is_low != 0))
            {
                draw_ptn_sub(app, 145, x + (aad3 * ii), y + y_add, 100, 100, 0);
                ++aad3;
            }
            ++stat_cnt;
        }
        if ((app.btl_chr_flg3[idx] & 0x20000) != 0)
        {
            if (((stat_cnt >= (idu * max_wk)) && (stat_cnt < ((idu + 1) * max_wk))) || (is_low != 0))
            {
                draw_ptn_sub(app, 148, x + (aad3 * ii), y + y_add, 100, 100, 0);
                ++aad3;
            }
            ++stat_cnt;
        }
        if ((app.btl_chr_flg3[idx] & 0x1) != 0)
        {
            if (((stat_cnt >= (idu * max_wk)) && (stat_cnt < ((idu + 1) * max_wk))) || (is_low != 0))
            {
                draw_ptn_sub(app, 144, x + (aad3 * ii), y + y_add, 100, 100, 0);
                ++aad3;
            }
            ++stat_cnt;
        }

        // Draws a white number instead of an icon: slot KEY_DIR_2's max count minus its running
        // counter, the steps left before the max that stat_counter_reset uses. The font goes to
        // KEY_DIR_6 for the number and back to KEY_DIR_10 afterwards, so later text keeps that
        // size.
        if (((app.btl_chr_flg[idx] & 0x4000000) != 0))
        {
            if (((stat_cnt >= (idu * max_wk)) && (stat_cnt < ((idu + 1) * max_wk))) || (is_low != 0))
            {
                __setColor(app, 0xffffff);
                setFont(0, KEY_DIR_6);
                drawString_sub(app, "" + (app.btl_stat_chk_max_cnt[idx][KEY_DIR_2] - app.btl_chr_stat_counter[idx][KEY_DIR_2]),
                    (x + (aad3 * ii) + 2), (y + y_add), 0);
                setFont(0, KEY_DIR_10);
                ++aad3;
            }
            ++stat_cnt;
        }

        // Only ailment icons actually drawn on this page count toward the return value; aad3 and x
        // are then reset so the stat-change row starts at the original x.
        stat_all_cnt += aad3;
        aad3 = 0;
        x = wx;
        // Second pass over the four stats, where a stat with either bit set takes one slot and two
        // fit on a page. When ids is above 2, page 1 shows while sysTim % 60 >= KEY_DIR_16 and
        // page 0 otherwise. With three stats changed, page 0 holds the first two and page 1 the
        // third.
        for (ill = 0; ill < 4; ++ill)
        {
            if ((stat & (stat_up_flg_list[ill] | stat_down_flg_list[ill])) != 0)
            {
                idu = 0;
                if (ids > 2)
                {
                    if ((app.sysTim % 60) >= KEY_DIR_16)
                    {
                        idu = 1;
                    }
                }
                if (((aad3 >= (idu * 2)) && (aad3 < ((idu + 1) * 2))))
                {
                    // The background frame changes every 5 ticks over three patterns: 158-160 for
                    // an up bit, or 161-163 when the down bit is set, which wins if both are set.
                    // The stat icon is drawn on top at the same spot, spaced KEY_DIR_16 apart by
                    // ofs, which counts only drawn icons.
                    wx = 158 + ((app.sysTim / 5) % 3);
                    if ((stat & stat_down_flg_list[ill]) != 0)
                    {
                        wx = 161 + ((app.sysTim / 5) % 3);
                    }
                    draw_ptn_sub(app, wx, x + (ofs * KEY_DIR_16), y, 100, 100, 0);
                    draw_ptn_sub(app, stat_icon_list[ill], x + (ofs * KEY_DIR_16), y, 100, 100, 0);
                    ++ofs;
                }
                ++aad3;
            }
        }
        // Here aad3 counts every stat with a bit set, drawn or not, unlike the ailment count
        // above.
        stat_all_cnt += aad3;
        return stat_all_cnt;
    }

    /// <summary>
    /// Returns 1 when idx passes every targeting rule for skill_data_tbl row skillIdxSta or the
    /// chosen item, else 0. The outer test takes living characters for ordinary skills, except
    /// kibako_idx while kibako_open_flg is set. It takes fallen ones when column 8 is KEY_DIR_11,
    /// anyone when column 8 is 95, and anyone when btl_com_dat is 3 and the item's column 2 is
    /// KEY_DIR_31 or 79. have_item_list is indexed only when btl_com_dat is 3.
    /// </summary>
    private Int32 zen_tag_chk(GameLib app, Int32 idx)
    {
        Int32 cnt = 0;
        if (((app.btl_chr_hp[idx] > 0) && (!app.kibako_open_flg || app.kibako_idx != idx) && skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_11) ||
            ((app.btl_chr_hp[idx] <= 0 && skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_11) ||
            (skill_data_tbl[app.skillIdxSta][8] == 95 || (app.btl_com_dat == 3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_31 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 79)))))
        {
            // Column 11 of -106 rules out the character at the front of the action queue,
            // btl_act_que_tbl[0]; a set 0x1000000 flag rules idx out for any skill.
            if (skill_data_tbl[app.skillIdxSta][11] != -106 || idx != app.btl_act_que_tbl[0])
            {
                if ((app.btl_chr_flg[idx] & 0x1000000) == 0)
                {
                    // Column KEY_DIR_SC_UP of -110 accepts enemies (idx >= btl_ply_max), but
                    // accepts a player only when scr_hensu[269 + idx] is nonzero.
                    if (skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] != -110 || idx >= app.btl_ply_max || app.scr_hensu[269 + idx] != 0)
                    {
                        // With flag 0x80000 set, idx is rejected for skills whose column 2 is 10
                        // or 11 or whose column 3 is 14 or KEY_DIR_1.
                        if (((app.btl_chr_flg[idx] & 0x80000) == 0) || ((skill_data_tbl[app.skillIdxSta][2] != 11 && skill_data_tbl[app.skillIdxSta][2] != 10) &&
                            (skill_data_tbl[app.skillIdxSta][3] != 14 && skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_1)))
                        {
                            // Rows from 156 up skip the last rule. Below 156, skills with the
                            // listed column 3 values (or column 2 of 1 or 2 with column 3
                            // KEY_DIR_SC_UP) cannot pick the front-of-queue character unless
                            // column 2 is 11.
                            if (app.skillIdxSta < 156)
                            {
                                if (skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_SC_DN || skill_data_tbl[app.skillIdxSta][3] == 11 || skill_data_tbl[app.skillIdxSta][3] == 8 ||
                                    skill_data_tbl[app.skillIdxSta][3] == 6 || (skill_data_tbl[app.skillIdxSta][2] == 2 && skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_SC_UP) ||
                                    (skill_data_tbl[app.skillIdxSta][2] == 1 && skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_SC_UP))
                                {
                                    if (skill_data_tbl[app.skillIdxSta][2] == 11 || idx != app.btl_act_que_tbl[0])
                                    {
                                        cnt = 1;
                                    }
                                }
                                else
                                {
                                    cnt = 1;
                                }
                            }
                            else
                            {
                                cnt = 1;
                            }
                        }
                    }
                }
            }
        }
        return cnt;
    }

    /// <summary>
    /// Advances idx's counter in slot cnt_flg and, once it reaches the start count, rolls to end
    /// the status; the keep chance falls linearly until the max count. On success it clears the
    /// status by mode (mode 0 through btl_statu_reset, modes 1-3 by removing stat_flg from
    /// btl_chr_flg, flg2 or flg3), zeroes the slot and returns 1. Any other mode clears nothing but
    /// still zeroes the slot and returns 1.
    /// </summary>
    private Int32 stat_counter_reset(GameLib app, Int32 idx, Int32 cnt_flg, Int32 stat_flg, Int32 mode)
    {
        Int32 num, ii;
        Int32 cnt = 0;

        num = -1;
        // A max count of 99 keeps the counter from advancing.
        if (app.btl_stat_chk_max_cnt[idx][cnt_flg] != 99)
        {
            app.btl_chr_stat_counter[idx][cnt_flg]++;
        }
        if (app.btl_chr_stat_counter[idx][cnt_flg] >= app.btl_stat_chk_start_cnt[idx][cnt_flg])
        {
            // ii is the drop in keep chance per step, 100 over the steps from start to max, and
            // needs max >= start to stay positive. num is the percent chance to keep the status.
            // Example with start 2 and max 4: ii is 33, so counter 2 gives num 67, 3 gives 34 and
            // 4 gives 1.
            ii = 100 / (app.btl_stat_chk_max_cnt[idx][cnt_flg] - app.btl_stat_chk_start_cnt[idx][cnt_flg] + 1);
            num = 100 - ((app.btl_chr_stat_counter[idx][cnt_flg] + 1 - app.btl_stat_chk_start_cnt[idx][cnt_flg]) * ii);
            // The roll srnd % 100 + 1 is at most 100, so a keep chance lifted to 100 can never be
            // beaten.
            if (num >= 95)
            {
                num = 100;
            }
        }
        if (num != -1)
        {
            // The status ends when the roll beats the keep chance: num 67 ends it on rolls 68-100,
            // 33 times in 100.
            if ((srnd(app) % 100 + 1) > num)
            {
                if (mode == 0)
                {
                    btl_statu_reset(app, idx, stat_flg);
                }
                else if (mode == 1)
                {
                    app.btl_chr_flg[idx] &= ~stat_flg;
                }
                else if (mode == 2)
                {
                    app.btl_chr_flg2[idx] &= ~stat_flg;
                }
                else if (mode == 3)
                {
                    app.btl_chr_flg3[idx] &= ~stat_flg;
                }
                // Zero start and max survive stat_counter_set's enemy overrides, which replace
                // only nonzero times.
                stat_counter_set(app, idx, cnt_flg, 0, 0);
                cnt = 1;
            }
        }
        return cnt;
    }

    /// <summary>
    /// Returns 0 for every app and idx.
    /// </summary>
    private Int32 fusegu_chk(GameLib app, Int32 idx)
    {
        Int32 cnt = 1;
        cnt = 0;
        return cnt;
    }

    /// <summary>
    /// Returns 1 when a living idx has a row among the first dam_req_idx_max of req_dam_tbl whose
    /// column 0 is idx, column 3 is not -1, column 4 is 0 and whose req_dam_tbl_num is negative.
    /// Otherwise it returns 0, and it always returns 0 when hp is 0 or less.
    /// </summary>
    private Int32 dam_draw_now_chk(GameLib app, Int32 idx, Int32 mode)
    {
        Int32 ii;
        Int32 cnt = 0;
        if (app.btl_chr_hp[idx] <= 0)
        {
            return 0;
        }
        for (ii = 0; ii < app.dam_req_idx_max; ii++)
        {
            if (app.req_dam_tbl[ii][0] == idx && app.req_dam_tbl[ii][3] != -1 && app.req_dam_tbl[ii][4] == 0 && app.req_dam_tbl_num[ii] < 0)
            {
                cnt = 1;
                break;
            }
        }
        return cnt;
    }

    /// <summary>
    /// Restarts slot cnt_idx for idx: the counter goes to 0 and the start and max counts take the
    /// given times, cast to SByte, so they must fit -128..127. Players keep the times as passed.
    /// For enemies, nonzero times are replaced by fixed values, and a time of 0 always stays 0.
    /// </summary>
    private void stat_counter_set(GameLib app, Int32 idx, Int32 cnt_idx, Int32 chk_start_time, Int32 chk_end_time)
    {
        if (idx >= app.btl_ply_max)
        {
            // For slots up to 6 and KEY_DIR_ANA_ALL3, a skill row with column 8 of 104 and column
            // KEY_DIR_SC_UP of 200 gives 4. Otherwise the time is 2 while btl_esc_flg is false, or
            // 3 when it is true and flg2 bit 0x400000 is set; with neither, the times pass
            // through.
            if (cnt_idx <= 6 || cnt_idx == KEY_DIR_ANA_ALL3)
            {
                if (skill_data_tbl[app.skillIdxSta][8] == 104 && skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] == 200)
                {
                    if (chk_start_time != 0)
                    {
                        chk_start_time = 4;
                    }
                    if (chk_end_time != 0)
                    {
                        chk_end_time = 4;
                    }
                }
                else if (!app.btl_esc_flg)
                {
                    if (chk_start_time != 0)
                    {
                        chk_start_time = 2;
                    }
                    if (chk_end_time != 0)
                    {
                        chk_end_time = 2;
                    }
                }
                else if ((app.btl_chr_flg2[idx] & 0x400000) != 0)
                {
                    if (chk_start_time != 0)
                    {
                        chk_start_time = 3;
                    }
                    if (chk_end_time != 0)
                    {
                        chk_end_time = 3;
                    }
                }
            }
            // Runs after the block above and overrides it for slots 1, 2, 4 and KEY_DIR_24 when
            // the enemy has size 2 or flg2 bit 0x400000. Example: a size-2 enemy with btl_esc_flg
            // false, slot 1 and times (5, 5) gets (2, 2) from the first block, then (2, 4) here.
            if (app.btl_chr_size[idx] == 2 || (app.btl_chr_flg2[idx] & 0x400000) != 0)
            {
                if (cnt_idx == 1)
                {
                    if (chk_start_time != 0)
                    {
                        chk_start_time = 2;
                    }
                    if (chk_end_time != 0)
                    {
                        chk_end_time = 4;
                    }
                }
                else if (cnt_idx == 2)
                {
                    if (chk_start_time != 0)
                    {
                        chk_start_time = 2;
                    }
                    if (chk_end_time != 0)
                    {
                        chk_end_time = 3;
                    }
                }
                else if (cnt_idx == 4)
                {
                    if (chk_start_time != 0)
                    {
                        chk_start_time = 2;
                    }
                    if (chk_end_time != 0)
                    {
                        chk_end_time = 3;
                    }
                }
                else if (cnt_idx == KEY_DIR_24)
                {
                    if (chk_start_time != 0)
                    {
                        chk_start_time = 2;
                    }
                    if (chk_end_time != 0)
                    {
                        chk_end_time = 2;
                    }
                }
            }
        }
        // The counter restarts on every call, so re-applying a status resets its progress even
        // with the same times.
        app.btl_chr_stat_counter[idx][cnt_idx] = 0;
        app.btl_stat_chk_start_cnt[idx][cnt_idx] = (SByte)chk_start_time;
        app.btl_stat_chk_max_cnt[idx][cnt_idx] = (SByte)chk_end_time;
    }

    /// <summary>
    /// Applies a stat change to idx. Modes 0-3 raise agl, str, def or mnd by chg_num up to the cap
    /// max; modes 4-7 lower them by a negative chg_num down to the floor max. On success it
    /// refreshes the up/down bits, restarts the stat's counter slot (10 agl, 8 str, 9 def, 11 mnd),
    /// sets attack_hit_flg and calls dam_draw_req with d_flg and wait. With miss_flg, a lowering
    /// mode that does not land still gets a zero-flag draw.
    /// </summary>
    private void para_chg_dat_set(GameLib app, Int32 idx, Int32 chg_num, Int32 wait, Int32 mode, Int32 s_tim, Int32 e_tim, Int32 d_flg, Int32 max, Int32 miss_flg)
    {
        Int32 chg_cnt = 1;
        Int32 skl_num = 1;
        // Cleared first, so callers see false whenever the change is blocked or idx has
        // btl_chr_def of -1.
        app.attack_hit_flg = false;
        chg_num *= skl_num;
        max *= skl_num;
        // soubi_kouka_chk with KEY_DIR_ALL blocks every change. A negative chg_num is blocked by
        // soubi_kouka_chk 60 or 200, flg3 & SYS_KEY_BUTTON_ON, or flg bit 0x1. Mode 4 alone is
        // also blocked by flg 0x28000000.
        if (soubi_kouka_chk(app, idx, KEY_DIR_ALL) != 0)
        {
            chg_cnt = 0;
        }
        else
        {
            if ((soubi_kouka_chk(app, idx, 60) != 0 || soubi_kouka_chk(app, idx, 200) != 0 ||
            (app.btl_chr_flg3[idx] & SYS_KEY_BUTTON_ON) != 0 || (app.btl_chr_flg[idx] & 0x1) != 0) && chg_num < 0)
            {
                chg_cnt = 0;
            }
            else
            {
                if (mode == 4 && (app.btl_chr_flg[idx] & 0x28000000) != 0)
                {
                    chg_cnt = 0;
                }
            }
        }
        // A btl_chr_def of -1 rejects every mode, the same as a block.
        if (app.btl_chr_def[idx] != -1 && chg_cnt != 0)
        {
            switch (mode)
            {
                case 0:
                    // Clamps so the result never passes max: agl 3, chg 4 and max 5 give chg 4 -
                    // (3 + 4 - 5) = 2 and agl 5. If agl already sits at or above max, chg drops to
                    // 0 or below and the else branch runs.
                    if ((app.btl_chr_add_agl[idx] + chg_num) > max)
                    {
                        chg_num -= (app.btl_chr_add_agl[idx] + chg_num - max);
                    }
                    if (chg_num > 0)
                    {
                        app.btl_chr_add_agl[idx] += (Int16)chg_num;
                        app.attack_hit_flg = true;
                        // The bits follow the sign of the total, not of the change: positive
                        // passes 0 for up bit 1 and 1 for down bit 16, negative the reverse, and
                        // zero passes 1 for both.
                        if (app.btl_chr_add_agl[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 1, 0);
                            btl_stat_flg_set(app, idx, 16, 1);
                        }
                        else if (app.btl_chr_add_agl[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 1, 1);
                            btl_stat_flg_set(app, idx, 16, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 1, 1);
                            btl_stat_flg_set(app, idx, 16, 1);
                        }
                        stat_counter_set(app, idx, 10, s_tim, e_tim);
                    }
                    else
                    {
                        // A change fully absorbed by the cap still counts as a hit and restarts
                        // slot 10, so the existing bonus gets a fresh duration.
                        app.attack_hit_flg = true;
                        stat_counter_set(app, idx, 10, s_tim, e_tim);
                    }
                    break;
                // Cases 1-3 repeat case 0 for str (bits 2/32, slot 8), def (bit 4 and
                // USER_KEY_BUTTON_MAX, slot 9) and mnd (bits 8/128, slot 11).
                case 1:
                    if ((app.btl_chr_add_str[idx] + chg_num) > max)
                    {
                        chg_num -= (app.btl_chr_add_str[idx] + chg_num - max);
                    }
                    if (chg_num > 0)
                    {
                        app.btl_chr_add_str[idx] += (Int16)chg_num;
                        app.attack_hit_flg = true;
                        if (app.btl_chr_add_str[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 2, 0);
                            btl_stat_flg_set(app, idx, 32, 1);
                        }
                        else if (app.btl_chr_add_str[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 2, 1);
                            btl_stat_flg_set(app, idx, 32, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 2, 1);
                            btl_stat_flg_set(app, idx, 32, 1);
                        }
                        stat_counter_set(app, idx, 8, s_tim, e_tim);
                    }
                    else
                    {
                        app.attack_hit_flg = true;
                        stat_counter_set(app, idx, 8, s_tim, e_tim);
                    }
                    break;
                case 2:
                    if ((app.btl_chr_add_def[idx] + chg_num) > max)
                    {
                        chg_num -= (app.btl_chr_add_def[idx] + chg_num - max);
                    }
                    if (chg_num > 0)
                    {
                        app.btl_chr_add_def[idx] += (Int16)chg_num;
                        app.attack_hit_flg = true;
                        if (app.btl_chr_add_def[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 4, 0);
                            btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
                        }
                        else if (app.btl_chr_add_def[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 4, 1);
                            btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 4, 1);
                            btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
                        }
                        stat_counter_set(app, idx, 9, s_tim, e_tim);
                    }
                    else
                    {
                        app.attack_hit_flg = true;
                        stat_counter_set(app, idx, 9, s_tim, e_tim);
                    }
                    break;
                case 3:
                    if ((app.btl_chr_add_mnd[idx] + chg_num) > max)
                    {
                        chg_num -= (app.btl_chr_add_mnd[idx] + chg_num - max);
                    }
                    if (chg_num > 0)
                    {
                        app.btl_chr_add_mnd[idx] += (Int16)chg_num;
                        app.attack_hit_flg = true;
                        if (app.btl_chr_add_mnd[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 8, 0);
                            btl_stat_flg_set(app, idx, 128, 1);
                        }
                        else if (app.btl_chr_add_mnd[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 8, 1);
                            btl_stat_flg_set(app, idx, 128, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 8, 1);
                            btl_stat_flg_set(app, idx, 128, 1);
                        }
                        stat_counter_set(app, idx, 11, s_tim, e_tim);
                    }
                    else
                    {
                        app.attack_hit_flg = true;
                        stat_counter_set(app, idx, 11, s_tim, e_tim);
                    }
                    // btl_chr_add_mdef mirrors the mnd bonus after every mode 3 call, whether the
                    // change was applied or capped.
                    app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
                    break;
                case 4:
                    // Clamps against a floor: agl -2, chg -3 and max -4 give chg -3 - (-5 - -4) =
                    // -2, ending at -4. A stat already at or below the floor leaves chg at 0 or
                    // above and goes to the else branch.
                    if ((app.btl_chr_add_agl[idx] + chg_num) < max)
                    {
                        chg_num -= (app.btl_chr_add_agl[idx] + chg_num - max);
                    }
                    if (chg_num < 0)
                    {
                        app.btl_chr_add_agl[idx] += (Int16)chg_num;
                        app.attack_hit_flg = true;
                        if (app.btl_chr_add_agl[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 1, 0);
                            btl_stat_flg_set(app, idx, 16, 1);
                        }
                        else if (app.btl_chr_add_agl[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 1, 1);
                            btl_stat_flg_set(app, idx, 16, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 1, 1);
                            btl_stat_flg_set(app, idx, 16, 1);
                        }
                        stat_counter_set(app, idx, 10, s_tim, e_tim);
                        if (!app.btl_esc_flg)
                        {
                            // While btl_esc_flg is false, lowering durations are cut to a third
                            // plus one after stat_counter_set: (5, 5) becomes (2, 2), and a zero
                            // time becomes 1.
                            app.btl_stat_chk_start_cnt[idx][10] = (sbyte)(app.btl_stat_chk_start_cnt[idx][10] / 3 + 1);
                            app.btl_stat_chk_max_cnt[idx][10] = (sbyte)(app.btl_stat_chk_max_cnt[idx][10] / 3 + 1);
                        }
                    }
                    else
                    {
                        app.attack_hit_flg = true;
                        stat_counter_set(app, idx, 10, s_tim, e_tim);
                        if (!app.btl_esc_flg)
                        {
                            app.btl_stat_chk_start_cnt[idx][10] = (sbyte)(app.btl_stat_chk_start_cnt[idx][10] / 3 + 1);
                            app.btl_stat_chk_max_cnt[idx][10] = (sbyte)(app.btl_stat_chk_max_cnt[idx][10] / 3 + 1);
                        }
                    }
                    break;
                // Cases 5-7 repeat case 4 for str, def and mnd with the same slots and bits as
                // cases 1-3.
                case 5:
                    if ((app.btl_chr_add_str[idx] + chg_num) < max)
                    {
                        chg_num -= (app.btl_chr_add_str[idx] + chg_num - max);
                    }
                    if (chg_num < 0)
                    {
                        app.btl_chr_add_str[idx] += (Int16)chg_num;
                        app.attack_hit_flg = true;
                        if (app.btl_chr_add_str[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 2, 0);
                            btl_stat_flg_set(app, idx, 32, 1);
                        }
                        else if (app.btl_chr_add_str[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 2, 1);
                            btl_stat_flg_set(app, idx, 32, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 2, 1);
                            btl_stat_flg_set(app, idx, 32, 1);
                        }
                        stat_counter_set(app, idx, 8, s_tim, e_tim);
                        if (!app.btl_esc_flg)
                        {
                            app.btl_stat_chk_start_cnt[idx][8] = (sbyte)(app.btl_stat_chk_start_cnt[idx][8] / 3 + 1);
                            app.btl_stat_chk_max_cnt[idx][8] = (sbyte)(app.btl_stat_chk_max_cnt[idx][8] / 3 + 1);
                        }
                    }
                    else
                    {
                        app.attack_hit_flg = true;
                        stat_counter_set(app, idx, 8, s_tim, e_tim);
                        if (!app.btl_esc_flg)
                        {
                            app.btl_stat_chk_start_cnt[idx][8] = (sbyte)(app.btl_stat_chk_start_cnt[idx][8] / 3 + 1);
                            app.btl_stat_chk_max_cnt[idx][8] = (sbyte)(app.btl_stat_chk_max_cnt[idx][8] / 3 + 1);
                        }
                    }
                    break;
                case 6:
                    if ((app.btl_chr_add_def[idx] + chg_num) < max)
                    {
                        chg_num -= (app.btl_chr_add_def[idx] + chg_num - max);
                    }
                    if (chg_num < 0)
                    {
                        app.btl_chr_add_def[idx] += (Int16)chg_num;
                        app.attack_hit_flg = true;
                        if (app.btl_chr_add_def[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 4, 0);
                            btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
                        }
                        else if (app.btl_chr_add_def[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 4, 1);
                            btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 4, 1);
                            btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
                        }
                        stat_counter_set(app, idx, 9, s_tim, e_tim);
                        if (!app.btl_esc_flg)
                        {
                            app.btl_stat_chk_start_cnt[idx][9] = (sbyte)(app.btl_stat_chk_start_cnt[idx][9] / 3 + 1);
                            app.btl_stat_chk_max_cnt[idx][9] = (sbyte)(app.btl_stat_chk_max_cnt[idx][9] / 3 + 1);
                        }
                    }
                    else
                    {
                        app.attack_hit_flg = true;
                        stat_counter_set(app, idx, 9, s_tim, e_tim);
                        if (!app.btl_esc_flg)
                        {
                            app.btl_stat_chk_start_cnt[idx][9] = (sbyte)(app.btl_stat_chk_start_cnt[idx][9] / 3 + 1);
                            app.btl_stat_chk_max_cnt[idx][9] = (sbyte)(app.btl_stat_chk_max_cnt[idx][9] / 3 + 1);
                        }
                    }
                    break;
                case 7:
                    if ((app.btl_chr_add_mnd[idx] + chg_num) < max)
                    {
                        chg_num -= (app.btl_chr_add_mnd[idx] + chg_num - max);
                    }
                    if (chg_num < 0)
                    {
                        app.btl_chr_add_mnd[idx] += (Int16)chg_num;
                        app.attack_hit_flg = true;
                        if (app.btl_chr_add_mnd[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 8, 0);
                            btl_stat_flg_set(app, idx, 128, 1);
                        }
                        else if (app.btl_chr_add_mnd[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 8, 1);
                            btl_stat_flg_set(app, idx, 128, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 8, 1);
                            btl_stat_flg_set(app, idx, 128, 1);
                        }
                        stat_counter_set(app, idx, 11, s_tim, e_tim);
                        if (!app.btl_esc_flg)
                        {
                            app.btl_stat_chk_start_cnt[idx][11] = (sbyte)(app.btl_stat_chk_start_cnt[idx][11] / 3 + 1);
                            app.btl_stat_chk_max_cnt[idx][11] = (sbyte)(app.btl_stat_chk_max_cnt[idx][11] / 3 + 1);
                        }
                    }
                    else
                    {
                        app.attack_hit_flg = true;
                        stat_counter_set(app, idx, 11, s_tim, e_tim);
                        if (!app.btl_esc_flg)
                        {
                            app.btl_stat_chk_start_cnt[idx][11] = (sbyte)(app.btl_stat_chk_start_cnt[idx][11] / 3 + 1);
                            app.btl_stat_chk_max_cnt[idx][11] = (sbyte)(app.btl_stat_chk_max_cnt[idx][11] / 3 + 1);
                        }
                    }
                    app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
                    break;
            }
            // Every case 0-7 sets attack_hit_flg, so this branch is reached only for other mode
            // values.
            if (!app.attack_hit_flg)
            {
                if (miss_flg != 0)
                {
                    if (mode >= 4)
                    {
                        dam_draw_req(app, idx, 0, 0, 10, wait);
                    }
                }
            }
            else
            {
                dam_draw_req(app, idx, 0, d_flg, 10, wait);
                // Enemy entries in stat_icon_draw_time start at 0, hence idx - btl_ply_max; each
                // landed change on an enemy sets its time to KEY_DIR_ANA_ALL.
                if (idx >= app.btl_ply_max)
                {
                    app.stat_icon_draw_time[idx - app.btl_ply_max] = KEY_DIR_ANA_ALL;
                }
            }
        }
        else
        {
            // Blocked changes and a btl_chr_def of -1 leave attack_hit_flg false; with miss_flg,
            // lowering modes still call dam_draw_req with a zero flag.
            if (miss_flg != 0)
            {
                if (mode >= 4)
                {
                    dam_draw_req(app, idx, 0, 0, 10, wait);
                }
            }
        }
    }

    /// <summary>
    /// Searches the first tag_set_idx_max entries of btl_tag_set_tbl in order and returns 1 on the
    /// first match. It returns 0 when there is none or when tag_set_idx_max is 0 or less.
    /// </summary>
    private Int32 target_set_chk(GameLib app, Int32 idx)
    {
        Int32 ii;
        Int32 cnt = 0;
        for (ii = 0; ii < app.tag_set_idx_max; ii++)
        {
            if (app.btl_tag_set_tbl[ii] == idx)
            {
                cnt = 1;
                break;
            }
        }
        return cnt;
    }

    /// <summary>
    /// Returns x unchanged.
    /// </summary>
    private Int32 pos_x_get(GameLib app, Int32 idx, Int32 x)
    {
        return x;
    }

    /// <summary>
    /// Returns y unchanged.
    /// </summary>
    private Int32 pos_y_get(GameLib app, Int32 idx, Int32 y)
    {
        return y;
    }

    /// <summary>
    /// Moves idx to its place in btl_act_que_tbl, which this keeps in descending order of
    /// btl_act_que_time_cnt. Characters with hp below 0 are left alone; hp of exactly 0 is still
    /// sorted.
    /// </summary>
    private void btl_que_chr_sort(GameLib app, Int32 idx)
    {
        Int32 ii;
        Int32 pos;
        if (app.btl_chr_hp[idx] < 0)
        {
            return;
        }
        // pos is read before btl_que_chr_del removes idx, because the loop below needs idx's old
        // slot.
        pos = que_tbl_pos_get(app, idx);
        btl_que_chr_del(app, idx);
        // Walks from the last live slot toward the front, shifting back each entry with a smaller
        // count. idx goes in at the first slot whose front neighbour has an equal or larger count,
        // or at slot pos, so ties keep idx behind and it never moves ahead of a pos inside the
        // loop's range. Example with pos 0 and counts A 9, B 7, C 4 in slots 0-2 and idx 8: C and
        // B shift, and idx lands in slot 1.
        for (ii = app.btl_chr_max - (Int32)app.btl_chr_death - 1; ii > 0; ii--)
        {
            if ((app.btl_act_que_time_cnt[idx] > app.btl_act_que_time_cnt[app.btl_act_que_tbl[ii - 1]]) && (ii != pos))
            {
                app.btl_act_que_tbl[ii] = app.btl_act_que_tbl[ii - 1];
            }
            else
            {
                app.btl_act_que_tbl[ii] = (Int16)idx;
                break;
            }
        }
        // ii ends at 0 when the loop shifted every entry or started at 0; idx then takes the front
        // slot.
        if (ii == 0)
        {
            app.btl_act_que_tbl[0] = (Int16)idx;
        }
    }
    /// <summary>
    /// Gives idx ln different random ailments drawn from the first max candidates. mode picks the
    /// pool: 1 gives 3, 2 gives 4, 3 gives 5 with two picks, 4 gives 5, and anything else gives 6
    /// with one pick. Each landed ailment restarts its counter slot with times (5, 5) and requests
    /// its effect at the stored position.
    /// </summary>
    private void rand_ijyou_set(GameLib app, Int32 idx, Int32 mode, Int32 wait)
    {
        Int32 ii, lp, max, ln, num;
        Boolean[] set_flg = new Boolean[6];

        for (ii = 0; ii < set_flg.Length; ii++)
        {
            set_flg[ii] = false;
        }
        max = 6;
        ln = 1;
        if (mode == 1)
        {
            max = 3;
        }
        else if (mode == 2)
        {
            max = 4;
        }
        else if (mode == 3)
        {
            max = 5;
            ln = 2;
        }
        else if (mode == 4)
        {
            max = 5;
            ln = 1;
        }

        lp = 0;
        ii = idx;
        // efe_pos is filled once here and reused by every effect_request2 call below.
        efe_pos_set(app, idx, 0);
        num = 0;
        while (num < ln)
        {
            // Draws repeat until ln distinct candidates are taken, with set_flg rejecting repeats;
            // ln is at most max, so enough distinct candidates exist.
            lp = srnd(app) % max;
            if (!set_flg[lp])
            {
                // Reset before each attempt, so the check below reflects only this btl_status_set
                // call.
                app.attack_hit_flg = false;
                if (lp == 0)
                {
                    btl_status_set(app, ii, 10, 100);
                    if (app.attack_hit_flg)
                    {
                        stat_counter_set(app, ii, 2, 5, 5);
                        effect_request2(12, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], ii + 1, wait, btl_efe_size_get(app, ii), new UnityEngine.Vector3(0, 0, 0), new UnityEngine.Vector3(0, 0, 0));
                    }
                }
                else if (lp == 1)
                {
                    btl_status_set(app, ii, 11, 100);
                    if (app.attack_hit_flg)
                    {
                        stat_counter_set(app, ii, 4, 5, 5);
                        // Besides the status, this candidate sets flg bit 0x40000.
                        app.btl_chr_flg[ii] |= 0x40000;
                        effect_request2(13, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], ii + 1, wait, btl_efe_size_get(app, ii), new UnityEngine.Vector3(0, 0, 0), new UnityEngine.Vector3(0, 0, 0));
                    }
                }
                else if (lp == 2)
                {
                    btl_status_set(app, ii, 13, 100);
                    if (app.attack_hit_flg)
                    {
                        stat_counter_set(app, ii, KEY_DIR_23, 5, 5);
                        // Besides the status, this candidate sets flg bit 0x10000.
                        app.btl_chr_flg[ii] |= 0x10000;
                        effect_request2(14, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], ii + 1, wait, btl_efe_size_get(app, ii), new UnityEngine.Vector3(0, 0, 0), new UnityEngine.Vector3(0, 0, 0));
                    }
                }
                else if (lp == 3)
                {
                    btl_status_set(app, ii, 9, 100);
                    if (app.attack_hit_flg)
                    {
                        stat_counter_set(app, ii, 1, 5, 5);
                        effect_request2(11, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], ii + 1, wait, btl_efe_size_get(app, ii), new UnityEngine.Vector3(0, 0, 0), new UnityEngine.Vector3(0, 0, 0));
                    }
                }
                else if (lp == 4)
                {
                    btl_status_set(app, ii, KEY_DIR_1, 100);
                    if (app.attack_hit_flg)
                    {
                        stat_counter_set(app, ii, KEY_DIR_24, 5, 5);
                        effect_request2(KEY_DIR_1, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], ii + 1, wait, btl_efe_size_get(app, ii), new UnityEngine.Vector3(0, 0, 0), new UnityEngine.Vector3(0, 0, 0));
                    }
                }
                // A candidate is marked used and counted even when its status did not land.
                // Candidate 5, drawable only when max is 6, matches no branch, so it uses up a
                // pick without effect.
                set_flg[lp] = true;
                ++num;
            }
        }
    }
}
