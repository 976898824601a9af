/*
 * Runs the player each frame on the 3D field and puts characters back in place after falls and
 * warps, all through the shared GameLib state. gctrl_player_main hands off to
 * gctrl_player_main_3d, which turns input into a step that map attributes and other characters can
 * block, then starts a talk event or a warp. The speed helpers run equipment timers against the
 * per-member counter scr_hensu[3722 + scr_hensu[269 + slot]]. worp_pos_para_set chooses where a
 * fallen character goes: a table warp, or its saved spot with an HP cost. The two gctrl_chara_worp
 * overloads place a character and record the pair's saved spots in scr_hensu[3732..3735], with
 * both facings packed into the two bytes of scr_hensu[3873].
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Project3D;

public partial class gameSystem
{
    /// <summary>
    /// Returns 0 in every case; all the per-frame work is done by gctrl_player_main_3d.
    /// </summary>
    private int gctrl_player_main(GameLib app)
    {
        int var_sp = 0;

        gctrl_player_main_3d(app);

        return 0;
    }

    /// <summary>
    /// The player on the 3D field, after its frame's model update (gchr_visible_ctrl, which frees
    /// its facing and reads it back while nothing locks the field). The pad's direction (joy: the drag on the pad, the arrow keys)
    /// or a tap on the field, read as the view centred on the player (the 2D view, scr_* and view 0,
    /// that touch_pos_chg_key and the character checks read), turns
    /// the player that way and walks it gchr_bas_spd a frame (gchr_spd while speed_max_chk lets it
    /// run) where the attribute map lets it walk (map_hit_get below atrWlk[1]) and no character
    /// stands (chr_hit_chk); FieldManager moves
    /// the model and the position is kept in gchr_* and scr_hensu[294..295]. The select key (the
    /// talk button; a touch on it walks nowhere) talks to the character in front (talk_chk), a tapped
    /// character when the player stands next to it,
    /// and a warp under the feet (gctrl_worp_hit_chk) moves the player to its target
    /// (mes_worp_chk). Angles are FieldManager's: 0 faces -y, 90 +x.
    /// </summary>
    private void gctrl_player_main_3d(GameLib app)
    {
        int num = app.plyIdx;
        // Only the movement bits of the held keys are kept, so other held buttons never produce a
        // step.
        int mjoy = (int)(app.joy & DEF_KEY_MOVE);
        gchr_visible_ctrl(app, num, 0, 0);
        // The view is centred on the middle of the player's 60-unit cell: gchr_x 600 gives scr_x =
        // 630 - screen_width / 2. The same is done for y.
        app.scr_x = app.scr_now_x = app.gchr_x[num] + 30 - screen_width / 2;
        app.scr_y = app.scr_now_y = app.gchr_y[num] + 30 - screen_height / 2;
        gctrl_v2_scr_pop(app, 0);
        // Read as a trigger before touch input can rewrite mjoy, so a tap never counts as a talk
        // press.
        bool select = (app.joyTrg & _KEY_DIR_SELECT) != 0;
        // Held movement keys take priority over touch, and touch is only read when select is
        // neither held nor triggered this frame.
        if (mjoy == 0 && ((app.joy | app.joyTrg) & _KEY_DIR_SELECT) == 0)
        {
            touch_pos_chg_key(app, ref mjoy, app.gchr_spd[num]);
        }
        // When both opposite bits are set, 64 beats 128 and 8 beats 1. mjoy 0x48 gives dx = 1, dy
        // = 1, a diagonal step.
        int dx = ((mjoy & 64) != 0) ? 1 : ((mjoy & 128) != 0) ? -1 : 0;
        int dy = ((mjoy & 8) != 0) ? 1 : ((mjoy & 1) != 0) ? -1 : 0;
        if (dx != 0 || dy != 0)
        {
            int spd = (speed_max_chk(app) != 0) ? app.gchr_spd[num] : app.gchr_bas_spd[num];
            short x = (short)(app.gchr_x[num] + dx * spd);
            short y = (short)(app.gchr_y[num] + dy * spd);
            // Heading in degrees from the step: (1,0) gives atan2(1,0) = 90, (0,-1) gives 0, (0,1)
            // gives 180, (1,1) gives 135, and (-1,0) gives -90, which is wrapped to 270 at
            // ObjectPosSet.
            float angle = (float)(System.Math.Atan2(dx, -dy) * 180.0 / System.Math.PI);
            // Four-way facing, with the vertical direction winning on diagonals: dy -1 gives 1, dy
            // 1 gives 3, dx 1 gives 0, dx -1 gives 2. This is the same numbering move_muki_get
            // returns.
            app.gchr_muki[num] = (sbyte)((dy != 0) ? 2 + dy : 1 - dx);
            // The cell tested is the one under the target's centre: x 570 gives (570 + 30) / 60 =
            // 10. A blocked step keeps the old position but still updates the facing and the
            // model's heading below.
            if (map_hit_get(app, num, (x + 30) / 60, (y + 30) / 60) >= app.atrWlk[1] || chr_hit_chk(app, num, (short)(x + 30), (short)(y + 30), 0) >= 0)
            {
                x = app.gchr_x[num];
                y = app.gchr_y[num];
                ply_next_pos_init(app);
            }
            // The previous position is written even on a blocked step, so it then equals the
            // current one.
            app.gchr_bef_x[num] = app.gchr_x[num];
            app.gchr_bef_y[num] = app.gchr_y[num];
            app.gchr_x[num] = app.gchr_object_x[num] = x;
            app.gchr_y[num] = app.gchr_object_y[num] = y;
            // Field units are 60 per world unit, so x 630 is sent as 10.5. A negative heading is
            // wrapped into 0..360.
            FieldManager.ObjectPosSet(num, x / 60f, 9999f, y / 60f, (angle < 0f) ? angle + 360f : angle, 0.1f);
        }
        // The position is read back from FieldManager, not from gchr_*, so the script variables
        // and the talk and warp checks use where the model actually stands.
        Vector3 pos = FieldManager.ObjectPosGet(num);
        player_pos_hensu_set(app, app.scr_hensu, pos, FieldManager.ObjectAngleGet(num));

        // A select press asks talk_chk for the character in front. Without one, a pending tapped
        // character is used when its id is in range and rinsetu_chk reports it within 60.
        int talk = -1;
        if (select)
        {
            talk = talk_chk(app, num, pos, FieldManager.ObjectAngleGet(num), 1);
        }
        else if (app.ply_next_talk_id > 0 && app.ply_next_talk_id < app.eveChrCnt && rinsetu_chk(app, app.ply_next_talk_id, 60) != 0)
        {
            talk = app.ply_next_talk_id;
        }
        // A talk result of -1 or the player's own index starts nothing. A talk takes precedence,
        // so the warp below is only tried on frames with no talk.
        if (talk >= 0 && talk != num && talk < app.eveChrCnt)
        {
            ply_next_pos_init(app);
            Scr_event_go_chk(app, (short)talk);
        }
        else if (app.worp_chr_idx >= 0 && gctrl_worp_hit_chk(app, num, pos, 0) >= 0)
        {
            // Taken only when a warp character exists and the foot hit check returns a
            // non-negative value. makParDat[0..2] become the target x, y and facing.
            app.worpPosX = app.makParDat[0];
            app.worpPosY = app.makParDat[1];
            app.worpMuki = (sbyte)app.makParDat[2];
            // A fourth non-negative parameter is shifted into the map number (5 gives 20).
            // Otherwise the warp stays on the current map.
            app.worpMap = (app.makParCnt >= 4 && app.makParDat[3] >= 0) ? app.makParDat[3] << 2 : app.mapNum;
            app.worpFlg = 2;
            app.mes_worp_flg = 1;
            // As worp_hit_para_set does for the 2D field: the warp's area and its world map point.
            if (app.worp_name_bk >= 0)
            {
                app.scr_hensu[260] = app.worp_name_bk;
            }
            if (app.worp_bit_bk > 0)
            {
                sint_bit_set(app, app.scr_hensu, 312, 3, app.worp_bit_bk, 1);
            }
            ply_next_pos_init(app);
            mes_worp_chk(app);
        }
    }

    /// <summary>
    /// Returns the pattern number at (px, py) when it falls in a damage range listed for
    /// map_png_no, otherwise -1. Rows for one map number must be contiguous, because the scan stops
    /// at the first row after the group. With the table as initialised here, the first row is the
    /// terminator and -1 is returned at once.
    /// </summary>
    private int map_ptn_dam_get(GameLib app, int px, int py, int map_png_no)
    {
        int idx;
        int ptn_no;
        int var_sp = 0;

        // var_sp flags that the scan has entered the matching group of rows.
        for (idx = 0; map_dmg_ptn_tbl[idx, 0] != -1; idx++)
        {
            if (var_sp == 0)
            {
                if (map_dmg_ptn_tbl[idx, 0] == map_png_no)
                    var_sp = 1;
            }
            else if (map_dmg_ptn_tbl[idx, 0] != map_png_no)
                break;
            
            if (var_sp != 0)
            {
                // Column 3 picks the layer whose pattern is read, and columns 1 and 2 are the
                // inclusive range that counts as damage.
                int num = map_dmg_ptn_tbl[idx, 3] ;
                ptn_no = map_ptn_no_get(app, px, py, num);
                if (ptn_no >= map_dmg_ptn_tbl[idx, 1] && ptn_no <= map_dmg_ptn_tbl[idx, 2])
                {
                    return ptn_no;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns 1 for running speed, otherwise 0. Because || short-circuits, boots_chk (which
    /// rewrites boots_time) runs only when sys_save[9] is 0.
    /// </summary>
    private int speed_max_chk(GameLib app)
    {
        int var_sp = 0;

        if (app.sys_save[9] != 0 || boots_chk(app) || bos_war_item_spc_chk(app, 2) > 0)
            var_sp = 1;

        return var_sp;
    }
    
    /// <summary>
    /// Counts the boots timer down once per call and spends one unit of the member's counter each
    /// time the timer runs out. While the counter is 0 nothing changes.
    /// </summary>
    private void boots_ctrl(GameLib app)
    {
        int var_s1;
        // The slot's party index picks which counter in scr_hensu[3722 + ...] is used.
        int var_s2 = app.scr_hensu[269 + app.plyIdx];

        if (app.scr_hensu[3722 + var_s2] > 0)
        {
            var_s1 = app.boots_time;

            if (var_s1 > 0)
            {
                // Unequipping (a zero status) drops the timer to 0 without spending a unit.
                if (soubi_status_chk(app, app.plyIdx, 61440) == 0)
                    var_s1 = 0;
                else
                {
                    var_s1--;
                    if (var_s1 <= 0)
                    {
                        // While bos_war_item_spc_chk(app, 2) is non-zero, an expiring timer costs
                        // nothing. The counter is clamped at 0.
                        if (bos_war_item_spc_chk(app, 2) == 0)
                        {
                            app.scr_hensu[3722 + var_s2]--;
                            if (app.scr_hensu[3722 + var_s2] < 0)
                                app.scr_hensu[3722 + var_s2] = 0;
                        }
                    }
                }
            }
            else
            {
                // An empty timer is refilled to six times the equipment status: status 3 gives 18
                // calls per unit.
                var_s1 = soubi_status_chk(app, app.plyIdx, 61440);
                var_s1 *= 6;
            }

            app.boots_time = var_s1;
        }
    }

    /// <summary>
    /// Returns whether the boots effect is active. It refills and clears boots_time like boots_ctrl
    /// but never counts it down or spends the counter.
    /// </summary>
    private bool boots_chk(GameLib app)
    {
        bool var_s1 = false;
        int var_s3;
        int var_s2 = app.scr_hensu[269 + app.plyIdx];

        // With the counter at 0 the result is false, even when chk_ply_spc(…, 8) is set.
        if (app.scr_hensu[3722 + var_s2] > 0)
        {
            var_s3 = app.boots_time;

            if (var_s3 > 0)
            {
                if (soubi_status_chk(app, app.plyIdx, 61440) == 0)
                    var_s3 = 0;
            }
            else
            {
                var_s3 = soubi_status_chk(app, app.plyIdx, 61440);
                var_s3 *= 6;
            }

            app.boots_time = var_s3;
            // A special flag 8 on the player makes the effect active even with an empty timer.
            if (var_s3 > 0 || chk_ply_spc(app, app.plyIdx, 8) != 0)
                var_s1 = true;
        }

        if (var_s1)
        {
            // The effect is switched off while scr_msg_wait is 3 or 9 or the script lock is held.
            if (app.scr_msg_wait == 3 || app.scr_msg_wait == 9 || Scr_lock_chk(app))
                var_s1 = false;
        }

        return var_s1;
    }

    /// <summary>
    /// Returns whether the spike effect is active, paying for a new timer from the member's counter
    /// when none is running.
    /// </summary>
    private bool spike_chk(GameLib app)
    {
        bool var_s1 = false;
        int var_s2;
        int var_s3 = app.scr_hensu[269 + app.plyIdx];

        // Price of a new timer is five times the status of the 53248 slot. Status 2 costs 10: a
        // counter of 25 drops to 15 and spike_time becomes 10. A counter below the price pays
        // nothing and gets no timer.
        if (app.spike_time == 0)
        {
            var_s2 = soubi_status_chk(app, app.plyIdx, 53248);
            if (var_s2 > 0)
            {
                var_s2 *= 5;
                if (app.scr_hensu[3722 + var_s3] < var_s2)
                    var_s2 = 0;

                app.scr_hensu[3722 + var_s3] -= (short)var_s2;
                if (app.scr_hensu[3722 + var_s3] < 0)
                    app.scr_hensu[3722 + var_s3] = 0;
            }

            app.spike_time = var_s2;
        }
        else
            var_s1 = true;
        
        var_s2 = app.spike_time;
        // Each call ticks a running timer down by one, or drops it to 0 once the equipment is no
        // longer worn.
        if (var_s2 > 0)
        {
            if (soubi_status_chk(app, app.plyIdx, 53248) == 0)
            {
                var_s2 = 0;
                app.spike_time = 0;
            }
            else
            {
                var_s2--;
                app.spike_time = var_s2;
            }
        }

        // A special flag 6 on the player also makes the effect active.
        if (var_s2 > 0 || chk_ply_spc(app, app.plyIdx, 6) != 0)
            var_s1 = true;

        return var_s1;
    }

    /// <summary>
    /// Queues a movement key into the special key buffer from the last input or the current
    /// movement facing. not_srip_cnt is reset on every call, and the rest runs only when
    /// worpWalkOld is 0 or less and joy_memo is not -1.
    /// </summary>
    private void srip_spc_key_set(GameLib app)
    {
        long var_a0 = 0;
        long var_v0 = 0;

        app.not_srip_cnt = 0;

        if (app.worpWalkOld <= 0)
        {
            // Maps move facings 0–7 to key bits: 0 is +x (64), 1 is -y (1), 2 is -x (128), 3 is +y
            // (8), and 4–7 are the diagonals, e.g. 7 is 0x48, +x and +y. This is the numbering
            // move_muki_get2 returns. Any other value leaves 0.
            switch (app.gchr_move_muki[app.plyIdx])
            {
                case 0:
                    var_v0 = 0x40;
                    break;
                case 1:
                    var_v0 = 0x1;
                    break;
                case 2:
                    var_v0 = 0x80;
                    break;
                case 3:
                    var_v0 = 0x8;
                    break;
                case 4:
                    var_v0 = 0x41;
                    break;
                case 5:
                    var_v0 = 0x81;
                    break;
                case 6:
                    var_v0 = 0x88;
                    break;
                case 7:
                    var_v0 = 0x48;
                    break;
                default:
                    break;
            }
            
            var_a0 = var_v0;

            // Priority order: movement bits in joy_memo, then those in joy_chk, then the facing's
            // keys. The facing's keys are queued only when joySripKey still holds movement bits.
            // Each queuing clears joySripKey.
            if (app.joy_memo != -1)
            {
                if ((app.joy_memo & DEF_KEY_MOVE) != 0)
                {
                    // KEY_ALL_WORK_IDX is divided by 60 / cel_move_cnt, the distance of one step.
                    spc_key_set(app, app.joy_memo & DEF_KEY_MOVE, (KEY_ALL_WORK_IDX / (60 / cel_move_cnt)), 1);
                    app.joySripKey = 0;
                }
                else if (var_a0 != 0)
                {
                    if ((app.joy_chk & DEF_KEY_MOVE) != 0 || (app.joySripKey & DEF_KEY_MOVE) != 0)
                    {
                        if ((app.joy_chk & DEF_KEY_MOVE) != 0)
                        {
                            spc_key_set(app, app.joy_chk & DEF_KEY_MOVE, (KEY_ALL_WORK_IDX / (60 / cel_move_cnt)), 1);
                            app.joy = app.joy_chk;
                            app.joySripKey = 0;
                        }
                        else
                        {
                            spc_key_set(app, var_a0 & DEF_KEY_MOVE, (KEY_ALL_WORK_IDX / (60 / cel_move_cnt)), 1);
                            app.joy = var_a0;
                            app.joySripKey = 0;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Snaps a character's x and y down to a multiple of its step speed, capped at one step's
    /// distance, and resets the 16.16 fixed-point copies to match.
    /// </summary>
    private void ply_pos_correct(GameLib app, int num, int spd)
    {
        int var_s0;
        int var_s1;

        if (spd > (60 / cel_move_cnt))
            spd = 60 / cel_move_cnt;

        // C# % keeps the sign of the dividend: x 125 with speed 4 leaves 1 and snaps to 124, while
        // -7 leaves -3 and snaps to -4 (towards zero).
        var_s0 = app.gchr_x[num] % spd;
        var_s1 = app.gchr_y[num] % spd;

        if (var_s0 != 0)
        {
            app.gchr_x[num] = app.gchr_object_x[num] -= (short)var_s0;
            app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
        }

        if (var_s1 != 0)
        {
            app.gchr_y[num] = app.gchr_object_y[num] -= (short)var_s1;
            app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
        }
    }

    /// <summary>
    /// Returns the facing that would turn num towards chkNum when the two are lined up on an axis
    /// without overlapping, and -1 otherwise. 1 means chkNum lies on -y, 3 on +y, 2 on -x, 0 on +x.
    /// </summary>
    private sbyte line_hit_chk(GameLib app, int num, int chkNum)
    {
        int var_a2;
        int var_a3;
        int var_v1;
        int var_t0;

        var_a2 = app.gchr_atr_size_x[num] - 1;
        var_a3 = app.gchr_atr_size_y[num] - 1;

        var_v1 = app.gchr_object_x[chkNum] + (app.gchr_atr_size_x[chkNum] / 2);
        var_t0 = app.gchr_object_y[chkNum] + (app.gchr_atr_size_y[chkNum] / 2);

        // Uses the centre of chkNum's box: num at x 100 with width 60 spans 100..159, and chkNum
        // at 120 with width 60 has its centre 150 inside that span. A vertical overlap here
        // returns -1 without trying the horizontal test.
        if (app.gchr_x[num] <= var_v1 && (app.gchr_x[num] + var_a2) >= var_v1)
        {
            if (app.gchr_y[num] >= (app.gchr_object_y[chkNum] + (app.gchr_atr_size_y[chkNum] - 1)))
                return 1;
            else if ((app.gchr_y[num] + var_a3) <= app.gchr_object_y[chkNum])
                return 3;
        }
        else if(app.gchr_y[num] <= var_t0 && (app.gchr_y[num] + var_a3) >= var_t0)
        {
            // Only reached when chkNum's centre x is outside num's span, and then uses its centre
            // y.
            if (app.gchr_x[num] >= (app.gchr_object_x[chkNum] + (app.gchr_atr_size_x[chkNum] - 1)))
                return 2;
            else if ((app.gchr_x[num] + var_a2) <= app.gchr_object_x[chkNum])
                return 0;
        }

        return -1;
    }

    /// <summary>
    /// Four-way facing from src towards dst, in the numbering gctrl_player_main_3d uses. The larger
    /// axis distance wins, and a tie (including dst == src) goes horizontal: (0,0) to (10,-20)
    /// gives 1, and (0,0) to (10,10) gives 0.
    /// </summary>
    private sbyte move_muki_get(GameLib app, short srcX, short srcY, short dstX, short dstY)
    {
        short var_a0;
        short var_a1;
        sbyte var_v0;

        var_a0 = (short)(dstX - srcX);
        var_a1 = (short)(dstY - srcY);

        if (var_a0 < 0) var_a0 *= -1;
        if (var_a1 < 0) var_a1 *= -1;

        if (var_a0 < var_a1)
        {
            if (dstY > srcY)
                var_v0 = 3;
            else
                var_v0 = 1;
        }
        else if (dstX < srcX)
            var_v0 = 2;
        else
            var_v0 = 0;

        return var_v0;
    }

    /// <summary>
    /// Like move_muki_get, but any offset on both axes gives a diagonal 4–7, however small one part
    /// is: (0,0) to (5,1) gives 7 (+x, +y), (0,0) to (-5,-1) gives 5.
    /// </summary>
    private sbyte move_muki_get2(GameLib app, short srcX, short srcY, short dstX, short dstY)
    {
        short var_a0;
        short var_a1;
        sbyte var_v0;

        var_a0 = (short)(dstX - srcX);
        var_a1 = (short)(dstY - srcY);

        if (var_a0 < 0) var_a0 *= -1;
        if (var_a1 < 0) var_a1 *= -1;

        if (var_a0 != 0 && var_a1 != 0)
        {
            if (dstY > srcY)
            {
                if (dstX < srcX)
                    var_v0 = 6;
                else
                    var_v0 = 7;
            }
            else if (dstX < srcX)
                var_v0 = 5;
            else
                var_v0 = 4;
        }
        else if (var_a0 < var_a1)
        {
            if (dstY > srcY)
                var_v0 = 3;
            else
                var_v0 = 1;
        }
        else if (dstX < srcX)
            var_v0 = 2;
        else
            var_v0 = 0;

        return var_v0;
    }

    /// <summary>
    /// Chooses where a fallen character goes. A pit-table match loads warp parameters into
    /// makParDat and flags the character. Without a match the character returns to a spot: its
    /// saved spot for a player type, its spawn point otherwise.
    /// </summary>
    private void worp_pos_para_set(GameLib app, int num)
    {
        int var_sp = 0;
        int var_s0;
        int var_s1;
        int var_s2;
        int var_s6;
        int var_s7;
        int map_area;
        int i = 0;
        int j;
        int buka_no;
        int var_s5;

        // A player slot whose party index is negative is left untouched.
        if(num < 2 && app.scr_hensu[269 + num] < 0)
            return;

        if (num == app.old_ply_act_num)
            app.old_ply_act_num = -1;

        var_s1 = app.gchr_x[num] / 60;
        var_s2 = app.gchr_y[num] / 60;
        // Packs field and sub-area the way the pit table keys them: scr_hensu[299] 5 and
        // scr_hensu[300] 1 give (5 << 2) | 1 = 21.
        map_area = ((app.scr_hensu[299] & 0x3F) << 2) | app.scr_hensu[300];

        // Counts pit rows up to the -1 terminator. The search below leaves var_s0 equal to that
        // count when nothing matches.
        while(fall_area_tbl[i][0] != -1)
        {
            i++;
        }

        // The first row matching the area key, holding the character's cell inside its inclusive
        // rectangle, and having flag 0 wins. fall_worp_tbl is indexed by the same row, plus one
        // trailing row used when nothing matches.
        for (var_s0 = 0; var_s0 < i; var_s0++)
        {
            if (map_area == fall_area_tbl[var_s0][4] && var_s1 >= fall_area_tbl[var_s0][0] && var_s2 >= fall_area_tbl[var_s0][1] && var_s1 <= fall_area_tbl[var_s0][2] && var_s2 <= fall_area_tbl[var_s0][3] && fall_area_tbl[var_s0][5] == 0)
                break;
        }

        app.makParCnt = fall_worp_tbl[var_s0][0];

        // The scr_hensu[3703] request is used up here. It clears bit 2 of scr_hensu[3700] unless
        // bit 0x40 is set, and for a player type sets mst_lok_fall.
        if (app.scr_hensu[3703] != 0)
        {
            app.scr_hensu[3703] = 0;
            if ((app.scr_hensu[3700] & 0x40) == 0)
                app.scr_hensu[3700] &= ~0x2;
            var_sp = 1;
        }

        if (app.makParCnt > 0)
        {
            for(j = 0; j < 3; j++)
            {
                app.makParDat[j] = fall_worp_tbl[var_s0][j + 1];
            }

            // A fourth value is unpacked: packed 21 gives makParDat[3] = (21 >> 2) & 0x3F = 5 and
            // makParDat[4] = 21 & 3 = 1, and the count becomes 5.
            if (app.makParCnt > 3)
            {
                int var_t1 = fall_worp_tbl[var_s0][j + 1];
                buka_no = var_t1 & 3;
                var_s5 = (var_t1 >> 2) & 0x3F;
                app.makParDat[j] = var_s5;
                app.makParDat[j + 1] = buka_no;
                app.makParCnt = 5;
            }

            // A player type hands the warp to the script (scr_hensu[11] = slot, [3] =
            // KEY_DIR_MENU, [0] = 1). When bit 8 of scr_hensu[3700] is set, ply_act_num is flagged
            // KEY_DIR_2 as well. Other characters only get KEY_DIR_2.
            if (app.gchr_char_type[num] == 0)
            {
                if ((app.scr_hensu[3700] & 8) != 0)
                {
                    app.gchr_flg[app.ply_act_num] |= KEY_DIR_2;
                    app.old_ply_act_num = -1;
                }
                app.scr_hensu[11] = (short)num;
                app.scr_hensu[3] = KEY_DIR_MENU;
                app.scr_hensu[0] = 1;

                if (var_sp != 0)
                    app.mst_lok_fall = 1;
            }
            else
                app.gchr_flg[num] |= KEY_DIR_2;

        }
        else
        {
            // Without table parameters, a character goes back to its spawn point.
            app.ply_ent_flg = 0;
            var_s1 = app.gchr_make_x[num];
            var_s2 = app.gchr_make_y[num];
            if (app.gchr_char_type[num] == 0)
            {
                app.ply_ent_flg = 3;
                var_s1 = app.scr_hensu[3732 + num];
                var_s2 = app.scr_hensu[3734 + num];
                var_s6 = 0;
                var_s0 = app.scr_hensu[269 + num];
                // A player type loses 5% of the value at scr_hensu[3720 + party index], with
                // integer division: 250 costs 12. HP is floored at 1, so a fall never kills.
                if (var_s0 >= 0 && var_s0 < 2)
                    var_s6 = (app.scr_hensu[3720 + var_s0] * 5) / 100 ;

                app.gchr_hp[num] -= (short)var_s6;
                if (app.gchr_hp[num] <= 0)
                    app.gchr_hp[num] = 1;

                // With bit 0x80 of scr_hensu[3700], the partner slot ((num + 1) & 1, so 0 and 1
                // swap) pays the same way.
                if ((app.scr_hensu[3700] & 0x80) != 0)
                {
                    var_s7 = (num + 1) & 1;

                    var_s0 = app.scr_hensu[269 + var_s7];
                    if (var_s0 >= 0 && var_s0 < 2)
                    {
                        var_s6 = (app.scr_hensu[3720 + var_s0] * 5) / 100;

                        app.gchr_hp[var_s7] -= (short)var_s6;
                        if (app.gchr_hp[var_s7] <= 0)
                            app.gchr_hp[var_s7] = 1;
                    }
                }

                app.cptDrw |= 2;

                // The player's own warp is only staged in worpPos*, worpMap and scr_hensu[6]. A
                // partner is moved at once through the chip overload.
                if (num == app.plyIdx)
                {
                    app.worpPosX = var_s1;
                    app.worpPosY = var_s2;
                    app.worpMuki = app.gchr_muki[num];
                    app.worpMap = app.scr_hensu[3730 + app.plyIdx];
                    app.scr_hensu[6] = 6;
                    app.local_map_jmp = -1;
                }
                else
                    gctrl_chara_worp(app, num, (short)var_s1, (short)var_s2, (short)app.gchr_muki[num]);
            }
            else
                gctrl_chara_worp(app, num, (short)var_s1, (short)var_s2, (short)app.gchr_muki[num]);

            sp_chr_hensu_set(app, num);
        }
    }

    /// <summary>
    /// Places a character at a world position and heading on the 3D field and moves FieldManager's
    /// area and camera there. For player slots it also records saved spots and facings, and it
    /// resets the view and effect state when the character is the one in scr_hensu[3701].
    /// </summary>
    private void gctrl_chara_worp(GameLib app, int num, Vector3 pos, float muki)
    {
        int var_s3;

        if (num == app.plyIdx)
        {
            app.ms_lock_cnt = 0;
            fukidasi_ctrl(app, -1);
        }

        if (num < 2)
        {
            app.ply_dam[num] = 0;
            app.old_speed = -1;

            if (num == app.plyIdx)
                app.first_suberi_flg = 0;

            app.chr_ptn_lock_wait[num] = 0;
        }

        // The view is reset around the jump. map_jamp_flg is set unless the warp is a map loop.
        app.scr_hensu[3700] &= ~0x20;
        app.next_sroll_init = 2;
        app.scr_x = app.scr_y = -9999;

        if (!app.map_loop_worp_flg)
            app.map_jamp_flg = true;

        app.add_scr_x = app.add_scr_y = 0;

        sbyte var_s2;

        // Heading is converted to a four-way facing with (int) truncating towards zero. 0–89 gives
        // 1 (-y), 90–179 gives 0 (+x), 180–269 gives 3 (+y), and anything else gives 2: 135 gives
        // 0, and -45 truncates to 0 and gives 1.
        var_s3 = (int)(muki / 90.0f);
        switch (var_s3)
        {
            case 0:
                var_s2 = 1;
                break;
            case 1:
                var_s2 = 0;
                break;
            case 2:
                var_s2 = 3;
                break;
            default:
                var_s2 = 2;
                break;
        }

        if (num == app.plyIdx)
            spc_key_init(app);

        // World x and z become gchr x and y at 60 units each: pos.x 10.5 gives 630.
        app.gchr_x[num] = app.gchr_object_x[num] = (short)(pos.x * 60);
        app.gchr_y[num] = app.gchr_object_y[num] = (short)(pos.z * 60);

        FieldManager.TransistArea(pos, muki);
        FieldManager.CameraJmpTarget();

        app.scr_hensu[161] = 0;
        // Darkness defaults to 0 and is only read when both the field index and
        // FieldManager.AreaID are inside the table.
        if (app.scr_hensu[299] < map_kurayami_tbl.Length)
        {
            if (FieldManager.AreaID < map_kurayami_tbl[app.scr_hensu[299]].Length)
                app.scr_hensu[161] = (short)map_kurayami_tbl[app.scr_hensu[299]][FieldManager.AreaID];
        }

        if (num < 2)
        {
            app.ply_fmov_x[num] = app.gchr_x[num] * 0x10000;
            app.ply_fmov_y[num] = app.gchr_y[num] * 0x10000;

            // Bit 0x800 of scr_hensu[3700] keeps saved spots from being overwritten. ply_ent_flg 2
            // or more records this slot's spot and facing. Slot 0's facing goes in the low byte of
            // scr_hensu[3873] and slot 1's in the high byte: slot 1 with facing 3 turns 0x0201
            // into 0x0301.
            if ((app.scr_hensu[3700] & 0x800) == 0)
            {
                if (app.ply_ent_flg >= 2)
                {
                    app.scr_hensu[3732 + num] = (short)(pos.x * 60);
                    app.scr_hensu[3734 + num] = (short)(pos.z * 60);

                    if (num == 0)
                        app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xFF00) | (var_s2 & 0xFF));
                    else
                        app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xFF) | ((var_s2 & 0xFF) << 8));

                    if (app.plyIdx == num && (app.scr_hensu[3700] & 2) == 0)
                    {
                        short var_s0 = var_s2;
                        short var_s4 = (short)(pos.x * 60);
                        short var_s6 = (short)(pos.z * 60);

                        // Pending worpMukiSub and worpPosXSub/YSub override the partner's saved
                        // facing and spot, and each is reset to -1 once used. Otherwise the
                        // partner shares the player's spot and facing.
                        if (app.worpMukiSub != -1)
                        {
                            var_s0 = app.worpMukiSub;
                            app.worpMukiSub = -1;
                        }

                        if (app.worpPosXSub != -1)
                        {
                            var_s4 = (short)app.worpPosXSub;
                            var_s6 = (short)app.worpPosYSub;

                            app.worpPosXSub = app.worpPosYSub = -1;
                        }

                        // num is switched to the partner to write its spot and facing, then
                        // switched back.
                        num = (num + 1) & 1;
                        app.scr_hensu[3732 + num] = var_s4;
                        app.scr_hensu[3734 + num] = var_s6;

                        if (num == 0)
                            app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xFF00) | (var_s0 & 0xFF));
                        else
                            app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xFF) | ((var_s0 & 0xFF) << 8));

                        app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)var_s0;
                        num = (num + 1) & 1;
                    }
                }
            }
        }

        // ply_ent_flg is used by one warp only and is cleared at the end. A player warp with a
        // value of 2 or less, and with bits 0x80 and 0x800 of scr_hensu[3700] clear, starts a
        // four-step worpWalk.
        if (app.ply_ent_flg > 0)
        {
            if (num == app.plyIdx && app.ply_ent_flg <= 2 && (app.scr_hensu[3700] & 0x880) == 0)
            {
                app.worpWalkOld = app.worpWalk = 4;
            }

            // A value of 1 records the spots here, because the block above only does so for 2 and
            // more.
            if (app.ply_ent_flg < 2 && num == app.plyIdx && (app.scr_hensu[3700] & 0x800) == 0)
            {
                app.scr_hensu[3732 + num] = (short)(pos.x * 60);
                app.scr_hensu[3734 + num] = (short)(pos.z * 60);

                if (num == 0)
                    app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xFF00) | (var_s2 & 0xFF));
                else
                    app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xFF) | ((var_s2 & 0xFF) << 8));

                if ((app.scr_hensu[3700] & 2) == 0)
                {
                    short var_s0 = var_s2;
                    short var_s4 = (short)(pos.x * 60);
                    short var_s6 = (short)(pos.z * 60);

                    if (app.worpMukiSub != -1)
                    {
                        var_s0 = app.worpMukiSub;
                        app.worpMukiSub = -1;
                    }

                    if (app.worpPosXSub != -1)
                    {
                        var_s4 = (short)app.worpPosXSub;
                        var_s6 = (short)app.worpPosYSub;

                        app.worpPosXSub = app.worpPosYSub = -1;
                    }

                    num = (num + 1) & 1;
                    app.scr_hensu[3732 + num] = var_s4;
                    app.scr_hensu[3734 + num] = var_s6;

                    if (num == 0)
                        app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xFF00) | (var_s0 & 0xFF));
                    else
                        app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xFF) | ((var_s0 & 0xFF) << 8));

                    app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)var_s0;
                    num = (num + 1) & 1;
                }
            }

            app.ply_ent_flg = 0;
        }

        app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)var_s2;
        chr_height_set(app, num);
        // `num + 1 & 1` parses as (num + 1) & 1, the partner slot. When scr_hensu[290] is set, the
        // partner's view is changed first and the character's view last.
        if (num == app.scr_hensu[3701])
        {
            if (app.scr_hensu[290] != 0)
            {
                app.scr_now_x = app.gchr_x[num + 1 & 1];
                app.scr_now_y = app.gchr_y[num + 1 & 1];
                gctrl_char_view_change(app, num + 1 & 1);
            }

            app.scr_now_x = app.gchr_x[num];
            app.scr_now_y = app.gchr_y[num];
            gctrl_char_view_change(app, num);

            app.player_walk_end_flg = app.player_walk_end_flg_bk;
            app.player_walk_end_flg_bk = 0;
            app.map_rewrite_flg = 1;
            app.view_char = -1;
            app.scr_flg[KEY_DIR_SC_DN] = 0;
            app.flo_ply_sub_flg = 0;
            app.ply_slw_cnt[0] = app.ply_slw_cnt[1] = 0;

            if (app.mag_atk_cnt > 0)
                app.mag_atk_cnt = 0;

            app.cptDrw |= 2;
            // ply_efe_num 5 cancels the entry walk just started above.
            if (app.ply_efe_num == 5)
            {
                app.worpWalkOld = app.worpWalk = 0;
            }

            if (app.scr_flg[KEY_DIR_3] != 0)
                app.scr_flg[KEY_DIR_3] = 0;
        }

        // For slot 0 a saved ply_act_num is restored and marked with bit 8 of scr_hensu[3700], and
        // old_ply_act_num is cleared.
        if (num == 0)
        {
            if (app.scr_hensu[3701] == 0)
            {
                app.ply_efe_num = app.ply_efe_cnt = -1;
                app.gchr_flg[num] &= ~0x80000;
            }

            if (app.old_ply_act_num != -1)
            {
                app.scr_hensu[3700] |= 0x8;
                app.ply_act_num = app.old_ply_act_num;
                app.old_ply_act_num = -1;
            }
        }

        app.now_chr_worp_flg = 1;
        // Both stored previous positions are set to the new spot, so neither still holds the
        // position from before the warp.
        if (num == app.plyIdx)
        {
            map_top_obj_chk(app);
            Vector3 v = FieldManager.ObjectPosGet(app.plyIdx);
            app.player_old_pos = v;
            app.before_player_old_pos = v;
        }
    }

    /// <summary>
    /// Same placement as the Vector3 overload, but with gchr coordinates and a 0–255 facing and no
    /// FieldManager area move. With bit 0x800 of scr_hensu[3700], a slot may be put back on its
    /// saved spot instead of the given one.
    /// </summary>
    private void gctrl_chara_worp(GameLib app, int num, short chipx, short chipy, short muki)
    {
        int var_s0 = 0;
        short var_s1;
        short var_s2;

        if (num == app.plyIdx)
        {
            app.ms_lock_cnt = 0;
            fukidasi_ctrl(app, -1);
        }

        if (num < 2)
        {
            app.ply_dam[num] = 0;
            app.old_speed = -1;

            if (num == app.plyIdx)
                app.first_suberi_flg = 0;

            app.chr_ptn_lock_wait[num] = 0;
        }

        app.scr_hensu[3700] &= ~0x20;
        app.next_sroll_init = 2;
        app.scr_x = app.scr_y = -9999;

        if (!app.map_loop_worp_flg)
            app.map_jamp_flg = true;

        app.add_scr_x = app.add_scr_y = 0;
        // The facing is cut to its low byte, the width it has in scr_hensu[3873].
        muki &= 0xFF;

        if (num == app.plyIdx)
            spc_key_init(app);

        app.gchr_x[num] = app.gchr_object_x[num] = chipx;
        app.gchr_y[num] = app.gchr_object_y[num] = chipy;

        if (num < 2)
        {
            app.ply_fmov_x[num] = app.gchr_x[num] * 0x10000;
            app.ply_fmov_y[num] = app.gchr_y[num] * 0x10000;

            if ((app.scr_hensu[3700] & 0x800) == 0)
            {
                if (app.ply_ent_flg >= 2)
                {
                    app.scr_hensu[3732 + num] = chipx;
                    app.scr_hensu[3734 + num] = chipy;

                    if (num == 0)
                        app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xFF00) | (muki & 0xFF));
                    else
                        app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xFF) | ((muki & 0xFF) << 8));

                    if (app.plyIdx == num && (app.scr_hensu[3700] & 2) == 0)
                    {
                        short var_s6 = muki;
                        var_s1 = chipx;
                        var_s2 = chipy;

                        if (app.worpMukiSub != -1)
                        {
                            var_s6 = app.worpMukiSub;
                            app.worpMukiSub = -1;
                        }

                        if (app.worpPosXSub != -1)
                        {
                            var_s1 = (short)app.worpPosXSub;
                            var_s2 = (short)app.worpPosYSub;

                            app.worpPosXSub = app.worpPosYSub = -1;
                        }

                        num = (num + 1) & 1;
                        app.scr_hensu[3732 + num] = var_s1;
                        app.scr_hensu[3734 + num] = var_s2;

                        if (num == 0)
                            app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xFF00) | (var_s6 & 0xFF));
                        else
                            app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xFF) | ((var_s6 & 0xFF) << 8));

                        app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)var_s6;
                        num = (num + 1) & 1;
                    }
                }
            }
            else
            {
                // With bit 0x800 set, the saved spot and facing replace the given ones, except for
                // ply_sub_num while bit 2 of scr_hensu[3700] is set.
                if (num != app.ply_sub_num || (app.scr_hensu[3700] & 2) == 0)
                {
                    chipx = app.gchr_object_x[num] = app.gchr_x[num] = app.scr_hensu[3732 + num];
                    chipy = app.gchr_object_y[num] = app.gchr_y[num] = app.scr_hensu[3734 + num];

                    if (num == 0)
                        muki = (short)(app.scr_hensu[3873] & 0xFF);
                    else
                        muki = (short)((app.scr_hensu[3873] >> 8) & 0xFF);
                }
            }
        }

        if (app.ply_ent_flg > 0)
        {
            if (num == app.plyIdx && app.ply_ent_flg <= 2 && (app.scr_hensu[3700] & 0x880) == 0)
            {
                app.worpWalkOld = app.worpWalk = 4;
            }

            if (app.ply_ent_flg < 2 && num == app.plyIdx && (app.scr_hensu[3700] & 0x800) == 0)
            {
                app.scr_hensu[3732 + num] = chipx;
                app.scr_hensu[3734 + num] = chipy;

                if (num == 0)
                    app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xFF00) | (muki & 0xFF));
                else
                    app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xFF) | ((muki & 0xFF) << 8));

                if ((app.scr_hensu[3700] & 2) == 0)
                {
                    short var_s6 = muki;
                    var_s1 = chipx;
                    var_s2 = chipy;

                    if (app.worpMukiSub != -1)
                    {
                        var_s6 = app.worpMukiSub;
                        app.worpMukiSub = -1;
                    }

                    if (app.worpPosXSub != -1)
                    {
                        var_s1 = (short)app.worpPosXSub;
                        var_s2 = (short)app.worpPosYSub;

                        app.worpPosXSub = app.worpPosYSub = -1;
                    }

                    num = (num + 1) & 1;
                    app.scr_hensu[3732 + num] = var_s1;
                    app.scr_hensu[3734 + num] = var_s2;

                    if (num == 0)
                        app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xFF00) | (var_s6 & 0xFF));
                    else
                        app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xFF) | ((var_s6 & 0xFF) << 8));

                    app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)var_s6;
                    num = (num + 1) & 1;
                }
            }

            app.ply_ent_flg = 0;
        }

        app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)muki;
        chr_height_set(app, num);
        if (num == app.scr_hensu[3701])
        {
            if (app.scr_hensu[290] != 0)
            {
                app.scr_now_x = app.gchr_x[num + 1 & 1];
                app.scr_now_y = app.gchr_y[num + 1 & 1];
                gctrl_char_view_change(app, num + 1 & 1);
            }

            app.scr_now_x = app.gchr_x[num];
            app.scr_now_y = app.gchr_y[num];
            gctrl_char_view_change(app, num);

            app.player_walk_end_flg = app.player_walk_end_flg_bk;
            app.player_walk_end_flg_bk = 0;
            app.map_rewrite_flg = 1;
            app.view_char = -1;
            app.scr_flg[KEY_DIR_SC_DN] = 0;
            app.flo_ply_sub_flg = 0;
            app.ply_slw_cnt[0] = app.ply_slw_cnt[1] = 0;

            if (app.mag_atk_cnt > 0)
                app.mag_atk_cnt = 0;

            app.cptDrw |= 2;
            if (app.ply_efe_num == 5)
            {
                app.worpWalkOld = app.worpWalk = 0;
            }
            

            if (app.scr_flg[KEY_DIR_3] != 0)
                app.scr_flg[KEY_DIR_3] = 0;

            // On the view character's warp, and while scr_flg[KEY_DIR_1] is 0, each type-1
            // character with flag bit 1 goes back to its spawn point.
            for (var_s0 = app.eveChrCnt - 1; var_s0 >= 0; var_s0--)
            {
                if (app.gchr_char_type[var_s0] == 1 && app.scr_flg[KEY_DIR_1] == 0 &&  (app.gchr_flg[var_s0] & 1) != 0)
                {
                    app.gchr_x[var_s0] = app.gchr_object_x[var_s0] = app.gchr_make_x[var_s0];
                    app.gchr_y[var_s0] = app.gchr_object_y[var_s0] = app.gchr_make_y[var_s0];
                    chr_height_set(app, var_s0);
                }
            }

            // Runs once and clears tama_flg[0] only.
            for (var_s0 = 0; var_s0 < 1; var_s0++)
            {
                app.tama_flg[var_s0] = 0;
            }
        }
        
        
        if (num == 0)
        {
            if (app.scr_hensu[3701] == 0)
            {
                app.ply_efe_num = app.ply_efe_cnt = -1;
                app.gchr_flg[num] &= ~0x80000;
            }
            
            if (app.old_ply_act_num != -1)
            {
                app.scr_hensu[3700] |= 0x8;
                app.ply_act_num = app.old_ply_act_num;
                app.old_ply_act_num = -1;
            }
            
            // A positive ply_act_num is placed at the warp x, offset so its box ends 8 below slot
            // 0's y: y 600 and height 60 give 600 + 8 - 59 = 549. It faces 3 unless it is slot 1.
            if ((app.scr_hensu[3700] & KEY_DIR_SC_UP) != 0)
            {
                if (app.ply_act_num > 0)
                {
                    chipy = (short)((app.gchr_y[num] + 8) - (app.gchr_atr_size_y[app.ply_act_num] - 1));
                    app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = chipx;
                    app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = chipy;

                    if (app.ply_act_num != 1)
                        muki = 3;
                    app.gchr_muki[app.ply_act_num] = app.gchr_move_muki[app.ply_act_num] = (sbyte)muki;

                    if (app.ply_act_num < 2)
                    {
                        app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 0x10000;
                        app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 0x10000;
                        app.ply_fmov_muki[app.ply_act_num] = app.gchr_muki[app.ply_act_num];
                    }
                }
                else if (app.old_ply_act_num == -1)
                {
                    // With no positive ply_act_num, bits 0x400, 0x8 and 0x4 of scr_hensu[3700] are
                    // cleared.
                    app.scr_hensu[3700] &= ~0x40C;
                }
                else
                {
                    app.scr_hensu[3700] |= 0x8;
                    app.ply_act_num = app.old_ply_act_num;
                    app.old_ply_act_num = -1;
                }
            }
        }

        // Any fall drawing state is cleared and zoom goes back to 100%.
        if (app.draw_fall_line != 0)
        {
            app.draw_fall_line = 0;
            app.draw_chr_zoom = 100;

            app.chr_eve_num = app.chr_eve_num_sub = app.chr_eve_fal_siz = -1;

            if (num < 2)
            {
                app.draw_fall_line_fall[num] = 0;
                app.draw_chr_zoom_fall[num] = 100;
            }
        }

        app.now_chr_worp_flg = 1;
        if (num == app.plyIdx)
            map_top_obj_chk(app);
    }

    /// <summary>
    /// Returns the index of a character near (x, y) for num, or -1. The scan runs from the last
    /// index down, so a nearer match with a higher index is returned before the player's
    /// gchr_rinsetu_idx is reached. That index is returned without any distance check.
    /// </summary>
    private int chr_touch_chk(GameLib app, int num, short x, short y)
    {
        int var_s0;

        for (var_s0 = app.eveChrCnt - 1; var_s0 >= 0; var_s0--)
        {
            if (num == app.plyIdx && gchr_rinsetu_idx == var_s0)
                return var_s0;

            // Type 14 characters and num itself are never returned by the distance test.
            if (var_s0 == num || app.gchr_char_type[var_s0] == 14)
                continue;

            if (chk_scr_area(app, var_s0, app.gchr_x[var_s0], app.gchr_y[var_s0], 0, 0) && gchr_chk_life(app, var_s0) && (app.gchr_flg[var_s0] & KEY_DIR_18) == 0)
            {
                int var_s1 = sub_dis_get_light(app, x, y, (short)app.gchr_x[var_s0], (short)app.gchr_y[var_s0]);
                // Must be on screen, alive and without KEY_DIR_18, and nearer than num's width
                // minus 16: width 60 gives under 44.
                if (var_s1 < (app.gchr_atr_size_x[num] - 16))
                    break;
            }
        }

        return var_s0;
    }

    /// <summary>
    /// Ends a scripted path for num at once, when move_chr_chk finds one. The index jumps to the
    /// path length, the target is set to the current position, and the loop flags are cleared.
    /// </summary>
    private void move_lop_end_set(GameLib app, int num)
    {
        int var_s0 = move_chr_chk(app, num);
        if (var_s0 >= 0)
        {
            app.move_pos_idx[var_s0] = app.move_pos_cnt[var_s0];

            app.gchr_object_x[num] = app.gchr_x[num];
            app.gchr_object_y[num] = app.gchr_y[num];

            app.move_lop_flg[var_s0] = 0;
            app.move_lop_chr = -1;

            if (num < 2)
            {
                // Player slots get their 16.16 fixed-point position set to the current one.
                app.ply_fmov_x[num] = app.gchr_x[num] * 0x10000;
                app.ply_fmov_y[num] = app.gchr_y[num] * 0x10000;
            }
        }
    }

    //Vars

    private int gchr_rinsetu_idx;
    /// <summary>
    /// Rows {map_png_no, lowest pattern, highest pattern, layer}, grouped by map number and ending
    /// with a -1 row, read by map_ptn_dam_get.
    /// </summary>
    private short[,] map_dmg_ptn_tbl = new short[,]{
        { -1, 0, 0, 0 },
    };
    // by field, then FieldManager area: the darkness put in scr_hensu[161]; no area is dark
    private int[][] map_kurayami_tbl = new int[][]{
        new int[]{ 0 }, new int[]{ 0 }, new int[]{ 0 }, new int[]{ 0 }, new int[]{ 0 }, new int[]{ 0 }, new int[]{ 0 }, new int[]{ 0 }, new int[]{ 0 }, new int[]{ 0 },
        new int[]{ 0 }, new int[]{ 0 }, new int[]{ 0 }, new int[]{ 0 }, new int[]{ 0 }, new int[]{ 0 }, new int[]{ 0 }, new int[]{ 0 }, new int[]{ 0 }, new int[]{ 0 },
        new int[]{ 0 }, new int[]{ 0 }, new int[]{ 0 }, new int[]{ 0 }, new int[]{ 0 }, new int[]{ 0 }, new int[]{ 0 }, new int[]{ 0 }, new int[]{ 0 },
    };
    // pit areas {x0, y0, x1, y1, area key, flag} ending at -1: none, so a fallen character goes back to its
    // saved spot through the no-match row of fall_worp_tbl (warp parameter count 0)
    private int[][] fall_area_tbl = new int[][]{ new int[]{ -1, 0, 0, 0, 0, 0 } };
    /// <summary>
    /// One row per pit row plus a trailing no-match row: {parameter count, the three values copied
    /// to makParDat[0..2], a fourth packed value unpacked into makParDat[3..4]}.
    /// </summary>
    private int[][] fall_worp_tbl = new int[][]{ new int[]{ 0, 0, 0, 0, 0 } };
}
