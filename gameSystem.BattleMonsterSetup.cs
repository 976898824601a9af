/*
 * Builds the enemy side of a battle and answers small battle queries, all through state kept in
 * the shared GameLib object. now_monster_set fills app.now_monster_group_tbl with up to four
 * monster numbers, taken from a fixed formation, a forced monster or random rolls on a group row.
 * btl_mon_name_get and monster_set then walk that table, skipping -1 slots, to pack names and stat
 * rows into consecutive enemy slots. monster_set reads the packed data that monster_data_all_read
 * loads, so that read must come first. Each stat is scaled by the monster_stat_tbl row for the
 * monster's level.
 */
using System.Linq;
using UnityEngine;

public partial class gameSystem {
    // Monsters are 0-301 (301 is the highest number monster_boss_chk names); monster f (0-28)
    // is the one of field f. These are the monsters no map group holds.
    private int[] map_not_set_monster_tbl = Enumerable.Range(29, 273).ToArray();
    /// <summary>
    /// Kept apart from the array's length; now_monster_set uses it both as the guard (above 0) and
    /// as the modulus for picking an entry, so it must match the array's length.
    /// </summary>
    private int map_not_set_monster_tbl_cnt = 273;
    // per monster, five skills: the skills 80-82 that no player group holds, -120 for none as btl_init sets;
    // monster 8 (the first map's weak one) has skill 0, which strikes a member, in place of 80
    private short[][] monster_skill_tbl = Enumerable.Range(0, 302).Select(m => new short[] { (short)(m == 8 ? 0 : 80), 81, 82, -120, -120 }).ToArray();
    // random groups 0-28, group f of field f: monster f, 1 to 3 of them, no limited monster
    private static short[][] monster_group_tbl = Enumerable.Range(0, 29).Select(f => new short[] { (short)f, (short)f, (short)f, (short)f, 1, 3, -1, -1 }).ToArray();
    // per monster: image (emy_chr_img_tbl holds images 0-3), size kind, scale %, level, -, habitat point (field)
    private short[][] monster_dat_tbl2 = Enumerable.Range(0, 302).Select(m => new short[] { (short)(m % 4), 0, 100, (short)(1 + 3 * (m % 29)), 0, (short)(m % 29) }).ToArray();
    // rows by level 0-98, percent of the set1_022 value for each of the 9 scaled fields: 100 at level 1, 10 more a level
    private short[][] monster_stat_tbl = Enumerable.Range(0, 99).Select(lv => Enumerable.Repeat((short)(100 + 10 * lv), 9).ToArray()).ToArray();
    /// <summary>
    /// Indexed by monster number, 0-301; one_btl_mon_name_get appends the entry as is.
    /// </summary>
    private string[] monster_name_tbl = Enumerable.Range(0, 302).Select(m => "モンスター" + m).ToArray();
    // per monster, overrides monster_dat_tbl2 column 5 unless 0xffff (which marks trap-only monsters)
    private int[] monster_life_tbl = Enumerable.Range(0, 302).Select(m => m % 29).ToArray();
    // hover offset of a floating enemy by frame 0-19
    private float[] fuyuu_pos_ofs = new float[]{ 0f, 0.03f, 0.06f, 0.08f, 0.1f, 0.1f, 0.08f, 0.06f, 0.03f, 0f, 0f, -0.03f, -0.06f, -0.08f, -0.1f, -0.1f, -0.08f, -0.06f, -0.03f, 0f };
    // names of the treasure boxes, monsters 999-1004
    private string[] hako_name_tbl = new string[]{ "宝箱0", "宝箱1", "宝箱2", "宝箱3", "宝箱4", "宝箱5" };

    /// <summary>
    /// Returns 1 when equipment effect 94 applies to battler idx, otherwise 0.
    /// </summary>
    private int non_death_chk(gameSystem.GameLib app, int idx)
    {
        var wRet = 0;
        if (soubi_kouka_chk(app, idx, 94) != 0)
        {
            wRet = 1;
        }
        return wRet;
    }

