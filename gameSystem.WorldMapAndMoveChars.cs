/*
 * Draws the world map screen, builds equipment and item lists, counts held items, and runs the
 * 16-slot movement system that also drives the camera. world_map_show_init loads the map image,
 * sets the pixel scales and stores the current quest in scr_hensu[765]; world_map_show then draws
 * each frame, showing only the points of the current world whose visited bit in scr_hensu[312] is
 * set. set_map_pos writes the player's map position into scr_hensu[251] and [252], which
 * world_map_show reads back. A move slot is claimed by move_chr_make_idx_get, stepped each frame
 * by view_scrl_ctrl for the camera ids 200 and 201, and freed by move_chr_kill. All shared state
 * lives on the GameLib instance.
 */
using System.Linq;
using Project3D;
using UnityEngine;

public partial class gameSystem
{

	// by quest number 0-494: lines 0-2 the text, 3 the requester, 4 the place, 5-6 the reward
	private string[][] quest_setumei_tbl = Enumerable.Range(0, 495).Select(n => new string[] { "依頼" + n + "の内容", "", "", "依頼人", "場所", "報酬", "" }).ToArray();

	// the one pattern 1303 of the world map image set_011: x, y, w, h
	private short[] worldmap_ptn = new short[]{ 0, 0, 600, 600 };

	// the 14 destination buttons of the warp selection, 2 columns of 7: x, y, w, h
	private int[][] map_jump_btn_pos = new int[][]{
		new int[]{ 620, 0, 150, 40 }, new int[]{ 620, 46, 150, 40 }, new int[]{ 620, 92, 150, 40 }, new int[]{ 620, 138, 150, 40 },
		new int[]{ 620, 184, 150, 40 }, new int[]{ 620, 230, 150, 40 }, new int[]{ 620, 276, 150, 40 }, new int[]{ 776, 0, 150, 40 },
		new int[]{ 776, 46, 150, 40 }, new int[]{ 776, 92, 150, 40 }, new int[]{ 776, 138, 150, 40 }, new int[]{ 776, 184, 150, 40 },
		new int[]{ 776, 230, 150, 40 }, new int[]{ 776, 276, 150, 40 },
	};

	// image set of each world's map; world 0 is set_011, as map_img_set loads for the world map
	private int[] world_map_img_tbl = new int[]{ 11 };

	// habitat points, one per field: world cell x, y, world
	private short[,] seisoku_point_tbl = new short[,]{
		{ 0, 0, 0 }, { 15, 15, 0 }, { 40, 15, 0 }, { 65, 15, 0 }, { 90, 15, 0 }, { 115, 15, 0 },
		{ 140, 15, 0 }, { 165, 15, 0 }, { 15, 55, 0 }, { 40, 55, 0 }, { 65, 55, 0 }, { 90, 55, 0 },
		{ 115, 55, 0 }, { 140, 55, 0 }, { 165, 55, 0 }, { 15, 95, 0 }, { 40, 95, 0 }, { 65, 95, 0 },
		{ 90, 95, 0 }, { 115, 95, 0 }, { 140, 95, 0 }, { 165, 95, 0 }, { 15, 135, 0 }, { 40, 135, 0 },
		{ 65, 135, 0 }, { 90, 135, 0 }, { 115, 135, 0 }, { 140, 135, 0 }, { 165, 135, 0 },
	};

	// World points are the fields 0-28 (0 is the world map itself and has no point): the map
	// ids of each point, whose bits (id + 1) in scr_hensu[312] mark it visited.
	private static short[][] map_bit_tbl = new short[][]{
		new short[]{ -1, -1 }, new short[]{ 1, -1 }, new short[]{ 2, -1 }, new short[]{ 3, -1 }, new short[]{ 4, -1 }, new short[]{ 5, -1 }, new short[]{ 6, -1 }, new short[]{ 7, -1 },
		new short[]{ 8, -1 }, new short[]{ 9, -1 }, new short[]{ 10, -1 }, new short[]{ 11, -1 }, new short[]{ 12, -1 }, new short[]{ 13, -1 }, new short[]{ 14, -1 }, new short[]{ 15, -1 },
		new short[]{ 16, -1 }, new short[]{ 17, -1 }, new short[]{ 18, -1 }, new short[]{ 19, -1 }, new short[]{ 20, -1 }, new short[]{ 21, -1 }, new short[]{ 22, -1 }, new short[]{ 23, -1 },
		new short[]{ 24, -1 }, new short[]{ 25, -1 }, new short[]{ 26, -1 }, new short[]{ 27, -1 }, new short[]{ 28, -1 },
	}.Concat(Enumerable.Repeat(new short[]{ -1, -1 }, 71)).ToArray();

	// x, y on the world map image (map_pos_tbl cells x 60 x map_scale_f), marker (point_col_tb), label on, world
	private static int[][] world_point_tbl = new int[][]{
		new int[]{ -1, -1, -1, 0, 0 }, new int[]{ 49, 48, 0, 1, 0 }, new int[]{ 130, 48, 0, 1, 0 }, new int[]{ 212, 48, 0, 1, 0 }, new int[]{ 294, 48, 0, 1, 0 },
		new int[]{ 376, 48, 0, 1, 0 }, new int[]{ 457, 48, 0, 1, 0 }, new int[]{ 539, 48, 0, 1, 0 }, new int[]{ 49, 179, 0, 1, 0 }, new int[]{ 130, 179, 0, 1, 0 },
		new int[]{ 212, 179, 0, 1, 0 }, new int[]{ 294, 179, 0, 1, 0 }, new int[]{ 376, 179, 0, 1, 0 }, new int[]{ 457, 179, 0, 1, 0 }, new int[]{ 539, 179, 0, 1, 0 },
		new int[]{ 49, 309, 0, 1, 0 }, new int[]{ 130, 309, 0, 1, 0 }, new int[]{ 212, 309, 0, 1, 0 }, new int[]{ 294, 309, 0, 1, 0 }, new int[]{ 376, 309, 0, 1, 0 },
		new int[]{ 457, 309, 0, 1, 0 }, new int[]{ 539, 309, 0, 1, 0 }, new int[]{ 49, 440, 0, 1, 0 }, new int[]{ 130, 440, 0, 1, 0 }, new int[]{ 212, 440, 0, 1, 0 },
		new int[]{ 294, 440, 0, 1, 0 }, new int[]{ 376, 440, 0, 1, 0 }, new int[]{ 457, 440, 0, 1, 0 }, new int[]{ 539, 440, 0, 1, 0 },
	};

	// marker patterns: 0 town (113), 1 dungeon (114), as the legend of world_map_show draws them
	private static int[] point_col_tb = new int[]{ 113, 114 };

