/*
 * Runs one frame of a field character's scripted route. gchr_think first advances any motion
 * already under way: 3D moves and turns, rotations, angle spins, pulses, hops, fades and blends.
 * Only when nothing is moving does it read the next step from the per-route move_* tables, using
 * the slot that move_chr_chk returns. A step can warp or walk the model through
 * Project3D.FieldManager, change facing or sprite, and fire effects, sounds, flags and variables.
 * It also sets gchr_* fields that later frames animate through move_char_exec and chr_pyon_exec,
 * and move_pos_idx moves on by one step for each step read.
 */
using System;
public partial class gameSystem
{
    /// <summary>
    /// One-shot flag read only by the player's pass through gchr_think. That pass clears it and
    /// snaps the player's target to the current position, so a pending walk target is dropped.
    /// </summary>
    private bool isTimeUp;
    /// <summary>
    /// Runs one frame for character chr_idx. It returns gchr_move_add's result, or 2 when a push
    /// started an event and the script step was put off.
    /// </summary>
    private int gchr_think(GameLib app, int chr_idx, int flg)
    {
        int turn_add,  rot_wait,  fade_again;
        int dEBUGSPD_RAIL = 6;
        // Stays 0 on frames where nothing is in motion, because only the busy branch calls
        // gchr_move_add.
        int move_ret = 0;
        int move_idx;
        int can_step = 1;

        // Route slot for this character, or -1 when it has none. With -1, the fade and blend
        // helpers and all route-step reading below are skipped.
        move_idx = this.move_chr_chk(app, chr_idx);

        // The previous position is saved before anything moves this frame, so gchr_bef_* holds
        // where the character started the frame.
        app.gchr_bef_x[chr_idx] = app.gchr_x[chr_idx];
        app.gchr_bef_y[chr_idx] = app.gchr_y[chr_idx];
        gchr_visible_ctrl(app, chr_idx, 0, 0);

        if (chr_idx == app.plyIdx)
        {
            if (isTimeUp == true)
            {
                isTimeUp = false;
                // Setting the target equal to the position makes the player count as arrived, so
                // the arrival checks below treat it as standing still.
                app.gchr_object_x[chr_idx] = app.gchr_x[chr_idx];
                app.gchr_object_y[chr_idx] = app.gchr_y[chr_idx];
            }
        }

        int spd = 1;
        if (app.gchr_move_type[chr_idx] == 9) spd = 2;
        int dis = sub_dis_get(app,
            app.gchr_x[chr_idx], app.gchr_y[chr_idx],
            app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);

        // Each term is a kind of motion still under way: a height offset, a pulse, a rotation, an
        // angle spin, an alpha or blend fade, a hop, or a 3D turn or move. Any one of them sends
        // the frame into the animation branch and holds back the next script step.
        if (app.gchr_old_z[chr_idx] != 0 ||
            app.gchr_add_pru_cnt[chr_idx] != 0 ||
            app.gchr_rot_add[chr_idx] != 0 ||
            app.gchr_ang_idx[chr_idx] != 0 ||
            this.move_char_exec_chk(app, move_idx, chr_idx) != 0 ||
            app.gchr_add_z[chr_idx] != 0 ||
            Project3D.FieldManager.ObjectIsRotate(chr_idx) ||
            Project3D.FieldManager.ObjectIsMove(chr_idx)
            )
        {
            // can_step = 0 stops the next script step from being read while anything is in motion.
            // Only a finished push below sets it back, so that its event is checked this same
            // frame.
            can_step = 0;
            // Its result becomes the method's return value unless a push event returns 2 first.
            move_ret = gchr_move_add(app, chr_idx);

            // The step counter is reset on every busy frame, so it only builds up while the
            // character is idle.
            app.gchr_stp_cnt[chr_idx] = 0;
            if (chr_idx == app.plyIdx && // プレイヤー？
                move_ret != 0 && // 滑ってたら
                Scr_lock_chk(app) == false && // シナリオロック中じゃ無くて
                app.scr_msg_wait == 0 && // 文章送り待ちじゃ無くて
                app.sys_save[51] != 0 && // 裏技１が使用ＯＫ＆
                app.sys_save[28] > 1 && // ジャンプ＆
                (app.joyTrg & 1024L) != 0L //Ｙボタンが押されたら
            ) //
            {

                app.jidou_muki = -1; // 自動進行モードは解除
            }
            // The character being pushed has reached its target cell. Characters with gchr_spc 5
            // or 6 get sai_change_set before the shared sp_chr_hensu_set.
            if (app.pshChr == chr_idx &&
                app.gchr_x[chr_idx] == app.gchr_object_x[chr_idx] &&
                app.gchr_y[chr_idx] == app.gchr_object_y[chr_idx])
            {
                if (app.gchr_spc[chr_idx] == 5 || app.gchr_spc[chr_idx] == 6)
                {
                    this.sai_change_set(app, chr_idx);
                }
                sp_chr_hensu_set(app, chr_idx);
                can_step = 1;
            }
            // The pulse alternates gchr_add_pru between 3 and 0 each frame and uses up one count
            // on each return to 0. From count 2 with pru 3, it runs 3→0, 0→3 (count 1), 3→0, then
            // count 0 ends it: four frames in all.
            if (app.gchr_add_pru_cnt[chr_idx] != 0)
            {
                if (app.gchr_add_pru[chr_idx] == 0)
                {
                    app.gchr_add_pru_cnt[chr_idx]--;
                    if (app.gchr_add_pru_cnt[chr_idx] == 0)
                    {
                        app.gchr_add_pru[chr_idx] = 0;
                    }
                    else
                    {
                        app.gchr_add_pru[chr_idx] = 3;
                    }
                }
                else
                {
                    app.gchr_add_pru[chr_idx] = 0;
                }
            }
            // 回転処理

            if (app.gchr_rot_add[chr_idx] != 0)
            {
                // Rotation codes 1 and 3 turn one way and any other nonzero code turns the other.
                // Only codes below 3 stop at the goal facing, so codes 3 and 4 keep turning until
                // a step changes them.
                if (app.gchr_rot_add[chr_idx] == 1 || app.gchr_rot_add[chr_idx] == 3)
                {
                    turn_add = -1;
                }
                else
                {
                    turn_add = 1;
                }
                // With a frame delay N, the facing changes once every N frames. A step preloads
                // the counter with N, so the first turn happens on the very next frame.
                if (app.gchr_rot_add_frame[chr_idx] != 0)
                {
                    rot_wait = 1;
                    app.gchr_rot_add_frame_add[chr_idx]++;
                    if (app.gchr_rot_add_frame_add[chr_idx] >= app.gchr_rot_add_frame[chr_idx])
                    {
                        rot_wait = 0;
                        app.gchr_rot_add_frame_add[chr_idx] = 0;
                    }
                }
                else
                {
                    rot_wait = 0;
                }
                if (rot_wait == 0)
                {
                    app.gchr_muki[chr_idx] = (sbyte)(app.gchr_muki[chr_idx] + (sbyte)turn_add);
                }
                // Masking keeps the facing in 0..3 and wraps it around: 0 turned by -1 gives -1,
                // which &3 makes 3.
                app.gchr_muki[chr_idx] &= 3;
                // A talk facing of -1 means none is kept. Otherwise it follows the rotating
                // facing.
                if (app.gchr_talk_flg[chr_idx] != -1)
                {
                    app.gchr_talk_flg[chr_idx] = app.gchr_muki[chr_idx];
                }
                // Rotations started by a step set gchr_rot_muki to the current facing, so a code 1
                // or 2 rotation runs one full circle: from facing 0 turning +1 it goes 1, 2, 3 and
                // stops at 0.
                if (app.gchr_muki[chr_idx] == app.gchr_rot_muki[chr_idx])
                {
                    if (app.gchr_rot_add[chr_idx] < 3)
                    {
                        app.gchr_rot_add[chr_idx] = 0;
                        app.gchr_rot_add_frame[chr_idx] = 0;
                    }
                }
            }


            // 角度

            if (app.gchr_ang_idx[chr_idx] != 0)
            {
                // Code 1 steps the angle up and code 2 steps it down. Each return to 0 counts one
                // full spin, so gchr_ang_cnt 2 from angle 0 lasts eight frames.
                if (app.gchr_ang_idx[chr_idx] == 1)
                {
                    turn_add = 1;
                }
                else
                {
                    turn_add = -1;
                }
                app.gchr_ang[chr_idx] = (sbyte)(app.gchr_ang[chr_idx] + (sbyte)turn_add);
                app.gchr_ang[chr_idx] &= 3;
                if (app.gchr_ang[chr_idx] == 0)
                {
                    app.gchr_ang_cnt[chr_idx]--;
                    if (app.gchr_ang_cnt[chr_idx] <= 0)
                    {
                        app.gchr_ang_idx[chr_idx] = 0;
                    }
                }
            }
            // Fades and blends set by a step are advanced here. move_char_exec_chk above decides
            // whether this counts as motion.
            this.move_char_exec(app, move_idx, chr_idx);

            // While a hop runs, the moving-floor sync below is skipped for this frame.
            if (chr_pyon_exec(app, chr_idx) != 0)
            {
            }
            else if (
                move_idx != -1 &&
                app.gchr_x[chr_idx] == app.gchr_object_x[chr_idx] &&
                app.gchr_y[chr_idx] == app.gchr_object_y[chr_idx] &&
                app.gchr_add_pru_cnt[chr_idx] == 0 &&
                ((app.gchr_rot_add[chr_idx] == 0 || app.gchr_rot_add[chr_idx] >= 3)) &&
                app.gchr_ang_idx[chr_idx] == 0)
            {
                // When the idle character stands on a moving floor that has a nonzero shift, its
                // current target is written back into the route's current step. This keeps the
                // route's stored point in step with the floor.
                int yuka_idx = mov_yuka_ctrl_idx_get(app, chr_idx);
                if (yuka_idx != -1 && (app.mov_yuka_x[yuka_idx] != 0 || app.mov_yuka_y[yuka_idx] != 0))
                {
                    {
                        app.move_pos_x[move_idx][app.move_pos_idx[move_idx]] = app.gchr_object_x[chr_idx];
                        app.move_pos_y[move_idx][app.move_pos_idx[move_idx]] = app.gchr_object_y[chr_idx];
                    }
                }
            }
            // Runs on every frame the busy branch sees the player resting on its target and not on
            // a moving floor.
            if (chr_idx == app.plyIdx &&
                app.gchr_x[chr_idx] == app.gchr_object_x[chr_idx] &&
                app.gchr_y[chr_idx] == app.gchr_object_y[chr_idx] &&
                this.mov_yuka_chk(app, app.plyIdx) == 0)
            {
                // 主人公が止まったら、会話してみる... その他に止まった時のイベント判定

                this.encounter_chk(app);
            }
        }

        // Gchr_flg bit 2 blocks all script stepping for this character, whatever its other state.
        if (can_step != 0 && ((int)(app.gchr_flg[chr_idx] & 2) == 0))
        {
            // Move types 10 to 13 walk on their own every steppable frame, in gchr_move_muki at
            // gchr_spd.
            if (app.gchr_move_type[chr_idx] >= 10 && app.gchr_move_type[chr_idx] <= 13)
            {
                this.gctrl_gchr_move(app, chr_idx, app.gchr_move_muki[chr_idx], 60, 1, (int)app.gchr_spd[chr_idx], 60);
            }
            // The push has finished, so pshChr is released, and the cell at the pushed character's
            // target is searched for a character with an event.
            if (app.pshChr == chr_idx)
            {
                if (app.gchr_muki[chr_idx] == 1)
                {
                    app.gchr_muki[chr_idx] = 0;
                }
                app.pshChr = -1;
                int hit_chr = this.chr_idx_search(app, chr_idx, app.gchr_object_x[chr_idx], app.gchr_object_y[chr_idx], 0);
                if (hit_chr != -1)
                {
                    app.scr_flg[10] = 2;
                    if (app.gchr_spc[chr_idx] == 5 || app.gchr_spc[chr_idx] == 6)
                    {
                        // For gchr_spc 5 or 6 the event variable is 5 plus the image number minus
                        // 1, so image 2 gives 6. Other pushed characters report 3.
                        int img_ofs = (int)(app.gchr_image_num[chr_idx] - 1);
                        app.scr_hensu[13] = (short)(5 + img_ofs);
                    }
                    else
                    {
                        app.scr_hensu[13] = 3;
                    }
                    app.scr_hensu[11] = (short)chr_idx;
                    // When the event starts, the method returns at once and this frame's route
                    // step is not read.
                    if (this.Scr_event_go_chk(app, (short)hit_chr) == true)
                    {
                        return 2;
                    }
                }
            }
            // AND with -513 clears only bit 512 of the flags and leaves every other bit as it was.
            app.gchr_flg[chr_idx] = (app.gchr_flg[chr_idx] & -513);
            if (move_idx != -1 && this.mov_yuka_chk(app, chr_idx) == 0)
            {
                // The route wait counts down only on frames where both not_flip counters are zero,
                // so it pauses while either is set.
                if (app.move_wait_time[move_idx] > 0)
                {
                    if (app.not_flip_cnt_w == 0 && app.not_flip_cnt == 0)
                    {
                        app.move_wait_time[move_idx]--;
                    }
                }
                else if (app.move_pos_idx[move_idx] < app.move_pos_cnt[move_idx])
                {
                    // Set whenever this step starts something that takes time or changes the view.
                    // Any such step stops the route from ending and removing the character this
                    // frame.
                    int step_started = 0;
                    int num37, num38;
                    do
                    {
                        fade_again = 0;
                        // Consecutive steps with wait -1 only set the gchr_fuk fields from that
                        // step's alpha and time. All of them are used up in this one frame until a
                        // normal step or the route's end is reached.
                        short step_wait = app.move_wait[move_idx][app.move_pos_idx[move_idx]];
                        if (step_wait == -1)
                        {
                            fade_again = 1;
                            app.gchr_fuk[chr_idx] = app.move_alpha[move_idx][app.move_pos_idx[move_idx]];
                            app.gchr_fuk_mode[chr_idx] = -4;
                            app.gchr_fuk_move_cnt[chr_idx] = 12;
                            app.gchr_fuk_life_time[chr_idx] = app.move_alpha_time[move_idx][app.move_pos_idx[move_idx]];
                            app.move_pos_idx[move_idx]++;
                            if (app.move_pos_idx[move_idx] >= app.move_pos_cnt[move_idx])
                            {
                                fade_again = 0;
                            }
                        }
                    }
                    while (fade_again != 0);

                    // The fade-only steps ran to the end of the route, so there is no normal step
                    // left to read this frame.
                    if (app.move_pos_idx[move_idx] >= app.move_pos_cnt[move_idx])
                    {
                        return move_ret;
                    }
                    // A nonzero height sets a target height, and that step's move_time is reused
                    // as the speed to reach it.
                    int step_h = (int)app.move_pos_h[move_idx][app.move_pos_idx[move_idx]];
                    if (step_h != 0)
                    {
                        app.gchr_object_h[chr_idx] = (short)step_h;
                        app.gchr_object_h_spd[chr_idx] = (short)app.move_time[move_idx][app.move_pos_idx[move_idx]];
                    }
                    // A jump step always takes its point as the new target. A walk step takes it
                    // only when both current coordinates are nonzero.
                    if (app.move_jmp[move_idx][app.move_pos_idx[move_idx]] != 0 || (app.gchr_x[chr_idx] != 0 && app.gchr_y[chr_idx] != 0))
                    {
                        app.gchr_object_x[chr_idx] = app.move_pos_x[move_idx][app.move_pos_idx[move_idx]];
                        app.gchr_object_y[chr_idx] = app.move_pos_y[move_idx][app.move_pos_idx[move_idx]];
                    }
                    // The player's new target is recorded in ply_old_x and ply_old_y.
                    if (chr_idx == app.plyIdx)
                    {
                        app.ply_old_x = app.gchr_object_x[chr_idx];
                        app.ply_old_y = app.gchr_object_y[chr_idx];
                    }
                    if (app.gchr_object_x[chr_idx] != app.gchr_x[chr_idx] || app.gchr_object_y[chr_idx] != app.gchr_y[chr_idx])
                    {
                        // The flag is raised only when the target actually differs from the
                        // current position.
                        this.msg_bust_clr_flg = 1;
                    }
                    // A jump step moves the character straight to the point instead of walking
                    // there.
                    if (app.move_jmp[move_idx][app.move_pos_idx[move_idx]] != 0)
                    {
                        app.gchr_x[chr_idx] = app.move_pos_x[move_idx][app.move_pos_idx[move_idx]];
                        app.gchr_y[chr_idx] = app.move_pos_y[move_idx][app.move_pos_idx[move_idx]];
                        // Facing codes 127 and -1 leave the facing as it is.
                        if (app.move_muki[move_idx][app.move_pos_idx[move_idx]] != 127 && app.move_muki[move_idx][app.move_pos_idx[move_idx]] != -1)
                        {
                            // hack 向きを変えない
                            app.gchr_muki[chr_idx] = app.move_muki[move_idx][app.move_pos_idx[move_idx]];
                        }
                        // Coordinates are divided by 60 for the model, so 60 in gchr_x is one
                        // world unit.
                        this.gchr_model_make(app, 0, chr_idx, 0, app.gchr_char_type[chr_idx],
                                       app.gchr_x[chr_idx] / 60, app.gchr_y[chr_idx] / 60, 9999, 0, app.gchr_atr_size_x[chr_idx] / 60,
                                       app.gchr_atr_size_y[chr_idx] / 60, 100, 0, 0);
                        int old_area = -1;
                        int area_chg = 0;
                        if (chr_idx == app.plyIdx)
                        {
                            // The player's area is compared between the 3D object's current
                            // position and the new point. A change of area goes through
                            // TransistArea with a camera jump, and a move within the same area is
                            // a plain position set.
                            old_area = Project3D.FieldManager.GetMapArea(Project3D.FieldManager.ObjectPosGet(chr_idx));

                            if (old_area != Project3D.FieldManager.GetMapArea(new UnityEngine.Vector3(app.gchr_x[chr_idx] / 60f, 0f, app.gchr_y[chr_idx] / 60f)))
                            {
                                area_chg = 1;
                            }
                        }
                        Project3D.FieldManager.SetDirLock(chr_idx, false, 0);
                        Project3D.FieldManager.ObjectTurnLogInit(chr_idx);

                        if (area_chg == 0)
                        {
                            // The yaw comes from the facing as (360 − ((muki − 1) & 3) × 90) %
                            // 360. Facing 0 gives 90, 1 gives 0, 2 gives 270 and 3 gives 180.
                            Project3D.FieldManager.ObjectPosSet(chr_idx, app.gchr_x[chr_idx] / 60f, 9999f, app.gchr_y[chr_idx] / 60f, (360 - ((app.gchr_muki[chr_idx] - 1) & 3) * 90) % 360f, 0f);
                            Project3D.FieldManager.Transistreset();
                        }
                        else
                        {
                            Project3D.FieldManager.TransistArea(new UnityEngine.Vector3(app.gchr_x[chr_idx] / 60f, 0f, app.gchr_y[chr_idx] / 60f), (360 - ((app.gchr_muki[chr_idx] - 1) & 3) * 90) % 360f);
                            Project3D.FieldManager.CameraJmpTarget();
                        }
                        // The target now matches the new position, so no walk follows the warp,
                        // and the draw and bob offsets start again from zero.
                        app.gchr_object_x[chr_idx] = app.gchr_x[chr_idx];
                        app.gchr_object_y[chr_idx] = app.gchr_y[chr_idx];
                        app.gchr_ofy_tim[chr_idx] = 0;
                        app.gchr_ofs_y[chr_idx] = 0;
                        app.gchr_ofs_x[chr_idx] = 0;
                        app.gchr_ofy[chr_idx] = 0;

                        gctrl_play_pos_set(app, chr_idx);
                        if (chr_idx == app.plyIdx)
                        {
                            // A warp sets q_save_flg for the player only while scr_hensu[261] is
                            // 0.
                            if (app.scr_hensu[261] == 0)
                            {
                                app.q_save_flg = true;
                            }
                        }
                        // When the character belongs to a view region and the warp lands outside
                        // that region's bounds, scr_flg[13] is cleared before char_view_change
                        // runs.
                        int view_idx = this.v2_chr_view_chk(app, chr_idx);
                        if (view_idx != -1)
                        {
                            if (app.v2_scr_min_x[view_idx] > app.gchr_x[chr_idx] ||
                                app.v2_scr_max_x[view_idx] < app.gchr_x[chr_idx] ||
                                app.v2_scr_min_y[view_idx] > app.gchr_y[chr_idx] ||
                                app.v2_scr_max_y[view_idx] < app.gchr_y[chr_idx])
                            {
                                app.scr_flg[13] = 0;
                            }
                            this.char_view_change(app, chr_idx);
                            step_started = 1;
                        }
                        // When the player's warp lands in a new enemy area, the enemy data is
                        // reset and every enemy is placed again.
                        if (chr_idx == app.plyIdx && this.emy_pos_area_set(app, app.gchr_x[chr_idx], app.gchr_y[chr_idx]) != 0)
                        {
                            this.emy_data_init(app, 1);
                            this.emy_all_pop(app);
                        }
                        gchr_visible_ctrl(app, chr_idx, 1, 2);
                    }
                    else if (app.gchr_x[chr_idx] != app.gchr_object_x[chr_idx] || app.gchr_y[chr_idx] != app.gchr_object_y[chr_idx])
                    {
                        this.gchr_model_make(app, 0, chr_idx, 0, app.gchr_char_type[chr_idx],
                                       app.gchr_x[chr_idx] / 60, app.gchr_y[chr_idx] / 60, 9999, 0, app.gchr_atr_size_x[chr_idx] / 60,
                                       app.gchr_atr_size_y[chr_idx] / 60, 100, 0, 0);
                        // A move time of 100 or more marks a jump arc lasting that time minus 100
                        // frames, so 130 gives 30 frames. The arc's peak sits at the midpoint of
                        // the path, and its depth is move_pos_h / 10.
                        if (app.move_time[move_idx][app.move_pos_idx[move_idx]] >= 100f)
                        {
                            int jmp_time = (int)app.move_time[move_idx][app.move_pos_idx[move_idx]] - 100;
                            // Midpoint offset from the start. From 120 to 240, (360 / 2 − 120) /
                            // 60 gives 1.0.
                            float offsetX = (float)(((app.gchr_object_x[chr_idx] + app.gchr_x[chr_idx]) / 2 - app.gchr_x[chr_idx]) / 60f);
                            float offsetZ = (float)(((app.gchr_object_y[chr_idx] + app.gchr_y[chr_idx]) / 2 - app.gchr_y[chr_idx]) / 60f);
                            float deep = app.move_pos_h[move_idx][app.move_pos_idx[move_idx]] / 10f;
                            app.gchr_object_h[chr_idx] = 0;
                            app.gchr_object_h_spd[chr_idx] = 0;

                            Project3D.FieldManager.SetJumpMovePos(chr_idx, (float)((app.gchr_object_x[chr_idx] - app.gchr_x[chr_idx]) / 60f), 9999f, (float)((app.gchr_object_y[chr_idx] - app.gchr_y[chr_idx]) / 60f), offsetX, deep, offsetZ, this.move_time_3d_calc(jmp_time));
                            // The height is used up by this arc, so any later pass over this step,
                            // such as in a looping route, reads 0.
                            app.move_pos_h[move_idx][app.move_pos_idx[move_idx]] = 0;
                        }
                        else
                        {
                            Project3D.FieldManager.SetMovePos(chr_idx, (app.gchr_object_x[chr_idx] - app.gchr_x[chr_idx]) / 60f, 9999f, (app.gchr_object_y[chr_idx] - app.gchr_y[chr_idx]) / 60f, this.move_time_3d_calc(app.move_time[move_idx][app.move_pos_idx[move_idx]]));
                            // A walk lasting at least 0.1 s over a nonzero distance turns on the
                            // walk animation. A shorter move sets gchr_muki_wait to -1 instead.
                            if (this.move_time_3d_calc(app.move_time[move_idx][app.move_pos_idx[move_idx]]) >= 0.1f)
                            {
                                int abs_x = app.gchr_object_x[chr_idx] - app.gchr_x[chr_idx];
                                int abs_z = app.gchr_object_y[chr_idx] - app.gchr_y[chr_idx];
                                if (abs_x < 0) abs_x = abs_x * -1;
                                if (abs_z < 0) abs_z = abs_z * -1;
                                if (abs_x >= 1 || abs_z >= 1)
                                {
                                    app.gchr_anime[chr_idx] = -1; // 移動アニメーション有り
                                }
                            }
                            else
                            {
                                app.gchr_muki_wait[chr_idx] = -1;
                            }
                        }
                    }
                    // Speed and angle are copied from every step that is read, whatever kind it
                    // is.
                    app.gchr_spd[chr_idx] = app.move_spd[move_idx][app.move_pos_idx[move_idx]];
                    app.gchr_ang[chr_idx] = app.move_ang[move_idx][app.move_pos_idx[move_idx]];
                    // Full facing and sprite handling is skipped only when gchr_flg bit 128 is set
                    // and gchr_flg2 bit 8 is not. That case takes the simpler facing-only path
                    // below.
                    if ((int)(app.gchr_flg[chr_idx] & 128) == 0 || (int)(app.gchr_flg2[chr_idx] & 8) != 0)
                    {
                        // The mask turns a stored -1 into 255, so 255 here covers both "no facing"
                        // codes.
                        int step_muki = app.move_muki[move_idx][app.move_pos_idx[move_idx]] & 255;
                        int s_chr_chg = 0;
                        if (step_muki != 255)
                        {
                            short old_s_chr = app.gchr_s_chr[chr_idx];
                            app.gchr_s_chr[chr_idx] = app.move_muki_chr[move_idx][app.move_pos_idx[move_idx]];
                            if (app.gchr_s_chr[chr_idx] == 99)
                            {
                                // Sprite 99 rewrites the step's facing to 127 in the script data.
                                // step_muki keeps the value read before the rewrite, but later reads
                                // of move_muki in this pass see 127.
                                app.move_muki[move_idx][app.move_pos_idx[move_idx]] = 127;
                            }
                            if (app.gchr_s_chr[chr_idx] == -1)
                            {
                                app.gchr_s_chr[chr_idx] = old_s_chr;
                            }
                            // s_chr_chg marks a real sprite change, which needs an old sprite that was
                            // set and was neither 127 nor 99.
                            if (old_s_chr != -1 && old_s_chr != 127 && old_s_chr != 99 && old_s_chr != app.gchr_s_chr[chr_idx])
                            {
                                s_chr_chg = 1;
                            }
                        }
                        // A real sprite change, or the facing code 127, only refreshes visibility.
                        // Any other facing code becomes a turn, with sprite 99 and a turn-log
                        // reset.
                        if (s_chr_chg != 0 && ((app.gchr_s_chr[chr_idx] != 99 && app.gchr_s_chr[chr_idx] != 255)))
                        {
                            gchr_visible_ctrl(app, chr_idx, 0, 1);
                            step_started = 1;
                        }
                        else if (step_muki == 127)
                        {
                            gchr_visible_ctrl(app, chr_idx, 0, 1);
                            step_started = 1;
                        }
                        else if (step_muki != 255)
                        {
                            app.gchr_muki[chr_idx] = app.move_muki[move_idx][app.move_pos_idx[move_idx]];
                            if (app.gchr_s_chr[chr_idx] == -1 || (step_muki != -1 && step_muki != 127))
                            {
                                app.gchr_s_chr[chr_idx] = 99;
                            }
                            if (app.gchr_talk_flg[chr_idx] != -1)
                            {
                                app.gchr_talk_flg[chr_idx] = app.gchr_muki[chr_idx];
                            }
                            this.gctrl_play_muki_set(app, chr_idx);
                            Project3D.FieldManager.ObjectTurnLogInit(chr_idx);

                            app.gchr_move_muki_dir[chr_idx] = app.move_muki_dir[move_idx][app.move_pos_idx[move_idx]];
                            // A jump step refreshes visibility with a different mode from a walk
                            // step. A walk step also forces sprite 99.
                            if (app.move_jmp[move_idx][app.move_pos_idx[move_idx]] != 0)
                            {
                                this.gchr_visible_ctrl(app, chr_idx, 1, 0);
                            }
                            else
                            {
                                app.gchr_s_chr[chr_idx] = 99;
                                this.gchr_visible_ctrl(app, chr_idx, 0, 2);
                            }
                            step_started = 1;
                        }
                    }
                    else
                    {
                        int step_muki = app.move_muki[move_idx][app.move_pos_idx[move_idx]] & 255;
                        if (step_muki != -1 && step_muki != 255 && step_muki != 127)
                        {
                            Project3D.FieldManager.ObjectTurnLogInit(chr_idx);
                            app.gchr_s_chr[chr_idx] = 99;
                            app.gchr_muki[chr_idx] = (sbyte)step_muki;
                            this.gchr_visible_ctrl(app, chr_idx, 0, 1);
                        }
                    }
                    // The step's wait starts here and is counted down on later idle frames before
                    // the next step is read.
                    app.move_wait_time[move_idx] = app.move_wait[move_idx][app.move_pos_idx[move_idx]];
                    if (app.move_flg_set[move_idx][app.move_pos_idx[move_idx]] != 0)
                    {
                        app.gchr_flg[chr_idx] = (app.gchr_flg[chr_idx] | app.move_flg_set[move_idx][app.move_pos_idx[move_idx]]);
                        // A step that sets flag bit 32 refreshes visibility and calls set_hit_atr
                        // with false for the character's old cell and size.
                        if ((app.move_flg_set[move_idx][app.move_pos_idx[move_idx]] & 32L) != 0L)
                        {
                            this.gchr_visible_ctrl(app, chr_idx, 0, 1);
                            this.set_hit_atr(app, app.gchr_old_x[chr_idx], app.gchr_old_y[chr_idx], (int)app.gchr_atr_size_x[chr_idx], (int)app.gchr_atr_size_y[chr_idx], false);
                            step_started = 1;
                        }
                    }
                    if (app.move_flg_clr[move_idx][app.move_pos_idx[move_idx]] != 0)
                    {
                        app.gchr_flg[chr_idx] &= (~app.move_flg_clr[move_idx][app.move_pos_idx[move_idx]]);
                        // A step that clears flag bit 32 resets the sprite to 99, takes the step's
                        // facing unless it is -1, and zeroes the move direction.
                        if ((app.move_flg_clr[move_idx][app.move_pos_idx[move_idx]] & 32L) != 0L)
                        {
                            app.gchr_s_chr[chr_idx] = 99;
                            if (app.move_muki[move_idx][app.move_pos_idx[move_idx]] != -1)
                            {
                                app.gchr_muki[chr_idx] = app.move_muki[move_idx][app.move_pos_idx[move_idx]];
                            }
                            app.gchr_move_muki_dir[chr_idx] = 0;
                            gchr_visible_ctrl(app, chr_idx, 1, 2);
                        }
                        step_started = 1;
                    }
                    // Code 99 resets the animation to 0. Codes of 100 and up start particle effect
                    // 1000 plus the code minus 100, so 105 gives 1005. Lower codes pick an
                    // animation, capped at the last index of model_anime_tbl.
                    if (app.move_pyon_cnt[move_idx][app.move_pos_idx[move_idx]] != 0)
                    {
                        if (app.move_pyon_cnt[move_idx][app.move_pos_idx[move_idx]] != 99)
                        {
                            int pyon_cnt = app.move_pyon_cnt[move_idx][app.move_pos_idx[move_idx]];
                            if (pyon_cnt >= 100)
                            {
                                UnityEngine.Vector3 pos = Project3D.FieldManager.ObjectPosGet3D(chr_idx);
                                efe_particle_set_sub(1000 + (pyon_cnt - 100), pos.x, pos.y, pos.z, 0f, 0f, 1f, 1f, pos, pos, string.Empty, 0, true);
                                req_efe_idx++;
                            }
                            else
                            {
                                int anime_no = pyon_cnt % 100;
                                if (anime_no >= model_anime_tbl.Length - 1)
                                {
                                    anime_no = model_anime_tbl.Length - 1;
                                }

                                app.gchr_anime[chr_idx] = (short)anime_no;

                            }
                        }
                        else
                        {
                            app.gchr_anime[chr_idx] = 0;
                        }
                        // The code is cleared in the route data, so it fires only once even in a
                        // looping route.
                        app.move_pyon_cnt[move_idx][app.move_pos_idx[move_idx]] = 0;
                        step_started = 1;
                    }
                    else if (app.move_pyon_rot[move_idx][app.move_pos_idx[move_idx]] != 0)
                    {
                        // Rotation code 5 stops any rotation. The goal facing is the current one,
                        // or the talk facing when one is kept, so a started rotation runs one full
                        // circle.
                        if (app.move_pyon_rot[move_idx][app.move_pos_idx[move_idx]] != 5)
                        {
                            app.gchr_rot_add[chr_idx] = app.move_pyon_rot[move_idx][app.move_pos_idx[move_idx]];
                        }
                        else
                        {
                            app.gchr_rot_add[chr_idx] = 0;
                        }
                        if (app.gchr_talk_flg[chr_idx] != -1)
                        {
                            app.gchr_rot_muki[chr_idx] = app.gchr_talk_flg[chr_idx];
                            app.gchr_muki[chr_idx] = app.gchr_talk_flg[chr_idx];
                        }
                        else
                        {
                            app.gchr_rot_muki[chr_idx] = app.gchr_muki[chr_idx];
                        }
                        app.gchr_rot_add_frame[chr_idx] = 0;
                        // The frame counter starts at the delay itself, so the first turn comes on
                        // the next frame rather than after a full delay.
                        if (app.move_pyon_rot_frame[move_idx][app.move_pos_idx[move_idx]] != 0)
                        {
                            app.gchr_rot_add_frame[chr_idx] = (sbyte)(app.move_pyon_rot_frame[move_idx][app.move_pos_idx[move_idx]]);
                            app.gchr_rot_add_frame_add[chr_idx] = app.gchr_rot_add_frame[chr_idx];
                        }
                        step_started = 1;

                    }
                    // Draw offsets add to the current ones instead of replacing them, and the
                    // sbyte cast wraps values outside -128..127.
                    if (app.move_draw_ofx[move_idx][app.move_pos_idx[move_idx]] != 0)
                    {
                        app.gchr_ofs_x[chr_idx] = (sbyte)(app.gchr_ofs_x[chr_idx] + app.move_draw_ofx[move_idx][app.move_pos_idx[move_idx]]);
                        step_started = 1;
                    }
                    if (app.move_draw_ofy[move_idx][app.move_pos_idx[move_idx]] != 0)
                    {
                        app.gchr_ofs_y[chr_idx] = (sbyte)(app.gchr_ofs_y[chr_idx] + app.move_draw_ofy[move_idx][app.move_pos_idx[move_idx]]);
                        step_started = 1;
                    }
                    if (app.move_ang_cnt[move_idx][app.move_pos_idx[move_idx]] != 0)
                    {
                        app.gchr_ang_cnt[chr_idx] = app.move_ang_cnt[move_idx][app.move_pos_idx[move_idx]];
                        app.gchr_ang_idx[chr_idx] = 1;

                        // An angle value of 3 in the step makes the spin run downward (code 2).
                        // Any other value makes it run upward.
                        if (app.move_ang[move_idx][app.move_pos_idx[move_idx]] == 3)
                        {
                            app.gchr_ang_idx[chr_idx] = 2;
                        }

                        app.gchr_ang[chr_idx] = 0;
                        step_started = 1;

                    }
                    if (app.move_pru_cnt[move_idx][app.move_pos_idx[move_idx]] != 0)
                    {
                        app.gchr_add_pru_cnt[chr_idx] = app.move_pru_cnt[move_idx][app.move_pos_idx[move_idx]];
                        app.gchr_add_pru[chr_idx] = 3;
                        step_started = 1;
                    }
                    // Alpha -1 means no change. A time of 0 or less sets the alpha at once. A
                    // positive time hands the change to move_char_exec as 12-bit fixed point, so
                    // alpha 100 becomes 409600.
                    if (app.move_alpha[move_idx][app.move_pos_idx[move_idx]] != -1)
                    {
                        SByte alphaObj = app.move_alpha[move_idx][app.move_pos_idx[move_idx]];
                        SByte alphaTime = app.move_alpha_time[move_idx][app.move_pos_idx[move_idx]];
                        app.move_alpha_spd[move_idx] = 0;
                        if (alphaTime <= 0)
                        {
                            app.gchr_alpha[chr_idx] = alphaObj;
                        }
                        else
                        {
                            if (app.gchr_alpha[chr_idx] != alphaObj)
                            {
                                // The fade is started only when the target alpha differs from the
                                // current one.
                                app.move_alpha_obj[move_idx] = (int)(alphaObj << 12);
                                app.move_alpha_now[move_idx] = (int)(app.gchr_alpha[chr_idx] << 12);
                                app.move_alpha_spd[move_idx] = alphaTime;
                                step_started = 1;
                            }
                        }
                    }
                    // Blend-add steps use 12-bit fixed point too. A count moving from 0 to 8 over
                    // 16 frames gets a speed of 32768 / 16 = 2048 per frame.
                    if (app.move_blend_add[move_idx][app.move_pos_idx[move_idx]] != -1)
                    {
                        app.move_blend_add_base[move_idx] = app.move_blend_add[move_idx][app.move_pos_idx[move_idx]];
                        num38 = (int)app.move_blend_add_time[move_idx][app.move_pos_idx[move_idx]];
                        app.move_blend_add_cnt_max[move_idx] = app.move_blend_add_cnt[move_idx][app.move_pos_idx[move_idx]] << 12;
                        app.move_blend_add_cnt_now[move_idx] = 0;
                        app.move_blend_add_spd[move_idx] = 0;
                        // A time of 0 or less applies the blend count and value at once, with no
                        // fade.
                        if (num38 <= 0)
                        {
                            app.gchr_blend_add_cnt[chr_idx] = app.move_blend_add_cnt[move_idx][app.move_pos_idx[move_idx]];
                            app.gchr_blend_add_num[chr_idx] = app.move_blend_add[move_idx][app.move_pos_idx[move_idx]];
                        }
                        else
                        {
                            app.move_blend_add_cnt_now[move_idx] = (int)(app.gchr_blend_add_cnt[chr_idx] << 12);
                            app.move_blend_add_spd[move_idx] = (int)((app.move_blend_add_cnt_max[move_idx] - (int)(app.gchr_blend_add_cnt[chr_idx] << 12)) / num38);
                            step_started = 1;

                        }
                    }
                    if (app.move_pos_z[move_idx][app.move_pos_idx[move_idx]] != 0)
                    {
                        app.gchr_add_z[chr_idx] = app.move_pos_z[move_idx][app.move_pos_idx[move_idx]];
                        app.gchr_add_zspd[chr_idx] = app.move_zspd[move_idx][app.move_pos_idx[move_idx]];
                        step_started = 1;

                    }
                    // Effects are skipped while scr_flg[136] is 2.
                    if (app.move_efe_para[move_idx][app.move_pos_idx[move_idx]][0] != 0 && app.scr_flg[136] != 2)
                    {
                        if ((int)(app.move_efe_para[move_idx][app.move_pos_idx[move_idx]][0] & 255) == 17)
                        {
                            // Effect 17 packs parameters 6, 5 and 3 into one 24-bit value, high
                            // byte first.
                            num38 = (app.move_efe_para[move_idx][app.move_pos_idx[move_idx]][6] & 255) << 16 | (app.move_efe_para[move_idx][app.move_pos_idx[move_idx]][5] & 255) << 8 | (app.move_efe_para[move_idx][app.move_pos_idx[move_idx]][3] & 255);
                            num37 = (int)app.move_efe_para[move_idx][app.move_pos_idx[move_idx]][2] & 255;
                        }
                        else
                        {
                            // Effects 11 and 12 join two bytes into each 16-bit value, low byte
                            // first: parameter 3 = 0x34 with parameter 6 = 0x12 gives 0x1234.
                            if ((int)(app.move_efe_para[move_idx][app.move_pos_idx[move_idx]][0] & 255) == 12 ||
                                (int)(app.move_efe_para[move_idx][app.move_pos_idx[move_idx]][0] & 255) == 11)
                            {
                                num38 = (int)((app.move_efe_para[move_idx][app.move_pos_idx[move_idx]][3] & 255) | (int)((app.move_efe_para[move_idx][app.move_pos_idx[move_idx]][6] & 255) << 8));
                                num37 = (int)((app.move_efe_para[move_idx][app.move_pos_idx[move_idx]][2] & 255) | (int)((app.move_efe_para[move_idx][app.move_pos_idx[move_idx]][5] & 255) << 8));

                            }
                            else
                            {
                                num38 = (int)app.move_efe_para[move_idx][app.move_pos_idx[move_idx]][3] & 255;
                                num37 = (int)app.move_efe_para[move_idx][app.move_pos_idx[move_idx]][2] & 255;
                            }
                        }
                        this.efe_set(app, (int)(app.move_efe_para[move_idx][app.move_pos_idx[move_idx]][0] & 255), app.move_efe_para[move_idx][app.move_pos_idx[move_idx]][1] & 255, num37, num38,
                                     app.move_efe_para[move_idx][app.move_pos_idx[move_idx]][4] & 255);
                    }
                    // A sound code of 99 means the step plays no sound.
                    if (app.move_snd_para[move_idx][app.move_pos_idx[move_idx]][0] != 99)
                    {
                        this.scr_snd_req(app, app.move_snd_para[move_idx][app.move_pos_idx[move_idx]][0] & 255, app.move_snd_para[move_idx][app.move_pos_idx[move_idx]][1] & 255);
                    }
                    // With the bound set to 1, only entry 0 of the flag and variable lists is
                    // applied.
                    num38 = 0;
                    while (num38 < 1)
                    {
                        if (app.move_fset_para[move_idx][app.move_pos_idx[move_idx]][num38][0] != -1)
                        {
                            this.scr_flg_set(app, (int)app.move_fset_para[move_idx][app.move_pos_idx[move_idx]][num38][0], app.move_fset_para[move_idx][app.move_pos_idx[move_idx]][num38][1]);
                        }
                        if (app.move_hset_para[move_idx][app.move_pos_idx[move_idx]][num38][0] != -1)
                        {
                            this.scr_hensu_set(app, (int)app.move_hset_para[move_idx][app.move_pos_idx[move_idx]][num38][0], app.move_hset_para[move_idx][app.move_pos_idx[move_idx]][num38][1]);
                        }
                        num38++;
                    }
                    num38 = 0;
                    while (num38 < 1)
                    {
                        short cmd = app.move_cmd_para[move_idx][app.move_pos_idx[move_idx]][num38][0];
                        // Command 86 is the only one acted on here. It calls vib_time_set with the
                        // command's first parameter.
                        if (cmd == 86)
                        {
                            this.vib_time_set(app, app.move_cmd_para[move_idx][app.move_pos_idx[move_idx]][num38][1]);
                        }
                        num38++;
                    }
                    // The step is used up. The next one is read on a later steppable frame.
                    app.move_pos_idx[move_idx]++;
                    // The route ends and the character is removed only when this step started
                    // nothing, the route does not loop, no wait is pending, every step has been
                    // read, and the character stands on its target.
                    if (step_started == 0 && app.move_lop_flg[move_idx] == 0 && app.move_wait_time[move_idx] == 0)
                    {
                        if (app.move_pos_idx[move_idx] >= app.move_pos_cnt[move_idx])
                        {
                            if (app.gchr_object_x[chr_idx] == app.gchr_x[chr_idx] && app.gchr_object_y[chr_idx] == app.gchr_y[chr_idx])
                            {
                                this.move_chr_kill(app, chr_idx);
                            }
                        }
                    }
                }
                else if (app.move_lop_flg[move_idx] != 0)
                {
                    // A looping route starts again from its first step on the next steppable
                    // frame.
                    app.move_pos_idx[move_idx] = 0;
                }
                else
                {
                    this.move_chr_kill(app, chr_idx);
                }
            }
        }
        return move_ret;
    }
    /// <summary>
    /// Returns 1 while the route slot has an alpha or blend fade pending. This counts as motion in
    /// gchr_think and holds back the next step.
    /// </summary>
    private int move_char_exec_chk(GameLib app, int moveChrIdx, int chr_idx)
    {
        int is_fade = 0;
        if (moveChrIdx != -1)
        {
            if (app.move_alpha_spd[moveChrIdx] != 0)
            {
                is_fade = 1;
            }
            else if (app.move_blend_add_spd[moveChrIdx] != 0)
            {
                is_fade = 1;
            }
        }
        return is_fade;
    }
    /// <summary>
    /// Advances the route slot's pending alpha fade, or failing that its blend fade, for one frame.
    /// An alpha fade is handed to the 3D side in a single call, while a blend fade is stepped here
    /// frame by frame.
    /// </summary>
    private void move_char_exec(GameLib app, int moveChrIdx, int chr_idx)
    {
        if (moveChrIdx != -1)
        {
            if (app.move_alpha_spd[moveChrIdx] != 0 &&
                app.move_alpha_now[moveChrIdx] != app.move_alpha_obj[moveChrIdx])
            {
                // When gchr_load is -1, the model is built before its alpha is set.
                if (app.gchr_load[chr_idx] == -1)
                {
                    gchr_model_make(app, 0, chr_idx, 0, app.gchr_char_type[chr_idx],
                                    app.gchr_x[chr_idx] / 60, app.gchr_y[chr_idx] / 60, 9999, 0, app.gchr_atr_size_x[chr_idx] / 60,
                                    app.gchr_atr_size_y[chr_idx] / 60, 100, 1, 0);

                }
                if (app.move_alpha_spd[moveChrIdx] <= 1)
                {
                    // A speed of 1 or less sets the alpha at once. The 12-bit value is scaled by
                    // 0.01, so alpha 100 becomes 1.0.
                    Project3D.FieldManager.SetAlpha(chr_idx, 0.01f * (float)(app.move_alpha_obj[moveChrIdx] / 4096f));
                }
                else
                {
                    float fade_sec;
                    // The fade length is 10 frames minus the speed, with a floor of 0. Speed 4
                    // gives a 6-frame fade and adds 16 frames to the route's wait.
                    int fade_frames = 10 - app.move_alpha_spd[moveChrIdx];
                    if (fade_frames < 0)
                    {
                        fade_frames = 0;
                    }
                    switch (fade_frames)
                    {
                        case 10:
                            fade_sec = 0f;
                            break;
                        default:
                            fade_sec = move_time_3d_calc(fade_frames);
                            break;
                    }
                    if (fade_sec <= 0f)
                    {
                        fade_sec = 0f;
                    }
                    Project3D.FieldManager.SetAlpha(chr_idx, 0.01f * (float)(app.move_alpha_obj[moveChrIdx] / 4096f), fade_sec);

                    // The extra wait holds the route back while the 3D fade plays.
                    app.move_wait_time[moveChrIdx] += app.move_alpha_spd[moveChrIdx] * 4;
                }
                // The alpha fade is finished in this one call, so the check method stops reporting
                // it on the next frame.
                app.move_alpha_spd[moveChrIdx] = 0;
                app.move_alpha_now[moveChrIdx] = app.move_alpha_obj[moveChrIdx];
                app.gchr_alpha[chr_idx] = (sbyte)(app.move_alpha_obj[moveChrIdx] / 4096f);
            }
            else if (app.move_blend_add_spd[moveChrIdx] != 0)
            {
                app.move_blend_add_cnt_now[moveChrIdx] += app.move_blend_add_spd[moveChrIdx];
                // The count stops exactly at its target whichever way it moves, so a last step
                // that overshoots is clamped.
                if (((app.move_blend_add_spd[moveChrIdx] < 0 && app.move_blend_add_cnt_now[moveChrIdx] <= app.move_blend_add_cnt_max[moveChrIdx])) || ((app.move_blend_add_spd[moveChrIdx] > 0 && app.move_blend_add_cnt_now[moveChrIdx] >= app.move_blend_add_cnt_max[moveChrIdx])))
                {
                    app.move_blend_add_cnt_now[moveChrIdx] = app.move_blend_add_cnt_max[moveChrIdx];
                    app.move_blend_add_spd[moveChrIdx] = 0;
                }
                // The count is passed on as its whole part. At 2048 per frame it reads 0, 0, 1, 1
                // and so on.
                app.gchr_blend_add_cnt[chr_idx] = (sbyte)(app.move_blend_add_cnt_now[moveChrIdx] / 4096f);
                app.gchr_blend_add_num[chr_idx] = app.move_blend_add_base[moveChrIdx];
            }
        }
    }
    /// <summary>
    /// Runs a hop set by a script step: gchr_z rises by gchr_add_zspd a frame up to gchr_add_z and
    /// comes down the same way (both in the 1/4096 pixel units of gchr_z), and the model follows.
    /// The hop ends on the ground with gchr_add_z cleared. Returns 1 while hopping.
    /// </summary>
    private int chr_pyon_exec(GameLib app, int chr_idx)
    {
        if (app.gchr_add_z[chr_idx] == 0)
        {
            return 0;
        }
        // With no speed given, the speed becomes the full height, so the rise takes a single
        // frame.
        if (app.gchr_add_zspd[chr_idx] == 0)
        {
            app.gchr_add_zspd[chr_idx] = app.gchr_add_z[chr_idx];
        }
        app.gchr_z[chr_idx] += app.gchr_add_zspd[chr_idx];
        // Height 8192 at speed 4096 gives z values 4096, 8192 (the speed turns negative here),
        // 4096 and 0, where the hop ends. That is four frames, each returning 1.
        if (app.gchr_add_zspd[chr_idx] > 0 && app.gchr_z[chr_idx] >= app.gchr_add_z[chr_idx])
        {
            app.gchr_z[chr_idx] = app.gchr_add_z[chr_idx];
            app.gchr_add_zspd[chr_idx] = -app.gchr_add_zspd[chr_idx];
        }
        else if (app.gchr_add_zspd[chr_idx] < 0 && app.gchr_z[chr_idx] <= 0)
        {
            app.gchr_z[chr_idx] = 0;
            app.gchr_add_z[chr_idx] = 0;
            app.gchr_add_zspd[chr_idx] = 0;
        }
        // The model height is z divided by 4096 and then by 60, giving world units.
        Project3D.FieldManager.ObjectPosHigh(chr_idx, 9999, app.gchr_z[chr_idx] / 4096f / 60f, 0f);
        return 1;
    }
    /// <summary>
    /// A script time in frames of the game's rate, as the seconds the 3D side takes: 15 frames at
    /// 30 fps give 0.5.
    /// </summary>
    private float move_time_3d_calc(float time)
    {
        return time / game_fps;
    }
}