    /// <summary>
    /// Splits one damage value over max hits, draws each hit through dam_draw_req_sub, sums what
    /// was dealt into app.all_damage_point and stores the wait after the last hit; flg 99 runs no
    /// hits and only records a sound wait.
    /// </summary>
    private void plu_hit_dam_set(gameSystem.GameLib app, int idx, int dam, int wait, int max, int mode, int use_idx, int flg)
    {
        int i;
        int main_damage = dam;

        // The total restarts for every damaging call, so it holds only this attack's hits.
        if (flg != 99)
        {
            app.all_damage_point = 0;
        }

        for (i = 0; i < max; i++)
        {
            if (flg != 99)
            {
                dam = main_damage;
                if (main_damage != 0)
                {
                    if (!app.dam_non_hendou)
                    {
                        // mode 0 halves the damage for every hit while other modes divide it by
                        // the hit count: 100 over 3 hits gives 50 each in mode 0 and 33 each
                        // otherwise.
                        if (mode == 0)
                        {
                            dam = dam >> 1;
                        }
                        else
                        {
                            dam = dam / max;
                        }

                        // A split never drops a nonzero hit to 0; dam_non_hendou skips the split
                        // so each hit deals the full amount.
                        if (dam <= 0)
                        {
                            dam = 1;
                        }
                    }
                }

                // When btl_chr_def is -1, flg is not 6 and effect 112 is absent, a
                // KEY_DIR_ANA_ALL-in-100 roll turns this hit into 0.
                if (app.btl_chr_def[idx] == -1 && flg != 6 && soubi_kouka_chk(app, idx, 112) == 0)
                {
                    if (srnd(app) % 100 < KEY_DIR_ANA_ALL)
                    {
                        dam = 0;
                    }
                }

                // dam_draw_req_sub takes the damage as a negative value and returns it in the same
                // sign, hence both negations.
                dam = dam_draw_req_sub(app, idx, dam * (-1), wait + i, flg);
                app.all_damage_point = app.all_damage_point + (dam * (-1));

                if (dam != 0)
                {
                    skl_combo_num_add(app, use_idx);
                }

                // Rotates the draw position through 0-6 so that consecutive hits are shown in
                // different places.
                app.dam_draw_position++;
                if (app.dam_draw_position >= 7)
                {
                    app.dam_draw_position = 0;
                }
            }
        }

        // After the loop i equals max, so 3 hits with wait 10 store 10 + 2 * 2 = 14; the sbyte
        // cast wraps any value outside -128 to 127.
        if (flg == 99)
        {
            app.keep_snd_wait = (sbyte)(wait + ((i - 1) * 2));
        }
        else
        {
            app.keep_atk_wait = (sbyte)(wait + ((i - 1) * 2));
        }
    }

    private void chr_non_draw_req(gameSystem.GameLib app, int skl_no, int chr_no)
    {
    }

    private void dam_sound_req(gameSystem.GameLib app, int skl_idx, int num, int wait)
    {
    }

    /// <summary>
    /// Appends to the caller's builder without clearing it; btl_mon_name_get clears it before each
    /// call.
    /// </summary>
    private void one_btl_mon_name_get(gameSystem.GameLib app, int tbl_idx, System.Text.StringBuilder name)
    {
        name.Append(monster_name_tbl[tbl_idx]);
    }

    /// <summary>
    /// Packs names in slot order, skipping empty (-1) slots: the lineup {5, -1, 7, -1} writes names
    /// only to btl_mon_name[0] and [1], matching the slots monster_set fills.
    /// </summary>
    private void btl_mon_name_get(gameSystem.GameLib app, int tbl_idx)
    {
        int i;
        int tbl;
        System.Text.StringBuilder tmp_name = new System.Text.StringBuilder();

        var count = 0;
        for (i = 0; i < 4; i++)
        {
            tbl = app.now_monster_group_tbl[i];
            if (tbl >= 0)
            {
                tmp_name.Length = 0;
                one_btl_mon_name_get(app, tbl, tmp_name);
                app.btl_mon_name[count] = tmp_name.ToString();
                count++;
            }
        }
    }

    /// <summary>
    /// Copies the first max skill entries for enemy chr_idx; any number at or past the end of
    /// skill_name_tbl becomes 200, while negative entries such as -120 are kept.
    /// </summary>
    private void monster_skill_tbl_set(gameSystem.GameLib app, int chr_idx, int tbl_idx, int max)
    {
        int i;
        int skl_max = skill_name_tbl.Length;

        for (i = 0; i < max; i++)
        {
            app.btl_emy_skill[chr_idx][i] = monster_skill_tbl[tbl_idx][i];
            if (app.btl_emy_skill[chr_idx][i] >= skl_max)
            {
                app.btl_emy_skill[chr_idx][i] = 200;
            }
        }
    }

