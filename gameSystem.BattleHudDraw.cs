/*
 * Runs the battle screen's effects and draws its command interface. A ten-slot queue holds delayed
 * 2D effect requests: draw_2d_req fills it, and draw_2d_req_draw_sub counts each delay down and
 * hands due entries to efe_particle_set. Effects go into a 200-slot pool of GameObjects, where
 * shared_data.efe_buff_data_efe_no holds -1 for a free slot; efe_control moves each one through
 * its wait, its play time and its end each frame, and draw_req_effect queues the shown ones for
 * drawing. The counters req_efe_idx and shared_data.effect_req_cnt are raised when an effect is
 * requested and lowered by efe_control when it ends. btl_cock_draw draws the command icons, the
 * target windows and the leave prompt for the current btl_pha and registers their touch keys, and
 * btl_moji_disp runs the battle message timer.
 */
using UnityEngine;

public partial class gameSystem
{
    // touch keys of the four left and four right battle commands, after the enemy areas' KEY_DIR_5-13
    private int[][] b_key_tbl = new int[][]{
        new int[]{ KEY_DIR_14, KEY_DIR_15, KEY_DIR_16, KEY_DIR_17 },
        new int[]{ KEY_DIR_18, KEY_DIR_19, KEY_DIR_20, KEY_DIR_21 },
    };
    // name tag pattern of enemy areas 5-13
    private short[] emy_tag_ptn_tbl = new short[]{ 0, 0, 0, 0, 0, 0, 0, 0, 0 };
    // the two buttons of the leave-battle prompt
    private string[] esc_ask_str = new string[]{ "はい", "いいえ" };

