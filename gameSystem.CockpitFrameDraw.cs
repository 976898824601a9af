/*
 * Draws the per-frame on-screen control layer through cock_waku_draw and supplies small string and
 * scale helpers. cock_waku_draw first clears ImgW and icon from game phase, effect and script
 * flags, then fades app.cock_draw_alpha. It places the virtual pad, side buttons and windows by
 * the layout value in app.sys_save[KEY_DIR_14] and registers touch areas with sys_key_req. Finally
 * it draws menu items chosen by app.c_menu_return. rireki_button_draw_cnt lives across calls, so a
 * button drawn in one frame keeps being redrawn on later frames while that counter runs down. The
 * remaining methods build digit strings, count digits and compute the press-in scale and centring
 * offsets for pressed buttons.
 */
using System;
using System.Text;

public partial class gameSystem
{
    /// <summary>
    /// Frame counter that outlives each call. It is loaded with KEY_DIR_ANA_ALL when the KEY_DIR_27
    /// button is drawn and drops by one at the end of every call while positive. Several menu
    /// branches reset it to 0, and so do nonzero uin_cnt/uin_cnt_copy and the phase test at the top
    /// of cock_waku_draw.
    /// </summary>
    private int rireki_button_draw_cnt;
    /// <summary>
    /// Only read here: any value of 3 or more lets the history-style button show, just like a
    /// positive app.top_msg_tbl_cnt or app.scr_msg_wait_time.
    /// </summary>
    private int rireki_enable_flg;
    // the two buttons of the return-to-map-select prompt
    private string[] ask_str2 = new string[]{ "はい", "いいえ" };