    /// <summary>
    /// Fills app.now_monster_group_tbl (4 slots, -1 for empty) and lists the distinct monsters
    /// placed in mst_no_keep_tbl; tbl_idx selects a group row, and its 0x4000 bit instead forces
    /// one monster.
    /// </summary>
    private void now_monster_set(gameSystem.GameLib app, int tbl_idx, int mode, short[][] metal_in_monster_group_tbl = null)
    {
        int j;
        int group_num;
        int i;
        int setLive = 0;
        int goldLive = 0;
        int nADD = 0;
        sbyte now_mst_cnt = 0;
        short add_chk_mst = 0;
        short add_mst = 0;
        int mst_cnt;
        int pos = 4;
        short[][] wTable = null;

        setLive += soubi_kouka_chk(app, -1, 90);
        goldLive += soubi_kouka_chk(app, -1, 91);

        for (i = 0; i < 4; i++)
        {
            app.mst_no_keep_tbl[i] = 0;
        }

        // Every slot starts as -1, so slots beyond the chosen count stay empty for the readers
        // that skip -1.
        for (i = 0; i < 4; i++)
        {
            app.now_monster_group_tbl[i] = -1;
            app.mon_set_area_tbl[i] = -1;
        }

        pos = 0;

        // In mode 0, when scr_hensu[276] is 0, the lineup is copied from row btl_emy_pos_num of
        // emy_btl_no_tbl and nothing is rolled.
        if (mode == 0)
        {
            if (app.scr_hensu[276] == 0)
            {
                for (i = 0; i < 4; i++)
                {
                    app.now_monster_group_tbl[i] = app.emy_btl_no_tbl[app.btl_emy_pos_num, i];
                }
                return;
            }
        }

        int add_mst_no = -1;
        if (tbl_idx != -1)
        {
            // Bit 0x4000 forces monster tbl_idx & 1023 into every slot, while group row 0 still
            // supplies the count range.
            if ((tbl_idx & 16384) != 0)
            {
                add_mst_no = tbl_idx & 1023;
                tbl_idx = 0;
            }
        }

        // A supplied table always takes row 0 and replaces monster_group_tbl for this call.
        if (metal_in_monster_group_tbl != null)
        {
            wTable = metal_in_monster_group_tbl;
            tbl_idx = 0;
        }
        else
        {
            wTable = monster_group_tbl;
        }

        if (tbl_idx >= 0 && tbl_idx < 250)
        {
            if (wTable[tbl_idx][5] == wTable[tbl_idx][4])
            {
                mst_cnt = wTable[tbl_idx][5];
            }
            else
            {
                // Rolls an even count between the low and high columns: a range of 1 to 3 gives
                // srnd % 3 + 1.
                mst_cnt = (srnd(app) % (wTable[tbl_idx][5] - wTable[tbl_idx][4] + 1)) + wTable[tbl_idx][4];
            }

            add_chk_mst = -1;
            // The cap on one monster applies only to rolled lineups, not to a forced monster.
            if (add_mst_no == -1)
            {
                add_chk_mst = wTable[tbl_idx][6];
            }

            int safety_cnt = 0, add_mst_cnt = 0;
            // With fewer than 4 players, a count at or above the party size becomes the party size
            // 90 times in 100; with 4 or more, such a count becomes one fewer on a
            // KEY_DIR_6-in-100 roll.
            if (player_num_get(app) < 4)
            {
                if (mst_cnt >= player_num_get(app))
                {
                    if ((srnd(app) % 100) < 90)
                    {
                        mst_cnt = player_num_get(app);
                    }
                }
            }
            else if (mst_cnt >= player_num_get(app))
            {
                if ((srnd(app) % 100) < KEY_DIR_6)
                {
                    mst_cnt = player_num_get(app) - 1;
                }
            }
            else if (mst_cnt == 1)
            {
                // Reached only with 4 or more players and a first count of exactly 1: the count is
                // rolled once more, so a lone monster is less likely.
                if (wTable[tbl_idx][5] == wTable[tbl_idx][4])
                {
                    mst_cnt = wTable[tbl_idx][5];
                }
                else
                {
                    mst_cnt = (srnd(app) % (wTable[tbl_idx][5] - wTable[tbl_idx][4] + 1)) + wTable[tbl_idx][4];
                }
            }

            // A forced monster of size kind 2, 3 or 7 comes alone, and one of kind 1 comes at most
            // twice.
            if (add_mst_no != -1)
            {
                if (monster_dat_tbl2[add_mst_no][1] == 2 || monster_dat_tbl2[add_mst_no][1] == 7 || monster_dat_tbl2[add_mst_no][1] == 3)
                {
                    mst_cnt = 1;
                }
                else if (monster_dat_tbl2[add_mst_no][1] == 1 && mst_cnt > 2)
                {
                    mst_cnt = 2;
                }
            }

            // i advances only when a pick is kept, so rejected picks (-1, or a monster over its
            // cap) are re-rolled for the same slot.
            for (i = 0; i < mst_cnt;)
            {
                if (add_mst_no != -1)
                {
                    app.now_monster_group_tbl[i + pos] = (short)add_mst_no;
                }
                else
                {
                    // The thresholds are tested in order, KEY_DIR_11, then KEY_DIR_ANA_ALL, then
                    // 75, choosing column 0, 1, 2 or else 3.
                    var percent_step2 = srnd(app) % 100;
                    if (percent_step2 < KEY_DIR_11)
                    {
                        app.now_monster_group_tbl[i + pos] = wTable[tbl_idx][0];
                    }
                    else if (percent_step2 < KEY_DIR_ANA_ALL)
                    {
                        if (map_not_set_monster_tbl_cnt > 0 && srnd(app) % 100 < KEY_DIR_ANA_ALL)
                        {
                            // The index is taken mod 100 before mod the count, so with 273 entries
                            // only the first 100 (monsters 29-128) can be drawn.
                            app.now_monster_group_tbl[i + pos] = (short)(map_not_set_monster_tbl[(srnd(app) % 100) % map_not_set_monster_tbl_cnt]);
                        }
                        else
                        {
                            app.now_monster_group_tbl[i + pos] = wTable[tbl_idx][1];
                        }
                    }
                    else if (percent_step2 < 75)
                    {
                        app.now_monster_group_tbl[i + pos] = wTable[tbl_idx][2];
                    }
                    else
                    {
                        app.now_monster_group_tbl[i + pos] = wTable[tbl_idx][3];
                    }
                }

                if (app.now_monster_group_tbl[i + pos] != -1)
                {
                    // The capped monster is kept only while fewer than column 7 copies are placed;
                    // other monsters are kept as they come.
                    if (add_chk_mst != -1 && wTable[tbl_idx][7] != -1)
                    {
                        if (add_chk_mst == app.now_monster_group_tbl[i + pos])
                        {
                            if (add_mst_cnt < wTable[tbl_idx][7])
                            {
                                // A kept monster is added to mst_no_keep_tbl only if that list
                                // does not hold it yet, giving one entry per distinct kind.
                                for (j = 0; j < 4; j++)
                                {
                                    if (app.mst_no_keep_tbl[j] == app.now_monster_group_tbl[i + pos])
                                    {
                                        break;
                                    }
                                }
                                if (j == 4)
                                {
                                    app.mst_no_keep_tbl[now_mst_cnt] = app.now_monster_group_tbl[i + pos];
                                    now_mst_cnt++;
                                }

                                add_mst_cnt++;
                                i++;
                            }
                        }
                        else
                        {
                            for (j = 0; j < 4; j++)
                            {
                                if (app.mst_no_keep_tbl[j] == app.now_monster_group_tbl[i + pos])
                                {
                                    break;
                                }
                            }
                            if (j == 4)
                            {
                                app.mst_no_keep_tbl[now_mst_cnt] = app.now_monster_group_tbl[i + pos];
                                now_mst_cnt++;
                            }

                            i++;
                        }
                    }
                    else
                    {
                        for (j = 0; j < 4; j++)
                        {
                            if (app.mst_no_keep_tbl[j] == app.now_monster_group_tbl[i + pos])
                            {
                                break;
                            }
                        }
                        if (j == 4)
                        {
                            app.mst_no_keep_tbl[now_mst_cnt] = app.now_monster_group_tbl[i + pos];
                            now_mst_cnt++;
                        }

                        i++;
                    }
                }

                // After 200 attempts the current slot gets KEY_DIR_16 and the loop ends, so rows
                // that keep rejecting picks cannot loop forever.
                safety_cnt++;
                if (safety_cnt > 200)
                {
                    app.now_monster_group_tbl[i + pos] = KEY_DIR_16;
                    i++;
                    break;
                }
            }
        }
        else if (tbl_idx >= 0)
        {
            // Indices from 250 up are fixed lineups: every entry of the row is copied in order
            // with no rolls.
            group_num = wTable[tbl_idx].Length;
            for (i = 0; i < group_num; i++)
            {
                app.now_monster_group_tbl[i + pos] = wTable[tbl_idx][i];
            }
        }
    }