    /// <summary>
    /// Queues a 2D effect at screen point (x, y) in the first free of the ten request slots.
    /// Columns are effect number (-1 when free), x, y and delay frames. When every slot is taken,
    /// the request is dropped.
    /// </summary>
    private void draw_2d_req(GameLib app, int efe_no, int x, int y)
    {
        int i;

        // Numbers from 5100 up name a chain in anime_link_tbl. For example, 5103 reads row 3 as
        // (effect, delay) pairs until an even index holds -1, and each pair takes its own slot.
        if (efe_no >= 5100)
        {
            int anime_data_no = efe_no - 5100;

            for (i = 0; anime_link_tbl[anime_data_no][i * 2] != -1; i++)
            {
                efe_no = anime_link_tbl[anime_data_no][i * 2];
                // A negative effect number in the chain is used as its absolute value, so -12
                // queues effect 12. Only -1 itself ends the chain.
                if (efe_no < 0)
                {
                    efe_no *= -1;
                }

                int j;
                for (j = 0; j < 10; j++)
                {
                    if (app.draw_2d_req_efe_tbl[j][0] == -1)
                    {
                        app.draw_2d_req_efe_tbl[j][0] = efe_no; // Resource index
                        app.draw_2d_req_efe_tbl[j][1] = x;
                        app.draw_2d_req_efe_tbl[j][2] = y;
                        app.draw_2d_req_efe_tbl[j][3] = anime_link_tbl[anime_data_no][1 + i * 2]; // Delay frames
                        // Counts each chained entry. efe_control lowers req_efe_idx again when the
                        // effect made from the entry ends.
                        req_efe_idx++;
                        break;
                    }
                }
            }
        }
        else
        {
            // A single effect gets delay 0, so the next draw_2d_req_draw_sub call creates it.
            for (i = 0; i < 10; i++)
            {
                if (app.draw_2d_req_efe_tbl[i][0] == -1)
                {
                    app.draw_2d_req_efe_tbl[i][0] = efe_no;
                    app.draw_2d_req_efe_tbl[i][1] = x;
                    app.draw_2d_req_efe_tbl[i][2] = y;
                    app.draw_2d_req_efe_tbl[i][3] = 0;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Frees all ten request slots and zeroes both request counters. A slot counts as free only
    /// through -1 in column 0.
    /// </summary>
    private void draw_2d_req_init(GameLib app)
    {
        for (int i = 0; i < 10; i++)
        {
            app.draw_2d_req_efe_tbl[i][0] = -1;
            app.draw_2d_req_efe_tbl[i][1] = -1;
            app.draw_2d_req_efe_tbl[i][2] = -1;
            app.draw_2d_req_efe_tbl[i][3] = 0;
        }
        req_efe_idx = 0;
        req_efe_idx2 = 0;
    }

    /// <summary>
    /// Runs the request queue on camera layer 2.
    /// </summary>
    private void draw_2d_req_draw(GameLib app)
    {
        draw_2d_req_draw_sub(app, 2);
    }

    /// <summary>
    /// Runs one frame of the request queue. Due entries become effects on the given layer, and the
    /// others count down.
    /// </summary>
    private void draw_2d_req_draw_sub(GameLib app, int layer)
    {
        int i;
        int keep_cam_layer = cam_layer;

        // efe_particle_set passes cam_layer on to the effect it creates, so cam_layer is switched
        // to the wanted layer for the loop and restored after it.
        cam_layer = layer;

        for (i = 0; i < 10; i++)
        {
            if (app.draw_2d_req_efe_tbl[i][0] != -1)
            {
                // An entry with delay d waits through d calls and is created on call d + 1. For
                // example, delay 3 counts down 3, 2, 1 and is created on the fourth call.
                if (app.draw_2d_req_efe_tbl[i][3] == 0)
                {
                    efe_particle_set(app.draw_2d_req_efe_tbl[i][0], app.draw_2d_req_efe_tbl[i][1], app.draw_2d_req_efe_tbl[i][2], 0.0f, 0.0f, 1.0f, 1.0f, 0.0f, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), "2D");
                    // The slot is freed as soon as the effect exists. From then on the effect pool
                    // tracks it.
                    app.draw_2d_req_efe_tbl[i][0] = -1;
                }
                else
                {
                    app.draw_2d_req_efe_tbl[i][3]--;
                }
            }
        }

        cam_layer = keep_cam_layer;
    }

    // The object of each effect slot; a slot is free while shared_data.efe_buff_data_efe_no holds -1.
    private GameObject[] efe_buff_obj = new GameObject[200];

    /// <summary>
    /// Starts battle effect efe_no at (x, y, z), given in hundredths of a unit, aimed at battle
    /// character tag - 1 (0 for none) and scaled by size, after wait frames; a negative wait is
    /// given in hundredths of KEY_DIR_16 frames. hatudou_pos and target_pos are the points it goes
    /// between. It counts in shared_data.effect_req_cnt until it ends. Returns its slot, or -1.
    /// </summary>
    private int effect_request(int efe_no, int x, int y, int z, int tag, int wait, float size, Vector3 hatudou_pos, Vector3 target_pos)
    {
        // A negative effect number makes no effect and returns -1.
        if (efe_no < 0)
        {
            return -1;
        }
        if (wait < 0)
        {
            // Integer math: a wait of -50 becomes 50 * KEY_DIR_16 / 100, half of KEY_DIR_16
            // frames, rounded down.
            wait = -wait * KEY_DIR_16 / 100;
        }
        // The position is turned from hundredths into units, and size scales both axes. An empty
        // name gives "efe" plus the number, and req false puts the effect under effect_req_cnt
        // rather than req_efe_idx.
        int i = efe_particle_set_sub(efe_no, x / 100f, y / 100f, z / 100f, 0f, wait, size, size, hatudou_pos, target_pos, string.Empty, cam_layer, false);
        if (i != -1)
        {
            // The tag is written after efe_particle_set_sub has zeroed the slot's flag.
            shared_data.efe_buff_data_flg[i] = (short)tag;
            shared_data.effect_req_cnt++;
        }
        return i;
    }

    /// <summary>
    /// Same as effect_request, with the slot number discarded.
    /// </summary>
    private void effect_request2(int efe_no, int x, int y, int z, int tag, int wait, float size, Vector3 hatudou_pos, Vector3 target_pos)
    {
        effect_request(efe_no, x, y, z, tag, wait, size, hatudou_pos, target_pos);
    }

    /// <summary>
    /// Reorders the arguments into efe_particle_set_sub's order and marks the effect as counted in
    /// req_efe_idx.
    /// </summary>
    private void efe_particle_set(int no, float x, float y, float z, float max_time, float scale_x, float scale_y, float start_time, Vector3 from, Vector3 to, string tagname)
    {
        efe_particle_set_sub(no, x, y, z, max_time, start_time, scale_x, scale_y, from, to, tagname, cam_layer, true);
    }

    /// <summary>
    /// Puts effect no (the model "efe/efeNNNN", an empty object when there is none) at (x, y, z)
    /// on camera layer, scaled, named tagname (or "efe" and the number), and shows it after
    /// start_time frames; every caller passes max_time 0, so it runs as long as its animation
    /// clip. req marks an effect its caller counted in req_efe_idx, which drops when it ends.
    /// Returns its slot, or -1 when all 200 are taken.
    /// </summary>
    private int efe_particle_set_sub(int no, float x, float y, float z, float max_time, float start_time, float scale_x, float scale_y, Vector3 from, Vector3 to, string tagname, int layer, bool req)
    {
        // Takes the lowest free slot.
        for (int i = 0; i < 200; i++)
        {
            if (shared_data.efe_buff_data_efe_no[i] == -1)
            {
                // The number is padded to four digits, so effect 12 loads "efe/efe0012".
                string name = string.Format("efe/efe{0:D4}", no);
                // When an asset bundle is loaded, the prefab comes from it. Otherwise it comes
                // from Resources.
                GameObject res = (GSYS.assetBundleResources != null) ? GSYS.assetBundleResources.LoadAsset(GSYS.getFileNameAssetBundleResources(name) + ".prefab") as GameObject : Resources.Load(name) as GameObject;
                // An empty object has no Animation, so efe_control ends it on its first shown
                // frame but does not destroy it.
                GameObject efe = (res != null) ? UnityEngine.Object.Instantiate(res) : new GameObject();
                efe.name = (tagname != string.Empty) ? tagname : "efe" + no;
                efe.transform.position = new Vector3(x, y, z);
                efe.transform.localScale = new Vector3(scale_x, scale_y, 1f);
                efe.layer = layer;
                // An effect with a wait starts hidden, and efe_control shows it when the wait runs
                // out.
                efe.SetActive(start_time <= 0f);
                efe_buff_obj[i] = efe;
                shared_data.efe_buff_data_efe_no[i] = (short)no;
                shared_data.efe_buff_data_flg[i] = 0;
                // The wait is truncated to a whole number of frames. After the effect is shown,
                // this same field counts down below 0 to measure how long it has played.
                gameLibWork.efe_buff_data_mk_wait[i] = (short)start_time;
                gameLibWork.efe_buff_data_end_flg[i] = 0;
                // Mode 1 tells efe_control to lower req_efe_idx at the end, and mode 0 tells it to
                // lower effect_req_cnt.
                gameLibWork.efe_buff_data_mode[i] = (sbyte)(req ? 1 : 0);
                gameLibWork.efe_buff_hatudou_pos[i] = from;
                gameLibWork.efe_buff_target_pos[i] = to;
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Runs the effects one frame. A waiting effect shows when its wait is over. A shown one ends
    /// once its animation clip has played (at once when it has none) and leaves the count it was
    /// held in; one with a clip is then removed, one without (a looping particle) stays until its
    /// owner or efe_all_reset removes it. A slot whose object is gone is freed.
    /// </summary>
    private void efe_control()
    {
        // Ends are flagged only once per effect, and only here are objects destroyed, apart from
        // efe_all_reset.
        GameLib app = gameLibWork;
        for (int i = 0; i < 200; i++)
        {
            GameObject efe = efe_buff_obj[i];
            // Free slots are skipped, and so are ended effects whose object still exists, which
            // keeps looping particles alive. A slot whose object was destroyed elsewhere falls
            // through and is freed below.
            if (shared_data.efe_buff_data_efe_no[i] == -1 || (efe != null && app.efe_buff_data_end_flg[i] != 0))
            {
                continue;
            }
            Animation anim = (efe != null) ? efe.GetComponent<Animation>() : null;
            // The clip length is taken in frames: a 0.5 s clip at game_fps 60 gives 30. The value
            // -1 means no clip.
            float len = (anim != null && anim.clip != null) ? anim.clip.length * game_fps : -1f;
            if (efe != null && app.efe_buff_data_mk_wait[i] > 0)
            {
                app.efe_buff_data_mk_wait[i]--;
                // The object turns active on the frame the wait reaches 0.
                efe.SetActive(app.efe_buff_data_mk_wait[i] == 0);
                continue;
            }
            // After it is shown, the wait field goes 0, -1, -2 and so on. With len 30, the effect
            // plays frames 0 to 29 and ends on the next pass, once -(-30) < 30 fails.
            if (efe != null && -app.efe_buff_data_mk_wait[i] < len)
            {
                app.efe_buff_data_mk_wait[i]--;
                continue;
            }
            // The counter chosen by mode is lowered once, and never below 0.
            if (app.efe_buff_data_end_flg[i] == 0)
            {
                app.efe_buff_data_end_flg[i] = 1;
                if (app.efe_buff_data_mode[i] != 0)
                {
                    if (req_efe_idx > 0)
                    {
                        req_efe_idx--;
                    }
                }
                else if (shared_data.effect_req_cnt > 0)
                {
                    shared_data.effect_req_cnt--;
                }
            }
            // Only effects with a clip, or slots whose object is gone, are destroyed and freed
            // here.
            if (efe == null || len >= 0f)
            {
                if (efe != null)
                {
                    UnityEngine.Object.Destroy(efe);
                }
                efe_buff_obj[i] = null;
                shared_data.efe_buff_data_efe_no[i] = -1;
            }
        }
    }

    // Puts up to max of the shown effects on camera layer into this frame's 3D draw order.
    private void draw_req_effect(int layer, int max)
    {
        // Walks from the lowest slot and stops after max effects, so later slots are left out when
        // more are shown.
        for (int i = 0; i < 200 && max > 0; i++)
        {
            if (efe_buff_obj[i] != null && efe_buff_obj[i].activeSelf && efe_buff_obj[i].layer == layer)
            {
                g3d_req(efe_buff_obj[i], layer, -1);
                max--;
            }
        }
    }

    // Removes every effect and frees its slot; every caller passes 0, 0.
    private void efe_all_reset(int mode, int flg)
    {
        for (int i = 0; i < 200; i++)
        {
            if (efe_buff_obj[i] != null)
            {
                UnityEngine.Object.Destroy(efe_buff_obj[i]);
            }
            efe_buff_obj[i] = null;
            shared_data.efe_buff_data_efe_no[i] = -1;
        }
        // Only effect_req_cnt is zeroed here, and draw_2d_req_init zeroes req_efe_idx. The end
        // flags and waits of freed slots are reset when efe_particle_set_sub reuses a slot.
        shared_data.effect_req_cnt = 0;
    }

    private void effect_work_init()
    {
        // Starts the battle with an empty effect pool.
        efe_all_reset(0, 0);
    }

    /// <summary>
    /// Builds semi_auto_msg, the text of the command planned for party slot idx. scr_hensu[269 +
    /// idx] gives the character, scr_hensu[984 + it] the command kind, and scr_hensu[992 + it] the
    /// item or skill number. A kind not handled below leaves the text empty.
    /// </summary>
    private void semi_auto_msg_get(GameLib app, int idx)
    {
        int i;
        int chk_idx = app.scr_hensu[269 + idx];

        app.semi_auto_msg = string.Empty;

        if (app.scr_hensu[984 + chk_idx] == 0)
        {
            app.semi_auto_msg += "通常攻撃";
        }
        else if (app.scr_hensu[984 + chk_idx] == 2)
        {
            app.semi_auto_msg += "防御";
        }
        else if (app.scr_hensu[984 + chk_idx] == 5)
        {
            app.semi_auto_msg += "逃走";
        }
        else
        {
            if (app.scr_hensu[984 + chk_idx] == 3)
            {
                // Rebuilds have_item_list from items 0-99 that are held and have bit 128 set in
                // item_dat_tbl column 0. The planned item is then looked up in that list.
                app.have_item_list_max = 0;
                for (i = 0; i < 100; i++)
                {
                    if (item_get(app, i) > 0 && (item_dat_tbl[i][0] & 128) != 0)
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)i;
                    }
                }
                i = have_item_list_idx_get(app, app.scr_hensu[992 + chk_idx]);
                if (i != -1)
                {
                    app.semi_auto_msg += item_nam_tbl[app.scr_hensu[992 + chk_idx]];
                }
                else
                {
                    // An item that is not in the list is shown by the generic word, not by its
                    // name.
                    app.semi_auto_msg += "アイテム";
                }
            }
            else if (app.scr_hensu[984 + chk_idx] == 1)
            {
                bool dummy_flg = false;

                // Skill numbers below 156 are named only when the skill can be used right now.
                // Otherwise the category word below is shown.
                if (app.scr_hensu[992 + chk_idx] < 156)
                {
                    use_skill_list_set(app, -1, chk_idx, 4);
                    i = have_item_list_idx_get(app, app.scr_hensu[992 + chk_idx]);
                    if (i != -1)
                    {
                        // Column 8 of skill_data_tbl decides two cases that hide the name. With
                        // KEY_DIR_11, the name is hidden when living_chr_get plus jyogai_chk for
                        // side 0 equals btl_ply_max. With KEY_ALL_WORK_IDX, it is hidden while
                        // btl_esc_flg is false.
                        if (skill_data_tbl[app.have_item_list[i]][8] == KEY_DIR_11 && living_chr_get(app, 0) + jyogai_chk(app, 0) == app.btl_ply_max)
                        {
                            dummy_flg = true;
                        }
                        else if (skill_data_tbl[app.have_item_list[i]][8] == KEY_ALL_WORK_IDX && app.btl_esc_flg == false)
                        {
                            dummy_flg = true;
                        }
                        else
                        {
                            int tegusu = get_btl_chr_sp_write(app, idx);
                            // btl_com_dat is overwritten here, before skill_use_chk, so a draw of
                            // this text also changes the current command data.
                            app.btl_com_dat = btl_com_dat_get(app, app.have_item_list[i]);
                            if (skill_use_chk(app, chk_idx, app.have_item_list[i], tegusu, 1) == 0)
                            {
                                app.semi_auto_msg += skill_name_tbl[app.scr_hensu[992 + chk_idx]];
                            }
                            else
                            {
                                dummy_flg = true;
                            }
                        }
                    }
                    else
                    {
                        dummy_flg = true;
                    }

                    if (dummy_flg)
                    {
                        // Numbers below 78 get the first category word, and 78 to 155 get the
                        // second.
                        if (app.scr_hensu[992 + chk_idx] < 78)
                        {
                            app.semi_auto_msg += "魔法スキル";
                        }
                        else
                        {
                            app.semi_auto_msg += "物理スキル";
                        }
                    }
                }
                else
                {
                    // Skill numbers from 156 up show their own name only while scr_hensu[393]
                    // equals scr_hensu[762]. Otherwise they show a fixed word.
                    if (app.scr_hensu[393] == app.scr_hensu[762])
                    {
                        app.semi_auto_msg += skill_name_tbl[app.scr_hensu[992 + chk_idx]];
                    }
                    else
                    {
                        app.semi_auto_msg += "ブレイブアーツ";
                    }
                }
            }
        }
    }

    // The command in slot idx of the two command columns (commands 0 to 3 on the left, 4 to 7 on
    // the right): mode 0 counts idx in the column the cursor is in (btl_com_pha), mode 1 over both
    // columns, mode 2 in the right column.
    private int get_btl_idx_to_com(GameLib app, int idx, int mode)
    {
        if (mode == 0)
        {
            // With btl_com_pha 1, slot 2 gives command 6, and get_btl_com_to_idx(6, 0) gives slot
            // 2 back.
            return app.btl_com_pha * 4 + idx;
        }
        return (mode == 2) ? 4 + idx : idx;
    }

    // The slot of command com, the inverse of get_btl_idx_to_com for the same mode.
    private int get_btl_com_to_idx(GameLib app, int com, int mode)
    {
        if (mode == 0)
        {
            return com - app.btl_com_pha * 4;
        }
        return (mode == 2) ? com - 4 : com;
    }

    /// <summary>
    /// Draws the battle command interface for the current btl_pha while the battle is not on auto,
    /// then the auto button. Each drawn button that can be used registers its touch key through
    /// sys_key_req.
    /// </summary>
    private void btl_cock_draw(GameLib app)
    {
        int i, x, y, color_wk, ptn_idx;
        int off_x = 0;
        int slide_x = 0;
        int width;
        int height;
        int btl_idx;
        int sub_font_col;
        int x_plus;
        int disp_req_cnt;
        int btn_off_x;
        int sub_disp_req_x;
        int menu_idx;

        // Four groups of five values per column, row 0 for the left column and row 1 for the
        // right. In a group, value 0 is only compared to pick a greying rule, values 1 and 2 are
        // the button's x and y, and values 3 and 4 are offsets added to the picture only.
        int[][] keep_cock_pos_tbl = {
            new int[] { 503, 876, 184, 0, 0, 467, 876, 264, 0, 0, 472, 876, 344, 0, 0, 502, 856, 424, 0, 0 },
            new int[] { 505, KEY_DIR_2, 186, 0, 0, 504, KEY_DIR_2, 266, 0, 0, 0, KEY_DIR_2, 346, 0, 0, 0, KEY_DIR_2, 426, 0, 0 }
        };
        // Picture numbers of the left commands 0-3 and the right commands 4-7. The right row is
        // read with command - 4.
        int[][] ico_tbl = {
            new int[] { 577, 578, 579, 580 },
            new int[] { 582, 581, 584, 583 }
        };

        // Bit 2048 of cptDrw hides the whole interface.
        if ((app.cptDrw & 2048) != 0)
        {
            return;
        }

        // wait_disp_flg 1 greys every command and holds back their touch keys. It drops to 0 only
        // under these conditions: manual input, phase 2, no combo, no start movement, a
        // non-berserk actor that is a party member (index below btl_ply_max) with flag bit 4
        // clear, and no trans_chg.
        int wait_disp_flg = 1;
        if (app.btl_auto_flg == false && app.btl_pha == 2 && app.bcombo_ply_flg == false && app.btl_start_mov == false && berserker_chk(app, app.btl_act_que_tbl[0]) == 0)
        {
            if (app.btl_act_que_tbl[0] < app.btl_ply_max)
            {
                if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) == 0 && app.trans_chg_flg == false)
                {
                    wait_disp_flg = 0;
                }
            }
        }

        if (app.btl_auto_flg == false)
        {
            if (app.btl_fusion_act_flg == 0 || app.btl_fusion_act_flg == 2)
            {
                if (app.btl_pha == 2 && app.bcombo_ply_flg == false && app.btl_start_mov == false)
                {
                    set_font_type2(KEY_DIR_16);

                    if (berserker_chk(app, app.btl_act_que_tbl[0]) == 0)
                    {
                        if (app.btl_act_que_tbl[0] < app.btl_ply_max && (app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) == 0 && app.trans_chg_flg == false)
                        {
                            setFont(0, KEY_DIR_4);
                            // The text box grows by the text width over 100. A width of 130 adds
                            // 30 to the first gradient and moves the second one from x 132 to 162.
                            int semi_width = str_getWidth(app.semi_auto_msg);
                            if (semi_width < 100)
                            {
                                semi_width = 0;
                            }
                            else
                            {
                                semi_width -= 100;
                            }

                            fillRectGradationRGB(KEY_DIR_MENU, 460, 86 + semi_width, KEY_DIR_10, 0, 0, 70, 70, 1);
                            fillRectGradationRGB(132 + semi_width, 460, 80, KEY_DIR_10, 0, 0, 70, 0, 1);

                            __setColor(app, 16777215);
                            // Centres the text in the bar of height KEY_DIR_10.
                            _drawString(app.semi_auto_msg, 80, 460 + (KEY_DIR_10 - font_size) / 2);

                            setFont(0, KEY_DIR_10);

                            // Draw PTN 380 back
                            draw_ptn_sub2f(app, 380, keep_cock_pos_tbl[0][1] - 10 + 2, keep_cock_pos_tbl[0][2] - 72 + 2,
                                84f / get_ptn_width(app, 380), 62f / get_ptn_height(app, 380), 0, 100, 100, 0, 0, 0, 0, 0, 0);
                            // Draw menu face image
                            draw_ptn_sub2(app, menu_face_tbl[3, app.scr_hensu[269 + app.btl_act_que_tbl[0]]], keep_cock_pos_tbl[0][1] - 10, keep_cock_pos_tbl[0][2] - 72, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);

                            setHutiColor(app, 0);

                            // Left column. off_x is the last SprReqSub value: 100 normally, 50 for
                            // a greyed command.
                            for (i = 0; i < 4; i++)
                            {
                                off_x = 100;
                                disp_req_cnt = i * 5;
                                sub_disp_req_x = i * 5;

                                // Flag 0x40000000 greys every left command except the ones whose
                                // group starts with 502 or 504. Group 472 is greyed by three
                                // things: scr_flg[142] 1 with scr_hensu[KEY_DIR_4] * 3 +
                                // scr_hensu[KEY_DIR_5] equal to 5, status bit 0x8000, or
                                // kanden_skill_cancel. Group 467 is greyed while scr_flg[76] is
                                // set.
                                if (keep_cock_pos_tbl[0][sub_disp_req_x] != 502 && keep_cock_pos_tbl[0][sub_disp_req_x] != 504 && (app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 0x40000000) != 0)
                                {
                                    off_x = 50;
                                }
                                else if (keep_cock_pos_tbl[0][sub_disp_req_x] == 472 && app.scr_flg[142] == 1 && (app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5]) == 5)
                                {
                                    off_x = 50;
                                }
                                else if (keep_cock_pos_tbl[0][sub_disp_req_x] == 472 && ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & 0x8000) != 0 || app.kanden_skill_cancel != 0))
                                {
                                    off_x = 50;
                                }
                                else if (keep_cock_pos_tbl[0][sub_disp_req_x] == 467 && app.scr_flg[76] != 0)
                                {
                                    off_x = 50;
                                }

                                __setColor(app, 16777215);
                                if (wait_disp_flg != 0)
                                {
                                    off_x = 50;
                                    __setColor(app, 9737364);
                                }

                                // The cursor button is highlighted when selBtlBk is i and the
                                // cursor is in the left column. When sys_save[KEY_DIR_17] is 0 or
                                // taihou_enable_flg is 0, it is drawn in yellow with the
                                // icade_col_par_get percentage.
                                if (app.selBtlBk == i && app.btl_com_pha == 0)
                                {
                                    x = 0;
                                    btl_idx = KEY_DIR_2;
                                    __setColor(app, 16777215);
                                    color_wk = 100;

                                    if (app.sys_save[KEY_DIR_17] == 0 || app.taihou_enable_flg == 0)
                                    {
                                        color_wk = icade_col_par_get();
                                        x = 0;
                                        btl_idx |= 0x4000;
                                        __setColor(app, 16776960);
                                    }

                                    if (off_x == 50)
                                    {
                                        __setColor(app, 9737364);
                                        if (wait_disp_flg != 0)
                                        {
                                            x = 0;
                                            btl_idx = KEY_DIR_2;
                                        }
                                        else if (app.sys_save[KEY_DIR_17] != 0)
                                        {
                                            // off_x is scaled by color_wk only when
                                            // sys_save[KEY_DIR_17] is set. For example, a greyed
                                            // 50 with color_wk 60 becomes 30, and an active 100
                                            // with color_wk 100 stays 100.
                                            off_x = off_x * color_wk / 100;
                                        }
                                    }
                                    else if (app.sys_save[KEY_DIR_17] != 0)
                                    {
                                        off_x = off_x * color_wk / 100;
                                    }

                                    // With btl_com_pha 0, mode 0 and mode 1 both give i here.
                                    menu_idx = get_btl_idx_to_com(app, i, 0);
                                    color_wk = ico_tbl[0][menu_idx];
                                    // slide_x stays 0 in this method, so the picture sits at the
                                    // group's x and y plus its offsets.
                                    SprReqSub(shared_data.all_img[app.all_idx[color_wk]],
                                        keep_cock_pos_tbl[0][sub_disp_req_x + 1] + slide_x + keep_cock_pos_tbl[0][sub_disp_req_x + 3],
                                        keep_cock_pos_tbl[0][sub_disp_req_x + 2] + keep_cock_pos_tbl[0][sub_disp_req_x + 4],
                                        app.all_ptn[color_wk * 4], app.all_ptn[color_wk * 4 + 1], app.all_ptn[color_wk * 4 + 2], app.all_ptn[color_wk * 4 + 3],
                                        0, 0, 100, 100, 0, -1, 0, 100, off_x);
                                }
                                else
                                {
                                    menu_idx = get_btl_idx_to_com(app, i, 1);
                                    color_wk = ico_tbl[0][menu_idx];
                                    if (off_x == 50)
                                    {
                                        __setColor(app, 9737364);
                                    }
                                    SprReqSub(shared_data.all_img[app.all_idx[color_wk]],
                                        keep_cock_pos_tbl[0][sub_disp_req_x + 1] + slide_x + keep_cock_pos_tbl[0][sub_disp_req_x + 3],
                                        keep_cock_pos_tbl[0][sub_disp_req_x + 2] + keep_cock_pos_tbl[0][sub_disp_req_x + 4],
                                        app.all_ptn[color_wk * 4], app.all_ptn[color_wk * 4 + 1], app.all_ptn[color_wk * 4 + 2], app.all_ptn[color_wk * 4 + 3],
                                        0, 0, 100, 100, 0, -1, 0, 100, off_x);
                                }

                                if (wait_disp_flg == 0)
                                {
                                    // The touch key covers the picture's size at the group's x and
                                    // y, without the offsets.
                                    sys_key_req(b_key_tbl[0][i], keep_cock_pos_tbl[0][disp_req_cnt + 1] + slide_x, keep_cock_pos_tbl[0][disp_req_cnt + 2],
                                           get_ptn_width(app, color_wk), get_ptn_height(app, color_wk), 1, 2);
                                }
                            }

                            for (i = 0; i < 4; i++)
                            {
                                disp_req_cnt = i * 5;

                                // The right-column slot for command 5 (i = 1) is skipped unless
                                // btl_esc_flg is set or scr_flg[142] is 2. Skipping it leaves out
                                // both its picture and its touch key.
                                if (app.btl_esc_flg || get_btl_idx_to_com(app, i, 2) != 5 || app.scr_flg[142] == 2)
                                {
                                    off_x = 100;
                                    // In the right column, flag 0x40000000 spares groups 504 and
                                    // 505.
                                    if (keep_cock_pos_tbl[1][disp_req_cnt] != 504 && keep_cock_pos_tbl[1][disp_req_cnt] != 505)
                                    {
                                        if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 0x40000000) != 0)
                                        {
                                            off_x = 50;
                                        }
                                    }

                                    __setColor(app, 16777215);
                                    if (wait_disp_flg != 0)
                                    {
                                        off_x = 50;
                                        __setColor(app, 9737364);
                                    }

                                    x_plus = 0;
                                    // width is the draw scale in percent. Below 100, the picture
                                    // is moved to stay centred. A picture 80 wide at 50% moves
                                    // right by (80 - 40) / 2 = 20, and height gives the same shift
                                    // downward.
                                    width = 100;
                                    sub_font_col = 0;
                                    height = 0;

                                    if (app.selBtlBk == i && app.btl_com_pha == 1)
                                    {
                                        x = 0;
                                        btl_idx = KEY_DIR_2;
                                        __setColor(app, 16777215);
                                        color_wk = 100;

                                        if (app.sys_save[KEY_DIR_17] == 0 || app.taihou_enable_flg == 0)
                                        {
                                            color_wk = icade_col_par_get();
                                            x = 0;
                                            btl_idx |= 0x4000;
                                            __setColor(app, 16776960);
                                        }

                                        if (off_x == 50)
                                        {
                                            __setColor(app, 9737364);
                                            if (wait_disp_flg != 0)
                                            {
                                                x = 0;
                                                btl_idx = KEY_DIR_2;
                                            }
                                            else if (app.sys_save[KEY_DIR_17] != 0)
                                            {
                                                off_x = off_x * color_wk / 100;
                                            }
                                        }
                                        else if (app.sys_save[KEY_DIR_17] != 0)
                                        {
                                            off_x = off_x * color_wk / 100;
                                        }

                                        // With btl_com_pha 1, mode 0 gives 4 + i, so menu_idx - 4
                                        // is i.
                                        menu_idx = get_btl_idx_to_com(app, i, 0);
                                        if (width != 100)
                                        {
                                            btn_off_x = get_ptn_width(app, ico_tbl[1][menu_idx - 4]);
                                            color_wk = get_ptn_height(app, ico_tbl[1][menu_idx - 4]);
                                            sub_font_col = (btn_off_x - btn_off_x * width / 100) / 2;
                                            height = (color_wk - color_wk * width / 100) / 2;
                                        }
                                        color_wk = ico_tbl[1][menu_idx - 4];
                                        if (color_wk == 584)
                                        {
                                            // sys_save[152] chooses one of the pictures that
                                            // follow 584; a value of 1 draws 585.
                                            color_wk = 584 + app.sys_save[152];
                                        }

                                        ptn_idx = keep_cock_pos_tbl[1][disp_req_cnt + 2] + height;
                                        SprReqSub(shared_data.all_img[app.all_idx[color_wk]],
                                            keep_cock_pos_tbl[1][disp_req_cnt + 1] - slide_x + x_plus + sub_font_col + keep_cock_pos_tbl[1][disp_req_cnt + 3],
                                            ptn_idx, app.all_ptn[color_wk * 4], app.all_ptn[color_wk * 4 + 1], app.all_ptn[color_wk * 4 + 2], app.all_ptn[color_wk * 4 + 3],
                                            0, 0, width, width, 0, -1, 0, 100, off_x);
                                    }
                                    else
                                    {
                                        // Mode 1 with i + 4 gives the same command 4 + i as the
                                        // cursor branch.
                                        menu_idx = get_btl_idx_to_com(app, i + 4, 1);
                                        if (off_x == 50)
                                        {
                                            __setColor(app, 9737364);
                                        }

                                        if (width != 100)
                                        {
                                            btn_off_x = get_ptn_width(app, ico_tbl[1][menu_idx - 4]);
                                            color_wk = get_ptn_height(app, ico_tbl[1][menu_idx - 4]);
                                            sub_font_col = (btn_off_x - btn_off_x * width / 100) / 2;
                                            height = (color_wk - color_wk * width / 100) / 2;
                                        }
                                        color_wk = ico_tbl[1][menu_idx - 4];
                                        if (color_wk == 584)
                                        {
                                            color_wk = 584 + app.sys_save[152];
                                        }

                                        ptn_idx = keep_cock_pos_tbl[1][disp_req_cnt + 2] + height;
                                        SprReqSub(shared_data.all_img[app.all_idx[color_wk]],
                                            keep_cock_pos_tbl[1][disp_req_cnt + 1] - slide_x + x_plus + sub_font_col + keep_cock_pos_tbl[1][disp_req_cnt + 3],
                                            ptn_idx, app.all_ptn[color_wk * 4], app.all_ptn[color_wk * 4 + 1], app.all_ptn[color_wk * 4 + 2], app.all_ptn[color_wk * 4 + 3],
                                            0, 0, width, width, 0, -1, 0, 100, off_x);
                                    }

                                    if (wait_disp_flg == 0)
                                    {
                                        sys_key_req(b_key_tbl[1][i], keep_cock_pos_tbl[1][disp_req_cnt + 1] - slide_x, keep_cock_pos_tbl[1][disp_req_cnt + 2],
                                            get_ptn_width(app, color_wk), get_ptn_height(app, color_wk), 1, 2);
                                    }
                                }
                            }

                            if (fusion_skill_set_max(app) > 1)
                            {
                                // The gauge is read out of 1000. At 1000 or more, the colour
                                // alternates while sysTim % KEY_DIR_6 is below 10, which makes the
                                // gauge blink.
                                if (app.scr_hensu[279] >= 1000)
                                {
                                    if (app.sysTim % KEY_DIR_6 < 10)
                                    {
                                        color_wk = -1291845633;
                                    }
                                    else
                                    {
                                        color_wk = -1291911168;
                                    }
                                }
                                else
                                {
                                    color_wk = -1291911168;
                                }

                                // A value of 500 fills 69 of the 138 pixels. Any non-zero value
                                // that rounds to 0 is drawn 1 wide.
                                width = (int)(138f * (app.scr_hensu[279] / 1000f));
                                if (app.scr_hensu[279] > 0 && width == 0)
                                {
                                    width = 1;
                                }
                                fillRectRGB(636, 596, width, KEY_DIR_10, color_wk, 0, 1);

                                draw_ptn(app, 590, 607, 488);

                                // The percent is truncated: 999 shows 99, and 5 (0.5%) is raised
                                // to 1.
                                width = (int)((app.scr_hensu[279] / 1000f) * 100f);
                                if (app.scr_hensu[279] > 0 && width == 0)
                                {
                                    width = 1;
                                }
                                setFont(0, KEY_DIR_6);
                                __setColor(app, 16777215);
                                draw_kazu_str_sub(app, width, 1, 812, 596, 0, 8, 10);
                                drawString_sub(app, "%", 824, 596, 8);
                                setFont(0, KEY_DIR_10);

                                if (fusion_use_chk(app) != 0)
                                {
                                    // The fusion button and its key KEY_DIR_10 appear only while
                                    // fusion_use_chk allows it.
                                    draw_ptn(app, 587, 766, 496);
                                    sys_key_req(KEY_DIR_10, 766, 496, get_ptn_width(app, 587), get_ptn_height(app, 587), 1, 2);
                                }
                            }
                        }

                        // btl_menu_move_time moves one step per frame between 0 and 3. It counts
                        // up while btl_menu_move_set_flg is set and down otherwise.
                        if (app.btl_menu_move_set_flg == false)
                        {
                            if (app.btl_menu_move_time != 0)
                            {
                                app.btl_menu_move_time--;
                            }
                        }
                        else
                        {
                            if (app.btl_menu_move_time < 3)
                            {
                                app.btl_menu_move_time++;
                            }
                        }
                    }
                    else
                    {
                        if (berserker_chk(app, app.btl_act_que_tbl[0]) != 0)
                        {
                            // A berserk actor snaps the menu movement back to 0.
                            app.btl_menu_move_time = 0;
                        }
                    }

                    set_font_type2(KEY_DIR_10);
                }
                else if (app.btl_pha == KEY_DIR_MOVE)
                {
                    string[] time_str = new string[2];
                    time_str[0] = "戦闘から離脱しますか？";
                    time_str[1] = string.Empty;

                    set_font_type2(KEY_DIR_10);
                    // The leave prompt uses the two buttons in esc_ask_str, with (genFlg + 1) & 1
                    // passed as the choice.
                    sel_window_draw(app, 146, 140, time_str, esc_ask_str, 2, (app.genFlg + 1) & 1, KEY_DIR_5, 1, 0);
                }
                else if (app.btl_pha == 6)
                {
                    // Phase 6 is the ally target list, with one window per party member stacked
                    // 100 apart from 142. In this loop y holds the fixed 818 passed first, and x
                    // holds the row position.
                    fillRectRGB(806, 138, 140, 394, -1307504342, 0, 1);
                    window_draw(app, 798, 130, 156, 410, 4, 11, 100);
                    int ab = app.skillIdxSta;
                    setFont(0, KEY_DIR_6);
                    int aa_loop = 0;
                    while (aa_loop < app.btl_ply_max)
                    {
                        off_x = 100;
                        color_wk = aa_loop;

                        // The greying rules depend on what is being used. Items with effect
                        // KEY_DIR_31 or 79 grey members with flag 0x80000. Items with effect
                        // KEY_DIR_19 or KEY_DIR_20, and skills whose column 8 is KEY_DIR_11, grey
                        // members with HP above 0 or that flag.
                        if (app.btl_com_dat == 3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_31 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 79))
                        {
                            if ((app.btl_chr_flg[color_wk] & 0x80000) != 0)
                            {
                                off_x = 50;
                            }
                        }
                        else if (app.btl_com_dat == 3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_19 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_20))
                        {
                            if (app.btl_chr_hp[color_wk] > 0 || (app.btl_chr_flg[color_wk] & 0x80000) != 0)
                            {
                                off_x = 50;
                            }
                        }
                        else if (app.btl_com_dat != 3 && skill_data_tbl[ab][8] == KEY_DIR_11)
                        {
                            if (app.btl_chr_hp[color_wk] > 0 || (app.btl_chr_flg[color_wk] & 0x80000) != 0)
                            {
                                off_x = 50;
                            }
                        }
                        else
                        {
                            // Other skills grey members at 0 HP unless column 8 is 95. When column
                            // 11 is -106, they also grey the actor itself.
                            if (app.btl_chr_hp[color_wk] <= 0 && skill_data_tbl[ab][8] != 95)
                            {
                                off_x = 50;
                            }
                            else if (skill_data_tbl[ab][11] == -106 && color_wk == app.btl_act_que_tbl[0])
                            {
                                off_x = 50;
                            }
                        }