    /// <summary>
    /// mode 1 handles only c_menu_return[0] == 3 in the bottom item block; every other mode value
    /// takes the default branch. The drawing sections run in a fixed order: visibility flags, fade,
    /// pad, side buttons, prompts, menu items, then the lingering-button countdown.
    /// </summary>
    private void cock_waku_draw(GameLib app, int mode)
    {
        // Set when the KEY_DIR_27 branch runs in this call, so the countdown block at the end does
        // not draw the same button a second time.
        int	rireki_flg = 0;
        int	x, y, ww, hh, wk;
        // ImgW, icon and draw_flg start at 1 and are only ever cleared below. scale and
        // after_scale are percentages. ofsX starts at 100, but the layout switch overwrites it
        // whenever the fade block runs.
        int	ImgW = 1, icon = 1, draw_flg = 1, use_flg = 0, pad_flg, alpha, key_zoom, scale = 100, after_scale = 100, pad_scale;
        int	zoom_ofs_x = 0, zoom_ofs_y = 0, menu_ofs_x = 0, menu_stop = 0, ofsX = 100;
        int	no;
        // Holds the two text lines passed to sel_window_draw for the return prompt.
        string[] date_buf = new string[2];

        x = y = 0;

        // Outside phase KEY_DIR_SC_DN, or when the script is not locked and no message is waiting,
        // the lingering-button counter is cleared first. The counter therefore only survives while
        // that phase is locked by a script or message.
        if (app.gamPha != KEY_DIR_SC_DN || (!Scr_lock_chk(app) && app.scr_msg_wait == 0)) rireki_button_draw_cnt = 0;

        // Only the low 7 bits of efe_draw_flg are compared, so the top bit is ignored: 0x8B & 0x7f
        // gives 11 and still hides the overlay.
        if (app.efe_wait_pha != 0 || (app.efe_draw_flg != 0 &&
            ((app.efe_draw_flg & 0x7f) == 11 || (app.efe_draw_flg & 0x7f) == KEY_DIR_SC_UP ||
            (app.efe_draw_flg & 0x7f) == 14 || (app.efe_draw_flg & 0x7f) == KEY_DIR_8)))
            ImgW = 0;
        else if (app.gamPha == KEY_DIR_SC_DN && (app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) != 0)
        {
            // In phase KEY_DIR_SC_DN, once the player's gchr_flg has SYS_KEY_BUTTON_MOVE_END set,
            // both the overlay items and the icons are suppressed.
            ImgW = 0;
            icon = 0;
        }

        // A scr_flg[66] value of 2 or an auto_eve_chk_set_flg of 2 or more hides everything. The
        // exception is when c_menu_return shows KEY_DIR_27 in slot 1 or 3 in slot 0, so those menu
        // buttons stay reachable.
        if (app.scr_flg[66] == 2 || app.auto_eve_chk_set_flg >= 2) {
            if(app.c_menu_return[1] != KEY_DIR_27 && app.c_menu_return[0] != 3) {
                ImgW = 0;
                icon = 0;
            }
        }

        set_key_def(app);

        // Main gate for the cockpit layer. It passes outside the phase, when the script is free
        // and all three air_ship values are zero, when scr_hensu[3] holds one of two values, or
        // while efe_wait_pha is pending.
        if (app.gamPha != KEY_DIR_SC_DN || (!Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.air_ship_addy == 0 && app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0) ||
            (app.scr_hensu[3] == 14 || app.scr_hensu[3] == KEY_DIR_1 || app.efe_wait_pha != 0)) {
            if (shared_data.key_spr_not_draw == 0 && icon != 0) {
                // Every one of these modal states must be zero for the buttons to draw. If any is
                // set the buttons are skipped, but the submarine and world-map prompts further
                // down are still checked.
                if (app.scr_hensu[301] == 0 && app.mnuFlg == 0 && app.heal_auto_pha == 0 && app.libra_mode_flg == 0 &&
                    app.map_trap_menu_flg == 0 && app.air_submarine_pha == 0 && app.world_map_ret_flg == 0 &&
                    app.map_ask_flg == 0 && app.zenmetu_bonus_item_cnt == 0)
                {
                    // A positive syswindow_key_on_wait always passes. Otherwise mask 257 (bits 0
                    // and 8) must be clear, plus one of the KEY_DIR bit tests on sys_window_flg.
                    if(shared_data.syswindow_key_on_wait > 0 ||
                       ((shared_data.sys_window_flg & 257) == 0 &&
                        ((shared_data.sys_window_flg & KEY_DIR_18) == 0 && (shared_data.sys_window_flg & KEY_DIR_2) != 0 ||
                         (shared_data.sys_window_flg & KEY_DIR_ASTER) == 0))){

                        // Touching the analog area cancels the half-wait, so the fade back in
                        // starts at once.
                        if(sys_ana_touch_set_flg != 0 && app.cock_half_wait > 0){ app.cock_half_wait = 0; }

                        // While cock_half_wait is below KEY_DIR_6, alpha steps down 10 per frame
                        // to a floor of KEY_DIR_26. Otherwise it steps up 10 per frame to 100.
                        // scale copies alpha whenever it is moving; once alpha rests at 100, scale
                        // keeps its default of 100.
                        if(app.cock_half_wait < KEY_DIR_6) {
                            if(app.cock_draw_alpha > KEY_DIR_26) app.cock_draw_alpha -= 10;
                            else app.cock_draw_alpha = KEY_DIR_26;
                            scale = app.cock_draw_alpha;
                        } else if(app.cock_draw_alpha != 100) {
                            if(app.cock_draw_alpha < 100) app.cock_draw_alpha += 10;
                            else app.cock_draw_alpha = 100;
                            scale = app.cock_draw_alpha;
                        }

                        // The user size setting is applied as a percentage with truncating integer
                        // division. For example, scale 80 with setting 50 gives 40, and scale 75
                        // with setting 33 gives 24.
                        scale = scale * app.sys_save[KEY_DIR_30] / 100;

                        // Chooses the value passed to SprReqSub in the slot that is 100 elsewhere.
                        // Layout 2 with an analog touch uses 100 - scale, raised to at least
                        // KEY_DIR_6 when sys_ana_touch_set_x is set, so scale 70 gives 30. Layouts
                        // 3 and 4 use 80, and any other layout uses 0.
                        switch(app.sys_save[KEY_DIR_14]) {
                        default: ofsX = 0; break;
                        case 2:
                            if(sys_ana_touch_set_flg != 0) {
                                ofsX = 100 - scale;
                                if(sys_ana_touch_set_x != 0 && ofsX < KEY_DIR_6) ofsX = KEY_DIR_6;
                            }else ofsX = 0;
                            break;
                        case 3: case 4:
                            ofsX = 80;
                            break;
                        }
                        if(ofsX < 0) ofsX = 0;
                        // A zero result, including a negative one clamped to zero just above,
                        // turns the touch analog off through sys_touch_ana_off.
                        if(ofsX == 0) sys_touch_ana_off();

                        // The bottom-right select button appears here only for layouts 0 and 1;
                        // the pad layouts draw their own select button further down.
                        if ((wk = select_btn_typ_get(app)) != 0 && gameLibWork.sys_save[KEY_DIR_14] <= 1) {
                            x = 746 + disp_size_ofs;	y = 468 + screen_ofy;
                            select_btn_draw(app, wk, x, y, scale, -1);
                        }

                        // The pad is drawn only for layouts above 1 with sys_save[KEY_DIR_17]
                        // clear. Layout 2 takes its position from key_disp_ofs[0], layout 3 sits
                        // at the left edge and layout 4 at 628 plus screen_ofx.
                        if(app.sys_save[KEY_DIR_14] > 1 && app.sys_save[KEY_DIR_17] == 0) {
                            x = 50 + shared_data.key_disp_ofs[0].ofsX - disp_size_ofs;
                            y = 390 + shared_data.key_disp_ofs[0].ofsY + screen_ofy;
                            if(gameLibWork.sys_save[KEY_DIR_14] == 3 ||
                                    gameLibWork.sys_save[KEY_DIR_14] == 4) {
                                x = 50 - screen_ofx + menu_ofs_x;
                                if(gameLibWork.sys_save[KEY_DIR_14] == 4) x = 628 + screen_ofx;
                                y = 390 + screen_ofy;
                            }
                            pad_scale = KEY_ALL_WORK_IDX;
                            pad_flg = 0;

                            // A direction arrow and an offset knob are drawn only while analog
                            // input is active and select is not newly pressed.
                            if (sys_ana_touch_set_flg != 0 || shared_data.key_deg != -1) {
                                if ((app.joyNowTrg & _KEY_DIR_SELECT) == 0) {
                                    ww = 40;
                                    // The eight analog_key_dir_flg bit patterns are listed in
                                    // angle order. Matching index wk picks arrow texture
                                    // sel_dir[wk] and angle KEY_DIR_31 * wk. For wk 0 the angle is
                                    // 0, so the knob lands ww = 40 pixels right of the pad centre.
                                    // Sine is subtracted because screen y grows downward.
                                    long[] off_work = new long[]{0x40, 0x41, 0x01, 0x81, 0x80, 0x88, 0x08, 0x48};
                                    int[] 	sel_dir = new int[] {5, 9, 6, 10, 7, 11, 8, KEY_DIR_SC_UP};
                                    for(wk = 0; wk < 8; wk++) {
                                        if(shared_data.analog_key_dir_flg == off_work[wk]) {
                                            int deg = KEY_DIR_31 * wk;
                                            // The pad centre is taken before x and y are reused
                                            // for the knob. Unscaled width times pad_scale/100,
                                            // halved, gives the centre offset.
                                            int center_x = x + Iget_image_width(shared_data.sys_tex_font[2]) * pad_scale / 100 / 2;
                                            int center_y = y + Iget_image_height(shared_data.sys_tex_font[2]) * pad_scale / 100 / 2;
                                            no = sel_dir[wk];
                                            SprReqSub(shared_data.sys_tex_font[no], x, y, -1, -1, -1, -1, 0, 0, pad_scale, pad_scale, 0, -1, 0, ofsX, 100);
                                            // pad_flg is set only when ofsX is positive. With ofsX
                                            // at zero, the block below also draws the base pad
                                            // with a centred knob.
                                            if(ofsX > 0) pad_flg = 1;
                                            x = center_x + (int)(ww * System.Math.Cos(toRadians(deg))) - Iget_image_width(shared_data.sys_tex_font[4]) * pad_scale / 100 / 2;
                                            y = center_y - (int)(ww * System.Math.Sin(toRadians(deg))) - Iget_image_height(shared_data.sys_tex_font[4]) * pad_scale / 100 / 2;
                                            SprReqSub(shared_data.sys_tex_font[4], x, y, -1, -1, -1, -1, 0, 0, pad_scale, pad_scale, 0, -1, 0, ofsX, 100);
                                            break;
                                        }
                                    }
                                }
                            }
                            // When select is newly pressed, layouts 1 and 2 overlay texture 3 at
                            // full value. Both use_flg and pad_flg are set, which keeps the plain
                            // pad from being drawn for layout 2.
                            if((app.joyNowTrg & _KEY_DIR_SELECT) != 0)  {
                                if(gameLibWork.sys_save[KEY_DIR_14] < 3) {
                                    SprReqSub(shared_data.sys_tex_font[3], x, y, -1, -1, -1, -1, 0, 0, pad_scale, pad_scale, 0, -1, 0, 100, 100);
                                }
                                use_flg = 1;
                                pad_flg = 1;
                            }
                            // Draws the resting pad when no arrow claimed pad_flg, and always for
                            // layouts 3 and 4, which take the else path.
                            if(pad_flg == 0 || gameLibWork.sys_save[KEY_DIR_14] > 2)  {
                                if(gameLibWork.sys_save[KEY_DIR_14] < 3) {
                                    SprReqSub(shared_data.sys_tex_font[2], x, y, -1, -1, -1, -1, 0, 0, pad_scale, pad_scale, 0, -1, 0, ofsX, 100);
                                    // Centres the knob on the pad: x + padW*s/200 - knobW*s/200.
                                    // At s = 100, a pad 100 wide and a knob 40 wide give x + 50 -
                                    // 20 = x + 30.
                                    x = x + Iget_image_width(shared_data.sys_tex_font[2]) * pad_scale / 100 / 2 - Iget_image_width(shared_data.sys_tex_font[4]) * pad_scale / 100 / 2;
                                    y = y + Iget_image_height(shared_data.sys_tex_font[2]) * pad_scale / 100 / 2 - Iget_image_height(shared_data.sys_tex_font[4]) * pad_scale / 100 / 2;
                                    SprReqSub(shared_data.sys_tex_font[4], x, y, -1, -1, -1, -1, 0, 0, pad_scale, pad_scale, 0, -1, 0, ofsX, 100);
                                } else {
                                    // Layouts 3 and 4 draw the pad texture at a fixed 100 and
                                    // place their own select button: right for 3, left for 4.
                                    // While use_flg is set they redraw that button with last
                                    // argument 1.
                                    get_sys_image_size(2, 0);
                                    set_key_def(app);
                                    if(pad_flg == 0 || use_flg != 0) {
                                        SprReqSub(shared_data.sys_tex_font[2], x, y, -1, -1, -1, -1, 0, 0, pad_scale, pad_scale, 0, -1, 0, 100, 100);
                                        x = x + Iget_image_width(shared_data.sys_tex_font[2]) * pad_scale / 100 / 2 - Iget_image_width(shared_data.sys_tex_font[4]) * pad_scale / 100 / 2;
                                        y = y + Iget_image_height(shared_data.sys_tex_font[2]) * pad_scale / 100 / 2 - Iget_image_height(shared_data.sys_tex_font[4]) * pad_scale / 100 / 2;
                                        SprReqSub(shared_data.sys_tex_font[4], x, y, -1, -1, -1, -1, 0, 0, pad_scale, pad_scale, 0, -1, 0, ofsX, 100);
                                    }
                                    if(gameLibWork.sys_save[KEY_DIR_14] == 3) {
                                        select_btn_draw(app, 1, 746 + screen_ofx	, 468 + screen_ofy, 100, 0);
                                    } else {
                                        select_btn_draw(app, 1, 88 - screen_ofx, 468 + screen_ofy, 100, 0);
                                    }
                                    if(use_flg != 0) {
                                        if(gameLibWork.sys_save[KEY_DIR_14] == 3) {
                                            select_btn_draw(app, 1,  746 + screen_ofx , 468 + screen_ofy, 100, 1);
                                        } else {
                                            select_btn_draw(app, 1,  88 - screen_ofx  , 468 + screen_ofy, 100, 1);
                                        }
                                    }
                                }
                            }
                        }

                        // Only layout 2 keeps a nonzero ofsX into the draw_flg test below.
                        if(app.sys_save[KEY_DIR_14] != 2) ofsX = 0;

                        // When gchr_rinsetu_idx is not -1, the select button is drawn bottom
                        // right. A touch area is registered 20 pixels further left and up,
                        // enlarged by KEY_DIR_26 on each side.
                        if(gchr_rinsetu_idx != -1) {
                            x = 746 + disp_size_ofs;
                            y = 468 + screen_ofy;
                            select_btn_draw(app, 1, x, y, scale, -1);
                            key_zoom = 100;
                            x = 726 + disp_size_ofs; y += -20;
                            sys_key_req(10, x, y, (get_sys_image_size(0,0)+KEY_DIR_26)*key_zoom/100, (get_sys_image_size(0,1)+KEY_DIR_26)*key_zoom/100, 1, 2);
                        }

                        // Layouts 3 and 4 reset the fade value and
                        // draw the remaining buttons at full scale.
                        if(app.sys_save[KEY_DIR_14] > 2) { app.cock_draw_alpha = 100; scale = 100; }

                        // Pattern 442 sits top left, or is mirrored to the right edge when
                        // sys_save[148] is set. It is dimmed to KEY_DIR_ANA_ALL when crack_flg,
                        // scr_hensu[261] or a false SaveFlag applies, and its touch area is
                        // registered only when it is not dimmed.
                        if(kakin_taiken_flg) {
                            x = 110 - screen_ofx + menu_ofs_x;
                            y = KEY_DIR_30 - screen_ofy;
                            zoom_ofs_x = 0;	alpha = 100;
                            if(app.sys_save[148] != 0) { x = 850 - get_ptn_width(app, 442) + screen_ofx; zoom_ofs_x = KEY_DIR_6; }
                            if(shared_data.crack_flg != 0 || app.scr_hensu[261] != 0 ||
                    								Project3D.FieldManager.SaveFlag != true) {
                                 alpha = KEY_DIR_ANA_ALL;
                            }else {sys_key_req(KEY_DIR_1, x - zoom_ofs_x, y - 10, get_ptn_width(app, 442) + KEY_DIR_6, get_ptn_height(app, 442) + KEY_DIR_6, 1, 2); }
                            zoom_ofs_x = 0;
                            zoom_ofs_y = 0;
                            // While the key is held, the pattern shrinks to KEY_ALL_WORK_IDX
                            // percent and is shifted by half the size lost, keeping it centred. A
                            // width of 100 drawn at 90 gives an offset of 5.
                            if((app.joy & key_idx_flg_tbl[KEY_DIR_1]) != 0)  {
                                after_scale = KEY_ALL_WORK_IDX;
                                wk = get_ptn_width(app, 442);
                                hh = get_ptn_height(app, 442);
                                zoom_ofs_x = (wk - wk * after_scale / 100) / 2;
                                zoom_ofs_y = (hh - hh * after_scale / 100) / 2;
                            }
                            draw_ptn_sub2(app, 442, x + zoom_ofs_x, y + zoom_ofs_y, after_scale, after_scale, 0, scale, alpha, 0, 0, 0, 0, 0, 0);
                        }

                        // draw_flg is cleared while moving, with a nonzero ofsX, or for layouts
                        // 0–1 while touching or walking to a target. The movement case does not
                        // clear it when a menu is open or any listed soft key is held or
                        // triggered; the ofsX case clears it regardless.
                        if(ImgW != 0) {
                            if((app.joy & DEF_KEY_MOVE) != 0  || ofsX != 0 ||
                        (app.sys_save[KEY_DIR_14] <= 1 && (touch_pos_x[0] != -1 || app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1))) {
                                if (app.menu_open_flg == 0 && (app.joy & _KEY_DIR_SOFT1) == 0 && (app.joyTrg & _KEY_DIR_SOFT1) == 0 &&
                                    (app.joy & 512L) == 0 && (app.joyTrg & 512L) == 0 &&
                                    (app.joy & _KEY_DIR_22) == 0 && (app.joyTrg & _KEY_DIR_22) == 0 &&
                                    (app.joy & _KEY_DIR_20) == 0 && (app.joyTrg & _KEY_DIR_20) == 0 &&
                                    (app.joy & _KEY_DIR_23) == 0 && (app.joyTrg & _KEY_DIR_23) == 0 &&
                                    (app.joy & _KEY_DIR_21) == 0 && (app.joyTrg & _KEY_DIR_21) == 0)
                                {
                                    draw_flg = 0;
                                    app.menu_open_flg = 0;
                                }

                                if(ofsX != 0)
                                {
                                    draw_flg = 0;
                                    app.menu_open_flg = 0;
                                }
                            }

                            // short_menu_dis is reset to 4 whenever drawing is blocked, during
                            // gamPha KEY_DIR_20 or with a menu open. Otherwise it counts down one
                            // per frame, so the side buttons return on the fourth qualifying frame
                            // after a reset.
                            if(draw_flg != 0)
                            {
                                if(app.gamPha != KEY_DIR_20 &&
                                   app.mnuFlg == 0)
                                {
                                    if(app.short_menu_dis > 0) app.short_menu_dis--;
                                }
                                else
                                {
                                   app.short_menu_dis = 4;
                                }
                            }
                            else
                            {
                                app.short_menu_dis = 4;
                            }

                            // C# has no octal literals, so 098 is 98 and 010 is 10.
                            // icase_joy_act_req runs even on frames where the item itself is not
                            // drawn.
                            if(app.scr_flg[KEY_DIR_1] == 0 && app.btl_jump == 0 && app.sys_save[KEY_DIR_ALL] != 0) {
                                x = 10 - screen_ofx + menu_ofs_x;
                                y = 098;
                                if(app.sys_save[148] != 0) { x = 872 + screen_ofx; }
                                if(app.short_menu_dis == 0) menu_ckpt_item_draw(app, 2, x, y, 3, 0, KEY_DIR_2);

                                icase_joy_act_req(106, 0);
                            }

                            if(app.short_menu_dis == 0) {
                                x = 10 - screen_ofx + menu_ofs_x;
                                y = 274;
                                if(app.sys_save[148] != 0) { x = 872 + screen_ofx; }

                                after_scale = 100;
                                alpha = 100;
                                zoom_ofs_x = 0; zoom_ofs_y = 0;
                                // Button 615 is dimmed to 60 with one player or fewer, or while
                                // PlayerRopeFlag is true. The press zoom applies only at full
                                // alpha.
                                if(player_num_get(app) <= 1 || Project3D.FieldManager.PlayerRopeFlag==true)alpha = 60;
                                // The zoom uses a fixed 78x89 box. At 110, 78*110/100 = 85 and
                                // (78-85)/2 = -3; 89*110/100 = 97 and (89-97)/2 = -4. The button
                                // therefore grows up and left by 3 and 4 pixels, drawn at
                                // 80*110/100 = 88.
                                if((app.joy & key_idx_flg_tbl[KEY_DIR_3]) != 0 && alpha == 100)  {
                                    after_scale = 110;
                                    wk = 78;	hh = 89;
                                    zoom_ofs_x = (wk - wk * after_scale / 100) / 2;
                                    zoom_ofs_y = (hh - hh * after_scale / 100) / 2;
                                }
                                draw_ptn_sub2(app, 615, x + zoom_ofs_x, y + zoom_ofs_y, 80 * after_scale / 100, 80 * after_scale / 100, 0, scale, alpha, 0, 0, 0, 0, 0, 0);
                                // This touch area is registered even while the button is dimmed.
                                // Button 613 below registers its area only at full alpha.
                                sys_key_req(KEY_DIR_3, x - 14, y - 5, 94, 78, 1, 2);
                            }

                            if(app.short_menu_dis == 0) {
                                x = 10 - screen_ofx + menu_ofs_x;
                                y = 010;
                                if(app.sys_save[148] != 0) { x = 872 + screen_ofx; }

                                after_scale = 100;
                                alpha = 100;
                                zoom_ofs_x = 0; zoom_ofs_y = 0;
                                // Button 613 is dimmed when scr_hensu[SYS_KEY_BUTTON_ON] is set or
                                // SaveFlag is not true.
                                if(app.scr_hensu[SYS_KEY_BUTTON_ON] != 0 || Project3D.FieldManager.SaveFlag!=true) alpha = 60;
                                if((app.joy & key_idx_flg_tbl[KEY_DIR_21]) != 0 && alpha == 100)  {
                                    after_scale = 110;
                                    wk = 78;	hh = 89;
                                    zoom_ofs_x = (wk - wk * after_scale / 100) / 2;
                                    zoom_ofs_y = (hh - hh * after_scale / 100) / 2;
                                }
                                draw_ptn_sub2(app, 613, x + zoom_ofs_x, y + zoom_ofs_y, 80 * after_scale / 100, 80 * after_scale / 100, 0, scale, alpha, 0, 0, 0, 0, 0, 0);
                                if(alpha == 100) sys_key_req(KEY_DIR_21, x - 14, y - 5, 94, 78, 1, 2);
                            }

                            x = 88 - screen_ofx + menu_ofs_x;
                            wk = 174;
                            // The mirrored layout moves the window to the right edge and negates
                            // wk, so the time-limit window sits 174 pixels to its left instead of
                            // its right.
                            if(app.sys_save[148] != 0) { x = 674 + screen_ofx; wk = -wk; }
                            yodomi_win_draw(app, x, 4 - screen_ofy);
                            if(app.scr_hensu[176] != 0) {
                                timelimit_win_draw(app, x + wk, 4 - screen_ofy);
                            }
                        }
                        // menu_stop blocks the menu-return test below from hiding the overlay on
                        // frames where the cockpit buttons drew.
                        if(draw_flg != 0) { menu_stop = 1; }
                    }
                }

                // (selAsk+1)&1 swaps 0 and 1, so the highlighted answer index is the opposite of
                // selAsk.
                if(app.air_submarine_pha == 1) {
                    __setColor(app, 0xffffff);
                    sel_window_draw(app, 0, SYS_KEY_BUTTON_ON, menu_sel_str_tbl[73], menu_sel_ans_str_tbl[73], 2, ((app.selAsk+1)&1), KEY_DIR_5, 1, 0);
                }

                if(app.world_map_ret_flg == 1) {
                    __setColor(app, 0xffffff);
                    // The prompt has one text line plus an empty second line. Setting menu_stop
                    // keeps the bottom menu items allowed while the prompt is up.
                    date_buf[0] = "マップ選択に戻りますか？";
                    date_buf[1] = "";
                    sel_window_draw(app, 0x92, 0x8c, date_buf, ask_str2, 2, app.selAsk, KEY_DIR_4, 0, 0);
                    menu_stop = 1;
                }
            }
        }

        // Without menu_stop, c_menu_return[0] == 2 or c_menu_return[1] == 5 hides the bottom
        // items.
        if(menu_stop == 0) {
            if(app.c_menu_return[0] == 2 || app.c_menu_return[1] == 5)
                ImgW = 0;
        }

        // Bottom menu items need the overlay visible and all three air_ship values zero. They then
        // need the script to be free, or scr_hensu[3] to be neither KEY_DIR_12 nor KEY_DIR_13.
        if(ImgW != 0 && app.air_ship_addy == 0 && app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0) {
            if(!Scr_lock_chk(app) && app.scr_msg_wait == 0 ||
                (app.scr_hensu[3] != KEY_DIR_12 &&
                  app.scr_hensu[3] != KEY_DIR_13))
            {
                // The x position sys_save[149]*864 puts the item at 0 for value 0 and at 864 for
                // value 1.
                y = 542;
                switch (mode)
                {
                    default:
                        // Outside gamPha KEY_DIR_20, or with a menu open, items are drawn with the
                        // first argument set. Otherwise the same codes use the second set, which
                        // passes 0 as the fourth argument.
                        if(app.c_menu_return[0] != 0)
                        {
                            if(app.gamPha != KEY_DIR_20 ||
                               app.mnuFlg != 0)
                            {
                                if(app.c_menu_return[0] == 3)
                                {
                                    rireki_button_draw_cnt = 0;
                                    menu_ckpt_item_draw(app, 0, app.sys_save[149]*864, y, 2, 0, 8);
                                }
                                else if(app.c_menu_return[0] == 2 && twitter_req_stat == 0) {
                                    x = 10 - screen_ofx + menu_ofs_x;
                                    y = 186;
                                    if(app.sys_save[148] != 0) { x = 872 + screen_ofx; }
                                    if(app.short_menu_dis == 0) menu_ckpt_item_draw(app, 1, x, y, 2, 0, 8);
                                }
                                else if(app.c_menu_return[0] == 4)
                                {
                                    menu_ckpt_item_draw(app, 0, app.sys_save[149]*864, y, 0, 0, 8);
                                }
                                else if(app.c_menu_return[0] == 9)
                                {
                                    menu_ckpt_item_draw(app, 3, app.sys_save[149]*864, y, 2, 0, 8);
                                }
                                else if(app.c_menu_return[0] == KEY_DIR_3)
                                {
                                    // double_touch_init is called only while double_touch_chk_flg
                                    // is false, then the skip hint is drawn each frame.
                                    if(double_touch_chk_flg == false) double_touch_init(true);
                                    __setColor(app, 0xffffff);
                                    _drawString("ダブルタップでスキップ", 340, 6 - screen_ofy);
                                }

                            }
                            else if(app.c_menu_return[0] == 3)
                            {
                                rireki_button_draw_cnt = 0;
                                menu_ckpt_item_draw(app, 0, app.sys_save[149]*864, y, 0, 0, 8);
                            }
                            else if(app.c_menu_return[0] == 2)
                            {
                                rireki_button_draw_cnt = 0;
                                if(app.short_menu_dis == 0) menu_ckpt_item_draw(app, 1, 10 - screen_ofx, 4 - screen_ofy, 0, 0, 8);
                            }
                            else if(app.c_menu_return[0] == 4)
                            {
                                rireki_button_draw_cnt = 0;
                                menu_ckpt_item_draw(app, 0, app.sys_save[149]*864, y, 0, 0, 8);
                            }
                        }
                        if(app.c_menu_return[1] != 0)
                        {
                            if(app.c_menu_return[1] == KEY_DIR_27)
                            {
                                rireki_flg = 1;
                                // The button shows when enabled with no top message and either
                                // rireki_enable_flg >= 3 or pending messages, or whenever
                                // scr_flg[180] is set. Each draw reloads the lingering counter.
                                if((app.rireki_enable != 0 && app.top_msg_flg == 0 &&
                                   (rireki_enable_flg >= 3 || app.top_msg_tbl_cnt > 0 || app.scr_msg_wait_time > 0)) ||
                                   app.scr_flg[180] != 0)
                                {
                                    rireki_button_draw_cnt = KEY_DIR_ANA_ALL;
                                    menu_ckpt_item_draw(app, 5, 0, KEY_DIR_2, 3, 0, 9);
                                }
                            }
                            else if(app.c_menu_return[1] == 6)
                            {
                                menu_ckpt_item_draw(app, 7, 685, KEY_DIR_4, 3, 0, 9);
                            }
                            else if(app.c_menu_return[1] == KEY_DIR_2)
                            {
                                rireki_button_draw_cnt = 0;
                                menu_ckpt_item_draw(app, 0, 685, KEY_DIR_4, 3, 0, 9);
                            }
                        }
                        break;
                    case 1:
                        if(app.c_menu_return[0] != 0)
                        {
                            if(app.c_menu_return[0] == 3)
                            {
                                rireki_button_draw_cnt = 0;
                                menu_ckpt_item_draw(app, 0, app.sys_save[149]*864, 542, 2, 0, 8);
                            }
                        }
                        break;
                }
            }
        }

        // The countdown is decremented before drawing, so a counter of 1 still draws once more.
        // Any user input count clears it at once. Otherwise the button is redrawn with last
        // argument 0 only on frames where the KEY_DIR_27 branch did not run and the message
        // conditions still hold.
        if(rireki_button_draw_cnt > 0)
        {
            rireki_button_draw_cnt--;
            if(app.uin_cnt_copy != 0 || app.uin_cnt != 0)
            {
                rireki_button_draw_cnt = 0;
            }
            else if(rireki_flg == 0)
            {
                if(rireki_enable_flg >= 3 || app.top_msg_tbl_cnt > 0 || app.scr_msg_wait_time > 0)
                {
                    if(app.top_msg_flg == 0)
                        menu_ckpt_item_draw(app, 5, 0, KEY_DIR_2, 3, 0, 0);

                }
            }
        }

        // Cleared at the end of every call, so each frame starts from a zero menu_ret_posy_ofs.
        app.menu_ret_posy_ofs = 0;
    }