    /// <summary>
    /// Fills app.monster_dat_tbl_uni for one monster: columns 0-5 from monster_dat_tbl2, then
    /// column 6 + i from field i of the data file, scaled by level.
    /// </summary>
    private void shoukan_mon_set(gameSystem.GameLib app, int mon_no)
    {
        // D3 pads the number to three digits, so 5 would give "set1_005".
        string fn = string.Format("set1_{0:D3}", KEY_DIR_8);

        int sz = file_read(fn, app.any_buff, 0, 524288 /*0x00080000*/, 1);
        // The header's bytes 2-3 hold p4, the number of fields per monster, as a little-endian
        // 16-bit value.
        int endian = ((app.any_buff[1] & 0xff) << 8) | (app.any_buff[0] & 0xff);
        int p4 = ((app.any_buff[3] & 0xff) << 8) | (app.any_buff[2] & 0xff);

        int[] tbl = new int[p4];

        int _mon_no = mon_no;

        for (int i = 0; i <= 5; i++)
        {
            app.monster_dat_tbl_uni[i] = monster_dat_tbl2[_mon_no][i];
        }

        for (int i = 0; i < p4; i++)
        {
            int p5;

            // Each field is 4 bytes at 4 + (monster * p4 + field) * 4: with p4 10, monster 3 field
            // 2 sits at 132; when scr_flg[140] is 2, numbers from 999 up are read 100 records
            // further on.
            if (app.scr_flg[140] == 2 && _mon_no >= 999)
            {
                p5 = 4 + ((_mon_no + 100) * p4 + i) * 4;
            }
            else
            {
                p5 = 4 + (_mon_no * p4 + i) * 4;
            }

            // Assembles a little-endian 32-bit value from the four bytes.
            tbl[i] = ((app.any_buff[p5 + 3] & 0xff) << 24) | ((app.any_buff[p5 + 2] & 0xff) << 16) | ((app.any_buff[p5 + 1] & 0xff) << 8) | (app.any_buff[p5] & 0xff);

            // Levels past 99 use row 98, and t_lv keeps the excess: level 101 gives row 98 and
            // t_lv 2.
            int lev = app.monster_dat_tbl_uni[3] - 1;
            int t_lv = lev;
            if (lev >= 98)
            {
                lev = 98;
            }

            t_lv -= lev;

            int k = 6 + i;
            // Fields at KEY_DIR_SC_DN, from KEY_DIR_2 up, and column 9 when it holds -1 are stored
            // raw, without scaling.
            if (k == KEY_DIR_SC_DN || k >= KEY_DIR_2 || (k == 9 && tbl[i] == -1))
            {
                app.monster_dat_tbl_uni[k] = tbl[i];
            }
            else
            {
                int j = i;
                // Past the raw KEY_DIR_SC_DN field the stat column is one lower, because that
                // field has no stat column.
                if (k >= KEY_DIR_SC_DN)
                {
                    j = j - 1;
                }
                // Adding 50 before dividing by 100 rounds to the nearest whole value, and results
                // under 1 are raised to 1.
                tbl[i] = (monster_stat_tbl[lev][j] * tbl[i]) + 50;
                app.monster_dat_tbl_uni[k] = tbl[i] / 100;
                if (app.monster_dat_tbl_uni[k] <= 0)
                {
                    app.monster_dat_tbl_uni[k] = 1;
                }

                // Each level over 99 adds 2 to every scaled field except KEY_DIR_SC_UP: level 101
                // adds 4.
                if (t_lv > 0 && k != KEY_DIR_SC_UP)
                {
                    app.monster_dat_tbl_uni[k] = app.monster_dat_tbl_uni[k] + (t_lv * 2);
                }
            }
        }
    }

