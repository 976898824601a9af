/*
 * Interprets parts of a field script: it parses numeric command arguments, randomises script flags
 * and variables, routes sound requests, draws message text, and builds or removes field
 * characters, treasure boxes and warps from make-data read through get_byte_code. char_make_ctrl
 * drives the building. It walks the makFlgIdx slots, then, when eveChrCnt is positive, calls
 * worp_make_ctrl, sub_mst_make_ctrl and sub_obj_make_ctrl, and calls tbox_chr_make while
 * gchr_tbox_flg is 0. The static box tables filled by tbox_chr_make are read back by
 * char_make_ctrl and tbox_ptn_chk3d. Scr_event_go_chk starts a script event. Scr_lock_chk reports
 * whether script or message activity blocks the player, and resets route and touch state when it
 * does.
 */
using System;

using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// When nonzero, Scr_lock_chk consumes it on the next unlocked frame, clearing it and setting
	/// sys_msg_key_wait to 10.
	/// </summary>
	public int sys_msg_key_wait_req;

	/// <summary>
	/// Cleared by Scr_lock_chk when the script locks, when scr_flg[37] is set, or when a menu is
	/// open.
	/// </summary>
	private int route_move;

	/// <summary>
	/// Total count of item ids written to itemNumTbxTbl by tbox_chr_make over both passes;
	/// char_make_ctrl adds it to makFlgCnt to get the first free character slot.
	/// </summary>
	public static int itemNumTbxTblMax;

	/// <summary>
	/// Count of first-pass boxes only; tbox_ptn_chk3d walks exactly this many objects after
	/// makFlgCnt.
	/// </summary>
	public static int itemNumTbxTblMaxOnlyTBX;

	public const int KEY_DIR_SC_UP = 12;

	public const int KEY_DIR_SC_DN = 13;

	/// <summary>
	/// KEY_DIR_1 to KEY_DIR_31 run consecutively from 15 to 45, so KEY_DIR_n equals n + 14; for
	/// example, KEY_DIR_8 is 22.
	/// </summary>
	public const int KEY_DIR_1 = 15;

	public const int KEY_DIR_2 = 16;

	public const int KEY_DIR_3 = 17;

	public const int KEY_DIR_4 = 18;

	public const int KEY_DIR_5 = 19;

	public const int KEY_DIR_6 = 20;

	public const int KEY_DIR_7 = 21;

	public const int KEY_DIR_8 = 22;

	public const int KEY_DIR_9 = 23;

	public const int KEY_DIR_10 = 24;

	public const int KEY_DIR_11 = 25;

	public const int KEY_DIR_12 = 26;

	public const int KEY_DIR_13 = 27;

	public const int KEY_DIR_14 = 28;

	public const int KEY_DIR_15 = 29;

	public const int KEY_DIR_16 = 30;

	public const int KEY_DIR_17 = 31;

	public const int KEY_DIR_18 = 32;

	public const int KEY_DIR_19 = 33;

	public const int KEY_DIR_20 = 34;

	public const int KEY_DIR_21 = 35;

	public const int KEY_DIR_22 = 36;

	public const int KEY_DIR_23 = 37;

	public const int KEY_DIR_24 = 38;

	public const int KEY_DIR_25 = 39;

	public const int KEY_DIR_26 = 40;

	public const int KEY_DIR_27 = 41;

	public const int KEY_DIR_28 = 42;

	public const int KEY_DIR_29 = 43;

	public const int KEY_DIR_30 = 44;

	public const int KEY_DIR_31 = 45;

	public const int KEY_DIR_MENU = 46;

	public const int KEY_DIR_ASTER = 47;

	public const int KEY_DIR_SHARP = 48;

	public const int KEY_DIR_MOVE = 49;

	public const int KEY_DIR_ANA_ALL = 50;

	public const int KEY_DIR_ANA_ALL2 = 51;

	public const int KEY_DIR_ANA_ALL3 = 52;

	public const int KEY_DIR_ANA_ALL4 = 53;

	public const int KEY_SENSOR_INIT = 54;

	public const int KEY_DIR_ALL = 55;

	/// <summary>
	/// One past KEY_DIR_ALL, so it can size arrays indexed by these key numbers.
	/// </summary>
	public const int KEY_DIR_MAX = 56;

	public const int USER_KEY_BUTTON_MAX = 64;

	public const int KEY_ALL_WORK_IDX = 120;

	/// <summary>
	/// The four SYS_KEY_BUTTON values are 1, 2, 3 and 4 times 256, so they sit above any key index
	/// below 256.
	/// </summary>
	public const int SYS_KEY_BUTTON_ON = 256;

	public const int SYS_KEY_BUTTON_OFF = 512;

	public const int SYS_KEY_BUTTON_MOVE = 768;

	public const int SYS_KEY_BUTTON_MOVE_END = 1024;

	public const long DEF_KEY_MOVE = 201L;

	/// <summary>
	/// Each _KEY_DIR_X mask that has a matching int KEY_DIR_X equals 1L &lt;&lt; KEY_DIR_X. For
	/// example, _KEY_DIR_4 is 2^18 for index 18 and _KEY_DIR_ANA_ALL3 is 2^52 for index 52. Indices
	/// above 31 are why these masks are long.
	/// </summary>
	public const long _KEY_DIR_SOFT1 = 256L;

	public const long _KEY_DIR_SELECT = 1024L;

	public const long _KEY_DIR_SC_UP = 4096L;

	public const long _KEY_DIR_SC_DN = 8192L;

	public const long _KEY_DIR_4 = 262144L;

	public const long _KEY_DIR_6 = 1048576L;

	public const long _KEY_DIR_7 = 2097152L;

	public const long _KEY_DIR_8 = 4194304L;

	public const long _KEY_DIR_9 = 8388608L;

	public const long _KEY_DIR_14 = 268435456L;

	public const long _KEY_DIR_15 = 536870912L;

	public const long _KEY_DIR_16 = 1073741824L;

	public const long _KEY_DIR_20 = 17179869184L;

	public const long _KEY_DIR_21 = 34359738368L;

	public const long _KEY_DIR_22 = 68719476736L;

	public const long _KEY_DIR_23 = 137438953472L;

	public const long _KEY_DIR_ANA_ALL3 = 4503599627370496L;

	public const int SYS_TOUCH_MAX = 32;

	public const int TOUCH_CTRL_MAX = 3;

	public const int E_DIR_4DIR = 607;

	public const int E_DIR_8DIR = 417;

	public const int FLDMEN_CHR_SEL = 498;

	public const int FLDMEN_STATUS = 499;

	public const int FLDMEN_SECULE = 500;

	public const int FLDMEN_ITEM = 501;

	public const int FLDMEN_STORE = 502;

	public const int FLDMEN_SKILL = 503;

	public const int FLDMEN_DEVICE = 504;

	public const int FLDMEN_SYSTEM = 505;

	public const int FLDMEN_HIRE = 506;

	public const int FLDMEN_TERA = 507;

	public const int FLDMEN_AIDMIN = 508;

	public const int FLDMEN_PHOTO = 509;

	public const int JIZOKU_QUEST1 = 491;

	public const int JIZOKU_QUEST2 = 492;

	public const int JIZOKU_QUEST3 = 493;

	public const int JIZOKU_QUEST4 = 494;

	public const int AREA_ID_BADA_SHINDEN1 = 77;

	public const int AREA_ID_BADA_SHINDEN2 = 78;

	public const int AREA_ID_BADA_SHINSENJOU = 79;

	public const int AREA_ID_BADA_DAIGANSENKEI = 80;

	public const int AREA_ID_BADA_SENJOU = 81;

	public const int AREA_ID_BADA_ISHIBASHIDO = 82;

	public const int MAP_ZOOM_LIMIT_SAFE_ID = 64;

	/// <summary>
	/// Set to 10 by Scr_lock_chk when sys_msg_key_wait_req is pending and nothing locks the script.
	/// </summary>
	public int sys_msg_key_wait;

	/// <summary>
	/// Last key position. Scr_lock_chk zeroes it together with the touch state below.
	/// </summary>
	private static int old_last_key_pos_on_x;

	private static int old_last_key_pos_on_y;







	/// <summary>
	/// Gate for tbox_chr_make. char_make_ctrl builds boxes only while this is 0 and sets it to 1
	/// before building.
	/// </summary>
	private static int gchr_tbox_flg;

	/// <summary>
	/// Holds the item id of the box being built, set just before each gchr_Chara call in
	/// tbox_chr_make.
	/// </summary>
	private static int tbox_item;

	/// <summary>
	/// Item id of each treasure box made for the current map, in creation order: first-pass boxes,
	/// then second-pass boxes.
	/// </summary>
	public static int[] itemNumTbxTbl = new int[USER_KEY_BUTTON_MAX];

	/// <summary>
	/// Touch state. Scr_lock_chk zeroes this and the following touch fields whenever the script
	/// locks or a menu is open.
	/// </summary>
	private static int sys_ana_touch_on_flg;

	private static int sys_ana_touch_on_time;

	private static int sys_ana_touch_set_flg;

	private static int sys_ana_touch_set_x;

	private static int sys_ana_touch_set_y;

	// gimmick sound tracks: track n plays sound n (snd_req_sub numbers, 10-33 in use)
	public static int[] gim_se_tbl = new int[]{
		0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16,
		17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33,
	};

	/// <summary>
	/// Looks up the map area at the player's position (map_stop_area_chk) for map scr_hensu[299].
	/// It returns true only when the second value map_space_get writes back is 0. All four out
	/// values start at 0.
	/// </summary>
	private bool isCheckViewLine()
	{
		gameSystem.GameLib gameLib = gameLibWork;
		bool result = false;
		int loop = 0;
		int space1;
		int space2;
		int space3;
		int space4;
		space4 = (space3 = (space2 = (space1 = loop)));
		map_space_get((int)gameLib.scr_hensu[299], map_stop_area_chk(gameLib, gameLib.gchr_x[gameLib.plyIdx], gameLib.gchr_y[gameLib.plyIdx], 0), ref space1, ref space2, ref space3, ref space4);
		if (space2 == 0)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Writes a random value to scr_flg[ridx] when typ is 0 (ridx below 7000), otherwise to
	/// scr_hensu[ridx] (ridx below 26409). An index out of range leaves everything untouched.
	/// </summary>
	private void flg_hen_rnd_set(gameSystem.GameLib app, int typ, int ridx, int rmax, int rnot)
	{
		int outOfRange = 0;
		if (typ == 0)
		{
			if (ridx < 0 || ridx >= 7000)
			{
				outOfRange = 1;
			}
		}
		else if (ridx < 0 || ridx >= 26409)
		{
			outOfRange = 1;
		}
		if (outOfRange == 0)
		{
			// A zero or negative range is raised to 1, which keeps the modulo from dividing by
			// zero.
			if (rmax <= 0)
			{
				rmax = 1;
			}
			// rnot of -2 means "avoid the current value". For example, with rmax 3 and a stored 1,
			// the result is 0 or 2.
			if (rnot == -2)
			{
				if (typ == 0)
				{
					rnot = (int)(app.scr_flg[ridx] & 255);
				}
				else
				{
					rnot = (int)(app.scr_hensu[ridx] & 65535);
				}
			}
			// With rmax 1, srnd % 1 can only be 0, so excluding 0 would loop forever. rnot becomes
			// -1, which no draw can equal.
			if (rmax == 1 && rnot == 0)
			{
				rnot = -1;
			}
			int value;
			// Redraws until the value differs from rnot. An rnot at or above rmax never matches,
			// so the first draw stands.
			do
			{
				value = srnd(app) % rmax;
			}
			while (value == rnot);
			if (typ == 0)
			{
				app.scr_flg[ridx] = (sbyte)value;
			}
			else
			{
				app.scr_hensu[ridx] = (short)value;
			}
		}
	}

	/// <summary>
	/// Static entry that maps track through gim_se_tbl and plays it on the shared game_system
	/// instance with mode 1, the same mode scr_snd_req uses for track 1. A track outside the table
	/// throws.
	/// </summary>
	public static void PlaySound(int track)
	{
		gameSystem.GameLib gameLibWork = Glb.Wk.game_system.gameLibWork;
		track = gameSystem.gim_se_tbl[track];
		Glb.Wk.game_system.snd_req_sub(gameLibWork, track, 1);
	}

	/// <summary>
	/// Track 0 controls BGM: num 99 saves the playing bgm_no into bk_bgm and stops it, 98 replays
	/// the saved one, and any other num plays that BGM. Track 1 requests a sound with mode 1, and
	/// every other track uses mode 3.
	/// </summary>
	private void scr_snd_req(gameSystem.GameLib app, int track, int num)
	{
		if (track == 0)
		{
			if (num == 99)
			{
				app.bk_bgm = this.shared_data.bgm_no;
				this.bgm_stop(app);
			}
			else if (num == 98)
			{
				this.bgm_req(app, app.bk_bgm, 0, 0, 1);
			}
			else
			{
				this.bgm_req(app, num, 0, 0, 1);
				// In game phase 10, a direct BGM request also sets scr_hensu[259] to 99.
				if (app.gamPha == 10)
				{
					app.scr_hensu[259] = 99;
				}
			}
		}
		else if (track == 1)
		{
			this.snd_req_sub(app, num, 1);
		}
		else
		{
			this.snd_req_sub(app, num, 3);
		}
	}

	/// <summary>
	/// Acts only on variable 289. A pending range in scr_hensu[257] is drawn once: for example, 257
	/// = 6 stores srnd() % 6 into 289, then 257 is cleared so later calls leave 289 alone.
	/// </summary>
	private void hen_calc_chk(gameSystem.GameLib app, int idx)
	{
		if (idx != 289)
		{
			return;
		}
		if (app.scr_hensu[257] != 0)
		{
			app.scr_hensu[289] = (short)((int)(this.srnd(app) % (int)app.scr_hensu[257]));
			app.scr_hensu[257] = 0;
		}
	}

	/// <summary>
	/// Splits a command such as "SE=10,3;" with end ",;". Text before the first '=' goes to
	/// msg_cmd_str ("SE"). Each number ended by a char of end is appended to msg_num (10, then 3),
	/// with str_end_cod ';' and str_num_idx just past it. A ',' continues, any other terminator
	/// returns, and a second '=' stops parsing.
	/// </summary>
	private void msg_cmd_get(gameSystem.GameLib app, string str, int idx, string end)
	{
		// With no '=', start never moves, so the first number is read from idx.
		int start = idx;
		app.str_end_cod = '\0';
		app.msg_num_cnt = 0;
		char cmdFound = '\0';
		int length = str.Length;
		string text = str;
		for (; idx < length; idx++)
		{
			char c = text[idx];
			if (c == '=')
			{
				if (cmdFound == '\0')
				{
					app.msg_cmd_str = str.Substring(start, idx - start);
					start = idx + 1;
					cmdFound = '\u0001';
				}
				else
				{
					return;
				}
			}
			int endLength = end.Length;
			for (int i = 0; i < endLength; i++)
			{
				if (c == end[i])
				{
					string prefix = str.Substring(start, 2);
					int value;
					// "0x" numbers are summed digit by digit over the whole run. The leading '0'
					// and 'x' add zeros, so "0x1F" gives 31, and characters that are not hex
					// digits count as 0.
					if (prefix == "0x")
					{
						value = 0;
						for (int j = start; j < idx; j++)
						{
							char digitChar = text[j];
							int digit = 0;
							if (digitChar >= '0' && digitChar <= '9')
							{
								digit = (int)(digitChar - '0');
							}
							else if (digitChar >= 'A' && digitChar <= 'F')
							{
								digit = (int)(digitChar - 'A') + 10;
							}
							else if (digitChar >= 'a' && digitChar <= 'f')
							{
								digit = (int)(digitChar - 'a') + 10;
							}
							value *= 16;
							value += digit;
						}
					}
					else
					{
						try
						{
							value = int.Parse(str.Substring(start, idx - start));
						}
						catch (Exception)
						{
							// A decimal run that int.Parse rejects is stored as 0.
							value = 0;
						}
					}
					app.str_num_idx = idx + 1;
					app.str_end_cod = c;
					app.msg_num[app.msg_num_cnt] = value;
					app.msg_num_cnt++;
					if (c == ',')
					{
						start = idx + 1;
					}
					else
					{
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Reads one number from str at idx up to a char in end. It skips an optional '+', and a
	/// leading apostrophe or "0x" selects base 16. It returns the integer part, sets str_num_idx
	/// past the terminator and str_end_cod to it, and returns def_ret if no terminator is found.
	/// </summary>
	private int str_num_get(gameSystem.GameLib app, string str, int idx, string end, int def_ret = 0)
	{
		int length = str.Length;
		int endLength = end.Length;
		if (idx < length && str[idx] == '+')
		{
			idx++;
		}
		int start = idx;
		app.str_end_cod = '\0';
		int intPart = 0;
		app.str_num_dec = 0;
		app.str_num_car = 10;
		if (idx < length && str[idx] == '\'')
		{
			app.str_num_car = 16;
			idx++;
		}
		string text = str;
		while (idx < length)
		{
			char c = text[idx];
			for (int i = 0; i < endLength; i++)
			{
				// A '.' is treated like a terminator. The value so far becomes intPart and
				// scanning restarts after it, with str_num_dec as a marker.
				if (c == end[i] || c == '.')
				{
					string prefix = str.Substring(start, 2);
					int value;
					if (prefix == "0x" || app.str_num_car == 16)
					{
						app.str_num_car = 16;
						value = 0;
						for (int j = start; j < idx; j++)
						{
							char digitChar = text[j];
							int digit = 0;
							if (digitChar >= '0' && digitChar <= '9')
							{
								digit = (int)(digitChar - '0');
							}
							else if (digitChar >= 'A' && digitChar <= 'F')
							{
								digit = (int)(digitChar - 'A') + 10;
							}
							else if (digitChar >= 'a' && digitChar <= 'f')
							{
								digit = (int)(digitChar - 'a') + 10;
							}
							value *= 16;
							value += digit;
						}
					}
					else
					{
						try
						{
							value = int.Parse(str.Substring(start, idx - start));
						}
						catch (Exception)
						{
							// A decimal run that int.Parse rejects yields def_ret instead of
							// throwing.
							value = def_ret;
						}
					}
					if (c == '.')
					{
						intPart = value;
						start = idx + 1;
						app.str_num_dec = 1;
					}
					else
					{
						// A fraction is returned split: str_num_dec holds its digits as an integer
						// and str_num_car becomes base^(digit count). For example, "1.25," returns
						// 1 with str_num_dec 25 and str_num_car 100.
						if (app.str_num_dec != 0)
						{
							app.str_num_dec = value;
							value = intPart;
							int scale = app.str_num_car;
							for (int j = start + 1; j < idx; j++)
							{
								scale *= app.str_num_car;
							}
							app.str_num_car = scale;
						}
						app.str_num_idx = idx + 1;
						app.str_end_cod = c;
						return value;
					}
					break;
				}
			}
			idx++;
		}
		return def_ret;
	}

	/// <summary>
	/// Draws one piece of message text, and does nothing while scr_msg_wait is 4 or 8. Outside shop
	/// messages and wait mode 2, it also keeps the running message log.
	/// </summary>
	private void code_string_draw(gameSystem.GameLib app, string str, int x, int y, int col, int cen, int bold)
	{
		int drawFlags = 4;
		if (app.scr_msg_wait == 4 || app.scr_msg_wait == 8)
		{
			return;
		}
		if (app.scr_msg_shop_msg_flg == 0 && app.scr_msg_wait != 2 && (int)app.scr_keep_msg_idx2 < app.now_scr_msg.Length)
		{
			// Text is appended to now_scr_msg only once the line count has caught up with the
			// stored log, so text already logged at that position is not added twice; the count
			// advances either way.
			if (app.scr_keep_msg_line[(int)app.scr_keep_msg_idx2] >= app.now_scr_msg[(int)app.scr_keep_msg_idx2].Length)
			{
				string[] messages = app.now_scr_msg;
				short msgIdx = app.scr_keep_msg_idx2;
				messages[(int)msgIdx] = messages[(int)msgIdx] + str;
			}
			app.scr_keep_msg_line[(int)app.scr_keep_msg_idx2] += str.Length;
		}
		// A voice request turns default colour 0 into colour 15.
		if (app.scr_voice_req_flg != 0 && col == 0)
		{
			col = 15;
		}
		if (app.scr_msg_wait == 2 && col == 0)
		{
			__setColor(app, 2892051);
		}
		else
		{
			// A colour index outside col_tbl falls back to col_tbl[0] via the catch.
			try
			{
				__setColor(app, this.col_tbl[col]);
			}
			catch (Exception)
			{
				__setColor(app, this.col_tbl[0]);
			}
		}
		// bold 0 draws plain text. bold 2 to 6 draw outlined text with flags 4, or 8 for bold 2,
		// with 2 and 5 forcing one text colour. bold 7 uses flags 8, and any other value uses 2.
		// Centering always adds bit 1, giving 9 and 3 for the last two.
		if (bold == 0)
		{
			if (cen != 0)
			{
				drawStringCenter(str, x, y);
			}
			else
			{
				_drawString(str, x, y);
			}
		}
		else if (bold == 2 || bold == 3 || bold == 4 || bold == 5 || bold == 6)
		{
			if (bold == 2)
			{
				__setColor(app, 16776960);
				setShadowColor(app, 0);
				drawFlags = 8;
			}
			else if (bold == 5)
			{
				__setColor(app, 16776960);
			}
			if (bold == 3)
			{
				setHutiColor(app, 0);
			}
			else if (bold == 4 || bold == 5 || bold == 6)
			{
				setHutiColor(app, 0);
			}
			else
			{
				setHutiColor(app, 16738052);
			}
			if (cen != 0)
			{
				drawString_sub(app, str, x, y, drawFlags | 1);
			}
			else
			{
				drawString_sub(app, str, x, y, drawFlags);
			}
		}
		else if (bold == 7)
		{
			setHutiColor(app, 0);
			if (cen != 0)
			{
				drawString_sub(app, str, x, y, 9);
			}
			else
			{
				drawString_sub(app, str, x, y, 8);
			}
		}
		else if (cen != 0)
		{
			drawString_sub(app, str, x, y, 3);
		}
		else
		{
			drawString_sub(app, str, x, y, 2);
		}
	}

	/// <summary>
	/// Syncs the event characters with the make table. Slot i is built when its make index becomes
	/// nonzero and torn down when it returns to 0. eveChrCnt first points past the event slots and
	/// the boxes counted so far.
	/// </summary>
	private void char_make_ctrl(gameSystem.GameLib app)
	{
		app.eveChrCnt = (short)(app.makFlgCnt + gameSystem.itemNumTbxTblMax);
		int i = 0;
		while (i < app.makFlgCnt)
		{
			int makIdx = app.makFlgIdx[i];
			short chrIdx = (short)i;
			if ((app.gchr_flg[(int)chrIdx] & 1) != 0)
			{
				// Removal clears the flag, frees the hit attribute at the old position, requests a
				// map redraw, updates the mini map for type 12, frees move-type-5 state and
				// deletes the 3D object.
				if (makIdx == 0 && i < app.makFlgCnt)
				{
					app.gchr_flg[(int)chrIdx] = 0;
					set_hit_atr(app, app.gchr_old_x[(int)chrIdx], app.gchr_old_y[(int)chrIdx], app.gchr_atr_size_x[(int)chrIdx], app.gchr_atr_size_y[(int)chrIdx], false);
					app.map_rewrite_flg = 1;
					if (app.gchr_char_type[(int)chrIdx] == 12)
					{
						mini_map_point_set(app, app.gchr_x[(int)chrIdx], app.gchr_y[(int)chrIdx], app.gchr_atr_size_x[(int)chrIdx], app.gchr_atr_size_y[(int)chrIdx], 1);
					}
					if (app.gchr_move_type[(int)chrIdx] == 5)
					{
						kotei_flo_free(app, chrIdx);
					}
					Project3D.FieldManager.DeleteObject(chrIdx);
				}
			}
			else if (makIdx != 0)
			{
				// Byte +3 packs two 4-bit values: for example, 0x35 gives 3 from the high nibble
				// and 5 from the low.
				sbyte attrByte = (sbyte)get_byte_code(app, makIdx + 3);
				this.gchr_Chara(app, i, (short)get_byte_code(app, makIdx + 4), (short)get_byte_code(app, makIdx + 5), (sbyte)get_byte_code(app, makIdx + 1), (sbyte)get_byte_code(app, makIdx + 2), (sbyte)(attrByte >> 4 & 15), (sbyte)(attrByte & 15), (short)get_byte_code(app, makIdx + 6), (short)get_byte_code(app, makIdx + 7), (short)get_byte_code(app, makIdx + 8), (short)get_byte_code(app, makIdx + 9), (short)get_byte_code(app, makIdx + 10), (sbyte)get_byte_code(app, makIdx + 11), (sbyte)get_byte_code(app, makIdx + 12), (sbyte)get_byte_code(app, makIdx + 14), (short)get_byte_code(app, makIdx + 13), (sbyte)get_byte_code(app, makIdx + 15));
			}
			i++;
		}
		// Warps, sub-monsters and sub-objects are synced only when some event or box slot exists.
		// Boxes are built through the gchr_tbox_flg gate.
		if (app.eveChrCnt > 0)
		{
			this.worp_make_ctrl(app);
			this.sub_mst_make_ctrl(app);
			this.sub_obj_make_ctrl(app);
			if (gameSystem.gchr_tbox_flg == 0)
			{
				gameSystem.gchr_tbox_flg = 1;
				this.tbox_chr_make(app);
			}
		}
		// con_mst_flg is a one-shot request, cleared at the end of every call: 1 pops all enemies,
		// and 2 loads enemy data when the map has enemies.
		if (app.con_mst_flg == 1)
		{
			this.emy_all_pop(app);
		}
		else if (app.con_mst_flg == 2 && app.map_emy_flg != 0)
		{
			this.emy_data_load(app);
		}
		app.con_mst_flg = 0;
	}

	/// <summary>
	/// Scans tbox_data as 15-value records ended by -1 or the array end. The first pass matches
	/// records for map scr_hensu[299] and the second for that map + 100. Matches take consecutive
	/// character slots from eveChrCnt, and their item ids go to itemNumTbxTbl.
	/// </summary>
	private void tbox_chr_make(gameSystem.GameLib app)
	{
		int count = 0;
		int mapNo = app.scr_hensu[299];
		int entryNo = 0;
		for (int pass = 0; pass < 2; pass++)
		{
			int pos = 0;
			if (pass != 0)
			{
				mapNo += 100;
			}
			// entryNo counts every record visited, matched or not, and carries over into the
			// second pass.
			for (; pos < this.tbox_data.Length && this.tbox_data[pos] != -1; pos += 15)
			{
				int tboxMap = (int)this.tbox_data[pos];
				int posX = (int)this.tbox_data[pos + 1];
				int posY = (int)this.tbox_data[pos + 2];
				int tboxParam = (int)this.tbox_data[pos + 3];
				int itemId = (int)this.tbox_data[pos + 4];
				int tboxAttr = (int)this.tbox_data[pos + 6];
				if (mapNo == tboxMap)
				{
					int chrIdx = (int)app.eveChrCnt;
					if (pass == 0)
					{
						gameSystem.itemNumTbxTbl[count] = itemId;
						// tboxIdx keeps the first slot used by a box, set only while it is still
						// -1.
						if (app.tboxIdx == -1)
						{
							app.tboxIdx = app.eveChrCnt;
						}
						sbyte imageNo = 51;
						gameSystem.ItemTbxPicChangeTbl picChange = getClassItemTbxPicChangeTbl(app, app.eveChrCnt, 0);
						if (picChange != null)
						{
							imageNo = (sbyte)picChange.picCl;
						}
						gameSystem.tbox_item = itemId;
						this.gchr_Chara(app, (int)app.eveChrCnt, (short)posX, (short)posY, imageNo, 3, 8, 1, (short)entryNo, 0, (short)tboxAttr, 0, 0, 0, 0, 0, 0, 0);
						count++;
						gameSystem.itemNumTbxTblMaxOnlyTBX = count;
						gameSystem.itemNumTbxTblMax = count;
						if (picChange != null)
						{
							// count - 1 is this box's position in itemNumTbxTbl. An opened box
							// shows the open picture, a closed one the closed picture.
							if (tbox_open_chk(app, (int)app.scr_hensu[299], count - 1) != 0)
							{
								app.gchr_image_num[chrIdx] = (sbyte)picChange.picOp;
								this.tbx_open_set(app, chrIdx, 1);
							}
							else
							{
								app.gchr_image_num[chrIdx] = (sbyte)picChange.picCl;
							}
						}
						app.eveChrCnt++;
					}
					else
					{
						gameSystem.itemNumTbxTbl[count] = itemId;
						// A second-pass box gets a character only when not yet opened, but still
						// takes a slot and a count, so later boxes keep their numbering.
						if (tbox_open_chk(app, (int)app.scr_hensu[299], count) == 0)
						{
							gameSystem.tbox_item = itemId;
							this.gchr_Chara(app, (int)app.eveChrCnt, (short)posX, (short)posY, 51, 3, 5, 1, (short)entryNo, 0, (short)tboxAttr, (short)tboxParam, 0, 0, 0, 0, 0, 0);
						}
						getClassItemTbxPicChangeTbl(app, count, -1);
						count++;
						gameSystem.itemNumTbxTblMax = count;
						app.eveChrCnt++;
					}
				}
				entryNo++;
			}
		}
	}

	/// <summary>
	/// For each first-pass box n, treats object makFlgCnt + n as that box and snaps opened boxes to
	/// the "Open State" animation.
	/// </summary>
	private void tbox_ptn_chk3d(gameSystem.GameLib app)
	{
		int tboxNo = 0;
		int makFlgCnt = app.makFlgCnt;
		int endIdx = app.makFlgCnt + gameSystem.itemNumTbxTblMaxOnlyTBX;
		int i = makFlgCnt;
		while (i < endIdx)
		{
			if (tbox_open_chk(app, (int)app.scr_hensu[299], tboxNo) != 0)
			{
				Project3D.FieldManager.ObjectAnimeReset(i);
				Project3D.FieldManager.ObjectAnimeSet(i, "Open State", true);
			}
			i++;
			tboxNo++;
		}
	}

	/// <summary>
	/// Syncs script warps from makWorpIdx, then appends the map's own warps after them. Cell
	/// coordinates are scaled by 60.
	/// </summary>
	private void worp_make_ctrl(gameSystem.GameLib app)
	{
		app.worp_chr_cnt = app.makWorpCnt;
		int i = 0;
		while (i < app.worp_chr_cnt)
		{
			int makIdx = app.makWorpIdx[i];
			if (app.worp_flg[i] != 0)
			{
				// Removal clears the flag and mini-map mark, and requests a redraw only if the
				// warp had an image.
				if (makIdx == 0)
				{
					app.worp_flg[i] = 0;
					mini_map_point_set(app, app.worp_x[i], app.worp_y[i], app.worp_atr_size_x[i], app.worp_atr_size_y[i], 1);
					if (app.worp_image_num[i] != 0)
					{
						app.map_rewrite_flg = 1;
					}
				}
			}
			else if (makIdx != 0)
			{
				int cellX = get_byte_code(app, makIdx + 4);
				int cellY = get_byte_code(app, makIdx + 5);
				app.worp_flg[i] = 1;
				app.worp_x[i] = (short)(cellX * 60);
				app.worp_y[i] = (short)(cellY * 60);
				app.worp_image_num[i] = (sbyte)get_byte_code(app, makIdx + 1);
				app.worp_muki[i] = (sbyte)get_byte_code(app, makIdx + 2);
				app.worp_height[i] = (sbyte)((int)app.map_dat_height[cellX][cellY] & 15);
				// A size byte above 50 means (byte - 50) cells offset by half a cell. For example,
				// 52 gives width 120 and x + 30.
				if (get_byte_code(app, makIdx + 6) > 50)
				{
					app.worp_atr_size_x[i] = (short)((get_byte_code(app, makIdx + 6) - 50) * 60);
					app.worp_x[i] += 30;
				}
				else
				{
					app.worp_atr_size_x[i] = (short)(get_byte_code(app, makIdx + 6) * 60);
				}
				if (get_byte_code(app, makIdx + 7) > 50)
				{
					app.worp_atr_size_y[i] = (short)((get_byte_code(app, makIdx + 7) - 50) * 60);
					app.worp_y[i] += 30;
				}
				else
				{
					app.worp_atr_size_y[i] = (short)(get_byte_code(app, makIdx + 7) * 60);
				}
				// The destination offset is rounded down to a multiple of 15 and clamped at 0. For
				// example, byte 40 gives 30.
				int offsetX = get_byte_code(app, makIdx + 12) / 15 * 15;
				int offsetY = get_byte_code(app, makIdx + 13) / 15 * 15;
				if (offsetX < 0)
				{
					offsetX = 0;
				}
				if (offsetY < 0)
				{
					offsetY = 0;
				}
				app.worp_para[i][0] = get_byte_code(app, makIdx + 8) * 60 + offsetX;
				app.worp_para[i][1] = get_byte_code(app, makIdx + 9) * 60 + offsetY;
				app.worp_para[i][2] = (sbyte)get_byte_code(app, makIdx + 10);
				app.worp_para[i][3] = (sbyte)get_byte_code(app, makIdx + 11);
				// A fourth parameter of -49 limits the warp to three parameters.
				if (app.worp_para[i][3] == -49)
				{
					app.worp_para_cnt[i] = 3;
				}
				else
				{
					app.worp_para_cnt[i] = 4;
				}
				app.worp_map_name[i] = (sbyte)get_byte_code(app, makIdx + 14);
				app.worp_bit_num[i] = (sbyte)get_byte_code(app, makIdx + 15);
				if (app.worp_bit_num[i] != 0)
				{
					mini_map_point_set(app, app.worp_x[i], app.worp_y[i], app.worp_atr_size_x[i], app.worp_atr_size_y[i], 2);
				}
				app.worp_target_atr_size_x[i] = 60;
				app.worp_target_atr_size_y[i] = 60;
				app.worp_pos[i] = new Vector3((float)cellX, 2f, (float)cellY);
			}
			i++;
		}
		// Map warps are built once per map_worp_make_flg reset, with flag 8. Positions use
		// map_cel_size, while sizes use 60.
		if (app.map_worp_make_flg == 0)
		{
			int j = app.worp_chr_cnt;
			i = 0;
			while (i < app.map_worp_cnt)
			{
				app.worp_flg[j] = 8;
				app.worp_x[j] = (short)((app.map_worp[i][0] & 255) * app.map_cel_size);
				app.worp_y[j] = (short)((app.map_worp[i][1] & 255) * app.map_cel_size);
				app.worp_image_num[j] = 0;
				app.worp_muki[j] = app.map_worp[i][2];
				app.worp_height[j] = app.map_worp[i][5];
				app.worp_atr_size_x[j] = (short)(app.map_worp[i][3] * 60);
				app.worp_atr_size_y[j] = (short)(app.map_worp[i][4] * 60);
				// Centers the landing point in the target area. For example, a target of 3 cells
				// gives (3 - 1) * 60 / 2 = 60.
				int offsetX = (int)((app.map_worp[i][9] - 1) * 60 / 2);
				int offsetY = (int)((app.map_worp[i][10] - 1) * 60 / 2);
				if (offsetX < 0)
				{
					offsetX = 0;
				}
				if (offsetY < 0)
				{
					offsetY = 0;
				}
				app.worp_para[j][0] = (app.map_worp[i][6] & 255) * app.map_cel_size + offsetX;
				app.worp_para[j][1] = (app.map_worp[i][7] & 255) * app.map_cel_size + offsetY;
				app.worp_para[j][2] = app.map_worp[i][2];
				app.worp_para_cnt[j] = 3;
				app.worp_map_name[j] = 0;
				app.worp_bit_num[j] = 0;
				app.worp_target_atr_size_x[j] = (short)(app.map_worp[i][9] * 60);
				app.worp_target_atr_size_y[j] = (short)(app.map_worp[i][10] * 60);
				mini_map_point_set(app, app.worp_x[j], app.worp_y[j], app.worp_atr_size_x[j], app.worp_atr_size_y[j], 2);
				app.worp_pos[j] = new Vector3((float)app.map_worp[i][0], 2f, (float)app.map_worp[i][1]);
				j++;
				i++;
			}
			app.map_worp_make_flg = 1;
		}
		// Added on every call, so the count covers the map warp slots even when they were not
		// rebuilt this time.
		app.worp_chr_cnt += app.map_worp_cnt;
	}

	/// <summary>
	/// Slots start at mst_chr_idx. A live slot whose make index drops to 0 is parked: flag 17, flg2
	/// bit 2 and type 2. Only parked slots are rebuilt when their index becomes nonzero, so an
	/// unparked, inactive slot is never created here.
	/// </summary>
	private void sub_mst_make_ctrl(gameSystem.GameLib app)
	{
		app.mst_chr_cnt = app.makMstCnt;
		for (int i = 0; i < app.mst_chr_cnt; i++)
		{
			int makIdx = app.makMstIdx[i];
			int chrIdx = i + app.mst_chr_idx;
			if ((app.gchr_flg[chrIdx] & 1) != 0 && (app.gchr_flg2[chrIdx] & 2) == 0)
			{
				if (makIdx == 0)
				{
					app.gchr_flg[chrIdx] = 17;
					app.gchr_flg2[chrIdx] = 2;
					app.gchr_char_type[chrIdx] = 2;
					app.map_rewrite_flg = 1;
				}
			}
			else if (makIdx != 0 && (app.gchr_flg2[chrIdx] & 2) != 0)
			{
				app.gchr_flg[chrIdx] = 0;
				app.gchr_flg2[chrIdx] = 0;
				sbyte attrByte = (sbyte)get_byte_code(app, makIdx + 3);
				this.gchr_Chara(app, chrIdx, (short)get_byte_code(app, makIdx + 4), (short)get_byte_code(app, makIdx + 5), (sbyte)get_byte_code(app, makIdx + 1), (sbyte)get_byte_code(app, makIdx + 2), (sbyte)(attrByte >> 4 & 15), (sbyte)(attrByte & 15), (short)get_byte_code(app, makIdx + 6), (short)get_byte_code(app, makIdx + 7), (short)get_byte_code(app, makIdx + 8), (short)get_byte_code(app, makIdx + 9), (short)get_byte_code(app, makIdx + 10), (sbyte)get_byte_code(app, makIdx + 11), (sbyte)get_byte_code(app, makIdx + 12), 0, -1, 0);
			}
		}
	}

	/// <summary>
	/// Same park-and-rebuild rule as sub_mst_make_ctrl, for object slots from obj_chr_idx driven by
	/// makObjIdx.
	/// </summary>
	private void sub_obj_make_ctrl(gameSystem.GameLib app)
	{
		app.obj_chr_cnt = app.makObjCnt;
		for (int i = 0; i < app.obj_chr_cnt; i++)
		{
			int makIdx = app.makObjIdx[i];
			int chrIdx = i + app.obj_chr_idx;
			if ((app.gchr_flg[chrIdx] & 1) != 0 && (app.gchr_flg2[chrIdx] & 2) == 0)
			{
				if (makIdx == 0)
				{
					app.gchr_flg[chrIdx] = 17;
					app.gchr_flg2[chrIdx] = 2;
					app.gchr_char_type[chrIdx] = 2;
					app.map_rewrite_flg = 1;
				}
			}
			else if (makIdx != 0 && (app.gchr_flg2[chrIdx] & 2) != 0)
			{
				app.gchr_flg[chrIdx] = 0;
				app.gchr_flg2[chrIdx] = 0;
				sbyte attrByte = (sbyte)get_byte_code(app, makIdx + 3);
				this.gchr_Chara(app, chrIdx, (short)get_byte_code(app, makIdx + 4), (short)get_byte_code(app, makIdx + 5), (sbyte)get_byte_code(app, makIdx + 1), (sbyte)get_byte_code(app, makIdx + 2), (sbyte)(attrByte >> 4 & 15), (sbyte)(attrByte & 15), (short)get_byte_code(app, makIdx + 6), (short)get_byte_code(app, makIdx + 7), (short)get_byte_code(app, makIdx + 8), (short)get_byte_code(app, makIdx + 9), (short)get_byte_code(app, makIdx + 10), (sbyte)get_byte_code(app, makIdx + 11), (sbyte)get_byte_code(app, makIdx + 12), 0, -1, 0);
			}
		}
	}

	/// <summary>
	/// Mode 0 both checks and starts the event.
	/// </summary>
	private bool Scr_event_go_chk(gameSystem.GameLib app, short ev_num)
	{
		return this.Scr_event_go_chk_sub(app, ev_num, 0);
	}

	/// <summary>
	/// Tries to start the event for character ev_num. It needs the character's 0x20000000 flag
	/// clear, no event running (scr_flg[36] and scr_hensu[3] both 0) and a type other than 1. Only
	/// mode 0 commits the start; other modes just report whether an event would run.
	/// </summary>
	private bool Scr_event_go_chk_sub(gameSystem.GameLib app, short ev_num, sbyte mode)
	{
		bool result = false;
		if ((app.gchr_flg[(int)ev_num] & 536870912) == 0 && app.scr_flg[36] == 0 && app.scr_hensu[3] == 0 && app.gchr_char_type[(int)ev_num] != 1)
		{
			// These writes happen before any event is found, even in test mode and even when the
			// result is false. scr_hensu[10] keeps the low byte, so ev_num 300 stores 44.
			app.scr_hensu[2] = app.scr_hensu[15];
			app.scr_hensu[10] = (short)((int)ev_num & 255);
			player_pos_hensu_set(app, app.scr_hensu, Project3D.FieldManager.ObjectPosGet(app.plyIdx), Project3D.FieldManager.ObjectAngleGet(app.plyIdx));
			int eventNo = -1;
			int actionIdx = -1;
			// Box images 51, 53 and 55 always give event 13, passing the record number and two
			// fields of that 15-value tbox_data record in makParDat.
			if (app.gchr_image_num[(int)ev_num] == 51 || app.gchr_image_num[(int)ev_num] == 53 || app.gchr_image_num[(int)ev_num] == 55)
			{
				eventNo = 13;
				int tboxPos = (int)app.gchr_para1[(int)ev_num] * 15;
				app.makParDat[0] = (short)app.gchr_para1[(int)ev_num];
				app.makParDat[1] = this.tbox_data[tboxPos + 4];
				app.makParDat[2] = this.tbox_data[tboxPos + 5];
			}
			else
			{
				actionIdx = this.scr_action_chk_sub(app, app.scr_hensu[15], this.tbl_make_base[1], this.tbl_make_makFlg[1], mode);
			}
			if (actionIdx >= 0 || eventNo != -1)
			{
				if (eventNo == -1)
				{
					eventNo = get_byte_code(app, actionIdx + 1);
				}
				// Event 0 means no event. Event 22 also needs eve_msg_go_chk, and event 4 resets
				// makParCnt unless set_par_flg is set.
				if (eventNo != 0)
				{
					int goFlag = 1;
					if (eventNo == 22 && !this.eve_msg_go_chk(app))
					{
						goFlag = 0;
					}
					if (goFlag == 1)
					{
						if (eventNo == 4 && app.set_par_flg == 0)
						{
							app.makParCnt = 0;
						}
						// Setting scr_flg[36] and scr_hensu[3] makes later calls here and
						// Scr_lock_chk treat the script as busy.
						if (mode == 0)
						{
							initBustupPosition(app, 1);
							app.movKey = 0;
							app.eve_chr_num = ev_num;
							app.scr_hensu[3] = (short)eventNo;
							app.scr_hensu[0] = 2;
							app.scr_flg[36] = 1;
						}
						result = true;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// When locked, it stops route movement and clears the touch and last-key state, so input held
	/// before the lock does not resume afterwards. When unlocked, scr_flg[37] stops only the route,
	/// an open menu clears everything, and a pending key-wait request starts.
	/// </summary>
	private bool Scr_lock_chk(gameSystem.GameLib app)
	{
		bool result = this.Scr_lock_chk_sub(app);
		if (result)
		{
			this.route_move = 0;
			app.ply_next_pos_before_x = -1;
			app.ply_next_pos_before_y = -1;
			gameSystem.sys_ana_touch_on_time = 0;
			gameSystem.sys_ana_touch_on_flg = 0;
			gameSystem.sys_ana_touch_set_flg = 0;
			gameSystem.sys_ana_touch_set_x = 0;
			gameSystem.sys_ana_touch_set_y = 0;
			gameSystem.old_last_key_pos_on_x = 0;
			gameSystem.old_last_key_pos_on_y = 0;
		}
		else
		{
			if (app.scr_flg[37] != 0)
			{
				this.route_move = 0;
				app.ply_next_pos_before_x = -1;
				app.ply_next_pos_before_y = -1;
			}
			if (app.mnuFlg != 0)
			{
				this.route_move = 0;
				app.ply_next_pos_before_x = -1;
				app.ply_next_pos_before_y = -1;
				gameSystem.sys_ana_touch_on_time = 0;
				gameSystem.sys_ana_touch_on_flg = 0;
				gameSystem.sys_ana_touch_set_flg = 0;
				gameSystem.sys_ana_touch_set_x = 0;
				gameSystem.sys_ana_touch_set_y = 0;
				gameSystem.old_last_key_pos_on_x = 0;
				gameSystem.old_last_key_pos_on_y = 0;
			}
			if (this.sys_msg_key_wait_req != 0)
			{
				this.sys_msg_key_wait_req = 0;
				this.sys_msg_key_wait = 10;
			}
		}
		return result;
	}

	/// <summary>
	/// Checks run in order, and the first match decides. A running message timer locks at once. A
	/// pending NPC event locks unless player_walk_end_flg is 7. Wait modes 3 and 9 unlock when
	/// mov_next_chk is false, skipping later checks. Otherwise any active event, movement, message
	/// index or wait locks.
	/// </summary>
	private bool Scr_lock_chk_sub(gameSystem.GameLib app)
	{
		if (app.scr_msg_wait_time > 0)
		{
			return true;
		}
		if (app.npc_eve_req != -1 && app.player_walk_end_flg != 7)
		{
			this.shared_data.sys_window_flg |= 256;
			return true;
		}
		if (app.scr_msg_wait == 3 || app.scr_msg_wait == 9)
		{
			if (!app.mov_next_chk)
			{
				return false;
			}
		}
		if (app.scr_flg[36] != 0 || app.scr_hensu[3] != 0 || app.chr_mov_flg != 0 || app.scr_msg_idx != -1 || app.scr_msg_wait != 0)
		{
			this.shared_data.sys_window_flg |= 256;
			// -257 is ~256, so message wait mode 2 locks while clearing the window bit the lines
			// above set.
			if (app.scr_msg_wait == 2)
			{
				this.shared_data.sys_window_flg &= -257;
			}
			return true;
		}
		return false;
	}
}
