/*
 * Provides the equipment menu of gameSystem and small accessors over app.scr_hensu: skill levels
 * stored as bits, equipment ids per slot and character, item names, descriptions and parameter
 * tables. menu_soubi_init registers the slot screen. menu_soubi_ctrl moves the slot and character
 * cursors or runs the auto-equip question, which stays open while bit 0x80000 of mnuFlg is set. It
 * also opens the item list through menu_soubi_sub_init, whose handlers equip with item_soubi and
 * close again with menu_soubi_sub_ret. Both screens draw stats through soubi_param_draw, which
 * previews a list entry by equipping it on trial and then putting the old item back. Throughout, a
 * party position maps to a character id through scr_hensu 269 + position.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// ゲーム全体をコントロール
/// gameLibの中身を実際に機能として作る場所。
/// </summary>
public partial class gameSystem
{
    /// <summary>
    /// Cached selector for GetItemIcon: it maps a bonus value and its column to the column when the
    /// value is positive, else to -1. It is built on the first call and reused after that.
    /// </summary>
    private Func<short, int, int> hv;
    /// <summary>
    /// Cached filter for GetItemIcon that keeps the non-negative results of hv, which drops the -1
    /// marks.
    /// </summary>
    private Func<int, bool> hw;

    //処理系
    public int GetSkillLevel(GameLib app, int chr, int id)
    {
        // Each character owns a 32-word bit block at scr_hensu 3229 + chr * 32, and skill id uses
        // three bits there, passed as id*3+1, id*3+2 and id*3+3. Checking from the highest, the
        // first set bit gives the level: for id 2 it reads 9, then 8, then 7 and returns 3, 2 or
        // 1, or 0 when none is set.
        if (sint_bit_get(app, app.scr_hensu, (3229 + chr * 32), 32, (id * 3) + 2 + 1) == 1)
        {
            return 3;
        }

        if (sint_bit_get(app, app.scr_hensu, (3229 + chr * 32), 32, (id * 3) + 1 + 1) == 1)
        {
            return 2;
        }

        if (sint_bit_get(app, app.scr_hensu, (3229 + chr * 32), 32, (id * 3) + 1) == 1)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Support skills, as IsSupportSkill decides, go up one level through their three-bit group.
    /// Any other skill sets the single bit numbered skill + 1 in the same block, which is numbered
    /// by the id itself rather than by id * 3.
    /// </summary>
    public void SetSkill(int chr, int skill)
    {
        GameLib app = Glb.Wk.game_system.gameLibWork;

        if (IsSupportSkill(skill) == true)
        {
            // This overload takes (app, id, chr), the reverse of this method's (chr, skill), so
            // the arguments are swapped here.
            this.SetSkill(app, skill, chr);
        }
        else
        {
            sint_bit_set(app, app.scr_hensu, (3229 + chr * 32), 32, (skill) + 1, 1);
        }
    }
    public bool IsSupportSkill(int skill)
    {
        // A skill counts as support when column 2 of its row is 10, 11 or 19. In the table shown,
        // only row 0 (type 0) is not. Rows run from id 0 to 82, and any other id throws.
        return (skill_data_tbl[skill][2] == 11 || skill_data_tbl[skill][2] == 19 || skill_data_tbl[skill][2] == 10);
    }

    /// <summary>
    /// Raises the level by one by moving the set bit up the group: level 0 sets the first bit, 1
    /// clears it and sets the second, 2 moves it to the third. Level 3 matches no case, so the
    /// skill stays at 3. Example: id 2 at level 1 clears bit 7 and sets 8, and GetSkillLevel then
    /// returns 2.
    /// </summary>
    public void SetSkill(GameLib app, int id, int chr)
    {
        switch (this.GetSkillLevel(app, chr, id))
        {
            case 0:
                sint_bit_set(app, app.scr_hensu, (3229 + chr * 32), 32, (id * 3) + 1, 1);
                break;
            case 1:
                sint_bit_set(app, app.scr_hensu, (3229 + chr * 32), 32, (id * 3) + 1, 0);
                sint_bit_set(app, app.scr_hensu, (3229 + chr * 32), 32, (id * 3) + 1 + 1, 1);
                break;
            case 2:
                sint_bit_set(app, app.scr_hensu, (3229 + chr * 32), 32, (id * 3) + 1 + 1, 0);
                sint_bit_set(app, app.scr_hensu, (3229 + chr * 32), 32, (id * 3) + 2 + 1, 1);
                break;
        }

    }

    public int GetItemNum(GameLib app, int index)
    {
        // Returns the held count as get_have_item_num reports it for this index, with the fixed
        // arguments 1 and 0.
        return get_have_item_num(app, index, 1, 0);
    }

    public int GetItemParam(int index, int type)
    {
        // Type 0 reads weapon attack at index - 100, type 1 armor defense at index - 220, and type
        // 5 column 0 of the skill row; any other type gives -1. Nothing checks the range: only
        // weapon ids 100–132 and armor ids 220–275 fit the tables. Example: GetItemParam(105, 0)
        // is wep_str_tbl[5] = 200.
        switch (type)
        {

            case 0:
                return this.wep_str_tbl[index - 100];

            case 1:
                return this.amr_def_tbl[index - 220];

            case 5:
                return this.skill_data_tbl[index][0];

            default:
                break;
        }

        return -1;
    }

    public IEnumerable<int> GetItemIcon(int Index, int type)
    {
        // Returns the columns of the item's bonus row (row Index - 100) that hold a positive
        // value; zero and negative bonuses are left out, and type is not read. Example: item 113
        // has row {3,0,0,0,3,-4,0,0} and yields 0 and 4; item 300 yields 4. The sequence is lazy,
        // so the row is read only when enumerated.
        int condition = Index - 100;

        var tmpAnswer = equ_up_stat_tbl[condition];

        // hv uses the Select overload that passes each element's position, which is how the column
        // number reaches the result.
        if (hv == null) hv = (x, index) => x <= 0 ? -1 : index;
        var tmpSelect = tmpAnswer.Select(hv);

        if (hw == null) hw = (x) => x >= 0;
        return tmpSelect.Where(hw);
    }

    public int GetEquipIndex(GameLib app, int chr, int type)
    {
        // Reads the equipment id of slot type 0–3 from scr_hensu at 514, 522, 530 or 466 plus chr;
        // any other type leaves -1. The menu screens instead take their slots from soubi_idx_tbl
        // through soubi_tbl, which gives 514, 522, 466 and 538.
        int index = -1;
        switch (type)
        {
            case 0:
                index = app.scr_hensu[514 + chr];
                break;

            case 1:
                index = app.scr_hensu[522 + chr];
                break;

            case 2:
                index = app.scr_hensu[530 + chr];
                break;

            case 3:
                index = app.scr_hensu[466 + chr];
                break;

        }
        return index;
    }

    public string GetItemText(int index)
    {
        // 9999 is the take-off entry of the item lists and has its own text, and negative ids give
        // an empty string. Otherwise the two description lines at 2 * index and 2 * index + 1 are
        // joined by a newline, so index 5 joins entries 10 and 11. Ids above 480 throw.
        if (index == 9999)
        {
            return "装備を外します";
        }
        else if (index < 0)
        {
            return string.Empty;
        }

        return item_setumei_tbl[index * 2] + "\n" + item_setumei_tbl[index * 2 + 1];
    }

    public string GetItemName(int index)
    {
        // Unlike GetItemText, this checks both ends, so -1, 9999 or any id past 480 returns an
        // empty string.
        if (index < 0 || item_nam_tbl.Length <= index)
        {
            return string.Empty;
        }

        return item_nam_tbl[index];
    }

    public void SetEquip(GameLib app, int chr, int mode, int id)
    {
        // Maps menu slots 0–3 to the item_soubi slot codes 0, 1, 3 and 4, as soubi_tbl does; other
        // mode values pass through unchanged. id is passed on as is, whereas menu_soubi_sub_ctrl
        // packs a weapon's option byte over its number before the same call.
        switch (mode)
        {
            case 0:
                mode = 0;
                break;

            case 1:
                mode = 1;
                break;

            case 2:
                mode = 3;
                break;

            case 3:
                mode = 4;
                break;
        }

        item_soubi(app, mode, id, chr, -1, 0);
    }

    public IEnumerable<short> GetItemList(GameLib app, int chr, int mode)
    {
        // Fills app.have_item_list for the slot, using the same slot codes as SetEquip, or with
        // the skill list for mode 5, then returns the first have_item_list_max entries. Mode 4 or
        // any other value refills nothing and returns whatever the list already holds. Take is
        // deferred, so enumerating after another fill sees the new contents.
        switch (mode)
        {
            case 0:
                soubi_list_set(app, chr, 0);
                break;

            case 1:
                soubi_list_set(app, chr, 1);
                break;

            case 2:
                soubi_list_set(app, chr, 3);
                break;

            case 3:
                soubi_list_set(app, chr, 4);
                break;

            case 5:
                use_skill_list_set(app, 0, chr, KEY_DIR_3);
                break;
        }

        return app.have_item_list.Take(app.have_item_list_max);
    }

    public void SaikyouSoubi(GameLib app, short chr)
    {
        // Auto-equips one character id through saikyou_soubi_set with flag 0, the same call the
        // menu's auto-equip buttons make.
        saikyou_soubi_set(app, chr, 0);
    }

    public void SaikyouSoubi(GameLib app, short[] chr)
    {
        // Auto-equips each id in the array in turn, in array order; an empty array does nothing.
        for (int i = 0; i < chr.Length; i++)
        {
            saikyou_soubi_set(app, chr[i], 0);
        }
    }

    public string[] GetEquipName(GameLib app, int chr)
    {
        // Returns the names of the four slots at 514, 522, 530 and 466 (the GetEquipIndex order).
        // -1 shows "装備なし"; any other value indexes item_nam_tbl directly, so it must be 0–480.
        return new string[]
        {
            (app.scr_hensu[514 + chr] != -1 ? item_nam_tbl[app.scr_hensu[514 + chr]] : "装備なし"),
            (app.scr_hensu[522 + chr] != -1 ? item_nam_tbl[app.scr_hensu[522 + chr]] : "装備なし"),
            (app.scr_hensu[530 + chr] != -1 ? item_nam_tbl[app.scr_hensu[530 + chr]] : "装備なし"),
            (app.scr_hensu[466 + chr] != -1 ? item_nam_tbl[app.scr_hensu[466 + chr]] : "装備なし")
        };
    }



    //==============================================================================
    //装備メニュー 

    private byte touch_mode = 0;

    /// <summary>
    /// Columns are character ids 0–7. The draw code uses row 1 in the stats panel and row 3 in the
    /// party strip.
    /// </summary>
    private int[,] menu_face_tbl = new int[,]
    {
        {128,148,168,188,188,188,188,188},
        {208,228,248,268,268,268,268,268},
        {288,308,328,348,348,348,348,348},
        {1193,1193,1193,1193,1193,1193,1193,1193},
        {1193,1193,1193,1193,1193,1193,1193,1193}
    };
    /// <summary>
    /// Base offsets into scr_hensu: adding a character id gives that character's value. Menu slot s
    /// reads soubi_idx_tbl[soubi_tbl[s]] + chr, so slot 2 gives code 3 and base 466.
    /// </summary>
    int[] soubi_idx_tbl = { 514, 522, 530, 466, 538, 546, 554, 562, 570, 578, 586, 594, 602 };
    /// <summary>
    /// Maps menu slots 0–3 to slot codes 0, 1, 3 and 4. These codes both index soubi_idx_tbl and go
    /// to soubi_list_set, item_soubi and item_soubi_sub.
    /// </summary>
    int[] soubi_tbl = { 0, 1, 3, 4 };

    /// <summary>
    /// The row index is the skill id: IsSupportSkill reads column 2 and GetItemParam type 5 reads
    /// column 0.
    /// </summary>
    private short[][] skill_data_tbl = new short[][]
        {
            //shouki,kaisou,type,level,level3,pad[3],name
            // columns 10-13: unused, hit count (skl_atk_num_get), count cap, parameter
            new short[] {4,11,0,0, 3,0,0,0, 103,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 104,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 105,0, 0,1,0,0},
            new short[] {8,19,11,11, 3,0,0,0, 106,0, 0,1,0,0},
            new short[] {8,19,11,11, 3,0,0,0, 107,0, 0,1,0,0},
            new short[] {8,12,11,11, 3,0,0,0, 108,0, 0,1,0,0},
            new short[] {8,19,11,11, 3,0,0,0, 109,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 110,0, 0,1,0,0},
            new short[] {16,19,11,11, 3,0,0,0, 111,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 112,0, 0,1,0,0},
            new short[] {16,31,11,11, 3,0,0,0, 113,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 114,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 115,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 116,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 117,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 118,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 119,0, 0,1,0,0},
            new short[] {32,44,10,11, 3,0,0,0, 120,0, 0,1,0,0},
            new short[] {32,44,10,11, 3,0,0,0, 121,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 122,0, 0,1,0,0},
            new short[] {8,12,11,11, 3,0,0,0, 123,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 124,0, 0,1,0,0},
            new short[] {16,19,11,11, 3,0,0,0, 125,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 126,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 127,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 128,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 129,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 130,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 131,0, 0,1,0,0},
            new short[] {32,49,10,11, 3,0,0,0, 132,0, 0,1,0,0},
            new short[] {32,49,10,11, 3,0,0,0, 133,0, 0,1,0,0},
            new short[] {32,49,10,11, 3,0,0,0, 134,0, 0,1,0,0},
            new short[] {32,44,10,11, 3,0,0,0, 135,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 136,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 137,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 138,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 139,0, 0,1,0,0},
            new short[] {8,19,11,11, 3,0,0,0, 140,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 141,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 142,0, 0,1,0,0},
            new short[] {8,19,11,11, 3,0,0,0, 143,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 144,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 145,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 146,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 147,0, 0,1,0,0},
            new short[] {16,31,11,11, 3,0,0,0, 148,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 149,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 150,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 151,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 152,0, 0,1,0,0},
            new short[] {8,19,11,11, 3,0,0,0, 153,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 154,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 155,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 156,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 157,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 158,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 159,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 160,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 161,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 162,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 163,0, 0,1,0,0},
            new short[] {32,50,10,11, 3,0,0,0, 164,0, 0,1,0,0},
            new short[] {32,50,10,11, 3,0,0,0, 165,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 166,0, 0,1,0,0},
            new short[] {8,19,11,11, 3,0,0,0, 167,0, 0,1,0,0},
            new short[] {8,19,11,11, 3,0,0,0, 168,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 169,0, 0,1,0,0},
            new short[] {32,49,10,11, 3,0,0,0, 170,0, 0,1,0,0},
            new short[] {32,49,10,11, 3,0,0,0, 171,0, 0,1,0,0},
            new short[] {32,49,10,11, 3,0,0,0, 172,0, 0,1,0,0},
            new short[] {32,49,10,11, 3,0,0,0, 173,0, 0,1,0,0},
            new short[] {32,50,10,11, 3,0,0,0, 174,0, 0,1,0,0},
            new short[] {32,50,10,11, 3,0,0,0, 175,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 176,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 177,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 178,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 179,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 180,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 181,0, 0,1,0,0},
            new short[] {40,59,11,11, 3,0,0,0, 182,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 183,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 184,0, 0,1,0,0},
            new short[] {8,17,11,11, 3,0,0,0, 185,0, 0,1,0,0},
        };


    /// <summary>
    /// One bonus row per equipment id, at row id - 100. The explicit rows get two zero columns to
    /// make 8, and the generated rows follow them, so item i in 219–399 lands on row i - 100; item
    /// 300, for example, lands on row 200 with 25 in column 4.
    /// </summary>
    private short[][] equ_up_stat_tbl = new short[][]
        {
         new short[] {1,0,0,0,0,0},new short[] {1,0,0,0,0,0},new short[] {1,0,0,0,0,0},new short[] {1,0,0,0,0,0},new short[] {1,0,0,0,0,0},new short[] {1,0,0,0,0,0},new short[] {1,0,0,0,0,0},new short[] {1,0,0,0,0,0},new short[] {1,0,0,0,0,0},
            new short[] {1,0,0,0,0,0},new short[] {0,0,0,0,50,0},new short[] {0,5,0,0,0,0},new short[] {0,0,0,0,0,5},new short[] {3,0,0,0,3,-4},new short[] {-4,0,0,0,-4,3},new short[] {0,10,0,0,0,-20},new short[] {0,0,0,0,25,0},new short[] {4,0,0,0,0,0},
            new short[] {0,0,0,5,0,0},new short[] {2,0,0,0,0,0},new short[] {0,0,0,0,0,1},
            new short[] {0,50,50,50,0,0},new short[] {0,100,100,100,0,0},new short[] {0,250,250,150,0,0},new short[] {0,500,500,250,0,0},new short[] {0,0,0,0,0,5},new short[] {0,0,0,0,0,15},new short[] {0,0,0,0,0,25},new short[] {0,0,0,0,0,45},
            new short[] {0,5,5,5,0,0},new short[] {0,10,10,10,0,0},new short[] {0,15,15,10,0,0},new short[] {0,20,20,15,0,0},new short[] {0,30,30,20,0,0},
            new short[] {0,0,0,0,0,3},new short[] {0,0,0,0,0,6},new short[] {0,0,0,0,0,12},new short[] {0,0,0,0,0,18},new short[] {0,0,0,0,0,33},
            new short[] {0,50,100,0,0,0},new short[] {0,100,1000,0,0,0},new short[] {0,200,1000,0,0,0},new short[] {0,350,1000,0,0,0},
         new short[] {0,0,1000,0,0,0},new short[] {0,0,1000,0,0,0},   
            new short[] {0,0,25,0,0,0},new short[] {0,0,50,0,0,0},new short[] {0,0,150,0,0,0},new short[] {0,0,200,0,0,0},new short[] {0,0,250,0,0,0},
            new short[] {0,0,5,0,0,2},new short[] {0,0,12,0,0,5},new short[] {0,0,35,0,0,15},
            new short[] {0,0,35,0,0,0},new short[] {0,0,70,0,0,0},new short[] {0,0,125,0,0,0},new short[] {0,0,250,0,0,0},new short[] {0,0,3,0,0,2},new short[] {0,0,8,0,0,5},new short[] {0,0,15,0,0,5},new short[] {0,0,45,0,0,15},
            new short[] {0,0,15,0,0,0},new short[] {0,0,30,0,0,0},new short[] {0,0,60,0,0,0},new short[] {0,0,95,0,0,0},new short[] {0,0,150,0,0,0},new short[] {0,0,0,0,0,2},new short[] {0,0,0,0,0,5},new short[] {0,0,0,0,0,15},
            new short[] {0,0,0,0,0,7},new short[] {0,0,0,0,0,16},new short[] {0,0,0,0,0,34},new short[] {0,0,0,0,0,72},new short[] {0,0,0,0,0,3},new short[] {0,0,0,0,0,7},new short[] {0,0,0,0,0,14},new short[] {0,0,0,0,0,33},

            new short[] {0,25,0,0,0,0},new short[] {0,80,0,0,0,0},new short[] {0,250,0,0,0,0},   
            new short[] {0,25,0,0,0,0},new short[] {0,50,0,0,0,0},new short[] {0,150,0,0,0,0},new short[] {0,250,0,0,0,0},   
            new short[] {0,50,0,0,0,0},new short[] {0,250,0,0,0,0},new short[] {0,500,0,0,0,0},   
            new short[] {0,0,25,0,0,0},new short[] {0,50,50,50,0,0},
            new short[] {0,75,75,50,0,0},new short[] {0,100,100,100,0,0},
            new short[] {0,0,50,0,0,0},new short[] {0,100,0,0,0,0},new short[] {0,0,100,0,0,0},new short[] {0,200,200,0,0,0},
            new short[] {0,25,0,0,0,0},new short[] {0,75,0,0,0,0},new short[] {0,100,0,0,0,0},
            new short[] {0,0,25,0,0,0},new short[] {0,50,25,0,0,0},
            new short[] {0,0,0,0,25,0},new short[] {0,0,0,0,75,0},new short[] {0,0,0,0,100,0},
            new short[] {0,0,0,0,0,3},new short[] {0,0,0,0,0,6},new short[] {0,0,0,0,0,9},
            new short[] {0,5,0,0,0,0},new short[] {0,15,0,0,0,0},new short[] {0,25,0,0,0,0},new short[] {-10,35,0,0,0,0},new short[] {-10,60,0,0,0,0},
            new short[] {0,0,0,0,10,0},new short[] {0,0,0,0,55,0},new short[] {0,0,0,0,100,0},new short[] {0,0,500,0,0,0},new short[] {0,0,0,0,-25,20},
            new short[] {0,0,0,0,25,25},new short[] {0,0,0,0,-10,0},new short[] {0,0,0,0,60,25},
        // all_stat_add reads 8 columns of the rows of items 100-399: no bonus in columns 6-7 and
        // in the rows past the 119 above but the accessory 300 that shop 1 sells (INT +25%)
        }.Select(r => r.Concat(new short[2]).ToArray()).Concat(Enumerable.Range(219, 181).Select(i => new short[]{ 0, 0, 0, 0, (short)(i == 300 ? 25 : 0), 0, 0, 0 })).ToArray();
    /// <summary>
    /// Base attack per weapon at index id - 100. Its 33 entries cover ids 100–132, and the slot box
    /// shows the value as ATK next to the get_equ_wep_atk bonus.
    /// </summary>
    private short[] wep_str_tbl = new short[]
        {
            10,20,40,60,120,200,380,600,750,900,1200,
            1500,1700,2000,3000,500,750,1000,2000,300,400,600,700,800,700,500,900,600,800,700,1200,1000,1500,
        };
    /// <summary>
    ///  防具の防御力テーブル
    /// </summary>
    private short[] amr_def_tbl = new short[]
        {
            80,50,120,50, 120,60,120,100, 150,100,120,100, 200,250,210,300,
            200,180,100,100, 150,100,150,300, 250,250,250,200, 250,250,300,200,
            550,175,100,375, 250,300,400,350, 330,200,300,250, 350,200,375,330,
            650,350,300,330, 300,300,400,350,
        };
    // by item id 0-480 (have_item_list_err_chk): the name, and two description lines at 2 * id and 2 * id + 1
    private static string[] item_nam_tbl = Enumerable.Range(0, 481).Select(n => "アイテム" + n).ToArray();
    /// <summary>
    /// Even entries hold a line of text and odd entries are empty, so the second line of every
    /// description is blank: id 7 reads entries 14 and 15.
    /// </summary>
    private static string[] item_setumei_tbl = Enumerable.Range(0, 962).Select(n => (n & 1) == 0 ? "アイテム" + (n >> 1) + "の説明" : "").ToArray();
    // by item id 0-399: the price in gold at a shop, which buys the item back for half; the equipment 100-399 at 40
    private static int[] item_price_tbl = Enumerable.Range(0, 100).Select(n => (n + 1) * 20).Concat(Enumerable.Repeat(40, 300)).ToArray();


    //==============================================================================
    void menu_soubi_init(gameSystem.GameLib app)
    {
        // Resets the screen: party position 0 is shown, the cursor is on the weapon slot (selEqu
        // 0) with focus on the slots (selOptSta 1), and no question is open.
        app.sftKeyChg = (byte)3;
        app.sftKeyChg2 = (byte)0;
        app.show_chr_sel = (sbyte)1;
        app.show_chr = (sbyte)0;
        app.show_equ_sel = (sbyte)0;
        app.selEqu = (sbyte)0;
        app.selAsk = (sbyte)0;
        app.genCnt = (short)0;
        app.selOptSta = (sbyte)1;
        int chr = app.scr_hensu[269 + app.show_chr];

        // Stays set while the screen is open; menu_soubi_ret clears it when leaving to the main
        // menu.
        app.sub_cock_draw_cancel_flg = 1;
        app.menu_title = "装備";
        app.itemIdx = (short)0;
        app.itemIdxSta = (short)0;
        // Fills have_item_list for the first member's weapon slot; selEqu is 0 here, which equals
        // soubi_tbl[0].
        soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);

        // Registers the control, draw and back handlers; the item list is later pushed on top with
        // its own set.
        add_menu(menu_soubi_ctrl, menu_soubi_draw, menu_soubi_ret);

        return;
    }

    /// <summary>
    /// Has two modes, chosen by bit 0x80000 (524288) of mnuFlg: clear means the slot screen, set
    /// means the auto-equip dialog. The slot screen reads input only while dialogFlg is 0.
    /// </summary>
    void menu_soubi_ctrl(gameSystem.GameLib app)
    {
        int i;
        int w;
        int sel;
        int cond;
        int keyput = 0;
        int chr;

        // Gives the next slot cursor: the row is the current selEqu 0–5, and the column is the
        // direction 0–3 from the held bits 1, 8, 128 and 64 below. Example: from slot 2 with bit 8
        // held, row 2 column 1 gives 3; from 3 it gives 4, the first auto-equip button.
        sbyte[,] sel_ido_tbl = {
            { 1, 1, 2, 2 },
            { 0, 0, 5, 4 },
            { 4, 3, 0, 0 },
            { 2, 4, 1, 1 },
            { 3, 2, 1, 5 },
            { 3, 2, 4, 1 },
        };

        // chr keeps the position from before this frame, so the move sound at 532 plays only when
        // the shown character changed.
        chr = app.show_chr;

        if ((app.mnuFlg & 524288) == 0)
        {
            if (app.dialogFlg == 0)
            {
                sel = 0;
                // Taps count only while none of the bits in 1225 are held, and these include the
                // four direction bits read below.
                if ((app.joyCnt & 1225) == 0)
                {
                    // The mask covers bits 14–19 and gives an index of 0–5. An index of 4 or more
                    // opens the auto-equip question with selOdr 0. A new index only moves the
                    // cursor, and a tap on the current slot sets sel 1 so the list opens below.
                    if ((app.joyTrg & 1032192) != 0)
                    {
                        w = get_sc_key_idx(app.joyTrg & 1032192);
                        keyput = 1;
                        if (w >= 4)
                        {
                            //装備確認画面へ行く
                            snd_req_sub(app, 25, 1);
                            app.selAsk = (sbyte)1;
                            app.selOdr = (sbyte)0;
                            app.selEqu = (sbyte)w;
                            app.mnuFlg |= 0x00080000;
                        }
                        else if ((int)app.selEqu != w)
                        {
                            app.selEqu = (sbyte)w;
                            snd_req_sub(app, 24, 1);
                        }
                        else
                        {
                            sel = 1;
                            // keyput is cleared so the select handling below runs with sel 1.
                            keyput = 0;
                        }
                    }
                    else if ((app.joyTrg & 520093696) != 0)
                    {
                        // The mask covers bits 24–28, and subtracting 10 gives a party position. A
                        // new position sets sel 2 and keeps focus on the slots.
                        w = (get_sc_key_idx(app.joyTrg & 520093696) - 10);
                        if ((int)app.show_chr != w)
                        {
                            app.show_chr = (sbyte)w;
                            sel = 2;
                            app.selOptSta = (sbyte)1;
                        }
                    }
                }
                // keyput is 1 only when a slot or button tap was handled; otherwise buttons, keys
                // and held directions are read below.
                if (keyput == 0)
                {
                    // Buttons 9 and 8 of Input_GetButtonDown step to the previous (sel 3) and next
                    // (sel 4) character, unless select triggered in the same frame.
                    if ((app.joyTrg & _KEY_DIR_SELECT) == 0)
                    {
                        if (Input_GetButtonDown(9) == true)
                        {
                            sel = 3;
                        }
                        else if (Input_GetButtonDown(8) == true)
                        {
                            sel = 4;
                        }
                    }
                    // With focus on the character row (selOptSta 0), or after a party tap or
                    // button step, bit 128 or sel 3 steps back and bit 64 or sel 4 steps forward.
                    // Select here moves focus down to the weapon slot instead.
                    if ((app.selOptSta == 0) ||
                        (sel == 2) || (sel == 3) || (sel == 4))
                    {
                        if (((app.joyTrg & 128) != 0) || (sel == 3))
                        {
                            app.show_chr--;
                            if (app.show_chr < 0)
                            {
                                // Wraps around player_max: with 4 players, position 0 steps to -1
                                // and then to 3.
                                app.show_chr += (sbyte)app.player_max;
                            }
                        }
                        else if (((app.joyTrg & 64) != 0) || (sel == 4))
                        {
                            app.show_chr++;
                            if ((int)app.show_chr >= app.player_max)
                            {
                                app.show_chr = (sbyte)0;
                            }
                        }
                        else if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
                        {
                            snd_req_sub(app, 25, 1);
                            app.selOptSta = (sbyte)1;
                            app.selEqu = (sbyte)0;
                        }
                        if ((int)chr != (int)app.show_chr)
                        {
                            snd_req_sub(app, 24, 1);
                        }
                    }
                    else if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (sel == 1))
                    {
                        // Select, or a second tap on the slot: slot 4 or 5 opens the auto-equip
                        // question, and slots 0–3 push the item list through menu_soubi_sub_init.
                        if (app.selEqu >= 4)
                        {
                            snd_req_sub(app, 25, 1);
                            app.selAsk = (sbyte)1;
                            app.selOdr = (sbyte)0;
                            app.mnuFlg |= 0x00080000;
                        }
                        else
                        {
                            snd_req_sub(app, 25, 1);
                            menu_soubi_sub_init(app);
                        }
                    }
                    else
                    {
                        // Held direction bits map to columns: 1 to 0, 8 to 1, 128 to 2 and 64 to
                        // 3; the first match in that order wins.
                        w = -1;
                        if ((app.joyCnt & 1) != 0)
                        {
                            w = 0;
                        }
                        else if ((app.joyCnt & 8) != 0)
                        {
                            w = 1;
                        }
                        else if ((app.joyCnt & 128) != 0)
                        {
                            w = 2;
                        }
                        else if ((app.joyCnt & 64) != 0)
                        {
                            w = 3;
                        }
                        if (w >= 0)
                        {
                            w = sel_ido_tbl[app.selEqu, w];
                            if (w != -1)
                            {
                                app.selEqu = (sbyte)w;
                                snd_req_sub(app, 24, 1);
                            }
                        }
                    }
                }
            }

            return;
        }

        // Dialog mode from here on: selAsk 1 is the yes/no question and 2 is the result message.
        sel = 0;
        if ((app.joyCnt & 1225) == 0)
        {
            if ((int)app.selAsk == 1)
            {
                // Bits 21–22 are the two answers, and subtracting 7 gives 0 or 1. When touch_mode
                // is 0, a tap on the other answer only moves selOdr; otherwise, or on the current
                // answer, sel 1 confirms.
                if ((app.joyTrg & 6291456) != 0) //0x600000
                {
                    w = (get_sc_key_idx(app.joyTrg & 6291456) - 7); //0x600000
                    if ((int)app.selOdr != w)
                    {
                        app.selOdr = (sbyte)w;
                        if (touch_mode == (byte)0)
                        {
                            snd_req_sub(app, 24, 1);
                        }
                        else
                        {
                            sel = 1;
                        }
                    }
                    else
                    {
                        sel = 1;
                    }
                }
            }
            else if ((app.joyTrg & _KEY_DIR_9) != 0)
            {
                // On the result message, _KEY_DIR_9 also confirms.
                sel = 1;
            }
        }

        if (((app.joyTrg & (1024 | 256)) != 0) || (sel != 0))
        {
            // Confirming with selOdr 0 closes the question with nothing changed. selOdr 1
            // auto-equips the shown character for selEqu 4, or each member from 0 to
            // player_num_get - 1 for selEqu 5, then shows the result message. Confirming the
            // message closes the dialog and clears selAsk and selOdr.
            if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (sel != 0))
            {
                snd_req_sub(app, 25, 1);
                if ((int)app.selAsk == 1)
                {
                    if ((int)app.selOdr == 0)
                    {
                        // -524289 is ~0x80000, so this clears only the dialog bit.
                        app.mnuFlg &= -524289;
                    }
                    else
                    {
                        if (app.selEqu == 4)
                        {
                            cond = app.scr_hensu[269 + app.show_chr];
                            saikyou_soubi_set(app, cond, 0);
                        }
                        else
                        {
                            for (i = 0; i < player_num_get(app); i++)
                            {
                                // Party positions map through scr_hensu 269 + i to character ids,
                                // as everywhere on this screen.
                                cond = app.scr_hensu[269 + i];
                                saikyou_soubi_set(app, cond, 0);
                            }
                        }
                        app.selAsk = (sbyte)2;
                    }
                }
                else if ((int)app.selAsk == 2)
                {
                    app.mnuFlg &= -524289;
                    app.selAsk = (sbyte)0;
                    app.selOdr = (sbyte)0;
                }
            }
            else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
            {
                snd_req_sub(app, 25, 1);
                // Cancel closes the dialog from either state and leaves selAsk as it is; the next
                // opening sets selAsk to 1 again.
                app.mnuFlg &= (int)(-524289);
            }
            // cptDrw bit 2 is set whenever one of these keys or a tap acted, even when neither
            // branch above matched.
            app.cptDrw |= 2;
        }
        else if (((app.joyCnt & 9) != 0) && ((int)app.selAsk == 1))
        {
            snd_req_sub(app, 24, 1);
            // Held bit 1 or 8 on the question flips selOdr: (0 + 1) & 1 = 1 and (1 + 1) & 1 = 0.
            app.selOdr = (sbyte)((sbyte)((int)app.selOdr + 1) & 1);
        }

        return;
    }

    void menu_soubi_draw(gameSystem.GameLib app)
    {
        // Draws in this order: party strip, title, windows, slot boxes, auto-equip buttons,
        // description, stat panel, and the dialog overlay last so it covers the rest.
        int a, chr, i, x, y, w, ptn, col, sel;
        int ofsy = 80;
        string strs;
        string[] slotNames = new string[] { "武器", "防具", "アクセサリ", "アクセサリ" };

        chr = app.scr_hensu[269 + app.show_chr];
        // Party strip: frame 1301 for the shown member and 1302 for the rest, 106 pixels apart
        // from x 334. Each face is centred by half the width difference between frame and face.
        for (i = 0; i < player_num_get(app); i++)
        {
            col = 100;
            ptn = 1302;
            if (i == app.show_chr)
            {
                ptn = 1301;
                // The frame colour pulses only with sys_save[31] set and focus on the character
                // row; while a dialog is up, the variant using diaTim is used instead.
                if (app.sys_save[31] != 0 && app.selOptSta == 0)
                {
                    if (app.dialogFlg == 0)
                    {
                        col = icade_col_par_get();
                    }
                    else
                    {
                        col = icade_col_par_get_sub(1, app.diaTim);
                    }
                }
            }
            draw_ptn(app, ptn, 334 + i * 106, ofsy - 80);
            w = (get_ptn_width(app, ptn) - get_ptn_width(app, menu_face_tbl[3, app.scr_hensu[269 + i]])) / 2;
            draw_ptn_sub2(app, menu_face_tbl[3, app.scr_hensu[269 + i]], 334 + i * 106 + w, ofsy - 80 + 12 - 3, 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);

            // The party tap keys 24 + i are registered only while the menu is not moving sideways
            // (menu_pos_spd_x 0).
            if (app.menu_pos_spd_x == 0)
            {
                sys_key_req(24 + i, 334 + i * 106, ofsy - 80,114,62,1,2);
            }
        }

        window_draw(app, 32, ofsy, 896, 76, 1, 0, 100);

        menu_title_draw(app, 18, ofsy - 80, null, 484);

        window_draw(app, 32, ofsy + 104, 896, 352, 1, 0, 100);

        //上の4つのボタン
        for (i = 0; i < 4; i++)
        {
            // Slot boxes: weapon at (78, ofsy + 172) with height 132, armor at (78, ofsy + 354)
            // with height 82, and the accessories at x 504, y ofsy + 172 and ofsy + 286, with
            // height 72. The label frame sits 30 pixels above y.
            if (i == 0)
            {
                x = 78;
                y = ofsy + 104 + 68;
                w = 376;
                a = 132;
            }
            else if (i == 1)
            {
                x = 78;
                y = ofsy + 104 + 250;
                w = 376;
                a = 82;
            }
            else
            {
                x = 504;
                y = ofsy + 68 + 104 + (i - 2) * 114;
                w = 376;
                a = 72;
            }
            window_draw(app, x, y - 30, w, 84, 64, 0, 100);
            __setColor(app, 0xffffff);
            setFont(0, 18);
            drawString_sub(app, slotNames[i], x + 14, y - 30 + 10, 8);
            setFont(0, 24);

            sel = 16;
            col = 0;
            __setColor(app, 0x2c2113);
            setShadowColor(app, 0);
            // The selected slot is drawn yellow while focus is on the slots; flag 0x4000 is added
            // only while no dialog is open.
            if (i == app.selEqu && app.selOptSta != 0)
            {
                if ((app.mnuFlg & 524288) == 0)
                {
                    sel |= 0x4000;
                }
                __setColor(app, 0xffff00);
            }

            // The last argument is 14 + i without the dialog and 0 with it.
            draw_win_cur_area(app, x, y, w, a, sel, col, 100, (((app.mnuFlg & 524288) != 0) ? 0 : (14 + i)));
            // Gets the equipped id of this slot for the shown character; a value below 100 is
            // drawn as empty.
            w = soubi_idx_tbl[soubi_tbl[i]] + chr;
            w = app.scr_hensu[w];
            // Ids 100–219 are drawn as weapons with name, option and ATK, 220–299 as armor with
            // DEF, and 300 and up with icon and name only.
            if (w >= 100)
            {
                a = get_item_icon(w);
                if (w < 0x0DC)
                { // 220
                    draw_ptn_sub2(app, a, x + 18, y + 46, 75, 75, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                    // The weapon name is drawn from 150 + chr rather than from the id, and its
                    // option comes from scr_hensu 1734 + chr.
                    wep_name_draw(app, 150 + chr, x + 64, y + 16, 0, 8);
                    wep_option_draw(app, x + 66, y + 52, app.scr_hensu[1734 + chr], 0);
                    if ((sel & 0x4000) == 0)
                    {
                        __setColor(app, 0xffffff);
                    }
                    setFont(0, 20);
                    sub_window_draw(app, x + 208, y + 86, 128, 1);
                    drawString_sub(app, "ATK", x + 208 + 10, y + 86 + 4, 8);
                    // Shows the base ATK from wep_str_tbl, followed by a '+' and
                    // get_equ_wep_atk(..., 2) when that value is positive.
                    draw_kazu_str_sub(app, wep_str_tbl[w - 100], 1, x + 208 + 110 - 40, y + 86 + 4, 0, 8, 10);

                    a = get_equ_wep_atk(app, chr, 2);
                    if (a > 0)
                    {
                        drawString_sub(app, "+", x + 208 + 110 - 30, y + 86 + 4, 8);
                        draw_kazu_str_sub(app, a, 1, x + 208 + 110, y + 86 + 4, 0, 8, 10);
                    }
                    setFont(0, 24);
                }
                else if (w < 0x12C)
                { // 300
                    draw_ptn_sub2(app, a, x + 18, y + 22, 75, 75, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                    drawString_sub(app, item_nam_tbl[w],
                            x + 64, y + 28, 8);
                    if ((sel & 0x4000) == 0)
                    {
                        __setColor(app, 0xffffff);
                    }
                    setFont(0, 20);
                    sub_window_draw(app, x + 274 + 8, y + 38, 82, 1);
                    drawString_sub(app, "DEF", x + 282 + 6, y + 38 + 4, 8);
                    draw_kazu_str_sub(app, amr_def_tbl[w - 220], 1,
                            x + 282 + 66, y + 38 + 4, 0, 8, 10);
                    setFont(0, 24);
                }
                else
                {
                    draw_ptn_sub2(app, a, x + 18, y + 18, 75, 75, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                    drawString_sub(app, item_nam_tbl[w],
                            x + 64, y + 24, 8);
                }
            }
            else
            {
                // Empty-slot icon is pattern 468 plus the slot code, capped at 470: weapon 468,
                // armor 469, and both accessories 470.
                sel = 468 + soubi_tbl[i];
                if (soubi_tbl[i] >= 3)
                {
                    sel = 470;
                }
                draw_ptn_sub2(app, sel, x + 18, y + 18, 75, 75, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                drawString_sub(app, "未装備",
                        x + 64, y + 24, 8);
            }
        }

        //確認ボタン
        for (i = 0; i < 2; i++)
        {
            // Auto-equip buttons at x 504 and 704, y ofsy + 364, passed 18 and 19. selEqu 4 acts
            // on the shown character, whose name is drawn, and 5 on the whole party.
            sel = 16;
            col = 0;
            __setColor(app, 0x2c2113);
            setShadowColor(app, 0);
            if (i + 4 == app.selEqu && app.selOptSta != 0)
            {
                if ((app.mnuFlg & 524288) == 0)
                {
                    sel |= 0x4000;
                    col = 0;
                }
                __setColor(app, 0xffff00);
            }

            draw_win_cur_area(app, 504 + i * 200, ofsy + 104 + 260, 176, 72, sel, col, 100, (((app.mnuFlg & 524288) != 0) ? 0 : (18 + i)));
            if (i == 0)
            {
                strs = get_chr_name(app, app.scr_hensu[269 + app.show_chr]);
            }
            else
            {
                strs = "全員";
            }
            drawString_sub(app, strs, 590 + i * 200, ofsy + 104 + 260 + 12, 9);
            drawString_sub(app, "おまかせ装備", 590 + i * 200, ofsy + 104 + 260 + 12 + 26, 9);
        }

        // The top description is drawn only with focus on the slots: two lines for an equipped id
        // of 100–480, or a notice for an empty slot.
        if (app.selEqu < 4 && app.selOptSta != 0)
        {
            w = soubi_idx_tbl[soubi_tbl[app.selEqu]] + chr;
            w = app.scr_hensu[w];
            __setColor(app, 0xffffff);
            setShadowColor(app, 0);
            if (w >= 100)
            {
                if (w < 481)
                {
                    for (i = 0; i < 2; i++)
                    {
                        drawString_sub(app,
                                get_quest_setumei_chg(app, item_setumei_tbl[w * 2 + i]),
                                49, ofsy + 16 + i * 26, 8);
                    }
                }
            }
            else if (app.selEqu < 4)
            {
                drawString_sub(app,
                        "何も装備されていません。", 480, ofsy + 16, 9);
            }
        }

        // show_equ_sel is 0 from menu_soubi_init and after the list closes, so this panel draws
        // without a preview.
        soubi_param_draw(app, 122, 536, chr);

        // The dialog darkens the full 960x640 screen with alpha 127 in the top byte, then draws
        // the question or the message.
        if ((app.mnuFlg & 524288) != 0)
        {
            fillRectRGB(0, 0, 960, 640, 127 << 24, 0, 1);
            if (app.selAsk == 1)
            {
                if (app.selEqu == 4)
                {
                    // The question text differs for one character (selEqu 4) and for everyone. The
                    // cursor index is (selOdr + 1) & 1, so selOdr 0 shows as 1 and 1 shows as 0.
                    sel_window_draw(app, 146, 140, menu_sel_str_tbl[KEY_DIR_SC_DN],
                            menu_sel_ans_str_tbl[KEY_DIR_SC_DN], 2,
                            (int)((int)app.selOdr + 1) & 1, 22, 1, 0);
                }
                else
                {
                    sel_window_draw(app, 146, 140, menu_sel_str_tbl[14],
                            menu_sel_ans_str_tbl[14], 2,
                            (int)((int)app.selOdr + 1) & 1, 22, 1, 0);
                }

                setFont(0, 24);
            }
            else if (app.selAsk == 2)
            {
                draw_ptn(app, 1297, 146, 140);
                __setColor(app, 0xffffff);
                setShadowColor(app, 0);
                if (app.selEqu == 4)
                {
                    drawString_sub(app, "装備を最強にしました。", 480, 292, 9);
                }
                else
                {
                    drawString_sub(app, "全員の装備を最強にしました。", 480, 292, 9);
                }
                // Pattern 77 bobs by (sysTim / 4) % 5, between y 420 and 424, and key 23 covers
                // the whole screen.
                draw_ptn(app, 77, 726, 420 + (app.sysTim / 4) % 5);
                sys_key_req(23, -screen_ofx, -screen_ofy, screen_width, screen_height,1,2);
            }
            app.clrDrw |= (int)0x80000;
        }
    }

    void soubi_param_draw(gameSystem.GameLib app, int x, int y, int chr)
    {
        // Draws HP, MP, STR, VIT, INT, SPD, ATK and DEF of a character id. While the list is open,
        // it equips the entry under the cursor on trial, reads the stats again, draws the
        // differences, and equips the earlier item back. before_param holds the eight current
        // values: 0–5 the stats, 6 ATK and 7 DEF.
        int i, a, n, w, xp, yp, sofs;
        int xx = 0;
        // Each stat except HP is the sum of three scr_hensu values at these bases plus chr, capped
        // at 999; MP, for example, sums 418 + chr, 554 + chr and 730 + chr. HP comes from
        // chr_para_get with 8.
        int[][] para_addr_tbl = new int[][] {
            new int[]{402},new int[]{418,554,730},new int[]{474,562,936},new int[]{490,570,944},new int[]{498,586,960},new int[]{506,578,952},
        };
        string[] para_nam_tbl = { "HP", "MP", "STR", "VIT", "INT", "SPD" };
        int[] stbl = { 896, 904, 912, 920, 928 };
        int[] before_param = new int[8];

        __setColor(app, 0xffffff);
        setHutiColor(app, 0);
        window_draw(app, x, y, 714, 104, 64, 0, 100);

        draw_ptn(app, menu_face_tbl[1, chr], x + 8, y + 8);
        setFont(0, 20);
        for (i = 0; i < 2; i++)
        {
            xp = x + 110;
            yp = y + 20 + i * 40;
            sub_window_draw(app, xp, yp, 138, 1);
            drawString_sub(app, para_nam_tbl[i], xp + 10 - 4, yp + 4, 8);
            if (i == 0)
            {
                w = chr_para_get(app, chr, 8);   //max hp
            }
            else
            {
                w = app.scr_hensu[para_addr_tbl[i][0] + chr] + app.scr_hensu[para_addr_tbl[i][1] + chr] + app.scr_hensu[para_addr_tbl[i][2] + chr];
                if (w > 999)
                {
                    w = 999;
                }
            }
            before_param[i] = w;
            draw_kazu_str_sub(app, w, 1, xp + 64 + 8 - 6, yp + 4, 0, 8, 10);
        }
        for (i = 2; i < 6; i++)
        {
            // STR to SPD form a 2 by 2 grid from x + 406: i 2 at (x + 406, y + 20), i 3 below it,
            // and i 4 and 5 one column of 148 to the right.
            xp = x + 110 + 296 + ((i - 2) / 2) * 148;
            yp = y + 20 + ((i - 2) % 2) * 40;
            sub_window_draw(app, xp, yp, 138, 1);
            drawString_sub(app, para_nam_tbl[i], xp + 10 - 4, yp + 4, 8);

            w = app.scr_hensu[para_addr_tbl[i][0] + chr] + app.scr_hensu[para_addr_tbl[i][1] + chr] + app.scr_hensu[para_addr_tbl[i][2] + chr];
            if (w > 999)
            {
                w = 999;
            }
            before_param[i] = w;
            draw_kazu_str_sub(app, w, 1, xp + 64 + 8 - 6, yp + 4, 0, 8, 10);
        }

        sofs = 0;
        sub_window_draw(app, x + 110 + 148, y + 20, 138, 1);
        drawString_sub(app, "ATK", x + 110 + 148 + 10 - 4, y + 20 + 4, 8);
        a = get_equ_wep_atk(app, chr, 0);
        before_param[6] = a;
        draw_kazu_str_sub(app, a, 1, x + 110 + 148 + 64 + 8 - 6, y + 20 + 4, 0, 8, 10);

        sub_window_draw(app, x + 110 + 148, y + 20 + (40), 138, 1);
        drawString_sub(app, "DEF", x + 110 + 148 + 10 - 4, y + 20 + 4 + 40, 8);
        // DEF adds four scr_hensu values and, when the armor id at 522 + chr is 220 or more, that
        // armor's table defense.
        a = app.scr_hensu[chr + 490] + app.scr_hensu[chr + 570] + app.scr_hensu[chr + 944] + app.scr_hensu[chr + 976];
        if (app.scr_hensu[522 + chr] >= 220)
        { //0xdc
            a += amr_def_tbl[app.scr_hensu[522 + chr] - 220];
        }
        before_param[7] = a;
        draw_kazu_str_sub(app, a, 1, x + 110 + 148 + 64 + 8 - 6, y + 20 + 4 + 40, 0, 8, 10);
        // The preview runs only with a non-empty list, the list open (show_equ_sel) and no page
        // sliding.
        if ((app.have_item_list_max > 0) && (app.show_equ_sel != 0) && (app.menu_pos_add_x == 0))
        {
            // sofs keeps the item now in the slot so it can be put back after the trial.
            w = app.scr_hensu[soubi_idx_tbl[soubi_tbl[app.selEqu]] + chr];
            sofs = w;
            a = app.have_item_list[app.itemIdx];
            if (app.selEqu == 0)
            {
                // For the weapon slot, xx saves the current option byte, and a held weapon entry
                // is packed as menu_soubi_sub_ctrl packs it. Example: scr_hensu 1740 + entry =
                // 0x0305 gives option 3 in bits 16–23 and item 5 + 100, so 0x30069.
                xx = (app.scr_hensu[1734 + chr] & 255);
                if (a != 9999)
                {
                    n = (app.scr_hensu[1740 + app.have_item_list[app.itemIdx]] & 0xff);
                    n = ((app.scr_hensu[1740 + app.have_item_list[app.itemIdx]] >> 8) & 0xff) << 16 | (n & 0xff) + 100;
                    a = n;
                }
            }

            // Trial equip; the stats read below are the ones with the candidate on.
            item_soubi_sub(app, soubi_tbl[app.selEqu], a, app.scr_hensu[269 + app.show_chr], -1, 1, 1, false);

            for (i = 0; i < 2; i++)
            {
                xp = x + 110;
                yp = y + 20 + i * 40;
                if (i == 0)
                {
                    a = chr_para_get(app, chr, 8);   //max hp
                }
                else
                {
                    a = app.scr_hensu[para_addr_tbl[i][0] + chr] + app.scr_hensu[para_addr_tbl[i][1] + chr] + app.scr_hensu[para_addr_tbl[i][2] + chr];
                    if (a > 999)
                    {
                        a = 999;
                    }
                }
                // A changed stat draws '+' in 0xffd2 or '-' in red, then para_num_str_draw with
                // the new and old values; an unchanged stat draws nothing.
                if ((a - before_param[i]) != 0)
                {
                    if ((a - before_param[i]) > 0)
                    {
                        __setColor(app, 0xffd2);
                        drawString_sub(app, "+", xp + 64 + 8 + 4 + 2, yp + 4, 8);
                    }
                    else
                    {
                        __setColor(app, 0xff0000);
                        drawString_sub(app, "-", xp + 64 + 8 + 4 + 2, yp + 4, 8);
                    }
                    para_num_str_draw(app, a, before_param[i], xp + 64 + 54 + 2, yp + 4, 0, 8, 10);
                }
            }
            for (i = 2; i < 6; i++)
            {
                xp = x + 110 + 296 + ((i - 2) / 2) * 148;
                yp = y + 20 + ((i - 2) % 2) * 40;
                a = app.scr_hensu[para_addr_tbl[i][0] + chr] + app.scr_hensu[para_addr_tbl[i][1] + chr] + app.scr_hensu[para_addr_tbl[i][2] + chr];
                if (a > 999)
                {
                    a = 999;
                }
                if ((a - before_param[i]) != 0)
                {
                    if ((a - before_param[i]) > 0)
                    {
                        __setColor(app, 0xffd2);
                        drawString_sub(app, "+", xp + 64 + 8 + 4 + 2, yp + 4, 8);
                    }
                    else
                    {
                        __setColor(app, 0xff0000);
                        drawString_sub(app, "-", xp + 64 + 8 + 4 + 2, yp + 4, 8);
                    }
                    para_num_str_draw(app, a, before_param[i], xp + 64 + 54 + 2, yp + 4, 0, 8, 10);
                }
            }
            // ATK and DEF are compared the same way, against before_param 6 and 7.
            a = get_equ_wep_atk(app, chr, 0);
            if ((a - before_param[6]) != 0)
            {
                if ((a - before_param[6]) > 0)
                {
                    __setColor(app, 0xffd2);
                    drawString_sub(app, "+", x + 110 + 148 + 64 + 8 + 4 + 2, y + 20 + 4, 8);
                }
                else
                {
                    __setColor(app, 0xff0000);
                    drawString_sub(app, "-", x + 110 + 148 + 64 + 8 + 4 + 2, y + 20 + 4, 8);
                }
                para_num_str_draw(app, a, before_param[6], x + 110 + 148 + 64 + 54 + 2, y + 20 + 4, 0, 8, 10);
            }
            a = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr];
            if (app.scr_hensu[522 + chr] >= 220)
            { //0xdc
                a += amr_def_tbl[app.scr_hensu[522 + chr] - 220];
            }
            if ((a - before_param[7]) != 0)
            {
                if ((a - before_param[7]) > 0)
                {
                    __setColor(app, 0xffd2);
                    drawString_sub(app, "+", x + 110 + 148 + 64 + 8 + 4 + 2, y + 20 + 4 + 40, 8);
                }
                else
                {
                    __setColor(app, 0xff0000);
                    drawString_sub(app, "-", x + 110 + 148 + 64 + 8 + 4 + 2, y + 20 + 4 + 40, 8);
                }
                para_num_str_draw(app, a, before_param[7], x + 110 + 148 + 64 + 54 + 2, y + 20 + 4 + 40, 0, 8, 10);
            }
            // Restores the earlier state, since the trial changed the slot. It puts back an id,
            // with xx in bits 16–23 for a weapon (sofs 105 with xx 3 gives 0x30069); a negative
            // sofs takes the candidate off with 9999.
            if (sofs >= 0)
            {
                if (app.selEqu == 0)
                {
                    sofs = ((xx & 255) << 16) | (sofs & 0xffff);
                }
                item_soubi_sub(app, soubi_tbl[app.selEqu], sofs, app.scr_hensu[269 + app.show_chr], -1, 1, 1, false);
            }
            else
            {
                item_soubi_sub(app, soubi_tbl[app.selEqu], 9999, app.scr_hensu[269 + app.show_chr], -1, 1, 1, false);
            }
        }

        setFont(0, 24);
    }

    /// <summary>
    /// With the dialog open, back only closes the dialog. Otherwise it moves focus to the character
    /// row (selOptSta 0). If show_equ_sel is set, it clears it and puts the slot cursor at selEqu;
    /// if not, it restores the main menu state and pops this screen.
    /// </summary>
    void menu_soubi_ret(gameSystem.GameLib app)
    {
        if ((app.mnuFlg & 524288) != 0)
        {
            app.mnuFlg &= -524289;
            return;
        }

        app.selOptSta = (sbyte)0;

        if (app.selOptSta == 0)
        {
            if (app.show_equ_sel != 0)
            {
                app.show_equ_sel = (sbyte)0;
                sel_ctrl_init(app, 0, (short)app.selEqu, 5);
            }
            else
            {
                app.sftKeyChg2 = 0;
                app.genCnt = (short)0;
                app.show_chr_sel = (sbyte)0;
                // Puts the main menu cursor back on selMnu before kill_menu pops the equipment
                // handlers.
                sel_ctrl_sub_init(app, 2, (short)app.selMnu, 12, 6, 1);
                app.sub_cock_draw_cancel_flg = 0;
                app.menu_title = "メニュー";
                kill_menu();
            }
        }
        else
        {
            app.selOptSta = (sbyte)0;
        }
    }

    //==============================================================================

    void menu_soubi_sub_init(gameSystem.GameLib app)
    {
        string[] menustr = {"武器", "防具", "アクセサリ", "アクセサリ"};

        // Opens the list for slot selEqu: cursor and page go back to 0, and show_equ_sel 1 turns
        // on the preview in soubi_param_draw. have_item_list is filled with soubi_tbl's code, so
        // slot 2 uses code 3, and the title becomes the slot name.
        app.joy_wait = (long)5;
        app.itemIdx = (short)0;
        app.itemIdxSta = (short)0;
        app.genCnt = (short)0;
        app.show_equ_sel = (sbyte)1;
        soubi_list_set(app, app.scr_hensu[269 + app.show_chr], soubi_tbl[(int)app.selEqu]);
        menu_flick_init(app);
        app.menu_title = menustr[app.selEqu];
        page_window_touch_init(app);
        // These handlers are pushed above the slot screen's; menu_soubi_sub_ret pops them again.
        add_menu(menu_soubi_sub_ctrl, menu_soubi_sub_draw, menu_soubi_sub_ret);
    }

    /// <summary>
    /// The item list of slot selEqu, in pages of 8 two a row (keys 14 to 21). Confirming puts the
    /// entry on and closes the list.
    /// </summary>
    void menu_soubi_sub_ctrl(gameSystem.GameLib app)
    {
        // i becomes 1 when a tap on the current entry confirms it.
        int i = 0;
        int j;
        int s1;
        int w;

        // j is the start of the last page; a full last page does not make an empty one.
        j = app.have_item_list_max / 8 * 8;
        // Example: 17 entries give j 16, while 16 entries give 16 and then 8, the start of the
        // second and last page.
        if (j == app.have_item_list_max)
        {
            j -= 8;
        }
        // menu_flick_chk returns 0 when nothing slid; results 2 and 3 jump to the first and the
        // last page.
        s1 = menu_flick_chk(app, app.itemIdxSta, j);
        if (s1 == 0)
        {
            // The page count rounds up, so 17 entries make (17 + 7) / 8 = 3 pages. A tapped page
            // indicator returns its page plus 1.
            s1 = page_window_touch_ctrl(app, 480, 156, KEY_DIR_10, KEY_DIR_26, (app.have_item_list_max + 8 - 1) / 8, app.itemIdxSta / 8, 1);
            if (s1 > 0)
            {
                page_window_touch_jump_set(app, s1 - 1, app.itemIdxSta, 8, 1);
            }
        }
        else if (s1 == 2)
        {
            menu_flick_set(app, 0, app.itemIdxSta, 8, 1, 1);
        }
        else if (s1 == 3)
        {
            menu_flick_set(app, j / 8, app.itemIdxSta, 8, 1, 1);
        }
        if ((s1 == 0) && (app.have_item_list_max > 0))
        {
            // The first tap on an entry moves the cursor there, a second tap confirms it.
            if (((app.joyCnt & 1225) == 0) && ((app.joyTrg & 4177920) != 0))
            {
                // Bits 14–21 give a box 0–7 on the page, to which the page start is added.
                j = get_sc_key_idx(app.joyTrg & 4177920) + app.itemIdxSta;
                if (app.itemIdx != j)
                {
                    snd_req_sub(app, 24, 1);
                    app.itemIdx = j;
                }
                else
                {
                    i = 1;
                }
            }
            if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (i != 0))
            {
                snd_req_sub(app, 25, 1);
                // A weapon entry is a held-list index and goes on packed as saikyou_soubi_set packs
                // it: its option byte in bits 16-23 over the item number. 9999 takes the item off.
                w = app.have_item_list[app.itemIdx];
                if ((app.selEqu == 0) && (w != 9999))
                {
                    w = (((app.scr_hensu[1740 + w] >> 8) & 0xff) << 16) | ((app.scr_hensu[1740 + w] & 0xff) + 100);
                }
                item_soubi(app, soubi_tbl[app.selEqu], w, app.scr_hensu[269 + app.show_chr], -1, 0);
                // Equipping closes the list at once and returns to the slot screen.
                menu_soubi_sub_ret(app);
            }
            else
            {
                j = app.itemIdx;
                // item_csr_ctrl3 moves the cursor within two columns; the wrap below runs only
                // when it left the cursor in place.
                item_csr_ctrl3(app, 4, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
                if (j == app.itemIdx)
                {
                    // Up from the top row goes to the page's last row in the same column, down
                    // from the bottom row back to the top one.
                    if ((app.joyCnt & 1) != 0)
                    {
                        // Example: page start 8, 13 entries, cursor 9. 9 + 6 = 15, then steps of 2
                        // give 13 and 11, the lowest filled row of column 1.
                        app.itemIdx = app.itemIdx + 8 - 2;
                        while (app.itemIdx >= app.have_item_list_max)
                        {
                            app.itemIdx -= 2;
                        }
                        if (app.itemIdx < 0)
                        {
                            app.itemIdx += 2;
                        }
                    }
                    else if ((app.joyCnt & 8) != 0)
                    {
                        // Goes back to the page's first row in the same column: 11 on page 8 goes
                        // to 8 + 1 = 9. Page starts are multiples of 8, so itemIdx % 2 is the
                        // column.
                        app.itemIdx = app.itemIdxSta + app.itemIdx % 2;
                    }
                    if (j != app.itemIdx)
                    {
                        snd_req_sub(app, 24, 1);
                    }
                }
            }
        }
        // A finished slide moves the cursor with the page, or to a pending jump target.
        j = app.itemIdxSta;
        // j keeps the old page start for the shift below.
        if (menu_flick_ctrl(app, ref app.itemIdxSta, 8) != 0)
        {
            if (app.menu_flick_jump_idx >= 0)
            {
                app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
                if (app.menu_flick_jump_csr >= 0)
                {
                    app.itemIdx = app.menu_flick_jump_csr;
                }
                app.menu_flick_jump_idx = -1;
                app.menu_flick_jump_csr = -1;
            }
            else
            {
                // Keeps the cursor's place on the page: moving from page 0 to 8 takes cursor 3 to
                // 11, and with 10 entries it is then clamped to 9.
                app.itemIdx = app.itemIdx + app.itemIdxSta - j;
            }
            if (app.itemIdx >= app.have_item_list_max)
            {
                app.itemIdx = app.have_item_list_max - 1;
            }
        }
    }

    /// <summary>
    /// The equipment screen with the list of menu_soubi_sub_ctrl over the slots: the entry under
    /// the cursor is described at the top, and soubi_param_draw previews it (show_equ_sel is set).
    /// </summary>
    void menu_soubi_sub_draw(gameSystem.GameLib app)
    {
        int i, j, k, n, x, y, w, sel;
        int ofsy = 80;
        int chr = app.scr_hensu[269 + app.show_chr];

        for (i = 0; i < player_num_get(app); i++)
        {
            // This strip has no colour pulse and registers no party keys.
            w = (i == app.show_chr) ? 1301 : 1302;
            draw_ptn(app, w, 334 + i * 106, ofsy - 80);
            draw_ptn(app, menu_face_tbl[3, app.scr_hensu[269 + i]], 334 + i * 106 + (get_ptn_width(app, w) - get_ptn_width(app, menu_face_tbl[3, app.scr_hensu[269 + i]])) / 2, ofsy - 80 + 12 - 3);
        }
        window_draw(app, 32, ofsy, 896, 76, 1, 0, 100);
        menu_title_draw(app, 18, ofsy - 80, null, 484);
        window_draw(app, 32, ofsy + 104, 896, 352, 1, 0, 100);

        if ((app.have_item_list_max > 0) && (app.menu_pos_spd_x == 0))
        {
            // The top shows the entry under the cursor. A weapon entry is an index into the held
            // weapons, and its item number is the low byte at 1740 + entry plus 100.
            w = app.have_item_list[app.itemIdx];
            __setColor(app, 0xffffff);
            setShadowColor(app, 0);
            if (w == 9999)
            {
                drawString_sub(app, "装備を外します。", 480, ofsy + 16, 9);
            }
            else
            {
                if (app.selEqu == 0)
                {
                    w = (app.scr_hensu[1740 + w] & 0xff) + 100;
                }
                for (i = 0; i < 2; i++)
                {
                    drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[w * 2 + i]), 49, ofsy + 16 + i * 26, 8);
                }
            }
        }
        // During a jump the page indicator shows the target page; otherwise it shows the current
        // page with the slide offset.
        if (app.menu_flick_jump_idx >= 0)
        {
            page_window_draw(app, 480, ofsy + 78 - 2, KEY_DIR_10, KEY_DIR_26, (app.have_item_list_max + 8 - 1) / 8, app.menu_flick_jump_idx / 8, 0, 960, 1);
        }
        else
        {
            page_window_draw(app, 480, ofsy + 78 - 2, KEY_DIR_10, KEY_DIR_26, (app.have_item_list_max + 8 - 1) / 8, app.itemIdxSta / 8, app.menu_pos_add_x, 960, 1);
        }
        drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
        // While a page slides, the page it gives way to is drawn one screen beside it.
        for (n = 0; n < ((app.menu_pos_add_x != 0) ? 2 : 1); n++)
        {
            j = app.itemIdxSta;
            k = 0;
            if (n != 0)
            {
                // A positive slide offset draws the page before (k -1) one screen to the left,
                // otherwise the next page; a pending jump draws its target page instead.
                k = (app.menu_pos_add_x > 0) ? -1 : 1;
                j = (app.menu_flick_jump_idx >= 0) ? app.menu_flick_jump_idx : app.itemIdxSta + k * 8;
            }
            for (i = 0; i < 8; i++, j++)
            {
                // Boxes sit two to a row, 390 apart across and 80 apart down, so box 5 is column
                // 1, row 2; the slide offset and 960 per page shift them sideways.
                x = 94 + app.menu_pos_add_x + 960 * k + (i % 2) * 390;
                y = ofsy + 104 + KEY_DIR_8 + (i / 2) * 80;
                sel = 16;
                __setColor(app, 0x2c2113);
                setShadowColor(app, 0);
                if ((n == 0) && (j == app.itemIdx))
                {
                    sel |= 0x4000;
                    __setColor(app, 0xffff00);
                }
                window_draw(app, x, y, 376, 72, sel, 0, 100);
                // Boxes past the list end are drawn empty, without a key or content.
                if ((j < 0) || (j >= app.have_item_list_max))
                {
                    continue;
                }
                if ((n == 0) && (app.menu_pos_add_x == 0))
                {
                    // Tap keys 14–21 are registered only for the current page at rest.
                    sys_key_req(14 + i, x, y, 376, 72, 1, 2);
                }
                w = app.have_item_list[j];
                if (w == 9999)
                {
                    drawString_sub(app, "外す", x + 64, y + (72 - font_size) / 2, 8);
                }
                else if (app.selEqu == 0)
                {
                    // Weapons: the icon comes from the low byte plus 100, the name from the held
                    // index, and the option from the high byte of 1740 + entry.
                    draw_ptn_sub2(app, get_item_icon((app.scr_hensu[1740 + w] & 0xff) + 100), x + 18, y + 12, 75, 75, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                    wep_name_draw(app, w, x + 64, y + 6, 0, 8);
                    wep_option_draw(app, x + 66, y + 40, (app.scr_hensu[1740 + w] >> 8) & 0xff, 0);
                }
                else
                {
                    draw_ptn_sub2(app, get_item_icon(w), x + 18, y + 12, 75, 75, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                    drawString_sub(app, item_nam_tbl[w], x + 64, y + (72 - font_size) / 2, 8);
                }
            }
        }
        // Page arrows are drawn only when the list has more than 8 entries.
        if (app.have_item_list_max > 8)
        {
            draw_page_allow(app, ofsy + 254, null);
        }
        // show_equ_sel is 1 here, so the panel previews the entry under the cursor.
        soubi_param_draw(app, 122, 536, chr);
    }

    /// <summary>
    /// Closes the list back to the slot cursor at selEqu, as menu_soubi_ret would with the list
    /// open.
    /// </summary>
    void menu_soubi_sub_ret(gameSystem.GameLib app)
    {
        // show_equ_sel 0 stops the preview, and kill_menu pops this list so menu_soubi_ctrl
        // handles input again.
        app.show_equ_sel = (sbyte)0;
        sel_ctrl_init(app, 0, (short)app.selEqu, 5);
        app.menu_title = "装備";
        kill_menu();
    }
}
