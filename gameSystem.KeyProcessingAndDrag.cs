/*
 * Turns buffered touches and keys into the per-frame key bits in gameWork and gameLibWork, and
 * runs drag areas, scrolling lists and wrapping drums over the touch positions. Each frame
 * sys_touch_ctrl swaps a two-half touch event buffer and replays the finished half through
 * sys_key_button_on, sys_key_button_move and sys_key_button_off. The key_on_proc handlers take a
 * button index and a mode and write press points and direction bits into shared_data. key_ctrl
 * merges those direction bits with the button keys and passes them through _key_set and _key_make,
 * which derive press and release edges, add the one-frame triggers queued by onKeyEventBack and
 * onKeyEventMenu, and blank input during freeze counts. Drag slots are registered with
 * drag_area_set and polled once a frame by drag_ctrl, whose result drag_button_ctrl and
 * dram_button_ctrl turn into list scrolling.
 */
using System;
using Project3D;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Receives the merged key bits (key, up_key), the trigger bits (key_trg) and key_dis from
    /// key_ctrl and key_on_proc_ana.
    /// </summary>
    private GameWork gameWork = new GameWork();
    /// <summary>
    /// Cleared for the buffer half being filled at the start of each sys_touch_ctrl, and indexed
    /// like sys_touch_on_cnt.
    /// </summary>
    private int[] sys_touch_off_cnt = new int[2];
    /// <summary>
    /// The buffer half that sys_touch_ctrl replays this frame; the other half, named by
    /// sys_touch_swap, collects the next frame's events.
    /// </summary>
    private int sys_touch_now_idx;
    /// <summary>
    /// Last 8-way direction bits from key_on_proc_ana. A touch inside its dead zone publishes them
    /// once more and clears them, and key_ctrl clears them while a DEF_KEY_MOVE bit is held.
    /// </summary>
    private long old_key;
    /// <summary>
    /// Zeroed together with in_key_work at the start of every sys_touch_ctrl.
    /// </summary>
    private long out_key_work;
    /// <summary>
    /// Bits queued by onKeyEventMenu; the next _key_make adds them to joyTrg for that frame only
    /// and then clears them.
    /// </summary>
    private long menuKeyTrg;
    /// <summary>
    /// Set to 1 by key_on_proc_ana in its _KEY_DIR_SOFT1 and 768 modes.
    /// </summary>
    private int sys_ana_touch_set_chk;
    /// <summary>
    /// 1 once a touch on the analog button ended near its centre inside the 300 ms window. While it
    /// is 1, the 768 mode computes no direction and, after the 280 ms deadline, the 512 mode places
    /// no new anchor. It is cleared by the _KEY_DIR_SOFT1 mode and while a message key wait runs.
    /// </summary>
    private int sys_move_key_to_select_flg;
    /// <summary>
    /// When nonzero, _key_make adds _KEY_DIR_SELECT to joy, joyTrg and joyNowTrg for one frame and
    /// clears it; sys_touch_ctrl also zeroes it before each replay.
    /// </summary>
    private int sys_move_key_to_select_set;
    private long in_key_work;
    /// <summary>
    /// key_ctrl_move_flg is 1 only while sys_touch_ctrl replays events; key_up_down_flg and
    /// key_reset_buff_idx are zeroed each frame.
    /// </summary>
    private int key_up_down_flg, key_ctrl_move_flg, key_reset_buff_idx;
    /// <summary>
    /// Deadlines compared with DateTime.Now: key_start_wait_time closes 300 ms after a
    /// _KEY_DIR_SOFT1 press, and key_start_on_time 280 ms after an anchor is placed.
    /// </summary>
    private DateTime key_start_on_time, key_start_wait_time;
    /// <summary>
    /// backKeyTrg holds one-frame trigger bits from onKeyEventBack, which _key_make ORs into joyTrg
    /// and then clears; backKeyChk holds pending bits that onKeyEventBack moves into backKeyTrg.
    /// </summary>
    private long backKeyTrg, backKeyChk;
    /// <summary>
    /// backKeyPadFlg is set by every onKeyEventBack and cleared by _key_make; backKeyOnFlg is 1 for
    /// a _key_make that takes a queued back trigger while that flag is set.
    /// </summary>
    private int backKeyOnFlg, backKeyPadFlg;
    /// <summary>
    /// onKeyEventBack starts the end sequence (game_end_flg from 0 to 1) only while this is
    /// nonzero.
    /// </summary>
    private int back_enable_flg;
    // One slot per drag area (drag_area_init clears 3).
    private int[] drag_set_flg = new int[3], drag_reset_flg = new int[3], drag_wait = new int[3];
    /// <summary>
    /// drag_start_x is -1 while no touch is followed; drag_end_x and drag_end_y keep the last held
    /// point so that a release can still be measured.
    /// </summary>
    private int[] drag_start_x = new int[3], drag_end_x = new int[3], drag_end_y = new int[3];
    /// <summary>
    /// drag_idx is the touch index (0 to 2) the slot follows, or -1. drag_mode turns 1 once the
    /// touch has moved dist from its start. drag_time counts held frames up to 100 and is checked
    /// against the flick limit.
    /// </summary>
    private int[] drag_idx = new int[3], drag_mode = new int[3], drag_time = new int[3];
    /// <summary>
    /// Absolute start shifts from drag_ctrl_start_pos_set, taken off the flick distance.
    /// </summary>
    private int[] drag_sub_dist_x = new int[3], drag_sub_dist_y = new int[3];
    /// <summary>
    /// Area 1 tests where a touch began and area 2 tests where a followed touch is now; both are
    /// stored with screen_ofx/ofy added and are shifted by G2dCameraOffset at each use.
    /// </summary>
    private int[] drag_area_x = new int[3], drag_area_y = new int[3], drag_area_wh = new int[3], drag_area_ht = new int[3];
    private int[] drag_area_x2 = new int[3], drag_area_y2 = new int[3], drag_area_wh2 = new int[3], drag_area_ht2 = new int[3];
    /// <summary>
    /// Grid of tap cells hit-tested on release: max cells, xlen cells per row, and an addx/addy
    /// pitch.
    /// </summary>
    private int[] drag_key_area_max = new int[3], drag_key_area_xlen = new int[3], drag_key_area_addx = new int[3], drag_key_area_addy = new int[3];
    private int[] drag_key_area_width = new int[3], drag_key_area_height = new int[3], drag_key_area_ofx = new int[3];
    /// <summary>
    /// drag_btn_stat is 0 when still, 1 when held and 2 when coasting.
    /// </summary>
    private int[] drag_btn_mode = new int[3], drag_btn_width = new int[3], drag_btn_retu = new int[3], drag_btn_stat = new int[3], drag_btn_idx = new int[3];
    /// <summary>
    /// drag_btn_spdy is the coasting speed in pixels per frame; drag_btn_addy is the scroll at the
    /// frame the hold began.
    /// </summary>
    private int[] drag_btn_add_idx = new int[3], drag_btn_spdx = new int[3], drag_btn_spdy = new int[3], drag_btn_addx = new int[3], drag_btn_addy = new int[3];
    private int[] drag_btn_hoseix = new int[3], drag_btn_hoseiy = new int[3], drag_btn_hosei_addx = new int[3], drag_btn_hosei_addy = new int[3];
    /// <summary>
    /// drag_btn_add_posy is the list's scroll offset in pixels; drag_button_ctrl clamps it to
    /// 0..max and dram_button_ctrl wraps it round the drum.
    /// </summary>
    private int[] drag_btn_add_posx = new int[3], drag_btn_add_posy = new int[3];
    // where each drum stands (dram_roll_init)
    private int[] dram_roll_x = new int[3], dram_roll_y = new int[3];

    /// <summary>
    /// キーをおした時に呼ぶ関数を分析する。
    /// </summary>
    public void key_on_proc_ana(int key_idx, int key_mode)
    {
        int touch_sts = 0;
        int i;
        // move_sel_flg decides whether a direction is computed below, and i decides which contact
        // point of sys_button_set_move is measured: flag 1 with point 0 on _KEY_DIR_SOFT1, and
        // flag 2 with point 2 on 768.
        int move_sel_flg = 0;
        i = 0;
        if (key_mode == _KEY_DIR_SOFT1)
        {
            sys_move_key_to_select_flg = 0;
            move_sel_flg = 1;
            i = 0;
            // Opens a 300 ms window. In the 512 mode, a touch that ends near the centre inside
            // this window arms a select.
            key_start_wait_time = DateTime.Now;
            key_start_wait_time = key_start_wait_time.AddMilliseconds(300.0);
            sys_ana_touch_set_chk = 1;
        }
        else if (key_mode == 768)
        {
            sys_ana_touch_set_chk = 1;
            // Point 2 gives a direction only once the 300 ms window has passed and no select is
            // armed.
            if (sys_move_key_to_select_flg == 0 && DateTime.Compare(key_start_wait_time, DateTime.Now) < 0)
            {
                move_sel_flg = 2;
                i = 2;
                key_start_on_time = DateTime.Now;
            }
        }
        else if (key_mode == 512 || key_mode == _KEY_DIR_SELECT)
        {
            shared_data.analog_key_dir_flg = 0;
            shared_data.analog_key_dir_flg_old = 0;
            shared_data.analog_key_dir_idx_old = 0;
            // Caps sys_ana_touch_on_time at KEY_DIR_6.
            if (sys_ana_touch_on_time > KEY_DIR_6)
            {
                sys_ana_touch_on_time = KEY_DIR_6;
            }
            if (sys_msg_key_wait == 0)
            {
                if (DateTime.Compare(key_start_on_time, DateTime.Now) < 0) // 時間切れを検出
                {
                    // Button centre from entries 4 to 9: x 100, entry 8 of 20 and width 200 give
                    // 100 - 20 + 220 / 2 = 190.
                    int now_x = (int)(sys_button_key[key_idx, 4] - sys_button_key[key_idx, 8]
                             + ((sys_button_key[key_idx, 6] + sys_button_key[key_idx, 8]) / 2));
                    int now_y = (int)(sys_button_key[key_idx, 5] - sys_button_key[key_idx, 9]
                             + ((sys_button_key[key_idx, 7] + sys_button_key[key_idx, 9]) / 2));
                    int tmpw;
                    int tmph;
                    int tmpd;
                    // Distance from contact point 1 to that centre, in whole pixels.
                    tmpw = sys_button_set_move[key_idx, 1, 0] - (int)now_x;
                    if (tmpw < 0)
                    {
                        tmpw *= -1;
                    }
                    tmph = sys_button_set_move[key_idx, 1, 1] - (int)now_y;
                    if (tmph < 0)
                    {
                        tmph *= -1;
                    }
                    tmpd = (int)Mathf.Sqrt(tmpw * tmpw + tmph * tmph);
                    // Runs only inside the wait window, with no off time running and an anchor
                    // set. Closing the window here makes the test run once per window.
                    if (DateTime.Compare(key_start_wait_time, DateTime.Now) > 0 && sys_touch_ana_off_time == 0 &&
                        sys_ana_touch_set_flg != 0)
                    {
                        if (tmpd < 200) // タッチ位置が移動していない
                        {
                            sys_move_key_to_select_flg = 1;
                        }
                        key_start_wait_time = DateTime.Now;
                    }
                    // A new anchor at point 1 needs both coordinates above 0 (-1 marks an empty
                    // point) and no anchor already placed. It is held for 280 ms with an on time
                    // of 60.
                    if (sys_move_key_to_select_flg == 0 && sys_button_set_move[key_idx, 1, 0] > 0 &&
                        sys_button_set_move[key_idx, 1, 1] > 0 && sys_ana_touch_set_flg != 1)
                    {
                        sys_ana_touch_set_x = sys_button_set_move[key_idx, 1, 0];
                        sys_ana_touch_set_y = sys_button_set_move[key_idx, 1, 1];
                        key_start_on_time = DateTime.Now;
                        key_start_on_time = key_start_on_time.AddMilliseconds(280.0);
                        sys_ana_touch_set_flg = 1;
                        sys_ana_touch_on_time = 60;
                        touch_sts = 1;
                    }
                }
                else
                {
                    // Before the 280 ms deadline, the same anchor is placed without the select
                    // test.
                    if (sys_button_set_move[key_idx, 1, 0] > 0 && sys_button_set_move[key_idx, 1, 1] > 0 &&
                        sys_ana_touch_set_flg != 1)
                    {
                        sys_ana_touch_set_x = sys_button_set_move[key_idx, 1, 0];
                        sys_ana_touch_set_y = sys_button_set_move[key_idx, 1, 1];
                        key_start_on_time = DateTime.Now;
                        key_start_on_time = key_start_on_time.AddMilliseconds(280.0);
                        sys_ana_touch_set_flg = 1;
                        sys_ana_touch_on_time = 60;
                        touch_sts = 1;
                    }
                }
            }
            else
            {
                // While a message waits for a key, no select is armed.
                sys_move_key_to_select_flg = 0;
            }
        }
        if (move_sel_flg != 0)
        {
            // With sys_ana_touch_on_flg clear, -9999 marks no centre and tmpd becomes -1. That
            // fails the ring test, so the direction is cleared.
            int new_td = KEY_DIR_16;
            int now_x;
            int now_y;
            if (sys_ana_touch_on_flg != 0)
            {
                now_x = (int)(sys_button_key[key_idx, 4] - sys_button_key[key_idx, 8]
                         + ((sys_button_key[key_idx, 6] + sys_button_key[key_idx, 8]) / 2));
                now_y = (int)(sys_button_key[key_idx, 5] - sys_button_key[key_idx, 9]
                         + ((sys_button_key[key_idx, 7] + sys_button_key[key_idx, 9]) / 2));
            }
            else
            {
                now_x = -9999;
                now_y = -9999;
            }

            int tmpw;
            int tmph;
            int tmpd;
            if (now_x != -9999)
            {
                tmpw = sys_button_set_move[key_idx, i, 0] - now_x;
                if (tmpw < 0)
                {
                    tmpw *= -1;
                }
                tmph = sys_button_set_move[key_idx, i, 1] - now_y;
                if (tmph < 0)
                {
                    tmph *= -1;
                }
                tmpd = (int)Mathf.Sqrt(tmpw * tmpw + tmph * tmph);
            }
            else
            {
                tmpd = -1;
            }

            // A direction is read only when the contact point is at least KEY_DIR_16 and at most
            // the button width (entry 6) from the centre.
            if (tmpd >= KEY_DIR_16 && tmpd <= sys_button_key[key_idx, 6])
            {
                int len;
                int set_x;
                int set_y;
                long key_dir;
                int deg;
                int deg2;
                int div_max = 8;
                key_dir = 0;
                // Dead zone radius: KEY_DIR_1 when japan is set, KEY_DIR_6 otherwise.
                if (japan == true)
                {
                    new_td = KEY_DIR_1;
                }
                else
                {
                    new_td = KEY_DIR_6;
                }
                set_x = sys_button_set_move[key_idx, i, 0];
                set_y = sys_button_set_move[key_idx, i, 1];
                len = get_distance(now_x, now_y, set_x, set_y);
                // Inside the dead zone, the last direction is published once more and old_key is
                // cleared, so the next dead-zone call gives nothing.
                if (japan == true)
                {
                    if (len < new_td)
                    {
                        shared_data.analog_key_dir_flg = old_key;
                        shared_data.analog_key_dir_flg_old = old_key;
                        old_key = 0;
                        return;
                    }
                }
                else
                {
                    if (len < new_td)
                    {
                        shared_data.analog_key_dir_flg = old_key;
                        shared_data.analog_key_dir_flg_old = old_key;
                        old_key = 0;
                        return;
                    }
                }
                // deg is the angle between the centre and the contact point, on a turn of 4096
                // steps.
                deg = search_deg4096(now_x, now_y, set_x, set_y, 0);
                shared_data.key_deg = deg;
                // key_dis is fixed at 1000 whatever the distance.
                gameWork.key_dis = (short)(1000);
                if (div_max == 4)
                {
                    deg += (4096 / div_max / 2);
                    for (; deg < 0; deg += 4096)
                    {
                    }
                    for (; deg >= 4096; deg -= 4096)
                    {
                    }
                    deg2 = deg % (4096 / div_max);
                    deg = deg / (4096 / div_max);
                    if (div_max == 4)
                    {
                        deg = deg * 2;
                    }

                    switch (deg)
                    {
                        case 0:
                            key_dir |= 64;
                            break;
                        case 1:
                            key_dir |= 72;
                            break;
                        case 2:
                            key_dir |= 8;
                            break;
                        case 3:
                            key_dir |= 136;
                            break;
                        case 4:
                            key_dir |= 128;
                            break;
                        case 5:
                            key_dir |= 129;
                            break;
                        case 6:
                            key_dir |= 1;
                            break;
                        case 7:
                            key_dir |= 65;
                            break;
                    }
                }
                else
                {
                    // The turn is cut into eight sectors that alternate between E_DIR_4DIR and
                    // E_DIR_8DIR wide, giving 64, 64|8, 8, 128|8, 128, 128|1, 1 and 64|1. The four
                    // single bits are the main directions, and each sector between them sets both
                    // neighbouring bits.
                    int offset1;
                    int offset2;
                    offset2 = E_DIR_8DIR;
                    offset1 = E_DIR_4DIR;
                    // Shifting by half the first sector centres sector 64 on angle 0: a raw 0
                    // becomes E_DIR_4DIR / 2, which is below E_DIR_4DIR, so it gives 64.
                    deg += offset1 / 2;
                    // The empty loops bring deg into 0..4095 by whole turns; for example, 4200
                    // becomes 104.
                    for (; deg < 0; deg += 4096)
                    {
                    }
                    for (; deg >= 4096; deg -= 4096)
                    {
                    }
                    if (deg < offset1)
                    {
                        key_dir |= 64;
                    }
                    else if (deg < offset1 + offset2)
                    {
                        key_dir |= 72;
                    }
                    else if (deg < offset1 + offset2 + offset1)
                    {
                        key_dir |= 8;
                    }
                    else if (deg < offset1 + offset2 + offset1 + offset2)
                    {
                        key_dir |= 136;
                    }
                    else if (deg < offset1 + offset2 + offset1 + offset2 + offset1)
                    {
                        key_dir |= 128;
                    }
                    else if (deg < offset1 + offset2 + offset1 + offset2 + offset1 + offset2)
                    {
                        key_dir |= 129;
                    }
                    else if (deg < offset1 + offset2 + offset1 + offset2 + offset1 + offset2 + offset1)
                    {
                        key_dir |= 1;
                    }
                    else
                    {
                        key_dir |= 65;
                    }
                }

                // idx_old keeps the shifted sector angle; -1 there marks the stick as released.
                old_key = key_dir;
                shared_data.analog_key_dir_flg = key_dir;
                shared_data.analog_key_dir_flg_old = key_dir;
                shared_data.analog_key_dir_idx_old = deg;
            }
            else
            {
                // Outside the ring, the anchor flag is dropped unless this call set it, and all
                // direction state is zeroed with idx_old set to -1.
                if (touch_sts == 0)
                {
                    sys_ana_touch_set_flg = 0;
                }
                if (shared_data.analog_key_dir_idx_old != -1)
                {
                    shared_data.analog_key_dir_flg = shared_data.analog_key_dir_flg_old;
                }

                old_key = 0;
                shared_data.analog_key_dir_idx_old = -1;
                shared_data.analog_key_dir_flg = 0;
                shared_data.analog_key_dir_flg_old = 0;
            }
        }
    }

    /// <summary>
    /// Plain button (proc 2). The key bits are kept by sys_key_button_on/off; when the button is
    /// let go or slid off, its press state and contact points are cleared.
    /// </summary>
    public void key_on_proc(int key_idx, int key_mode)
    {
        // SYS_KEY_BUTTON_MOVE_END is the mode used when the touch slides off.
        if (key_mode == SYS_KEY_BUTTON_OFF || key_mode == SYS_KEY_BUTTON_MOVE_END)
        {
            sys_button_set_idx[key_idx] = -1;
            // Each button keeps three contact points, and -1 empties them. key_on_proc_ana_d reads
            // point 0 on a press and point 2 on a move, and key_on_proc_ana treats 0 or less as no
            // point.
            for (int i = 0; i < 3; i++)
            {
                sys_button_set_move[key_idx, i, 0] = -1;
                sys_button_set_move[key_idx, i, 1] = -1;
            }
        }
    }

    /// <summary>
    /// Menu option button (proc 1): a press makes its number (sys_key_req_num_tag) the selection.
    /// </summary>
    public void key_on_proc_menu(int key_idx, int key_mode)
    {
        // A REQ_NUM of -1 marks a button with no number; releases and moves change nothing.
        if (key_mode == SYS_KEY_BUTTON_ON && sys_button_key[key_idx, TOUCH_INDEX.REQ_NUM] != -1)
        {
            // The number goes to both gameLibWork.selNum and shared_data._selNum.
            gameLibWork.selNum = shared_data._selNum = (int)sys_button_key[key_idx, TOUCH_INDEX.REQ_NUM];
        }
    }

    /// <summary>
    /// Digital pad (proc 4): the touch against the button centre gives one of four directions
    /// while held; letting go or sliding off clears it.
    /// </summary>
    public void key_on_proc_ana_d(int key_idx, int key_mode)
    {
        long key_dir = 0;
        if (key_mode == SYS_KEY_BUTTON_ON || key_mode == SYS_KEY_BUTTON_MOVE)
        {
            int i = (key_mode == SYS_KEY_BUTTON_ON) ? 0 : 2;
            // Offsets are measured from the centre x + w/2 (entries 4 and 6, and 5 and 7 for y). A
            // button at x 100 with width 80, touched at 150, gives dx 10.
            int dx = sys_button_set_move[key_idx, i, 0] - (int)(sys_button_key[key_idx, 4] + sys_button_key[key_idx, 6] / 2);
            int dy = sys_button_set_move[key_idx, i, 1] - (int)(sys_button_key[key_idx, 5] + sys_button_key[key_idx, 7] / 2);
            // The larger axis wins and a tie goes to x, so dx 10 with dy -10 gives 64. 64 and 128
            // are +x and -x, and 8 and 1 are +y and -y.
            if (Math.Abs(dx) >= Math.Abs(dy))
            {
                key_dir = (dx >= 0) ? 64 : 128;
            }
            else
            {
                key_dir = (dy >= 0) ? 8 : 1;
            }
        }
        // Any other mode leaves key_dir at 0, which clears the direction.
        shared_data.analog_key_dir_flg = key_dir;
        shared_data.analog_key_dir_flg_old = key_dir;
    }

    private int last_move_chk(int sx, int sy, int ex, int ey)
    {
        int i;
        // Returns 1 if the second point (old_mv_x2, old_mv_y2) of any active move slot lies in the
        // rectangle, with left and top edges included and right and bottom excluded; otherwise
        // returns 0.
        for (i = 0; i < 3; i++)
        {
            if (old_mv_x[i] != -1)
            {
                if (sx <= old_mv_x2[i] && ex > old_mv_x2[i] && sy <= old_mv_y2[i] && ey > old_mv_y2[i])
                {
                    return (1);
                }
            }
        }

        return (0);
    }

    int getPointerId(int x, int y, int ofs, int ofs_add)
    {
        // 0 が off
        if (x == 0 && y == 0)
        {
            return -1;
        }

        int chk;
        int i;
        int area_ofs;
        int sx;
        int sy;
        int mi = 9999;
        int old_n = -1;
        int def_n;
        def_n = -1;
        // The match box is ofs + ofs_add on each axis. With 10 and 5, a touch at (100, 100)
        // matches a slot at (110, 108), since 10 and 8 are both within 15.
        area_ofs = ofs + ofs_add;
        for (i = 0; i < 3; i++)
        {
            // The first free slot (old_mv_x -1) is kept as def_n. A taken slot within the box
            // returns at once; the others compete on x + y distance for old_n.
            if (old_mv_x[i] == -1)
            {
                if (def_n == -1)
                {
                    def_n = i;
                }
            }
            else
            {
                sx = old_mv_x[i] - x;
                if (sx < 0)
                {
                    sx *= -1;
                }
                sy = old_mv_y[i] - y;
                if (sy < 0)
                {
                    sy *= -1;
                }

                if (sx <= area_ofs && sy <= area_ofs)
                {
                    return (i);
                }
                chk = sx + sy;
                if (mi > chk)
                {
                    old_n = i;
                    mi = chk;
                }
            }
        }

        // With ofs 0, the nearest taken slot is returned, or -1 when all three are free. Otherwise
        // a free slot is preferred, with the nearest taken slot as the fallback.
        if (ofs == 0)
        {
            return (old_n);
        }
        else
        {
            if (def_n == -1)
            {
                return (old_n);
            }
            return (def_n);
        }
    }

    void sys_touch_ctrl()
    {
        int i;

        // Counts a message key wait down by one per frame.
        if (sys_msg_key_wait > 0)
        {
            sys_msg_key_wait--;
        }

        old_ev_time++;
        key_up_down_flg = 0;
        key_ctrl_move_flg = 1;
        sys_move_key_to_select_set = 0;
        // Swaps the halves. With sys_touch_swap 0, this frame replays half 0 while half 1 is
        // emptied for new events; next frame the roles turn.
        sys_touch_now_idx = sys_touch_swap;
        sys_touch_swap++;
        sys_touch_swap &= 1;
        sys_touch_on_cnt[sys_touch_swap] = 0;
        sys_touch_off_cnt[sys_touch_swap] = 0;

        in_key_work = out_key_work = 0;
        key_reset_buff_idx = 0;
        // Each entry holds a kind (0 press, 1 move, 2 release) and x, y. Entries are replayed in
        // stored order, with 1 as the last argument.
        for (i = 0; i < sys_touch_on_cnt[sys_touch_now_idx]; i++)
        {
            if (sys_touch_on_buff[sys_touch_now_idx, i, 0] == 0)
            {
                sys_key_button_on((int)sys_touch_on_buff[sys_touch_now_idx, i, 1],
                                 (int)sys_touch_on_buff[sys_touch_now_idx, i, 2], 1);
            }
            else if (sys_touch_on_buff[sys_touch_now_idx, i, 0] == 1)
            {
                sys_key_button_move((int)sys_touch_on_buff[sys_touch_now_idx, i, 1],
                                   (int)sys_touch_on_buff[sys_touch_now_idx, i, 2], 1);
            }
            else if (sys_touch_on_buff[sys_touch_now_idx, i, 0] == 2)
            {
                sys_key_button_off((int)sys_touch_on_buff[sys_touch_now_idx, i, 1],
                                  (int)sys_touch_on_buff[sys_touch_now_idx, i, 2], 1);
            }
        }
        // When the move pad is placed (entry 4 not -1) and no tracked touch point lies on it, a
        // set direction is dropped along with sys_on_key_buff[0] and [1].
        if (sys_button_key[KEY_DIR_MOVE, 4] != -1)
        {
			int x = (int)sys_button_key[KEY_DIR_MOVE, 4];
			int y = (int)sys_button_key[KEY_DIR_MOVE, 5];
            int w = (int)sys_button_key[KEY_DIR_MOVE, 6];
            int h = (int)sys_button_key[KEY_DIR_MOVE, 7];
			int x2 = x + w;
			int y2 = y + h;
            int chk = last_move_chk(x, y, x2, y2);
            if (chk == -1 || (chk == 0 && shared_data.analog_key_dir_flg != 0))
            {
                shared_data.analog_key_dir_flg = 0;
                shared_data.analog_key_dir_flg_old = 0;
                shared_data.analog_key_dir_idx_old = 0;
                for (i = 0; i < 2; i++)
                {
                    sys_on_key_buff[i] = 0;
                }
            }
        }

        // key_ctrl_move_flg returns to 0 after replay.
        key_ctrl_move_flg = 0;
    }
    
    void key_ctrl()
    {
        // Copies slot 0 of analog_gage_y_w.
        shared_data.analog_gage_y = shared_data.analog_gage_y_w[0];

        // The soft key flags are rebuilt each frame from the labels; onKeyEventBack reads
        // menu_return to choose the back trigger.
        gameLibWork.menu_return[0] = 0;
        gameLibWork.menu_return[1] = 0;
        gameLibWork.menu_end[0] = 0;
        gameLibWork.menu_end[1] = 0;

        if (gameLibWork.soft_label[0] != null)
        {
            // The left key also counts "やめる" as return, while the right key takes only "戻る" and
            // "BACK".
            if (gameLibWork.soft_label[0] == "戻る" ||
                gameLibWork.soft_label[0] == "やめる")
            {
                gameLibWork.menu_return[0] = 1;
            }
            if (gameLibWork.soft_label[0] == "終了")
            {
                gameLibWork.menu_end[0] = 1;
            }

            if (gameLibWork.soft_label[0] == "BACK")
            {
                gameLibWork.menu_return[0] = 1;
            }
            if (gameLibWork.soft_label[0] == "EXIT")
            {
                gameLibWork.menu_end[0] = 1;
            }
        }
        if (gameLibWork.soft_label[1] != null)
        {
            if (gameLibWork.soft_label[1] == "戻る")
            {
                gameLibWork.menu_return[1] = 1;
            }
            if (gameLibWork.soft_label[1] == "終了")
            {
                gameLibWork.menu_end[1] = 1;
            }
            if (gameLibWork.soft_label[1] == "BACK")
            {
                gameLibWork.menu_return[1] = 1;
            }
            if (gameLibWork.soft_label[1] == "EXIT")
            {
                gameLibWork.menu_end[1] = 1;
            }
        }

        // chk_key_req_ana returning 0 clears the direction before it is copied into gameWork.key.
        int key_idx = sys_key_buff_idx_chg();
        if (chk_key_req_ana() == 0)
        {
            shared_data.analog_key_dir_flg = 0;
        }
        sys_katamui_sensor_ctrl();
        gameWork.key = shared_data.analog_key_dir_flg;

        long key;
        long up_key;
        key = sys_key_ctrl(key_idx, out up_key);
        // A result of -1 from sys_key_ctrl blanks the direction, keys and triggers for this frame.
        if (key == -1)
        {
            shared_data.analog_key_dir_flg = 0;
            gameWork.key = 0;
            gameWork.key_trg = 0;
            gameLibWork.joyTrg = 0;
            gameLibWork.joyNowTrg = 0;
            key = 0;
            up_key = 0;
        }
        // Button bits are ORed on top of the direction bits, so both reach _key_set.
        gameWork.key |= key;
        gameWork.up_key = up_key;
        _key_set(gameLibWork, gameWork.key, gameWork.up_key);
        _key_make(gameLibWork);
        gameWork.key_trg = gameLibWork.joyTrg;
        // not_sel_cnt counts down by one per frame to 0.
        if (shared_data.not_sel_cnt > 0)
        {
            shared_data.not_sel_cnt--;
        }

        // Any held DEF_KEY_MOVE bit clears old_key, so key_on_proc_ana's dead zone has nothing to
        // republish.
        if ((gameLibWork.joy & DEF_KEY_MOVE) != 0)
        {
            old_key = 0;
        }
        if (pinch_flg != 0)
        {
        }
    }

    public void _key_set(GameLib app, long now_key, long up_key)
    {
        // joy moves to joyKeyOld before the new keys replace it; joyOffTrg takes up_key as given.
        app.joyKeyOld = app.joy;

        app.joy = now_key;

        app.joyOffTrg = up_key;
    }

    public void _key_make(GameLib app)
    {
        long now_joy = app.joy;
        // Press edge is the bits on now and off last frame: old 0101 and now 0110 give 0011 & 0110
        // = 0010.
        app.joyTrg = (now_joy ^ app.joyOld) & now_joy;

        long now_joy_trg = app.joyTrg;

        // joyAdd holds the bits on this frame or last, and joyAddTrg the bits of that union newly
        // set.
        app.joyAdd = now_joy | app.joyOld;
        app.joyAddTrg = (app.joyAdd ^ app.joyAddOld) & app.joyAdd;

        // backKeyOnFlg is 1 only when a queued back trigger is taken while an onKeyEventBack call
        // since the last _key_make has set backKeyPadFlg.
        backKeyOnFlg = 0;
        if (backKeyTrg != 0 && backKeyPadFlg != 0)
        {
            backKeyOnFlg = 1;
        }
        backKeyPadFlg = 0;

        // joyNowTrg keeps the press edge. joyTrg is then rebuilt from the joyOffTrg bits still in
        // joy, plus the queued back and menu bits, which are cleared so that they last one frame.
        app.joyNowTrg = app.joyTrg;

        app.joyTrg = app.joyOffTrg & app.joy;
        app.joyTrg |= backKeyTrg;
        backKeyTrg = 0;

        app.joyTrg |= menuKeyTrg;
        menuKeyTrg = 0;
        // A select armed during touch replay is held and triggered for this frame only.
        if (sys_move_key_to_select_set != 0)
        {
            app.joyTrg |= _KEY_DIR_SELECT;
            app.joyNowTrg |= _KEY_DIR_SELECT;
            app.joy |= _KEY_DIR_SELECT;
            sys_move_key_to_select_set = 0;
        }
        // joyJustTrg keeps the triggers from before any blanking below.
        app.joyJustTrg = app.joyTrg;
        // While either not_flip count is nonzero, all input is blanked and joy_wait is set to 7.
        // Afterwards joy_wait drops by one per frame, so input stays blank for six more frames and
        // passes again on the seventh, when it reaches 0.
        if (gameLibWork.not_flip_cnt != 0 || gameLibWork.not_flip_cnt_w != 0)
        {
            app.joyTrg = 0;
            app.joy = 0;
            app.joy_wait = 7;
            app.joyAdd = 0;
            app.joyAddTrg = 0;
            app.joyNowTrg = 0;
        }
        else if (app.joy_wait > 0)
        {
            app.joy_wait--;
            if (app.joy_wait > 0)
            {
                app.joyTrg = 0;
                app.joy = 0;
                app.joyAdd = 0;
                app.joyAddTrg = 0;
                app.joyNowTrg = 0;
            }
        }
        // joyOld takes the raw key value rather than the blanked one, so a key held through a
        // blank gives no press edge when the blank ends.
        app.joyAddOld = app.joyAdd;
        app.joyOld = now_joy;
    }
    public void onKeyEventBack(int mode)
    {
        int key_ev_flg = 0;
        // The first matching case wins: a return label on the left soft key queues _KEY_DIR_SOFT1
        // and one on the right key queues 512. An open dialog or return select queues
        // _KEY_DIR_SELECT, and after that come any pending backKeyChk bits.
        if (gameLibWork.menu_return[0] == 1)
        {
            backKeyTrg |= _KEY_DIR_SOFT1;   /* 初期化要求時にBGM/SE再生を呼出すにはシステムメニュー表示関数を遅らせる必要があるためキー処理で代用 */
            key_ev_flg = 1;
        }
        else if (gameLibWork.menu_return[1] == 1)
        {
            backKeyTrg |= 512;   /* 初期化要求時にBGM/SE再生を呼出すにはシステムメニュー表示関数を遅らせる必要があるためキー処理で代用 */
            key_ev_flg = 1;
        }
        else if (gameLibWork.dialogFlg != 0 || gameLibWork.ret_sel_flg != 0)
        {
            backKeyTrg |= _KEY_DIR_SELECT;
            key_ev_flg = 1;
        }
        else if (backKeyChk != 0)
        {
            backKeyTrg |= backKeyChk;
            backKeyChk = 0;
            key_ev_flg = 1;
        }
        else if (mode == 0)
        {
            // Only mode 0 reaches the end handling, and a pending twitter request takes the back
            // as _KEY_DIR_SOFT1 instead.
            int twitter_ev_flg = 0;
            if (twitter_req_stat != 0)
            {
                backKeyTrg |= _KEY_DIR_SOFT1;
                twitter_ev_flg = 1;
            }
            if (twitter_ev_flg == 0)
            {
                // When game_end_flg is 0 and back is enabled, the end sequence starts at 1.
                // joy_wait 3 makes _key_make blank input for the next two frames.
                if (gameLibWork.game_end_flg == 0 && back_enable_flg != 0)
                {
                    gameLibWork.game_end_flg = 1;
                    gameLibWork.joy_wait = 3;
                }
                else if (gameLibWork.game_end_flg > 2 && gameLibWork.game_end_flg != 5)
                {
                    // Values above 2, except 5, go to 4, with state restored for phases 7,
                    // KEY_DIR_SC_DN (when scr_hensu[299] is above 0) and KEY_DIR_20.
                    gameLibWork.game_end_flg = 4;
                    if (gameLibWork.gamPha == 7)
                    {
                        // Phase 7 resets key work and puts the cursor back on selNum.
                        sys_key_work_init();
                        check_dem_key_csr_pos_set(gameLibWork.selNum, -1);
                    }
                    if (gameLibWork.gamPha == KEY_DIR_SC_DN && gameLibWork.scr_hensu[299] > 0)
                    {
                        // Restores the saved camera position and rotation and reactivates the
                        // objects.
                        FieldManager.CameraSetPosFlg(
                            true,
                            1,
                            gameLibWork.bk_camera_pos,
                            gameLibWork.bk_camera_rot
                        );
                        obj_set_active(gameLibWork, true);
                    }
                    else if (gameLibWork.gamPha == KEY_DIR_20)
                    {
                        btl_camera_compo_active(gameLibWork, true);
                    }
                }
            }
        }
        // Set on every call, so the next _key_make can raise backKeyOnFlg.
        backKeyPadFlg = 1;
    }

    public void onKeyEventMenu()
    {
        // Pending menu bits move to menuKeyTrg and are cleared, so each press triggers once.
        if (shared_data.menuKeyChk != 0)
        {
            menuKeyTrg |= shared_data.menuKeyChk;
            shared_data.menuKeyChk = 0;
        }
    }

    public void drag_area_init()
    {
        int i;
        // Every slot starts unregistered, with no touch followed and a 5-frame wait before
        // drag_ctrl reports.
        for (i = 0; i < 3; i++)
        {
            drag_set_flg[i] = 0;
            drag_reset_flg[i] = 0;
            drag_start_x[i] = -1;
            drag_start_y[i] = -1;
            drag_end_x[i] = -1;
            drag_end_y[i] = -1;
            drag_idx[i] = -1;
            drag_mode[i] = 0;
            drag_time[i] = 0;
            drag_key_area_max[i] = 0;
            drag_wait[i] = 5;
            drag_sub_dist_x[i] = 0;
            drag_sub_dist_y[i] = 0;
        }
    }

    public void drag_area_reset()
    {
        int i;
        // Marks all slots. drag_area_clr then clears those still marked, while drag_area_set and
        // drag_ctrl remove the mark, so a slot used in between survives.
        for (i = 0; i < 3; i++)
        {
            drag_reset_flg[i] = 1;
        }
    }

    public void drag_area_clr()
    {
        int i;
        for (i = 0; i < 3; i++)
        {
            // Only registered slots that are still marked are cleared back to the drag_area_init
            // state.
            if (drag_set_flg[i] == 1 && drag_reset_flg[i] == 1)
            {
                drag_set_flg[i] = 0;
                drag_start_x[i] = -1;
                drag_start_y[i] = -1;
                drag_end_x[i] = -1;
                drag_end_y[i] = -1;
                drag_idx[i] = -1;
                drag_mode[i] = 0;
                drag_time[i] = 0;
                drag_key_area_max[i] = 0;
                drag_wait[i] = 5;
                drag_sub_dist_x[i] = 0;
                drag_sub_dist_y[i] = 0;
            }
        }
    }

    public void drag_ctrl_wait_set(int drag_id, int wait)
    {
        // drag_ctrl returns 0 and counts this down once per call.
        drag_wait[drag_id] = wait;
    }
    public void drag_ctrl_start_pos_set(int drag_id, int ofx, int ofy)
    {
        // Acts only while a drag is under way, that is, while drag_start_x is set.
        if (drag_start_x[drag_id] != -1)
        {
            int i;
            int area_x;
            int area_y;
            int wh;
            int ht;
            area_x = drag_area_x[drag_id] + G2dCameraOffsetX;
            area_y = drag_area_y[drag_id] + G2dCameraOffsetY;
            wh = drag_area_wh[drag_id];
            ht = drag_area_ht[drag_id];
            // The break needs drag_idx to be set, so only the touch the slot already follows can
            // match, and only inside area 1 with edges excluded.
            for (i = 0; i < 3; i++)
            {
                if (touch_pos_x[i] != -1 && last_touch_pos_x[i] == -1)
                {
                    if (drag_idx[drag_id] == -1 || drag_idx[drag_id] == i)
                    {
                        if (drag_idx[drag_id] != -1 && touch_pos_x[i] > area_x && touch_pos_x[i] < area_x + wh &&
                            touch_pos_y[i] > area_y && touch_pos_y[i] < area_y + ht)
                        {
                            break;
                        }
                    }
                }
            }
            if (i < 3)
            {
                // Moves the start by ofx, ofy and clears the old shifts.
                drag_start_x[drag_id] = touch_pos_x[i] + ofx;
                drag_start_y[drag_id] = touch_pos_y[i] + ofy;
                drag_sub_dist_x[drag_id] = 0;
                drag_sub_dist_y[drag_id] = 0;
                if (ofx != 0 || ofy != 0)
                {
                    // A shift of 5 or more forces drag mode and keeps its absolute size to take
                    // off the flick distance; for example, ofx -12 with ofy 0 gives
                    // drag_sub_dist_x 12.
                    if (get_distance(drag_start_x[drag_id], drag_start_y[drag_id], touch_pos_x[i], touch_pos_y[i]) >= 5)
                    {
                        drag_mode[drag_id] = 1;
                        drag_sub_dist_x[drag_id] = ofx;
                        if (drag_sub_dist_x[drag_id] < 0)
                        {
                            drag_sub_dist_x[drag_id] *= -1;
                        }
                        drag_sub_dist_y[drag_id] = ofy;
                        if (drag_sub_dist_y[drag_id] < 0)
                        {
                            drag_sub_dist_y[drag_id] *= -1;
                        }
                    }
                }

            }
        }
    }


    public void drag_area_set(int drag_id, int x, int y, int wh, int ht, int key_area_ofx, int key_area_ofy,
                              int key_area_max, int key_area_xlen, int key_area_width, int key_area_height,
                              int key_area_addx, int key_area_addy)
    {

        // Uses the same rectangle for area 1 and area 2.
        drag_area_set_sub(drag_id, x, y, wh, ht, x, y, wh, ht, key_area_ofx, key_area_ofy, key_area_max,
            key_area_xlen, key_area_width, key_area_height, key_area_addx, key_area_addy);
    }

    public void drag_area_set_sub(int drag_id, int x, int y, int wh, int ht, int x2, int y2, int wh2, int ht2,
                                 int key_area_ofx, int key_area_ofy, int key_area_max, int key_area_xlen, int key_area_width, int key_area_height,
                                 int key_area_addx, int key_area_addy)
    {
        // Registers the slot and removes any reset mark.
        drag_set_flg[drag_id] = 1;
        drag_reset_flg[drag_id] = 0;
        // The screen offset is added here; the camera offset is added at each drag_ctrl.
        drag_area_x[drag_id] = x + screen_ofx;
        drag_area_y[drag_id] = y + screen_ofy;
        drag_area_wh[drag_id] = wh;
        drag_area_ht[drag_id] = ht;
        drag_area_x2[drag_id] = x2 + screen_ofx;
        drag_area_y2[drag_id] = y2 + screen_ofy;
        drag_area_wh2[drag_id] = wh2;
        drag_area_ht2[drag_id] = ht2;
        // Cell j of the key grid sits at column j % xlen and row j / xlen. With xlen 3, addx 50
        // and addy 40, cell 4 is at +50, +40 from the area origin plus ofx, ofy.
        drag_key_area_max[drag_id] = key_area_max;
        drag_key_area_xlen[drag_id] = key_area_xlen;
        drag_key_area_addx[drag_id] = key_area_addx;
        drag_key_area_addy[drag_id] = key_area_addy;
        drag_key_area_width[drag_id] = key_area_width;
        drag_key_area_height[drag_id] = key_area_height;
        drag_key_area_ofx[drag_id] = key_area_ofx;
        drag_key_area_ofy[drag_id] = key_area_ofy;
    }

    public int drag_ctrl(int drag_id, out int move_add_pos_x, out int move_add_pos_y, out int key_on_area,
                        out int move_ofs_x, out int move_ofs_y, bool flick_on, int flick_time, int dist)
    {

        int i;
        int j;
        int ret_stat;
        int area_x;
        int area_y;
        int area_wh;
        int area_ht;
        int area_x2;
        int area_y2;
        int area_wh2;
        int area_ht2;
        int key_area_l;
        int old_mx;
        int old_my;
        // Outputs default to no movement, no cell (-1) and no offset (-1).
        ret_stat = 0;
        move_add_pos_x = 0;
        move_add_pos_y = 0;
        key_on_area = -1;
        move_ofs_x = -1;
        move_ofs_y = -1;
        if (drag_set_flg[drag_id] == 0)
        {
            return 0;
        }
        // Registered slots stay silent for drag_wait calls.
        if (drag_wait[drag_id] > 0)
        {
            drag_wait[drag_id]--;
            return 0;
        }
        area_x = drag_area_x[drag_id] + G2dCameraOffsetX;
        area_y = drag_area_y[drag_id] + G2dCameraOffsetY;
        area_wh = drag_area_wh[drag_id];
        area_ht = drag_area_ht[drag_id];
        area_x2 = drag_area_x2[drag_id] + G2dCameraOffsetX;
        area_y2 = drag_area_y2[drag_id] + G2dCameraOffsetY;
        area_wh2 = drag_area_wh2[drag_id];
        area_ht2 = drag_area_ht2[drag_id];
        // Polling removes any drag_area_reset mark.
        drag_reset_flg[drag_id] = 0;
        // A held DEF_KEY_MOVE bit cancels any drag and returns KEY_DIR_5.
        if ((gameLibWork.joy & DEF_KEY_MOVE) != 0)
        {
            drag_start_x[drag_id] = -1;
            drag_start_y[drag_id] = -1;
            drag_idx[drag_id] = -1;
            drag_mode[drag_id] = 0;
            drag_time[drag_id] = 0;
            return KEY_DIR_5;
        }
        for (i = 0; i < 3; i++)
        {
            // A touch counts while touch_pos_x is set and last_touch_pos_x is -1. It is taken when
            // it began inside area 1 or, once followed, is now inside area 2, with edges excluded.
            if (touch_pos_x[i] != -1 && last_touch_pos_x[i] == -1)
            {
                if (drag_idx[drag_id] == -1 || drag_idx[drag_id] == i)
                {
                    if (first_touch_pos_x[i] > area_x && first_touch_pos_x[i] < area_x + area_wh &&
                        first_touch_pos_y[i] > area_y && first_touch_pos_y[i] < area_y + area_ht)
                    {
                        break;
                    }
                    else if (drag_idx[drag_id] != -1 && touch_pos_x[i] > area_x2
                                && touch_pos_x[i] < area_x2 + area_wh2 && touch_pos_y[i] > area_y2 &&
                                touch_pos_y[i] < area_y2 + area_ht2)
                    {
                        break;
                    }
                }
            }
        }
        if (i < 3)
        {
            int tmpx;
            int tmpy;
            // While held, the slot follows touch i, drag_time counts up to 100, and move_ofs is
            // the touch relative to area 1's origin.
            drag_idx[drag_id] = i;
            if (drag_time[drag_id] < 100)
            {
                drag_time[drag_id]++;
            }
            tmpx = touch_pos_x[i];
            tmpy = touch_pos_y[i];
            drag_end_x[drag_id] = tmpx;
            drag_end_y[drag_id] = tmpy;
            move_ofs_x = tmpx - area_x;
            move_ofs_y = tmpy - area_y;
            // The first held frame only records the start; later frames report the offset from it.
            if (drag_start_x[drag_id] == -1)
            {
                drag_start_x[drag_id] = tmpx;
                drag_start_y[drag_id] = tmpy;
            }
            else
            {
                move_add_pos_x = tmpx - drag_start_x[drag_id];
                move_add_pos_y = tmpy - drag_start_y[drag_id];
                // Until the touch gets dist away from the start, the offset reads 0 and the return
                // stays 0. From then on drag_mode is 1 until release.
                if (drag_mode[drag_id] == 0)
                {
                    if (get_distance(drag_start_x[drag_id], drag_start_y[drag_id], tmpx, tmpy) >= dist)
                    {
                        drag_mode[drag_id] = 1;
                    }
                    else
                    {
                        move_add_pos_x = 0;
                        move_add_pos_y = 0;
                    }
                }
            }
            // While held, the return is 0 or 1.
            ret_stat = drag_mode[drag_id];
        }
        else
        {
            // A release without any drag is a tap: the last point is tested against the key cells
            // and the first match wins. A hit returns KEY_DIR_4 with key_on_area set, and a miss
            // returns 0.
            if (drag_mode[drag_id] == 0 && drag_start_x[drag_id] != -1)
            {
                move_ofs_x = drag_end_x[drag_id] - area_x;
                move_ofs_y = drag_end_y[drag_id] - area_y;
                if (drag_key_area_max[drag_id] > 0)
                {
                    area_x += drag_key_area_ofx[drag_id];
                    area_y += drag_key_area_ofy[drag_id];
                    key_area_l = drag_key_area_max[drag_id];
                    for (j = 0; j < key_area_l; j++)
                    {
                        if (drag_end_x[drag_id] > (int)(area_x + (int)(j % drag_key_area_xlen[drag_id] * drag_key_area_addx[drag_id])) &&
                            drag_end_x[drag_id] < (int)(area_x + (int)(j % drag_key_area_xlen[drag_id] * drag_key_area_addx[drag_id]) + drag_key_area_width[drag_id]) &&
                            drag_end_y[drag_id] > (int)(area_y + (int)(j / drag_key_area_xlen[drag_id] * drag_key_area_addy[drag_id])) &&
                            drag_end_y[drag_id] < (int)(area_y + (int)(j / drag_key_area_xlen[drag_id] * drag_key_area_addy[drag_id]) + drag_key_area_height[drag_id]))
                        {
                            key_on_area = j;
                            break;
                        }
                    }

                    if (key_on_area >= 0)
                    {
                        ret_stat = KEY_DIR_4;
                    }
                }
            }
            else if (flick_on && drag_time[drag_id] < flick_time && drag_mode[drag_id] == 1)
            {
                // A flick needs flick_on, a drag, and fewer than flick_time held frames; the
                // followed touch's last_touch_pos gives its end point.
                for (i = 0; i < 3; i++)
                {
                    if (last_touch_pos_x[i] != -1)
                    {
                        if (drag_idx[drag_id] == i)
                        {
                            break;
                        }
                    }
                }
                if (i < 3)
                {
                    // Distances are absolute, less the drag_ctrl_start_pos_set shift, and nothing
                    // is reported until one passes KEY_DIR_6.
                    old_mx = drag_start_x[drag_id] - last_touch_pos_x[i];
                    if (old_mx < 0)
                    {
                        old_mx *= -1;
                    }
                    old_my = drag_start_y[drag_id] - last_touch_pos_y[i];
                    if (old_my < 0)
                    {
                        old_my *= -1;
                    }
                    if (drag_sub_dist_x[drag_id] != 0)
                    {
                        old_mx -= drag_sub_dist_x[drag_id];
                    }
                    if (drag_sub_dist_y[drag_id] != 0)
                    {
                        old_my -= drag_sub_dist_y[drag_id];
                    }
                    if (old_mx > KEY_DIR_6 || old_my > KEY_DIR_6)
                    {
                        // The larger axis wins. For x, the result is 10 when the end x is not
                        // above the start x and 2 otherwise; for y, it is 6 or 14 by the same
                        // rule. Then 1, 2 or 3 is added past KEY_DIR_16, 70 and 100 pixels, so a
                        // start y of 300 and end y of 180 give 120 and 6 + 3 = 9.
                        if (old_mx >= old_my)
                        {
                            ret_stat = 10;
                            if (drag_start_x[drag_id] - last_touch_pos_x[i] < 0)
                            {
                                ret_stat = 2;
                            }
                            if (old_mx > 100)
                            {
                                ret_stat += 3;
                            }
                            else if (old_mx > 70)
                            {
                                ret_stat += 2;
                            }
                            else if (old_mx > KEY_DIR_16)
                            {
                                ret_stat++;
                            }
                        }
                        else
                        {
                            ret_stat = 6;
                            if (drag_start_y[drag_id] - last_touch_pos_y[i] < 0)
                            {
                                ret_stat = 14;
                            }
                            if (old_my > 100)
                            {
                                ret_stat += 3;
                            }
                            else if (old_my > 70)
                            {
                                ret_stat += 2;
                            }
                            else if (old_my > KEY_DIR_16)
                            {
                                ret_stat++;
                            }
                        }
                    }
                }
                // A flick also reports the whole drag offset.
                move_add_pos_x = drag_end_x[drag_id] - drag_start_x[drag_id];
                move_add_pos_y = drag_end_y[drag_id] - drag_start_y[drag_id];
            }
            else if (drag_mode[drag_id] == 1)
            {
                // A drag released too slowly, or with flicks off, reports its final offset and
                // returns 0.
                move_add_pos_x = drag_end_x[drag_id] - drag_start_x[drag_id];
                move_add_pos_y = drag_end_y[drag_id] - drag_start_y[drag_id];
                move_ofs_x = drag_end_x[drag_id] - area_x;
                move_ofs_y = drag_end_y[drag_id] - area_y;
            }
            // Every release frees the slot for the next touch.
            drag_idx[drag_id] = -1;
            drag_time[drag_id] = 0;
            drag_start_x[drag_id] = -1;
            drag_start_y[drag_id] = -1;
            drag_sub_dist_x[drag_id] = 0;
            drag_sub_dist_y[drag_id] = 0;
            drag_mode[drag_id] = 0;
        }
        return ret_stat;
    }

    void drag_button_init(int drag_id, int mode, int width, int height, int list_all_num, int dsp_max, int retu, int idx)
    {
        // Sets the list geometry (retu items per row, dsp_max rows shown) and clears all motion;
        // idx is the start index.
        drag_btn_mode[drag_id] = mode;
        drag_btn_width[drag_id] = width;
        drag_btn_height[drag_id] = height;
        drag_btn_list_all_num[drag_id] = list_all_num;
        drag_btn_retu[drag_id] = retu;
        drag_btn_gyo[drag_id] = dsp_max;
        drag_btn_stat[drag_id] = 0;
        drag_btn_idx[drag_id] = idx;
        drag_btn_add_idx[drag_id] = 0;
        drag_btn_spdx[drag_id] = 0;
        drag_btn_spdy[drag_id] = 0;
        drag_btn_addx[drag_id] = 0;
        drag_btn_addy[drag_id] = 0;
        drag_btn_hoseix[drag_id] = 0;
        drag_btn_hoseiy[drag_id] = 0;
        drag_btn_hosei_addx[drag_id] = 0;
        drag_btn_hosei_addy[drag_id] = 0;
        drag_btn_add_posx[drag_id] = 0;
        drag_btn_add_posy[drag_id] = 0;
    }

    void drag_button_idx_chk(int drag_id, int list_start)
    {
        if (drag_set_flg[drag_id] == 0)
        {
            return;
        }
        // A caller's new start index is taken only while the list is fully at rest, so it does not
        // break a drag or coast.
        if (drag_btn_stat[drag_id] == 0 && drag_btn_spdx[drag_id] == 0 && drag_btn_spdy[drag_id] == 0 &&
            drag_btn_hoseix[drag_id] == 0 && drag_btn_hoseiy[drag_id] == 0 && list_start != drag_btn_idx[drag_id])
        {
            drag_btn_idx[drag_id] = list_start;
        }
    }

    /// <summary>
    /// Scrolls a list by drag and flick in the area of drag_area_set, whose cells are the rows
    /// shown (the row pitch is key_area_addy). Every caller's list is vertical (mode 1). sta
    /// follows the scroll and idx is kept on a row shown. Returns the cell tapped, counted from
    /// the top of the view, or -1.
    /// </summary>
    // Held (drag_ctrl's 1): the list follows the finger from where the drag began. Let go: an up
    // (6-9) or down (14-17) flick keeps it moving, faster for a stronger flick.
    void drag_btn_hold(int drag_id, int ret, int add_y, int pitch)
    {
        if (ret == 1)
        {
            // On the first held frame, drag_btn_addy records the scroll so that the list moves
            // with the finger from there. For example, addy 200 with the finger 30 px up (add_y
            // -30) gives 230.
            if (drag_btn_stat[drag_id] != 1)
            {
                drag_btn_addy[drag_id] = drag_btn_add_posy[drag_id];
            }
            drag_btn_stat[drag_id] = 1;
            drag_btn_spdy[drag_id] = 0;
            drag_btn_add_posy[drag_id] = drag_btn_addy[drag_id] - add_y;
        }
        else if (drag_btn_stat[drag_id] == 1)
        {
            // On release, the last position is kept and coasting starts. A flick of 7 with pitch
            // 40 gives (7 - 5) * 40 / 2 = 40 pixels a frame, and 15 gives -40. Other returns leave
            // the speed at 0, so the list snaps at once.
            drag_btn_stat[drag_id] = 2;
            drag_btn_add_posy[drag_id] = drag_btn_addy[drag_id] - add_y;
            if (ret >= 6 && ret < 10)
            {
                drag_btn_spdy[drag_id] = (ret - 5) * pitch / 2;
            }
            else if (ret >= 14 && ret < 18)
            {
                drag_btn_spdy[drag_id] = -(ret - 13) * pitch / 2;
            }
        }
    }

    int drag_button_ctrl(int drag_id, ref int sta, ref int idx, bool flick_on, int flick_time)
    {
        int add_x;
        int add_y;
        int key_on;
        int ofs_x;
        int ofs_y;
        int retu = drag_btn_retu[drag_id];
        // Row pitch is key_area_addy, or the button height when that is 0.
        int pitch = (drag_key_area_addy[drag_id] > 0) ? drag_key_area_addy[drag_id] : drag_btn_height[drag_id];
        // Largest scroll is the rows of the list, rounded up, less the rows shown, times the
        // pitch. For example, 25 items two to a row, with 5 rows shown and pitch 40, give (13 - 5)
        // * 40 = 320; a list that fits gives 0.
        int max = ((drag_btn_list_all_num[drag_id] + retu - 1) / retu - drag_btn_gyo[drag_id]) * pitch;
        int ret = drag_ctrl(drag_id, out add_x, out add_y, out key_on, out ofs_x, out ofs_y, flick_on, flick_time, 6);
        if (max < 0)
        {
            max = 0;
        }
        // At rest, the scroll follows the caller's sta: sta 6 with retu 2 and pitch 40 gives 120.
        if (drag_btn_stat[drag_id] == 0)
        {
            drag_btn_add_posy[drag_id] = sta / retu * pitch;
        }
        // stat is read before drag_btn_hold, so the release frame already takes its first coasting
        // step.
        int stat = drag_btn_stat[drag_id];
        drag_btn_hold(drag_id, ret, add_y, pitch);
        if (ret != 1 && stat != 0)
        {
            // Coasting slows by an eighth a frame; a new touch on the list stops it.
            if (stat != 1 && drag_idx[drag_id] != -1)
            {
                drag_btn_spdy[drag_id] = 0;
            }
            drag_btn_add_posy[drag_id] += drag_btn_spdy[drag_id];
            // Integer 7/8 decay reaches 0: 40, 35, 30, 26 and so on down to 1, then 0. Negative
            // speeds shrink toward 0 the same way.
            drag_btn_spdy[drag_id] = drag_btn_spdy[drag_id] * 7 / 8;
        }
        // Reaching either end clamps the scroll and stops coasting.
        if (drag_btn_add_posy[drag_id] < 0 || drag_btn_add_posy[drag_id] > max)
        {
            drag_btn_add_posy[drag_id] = (drag_btn_add_posy[drag_id] < 0) ? 0 : max;
            drag_btn_spdy[drag_id] = 0;
        }
        // For example, a scroll of 130 with pitch 40 settles at (130 + 20) / 40 * 40 = 120.
        if (drag_btn_stat[drag_id] == 2 && drag_btn_spdy[drag_id] == 0)
        {
            // Stopped: it settles on the nearest row.
            drag_btn_add_posy[drag_id] = (drag_btn_add_posy[drag_id] + pitch / 2) / pitch * pitch;
            drag_btn_stat[drag_id] = 0;
        }
        // sta is the first item of the top whole row, and idx is pulled into the rows shown, from
        // sta to sta + gyo * retu - 1.
        sta = drag_btn_add_posy[drag_id] / pitch * retu;
        if (drag_btn_stat[drag_id] == 0)
        {
            drag_btn_idx[drag_id] = sta;
        }
        if (idx < sta)
        {
            idx = sta;
        }
        else if (idx >= sta + drag_btn_gyo[drag_id] * retu)
        {
            idx = sta + drag_btn_gyo[drag_id] * retu - 1;
        }
        // A tap counts only at rest and on a cell that holds an item.
        if (ret == KEY_DIR_4 && drag_btn_stat[drag_id] == 0 && sta + key_on < drag_btn_list_all_num[drag_id])
        {
            return key_on;
        }
        return -1;
    }

    /// <summary>
    /// 0 while the list of drag_button_ctrl is still, 1 while dragged and 2 while it coasts.
    /// </summary>
    int drag_button_stat_chk(int drag_id)
    {
        return drag_btn_stat[drag_id];
    }

    /// <summary>
    /// While the list moves, gives the row to draw from and raises y by the part of that row
    /// scrolled off, and returns 1; otherwise leaves them and returns 0.
    /// </summary>
    int drag_button_draw_ctrl(int drag_id, ref int x, ref int y, ref int draw_idx_sta)
    {
        if (drag_btn_stat[drag_id] == 0)
        {
            return 0;
        }
        // A scroll of 130 with pitch 40 and retu 1 draws from item 3, with y raised by 10.
        int pitch = (drag_key_area_addy[drag_id] > 0) ? drag_key_area_addy[drag_id] : drag_btn_height[drag_id];
        draw_idx_sta = drag_btn_add_posy[drag_id] / pitch * drag_btn_retu[drag_id];
        y -= drag_btn_add_posy[drag_id] % pitch;
        return 1;
    }

    /// <summary>
    /// Sets drum drag_id up at x, y, wh wide: disp_max rows ht high, the middle one the select
    /// row, over the list_max entries of list with their texts in str_list and icon patterns in
    /// icon_list (either may be null) as dram_roll_item_draw reads them, the first entry on the
    /// select row. A list shorter than the rows is repeated whole until it fills them, so list_max
    /// may grow, and a row tapped is never more than one turn on (dram_item_list_ctrl). mode is
    /// drag_button_init's; stop_sel and draw_type are for the draw.
    /// </summary>
    void dram_roll_init(int drag_id, int mode, int x, int y, short[] list, string[] str_list, short[] icon_list,
                        int wh, int ht, ref short list_max, int disp_max, int stop_sel, int draw_type)
    {
        int i;
        int n = list_max;
        // list_max 2 with 5 rows grows 2, then 4, then 6, copying the first n entries each pass,
        // so the arrays need room for the copies; n 0 skips the loop.
        while (n > 0 && list_max < disp_max)
        {
            for (i = 0; i < n; i++, list_max++)
            {
                list[list_max] = list[i];
                if (str_list != null)
                {
                    str_list[list_max] = str_list[i];
                }
                if (icon_list != null)
                {
                    icon_list[list_max] = icon_list[i];
                }
            }
        }
        dram_roll_list[drag_id] = list;
        dram_roll_str_list[drag_id] = str_list;
        dram_roll_icon_list[drag_id] = icon_list;
        dram_roll_x[drag_id] = x;
        dram_roll_y[drag_id] = y;
        dram_roll_width[drag_id] = wh;
        dram_roll_height[drag_id] = ht * disp_max;
        dram_roll_move_flg[drag_id] = 0;
        // disp_max 5 makes row 2 the select row.
        drag_btn_select_idx[drag_id] = disp_max / 2;
        // One entry per row, disp_max rows shown, and start index 0.
        drag_button_init(drag_id, mode, wh, ht, list_max, disp_max, 1, 0);
        if (list_max > 0)
        {
            // The top row is entry list_max - disp_max / 2, so after wrapping, entry 0 lands on
            // the select row. For example, list_max 6, 5 rows and ht 30 give 120: top entry 4, and
            // select entry (4 + 2) % 6 = 0.
            drag_btn_add_posy[drag_id] = (list_max - disp_max / 2) * ht;
        }
    }

    /// <summary>
    /// The drum list: it turns by drag, flick or the up and down keys in key, and wraps round.
    /// no is the entry on the top row and sel_flg the entry on the select row. Returns the row
    /// tapped, counted from the top, or -1.
    /// </summary>
    int dram_button_ctrl(int drag_id, ref int no, ref int sel_flg, bool flick_on, long key)
    {
        int add_x;
        int add_y;
        int key_on;
        int ofs_x;
        int ofs_y;
        // all is the drum's full turn in pixels.
        int pitch = drag_btn_height[drag_id];
        int all = drag_btn_list_all_num[drag_id] * pitch;
        // The drum keeps the area of dram_roll_init, its rows the key cells, while it is run.
        drag_area_set(drag_id, dram_roll_x[drag_id], dram_roll_y[drag_id], dram_roll_width[drag_id], dram_roll_height[drag_id],
                      0, 0, drag_btn_gyo[drag_id], 1, dram_roll_width[drag_id], pitch, 0, pitch);
        // Flicks count up to 10 held frames, and drags count past 6 pixels.
        int ret = drag_ctrl(drag_id, out add_x, out add_y, out key_on, out ofs_x, out ofs_y, flick_on, 10, 6);
        // An empty list returns -1 before any turning.
        if (all <= 0)
        {
            return -1;
        }
        int stat = drag_btn_stat[drag_id];
        drag_btn_hold(drag_id, ret, add_y, pitch);
        // Coasting here has no stop by touch and no clamp; the drum snaps to a row when the speed
        // reaches 0.
        if (ret != 1 && stat != 0)
        {
            drag_btn_add_posy[drag_id] += drag_btn_spdy[drag_id];
            drag_btn_spdy[drag_id] = drag_btn_spdy[drag_id] * 7 / 8;
            if (drag_btn_spdy[drag_id] == 0)
            {
                drag_btn_add_posy[drag_id] = (drag_btn_add_posy[drag_id] + pitch / 2) / pitch * pitch;
                drag_btn_stat[drag_id] = 0;
            }
        }
        else if (ret != 1 && (key & 9) != 0)
        {
            // Up brings the entry before to the select row, down the one after.
            drag_btn_add_posy[drag_id] += ((key & 1) != 0) ? -pitch : pitch;
            // Keys are read only when the drum is at rest and not held, with bit 1 taking
            // precedence over 8; each step calls snd_req_sub with KEY_DIR_10.
            snd_req_sub(gameLibWork, KEY_DIR_10, 1);
        }
        // Wraps into 0..all - 1. C# % keeps the sign of the dividend, which is why all is added:
        // -30 with all 180 gives (-30 + 180) % 180 = 150.
        drag_btn_add_posy[drag_id] = (drag_btn_add_posy[drag_id] % all + all) % all;
        dram_roll_move_flg[drag_id] = (sbyte)((drag_btn_stat[drag_id] != 0) ? 1 : 0);
        // no is the top-row entry, and sel_flg adds the select row and wraps: no 4, select row 2
        // and 6 entries give 0.
        no = drag_btn_add_posy[drag_id] / pitch;
        sel_flg = no;
        if (drag_btn_select_idx[drag_id] > 0)
        {
            sel_flg = (no + drag_btn_select_idx[drag_id]) % drag_btn_list_all_num[drag_id];
        }
        // A tap counts only while the drum is at rest.
        if (ret == KEY_DIR_4 && drag_btn_stat[drag_id] == 0)
        {
            return key_on;
        }
        return -1;
    }

    /// <summary>
    /// Gives the drum's top entry and raises y by the part of it turned off; returns nonzero while
    /// the drum moves.
    /// </summary>
    int dram_button_draw_ctrl(int drag_id, ref int x, ref int y, ref int draw_idx_sta)
    {
        int pitch = drag_btn_height[drag_id];
        // A scroll of 130 with pitch 30 gives top entry 4 with y raised by 10; the return is the
        // move flag that dram_button_ctrl set.
        draw_idx_sta = drag_btn_add_posy[drag_id] / pitch;
        y -= drag_btn_add_posy[drag_id] % pitch;
        return dram_roll_move_flg[drag_id];
    }
}
