/*
 * Gathers equipment, weapon, skill and revival-item data from the shared GameLib work (scr_hensu,
 * scr_flg, have_item_list) into uGUI data objects, and runs the monster book menu. Each list
 * getter first calls a builder (item_list_make, soubi_list_set or use_skill_list_set) that fills
 * app.have_item_list and have_item_list_max, then maps the first have_item_list_max entries; in
 * the equipment lists an entry of 9999 becomes an unequip row. menu_zukan_init builds the book
 * list and registers menu_zukan_ctrl, menu_zukan_draw and menu_zukan_ret with add_menu. The cursor
 * survives closing the menu through scr_hensu[3570]. Each monster's book level is one byte, packed
 * two per short from scr_hensu[5400]; level updates can be queued with monster_zukan_info_set_req
 * and applied later by monster_zukan_info_set_ctrl.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;


public partial class gameSystem
{
    // no revival items (uGUI.POINT has only Reset); the reset stone is item 99, the last of the
    // items 0-99 that item_list_make(app, 0) lists
    private int RebornItemID = 0, RebornItemIDMax = 0, ResetStoneID = 99;
    // per revival item RebornItemID..RebornItemIDMax-1: none while both stay 0
    private uGUI.POINT[] RebornItemType = new uGUI.POINT[0];
    private bool[] RebornItemKakinFlag = new bool[0];
    private int[] RebornItemPosNum = new int[0];
    /// <summary>
    /// Camera rotation for the book's 3D view, built once from zukan_cam_tbl row 0 in
    /// menu_zukan_init.
    /// </summary>
    private Quaternion _rot;
    // monster book camera: x, y, z, rotation x, y, z, field of view
    private float[,] zukan_cam_tbl = new float[,]{ { 0f, 1f, -5f, 0f, 0f, 0f, 60f } };
    // by monster image 0-3: camera x, y, and the model's scale
    private float[,] zukan_mon_cam_tbl = new float[,]{ { 0f, 1f }, { 0f, 1f }, { 0f, 1f }, { 0f, 1f } };
    private float[] zukan_mon_scale_tbl = new float[]{ 1f, 1f, 1f, 1f };
    /// <summary>
    /// Camera position for the book view; it starts from zukan_cam_tbl row 0, and x and y are
    /// replaced from zukan_mon_cam_tbl each time a monster model finishes loading.
    /// </summary>
    private Vector3 _cam;
    private float field_of_view;
    // One slot per monster: the encyclopedia flags (scr_flg 1601, 100 bytes of 2 bits) hold 400.
    private int[] monster_info_req_work = new int[400];
    /// <summary>
    /// Requested book level for the monster in the same slot of monster_info_req_work.
    /// </summary>
    private int[] monster_info_req_dat = new int[400];
    /// <summary>
    /// Number of queued requests; entries at and beyond this index are stale.
    /// </summary>
    private int monster_info_req_work_cnt;
    /// <summary>
    /// Counts level-1 writes made by monster_zukan_info_set, so monster_zukan_ctrl can pick a
    /// single or plural notice.
    /// </summary>
    private int monster_zukan_set_flg;

    public List<uGUI.RebornData> GetRebornData(uGUI.Node node)
    {
		var app = Glb.Wk.game_system.gameLibWork;
        var ret = new List<uGUI.RebornData>();

        // Fills app.have_item_list with the held items; only the first have_item_list_max entries
        // are valid.
        item_list_make(app, 0);
        // Keeps revival items in [RebornItemID, RebornItemIDMax) plus the reset stone; while both
        // bounds are 0 the range is empty, so the result holds at most the reset stone.
        foreach(var ID in app.have_item_list.Take(app.have_item_list_max).Where(x => (x >= RebornItemID && x < RebornItemIDMax) || x == ResetStoneID))
        {
            var data = new uGUI.RebornData();
            
            data.ID    = ID;
            data.title = item_nam_tbl[ID];
            // Each item owns two description lines at item_setumei_tbl[ID*2] and [ID*2+1]; for the
            // reset stone, 99, that is entries 198 and 199.
            data.text  = $"{get_quest_setumei_chg(app, item_setumei_tbl[ID << 1])}\n{get_quest_setumei_chg(app, item_setumei_tbl[(ID << 1) + 1])}";
            data.Num   = get_have_item_num(app, ID, 1, 0);
            if(ID == ResetStoneID)
            {
                data.Type = uGUI.POINT.Reset;
                data.Kakin = true;
                data.PosNum = 0;
            } else {
                // Per-item tables are indexed from the start of the revival range, so ID
                // RebornItemID reads slot 0.
                data.Type  = RebornItemType[ID - RebornItemID];
                data.Kakin = RebornItemKakinFlag[ID - RebornItemID];
                data.PosNum = RebornItemPosNum[ID - RebornItemID];
            }
            ret.Add(data);
        }
        return ret;
    }

    public int GetGP(int chr)
    {
        var app = Glb.Wk.game_system.gameLibWork;

        // One GP counter per character, stored in scr_hensu starting at index 26403.
        return app.scr_hensu[26403 + chr];
    }

    public void SubGP(int chr, int value)
    {
        var app = Glb.Wk.game_system.gameLibWork;

        // Both operands are narrowed to short before subtracting, and the result is clamped at 0:
        // GP 5 minus 8 gives -3, stored as 0.
        var val = (short)app.scr_hensu[26403 + chr] - (short)value;

        if(val < 0) val = 0;

        app.scr_hensu[26403 + chr] = (short)val;
    }

    public uGUI.ItemData GetCharaItem(int chr, int id)
    {
        var app = Glb.Wk.game_system.gameLibWork;
        var data = new uGUI.ItemData();
        // Maps the UI slot to the equipment slot used by soubi_idx_tbl: 0 to 1, 1 to 3, and
        // anything else to 4.
        int m   = id == 0 ? 1 : id == 1 ? 3 : 4;
        short c = app.scr_hensu[soubi_idx_tbl[m] + chr];
        // -1 marks an empty slot; the row gets ID 9999 and an icon chosen by character and slot
        // rather than by item.
        if(c == -1)
        {
            data.ID = 9999;
            data.title = "装備なし";
            data.text = "";
            data.iconID = GetItemIconID(chr, m);
        } else {
            data.ID = c;
            data.title = item_nam_tbl[c];
            data.text  = $"{get_quest_setumei_chg(app, item_setumei_tbl[c << 1])}\n{get_quest_setumei_chg(app, item_setumei_tbl[(c << 1) + 1])}";
            data.iconID= GetItemIconID(c);
        }
        return data;
    }

    public IEnumerable<uGUI.ItemData> GetHaveItems(int chr, int type)
    {
        var app = Glb.Wk.game_system.gameLibWork;

        // Builds the candidate list with the same slot mapping as GetCharaItem; a 9999 entry in
        // the result is the unequip row, which shows no count and icon -1.
        soubi_list_set(app, chr, type == 0 ? 1 : type == 1 ? 3 : 4);

        return app.have_item_list.Take(app.have_item_list_max).Select(index => new uGUI.ItemData(
            index,
            index == 9999 ? "装備を外す" :            item_nam_tbl[index],
            index == 9999 ? "装備を外します" : $"{get_quest_setumei_chg(app, item_setumei_tbl[index << 1])}\n{get_quest_setumei_chg(app, item_setumei_tbl[(index << 1) + 1])}",
            index == 9999 ? 0        : get_have_item_num(app, index, 1, 0),
            index == 9999 ? -1       : GetItemIconID(index)));
    }

    private string GetCharaWeaponName(GameLib app, int chr, int id)
    {
        // get_equ_wep_atk mode 2 is the bonus shown after "+"; a bonus of 0 shows the plain item
        // name.
        var atk = get_equ_wep_atk(app, chr, 2);
        return atk == 0 ? item_nam_tbl[id] : $"{item_nam_tbl[id]}+{atk}";
    }

    private string GetCharaWeaponATK(GameLib app, int chr)
    {
        var atk = get_equ_wep_atk(app, chr, 2); 
        // Mode 1 is the base attack; with a bonus of 3 over base 20 the text is "20 +3".
        return atk == 0 ? $"{get_equ_wep_atk(app, chr, 1)}" : $"{get_equ_wep_atk(app, chr, 1)} +{atk}";
    }


    public uGUI.WeaponData GetCharaWeapon(int chr)
    {
        var app = Glb.Wk.game_system.gameLibWork;
        var ret = new uGUI.WeaponData();
        // scr_hensu[1734 + chr] holds the character's weapon number; 0 means no weapon.
        var wepid = app.scr_hensu[1734 + chr];
        var id = app.scr_hensu[soubi_idx_tbl[0] + chr];
        if (wepid == 0)
        {
            id = 9999;
            ret.ID   = 9999;
            ret.iconID = -1;
        } else {
            // The row ID packs the weapon number shifted left by KEY_DIR_2 together with the item
            // id, so GetHaveWeapons can recover the weapon number with a right shift.
            ret.ID   = (wepid << KEY_DIR_2) | id;
        }
        ret.title= id == 9999 ? "装備なし" : GetCharaWeaponName(app, chr, id);
        ret.text = id == 9999 ? System.String.Empty : $"{get_quest_setumei_chg(app, item_setumei_tbl[id << 1])}\n{get_quest_setumei_chg(app, item_setumei_tbl[(id << 1) + 1])}";
        ret.ATK  = id == 9999 ? System.String.Empty : GetCharaWeaponATK(app, chr);
        ret.iconID = id == 9999 ? GetItemIconID(chr, 0) : GetItemIconID(id);
        ret.Params = new []{0,0,0,0};
        ret.states = new []{-1,-1,-1,-1};
        // Weapon parameters 2-5 fill Params and parameters 10-13 fill states, both read from the
        // weapon number.
        for(int i = 0; i < 4; i++)
        {
            ret.Params[i] = get_wep_param(app, app.scr_hensu[1734 + chr], 2 + i);
            ret.states[i] = get_wep_param(app, app.scr_hensu[1734 + chr], 10 + i);
        }
        return ret;
    }

    private string GetWeaponName(GameLib app, int ID, int index)
    {
        var atk = get_have_wep_atk(app, index, 2);
        // index is a held weapon's slot at scr_hensu[1740]; its low byte plus 100 is the item id.
        var name = item_nam_tbl[(app.scr_hensu[1740 + index] & 0xff) + 100];
        // get_have_wep_atk(app, index, 2) is evaluated a second time for the text; it is the same
        // value as atk.
        return atk == 0 ? name : $"{name}+{get_have_wep_atk(app, index, 2)}";
    }

    private string GetWeaponATK(GameLib app, int ID, int index)
    {
        var atk = get_have_wep_atk(app, index, 2);
        return atk == 0 ? $"{get_have_wep_atk(app, index, 1)}" : $"{get_have_wep_atk(app, index, 1)} +{atk}";
    }

     public IEnumerable<uGUI.WeaponData> GetHaveWeapons(int chr)
     {
        var app = Glb.Wk.game_system.gameLibWork;
		List<uGUI.WeaponData> items = new List<uGUI.WeaponData>();

		// Slot 0 is the weapon slot, the same slot SetEquip uses for mode 0.
		soubi_list_set(app, chr, 0);

		return app.have_item_list.Take(app.have_item_list_max)
               .Select(index => new { ID = (short)(app.scr_hensu[soubi_idx_tbl[0] + chr] == index ? (app.scr_hensu[1734 + chr] << KEY_DIR_2) | index : index), index = (int)index})
			   .Select(args => new uGUI.WeaponData(
                    args.ID,
                    args.index == 9999 ? "装備を外す" : GetWeaponName(app, args.ID, args.index),
                    args.index == 9999 ? string.Empty : GetWeaponATK(app, args.ID, args.index),
                    args.index == 9999 ? string.Empty : $"{get_quest_setumei_chg(app, item_setumei_tbl[args.index << 1])}\n{get_quest_setumei_chg(app, item_setumei_tbl[(args.index << 1) + 1])}",
                    args.index == 9999 ? 0         : get_have_item_num(app, args.index, 1, 0),
                    args.index == 9999 ? -1        : GetItemIconID(args.index),
                    new int[]{ args.index == 9999 ? 0 : get_wep_param(app, args.ID >> KEY_DIR_2, 2), args.index == 9999 ? 0 : get_wep_param(app, args.ID >> KEY_DIR_2, 3), args.index == 9999 ? 0 : get_wep_param(app, args.ID >> KEY_DIR_2, 4), args.index == 9999 ? 0 : get_wep_param(app, args.ID >> KEY_DIR_2, 5) },
                    new int[]{ args.index == 9999 ? -1 : get_wep_param(app, args.ID >> KEY_DIR_2, 10), args.index == 9999 ? -1 : get_wep_param(app, args.ID >> KEY_DIR_2, 11), args.index == 9999 ? -1 : get_wep_param(app, args.ID >> KEY_DIR_2, 12), args.index == 9999 ? -1 : get_wep_param(app, args.ID >> KEY_DIR_2, 13) }));
    }

    public int GetSkillLevel2(int chr, int index)
    {
        var lv = GetSkillLevel(gameLibWork, chr, index);
        // A skill whose level reads 0 is shown as level 1.
        if(lv == 0){ lv = 1; }
        return lv;
    }

    public IEnumerable<uGUI.ItemData> GetHaveSkills(int chr)
    {
        var app = Glb.Wk.game_system.gameLibWork;

        // Fills have_item_list with the character's usable skills; each row title becomes the
        // skill name followed by "Lv" and the level from GetSkillLevel2.
        use_skill_list_set(app, 0, chr, KEY_DIR_3);

        return app.have_item_list.Take(app.have_item_list_max)
               .Select(index => new uGUI.ItemData(index,
                                               $"{GetSkillName(index)}Lv{GetSkillLevel2(chr, index)}",
                                               GetSkillText(chr, index),
                                               GetSkillMP(chr, index),
                                               GetSKillIconID(index)));
    }

    public void SetEquip(int chr, int id, int mode, bool flag = true)
    {
        var app = Glb.Wk.game_system.gameLibWork;
        // Maps UI modes 0-3 to equipment slots 0, 1, 3 and 4, matching the weapon functions and
        // GetCharaItem; any other mode passes through unchanged.
        switch(mode)
        {
            case 0: mode = 0; break;
            case 1: mode = 1; break;
            case 2: mode = 3; break;
            case 3: mode = 4; break;
        }

        // flag false calls item_soubi_sub and flag true calls item_soubi, both on the mapped slot.
        if(!flag) { item_soubi_sub(app, mode, id, chr, -1, 1, 1, false); }
        else      { item_soubi(app, mode, id, chr, -1, 0); }
    }

    void menu_zukan_init(GameLib app)
    {
        int i, max;

        app.itemIdx  = 0;
        app.itemIdxSta = 0;
        app.have_item_list_max = 0;
        app.genCnt   = 0;
        app.selAsk   = 0;
        app.selGrp   = 0;
        app.zukan_draw_chg_time = 0;
        // -1 means no monster is selected for model loading yet.
        app.zukan_monster_group_tbl[0] = -1;

        max = mon_zukan_narabi_tbl.Length;

        // One list row per book order entry; shop_price_list is reused as the per-row NEW marker,
        // where 1 means registered but not yet viewed.
        for (i = 0; i < max; i++)
        {
            app.have_item_list[app.have_item_list_max] = -1;
            app.shop_price_list[app.have_item_list_max] = 0;
            // Values below -1 are section rows; for monsters, bit mon*2 of the flags at scr_flg
            // 1601 marks the monster as registered in the book.
            if (mon_zukan_narabi_tbl[i] < -1 || byte_bit_get(app, app.scr_flg, 1601, 100, mon_zukan_narabi_tbl[i] << 1) != 0)
            {
                app.have_item_list[app.have_item_list_max] = mon_zukan_narabi_tbl[i];
                if (mon_zukan_narabi_tbl[i] > -1)
                {
                    app.menu_one_page_data[app.have_item_list_max] = monster_name_tbl[mon_zukan_narabi_tbl[i]];
                    if (byte_bit_get(app, app.scr_flg, 1601, 100, (mon_zukan_narabi_tbl[i] << 1) + 1) == 0)/* 遭遇したことがなくて */
                    {
                        app.shop_price_list[app.have_item_list_max] = 1;
                    }
                } else {
                    // A section row's map is found at seisoku_point_narabi_tbl[-value - 2], so -2
                    // reads entry 0 and -5 reads entry 3; if that map's bit is clear the row
                    // becomes -99.
                    if (sint_bit_get(app, app.scr_hensu, 312, 3, map_bit_tbl[seisoku_point_narabi_tbl[mon_zukan_narabi_tbl[i] * -1 - 2]][0] + 1) == 0)/* フラグがおれていない */
                    {
                        app.have_item_list[app.have_item_list_max] = -99;
                    }
                }
            } else if (monster_zukan_info(app, mon_zukan_narabi_tbl[i]) != 0)
            {
                app.have_item_list[app.have_item_list_max] = mon_zukan_narabi_tbl[i];
                app.menu_one_page_data[app.have_item_list_max] = monster_name_tbl[mon_zukan_narabi_tbl[i]];
            }
            app.have_item_list_max++;
        }
        // Restores the cursor saved by menu_zukan_ret.
        app.itemIdx = app.scr_hensu[3570];
        app.itemIdxSta = app.itemIdx;

        // Keeps a full page of 7 rows: with 50 rows and a saved index of 48, the top becomes 43.
        if (app.itemIdxSta + 7 >= app.have_item_list_max)
        {
            app.itemIdxSta = app.have_item_list_max - 7;
        }

        if (app.have_item_list[app.itemIdx] >= 0)
        {
            // Loads the model after a 5-frame countdown handled in menu_zukan_ctrl.
            app.genCnt = 5;
        }

        drag_button_init(0, 1, 373, 61, app.have_item_list_max, 7, 1, app.itemIdxSta);

        i = 0;
        _cam = new UnityEngine.Vector3(zukan_cam_tbl[i, 0], zukan_cam_tbl[i, 1], zukan_cam_tbl[i, 2]);
		_rot = Quaternion.Euler(zukan_cam_tbl[i, 3], zukan_cam_tbl[i, 4], zukan_cam_tbl[i, 5]);
		field_of_view = zukan_cam_tbl[i, 6];

		// Light created for the book view; menu_zukan_ret destroys it and clears the reference.
		app.zukan_light_obj = new GameObject();
		app.zukan_light = app.zukan_light_obj.AddComponent<Light>();
        app.zukan_light.cullingMask = 8;
        app.zukan_light.type        = LightType.Directional;
        app.zukan_light.shadows     = LightShadows.Soft;
		app.zukan_light.transform.rotation = Quaternion.Euler(new Vector3(90f, 0, 0));

        // From here the menu system calls menu_zukan_ctrl and menu_zukan_draw, and menu_zukan_ret
        // when the menu closes.
        add_menu(menu_zukan_ctrl, menu_zukan_draw, menu_zukan_ret);
    }

    /// <summary>
    /// 魔物図鑑メニュー
    /// </summary>
    /// <param name="app"></param>
    void menu_zukan_ctrl(GameLib app)
    {
        int posi, sta, max;
        int update = 0;
        int cancel = 0;
        
        // A nonzero efe_draw_flg means an opening effect is playing; input is ignored until the
        // effect sets bit 0x80.
        if(app.efe_draw_flg == 0) {
            if ((app.joyCnt & 1225L) == 0)
            {
                if ((app.joyTrg & 14680064L) != 0)/* 有効なキーは押された */
                {
                    // Touch buttons are numbered from 7, so subtracting 7 gives the button index
                    // 0-2 used as selAsk.
                    app.selAsk = get_sc_key_idx(app.joyTrg & 14680064L) - 7;/* どこを押したか */
                    cancel = 1;
                }
                
                if ((GSYS.cobj_data_obj[9] != null))
                {
                    // Turns the displayed model 10 degrees per second around the world Y axis.
                    GSYS.cobj_data_obj[9].transform.Rotate(new Vector3(0, UnityEngine.Time.deltaTime * 10f, 0), Space.World);
                }
            }
        
            var key = app.joyCnt;
            if(app.selGrp != 0){ key = 0; }
            if((app.joyTrg & (_KEY_DIR_SELECT)) != 0) {update = 1;}
        
            sta = app.itemIdx;
            
            if ((app.joy & (_KEY_DIR_ANA_ALL3)) != 0 && drag_button_stat_chk(0) == 0)
            {
                // Analog scrolling moves the page top and keeps the cursor at the same row on the
                // page.
                posi = app.itemIdx - app.itemIdxSta;
                analog_item_start_idx_move(app, 2, 170, 300, 70, 0, app.have_item_list_max, 7, 1, ref app.itemIdxSta);
                app.itemIdx = app.itemIdxSta + posi;
                drag_button_idx_chk(0, app.itemIdxSta);
            } else {
                app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 0, 7, 0);
            }
            
            if (sta == app.itemIdx && drag_button_stat_chk(0) == 0 && app.selGrp == 0 && (app.joy & 192L) == 0)
            {
                // When the list cursor did not move, item_csr_ctrl runs with item_csr_mode2 set to
                // 1 only for that call.
                app.item_csr_mode2 = 1;
                item_csr_ctrl(app, 7, app.have_item_list_max, 1);
                app.item_csr_mode2 = 0;
                drag_button_idx_chk(0, app.itemIdxSta);
            }
            
            if (drag_button_stat_chk(0) == 0)
            {
                if (sta != app.itemIdx)
                {
                    // A cursor move drops the current model; monster rows set up the game data
                    // only and start the 5-frame load countdown.
                    zukan_mon_img_del(app, 0);
                    if (app.have_item_list[app.itemIdx] > -1)
                    {
                        app.zukan_monster_group_tbl[0] = app.have_item_list[app.itemIdx];
                        monster_set(app, -1, 0);/* ゲーム情報のセットのみ */
                        app.genCnt = 5;
                        
                        if (byte_bit_get(app, app.scr_flg, 1601, 100, (app.have_item_list[app.itemIdx] << 1) + 1) == 0)/* 遭遇したことがなくて */
                        {
                            // Sets bit mon*2+1 so the next menu_zukan_init no longer marks this
                            // monster NEW; shop_price_list is left as is, so NEW search can still
                            // land on it during this session.
                            byte_bit_set(app, app.scr_flg, 1601, 100, (app.have_item_list[app.itemIdx] << 1) + 1, 1);
                        }
                    } else {
                        app.genCnt = 0;
                    }
                } else if (cancel != 0 || ((app.selGrp != 0 && update != 0 && (app.joyTrg & (_KEY_DIR_SELECT)) != 0)))
                {
                    if (app.selAsk == 0)/* NEWへ */
                    {
                        snd_req_sub(app, KEY_DIR_11, 1);
                        update = 0;
                        // NEW search scans forward from the row after the cursor, then wraps from
                        // 0 up to the row before it; with 10 rows, cursor 7 and the only mark on
                        // row 2, rows 8 and 9 fail and row 2 is found.
                        for (posi = app.itemIdx + 1; posi < app.have_item_list_max; posi++)
                        {
                            if (app.shop_price_list[posi] != 0)
                            {
                                update = 1;
                                break;/* 終了 */
                            }
                        }
                        if (update == 0)/* NEW項目が見つからない */
                        {
                            for (posi = 0; posi < app.itemIdx; posi++)
                            {
                                if (app.shop_price_list[posi] != 0)
                                {
                                    update = 1;
                                    break;/* 終了 */
                                }
                            }
                        }
                        if (update != 0)/* NEW項目が見つかった */
                        {
                            app.itemIdx = posi;
                            app.itemIdxSta = app.itemIdx;
                            // Clamps the page top: with 50 rows, a target of 45 gives a top of 43.
                            if (app.itemIdxSta + 7 > app.have_item_list_max)
                            {
                                app.itemIdxSta = app.have_item_list_max - 7;
                            }
                            drag_button_idx_chk(0, app.itemIdxSta);
                            app.not_flip_cnt = 1;
                            
                            zukan_mon_img_del(app, 0);
                            if (app.have_item_list[app.itemIdx] > -1)
                            {
                                app.zukan_monster_group_tbl[0] = app.have_item_list[app.itemIdx];
                                monster_set(app, -1, 0);/* ゲーム情報のセットのみ */
                                app.genCnt = 5;
                                if (byte_bit_get(app, app.scr_flg, 1601, 100, (app.have_item_list[app.itemIdx] << 1) + 1) == 0)/* 遭遇したことがなくて */
                                {
                                    byte_bit_set(app, app.scr_flg, 1601, 100, (app.have_item_list[app.itemIdx] << 1) + 1, 1);
                                }
                            }
                        }
                    } else if (app.selAsk == 1)
                    {
                        snd_req_sub(app, KEY_DIR_11, 1);
                        
                        zukan_mon_img_del(app, 0);
                        max = app.mon_zukan_atama_tbl_max;
                        // Head search stops at the first section start above the cursor; if none
                        // exists it wraps to the first head, so with heads 0, 12, 30, cursor 12
                        // goes to 30 and cursor 35 goes to 0.
                        for (posi = 0; posi < max; posi++)
                        {
                            if (app.itemIdx < app.mon_zukan_atama_tbl[posi])
                            {
                                break;
                            }
                        }
                        if (posi == max) { posi = 0; }
                        app.itemIdx = app.mon_zukan_atama_tbl[posi];
                        app.itemIdxSta = app.itemIdx;
                        if (app.itemIdxSta + 7 > app.have_item_list_max)
                        {
                            app.itemIdxSta = app.have_item_list_max - 7;
                        }
                        drag_button_idx_chk(0, app.itemIdxSta);
                        app.not_flip_cnt = 1;
                    } else if (app.have_item_list[app.itemIdx] > -1 && app.zukan_monster_dat_tbl[5] != -1)
                    {
                        snd_req_sub(app, KEY_DIR_11, 1);
                        app.zukan_jump_flg = (byte)(1 + seisoku_point_tbl[app.zukan_monster_dat_tbl[5], 2]);
                        app.zukan_map_new_flg = 1;
                        app.genFlg = 0;
                        
                        menu_zukan_map_init(app);
                    }
                } else if (app.selGrp == 0)
                {
                    // With focus on the list, key 128 enters the button group on button 1 and key
                    // 64 enters it on button 0.
                    if ((app.joyTrg & 128L) != 0)
                    {
                        app.selGrp = 1;
                        app.selAsk = 1;
                        snd_req_sub(app, KEY_DIR_10, 1);
                    } else
                    if ((app.joyTrg & 64L) != 0)
                    {
                        app.selGrp = 1;
                        app.selAsk = 0;
                        snd_req_sub(app, KEY_DIR_10, 1);
                    }
                } else if ((app.joyTrg & 128L) != 0)
                {
                    // Inside the group, key 128 steps down and leaves from button 0, and key 64
                    // steps up and leaves from button 1, so keys reach only buttons 0 and 1;
                    // button 2 is reached by touch.
                    if (app.selAsk == 0)
                    {
                        app.selGrp = 0;
                    } else
                    {
                        app.selAsk--;
                    }
                    snd_req_sub(app, KEY_DIR_10, 1);
                } else if ((app.joyTrg & 64L) != 0)
                {
                    if (app.selAsk == 1)
                    {
                        app.selGrp = 0;
                    } else
                    {
                        app.selAsk++;
                    }
                    snd_req_sub(app, KEY_DIR_10, 1);
                }
            } else {
                // While dragging, any pending model load is cancelled.
                app.genCnt = 0;
            }
        
            if (app.genCnt != 0)
            {
                app.genCnt--;
                if (app.genCnt == 0)
                {
                    // The model group is the low byte of zukan_monster_dat_tbl[0]; when
                    // hanten_emy_chk returns nonzero the model is loaded with x scale -1.
                    if (hanten_emy_chk((app.zukan_monster_dat_tbl[0] < 0) ? -1 : (app.zukan_monster_dat_tbl[0] & 255)) != 0)
                    {
                        zukan_mon_img_get(app, app.zukan_monster_dat_tbl[0], 0, -1f, 1f, 1f);
                    } else {
                        int wk = (app.zukan_monster_dat_tbl[0] < 0) ? -1 : (app.zukan_monster_dat_tbl[0] & 255);
                        zukan_mon_img_get(app, app.zukan_monster_dat_tbl[0], 0, zukan_mon_scale_tbl[wk], zukan_mon_scale_tbl[wk], zukan_mon_scale_tbl[wk]);
                    }
                    {
                        var grp = (app.zukan_monster_dat_tbl[0] < 0) ? -1 : (app.zukan_monster_dat_tbl[0] & 255);
                        _cam.x = zukan_mon_cam_tbl[grp,0];
                        _cam.y = zukan_mon_cam_tbl[grp,1];
                    }
                    // Bit 0x4000 of zukan_monster_dat_tbl[KEY_DIR_7] requests animation 2 followed
                    // by animation 0 when it ends.
                    if ((app.zukan_monster_dat_tbl[KEY_DIR_7] & 0x4000) != 0 || (app.zukan_monster_group_tbl[0] >= 999 && app.zukan_monster_group_tbl[0] < 999))
                    {
                        btl_obj_animation_req(9, emy_anime_name_tbl[2], 0f, 0);
                        obj_ani_end_set(app, 9, emy_anime_name_tbl[0]);
                    }
                }
            }
        } else { /* 他の図鑑を開く演出 */
            disp_efe_ctrl(app);
            if ((app.efe_draw_flg & 0x80) != 0)
            {
                app.efe_draw_flg = 0;
            }
        }
    }
    void menu_zukan_draw(GameLib app)
    {
        int i, ang, di, xx, size;
        int posx = 80;
        const string MENU_NEW = "ＮＥＷ検索";
        const string MENU_MAP = "頭出し検索";
        const string MENU_MON = "出現場所";
        string buf = string.Empty;
        string[] sarg = new []{MENU_NEW, MENU_MAP, MENU_MON};

        app.menu_title = "魔物図鑑";
        window_draw(app, KEY_DIR_18, posx, 576, 104, 1, 0, 100);
        menu_title_draw(app, KEY_DIR_4, posx - 80, null, 550);

        __setColor(app, 0xffffff);
        // The 3D model is drawn only after the load countdown reaches 0; until then "Now
        // Loading..." is shown.
        if (app.have_item_list[app.itemIdx] > -1)
        {
            int rx, rz, mag;
            int count = monster_zukan_info(app, app.have_item_list[app.itemIdx]);

            if (app.genCnt == 0)
            {
                rx = rz = 0;
                ang = 0;
                mag = 100;
                draw3d_start(0, 0, 960, 640);
                draw3d_camera2(_cam, _rot, app._up, field_of_view);
                
                if ((GSYS.cobj_data_obj[9] != null))
                {
					g3d_req(GSYS.cobj_data_obj[9], -1, -1);
                }
                draw3d_end(-1);
            } else {
                __setColor(app, 0xffffff);
                drawStringCenter("Now Loading...", 320, 310);
            }
		}
            
        __setColor(app, 0xffffff);
        setShadowColor(app, 0);
        setFont(0, KEY_DIR_6);

        /* No. */
        if (app.have_item_list[app.itemIdx] >= -1)
        {
            drawString_sub(app, "No.", KEY_DIR_ANA_ALL, posx + KEY_DIR_2, 8);
            draw_kazu_str_sub(app, zukan_no_get(app, app.itemIdx), 3, 100, posx + KEY_DIR_2, 0, 8, 10);
        }
		
		// Registered monsters get status mode 0; other monster and -1 rows get mode 1.
		if (app.have_item_list[app.itemIdx] > -1 && byte_bit_get(app, app.scr_flg, 1601, 100, app.have_item_list[app.itemIdx] << 1) != 0)
		{
		    zukan_emy_status_draw(app, app.have_item_list[app.itemIdx], KEY_DIR_18, posx, 0);
		} else if (app.have_item_list[app.itemIdx] >= -1)
		{
		    zukan_emy_status_draw(app, app.have_item_list[app.itemIdx], KEY_DIR_18, posx, 1);
		}
		
		setFont(0, KEY_DIR_10);
		drag_area_set(0, 616, KEY_DIR_28, 240, 590, 0, KEY_DIR_ANA_ALL, 7, 1, 240, 60, 0, 70);
		
		i = -1;
		// The value passed to item_list_draw changes from -1 to -2 while focus is in the button
		// group.
		if (app.selGrp != 0) { i = -2; }
        setFont(0, KEY_DIR_6);
        item_list_draw(app, 616, 92, 240, 60, 0, 70, app.have_item_list, app.menu_one_page_data, ref app.itemIdxSta, 7, app.have_item_list_max, 1, app.itemIdx, i, 9, -1);
        
            
        setFont(0, KEY_DIR_10);
        
        /* ボタン */
        setFont(0, KEY_DIR_6);
        for (i = 0; i < 3; i++)
        {
            ang = KEY_DIR_2;
            di = 0;
            size = 100;
            __setColor(app, 0x2C2113);
            setShadowColor(app, 0);
            // The selected button turns yellow only while focus is in the group and
            // sys_save[KEY_DIR_17] is nonzero.
            if (app.selGrp != 0 && i == app.selAsk && app.sys_save[KEY_DIR_17] != 0)
            {
                if (app.zukan_jump_flg == 0) { ang |= 0x4000; }
                di = 0;
                __setColor(app, 0xFFFF00);
            }
            if (i == 2)
            {
                // The location button is greyed out under the same conditions that stop
                // menu_zukan_ctrl from opening the map.
                if (app.have_item_list[app.itemIdx] < 0 || app.zukan_monster_dat_tbl[5] == -1)
                {
                    __setColor(app, 0x949494);
                    size = KEY_DIR_ANA_ALL;
                }
            }
            // Buttons sit at x 160, 328 and 496, each 148 wide, with labels centred 74 pixels in.
            draw_win_cur_area(app, 160 + i * 168, posx + 432, 148, 60, ang, di, size, (app.zukan_jump_flg != 0) ? 0 : KEY_DIR_7 + i);
            drawString_sub(app, sarg[i], 160 + i * 168 + 74, posx + 432 + KEY_DIR_6, 9);
        }
        
        setFont(0, KEY_DIR_10);

        /* バー表示 */
        i = app.have_item_list_max - 6;
        if (i < 0) { i = 0; }
        draw_item_bar_analog(app, 884, 140, 360, i * 70, 70, app.itemIdxSta * 70);
        if (app.zukan_jump_flg != 0){ world_map_show(app); }
    }

    void menu_zukan_ret(GameLib app)
    {
        // While an effect is playing, closing is refused and only menu_ret_snd_cancel_flg is set.
        if (app.efe_draw_flg == 0)
        {
            app.genCnt = 0;
            app.sftKeyChg2 = 0;
            app.sub_cock_draw_cancel_flg = 0;
            zukan_mon_img_del(app, 0);
            app.selMnu = 8;
            sel_ctrl_sub_init(app, 2, app.selSys, 5, 3, 1);
            app.menu_title = "システム";
            // Saves the cursor for the next menu_zukan_init.
            app.scr_hensu[3570] = (short)app.itemIdx;
            UnityEngine.Object.Destroy(app.zukan_light_obj);
			
			app.zukan_light_obj = null;
			
            kill_menu();
        } else {
            menu_ret_snd_cancel_flg = 1;
        }
    }

    /// <summary>
    /// Also empties the queue filled by monster_zukan_info_set_req.
    /// </summary>
    void monster_zukan_ctrl_all_init()
    {
        monster_zukan_ctrl_init();
        monster_info_req_work_cnt = 0;
    }

    void monster_zukan_ctrl_init()
    {
        monster_zukan_set_flg = 0;
    }

    void monster_zukan_ctrl()
    {
           // Shows one notice for everything counted since the last call, plural when more than
           // one monster was updated, then resets the count.
           if (monster_zukan_set_flg != 0)
            {
                if (monster_zukan_set_flg > 1)
                {
                    notify_req("図鑑情報更新", "複数の図鑑にオニゴの情報が一部追加されました。");
                } else {
                    notify_req("図鑑情報更新", "図鑑にオニゴの情報が一部追加されました。");
                }
                monster_zukan_set_flg = 0;
            }
    }
    /// <summary>
    /// Linear search of the book order; returns 1 if mon_no appears and 0 otherwise.
    /// </summary>
    int mon_zukan_narabi_tbl_chk(GameLib app, int mon_no)
    {
        int i, mon_zukan_narabi_tbl_max;

        mon_zukan_narabi_tbl_max = mon_zukan_narabi_tbl.Length;

        for (i = 0; i < mon_zukan_narabi_tbl_max; i++)
        {
            if (mon_zukan_narabi_tbl[i] == mon_no)
            {
                return 1;/* 名前テーブルに登録されている */
            }
        }
        return 0;/* 該当なし */
    }

    void monster_zukan_info_set_req(GameLib app, int mon_no, int dat)
    {
        int i;

        // Monsters that are not in the book order are ignored.
        if (mon_zukan_narabi_tbl_chk(app, mon_no) == 0)
        {
            return;
        }

        // One entry per monster keeps the highest requested level: req(10,1) then req(10,2) stores
        // 2, and a later req(10,1) leaves it at 2.
        for (i = 0; i < monster_info_req_work_cnt; i++)
        {
            if (monster_info_req_work[i] == mon_no)
            {
                if (monster_info_req_dat[i] > dat)
                {
                    return;
                }
                monster_info_req_dat[i] = dat;
                return;
            }
        }
        monster_info_req_work[monster_info_req_work_cnt] = mon_no;
        monster_info_req_dat[monster_info_req_work_cnt] = dat;

        monster_info_req_work_cnt++;
    }

    void monster_zukan_info_set_ctrl(GameLib app)
    {
        int i, cnt;

        cnt = 0;
        // Only requests at level 2 are written through monster_zukan_info_set; level-1 requests
        // are counted in cnt, and the whole queue is then dropped.
        for (i = 0; i < monster_info_req_work_cnt; i++)
        {
            monster_zukan_set_flg = 0;
            if (monster_info_req_dat[i] == 2)
            {
                monster_zukan_info_set(app, monster_info_req_work[i], monster_info_req_dat[i]);
            }
            else if (monster_info_req_dat[i] == 1)
            {
                cnt++;
            }
        }
        // monster_zukan_set_flg is cleared both per entry and after the loop, so this pass leaves
        // no notice pending.
        monster_zukan_set_flg = 0;
        monster_info_req_work_cnt = 0;
    }

    void monster_zukan_info_set(GameLib app, int mon_no, int mode)
    {
        int ad, sh;
        int mask = 0xFF;
        int count;

        // Even monsters use the low byte of scr_hensu[5400 + mon/2], and odd monsters use the high
        // byte.
        ad = mon_no / 2;
        sh = (mon_no & 1) * 8;

        count = monster_zukan_info(app, mon_no);

        // Levels only rise: a mode at or below the stored level writes nothing.
        if (mode > count)
        {
            if (mode == 1)
            {
                monster_zukan_set_flg++;
            }

            // For odd monsters the mode moves to the high byte and the low byte is kept; for even
            // monsters the high byte is kept and the mode fills the low byte. Example: mon 4, mode
            // 2 stores (old & 0xFF00) | 2 in scr_hensu[5402].
            if (sh > 0)
            {
                mode <<= sh;
                mode &= 0xFF00;
                mask = 0xFF;
            } else {
                mask = 0xFF00;
            }
            short cnt = (short)((app.scr_hensu[ad + 5400] & mask) | mode);
            
            app.scr_hensu[ad + 5400] = cnt;
        }
    }

    int monster_zukan_info(GameLib app, int mon_no)
    {
        int ad, sh;
        int count;

        ad = mon_no / 2;
        sh = (mon_no & 1) * 8;

        // The short is sign-extended, but the final & 0xFF keeps one byte: mon 7 reads the high
        // byte of scr_hensu[5403].
        count = app.scr_hensu[ad + 5400];

        if (sh > 0)
        {
            count >>= sh;
        }
        count &= 0xFF;

        return count;
    }

    int monster_size_chg(int dat_size)
    {
        // Sizes 0 and 1 pass through; every other value becomes 2.
        switch (dat_size)
        {
            case 0: return 0;
            case 1: return 1;
            default: break;
        }
        return 2;
    }

    int monster_kind_chg(int kind)
    {
        // Returns the first matching bit in this order; a kind with none of the tested bits gives
        // 1.
        if ((kind & SYS_KEY_BUTTON_MOVE_END) != 0)
        {
            return 0;
        }
        if ((kind & 0x8000) != 0)
        {
            return 1;
        }
        if ((kind & 0x10000) != 0)
        {
            return 2;
        }
        if ((kind & 0x20000) != 0)
        {
            return 3;
        }
        if ((kind & 0x40000) != 0)
        {
            return 4;
        }
        return 1;
    }

    /// <summary>
    /// Returns 1 for the listed monster numbers and 0 for all others.
    /// </summary>
    int monster_human_chk(GameLib app, int mon_no)
    {
        switch (mon_no)
        {
            case 212:
            case 213:
            case 215:
            case 218:
            case 219:
            case 222:
            case 225:
            case 226: return 1;
            default: break;
        }
        switch (mon_no)
        {
            case 201:
            case 208:
            case 301: return 1;
        }
        return 0;
    }

    /// <summary>
    /// Returns 1 for 200-241 and 243-248, and for 84-89, 164-166 and 301; all other numbers give 0.
    /// </summary>
    int monster_boss_chk(GameLib app, int mon_no)
    {
        switch (mon_no)
        {
            case 200:
            case 201:
            case 202:
            case 203:
            case 204:
            case 205:
            case 206:
            case 207:
            case 208:
            case 209:
            case 210:
            case 211:
            case 212:
            case 213:
            case 214:
            case 215:
            case 216:
            case 217:
            case 218:
            case 219:
            case 220:
            case 221:
            case 222:
            case 223:
            case 224:
            case 225:
            case 226:
            case 227:
            case 228:
            case 229:
            case 230:
            case 231:
            case 232:
            case 233:
            case 234:
            case 235:
            case 236:
            case 237:
            case 238:
            case 239:
            case 240:
            case 241:
            case 243:
            case 244:
            case 245:
            case 246:
            case 247:
            case 248: return 1;
        }

        switch (mon_no)
        {
            case 84:
            case 85:
            case 86:
            case 87:
            case 88:
            case 89:
            case 164:
            case 165:
            case 166:
            case 301: return 1;
            default: break;
        }

        return 0;
    }
}
