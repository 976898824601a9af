/*
 * Runs the weapon custom menu one frame at a time: menu_custom_ctrl turns pad and touch input into
 * changes of the menu state held on app, and menu_custom_draw reads that same state to draw the
 * screen and register the touch keys for the next frame. selEqu picks the stage: 0 chooses a group
 * and a weapon group, 1 picks a weapon from have_item_list, and 2 or more works on that weapon. In
 * group 0 that work is marking material weapons; in the other groups it is applying entries of
 * custom_data_tbl. Within stage 2, selSys steps through a list, a count panel, a slot choice,
 * yes/no prompts and closing messages, and those messages hand off to custom_end. The lists the
 * draw method reads (have_item_list, shop_item_list and their counts) are filled by wep_list_set,
 * wep_list_set2 and custom_list_set when the control method moves between stages.
 */
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 0219, 0414
public partial class gameSystem
{
	// slot types the weapon list filter steps through after "all" (selUse 1-4)
	private int[] wep_para_use_tbl = new int[]{ 1, 2, 3, 4 };
	/// <summary>
	/// Handles one frame of input. The mnuFlg switch runs first, so soft key 1 can leave the menu
	/// from any stage. After that, selEqu chooses the stage handler and, inside stage 2, selGrp and
	/// selSys choose the sub-state. i, s1 and s2 are scratch values that each branch reuses for its
	/// own purpose.
	/// </summary>
	void menu_custom_ctrl(gameSystem.GameLib app)
	{
		// i records an action decided earlier in the same frame. In most branches 1 means a tap
		// that should act like the confirm key, because it hit an item that was already under the
		// cursor. Other values are step or cycle requests, set where they occur.
		int i = 0;
		int j;
		int k;
		int l;
		int m;
		int n;
		int p;
		int s1;
		// While in stage 0, s2 set to 1 means a group tab was tapped this frame, so the button
		// cycling below is skipped. In group 0's setup the same variable later counts the filled
		// option slots.
		int s2 = 0;
		// Same top position as s3 in menu_custom_draw, so the page-dot touch area here lines up
		// with the dots page_window_draw puts on screen.
		int s3 = 80;
		switch (app.mnuFlg)
		{
			case 0:
				app.cptDrw |= 0x1000000;
				// menu_custom_ret leaves the menu, and the return stops every other handler from
				// also acting on this frame's input.
				if (((app.joyTrg) & (_KEY_DIR_SOFT1)) != (0)) {
					this.menu_custom_ret(app);
					this.snd_req_sub(app, KEY_DIR_11, (byte)(1));
					return;
				}
				;
				break;
		}
		switch (app.selEqu)
		{
			case 0:
				// Taps count only while none of the joyCnt bits in 1225 are held, so a tap is
				// never mixed with a held key; the same guard is used throughout this method.
				if (((app.joyCnt & 1225L) == (0)) && (((app.joyTrg) & (114688L)) != (0))) {
					switch (app.mnuFlg)
					{
						case 0:
							// A tap on a different tab changes selGrp, plays a sound and resets
							// the weapon group to 0. A tap on the current tab still falls through
							// to re-init the selector.
							j = this.get_sc_key_idx(app.joyTrg & 114688L);

							if (j != app.selGrp) {
								this.snd_req_sub(app, KEY_DIR_11, (byte)(1));
								app.selGrp = (short)(j);
								app.show_chr = 0;
							}
							;
							if ((int)app.selGrp != 2) {
								this.sel_ctrl_init(app, (byte)(0), (int)(app.show_chr), 3);
							}
							else {
								this.sel_ctrl_init(app, (byte)(0), (int)(app.show_chr), 3);
							}
							;
							// Tapping a tab moves focus from the tab row (selOptSta 0) to the
							// weapon group selector (selOptSta 1); the draw method shows the
							// selector cursor only while this is nonzero.
							app.selOptSta = (byte)(1);
							s2 = 1;
							break;
					}
				}
				else if (((app.joyCnt & 1225L) == (0)) && (((app.joyTrg) & (4063232L)) != (0))) {
					// A tap on a weapon group sets show_chr to the key index less 3. i = 1 then
					// makes the confirm branch below run in this same frame, so one tap enters the
					// weapon list.
					app.show_chr = (sbyte)(this.get_sc_key_idx(app.joyTrg & 4063232L) - 3);
					app.selOptSta = (byte)(1);
					i = 1;
				}
				;
				// Buttons 9 and 8 step the group back (i = 2) or forward (i = 3). This only
				// happens while the tab row is shown and no tap or confirm arrived this frame.
				if ((app.mnuFlg == 0) && (i == (0)) && (s2 == (0)) && ((app.joyTrg & (_KEY_DIR_SELECT)) == (0))) {
					if (this.Input_GetButtonDown(9)) {
						i = 2;
					}
					else if (this.Input_GetButtonDown(8)) {
						i = 3;
					}
					;
				}
				;
				// While focus is on the tab row, or a group button was pressed, confirm hands
				// focus to the weapon group selector and the step keys cycle selGrp through 0, 1
				// and 2.
				if (((int)app.selOptSta == 0) || (i == 2) || (i == 3)) {
					if (((app.joyTrg) & (_KEY_DIR_SELECT)) != (0)) {
						this.snd_req_sub(app, KEY_DIR_11, (byte)(1));
						app.selOptSta = (byte)(1);
					}
					else if (((app.joyCnt & 0x00080) != 0) || (i == 2)) {
						this.snd_req_sub(app, KEY_DIR_10, (byte)(1));
						// Stepping back wraps around: selGrp 0 becomes -1 and is then set to 2.
						// Stepping forward from 2 gives 3, which becomes 0.
						app.selGrp -= (short)1;
						if ((int)app.selGrp < 0) {
							app.selGrp = (short)(2);
						}
						;
						if ((int)app.selGrp != 2) {
							this.sel_ctrl_init(app, (byte)(0), (int)(app.show_chr), 3);
						}
						else {
							this.sel_ctrl_init(app, (byte)(0), (int)(app.show_chr), 3);
						}
						;
					}
					else if (((app.joyCnt & 0x00040) != 0) || (i == 3)) {
						this.snd_req_sub(app, KEY_DIR_10, (byte)(1));
						app.selGrp++;
						if ((int)app.selGrp >= 3) {
							app.selGrp = (short)(0);
						}
						;
						if ((int)app.selGrp != 2) {
							this.sel_ctrl_init(app, (byte)(0), (int)(app.show_chr), 3);
						}
						else {
							this.sel_ctrl_init(app, (byte)(0), (int)(app.show_chr), 3);
						}
						;
					}
					;
				}
				else if ((((app.joyTrg) & (_KEY_DIR_SELECT)) != (0)) || (i != (0))) {
					// Confirming a weapon group opens stage 1. It clears the cursor, page and lock
					// animation, and wep_list_set builds have_item_list and have_item_list_max for
					// show_chr.
					this.snd_req_sub(app, KEY_DIR_11, (byte)(1));
					app.itemIdx = (short)(0);
					app.itemIdxSta = (short)(0);
					app.selEqu = (byte)(1);
					app.selSys = (short)(0);
					app.genCnt = (byte)(0);
					app.selOpt = (short)(0);
					app.lock_ani_wep_idx = -1;
					app.lock_ani_time = 0;
					if ((int)app.selGrp != 2) {
						this.wep_list_set(app, (int)(app.show_chr));
					}
					else {
						this.wep_list_set(app, (int)(app.show_chr));
					}
					;
				}
				else {
					// With nothing else to do, sel_ctrl moves the weapon group cursor, and its
					// result becomes show_chr.
					app.show_chr = (sbyte)(this.sel_ctrl(app));
				}
				;
				break;
			case 1:
				// j is the start index of the last page of six. With 13 weapons, 13 / 6 * 6 = 12.
				// With 12 weapons the result equals the count, so the last page starts at 6. With
				// 0 weapons it becomes -6.
				j = (int)(app.have_item_list_max / 6 * 6);

				if (j == app.have_item_list_max) {
					j -= 6;
				}
				;
				// A nonzero result from menu_flick_chk takes this frame instead of the page dots.
				// Result 2 sends menu_flick_set to page 0 and result 3 to page j / 6.
				s1 = this.menu_flick_chk(app, (int)(app.itemIdxSta), (int)(j));

				if (s1 == (0)) {
					// The page count rounds up, so 13 weapons give (13 + 5) / 6 = 3 pages. A
					// positive result is the tapped page number plus one, which is why 1 is taken
					// off before the jump.
					s1 = this.page_window_touch_ctrl(app, (int)(480), (int)(s3 + 78 - 2), (int)(KEY_DIR_10), (int)(KEY_DIR_26), (int)((app.have_item_list_max + 6 - 1) / 6), (int)(app.itemIdxSta / 6), (byte)(1));
					if (s1 > (0)) {
						this.page_window_touch_jump_set(app, (int)(s1 - 1), (int)(app.itemIdxSta), 6, (byte)(1));
					}
					;
				}
				else if ((int)s1 == 2) {
					this.menu_flick_set(app, 0, (int)(app.itemIdxSta), 6, (byte)(1), (byte)(1));
				}
				else if ((int)s1 == 3) {
					this.menu_flick_set(app, (int)(j / 6), (int)(app.itemIdxSta), 6, (byte)(1), (byte)(1));
				}
				;
				// Items react only when no flick or page jump was taken this frame and the list is
				// not empty, so have_item_list is never indexed when it has no entries.
				if (((int)s1 == (0)) && ((app.have_item_list_max) > (0))) {
					if (((app.joyCnt & 1225L) == 0) && ((app.joyTrg & 1032192L) != (0))) {
						// The key index counts cells on the visible page, so adding the page start
						// itemIdxSta turns it into a list index. For example, cell 3 on the page
						// starting at 6 is item 9.
						j = this.get_sc_key_idx(app.joyTrg & 1032192L) + (int)app.itemIdxSta;

						if ((int)app.itemIdx != j) {
							this.snd_req_sub(app, KEY_DIR_10, (byte)(1));
							app.itemIdx = (short)(j);
						}
						else {
							i = 1;
						}
						;
					}
					;
					// Confirm in group 2 toggles the weapon's lock. In any other group it opens
					// stage 2 for the weapon at itemIdx.
					if ((((app.joyTrg) & (_KEY_DIR_SELECT)) != (0)) || (i != (0))) {
						this.snd_req_sub(app, KEY_DIR_11, (byte)(1));
						if ((int)app.selGrp != 2) {
							// Everything the previous weapon's work may have left is cleared here:
							// counts, exp totals, the four slot levels and the merged slot arrays.
							// This keeps stage 2 from starting with stale marks or levels.
							app.menu_csr = (short)(0);
							app.menu_idx_start = (short)(0);
							app.selEqu = (byte)(2);
							app.selOpt = (short)(0);
							app.selUse = (byte)(0);
							app.selBtl = (byte)(0);
							app.shop_all_price = (short)(0);
							app.custom_add_exp = (short)(0);
							app.custom_sub_exp = (short)(0);
							app.custom_base_exp = (short)(0);
							app.custom_base_lv = (byte)(0);
							app.custom_add_lv2 = (short)(0);
							j = 0;
							while ((int)j < 4) {

								app.slot_param_lv[(int)j] = (short)(0);
								j++;
							}
							;
							j = 0;
							while (((int)j) < app.gousei_slot_param.Length) {

								app.gousei_slot_param[j] = (short)(0);
								app.gousei_slot_param_lv[j] = (short)(0);
								j++;
							}
							;
							// In group 0, wep_list_set2 fills shop_item_list and mnuMax for this
							// weapon with a use filter of -1. The loops below read those lists, so
							// this call has to come first.
							if ((int)app.selGrp == 0) {
								app.menu_csr = (short)(0);
								app.menu_idx_start = (short)(0);
								this.wep_list_set2(app, (int)(app.show_chr), (int)(app.have_item_list[(int)app.itemIdx]), (int)(-1), (byte)(1));
								// A list entry is turned into a weapon parameter index the same
								// way everywhere in this file. Entries of 150 and up read
								// scr_hensu[1734 + entry - 150]. Lower entries take the high byte
								// of scr_hensu[1740 + entry], so entry 3 gives (scr_hensu[1743] >>
								// 8) & 255.
								if (app.have_item_list[(int)app.itemIdx] >= 150) {
									p = (short)(app.scr_hensu[1734 + (int)(app.have_item_list[(int)app.itemIdx] - 150)]);
								}
								else {
									p = (short)(app.scr_hensu[1740 + (int)app.have_item_list[(int)app.itemIdx]] >> 8 & 255);
								}
								;
								// Parameter 0 is read as the base exp and parameter 1 as the base
								// level. Parameter 1 is also the value the 9998 entry caps at 999.
								app.custom_base_exp = this.get_wep_param(app, (int)(p), 0);
								app.custom_base_lv = (short)this.get_wep_param(app, (int)(p), 1);
								app.shop_price_list[0] = (short)(0);
								app.shop_buy_num_list[0] = (short)(0);
								app.custom_exp_list[0] = (short)(0);
								app.custom_add_lv = (short)(0);
								app.custom_add_lv2 = (short)(0);
								s2 = 0;
								// Parameters 10 to 13 hold the kinds of the four option slots, and
								// 2 to 5 hold their levels. Kinds that are 0 or less, or equal to
								// KEY_DIR_29, are skipped. The rest are packed to the front of
								// gousei_slot_param, with s2 counting them.
								j = 0;
								while ((int)j < 4) {

									k = (int)this.get_wep_param(app, (int)(p), (int)(10 + (int)j));

									if (k > (0) && (k != KEY_DIR_29)) {
										app.gousei_slot_param[(int)s2] = (short)(k);
										app.gousei_slot_param_lv[(int)s2] = (short)this.get_wep_param(app, (int)(p), (int)(2 + (int)j));
										s2++;
									}
									;
									j++;
								}
								;
								j = 0;
								// Works through each candidate material: clears its mark and exp,
								// stores its parameter 1 as its exp value when that is not
								// negative, then packs what its options would pass on.
								while ((int)j < (int)(app.mnuMax)) {
									app.shop_buy_num_list[(int)j] = (short)(0);
									app.custom_exp_list[(int)j] = (short)(0);
									if ((int)app.shop_item_list[(int)j] >= 150) {
										p = (short)(app.scr_hensu[1734 + (int)(app.shop_item_list[(int)j] - 150)]);
										s1 = (short)(app.scr_hensu[514 + (int)(app.shop_item_list[(int)j] - 150)]);
									}
									else {
										p = (short)(app.scr_hensu[1740 + (int)app.shop_item_list[(int)j]] >> 8 & 255);
										s1 = (short)(app.scr_hensu[1740 + (int)app.shop_item_list[(int)j]] & 0x00ff) + 100;
									}
									;
									i = (int)this.get_wep_param(app, (int)(p), 1);

									if ((int)i >= 0) {
										app.custom_exp_list[(int)j] = (i);
									}
									;
									n = (l = 0);
									i = 0;
									while ((int)i < 4) {
										m = 0;
										k = (int)this.get_wep_param(app, (int)(p), (int)(10 + (int)i));

										if ((int)k > (0) && (k != KEY_DIR_29)) {
											if (k >= KEY_DIR_13 && k <= KEY_DIR_15) {
												m = this.get_wep_param(app, (int)(p), (int)(2 + (int)i));
											}
											else {
												// Kinds KEY_DIR_13 to KEY_DIR_15 pass on their whole
												// level, and other kinds pass on a fifth of it. A
												// level of 12 gives 2, and a level of 4 gives 0, so
												// that slot is left out of the packing.
												m = this.get_wep_param(app, (int)(p), (int)(2 + (int)i)) / 5;
											}
											;
										}
										;
										if ((int)m > (0)) {
											// Slot i uses byte i of each packed value: n holds the
											// kinds and l the passed-on levels. For example, kind
											// 7 with level 2 in slot 2 adds 7 << 16 to n and 2 <<
											// 16 to l.
											n = (k & 255) << 8*i | n;
											l = (m & 255) << 8*i | l;
										}
										;
										i++;
									}
									;
									// Each candidate takes two entries, 2j and 2j + 1, so
									// shop_price_list is indexed up to 2 * mnuMax - 1 here.
									app.shop_price_list[(int)j * 2] = (n);
									app.shop_price_list[(int)j * 2 + 1] = (l);
									j++;
								}
								;
							}
							else {
								app.menu_csr = (short)(0);
								app.menu_idx_start = (short)(0);
								// Groups other than 0 get their list of custom entries from
								// custom_list_set. That list is read later as shop_item_list and
								// mnuMax.
								this.custom_list_set(app);
							}
							;
						}
						else {
							if (app.have_item_list[(int)app.itemIdx] >= 150) {
								p = (short)(app.scr_hensu[1734 + (int)(app.have_item_list[(int)app.itemIdx] - 150)]);
							}
							else {
								p = (short)(app.scr_hensu[1740 + (int)app.have_item_list[(int)app.itemIdx]] >> 8 & 255);
							}
							;
							// Parameter 14 is the lock. Adding 1 and keeping the low bit turns 0
							// into 1 and 1 into 0.
							this.set_wep_param(app, (int)(p), 14, (int)(this.get_wep_param(app, (int)(p), 14) + 1 & 1));
							// The draw method blinks this weapon while lock_ani_time is above 0,
							// and takes one off it each frame, so the blink lasts four frames.
							app.lock_ani_wep_idx = (short)(p);
							app.lock_ani_time = (short)(4);
						}
						;
					}
					else {
						j = (int)app.itemIdx;

						// The list has three rows of two. item_csr_ctrl3 moves the cursor, and the
						// checks below only run when it did not move, to wrap it around the page.
						this.item_csr_ctrl3(app, 3, (int)(app.have_item_list_max), 2, ref app.itemIdx, ref app.itemIdxSta);

						if ((int)j == app.itemIdx) {
							if (((app.joyCnt) & (1L)) != (0)) {
								// Wrapping to the bottom row adds 4, which keeps the column, then
								// steps back one row at a time until the cursor is inside the
								// list. With 5 weapons, item 1 goes to 5, then back to 3.
								app.itemIdx = (short)((app.itemIdx + 6 - 2));

								while (((int)app.itemIdx) >= ((int)app.have_item_list_max)) {
									app.itemIdx -= (short)2;
								}
								;
								if ((int)app.itemIdx < 0) {
									app.itemIdx += (short)(2);
								}
								;
							}
							else if (((app.joyCnt) & (8L)) != (0)) {
								// Wrapping to the top row keeps the column: page start plus
								// itemIdx % 2.
								app.itemIdx = (short)((int)app.itemIdxSta + (int)app.itemIdx % 2);
							}
							;
							if ((int)j != app.itemIdx) {
								this.snd_req_sub(app, KEY_DIR_10, (byte)(1));
							}
							;
						}
						;
					}
					;
				}
				;
				// menu_flick_ctrl runs every frame after the input above, and returns nonzero when
				// the page start changed.
				j = (int)app.itemIdxSta;

				s1 = this.menu_flick_ctrl(app, ref app.itemIdxSta, 6);

				if (s1 != (0)) {
					// A pending jump from the page dots or a flick sets the page start, and also
					// the cursor when one was given. Both jump markers then go back to -1 so the
					// jump is applied only once.
					if ((int)app.menu_flick_jump_idx >= 0) {
						app.itemIdx = app.itemIdxSta = (short)(app.menu_flick_jump_idx);
						if ((int)app.menu_flick_jump_csr >= 0) {
							app.itemIdx = (short)(app.menu_flick_jump_csr);
						}
						;
						app.menu_flick_jump_idx = (short)(-1);
						app.menu_flick_jump_csr = (short)(-1);
					}
					else {
						// Without a jump, the cursor moves by the same amount as the page start,
						// so it keeps its cell. Index 2 on page 0 becomes 8 when the page start
						// moves to 6.
						app.itemIdx = (short)((int)app.itemIdx + (int)app.itemIdxSta - (int)j);
					}
					;
					// The last page may be short. With 10 items, a cursor at 11 is pulled back to
					// 9.
					if ((int)app.itemIdx >= (int)(app.have_item_list_max)) {
						app.itemIdx = (short)((int)app.have_item_list_max - 1);
					}
					;
				}
				;
				break;
			default:
				// From stage 2 on, group 0 marks material weapons to merge into the chosen one,
				// and the other groups apply custom entries.
				switch (app.selGrp)
				{
					case 0:
						switch (app.selSys)
						{
							case 0:
								// This is the same six-per-page flick, page-dot and cursor
								// handling as stage 1, applied here to shop_item_list, mnuMax,
								// menu_csr and menu_idx_start.
								j = (int)(app.mnuMax / 6 * 6);

								if (j == app.mnuMax) {
									j -= 6;
								}
								;
								s1 = this.menu_flick_chk(app, (int)(app.menu_idx_start), (int)(j));

								if (s1 == (0)) {
									s1 = this.page_window_touch_ctrl(app, (int)(480), (int)(s3 + 78 - 2), (int)(KEY_DIR_10), (int)(KEY_DIR_26), (int)((app.mnuMax + 6 - 1) / 6), (int)(app.menu_idx_start / 6), (byte)(1));
									if (s1 > (0)) {
										this.page_window_touch_jump_set(app, (int)(s1 - 1), (int)(app.menu_idx_start), 6, (byte)(1));
									}
									;
								}
								else if ((int)s1 == 2) {
									this.menu_flick_set(app, 0, (int)(app.menu_idx_start), 6, (byte)(1), (byte)(1));
								}
								else if ((int)s1 == 3) {
									this.menu_flick_set(app, (int)(j / 6), (int)(app.menu_idx_start), 6, (byte)(1), (byte)(1));
								}
								;
								if (((int)s1 == (0)) && ((app.mnuMax) > (0))) {
									if (((app.joyCnt & 1225L) == 0) && ((app.joyTrg & 1032192L) != (0))) {
										j = this.get_sc_key_idx(app.joyTrg & 1032192L) + (int)app.menu_idx_start;

										if ((int)app.menu_csr != j) {
											this.snd_req_sub(app, KEY_DIR_10, (byte)(1));
											app.menu_csr = (short)(j);
										}
										else {
											i = 1;
										}
										;
									}
									;
									if ((((app.joyTrg) & (_KEY_DIR_SELECT)) != (0)) || (i != (0))) {
										// The material's parameter index is looked up first
										// because a locked material cannot be marked. The draw
										// method dims such materials.
										if (app.shop_item_list[(int)app.menu_csr] >= 150) {
											p = (short)(app.scr_hensu[1734 + (int)(app.shop_item_list[(int)app.menu_csr] - 150)]);
										}
										else {
											p = (short)(app.scr_hensu[1740 + (int)app.shop_item_list[(int)app.menu_csr]] >> 8 & 255);
										}
										;
										if ((int)this.get_wep_param(app, (int)(p), 14) == (0)) {
											this.snd_req_sub(app, KEY_DIR_11, (byte)(1));
											// The mark flips between 0 and 1, and shop_all_price
											// counts the marked materials. custom_slot_add is
											// called with 1 on unmark and 0 on mark.
											app.shop_buy_num_list[(int)app.menu_csr] = (short)((int)app.shop_buy_num_list[(int)app.menu_csr] + 1 & 1);
											if ((int)app.shop_buy_num_list[(int)app.menu_csr] == (0)) {
												app.shop_all_price--;
												this.custom_slot_add(app, (int)(app.menu_csr), 1);
												if ((int)app.custom_exp_list[(int)app.menu_csr] > (0)) {
													// Each marked material adds its exp value times
													// KEY_DIR_ANA_ALL / 100, but never less than 1, to
													// custom_add_exp. It also adds its raw exp, at least
													// 1, to custom_add_lv2. Where the product is below
													// 100 the division gives 0, which is raised to 1.
													l = app.custom_exp_list[(int)app.menu_csr] * KEY_DIR_ANA_ALL / 100;

													if (l <= (0)) {
														l = 1;
													}
													;
													app.custom_add_exp -= (l);
													l = app.custom_exp_list[(int)app.menu_csr];
													if (l <= (0)) {
														l = 1;
													}
													;
													app.custom_add_lv2 -= (short)(l);
												}
												;
											}
											else {
												app.shop_all_price++;
												this.custom_slot_add(app, (int)(app.menu_csr), 0);
												if ((int)app.custom_exp_list[(int)app.menu_csr] > (0)) {
													l = app.custom_exp_list[(int)app.menu_csr] * KEY_DIR_ANA_ALL / 100;

													if (l <= (0)) {
														l = 1;
													}
													;
													app.custom_add_exp += (l);
													l = app.custom_exp_list[(int)app.menu_csr];
													if (l <= (0)) {
														l = 1;
													}
													;
													app.custom_add_lv2 += (short)(l);
												}
												;
											}
											;
											if (app.have_item_list[(int)app.itemIdx] >= 150) {
												p = (short)app.scr_hensu[1734 + (int)(
													app.have_item_list[(int)app.itemIdx] - 150)];
											} else {
												p = (short)(app.scr_hensu[1740 + (int)app.have_item_list[(int)app.itemIdx]] >> 8 & 255);
											}
											// custom_add_lv is set to the exp total after every
											// change. The draw method shows it as the ATK bonus,
											// capped at 999 less the weapon's level.
											app.custom_add_lv = (short)(0);
											app.custom_sub_exp = (short)(0);
											if ((int)app.custom_add_exp > (0)) {
												app.custom_add_lv = (short)(app.custom_add_exp);
											}
											;
											// selBtl follows the marks: with any mark, key 21
											// becomes clear-all, and with none it becomes
											// mark-all.
											if ((int)app.shop_all_price > (0)) {
												app.selBtl = (byte)(1);
											}
											else {
												app.selBtl = (byte)(0);
											}
											;
										}
										;
									}
									else if (((app.joyTrg) & (_KEY_DIR_6)) != (0) || this.Input_GetButtonDown(8)) {
										// The synthesis prompt opens only when at least one
										// material is marked. selAsk 1 places its cursor on no.
										if ((int)app.shop_all_price > (0)) {
											this.snd_req_sub(app, KEY_DIR_11, (byte)(1));
											app.selSys = (short)(1);
											app.selAsk = (byte)(1);
										}
										;
									}
									else if (((app.joyTrg) & (_KEY_DIR_7)) != (0) || this.Input_GetButtonDown(9)) {
										// Mark-all starts from zero: it clears the totals and
										// slots, rebuilds the weapon's own packed slots as on
										// entry, then marks every unlocked material in turn, with
										// the same exp rules as a single mark.
										if ((int)app.selBtl == 0) {
											this.snd_req_sub(app, KEY_DIR_11, (byte)(1));
											app.shop_all_price = (short)(0);
											app.custom_add_exp = (short)(0);
											app.custom_add_lv2 = (short)(0);
											j = 0;
											while ((int)j < 4) {

												app.slot_param_lv[(int)j] = (short)(0);
												j++;
											}
											;
											j = 0;
											while (((int)j) < app.gousei_slot_param.Length) {

												app.gousei_slot_param[j] = (short)(0);
												app.gousei_slot_param_lv[j] = (short)(0);
												j++;
											}
											;
											if (app.have_item_list[(int)app.itemIdx] >= 150) {
												p = (short)app.scr_hensu[1734 + (int)(
													app.have_item_list[(int)app.itemIdx] - 150)];
											} else {
												p = (short)(app.scr_hensu[1740 + (int)app.have_item_list[(int)app.itemIdx]] >> 8 & 255);
											}
											k = (l = 0);
											i = 0;
											while ((int)i < 4) {
												k = (int)this.get_wep_param(app, (int)(p), (int)(10 + (int)i));

												if ((int)k > (0) && (k != KEY_DIR_29)) {
													app.gousei_slot_param[l] = (short)(k);
													app.gousei_slot_param_lv[l] = (short)this.get_wep_param(app, (int)(p), (int)(2 + (int)i));
													l++;
												}
												;
												i++;
											}
											;
											j = 0;
											while ((int)j < (int)(app.mnuMax)) {
												if (app.shop_item_list[(int)j] >= 150) {
													p = (short)(app.scr_hensu[1734 + (int)(app.shop_item_list[(int)j] - 150)]);
												}
												else {
													p = (short)(app.scr_hensu[1740 + (int)app.shop_item_list[(int)j]] >> 8 & 255);
												}
												;
												if ((int)this.get_wep_param(app, (int)(p), 14) == (0)) {
													app.shop_all_price++;
													app.shop_buy_num_list[(int)j] = (short)(1);
													this.custom_slot_add(app, (int)(j), 0);
													if ((int)app.custom_exp_list[(int)j] > (0)) {
														k = app.custom_exp_list[(int)j] * KEY_DIR_ANA_ALL / 100;

														if (k <= (0)) {
															k = 1;
														}
														;
														app.custom_add_exp += (k);
														k = app.custom_exp_list[(int)j];
														if (k <= (0)) {
															k = 1;
														}
														;
														app.custom_add_lv2 += (short)(k);
													}
													;
												}
												;
												j++;
											}
											;
											if (app.have_item_list[(int)app.itemIdx] >= 150) {
												p = (short)app.scr_hensu[1734 + (int)(
													app.have_item_list[(int)app.itemIdx] - 150)];
											} else {
												p = (short)(app.scr_hensu[1740 + (int)app.have_item_list[(int)app.itemIdx]] >> 8 & 255);
											}
											app.custom_add_lv = (short)(0);
											app.custom_sub_exp = (short)(0);
											if ((int)app.custom_add_exp > (0)) {
												app.custom_add_lv = (short)(app.custom_add_exp);
											}
											;
											app.selBtl = (byte)(1);
										}
										else if (((int)app.shop_all_price) > (0)) {
											// Clear-all resets the totals and slot levels,
											// rebuilds the weapon's own slots, and unmarks each
											// unlocked material.
											this.snd_req_sub(app, KEY_DIR_11, (byte)(1));
											app.shop_all_price = (short)(0);
											app.custom_add_exp = (short)(0);
											app.custom_add_lv = (short)(0);
											app.custom_add_lv2 = (short)(0);
											j = 0;
											while ((int)j < 4) {

												app.slot_param_lv[(int)j] = (short)(0);
												j++;
											}
											;
											j = 0;
											while (((int)j) < app.gousei_slot_param.Length) {

												app.gousei_slot_param[j] = (short)(0);
												app.gousei_slot_param_lv[j] = (short)(0);
												j++;
											}
											;
											if (app.have_item_list[(int)app.itemIdx] >= 150) {
												p = (short)app.scr_hensu[1734 + (int)(
													app.have_item_list[(int)app.itemIdx] - 150)];
											} else {
												p = (short)(app.scr_hensu[1740 + (int)app.have_item_list[(int)app.itemIdx]] >> 8 & 255);
											}
											k = (l = 0);
											i = 0;
											while ((int)i < 4) {
												k = (int)this.get_wep_param(app, (int)(p), (int)(10 + (int)i));

												if ((int)k > (0) && (k != KEY_DIR_29)) {
													app.gousei_slot_param[l] = (short)(k);
													app.gousei_slot_param_lv[l] = (short)this.get_wep_param(app, (int)(p), (int)(2 + (int)i));
													l++;
												}
												;
												i++;
											}
											;
											j = 0;
											while ((int)j < (int)(app.mnuMax)) {
												if (app.shop_item_list[(int)j] >= 150) {
													p = (short)(app.scr_hensu[1734 + (int)(app.shop_item_list[(int)j] - 150)]);
												}
												else {
													p = (short)(app.scr_hensu[1740 + (int)app.shop_item_list[(int)j]] >> 8 & 255);
												}
												;
												if ((int)this.get_wep_param(app, (int)(p), 14) == (0)) {
													app.shop_buy_num_list[(int)j] = (short)(0);
												}
												;
												j++;
											}
											;
											app.selBtl = (byte)(0);
										}
										;
									}
									else {
										j = (int)app.menu_csr;

										this.item_csr_ctrl3(app, 3, (int)(app.mnuMax), 2, ref app.menu_csr, ref app.menu_idx_start);

										if ((int)j == app.menu_csr) {
											if (((app.joyCnt) & (1L)) != (0)) {
												app.menu_csr = (short)((app.menu_csr + 6 - 2));

												while (((int)app.menu_csr) >= ((int)app.mnuMax)) {
													app.menu_csr -= (short)2;
												}
												;
												if ((int)app.menu_csr < 0) {
													app.menu_csr += (short)(2);
												}
												;
											}
											else if (((app.joyCnt) & (8L)) != (0)) {
												app.menu_csr = (short)((int)app.menu_idx_start + (int)app.menu_csr % 2);
											}
											;
											if ((int)j != app.menu_csr) {
												this.snd_req_sub(app, KEY_DIR_10, (byte)(1));
											}
											;
										}
										;
									}
									;
								}
								;
								j = (int)app.menu_idx_start;

								s1 = this.menu_flick_ctrl(app, ref app.menu_idx_start, 6);

								if (s1 != (0)) {
									if ((int)app.menu_flick_jump_idx >= 0) {
										app.menu_csr = app.menu_idx_start = (short)(app.menu_flick_jump_idx);
										if ((int)app.menu_flick_jump_csr >= 0) {
											app.menu_csr = (short)(app.menu_flick_jump_csr);
										}
										;
										app.menu_flick_jump_idx = (short)(-1);
										app.menu_flick_jump_csr = (short)(-1);
									}
									else {
										app.menu_csr = (short)((int)app.menu_csr + (int)app.menu_idx_start - (int)j);
									}
									;
									if ((int)app.menu_csr >= (int)(app.mnuMax)) {
										app.menu_csr = (short)((int)app.mnuMax - 1);
									}
									;
								}
								;
								break;
							default:
								// Here selSys is 1, the synthesis prompt. A tap on a choice sets
								// selAsk and confirms in the same frame. Yes (selAsk 0) leads to
								// the closing message (selSys 3), and no returns to the list.
								if ((int)app.selSys < 3) {
									if (((app.joyCnt & 1225L) == (0)) && ((((app.joyTrg) & (49152L))) != (0))) {
										j = app.selAsk;

										app.selAsk = (short)(this.get_sc_key_idx(app.joyTrg & 49152L));

										i = 1;
									}
									;
									if ((((app.joyTrg) & (_KEY_DIR_SELECT)) != (0)) || (i != (0))) {
										this.snd_req_sub(app, KEY_DIR_11, (byte)(1));
										app.selSys = (short)(0);
										if ((int)app.selAsk == 0) {
											app.selSys = (short)(3);
										}
										;
									}
									else if (((app.joyCnt) & (1L)) != (0)) {
										// The two step keys move selAsk between 0 and 1, wrapping
										// in both directions.
										app.selAsk--;
										if ((int)app.selAsk < 0) {
											app.selAsk = (short)(1);
										}
										;
										this.snd_req_sub(app, KEY_DIR_10, (byte)(1));
									}
									else if (((app.joyCnt) & (8L)) != (0)) {
										app.selAsk++;
										if ((int)app.selAsk >= 2) {
											app.selAsk = (short)(0);
										}
										;
										this.snd_req_sub(app, KEY_DIR_10, (byte)(1));
									}
									;
								}
								else if (((app.joyTrg) & (17408L)) != (0)) {
									// Closing the message returns to the list and calls custom_end
									// with 0. Answering yes changes only selSys.
									app.selSys = (short)(0);
									this.snd_req_sub(app, KEY_DIR_11, (byte)(1));
									this.custom_end(app, (short)(0));
								}
								;
								break;
						}
						;
						break;
					default:
						switch (app.selSys)
						{
							case 0:
								// The custom entries use pages of eight (four rows of two), so
								// every page calculation here uses 8 where the materials use 6.
								j = (int)(app.mnuMax / 8 * 8);

								if (j == app.mnuMax) {
									j -= 8;
								}
								;
								s1 = this.menu_flick_chk(app, (int)(app.menu_idx_start), (int)(j));

								if (s1 == (0)) {
									s1 = this.page_window_touch_ctrl(app, (int)(480), (int)(s3 + 78 - 2), (int)(KEY_DIR_10), (int)(KEY_DIR_26), (int)((app.mnuMax + 8 - 1) / 8), (int)(app.menu_idx_start / 8), (byte)(1));
									if (s1 > (0)) {
										this.page_window_touch_jump_set(app, (int)(s1 - 1), (int)(app.menu_idx_start), 8, (byte)(1));
									}
									;
								}
								else if ((int)s1 == 2) {
									this.menu_flick_set(app, 0, (int)(app.menu_idx_start), 8, (byte)(1), (byte)(1));
								}
								else if ((int)s1 == 3) {
									this.menu_flick_set(app, (int)(j / 8), (int)(app.menu_idx_start), 8, (byte)(1), (byte)(1));
								}
								;
								if ((int)s1 == (0)) {
									if (((app.joyCnt & 1225L) == 0) && ((app.joyTrg & 4177920L) != (0))) {
										// As in the other lists, a tap on the cell that already
										// holds the cursor acts as confirm.
										j = this.get_sc_key_idx(app.joyTrg & 4177920L) + (int)app.menu_idx_start;

										if ((int)app.menu_csr != j) {
											this.snd_req_sub(app, KEY_DIR_10, (byte)(1));
											app.menu_csr = (short)(j);
										}
										else {
											i = 1;
										}
										;
									}
									;
									if ((((app.joyTrg) & (_KEY_DIR_SELECT)) != (0)) || (i == 1)) {
										if (((int)app.mnuMax) > (0)) {
											// custom_price_chk must return a positive value for
											// the entry to open. That value is also the upper
											// limit of the count chosen later.
											i = (int)this.custom_price_chk(app, (int)(app.shop_item_list[(int)app.menu_csr]));

											if ((int)i > (0)) {
												this.snd_req_sub(app, KEY_DIR_11, (byte)(1));
												app.selSys = (short)(2);
												app.selAsk = (byte)(1);
												// A slot level of -1 marks a slot that this entry
												// does not change. The slot the entry works on is
												// overwritten below.
												j = 0;
												while ((int)j < 4) {

													app.slot_param_lv[(int)j] = (short)(-1);
													j++;
												}
												;
												if (app.have_item_list[(int)app.itemIdx] >= 150) {
													k = (short)app.scr_hensu[1734 + (int)(
														app.have_item_list[(int)app.itemIdx] - 150)];
												} else {
													k = (short)(app.scr_hensu[1740 + (int)app.have_item_list[(int)app.itemIdx]] >> 8 & 255);
												}
												// Entry 9998 raises the level. At 999 or more,
												// selSys 5 shows the nothing-more message. Otherwise
												// the count panel opens with a limit of the smaller
												// of 999 less the level and the affordable count;
												// level 990 with 20 affordable gives 9.
												if ((int)app.shop_item_list[(int)app.menu_csr] == 9998) {
													if ((int)this.get_wep_param(app, (int)(k), 1) >= 999) {
														app.selSys = (short)(5);
													}
													else {
														app.custom_add_lv = (byte)(1);
														app.selSys = (short)(8);
														app.selBtlBk = (byte)(1);
														app.custom_add_lv2 = (short)(999 - this.get_wep_param(app, (int)(k), 1));
														if ((int)app.custom_add_lv2 > (int)i) {
															app.custom_add_lv2 = (short)(i);
														}
														;
													}
													;
												}
												else if ((int)app.shop_item_list[(int)app.menu_csr] == 9999) {
													// Entry 9999 needs a filled slot, or message 5 is
													// shown. With more than one filled slot the slot
													// choice (selSys 6) opens over selPos slots. With
													// exactly one, selSys stays 2 with slot 0 chosen.
													if ((int)this.get_wep_slot_num(app, (int)(k)) == 0) {
														app.selSys = (short)(5);
													}
													else {
														j = (int)this.get_wep_slot_num(app, (int)(k));

														if (j > (1)) {
															app.selSys = (short)(6);
															app.selPos = (short)(j);
														}
														;
														app.selBtlBk = (byte)(1);
														app.selItm = (short)(0);
														// slot_param_lv[0] and shop_all_price carry the
														// chosen slot index for 9999. The slot choice
														// updates both of them as selItm moves.
														app.slot_param_lv[0] = (short)(app.selItm);
														app.shop_all_price = (short)(app.selItm);
													}
													;
												}
												else {
													// get_slot_idx looks for the entry's option kind on
													// the weapon and returns -1 when it is missing. A
													// missing kind, or any kind from KEY_DIR_13 to
													// KEY_DIR_15, needs a free slot.
													j = (int)this.get_slot_idx(app, (int)(app.have_item_list[(int)app.itemIdx]), (int)(this.custom_data_tbl[(int)app.shop_item_list[(int)app.menu_csr], 0]));

													app.shop_all_price = (short)(-1);
													if (((int)j == -1) || ((custom_data_tbl[  (int)app.shop_item_list[(int)app.menu_csr],   0   ] >= KEY_DIR_13) && ((custom_data_tbl[  (int)app.shop_item_list[(int)app.menu_csr],   0   ] <= KEY_DIR_15))))
													{
														// With four slots filled, message 4 (no free slot)
														// is shown instead. Otherwise shop_all_price holds
														// the free slot position from chk_have_wep_slot_pos.
														if (((int)this.get_wep_slot_num(app, (int)(k))) == (4)) {
															app.selSys = (short)(4);
														}
														else {
															app.shop_all_price = (short)(this.chk_have_wep_slot_pos(app, (int)(app.have_item_list[(int)app.itemIdx]), 0));

															l = (int)this.wep_option_lv_max(app, custom_data_tbl[  (int)app.shop_item_list[(int)app.menu_csr],   0   ]);

															if ((custom_data_tbl[  (int)app.shop_item_list[(int)app.menu_csr],   0   ] >= KEY_DIR_13) && ((custom_data_tbl[  (int)app.shop_item_list[(int)app.menu_csr],   0   ] <= KEY_DIR_15)))
															{
																k = 1;
															}
															else {
																// The count limit is the option's maximum level
																// divided by the entry's step, rounded up and capped
																// by what is affordable. A maximum of 30 with a step
																// of 4 gives 7, and the remainder makes it 8.
																k = l / custom_data_tbl[  (int)app.shop_item_list[(int)app.menu_csr],   1   ];

																if ((l % custom_data_tbl[  (int)app.shop_item_list[(int)app.menu_csr],   1   ]) != (0)) {
																	k++;
																}
																;
																if ((int)i > (int)k) {
																	i = (int)(k);
																}
																;
															}
															;
															// The slot starts at one step's level. The count
															// panel rewrites it as count times step.
															app.slot_param_lv[(int)app.shop_all_price] = (short)(custom_data_tbl[  (int)app.shop_item_list[(int)app.menu_csr],   1   ]);
															if ((custom_data_tbl[  (int)app.shop_item_list[(int)app.menu_csr],   0   ] >= KEY_DIR_13) && ((custom_data_tbl[  (int)app.shop_item_list[(int)app.menu_csr],   0   ] <= KEY_DIR_15))) {
																// Kinds KEY_DIR_13 to KEY_DIR_15 are applied once,
																// so their count limit is always 1.
																i = 1;
															}
															;
														}
														;
													}
													else
													{
														// For an option already on the weapon, only the
														// levels left to its maximum are counted. A maximum
														// of 50 at level 38 with a step of 5 gives 12 / 5 =
														// 2, and the remainder makes it 3. An option already
														// at its maximum gives 0.
														app.shop_all_price = (short)j;
														app.slot_param_lv[(int)j] = (short)(custom_data_tbl[  (int)app.shop_item_list[(int)app.menu_csr],   1   ]);
														l = (int)this.wep_option_lv_max(app, (int)(this.get_wep_param(app,
															 (int)(k), 10 + (int)j))) - this.get_wep_param(app, (int)(k), (int)(2 + (int)j));

														k = l / (int)custom_data_tbl[(int)app.shop_item_list[(int)app.menu_csr], 1];
														if ((l % custom_data_tbl[(int)app.shop_item_list[(int)app.menu_csr], 1]) != (0)) {
															k++;
														}
														;
														if ((int)i > (int)k) {
															i = (int)(k);
														}
														;
													}
													;
													// The count panel opens at 1 of custom_add_lv2, with
													// selBtlBk 1 placing the cursor on cancel.
													app.custom_add_lv2 = (short)(i);
													app.custom_add_lv = (byte)(1);
													app.selBtlBk = (byte)(1);
												}
												;
											}
											;
										}
										;
									}
									else if ((int)(i) == (2)) {
										// Cycles selUse through 0 to 4. 0 passes filter 0, and 1
										// to 4 pass wep_para_use_tbl[selUse - 1]. The list is then
										// rebuilt for the weapon group held in scr_hensu[269 +
										// show_chr], with the cursor reset.
										this.snd_req_sub(app, KEY_DIR_11, (byte)(1));
										app.selUse++;
										if ((int)app.selUse >= wep_para_use_tbl.Length + 1) {
											app.selUse = (byte)(0);
										}
										;
										if (app.selUse == (0)) {
											j = 0;
										}
										else {
											j = (int)wep_para_use_tbl[app.selUse - 1];
										}
										;
										app.menu_csr = (short)(0);
										app.menu_idx_start = (short)(0);
										this.wep_list_set2(app, (int)(app.scr_hensu[269 + (int)app.show_chr]), (int)(app.have_item_list[(int)app.itemIdx]), (int)(j), (byte)(1));
									}
									else {
										// This is the same cursor wrap as the six-per-page lists,
										// but with four rows, so wrapping to the bottom adds 8 - 2
										// = 6.
										j = (int)app.menu_csr;

										this.item_csr_ctrl3(app, 4, (int)(app.mnuMax), 2, ref app.menu_csr, ref app.menu_idx_start);

										if ((int)j == app.menu_csr) {
											if (((app.joyCnt) & (1L)) != (0)) {
												app.menu_csr = (short)((app.menu_csr + 8 - 2));

												while (((int)app.menu_csr) >= ((int)app.mnuMax)) {
													app.menu_csr -= (short)2;
												}
												;
												if ((int)app.menu_csr < 0) {
													app.menu_csr += (short)(2);
												}
												;
											}
											else if (((app.joyCnt) & (8L)) != (0)) {
												app.menu_csr = (short)((int)app.menu_idx_start + (int)app.menu_csr % 2);
											}
											;
											if ((int)j != app.menu_csr) {
												this.snd_req_sub(app, KEY_DIR_10, (byte)(1));
											}
											;
										}
										;
									}
									;
								}
								;
								j = (int)app.menu_idx_start;

								s1 = this.menu_flick_ctrl(app, ref app.menu_idx_start, 8);

								if (s1 != (0)) {
									if ((int)app.menu_flick_jump_idx >= 0) {
										app.menu_csr = app.menu_idx_start = (short)(app.menu_flick_jump_idx);
										if ((int)app.menu_flick_jump_csr >= 0) {
											app.menu_csr = (short)(app.menu_flick_jump_csr);
										}
										;
										app.menu_flick_jump_idx = (short)(-1);
										app.menu_flick_jump_csr = (short)(-1);
									}
									else {
										app.menu_csr = (short)((int)app.menu_csr + (int)app.menu_idx_start - (int)j);
									}
									;
									if ((int)app.menu_csr >= (int)(app.mnuMax)) {
										app.menu_csr = (short)((int)app.mnuMax - 1);
									}
									;
								}
								;
								break;
							case 2:
								// k keeps the count from before this frame so a sound plays only
								// when it changes. l is the highest count allowed.
								k = (int)app.custom_add_lv;

								l = (int)app.custom_add_lv2;

								// A tap on confirm or cancel sets selBtlBk and acts at once. The
								// step keys are read from joyCnt, so holding one repeats its step
								// every frame.
								if (((app.joyCnt & 1225L) == 0) && (((app.joyTrg) & (49152L)) != (0))) {
									app.selBtlBk = (byte)(this.get_sc_key_idx(app.joyTrg & 49152L));

									i = 1;
								}
								else if (((app.joyCnt & 1225L) == 0) && ((app.joyCnt & 983040L) != (0))) {
									i = (int)this.get_sc_key_idx(app.joyCnt & 983040L);
								}
								;
								// Button 8 steps +10 (i = 5) and button 9 steps -10 (i = 4),
								// unless confirm was pressed this frame.
								if ((((app.joyTrg) & (_KEY_DIR_SELECT))) == (0)) {
									if (this.Input_GetButtonDown(8)) {
										i = 5;
									}
									else if (this.Input_GetButtonDown(9)) {
										i = 4;
									}
									;
								}
								;
								if ((((app.joyTrg) & (_KEY_DIR_SELECT))) != (0) || (i == (1))) {
									this.snd_req_sub(app, KEY_DIR_11, (byte)(1));
									// Cancel returns to the list. Confirm saves the count in
									// custom_base_lv and opens the yes/no prompt (selSys 10).
									// Entry 9999 goes straight to its closing message (selSys 11).
									if ((int)app.selBtlBk == (1)) {
										app.selSys = (short)(0);
									}
									else {
										if ((int)app.shop_item_list[(int)app.menu_csr] == 9999) {
											app.selSys = (short)(11);
										}
										else {
											app.selSys = (short)(10);
										}
										;
										app.custom_base_lv = (short)app.custom_add_lv;
									}
									;
								}
								else if (((int)app.shop_item_list[(int)app.menu_csr] != 9999) && ((((app.joyCnt) & (128L))) != (0) || ((int)(i) == (2)) || ((int)(i) == (4)))) {
									// Entry 9999 ignores the steps. A step of -10 stops at 1, so a
									// count of 3 becomes 1. A step of -1 from 1 wraps to the
									// limit, because 0 plus l is l.
									if ((int)(i) == (4)) {
										app.custom_add_lv -= (byte)(10);
										if ((int)app.custom_add_lv <= 0) {
											app.custom_add_lv = (short)(1);
										}
										;
									}
									else {
										app.custom_add_lv--;
										if ((int)app.custom_add_lv <= 0) {
											app.custom_add_lv += (short)(l);
										}
										;
									}
									;
									if (k != app.custom_add_lv) {
										this.snd_req_sub(app, KEY_DIR_10, (byte)(1));
									}
									;
									// The chosen slot shows count times step. With a step of 4 and
									// a count of 3 it shows 12.
									app.slot_param_lv[(int)app.shop_all_price] = (short)((int)app.custom_add_lv*custom_data_tbl[  (int)app.shop_item_list[(int)app.menu_csr],   1   ]);
								}
								else if (((int)app.shop_item_list[(int)app.menu_csr] != 9999) && ((((app.joyCnt) & (64L))) != (0) || ((int)(i) == (3)) || ((int)(i) == (5)))) {
									// A step of +10 stops at the limit, while +1 wraps from the
									// limit back to 1.
									if ((int)(i) == (5)) {
										app.custom_add_lv += (byte)(10);
										if ((int)app.custom_add_lv > (int)l) {
											app.custom_add_lv = (short)(l);
										}
										;
									}
									else {
										app.custom_add_lv++;
										if ((int)app.custom_add_lv > (int)l) {
											app.custom_add_lv = (short)(1);
										}
										;
									}
									;
									if (k != app.custom_add_lv) {
										this.snd_req_sub(app, KEY_DIR_10, (byte)(1));
									}
									;
									app.slot_param_lv[(int)app.shop_all_price] = (short)((int)app.custom_add_lv*custom_data_tbl[  (int)app.shop_item_list[(int)app.menu_csr],   1   ]);
								}
								else if ((((app.joyCnt) & (9L))) != (0)) {
									// The two other step keys move the cursor between confirm and
									// cancel.
									app.selBtlBk = (byte)(((int)app.selBtlBk + 1) & 1);

									this.snd_req_sub(app, KEY_DIR_10, (byte)(1));
								}
								;
								break;
							default:
								// The yes/no prompts. No goes back where the prompt came from: 7
								// to the slot choice, 9 to the level count, 10 to the count panel,
								// and anything else to the list. Yes shows the closing message: 11
								// after a prompt of 10, and 3 otherwise.
								if (((int)app.selSys < 3) || ((int)app.selSys == 7) || ((int)app.selSys == 9) || ((int)app.selSys == 10)) {
									if (((app.joyCnt & 1225L) == 0) && (((app.joyTrg) & (49152L)) != (0))) {
										app.selAsk = (short)(this.get_sc_key_idx(app.joyTrg & 49152L));

										i = 1;
									}
									;
									if ((((app.joyTrg) & (_KEY_DIR_SELECT)) != (0)) || (i != (0))) {
										this.snd_req_sub(app, KEY_DIR_11, (byte)(1));
										if ((int)app.selSys != 10) {
											if ((int)app.selSys == 7) {
												app.selSys = (short)(6);
											}
											else if ((int)app.selSys == 9) {
												app.selSys = (short)(8);
											}
											else {
												app.selSys = (short)(0);
											}
											;
											if ((int)app.selAsk == 0) {
												app.selSys = (short)(3);
											}
											;
										}
										else {
											app.selSys = (short)(2);
											if ((int)app.selAsk == 0) {
												app.selSys = (short)(11);
											}
											;
										}
										;
									}
									else if (((app.joyCnt) & (9L)) != (0)) {
										app.selAsk = (short)((int)app.selAsk + 1 & 1);

										this.snd_req_sub(app, KEY_DIR_10, (byte)(1));
									}
									;
								}
								else if ((int)app.selSys == 6) {
									// k keeps the slot from before this frame. Taps only reach the
									// first selPos slots, and a tap on the slot already chosen
									// acts as confirm.
									k = (int)app.selItm;

									if (((app.joyCnt & 1225L) == 0) && (((app.joyTrg) & (245760L)) != (0))) {
										j = this.get_sc_key_idx(app.joyTrg & 245760L);

										if (j < (int)app.selPos) {
											app.selItm = (short)(j);
											if ((int)k == (int)app.selItm) {
												i = 1;
											}
											else {
												this.snd_req_sub(app, KEY_DIR_10, (byte)(1));
											}
											;
										}
										;
									}
									;
									if ((((app.joyTrg) & (_KEY_DIR_SELECT)) != (0)) || (i != (0))) {
										this.snd_req_sub(app, KEY_DIR_11, (byte)(1));
										// Confirming a slot opens the yes/no prompt (selSys 7)
										// with the cursor on no.
										app.selSys = (short)(7);
										app.selAsk = (byte)(1);
									}
									else if (((app.joyCnt) & (128L)) != (0)) {
										// The step keys move through the filled slots with
										// wrapping. With selPos 3, slot 0 goes back to 2.
										app.selItm -= (short)(1);
										if ((int)app.selItm < 0) {
											app.selItm += (short)(app.selPos);
										}
										;
										this.snd_req_sub(app, KEY_DIR_10, (byte)(1));
									}
									else if (((app.joyCnt) & (64L)) != (0)) {
										app.selItm++;
										if ((int)app.selItm >= (int)(app.selPos)) {
											app.selItm = (short)(0);
										}
										;
										this.snd_req_sub(app, KEY_DIR_10, (byte)(1));
									}
									;
									// When the slot changed, the slot level and shop_all_price
									// follow it, so the draw method and the later steps see the
									// new slot.
									if ((int)k != (int)app.selItm) {
										app.slot_param_lv[0] = (short)(app.selItm);
										app.shop_all_price = (short)(app.selItm);
									}
									;
								}
								else if ((int)app.selSys == 8) {
									// This is the count of levels for entry 9998. It has the same
									// controls as the count panel but writes no slot level.
									k = (int)app.custom_add_lv;

									l = (int)app.custom_add_lv2;

									if (app.have_item_list[(int)app.itemIdx] >= 150) {
										p = (short)(app.scr_hensu[1734 + (int)(app.have_item_list[(int)app.itemIdx] - 150)]);
									}
									else {
										p = (short)(app.scr_hensu[1740 + (int)app.have_item_list[(int)app.itemIdx]] >> 8 & 255);
									}
									;
									// The limit is worked out again each frame as the smaller of
									// custom_add_lv2 and 999 less the current level.
									j = 999 - this.get_wep_param(app, (int)(p), 1);

									if ((int)(l) > (int)j) {
										l = j;
									}
									;
									if (((app.joyCnt & 1225L) == 0) && (((app.joyTrg) & (49152L)) != (0))) {
										app.selBtlBk = (byte)(this.get_sc_key_idx(app.joyTrg & 49152L));

										i = 1;
									}
									else if (((app.joyCnt & 1225L) == 0) && ((app.joyCnt & 983040L) != (0))) {
										i = (int)this.get_sc_key_idx(app.joyCnt & 983040L);
									}
									;
									if ((((app.joyTrg) & (_KEY_DIR_SELECT)) != (0)) || (i == (1))) {
										this.snd_req_sub(app, KEY_DIR_11, (byte)(1));
										// Cancel returns to the list. Confirm keeps the count in
										// custom_base_lv and opens the yes/no prompt (selSys 9).
										if ((int)app.selBtlBk == (1)) {
											app.selSys = (short)(0);
										}
										else {
											app.selSys = (short)(9);
											app.custom_base_lv = (short)(app.custom_add_lv);
										}
										;
									}
									else if ((((app.joyCnt) & (128L))) != (0) || ((int)(i) == (2)) || ((int)(i) == (4))) {
										if ((int)(i) == (4)) {
											app.custom_add_lv -= (byte)(10);
											if ((int)app.custom_add_lv <= 0) {
												app.custom_add_lv = (short)(1);
											}
											;
										}
										else {
											app.custom_add_lv--;
											if ((int)app.custom_add_lv <= 0) {
												app.custom_add_lv += (short)(l);
											}
											;
										}
										;
										if (k != app.custom_add_lv) {
											this.snd_req_sub(app, KEY_DIR_10, (byte)(1));
										}
										;
									}
									else if ((((app.joyCnt) & (64L))) != (0) || ((int)(i) == (3)) || ((int)(i) == (5))) {
										if ((int)(i) == (5)) {
											app.custom_add_lv += (byte)(10);
											if ((int)app.custom_add_lv > (int)l) {
												app.custom_add_lv = (short)(l);
											}
											;
										}
										else {
											app.custom_add_lv++;
											if ((int)app.custom_add_lv > (int)l) {
												app.custom_add_lv = (short)(1);
											}
											;
										}
										;
										if (k != app.custom_add_lv) {
											this.snd_req_sub(app, KEY_DIR_10, (byte)(1));
										}
										;
									}
									else if ((((app.joyCnt) & (9L))) != (0)) {
										app.selBtlBk = (byte)(((int)app.selBtlBk + 1) & 1);

										this.snd_req_sub(app, KEY_DIR_10, (byte)(1));
									}
									;
								}
								else if (((app.joyTrg) & (17408L)) != (0)) {
									// Closing a message returns to the list. After message 3 or 11
									// the menu also goes back to the weapon list, with custom_end
									// called with 1 or 4. Messages 4 and 5 only close.
									this.snd_req_sub(app, KEY_DIR_11, (byte)(1));
									if ((int)app.selSys == 3) {
										app.selEqu = (byte)(1);
										app.selOpt = (short)(0);
										this.custom_end(app, (short)(1));
									}
									else if ((int)app.selSys == 11) {
										app.selEqu = (byte)(1);
										app.selOpt = (short)(0);
										this.custom_end(app, (short)(4));
									}
									;
									app.selSys = (short)(0);
								}
								;
								break;
						}
						;
						break;
				}
				;
				break;
		}
		;
	}

