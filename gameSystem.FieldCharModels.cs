/*
 * Sets up the field state and the 3D models for a field's characters and gimmicks, and picks the
 * field's BGM. gchr_init clears the per-field character, menu, input and event state before the
 * characters are placed. gchr_model_make builds one character slot's scene object the first time
 * it is called for that slot. It chooses the object kind from char_type and image_num, and then
 * applies the camera layer, alpha, enemy colour and player camera setup. map_bgm_req_set plays
 * either a one-shot track from scr_hensu[89] or the current field's own track.
 */
using System;
using System.Linq;
using UnityEngine;
using Project3D;
public partial class gameSystem
{
    /// <summary>
    /// Layer given to every transform of each created field object, so the 3D camera can render it.
    /// </summary>
    private int kp_3dcam_layer;
    // by field (scr_hensu[299], 0-28 and 99): the BGM track of its map, track f for field f
    private short[] map_bgm_tbl = new short[]{
        0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14,
        15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28,
    }.Concat(Enumerable.Range(29, 71).Select(f => (short)f)).ToArray();
    // monster colour of field colour 0
    private int[] chr_emy_col_tbl = new int[]{ 0 };
    /// <summary>
    /// Counts of fields and tracks as they stand: the literal part fills 0-28, and Range(29, 71)
    /// adds 29-99, so the table holds 100 entries.
    /// </summary>
    private int all_warp_use_chk(GameLib app)
    {
        int ret = 0;
        return ret;
    }
    /// <summary>
    /// scr_hensu[89] works as a one-shot override. Below zero, the field's own track from
    /// map_bgm_tbl is played. A value of 99 stops the BGM, and any other value plays that track
    /// number. Either override is then reset to -1, so the next call falls back to the field track.
    /// For example, 5 plays track 5 once, and the following call uses map_bgm_tbl[scr_hensu[299]].
    /// </summary>
    private void map_bgm_req_set(GameLib app)
    {
        if (app.scr_hensu[89] < 0)
        {
            bgm_req(app, map_bgm_tbl[app.scr_hensu[299]], 0, 0, 1);
        }
        else
        {
            if (app.scr_hensu[89] == 99)
            {
                bgm_stop(app);
            }
            else
            {
                bgm_req(app, app.scr_hensu[89], 0, 0, 1);
            }
            app.scr_hensu[89] = -1;
        }
    }
    /// <summary>
    /// Resets per-field state before characters are placed. Every loop walks fixed slot counts, so
    /// the app arrays must be at least that long: 200 characters, 4 item keep rows and 8 mimic
    /// entries.
    /// </summary>
    private void gchr_init(GameLib app)
    {
        itemNumTbxTblMax = 0;
        gchr_tbox_flg = 0;
        gchr_rinsetu_idx = -1;
        app.mag_atk_cnt = 0;
        app.ply_atr_now_eve = -1;
        app.quick_save_flg = 0;
        //入力
        app.movKey = app.magTrg = 0;
        app.scr_flg[KEY_DIR_1] = 0;
        app.iniMesFlg = 0;
        //メニュー
        app.selSys = app.selMnu = app.selItm = 0;
        app.cptDrw = 0;
        app.mnuFlg = 0;
        //キャラ情報
        for (int i = 0; i < 200; i++)
        {
            app.gchr_flg[i] = 0;
            app.gchr_flg2[i] = 0;
            app.gchr_x[i] = 0;
            app.gchr_y[i] = 0;
            // DateTime.MinValue is the earliest possible time, so no slot starts with a pending
            // animation wait time.
            app.gchr_anime_wait[i] = DateTime.MinValue;
        }
        //キャラ情報
        for (int i = 0; i < 4; i++)
        {
            app.map_item_max_keep_tbl[i][0] = 0;
            app.map_item_max_keep_tbl[i][1] = 0;
        }
        for (int i = 0; i < USER_KEY_BUTTON_MAX; i++)
        {
            app.tbox_map_idx_tbl[i] = 0;
        }
        app.pshChr = -1;
        app.player_walk_end_flg = 0;
        app.eveChrCnt = 0;
        app.tboxIdx = -1;
        app.map_tbox_idx = -1;
        app.mov_vec = app.mov_joy_old = 0;
        move_chr_init(app);
        for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
        {
            app.worp_flg[i] = 0;
        }
        app.worp_chr_idx = -1;
        app.worp_snd_flg = 0;
        // 200 is one past the last character slot index cleared above.
        app.mst_chr_idx = app.obj_chr_idx = 200;
        // The remaining helpers reset their own subsystems here, so they must run after the
        // character arrays above are cleared.
        fukidasi_ctrl(app, -1);
        for (int i = 0; i < 8; i++)
        {
            app.mimic_idx_tbl[i] = -1;
        }
        kakoi_init(app);
        kotei_flo_init(app);
        ship_btn_ctrl_init(app);
        app.jidou_muki = -1;
        app.heal_auto_pha = 0;
        app.libra_mode_flg = 0;
        app.world_map_ret_flg = 0;
        app.map_trap_menu_flg = 0;
        app.air_submarine_pha = 0;
        eat_data_init(app);
        app.tbox_wep_param[0] = 0;
        app.ply_next_move_not_cnt = 0;
        app.zenmetu_bonus_item_cnt = 0;
        app.map_full_flg = 0;
        app.efe_end_next_pha = 0;
        app.tbox_wep_idx = 0;
        app.scr_flg[66] = 0;
    }
    // Empties the kept eating data: its six entries, their count and the gem shown.
    private void eat_data_init(GameLib app)
    {
        for (int i = 0; i < 6; i++)
        {
            app.eat_keep_data[i, 0] = 0;
            app.eat_keep_data[i, 1] = 0;
        }
        app.eat_keep_max = 0;
        app.eat_gem_no = 0;
    }
    /// <summary>
    /// キャラ・モデル生成処理
    /// </summary>
    /// <param name="app">ゲームシステム</param>
    /// <param name="mode">プレイヤー属性</param>
    /// <param name="num">配置番号</param>
    /// <param name="char_type">モデルのモーションや当たり判定に使用</param>
    /// <param name="image_num">表示タイプ</param>
    /// <param name="x">マップx座標</param>
    /// <param name="y">マップy座標</param>
    /// <param name="h">マップの高さ</param>
    /// <param name="angle">キャラ向き</param>
    /// <param name="size_x">当たり判定横幅</param>
    /// <param name="size_y">当たり判定奥行き</param>
    /// <param name="zoom">表示モデルのzoom率</param>
    /// <param name="get_flg">取得可能フラグ 1=取得</param>
    /// <param name="gim_id">gimパラメータ指定可能（ロープや宝箱）</param>
    private int gchr_model_make(GameLib app, int mode, int num, int image_num, int char_type, int x, int y, int h,
        int angle, int size_x, int size_y, int zoom = 100, int get_flg = 0, int gim_id = 0)
    {
        // ret stays 1 when the slot was already loaded, and becomes 0 only when it is unloaded and
        // has no usable placement.
        int ret = 1;
        int Ctype = -1;
        bool columFlg = true;
        FieldObject fo = null;
        // playf drops to 0 for the player on a new game, which later hides the player and flags it
        // with KEY_DIR_18.
        int playf = 1;

        // The first call for an unclaimed slot records height, zoom, image and direction. Later
        // calls keep these stored values and ignore the matching arguments.
        if (app.gchr_image[num] == -1)
        {
            app.gchr_h[num] = (short)h;
            app.gchr_zoom[num] = (short)zoom;
            app.gchr_image[num] = (short)image_num;
            app.gchr_angle[num] = (short)angle;
            app.gchr_muki[num] = (sbyte)angle;
        }
        if (app.gchr_load[num] == -1)
        {
            ret = 0;
            // Building needs both map coordinates non-zero, or a gettable object, or image 0. The
            // image test uses the argument, before it is replaced by the stored image below.
            if (x != 0 && y != 0 || (get_flg != 0 || image_num == 0))
            {
                ret = 1;
                image_num = app.gchr_image[num];
                if (image_num < 0)
                {
                    image_num = 0;
                }

                // The rotation comes from the stored direction, not the angle argument. Operator
                // precedence gives 360 - ((((muki - 1) & 3) * 90) % 360). So muki 1 gives 360, 2
                // gives 270, 3 gives 180 and 4 gives 90, and muki 0 wraps through -1 & 3 = 3 to
                // 90.
                angle = (360 - ((((app.gchr_muki[num] - 1) & 3) * 90)) % 360);

                ObjectID objType = ObjectID.None;
                switch (char_type)
                {
                   //プレイヤー
                   case 0:
                       // Only the slot matching plyIdx gets Ctype 0. Other player-type slots are
                       // handled like NPCs, with Ctype 1.
                       if (num == app.plyIdx)
                       {
                           Ctype = 0;
                       }
                       else
                       {
                           Ctype = 1;
                       }
                       objType = ObjectID.Player;
                       if (app.new_game_flg != 0)
                       {
                           playf = 0;
                       }
                       // The new-game flag is consumed by the first player-type model built.
                       app.new_game_flg = 0;
                       break;
                    //NPC
                    case 8:
                    case 15:
                        Ctype = 1;
                        objType = ObjectID.TalkEvent;
                        break;
                    //当たり判定のみあるもの
                    case 4:
                        Ctype = -1;
                        objType = ObjectID.CollisionEvent;
                        break;

                    case 2:
                    case 5:
                        Ctype = -1;
                        objType = ObjectID.CollisionEvent;
                        break;
                }
                int zoom2 = app.gchr_zoom[num];
                // Stored height is divided by 10, so a height of 1000 gives 100.0.
                float chrheight = (app.gchr_h[num] / 10.0f);//1000/100 

                Vector3 objPos = new Vector3(x * FieldManager.chr_size, 9999, y * FieldManager.chr_size);
                // size_x and size_y are halved for the gimmick path. The normal path receives them
                // unhalved.
                Vector3 collSize = new Vector3(size_x, 1, size_y) * 0.5f;
                Vector3 modelScale = Vector3.one;
                MapGimmickID gimType = MapGimmickID.None;
                bool isSphereCol = false;
                float[] gimParam = new float[1];
                // 組み合わせモデルであれば頭位置を下げる
                switch (image_num)
                {
                    case 51:
                    case 52:
                    case 53:
                    case 54:
                    case 55:
                    case 56:
                        Ctype = 2;
                        break;
                }
                //マップギミック
                if (char_type == 5 || char_type == KEY_DIR_1)
                {
                    switch (image_num)
                    {
                        case 74://ランダム突風
                            Ctype = -1;
                            objType = ObjectID.AddForce;
                            gimType = MapGimmickID.Wind;
                            break;
                        // Rope, trampoline, break stone and small hole keep the objType and Ctype
                        // chosen from char_type.
                        case 75:
                            gimType = MapGimmickID.Rope;
                            break;
                        case 76://プレート
                            Ctype = -1;
                            gimType = MapGimmickID.Damage;
                            break;
                        case 77://押すと転がる
                            objType = ObjectID.RollingRock;
                            gimType = MapGimmickID.RollingRock;
                            collSize = new Vector3(0.3f, 0.5f, 0.3f);
                            gimParam = MapGimParam_RollingRock[gim_id];
                            isSphereCol = true;
                            break;
                        case 79://Jump
                            gimType = MapGimmickID.Trampoline;
                            break;
                        case 81://ブランコ
                            objType = ObjectID.Pendulum;
                            gimType = MapGimmickID.Pendulum;
                            collSize = new Vector3(0.5f, 1.8f, 0.15f);
                            Ctype = -1;
                            gimParam = MapGimParam_Pendulum[gim_id];
                            break;
                        // Coins set only objType, so gimType stays None and they are built through
                        // the normal path as a Coin object.
                        case 82:
                        case 110://小銭
                            objType = ObjectID.Coin;
                            break;
                        case 84:
                            gimType = MapGimmickID.Rope;
                            objType = ObjectID.Rope;
                            modelScale = new Vector3(MapGimParam_Rope[gim_id][0], 1, 1); // [0]: 全長
                            break;
                        case 85:
                            objType = ObjectID.Ladders;
                            gimType = MapGimmickID.Ladders;
                            collSize = new Vector3(0.5f, MapGimParam_Ladders[gim_id][0], 0.15f); // [0]: 長さ
                            modelScale = new Vector3(1, MapGimParam_Ladders[gim_id][1], 1); // [1]: 目盛りの個数
                            break;
                        case 86:
                            gimType = MapGimmickID.BreakStone;
                            break;
                        case 87:
                            gimType = MapGimmickID.SmallHole;
                            break;
                        //持てる箱
                        case 91:
                            objType = ObjectID.HoldObject;
                            gimType = MapGimmickID.HoldObject;
                            collSize = new Vector3(0.5f, 0.5f, 0.5f);
                            isSphereCol = true;
                            break;
                        //持てる脚立
                        case 92:
                            objType = ObjectID.HoldLadders;
                            gimType = MapGimmickID.HoldObject;
                            collSize = new Vector3(0.5f, 0.5f, 0.5f);
                            isSphereCol = true;
                            break;
                    }
                }

                // A gimmick goes through the overload that takes vectors and gimParam. Otherwise
                // the normal overload is used, unless char_type is KEY_DIR_SC_DN or KEY_DIR_SC_UP.
                // In that case fo stays null, yet the slot is still marked loaded and ret is 1.
                if (gimType != MapGimmickID.None)
                {
                    fo = FieldManager.CreateObject(num, image_num, objType, gimType, objPos, angle, collSize, modelScale, chrheight, Ctype, isSphereCol, false, gimParam);
                }
                else if   (char_type != KEY_DIR_SC_DN && char_type != KEY_DIR_SC_UP)
                {
                    if (image_num == 0)
                    {
                        Ctype = -1;
                    }
                    // columFlg stays true unless turned off here. Image 0 and images from
                    // KEY_DIR_ANA_ALL2 up to 110 lose it, while coins keep it. Images 103 and 104
                    // get it back afterwards.
                    switch (image_num)
                    {
                        case 0:
                            columFlg = false;
                            break;
                        case 82:
                        case 110:
                            break;
                        default:
                            if (image_num >= KEY_DIR_ANA_ALL2 && image_num < 111)
                            {
                                columFlg = false;
                            }
                            break;
                    }
                    if (image_num == 103 || image_num == 104)
                    {
                        columFlg = true;
                    }
                    fo = FieldManager.CreateObject(num, image_num, (int)objType, x * FieldManager.chr_size, 9999, y * FieldManager.chr_size,
                        angle, size_x, size_y, chrheight, zoom2, Ctype, columFlg);
                    FieldManager.ObjectAnimeReset(num);
                    // Masking with 127 keeps the low seven bits, so model_anime_tbl is indexed
                    // 0-127. For example, an anime value of 130 uses entry 2.
                    FieldManager.ObjectAnimeSet(num,
                        model_anime_tbl[app.gchr_anime[num] & 127].animation,
                        model_anime_tbl[app.gchr_anime[num] & 127].anime_trg
                        );
                    // Only the normal path sets this player hide flag. The gimmick path never
                    // reaches this check.
                    if (playf == 0)
                    {
                        app.gchr_flg[num] |= KEY_DIR_18;
                        FieldManager.SetActive(num, false);
                    }
                }
                //6色等版
                float shadow_scale = 1;
                switch (image_num)
                {
                    // Images 111-124 get a shadow 1.5 times larger. Any other image leaves the
                    // default scale untouched.
                    case 111:case 112:case 113:case 114:case 115:case 116:case 117:
                    case 118:case 119:case 120:case 121:case 122:case 123:case 124:
                        shadow_scale = 1.5f;
                        break;
                }
                if (shadow_scale != 1) FieldManager.SetShadowScale(num, shadow_scale);

                if (fo != null)
                {
                    // GetComponentsInChildren also returns the root's own Transform, so the whole
                    // hierarchy moves to the 3D camera layer.
                    var tr = fo.GetComponentsInChildren<Transform>();
                    foreach (Transform tr1 in tr)
                    {
                        tr1.gameObject.layer = kp_3dcam_layer;
                    }

                    // gchr_alpha is treated as a percentage: 100 becomes 1.0 and 50 becomes 0.5.
                    FieldManager.SetAlpha(num, 0.01f* app.gchr_alpha[num]);

                    //敵の着色
                    if (image_num >= 111 &&  image_num <= 127 && app.gchr_col[num] < chr_emy_col_tbl.Length)
                    {
                        int id = -1;
                        int coln = chr_emy_col_tbl[app.gchr_col[num]];
                        // The enemy's texture row comes from the first model at index 128 or above
                        // that shares this image's model name. For example, a match at 130 gives
                        // id 2.
                        for (int i = 128; i < ModelNameList.Length; i++)
                        {
                            if (ModelNameList[i] == ModelNameList[image_num])
                            {
                                id = i - 128;
                                break;
                            }
                        }
                        if (id >= 0)
                        {
                            int m = btl_mon_tex_tbl[id].Length;
                            if (m > 0)
                            {
                                // The colour is clamped to the last texture of the row. For
                                // example, colour 5 with 3 textures uses texture 2.
                                if (coln >= m) coln = m - 1;
                                GSYS.set_material_obj(fo.Model, id, coln);
                            }
                        }
                    }
                }

                // A non-zero mode makes this object the player and snaps the camera to plyIdx.
                // camera_offset_wait is set to 2 so the camera offset handling waits.
                if (mode != 0)
                {
                    FieldManager.PlayerSet((PlayerObject)fo);
                    FieldManager.SetCameraTarget(app.plyIdx);
                    FieldManager.CameraJmpTarget();
                    FieldManager.Transistreset();
                    camera_offset_wait = 2;
                }
                // This runs on every build path. Any slot carrying KEY_DIR_18 is locked in
                // direction, hidden, set to s_chr 99, and moved back to its recorded object
                // coordinates.
                if ((app.gchr_flg[num] & KEY_DIR_18) != 0)
                {
                    FieldManager.SetDirLock(num, true, 0); // その場でキャラを回転させるイベントを止める
                    FieldManager.SetActive(num, false);
                    app.gchr_s_chr[num] = 99;
                    app.gchr_x[num] = app.gchr_object_x[num];
                    app.gchr_y[num] = app.gchr_object_y[num];
                }
                // The slot is marked loaded even when no object was created. Later calls therefore
                // return 1 without building.
                app.gchr_load[num] = 1;
                if (GSYS.FieldManagerOn != 0)
                {
                    FieldManager.ShowFlag = false;
                }
            }
            //キャラクター読み込み
        }
        else
        {
            ret = 1;
        }
        return ret;

    }
}