	// label offset from the point
	private static int[,] world_point_str_pos_tbl = new int[,]{
		{ 0, 16 }, { 0, 16 }, { 0, 16 }, { 0, 16 }, { 0, 16 }, { 0, 16 }, { 0, 16 }, { 0, 16 }, { 0, 16 }, { 0, 16 },
		{ 0, 16 }, { 0, 16 }, { 0, 16 }, { 0, 16 }, { 0, 16 }, { 0, 16 }, { 0, 16 }, { 0, 16 }, { 0, 16 }, { 0, 16 },
		{ 0, 16 }, { 0, 16 }, { 0, 16 }, { 0, 16 }, { 0, 16 }, { 0, 16 }, { 0, 16 }, { 0, 16 }, { 0, 16 },
	};

	// world map cell of each field's entrance, by field (scr_hensu[299] or [260], 0-28 and 99), past 28 { 0, 0 }
	// as field 0; gameSystem.TrophiesAndMiniMapParts.cs reads map_bit_tbl by the row it finds here, so both have 100 rows
	private short[][] map_pos_tbl = new short[][]{
		new short[]{ 0, 0 }, new short[]{ 15, 15 }, new short[]{ 40, 15 }, new short[]{ 65, 15 }, new short[]{ 90, 15 }, new short[]{ 115, 15 },
		new short[]{ 140, 15 }, new short[]{ 165, 15 }, new short[]{ 15, 55 }, new short[]{ 40, 55 }, new short[]{ 65, 55 }, new short[]{ 90, 55 },
		new short[]{ 115, 55 }, new short[]{ 140, 55 }, new short[]{ 165, 55 }, new short[]{ 15, 95 }, new short[]{ 40, 95 }, new short[]{ 65, 95 },
		new short[]{ 90, 95 }, new short[]{ 115, 95 }, new short[]{ 140, 95 }, new short[]{ 165, 95 }, new short[]{ 15, 135 }, new short[]{ 40, 135 },
		new short[]{ 65, 135 }, new short[]{ 90, 135 }, new short[]{ 115, 135 }, new short[]{ 140, 135 }, new short[]{ 165, 135 },
	}.Concat(Enumerable.Repeat(new short[]{ 0, 0 }, 71)).ToArray();

	/// <summary>
	/// Habitat names for 0-28, indexed by zukan_monster_dat_tbl[5] when world_map_show is opened
	/// from the monster book; the entries match mini_map_str one for one.
	/// </summary>
	private string[] seisoku_point_name = new string[]{ "マップ0", "マップ1", "マップ2", "マップ3", "マップ4", "マップ5", "マップ6", "マップ7", "マップ8", "マップ9", "マップ10", "マップ11", "マップ12", "マップ13", "マップ14", "マップ15", "マップ16", "マップ17", "マップ18", "マップ19", "マップ20", "マップ21", "マップ22", "マップ23", "マップ24", "マップ25", "マップ26", "マップ27", "マップ28" };

	// names of the world points (fields)
	private static string[] mini_map_str = new string[]{ "マップ0", "マップ1", "マップ2", "マップ3", "マップ4", "マップ5", "マップ6", "マップ7", "マップ8", "マップ9", "マップ10", "マップ11", "マップ12", "マップ13", "マップ14", "マップ15", "マップ16", "マップ17", "マップ18", "マップ19", "マップ20", "マップ21", "マップ22", "マップ23", "マップ24", "マップ25", "マップ26", "マップ27", "マップ28" };

	// the points of each world's warp list
	private static short[][] mini_map_town_point = new short[][]{
		new short[]{ 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28 },
	};

	// warp target of each map id: cell x, y on arrival, area (= field), facing
	private static short[][] world_map_jmp_tbl = new short[][]{
		new short[]{ 0, 0, 0, 0 }, new short[]{ 2, 2, 1, 0 }, new short[]{ 2, 2, 2, 0 }, new short[]{ 2, 2, 3, 0 }, new short[]{ 2, 2, 4, 0 }, new short[]{ 2, 2, 5, 0 },
		new short[]{ 2, 2, 6, 0 }, new short[]{ 2, 2, 7, 0 }, new short[]{ 2, 2, 8, 0 }, new short[]{ 2, 2, 9, 0 }, new short[]{ 2, 2, 10, 0 }, new short[]{ 2, 2, 11, 0 },
		new short[]{ 2, 2, 12, 0 }, new short[]{ 2, 2, 13, 0 }, new short[]{ 2, 2, 14, 0 }, new short[]{ 2, 2, 15, 0 }, new short[]{ 2, 2, 16, 0 }, new short[]{ 2, 2, 17, 0 },
		new short[]{ 2, 2, 18, 0 }, new short[]{ 2, 2, 19, 0 }, new short[]{ 2, 2, 20, 0 }, new short[]{ 2, 2, 21, 0 }, new short[]{ 2, 2, 22, 0 }, new short[]{ 2, 2, 23, 0 },
		new short[]{ 2, 2, 24, 0 }, new short[]{ 2, 2, 25, 0 }, new short[]{ 2, 2, 26, 0 }, new short[]{ 2, 2, 27, 0 }, new short[]{ 2, 2, 28, 0 },
	};

	// battle areas of the world map, 4 cells each (x0, y0, x1, y1): one over the whole map
	private static int[] world_btl_area_tbl = new int[]{ 0, 0, 256, 256 };