    /// <summary>
    /// Loads the data file into app.monster_all_data; on a failed or empty read it stays null and
    /// monster_set then does nothing.
    /// </summary>
    private void monster_data_all_read(gameSystem.GameLib app)
    {
        string fn = string.Format("set1_{0:D3}", KEY_DIR_8);
        app.monster_all_data = null;
        int retSz, endian, p4;

        retSz = file_read(fn, app.any_buff, 0, 524288 /*0x00080000*/, 1);
        if (retSz > 0)
        {
            endian = ((app.any_buff[1] & 0xff) << 8) | (app.any_buff[0] & 0xff);
            p4 = ((app.any_buff[3] & 0xff) << 8) | (app.any_buff[2] & 0xff);

            app.monster_all_data = new byte[retSz];
            System.Buffer.BlockCopy(app.any_buff, 0, app.monster_all_data, 0, retSz);
        }
    }

    /// <summary>
    /// Fills enemy stat rows from monster_all_data using the same record layout and scaling as
    /// shoukan_mon_set; spc nonzero refreshes only the field-7 column.
    /// </summary>
    private void monster_set(gameSystem.GameLib app, int tbl_idx, int spc = 0)
    {
        int j;
        int l;
        short mon_no;

        int[] wTable;
        short[] mon_no_table;
        int max;

        if (app.monster_all_data == null)
        {
            return;
        }

        int endian = ((app.monster_all_data[1] & 0xff) << 8) | (app.monster_all_data[0] & 0xff);
        int p4 = ((app.monster_all_data[3] & 0xff) << 8) | (app.monster_all_data[2] & 0xff);
        int[] tbl = new int[p4];
        int lev, k, j2;
        int result_lev = 1;

        int use_zukan = 0, add_getz = 0;
        // -2 acts as -1 but leaves btl_emy_lv untouched.
        if (tbl_idx == -2)
        {
            add_getz = 2;
            tbl_idx = -1;
        }

        // Bit 0x8000 looks up one monster, number tbl_idx & 32767, into the zukan rows and uses
        // its table level with no monster_lv_hosei.
        if (tbl_idx != -1 && (tbl_idx & 32768) != 0)
        {
            app.zukan_monster_group_tbl[0] = (short)(tbl_idx & 32767);
            mon_no_table = app.zukan_monster_group_tbl;
            max = 1;
            use_zukan = 1;
        }
        else if (tbl_idx == -1)
        {
            mon_no_table = app.zukan_monster_group_tbl;
            max = 1;
            use_zukan = 1;
        }
        else
        {
            // Otherwise the 4-slot lineup is read, and count packs non-empty slots into
            // monster_dat_tbl[0], [1] and on, in step with btl_mon_name_get.
            mon_no_table = app.now_monster_group_tbl;
            max = 4;
        }

        int count;
        count = 0;
        for (int i = 0; i < max; i++)
        {
            mon_no = mon_no_table[i];
            if (mon_no >= 0)
            {
                if (use_zukan != 0 || tbl_idx == -1)
                {
                    wTable = app.zukan_monster_dat_tbl;
                }
                else
                {
                    wTable = app.monster_dat_tbl[count];
                }

                // Column 5 takes monster_life_tbl unless that entry's low 16 bits are all ones.
                if (spc == 0)
                {
                    for (j = 0; j <= 5; j++)
                    {
                        wTable[j] = monster_dat_tbl2[mon_no][j];
                        if (j == 5 && (monster_life_tbl[mon_no] & 0xffff) != 0xffff)
                        {
                            wTable[j] = monster_life_tbl[mon_no];
                        }
                    }
                }

                if (add_getz == 0)
                {
                    if (tbl_idx != -1 && (tbl_idx & 32768) != 0)
                    {
                        app.btl_emy_lv[count] = (short)(monster_dat_tbl2[mon_no][3]);
                    }
                    else
                    {
                        app.btl_emy_lv[count] = (short)(monster_lv_hosei(app, monster_dat_tbl2[mon_no][3]));
                    }
                }

                // With spc set, only file field 7 is read, raw into column 13; the level used
                // elsewhere comes from column 3, which this pass does not refresh.
                if (spc != 0)
                {
                    int p5;
                    j = 7;
                    if (app.scr_flg[140] == 2 && mon_no >= 999)
                    {
                        p5 = 4 + ((mon_no + 100) * p4 + j) * 4;
                    }
                    else
                    {
                        p5 = 4 + (mon_no * p4 + j) * 4;
                    }

                    tbl[j] = ((app.monster_all_data[p5 + 3] & 0xff) << 24) | ((app.monster_all_data[p5 + 2] & 0xff) << 16) | ((app.monster_all_data[p5 + 1] & 0xff) << 8) | (app.monster_all_data[p5] & 0xff);

                    l = 6 + j;
                    wTable[l] = tbl[j];
                }
                else
                {
                    for (j = 0; j < p4; j++)
                    {
                        int p5;
                        if (app.scr_flg[140] == 2 && mon_no >= 999)
                        {
                            p5 = 4 + ((mon_no + 100) * p4 + j) * 4;
                        }
                        else
                        {
                            p5 = 4 + (mon_no * p4 + j) * 4;
                        }

                        tbl[j] = ((app.monster_all_data[p5 + 3] & 0xff) << 24) | ((app.monster_all_data[p5 + 2] & 0xff) << 16) | ((app.monster_all_data[p5 + 1] & 0xff) << 8) | (app.monster_all_data[p5] & 0xff);

                        if (tbl_idx != -1 && (tbl_idx & 32768) != 0)
                        {
                            lev = k = wTable[3] - 1;
                        }
                        else
                        {
                            // The level comes from column 3, written above when spc is 0; for
                            // lineup monsters it is adjusted by monster_lv_hosei.
                            lev = k = monster_lv_hosei(app, wTable[3]) - 1;
                        }

                        if (k > 98)
                        {
                            k = 98;
                        }

                        j2 = lev - k;
                        l = 6 + j;
                        if (l == 6)
                        {
                            result_lev = tbl[j];
                        }

                        if (l == KEY_DIR_SC_DN || l >= KEY_DIR_2 || (l == 9 && tbl[j] == -1))
                        {
                            wTable[l] = tbl[j];
                            // When column 9 is stored raw, column 6 is put back to the raw field 0
                            // kept in result_lev, undoing any scaling it got.
                            if (l == 9)
                            {
                                wTable[6] = result_lev;
                            }
                        }
                        else
                        {
                            int j4 = j;
                            if (l >= KEY_DIR_SC_DN)
                            {
                                j4 = j4 - 1;
                            }

                            tbl[j] = (monster_stat_tbl[k][j4] * tbl[j]) + 50;
                            wTable[l] = tbl[j] / 100;
                            if (wTable[l] <= 0)
                            {
                                wTable[l] = 1;
                            }

                            if (j2 > 0 && l != KEY_DIR_SC_UP)
                            {
                                wTable[l] += j2 * 2;
                            }
                        }
                    }
                }
                count++;
            }
        }
    }

