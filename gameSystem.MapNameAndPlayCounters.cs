/*
 * Handles the field-side bookkeeping for a partial gameSystem. On a step it decides whether the
 * player has touched a map enemy and which monster group to fight. It slides and fades the
 * area-name banner in and out over a fixed number of calls, and loads up to three map monster
 * sprites into image slots 14 to 16. It keeps held-item lists in scr_hensu and in
 * app.have_item_list, and raises play counters that unlock trophies. map_name_chk arms the banner,
 * and map_name_ctrl advances it once per call, calling map_name_draw while its phase is nonzero.
 * The held-item list lives at scr_hensu[1302] (count) and scr_hensu[1303..1702] (entries), and
 * Update_Counter always ends with trophy_data_chk.
 */
using System;
using System.Linq;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// One-shot flag read by map_name_draw. When it is 1, the next draw clears it and calls
    /// all_ply_kaifuku, but only if the drawn area index is 37.
    /// </summary>
    private int all_kaifuku_chk;
    /// <summary>
    /// Group index chosen by the last random encounter in encounter_chk_3d. A new roll that matches
    /// it is rolled once more, so repeats are less likely but still possible.
    /// </summary>
    private int last_encount_idx;
    // by field: triplets of map monster image, put value, palette ending at -1; no field has one
    private short[][] map_mon_png_tbl = new short[][]{
        new short[]{ -1 }, new short[]{ -1 }, new short[]{ -1 }, new short[]{ -1 }, new short[]{ -1 }, new short[]{ -1 }, new short[]{ -1 }, new short[]{ -1 },
        new short[]{ -1 }, new short[]{ -1 }, new short[]{ -1 }, new short[]{ -1 }, new short[]{ -1 }, new short[]{ -1 }, new short[]{ -1 }, new short[]{ -1 },
        new short[]{ -1 }, new short[]{ -1 }, new short[]{ -1 }, new short[]{ -1 }, new short[]{ -1 }, new short[]{ -1 }, new short[]{ -1 }, new short[]{ -1 },
        new short[]{ -1 }, new short[]{ -1 }, new short[]{ -1 }, new short[]{ -1 }, new short[]{ -1 },
    };
    // monster groups of each field's map group: group f holds monster_group_tbl row f, and its last entry (the level row) is f too
    private short[][] map_monster_group_tbl = new short[][]{
        new short[]{ 0, 0 }, new short[]{ 1, 1 }, new short[]{ 2, 2 }, new short[]{ 3, 3 }, new short[]{ 4, 4 }, new short[]{ 5, 5 }, new short[]{ 6, 6 }, new short[]{ 7, 7 },
        new short[]{ 8, 8 }, new short[]{ 9, 9 }, new short[]{ 10, 10 }, new short[]{ 11, 11 }, new short[]{ 12, 12 }, new short[]{ 13, 13 }, new short[]{ 14, 14 }, new short[]{ 15, 15 },
        new short[]{ 16, 16 }, new short[]{ 17, 17 }, new short[]{ 18, 18 }, new short[]{ 19, 19 }, new short[]{ 20, 20 }, new short[]{ 21, 21 }, new short[]{ 22, 22 }, new short[]{ 23, 23 },
        new short[]{ 24, 24 }, new short[]{ 25, 25 }, new short[]{ 26, 26 }, new short[]{ 27, 27 }, new short[]{ 28, 28 },
    };
    // area names by area (scr_hensu[260]: the field number, 99 included)
    private string[] map_str = Enumerable.Range(0, 100).Select(i => "マップ" + i).ToArray();
    /// <summary>
    /// English area names "Map0" to "Map99", one per area index 0..99.
    /// </summary>
    private string[] eng_map_str = Enumerable.Range(0, 100).Select(i => "Map" + i).ToArray();
    /// <summary>
    /// The table that map_name_draw actually reads for the banner text, indexed by area 0..99 like
    /// map_str.
    /// </summary>
    private string[] quest_map_str = Enumerable.Range(0, 100).Select(i => "マップ" + i).ToArray();
    // by area: floor of each stop area for the name banner; no area has floors
    private short[][] map_floor_tbl = new short[][]{
        new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{},
        new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{},
        new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{},
    };

    /// <summary>
    /// Returns 1 and starts the encounter effect when the player's pixel position touches a map
    /// enemy whose group resolves to a non-negative monster group in scr_hensu[317]. Otherwise it
    /// returns 0: scr_hensu[317] is -1 if a hit was found but no battle results, and untouched if
    /// no enemy was hit.
    /// </summary>
    private int encounter_chk_3d(GameLib app)
    {
        int cel_x;
        int work;
        int group;
        int ret = 0;
        // The whole check is skipped while debBtlFlg is set or while soubi_kouka_chk(app, -1, 199)
        // returns nonzero.
        if (app.debBtlFlg == 0 && soubi_kouka_chk(app, -1, 199) == 0)
        {
            cel_x = 0;
            work = 0;
            group = 1;
            // Cleared on each checked step, so a value from an earlier touch never carries into
            // this one.
            app.symbol_sensei_flg = 0;
            // A zero result means no enemy is at the player's position. Otherwise the low 12 bits
            // hold a 1-based enemy position number and bits 12 to 15 an optional kind.
            work = emy_pos_hit_chk(app, (int)app.gchr_x[app.plyIdx], (int)app.gchr_y[app.plyIdx]);
            if (work != 0)
            {
                // Example: 0x2005 has kind 2 and position 5. That gives symbol_sensei_flg 3 (or 4
                // on the 20 in 100 roll) and btl_emy_pos_num 4.
                if ((work & 61440) != 0)
                {
                    if ((work >> 12 & 15) == 1)
                    {
                        app.symbol_sensei_flg = 1;
                        // Values 0 to 14 of srnd(app) % 100 upgrade the flag from 1 to 2.
                        if (srnd(app) % 100 < 15)
                        {
                            app.symbol_sensei_flg = 2;
                        }
                    }
                    else if ((work >> 12 & 15) == 2)
                    {
                        app.symbol_sensei_flg = 3;
                        if (srnd(app) % 100 < 20)
                        {
                            app.symbol_sensei_flg = 4;
                        }
                    }
                    // Strips the kind nibble so only the position number remains. Kinds other than
                    // 1 and 2 are stripped as well, without setting the flag.
                    work &= 4095;
                }
                app.btl_emy_pos_num = (int)(work - 1);
                // cel_x and work are reused here as the player's map cell, the pixel position
                // divided by map_cel_size, for monster_group_get.
                cel_x = app.gchr_x[app.plyIdx] / app.map_cel_size;
                work = app.gchr_y[app.plyIdx] / app.map_cel_size;
                // -1 means no battle. Every later step either replaces it with a group or keeps it
                // negative.
                app.scr_hensu[317] = -1;
                // A non-negative emy_btl_group fixes the group for this enemy. Otherwise the
                // area's group at the player's cell is used.
                if (app.emy_btl_group[(int)app.btl_emy_pos_num] >= 0)
                {
                    app.scr_hensu[1107] = 0;
                    group = (int)app.emy_btl_group[(int)app.btl_emy_pos_num];
                    int group_idx = (int)app.emy_btl_group_idx[(int)app.btl_emy_pos_num];
                    try
                    {
                        // group and group_idx index map_monster_group_tbl. The result is then
                        // passed through emy_group_quest_chg together with scr_hensu[299].
                        app.scr_hensu[317] = map_monster_group_tbl[group][group_idx];
                        app.scr_hensu[317] = (short)emy_group_quest_chg(app, (int)app.scr_hensu[299], (int)app.scr_hensu[317]);
                    }
                    catch (Exception)
                    {
                        // Any exception in the lookup, such as a group or index beyond the table,
                        // falls back to monster group 1 so the battle still starts.
                        app.scr_hensu[317] = 1;
                    }
                }
                else if (monster_group_get(app, cel_x, work) >= 0)
                {
                    app.scr_hensu[1107] = 0;
                    // monster_group_get is called a second time here for the same cell, to fetch
                    // the value already tested above.
                    group = monster_group_get(app, cel_x, work);
                    // Every row of map_monster_group_tbl holds two entries, so group_idx is srnd %
                    // 2. Both entries equal the row number, so the chosen group is the row itself.
                    int group_idx = srnd(app) % map_monster_group_tbl[group].Length;
                    if (last_encount_idx == group_idx)
                    {
                        group_idx = srnd(app) % map_monster_group_tbl[group].Length;
                    }
                    last_encount_idx = group_idx;
                    app.scr_hensu[317] = map_monster_group_tbl[group][group_idx];
                }
                // A nonzero scr_hensu[1094] vetoes the battle even after a group was picked.
                if (app.scr_hensu[1094] != 0)
                {
                    app.scr_hensu[317] = -1;
                }
                if ((int)app.scr_hensu[317] >= 0)
                {
                    // Starts the encounter: effect 22, map_effect_mode 1 and sound 31. It also
                    // resets the player's next-position state and sets mini_map_draw_wait to 10.
                    efe_set(app, 22, 12, 0, 0, 0);
                    app.map_effect_mode = 1;
                    snd_req_sub(app, 31, 1);
                    ret = 1;
                    ply_next_pos_init(app);
                    app.mini_map_draw_wait = 10;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns 0 whether or not scr_hensu[3] is nonzero.
    /// </summary>
    private int encounter_chk(GameLib app)
    {
        if (app.scr_hensu[3] != 0)
        {
            return 0;
        }
        return 0;
    }

    /// <summary>
    /// Arms the area-name banner for area idx. An idx of 999 is treated as 0, which hides the
    /// banner.
    /// </summary>
    private void map_name_chk(GameLib app, int idx)
    {
        if (idx == 999)
        {
            idx = 0;
        }
        // Only a change of area with no pending cancel starts a new banner. Repeating the current
        // idx, or any call while map_name_cancel is set, goes to the else branch.
        if (app.map_name_idx != idx && app.map_name_cancel == 0)
        {
            app.map_name_idx = idx;
            if (idx > 0)
            {
                // Starting state for map_name_ctrl: phase 1 with counter 48, strip width
                // map_name_x growing from 79 toward map_name_pos_x 480, and strips at y 226. The
                // grey level and alpha both start at 0.
                app.map_name_pos_x = 480;
                app.map_name_pos_x2 = 0;
                app.map_disp_col = 0;
                app.map_disp_col_time = 0;
                app.map_name_x = 79;
                app.map_name_y = 226;
                app.map_name_pha = 1;
                app.map_name_cnt = 48;
                app.map_name_alpha = 0;
                app.map_name_wait = 0;
            }
            else
            {
                // An idx of 0 or below just stops any banner that was showing.
                app.map_name_pha = 0;
            }
        }
        else
        {
            // Re-requesting the shown area hides the banner. A set cancel is consumed here, and
            // the blocked idx becomes map_name_idx, so that area stays hidden until a different
            // idx arrives.
            app.map_name_pha = 0;
            app.map_name_idx = idx;
            app.map_name_cancel = 0;
            app.map_name_wait = 0;
        }
    }

    /// <summary>
    /// Picks the floor row of area idx for the banner: map_floor_tbl is indexed by area, and -1 (no
    /// row, or 999) shows the name alone.
    /// </summary>
    private void map_name_floor_chk(GameLib app, int idx)
    {
        // Every row of map_floor_tbl is empty, so this gives -1 for any idx and map_name_draw
        // shows bare names.
        app.map_name_floor_flg = (idx >= 0 && idx < map_floor_tbl.Length && map_floor_tbl[idx] != null && map_floor_tbl[idx].Length > 0) ? idx : -1;
    }

    /// <summary>
    /// Advances the banner by one step per call and redraws it. Nothing moves while
    /// efe_wait_set_wait is nonzero, while eveChrCnt is 0, or while either delay counter below is
    /// still running.
    /// </summary>
    private void map_name_ctrl(GameLib app)
    {
        if (efe_wait_set_wait != 0)
        {
            return;
        }
        if (app.map_name_pha != 0 && app.eveChrCnt > 0)
        {
            // scr_flg[71] is spent first, then map_name_wait, one unit per call. These calls
            // return before drawing.
            if (app.scr_flg[71] > 0)
            {
                app.scr_flg[71]--;
                return;
            }
            else if (app.map_name_wait > 0)
            {
                app.map_name_wait--;
                return;
            }
            int col_r; int col_g; int col_b;
            // Phase 1 (slide in) runs while map_name_cnt is 34 or more: from 48 that is 15 calls.
            // Each call widens the strips by 30 up to map_name_pos_x, adds 10 alpha up to 100, and
            // raises the grey level 18 per step, from 0 to 252.
            if (app.map_name_pha == 1)
            {
                if (app.map_name_cnt < 34)
                {
                    // Entering phase 2 snaps width, colour and alpha to their full values. It sets
                    // map_disp_col_time to 14, so map_name_draw prints the name whole.
                    app.map_name_x = app.map_name_pos_x;
                    app.map_name_pha = 2;
                    app.map_disp_col = 16777215;
                    app.map_disp_col_time = 14;
                    app.map_name_alpha = 100;
                }
                else
                {
                    app.map_name_x = (short)(app.map_name_x + 30);
                    if (app.map_name_x > app.map_name_pos_x)
                    {
                        app.map_name_x = app.map_name_pos_x;
                    }
                    app.map_name_cnt--;
                    // Example: map_disp_col_time 10 gives level 180 in each channel, packed as
                    // 0xB4B4B4. The largest level used, 18 × 14 = 252, stays within a byte.
                    int level = 18 * app.map_disp_col_time;
                    col_b = level;
                    col_g = level;
                    col_r = level;
                    app.map_disp_col = col_r << 16 | col_g << 8 | col_b;
                    app.map_disp_col_time++;
                    app.map_name_alpha = (sbyte)(app.map_name_alpha + 10);
                    if (app.map_name_alpha > 100)
                    {
                        app.map_name_alpha = 100;
                    }
                }
            }
            else if (app.map_name_pha == 2)
            {
                // Phase 2 holds the banner still while the counter falls from 33 to 13, which
                // takes 20 calls.
                if (app.map_name_cnt < 14)
                {
                    app.map_name_pha = 3;
                }
                else
                {
                    app.map_name_cnt--;
                }
            }
            else if (app.map_name_pha == 3)
            {
                // Phase 3 reverses phase 1 from counter 13 down to -1. Width shrinks 30 per call
                // and the grey level and map_disp_col_time step back toward 0; the final check
                // then clears the phase and colour.
                if (app.map_name_cnt < 0)
                {
                    app.map_name_pha = 0;
                    app.map_disp_col = 0;
                }
                else
                {
                    app.map_name_x = (short)(app.map_name_x - 30);
                    app.map_name_cnt--;
                    int level = 18 * app.map_disp_col_time;
                    col_b = level;
                    col_g = level;
                    col_r = level;
                    app.map_disp_col = col_r << 16 | col_g << 8 | col_b;
                    app.map_disp_col_time--;
                    // Alpha fades only in the last calls, once the counter drops below 10, falling
                    // 10 per call and clamped at 0.
                    if (app.map_name_cnt < 10)
                    {
                        app.map_name_alpha = (sbyte)(app.map_name_alpha - 10);
                        if (app.map_name_alpha < 0)
                        {
                            app.map_name_alpha = 0;
                        }
                    }
                }
            }
            // Drawing happens after the phase update, so the call that sets phase 0 draws nothing.
            if (app.map_name_pha != 0)
            {
                map_name_draw(app, app.map_name_idx, app.map_name_x, 0, app.map_name_y);
                app.map_rewrite_flg = 1;
            }
        }
    }

    /// <summary>
    /// Draws the banner centred on x 480. It draws two strips, each 2 white pixels over 2 black
    /// ones, at y and y+36, each x pixels wide, and then the area name at the fixed y 234.
    /// </summary>
    private void map_name_draw(GameLib app, int idx, int x, int x2, int y)
    {
        // Nothing is drawn while either screenshot timer runs, and the one-shot heal check waits
        // too.
        if (screen_shot_timer > 0 || screen_shot_timer2 > 0)
        {
            return;
        }
        if (all_kaifuku_chk == 1)
        {
            all_kaifuku_chk = 0;
            if (idx == 37)
            {
                all_ply_kaifuku(app);
            }
        }
        __setColor(app, 16777215);
        // The alpha percentage becomes the top byte of an ARGB colour: map_name_alpha 50 gives
        // 255*50/100 = 127, so 0x7FFFFFFF for white. Each strip is split into halves left and
        // right of x 480, each x>>1 wide.
        fillRectRGB(480 - (x >> 1), y, x >> 1, 2, 16777215 | ((255 * app.map_name_alpha / 100 & 255) << 24), 0, 1);
        fillRectRGB(480, y, x >> 1, 2, 16777215 | ((255 * app.map_name_alpha / 100 & 255) << 24), 0, 1);
        fillRectRGB(480 - (x >> 1), y + 32 + 4, x >> 1, 2, 16777215 | ((255 * app.map_name_alpha / 100 & 255) << 24), 0, 1);
        fillRectRGB(480, y + 32 + 4, x >> 1, 2, 16777215 | ((255 * app.map_name_alpha / 100 & 255) << 24), 0, 1);
        __setColor(app, 0);
        fillRectRGB(480 - (x >> 1), y + 2, x >> 1, 2, 0 | ((255 * app.map_name_alpha / 100 & 255) << 24), 0, 1);
        fillRectRGB(480, y + 2, x >> 1, 2, 0 | ((255 * app.map_name_alpha / 100 & 255) << 24), 0, 1);
        fillRectRGB(480 - (x >> 1), y + 32 + 2 + 4, x >> 1, 2, 0 | ((255 * app.map_name_alpha / 100 & 255) << 24), 0, 1);
        fillRectRGB(480, y + 32 + 2 + 4, x >> 1, 2, 0 | ((255 * app.map_name_alpha / 100 & 255) << 24), 0, 1);
        // The text needs map_name_cnt of 1 or more, so the strips outlive the text for the last
        // calls of phase 3.
        if (app.map_name_cnt >= 1)
        {
            int i;
            string ch; string name;
            int floor_flg = 0;
            // A floor suffix applies only when the area has a floor row long enough to cover the
            // stop-area index that map_stop_area_chk returns for the player's position.
            if (app.map_name_floor_flg >= 0 && map_floor_tbl[app.map_name_floor_flg].Length > map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0))
            {
                floor_flg = 1;
            }
            name = quest_map_str[idx];
            if (floor_flg != 0)
            {
                i = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0);
                if (i < map_floor_tbl[app.map_name_floor_flg].Length)
                {
                    // Floor values work as follows: -99 appends the bottom-floor word, and other
                    // negatives a basement floor numbered by their absolute value. 99 appends the
                    // top-floor word, and any other value that floor number, which
                    // get_str_large_num formats.
                    if (map_floor_tbl[app.map_name_floor_flg][i] < 0)
                    {
                        if (map_floor_tbl[app.map_name_floor_flg][i] == -99)
                        {
                            name = quest_map_str[idx] + "最下層";
                        }
                        else
                        {
                            name = string.Format("{0}地下{1}階", quest_map_str[idx], get_str_large_num(app, map_floor_tbl[app.map_name_floor_flg][i] * -1, 1));
                        }
                    }
                    else if (map_floor_tbl[app.map_name_floor_flg][i] == 99)
                    {
                        name = quest_map_str[idx] + "最上階";
                    }
                    else
                    {
                        name = string.Format("{0}{1}階", quest_map_str[idx], get_str_large_num(app, map_floor_tbl[app.map_name_floor_flg][i], 1));
                    }
                }
            }
            __setColor(app, app.map_disp_col);
            setHutiColor(app, 0);
            // Below 14, map_disp_col_time spreads the letters out from the centre: letter k sits
            // at 480 + (24k − 12(len−1)) × time / 14, placed in pairs from both ends. Example: 5
            // letters at time 7 put letter 0 at 456 and letter 4 at 504, while full spacing puts
            // them at 432 and 528.
            if (app.map_disp_col_time < 14)
            {
                int len = name.Length;
                i = 0;
                while (i < len >> 1)
                {
                    ch = name.Substring(i, 1);
                    drawString_sub(app, ch, (int)(480 + (i * 24 - (len - 1) * 12) * app.map_disp_col_time / 14), 234, 5);
                    ch = name.Substring(len - i - 1, 1);
                    drawString_sub(app, ch, (int)(480 + ((len - i - 1) * 24 - (len - 1) * 12) * app.map_disp_col_time / 14), 234, 5);
                    i++;
                }
                // An odd-length name has a middle letter that the pair loop skips, and it is
                // always drawn at 480.
                if ((len & 1) != 0)
                {
                    ch = name.Substring(len >> 1, 1);
                    drawString_sub(app, ch, 480, 234, 5);
                }
            }
            else
            {
                // From time 14 on, the whole string is drawn in one call at x 480.
                drawString_sub(app, name, 480, 234, 5);
            }
        }
    }

    /// <summary>
    /// Frees image slots 0 and 12, used for the base sets, slots 14 to 16, used for map monsters,
    /// and slot 13.
    /// </summary>
    private void map_chr_img_free(GameLib app)
    {
        image_delete(app, 0);
        image_delete(app, 12);
        image_delete(app, 13);
        image_delete(app, 14);
        image_delete(app, 15);
        image_delete(app, 16);
    }

    /// <summary>
    /// Assigns slots the same way as map_chr_img_set but without reloading images 0 and 12. It also
    /// stops at once for a map_num beyond map_mon_png_tbl.
    /// </summary>
    private void map_chr_img_set2(GameLib app, int map_num)
    {
        int i;
        // 9999 marks an unused put entry and an unused image slot.
        for (i = 0; i < 6; i++)
        {
            app.map_mon_put_dat[i][0] = 9999;
        }
        for (i = 0; i < 3; i++)
        {
            app.map_mon_use_img[i] = 9999;
        }
        i = 0;
        // Reads one triplet per pass, at most 6, stopping at the -1 terminator. Every table row is
        // {-1}, so the loop body does not run and all entries stay 9999.
        while (i / 3 < 6 && (map_num < map_mon_png_tbl.Length && map_mon_png_tbl[map_num][i] != -1))
        {
            int pal; int pal_key;
            // mon_no carries a 9999 offset, and mon_no − 9999 recovers the table's image number
            // for the size lookups.
            int mon_no = 9999 + map_mon_png_tbl[map_num][i];
            pal = map_mon_png_tbl[map_num][i + 2];
            // Palette 120 means no palette and gets key 0. Any other palette p gets key p + 1, so
            // key 0 never clashes with palette 0.
            if (pal == 120)
            {
                pal_key = 0;
            }
            else
            {
                pal_key = pal + 1;
            }
            int slot;
            // Takes the first slot that is empty or already holds this image and palette key,
            // packed as image | key << 8. Example: image 5 with palette 2 packs to 5 | 3 << 8 =
            // 773. A triplet matching an earlier one shares its slot.
            for (slot = 0; slot < 3; slot++)
            {
                if (app.map_mon_use_img[slot] == 9999 || app.map_mon_use_img[slot] == (map_mon_png_tbl[map_num][i] | (pal_key << 8)))
                {
                    break;
                }
            }
            // When all three slots hold other images, the loop stops and later triplets are
            // ignored.
            if (slot < 3)
            {
                if (pal != 120)
                {
                    // Maps the palette index by image. Images below 26 use image + palette × 16
                    // (image 5 with palette 2 gives 37), and images 26 to 28 ask bos_pal_num_get,
                    // with -1 falling back to 120. Higher images get 120.
                    if (map_mon_png_tbl[map_num][i] < 26)
                    {
                        pal = mon_no - 9999 + pal * 16;
                    }
                    else if (map_mon_png_tbl[map_num][i] < 29)
                    {
                        pal = bos_pal_num_get(app, map_mon_png_tbl[map_num][i] - 26, pal);
                        if (pal == -1)
                        {
                            pal = 120;
                        }
                    }
                    else
                    {
                        pal = 120;
                    }
                }
                // The image is loaded into slot 14 + slot only when the slot is newly claimed; a
                // shared slot keeps its loaded image.
                if (app.map_mon_use_img[slot] == 9999)
                {
                    image_ptn_set_name(app, "set", 14 + slot, null, -1, mon_no, pal);
                    app.map_mon_use_img[slot] = (short)(map_mon_png_tbl[map_num][i] | (pal_key << 8));
                }
                // Each triplet's put entry records its image slot and the table's put value. The
                // slot's pattern row is rewritten with the monster's width and height, with zero
                // in the other four fields.
                app.map_mon_put_dat[i / 3][0] = (short)(14 + slot);
                app.map_mon_put_dat[i / 3][1] = map_mon_png_tbl[map_num][i + 1];
                app.map_mon_pat_tbl[slot][0] = 0;
                app.map_mon_pat_tbl[slot][1] = 0;
                app.map_mon_pat_tbl[slot][2] = (short)get_mon_image_size(mon_no - 9999, 0);
                app.map_mon_pat_tbl[slot][3] = (short)get_mon_image_size(mon_no - 9999, 1);
                app.map_mon_pat_tbl[slot][4] = 0;
                app.map_mon_pat_tbl[slot][5] = 0;
                i += 3;
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Loads the base image sets into slots 0 and 12, then fills the monster slots like
    /// map_chr_img_set2. map_num must be a valid row of map_mon_png_tbl.
    /// </summary>
    private void map_chr_img_set(GameLib app, int map_num)
    {
        image_ptn_set_name_png(app, "set", 0, null, -1, 2, 120);
        image_ptn_set_name_png(app, "set1", 12, null, -1, 20, 120);
        int i;
        for (i = 0; i < 6; i++)
        {
            app.map_mon_put_dat[i][0] = 9999;
        }
        for (i = 0; i < 3; i++)
        {
            app.map_mon_use_img[i] = 9999;
        }
        i = 0;
        while (i / 3 < 6 && map_mon_png_tbl[map_num][i] != -1)
        {
            int pal; int pal_key;
            int mon_no = 9999 + map_mon_png_tbl[map_num][i];
            pal = map_mon_png_tbl[map_num][i + 2];
            if (pal == 120)
            {
                pal_key = 0;
            }
            else
            {
                pal_key = pal + 1;
            }
            int slot;
            for (slot = 0; slot < 3; slot++)
            {
                if (app.map_mon_use_img[slot] == 9999 || app.map_mon_use_img[slot] == (map_mon_png_tbl[map_num][i] | (pal_key << 8)))
                {
                    break;
                }
            }
            if (slot < 3)
            {
                if (pal != 120)
                {
                    if (map_mon_png_tbl[map_num][i] < 26)
                    {
                        pal = mon_no - 9999 + pal * 16;
                    }
                    else if (map_mon_png_tbl[map_num][i] < 29)
                    {
                        pal = bos_pal_num_get(app, map_mon_png_tbl[map_num][i] - 26, pal);
                        if (pal == -1)
                        {
                            pal = 120;
                        }
                    }
                    else
                    {
                        pal = 120;
                    }
                }
                if (app.map_mon_use_img[slot] == 9999)
                {
                    image_ptn_set_name(app, "set", 14 + slot, null, -1, mon_no, pal);
                    app.map_mon_use_img[slot] = (short)(map_mon_png_tbl[map_num][i] | (pal_key << 8));
                }
                app.map_mon_put_dat[i / 3][0] = (short)(14 + slot);
                app.map_mon_put_dat[i / 3][1] = map_mon_png_tbl[map_num][i + 1];
                app.map_mon_pat_tbl[slot][0] = 0;
                app.map_mon_pat_tbl[slot][1] = 0;
                app.map_mon_pat_tbl[slot][2] = (short)get_mon_image_size(mon_no - 9999, 0);
                app.map_mon_pat_tbl[slot][3] = (short)get_mon_image_size(mon_no - 9999, 1);
                app.map_mon_pat_tbl[slot][4] = 0;
                app.map_mon_pat_tbl[slot][5] = 0;
                i += 3;
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Rebuilds the held-item list in item-number order, with the count at scr_hensu[1302] and the
    /// entries from scr_hensu[1303].
    /// </summary>
    private void have_item_list_init(GameLib app)
    {
        int i = 0;
        // Sets the count to 0; start and cnt both begin at that 0.
        int start = (int)(app.scr_hensu[1302] = (short)i);
        int cnt = start;
        // Clears all 400 entry slots so no leftovers from an older list remain past the new count.
        for (i = 1303; i < 1703; i++)
        {
            app.scr_hensu[i] = 0;
        }
        i = 0;
        for (; i < 400; i++)
        {
            // Items 0 to 399 join only when held and when item_dat_tbl[i][0] has any of bits 0x80,
            // 0x20 or 0x10 set (mask 176).
            if (item_get(app, i) != 0 && (item_dat_tbl[i][0] & 176) != 0)
            {
                app.scr_hensu[1303 + cnt] = (short)i;
                app.scr_hensu[1302] += 1;
                cnt++;
            }
        }
        i = 0;
        // Items 400 to 480 join whenever they are held, with no flag test.
        for (; i < 81; i++)
        {
            if (item_get(app, i + 400) != 0)
            {
                app.scr_hensu[1303 + cnt] = (short)(i + 400);
                app.scr_hensu[1302] += 1;
                cnt++;
            }
        }
    }

    /// <summary>
    /// Returns 1 when item_no is among the first count entries, else 0. Entries past the count are
    /// not searched.
    /// </summary>
    private int have_item_list_chk(GameLib app, int item_no)
    {
        int i;
        int ret = 0;
        for (i = 0; i < app.scr_hensu[1302]; i++)
        {
            if ((int)app.scr_hensu[1303 + i] == item_no)
            {
                ret = 1;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns 1 if any of the 400 slots, not just those within the count, holds a value outside 0
    /// to 480. Cleared slots hold 0 and pass.
    /// </summary>
    private int have_item_list_err_chk(GameLib app)
    {
        int i;
        int ret = 0;
        for (i = 1303; i < 1703; i++)
        {
            if ((int)app.scr_hensu[i] < 0 || (int)app.scr_hensu[i] >= 481)
            {
                ret = 1;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Appends without a duplicate check, up to a count of 400.
    /// </summary>
    private void have_item_list_add(GameLib app, int item_no)
    {
        // At a count of 400 the item is dropped without notice.
        if (app.scr_hensu[1302] < 400)
        {
            int cnt = (int)app.scr_hensu[1302];
            app.scr_hensu[1303 + cnt] = (short)item_no;
            app.scr_hensu[1302]++;
        }
    }

    /// <summary>
    /// Compacts the list in place, keeping entries whose item_get is above 0 in their original
    /// order; slots past the new count keep their old values. Example: entries 5, 9, 12 with 9 no
    /// longer held become 5, 12 with count 2.
    /// </summary>
    private void have_item_list_reset(GameLib app)
    {
        int i; int num; int cnt;
        short[] work = new short[400];
        cnt = 0;
        i = 0;
        for (; i < (int)app.scr_hensu[1302]; i++)
        {
            num = item_get(app, (int)app.scr_hensu[1303 + i]);
            if (num > 0)
            {
                work[cnt] = app.scr_hensu[1303 + i];
                cnt++;
            }
        }
        i = 0;
        for (; i < cnt; i++)
        {
            app.scr_hensu[1303 + i] = work[i];
        }
        app.scr_hensu[1302] = (short)cnt;
    }

    /// <summary>
    /// Fills app.have_item_list and have_item_list_max for one item group. The count restarts at 0
    /// on each call.
    /// </summary>
    private void item_list_make(GameLib app, int item_grp)
    {
        app.have_item_list_max = 0;
        int i; int start; int end;
        short cnt;
        if (item_grp == 0)
        {
            i = 0;
            while (i < 100)
            {
                // Items 93 and 94 are listed when scr_hensu[3575] and scr_hensu[3576] are above 0,
                // not by item_get. Every other item 0 to 99 needs item_get above 0, since && binds
                // tighter than ||.
                if (item_get(app, i) > 0 && i != 93 && i != 94 || (i == 93 && (int)app.scr_hensu[3575] > 0 || i == 94 && (int)app.scr_hensu[3576] > 0))
                {
                    short[] list = app.have_item_list;
                    // Reads the old count into cnt, stores count + 1, then writes at the old
                    // index, which appends the item.
                    app.have_item_list_max = (short)((cnt = app.have_item_list_max) + 1);
                    list[(int)cnt] = (short)i;
                }
                i++;
            }
        }
        else if (item_grp == 5)
        {
            i = 0;
            while (i < 81)
            {
                if (item_get(app, i + 400) != 0)
                {
                    short[] list = app.have_item_list;
                    app.have_item_list_max = (short)((cnt = app.have_item_list_max) + 1);
                    list[(int)cnt] = (short)(i + 400);
                }
                i++;
            }
        }
        else if (item_grp == 4)
        {
            i = 300;
            while (i < 400)
            {
                if (item_get(app, i) > 0)
                {
                    short[] list = app.have_item_list;
                    app.have_item_list_max = (short)((cnt = app.have_item_list_max) + 1);
                    list[(int)cnt] = (short)i;
                }
                i++;
            }
        }
        else if (item_grp == 1)
        {
            // Group 1 lists weapon slots. Indices of non-empty scr_hensu[1740 + i] entries (-1 is
            // empty) go to shop_item_list first, so wep_sort_list can order them.
            i = 0;
            while (i < get_now_wep_have_max(app))
            {
                if (app.scr_hensu[1740 + i] != -1)
                {
                    short[] list = app.shop_item_list;
                    app.have_item_list_max = (short)((cnt = app.have_item_list_max) + 1);
                    list[(int)cnt] = (short)i;
                }
                i++;
            }
            wep_sort_list(app, app.shop_item_list, 0, (int)app.have_item_list_max);
            i = 0;
            while (i < app.have_item_list_max)
            {
                // After sorting, each slot's low byte plus 100 becomes the listed item number; for
                // example, a stored 0x0305 gives 105. shop_price_list is cleared alongside.
                app.have_item_list[i] = (short)(((int)app.scr_hensu[1740 + (int)app.shop_item_list[i]] & 255) + 100);
                app.shop_price_list[i] = 0;
                i++;
            }
        }
        else if (item_grp == 2 || item_grp == 4)
        {
            // Walks the group's item_base_tbl range as display positions and maps each one through
            // soubi_item_narabi_chg_tbl[i − 100] to the actual item number, which is what gets
            // listed.
            start = (int)item_base_tbl[item_grp];
            end = (int)item_base_tbl[item_grp + 1];
            i = start;
            while (i < end)
            {
                if (item_get(app, soubi_item_narabi_chg_tbl[i - 100]) != 0)
                {
                    app.have_item_list[(int)app.have_item_list_max] = (short)soubi_item_narabi_chg_tbl[i - 100];
                    app.have_item_list_max++;
                }
                i++;
            }
        }
        else
        {
            // Lists held item numbers from item_base_tbl[item_grp] up to, but not including,
            // item_base_tbl[item_grp + 1].
            start = (int)item_base_tbl[item_grp];
            end = (int)item_base_tbl[item_grp + 1];
            i = start;
            while (i < end)
            {
                if (item_get(app, i) != 0)
                {
                    app.have_item_list[(int)app.have_item_list_max] = (short)i;
                    app.have_item_list_max++;
                }
                i++;
            }
        }
    }

    /// <summary>
    /// Inverse of soubi_item_narabi_chg_tbl for items 100 to 399: returns the position where
    /// item_no appears, for example 3 if entry 3 holds item_no. Items outside that range, or not
    /// found, come back unchanged.
    /// </summary>
    private int get_soubi_item_narabi_idx(GameLib app, int item_no)
    {
        if (item_no >= 100 && item_no < 400)
        {
            int i;
            int len = soubi_item_narabi_chg_tbl.Length;
            i = 0;
            for (; i < len; i++)
            {
                if ((int)soubi_item_narabi_chg_tbl[i] == item_no)
                {
                    break;
                }
            }
            if (i < len)
            {
                item_no = i;
            }
        }
        return item_no;
    }

    /// <summary>
    /// Raises or records play counter idx in scr_hensu by data and checks the three trophies tied
    /// to it. trophy_data_chk(app, idx) runs afterwards for every idx, including ones no case
    /// handles.
    /// </summary>
    private void Update_Counter(GameLib app, int idx, int data)
    {
        int i; int val; int trophy;
        switch (idx)
        {
            // sint_* counters are capped at 99999999 and short counters at 9999 (999 for 3228).
            // Each trophy block sends analytics index trophy + 13 once, latched by scr_flg[1730 +
            // trophy]; trophies 0 to 2 here send 13 to 15.
            case 1097:
                sint_add(app, app.scr_hensu, 1097, data);
                val = sint_get(app, app.scr_hensu, 1097);
                if (val >= 99999999)
                {
                    sint_set(app, app.scr_hensu, 1097, 99999999);
                }
                i = 0;
                while (i < 3)
                {
                    trophy = i;
                    if (trophy_jyouken_clear_chk(app, trophy) == 1 && app.scr_flg[1730 + trophy] == 0)
                    {
                        analytics_send_idx(app, 13 + i, 1);
                        app.scr_flg[1730 + trophy] = 1;
                    }
                    i++;
                }
                break;
            case 1099:
                sint_add(app, app.scr_hensu, 1099, data);
                val = sint_get(app, app.scr_hensu, 1099);
                if (val >= 99999999)
                {
                    sint_set(app, app.scr_hensu, 1099, 99999999);
                }
                i = 0;
                while (i < 3)
                {
                    trophy = 3 + i;
                    if (trophy_jyouken_clear_chk(app, trophy) == 1 && app.scr_flg[1730 + trophy] == 0)
                    {
                        analytics_send_idx(app, 16 + i, 1);
                        app.scr_flg[1730 + trophy] = 1;
                    }
                    i++;
                }
                break;
            case 1101:
                sint_add(app, app.scr_hensu, 1101, data);
                val = sint_get(app, app.scr_hensu, 1101);
                if (val >= 99999999)
                {
                    sint_set(app, app.scr_hensu, 1101, 99999999);
                }
                i = 0;
                while (i < 3)
                {
                    trophy = 9 + i;
                    if (trophy_jyouken_clear_chk(app, trophy) == 1 && app.scr_flg[1730 + trophy] == 0)
                    {
                        analytics_send_idx(app, 22 + i, 1);
                        app.scr_flg[1730 + trophy] = 1;
                    }
                    i++;
                }
                break;
            case 1103:
                // Keeps a best value, not a sum: data is capped at 999999 and stored only if it is
                // above the current value. The trophy check runs either way.
                if (data > 999999)
                {
                    data = 999999;
                }
                val = sint_get(app, app.scr_hensu, 1103);
                if (data > val)
                {
                    sint_set(app, app.scr_hensu, 1103, data);
                }
                i = 0;
                while (i < 3)
                {
                    trophy = 15 + i;
                    if (trophy_jyouken_clear_chk(app, trophy) == 1 && app.scr_flg[1730 + trophy] == 0)
                    {
                        analytics_send_idx(app, 28 + i, 1);
                        app.scr_flg[1730 + trophy] = 1;
                    }
                    i++;
                }
                break;
            case 1105:
                app.scr_hensu[1105] += (short)data;
                if (app.scr_hensu[1105] >= 9999)
                {
                    app.scr_hensu[1105] = 9999;
                }
                i = 0;
                while (i < 3)
                {
                    trophy = 39 + i;
                    if (trophy_jyouken_clear_chk(app, trophy) == 1 && app.scr_flg[1730 + trophy] == 0)
                    {
                        analytics_send_idx(app, 52 + i, 1);
                        app.scr_flg[1730 + trophy] = 1;
                    }
                    i++;
                }
                break;
            case 1012:
                // Best-value counter: data replaces the stored value only when larger, and only
                // then are trophies 18 to 20 checked.
                if (data > app.scr_hensu[1012])
                {
                    app.scr_hensu[1012] = (short)data;
                    if (app.scr_hensu[1012] >= 9999)
                    {
                        app.scr_hensu[1012] = 9999;
                    }
                    i = 0;
                    while (i < 3)
                    {
                        trophy = 18 + i;
                        if (trophy_jyouken_clear_chk(app, trophy) == 1 && app.scr_flg[1730 + trophy] == 0)
                        {
                            analytics_send_idx(app, 31 + i, 1);
                            app.scr_flg[1730 + trophy] = 1;
                        }
                        i++;
                    }
                }
                break;
            case 1009:
                if (data > app.scr_hensu[1009])
                {
                    app.scr_hensu[1009] = (short)data;
                    if (app.scr_hensu[1009] >= 9999)
                    {
                        app.scr_hensu[1009] = 9999;
                    }
                    i = 0;
                    while (i < 3)
                    {
                        trophy = 21 + i;
                        if (trophy_jyouken_clear_chk(app, trophy) == 1 && app.scr_flg[1730 + trophy] == 0)
                        {
                            analytics_send_idx(app, 34 + i, 1);
                            app.scr_flg[1730 + trophy] = 1;
                        }
                        i++;
                    }
                }
                break;
            case 3228:
                // Adds to a short counter capped at 999, with no trophies.
                app.scr_hensu[3228] += (short)data;
                if (app.scr_hensu[3228] >= 999)
                {
                    app.scr_hensu[3228] = 999;
                }
                break;
            case 1007:
                sint_add(app, app.scr_hensu, 1007, data);
                val = sint_get(app, app.scr_hensu, 1007);
                if (val >= 99999999)
                {
                    sint_set(app, app.scr_hensu, 1007, 99999999);
                }
                break;
            case 1057:
                app.scr_hensu[1057] += (short)data;
                if (app.scr_hensu[1057] >= 9999)
                {
                    app.scr_hensu[1057] = 9999;
                }
                break;
            case 1085:
                sint_add(app, app.scr_hensu, 1085, data);
                val = sint_get(app, app.scr_hensu, 1085);
                if (val >= 99999999)
                {
                    sint_set(app, app.scr_hensu, 1085, 99999999);
                }
                i = 0;
                while (i < 3)
                {
                    trophy = 6 + i;
                    if (trophy_jyouken_clear_chk(app, trophy) == 1 && app.scr_flg[1730 + trophy] == 0)
                    {
                        analytics_send_idx(app, 19 + i, 1);
                        app.scr_flg[1730 + trophy] = 1;
                    }
                    i++;
                }
                break;
            case 1010:
                if (data > 999999)
                {
                    data = 999999;
                }
                // Best-value counter capped at 999999, with no trophies.
                if (data > sint_get(app, app.scr_hensu, 1010))
                {
                    sint_set(app, app.scr_hensu, 1010, data);
                }
                break;
            case 1078:
                // data is capped before the comparison, so data above 9999 still records 9999 when
                // that beats the stored value.
                if (data > 9999)
                {
                    data = 9999;
                }
                if (data > app.scr_hensu[1078])
                {
                    app.scr_hensu[1078] = (short)data;
                    i = 0;
                    while (i < 3)
                    {
                        trophy = 24 + i;
                        if (trophy_jyouken_clear_chk(app, trophy) == 1 && app.scr_flg[1730 + trophy] == 0)
                        {
                            analytics_send_idx(app, 37 + i, 1);
                            app.scr_flg[1730 + trophy] = 1;
                        }
                        i++;
                    }
                }
                break;
            case 1077:
                app.scr_hensu[1077] += (short)data;
                if (app.scr_hensu[1077] > 9999)
                {
                    app.scr_hensu[1077] = 9999;
                }
                i = 0;
                while (i < 3)
                {
                    trophy = 30 + i;
                    if (trophy_jyouken_clear_chk(app, trophy) == 1 && app.scr_flg[1730 + trophy] == 0)
                    {
                        analytics_send_idx(app, 43 + i, 1);
                        app.scr_flg[1730 + trophy] = 1;
                    }
                    i++;
                }
                break;
            case 1003:
                // Overwrites the counter with data instead of adding to it, then caps it.
                sint_set(app, app.scr_hensu, 1003, data);
                val = sint_get(app, app.scr_hensu, 1003);
                if (val >= 99999999)
                {
                    sint_set(app, app.scr_hensu, 1003, 99999999);
                }
                break;
            case 1049:
                app.scr_hensu[1049] += (short)data;
                if (app.scr_hensu[1049] >= 9999)
                {
                    app.scr_hensu[1049] = 9999;
                }
                break;
            case 1048:
                app.scr_hensu[1048] += (short)data;
                if (app.scr_hensu[1048] > 9999)
                {
                    app.scr_hensu[1048] = 9999;
                }
                i = 0;
                while (i < 3)
                {
                    trophy = 27 + i;
                    if (trophy_jyouken_clear_chk(app, trophy) == 1 && app.scr_flg[1730 + trophy] == 0)
                    {
                        analytics_send_idx(app, 40 + i, 1);
                        app.scr_flg[1730 + trophy] = 1;
                    }
                    i++;
                }
                break;
            case 3190:
                app.scr_hensu[3190] += (short)data;
                if (app.scr_hensu[3190] >= 9999)
                {
                    app.scr_hensu[3190] = 9999;
                }
                break;
            case 3191:
                app.scr_hensu[3191] += (short)data;
                if (app.scr_hensu[3191] >= 9999)
                {
                    app.scr_hensu[3191] = 9999;
                }
                break;
            case 3490:
                app.scr_hensu[3490] += (short)data;
                if (app.scr_hensu[3490] >= 9999)
                {
                    app.scr_hensu[3490] = 9999;
                }
                i = 0;
                while (i < 3)
                {
                    trophy = 12 + i;
                    if (trophy_jyouken_clear_chk(app, trophy) == 1 && app.scr_flg[1730 + trophy] == 0)
                    {
                        analytics_send_idx(app, 25 + i, 1);
                        app.scr_flg[1730 + trophy] = 1;
                    }
                    i++;
                }
                break;
            case 1075:
                sint_add(app, app.scr_hensu, 1075, data);
                val = sint_get(app, app.scr_hensu, 1075);
                if (val >= 99999999)
                {
                    sint_set(app, app.scr_hensu, 1075, 99999999);
                }
                break;
            case 1073:
                sint_add(app, app.scr_hensu, 1073, data);
                val = sint_get(app, app.scr_hensu, 1073);
                if (val >= 99999999)
                {
                    sint_set(app, app.scr_hensu, 1073, 99999999);
                }
                break;
            case 1037:
                app.scr_hensu[1037] += (short)data;
                if (app.scr_hensu[1037] >= 9999)
                {
                    app.scr_hensu[1037] = 9999;
                }
                break;
        }
        trophy_data_chk(app, idx);
    }
}