	/// <summary>
	/// Draws the state menu_custom_ctrl reads, with the touch keys it tests: the group tabs 14 to
	/// 16 (mnuFlg 0) and the weapon groups 17 to 19 (selEqu 0); the weapon list (selEqu 1), or the
	/// base weapon with group 0's materials or the other groups' custom entries (selEqu 2), two a
	/// row from key 14, with page dots, flick area and page arrows; group 0's keys 20 and 21; and
	/// over it the prompt, count, slot choice or message of selSys.
	/// </summary>
	void menu_custom_draw(gameSystem.GameLib app)
	{
		int i, j, k, n, x, y, v, p, w, lv, sel, col, max, sta, csr;
		// Six cells of 110 pixels is the layout for the weapon list and the group 0 materials. The
		// custom entries change it to eight cells of 80 pixels, the same page sizes
		// menu_custom_ctrl pages by.
		int pitch = 6;
		int h = 110;
		// This must match s3 in menu_custom_ctrl, where the page-dot touch area uses the same
		// position.
		int s3 = 80;
		short[] list;
		string[] grp_str = new string[]{"合成", "カスタム", "管理"};
		// The count steps from left to right and the keys that carry them (16 -1, 17 +1, 18 -10,
		// 19 +10).
		string[] step_str = new string[]{"-10", "-1", "+1", "+10"};
		int[] step_key = new int[]{18, 16, 17, 19};
		// The messages for selSys 3 and 11, 4, and 5, chosen by index near the end of this method.
		string[] mes_str = new string[]{"武器を合成しました。", "武器をカスタムしました。", "空きスロットがありません。", "これ以上カスタムできません。"};

		// The lock animation started in group 2 runs down one step a frame.
		if ((int)app.lock_ani_time > 0) {
			app.lock_ani_time--;
		}
		// The top window draws every frame. It holds the tabs in stage 0, and the help text or
		// material counts later on.
		this.window_draw(app, 32, s3, 896, 76, 1, 0, 100);
		this.menu_title_draw(app, 18, s3 - 80, null, -1);
		// Stage 0 draws only the tab row, and only while mnuFlg is 0, plus the weapon group
		// selector. It returns before any list is drawn.
		if (app.selEqu == 0) {
			if (app.mnuFlg == 0) {
				for (i = 0; i < 3; i++) {
					sel = 16;
					this.__setColor(app, 0x2c2113);
					if (i == app.selGrp) {
						sel |= 0x4000;
						this.__setColor(app, 0xffff00);
					}
					// The current group is drawn highlighted, and each tab registers key 14 + i.
					this.draw_win_cur_area(app, 334 + i * 200, 0, 180, 62, sel, 0, 100, 14 + i);
					this.drawString_sub(app, grp_str[i], 334 + i * 200 + 90, (62 - font_size) / 2, 9);
				}
			}
			// The three weapon groups of wep_list_chk_tbl; the cursor shows while selOptSta is set.
			this.sel_window_draw_sub(app, 292, 0, null, new string[]{"%P"}, null, 3, (app.selOptSta != 0) ? (int)app.show_chr : -1, 17, 0, 0, 3);
			return;
		}
		// Stage 1 draws the player's weapons. Any later stage draws shop_item_list with its own
		// cursor and page start.
		list = app.have_item_list;
		max = (int)app.have_item_list_max;
		sta = (int)app.itemIdxSta;
		csr = (int)app.itemIdx;
		if (app.selEqu != 1) {
			list = app.shop_item_list;
			max = (int)app.mnuMax;
			sta = (int)app.menu_idx_start;
			csr = (int)app.menu_csr;
			if ((int)app.selGrp != 0) {
				pitch = 8;
				h = 80;
			}
		}
		this.__setColor(app, 0xffffff);
		this.setShadowColor(app, 0);
		if ((app.selEqu != 1) && ((int)app.selGrp != 0)) {
			// The materials 93 and 94 that the custom entries cost.
			for (i = 0; i < 2; i++) {
				this.drawString_sub(app, item_nam_tbl[93 + i], 60 + i * 440, s3 + 24, 8);
				this.draw_kazu_str_sub(app, app.scr_hensu[3575 + i], 1, 420 + i * 440, s3 + 24, 0, 8, 12);
			}
		}
		else if ((max > 0) && (app.menu_pos_spd_x == 0)) {
			v = (int)list[csr];
			w = (v >= 150) ? (int)app.scr_hensu[514 + v - 150] : (app.scr_hensu[1740 + v] & 0xff) + 100;
			for (i = 0; i < 2; i++) {
				this.drawString_sub(app, this.get_quest_setumei_chg(app, item_setumei_tbl[w * 2 + i]), 49, s3 + 16 + i * 26, 8);
			}
		}
		this.window_draw(app, 32, s3 + 104, 896, 352, 1, 0, 100);
		// While a page jump is pending, the page dots already mark the target page.
		if (app.menu_flick_jump_idx >= 0) {
			this.page_window_draw(app, 480, s3 + 78 - 2, KEY_DIR_10, KEY_DIR_26, (max + pitch - 1) / pitch, app.menu_flick_jump_idx / pitch, 0, 960, 1);
		}
		else {
			this.page_window_draw(app, 480, s3 + 78 - 2, KEY_DIR_10, KEY_DIR_26, (max + pitch - 1) / pitch, sta / pitch, app.menu_pos_add_x, 960, 1);
		}
		this.drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
		// While a page slides, the page it gives way to is drawn one screen beside it.
		for (n = 0; n < ((app.menu_pos_add_x != 0) ? 2 : 1); n++) {
			j = sta;
			k = 0;
			if (n != 0) {
				// k is -1 while the page slides right, so the neighbour page is drawn one screen
				// to the left, and 1 otherwise. A pending jump draws its target page as the
				// neighbour.
				k = (app.menu_pos_add_x > 0) ? -1 : 1;
				j = (app.menu_flick_jump_idx >= 0) ? app.menu_flick_jump_idx : sta + k * pitch;
			}
			for (i = 0; i < pitch; i++, j++) {
				// Cells fill two columns 390 pixels apart, row by row. Cell 3 sits in the right
				// column of the second row.
				x = 94 + app.menu_pos_add_x + 960 * k + (i % 2) * 390;
				y = s3 + 104 + 14 + (i / 2) * h;
				sel = 16;
				col = 100;
				v = -1;
				p = 0;
				this.__setColor(app, 0x2c2113);
				this.setShadowColor(app, 0);
				// Cells past the end of the list still get an empty window and then skip the rest
				// of the loop, so a short last page keeps its grid.
				if ((j >= 0) && (j < max)) {
					v = (int)list[j];
					if ((app.selEqu == 1) || ((int)app.selGrp == 0)) {
						p = (v >= 150) ? (int)app.scr_hensu[1734 + v - 150] : (app.scr_hensu[1740 + v] >> 8) & 0xff;
						// Locked weapons (param 14) are framed in group 2's list, and the one just
						// toggled blinks; as materials they cannot be marked and are dimmed.
						if (this.get_wep_param(app, p, 14) != 0) {
							if (app.selEqu == 1) {
								if ((int)app.selGrp == 2) {
									sel |= 0x10000;
								}
							}
							else {
								col = 50;
								this.__setColor(app, 0x949494);
							}
						}
						if ((app.selEqu == 1) && (p == app.lock_ani_wep_idx) && (app.lock_ani_time > 0)) {
							sel |= 0x100000;
						}
						if ((app.selEqu != 1) && (app.shop_buy_num_list[j] != 0)) {
							sel |= 0x10000;
						}
					}
					else if (this.custom_price_chk(app, v) <= 0) {
						col = 50;
						this.__setColor(app, 0x949494);
					}
				}
				// Only the page at rest can show the cursor. The neighbour page drawn during a
				// slide never does.
				if ((n == 0) && (j == csr)) {
					sel |= 0x4000;
					this.__setColor(app, 0xffff00);
				}
				this.window_draw(app, x, y, 376, h - 10, sel, 0, col);
				if (v < 0) {
					continue;
				}
				// Cell keys are registered only while the page is at rest and no overlay is open,
				// so taps cannot reach a cell that is moving or covered.
				if ((n == 0) && (app.menu_pos_add_x == 0) && ((int)app.selSys == 0)) {
					this.sys_key_req(14 + i, x, y, 376, h - 10, 1, 2);
				}
				if ((app.selEqu == 1) || ((int)app.selGrp == 0)) {
					w = (v >= 150) ? (int)app.scr_hensu[514 + v - 150] : (app.scr_hensu[1740 + v] & 0xff) + 100;
					this.draw_ptn_sub2(app, this.get_item_icon(w), x + 18, y + 26, 75, 75, 0, 100, col, 0, 0, 0, 0, 0, 0);
					this.wep_name_draw(app, v, x + 64, y + 16, 0, 8);
					this.wep_option_draw(app, x + 66, y + 56, p, 0);
					// Entries from 150 are the weapons the party has equipped.
					if (v >= 150) {
						this.setFont(0, 18);
						this.drawString_sub(app, "装備中", x + 300, y + 8, 8);
						this.setFont(0, 24);
					}
				}
				else if (v >= 9997) {
					// The item entries of wep_list_set2: 9998 is item 73, 9997 item 86, 9999 item 87.
					w = (v == 9998) ? 73 : ((v == 9997) ? 86 : 87);
					this.draw_ptn_sub2(app, this.get_item_icon(w), x + 18, y + 11, 75, 75, 0, 100, col, 0, 0, 0, 0, 0, 0);
					this.drawString_sub(app, item_nam_tbl[w], x + 64, y + (h - 10 - font_size) / 2, 8);
				}
				else {
					// A row of custom_data_tbl: the option it adds, the level (or rank) a use adds
					// and its cost in materials 93 and 94.
					w = this.custom_data_tbl[v, 0];
					lv = this.custom_data_tbl[v, 1];
					this.draw_ptn_sub(app, this.getPtnNum_para_icon_tbl(w - 1), x + 14, y + 18, this.getPtnScale_para_icon_tbl(w - 1, 100), this.getPtnScale_para_icon_tbl(w - 1, 100), 0);
					if ((w >= KEY_DIR_13) && (w <= KEY_DIR_15)) {
						// The rank index is 2 for a level above 50, 1 for 26 to 50, and 0
						// otherwise.
						this.drawString_sub(app, this.skill_lank[(lv > 25) ? ((lv > 50) ? 2 : 1) : 0], x + 64, y + 20, 8);
					}
					else {
						this.drawString_sub(app, "+", x + 64, y + 20, 8);
						this.draw_kazu_str_sub(app, lv, 1, x + 110, y + 20, 0, 8, 12);
					}
					this.setFont(0, 18);
					for (lv = 0; lv < 2; lv++) {
						if (this.custom_data_tbl[v, 2 + lv] > 0) {
							this.drawString_sub(app, item_nam_tbl[93 + lv], x + 150, y + 8 + lv * 28, 8);
							this.draw_kazu_str_sub(app, this.custom_data_tbl[v, 2 + lv], 1, x + 350, y + 8 + lv * 28, 0, 8, 10);
						}
					}
					this.setFont(0, 24);
				}
			}
		}
		// Page arrows appear only when the list needs more than one page.
		if (max > pitch) {
			this.draw_page_allow(app, s3 + 254, null);
		}
		if (app.selEqu == 1) {
			return;
		}
		// The base weapon, have_item_list[itemIdx], with what the pending work adds.
		v = (int)app.have_item_list[(int)app.itemIdx];
		p = (v >= 150) ? (int)app.scr_hensu[1734 + v - 150] : (app.scr_hensu[1740 + v] >> 8) & 0xff;
		w = (v >= 150) ? (int)app.scr_hensu[514 + v - 150] : (app.scr_hensu[1740 + v] & 0xff) + 100;
		this.window_draw(app, 32, 536, 714, 104, 64, 0, 100);
		this.draw_ptn_sub2(app, this.get_item_icon(w), 32 + 18, 536 + 28, 75, 75, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		this.wep_name_draw(app, v, 32 + 64, 536 + 12, 0, 8);
		// Group 0 adds custom_add_lv levels, as does the 9998 entry whose count is being chosen;
		// a level is a point of ATK and the level stops at 999.
		n = 0;
		if (((int)app.selGrp == 0) || (((int)app.selSys != 0) && (app.shop_item_list[(int)app.menu_csr] == 9998))) {
			n = (int)app.custom_add_lv;
			// A weapon at level 995 with 10 pending shows only +4.
			if (n > 999 - this.get_wep_param(app, p, 1)) {
				n = 999 - this.get_wep_param(app, p, 1);
			}
		}
		this.setFont(0, 20);
		this.sub_window_draw(app, 32 + 470, 536 + 12, 170, 1);
		this.__setColor(app, 0xffffff);
		this.drawString_sub(app, "ATK", 32 + 476, 536 + 16, 8);
		this.draw_kazu_str_sub(app, this.get_have_wep_atk(app, v, 0), 1, 32 + 470 + 64 + 8 - 6, 536 + 16, 0, 8, 10);
		if (n > 0) {
			this.__setColor(app, 0xffd2);
			this.drawString_sub(app, "+", 32 + 470 + 64 + 8 + 4 + 2, 536 + 16, 8);
			this.draw_kazu_str_sub(app, n, 1, 32 + 470 + 64 + 54 + 2, 536 + 16, 0, 8, 10);
		}
		this.setFont(0, 24);
		// Group 0 shows the merged options (gousei_slot_param, mode 6); a custom entry being
		// applied shows its levels (slot_param_lv, mode 5). Otherwise mode 6 shows the options as
		// they are, gousei_slot_param being empty outside group 0.
		this.wep_option_draw(app, 32 + 84, 536 + 62, p, (((int)app.selGrp != 0) && ((int)app.selSys != 0) && (app.shop_item_list[(int)app.menu_csr] < 9997)) ? 5 : 6);
		if ((int)app.selGrp == 0) {
			// Key 20 asks to synthesise once a weapon is marked; key 21 marks every weapon
			// (selBtl 0) or clears the marks (selBtl 1).
			for (i = 0; i < 2; i++) {
				col = 100;
				this.__setColor(app, 0x2c2113);
				if ((i == 0) && ((int)app.shop_all_price <= 0)) {
					col = 50;
					this.__setColor(app, 0x949494);
				}
				// A greyed button, or any open overlay, registers key 0 in place of 20 or 21, so
				// the button cannot be tapped.
				this.draw_win_cur_area(app, 760, 536 + i * 54, 168, 50, 16, 0, col, ((col != 100) || ((int)app.selSys != 0)) ? 0 : 20 + i);
				this.drawString_sub(app, (i == 0) ? "合成する" : (((int)app.selBtl == 0) ? "全て選択" : "選択解除"), 844, 536 + i * 54 + (50 - font_size) / 2, 9);
			}
		}
		if ((int)app.selSys == 0) {
			return;
		}
		// The overlays draw over a darkened screen, so the list behind them stays visible but
		// dimmed.
		this.fillRectRGB(0, 0, 960, 640, 127 << 24, 0, 1);
		if (((int)app.selGrp != 0) && (((int)app.selSys == 2) || ((int)app.selSys == 8))) {
			// The count custom_add_lv of at most custom_add_lv2: keys 14 and 15 confirm or cancel
			// (selBtlBk); the steps are held keys, which item 9999 does not take.
			this.draw_ptn(app, 1297, 146, 140);
			this.__setColor(app, 0xffffff);
			this.setShadowColor(app, 0);
			this.drawString_sub(app, string.Format("{0} / {1}", app.custom_add_lv, app.custom_add_lv2), 480, 200, 9);
			v = (int)app.shop_item_list[(int)app.menu_csr];
			if (v < 9997) {
				this.setFont(0, 20);
				for (i = 0; i < 2; i++) {
					if (this.custom_data_tbl[v, 2 + i] > 0) {
						this.drawString_sub(app, item_nam_tbl[93 + i], 240 + i * 260, 240, 8);
						// Each material cost is multiplied by the current count, so the panel
						// shows the total for the chosen count.
						this.draw_kazu_str_sub(app, this.custom_data_tbl[v, 2 + i] * app.custom_add_lv, 1, 460 + i * 260, 240, 0, 8, 10);
					}
				}
				this.setFont(0, 24);
			}
			if (v != 9999) {
				for (i = 0; i < 4; i++) {
					this.__setColor(app, 0x2c2113);
					this.draw_win_cur_area(app, 210 + i * 140, 280, 120, 56, 16, 0, 100, step_key[i]);
					this.drawString_sub(app, step_str[i], 270 + i * 140, 280 + (56 - font_size) / 2, 9);
				}
			}
			for (i = 0; i < 2; i++) {
				sel = 16;
				this.__setColor(app, 0x2c2113);
				if (i == (int)app.selBtlBk) {
					sel |= 0x4000;
					this.__setColor(app, 0xffff00);
				}
				this.draw_win_cur_area(app, 250 + i * 250, 380, 210, 56, sel, 0, 100, 14 + i);
				this.drawString_sub(app, (i == 0) ? "決定" : "キャンセル", 355 + i * 250, 380 + (56 - font_size) / 2, 9);
			}
		}
		else if ((int)app.selSys == 6) {
			// The slot item 9999 takes off: selItm among the selPos filled slots, keys 14 to 17.
			this.window_draw(app, 96, 190, 768, 140, 1, 0, 100);
			for (i = 0; i < 4; i++) {
				sel = 16;
				if (i == (int)app.selItm) {
					sel |= 0x4000;
				}
				// Slots past selPos are dimmed and given key 0, so only filled slots can be
				// tapped.
				this.draw_win_cur_area(app, 114 + i * 175, 210, 170, 90, sel, 0, (i < (int)app.selPos) ? 100 : 50, (i < (int)app.selPos) ? 14 + i : 0);
			}
			this.wep_option_draw(app, 90, 210, p, 2);
		}
		else if (((int)app.selSys == 1) || ((int)app.selSys == 2) || ((int)app.selSys == 7) || ((int)app.selSys == 9) || ((int)app.selSys == 10)) {
			// The yes/no prompts: key 14 is yes (selAsk 0), key 15 no.
			this.sel_window_draw(app, 146, 140, menu_sel_str_tbl[10], menu_sel_ans_str_tbl[10], 2, (int)app.selAsk, 14, 0);
		}
		else {
			// The messages of selSys 3 and 11 (done), 4 (no free slot) and 5 (nothing more to
			// add); a tap anywhere is key 14, which closes them as the confirm key does.
			this.draw_ptn(app, 1297, 146, 140);
			this.__setColor(app, 0xffffff);
			this.setShadowColor(app, 0);
			// selSys 4 shows message 2 and selSys 5 message 3. Messages 3 and 11 show message 0 in
			// group 0 and message 1 in the other groups.
			i = ((int)app.selSys == 4) ? 2 : (((int)app.selSys == 5) ? 3 : (((int)app.selGrp == 0) ? 0 : 1));
			this.drawString_sub(app, mes_str[i], 480, 292, 9);
			// The pattern steps through five frames, advancing once every four ticks of sysTim.
			this.draw_ptn(app, 77, 726, 420 + (app.sysTim / 4) % 5);
			this.sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
		}
	}
}