    /// <summary>
    /// Builds the number from the least significant digit, inserting num_str_large glyphs at the
    /// front. zketa pads with zero glyphs to at least zketa digits: 7 with zketa 3 gives glyphs
    /// 0,0,7, while 1234 with zketa 2 keeps all four. The do-while emits one glyph for 0, and
    /// negatives get a full-width minus after padding.
    /// </summary>
    private string get_str_large_num(GameLib app, int data, int zketa)
    {
        var len = 0;
        var sb = new StringBuilder();

        if(data < 0) { len = 1;	data *= -1; }

        do {
            var n = data % 10; data /= 10;
            sb.Insert(0, num_str_large[n]);
            if (zketa != 0) --zketa;
        }
        while(data != 0 || zketa != 0);

        if(len != 0) sb.Insert(0, "－");

        return sb.ToString();
    }

    /// <summary>
    /// Same digit loop as the large version but with ASCII digits and "-". -5 with zketa 2 yields
    /// "-05".
    /// </summary>
    private string get_str_small_num(GameLib app, int data, int zketa)
    {
        int i, j = 0;
        var sb = new StringBuilder();

        if(data < 0) {
            j = 1;
            data *= -1;
        }
        do {
            i = data % 10;	data /= 10;
            sb.Insert(0, "" + i);
            if(zketa != 0) zketa--;
        }
        while(data != 0 || zketa != 0);

        if(j != 0) sb.Insert(0, "-");

        return sb.ToString();
    }

