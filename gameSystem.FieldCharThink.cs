using System;
public partial class gameSystem
{
    private bool isTimeUp;
    /// <summary>
    /// Runs one frame for character num. It returns gchr_move_add's result, or 2 when a push
    /// started an event and the script step was put off.
    /// </summary>
    private int gchr_think(GameLib app, int num, int flg)
    {
        int num1,  num2,  num3;
        int dEBUGSPD_RAIL = 6;
        int num4 = 0;
        int num5;
        int num6 = 1;

        num5 = this.move_chr_chk(app, num);

        // The previous position is saved before anything in this frame moves the character.
        app.gchr_bef_x[num] = app.gchr_x[num];
        app.gchr_bef_y[num] = app.gchr_y[num];
        gchr_visible_ctrl(app, num, 0, 0);

        if (num == app.plyIdx)
        {
            // When time is up, the player's target is snapped to its current position, so no
            // pending walk continues.
            if (isTimeUp == true)
            {
                isTimeUp = false;
                app.gchr_object_x[num] = app.gchr_x[num];
                app.gchr_object_y[num] = app.gchr_y[num];
            }
        }

        int spd = 1;
        if (app.gchr_move_type[num] == 9) spd = 2;
        int dis = sub_dis_get(app,
            app.gchr_x[num], app.gchr_y[num],
            app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);

        // Any motion still in progress keeps the character in this branch. That includes a pending
        // alpha or blend fade and a 3D object that is still moving or rotating.
        if (app.gchr_old_z[num] != 0 ||
            app.gchr_add_pru_cnt[num] != 0 ||
            app.gchr_rot_add[num] != 0 ||
            app.gchr_ang_idx[num] != 0 ||
            this.move_char_exec_chk(app, num5, num) != 0 ||
            app.gchr_add_z[num] != 0 ||
            Project3D.FieldManager.ObjectIsRotate(num) ||
            Project3D.FieldManager.ObjectIsMove(num)
            )
        {
            // num6 = 0 stops the next script step from being read while anything is in motion.
            // Only a finished push below sets it back, so that its event is checked this same
            // frame.
            num6 = 0;
            num4 = gchr_move_add(app, num);

            app.gchr_stp_cnt[num] = 0;
            if (num == app.plyIdx && // プレイヤー？
                num4 != 0 && // 滑ってたら
                Scr_lock_chk(app) == false && // シナリオロック中じゃ無くて
                app.scr_msg_wait == 0 && // 文章送り待ちじゃ無くて
                app.sys_save[51] != 0 && // 裏技１が使用ＯＫ＆
                app.sys_save[28] > 1 && // ジャンプ＆
                (app.joyTrg & 1024L) != 0L //Ｙボタンが押されたら
            ) //
            {

                app.jidou_muki = -1; // 自動進行モードは解除
            }
            if (app.pshChr == num &&
                app.gchr_x[num] == app.gchr_object_x[num] &&
                app.gchr_y[num] == app.gchr_object_y[num])
            {
                if (app.gchr_spc[num] == 5 || app.gchr_spc[num] == 6)
                {
                    this.sai_change_set(app, num);
                }
                sp_chr_hensu_set(app, num);
                num6 = 1;
            }
            // gchr_add_pru alternates between 3 and 0, and the count drops on each frame that
            // finds it at 0. Starting from 3 with a count of 2, this branch stays active for four
            // frames.
            if (app.gchr_add_pru_cnt[num] != 0)
            {
                if (app.gchr_add_pru[num] == 0)
                {
                    app.gchr_add_pru_cnt[num]--;
                    if (app.gchr_add_pru_cnt[num] == 0)
                    {
                        app.gchr_add_pru[num] = 0;
                    }
                    else
                    {
                        app.gchr_add_pru[num] = 3;
                    }
                }
                else
                {
                    app.gchr_add_pru[num] = 0;
                }
            }
            // 回転処理

            if (app.gchr_rot_add[num] != 0)
            {
                // Types 1 and 3 turn toward a lower facing, and 2 and 4 toward a higher one. The &
                // 3 below wraps 0 - 1 round to 3.
                if (app.gchr_rot_add[num] == 1 || app.gchr_rot_add[num] == 3)
                {
                    num1 = -1;
                }
                else
                {
                    num1 = 1;
                }
                // With a frame delay, the facing changes only once rot_add_frame_add reaches
                // rot_add_frame. The script step starts this counter at the delay itself, so the
                // first turn comes on the next frame.
                if (app.gchr_rot_add_frame[num] != 0)
                {
                    num2 = 1;
                    app.gchr_rot_add_frame_add[num]++;
                    if (app.gchr_rot_add_frame_add[num] >= app.gchr_rot_add_frame[num])
                    {
                        num2 = 0;
                        app.gchr_rot_add_frame_add[num] = 0;
                    }
                }
                else
                {
                    num2 = 0;
                }
                if (num2 == 0)
                {
                    app.gchr_muki[num] = (sbyte)(app.gchr_muki[num] + (sbyte)num1);
                }
                app.gchr_muki[num] &= 3;
                if (app.gchr_talk_flg[num] != -1)
                {
                    app.gchr_talk_flg[num] = app.gchr_muki[num];
                }
                // rot_muki holds the facing from when the turn began, so types 1 and 2 stop after
                // a full turn of four steps. Types 3 and 4 never stop here. They keep spinning
                // until a step with rotation 5 clears them.
                if (app.gchr_muki[num] == app.gchr_rot_muki[num])
                {
                    if (app.gchr_rot_add[num] < 3)
                    {
                        app.gchr_rot_add[num] = 0;
                        app.gchr_rot_add_frame[num] = 0;
                    }
                }
            }


            // 角度

            if (app.gchr_ang_idx[num] != 0)
            {
                // Index 1 counts the angle up and index 2 counts it down, wrapping within 0 to 3.
                if (app.gchr_ang_idx[num] == 1)
                {
                    num1 = 1;
                }
                else
                {
                    num1 = -1;
                }
                app.gchr_ang[num] = (sbyte)(app.gchr_ang[num] + (sbyte)num1);
                app.gchr_ang[num] &= 3;
                // gchr_ang_cnt counts full cycles. It drops only when the angle wraps back to 0,
                // so a count of 2 from angle 0 runs through eight steps.
                if (app.gchr_ang[num] == 0)
                {
                    app.gchr_ang_cnt[num]--;
                    if (app.gchr_ang_cnt[num] <= 0)
                    {
                        app.gchr_ang_idx[num] = 0;
                    }
                }
            }
            this.move_char_exec(app, num5, num);

            if (chr_pyon_exec(app, num) != 0)
            {
            }
            else if (
                num5 != -1 &&
                app.gchr_x[num] == app.gchr_object_x[num] &&
                app.gchr_y[num] == app.gchr_object_y[num] &&
                app.gchr_add_pru_cnt[num] == 0 &&
                ((app.gchr_rot_add[num] == 0 || app.gchr_rot_add[num] >= 3)) &&
                app.gchr_ang_idx[num] == 0)
            {
                // On a moving floor, the next step's target is overwritten with the position the
                // character already stands on.
                int num11 = mov_yuka_ctrl_idx_get(app, num);
                if (num11 != -1 && (app.mov_yuka_x[num11] != 0 || app.mov_yuka_y[num11] != 0))
                {
                    {
                        app.move_pos_x[num5][app.move_pos_idx[num5]] = app.gchr_object_x[num];
                        app.move_pos_y[num5][app.move_pos_idx[num5]] = app.gchr_object_y[num];
                    }
                }
            }
            // Stop events are checked only for the player, once it is at its target and not on a
            // moving floor.
            if (num == app.plyIdx &&
                app.gchr_x[num] == app.gchr_object_x[num] &&
                app.gchr_y[num] == app.gchr_object_y[num] &&
                this.mov_yuka_chk(app, app.plyIdx) == 0)
            {
                // 主人公が止まったら、会話してみる... その他に止まった時のイベント判定

                this.encounter_chk(app);
            }
        }

        // While bit 2 of gchr_flg is set, the push handling and script steps below are held.
        if (num6 != 0 && ((int)(app.gchr_flg[num] & 2) == 0))
        {
            // Types 10 to 13 issue a fresh move every frame in gchr_move_muki at gchr_spd. 60
            // internal units make one 3D unit.
            if (app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= 13)
            {
                this.gctrl_gchr_move(app, num, app.gchr_move_muki[num], 60, 1, (int)app.gchr_spd[num], 60);
            }
            // pshChr is cleared before the event check, so a push is handled only once.
            if (app.pshChr == num)
            {
                if (app.gchr_muki[num] == 1)
                {
                    app.gchr_muki[num] = 0;
                }
                app.pshChr = -1;
                int num12 = this.chr_idx_search(app, num, app.gchr_object_x[num], app.gchr_object_y[num], 0);
                if (num12 != -1)
                {
                    app.scr_flg[10] = 2;
                    if (app.gchr_spc[num] == 5 || app.gchr_spc[num] == 6)
                    {
                        // Pushed types 5 and 6 pass 5 + (image number - 1) to the event, so image
                        // 2 gives 6. Other objects pass 3.
                        int num13 = (int)(app.gchr_image_num[num] - 1);
                        app.scr_hensu[13] = (short)(5 + num13);
                    }
                    else
                    {
                        app.scr_hensu[13] = 3;
                    }
                    app.scr_hensu[11] = (short)num;
                    if (this.Scr_event_go_chk(app, (short)num12) == true)
                    {
                        // Returning 2 leaves the script step for a later frame.
                        return 2;
                    }
                }
            }
            // -513 is ~512, so only bit 512 is cleared.
            app.gchr_flg[num] = (app.gchr_flg[num] & -513);
            if (num5 != -1 && this.mov_yuka_chk(app, num) == 0)
            {
                // The wait counts down only while both not_flip counters are zero.
                if (app.move_wait_time[num5] > 0)
                {
                    if (app.not_flip_cnt_w == 0 && app.not_flip_cnt == 0)
                    {
                        app.move_wait_time[num5]--;
                    }
                }
                else if (app.move_pos_idx[num5] < app.move_pos_cnt[num5])
                {
                    int num14 = 0;
                    int num37, num38;
                    // A step with a wait of -1 only starts a fade and takes no frame. Such steps
                    // are applied back to back until a normal step or the end of the script.
                    do
                    {
                        num3 = 0;
                        short num15 = app.move_wait[num5][app.move_pos_idx[num5]];
                        if (num15 == -1)
                        {
                            num3 = 1;
                            app.gchr_fuk[num] = app.move_alpha[num5][app.move_pos_idx[num5]];
                            app.gchr_fuk_mode[num] = -4;
                            app.gchr_fuk_move_cnt[num] = 12;
                            app.gchr_fuk_life_time[num] = app.move_alpha_time[num5][app.move_pos_idx[num5]];
                            app.move_pos_idx[num5]++;
                            if (app.move_pos_idx[num5] >= app.move_pos_cnt[num5])
                            {
                                num3 = 0;
                            }
                        }
                    }
                    while (num3 != 0);

                    // If the script ended on fade-only steps, return now. The next frame reaches
                    // the loop or kill branch below.
                    if (app.move_pos_idx[num5] >= app.move_pos_cnt[num5])
                    {
                        return num4;
                    }
                    int num16 = (int)app.move_pos_h[num5][app.move_pos_idx[num5]];
                    if (num16 != 0)
                    {
                        app.gchr_object_h[num] = (short)num16;
                        app.gchr_object_h_spd[num] = (short)app.move_time[num5][app.move_pos_idx[num5]];
                    }
                    // A jump step always takes its target. A walk step takes it only when both
                    // current coordinates are nonzero.
                    if (app.move_jmp[num5][app.move_pos_idx[num5]] != 0 || (app.gchr_x[num] != 0 && app.gchr_y[num] != 0))
                    {
                        app.gchr_object_x[num] = app.move_pos_x[num5][app.move_pos_idx[num5]];
                        app.gchr_object_y[num] = app.move_pos_y[num5][app.move_pos_idx[num5]];
                    }
                    if (num == app.plyIdx)
                    {
                        app.ply_old_x = app.gchr_object_x[num];
                        app.ply_old_y = app.gchr_object_y[num];
                    }
                    if (app.gchr_object_x[num] != app.gchr_x[num] || app.gchr_object_y[num] != app.gchr_y[num])
                    {
                        this.msg_bust_clr_flg = 1;
                    }
                    if (app.move_jmp[num5][app.move_pos_idx[num5]] != 0)
                    {
                        app.gchr_x[num] = app.move_pos_x[num5][app.move_pos_idx[num5]];
                        app.gchr_y[num] = app.move_pos_y[num5][app.move_pos_idx[num5]];
                        if (app.move_muki[num5][app.move_pos_idx[num5]] != 127 && app.move_muki[num5][app.move_pos_idx[num5]] != -1)
                        {
                            // hack 向きを変えない
                            app.gchr_muki[num] = app.move_muki[num5][app.move_pos_idx[num5]];
                        }
                        this.gchr_model_make(app, 0, num, 0, app.gchr_char_type[num],
                                       app.gchr_x[num] / 60, app.gchr_y[num] / 60, 9999, 0, app.gchr_atr_size_x[num] / 60,
                                       app.gchr_atr_size_y[num] / 60, 100, 0, 0);
                        int num17 = -1;
                        int num19 = 0;
                        if (num == app.plyIdx)
                        {
                            num17 = Project3D.FieldManager.GetMapArea(Project3D.FieldManager.ObjectPosGet(num));

                            // The area is read from the 3D object before ObjectPosSet or
                            // TransistArea moves it. Read afterwards, it would be compared with
                            // itself and no area transition would start.
                            if (num17 != Project3D.FieldManager.GetMapArea(new UnityEngine.Vector3(app.gchr_x[num] / 60f, 0f, app.gchr_y[num] / 60f)))
                            {
                                num19 = 1;
                            }
                        }
                        Project3D.FieldManager.SetDirLock(num, false, 0);
                        Project3D.FieldManager.ObjectTurnLogInit(num);

                        if (num19 == 0)
                        {
                            // Facing becomes yaw as (360 - ((muki - 1) & 3) * 90) % 360. So muki 1
                            // gives 0, 2 gives 270, 3 gives 180 and 0 gives 90 degrees.
                            Project3D.FieldManager.ObjectPosSet(num, app.gchr_x[num] / 60f, 9999f, app.gchr_y[num] / 60f, (360 - ((app.gchr_muki[num] - 1) & 3) * 90) % 360f, 0f);
                            Project3D.FieldManager.Transistreset();
                        }
                        else
                        {
                            Project3D.FieldManager.TransistArea(new UnityEngine.Vector3(app.gchr_x[num] / 60f, 0f, app.gchr_y[num] / 60f), (360 - ((app.gchr_muki[num] - 1) & 3) * 90) % 360f);
                            Project3D.FieldManager.CameraJmpTarget();
                        }
                        // After a jump the target equals the position, so no walk toward the old
                        // target follows. All draw offsets are reset as well.
                        app.gchr_object_x[num] = app.gchr_x[num];
                        app.gchr_object_y[num] = app.gchr_y[num];
                        app.gchr_ofy_tim[num] = 0;
                        app.gchr_ofs_y[num] = 0;
                        app.gchr_ofs_x[num] = 0;
                        app.gchr_ofy[num] = 0;

                        gctrl_play_pos_set(app, num);
                        if (num == app.plyIdx)
                        {
                            // A player jump requests a quick save unless scr_hensu[261] is
                            // nonzero.
                            if (app.scr_hensu[261] == 0)
                            {
                                app.q_save_flg = true;
                            }
                        }
                        int num21 = this.v2_chr_view_chk(app, num);
                        if (num21 != -1)
                        {
                            if (app.v2_scr_min_x[num21] > app.gchr_x[num] ||
                                app.v2_scr_max_x[num21] < app.gchr_x[num] ||
                                app.v2_scr_min_y[num21] > app.gchr_y[num] ||
                                app.v2_scr_max_y[num21] < app.gchr_y[num])
                            {
                                app.scr_flg[13] = 0;
                            }
                            this.char_view_change(app, num);
                            num14 = 1;
                        }
                        // Entering a new enemy area re-initialises and repopulates the enemies.
                        if (num == app.plyIdx && this.emy_pos_area_set(app, app.gchr_x[num], app.gchr_y[num]) != 0)
                        {
                            this.emy_data_init(app, 1);
                            this.emy_all_pop(app);
                        }
                        gchr_visible_ctrl(app, num, 1, 2);
                    }
                    else if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num])
                    {
                        this.gchr_model_make(app, 0, num, 0, app.gchr_char_type[num],
                                       app.gchr_x[num] / 60, app.gchr_y[num] / 60, 9999, 0, app.gchr_atr_size_x[num] / 60,
                                       app.gchr_atr_size_y[num] / 60, 100, 0, 0);
                        // A time of 100 or more marks an arc jump. The remainder is the duration
                        // passed to move_time_3d_calc.
                        if (app.move_time[num5][app.move_pos_idx[num5]] >= 100f)
                        {
                            int num22 = (int)app.move_time[num5][app.move_pos_idx[num5]] - 100;
                            // This is the midpoint offset from the start, in 3D units. From x 120
                            // to 240 it is ((240 + 120) / 2 - 120) / 60 = 1.0. The sum is halved
                            // with integer division before the conversion.
                            float offsetX = (float)(((app.gchr_object_x[num] + app.gchr_x[num]) / 2 - app.gchr_x[num]) / 60f);
                            float offsetZ = (float)(((app.gchr_object_y[num] + app.gchr_y[num]) / 2 - app.gchr_y[num]) / 60f);
                            float deep = app.move_pos_h[num5][app.move_pos_idx[num5]] / 10f;
                            app.gchr_object_h[num] = 0;
                            app.gchr_object_h_spd[num] = 0;

                            Project3D.FieldManager.SetJumpMovePos(num, (float)((app.gchr_object_x[num] - app.gchr_x[num]) / 60f), 9999f, (float)((app.gchr_object_y[num] - app.gchr_y[num]) / 60f), offsetX, deep, offsetZ, this.move_time_3d_calc(num22));
                            // The height is cleared in the script data itself, so a looping script
                            // replays this arc with zero depth. gchr_object_h is zeroed too, so
                            // the height taken from this step earlier does not apply to an arc
                            // jump.
                            app.move_pos_h[num5][app.move_pos_idx[num5]] = 0;
                        }
                        else
                        {
                            Project3D.FieldManager.SetMovePos(num, (app.gchr_object_x[num] - app.gchr_x[num]) / 60f, 9999f, (app.gchr_object_y[num] - app.gchr_y[num]) / 60f, this.move_time_3d_calc(app.move_time[num5][app.move_pos_idx[num5]]));
                            // A move that lasts at least 0.1 gets the walking animation if it
                            // covers at least one unit. A shorter move sets gchr_muki_wait to -1
                            // instead.
                            if (this.move_time_3d_calc(app.move_time[num5][app.move_pos_idx[num5]]) >= 0.1f)
                            {
                                int abs_x = app.gchr_object_x[num] - app.gchr_x[num];
                                int abs_z = app.gchr_object_y[num] - app.gchr_y[num];
                                if (abs_x < 0) abs_x = abs_x * -1;
                                if (abs_z < 0) abs_z = abs_z * -1;
                                if (abs_x >= 1 || abs_z >= 1)
                                {
                                    app.gchr_anime[num] = -1; // 移動アニメーション有り
                                }
                            }
                            else
                            {
                                app.gchr_muki_wait[num] = -1;
                            }
                        }
                    }
                    app.gchr_spd[num] = app.move_spd[num5][app.move_pos_idx[num5]];
                    app.gchr_ang[num] = app.move_ang[num5][app.move_pos_idx[num5]];
                    if ((int)(app.gchr_flg[num] & 128) == 0 || (int)(app.gchr_flg2[num] & 8) != 0)
                    {
                        // & 255 turns a stored -1 into 255, which means the facing is not changed.
                        int num24 = app.move_muki[num5][app.move_pos_idx[num5]] & 255;
                        int num25 = 0;
                        if (num24 != 255)
                        {
                            short num26 = app.gchr_s_chr[num];
                            app.gchr_s_chr[num] = app.move_muki_chr[num5][app.move_pos_idx[num5]];
                            if (app.gchr_s_chr[num] == 99)
                            {
                                // Sprite 99 rewrites the step's facing to 127 in the script data.
                                // num24 keeps the value read before the rewrite, but later reads
                                // of move_muki in this pass see 127.
                                app.move_muki[num5][app.move_pos_idx[num5]] = 127;
                            }
                            if (app.gchr_s_chr[num] == -1)
                            {
                                app.gchr_s_chr[num] = num26;
                            }
                            // num25 marks a real sprite change, which needs an old sprite that was
                            // set and was neither 127 nor 99.
                            if (num26 != -1 && num26 != 127 && num26 != 99 && num26 != app.gchr_s_chr[num])
                            {
                                num25 = 1;
                            }
                        }
                        if (num25 != 0 && ((app.gchr_s_chr[num] != 99 && app.gchr_s_chr[num] != 255)))
                        {
                            gchr_visible_ctrl(app, num, 0, 1);
                            num14 = 1;
                        }
                        else if (num24 == 127)
                        {
                            gchr_visible_ctrl(app, num, 0, 1);
                            num14 = 1;
                        }
                        else if (num24 != 255)
                        {
                            app.gchr_muki[num] = app.move_muki[num5][app.move_pos_idx[num5]];
                            if (app.gchr_s_chr[num] == -1 || (num24 != -1 && num24 != 127))
                            {
                                app.gchr_s_chr[num] = 99;
                            }
                            if (app.gchr_talk_flg[num] != -1)
                            {
                                app.gchr_talk_flg[num] = app.gchr_muki[num];
                            }
                            this.gctrl_play_muki_set(app, num);
                            Project3D.FieldManager.ObjectTurnLogInit(num);

                            app.gchr_move_muki_dir[num] = app.move_muki_dir[num5][app.move_pos_idx[num5]];
                            if (app.move_jmp[num5][app.move_pos_idx[num5]] != 0)
                            {
                                this.gchr_visible_ctrl(app, num, 1, 0);
                            }
                            else
                            {
                                app.gchr_s_chr[num] = 99;
                                this.gchr_visible_ctrl(app, num, 0, 2);
                            }
                            num14 = 1;
                        }
                    }
                    else
                    {
                        // With bit 128 set and flg2 bit 8 clear, only the facing is taken, and 255
                        // and 127 are skipped.
                        int num32 = app.move_muki[num5][app.move_pos_idx[num5]] & 255;
                        if (num32 != -1 && num32 != 255 && num32 != 127)
                        {
                            Project3D.FieldManager.ObjectTurnLogInit(num);
                            app.gchr_s_chr[num] = 99;
                            app.gchr_muki[num] = (sbyte)num32;
                            this.gchr_visible_ctrl(app, num, 0, 1);
                        }
                    }
                    // The wait is reloaded on each step, and move_char_exec may extend it while an
                    // alpha fade runs.
                    app.move_wait_time[num5] = app.move_wait[num5][app.move_pos_idx[num5]];
                    if (app.move_flg_set[num5][app.move_pos_idx[num5]] != 0)
                    {
                        app.gchr_flg[num] = (app.gchr_flg[num] | app.move_flg_set[num5][app.move_pos_idx[num5]]);
                        // Setting bit 32 hides the character and calls set_hit_atr with false on
                        // its old position. Clearing it below shows the character again with the
                        // step's facing.
                        if ((app.move_flg_set[num5][app.move_pos_idx[num5]] & 32L) != 0L)
                        {
                            this.gchr_visible_ctrl(app, num, 0, 1);
                            this.set_hit_atr(app, app.gchr_old_x[num], app.gchr_old_y[num], (int)app.gchr_atr_size_x[num], (int)app.gchr_atr_size_y[num], false);
                            num14 = 1;
                        }
                    }
                    if (app.move_flg_clr[num5][app.move_pos_idx[num5]] != 0)
                    {
                        app.gchr_flg[num] &= (~app.move_flg_clr[num5][app.move_pos_idx[num5]]);
                        if ((app.move_flg_clr[num5][app.move_pos_idx[num5]] & 32L) != 0L)
                        {
                            app.gchr_s_chr[num] = 99;
                            if (app.move_muki[num5][app.move_pos_idx[num5]] != -1)
                            {
                                app.gchr_muki[num] = app.move_muki[num5][app.move_pos_idx[num5]];
                            }
                            app.gchr_move_muki_dir[num] = 0;
                            gchr_visible_ctrl(app, num, 1, 2);
                        }
                        num14 = 1;
                    }
                    if (app.move_pyon_cnt[num5][app.move_pos_idx[num5]] != 0)
                    {
                        if (app.move_pyon_cnt[num5][app.move_pos_idx[num5]] != 99)
                        {
                            int num33 = app.move_pyon_cnt[num5][app.move_pos_idx[num5]];
                            if (num33 >= 100)
                            {
                                UnityEngine.Vector3 pos = Project3D.FieldManager.ObjectPosGet3D(num);
                                // Values of 100 and up spawn particle effect 1000 + (value - 100),
                                // so 105 plays effect 1005.
                                efe_particle_set_sub(1000 + (num33 - 100), pos.x, pos.y, pos.z, 0f, 0f, 1f, 1f, pos, pos, string.Empty, 0, true);
                                req_efe_idx++;
                            }
                            else
                            {
                                int num34 = num33 % 100;
                                if (num34 >= model_anime_tbl.Length - 1)
                                {
                                    num34 = model_anime_tbl.Length - 1;
                                }

                                app.gchr_anime[num] = (short)num34;

                            }
                        }
                        else
                        {
                            app.gchr_anime[num] = 0;
                        }
                        // Zeroing the entry in the script data consumes it, so a looping script
                        // does not replay it.
                        app.move_pyon_cnt[num5][app.move_pos_idx[num5]] = 0;
                        num14 = 1;
                    }
                    else if (app.move_pyon_rot[num5][app.move_pos_idx[num5]] != 0)
                    {
                        // Rotation is read only when the step has no pyon count. Value 5 stops a
                        // running rotation instead of starting one.
                        if (app.move_pyon_rot[num5][app.move_pos_idx[num5]] != 5)
                        {
                            app.gchr_rot_add[num] = app.move_pyon_rot[num5][app.move_pos_idx[num5]];
                        }
                        else
                        {
                            app.gchr_rot_add[num] = 0;
                        }
                        if (app.gchr_talk_flg[num] != -1)
                        {
                            app.gchr_rot_muki[num] = app.gchr_talk_flg[num];
                            app.gchr_muki[num] = app.gchr_talk_flg[num];
                        }
                        else
                        {
                            app.gchr_rot_muki[num] = app.gchr_muki[num];
                        }
                        app.gchr_rot_add_frame[num] = 0;
                        if (app.move_pyon_rot_frame[num5][app.move_pos_idx[num5]] != 0)
                        {
                            app.gchr_rot_add_frame[num] = (sbyte)(app.move_pyon_rot_frame[num5][app.move_pos_idx[num5]]);
                            app.gchr_rot_add_frame_add[num] = app.gchr_rot_add_frame[num];
                        }
                        num14 = 1;

                    }
                    if (app.move_draw_ofx[num5][app.move_pos_idx[num5]] != 0)
                    {
                        // Offsets add up across steps and wrap within sbyte range. A jump step
                        // resets them.
                        app.gchr_ofs_x[num] = (sbyte)(app.gchr_ofs_x[num] + app.move_draw_ofx[num5][app.move_pos_idx[num5]]);
                        num14 = 1;
                    }
                    if (app.move_draw_ofy[num5][app.move_pos_idx[num5]] != 0)
                    {
                        app.gchr_ofs_y[num] = (sbyte)(app.gchr_ofs_y[num] + app.move_draw_ofy[num5][app.move_pos_idx[num5]]);
                        num14 = 1;
                    }
                    if (app.move_ang_cnt[num5][app.move_pos_idx[num5]] != 0)
                    {
                        app.gchr_ang_cnt[num] = app.move_ang_cnt[num5][app.move_pos_idx[num5]];
                        app.gchr_ang_idx[num] = 1;

                        // Angle 3 runs the cycle backwards. gchr_ang restarts at 0 so that cycles
                        // are counted from there.
                        if (app.move_ang[num5][app.move_pos_idx[num5]] == 3)
                        {
                            app.gchr_ang_idx[num] = 2;
                        }

                        app.gchr_ang[num] = 0;
                        num14 = 1;

                    }
                    if (app.move_pru_cnt[num5][app.move_pos_idx[num5]] != 0)
                    {
                        app.gchr_add_pru_cnt[num] = app.move_pru_cnt[num5][app.move_pos_idx[num5]];
                        app.gchr_add_pru[num] = 3;
                        num14 = 1;
                    }
                    if (app.move_alpha[num5][app.move_pos_idx[num5]] != -1)
                    {
                        SByte alphaObj = app.move_alpha[num5][app.move_pos_idx[num5]];
                        SByte alphaTime = app.move_alpha_time[num5][app.move_pos_idx[num5]];
                        // Any running fade is stopped first, and a time of 0 or less sets the
                        // alpha at once.
                        app.move_alpha_spd[num5] = 0;
                        if (alphaTime <= 0)
                        {
                            app.gchr_alpha[num] = alphaObj;
                        }
                        else
                        {
                            if (app.gchr_alpha[num] != alphaObj)
                            {
                                // Alpha is kept in 12-bit fixed point. A target of 50 becomes 50
                                // << 12 = 204800, and move_char_exec divides by 4096 to get it
                                // back.
                                app.move_alpha_obj[num5] = (int)(alphaObj << 12);
                                app.move_alpha_now[num5] = (int)(app.gchr_alpha[num] << 12);
                                app.move_alpha_spd[num5] = alphaTime;
                                num14 = 1;
                            }
                        }
                    }
                    if (app.move_blend_add[num5][app.move_pos_idx[num5]] != -1)
                    {
                        app.move_blend_add_base[num5] = app.move_blend_add[num5][app.move_pos_idx[num5]];
                        num38 = (int)app.move_blend_add_time[num5][app.move_pos_idx[num5]];
                        // The target count is kept in 12-bit fixed point, so 10 becomes 40960.
                        app.move_blend_add_cnt_max[num5] = app.move_blend_add_cnt[num5][app.move_pos_idx[num5]] << 12;
                        app.move_blend_add_cnt_now[num5] = 0;
                        app.move_blend_add_spd[num5] = 0;
                        if (num38 <= 0)
                        {
                            app.gchr_blend_add_cnt[num] = app.move_blend_add_cnt[num5][app.move_pos_idx[num5]];
                            app.gchr_blend_add_num[num] = app.move_blend_add[num5][app.move_pos_idx[num5]];
                        }
                        else
                        {
                            app.move_blend_add_cnt_now[num5] = (int)(app.gchr_blend_add_cnt[num] << 12);
                            // The per-frame step uses the same fixed point. Going from a count of
                            // 0 to a target of 10 over 5 frames gives (40960 - 0) / 5 = 8192 per
                            // frame. The division truncates, so move_char_exec clamps to the
                            // target when the count reaches or passes it.
                            app.move_blend_add_spd[num5] = (int)((app.move_blend_add_cnt_max[num5] - (int)(app.gchr_blend_add_cnt[num] << 12)) / num38);
                            num14 = 1;

                        }
                    }
                    if (app.move_pos_z[num5][app.move_pos_idx[num5]] != 0)
                    {
                        app.gchr_add_z[num] = app.move_pos_z[num5][app.move_pos_idx[num5]];
                        app.gchr_add_zspd[num] = app.move_zspd[num5][app.move_pos_idx[num5]];
                        num14 = 1;

                    }
                    // Effects are skipped while scr_flg[136] is 2.
                    if (app.move_efe_para[num5][app.move_pos_idx[num5]][0] != 0 && app.scr_flg[136] != 2)
                    {
                        // Type 17 packs bytes 6, 5 and 3 into one 24-bit value, byte 6 highest.
                        // Types 11 and 12 build 16-bit values with bytes 6 and 5 as the high
                        // bytes, and other types use single bytes.
                        if ((int)(app.move_efe_para[num5][app.move_pos_idx[num5]][0] & 255) == 17)
                        {
                            num38 = (app.move_efe_para[num5][app.move_pos_idx[num5]][6] & 255) << 16 | (app.move_efe_para[num5][app.move_pos_idx[num5]][5] & 255) << 8 | (app.move_efe_para[num5][app.move_pos_idx[num5]][3] & 255);
                            num37 = (int)app.move_efe_para[num5][app.move_pos_idx[num5]][2] & 255;
                        }
                        else
                        {
                            if ((int)(app.move_efe_para[num5][app.move_pos_idx[num5]][0] & 255) == 12 ||
                                (int)(app.move_efe_para[num5][app.move_pos_idx[num5]][0] & 255) == 11)
                            {
                                // For example, byte 3 = 4 and byte 6 = 1 give 4 | 1 << 8 = 260.
                                num38 = (int)((app.move_efe_para[num5][app.move_pos_idx[num5]][3] & 255) | (int)((app.move_efe_para[num5][app.move_pos_idx[num5]][6] & 255) << 8));
                                num37 = (int)((app.move_efe_para[num5][app.move_pos_idx[num5]][2] & 255) | (int)((app.move_efe_para[num5][app.move_pos_idx[num5]][5] & 255) << 8));

                            }
                            else
                            {
                                num38 = (int)app.move_efe_para[num5][app.move_pos_idx[num5]][3] & 255;
                                num37 = (int)app.move_efe_para[num5][app.move_pos_idx[num5]][2] & 255;
                            }
                        }
                        this.efe_set(app, (int)(app.move_efe_para[num5][app.move_pos_idx[num5]][0] & 255), app.move_efe_para[num5][app.move_pos_idx[num5]][1] & 255, num37, num38,
                                     app.move_efe_para[num5][app.move_pos_idx[num5]][4] & 255);
                    }
                    // Sound id 99 means no sound.
                    if (app.move_snd_para[num5][app.move_pos_idx[num5]][0] != 99)
                    {
                        this.scr_snd_req(app, app.move_snd_para[num5][app.move_pos_idx[num5]][0] & 255, app.move_snd_para[num5][app.move_pos_idx[num5]][1] & 255);
                    }
                    num38 = 0;
                    // Only the first flag and variable entry of each step is applied.
                    while (num38 < 1)
                    {
                        if (app.move_fset_para[num5][app.move_pos_idx[num5]][num38][0] != -1)
                        {
                            this.scr_flg_set(app, (int)app.move_fset_para[num5][app.move_pos_idx[num5]][num38][0], app.move_fset_para[num5][app.move_pos_idx[num5]][num38][1]);
                        }
                        if (app.move_hset_para[num5][app.move_pos_idx[num5]][num38][0] != -1)
                        {
                            this.scr_hensu_set(app, (int)app.move_hset_para[num5][app.move_pos_idx[num5]][num38][0], app.move_hset_para[num5][app.move_pos_idx[num5]][num38][1]);
                        }
                        num38++;
                    }
                    num38 = 0;
                    // Only the first command is read, and 86 sets vibration.
                    while (num38 < 1)
                    {
                        short cmd = app.move_cmd_para[num5][app.move_pos_idx[num5]][num38][0];
                        if (cmd == 86)
                        {
                            this.vib_time_set(app, app.move_cmd_para[num5][app.move_pos_idx[num5]][num38][1]);
                        }
                        num38++;
                    }
                    app.move_pos_idx[num5]++;
                    // A final step that started nothing, with no loop and no wait, ends the script
                    // this frame, but only once the character stands at its target. Otherwise the
                    // end is handled on a later frame.
                    if (num14 == 0 && app.move_lop_flg[num5] == 0 && app.move_wait_time[num5] == 0)
                    {
                        if (app.move_pos_idx[num5] >= app.move_pos_cnt[num5])
                        {
                            if (app.gchr_object_x[num] == app.gchr_x[num] && app.gchr_object_y[num] == app.gchr_y[num])
                            {
                                this.move_chr_kill(app, num);
                            }
                        }
                    }
                }
                else if (app.move_lop_flg[num5] != 0)
                {
                    app.move_pos_idx[num5] = 0;
                }
                else
                {
                    this.move_chr_kill(app, num);
                }
            }
        }
        return num4;
    }
    /// <summary>
    /// Returns 1 while the script has an alpha or blend fade pending, which keeps gchr_think in its
    /// motion branch.
    /// </summary>
    private int move_char_exec_chk(GameLib app, int moveChrIdx, int num)
    {
        int num1 = 0;
        if (moveChrIdx != -1)
        {
            if (app.move_alpha_spd[moveChrIdx] != 0)
            {
                num1 = 1;
            }
            else if (app.move_blend_add_spd[moveChrIdx] != 0)
            {
                num1 = 1;
            }
        }
        return num1;
    }
    /// <summary>
    /// Advances a script's alpha or blend fade. Alpha goes to the 3D side in one call with a
    /// duration, while blend steps a little every frame.
    /// </summary>
    private void move_char_exec(GameLib app, int moveChrIdx, int num)
    {
        if (moveChrIdx != -1)
        {
            if (app.move_alpha_spd[moveChrIdx] != 0 &&
                app.move_alpha_now[moveChrIdx] != app.move_alpha_obj[moveChrIdx])
            {
                // A character with no loaded model gets one built before the fade is applied.
                if (app.gchr_load[num] == -1)
                {
                    gchr_model_make(app, 0, num, 0, app.gchr_char_type[num],
                                    app.gchr_x[num] / 60, app.gchr_y[num] / 60, 9999, 0, app.gchr_atr_size_x[num] / 60,
                                    app.gchr_atr_size_y[num] / 60, 100, 1, 0);

                }
                if (app.move_alpha_spd[moveChrIdx] <= 1)
                {
                    // Speed 1 or less applies the alpha at once. Alpha is a percentage: 100 << 12
                    // gives 0.01 * 100 = 1.0.
                    Project3D.FieldManager.SetAlpha(num, 0.01f * (float)(app.move_alpha_obj[moveChrIdx] / 4096f));
                }
                else
                {
                    float num2;
                    // A higher speed gives a shorter fade. The argument is clamped so it never
                    // drops below 0, and a negative duration is clamped to 0 below.
                    int num3 = 10 - app.move_alpha_spd[moveChrIdx];
                    if (num3 < 0)
                    {
                        num3 = 0;
                    }
                    switch (num3)
                    {
                        case 10:
                            num2 = 0f;
                            break;
                        default:
                            num2 = move_time_3d_calc(num3);
                            break;
                    }
                    if (num2 <= 0f)
                    {
                        num2 = 0f;
                    }
                    Project3D.FieldManager.SetAlpha(num, 0.01f * (float)(app.move_alpha_obj[moveChrIdx] / 4096f), num2);

                    // The script waits for the fade. Each speed unit adds 4 frames to the step's
                    // wait, so a speed of 5 holds the next step for 20 more frames.
                    app.move_wait_time[moveChrIdx] += app.move_alpha_spd[moveChrIdx] * 4;
                }
                // The fade is marked done at once, and the 3D side carries out the rest over the
                // duration.
                app.move_alpha_spd[moveChrIdx] = 0;
                app.move_alpha_now[moveChrIdx] = app.move_alpha_obj[moveChrIdx];
                app.gchr_alpha[num] = (sbyte)(app.move_alpha_obj[moveChrIdx] / 4096f);
            }
            else if (app.move_blend_add_spd[moveChrIdx] != 0)
            {
                app.move_blend_add_cnt_now[moveChrIdx] += app.move_blend_add_spd[moveChrIdx];
                // The count stops exactly on the target once it reaches or passes it in either
                // direction, making up for the truncated step.
                if (((app.move_blend_add_spd[moveChrIdx] < 0 && app.move_blend_add_cnt_now[moveChrIdx] <= app.move_blend_add_cnt_max[moveChrIdx])) || ((app.move_blend_add_spd[moveChrIdx] > 0 && app.move_blend_add_cnt_now[moveChrIdx] >= app.move_blend_add_cnt_max[moveChrIdx])))
                {
                    app.move_blend_add_cnt_now[moveChrIdx] = app.move_blend_add_cnt_max[moveChrIdx];
                    app.move_blend_add_spd[moveChrIdx] = 0;
                }
                // The count is read back from fixed point with truncation, so 20480 gives 5.
                app.gchr_blend_add_cnt[num] = (sbyte)(app.move_blend_add_cnt_now[moveChrIdx] / 4096f);
                app.gchr_blend_add_num[num] = app.move_blend_add_base[moveChrIdx];
            }
        }
    }
    /// <summary>
    /// Runs a hop set by a script step: gchr_z rises by gchr_add_zspd a frame up to gchr_add_z and
    /// comes down the same way (both in the 1/4096 pixel units of gchr_z), and the model follows.
    /// The hop ends on the ground with gchr_add_z cleared. Returns 1 while hopping.
    /// </summary>
    private int chr_pyon_exec(GameLib app, int num)
    {
        if (app.gchr_add_z[num] == 0)
        {
            return 0;
        }
        if (app.gchr_add_zspd[num] == 0)
        {
            app.gchr_add_zspd[num] = app.gchr_add_z[num];
        }
        app.gchr_z[num] += app.gchr_add_zspd[num];
        if (app.gchr_add_zspd[num] > 0 && app.gchr_z[num] >= app.gchr_add_z[num])
        {
            app.gchr_z[num] = app.gchr_add_z[num];
            app.gchr_add_zspd[num] = -app.gchr_add_zspd[num];
        }
        else if (app.gchr_add_zspd[num] < 0 && app.gchr_z[num] <= 0)
        {
            app.gchr_z[num] = 0;
            app.gchr_add_z[num] = 0;
            app.gchr_add_zspd[num] = 0;
        }
        Project3D.FieldManager.ObjectPosHigh(num, 9999, app.gchr_z[num] / 4096f / 60f, 0f);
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
