/*
 * Drives scripted character movement and the message-side checks around it. chr_mov_ctrl reads
 * signed byte codes from script data at idx + chr_mov_idx, and chr_mov_code_get is checked per
 * character. They share state through the chr_mov_* fields on app: chr_mov_flg goes 0 (set up) → 2
 * (read codes) → 1 (moving) → 2 … until the end code resets it to 0. The rest looks up map
 * messages under key 10000 + event, runs character creation and pending warps after messages,
 * limits which event flags may be set, sets text speed, and splits message strings around T(...)
 * and %...% sections.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;
using System.Linq;

/// <summary>
/// ゲームシステム
/// </summary>
public partial class gameSystem
{
    /// <summary>
    /// The mode scr_action_chk_sub takes for each table: 1 lists the make records for
    /// char_make_ctrl, 2 walks the talk records from scr_hensu[2].
    /// </summary>
    private int[] tbl_make_base = { 100, 50, 30, 150 };
    /// <summary>
    /// Only element 0 of this table and of tbl_make_base is read in this file, as the last two
    /// arguments to scr_action_chk in mes_chr_make_chk.
    /// </summary>
    private int[] tbl_make_makFlg = { 1, 2, 6030, 6150 };

    // 動くと脱出するフラグ群
    private short[] flg_eve_sys_set_cancel_tbl = 
    {
        // 遅れてすまぬ・・・
        62,
        // 歌を聞き歌い踊る
        77, 78
    };

    /// <summary>
    /// Returns true only on the call where the end code (-128) finds the moved character at its
    /// object position. Each call keeps reading codes until one starts a movement or reaches the
    /// end.
    /// </summary>
    bool chr_mov_ctrl(GameLib app, int idx)
    {
        bool ret = false;

        // First call sets up: the player is moved, speed is 60 / cel_move_cnt (15 if cel_move_cnt
        // is 4), distance is one 60-unit cell, and -1 means there is no target cell yet.
        if (app.chr_mov_flg == 0)
        {
            app.chr_mov_ply = 0;
            app.chr_mov_idx = 0;
            app.chr_mov_flg = 2;
            app.chr_mov_num = (SByte)app.plyIdx;
            app.chr_mov_spd = (SByte)(60 / cel_move_cnt);
            app.chr_mov_dis = 60;
            // Bit 262144 stays on whichever character is being moved; -127 and -128 clear it
            // together with the 192 bits.
            app.gchr_flg[app.chr_mov_num] |= 262144;
            app.chr_mov_x = app.chr_mov_y = -1;
        }

        if (app.chr_mov_flg == 2)
        {
            bool loopEnd = true;
            // Only -127, -126 and -125 keep the loop going within one call; every other path sets
            // loopEnd false.
            while (loopEnd)
            {
                // A value with no case below, such as 0 to 3, leaves the switch and becomes the
                // direction in chr_mov_cod for one step.
                SByte code = (SByte)get_byte_code(app, idx + app.chr_mov_idx);

                switch (code)
                {
                    //キャラ移動終了
                    case -128:
                        // If the character has not yet arrived, only a redraw is requested. The
                        // continue skips the shared tail, so chr_mov_idx stays on -128 and the
                        // next call reads it again.
                        if (app.gchr_x[app.chr_mov_num] == app.gchr_object_x[app.chr_mov_num] &&
                            app.gchr_y[app.chr_mov_num] == app.gchr_object_y[app.chr_mov_num])
                        {
                            // chr_mov_ply is nonzero once the player was the moved character or a
                            // -123 to -120 code ran.
                            if (app.chr_mov_ply != 0)
                            {
                                app.player_walk_end_flg = 7;
                            }
                            // Setting chr_mov_flg back to 0 makes the next call start again from
                            // the set-up block, which resets chr_mov_idx.
                            app.gchr_flg[app.chr_mov_num] &= ~(262144 | 192);
                            app.chr_mov_flg = 0;
                            ret = true;
                        }
                        else
                        {
                            app.map_rewrite_flg = 1;        // マップ再描画
                        }
                        loopEnd = false;
                        continue;

                    // キャラ切り替え
                    case -127:
                        // -127 takes two bytes: the code and the index of the next character to
                        // move. It moves the 262144 bit from the old character to the new one,
                        // then keeps reading.
                        app.gchr_flg[app.chr_mov_num] &= ~(262144 | 192);
                        app.chr_mov_idx++;
                        app.chr_mov_num = (SByte)get_byte_code(app, idx + app.chr_mov_idx);
                        app.gchr_flg[app.chr_mov_num] |= 262144;
                        app.chr_mov_idx++;
                        continue;

                    // 先頭表示
                    case -126:
                        // -126 and -125 each take one byte and set or clear the 192 bits (64 and
                        // 128) on the current character.
                        app.gchr_flg[app.chr_mov_num] |= 192;
                        app.chr_mov_idx++;
                        continue;

                    // 先頭非表示
                    case -125:
                        app.gchr_flg[app.chr_mov_num] &= ~192;
                        app.chr_mov_idx++;
                        continue;

                    // メインキャラ指定
                    case -123:
                        // The setup depends on scr_hensu[3]. For KEY_DIR_13 the facing is copied
                        // to character 1 and scr_flg[KEY_DIR_25]. For KEY_DIR_27 the character
                        // faces 2 and the player's position is saved. Otherwise the target becomes
                        // character 1.
                        if (app.scr_hensu[3] == gameSystem.KEY_DIR_13)
                        {
                            //フィールドに入った時の馬との再会
                            app.gchr_muki[1] = app.scr_flg[gameSystem.KEY_DIR_25] = app.gchr_muki[app.chr_mov_num];
                            world_ride_pos_set(app, 0, 2, app.scr_flg[gameSystem.KEY_DIR_25]);
                        }
                        else if (app.scr_hensu[3] == gameSystem.KEY_DIR_27)
                        {
                            //乗り物との移動から離れた時
                            app.gchr_muki[app.chr_mov_num] = 2;
                            if ((app.sys_save[gameSystem.KEY_DIR_10] & gameSystem.KEY_DIR_1) != 0)
                            {
                                // Speed is doubled when the KEY_DIR_1 bit is set in
                                // sys_save[KEY_DIR_10], for example 15 becomes 30.
                                app.chr_mov_spd = (SByte)((60 / cel_move_cnt) * 2);
                            }
                            app.ply_old_x = app.gchr_x[app.plyIdx];
                            app.ply_old_y = app.gchr_y[app.plyIdx];
                        }
                        else
                        {
                            // The character turns toward character 1, as seen from the player's
                            // position, only when its move direction differs from its facing.
                            // Character 1's object cell then becomes the target.
                            short partner_idx = 1;
                            if (app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num])
                            {
                                app.gchr_muki[app.chr_mov_num] = move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[partner_idx], app.gchr_y[partner_idx]);
                            }
                            app.chr_mov_x = app.gchr_object_x[partner_idx];
                            app.chr_mov_y = app.gchr_object_y[partner_idx];
                        }
                        // This tail is shared by the -123 branches. chr_mov_flg 1 hands control to
                        // chr_mov_code_get, and the continue keeps the shared tail from
                        // overwriting chr_mov_cod with the code.
                        app.chr_mov_dis = 60;
                        app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
                        app.map_rewrite_flg = 1;        // マップ再描画
                        app.chr_mov_ply = 1;
                        app.chr_mov_flg = 1;
                        app.chr_mov_idx++;
                        loopEnd = false;
                        continue;

                    // 相手キャラ指定
                    case -122:
                    case -121:
                    case -120:
                        // With KEY_DIR_15 or KEY_DIR_26 in scr_hensu[3], no new target is set.
                        // -120 does nothing here. For KEY_DIR_26 the facing goes to
                        // scr_flg[KEY_DIR_17] and world_ride_pos_set gets 2; otherwise it goes to
                        // scr_flg[KEY_DIR_26] and character 2, and world_ride_pos_set gets 1.
                        if (app.scr_hensu[3] == gameSystem.KEY_DIR_15 ||
                            app.scr_hensu[3] == gameSystem.KEY_DIR_26)
                        {
                            if (code == -120)
                            {
                                // nop
                            }
                            else if (app.scr_hensu[3] == gameSystem.KEY_DIR_26)
                            {
                                //船停留位置再セット2016/05/20
                                app.scr_flg[gameSystem.KEY_DIR_17] = app.gchr_muki[app.chr_mov_num];
                                world_ride_pos_set(app, 2, 2, app.scr_flg[gameSystem.KEY_DIR_17]);
                            }
                            else
                            {
                                //フィールドに入った時の馬との再会
                                app.gchr_muki[2] = app.scr_flg[gameSystem.KEY_DIR_26] = app.gchr_muki[app.chr_mov_num];
                                world_ride_pos_set(app, 1, 2, app.scr_flg[gameSystem.KEY_DIR_26]);
                            }
                        }
                        else if (code == -120)
                        {
                            // -120 outside those modes targets the player's object cell.
                            app.chr_mov_x = app.gchr_object_x[app.plyIdx];
                            app.chr_mov_y = app.gchr_object_y[app.plyIdx];
                        }
                        else
                        {
                            // -122 and -121 find a character with talk_chk, starting from the
                            // moved character's cell and move direction. They turn toward it when
                            // the move direction differs from the facing, then target its object
                            // cell.
                            int talk_chr = talk_chk(app, app.plyIdx, app.gchr_x[app.chr_mov_num], app.gchr_y[app.chr_mov_num], app.gchr_move_muki[app.chr_mov_num], gameSystem.SYS_KEY_BUTTON_ON);
                            if (app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num])
                            {
                                app.gchr_muki[app.chr_mov_num] = move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[talk_chr], app.gchr_y[talk_chr]);
                            }
                            app.chr_mov_x = app.gchr_object_x[talk_chr];
                            app.chr_mov_y = app.gchr_object_y[talk_chr];
                        }
                        app.chr_mov_dis = 60;
                        app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
                        app.map_rewrite_flg = 1;        // マップ再描画
                        app.chr_mov_ply = 1;
                        app.chr_mov_flg = 1;
                        app.chr_mov_idx++;
                        loopEnd = false;
                        continue;

                    // 移動開始
                    case -124:
                        // -124 begins a scroll: it sets scr_flg[KEY_DIR_SC_DN], aligns the view
                        // with the scroll origin and doubles the speed. The distance then runs
                        // from the character to one cell past the screen edge in direction
                        // chr_mov_cod.
                        app.scr_flg[KEY_DIR_SC_DN] = 1;
                        app.view_x = app.view_object_x = app.scr_x;
                        app.view_y = app.view_object_y = app.scr_y;
                        app.chr_mov_spd = (SByte)((60 / cel_move_cnt) * 2);

                        switch (app.chr_mov_cod)
                        {
                            case 0:
                                // Screen width is rounded up to whole 60-unit cells. For example,
                                // width 1000 gives 17 cells = 1020; with scr_x 0 and x 300 the
                                // distance is 720.
                                app.chr_mov_dis = (short)(app.scr_x + (short)((screen_width + 59) / 60) * 60 - app.gchr_x[app.chr_mov_num]);
                                break;

                            case 1:
                                app.chr_mov_dis = (short)(app.gchr_y[app.chr_mov_num] - app.scr_y + 60);
                                break;

                            case 2:
                                // For example, x 300 and scr_x 120 give 300 - 120 + 60 = 240.
                                app.chr_mov_dis = (short)(app.gchr_x[app.chr_mov_num] - app.scr_x + 60);
                                break;

                            case 3:
                                app.chr_mov_dis = (short)(app.scr_y + (short)((screen_height + 59) / 60) * 60 - app.gchr_y[app.chr_mov_num]);
                                break;
                        }

                        // Reusing chr_mov_cod keeps the shared tail from changing the direction;
                        // break then falls into that tail.
                        code = app.chr_mov_cod;         // スクロールと同じ数値を設定

                        break;
                }
                // Shared tail for plain direction codes and -124. chr_mov_ply is set only when the
                // player is the one moving. For plain codes chr_mov_dis keeps its last value.
                app.map_rewrite_flg = 1;        // マップ再描画
                if (app.chr_mov_num == app.plyIdx)
                {
                    app.chr_mov_ply = 1;
                }
                app.chr_mov_cod = code;
                app.chr_mov_flg = 1;
                app.chr_mov_idx++;
                loopEnd = false;
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns true while character chr_idx is the one being moved. It resumes code reading once there
    /// is no target (-1) or the target cell is reached.
    /// </summary>
    bool chr_mov_code_get(GameLib app, int chr_idx)
    {
        bool ret = false;

        // Only the moved character counts while chr_mov_flg is 1. With no target, the flag goes to
        // 2 at once, but this call still returns true.
        if (app.chr_mov_flg == 1 && app.chr_mov_num == chr_idx)
        {
            if (app.chr_mov_x == -1 || app.chr_mov_y == -1 ||
                (app.chr_mov_x == app.gchr_x[chr_idx] && app.chr_mov_y == app.gchr_y[chr_idx]))
            {
                app.chr_mov_flg = 2;
            }
            ret = true;
        }

        return ret;
    }

    /// <summary>
    /// chk_event's result is stored in both map_msg_eve and scr_hensu[275] before the lookup.
    /// </summary>
    bool eve_msg_go_chk(GameLib app)
    {
        // マップ移動専用メッセージチェック
        app.map_msg_eve = app.scr_hensu [275] = chk_event(app, 4, app.scr_hensu[299]);      // イベント：マップ上メッセージ
        if (eve_msg_go_chk_sub(app, app.scr_hensu[275]))
        {
            return true;
        }

        return false;
    }

    bool eve_msg_go_chk_sub(GameLib app, short ev_num)
    {
        // 9999 means no event. On success the key is kept in scr_hensu[278] and message area 0 is
        // cleared; on any failure scr_hensu[278] becomes 9999.
        if (ev_num != 9999)
        {           // マップ上メッセージがあるか

            int key = map_eve_msg_key_get(app, ev_num);
            int idx = chk_scr_msg(app, app.scr_hensu[306], key);			// キーから対象メッセージを探す
            if (idx != -1)
            {
                app.scr_hensu[278] = (short)key;
                scr_msg_clr(app, 0);				// メッセージ領域クリア

                return true;
            }
        }

        app.scr_hensu[278] = 9999;
        return false;
    }

    int map_eve_msg_key_get(GameLib app, int ev_num)
    {
        int key;

        // For example, event 25 gives key 10025.
        key = 10000 + ev_num;		// イベント：マップ上メッセージ

        return key;
    }

    void mes_chr_make_chk(GameLib app, int mode = 0)
    {
        // Runs when forced by mode or when chrMakChk is pending, and only if scr_hensu[1] is
        // nonzero. Otherwise chrMakChk stays pending.
        if (mode != 0 || app.chrMakChk)
        {
            if (app.scr_hensu[1] != 0)
            {
                if (scr_action_chk(app, app.scr_hensu[1], tbl_make_base[0], tbl_make_makFlg[0]) >= 0)
                {
                    char_make_ctrl(app);
                }

                app.chrMakChk = false;
                app.symbol_kill_chk = true;
            }
        }
    }

    void mes_worp_chk(GameLib app)
    {
        // A pending warp within map 207 or the current map moves the character in place while
        // scr_flg[1600] is 0. Otherwise the map position comes from scr_hensu[260].
        if (app.mes_worp_flg != 0)
        {
            if ((app.worpMap == 207 || app.worpMap == app.mapNum) && app.scr_flg[1600] == 0)
            {
                chara_worp_3d(app, (short)app.worpPosX, KEY_ALL_WORK_IDX, (short)app.worpPosY, app.worpMuki);

                // The effect is placed once and the flag is reset so it does not repeat.
                if (app.scr_flg[gameSystem.KEY_DIR_ANA_ALL4] == 2)
                {
                    efe_set(app, 11, 4, 9998, 9998, 0);	// 魔法陣・エフェクト設置
                    app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
                }
                if (app.scr_hensu[89] != -1)
                {		// バトル時
                    map_bgm_req_set(app);
                }
                // Enemies are re-initialised and spawned only when emy_pos_area_set returns
                // nonzero for the new position.
                if (emy_pos_area_set(app, app.worpPosX, app.worpPosY) != 0)
                {
                    emy_data_init(app, 1);
                    emy_all_pop(app);
                }
            }
            else
            {
                set_map_pos(app, app.scr_hensu[260]);
                app.scr_hensu[6] = 6;

                if (app.scr_flg[71] == 0)
                {
                    app.map_name_cancel = 1;     // マップ名前キャンセル
                }
                app.worp_name_bk = -1;					// ワープ前の町の名前
                app.worp_bit_bk = -1;					// ワープ前の町の名前
            }

            // Cleared on both paths, so each requested warp runs once.
            app.mes_worp_flg = 0;
        }
    }

    // フラグ変更時に変更して良いか調べる
    bool flg_eve_sys_set_chk(GameLib app, int eve)
    {
        bool ret = true;

        // Because of this early return, only 0 to 99 reach the table check; negative numbers are
        // refused in the else branch.
        if (eve >= 100)
        {
            return false;
        }

        // すぐに解除しなくていい
        // ましてや、落ちるので・・・
        if (eve >= 0 && eve < 170)
        {
            for (int i = 0, n = flg_eve_sys_set_cancel_tbl.Length; i < n; ++i)
            {
                // For example, 62 is refused and 61 is accepted.
                if (eve == flg_eve_sys_set_cancel_tbl[i])
                {
                    ret = false;
                    break;
                }
            }
        }
        else
        {
            ret = false;
        }

        return ret;
    }

    void flg_eve_sys_set(GameLib app, int eve)
    {
        if (flg_eve_sys_set_chk(app, eve))
        {
            // Event numbers 0–99 map to scr_flg[230] through scr_flg[329].
            app.scr_flg[230 + eve] = 1;
        }
    }

    void txt_spd_chg(GameLib app)
    {
        // Values of sys_save[6] other than 0 and 1 leave scr_msg_cnt_add unchanged.
        if (app.sys_save[6] == 1)
        {
            //「はやい」固定
            app.scr_msg_cnt_add = 10;		// メッセージ速度
        }
        else if (app.sys_save[6] == 0)
        {
            //「はやい」に設定変更
            app.scr_msg_cnt_add = 5;		// メッセージ速度（遅くする）
        }
    }

    // トップのメッセージの空いているidxを検索
    int get_top_msg_idx(GameLib app)
    {
        int i;
        int ret = -1;
        // Returns the first of the KEY_DIR_16 slots whose first entry is 9999, or -1 when none is
        // free.
        for (i = 0; i < KEY_DIR_16; i++)
        {
            if (app.top_msg_tbl[i][0] == 9999)
            {
                ret = i;
                break;
            }
        }
        return ret;
    }

    int get_top_msg_idx2(GameLib app)
    {
        int i;
        int ret = -1;
        for (i = 0; i < KEY_DIR_16; i++)
        {
            // Returns the first slot holding an empty string, or -1.
            if (app.top_msg[i].Length <= 0)
            {
                ret = i;
                break;
            }
        }
        return ret;
    }

    void del_msg_com(GameLib app, String msg)
    {
        int i, ret, len, wk;
        string msg_wk = msg;

        len = msg.Length;
        // If "T(" is never found, i ends at len, the next loop does not run and nothing is stored.
        for (i = 0; i < len; i++)
        {
            if (msg_wk[i] == 'T' && i + 1 < len && msg_wk[i + 1] == '(')
            {
                break;
            }
        }

        wk = 0;
        for (; i < len; i++)
        {
            // wk makes only the first ')' after "T(" count. The text after it goes to the first
            // empty top_msg slot; for example, "ab T(3)xyz" stores "xyz". If no slot is free, the
            // text is dropped.
            if (wk == 0 && msg_wk[i] == ')')
            {
                if (i < len)
                {
                    ret = get_top_msg_idx2(app);
                    if (ret >= 0)
                    {
                        app.top_msg[ret] = msg.Substring(i + 1);
                    }
                }
                wk = 1;
            }
        }
        return;
    }

    void del_msg_str(GameLib app, StringBuilder ret_msg, String msg)
    {
        // Keeps the text up to and including the first ')' after "%T", or the text before "%T" if
        // there is no ')'. For example, "Hi%T(2)bye" gives "Hi%T(2)".
        int i = msg.IndexOf("%T");
        if (i >= 0)
        {
            int j = msg.IndexOf(")", i);
            if (j >= 0)
            {
                ret_msg.Append(msg.Substring(0, j + 1));
            }
            else
            {
                ret_msg.Append(msg.Substring(0, i));
            }
        }
        else
        {
            ret_msg.Append(msg);
        }
    }

    void del_com_str(GameLib app, StringBuilder ret_msg, StringBuilder ret_msg2, String msg)
    {
        int i;

        // ret_msg gets the text without %...% sections. ret_msg2 keeps them but drops each closing
        // '%'. For example, "a%b%c" gives "ac" and "a%bc". An unclosed '%' sends the rest of the
        // string only to ret_msg2.
        int len = msg.Length;
        for (i = 0; i < len; i++)
        {
            if (msg[i] == '%')
            {
                ret_msg2.Append(msg.Substring(i, 1));
                i++;
                for (; i < len; i++)
                {
                    if (msg[i] == '%')
                    {
                        break;
                    }
                    else
                    {
                        ret_msg2.Append(msg.Substring(i, 1));
                    }
                }
            }
            else
            {
                ret_msg.Append(msg.Substring(i, 1));
                ret_msg2.Append(msg.Substring(i, 1));
            }
        }
        return;
    }
}
