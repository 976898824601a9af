/*
 * Runs the in-game store, reached either as game phase 80 (pha_kakin) or as one level of the field
 * menu stack (menu_kakin_init and its three handlers), and both paths call kakin_input for input
 * and kakin_menu_draw for the frame. All state lives in app fields: selSys picks the top rows (0)
 * or a row's own screen (1), selGrp the row, selItm the step inside it, and selAsk, selEqu and
 * selPos hold the answer cursors. The lottery row goes through kakin_gatya_ctrl: pages, help, a
 * confirm question, then a draw whose genCnt runs 0 (animation), 1 (result) and 2 (draw again?),
 * with kakin_gatya_go checking the cost and the weapon space before it calls gatya_play. The
 * drawing side also changes state: it registers the touch keys that input reads as joyTrg bits,
 * and during a draw it moves GatyaObject's cursor, advances genCnt and destroys GatyaObject.
 * kakin_menu_init resets the cursors and the page drag state, and menu_kakin_init calls it before
 * registering its handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem{
    // lottery page category of store rows 0-1, pages 0-2: 0 weapon creation, 1 ace creation, 2 the ticket lottery
    private int[,] gatya_category_tbl = new int[,]{ { 0, 1, 2 }, { 0, 1, 2 } };
    // help lines of each category
    private string[] gatya_help = new string[]{ "武器創生の説明" };
    /// <summary>
    /// Help lines for category 1 pages, shown by kakin_menu_draw on the help step (selItm 3). Each
    /// entry is one line, and lines are KEY_DIR_16 px apart starting at the help block's top.
    /// </summary>
    private string[] gatya_ace_help = new string[]{ "エース創生の説明" };
    /// <summary>
    /// Help lines for every page whose category is neither 0 nor 1, which in gatya_category_tbl is
    /// category 2. They use the same layout as the other two help tables.
    /// </summary>
    private string[] gatya_free_help = new string[]{ "ふくびきの説明" };
    // the three message blocks of the store's first page
    private string[] kakinShopMessageTable = new string[]{ "ショップ案内1", "ショップ案内2", "ショップ案内3" };
    // names of the added effects 1-66 of gatya_op_tbl, at effect - 1
    private string[] add_para_name = new string[]{
        "効果1", "効果2", "効果3", "効果4", "効果5", "効果6", "効果7", "効果8", "効果9", "効果10", "効果11",
        "効果12", "効果13", "効果14", "効果15", "効果16", "効果17", "効果18", "効果19", "効果20", "効果21", "効果22",
        "効果23", "効果24", "効果25", "効果26", "効果27", "効果28", "効果29", "効果30", "効果31", "効果32", "効果33",
        "効果34", "効果35", "効果36", "効果37", "効果38", "効果39", "効果40", "効果41", "効果42", "効果43", "効果44",
        "効果45", "効果46", "効果47", "効果48", "効果49", "効果50", "効果51", "効果52", "効果53", "効果54", "効果55",
        "効果56", "効果57", "効果58", "効果59", "効果60", "効果61", "効果62", "効果63", "効果64", "効果65", "効果66",
    };
    /// <summary>
    /// Draws one frame of the store menu for the state held in app.selSys, selGrp and selItm. It is
    /// not only a renderer: during the lottery it also reads app.joyTrg, moves the result cursor,
    /// advances app.genCnt and releases GatyaObject.
    /// </summary>
    private void kakin_menu_draw(GameLib app, int flg)
    {

            // These locals are reused from branch to branch: i, j, cnt, row, idx, flg, str and
            // ofs_y each mean something different in different blocks. Every block sets the ones
            // it reads before using them, so a value must not be expected to carry over from an
            // earlier block.
            int i, j, row, idx, cnt, ofs_y, ofs_h;
            int item_h = 0;
            int ofs_x = 0;
            int mark_flg = 0;
            // Icon patterns for the top rows, stored as a left and right slot per row. Only index
            // 8 is set, so with five rows only row 4 gets an icon, on its left. Its right slot
            // would be index 9, past the nine entries, and the item.Length check before the right
            // icon skips it.
            int[] item = { -1, -1, -1, -1, -1, -1, -1, -1, 501 };
            string str, str2;
            // Labels of the top rows, indexed by row number. Rows 2 and 3 are replaced outside
            // taiken mode, and the row loop reads this table up to selMax, so selMax must not
            // exceed these five entries.
            string[] str_table2 = {
                "アイテムを購入する",
                "創生に挑戦！！",
                "本編を購入する",
                "本編購入の復元/SEP情報の更新",
                "レビューを投稿する",
            };
            // Description lines, three per top row (5 rows × 3 = 15 entries). The line for the
            // selected row is picked by selGrp * 3 + line, and empty strings give blank lines.
            string[] str_table4 = {
                "SEPを使用してアイテムを購入します。",
                "",
                "",
                "SEPやふくびきチケットを使用して",
                "強力な武器や防具を自動で手に入れることができます。",
                "",
                "SEPの購入はこちらから行えます。",
                "本編とSEPの購入は有料コンテンツです。",
                "体験版では、SEPのみ購入することはできません。",
                "SEP購入後に、反映されていない場合は",
                "こちらから情報取得のため通信を行ってください。",
                "未反映のSEPがあればアプリへ反映させます。",
                "Google Playにアクセスします。",
                "その後、通信を行います。（購入反映が途中だった場合は未反映分も反映します）",
                "ご購入いただきましてありがとうございます。",
            };
            // Button labels for the review screen. Its button loop runs once, so only entry 0 is
            // drawn.
            string[] tw_bt = { "レビューを書く", "戻る" };
            // Entries 0 and 1 label the two tabs above the lottery pages, and entry 2 labels the
            // one button of a category 2 page. The category 2 button loop runs once, so entry 3 is
            // never read.
            string[] tbl = {
                "説明","リスト","ふくびきチケット1枚で1回挑戦！","ふくびきチケット10枚で11回挑戦！"};
            int page, page_idx, num, cat_row, sx, sy, draw_x, draw_y, pos;
            // flip is +1 unless the second page of a drag is being drawn with a positive offset.
            // page_num stays 1, so only the current page is drawn, until a drag makes it 2.
            int flip = 1;
            int page_num = 1;

            // Added to the review screen's y positions and never changed in this method.
            int add_size_y = 0;
            // base_x serves as a general layout offset. It is added to y values as well as x
            // values below, for example base_x + 14 as the top of the row descriptions.
            int base_x = 80;
            int win_y, win_h;
            // Title bar width passed to menu_title_draw. Only the review group changes it.
            int title_w = 487;

            // Any caller flag with bit 0x1000 set skips the whole frame, including the background
            // and title. Past this check flg is only scratch space for window flags.
            if ((flg & 0x1000) != 0) return;

            // ウインドウ描画
            draw_menu_back(app);
            // The window layout is chosen before any text, because every later block draws on top
            // of these windows.
            if (app.selSys == 0)
            {
                // Before the KEY_DIR_ASTER save flag is set, a tall window holds the intro
                // messages. After that, a short window is drawn, and only in the listed states.
                if (app.sys_save[KEY_DIR_ASTER] == 0)
                {
                    // The tall window (458 px) leaves room for the three intro message blocks and
                    // the ＯＫ button at y 420.
                    window_draw(app, KEY_DIR_18, base_x, 896, 458, 1, 0, 100);
                }
                else if (app.title_jump == 0 && app.selSys == 0 && app.sys_save[KEY_DIR_ASTER] != 0
                && ((app.kakin_shop_flg == 0 && app.mnuFlg == 0) || (app.kakin_shop_flg == 1 && app.kakin_gatya_flg == 0)))
                {
                    // This is the same condition as the panel drawn under "レアウインドウ描画", so this
                    // short header window and that 324 px panel appear together over the top rows.
                    window_draw(app, KEY_DIR_18, base_x, 896, 128, 1, 0, 100);
                }
            }
            else
            {
                if (app.selGrp == 5)
                {
                    // The review group widens the title bar to 506.
                    title_w = 506;
                }
                // Group 1 on item 0 gets a narrow window moved 332 px right.
                if (app.selItm == 0 && app.selGrp == 1)
                {
                    window_draw(app, KEY_DIR_18, base_x + 332, 896, 124, 1, 0, 100);
                }
                else
                {
                    window_draw(app, KEY_DIR_18, base_x, 896, 456, 1, 0, 100);
                }
            }
            // Drawn after the windows so the title bar sits on top of them. Its x, base_x - 80, is
            // 0.
            menu_title_draw(app, KEY_DIR_4, base_x - 80, null, title_w);


            // レアウインドウ描画
            if (app.title_jump == 0)
            {
                // The 324 px panel at base_x + 132 holds the top rows. The rows start at base_x +
                // 132 + KEY_DIR_14, so this panel and the row loop must move together.
                if (app.selSys == 0 && app.sys_save[KEY_DIR_ASTER] != 0 && ((app.kakin_shop_flg == 0 && app.mnuFlg == 0) || (app.kakin_shop_flg == 1 && app.kakin_gatya_flg == 0)))
                {
                    window_draw(app, KEY_DIR_18, base_x + 132, 896, 324, 1, 0, 100);
                }
                // The balance windows are skipped entirely while scr_hensu[277] is 9.
                if (app.scr_hensu[277] != 9)
                {
                    // The balance shows on the top rows (kakin_shop_flg 0 with mnuFlg 0), or with
                    // kakin_shop_flg 1 either when no lottery runs or on the lottery group's
                    // screen outside its help (3) and list (4) steps.
                    if ((app.kakin_shop_flg == 1 && (app.kakin_gatya_flg == 0 || (app.selGrp == 1 && app.selItm != 4 && app.selItm != 3 && app.selSys != 0))) || app.kakin_shop_flg == 0 && app.mnuFlg == 0)
                    {
                        // On the lottery group with a lottery running, the category-aware variant
                        // below is used instead of the plain SEP balance.
                        if (app.selGrp != 1 || app.kakin_gatya_flg == 0)
                        {
                            // The plain balance window at x 720. sint_get reads the SEP count from
                            // kakin_hensu, and the same call decides affordability in
                            // kakin_gatya_go and greys out the SEP row at 15000.
                            window_draw(app, 720, KEY_DIR_2, 148, KEY_DIR_ANA_ALL, KEY_DIR_18, 0, 100);
                            draw_ptn(app, 366, 734, KEY_DIR_12);
                            draw_kazu_str_sub(app, sint_get(app, app.kakin_hensu, 0), 1, 838, KEY_DIR_16, 0, 8, KEY_DIR_SC_UP);
                        }
                        else
                        {
                            // While a page is being dragged (menu_pos_add_x non-zero), no balance
                            // window is drawn at all on the lottery screen.
                            if (app.menu_pos_add_x == 0)
                            {
                                // i is the category row, the same row that cat_row = 1 selects
                                // further down.
                                i = 1;
                                // Category 2 pages show the count of item 479 instead of the SEP
                                // balance.
                                if (gatya_category_tbl[i, app.itemIdxSta] == 2)
                                {
                                    // win_y and win_h are reused so the icon and the text can be
                                    // centred in the window. (win_h - height) / 2 gives the top
                                    // margin, for example (40 - 24) / 2 = 8 for a 40 px window and
                                    // 24 px text.
                                    win_y = KEY_DIR_2;
                                    win_h = KEY_DIR_24;
                                    window_draw(app, 720, win_y, 184, win_h, KEY_DIR_2, 0, 100);
                                    draw_ptn(app, 71, 814, win_y + (win_h - get_ptn_height(app, 71)) / 2);
                                    __setColor(app, 0x00ffffff);
                                    setFont(0, KEY_DIR_2);
                                    drawString_sub(app, "ふくびき", 736, win_y + (win_h - font_size) / 2, 8);
                                    setFont(0, KEY_DIR_6);
                                    // Item 479 is the ticket that kakin_gatya_go counts for the
                                    // ticket lottery, so the number shown here is the same stock
                                    // the draw is paid from.
                                    draw_kazu_str_sub(app, get_have_item_num(app, 479, 0, 0), 1, 864, win_y + (win_h - font_size) / 2, 0, 8, KEY_DIR_SC_UP);
                                    drawString_sub(app, "枚", 874, win_y + (win_h - font_size) / 2, 8);
                                    setFont(0, KEY_DIR_10);
                                }
                                else
                                {
                                    // Categories 0 and 1 show the same SEP window as the plain
                                    // variant, at the same place.
                                    window_draw(app, 720, KEY_DIR_2, 148, KEY_DIR_ANA_ALL, KEY_DIR_18, 0, 100);
                                    draw_ptn(app, 366, 734, KEY_DIR_12);
                                    draw_kazu_str_sub(app, sint_get(app, app.kakin_hensu, 0), 1, 838, KEY_DIR_16, 0, 8, KEY_DIR_SC_UP);
                                    // The premium ticket window appears only with at least one
                                    // ticket and only outside the event.
                                    if (GetTicket(app) > 0 && app.gatya_event_flg == 0)
                                    {
                                        win_y = KEY_DIR_2;
                                        win_h = KEY_DIR_24;
                                        // The premium window sits at x 530, to the left of the SEP
                                        // window at 720, so both fit in the top right.
                                        window_draw(app, 530, win_y, 184, win_h, KEY_DIR_2, 0, 100);
                                        draw_ptn(app, 70, 624, win_y + (win_h - get_ptn_height(app, 70)) / 2);
                                        __setColor(app, 0x002c2113);
                                        setFont(0, KEY_DIR_2);
                                        drawString_sub(app, "プレミアム", 546, win_y + (win_h - font_size) / 2, 8);
                                        setFont(0, KEY_DIR_6);

                                        // GetTicket is read again for the number; the check above
                                        // only decided whether the window appears.
                                        int ticket_num = GetTicket(app);
                                        // Clamped so a negative count is shown as 0.
                                        if (ticket_num < 0) ticket_num = 0;
                                        draw_kazu_str_sub(app, ticket_num, 1, 674, win_y + (win_h - font_size) / 2, 0, 8, KEY_DIR_SC_UP);
                                        drawString_sub(app, "枚", 684, win_y + (win_h - font_size) / 2, 8);
                                        setFont(0, KEY_DIR_10);
                                    }
                                }
                            }
                        }
                    }
                }
                // In these states only the background, the title and the balance windows are
                // drawn, and the rest of the body is skipped. The check only runs while title_jump
                // is 0.
                if ((app.kakin_shop_flg == 0 && app.mnuFlg != 0) || (app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3) || (app.selGrp == 1 && app.selItm == 0 && app.selSys == 0 && app.kakin_gatya_flg > 0))
                {
                    return;
                }
            }


            // The body starts here. In the states that returned early above, none of this is
            // drawn.
            if (app.selSys == 0)
            {
                if (app.sys_save[KEY_DIR_ASTER] == 0)
                {
                    __setColor(app, 0x00ffffff);
                    setShadowColor(app, 0x00000000);
                    int line_y = 0xffff;
                    int max_x = 480;
                    int msg_y = 160;
                    // Each message block is three lines plus 10 px. With font_size 24, space_y is
                    // 26, disp_y is 88, and the blocks start at y 160, 248 and 336.
                    int space_y = font_size + 2;
                    int disp_y = space_y * 3 + 10;
                    int put_flg = get_put_flg(1, 9, 0, 0);

                    _code_drawString(app, kakinShopMessageTable[0], 0, 0xffff, max_x, msg_y + disp_y * 0, put_flg, 0xffff, space_y, line_y, 0);
                    _code_drawString(app, kakinShopMessageTable[1], 0, 0xffff, max_x, msg_y + disp_y * 1, put_flg, 0xffff, space_y, line_y, 0);
                    _code_drawString(app, kakinShopMessageTable[2], 0, 0xffff, max_x, msg_y + disp_y * 2, put_flg, 0xffff, space_y, line_y, 0);

                    // The ＯＫ button sits at y 420, below the third message block, which starts at
                    // 336.
                    win_y = 420;
                    win_h = 80;

                    // flg 0x4010 contains the 0x4000 selected bit, so the ＯＫ button is always
                    // drawn highlighted. Its touch key 0xe (14) is the joyTrg bit 14 that
                    // kakin_input tests to store the KEY_DIR_ASTER flag and leave the intro.
                    draw_win_cur_area(app, 0x8a, win_y, 800 - 116, win_h, 0x4010, 0, 100, 0xe);
                    __setColor(app, 0x00ffff00);
                    drawString_sub(app, "ＯＫ", 480, win_y + (win_h - font_size) / 2, 9);
                }
                else
                {
                    // One row per entry up to selMax. kakin_press uses the same selMax as the
                    // number of keys starting at 14, so the rows drawn and the keys read match.
                    cnt = app.selMax;
                    // Despite its name, ofs_x holds the y of the first row here, placed inside the
                    // panel drawn at base_x + 132.
                    ofs_x = base_x + 132 + KEY_DIR_14;
                    // Rows are 70 px apart, except with exactly 5 rows, which use KEY_DIR_ANA_ALL.
                    item_h = (cnt != 5) ? 70 : KEY_DIR_ANA_ALL;

                    for (i = 0; i < cnt; i++)
                    {
                        // ofs_x here is the y of the first row; rows stack downward from it.
                        ofs_y = ofs_x + i * item_h;
                        // flg and pos are rebuilt for every row, so the 0x4000 selection bit
                        // reaches only the row equal to selGrp.
                        flg = KEY_DIR_2;
                        pos = 0;
                        __setColor(app, 0x002c2113);
                        int alpha = 100;
                        setShadowColor(app, 0x00000000);
                        if (i == app.selGrp)
                        {
                            flg |= 0x4000;
                            __setColor(app, 0x00ffff00);
                            pos = 0;
                        }

                        // At 15000 SEP or more, the SEP purchase row is greyed out. flg is rebuilt
                        // so that only the 0x4000 selection bit survives.
                        if (i == 2 && sint_get(app, app.kakin_hensu, 0) >= 15000)
                        {
                            __setColor(app, 0x00949494);
                            flg = KEY_DIR_2 | (flg & 0x4000);
                            alpha = KEY_DIR_ANA_ALL;
                        }

                        win_h = 62;
                        // The last argument is the row's touch key, 0xe + i, i.e. 14 + i. These
                        // are the keys kakin_press reads for the top rows. It is 0 while a dialog
                        // or koukoku_buy_chk is up, so no row can be pressed then.
                        draw_win_cur_area(app, 0x11c, ofs_y, 392, win_h, flg, pos, alpha,
                            (app.dialogFlg != 0 || app.koukoku_buy_chk != 0) ? 0 : 0xe + i
                        );

                        // The default label comes from the table by row index. The taiken check
                        // below only swaps rows 2 and 3.
                        str = str_table2[i];
                        // Outside taiken mode, rows 2 and 3 get SEP-only labels.
                        if (kakin_taiken_flg == false)
                        {
                            if (i == 2)
                            {
                                str = "SEPを購入する";
                            }
                            else if (i == 3)
                            {
                                str = "SEP情報の更新";
                            }
                        }
                        // Labels are centred at x 480. The icons are then placed from this label's
                        // measured width, so a longer label pushes them outward.
                        drawString_sub(app, str, 480, ofs_y + (win_h - font_size) / 2, 9);
                        // item holds a left and right icon pattern for row i at i*2 and i*2+1. -1
                        // in the left slot means the row has no icons. Row 2 uses larger icons at
                        // a different y.
                        if (item[i * 2] != -1)
                        {
                            if (i == 2)
                            {
                                // Icons sit 10 px beyond each end of the label; the left icon also
                                // moves left by KEY_SENSOR_INIT. Row 2 draws at 130% and rows
                                // shown at 80% use the other y offset.
                                draw_ptn_sub(app, item[i * 2], 480 - str_getWidth(str) / 2 - KEY_SENSOR_INIT - 10,
                                    ofs_y + KEY_DIR_4, 130, 130, 0
                                );

                                draw_ptn_sub(app, item[i * 2 + 1], 480 + str_getWidth(str) / 2 + 10,
                                    ofs_y + KEY_DIR_4, 130, 130, 0
                                );
                            }
                            else
                            {
                                draw_ptn_sub(app, item[i * 2], 480 - str_getWidth(str) / 2 - KEY_SENSOR_INIT - 10,
                                    ofs_y + KEY_DIR_SC_UP, 80, 80, 0
                                );

                                // Guards the right slot, whose index i * 2 + 1 reaches 9 on row 4,
                                // one past the end of item.
                                if (i * 2 + 1 < item.Length)
                                {
                                    draw_ptn_sub(app, item[i * 2 + 1], 480 + str_getWidth(str) / 2 + 10,
                                        ofs_y + KEY_DIR_SC_UP, 80, 80, 0
                                    );
                                }
                            }
                        }
                    }
                    // White text for the description block under the rows.
                    __setColor(app, 0x00ffffff);
                    setShadowColor(app, 0x00000000);

                    // For row 2 the limit warning replaces the description.
                    if (app.selGrp == 2 && sint_get(app, app.kakin_hensu, 0) >= 15000)
                    {
                        // The description block starts at base_x + 14, which is 94.
                        ofs_y = base_x + 14;
                        ofs_h = KEY_DIR_16;
                        drawString_sub(app, "SEPの所持制限を超えています。", 480, ofs_y, 9);
                        drawString_sub(app, "SEPを消費した後、新たにSEPをご購入ください。", 480, ofs_y + ofs_h, 9);
                    }
                    else
                    {
                        ofs_y = base_x + 14;
                        ofs_h = KEY_DIR_16;
                        // str_table4 has three lines per row, at selGrp*3 through selGrp*3+2;
                        // selGrp 3 uses entries 9, 10 and 11.
                        drawString_sub(app, str_table4[app.selGrp * 3 + 0], 480, ofs_y, 9);
                        // For rows after 1, the second and third lines use the highlight colour.
                        if (app.selGrp > 1)
                        {
                            __setColor(app, 0x00fff787);
                        }

                        str = str_table4[app.selGrp * 3 + 1];
                        str2 = str_table4[app.selGrp * 3 + 2];
                        // Outside taiken mode the SEP row shows its own two lines.
                        if (kakin_taiken_flg == false && app.selGrp == 2)
                        {
                            str = "SEPの購入は有料コンテンツです。";
                            str2 = "";
                        }
                        drawString_sub(app, str, 480, ofs_y + ofs_h, 9);
                        drawString_sub(app, str2, 480, ofs_y + ofs_h * 2, 9);
                    }
                }
            }
            else if (app.selSys == 1)
            {
                // selSys 1 is the screen of one top row: group 0 is a purchase flow, 1 the
                // lottery, 2 and 3 the purchase and restore questions, 4 a web view, 5 the review
                // prompt.
                if (app.selGrp == 0)
                {
                    // Group 0 has its own steps in selItm: 0 a notice, 1 a two-item menu, 5 a save
                    // question, 6 a cancel notice.
                    if (app.selItm == 0)
                    {
                        window_draw(app, 6, 192, 948, 62, 4, 0, 100);
                        __setColor(app, 0x00ffffff);
                        drawStringCenter("SEPでの買い物終了後", 480, 200);
                        drawStringCenter("データのセーブが必要となります｡", 480, 224);

                        // 0x4010 again marks the single button as selected, with touch key 0xe.
                        flg = 0x4010;
                        draw_win_cur_area(app, 0x8a, 320, 800 - 116, 80, flg, 0, 100, 0xe);
                        __setColor(app, 0x00ffff00);
                        setShadowColor(app, 0x00000000);
                        drawString_sub(app, "買い物画面へ進む", 480, 348, 9);
                    }
                    else if (app.selItm == 1)									//  メニュー表示
                    {
                        string[] str_table = {
                            "アイテム購入","買い物終了"
                        };
                        // Two buttons 90 px apart with keys 0xe and 0xf. selAsk picks the
                        // highlighted one, matching the two-key answers that kakin_press reads.
                        for (i = 0; i < 2; i++)
                        {
                            pos = 0;
                            flg = KEY_DIR_2;
                            __setColor(app, 0x00ffffff);
                            setShadowColor(app, 0x00000000);
                            if (app.selAsk == i)
                            {
                                __setColor(app, 0x00ffff00);
                                flg |= 0x4000;
                                pos = 0;
                            }

                            // Windows at y 270 and 360; their labels are drawn 28 px lower, at 298
                            // and 388.
                            draw_win_cur_area(app, 0x8a, 270 + i * 90, 800 - 116, 80, flg, pos, 100, 0xe + i);
                            drawString_sub(app, str_table[i], 480, 298 + i * 90, 9);
                        }
                    }
                    else if (app.selItm == 5)			//  アイテム購入完了
                    {
                        string[] str_table = {
                            "現在のデータをセーブします｡",
                            "｢いいえ｣を選ぶと購入結果は",
                            "全てキャンセルされます。　",
                        };
                        // The first message line sits at 150, and the second and third at 280 and
                        // 304, leaving a gap between them.
                        __setColor(app, 0x00ffffff);
                        drawStringCenter(str_table[0], 480, 150);
                        drawStringCenter(str_table[1], 480, 280);
                        drawStringCenter(str_table[2], 480, 304);

                        for (i = 0; i < 2; i++)
                        {
                            pos = 0;
                            flg = KEY_DIR_2;
                            __setColor(app, 0x00ffffff);
                            setShadowColor(app, 0x00000000);
                            if (app.selAsk == i)
                            {
                                __setColor(app, 0x00ffff00);
                                flg |= 0x4000;
                                pos = 0;
                            }

                            // Buttons at y 370 and 460 with touch keys 0xe and 0xf; the label y is
                            // the window y plus 28.
                            draw_win_cur_area(app, 0x8a, 370 + i * 90, 800 - 116, 80, flg, pos, 100, 0xe + i);
                            // Buttons are drawn in reverse order of ask_str, so the top button
                            // uses ask_str[1].
                            drawString_sub(app, ask_str[1 - i], 480, 398 + i * 90, 9);
                        }
                    }
                    else if (app.selItm == 6)
                    {
                        // The cancel notice has one button, always drawn selected, with touch key
                        // 0xe.
                        __setColor(app, 0x00ffffff);
                        drawStringCenter("データのセーブを", 480, 150);
                        drawStringCenter("キャンセルしました｡", 480, 174);

                        __setColor(app, 0x00ffff00);
                        setHutiColor(app, 0x00000000);
                        drawString_sub(app, "アイテムの購入は", 480, 250, 5);
                        drawString_sub(app, "キャンセルされました｡", 480, 274, 5);

                        draw_win_cur_area(app, 0x8a, 420, 800 - 116, 80, 0x4010, 0, 100, 0xe);
                        __setColor(app, 0x00ffff00);
                        setHutiColor(app, 0x00000000);
                        drawString_sub(app, "購入選択画面に戻る", 480, 448, 5);
                    }
                }
                else if (app.selGrp == 1)
                {
                    // selItm 8 draws nothing beyond the background and title.
                    if (app.selItm == 8)
                    {
                        return;
                    }
                    // Top of the help text for the lottery steps. The list step resets ofs_y to 0
                    // before it draws.
                    ofs_y = base_x + 84 - KEY_DIR_16;
                    // Row 1 of gatya_category_tbl is read throughout the lottery screen. Its pages
                    // give category 0, 1 and 2 in order.
                    cat_row = 1;
                    // Help step (selItm 3). The category comes from the current page, itemIdxSta,
                    // so the help matches the page the help tab was pressed on.
                    if (app.selItm == 3)
                    {
                        __setColor(app, 0x00ffffff);
                        setShadowColor(app, 0x00000000);
                        // The help text depends on the page category. The event notice goes at
                        // ofs_y + 420 for category 0 and at ofs_y + 300 otherwise.
                        if (gatya_category_tbl[cat_row, app.itemIdxSta] == 0)
                        {
                            setFont(0, KEY_DIR_6);
                            for (i = 0; i < gatya_help.Length; i++)
                            {
                                drawString_sub(app, gatya_help[i], 480, ofs_y + i * KEY_DIR_16, 9);
                            }
                            if (app.gatya_event_flg != 0)
                            {
                                __setColor(app, 0x00ffff00);
                                drawString_sub(app, "初回サービスの【武器創生】ではレアのアイテムしか当たりません。", 480, ofs_y + 420, 9);
                            }
                            setFont(0, KEY_DIR_10);
                        }
                        else if (gatya_category_tbl[cat_row, app.itemIdxSta] == 1)
                        {
                            setFont(0, KEY_DIR_6);
                            for (i = 0; i < gatya_ace_help.Length; i++)
                            {
                                drawString_sub(app, gatya_ace_help[i], 480, ofs_y + i * KEY_DIR_16, 9);
                            }

                            if (app.gatya_event_flg != 0)
                            {
                                __setColor(app, 0x00ffff00);
                                drawString_sub(app, "初回サービスの【武器創生】ではレアのアイテムしか当たりません。", 480, ofs_y + 300, 9);
                            }

                            setFont(0, KEY_DIR_10);
                        }
                        else
                        {
                            setFont(0, KEY_DIR_6);
                            for (i = 0; i < gatya_free_help.Length; i++)
                            {
                                drawString_sub(app, gatya_free_help[i], 480, ofs_y + i * KEY_DIR_16, 9);
                            }

                            if (app.gatya_event_flg != 0)
                            {
                                __setColor(app, 0x00ffff00);
                                drawString_sub(app, "初回サービスの【武器創生】ではレアのアイテムしか当たりません。", 480, ofs_y + 300, 9);
                            }

                            setFont(0, KEY_DIR_10);
                        }
                    }
                    else if (app.selItm == 4)
                    {
                        // mnuMax is the page count passed to the page indicator on the list step.
                        cnt = app.mnuMax;
                        // A non-negative menu_flick_jump_idx means a jump is in progress. The page
                        // indicator then shows the target with no drag offset.
                        if (app.menu_flick_jump_idx >= 0)
                        {
                            page_window_draw(app, 480, base_x + 464, KEY_DIR_10, KEY_DIR_26, cnt, app.menu_flick_jump_idx, 0, 960, 1);
                        }
                        else
                        {
                            page_window_draw(app, 480, base_x + 464, KEY_DIR_10, KEY_DIR_26, cnt, app.itemIdxSta, app.menu_pos_add_x, 960, 1);
                        }

                        // Both origins start at 0. They only move when a drag offsets them to the
                        // drag transform's origin.
                        draw_x = sx = 0;
                        draw_y = ofs_y = 0;
                        // The drag area covers the whole screen, so a swipe anywhere can move the
                        // pages.
                        drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

                        // While a page is being dragged, pending requests are flushed and the 2D
                        // request is reset on the camera layer with clipping off, so both pages
                        // can be drawn outside the window. sx and ofs_y are then offset to match.
                        // The flush and reset after the page loop must pair with this.
                        if (app.menu_pos_add_x != 0)
                        {
                            req_flush(1);
                            g2d_req_init(layer_zoom[cam_layer],
                                (KEY_DIR_18 + screen_ofx),
                                -screen_ofy - (screen_height - bk_screen_height),
                                896, 640,
                                448, 320, -1
                            );
                            clip_enable_flg = false;

                            sx -= (KEY_DIR_18 + screen_ofx);
                            ofs_y -= screen_ofy;

                            // Drawing two pages is what makes the neighbour slide in during a
                            // drag. Without a drag, only the current page is drawn.
                            page_num = 2;
                        }
                        __setColor(app, 0x00ffffff);
                        setShadowColor(app, 0x00000000);
                        // num starts at the current page. The loop then moves it to the neighbour
                        // for page 1, so the same variable names the page being drawn.
                        num = app.itemIdxSta;
                        for (page = 0; page < page_num; page++)
                        {
                            // Page 0 is the current page, shifted by the drag offset. Page 1 is
                            // the neighbour sliding in. With a positive offset, flip is -1 and the
                            // previous page is drawn 960 px to the left; otherwise the next page
                            // is drawn 960 px to the right. Example: itemIdxSta 2 with
                            // menu_pos_add_x -100 draws page 2 at sx-100 and page 3 at sx+860.
                            draw_x = sx + app.menu_pos_add_x;
                            if (page != 0 && app.menu_pos_add_x > 0)
                            {
                                flip = -1;
                            }

                            // A pending flick jump replaces the neighbour with the jump target.
                            // Because page_num is at most 2, num += page * flip only ever adds 0
                            // or ±1.
                            if (app.menu_flick_jump_idx >= 0 && page > 0)
                                num = app.menu_flick_jump_idx;
                            else
                                num += page * flip;

                            // The 960 px step is one screen width, so the neighbour starts exactly
                            // where the current page ends.
                            draw_x += 960 * (page * flip);
                            draw_y = ofs_y;
                            // When selEqu's category is 1, the item layout in the else branch is
                            // used. For any other category: with selOpt non-zero, pages 0..3 list
                            // weapons, page 4 lists effects and later pages show stats. With
                            // selOpt 0, only pages 0..1 are lists and page 2 is the effect list.
                            if (gatya_category_tbl[cat_row, app.selEqu] != 1)
                            {
                                // The page index decides the page type, and selOpt decides how
                                // many list pages come before the effect page: four (0..3) when
                                // selOpt is non-zero, two (0..1) when it is 0.
                                if ((app.selOpt != 0 && num <= 3) ||
                                    (app.selOpt == 0 && num <= 1)
                                ) {
                                    __setColor(app, 0x00ffff00);
                                    setFont(0, KEY_DIR_6);
                                    drawString_sub(app, "【出現する武器】",
                                        draw_x + 480, draw_y + base_x + KEY_DIR_16, 9
                                    );

                                    row = 0;
                                    // shop_price_list[num] is the number of entries on page num. A
                                    // page with 0 entries draws only its header and footnotes.
                                    if (app.shop_price_list[num] > 0)
                                    {
                                        str = "";
                                        // Only category 0 names a rarity before the rate, at
                                        // gatya_rare_str_tbl[num + 1]. Other categories start the
                                        // line with the rate.
                                        if (gatya_category_tbl[cat_row, app.selEqu] == 0)
                                        {
                                            str = gatya_rare_str_tbl[num + 1];
                                        }

                                        __setColor(app, 0x00ffff00);
                                        setFont(0, KEY_DIR_6);
                                        // gatya_rare_tbl holds rates in hundredths of a percent.
                                        // The integer division drops the fraction, so 1250 is
                                        // shown as "12%".
                                        drawString_sub(app,
                                            str + "出現確率 " +
                                            gatya_rare_tbl[0][app.selOpt][num] / 100 +
                                            "%",
                                            draw_x + 480, draw_y + base_x + KEY_DIR_16 + KEY_DIR_10 + row / 4 * KEY_DIR_10, 9
                                        );
                                        // Two list slots make one line. The rate header uses the
                                        // first full line, so entries start on the second.
                                        row += 2;

                                        setFont(0, KEY_DIR_4);
                                        __setColor(app, 0x00ffffff);
                                        // Entries of page num start at have_item_list[num *
                                        // KEY_DIR_26], one int each. This differs from the item
                                        // lottery layout further down, which packs 7 ints per
                                        // entry.
                                        for (j = 0; j < app.shop_price_list[num]; j++)
                                        {
                                            drawString_sub(app,
                                                item_nam_tbl[app.have_item_list[num * KEY_DIR_26 + j]],
                                                draw_x + 184 - KEY_DIR_18 + (row % 2) * 344, draw_y + base_x + 84 + (row / 2) * KEY_DIR_10, 8
                                            );

                                            // Every entry on the page gets an equal share of the
                                            // page rate. Example: 1250 / 100 / 4 entries = 3.125,
                                            // which is passed to float_str_make with 2 digits. The
                                            // notice at the bottom of the page tells the player
                                            // that shown shares are cut at the third decimal.
                                            drawString_sub(app,
                                                float_str_make(gatya_rare_tbl[0][app.selOpt][num] / 100.0f / app.shop_price_list[num], 2) + "%",
                                                draw_x + 250 - KEY_DIR_ANA_ALL + 184 - KEY_DIR_18 + (row % 2) * 344, draw_y + base_x + 84 + (row / 2) * KEY_DIR_10, 8
                                            );

                                            // A non-zero result from tex_fbx_chg_soubi_chk marks
                                            // the entry with a star drawn KEY_DIR_8 px left of its
                                            // name. The category 0 footnote below explains the
                                            // star.
                                            if (tex_fbx_chg_soubi_chk(app.have_item_list[num * KEY_DIR_26 + j]) != 0)
                                            {
                                                drawString_sub(app,
                                                    "★",
                                                    draw_x + 184 - KEY_DIR_18 + (row % 2) * 344 - KEY_DIR_8, draw_y + base_x + 84 + (row / 2) * KEY_DIR_10, 8
                                                );
                                            }

                                            row++;
                                        }
                                        setFont(0, KEY_DIR_6);
                                        // Rounds row up to an even number so whatever follows
                                        // starts on a fresh line; 5 becomes 6.
                                        row = (row + 1) / 2 * 2;
                                    }

                                    // The star footnote is drawn only for category 0, the same
                                    // category that shows the rarity name in the header.
                                    if (gatya_category_tbl[cat_row, app.selEqu] == 0)
                                    {
                                        setFont(0, KEY_DIR_3);
                                        __setColor(app, 0x00ffffff);
                                        drawString_sub(app, "★付きのものは、装備時に戦闘中のキャラの見た目が変わります。",
                                            draw_x + 480, draw_y + base_x + KEY_DIR_MENU - KEY_DIR_16 + KEY_DIR_26 + KEY_DIR_2 + 308, 9
                                        );
                                    }
                                }
                                else if (
                                    (app.selOpt != 0 && num == 4) ||
                                    (app.selOpt == 0 && num == 2)
                                ) {
                                    __setColor(app, 0x00ffff00);
                                    setFont(0, KEY_DIR_6);
                                    drawString_sub(app, "付与される効果と確率",
                                        draw_x + 480, draw_y + base_x + KEY_DIR_MENU + 10, 9
                                    );

                                    row = 0;
                                    // mark_flg is cleared for each page, so the footnote depends
                                    // only on the effects of the page being drawn.
                                    mark_flg = 0;
                                    setFont(0, KEY_DIR_4);
                                    // One pass per effect group. Group i's rate is
                                    // gatya_rare_tbl[1][selOpt][i], and the group's effects are
                                    // gatya_op_tbl[selOpt][i].
                                    for (i = 0; i < gatya_op_tbl[app.selOpt].Length; i++)
                                    {
                                        __setColor(app, 0x00ffff00);
                                        setFont(0, KEY_DIR_6);
                                        drawString_sub(app,
                                            "付与確率【" + (gatya_rare_tbl[1][app.selOpt][i] / 100) + "％】",
                                            draw_x + 480, draw_y + base_x + KEY_DIR_MENU + KEY_DIR_16 + KEY_DIR_10 + row / 3 * KEY_DIR_10 + i * KEY_DIR_10, 9
                                        );

                                        setFont(0, KEY_DIR_4);
                                        // The effect list uses three columns, so the group header
                                        // takes three slots. The y of every line also adds i *
                                        // KEY_DIR_10, which leaves an extra gap before each group.
                                        row += 3;
                                        for (j = 0; j < gatya_op_tbl[app.selOpt][i].Length; j++)
                                        {
                                            __setColor(app, 0x00ffffff);
                                            // Effect ids 9, 10 and 11 are drawn in the highlight
                                            // colour and set mark_flg, which adds the footnote
                                            // under the table.
                                            if (gatya_op_tbl[app.selOpt][i][j] == 9 ||
                                                gatya_op_tbl[app.selOpt][i][j] == 10 ||
                                                gatya_op_tbl[app.selOpt][i][j] == 11)
                                            {
                                                __setColor(app, 0x0000ffff);
                                                mark_flg = 1;
                                            }

                                            // add_para_name is read at effect - 1, so the effect
                                            // ids stored in gatya_op_tbl must lie in 1..66.
                                            drawString_sub(app,
                                                add_para_name[gatya_op_tbl[app.selOpt][i][j] - 1],
                                                draw_x + 184 - KEY_DIR_18 + (row % 3) * 226, draw_y + base_x + KEY_DIR_MENU + KEY_DIR_16 + KEY_DIR_10 + row / 3 * KEY_DIR_10 + i * KEY_DIR_10, 8
                                            );

                                            // The effects in a group share the group rate equally;
                                            // 3000 over 4 effects shows 7.5%.
                                            drawString_sub(app,
                                                float_str_make(gatya_rare_tbl[1][app.selOpt][i] / 100.0f / gatya_op_tbl[app.selOpt][i].Length, 2) + "%",
                                                draw_x + 184 - KEY_DIR_18 + 150 + (row % 3) * 226, draw_y + base_x + KEY_DIR_MENU + KEY_DIR_16 + KEY_DIR_10 + row / 3 * KEY_DIR_10 + i * KEY_DIR_10, 8
                                            );
                                            // Moves to the next of three columns, 226 px apart,
                                            // starting at draw_x + 184 - KEY_DIR_18.
                                            row++;
                                        }
                                        // Rounds row up to a multiple of 3 so the next group
                                        // starts on its own line; 7 becomes 9.
                                        row = (row + 1) / 3 * 3;
                                    }

                                    setFont(0, KEY_DIR_6);
                                    // The footnote appears only when a highlighted effect (9, 10
                                    // or 11) was drawn on this page.
                                    if (mark_flg > 0)
                                    {
                                        __setColor(app, 0x0000ffff);
                                        drawString_sub(app, "青文字の項目は、武器創生だけで付与される効果です。",
                                            draw_x + 480, draw_y + base_x + 516, 9
                                        );
                                    }
                                }
                                else
                                {
                                    __setColor(app, 0x00ffff00);
                                    setFont(0, KEY_DIR_6);
                                    
                                    // Stats page, drawn for every page after the effect page: ATK
                                    // by rarity, slot count by rarity, then effect levels with
                                    // their rates.
                                    drawString_sub(app, "強さ\u3000（レアリティ別に応じて付加されるATK値）\u3000\u3000\u3000\u3000",
                                        draw_x + 480, draw_y + base_x + KEY_DIR_MENU - KEY_DIR_4, 9
                                    );

                                    // For category 0 the rarity names start one entry later in
                                    // gatya_rare_str_tbl, matching the + 1 used for the weapon
                                    // list header.
                                    j = 0;
                                    if (gatya_category_tbl[cat_row, app.selEqu] == 0)
                                    {
                                        j = 1;
                                    }

                                    setFont(0, KEY_DIR_4);
                                    __setColor(app, 0x00ffffff);
                                    // One ATK line per rarity, KEY_DIR_10 px apart. The rarity
                                    // name sits at x 580 and the value at 300 + KEY_DIR_16.
                                    for (i = 0; i < gatya_atk_tbl[app.selOpt].Length; i++)
                                    {
                                        drawString_sub(app, gatya_rare_str_tbl[i + j],
                                            draw_x + 300 + 360 - 80, draw_y + base_x + KEY_DIR_MENU - KEY_DIR_4 + KEY_DIR_10 + i * KEY_DIR_10, 9
                                        );
                                        drawString_sub(app, "ATK +" + get_str_small_num(app, gatya_atk_tbl[app.selOpt][i], 1),
                                            draw_x + 300 + KEY_DIR_16, draw_y + base_x - KEY_DIR_4 + KEY_DIR_MENU + KEY_DIR_10 + i * KEY_DIR_10, 9
                                        );
                                    }

                                    setFont(0, KEY_DIR_6);
                                    __setColor(app, 0x00ffff00);
                                    drawString_sub(app, "スロット数\u3000（レアリティ別に応じて付加されるスロットの数）",
                                        draw_x + 480, draw_y + base_x + KEY_DIR_MENU - 8 + KEY_ALL_WORK_IDX, 9
                                    );

                                    setFont(0, KEY_DIR_4);
                                    __setColor(app, 0x00ffffff);
                                    // One slot-count line per rarity. The value comes from
                                    // gatya_op_num_tbl through get_str_large_num.
                                    for (i = 0; i < gatya_op_num_tbl[app.selOpt].Length; i++)
                                    {
                                        drawString_sub(app, gatya_rare_str_tbl[i + j],
                                            draw_x + 300 + 360 - 80, draw_y + base_x + KEY_DIR_MENU - 8 + 144 + i * KEY_DIR_10, 9
                                        );

                                        // cnt is reused here. The page indicator already used its
                                        // page count earlier in this frame.
                                        cnt = gatya_op_num_tbl[app.selOpt][i];
                                        drawString_sub(app, get_str_large_num(app, cnt, 1),
                                            draw_x + 300 + KEY_DIR_16, draw_y + base_x + KEY_DIR_MENU - 8 + 144 + i * KEY_DIR_10, 9
                                        );
                                    }

                                    setFont(0, KEY_DIR_6);
                                    __setColor(app, 0x00ffff00);
                                    drawString_sub(app, "効果の強化値\u3000（上記で増えたスロットの数分、確率によって設定）",
                                        draw_x + 480, draw_y + base_x + KEY_DIR_MENU - 8 + 240, 9
                                    );

                                    setFont(0, KEY_DIR_4);
                                    drawString_sub(app, "※スタン･ＨＰ自動回復･ＭＰ自動回復の３つの効果の強化値は1/4になります。",
                                        draw_x + 480, draw_y + base_x + KEY_DIR_MENU - 8 + KEY_DIR_6 + 240, 9
                                    );

                                    setFont(0, KEY_DIR_4);
                                    __setColor(app, 0x00ffffff);
                                    setFont(0, KEY_DIR_4);
                                    // gatya_rare_tbl[2][selOpt] holds one rate per level in
                                    // hundredths of a percent; gatya_op_lv_tbl holds the level
                                    // shown beside it.
                                    for (i = 0; i < gatya_rare_tbl[2][app.selOpt].Length; i++)
                                    {
                                        // Levels with a zero or negative rate are not listed.
                                        // Their line stays empty, because y is still computed from
                                        // i.
                                        if (gatya_rare_tbl[2][app.selOpt][i] <= 0)
                                            continue;

                                        drawString_sub(app,
                                            float_str_make(gatya_rare_tbl[2][app.selOpt][i] / 100.0f, 2) + "%",
                                            draw_x + 300 - 80 + 360, draw_y + base_x + KEY_DIR_6 + KEY_DIR_MENU - 8 + 264 + i * KEY_DIR_10, 9
                                        );

                                        drawString_sub(app,
                                            "" + get_str_large_num(app, gatya_op_lv_tbl[app.selOpt][i], 1),
                                            draw_x + 300 + KEY_DIR_16, draw_y + base_x + KEY_DIR_MENU + KEY_DIR_6 - 8 + 264 + i * KEY_DIR_10, 9
                                        );
                                    }

                                    __setColor(app, 0x00ffff00);
                                    __setColor(app, 0x00ffffff);
                                    setFont(0, KEY_DIR_4);
                                    __setColor(app, 0x00ffff00);
                                }

                                // These two notice lines are drawn on every page of this layout,
                                // below the page's own content.
                                __setColor(app, 0x00f09090);
                                setFont(0, KEY_DIR_3);
                                drawString_sub(app, "※個別の提供割合表示は小数第三位以下を切り捨てているため、合算しても100％に達しない場合があります。",
                                    draw_x + 480, draw_y + base_x + KEY_DIR_MENU - KEY_DIR_16 + KEY_DIR_26 + KEY_DIR_2 + 330, 9
                                );
                                drawString_sub(app, "  実際の提供割合については、小数第三位以下の四捨五入や切り捨ては行っておりません。 　　　　　　　　",
                                    draw_x + 480, draw_y + base_x + KEY_DIR_MENU - KEY_DIR_16 + KEY_DIR_26 + KEY_DIR_2 + 352, 9
                                );
                            }
                            else
                            {
                                // Item lottery pages. have_item_list stores 7 ints per entry, and
                                // the pages are packed back to back. The loop sums the entry
                                // counts of the earlier pages to get the first entry of page num.
                                // Example: counts {3, 5} and num 2 give idx 8, so the first entry
                                // is at have_item_list[56].
                                cnt = 0;
                                // row, idx and mark_flg restart for each page drawn, so the
                                // neighbour page does not inherit the current page's layout or
                                // footnote.
                                row = 0;
                                idx = 0;
                                mark_flg = 0;
                                // For page 0 the loop does not run and idx stays 0, so the first
                                // page starts at have_item_list[0].
                                for (i = 0; i < num; i++)
                                {
                                    idx += app.shop_price_list[i];
                                }

                                // The loop above leaves i equal to num, and cnt is 0, so this
                                // reads shop_price_list[num], the entry count of the current page.
                                // The rarity label below uses i + 1 for the same reason.
                                if (app.shop_price_list[cnt * 4 + i] > 0)
                                {
                                    __setColor(app, 0x00ffff00);
                                    setFont(0, KEY_DIR_6);
                                    drawString_sub(app, "【手に入るアイテム】",
                                        draw_x + 480, draw_y + base_x + KEY_DIR_16, 9
                                    );

                                    // i equals num here, so the rarity label is
                                    // gatya_rare_str_tbl[num + 1], the same offset used for the
                                    // category 0 weapon header.
                                    str = gatya_rare_str_tbl[i + 1];

                                    __setColor(app, 0x00ffff00);
                                    // The header rate comes from gatya_rare_tbl[3], the item
                                    // lottery's table, instead of [0] used by the weapon list.
                                    drawString_sub(app,
                                        str + "出現確率 " +
                                        gatya_rare_tbl[3][app.selOpt][num] / 100 +
                                        "%",
                                        draw_x + 480, draw_y + base_x + KEY_DIR_16 + KEY_DIR_10, 9
                                    );
                                    row += 2;

                                    __setColor(app, 0x00ffffff);
                                    setFont(0, KEY_DIR_4);
                                    // Each entry reads the first int of its 7-int block at (idx +
                                    // j) * 7. The other six ints are not read here.
                                    for (j = 0; j < app.shop_price_list[cnt * 4 + i]; j++)
                                    {
                                        __setColor(app, 0x00ffffff);
                                        // Bit 0x1000 marks a growth board rather than an item, and
                                        // the low 12 bits are the board id. Boards for which
                                        // spe_board_chk is non-zero are drawn in red and set
                                        // mark_flg, which adds the footnote below the list.
                                        if ((app.have_item_list[idx * 7 + j * 7] & 0x1000) != 0)
                                        {
                                            // spe_board_chk receives the board id with the 0x1000
                                            // marker removed.
                                            if (spe_board_chk(app, app.have_item_list[idx * 7 + j * 7] & 0xfff) != 0)
                                            {
                                                __setColor(app, 0x00ff0000);
                                                mark_flg = 1;
                                            }

                                            drawString_sub(app,
                                                GetBoardName((app.have_item_list[idx * 7 + j * 7] & 0xfff), 1) + "の成長盤",
                                                draw_x + 184 - KEY_DIR_18 + (row % 2) * 344, draw_y + base_x + 84 + (row / 2) * KEY_DIR_10, 8
                                            );
                                        }
                                        else
                                        {
                                            drawString_sub(app,
                                                item_nam_tbl[app.have_item_list[idx * 7 + j * 7]],
                                                draw_x + 184 - KEY_DIR_18 + (row % 2) * 344, draw_y + base_x + 84 + (row / 2) * KEY_DIR_10, 8
                                            );
                                        }

                                        // Each entry shows an equal share of the page rate.
                                        // Example: 2000 over 5 entries gives 20 / 5 = 4, which is
                                        // passed to float_str_make with 2 digits.
                                        drawString_sub(app,
                                            float_str_make(gatya_rare_tbl[3][app.selOpt][num] / 100.0f / app.shop_price_list[cnt * 4 + i], 2) + "%",
                                            draw_x - KEY_DIR_ANA_ALL + 250 + 184 - KEY_DIR_18 + (row % 2) * 344, draw_y + base_x + 84 + (row / 2) * KEY_DIR_10, 8
                                        );
                                        row++;
                                    }
                                    idx += j;

                                    setFont(0, KEY_DIR_10);
                                    row = (row + 1) / 2 * 2;
                                }

                                // The red board footnote is drawn only if a board on this page
                                // passed spe_board_chk.
                                if (mark_flg > 0)
                                {
                                    __setColor(app, 0x0000ffff);
                                    drawString_sub(app, "赤文字の成長盤は3枚手に入ります。",
                                        draw_x + 480, draw_y + base_x + 470, 9
                                    );
                                }

                                __setColor(app, 0x00f09090);
                                setFont(0, KEY_DIR_3);
                                drawString_sub(app, "※個別の提供割合表示は小数第三位以下を切り捨てているため、合算しても100％に達しない場合があります。",
                                    draw_x + 480, draw_y + base_x + KEY_DIR_MENU - KEY_DIR_16 + KEY_DIR_26 + KEY_DIR_2 + 330, 9
                                );
                                drawString_sub(app, "  実際の提供割合については、小数第三位以下の四捨五入や切り捨ては行っておりません。 　　　　　　　　",
                                    draw_x + 480, draw_y + base_x + KEY_DIR_MENU - KEY_DIR_16 + KEY_DIR_26 + KEY_DIR_2 + 352, 9
                                );
                            }
                        }

                        // Puts back the default 2D request and clipping. The arrows below must be
                        // drawn after this, not under the drag transform.
                        if (app.menu_pos_add_x != 0)
                        {
                            // Runs only when the drag branch above changed the 2D request, so the
                            // two must stay paired.
                            req_flush(1);
                            g2d_req_init(layer_zoom[cam_layer], -1);
                            clip_enable_flg = true;
                        }

                        __setColor(app, 0x00ffffff);
                        // The arrows move 0..3 px outward, one step every 4 frames. Their touch
                        // keys sit 2 px below the art.
                        draw_ptn_sub2(app, 72, 102 - app.sysTim / 4 % 4, base_x + 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                        // The left arrow's key is KEY_DIR_SC_UP. kakin_gatya_ctrl adds 2 mod 3 for
                        // it, stepping the page back by one.
                        sys_key_req(KEY_DIR_SC_UP, 76, base_x + 250 + 2, 84, 60, 1, 2);
                        draw_ptn_sub2(app, 73, 822 + app.sysTim / 4 % 4, base_x + 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                        // The right arrow's key is KEY_DIR_SC_DN. kakin_gatya_ctrl adds 1 mod 3
                        // for it.
                        sys_key_req(KEY_DIR_SC_DN, 817, base_x + 250 + 2, 82, 60, 1, 2);
                    }
                    else if (app.selItm == 5 || app.selItm == 6 || app.selItm == 10)
                    {
                        // selItm 6 is set by kakin_gatya_go when the held weapons are at their
                        // limit; kakin_gatya_ctrl returns to the pages from it on key 14 or back.
                        if (app.selItm == 6)
                        {
                            // Inventory full. The lottery object is released so it does not
                            // outlive this screen.
                            fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);

                            draw_ptn(app, 1297, 146, 140);
                            __setColor(app, 0xffffff);

                            string[] table = {
                                            "アイテムがいっぱいなので、これ以上",
                                            "創生に挑戦できません。",
                                        };
                            drawString_sub(app, table[0], 480, 271, 9);
                            drawString_sub(app, table[1], 480, 297, 9);

                            // This pattern moves down 0..4 px, changing every 4 frames, because
                            // sysTim / 4 % 5 cycles through five values.
                            draw_ptn(app, 77, 726, 420 + app.sysTim / 4 % 5);

                            // Destroy Gatya Object
                            if (GatyaObject != null)
                            {
                                GatyaObject.Destroy();
                                GatyaObject = null;
                            }

                            // The full-screen dismiss key is registered only while
                            // twitter_req_stat is 0.
                            if(twitter_req_stat == 0) sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
                        }
                        else
                        {
                            // genCnt 0 is the animation phase: it draws the skip button and
                            // watches for a skip or for the animation end.
                            if (app.genCnt == 0)
                            {
                                // gatya_skip_flg decides whether the animation phase shows a skip
                                // button at all.
                                if (app.gatya_skip_flg == 0)
                                {
                                    // Draw Skip Button
                                    pos = 0;
                                    flg = KEY_DIR_2;
                                    __setColor(app, 0x002c2113);
                                    setShadowColor(app, 0x00000000);
                                    // sys_save[KEY_DIR_17] gates every cursor highlight on this
                                    // screen: the skip button, the tabs, the page buttons, the
                                    // review button and the SEP button. With it at 0, none of them
                                    // is highlighted.
                                    if (app.sys_save[KEY_DIR_17] != 0)
                                    {
                                        __setColor(app, 0x00ffff00);
                                        flg |= 0x4000;
                                        pos = 0;
                                    }

                                    // The skip button sits at x 744, y 100, 150 px wide, with
                                    // touch key 0x12.
                                    draw_win_cur_area(app, 744, 100, 150, KEY_DIR_ANA_ALL, flg, pos, 100, 0x12);
                                    drawString_sub(app, "スキップ", 819, 100 + (KEY_DIR_ANA_ALL - font_size) / 2, 9);

                                    if (GatyaObject != null)
                                    {
                                        // While GatyaObject.key is 1, it is reset to 0 and skip
                                        // input is not read on that frame.
                                        if (GatyaObject.key == 1)
                                        {
                                            GatyaObject.key = 0;
                                        }
                                        else
                                        {
                                            // Either trigger skips. The camera shake id, flag and
                                            // timer are cleared before the animation is ended, so
                                            // no shake carries over into the result screen.
                                            if ((app.joyTrg & 1280L) != 0 ||
                                                (app.joyTrg & _KEY_DIR_4) != 0
                                            ) {
                                                // genCnt 1 moves the next frame into the result
                                                // phase. The camera shake reset below happens in the
                                                // same frame as the skip.
                                                app.genCnt = 1;
                                                cam_shake_set_id = -1;
                                                cam_shake_flg = false;
                                                cam_shake_time = 0;

                                                GatyaObject.EndAnimation();
                                            }

                                            // Reaching the natural end of the animation also moves
                                            // on to the result phase.
                                            if (GatyaObject.endAnimation == true)
                                            {
                                                // Checked on every frame of the phase, so an
                                                // animation that ends by itself moves on without
                                                // input.
                                                app.genCnt = 1;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // With gatya_skip_flg set, this phase draws no skip button and
                                    // only sets not_flip_cnt.
                                    app.not_flip_cnt = 1;
                                }
                            }
                            else if (app.genCnt == 1)
                            {
                                // genCnt 1 is the result phase. Without a GatyaObject, a single
                                // result is shown from app.generate_data. With one, its result
                                // list is shown with a movable cursor.
                                string result_str = "";
                                // The 0x7f000000 fill covers the whole 960x640 screen before the
                                // result panel is drawn, so the panel stands over the scene.
                                fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
                                // No GatyaObject means a single draw, shown from app.generate_data
                                // and code_put_work_str.
                                if (GatyaObject == null)
                                {
                                    draw_ptn(app, 1297, 146, 140);

                                    // Rarity Mark
                                    i = 0;
                                    // Rarity names and marks are offset by one unless
                                    // kakin_gatya_flg is 1. The mark pattern is 407 plus the
                                    // rarity.
                                    if (app.kakin_gatya_flg != 1)
                                    {
                                        i = 1;
                                    }
                                    // The rarity name is bracketed with 【】 and drawn left-aligned
                                    // at x 408, next to the mark at 366.
                                    __setColor(app, 0x00ffff00);
                                    drawString_sub(app, "【" + gatya_rare_str_tbl[app.gatya_rare + i] + "】", 408, 200, 8);
                                    // The mark pattern and the name use the same index gatya_rare
                                    // + i, so they always show the same rarity.
                                    draw_ptn_sub2(app, 407 + (app.gatya_rare + i), 366, 190, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0, 100, 100, 0, 0, 0, 0, 0, 0);

                                    __setColor(app, 0x00ffffff);
                                    // Mode 0 is the weapon lottery, which kakin_gatya_ctrl selects
                                    // for categories 0 and 2. Mode 1 (category 1) takes the other
                                    // branch.
                                    if (app.kakin_gatya_mode == 0)
                                    {
                                        setFont(0, KEY_DIR_8);
                                        // code_put_work_str[0] holds the weapon name that
                                        // kakin_gatya_go filled in after a single weapon draw.
                                        _code_drawString2(app, app.code_put_work_str[0], 0, 230, 0, 1, 0);
                                        draw_ptn(app, 77, 686, 420 + app.sysTim / 4 % 5);

                                        // Values of 220 or more are used directly as the item
                                        // index. Smaller values pick a weapon slot whose scr_hensu
                                        // word packs option data in bits 8..15 and an item offset
                                        // in bits 0..7. Example: 0x0305 gives option value 3 and
                                        // item index 105.
                                        if (app.generate_data[0] >= 220)
                                        {
                                            idx = app.generate_data[0];
                                        }
                                        else
                                        {
                                            // The option byte (bits 8..15 of the slot's scr_hensu
                                            // word) decides the slot count. The options are drawn
                                            // only when that count is above 0.
                                            i = get_wep_slot_num(app, (short)((app.scr_hensu[1740 + app.selUse] >> 8) & 0xff));
                                            if (i > 0)
                                            {
                                                wep_option_draw(app, 346 - (i - 1) * 0, 356,
                                                    (short)((app.scr_hensu[1740 + app.selUse] >> 8) & 0xff), 4
                                                );
                                            }

                                            idx = ((short)(app.scr_hensu[1740 + app.selUse] & 0xff) + 100);
                                        }

                                        __setColor(app, 0x00ffffff);
                                        setFont(0, KEY_DIR_6);
                                        int max_len = 0;
                                        // The first pass only measures, so both description lines
                                        // use one layout chosen from the longer of them.
                                        for (j = 0; j < 2; j++)
                                        {
                                            // item_setumei_tbl holds two description lines per
                                            // item, at idx*2 and idx*2+1. The longer of the two
                                            // picks one layout for both lines, so they stay
                                            // aligned.
                                            if (get_quest_setumei_chg(app, item_setumei_tbl[(idx << 1) + j]).Length > max_len)
                                            {
                                                max_len = get_quest_setumei_chg(app, item_setumei_tbl[(idx << 1) + j]).Length;
                                            }
                                        }

                                        for (j = 0; j < 2; j++)
                                        {
                                            // Text of KEY_DIR_19 chars or more switches to the
                                            // smaller font at x 226. Text shorter than KEY_DIR_1
                                            // starts at x 296, and everything between starts at x
                                            // 232.
                                            if (max_len >= KEY_DIR_19)
                                            {
                                                setFont(0, KEY_DIR_4);
                                                drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(idx << 1) + j]),
                                                    226, 304 + j * KEY_DIR_6, 8
                                                );
                                            }
                                            else if (max_len < KEY_DIR_1)
                                            {
                                                drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(idx << 1) + j]),
                                                    296, 304 + j * KEY_DIR_6, 8
                                                );
                                            }
                                            else
                                            {
                                                drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(idx << 1) + j]),
                                                    232, 304 + j * KEY_DIR_6, 8
                                                );
                                            }
                                        }

                                        // The font is reset after the description, which may have
                                        // switched to the smaller KEY_DIR_4 font.
                                        setFont(0, KEY_DIR_6);

                                        // Item Icon
                                        draw_ptn_sub2(app,
                                            get_item_icon(idx),
                                            168, 304, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0
                                        );

                                        setFont(0, KEY_DIR_10);
                                    }
                                    else
                                    {
                                        setFont(0, KEY_DIR_8);
                                        // In this mode generate_data[0] is a count of result
                                        // lines, not an item index as in mode 0.
                                        for (i = 0; i < app.generate_data[0]; i++)
                                        {
                                            result_str = app.code_put_work_str[i] + "を手に入れました！";
                                            drawString_sub(app, result_str, 480, 230, 9);
                                        }

                                        // In the non-weapon mode the icon and description come
                                        // from generate_data[2], not from generate_data[0].
                                        idx = app.generate_data[2];
                                        // The icon uses the same index as the description lines
                                        // below, so both show the same item.
                                        draw_ptn_sub2(app, get_item_icon(idx), 168, 304, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);

                                        setFont(0, KEY_DIR_6);
                                        int max_len = 0;
                                        for (j = 0; j < 2; j++)
                                        {
                                            if (get_quest_setumei_chg(app, item_setumei_tbl[(idx << 1) + j]).Length > max_len)
                                            {
                                                max_len = get_quest_setumei_chg(app, item_setumei_tbl[(idx << 1) + j]).Length;
                                            }
                                        }


                                        for (j = 0; j < 2; j++)
                                        {
                                            if (max_len >= KEY_DIR_19)
                                            {
                                                setFont(0, KEY_DIR_4);
                                                drawString_sub(app,
                                                    get_quest_setumei_chg(app, item_setumei_tbl[(idx << 1) + j]),
                                                    226, 304 + j * KEY_DIR_6, 8
                                                );
                                            }
                                            else if (max_len < KEY_DIR_1)
                                            {
                                                drawString_sub(app,
                                                    get_quest_setumei_chg(app, item_setumei_tbl[(idx << 1) + j]),
                                                    296, 304 + j * KEY_DIR_6, 8
                                                );
                                            }
                                            else
                                            {
                                                drawString_sub(app,
                                                    get_quest_setumei_chg(app, item_setumei_tbl[(idx << 1) + j]),
                                                    232, 304 + j * KEY_DIR_6, 8
                                                );
                                            }
                                        }

                                        setFont(0, KEY_DIR_6);
                                        draw_ptn(app, 77, 726, 420 + app.sysTim / 4 % 5);
                                        setFont(0, KEY_DIR_10);
                                    }

                                    // Key 14 covers the whole screen, so a tap anywhere dismisses
                                    // the single result.
                                    sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
                                }
                                else
                                {
                                    // Forces the animation to end before the result list is shown.
                                    if (GatyaObject.endFlag == false)
                                        GatyaObject.EndAnimation();

                                    // Two windows frame the result list view: a strip at y 80 and
                                    // a larger area at y 280.
                                    window_draw(app, KEY_DIR_18, 80, 896, 76, 1, 0, 100);
                                    window_draw(app, KEY_DIR_18, 280, 896, SYS_KEY_BUTTON_ON, 1, 0, 100);

                                    // The list is read again every frame, and the input below may
                                    // change the select index before it is used.
                                    List<Gatya.Item> result = GatyaObject.GetList();

                                    // For Controller
                                    if ((app.joyTrg & 67076096L) != 0)
                                    {
                                        snd_req_sub(app, KEY_DIR_10, 1);
                                        // get_sc_key_idx turns the pressed key bit into an index,
                                        // and the minus one makes the first key pick entry 0.
                                        GatyaObject.select = get_sc_key_idx(app.joyTrg & 67076096L) - 1;
                                    }

                                    // For Controller
                                    if ((app.joyTrg & 128L) != 0)
                                    {
                                        snd_req_sub(app, KEY_DIR_10, 1);
                                        // The shoulder keys step select by one. The up and down
                                        // keys go through GatyaObject's MoveUp and MoveDown
                                        // instead.
                                        GatyaObject.select -= 1;
                                    }
                                    else if ((app.joyTrg & 64L) != 0)
                                    {
                                        snd_req_sub(app, KEY_DIR_10, 1);
                                        GatyaObject.select += 1;
                                    }
                                    else if ((app.joyTrg & 1L) != 0)
                                    {
                                        snd_req_sub(app, KEY_DIR_10, 1);
                                        GatyaObject.MoveUp();
                                    }
                                    else if ((app.joyTrg & 8L) != 0)
                                    {
                                        snd_req_sub(app, KEY_DIR_10, 1);
                                        GatyaObject.MoveDown();
                                    }

                                    // Read after the input handling, so this frame's highlight and
                                    // detail panel follow the latest move. result[select] below
                                    // requires select to lie inside result.
                                    int select = GatyaObject.select;
                                    // Icons
                                    for (int i2 = 0; i2 < result.Count; i2++)
                                    {
                                        // Each result's place comes from GatyaObject, based on the
                                        // screen centre 480, 320, then raised KEY_DIR_18 px.
                                        int pos_x = GatyaObject.GetResultPosX(i2, 480);
                                        int pos_y = GatyaObject.GetResultPosY(i2, 320) - KEY_DIR_18;

                                        // The selected icon bobs with sysTim and flashes. Only
                                        // unselected icons register a touch key (KEY_DIR_1 +
                                        // index), so tapping the current icon does nothing here.
                                        if (select == i2)
                                        {
                                            // The result marks use 407 + Rarity without the
                                            // single-draw +1 offset, and the rarity name below
                                            // also reads gatya_rare_str_tbl[Rarity] directly.
                                            draw_ptn_sub2(app,
                                                407 + result[i2].Rarity,
                                                pos_x, pos_y + app.sysTim / 4 % 4,
                                                100, 100, 0, 100, icade_col_par_get(),
                                                0, 0, 0, 0, 0, 0
                                            );
                                        }
                                        else
                                        {
                                            draw_ptn(app,
                                                407 + result[i2].Rarity,
                                                pos_x, pos_y
                                            );
                                            // Keys KEY_DIR_1 + i2 are the range that
                                            // kakin_gatya_ctrl maps back to GatyaObject.select, so
                                            // tapping an icon selects it.
                                            sys_key_req(KEY_DIR_1 + i2, pos_x + 6, pos_y + 6, 84, 84, 1, 2);
                                        }
                                    }

                                    // The selected result's mark is drawn large at 392, 164, above
                                    // the text.
                                    draw_ptn_sub2(app, 
                                                   407 + result[select].Rarity,
                                                   392, 164, KEY_DIR_ASTER, KEY_DIR_ANA_ALL, 0, 100, 100, 0, 0, 0, 0, 0, 0
                                    );

                                    // Overwritten every frame with the selected entry's text,
                                    // which _code_drawString2 then reads from this slot.
                                    app.code_put_work_str[0] = result[select].text;

                                    __setColor(app, 0x00ffff00);
                                    drawString_sub(app,
                                                   "【" + gatya_rare_str_tbl[result[select].Rarity] + "】",
                                                   480, 172, 9
                                    );

                                    // Mode 0 shows a weapon with its options and two description
                                    // lines. The other mode shows a "got item" line with the
                                    // item's icon.
                                    if (app.kakin_gatya_mode == 0)
                                    {
                                        setFont(0, KEY_DIR_10);
                                        _code_drawString2(app, app.code_put_work_str[0], 0, 202, 0, 1, 0);

                                        // Weapon Name
                                        if (result[select].ItemID >= 220)
                                        {
                                            // IDs of 220 or more are items used directly. Smaller
                                            // IDs index a weapon slot in scr_hensu[1740 + ItemID].
                                            idx = result[select].ItemID;
                                        }
                                        else
                                        {
                                            // Here the slot comes from the selected result's
                                            // ItemID; the single-draw path uses selUse instead.
                                            i = get_wep_slot_num(app, (short)((app.scr_hensu[1740 + result[select].ItemID] >> 8) & 0xff));
                                            if (i > 0)
                                            {
                                                wep_option_draw(app,
                                                                266, 248,
                                                                (short)((app.scr_hensu[1740 + result[select].ItemID] >> 8) & 0xff), 4
                                                );
                                            }

                                            idx = ((short)(app.scr_hensu[1740 + result[select].ItemID] & 0xff) + 100);
                                        }

                                        __setColor(app, 0x00ffffff);
                                        setFont(0, KEY_DIR_10);
                                        for (j = 0; j < 2; j++)
                                        {
                                            drawString_sub(app,
                                                get_quest_setumei_chg(app, item_setumei_tbl[(idx << 1) + j]),
                                                100, 95 + j * KEY_DIR_10, 8
                                            );
                                        }

                                        // The item icon is drawn at 130, 194 at size
                                        // KEY_ALL_WORK_IDX, beside the description.
                                        draw_ptn_sub2(app,
                                            get_item_icon(idx),
                                            130, 194, KEY_ALL_WORK_IDX, KEY_ALL_WORK_IDX, 0, 100, 100, 0, 0, 0, 0, 0, 0
                                        );
                                    }
                                    else
                                    {
                                        __setColor(app, 0x00ffffff);
                                        setFont(0, KEY_DIR_10);
                                        // The text is drawn with alignment 1 at x 480, unlike the
                                        // centred 9 used for most lines.
                                        result_str = result[select].text +
                                                     "を手に入れました！";
                                        drawString_sub(app, result_str, 480, 202, 1);

                                        draw_ptn_sub2(app,
                                            get_item_icon(result[select].ItemID),
                                            144, 194, KEY_ALL_WORK_IDX, KEY_ALL_WORK_IDX, 0, 100, 100, 0, 0, 0, 0, 0, 0
                                        );
                                        // The description lines below are read from the selected
                                        // result's ItemID.
                                        idx = result[select].ItemID;

                                        setFont(0, KEY_DIR_10);
                                        for (j = 0; j < 2; j++)
                                        {
                                            drawString_sub(app,
                                                get_quest_setumei_chg(app, item_setumei_tbl[(idx << 1) + j]),
                                                100, 95 + j * KEY_DIR_10, 8
                                            );
                                        }
                                    }
                                }
                            }
                            else if (app.dialogFlg == 0)
                            {
                                // Destroy Gatya Object
                                if (GatyaObject != null)
                                {
                                    // Reaching genCnt 2 with no dialog open releases the lottery
                                    // object before the "draw again?" question is drawn.
                                    GatyaObject.Destroy();
                                    GatyaObject = null;
                                }

                                fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
                                // The question's cursor shows selPos flipped by (selPos + 1) & 1.
                                // kakin_gatya_ctrl sets selPos 1 (yes, key 15) on entry, which
                                // shows as entry 0. The keys are off while twitter_req_stat is
                                // non-zero.
                                sel_window_draw(app,
                                                146, 140,
                                                menu_sel_str_tbl[KEY_DIR_26],
                                                menu_sel_ans_str_tbl[KEY_DIR_26],
                                                2,
                                                ((app.selPos + 1) & 0x1),
                                                twitter_req_stat != 0 ? 0 : KEY_DIR_1,
                                                1, 0
                                );

                                __setColor(app, 0x00ffffff);
                                drawString_sub(app, "続けて、挑戦しますか？",
                                    480, 220, 9
                                );

                                __setColor(app, 0x00fff787);
                                // The cost line is chosen in the same order as the confirm dialog:
                                // ticket lottery first, then a single draw paid with a premium
                                // ticket, then SEP by mode and by single or repeated draw.
                                if (app.kakin_gatya_flg == 1)
                                {
                                    if (app.gatya_renzoku_flg != 0)
                                    {
                                        // gatya_10_price_tbl[0] is the ticket count for a repeated
                                        // ticket draw, the same amount kakin_gatya_go requires.
                                        drawString_sub(app, "ふくびきチケット" + get_str_small_num(app, gatya_10_price_tbl[0], 1) + "枚消費",
                                            480, 252, 9
                                        );
                                    }
                                    else
                                    {
                                        drawString_sub(app, "ふくびきチケット1枚消費",
                                            480, 252, 9
                                        );
                                    }
                                }
                                else if(GetTicket(app) > 0 && app.gatya_renzoku_flg == 0)
                                {
                                    drawString_sub(app, "プレミアムチケット1枚消費",
                                        480, 252, 9
                                    );
                                }
                                else
                                {
                                    if (app.kakin_gatya_mode == 0)
                                    {
                                        if (app.gatya_renzoku_flg != 0)
                                        {
                                            // gatya_10_price_tbl[1] is the repeated-draw SEP price
                                            // in mode 0, and [2] is the price in the other mode.
                                            drawString_sub(app, "" + get_str_small_num(app, gatya_10_price_tbl[1], 1) + "SEP消費",
                                                480, 252, 9
                                            );
                                        }
                                        else
                                        {
                                            // In mode 0 the single-draw price depends on selOpt;
                                            // every other mode always uses gatya_price_tbl[3].
                                            drawString_sub(app, "" + get_str_small_num(app, gatya_price_tbl[app.selOpt], 1) + "SEP消費",
                                                480, 252, 9
                                            );
                                        }
                                    }
                                    else
                                    {
                                        if (app.gatya_renzoku_flg != 0)
                                        {
                                            drawString_sub(app, "" + get_str_small_num(app, gatya_10_price_tbl[2], 1) + "SEP消費",
                                                480, 252, 9
                                            );
                                        }
                                        else
                                        {
                                            drawString_sub(app, "" + get_str_small_num(app, gatya_price_tbl[3], 1) + "SEP消費",
                                                480, 252, 9
                                            );
                                        }
                                    }
                                }

                            }

                            // Called at the end of every selItm 5 and 10 frame, after whichever
                            // genCnt phase drew.
                            draw_2d_req_draw(app);
                        }
                    }
                    else
                    {
                        // The pages step shows three pages, matching the % 3 that kakin_gatya_ctrl
                        // uses to wrap itemIdxSta.
                        cnt = 3;
                        cat_row = 1;
                        draw_x = sx = 0;
                        draw_y = ofs_y = 0;
                        if (app.menu_pos_add_x == 0)
                        {
                            // Two tabs above the pages with touch keys KEY_DIR_2 and KEY_DIR_2 +
                            // 1. kakin_gatya_ctrl opens the help on bit KEY_DIR_2.
                            for (i = 0; i < 2; i++)
                            {
                                // The list tab is not drawn or registered while the event is on.
                                if (i != 0)
                                {
                                    if (app.gatya_event_flg != 0) break;
                                }
                                __setColor(app, 0x002c2113);
                                flg = KEY_DIR_2;
                                pos = 0;
                                // selCurSubPos 3 is the pad cursor's position for the tabs. 0 and
                                // 1 are the page buttons and 2 is the SEP button.
                                if (app.selBtl == i && app.selCurSubPos == 3 && app.sys_save[KEY_DIR_17] != 0)
                                {
                                    pos = 0;
                                    flg |= 0x4000;
                                    __setColor(app, 0x00ffff00);
                                }

                                win_y = base_x + 2;
                                win_h = KEY_DIR_28;
                                window_draw(app, 652 + i * 142, win_y, 116, win_h, flg, pos, 100);
                                drawString_sub(app, tbl[i], 712 + i * 142, win_y + (win_h - font_size) / 2, 9);
                                // Tab keys are registered only on the pages step (selItm 0) with
                                // no dialog. Drawing alone does not make them pressable.
                                if (app.selItm == 0 && app.dialogFlg == 0)
                                    sys_key_req(KEY_DIR_2 + i, 652 + i * 142, win_y, 116, win_h, 1, 2);
                            }
                        }

                        if (app.menu_flick_jump_idx >= 0)
                        {
                            page_window_draw(app, 480, base_x + 306, KEY_DIR_10, KEY_DIR_26, cnt, app.menu_flick_jump_idx, 0, 960, 1);
                        }
                        else
                        {
                            page_window_draw(app, 480, base_x + 306, KEY_DIR_10, KEY_DIR_26, cnt, app.itemIdxSta, app.menu_pos_add_x, 960, 1);
                        }

                        drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
                        if (app.menu_pos_add_x != 0)
                        {
                            req_flush(1);
                            // This is the same transform as on the list step, but with ofs_y added
                            // to the y offset; ofs_y is 0 at this point.
                            g2d_req_init(layer_zoom[cam_layer],
                                (KEY_DIR_18 + screen_ofx),
                                (ofs_y - screen_ofy - (screen_height - bk_screen_height)),
                                896, 640,
                                448, 320, -1
                            );
                            clip_enable_flg = false;

                            sx -= (KEY_DIR_18 + screen_ofx);
                            ofs_y -= screen_ofy;

                            page_num = 2;
                        }
                        __setColor(app, 0x00ffffff);
                        setShadowColor(app, 0x00000000);
                        // page_idx follows the same rule as num on the list step: current page
                        // first, then the neighbour or the jump target.
                        page_idx = app.itemIdxSta;
                        for (page = 0; page < page_num; page++)
                        {
                            draw_x = sx + app.menu_pos_add_x;
                            if (page != 0 && app.menu_pos_add_x > 0)
                            {
                                flip = -1;
                            }

                            if (app.menu_flick_jump_idx >= 0 && page > 0)
                                page_idx = app.menu_flick_jump_idx;
                            else
                                page_idx += page * flip;

                            draw_x += 960 * (page * flip);
                            draw_y = ofs_y;
                            // The banner pattern is 432 plus the page's category.
                            draw_ptn_sub(app, 432 + gatya_category_tbl[cat_row, page_idx],
                                         draw_x + 130, draw_y + base_x + KEY_DIR_SHARP, 100, 100, 0
                            );

                            // Category 0 and category 1 pages each get two buttons, 304 px apart;
                            // the category 2 page gets one centred button.
                            if (gatya_category_tbl[cat_row, page_idx] == 0)
                            {
                                for (i = 0; i < 2; i++)
                                {
                                    int alpha = 100;
                                    if (app.selCurSubPos == i && app.sys_save[KEY_DIR_17] != 0)
                                    {
                                        alpha = icade_col_par_get();
                                    }
                                    // While the event is on, the second button is drawn dimmed and
                                    // gets no touch key (see below), leaving only the single draw.
                                    if (i == 1 && app.gatya_event_flg != 0)
                                    {
                                        alpha = KEY_DIR_16;
                                    }
                                    // Patterns 435 and 436 are the normal single and repeated
                                    // buttons. The event uses 439 and a held premium ticket uses
                                    // 440 for the single one.
                                    int ptn = 435 + i;
                                    if (i == 0 && app.gatya_event_flg != 0)
                                    {
                                        ptn = 439;
                                    }
                                    
                                    // The ticket art override runs after the event override but is
                                    // itself blocked while the event is on, so the event art
                                    // always wins.
                                    if( i == 0 && GetTicket(app) > 0 && app.gatya_event_flg == 0)
                                    {
                                        ptn = 440;
                                    }

                                    draw_ptn_sub2(app, ptn,
                                                    draw_x + KEY_DIR_18 + 150 + i * 304,
                                                    draw_y + base_x + 332 + KEY_DIR_4, 100, 100, 0,
                                                    alpha, 100, 0, 0, 0, 0, 0, 0);

                                    if (app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0)
                                    {
                                        if (i == 0 || app.gatya_event_flg == 0)
                                        {
                                            // The keys are 14 and 15, the two bits that
                                            // kakin_gatya_ctrl masks, turning the pressed one into
                                            // gatya_renzoku_flg for single or repeated.
                                            sys_key_req(14 + i, draw_x + KEY_DIR_18 + 150 + i * 304,
                                                draw_y + base_x + 332 + KEY_DIR_4, 292, 88, 1, 2);
                                        }
                                    }
                                }
                            }
                            else if (gatya_category_tbl[cat_row, page_idx] == 1)
                            {
                                for (i = 0; i < 2; i++)
                                {
                                    int alpha = 100;
                                    if (app.selCurSubPos == i && app.sys_save[KEY_DIR_17] != 0)
                                    {
                                        alpha = icade_col_par_get();
                                    }
                                    if (i == 1 && app.gatya_event_flg != 0)
                                    {
                                        alpha = KEY_DIR_16;
                                    }

                                    // Category 1 uses patterns 437 and 438, and 441 when a premium
                                    // ticket is held. The event override is the same 439.
                                    int ptn = 437 + i;
                                    if (i == 0 && app.gatya_event_flg != 0)
                                    {
                                        ptn = 439;
                                    }
                                    
                                    if(i == 0 && GetTicket(app) > 0 && app.gatya_event_flg == 0)
                                    {
                                        ptn = 441;
                                    }

                                    draw_ptn_sub2(app, ptn,
                                                    draw_x + KEY_DIR_18 + 150 + i * 304,
                                                    draw_y + base_x + 332 + KEY_DIR_4, 100, 100, 0,
                                                    alpha, 100, 0, 0, 0, 0, 0, 0);

                                    if (app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0)
                                    {
                                        if (i == 0 || app.gatya_event_flg == 0)
                                        {
                                            sys_key_req(14 + i, draw_x + KEY_DIR_18 + 150 + i * 304,
                                                draw_y + base_x + 332 + KEY_DIR_4, 292, 88, 1, 2);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Category 2 pages have a single button; ofs_btn moves its 420 px
                                // window to the middle.
                                int ofs_btn = 218;
                                // One button only. Its key 14 is read like the single-draw button,
                                // so the ticket lottery's draw is a single draw.
                                for (i = 0; i < 1; i++)
                                {
                                    __setColor(app, 0x002c2113);
                                    flg = KEY_DIR_2;
                                    pos = 0;
                                    if (app.selCurSubPos == i && app.sys_save[KEY_DIR_17] != 0)
                                    {
                                        pos = 0;
                                        flg |= 0x4000;
                                        __setColor(app, 0x00ffff00);
                                    }

                                    // The single button is moved down by KEY_DIR_23 instead of
                                    // KEY_DIR_4, and drawn as a window with its label.
                                    win_y = draw_y + base_x + 332 + KEY_DIR_23;
                                    win_h = KEY_DIR_ANA_ALL;
                                    window_draw(app, draw_x + KEY_DIR_18 + KEY_DIR_6 + i * 436 + ofs_btn, win_y, 420, win_h, flg, pos, 100);
                                    drawString_sub(app,
                                            tbl[2 + i],
                                            draw_x + KEY_DIR_18 + KEY_DIR_6 + 210 + i * 436 + ofs_btn, win_y + (win_h - font_size) / 2, 9);

                                    // Like the other page buttons, the key is only registered when
                                    // not dragging, on selItm 0 and without a dialog.
                                    if (app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0)
                                        sys_key_req(14 + i, draw_x + KEY_DIR_18 + KEY_DIR_6 + i * 436 + ofs_btn, win_y, 420, win_h, 1, 2);
                                }
                            }
                        }

                        if (app.menu_pos_add_x != 0)
                        {
                            req_flush(1);
                            g2d_req_init(layer_zoom[cam_layer], -1);
                            clip_enable_flg = true;
                        }

                        // The page arrows are hidden during the event. Their touch keys exist only
                        // while nothing is being dragged and no dialog is open.
                        if (app.gatya_event_flg == 0)
                        {
                            // The arrows here sit at x 66 and 856, further in than on the list
                            // step (102 and 822).
                            draw_ptn_sub2(app, 72, 66 - app.sysTim / 4 % 4,
                                base_x + 144, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);

                            draw_ptn_sub2(app, 73, 856 + app.sysTim / 4 % 4,
                                base_x + 144, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);

                            if (app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0)
                            {
                                // Left is KEY_DIR_SC_UP and right is KEY_DIR_SC_DN. From page 0,
                                // left goes to 2 and right to 1, as (0 + 2) % 3 and (0 + 1) % 3.
                                sys_key_req(KEY_DIR_SC_UP, KEY_DIR_26, base_x + 144 + 2, 84, 60, 1, 2);
                                sys_key_req(KEY_DIR_SC_DN, 851, base_x + 144 + 2, 82, 60, 1, 2);
                            }
                        }

                        // The confirm overlays are drawn after the pages so they cover them
                        // together with the dimming fill.
                        if (app.selItm == 1 || app.selItm == 9)
                        {
                            sx = 146;
                            sy = 140;
                            // The question text sits KEY_DIR_ANA_ALL3 px below the selection
                            // window's top at 140.
                            ofs_y = KEY_DIR_ANA_ALL3;
                            if (app.dialogFlg == 0)
                            {
                                // With genFlg set, the ticket confirm is shown, and only when
                                // kakin_gatya_flg is 1. Otherwise selItm 9 shows the general
                                // confirm with the cost.
                                if (app.genFlg != 0)
                                {
                                    // With genFlg set, the question window appears only for the
                                    // ticket lottery. Otherwise only the dimming fill is drawn.
                                    fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
                                    if (app.kakin_gatya_flg == 1)
                                    {
                                        // As with the draw-again question, the cursor shows selEqu
                                        // flipped. kakin_gatya_ctrl sets selEqu 1 (yes) on
                                        // opening, which shows as entry 0.
                                        sel_window_draw(app, sx, sy,
                                            menu_sel_str_tbl[KEY_DIR_ASTER], menu_sel_ans_str_tbl[KEY_DIR_ASTER],
                                            2, ((app.selEqu + 1) & 0x1), KEY_DIR_1, 1, 0
                                        );

                                        __setColor(app, 0x00ffffff);
                                        drawString_sub(app, "ふくびきチケットを消費して挑戦しますか？",
                                            480, sy + ofs_y, 9
                                        );


                                        __setColor(app, 0x00ffff00);
                                        drawString_sub(app, "（挑戦するを選択するとチケットを消費します）",
                                            480, sy + ofs_y + KEY_DIR_18, 9
                                        );
                                    }
                                }
                                else if (app.selItm == 9)
                                {
                                    fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
                                    sel_window_draw(app, sx, sy,
                                        menu_sel_str_tbl[KEY_DIR_SHARP], menu_sel_ans_str_tbl[KEY_DIR_SHARP],
                                        2, ((app.selEqu + 1) & 0x1), KEY_DIR_1, 1, 0
                                    );

                                    if (app.kakin_gatya_flg == 1)
                                    {
                                        __setColor(app, 0x00ffffff);
                                        drawString_sub(app, "ふくびきチケットを消費して挑戦しますか？",
                                            480, sy + ofs_y, 9
                                        );


                                        __setColor(app, 0x00ffff00);
                                        drawString_sub(app, "（挑戦するを選択するとチケットを消費します）",
                                            480, sy + ofs_y + KEY_DIR_18, 9
                                        );
                                    }
                                    else
                                    {
                                        __setColor(app, 0x00ffffff);
                                        // During the event no cost is named, which matches
                                        // kakin_gatya_go: it accepts any draw while
                                        // gatya_event_flg is set.
                                        if (app.gatya_event_flg == 0)
                                        {
                                            // The premium ticket covers only a single draw. A
                                            // repeated draw falls through to the SEP wording even
                                            // when tickets are held.
                                            if (GetTicket(app) > 0 && app.gatya_renzoku_flg == 0)
                                            {
                                                str = "プレミアムチケットを消費して1回挑戦します。";
                                                drawString_sub(app, str,
                                                    480, sy + ofs_y, 9
                                                );

                                                __setColor(app, 0x00ffff00);
                                                drawString_sub(app, "（挑戦するを選択するとプレミアムチケットを消費します）",
                                                    480, sy + ofs_y + KEY_DIR_18, 9
                                                );
                                            }
                                            else
                                            {
                                                if (app.kakin_gatya_mode == 0)
                                                {
                                                    if (app.gatya_renzoku_flg == 0)
                                                    {
                                                        // The single price in mode 0 is
                                                        // gatya_price_tbl[selOpt], the same value
                                                        // kakin_gatya_go compares against the SEP count.
                                                        str = "" + get_str_small_num(app, gatya_price_tbl[app.selOpt], 1) + "SEPを消費して1回挑戦しますか？";
                                                    }
                                                    else
                                                    {
                                                        // The repeated-draw price buys 11 draws, matching
                                                        // the "10枚で11回" button text.
                                                        str = "" + get_str_small_num(app, gatya_10_price_tbl[1], 1) + "SEPを消費して" + get_str_small_num(app, 11, 1) + "回挑戦しますか？";
                                                    }
                                                }
                                                else
                                                {
                                                    if (app.gatya_renzoku_flg == 0)
                                                    {
                                                        str = "" +
                                                            get_str_small_num(app, gatya_price_tbl[3], 1) +
                                                            "SEPを消費して1回挑戦しますか？";
                                                    }
                                                    else
                                                    {
                                                        // Mode 1 uses gatya_10_price_tbl[2] for the repeated
                                                        // draw and gatya_price_tbl[3] for the single one,
                                                        // matching kakin_gatya_go.
                                                        str = "" + get_str_small_num(app, gatya_10_price_tbl[2], 1) + "SEPを消費して" + get_str_small_num(app, 11, 1) + "回挑戦しますか？";

                                                    }
                                                }
                                                drawString_sub(app, str,
                                                        480, sy + ofs_y, 9
                                                );

                                                __setColor(app, 0x00ffff00);
                                                drawString_sub(app, "（挑戦するを選択するとSEPを消費します）",
                                                    480, sy + ofs_y + KEY_DIR_18, 9
                                                );
                                            }
                                        }
                                        else
                                        {
                                            __setColor(app, 0x00ffffff);
                                            drawString_sub(app, "挑戦しますか？",
                                                        480, sy + ofs_y + KEY_DIR_2, 9
                                            );
                                        }
                                    }
                                }
                            }
                        }

                        // Ex-Button
                        if (app.selCurSubPos == 2)
                            drawButtonKakinPointShop(app, true, ((app.sys_save[149] == 0) ? 1 : 0));
                        else
                            drawButtonKakinPointShop(app, false, ((app.sys_save[149] == 0) ? 1 : 0));
                    }
                }
                else if (app.selGrp == 2)
                {
                    // The purchase question. Key 14 (selAsk 0) asks the store for the purchase and
                    // key 15 cancels; either answer returns to the top rows.
                    string[] tbl__ = {
                                "購\u3000入",
                                "キャンセル",
                            };
                    ofs_y = base_x + KEY_DIR_10;
                    ofs_h = KEY_DIR_16;
                    __setColor(app, 0x00ffffff);

                    // Taiken mode mentions both the main purchase and SEP; the full version
                    // mentions SEP only.
                    if (kakin_taiken_flg == true)
                    {
                        // The first two lines sit at ofs_y and ofs_y + ofs_h; the rest start 102
                        // px lower, leaving a blank band between them.
                        drawStringCenter("一時的にゲームを中断して", 480, ofs_y);
                        drawStringCenter("通信を行い、本編購入／SEP購入画面に進みます。", 480, ofs_y + ofs_h);
                        drawStringCenter("購入結果が反映されない場合、", 480, ofs_y + 102);
                        drawStringCenter("「SEP情報の更新」を行ってみてください。", 480, ofs_y + 102 + ofs_h);
                        drawStringCenter("どうしてもうまくいかない場合、タイトル画面の", 480, ofs_y + 102 + ofs_h*2);
                        drawStringCenter("「攻略／お問合せ」からサポートへご連絡ください。", 480, ofs_y + 102 + ofs_h*3);
                    }
                    else
                    {
                        drawStringCenter("一時的にゲームを中断して", 480, ofs_y);
                        drawStringCenter("通信を行い、SEP購入画面に進みます。", 480, ofs_y + ofs_h);
                        drawStringCenter("購入結果が反映されない場合、", 480, ofs_y + 102);
                        drawStringCenter("「SEP情報の更新」を行ってみてください。", 480, ofs_y + 102 + ofs_h);
                        drawStringCenter("どうしてもうまくいかない場合、タイトル画面の", 480, ofs_y + 102 + ofs_h*2);
                        drawStringCenter("「攻略／お問合せ」からサポートへご連絡ください。", 480, ofs_y + 102 + ofs_h*3);
                    }
                    // Two answer buttons, highlighted by selAsk, with touch keys 0xe and 0xf.
                    for (i = 0; i < 2; i++)
                    {
                        __setColor(app, 0x002c2113);
                        setShadowColor(app, 0x00000000);
                        flg = KEY_DIR_2;
                        pos = 0;
                        if (app.selAsk == i)
                        {
                            __setColor(app, 0x00ffff00);
                            flg |= 0x4000;
                            pos = 0;
                        }

                        // Buttons at y 380 and 450, 62 px high.
                        win_y = base_x + 300 + i*70;
                        win_h = 62;
                        draw_win_cur_area(app, 0x11c, win_y, 392, win_h, flg, pos, 100, 0xe + i);
                        drawString_sub(app, tbl__[i], 480, win_y + (win_h - font_size) / 2, 9);
                    }
                }
                else if (app.selGrp == 3)
                {
                    // The restore question works like the purchase question. kakin_input sets
                    // kakin_req_flg 7 for it instead of 6.
                    string[] tbl__ = {
                                "更\u3000新",
                                "キャンセル",
                            };
                    // ofs_y is 174 here. The third line skips a slot, at ofs_y + ofs_h * 3.
                    ofs_y = base_x + 94;
                    ofs_h = KEY_DIR_16;
                    __setColor(app, 0x00ffffff);
                    drawStringCenter("一時的にゲームを中断して", 480, ofs_y);
                    drawStringCenter("通信を行い、SEP情報を更新します。", 480, ofs_y + ofs_h);
                    drawStringCenter("購入結果が反映されない場合、タイトル画面の", 480, ofs_y + ofs_h*3);
                    drawStringCenter("「攻略／お問合せ」からサポートへご連絡ください。", 480, ofs_y + ofs_h*4);
                    for (i = 0; i < 2; i++)
                    {
                        __setColor(app, 0x002c2113);
                        setShadowColor(app, 0x00000000);
                        flg = KEY_DIR_2;
                        pos = 0;
                        if (app.selAsk == i)
                        {
                            __setColor(app, 0x00ffff00);
                            flg |= 0x4000;
                            pos = 0;
                        }

                        win_y = base_x + 300 + i*70;
                        win_h = 62;
                        draw_win_cur_area(app, 0x11c, win_y, 392, win_h, flg, pos, 100, 0xe + i);
                        drawString_sub(app, tbl__[i], 480, win_y + (win_h - font_size) / 2, 9);
                    }
                }
                else if (app.selGrp == 4)
                {
                    // The web view group hands its whole body to web_view_ctrl_draw.
                    web_view_ctrl_draw(app);
                }
                else if (app.selGrp == 5)
                {
                    __setColor(app, 0x00ffffff);
                    drawStringCenter("このアプリのレビューを書いてみませんか？", 480, base_x + 114 + add_size_y);
                    drawStringCenter("あなたのご意見・ご感想は", 480, base_x + 114 + KEY_DIR_16 + add_size_y);
                    drawStringCenter("ゲーム開発の発展に役立てられます！", 480, base_x + 114 + 16*4 - 4 + add_size_y);

                    // The save-and-connect note appears only while title_jump is 0.
                    if (app.title_jump == 0)
                    {
                        drawStringCenter("｢レビューを書く｣を選択すると､セーブ画面に移行し､", 480, 270 - 36);
                        drawStringCenter("セーブ完了後に通信を行います。", 480, 270 - 12);
                    }
                    setFont(0, KEY_DIR_10);
                    // A single button, labelled tw_bt[0], with touch key 0xe.
                    for (i = 0; i < 1; i++)
                    {
                        __setColor(app, 0x002c2113);
                        setShadowColor(app, 0x00000000);
                        flg = KEY_DIR_2;
                        pos = 0;
                        if (app.sys_save[KEY_DIR_17] != 0)
                        {
                            __setColor(app, 0x00ffff00);
                            flg |= 0x4000;
                            pos = 0;
                        }
                        // add_size_y is always 0 here, so this layout uses fixed positions.
                        win_y = base_x + 260 + i * 72 + add_size_y + KEY_DIR_22;
                        win_h = KEY_DIR_SHARP;
                        // The button is 376 px wide at x 292, so it is centred on x 480.
                        draw_win_cur_area(app, 292, win_y, 376, win_h, flg, pos, 100, 0xe + i);
                        drawString_sub(app, tw_bt[i], 480, win_y + (win_h - font_size) / 2, 9);
                    }
                    setFont(0, KEY_DIR_10);
                }
            }
    }

    /// <summary>
    /// The button to buy SEP on the gacha screen, in the top corner away from the back button
    /// (side 1 is the right). sel lights it for the pad cursor. Its touch key is KEY_DIR_4.
    /// </summary>
    private void drawButtonKakinPointShop(GameLib app, bool sel, int side)
    {
        int w = 240;
        int h = 62;
        // Side 1 puts the button at 960 - 8 - 240 = 712, 8 px from the right edge. Side 0 puts it
        // 8 px from the left.
        int x = (side != 0) ? 960 - 8 - w : 8;
        int y = 8;
        // Highlighted only when sel is set and the cursor highlight setting (sys_save[KEY_DIR_17])
        // is on.
        __setColor(app, (sel && app.sys_save[KEY_DIR_17] != 0) ? 0x00ffff00 : 0x002c2113);
        setShadowColor(app, 0x00000000);
        // The touch key is 0 while a dialog is open, so the button cannot be pressed under a
        // dialog.
        draw_button(app, x, y, w, h, KEY_DIR_2, (app.dialogFlg != 0) ? 0 : KEY_DIR_4, sel, 100);
        drawString_sub(app, "SEPを購入する", x + w / 2, y + (h - font_size) / 2, 9);
    }

    /// <summary>
    /// The store from the title: the cursor on the first of the rows that kakin_sel_ctrl_init
    /// counts, on the first lottery page.
    /// </summary>
    private void kakin_menu_init(GameLib app)
    {
        // Every cursor returns to its first entry: top rows, row screen, step and answer.
        app.selSys = app.selGrp = app.selItm = app.selAsk = 0;
        app.selOpt = app.selOdr = app.itemIdxSta = 0;
        app.menu_pos_add_x = 0;
        // -1 means no flick jump is pending. The draw code tests >= 0 to use the jump target.
        app.menu_flick_jump_idx = -1;
        // -1 matches none of the pad cursor positions 0..3, so nothing on the lottery screen
        // starts highlighted.
        app.selCurSubPos = -1;
        app.menu_title = "ショップ";
        // Called last, after the selection fields have been reset.
        kakin_sel_ctrl_init(app, 0);
    }

    /// <summary>
    /// Phase 80: the input of the store's screen (kakin_input), then its frame. The back key comes
    /// as _KEY_DIR_SOFT1 while the soft key reads "戻る" (a dialog clears it); from the rows it
    /// returns to the title.
    /// </summary>
    private void pha_kakin(GameLib app)
    {
        // Set every frame, so a dialog that clears the label gets it back on the next frame.
        _setSoftLabel(app, 0, "戻る");
        // The soft key is passed as back. kakin_input returns true only when back is pressed on
        // the top rows.
        if (kakin_input(app, (app.joyTrg & _KEY_DIR_SOFT1) != 0L))
        {
            _setSoftLabel(app, 0, string.Empty);
            // On the exit frame the store is not drawn, and the label is cleared first so it does
            // not stay on the next phase.
            app.gamPha = 7;
            return;
        }
        kakin_menu_draw(app, 0);
    }

    // The store from the field menu (icon 11, the one crack_chk's flag locks): a level of the menu
    // stack drawn by kakin_menu_draw (title_jump 0); back from its rows returns to the icons.
    private void menu_kakin_init(GameLib app)
    {
        kakin_menu_init(app);
        // The three handlers are registered together. Control and return both go through
        // kakin_input, with back false and true respectively.
        add_menu(new Delegate(menu_kakin_ctrl), new Delegate(menu_kakin_draw), new Delegate(menu_kakin_ret));
    }

    private void menu_kakin_ctrl(GameLib app)
    {
        // back is false here. Back is handled by menu_kakin_ret.
        kakin_input(app, false);
    }

    private void menu_kakin_draw(GameLib app)
    {
        kakin_menu_draw(app, 0);
    }

    private void menu_kakin_ret(GameLib app)
    {
        // With back on the top rows, kakin_input returns true and the menu level is removed. On
        // deeper screens, back only moves one screen back.
        if (kakin_input(app, true))
        {
            // The title is reset before kill_menu so the level below shows its own title again.
            app.menu_title = "メニュー";
            kill_menu();
        }
    }

    /// <summary>
    /// The store's input (selSys, selGrp, selItm); back goes one screen back. True when back
    /// leaves the rows.
    /// </summary>
    private bool kakin_input(GameLib app, bool back)
    {
        if (app.selSys == 0)
        {
            if (back)
            {
                // Back on the top rows reports the exit; the caller leaves the store.
                return true;
            }
            if (app.sys_save[KEY_DIR_ASTER] == 0)
            {
                // The intro's ＯＫ is shown once: the flag is saved with the system data.
                if ((app.joyTrg & (1L << 14)) != 0L)
                {
                    snd_req_sub(app, 25, 1);
                    app.sys_save[KEY_DIR_ASTER] = 1;
                    // The flag is written into sys_save and then saved, so the intro does not
                    // return on a later visit.
                    data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                }
            }
            else if (kakin_press(app, ref app.selGrp, app.selMax) > 0)
            {
                // The item row has no shop list in these files, so only the others open.
                app.selSys = 1;
                // The step and the answer cursor restart at 0 on every row opened.
                app.selItm = app.selAsk = 0;
            }
        }
        else if (app.selGrp == 1)
        {
            // The lottery group handles back itself, because its steps go back to the pages
            // instead of the rows.
            kakin_gatya_ctrl(app, back);
        }
        else if (back)
        {
            // For the other groups, back always returns to the top rows with selGrp unchanged.
            app.selSys = 0;
        }
        else if (kakin_press(app, ref app.selAsk, 2) >= 0)
        {
            // Purchase (2) or restore (3), asked of the store by game_exec; cancel returns.
            if (app.selAsk == 0)
            {
                // Only group 2 gives 6. Every other group here, including 3, 4 and 5, gives 7.
                kakin_req_flg = (app.selGrp == 2) ? 6 : 7;
            }
            // Both answers return to the top rows; a press that only moved the cursor returns -1
            // and stays.
            app.selSys = 0;
        }
        // Only back on the top rows ends the store, so every other path reports false.
        return false;
    }

    /// <summary>
    /// A press on key 14 + i (i below n): on the choice under the cursor cur it takes it and
    /// returns i; on another it moves the cursor there. -1 when nothing was taken.
    /// </summary>
    private int kakin_press(GameLib app, ref int cur, int n)
    {
        // The mask covers n keys starting at bit 14. For n 2 it is 3 << 14 = 49152, the same mask
        // kakin_gatya_ctrl uses for the page buttons.
        long trg = app.joyTrg & (((1L << n) - 1) << 14);
        if (trg == 0L)
        {
            return -1;
        }
        // The index is compared with cur, so get_sc_key_idx must give the key's offset from 14 for
        // this to work.
        int idx = get_sc_key_idx(trg);
        if (idx != cur)
        {
            // The first press on another choice only moves the cursor there with sound 24; a
            // second press takes it.
            cur = idx;
            snd_req_sub(app, 24, 1);
            return -1;
        }
        // Sound 25 marks a taken choice, and the index goes back to the caller.
        snd_req_sub(app, 25, 1);
        return idx;
    }

    /// <summary>
    /// The lottery (selGrp 1): selItm 0 its pages, 3 the page's help, 9 the question before a draw,
    /// 5 the draw (genCnt 0 playing, 1 the result, 2 the question to draw again).
    /// </summary>
    private void kakin_gatya_ctrl(GameLib app, bool back)
    {
        int sel;
        // joyTrg is read once, so every test in this method sees the same frame's triggers.
        long trg = app.joyTrg;
        if (app.selItm == 0)
        {
            if (back)
            {
                // selGrp stays 1, so the top rows come back with the lottery row still selected.
                app.selSys = 0;
            }
            else if ((trg & (_KEY_DIR_SC_UP | _KEY_DIR_SC_DN)) != 0L)
            {
                snd_req_sub(app, 24, 1);
                // Adding 2 mod 3 steps back and adding 1 steps forward. Example: page 1 goes to 0
                // on left and to 2 on right.
                app.itemIdxSta = (app.itemIdxSta + (((trg & _KEY_DIR_SC_UP) != 0L) ? 2 : 1)) % 3;
            }
            else if ((trg & (1L << KEY_DIR_2)) != 0L)
            {
                snd_req_sub(app, 25, 1);
                // The help tab's key is KEY_DIR_2. The help closes on the same key.
                app.selItm = 3;
            }
            else if ((trg & _KEY_DIR_4) != 0L)
            {
                // The SEP button opens the purchase page.
                snd_req_sub(app, 25, 1);
                // selSys stays 1, so the purchase question (group 2) opens directly, and back or
                // an answer from it returns to the top rows.
                app.selGrp = 2;
                app.selAsk = 0;
            }
            else if ((trg & 49152L) != 0L)
            {
                snd_req_sub(app, 25, 1);
                // The category of the current page decides how the draw is paid and shown.
                sel = gatya_category_tbl[1, app.itemIdxSta];
                // The pressed key becomes gatya_renzoku_flg: 0 for the first button, non-zero for
                // the second.
                app.gatya_renzoku_flg = (sbyte)get_sc_key_idx(trg & 49152L);
                // Category 2 is the ticket lottery, category 1 selects mode 1, and category 0
                // leaves both at 0.
                app.kakin_gatya_flg = (byte)((sel == 2) ? 1 : 0);
                app.kakin_gatya_mode = (byte)((sel == 1) ? 1 : 0);
                // selEqu 1 is the yes answer (key 15), so the question opens with the cursor on
                // yes.
                app.selEqu = 1;
                app.selItm = 9;
            }
        }
        else if (app.selItm == 3 || app.selItm == 6)
        {
            // The help closes on its key 16, the full list's screen on its key 14.
            if (back || (trg & (1L << ((app.selItm == 3) ? KEY_DIR_2 : 14))) != 0L)
            {
                // Both the help and the full-inventory screen return to the pages.
                app.selItm = 0;
            }
        }
        else if (app.selItm == 9 || app.genCnt >= 2)
        {
            // Both questions answer on key 15 (yes) and 14 (no).
            sel = (app.selItm == 9) ? app.selEqu : app.selPos;
            // Both questions share one cursor variable, copied back into selEqu and selPos so that
            // either draw code reads the latest position.
            int ans = kakin_press(app, ref sel, 2);
            app.selEqu = sel;
            app.selPos = (short)sel;
            if (ans == 1)
            {
                // kakin_gatya_go sets selItm itself: 0 when refused, 6 when full, 5 when a draw
                // starts.
                kakin_gatya_go(app);
            }
            else if (ans == 0 || back)
            {
                // No, or back, returns to the pages from either question.
                app.selItm = 0;
            }
        }
        else if (app.genCnt == 0)
        {
            // A single draw has no Gatya.Object: the skip button or the setting ends it here.
            if (GatyaObject == null && (app.gatya_skip_flg != 0 || (trg & (1280L | _KEY_DIR_4)) != 0L))
            {
                // For a single draw the skip comes from this input; with a GatyaObject, the draw
                // code handles the skip.
                app.genCnt = 1;
            }
        }
        else if (GatyaObject == null ? (trg & (1L << 14)) != 0L : back)
        {
            // genCnt 2 starts the draw-again question with the cursor on yes (selPos 1).
            app.genCnt = 2;
            app.selPos = 1;
        }
        else if (GatyaObject != null && (trg & (0x7ffL << KEY_DIR_1)) != 0L)
        {
            // The same touch keys that the result icons register (KEY_DIR_1 + index) pick the
            // selected result.
            GatyaObject.select = get_sc_key_idx(trg & (0x7ffL << KEY_DIR_1)) - 1;
        }
    }

    /// <summary>
    /// A draw paid as the question said: with ふくびき tickets (item 479) on the ticket lottery,
    /// else a premium ticket for a single draw, else SEP. One the player cannot pay is refused.
    /// </summary>
    private void kakin_gatya_go(GameLib app)
    {
        bool pay;
        int ret_wep_idx;
        // The repeated flag is copied before gatya_play runs, and the result text check below uses
        // this copy.
        int renzoku = app.gatya_renzoku_flg;
        if (app.kakin_gatya_flg == 1)
        {
            // A single ticket draw needs 1 ticket and a repeated one needs gatya_10_price_tbl[0].
            // With 5 tickets and a price of 10, a repeated draw is refused.
            pay = get_have_item_num(app, 479, 0, 0) >= ((renzoku != 0) ? gatya_10_price_tbl[0] : 1);
        }
        else if ((GetTicket(app) > 0 && renzoku == 0) || app.gatya_event_flg != 0)
        {
            // A premium ticket covers a single draw, and the event accepts any draw without a
            // balance check.
            pay = true;
        }
        else if (app.kakin_gatya_mode == 0)
        {
            // Mode 0 compares the SEP count with gatya_10_price_tbl[1] for a repeated draw, or
            // with gatya_price_tbl[selOpt] for a single one.
            pay = sint_get(app, app.kakin_hensu, 0) >= ((renzoku != 0) ? gatya_10_price_tbl[1] : gatya_price_tbl[app.selOpt]);
        }
        else
        {
            pay = sint_get(app, app.kakin_hensu, 0) >= ((renzoku != 0) ? gatya_10_price_tbl[2] : gatya_price_tbl[3]);
        }
        // The pages come back first, so a refused draw ends on the pages with the dialog over
        // them.
        app.selItm = 0;
        if (!pay)
        {
            // The message names tickets for the ticket lottery and SEP otherwise, including a
            // premium ticket that failed the check.
            dialog(app, (app.kakin_gatya_flg == 1) ? "所持しているふくびきチケットが足りません！" : "所持しているSEPが足りません！");
            return;
        }
        // A prize that the held weapon list has no room for is not drawn: nothing is paid or saved.
        if (get_have_wep_num(app) >= get_now_wep_have_max(app))
        {
            // selItm 6 shows the full-inventory screen. Nothing is played or paid in this case.
            app.selItm = 6;
            return;
        }
        app.item_chk_cnt = 1;
        // gatya_play runs the draw for this lottery kind and reports the weapon index through
        // ret_wep_idx. A negative index adds no weapon name below.
        gatya_play(app, app.kakin_gatya_flg, out ret_wep_idx, false);
        // A single weapon's result shows the weapon added under its name, its colour codes closed.
        if (app.kakin_gatya_mode == 0 && renzoku == 0 && ret_wep_idx >= 0)
        {
            // The name goes into code_put_work_str[0], which the single-result screen prints with
            // _code_drawString2.
            app.code_put_work_str[0] = get_have_wep_name_code(app, ret_wep_idx, 0);
        }
        // genCnt 0 starts the animation phase, and selItm 5 switches the draw code to the draw
        // screens.
        app.genCnt = 0;
        app.selItm = 5;
    }
}
