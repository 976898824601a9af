using System;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
    /// <summary>
    /// Moves the battle camera to preset type only when type differs from the one it last moved to,
    /// so repeated calls with the same type do nothing until btl_cam_anime_ini_state_reset sets
    /// btl_gcam_type to -1. The ofs_tvec passed in can be extended by a script-set offset, then the
    /// preset row and offset go to btl_cam_anime_req with the caller's wait; the glide itself
    /// always takes 8 steps.
    /// </summary>
    private void set_3d_camera_sub(GameLib app, int type, int mode, int time, int wait, Vector3 ofs_tvec)
    {

        if (app.btl_gcam_type != type)
        {
            int idx = 0;
            int i = 0;
            float t = 0;
            Vector3 vec = new Vector3();

            float pos_x = t;
            float pos_y = t;
            float pos_z = t;

            // The branches are tried in order and at most one adds an offset; each reads three
            // script variables in hundredths, so X 150, Y 0, Z -50 adds (1.5, 0, -0.5) to
            // ofs_tvec. A type outside every listed range, or a group whose three values are all
            // 0, keeps ofs_tvec as given.
            if (type == 0)
            {
                if (app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_SET_X] != 0 || app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_SET_Y] != 0 || app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_SET_Z] != 0)
                {
                    vec = new Vector3((float)(app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_SET_X]) / 100, (float)(app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_SET_Y]) / 100, (float)(app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_SET_Z]) / 100);
                    ofs_tvec += vec;
                }
            }
            else if (type >= KEY_DIR_26 && type <= KEY_DIR_29)
            {
                if (app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_MISS1_X] != 0 || app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_MISS1_Y] != 0 || app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_MISS1_Z] != 0)
                {
                    vec = new Vector3((float)(app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_MISS1_X]) / 100, (float)(app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_MISS1_Y]) / 100, (float)(app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_MISS1_Z]) / 100);
                    ofs_tvec += vec;
                }
            }
            else if (type == KEY_DIR_30)
            {
                if (app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_MISS2_X] != 0 || app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_MISS2_Y] != 0 || app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_MISS2_Z] != 0)
                {
                    vec = new Vector3((float)(app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_MISS2_X]) / 100, (float)(app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_MISS2_Y]) / 100, (float)(app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_MISS2_Z]) / 100);
                    ofs_tvec += vec;
                }
            }
            else if (type >= KEY_DIR_ANA_ALL && type <= KEY_DIR_ANA_ALL4)   //team a選択時の接近前
            {
                if (app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_ANA_X] != 0 || app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_ANA_Y] != 0 || app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_ANA_Z] != 0)
                {
                    vec = new Vector3((float)(app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_ANA_X]) / 100, (float)(app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_ANA_Y]) / 100, (float)(app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_ANA_Z]) / 100);
                    ofs_tvec += vec;
                }
            }
            else if (type == KEY_SENSOR_INIT)   //team a選択時の接近後
            {
                if (app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_SIN_X] != 0 || app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_SIN_Y] != 0 || app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_SIN_Z] != 0)
                {
                    vec = new Vector3((float)(app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_SIN_X]) / 100, (float)(app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_SIN_Y]) / 100, (float)(app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_SIN_Z]) / 100);
                    ofs_tvec += vec;
                }
            }
            else if (type == KEY_DIR_MAX)   //特定キャラのカメラ
            {
                if (app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_BELNOVAN_X] != 0 || app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_BELNOVAN_Y] != 0 || app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_BELNOVAN_Z] != 0)
                {
                    vec = new Vector3((float)(app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_BELNOVAN_X]) / 100, (float)(app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_BELNOVAN_Y]) / 100, (float)(app.scr_hensu[scr_hensu_pos.SCRH_BTL_CAM_BELNOVAN_Z]) / 100);
                    ofs_tvec += vec;
                }
            }

            // The type is recorded only after the request is queued, because btl_cam_anime_req
            // runs the reset that sets btl_gcam_type to -1; recording it first would be
            // overwritten.
            btl_cam_anime_req(app, btl_cam_idx_get(app, type), wait, ofs_tvec);
            app.btl_gcam_type = type;
        }
    }
    int btl_cam_idx_get(GameLib app, int type)
    {
        // Each camera type has its own row of btl_cam_dat; a type past the table uses row 0.
        if (type < 0 || type >= btl_cam_dat.GetLength(0))
        {
            // Negative types, including the -1 that marks no current camera, also fall back to row
            // 0.
            return 0;
        }
        return type;
    }
    void btl_cam_anime_req(GameLib app, int idx, int wait, Vector3 ofs_tvec)
    {
        // The camera leaves any move still pending and, after wait, glides from where it is over 8
        // steps to row idx of btl_cam_dat: columns 0 to 2 the position (plus ofs_tvec), 3 to 5
        // the Euler angles and 6 the field of view.
        btl_cam_anime_ini_state_reset(app);
        // kp_cam and kp_qua hold the camera's pose at request time; btl_chr_trans_req_chk and
        // btl_chr_rotate_req_chk read them as the glide's start when a KEY_DIR_8 slot takes its
        // first step. The reset must run first so no older camera slot keeps writing _cam or _rot,
        // and so its freed slots are open to the two new requests.
        app.kp_cam = _cam;
        app.kp_qua = _rot;
        // The field of view from column 6 travels with the position request, whose check step
        // moves field_of_view alongside _cam.
        btl_chr_trans_req_set(app, KEY_DIR_8, new Vector3(btl_cam_dat[idx, 0], btl_cam_dat[idx, 1], btl_cam_dat[idx, 2]) + ofs_tvec, btl_cam_dat[idx, 6], 8, wait);
        btl_chr_rotate_req_set(app, KEY_DIR_8, new Vector3(btl_cam_dat[idx, 3], btl_cam_dat[idx, 4], btl_cam_dat[idx, 5]), 8, wait);
    }
    void btl_cam_anime_ini_state_reset(GameLib app)
    {
        // Drops the camera's pending moves and forgets its type, so the next set_3d_camera moves
        // it again even to the same type.
        for (int i = 0; i < KEY_DIR_16; i++)
        {
            // Only column 0 is cleared; the set functions rewrite the other columns when a slot is
            // reused.
            if (app.btl_chr_trans_req[i, 0] == KEY_DIR_8)
            {
                app.btl_chr_trans_req[i, 0] = -1;
            }
            if (app.btl_chr_rotate_req[i, 0] == KEY_DIR_8)
            {
                app.btl_chr_rotate_req[i, 0] = -1;
            }
        }
        app.btl_gcam_type = -1;
    }
    /// <summary>
    /// Records enemy idx in the nine-cell table area_emy_idx_tbl, taking area as a battle area
    /// number where 5 is cell 0, so area 9 is cell 4, the middle. Cells run three to a row in the
    /// same order as btl_mon_pos_dat: cells 0 to 2 lie at z 4, 3 to 5 at z 5.5 and 6 to 8 at z 7,
    /// each row running from x -1.5 to 1.5.
    /// </summary>
    void area_emy_idx_set(GameLib app, int area, int idx, int size)
    {
        area -= 5;
        // An area below 5 or an idx of 9 or more falls back to the first cell holding -1. Setting
        // i to 10 ends the loop and leaves i at 11 after its increment; a full table leaves i at
        // 9, which is below 10, so the call returns with nothing recorded.
        if (area < 0 || idx >= 9)
        {
            int i = 0;
            for (; i < 9; i++)
            {
                if (app.area_emy_idx_tbl[i] == -1)
                {
                    area = i;
                    i = 10;
                }
            }
            if (i < 10)
            {
                return;
            }
        }
        // Shapes are laid out from the chosen cell: size 4 takes the cell and the one in the next
        // row (area + 3), 8 the whole grid whatever the area, 2 a two-by-two block starting at
        // area, 3 the cell and its left neighbour, and any other size one cell. For example size 2
        // at area 9 (cell 4) writes cells 4, 5, 7 and 8.
        if (size == 4)
        {
            app.area_emy_idx_tbl[area] = (sbyte)(idx);
            app.area_emy_idx_tbl[area + 3] = (sbyte)(idx);

        }
        else if (size == 8)
        {
            for (int i = 0; i < 9; i++)
            {
                app.area_emy_idx_tbl[i] = (sbyte)(idx);
            }
        }

        else if (size == 2)
        {
            app.area_emy_idx_tbl[area] = (sbyte)(idx);
            app.area_emy_idx_tbl[area + 1] = (sbyte)(idx);
            app.area_emy_idx_tbl[area + 3] = (sbyte)(idx);
            app.area_emy_idx_tbl[area + 4] = (sbyte)(idx);
        }
        else if (size == 3)
        {
            app.area_emy_idx_tbl[area] = (sbyte)(idx);
            app.area_emy_idx_tbl[area - 1] = (sbyte)(idx);
        }
        else
        {
            app.area_emy_idx_tbl[area] = (sbyte)(idx);
        }
    }
    /// <summary>
    /// Returns 1 when some placement for an enemy of the given size has all its cells open, 0
    /// otherwise; a cell counts as open when area_chr_chk gives 0 for area 5 + cell.
    /// </summary>
    int area_free_chk(GameLib app, int size, int cnt)
    {
        int ret = 0;
        int i;
        // al limits the scan to the first two rows for sizes 4 and 2, whose shapes reach one row
        // further. Every third-column cell (2, 5, 8) is skipped for all sizes, so size 1 and other
        // sizes only find cells in the left two columns; size 4 starts only from cell 0 or 1, size
        // 3 only from middle cells 1, 4 and 7 paired with their left neighbour, and size 2 only
        // from cell 0.
        int al = 9;
        if (size == 4 || size == 2)
        {
            al = 6;
        }

        for (i = 0; i < al; i++)
        {
            if (i % 3 != 2)
            {
                if (size == 4)
                {
                    if (i / 3 == 0 && area_chr_chk(app, 5 + i, 1) == 0 && area_chr_chk(app, 5 + i + 3, 1) == 0)
                    {
                        break;
                    }
                }
                else if (size == 3)
                {
                    if (i % 3 == 1 && area_chr_chk(app, 5 + i, 1) == 0 && area_chr_chk(app, 5 + i - 1, 1) == 0)
                    {
                        break;
                    }
                }
                else if (size == 1)
                {
                    if (area_chr_chk(app, 5 + i, 1) == 0)
                    {
                        break;
                    }
                }
                else if (size == 2)
                {
                    if (i == 0 && area_chr_chk(app, 5 + i, 1) == 0 && area_chr_chk(app, 5 + i + 1, 1) == 0 && area_chr_chk(app, 5 + i + 3, 1) == 0 && area_chr_chk(app, 5 + i + 1 + 3, 1) == 0)
                    {
                        break;
                    }
                }
                else
                {
                    if (area_chr_chk(app, 5 + i, 1) == 0)
                    {
                        break;
                    }
                }
            }
        }
        // The loop breaks at the first fitting start cell, so i stays below al only on success.
        // For size 2 with cells 0, 1, 3 and 4 open the break comes at i 0 and 1 is returned; if
        // cell 4 is taken, i runs out to 6 and 0 is returned.
        if (i != al)
        {
            ret = 1;
        }
        return ret;
    }
    /// <summary>
    /// Clears every cell holding idx, so a multi-cell enemy is removed in full; an idx of -1 clears
    /// the whole grid.
    /// </summary>
    void area_data_del(GameLib app, int idx)
    {
        for (int i = 0; i < 9; i++)
        {
            if (app.area_emy_idx_tbl[i] == idx || idx == -1)
            {
                app.area_emy_idx_tbl[i] = -1;
            }
        }
    }
    /// <summary>
    /// Queues a colour fade of character idx to r, g, b on a 0 to 255 scale over time steps,
    /// starting after wait; column 6 is the progress counter. When all KEY_DIR_16 slots are busy
    /// the request is dropped without notice.
    /// </summary>
    void btl_chr_color_req_set(GameLib app, int idx, int r, int g, int b, int time, int wait)
    {
        for (int i = 0; i < KEY_DIR_16; i++)
        {
            if (app.btl_chr_color_req[i, 0] == -1)
            {
                app.btl_chr_color_req[i, 0] = (short)(idx);
                app.btl_chr_color_req[i, 1] = (short)(r);
                app.btl_chr_color_req[i, 2] = (short)(g);
                app.btl_chr_color_req[i, 3] = (short)(b);
                app.btl_chr_color_req[i, 4] = (short)(time);
                app.btl_chr_color_req[i, 5] = (short)(wait);
                app.btl_chr_color_req[i, 6] = 0;
                break;
            }
        }
    }
    /// <summary>
    /// A started slot blends from btl_chr_col, which keeps the old colour until the fade ends,
    /// toward the target by progress / time. With time 10 and ply_speed 2 the blend runs 0, 0.2,
    /// 0.4 and so on; the call that sees progress 10 shows the full target, stores it in
    /// btl_chr_col for idx below btl_chr_max and frees the slot.
    /// </summary>
    void btl_chr_color_req_chk(GameLib app)
    {
        for (int i = 0; i < KEY_DIR_16; i++)
        {
            if (app.btl_chr_color_req[i, 0] != -1)
            {
                float num;
                Color cc;
                if (app.btl_chr_color_req[i, 5] <= 0)
                {
                    int idx = app.btl_chr_color_req[i, 0];
                    float cnt = 1.0f / app.btl_chr_color_req[i, 4];
                    num = cnt * (float)(app.btl_chr_color_req[i, 6]);
                    cc = new Color(app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1], app.btl_chr_col[idx, 2], app.btl_chr_alpha[idx] / 100.0f);
                    Color cc2 = new Color((float)(app.btl_chr_color_req[i, 1]) / 255, (float)(app.btl_chr_color_req[i, 2]) / 255, (float)(app.btl_chr_color_req[i, 3]) / 255, app.btl_chr_alpha[idx] / 100.0f);
                    cc = Color.Lerp(cc, cc2, num);
                    // Progress is tested before it is advanced, so the finishing call is the one
                    // after the counter was clamped to time, and the clamp makes that last blend
                    // exactly 1.
                    if (app.btl_chr_color_req[i, 6] >= app.btl_chr_color_req[i, 4])
                    {
                        if (idx < app.btl_chr_max)
                        {
                            app.btl_chr_col[idx, 0] = cc2.r;
                            app.btl_chr_col[idx, 1] = cc2.g;
                            app.btl_chr_col[idx, 2] = cc2.b;
                        }
                        app.btl_chr_color_req[i, 0] = -1;
                        app.btl_chr_color_req[i, 1] = -1;
                        app.btl_chr_color_req[i, 2] = -1;
                        app.btl_chr_color_req[i, 3] = -1;
                        app.btl_chr_color_req[i, 4] = -1;
                        app.btl_chr_color_req[i, 5] = -1;
                        app.btl_chr_color_req[i, 6] = 0;
                    }
                    else
                    {
                        app.btl_chr_color_req[i, 6] += (short)(1 * ply_speed);
                        if (app.btl_chr_color_req[i, 6] >= app.btl_chr_color_req[i, 4])
                        {
                            app.btl_chr_color_req[i, 6] = app.btl_chr_color_req[i, 4];
                        }
                    }
                    g3d_col_set_chr(app, idx, cc.r, cc.g, cc.b, app.btl_chr_alpha[idx] / 100.0f, 0);
                }
                else
                {
                    // Waiting slots count down by ply_speed, so a faster play speed shortens waits
                    // as well as fades; the same holds in every queue below.
                    app.btl_chr_color_req[i, 5] -= (short)(1 * ply_speed);
                }
            }
        }
    }
    /// <summary>
    /// Queues an alpha fade of idx to alpha, in percent where 100 is fully opaque, over time steps
    /// after wait; column 4 counts progress. The request is dropped when no slot is free.
    /// </summary>
    void btl_chr_alpha_req_set(GameLib app, int idx, int alpha, int time, int wait)
    {
        for (int i = 0; i < KEY_DIR_16; i++)
        {
            if (app.btl_chr_alpha_req[i, 0] == -1)
            {
                app.btl_chr_alpha_req[i, 0] = (short)(idx);
                app.btl_chr_alpha_req[i, 1] = (short)(alpha);
                app.btl_chr_alpha_req[i, 2] = (short)(time);
                app.btl_chr_alpha_req[i, 3] = (short)(wait);
                app.btl_chr_alpha_req[i, 4] = 0;
                break;
            }
        }
    }
    void btl_chr_alpha_req_chk(GameLib app)
    {
        for (int i = 0; i < KEY_DIR_16; i++)
        {
            if (app.btl_chr_alpha_req[i, 0] != -1)
            {
                if (app.btl_chr_alpha_req[i, 3] <= 0)
                {
                    int set_al;
                    int idx = app.btl_chr_alpha_req[i, 0];
                    float al;
                    if (idx < app.btl_chr_max)
                    {
                        // The blend uses integer maths from the stored btl_chr_alpha, which
                        // changes only when the fade ends. From 100 toward 0 over 10 steps,
                        // progress 3 gives set_al = (-100 * 3) / 10 = -30 and an alpha of 0.70.
                        // Indices at or above btl_chr_max are treated as starting from 100.
                        set_al = ((app.btl_chr_alpha_req[i, 1] - app.btl_chr_alpha[idx]) * app.btl_chr_alpha_req[i, 4]) / app.btl_chr_alpha_req[i, 2];
                        al = ((float)(app.btl_chr_alpha[idx]) + set_al) / 100;
                    }
                    else
                    {
                        set_al = ((app.btl_chr_alpha_req[i, 1] - 100) * app.btl_chr_alpha_req[i, 4]) / app.btl_chr_alpha_req[i, 2];
                        al = ((float)(100) + set_al) / 100;
                    }
                    // On the finishing call the alpha snaps to the target and, for idx below
                    // btl_chr_max, is stored, so a later fade starts from it.
                    if (app.btl_chr_alpha_req[i, 4] >= app.btl_chr_alpha_req[i, 2])
                    {
                        al = ((float)(app.btl_chr_alpha_req[i, 1])) / 100;
                        if (idx < app.btl_chr_max)
                        {
                            app.btl_chr_alpha[idx] = app.btl_chr_alpha_req[i, 1];
                        }
                        app.btl_chr_alpha_req[i, 0] = -1;
                        app.btl_chr_alpha_req[i, 1] = -1;
                        app.btl_chr_alpha_req[i, 2] = -1;
                        app.btl_chr_alpha_req[i, 3] = -1;
                        app.btl_chr_alpha_req[i, 4] = 0;
                    }
                    else
                    {
                        app.btl_chr_alpha_req[i, 4] += (short)(1 * ply_speed);
                        if (app.btl_chr_alpha_req[i, 4] >= app.btl_chr_alpha_req[i, 2])
                        {
                            app.btl_chr_alpha_req[i, 4] = app.btl_chr_alpha_req[i, 2];
                        }
                    }
                    // Colour is taken from btl_chr_col as it stands, which during a running colour
                    // fade is still that fade's start colour.
                    g3d_col_set_chr(app, idx, app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1], app.btl_chr_col[idx, 2], al, 0);

                    // For a party member whose SCRH_KEY_PLY_NO script value is 3, fairy_efe is
                    // hidden while the alpha is exactly 0 and shown otherwise, so it follows that
                    // member's fade.
                    if (idx < app.btl_ply_max && app.scr_hensu[scr_hensu_pos.SCRH_KEY_PLY_NO + idx] == 3)
                    {
                        if (app.fairy_efe != null)
                        {
                            if (al == 0)
                            {
                                app.fairy_efe.SetActive(false);
                            }
                            else
                            {
                                app.fairy_efe.SetActive(true);
                            }
                        }
                    }
                }
                else
                {
                    app.btl_chr_alpha_req[i, 3] -= (short)(1 * ply_speed);
                }
            }
        }
    }
    /// <summary>
    /// Queues a move of idx to vec over time steps after wait. Column 4 keeps fov in hundredths and
    /// is read only for the camera, KEY_DIR_8; the start position in btl_chr_trans_reqf[i, 1] is
    /// zeroed here and captured by btl_chr_trans_req_chk when the move begins.
    /// </summary>
    void btl_chr_trans_req_set(GameLib app, int idx, Vector3 vec, float fov, int time, int wait)
    {
        for (int i = 0; i < KEY_DIR_16; i++)
        {
            if (app.btl_chr_trans_req[i, 0] == -1)
            {
                app.btl_chr_trans_req[i, 0] = (short)(idx);
                app.btl_chr_trans_req[i, 1] = (short)(time);
                app.btl_chr_trans_req[i, 2] = (short)(wait);
                app.btl_chr_trans_req[i, 4] = (short)(fov * 100);
                app.btl_chr_trans_req[i, 3] = 0;
                app.btl_chr_trans_reqf[i, 0] = vec;
                app.btl_chr_trans_reqf[i, 1].x = 0;
                app.btl_chr_trans_reqf[i, 1].y = 0;
                app.btl_chr_trans_reqf[i, 1].z = 0;
                app.chr_move_flg = true;
                break;
            }
        }
    }
    void btl_chr_trans_req_chk(GameLib app)
    {
        for (int i = 0; i < KEY_DIR_16; i++)
        {
            if (app.btl_chr_trans_req[i, 0] != -1)
            {
                // chr_move_flg is set again for every occupied slot, waiting or not, and is never
                // cleared in this code.
                app.chr_move_flg = true;
                if (app.btl_chr_trans_req[i, 2] <= 0)
                {
                    int j, idx;
                    int no = 0;
                    float a, r;
                    Vector3 v = new Vector3(0, 0, 0);
                    idx = app.btl_chr_trans_req[i, 0];
                    // Picks the moving object: KEY_DIR_8 is the camera, starting from kp_cam;
                    // KEY_DIR_9 is the fixed scene object 9 + 139; a party index maps through its
                    // SCRH_KEY_PLY_NO script value; any other index is object 9 + idx -
                    // btl_ply_max. The start is captured only at progress 0, so later steps blend
                    // from a fixed start.
                    if (idx == KEY_DIR_8)        //カメラ情報
                    {
                        if (app.btl_chr_trans_req[i, 3] == 0)
                        {
                            app.btl_chr_trans_reqf[i, 1] = app.kp_cam;
                            // The per-call field of view change is kept in hundredths and
                            // truncated: from 60 to 45 over 8 steps it is (4500 - 6000) / 8 =
                            // -187, so field_of_view drops by 1.87 per call and the finishing call
                            // snaps it to the exact target.
                            app.btl_chr_trans_req[i, 5] = (short)((app.btl_chr_trans_req[i, 4] - field_of_view * 100) / app.btl_chr_trans_req[i, 1]);
                        }
                    }
                    else if (idx == KEY_DIR_9)   //撮影用のカメラ情報
                    {
                        no = 9 + 139;
                        if (app.btl_chr_trans_req[i, 3] == 0)
                        {
                            app.btl_chr_trans_reqf[i, 1] = GSYS.cobj_data_obj[no].transform.position;
                        }
                    }
                    else
                    {
                        if (idx < app.btl_ply_max)
                        {
                            no = app.scr_hensu[scr_hensu_pos.SCRH_KEY_PLY_NO + idx];
                        }
                        else
                        {
                            no = 9 + idx - app.btl_ply_max;
                        }
                        if (app.btl_chr_trans_req[i, 3] == 0 && GSYS.cobj_data_obj[no] != null)
                        {
                            //ここでキャラの位置情報を取得する。今いる場所を移動開始位置
                            app.btl_chr_trans_reqf[i, 1] = GSYS.cobj_data_obj[no].transform.position;
                        }
                    }
                    // The weight a sums 1.5r - r*j/T over each past step j, with r = 1/T, giving a
                    // = 1.5s/T - s(s-1)/(2T^2) after s steps: an ease-out that starts fast and
                    // slows. With T 8 it is 0.19, 0.36, 0.66 and 0.89 at steps 1, 2, 4 and 6, 0.98
                    // at step 7 and 1.06 at step 8, which Vector3.Lerp clamps to 1.
                    r = (1.0f / app.btl_chr_trans_req[i, 1]);
                    a = 0.0f;
                    for (j = 0; j < app.btl_chr_trans_req[i, 3]; j++)
                    {
                        a += (r * 1.5f - (r * j / app.btl_chr_trans_req[i, 1]));
                    }
                    v = Vector3.Lerp(app.btl_chr_trans_reqf[i, 1], app.btl_chr_trans_reqf[i, 0], a);
                    // The field of view moves on every processed call, the first and last
                    // included, and the last call replaces the accumulated value with column 4.
                    if (idx == KEY_DIR_8 && app.btl_chr_trans_req[i, 5] != 0)
                    {
                        float f_max;
                        f_max = (float)(app.btl_chr_trans_req[i, 5]) / 100;
                        field_of_view += f_max;
                    }
                    // Progress is tested before it is advanced, so the move ends on the call after
                    // the counter reaches time; that call places the exact target rather than the
                    // blend, then frees the slot.
                    if (app.btl_chr_trans_req[i, 3] >= app.btl_chr_trans_req[i, 1])
                    {
                        v = app.btl_chr_trans_reqf[i, 0];
                        if (idx == KEY_DIR_8)
                        {
                            field_of_view = (float)(app.btl_chr_trans_req[i, 4]) / 100;
                        }
                        app.btl_chr_trans_req[i, 0] = -1;
                        app.btl_chr_trans_req[i, 1] = -1;
                        app.btl_chr_trans_req[i, 2] = -1;
                        app.btl_chr_trans_req[i, 3] = -1;
                        app.btl_chr_trans_reqf[i, 0].x = 0;
                        app.btl_chr_trans_reqf[i, 0].y = 0;
                        app.btl_chr_trans_reqf[i, 0].z = 0;
                        app.btl_chr_trans_reqf[i, 1].x = 0;
                        app.btl_chr_trans_reqf[i, 1].y = 0;
                        app.btl_chr_trans_reqf[i, 1].z = 0;
                    }
                    else
                    {
                        app.btl_chr_trans_req[i, 3] += (short)(1 * ply_speed);
                        if (app.btl_chr_trans_req[i, 3] >= app.btl_chr_trans_req[i, 1])
                        {
                            app.btl_chr_trans_req[i, 3] = app.btl_chr_trans_req[i, 1];
                        }
                    }
                    //ここでキャラの位置を移動させているようだ。
                    if (idx == KEY_DIR_8)
                    {
                        // The camera's result goes to _cam rather than a scene object; other
                        // indices move their object only when it exists.
                        _cam = v;
                    }
                    else
                    {
                        if (GSYS.cobj_data_obj[no] != null)
                        {
                            GSYS.cobj_data_obj[no].transform.position = v;
                        }
                    }
                }
                else
                {
                    app.btl_chr_trans_req[i, 2] -= (short)(1 * ply_speed);
                }
            }
        }
    }
    /// <summary>
    /// Queues a rotation of idx to the Euler angles vec over time steps after wait; as with moves,
    /// the start rotation is captured when the rotation begins.
    /// </summary>
    void btl_chr_rotate_req_set(GameLib app, int idx, Vector3 vec, int time, int wait)
    {
        for (int i = 0; i < KEY_DIR_16; i++)
        {
            if (app.btl_chr_rotate_req[i, 0] == -1)
            {
                app.btl_chr_rotate_req[i, 0] = (short)(idx);
                app.btl_chr_rotate_req[i, 1] = (short)(time);
                app.btl_chr_rotate_req[i, 2] = (short)(wait);
                app.btl_chr_rotate_req[i, 3] = 0;
                app.btl_chr_rotate_reqf[i, 0] = Quaternion.Euler(vec);
                app.btl_chr_rotate_reqf[i, 1] = Quaternion.identity;
                app.chr_move_flg = true;
                break;
            }
        }
    }
    /// <summary>
    /// Same as btl_chr_rotate_req_set but takes the target as a quaternion, so no Euler conversion
    /// is done.
    /// </summary>
    void btl_chr_rotate_req_set2(GameLib app, int idx, Quaternion qua, int time, int wait)
    {
        for (int i = 0; i < KEY_DIR_16; i++)
        {
            if (app.btl_chr_rotate_req[i, 0] == -1)
            {
                app.btl_chr_rotate_req[i, 0] = (short)(idx);
                app.btl_chr_rotate_req[i, 1] = (short)(time);
                app.btl_chr_rotate_req[i, 2] = (short)(wait);
                app.btl_chr_rotate_req[i, 3] = 0;
                app.btl_chr_rotate_reqf[i, 0] = qua;
                app.btl_chr_rotate_reqf[i, 1] = Quaternion.identity;
                app.chr_move_flg = true;
                break;
            }
        }
    }
    void btl_chr_rotate_req_chk(GameLib app)
    {
        for (int i = 0; i < KEY_DIR_16; i++)
        {
            if (app.btl_chr_rotate_req[i, 0] != -1)
            {
                app.chr_move_flg = true;
                if (app.btl_chr_rotate_req[i, 2] <= 0)
                {
                    int j;
                    int no = 0;
                    int idx = app.btl_chr_rotate_req[i, 0];
                    float a, r;
                    Quaternion v = Quaternion.identity;
                    // The camera starts from kp_qua and writes _rot; other indices use the same
                    // object mapping as moves, with no special KEY_DIR_9 case.
                    if (idx == KEY_DIR_8)
                    {
                        if (app.btl_chr_rotate_req[i, 3] == 0)
                        {
                            app.btl_chr_rotate_reqf[i, 1] = app.kp_qua;
                        }
                    }
                    else
                    {
                        if (idx < app.btl_ply_max)
                        {
                            no = app.scr_hensu[scr_hensu_pos.SCRH_KEY_PLY_NO + idx];
                        }
                        else
                        {
                            no = 9 + idx - app.btl_ply_max;
                        }
                        if (app.btl_chr_rotate_req[i, 3] == 0 && GSYS.cobj_data_obj[no] != null)
                        {
                            app.btl_chr_rotate_reqf[i, 1] = GSYS.cobj_data_obj[no].transform.rotation;
                        }
                    }
                    // Uses the same ease-out weight as moves; Quaternion.Lerp clamps the overshoot
                    // at the last step, and the finishing call sets the exact target rotation.
                    r = (1.0f / app.btl_chr_rotate_req[i, 1]);
                    a = 0.0f;
                    for (j = 0; j < app.btl_chr_rotate_req[i, 3]; j++)
                    {
                        a += (r * 1.5f - (r * j / app.btl_chr_rotate_req[i, 1]));
                    }
                    v = Quaternion.Lerp(app.btl_chr_rotate_reqf[i, 1], app.btl_chr_rotate_reqf[i, 0], a);
                    if (app.btl_chr_rotate_req[i, 3] >= app.btl_chr_rotate_req[i, 1])
                    {
                        v = app.btl_chr_rotate_reqf[i, 0];
                        app.btl_chr_rotate_req[i, 0] = -1;
                        app.btl_chr_rotate_req[i, 1] = -1;
                        app.btl_chr_rotate_req[i, 2] = -1;
                        app.btl_chr_rotate_req[i, 3] = -1;
                        app.btl_chr_rotate_reqf[i, 0] = Quaternion.identity;
                        app.btl_chr_rotate_reqf[i, 1] = Quaternion.identity;
                    }
                    else
                    {
                        app.btl_chr_rotate_req[i, 3] += (short)(1 * ply_speed);
                        if (app.btl_chr_rotate_req[i, 3] >= app.btl_chr_rotate_req[i, 1])
                        {
                            app.btl_chr_rotate_req[i, 3] = app.btl_chr_rotate_req[i, 1];
                        }
                    }
                    if (idx == KEY_DIR_8)
                    {
                        _rot = v;
                    }
                    else
                    {
                        if (GSYS.cobj_data_obj[no] != null)
                        {
                            GSYS.cobj_data_obj[no].transform.rotation = v;
                        }
                    }
                }
                else
                {
                    app.btl_chr_rotate_req[i, 2] -= (short)(1 * ply_speed);
                }
            }
        }
    }
    /// <summary>
    /// Queues a uniform scale of idx to scale in hundredths (150 means 1.5) over time steps after
    /// wait, storing the current x scale, also in hundredths, as the start. Unlike the other set
    /// functions it reads btl_chr_scale[idx, 0] here, so idx must index that array.
    /// </summary>
    void btl_chr_scale_req_set(GameLib app, int idx, int scale, int time, int wait)
    {
        for (int i = 0; i < KEY_DIR_16; i++)
        {
            if (app.btl_chr_scale_req[i, 0] == -1)
            {
                app.btl_chr_scale_req[i, 0] = (short)(idx);
                app.btl_chr_scale_req[i, 1] = (short)(time);
                app.btl_chr_scale_req[i, 2] = (short)(wait);
                app.btl_chr_scale_req[i, 3] = 0;
                app.btl_chr_scale_req[i, 4] = (short)(scale);
                app.btl_chr_scale_req[i, 5] = (short)(app.btl_chr_scale[idx, 0] * 100.0f);
                app.chr_move_flg = true;
                break;
            }
        }
    }
    void btl_chr_scale_req_chk(GameLib app)
    {
        for (int i = 0; i < KEY_DIR_16; i++)
        {
            if (app.btl_chr_scale_req[i, 0] != -1)
            {
                app.chr_move_flg = true;
                if (app.btl_chr_scale_req[i, 2] <= 0)
                {
                    int no = 0;
                    int idx = app.btl_chr_scale_req[i, 0];
                    if (idx < app.btl_ply_max)
                    {
                        no = app.scr_hensu[scr_hensu_pos.SCRH_KEY_PLY_NO + idx];
                    }
                    else
                    {
                        no = 9 + idx - app.btl_ply_max;
                    }
                    // Scale changes linearly, not eased: cnt is the change per step in real units
                    // and num the offset so far, added to both stored x and y while z stays as
                    // stored. From x 1.0 and y 1.2 toward 150 over 5 steps, progress 2 shows x 1.2
                    // and y 1.4.
                    float cnt = ((float)(app.btl_chr_scale_req[i, 4] - app.btl_chr_scale_req[i, 5]) / (float)(app.btl_chr_scale_req[i, 1])) / 100.0f;
                    float num = cnt * (float)(app.btl_chr_scale_req[i, 3]);
                    // The finishing call adds the remaining x difference to both x and y, so y
                    // keeps its offset from x (ending at 1.5 and 1.7 in the example above), and
                    // clears num before the final M_postScale.
                    if (app.btl_chr_scale_req[i, 3] >= app.btl_chr_scale_req[i, 1])
                    {
                        num = (float)(app.btl_chr_scale_req[i, 4]) / 100 - app.btl_chr_scale[idx, 0];
                        app.btl_chr_scale[idx, 0] += num;
                        app.btl_chr_scale[idx, 1] += num;
                        num = 0;
                        app.btl_chr_scale_req[i, 0] = -1;
                        app.btl_chr_scale_req[i, 1] = -1;
                        app.btl_chr_scale_req[i, 2] = -1;
                        app.btl_chr_scale_req[i, 3] = -1;
                        app.btl_chr_scale_req[i, 4] = 0;
                        app.btl_chr_scale_req[i, 5] = 0;
                    }
                    else
                    {
                        app.btl_chr_scale_req[i, 3] += (short)(1 * ply_speed);
                        if (app.btl_chr_scale_req[i, 3] >= app.btl_chr_scale_req[i, 1])
                        {
                            app.btl_chr_scale_req[i, 3] = app.btl_chr_scale_req[i, 1];
                        }
                    }
                    M_postScale(no, app.btl_chr_scale[idx, 0] + num, app.btl_chr_scale[idx, 1] + num, app.btl_chr_scale[idx, 2]);
                }
                else
                {
                    app.btl_chr_scale_req[i, 2] -= (short)(1 * ply_speed);
                }
            }
        }
    }
    /// <summary>
    /// Queues a per-axis scale of idx over time steps after wait. The start comes from
    /// btl_chr_scale at request time; the finishing step of btl_chr_scale_req_chk2 stores x as a
    /// positive value, and here the start x is negated when btl_chr_vector[idx] is non-zero.
    /// </summary>
    void btl_chr_scale_req_set2(GameLib app, int idx, float scale_x, float scale_y, float scale_z, int time, int wait)
    {
        for (int i = 0; i < KEY_DIR_16; i++)
        {
            if (app.btl_chr_scale_req2[i, 0] == -1)
            {
                app.btl_chr_scale_req2[i, 0] = (short)(idx);
                app.btl_chr_scale_req2[i, 1] = (short)(time);
                app.btl_chr_scale_req2[i, 2] = (short)(wait);
                app.btl_chr_scale_req2[i, 3] = 0;
                app.btl_chr_scale_req2f[i, 0] = new Vector3(scale_x, scale_y, scale_z);
                if (app.btl_chr_vector[idx] == 0)
                {
                    app.btl_chr_scale_req2f[i, 1] = new Vector3(app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
                }
                else
                {
                    app.btl_chr_scale_req2f[i, 1] = new Vector3(app.btl_chr_scale[idx, 0]*-1, app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
                }

                app.chr_move_flg = true;
                break;
            }
        }
    }
    void btl_chr_scale_req_chk2(GameLib app)
    {
        for (int i = 0; i < KEY_DIR_16; i++)
        {
            if (app.btl_chr_scale_req2[i, 0] != -1)
            {
                app.chr_move_flg = true;
                if (app.btl_chr_scale_req2[i, 2] <= 0)
                {
                    int j;
                    int no = 0;
                    int idx = app.btl_chr_scale_req2[i, 0];
                    if (idx < app.btl_ply_max)
                    {
                        no = app.scr_hensu[scr_hensu_pos.SCRH_KEY_PLY_NO + idx];
                    }
                    else
                    {
                        no = 9 + idx - app.btl_ply_max;
                    }
                    // Uses the same ease-out weight as moves; the blended x may be negative and
                    // reaches M_postScale as is, while z comes from btl_chr_scale unchanged, not
                    // from the blend.
                    float r = (1.0f / app.btl_chr_scale_req2[i, 1]);
                    float a = 0.0f;
                    for (j = 0; j < app.btl_chr_scale_req2[i, 3]; j++)
                    {
                        a += (r * 1.5f - (r * j / app.btl_chr_scale_req2[i, 1]));
                    }
                    //vecの中にreqで設定した倍率が入っている。
                    Vector3 vec = Vector3.Lerp(app.btl_chr_scale_req2f[i, 1], app.btl_chr_scale_req2f[i, 0], a);
                    // On finishing, x is stored as its absolute value and y as given, z is left
                    // alone, and the final M_postScale shows the blend at weight 1, which is the
                    // target.
                    if (app.btl_chr_scale_req2[i, 3] >= app.btl_chr_scale_req2[i, 1])
                    {
                        app.btl_chr_scale[idx, 0] = absf(app.btl_chr_scale_req2f[i, 0].x);  //ここでスケールの値変更
                        app.btl_chr_scale[idx, 1] = app.btl_chr_scale_req2f[i, 0].y;
                        a = 0;
                        app.btl_chr_scale_req2[i, 0] = -1;
                        app.btl_chr_scale_req2[i, 1] = -1;
                        app.btl_chr_scale_req2[i, 2] = -1;
                        app.btl_chr_scale_req2[i, 3] = -1;
                        app.btl_chr_scale_req2f[i, 0] = Vector3.zero;
                        app.btl_chr_scale_req2f[i, 1] = Vector3.zero;
                    }
                    else
                    {
                        app.btl_chr_scale_req2[i, 3] += (short)(1 * ply_speed);
                        if (app.btl_chr_scale_req2[i, 3] >= app.btl_chr_scale_req2[i, 1])
                        {
                            app.btl_chr_scale_req2[i, 3] = app.btl_chr_scale_req2[i, 1];
                        }
                    }
                    M_postScale(no, vec.x, vec.y, app.btl_chr_scale[idx, 2]);
                }
                else
                {
                    app.btl_chr_scale_req2[i, 2] -= (short)(1 * ply_speed);
                }
            }
        }
    }
    /// <summary>
    /// Returns coordinate pos of enemy emy_idx in area cell area; the size is column 1 of the
    /// enemy's monster_dat_tbl row, found by its offset past btl_ply_max. If anything throws, such
    /// as a party index giving a negative row, the index is logged and 1.0 is returned.
    /// </summary>
    float emy_pos_get(GameLib app, int emy_idx, int area, int pos)
    {
        try {
            return emy_pos_get_sub(app, emy_idx, area, pos, app.monster_dat_tbl[emy_idx - app.btl_ply_max][1]);
        } catch (System.Exception)
        {
            Debug.LogError("emy_idx=" + emy_idx);
        }
        return 1.0f;
    }
    /// <summary>
    /// Row area of btl_mon_pos_dat is the base; for cells 0 to 8, sizes 1, 3, 4, 2 and 8 read the
    /// same cell from their own block of nine rows. pos 0 to 2 are x, y and z and get the per-image
    /// correction from monster_pos_hosei; pos 3 to 5 are angles and are returned uncorrected.
    /// </summary>
    float emy_pos_get_sub(GameLib app, int emy_idx, int area, int pos, int size)
    {
        float xf = btl_mon_pos_dat[area, pos];
        if (size == 1 && area < 9)
        {
            xf = btl_mon_pos_dat[(area + 9), pos];

        }
        if (size == 3 && area < 9)
        {
            xf = btl_mon_pos_dat[(area + KEY_DIR_4), pos];
        }
        else if (size == 4 && area < 9)
        {
            xf = btl_mon_pos_dat[(area + KEY_DIR_13), pos];
        }
        else if (size == 2 && area < 9)
        {
            xf = btl_mon_pos_dat[(area + KEY_DIR_22), pos];
        }
        else if (size == 8 && area < 9)
        {
            xf = btl_mon_pos_dat[(area + KEY_DIR_31), pos];
        }
        if (pos < 3)
        {
            xf += monster_pos_hosei[(int)(app.btl_chr_img_no[emy_idx])][pos];
        }

        return xf;
    }
    // x, y, z and angle correction by monster image 0-3: none
    private float[][] monster_pos_hosei = new float[][]{ new float[]{ 0f, 0f, 0f, 0f, 0f, 0f }, new float[]{ 0f, 0f, 0f, 0f, 0f, 0f }, new float[]{ 0f, 0f, 0f, 0f, 0f, 0f }, new float[]{ 0f, 0f, 0f, 0f, 0f, 0f } };             //キャラの初期位置のエリアが移動。
    // x, y, z and angles of enemy areas 0-8, a grid of three by three facing the party, in six blocks (plain, then sizes 1, 3, 4, 2, 8)
    public float[,] btl_mon_pos_dat = new float[,]{
        { -1.5f, 0f, 4f, 0f, 0f, 0f }, { 0f, 0f, 4f, 0f, 0f, 0f }, { 1.5f, 0f, 4f, 0f, 0f, 0f }, { -1.5f, 0f, 5.5f, 0f, 0f, 0f }, { 0f, 0f, 5.5f, 0f, 0f, 0f }, { 1.5f, 0f, 5.5f, 0f, 0f, 0f }, { -1.5f, 0f, 7f, 0f, 0f, 0f }, { 0f, 0f, 7f, 0f, 0f, 0f }, { 1.5f, 0f, 7f, 0f, 0f, 0f },
        { -1.5f, 0f, 4f, 0f, 0f, 0f }, { 0f, 0f, 4f, 0f, 0f, 0f }, { 1.5f, 0f, 4f, 0f, 0f, 0f }, { -1.5f, 0f, 5.5f, 0f, 0f, 0f }, { 0f, 0f, 5.5f, 0f, 0f, 0f }, { 1.5f, 0f, 5.5f, 0f, 0f, 0f }, { -1.5f, 0f, 7f, 0f, 0f, 0f }, { 0f, 0f, 7f, 0f, 0f, 0f }, { 1.5f, 0f, 7f, 0f, 0f, 0f },
        { -1.5f, 0f, 4f, 0f, 0f, 0f }, { 0f, 0f, 4f, 0f, 0f, 0f }, { 1.5f, 0f, 4f, 0f, 0f, 0f }, { -1.5f, 0f, 5.5f, 0f, 0f, 0f }, { 0f, 0f, 5.5f, 0f, 0f, 0f }, { 1.5f, 0f, 5.5f, 0f, 0f, 0f }, { -1.5f, 0f, 7f, 0f, 0f, 0f }, { 0f, 0f, 7f, 0f, 0f, 0f }, { 1.5f, 0f, 7f, 0f, 0f, 0f },
        { -1.5f, 0f, 4f, 0f, 0f, 0f }, { 0f, 0f, 4f, 0f, 0f, 0f }, { 1.5f, 0f, 4f, 0f, 0f, 0f }, { -1.5f, 0f, 5.5f, 0f, 0f, 0f }, { 0f, 0f, 5.5f, 0f, 0f, 0f }, { 1.5f, 0f, 5.5f, 0f, 0f, 0f }, { -1.5f, 0f, 7f, 0f, 0f, 0f }, { 0f, 0f, 7f, 0f, 0f, 0f }, { 1.5f, 0f, 7f, 0f, 0f, 0f },
        { -1.5f, 0f, 4f, 0f, 0f, 0f }, { 0f, 0f, 4f, 0f, 0f, 0f }, { 1.5f, 0f, 4f, 0f, 0f, 0f }, { -1.5f, 0f, 5.5f, 0f, 0f, 0f }, { 0f, 0f, 5.5f, 0f, 0f, 0f }, { 1.5f, 0f, 5.5f, 0f, 0f, 0f }, { -1.5f, 0f, 7f, 0f, 0f, 0f }, { 0f, 0f, 7f, 0f, 0f, 0f }, { 1.5f, 0f, 7f, 0f, 0f, 0f },
        { -1.5f, 0f, 4f, 0f, 0f, 0f }, { 0f, 0f, 4f, 0f, 0f, 0f }, { 1.5f, 0f, 4f, 0f, 0f, 0f }, { -1.5f, 0f, 5.5f, 0f, 0f, 0f }, { 0f, 0f, 5.5f, 0f, 0f, 0f }, { 1.5f, 0f, 5.5f, 0f, 0f, 0f }, { -1.5f, 0f, 7f, 0f, 0f, 0f }, { 0f, 0f, 7f, 0f, 0f, 0f }, { 1.5f, 0f, 7f, 0f, 0f, 0f },
    };

    private void dcount_dat_set(GameLib app, int idx, int num, int wait = 0)
    {
        // When soubi_kouka_chk(app, idx, 124) gives 0, the character gets flag 67108864 and a
        // KEY_DIR_2 counter with num as both of its values; otherwise neither is set and
        // dam_draw_req is queued for idx with code 14 after wait.
        if (soubi_kouka_chk(app, idx, 124) == 0)
        {
            btl_chr_flg_set(app, idx, 67108864);
            stat_counter_set(app, idx, KEY_DIR_2, num, num);
        }
        else
        {
            dam_draw_req(app, idx, 0, 0, 14, wait);
        }
    }

    void btl_chr_material_load()
    {
    }

    /// <summary>
    /// botの挙動が向かってくる   仲間が動く
    /// </summary>
    void btl_end_fbx_mov(GameLib app)
    {
        // Places each party member whose alpha is non-zero, so fully faded members are not moved
        // by this call: x is its btl_chr_pos_dat x plus 0.21 per unit of btl_chr_pos (a
        // btl_chr_pos of 10 adds 2.1), y is lowered by 60, and z is as stored.
        for (int i = 0; i < app.btl_ply_max; i++)
        {
            if (app.btl_chr_alpha[i] != 0)
            {
                M_postTranslate2(app.scr_hensu[scr_hensu_pos.SCRH_KEY_PLY_NO + i], ((app.btl_chr_pos_dat[i, 0] + (app.btl_chr_pos[i] * 0.21f))), app.btl_chr_pos_dat[i, 1] - 60.0f, app.btl_chr_pos_dat[i, 2]);
            }            
        }
        // Enemies are placed only while btl_short_cut_num is below KEY_DIR_2, each at its grid
        // position from emy_pos_get (btl_chr_area less 5 gives the cell), with the same drop of 60
        // in y and its btl_chr_pos_ofsz added to z. Objects from 9 on hold enemies, matching the
        // mapping the request queues use.
        if (app.btl_short_cut_num < KEY_DIR_2)
        {
            for (int i = app.btl_ply_max; i < app.btl_chr_max; i++)
            {
                M_postTranslate2(9 + i - app.btl_ply_max, emy_pos_get(app, i, app.btl_chr_area[i] - 5, 0), emy_pos_get(app, i, app.btl_chr_area[i] - 5, 1) - 60.0f, emy_pos_get(app, i, app.btl_chr_area[i] - 5, 2) + app.btl_chr_pos_ofsz[i]);
            }
        }
    }
}
