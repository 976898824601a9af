/*
 * Keeps each field character's game-side state (pixel positions at 60 per tile, facing, flags,
 * animation index) in step with its 3D object in FieldManager, and answers tile-passability
 * questions for walking and for leaving vehicles. map_data_get merges the base and extra map
 * layers into one hit attribute. map_hit_get reworks that attribute for the player according to
 * scr_flg[KEY_DIR_23], and land_hit_chk applies it to every tile under a character. The ship,
 * airship and rikka checks build on land_hit_chk after clearing that state or setting
 * ship_chk_cancel. Characters registered with kakoi_req are read by kakoi_hit_chk and by
 * map_hit_get, so kakoi_init must run before a new set is registered.
 */
using UnityEngine;
using System;
using Project3D;

public partial class gameSystem {

    // dice (gchr_spc 5): the face after each face 1-6
    private sbyte[][] saikoro_ptn_chg_tbl = new sbyte[][]{ new sbyte[]{ 2, 3, 4, 5, 6, 1 } };
    public static int field_pause_cnt;

    /// <summary>
    /// One update for character num that runs in fixed stages: pending height and timed animations,
    /// player facing, record slot, model build, reading back the 3D position, flag-driven
    /// visibility and shadow, turning, then animation choice. mk nonzero makes the turn immediate
    /// and also sets the position. Any nonzero lock_chk releases the direction lock. A lock_chk of
    /// 2 sets the lock again near the end.
    /// </summary>
    private void gchr_visible_ctrl(GameLib app, int num, int mk = 0, int lock_chk = 0)
    {
        float timer;
        float size;
        float rate;
        int sx;


        // A character with image number 0 gets no update at all.
        if (app.gchr_image_num[num] == 0)
            return;

        // Characters of type KEY_DIR_SC_DN or KEY_DIR_SC_UP are left untouched.
        switch (app.gchr_char_type[num])
        {
            case KEY_DIR_SC_DN:
            case KEY_DIR_SC_UP:
                return;
        }



        // Height requests and animation timeouts are applied only between moves, while the object
        // stands still.
        if (FieldManager.ObjectIsMove(num) == false)
        {
            if (app.gchr_load[num] != -1)
            {
                if (app.gchr_object_h[num] != 0)
                {
                    // A height speed of 0 forces timer 0 whatever move_time_3d_calc returns.
                    timer = move_time_3d_calc(app.gchr_object_h_spd[num]);
                    if (app.gchr_object_h_spd[num] == 0)
                        timer = 0;
                    if (app.gchr_object_h[num] == 9999)
                    {
                        // Heights are stored in tenths, and values of 10.0 or more are negative
                        // offsets. For example, 125 gives 12.5 and then -2.5, while 80 gives 8.0.
                        // A request of 9999 uses gchr_h in place of the request value.
                        size = app.gchr_h[num] / 10.0f;
                        if (size >= 10)
                            size = (size - 10.0f) * -1;
                        FieldManager.ObjectPosHigh(num, 9999, size, (float)timer);
                    }
                    else
                    {
                        size = app.gchr_object_h[num] / 10.0f;
                        if (size >= 10)
                            size = (size - 10.0f) * -1;
                        FieldManager.ObjectPosHigh(num, 9999, (float)size, (float)timer);
                    }
                    // Clearing the request makes it one-shot: the next call does not reapply it.
                    app.gchr_object_h[num] = 0;
                }
            }

            // DateTime.MinValue means no deadline. Once DateTime.Now reaches the stored time, the
            // looping model_anime_tbl[0] animation returns and gchr_anime goes back to -1 (nothing
            // pending).
            if ((app.gchr_anime_wait[num] != DateTime.MinValue) && (DateTime.Compare(DateTime.Now, app.gchr_anime_wait[num]) >= 0))
            {
                FieldManager.ObjectAnimeReset(num);
                FieldManager.ObjectAnimeSet(num, model_anime_tbl[0].animation, true);
                app.gchr_anime_wait[num] = DateTime.MinValue;
                app.gchr_anime[num] = -1;
            }
        }

        // The player's facing is refreshed only when no menu, script lock or message wait is
        // active. Otherwise the mini-map gets a 10-count draw wait.
        if ((app.mnuFlg == 0) && (!Scr_lock_chk(app)) && (app.scr_msg_wait == 0))
        {
            FieldManager.SetDirLock(num, false);

            try
            {
                app.gchr_muki[app.plyIdx] = get_chr_vec(app.plyIdx);
                FieldManager.ObjectTurnLogInit(app.plyIdx);
            }
            catch (Exception)
            {
                // 127 is the facing value that the turning code below treats as "no 4-way facing
                // to apply".
                app.gchr_muki[app.plyIdx] = 127;
            }
        }
        else
        {
            app.mini_map_draw_wait = 10;
			FieldManager.MiniMapCtrl(0x00);
        }

        // This releases the lock even if the branch above set nothing.
        if (lock_chk != 0)
            FieldManager.SetDirLock(num, false);

        // The low byte of gchr_record picks a pair of scr_hensu slots from 5880 that receive the
        // tile position. For example, record 0x103 at pixel (150, 300) writes scr_hensu[5883] = 2
        // and scr_hensu[5884] = 5. A record of -1 writes nothing.
        if (app.gchr_record[num] != -1)
        {
            sx = 5880 + (app.gchr_record[num] & 0xff);
            app.scr_hensu[sx] = (short)(app.gchr_x[num] / 60);
            app.scr_hensu[sx + 1] = (short)(app.gchr_y[num] / 60);
        }

        // A character with no position and no target only copies gchr_angle into its facing, and
        // no model is made for it.
        if ((app.gchr_x[num] == 0) && (app.gchr_y[num] == 0) && (app.gchr_object_x[num] == 0) && (app.gchr_object_y[num] == 0))
        {
            app.gchr_muki[num] = (sbyte)app.gchr_angle[num];
            return;
        }

        // Coordinates are handed over in tiles. When gchr_model_make returns 0, nothing below
        // runs.
        if (gchr_model_make(app, 0, num, 0, app.gchr_char_type[num], app.gchr_x[num] / 60, app.gchr_y[num] / 60, 9999, app.gchr_muki[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], 100, 0, 0) == 0)
            return;

        // Characters other than the player, type 5 and type KEY_DIR_1 re-aim through get_chr_vec
        // only while scripts are idle and no rotation is running.
        if ((app.gchr_char_type[num] != 5) && (app.gchr_char_type[num] != KEY_DIR_1) && (num != app.plyIdx) && (app.mnuFlg == 0) && (!Scr_lock_chk(app)) && (app.scr_msg_wait == 0) && !FieldManager.ObjectIsRotate(num))
            app.gchr_muki[num] = get_chr_vec(num);

        
        // 3D x and z map to gchr_x and gchr_y at 60 pixels per unit. A zero x or y is read as an
        // object that has not been placed.
        Vector3 pos = FieldManager.ObjectPosGet(num);




        if ((pos.x != 0) && (pos.y != 0))
        {
            if ((app.gchr_x[num] == 0) && (app.gchr_y[num] == 0) && (app.gchr_object_x[num] == 0) && (app.gchr_object_y[num] == 0))
            {
                FieldManager.ObjectPosSet(num, 0, 0, 0, 0, 0);
                app.gchr_x[num] = app.gchr_object_x[num];
                app.gchr_y[num] = app.gchr_object_y[num];
                app.gchr_flg[num] &= ~0x20;
                app.gchr_s_chr[num] = 99;
            }
        }
        else if ((app.gchr_object_x[num] != 0) && (app.gchr_object_y[num] != 0))
        {
            if (app.gchr_muki[num] != 127)
            {
                // This turns facing 1 to 4 into degrees. Facing 1 gives 0, 2 gives 270, 3 gives
                // 180 and 4 gives 90. The & 3 makes facing 5 behave like 1.
                rate = ((360 - (((app.gchr_muki[num] - 1) & 3) * 90)) % 360);
                FieldManager.ObjectPosSet(num, 9999.0f, 9999, 9999, rate, 0);
            }
        }

        // The 3D position becomes the game position, so pos.x 2.5 gives pixel 150. The cast
        // truncates.
        if (pos.x != 0)
        {
            app.gchr_x[num] = (short)(pos.x * 60);
            app.gchr_y[num] = (short)(pos.z * 60);

            if (FieldManager.ObjectIsMove(num) == false)
            {
                // While idle, values within chk_ofs distance 2 of the target snap onto it, so
                // truncation cannot leave the character just short.
                if (chk_ofs(app.gchr_x[num], app.gchr_object_x[num]) < 2)
                    app.gchr_x[num] = app.gchr_object_x[num];
                if (chk_ofs(app.gchr_y[num], app.gchr_object_y[num]) < 2)
                    app.gchr_y[num] = app.gchr_object_y[num];
            }
        }

        // Flag changes are handled once, by comparing against gchr_flg_old, which is updated
        // below.
        if (app.gchr_flg_old[num] != app.gchr_flg[num])
        {
            // Bit 0x20 hides the character. An unplaced object, or one where AreaCheck is true, is
            // locked and deactivated. The look target is also cleared, and the position jumps to
            // the target.
            if ((app.gchr_flg[num] & 0x20) != 0)
            {
                if ((pos.x == 0) || 
                    (pos.y == 0) ||
                    (FieldManager.AreaCheck(num)))
                {
                    FieldManager.SetDirLock(num, true);
                    FieldManager.SetActive(num, false);
                }
                app.gchr_s_chr[num] = 99;

                app.gchr_x[num] = app.gchr_object_x[num];
                app.gchr_y[num] = app.gchr_object_y[num];
            }
            else
            {
                if ((pos.x == 0) ||
                        (pos.y == 0) ||
                        (FieldManager.AreaCheck(num))
                )
                {
                    FieldManager.SetActive(num, true);
                }
            }

            app.gchr_flg_old[num] = app.gchr_flg[num];

            // Bit 0x40000000 turns the shadow off and a clear bit turns it on. FieldManager
            // failures are only logged, so the update goes on.
            if ((app.gchr_flg[num] & 0x40000000) != 0)
            {
                try
                {
                    FieldManager.SetShadow(num, false);
                }
                catch (Exception)
                {
                    Debug.LogError("## ShadowOFF error :" + num);
                }
            }
            else
            {
                try
                {
                    FieldManager.SetShadow(num, true);
                }
                catch (Exception)
                {
                    Debug.LogError("## ShadowON error :" + num);
                }
            }
        }

        // This re-activates a visible, placed, in-area character on every call while the field is
        // not paused, unless both suspend/resume values are nonzero.
        if ((GSYS.ev_suspend_resume_flg == 0) || (GSYS.ev_suspend_resume_scr_wait == 0))
        {
            if ((GSYS.field_pause_cnt == 0) && (app.gchr_x[num] != 0) && (app.gchr_y[num] != 0) && (FieldManager.AreaCheck(num)) && ((app.gchr_flg[num] & 0x20) == 0))
            {
                FieldManager.SetActive(num, true);
            }
        }

        // Turning applies only to visible characters that have a nonzero position.
        if (((app.gchr_flg[num] & 0x20) == 0) && (app.gchr_x[num] != 0 && app.gchr_y[num] != 0))
        {
            // A look target (gchr_s_chr other than 99 or 255) survives only while a script lock or
            // message wait is active. Once both are idle it is dropped.
            if (((app.gchr_s_chr[num] != 99) && (app.gchr_s_chr[num] != 255)) && (!Scr_lock_chk(app)) && (app.scr_msg_wait == 0))
                app.gchr_s_chr[num] = 99;

            // Types 2, 5 and KEY_DIR_1, facing 127, or a live look target all use free-angle
            // turning toward gchr_s_chr. The other image types use the 4-way facing below.
            if ((app.gchr_char_type[num] == 2) || (app.gchr_char_type[num] == 5) || (app.gchr_char_type[num] == KEY_DIR_1) || (app.gchr_muki[num] == 127) || ((app.gchr_s_chr[num] != 99) && (app.gchr_s_chr[num] != 255)))
            {
                switch (app.gchr_s_chr[num] & 0xff)
                {
                    case 99:
                    case 255:
                        break;
                    default:
                        sx = app.gchr_s_chr[num] & 0xff;
                        if (!FieldManager.ObjectIsRotate(num)) {
                            // search_deg4096 measures a full turn as 4096 units. Adding 1024
                            // shifts it by a quarter turn, and 0.087890625 (360/4096) converts to
                            // degrees. For example, deg 0 gives 90 degrees and deg 3072 gives 0.
                            int deg = (int)search_deg4096(app.gchr_x[num], app.gchr_y[num], app.gchr_x[sx], app.gchr_y[sx], 3);

                            if ((deg != -1) && (app.gchr_x[sx] != 0) && (app.gchr_y[sx] != 0))
                            {
                                // Setting facing 127 keeps the 4-way branch from overriding this
                                // free angle later.
                                FieldManager.ObjectPosSet(num, 9999f, 0, 9999, 0.087890625f * ((deg + 1024) % 4096), 0.3f);
                                app.gchr_muki[num] = 127;
                            }
                        }
                        break;
                }
            }
            else if ((app.gchr_image_num[num] != KEY_DIR_ANA_ALL2) && (app.gchr_image_num[num] != KEY_DIR_ANA_ALL4) && (app.gchr_image_num[num] != KEY_DIR_ALL))
            {
                // 0.18 is passed as the last ObjectPosSet argument for a gradual turn. mk, or a
                // muki_wait of -1, uses 0 and clears the wait.
                rate = 0.18f;
                if ((mk != 0) || (app.gchr_muki_wait[num] == -1))
                {
                    app.gchr_muki_wait[num] = 0;
                    rate = 0.0f;
                }

                // A positive muki_wait postpones turning by one call per count. The player, while
                // free to act, is skipped because its facing came from get_chr_vec above.
                if (app.gchr_muki_wait[num] > 0)
                {
                    app.gchr_muki_wait[num]--;
                }
                else if (!((num == app.plyIdx) && (app.mnuFlg == 0) && (!Scr_lock_chk(app)) && (app.scr_msg_wait == 0)))
                {
                    sx = app.gchr_move_muki_dir[num];
                    FieldManager.SetMoveAngleAdd(sx);

                    if (app.gchr_muki[num] != 127)
                    {
                        if (mk != 0)
                        {
                            // With mk set, the object is also moved to the current tile position
                            // (pixels / 60). Otherwise only the angle changes.
                            FieldManager.ObjectPosSet(num, app.gchr_x[num] / 60.0f, 9999, app.gchr_y[num] / 60.0f, ((360 - ((float)((app.gchr_muki[num] - 1) & 3) * 90)) % 360), 0);
                        }
                        else
                        {
                            FieldManager.ObjectPosSet(num, 9999.0f, 9999, 9999, (360 - ((float)((app.gchr_muki[num] - 1) & 3) * 90)) % 360, rate);
                        }
                    }

                    // This clears bit 7, so a stored direction of -126 (0x82) becomes 2.
                    app.gchr_move_muki_dir[num] = (sbyte)((sbyte)app.gchr_move_muki_dir[num] & 0x7f);
                }
            }

            if (lock_chk == 2)
            {
                FieldManager.SetDirLock(num, true);
            }
        }

        // Bit 0x80 of gchr_anime marks an animation already started. A value of -1 means none is
        // pending.
        if (!FieldManager.ObjectIsMove(num))
        {
            if (!FieldManager.ObjectIsRotate(num))
            {
                // A pending animation starts only when the object neither moves nor rotates.
                // anime_time is in hundredths of a second, so 150 sets a deadline 1.5 s ahead and
                // 0 sets no deadline.
                if ((app.gchr_anime[num] >= 0) && ((app.gchr_anime[num] & 0x80) == 0))
                {
                    FieldManager.ObjectAnimeReset(num);
                    FieldManager.ObjectAnimeSet(num, model_anime_tbl[app.gchr_anime[num]].animation, model_anime_tbl[app.gchr_anime[num]].anime_trg);
                    if (model_anime_tbl[app.gchr_anime[num]].anime_time != 0)
                    {
                        app.gchr_anime_wait[num] = DateTime.Now;
                        app.gchr_anime_wait[num] = app.gchr_anime_wait[num].AddSeconds(model_anime_tbl[app.gchr_anime[num]].anime_time / 100.0f);
                    }
                    else
                    {
                        app.gchr_anime_wait[num] = DateTime.MinValue;
                    }
                    app.gchr_anime[num] |= 0x80;
                }
            }
            else if ((app.gchr_anime[num] >= 0) && ((app.gchr_anime[num] & 0x80) != 0) && (app.gchr_anime_wait[num] != DateTime.MinValue))
            {
                // A timed animation interrupted by rotation drops its started bit and shows idle.
                // Because the index is kept, it restarts once the rotation ends.
                app.gchr_anime[num] &= 0x7f;
                FieldManager.ObjectAnimeReset(num);
                FieldManager.ObjectAnimeSet(num, gameSystem.model_anime_tbl[0].animation, true);
            }
        }
        else if ((app.gchr_anime[num] == -1) || ((app.gchr_anime[num] != -1) && ((app.gchr_anime[num] & 0x80) != 0)))
        {
            // While moving, the walk animation replaces "none" or a timed started animation. -1
            // becomes 128 and then 0, which leaves index 0 to play when the character stops.
            int refresh_flg = 0;
            if (app.gchr_anime[num] == -1)
            {
                app.gchr_anime[num] = 128;
                refresh_flg = 1;
            }
            // A started animation with no deadline keeps playing during the move.
            if (((app.gchr_anime[num] & 0x80) != 0) && (app.gchr_anime_wait[num] != DateTime.MinValue))
                refresh_flg = 1;
            if (refresh_flg != 0)
            {
                app.gchr_anime[num] &= 0x7f;
                FieldManager.ObjectAnimeReset(num);
                FieldManager.ObjectAnimeSet(num, gameSystem.model_anime_walk_tbl[0].animation, true);
            }
        }

    }
    /// <summary>
    /// Runs the visibility update and then makes the current position the new target, so the next
    /// call sees no pending move. It returns 0.
    /// </summary>
    private int gctrl_gchr_think( GameLib app, int num, int flg )
    {
        gchr_visible_ctrl( app, num );


        app.gchr_object_x[num] = app.gchr_x[num];
        app.gchr_object_y[num] = app.gchr_y[num];

        return 0;
    }
    /// <summary>
    /// Counts gchr_muki_chg down by one per call and returns false while it was nonzero. A count of
    /// 2 gives false, false, then true on the third call.
    /// </summary>
    private bool muki_chg_chk( GameLib app, int num )
    {
        if( app.gchr_muki_chg[num] != 0 )
        {
            app.gchr_muki_chg[num]--;
            if( app.gchr_muki_chg[num] == 0 )
            {
            }
            return false;
        }
        return true;
    }
    /// <summary>
    /// Gives a hit value just below atrWlk[1], never below 0. land_hit_chk treats values below
    /// atrWlk[1] as passable, so callers use this to mark a tile as walkable.
    /// </summary>
    private int move_ok_hit_get( GameLib app )
    {
        int wkhit = app.atrWlk[1] - 1;
        if( wkhit < 0 )
            wkhit = 0;
        return wkhit;
    }
    /// <summary>
    /// True when hit is in [atrWlkStiStart, atrWlk[KEY_DIR_9]). Otherwise it retries with
    /// map_hit_base, which is the base tile read by the most recent map_data_get call.
    /// </summary>
    public bool toti_kaidan_chk( GameLib app, int hit )
    {
        bool rt = false;

        if( ((hit >= app.atrWlkStiStart) && (hit < app.atrWlk[KEY_DIR_9])) )
        {
            rt = true;
        }
        else if( hit != app.map_hit_base )
        {
            hit = app.map_hit_base;
            if( ((hit >= app.atrWlkStiStart) && (hit < app.atrWlk[KEY_DIR_9])) )
                rt = true;
        }
        return rt;
    }
    /// <summary>
    /// Off-map tiles return atrWlk[1], the lowest blocking value, so edges act as walls. Only the
    /// low 12 bits of each layer count.
    /// </summary>
    public int map_data_get( GameLib app, int mx, int my )
    {
        int hit;
        int hitex;
		if (mx < 0 || my < 0 || mx >= app.map_size_x || my >= app.map_size_y)
        {
            hit = app.atrWlk[1];
            return hit;
        }


    
        hit = app.map_data[mx][my]&4095;
       


        hitex = -1;
        // An extra-layer value of -1 means there is nothing there. Hits in (atrWlk[KEY_DIR_10] -
        // count, atrWlk[KEY_DIR_10]] are ignored. For example, a top of 200 with count 5 ignores
        // 196 to 200.
        if( app.map_ex_data[mx][my] != -1 )
        {
            hitex = ( app.map_ex_data_hit[mx][my] & 4095 );
            if( (app.atrWlkCnt[KEY_DIR_10] > 0) && (hitex > (app.atrWlk[KEY_DIR_10]-app.atrWlkCnt[KEY_DIR_10])) && (hitex <= (app.atrWlk[KEY_DIR_10])) )
                hitex = -1;
        }

        // These side results are read later by map_hit_get and toti_kaidan_chk. map_hit_umi is 1
        // when either layer falls in (atrWlk[1], atrWlk[3]] and that band has a nonzero count.
        app.map_hit_base = hit;
        app.map_hit_umi = 0;

        if( (app.atrWlkCnt[3] > 0) && (hit > app.atrWlk[1]) && (hit <= app.atrWlk[3]) )
            app.map_hit_umi = 1;
        else if( (hitex != -1) && (app.atrWlkCnt[3] > 0) && (hitex > app.atrWlk[1]) && (hitex <= app.atrWlk[3]) )
            app.map_hit_umi = 1;
        

        // The extra layer wins over a passable base tile or any umi tile. Otherwise it is used
        // only when it is itself passable or the tile is umi.
        if( ((hit < app.atrWlk[1]) || (app.map_hit_umi != 0)) && (hitex != -1) )
        {
            hit = app.map_ex_data_hit[mx][my]&4095;
        }
        else if( ((hitex != -1) && ((hitex < app.atrWlk[1]) || (app.map_hit_umi != 0))) )
        {
            hit = hitex;
        }
        return hit;
    }
    /* 戻り値 99はマップ移動 */
    public int map_hit_get( GameLib app, int num, int mx, int my, int mode = 0 )
    {
        int hit;
        // Only the player's hits are reworked, according to mode and scr_flg[KEY_DIR_23]. Mode 99
        // probes for a map move, and in that mode the result 99 is returned where a move is
        // allowed.
        hit = map_data_get( app, mx, my );

        if( num == app.plyIdx )
        {
            // kotei_flo_chk tiles are walkable whatever the map holds.
            if( kotei_flo_chk( app, mx, my ) != 0 )
                hit = move_ok_hit_get( app );

            // On-foot rules apply when the state is 0, when mode is nonzero, or when state 1 is
            // under water. Registered kakoi boxes decide first: 1 gives walkable, 0 gives blocked,
            // and -1 falls through to the band test.
            if( (mode != 99) && ((mode != 0) || (app.scr_flg[KEY_DIR_23] == 0) || ((app.scr_flg[KEY_DIR_23] == 1) && (now_submarine_chk( app ) == 1))) )
            {
                int kakoi_check = kakoi_wlk_chk(app, mx, my);
                if (kakoi_check != -1)
                {
                    if (kakoi_check != 0)
                    {
                        hit = move_ok_hit_get(app);
                    }
                    else
                    {
                        hit = app.atrWlk[1];
                    }
                }
                else if ((hit >= app.atrWlk[KEY_DIR_7]) && (hit <= app.atrWlk[3]))
                {
                    // Hits in [atrWlk[KEY_DIR_7], atrWlk[3]] are blocked on foot.
                    hit = app.atrWlk[1];
                }
            }
            else if( (mode == 99) || (app.ship_chk_cancel == 0) )
            {
                int put;

                // State 2 passes every tile.
                if( (mode != 99) && (app.scr_flg[KEY_DIR_23] == 2) )
                {
                    hit = move_ok_hit_get( app );
                }
                else if( (mode != 99) && (app.scr_flg[KEY_DIR_23] == 5) )
                {
                    put = app.map_data_put[mx][my]&0xffff;
                    // State 5 passes both the [KEY_DIR_7, 3] and [8, KEY_DIR_5] bands and leaves
                    // other hits unchanged.
                    if( ((hit >= app.atrWlk[KEY_DIR_7]) && (hit <= app.atrWlk[3])) || ((hit >= app.atrWlk[8]) && (hit <= app.atrWlk[KEY_DIR_5])) )
                        hit = move_ok_hit_get( app );
                }
                else if( (hit >= app.atrWlk[KEY_DIR_7]) && (hit <= app.atrWlk[3]) )
                {
                    // In the remaining states the [KEY_DIR_7, 3] band becomes passable.
                    if( mode == 99 )
                        return 99;

                    hit = move_ok_hit_get( app );
                }
                else if( (app.map_hit_umi != 0) && ((hit > app.atrWlk[3]) && (hit <= app.atrWlk[KEY_DIR_5])) )
                {
                    if( mode == 99 )
                        return 99;
                    // On umi tiles, hits in (atrWlk[3], atrWlk[KEY_DIR_5]] are swapped to their
                    // paired band.
                    hit = map_toti_hanten( app, hit );
                }
                else if( (hit < app.atrWlk[1]) || ((hit > app.atrWlk[1]) && app.map_hit_umi == 0) )
                {
                    // Other hits become blocked, including hits that were passable on foot. A hit
                    // exactly equal to atrWlk[1] is left as it is.
                    hit = app.atrWlk[1];
                }
            }
            else
            {
                // This branch runs while ship_chk_cancel is set: only the [KEY_DIR_7, 3] band is
                // blocked and kakoi boxes are not consulted.
                if( (hit >= app.atrWlk[KEY_DIR_7]) && (hit <= app.atrWlk[3]) )
                    hit = app.atrWlk[1];
            }
        }
        return hit;
    }
    /// <summary>
    /// Tests bands in the written order and swaps a hit into its paired band. The first band whose
    /// top atrWlk[k] is not below hit, and whose count is positive, decides. For example, a hit in
    /// KEY_DIR_1's band becomes atrWlk[KEY_DIR_2]. If no band matches, hit comes back unchanged.
    /// </summary>
    private int map_toti_hanten( GameLib app, int hit )
    {
               if( (hit <= app.atrWlk[KEY_DIR_8]) && (app.atrWlkCnt[KEY_DIR_8] > 0) )
            hit = app.atrWlk[1];
        else if( (hit <= app.atrWlk[8])  && (app.atrWlkCnt[8] > 0) )
            hit = app.atrWlk[9];
        else if( (hit <= app.atrWlk[9])  && (app.atrWlkCnt[9] > 0) )
            hit = app.atrWlk[8];
        else if( (hit <= app.atrWlk[10])  && (app.atrWlkCnt[10] > 0) )
            hit = app.atrWlk[11];
        else if( (hit <= app.atrWlk[11])  && (app.atrWlkCnt[11] > 0) )
            hit = app.atrWlk[10];

        else if( (hit <= app.atrWlk[KEY_DIR_SC_UP])  && (app.atrWlkCnt[KEY_DIR_SC_UP] > 0) )
            hit = app.atrWlk[KEY_DIR_5];
        else if( (hit <= app.atrWlk[KEY_DIR_SC_DN])  && (app.atrWlkCnt[KEY_DIR_SC_DN] > 0) )
            hit = app.atrWlk[KEY_DIR_4];
        else if( (hit <= app.atrWlk[14])  && (app.atrWlkCnt[14] > 0) )
            hit = app.atrWlk[KEY_DIR_3];
        else if( (hit <= app.atrWlk[KEY_DIR_1])  && (app.atrWlkCnt[KEY_DIR_1] > 0) )
            hit = app.atrWlk[KEY_DIR_2];
        else if( (hit <= app.atrWlk[KEY_DIR_2])  && (app.atrWlkCnt[KEY_DIR_2] > 0) )
            hit = app.atrWlk[KEY_DIR_1];
        else if( (hit <= app.atrWlk[KEY_DIR_3])  && (app.atrWlkCnt[KEY_DIR_3] > 0) )
            hit = app.atrWlk[14];
        else if( (hit <= app.atrWlk[KEY_DIR_4])  && (app.atrWlkCnt[KEY_DIR_4] > 0) )
            hit = app.atrWlk[KEY_DIR_SC_DN];
        else if( (hit <= app.atrWlk[KEY_DIR_5])  && (app.atrWlkCnt[KEY_DIR_5] > 0) )
            hit = app.atrWlk[KEY_DIR_SC_UP];
        return hit;
    }
    // 1 while the ship runs under water (submarine_flg; a new map starts it surfaced).
    private int now_submarine_chk( GameLib app )
    {
        return app.submarine_flg;
    }
    // 1 when character num can stand with its square at pixel (x, y): every tile under it passes
    // map_hit_get for that character (on foot, or the vehicle it rides).
    private int land_hit_chk( GameLib app, int num, int x, int y )
    {
        // A size of 0 or less counts as one tile (60).
        int sx = (app.gchr_atr_size_x[num] > 0) ? app.gchr_atr_size_x[num] : 60;
        int sy = (app.gchr_atr_size_y[num] > 0) ? app.gchr_atr_size_y[num] : 60;
        // Negative coordinates are rejected, because -30 / 60 would truncate to tile 0.
        if( x < 0 || y < 0 )
            return 0;
        // The tile span covers the last pixel of the box. At x = 90 with size 60, tiles 1 through
        // 149 / 60 = 2 are checked.
        for( int mx = x / 60; mx <= (x + sx - 1) / 60; mx++ )
        {
            for( int my = y / 60; my <= (y + sy - 1) / 60; my++ )
            {
                if( map_hit_get( app, num, mx, my, 0 ) >= app.atrWlk[1] )
                    return 0;
            }
        }
        return 1;
    }
    /// <summary>
    /// Returns 1 when the player may step off onto the tile it faces. The test uses map_hit_get's
    /// ship_chk_cancel rules and requires the spot to be free of characters, except a type-11
    /// character. Put value 59 refuses the landing.
    /// </summary>
    private int ship_oriru_chk( GameLib app )
    {
        int rt = 0;
        int num = app.plyIdx;
        int x;
        int y;
        int put;
        // Must be cleared again before return, or later map_hit_get calls keep the cancel rules.
        app.ship_chk_cancel = 1;


        x = muki_pos_get( app, 0, app.gchr_x[num], app.gchr_muki[num] );
        y = muki_pos_get( app, 1, app.gchr_y[num], app.gchr_muki[num] );


        if( land_hit_chk( app, num, x, y ) != 0 )
        {
            int idx = chr_idx_search( app, num, (short)x, (short)y, 5 );
            // chr_idx_search returning a negative index means no character is there.
            if( (idx < 0) || (app.gchr_char_type[idx] == 11) )
            {
                put = app.map_data_put[x/60][y/60]&0xffff;
                rt = 1;

                /* オブジェクト届かないエリア */
                int[,] non_ship_area_2d;
                non_ship_area_2d = new int[,] {
                            // タイプ 要素検索
                            {0, 59, 59},
                };
                for (int k = 0; k < non_ship_area_2d.GetLength(0); k++)
                {
                    if (non_ship_area_2d[k, 0] == 0)
                    {
                        if ((put >= non_ship_area_2d[k, 1]) && (put <= non_ship_area_2d[k, 2]))
                        {
                            rt = 0;
                            break;
                        }
                    }
                }
            }
        }
        app.ship_chk_cancel = 0;
        return rt;
    }
    /// <summary>
    /// Returns 0 when landing is refused, 1 for a normal landing, and 3 for the special put tile.
    /// It evaluates the player's own spot, or with mode 2 the tile under the player's centre.
    /// </summary>
    private int airship_oriru_chk( GameLib app, int mode )
    {
        int rt = 0;

        int[,] non_ship_area_2d;
        non_ship_area_2d = new int[,] {
                    // タイプ 要素検索
                    {0, 23, 67},
                    {0, 69, 69},
                    {0, 71, 72},
                    {0, 74, 74},
                    {0, 136, 146},
                    {0, 153, 156},
                    {0, 159, 166},
                    {0, 170, 174},
                    {0, 187, 191},
                    {0, 204, 206},
                    {1, 11, 13},      // エリアセンス対応
                    {1, 28, 33},
                    {1, 45, 50},
                    {1, 66, 67},
                    {1, 136, 147},
                    {1, 153, 164},
                    {1, 170, 181},
                    {1, 204, 204},
                    {1, 206, 207},
                    {1, 209, 210},
                    {1, 212, 213},
                    {1, 215, 215},
                    {1, 221, 232},
        };

        int j;
		int airshipmap = 76;
		int altmap_ok = 0;

        sbyte bk;
        // Clearing the state makes land_hit_chk use on-foot rules, including kakoi boxes. It is
        // restored before chr_hit_chk2 and talk_chk run.
        bk = app.scr_flg[KEY_DIR_23];
        app.scr_flg[KEY_DIR_23] = 0;

        int xx, yy;
        int x, y;
        int i;

        x = xx = app.gchr_x[app.plyIdx];
        y = yy = app.gchr_y[app.plyIdx];
        // This snaps to the tile under the centre, so x 100 with size 60 gives (130 / 60) * 60 =
        // 120.
        if (mode == 2)
        {
            x = ((app.gchr_x[app.plyIdx] + (app.gchr_atr_size_x[app.plyIdx] / 2)) / 60) * 60;
            y = ((app.gchr_y[app.plyIdx] + (app.gchr_atr_size_y[app.plyIdx] / 2)) / 60) * 60;
        }
        // The snapped position is written into the player for the helper calls and restored from
        // xx and yy at the end.
        app.gchr_x[app.plyIdx] = (short)x;
        app.gchr_y[app.plyIdx] = (short)y;

        // Extra check for new alternative map.
        if (app.scr_hensu[299] == 0)
        {
            // When scr_hensu[299] is 0, put value 76 enables a landing that skips the land and
            // character tests. talk_chk must still find nothing.
            int ax = x / 60;
            int ay = y / 60;
            if (ax >= 0 && ax < app.map_data_put.Length && ay >= 0 && ay < app.map_data_put[ax].Length)
            {
                int pt = app.map_data_put[ax][ay] & 0xffff;
                if (pt == airshipmap)
                {
                    altmap_ok = 1;
                }
            }
        }

        //--------------------------//
        i = land_hit_chk(app, app.plyIdx, x, y);

        app.scr_flg[KEY_DIR_23] = bk;
        if (((i != 0) && (chr_hit_chk2(app, app.plyIdx, x, y) == -1)) || altmap_ok == 1)
        {
            if( (talk_chk( app, app.plyIdx, x, y, app.gchr_move_muki[app.plyIdx], 0 ) == -1))
            {
                // エアシップ下船エリアのチェック
                if (altmap_ok == 1)
                {
                    rt = 3;
                }
                else
                {
                    int put;
                    int wkX, wkY;
                    wkX = x / 60;
                    wkY = y / 60;
                    put = app.map_data_put[wkX][wkY] & 0xffff;
                    // The type-0 rows act as the ranges the put value must fall in. Without a
                    // match, rt stays 0.
                    for (j = 0; j < non_ship_area_2d.GetLength(0); j++)
                    {
                        if (non_ship_area_2d[j, 0] == 0)
                        {
                            if ((put >= non_ship_area_2d[j, 1]) && (put <= non_ship_area_2d[j, 2]))
                            {
                                // j = -1 marks a match, because a loop that runs out leaves j
                                // equal to the row count.
                                j = -1;	// ループ終端への対応
                                break;
                            }
                        }
                    }
                    // エリアセンス対応
                    if (j == -1)
                    {
                        int map_ex_put = app.map_ex_data[wkX][wkY];
                        for (j = 0; j < non_ship_area_2d.GetLength(0); j++)
                        {
                            // The extra layer must be empty (-1) or inside a type-1 range for the
                            // landing to pass.
                            if ((map_ex_put == -1) || ((non_ship_area_2d[j, 0] == 1) && (map_ex_put >= non_ship_area_2d[j, 1]) && (map_ex_put <= non_ship_area_2d[j, 2])))
                            {
                                j = -1;	// ループ終端への対応
                                break;
                            }
                        }
                        if (j == -1)
                        {
                            rt = 1;
                        }
                    }
                }
            }
        }
        // The player's real position is restored on every path.
        app.gchr_x[app.plyIdx] = (short)xx;
        app.gchr_y[app.plyIdx] = (short)yy;
        return rt;
    }
    /// <summary>
    /// Returns 1 when the player's spot (tile-snapped by centre in mode 2) passes on-foot land
    /// rules and is free of characters and talk targets. A put value inside any type-0 range
    /// returns 0.
    /// </summary>
    private int rikka_oriru_chk( GameLib app, int mode )
    {
        int rt = 0;

        /* オブジェクト届かないエリア */
        int[,] non_ship_area_2d;
        non_ship_area_2d = new int[,] {
                    // タイプ 要素検索
                    {0, 4, 5},
                    {0, 10, 10},
                    {0, 31, 31},
                    {0, 47, 47},
                    {0, 63, 63},
                    {0, 79, 79},
                    {0, 95, 95},
                    {0, 111, 111},
                    {0, 115, 115},
                    {0, 131, 131},
                    {0, 147, 147},
                    {0, 8, 9},
                    {0, 12, 13},
                    {1, 136, 138},         // エリアセンス対応
                    {1, 139, 141},         // エリアセンス対応
        };
        sbyte bk;
        short plyPos_x;
        short plyPos_y;
        bk = app.scr_flg[KEY_DIR_23];
        int i, j;

        // The state is cleared only around land_hit_chk so that on-foot rules apply there. The
        // player's own position is never modified.
        app.scr_flg[KEY_DIR_23] = 0;
        plyPos_x = app.gchr_x[app.plyIdx];
        plyPos_y = app.gchr_y[app.plyIdx];
        if (mode == 2)
        {
            plyPos_x = (short)(((app.gchr_x[app.plyIdx] + (app.gchr_atr_size_x[app.plyIdx] / 2)) / 60) * 60);
            plyPos_y = (short)(((app.gchr_y[app.plyIdx] + (app.gchr_atr_size_y[app.plyIdx] / 2)) / 60) * 60);
        }
        i = land_hit_chk(app, app.plyIdx, plyPos_x, plyPos_y);

        app.scr_flg[KEY_DIR_23] = bk;
        if( (i != 0) && (chr_hit_chk2( app, app.plyIdx, plyPos_x, plyPos_y ) == -1) )
        {
            if( (talk_chk( app, app.plyIdx, plyPos_x, plyPos_y, app.gchr_move_muki[app.plyIdx], 0 ) == -1))
            {
                int put;
                int wkX, wkY;
                wkX = plyPos_x / 60;
                wkY = plyPos_y / 60;
                rt = 1;
                put = app.map_data_put[wkX][wkY] & 0xffff;
                for (j = 0; j < non_ship_area_2d.GetLength(0); j++)
                {
                    if (non_ship_area_2d[j, 0] == 0)
                    {
                        if ((put >= non_ship_area_2d[j, 1]) && (put <= non_ship_area_2d[j, 2]))
                        {
                            rt = 0;
                            break;
                        }
                    }
                }
            }
        }
        return rt;
    }
    /// <summary>
    /// Returns 2 regardless of app.
    /// </summary>
    private int airship_typ_get( GameLib app )
    {
        int rt;
        rt = 2;
        return rt;
    }
    /// <summary>
    /// Empties the kakoi list that kakoi_req fills. Entries stay registered until this runs.
    /// </summary>
    private void kakoi_init( GameLib app )
    {
        app.kakoi_cnt = 0;
    }
    /// <summary>
    /// Appends num at kakoi_cnt. Duplicates are stored again.
    /// </summary>
    private void kakoi_req( GameLib app, int num )
    {
        int cnt;
        cnt = app.kakoi_cnt;
        app.kakoi_num[cnt] = num;
        app.kakoi_cnt++;
    }
    /// <summary>
    /// Returns the first registered character whose pixel box holds num's top-left point, or -1.
    /// The box includes x but excludes x + size: a box at 120 with size 60 covers 120 to 179.
    /// </summary>
    private int kakoi_hit_chk( GameLib app, int num )
    {
        int rt = -1;

        int pl_x;
        int pl_y;
        int no;

        int i;

        pl_x = app.gchr_x[num];
        pl_y = app.gchr_y[num];

        for( i = 0;i < app.kakoi_cnt;i++ )
        {
            no = app.kakoi_num[i];
            if( (pl_x >= app.gchr_x[no]) && (pl_x < (app.gchr_x[no]+app.gchr_atr_size_x[no])) &&
                (pl_y >= app.gchr_y[no]) && (pl_y < (app.gchr_y[no]+app.gchr_atr_size_y[no])) )
            {
                rt = no;
                break;
            }
        }
        return rt;
    }
    /// <summary>
    /// Tile version of the box test used by map_hit_get. It returns -1 outside every box and 0 for
    /// a blocked tile inside one. It returns 1 for the tile one right and two down from the box
    /// corner, which stays walkable.
    /// </summary>
    private int kakoi_wlk_chk( GameLib app, int mx, int my )
    {
        int rt = -1;
        int i;
        int pl_x;
        int pl_y;
        int pl_size_x;
        int pl_size_y;

        int no;

        for( i = 0;i < app.kakoi_cnt;i++ )
        {
            no = app.kakoi_num[i];

            // Sizes are cut to whole tiles, so a box at tile (4, 6) sized 180 covers tiles 4-6 by
            // 6-8 with (5, 8) open. A size under 60 covers no tiles.
            pl_x = app.gchr_x[no] / 60;
            pl_y = app.gchr_y[no] / 60;
            pl_size_x = app.gchr_atr_size_x[no] / 60;
            pl_size_y = app.gchr_atr_size_y[no] / 60;

            if( (mx >= pl_x) && (mx < (pl_x+pl_size_x)) &&
                (my >= pl_y) && (my < (pl_y+pl_size_y)) )
            {
                rt = 0;
                if( (mx == (pl_x+1)) && (my == (pl_y+2)) )
                    rt = 1;
                break;
            }
        }
        return rt;
    }
    /// <summary>
    /// Stores the tile origin under the player's centre, using the same formula as mode 2 of the
    /// disembark checks.
    /// </summary>
    private void airship_ori_pos_hosei( GameLib app )
    {
        app.air_ship_obj_x = (short)(((app.gchr_x[app.plyIdx] + (app.gchr_atr_size_x[app.plyIdx] / 2)) / 60) * 60);
        app.air_ship_obj_y = (short)(((app.gchr_y[app.plyIdx] + (app.gchr_atr_size_y[app.plyIdx] / 2)) / 60) * 60);
    }
    private bool airship_top_chk( GameLib app, int num )
    {
        bool rt = false;

		if (num == app.plyIdx)
		{
			// For the player this needs state 2 and air_ship_ofy of at least KEY_DIR_SHARP. Other
			// characters need image 99 and a gchr_z of at least 48 * 4096.
			if ( ( (app.scr_flg[KEY_DIR_23] == 2) && ( (app.air_ship_ofy >= KEY_DIR_SHARP) )))
				rt = true;
		}
		else
		{
			/* ２Ｄのシリンダを使用しているので実験的に下記とする */
			if( (app.gchr_image_num[num] == 99 ) && ( ( app.gchr_z[num]/4096.0f ) >= 48.0f ) )
				rt = true;
		}

        return rt;
    }
    /// <summary>
    /// Advances a die to its next face. The table has one row, so gchr_spc must be 5.
    /// </summary>
    private void sai_change_set( GameLib app, int num )
    {
        int type;
        int image_num;
        type = app.gchr_spc[num] - 5;
        image_num = app.gchr_image_num[num] - 1;
        // An out-of-range face (image 0 or above 6) starts again from index 0, giving face 2.
        // Image 6 gives face 1.
        if( (image_num < 0) || (image_num >= saikoro_ptn_chg_tbl[type].Length) )
            image_num = 0;
        app.gchr_image_num[num] = saikoro_ptn_chg_tbl[type][image_num];
    }
    /// <summary>
    /// Returns 1 for characters 0 and 1 when movflg is not 4, no message is waiting, and both
    /// next-position values are set (-1 means unset).
    /// </summary>
    private int touch_mov_cel_chk( GameLib app, int num, int movflg )
    {
        int rt = 0;

        // A nonzero sys_save[KEY_DIR_14] returns 0 before any other test.
        if( app.sys_save[KEY_DIR_14] != 0 )
            return 0;

        if( (num < 2) && (movflg != 4) && (app.scr_msg_wait == 0) && (app.ply_next_pos_x != -1) && (app.ply_next_pos_y != -1) )
            rt = 1;

        return rt;
    }
}
