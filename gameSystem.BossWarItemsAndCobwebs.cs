/*
 * Adds to gameSystem the timed boss-battle items, map item pickup, a one-entry buffer of queued
 * movement keys, and the cobweb tiles laid over the map. A pickup tagged with bit 0x4000 goes from
 * ply_getItem_chk to bos_war_item_get, which restores HP or a second stat by a percent of its cap
 * and starts a countdown. bos_war_item_ctrl ticks that countdown down, bos_war_item_ckpt_draw
 * shows it as a gauge, and bos_war_item_spc_calc reads the active item's row as a damage percent.
 * spc_key_set, spc_key_chk and spc_key_vect_get share spc_key_buff through the spc_key_st and
 * spc_key_ed slots. The cobweb lookups scan the first cobweb_ctrl_cnt rectangles of
 * cobweb_ctrl_work, and cobweb_mag_chk spares the tile that cobweb_chr_chk or
 * cobweb_speed_down_chk last stored in cobweb_mag_lock.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class gameSystem {
    /// <summary>
    /// Read and write slot indexes into spc_key_buff, wrapping at 8; equal values mean the buffer
    /// is empty. spc_key_set resets both to 0 before it writes, and then it writes slot 0 and sets
    /// the write slot to 1, so at most one entry is live at a time.
    /// </summary>
    private int spc_key_st, spc_key_ed;
    /// <summary>
    /// Number of live rectangles at the front of cobweb_ctrl_work; every cobweb lookup and draw
    /// loop stops at it, so 0 turns all cobweb checks off.
    /// </summary>
    private int cobweb_ctrl_cnt;
    /// <summary>
    /// Tile found by the last successful cobweb_chr_chk or cobweb_speed_down_chk; both set it to
    /// null first, so a failed check leaves it null. cobweb_mag_chk will not hide this tile.
    /// </summary>
    private gameSystem.COBWEB_TCB cobweb_mag_lock;

    /// <summary>
    /// Eight rows of six values: [0] the key bits of the entry, [1] its remaining count, [2] how
    /// many times in a row the same turn key arrived, [3] the last direction key seen, and [4] and
    /// [5] the x and y displacement that spc_key_vect_get adds up.
    /// </summary>
    private long[][] spc_key_buff = {
        new long[] { 0, 0, 0, 0, 0, 0 }, new long[] { 0, 0, 0, 0, 0, 0 },
        new long[] { 0, 0, 0, 0, 0, 0 }, new long[] { 0, 0, 0, 0, 0, 0 },
        new long[] { 0, 0, 0, 0, 0, 0 }, new long[] { 0, 0, 0, 0, 0, 0 },
        new long[] { 0, 0, 0, 0, 0, 0 }, new long[] { 0, 0, 0, 0, 0, 0 } };
    /// <summary>
    /// Fixed pool of eight cobweb rectangles; only the first cobweb_ctrl_cnt take part in the
    /// lookups.
    /// </summary>
    private gameSystem.COBWEB_CTRL[] cobweb_ctrl_work = {
        new gameSystem.COBWEB_CTRL(), new gameSystem.COBWEB_CTRL(),
        new gameSystem.COBWEB_CTRL(), new gameSystem.COBWEB_CTRL(),
        new gameSystem.COBWEB_CTRL(), new gameSystem.COBWEB_CTRL(),
        new gameSystem.COBWEB_CTRL(), new gameSystem.COBWEB_CTRL(),
    };

    /// <summary>
    /// Unit (x, y) step for each direction index from key_vect_get, so key bit 64 steps negative y,
    /// 128 positive y, 1 negative x and 8 positive x; the rows from 4 to 7 are the four diagonals.
    /// </summary>
    private int[][] vect_spd_tbl = {
        new int[2] { 0, -1 }, new int[2] { -1,  0 }, new int[2] { 0,  1 }, new int[2] { 1,  0 },
        new int[2] { -1, -1 }, new int[2] { -1,  1 }, new int[2] { 1,  1 }, new int[2] { 1, -1 },
    };


    /// <summary>
    /// Indexed by a rectangle's ptntyp in cobweb_draw, whose column 1 is handed to draw_chr_sub.
    /// Rows 0 and 1 are not read there, because ptntyp 0 and 1 take their own drawing branches.
    /// </summary>
    private short[][] chr_ptn_idx_tbl = {
        new short[] { -1, -1 },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 0     },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 1     },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 2     },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 3     },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 4     },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 5     },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 6     },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 7     },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 8     },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 9     },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 10    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 11    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 12    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 13    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 14    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 15    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 16    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 17    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 18    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 19    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 20    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 21    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 22    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 23    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 24    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 25    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 26    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 27    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 28    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 29    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 30    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 31    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 32    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 33    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 34    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 35    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 36    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 37    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 38    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 39    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 40    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 41    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 42    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 43    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 44    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 45    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 46    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 47    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 48    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 49    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 50    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 51    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 52    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 53    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 54    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 55    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 56    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 57    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 58    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 59    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 60    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 61    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 62    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 63    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 64    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 65    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 66    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 67    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 68    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 69    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 70    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 71    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 72    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 73    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 74    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 75    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 76    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 77    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 78    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 79    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 80    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 81    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 82    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 83    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 84    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 85    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 86    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 87    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 88    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 89    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 90    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 91    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 92    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 93    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 94    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 95    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 96    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 97    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 98    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 99    },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 100   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 101   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 102   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 103   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 104   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 105   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 106   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 107   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 108   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 109   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 110   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 111   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 112   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 113   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 114   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 115   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 116   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 117   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 118   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 119   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 120   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 121   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 122   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 123   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 124   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 125   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 126   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 127   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 128   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 129   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 130   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 131   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 132   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 133   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 134   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 135   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 136   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 137   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 138   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 139   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 140   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 141   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 142   },
        new short[] { bos_war_anime_data.short_anime_chr_idx, 143   },
    };


    // items 0-4: damage modifiers (columns 0-6, none), HP and SP restored in percent, duration, icon cell,
    // effect, name; each restores 25% HP and shows its gauge for 300 ticks
    private short[][] bos_war_item_stat_tbl = new short[][]{
        new short[]{ 0, 0, 0, 0, 0, 0, 0, 25, 0, 300, 0, 0, 0 },
        new short[]{ 0, 0, 0, 0, 0, 0, 0, 25, 0, 300, 1, 0, 1 },
        new short[]{ 0, 0, 0, 0, 0, 0, 0, 25, 0, 300, 2, 0, 2 },
        new short[]{ 0, 0, 0, 0, 0, 0, 0, 25, 0, 300, 3, 0, 3 },
        new short[]{ 0, 0, 0, 0, 0, 0, 0, 25, 0, 300, 4, 0, 4 },
    };
    /// <summary>
    /// Display names, picked by the name column of an item's stat row in bos_war_item_ckpt_draw.
    /// </summary>
    private string[] bos_war_item_name_tbl = new string[]{ "ボス戦アイテム0", "ボス戦アイテム1", "ボス戦アイテム2", "ボス戦アイテム3", "ボス戦アイテム4" };
    // sway of a shaking cobweb on even and odd frames
    private short[] cobweb_yure_tbl = new short[]{ -1, 1 };

    /// <summary>
    /// Runs the event check in mode 0, which both tests the event and commits the start of it.
    /// </summary>
    private bool gctrl_Scr_event_go_chk(gameSystem.GameLib app, short ev_num) {
        return gctrl_Scr_event_go_chk_sub(app, ev_num, 0);
    }
    /// <summary>
    /// Returns true when event character ev_num has a script entry that can start now. The gate
    /// needs flag bit 0x20000000 clear on the character, scr_flg[36] and scr_hensu[3] both zero,
    /// and a character type other than 1. Only mode 0 changes the script state, so other modes act
    /// as a dry test.
    /// </summary>
    private bool gctrl_Scr_event_go_chk_sub(gameSystem.GameLib app, short ev_num, sbyte mode) {
        bool ret;

        ret = false;
        // Set before any test, so a failed check still leaves scr_move_flg at 4.
        app.scr_move_flg = 4;
        if (((app.gchr_flg[ev_num] & 0x20000000) == 0 &&
              app.scr_flg[36] == 0 && app.scr_hensu[3] == 0 &&
              app.gchr_char_type[ev_num] != 1)) {
            // These script variables are written before the search, including in test mode and
            // when no entry matches.
            app.scr_hensu[2] = app.scr_hensu[15];
            app.scr_hensu[10] = ev_num;
            app.scr_hensu[3714 + app.plyIdx] = app.gchr_object_x[app.plyIdx];
            app.scr_hensu[3716 + app.plyIdx] = app.gchr_object_y[app.plyIdx];
            // A negative pos means no matching entry. Otherwise the byte after pos is the command
            // code, and a code of 0 is treated as nothing to start.
            int pos = scr_action_chk_sub(app, app.scr_label[app.scr_hensu[15]], tbl_make_base[1], tbl_make_makFlg[1], mode);
            if (pos >= 0) {
                int src = get_byte_code(app, pos + 1);
                if (src != 0) {

                    int chk_flg = 1;

                    // Code 22 also needs eve_msg_go_chk to agree; when it does not, the call
                    // returns false with nothing committed.
                    if (src == 22) {
                        if (eve_msg_go_chk(app) == false) {
                            chk_flg = 0;
                        }
                    }
                    if (chk_flg == 1) {
                        // Code 4 resets makParCnt unless set_par_flg is set.
                        if (src == 4) {
                            if (app.set_par_flg == 0) {
                                app.makParCnt = 0;
                            }
                        }
                        // The commit stores the code in scr_hensu[3] and sets scr_flg[36] to 1,
                        // and both make the gate above fail on later calls until something else
                        // clears them. Movement input is dropped and any pending suikomi request
                        // is cancelled.
                        if (mode == 0) {
                            app.movKey = 0;
                            app.eve_chr_num = ev_num;
                            app.scr_hensu[3] = (short)src;
                            app.scr_hensu[0] = 2;
                            app.scr_flg[36] = 1;
                            app.scr_hensu[3704] = (short)app.plyIdx;
                            scr_eve_move_suikomi_init(app);
                            app.scr_msg_next_cnt = 0;
                        }
                        ret = true;
                    }
                }
            }
        }
        return ret;
    }

    private void ply_getItem_chk(gameSystem.GameLib app, int num, int x, int y, int item) {
        // Both coordinates get the same KEY_DIR_SC_UP offset. The player box test then includes
        // both edges, from gchr_x to gchr_x plus the box width, and the same on y.
        x += KEY_DIR_SC_UP;
        y += KEY_DIR_SC_UP;
        if (x >= app.gchr_x[app.plyIdx] && x <= (app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx])
            && y >= app.gchr_y[app.plyIdx] && y <= (app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx])) {
            const short BattleItemMask = 0x4000;
            // Bit 0x4000 is the tag that bos_war_item_parts_make adds, and it sends these pickups
            // to the boss-item path instead of item_dat_tbl.
            if ( ( item & BattleItemMask ) != 0 )
            {
                // Keeps the low 12 bits as the row of bos_war_item_stat_tbl, so a display index of
                // 0x4002 becomes item 2.
                item &= 0x0fff;
                bos_war_item_get( app, item );
                snd_req_sub( app, KEY_DIR_SC_DN, 1 );
                // Zeroing the count frees this display slot, and bos_war_item_parts_make reuses
                // slots whose count is zero.
                app.itemDspCnt[num] = 0;
            }
            else
            {
                // Column 0 of item_dat_tbl holds flags. With the KEY_DIR_2 bit set, only the
                // message number and selUse are touched. Otherwise item_chk runs and the script
                // state moves to code 59.
                int item_flg = item_dat_tbl[item][0];
                int kakutoku_msg_number;
                if ((item_flg & KEY_DIR_2) != 0) {
                    kakutoku_msg_number = item_dat_tbl[item][2];
                    app.selUse = 0;
                } else {
                    item_chk(app, item, 1);
                    app.scr_hensu[3] = 59;
                    app.scr_hensu[0] = 1;
                }
                snd_req_sub(app, KEY_DIR_SC_DN, 1);
                app.itemDspCnt[num] = 0;
            }
        }
    }

    /// <summary>
    /// A GetNum of -1 means no active item, and bos_war_item_spc_chk's range check then yields 0
    /// for every modifier column.
    /// </summary>
    private void bos_war_item_init( gameSystem.GameLib app )
    {
        app.bosWarItemGetNum = -1;
        app.bosWarItemGetTim = 0;
        app.bosWarItemGetTimMax = 0;
    }
    /// <summary>
    /// Column 9 is the duration. A positive value makes the item active and fills both timer
    /// fields. Zero or less clears any active item. Columns 7 and 8 then restore a percent of the
    /// cap of their stat, and column 8 can also drain it when negative.
    /// </summary>
    private void bos_war_item_get( gameSystem.GameLib app, int item)
    {
        int gNum = bos_war_item_stat_tbl[item][9];
        if ( gNum > 0 )
        {
            app.bosWarItemGetNum = (short)item;
            app.bosWarItemGetTim = app.bosWarItemGetTimMax = (short)gNum;
        }
        else
        {
            bos_war_item_init( app );
        }
        int nowHp = bos_war_item_stat_tbl[item][7];
        if ( nowHp != 0 )
        {
            if ( nowHp > 0 )
            {
                int plyIdx, plyJinNo, maxHp, plyHp;
                int chk_flg = 0;
                int par = nowHp;
                plyIdx = app.plyIdx;
                plyJinNo = app.scr_hensu[269 + plyIdx];
                // Only party values 0 and 1 are accepted; any other value restores nothing and
                // plays no sound.
                if ((plyJinNo >= 0x00) && (plyJinNo < 0x02))
                {
                    // The cap is scaled by the item percent and then clamped to the room left. For
                    // example, with a cap of 200, HP of 120 and 25%, 50 is added to give 170. At
                    // HP 180 only 20 is added, to reach 200.
                    maxHp = nowHp = app.scr_hensu[3720 + plyJinNo];
                    // A player already at the cap gets nothing, and no sound plays.
                    if ( app.gchr_hp[plyIdx] < maxHp ) {
                        nowHp = nowHp * par / 100;
                        plyHp = app.gchr_hp[plyIdx];
                        if ( plyHp + nowHp > maxHp ) {
                            nowHp = maxHp - plyHp;
                        }
                        plyHp += nowHp;
                        app.gchr_hp[plyIdx] = (short)plyHp;
                        // The new HP is mirrored into the script copy that chk_ply_spc_ctrl reads
                        // to tell whether a member is still alive.
                        app.scr_hensu[3718 + plyJinNo] = app.gchr_hp[plyIdx];
                        chk_flg = 1;
                    }
                }
                if ( chk_flg != 0 )
                {
                    snd_req_sub(app, KEY_DIR_11, 1 );
                }
            }
            else
            {
                int damage = nowHp * -1;
            }
        }
        nowHp = bos_war_item_stat_tbl[item][8];
        if ( nowHp != 0 )
        {
            if ( nowHp > 0 )
            {
                int plyIdx, plyJinNo, maxHp, plyHp;
                int chk_flg = 0;
                int par = nowHp;
                plyIdx = app.plyIdx;
                plyJinNo = app.scr_hensu[269 + plyIdx];
                if ((plyJinNo >= 0x00) && (plyJinNo < 0x02))
                {
                    // Same restore as column 7, with the cap at 3724 plus the party value and the
                    // current value at 3722 plus the party value, both kept in script variables.
                    maxHp = nowHp = app.scr_hensu[3724 + plyJinNo];
                    if ( app.scr_hensu[3722 + plyJinNo] < maxHp ) {
                        nowHp = nowHp * par / 100;
                        plyHp = app.scr_hensu[3722 + plyJinNo];
                        if ( plyHp + nowHp > maxHp ) {
                            nowHp = maxHp - plyHp;
                        }
                        plyHp += nowHp;
                        app.scr_hensu[3722 + plyJinNo] = (short)plyHp ;
                        chk_flg = 1;
                    }
                }
                if ( chk_flg != 0 )
                {
                    snd_req_sub(app, KEY_DIR_11, 1 );
                }
            }
            else
            {
                // A negative column 8 drains that percent of the cap, but only while the current
                // value is above zero, and it clamps at 0. With a cap of 80 and -25, 20 is
                // drained, so a current value of 10 drops to 0.
                int plyIdx, plyJinNo, par, plyHp;
                int chk_flg = 0;
                par = nowHp * -1;
                plyIdx = app.plyIdx;
                plyJinNo = app.scr_hensu[269 + plyIdx];
                if ((plyJinNo >= 0x00) && (plyJinNo < 0x02) && app.scr_hensu[3722 + plyJinNo] > 0) {
                    nowHp = app.scr_hensu[3724 + plyJinNo];
                    nowHp = nowHp * par / 100;
                    plyHp = app.scr_hensu[3722 + plyJinNo];
                    plyHp -= nowHp;
                    if ( plyHp < 0 ) {
                        plyHp = 0;
                    }
                    app.scr_hensu[3722 + plyJinNo] = (short)plyHp;
                    chk_flg = 1;
                }
                if ( chk_flg != 0 )
                {
                    snd_req_sub(app, KEY_DIR_11, 1);
                }
            }
        }
    }

    /// <summary>
    /// Returns 1 while the item timer runs, scr_msg_wait is neither 3 nor 9, and the script lock is
    /// off. The countdown and the gauge drawing both use this, so the gauge pauses and hides in
    /// those states.
    /// </summary>
    private int bos_war_item_ctrl_now( gameSystem.GameLib app )
    {
        int ret = 0;
        if ( app.bosWarItemGetTim > 0
             && app.scr_msg_wait != 3 && app.scr_msg_wait != 9
             && !Scr_lock_chk( app ) ) {
            ret = 1;
        }
        return ret;
    }
    /// <summary>
    /// Each call while the timer is active takes one tick off it. When it reaches zero the item is
    /// cleared, so GetNum goes back to -1 and the damage modifiers stop.
    /// </summary>
    private void bos_war_item_ctrl( gameSystem.GameLib app )
    {
        if ( bos_war_item_ctrl_now(app) != 0 )
        {
            app.bosWarItemGetTim--;
            if ( app.bosWarItemGetTim <= 0 )
            {
                bos_war_item_init(app);
            }
        }
    }
    /// <summary>
    /// Draws a horizontal gauge of width USER_KEY_BUTTON_MAX and height 4 near the bottom of the
    /// screen. It is centred together with the item icon drawn to its left, and the item name is
    /// drawn above it.
    /// </summary>
    private void bos_war_item_ckpt_draw( gameSystem.GameLib app )
    {
        if ( bos_war_item_ctrl_now(app) != 0 )
        {
            int x, y, sx, sy, dx, dy, i, w, h;
            int dpar = 75;
            int imapar = 72 * dpar / KEY_DIR_22;
            int ptsz   = 72 * dpar / KEY_DIR_22;
            int xs = KEY_DIR_22 * dpar / 100 + 4;
            int ys = KEY_DIR_22 * dpar / 100 - 8;
            w = USER_KEY_BUTTON_MAX;
            h = 4;
            x = (screen_width - w + xs) / 2;
            y = screen_height - KEY_DIR_10;
            // The filled width is the remaining time over the full time, in units of w, with
            // SYS_KEY_BUTTON_ON scaling the numerator and the divisor alike.
            i = app.bosWarItemGetTim * SYS_KEY_BUTTON_ON / (app.bosWarItemGetTimMax * SYS_KEY_BUTTON_ON / w);
            // Keeps at least one pixel filled while time remains, because integer division can
            // truncate a small remainder to zero.
            if ( app.bosWarItemGetTim > 0 && i == 0 ) {
                i = 1;
            }
            // Draws a white frame 2 pixels larger on each side, then the filled part in a colour
            // with two channels at 255, then black for the empty rest.
            __setColor(app, 255 + (255 << 8) + (255 << 16));
            _fillRect(x - 2, y - 2, w + 4, h + 4);
            __setColor(app, 255 + (255 << 8) + 0);
            _fillRect(x, y, i, h);
            __setColor(app, 0 + (0 << 8) + (0 << 16));
            _fillRect(x + i, y, w - i, h);
            int src = app.bosWarItemGetNum;
            int idx = 2;
            int pat = 7;
            // Column 10 selects a square cell of size KEY_DIR_22 on a sheet 7 cells wide. For
            // example, cell 9 is column 2, row 1. The cell is drawn scaled to imapar.
            int mag = bos_war_item_stat_tbl[src][10];
            sx = (mag % pat) * KEY_DIR_22;
            sy = (mag / pat) * KEY_DIR_22;
            dx = x - xs;
            dy = y - ys + h;
            SprReq(shared_data.sys_tex_font[idx], dx, dy, sx, sy, KEY_DIR_22, KEY_DIR_22, 0, 0, imapar, ptsz, 0, -1, 0);
            __setColor(app, 255 + (255 << 8) + (255 << 16));
            // A negative name index draws no name.
            mag = bos_war_item_stat_tbl[src][KEY_DIR_SC_UP];
            if (mag >= 0) {
                y = y - KEY_DIR_18;
                _drawString(bos_war_item_name_tbl[mag], x, y);
            }
        }
    }
    /// <summary>
    /// Returns the given column of the active item's row, or 0 when no item is active or GetNum is
    /// outside 0 to 4.
    /// </summary>
    private int bos_war_item_spc_chk( gameSystem.GameLib app, int chk_item_work )
    {
        int ret = 0;
        int item_no = app.bosWarItemGetNum;
        if (item_no >= 0x00 && item_no < 0x05) {
            ret = bos_war_item_stat_tbl[item_no][chk_item_work];
        }
        return ret;
    }
    /// <summary>
    /// Adds the active item's percent to dmg and clamps the result at 0. For example, 80 with -50
    /// gives 40, and 80 with -150 gives -40, which is clamped to 0. A percent of 0 returns dmg
    /// unchanged.
    /// </summary>
    private int bos_war_item_spc_calc( gameSystem.GameLib app, int dmg, int chk_item_work )
    {
        int par = bos_war_item_spc_chk( app, chk_item_work );
        if ( par != 0 ) {
            dmg += dmg * par / 100;
            if ( dmg < 0 ) {
                dmg = 0;
            }
        }
        return dmg;
    }

    /// <summary>
    /// Puts a boss item into the first free slot among the eight display slots, tagged with 0x4000
    /// and with a count of 127. The effect comes from column 11, and the tile coordinates are
    /// scaled by 16 into pixels. It returns 0 without placing the item when all eight slots are
    /// busy.
    /// </summary>
    private int bos_war_item_parts_make( gameSystem.GameLib app, int x, int y, int item)
    {
        int c;
        int ret = 0;
        for ( c = 0; c < 8; c++ ) {	// GITEM_PARTS_MAX
            if ( app.itemDspCnt[c] == 0 ) {
                break;
            }
        }
        if ( c < 8 ) {	// GITEM_PARTS_MAX
            app.itemDspIdx[c] = (short)(0x4000 + item);
            app.itemDspCnt[c] = 127;
            app.itemDspEfe[c] = bos_war_item_stat_tbl[item][11];	// effectNo
            app.itemDspPosX[c] = app.itemDspBseX[c] = x * 16;
            app.itemDspPosY[c] = app.itemDspBseY[c] = y * 16;
            ret = 1;
        }
        return ret;
    }

    /// <summary>
    /// Returns -1 when no pairs are registered. For each pair it takes the character in row 1 (low
    /// 8 bits), which must have flag bit 1 and must not be ply_act_num. talk_chk must then find,
    /// from its position and facing, an id listed in row 0. Any failure ends the loop early and
    /// returns 0. When every pair passes, it returns 1, or 2 if a target's paired character has a
    /// different image or two characters hit the same target.
    /// </summary>
    private short hako_nose_chk( gameSystem.GameLib app )
    {
        int c,c2,n;
        short ret;
        // Holds one hit id per pair, so this check assumes at most nine pairs.
        int[] defList = new int[ 9 ];
        int typeChk;

        if ( app.hako_nose_cnt > 0 ) {
            for ( c2 = 0; c2 < 9; c2++ ) { defList[c2] = 0;	}
            ret = 0;
            typeChk = 0;
            for ( c = 0; c < app.hako_nose_cnt; c++ ) {
                n = ( app.hako_nose_chr[1][c] & 0xff );
                int cur_num = -1;
                if ( ( app.gchr_flg[n] & 1 ) != 0
                     && app.ply_act_num != n ) {
                    cur_num = talk_chk( app, n, app.gchr_x[n], app.gchr_y[n], app.gchr_move_muki[n], 0 );
                }
                if ( cur_num < 0 ) {
                    break;
                }
                for ( c2 = 0; c2 < app.hako_nose_cnt; c2++ ) {
                    if ( app.hako_nose_chr[0][c2] == (sbyte)cur_num ) {
                        break;
                    }
                }
                if ( c2 >= app.hako_nose_cnt ) {
                    break;
                }
                // Compares the image of the character paired with the hit target against the image
                // of the character doing the check.
                if ( app.gchr_image_num[app.hako_nose_chr[1][c2]] != app.gchr_image_num[app.hako_nose_chr[1][c]] ) {
                    typeChk = 1;
                } else {
                    defList[c] = cur_num;
                    // Looks only at earlier pairs, so each repeated target is caught once, on its
                    // second hit.
                    for ( c2 = 0; c2 < c; c2++ ) {
                        if ( defList[c2] == cur_num ) {
                            typeChk = 1;
                            break;
                        }
                    }
                }
            }
            if ( c == app.hako_nose_cnt ) {
                if ( typeChk != 0 ) {
                    ret = 2;
                }
                else {
                    ret = 1;
                }
            }
        }
        else {
            ret = -1;
        }
        return ret;
    }

    /// <summary>
    /// -1 in both fields means no pending request.
    /// </summary>
    private void scr_eve_move_suikomi_init(gameSystem.GameLib app)
    {
        app.scr_eve_move_suikomi_eve = -1;
        app.scr_eve_move_suikomi_chr = -1;
    }
    private void scr_eve_move_suikomi_req(gameSystem.GameLib app, int eve, int idx)
    {
        app.scr_eve_move_suikomi_eve = (short)eve;
        app.scr_eve_move_suikomi_chr = (short)idx;
    }
    /// <summary>
    /// Cancels the pending request only when it belongs to character idx.
    /// </summary>
    private void scr_eve_move_suikomi_clr(gameSystem.GameLib app, int idx)
    {
        if (app.scr_eve_move_suikomi_eve != -1
            && app.scr_eve_move_suikomi_chr != -1
            && app.scr_eve_move_suikomi_chr == idx) {
            scr_eve_move_suikomi_init(app);
        }
    }
    /// <summary>
    /// For the character with a pending request, snaps the stored move target of route step pcnt to
    /// the event character's x when that box is 60 wide. It does the same on y when the box is 60
    /// tall. A snap that changes a value also ends the request.
    /// </summary>
    private int scr_eve_move_suikomi_chk(gameSystem.GameLib app, int idx, int pcnt, int vec)
    {
        int ret = 0x00;
        if (app.scr_eve_move_suikomi_eve != -1
            && app.scr_eve_move_suikomi_chr != -1
            && app.scr_eve_move_suikomi_chr == idx) {
            int eve = app.scr_eve_move_suikomi_eve;
            if (app.gchr_atr_size_x[eve] == 60) {
                if (app.wk_move_pos_x[pcnt] != app.gchr_x[eve]) {
                    app.wk_move_pos_x[pcnt] = app.gchr_x[eve];
                    scr_eve_move_suikomi_init(app);
                }
            }
            if (app.gchr_atr_size_y[eve] == 60) {
                if (app.wk_move_pos_y[pcnt] != app.gchr_y[eve]) {
                    app.wk_move_pos_y[pcnt] = app.gchr_y[eve];
                    scr_eve_move_suikomi_init(app);
                }
            }
        }
        return ret;
    }

    private short monster_status_get( gameSystem.GameLib app, int statIdx, int typ )
    {
        short ret = 0;

        return ret;
    }

    private int soubi_status_chk( gameSystem.GameLib app, int pidx, int status )
    {
        int ret = 0;
        return ret;
    }

    /// <summary>
    /// Reads a timer in a block of two slots per zokusei, one per party position. For example, pidx
    /// 1 and zokusei 3 read 3874 + 1 + 6 = 3881. It returns the value while positive, and 0 for an
    /// invalid member or an expired timer.
    /// </summary>
    private int chk_ply_spc( gameSystem.GameLib app, int pidx, int zokusei )
    {
        int ply;
        int flg;

        ply = app.scr_hensu[269 + pidx];
        if ( ply >= 0x00 && ply < 0x02 ) {
            flg = 3874 + ( pidx + ( zokusei * 2 ) );
            if ( app.scr_hensu[flg] > 0  ) {
                return app.scr_hensu[flg];
            }
        }
        return 0;
    }
    /// <summary>
    /// Adds passive regeneration and then runs the countdown of all special-state timers.
    /// </summary>
    private void chk_ply_spc_ctrl( gameSystem.GameLib app )
    {
        int i, j, flg;
        int ply;

        ply = app.scr_hensu[269 + app.plyIdx];
        // Regeneration runs on every tenth sysTim, only while none of the joy bits 1, 8, 64 or 128
        // (the same movement bits that key_vect_get reads) or bit 1024 are held, and only with no
        // key movement or warp walk.
        if ( ( ( app.sysTim % 10 ) == 0 )
             && ( app.joy & ( 1 + 8 + 64 + 128 + 1024 ) ) == 0
             && app.movKey == 0 && app.worpWalk == 0 ) {

            int soubi100;
            soubi100 = soubi_status_chk( app, app.plyIdx, 0x08000 );
            if ( soubi100 > 0 ) {
                int max_par = app.scr_hensu[3720 + ply];
                // The percent of the cap is rounded up, so a cap of 150 at 5% gives (750 + 99) /
                // 100 = 8, and the result is clamped at the cap.
                int chk = ( max_par * soubi100 + 99 ) / 100;
                app.gchr_hp[app.plyIdx] += (short)chk;
                if ( app.gchr_hp[app.plyIdx] > max_par ) {
                    app.gchr_hp[app.plyIdx] = (short)max_par;
                }
                app.scr_hensu[3718 + ply] = app.gchr_hp[app.plyIdx];
            }
            soubi100 = soubi_status_chk( app, app.plyIdx, 0x0a000 );
            if ( soubi100 > 0 ) {
                int max_par = app.scr_hensu[3724 + ply];
                int chk = ( max_par * soubi100 + 99 ) / 100;
                app.scr_hensu[3722 + ply] += (short)chk;
                if ( app.scr_hensu[3722 + ply] > max_par ) {
                    app.scr_hensu[3722 + ply] = (short)max_par;
                }
            }
        }
        // Nine zokusei times two party positions. Each call takes one off every positive timer of
        // a living member and zeroes the timers of a member whose HP copy is 0.
        for ( i = 0x00; i < 9; i++ ) {
            flg = 3874 + ( i * 2 );
            for ( j = 0x00; j < 0x02; j++ ) {
                ply = app.scr_hensu[269 + j];
                // A negative party value marks an empty position, and its timers are left as they
                // are.
                if ( ply < 0x00 ) {
                    continue;
                }
                if ( app.scr_hensu[3718 + ply] > 0 ) {
                    if ( app.scr_hensu[flg + j] > 0  ) {
                        int chk = 1;
                        if ( chk != 0 ) {
                            app.scr_hensu[flg + j]--;
                        }
                    }
                } else {
                    app.scr_hensu[flg + j] = 0;
                }
            }
        }
    }




    /// <summary>
    /// Empties the key buffer and clears the speed change, pattern lock and slide key of both party
    /// positions.
    /// </summary>
    private void spc_key_init(gameSystem.GameLib app)
    {
        spc_key_st = spc_key_ed = 0;
        {
            app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
            app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
            app.suberi_key[0] = app.suberi_key[1] = 0;
        }
    }
    /// <summary>
    /// While the entry's count is positive, returns its key and takes one off the count. It returns
    /// -1 when nothing is queued. The call that uses up the count advances the read slot and
    /// returns -2 once the buffer is empty. With a count of 3 the calls return key, key, -2, and -1
    /// after that.
    /// </summary>
    private long spc_key_chk(gameSystem.GameLib app)
    {
        int ed, st;
        long key;

        key = -1;
        st = spc_key_st;
        ed = spc_key_ed;
        if ( st != ed && spc_key_buff[st][1] > 0 ) {
            key = spc_key_buff[st][0];
            spc_key_buff[st][1]--;
            if ( spc_key_buff[st][1] <= 0 ) {
                spc_key_buff[st][1] = 0;
                st++;
                if ( st >= 8 ) {
                    st = 0;
                }
                if ( st == ed ) {
                    key = -2;
                }
            }
        }
        spc_key_st = st;
        return key;
    }
    /// <summary>
    /// Reports 1 while a queued entry with a positive count is waiting, without using it up.
    /// </summary>
    private int spc_key_info(gameSystem.GameLib app)
    {
        int ed, st;
        long key;

        key = -1;
        st = spc_key_st;
        ed = spc_key_ed;
        if ( st != ed && spc_key_buff[st][1] > 0 ) {
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Mode 2, or the player being moved by chr_mov, clears everything. Mode 4 does nothing on an
    /// empty buffer. Mode 0 or an empty buffer starts a new entry. Otherwise the live entry is
    /// adjusted: speed, turns, extension, and possibly a restart.
    /// </summary>
    private void spc_key_set(gameSystem.GameLib app, long key, int cnt, int mode)
    {
        int ed, st, flg;

        flg = 0;
        st = spc_key_st;
        ed = spc_key_ed;
        if (mode == 2 || (app.chr_mov_flg != 0 && app.chr_mov_num == app.plyIdx)) {
            app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
            app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
            app.suberi_key[0] = app.suberi_key[1] = 0;
            spc_key_st = spc_key_ed = 0;
            return;
        }
        if (mode == 4 && st == ed) {
            return;
        }
        if (mode == 0) {
            flg = 1;
        }
        else if (st == ed) {
            flg = 1;
        }
        else {
            if (mode == 4) {
                // Mode 4 cuts the remaining count to at most 2, then takes one off, never going
                // below 1.
                if (spc_key_buff[st][1] > 2) {
                    spc_key_buff[st][1] = 2;
                }
                spc_key_buff[st][1]--;
                if (spc_key_buff[st][1] <= 0) {
                    spc_key_buff[st][1] = 1;
                }
            }
            {
                // The speed starts at 60 / cel_move_cnt, is doubled when scr_hensu[3871] is
                // positive, and is halved once the count falls below its cap minus 2. With
                // cel_move_cnt 6 the speed is 10 and the threshold is 36 - 2 = 34.
                int wk = 60 / cel_move_cnt;
                if ( app.scr_hensu[3871] > 0 ) {
                    wk *= 2;
                }
                if (spc_key_buff[st][1] < 360 / ( 60 / cel_move_cnt ) - 2) {
                    wk /= 2;
                }
                app.ply_spd_chg[app.plyIdx] = (short)wk;
                if ((app.scr_hensu[3700] & 0x0002) != 0 && ( app.scr_hensu[3700] & 0x0080 ) != 0) {
                    app.ply_spd_chg[app.ply_sub_num] = (short)wk;
                }
                if ((key & DEF_KEY_MOVE) != 0) {
                    long work;
                    work = spc_key_buff[st][0] & DEF_KEY_MOVE;
                    key = key & DEF_KEY_MOVE;
                    // The new direction differs from the one the entry started with. Movement
                    // turns at half speed, with the pattern locked to the new key, and the count
                    // itself is left as it is.
                    if (key != work) {
                        app.chr_ptn_lock_wait[0] = app.chr_ptn_lock_wait[1] = -1;
                        app.ply_spd_chg[app.plyIdx] = (short)(60 / cel_move_cnt / 2);
                        app.chr_ptn_lock[app.plyIdx] = key;
                        if ((app.scr_hensu[3700] & 0x0004) != 0) {
                            app.suberi_key[app.ply_sub_num] = key;
                        }
                        if ((app.scr_hensu[3700] & 0x0002) != 0 && ( app.scr_hensu[3700] & 0x0080 ) != 0) {
                            app.ply_spd_chg[app.ply_sub_num] = (short)(60 / cel_move_cnt / 2);
                            app.gchr_spd[app.ply_sub_num] = (short)(60 / cel_move_cnt / 2);
                            app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = key;
                            // With both flag bits 0x0002 and 0x0080 set, a turn also slows the
                            // second character and costs 60 / (60 / cel_move_cnt) / 2 counts, 3
                            // when cel_move_cnt is 6, never going below 1.
                            spc_key_buff[st][1] -= 60 / ( 60 / cel_move_cnt) / 2;
                            if (spc_key_buff[st][1] <= 0) {
                                spc_key_buff[st][1] = 1;
                            }
                        }
                        // [2] counts repeated presses of the same turn key. After more than nine
                        // in a row the entry restarts in that direction with half the requested
                        // count.
                        if (key == spc_key_buff[st][3]) {
                            spc_key_buff[st][2]++;
                        }
                        else {
                            spc_key_buff[st][2] = 0;
                            spc_key_buff[st][3] = key;
                        }
                        if (spc_key_buff[st][2] > 9) {
                            flg = 1;
                            cnt /= 2;
                        }
                    }
                    else {
                        app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
                        // Pressing the starting direction again adds one step, 6 when cel_move_cnt
                        // is 6, up to a cap of 36. Reaching the cap plays the sound only while
                        // first_suberi_flg is 0, and then sets that flag to 4.
                        spc_key_buff[st][1] += 60 / ( 60 / cel_move_cnt );
                        if (spc_key_buff[st][1] > 360 / ( 60 / cel_move_cnt )) {
                            if (app.first_suberi_flg == 0) {
                                snd_req_sub(app, KEY_DIR_11, 1);
                            }
                            app.first_suberi_flg = 4;
                            spc_key_buff[st][1] = 360 / ( 60 / cel_move_cnt );
                        }
                        spc_key_buff[st][2] = 0;
                        spc_key_buff[st][3] = key;
                        app.suberi_key[app.plyIdx] = key;
                        if ((app.scr_hensu[3700] & 0x0002) == 0) {
                            app.suberi_key[app.ply_sub_num] = key;
                        }
                    }
                    if (spc_key_buff[st][1] <= 0) {
                        flg = 1;
                    }
                }
            }
        }
        // Restarting writes slot 0 fresh and sets the write slot to 1. It adds cnt steps in the
        // key's direction to [4] and [5], on top of the values already stored there rather than
        // replacing them.
        if (flg != 0) {
            app.chr_ptn_lock_wait[0] = app.chr_ptn_lock_wait[1] = -1;
            app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
            spc_key_st = spc_key_ed = 0;
            st = 0;
            spc_key_buff[st][3] =
            spc_key_buff[st][0] = key;
            spc_key_buff[st][1] = cnt;
            spc_key_buff[st][2] = 0;
            {
                long[] _pTmp = new long[] { spc_key_buff[st][4] , spc_key_buff[st][5]  };
                spc_key_vect_get(app, key, cnt, _pTmp);
                spc_key_buff[st][4] = _pTmp[0];
                spc_key_buff[st][5] = _pTmp[1];
            }
            st++;
            if (st >= 8) {
                st = 0;
            }
            spc_key_ed = st;
        }
    }
    /// <summary>
    /// Diagonal pairs are tested before single bits, so 64 plus 8 gives 7 and not 0. With no
    /// movement bit set, jidou_muki is used unless it is -1, and -1 means no direction.
    /// </summary>
    private int key_vect_get(long key)
    {
        int ret = -1;
        if ((key & 128) != 0 && (key & 1) != 0) {
            ret = 5;
        }
        else if ((key & 128) != 0 && (key & 8) != 0) {
            ret = 6;
        }
        else if ((key & 64) != 0 && (key & 1) != 0) {
            ret = 4;
        }
        else if ((key & 64) != 0 && (key & 8) != 0) {
            ret = 7;
        }
        else if ((key & 128) != 0) {
            ret = 2;
        }
        else if ((key & 64) != 0) {
            ret = 0;
        }
        else if ((key & 1) != 0) {
            ret = 1;
        }
        else if ((key & 8) != 0) {
            ret = 3;
        }
        if ( ret == -1 && gameLibWork.jidou_muki != -1 ) {
            ret = gameLibWork.jidou_muki;
        }
        return ret;
    }
    /// <summary>
    /// Adds cnt times the unit step to both values. For example, cnt 12 with key 128 is index 2 and
    /// adds 12 to y. A key with no direction leaves the values untouched.
    /// </summary>
    private void spc_key_vect_get(gameSystem.GameLib app, long key, int cnt, long[] _p_vect)
    {
        int i;

        int idx = key_vect_get(key);
        if (idx != -1) {
            for (i = 0; i < 2; i++) {
                long work = cnt;
                work *= vect_spd_tbl[idx][i];
                work += _p_vect[i];
                _p_vect[i] = work;
            }
        }
    }

    /// <summary>
    /// Returns the first live rectangle that contains the point, using half-open bounds, so where
    /// rectangles overlap the earlier one wins. It returns null when there is none.
    /// </summary>
    private gameSystem.COBWEB_CTRL pos_cobweb_ctrl_get(gameSystem.GameLib app, int x, int y)
    {
        if (cobweb_ctrl_cnt > 0) {
            int c;
            gameSystem.COBWEB_CTRL[] tmp = cobweb_ctrl_work;
            for (c = 0; c < cobweb_ctrl_cnt; c++) {
                if (x >= tmp[c].posX
                    && x < tmp[c].posX + tmp[c].sizX
                    && y >= tmp[c].posY
                    && y < tmp[c].posY + tmp[c].sizY) {
                    return tmp[c];
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Turns the pixel point into 60-pixel tile coordinates, so x 250 becomes tile 4, and looks
    /// that tile up in the first rectangle that contains the point.
    /// </summary>
    private gameSystem.COBWEB_TCB pos_cobweb_tcb_get(gameSystem.GameLib app, int x, int y)
    {
        int c;
        gameSystem.COBWEB_CTRL[] tmp;
        gameSystem.COBWEB_TCB tcb = null;

        if (cobweb_ctrl_cnt > 0) {
            tmp = cobweb_ctrl_work;
            for (c = 0; c < cobweb_ctrl_cnt; c++) {
                if (x >= tmp[c].posX
                    && x < tmp[c].posX + tmp[c].sizX
                    && y >= tmp[c].posY
                    && y < tmp[c].posY + tmp[c].sizY) {
                    short mx, my;
                    mx = (short)(x / 60);
                    my = (short)(y / 60);
                    tcb = cobweb_tcb_get(app, tmp[c], mx, my);
                    break;
                }
            }
        }
        return tcb;
    }
    private gameSystem.COBWEB_TCB chr_cobweb_tcb_get(gameSystem.GameLib app, int x, int y)
    {
        // Probes 30 pixels right and 59 down, the last pixel row of a 60-pixel tile, halfway
        // across.
        x = x + 30;
        y = y + 59;
        gameSystem.COBWEB_TCB tcb = pos_cobweb_tcb_get(app, x, y);
        return tcb;
    }
    /// <summary>
    /// Returns 0 when the probed tile is in state 1 and still has a pattern, and -1 otherwise.
    /// </summary>
    private int cobweb_pos_chk(gameSystem.GameLib app, int x, int y)
    {
        int ret = -1;
        x += KEY_DIR_16;
        y += 59;
        gameSystem.COBWEB_TCB tcb = pos_cobweb_tcb_get(app, x, y);
        if (tcb != null && tcb.act == 1 && tcb.ptn != -1) {
            ret = 0;
        }
        return ret;
    }
    /// <summary>
    /// Same test as cobweb_pos_chk, and it also stores the tile it found as the one cobweb_mag_chk
    /// must keep.
    /// </summary>
    private int cobweb_chr_chk(gameSystem.GameLib app, int x, int y)
    {
        x += KEY_DIR_16;
        y += 59;
        int ret = -1;
        cobweb_mag_lock = null;
        gameSystem.COBWEB_TCB tcb = pos_cobweb_tcb_get(app, x, y);
        if (tcb != null && tcb.act == 1 && tcb.ptn != -1) {
            cobweb_mag_lock = tcb;
            ret = 0;
        }
        return ret;
    }
    /// <summary>
    /// Like cobweb_chr_chk, but it only matches rectangles whose ptntyp is 1.
    /// </summary>
    private int cobweb_speed_down_chk(gameSystem.GameLib app, int x, int y)
    {
        x += KEY_DIR_16;
        y += 59;
        int ret = -1;
        cobweb_mag_lock = null;
        gameSystem.COBWEB_CTRL ctrl = pos_cobweb_ctrl_get(app, x, y);
        if (ctrl != null) {
            if (ctrl.ptntyp == 1) {
                gameSystem.COBWEB_TCB tcb = pos_cobweb_tcb_get(app, x, y);
                if (tcb != null && tcb.act == 1 && tcb.ptn != -1) {
                    cobweb_mag_lock = tcb;
                    ret = 0;
                }
            }
        }
        return ret;
    }
    /// <summary>
    /// At the exact point with no offset, for rectangles whose typ is not 2, hides a visible tile
    /// by setting its pattern to -1. The locked tile is kept. It returns 0 for any visible tile,
    /// the locked one included.
    /// </summary>
    private int cobweb_mag_chk(gameSystem.GameLib app, int x, int y)
    {
        int ret = -1;
        gameSystem.COBWEB_CTRL ctrl = pos_cobweb_ctrl_get(app, x, y);
        if (ctrl != null && ctrl.typ != 2) {
            gameSystem.COBWEB_TCB tcb = pos_cobweb_tcb_get(app, x, y);
            if (tcb != null && tcb.ptn != -1) {
                if (cobweb_mag_lock == null || (object)cobweb_mag_lock !=(object) tcb) {
                    tcb.ptn = -1;
                }
                ret = 0;
            }
        }
        return ret;
    }
    /// <summary>
    /// For rectangles of typ 2 it sets a visible tile's timer to 1 and leaves the tile visible.
    /// </summary>
    private int cobweb_timer_chk(gameSystem.GameLib app, int x, int y)
    {
        int ret = -1;
        gameSystem.COBWEB_CTRL ctrl = pos_cobweb_ctrl_get(app, x, y);
        if (ctrl != null && ctrl.typ == 2) {
            gameSystem.COBWEB_TCB tcb = pos_cobweb_tcb_get(app, x, y);
            if (tcb != null && tcb.ptn != -1) {
                tcb.timer = 1;
                ret = 0;
            }
        }
        return ret;
    }
    /// <summary>
    /// Draws only the rectangles that overlap the scroll window. Each one is walked tile by tile in
    /// 60-pixel steps from its offset against the scroll position, while the map coordinates go up
    /// by one per tile from mapX and mapY.
    /// </summary>
    private void cobweb_draw(gameSystem.GameLib app)
    {
        if (cobweb_ctrl_cnt > 0) {
            gameSystem.COBWEB_CTRL[] ctrl = cobweb_ctrl_work;
            {
                int c, sx, sy;
                int dx, dy, tx, ty, pat_size;
                int cnt_x, cnt_y, wx, wy;
                short map_x, map_y;
                gameSystem.COBWEB_TCB tcb;
                for (c = 0; c < (int)cobweb_ctrl_cnt; c++) {
                    sx = ctrl[c].posX + ctrl[c].sizX;
                    sy = ctrl[c].posY + ctrl[c].sizY;
                    if (ctrl[c].posX < app.scr_max_x && app.scr_min_x < sx &&
                        ctrl[c].posY < app.scr_max_y && app.scr_min_y < sy) {
                        dx = ctrl[c].posX - app.scr_x;
                        dy = ctrl[c].posY - app.scr_y;
                        wy = dy;
                        // dy becomes the rectangle's top offset in whole tiles and is passed
                        // unchanged to every draw call for this rectangle.
                        dy = dy / 60;
                        tx = 60;
                        ty = 60;
                        cnt_y = 0;
                        map_y = ctrl[c].mapY;
                        while (cnt_y < ctrl[c].cntY) {
                            // Rows outside -60 to 640 and columns outside -60 to 960 are skipped,
                            // but the loops still advance so the screen and map coordinates stay
                            // in step.
                            if (wy > -60 && wy < 640) {
                                wx = dx;
                                cnt_x = 0;
                                map_x = ctrl[c].mapX;
                                while (cnt_x < ctrl[c].cntX) {
                                    if (wx > -60 && wx < 960) {
                                        tcb = cobweb_tcb_get(app, ctrl[c], map_x, map_y);
                                        if (tcb != null && tcb.ptn != -1) {
                                            int ty_w, ty_h, gxx;
                                            gxx = 100;
                                            ty_w = 0x00;
                                            ty_h = 0x00;
                                            // State 2 draws at par percent scale, pushed down by
                                            // the lost height and right by half of it. For
                                            // example, par 40 gives a 36-pixel offset down and 18
                                            // to the right.
                                            if (tcb.act == 2) {
                                                gxx = tcb.par;
                                                ty_w = 60 * (100 - gxx) / 100;
                                                ty_h = ty_w / 2;
                                            } else if (tcb.timer >= 4) {
                                                ty_h = cobweb_yure_tbl[app.sysTim & 0x00000001];
                                            }
                                            if (ctrl[c].ptntyp == 0) {
                                                // The pattern minus 3 picks a cell from a grid 3
                                                // cells wide of 60-pixel cells. For example, pattern
                                                // 7 gives 4, which is column 1, row 1, source (60,
                                                // 60).
                                                sx = (short)(tcb.ptn - 3);
                                                pat_size = 60;
                                                SprReq(shared_data.all_img[32], (wx + ty_h), (wy + ty_w), sx % 3 * pat_size, sx / 3 * pat_size,
                                                          tx, ty, 0, 0, gxx, gxx, 0, dy, 0);
                                            }
                                            else if (ctrl[c].ptntyp == 1) {
                                                // Offsets are zeroed, so these tiles never shift or
                                                // shake and are drawn with a fixed first argument
                                                // and image number.
                                                ty_h = 0x00;
                                                ty_w = 0x00;
                                                draw_chr_sub(app, 7,
                                                                 (wx + ty_h), (wy + ty_w), 433, dy, 100, gxx);
                                            } else {
                                                // Other types take their image from the low 15 bits
                                                // of image_ptn and the index from chr_ptn_idx_tbl,
                                                // and they move by half the offsets.
                                                sx = (int)(app.image_ptn[ctrl[c].ptntyp] & 0x00007fff);
                                                sy = chr_ptn_idx_tbl[ctrl[c].ptntyp][1];
                                                ty_h = ty_h / 2;
                                                ty_w = ty_w / 2;
                                                draw_chr_sub(app, sy, (wx + ty_h), (wy + ty_w), sx, dy, 100, gxx);
                                            }
                                        }
                                    }
                                    wx += 60;
                                    cnt_x++;
                                    map_x++;
                                }
                            }
                            wy += 60;
                            cnt_y++;
                            map_y++;
                        }
                    }
                }
            }
        }
    }
};
