/*
 * Builds each party member's stats and stores them in the shared app.scr_hensu array. It also
 * holds the party-versus-area level checks, the placement-index rolls and a set of math and 2D
 * drawing wrappers. lvup_dat_set reads a character's level, gets each base stat from
 * lv_base_data_get and writes it into the base slot. It then calls stat_add_set in mode 1, which
 * reapplies the caps and runs all_stat_add to recompute the percentage bonuses from equipment,
 * jewels and skills. Each of stats 0-5 is spread over a base, a trained and an equipment slot per
 * character, and get_stat sums them. Stat 0 is capped at 9999 and uses slot pairs read and written
 * through the sint_*2 helpers; the other stats are capped at 999.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// アプリケーション
public partial class gameSystem
{

    // growth ranks in percent of stat_tbl
    private int[] lvup_par_tbl = new int[]{ 100 };
    // by character 0-7: growth rank and fixed offset of stats 0-5; every character grows at rank 0
    private int[][] chr_up_rank = new int[][]{
        new int[]{ 0, 0, 0, 0, 0, 0 }, new int[]{ 0, 0, 0, 0, 0, 0 }, new int[]{ 0, 0, 0, 0, 0, 0 }, new int[]{ 0, 0, 0, 0, 0, 0 },
        new int[]{ 0, 0, 0, 0, 0, 0 }, new int[]{ 0, 0, 0, 0, 0, 0 }, new int[]{ 0, 0, 0, 0, 0, 0 }, new int[]{ 0, 0, 0, 0, 0, 0 },
    };
    /// <summary>
    /// Added after the percentage scaling in lv_base_data_get, so the growth rank never multiplies
    /// it; indexed [character][stat] like chr_up_rank.
    /// </summary>
    private int[][] chr_stat_hosei = new int[][]{
        new int[]{ 0, 0, 0, 0, 0, 0 }, new int[]{ 0, 0, 0, 0, 0, 0 }, new int[]{ 0, 0, 0, 0, 0, 0 }, new int[]{ 0, 0, 0, 0, 0, 0 },
        new int[]{ 0, 0, 0, 0, 0, 0 }, new int[]{ 0, 0, 0, 0, 0, 0 }, new int[]{ 0, 0, 0, 0, 0, 0 }, new int[]{ 0, 0, 0, 0, 0, 0 },
    };
    // level 0-98 rows of stats 0-5, rising by the steps lv_base_data_get adds past 99 (50, 7, 2)
    private short[][] stat_tbl = new short[][]{
        new short[]{50,7,2,2,2,2}, new short[]{100,14,4,4,4,4}, new short[]{150,21,6,6,6,6}, new short[]{200,28,8,8,8,8}, new short[]{250,35,10,10,10,10},
        new short[]{300,42,12,12,12,12}, new short[]{350,49,14,14,14,14}, new short[]{400,56,16,16,16,16}, new short[]{450,63,18,18,18,18}, new short[]{500,70,20,20,20,20},
        new short[]{550,77,22,22,22,22}, new short[]{600,84,24,24,24,24}, new short[]{650,91,26,26,26,26}, new short[]{700,98,28,28,28,28}, new short[]{750,105,30,30,30,30},
        new short[]{800,112,32,32,32,32}, new short[]{850,119,34,34,34,34}, new short[]{900,126,36,36,36,36}, new short[]{950,133,38,38,38,38}, new short[]{1000,140,40,40,40,40},
        new short[]{1050,147,42,42,42,42}, new short[]{1100,154,44,44,44,44}, new short[]{1150,161,46,46,46,46}, new short[]{1200,168,48,48,48,48}, new short[]{1250,175,50,50,50,50},
        new short[]{1300,182,52,52,52,52}, new short[]{1350,189,54,54,54,54}, new short[]{1400,196,56,56,56,56}, new short[]{1450,203,58,58,58,58}, new short[]{1500,210,60,60,60,60},
        new short[]{1550,217,62,62,62,62}, new short[]{1600,224,64,64,64,64}, new short[]{1650,231,66,66,66,66}, new short[]{1700,238,68,68,68,68}, new short[]{1750,245,70,70,70,70},
        new short[]{1800,252,72,72,72,72}, new short[]{1850,259,74,74,74,74}, new short[]{1900,266,76,76,76,76}, new short[]{1950,273,78,78,78,78}, new short[]{2000,280,80,80,80,80},
        new short[]{2050,287,82,82,82,82}, new short[]{2100,294,84,84,84,84}, new short[]{2150,301,86,86,86,86}, new short[]{2200,308,88,88,88,88}, new short[]{2250,315,90,90,90,90},
        new short[]{2300,322,92,92,92,92}, new short[]{2350,329,94,94,94,94}, new short[]{2400,336,96,96,96,96}, new short[]{2450,343,98,98,98,98}, new short[]{2500,350,100,100,100,100},
        new short[]{2550,357,102,102,102,102}, new short[]{2600,364,104,104,104,104}, new short[]{2650,371,106,106,106,106}, new short[]{2700,378,108,108,108,108}, new short[]{2750,385,110,110,110,110},
        new short[]{2800,392,112,112,112,112}, new short[]{2850,399,114,114,114,114}, new short[]{2900,406,116,116,116,116}, new short[]{2950,413,118,118,118,118}, new short[]{3000,420,120,120,120,120},
        new short[]{3050,427,122,122,122,122}, new short[]{3100,434,124,124,124,124}, new short[]{3150,441,126,126,126,126}, new short[]{3200,448,128,128,128,128}, new short[]{3250,455,130,130,130,130},
        new short[]{3300,462,132,132,132,132}, new short[]{3350,469,134,134,134,134}, new short[]{3400,476,136,136,136,136}, new short[]{3450,483,138,138,138,138}, new short[]{3500,490,140,140,140,140},
        new short[]{3550,497,142,142,142,142}, new short[]{3600,504,144,144,144,144}, new short[]{3650,511,146,146,146,146}, new short[]{3700,518,148,148,148,148}, new short[]{3750,525,150,150,150,150},
        new short[]{3800,532,152,152,152,152}, new short[]{3850,539,154,154,154,154}, new short[]{3900,546,156,156,156,156}, new short[]{3950,553,158,158,158,158}, new short[]{4000,560,160,160,160,160},
        new short[]{4050,567,162,162,162,162}, new short[]{4100,574,164,164,164,164}, new short[]{4150,581,166,166,166,166}, new short[]{4200,588,168,168,168,168}, new short[]{4250,595,170,170,170,170},
        new short[]{4300,602,172,172,172,172}, new short[]{4350,609,174,174,174,174}, new short[]{4400,616,176,176,176,176}, new short[]{4450,623,178,178,178,178}, new short[]{4500,630,180,180,180,180},
        new short[]{4550,637,182,182,182,182}, new short[]{4600,644,184,184,184,184}, new short[]{4650,651,186,186,186,186}, new short[]{4700,658,188,188,188,188}, new short[]{4750,665,190,190,190,190},
        new short[]{4800,672,192,192,192,192}, new short[]{4850,679,194,194,194,194}, new short[]{4900,686,196,196,196,196}, new short[]{4950,693,198,198,198,198},
    };
    // per area (= field), the level monster_lv_chk compares the party with
    private short[] map_monster_lv_tbl = new short[]{
        0, 3, 6, 9, 12, 15, 18, 21, 24, 27, 30, 33, 36, 39, 42,
        45, 48, 51, 54, 57, 60, 63, 66, 69, 72, 75, 78, 81, 84,
    };
    // experience to the next level, for levels 0-97
    private int[] ply_next_lv = new int[]{
        100, 200, 300, 400, 500, 600, 700, 800, 900, 1000, 1100, 1200, 1300, 1400,
        1500, 1600, 1700, 1800, 1900, 2000, 2100, 2200, 2300, 2400, 2500, 2600, 2700, 2800,
        2900, 3000, 3100, 3200, 3300, 3400, 3500, 3600, 3700, 3800, 3900, 4000, 4100, 4200,
        4300, 4400, 4500, 4600, 4700, 4800, 4900, 5000, 5100, 5200, 5300, 5400, 5500, 5600,
        5700, 5800, 5900, 6000, 6100, 6200, 6300, 6400, 6500, 6600, 6700, 6800, 6900, 7000,
        7100, 7200, 7300, 7400, 7500, 7600, 7700, 7800, 7900, 8000, 8100, 8200, 8300, 8400,
        8500, 8600, 8700, 8800, 8900, 9000, 9100, 9200, 9300, 9400, 9500, 9600, 9700, 9800,
    };
    private int[] ply_next_lv2 = new int[]{ 9900, };
    
    // per difficulty scr_flg[140] 0-3: 2 scales enemies by 120 (gameSystem.BattleInit.cs), 3 one step more
    private int[] slv_late = new int[]{ 100, 100, 120, 140, };
    
    /// <summary>
    /// Draws one map cell from a tile sheet laid out row by row, with map_cel_line_x cells per row.
    /// Example: idx 25 with 10 cells per row and 16-pixel cells takes its source from (5*16, 2*16)
    /// = (80, 32). An idx at or above SYS_KEY_BUTTON_ON draws nothing.
    /// </summary>
    private void id_drawImageNum(GameLib app, int idx, int x, int y)
    {
        if (idx >= SYS_KEY_BUTTON_ON)
        {
            return;
        }
        
        int sx = (idx % app.map_cel_line_x) * app.map_cel_size;
        int sy = (idx / app.map_cel_line_x) * app.map_cel_size;
        drawAtPointMapBuff_Write_id(shared_data.map_write_texture, x, y, sx, sy, app.map_cel_size, app.map_cel_size, 1);
    }

    /// <summary>
    /// Returns the level-table value of stat get_stat for character idx. It scales the stat_tbl row
    /// by the growth-rank percentage, truncates with integer division, then adds the flat offset.
    /// Levels of 99 and above reuse row 98 and add one step per level beyond it. Example: stat 1 at
    /// level 100 with rank 0 (100%) and offset 0 gives 693 + ((100 + 1) - 99) * 7 = 707. lv must
    /// not be negative, because it indexes stat_tbl directly.
    /// </summary>
    private int lv_base_data_get(GameLib app, int get_stat, int idx, int lv)
    {
        int ret;
        
        if (lv < 99)
        {
            // chr_up_rank must hold a valid index into lvup_par_tbl, which has a single entry
            // here, so rank 0 (100%) is the only usable rank.
            ret = ((stat_tbl[lv][get_stat] * lvup_par_tbl[chr_up_rank[idx][get_stat]] / 100) + chr_stat_hosei[idx][get_stat]);
        }
        else
        {
            ret = ((stat_tbl[98][get_stat] * lvup_par_tbl[chr_up_rank[idx][get_stat]] / 100) + chr_stat_hosei[idx][get_stat]);

            if (get_stat == 0)
            {
                // Stat 0 steps by the constant KEY_DIR_ANA_ALL, stat 1 by 7 and stats 2-5 by 2. At
                // level 99 the factor is 1, so the values carry on from row 98 by one step.
                ret += ((lv + 1) - 99) * KEY_DIR_ANA_ALL;
            }
            else if (get_stat == 1)
            {
                ret += ((lv + 1) - 99) * 7;
            }
            else
            {
                ret += ((lv + 1) - 99) * 2;
            }
        }
        
        return ret;
    }

    /// <summary>
    /// Rebuilds all six base stats of character idx from its level at scr_hensu[738 + idx]. After
    /// each stat it calls stat_add_set in mode 1 with num 0, which keeps the trained value but
    /// reapplies the caps and reruns all_stat_add. After the HP and slot-410 writes below, it
    /// updates the next-level experience counter at 746 + idx*2, which takes two entries per
    /// character. exp_flg 0 adds to it, 2 replaces it, and any other value leaves it alone.
    /// </summary>
    private void lvup_dat_set(GameLib app, int idx, int exp_flg)
    {
        int work;
        
        work = lv_base_data_get(app, 0, idx, app.scr_hensu[738 + idx]);
        // Stat 0 is written as the 402/1123 slot pair, the same pair that get_stat and
        // stat_add_set read for it.
        sint_set2(app, app.scr_hensu, 402 + idx, 1123 + idx, work);
        // Passing num 0 in mode 1 changes nothing in the trained slot but still trims the base so
        // that base + trained stays within the cap, then refreshes the equipment bonuses.
        stat_add_set(app, idx, 0, 0, 1);
        
        app.scr_hensu[418 + idx] = (short)lv_base_data_get(app, 1, idx, app.scr_hensu[738 + idx]);
        stat_add_set(app, idx, 1, 0, 1);

        app.scr_hensu[474 + idx] = (short)lv_base_data_get(app, 2, idx, app.scr_hensu[738 + idx]);
        stat_add_set(app, idx, 2, 0, 1);

        app.scr_hensu[490 + idx] = (short)lv_base_data_get(app, 3, idx, app.scr_hensu[738 + idx]);
        stat_add_set(app, idx, 3, 0, 1);

        app.scr_hensu[498 + idx] = (short)lv_base_data_get(app, 4, idx, app.scr_hensu[738 + idx]);
        stat_add_set(app, idx, 4, 0, 1);

        app.scr_hensu[506 + idx] = (short)lv_base_data_get(app, 5, idx, app.scr_hensu[738 + idx]);
        stat_add_set(app, idx, 5, 0, 1);

        //HP
        sint_set2(app, app.scr_hensu, 394 + idx, 1115 + idx, chr_para_get(app, idx, 8));

        //鍛錬値と武器の分強化させる
        app.scr_hensu[410 + idx] = (short)(app.scr_hensu[418 + idx] + app.scr_hensu[554 + idx] + app.scr_hensu[730 + idx]);
        
        //次のlvまでの経験値
        if (app.scr_hensu[738 + idx] < 98)
        {
            // For levels 0-97 the requirement comes from ply_next_lv[level]. Adding keeps whatever
            // the counter held before, while flag 2 overwrites it.
            if (exp_flg == 0)
            {
                sint_add(app, app.scr_hensu, 746 + (idx * 2), ply_next_lv[app.scr_hensu[738 + idx]]);
            }
            else if (exp_flg == 2)
            {
                sint_set(app, app.scr_hensu, 746 + (idx * 2), ply_next_lv[app.scr_hensu[738 + idx]]);
            }
        }
        else  //限界値
        {
            // ply_next_lv has 98 entries, indexed 0-97, so from level 98 on there is no next
            // requirement and the counter is zeroed.
            sint_set(app, app.scr_hensu, 746 + (idx * 2), 0);
        }
    }

    /// <summary>
    /// Recomputes the percentage bonuses of character chr. It first sums per-stat percentages into
    /// par_dat from the nine equipment slots, the weapon's jewel and get_skill_per_up, and clamps
    /// each sum at -100. For stats 0-5 it turns (base + trained) * percent / 100 into the equipment
    /// slot and trims it so the total stays at 9999 or 999. For entries 6 and 7 it writes the
    /// result into chr_add_stat instead. With hp_mode 0 it also lowers current HP and slot 410 when
    /// they now exceed the totals.
    /// </summary>
    private void all_stat_add( GameLib app, int chr, int hp_mode ){
        int i, j, work, key_idx, jewel_idx;
        // Entries 0-5 are the six stats in chr_w_org order; entries 6 and 7 are the extra values
        // stored at chr_add_stat[6] and chr_add_stat[7].
        int[] par_dat = new int[8];
        int[] w_stat_adr = new int[]{ 722, 730, 936, 944, 960, 952 };//補正額（武器のステータスを加算する）
        int[] chr_add_stat = new int[]{ 546, 554, 562, 570, 586, 578, 968, 976 };//人物の鍛練値
        int[] chr_w_org = new int[]{ 402, 418, 474, 490, 498, 506 };
        
        // key_idx first serves as the count of equipment slots read from soubi_idx_tbl, and is
        // reused below as each computed bonus.
        key_idx = 9;

        //装備から付与するステータスの割合を取得
        for( i = 0; i < 8; i++ )
        {
            par_dat[i] = 0;
        }
        
        for (i = 0; i < key_idx; i++)
        {
            if ( i == 0 )
            {//武器
                // The weapon slot counts only item ids 100-219, and other slots count ids 100-399.
                // Both read equ_up_stat_tbl at row id - 100, so weapon 105 adds row 5.
                if (( app.scr_hensu[soubi_idx_tbl[i] + chr] >= 100 ) && ( app.scr_hensu[soubi_idx_tbl[i] + chr] < 220 ))
                {//装備中
                    for( j = 0; j < 8; j++ )
                    {
                        par_dat[j] += equ_up_stat_tbl[app.scr_hensu[soubi_idx_tbl[i] + chr] - 100][j];
                    }
                    
                    //宝石のステ加算
                    jewel_idx = app.scr_hensu[1734 + chr];
                    // The weapon has four jewel entries, j = 0-3. get_wep_param(…, 10 + j) gives
                    // the stat type and (…, 2 + j) the amount. Types 1-4 feed
                    // par_dat[2]-par_dat[5], type 5 feeds par_dat[0], type 6 feeds par_dat[1], and
                    // any other type is ignored.
                    for( j = 0; j < 4; j++ )
                    {
                        switch( get_wep_param(app, jewel_idx, 10 + j) ){
                        case 1://腕力
                            work = get_wep_param(app, jewel_idx, 2 + j);
                            par_dat[2] += work;
                            break;
                            
                        case 2://体力
                            work = get_wep_param(app, jewel_idx, 2 + j);
                            par_dat[3] += work;
                            break;
                            
                        case 3://速さ
                            work = get_wep_param(app, jewel_idx, 2 + j);
                            par_dat[4] += work;
                            break;
                            
                        case 4://幸運
                            work = get_wep_param(app, jewel_idx, 2 + j);
                            par_dat[5] += work;
                            break;
    
                        case 5://攻撃
                            work = get_wep_param(app, jewel_idx, 2 + j);
                            par_dat[0] += work;
                            break;
                            
                        case 6://防御
                            work = get_wep_param(app, jewel_idx, 2 + j);
                            par_dat[1] += work;
                            break;
                        }
                    }
                }
            }
            else
            {
                if( app.scr_hensu[soubi_idx_tbl[i] + chr] >= 100 && app.scr_hensu[soubi_idx_tbl[i] + chr] < 400 )
                {//装備中
                    for( j = 0; j < 8; j++ )
                    {
                        par_dat[j] += equ_up_stat_tbl[app.scr_hensu[soubi_idx_tbl[i] + chr] - 100][j];
                    }
                }
            }
        }

        //習得スキルによる～\\
        get_skill_per_up(app, chr, par_dat);
        
        //鍛錬値を取得して装備の補正を掛けたステータスを作る
        for( i = 0; i < 8; i++ )
        {
            // At -100 the bonus below comes out as exactly -(base + trained) with no remainder, so
            // the total drops to 0 and never below it.
            if (par_dat[i] < -100)
            {//補正-100％がベース
                par_dat[i] = -100;
            }
        }
        
        for( i = 0; i < 8; i++ )
        {
            if (i < 6)
            {
                if (i == 0)
                {//HPの計算との体力は体力の9999まで
                    // The bonus rounds upward when the product leaves a remainder. Example: a base
                    // + trained of 250 at 3% gives 750 / 100 = 7, remainder 50, so 8 is stored.
                    work = sint_get2(app, app.scr_hensu, chr_w_org[i] + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, chr_add_stat[i] + chr, 1131 + chr);
                    key_idx = work * par_dat[i] / 100;
                    if (((work * par_dat[i]) % 100) != 0)
                    {
                        key_idx++;
                    }
                    sint_set2(app, app.scr_hensu, w_stat_adr[i] + chr, 1139 + chr, key_idx);
                }
                else
                {//力の主人公足は装備品含んで999まで
                    // The same rounding as stat 0, but on single slots.
                    work = app.scr_hensu[chr_w_org[i] + chr] + app.scr_hensu[chr_add_stat[i] + chr];
                    key_idx = work * par_dat[i] / 100;
                    if (((work * par_dat[i]) % 100) != 0)
                    {
                        key_idx++;
                    }
                    app.scr_hensu[w_stat_adr[i] + chr] = (short)key_idx;
                }

                if (i == 0)
                {//HPの計算は実際の加算後にかく\\
                    // chr_para_get(…, 8) is read again after the new bonus is written. When it
                    // reaches 9999, the bonus is cut so that base + trained + bonus comes to
                    // exactly 9999.
                    work = chr_para_get(app, chr, 8);
                    if (work >= 9999)
                    {//装備と宝石でのHP上限は9999今までは値が変わっただけで足りてない部分が見えていなかった
                        sint_set2(app, app.scr_hensu, w_stat_adr[i] + chr, 1139 + chr, 9999 - (sint_get2(app, app.scr_hensu, chr_w_org[i] + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, chr_add_stat[i] + chr, 1131 + chr)));
                    }

                    // Current HP (the 394/1115 pair) only moves down here: it is set to value 8
                    // only when value 8 is not above value 6.
                    if (hp_mode == 0 && chr_para_get(app, chr, 8) <=  chr_para_get(app, chr, 6))
                    {//戦闘での使用につきスキル補正を足した値をhp変数にセット
                        sint_set2(app, app.scr_hensu, 394 + chr, 1115 + chr, chr_para_get(app, chr, 8));
                    }
                }
                else if (i == 1)
                {//力と速さはフルステ999を上限とする
                    // If base + trained + bonus passes 999, the bonus, not the base, is trimmed.
                    // Example: 900 + 50 + 100 makes the bonus 49.
                    work = app.scr_hensu[chr_w_org[i] + chr] + app.scr_hensu[chr_add_stat[i] + chr] + app.scr_hensu[w_stat_adr[i] + chr];
                    if ( work > 999 )
                    {
                        app.scr_hensu[w_stat_adr[i] + chr] = (short)(999 - (app.scr_hensu[chr_w_org[i] + chr] + app.scr_hensu[chr_add_stat[i] + chr]));
                    }

                    // Slot 410 is only lowered here, to the capped total; stat_add_set applies the
                    // same rule.
                    if (hp_mode == 0 && ( app.scr_hensu[chr_w_org[i] + chr] + app.scr_hensu[chr_add_stat[i] + chr] + app.scr_hensu[w_stat_adr[i] + chr]) < app.scr_hensu[410 + chr] )
                    {//攻撃力判定と武器スキル判定用の値を足されたステータスで置き換え
                        app.scr_hensu[410 + chr] = (short)( app.scr_hensu[chr_w_org[i] + chr] + app.scr_hensu[chr_add_stat[i] + chr] + app.scr_hensu[w_stat_adr[i] + chr]);
                    }
                }
                else
                {
                    work = app.scr_hensu[chr_w_org[i] + chr] + app.scr_hensu[chr_add_stat[i] + chr] + app.scr_hensu[w_stat_adr[i] + chr];
                    if ( work > 999 )
                    {
                        app.scr_hensu[w_stat_adr[i] + chr] = (short)(999 - (app.scr_hensu[chr_w_org[i] + chr] + app.scr_hensu[chr_add_stat[i] + chr]));
                    }
                }
            }
            else
            {
                // Entries 6 and 7 start from the totals of stats 2 and 3 (2 + (i - 6)). When
                // equipment slot i - 6 holds an id of 100-399, they add the weapon value from
                // get_equ_wep_atk or the armour value from amr_def_tbl. Example: entry 7 with a
                // stat-3 total of 200, armour 40 and 10% gives 24. The result replaces
                // chr_add_stat[i] rather than adding to it.
                work = app.scr_hensu[chr_w_org[2 + (i - 6)] + chr] + app.scr_hensu[chr_add_stat[2 + (i-6)] + chr] + app.scr_hensu[w_stat_adr[2 + (i- 6)] + chr];
                if (app.scr_hensu[soubi_idx_tbl[(i - 6)] + chr] >= 100 && app.scr_hensu[soubi_idx_tbl[(i - 6)] + chr] < 400)
                {//防御系で補正を考慮
                    if (i == 6)
                    {
                        work += get_equ_wep_atk(app, chr, 3);
                    }
                    else
                    {
                        work += amr_def_tbl[app.scr_hensu[soubi_idx_tbl[(i - 6)] + chr] - 220];
                    }
                }

                key_idx = work * par_dat[i] / 100;
                if (((work * par_dat[i]) % 100) != 0)
                {
                    key_idx++;
                }
                app.scr_hensu[chr_add_stat[i] + chr] = (short)key_idx;
            }
        }
    }

    /// <summary>
    /// Changes the trained value of stat idx (0-5) for character chr; any idx of 6 or more returns
    /// at once. Mode 0 sets the trained slot to num, mode 1 adds num and reruns all_stat_add, and
    /// any other mode reloads the base of stats 2-5 from the level table. Every mode then checks
    /// the total of all three slots against the cap and trims the base slot. Example: base 190,
    /// trained 800, equipment 20 gives 1010, so the base becomes 999 - 820 = 179.
    /// </summary>
    private void stat_add_set(GameLib app, int chr, int idx, int num, int mode)
    {
        int work;
        int[] w_stat_adr = new int[]{ 722, 730, 936,944, 960,952 };
        int[] chr_add_stat = new int[]{ 546, 554, 562,570,586,578 };
        int[] chr_w_org = new int[]{ 402, 418, 474, 490, 498, 506 };

        if (idx >= 6)
        {
            return;
        }

        // Mode 0 does not call all_stat_add, so the equipment slot keeps the bonus computed from
        // the old trained value until the next recompute.
        if ( mode == 0 )
        {
            if( idx == 0 )
            {
                sint_set2(app, app.scr_hensu, chr_add_stat[idx] + chr, 1131 + chr, num );
            }
            else
            {
                app.scr_hensu[chr_add_stat[idx] + chr] = (short)num;
            }
        }
        else if( mode == 1 ){/* Mode 1: 鍛えた値を増加 */
            if( idx == 0 ){
                sint_add2(app, app.scr_hensu, chr_add_stat[idx] + chr, 1131 + chr, num );
                // In this first check the equipment slot is left out: base + trained alone is held
                // to 9999 before all_stat_add recomputes the bonus.
                work = sint_get2(app, app.scr_hensu, chr_w_org[idx] + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, chr_add_stat[idx] + chr, 1131 + chr );
                if (work > 9999)
                {
                    sint_set2(app, app.scr_hensu, chr_w_org[idx] + chr, 1123 + chr, 9999 - sint_get2(app, app.scr_hensu, chr_add_stat[idx] + chr, 1131 + chr));
                }
            }
            else if( idx == 1 )
            {
                app.scr_hensu[chr_add_stat[idx] + chr] += (short)num;
                work = app.scr_hensu[chr_w_org[idx] + chr] + app.scr_hensu[chr_add_stat[idx] + chr];
                if (work > 999)
                {
                    app.scr_hensu[chr_w_org[idx] + chr] = (short)(999 - app.scr_hensu[chr_add_stat[idx] + chr]);
                }
            }
            else
            {
                app.scr_hensu[chr_add_stat[idx] + chr] += (short)num;
                work = app.scr_hensu[chr_w_org[idx] + chr] + app.scr_hensu[chr_add_stat[idx] + chr];
                if (work > 999)
                {
                    app.scr_hensu[chr_w_org[idx] + chr] = (short)(999 - app.scr_hensu[chr_add_stat[idx] + chr]);
                }
            }
            
            // hp_mode 0 lets all_stat_add lower current HP and slot 410 as well. The cap checks
            // below then run on the refreshed equipment slot.
            all_stat_add( app, chr, 0 );
        }
        else 
        {
            // Stats 0 and 1 are left untouched in this mode; lvup_dat_set writes them itself
            // before calling.
            if (idx > 1)
            {
                app.scr_hensu[chr_w_org[idx] + chr] = (short)lv_base_data_get( app, idx, chr, app.scr_hensu[738 + chr] );
            }
        }
        
        if( idx == 0 )
        {
            work = sint_get2(app, app.scr_hensu, chr_w_org[idx] + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, chr_add_stat[idx] + chr , 1131 + chr ) + sint_get2(app, app.scr_hensu, w_stat_adr[idx] + chr , 1139 + chr );
            if ( work > 9999 )
            {
                sint_set2(app, app.scr_hensu, chr_w_org[idx] + chr, 1123 + chr, 9999 - ( sint_get2(app, app.scr_hensu, chr_add_stat[idx] + chr, 1131 + chr) + sint_get2(app, app.scr_hensu, w_stat_adr[idx] + chr, 1139 + chr ) ) );
            }
            
            // Current HP is lowered to the new stat-0 total but never raised, so losing a bonus
            // can cut HP while gaining one leaves it as it is.
            if( sint_get2(app, app.scr_hensu, chr_w_org[idx] + chr, 1123 + chr ) + sint_get2(app, app.scr_hensu, chr_add_stat[idx] + chr, 1131 + chr ) + sint_get2(app, app.scr_hensu, w_stat_adr[idx] + chr, 1139 + chr ) < sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) )
            {//HPについてはステータス増減と同時に値の足しこみ。攻撃系で合わない分の切り捨てはHP使用の直前に行う
                sint_set2(app, app.scr_hensu, 394 + chr, 1115 + chr, sint_get2(app, app.scr_hensu, chr_w_org[idx] + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, chr_add_stat[idx] + chr, 1131 + chr) + sint_get2(app, app.scr_hensu, w_stat_adr[idx] + chr, 1139 + chr ) );
            }
        }
        else if( idx == 1 )
        {
            work = app.scr_hensu[chr_w_org[idx] + chr] + app.scr_hensu[chr_add_stat[idx] + chr] + app.scr_hensu[w_stat_adr[idx] + chr];
            if ( work > 999 )
            {
                app.scr_hensu[chr_w_org[idx] + chr] = (short)(999 - (app.scr_hensu[chr_add_stat[idx] + chr] + app.scr_hensu[w_stat_adr[idx] + chr]));
            }

            // Slot 410 follows the same rule: it drops to the capped stat-1 total when it is above
            // it.
            if( app.scr_hensu[chr_w_org[idx] + chr] + app.scr_hensu[chr_add_stat[idx] + chr] + app.scr_hensu[w_stat_adr[idx] + chr] < app.scr_hensu[410 + chr] )
            {//攻撃系はスキル計算用の攻撃力変数も加算したものにかえる
                app.scr_hensu[410 + chr] = (short)(app.scr_hensu[chr_w_org[idx] + chr] + app.scr_hensu[chr_add_stat[idx] + chr] + app.scr_hensu[w_stat_adr[idx] + chr]);
            }
        }
        else
        {
            work = app.scr_hensu[chr_w_org[idx] + chr] + app.scr_hensu[chr_add_stat[idx] + chr] + app.scr_hensu[w_stat_adr[idx] + chr];
            if ( work > 999 )
            {
                app.scr_hensu[chr_w_org[idx] + chr] = (short)(999 - (app.scr_hensu[chr_add_stat[idx] + chr] + app.scr_hensu[w_stat_adr[idx] + chr]));
            }
        }
    }

    /// <summary>
    /// Returns the value of stat idx for character chr. Mode 0 returns the total of the base,
    /// trained and equipment slots. Mode 2 records the nine equipment ids and passes 9999 to
    /// item_soubi_sub for each slot. It then reads the total and passes the recorded ids back. Any
    /// other mode returns the level-table base plus the trained value, ignoring the stored base and
    /// the equipment slot.
    /// </summary>
    private int get_stat( GameLib app, int chr, int idx, int mode )
    {
        int[] w_stat_adr = new int[]{ 722, 730, 936,944,960,952 };
        int[] chr_add_stat = new int[]{ 546, 554, 562,570,586,578 };
        int[] chr_w_org = new int[]{ 402, 418, 474, 490 ,498,506};
        int[] work_equ = new int[9];
        
        if( mode == 0 )
        {
            if( idx == 0 )
            {
                return sint_get2(app, app.scr_hensu, chr_w_org[idx] + chr , 1123 + chr ) + sint_get2(app, app.scr_hensu, chr_add_stat[idx] + chr , 1131 + chr ) + sint_get2(app, app.scr_hensu, w_stat_adr[idx] + chr , 1139 + chr );
            }
            else
            {
                return app.scr_hensu[chr_w_org[idx] + chr] + app.scr_hensu[chr_add_stat[idx] + chr] + app.scr_hensu[w_stat_adr[idx] + chr];
            }
        }
        else if( mode == 2 )
        {
            int i, ret,num;
            num = 0;
            
            for( i = 0; i < 9; i++ )
            {
                work_equ[i] = app.scr_hensu[soubi_idx_tbl[i] + chr];
                if( i == 0 )
                {
                    // The jewel value at 1734 + chr is read before the item_soubi_sub calls,
                    // because it has to be packed back with the weapon afterwards.
                    num = app.scr_hensu[1734 + chr];
                }
                item_soubi_sub( app, i, 9999, chr, -1, 1, 1, false );
            }
            
            if( idx == 0 )
            {
                ret = sint_get2(app, app.scr_hensu, chr_w_org[idx] + chr, 1123 + chr ) + sint_get2(app, app.scr_hensu, chr_add_stat[idx] + chr , 1131 + chr ) + sint_get2(app, app.scr_hensu, w_stat_adr[idx] + chr , 1139 + chr );
            }
            else
            {
                ret = app.scr_hensu[chr_w_org[idx] + chr] + app.scr_hensu[chr_add_stat[idx] + chr] + app.scr_hensu[w_stat_adr[idx] + chr];
            }
            
            for( i = 0; i < 9; i++ )
            {
                // Only slots whose recorded id is zero or positive are passed back to
                // item_soubi_sub.
                if( work_equ[i] >= 0 )
                {
                    if( i == 0 && num > 0 )
                    {
                        // The weapon id goes back with the jewel value packed in: the low 16 bits
                        // hold the id and bits 16-23 the jewel. Example: id 105 with jewel 3 gives
                        // (3 << 16) | 105 = 196713.
                        work_equ[i] = ( (num & 255) << 16 ) | (work_equ[i] & 65535);
                    }
                    item_soubi_sub( app, i, work_equ[i], chr, -1, 1, 1, false );
                }
            }
            
            return ret;
        }
        else
        {
            if( idx == 0 )
            {
                return ( lv_base_data_get( app, idx, chr, app.scr_hensu[738 + chr] ) + sint_get2(app, app.scr_hensu, chr_add_stat[idx] + chr, 1131 + chr) );
            }
            else
            {
                return ( lv_base_data_get( app, idx, chr, app.scr_hensu[738 + chr] ) + app.scr_hensu[chr_add_stat[idx] + chr] );
            }
        }
    }

    /// <summary>
    /// Picks an index for the cell the player stands on, converting pixel position to cell by
    /// map_cel_size. The cell's group from monster_group_get selects a pair in mon_tbl: the even
    /// entry is the starting index and the odd entry goes to emy_takara_num. The code then rolls
    /// repeatedly: a roll of srnd(app) % 100 below 75 stops, otherwise the index drops by one, and
    /// it never goes below 0. A group below 0 returns -1 without reading the table. A start entry
    /// of -1 skips the rolls.
    /// </summary>
    private int haichi_kibako_idx( GameLib app )
    {
        int haichi_idx;
        int i, emx, emy, emgp, max;
        sbyte[] mon_tbl = new sbyte[]{
            -1, 1, -1, 1, 0, 1, 0, 1, 0, 1, 1, 1, 1, 1, 1, 1,
            2, 1, 2, 1, 2, 1, 3, 1, 4, 1, 5, 1, 5, 1, 5, 1,
            5, 1, 5, 1, 5, 1, 5, 1, -1, 1, -1, 1, 0, 1, 0, 1,
            0, 1, 0, 1, 1, 1, 1, 1, 1, 1, 1, 1, 2, 1, 2, 1,
            3, 1, 3, 1, 3, 1, 3, 1, 4, 1, 4, 1, 4, 1, 4, 1,
            4, 1, 5, 1, 5, 1, 5, 1, 2, 1, 3, 1, -1, 1, -1, 1,
            -1, 1, -1, 1,
        };

        haichi_idx = -1;

        emx = app.gchr_x[app.plyIdx] / app.map_cel_size;
        emy = app.gchr_y[app.plyIdx] / app.map_cel_size;
        emgp = monster_group_get( app, emx, emy );
        
        if( emgp >= 0 )
        {
            int mon_base = mon_tbl[emgp * 2];
            haichi_idx = mon_base;
            max = mon_base;
            app.emy_takara_num = mon_tbl[emgp * 2 + 1];
            
            // Example with a start of 3: the result is 3 on the first stopping roll, 2 on the
            // second and 1 on the third, and 0 after three failed rolls.
            for( i = 0; i < max; i++ )
            {
                if( ( srnd(app) % 100 ) < 75 || haichi_idx == 0 )
                {
                    break;
                }
                haichi_idx--;
            }
        }
        
        return haichi_idx;
    }

    /// <summary>
    /// Works the same way as haichi_kibako_idx, using the same pair table, but reads map_emy_data
    /// directly and stores the odd entry in emy_iwa_num.
    /// </summary>
    private int haichi_iwa_idx( GameLib app )
    {
        int haichi_idx;
        int i, emx, emy, emgp, max;
        sbyte[] mon_tbl = new sbyte[]{
            -1, 1, -1, 1, 0, 1, 0, 1, 0, 1, 1, 1, 1, 1, 1, 1,
            2, 1, 2, 1, 2, 1, 3, 1, 4, 1, 5, 1, 5, 1, 5, 1,
            5, 1, 5, 1, 5, 1, 5, 1, -1, 1, -1, 1, 0, 1, 0, 1,
            0, 1, 0, 1, 1, 1, 1, 1, 1, 1, 1, 1, 2, 1, 2, 1,
            3, 1, 3, 1, 3, 1, 3, 1, 4, 1, 4, 1, 4, 1, 4, 1,
            4, 1, 5, 1, 5, 1, 5, 1, 2, 1, 3, 1, -1, 1, -1, 1,
            -1, 1, -1, 1,
        };

        haichi_idx = -1;

        emx = app.gchr_x[app.plyIdx] / app.map_cel_size;
        emy = app.gchr_y[app.plyIdx] / app.map_cel_size;
        emgp = app.map_emy_data[emx][emy];
        
        if( emgp >= 0 )
        {
            int mon_base = mon_tbl[emgp * 2];
            haichi_idx = mon_base;
            max = mon_base;
            app.emy_iwa_num = mon_tbl[emgp * 2 + 1];
            
            for( i = 0; i < max; i++ )
            {
                if( ( srnd(app) % 100 ) < 75 || haichi_idx == 0 )
                {
                    break;
                }
                haichi_idx--;
            }
        }
        
        return haichi_idx;
    }

    /// <summary>
    /// Returns 0 when the party is strong enough for the area and 1 otherwise. It averages level +
    /// 1 over party slots 269-274 that hold a member (zero or above), then compares with the area
    /// level scaled by the slv_late rate for difficulty scr_flg[140]. Example: levels 9 and 11
    /// average (10 + 12) / 2 = 11; area 3 (level 9) at 120% gives 9 * 120 / 100 = 10, so the result
    /// is 0. A negative area, or one past the table, returns 1.
    /// </summary>
    private int monster_lv_chk( GameLib app, int area )
    {
        int ret, i, cnt, par;
        ret = 1;
        
        cnt = 0;
        par = 0;
        
        if( area >= 0 )
        {
            for( i = 0; i < 6; i++ )
            {
                if( app.scr_hensu[269+ i ] >= 0 )
                {
                    par += ( app.scr_hensu[738 + app.scr_hensu[269 + i]] + 1);
                    cnt++;
                }
            }
            
            par = par / cnt;
            if( area < map_monster_lv_tbl.Length && par >= ( map_monster_lv_tbl[area] * slv_late[app.scr_flg[140]] )/100 )
            {//戦闘難易度の影響を考慮する形に修正
                ret = 0;
            }
        }
        
        return ret;
    }

    /// <summary>
    /// Uses the same average and scaled area level as monster_lv_chk but returns the doubled
    /// difference. The example above gives (11 - 10) * 2 = 2, a weaker party gives a negative
    /// value, and a negative or out-of-table area gives 0.
    /// </summary>
    private int monster_lv_chk_sub( GameLib app, int area )
    {
        int ret, i, cnt, par;
        ret = 0;
        
        cnt = 0;
        par = 0;
        
        if( area >= 0 )
        {
            for( i = 0; i < 6; i++ )
            {
                if( app.scr_hensu[269+ i ] >= 0 )
                {
                    par += ( app.scr_hensu[738 + app.scr_hensu[269 + i]] + 1 );
                    cnt++;
                }
            }
            
            par = par / cnt;
            if( area < map_monster_lv_tbl.Length )
            {
                ret = par - (( map_monster_lv_tbl[area] * slv_late[app.scr_flg[140]] )/100 );
            }
        }
        
        return (ret * 2);
    }

    // A monster's level scaled by the difficulty rate, as the area levels above are: level 40 at
    // 120% gives 48.
    private int monster_lv_hosei( GameLib app, int lv )
    {
        return ( lv * slv_late[app.scr_flg[140]] ) / 100;
    }

    /// <summary>
    /// Every entry of area holds KEY_DIR_31, so for any scr_hensu[299] from 0 to 3 the result is
    /// KEY_DIR_31 - 1, whatever the position.
    /// </summary>
    private int sea_monster_group_get( GameLib app, int emx, int emy )
    {
        int ret;
        int[] area = new int[]{ KEY_DIR_31, KEY_DIR_31, KEY_DIR_31, KEY_DIR_31 };
        
        ret = ( area[(app.scr_hensu[299])] - 1 );
        
        return ret;
    }

    /// <summary>
    /// map_emy_data is indexed [x][y] in cells, not pixels.
    /// </summary>
    private int monster_group_get( GameLib app, int emx, int emy )
    {
        int ret = app.map_emy_data[emx][emy];
        return ret;
    }

    private int abs(int num)
    {
        if (num < 0) {
            num *= -1;
        }
        return num;
    }

    private float absf(float num)
    {
        if (num < 0) {
            num *= -1;
        }
        return num;
    }

    /// <summary>
    /// Multiplies two 16.16 fixed-point values. The product is formed in long before the shift, so
    /// the intermediate 32.32 result fits. Example: 0x18000 (1.5) times 0x20000 (2.0) gives 0x30000
    /// (3.0).
    /// </summary>
    private int fixmul(GameLib app, long x, long y)
    {
        return (int)((x * y) >> 16);
    }

    /// <summary>
    /// Divides 16.16 values by shifting x up 16 bits before the long division. Example: 0x30000
    /// (3.0) divided by 0x20000 (2.0) gives 0x18000 (1.5). A y of 0 throws DivideByZeroException.
    /// </summary>
    private int fixdiv(GameLib app, long x, long y)
    {
        return (int)((x << 16) / y);
    }
    
    /// <summary>
    /// Bit 0 of flg selects the centred variant; other bits are ignored.
    /// </summary>
    private void j_drawString(GameLib app, string str, int x, int y, int flg)
    {
        if((flg & 1) != 0)
        {
            _drawStringWidthCenter(str, x, y);
        }
        else
        {
            _drawStringWidth(str, x, y);
        }
    }

    /// <summary>
    /// Draws str at y + fonty in a style chosen from type, checked in this order: bit 2, then 4,
    /// then 8. Bit 1 passes centring on to j_drawString. Bit 2 draws two copies one pixel apart.
    /// Bit 4 draws four copies offset by one pixel in huti_col, then the text in now_col. Bit 8
    /// draws a shadow at (+1, +1) in shadow_col, except when now_col equals the constant tested,
    /// then the text.
    /// </summary>
    private void drawString_sub(GameLib app, string str, int x, int y, int type)
    {
        int f = 0;
        
        if((type & 1) > 0)
        {
            f |= 0x00000001;
        }

        if((type & 2) > 0)
        {
            j_drawString(app, str, x, y + app.fonty, f);
            j_drawString(app, str, x + 1, y + app.fonty, f);
        }
        else if((type & 4) > 0)
        {
            // setColor switches to the outline colour, so now_col is applied again through
            // __setColor before the main pass.
            setColor(app.huti_col);

            j_drawString(app, str, x - 1, y + app.fonty, f);
            j_drawString(app, str, x, y + app.fonty - 1, f);
            j_drawString(app, str, x + 1, y + app.fonty, f);
            j_drawString(app, str, x, y + app.fonty + 1, f);

            __setColor(app, shared_data.now_col);
            j_drawString(app, str, x, y + app.fonty, f);
        }
        else if((type & 8) > 0)
        {
            if(shared_data.now_col != 0x002C2113)
            {
                setColor(app.shadow_col);
                j_drawString(app, str, x + 1, y + 1 + app.fonty, f);
            }

            __setColor(app, shared_data.now_col);
            j_drawString(app, str, x, y + app.fonty, f);
        }
        else
        {
            j_drawString(app, str, x, y + app.fonty, f);
        }
    }

    /// <summary>
    /// Draws str one character at a time, advancing by a fixed ofx pixels. Bit 1 here centres by
    /// moving the start back by half the total width; example: 4 characters at ofx 10 start 20
    /// pixels left. Each character is drawn uncentred (f stays 0). The outline copies in this
    /// version sit two pixels away instead of one.
    /// </summary>
    private void drawString_sub(GameLib app, string str, int x, int y, int type, int ofx)
    {
        int f = 0;
        int i;
        
        if((type & 1) > 0)
        {
            x -= (str.Length*ofx)/2;
        }
        
        for(i=0;i<str.Length;i++)
        {
            if((type & 2) > 0)
            {
                j_drawString(app, str.Substring(i,1), x, y + app.fonty, f);
                j_drawString(app, str.Substring(i,1), x + 1, y + app.fonty, f);
            }
            else if((type & 4) > 0)
            { 
                setColor(app.huti_col);
                j_drawString(app, str.Substring(i,1), x - 2, y + app.fonty, f);
                j_drawString(app, str.Substring(i,1), x, y + app.fonty - 2, f);
                j_drawString(app, str.Substring(i,1), x + 2, y + app.fonty, f);
                j_drawString(app, str.Substring(i,1), x, y + app.fonty + 2, f);

                __setColor(app, shared_data.now_col);
                j_drawString(app, str.Substring(i,1), x, y + app.fonty, f);
            }
            else if((type & 8) > 0)
            {
                if(shared_data.now_col != 0x2C2113)
                {
                    setColor(app.shadow_col);
                    j_drawString(app, str.Substring(i,1), x + 1, y + 1 + app.fonty, f);
                }

                __setColor(app, shared_data.now_col);
                j_drawString(app, str.Substring(i,1), x, y + app.fonty, f);
            }
            else
            {
                j_drawString(app, str.Substring(i,1), x, y + app.fonty, f);
            }
            
            x += ofx;
        }
    }

    /// <summary>
    /// Uses the same cell arithmetic and SYS_KEY_BUTTON_ON bound as id_drawImageNum, but writes
    /// through drawAtPointMapBuff_Write.
    /// </summary>
    private void drawImageNum(GameLib app, int idx, int x, int y)
    {
        if( idx >= SYS_KEY_BUTTON_ON )
        {
            return;
        }
        
        int sx = (idx % app.map_cel_line_x) * app.map_cel_size;
        int sy = (idx / app.map_cel_line_x) * app.map_cel_size;
        drawAtPointMapBuff_Write(shared_data.map_write_texture, x, y, sx, sy, app.map_cel_size, app.map_cel_size, 1);
    }

    /// <summary>
    /// Hands idx and position straight to java__drawImageNum, with no bound or cell arithmetic done
    /// here.
    /// </summary>
    private void _drawImageNum(GameLib app, int idx, int x, int y)
    {
        java__drawImageNum(idx, x, y);
    }

    /// <summary>
    /// Fills an ellipse centred on (x, y) by drawing a rounded rectangle whose corner arcs span the
    /// whole box. Example: centre (50, 40) with rx 10 and ry 5 gives the box (40, 35, 20, 10).
    /// </summary>
    private void fillCircle(GameLib app, int x, int y, int rx, int ry)
    {
        fillRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
    }

    /// <summary>
    /// The outline counterpart of fillCircle, with the same box arithmetic.
    /// </summary>
    private void drawCircle(GameLib app, int x, int y, int rx, int ry)
    {
        drawRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
    }

    /// <summary>
    /// Fills a rectangle with a vertical gradient in bands of bh = sy / dankai rows, at least 1.
    /// Each band takes its colour from its top row offset i over sy - 1, per 0xRRGGBB channel.
    /// Example: sy 100 and dankai 4 give bands at 0, 25, 50 and 75; red going from 0 to 255 gets
    /// 255 * 75 / 99 = 193 in the last band.
    /// </summary>
    private void fillRectGradationY(GameLib app, int x1, int y1, int sx, int sy, int col, int col2, int dankai)
    {
        int sy_, bh, i, r, g, b;

        int r1 = ((col >> 16) & 0x000000ff);
        int g1 = (col >> 8) & 0x000000ff;
        int b1 = (col) & 0x000000ff;

        int r2 = ((col2 >> 16) & 0x000000ff);
        int g2 = (col2 >> 8) & 0x000000ff;
        int b2 = (col2) & 0x000000ff;

        sy_ = y1 + sy;
        
        bh = sy / dankai;
        if (bh < 1) bh = 1;
        
        i = 0;
        
        for (; y1 <= sy_ - bh; y1 += bh)
        {
            r = r1 + ((r2 - r1) * i / (sy > 1 ? sy - 1 : 1));
            g = g1 + ((g2 - g1) * i / (sy > 1 ? sy - 1 : 1));
            b = b1 + ((b2 - b1) * i / (sy > 1 ? sy - 1 : 1));

            __setColor(app, (r << 16) + (g << 8) + b);

            _fillRect(x1, y1, sx, bh);
            i += bh;
        }
    }

    /// <summary>
    /// Chooses the draw flag from alpha_mode: 0 gives 1, 1 gives 2, and any other value gives 3.
    /// </summary>
    private void fillRectHalf(GameLib app, int x, int y, int z, int wh, int ht, int color)
    {
        if (shared_data.alpha_mode == 0)
        {
            fillRectPoly(x, y, z, wh, ht, color, 1);
        }
        else if (shared_data.alpha_mode == 1)
        {
            fillRectPoly(x, y, z, wh, ht, color, 2);
        }
        else
        {
            fillRectPoly(x, y, z, wh, ht, color, 3);
        }
    }

    /// <summary>
    /// Uses the same alpha_mode-to-flag mapping as fillRectHalf and also passes the angle.
    /// </summary>
    private void fillRectHalfAng(GameLib app, int x, int y, int z, int wh, int ht, int color, int ang)
    {
        if (shared_data.alpha_mode == 0)
        {
            fillRectPolyAng(x, y, z, wh, ht, color, 1, ang);
        }
        else if (shared_data.alpha_mode == 1)
        {
            fillRectPolyAng(x, y, z, wh, ht, color, 2, ang);
        }
        else
        {
            fillRectPolyAng(x, y, z, wh, ht, color, 3, ang);
        }
    }

    /// <summary>
    /// A single-entry colour array makes drawPoly_col fill the whole rectangle in one colour.
    /// </summary>
    private void fillRectPoly(int x, int y, int z, int wh, int ht, int color, int flg)
    {
        int[] colDt;
        
        colDt = new int[]{ color };
        drawPoly_col(x, y, wh, ht, 0, colDt, colDt.Length, flg);
    }

    /// <summary>
    /// Uses the same alpha_mode-to-flag mapping as fillRectHalf.
    /// </summary>
    private void fillTriangleHalf(GameLib app, int x1, int y1, int x2, int y2, int x3, int y3, int z, int color)
    {
        if (shared_data.alpha_mode == 0)
        {
            fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 1);
        }
        else if (shared_data.alpha_mode == 1)
        {
            fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 2);
        }
        else
        {
            fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 3);
        }
    }

    /// <summary>
    /// The three vertices are packed as x1, y1, x2, y2, x3, y3 together with a single-colour array.
    /// </summary>
    private void fillTrianglePoly(int x1, int y1, int x2, int y2, int x3, int y3, int z, int color, int flg)
    {
        int[] colDt;
        int[] dt;
        
        colDt = new int[]{ color };
        dt = new int[]{ x1, y1, x2, y2, x3, y3 };
        
        drawTriangle_col(dt, dt.Length, 0, colDt, colDt.Length, flg);
    }

    /// <summary>
    /// Looks up the texture for image img_idx in all_idx.
    /// </summary>
    private void drawTex3D(GameLib app, int img_idx, int x, int y, int z, int alpha_flg, int size)
    {
        drawTex3D_img(app, app.all_idx[img_idx], img_idx, x, y, z, alpha_flg, size);
    }

    /// <summary>
    /// Zero clip values are passed, so the image is drawn without a clip rectangle.
    /// </summary>
    private void drawTex3D_img(GameLib app, int tex_idx, int img_idx, int x, int y, int z, int alpha_flg, int size)
    {
        drawTex3D_img_sub(app, tex_idx, img_idx, x, y, z, alpha_flg, size, 0, 0, 0, 0);
    }

    //本来z座標で奥行きを表現するが2Dなので絵の大きさを調整することで奥行があるように見せる
    private void drawTex3D_img_sub(
        GameLib app, int tex_idx, int img_idx,
        int x, int y, int z, int alpha_flg, int size,
        int cx, int cy, int cw, int ch)
    {
        int w, h, wid, hei;
        int o;
        
        // all_ptn holds four entries per image: source x, y, width and height, each masked to its
        // low 16 bits.
        o = img_idx * 4;
        
        w = (app.all_ptn[o+2]) & 0xffff;
        h = (app.all_ptn[o+3]) & 0xffff;
        
        // size is a percentage. Example: a 64-pixel width at size 50 gives 32.
        wid = (w * size) / 100;
        hei = (h * size) / 100;

        if (tex_idx >= 0 && app.texture_load_flg[tex_idx])
        {
            int tmp_x = x;
            int tmp_y = y;

            // The odd trans_mode values 1, 3, 5 and 7 swap the scaled width and height.
            if (app.trans_mode == 1 ||
                app.trans_mode == 3 ||
                app.trans_mode == 5 ||
                app.trans_mode == 7)
            {
                w = wid;
                wid = hei;
                hei = w;
            }

            if (x < 0)
            {
                wid += x;
                x = 0;
            }

            if (y < 0)
            {
                hei += y;
                y = 0;
            }
            
            // drawTex_base receives the position from before the clipping steps and the unscaled
            // source rectangle from all_ptn, along with size.
            drawTex_base(
                app, tex_idx, tmp_x, tmp_y, z, alpha_flg,
                (app.all_ptn[o+0]) & 0xffff,
                (app.all_ptn[o+1]) & 0xffff,
                (app.all_ptn[o+2]) & 0xffff,
                (app.all_ptn[o+3]) & 0xffff, size
            );
            
            // The code flushes after every image, so each drawTex3D call is drawn right away.
            i3d_flush(app);
        }
    }

    /// <summary>
    /// Draws a whole texture at its _tex_size dimensions, scaled by draw_tex_scale, and only if it
    /// has been loaded. A non-zero center_flg moves the position back by half the size; example: a
    /// 64x32 texture at (100, 100) starts at (68, 84). A clip_flg of 2 skips the flush and leaves
    /// it to the caller.
    /// </summary>
    private void drawTex(
        GameLib app, int tex_idx,
        int x, int y,
        int alpha_flg, int center_flg, int clip_flg)
    {
        if (tex_idx >= 0 && app.texture_load_flg[tex_idx])
        {
            int w, h;

            w = app._tex_size[tex_idx][0];
            h = app._tex_size[tex_idx][1];

            if (center_flg != 0)
            {
                x -= w / 2;
                y -= h / 2;
            }
                
            drawTex_base(app, tex_idx, x, y, 0, alpha_flg, 0, 0, (int)w, (int)h, app.draw_tex_scale);

            if (clip_flg != 2)
            {
                i3d_flush(app);
            }
        }
    }
}
