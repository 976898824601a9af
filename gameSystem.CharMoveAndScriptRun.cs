/*
 * Runs the field frame: moving characters, checking collisions and warps, running the script, and
 * drawing. run_scr is the frame entry. It syncs the camera and hands off to run_scr_sub unless the
 * message history takes the frame. Afterwards it holds the event-hit state for three more frames
 * once no lock or message remains. run_scr_sub runs the script, effects, menu and player control,
 * then each live character's think step and script movement. gchr_move turns a direction code into
 * a target and tests it against map attributes, characters and warps. It then writes
 * gchr_object_x/y, which gchr_move_add copies to gchr_x/y unless the 3D field manager is still
 * moving or turning that character. Story notices queue up to five and are flushed when no lock or
 * message wait remains.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Number of filled slots in the two notice arrays (0 to 5); story_notify_init and each flush
	/// reset it.
	/// </summary>
	private int story_notify_cnt;
	/// <summary>
	/// Set to 3 on every locked frame by run_scr and counted down once free; each counted frame
	/// also adds one to sys_key_wait.
	/// </summary>
	private int hit_on_wait;
	/// <summary>
	/// While positive, run_scr passes 0f as the last camera offset argument and calls
	/// Transistreset, one frame per count; at 0 it passes 1f.
	/// </summary>
	private int camera_offset_wait;
	private int chk_quality;
	/// <summary>
	/// run_scr_sub clears it while the script is locked or a menu is open, and resets any value
	/// above 1 to 0.
	/// </summary>
	public static int event_hit_flg;
	/// <summary>
	/// Fixed five-slot queue, paired by index with story_notify_msg.
	/// </summary>
	private string[] story_notify_titile = new string[5];
	private string[] story_notify_msg = new string[5];


	/// <summary>
	/// Moves character num by movesize in direction code: 0 is +x, 1 is -y, 2 is -x, 3 is +y, 4 to
	/// 7 are diagonals. A negative code repeats gchr_old_move[num], and -2 also zeroes size and
	/// speed so only the facing is applied. Example: code 5, size 60 from (120,120) aims at (60,60)
	/// and faces 2.
	/// </summary>
	private void gchr_move(GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz)
	{
		int hitAtr = 0;
		int mukiAtr = 0;
		short newX, newY;

		if (code < 0)
		{
			if (code == -2)
			{
				movesize = 0;
				speed = 0;
			}
			code = app.gchr_old_move[num];
		}
		app.gchr_spd[num] = (short)speed;
		newX = app.gchr_x[num];
		newY = app.gchr_y[num];

		// Bit 16 leaves the position unchanged and also skips the collision and commit block
		// below, so only direction and speed are written.
		if ((code & 16) == 0)
		{
			switch (code & 15)
			{
			case 0:
				newX += movesize;
				break;
			case 1:
				newY -= movesize;
				break;
			case 2:
				newX -= movesize;
				break;
			case 3:
				newY += movesize;
				break;
			// Diagonals move on both axes but fold code to 0 or 2, so the facing and gchr_old_move
			// hold only one of the four main directions.
			case 4:
				newX += movesize;
				newY -= movesize;
				code = 0;
				break;
			case 5:
				newX -= movesize;
				newY -= movesize;
				code = 2;
				break;
			case 6:
				newX -= movesize;
				newY += movesize;
				code = 2;
				break;
			case 7:
				newX += movesize;
				newY += movesize;
				code = 0;
				break;
			}
		}

		// Bit 128 of gchr_flg keeps the displayed facing gchr_muki; gchr_move_muki always follows
		// the move.
		app.gchr_move_muki[num] = (sbyte)(code & 15);
		if ((app.gchr_flg[num] & 128) == 0)
		{
			app.gchr_muki[num] = (sbyte)(code & 15);
		}

		// With speed 0, as with code -2, nothing past this point runs.
		if ((code & 16) == 0 && speed != 0)
		{
			code &= 15;
			// Characters bigger than 1 skip the attribute reads; hitAtr and mukiAtr stay 0, so
			// they pass the checks below.
			if (chrSiz <= 1)
			{
				hitAtr = hit_chk(app, newX, newY, 0, 0);
				mukiAtr = get_muki_atr(app, hitAtr, app.gchr_move_muki[num]);
				// For the player with scr_flg[37] nonzero, the map attribute is replaced. Mode 1
				// passes only onto map patterns 47 to 50 that are free or hold type 2, 11 or 12;
				// any other mode blocks only pattern 60.
				if (num == app.plyIdx && app.scr_flg[37] != 0)
				{
					if (app.scr_flg[37] == 1)
					{
						int chrIdx = chr_idx_search(app, app.plyIdx, newX, newY, 0);
						if (chrIdx == -1 || app.gchr_char_type[chrIdx] == 2 || app.gchr_char_type[chrIdx] == 11 || app.gchr_char_type[chrIdx] == 12)
						{
							int mapPtn = hit_chk2(app, newX, newY, 0, 0);
							if (mapPtn >= 47 && mapPtn <= 50)
							{
								hitAtr = mukiAtr = 0;
							}
							else
							{
								hitAtr = 85;
							}
						}
						else
						{
							hitAtr = 85;
						}
					}
					else
					{
						hitAtr = hit_chk2(app, newX, newY, 0, 0);
						if (hitAtr == 60)
						{
							hitAtr = 85;
						}
						else
						{
							hitAtr = mukiAtr = 0;
						}
					}
				}
				// A type 1 mover treats a warp area (search result 256) or an occupying type 2 or
				// 12 as blocking, but only when hitAtr has no bit of 170.
				if (app.gchr_char_type[num] == 1 && (hitAtr & 170) == 0)
				{
					int otherIdx = chr_idx_search(app, num, newX, newY, 0);
					if (otherIdx == 256 || (otherIdx != -1 && (app.gchr_char_type[otherIdx] == 2 || app.gchr_char_type[otherIdx] == 12)))
					{
						hitAtr |= 85;
					}
				}
			}

			// Passes when mukiAtr has neither bit 2 nor 8, when flg is 2 (as in script moves from
			// run_scr_sub), or for mover types 2, 9, 11 and 12. Otherwise a living mover counts a
			// blocked step, and a blocked player tries talk_chk on the cell ahead.
			if ((mukiAtr & 10) == 0 || flg == 2 || app.gchr_char_type[num] == 2 || app.gchr_char_type[num] == 9 || app.gchr_char_type[num] == 11 || app.gchr_char_type[num] == 12)
			{
				// Bit 262144 of gchr_flg ignores blocking bits. 256 from hit_chk has no bit of 85,
				// so an off-grid target reaches here and is dropped without counting a blocked
				// step.
				if ((hitAtr & 85) == 0 || (app.gchr_flg[num] & 262144) != 0)
				{
					if (hitAtr == 256)
					{
						return;
					}
					if (num == app.plyIdx)
					{
						app.player_walk_end_flg |= 2;
					}
					// The folded direction is kept so a later negative code repeats this step.
					app.gchr_old_move[num] = code;
					app.gchr_object_x[num] = newX;
					app.gchr_object_y[num] = newY;
					if (app.gchr_char_type[num] != 2 && app.gchr_char_type[num] != 11 && app.gchr_char_type[num] != 12)
					{
						set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
					}
					gchr_move_add(app, num);
					// Encounters are checked only after the player actually lands on the target
					// this call, which needs the 3D field to be idle for it, and only when
					// mov_yuka_chk returns 0.
					if (num == app.plyIdx && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && mov_yuka_chk(app, app.plyIdx) == 0)
					{
						encounter_chk(app);
					}
				}
				else
				{
					// The blocked-step count stops at 80.
					if (app.gchr_stp_cnt[num] < 80)
					{
						app.gchr_stp_cnt[num] += 1;
					}
					if (num == app.plyIdx)
					{
						app.movKey = 0;
						// A blocked player during worpWalk sets worpWalk back to 1 and marks bit 4
						// of player_walk_end_flg.
						if (app.worpWalk != 0)
						{
							app.worpWalk = 1;
							app.player_walk_end_flg |= 4;
						}
					}
				}
			}
			else if (app.gchr_hp[num] > 0)
			{
				if (app.gchr_stp_cnt[num] < 80)
				{
					app.gchr_stp_cnt[num] += 1;
				}
				if (num == app.plyIdx)
				{
					app.movKey = 0;
					talk_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1);
				}
			}
		}
	}

	/// <summary>
	/// Returns 255 while character num is short of its target and 2 once on it; run_scr_sub
	/// compares player_walk_end_flg with 7. If num is the pushed character (pshChr) with think
	/// frames left, it uses one and returns 255 without moving.
	/// </summary>
	private int gchr_move_add(GameLib app, int num)
	{
		int result = 2;
		if (app.pshChr == num && app.gchr_think_cnt[num] != 0)
		{
			app.gchr_think_cnt[num]--;
			return 255;
		}
		if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num])
		{
			// The jump to the target is skipped while FieldManager moves or rotates num, so the
			// result stays 255 until a later call.
			if (!Project3D.FieldManager.ObjectIsMove(num) && !Project3D.FieldManager.ObjectIsRotate(num))
			{
				app.gchr_x[num] = app.gchr_object_x[num];
				app.gchr_y[num] = app.gchr_object_y[num];
			}
		}
		if (CanFootPrint(app, num))
		{
			FootPrint._list.Add(new FootPrint(GetFootPrintImage(app, num), app.gchr_x[num], app.gchr_y[num]));
		}
		gctrl_play_pos_set(app, num);
		// Tested after gctrl_play_pos_set so any position change it makes counts.
		if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num])
		{
			result = 255;
		}
		if (result == 2 && num == app.plyIdx)
		{
			app.player_walk_end_flg |= 4;
		}
		return result;
	}

	// The player on foot leaves a footprint wherever it stands anew: never two on the same spot in a row.
	private bool CanFootPrint(GameLib app, int num)
	{
		if (num != app.plyIdx || app.scr_flg[KEY_DIR_23] != 0)
		{
			return false;
		}
		int n = FootPrint._list.Count;
		return n == 0 || FootPrint._list[n - 1].x != app.gchr_x[num] || FootPrint._list[n - 1].y != app.gchr_y[num];
	}

	// One footprint image per facing (0 to 3).
	private int GetFootPrintImage(GameLib app, int num)
	{
		return app.gchr_muki[num] & 3;
	}

	// Ages every footprint by a frame and drops the spent ones.
	private void RunFootPrint()
	{
		foreach (FootPrint fp in FootPrint._list)
		{
			fp.Run();
		}
		FootPrint.Remove();
	}

	// The per-frame counters of character num: the pattern counter (0 to 15, two frames), the wait after
	// being pushed out (gchr_out_cnt) and the invincibility time.
	private void gchr_cnt_ctrl(GameLib app, int num)
	{
		app.gchr_ptn_cnt[num] = (sbyte)((app.gchr_ptn_cnt[num] + 1) & 15);
		if (app.gchr_out_cnt[num] > 0)
		{
			app.gchr_out_cnt[num]--;
		}
		if (app.gchr_mtk_cnt[num] > 0)
		{
			app.gchr_mtk_cnt[num]--;
		}
	}

	// The characters' balloons (gchr_fuk: pattern, gchr_fuk_mode nonzero while shown, gchr_fuk_move_cnt
	// frames of popping up, gchr_fuk_life_time frames left, 0 or less to stay). Mode -1 removes all,
	// 254 (the messages cleared) those without a life time, 100 runs one frame.
	private void fukidasi_ctrl(GameLib app, int mode)
	{
		for (int i = 0; i < app.gchr_fuk_mode.Length; i++)
		{
			if (app.gchr_fuk_mode[i] == 0)
			{
				continue;
			}
			if (mode == -1 || (mode == 254 && app.gchr_fuk_life_time[i] <= 0))
			{
				app.gchr_fuk_mode[i] = 0;
			}
			else if (mode == 100)
			{
				if (app.gchr_fuk_move_cnt[i] > 0)
				{
					app.gchr_fuk_move_cnt[i]--;
				}
				// The life check comes before the decrement, so a value of 1 ends the balloon this
				// frame and 0 or below is never counted.
				if (app.gchr_fuk_life_time[i] > 0 && --app.gchr_fuk_life_time[i] == 0)
				{
					app.gchr_fuk_mode[i] = 0;
				}
			}
		}
	}

	/// <summary>
	/// Picks the four attribute bits that face direction muki. Example: hit 48 with muki 0 gives
	/// ((48&gt;&gt;2)&amp;12)|(48&amp;3) = 12. Muki 1 takes bits 4 to 7, muki 3 bits 0 to 3, and
	/// any other value gives 0.
	/// </summary>
	private int get_muki_atr(GameLib app, int hit, int muki)
	{
		int atr = 0;
		switch (muki)
		{
		case 0:
			atr = ((hit >> 2) & 12) | (hit & 3);
			break;
		case 1:
			atr = (hit >> 4) & 15;
			break;
		case 2:
			atr = ((hit >> 4) & 12) | ((hit >> 2) & 3);
			break;
		case 3:
			atr = hit & 15;
			break;
		}
		return atr;
	}

	private void set_hit_atr(GameLib app, short x, short y, int sizX, int sizY, bool flg)
	{
	}

	/// <summary>
	/// Converts pixels to map cells, steps chrDis cells' worth along muki, and stores the cell's
	/// pixel origin in hitX/hitY. It returns the low byte of map_data, or 255 outside the map.
	/// Integer division truncates toward zero, so small negative pixels fall into cell 0.
	/// </summary>
	private int hit_chk2(GameLib app, short x, short y, sbyte muki, short chrDis)
	{
		x = muki_pos_get(app, 0, (short)(x / app.map_cel_size), muki, chrDis / app.map_cel_size);
		y = muki_pos_get(app, 1, (short)(y / app.map_cel_size), muki, chrDis / app.map_cel_size);
		app.hitX = (short)(x * app.map_cel_size);
		app.hitY = (short)(y * app.map_cel_size);
		if (x < 0 || x >= app.map_size_x || y < 0 || y >= app.map_size_y)
		{
			return 255;
		}
		return app.map_data[x][y] & 255;
	}

	/// <summary>
	/// Same as hit_chk2 but with fixed 60-unit cells on a grid twice the map size per axis,
	/// returning 256 outside; gchr_move tests for that 256.
	/// </summary>
	private int hit_chk(GameLib app, short x, short y, sbyte muki, short chrDis)
	{
		x = muki_pos_get(app, 0, (short)(x / 60), muki, chrDis / 60);
		y = muki_pos_get(app, 1, (short)(y / 60), muki, chrDis / 60);
		app.hitX = (short)(x * 60);
		app.hitY = (short)(y * 60);
		if (x < 0 || x >= app.map_size_x * 2 || y < 0 || y >= app.map_size_y * 2)
		{
			return 256;
		}
		int atr = get_atr_data(app, x * 60, y * 60);
		return atr;
	}

	private short get_atr_data(GameLib app, int x, int y)
	{
		return 0;
	}

	/// <summary>
	/// Returns 1 if any scanned cell's low byte equals ptn, else 0. It scans size_x columns, every
	/// second one, and either 2*size_y rows (mode 0) or every second row. Example: size 1x1, mode 0
	/// checks (x,y) and (x,y+1).
	/// </summary>
	private int map_ptn_chk(GameLib app, int x, int y, int size_x, int size_y, int ptn, int mode)
	{
		x /= app.map_cel_size;
		y /= app.map_cel_size;
		int stepY = (mode == 0) ? 1 : 2;
		for (int ix = 0; ix < size_x * 2; ix += 2)
		{
			for (int iy = 0; iy < size_y * 2; iy += stepY)
			{
				if ((app.map_data[x + ix][y + iy] & 255) == ptn)
				{
					return 1;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Finds the character the player interacts with, or -1. Modes 0 and 3 test (x,y) itself and
	/// accept only types 2, 9, 11 and 12. Other modes look 60 units along muki, need a bit of 170
	/// in the attribute there unless mode 5, and accept only the other types.
	/// </summary>
	private int talk_chk(GameLib app, short x, short y, sbyte muki, int mode)
	{
		bool direct = mode == 0 || mode == 3;
		if (!direct)
		{
			x = muki_pos_get(app, 0, x, muki, 60);
			y = muki_pos_get(app, 1, y, muki, 60);
		}
		int hit = hit_chk(app, x, y, 0, 0);
		if (!direct && mode != 5 && (hit & 170) == 0)
		{
			return -1;
		}
		// The player is passed as the mover, so its collision size is the one fitted inside
		// candidates.
		int idx = chr_idx_search(app, app.plyIdx, x, y, mode);
		if (idx != -1)
		{
			bool isObject = app.gchr_char_type[idx] == 2 || app.gchr_char_type[idx] == 11 || app.gchr_char_type[idx] == 9 || app.gchr_char_type[idx] == 12;
			if (direct == isObject)
			{
				return idx;
			}
		}
		return -1;
	}

	/// <summary>
	/// True when warp i lies less than 24 units from (x,y) on both axes.
	/// </summary>
	private bool worp_hani_chk(GameLib app, int x, int y, int i)
	{
		int dx = app.worp_x[i] - x;
		int dy = app.worp_y[i] - y;
		if (dx > -24 && dx < 24 && dy > -24 && dy < 24)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns a warp for num, or -1. Only type 1 characters and the player (with scr_flg[37] 0)
	/// can trigger one. The first enabled warp whose rectangle holds num's whole rectangle, or in
	/// mode 1 is near, wins. Type 1 gets the warp index; the player gets worp_chr_idx, with the
	/// warp kept in worp_hit_idx for worp_hit_para_set.
	/// </summary>
	private int worp_hit_chk(GameLib app, int num, short x, short y, int mode)
	{
		if ((num != app.plyIdx && app.gchr_char_type[num] != 1) || (num == app.plyIdx && app.scr_flg[37] != 0))
		{
			// Value 17 includes bit 16, which run_scr_sub checks before counters;
			// worp_hit_para_set writes 1 back.
			app.gchr_flg[app.worp_chr_idx] = 17;
			return -1;
		}
		for (int i = 0; i < app.worp_chr_cnt; i++)
		{
			if (app.worp_flg[i] != 0)
			{
				if ((x >= app.worp_x[i] && x + app.gchr_atr_size_x[num] <= app.worp_x[i] + app.worp_atr_size_x[i] && y >= app.worp_y[i] && y + app.gchr_atr_size_y[num] <= app.worp_y[i] + app.worp_atr_size_y[i]) || (mode == 1 && worp_hani_chk(app, x, y, i)))
				{
					if (app.gchr_char_type[num] == 1)
					{
						return i;
					}
					app.worp_hit_idx = i;
					return app.worp_chr_idx;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Places the warp character on warp worp_hit_idx. It sets its make, old, target and current
	/// positions alike, so no interpolation remains, and loads the warp's facing, size and
	/// parameters into makParDat.
	/// </summary>
	private void worp_hit_para_set(GameLib app)
	{
		int idx = app.worp_hit_idx;
		app.gchr_flg[app.worp_chr_idx] = 1;
		app.gchr_make_x[app.worp_chr_idx] = app.gchr_old_x[app.worp_chr_idx] = app.gchr_object_x[app.worp_chr_idx] = app.gchr_x[app.worp_chr_idx] = app.worp_x[idx];
		app.gchr_make_y[app.worp_chr_idx] = app.gchr_old_y[app.worp_chr_idx] = app.gchr_object_y[app.worp_chr_idx] = app.gchr_y[app.worp_chr_idx] = app.worp_y[idx];
		app.gchr_muki[app.worp_chr_idx] = app.worp_muki[idx];
		app.gchr_atr_size_x[app.worp_chr_idx] = app.worp_atr_size_x[idx];
		app.gchr_atr_size_y[app.worp_chr_idx] = app.worp_atr_size_y[idx];
		app.worp_snd_flg = 1;
		app.makParCnt = app.worp_para_cnt[idx];
		for (int i = 0; i < app.makParCnt; i++)
		{
			app.makParDat[i] = app.worp_para[idx][i];
		}
		// worp_map_name is stored minus one, so 0 means no map change; scr_hensu[1114] is copied
		// only when the result is exactly 1.
		if (app.worp_map_name[idx] > 0)
		{
			app.scr_hensu[260] = (short)(app.worp_map_name[idx] - 1);
			if (app.scr_hensu[260] <= 1 && app.scr_hensu[260] > 0)
			{
				app.scr_hensu[1114] = app.scr_hensu[260];
			}
		}
		if (app.worp_bit_num[idx] > 0)
		{
			app.scr_hensu[268] = app.worp_bit_num[idx];
			// Sets the warp's bit in the bit array at scr_hensu[312] only if not set yet.
			if (sint_bit_get(app, app.scr_hensu, 312, 3, app.worp_bit_num[idx]) == 0)
			{
				sint_bit_set(app, app.scr_hensu, 312, 3, app.worp_bit_num[idx], 1);
			}
		}
	}

	private void worp_chr_clr(GameLib app)
	{
		// Index 0 and indexes from 200 up are left alone.
		if (app.worp_chr_idx > 0 && app.worp_chr_idx < 200)
		{
			app.gchr_flg[app.worp_chr_idx] |= 16;
		}
	}

	/// <summary>
	/// Finds the character at (x,y) for mover my, or -1. In modes 0 and 4, a warp under a type 1
	/// mover returns 256 at once. Modes 0, 3 and 4 scan from the last index down, so later
	/// characters win overlaps; the others scan upward. Modes up to 1, 3 and 4 need my's rectangle
	/// inside the candidate's target rectangle. Other modes need current centers under 60 apart.
	/// </summary>
	private int chr_idx_search(GameLib app, int my, short x, short y, int mode)
	{
		int idx, step, end;
		int worpIdx = -1;
		if (mode == 0 || mode == 4)
		{
			worpIdx = worp_hit_chk(app, my, x, y, 0);
			if (worpIdx >= 0 && app.gchr_char_type[my] == 1)
			{
				return 256;
			}
		}
		if (mode == 0 || mode == 3 || mode == 4)
		{
			idx = app.eveChrCnt - 1;
			step = -1;
			end = -1;
		}
		else
		{
			idx = 0;
			step = 1;
			end = app.eveChrCnt;
		}
		do
		{
			bool hit = false;
			if (mode <= 1 || mode == 3 || mode == 4)
			{
				// The warp character is returned when the scan reaches it, before any rectangle
				// test. worp_hit_para_set runs unless mode is 4 or that index equals
				// ply_atr_now_eve.
				if (worpIdx >= 0 && idx == worpIdx)
				{
					if (mode != 4 && worpIdx != app.ply_atr_now_eve)
					{
						worp_hit_para_set(app);
					}
					return worpIdx;
				}
				if (x >= app.gchr_object_x[idx] && x + app.gchr_atr_size_x[my] <= app.gchr_object_x[idx] + app.gchr_atr_size_x[idx] && y >= app.gchr_object_y[idx] && y + app.gchr_atr_size_y[my] <= app.gchr_object_y[idx] + app.gchr_atr_size_y[idx])
				{
					hit = true;
				}
			}
			else
			{
				int dis = sub_dis_get(app, x + 30, y + 30, app.gchr_x[idx] + 30, app.gchr_y[idx] + 30);
				if (dis < 60)
				{
					hit = true;
				}
			}
			// Skips the mover itself, characters gchr_chk_life rejects, and those with bit 32.
			if (idx != my && gchr_chk_life(app, idx) && (app.gchr_flg[idx] & 32) == 0)
			{
				if (hit)
				{
					return idx;
				}
			}
			idx += step;
		}
		while (idx != end);
		return -1;
	}

	/// <summary>
	/// cod 0 adjusts x and cod 1 y; even muki moves x, odd moves y. Muki 0 and 3 add size and 1 and
	/// 2 subtract, matching gchr_move's codes. Example: muki 1, cod 1, pos 120 gives 60.
	/// </summary>
	private short muki_pos_get(GameLib app, int cod, short pos, sbyte muki, int size = 60)
	{
		if ((muki & 1) == cod)
		{
			if (((muki + 1) & 2) == 0)
			{
				pos += (short)size;
			}
			else
			{
				pos -= (short)size;
			}
		}
		return pos;
	}

	private void story_notify_init(GameLib app)
	{
		story_notify_cnt = 0;
	}

	/// <summary>
	/// Sends queued pairs to notify_req in queue order, then empties the queue.
	/// </summary>
	private void story_notify_ctrl(GameLib app)
	{
		for (int i = 0; i < story_notify_cnt; i++)
		{
			notify_req(story_notify_titile[i], story_notify_msg[i]);
		}
		story_notify_cnt = 0;
	}

	private void story_notify_req(GameLib app, string title, string msg)
	{
		// Requests past the fifth are dropped until the next flush.
		if (story_notify_cnt < 5)
		{
			story_notify_titile[story_notify_cnt] = title;
			story_notify_msg[story_notify_cnt] = msg;
			story_notify_cnt++;
		}
	}

	/// <summary>
	/// Mirrors whether scr_hensu[0] is nonzero into FieldManager.EventFlag; SetMoveAngleAddInit
	/// runs only when the flag turns on.
	/// </summary>
	private void checkEventNow()
	{
		GameLib app = gameLibWork;
		if (app.scr_hensu[0] != 0)
		{
			if (!Project3D.FieldManager.EventFlag)
			{
				Project3D.FieldManager.SetMoveAngleAddInit();
				Project3D.FieldManager.EventFlag = true;
			}
		}
		else if (Project3D.FieldManager.EventFlag)
		{
			Project3D.FieldManager.EventFlag = false;
		}
	}

	private void run_scr(GameLib app)
	{
		efe_wait_ctrl(app);
		if (Project3D.FieldManager.CameraGetPosFlg())
		{
			gcam.GetComponent<Camera>().transform.position = Project3D.FieldManager.GetCameraPosition();
			gcam.GetComponent<Camera>().transform.rotation = Project3D.FieldManager.GetCameraRotation();
		}
		if (app.scr_hensu[299] > 0)
		{
			if (camera_offset_wait > 0)
			{
				camera_offset_wait--;
				Project3D.FieldManager.SetCameraOffset(app.scr_hensu[5864], app.scr_hensu[5865], app.scr_hensu[5866], 0f);
				Project3D.FieldManager.Transistreset();
			}
			else
			{
				Project3D.FieldManager.SetCameraOffset(app.scr_hensu[5864], app.scr_hensu[5865], app.scr_hensu[5866], 1f);
			}
		}
		// The time limit advances only with no lock, message wait, menu or screen effect.
		if (app.scr_hensu[176] != 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.mnuFlg == 0 && app.efe_draw_flg == 0)
		{
			time_limit_ctrl(app);
		}
		if (app.map_obj_enable_req != 0)
		{
			obj_set_active(app, true);
			app.map_obj_enable_req = 0;
		}
		checkEventNow();
		// The message history covers the field while it shows (rireki_draw runs it); off the menu
		// the history key opens it.
		if (app.rireki_disp_flg != 0 || (app.mnuFlg == 0 && rireki_ctrl(app) != 0))
		{
			return;
		}
		run_scr_sub(app);
		// Example: the lock ends at frame N; frames N to N+2 count 3 down to 0, and from N+3 the
		// quality and event reset runs on every free frame.
		if (!Scr_lock_chk(app) && app.scr_msg_wait == 0)
		{
			// The notices of the story flags that the event changed show once it is over.
			story_notify_ctrl(app);
			if (hit_on_wait > 0)
			{
				hit_on_wait--;
				sys_key_wait++;
			}
			else
			{
				GSYS.ev_suspend_resume_flg = 0;
				GSYS.ev_suspend_resume_scr_wait = 0;
				set_game_quality(app, 1);
				Project3D.FieldManager.SetEventHit(false);
				Project3D.FieldManager.EventFlag = false;
			}
		}
		else
		{
			hit_on_wait = 3;
			Project3D.FieldManager.SetEventHit(true);
			Project3D.FieldManager.EventFlag = true;
			app.scr_hensu[5997] = 1;
		}
	}

	private void run_scr_sub(GameLib app)
	{
		// An open menu holds the mini-map (draw wait 10, counter 0); otherwise UpdateFlag is
		// turned back on unless world_map_ret_flg is set.
		if (app.mnuFlg != 0)
		{
			app.mini_map_draw_wait = 10;
			mini_map_on_cnt = 0;
			Project3D.FieldManager.MiniMapCtrl(0);
		}
		else if (app.world_map_ret_flg == 0 && !Project3D.FieldManager.UpdateFlag)
		{
			Project3D.FieldManager.UpdateFlag = true;
		}
		// The script runs first each frame; with no characters nothing else runs.
		run_scr_work_clr(app);
		scr_go(app, 0);
		if (app.eveChrCnt == 0)
		{
			return;
		}
		// While an effect wait phase is active only the effect runs; phase 2 calls efe_wait_set
		// again on each such frame.
		if (app.efe_wait_pha != 0)
		{
			if (app.efe_wait_pha == 2)
			{
				efe_wait_set(app, 3, 1, 4);
			}
			disp_efe_ctrl(app);
			app.map_rewrite_flg = 1;
			return;
		}
		if (app.scr_msg_idx == -1 && app.scr_msg_wait == 0 && app.mnuFlg == 0)
		{
			jidou_yuka_mov_chk(app);
			ice_yuka_mov_chk(app);
		}
		// A queued NPC event starts only with no script running, the player on its target and
		// player_walk_end_flg not 7; the request is consumed.
		if (app.npc_eve_req != -1 && app.scr_hensu[0] == 0 && app.player_walk_end_flg != 7 && app.gchr_x[app.plyIdx] == app.gchr_object_x[app.plyIdx] && app.gchr_y[app.plyIdx] == app.gchr_object_y[app.plyIdx])
		{
			app.scr_hensu[3] = 0;
			app.scr_hensu[10] = 200;
			app.scr_hensu[11] = (short)app.npc_eve_req;
			app.scr_hensu[0] = 4;
			app.scr_flg[36] = 1;
			app.npc_eve_req = -1;
		}
		if (app.scr_flg[66] == 1)
		{
			app.scr_hensu[0] = 3;
			app.scr_flg[66] = 0;
			app.auto_eve_chk_set_flg = 1;
		}
		fukidasi_ctrl(app, 100);
		// While locked or in a menu, route control, zoom targets and the player's next position
		// are reset.
		if (Scr_lock_chk(app) || app.mnuFlg != 0)
		{
			GSYS.route_ctrl_init(1);
			zoom_tx = zoom_ty = -1;
			ply_next_pos_init(app);
			event_hit_flg = 0;
		}
		if (event_hit_flg > 1)
		{
			event_hit_flg = 0;
		}
		if (!Scr_lock_chk(app))
		{
			// Encounters are set up only if map_emy_flg is set, but the request is cleared either
			// way.
			if (app.encounter_init_flg != 0)
			{
				if (app.map_emy_flg != 0)
				{
					encounter_init(app);
				}
				app.encounter_init_flg = 0;
			}
			if (app.scr_hensu[5921] > 0)
			{
				Project3D.FieldManager.SetPlayerLift(app.scr_hensu[5921]);
				app.scr_hensu[5921] = 0;
			}
			// In the menu only the counters of live characters without bits 16 and 32 advance;
			// menu_ctrl then ends the frame before any thinking.
			if (app.mnuFlg != 0)
			{
				chk_quality = 1;
				for (int i = 0; i < app.eveChrCnt; i++)
				{
					if (app.gchr_flg[i] != 0 && (app.gchr_flg[i] & 48) == 0)
					{
						gchr_cnt_ctrl(app, i);
					}
				}
				if (app.mnuFlg == 32)
				{
					app.map_rewrite_flg = 1;
				}
				menu_ctrl(app);
				return;
			}
			// While an unfinished screen effect runs (bit 128 clear) the frame ends here; when the
			// effect sets bit 128, map_effect_mode picks the follow-up and both are cleared.
			if (app.scr_msg_wait == 0 && app.efe_draw_flg != 0 && (app.efe_draw_flg & 128) == 0)
			{
				disp_efe_ctrl(app);
				app.map_rewrite_flg = 1;
				app.cptDrw &= ~8;
				if ((app.efe_draw_flg & 128) != 0)
				{
					app.efe_draw_flg = 0;
					switch (app.map_effect_mode)
					{
					case 1:
						app.gamPha = 32;
						break;
					case 2:
						break;
					case 3:
						app.home_flg = 1;
						efe_set(app, 11, 4, 9999, 9999, 0);
						break;
					// Example: get_now_world 3 gives worpMap 12.
					case 4:
						app.gamPha = 11;
						app.worpMuki = 3;
						app.scr_hensu[260] = (short)get_now_world(app);
						app.worpMap = get_now_world(app) << 2;
						app.worpFlg = 2;
						app.worpPosX = app.gchr_x[app.plyIdx];
						app.worpPosY = app.gchr_y[app.plyIdx];
						app.scr_hensu[6] = 6;
						app.efe_draw_flg = 0;
						app.map_warp_fade_in_req = 2;
						app.scr_flg[37] = 0;
						app.scr_flg[65] = 0;
						app.world_map_ret_flg = 0;
						break;
					case 6:
						app.scr_hensu[260] = 0;
						app.scr_flg[53] = 4;
						app.worpFlg = 2;
						app.worpPosX = app.gchr_x[app.plyIdx];
						app.worpPosY = app.gchr_y[app.plyIdx];
						app.worpMuki = app.gchr_muki[app.plyIdx];
						app.worpMap = 0;
						app.scr_hensu[6] = 6;
						break;
					case 5:
						app.scr_hensu[260] = 99;
						app.scr_flg[53] = 4;
						app.worpFlg = 2;
						app.worpPosX = app.gchr_x[app.plyIdx];
						app.worpPosY = app.gchr_y[app.plyIdx];
						app.worpMuki = app.gchr_muki[app.plyIdx];
						app.worpMap = 396;
						app.scr_hensu[6] = 6;
						break;
					}
					app.map_effect_mode = 0;
				}
				return;
			}
			if (app.scr_hensu[301] != 0)
			{
				// sftKeyChg is set to 3 only while shop_sel_flg is under 21.
				if (app.shop_sel_flg < 21)
				{
					app.sftKeyChg = 3;
				}
				select_shop_item(app, app.scr_hensu[301]);
				return;
			}
			if (app.scr_hensu[299] > 0)
			{
				// Soft key 1 (the menu key) opens the field menu.
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0 && app.scr_msg_wait == 0)
				{
					menu_main_init(app);
					return;
				}
				gctrl_player_main(app);
				if (app.scr_msg_wait != 0)
				{
					ply_next_pos_init(app);
				}
				else
				{
					// Touching a symbol enemy starts the encounter effect, whose end starts the
					// battle (map_effect_mode 1).
					encounter_chk_3d(app);
				}
			}
			else
			{
				player_world_main(app);
			}
		}
		else
		{
			ply_next_pos_init(app);
		}
		// If the steps above left a menu open, characters are not updated this frame.
		if (app.mnuFlg != 0)
		{
			return;
		}
		app.map_rewrite_flg = 1;
		// The lock state is read once so every character this frame sees the same value.
		bool locked = Scr_lock_chk(app);
		view_scrl_ctrl(app);
		for (int i = 0; i < app.eveChrCnt; i++)
		{
			if (app.gchr_flg[i] != 0)
			{
				int thinkResult = 0;
				// The unlocked player skips thinking when move_play_chk fails, leaving thinkResult
				// 0 so a script move code can still drive it.
				if (i != app.plyIdx || locked || move_play_chk(app, i))
				{
					thinkResult = 1;
					if (move_char_chk(app, i) || (app.scr_msg_idx == -1 && app.scr_msg_wait == 0))
					{
						thinkResult = gchr_think(app, i, 0);
						if (i == app.plyIdx)
						{
							app.map_rewrite_flg = 1;
						}
					}
					else
					{
						app.gchr_bef_x[i] = app.gchr_x[i];
						app.gchr_bef_y[i] = app.gchr_y[i];
						gchr_visible_ctrl(app, i, 0, 0);
						thinkResult = gchr_think(app, i, 0);
						chr_pyon_exec(app, i);
					}
				}
				// Script moves apply only when thinking returned 0. Explicit coordinates set the
				// target and speed with no collision test; otherwise gchr_move runs with flg 2 and
				// size 1.
				if (thinkResult == 0 && chr_mov_code_get(app, i))
				{
					if (app.chr_mov_x != -1 && app.chr_mov_y != -1)
					{
						app.gchr_object_x[i] = app.chr_mov_x;
						app.gchr_object_y[i] = app.chr_mov_y;
						app.gchr_spd[i] = app.chr_mov_spd;
					}
					else
					{
						gchr_move(app, i, app.chr_mov_cod, app.chr_mov_dis, 2, app.chr_mov_spd, 1);
					}
				}
				if ((app.gchr_flg[i] & 48) == 0)
				{
					if (app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != 12)
					{
						set_hit_atr(app, app.gchr_old_x[i], app.gchr_old_y[i], app.gchr_atr_size_x[i], app.gchr_atr_size_y[i], false);
					}
					gchr_cnt_ctrl(app, i);
					if (app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != 12 && (app.gchr_flg[i] & 48) == 0)
					{
						if (app.scr_flg[15] != 0 || (app.gchr_flg[i] & 8) == 0 || app.gchr_hp[i] > 0)
						{
							set_hit_atr(app, app.gchr_object_x[i], app.gchr_object_y[i], app.gchr_atr_size_x[i], app.gchr_atr_size_y[i], true);
						}
					}
				}
				// The target becomes the old position that the next frame's hit attribute clear
				// uses.
				app.gchr_old_x[i] = app.gchr_object_x[i];
				app.gchr_old_y[i] = app.gchr_object_y[i];
			}
		}
		// Footprints age and enemies spawn once after all characters.
		RunFootPrint();
		emy_pop_ctrl(app);
	}

	/// <summary>
	/// The act counter drops before the test, so a count of 1 can act on that same call. Flag 16384
	/// with hp 0 never acts; flag 8192 always acts, even locked.
	/// </summary>
	private bool tnk_act_chk(GameLib app, int num)
	{
		bool canAct = false;
		if (app.gchr_act_cnt[num] != 0)
		{
			app.gchr_act_cnt[num]--;
		}
		if ((app.gchr_flg[num] & 16384) != 0 && app.gchr_hp[num] == 0)
		{
			return canAct;
		}
		if ((app.gchr_flg[num] & 8192) != 0 || (app.gchr_act_cnt[num] == 0 && !Scr_lock_chk(app)))
		{
			canAct = true;
		}
		return canAct;
	}

	private void paint_scr(GameLib app)
	{
		// Order 1 then 0 draws the 3D effects before cock_disp; an open menu reverses it.
		int[] drawOrder = new int[] { 1, 0 };
		if (app.eveChrCnt == 0)
		{
			if (app.scr_flg[101] == 2)
			{
				// 16777215 is white and 0 black for the empty screen.
				__setColor(app, 16777215);
			}
			else
			{
				__setColor(app, 0);
			}
			_fillRect(0, 0, 960, 640);
			return;
		}
		if (app.scr_hensu[299] > 0)
		{
			gctrl_v2_ctrl_draw(app);
		}
		else
		{
			world_point_draw(app);
		}
		if (msg_game_ctrl(app) != 0)
		{
			if (app.mnuFlg != 0)
			{
				drawOrder[0] = 0;
				drawOrder[1] = 1;
			}
			for (int i = 0; i < 2; i++)
			{
				if (drawOrder[i] == 0)
				{
					cock_disp(app);
				}
				else
				{
					efe_control();
					shared_data.draw_3d_flg = 0;
					draw_req_effect(0, 500);
					draw_req_effect(3, 500);
					i3d_flush(app);
					shared_data.draw_counter = 0;
				}
			}
		}
		else
		{
			cock_disp(app);
		}
	}

	/// <summary>
	/// Returns gchridx when the player is within size on both axes, else 0, so index 0 reads the
	/// same as too far. Example: size 60, dx -45 and dy 70 gives 0.
	/// </summary>
	private int rinsetu_chk(GameLib app, int gchridx, int size)
	{
		int dx = app.gchr_x[app.plyIdx] - app.gchr_x[gchridx];
		if (dx < 0)
		{
			dx *= -1;
		}
		if (dx > size)
		{
			return 0;
		}
		int dy = app.gchr_y[app.plyIdx] - app.gchr_y[gchridx];
		if (dy < 0)
		{
			dy *= -1;
		}
		if (dy > size)
		{
			return 0;
		}
		return gchridx;
	}
}