	// by field (scr_hensu[299], 0-28 and 99), then FieldManager area: gain of the yodomi gauge (scr_hensu[3498]) per win, 1 everywhere
	private static int[][] yodomi_add_tbl = new int[][]{
		new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 },
		new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 },
		new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 }, new int[]{ 1 },
	}.Concat(Enumerable.Repeat(new int[]{ 1 }, 71)).ToArray();

	// {gauge percent, scr_hensu/scr_flg index or -1, kind}: a talk when the gauge is full
	private static int[] yodomi_event_tbl = new int[]{ 100, -1, 0 };

	// habitat heading -v-2 of mon_zukan_narabi_tbl -> world point
	private short[] seisoku_point_narabi_tbl = new short[]{ 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28 };




	// list order of the equipment 100-399: number order
	private int[] soubi_item_narabi_chg_tbl = Enumerable.Range(100, 300).ToArray();

	/// <summary>
	/// Rebuilds have_item_list with what soubi_chr may equip in slot mode: mode 0 lists weapon
	/// slots by their index in scr_hensu[1740+], modes 1 and 2 list item numbers 220-299 in the
	/// order of soubi_item_narabi_chg_tbl, and any other mode scans item numbers 0-399.
	/// </summary>
	private void soubi_list_set_sub(GameLib app, int soubi_chr, int mode)
	{
		// The slot's type bits; an item qualifies only if its item_dat_tbl[..][0] shares a bit
		// with this mask.
		int type_mask = item_type_tbl[soubi_type_tbl[mode]];
		// Both masks hold the character's bit in item_dat_tbl[..][3]; for soubi_chr 2 each is 4.
		int chr_bit = 1 << soubi_chr;
		int chr_bit2 = 1 << soubi_chr;
		app.have_item_list_max = 0;
		// The list begins with a fixed 9999 entry, so have_item_list_max is at least 1 and real
		// entries start at index 1.
		app.have_item_list[app.have_item_list_max++] = 9999;
		if (mode == 0)
		{
			for (int i = 0; i < get_now_wep_have_max(app); i++)
			{
				// A slot holding -1 is empty and is skipped.
				if (app.scr_hensu[1740 + i] == -1)
				{
					continue;
				}
				// The low byte of the slot plus 100 gives the item number, so a slot value of
				// 0x0105 means item 105; the list stores the slot index i, not the item number.
				int item_no = (app.scr_hensu[1740 + i] & 0xFF) + 100;
				// In mode 0, mode > 1 is false, so a weapon passes only when nothing is equipped
				// in that slot (value < 0) or its item_dat_tbl[..][1] equals that of the equipped
				// item.
				if ((item_dat_tbl[item_no][0] & type_mask) != 0 && (item_dat_tbl[item_no][3] & (1 << soubi_chr)) != 0 && (mode > 1 || app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] < 0 || item_dat_tbl[item_no][1] == item_dat_tbl[app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr]][1]))
				{
					app.have_item_list[app.have_item_list_max++] = (short)i;
				}
			}
		}
		else if (mode == 1 || mode == 2)
		{
			// j - 100 runs from 120 to 199; with soubi_item_narabi_chg_tbl as Range(100, 300)
			// those entries are item numbers 220 to 299.
			for (int j = 220; j < 300; j++)
			{
				// Mode 2 passes the equipped-match test through mode > 1; mode 1 keeps it, as in
				// mode 0.
				if (item_get(app, soubi_item_narabi_chg_tbl[j - 100]) > 0 && (item_dat_tbl[soubi_item_narabi_chg_tbl[j - 100]][0] & type_mask) != 0 && (item_dat_tbl[soubi_item_narabi_chg_tbl[j - 100]][3] & chr_bit2) != 0 && (mode > 1 || app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] < 0 || item_dat_tbl[soubi_item_narabi_chg_tbl[j - 100]][1] == item_dat_tbl[app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr]][1]))
				{
					app.have_item_list[app.have_item_list_max++] = (short)soubi_item_narabi_chg_tbl[j - 100];
				}
			}
		}
		else
		{
			// For mode 3 and above, mode > 1 is true, so only possession, type and character bits
			// decide.
			for (int k = 0; k < 400; k++)
			{
				if (item_get(app, k) > 0 && (item_dat_tbl[k][0] & type_mask) != 0 && (item_dat_tbl[k][3] & chr_bit) != 0 && (mode > 1 || app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] < 0 || item_dat_tbl[k][1] == item_dat_tbl[app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr]][1]))
				{
					app.have_item_list[app.have_item_list_max++] = (short)k;
				}
			}
		}
	}

	/// <summary>
	/// Returns -1 for any skill number.
	/// </summary>
	private int get_mag_zoku(GameLib app, int skl_no)
	{
		int num = -1;
		return num;
	}

	/// <summary>
	/// Fills use_zoku_tbl with 4, 0, 1, 2 in that order for any chr and mode, leaving use_zoku_max
	/// at 4.
	/// </summary>
	private void use_zoku_set(GameLib app, int chr, int mode)
	{
		app.use_zoku_max = 0;
		app.use_zoku_tbl[app.use_zoku_max++] = 4;
		app.use_zoku_tbl[app.use_zoku_max++] = 0;
		app.use_zoku_tbl[app.use_zoku_max++] = 1;
		app.use_zoku_tbl[app.use_zoku_max++] = 2;
	}

	/// <summary>
	/// Rebuilds the item list of the current group, then pulls the cursor itemIdx and the view
	/// start itemIdxSta back inside the new list; dsp is the number of visible rows, retu the
	/// number of columns. Mode 0 scrolls row by row, any other mode page by page.
	/// </summary>
	private void item_reset(GameLib app, int dsp, int retu, int mode)
	{
		int[] grp_tbl = new int[6] { 0, 1, 2, 3, 4, 5 };
		// Zeroed before item_list_make, which appends to the list.
		app.have_item_list_max = 0;
		// grp_tbl maps selGrp to itself (0..5 to 0..5).
		item_list_make(app, grp_tbl[app.selGrp]);
		int round_cnt;
		if (mode == 0)
		{
			// Count rounded up to whole rows: 7 items in 2 columns give (7 + 1) / 2 * 2 = 8; with
			// one column the count is used as is.
			round_cnt = ((retu != 1) ? ((app.have_item_list_max + (retu - 1)) / retu * retu) : app.have_item_list_max);
			// Everything fits on one screen, so only a cursor one past the last entry needs moving
			// back.
			if (round_cnt < dsp * retu)
			{
				if (app.itemIdx > 0 && app.itemIdx == app.have_item_list_max)
				{
					app.itemIdx--;
				}
			}
			else if (app.itemIdxSta + dsp * retu >= round_cnt)
			{
				// When the view runs past the end and the count fills its last row, the view and
				// the cursor move up one row. With dsp 3, retu 2, 8 items and itemIdxSta 4: 4 + 6
				// = 10 is not 8, so itemIdxSta becomes 2 and itemIdx drops by 2.
				if (app.itemIdxSta + dsp * retu != round_cnt && app.have_item_list_max % retu == 0)
				{
					app.itemIdxSta -= retu;
					app.itemIdx -= retu;
				}
				// The cursor then goes back one more step if it still sits at or past the count.
				if (app.itemIdx > 0 && app.itemIdx >= app.have_item_list_max)
				{
					app.itemIdx--;
				}
			}
		}
		else
		{
			// With a page of dsp * retu entries, a list that fits on one page always starts at 0.
			if (app.have_item_list_max <= dsp * retu)
			{
				app.itemIdxSta = 0;
			}
			else if (app.itemIdxSta + dsp * retu > app.have_item_list_max)
			{
				// Snaps the start to the page holding the last entries: 13 items with pages of 6
				// give 13 / 6 * 6 = 12.
				app.itemIdxSta = app.have_item_list_max / (dsp * retu) * (dsp * retu);
				// A count that is an exact multiple, such as 12, would leave an empty page at 12,
				// so the start goes back one page to 6.
				if (app.itemIdxSta == app.have_item_list_max)
				{
					app.itemIdxSta -= dsp * retu;
					app.itemIdx--;
				}
			}
			// Clamps the cursor to the last entry; an empty list leaves itemIdx unchanged.
			while (app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max)
			{
				app.itemIdx--;
			}
		}
	}

	/// <summary>
	/// Returns how many of item_no are held: flg 0 counts the inventory plus copies equipped on
	/// party members, flg 2 only the equipped copies, and any other flg only the inventory. A
	/// negative item_no returns 0.
	/// </summary>
	private int get_have_item_num(GameLib app, int item_no, int flg, int mode = 0)
	{
		if (item_no < 0)
		{
			return 0;
		}
		int have_num = item_get(app, item_no);
		// With mode nonzero, item 51 is counted from scr_flg[1711] instead of the inventory.
		if (mode != 0 && item_no == 51)
		{
			have_num = app.scr_flg[1711];
		}
		if (flg == 2)
		{
			have_num = 0;
		}
		// Equipped copies are counted only for items having one of the type bits 0x1, 0x2, 0x4,
		// 0x8 or 0x100.
		if ((item_dat_tbl[item_no][0] & 0x10F) != 0 && (flg == 0 || flg == 2))
		{
			// The equipment slot block is picked by the first type bit found in the order 0x2,
			// 0x4, 0x8, 0x100, 0x200, 0x400; with none of them it stays at 514. A 0x8 item reads
			// from 530.
			int soubi_base = 514;
			if ((item_dat_tbl[item_no][0] & 2) != 0)
			{
				soubi_base = 522;
			}
			else if ((item_dat_tbl[item_no][0] & 4) != 0)
			{
				soubi_base = 3192;
			}
			else if ((item_dat_tbl[item_no][0] & 8) != 0)
			{
				soubi_base = 530;
			}
			else if ((item_dat_tbl[item_no][0] & 0x100) != 0)
			{
				soubi_base = 466;
			}
			else if ((item_dat_tbl[item_no][0] & 0x200) != 0)
			{
				soubi_base = 594;
			}
			else if ((item_dat_tbl[item_no][0] & 0x400) != 0)
			{
				soubi_base = 1219;
			}
			// Party member numbers come from scr_hensu[269] to [274]; the scan stops at the first
			// negative entry.
			for (int i = 0; i < 6; i++)
			{
				int mem_no = app.scr_hensu[269 + i];
				if (mem_no < 0)
				{
					break;
				}
				if (app.scr_hensu[soubi_base + mem_no] == item_no)
				{
					have_num++;
				}
				// Items of the 530 block are also looked for in five more slot blocks, so one
				// member can add up to six copies.
				if (soubi_base == 530)
				{
					if (app.scr_hensu[466 + mem_no] == item_no)
					{
						have_num++;
					}
					if (app.scr_hensu[594 + mem_no] == item_no)
					{
						have_num++;
					}
					if (app.scr_hensu[1219 + mem_no] == item_no)
					{
						have_num++;
					}
					if (app.scr_hensu[1227 + mem_no] == item_no)
					{
						have_num++;
					}
					if (app.scr_hensu[1235 + mem_no] == item_no)
					{
						have_num++;
					}
				}
			}
			// When scr_hensu[21] is 50 or more, members 3 to 5 are also counted when
			// btl_narabi_idx_get2 gives -1 for them.
			if (app.scr_hensu[21] >= 50)
			{
				for (int j = 3; j <= 5; j++)
				{
					if (btl_narabi_idx_get2(app, j) != -1)
					{
						continue;
					}
					if (app.scr_hensu[soubi_base + j] == item_no)
					{
						have_num++;
					}
					if (soubi_base == 530)
					{
						if (app.scr_hensu[466 + j] == item_no)
						{
							have_num++;
						}
						if (app.scr_hensu[594 + j] == item_no)
						{
							have_num++;
						}
						if (app.scr_hensu[1219 + j] == item_no)
						{
							have_num++;
						}
						if (app.scr_hensu[1227 + j] == item_no)
						{
							have_num++;
						}
						if (app.scr_hensu[1235 + j] == item_no)
						{
							have_num++;
						}
					}
				}
			}
		}
		return have_num;
	}

	/// <summary>
	/// Returns the palette for boss image img_no at variant pal_ofs, or -1 when there is none.
	/// Images 0..15 use pal_tbl_lo, 16..25 always return -1, and 26..35 use pal_tbl_hi. For example,
	/// (1, 1) gives 72 and (26, 0) gives 64.
	/// </summary>
	private int bos_pal_num_get(GameLib app, int img_no, int pal_ofs)
	{
		int[][] pal_tbl_hi = new int[10][]
		{
			new int[2] { 64, 73 },
			new int[1] { 65 },
			new int[1] { -1 },
			new int[1] { -1 },
			new int[1] { -1 },
			new int[1] { -1 },
			new int[1] { -1 },
			new int[1] { -1 },
			new int[1] { -1 },
			new int[1] { -1 }
		};
		int[][] pal_tbl_lo = new int[16][]
		{
			new int[1] { 48 },
			new int[2] { 67, 72 },
			new int[1] { -1 },
			new int[1] { 68 },
			new int[1] { -1 },
			new int[1] { -1 },
			new int[1] { 69 },
			new int[1] { -1 },
			new int[1] { -1 },
			new int[1] { -1 },
			new int[1] { -1 },
			new int[1] { -1 },
			new int[1] { 70 },
			new int[1] { -1 },
			new int[1] { 71 },
			new int[1] { -1 }
		};
		if (img_no < 26)
		{
			if (16 <= img_no || pal_tbl_lo[img_no].Length <= pal_ofs)
			{
				return -1;
			}
			return pal_tbl_lo[img_no][pal_ofs];
		}
		// Image 26 maps to row 0: (27, 0) reads row 1 and gives 65, while (27, 1) gives -1 because
		// that row holds one entry.
		img_no -= 26;
		if (10 <= img_no || pal_tbl_hi[img_no].Length <= pal_ofs)
		{
			return -1;
		}
		return pal_tbl_hi[img_no][pal_ofs];
	}

	/// <summary>
	/// True only while scr_msg_wait is 3 or mov_next_flg is set, and either no move runs
	/// (move_act_flg 0) or chr_idx is the player and the player holds a move slot.
	/// </summary>
	private bool move_play_chk(GameLib app, int chr_idx)
	{
		if ((app.scr_msg_wait == 3 || app.mov_next_flg) && (app.move_act_flg == 0 || (move_chr_chk(app, app.plyIdx) >= 0 && chr_idx == app.plyIdx)))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same gate as move_play_chk, but true when a move runs at all or chr_idx holds a slot.
	/// </summary>
	private bool move_char_chk(GameLib app, int chr_idx)
	{
		if ((app.scr_msg_wait == 3 || app.mov_next_flg) && (app.move_act_flg != 0 || move_chr_chk(app, chr_idx) >= 0))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Frees all 16 move slots and clears their counters and the pending event ids. MoveChrSetCnt
	/// is not cleared here; it is zeroed when move_chr_make_idx_get claims a slot.
	/// </summary>
	private void move_chr_init(GameLib app)
	{
		for (int i = 0; i < 16; i++)
		{
			app.MoveChr[i] = -1;
			app.move_pos_idx[i] = 0;
			app.move_pos_cnt[i] = 0;
			app.move_lop_flg[i] = 0;
			app.move_wait_time[i] = 0;
			app.move_alpha_spd[i] = 0;
		}
		// move_act_flg and move_chr_cnt are both set to 0.
		app.move_act_flg = (app.move_chr_cnt = 0);
		app.move_lop_chr = -1;
		app.move_aft_eve = -1;
		app.npc_eve_req = -1;
	}

	/// <summary>
	/// Adds to the slot's step count; the next move_chr_make_idx_get for that character reports the
	/// total as ofs_idx.
	/// </summary>
	private void move_chr_set_cnt(GameLib app, int move_idx, int cnt)
	{
		app.MoveChrSetCnt[move_idx] += cnt;
	}

	/// <summary>
	/// Returns the move slot already held by chr_idx, or claims a free one and resets its step count.
	/// ofs_idx receives the slot's current step count. Returns -1 when all 16 slots are taken.
	/// </summary>
	private int move_chr_make_idx_get(GameLib app, int chr_idx, ref int ofs_idx)
	{
		int move_idx = move_chr_chk(app, chr_idx);
		if (move_idx == -1)
		{
			// A character below 200 without bit 1 in gchr_flg gets no slot; ids 200 and up, such
			// as the camera ids 200 and 201 used by view_scrl_ctrl, skip this test.
			if (chr_idx < 200 && (app.gchr_flg[chr_idx] & 1) == 0)
			{
				return -1;
			}
			// Takes the lowest free slot and counts it in move_chr_cnt.
			for (int i = 0; i < 16; i++)
			{
				if (app.MoveChr[i] == -1)
				{
					app.MoveChrSetCnt[i] = 0;
					app.MoveChr[i] = chr_idx;
					app.move_chr_cnt++;
					ofs_idx = app.MoveChrSetCnt[i];
					return i;
				}
			}
		}
		else
		{
			ofs_idx = app.MoveChrSetCnt[move_idx];
			return move_idx;
		}
		return -1;
	}

	/// <summary>
	/// Returns the first slot holding chr_idx, or -1. Since free slots hold -1, passing -1 returns
	/// the first free slot.
	/// </summary>
	private int move_chr_chk(GameLib app, int chr_idx)
	{
		for (int i = 0; i < 16; i++)
		{
			if (app.MoveChr[i] == chr_idx)
			{
				return i;
			}
		}
		return -1;
	}

	private void move_chr_kill(GameLib app, int chr_idx)
	{
		// The count is rebuilt from scratch during the loop, from every slot still in use after
		// freeing those of chr_idx.
		app.move_chr_cnt = 0;
		for (int i = 0; i < 16; i++)
		{
			if (app.MoveChr[i] == chr_idx)
			{
				if (chr_idx < 200)
				{
					if (chr_idx == app.plyIdx && app.worpWalk != 0)
					{
						app.worpWalk = 0;
					}
					if (app.move_aft_eve == chr_idx)
					{
						app.npc_eve_req = app.move_aft_eve;
						app.move_aft_eve = -1;
					}
					// Restores the speed saved for this slot and makes the move direction follow
					// the facing before the direction lock is released.
					app.gchr_spd[chr_idx] = app.move_chr_spd_mem[i];
					app.gchr_move_muki[chr_idx] = app.gchr_muki[chr_idx];
					FieldManager.SetDirLock(chr_idx, dirlock: false, 0);
				}
				app.MoveChr[i] = -1;
				app.move_pos_idx[i] = (app.move_pos_cnt[i] = 0);
				app.move_alpha_spd[i] = 0;
			}
			else if (app.MoveChr[i] != -1)
			{
				app.move_chr_cnt++;
			}
		}
		// With no slot left in use, the move as a whole ends.
		if (app.move_chr_cnt == 0)
		{
			app.move_act_flg = 0;
			app.move_lop_chr = -1;
		}
	}

	/// <summary>
	/// Runs one frame of the camera script held in the slot of id 201, or of 200 when 201 has none.
	/// It waits for the camera to reach the last target, counts down the wait, then starts the next
	/// point; positions are in 60ths of a FieldManager unit.
	/// </summary>
	private void view_scrl_ctrl(GameLib app)
	{
		// Runs only while scr_msg_wait is 3 or 9, or mov_next_flg is set.
		if (app.scr_msg_wait != 3 && app.scr_msg_wait != 9 && !app.mov_next_flg)
		{
			return;
		}
		int cam_no = 201;
		int move_idx = move_chr_chk(app, cam_no);
		if (move_idx == -1)
		{
			cam_no = 200;
			move_idx = move_chr_chk(app, cam_no);
		}
		if (move_idx == -1)
		{
			return;
		}
		FieldManager.SetCameraTarget(9999, 0f);
		// While the camera is still heading for its target, view_x and view_y are updated only
		// once object 9999 has stopped and no camera offset is active; no new point starts before
		// then.
		if (app.view_x != app.view_object_x || app.view_y != app.view_object_y)
		{
			if (!FieldManager.ObjectIsMove(9999) && !FieldManager.IsCameraOffset())
			{
				app.view_x = app.view_object_x;
				app.view_y = app.view_object_y;
			}
		}
		else if (app.move_wait_time[move_idx] > 0)
		{
			app.move_wait_time[move_idx]--;
		}
		else if (app.move_pos_idx[move_idx] < app.move_pos_cnt[move_idx])
		{
			int muki_chr = app.move_muki_chr[move_idx][app.move_pos_idx[move_idx]];
			// An entry of 99 turns the ground flag of object 9999 on, any value other than -1
			// turns it off, and -1 leaves it as is.
			if (muki_chr == 99)
			{
				FieldManager.SetGroundFlag(9999, value: true);
			}
			else if (muki_chr != -1)
			{
				FieldManager.SetGroundFlag(9999, value: false);
			}
			int obj_x = app.move_pos_x[move_idx][app.move_pos_idx[move_idx]];
			int obj_y = app.move_pos_y[move_idx][app.move_pos_idx[move_idx]];
			app.view_object_x = obj_x;
			app.view_object_y = obj_y;
			// A jump point places the camera at once; otherwise it moves by the difference, so
			// from view_x 120 to 300 the step is (300 - 120) / 60 = 3 units.
			if (app.move_jmp[move_idx][app.move_pos_idx[move_idx]] != 0)
			{
				app.view_x = obj_x;
				app.view_y = obj_y;
				FieldManager.ObjectPosSet(9999, (float)app.view_x / 60f, 9999f, (float)app.view_y / 60f, 0f, 0f);
			}
			else if (app.view_x != app.view_object_x || app.view_y != app.view_object_y)
			{
				FieldManager.SetMovePos(9999, (float)(app.view_object_x - app.view_x) / 60f, 9999f, (float)(app.view_object_y - app.view_y) / 60f, move_time_3d_calc(app.move_time[move_idx][app.move_pos_idx[move_idx]]));
			}
			app.view_spd = app.move_spd[move_idx][app.move_pos_idx[move_idx]];
			app.move_wait_time[move_idx] = app.move_wait[move_idx][app.move_pos_idx[move_idx]];
			app.move_pos_idx[move_idx]++;
			// A non-looping script whose last point needs no wait and no movement frees its slot
			// in the same frame.
			if (app.move_lop_flg[move_idx] == 0 && app.move_wait_time[move_idx] == 0 && app.move_pos_idx[move_idx] >= app.move_pos_cnt[move_idx] && app.view_x == app.view_object_x && app.view_y == app.view_object_y)
			{
				move_chr_kill(app, cam_no);
			}
		}
		else if (app.move_lop_flg[move_idx] != 0)
		{
			// A looping script restarts from its first point.
			app.move_pos_idx[move_idx] = 0;
		}
		else
		{
			// At the end of a script the ground flag is set back on before the slot is freed.
			FieldManager.SetGroundFlag(9999, value: true);
			move_chr_kill(app, cam_no);
		}
	}

	/// <summary>
	/// Prepares the world map screen; a nonzero zukan_jump_flg picks world zukan_jump_flg - 1
	/// instead of the current world.
	/// </summary>
	private void world_map_show_init(GameLib app)
	{
		int world_no = get_now_world(app);
		if (app.zukan_jump_flg > 0)
		{
			world_no = app.zukan_jump_flg - 1;
		}
		// Loads pattern 1303 from the world's image set, the image that world_map_show draws at
		// 16, 230.
		image_ptn_set_name_png(app, "set", 1, worldmap_ptn, 1303, world_map_img_tbl[world_no], 120);
		// Scales map coordinates (cells x 60) to pixels on the map image: field 1 at cell 15, 15
		// gives 900 x 0.05449438 = 49 and 900 x 0.0543379 = 48, its entry in world_point_tbl.
		app.map_scale_f = 0.05449438f;
		app.map_scale_f2 = 0.0543379f;
		app.menu_title = "世界地図";
		// world_map_show lists the text of this quest number; a negative value shows none.
		app.scr_hensu[765] = get_now_quest(app, app.scr_flg, 0);
	}

	/// <summary>
	/// Draws the world map screen each frame. Bit 0x100000 of mnuFlg switches from the info view
	/// (quest text or habitat name, legend and position markers) to the destination selection,
	/// which adds the buttons and a confirmation dialog while genFlg is nonzero.
	/// </summary>
	private void world_map_show(GameLib app)
	{
		int map_x = 16;
		int map_y = 230;
		int ofs_x = 0;
		int ofs_y = 0;
		int world_no = get_now_world(app);
		if (app.zukan_jump_flg != 0)
		{
			world_no = app.zukan_jump_flg - 1;
		}
		int pt_x;
		int pt_y;
		draw_menu_back(app);
		app.menu_ret_posy_ofs = 180;
		menu_title_draw(app, 88, 16, null, -1);
		window_draw(app, 12, 74, 616, 114, 1024, 0, 100);
		window_draw(app, 12, 190, 616, 632, 2048, 0, 100);
		draw_ptn_sub2f(app, 1303, map_x, map_y, 1f, 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		// The info view shows the quest text, or the habitat name when opened from the monster
		// book.
		if ((app.mnuFlg & 0x100000) == 0)
		{
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			if (app.zukan_jump_flg == 0)
			{
				if (app.scr_hensu[765] >= 0)
				{
					// Every line of the quest entry is drawn, 26 pixels apart from y 88.
					for (int i = 0; i < quest_setumei_tbl[app.scr_hensu[765]].Length; i++)
					{
						drawString_sub(app, get_quest_setumei_chg(app, quest_setumei_tbl[app.scr_hensu[765]][i]), 480, 88 + i * 26, 9);
					}
				}
			}
			else
			{
				drawString_sub(app, seisoku_point_name[app.zukan_monster_dat_tbl[5]], 480, 55, 9);
			}
		}
		else
		{
			__setColor(app, 16777215);
			drawString_sub(app, "移動したい場所を選択してください", 480, 114, 9);
		}
		__setColor(app, 15851975);
		setShadowColor(app, 0);
		setHutiColor(app, 0);
		int point_cnt = world_point_tbl.Length;
		for (int k = 0; k < point_cnt; k++)
		{
			// A point is skipped unless it has a position, belongs to this world, has a map id and
			// has its visited bit (map id + 1) set in scr_hensu[312]; point 3 needs bit 4. Point 0
			// is always skipped.
			if (world_point_tbl[k][0] < 0 || world_point_tbl[k][1] < 0 || world_no != world_point_tbl[k][4] || map_bit_tbl[k][0] == -1 || sint_bit_get(app, app.scr_hensu, 312, 3, map_bit_tbl[k][0] + 1) == 0)
			{
				continue;
			}
			pt_x = map_x + world_point_tbl[k][0];
			pt_y = map_y + world_point_tbl[k][1];
			if (world_point_tbl[k][2] >= 0)
			{
				// In selection mode shop_item_list[menu_csr] holds the point under the cursor;
				// that marker is drawn with the color from icade_col_par_get.
				if ((app.mnuFlg & 0x100000) == 0 || app.shop_item_list[app.menu_csr] != k)
				{
					draw_ptn(app, point_col_tb[world_point_tbl[k][2]], pt_x - get_ptn_width(app, point_col_tb[world_point_tbl[k][2]]) / 2, pt_y - get_ptn_height(app, point_col_tb[world_point_tbl[k][2]]) / 2);
				}
				else
				{
					draw_ptn_sub2(app, point_col_tb[world_point_tbl[app.shop_item_list[app.menu_csr]][2]], pt_x - get_ptn_width(app, point_col_tb[world_point_tbl[app.shop_item_list[app.menu_csr]][2]]) / 2, pt_y - get_ptn_height(app, point_col_tb[world_point_tbl[app.shop_item_list[app.menu_csr]][2]]) / 2, 100, 100, 0, 100, icade_col_par_get(), 0, 0, 0, 0, 0, 0);
				}
			}
		}
		setFont(0, 16);
		// Labels are drawn in a second pass so they lie over all markers.
		for (int k2 = 0; k2 < point_cnt; k2++)
		{
			if (world_point_tbl[k2][0] < 0 || world_point_tbl[k2][1] < 0 || world_no != world_point_tbl[k2][4] || map_bit_tbl[k2][0] == -1 || sint_bit_get(app, app.scr_hensu, 312, 3, map_bit_tbl[k2][0] + 1) == 0)
			{
				continue;
			}
			pt_x = map_x + world_point_tbl[k2][0] + ofs_x;
			pt_y = map_y + world_point_tbl[k2][1] + ofs_y;
			if (world_point_tbl[k2][3] != 0)
			{
				// The backing box is the text width plus 10 pixels.
				int x2 = get_str_width(mini_map_str[k2]) + 10;
				// An offset with bit 0x8000 set and 0x4000 clear gives a fixed screen position
				// from its low 11 bits; otherwise it is relative to the point, so {0, 16} centers
				// the label 16 pixels below it.
				if ((world_point_str_pos_tbl[k2, 0] & 0x8000) != 0 && (world_point_str_pos_tbl[k2, 0] & 0x4000) == 0)
				{
					int str_x = world_point_str_pos_tbl[k2, 0] & 0x7FF;
					int str_y = world_point_str_pos_tbl[k2, 1] & 0x7FF;
					fillRectGradationRGB(str_x - x2 / 2, str_y - 15, x2, 16, 1708084, 1708084, 70, 70, 0);
					drawString_sub(app, mini_map_str[k2], str_x, str_y, 5);
				}
				else
				{
					fillRectGradationRGB(pt_x + world_point_str_pos_tbl[k2, 0] - x2 / 2, pt_y + world_point_str_pos_tbl[k2, 1], x2, 16, 1708084, 1708084, 70, 70, 0);
					drawString_sub(app, mini_map_str[k2], pt_x + world_point_str_pos_tbl[k2, 0], pt_y + world_point_str_pos_tbl[k2, 1], 5);
				}
			}
		}
		setFont(0, 24);
		if ((app.mnuFlg & 0x100000) != 0)
		{
			for (int l = 0; l < map_jump_btn_pos.Length; l++)
			{
				int win_alpha = 100;
				int win_mode = 16;
				int col = 0;
				__setColor(app, 16777215);
				// Buttons past mnuMax are drawn as empty frames at half alpha; the others get
				// their text and, when not dimmed, a touch area with key 14 plus the button index.
				if (l < app.mnuMax)
				{
					if (app.menu_csr == l)
					{
						win_mode |= 0x4000;
						col = 0;
						__setColor(app, 16776960);
						// While genFlg is nonzero the cursor button uses mode 65552 in place of
						// the highlighted mode.
						if (app.genFlg != 0)
						{
							win_mode = 65552;
						}
					}
					if (app.selOdr == -1)
					{
						win_alpha = 50;
						__setColor(app, 9737364);
					}
					window_draw(app, 12 + map_jump_btn_pos[l][0], 190 + map_jump_btn_pos[l][1], map_jump_btn_pos[l][2], map_jump_btn_pos[l][3], win_mode, col, win_alpha);
					drawString_sub(app, app.menu_one_page_data[l], 12 + map_jump_btn_pos[l][0] + map_jump_btn_pos[l][2] / 2, 190 + map_jump_btn_pos[l][1] + 8, 9);
					if (win_alpha == 100)
					{
						app.sys_key_req_hosei_flg = 0;
						sys_key_req(14 + l, 12 + map_jump_btn_pos[l][0], 190 + map_jump_btn_pos[l][1], map_jump_btn_pos[l][2], map_jump_btn_pos[l][3], 1, 2);
						// sys_key_req_hosei_flg is cleared only for this registration and set back
						// to 1 after it.
						app.sys_key_req_hosei_flg = 1;
					}
				}
				else
				{
					win_alpha = 50;
					window_draw(app, 12 + map_jump_btn_pos[l][0], 190 + map_jump_btn_pos[l][1], map_jump_btn_pos[l][2], map_jump_btn_pos[l][3], win_mode, col, win_alpha);
				}
			}
		}
		if (app.zukan_jump_flg == 0)
		{
			setFont(0, 20);
			__setColor(app, 16777215);
			int x = 12;
			int y = 292;
			// The ride entry of the legend is drawn only when scr_hensu[253] or [254] is nonzero;
			// without it the legend shifts 70 pixels right.
			if (app.scr_hensu[253] == 0 && app.scr_hensu[254] == 0)
			{
				x += 70;
			}
			if ((app.mnuFlg & 0x100000) == 0)
			{
				draw_ptn(app, 117 + app.sysTim / 6 % 2, x + 366, y + 430);
				drawString_sub(app, "現在地", x + 384, y + 430, 8);
				if (app.scr_hensu[253] != 0 || app.scr_hensu[254] != 0)
				{
					draw_ptn(app, 115 + app.sysTim / 6 % 2, x + 508, y + 430);
					if (world_flg_ride_map_get(app, 1) != 0 || app.scr_flg[37] == 1)
					{
						drawString_sub(app, "船", x + 532, y + 430, 8);
					}
					else
					{
						drawString_sub(app, "飛行船", x + 532, y + 430, 8);
					}
				}
				draw_ptn(app, 113, x + 38, y + 430);
				drawString_sub(app, "町・村", x + 56, y + 430, 8);
				draw_ptn(app, 114, x + 206, y + 430);
				drawString_sub(app, "ダンジョン", x + 226, y + 430, 8);
			}
			setFont(0, 24);
		}
		if ((app.mnuFlg & 0x100000) == 0)
		{
			// The ride marker is shown when ride 1 or 2 is available and scr_flg[37] does not
			// already equal it.
			if (app.zukan_jump_flg == 0 && ((world_flg_ride_map_get(app, 1) != 0 && app.scr_flg[37] != 1) || (world_flg_ride_map_get(app, 2) != 0 && app.scr_flg[37] != 2)))
			{
				// On fields 20, 21 and 28 the marker goes to the field's entrance cell from
				// map_pos_tbl instead of the ride position.
				if (app.scr_hensu[299] == 20 || app.scr_hensu[299] == 21 || app.scr_hensu[299] == 28)
				{
					pt_x = (short)((float)map_x + (float)(map_pos_tbl[app.scr_hensu[299]][0] * 60) * app.map_scale_f + (float)ofs_x);
					pt_y = (short)((float)map_y + (float)(map_pos_tbl[app.scr_hensu[299]][1] * 60) * app.map_scale_f2 + (float)ofs_y);
				}
				else if (world_flg_ride_map_get(app, 1) != 0)
				{
					pt_x = (short)((float)map_x + (float)world_ride_pos_get(app, 0, 0) * app.map_scale_f + (float)ofs_x);
					pt_y = (short)((float)map_y + (float)world_ride_pos_get(app, 0, 1) * app.map_scale_f2 + (float)ofs_y);
				}
				else
				{
					pt_x = (short)((float)map_x + (float)world_ride_pos_get(app, 1, 0) * app.map_scale_f + (float)ofs_x);
					pt_y = (short)((float)map_y + (float)world_ride_pos_get(app, 1, 1) * app.map_scale_f2 + (float)ofs_y);
				}
				draw_ptn(app, 115 + app.sysTim / 6 % 2, pt_x - get_ptn_width(app, 115) / 2, pt_y - get_ptn_height(app, 115) / 2);
			}
			// The player's position, written by set_map_pos as cells x 60, is scaled like the
			// points; sysTim / 6 % 2 alternates two patterns every 6 frames.
			if (app.zukan_jump_flg == 0 && app.scr_hensu[251] != -1 && app.scr_hensu[252] != -1)
			{
				pt_x = (short)((float)map_x + (float)app.scr_hensu[251] * app.map_scale_f + (float)ofs_x);
				pt_y = (short)((float)map_y + (float)app.scr_hensu[252] * app.map_scale_f2 + (float)ofs_y);
				draw_ptn(app, 117 + app.sysTim / 6 % 2, pt_x - get_ptn_width(app, 117) / 2, pt_y - get_ptn_height(app, 117) / 2);
			}
			// scr_hensu[258] is checked to be a valid point of this world; its marker cycles
			// patterns 110 to 112, one every 3 frames.
			if (app.zukan_jump_flg == 0 && app.scr_hensu[258] >= 0 && app.scr_hensu[258] < point_cnt && world_no == world_point_tbl[app.scr_hensu[258]][4])
			{
				pt_x = map_x + world_point_tbl[app.scr_hensu[258]][0] + ofs_x;
				pt_y = map_y + world_point_tbl[app.scr_hensu[258]][1] + ofs_y;
				int ptn_no = 110 + app.sysTim / 3 % 3;
				draw_ptn(app, ptn_no, pt_x - get_ptn_width(app, ptn_no) / 2, pt_y - get_ptn_height(app, ptn_no) / 2);
			}
		}
		string[] sel_str;
		// The confirmation dialog names the chosen point through shop_item_list[selOpt] and dims
		// the whole screen beneath it.
		if ((app.mnuFlg & 0x100000) != 0 && app.genFlg != 0)
		{
			sel_str = new string[2]
			{
				string.Format(menu_sel_str_tbl[16][0], mini_map_str[app.shop_item_list[app.selOpt]]),
				menu_sel_str_tbl[16][1]
			};
			fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
			sel_window_draw(app, 8, 205, sel_str, menu_sel_ans_str_tbl[16], 2, (app.selAsk + 1) & 1, 15, 1, 0);
		}
		// Opened from the monster book with a habitat set, genFlg counts 0 to 8 and wraps.
		if (app.zukan_jump_flg != 0 && app.zukan_monster_dat_tbl[5] != -1)
		{
			shared_data.alpha_mode = 0;
			i3d_flush(app);
			app.genFlg++;
			if (app.genFlg >= 9)
			{
				app.genFlg = 0;
			}
		}
		// The warp button appears only when scr_hensu[299] is 0 or less, selMnu is 0 and
		// scr_flg[90] is 0.
		if (app.scr_hensu[299] <= 0)
		{
			if (app.selMnu == 0)
			{
				if (app.scr_flg[90] == 0)
				{
					int key_no = 14;
					int win_alpha = 100;
					int win_mode = 16;
					int col2 = 0;
					__setColor(app, 16777215);
					if (app.sys_save[31] != 0)
					{
						win_mode |= 0x4000;
						col2 = 0;
						__setColor(app, 16776960);
					}
					if (app.selOdr == -1)
					{
						key_no = 0;
						win_alpha = 50;
						__setColor(app, 9737364);
					}
					window_draw(app, 204, 758, 230, 46, win_mode, col2, win_alpha);
					drawString_sub(app, "ワープ", 318, 768, 9);
					// When selOdr is -1, key_no becomes 0, so the warp button stays dimmed and gets
					// no touch area.
					if (key_no != 0)
					{
						sys_key_req(key_no, 204, 758, 230, 46, 1, 2);
					}
				}
			}
			else if (app.selMnu == 1 && app.selOdr == 1)
			{
				// selMnu 1 with selOdr 1 shows dialog 15 over a dimmed screen.
				fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
				sel_window_draw(app, 0, 205, menu_sel_str_tbl[15], menu_sel_ans_str_tbl[15], 2, app.selAsk, 14, 0, 0);
			}
		}
	}

	/// <summary>
	/// Stores the entrance of field worp_num as the player's map position in cells x 60; 999 takes
	/// the current field from scr_hensu[299], and 0 or less leaves the position unchanged.
	/// </summary>
	private void set_map_pos(GameLib app, int worp_num)
	{
		if (worp_num == 999)
		{
			worp_num = app.scr_hensu[299];
		}
		if (worp_num > 0)
		{
			// Field 9 at cell 40, 55 gives 2400 and 3300; fields past 28 give 0, 0.
			app.scr_hensu[251] = (short)(map_pos_tbl[worp_num][0] * 60);
			app.scr_hensu[252] = (short)(map_pos_tbl[worp_num][1] * 60);
		}
	}

	/// <summary>
	/// Resets the encounter state; enco_chk_flg is cleared only when it is 1, and other values are
	/// kept.
	/// </summary>
	private void encounter_init(GameLib app)
	{
		app.encounter_init_flg = 0;
		if (app.enco_chk_flg == 1)
		{
			app.enco_chk_flg = 0;
		}
		app.scr_hensu[1106] = 0;
		app.scr_hensu[1092] = 0;
		app.scr_hensu[310] = 0;
	}
}
