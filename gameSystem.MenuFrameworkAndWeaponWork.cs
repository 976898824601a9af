/*
 * Runs the field menu as a stack of levels and manages the weapon records kept in app.scr_hensu.
 * Each level is a triple of handlers (control, draw, return) in menu_func_tbl; menu_ctrl sends
 * each frame's input to the top level's control handler, or to its return handler on soft key 1,
 * and add_menu and kill_menu push and pop levels, with delegate_idx as the shared depth. menu_init
 * must run once before anything else touches the table, because it creates the inner arrays. The
 * icon level switches among its icons, a sub-list, tactics and formation through menu_main_pha.
 * Also here are bust-up drawing with expression overlays, checks of whether items from the gatya
 * tables would push held counts past a cap, and weapon records: 150 eight-short records from index
 * 1890 and 150 list entries from 1740, read and written through get_wep_param and set_wep_param
 * with a 1-based record number.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO.Compression;


using System;

//------------------------------------------------------------
public partial class gameSystem
{
	/// <summary>
	/// Up to 16 menu levels, each holding three handlers at slots 0 control, 1 draw and 2 return,
	/// the slots menu_exec indexes. The inner arrays exist only after menu_init, so add_menu or
	/// menu_work_init before it would throw NullReferenceException.
	/// </summary>
	private Delegate[][] menu_func_tbl = new Delegate[16][];
	/// <summary>
	/// Records which handler slot menu_exec is running, set just before the call.
	/// </summary>
	private int menu_func_exec_idx;
	/// <summary>
	/// Number of levels in use: the top level sits at delegate_idx - 1, and 0 means no menu, which
	/// menu_ctrl and menu_exec treat as nothing to run.
	/// </summary>
	private int delegate_idx;
	/// <summary>
	/// menu_ctrl clears this before a return handler runs; a handler that sets it nonzero keeps
	/// menu_ctrl from playing the back sound.
	/// </summary>
	private int menu_ret_snd_cancel_flg;
	private int menu_ret_cancel_flg;
	private int menu_ret_req_flg;
	// what the field menu's icon level shows: 0 the icons, 1 the list of icon 6 or 8, 2 the tactics,
	// 3 the formation
	private int menu_main_pha;
	/// <summary>
	/// A non-empty title is what makes sys_dialog_ctrl show the dialog; clearing it afterwards
	/// makes each request show once.
	/// </summary>
	private string sys_dialog_titile = string.Empty;
	private string sys_dialog_msg = string.Empty;

	/// <summary>
	/// First bust-up pattern of each of the six characters, indexed by chr 0-5; the draw functions
	/// add a per-mode offset to it and look it up through app.all_idx to skip characters whose
	/// image slot is -1.
	/// </summary>
	private int[] stat_bup_start_tbl =
	{
		 12,
		 14,
		 17,
		 20,
		 23,
		 26
		
	};
	
	
	/// <summary>
	/// First expression-overlay pattern per character; the overlay index chosen by the draw
	/// functions is added to it.
	/// </summary>
	private int[] stat_hyoujyou_start_tbl =
	{
		 18+0+6,
		 18+4+6,
		 18+9+6,
		 18+14,
		 18+19,
		 18+24
		
	};
	
	/// <summary>
	/// Per character: columns 0 and 1 are the x and y offset of the first overlay, columns 2 and 3
	/// those of the second, both measured from the bust-up origin x2, y2.
	/// </summary>
	private int[,] stat_hyoujyou_ofs_tbl =
	{
		 {338,102,288,0},
		 {250,110,184,1},
		 {94,103,76,0},
		 {0,0,0,0},
		 {153,112,109,1},
		 {254,87,217,0}
		
	};
	
	/// <summary>
	/// Colours as 0xRRGGBB, indexed by colour code; wep_name_draw picks the code through
	/// col_idx_tbl or col_idx_tbl2. Entry 0 is 16777215, that is 0xffffff, white.
	/// </summary>
	private int[] col_tbl =
	{
		16777215,
		0x00ffff,
		0xff9900,
		0xffff00,
		0xff00ff,
		// colour codes 5-15 (%C, put_flg bits 8-11; col_idx_tbl2 reaches 15): green, grey, red, blue,
		// black, then 1-4 again, white and grey
		0x00ff00, 0x808080, 0xff0000, 0x0000ff, 0x000000, 0x00ffff, 0xff9900, 0xffff00, 0xff00ff, 16777215, 0x808080,
	};
	
	/// <summary>
	/// Colour code by number of filled slots, as get_wep_slot_num counts them (0-4): no slots gives
	/// code 6, two slots give code 1. Names built with it close with %C0.
	/// </summary>
	private int[] col_idx_tbl =
	{
		6,
		0,
		1,
		2,
		3,
		4
		
	};
	
	/// <summary>
	/// Same as col_idx_tbl for get_wep_name_code2 and col_mode 9, whose names close with %C9: no
	/// slots gives 15, four slots give 6.
	/// </summary>
	private int[] col_idx_tbl2 =
	{
		15,
		13,
		12,
		10,
		6,
		7
		
	};
	
	
	/// <summary>
	/// Offsets added to a bust-up pattern number in menu_bup_draw to reach face patterns; each is
	/// written as the difference of two pattern numbers. Indices 0-11 serve the first overlay and
	/// 12-14 the second.
	/// </summary>
	private short[] face_ptn_ofs_tbl =
	{
		201-1671,
		205-1671,
		209-1671,
		212-1671,

		213-1671,
		214-1671,
		215-1671,
		216-1671,

		217-1671,
		218-1671,
		219-1671,
		220-1671,
		
		221-1671,
		222-1671,
		223-1671

	};


	/// <summary>
	/// Per character, the x and y of the first face overlay (columns 0 and 1) and of the second
	/// (columns 2 and 3) relative to the bust-up position.
	/// </summary>
	private short[][] face_pos_tbl =
	{
		new short[] {77-17,80-48,105-17,80-48},
		new short[] {50-17,67-48,50-17,67-48},
		new short[] {93-17,76-48,96-17,73-48},
		new short[] {258-237,151-131,258-237,151-131},
		new short[] {131-17,95-48,131-17,95-48},
		new short[] {64-17,62-48,78-17,62-48}
		
	};
	

	/// <summary>
	/// Four rows marked N, R, SR and SSR. get_have_seed_max and get_have_equ_max read only row 3,
	/// as gatya_rare_tbl2[3][mode][k], and skip group k unless that value is above 0.
	/// </summary>
	private short[][][] gatya_rare_tbl2 =
	{
		new short[][]/*N*/ {new short[] {4},new short[] {4},new short[] {4},new short[] {4}},
		new short[][]/*R*/ {new short[] {1,1,1,1,1},new short[] {1},new short[] {1},new short[] {5}},
		new short[][]/*SR*/ {new short[] {9,9,9,9,9},new short[] {9},new short[] {9},new short[] {45}},
		new short[][]/*SSR*/ {new short[] {90,90,90,90,90},new short[] {90},new short[] {90},new short[] {450}}
	
	};

	/// <summary>
	/// By rarity, groups of short arrays of item numbers; get_have_equ_max reads the arrays of
	/// group 0 of the given rarity, and empty arrays contribute nothing.
	/// </summary>
	private short[][][][] gatya_item_tbl2 =
	{
		new short[][][]/*N*/ {new short[][] {new short[] {110},new short[] {124},new short[] {1}},
			new short[][] {new short[] {112},new short[] {114},new short[] {1}},
			new short[][] {new short[] {111},new short[] {117},new short[] {1}},
			new short[][] {new short[] {113},new short[] {115},new short[] {1}},
			new short[][] {new short[] {140},new short[] {111},new short[] {1}}},
		new short[][][]/*R*/ {new short[][] {new short[] {18},new short[] {25},new short[] {2}},
			new short[][] {new short[] {22},new short[] {26},new short[] {2}},
			new short[][] {new short[] {23},new short[] {27},new short[] {2}},
			new short[][] {new short[] {21},new short[] {19},new short[] {1}},
			new short[][] {new short[] {30},new short[] {24}}},
		new short[][][]/*SR*/ {new short[][] {new short[] {4},new short[] {14},new short[] {4}},
			new short[][] {new short[] {5},new short[] {15},new short[] {6}},
			new short[][] {new short[] {6},new short[] {16},new short[] {8}},
			new short[][] {new short[] {7},new short[] {20},new short[] {3}},
			new short[][] {new short[] {120}}},
		new short[][][]/*SSR*/ {new short[][] {new short[] {9},new short[] {},new short[] {9}},
			new short[][] {new short[] {10},new short[] {},new short[] {10}},
			new short[][] {new short[] {11},new short[] {},new short[] {11}},
			new short[][] {new short[] {12},new short[] {},new short[] {13}},
			new short[][] {new short[] {9},new short[] {}}}
	};
	
	
	/// <summary>
	/// By rarity, five groups of four arrays, each a run of (id, amount) pairs read two at a time
	/// by get_have_seed_max; empty arrays contribute nothing.
	/// </summary>
	private short[][][][] gatya_seed_item_tbl2 =
	{
		new short[][][]/*N*/ {new short[][] {new short[] {1,1,1,3},new short[] {4,1},new short[] {},new short[] {}},
			new short[][] {new short[] {1,1,2,3},new short[] {4,1},new short[] {},new short[] {}},
			new short[][] {new short[] {1,1,3,3},new short[] {4,1},new short[] {},new short[] {}},
			new short[][] {new short[] {1,1,4,3},new short[] {4,1},new short[] {},new short[] {}},
			new short[][] {new short[] {1,1,5,3},new short[] {4,1},new short[] {},new short[] {}}},
		new short[][][]/*R*/ {new short[][] {new short[] {1,1,1,2},new short[] {2,1},new short[] {3,1},new short[] {4,1}},
			new short[][] {new short[] {2,1,2,2},new short[] {2,1},new short[] {3,1},new short[] {4,1}},
			new short[][] {new short[] {3,1,3,2},new short[] {2,1},new short[] {3,1},new short[] {4,1}},
			new short[][] {new short[] {4,1,4,2},new short[] {2,1},new short[] {3,1},new short[] {4,1}},
			new short[][] {new short[] {5,1,5,2},new short[] {2,1},new short[] {3,1},new short[] {4,1}}},
		new short[][][]/*SR*/ {new short[][] {new short[] {1,1,1,1},new short[] {2,1},new short[] {3,2},new short[] {4,2}},
			new short[][] {new short[] {2,1,2,1},new short[] {2,1},new short[] {3,2},new short[] {4,2}},
			new short[][] {new short[] {3,1,3,1},new short[] {2,1},new short[] {3,2},new short[] {4,2}},
			new short[][] {new short[] {4,1,4,1},new short[] {2,1},new short[] {3,2},new short[] {4,2}},
			new short[][] {new short[] {5,1,5,1},new short[] {2,1},new short[] {3,2},new short[] {4,2}}},
		new short[][][]/*SSR*/ {new short[][] {new short[] {1,2},new short[] {2,3},new short[] {3,2},new short[] {4,3}},
			new short[][] {new short[] {2,2},new short[] {2,3},new short[] {3,2},new short[] {4,3}},
			new short[][] {new short[] {3,2},new short[] {2,3},new short[] {3,2},new short[] {4,3}},
			new short[][] {new short[] {4,2},new short[] {2,3},new short[] {3,2},new short[] {4,3}},
			new short[][] {new short[] {5,2},new short[] {2,3},new short[] {3,2},new short[] {4,3}}}
	
	};
	
	void sys_dialog_ctrl(GameLib app)
	{
		// An empty title means no pending request, so most frames do nothing here.
		if (sys_dialog_titile != string.Empty)
		{
			app.diaStr = sys_dialog_titile;
			app.diaSubStr = sys_dialog_msg;
			dialog(app, string.Empty);
			
			// Every input state is zeroed after the dialog, so keys held or triggered before it
			// are not read again by the next handler.
			app.joy = 0;
			app.joyTrg = 0;
			app.joyOld = 0;
			app.joyCnt = 0;
			app.joyCntPad = 0;
			app.joyCntPadCnt = 0;
			app.joy_wait = 0;
			app.joy_mem = 0;
			app.joyPad = 0;
			sys_key_init(-1,-1);
			// Cleared last, so the dialog is not shown again until a new title is set.
			sys_dialog_titile = string.Empty;
		}
		return;
	}
	
	void sys_dialog_req(GameLib app, string title, string msg)
	{
	}	
	
	/// <summary>
	/// ORs flg into gchr_flg of each of the first KEY_DIR_2 characters that gchr_chk_life reports
	/// alive; the others keep their bits as they are.
	/// </summary>
	void all_chr_ptn_set(GameLib app, int flg)
	{
		for (int i = 0; i < KEY_DIR_2; i++)
		{
			if (gchr_chk_life(app, i) == true)
			{
				app.gchr_flg[i] |= flg;
			}
		}
	}
	
	/// <summary>
	/// Clears the bits of flg in gchr_flg of each living character among the first KEY_DIR_2,
	/// leaving other bits and non-living characters untouched.
	/// </summary>
	void all_chr_ptn_reset(GameLib app, int flg)
	{
		for (int i = 0; i < KEY_DIR_2; i++)
		{
			if (gchr_chk_life(app, i) == true)
			{
				app.gchr_flg[i] &= ~flg;
			}
		}
	}
	
	/// <summary>
	/// Allocates the three-slot array of each of the 16 levels and empties the stack; it must run
	/// before add_menu, kill_menu or menu_work_init touch the table.
	/// </summary>
	void menu_init()
	{
		for (int i = 0; i < menu_func_tbl.Length; i++)
		{
			menu_func_tbl[i] = new Delegate[3];
		}
		
		delegate_idx = 0;
		menu_ret_snd_cancel_flg = 0;
		menu_ret_cancel_flg = 0;
		menu_ret_req_flg = 0;
	}
	
	/// <summary>
	/// Drops every level without calling its return handler, unlike kill_menu_ret_all; the inner
	/// arrays are kept and only their slots nulled.
	/// </summary>
	void menu_work_init()
	{
		for (int i = 0; i < menu_func_tbl.Length; i++)
		{
			menu_func_tbl[i][0] = null;
			menu_func_tbl[i][1] = null;
			menu_func_tbl[i][2] = null;
		}
		
		delegate_idx = 0;
		menu_ret_snd_cancel_flg = 0;
		menu_ret_cancel_flg = 0;
		menu_ret_req_flg = 0;
	}
	
	/// <summary>
	/// Pushes a level. With 16 levels already in use, or the slot still holding a handler, the call
	/// is ignored without notice and the new handlers never run. With 3 levels in use it fills slot
	/// 3 and delegate_idx becomes 4.
	/// </summary>
	void add_menu(Delegate func_ctrl, Delegate func_draw, Delegate func_ret)
	{
		if ((delegate_idx < menu_func_tbl.Length) && (menu_func_tbl[delegate_idx][0] == null))
		{
			menu_func_tbl[delegate_idx][0] = func_ctrl;
			menu_func_tbl[delegate_idx][1] = func_draw;
			menu_func_tbl[delegate_idx][2] = func_ret;
			delegate_idx++;
		}
	}
	
	/// <summary>
	/// Pops the top level without calling any of its handlers; on an empty stack it does nothing.
	/// </summary>
	void kill_menu()
	{
		if (delegate_idx > 0)
		{
			menu_func_tbl[delegate_idx - 1][0] = null;
			menu_func_tbl[delegate_idx - 1][1] = null;
			menu_func_tbl[delegate_idx - 1][2] = null;
			delegate_idx--;
		}
	}

	
	/// <summary>
	/// Runs handler idx (0 control, 1 draw, 2 return) of the top level only, so levels below it get
	/// no input and no drawing from here; the top level must have all three slots set.
	/// </summary>
	void menu_exec(GameLib app, int idx)
	{
		if (delegate_idx > 0)
		{
			menu_func_exec_idx = idx;
			
			menu_func_tbl[delegate_idx - 1][idx](app);
		}
	}

	/// <summary>
	/// The field menu, run while mnuFlg is set: 32 while it is open, with 16 added while a screen
	/// or a list covers the icons (menu_main_draw then leaves them out). Soft key 1, the back key
	/// here, calls the top level's return handler and any other input its control; cock_wrt draws
	/// it. A use of an item on a member (bit 128 or 8192) is chosen here first.
	/// </summary>
	void menu_ctrl(GameLib app)
	{
		// cptDrw takes the menu bits every frame, even while a dialog is open or no level exists.
		app.cptDrw |= app.mnuFlg;
		// With a dialog open or no level pushed, no handler gets input this frame.
		if (app.dialogFlg != 0 || delegate_idx == 0)
		{
			return;
		}
		// The member choice comes before soft key 1 and the level's control, so back while
		// choosing a member ends the choice in menu_use_chr_ctrl instead of leaving the level.
		if ((app.mnuFlg & 0x2080) != 0)
		{
			menu_use_chr_ctrl(app);
		}
		else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
		{
			// Cleared before the return handler so the handler can set it to suppress the back
			// sound played below.
			menu_ret_snd_cancel_flg = 0;
			menu_exec(app, 2);
			if (menu_ret_snd_cancel_flg == 0)
			{
				snd_req_sub(app, KEY_DIR_11, 1);
			}
		}
		else
		{
			menu_exec(app, 0);
		}
	}

	// Opens the field menu on its icons, the cursor on the icon chosen last.
	void menu_main_init(GameLib app)
	{
		// Empties the stack first, so the icon level pushed by add_menu at the end becomes the
		// only level.
		menu_work_init();
		app.mnuFlg = 32;
		app.player_max = (sbyte)player_num_get(app);
		app.menu_act_time = 0;
		app.show_chr_sel = 0;
		app.show_chr = 0;
		menu_main_pha = 0;
		app.selSys = 0;
		app.selGrp = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.item_use_mode = 0;
		app.use_item_num = -1;
		app.use_item_chr = -1;
		app.sub_cock_draw_cancel_flg = 0;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.menu_title = "メニュー";
		// selMnu is not reset, so the cursor starts on the icon chosen last.
		sel_ctrl_sub_init(app, 2, app.selMnu, 12, 6, 1);
		snd_req_sub(app, KEY_DIR_11, 1);
		// Pushed only after all state is set, because menu_ctrl may run its control handler from
		// the next frame on.
		add_menu(new Delegate(menu_main_ctrl), new Delegate(menu_main_disp), new Delegate(menu_main_ret));
	}

	// The lists that icons 6 (作戦) and 8 (システム) open over the icons.
	string[] menu_sakusen_str_tbl = { "隊列", "命令", "スキル装備" };
	/// <summary>
	/// Entry order matches the index menu_main_list_ctrl switches on: 0 save, 1 load, 2 monster
	/// book, 3 help, 4 options.
	/// </summary>
	string[] menu_system_str_tbl = { "セーブ", "ロード", "魔物図鑑", "ヘルプ", "オプション" };

	/// <summary>
	/// The icons: a touch on another icon moves the cursor there, a touch on the icon under the
	/// cursor (or the select key) opens its screen: 0 items, 1 equipment, 2 farm, 3 status, 4 the
	/// status pages, 5 growth board, 6 作戦 (formation, tactics, skill equip), 7 weapons, 8 システム
	/// (save, load, monster book, help, options), 11 the store. Locked icons refuse.
	/// </summary>
	void menu_main_ctrl(GameLib app)
	{
		// Stays -1 until a touch or the select key picks an icon.
		int i = -1;
		// While a screen of this level covers the icons, input goes to that screen alone.
		if (menu_main_pha == 2)
		{
			menu_tactics_ctrl(app);
			return;
		}
		if (menu_main_pha == 3)
		{
			menu_narabi_ctrl(app);
			return;
		}
		if (menu_main_pha == 1)
		{
			menu_main_list_ctrl(app);
			return;
		}
		// Back at the icon level, bit 16 is cleared so menu_main_draw shows the icons again.
		app.mnuFlg &= ~0x10;
		// The share button (key 34, drawn while sys_save[72] is set) opens the share prompt.
		if ((app.joyTrg & tap_key_get(34, 1)) != 0)
		{
			snd_req_sub(app, KEY_DIR_11, 1);
			twitter_req(app, 0);
			return;
		}
		// A touch counts only when none of the joyCnt bits in 1225 are held. A touch on a new icon
		// just moves the cursor and returns; a touch on the icon already under the cursor falls
		// through and opens it.
		if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 67092480L) != 0)
		{
			i = get_sc_key_idx(app.joyTrg & 67092480L);
			if (i != app.selMnu)
			{
				app.selMnu = i;
				sel_ctrl_sub_init(app, 2, app.selMnu, 12, 6, 1);
				snd_req_sub(app, KEY_DIR_10, 1);
				return;
			}
		}
		else if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
		{
			i = app.selMnu;
		}
		else
		{
			// With neither touch nor select, sel_ctrl moves the cursor by keys and returns its new
			// position.
			app.selMnu = sel_ctrl(app);
			return;
		}
		// && binds tighter than ||, so the choice is refused when shared_data.crack_flg is set and
		// the icon is 11, or whenever main_menu_lock_chk returns 0.
		if (shared_data.crack_flg != 0 && i == 11 || main_menu_lock_chk(app, i) == 0)
		{
			return;
		}
		snd_req_sub(app, KEY_DIR_11, 1);
		// Bit 16 is set before the screen's init so the icons stay hidden under it; the default
		// case clears it again because no screen opened.
		app.mnuFlg |= 0x10;
		switch (i)
		{
		case 0: menu_item_init(app); break;
		case 1: menu_soubi_init(app); break;
		case 2: menu_farm_init(app); break;
		case 3: menu_stat_init(app); break;
		case 4: menu_status_init(app); break;
		case 5: menu_growthBoard_init(app); break;
		case 11: menu_kakin_init(app); break;
		// Icons 6 and 8 push no level: they switch this level to phase 1, so their lists share its
		// handlers and menu_main_ret brings back the icons.
		case 6:
			app.menu_title = "作戦";
			menu_main_pha = 1;
			app.selSys = 0;
			sel_ctrl_sub_init(app, 1, app.selSys, 3, 1, 1);
			break;
		case 7: menu_custom_init(app); break;
		case 8:
			app.menu_title = "システム";
			menu_main_pha = 1;
			app.selSys = 0;
			sel_ctrl_sub_init(app, 2, app.selSys, 5, 3, 1);
			break;
		default:
			app.mnuFlg &= ~0x10;
			break;
		}
	}

	// The list of icon 6 or 8: the same touch-twice choice, back returns to the icons.
	void menu_main_list_ctrl(GameLib app)
	{
		int i = -1;
		// Same touch rule as the icons with a different key mask; an index at or past selMax is
		// ignored, since the list has fewer entries than keys.
		if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 507904L) != 0)
		{
			i = get_sc_key_idx(app.joyTrg & 507904L);
			if (i >= app.selMax)
			{
				return;
			}
			if (i != app.selSys)
			{
				app.selSys = i;
				app.selNum = i;
				snd_req_sub(app, KEY_DIR_10, 1);
				return;
			}
		}
		else if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
		{
			i = app.selSys;
		}
		else
		{
			app.selSys = sel_ctrl(app);
			return;
		}
		snd_req_sub(app, KEY_DIR_11, 1);
		// The 作戦 list: entry 0 opens the formation (phase 3), entry 1 the tactics (phase 2, with
		// selOptSta set to 2 after its init), and entry 2 sets phase 0 and calls
		// menu_skill_soubi_init.
		if (app.selMnu == 6)
		{
			if (i == 0)
			{
				menu_main_pha = 3;
				menu_narabi_init(app);
			}
			else if (i == 1)
			{
				menu_main_pha = 2;
				menu_tactics_init(app);
				app.selOptSta = 2;
			}
			else
			{
				menu_main_pha = 0;
				menu_skill_soubi_init(app);
			}
			return;
		}
		// The システム list: save and monster book open through their inits; load, help and options
		// instead change app.gamPha, with selSys and selGrp both set to the entry, and help and
		// options first reset their own cursors.
		switch (i)
		{
		case 0: menu_save_init(app); break;
		case 1: app.selSys = app.selGrp = 1; app.gamPha = KEY_DIR_6; break;
		case 2: menu_zukan_init(app); break;
		case 3: app.help_idx = app.help_sub_idx = 0; app.help_idx_sta = 0; app.selSys = app.selGrp = 3; app.gamPha = 14; break;
		case 4: app.selOpt = 0; app.selOptSta = 0; app.selSys = app.selGrp = 4; app.gamPha = KEY_DIR_3; break;
		}
	}

	// Draws the icons, or what covers them: the list of icon 6 or 8, the tactics or the formation.
	void menu_main_disp(GameLib app)
	{
		// The icons are drawn first in every phase; bit 16 of mnuFlg tells menu_main_draw whether
		// to leave them out.
		menu_main_draw(app, 0, app.mnuFlg);
		if (menu_main_pha == 2)
		{
			menu_tactics_draw(app);
		}
		else if (menu_main_pha == 3)
		{
			menu_narabi_draw(app);
		}
		else if (menu_main_pha == 1)
		{
			// The table follows the icon that opened the list: 6 gives three entries, otherwise
			// five.
			string[] str_tbl = (app.selMnu == 6) ? menu_sakusen_str_tbl : menu_system_str_tbl;
			window_draw(app, 32, 80, 896, 76, 1, 0, 100);
			menu_title_draw(app, KEY_DIR_4, 0, null, -1);
			for (int i = 0; i < str_tbl.Length; i++)
			{
				// Three columns 290 apart and rows 80 apart: entry 4 lands at x = 54 + 290 = 344,
				// y = 176 + 80 = 256, and the text is drawn at the cell's centre x + 135.
				int x = 54 + (i % 3) * 290, y = 176 + (i / 3) * 80;
				// The entry under the cursor is drawn in 16776960 (0xffff00), the others in white,
				// and its window flag 16400 adds 16384 to the plain 16.
				__setColor(app, (i == app.selSys) ? 16776960 : 16777215);
				draw_win_cur_area(app, x, y, 270, 66, (i == app.selSys) ? 16400 : 16, 0, 100, 14 + i);
				drawString_sub(app, str_tbl[i], x + 135, y + 20, 9);
			}
			// White is restored so later drawing is not tinted by the last entry's colour.
			__setColor(app, 16777215);
		}
	}

	/// <summary>
	/// Back: from the tactics or the formation to the list of icon 6, from a list to the icons,
	/// and from the icons out of the menu.
	/// </summary>
	void menu_main_ret(GameLib app)
	{
		if (menu_main_pha == 2)
		{
			menu_tactics_ret(app);
			// After menu_tactics_ret the phase returns to the list only once selOptSta is 0;
			// otherwise the tactics screen stays.
			if (app.selOptSta == 0)
			{
				menu_main_pha = 1;
			}
		}
		else if (menu_main_pha == 3)
		{
			// selCurPos is read before menu_narabi_ret runs, so the choice uses its value from
			// when back was pressed: negative returns to the list, anything else keeps the
			// formation.
			int picked = app.selCurPos;
			menu_narabi_ret(app);
			if (picked < 0)
			{
				menu_main_pha = 1;
			}
		}
		else if (menu_main_pha == 1)
		{
			menu_main_pha = 0;
			app.menu_title = "メニュー";
			sel_ctrl_sub_init(app, 2, app.selMnu, 12, 6, 1);
		}
		else
		{
			// Leaving the icon level pops it, clears every menu bit and asks for a map redraw.
			kill_menu();
			app.mnuFlg = 0;
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 0;
			app.map_rewrite_flg = 1;
		}
	}

	/// <summary>
	/// The member an item is used on (bit 128; 8192 for a skill): a touch on a member's panel
	/// moves the cursor there and a touch on the member under it, or the select key, uses the item
	/// (menu_item_use); back gives up the use.
	/// </summary>
	void menu_use_chr_ctrl(GameLib app)
	{
		int i = -1;
		// Back gives up the use: both bits 128 and 8192 are cleared and the use fields go back to
		// the values menu_main_init set.
		if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
		{
			snd_req_sub(app, KEY_DIR_11, 1);
			app.mnuFlg &= ~0x2080;
			app.use_item_num = -1;
			app.use_item_chr = -1;
			app.item_use_mode = 0;
			return;
		}
		// Member keys sit above the others: the key index minus 14 is the member number, so key
		// index 15 selects member 1. As with the icons, the first touch only moves the cursor.
		if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 4026531840L) != 0)
		{
			i = get_sc_key_idx(app.joyTrg & 4026531840L) - 14;
			if (i != app.selUse)
			{
				app.selUse = i;
				app.selNum = i;
				snd_req_sub(app, KEY_DIR_10, 1);
				return;
			}
		}
		else if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
		{
			i = app.selUse;
		}
		else
		{
			app.selUse = sel_ctrl(app);
			return;
		}
		// Only bit 128 leads to menu_item_use; with only 8192 set, the choice just updates selUse
		// here.
		if ((app.mnuFlg & 128) != 0)
		{
			menu_item_use(app, i);
		}
	}

	/// <summary>
	/// Pops every level without calling any return handler.
	/// </summary>
	void kill_menu_all()
	{
		while (delegate_idx > 0)
		{
			kill_menu();
		}
	}
	
	/// <summary>
	/// Calls the top level's return handler until the stack is empty, so each handler must
	/// eventually pop its own level or the loop never ends; menu_main_ret does so at phase 0, after
	/// one pass per phase above it.
	/// </summary>
	void kill_menu_ret_all(GameLib app)
	{
		while (delegate_idx > 0)
		{
			menu_func_tbl[delegate_idx - 1][2](app);
		}

		// Only bit 16 is cleared here; the other mnuFlg bits stay as the return handlers left
		// them.
		app.mnuFlg &= ~0x10;
		
		app.map_rewrite_flg = 1;
		app.sftKeyChg = 0;
		app.sftKeyChg2 = 0;
	}

	/// <summary>
	/// Draws the size of num - num2 in col_mode 1 when num is smaller and 2 when it is larger. When
	/// they are equal, num itself is drawn in mode 0. Example: 12 against 15 draws 3 in mode 1; 7
	/// against 7 draws 7.
	/// </summary>
	void para_num_draw(GameLib app, int num, int num2, int x, int y, int size)
	{
		int col_mode = 0;
		
		if (num - num2 < 0)
		{
			col_mode = 1;
			num = num2 - num;
		}
		else if (num - num2 > 0)
		{
			col_mode = 2;
			num -= num2;
		}

		draw_kazu_img(app, num, 1, x, y, col_mode, size);
	}

	/// <summary>
	/// Draws the size of num - num2 through draw_kazu_str_sub, or num itself when the two are
	/// equal: 20 against 14 draws 6.
	/// </summary>
	void para_num_str_draw(GameLib app, int num, int num2, int x, int y, int size, int mode, int ofx)
	{
		int col = 0xffffff;
		
		if (num - num2 < 0)
		{
			col = 0xff432e;
			num = num2 - num;
		}
		else if (num - num2 > 0)
		{
			col = 0x0000ff;
			num -= num2;
		}

		draw_kazu_str_sub(app, num, 1, x, y, size, mode, ofx);
	}
	
	
	
	
	/// <summary>
	/// Like menu_bup_draw_sub, except that the first overlay (f_hyoujyou) and the second
	/// (m_hyoujyou) are chosen separately; each is 1-based and 0 draws none.
	/// </summary>
	void menu_bup_draw_sub2(GameLib app, int x, int y, int chr, int mode, int f_hyoujyou, int m_hyoujyou, int gray_flg, int ofs_w, int sin)
	{
		int hyoujyou = -1;
		int hyoujyou2 = -1;
		int x2, y2;
		int alpha = 100;
		int ptn_no;
		int oshi_top_no;
		int bup_idx;
		int e;
		
		// A character whose bust-up image slot is -1 is skipped entirely.
		bup_idx = app.all_idx[stat_bup_start_tbl[chr]];
		if ((shared_data.all_img[bup_idx] == -1)){
			return;
		}
		
		// gray_flg 1 draws at alpha KEY_DIR_ANA_ALL, 2 at icade_col_par_get(), and 3 at that value
		// scaled by KEY_DIR_ANA_ALL / 100; any other value draws at 100.
		if (gray_flg == 1)
		{
			alpha = KEY_DIR_ANA_ALL;
		}
		else if (gray_flg >= 2)
		{
			alpha = icade_col_par_get();  ;
			if (gray_flg == 3)
			{
				alpha = alpha * KEY_DIR_ANA_ALL / 100;
			}
		}

		// The mode selects a pattern after the character's first one; modes without a case use the
		// first pattern.
		ptn_no = stat_bup_start_tbl[chr];
		if (mode == 6)
		{
			ptn_no += KEY_DIR_SC_UP;
		}
		else if (mode == 5)
		{
			ptn_no += KEY_DIR_SC_DN;
		}
		else if (mode == 8)
		{
			ptn_no += 14;
		}
		else if (mode == 0)
		{
			ptn_no += 8;
		}
		else if (mode == 2)
		{
			ptn_no += 1;
		}


		// all_ptn holds four values per pattern; the first two are subtracted from x and y,
		// corrected by half of ofs_w, to give the point the overlay offsets are measured from.
		e = ptn_no * 4;
		x2 = x - (app.all_ptn[e] - ofs_w/2);
		y2 = y - (app.all_ptn[e + 1]);
		draw_ptn_sub2(app, ptn_no, x, y, 100, 100, 0, 100, alpha, 0-(ofs_w/2), 0, ofs_w, 0, 0, 0);
		
		if (f_hyoujyou != 0)
		{
			hyoujyou = f_hyoujyou - 1;
		}

		// The second overlay starts at 8 in mode 0 and at 7 in other modes: m_hyoujyou 2 gives 9
		// in mode 0 and 8 otherwise.
		if (m_hyoujyou != 0)
		{
			if (mode == 0)
			{
				hyoujyou2 = 8 + (m_hyoujyou - 1);
			}
			else
			{
				hyoujyou2 = 7 + (m_hyoujyou - 1);
			}
		}
		
		// Character 0 never takes this step. For the others, a value of 85 or more moves the first
		// overlay 4 further, or sets it to 3 when none was chosen: f_hyoujyou 2 with a value of 90
		// draws overlay 5.
		if (chr > 0)
		{
			// sin -1 reads the character's value from scr_hensu, cast to short; -2 forces 0; any
			// other sin is used as given.
			unchecked{
				if (sin == -1)
				{
					oshi_top_no = (short)(app.scr_hensu[KEY_DIR_25 + chr - 1]);
				}
				else if (sin == -2)
				{
					oshi_top_no = 0;
				}
				else
				{
					oshi_top_no = sin;
				}
			}
			if (oshi_top_no >= 85)
			{
				if (hyoujyou >= 0)
				{
					hyoujyou += 4;
				}
				else
				{
					hyoujyou = 3;
				}
			}
		}
		
		
		if (hyoujyou >= 0)
		{
			draw_ptn_sub2(app, stat_hyoujyou_start_tbl[chr] + hyoujyou,
				x2 + stat_hyoujyou_ofs_tbl[chr, 0], 
				y2 + stat_hyoujyou_ofs_tbl[chr, 1], 
				100, 100, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
			
		}

		if (hyoujyou2 >= 0)
		{
			draw_ptn_sub2(app, stat_hyoujyou_start_tbl[chr] + hyoujyou2,
				x2 + stat_hyoujyou_ofs_tbl[chr, 2], 
				y2 + stat_hyoujyou_ofs_tbl[chr, 3], 
				100, 100, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
			
		}
	}
	
	/// <summary>
	/// Draws a character's bust-up in a pose picked by mode, then up to two expression overlays
	/// from one hyoujyou value; 0 draws no overlay unless the value check below adds one.
	/// </summary>
	void menu_bup_draw_sub(GameLib app, int x, int y, int chr, int mode, int hyoujyou, int gray_flg, int ofs_w, int sin)
	{
		int hyoujyou_no = -1;
		int hyoujyou2_no = -1;
		int x2, y2;
		int alpha = 100;
		int ptn_no = stat_bup_start_tbl[chr];
		int ofs_oshi;
		int oshi_top_no;
		int bup_idx;

		bup_idx = app.all_idx[stat_bup_start_tbl[chr]];
		if ((shared_data.all_img[bup_idx] == -1)){
			return;
		}
		
		if (gray_flg == 1)
		{
			alpha = KEY_DIR_ANA_ALL;
		}
		else if (gray_flg >= 2)
		{
			alpha = icade_col_par_get();  ;
			if (gray_flg == 3)
			{
				alpha = alpha * KEY_DIR_ANA_ALL / 100;
			}
		}

		// Modes 3 and 1 are extra here; a mode without a case keeps the first pattern.
		if (mode == 6)
		{
			ptn_no += KEY_DIR_SC_UP;
		}
		else if (mode == 5)
		{
			ptn_no += KEY_DIR_SC_DN;
		}
		else if (mode == 8)
		{
			ptn_no += 14;
		}
		else if (mode == 0)
		{
			ptn_no += 8;
		}
		else if (mode == 2)
		{
			ptn_no += 1;
		}
		else if (mode == 3)
		{
			ptn_no += KEY_DIR_5;
		}
		else if (mode == 1)
		{
			ptn_no += KEY_DIR_6;
		}





		ofs_oshi = ptn_no * 4;

		x2 = x - (app.all_ptn[ofs_oshi] - ofs_w/2);
		y2 = y - (app.all_ptn[ofs_oshi + 1]);
		
		draw_ptn_sub2(app, ptn_no, x, y, 100, 100, 0, 100, alpha, 0-(ofs_w/2), 0, ofs_w, 0, 0, 0);

		
		// One value sets both overlays: hyoujyou 3 gives first overlay 2, and second overlay 10 in
		// mode 0 or 9 in other modes.
		if (hyoujyou != 0)
		{
			hyoujyou_no = hyoujyou - 1;

			if (mode == 0)
			{
				hyoujyou2_no = 8 + (hyoujyou - 1);
			}
			else
			{
				hyoujyou2_no = 7 + (hyoujyou - 1);
			}
		}

		if (chr > 0)
		{
			unchecked{
				if (sin == -1)
				{
					oshi_top_no = (short)(app.scr_hensu[KEY_DIR_25 + chr - 1]);
				}
				else if (sin == -2)
				{
					oshi_top_no = 0;
				}
				else
				{
					oshi_top_no = sin;
				}
			}
			if (oshi_top_no >= 85)
			{
				if (hyoujyou_no >= 0)
				{
					hyoujyou_no += 4;
				}
				else
				{
					hyoujyou_no = 3;
				}
			}
		}
		
		
		if (hyoujyou_no >= 0)
		{
			draw_ptn_sub2(app, stat_hyoujyou_start_tbl[chr] + hyoujyou_no,
				x2 + stat_hyoujyou_ofs_tbl[chr, 0], 
				y2 + stat_hyoujyou_ofs_tbl[chr, 1], 
				100, 100, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
			
		}

		if (hyoujyou2_no >= 0)
		{
			draw_ptn_sub2(app, stat_hyoujyou_start_tbl[chr] + hyoujyou2_no,
				x2 + stat_hyoujyou_ofs_tbl[chr, 2], 
				y2 + stat_hyoujyou_ofs_tbl[chr, 3], 
				100, 100, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
			
		}
	}
	
	/// <summary>
	/// Draws a character's portrait from oshi_start_tbl with face overlays from face_ptn_ofs_tbl
	/// placed by face_pos_tbl; hyoujyou must be 0-5 and chr 0-5.
	/// </summary>
	void menu_bup_draw(GameLib app, int x, int y, int chr, int hyoujyou, int tere, int alpha)
	{
		int []oshi_start_tbl =
		{
			 12+1658, //ミント
			 14+1709, //リューア
			 17+1759, //ユーニ
			 20+1915, //ラドエラ
			 23+1806, //タチアレ
			 26+1856 //セツナ
			
		};
		
		// Maps hyoujyou 0-5 to (first, second) face numbers; 0 and 5 give no face overlay unless
		// tere is set.
		int[,] hyoujyou_no_tbl =
		{
			{0,0},
			{1,1},
			{2,2},
			{3,3},
			{1,1},
			{0,0}
			
		};
		int hyoujyou_no = -1;
		int hyoujyou2_no = -1;
		int x2, y2;
		int ptn_no = oshi_start_tbl[chr];
		int ofs_oshi;
		int bup_idx;
		bup_idx = app.all_idx[ptn_no];
		if ((shared_data.all_img[bup_idx] == -1)){
			return;
		}
		// alpha goes in as the eighth argument, the place where the other bust-up draws pass 100.
		draw_ptn_sub2(app, ptn_no, x, y, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
		// ptn_no equals oshi_start_tbl[chr], so both offsets are read from the same pattern and x
		// and y are left unchanged.
		ofs_oshi = ptn_no * 4;
		int oshi_x = app.all_ptn[ofs_oshi];
		int oshi_y = app.all_ptn[ofs_oshi + 1];
		ofs_oshi = oshi_start_tbl[chr] * 4;
		x -= (oshi_x - app.all_ptn[ofs_oshi]);
		y -= (oshi_y - app.all_ptn[ofs_oshi + 1]);
		
		// With tere set, the first face comes from index KEY_DIR_22 plus column 0, even when
		// column 0 is 0; otherwise column 0 must be above 0, and hyoujyou 2 uses index 1.
		if (tere != 0)
		{
			hyoujyou_no = ptn_no + face_ptn_ofs_tbl[KEY_DIR_22 + hyoujyou_no_tbl[hyoujyou, 0]];
		}
		else if (hyoujyou_no_tbl[hyoujyou, 0] > 0)
		{
			hyoujyou_no = ptn_no + face_ptn_ofs_tbl[hyoujyou_no_tbl[hyoujyou, 0] - 1];
		}
		
		// The second face uses index 12 plus column 1 minus 1: hyoujyou 2 gives index 13.
		if (hyoujyou_no_tbl[hyoujyou, 1] > 0)
		{
			hyoujyou2_no = ptn_no + face_ptn_ofs_tbl[12 + hyoujyou_no_tbl[hyoujyou, 1] - 1];
		}
		
		if (hyoujyou_no >= 0)
		{
			x2 = x + face_pos_tbl[chr][0];
			y2 = y + face_pos_tbl[chr][1];
			draw_ptn_sub2(app, hyoujyou_no, x2, y2, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}

		if (hyoujyou2_no >= 0)
		{
			x2 = x + face_pos_tbl[chr][2];
			y2 = y + face_pos_tbl[chr][3];
			draw_ptn_sub2(app, hyoujyou2_no, x2, y2, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
	}
	
	/// <summary>
	/// Returns 0 when play_num draws of rarity mode would push no held count past its cap;
	/// otherwise the first such id, with the number of such ids shifted left by KEY_DIR_2 and ORed
	/// in.
	/// </summary>
	int get_have_seed_max(GameLib app, int mode, int play_num)
	{
		int i, j, k, l;
		int ret = 0;
		int num;
		int ret_cnt;
		int[,] damyItemId = new int[KEY_DIR_ANA_ALL, 2];
		
		for (i = 0; i < damyItemId.GetLength(0); i++) {
			damyItemId[i, 0] = -1;
			damyItemId[i, 1] = 0;
		}
		
		// Collects the ids of every group k allowed by gatya_rare_tbl2, keeping for each id its
		// largest per-draw amount.
		for (k = 0; k < gatya_seed_item_tbl2[mode].Length; k++)
		{
			if (gatya_rare_tbl2[3][mode][k] > 0)
			{
				for (i = 0; i < gatya_seed_item_tbl2[mode][k].Length; i++)
				{
					for (j = 0; j < gatya_seed_item_tbl2[mode][k][i].Length; j += 2)
					{
						// A row with the same id and at least this amount ends the scan; the same
						// id with less is raised; otherwise the first empty row takes the pair.
						// Example: {1,1,1,3} leaves row (1, 3), and a later {4,1} fills the next
						// row with (4, 1).
						for (l = 0; l < damyItemId.GetLength(0); l++)
						{
							if (damyItemId[l, 0] == gatya_seed_item_tbl2[mode][k][i][j] && damyItemId[l, 1] >= gatya_seed_item_tbl2[mode][k][i][j + 1])
							{
								break;
							}
							else if (damyItemId[l, 0] == gatya_seed_item_tbl2[mode][k][i][j] && damyItemId[l, 1] < gatya_seed_item_tbl2[mode][k][i][j + 1] || damyItemId[l, 0] != gatya_seed_item_tbl2[mode][k][i][j] && damyItemId[l, 0] == -1)
							{
								damyItemId[l, 0] = gatya_seed_item_tbl2[mode][k][i][j];
								damyItemId[l, 1] = gatya_seed_item_tbl2[mode][k][i][j + 1];
								break;
							}
						}
					}
				}
			}
		}
		
		// An id with bit 0x1000 has its amount tripled when spe_board_chk, given its low 12 bits,
		// is nonzero.
		for (i = 0; i < damyItemId.GetLength(0); i++) {
			if (damyItemId[i, 0] != -1 && (damyItemId[i, 0] & 0x1000) != 0 && spe_board_chk(app, damyItemId[i, 0] & 0xfff) != 0) {
				damyItemId[i, 1] *= 3;
			}
		}
		
		ret_cnt = 0;
		// Ids with bit 0x1000 are checked as GetBoardNum plus play_num times the amount against
		// 19602; the rest as the held count plus the same against 99. Holding 97 of id 4, with
		// amount 1 and play_num 3, gives 100, which counts.
		for (i = 0; i < damyItemId.GetLength(0); i++) {
			if (damyItemId[i, 0] != -1) {
				if ((damyItemId[i, 0] & 0x1000) != 0) {
					num = GetBoardNum(app);
					for (j = 0; j < play_num; j++) {
						num += damyItemId[i, 1];
					}
					if (num > 19602) {
						if (ret == 0) {
							ret = damyItemId[i, 0];
						}
						ret_cnt++;
					}
				}
				else {
					num = get_have_item_num(app, damyItemId[i, 0], 0, 0);
					for (j = 0; j < play_num; j++) {
						num += damyItemId[i, 1];
					}
					if (num > 99) {
						if (ret == 0) {
							ret = damyItemId[i, 0];
						}
						ret_cnt++;
					}
				}
			}
		}
		
		if (ret_cnt > 0) {
			// Two ids over the cap with the first being 4 give (2 << KEY_DIR_2) | 4.
			ret = (ret_cnt << KEY_DIR_2) | ret;
		}
		
		return ret;
	}
	
	/// <summary>
	/// Returns the same packing as get_have_seed_max for the item numbers of group 0 of rarity
	/// mode, where each draw adds one of each and the cap is 99.
	/// </summary>
	int get_have_equ_max(GameLib app, int mode, int play_num)
	{
		int i, j, k, l;
		int ret = 0;
		int num;
		int ret_cnt;
		int[] damyItemId = new int[KEY_DIR_ANA_ALL];
		
		for (i = 0; i < damyItemId.Length; i++) {
			damyItemId[i] = -1;
		}
		
		// Here k indexes the arrays of group 0 and is also the index checked in gatya_rare_tbl2;
		// duplicates are kept once, and a full table drops further ids.
		for (k = 0; k < gatya_item_tbl2[mode][0].Length; k++)
		{
			if (gatya_rare_tbl2[3][mode][k] > 0)
			{
				for (i = 0; i < gatya_item_tbl2[mode][0][k].Length; i++)
				{
					for (l = 0; l < damyItemId.GetLength(0); l++)
					{
						if (damyItemId[l] == gatya_item_tbl2[mode][0][k][i])
						{
							break;
						}
						else if (damyItemId[l] == -1)
						{
							damyItemId[l] = gatya_item_tbl2[mode][0][k][i];
							break;
						}
					}
				}
			}
		}
		
		ret_cnt = 0;
		for (i = 0; i < damyItemId.Length; i++) {
			if (damyItemId[i] != -1) {
				num = get_have_item_num(app, damyItemId[i], 0, 0);
				for (j = 0; j < play_num; j++) {
					num++;
				}
				if (num > 99) {
					if (ret == 0) {
						ret = damyItemId[i];
					}
					ret_cnt++;
				}
			}
		}
		
		if (ret_cnt > 0) {
			ret = (ret_cnt << KEY_DIR_2) | ret;
		}
		
		return ret;
	}
	
	
	
//--------------------------------------


void wep_work_init(GameLib app)
{
	// Each of the 150 records is 8 shorts from index 1890; -1 in the first marks the record free.
	for (int i = 0; i < 150; i++)
	{
		app.scr_hensu[1890 + 8 * i] = -1;
		for (int j = 1; j < 8; j++)
		{
			app.scr_hensu[1890 + 8 * i + j] = 0;
		}
	}
	// Each list entry packs the weapon number minus 100 in its low byte and the 1-based record
	// number in the next byte; -1 marks it empty.
	for (int i = 0; i < 150; i++)
	{
		app.scr_hensu[1740 + i] = -1;
	}
}

/// <summary>
/// Returns the first free record as a 0-based index, or -1 when all 150 are in use; the accessors
/// take that index plus 1.
/// </summary>
int get_empty_wep_work(GameLib app)
{
	int i;
	int ret = -1;
	
	for (i = 0; i < 150; i++)
	{
		if (app.scr_hensu[1890 + 8 * i] == -1)
		{
			ret = i;
			break;
		}
	}
	
	return ret;
}

/// <summary>
/// param_idx is 1-based: 3 clears shorts 1906-1913; values outside 1-150 are ignored.
/// </summary>
void wep_work_clr(GameLib app, int param_idx)
{
	int i;
	int ofs = (param_idx - 1) * 8;
	
	if (ofs >= 0 && ofs < (150 * 8))
	{
		app.scr_hensu[1890 + ofs] = -1;
		for (i = 1; i < 8; i++)
		{
			app.scr_hensu[1890 + ofs + i] = 0;
		}
	}
}

/// <summary>
/// Counts the four slots read as fields 10-13 whose value is above 0 and not KEY_DIR_29; an invalid
/// record reads -1 for each slot and counts 0.
/// </summary>
int get_wep_slot_num(GameLib app, int param_idx)
{
	int i, slot;
	int ret = 0;
	
	for (i = 0; i < 4; i++)
	{
		slot = get_wep_param(app, param_idx, 10 + i);
		
		if (slot > 0 && slot != KEY_DIR_29)
		{
			ret++;
		}
	}
	return ret;
}

/// <summary>
/// Counts slots whose value is exactly 0; an invalid record reads -1 for each slot and counts 0.
/// </summary>
int get_wep_slot_num_empty(GameLib app, int param_idx)
{
	int i, slot;
	int ret = 0;
	
	for (i = 0; i < 4; i++)
	{
		slot = get_wep_param(app, param_idx, 10 + i);
		
		if (slot == 0)
		{
			ret++;
		}
	}
	
	return ret;
}

/// <summary>
/// Frees every record in use that neither an equipped weapon of the 8 characters nor a list entry
/// points to.
/// </summary>
void wep_work_err_chk(GameLib app)
{
	int []ref_tbl = new int[150];
	int i, j;
	int wep_idx;
	
	for (i = 0; i < 8; i++)
	{
		// A character's record number, at 1734 plus the character, counts only while the equipped
		// item at 514 plus the character is a weapon, 100-219, and the record number is above 0.
		if (app.scr_hensu[514 + i] >= 100 && app.scr_hensu[514 + i] < 220 && app.scr_hensu[1734 + i] > 0)
		{
			ref_tbl[app.scr_hensu[1734 + i] - 1] = 1;
		}
	}
	
	for (i = 0; i < 150; i++)
	{
		if (app.scr_hensu[1740 + i] != -1)
		{
			wep_idx = (short)(app.scr_hensu[1740 + i] >> 8) & 0xff;
			if (wep_idx > 0)
			{
				ref_tbl[wep_idx - 1] = 1;
			}
		}
	}
	
	for (i = 0; i < 150; i++)
	{
		if (app.scr_hensu[1890 + i * 8] != -1)
		{
			// The loop stops early only at j == i with a mark, so j reaches 150 exactly when
			// record i is not referenced.
			for (j = 0; j < 150; j++)
			{
				if (j == i && ref_tbl[j] == 1)
				{
					break;
				}
			}
			if (j >= 150)
			{
				wep_work_clr(app, i + 1);
			}
		}
	}
}


/// <summary>
/// Builds a name with colour markup: the colour code for slot_num, the name, +level when atk_lv is
/// not 0, then %C0. Slot 2, level 2, mode 1 gives "%C1" + name + "+2%C0"; mode 0 adds a % after the
/// opening code and at the end.
/// </summary>
string get_wep_name_code(GameLib app,int item_no , int atk_lv , int slot_num , int mode)
{
	if (atk_lv == 0)
	{
		if (mode == 0)
		{
			return string.Format("%C{0}%{1}%C0%", col_idx_tbl[slot_num], item_nam_tbl[item_no]);
		}
		else
		{
			return string.Format("%C{0}{1}%C0", col_idx_tbl[slot_num], item_nam_tbl[item_no]); 
		}
	}
	
	if (mode == 0)
	{
		return string.Format("%C{0}%{1}+{2}%C0%", col_idx_tbl[slot_num], item_nam_tbl[item_no], atk_lv);
	}
	else
	{
		return string.Format("%C{0}{1}+{2}%C0", col_idx_tbl[slot_num], item_nam_tbl[item_no], atk_lv);
	}
}

/// <summary>
/// Same as get_wep_name_code but with col_idx_tbl2 and closing with %C9.
/// </summary>
string get_wep_name_code2(GameLib app,int item_no , int atk_lv , int slot_num , int mode)
{
	if (atk_lv == 0)
	{
		if (mode == 0)
		{
			return string.Format("%C{0}%{1}%C9%", col_idx_tbl2[slot_num], item_nam_tbl[item_no]);
		}
		else
		{
			return string.Format("%C{0}{1}%C9", col_idx_tbl2[slot_num], item_nam_tbl[item_no]); 
		}
	}
	
	if (mode == 0)
	{
		return string.Format("%C{0}%{1}+{2}%C9%", col_idx_tbl2[slot_num], item_nam_tbl[item_no], atk_lv);
	}
	else
	{
		return string.Format("%C{0}{1}+{2}%C9", col_idx_tbl2[slot_num], item_nam_tbl[item_no], atk_lv);
	}
}
/// <summary>
/// list_idx 0-149 reads a list entry; 150 and above read the weapon equipped by character list_idx
/// - 150, so 152 is character 2. A character without a weapon in 100-219 gives item 0 and record
/// -1.
/// </summary>
string get_have_wep_name_code(GameLib app,int list_idx , int mode)
{
	int item_no , atk_lv ;
	int param_idx, slot_num;
	
	if (list_idx >= 150)
	{
		list_idx -= 150;
		item_no = app.scr_hensu[514 + list_idx];
		if (app.scr_hensu[514 + list_idx] >= 100 && app.scr_hensu[514 + list_idx] < 220)
		{
			param_idx = app.scr_hensu[1734 + list_idx];
		}
		else
		{
			item_no = 0;
			param_idx = -1;
		}
	}
	else
	{
		item_no = (short)(app.scr_hensu[1740 + list_idx] & 0xff) + 100;
		param_idx = (short)(app.scr_hensu[1740 + list_idx] >> 8) & 0xff;
	}
	atk_lv = get_wep_param(app, param_idx, 1);
	slot_num = get_wep_slot_num(app, param_idx);
	string wep_nam = get_wep_name_code(app, item_no, atk_lv, slot_num, mode);
	
	return wep_nam;
}
/// <summary>
/// Resolves list_idx as get_have_wep_name_code does, then names through get_wep_name_code2.
/// </summary>
string get_have_wep_name_code2(GameLib app,int list_idx , int mode)
{
	int item_no , atk_lv ;
	int param_idx, slot_num;
	
	if (list_idx >= 150)
	{
		list_idx -= 150;
		item_no = app.scr_hensu[514 + list_idx];
		if (app.scr_hensu[514 + list_idx] >= 100 && app.scr_hensu[514 + list_idx] < 220)
		{
			param_idx = app.scr_hensu[1734 + list_idx];
		}
		else
		{
			item_no = 0;
			param_idx = -1;
		}
	}
	else
	{
		item_no = (short)(app.scr_hensu[1740 + list_idx] & 0xff) + 100;
		param_idx = (short)(app.scr_hensu[1740 + list_idx] >> 8) & 0xff;
	}
	atk_lv = get_wep_param(app, param_idx, 1);
	slot_num = get_wep_slot_num(app, param_idx);
	string wep_nam = get_wep_name_code2(app, item_no, atk_lv, slot_num, mode);
	
	return wep_nam;
}

/// <summary>
/// Colour code from the filled-slot count: mode 0 reads col_idx_tbl, any other mode col_idx_tbl2.
/// </summary>
int get_have_wep_col_num(GameLib app, int param_idx, int mode = 0)
{
	if (mode == 0)
	{
		return col_idx_tbl[get_wep_slot_num(app, param_idx)];
	}
	else
	{
		return col_idx_tbl2[get_wep_slot_num(app, param_idx)];
	}
}

/// <summary>
/// Resolves list_idx as the name functions do and draws the plain name, with +level only when the
/// level is above 0.
/// </summary>
void wep_name_draw(GameLib app, int list_idx, int x, int y, int col_mode, int mode)
{
	int item_no , atk_lv ;
	int col = shared_data.now_col;
	int huti = app.huti_col;
	int param_idx, slot_num;
	
	if (list_idx >= 150)
	{
		list_idx -= 150;
		item_no = app.scr_hensu[514 + list_idx];
		if (app.scr_hensu[514 + list_idx] >= 100 && app.scr_hensu[514 + list_idx] < 220)
		{
			param_idx = app.scr_hensu[1734 + list_idx];
		}
		else
		{
			item_no = 0;
			param_idx = -1;
		}
	}
	else
	{
		item_no = (short)(app.scr_hensu[1740 + list_idx] & 0xff) + 100;
		param_idx = (short)(app.scr_hensu[1740 + list_idx] >> 8) & 0xff;
	}
	
	// col_mode 0 or 9 colours the name by its slot count and restores both text and border colour
	// afterwards; any other col_mode draws in the current colour.
	if (col_mode == 0)
	{
		__setColor(app, col_tbl[get_have_wep_col_num(app, param_idx, 0)]);
	}
	else if (col_mode == 9)
	{
		__setColor(app, col_tbl[get_have_wep_col_num(app, param_idx, 1)]);
	}
	
	atk_lv = get_wep_param(app, param_idx, 1);
	if (atk_lv <= 0)
	{
		drawString_sub(app, item_nam_tbl[item_no], x, y, mode);
	}
	else
	{
		string disp_str = string.Format("{0}+{1}", item_nam_tbl[item_no], atk_lv); 
		drawString_sub(app, disp_str, x, y, mode);
	}
	
	if (col_mode == 0 || col_mode == 9)
	{
		__setColor(app, col);
		setHutiColor(app, huti);
	}
}

/// <summary>
/// Resolves list_idx as wep_name_draw does and returns the name without colour codes, adding +level
/// only when the level is above 0.
/// </summary>
string wep_name_get(GameLib app, int list_idx)
{
	int item_no , atk_lv ;
	int param_idx;
	
	if (list_idx >= 150)
	{
		list_idx -= 150;
		item_no = app.scr_hensu[514 + list_idx];
		if (app.scr_hensu[514 + list_idx] >= 100 && app.scr_hensu[514 + list_idx] < 220)
		{
			param_idx = app.scr_hensu[1734 + list_idx];
		}
		else
		{
			item_no = 0;
			param_idx = -1;
		}
	}
	else
	{
		item_no = (short)(app.scr_hensu[1740 + list_idx] & 0xff) + 100;
		param_idx = (short)(app.scr_hensu[1740 + list_idx] >> 8) & 0xff;
	}

	atk_lv = get_wep_param(app, param_idx, 1);
	if (atk_lv <= 0)
	{
		return item_nam_tbl[item_no];
	}
	else
	{
		return string.Format("{0}+{1}", item_nam_tbl[item_no], atk_lv); 
	}
}

/// <summary>
/// Sums the bonuses in fields 2-5 of the slots whose value equals mode, pairing fields 10, 11,
/// KEY_DIR_SC_UP and KEY_DIR_SC_DN with 2, 3, 4 and 5 in that order. Two matching slots worth 3 and
/// 2 give 5; a total of 0 or less gives -1.
/// </summary>
int get_wep_param_chk(GameLib app, int param_idx, int mode)
{
	int ret = -1;
	int add = 0;
	
	if (get_wep_param(app, param_idx, 10) == mode)
	{
		add += get_wep_param(app, param_idx, 2);
	}
	
	if (get_wep_param(app, param_idx, 11) == mode)
	{
		add += get_wep_param(app, param_idx, 3);
	}

	if (get_wep_param(app, param_idx, KEY_DIR_SC_UP) == mode)
	{
		add += get_wep_param(app, param_idx, 4);
	}

	if (get_wep_param(app, param_idx, KEY_DIR_SC_DN) == mode)
	{
		add += get_wep_param(app, param_idx, 5);
	}
	
	if (add > 0)
	{
		ret = add;
	}
	return ret;
}

/// <summary>
/// Fields 2-13 are signed bytes taken from the high and low halves of shorts 2-7, so a high byte of
/// 0xFE reads as -2. Field 1 is the low 12 bits of short 1 and field 14 its top 4 bits. A record
/// outside 1-150 gives -1.
/// </summary>
int get_wep_param(GameLib app, int param_idx, int mode)
{
	int ofs;
	
	int ret = -1;

	ofs = param_idx - 1;
	if (ofs >= 0 && ofs < 150)
	{
		ofs = 1890 + ofs * 8;
		switch (mode)
		{
			case 0:
				ret = app.scr_hensu[ofs];
				break;
				
			case 1:
				ret = app.scr_hensu[ofs + 1] & 0xfff;
				break;
			
			case 14:
				ret = (app.scr_hensu[ofs + 1] & 0xf000) >> KEY_DIR_SC_UP;
				break;
				
			case 2:
				ret = (sbyte)((app.scr_hensu[ofs + 2] >> 8) & 0xff);
				break;
				
			case 6:
				ret = (sbyte)(app.scr_hensu[ofs + 2] & 0xff);
				break;
				
			case 3:
				ret = (sbyte)((app.scr_hensu[ofs + 3] >> 8) & 0xff);
				break;
				
			case 7:
				ret = (sbyte)(app.scr_hensu[ofs + 3] & 0xff);
				break;
				
			case 4:
				ret = (sbyte)((app.scr_hensu[ofs + 4] >> 8) & 0xff);
				break;
				
			case 8:
				ret = (sbyte)(app.scr_hensu[ofs + 4] & 0xff);
				break;
				
			case 5:
				ret = (sbyte)((app.scr_hensu[ofs + 5] >> 8) & 0xff);
				break;
				
			case 9:
				ret = (sbyte)(app.scr_hensu[ofs + 5] & 0xff);
				break;
			
			case 10:
				ret = (sbyte)((app.scr_hensu[ofs + 6] >> 8) & 0xff);
				break;
				
			case 11:
				ret = (sbyte)(app.scr_hensu[ofs + 6] & 0xff);
				break;
				
			case 12:
				ret = (sbyte)((app.scr_hensu[ofs + 7] >> 8) & 0xff);
				break;
				
			case 13:
				ret = (sbyte)(app.scr_hensu[ofs + 7] & 0xff);
				break;
			
		}
	}
	
	return ret;
}

/// <summary>
/// Each case rewrites only its own field and keeps the other half of the short. Field 1 keeps the
/// top 4 bits, so writing 5000 stores 5000 &amp; 0xfff = 904; field 14 stores the low 4 bits of
/// value and keeps the low 12.
/// </summary>
void set_wep_param(GameLib app, int param_idx, int mode, int value)
{
	int ofs;
	int tmp;
	

	ofs = param_idx - 1;
	if (ofs >= 0)
	{
		ofs = 1890 + ofs * 8;
		switch (mode)
		{
			case 0:
				app.scr_hensu[ofs] = (short)value;
				break;
				
			case 1:
				app.scr_hensu[ofs + 1] = (short)((value & 0xfff) | (app.scr_hensu[ofs + 1] & 0xf000));
				break;
			case 14:
				app.scr_hensu[ofs + 1] = (short)(((value & 0x0f) << KEY_DIR_SC_UP) | (app.scr_hensu[ofs + 1] & 0xfff));
				break;
				
			case 2:
				tmp = (sbyte)(app.scr_hensu[ofs + 2] & 0xff);
				app.scr_hensu[ofs + 2] = (short)(((sbyte)value & 0xff) << 8 | (tmp & 0xff));
				break;
				
			case 6:
				tmp = (sbyte)((app.scr_hensu[ofs + 2] >> 8) & 0xff);
				app.scr_hensu[ofs + 2] = (short)((tmp & 0xff) << 8 | ((sbyte)value & 0xff));
				break;
				
			case 3:
				tmp = (sbyte)(app.scr_hensu[ofs + 3] & 0xff);
				app.scr_hensu[ofs + 3] = (short)(((sbyte)value & 0xff) << 8 | (tmp & 0xff));
				break;
				
			case 7:
				tmp = (sbyte)((app.scr_hensu[ofs + 3] >> 8 & 0xff));
				app.scr_hensu[ofs + 3] = (short)((tmp & 0xff) << 8 | ((sbyte)value & 0xff));
				break;
				
			case 4:
				tmp = (sbyte)(app.scr_hensu[ofs + 4] & 0xff);
				app.scr_hensu[ofs + 4] = (short)(((sbyte)value & 0xff) << 8 | (tmp & 0xff));
				break;
				
			case 8:
				tmp = (sbyte)((app.scr_hensu[ofs + 4] >> 8) & 0xff);
				app.scr_hensu[ofs + 4] = (short)((tmp & 0xff) << 8 | ((sbyte)value & 0xff));
				break;
				
			case 5:
				tmp = (sbyte)(app.scr_hensu[ofs + 5] & 0xff);
				app.scr_hensu[ofs + 5] = (short)(((sbyte)value & 0xff) << 8 | (tmp & 0xff));
				break;
				
			case 9:
				tmp = (sbyte)((app.scr_hensu[ofs + 5] >> 8) & 0xff);
				app.scr_hensu[ofs + 5] = (short)((tmp & 0xff) << 8 | ((sbyte)value & 0xff));
				break;
			
			case 10:
				tmp = (sbyte)(app.scr_hensu[ofs + 6] & 0xff);
				app.scr_hensu[ofs + 6] = (short)(((sbyte)value & 0xff) << 8 | (tmp & 0xff));
				break;
				
			case 11:
				tmp = (sbyte)((app.scr_hensu[ofs + 6] >> 8) & 0xff);
				app.scr_hensu[ofs + 6] = (short)((tmp & 0xff) << 8 | ((sbyte)value & 0xff));
				break;
				
			case 12:
				tmp = (sbyte)(app.scr_hensu[ofs + 7] & 0xff);
				app.scr_hensu[ofs + 7] = (short)(((sbyte)value & 0xff) << 8 | (tmp & 0xff));
				break;
				
			case 13:
				tmp = (sbyte)((app.scr_hensu[ofs + 7] >> 8) & 0xff);
				app.scr_hensu[ofs + 7] = (short)((tmp & 0xff) << 8 | ((sbyte)value & 0xff));
				break;
			
		}
	}
}

/// <summary>
/// Mode 0 returns base strength plus upgrade level plus the four per-character bonuses. Mode 1
/// returns the base only, and mode 2 the level only. For weapon 101 (base 20) at level 3, these
/// give 23 plus bonuses, 20, and 3.
/// </summary>
int get_equ_wep_atk(GameLib app,int chr , int mode)
{
	int wep_idx;
	int ret = 0;
	
	// A character without an item in 100-219 gets no weapon strength, so mode 0 returns just the
	// four bonuses and the other modes return 0.
	wep_idx = app.scr_hensu[514 + chr];
	if (wep_idx >= 100 && wep_idx < 220)
	{
		if (mode != 2)
		{
			ret += wep_str_tbl[wep_idx - 100];
		}
		// Without a record, mode 2 returns 0 and the other modes add no level.
		if (app.scr_hensu[1734 + chr] > 0 && mode != 1)
		{
			int atk_lv;
			
			atk_lv = get_wep_param(app, app.scr_hensu[1734 + chr], 1);
			if (mode == 2)
			{
				ret = atk_lv;
			}
			else
			{
				ret += atk_lv;
			}
		}
	}
	
	if (mode == 0)
	{
		ret += app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[936 + chr] + app.scr_hensu[968 + chr];
	}
	
	return ret;
}

/// <summary>
/// Same as the three-argument form, but add_lv is added to the stored level first: mode 2 with
/// level 3 and add_lv 1 returns 4.
/// </summary>
int get_equ_wep_atk(GameLib app,int chr , int mode, int add_lv)
{
	int wep_idx;
	int ret = 0;
	
	wep_idx = app.scr_hensu[514 + chr];
	if (wep_idx >= 100 && wep_idx < 220)
	{
		if (mode != 2)
		{
			ret += wep_str_tbl[wep_idx - 100];
		}
		if (app.scr_hensu[1734 + chr] > 0 && mode != 1)
		{
			int atk_lv;
			
			atk_lv = get_wep_param(app, app.scr_hensu[1734 + chr], 1);
			atk_lv += add_lv;
			if (mode == 2)
			{
				ret = atk_lv;
			}
			else
			{
				ret += atk_lv;
			}
		}
	}
	
	if (mode == 0)
	{
		ret += app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[936 + chr] + app.scr_hensu[968 + chr];
	}
	return ret;
}

/// <summary>
/// Strength of any weapon and record pair, as get_equ_wep_atk computes it but without the character
/// bonuses, since no character is given; a weapon outside 100-219 returns 0.
/// </summary>
int get_wep_atk(GameLib app, int wep, int param, int mode, int add_lv)
{
	int ret = 0;
	if (wep >= 100 && wep < 220)
	{
		if (mode != 2)
		{
			ret += wep_str_tbl[wep - 100];
		}
		if (param > 0 && mode != 1)
		{
			int atk_lv;
			
			atk_lv = get_wep_param(app, param, 1);
			atk_lv += add_lv;
			if (mode == 2)
			{
				ret = atk_lv;
			}
			else
			{
				ret += atk_lv;
			}
		}
	}
	
	return ret;
}

/// <summary>
/// Resolves list_idx to a weapon and record as the name functions do and returns get_wep_atk with
/// no added level; mode 0 here is base plus level only.
/// </summary>
int get_have_wep_atk(GameLib app, int list_idx , int mode)
{
	int wep_idx , param_idx;
	int ret = 0;

	if (list_idx >= 150)
	{
		wep_idx = app.scr_hensu[514 + (list_idx - 150)];
		param_idx = app.scr_hensu[1734 + (list_idx - 150)];
	}
	else
	{
		wep_idx = (short)(app.scr_hensu[1740 + list_idx] & 0xff) + 100;
		param_idx = (short)(app.scr_hensu[1740 + list_idx] >> 8) & 0xff;
	}
	
	ret = get_wep_atk(app, wep_idx, param_idx, mode , 0);
	
	return ret;
}






}