    /// <summary>
    /// The list holds one entry, so sp_idx must be 0; the text goes to btl_msg_log_set with an
    /// empty first argument and the given time.
    /// </summary>
    private void btl_msg_set(gameSystem.GameLib app, int sp_idx, int time)
    {
        string[] list = {
            @""
        };

        btl_msg_log_set(app, string.Empty, list[sp_idx], time);
    }

    private int reflect_chk(gameSystem.GameLib app, int idx)
    {
        int wRet = 0;

        // && binds tighter than ||, so no reflection happens for command 2 with a skill whose
        // column 8 is KEY_DIR_30 or 138, nor for any skill 78-155.
        if (app.btl_com_dat == 2 && (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_30 || skill_data_tbl[app.skillIdxSta][8] == 138) || app.skillIdxSta >= 78 && app.skillIdxSta < 156)
        {
            return wRet;
        }

        // Flag 0x2000 on the target reflects only command 2.
        if ((app.btl_chr_flg[idx] & 8192 /*0x2000*/) != 0)
        {
            wRet = 1;
            if (app.btl_com_dat != 2)
            {
                wRet = 0;
            }
        }

        return wRet;
    }

    private void emy_draw_ptn_sub(gameSystem.GameLib app, int idx, int ptn, int ptn2, int x, int y, int flg, int kage_flg)
    {
        int ret;
        int px;
        int py;
        int main_buff = flg;

        int hosei = 1;
        hosei += app.emy_draw_add_cnt;

        float position = fuyuu_pos_ofs[app.sysTim % KEY_DIR_6];

        py = 0;
        px = py;

        ret = emy_draw_rate_get(app, idx);

        flg = main_buff;

        if (flg == 0 && (app.btl_chr_flg2[idx] & 1024 /*0x0400*/) != 0)
        {
            flg = 1;
        }

        // Enemy slot is idx - btl_ply_max and its object is 9 + slot: with 4 players, idx 5 is
        // slot 1 and object 10.
        if (GSYS.cobj_data_obj[9 + idx - app.btl_ply_max] != null)
        {
            g3d_req(GSYS.cobj_data_obj[9 + idx - app.btl_ply_max], get_btl_obj_layer(app, idx, 0), 9 + idx - app.btl_ply_max);

            // Animation is skipped only for a monster numbered 999 or above, with bit 0x100 in
            // column KEY_DIR_7 and angle 0.
            if (((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 256 /*0x0100*/) == 0) || (app.btl_emy_no[idx - app.btl_ply_max] < 999) || (app.btl_chr_agl[idx] != 0))
            {
                btl_emy_ani_ctrl(app, idx - app.btl_ply_max, -1);
            }
        }

        flg = main_buff;

        app.trans_mode = 0;
    }

