/*
 * Moves map characters across a grid of 6-unit steps, 60 units to a cell. gctrl_gchr_move turns a
 * direction code into a target point, fitting speed and step size to multiples of 6, and runs wall
 * and character checks. For the player type it may redirect the move through chr_nuru_move_chk. If
 * the move is allowed it stores the target in gchr_object_x/y and calls gctrl_gchr_move_add once;
 * later calls to that method carry gchr_x/y toward the target. If the move is blocked, the
 * character's move type decides what happens instead. All state lives in GameLib arrays indexed by
 * character number, with indices 0 and 1 getting extra player handling.
 */
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public partial class gameSystem
{
	/// <summary>
	/// move_time_cnter_w receives a copy of move_time_cnter each time gctrl_gchr_move runs for
	/// character 0.
	/// </summary>
	private int move_time_cnter, move_time_cnter_w;
	/// <summary>
	/// Set to 1 by gctrl_gchr_move whenever character 0 or 1 moves.
	/// </summary>
	private int player_move_flg;
	/// <summary>
	/// Set to 2 by gctrl_gchr_move_add on a normal (eve == -1) step of the player character.
	/// </summary>
	private int player_old_mov;
	// Frames to cross one 60-unit cell: 60 / 10 = 6 is the base speed gchr_Chara gives (gchr_bas_spd).
	public static int cel_move_cnt = 10;
	// By direction code 0-7 (gctrl_gchr_move): rows {x, y, direction} with markers {-1, -2} (test the
	// candidate) and {-1, -1} (end). Row 0, for fast moves, and row 2, for slow ones, are the cell
	// ahead, so a blocked move slides nowhere else.
	private short[][][] nuru_chk_tbl = new short[][][]{
		new short[][]{ new short[]{ 60, 0, 0 }, new short[]{ -1, -2, 0 }, new short[]{ 60, 0, 0 }, new short[]{ -1, -1, 0 } },
		new short[][]{ new short[]{ 0, -60, 1 }, new short[]{ -1, -2, 0 }, new short[]{ 0, -60, 1 }, new short[]{ -1, -1, 0 } },
		new short[][]{ new short[]{ -60, 0, 2 }, new short[]{ -1, -2, 0 }, new short[]{ -60, 0, 2 }, new short[]{ -1, -1, 0 } },
		new short[][]{ new short[]{ 0, 60, 3 }, new short[]{ -1, -2, 0 }, new short[]{ 0, 60, 3 }, new short[]{ -1, -1, 0 } },
		new short[][]{ new short[]{ 60, -60, 4 }, new short[]{ -1, -2, 0 }, new short[]{ 60, -60, 4 }, new short[]{ -1, -1, 0 } },
		new short[][]{ new short[]{ -60, -60, 5 }, new short[]{ -1, -2, 0 }, new short[]{ -60, -60, 5 }, new short[]{ -1, -1, 0 } },
		new short[][]{ new short[]{ -60, 60, 6 }, new short[]{ -1, -2, 0 }, new short[]{ -60, 60, 6 }, new short[]{ -1, -1, 0 } },
		new short[][]{ new short[]{ 60, 60, 7 }, new short[]{ -1, -2, 0 }, new short[]{ 60, 60, 7 }, new short[]{ -1, -1, 0 } },
	};

	/// <summary>
	/// Direction codes: 0 right, 1 up, 2 left, 3 down, 4-7 diagonals. Bit 16 skips the move, -1
	/// repeats gchr_old_move and -2 repeats it with zero size and speed, so the character only
	/// turns. flg 4 skips the speed fitting, flg 2 lets moves marked 8192 reach the commit test,
	/// and flg 3 commits past a wall value.
	/// </summary>
	private int gctrl_gchr_move(gameSystem.GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz)
	{
		int result;
		int nuruResult;
		int hitChrIdx;
		int hit_pow;
		int addMode;
		int hitAtr;
		short moveAddY;
		short moveAddX;
		sbyte dirCode = code;
		if (num == 0)
		{
			this.move_time_cnter_w = this.move_time_cnter;
		}
		bool snapToGrid = false;
		// Mask 1032 is bits 8 and 1024; either one forces the target onto the 6-unit grid in the
		// direction switch below.
		if ((app.gchr_flg[num] & 1032) != 0)
		{
			snapToGrid = true;
		}
		if (num < 2)
		{
			this.player_move_flg = 1;
		}
		int flr_hit_meeting = 0;
		// For characters 0 and 1, a pattern lock wait of -1 is set to 6 before moving.
		if (num < 2 && app.chr_ptn_lock_wait[num] == -1)
		{
			app.chr_ptn_lock_wait[num] = 6;
		}
		result = 0;
		// dirCode keeps the original code (0-7) for nuru_chk_tbl lookups even after diagonals are
		// folded to 0 or 2 below.
		if (code < 0)
		{
			if (code == -2)
			{
				movesize = 0;
				speed = 0;
			}
			code = (sbyte)app.gchr_old_move[num];
			dirCode = code;
		}
		app.gchr_spd[num] = (short)speed;
		// Masking with 15 drops bit 16, so gchr_move_muki always holds a plain direction.
		app.gchr_move_muki[num] = (sbyte)((byte)code & 15);
		short posX = app.gchr_x[num];
		short posY = app.gchr_y[num];
		// In touch-cell movement the step becomes half a cell and the start is floored to 30: x 47
		// becomes 30.
		if (this.touch_mov_cel_chk(app, num, 0) != 0)
		{
			movesize = 30;
			posX = (short)((int)posX / 30 * 30);
			posY = (short)((int)posY / 30 * 30);
		}
		// Adding 30 before dividing by 60 rounds to the nearest cell: x 89 gives cell 1, x 90
		// gives cell 2.
		hit_pow = this.map_hit_get(app, num, (posX + 30) / 60, (posY + 30) / 60, 0);
		app.now_worp_hit = 0;
		// now_worp_hit is 1 only for the player when gctrl_ex_worp_hit_chk returns 0.
		if (num == app.plyIdx && this.gctrl_ex_worp_hit_chk(app, num, posX, posY) == 0)
		{
			app.now_worp_hit = 1;
		}
		nuruResult = (hitChrIdx = 0);
		moveAddX = (moveAddY = 0);
		app.nuru_xw = (app.nuru_yw = -1);
		addMode = 0;
		// A zero in either value zeroes both, so the collision block below, which needs speed !=
		// 0, is skipped.
		if (speed == 0 || movesize == 0)
		{
			movesize = 0;
			speed = 0;
		}
		else if (flr_hit_meeting == 0 && flg != 4 && (int)movesize == speed)
		{
			// When step equals speed, both are rounded up to a multiple of 6: 7 becomes (7 + 5) /
			// 6 * 6 = 12.
			speed = (int)(movesize = (short)((movesize + 60 / (int)gameSystem.cel_move_cnt - 1) / (int)(60 / gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt)));
		}
		if (app.move_masu_flg == 0 && flg != 4)
		{
			if (this.touch_mov_cel_chk(app, num, 0) == 0)
			{
				// A speed that is not a multiple of 6 is reduced so a whole number of steps covers
				// one grid unit: speed 4 gives movesize 6, then (6 + 3) / 4 = 2 steps, then speed
				// 6 / 2 = 3.
				if (speed % (60 / (int)gameSystem.cel_move_cnt) != 0)
				{
					movesize = (short)((speed + 60 / (int)gameSystem.cel_move_cnt - 1) / (int)(60 / gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
					speed = (movesize + speed - 1) / speed;
					speed = (int)movesize / speed;
				}
				else
				{
					movesize = (short)speed;
				}
			}
			else if (movesize < speed)
			{
				movesize = (short)speed;
			}
		}
		// Bit 16 in code skips the position change, so the target stays at the current point.
		if ((code & 16) == 0)
		{
			if (num < 2)
			{
				app.ply_fmov_muki[num] = (sbyte)code;
				// The player's speed override applies only to ply_sub_num, and only while bits 2
				// and 128 of scr_hensu[3700] are both set.
				if (num == app.ply_sub_num && app.ply_spd_chg[num] != 0 && (app.scr_hensu[3700] & 2) != 0 && (app.scr_hensu[3700] & 128) != 0)
				{
					speed = (int)(movesize = (short)app.ply_spd_chg[num]);
				}
			}
			switch (code)
			{
			case 0:
				posX += (short)movesize;
				moveAddX = (short)((int)moveAddX + (int)movesize);
				// When snapping, the moving axis is rounded toward the motion (up for +, down for
				// -) and the other axis is floored: moving right to x 13 snaps to 18.
				if (snapToGrid || (app.move_masu_flg == 2 && num < 2) || (flr_hit_meeting != 0 && num == app.plyIdx))
				{
					posX = (short)((posX + 60 / (int)gameSystem.cel_move_cnt - 1) / (int)(60 / gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
					posY = (short)(posY / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
					break;
				}
				break;
			case 1:
				posY -= (short)movesize;
				moveAddY = (short)((int)moveAddY - (int)movesize);
				if (snapToGrid || (app.move_masu_flg == 2 && num < 2) || (flr_hit_meeting != 0 && num == app.plyIdx))
				{
					posX = (short)((int)posX / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
					posY = (short)(posY / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
					break;
				}
				break;
			case 2:
				posX -= (short)movesize;
				moveAddX = (short)((int)moveAddX - (int)movesize);
				if (snapToGrid || (app.move_masu_flg == 2 && num < 2) || (flr_hit_meeting != 0 && num == app.plyIdx))
				{
					posX = (short)((int)posX / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
					posY = (short)(posY / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
					break;
				}
				break;
			case 3:
				posY += (short)movesize;
				moveAddY = (short)((int)moveAddY + (int)movesize);
				if (snapToGrid || (app.move_masu_flg == 2 && num < 2) || (flr_hit_meeting != 0 && num == app.plyIdx))
				{
					posX = (short)((int)posX / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
					posY = (short)((posY + 60 / (int)gameSystem.cel_move_cnt - 1) / (int)(60 / gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
					break;
				}
				break;
			case 4:
				posX += (short)movesize;
				posY -= (short)movesize;
				moveAddX = (short)((int)moveAddX + (int)movesize);
				moveAddY = (short)((int)moveAddY - (int)movesize);
				// Diagonals fold into their horizontal part (4 and 7 to 0, 5 and 6 to 2), and that
				// folded code is what gchr_muki and gchr_old_move receive.
				code = 0;
				if (snapToGrid || (app.move_masu_flg == 2 && num < 2) || (flr_hit_meeting != 0 && num == app.plyIdx))
				{
					posX = (short)((posX + 60 / (int)gameSystem.cel_move_cnt - 1) / (int)(60 / gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
					posY = (short)(posY / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
					break;
				}
				break;
			case 5:
				posX -= (short)movesize;
				posY -= (short)movesize;
				moveAddX = (short)((int)moveAddX - (int)movesize);
				moveAddY = (short)((int)moveAddY - (int)movesize);
				code = 2;
				if (snapToGrid || (app.move_masu_flg == 2 && num < 2) || (flr_hit_meeting != 0 && num == app.plyIdx))
				{
					posX = (short)((int)posX / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
					posY = (short)(posY / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
					break;
				}
				break;
			case 6:
				posX -= (short)movesize;
				posY += (short)movesize;
				moveAddX = (short)((int)moveAddX - (int)movesize);
				moveAddY = (short)((int)moveAddY + (int)movesize);
				code = 2;
				if (snapToGrid || (app.move_masu_flg == 2 && num < 2) || (flr_hit_meeting != 0 && num == app.plyIdx))
				{
					posX = (short)((int)posX / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
					posY = (short)((posY + 60 / (int)gameSystem.cel_move_cnt - 1) / (int)(60 / gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
					break;
				}
				break;
			case 7:
				posX += (short)movesize;
				posY += (short)movesize;
				moveAddX = (short)((int)moveAddX + (int)movesize);
				moveAddY = (short)((int)moveAddY + (int)movesize);
				if (snapToGrid || (app.move_masu_flg == 2 && num < 2) || (flr_hit_meeting != 0 && num == app.plyIdx))
				{
					posX = (short)((posX + 60 / (int)gameSystem.cel_move_cnt - 1) / (int)(60 / gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
					posY = (short)((posY + 60 / (int)gameSystem.cel_move_cnt - 1) / (int)(60 / gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
				}
				code = 0;
				break;
			}
		}
		// While a player speed change leaves speed off the 6 grid, both coordinates are rounded up
		// onto it.
		if (num < 2 && app.ply_spd_chg[num] != 0 && speed % (60 / (int)gameSystem.cel_move_cnt) != 0)
		{
			posX = (short)((posX + 60 / (int)gameSystem.cel_move_cnt - 1) / (int)(60 / gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
			posY = (short)((posY + 60 / (int)gameSystem.cel_move_cnt - 1) / (int)(60 / gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
		}
		// A step that differs from speed is floored to the grid: 14 becomes 12.
		if ((int)movesize != speed && (int)movesize % (60 / (int)gameSystem.cel_move_cnt) != 0)
		{
			movesize = (short)((int)movesize / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
		}
		// Collision is tested only when both target coordinates lie on the 6-unit grid; off-grid
		// targets get hitAtr 0 and pass.
		int onGrid = 1;
		if (posX % (60 / (int)gameSystem.cel_move_cnt) != 0 || posY % (60 / (int)gameSystem.cel_move_cnt) != 0)
		{
			onGrid = 0;
		}
		// Flag 128 freezes the facing direction.
		if ((app.gchr_flg[num] & 128) == 0)
		{
			app.gchr_muki[num] = (sbyte)((byte)code & 15);
		}
		if ((code & 16) == 0 && speed != 0)
		{
			if (onGrid == 0)
			{
				hitAtr = 0;
			}
			else
			{
				hitAtr = this.mov_hit_chk(app, num, posX, posY, dirCode, 0);
				// On fast moves over a cell whose map value exceeds atrWlk[22], the whole cell
				// ahead (row 0 of nuru_chk_tbl, 60 units) is tested as well, and a wall there is
				// turned into the 8192 block mark.
				if (speed > 60 / (int)gameSystem.cel_move_cnt && hit_pow > app.atrWlk[22] && hitAtr < app.atrWlk[1])
				{
					int checkX = (app.gchr_x[num] + this.nuru_chk_tbl[(int)dirCode][0][0]) / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt);
					int checkY = (app.gchr_y[num] + this.nuru_chk_tbl[(int)dirCode][0][1]) / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt);
					hitAtr = this.mov_hit_chk(app, num, (short)checkX, (short)checkY, dirCode, 0);
					if (hitAtr >= app.atrWlk[1])
					{
						hitAtr = 8192;
					}
				}
			}
			// A value of atrWlk[1] or more, or bit 8192, means blocked.
			if (hitAtr >= app.atrWlk[1] || (hitAtr & 8192) != 0)
			{
				// A nonzero ply_hit_mst is spent on this blocked move and cleared, and no slide is
				// tried.
				if (num == app.plyIdx && app.ply_hit_mst != 0)
				{
					app.ply_hit_mst = 0;
				}
				else if ((flr_hit_meeting != 2 || num >= 2) && (flr_hit_meeting == 0 || num != app.plyIdx) && (nuruResult = this.chr_nuru_move_chk(app, num, dirCode, speed)) != 0)
				{
					// A slide is used only when the start cell value is at most atrWlk[3] or above
					// atrWlk[5]; in between, the move is marked 8192.
					if (hit_pow <= app.atrWlk[3] || hit_pow > app.atrWlk[5])
					{
						if ((app.scr_hensu[3700] & 12) != 0)
						{
							// With bits 4 or 8 of scr_hensu[3700], the per-axis add is the slide
							// distance clamped to speed by ply_mov_add_get.
							moveAddX = (short)this.ply_mov_add_get(app, (int)(app.nuru_xw - app.gchr_x[num]), speed);
							moveAddY = (short)this.ply_mov_add_get(app, (int)(app.nuru_yw - app.gchr_y[num]), speed);
						}
						posX = app.nuru_xw;
						posY = app.nuru_yw;
						if (speed > 60 / (int)gameSystem.cel_move_cnt && num < 2 && hitAtr >= app.atrWlk[1])
						{
							addMode = 2;
						}
						app.move_add_muki = (sbyte)app.nuru_vec;
						if ((app.gchr_flg[num] & 1160) == 0)
						{
							// Unless flags 8, 128 or 1024 are set, the character faces the slide
							// direction reduced to 0-3.
							app.gchr_muki[num] = (sbyte)((int)((byte)app.nuru_vec) & 3);
						}
						// hitAtr 3 marks the slide as passable; a result of 2 (a character in the
						// way) becomes the 8192 block instead.
						hitAtr = 3;
						if (nuruResult == 2)
						{
							hitAtr = 8192;
						}
					}
					else
					{
						hitAtr = 8192;
					}
				}
			}
			// Characters of type 1 may not enter a point occupied by types 2, 5, 9, 11, 12 or 15,
			// or where the search returns 256.
			if (app.gchr_char_type[num] == 1 && app.gchr_move_type[num] != 14 && (hitAtr & 8192) == 0)
			{
				hitChrIdx = this.gctrl_chr_idx_search(app, num, posX, posY, 0);
				if (hitChrIdx == 256 || (hitChrIdx != -1 && (app.gchr_char_type[hitChrIdx] == 2 || app.gchr_char_type[hitChrIdx] == 9 || app.gchr_char_type[hitChrIdx] == 5 || app.gchr_char_type[hitChrIdx] == 15 || app.gchr_char_type[hitChrIdx] == 11 || app.gchr_char_type[hitChrIdx] == 12)))
				{
					hitAtr = app.atrWlk[1];
				}
			}
			// The 8192 mark ends the move unless flg is 2 or the mover itself is of type 2, 5, 9,
			// 11, 12 or 15.
			if ((hitAtr & 8192) == 0 || flg == 2 || app.gchr_char_type[num] == 2 || app.gchr_char_type[num] == 5 || app.gchr_char_type[num] == 15 || app.gchr_char_type[num] == 9 || app.gchr_char_type[num] == 11 || app.gchr_char_type[num] == 12)
			{
				if (hitAtr < app.atrWlk[1] || (app.gchr_flg[num] & 262144) != 0 || flg == 3)
				{
					if (app.gchr_move_type[num] == 0 && app.plyIdx == num)
					{
						app.ply_old_x = app.gchr_x[num];
						app.ply_old_y = app.gchr_y[num];
						app.ply_now_x = (short)posX;
						app.ply_now_y = (short)posY;
					}
					if (app.gchr_move_type[num] == 5)
					{
						// Type 5 movers run the floor check at the old position before the target
						// is stored, and mov_flor_think after.
						this.mov_flor_hit_chk(app, num, (int)app.gchr_x[num], (int)app.gchr_y[num], 0);
					}
					app.gchr_old_move[num] = code;
					app.gchr_object_x[num] = (short)posX;
					app.gchr_object_y[num] = (short)posY;
					this.chr_height_set(app, num);
					// The first step is taken at once with eve -1; later frames continue it
					// through gctrl_gchr_move_add.
					this.gctrl_gchr_move_add(app, num, addMode, -1);
					if (app.gchr_move_type[num] == 5)
					{
						this.mov_flor_think(app, num, posX, posY);
					}
				}
				else if (app.gchr_move_type[num] == 10)
				{
					// Type 10 backs up in whole cells opposite its move direction while hit_chk
					// stays under atrWlk[2], taking each next point from hitX/hitY, then lands
					// both position and target there.
					sbyte backDir = (sbyte)((int)(app.gchr_move_muki[num] + 2) & 3);
					short backX = app.gchr_object_x[num];
					short backY = app.gchr_object_y[num];
					while (this.hit_chk(app, backX, backY, backDir, 60) < app.atrWlk[2])
					{
						backX = app.hitX;
						backY = app.hitY;
					}
					app.gchr_x[num] = (app.gchr_object_x[num] = backX);
					app.gchr_y[num] = (app.gchr_object_y[num] = backY);
					app.genCnt = this.gctrl_chr_idx_search(app, num, backX, backY, 1);
				}
				else if (app.gchr_move_type[num] == 11)
				{
					app.gchr_move_muki[num] = (sbyte)((int)(app.gchr_move_muki[num] + 2) & 3);
				}
				else if (app.gchr_move_type[num] == 12)
				{
					// Type 12 sets flag 16 and asks for a map redraw.
					app.gchr_flg[num] |= 16;
					app.map_rewrite_flg = 1;
				}
				else if (app.gchr_move_type[num] == 13)
				{
					// Mask -33554561 clears flag bits 128 and 33554432.
					app.gchr_atr_type[num] = 2;
					app.gchr_move_type[num] = 1;
					app.gchr_hp[num] = 0;
					app.gchr_flg[num] &= -33554561;
				}
				else
				{
					// The stop counter saturates at 80.
					if (app.gchr_stp_cnt[num] < 80)
					{
						app.gchr_stp_cnt[num]++;
					}
					if (num == app.plyIdx)
					{
						app.movKey = 0;
						if (app.worpWalk != 0)
						{
							app.worpWalk = (app.worpWalkOld = 1);
							app.player_walk_end_flg |= 4;
						}
						else if ((app.scr_hensu[3700] & 16) == 0)
						{
							// The counter goes 0, 1, 2 on blocked pushes; on the next one it
							// resets to 0 and a jump is tried toward the facing direction.
							if (app.ply_jmp_cnt > 1)
							{
								int jumpDir = (int)(app.gchr_muki[num] & 3);
								app.ply_jmp_cnt = 0;
								if (this.ply_jump_chk(app, (int)posX, (int)posY, (sbyte)jumpDir) > 0)
								{
									app.gchr_muki[num] = (sbyte)jumpDir;
									app.scr_hensu[3700] |= 16;
									app.gchr_flg[num] |= 64;
									if ((app.scr_hensu[3700] & 4) != 0)
									{
										// With bit 4 of scr_hensu[3700], the ply_act_num character
										// copies the new facing.
										app.gchr_muki[app.ply_act_num] = (app.gchr_move_muki[app.ply_act_num] = app.gchr_muki[num]);
									}
									app.ply_sub_jmp_vec = app.gchr_muki[num];
									this.ply_status_init(app);
									this.ply_act_init(app, app.plyIdx, 10);
								}
							}
							else
							{
								app.ply_jmp_cnt++;
							}
						}
					}
					else if ((app.gchr_flg[num] & 16777216) != 0)
					{
						if (app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & 67108864) == 0)
						{
							app.gchr_out_cnt[num] = 16;
						}
						// Mask -84410433 clears flag bits 64, 524288, 16777216 and 67108864.
						app.gchr_flg[num] &= -84410433;
						app.gchr_dam_acm[num] = 0;
						app.mst_mov_typ[num] = 0;
					}
				}
			}
			else if (app.gchr_hp[num] > 0)
			{
				// This path handles 8192-blocked moves of ordinary movers that are still alive.
				if (app.gchr_stp_cnt[num] < 80)
				{
					app.gchr_stp_cnt[num]++;
				}
				if (num == app.plyIdx)
				{
					app.movKey = 0;
					if ((hitAtr & 8192) != 0 && app.worpWalk > 0)
					{
						app.worpWalk = (app.worpWalkOld = 0);
					}
					// If the slide stopped at a character (result 2), that character is looked for
					// along the slide direction instead of the move direction.
					int dir_vec = (nuruResult != 2) ? ((int)app.gchr_move_muki[num]) : ((int)app.nuru_vec);
					int talkIdx = this.talk_chk(app, app.plyIdx, (int)app.gchr_x[app.plyIdx], (int)app.gchr_y[app.plyIdx], (sbyte)dir_vec, 1);
					if (talkIdx != -1 && (app.gchr_flg[app.plyIdx] & 192) == 0 && app.gchr_char_type[talkIdx] == 1 && app.gchr_hp[talkIdx] > 0 && num == 0)
					{
						if ((app.scr_hensu[3700] & 12) != 0 || !this.char_atr_chk(app, num, dir_vec, talkIdx))
						{
							if (app.gchr_stp_cnt[talkIdx] != 0 && app.gchr_out_cnt[talkIdx] == 0 && app.gchr_move_type[talkIdx] != 9)
							{
								// A type 1 character that has stood still turns one quarter either
								// way from the player's facing, chosen by the low bit of srnd, and
								// its stop counter restarts.
								app.gchr_muki[talkIdx] = (sbyte)((app.gchr_muki[app.plyIdx] + (((this.srnd(app) & 1) != 0) ? 1 : -1)) & 3);
								app.gchr_flg[talkIdx] |= 1024;
								app.gchr_stp_cnt[talkIdx] = 0;
							}
						}
					}
				}
				else if ((app.gchr_flg[num] & 16777216) != 0)
				{
					if (app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & 67108864) == 0)
					{
						app.gchr_out_cnt[num] = 16;
					}
					app.gchr_flg[num] &= -84410433;
					app.mst_mov_typ[num] = 0;
				}
				else if (app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= 13)
				{
					// Move types 10-13 look for a character at the target and, if it is alive,
					// store its index in scr_hensu[11] before starting the event check.
					app.worp_on_flg = 1;
					app.genCnt = this.gctrl_chr_idx_search(app, num, posX, posY, 1);
					if (app.genCnt != -1 && app.gchr_hp[app.genCnt] > 0)
					{
						app.scr_hensu[11] = (short)app.genCnt;
						this.Scr_event_go_chk(app, (short)num);
					}
					if (app.gchr_move_type[num] == 13)
					{
						app.gchr_move_type[num] = 1;
						app.gchr_hp[num] = 0;
						app.gchr_flg[num] &= -33554561;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Returns 2 on reaching gchr_object_x/y, 255 while still moving or held by a think count, and
	/// 0 when the player's carry-on into the next cell is blocked. eve -1 is the normal walking
	/// call; any other value returns right after the position update.
	/// </summary>
	private int gctrl_gchr_move_add(gameSystem.GameLib app, int num, int mode, int eve)
	{
		int result;
		int key_new;
		int atrHit;
		short diffX;
		short diffY;
		short absX;
		short absY;
		int spd;
		int step = 0;
		int addX;
		int addY;
		int fmovX = 0;
		int fmovY = 0;
		int diffFx = 0;
		int diffFy = 0;
		if (eve == -1 && num == app.plyIdx)
		{
			this.player_old_mov = 2;
		}
		addX = (addY = 0);
		spd = app.gchr_spd[num];
		if (eve == -1)
		{
			if (app.plyIdx == num)
			{
				app.old_speed = spd;
			}
			// For ply_sub_num outside script locks, speed follows old_speed, or half a grid step
			// (3) when it is -1.
			if (app.ply_sub_num == num && !this.Scr_lock_chk(app) && app.move_chr_cnt == 0 && (app.scr_hensu[3700] & 3) == 0)
			{
				if (app.old_speed != -1)
				{
					spd = app.old_speed;
				}
				else
				{
					spd = 60 / (int)gameSystem.cel_move_cnt / 2;
				}
			}
			if (num < 2 && app.ply_spd_chg[num] != 0)
			{
				spd = app.ply_spd_chg[num];
			}
		}
		result = 2;
		// The pushed character waits out gchr_think_cnt, losing one per call, before it moves.
		if (app.pshChr == num && app.gchr_think_cnt[num] != 0)
		{
			app.gchr_think_cnt[num]--;
			return 255;
		}
		absX = (diffX = (short)(app.gchr_object_x[num] - app.gchr_x[num]));
		absY = (diffY = (short)(app.gchr_object_y[num] - app.gchr_y[num]));
		if (absX < 0)
		{
			absX *= -1;
		}
		if (absY < 0)
		{
			absY *= -1;
		}
		// The player moves in 16.16 fixed point (65536 per unit), so fractional diagonal steps add
		// up.
		if (num == app.plyIdx && eve == -1)
		{
			int targetX = app.gchr_object_x[num] * 65536;
			int targetY = app.gchr_object_y[num] * 65536;
			fmovX = app.ply_fmov_x[num];
			fmovY = app.ply_fmov_y[num];
			int moveX;
			diffFx = (moveX = targetX - app.ply_fmov_x[num]);
			int moveY;
			diffFy = (moveY = targetY - app.ply_fmov_y[num]);
			if (app.ply_fmov_spd[num] != 0)
			{
				step = app.ply_fmov_spd[num];
			}
			else
			{
				step = spd * 65536;
			}
			// While a key change is pending or effects 3-5 run, the diagonal step keeps full
			// speed.
			if (app.chg_key_flg != 0L || ((app.ply_efe_num >= 3 && app.ply_efe_num <= 5) && app.ply_efe_cnt >= 0))
			{
			}
			else if (diffFx != 0 && diffFy != 0)
			{
				// Diagonal steps are scaled by 49152 / 65536 = 0.75 with a floor of 0.75 units:
				// speed 6 gives 4.5 units per axis.
				int minStep = 49152;
				long scaled = (long)step;
				scaled *= (long)minStep;
				scaled /= 65536L;
				step = (int)scaled;
				if (step < minStep)
				{
					step = minStep;
				}
				app.ply_buf_chk = 0;
			}
			if (diffFx > 0)
			{
				addX = step;
			}
			else if (diffFx < 0)
			{
				addX = step * -1;
			}
			if (diffFy > 0)
			{
				addY = step;
			}
			else if (diffFy < 0)
			{
				addY = step * -1;
			}
			// ply_fmov_x/y take the full step and may pass the target, while the local copy below
			// is clamped to it; the leftover is used for carrying on after arrival.
			app.ply_fmov_x[num] += addX;
			app.ply_fmov_y[num] += addY;
			if (moveX < 0)
			{
				moveX *= -1;
			}
			if (moveY < 0)
			{
				moveY *= -1;
			}
			if (moveX > step)
			{
				moveX = step;
			}
			if (moveY > step)
			{
				moveY = step;
			}
			if (diffFx < 0)
			{
				moveX *= -1;
			}
			if (diffFy < 0)
			{
				moveY *= -1;
			}
			fmovX += moveX;
			fmovY += moveY;
			// Example: step 6 from x 57 toward 60 leaves ply_fmov_x at 63 and gchr_x at 60.
			app.gchr_x[num] = (short)(fmovX / 65536);
			app.gchr_y[num] = (short)(fmovY / 65536);
			if (fmovX != targetX || fmovY != targetY)
			{
				this.shared_data.sys_window_flg |= 16;
				result = 255;
				if (app.atrWlk[5] > 0)
				{
					atrHit = this.talk_chk(app, num, (int)app.gchr_x[num], (int)app.gchr_y[num], (sbyte)app.ply_fmov_muki[num], 3);
					// A talk_chk mode 3 value in (atrWlk[3], atrWlk[5]] calls srip_spc_key_set
					// unless spike_chk is true.
					if (atrHit > app.atrWlk[3] && atrHit <= app.atrWlk[5] && !this.spike_chk(app))
					{
						this.srip_spc_key_set(app);
					}
				}
			}
			else
			{
				// mode 2 (a fast slide into a wall) drops any overshoot on arrival.
				if (mode == 2)
				{
					app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
					app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
				}
				if (app.chg_key_flg != 0L)
				{
					app.chg_key_flgw = -1L;
				}
			}
		}
		else
		{
			// Other characters, and event calls, move whole units, at most spd per axis.
			if (absX > (short)spd)
			{
				absX = (short)spd;
			}
			if (absY > (short)spd)
			{
				absY = (short)spd;
			}
			if (diffX < 0)
			{
				absX *= -1;
			}
			if (diffY < 0)
			{
				absY *= -1;
			}
			app.gchr_x[num] += absX;
			app.gchr_y[num] += absY;
			if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num])
			{
				if (num == app.ply_sub_num && eve == -1)
				{
					// When ply_sub_num's event-free step falls short, old_speed is reset to -1.
					app.old_speed = -1;
				}
				result = 255;
			}
			if (num < 2)
			{
				// Characters 0 and 1 keep their fixed-point position matching the whole-unit one.
				app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
				app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
			}
		}
		if (eve != -1)
		{
			return result;
		}
		if (result == 2 && num == app.plyIdx)
		{
			app.player_walk_end_flg |= 4;
			if (app.scr_hensu[304] == 0 && !this.Scr_lock_chk(app) && app.scr_msg_wait == 0)
			{
				app.dmg_yuka_chk = 1;
			}
			// A leftover from overshoot is used only if the held direction matches ply_fmov_muki.
			if (fmovX != app.ply_fmov_x[num] || fmovY != app.ply_fmov_y[num])
			{
				int keyVec = -1;
				if ((app.gchr_flg[num] & 1024) == 0)
				{
					// The direction comes from the joypad when sys_save[28] > 1 or joy has any of
					// bits 201, otherwise from the queued next-position key; flag 1024 leaves it
					// at -1.
					if (app.sys_save[28] > 1 || (app.joy & 201L) != 0L)
					{
						keyVec = this.key_vect_get(app.joy);
						if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
						{
							this.ply_next_pos_init(app);
						}
					}
					else
					{
						keyVec = this.key_vect_get(this.ply_next_pos_key_get(app));
					}
				}
				if (keyVec == (int)app.ply_fmov_muki[num])
				{
					int nextX;
					int nextY;
					int fmovNextX;
					// The next point adds one more step to the overshot position and rounds toward
					// the motion: from 63 plus 6 it gives 72, and objX 63 becomes 66.
					int objX = (fmovNextX = app.ply_fmov_x[num]);
					if (addX != 0)
					{
						fmovNextX += addX;
						nextX = fmovNextX / 65536;
					}
					else
					{
						nextX = fmovNextX / 65536;
					}
					objX /= 65536;
					if (diffFx > 0)
					{
						nextX = (nextX + (60 / (int)gameSystem.cel_move_cnt - 1)) / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt);
						objX = (objX + (60 / (int)gameSystem.cel_move_cnt - 1)) / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt);
					}
					else if (diffFx < 0)
					{
						nextX = nextX / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt);
						objX = objX / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt);
					}
					int fmovNextY;
					int objY = (fmovNextY = app.ply_fmov_y[num]);
					if (addY != 0)
					{
						fmovNextY += addY;
						nextY = fmovNextY / 65536;
					}
					else
					{
						nextY = fmovNextY / 65536;
					}
					objY /= 65536;
					if (diffFy > 0)
					{
						nextY = (nextY + (60 / (int)gameSystem.cel_move_cnt - 1)) / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt);
						objY = (objY + (60 / (int)gameSystem.cel_move_cnt - 1)) / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt);
					}
					else if (diffFy < 0)
					{
						nextY = nextY / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt);
						objY = objY / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt);
					}
					bool blocked = false;
					// A character found ahead blocks if its move type is 16, or else if
					// Scr_event_go_chk_sub reports so.
					key_new = this.talk_chk(app, num, (int)((short)nextX), (int)((short)nextY), (sbyte)keyVec, 0);
					if (key_new != -1)
					{
						if (app.gchr_move_type[key_new] == 16)
						{
							blocked = true;
						}
						else
						{
							blocked = this.Scr_event_go_chk_sub(app, (short)key_new, 1);
						}
					}
					else
					{
						app.bk_talk_id = key_new;
						app.makParCnt = 0;
					}
					if (!blocked)
					{
						// map_fal_chk, or a mode 99 talk_chk value in [0, atrWlk[3]], also blocks.
						if (this.map_fal_chk(app, num) != 0)
						{
							blocked = true;
						}
						else
						{
							key_new = this.talk_chk(app, num, (int)((short)nextX), (int)((short)nextY), (sbyte)keyVec, 99);
							if (key_new >= 0 && app.atrWlk[3] > 0 && key_new <= app.atrWlk[3])
							{
								blocked = true;
							}
						}
					}
					if (!blocked)
					{
						atrHit = this.mov_hit_chk(app, num, (short)nextX, (short)nextY, app.ply_fmov_muki[num], 0);
						// Diagonal directions (bit 4) also test the full cell ahead, as in
						// gctrl_gchr_move.
						if ((app.ply_fmov_muki[num] & 4) != 0 && atrHit < app.atrWlk[1] && (atrHit & 8192) == 0)
						{
							sbyte fmovDir = app.ply_fmov_muki[num];
							int checkX = (app.gchr_x[num] + this.nuru_chk_tbl[(int)fmovDir][0][0]) / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt);
							int checkY = (app.gchr_y[num] + this.nuru_chk_tbl[(int)fmovDir][0][1]) / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt);
							atrHit = this.mov_hit_chk(app, num, (short)checkX, (short)checkY, fmovDir, 0);
							if (atrHit >= app.atrWlk[1])
							{
								atrHit = 8192;
							}
						}
						if (atrHit < app.atrWlk[1] && (atrHit & 8192) == 0)
						{
							// The move continues from the overshot position toward the rounded
							// objX/objY without a stop frame.
							app.gchr_x[num] = (short)(app.ply_fmov_x[num] / 65536);
							app.gchr_y[num] = (short)(app.ply_fmov_y[num] / 65536);
							app.gchr_object_x[num] = (short)objX;
							app.gchr_object_y[num] = (short)objY;
							app.player_walk_end_flg &= -5;
							this.shared_data.sys_window_flg |= 16;
							result = 255;
							if (app.atrWlk[5] > 0)
							{
								atrHit = this.talk_chk(app, num, (int)((short)nextX), (int)((short)nextY), app.ply_fmov_muki[num], 3);
								if (atrHit > app.atrWlk[3] && atrHit <= app.atrWlk[5] && !this.spike_chk(app))
								{
									this.srip_spc_key_set(app);
								}
							}
							this.boots_ctrl(app);
						}
					}
					else
					{
						// Returns 0 when the carry-on is blocked by a character or map check.
						result = 0;
					}
				}
			}
			if (result != 255)
			{
				// Without a carry-on, the fixed-point position is reset onto the stopping point.
				app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
				app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
				if (mode == 1)
				{
					if (app.atrWlk[5] > 0)
					{
						atrHit = this.talk_chk(app, num, (int)app.gchr_x[num], (int)app.gchr_y[num], (sbyte)app.ply_fmov_muki[num], 3);
						if (atrHit > app.atrWlk[3] && atrHit <= app.atrWlk[5] && !this.spike_chk(app))
						{
							this.srip_spc_key_set(app);
						}
					}
					this.boots_ctrl(app);
				}
			}
		}
		// With bits 2 and 128 of scr_hensu[3700], speed and direction of an ongoing player step
		// are copied to chr_ind_spd/chr_ind_muki.
		if (result == 255 && num == app.plyIdx && (app.scr_hensu[3700] & 130) == 130)
		{
			app.chr_ind_spd = spd;
			app.chr_ind_muki = (sbyte)app.ply_fmov_muki[num];
		}
		if (app.gchr_move_type[num] == 0 && num == app.plyIdx)
		{
			app.ply_buf_chk = 0;
		}
		return result;
	}

	/// <summary>
	/// One step of at most speed toward a distance dis on one axis: -7 at speed 4 gives -4, 3 gives 3.
	/// </summary>
	private int ply_mov_add_get(gameSystem.GameLib app, int dis, int speed)
	{
		if (dis > speed)
		{
			return speed;
		}
		if (dis < -speed)
		{
			return -speed;
		}
		return dis;
	}

	/// <summary>
	/// Returns 1 when nuru_xw/nuru_yw and nuru_vec hold a usable move, 2 when a type 1 character
	/// that passes char_atr_chk blocks it, and 0 otherwise. Only type 0 characters without flags
	/// 1024 or 262144 get past the checks before the loop.
	/// </summary>
	private int chr_nuru_move_chk(gameSystem.GameLib app, int num, int vec, int speed)
	{
		if (app.sys_save[28] == 0 && app.ply_next_pos_x != -1)
		{
			return 0;
		}
		if (app.gchr_char_type[num] != 0 || (app.gchr_flg[num] & 1024) != 0 || app.worpWalkOld > 0)
		{
			return 0;
		}
		if (app.gchr_char_type[num] == 0 && (app.ply_fal_flg >= 2 || (app.scr_hensu[3700] & 128) != 0))
		{
			return 0;
		}
		if ((app.gchr_flg[num] & 262144) != 0)
		{
			return 0;
		}
		int result = 0;
		app.nuru_vec = 0;
		int tblIdx;
		// Fast moves start at row 0, slow ones at row 2 of the direction's entry in nuru_chk_tbl.
		if (speed > 60 / (int)gameSystem.cel_move_cnt)
		{
			tblIdx = 0;
		}
		else
		{
			tblIdx = 2;
		}
		int hitIdx = 0;
		while (true)
		{
			if (hitIdx == 0)
			{
				int chkX;
				int chkY;
				// Candidate points are floored to the 6-unit grid.
				chkX = (app.nuru_xw = (short)((app.gchr_x[num] + this.nuru_chk_tbl[vec][tblIdx][0]) / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt)));
				chkY = (app.nuru_yw = (short)((app.gchr_y[num] + this.nuru_chk_tbl[vec][tblIdx][1]) / (60 / (int)gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt)));
				app.nuru_vec = this.nuru_chk_tbl[vec][tblIdx][2];
				// Row 2 adds a land and character test; for straight moves the test point comes
				// from muki_pos_get with distance 6.
				if (tblIdx > 0)
				{
					if (app.gchr_move_muki[num] <= 3)
					{
						chkX = this.muki_pos_get(app, 0, app.nuru_xw, app.gchr_move_muki[num], 60 / (int)gameSystem.cel_move_cnt);
						chkY = this.muki_pos_get(app, 1, app.nuru_yw, app.gchr_move_muki[num], 60 / (int)gameSystem.cel_move_cnt);
					}
					if (this.land_hit_chk(app, num, chkX, chkY) != 0)
					{
						hitIdx = this.squ_hit_chk(app, num, chkX, chkY, 0);
						// Landing nowhere returns 0, unless gctrl_ex_worp_hit_chk reports nonzero;
						// then hitIdx stays -1.
						if (hitIdx == -1 && this.gctrl_ex_worp_hit_chk(app, num, (short)chkX, (short)chkY) == 0)
						{
							return 0;
						}
						if (hitIdx >= 0)
						{
							if (app.scr_flg[15] != 0)
							{
								return 0;
							}
							sbyte imageNum = app.gchr_image_num[hitIdx];
							// Image number 1 returns 2 or 0; any other character found is ignored
							// by resetting hitIdx to 0.
							if (imageNum == 1)
							{
								if (app.gchr_char_type[num] == 0 && app.gchr_char_type[hitIdx] == 1 && this.char_atr_chk(app, app.plyIdx, app.nuru_vec, hitIdx))
								{
									return 2;
								}
								return 0;
							}
							hitIdx = 0;
						}
					}
				}
			}
			tblIdx++;
			// A -2 marker tests the candidate with mov_hit_chk and returns 1 if it is passable,
			// else skips to the next row. A -1 marker returns 1 only if hitIdx is negative, and
			// otherwise ends the search with 0.
			if (this.nuru_chk_tbl[vec][tblIdx][0] == -1)
			{
				if (this.nuru_chk_tbl[vec][tblIdx][1] == -2)
				{
					if (hitIdx == 0)
					{
						hitIdx = this.mov_hit_chk(app, num, app.nuru_xw, app.nuru_yw, (sbyte)((int)((byte)vec) & 3), 0);
					}
					if (hitIdx >= 0 && hitIdx < app.atrWlk[1] && (hitIdx & 8192) == 0)
					{
						result = 1;
						break;
					}
					tblIdx++;
					hitIdx = 0;
				}
				else
				{
					if (hitIdx < 0)
					{
						result = 1;
						break;
					}
					if (this.nuru_chk_tbl[vec][tblIdx][1] == -1)
					{
						break;
					}
					tblIdx++;
					hitIdx = 0;
				}
			}
		}
		return result;
	}
}
