/*
 * Handles character growth, skill lists and tactics for the party menus, keeping persistent values
 * in the short array app.scr_hensu, where scr_hensu[269 + slot] is read as a party slot's
 * character id. On the growth board path, menu_growthBoard_init calls GrowthBoardInit to build
 * each character's cells from growth_board_tbl and the open bits, then registers the uGUIMenu
 * ctrl, draw and ret methods with add_menu. OpenGrowthNode spends GP and sets a bit, and
 * updateGrowthBoard applies the stats gathered in uGUIMenu.Chara through AddCharaParam and then
 * rebuilds the boards. The skill list menu runs each frame in menu_stat_skill_ctrl, switching
 * between selPos modes, and menu_stat_skill_ret restores what it saved. The tactics menu keeps one
 * tactic per character at scr_hensu[1013 + id]: menu_tactics_ctrl writes it, and the draw and
 * cursor code read it.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public partial class gameSystem
{
	/// <summary>
	/// Adds each stat of c to character c.ID through stat_add_set, using stat indices 2 to 5 for
	/// STR, VIT, MND and SPD and 0 and 1 for MaxHP and MaxMP. It then adds MaxHP once more through
	/// sint_add2 on indices 394 + ID and 1115 + ID, and adds MaxMP through add_chr_sp.
	/// </summary>
	public void AddCharaParam(gameSystem.GameLib app, uGUI.CharaStatus c)
	{
		this.stat_add_set(app, c.ID, 2, c.STR, 1);
		this.stat_add_set(app, c.ID, 3, c.VIT, 1);
		this.stat_add_set(app, c.ID, 4, c.MND, 1);
		this.stat_add_set(app, c.ID, 5, c.SPD, 1);
		this.stat_add_set(app, c.ID, 0, c.MaxHP, 1);
		this.stat_add_set(app, c.ID, 1, c.MaxMP, 1);
		this.sint_add2(app, app.scr_hensu, 394 + c.ID, 1115 + c.ID, c.MaxHP);
		this.add_chr_sp(app, c.ID, c.MaxMP);
	}

	/// <summary>
	/// Returns how many growth boards character chr has open, from 1 to 3. Flag 442 opens three for
	/// everyone. Otherwise characters 0 and 1 share flag 406, character 2 uses flag 411, character
	/// 3 uses flag 420, and any other character gets 1. Example: chr 2 with flag 411 = 1 and flag
	/// 442 = 0 gives 2. GrowthBoardInit uses this as the board count, and the open bits sit at chr
	/// * 3 + board, so 3 stays inside one character's slots.
	/// </summary>
	public int BoardOpenNum(gameSystem.GameLib app, int chr)
	{
		if (app.scr_flg[442] >= 1)
		{
			return 3;
		}
		if (chr == 0 || chr == 1)
		{
			return (app.scr_flg[406] >= 1) ? 2 : 1;
		}
		if (chr == 2)
		{
			return (app.scr_flg[411] >= 1) ? 2 : 1;
		}
		if (chr != 3)
		{
			return 1;
		}
		return (app.scr_flg[420] >= 1) ? 2 : 1;
	}

	/// <summary>
	/// Reads the per-character energy value that SetEnergy stores and clamps.
	/// </summary>
	public int GetEnergy(gameSystem.GameLib app, int chr)
	{
		return (int)app.scr_hensu[26403 + chr];
	}

	/// <summary>
	/// The value goes through a short cast first, then is clamped to 0..9999. For example, -5 is
	/// stored as 0 and 12000 as 9999.
	/// </summary>
	public void SetEnergy(gameSystem.GameLib app, int chr, int value)
	{
		app.scr_hensu[26403 + chr] = (short)value;
		if (app.scr_hensu[26403 + chr] < 0)
		{
			app.scr_hensu[26403 + chr] = 0;
		}
		if (app.scr_hensu[26403 + chr] > 9999)
		{
			app.scr_hensu[26403 + chr] = 9999;
		}
	}

	/// <summary>
	/// Builds 13 display values for character chr. Slot 0 is scr_hensu[738 + chr] plus one. Slots 1
	/// to 4 come from chr_para_get with indices 6, 8, 7 and 9, in that order. Slot 5 is weapon
	/// attack and slot 6 is defense. Slots 7 and 8 come from chr_para_get 2 and 3. Slots 9 and 10
	/// are sums of three slots each, slot 11 is energy, and slot 12 is a sint_get value at 746 +
	/// chr * 2, two entries per character.
	/// </summary>
	public int[] GetParam(gameSystem.GameLib app, int chr)
	{
		int[] para_tbl = new int[13];
		para_tbl[0] = (int)(app.scr_hensu[738 + chr] + 1);
		para_tbl[1] = this.chr_para_get(app, chr, 6);
		para_tbl[2] = this.chr_para_get(app, chr, 8);
		para_tbl[3] = this.chr_para_get(app, chr, 7);
		para_tbl[4] = this.chr_para_get(app, chr, 9);
		para_tbl[5] = this.get_equ_wep_atk(app, chr, 0);
		// para_ref is the same array as para_tbl, so writing through it fills slot 6.
		int[] para_ref = para_tbl;
		int para_idx = 6;
		// Base defense is the sum of four per-character slots; the armor bonus below is added to
		// it.
		int def_base = (int)(app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr]);
		int amr_def;
		// Only armor ids of 220 and above index amr_def_tbl, shifted down by 220: id 223 reads
		// amr_def_tbl[3]. Lower ids add nothing.
		if ((int)app.scr_hensu[522 + chr] >= 220)
		{
			amr_def = (int)this.amr_def_tbl[(int)app.scr_hensu[522 + chr] - 220];
		}
		else
		{
			amr_def = 0;
		}
		para_ref[para_idx] = def_base + amr_def;
		para_tbl[7] = this.chr_para_get(app, chr, 2);
		para_tbl[8] = this.chr_para_get(app, chr, 3);
		para_tbl[9] = (int)(app.scr_hensu[506 + chr] + app.scr_hensu[578 + chr] + app.scr_hensu[952 + chr]);
		para_tbl[10] = (int)(app.scr_hensu[498 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[960 + chr]);
		para_tbl[11] = (int)app.scr_hensu[26403 + chr];
		para_tbl[12] = this.sint_get(app, app.scr_hensu, 746 + chr * 2);
		return para_tbl;
	}

	public string GetName(gameSystem.GameLib app, int id)
	{
		return this.get_chr_name(app, id);
	}

	/// <summary>
	/// Tests bit id of the job bits in scr_hensu[3500 + chr]. For example, id 3 tests mask 8.
	/// </summary>
	public bool JobFlag(gameSystem.GameLib app, int chr, int id)
	{
		return (int)(app.scr_hensu[3500 + chr] & 1 << id) != 0;
	}

	/// <summary>
	/// A direct table lookup with no range check; an id outside 0-15 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public int GetPassiveSkillID(int id)
	{
		return (int)this.job_passive_skill_tbl[id];
	}

	/// <summary>
	/// Each job has three names in job_str_tbl, one per level tier, where the tier is lv / 5 capped
	/// at 2. Example: lv 7, job 4 gives 12 + 1 = 13. Any lv of 15 or more uses tier 2.
	/// </summary>
	public string GetJobName(int lv, int job)
	{
		int job_idx = job * 3;
		int lv_tier = lv / 5;
		if (lv_tier >= 3)
		{
			lv_tier = 2;
		}
		job_idx += lv_tier;
		return this.job_str_tbl[job_idx];
	}

	/// <summary>
	/// Per-frame input for the skill list. A shown break combo list takes the whole frame.
	/// Otherwise three shortcut key masks can pick a group, a slot on the page or a party slot.
	/// After that, selPos picks the mode: 2 is the group selector (sel_ctrl), 0 is the character
	/// row, and 1 is the item list. The item list has 8 entries per page, and its cursor steps by
	/// 2, so itemIdx % 2 is kept as the entry's column.
	/// </summary>
	private void menu_stat_skill_ctrl(gameSystem.GameLib app)
	{
		// sc_chr_chg becomes 2 when a shortcut key switched the character this frame. That forces the
		// character-change reset below even when selPos is not 0.
		int sc_chr_chg = 0;
		int page_size = 8;
		int key_used = 0;
		// The party slot on entry; it is compared at the character-change check to see whether
		// left/right or a shortcut changed the slot this frame.
		int entry_chr = (int)app.show_chr;
		if (app.bcombo_list_show != 0)
		{
			this.menu_bcombo_ctrl(app);
			return;
		}
		// Shortcuts are read only when none of the joyCnt bits 1, 8, 64, 128 and 1024 read by the
		// cursor code are held, and no horizontal slide is under way.
		if ((app.joyCnt & 1225L) == 0L && app.menu_pos_add_x == 0)
		{
			if ((app.joyTrg & 507904L) != 0L)
			{
				// The index from get_sc_key_idx becomes the new group directly.
				int sc_key_idx = this.get_sc_key_idx(app.joyTrg & 507904L);
				// Picking a different group resets the list position and rebuilds the list for
				// that group.
				if (app.selGrp != sc_key_idx)
				{
					this.snd_req_sub(app, 24, 1);
					app.selGrp = sc_key_idx;
					app.itemIdx = 0;
					app.itemIdxSta = 0;
					if (app.selSys == 0)
					{
						// selSys 0 lists the character's own skills, using the character id of the
						// shown party slot.
						this.use_zoku_set(app, (int)app.scr_hensu[269 + (int)app.show_chr], 1);
						this.use_skill_list_set(app, 0, (int)app.scr_hensu[269 + (int)app.show_chr], 4);
						this.sel_ctrl_init(app, 1, (int)app.selGrp, (int)app.use_zoku_max);
					}
					else
					{
						// Any other selSys filters skills by the item saved in bcombo_work_bk[1].
						// Its ace_use_skill_type_tbl row (item id minus 300) holds (kind, column 6
						// value, skill type) triples. Kind 0 triples search the skill range of
						// item_dat_tbl[item][1] when the group is not 4. Kind 1 triples search
						// range 4 plus the character id when the group is 4. Each matching skill
						// is appended to have_item_list.
						int item_id = (int)app.bcombo_work_bk[1];
						app.have_item_list_max = 0;
						int triple_max = this.ace_use_skill_type_tbl[item_id - 300].Length / 3;
						for (int i = 0; i < triple_max; i++)
						{
							if ((int)app.use_zoku_tbl[(int)app.selGrp] != 4 && this.ace_use_skill_type_tbl[item_id - 300][i * 3] == 0)
							{
								// A skill range k runs from skl_start_tbl[k] up to, but not
								// including, skl_start_tbl[k] + skl_max_tbl[k].
								int skill_idx = this.skl_start_tbl[this.item_dat_tbl[item_id][1]];
								while (skill_idx < this.skl_start_tbl[this.item_dat_tbl[item_id][1]] + this.skl_max_tbl[this.item_dat_tbl[item_id][1]])
								{
									if ((int)this.skill_type_tbl[skill_idx] == (int)this.ace_use_skill_type_tbl[item_id - 300][i * 3 + 2] && this.skill_data_tbl[skill_idx][6] == (short)this.ace_use_skill_type_tbl[item_id - 300][i * 3 + 1])
									{
										short[] have_item_list = app.have_item_list;
										short list_idx = app.have_item_list_max;
										app.have_item_list_max = (short)(list_idx + 1);
										have_item_list[(int)list_idx] = (short)skill_idx;
									}
									skill_idx++;
								}
							}
							else if ((int)app.use_zoku_tbl[(int)app.selGrp] == 4 && this.ace_use_skill_type_tbl[item_id - 300][i * 3] == 1)
							{
								int skill_idx = this.skl_start_tbl[4 + (int)app.scr_hensu[269 + (int)app.show_chr]];
								while (skill_idx < this.skl_start_tbl[4 + (int)app.scr_hensu[269 + (int)app.show_chr]] + this.skl_max_tbl[4 + (int)app.scr_hensu[269 + (int)app.show_chr]])
								{
									if ((int)this.skill_type_tbl[skill_idx] == (int)this.ace_use_skill_type_tbl[item_id - 300][i * 3 + 2] && this.skill_data_tbl[skill_idx][6] == (short)this.ace_use_skill_type_tbl[item_id - 300][i * 3 + 1])
									{
										short[] have_item_list2 = app.have_item_list;
										short list_idx = app.have_item_list_max;
										app.have_item_list_max = (short)(list_idx + 1);
										have_item_list2[(int)list_idx] = (short)skill_idx;
									}
									skill_idx++;
								}
							}
						}
						this.sel_ctrl_init(app, 1, (int)app.selGrp, (int)app.use_zoku_max);
					}
					// The cursor lands in the list when the new list has entries, and in the group
					// selector when it is empty.
					app.selPos = 2;
					if (app.have_item_list_max > 0)
					{
						app.selPos = 1;
					}
				}
				else if (app.selPos == 0 && app.have_item_list_max > 0)
				{
					// Pressing the current group's shortcut again moves from the character row
					// into a non-empty list.
					app.selPos = 1;
				}
				// key_used = 1 marks this frame's input as consumed by a shortcut, so the cursor and
				// page handling below is skipped.
				key_used = 1;
			}
			else if ((app.joyTrg & 267386880L) != 0L)
			{
				// Subtracting 6 and adding the page start itemIdxSta turns the key into a list
				// index. For example, a result of 9 with itemIdxSta 8 gives itemIdx 11.
				int sc_key_idx = this.get_sc_key_idx(app.joyTrg & 267386880L) - 6 + (int)app.itemIdxSta;
				// A new slot leaves key_used at 0, so the list code below still runs this frame.
				// Pressing the slot already selected sets key_used, so that code is skipped.
				if (app.itemIdx != sc_key_idx)
				{
					this.snd_req_sub(app, 24, 1);
					app.itemIdx = sc_key_idx;
				}
				else
				{
					key_used = 1;
				}
				app.selPos = 1;
			}
			else if ((app.joyTrg & 8321499136L) != 0L)
			{
				// Subtracting 14 gives the party slot. Because show_chr now differs from
				// entry_chr, the reset in the character-row branch runs this frame.
				int sc_key_idx = this.get_sc_key_idx(app.joyTrg & 8321499136L) - 14;
				if ((int)app.show_chr != sc_key_idx)
				{
					app.show_chr = (sbyte)sc_key_idx;
					sc_chr_chg = 2;
					app.selPos = 1;
				}
			}
		}
		if (key_used == 0)
		{
			if ((int)app.selPos == 2 && app.menu_pos_add_x == 0)
			{
				// In the group selector, sel_ctrl returns the group under the cursor.
				int new_grp = this.sel_ctrl(app);
				if (new_grp != (int)app.selGrp)
				{
					app.selGrp = new_grp;
					app.itemIdx = 0;
					app.itemIdxSta = 0;
					// With selSys other than 0, a group change rebuilds the filtered list the same
					// way as the shortcut path and ends the frame. With selSys 0, nothing more is
					// done here.
					if (app.selSys != 0)
					{
						int item_id = (int)app.bcombo_work_bk[1];
						app.have_item_list_max = 0;
						int triple_max = this.ace_use_skill_type_tbl[item_id - 300].Length / 3;
						for (int j = 0; j < triple_max; j++)
						{
							if ((int)app.use_zoku_tbl[(int)app.selGrp] != 4 && this.ace_use_skill_type_tbl[item_id - 300][j * 3] == 0)
							{
								int skill_idx = this.skl_start_tbl[this.item_dat_tbl[item_id][1]];
								while (skill_idx < this.skl_start_tbl[this.item_dat_tbl[item_id][1]] + this.skl_max_tbl[this.item_dat_tbl[item_id][1]])
								{
									if ((int)this.skill_type_tbl[skill_idx] == (int)this.ace_use_skill_type_tbl[item_id - 300][j * 3 + 2] && this.skill_data_tbl[skill_idx][6] == (short)this.ace_use_skill_type_tbl[item_id - 300][j * 3 + 1])
									{
										short[] have_item_list3 = app.have_item_list;
										short list_idx = app.have_item_list_max;
										app.have_item_list_max = (short)(list_idx + 1);
										have_item_list3[(int)list_idx] = (short)skill_idx;
									}
									skill_idx++;
								}
							}
							else if ((int)app.use_zoku_tbl[(int)app.selGrp] == 4 && this.ace_use_skill_type_tbl[item_id - 300][j * 3] == 1)
							{
								int skill_idx = this.skl_start_tbl[4 + (int)app.scr_hensu[269 + (int)app.show_chr]];
								while (skill_idx < this.skl_start_tbl[4 + (int)app.scr_hensu[269 + (int)app.show_chr]] + this.skl_max_tbl[4 + (int)app.scr_hensu[269 + (int)app.show_chr]])
								{
									if ((int)this.skill_type_tbl[skill_idx] == (int)this.ace_use_skill_type_tbl[item_id - 300][j * 3 + 2] && this.skill_data_tbl[skill_idx][6] == (short)this.ace_use_skill_type_tbl[item_id - 300][j * 3 + 1])
									{
										short[] have_item_list4 = app.have_item_list;
										short list_idx = app.have_item_list_max;
										app.have_item_list_max = (short)(list_idx + 1);
										have_item_list4[(int)list_idx] = (short)skill_idx;
									}
									skill_idx++;
								}
							}
						}
						return;
					}
				}
				else if ((int)app.have_item_list_max > 0)
				{
					// With a non-empty list, bit 1 leaves the selector: to the character row for
					// selSys 0, or into the list otherwise. Bit 8 enters the list at the top of
					// the page.
					if ((app.joyTrg & 1L) != 0L)
					{
						this.snd_req_sub(app, 24, 1);
						if (app.selSys == 0)
						{
							app.selPos = 0;
							return;
						}
						app.selPos = 1;
						return;
					}
					else	if ((app.joyTrg & 8L) != 0L)
					{
						this.snd_req_sub(app, 24, 1);
						app.selPos = 1;
						app.itemIdx = app.itemIdxSta;
						return;
					}
				}
				else if (app.selSys == 0 && (app.joyTrg & 9L) != 0L)
				{
					// With an empty list and selSys 0, either bit returns to the character row.
					this.snd_req_sub(app, 24, 1);
					app.selPos = 0;
					return;
				}
			}
			else
			{
				if ((int)app.selPos == 0 || sc_chr_chg == 2)
				{
					if (app.menu_pos_add_x == 0)
					{
						if ((app.joyTrg & 128L) != 0L)
						{
							// Left and right wrap around the party. For example, slot 0 with
							// player_max 4 goes to -1 + 4 = 3.
							app.show_chr -= 1;
							if ((int)app.show_chr < 0)
							{
								app.show_chr += app.player_max;
							}
						}
						else if ((app.joyTrg & 64L) != 0L)
						{
							app.show_chr += 1;
							if ((int)app.show_chr >= (int)app.player_max)
							{
								app.show_chr = 0;
							}
						}
						else if ((app.joyTrg & 1L) != 0L)
						{
							if (app.have_item_list_max > 0)
							{
								this.snd_req_sub(app, 24, 1);
								app.selPos = 1;
								// Bit 1 enters the list at the second-to-last row of the page,
								// then steps back by 2 until inside the list. For example,
								// itemIdxSta 0 with 3 entries goes 6, 4, 2.
								app.itemIdx = app.itemIdxSta + page_size - 2;
								while (app.itemIdx >= (int)app.have_item_list_max)
								{
									app.itemIdx -= 2;
								}
							}
							else if (app.selSys != 0)
							{
								this.snd_req_sub(app, 24, 1);
								// With an empty list outside selSys 0, bit 1 goes to the group
								// selector instead.
								app.selPos = 2;
							}
						}
						else if ((app.joyTrg & 8L) != 0L && app.have_item_list_max > 0)
						{
							this.snd_req_sub(app, 24, 1);
							app.selPos = 1;
							app.itemIdx = app.itemIdxSta;
						}
						// A changed slot clears flick and touch state and the list position. For
						// selSys 0 it also reloads that character's groups and skills.
						if (entry_chr != (int)app.show_chr)
						{
							this.snd_req_sub(app, 24, 1);
							this.menu_flick_init(app);
							this.page_window_touch_init(app);
							app.itemIdx = 0;
							app.itemIdxSta = 0;
							app.have_item_list_max = 0;
							if (app.selSys == 0)
							{
								this.use_zoku_set(app, (int)app.scr_hensu[269 + (int)app.show_chr], 1);
								this.use_skill_list_set(app, 0, (int)app.scr_hensu[269 + (int)app.show_chr], 4);
								app.selGrp = 0;
								this.sel_ctrl_init(app, 1, (int)app.selGrp, (int)app.use_zoku_max);
							}
							// A change made by the shortcut then picks the list or the selector,
							// as in the group shortcut path.
							if (sc_chr_chg == 2)
							{
								app.selPos = 2;
								if ((int)app.have_item_list_max > 0)
								{
									app.selPos = 1;
									return;
								}
							}
						}
						// In the character row mode, the frame ends here, so paging and list
						// cursor code never run.
						return;
					}
				}
				// This is the start index of the last page. For example, 19 entries give 16. 16
				// entries give 16, which equals the count, so it becomes 8. No entries give -8.
				int last_page_sta = (int)(app.have_item_list_max / page_size * page_size);
				if (last_page_sta == (int)app.have_item_list_max)
				{
					last_page_sta -= page_size;
				}
				// menu_flick_chk returns 0 when there is no flick. A result of 2 jumps to the
				// first page and 3 to the last page.
				int num15 = this.menu_flick_chk(app, (int)app.itemIdxSta, last_page_sta);
				if (num15 == 0)
				{
					// The touch page window gets the page count, rounded up (e.g. 9 entries make 2
					// pages), and the current page. A positive result is the touched page plus
					// one.
					num15 = this.page_window_touch_ctrl(app, 480, 184, 28, 36, ((int)app.have_item_list_max + page_size - 1) / page_size, (int)app.itemIdxSta / page_size, 1);
					if (num15 > 0)
					{
						// Touching another page starts a flick to it; touching the current page
						// just resets the touch state.
						if (num15 - 1 != (int)app.itemIdxSta / page_size)
						{
							this.snd_req_sub(app, 25, 1);
							this.menu_flick_set(app, num15 - 1, (int)app.itemIdxSta, page_size, 0, 1);
						}
						else
						{
							this.page_window_touch_init(app);
						}
					}
				}
				else if (num15 == 2)
				{
					this.menu_flick_set(app, 0, (int)app.itemIdxSta, page_size, 1, 1);
				}
				else if (num15 == 3)
				{
					this.menu_flick_set(app, last_page_sta / page_size, (int)app.itemIdxSta, page_size, 1, 1);
				}
				if (num15 == 0)
				{
					// The cursor is not moved on a bit 1024 press or on a frame whose character
					// was changed by a shortcut.
					if ((app.joyTrg & 1024L) == 0L && sc_chr_chg == 0)
					{
						int itemIdx = (int)app.itemIdx;
						this.item_csr_ctrl3(app, 4, (int)app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
						// The edge checks below run only when item_csr_ctrl3 left the cursor where
						// it was, outside battle, with bit 1 or 8 held.
						if (itemIdx == (int)app.itemIdx && !app.battle_flg)
						{
							if ((app.joyCnt & 1L) != 0L)
							{
								this.snd_req_sub(app, 24, 1);
								// At the top with selSys 1, 3 or 4, the cursor goes to the group
								// selector when there is more than one group. Otherwise it wraps
								// to the page's bottom row in the same column. For example,
								// itemIdxSta 8, itemIdx 9 and 13 entries give 15, then 13, then
								// 11.
								if (app.selSys == 1 || app.selSys == 3 || app.selSys == 4)
								{
									if ((int)app.use_zoku_max > 1)
									{
										app.selPos = 2;
										this.sel_ctrl_init(app, 1, (int)app.selGrp, (int)app.use_zoku_max);
									}
									else
									{
										app.itemIdx = app.itemIdxSta + page_size - 2 + app.itemIdx % 2;
										while (app.itemIdx >= (int)app.have_item_list_max)
										{
											app.itemIdx -= 2;
										}
									}
								}
								else
								{
									app.selPos = 0;
								}
							}
							else if ((app.joyCnt & 8L) != 0L)
							{
								this.snd_req_sub(app, 24, 1);
								// At the bottom, selSys other than 1, 3 or 4 returns to the
								// character row. The others go to the selector when there is more
								// than one group, or else wrap to the top row in the same column.
								if (app.have_item_list_max > 0 && app.selSys != 1 && app.selSys != 3 && app.selSys != 4)
								{
									app.selPos = 0;
								}
								else if ((int)app.use_zoku_max > 1)
								{
									app.selPos = 2;
									this.sel_ctrl_init(app, 1, (int)app.selGrp, (int)app.use_zoku_max);
								}
								else
								{
									app.itemIdx = app.itemIdxSta + app.itemIdx % 2;
								}
							}
						}
					}
				}
				// The page start is saved before menu_flick_ctrl moves it, so the cursor can
				// follow by the same amount.
				int itemIdxSta = (int)app.itemIdxSta;
				num15 = this.menu_flick_ctrl(app, ref app.itemIdxSta, page_size);
				if (num15 != 0)
				{
					// A pending jump from a touch or a first/last-page flick sets the page start
					// and cursor directly, then the jump is cleared with -1.
					if (app.menu_flick_jump_idx >= 0)
					{
						app.itemIdx = (app.itemIdxSta = app.menu_flick_jump_idx);
						if (app.menu_flick_jump_csr >= 0)
						{
							app.itemIdx = app.menu_flick_jump_csr;
						}
						app.menu_flick_jump_idx = -1;
						app.menu_flick_jump_csr = -1;
					}
					else
					{
						// Otherwise the cursor keeps its place on the page. For example, a start
						// moving from 0 to 8 takes itemIdx from 3 to 11.
						app.itemIdx += (int)app.itemIdxSta - itemIdxSta;
					}
					// A cursor past the end of a short last page is pulled back to the last entry.
					if (app.itemIdx >= (int)app.have_item_list_max)
					{
						app.itemIdx = (int)app.have_item_list_max - 1;
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// The list of the break combos kept (bcombo_save_max names of bcombo_name_tbl) while
	/// bcombo_list_show is set: up and down move its cursor, selOpt, round the list; back
	/// (menu_stat_skill_ret) closes it and restores what it saved in bcombo_work_bk.
	/// </summary>
	private void menu_bcombo_ctrl(gameSystem.GameLib app)
	{
		// Bit 1 adds bcombo_save_max - 1, which steps back one position after the modulo; for
		// example, selOpt 0 with 5 saved goes to 4. The count check also avoids a modulo by zero.
		if (app.bcombo_save_max > 0 && (app.joyCnt & 9L) != 0L)
		{
			this.snd_req_sub(app, 24, 1);
			app.selOpt = (app.selOpt + (((app.joyCnt & 1L) != 0L) ? app.bcombo_save_max - 1 : 1)) % app.bcombo_save_max;
		}
	}

	/// <summary>
	/// In battle, only the skill panel is drawn, in mode 1. Outside battle it is drawn in mode 4,
	/// and the party status is added unless mnuFlg bit 8192 is set.
	/// </summary>
	private void menu_stat_skill_draw(gameSystem.GameLib app)
	{
		if (app.battle_flg)
		{
			this.chr_skill_draw(app, 1);
			return;
		}
		this.chr_skill_draw(app, 4);
		if ((app.mnuFlg & 8192) == 0)
		{
			sbyte b = app.show_chr;
			int cur_chr = (int)b;
			int lock_chr = (int)b;
			// The cursor character passed is -1 unless selPos is 0 and sys_save[31] is non-zero;
			// lock_chr keeps the shown slot either way.
			if ((int)app.selPos != 0 || app.sys_save[31] == 0)
			{
				cur_chr = -1;
			}
			if (app.selSys == 1 || app.selSys >= 3)
			{
				this.party_stat_draw(app, cur_chr, lock_chr, 1, 0, 0, 1);
				return;
			}
			this.party_stat_draw(app, cur_chr, lock_chr, 1, 2, 0, 1);
		}
	}

	/// <summary>
	/// Back handler for the skill list. With selSys 0, it first undoes the break combo list, then
	/// returns to the skill equip screen or to the status menu. With other selSys values, it
	/// restores the list position kept in itemIdxKeep and itemIdxStaKeep and, for selSys 1 and 4,
	/// rebuilds the equipment list.
	/// </summary>
	private void menu_stat_skill_ret(gameSystem.GameLib app)
	{
		if (app.selSys == 0)
		{
			if (app.bcombo_list_show != 0)
			{
				// bcombo_work_bk holds selEqu, selOpt, selSys and selOptSta at indices 0 to 3.
				app.selEqu = app.bcombo_work_bk[0];
				app.selOpt = app.bcombo_work_bk[1];
				app.selSys = app.bcombo_work_bk[2];
				app.selOptSta = app.bcombo_work_bk[3];
				app.bcombo_list_show = 0;
			}
			if (app.skill_equ_flg != 0)
			{
				// Opened from the skill equip screen (menu_skill_init): back to its left panel.
				app.skill_equ_flg = 0;
				app.selEqu = 0;
				app.selOptSta = 2;
				app.sub_cock_draw_cancel_flg = 1;
				app.menu_title = "スキル装備";
				this.kill_menu();
				return;
			}
			app.selPos = 0;
			app.selGrp = app.selEqu;
			app.menu_title = "ステータス";
			this.sel_ctrl_init(app, 0, (int)app.selSys, 1);
			// The status image is reloaded only when selOpt names a different slot than the one
			// shown.
			if (app.selOpt != app.show_chr)
			{
				this.menu_stat_img_set(app, (int)app.scr_hensu[269 + (int)app.show_chr]);
			}
		}
		else
		{
			app.itemIdx = app.itemIdxKeep;
			app.itemIdxSta = app.itemIdxStaKeep;
			app.genCnt = 0;
			app.selEqu = app.bcombo_work_bk[0];
			if (app.selSys == 1 || app.selSys == 4)
			{
				this.soubi_list_set(app, (int)app.scr_hensu[269 + (int)app.show_chr], (int)app.selEqu);
				this.menu_flick_init(app);
				this.page_window_touch_init(app);
				if (app.selSys == 1)
				{
					// For selSys 1, bit 4194304 is set in both mnuFlg and clrDrw.
					app.mnuFlg |= 4194304;
					app.clrDrw |= 4194304;
				}
			}
		}
		this.kill_menu();
	}

	/// <summary>
	/// Sets up the tactics menu. The row selector has player_max + 1 rows: row 0 applies to the
	/// whole party and row n to party slot n - 1. The list holds the tactic ids 0 to 4.
	/// </summary>
	private void menu_tactics_init(gameSystem.GameLib app)
	{
		app.sftKeyChg = 3;
		app.selSys = 0;
		app.selGrp = 0;
		this.sel_ctrl_sub_init(app, 0, (int)app.selSys, (int)(app.player_max + 1), 1, 1);
		app.have_item_list_max = 0;
		for (int i = 0; i < 5; i++)
		{
			short[] have_item_list = app.have_item_list;
			short list_idx = app.have_item_list_max;
			app.have_item_list_max = (short)(list_idx + 1);
			have_item_list[(int)list_idx] = (short)i;
		}
		app.list_camera_cancel = 0;
		app.menu_title = "命令";
	}

	private void menu_tactics_ctrl(gameSystem.GameLib app)
	{
		// sc_key_ret is 2 when a shortcut moved to another row, and 1 when the current row's shortcut was
		// pressed again, which opens the tactic list.
		int sc_key_ret = 0;
		// Row shortcuts use mask 1032192 and are read only while none of the joyCnt bits in 1225
		// are held.
		if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 1032192L) != 0L)
		{
			int sc_key_idx = this.get_sc_key_idx(app.joyTrg & 1032192L);
			if ((int)app.selSys != sc_key_idx)
			{
				app.selSys = sc_key_idx;
				this.sel_ctrl_sub_init(app, 0, (int)app.selSys, (int)(app.player_max + 1), 1, 1);
				this.snd_req_sub(app, 24, 1);
				sc_key_ret = 2;
			}
			else
			{
				sc_key_ret = 1;
			}
		}
		// A row change points the list cursor at that row's stored tactic. In list mode the frame
		// then ends, so a shortcut there changes the target row without leaving the list.
		if (sc_key_ret == 2)
		{
			this.tactics_cur_init(app);
		}
		if (app.selGrp == 0)
		{
			// In row mode, bit 1024 or pressing the current row's shortcut again opens the tactic
			// list.
			if (sc_key_ret != 2 && ((app.joyTrg & 1024L) != 0L || sc_key_ret == 1))
			{
				this.snd_req_sub(app, 25, 1);
				app.selGrp = 1;
				this.tactics_cur_init(app);
				return;
			}
			if (sc_key_ret == 0)
			{
				int old_sel = (int)app.selSys;
				app.selSys = this.sel_ctrl(app);
				if (old_sel != (int)app.selSys)
				{
					this.tactics_cur_init(app);
					return;
				}
			}
		}
		else if (sc_key_ret == 0)
		{
			// In list mode, item_list_ctrl moves the cursor over the five tactics.
			app.itemIdx = this.item_list_ctrl(app, (int)app.itemIdx, (int)app.itemIdxSta, 0, 5, 0);
			if ((app.joyTrg & 1024L) != 0L)
			{
				this.snd_req_sub(app, 25, 1);
				// Row 0 writes the chosen tactic for every party member; row n writes it only for
				// the character in slot n - 1. Then control goes back to row mode.
				if (app.selSys == 0)
				{
					for (sbyte b = 0; b < app.player_max; b += 1)
					{
						int chr_id = (int)app.scr_hensu[269 + (int)b];
						app.scr_hensu[1013 + chr_id] = (short)app.itemIdx;
					}
				}
				else
				{
					int chr_id = (int)app.scr_hensu[269 + (int)app.selSys - 1];
					app.scr_hensu[1013 + chr_id] = (short)app.itemIdx;
				}
				app.selGrp = 0;
				return;
			}
			this.item_csr_ctrl(app, 5, (int)app.have_item_list_max, 1);
			this.drag_button_idx_chk(0, (int)app.itemIdxSta);
		}
	}

	/// <summary>
	/// Each tactic t takes three strings at 3t in tactic_str_tbl: a title, a description and action
	/// rates. A character's row shows its name and the title of its stored tactic.
	/// </summary>
	private void menu_tactics_draw(gameSystem.GameLib app)
	{
		int win_y = 80;
		string[] tactic_str_tbl = new string[]
		{
			"全力で戦え！",
			"スキルを多用し戦う。",
			"攻撃：○\u3000スキル：◎\u3000アイテム：ｘ",
			"バランス重視で！",
			"攻守バランス良く戦う。",
			"攻撃：○\u3000スキル：○\u3000アイテム：△",
			"殴りに専念しろ！",
			"通常攻撃のみで戦う。",
			"攻撃：◎\u3000スキル：ｘ\u3000アイテム：ｘ",
			"体力に気をつけろ！",
			"ＨＰを良くみて、戦う。",
			"攻撃：△\u3000スキル：○\u3000アイテム：○",
			"防御に徹せよ！",
			"防御・回復のみを行う。",
			"攻撃：ｘ\u3000スキル：○\u3000アイテム：○"
		};
		this.window_draw(app, 32, win_y, 896, 76, 1, 0, 100);
		this.window_draw(app, 32, win_y + 82, 896, 374, 1, 0, 100);
		int row_h = 70;
		int line_h = 26;
		int rows_y = win_y + 82 + 14;
		for (int i = 0; i < app.player_max + 1; i++)
		{
			int cur_mode = 16;
			int win_col = 0;
			this.__setColor(app, 2892051);
			this.setShadowColor(app, 0);
			// Only the selected row is highlighted, and only while selOptSta is non-zero. In list
			// mode, flag 65536 replaces 16384 in the cursor mode.
			if (i == (int)app.selSys && app.selOptSta != 0)
			{
				cur_mode |= 16384;
				win_col = 0;
				if (app.selGrp != 0)
				{
					cur_mode &= -16385;
					cur_mode |= 65536;
				}
				this.__setColor(app, 16776960);
			}
			this.draw_win_cur_area(app, 54, win_y + 82 + 14 + i * row_h, 286, 66, cur_mode, win_col, 100, (long)(14 + i));
			if (i == 0)
			{
				this.drawString_sub(app, "一括設定", 98, rows_y + 22 + i * row_h, 8);
			}
			else
			{
				int chr_id = (int)app.scr_hensu[269 + i - 1];
				this.drawString_sub(app, this.get_chr_name(app, chr_id), 78, rows_y + 10 + i * row_h, 8);
				this.drawString_sub(app, tactic_str_tbl[(int)app.scr_hensu[1013 + chr_id] * 3], 78, rows_y + 10 + line_h + i * row_h, 8);
			}
		}
		this.__setColor(app, 16777215);
		this.drawString_sub(app, "作戦を変更するキャラを選んでください", 480, win_y + 16, 9);
		this.drawString_sub(app, "行動率\u3000◎：高い\u3000〇：普通\u3000△：低い\u3000×：しない", 480, win_y + 16 + 26, 9);
		this.drag_area_set(0, 354, win_y + 82 + 14 - 50, 550, 430, 0, 50, 5, 1, 550, 66, 0, 70);
		// stop_sel is -2 while rows are being chosen and -1 while the list is active.
		int stop_sel = -1;
		if (app.selGrp == 0)
		{
			stop_sel = -2;
		}
		this.item_list_draw(app, 354, win_y + 82 + 14, 550, 66, 0, 70, app.have_item_list, tactic_str_tbl, ref app.itemIdxSta, 5, (int)app.have_item_list_max, 1, (int)app.itemIdx, stop_sel, 0, -1);
		if (app.selGrp == 0)
		{
			// In row mode, a filled rectangle is drawn over the list area.
			this.fillRectRGB(354, win_y + 82 + 14, 550, 346, 2130706432, 0, 1);
		}
	}

	/// <summary>
	/// In list mode, back returns to row mode with the cursor on the row's stored tactic, or on 0
	/// for the whole-party row. Otherwise it leaves to selMnu 6, titled 作戦, with a three-entry
	/// selector.
	/// </summary>
	private void menu_tactics_ret(gameSystem.GameLib app)
	{
		if (app.selGrp != 0)
		{
			app.selGrp = 0;
			if (app.selSys == 0)
			{
				app.itemIdx = 0;
			}
			else
			{
				app.itemIdx = app.scr_hensu[1013 + (int)app.scr_hensu[269 + (int)app.selSys - 1]];
			}
			this.sel_ctrl_sub_init(app, 0, (int)app.selSys, (int)(app.player_max + 1), 1, 1);
			app.selOptSta = 2;
			return;
		}
		app.selOptSta = 0;
		if (app.selOptSta == 0)
		{
			app.selSys = 1;
			app.sftKeyChg2 = 0;
			app.sub_cock_draw_cancel_flg = 0;
			app.menu_title = "作戦";
			app.selMnu = 6;
			this.sel_ctrl_sub_init(app, 1, (int)app.selSys, 3, 1, 1);
		}
	}

	/// <summary>
	/// Points the list cursor at the selected row's tactic, or 0 for row 0. It scrolls itemIdxSta
	/// so the cursor is among the five rows shown; for example, itemIdx 6 with a start of 0 would
	/// give a start of 2.
	/// </summary>
	private void tactics_cur_init(gameSystem.GameLib app)
	{
		if (app.selSys == 0)
		{
			app.itemIdx = 0;
		}
		else
		{
			app.itemIdx = app.scr_hensu[1013 + (int)app.scr_hensu[269 + (int)app.selSys - 1]];
		}
		if ((int)app.itemIdx >= (int)app.itemIdxSta + 5)
		{
			app.itemIdxSta = app.itemIdx - 5 + 1;
		}
		else if ((int)app.itemIdx < (int)app.itemIdxSta)
		{
			app.itemIdxSta = app.itemIdx;
		}
		this.drag_button_init(0, 1, 524, 100, (int)app.have_item_list_max, 5, 1, (int)app.itemIdxSta);
	}

	/// <summary>
	/// Runs uGUIMenu each frame. KeyMode follows sys_save[31] == 0 and BackButtonFlag follows
	/// sys_save[149] == 0. A flick passes the negated horizontal speed to OnFlick once, since the
	/// speed is then cleared.
	/// </summary>
	private void menu_uGUIMenu_ctrl(gameSystem.GameLib app)
	{
		uGUI.uGUIMenu.Enabled = true;
		uGUI.uGUIMenu.KeyMode = app.sys_save[31] == 0;
		uGUI.uGUIMenu.BackButtonFlag = app.sys_save[149] == 0;
		this.drag_area_set(0, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
		int num = this.menu_flick_chk(app, 1, 5);
		if (num != 0 && app.menu_pos_spd_x != 0)
		{
			uGUI.uGUIMenu.OnFlick(-app.menu_pos_spd_x);
			app.menu_pos_spd_x = 0;
		}
		uGUI.uGUIMenu.Run();
		if (uGUI.uGUIMenu.SoundID != 0)
		{
			int soundID = uGUI.uGUIMenu.SoundID;
			// Sound ids 1 and 3 request sound 25, 2 requests 24, 4 requests 33 and 5 requests 27;
			// any other id plays nothing. SoundID is reset afterward, so each request plays once.
			switch (soundID)
			{
			case 1:
				this.snd_req_sub(app, 25, 1);
				break;
			case 2:
				this.snd_req_sub(app, 24, 1);
				break;
			case 3:
				this.snd_req_sub(app, 25, 1);
				break;
			case 4:
				this.snd_req_sub(app, 33, 1);
				break;
			case 5:
				this.snd_req_sub(app, 27, 1);
				break;
			}
			uGUI.uGUIMenu.SoundID = 0;
		}
	}

	private void menu_uGUIMenu_draw(gameSystem.GameLib app)
	{
		// Twice flushes the 2D request queue, restarts it at the current camera layer's zoom and
		// draws a two-space string.
		this.req_flush(1);
		this.g2d_req_init(this.layer_zoom[(int)this.cam_layer], -1);
		this.drawString_sub(app, "  ", 0, 0, 9);
		this.req_flush(1);
		this.g2d_req_init(this.layer_zoom[(int)this.cam_layer], -1);
		this.drawString_sub(app, "  ", 0, 0, 9);
	}

	private void menu_uGUIMenu_ret(gameSystem.GameLib app)
	{
		// Back is ignored while SwaipeFlag is set. KeyMode is also forced on while KeyLock is set.
		if (uGUI.uGUIMenu.SwaipeFlag)
		{
			return;
		}
		uGUI.uGUIMenu.KeyMode = (app.sys_save[31] == 0 || uGUI.uGUIMenu.KeyLock);
		// When uGUIMenu accepts the back press, the menu is deleted and control goes to selMnu 8.
		if (uGUI.uGUIMenu.OnBackButton())
		{
			uGUI.uGUIMenu.Delete();
			app.sub_cock_draw_cancel_flg = 0;
			app.selMnu = 8;
			this.kill_menu();
		}
	}

	/// <summary>
	/// Does the same teardown as the back press, without choosing a next menu.
	/// </summary>
	private void menu_uGUIMenu_del(gameSystem.GameLib app)
	{
		uGUI.uGUIMenu.Delete();
		app.sub_cock_draw_cancel_flg = 0;
		this.kill_menu();
	}

	/// <summary>
	/// Builds the boards first, then creates uGUIMenu with one CharaStatus per party member from
	/// player_num_get, opens the top growth board page, and registers ctrl, draw and ret with
	/// add_menu.
	/// </summary>
	private void menu_growthBoard_init(gameSystem.GameLib app)
	{
		this.GrowthBoardInit(app);
		uGUI.uGUIObject.Create<uGUI.uGUIMenu>(PrefabData.uGUIMenu);
		uGUI.uGUIMenu.KeyMode = (app.sys_save[31] == 0);
		uGUI.uGUIMenu.Chara = Enumerable.Range(0, this.player_num_get(app)).Select(delegate(int x)
		{
			return new uGUI.CharaStatus((int)app.scr_hensu[269 + x]);
		}).ToList<uGUI.CharaStatus>();
		uGUI.uGUIMenu.ChangeMenu(uGUI.MenuID.GrowthBoard_TOP);
		this.add_menu(new gameSystem.Delegate(this.menu_uGUIMenu_ctrl), new gameSystem.Delegate(this.menu_uGUIMenu_draw), new gameSystem.Delegate(this.menu_uGUIMenu_ret));
	}

	/// <summary>
	/// Rebuilds every character's boards; groupID, boardID and flag are not read.
	/// </summary>
	private void CreateGrowthBoard(gameSystem.GameLib app, int groupID, int boardID, bool flag = false)
	{
		this.GrowthBoardInit(app);
	}

	private int CreateGrowthBoard(gameSystem.GameLib app, int groupID, bool flag = false)
	{
		return 0;
	}

	/// <summary>
	/// The board count is read straight from scr_hensu[2178].
	/// </summary>
	private int GetBoardNum(gameSystem.GameLib app)
	{
		return (int)app.scr_hensu[2178];
	}

	/// <summary>
	/// 1 for a growth board listed in spe_board_tbl, which the gacha gives three at a time; else 0.
	/// No growth board data ships, so no board is listed.
	/// </summary>
	private int[] spe_board_tbl = { };
	/// <summary>
	/// Array.IndexOf returns -1 for an id not in the table, so the result is 0.
	/// </summary>
	private int spe_board_chk(gameSystem.GameLib app, int board_id)
	{
		return (Array.IndexOf(this.spe_board_tbl, board_id) >= 0) ? 1 : 0;
	}

	private string GetBoardName(int groupID, int boardID)
	{
		return string.Empty;
	}

	private string GetBoardName(int LayoutID)
	{
		return string.Empty;
	}

	// The cells of a growth board, the same on each board of each member: the stat a cell raises
	// (uGUI.Node.Param), by how much, and the GP it costs.
	private int[][] growth_board_tbl = new int[][]
	{
		new int[] { 0, 20, 1 }, new int[] { 1, 10, 1 }, new int[] { 2, 2, 2 },
		new int[] { 3, 2, 2 }, new int[] { 4, 2, 2 }, new int[] { 5, 2, 2 },
	};
	// scr_hensu[6000 + chr * 3 + board] holds a bit for each cell the member has opened.
	private const int GROWTH_BOARD_OPEN_IDX = 6000;
	// by character 0-7: the cells of its open boards (BoardOpenNum)
	private List<uGUI.Node>[] growth_board = new List<uGUI.Node>[8];

	/// <summary>
	/// Builds each of the eight characters a new list: for each open board b, one node per
	/// growth_board_tbl row, with board 0 cells first. Open is read from bit i of scr_hensu[6000 +
	/// chr * 3 + b]. For example, chr 1, board 1 reads scr_hensu[6004], and a value of 5 opens
	/// cells 0 and 2. Nodes handed out before a rebuild are not updated.
	/// </summary>
	private void GrowthBoardInit(gameSystem.GameLib app)
	{
		for (int chr = 0; chr < this.growth_board.Length; chr++)
		{
			this.growth_board[chr] = new List<uGUI.Node>();
			for (int b = 0; b < this.BoardOpenNum(app, chr); b++)
			{
				for (int i = 0; i < this.growth_board_tbl.Length; i++)
				{
					this.growth_board[chr].Add(new uGUI.Node
					{
						ID = i,
						Board = b,
						Param = this.growth_board_tbl[i][0],
						Value = this.growth_board_tbl[i][1],
						GP = this.growth_board_tbl[i][2],
						Open = (app.scr_hensu[GROWTH_BOARD_OPEN_IDX + chr * 3 + b] & 1 << i) != 0
					});
				}
			}
		}
	}

	/// <summary>
	/// Returns the stored list itself, or null before GrowthBoardInit has run.
	/// </summary>
	public List<uGUI.Node> GetGrowthBoard(int chr)
	{
		return this.growth_board[chr];
	}

	// Opens the cell for the member when it is not open yet and the member's GP pay for it.
	public bool OpenGrowthNode(int chr, uGUI.Node node)
	{
		gameSystem.GameLib app = Glb.Wk.game_system.gameLibWork;
		// An open node or too few GP returns false with nothing spent.
		if (node.Open || this.GetGP(chr) < node.GP)
		{
			return false;
		}
		this.SubGP(chr, node.GP);
		// Sets bit ID in the word for the node's board. The node's own Open field is not changed
		// here; GrowthBoardInit reads the new bit.
		app.scr_hensu[GROWTH_BOARD_OPEN_IDX + chr * 3 + node.Board] |= (short)(1 << node.ID);
		return true;
	}

	// The stats that the board menu gathered in uGUIMenu.Chara go to the members, and the boards
	// are built again.
	public void updateGrowthBoard(gameSystem.GameLib app)
	{
		// Each status is added to its character, then zeroed so a later call does not add it
		// again. The boards are rebuilt afterward so their Open flags match the stored bits.
		foreach (uGUI.CharaStatus c in uGUI.uGUIMenu.Chara)
		{
			this.AddCharaParam(app, c);
			c.MaxHP = c.MaxMP = c.STR = c.VIT = c.MND = c.SPD = 0;
		}
		this.GrowthBoardInit(app);
	}

	public int[] GetPassiveSkillDescID(int id)
	{
		return new int[0];
	}

	public bool IsCenterTextSkill(int skill)
	{
		return gameSystem.CenterTextSkillID.Contains(skill);
	}

	/// <summary>
	/// Ids outside the table give an empty string.
	/// </summary>
	public string GetSkillName(int skill)
	{
		if (skill >= 0 && skill < gameSystem.skill_name_tbl.Length)
		{
			return gameSystem.skill_name_tbl[skill];
		}
		return string.Empty;
	}

	/// <summary>
	/// Passes -1 as the character to the two-argument overload.
	/// </summary>
	public string GetSkillText(int skill)
	{
		return this.GetSkillText(-1, skill);
	}

	/// <summary>
	/// Passes the character's battle position from btl_narabi_idx_get and column 0 of the skill's
	/// skill_data_tbl row to ace_shouhi_sp_get, with level 0. The next overload passes the given
	/// level instead.
	/// </summary>
	public int GetSkillMP(int chr, int skill)
	{
		gameSystem.GameLib gameLibWork = Glb.Wk.game_system.gameLibWork;
		return this.ace_shouhi_sp_get(gameLibWork, this.btl_narabi_idx_get(gameLibWork, chr), (int)this.skill_data_tbl[skill][0], skill, 0);
	}

	public int GetSkillMP(int chr, int level, int skill)
	{
		gameSystem.GameLib gameLibWork = Glb.Wk.game_system.gameLibWork;
		return this.ace_shouhi_sp_get(gameLibWork, this.btl_narabi_idx_get(gameLibWork, chr), (int)this.skill_data_tbl[skill][0], skill, level);
	}

	public string GetSkillText(int chr, int skill)
	{
		if (skill < 0 || skill >= gameSystem.skill_setumei_tbl.Length)
		{
			return string.Empty;
		}
		// Joins two description entries, 2 * skill and 2 * skill + 1, with a newline, each passed
		// through skl_setumei_chk2 for chr. For example, skill 5 uses entries 10 and 11.
		return string.Format("{0}\n{1}", this.skl_setumei_chk2(this.gameLibWork, chr, gameSystem.skill_setumei_tbl[skill << 1], skill), this.skl_setumei_chk2(this.gameLibWork, chr, gameSystem.skill_setumei_tbl[(skill << 1) + 1], skill));
	}

	public int GetSKillIconID(int skill)
	{
		// Icon ids are shifted down by 467, so icon 468 becomes 1.
		return this.get_skill_icon(skill) - 467;
	}

	public int GetItemIconID(int item)
	{
		return this.get_item_icon(item) - 467;
	}

	/// <summary>
	/// Type 0 uses a per-character icon for chr 0 to 3; for example, chr 1 gives 509 - 467 = 42.
	/// Type 1 gives 2, types 3 and 4 give 3, and any other type gives -1.
	/// </summary>
	public int GetItemIconID(int chr, int type)
	{
		if (type == 0)
		{
			int[] icon_tbl = new[]
			{
				468,
				509,
				508,
				510
			};
			return icon_tbl[chr] - 467;
		}
		if (type == 1)
		{
			return 2;
		}
		if (type == 3 || type == 4)
		{
			return 3;
		}
		return -1;
	}

	/// <summary>
	/// Type 0 picks an icon from the weapon kind of the character's job in scr_hensu[3504 + chr]:
	/// kinds 1, 2, 4 and 8 map to 468, 509, 510 and 508. With the shown table, every job gives 1.
	/// Another kind would throw KeyNotFoundException. Type 1 gives 2, types 2 and 3 give 3, and any
	/// other type gives 1.
	/// </summary>
	public int GetItemIconID(gameSystem.GameLib app, int chr, int type)
	{
		if (type == 0)
		{
			short job = app.scr_hensu[3504 + chr];
			return new Dictionary<int, int>
			{
				{
					1,
					468
				},
				{
					2,
					509
				},
				{
					4,
					510
				},
				{
					8,
					508
				}
			}[(int)this.chr_soubi_job_tbl[(int)job, 0]] - 467;
		}
		if (type == 1)
		{
			return 2;
		}
		if (type == 2 || type == 3)
		{
			return 3;
		}
		return 1;
	}



	// by job 0-15 (scr_hensu[3504 + chr]; scr_hensu[3500 + chr] holds a bit per job): weapon kind 1, 2, 4 or 8;
	// every job takes kind 1
	private sbyte[,] chr_soubi_job_tbl = new sbyte[,]{ { 1 }, { 1 }, { 1 }, { 1 }, { 1 }, { 1 }, { 1 }, { 1 }, { 1 }, { 1 }, { 1 }, { 1 }, { 1 }, { 1 }, { 1 }, { 1 } };

	// passive skill of jobs 0-15: skill k for job k
	private short[] job_passive_skill_tbl = new short[]{ 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 };


	// by skill 0-82: type 0 for every skill
	private byte[] skill_type_tbl = new byte[83];
	// by skill 0-82: the name, and two description lines at 2 * skill and 2 * skill + 1
	private static string[] skill_name_tbl = Enumerable.Range(0, 83).Select(n => "スキル" + n).ToArray();
	private static string[] skill_setumei_tbl = Enumerable.Range(0, 166).Select(n => (n & 1) == 0 ? "スキル" + (n >> 1) + "の説明" : "").ToArray();



	// three names of each job 0-15, by level tier
	private string[] job_str_tbl = Enumerable.Range(0, 48).Select(n => "ジョブ" + n / 3 + "-" + (n % 3 + 1)).ToArray();



	// by ace item 300-399: (kind, skill_data_tbl column 6, skill type) triples of the skills it allows;
	// each allows kind 0 skills of type 0 with column 6 at 0
	private byte[][] ace_use_skill_type_tbl = Enumerable.Range(0, 100).Select(i => new byte[]{ 0, 0, 0 }).ToArray();
}