    private int emy_draw_rate_get(gameSystem.GameLib app, int idx)
    {
        return 100;
    }

    private int get_btl_obj_layer(gameSystem.GameLib app, int idx, int mode)
    {
        // A battler faded out to alpha 0 goes to KEY_DIR_6, the layer no camera draws (as in
        // g3d_del_req); any other is drawn on the current layer. The one caller passes mode 0.
        if (app.btl_chr_alpha[idx] == 0)
        {
            return KEY_DIR_6;
        }
        return cam_layer;
    }

    private string emy_name_get(gameSystem.GameLib app, int idx)
    {
        return emy_name_get_sub(app, idx, 1);
    }

    /// <summary>
    /// Returns an empty string for player indices; for enemies it builds prefix, name and, in modes
    /// other than 0, a level suffix.
    /// </summary>
    private string emy_name_get_sub(gameSystem.GameLib app, int idx, int mode)
    {
        var string_builder = string.Empty;

        if (idx >= app.btl_ply_max)
        {
            // The prefix is added only while btl_esc_flg is set and mode is not 2.
            if (app.btl_esc_flg && mode != 2)
            {
                string_builder = get_emy_prefix(app, idx);
            }

            // Monsters 999-1004 at angle 0 use the box names; others use the packed battle name.
            if (app.btl_emy_no[idx - app.btl_ply_max] >= 999 && app.btl_emy_no[idx - app.btl_ply_max] < 1005 && app.btl_chr_agl[idx] == 0)
            {
                string_builder += hako_name_tbl[(app.btl_emy_no[idx - app.btl_ply_max] - 999)];
            }
            else
            {
                string_builder += app.btl_mon_name[idx - app.btl_ply_max];
            }

            // When scr_hensu[317] is 999 and the enemy number is not 999, appends a level label
            // with btl_emy_toppa_lv + 1, shown through get_str_large_num.
            if (mode != 0)
            {
                if (app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999)
                {
                    if (app.btl_emy_no[idx - app.btl_ply_max] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999)
                    {
                        string_builder = string_builder + "ＬＶ" + get_str_large_num(app, app.btl_emy_toppa_lv[idx - app.btl_ply_max] + 1, 1);
                    }
                }
            }
        }

        return string_builder;
    }

