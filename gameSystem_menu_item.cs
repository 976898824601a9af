/*
 * Runs the item menu: menu_item_init builds the first tab's list and registers the control, draw
 * and return trio with add_menu, after which menu_item_ctrl and menu_item_draw run each frame over
 * the same fields of app. The control side turns touch shortcuts, buttons and flicks into tab
 * changes, cursor moves within a page that starts at itemIdxSta, item use in the field or in
 * battle, and marking weapons for discard. Every tab change must call item_list_make before the
 * cursor or the drawing reads have_item_list. A set bit 27 in mnuFlg puts both sides into the
 * discard confirmation, with genCnt 0 for the question and 1 for the result. menu_item_use applies
 * a healing item to one party member, and menu_item_warp_init pushes a destination menu for a warp
 * item.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using UnityEngine.UI;

public partial class gameSystem
{
    // item_list_make group of item tabs 0-4 (shortcut keys 14-18): items, weapons, equipment, aces, items 400 on
    private int[] item_grp_tbl = new int[]{ 0, 1, 2, 4, 5 };

    // アイテムメニュー[コントロール
    void menu_item_ctrl( GameLib app ) {
        int			i;
        // lim_idx carries a touch result: 1 acts like the select key on the current row or answer,
        // and 2 asks to discard. save_btm_dpt is reused as scratch: first the start of the last
        // page, then a saved battle phase, then a saved cursor index.
        int			lim_idx = 0, page_move_flg=0, jump_flg = 0, menu_bar_h=80, mouse_high = 8, save_btm_dpt, gene_pp = 1;


        // Weapon rows are taller, so a page holds 6 entries instead of 8, and gene_pp 2 goes to
        // the page helpers.
        if(app.selGrp == 1) {			// 武器の場合
            mouse_high = 6;
            gene_pp = 2;
        }
        // In battle the list sits 80 pixels lower and loses 2 rows per page, so the weapons tab
        // shows 4 and the others 6.
        if(app.battle_flg) {
            mouse_high -= 2;
            menu_bar_h += 80;
        }
        // While this bit is set, no other input reaches the menu, because both branches below
        // return.
        if((app.mnuFlg & 134217728) != 0) {			// 「よろしいですか」ウィンドウ中
            if(app.genCnt == 0) {										// はい・いいえ 表示中
                // Touch on the two answer buttons counts only while no bit of 1225 is held in
                // joyCnt. Tapping the answer that is already chosen, or any answer in touch mode,
                // sets lim_idx so it is confirmed this frame.
                if((app.joyCnt & 1225L) == 0 &&
                   (app.joyTrg & 49152L) != 0) {
                    i = get_sc_key_idx(app.joyTrg & 49152L);
                    
                    if(app.selAsk != i) {
                        app.selAsk = (short)i;
                        if(touch_mode == 0) {
                            snd_req_sub(app, KEY_DIR_10, 1);
                        } else {
                            lim_idx = 1;
                        }
                    } else {
                        lim_idx = 1;
                    }
                }
                if((app.joyTrg & _KEY_DIR_SELECT) != 0 || lim_idx != 0) {
                    snd_req_sub(app, KEY_DIR_11, 1);
                    // selAsk 1 is the first answer, which deletes every weapon whose
                    // shop_price_list mark is nonzero.
                    if(app.selAsk == 1) {			// 「はい」
                        app.genCnt = 1;
                        // 武器商会のアイテムを掃除
                        for(i = 0; i < app.have_item_list_max; i++) {
                            if(app.shop_price_list[i] != 0) {
                                // Each marked entry's shop_item_list value goes to
                                // del_have_wep_item_list with mode 0, and then one call with -1
                                // and mode 1 follows.
                                del_have_wep_item_list(app, app.shop_item_list[i], 0);
                            }
                        }
                        del_have_wep_item_list(app, -1, 1);
                        // 捨てたアイテムを持ち物から削除
                        app.have_item_list_max = 0;
                        // Rebuilds the weapon list from the 150 slots scr_hensu[1740..1889], where
                        // -1 means empty. shop_item_list keeps slot numbers, is sorted, and
                        // have_item_list gets each slot's low byte plus 100. Every mark is
                        // cleared.
                        for(i = 0; i < 150; i++) {
                            if(app.scr_hensu[1740 + i] != -1)
                                app.shop_item_list[app.have_item_list_max++] = (short)i;
                        }
                        wep_sort_list(app, app.shop_item_list, 0, app.have_item_list_max);		// ソート
                        for(i = 0; i < app.have_item_list_max; i++) {
                            app.have_item_list[i] = (short)((int)(app.scr_hensu[1740 + app.shop_item_list[i]] & 0xff) + 100);
                            app.shop_price_list[i] = 0;
                        }													// 武器リストを更新
                        // Keeps the page start inside the shorter list. Example: with itemIdxSta
                        // 12 and 13 items it stays 12. With 12 items, 12 / 6 * 6 is 12, which
                        // equals the count, so the start drops to 6 and the cursor moves back one.
                        if(app.have_item_list_max <= 6) {		//カーソル控え｢itemSta｣を座標初期化
                            app.itemIdxSta = 0;
                        }
                        else if(app.itemIdxSta + 6 > app.have_item_list_max) {
                            app.itemIdxSta = (app.have_item_list_max / 6) * 6;
                            if(app.itemIdxSta == app.have_item_list_max) {
                                app.itemIdxSta = (short)(app.itemIdxSta - 6);
                                app.itemIdx--;
                            }
                        }
                        // Pulls the cursor onto the last entry. An empty list leaves itemIdx
                        // unchanged.
                        while(app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max) {
                            app.itemIdx--;
                        }
                    } else {									// 「いいえ」
                        // The second answer only closes the question. Nothing is deleted and the
                        // marks stay set.
                        app.mnuFlg &= (~134217728);
                        app.use_item_num = -1;
                    }
                } else if((app.joyTrg & 9L) != 0) {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    app.selAsk = (short)((app.selAsk + 1) & 1);
                }
                return;
            } else {									// 「捨てました」表示中
                // 「ＯＫ」実行
                if((app.joyTrg & 17408L) != 0) {
                    snd_req_sub(app, KEY_DIR_11, 1);
                    app.mnuFlg &= (~134217728);
                    app.use_item_num = -1;
                    app.genCnt = 0;
                    // メニューに戻る
                    if(app.have_item_list_max <= 0) {
                        app.selSys = 0;
                        sel_ctrl_init(app, 1, app.selGrp, 6);
                    }
                }
                return;
            }
        }
        // 268435584 is bits 7 and 28. The use paths below set one of them, so list input pauses
        // until that dialog clears the bit.
        if((app.mnuFlg & 268435584) == 0 && app.item_chg_flg == 0) {
            // Touch shortcuts count only while no bit of 1225 is held and the tab strip is not
            // sliding (menu_pos_add_x 0).
            if((app.joyCnt & 1225L) == 0 && app.menu_pos_add_x == 0) {
                if((app.joyTrg & 507904L) != 0) {
                    
                    // Mask 507904 covers bits 14 to 18, which the draw method registers as tab i =
                    // key 14 + i, so i is the touched tab number.
                    i = get_sc_key_idx(app.joyTrg & 507904L);
                    if(app.selGrp != i) {
                        snd_req_sub(app, KEY_DIR_11, 1);
                        app.selGrp = (short)i;			//  アイテムグループ番号を現在のカーソルの位置に変更
                        // A touched tab gets its list rebuilt and focus goes straight to the list
                        // (selSys 1). The weapons tab gets item_dust_flg 1, which shows the
                        // discard button.
                        app.itemIdx = app.itemIdxSta = 0;
                        item_list_make(app, item_grp_tbl[app.selGrp]);			// 持ち物リスト作成
                        sel_ctrl_init(app, 1, app.selGrp, 5);
                        app.selSys = 1;
                        //アイテム捨てを行動を初期化する
                        app.item_dust_flg = 0;
                        if(app.selGrp == 1) {
                            app.item_dust_flg = 1;
                        }
                    }
                    // jump_flg keeps the rest of this frame from acting on the list that was just
                    // rebuilt.
                    jump_flg = 1;
                } else if((app.joyTrg & 133693440L) != 0) {
                    
                    // Mask 133693440 covers bits 19 to 26, the item-row shortcuts. The -5 turns
                    // the shortcut index into an offset on the current page, which itemIdxSta
                    // makes absolute.
                    i = get_sc_key_idx(app.joyTrg & 133693440L) - 5 + app.itemIdxSta;
                    // Tapping a new row only moves the cursor. Tapping the row already under the
                    // cursor sets lim_idx 1 and uses it, except when focus was on the tabs, where
                    // the first tap only moves focus.
                    if(app.itemIdx != i) {
                        snd_req_sub(app, KEY_DIR_10, 1);
                        app.itemIdx = i;
                    } else {
                        lim_idx = 1;
                    }
                    if(app.selSys == 0) {
                        lim_idx = 0;
                    }
                    app.selSys = 1;
                } else if((app.joyTrg & 134217728L) != 0 || (app.selGrp == 1 && Input_GetButtonDown(DS3.B))) {
                    lim_idx = 2;
                }
            }
			
            
			
			// L1 and R1 cycle the tabs and wrap: L1 on tab 0 goes to selMax - 1, and R1 on the
			// last tab goes to 0. This is skipped in battle, on a touch result, on the select key
			// and while tabs slide.
			if(lim_idx == 0 && !app.battle_flg && (app.joyTrg & _KEY_DIR_SELECT) == 0 &&
               app.menu_pos_add_x == 0) {								// タブが動いている最中は反応しない
                i = app.selGrp;
                if(Input_GetButtonDown(DS3.L1)) {
                    app.selGrp--;
                    if(app.selGrp < 0)
                        app.selGrp += (short)app.selMax;
                } else if(Input_GetButtonDown(DS3.R1)) {
                    app.selGrp++;
                    if(app.selGrp >= app.selMax)
                        app.selGrp = 0;
                }
                // Resets the tab exactly as the touch path does, including the discard-button flag
                // for tab 1.
                if(i != app.selGrp) {
                    snd_req_sub(app, KEY_DIR_10, 1);

                    app.itemIdx = app.itemIdxSta = 0;
                    item_list_make( app, item_grp_tbl[ app.selGrp ] );			// 持ち物リスト作成
                    sel_ctrl_init( app, 1, app.selGrp, 5 );
                    app.selSys = 1;
                    //アイテム捨てを行動を初期化する
                    app.item_dust_flg = 0;
                    if( app.selGrp == 1 ) {
                        app.item_dust_flg = 1;
                    }
                    jump_flg = 1;
                }
            }
            if( jump_flg == 0 ) 
			{

                // selSys 0 means the tab row has focus. sel_ctrl returns the highlighted tab, and
                // moving it rebuilds the list while focus stays on the tabs. The select key then
                // moves focus into the list.
                if( app.selSys == 0 && app.menu_pos_add_x == 0 ) 
				{									// メニュー操作
                    i = sel_ctrl( app );
                    if( i != app.selGrp ) 
					{
                        app.selGrp = (short)i;			//  アイテムグループ番号を現在のカーソルの位置に変更
                        app.	itemIdx = app.itemIdxSta = 0;
                        item_list_make( app, item_grp_tbl[ app.selGrp ] );			// 持ち物リスト作成
                        //アイテム捨てを行動を初期化する
                        app.item_dust_flg = 0;
                        if( app.selGrp == 1 ) 
						{
                            app.item_dust_flg = 1;
                        }
                    } else if( (app.joyTrg & _KEY_DIR_SELECT) != 0 ) 
					{
						snd_req_sub(app, KEY_DIR_11, 1);
                        app.selSys = 1;
                        app.selGrp = (short)i;			//  アイテムグループ番号を現在のカーソルの位置に変更
                        app.itemIdx = app.itemIdxSta = 0;
                    }
                } else 
				{										// アイテム操作
                    // Start of the last page. Example: 20 items at 8 per page give 16. With 16
                    // items, 16 equals the count, so the start becomes 8.
                    save_btm_dpt = (app.have_item_list_max / mouse_high) * mouse_high;
                    if(save_btm_dpt == app.have_item_list_max) {
                        save_btm_dpt -= mouse_high;
                    }
                    // menu_flick_chk reports a flick edge, with 2 for left and 3 for right.
                    // Without one, the page indicator is tested with ceil(count / per page) pages,
                    // where a result above 0 is the touched page index plus 1.
                    page_move_flg = menu_flick_chk(app, app.itemIdxSta, save_btm_dpt);
                    if(page_move_flg == 0) {
                        page_move_flg = page_window_touch_ctrl(app, 480, menu_bar_h + 78 - 2, KEY_DIR_10, KEY_DIR_26,
                                                               (app.have_item_list_max + mouse_high -  1) / mouse_high, (app.itemIdxSta / mouse_high), gene_pp);
                        if(page_move_flg > 0) {
                            page_window_touch_jump_set(app, page_move_flg - 1, app.itemIdxSta, mouse_high, gene_pp);
                        }
                    } else if(page_move_flg == 2) {		// 左側がタッチされた
                        // A left-edge touch jumps to the first page and a right-edge touch jumps
                        // to the last page.
                        menu_flick_set(app, 0, app.itemIdxSta, mouse_high, 0x01, 1);
                    } else if(page_move_flg == 3) {	// 右側がタッチされた
                        menu_flick_set(app, save_btm_dpt / mouse_high, app.itemIdxSta, mouse_high, 0x01, 1);
                    }
                    // Item actions and cursor keys are ignored in any frame that changes the page.
                    if(page_move_flg == 0) {
                        // && binds before ||, so this runs on the select key outside discard mode
                        // 2, or on a tap of the current row. Such a tap also drops mode 2 back to
                        // 1.
                        if(app.item_dust_flg != 2 && (app.joyTrg & _KEY_DIR_SELECT) != 0 || lim_idx == 1) {
                            if(app.item_dust_flg >= 2)
                                app.item_dust_flg = 1;
                            if(app.have_item_list_max > 0) {
                                // In the items tab, column 2 of item_dat_tbl holds the item's
                                // effect type and decides where the use goes.
                                if(app.selGrp == 0) {
                                    app.joy_wait = 3;
                                    // In battle, effect type KEY_DIR_19 passes only when
                                    // living_chr_get plus jyogai_chk differs from btl_ply_max. The
                                    // other types pass, and then exp_up_item_use_chk must return
                                    // nonzero.
                                    if(app.battle_flg) {
                                        if(item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] !=  KEY_DIR_19 || item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] ==  KEY_DIR_31 ||
                                            item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] ==  79 || living_chr_get(app, 0) + jyogai_chk(app, 0) != app.btl_ply_max) {
                                            if(exp_up_item_use_chk(app, (int)app.have_item_list[(int)app.itemIdx]) != 0) {
                                                // Pushes the current battle phase onto ret_btl_pha
                                                // so the battle can come back to it, saves the
                                                // cursor in itemIdxKeep, and moves to phase 6 with
                                                // item command 3.
                                                save_btm_dpt = app.btl_pha;
                                                app.btl_pha = 6;
                                                app.btl_com_dat = 3;		// アイテムコマンド設定
                                                app.tag_set_flg = false;
                                                app.not_flip_cnt = 1;
                                                app.itemIdxKeep = app.itemIdx;
                                                app.itemIdxStaKeep = app.itemIdxSta;
                                                // Area-effect items take phase 7 and set skillIdxSta
                                                // from effect column 4. Others target a single unit
                                                // through fast_tag_set_sub mode 0 and reset the
                                                // alpha positions.
                                                if(item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == KEY_DIR_21) {
                                                    app.area_check = 0;
                                                    app.btl_pha = 7;		// エリア魔法実行チェック中
                                                    app.skillIdxSta = item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][4];
                                                    fast_tag_set_sub(app, 1, 0, item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][1]);
                                                } else {
                                                    fast_tag_set_sub(app, 0, 0, item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][1]);
                                                    btl_alpha_pos_reset(app);
                                                }
                                                // Records whether the key, rather than a touch, made
                                                // the choice.
                                                if((app.joyTrg & _KEY_DIR_SELECT) != 0) {
                                                    app.tap_key_select = true;
                                                }
                                                snd_req_sub(app, KEY_DIR_11, 1);
                                                app.ret_btl_pha[app.ret_btl_pha_idx++] = save_btm_dpt;
                                            }
                                        }
                                    } else if(item_get(app, (int)app.have_item_list[(int)app.itemIdx]) != 0 && (item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][0] & KEY_DIR_2) != 0) {
                                        snd_req_sub(app, KEY_DIR_11, 1);
                                        app.sftKeyChg2 = 0;			// メニュー側のsftKeyChgを使用するため、一時お預け
                                        app.max_use_flg = 0;
                                        // The effect types in this list open a plain yes/no
                                        // (item_use_mode 2, mnuFlg bit 7) instead of a
                                        // party-member choice.
                                        if(item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == KEY_DIR_30 || item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == KEY_DIR_MENU ||
                                           item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == KEY_DIR_ASTER || (item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] >= 7  && item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] <= 11) || 
                                           (item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] >= KEY_DIR_10 && item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] <= KEY_DIR_11) || item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] ==  KEY_DIR_31 ||
                                           item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] ==  79 || item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] ==  68 || 
                                           item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] ==  73 || item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] ==  85) {
                                            // Some of those types are refused with a dialog:
                                            // KEY_DIR_MENU when map_escape_tbl of map
                                            // scr_hensu[260] is negative or scr_hensu[264] is set,
                                            // KEY_DIR_ASTER when scr_hensu[1089] is set, and
                                            // KEY_DIR_30 when scr_flg[183] is set.
                                            if(	(item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == KEY_DIR_MENU && (map_escape_tbl[(int)app.scr_hensu[260]][0] < 0 || app.scr_hensu[264] != 0)) ||
                                               (item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == KEY_DIR_ASTER && app.scr_hensu[1089] != 0) || (item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == KEY_DIR_30 && app.scr_flg[183] != 0)) {

                                                app.sftKeyChg = 0;
                                                app.dialogFlg = 2;
                                                dialog(app, "使用できませんでした｡");
                                            } else if(item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == 85 && GetBoardNum(app) >= 19602) {
                                                app.sftKeyChg = 0;
                                                app.dialogFlg = 2;
                                                app.diaSubStr = "使用できません！";
                                                dialog(app, "成長盤が持ちきれないので");
                                            } else {
                                                app.item_use_mode = 2;
                                                app.selUse = 0;
                                                sel_ctrl_init(app, 0, app.selUse, 2);		//はい・いいえ
                                                app.mnuFlg |= 128;
                                                // max_use_flg 1 marks the types up to KEY_DIR_11,
                                                // where using the item more than once is allowed.
                                                if(item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] <= KEY_DIR_11) {
                                                    app.max_use_flg = 1;
                                                }
                                            }
                                        } else if(item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == KEY_DIR_MOVE) {
                                            // A warp item opens only when
                                            // scr_hensu[SYS_KEY_BUTTON_ON] is 0 and scr_hensu[299]
                                            // is not positive. It sets bit 20 and pushes the
                                            // destination menu with this file's draw method.
                                            if(app.scr_hensu[SYS_KEY_BUTTON_ON] == 0 && app.scr_hensu[299] <= 0) {
                                                app.mnuFlg |= 1048576;
                                                menu_item_warp_init(app, new Delegate(menu_item_draw));
                                                app.item_use_mode = 1;
                                            } else {
                                                app.sftKeyChg = 0;
                                                app.dialogFlg = 2;
                                                dialog(app, "使用できませんでした｡");
                                            }
                                        } else {
                                            // The remaining types pick a party member from
                                            // player_max entries. Type 76 waits under bit 28
                                            // instead of bit 7, and both bits stop list input
                                            // through the mask 268435584.
                                            app.item_use_mode = 1;
                                            app.selUse = 0;
                                            sel_ctrl_init(app, 1, app.selUse, app.player_max);		//はい・いいえ
                                            if(item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == 76) {			// シンボルチャージ
                                                app.mnuFlg |= 268435456;
                                            } else {
                                                app.mnuFlg |= 128;
                                            }
                                            if((item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] <= KEY_DIR_11 && item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] !=  KEY_DIR_5)
                                               || (item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] >= KEY_DIR_23 && item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] <= KEY_DIR_28)
                                               || (item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] >= 72  && item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] <= 75)
                                               || item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] ==  KEY_DIR_29 || item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] ==  77 || item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] ==  80 || item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] ==  81) {
                                                app.max_use_flg = 1;
                                            }
                                        }
                                        // All field branches that passed the held-and-usable check
                                        // reach this, including ones that only showed a refusal
                                        // dialog.
                                        app.use_item_num = (short)app.have_item_list[(int)app.itemIdx];
                                        app.use_item_wait_cnt = 0;
                                        app.last_cur_col = app.cur_col;
                                        app.max_use_mode = 0;
                                    }
                                } else if(app.selGrp == 1) {
                                    // 捨てる武器を選択
                                    snd_req_sub(app, KEY_DIR_11, 1);
                                    // A weapon with the USER_KEY_BUTTON_MAX flag in column 0
                                    // cannot be marked. Otherwise weapon parameter 14 of the
                                    // slot's second byte (bits 8 to 15) must be 0.
                                    if((item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][0] & USER_KEY_BUTTON_MAX) != 0) {
                                        app.sftKeyChg = 0;
                                        app.dialogFlg = 2;
                                        dialog(app, "このアイテムは捨てられません｡");

                                    } else if(get_wep_param(app, (short)((app.scr_hensu[1740 + app.shop_item_list[app.itemIdx]] >> 8) & 0xff), 14) == 0) {
                                        // (mark + 1) & 1 toggles the discard mark between 0 and 1.
                                        app.shop_price_list[app.itemIdx] = (short)((app.shop_price_list[app.itemIdx] + 1) & 1);
                                    }
                                }
                            }
                        } else {
                            // In the weapons list, the discard button (mode 2 plus select) or
                            // lim_idx 2 opens the confirmation, but only if at least one entry is
                            // marked.
                            if(app.selGrp == 1 && app.selSys == 1 && app.have_item_list_max > 0) {		// 武器画面
                                if(((app.item_dust_flg == 2 && (app.joyTrg & _KEY_DIR_SELECT) != 0 || lim_idx == 2))) {
                                    save_btm_dpt = 0;
                                    // Finds the first marked weapon. If the search runs past the
                                    // end, nothing is marked and the request is dropped.
                                    while(save_btm_dpt < app.have_item_list_max) {
                                        if(app.shop_price_list[save_btm_dpt] != 0)
                                            break;
                                        save_btm_dpt++;
                                    }
                                    if(save_btm_dpt < app.have_item_list_max) {
                                        snd_req_sub(app, KEY_DIR_11, 1);
                                        app.mnuFlg |= 134217728;		// 捨てるフラグ
                                        app.use_item_num = (short)app.have_item_list[(int)app.itemIdx];
                                        app.selAsk = 0;
                                    }
                                    // The jump skips cursor movement for this frame, so the press
                                    // cannot also move the cursor.
                                    goto menu_item_ctrl_06;
                                } 
                            }

                            // The cursor before movement is kept, both to detect a blocked move
                            // and to decide whether to play the move sound.
                            save_btm_dpt = app.itemIdx;
                            if(app.item_dust_flg != 2) {
                                item_csr_ctrl3( app, mouse_high / 2, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta );
                            }
                            // When item_csr_ctrl3 did not move the cursor, a held joyCnt bit 0 or
                            // bit 3 jumps within the page instead.
                            if(save_btm_dpt == app.itemIdx) {
                                if((app.joyCnt & 1L) != 0) {
                                    // Jumps to the last row of the page in the same column, then
                                    // steps back 2 at a time while past the end. Example: 5 items,
                                    // index 1, 8 per page gives 7, then 5, then 3.
                                    app.itemIdx = app.itemIdxSta + mouse_high - 2 + app.itemIdx % 2;
                                    while(app.itemIdx >= app.have_item_list_max) {
                                        app.itemIdx -= 2;
                                    }
                                    if(app.itemIdx < 0) {
                                        app.itemIdx += 2;
                                    }
                                } else if((app.joyCnt & 8L) != 0) {
                                        // Goes to the first row of the page in the cursor's
                                        // column: itemIdxSta plus itemIdx % 2.
                                        app.itemIdx = app.itemIdxSta + app.itemIdx % 2;
                                }
                                if(save_btm_dpt != app.itemIdx) {
                                    snd_req_sub(app, KEY_DIR_10, 1);
                                }
                            }
                        }
                    }
                // save_btm_dpt keeps the page start from before the flick, so the cursor can
                // follow the page.
                menu_item_ctrl_06:
                    save_btm_dpt = app.itemIdxSta;
                    // フリック
                    page_move_flg = menu_flick_ctrl(app, ref app.itemIdxSta, mouse_high);
                    if( page_move_flg != 0 ) 
					{
                        // A pending jump target, set by page_window_touch_jump_set or
                        // menu_flick_set, places both the page start and the cursor, and is then
                        // cleared to -1.
                        if(app.menu_flick_jump_idx >= 0) {
                            app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
                            if(app.menu_flick_jump_csr >= 0) {
                                app.itemIdx = app.menu_flick_jump_csr;
                            }
                            app.menu_flick_jump_idx = -1;
                            app.menu_flick_jump_csr = -1;
                        } else {
                            // Otherwise the cursor shifts by the page's move. Example: a page from
                            // 0 to 8 with the cursor on 3 gives 11, and with 10 items the clamp
                            // below makes it 9.
                            app.itemIdx += app.itemIdxSta - save_btm_dpt;
                        }
                        if( app.itemIdx >= app.have_item_list_max ) {
                            app.itemIdx = app.have_item_list_max - 1;
                        }
                    }
                }
            }
        }
    }

    // アイテムメニュー[初期化: the tabs' focus on the item tab
    void menu_item_init( GameLib app ) {
        // Opens on tab 0 with focus on the tab row and no discard or swap state. The list is built
        // before sel_ctrl_init, and the flick and page helpers are reset before add_menu registers
        // the ctrl, draw and return methods.
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.selGrp = 0;
        app.selSys = 0;
        app.itemIdx = app.itemIdxSta = 0;
        app.item_dust_flg = 0;
        app.item_chg_flg = 0;
        app.menu_title = "アイテム";
        item_list_make(app, item_grp_tbl[app.selGrp]);
        sel_ctrl_init(app, 1, app.selGrp, 5);
        menu_flick_init(app);
        page_window_touch_init(app);
        add_menu(new Delegate(menu_item_ctrl), new Delegate(menu_item_draw), new Delegate(menu_item_ret));
    }

    // Uses the item use_item_num on party member chr: HP items (item_effect_no_tbl column 2 bit 1)
    // give column 3 (below 0 a percentage of the maximum) and cost one item. A member at full HP
    // or down takes nothing. Without another one the choice of a member ends.
    void menu_item_use( GameLib app, int chr ) {
        // use_item_num must hold a valid item id when this runs. Column 2 bit 0 marks an HP effect
        // and column 3 holds its amount.
        int[] effect = item_effect_no_tbl[app.use_item_num];
        // chr is a party slot, and scr_hensu[269 + chr] maps it to the character id that the
        // parameter calls take.
        int c = app.scr_hensu[269 + chr];
        int hp_max = chr_para_get(app, c, 8);
        int add = effect[3];
        // Parameter 6 is compared with 0 and with parameter 8, the maximum, so a member at 0 or at
        // full gets nothing and no item is spent.
        if((effect[2] & 1) == 0 || chr_para_get(app, c, 6) <= 0 || chr_para_get(app, c, 6) >= hp_max) {
            return;
        }
        // A negative amount is a percentage of the maximum. Example: -30 with a maximum of 250
        // gives 75. With a maximum of 2 it gives 0, which is raised to 1.
        if(add < 0) {
            add = hp_max * -add / 100;
            if(add <= 0)
                add = 1;
        }
        snd_req_sub(app, KEY_DIR_11, 1);
        add_chr_hp(app, c, add);
        app.use_item_chr = (short)chr;
        app.item_chk_cnt = 1;
        item_chk(app, app.use_item_num, 0);
        // When none are left, bits 7 and 13 are cleared, the list is rebuilt, the cursor is pulled
        // back, and focus returns to the tabs if the list is empty.
        if(item_get(app, app.use_item_num) <= 0) {
            app.mnuFlg &= ~0x2080;
            app.item_use_mode = 0;
            app.use_item_num = -1;
            item_list_make(app, item_grp_tbl[app.selGrp]);
            while(app.itemIdx > 0 && app.itemIdx >= app.have_item_list_max) {
                app.itemIdx--;
            }
            if(app.have_item_list_max <= 0) {
                app.selSys = 0;
            }
        }
    }

    //アイテム画面の表示
    void menu_item_draw( GameLib app )
    {
        // Draws from the same state that menu_item_ctrl keeps, so per-page counts here (once_hig)
        // follow the same 8, 6 and minus-2-in-battle rules as mouse_high there.
        int			i, j, k, idx;
        int			tab_pos_x, tab_pos_y, ptn_no, alpha, scale, ptn_w, ptn_h;
        int			ofs_x, ofs_y = 0, n_y=80;
        int			page_ofy = 0, once_hig=8;
        int			itm_pos_x, itm_pos_y_bs, itm_pos_y_min, itm_pos_ofy, itm_pos_y_max, itm_max_bs;
        int			tab_y = 542, itm_pos_ofx = 0, gene_pp = 1, csr_flg;
        int[] tab_ptn = {467, 468, 469, 470, 471 };
        string[] tab_nam = { "アイテム", "武器", "防具", "アクセサリ", "宝物" };

        itm_pos_x = 94 ;
        itm_pos_y_bs = n_y + 104 + KEY_DIR_8;		//y座標
        itm_pos_y_min = 376;
        itm_pos_ofy = 72;
        itm_pos_y_max = 390;       //枠の大きさ
        itm_max_bs = 80;        //横幅の大きさ
        // Weapon rows are 102 pixels apart instead of 72 and are shifted right by 9.
        if(app.selGrp == 1) {			// 武器の場合
            once_hig = 6;
            itm_pos_x = 94;
            itm_pos_y_bs = n_y + 104 + KEY_DIR_8 - 7;
            itm_pos_y_min = 376;
            itm_pos_ofy = 102;
            itm_pos_y_max = 390;
            itm_max_bs = 110;
            itm_pos_ofx = 9;
            gene_pp = 2;
        }
        // In battle there are no tabs. The list moves down by itm_max_bs, and the three background
        // pieces are scaled vertically by (height - itm_max_bs) / height to match.
        if(app.battle_flg) {
            itm_pos_y_bs += itm_max_bs;
            ofs_y = 0;
            n_y += itm_max_bs;
            once_hig -= 2;
            page_ofy = itm_max_bs / 2;
            draw_ptn_sub2f(app, 592, KEY_DIR_4, n_y - 10, 1f, (float)(get_ptn_height(app, 592) - itm_max_bs) / get_ptn_height(app, 592), 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2f(app, 593, 96, n_y - 10, 770f / get_ptn_width(app, 593), (float)(get_ptn_height(app, 593) - itm_max_bs) / get_ptn_height(app, 593), 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2f(app, 594, 866, n_y - 10, 1f, (float)(get_ptn_height(app, 594) - itm_max_bs) / get_ptn_height(app, 594), 0, 100, 100, 0, 0, 0, 0, 0, 0);
            window_draw(app, KEY_DIR_18, n_y, 896, 76, 1, 0, 100);
            window_draw(app, KEY_DIR_18, n_y + 104, 896, 352 - itm_max_bs, 1, 0, 100);
            setFont(0, KEY_DIR_6);
            __setColor(app, 0xffffff);
            if(app.selSys != 0 && app.have_item_list_max > 0 && app.menu_pos_spd_x == 0) {
                for(j = 0; j < 2; j++) {
                    // Each item has two description lines at item_setumei_tbl[id * 2] and [id * 2
                    // + 1].
                    drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(app.have_item_list[app.itemIdx] << 1) + j]), KEY_DIR_MOVE, n_y + KEY_DIR_2 + j * KEY_DIR_12, 8);
                }
            }
            if(app.menu_flick_jump_idx >= 0) {
                // A pending jump shows its page at once with no slide offset. Otherwise the
                // current page is drawn with the tab strip's slide offset.
                page_window_draw(app, 480, n_y + 78 - 2, KEY_DIR_10, KEY_DIR_26, (app.have_item_list_max + once_hig - 1) / once_hig, app.menu_flick_jump_idx / once_hig, 0, 960, gene_pp);
            } else {
                page_window_draw(app, 480, n_y + 78 - 2, KEY_DIR_10, KEY_DIR_26, (app.have_item_list_max + once_hig - 1) / once_hig, app.itemIdxSta / once_hig, app.menu_pos_add_x, 960, gene_pp);
            }
        } else {
            if(app.menu_flick_jump_idx >= 0) {
                page_window_draw(app, 480, n_y + 78 - 2, KEY_DIR_10, KEY_DIR_26, (app.have_item_list_max + once_hig - 1) / once_hig, app.menu_flick_jump_idx / once_hig, 0, 960, gene_pp);
            } else {
                page_window_draw(app, 480, n_y + 78 - 2, KEY_DIR_10, KEY_DIR_26, (app.have_item_list_max + once_hig - 1) / once_hig, app.itemIdxSta / once_hig, app.menu_pos_add_x, 960, gene_pp);
            }
            tab_pos_x = 260;
            tab_pos_y = n_y - 80;
            __setColor(app, 0xffffff);
            setFont(0, KEY_DIR_4);
            // タブ
            for(i = 0; i < tab_ptn.Length; i++) {
                j = 100;
                ptn_no = 1302;
                if(i == app.selGrp) {			// 選択中のタブ
                    ptn_no = 1301;
                    if(app.sys_save[KEY_DIR_17] != 0 && app.selSys == 0) {
                        if(app.dialogFlg == 0) {
                            j = icade_col_par_get();
                        } else {
                            j = icade_col_par_get_sub(1, app.diaTim);
                        }
                    }
                }
                draw_ptn(app, ptn_no, tab_pos_x + i * 106, tab_pos_y);
                draw_ptn_sub2(app, tab_ptn[i], tab_pos_x + i * 106 + KEY_DIR_20, tab_pos_y + KEY_DIR_4, 100, 100, 0, 100, j, 0, 0, 0, 0, 0, 0);
                // Registers tab i as touch key 14 + i, the range menu_item_ctrl reads with mask
                // 507904. This happens only while no bit of 403710080 is set, no dialog is open
                // and the tabs are still.
                if((app.mnuFlg & 403710080) == 0 && app.dialogFlg == 0 && app.menu_pos_spd_x == 0) {
                    sys_key_req(14 + i, tab_pos_x + i * 106, tab_pos_y, 102, 72, 1, 2);
                }
            }
            window_draw(app, KEY_DIR_18, n_y, 896, 76, 1, 0, 100);
            //メニューアイコン
            menu_title_draw(app, KEY_DIR_4, n_y - 80, null, 467);
            window_draw(app, KEY_DIR_18, n_y + 104, 896, 352, 1, 0, 100);
            setFont(0, KEY_DIR_6);
            __setColor(app, 0xffffff);
            if(app.selSys != 0 && app.have_item_list_max > 0 && app.menu_pos_spd_x == 0) {
                for(j = 0; j < 2; j++) {
                    drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(app.have_item_list[app.itemIdx] << 1) + j]), KEY_DIR_MOVE, n_y + KEY_DIR_2 + j * KEY_DIR_12, 8);
                }
            }
            __setColor(app, 0xffff00);
            if(app.selGrp == 1) {			// 武器の所持数
                setFont(0, KEY_DIR_4);
                window_draw(app, 806, n_y - KEY_DIR_ANA_ALL3, 154, KEY_DIR_26, USER_KEY_BUTTON_MAX, 0, 100);
                __setColor(app, 0xffffff);
                drawString_sub(app, "所持数", 820, n_y - KEY_DIR_ANA_ALL3 + 10, 8);
                j = get_have_wep_num(app);
                k = get_now_wep_have_max(app);
                // The shown weapon count and limit are both lowered by 4, 3 or 2 depending on
                // thresholds of scr_hensu[KEY_DIR_6] and scr_hensu[KEY_DIR_7].
                if(app.scr_hensu[KEY_DIR_6] < KEY_DIR_21) {
                    j -= 4;
                    k -= 4;
                } else if(app.scr_hensu[KEY_DIR_6] < 75) {
                    j -= 3;
                    k -= 3;
                } else if(app.scr_hensu[KEY_DIR_7] < KEY_DIR_ANA_ALL) {
                    j -= 2;
                    k -= 2;
                }
                draw_kazu_str_sub(app, j, 1, 902, n_y - KEY_DIR_ANA_ALL3 + 10, 0, 8, 9);
                drawString_sub(app, "/", 911, n_y - KEY_DIR_ANA_ALL3 + 10, 8);
                draw_kazu_str_sub(app, k, 1, 938, n_y - KEY_DIR_ANA_ALL3 + 10, 0, 8, 9);
            }
            setFont(0, KEY_DIR_10);
            if(app.item_dust_flg != 0) {			// 捨てるボタン
                int btn_x, btn_y, btn_h, icon_h;
                int btn_ptn = 1298;
                int icon_ofx = 0;

                __setColor(app, 0xffffff);
                setShadowColor(app, 0);
                alpha = 100;
                if(app.sys_save[KEY_DIR_17] != 0 && app.item_dust_flg == 2 && app.selSys != 0) {
                    __setColor(app, 0xffff00);
                }
                // The discard button's touch key is registered only while the confirmation is
                // closed, so it cannot be pressed again from inside it.
                i = 0;
                if((app.mnuFlg & 134217728) == 0) {
                    i = KEY_DIR_13;
                }
                for(idx = 0; idx < app.have_item_list_max; idx++) {
                    if(app.shop_price_list[idx] != 0)
                        break;
                }
                // When no weapon is marked, the button is drawn grey at 70 alpha and does not grow
                // while held.
                if(idx >= app.have_item_list_max) {		// 捨てる武器が選ばれていない
                    __setColor(app, 0x949494);
                    alpha = 70;
                }
                scale = 100;
                ofs_x = 0;
                ofs_y = 0;
                if(i != 0 && alpha == 100 && (app.joy & key_idx_flg_tbl[i]) != 0) {
                    scale = 110;
                }
                // Growth is kept centred: for a pattern 100 pixels wide at scale 110, ofs_x = (100
                // - 110) / 2 = -5.
                if(scale != 100) {
                    ptn_w = get_ptn_width(app, 302);
                    ptn_h = get_ptn_height(app, 302);
                    ofs_x = (ptn_w - ptn_w * scale / 100) / 2;
                    ofs_y = (ptn_h - ptn_h * scale / 100) / 2;
                }
                // sys_save[149] chooses the side: with 0 the button uses pattern 1299 at x 864,
                // otherwise it uses 1298 at x 0.
                if(app.sys_save[149] == 0) {
                    btn_ptn = 1299;
                    icon_ofx = KEY_DIR_6;
                }
                btn_x = (1 - app.sys_save[149]) * 864 + ofs_x;
                btn_y = tab_y + ofs_y;
                btn_h = KEY_DIR_MENU * scale / 100;
                icon_h = get_ptn_height(app, 513) * scale / 100;
                draw_ptn_sub2(app, btn_ptn, btn_x, btn_y, 100 * scale / 100, 100 * scale / 100, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 513, btn_x + KEY_DIR_2 + icon_ofx, btn_y + (btn_h - icon_h) / 2 + 6, 100 * scale / 100, 100 * scale / 100, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 302, btn_x - 6 + icon_ofx, btn_y + (btn_h - icon_h) / 2 + KEY_DIR_26, 100 * scale / 100, 100 * scale / 100, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
                if(i != 0) {
                    sys_key_req(i, btn_x, btn_y, 90, 80, 1, 2);
                }
            }
        }
        drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0); // ドラッグ範囲などを設定　

        // i becomes the item whose hint may be shown: the cursor's entry, or use_item_num while
        // bit 7 is set. It is -1 when there is none.
        i = -1;
        if((app.mnuFlg & 134217728) == 0) {
            if(app.have_item_list_max > 0) {
                if(app.selGrp != 1 && (app.have_item_list[app.itemIdx] < 400 && item_get(app, app.have_item_list[app.itemIdx]) != 0 || app.have_item_list[app.itemIdx] >= 400 && item_get(app, app.have_item_list[app.itemIdx]) != 0) ||
                   app.selGrp == 1 && app.have_item_list[app.itemIdx] >= 100 && app.have_item_list[app.itemIdx] < 220) {
                    if((app.mnuFlg & 128) == 0) {
                        i = app.have_item_list[app.itemIdx];
                    } else {
                        i = app.use_item_num;
                    }
                }
            } else if(app.use_item_num > 0) {
                i = app.use_item_num;
            }
        } else if(app.have_item_list_max > 0) {
            i = app.have_item_list[app.itemIdx];
        }
        if(i >= 0 && i < 481 && app.selSys != 0 && app.menu_pos_spd_x == 0) {
            __setColor(app, 0xffffff);
            setShadowColor(app, 0);
            setFont(0, KEY_DIR_18);
            if(app.item_dust_flg == 2) {
                drawString_sub(app, "選択した武器を捨てます。", 480, 121 + ofs_y, 9);
            }
            setFont(0, KEY_DIR_10);
        }

        // csr_flg 2 is passed while a use, warp or discard dialog holds input, and 1 while focus
        // is on the tabs or in discard mode 2.
        csr_flg = 0;
        if((app.mnuFlg & 128) != 0 || (app.mnuFlg & 1048576) != 0 || (app.mnuFlg & 134217728) != 0 && app.sys_save[KEY_DIR_17] == 0) {
            csr_flg = 2;
        } else if(app.selSys == 0 || app.item_dust_flg == 2) {
            csr_flg = 1;
        }
        item_list_draw2(app, itm_pos_x, itm_pos_y_bs, itm_pos_y_min, itm_pos_ofy, itm_pos_y_max, itm_max_bs, app.have_item_list, item_nam_tbl, app.itemIdxSta, once_hig, app.have_item_list_max, 2, app.itemIdx, csr_flg, itm_pos_ofx, 0, KEY_DIR_5, 0); // 持ち物をリストで表示

        // Page arrows appear only when the list is longer than one page and the list has input
        // focus.
        if(app.have_item_list_max > once_hig && (app.mnuFlg & 402653312) == 0 && app.item_chg_flg == 0 && app.selSys != 0 && app.item_dust_flg != 2) {
            draw_page_allow(app, n_y + 254 - page_ofy, null);
        }

        // Both stages of the discard confirmation dim the whole 960 by 640 screen.
        if((app.mnuFlg & 134217728) != 0) {			// 「よろしいですか」ウィンドウ
            fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
            if(app.genCnt == 0) {
                // The yes/no window gets (selAsk + 1) & 1, so its highlighted index is the reverse
                // of selAsk.
                sel_window_draw(app, 146, 140, menu_sel_str_tbl[KEY_DIR_10], menu_sel_ans_str_tbl[KEY_DIR_10], 2, (app.selAsk + 1) & 1, KEY_DIR_1, 1, 0);
            } else {
                draw_ptn(app, 1297, 146, 140);
                __setColor(app, 0xffffff);
                setShadowColor(app, 0);
                drawString_sub(app, "武器を捨てました。", 480, 292, 9);
                // sysTim / 4 % 5 moves the arrow down 0 to 4 pixels and back to the top. The whole
                // screen is registered as key 14, which the OK branch in menu_item_ctrl accepts.
                draw_ptn(app, 77, 726, 420 + app.sysTim / 4 % 5);
                sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
            }
        }
    }

    // アイテム画面から戻る
    void menu_item_ret( GameLib app )
    {
        // Back leaves the menu unless the discard confirmation is open, in which case it closes
        // only that, just as the second answer does.
        if((app.mnuFlg & 134217728) == 0) {
            app.selSys = 0;
            if(app.selSys == 0) {
                // Restores the parent menu's tab selector, clears the discard-button state,
                // requests a resource unload and pops this menu.
                sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1);		// サブメニュー(タブ) OPTION:tag_clear_flg:1
                app.sftKeyChg2 = 0;
                app.item_dust_flg = 0;
                app.menu_title = "メニュー";
                GSYS.res_unload_req_flg = 1;
                kill_menu();
            }
        } else {		// 捨てる確認中
            app.mnuFlg &= (~134217728);
            app.use_item_num = -1;
            app.genCnt = 0;
        }
    }

    // アイテムからワープ移動用 開始
    void menu_item_warp_init( GameLib app, Delegate func_draw )
    {
        // マップスクロール用のマップを用意
        world_map_show_init(app);

        app.genCnt = 3;		// 目的地選択

        app.genFlg = 0;		// フィールド画面切り換えチェック用
        app.selOpt = 0;
        app.not_flip_cnt = 1;
        // The warp menu's title is the name of the item under the cursor, so itemIdx must still
        // point at the warp item.
        app.menu_title = item_nam_tbl[app.have_item_list[app.itemIdx]];
        app.mnuMax = 0;
        {
            int i,j;

            int wno = get_now_world(app);
            // For each town point of the current world, the two map_bit_tbl entries are tried in
            // order. The first with an id of at least 0 whose bit (id + 1) is set in the scr_hensu
            // bit field from 312 is listed, and the break limits each town to one entry.
            for(i = 0; i < mini_map_town_point[wno].Length; i++) {
                for(j = 0; j < 2; j++) {
                    if(map_bit_tbl[mini_map_town_point[wno][i]][j] >= 0 && sint_bit_get(app, app.scr_hensu, 312, 3, map_bit_tbl[mini_map_town_point[wno][i]][j] + 1) != 0) {
                        // shop_item_list is reused for the destination map ids and
                        // menu_one_page_data for their names, with mnuMax counting the entries.
                        app.shop_item_list[app.mnuMax] = map_bit_tbl[mini_map_town_point[wno][i]][j];
                        app.menu_one_page_data[app.mnuMax++] = mini_map_str[map_bit_tbl[mini_map_town_point[wno][i]][j]];
                        break;
                    }
                }
            }
        }
        // mnuMax goes by ref because dram_roll_init can change the entry count.
        dram_roll_init(0, 1, 300, 262, app.shop_item_list, app.menu_one_page_data, null, 300, 60, ref app.mnuMax, 5, -2, 2);
        // The warp menu is pushed on top with the draw function the caller passed, so the item
        // screen stays visible beneath it.
        add_menu(new Delegate(menu_item_warp_ctrl), func_draw, new Delegate(menu_item_warp_ret));
    }
}
