/*
 * Draws image patterns and numbers for the game's screens, and packs and unpacks flags and
 * multi-word integers held in short and sbyte arrays. A pattern number indexes app.all_ptn, which
 * holds four ints per pattern (source X, Y, width, height), and app.all_idx, which names the image
 * slot the pattern is cut from. app.img_type_tbl then picks the draw path: 1 goes through sprite
 * requests and 2 goes through drawTex3D_img. Several image loaders mark a slot type 1, and
 * image_delete resets it to 0, which the type-checking draw methods skip. The number drawers split
 * a value into decimal digits from the lowest up and draw them right to left, while app.trans_mode
 * and shared_data.sprite_hanten_flg carry rotation and flip state into each sprite request. The
 * bit and word helpers store values lowest byte or lowest 16-bit word first.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using UnityEngine.EventSystems;
public partial class gameSystem
{
    // first of the ten digit patterns by colour / size: the digits are patterns 0-9, as draw_btl_kazu_img draws digit d as pattern d
    private int[] ptn_top_tbl = new int[]{ 0, 0, 0, 0 };
    // by size: scale %, step to the next digit
    private int[,] num_size_tbl = new int[,]{ { 100, 20 }, { 100, 20 }, { 100, 20 } };
    /// <summary>
    /// First digit pattern for each img_no in draw_kazu_ptn when w_size is 0; the ten digits follow
    /// it, so pattern ptn_top_tbl_s[img_no] + d draws digit d.
    /// </summary>
    private int[] ptn_top_tbl_s = new int[]{ 0, 0, 0 };
    // digit tints: white, yellow, red, green, blue, cyan, magenta, grey
    private int[] ptn_col_tbl = new int[]{ 0xffffff, 0xffff00, 0xff0000, 0x00ff00, 0x0000ff, 0x00ffff, 0xff00ff, 0x949494 };
    // full-width digit glyphs 0-9
    private string[] num_str_large = new string[]{ "０", "１", "２", "３", "４", "５", "６", "７", "８", "９" };

    /// <summary>
    /// Returns the index of the first view area whose rectangle overlaps the character's box, or -1
    /// when none does. Views 0 through scr_hensu[290] are checked inclusive, so a value of 1 tests
    /// two areas. Each area is widened by map_cel_size on its left and top edges only. Example:
    /// with v2_scr_x 100 and a cell size of 16, a character at x 80 with width 8 gives x + w = 88
    /// &gt; 84, so it passes the horizontal test although it lies wholly left of the area.
    /// </summary>
    private int v2_chr_view_idx_area_get(GameLib app, int chr)
    {
        int i;
        int x = app.gchr_x[chr];
        int y = app.gchr_y[chr];
        int w = app.gchr_atr_size_x[chr];
        int h = app.gchr_atr_size_y[chr];
        for (i = 0; i <= app.scr_hensu[290]; i++)
        {
            if ((x + w) > (app.v2_scr_x[i] - app.map_cel_size) && x < (app.v2_scr_x[i] + app.v2_scr_put_dot_size_x[i]) && (y + h) > (app.v2_scr_y[i] - app.map_cel_size) && y < (app.v2_scr_y[i] + app.v2_scr_put_dot_size_y[i]))
            {
                return i;
            }

        }
        return -1;
    }

    /// <summary>
    /// Passes the request straight to gctrl_char_view_change.
    /// </summary>
    private void char_view_change(GameLib app, int num)
    {
        gctrl_char_view_change(app, num);
    }

    /// <summary>
    /// Returns 0 when chr is the character held in scr_hensu[291], 1 when it is the one in
    /// scr_hensu[292], and -1 otherwise. The second slot is consulted only while scr_hensu[290] is
    /// 1, which matches the two-area case of v2_chr_view_idx_area_get. The first test wins if both
    /// slots hold the same character.
    /// </summary>
    private int v2_chr_view_chk(GameLib app, int chr)
    {
        if (app.scr_hensu[291] == chr)
        {
            return 0;
        }
        if ((app.scr_hensu[290] == 1) && (app.scr_hensu[292] == chr))
        {
            return 1;
        }
        return -1;
    }

    //-------------------------------------------------
    // Image関係
    //-------------------------------------------------
    // Resource読み込みでPNGファイル（番号はパターン読み込みのため意味なし）
    // パターンテーブル作成
    private void image_ptn_set(GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
    {
        // The -1 and 0 passed last are fixed here and are not taken from the caller.
        java_image_ptn_set_sub(app, name, imgIdx, ptnTbl, ptnIdx, num, pal, -1, 0);
    }

    // ファイル名でPNGファイル
    // パターンテーブル作成
    private void image_ptn_set_name(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
    {
        // D3 pads num to at least three digits, so name "bg" with num 7 gives "bg_007" and num
        // 1234 gives "bg_1234".
        string filen = String.Format("{0}_{1:D3}", name, num);

        // cut_cen_data_flg only changes the final argument handed to the loader: 1 when set and 0
        // when clear.
        if (app.cut_cen_data_flg)
        {
            java_image_ptn_set_file(app, filen, imgIdx, ptnTbl, ptnIdx, pal, 1);
        }
        else
        {
            java_image_ptn_set_file(app, filen, imgIdx, ptnTbl, ptnIdx, pal, 0);
        }
        // Type 1 routes later draws of patterns from this slot through the sprite request path in
        // draw_ptn_sub and its relatives.
        app.img_type_tbl[imgIdx] = 1;
    }

    //ファイル名でPNGファイル（UIサイズ）
    //パターンテーブル作成
    private void image_ptn_set_name_png(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
    {
        // Builds the file name the same way as image_ptn_set_name, then hands it to the PNG loader
        // with the same flag choice.
        string filen = String.Format("{0}_{1:D3}", name, num);

        if (app.cut_cen_data_flg)
        {
            java_image_ptn_set_file_png(app, filen, imgIdx, ptnTbl, ptnIdx, pal, 1);
        }
        else
        {
            java_image_ptn_set_file_png(app, filen, imgIdx, ptnTbl, ptnIdx, pal, 0);
        }
        app.img_type_tbl[imgIdx] = 1;
    }

    // byteデータからPNG画像設定
    private int image_set(GameLib app, sbyte[] buf, int imgIdx, int size)
    {
        // A return of -1 leaves the slot type untouched, so the draw methods keep skipping the
        // slot. Any other value marks the slot type 1 and is passed back to the caller.
        int ret = java_image_set(buf, imgIdx, size);
        if (ret != -1)
        {
            app.img_type_tbl[imgIdx] = 1;
        }
        return ret;
    }

    // PNG画像名から設定
    private int image_set_png(GameLib app, string name, int imgIdx)
    {
        // No pattern table is passed here. Success is judged afterwards from the handle left in
        // shared_data.all_img.
        java_image_ptn_set_file_png(app, name, imgIdx, null, 0, 0, 1);
        if (shared_data.all_img[imgIdx] != -1)
        {
            app.img_type_tbl[imgIdx] = 1;
        }
        // Returns the image handle, which is -1 when the load left no image.
        return shared_data.all_img[imgIdx];
    }

    //イメージ解放
    private void image_delete(GameLib app, int imgIdx)
    {
        // Frees the image and resets the slot type to 0. draw_ptn_sub, draw_ptn_trans,
        // draw_ptn_img and draw_ptn_img_scale then draw nothing for the slot until it is loaded
        // again.
        Iimage_free(imgIdx);
        app.img_type_tbl[imgIdx] = 0;
    }

    //イメージのサイズ取得
    //0 : 横幅
    //1 : 縦幅
    private int get_image_size(GameLib app, int imgIdx, int get_size_flg)
    {
        int ret = 0;
        // Any get_size_flg other than 0 returns the height, not only 1. The size is read from the
        // handle in shared_data.all_img rather than from the slot number.
        if (get_size_flg == 0)
        {
            ret = Iget_image_width(shared_data.all_img[imgIdx]);
        }
        else
        {
            ret = Iget_image_height(shared_data.all_img[imgIdx]);
        }
        return (ret);
    }

    //イメージを使っているか調べる
    //0 : 使っていない
    //1 : 使っている
    private int chk_use_image(GameLib app, int imgIdx)
    {
        int ret = 0;
        // A handle of -1 marks an empty slot; any other value counts as in use.
        if (shared_data.all_img[imgIdx] != -1)
        {
            ret = 1;
        }
        return (ret);
    }

    //テクスチャ用浮動小数テーブル作成
    private int tex_image_set(GameLib app, sbyte[] buff, int texIdx, int size)
    {
        return 0;
    }

    //-------------------------------------------------
    // Sprite描画関係
    //-------------------------------------------------
    private void draw_ptn_sub_old(GameLib app, int ptn, int x, int y, int img, int zoom)
    {
        // Checks the image handle rather than img_type_tbl, and applies zoom to both axes with no
        // rotation, flip or blend.
        if (shared_data.all_img[img] != -1)
        {
            // Each pattern takes four ints in all_ptn, so pattern 5 reads its source rectangle
            // from entries 20 to 23.
            int pp = ptn * 4;
            int X = app.all_ptn[pp];
            int Y = app.all_ptn[pp + 1];
            int W = app.all_ptn[pp + 2];
            int H = app.all_ptn[pp + 3];
            SprReq(shared_data.all_img[img], x, y, X, Y, W, H, 0, 0, zoom, zoom, 0, -1, 0);
        }
    }

    //パターン、X、Y
    private void draw_ptn(GameLib app, int ptn, int x, int y)
    {
        draw_ptn_sub(app, ptn, x, y, 100, 100, 0);
    }

    // パターン、X、Y、拡大率X、拡大率Y、ブレンド
    private void draw_ptn_sub(GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha_flg)
    {
        // The slot type picks the path: 1 issues a sprite request, 2 hands off to drawTex3D_img,
        // and any other type draws nothing.
        if (app.img_type_tbl[app.all_idx[ptn]] == 1)
        {
            int pp = ptn * 4;
            int rotate = 0;

            int alpha_r = 0;
            int alpha_d = 100;
            // trans_mode 1 to 3 rotate by 90, 180 or 270 degrees. Modes 4 to 7 set the flip flag
            // with rotations of 0 to 270. Any other mode leaves the sprite upright and unflipped.
            switch (app.trans_mode)
            {
                case 1://90度回転
                    rotate = 90;
                    break;
                case 2://180度回転
                    rotate = 180;
                    break;
                case 3://270度回転
                    rotate = 270;
                    break;
                case 4:// 反転
                    shared_data.sprite_hanten_flg = 1;
                    break;
                case 5://反転＋90度回転
                    shared_data.sprite_hanten_flg = 1;
                    rotate = 90;
                    break;
                case 6://反転＋180度回転
                    shared_data.sprite_hanten_flg = 1;
                    rotate = 180;
                    break;
                case 7://反転＋270度回転
                    shared_data.sprite_hanten_flg = 1;
                    rotate = 270;
                    break;
                default:
                    break;
            }
            // alpha_flg 2 and 4 set alpha_r to 4096 and 8192, 1 sets alpha_d to KEY_DIR_ANA_ALL,
            // and 5 takes alpha_d from app.draw_req_alpha. Other values keep alpha_r at 0 and
            // alpha_d at 100.
            if (alpha_flg == 2)
            {
                alpha_r = 4096;
            }
            else if (alpha_flg == 1)
            {
                alpha_d = gameSystem.KEY_DIR_ANA_ALL;
            }
            else if (alpha_flg == 4)
            {
                alpha_r = 8192;
            }
            else if (alpha_flg == 5)
            {
                alpha_d = app.draw_req_alpha;
            }
            SprReqSub(shared_data.all_img[app.all_idx[ptn]], x, y,
                 app.all_ptn[pp], app.all_ptn[pp + 1],
                 app.all_ptn[pp + 2], app.all_ptn[pp + 3],
                 0, 0, scalex, scaley, rotate, -1, alpha_r, alpha_d, 100);
            // The flip flag lives in shared_data, so it is cleared straight after the request to
            // keep it from carrying into the next draw.
            shared_data.sprite_hanten_flg = 0;
        }
        else if (app.img_type_tbl[app.all_idx[ptn]] == 2)
        {
            // Texture images receive alpha_flg unchanged and a fixed scale of 100, so scalex and
            // scaley have no effect on this path.
            drawTex3D_img(app, app.all_idx[ptn], ptn, x, y, 0, alpha_flg, 100);
        }
    }

    // パターン、X、Y、拡大率X、拡大率Y、ブレンド、色
    private void draw_ptn_sub_rgb(GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha_flg, int rgb)
    {
        // Follows draw_ptn_sub step for step, but issues the sprite request with an RGB tint.
        if (app.img_type_tbl[app.all_idx[ptn]] == 1)
        {
            int pp = ptn * 4;
            int rotate = 0;

            int alpha_r = 0;
            int alpha_d = 100;
            switch (app.trans_mode)
            {
                case 1://90度回転
                    rotate = 90;
                    break;
                case 2://180度回転
                    rotate = 180;
                    break;
                case 3://270度回転
                    rotate = 270;
                    break;
                case 4:// 反転
                    shared_data.sprite_hanten_flg = 1;
                    break;
                case 5://反転＋90度回転
                    shared_data.sprite_hanten_flg = 1;
                    rotate = 90;
                    break;
                case 6://反転＋180度回転
                    shared_data.sprite_hanten_flg = 1;
                    rotate = 180;
                    break;
                case 7://反転＋270度回転
                    shared_data.sprite_hanten_flg = 1;
                    rotate = 270;
                    break;
                default:
                    break;
            }
            if (alpha_flg == 2)
            {
                alpha_r = 4096;
            }
            else if (alpha_flg == 1)
            {
                alpha_d = gameSystem.KEY_DIR_ANA_ALL;
            }
            else if (alpha_flg == 4)
            {
                alpha_r = 8192;
            }
            else if (alpha_flg == 5)
            {
                alpha_d = app.draw_req_alpha;
            }
            // Unlike draw_ptn_sub, the scale goes out as a fraction, so a percent of 150 becomes
            // 1.5f, and the last argument is the tint rgb.
            SprReqSubRGB(shared_data.all_img[app.all_idx[ptn]], x, y,
                 app.all_ptn[pp], app.all_ptn[pp + 1],
                 app.all_ptn[pp + 2], app.all_ptn[pp + 3],
                 0, 0, scalex / 100.0f, scaley / 100.0f, rotate, -1, alpha_r, alpha_d, rgb);
            shared_data.sprite_hanten_flg = 0;
        }
        else if (app.img_type_tbl[app.all_idx[ptn]] == 2)
        {
            // The tint is not passed to the texture path.
            drawTex3D_img(app, app.all_idx[ptn], ptn, x, y, 0, alpha_flg, 100);
        }

    }

    //パターン、X、Y、横幅
    private void draw_ptn_clip(GameLib app, int ptn, int x, int y, int cx, int cy, int cwh, int cht)
    {
        // Clips the pattern drawn at (x, y) to the rectangle cx, cy, cwh, cht. It first trims the
        // clip rectangle to the pattern's own bounds, then cuts the same area from the source
        // image.
        int pp = ptn * 4;

        //切り取りデータセット
        if (cx < x)
        { //切り取りpsX < PSX
            // A clip start left of the pattern loses the overhang from its width: x 100, cx 90 and
            // cwh 30 become cx 100 and cwh 20.
            cwh = cwh - (x - cx); //切り取り横幅 -= (PSX - 切り取りpsX)
            cx = x; //切り取りpsX = PSX
        }
        if (cy < y)
        { //切り取りpsY < PSY)
            cht = cht - (y - cy); //切り取り縦幅 -= (PSY - 切り取りpsY)
            cy = y; //切り取りpsY = PSY
        }
        // Pattern width and height are read through & 0xffff, which keeps their low 16 bits. A
        // clip running past the right edge is cut back: with x 100, width 50, cx 130 and cwh 40,
        // the end 170 exceeds 150, so cwh drops to 20.
        if ((cx + cwh) > (x + (app.all_ptn[pp + 2] & 0xffff)))
        { //(切り取りpsX + 切り取り横幅) > (PSX + パターン横幅)
            cwh = cwh - ((cx + cwh) - (x + (app.all_ptn[pp + 2] & 0xffff))); //切り取り横幅 -= ((切り取りpsX + 切り取り横幅) - (PSX + パターン横幅))
        }
        if ((cy + cht) > (y + (app.all_ptn[pp + 3] & 0xffff)))
        { //(切り取りpsY + 切り取り縦幅) > (PSY + パターン縦幅)
            cht = cht - ((cy + cht) - (y + (app.all_ptn[pp + 3] & 0xffff))); //切り取り縦幅 -= ((切り取りpsY + 切り取り縦幅) - (PSY + パターン縦幅))
        }
        // Type 2 slots go to drawTex3D_img_sub with the clip; every other type, including 0, goes
        // to IdrawImageNumCut.
        if (app.img_type_tbl[app.all_idx[ptn]] == 2)
        {
            drawTex3D_img_sub(app, app.all_idx[ptn], ptn, x, y, 0, 0, 100, cx, cy, cwh, cht);
        }
        else
        {
            // The source rectangle starts at the pattern's source X and Y, moved by the clip's
            // offset inside the pattern, so cx 130 with x 100 reads source columns from X + 30
            // onward.
            IdrawImageNumCut(app.all_idx[ptn], cx, cy, app.all_ptn[pp] + (cx - x), app.all_ptn[pp + 1] + (cy - y), cwh, cht);
        }
    }

    //パターン、X、Y、拡大率X、拡大率Y、ブレンド、色
    private void draw_ptn_center(GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha, int rgb_alpha)
    {
        int pp = ptn * 4;
        // Shifts x left by half the scaled width, making x the horizontal centre: width 64 at
        // scale 150 gives 96, so x moves left by 48. y is left as given.
        x -= ((app.all_ptn[pp + 2] & 0xffff) * scalex / 100) / 2;
        draw_ptn_sub2(app, ptn, x, y, scalex, scaley, 0, alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
        return;
    }

    // パターン、X、Y、軸
    private void draw_ptn_trans(GameLib app, int ptn, int x, int y, int flg, int alpha)
    {
        // Type 1 slots are drawn unscaled through IdrawImageNumCut, and flg and alpha play no part
        // there.
        if (app.img_type_tbl[app.all_idx[ptn]] == 1)
        {
            int pp = ptn * 4;
            IdrawImageNumCut(app.all_idx[ptn], x, y, app.all_ptn[pp], app.all_ptn[pp + 1], app.all_ptn[pp + 2], app.all_ptn[pp + 3]);
        }
        else if (app.img_type_tbl[app.all_idx[ptn]] == 2)
        {
            // flg is matched against the single values 1, 2, 4, 8, 16, 32 and 64. A combination
            // such as 3 falls to the default and draws with no transform.
            switch (flg)
            {
                case 1:
                    app.trans_mode = (int)UiDefine.AppTransModeType.TRANS_MODE_HFLIP;
                    break;
                case 2:
                    app.trans_mode = (int)UiDefine.AppTransModeType.TRANS_MODE_VFLIP;
                    break;
                case 4:
                    app.trans_mode = (int)UiDefine.AppTransModeType.TRANS_MODE_HVFLIP;
                    break;
                case 8:
                    app.trans_mode = (int)UiDefine.AppTransModeType.TRANS_MODE_NANAME;
                    break;
                case 16:
                    app.trans_mode = (int)UiDefine.AppTransModeType.TRANS_MODE_NANAME2;
                    break;
                case 32:
                    app.trans_mode = (int)UiDefine.AppTransModeType.TRANS_MODE_NANAME3;
                    break;
                case 64:
                    app.trans_mode = (int)UiDefine.AppTransModeType.TRANS_MODE_NANAME4;
                    break;
                default:
                    app.trans_mode = (int)UiDefine.AppTransModeType.TRANS_MODE_NONE;
                    break;
            }

            drawTex3D_img(app, app.all_idx[ptn], ptn, x, y, 0, alpha, 100);
            // Resetting trans_mode afterwards keeps this call's transform from reaching
            // draw_ptn_sub and the other drawers that read it.
            app.trans_mode = (int)UiDefine.AppTransModeType.TRANS_MODE_NONE;
        }
    }

    //画像、パターン、X、Y
    private void draw_ptn_img(GameLib app, int ptn, int x, int y, int img)
    {
        // Takes the image slot from img rather than looking it up through all_idx, so a pattern's
        // rectangle can be cut from a different image.
        if (app.img_type_tbl[img] == 1)
        {
            int pp = ptn * 4;
            IdrawImageNumCut(img, x, y, app.all_ptn[pp], app.all_ptn[pp + 1], app.all_ptn[pp + 2], app.all_ptn[pp + 3]);
        }
        else if (app.img_type_tbl[img] == 2)
        {
            drawTex3D_img(app, img, ptn, x, y, 0, 0, 100);
        }
    }

    //画像、パターン、X、Y、拡大率
    private void draw_ptn_img_scale(GameLib app, int ptn, int x, int y, int img, int scale, int flg)
    {
        // Applies one scale to both axes. Only flg 2 and 4 set a blend and alpha_d stays 100,
        // while texture images receive flg and scale directly.
        if (app.img_type_tbl[img] == 1)
        {
            int pp = ptn * 4;
            int rotate = 0;

            int alpha = 0;

            switch (app.trans_mode)
            {
                case 1://90度回転
                    rotate = 90;
                    break;
                case 2://180度回転
                    rotate = 180;
                    break;
                case 3://270度回転
                    rotate = 270;
                    break;
                case 4:// 反転
                    shared_data.sprite_hanten_flg = 1;
                    break;
                case 5://反転＋90度回転
                    shared_data.sprite_hanten_flg = 1;
                    rotate = 90;
                    break;
                case 6://反転＋180度回転
                    shared_data.sprite_hanten_flg = 1;
                    rotate = 180;
                    break;
                case 7://反転＋270度回転
                    shared_data.sprite_hanten_flg = 1;
                    rotate = 270;
                    break;
                default:
                    break;
            }
            if (flg == 2)
            {
                alpha = 4096;
            }
            else if (flg == 4)
            {
                alpha = 8192;
            }
            SprReqSub(shared_data.all_img[img], x, y,
                     app.all_ptn[pp], app.all_ptn[pp + 1],
                     app.all_ptn[pp + 2], app.all_ptn[pp + 3],
                     0, 0, scale, scale, rotate, -1, alpha, 100, 100);
            shared_data.sprite_hanten_flg = 0;
        }
        else if (app.img_type_tbl[img] == 2)
        {
            drawTex3D_img(app, img, ptn, x, y, 0, flg, scale);
        }
    }
    //数値を描画
    private void draw_kazu(GameLib app, long data, int zketa, int psX, int psY)
    {//桁数が大きく、データの桁が注目桁より小さい場合足りない桁を0で埋める
        // Draws with colour 0 and size 0 from the digit tables.
        draw_kazu_img(app, data, zketa, psX, psY, 0, 0);
    }

    //-------------------------------------------------
    // 数値描画サブ(イメージ数値ver)
    //-------------------------------------------------
    private void draw_kazu_img_sub(GameLib app, long data, int zketa, int psX, int psY, int scalex, int scaley, int col, int img_no, int w_size)
    {
        int tmp;
        int alpha = 0;
        int minus = 0;
        // Any draw_req_alpha other than 100 selects alpha_flg 5, which makes draw_ptn_sub blend
        // with draw_req_alpha. This applies only when w_size is 0.
        if (app.draw_req_alpha != 100)
        {
            alpha = 5;
        }
        // Negative values are drawn by their magnitude.
        if (data < 0)
        {
            minus = 1;
            data *= -1;
        }
        // Digits come out lowest first and psX moves left after each, so psX marks the rightmost
        // digit. zketa sets a minimum digit count: data 7 with zketa 3 draws 7, 0, 0, reading 007.
        // Data 1234 with zketa 2 still draws all four digits. Data 0 with zketa 0 draws a single 0
        // because the loop body runs once.
        do
        {
            tmp = (int)(data % 10);
            data /= 10;
            // With w_size 0, the scale and step come from num_size_tbl row img_no. Otherwise
            // scalex and scaley are used, each digit moves w_size to the left, and no blend is
            // applied.
            if (w_size == 0)
            {
                // col picks the first digit pattern from ptn_top_tbl, so col must be 0 to 3 here.
                draw_ptn_sub(app, ptn_top_tbl[col] + tmp, psX, psY, num_size_tbl[img_no, 0], num_size_tbl[img_no, 0], alpha);
                psX -= num_size_tbl[img_no, 1];
            }
            else
            {
                draw_ptn_sub(app, ptn_top_tbl[col] + tmp, psX, psY, scalex, scaley, 0);
                psX -= w_size;
            }
            if (zketa != 0)
            {
                zketa--;
            }
        }
        while (data != 0 || zketa != 0);
    }
    //-------------------------------------------------
    // 数値描画サブ(共有パターンver)
    //-------------------------------------------------
    private void draw_kazu_ptn(GameLib app, long data, int zketa, int psX, int psY, int img_no, int w_size = 0, int col = 0, int col2 = 0x00ffffff)
    {
        int tmp;
        int alpha = 0;
        int minus = 0;
        // Per-size steps to the next digit when w_size is 0, indexed by img_no; size 2 steps 0x20,
        // that is 32.
        int[] move_tbl = { 14, 12, 0x20 };
        if (app.draw_req_alpha != 100)
        {
            alpha = 5;
        }
        if (data < 0)
        {
            minus = 1;
            data *= -1;
        }
        do
        {
            tmp = (int)(data % 10);
            data /= 10;
            // With w_size 0, the first pattern comes from ptn_top_tbl_s[img_no] and the step from
            // move_tbl. Otherwise the first pattern comes from ptn_top_tbl[img_no], the step is
            // w_size, and no blend is applied.
            if (w_size == 0)
            {
                // col 0 draws untinted, -1 tints with col2, and any other value tints with
                // ptn_col_tbl[col], so col must stay within 1 to 7 for that branch; col 2 tints
                // with 0xff0000.
                if (col == 0)
                {
                    draw_ptn_sub(app, ptn_top_tbl_s[img_no] + tmp, psX, psY, 100, 100, alpha);
                }
                else if (col == -1)
                {
                    draw_ptn_sub_rgb(app, ptn_top_tbl_s[img_no] + tmp, psX, psY, 100, 100, alpha, col2);
                }
                else
                {
                    draw_ptn_sub_rgb(app, ptn_top_tbl_s[img_no] + tmp, psX, psY, 100, 100, alpha, ptn_col_tbl[col]);
                }
                psX -= move_tbl[img_no];
            }
            else
            {
                if (col == 0)
                {
                    draw_ptn_sub(app, ptn_top_tbl[img_no] + tmp, psX, psY, 100, 100, 0);
                }
                else if (col == -1)
                {
                    draw_ptn_sub_rgb(app, ptn_top_tbl[img_no] + tmp, psX, psY, 100, 100, 0, col2);
                }
                else
                {
                    draw_ptn_sub_rgb(app, ptn_top_tbl[img_no] + tmp, psX, psY, 100, 100, 0, ptn_col_tbl[col]);
                }
                psX -= w_size;
            }
            if (zketa != 0)
            {
                zketa--;
            }
        }
        while (data != 0 || zketa != 0);
    }

    //-------------------------------------------------
    // 数値描画(イメージ数値ver)
    //-------------------------------------------------
    private void draw_kazu_img(GameLib app, long data, int zketa, int psX, int psY, int col, int img_no)
    {//桁数が大きく、データの桁が注目桁より小さい場合足りない桁を0で埋める
        // Fixes the scale at 100 and w_size at 0, so the size and step come from num_size_tbl.
        draw_kazu_img_sub(app, data, zketa, psX, psY, 100, 100, col, img_no, 0);
    }

    //-------------------------------------------------
    // 数値描画(文字列ver)
    //-------------------------------------------------
    private void draw_kazu_str(GameLib app, int data, int zketa, int psX, int psY)
    {//桁数が大きく、データの桁が注目桁より小さい場合足りない桁を0で埋める
        int tmp;
        int minus = 0;
        int sabun;
        if (data < 0) //数値が負数だったら
        { //数値の最上位ビットを立てる
            minus = 1;
            data *= -1;
        }

        // Every digit advances by the width of "1", so digits of differing widths still sit on a
        // fixed step.
        sabun = get_str_width("1");

        do
        {
            tmp = data % 10;

            data = data / 10; //bNuを10進数近似し、データ格納先を更新
            // Each digit is drawn as a one-character string, right to left from psX.
            _drawString(string.Empty + tmp, psX, psY); //一桁描画
            psX = psX - sabun; //次の描画位置を更新
            if (zketa != 0)//桁数が指定されているなら桁数データを更新
            {
                zketa--;
            }
        } while (data != 0 || zketa != 0);

        // The minus sign lands one step left of the last digit drawn, padding zeros included: -5
        // with zketa 2 prints -05.
        if (minus != 0)
        {
            _drawString("-", psX, psY);
        }
    }
    //数値を文字列の大きさを指定して表示できるようにした関数,大文字数値もOK

    private int kazu_str_width_get(long data, int zketa, int mode, int ofs)
    {
        // Returns the total width the digits of data take in draw_kazu_str_sub, counting the same
        // digits, zketa padding included. The step per digit is ofs when it is 0 or more, the
        // width of "1" when mode is 0, and otherwise the width of each full-width glyph. Example:
        // 42 with zketa 0 and ofs 12 gives 24. data is expected non-negative, as draw_kazu_str_sub
        // negates it first and the digit indexes num_str_large. The minus sign is not counted.
        int tmp;
        int sabun = 0;
        int digit;
        digit = get_str_width("1");

        do
        {
            tmp = (int)(data % 10);

            data = data / 10; //bNuを10進数近似し、データ格納先を更新
            if (ofs >= 0)
            {
                sabun += ofs; //次の描画位置を更新
            }
            else if (mode == 0)
            {
                sabun += digit; //次の描画位置を更新
            }
            else
            {
                sabun += get_str_width(num_str_large[tmp]); //次の描画位置を更新
            }
            if (zketa != 0)//桁数が指定されているなら桁数データを更新
            {
                zketa--;
            }
        } while (data != 0 || zketa != 0);
        return sabun;
    }

    // 数値を文字列表示（大文字数値=小文字の大きさを指定できる）
    private void draw_kazu_str_sub(GameLib app, long data, int zketa, int psX, int psY, int mode, int type = 8, int ofs = 12)
    {
        // Draws data as text digits right to left from psX, either ASCII digits when mode is 0 or
        // the full-width glyphs of num_str_large otherwise, and passes type on to drawString_sub.
        int tmp;
        int minus = 0;
        int digit;
        // The sign is picked by mode: "-" for mode 0 and the full-width dash for mode 1. mode must
        // therefore be 0 or 1 when data is negative.
        string[] no_str = { "-", "－" };
        digit = get_str_width("1");
        if (data < 0)
        { //数値が負数だったら
            minus = 1;
            data *= -1;
        }
        // Bit 0x0001 of type asks for centring on psX. psX moves right by half the total width and
        // back by one step, so 123 with ofs 12 at psX 100 gives 100 + 18 - 12 = 106, and the
        // digits land at 106, 94 and 82. The bit is then cleared so drawString_sub never sees it.
        if ((type & 0x0001) != 0)
        {
            psX += (kazu_str_width_get(data, zketa, mode, ofs)) / 2;
            if (ofs >= 0)
            {
                psX -= ofs;
            }
            else if (mode == 0)
            {
                psX -= digit;
            }
            else
            {
                // In full-width mode with ofs below 0, the step back uses the width of the zero
                // glyph, while the loop below steps by each digit's own glyph width.
                psX -= get_str_width(num_str_large[0]);
            }
            type &= ~0x0001;
        }
        do
        {
            tmp = (int)(data % 10);

            data = data / 10; //bNuを10進数近似し、データ格納先を更新

            if (mode == 0)
            {
                drawString_sub(app, string.Empty + tmp, psX, psY, type); //一桁描画
            }
            else
            {
                drawString_sub(app, (string.Empty + num_str_large[tmp]), psX, psY, type); //一桁描画
            }

            // The step after each digit follows the same rule as kazu_str_width_get, so the
            // centring above matches what is drawn.
            if (ofs >= 0)
            {
                psX -= ofs; //次の描画位置を更新
            }
            else if (mode == 0)
            {
                psX -= digit; //次の描画位置を更新
            }
            else
            {
                psX -= get_str_width(num_str_large[tmp]); //次の描画位置を更新
            }
            if (zketa != 0)//桁数が指定されているなら桁数データを更新
            {
                zketa--;
            }

        } while (data != 0 || zketa != 0);
        // The sign goes one step left of the last digit and is not counted in the centring width.
        if (minus != 0)//数値が負数だったら
        {
            drawString_sub(app, no_str[mode], psX, psY, type);
        }
    }

    //-------------------------------------------------
    // 時間
    //-------------------------------------------------
    private long get_game_time(GameLib app)
    {
        long time;
        int i;
        short[] data = new short[4];
        // Reads four 16-bit words from scr_hensu[280] to scr_hensu[283], lowest first, and joins
        // them into one 64-bit value. Each word is masked with 0xffff, so a negative short counts
        // as its unsigned value: a word of -1 adds 0xffff, not -1.
        for (i = 0; i < 4; i++)
        {
            data[i] = app.scr_hensu[280 + i];
        }
        time = ((long)data[0] & 0x0000ffff) +
                (((long)data[1] & 0x0000ffff) << 16) +
                (((long)data[2] & 0x0000ffff) << 32) +
                (((long)data[3] & 0x0000ffff) << 48);
        return time;
    }

    //-------------------------------------------------
    // 時間(現在時刻取得版)
    //-------------------------------------------------
    private long now_get_game_time(GameLib app)
    {
        long time;
        time = get_game_time(app);
        // Adds the time since app.startGameTime, measured with currentTimeMillis, to the stored
        // total.
        time += (currentTimeMillis() - app.startGameTime);
        // The cap is 3599999 * 1000 = 3,599,999,000. That is below 2 to the 32nd, so & 0xffffffff
        // leaves it unchanged, and any longer total is clamped to it.
        long time_lim = (3599999L) * 1000L;
        time_lim &= 0xffffffffL;
        if (time >= time_lim)
        {
            time = time_lim;
        }
        return time;
    }

    //-------------------------------------------------
    // リトルエンディアンでバイナリデータの指定ビットをセット
    //-------------------------------------------------
    private void byte_bit_set(GameLib app, sbyte[] sdat, int idx, int len, int bit, int set)
    {
        // Sets or clears one bit in a run of len bytes starting at sdat[idx]. Bits count from 0,
        // eight to a byte, lowest bit first, so bit 11 is bit 3 of byte idx + 1. A bit past the
        // last byte is ignored and nothing is written.
        len--;
        int tmp = bit / 8;
        bit = bit % 8;
        if (len < tmp)
        {
            return;
        }
        // 0 clears the bit; any nonzero set sets it.
        if (set == 0)
        {
            sdat[idx + tmp] &= (sbyte)(~(1 << bit));
        }
        else
        {
            sdat[idx + tmp] |= (sbyte)(1 << bit);
        }
    }

    // リトルエンディアンでバイナリデータの指定ビットを取得
    private int byte_bit_get(GameLib app, sbyte[] sdat, int idx, int len, int bit)
    {
        // Uses the same addressing as byte_bit_set; a bit past the end reads as 0.
        len--;
        int tmp = bit / 8;
        bit = bit % 8;
        if (len < tmp)
        {
            return 0;
        }
        if ((sdat[idx + tmp] & (1 << bit)) != 0)
        {
            return 1;
        }
        return 0;
    }

    //リトルエンディアンでバイナリデータの指定ビットをセット
    private void sint_bit_set(GameLib app, short[] sdat, int idx, int len, int bit, int set)
    {
        // Words hold 16 bits and bits count from 1 here, hence the decrement: bit 17 becomes bit 0
        // of sdat[idx + 1], and bit 16 is bit 15 of sdat[idx]. A bit beyond len words is ignored.
        bit--;
        len--;
        int tmp = bit / 16;
        bit = bit % 16;
        if (len < tmp)
        {
            return;
        }
        if (set == 0)
        {
            sdat[idx + tmp] &= (short)(~(1 << bit));
        }
        else
        {
            sdat[idx + tmp] |= (short)(1 << bit);
        }
    }

    //リトルエンディアンでバイナリデータの指定ビットを取得
    private int sint_bit_get(GameLib app, short[] sdat, int idx, int len, int bit)
    {
        // Uses the same 1-based addressing as sint_bit_set; out-of-range bits read as 0.
        bit--;
        len--;
        int tmp = bit / 16;
        bit = bit % 16;
        if (len < tmp)
        {
            return 0;
        }
        if ((sdat[idx + tmp] & (1 << bit)) != 0)
        {
            return 1;
        }
        return 0;
    }

    //指定ビットをセット
    private void sint_bit_set2(GameLib app, short[] sdat, short[] para, int bit, int set)
    {
        // The words need not be adjacent: para lists the sdat index of each 16-bit word in order,
        // and its length bounds the bit number. Bits count from 1, so bit 20 is bit 3 of
        // sdat[para[1]].
        int len = para.Length;
        bit--;
        len--;
        int tmp = bit / 16;
        bit = bit % 16;
        if (len < tmp)
        {
            return;
        }
        if (set == 0)
        {
            sdat[para[tmp]] &= (short)(~(1 << bit));
        }
        else
        {
            sdat[para[tmp]] |= (short)(1 << bit);
        }
    }

    // 指定ビットを取得
    private int sint_bit_get2(GameLib app, short[] sdat, short[] para, int bit)
    {
        // Reads with the same para-based, 1-based addressing as sint_bit_set2, returning 0 past
        // the last listed word.
        int len = para.Length;
        bit--;
        len--;
        int tmp = bit / 16;
        bit = bit % 16;
        if (len < tmp)
        {
            return 0;
        }
        if ((sdat[para[tmp]] & (1 << bit)) != 0)
        {
            return 1;
        }
        return 0;
    }

    //リトルエンディアンでバイナリデータの指定ビットをセット
    private void sint_bit_set3(GameLib app, short[] sdat, int idx, int len, int bit, int set)
    {
        // Bits count from 0 here, unlike sint_bit_set, so bit 17 is bit 1 of sdat[idx + 1]. A
        // write is also skipped when the word would fall past the end of sdat itself.
        len--;
        int tmp = bit / 16;
        bit = bit % 16;
        if (len < tmp || (idx + tmp) >= sdat.Length)
        {
            return;
        }
        if (set == 0)
        {
            sdat[idx + tmp] &= (short)(~(1 << bit));
        }
        else
        {
            sdat[idx + tmp] |= (short)(1 << bit);
        }
    }

    //リトルエンディアンでバイナリデータの指定ビットを取得
    private int sint_bit_get3(GameLib app, short[] sdat, int idx, int len, int bit)
    {
        // Uses the same 0-based, doubly bounded addressing as sint_bit_set3; out-of-range bits
        // read as 0.
        len--;
        int tmp = bit / 16;
        bit = bit % 16;
        if (len < tmp || (idx + tmp) >= sdat.Length)
        {
            return 0;
        }
        if ((sdat[idx + tmp] & (1 << bit)) != 0)
        {
            return 1;
        }
        return 0;
    }

    //データを取得ｘ
    private int sint_get(GameLib app, short[] sdat, int idx)
    {
        // Joins two words, low first, into a 32-bit int. The low word is masked unsigned while the
        // high word keeps its sign, so a high word of -1 and a low word of 0xfffe give -2.
        int ret = (sdat[idx] & 0xffff) +
                (((int)sdat[idx + 1]) * 0x10000);
        return ret;
    }

    //データを設定
    private void sint_set(GameLib app, short[] sdat, int idx, int dat)
    {
        // Splits dat into low and high 16-bit words, the reverse of sint_get.
        sdat[idx] = (short)(dat & 0xffff);
        sdat[idx + 1] = (short)((dat >> 16) & 0xffff);
    }

    //データを加算
    private void sint_add(GameLib app, short[] sdat, int idx, int add)
    {
        int dat;
        // Reads, adds to and writes back the same two-word value that sint_get and sint_set use.
        dat = (sdat[idx] & 0xffff) +
                (((int)sdat[idx + 1]) * 0x10000);
        dat += add;
        sdat[idx] = (short)(dat & 0xffff);
        sdat[idx + 1] = (short)((dat >> 16) & 0xffff);
    }

    //比較
    private int sint_cmp(GameLib app, short[] sdat, int idx, int chk)
    {
        int ret;
        // Returns the stored value minus chk, so the sign gives the order: negative below, 0
        // equal, positive above.
        ret = (sdat[idx] & 0xffff) + (((int)sdat[idx + 1]) * 0x10000);
        ret -= chk;
        return ret;
    }

    //データを取得
    private long sint_get2(GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4)
    {
        // The sint_get2 overloads take each 16-bit word from its own index, lowest first, and join
        // four, three or two of them into one value.
        long ret;
        long[] data = new long[4];
        data[0] = sdat[idx];
        data[1] = sdat[idx2];
        data[2] = sdat[idx3];
        data[3] = sdat[idx4];
        ret = (data[0] & 0x0000ffff) +
                ((data[1] & 0x0000ffff) << 16) +
                ((data[2] & 0x0000ffff) << 32) +
                ((data[3] & 0x0000ffff) << 48);
        return ret;
    }
    private long sint_get2(GameLib app, short[] sdat, int idx, int idx2, int idx3)
    {
        long ret;
        long[] data = new long[3];
        data[0] = sdat[idx];
        data[1] = sdat[idx2];
        data[2] = sdat[idx3];
        ret = (data[0] & 0x0000ffff) +
                ((data[1] & 0x0000ffff) << 16) +
                ((data[2] & 0x0000ffff) << 32);
        return ret;
    }
    private int sint_get2(GameLib app, short[] sdat, int idx, int idx2)
    {
        int ret;
        // The two-word form shifts the high word into bit 31 as an int, so a high word of 0x8000
        // or above yields a negative result.
        ret = (sdat[idx] & 0x0000ffff) +
                ((sdat[idx2] & 0x0000ffff) << 16);
        return ret;
    }

    //データを設定
    private void sint_set2(GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4, long dat)
    {
        // Writes the low four 16-bit words of dat, lowest first, to the given indices, where
        // sint_get2 reads them back.
        sdat[idx] = (short)(dat & 0x0000ffff);
        sdat[idx2] = (short)((dat >> 16) & 0x0000ffff);
        sdat[idx3] = (short)((dat >> 32) & 0x0000ffff);
        sdat[idx4] = (short)((dat >> 48) & 0x0000ffff);
    }
    private void sint_set2(GameLib app, short[] sdat, int idx, int idx2, int idx3, long dat)
    {
        // The three-word form keeps the low 48 bits of dat.
        sdat[idx] = (short)(dat & 0x0000ffff);
        sdat[idx2] = (short)((dat >> 16) & 0x0000ffff);
        sdat[idx3] = (short)((dat >> 32) & 0x0000ffff);
    }
    private void sint_set2(GameLib app, short[] sdat, int idx, int idx2, int dat)
    {
        sdat[idx] = (short)(dat & 0x0000ffff);
        sdat[idx2] = (short)((dat >> 16) & 0x0000ffff);
    }

    //データを加算
    private void sint_add2(GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4, int add)
    {
        // Reads the four words as one value, adds add, and writes all four back in the same order.
        long ret;
        long[] data = new long[4];
        data[0] = sdat[idx];
        data[1] = sdat[idx2];
        data[2] = sdat[idx3];
        data[3] = sdat[idx4];
        ret = (data[0] & 0x0000ffff) +
                ((data[1] & 0x0000ffff) << 16) +
                ((data[2] & 0x0000ffff) << 32) +
                ((data[3] & 0x0000ffff) << 48);
        ret += add;
        sdat[idx] = (short)(ret & 0x0000ffff);
        sdat[idx2] = (short)((ret >> 16) & 0x0000ffff);
        sdat[idx3] = (short)((ret >> 32) & 0x0000ffff);
        sdat[idx4] = (short)((ret >> 48) & 0x0000ffff);
    }

    private void sint_add2(GameLib app, short[] sdat, int idx, int idx2, int idx3, int add)
    {
        long ret;
        long[] data = new long[3];
        data[0] = sdat[idx];
        data[1] = sdat[idx2];
        data[2] = sdat[idx3];
        ret = (data[0] & 0x0000ffff) +
                ((data[1] & 0x0000ffff) << 16) +
                ((data[2] & 0x0000ffff) << 32);
        ret += add;
        sdat[idx] = (short)(ret & 0x0000ffff);
        sdat[idx2] = (short)((ret >> 16) & 0x0000ffff);
        sdat[idx3] = (short)((ret >> 32) & 0x0000ffff);
    }
    private void sint_add2(GameLib app, short[] sdat, int idx, int idx2, int add)
    {
        long ret;
        // The high word is shifted as an int before it is added to the long, and only the low 32
        // bits of the sum are written back.
        ret = (sdat[idx] & 0x0000ffff) +
                ((sdat[idx2] & 0x0000ffff) << 16);
        ret += add;
        sdat[idx] = (short)(ret & 0x0000ffff);
        sdat[idx2] = (short)((ret >> 16) & 0x0000ffff);
    }

    //比較
    private long sint_cmp2(GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4, long chk)
    {
        // Returns the joined value minus chk; as with sint_cmp, the sign of the result gives the
        // order.
        long ret;
        long[] data = new long[4];
        data[0] = sdat[idx];
        data[1] = sdat[idx2];
        data[2] = sdat[idx3];
        data[3] = sdat[idx4];
        ret = (data[0] & 0x0000ffff) +
                ((data[1] & 0x0000ffff) << 16) +      //１６ビット左シフト
                ((data[2] & 0x0000ffff) << 32) +      //３２ビット左シフト
                ((data[3] & 0x0000ffff) << 48);       //４８ビット左シフト
        ret -= chk;
        return ret;
    }
    private long sint_cmp2(GameLib app, short[] sdat, int idx, int idx2, int idx3, long chk)
    {
        long ret;
        long[] data = new long[3];
        data[0] = sdat[idx];
        data[1] = sdat[idx2];
        data[2] = sdat[idx3];
        ret = (data[0] & 0x0000ffff) +
                ((data[1] & 0x0000ffff) << 16) +      //１６ビット左シフト
                ((data[2] & 0x0000ffff) << 32);       //３２ビット左シフト
        ret -= chk;
        return ret;
    }
    private int sint_cmp2(GameLib app, short[] sdat, int idx, int idx2, int chk)
    {
        int ret;
        ret = (sdat[idx] & 0x0000ffff) +
                ((sdat[idx2] & 0x0000ffff) << 16);//１６ビット左シフト
        ret -= chk;
        return ret;
    }

    //バイナリデータを取得 (eGrepEx用)
    private int bdat_get(GameLib app, sbyte[] bdat, int idx, int siz)
    {
        // Reads siz bytes little-endian from bdat[idx], walking from the highest byte down and
        // shifting left each step: bytes 0x34, 0x12 with siz 2 give 0x1234. Each byte is masked to
        // 0 to 255 first, so sign bits do not spread.
        int ret = 0;
        for (int i = siz - 1; i >= 0; i--)
        {
            ret = ret << 8;
            ret = ret | (bdat[idx + i] & 0xff);
        }
        return ret;
    }

    //バイナリデータを設定 (eGrepEx用)
    private void bdat_set(GameLib app, sbyte[] bdat, int idx, int dat, int siz)
    {
        // Writes the low siz bytes of dat, lowest first, the reverse of bdat_get.
        for (int i = 0; i < siz; ++i)
        {
            bdat[idx] = (sbyte)(dat & 0xff);
            idx++;
            dat >>= 8;
        }
    }

    //bit単位でセット※フラグはscr_flgのみ有り
    private void bflg_set(GameLib app, int idx, int num, int bit)
    {
        // Sets or clears a bit counted from 0 in app.scr_flg, starting at byte idx, eight bits to
        // a byte, so num 10 is bit 2 of scr_flg[idx + 1]. No bound is checked.
        int tmp = num / 8; //tmp = 8bitのブロックは何個分離れているか
        num = num % 8; //指定LSB（数えられている一番下の位）の、一つ上のビット
        if (bit != 0)
        {
            app.scr_flg[idx + tmp] |= (sbyte)(1 << num); //連続写像した領域に、ビットセット
        }
        else
        {
            app.scr_flg[idx + tmp] &= (sbyte)(~(1 << num)); //指定ビットをクリア
        }
    }

    //bit単位でチェック
    private int bflg_chk(GameLib app, int idx, int num)
    {
        // Reads a bit with the same addressing as bflg_set, returning 1 when it is set and 0
        // otherwise.
        int tmp = num / 8; //tmp = 8bitのブロックは何個分離れているか
        num = num % 8; //指定LSB（数えられている一番下の位）の、一つ上のビット
        if ((app.scr_flg[idx + tmp] & (1 << num)) != 0)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }
    //データを取得
    private long slong_get(GameLib app, short[] sdat, int idx)
    {
        // Joins three consecutive words from sdat[idx], lowest first, into an unsigned 48-bit
        // value.
        long ret;
        long[] data = new long[3];
        data[0] = sdat[idx];
        data[1] = sdat[idx + 1];
        data[2] = sdat[idx + 2];
        ret = (data[0] & 0x0000ffffL) +
                ((data[1] & 0x0000ffffL) << 16) +
                ((data[2] & 0x0000ffffL) << 32);
        return ret;
    }
    //データを設定
    private void slong_set(GameLib app, short[] sdat, int idx, long dat)
    {
        // Keeps the low 48 bits of dat across three consecutive words.
        sdat[idx] = (short)(dat & 0x0000ffffL);
        sdat[idx + 1] = (short)((dat >> 16) & 0x0000ffffL);
        sdat[idx + 2] = (short)((dat >> 32) & 0x0000ffffL);
    }
    //データを加算
    private void slong_add(GameLib app, short[] sdat, int idx, int add)
    {
        // Reads, adds to and writes back the three-word value; bits above 48 are dropped on the
        // way back.
        long ret;
        long[] data = new long[3];
        data[0] = sdat[idx];
        data[1] = sdat[idx + 1];
        data[2] = sdat[idx + 2];
        ret = (data[0] & 0x0000ffffL) +
                ((data[1] & 0x0000ffffL) << 16) +
                ((data[2] & 0x0000ffffL) << 32);
        ret += add;
        sdat[idx] = (short)(ret & 0x0000ffffL);
        sdat[idx + 1] = (short)((ret >> 16) & 0x0000ffffL);
        sdat[idx + 2] = (short)((ret >> 32) & 0x0000ffffL);
    }

    //比較
    private int bdat_cmp2(GameLib app, sbyte[] sdat, int idx, int idx2, int chk)
    {
        int ret;
        // Forms an unsigned 16-bit value from two bytes, sdat[idx] low and sdat[idx2] high, and
        // returns it minus chk.
        ret = (sdat[idx] & 0xff) + ((sdat[idx2] & 0xff) << 8);
        ret -= chk;
        return ret;
    }

    //データを取得
    private int bdat_get2(GameLib app, sbyte[] bdat, int idx, int idx2)
    {
        int ret;
        // The high byte is promoted with its sign, shifted by 8 and masked to 16 bits, so a byte
        // of -1 contributes 0xff00.
        ret = ((bdat[idx]) & 0xff) +
                ((bdat[idx2] << 8) & 0xffff);
        return ret;
    }

    //データを設定
    private void bdat_set2(GameLib app, sbyte[] bdat, int idx, int idx2, int dat)
    {
        // Keeps the low 16 bits of dat, low byte at idx and high byte at idx2.
        bdat[idx] = (sbyte)dat;
        bdat[idx2] = (sbyte)(dat >> 8);
    }

    //バイブレーションセット
    private void vib_time_set(GameLib app, int time)
    {
        // Vibrates only when sys_save[3] is nonzero. A time of 99 skips it, and other time values
        // are not passed on.
        if (app.sys_save[3] != 0 && time != 99)
        {
            vib_set();
        }
    }

    //ワープ使用不可判定チェック
    private int warp_use_chk(GameLib app, int chr)
    {//ワープ使用可能ならば0
        int ret = 0;
        return ret;
    }
}