                        y = 818;
                        x = 142 + aa_loop * 100;
                        // A member already chosen by target_set_chk gets window style 16400, but
                        // only when it is not greyed.
                        if (off_x == 100 && target_set_chk(app, color_wk) != 0)
                        {
                            window_draw(app, y, x, 116, 86, 16400, 0, 100);
                        }
                        else
                        {
                            window_draw(app, y, x, 116, 86, KEY_DIR_2, 0, off_x);
                        }

                        // Centres the face in the 116 x 86 window. A 96-wide face sits 10 from the
                        // left edge.
                        sub_font_col = (116 - get_ptn_width(app, menu_face_tbl[4, app.scr_hensu[269 + aa_loop]])) / 2;
                        height = (86 - get_ptn_height(app, menu_face_tbl[4, app.scr_hensu[269 + aa_loop]])) / 2;
                        draw_ptn_sub2(app, menu_face_tbl[4, app.scr_hensu[269 + aa_loop]], y + sub_font_col, x + height + 1, 100, 100, 0, 100, off_x, 0, 0, 0, 0, 0, 0);

                        if (off_x == 100)
                        {
                            // Member n gets touch key 14 + n, and only when it is not greyed.
                            sys_key_req(14 + color_wk, y, x, 116, 86, 1, 2);
                        }

