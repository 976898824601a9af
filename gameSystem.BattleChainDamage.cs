/*
 * Computes and draws follow-up damage from flagged party members against one target, and handles
 * the float and shrink effects on battle objects. renkei_dam_set gets each qualifying attacker's
 * damage, scales it, shows it as a staggered damage number and counts combos. The two reset
 * methods share one mapping from character index to object index and undo a stored position
 * offset. btl_mini_dat_set applies the shrink status, logs it and requests the scale change.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class gameSystem
{
    /// <summary>
    /// Each player index other than the head of btl_act_que_tbl qualifies if flag bit 524288 is set
    /// and it is linked to tag. Returns 1 if any qualifying attack hit, else 0.
    /// </summary>
    private int renkei_dam_set(GameLib app, int tag)
    {
        int loopcount2; int i; int dam_wk; int atk_num = 0; int damage; int col_wait; int huun_draw;
        int plus; int pet_d;

        app.dam_draw_position = 1;
        plus = KEY_DIR_SC_UP;
        if ((app.btl_auto_flg_chg_chk_flg == false) && (app.sys_save[KEY_DIR_8] == 1) && (app.btl_auto_flg == false))
        {
            plus = 8;
        }

        for (i = 0; i < app.btl_ply_max; i++)
        {
            if (((app.btl_chr_flg2[i] & 524288) != 0)
                && (app.renkei_atk_chr_idx[i] == tag) && (i != app.btl_act_que_tbl[0]))
            {
                dam_wk = btl_damage_get(app, i, tag, 0, 0);

                int d_kouka;
                d_kouka = soubi_kouka_chk(app, i, 101);

                // Example: 100 damage with a d_kouka of 20 becomes 120, and then 90 after the
                // quarter cut below. Integer division truncates.
                if (d_kouka != 0)
                    dam_wk += ((dam_wk * d_kouka) / 100);

                dam_wk = dam_wk - (dam_wk / 4);
                dam_wk = nor_atk_dam_chk_chk(app, i, tag, dam_wk);

                loopcount2 = 1;
                // A miss still draws a 0 but leaves atk_num unchanged. A hit is floored to 1 so it
                // always shows damage.
                if (app.renkei_atk_hit_flg[i] == false)
                {
                    dam_wk = 0;
                }
                else
                {
                    if (dam_wk <= 0)
                        dam_wk = 1;
                    atk_num = 1;
                }

                col_wait = 2;
                if (app.renkei_atk_clr_flg[i])
                    col_wait = 6;

                huun_draw = dam_wk;

                // loopcount2 is 1, so this runs once per attacker. plus grows after each draw so
                // later numbers are offset from earlier ones.
                for (pet_d = 0; pet_d < loopcount2; pet_d++)
                {
                    damage = dam_draw_req_sub(app, tag, dam_wk * -1, plus, col_wait);
                    if (damage != 0)
                    {
                        // コンボ数
                        skl_combo_num_add(app, i);
                    }

                    if ((app.btl_auto_flg_chg_chk_flg == false) && (app.sys_save[KEY_DIR_8] == 1) && (app.btl_auto_flg == false))
                    {
                        plus = plus + KEY_DIR_SC_UP;
                    }
                    else
                    {
                        plus = plus + 8;
                    }

                    // The draw position cycles through 0 to 6.
                    app.dam_draw_position++;
                    if (app.dam_draw_position >= 7)
                        app.dam_draw_position = 0;

                    dam_wk = huun_draw;
                }
            }
        }

        return atk_num;
    }

    private void btl_fuyuu_pos_reset(GameLib app, int chr_idx)
    {
        Vector3 pos;
        int obj_idx;
        int sa_chrs;

        // Players map to the object index stored in scr_hensu and enemies to 9 plus their enemy
        // offset. Their sub-object, at 131+ or 139+, is returned to its local origin.
        sa_chrs = app.scr_hensu[269 + chr_idx];

        // プレイヤーはここで立ち絵もとに戻す
        if (chr_idx < app.btl_ply_max)
        {
            obj_idx = sa_chrs;
            GSYS.cobj_data_obj[131 + sa_chrs].transform.localPosition = new Vector3(0F, 0F, 0F);
        }
        else
        {
            obj_idx = 9 + (chr_idx - app.btl_ply_max);
            GSYS.cobj_data_obj[139 + (chr_idx - app.btl_ply_max)].transform.localPosition = new Vector3(0F, 0F, 0F);
        }

        pos = GSYS.cobj_data_obj[obj_idx].transform.position;
        pos.y = pos.y - app.kp_add_fuyuu_ofs_y[chr_idx];
        GSYS.cobj_data_obj[obj_idx].transform.position = pos;
        // Clearing the offset keeps a second call from shifting the object again.
        app.kp_add_fuyuu_ofs_y[chr_idx] = 0F;
    }

    private void btl_mini_pos_reset(GameLib app, int chr_idx)
    {
        Vector3 pos;
        int obj_idx;
        int sa_chrs;

        sa_chrs = app.scr_hensu[269 + chr_idx];

        if (chr_idx < app.btl_ply_max)
        {
            obj_idx = sa_chrs;
        }
        else
        {
            obj_idx = 9 + (chr_idx - app.btl_ply_max);
        }

        pos = GSYS.cobj_data_obj[obj_idx].transform.position;
        pos.x = pos.x - app.kp_add_mini_ofs_x[chr_idx];
        // kp_add_mini_ofs_x is not cleared, so a repeated call subtracts it again.
        GSYS.cobj_data_obj[obj_idx].transform.position = pos;
    }


    private void btl_mini_dat_set(GameLib app, int idx)
    {
        int plus = KEY_DIR_16;

        if (app.btl_auto_flg)
            plus = 3;

        stat_counter_set(app, idx, KEY_DIR_13, 5, 8);
        btl_chr_flg_set2(app, idx, 1107296256);

        // The message depends on whether the acting character is an enemy index.
        if (app.btl_act_que_tbl[0] >= app.btl_ply_max)
            btl_msg_log_set(app, "体が小さくなってしまった…", string.Empty, KEY_DIR_16);
        else
            btl_msg_log_set(app, "体を小さくさせた", string.Empty, KEY_DIR_16);

        // Vector 0 passes an integer scale of 30 times the stored x scale. Otherwise x and y are
        // scaled to 0.3 with x negated.
        if (app.btl_chr_vector[idx] == 0)
        {
            btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * 30F), plus, 0);
        }
        else
        {
            btl_chr_scale_req_set2(app, idx, app.btl_chr_scale_kp[idx, 0] * 0.3F * -1F, app.btl_chr_scale_kp[idx, 1] * 0.3F, app.btl_chr_scale[idx, 2], plus, 0);
        }
    }

    private void btl_chr_wait_motion_reset(GameLib app, int idx)
    {
    }
}
