using System;
using System.IO;
using System.Linq;
#if UNITY_ANDROID
using Firebase.Messaging;
#endif
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class gameSystem
{
    private int zoom_normal_flg;
    private int exp_event_req_flg;
    private int game_q_save_flg;


    private short[][] map_zoom_limit_tbl = new short[][] {
        new short[]{	// 迷宮おかわり地上
            // スクリプト上の区域識別、ズーム率制限
            MAP_ZOOM_LIMIT_SAFE_ID,	8,	// 安全地帯
            65,	4,	// 5F東部分
            66,	6,	// 5F西部分（アリ２体部分のみ）
        },
        new short[]{	// 大霊堂
            // スクリプト上の区域識別、ズーム率制限
            MAP_ZOOM_LIMIT_SAFE_ID,	8,	// 安全地帯
        },
    };
    private sbyte[] opt_idx_cnt = new sbyte[] {-1,1,0,-1,7, 0,2,1,0, 3,-1,-1,-1,-1,4, -1,-1,-1,1,-1, 4,5,4,3,4,};
    // sys_save slot and name of each option of opt_idx_cnt, -1 where this game has none: 1 and 7 the
    // BGM and sound volumes (0-100), 4 the pad type, 5 the difficulty (shown only), 6 the vibration,
    // 9 the message speed, 18 the controller (iCade on or off; its settings have their own screen),
    // 23 the quality
    private short[] opt_syssave_idx = new short[] {-1,2,-1,-1,28, 25,3,26,-1, 6,-1,-1,-1,-1,-1, -1,-1,-1,101,-1, -1,-1,-1,142,-1,};
    private string[] opt_str = new string[] {"","BGM","","","移動操作", "難易度","振動","効果音","", "メッセージ速度","","","","","", "","","","コントローラー","", "","","","画質","",};

    private short[] title_bg_y_tbl = new short[]{ -30, -25, 35, 0, };
    private int[] title_bg_spd_tbl = new int[]{ 1 * 65535, 2 * 65535 / 2, 3 * 65535 / 3, };

    private int[][] top_half_area_tbl = new int[][] {
        // スクリプト上の識別、使用条件、加算する色、色を加算する割合、加算モード、
        new int[]{ AREA_ID_BADA_SHINDEN1,0,  0,					50,	0, },	// 迷宮大広間

        new int[]{ AREA_ID_BADA_SHINDEN2,1,  0,					50,	0, },	// 迷宮神殿

        new int[]{ AREA_ID_BADA_SHINSENJOU,1,  0,				30,	0, },	// 迷宮神泉
        new int[]{ AREA_ID_BADA_DAIGANSENKEI,1,  0,				50,	0, },	// 迷宮大眺望

        new int[]{ AREA_ID_BADA_SENJOU,1,  0,					30,	0, },	// 迷宮泉場
        new int[]{ AREA_ID_BADA_ISHIBASHIDO,1,  0,				20,	0, },	// 迷宮石橋渡
    };
    // 空に飛ぶ木の葉などをセットする
    // ptnNo(透過情報(bit24-31)＋動き種別(bit16-23)＋パターンNo(bit0-15))
    // pos_x/pos_y(座標は×65535),spdx/spdy(移動スピードも×65535)

    // map_top_obj_draw reads x, ptn, spdx, spdy (y comes from the pattern's height) and rows 8-15 for clouds
    //  x,      ptn,  spdx,    spdy
    private int[,] top_obj_make_tbl = new int[,] {
        { 10 * 2,  554,  -1 * 65535, 1 * 65535},	// objPtn_st554
        { 70 * 2,  555,  -1 * 65535, 1 * 65535},	// objPtn_st555
        {-40 * 2,  556,  -1 * 65535, 1 * 65535},	// objPtn_st556
        {500 * 2,  554,  -1 * 65535, 1 * 65535},	// objPtn_st554
        {450 * 2,  555,  -1 * 65535, 1 * 65535},	// objPtn_st555
        {960 * 2,  556,  -1 * 65535, 1 * 65535},	// objPtn_st556
        {600,   554,  -2 * 65535, 0 * 65535},	// objPtn_st554
        {200,   555,  -2 * 65535, 0 * 65535},	// objPtn_st555
        // 雲: as rows 0-7
        { 10 * 2,  554,  -1 * 65535, 1 * 65535},
        { 70 * 2,  555,  -1 * 65535, 1 * 65535},
        {-40 * 2,  556,  -1 * 65535, 1 * 65535},
        {500 * 2,  554,  -1 * 65535, 1 * 65535},
        {450 * 2,  555,  -1 * 65535, 1 * 65535},
        {960 * 2,  556,  -1 * 65535, 1 * 65535},
        {600,   554,  -2 * 65535, 0 * 65535},
        {200,   555,  -2 * 65535, 0 * 65535},
    };
    
    // cloud colour (0xRRGGBB) by field scr_hensu[299], 0-28 and 99: past field 4 untinted white
    private int[] kumo2_col_tbl = new int[]{ 1, 2, 3, 4, 5, }.Concat(Enumerable.Repeat(0xffffff, 95)).ToArray();

    // cloud kinds 0-7 (srnd & 7, put in bits 24-31 of the pattern by map_top_obj_draw): {from, to, period} of the three sway values;
    // the size (1, 2) swings between 100% and 110% over 60 frames
    private int[,,] kumo2_ctrl_tbl = new int[,,]{
        { { 100, 110, 60 }, { 100, 110, 60 }, { 100, 110, 60 } },
        { { 100, 110, 60 }, { 100, 110, 60 }, { 100, 110, 60 } },
        { { 100, 110, 60 }, { 100, 110, 60 }, { 100, 110, 60 } },
        { { 100, 110, 60 }, { 100, 110, 60 }, { 100, 110, 60 } },
        { { 100, 110, 60 }, { 100, 110, 60 }, { 100, 110, 60 } },
        { { 100, 110, 60 }, { 100, 110, 60 }, { 100, 110, 60 } },
        { { 100, 110, 60 }, { 100, 110, 60 }, { 100, 110, 60 } },
        { { 100, 110, 60 }, { 100, 110, 60 }, { 100, 110, 60 } },
    };
    
    // Map files by map index (gctrl_map_idx_get: one place per field, so fields 0-28, and index
    // 29 for field 99, past its KEY_DIR_15 fields): read by map_data_read with the types 0 tiles,
    // 3 scroll stops, 4 warps, 5 enemy groups by cell (the first map's), 7 heights; 1, 2, 6 unused.
    private string[][] map_ptn_file_tbl = new string[][]{
        new string[]{ "map_000_0", "", "", "map_000_3", "map_000_4", "", "", "map_000_7" },
        new string[]{ "map_001_0", "", "", "map_001_3", "map_001_4", "", "", "map_001_7" },
        new string[]{ "map_002_0", "", "", "map_002_3", "map_002_4", "", "", "map_002_7" },
        new string[]{ "map_003_0", "", "", "map_003_3", "map_003_4", "", "", "map_003_7" },
        new string[]{ "map_004_0", "", "", "map_004_3", "map_004_4", "", "", "map_004_7" },
        new string[]{ "map_005_0", "", "", "map_005_3", "map_005_4", "", "", "map_005_7" },
        new string[]{ "map_006_0", "", "", "map_006_3", "map_006_4", "", "", "map_006_7" },
        new string[]{ "map_007_0", "", "", "map_007_3", "map_007_4", "", "", "map_007_7" },
        new string[]{ "map_008_0", "", "", "map_008_3", "map_008_4", "map_008_5", "", "map_008_7" },
        new string[]{ "map_009_0", "", "", "map_009_3", "map_009_4", "", "", "map_009_7" },
        new string[]{ "map_010_0", "", "", "map_010_3", "map_010_4", "", "", "map_010_7" },
        new string[]{ "map_011_0", "", "", "map_011_3", "map_011_4", "", "", "map_011_7" },
        new string[]{ "map_012_0", "", "", "map_012_3", "map_012_4", "", "", "map_012_7" },
        new string[]{ "map_013_0", "", "", "map_013_3", "map_013_4", "", "", "map_013_7" },
        new string[]{ "map_014_0", "", "", "map_014_3", "map_014_4", "", "", "map_014_7" },
        new string[]{ "map_015_0", "", "", "map_015_3", "map_015_4", "", "", "map_015_7" },
        new string[]{ "map_016_0", "", "", "map_016_3", "map_016_4", "", "", "map_016_7" },
        new string[]{ "map_017_0", "", "", "map_017_3", "map_017_4", "", "", "map_017_7" },
        new string[]{ "map_018_0", "", "", "map_018_3", "map_018_4", "", "", "map_018_7" },
        new string[]{ "map_019_0", "", "", "map_019_3", "map_019_4", "", "", "map_019_7" },
        new string[]{ "map_020_0", "", "", "map_020_3", "map_020_4", "", "", "map_020_7" },
        new string[]{ "map_021_0", "", "", "map_021_3", "map_021_4", "", "", "map_021_7" },
        new string[]{ "map_022_0", "", "", "map_022_3", "map_022_4", "", "", "map_022_7" },
        new string[]{ "map_023_0", "", "", "map_023_3", "map_023_4", "", "", "map_023_7" },
        new string[]{ "map_024_0", "", "", "map_024_3", "map_024_4", "", "", "map_024_7" },
        new string[]{ "map_025_0", "", "", "map_025_3", "map_025_4", "", "", "map_025_7" },
        new string[]{ "map_026_0", "", "", "map_026_3", "map_026_4", "", "", "map_026_7" },
        new string[]{ "map_027_0", "", "", "map_027_3", "map_027_4", "", "", "map_027_7" },
        new string[]{ "map_028_0", "", "", "map_028_3", "map_028_4", "", "", "map_028_7" },
        new string[]{ "map_099_0", "", "", "map_099_3", "map_099_4", "", "", "map_099_7" },
    };
    // slot in map_worp of each of the 11 bytes of a warp in a type 4 map file (x, y, facing, w, h, height, target x, target y, -, target w, h)
    private int[] worp_data_get_tbl = new int[]{ 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
    // places of each field
    private int[] map_pla_cnt_tbl = new int[]{
        1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
        1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
    };
    // {field << 2 | place, file index} ending at -1: field 99 uses file index 29
    private int[][] map_file_chg_tbl = new int[][]{
        new int[]{ 99 << 2, 29 },
        new int[]{ -1, -1 },
    };
    // by file index (map_file_tbl_idx_get, 29 for field 99) and, in gctrl_map_png_idx_get, by field
    // (scr_hensu[299]), so rows 29-99 are field 99's: attribute file (bytes from 123), map image, tile sheet
    private string[][] map_atr_file_table = new string[][]{
        new string[]{ "map_000_atr", "map_000_img", "map_000_chip" },
        new string[]{ "map_001_atr", "map_001_img", "map_001_chip" },
        new string[]{ "map_002_atr", "map_002_img", "map_002_chip" },
        new string[]{ "map_003_atr", "map_003_img", "map_003_chip" },
        new string[]{ "map_004_atr", "map_004_img", "map_004_chip" },
        new string[]{ "map_005_atr", "map_005_img", "map_005_chip" },
        new string[]{ "map_006_atr", "map_006_img", "map_006_chip" },
        new string[]{ "map_007_atr", "map_007_img", "map_007_chip" },
        new string[]{ "map_008_atr", "map_008_img", "map_008_chip" },
        new string[]{ "map_009_atr", "map_009_img", "map_009_chip" },
        new string[]{ "map_010_atr", "map_010_img", "map_010_chip" },
        new string[]{ "map_011_atr", "map_011_img", "map_011_chip" },
        new string[]{ "map_012_atr", "map_012_img", "map_012_chip" },
        new string[]{ "map_013_atr", "map_013_img", "map_013_chip" },
        new string[]{ "map_014_atr", "map_014_img", "map_014_chip" },
        new string[]{ "map_015_atr", "map_015_img", "map_015_chip" },
        new string[]{ "map_016_atr", "map_016_img", "map_016_chip" },
        new string[]{ "map_017_atr", "map_017_img", "map_017_chip" },
        new string[]{ "map_018_atr", "map_018_img", "map_018_chip" },
        new string[]{ "map_019_atr", "map_019_img", "map_019_chip" },
        new string[]{ "map_020_atr", "map_020_img", "map_020_chip" },
        new string[]{ "map_021_atr", "map_021_img", "map_021_chip" },
        new string[]{ "map_022_atr", "map_022_img", "map_022_chip" },
        new string[]{ "map_023_atr", "map_023_img", "map_023_chip" },
        new string[]{ "map_024_atr", "map_024_img", "map_024_chip" },
        new string[]{ "map_025_atr", "map_025_img", "map_025_chip" },
        new string[]{ "map_026_atr", "map_026_img", "map_026_chip" },
        new string[]{ "map_027_atr", "map_027_img", "map_027_chip" },
        new string[]{ "map_028_atr", "map_028_img", "map_028_chip" },
    }.Concat(Enumerable.Repeat(new string[]{ "map_099_atr", "map_099_img", "map_099_chip" }, 71)).ToArray();
    // tile set groups by map image; group 0 has no belts or ice (MyukaTbl[0], KyukaTbl[0])
    private string[][] map_png_name_tbl = new string[][]{
        new string[]{
            "map_000_img", "map_001_img", "map_002_img", "map_003_img", "map_004_img", "map_005_img", "map_006_img", "map_007_img",
            "map_008_img", "map_009_img", "map_010_img", "map_011_img", "map_012_img", "map_013_img", "map_014_img", "map_015_img",
            "map_016_img", "map_017_img", "map_018_img", "map_019_img", "map_020_img", "map_021_img", "map_022_img", "map_023_img",
            "map_024_img", "map_025_img", "map_026_img", "map_027_img", "map_028_img", "map_099_img",
        },
    };

    private void map_top_obj_draw(GameLib app)
    {
        int n, kazu;
        {
            int tempPos_x = 0;// = 0;
            int tempPos_y = 0;// = 0;
            int ptn_no = 0;// = 0;
            int make_ptn_no = -1;// = -1;
            int[] wind_sa_tbl = new int[] { -32767, 0, 32767 };
            int wind_sa_on = 0;// = 0;
            int i, kumo_no, jump_deg, j, s, f;
            int[] draw_x = new int[3];
            if (app.map_top_obj_on != 0 && app.scr_flg[139] == 0)
            {
                if (app.rireki_disp_flg == 0)
                {
                    app.map_top_obj_make_time++;
                    if (app.map_top_obj_type == 0 || app.map_top_obj_type == 3)
                    {
                        if (app.map_top_obj_make_time % 600 == 0 && app.scr_flg[182] == 0)
                        {
                            if (app.map_top_obj_type == 3 && app.map_top_obj_mode == 0 && srnd(app) % 100 < 30 && !Scr_lock_chk(app) && app.scr_msg_wait == 0)
                            {
                                app.map_top_obj_mode = 1;
                            }
                            if (app.map_top_obj_type == 0 || app.map_top_obj_mode == 0)
                            {
                                n = srnd(app) / 8 % 8;
                                make_ptn_no = top_obj_make_tbl[n, 1] + srnd(app) % 3;
                                if (layer_zoom[1] != 1F || zoom_normal_flg != 0)
                                {
                                    tempPos_x = app.scr_x - screen_width / 2 + top_obj_make_tbl[n, 0] * 2 + srnd(app) % 120 - 60;
                                    tempPos_y = app.scr_y - 320 - get_ptn_height(app, make_ptn_no) * 2;
                                }
                                else
                                {
                                    tempPos_x = app.scr_x + top_obj_make_tbl[n, 0] + srnd(app) % 120 - 60;
                                    tempPos_y = app.scr_y - get_ptn_height(app, make_ptn_no) * 2;
                                }
                                map_top_obj_make(app, 0,
                                    tempPos_x * 65535,
                                    tempPos_y * 65535,
                                    make_ptn_no,
                                    top_obj_make_tbl[n, 2],
                                    top_obj_make_tbl[n, 3]);
                            }
                        }

                        // 葉っぱが舞い込むエリアなら
                        if (app.map_top_obj_type == 3 && app.map_top_obj_mode >= 1)
                        {
                            if (app.map_top_obj_mode == 3)
                            {
                                app.map_top_obj_sub_time++;
                                if (app.map_top_obj_sub_time >= 20)
                                {
                                    app.map_top_obj_mode = 0;
                                    app.map_top_obj_sub_time = 0;
                                }
                            }
                            else if (app.map_top_obj_mode == 1)
                            {
                                app.map_top_obj_sub_time++;
                                if (app.map_top_obj_sub_time >= 10)
                                {
                                    app.map_top_obj_mode = 2;
                                    app.map_top_obj_sub_time = 0;
                                }
                            }
                            else if (app.map_top_obj_mode == 2)
                            {
                                if (Scr_lock_chk(app) || app.scr_msg_wait != 0)
                                {
                                    app.map_top_obj_mode = 3;
                                    app.map_top_obj_sub_time = 0;
                                }
                                // ストップ中はやめる
                                else if (app.map_top_obj_make_time % 300 == 0 && srnd(app) % 100 < 40)
                                {
                                    app.map_top_obj_mode = 3;
                                    app.map_top_obj_sub_time = 0;
                                }
                                if (app.map_top_obj_make_time % 5 == 0)
                                {
                                    for (ptn_no = app.map_top_obj_make_time % 10, kazu = 24, i = 0; i < kazu; i++)
                                    {
                                        tempPos_x = -screen_ofx - screen_width / 2 + (screen_width + screen_width / 2) / kazu * i + srnd(app) % 20 - 10 - (screen_width + screen_width / 2) / kazu / 10 * ptn_no;
                                        tempPos_y = -screen_ofy - 50 + srnd(app) % 30;
                                        n = map_top_obj_make(app, 3,
                                            tempPos_x * 65535,
                                            tempPos_y * 65535,
                                            -1,
                                            (20 - (srnd(app) % 20 - 10)) * 65535,
                                            (40 - (srnd(app) % 20 - 10)) * 65535);
                                        if (n >= 0)
                                        {
                                            app.map_top_obj_work[n] = 330;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (app.map_top_obj_type == 2)
                    {
                        // 雲
                        if (app.map_top_obj_make_time % 600 == 0)
                        {
                            n = srnd(app) / 8 % 8 + 8;
                            make_ptn_no = (int)((top_obj_make_tbl[n, 1]) | (srnd(app) & 7) << 24);
                            if (layer_zoom[1] != 1F || zoom_normal_flg != 0)
                            {
                                tempPos_x = app.scr_x - screen_width / 2 + top_obj_make_tbl[n, 0] * 2 + srnd(app) % 120 - 60;
                                tempPos_y = app.scr_y - 320 - get_ptn_height(app, (make_ptn_no & 0xffffff));
                            }
                            else
                            {
                                tempPos_x = app.scr_x + top_obj_make_tbl[n, 0] + srnd(app) % 120 - 60;
                                tempPos_y = app.scr_y - get_ptn_height(app, (make_ptn_no & 0xffffff));
                            }
                            map_top_obj_make(app, 2,
                                tempPos_x * 65535,
                                tempPos_y * 65535,
                                make_ptn_no,
                                top_obj_make_tbl[n, 2],
                                top_obj_make_tbl[n, 3]);
                        }
                    }
                }
                wind_sa_on = app.map_top_obj_wind * 65535;

                clip_enable_flg = false;
                for (n = 0; n < 400; n++)
                {
                    if (app.map_top_obj_use[n] >= 0)
                    {
                        if (app.map_top_obj_use[n] == 0)
                        {
                            // 桜の花びら
                            app.map_top_obj_x[n] += app.map_top_obj_spdx[n];
                            app.map_top_obj_y[n] += app.map_top_obj_spdy[n];
                            tempPos_x = app.map_top_obj_x[n] / 65535 - app.scr_x;
                            tempPos_y = app.map_top_obj_y[n] / 65535 - app.scr_y;

                            // 消えるなら消す（隠れ葉っぱみたいに使う）
                            if (app.map_top_obj_mode >= 1)
                            {
                                app.map_top_obj_alpha[n] -= 10;
                                if (app.map_top_obj_alpha[n] <= 0)
                                {
                                    app.map_top_obj_alpha[n] = 0;
                                }
                            }
                        }
                        else if (app.map_top_obj_use[n] == 1)
                        {
                            // 葉っぱ
                            if (app.rireki_disp_flg == 0)
                            {
                                app.map_top_obj_x[n] += wind_sa_tbl[srnd(app) % 3];
                                app.map_top_obj_y[n] += srnd(app) % 3 * 65535 + app.map_top_obj_spdy[n];
                                if ((app.map_top_obj_x[n] / 65535) >= -screen_ofx && (app.map_top_obj_x[n] / 65535) < (960 + screen_ofx))
                                {
                                    // 画面内にいるなら台風の移動分を加算する
                                    app.map_top_obj_x[n] += wind_sa_on;
                                }
                            }
                            tempPos_x = app.map_top_obj_x[n] / 65535;
                            tempPos_y = app.map_top_obj_y[n] / 65535;
                            if (app.map_top_obj_wind != 0)
                            {
                                // 移動範囲をはみ出たらループさせる
                                if ((app.map_top_obj_x[n] / 65535) >= (960 + screen_ofx) && (app.map_top_obj_x[n] / 65535) < (960 + screen_ofx + 10))
                                {
                                    app.map_top_obj_x[n] = -screen_ofx * 65535;
                                }
                                else if ((app.map_top_obj_x[n] / 65535) < -screen_ofx && (app.map_top_obj_x[n] / 65535) > -screen_ofx - 10)
                                {
                                    app.map_top_obj_x[n] = (960 + screen_ofx - 1) * 65535;
                                }
                            }
                        }
                        else if (app.map_top_obj_use[n] == 2)
                        {
                            // 雲
                            if (app.rireki_disp_flg == 0)
                            {
                                app.map_top_obj_x[n] += app.map_top_obj_spdx[n];
                                app.map_top_obj_y[n] += app.map_top_obj_spdy[n];
                            }
                            tempPos_x = app.map_top_obj_x[n] / 65535 - app.scr_x;
                            tempPos_y = app.map_top_obj_y[n] / 65535 - app.scr_y;
                        }
                        else if (app.map_top_obj_use[n] == 3)
                        {
                            // 葉っぱが舞い込むエリア
                            app.map_top_obj_x[n] += app.map_top_obj_spdx[n];
                            app.map_top_obj_y[n] += app.map_top_obj_spdy[n];
                            tempPos_x = app.map_top_obj_x[n] / 65535;
                            tempPos_y = app.map_top_obj_y[n] / 65535;
                        }

                        if (app.rireki_disp_flg == 0)
                        {
                            app.map_top_obj_time[n]++;
                        }

                        // 画面外に出たら消す
                        if ((app.map_top_obj_use[n] == 3 && (tempPos_y >= 640 + screen_ofy || tempPos_x >= (960 + screen_ofx))) ||
                            (tempPos_y >= screen_height + screen_height / 2 || app.map_top_obj_alpha[n] == 0))
                        {
                            app.map_top_obj_use[n] = -1;
                        }
                        // 表示
                        else if (app.map_top_obj_ptn[n] >= 0)
                        {
                            if (app.map_top_obj_use[n] == 2)
                            {
                                kumo_no = (app.map_top_obj_ptn[n] >> 24) & 0xff;
                                ptn_no = app.map_top_obj_ptn[n] & 0xffffff;
                                for (i = 0; i < 3; i++)
                                {
                                    // ずっとふわふわさせる
                                    jump_deg = app.map_top_obj_time[n] % kumo2_ctrl_tbl[kumo_no, i, 2];
                                    j = kumo2_ctrl_tbl[kumo_no, i, 2];
                                    if (jump_deg < j / 2)
                                    {
                                        draw_x[i] = kumo2_ctrl_tbl[kumo_no, i, 0] + (kumo2_ctrl_tbl[kumo_no, i, 1] - kumo2_ctrl_tbl[kumo_no, i, 0]) * jump_deg / (j / 2);
                                    }
                                    else
                                    {
                                        jump_deg -= j / 2;
                                        draw_x[i] = kumo2_ctrl_tbl[kumo_no, i, 1] + (kumo2_ctrl_tbl[kumo_no, i, 0] - kumo2_ctrl_tbl[kumo_no, i, 1]) * jump_deg / (j / 2);
                                    }
                                }
                                s = app.all_idx[ptn_no];
                                f = ptn_no * 4;
                                j = kumo2_col_tbl[app.scr_hensu[299]];
                                SprReqSubRGB(
                                    shared_data.all_img[s],
                                    tempPos_x - app.all_ptn[f + 2] * draw_x[2] / 100 / 2,
                                    tempPos_y - app.all_ptn[f + 3] * draw_x[1] / 100 / 2,
                                    app.all_ptn[f + 0],
                                    app.all_ptn[f + 1],
                                    app.all_ptn[f + 2],
                                    app.all_ptn[f + 3],
                                    0,
                                    0,
                                    draw_x[2] / 100F,
                                    draw_x[1] / 100F,
                                    0,
                                    0,
                                    0,
                                    draw_x[0],
                                    j);
                            }
                            else if (app.map_top_obj_use[n] == 0)
                            {
                                draw_ptn_sub2(app, app.map_top_obj_ptn[n], tempPos_x, tempPos_y, 200, 200, 0, app.map_top_obj_alpha[n], 100, 0, 0, 0, 0, 0, 0);
                            }
                            else
                            {
                                draw_ptn(app, app.map_top_obj_ptn[n], tempPos_x, tempPos_y);
                            }
                        }
                    }
                }
                clip_enable_flg = true;
            }
        }
    }


    private void map_top_obj_draw2(GameLib app)
    {
        int n;
        int st_x = 0;// = 0;
        int st_y = 0;// = 0;

        if (app.map_top_obj_on != 0 && app.scr_flg[139] == 0)
        {
            // ストップに合わせて、全体を白く覆う
            if (app.map_top_obj_mode == 1)
            {
                n = app.map_top_obj_sub_time / 2;
                fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 0 | ((n * 10) * 255 / 100) << 24, 0, 1);
            }
            else if (app.map_top_obj_mode == 3)
            {
                n = 0;
                if (app.map_top_obj_sub_time >= 10)
                {
                    n = (app.map_top_obj_sub_time - 10) / 2;
                }
                fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 0 | ((5 - n) * 10) * 255 / 100 << 24, 0, 1);
            }
            else if (app.map_top_obj_mode == 2)
            {
                fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 127 << 24, 0, 1);
            }
            clip_enable_flg = false;
            for (n = 0; n < 400; n++)
            {
                if (app.map_top_obj_use[n] >= 0)
                {
                    if (app.map_top_obj_use[n] == 3)
                    {
                        // 葉っぱが舞い込むエリア
                        st_x = app.map_top_obj_x[n] / 65535;
                        st_y = app.map_top_obj_y[n] / 65535;
                    }
                }
            }
            clip_enable_flg = true;
        }
    }

    private void map_top_obj_ofs_add(GameLib app, int ofx, int ofy)
    {
        int n;

        if (app.scr_hensu[299] <= 0 && app.map_top_obj_on != 0 && app.scr_flg[139] == 0)
        {
            for (n = 0; n < 400; n++)
            {
                if (app.map_top_obj_use[n] >= 0)
                {
                    if (app.map_top_obj_use[n] == 0)
                    {
                        // 桜の花びら
                        app.map_top_obj_x[n] += ofx * 65535;
                        app.map_top_obj_y[n] += ofy * 65535;
                    }
                }
            }
        }
    }


    private void top_half_draw(GameLib app)
    {
        int n, i;

        int area_no = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0);
        {
            int el = top_half_area_tbl.Length;
            for (n = 0; n < el; n++)
            {
                if (top_half_area_tbl[n][1/*stage_no*/] == app.scr_hensu[299])
                {
                    if (top_half_area_tbl[n][0/*スクリプトの条件*/] < 0 || app.scr_flg[top_half_area_tbl[n][0]] != 0)
                    {
                        int elin = top_half_area_tbl[n].Length;
                        for (i = 5/*エリア情報*/; i< elin; i++)
                        {
                            if (top_half_area_tbl[n][i] == area_no)
                            {
                                break;
                            }
                        }
                        if (i < elin)
                        {
                            shared_data.alpha_mode =(sbyte)top_half_area_tbl[n][4/*alpha_mode*/];
                            fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height,  
                                top_half_area_tbl[n][2/*rgb_col*/] | top_half_area_tbl[n][3/*rgb_per*/] * 255 / 100 << 24, 0, 1);
                            shared_data.alpha_mode = 0;
                            break;
                        }
                    }
                }
            }
        }
    }

    // キャラクターのパターン定義を取得
    private short get_ply_ptn(GameLib app, int chr)
    {
        short ptn_id = (short)(KEY_DIR_MENU + chr);
        return ptn_id;
    }
    private int item_icon_ptn_get(GameLib app, int item_no)
    {
        int ret = get_item_icon(item_no);
        return ret;
    }

    private void draw_title_init(GameLib app)
    {
        int i, num, n;
        int[] x_tbl = new int[] { 200, 400, 600, 800, };
        long x = app.srnd_x[0];
        long y = app.srnd_y[0];
        long z = app.srnd_z[0];
        long w = app.srnd_w[0];

        DateTime d = DateTime.Now;

        app.title_bg_cnt = 0;
        app.title_bg_cnt2 = 0;
        app.title_bg_add = 32767;
        for (i = 0; i < 10; i++)
        {
            app.title_bg_use[i] = 0;
        }
        num = d.Millisecond % 100;
        for (i = 0; i < num; i++)
        {
            n = srnd(app);
        }
        for (i = 0; i < 3; i++)
        {
            app.title_bg_use[i] = 1;
            app.title_bg_x[i] = (x_tbl[srnd(app) % 4] + i * 30) * 65535;
            app.title_bg_y[i] = title_bg_y_tbl[srnd(app) % 4];
            app.title_bg_spd[i] = title_bg_spd_tbl[srnd(app) % 3];
        }
        app.srnd_x[0] = x;
        app.srnd_y[0] = y;
        app.srnd_z[0] = z;
        app.srnd_w[0] = w;
    }


    private void draw_title(GameLib app)
    {
        int temp_a;
        int temp_i;
        int temp_y = 28;

        int alpha = 128 * 2 * 2 * 2 * 2;

        int temp_j;
        int temp_k;

        clip_enable_flg = false;

        SprReqSubF(shared_data.all_img[2], -213,
            -40,
            -1, -1, -1, -1, 0, 0, 1386F / Iget_image_width(2), 720F / Iget_image_height(2), 0, -1, 0, 100 /*alpha*/, 100);
        clip_enable_flg = true;

        if (app.logo_cnt != -1)
        {
            temp_i = 263 * 20;
            app.logo_cnt++;
            temp_a = 0;
            for (temp_j = 0; (temp_j < (app.all_ptn[temp_i + 2] + 9) / 10); temp_j++)
            {
                if (app.logo_cnt > temp_j)
                {
                    temp_k = (app.logo_cnt - temp_j) * 2;
                    if (temp_k > 100)
                    {
                        temp_a = (temp_j + 1);
                        if ((temp_a * 10) >= app.all_ptn[temp_i + 2])
                        {
                            app.logo_cnt = -1;
                        }
                    }
                    else
                    {
                        int temp_kazu = 10;
                        if ((temp_j * 10 + 10) > app.all_ptn[temp_i + 2])
                        {
                            temp_kazu = app.all_ptn[temp_i + 2] - temp_j * 10;
                        }
                        SprReqSub(shared_data.all_img[app.all_idx[1315]],
                            480 - app.all_ptn[temp_i + 2] / 2 + temp_j * 10, -screen_ofy + temp_y,
                            app.all_ptn[temp_i + 0/*ｘ座標*/] + temp_j * 10,
                            app.all_ptn[temp_i + 1/*ｙ座標*/],
                            (temp_kazu),
                            app.all_ptn[temp_i + 3],
                            0, 0, 100, 100, 0, -1, 0, temp_k, 100);
                    }
                }
            }
            if (temp_a > 0)
            {
                SprReqSub(shared_data.all_img[app.all_idx[1315]],
                    480 - app.all_ptn[temp_i + 2] / 2, -screen_ofy + temp_y,
                    app.all_ptn[temp_i + 0/*ｘ座標*/],
                    app.all_ptn[temp_i + 1/*ｙ座標*/],
                    temp_a * 10,
                    app.all_ptn[temp_i + 3],
                    0, 0, 100, 100, 0, -1, 0, (100), 100);
            }
        }
        else
        {
            draw_ptn(app, 1315, 480 - get_ptn_width(app, 1315) / 2, -screen_ofy + temp_y);
        }
        _drawImageNum(app, 3, 480 - Iget_image_width(3) / 2, 604 + screen_ofy);
    }

    // Pattern 1315, the title logo: the whole logo image.
    private short[] title_logo_ptn = new short[] { 0, 0, 600, 160 };
    private bool eula_view_flg;

    private bool boot_load_flg;

    // Phase 0: the boot reads the system save when there is one (or starts it with no tickets),
    // maps the controller's buttons and sets the volumes as it says, and loads the resident images
    // that the title's screens draw with, the store's lottery art among them. With a download
    // server set, it then fetches the version text, whose EVENT and DATE lines grant tickets at the
    // title, and, while the data of this build is not in place (sys_save[33..36] is not
    // app_date_ver_num), the data file, under a dialog with its gauge, checked against its hash; a
    // download that fails after its retries is given up. Then it opens the title. From here on the
    // back key asks to end the game (draw_end_dialog).
    private void pha_boot(GameLib app)
    {
        if (!boot_load_flg)
        {
            boot_load_flg = true;
            if (data_idx_load(app, app.sys_save, 0, SYS_KEY_BUTTON_ON) > 0)
            {
                SetTicket(app);
            }
            else
            {
                InitTicket(app);
            }
            icade_joy_data_work_set();
            snd_vol_chg(app);
            app.gatya_img_load_flg = 1;
            map_img_set_cnt = Glb.Def.IMG_MAP_SET_JYOU;
            map_img_set(app);
            back_enable_flg = 1;
            if (download_url != null)
            {
                file_down_init(app);
                file_down_set(app, "version.txt");
                return;
            }
        }
        else
        {
            int state = file_down_get_state(app);
            if (state == 1)
            {
                if (app.download_file_name == null)
                {
                    app.draw_gage_flg = 1;
                    app.draw_gage_len = (short)(data_download_progress + data_download_progress_add);
                    dialog(app, "データをダウンロードしています");
                }
                return;
            }
            app.draw_gage_flg = 0;
            app.dialogFlg = 0;
            if (state == 2 && app.download_file_name != null)
            {
                ver_text_chk(app.download_text);
                if (bdat_get(app, app.sys_save, KEY_DIR_19, 4) != app_date_ver_num)
                {
                    file_down_init(app);
                    file_down_set(app, null);
                    return;
                }
            }
        }
        app.gamPha = 5;
    }

    // Phase 5: the title's images (background 2, logo 9, bottom line 3), the title animation, and
    // the cursor on the first choice. The title screens free these banks when they leave.
    private void pha_tit_ini(GameLib app)
    {
        image_set_png(app, "title_bg", 2);
        image_set_png(app, "title_push", 3);
        java_image_ptn_set_file_png(app, "title_logo", 9, title_logo_ptn, 1315, KEY_ALL_WORK_IDX, 0);
        app.img_type_tbl[9] = 1;
        draw_title_init(app);
        app.logo_cnt = 0;
        app.selNum = 0;
        app.gamPha = 6;
        draw_title(app);
    }

    // Phase 6: tickets granted since the last start are shown (phase 8) before the title menu.
    private void pha_tit_ent(GameLib app)
    {
        draw_title(app);
        if (CheckGatyaTicket(app))
        {
            selNumMemEula = 6;
            app.gamPha = 8;
        }
        else
        {
            app.gamPha = 7;
        }
    }

    // Phase 7: the title menu. Each choice of title_str_tbl is a touch area; continue is offered
    // only with a quick save. As in draw_end_dialog, a press on another choice moves the cursor
    // and a press on the choice under it confirms.
    private void pha_tit(GameLib app)
    {
        int[] sel_tbl = new int[title_str_tbl.Length];
        int i, n = 0;

        draw_title(app);
        // The news window stands over the title menu until a choice leaves it.
        news_window_ctrl();
        for (i = 0; i < title_str_tbl.Length; i++)
        {
            if (i == 1 && quick_save_chk(app) == 0)
            {
                continue;
            }
            sel_tbl[n++] = i;
        }
        if (app.selNum >= n)
        {
            app.selNum = 0;
        }
        app.selNum = icade_key_csr_get(app.selNum);
        setFont(0, 24);
        for (i = 0; i < n; i++)
        {
            int y = 262 + i * 54;
            int mode = 16;
            __setColor(app, 16777215);
            if (i == app.selNum)
            {
                mode |= 16384;
                __setColor(app, 16776960);
            }
            sys_key_req_num_tag(i, 1);
            window_draw(app, 330, y, 300, 48, mode, 0, 100);
            drawString_sub(app, title_str_tbl[sel_tbl[i]], 480, y + 12, 9);
            sys_key_req(14 + i, 330, y, 300, 48, 1, 2);
        }
        setFont(0, KEY_DIR_10);

        long trg = app.joyTrg & (((1L << n) - 1) << 14);
        if (trg != 0L)
        {
            int idx = get_sc_key_idx(trg);
            if (idx != app.selNum)
            {
                app.selNum = idx;
                icade_key_csr_set(idx);
                snd_req_sub(app, 24, 1);
            }
            else
            {
                snd_req_sub(app, 25, 1);
                title_select(app, sel_tbl[idx]);
            }
        }
    }

    // A title choice: new game, continue and load first ask for the EULA when it changed (phase
    // 9); then tickets granted since the last start are shown before the choice goes ahead.
    private void title_select(GameLib app, int selNum)
    {
        selNumMemEula = selNum;
        news_window_release();
        if (isChangeEulaQuestion(app, selNum))
        {
            eula_view_flg = false;
            app.gamPha = 9;
        }
        else
        {
            title_select_go(app, selNum);
        }
    }

    private void title_select_go(GameLib app, int selNum)
    {
        if (CheckGatyaTicket(app))
        {
            app.gamPha = 8;
        }
        else
        {
            changeNextPhasePhaTit(app, selNum, true);
        }
    }

    // Phase 9: the EULA question. The EULA is shown once, then agreeing records it and the title
    // choice goes ahead; declining returns to the title menu, where it will be asked again.
    private void pha_tit_eula(GameLib app)
    {
        priritecEulaUnity eula = GetComponent<priritecEulaUnity>();
        if (!eula_view_flg)
        {
            eula_view_flg = true;
            eula.eulaView();
        }
        title_ask_draw(app, "利用規約が更新されました。同意しますか？", -1);
        if ((app.joyTrg & 49152L) != 0L)
        {
            snd_req_sub(app, 25, 1);
            if (get_sc_key_idx(app.joyTrg & 49152L) == 0)
            {
                eula.eulaCheckOK();
                title_select_go(app, selNumMemEula);
            }
            else
            {
                app.gamPha = 7;
            }
        }
    }

    // A question over the title, answered yes (right, key 14) or no (left, key 15) as in
    // draw_end_dialog; sel highlights an answer, -1 none.
    private void title_ask_draw(GameLib app, string question, int sel)
    {
        draw_title(app);
        title_menu_back(app);
        window_draw(app, 8, 205, 944, 230, 64, 0, 100);
        setFont(0, 24);
        __setColor(app, 16777215);
        drawStringCenter(question, 480, 227);
        for (int i = 0; i < 2; i++)
        {
            int x = 8 + sel_btn_pos_tbl[0, 0] + (1 - i) * sel_btn_pos_tbl[0, 2];
            int mode = 16;
            __setColor(app, 16777215);
            if (i == sel)
            {
                mode |= 16384;
                __setColor(app, 16776960);
            }
            sys_key_req_num_tag(i, 1);
            window_draw(app, x, 328, sel_btn_pos_tbl[0, 1], 70, mode, 0, 100);
            drawString_sub(app, ask_str[1 - i], x + sel_btn_pos_tbl[0, 1] / 2, 352, 9);
            sys_key_req(14 + i, x, 328, sel_btn_pos_tbl[0, 1], 70, 1, 2);
        }
        setFont(0, KEY_DIR_10);
    }

    // Phase 57: new game asks to be confirmed on the horizontal two-choice selector that
    // changeNextPhasePhaTit set up (selNum 0 yes, 1 no). A press on the other answer moves the
    // cursor there, a press on the answer under it takes it. Yes clears the title, builds the new
    // game (game_data_init) and asks for the hero's name (phase 39); no returns to the title menu.
    private void pha_new_game(GameLib app)
    {
        app.selNum = sel_ctrl(app);
        title_ask_draw(app, "はじめからゲームを始めますか？", app.selNum);
        int sel = -1;
        if ((app.joyTrg & 49152L) != 0L)
        {
            int idx = get_sc_key_idx(app.joyTrg & 49152L);
            if (idx != app.selNum)
            {
                app.selNum = idx;
                snd_req_sub(app, 24, 1);
            }
            else
            {
                sel = idx;
            }
        }
        else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
        {
            sel = app.selNum;
        }
        if (sel == 0)
        {
            snd_req_sub(app, 25, 1);
            bgm_stop(app);
            snd_stop(app, 0);
            foreach (int bank in new int[] { 1, 2, 9, 3, 10 })
            {
                image_delete(app, bank);
            }
            game_data_init(app);
            app.fldNum = -1;
            app.plaNum = -1;
            app.continue_flg = 0;
            app.title_jump = 0;
            app.sftKeyChg = 0;
            app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
            app.startGameTime = currentTimeMillis();
            app.suspendTime = 0L;
            msg_rireki_init(app);
            name_input_init(app, 0);
            app.gamPha = KEY_DIR_25;
        }
        else if (sel == 1)
        {
            snd_req_sub(app, 25, 1);
            app.selNum = 0;
            app.gamPha = 7;
        }
    }

    // Phase 39: the hero's name (name_input_ctrl and name_input_draw); once it is decided the
    // map that game_data_init left in scr_hensu[299] and [300] loads.
    private void pha_name_input(GameLib app)
    {
        name_input_ctrl(app, 0);
        name_input_draw(app, 0);
        if (app.selGrp == 2)
        {
            Project3D.FieldManager.ActiveFlag = true;
            app.gamPha = 11;
        }
    }

    // Phase 17: the options (title choice 3; from the field menu with title_jump 0). The options of
    // opt_idx_cnt that this game has are listed a row each with their choices: a press on a choice
    // takes it (selOpt_selOptNum_set finds its row and column), up and down walk the rows
    // (opt_csr_ctrl) and left and right change the row under the cursor. A volume is one gauge, set
    // where it is pressed or by tens; the controller row opens the controller settings (phase 18)
    // on a press or the select key; the difficulty is only shown. The back key or button returns
    // to where the options came from.
    private void pha_opt(GameLib app)
    {
        int n = 0, col = 0, i, j, k, v, x, y, w;
        int[] no = new int[opt_idx_cnt.Length];
        sbyte[] cnt = new sbyte[opt_idx_cnt.Length];
        sbyte[] row = new sbyte[opt_idx_cnt.Length];

        for (i = 0; i < opt_idx_cnt.Length; i++)
        {
            if (opt_syssave_idx[i] >= 0)
            {
                no[n] = i;
                cnt[n] = opt_idx_cnt[i];
                row[n] = (sbyte)n;
                n++;
            }
        }
        opt_back_draw(app, "オプション");
        for (i = 0; i < n; i++)
        {
            k = no[i];
            y = 90 + i * 58;
            v = app.sys_save[opt_syssave_idx[k]];
            __setColor(app, (i == app.selOpt) ? 16776960 : 16777215);
            drawString_sub(app, opt_str[k], 40, y + 12, 8);
            for (j = 0; j < cnt[i]; j++)
            {
                x = 300 + j * 600 / cnt[i];
                w = 600 / cnt[i] - 6;
                window_draw(app, x, y, w, 48, (cnt[i] > 1 && j == v) ? 16 | 16384 : 16, 0, 100);
                __setColor(app, (cnt[i] > 1 && j == v) ? 16776960 : 16777215);
                if (opt_vol_idx(k) >= 0)
                {
                    vol_gage_draw(app, v, 100, 320, y + 18, 440);
                    drawString_sub(app, "" + v, 840, y + 12, 9);
                }
                else
                {
                    drawString_sub(app, opt_dat_str[opt_dat_idx_nor[k]][(cnt[i] > 1) ? j : v], x + w / 2, y + 12, 9);
                }
                sys_key_req(14 + col, x, y, w, 48, 1, 2);
                col++;
            }
            if (cnt[i] == 0)
            {
                drawString_sub(app, opt_dat_str[opt_dat_idx_nor[k]][v], 600, y + 12, 9);
            }
        }
        setFont(0, KEY_DIR_10);

        long trg = app.joyTrg & (((1L << col) - 1) << 14);
        if (trg != 0L)
        {
            selOpt_selOptNum_set(app, get_sc_key_idx(trg), 0, cnt, row);
            k = no[app.selOpt];
            v = app.selOptNum;
            if (opt_vol_idx(k) >= 0)
            {
                v = Math.Min(Math.Max((last_touch_pos_x[0] - 320) * 10 / 440, 0), 10) * 10;
            }
            opt_set(app, k, v);
        }
        else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
        {
            opt_ret(app);
        }
        else
        {
            opt_csr_ctrl(app, n, n);
            k = no[app.selOpt];
            v = app.sys_save[opt_syssave_idx[k]];
            if (opt_syssave_idx[k] == 101)
            {
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
                {
                    opt_set(app, k, v);
                }
            }
            else if (opt_idx_cnt[k] > 0 && (app.joyCnt & 192L) != 0L)
            {
                j = (opt_vol_idx(k) >= 0) ? 10 : 1;
                v += ((app.joyCnt & 64L) != 0L) ? j : -j;
                if (v >= 0 && v <= ((j == 10) ? 100 : opt_idx_cnt[k] - 1))
                {
                    opt_set(app, k, v);
                }
            }
        }
    }

    // The sound driver's volume slot (0 BGM, 1 sound) of a volume option, -1 for any other.
    private int opt_vol_idx(int k)
    {
        return (opt_syssave_idx[k] == 2) ? 0 : (opt_syssave_idx[k] == KEY_DIR_12) ? 1 : -1;
    }

    // An option takes a value: it is kept in sys_save and saved at once, a volume reaches the sound
    // driver and the message speed the messages; the controller row opens its settings instead.
    private void opt_set(GameLib app, int k, int v)
    {
        snd_req_sub(app, KEY_DIR_10, 1);
        if (opt_syssave_idx[k] == 101)
        {
            icade_config_init(app);
            app.gamPha = KEY_DIR_4;
            return;
        }
        app.sys_save[opt_syssave_idx[k]] = (sbyte)v;
        if (opt_vol_idx(k) >= 0)
        {
            snd_vol_chg_idx(opt_vol_idx(k), v);
        }
        txt_spd_chg(app);
        data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
    }

    // Phase 18: the controller settings (icade_config_ctrl), opened from the options; they return
    // to them.
    private void pha_opt_icade(GameLib app)
    {
        opt_back_draw(app, null);
        icade_config_ctrl(app);
    }

    // Options and help lie over the title, dimmed, when they came from it, with the back button;
    // the back key does what the button does.
    private void opt_back_draw(GameLib app, string title)
    {
        if (app.title_jump != 0)
        {
            draw_title(app);
            title_menu_back(app);
        }
        backKeyChk = _KEY_DIR_SOFT1;
        setFont(0, 24);
        __setColor(app, 16777215);
        if (title != null)
        {
            drawString_sub(app, title, 480, 30, 9);
            menu_ckpt_item_draw(app, 0, 8, KEY_DIR_4, 2, 0, 8);
        }
    }

    // Options and help return to where they came from: the title menu, with the pad cursor on
    // their choice, or the field.
    private void opt_ret(GameLib app)
    {
        backKeyChk = 0;
        snd_req_sub(app, KEY_DIR_11, 1);
        if (app.title_jump != 0)
        {
            app.gamPha = 7;
            icade_key_csr_set(app.selNum);
        }
        else
        {
            app.gamPha = KEY_DIR_SC_DN;
        }
    }

    // The help topics, the menus that the game names, and the pages of each.
    private static string[] help_title_tbl = new string[] { "アイテム", "魔法・スキル", "装備", "ステータス", "作戦", "隊列", "クエスト", "世界地図", "魔物図鑑", "システム" };
    private static string[][] help_str_tbl = help_title_tbl.Select(t => new string[] { t + "の画面の説明", t + "の操作の説明" }).ToArray();

    // Phase 14: the help (title choice 4; from the field menu with title_jump 0). The topics are
    // listed on the left, eight from help_idx_sta; a press on one, or up and down, opens its first
    // page (help_idx, help_sub_idx). The page is shown on the right and turned by the presses under
    // it or left and right. The back key or button returns to where the help came from.
    private void pha_help(GameLib app)
    {
        int i, y, mode;
        int n = help_title_tbl.Length;
        int pages = help_str_tbl[app.help_idx].Length;
        int[] csr = new int[] { app.help_idx, app.help_idx_sta };

        opt_back_draw(app, "ヘルプ");
        for (i = 0; i < 8 && app.help_idx_sta + i < n; i++)
        {
            y = 90 + i * 58;
            mode = 16;
            __setColor(app, 16777215);
            if (app.help_idx_sta + i == app.help_idx)
            {
                mode |= 16384;
                __setColor(app, 16776960);
            }
            window_draw(app, 40, y, 260, 50, mode, 0, 100);
            drawString_sub(app, help_title_tbl[app.help_idx_sta + i], 170, y + 13, 9);
            sys_key_req(14 + i, 40, y, 260, 50, 1, 2);
        }
        window_draw(app, 330, 90, 590, 400, 64, 0, 100);
        __setColor(app, 16776960);
        drawString_sub(app, help_title_tbl[app.help_idx], 625, 110, 9);
        __setColor(app, 16777215);
        drawString_sub(app, help_str_tbl[app.help_idx][app.help_sub_idx], 360, 170, 8);
        drawString_sub(app, (app.help_sub_idx + 1) + "/" + pages, 625, 450, 9);
        for (i = 0; i < 2; i++)
        {
            window_draw(app, 330 + i * 410, 510, 180, 50, 16, 0, 100);
            drawString_sub(app, (i == 0) ? "前へ" : "次へ", 420 + i * 410, 523, 9);
            sys_key_req(22 + i, 330 + i * 410, 510, 180, 50, 1, 2);
        }
        setFont(0, KEY_DIR_10);

        long trg = app.joyTrg & (255L << 14);
        if (trg != 0L)
        {
            app.help_idx = (sbyte)(app.help_idx_sta + get_sc_key_idx(trg));
            app.help_sub_idx = 0;
            snd_req_sub(app, KEY_DIR_10, 1);
        }
        else if ((app.joyTrg & (1L << 22)) != 0L || (app.joyCnt & 128L) != 0L)
        {
            if (app.help_sub_idx > 0)
            {
                app.help_sub_idx--;
                snd_req_sub(app, KEY_DIR_10, 1);
            }
        }
        else if ((app.joyTrg & (1L << 23)) != 0L || (app.joyCnt & 64L) != 0L)
        {
            if (app.help_sub_idx < pages - 1)
            {
                app.help_sub_idx++;
                snd_req_sub(app, KEY_DIR_10, 1);
            }
        }
        else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
        {
            opt_ret(app);
        }
        else
        {
            app.item_csr_mode = 0;
            item_csr_move_sub(app, csr, 8, n, 1);
            if (csr[0] != app.help_idx)
            {
                app.help_idx = (sbyte)csr[0];
                app.help_idx_sta = (short)csr[1];
                app.help_sub_idx = 0;
            }
        }
    }

    // Phase 20: the load list opens (title choice 2, or ロード of the field menu's システム): the
    // slots are read, the cursor on the slot saved or loaded last; from the title the list lies over
    // it (ttl_btl_flg).
    private void pha_load_ini(GameLib app)
    {
        save_list_init(app, KEY_DIR_7);
        app.ttl_btl_flg = app.title_jump != 0;
        app.gamPha = KEY_DIR_7;
    }

    // Phase 21: the load list, drawn as the dialog redraw draws it, then its control.
    private void pha_load(GameLib app)
    {
        if (app.ttl_btl_flg)
        {
            draw_title(app);
        }
        title_menu_back(app);
        menu_load_draw(app);
        title_menu_back_end(app);
        menu_save_ctrl(app);
    }

    // The title dimmed under a screen that lies over it.
    private void title_menu_back(GameLib app)
    {
        fillRectRGB(0, 0, 960, 640, -1308622848, 0, 1);
    }

    // The back button over the load list; the back key does what it does.
    private void title_menu_back_end(GameLib app)
    {
        backKeyChk = _KEY_DIR_SOFT1;
        menu_ckpt_item_draw(app, 0, 8, KEY_DIR_4, 2, 0, 8);
    }

    // The slot list of the save and the load (selSys 0 save, 1 load): the slot under the cursor
    // (menu_csr) a page of its own, the page before or after sliding in beside it, the page dots,
    // the arrows and the whole screen as the flick's area; while the save asks (sys_menu_pha 0),
    // its question over it.
    private void menu_load_draw(GameLib app)
    {
        int i, k;
        draw_menu_back(app);
        menu_title_draw(app, KEY_DIR_4, 0, (app.selSys == 1) ? "ロード" : "セーブ", -1);
        for (i = 0; i < ((app.menu_pos_add_x != 0) ? 2 : 1); i++)
        {
            k = (i == 0) ? 0 : ((app.menu_pos_add_x < 0) ? 1 : -1);
            save_item_draw(app, app.menu_csr + k, 480 + app.menu_pos_add_x + k * 960, 70, app.menu_csr);
        }
        drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
        page_window_draw(app, 480, 370, KEY_DIR_10, KEY_DIR_26, 5, app.menu_csr, app.menu_pos_add_x, 960);
        draw_page_allow(app, 240);
        if (app.sys_menu_pha == 0)
        {
            sel_window_draw(app, 146, 140, save_ask_str, menu_sel_ans_str_tbl[10], 2, app.selAsk, 14, 0);
        }
    }

    private string[] save_ask_str = new string[] { "このデータに上書きしますか？" };

    // The save (the field menu's セーブ, or kakin_menu_save_init): the slot list over the menu.
    private void menu_save_init(GameLib app)
    {
        save_list_init(app, KEY_DIR_11);
        app.mnuFlg |= 0x10;
        app.sub_cock_draw_cancel_flg = 1;
        add_menu(new Delegate(menu_save_ctrl), new Delegate(menu_load_draw), new Delegate(menu_save_ret));
    }

    // The slots read for the list (save_item_make) with the cursor on the last slot (sys_save[4]);
    // sys_menu_pha is the list's phase, KEY_DIR_7 for the load, KEY_DIR_11 for the save.
    private void save_list_init(GameLib app, int pha)
    {
        save_item_make(app);
        app.menu_csr = app.sys_save[4];
        app.sys_menu_pha = (short)pha;
        app.genCnt = 0;
        menu_flick_init(app);
    }

    // Back from the save: from its question to the list, from the list to the menu.
    private void menu_save_ret(GameLib app)
    {
        if (app.sys_menu_pha == 0)
        {
            app.sys_menu_pha = KEY_DIR_11;
            return;
        }
        app.sub_cock_draw_cancel_flg = 0;
        kill_menu();
    }

    // The slot list: left and right, the arrows or a flick slide to the slot before or after, and
    // the button (key 18) or the select key takes the slot shown, by its save number (slots 3 and
    // 4 are 4 and 5). The load refuses an empty slot, whose button is grey, and loads a game into
    // the field; the save asks before it overwrites a game, then writes the slot and says so. Back
    // leaves the load as the options are left.
    private void menu_save_ctrl(GameLib app)
    {
        int no = (app.menu_csr < 3) ? app.menu_csr : app.menu_csr + 1;
        if (app.sys_menu_pha == 0)
        {
            if ((app.joyTrg & 49152L) != 0L || (app.joyTrg & _KEY_DIR_SELECT) != 0L)
            {
                if ((app.joyTrg & 49152L) != 0L)
                {
                    app.selAsk = get_sc_key_idx(app.joyTrg & 49152L);
                }
                snd_req_sub(app, KEY_DIR_11, 1);
                app.sys_menu_pha = KEY_DIR_11;
                if (app.selAsk == 0)
                {
                    menu_save_go(app, no);
                }
            }
            else if ((app.joyCnt & 192L) != 0L)
            {
                app.selAsk ^= 1;
                snd_req_sub(app, KEY_DIR_10, 1);
            }
            return;
        }
        if (menu_flick_ctrl(app, ref app.menu_csr, 1) != 0 || app.menu_pos_spd_x != 0)
        {
            return;
        }
        if (menu_flick_chk(app, app.menu_csr, 4) == 0)
        {
            if ((app.joyTrg & _KEY_DIR_SC_UP) != 0L || (app.joyCnt & 128L) != 0L)
            {
                app.menu_pos_spd_x = (app.menu_csr > 0) ? 1 : 0;
            }
            else if ((app.joyTrg & _KEY_DIR_SC_DN) != 0L || (app.joyCnt & 64L) != 0L)
            {
                app.menu_pos_spd_x = (app.menu_csr < 4) ? -1 : 0;
            }
            else if ((app.joyTrg & (_KEY_DIR_4 | _KEY_DIR_SELECT)) != 0L)
            {
                save_list_take(app, no);
            }
            else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
            {
                opt_ret(app);
            }
        }
        if (app.menu_pos_spd_x != 0)
        {
            snd_req_sub(app, KEY_DIR_10, 1);
        }
    }

    // The slot shown taken; a slot loaded is kept in menu_sel, which load_set records as the last.
    private void save_list_take(GameLib app, int no)
    {
        if (app.selSys == 1 && app.sav_tmp_dat[app.menu_csr][0] == 0)
        {
            return;
        }
        snd_req_sub(app, KEY_DIR_11, 1);
        if (app.selSys == 1)
        {
            kill_menu_all();
            app.mnuFlg = 0;
            backKeyChk = 0;
            app.menu_sel = app.menu_csr;
            game_load_start(app, no);
        }
        else if (app.sav_tmp_dat[app.menu_csr][0] != 0)
        {
            app.sys_menu_pha = 0;
            app.selAsk = 1;
        }
        else
        {
            menu_save_go(app, no);
        }
    }

    // The save to save number no: game_save with the play time, the list read again, and a dialog
    // that says whether it was written.
    private void menu_save_go(GameLib app, int no)
    {
        dialog(app, (game_save(app, now_get_game_time(app), no) > 0) ? "セーブしました。" : "セーブできませんでした。");
        save_item_make(app);
    }


    // ゲームセーブ
    private int game_save(GameLib app, long timew, int save_no)
    {
        int ret = 1;
        int fn, i;
        int[] save_no_tbl = new int[] { 0, 5, };

        if (save_no <= 3)
        {
            fn = (save_no_tbl[0] + save_no);
        }
        else
        {
            fn = (save_no_tbl[1] + (save_no - 3 - 1));
        }

        // プレイ時間記録
        app.startGameTime = currentTimeMillis();
        app.scr_hensu[280] = (short)(timew & 65535);
        app.scr_hensu[281] = (short)((timew >> 16) & 65535);
        app.scr_hensu[282] = (short)((timew >> 32) & 65535);
        app.scr_hensu[283] = (short)((timew >> 48) & 65535);
        timew /= 1000;
        app.scr_hensu[284] = (short)(timew / 3600);
        timew %= 3600;
        app.scr_hensu[285] = (short)(timew);

        sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);

        if (app.yuka_dam_ptn != -1)
        {
            app.scr_hensu[1083] = app.yuka_dam_posx;
            app.scr_hensu[1084] = app.yuka_dam_posy;
            app.scr_hensu[1082] = app.yuka_dam_ptn;
        }
        if (save_no != 3)
        {
            app.scr_hensu[765/*QUEST*/] = get_now_quest(app, app.scr_flg, 0);
        }
        if (save_no != 3)
        {
            app.scr_hensu[5921/*PLAYERLIFT*/] = (short)Project3D.FieldManager.PlayerLiftID;
        }
        // タイムリミットの数値記号
        if (app.scr_hensu[176/*TIM*/] != 0)
        {
            byte[] c = BitConverter.GetBytes(app.timelimit);
            app.scr_hensu[3573] = (short)(((c[1] & 0x00ff) << 8) | (c[0] & 0x00ff));
            app.scr_hensu[3574] = (short)(((c[3] & 0x00ff) << 8) | (c[2] & 0x00ff));
        }

        for (i = 0; i < 7000; i++)
        {
            app.mem_flg[i] = app.scr_flg[i];
        }
        for (i = 0; i < 26409; i++)
        {
            app.mem_hensu[i] = app.scr_hensu[i];
        }
        if (save_no == 3)
        {
            if (app.clr_save_flg == 0)
            {
                player_pos_hensu_set(app, app.scr_hensu, Project3D.FieldManager.ObjectPosGet(app.plyIdx),
                    Project3D.FieldManager.ObjectAngleGet(app.plyIdx));
                player_pos_hensu_set(app, app.mem_hensu, Project3D.FieldManager.ObjectPosGet(app.plyIdx),
                    Project3D.FieldManager.ObjectAngleGet(app.plyIdx));
            }
        }
        else
        {
            UnityEngine.Vector3 save_pos = new UnityEngine.Vector3(
                player_pos_hensu_get_f(app, app.scr_hensu, 0),
                player_pos_hensu_get_f(app, app.scr_hensu, 1),
                player_pos_hensu_get_f(app, app.scr_hensu, 2));
            q_save(app, save_pos, player_pos_hensu_get_f(app, app.scr_hensu, 3));
        }
        data_move_byte2byte(app.any_buff, app.scr_flg, (0), (0), (7000));
        data_move_short2byte(app.any_buff, app.scr_hensu, (7000), (0), (26409));

        i = (data_idx_save(app, app.any_buff, (2 + fn), (0), (59818)));
        if (save_no < 3 || save_no > 3)
        {
            if (save_no < 3)
            {
                app.sys_save[4/*LAST_SAVE*/] = (sbyte)save_no;
            }
            else
            {
                app.sys_save[4/*LAST_SAVE*/] = (sbyte)(save_no - 1);
            }
            data_idx_save(app, app.sys_save, (0), (0), (256));
            data_idx_save_short(app, app.kakin_hensu, (6), (0), (app.kakin_hensu.Length));
            if (kakin_point_henkou)
            {
                kakin_point_henkou = false;
                kakin_point_update(app);
            }
        }
        else if (save_no == 3 && i > 0)
        {
            app.sys_save[17/*SYS_SAVE_FROM_CRYSTALEP*/] = 1;	// クリスタルエピソードからのＳＡＶＥ
            data_idx_save(app, app.sys_save, (0), (0), (256));
        }
        if (i < 0 || ret < 0)
        {
            i = -1;
        }
        return i;
    }

    // ゲームロード
    private void game_load(GameLib app, int load_no)
    {
        int i, n, fn;
        int[] save_no_tbl = new int[] { 0, 5, };
        if (load_no <= 3)
        {
            fn = (save_no_tbl[0] + load_no);
        }
        else
        {
            fn = (save_no_tbl[1] + (load_no - 3 - 1));
        }
        for (i = 0; i < 7000; i++)
        {
            app.mem_flg[i] = (app.scr_flg[i] = app.mem_flg[i] = 0);
        }
        for (i = 0; i < 26409; i++)
        {
            app.mem_hensu[i] = (app.scr_hensu[i] = app.mem_hensu[i] = 0);
        }

        n = (data_idx_load(app, app.any_buff, (2 + fn), (59818)));
        data_move_byte2byte(app.scr_flg, app.any_buff, 0, 0, 7000);
        data_move_byte2short(app.scr_hensu, app.any_buff, 0, 7000, 26409);


        item_dat_set2(app, 469, GetTicket(app));

        rireki_trophy_housyuu_init(app);

        // クラックしていないなら２９番のフラグを下げる
        app.scr_flg[29/*YOU_PLAYER_CRACK*/] = (sbyte)((shared_data.crack_flg == 0) ? 0 : 1);
        app.scr_hensu[59] = 0;
        // スクリプトの最初でクラッシュデータに対する警告を出す
        app.scr_flg[185] = 0;
        if (shared_data.crack_flg != 0)
        {
            app.scr_flg[185] = 2;	// クラッシュしていたら
        }
        // REGEND受信したが続きで遊ぶを選択した
        else if (app.sys_save[32] != 0)
        {
            app.scr_flg[185] = 1;	// クイック＞＞ロードを選択した場合
        }
        // タイムリミットの数値記号
        if (app.scr_hensu[176/*TIM()*/] != 0)
        {
            byte[] c = new byte[4];
            c[0] = (byte)(app.scr_hensu[3573] & 0xff);
            c[1] = (byte)((app.scr_hensu[3573] >> 8) & 0xff);
            c[2] = (byte)(app.scr_hensu[3574] & 0xff);
            c[3] = (byte)((app.scr_hensu[3574] >> 8) & 0xff);
            try
            {
                app.timelimit = BitConverter.ToSingle(c, 0);
            }
            catch (Exception e)
            {
                app.timelimit = 0F;

            }
        }

        set_game_quality(app, 0);

        // クイックセーブ格納ならゲーム中に入る
        if (load_no < 3 || load_no > 3)
        {
            load_set(app, false);
        }
        else
        {
            // ロードしたフラグと変数を覚えておく
            for (i = 0; i < 7000; i++)
            {
                app.mem_flg[i] = app.scr_flg[i];
            }
            for (i = 0; i < 26409; i++)
            {
                app.mem_hensu[i] = app.scr_hensu[i];
            }
            load_set(app, true);
        }
        game_q_save_flg = 1;
        app.bk_layer_zoom = 0;	// 旧ロード時のみ有効だったが、カーソルのデフォルトがずれるので冗長する	else
        app.game_load_flg = 1;	// ゲームをロードしたフラグを立てる
        trophy_data_chk(app, -1);
        monster_zukan_ctrl_all_init();
        story_notify_init(app);
        exp_event_req_flg = 0;
    }

    // クイックセーブ
    private int quick_save_chk(GameLib app)
    {
        int res = 0;
        string filename = mem_path + string.Format("savedata{0}", (5));
        if (File.Exists(filename))
        {
            res = 1;
        }
        return res;
    }

    private void cock_half_wait_init(GameLib app)
    {
        // アナログスティック設定なら出さない
        if (sys_ana_touch_set_flg != 0 || (shared_data.key_deg != -1 || icade_move_key_on()))
        {
            app.cock_half_wait = 0;
        }
        else
        {
            app.cock_half_wait = 20;
            app.cock_draw_alpha = 100;
        }
    }

    // レベルデザインマップ（マップデザイン用）
    private int map_data_read(GameLib app, int type, int idx, sbyte[] data)
    {
        int res = -1;
        if (map_ptn_file_tbl[idx][type].Length > 0)
        {
            res = file_read(map_ptn_file_tbl[idx][type], data, 0, 0x80000, 0);
        }
        else
        {
            res = 1;
        }
        return res;
    }


    private int map_zoom_limit_chk(GameLib app)
    {
        int i;
        int n = 10;
        int area_no;// = 0;
        if (app.scr_hensu[299/*MODEL*/] > 0)
        {
            area_no = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0);
            for (i = 0; i < map_zoom_limit_tbl[app.scr_hensu[299]].Length; i += 2)
            {
                if (map_zoom_limit_tbl[app.scr_hensu[299/*MODEL*/]][i] == area_no)
                {
                    n = (map_zoom_limit_tbl[app.scr_hensu[299/*MODEL*/]][i + 1]);
                    break;
                }
            }
        }
        return n;
    }

    private void pad_chg_draw(GameLib app, int alpha)
    {
        int aa = 100;
        int temp_ax, temp_ay;
        int temp_cx = 0, temp_cy = 0;
        int xx;
        int yy, pad_no;
        int[] tbl = new int[] { 500, 553, 554, 555, 556, 557, 558,  };
        if (app.key_pad_chg_draw != 0)
        {
            xx = 10 - screen_ofx;
            yy = 98;
            if (app.sys_save[148/*KEY_PAD_CHANGE_POS*/] != 0)
            {
                xx = 872 + screen_ofx;
            }
            pad_no = tbl[app.sys_save[28/*CHOICE_SENTAKU_PAD_TYPE*/]];
            if (app.pad_chg_wait == 0 && (app.joy & key_idx_flg_tbl[KEY_DIR_21]) != 0)
            {
                aa = 110;
                temp_ax = (int)(78 * 1);
                temp_ay = (int)(89 * 1);
                temp_cx = ((temp_ax - (temp_ax * aa) / 100) / 2);
                temp_cy = ((temp_ay - (temp_ay * aa) / 100) / 2);
            }

            draw_ptn_sub2(app, 455 + 120, (xx) + temp_cx, (yy) + temp_cy, (80 * aa) / 100, (80 * aa) / 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, pad_no, (xx) + 15 + (temp_cx), (yy + 15) + temp_cy, (aa), (aa), 0, alpha, 100, 0, 0, 0, 0, 0, 0);

            sys_key_req(KEY_DIR_21, xx - 14, yy - 5, 94, 78, 1, 2);
        }
    }

    private void pad_chg_chk(GameLib app)
    {
        if (app.key_pad_chg_draw != 0 && (app.joy & _KEY_DIR_21) != 0 && app.pad_chg_wait == 0 &&
    app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && (app.joyTrg & _KEY_DIR_21) != 0)
        {
            snd_req_sub(app, KEY_DIR_11/*se_menu_sonota*/, 1);	// システムメニュー操作音
            ply_next_pos_init(app);
            GSYS.route_ctrl_init(1);
            zoom_tx = zoom_ty = -1;
            app.sys_save[28/*CHOICE_SENTAKU_PAD_TYPE*/]++;
            if (app.sys_save[28/*CHOICE_SENTAKU_PAD_TYPE*/] <= 2)
            {
                app.sys_save[28/*CHOICE_SENTAKU_PAD_TYPE*/] = 3;
            }
            if (app.sys_save[28/*CHOICE_SENTAKU_PAD_TYPE*/] >= opt_idx_cnt[4])
            {
                app.sys_save[28/*CHOICE_SENTAKU_PAD_TYPE*/] = 3;
            }
            app.pad_chg_wait = 5;
        }
    }
}
