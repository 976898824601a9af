/*
 * Draws and drives two game menus within gameSystem. The first is a garden screen with three plots
 * that show growth timers, prices and confirm overlays. The second is a quest list built from
 * condition tables, where accepting a quest writes its state and applies per-quest changes. The
 * quest menu runs in order: menu_mission_init fills app.have_item_list with quest numbers through
 * quest_list_make, menu_mission_ctrl moves app.selUse between list, confirm and result states from
 * input, and menu_mission_draw renders the state selUse holds. Both menus share app.itemIdx,
 * app.itemIdxSta and app.have_item_list_max as cursor, page start and list length, and quest
 * progress lives in app.scr_flg[400 + quest number]. Small helpers follow: a monster position
 * lookup, a warp hit test, an empty placeholder menu and a camera call with a default offset.
 */
using System.Diagnostics;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Debug = UnityEngine.Debug;

public partial class gameSystem
{
    /// <summary>
    /// Holds the quest number most recently accepted; only quest_accept writes it, and only when
    /// the quest was in state 0.
    /// </summary>
    private int last_accept_quest_no;
    // 依頼
    // by quest number, 0-494 (JIZOKU_QUEST4)
    private string[] quest_name_tbl = Enumerable.Range(0, 495).Select(n => "依頼" + n).ToArray();
    // by position in quest_narabi_tbl[1]: the one condition scr_flg[400 + quest] >= 0 (type 0x40000000), so every quest is offered
    private int[][] quest_make_tbl = new int[][]{
        new int[]{ 0x40000000 | (400 + 463) << 16 }, new int[]{ 0x40000000 | (400 + 464) << 16 }, new int[]{ 0x40000000 | (400 + 465) << 16 }, new int[]{ 0x40000000 | (400 + 466) << 16 },
        new int[]{ 0x40000000 | (400 + 467) << 16 }, new int[]{ 0x40000000 | (400 + 468) << 16 }, new int[]{ 0x40000000 | (400 + 469) << 16 }, new int[]{ 0x40000000 | (400 + 217) << 16 },
        new int[]{ 0x40000000 | (400 + 218) << 16 }, new int[]{ 0x40000000 | (400 + 219) << 16 }, new int[]{ 0x40000000 | (400 + 220) << 16 }, new int[]{ 0x40000000 | (400 + 221) << 16 },
        new int[]{ 0x40000000 | (400 + 222) << 16 }, new int[]{ 0x40000000 | (400 + 223) << 16 }, new int[]{ 0x40000000 | (400 + 224) << 16 }, new int[]{ 0x40000000 | (400 + 225) << 16 },
        new int[]{ 0x40000000 | (400 + 226) << 16 }, new int[]{ 0x40000000 | (400 + 227) << 16 }, new int[]{ 0x40000000 | (400 + 228) << 16 }, new int[]{ 0x40000000 | (400 + 229) << 16 },
        new int[]{ 0x40000000 | (400 + 230) << 16 }, new int[]{ 0x40000000 | (400 + 231) << 16 }, new int[]{ 0x40000000 | (400 + 232) << 16 }, new int[]{ 0x40000000 | (400 + 233) << 16 },
        new int[]{ 0x40000000 | (400 + 234) << 16 }, new int[]{ 0x40000000 | (400 + 235) << 16 }, new int[]{ 0x40000000 | (400 + 236) << 16 }, new int[]{ 0x40000000 | (400 + 237) << 16 },
        new int[]{ 0x40000000 | (400 + 238) << 16 }, new int[]{ 0x40000000 | (400 + 239) << 16 }, new int[]{ 0x40000000 | (400 + 240) << 16 }, new int[]{ 0x40000000 | (400 + 241) << 16 },
        new int[]{ 0x40000000 | (400 + 242) << 16 }, new int[]{ 0x40000000 | (400 + 243) << 16 }, new int[]{ 0x40000000 | (400 + 244) << 16 }, new int[]{ 0x40000000 | (400 + 245) << 16 },
        new int[]{ 0x40000000 | (400 + 246) << 16 }, new int[]{ 0x40000000 | (400 + 247) << 16 }, new int[]{ 0x40000000 | (400 + 248) << 16 }, new int[]{ 0x40000000 | (400 + 249) << 16 },
        new int[]{ 0x40000000 | (400 + 250) << 16 }, new int[]{ 0x40000000 | (400 + 251) << 16 }, new int[]{ 0x40000000 | (400 + 252) << 16 }, new int[]{ 0x40000000 | (400 + 253) << 16 },
        new int[]{ 0x40000000 | (400 + 254) << 16 }, new int[]{ 0x40000000 | (400 + 255) << 16 }, new int[]{ 0x40000000 | (400 + 256) << 16 }, new int[]{ 0x40000000 | (400 + 257) << 16 },
        new int[]{ 0x40000000 | (400 + 258) << 16 }, new int[]{ 0x40000000 | (400 + 259) << 16 }, new int[]{ 0x40000000 | (400 + 260) << 16 }, new int[]{ 0x40000000 | (400 + 261) << 16 },
        new int[]{ 0x40000000 | (400 + 262) << 16 }, new int[]{ 0x40000000 | (400 + 263) << 16 }, new int[]{ 0x40000000 | (400 + 264) << 16 }, new int[]{ 0x40000000 | (400 + 265) << 16 },
    };
    // by position in quest_narabi_tbl[1]: accepting the first (quest 463) sets scr_flg[110], which field 8's villager
    // tests to give its reward; the others change nothing else
    private int[][] quest_chg_set = new int[][]{
        new int[]{ 0x30000000 | 110 << 16 | 1 }, new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{},
        new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{},
        new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{},
        new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{},
        new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{},
        new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{},
        new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{}, new int[]{},
    };
    // monsters 0-301 in number order, no habitat headings
    private short[] mon_zukan_narabi_tbl = Enumerable.Range(0, 302).Select(m => (short)m).ToArray();
    // ウィンドウ
    private short[,] sel_btn_pos_tbl2 = new short[,]
{
    { 0, 346, 46 },
    { 0, 376, 46 },
};
    // 汎用メニュー
    private static string[][] menu_sel_str_tbl = new string[][]
{
    new string[] {"【強化剤】を１個消費して",	//[0]
                  "リーフを強化しますか？"},
    new string[] {"%d枚(消費)使って情報地図を",	//[1]
                  "自動発掘しますか？"},
    new string[] {"プライベートガーデン増設\n権利\n%s枚(消費)使用。\n\nよろしいでしょうか？",		//[2]　ガーデン増設
    },
    new string[] {},										//[3]	リーフ選択
    new string[] {"%s使って","スピードアップしますか？"},	//[4]	畑早送り
    new string[] {"土を%s枚使って","掘りますか？",""},		//[5]　遺跡掘り
    new string[] {"この依頼を引き受けますか？",""},		//[6]	依頼受ける?
    new string[] {"%s使って","スピードアップしますか？"},	//[7]	畑機械早送り
    new string[] {"%s使って目印が見つかりますか？",""},	//[8]	簡易三角測量
    new string[] {"%sを，%s枚使って","スピードアップしますか？",""},	//[9]	トロリー早送り
    new string[] {"よろしいですか？"},	//[10]
    new string[] {"よろしいですか？"},	//[11]
    new string[] {"よろしいですか？"},	//[12]
    new string[] {"装備を最強にしますか？"},	//[13]
    new string[] {"全員の装備を最強にしますか？"},	//[14]
    new string[] {"よろしいですか？"},	//[15]
    new string[] {"{0}へ移動しますか？", ""},	//[16]
    new string[] {"よろしいですか？"},	//[17]
    new string[] {"よろしいですか？"},	//[18]
    new string[] {"よろしいですか？"},	//[19]
    new string[] {"よろしいですか？"},	//[20]
    new string[] {"よろしいですか？"},	//[21]
    new string[] {"よろしいですか？"},	//[22]
    new string[] {"よろしいですか？"},	//[23]
    new string[] {"この武器を捨てますか？"},	//[24]
    new string[] {"だれを選びますか？"},	//[25]
    new string[] {"よろしいですか？"},	//[26]
    new string[] {"よろしいですか？"},	//[27]
    new string[] {"よろしいですか？"},	//[28]
    new string[] {"よろしいですか？"},	//[29]
    new string[] {"よろしいですか？"},	//[30]
    new string[] {"よろしいですか？"},	//[31]
    new string[] {"よろしいですか？"},	//[32]
    new string[] {"だれを選びますか？"},	//[33]
    new string[] {"よろしいですか？"},	//[34]
    new string[] {"よろしいですか？"},	//[35]
    new string[] {"よろしいですか？"},	//[36]
    new string[] {"よろしいですか？"},	//[37]
    new string[] {"よろしいですか？"},	//[38]
    new string[] {"よろしいですか？"},	//[39]
    new string[] {""},	//[40]
    new string[] {"よろしいですか？"},	//[41]
    new string[] {"よろしいですか？"},	//[42]
    new string[] {"よろしいですか？"},	//[43]
    new string[] {"よろしいですか？"},	//[44]
    new string[] {"よろしいですか？"},	//[45]
    new string[] {"よろしいですか？"},	//[46]
    new string[] {""},	//[47]
    new string[] {""},	//[48]
    new string[] {"よろしいですか？"},	//[49]
    new string[] {"よろしいですか？"},	//[50]
    new string[] {"戦闘を始めますか？"},	//[51]
    new string[] {"このアイテムを使いますか？"},	//[52]
    new string[] {"{0}個使って", "スピードアップしますか？"},	//[53]
    new string[] {"{0}ポイント使ってガーデンを増設しますか？"},	//[54]
    new string[] {"ＡＮＰを100消費して", "装備枠を開放しますか？"},	//[55]
    new string[] {"よろしいですか？"},	//[56]
    new string[] {"よろしいですか？"},	//[57]
    new string[] {"よろしいですか？"},	//[58]
    new string[] {"よろしいですか？"},	//[59]
    new string[] {"よろしいですか？"},	//[60]
    new string[] {"よろしいですか？"},	//[61]
    new string[] {"よろしいですか？"},	//[62]
    new string[] {"よろしいですか？"},	//[63]
    new string[] {"よろしいですか？"},	//[64]
    new string[] {"よろしいですか？"},	//[65]
    new string[] {"{0}へ移動しますか？", ""},	//[66]
    new string[] {"よろしいですか？"},	//[67]
    new string[] {"よろしいですか？"},	//[68]
    new string[] {"よろしいですか？"},	//[69]
    new string[] {"よろしいですか？"},	//[70]
    new string[] {"クエストを受けますか？"},	//[71]
    new string[] {"よろしいですか？"},	//[72]
    new string[] {"潜水しますか？"},	//[73]
};
    /// <summary>
    /// Answer button labels, kept index for index with menu_sel_str_tbl; both tables run from 0 to
    /// 73, so a new prompt needs an entry in each at the same index. menu_mission_draw reads entry
    /// 71, and label 0 there is the accept choice that menu_mission_ctrl handles when selAsk is 0.
    /// </summary>
    private static string[][] menu_sel_ans_str_tbl = new string[][]
{
    new string[] {"強化する", "キャンセル"},//[0]
    new string[] {"自動発掘する", "キャンセル"},//[1]
    new string[] {"増設する", "キャンセル"},//[2]
    new string[] {},											//[3]
    new string[] {"使いますか", "使わない"},					//[4]
    new string[] {"掘る", "キャンセル"},						//[5]
    new string[] {"引き受ける", "キャンセル"},						//[6]
    new string[] {"使いますか", "使わない"},					//[7]
    new string[] {"使います", "使わない"},						//[8]
    new string[] {"使いますか", "使わない"},					//[9]
    new string[] {"はい", "いいえ"},	//[10]
    new string[] {"はい", "いいえ"},	//[11]
    new string[] {"はい", "いいえ"},	//[12]
    new string[] {"はい", "いいえ"},	//[13]
    new string[] {"はい", "いいえ"},	//[14]
    new string[] {"はい", "いいえ"},	//[15]
    new string[] {"移動する", "キャンセル"},	//[16]
    new string[] {"はい", "いいえ"},	//[17]
    new string[] {"はい", "いいえ"},	//[18]
    new string[] {"はい", "いいえ"},	//[19]
    new string[] {"はい", "いいえ"},	//[20]
    new string[] {"はい", "いいえ"},	//[21]
    new string[] {"はい", "いいえ"},	//[22]
    new string[] {"はい", "いいえ"},	//[23]
    new string[] {"捨てる", "キャンセル"},	//[24]
    new string[] {"%P"},	//[25]
    new string[] {"はい", "いいえ"},	//[26]
    new string[] {"はい", "いいえ"},	//[27]
    new string[] {"はい", "いいえ"},	//[28]
    new string[] {"はい", "いいえ"},	//[29]
    new string[] {"はい", "いいえ"},	//[30]
    new string[] {"はい", "いいえ"},	//[31]
    new string[] {"はい", "いいえ"},	//[32]
    new string[] {"%P"},	//[33]
    new string[] {"はい", "いいえ"},	//[34]
    new string[] {"はい", "いいえ"},	//[35]
    new string[] {"はい", "いいえ"},	//[36]
    new string[] {"はい", "いいえ"},	//[37]
    new string[] {"はい", "いいえ"},	//[38]
    new string[] {"はい", "いいえ"},	//[39]
    new string[] {"挑戦する", "閉じる"},	//[40]
    new string[] {"はい", "いいえ"},	//[41]
    new string[] {"はい", "いいえ"},	//[42]
    new string[] {"はい", "いいえ"},	//[43]
    new string[] {"はい", "いいえ"},	//[44]
    new string[] {"はい", "いいえ"},	//[45]
    new string[] {"はい", "いいえ"},	//[46]
    new string[] {"挑戦する", "やめる"},	//[47]
    new string[] {"挑戦する", "やめる"},	//[48]
    new string[] {"はい", "いいえ"},	//[49]
    new string[] {"はい", "いいえ"},	//[50]
    new string[] {"はい", "いいえ"},	//[51]
    new string[] {"使う", "キャンセル"},	//[52]
    new string[] {"使う", "使わない"},	//[53]
    new string[] {"増設する", "キャンセル"},	//[54]
    new string[] {"戻る", "開放する"},	//[55]
    new string[] {"はい", "いいえ"},	//[56]
    new string[] {"はい", "いいえ"},	//[57]
    new string[] {"はい", "いいえ"},	//[58]
    new string[] {"はい", "いいえ"},	//[59]
    new string[] {"はい", "いいえ"},	//[60]
    new string[] {"はい", "いいえ"},	//[61]
    new string[] {"はい", "いいえ"},	//[62]
    new string[] {"はい", "いいえ"},	//[63]
    new string[] {"はい", "いいえ"},	//[64]
    new string[] {"はい", "いいえ"},	//[65]
    new string[] {"移動する", "キャンセル"},	//[66]
    new string[] {"はい", "いいえ"},	//[67]
    new string[] {"はい", "いいえ"},	//[68]
    new string[] {"はい", "いいえ"},	//[69]
    new string[] {"はい", "いいえ"},	//[70]
    new string[] {"受ける", "受けない"},	//[71]
    new string[] {"選択する", "キャンセル"},	//[72]
    new string[] {"はい", "いいえ"},	//[73]
};
    /// <summary>
    /// Six values, one per growth stage. menu_farm_draw indexes this table with scr_hensu[3201 +
    /// plot] minus KEY_DIR_11, so a planted value must stay within KEY_DIR_11 to KEY_DIR_11 + 5 or
    /// the lookup throws.
    /// </summary>
    int[] ueki_syuukaku_time = new int[] { 1200, 10800, 28800, 57600, 86400, 172800 };
    /*@ 
     * メニュー
     */
    void menu_farm_draw(GameLib app)
    {			//@ PRIVATE@ 
        int i, j;
        int sel_y;
        int tmpY;
        int ciPos = 80;
        int w, x, y, z;

        // genCnt picks the screen: 0 draws the three-plot garden view, and any other value draws
        // the leaf list to plant from. menu_farm_ret steps genCnt back down before it closes the
        // menu.
        if (app.genCnt == 0)
        {
            window_draw(app, KEY_DIR_18, ciPos, 896, 76, 1, 0, 100);
            menu_title_draw(app, KEY_DIR_4, ciPos - 80, null, 549);
            window_draw(app, 584, KEY_DIR_SC_UP, 180, KEY_DIR_ANA_ALL3, KEY_DIR_18, 0, 100);
            window_draw(app, 762, KEY_DIR_SC_UP, 180, KEY_DIR_ANA_ALL3, KEY_DIR_18, 0, 100);
            draw_ptn(app, 366, 608, KEY_DIR_8);
            setFont(0, KEY_DIR_6);
            __setColor(app, 0xffffff);
            setShadowColor(app, 0);
            // The header shows the number sint_get reads from app.kakin_hensu at slot 0, then the
            // held count of the item labelled 強化剤.
            draw_kazu_str_sub(app, sint_get(app, app.kakin_hensu, 0), 1, 724, KEY_DIR_12, 0, 8, 10);
            setFont(0, KEY_DIR_10);
            drawString_sub(app, "強化剤", 784, KEY_DIR_12, 8);
            draw_kazu_str_sub(app, get_have_item_num(app, KEY_DIR_ANA_ALL, 1, 0), 1, 906, KEY_DIR_12, 0, 8, 10);

            setFont(0, KEY_DIR_6);
            drawString_sub(app, "植えたい場所を選択し、一定時間が経過するとリーフが成長して強化された", 480, ciPos + KEY_DIR_2, 9);
            drawString_sub(app, "実が収穫できます。【リーフ強化剤】を消費するとすぐに収穫できます。", 480, ciPos + KEY_DIR_2 + KEY_DIR_12, 9);

            // One pass per plot; x steps by 280 from 92, placing the plots at 92, 372 and 652.
            for (i = 0; i < 3; i++)
            {
                x = 92 + i * 280;
                window_draw(app, x, 420, 214, 76, 1, 6, 100);
                draw_ptn(app, 413, x - 10, 274);
                // Only the plot under selCurPos can gain bit 16384 (0x4000) in sel_y, and only
                // while sys_save[KEY_DIR_17] is nonzero. Later branches test that bit to draw the
                // plot's text in 0xffff00 rather than 0x2c2113.
                if (i == app.selCurPos)
                {
                    sel_y = KEY_DIR_2;
                    if (app.sys_save[KEY_DIR_17] != 0)
                    {
                        sel_y |= 16384;
                    }
                    window_draw(app, x + KEY_DIR_6, 500, 176, 82, sel_y, 0, 100);
                }
                else
                {
                    sel_y = KEY_DIR_2;
                    window_draw(app, x + KEY_DIR_6, 500, 176, 82, KEY_DIR_2, 0, 100);
                }
                // A zero sys_save[130 + i] shows the plot's contents. Any other value shows
                // pattern 414 and the fixed price of 100, which matches the selOpt 2 purchase
                // prompt further down.
                if (app.sys_save[130 + i] == 0)
                {
                    // A value of at least KEY_DIR_11 in scr_hensu[3201 + i] marks the plot as
                    // planted. Its offset from KEY_DIR_11 picks both the plant pattern, counting
                    // up from 419, and the ueki_syuukaku_time entry.
                    if (app.scr_hensu[3201 + i] >= KEY_DIR_11)
                    {
                        draw_ptn(app, 419 + (app.scr_hensu[3201 + i] - KEY_DIR_11), x - 10 + 60 + 10, 354);
                        __setColor(app, 0xffff00);
                        drawString_sub(app, "残り時間", x + 107, 436, 9);
                        string str;
                        string tstr;
                        // ueki_time_get returns the plot's three remaining-time fields for
                        // selectors 0, 1 and 2, which are printed as two-digit groups; for
                        // example, 1, 5 and 9 print as 01：05：09.
                        int hen = ueki_time_get(app, i, 0);
                        int hh = ueki_time_get(app, i, 1);
                        int mm = ueki_time_get(app, i, 2);
                        str = string.Format("{0:D2}：{1:D2}：{2:D2}", hen, hh, mm);
                        drawString_sub(app, str, x + 107, 462, 9);
                        // All three fields at zero means the plot is ready to harvest;
                        // farm_syuukaku_chk uses the same test to report whether any plot can be
                        // harvested.
                        if ((hh == 0 && hen == 0) && mm == 0)
                        {
                            // The harvesting label replaces the ready pattern 430 only for the
                            // selected plot, and only while both farm_efe_set and req_efe_idx are
                            // nonzero.
                            if ((app.farm_efe_set != 0) && (req_efe_idx != 0) && (i == app.selCurPos))
                            {
                                __setColor(app, 0xffff00);
                                setShadowColor(app, 0);
                                drawString_sub(app, "収穫中・・・", x - KEY_DIR_9 + 105, 563, 9);
                            }
                            else
                            {
                                draw_ptn(app, 430, x + KEY_DIR_6 + KEY_DIR_6, 527);
                            }
                            // A ready plot also gets pattern 417 while scr_hensu[3204 + i] is
                            // below 100.
                            if (app.scr_hensu[3204 + i] < 100)
                            {
                                draw_ptn(app, 417, x - 10 + 58, 176);
                            }
                            // Touch key 14 + i is registered only when no dialog is open. A ready
                            // plot registers it even while the confirm overlay is up, unlike the
                            // growing and priced branches below.
                            if (app.dialogFlg == 0) sys_key_req(14 + i, x + KEY_DIR_6, 500, 176, 82, 1, 2);
                        }
                        else
                        {
                            draw_ptn(app, 429, x + KEY_DIR_6 + 10 + 3, 514);
                            // The item cost is the first time field, rounded up whenever either
                            // lower field is nonzero: 2, 30, 0 costs 3, while 2, 0, 0 costs 2. The
                            // same rounding sets the number shown in the selOpt 1 speed-up prompt.
                            z = hen;
                            if ((hh != 0) || (mm != 0))
                            {
                                z++;
                            }
                            tstr = "強化剤" + '　';
                            tstr = tstr + get_str_small_num(app, z, 1);
                            tstr = tstr + '個';
                            drawString_sub(app, tstr, x + KEY_DIR_6 + 88, 550, 9);
                            // Chooses between patterns 415 and 416 by comparing hen * 60 + hh
                            // against the stage's table value, computed as times 60, divided by 4,
                            // times 3 in that integer order. For the 1200 entry the bound is 72000
                            // / 4 * 3 = 54000, so 415 shows while the sum exceeds 54000.
                            if ((hen * 60 + hh) > (ueki_syuukaku_time[app.scr_hensu[3201 + i] - KEY_DIR_11] * 60 / 4 * 3))
                            {
                                draw_ptn(app, 415, x - 10 + 100, 320);
                            }
                            else
                            {
                                draw_ptn(app, 416, x - 10 + 80, 268);
                            }
                            // A growing plot accepts touch only when the overlay bit 0x20000000 in
                            // mnuFlg is clear and no dialog is open.
                            if (((app.mnuFlg & 0x20000000) == 0) && (app.dialogFlg == 0))
                            {
                                sys_key_req(14 + i, x + KEY_DIR_6, 500, 176, 82, 1, 2);
                            }
                        }
                    }
                    else
                    {
                        // Empty plot: sel_y still holds the value set for this plot above, so its
                        // 0x4000 bit decides the label colour.
                        if ((sel_y & 0x4000) == 0)
                        {
                            __setColor(app, 0x2c2113);
                        }
                        else
                        {
                            __setColor(app, 0xffff00);
                        }
                        setShadowColor(app, 0);
                        drawString_sub(app, "リーフを植える", x + KEY_DIR_6 + 88 + 4, 534, 9);
                        if (app.dialogFlg == 0) sys_key_req(14 + i, x + KEY_DIR_6, 500, 176, 82, 1, 2);
                    }
                }
                else
                {
                    // Priced plot: draws fixed patterns and the number 100, with the same
                    // highlight rule for the text colour and the same touch guard as a growing
                    // plot.
                    draw_ptn(app, 414, x - 10 + KEY_DIR_26, 252);
                    draw_ptn(app, 431, x + KEY_DIR_6 + KEY_DIR_2, 514);
                    draw_ptn(app, 366, x + KEY_DIR_6 + KEY_DIR_ANA_ALL3, 544);
                    if ((sel_y & 0x4000) == 0)
                    {
                        __setColor(app, 0x2c2113);
                    }
                    else
                    {
                        __setColor(app, 0xffff00);
                    }
                    setShadowColor(app, 0);
                    draw_kazu_str_sub(app, 100, 1, x + KEY_DIR_6 + 108, 550, 0, 8, 10);
                    if (((app.mnuFlg & 0x20000000) == 0) && (app.dialogFlg == 0))
                    {
                        sys_key_req(14 + i, x + KEY_DIR_6, 500, 176, 82, 1, 2);
                    }
                }
            }

            setFont(0, KEY_DIR_10);
            // The mnuFlg bit 0x20000000 marks an open overlay. The whole 960 × 640 screen is
            // covered by one fill, then selAsk 1 draws a two-button prompt and selAsk 2 a result
            // message.
            if ((app.mnuFlg & 0x20000000) != 0)
            {
                fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
                if (app.selAsk == 1)
                {
                    string[] tmp = new string[2];

                    if (app.selOpt == 1)
                    {
                        int hen = ueki_time_get(app, app.selCurPos, 0);
                        int hh = ueki_time_get(app, app.selCurPos, 1);
                        int mm = ueki_time_get(app, app.selCurPos, 2);
                        z = hen;
                        if ((hh != 0) || (mm != 0))
                        {
                            z++;
                        }
                        // string.Format fills only {0}-style placeholders, so the KEY_DIR_ANA_ALL4
                        // entry of menu_sel_str_tbl shows z only if its first line holds one. The
                        // second line is copied as it stands.
                        tmp[0] = string.Format(menu_sel_str_tbl[KEY_DIR_ANA_ALL4][0], z);
                        tmp[1] = menu_sel_str_tbl[KEY_DIR_ANA_ALL4][1];
                        // (selOdr + 1) & 1 flips between 0 and 1, so selOdr 0 passes 1 and selOdr
                        // 1 passes 0.
                        sel_window_draw(app, 146, 140, tmp, menu_sel_ans_str_tbl[KEY_DIR_ANA_ALL4], 2, ((app.selOdr + 1) & 1), KEY_DIR_8, 1, 0);
                    }
                    else if (app.selOpt == 2)
                    {
                        // selOpt 2 is the purchase prompt: the price 100 goes through
                        // get_str_small_num into the first line, and the second line is left
                        // empty.
                        tmp[0] = string.Format(menu_sel_str_tbl[KEY_SENSOR_INIT][0], get_str_small_num(app, 100, 1));
                        tmp[1] = string.Empty;
                        sel_window_draw(app, 146, 140, tmp, menu_sel_ans_str_tbl[KEY_SENSOR_INIT], 2, ((app.selOdr + 1) & 1), KEY_DIR_8, 1, 0);
                    }
                }
                else if (app.selAsk == 2)
                {
                    draw_ptn(app, 1297, 146, 140);
                    __setColor(app, 0xffffff);
                    setShadowColor(app, 0);
                    if (app.selOpt == 1)
                    {
                        drawString_sub(app, "リーフ強化剤で急速に成長した！", 480, 290, 9);
                    }
                    else if (app.selOpt == 2)
                    {
                        drawString_sub(app, "ガーデンを購入しました！", 480, 290, 9);
                    }
                    // Pattern 77 moves between y 420 and 424 as sysTim / 4 cycles through five
                    // steps, so it shifts once every four ticks.
                    draw_ptn(app, 77, 726, 420 + ((app.sysTim / 4) % 5));
                    // A full-screen key is registered, so a touch anywhere can reach the result
                    // message.
                    sys_key_req(KEY_DIR_9, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
                }
                // Sets the same 0x20000000 bit in clrDrw that marks the overlay in mnuFlg.
                app.clrDrw |= 0x20000000;
            }
            draw_2d_req_draw_sub(app, 3);
        }
        else
        {
            window_draw(app, KEY_DIR_18, ciPos, 896, 76, 1, 0, 100);
            menu_title_draw(app, KEY_DIR_4, ciPos - 80, null, 481);
            window_draw(app, KEY_DIR_18, ciPos + 104, 896, 352, 1, 0, 100);	//アイテム表示（縦３行分）
            // Description lines are drawn only when the list has items and is not sliding sideways
            // (menu_pos_spd_x is zero).
            if ((app.have_item_list_max > 0) && (app.menu_pos_spd_x == 0))
            {
                __setColor(app, 0xffffff);
                setShadowColor(app, 0);
                for (i = 0; i < 2; i++)
                {
                    // item_setumei_tbl holds two lines per item, so item id n reads entries 2n and
                    // 2n + 1; id 5 reads entries 10 and 11.
                    drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(app.have_item_list[app.itemIdx] << 1) + i]), KEY_DIR_MOVE, ciPos + KEY_DIR_2 + i * KEY_DIR_12, 8);
                }
            }
            drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
            // With the overlay open, the list is drawn first and then dimmed under the confirm
            // prompt from entry KEY_DIR_ANA_ALL3. Without the overlay, the list is drawn alone
            // with different trailing arguments.
            if ((app.mnuFlg & 0x20000000) != 0)
            {
                item_list_draw2(app, 94, ciPos + 104 + KEY_DIR_8, 376, 72, 390, 80, app.have_item_list, item_nam_tbl, app.itemIdxSta, 8, (int)app.have_item_list_max, 2, app.itemIdx, 2, 0, 0, -1, 0);
                fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
                sel_window_draw(app, 146, 140, menu_sel_str_tbl[KEY_DIR_ANA_ALL3], menu_sel_ans_str_tbl[KEY_DIR_ANA_ALL3], 2, ((app.selOdr + 1) & 1), KEY_DIR_8, 1, 0);
                app.clrDrw |= 0x20000000;
            }
            else
            {
                item_list_draw2(app, 94, ciPos + 104 + KEY_DIR_8, 376, 72, 390, 80, app.have_item_list, item_nam_tbl, app.itemIdxSta, 8, (int)app.have_item_list_max, 2, app.itemIdx, 0, 0, 0, 14, 0);
            }
            sub_window_draw(app, 218, 544, 522, 1);
            __setColor(app, 0xffffff);
            drawString_sub(app, "ガーデンに植えるリーフを選択してください。", 480, 546, 9);
            // The page arrow appears only when there are more items than the eight rows per page
            // passed to item_list_draw2.
            if (app.have_item_list_max > 8)
            {
                draw_page_allow(app, ciPos + 254, null);
            }
        }
    }

    void menu_farm_ret(GameLib app)
    {			//@ PRIVATE@ 
        // Back input unwinds one layer per call. An open overlay closes first, then the leaf list
        // steps genCnt back toward the plot screen, and only the plot screen with genCnt at 0
        // closes the menu itself.
        if ((app.mnuFlg & 0x20000000) != 0)
        {
            app.mnuFlg &= ~0x20000000;
        }
        else if (app.genCnt != 0)
        {
            app.genCnt--;
        }
        else
        {
            // Closing restores the shared menu fields and resets the selection control. It then
            // removes this menu, deletes image KEY_DIR_31 and sets GSYS.res_unload_req_flg.
            app.sftKeyChg = 3;
            app.sftKeyChg2 = 0;
            app.sub_cock_draw_cancel_flg = 0;
            app.genCnt = 0;
            app.menu_title = "メニュー";
            sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1);
            kill_menu();
            image_delete(app, KEY_DIR_31);
            GSYS.res_unload_req_flg = 1;
        }
        // Sits outside the if-else, so syuukaku_time_err_chk runs on every back press, whichever
        // layer was closed.
        syuukaku_time_err_chk(app);
    }

    /// <summary>
    /// Returns 1 as soon as one plot with a zero sys_save[130 + i] and a planted value has all
    /// three remaining-time fields at zero, else 0. Priced plots and empty plots never count.
    /// </summary>
    int farm_syuukaku_chk(GameLib app)
    {		//@ PRIVATE@ 
        int i;
        int ret = 0;
        for (i = 0; i < 3; i++)
        {
            if (app.sys_save[130 + i] == 0)
            {
                if (app.scr_hensu[3201 + i] >= KEY_DIR_11)
                {
                    int hen = ueki_time_get(app, i, 0);
                    int hh = ueki_time_get(app, i, 1);
                    int mm = ueki_time_get(app, i, 2);
                    if ((hh == 0 && hen == 0) && mm == 0)
                    {
                        ret = 1;
                        break;
                    }
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Quests per page of the quest list; the paging arithmetic in menu_mission_ctrl and
    /// menu_mission_draw divides and rounds by this value.
    /// </summary>
    const int ONE_PAGE_PITCH = 6;
    /// <summary>
    /// Fills list, in table order, with the quest numbers from quest_narabi_tbl[1] whose conditions
    /// in quest_make_tbl all hold, and returns how many it found. The list must have room for that
    /// many, and null only counts. Both tables share positions, so a quest placed beyond the 56
    /// entries of quest_make_tbl is never listed.
    /// </summary>
    int quest_list_make(GameLib app, short[] list)
    {		//@ PRIVATE@ 
        int enableNum;
        int valNum;
        int condNum;
        short checkNo;
        short hukusuu;
        short listNum;
        short i, j, crrNo, tAry;
        int tmp1, tmp2, tmp3;
        long type;
        int[] viewL = new int[0];

        listNum = 0;
        enableNum = 0;
        tAry = 0;
        // The outer loop runs once, with crrNo at 1.
        for (crrNo = 1; crrNo < 2; crrNo++)
        {
            valNum = quest_narabi_tbl[crrNo].Length;
            for (i = 0; i < valNum; i++)
            {
                checkNo = 9999;
                // A quest in state 2 is dropped; any other state stays eligible, so quests that
                // are already accepted remain in the list.
                if (app.scr_flg[400 + quest_narabi_tbl[crrNo][i]] != 2)
                {
                    if (i < quest_make_tbl.Length)
                    {
                        // hukusuu stays 0 while conditions hold and becomes 1 at the first failing
                        // one, which ends the scan. An empty condition list also sets it, so a
                        // quest needs at least one condition to be listed.
                        hukusuu = 0;
                        condNum = quest_make_tbl[(int)i].Length;
                        if (condNum > 0)
                        {
                            for (j = 0; j < condNum; j++)
                            {
                                // Each condition packs a type in the top four bits, a variable
                                // index in bits 16 to 27 and a value in the low 16 bits. Shifts
                                // bind tighter than &, so the masks are 0xF0000000 and 0x0FFF0000.
                                // The first entry, 0x40000000 | 863 << 16, gives type 0x40000000,
                                // tmp1 863 and tmp2 0.
                                type = quest_make_tbl[i][j] & 0xff << 28;
                                tmp1 = (quest_make_tbl[i][j] & 0xfff << 16) >> 16;
                                tmp2 = quest_make_tbl[i][j] & 0xffff;
                                // A type matching no case leaves hukusuu at 0, so that condition
                                // counts as met. The listed cases fail when the scr_hensu or
                                // scr_flg variable is below, unequal to or above tmp2.
                                switch (type)
                                {
                                    case _KEY_DIR_14:
                                        if (app.scr_hensu[tmp1] < tmp2)
                                        {
                                            hukusuu = 1;
                                        }
                                        break;
                                    case _KEY_DIR_15:
                                        if (app.scr_hensu[tmp1] != tmp2)
                                        {
                                            hukusuu = 1;
                                        }
                                        break;
                                    case 0x30000000:
                                        if (app.scr_hensu[tmp1] > tmp2)
                                        {
                                            hukusuu = 1;
                                        }
                                        break;
                                    case _KEY_DIR_16:
                                        if (app.scr_flg[tmp1] < tmp2)
                                        {
                                            hukusuu = 1;
                                        }
                                        break;
                                    case 0x50000000:
                                        if (app.scr_flg[tmp1] != tmp2)
                                        {
                                            hukusuu = 1;
                                        }
                                        break;
                                    case 0x60000000:
                                        if (app.scr_flg[tmp1] > tmp2)
                                        {
                                            hukusuu = 1;
                                        }
                                        break;
                                    case 0x70000000:
                                        // Type 0x70000000 reads scr_hensu at tmp1 through
                                        // sint_bit_get, using arguments taken from tmp2 shifted by
                                        // KEY_DIR_SC_UP and from its low 12 bits plus 1; a zero
                                        // result fails the condition.
                                        if (sint_bit_get(app, app.scr_hensu, tmp1, tmp2 >> KEY_DIR_SC_UP & 0xf, (tmp2 & 0xfff) + 1) == 0)
                                        {
                                            hukusuu = 1;
                                        }
                                        break;
                                }
                                if (hukusuu != 0)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            hukusuu = 1;
                        }
                        if (hukusuu == 0)
                        {
                            // Only a quest with all its conditions met gets its real number; 9999
                            // stays as the marker for a skipped entry.
                            checkNo = quest_narabi_tbl[crrNo][i];
                        }
                    }
                }
                // Each quest that passed sets enableNum to 1; the checks against viewL below can
                // clear it again before the quest is stored.
                if (checkNo != 9999)
                {
                    /*conditionには含まれているけど全て達成しているクエストが未表示になっていた
                      ので対応 */
                    enableNum = 1;/*クエストがあり得る数*/

                    if (tAry == 0)
                    {	//格納先が無いので見る
                        if ((checkNo < 0) && (app.scr_flg[400 + checkNo] == 0))
                        {
                            tAry = 1;
                        }
                        else
                        {
                            for (j = 0; j < viewL.Length; j++)
                            {
                                if ((checkNo == viewL[j]) && (app.scr_flg[400 + checkNo] == 0))
                                {
                                    tAry = 2;
                                    break;
                                }
                            }
                        }
                    }
                    else if (tAry == 1)
                    {	//巡回を見る
                        for (j = 0; j < viewL.Length; j++)
                        {
                            if ((checkNo == viewL[j]) && (app.scr_flg[400 + checkNo] != 1))
                            { //見ていないならそのまま格納する
                                break;
                            }
                        }
                        if (j < viewL.Length)
                        { //見ているならばbreakに達している可能性があるので、格納数を無くす
                            enableNum = 0;
                        }
                    }
                    else
                    {	//非巡回を見る
                        for (j = 0; j < viewL.Length; j++)
                        {
                            if ((checkNo == viewL[j]) && (app.scr_flg[400 + checkNo] != 1))
                            { //見ていないならそのまま格納する
                                break;
                            }
                        }
                        if (j < viewL.Length)
                        { //見ているならばbreakに達しているはずなので、格納数を無くす
                            enableNum = 0;
                        }
                    }
                    // With list null only listNum grows, so the same count comes back without any
                    // writes.
                    if (enableNum != 0) //格納数が1以上であるなら格納
                    {
                        if (list != null)
                        {
                            list[listNum++] = checkNo;
                        }
                        else
                        {
                            listNum++;
                        }
                    }
                }
            }
        }
        // Returns the count, which menu_mission_init stores as have_item_list_max.
        return (listNum);
    }
    /*
     * メニュー
     * 依頼
     */
    void menu_mission_init(GameLib app)
    {		//@ PRIVATE@ 
        // Resets the cursor, page and state fields, so each opening starts in the list state
        // (selUse 0) at the first quest.
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.selUse = 0;
        app.selAsk = 0;
        app.genCnt = 0;
        app.genFlg = 0;
        app.selOptSta = 0;
        app.selOpt = 0;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        // The list is built only here. A quest whose state changes while the menu is open keeps
        // its row until the next opening, and ctrl rechecks scr_flg when a quest is picked.
        app.have_item_list_max = (short)quest_list_make(app, app.have_item_list);
        shared_data.sys_window_flg |= KEY_DIR_18;
        app.scr_hensu[1250] = 0;
        app.menu_title = "クエスト";
        menu_flick_init(app);
        page_window_touch_init(app);
    }

    void menu_mission_ctrl(GameLib app)
    {		//@ PRIVATE@ 
        int i;
        int TTouch = 0;
        int pageTop;
        int d;
        int ciPos = 80;

        app.cptDrw |= 0x1000;
        // All input waits while a dialog is open; the dialogs raised below set dialogFlg to 2.
        if (app.dialogFlg == 0)
        {
            // The back key steps selUse back. From the list it requests leaving the menu through
            // scr_hensu 3, 0 and 4, with not_flip_cnt at 3. State 3 returns to the list, state 4
            // returns to confirm state 1, and any other state is decremented.
            if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
            {
                snd_req_sub(app, KEY_DIR_11, 1);
                if (app.selUse == 0)
                {
                    app.scr_hensu[3] = KEY_DIR_30;		//menu_pattern
                    app.scr_hensu[0] = 1;
                    app.scr_hensu[4] = 1;
                    app.not_flip_cnt = 3;
                    app.genFlg = 0;
                    app.genCnt = 0;
                }
                else if (app.selUse == 3)
                {
                    app.selUse = 0;
                }
                else if (app.selUse == 4)
                {
                    app.selUse = 1;
                }
                else
                {
                    app.selUse--;
                }
            }
            else
            {
                // A touch on list rows counts only when no joyCnt bit in 0x4c9 is held and the
                // list is not sliding. The touched key index minus 5, plus itemIdxSta, gives the
                // row, and touching the row already under the cursor sets TTouch to act as the
                // select key.
                if (((app.joyCnt & 0x4c9L) == 0) && (app.menu_pos_add_x == 0))
                {
                    if ((app.selUse == 0) && ((app.joyTrg & 0x1f80000L) != 0))
                    {	//クエスト選択
                        i = (get_sc_key_idx(app.joyTrg & 0x1f80000L)) - 5 + app.itemIdxSta;
                        if (app.itemIdx != i)
                        {
                            snd_req_sub(app, KEY_DIR_10, 1);
                            app.itemIdx = i;
                        }
                        else
                        {
                            TTouch = 1;
                        }
                    }
                }

                if (app.selUse == 0)
                {
                    // pageTop is the first index of the last page: 13 quests give 13 / 6 * 6 = 12,
                    // while 12 quests give 12, which equals the count and so drops to 6.
                    pageTop = app.have_item_list_max / ONE_PAGE_PITCH * ONE_PAGE_PITCH;
                    if (pageTop == app.have_item_list_max)
                    {
                        pageTop -= ONE_PAGE_PITCH;
                    }
                    // menu_flick_chk reports a flick in d: 2 jumps to page 0, and 3 jumps to the
                    // page holding pageTop. A d of 0 means no flick, and then the page buttons are
                    // checked, where a positive result d selects page d - 1.
                    d = menu_flick_chk(app, app.itemIdxSta, pageTop);
                    if (d == 0)
                    {
                        // The page count is the quest count divided by six, rounded up: 13 quests
                        // give (13 + 5) / 6 = 3 pages.
                        d = page_window_touch_ctrl(app, 480, ciPos + 78 - 2 + 80, KEY_DIR_10, KEY_DIR_26, (app.have_item_list_max + ONE_PAGE_PITCH - 1) / ONE_PAGE_PITCH, (int)app.itemIdxSta / ONE_PAGE_PITCH, 1);
                        if (d > 0)
                        {
                            page_window_touch_jump_set(app, d - 1, app.itemIdxSta, ONE_PAGE_PITCH, 1);
                        }
                    }
                    else if (d == 2)
                    {
                        menu_flick_set(app, 0, app.itemIdxSta, ONE_PAGE_PITCH, 1, 1);
                    }
                    else if (d == 3)
                    {
                        menu_flick_set(app, (pageTop / ONE_PAGE_PITCH), app.itemIdxSta, ONE_PAGE_PITCH, 1, 1);
                    }
                    if (d == 0)
                    {
                        // Select and cursor keys are handled only on frames with no flick or page
                        // change.
                        if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (TTouch == 1))
                        {
                            if (app.have_item_list_max > 0)
                            {
                                snd_req_sub(app, KEY_DIR_11, 1);
                                app.selUse = 1;
                                app.selAsk = 1;
                                app.genFlg = 0;
                                app.genCnt = 0;
                                // Per the dialogs raised, state 1 means the quest is already
                                // accepted and state 2 or more means solved; either case returns
                                // to the list. Only state 0 moves on to the confirm step, with
                                // selAsk 1, the second button, preselected.
                                i = app.scr_flg[400 + app.have_item_list[app.itemIdx]];
                                if (i >= 1)
                                {
                                    app.selUse = 0;
                                    app.selAsk = 0;
                                    app.dialogFlg = 2;
                                    if (i >= 2)
                                    {
                                        dialog(app, "このクエストは解決してます！");
                                    }
                                    else {
                                        dialog(app, "このクエストはすでに受けています！");
                                    }
                                }
                                else
                                {
                                    app.selOptSta = 0;
                                }
                            }
                        }
                        else
                        {
                            i = app.itemIdx;
                            // When item_csr_ctrl3 leaves the cursor in place, joyCnt bits move it
                            // directly. Bit 0x1 adds ONE_PAGE_PITCH - 2 = 4, then steps back by 2
                            // while past the end, keeping the column. Bit 0x8 returns to
                            // itemIdxSta + itemIdx % 2. With 5 quests and the cursor on 1, bit 0x1
                            // gives 5 and then 3.
                            item_csr_ctrl3(app, 3, (int)app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
                            if (i == app.itemIdx)
                            {
                                if ((app.joyCnt & 0x1L) != 0)
                                {
                                    app.itemIdx = app.itemIdx + ONE_PAGE_PITCH - 2;
                                    while (app.itemIdx >= app.have_item_list_max)
                                    {
                                        app.itemIdx -= 2;
                                    }
                                    // The +2 correction covers lists shorter than the step, where
                                    // the loop went below zero: one quest starting at 0 goes 4, 2,
                                    // 0, and an empty list ends at 0.
                                    if (app.itemIdx < 0)
                                    {
                                        app.itemIdx += 2;
                                    }
                                }
                                else if ((app.joyCnt & 0x8L) != 0)
                                {
                                    app.itemIdx = app.itemIdxSta + (app.itemIdx % 2);
                                }
                                if (i != app.itemIdx)
                                {
                                    snd_req_sub(app, KEY_DIR_10, 1);
                                }
                            }
                        }
                    }
                    // menu_flick_ctrl scrolls itemIdxSta. A pending jump sets the page start and
                    // cursor from menu_flick_jump_idx, lets menu_flick_jump_csr override the
                    // cursor, then clears both to -1. Otherwise the cursor shifts by the page's
                    // move and is clamped to the last quest: page 0 to 6 moves the cursor from 3
                    // to 9, which becomes 7 with 8 quests.
                    i = app.itemIdxSta;
                    d = menu_flick_ctrl(app, ref app.itemIdxSta, ONE_PAGE_PITCH);
                    if (d != 0)
                    {
                        if (app.menu_flick_jump_idx >= 0)
                        {
                            app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
                            if (app.menu_flick_jump_csr >= 0)
                            {
                                app.itemIdx = app.menu_flick_jump_csr;
                            }
                            app.menu_flick_jump_idx = -1;
                            app.menu_flick_jump_csr = -1;
                        }
                        else
                        {
                            app.itemIdx += (app.itemIdxSta - i);
                        }
                        if (app.itemIdx >= app.have_item_list_max)
                        {
                            app.itemIdx = app.have_item_list_max - 1;
                        }
                    }
                }
                else if (app.selUse == 1)
                {	//確認画面
                    // In the confirm state, a touch on one of the two buttons sets selAsk from its
                    // key index and acts at once through TTouch.
                    if (((app.joyCnt & 0x4c9L) == 0) && ((app.joyTrg & 0xc000L) != 0))
                    {
                        app.selAsk = get_sc_key_idx(app.joyTrg & 0xc000L);
                        TTouch = 1;
                    }
                    // Confirming needs genFlg at 0. selAsk 0 calls quest_accept for the quest
                    // under the cursor and moves to message state 3; any other value returns to
                    // the list.
                    if ((app.genFlg == 0) && (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (TTouch == 1)))
                    {
                        snd_req_sub(app, KEY_DIR_11, 1);
                        if (app.selAsk == 0)
                        {
                            i = app.have_item_list[app.itemIdx];
                            quest_accept(app, app.have_item_list[app.itemIdx]);
                            app.selUse = 3;
                        }
                        else
                        {
                            app.selUse = 0;
                        }
                    }
                    else
                    {
                        if ((app.joyCnt & 0x9L) != 0)
                        {
                            snd_req_sub(app, KEY_DIR_10, 1);
                            // joyCnt bits 0x9 toggle selAsk between 0 and 1.
                            app.selAsk = (app.selAsk + 1) & 1;
                        }
                    }
                }
                else if (app.selUse == 2)
                {
                }
                else if (app.selUse == 3)
                {	//引き受けましたor片付けました
                    // The accepted message closes on joyTrg bits 0x4400 and returns to the list.
                    if ((app.joyTrg & 0x4400L) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_11, 1);
                        app.selUse = 0;
                    }
                }
                else if (app.selUse == 4)
                {	//「確認」or「報酬」内容確認
                    // State 4 keeps its choice in selOpt. A value of 1 accepts the quest and moves
                    // to message state 3, and other values go back to confirm state 1; joyCnt bits
                    // 0xc0 toggle the choice.
                    if (((app.joyCnt & 0x4c9L) == 0) && ((app.joyTrg & 0xc000L) != 0))
                    {
                        app.selOpt = get_sc_key_idx(app.joyTrg & 0xc000L);
                        TTouch = 1;
                    }
                    if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (TTouch == 1))
                    {
                        snd_req_sub(app, KEY_DIR_11, 1);
                        if (app.selOpt == 1)
                        {
                            quest_accept(app, app.have_item_list[app.itemIdx]);
                            app.selUse = 3;
                        }
                        else
                        {
                            app.selUse = 1;
                        }
                    }
                    else
                    {
                        if ((app.joyCnt & 0xc0L) != 0)
                        {
                            snd_req_sub(app, KEY_DIR_10, 1);
                            app.selOpt = (app.selOpt + 1) & 1;
                        }
                    }
                }
            }
        }
    }

    void menu_mission_draw(GameLib app)
    {		//@ PRIVATE@ 
        int i, j;
        int sel_y;
        short tmpI, tmpJ;
        int ciPos = 80;

        draw_menu_back(app);

        // While a flick jump is pending, the page indicator shows the target page with no slide
        // offset; otherwise it shows the current page offset by menu_pos_add_x.
        if (app.menu_flick_jump_idx >= 0)
        {
            page_window_draw(app, 480, ciPos + 78 - 2 + 80, KEY_DIR_10, KEY_DIR_26, (app.have_item_list_max + ONE_PAGE_PITCH - 1) / ONE_PAGE_PITCH, (int)(app.menu_flick_jump_idx) / ONE_PAGE_PITCH, 0, 960, 1);
        }
        else
        {
            page_window_draw(app, 480, ciPos + 78 - 2 + 80, KEY_DIR_10, KEY_DIR_26, (app.have_item_list_max + ONE_PAGE_PITCH - 1) / ONE_PAGE_PITCH, (int)(app.itemIdxSta) / ONE_PAGE_PITCH, app.menu_pos_add_x, 960, 1);//ページウィンドウ
        }
        __setColor(app, 0xffffff);
        setFont(0, KEY_DIR_4);
        window_draw(app, KEY_DIR_18, ciPos, 896, 156, 1, 0, 100);
        menu_title_draw(app, KEY_DIR_4, ciPos - 80, null, 483);
        window_draw(app, KEY_DIR_18, ciPos + 104 + 80, 896, 272, 1, 0, 100);

        setFont(0, KEY_DIR_6);
        __setColor(app, 0xffffff);
        // Quest details come from quest_setumei_tbl by quest number: rows 0 to 2 are description
        // lines, 4 the place, 3 the client, and 5 and 6 the reward. They are skipped while the
        // list is empty or sliding.
        if ((app.have_item_list_max > 0) && (app.menu_pos_spd_x == 0))
        {

            for (i = 0; i < 3; i++)
            {
                drawString_sub(app, get_quest_setumei_chg(app, quest_setumei_tbl[app.have_item_list[app.itemIdx]][i]), 223, ciPos + KEY_DIR_2 + (i * 26), 8);
            }
            __setColor(app, 0xffff);
            drawString_sub(app, "■場所：", 223, ciPos + KEY_DIR_2 + 78, 8);
            __setColor(app, 0xffffff);
            drawString_sub(app, quest_setumei_tbl[app.have_item_list[app.itemIdx]][4], 223 + 72, ciPos + KEY_DIR_2 + 78, 8);
            __setColor(app, 0xffff);
            drawString_sub(app, "■依頼主：", 223 + 270, ciPos + KEY_DIR_2 + 78, 8);
            __setColor(app, 0xffffff);
            drawString_sub(app, quest_setumei_tbl[app.have_item_list[app.itemIdx]][3], 223 + 362, ciPos + KEY_DIR_2 + 78, 8);
            __setColor(app, 0xffb000);
            drawString_sub(app, "■報酬：", 223, ciPos + KEY_DIR_2 + 104, 8);
            __setColor(app, 0xffffff);
            drawString_sub(app, quest_setumei_tbl[app.have_item_list[app.itemIdx]][5], 223 + 72, ciPos + KEY_DIR_2 + 104, 8);
            drawString_sub(app, quest_setumei_tbl[app.have_item_list[app.itemIdx]][6], 223 + 262, ciPos + KEY_DIR_2 + 104, 8);
        }
        __setColor(app, 0xffff00);

        setFont(0, KEY_DIR_10);
        drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
        i = 0;
        // have_item_list holds quest numbers, so quest_name_tbl is indexed by quest number here,
        // with ONE_PAGE_PITCH rows per page.
        item_list_draw2(app, 94, ciPos + 104 + KEY_DIR_8 + 80, 376, 72, 390, 80, app.have_item_list, quest_name_tbl, app.itemIdxSta, ONE_PAGE_PITCH, (int)app.have_item_list_max, 2, app.itemIdx, i, KEY_DIR_13, 0, KEY_DIR_5, 0);
        if (app.have_item_list_max > ONE_PAGE_PITCH)
        {
            draw_page_allow(app, ciPos + 254, null);
        }
        // Any nonzero selUse dims the list and draws the prompt panel. States 1, 2 and 4 show the
        // question with two buttons, and state 3 shows the accepted message.
        if (app.selUse != 0)
        {
            fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
            draw_ptn(app, 1297, 146, 140);
            if (app.selUse != 3)
            {
                __setColor(app, 0xffffff);
                drawString_sub(app, "クエストを受けますか？", 480, 220, 9);
                for (i = 0; i < 2; i++)
                {
                    __setColor(app, 0x2c2113);
                    sel_y = KEY_DIR_2;
                    tmpJ = 0;
                    tmpI = 100;
                    // A button is highlighted only when it matches selAsk, genCnt is 0 and
                    // sys_save[KEY_DIR_17] is nonzero; otherwise both buttons use the dark colour.
                    if ((i == app.selAsk) && (app.genCnt == 0))
                    {
                        if (app.sys_save[KEY_DIR_17] != 0)
                        {
                            sel_y |= 0x4000;
                            tmpJ = 0;
                            __setColor(app, 0xffff00);
                        }
                    }
                    // The buttons use row 1 of sel_btn_pos_tbl2: x 146, width 376, placed 46 apart
                    // from y 310. The key is 14 + i only in state 1 with no dialog open, and 0
                    // otherwise.
                    draw_win_cur_area(app, 146 + sel_btn_pos_tbl2[1, 0], 310 + (i * sel_btn_pos_tbl2[1, 2]), (int)sel_btn_pos_tbl2[1, 1], KEY_DIR_MENU, sel_y, tmpJ, tmpI, ((app.selUse != 1) || (app.dialogFlg != 0)) ? 0 : (14 + i));
                    tmpJ = 71;
                    // tmpJ is reused as the table index 71. Each label is centred at x 146 + 376 /
                    // 2 = 334 and vertically within a button of height KEY_DIR_MENU.
                    drawString_sub(app, menu_sel_ans_str_tbl[tmpJ][i], 146 + sel_btn_pos_tbl2[1, 0] + (sel_btn_pos_tbl2[1, 1] / 2), (310 + (i * sel_btn_pos_tbl2[1, 2]) + ((KEY_DIR_MENU - font_size) / 2)), 9);
                }
            }

            // The accepted message draws the panel again and registers a full-screen key 14 over
            // it.
            if (app.selUse == 3)
            {
                draw_ptn(app, 1297, 146, 140);
                __setColor(app, 0xffffff);
                setShadowColor(app, 0);
                drawString_sub(app, "クエストを受けました。", 480, 292, 9);
                draw_ptn(app, 77, 726, 420 + ((app.sysTim / 4) % 5));
                sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
            }
        }
    }

    /// <summary>
    /// Linear search of quest_narabi_tbl[1] for quest_no, returning its position. A quest not in
    /// the table also yields 0, the same as the quest in the first position.
    /// </summary>
    int quest_narabi_idx_get(GameLib app, int quest_no) {
        int i, crrNo = 1, ansNo = 0;
        for (i = 0; i < quest_narabi_tbl[crrNo].Length; i++)
        {
            if (quest_narabi_tbl[crrNo][i] == quest_no)
            {
                ansNo = i;
                break;
            }
        }
        return (ansNo);
    }
    /// <summary>
    /// Returns the quest's state from scr_flg[400 + quest_no] when it is positive, and -1
    /// otherwise: state 0 gives -1, state 1 gives 1.
    /// </summary>
    int quest_hen_idx_get(GameLib app, int quest_no) {
        int ansNo = -1;
        if (app.scr_flg[400 + quest_no] > 0)
        {
            ansNo = app.scr_flg[400 + quest_no];
        }
        return (ansNo);
    }

    void quest_accept(GameLib app, int quest_no)
    {
        // Acts only on a quest in state 0, so accepting a quest twice, or accepting a solved one,
        // changes nothing.
        if (app.scr_flg[400 + quest_no] == 0)
        {
            int idx, i, j;
            app.scr_flg[400 + quest_no] = 1; //クエストを受けた
            last_accept_quest_no = quest_no;
            /*-------------------------------
                    *依頼を受けた時のゲーム状態変更
                    */
            idx = quest_narabi_idx_get(app, quest_no);
            // The position from quest_narabi_idx_get indexes quest_chg_set, whose 56 entries match
            // the quest_make_tbl positions. Each packed change is split with the same masks used
            // for conditions in quest_list_make.
            i = quest_chg_set[idx].Length;
            for (j = 0; j < i; j++)
            {
                int hen, val;
                long type = (quest_chg_set[idx][j] & 0xff << 28);
                hen = (quest_chg_set[idx][j] & 0xfff << 16) >> 16;
                val = quest_chg_set[idx][j] & 0xffff;
                switch (type)
                {
                    case _KEY_DIR_14:
                        // This type passes 312, 3, val + 1 and 1 to sint_bit_set; hen is not used.
                        sint_bit_set(app, app.scr_hensu, 312, 3, (val + 1), 1);
                        break;
                    case _KEY_DIR_15:
                        // Stores val into scr_hensu[hen] as a short. The first entry of
                        // quest_chg_set, 0x30000000 | 110 << 16 | 1, takes the next case instead
                        // and sets scr_flg[110] to 1.
                        app.scr_hensu[hen] = (short)val;
                        break;
                    case 0x30000000:
                        // The sbyte cast keeps only the low eight bits in an unchecked context, so
                        // a val above 127 wraps to a negative value.
                        app.scr_flg[hen] = (sbyte)val;
                        break;
                }
            }
            /*
                    *依頼を受けた時のゲーム状態変更
                    *-------------------------------
                    */
        }
    }

    /// <summary>
    /// Returns the 1-based position of mon_no, counting only table entries above -1 that come
    /// before it. With the table holding 0 to 301, monster 5 gives 6, and a number not in the table
    /// gives 303.
    /// </summary>
    int zukan_no_get2(GameLib app, int mon_no)
    {		//@ PRIVATE@ 

        int i, ansNo = 1;

        for (i = 0; i < mon_zukan_narabi_tbl.Length; i++)
        {
            if (mon_zukan_narabi_tbl[i] == mon_no)
            {
                break;
            }
            if (mon_zukan_narabi_tbl[i] > -1)
            {
                ansNo++;
            }
        }
        return (ansNo);
    }
    /// <summary>
    /// Scans warp areas from the last index down and returns the first one with a nonzero worp_flg
    /// that strictly contains (x, y). A point on an edge misses, overlapping areas resolve to the
    /// higher index, and -1 means no area matched.
    /// </summary>
    int warp_in_chk(GameLib app, int x, int y)
    {		//@ PRIVATE@ 
        int i;
        for (i = (app.worp_chr_cnt - 1); i >= 0; i--)
        {
            if ((app.worp_flg[i] != 0) && (x > app.worp_x[i]) && (x < (app.worp_x[i] + app.worp_atr_size_x[i])) && (y > app.worp_y[i]) && (y < (app.worp_y[i] + app.worp_atr_size_y[i])))
            {
                return (i);
            }
        }
        return (-1);
    }
    /// <summary>
    /// Registers an empty menu whose draw shows two blank windows and whose back handler removes
    /// it.
    /// </summary>
    void menu_dummy_init(GameLib app)
    {		//@ PRIVATE@ 
        add_menu(menu_dummy_ctrl, menu_dummy_draw, menu_dummy_ret);
    }
    void menu_dummy_ctrl(GameLib app)
    {		//@ PRIVATE@ 
    }
    void menu_dummy_draw(GameLib app)
    {		//@ PRIVATE@ 
        window_draw(app, KEY_DIR_18, 80, 896, 76, 1, 0, 100);
        window_draw(app, KEY_DIR_18, 80 + 104, 896, 352, 1, 0, 100);
    }
    void menu_dummy_ret(GameLib app)
    {		//@ PRIVATE@ 
        kill_menu();
    }
    /// <summary>
    /// A null ofs passes Vector3.zero to set_3d_camera_sub, so callers can leave the offset out.
    /// </summary>
    void set_3d_camera(GameLib app, int type, int mode, int time, int wait, Vector3? ofs = null)
    {
        set_3d_camera_sub(app, type, mode, time, wait, (!ofs.HasValue) ? Vector3.zero : ofs.Value);
    }
}