                        aa_loop++;
                    }
                    setFont(0, KEY_DIR_10);
                }
                else if (app.btl_pha == 7)
                {
                    // Phase 7 is the enemy target grid of the four areas in b_chk_area. It holds
                    // live enemies and greyed empty places.
                    int idx_skill = app.skillIdxSta;
                    fillRectRGB(656, 338, 290, 194, -1307504342, 0, 1);
                    window_draw(app, 648, 330, 306, 210, 4, 11, 100);
                    setFont(0, KEY_DIR_6);
                    int a = 0;
                    while (a < 4)
                    {
                        color_wk = area_emy_idx_get(app, b_chk_area[a]);

                        if (color_wk != -1 && app.btl_chr_hp[color_wk] > 0)
                        {
                            off_x = 100;
                            width = 100;

                            // When the command is not 1 and skill column 3 is non-zero, the areas
                            // fill down the columns: a = 0..3 lands at (818,344), (818,444),
                            // (668,344), (668,444). Otherwise they fill along the rows from the
                            // bottom right: (818,444), (668,444), (818,344), (668,344).
                            if (app.btl_com_dat != 1 && skill_data_tbl[idx_skill][3] != 0)
                            {
                                x = 818 - (a / 2) * 150;
                                y = 344 + (a % 2) * 100;
                            }
                            else
                            {
                                x = 818 - (a % 2) * 150;
                                y = 444 - (a / 2) * 100;
                            }

                            sub_font_col = 86;

                            if (off_x == 100 && target_set_chk(app, color_wk) != 0)
                            {
                                window_draw(app, x, y, 116, 86, 16400, 0, 100);
                            }
                            else
                            {
                                window_draw(app, x, y, 116, 86, KEY_DIR_2, 0, 100);
                            }

                            if (off_x == 100)
                            {
                                // An area's key is KEY_DIR_5 plus the area's offset from 5, so
                                // area 7 uses KEY_DIR_5 + 2. Only areas with a living enemy get a
                                // key.
                                sys_key_req(KEY_DIR_5 + (b_chk_area[a] - 5), x, y, 116, sub_font_col, 1, 2);
                            }
                        }
                        else
                        {
                            if (app.btl_com_dat != 1 && skill_data_tbl[idx_skill][3] != 0)
                            {
                                x = 818 - (a / 2) * 150;
                                y = 344 + (a % 2) * 100;
                            }
                            else
                            {
                                x = 818 - (a % 2) * 150;
                                y = 444 - (a / 2) * 100;
                            }

                            off_x = 50;
                            window_draw(app, x, y, 116, 86, KEY_DIR_2, SYS_KEY_BUTTON_ON, 100);
                        }

                        // emy_tag_ptn_tbl is indexed by area - 5, so it has places only for areas
                        // 5-13.
                        draw_ptn_sub2(app, emy_tag_ptn_tbl[b_chk_area[a] - 5], x + KEY_DIR_24, y + KEY_DIR_6, 100, 100, 0, 100, off_x, 0, 0, 0, 0, 0, 0);
                        a++;
                    }
                    setFont(0, KEY_DIR_10);
                }

                // The pre-action checks are cleared while the actor is not a party member, or
                // while the phase is none of 2, 6, 7 and KEY_DIR_MOVE.
                if (app.btl_act_que_tbl[0] >= app.btl_ply_max || (app.btl_pha != 2 && app.btl_pha != 7 && app.btl_pha != 6 && app.btl_pha != KEY_DIR_MOVE))
                {
                    for (i = 0; i < app.pre_action_chk_tbl.Length; i++)
                    {
                        app.pre_action_chk_tbl[i] = 0;
                    }
                }
            }
        }

        // The auto button (picture 621, key KEY_DIR_4) shows only when btl_auto_flg_keep is set
        // and either the battle is on auto or btl_moji_flg bit 131072 is set.
        if (app.btl_auto_flg || ((app.btl_moji_flg & 131072) != 0))
        {
            if (app.btl_auto_flg_keep)
            {
                set_font_type2(KEY_DIR_16);
                SprReqSub(shared_data.all_img[app.all_idx[621]], KEY_DIR_2, 346,
                    app.all_ptn[621 * 4 + 0], app.all_ptn[621 * 4 + 1], app.all_ptn[621 * 4 + 2], app.all_ptn[621 * 4 + 3],
                    0, 0, 100, 100, 0, -1, 0, 100, icade_col_par_get());
                sys_key_req(KEY_DIR_4, KEY_DIR_2, 346, get_ptn_width(app, 621), get_ptn_height(app, 621), 1, 2);
                set_font_type2(KEY_DIR_10);
            }
        }
    }

    /// <summary>
    /// Runs the battle message log and, while moji_time is non-zero, the current message's timer,
    /// except once the result screen has started.
    /// </summary>
    private void btl_moji_disp(GameLib app)
    {
        if (app.result_start_flg == false)
        {
            set_font_type2(KEY_DIR_10);

            btl_msg_log_draw(app);
            btl_msg_log_ctrl(app);

            if (app.moji_time != 0)
            {
                setFont(0, KEY_DIR_10);
                // The target name is shown while bit 512 of btl_moji_flg is set and bit 16777216
                // is clear. For an item it uses the item's effect column 1. For an actor with flag
                // 0x200000 in phase 6 or 7 it uses 0, and otherwise skill column 3.
                if ((app.btl_moji_flg & 512) != 0 && (app.btl_moji_flg & 16777216) == 0)
                {
                    if (app.btl_com_dat == 3)
                    {
                        skill_target_name_draw(app, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
                    }
                    else
                    {
                        if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 0x200000) != 0 && (app.btl_pha == 7 || app.btl_pha == 6))
                        {
                            skill_target_name_draw(app, 0);
                        }
                        else
                        {
                            skill_target_name_draw(app, skill_data_tbl[app.skillIdxSta][3]);
                        }
                    }
                }

                // The step is ply_speed truncated to a whole number. A speed of 2.0 takes 2 per
                // frame, and a speed below 1 takes 0.
                app.moji_time -= (short)(1.0f * ply_speed);
                if (app.moji_time <= 0)
                {
                    app.moji_time = 0;
                    // When the timer runs out, every message flag is cleared, including the
                    // target-name bit.
                    app.btl_moji_flg = 0;
                }

                if (app.btl_auto_flg && app.kaiwa_flg == false && app.auto_moji_non_kasoku_flg == false && app.moji_time > 4)
                {
                    // In auto battle outside a conversation, the remaining time is capped at 4
                    // frames after the step, unless auto_moji_non_kasoku_flg is set.
                    app.moji_time = 4;
                }
            }
        }
    }
}