    /// <summary>
    /// Long variant with the same padding rule and no minus sign; n indexes num_str_large directly.
    /// </summary>
    private string get_str_large_numL(GameLib app, long data, int zketa)
    {
        long n;
        StringBuilder sb = new StringBuilder();

        do {
            n = data % 10;  data /= 10;
            sb.Insert(0, num_str_large[n]);
            if (zketa != 0) zketa--;
        }
        while(data != 0 || zketa != 0);

        return sb.ToString();
    }

    /// <summary>
    /// Returns the decimal digit count for 0 to 99999. The loop stops before the last table entry,
    /// so 100000 and anything larger return 6, and any negative value returns 1.
    /// </summary>
    private int get_num_keta(GameLib app, int data)
    {
        int[] 	num = new int[] {9, 99, 999, 9999, 99999, 999999};
        int		i;
        for(i = 0; i < num.Length - 1; i++) {
            if(data <= num[i]) {
            break;
            }
        }
        return i + 1;
    }

	// キー入力で設定したキーを凹ませる
    private int get_tap_icon_scale(GameLib app, int scale, int key_req)	// キーの凹みを考慮する
    {
        // Scale drops to 80% only while key bit key_req is held in joy but is not a fresh trigger
        // in joyTrg, so the first frame of a press is not dented. 100 becomes 80 and 55 becomes
        // 44. key_req 0 disables the check.
        if (key_req != 0 &&
            ((app.joyTrg & (1L << key_req)) == 0 && 				// トリガーでないか
             (app.joy & (1L << key_req)) != 0))					// キーオンかを確認判定
        {
            scale = scale * 80 / 100;
        }
        return scale;
    }

    // 押したデザイン描画時にキーをずらす
    private void set_ptn_zoom_ofs(GameLib app, int ptn, int def_scale, int after_scale)
    {
        // Both offsets are reset first, so callers read zero whenever the scales are equal.
        app.zoom_ofs[0] = 0;
        app.zoom_ofs[1] = 0;
        if (def_scale != after_scale) {
            int wk = get_ptn_width(app, ptn);
            int hh = get_ptn_height(app, ptn);
            // Each offset is half the size difference, positive when the pattern shrinks. Width
            // 100 going from 100 to 80 gives (100-80)/2 = 10, keeping the pressed pattern centred.
            app.zoom_ofs[0] = (wk * def_scale / 100 - wk * after_scale / 100) / 2;
            app.zoom_ofs[1] = (hh * def_scale / 100 - hh * after_scale / 100) / 2;
        }
    }
}