    /// <summary>
    /// Flag 0x400000 wins over 0x1000000 when both are set; with neither, the prefix is empty.
    /// </summary>
    private string get_emy_prefix(gameSystem.GameLib app, int idx)
    {
        var string_builder = string.Empty;

        if ((app.btl_chr_flg2[idx] & 4194304 /*0x400000*/) != 0)
        {
            string_builder = "Ｇ";
        }
        else if ((app.btl_chr_flg2[idx] & 16777216 /*0x1000000*/) != 0)
        {
            string_builder = "Ｐ";
        }

        return string_builder;
    }

    /// <summary>
    /// Returns 100 when equipment effect 72 applies to idx, otherwise 0.
    /// </summary>
    private int datk_rand_get(gameSystem.GameLib app, int idx)
    {
        int wRet = 0;
        if (soubi_kouka_chk(app, idx, 72) != 0)
        {
            wRet = 100;
        }

        return wRet;
    }

    private int btl_atk_chk(gameSystem.GameLib app, int tag)
    {
        int wRet = 0;
        int wAtk = atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], -1);
        if (app.btl_com_dat != 1)
        {
            wAtk = 0;
        }

        // The target can be hit (1) only when none of flags 0x20000, 0x80000 and 0x1000000 are
        // set.
        if ((app.btl_chr_flg[tag] & (131072 /*0x20000*/ | 524288 /*0x80000*/ | 16777216 /*0x1000000*/)) == 0)
        {
            wRet = 1;
        }

        return wRet;
    }

    /// <summary>
    /// The inner loop leaves j at -1 every time, so the result is the item count plus one, or 0
    /// with no items: 3 items give 4.
    /// </summary>
    private int get_item_draw_height(gameSystem.GameLib app)
    {
        int i;
        int j;
        int wY = 0;

        for (i = 0; i < app.get_item_cnt; i++)
        {
            j = i - 1;

            for (; j >= 0; j--)
            {
            }

            if (j < 0)
            {
                wY++;
            }
        }

        if (app.get_item_cnt > 0)
        {
            wY++;
        }

        return wY;
    }

    /// <summary>
    /// Picks the target of a confused battler: itself, the chosen target, or a random battler on
    /// the chosen target's side.
    /// </summary>
    private int konran_skl_tag_chk(gameSystem.GameLib app, int idx, int tag, int skl_idx)
    {
        int wRet;
        int flg = 0;
        // Commands 2 and 9 with a skill whose column 11 is -102 always return the user itself.
        if (app.btl_com_dat == 2 || app.btl_com_dat == 9)
        {
            if (skill_data_tbl[skl_idx][11] == -102)
            {
                return idx;
            }
        }

        // A KEY_DIR_6-in-100 roll keeps the chosen target.
        if ((srnd(app) % 100) < KEY_DIR_6)
        {
            return tag;
        }

        if ((srnd(app) % 100) < KEY_DIR_ANA_ALL)
        {
            flg = 1;
        }

        // When tag_emy_chr_chg_chk gives 0, the chosen target is kept.
        if (tag_emy_chr_chg_chk(app) == 0)
        {
            return tag;
        }

        // The random pick stays on the target's side: with 4 players and 3 enemies an enemy target
        // gives 4-6; the side's count must be above 0, since modulo by zero throws.
        if (tag >= app.btl_ply_max)
        {
            wRet = (srnd(app) % (app.btl_emy_max)) + app.btl_ply_max;
            tag = target_reset(app, wRet, 1);
        }
        else
        {
            wRet = srnd(app) % (app.btl_ply_max);
            tag = target_reset(app, wRet, 1);
        }

        return tag;
    }
}
