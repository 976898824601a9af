/*
 * Applies battle outcomes to one character slot in the shared GameLib state. jyogai_set removes a
 * character from the fight: it zeroes its HP, updates the death and monster counts, clears links
 * and flags, logs a message and shrinks its model. kyoutuu_stat_set routes a status code flg to
 * parameter-change or status-ailment handling, each followed by counter and effect calls. Both
 * read the acting character from app.btl_act_que_tbl[0], the same slot btl_skl_act_cha_get
 * returns.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SocialPlatforms;

public partial class gameSystem
{
    private void jyogai_set(GameLib app, int idx)
    {
        // Both the HP value and its write-side copy are zeroed so they stay equal once the
        // character is out.
        app.btl_chr_hp[idx] =
        app.btl_chr_hp_write[idx] = 0;
        btl_que_chr_del(app, idx);
        app.btl_chr_death++;
        // Slots below btl_ply_max are party members; slots from btl_ply_max up are monsters, whose
        // area data is freed and whose live count btl_mst_max drops by one.
        if (idx < app.btl_ply_max)
            app.btl_ply_death++;
        else
        {
            area_data_del(app, idx);
            app.btl_mst_max--;
        }
        // Any character whose flg3 bit 67108864 is set and whose madmaddo_idx points at the
        // removed slot loses that link, so no slot keeps a reference to it.
        for (int wk = 0; wk < app.btl_chr_max; wk++)
        {
            if (((app.btl_chr_flg3[wk] & 67108864) != 0) &&
                app.madmaddo_idx[wk] == idx)
            {
                // -67108865 is the bitwise complement of 67108864, so only that one bit is
                // cleared.
                app.btl_chr_flg3[wk] &= -67108865;
                app.madmaddo_idx[wk] = 0;
            }
        }

        // The two AND masks run one after the other, so the result is the same as ANDing with both
        // at once; any bit clear in either mask ends up cleared.
        app.btl_chr_flg[idx] &= 1876582914;

        app.btl_chr_flg[idx] &= -1111515137;
        app.btl_chr_flg2[idx] &= -1067265;

        // Bit 524288 is set after the masks, so the clearing steps above cannot undo it.
        app.btl_chr_flg[idx] |= 524288;
        app.bcombo_ply_flg = false;
        // The message is chosen by who acted: a party member at the queue head gets the first
        // wording, a monster gets the passive second wording.
        if (app.btl_act_que_tbl[0] < app.btl_ply_max)
        {
            btl_msg_log_set2(app, "弾き飛ばした！", KEY_DIR_16);
        }
        else
        {
            btl_msg_log_set2(app, "弾き飛ばされた！", KEY_DIR_16);
        }
        // The model index is 9 plus the offset past btl_ply_max; with btl_ply_max 4 and idx 5 that
        // is 9 + 5 - 4 = 10. The X scale becomes 0 while Y and Z keep the stored scale values.
        M_postScale(9 + idx - app.btl_ply_max, 0.0f, app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);

    }

    /// <summary>
    /// Returns the head of the action queue table, which is the character currently acting.
    /// </summary>
    private int btl_skl_act_cha_get(GameLib app)
    {
        int attacker = app.btl_act_que_tbl[0];
        return attacker;
    }


    /// <summary>
    /// Handles flg codes 4 to 13 and 15 to 19. Any other value changes nothing apart from clearing
    /// attack_hit_flg.
    /// </summary>
    private void kyoutuu_stat_set(GameLib app, int tag, int flg, int num, int rnd, int wait, int miss_flg)
    {
        int ret, eno;
        eno = 0;
        // attack_hit_flg is cleared first, so the ailment branches below only react when
        // btl_status_set sets it again during this call.
        app.attack_hit_flg = false;

        // The codes 4, 5, 6 and 7 are parameter changes. Each branch passes its own code and a
        // matching KEY_DIR value to para_chg_dat_set, together with ret = -25 on either side of
        // its condition.
        if (flg == 4)
        {
            if (!app.btl_esc_flg &&
                tag >= app.btl_ply_max)
                ret = -25;
            else
                ret = -25;

            // When btl_com_dat is 8, para_chg_dat_set gets 5 in this argument position instead of
            // 8; all other arguments stay the same.
            if (app.btl_com_dat == 8)
            {
                para_chg_dat_set(app, tag, num, wait, 4,
                    5,
                    5, KEY_DIR_1, ret, miss_flg);
            }
            else
            {
                para_chg_dat_set(app, tag, num, wait, 4,
                    5,
                    8, KEY_DIR_1, ret, miss_flg);
            }
            // This flag is raised after every parameter change, whether or not it hits.
            app.ply_stat_draw_flg = 1;
        }

        else if (flg == 7)
        {
            if (!app.btl_esc_flg &&
                tag >= app.btl_ply_max)
                ret = -25;
            else
                ret = -25;

            if (app.btl_com_dat == 8)
            {
                para_chg_dat_set(app, tag, num, wait, 7,
                    5,
                    5, KEY_DIR_4, ret, miss_flg);
            }
            else
            {
                para_chg_dat_set(app, tag, num, wait, 7,
                    5,
                    8, KEY_DIR_4, ret, miss_flg);
            }
            app.ply_stat_draw_flg = 1;
        }

        else if (flg == 6)
        {
            if (!app.btl_esc_flg &&
                tag >= app.btl_ply_max)
                ret = -25;
            else
                ret = -25;

            if (app.btl_com_dat == 8)
            {
                para_chg_dat_set(app, tag, num, wait, 6,
                    5,
                    5, KEY_DIR_3, ret, miss_flg);
            }
            else
            {
                para_chg_dat_set(app, tag, num, wait, 6,
                    5,
                    8, KEY_DIR_3, ret, miss_flg);
            }
            app.ply_stat_draw_flg = 1;
        }

        else if (flg == 5)
        {
            if (!app.btl_esc_flg &&
                tag >= app.btl_ply_max)
                ret = -25;
            else
                ret = -25;

            if (app.btl_com_dat == 8)
            {
                para_chg_dat_set(app, tag, num, wait, 5,
                    5,
                    5, KEY_DIR_2, ret, miss_flg);
            }
            else
            {
                para_chg_dat_set(app, tag, num, wait, 5,
                    5,
                    8, KEY_DIR_2, ret, miss_flg);
            }
            app.ply_stat_draw_flg = 1;
        }

        else if (flg == 11)
        {
            // Every ailment branch follows the same order: btl_status_set runs first, and the
            // counter and effect are applied only if it reports a hit. efe_pos is read only after
            // efe_pos_set has run for this tag, so that order must be kept.
            btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                // On a hit, code 11 also sets bit 262144 in btl_chr_flg, and code 13 sets bit
                // 65536.
                app.btl_chr_flg[tag] |= 262144;
                stat_counter_set(app, tag, 4, 5, 8);
                efe_pos_set(app, tag, eno);
                effect_request2(13,
                    app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                    tag + 1, wait, btl_efe_size_get(app, tag), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));

            }

        }

        else if (flg == 13)
        {
            btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                app.btl_chr_flg[tag] |= 65536;
                stat_counter_set(app, tag, 37, 5, 8);
                efe_pos_set(app, tag, eno);
                effect_request2(14,
                    app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                    tag + 1, wait, btl_efe_size_get(app, tag), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));

            }

        }

        else if (flg == 15)
        {
            btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                // A monster hit while btl_esc_flg is false gets counter arguments 1,1; a party
                // member, or any target while escaping, gets 1,3.
                if (tag >= app.btl_ply_max &&
                    !app.btl_esc_flg)
                {
                    stat_counter_set(app, tag, 38, 1, 1);
                }
                else
                {
                    stat_counter_set(app, tag, 38, 1, 3);
                }
                efe_pos_set(app, tag, eno);
                effect_request2(15,
                    app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                    tag + 1, wait, btl_efe_size_get(app, tag), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));

            }

        }

        else if (flg == 10)
        {
            btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                // With btl_com_dat 8 the counter arguments are 4,4 instead of 5,8; code 19 uses
                // the same switch.
                if (app.btl_com_dat == 8)
                {
                    stat_counter_set(app, tag, 2, 4, 4);
                }
                else
                {
                    stat_counter_set(app, tag, 2, 5, 8);
                }
                efe_pos_set(app, tag, eno);
                effect_request2(12,
                    app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                    tag + 1, wait, btl_efe_size_get(app, tag), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));

            }
        }

        else if (flg == 12)
        {
            btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                stat_counter_set(app, tag, 52, 5, 8);
                efe_pos_set(app, tag, eno);
                effect_request2(14,
                    app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                    tag + 1, wait, btl_efe_size_get(app, tag), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));

            }
        }

        else if (flg == 9)
        {
            btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                stat_counter_set(app, tag, 1, 5, 8);
                efe_pos_set(app, tag, eno);
                effect_request2(11,
                    app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                    tag + 1, wait, btl_efe_size_get(app, tag), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));

            }

        }

        else if (flg == 19)
        {
            btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                // If bit 256 is already set, the hit removes the status instead of applying
                // counter 0. -524545 is the complement of 256 + 524288, so both bits are cleared
                // together.
                if ((app.btl_chr_stat[tag] & 256) != 0)
                {
                    app.btl_chr_stat[tag] &= -524545;
                }
                else
                {
                    if (app.btl_com_dat == 8)
                    {
                        stat_counter_set(app, tag, 0, 4, 4);
                    }
                    else
                    {
                        stat_counter_set(app, tag, 0, 5, 8);
                    }
                    efe_pos_set(app, tag, eno);
                    // This branch calls effect_request, not effect_request2; code 8 does the same.
                    effect_request(14,
                        app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                        tag + 1, wait, btl_efe_size_get(app, tag), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));

                }
            }
        }

        else if (flg == 8)
        {
            btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                // This is the mirror of code 19: if bit 524288 is already set, both bits are
                // cleared and no counter or effect is applied.
                if ((app.btl_chr_stat[tag] & 524288) != 0)
                {
                    app.btl_chr_stat[tag] &= -524545;
                }
                else
                {
                    stat_counter_set(app, tag, 3, 5, 8);
                    efe_pos_set(app, tag, eno);
                    effect_request(14,
                        app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                        tag + 1, wait, btl_efe_size_get(app, tag), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));

                }
            }
        }

        else if (flg == 16)
        {
            btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                stat_counter_set(app, tag, 54, 5, 8);
                efe_pos_set(app, tag, eno);
                effect_request2(67,
                    app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                    tag + 1, wait, btl_efe_size_get(app, tag), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));

            }
        }

        else if (flg == 17)
        {
            btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                stat_counter_set(app, tag, 55, 5, 8);
                // Besides counter 55, a hit with code 17 sets btl_chr_add_agl2 for the target to
                // -25.
                app.btl_chr_add_agl2[tag] = -25;
                efe_pos_set(app, tag, eno);
                effect_request2(68,
                    app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                    tag + 1, wait, btl_efe_size_get(app, tag), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));

            }
        }

        else if (flg == 18)
        {
            btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                // Code 18 applies counter 56 and effect 69 with no extra state, the same as code
                // 16 does with counter 54 and effect 67.
                stat_counter_set(app, tag, 56, 5, 8);
                efe_pos_set(app, tag, eno);
                effect_request2(69,
                    app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                    tag + 1, wait, btl_efe_size_get(app, tag), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));

            }
        }
    }
}
