/*
 * Handles the back action and the commit step of the weapon-customisation menu, and runs the
 * status menu. custom_end writes a weapon's level and its four option slots through set_wep_param:
 * params 10 to 13 hold option ids and params 2 to 5 hold their levels. It works from menu state
 * left in GameLib, where itemIdx picks the owned entry, menu_csr the chosen shop row and
 * shop_all_price the target slot. custom_slot_add merges into or trims gousei_slot_param, and mode
 * 0 of custom_end copies that array into the weapon's slots. menu_stat_ctrl switches on selGrp
 * between party tabs and commands, a paged skill list and name entry; the draw helpers render
 * tabs, buttons and equipment rows.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class gameSystem {

	/// <summary>
	/// Back action of the customise menu. With selSys at 0 it either leaves the equipment level or
	/// steps selEqu back. Otherwise it maps the sub-state being left to the one to return to, and
	/// three of these states commit the edit through custom_end on the way back.
	/// </summary>
	private void menu_custom_ret(gameSystem.GameLib app) {
		if (app.selSys == 0) {
			// At selEqu 0 the selection control is re-initialised from selMnu. Then, depending on
			// mnuFlg, it either sets scr_hensu 276 and 277 or retitles and closes the menu.
			if (app.selEqu == 0) {
				app.selOptSta = 0;
				if (app.selOptSta == 0) {
					app.sftKeyChg2 = 0;
					app.genCnt = 0;
					app.show_chr_sel = 0;
					sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1);
					app.sub_cock_draw_cancel_flg = 0;
					if (app.mnuFlg == 0) {
						app.scr_hensu[276] = 1;
						app.scr_hensu[277] = 0;
					} else {
						app.menu_title = "メニュー";
						kill_menu();
					}
				} else {
					app.selOptSta = 0;
				}
			} else if (app.selGrp == 0) {
				if (app.selEqu != 0) {
					app.selEqu--;
					app.selOpt = 0;
				}
			} else if (app.selEqu != 0) {
				app.selEqu--;
				app.selOpt = 0;
			}
		} else {
			// selSys is cleared first, so any previous value not listed below returns to 0.
			int prev_sel_sys = (int)app.selSys;
			app.selSys = 0;
			// State 3 commits with mode 0 when selGrp is 0 and with mode 1 otherwise; custom_end
			// runs mode 1 through its final branch, because only modes 0 and 4 have their own.
			if (prev_sel_sys == 3) {
				if (app.selGrp == 0) {
					this.custom_end(app, 0);
				} else {
					app.selEqu = 1;
					app.selOpt = 0;
					this.custom_end(app, 1);
				}
			} else if (prev_sel_sys == 7) {
				app.selSys = 6;
			} else if (prev_sel_sys == 9) {
				app.selSys = 8;
			} else if (prev_sel_sys == 10) {
				app.selSys = 2;
			} else if (prev_sel_sys == 11) {
				app.selEqu = 1;
				app.selOpt = 0;
				this.custom_end(app, 4);
			}
		}
	}

	/// <summary>
	/// Registers three empty handlers as the control, draw and back callbacks of a new menu layer.
	/// </summary>
	private void menu_custom_sub_init(gameSystem.GameLib app) {
		this.add_menu(new gameSystem.Delegate(this.menu_custom_sub_ctrl), new gameSystem.Delegate(this.menu_custom_sub_draw), new gameSystem.Delegate(this.menu_custom_sub_ret));
	}

	private void menu_custom_sub_ctrl(gameSystem.GameLib app) {
	}

	private void menu_custom_sub_draw(gameSystem.GameLib app) {
	}

	private void menu_custom_sub_ret(gameSystem.GameLib app) {
	}

	/// <summary>
	/// Commits the customisation to the weapon chosen by itemIdx. Mode 0 rebuilds the level and
	/// slots from the merge state and uses up the material items. Mode 4 edits one slot or the
	/// level from a shop row. Any other mode removes a slot, raises the level, or copies slots from
	/// another weapon that is then used up. Afterwards it adjusts values of character id - 150 and
	/// fixes the list scroll.
	/// </summary>
	private void custom_end(gameSystem.GameLib app, int mode) {
		int soubi_pack = 0;
		int num2 = 0;
		int num3 = 0;
		int wep_idx = 0;
		int num5;
		if (app.have_item_list[(int)app.itemIdx] >= 150) {
			// wep_idx is the weapon-parameter index being customised. Entries from 150 up read it
			// directly, lower entries take it from bits 8 to 15.
			wep_idx = (int)app.scr_hensu[1734 + (app.have_item_list[(int)app.itemIdx] - 150)];
		} else {
			wep_idx = (int)(app.scr_hensu[1740 + (int)app.have_item_list[(int)app.itemIdx]] >> 8 & 255);
		}
		if (mode == 0) {
			// For an entry of 150 or more, two scr_hensu values of that character are saved and
			// item_soubi_sub is called with 9999 before the slots change. After the edit they are
			// passed back as a packed value.
			if (app.have_item_list[(int)app.itemIdx] >= 150) {
				num2 = (int)app.scr_hensu[514 + (app.have_item_list[(int)app.itemIdx] - 150)];
				num3 = (int)app.scr_hensu[1734 + (app.have_item_list[(int)app.itemIdx] - 150)];
				this.item_soubi_sub(app, 0, 9999, app.have_item_list[(int)app.itemIdx] - 150, -1, 1, 1, false);
			}
			// The total level is capped at 999, and reaching the cap also clears the three exp
			// counters. Update_Counter 1078 gets the uncapped sum, so 600 + 500 stores level 999
			// but passes 1100.
			if (app.custom_base_lv + app.custom_add_lv >= 999) {
				app.custom_base_exp = 0;
				app.custom_add_exp = 0;
				app.custom_sub_exp = 0;
				this.set_wep_param(app, wep_idx, 1, 999);
			} else {
				this.set_wep_param(app, wep_idx, 1, (int)(app.custom_base_lv + app.custom_add_lv));
			}
			this.Update_Counter(app, 1078, (int)(app.custom_base_lv + app.custom_add_lv));
			this.Update_Counter(app, 1048, 1);
			int i;
			// All four slots are cleared first, so the merge result is written from slot 0 upward.
			for (i = 0; i < 4; i++) {
				this.set_wep_param(app, wep_idx, 10 + i, 0);
				this.set_wep_param(app, wep_idx, 2 + i, 0);
			}
			int slot_cnt = 0;
			i = 0;
			while (i < app.gousei_slot_param.Length) {
				// Entries of 0 and 43 are skipped. An entry is also skipped when chk_wep_slot_pos
				// finds it on the weapon and its level cap is 25. At most four entries are
				// written, in list order.
				if (app.gousei_slot_param[i] > 0 && app.gousei_slot_param[i] != 43) {
					int slot_pos = this.chk_wep_slot_pos(app, wep_idx, (int)app.gousei_slot_param[i]);
					int lv_max = this.wep_option_lv_max(app, (int)app.gousei_slot_param[i]);
					if (slot_pos == -1 || lv_max != 25) {
						this.set_wep_param(app, wep_idx, 10 + slot_cnt, (int)app.gousei_slot_param[i]);
						this.set_wep_param(app, wep_idx, 2 + slot_cnt, (int)app.gousei_slot_param_lv[i]);
						slot_cnt++;
						if (slot_cnt >= 4) {
							break;
						}
					}
				}
				i++;
			}
			if (app.have_item_list[(int)app.itemIdx] >= 150) {
				// Packs the saved values, with the low 16 bits from num2 and bits 16 to 23 from
				// the low byte of num3; num2 0x0123 and num3 0x05 give 0x050123.
				soubi_pack = ((num3 & 255) << 16 | (num2 & 65535));
				this.item_soubi_sub(app, 0, soubi_pack, app.have_item_list[(int)app.itemIdx] - 150, -1, 1, 1, false);
			}
			num3 = 0;
			// Every shop row with a nonzero buy count is a consumed material. Ids below 150 are
			// deleted from the owned list; of the ids of 150 or more, only the last is kept and
			// passed to item_soubi_sub after the loop.
			int sozai_cnt = 0;
			i = 0;
			while (i < (int)app.mnuMax) {
				if (app.shop_buy_num_list[i] != 0) {
					if (app.shop_item_list[i] < 150) {
						this.del_have_wep_item_list(app, (int)app.shop_item_list[i], 0);
					} else {
						num3 = (int)app.shop_item_list[i];
					}
					sozai_cnt++;
				}
				i++;
			}
			if (num3 >= 150) {
				this.item_soubi_sub(app, 0, 9999, num3 - 150, -1, 0, 2, false);
			}
			// Called with -1 and 1 after the single deletions. The cursor then returns to selEqu 1
			// and the weapon list is rebuilt for show_chr.
			this.del_have_wep_item_list(app, -1, 1);
			app.selEqu = 1;
			app.selOpt = 0;
			this.wep_list_set(app, (int)app.show_chr);
		} else if (mode == 4) {
			// Row 9998 raises the level by custom_base_lv, capped at 999, so level 990 plus 20
			// stores 999.
			if ((int)app.shop_item_list[(int)app.menu_csr] == 9998) {
				num5 = this.get_wep_param(app, wep_idx, 1) + (int)app.custom_base_lv;
				if (num5 > 999) {
					num5 = 999;
				}
				this.set_wep_param(app, wep_idx, 1, num5);
			} else {
				if (app.have_item_list[(int)app.itemIdx] >= 150) {
					num2 = (int)app.scr_hensu[514 + (app.have_item_list[(int)app.itemIdx] - 150)];
					num3 = (int)app.scr_hensu[1734 + (app.have_item_list[(int)app.itemIdx] - 150)];
					this.item_soubi_sub(app, 0, 9999, app.have_item_list[(int)app.itemIdx] - 150, -1, 1, 1, false);
				}
				// Row 9999 empties slot shop_all_price.
				if ((int)app.shop_item_list[(int)app.menu_csr] == 9999) {
					this.set_wep_param(app, wep_idx, 10 + (int)app.shop_all_price, 0);
					this.set_wep_param(app, wep_idx, 2 + (int)app.shop_all_price, 0);
				} else {
					num5 = 0;
					// An empty slot takes the option id from column 0 of the chosen
					// custom_data_tbl row and starts at level 0. A filled slot keeps its id and
					// raises its current level.
					if (this.get_wep_param(app, wep_idx, 10 + (int)app.shop_all_price) == 0) {
						this.set_wep_param(app, wep_idx, 10 + (int)app.shop_all_price, (int)this.custom_data_tbl[(int)app.shop_item_list[(int)app.menu_csr], 0]);
						num5 = 0;
					} else {
						num5 = this.get_wep_param(app, wep_idx, 2 + (int)app.shop_all_price);
					}
					// The added level comes from slot_param_lv for this slot and is capped by the
					// option's maximum; 20 + 10 with a cap of 25 stores 25.
					num5 += (int)app.slot_param_lv[(int)app.shop_all_price];
					int lv_max = this.wep_option_lv_max(app, (int)this.custom_data_tbl[(int)app.shop_item_list[(int)app.menu_csr], 0]);
					if (num5 > lv_max) {
						num5 = lv_max;
					}
					this.set_wep_param(app, wep_idx, 2 + (int)app.shop_all_price, num5);
					// Material costs are columns 2 and 3 of the row times custom_add_lv, removed
					// as negative amounts of kinds 0 and 1. A cost of 3 with custom_add_lv 4
					// removes 12.
					if (this.custom_data_tbl[(int)app.shop_item_list[(int)app.menu_csr], 2] > 0) {
						this.custom_sozai_add(app, (int)this.custom_data_tbl[(int)app.shop_item_list[(int)app.menu_csr], 2] * (int)app.custom_add_lv * -1, 0);
					}
					if (this.custom_data_tbl[(int)app.shop_item_list[(int)app.menu_csr], 3] > 0) {
						this.custom_sozai_add(app, (int)this.custom_data_tbl[(int)app.shop_item_list[(int)app.menu_csr], 3] * (int)app.custom_add_lv * -1, 1);
					}
				}
				if (app.have_item_list[(int)app.itemIdx] >= 150) {
					soubi_pack = ((num3 & 255) << 16 | (num2 & 65535));
					this.item_soubi_sub(app, 0, soubi_pack, app.have_item_list[(int)app.itemIdx] - 150, -1, 1, 1, false);
				}
			}
			this.Update_Counter(app, 1048, 1);
		} else {
			// Rows 9999 and 9997 remove slot slot_param_lv[0] by moving each later slot up one and
			// clearing the last slot moved from. Starting at 1, slot 1 takes slot 2, slot 2 takes
			// slot 3, and slot 3 is cleared.
			if ((int)app.shop_item_list[(int)app.menu_csr] == 9999 || (int)app.shop_item_list[(int)app.menu_csr] == 9997) {
				if (app.have_item_list[(int)app.itemIdx] >= 150) {
					num2 = (int)app.scr_hensu[514 + (app.have_item_list[(int)app.itemIdx] - 150)];
					num3 = (int)app.scr_hensu[1734 + (app.have_item_list[(int)app.itemIdx] - 150)];
					this.item_soubi_sub(app, 0, 9999, app.have_item_list[(int)app.itemIdx] - 150, -1, 1, 1, false);
				}
				for (num5 = (int)app.slot_param_lv[0]; num5 < 3; num5++) {
					int wep_param = this.get_wep_param(app, wep_idx, 10 + num5 + 1);
					this.set_wep_param(app, wep_idx, 10 + num5, wep_param);
					wep_param = this.get_wep_param(app, wep_idx, 2 + num5 + 1);
					this.set_wep_param(app, wep_idx, 2 + num5, wep_param);
				}
				this.set_wep_param(app, wep_idx, 10 + num5, 0);
				this.set_wep_param(app, wep_idx, 2 + num5, 0);
				if (app.have_item_list[(int)app.itemIdx] >= 150) {
					soubi_pack = ((num3 & 255) << 16 | (num2 & 65535));
					this.item_soubi_sub(app, 0, soubi_pack, app.have_item_list[(int)app.itemIdx] - 150, -1, 1, 1, false);
				}
			} else if ((int)app.shop_item_list[(int)app.menu_csr] == 9998) {
				num5 = this.get_wep_param(app, wep_idx, 1) + (int)app.custom_base_lv;
				if (num5 > 999) {
					num5 = 999;
				}
				this.set_wep_param(app, wep_idx, 1, num5);
				// After the level change, item_chk runs with custom_add_lv as its count.
				app.item_chk_cnt = app.custom_add_lv;
				this.item_chk(app, 73, 0);
			} else {
				if (app.have_item_list[(int)app.itemIdx] >= 150) {
					num2 = (int)app.scr_hensu[514 + (app.have_item_list[(int)app.itemIdx] - 150)];
					num3 = (int)app.scr_hensu[1734 + (app.have_item_list[(int)app.itemIdx] - 150)];
					this.item_soubi_sub(app, 0, 9999, app.have_item_list[(int)app.itemIdx] - 150, -1, 1, 1, false);
				}
				// Any other row is a source weapon, whose parameter index is decoded the same way
				// as wep_idx above.
				if ((int)app.shop_item_list[(int)app.menu_csr] >= 150) {
					num5 = (int)app.scr_hensu[1734 + ((int)app.shop_item_list[(int)app.menu_csr] - 150)];
				} else {
					num5 = (int)(app.scr_hensu[1740 + (int)app.shop_item_list[(int)app.menu_csr]] >> 8 & 255);
				}
				// For each non-negative slot_param_lv[i], the source slot with that number is
				// copied to the next target slot counted from shop_all_price. With shop_all_price
				// 1 and slot_param_lv {0, -1, 2, -1}, source slot 0 goes to slot 1 and source slot
				// 2 goes to slot 2.
				int copy_cnt = 0;
				for (int i = 0; i < 4; i++) {
					if (app.slot_param_lv[i] >= 0) {
						int wep_param = this.get_wep_param(app, num5, 10 + (int)app.slot_param_lv[i]);
						this.set_wep_param(app, wep_idx, 10 + (int)app.shop_all_price + copy_cnt, wep_param);
						wep_param = this.get_wep_param(app, num5, 2 + (int)app.slot_param_lv[i]);
						this.set_wep_param(app, wep_idx, 2 + (int)app.shop_all_price + copy_cnt, wep_param);
						copy_cnt++;
					}
				}
				if (app.have_item_list[(int)app.itemIdx] >= 150) {
					soubi_pack = ((num3 & 255) << 16 | (num2 & 65535));
					this.item_soubi_sub(app, 0, soubi_pack, app.have_item_list[(int)app.itemIdx] - 150, -1, 1, 1, false);
				}
				// The source weapon is then used up the same way as the materials in mode 0.
				num3 = 0;
				if ((int)app.shop_item_list[(int)app.menu_csr] < 150) {
					this.del_have_wep_item_list(app, (int)app.shop_item_list[(int)app.menu_csr], 0);
				} else {
					num3 = (int)app.shop_item_list[(int)app.menu_csr];
				}
				if (num3 >= 150) {
					this.item_soubi_sub(app, 0, 9999, num3 - 150, -1, 0, 2, false);
				}
				this.del_have_wep_item_list(app, -1, 1);
				this.wep_list_set(app, (int)app.show_chr);
			}
			this.Update_Counter(app, 1048, 1);
		}
		// For an entry of 150 or more, character n = id - 150 gets two follow-ups. sint_set2
		// stores chr_para_get field 8 when it is not above field 6. scr_hensu[410 + n] is lowered
		// to the sum of the entries at 418, 554 and 730 when it exceeds that sum; 30 + 10 + 5
		// against 50 stores 45.
		if (app.have_item_list[(int)app.itemIdx] >= 150) {
			num5 = (int)(app.have_item_list[(int)app.itemIdx] - 150);
			if ((int)this.chr_para_get(app, num5, 8) <= (int)this.chr_para_get(app, num5, 6)) {
				this.sint_set2(app, app.scr_hensu, 394 + num5, 1115 + num5, (int)this.chr_para_get(app, num5, 8));
			}
			if ((int)(app.scr_hensu[418 + num5] + app.scr_hensu[554 + num5] + app.scr_hensu[730 + num5]) < (int)app.scr_hensu[410 + num5]) {
				app.scr_hensu[410 + num5] = (short)((int)(app.scr_hensu[418 + num5] + app.scr_hensu[554 + num5]) + (int)app.scr_hensu[730 + num5]);
			}
		}
		// Keeps the six-row window valid after items were removed. If more than six remain and the
		// window passes the end, it moves to total / 6 * 6. When that equals the total, it steps
		// back six and moves the cursor up one; with 12 items and a start of 8, the start becomes
		// 6.
		if (app.have_item_list_max <= 6) {
			app.itemIdxSta = 0;
		} else if ((int)(app.itemIdxSta + 6) > app.have_item_list_max) {
			app.itemIdxSta = (short)(app.have_item_list_max / 6 * 6);
			if ((int)app.itemIdxSta == (int)app.have_item_list_max) {
				app.itemIdxSta -= 6;
				app.itemIdx -= 1;
			}
		}
		// The cursor is then pulled below the total, and an empty list leaves it unchanged.
		while (app.have_item_list_max > 0 && (int)app.itemIdx >= (int)app.have_item_list_max) {
			app.itemIdx -= 1;
		}
	}

	/// <summary>
	/// Fills shop_item_list with 9999 first, then one entry per row index of custom_data_tbl, so
	/// mnuMax ends at rows + 1. With 5 rows the entries are 9999, 0, 1, 2, 3, 4 and mnuMax is 6;
	/// the array must hold that many entries.
	/// </summary>
	private void custom_list_set(gameSystem.GameLib app) {
		short a = 0;
		int row_idx = 0;
		app.mnuMax = 0;
		short[] shop_item_list = app.shop_item_list;
		short list_idx;
		app.mnuMax = (short)((list_idx = app.mnuMax) + 1);
		shop_item_list[(int)list_idx] = 9999;
		for (row_idx = 0; row_idx < this.custom_data_tbl.GetLength(0); row_idx++) {
			short[] shop_item_list2 = app.shop_item_list;
			app.mnuMax = (short)((list_idx = app.mnuMax) + 1);
			shop_item_list2[(int)list_idx] = (short)row_idx;
		}
	}

	/// <summary>
	/// Returns how many times row idx can be bought, and 9999 returns 1.
	/// </summary>
	private int custom_price_chk(gameSystem.GameLib app, int idx) {
		int buy_cnt = 0;
		int sozai0_cost = 0;
		int sozai1_cost = 0;
		if (idx == 9999) {
			return 1;
		}
		// For 9998 both costs stay 0 on every pass, so the count climbs to 999 unless a
		// custom_sozai_compare call returns a negative value.
		if (idx == 9998) {
			sozai0_cost = 0;
			sozai1_cost = 0;
			while (this.custom_sozai_compare(app, sozai0_cost + 0, 0) >= 0 && this.custom_sozai_compare(app, sozai1_cost + 0, 1) >= 0 && buy_cnt < 999) {
				buy_cnt++;
			}
			return buy_cnt;
		}
		// Other rows test the total cost of one more purchase against both material kinds and stop
		// at 99. With column 2 at 3, kind 0 is checked at 3, 6, 9 and so on.
		sozai0_cost = 0;
		sozai1_cost = 0;
		while (this.custom_sozai_compare(app, sozai0_cost + (int)this.custom_data_tbl[idx, 2], 0) >= 0 && this.custom_sozai_compare(app, sozai1_cost + (int)this.custom_data_tbl[idx, 3], 1) >= 0 && buy_cnt < 99) {
			sozai0_cost += (int)this.custom_data_tbl[idx, 2];
			sozai1_cost += (int)this.custom_data_tbl[idx, 3];
			buy_cnt++;
		}
		return buy_cnt;
	}

	/// <summary>
	/// Merges (mode 0) or removes (any other mode) the up to four options of the idx-th priced
	/// entry in gousei_slot_param and its level array.
	/// </summary>
	private void custom_slot_add(gameSystem.GameLib app, int idx, int mode) {
		for (int i = 0; i < 4; i++) {
			// shop_price_list holds two ints per entry: at idx * 2 four option ids, one per byte,
			// and at idx * 2 + 1 their levels. Byte i is read by shifting 8 * i bits, and ids 0
			// and 43 are skipped.
			int opt_id = (int)(app.shop_price_list[idx * 2] >> 8 * i & 255);
			if (opt_id > 0 && opt_id != 43) {
				int opt_lv = (int)(app.shop_price_list[idx * 2 + 1] >> 8 * i & 255);
				int lv_max = this.wep_option_lv_max(app, opt_id);
				if (mode == 0) {
					for (int j = 0; j < app.gousei_slot_param.Length; j++) {
						// The first matching entry below its cap, or the first empty entry, takes
						// the level. Options 27 to 29 never match an existing entry, so each one
						// gets its own entry.
						if ((app.gousei_slot_param[j] == (short)opt_id && (int)app.gousei_slot_param_lv[j] < lv_max && (opt_id < 27 || opt_id > 29)) || app.gousei_slot_param[j] == 0) {
							if (app.gousei_slot_param[j] == 0) {
								app.gousei_slot_param[j] = (short)opt_id;
								app.gousei_slot_param_lv[j] = (short)opt_lv;
							} else if ((int)(app.gousei_slot_param_lv[j] + (short)opt_lv) > lv_max) {
								opt_lv = (int)(app.gousei_slot_param_lv[j] + (short)opt_lv) - lv_max;
								app.gousei_slot_param_lv[j] = (short)lv_max;
								int next_slot = j + 1;
								while (next_slot < app.gousei_slot_param.Length) {
									if (app.gousei_slot_param[next_slot] == 0) {
										app.gousei_slot_param[next_slot] = (short)opt_id;
										app.gousei_slot_param_lv[next_slot] = (short)opt_lv;
										break;
									}
									next_slot++;
								}
							} else {
								app.gousei_slot_param_lv[j] += (short)opt_lv;
							}
							break;
						}
					}
				} else {
					// Removal scans from the end, so the last copies of an option are removed
					// first.
					for (int j = app.gousei_slot_param.Length - 1; j >= 0; j--) {
						if (app.gousei_slot_param[j] == (short)opt_id) {
							// Options 27 to 29 are removed whole. This happens only when the
							// stored level and the removed level fall in the same band: up to 25,
							// 26 to 50, or 51 to 75.
							if (opt_id >= 27 && opt_id <= 29) {
								if ((app.gousei_slot_param_lv[j] <= 25 && opt_lv <= 25) || (app.gousei_slot_param_lv[j] > 25 && app.gousei_slot_param_lv[j] <= 50 && opt_lv > 25 && opt_lv <= 50) || (app.gousei_slot_param_lv[j] > 50 && app.gousei_slot_param_lv[j] <= 75 && opt_lv > 50 && opt_lv <= 75)) {
									app.gousei_slot_param[j] = 0;
									app.gousei_slot_param_lv[j] = 0;
									// The emptied entry is swapped step by step to the end, which
									// keeps the order of the rest and leaves all empty entries at
									// the tail.
									for (int k = j; k < app.gousei_slot_param.Length - 1; k++) {
										int swap_opt = (int)app.gousei_slot_param[k];
										int swap_lv = (int)app.gousei_slot_param_lv[k];
										app.gousei_slot_param[k] = app.gousei_slot_param[k + 1];
										app.gousei_slot_param_lv[k] = app.gousei_slot_param_lv[k + 1];
										app.gousei_slot_param[k + 1] = (short)swap_opt;
										app.gousei_slot_param_lv[k + 1] = (short)swap_lv;
									}
									break;
								}
							} else if ((int)(app.gousei_slot_param_lv[j] - (short)opt_lv) <= 0) {
								opt_lv -= (int)app.gousei_slot_param_lv[j];
								app.gousei_slot_param[j] = 0;
								app.gousei_slot_param_lv[j] = 0;
								for (int k = j; k < app.gousei_slot_param.Length - 1; k++) {
									int swap_opt = (int)app.gousei_slot_param[k];
									int swap_lv = (int)app.gousei_slot_param_lv[k];
									app.gousei_slot_param[k] = app.gousei_slot_param[k + 1];
									app.gousei_slot_param_lv[k] = app.gousei_slot_param_lv[k + 1];
									app.gousei_slot_param[k + 1] = (short)swap_opt;
									app.gousei_slot_param_lv[k + 1] = (short)swap_lv;
								}
							} else {
								app.gousei_slot_param_lv[j] -= (short)opt_lv;
								break;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Opens the status menu on party position 0 with selSys 1. scr_hensu[269 + position] supplies
	/// the character number used for the image and throughout the status menu.
	/// </summary>
	private void menu_stat_init(gameSystem.GameLib app) {
		app.menu_title = "ステータス";
		app.show_chr = 0;
		app.selOpt = 0;
		app.selPos = 0;
		app.selGrp = 0;
		app.selSys = 1;
		app.sub_cock_draw_cancel_flg = 1;
		int chr_no = (int)app.scr_hensu[269 + (int)app.show_chr];
		this.menu_stat_img_set(app, chr_no);
		this.add_menu(new gameSystem.Delegate(this.menu_stat_ctrl), new gameSystem.Delegate(this.menu_stat_draw), new gameSystem.Delegate(this.menu_stat_ret));
	}

	/// <summary>
	/// Draws one tab per party member at x = 334 + i * 106 and registers key + i over the same 114
	/// by 62 area. The selected tab uses pattern 1301 and the others use 1302.
	/// </summary>
	private void draw_chara_tab(gameSystem.GameLib app, bool selectFlag, int key) {
		for (int i = 0; i < this.player_num_get(app); i++) {
			int rgb_alpha = 100;
			int tab_ptn = 1302;
			if ((int)app.show_chr == i) {
				tab_ptn = 1301;
				// Only the selected face changes alpha, and only when sys_save[17] is set and
				// selectFlag is true. The alpha comes from icade_col_par_get, or from
				// icade_col_par_get_sub with diaTim while dialogFlg is set.
				if (app.sys_save[17] != 0 && selectFlag) {
					if (app.dialogFlg == 0) {
						rgb_alpha = this.icade_col_par_get();
					} else {
						rgb_alpha = this.icade_col_par_get_sub(1, app.diaTim);
					}
				}
			}
			this.draw_ptn(app, tab_ptn, 334 + i * 106, 0);
			// Centres the face in the tab, so widths 114 and 64 give an offset of 25.
			int face_ofx = (this.get_ptn_width(app, tab_ptn) - this.get_ptn_width(app, this.menu_face_tbl[3, (int)app.scr_hensu[269 + i]])) / 2;
			this.draw_ptn_sub2(app, this.menu_face_tbl[3, (int)app.scr_hensu[269 + i]], 334 + i * 106 + face_ofx, 9, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			this.sys_key_req(key + i, 334 + i * 106, 0, 114, 62, 1, 2);
		}
	}

	/// <summary>
	/// Per-frame input for the status menu, switched on selGrp: 0 is party tabs and commands, 1 is
	/// the paged skill list, and 2 is name entry.
	/// </summary>
	private void menu_stat_ctrl(gameSystem.GameLib app) {
		int chr_no = (int)app.scr_hensu[269 + (int)app.show_chr];
		int key_idx = 0;
		if (app.selGrp == 0) {
			// Touch keys are read only while no key in mask 1225 is held. key_idx values 1 to 4 pick
			// a tab, 5 opens renaming and 6 opens the skill list.
			if ((app.joyCnt & 1225L) == 0L) {
				if ((app.joyTrg & 2064384L) != 0L) {
					key_idx = this.get_sc_key_idx(app.joyTrg & 2064384L);
				}
			}
			int show_idx = (int)app.show_chr;
			// With selOpt 1, bits 128 and 64 cycle the shown member with wraparound. With four
			// members, stepping back from 0 gives (0 + 3) % 4 = 3.
			if (app.selOpt == 1) {
				if ((app.joyTrg & 128L) != 0L) {
					this.snd_req_sub(app, 24, 1);
					show_idx = (show_idx + (this.player_num_get(app) - 1)) % this.player_num_get(app);
				} else if ((app.joyTrg & 64L) != 0L) {
					this.snd_req_sub(app, 24, 1);
					show_idx = (show_idx + 1) % this.player_num_get(app);
				}
			} else if (app.selOpt == 0) {
				// Bits 9 switch selSys between 0 and 1, but only for characters 0 to 3. Otherwise
				// buttons 9 and 8 cycle members, unless bit 1024 or a touch key came in this
				// frame.
				if (chr_no <= 3 && (app.joyTrg & 9L) != 0L) {
					this.snd_req_sub(app, 24, 1);
					app.selSys = (short)(((int)app.selSys + 1) % 2);
				} else if ((app.joyTrg & 1024L) == 0L && key_idx == 0) {
					if (Input_GetButtonDown(9)) {
						this.snd_req_sub(app, 24, 1);
						show_idx = (show_idx + (this.player_num_get(app) - 1)) % this.player_num_get(app);
					} else if (Input_GetButtonDown(8)) {
						this.snd_req_sub(app, 24, 1);
						show_idx = (show_idx + 1) % this.player_num_get(app);
					}
				}
			}
			// Bit 1024 or a touch key acts on the current command. selSys 0 or key 5 opens name
			// entry with the current name, and selSys 1 or key 6 builds the skill list and resets
			// its cursor, page and flick state. Keys 1 to 4 then pick a tab.
			if ((app.joyTrg & 1024L) != 0L || key_idx != 0) {
				this.snd_req_sub(app, 25, 1);
				if (app.selOpt == 1 && key_idx == 0) {
					app.selOpt = 0;
				} else if ((app.selOpt == 0 && app.selSys == 0 && key_idx == 0) || key_idx == 5) {
					float screenOffset = 0f;
					// NameInput gets offset 1 when screen_ofx is nonzero.
					if (this.screen_ofx != 0) screenOffset = 1f;
					NameInput.Init(this.get_chr_name(app, chr_no), GetCameraRect(), screenOffset, 0, -225);
					app.selPos = 0;
					app.selGrp = 2;
				} else if ((app.selOpt == 0 && app.selSys == 1 && key_idx == 0) || key_idx == 6) {
					app.selGrp = 1;
					this.use_skill_list_set(app, 0, chr_no, 17);
					app.itemIdx = 0;
					app.itemIdxSta = 0;
					this.menu_flick_init(app);
					this.page_window_touch_init(app);
				}
				if (key_idx >= 1 && key_idx <= 4) {
					show_idx = key_idx - 1;
				}
			}
			// A new member reloads the image. Characters above 3 are forced to selSys 1, since the
			// toggle above is not offered to them.
			if (app.show_chr != (sbyte)show_idx) {
				app.show_chr = (sbyte)show_idx;
				chr_no = (int)app.scr_hensu[269 + (int)app.show_chr];
				this.menu_stat_img_set(app, chr_no);
				if (chr_no > 3) {
					app.selSys = 1;
				}
			}
			return;
		}
		if (app.selGrp == 1) {
			// Eight entries per page, in two columns. num6 is the start of the last page: 17
			// entries give 16, while 16 entries give 8 because a full last page would otherwise
			// start at the total.
			int page_max = 8;
			int touch_done = 0;
			int num6 = app.have_item_list_max / page_max * page_max;
			if (num6 == (int)app.have_item_list_max) {
				num6 -= page_max;
			}
			int flick_ret = this.menu_flick_chk(app, (int)app.itemIdxSta, num6);
			// Flick result 0 hands input to the page buttons, whose count is the total divided by
			// 8 rounded up. Results 2 and 3 jump to the first and the last page.
			if (flick_ret == 0) {
				flick_ret = this.page_window_touch_ctrl(app, 480, 156, 24, 40, (app.have_item_list_max + page_max - 1) / page_max, (int)(app.itemIdxSta / page_max), 1);
				if (flick_ret > 0) {
					this.page_window_touch_jump_set(app, flick_ret - 1, (int)app.itemIdxSta, page_max, 1);
				}
			} else if (flick_ret == 2) {
				this.menu_flick_set(app, 0, (int)app.itemIdxSta, page_max, 1, 1);
			} else if (flick_ret == 3) {
				this.menu_flick_set(app, num6 / page_max, (int)app.itemIdxSta, page_max, 1, 1);
			}
			if (flick_ret == 0) {
				// Touch keys in mask 8321499136 pick a member, whose position is the key index
				// minus 14. Keys in mask 267386880 pick an entry on the current page, at the key
				// index minus 6 plus itemIdxSta.
				if ((app.joyTrg & 8321499136L) != 0L) {
					int touch_chr = this.get_sc_key_idx(app.joyTrg & 8321499136L) - 14;
					if (touch_chr != (int)app.show_chr) {
						this.snd_req_sub(app, 25, 1);
						app.show_chr = (sbyte)touch_chr;
						chr_no = (int)app.scr_hensu[269 + (int)app.show_chr];
						this.menu_stat_img_set(app, chr_no);
						this.use_skill_list_set(app, 0, chr_no, 17);
						app.itemIdx = 0;
						app.itemIdxSta = 0;
						this.menu_flick_init(app);
						this.page_window_touch_init(app);
						touch_done = 1;
					}
				} else if ((app.joyTrg & 267386880L) != 0L) {
					num6 = this.get_sc_key_idx(app.joyTrg & 267386880L) - 6 + (int)app.itemIdxSta;
					if ((int)app.itemIdx != num6) {
						this.snd_req_sub(app, 24, 1);
						app.itemIdx = (short)num6;
						touch_done = 1;
					}
				}
				// touch_done blocks a shoulder-button switch in the same frame as a touch action.
				if (touch_done == 0) {
					int next_chr = (int)app.show_chr;
					// Buttons 9 and 8 here wrap by player_max rather than player_num_get.
					if (Input_GetButtonDown(9)) {
						next_chr--;
						if (next_chr < 0) {
							next_chr += (int)app.player_max;
						}
					} else if (Input_GetButtonDown(8)) {
						next_chr++;
						if (next_chr >= (int)app.player_max) {
							next_chr = 0;
						}
					}
					if (next_chr != (int)app.show_chr) {
						this.snd_req_sub(app, 24, 1);
						app.show_chr = (sbyte)next_chr;
						chr_no = (int)app.scr_hensu[269 + (int)app.show_chr];
						this.menu_stat_img_set(app, chr_no);
						this.use_skill_list_set(app, 0, chr_no, 17);
						app.itemIdx = 0;
						app.itemIdxSta = 0;
						this.menu_flick_init(app);
						this.page_window_touch_init(app);
					}
				}
				num6 = (int)app.itemIdx;
				this.item_csr_ctrl3(app, page_max / 2, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
				// This runs only when item_csr_ctrl3 left the cursor in place. With joyCnt bit 1
				// the cursor jumps six ahead, then backs off in steps of 2 until it is inside the
				// list; from 9 with 12 entries it goes 15, 13, 11. With bit 8 it becomes
				// itemIdxSta plus itemIdx % 2.
				if (num6 == (int)app.itemIdx) {
					if ((app.joyCnt & 1L) != 0L) {
						app.itemIdx = (short)((int)app.itemIdx + page_max - 2);
						while ((int)app.itemIdx >= (int)app.have_item_list_max) {
							app.itemIdx -= 2;
						}
						if ((int)app.itemIdx < 0) {
							app.itemIdx += 2;
						}
					} else if ((app.joyCnt & 8L) != 0L) {
						app.itemIdx = (short)((int)app.itemIdxSta + (int)app.itemIdx % 2);
					}
					if (num6 != (int)app.itemIdx) {
						this.snd_req_sub(app, 24, 1);
					}
				}
			}
			num6 = (int)app.itemIdxSta;
			// menu_flick_ctrl scrolls itemIdxSta. A pending jump index sets both the start and the
			// cursor and is then reset to -1; otherwise the cursor moves by the same amount as the
			// start. Either way the cursor is kept below the total.
			flick_ret = this.menu_flick_ctrl(app, ref app.itemIdxSta, page_max);
			if (flick_ret != 0) {
				if (app.menu_flick_jump_idx >= 0) {
					app.itemIdx = (app.itemIdxSta = (short)app.menu_flick_jump_idx);
					if (app.menu_flick_jump_csr >= 0) {
						app.itemIdx = (short)app.menu_flick_jump_csr;
					}
					app.menu_flick_jump_idx = -1;
					app.menu_flick_jump_csr = -1;
				} else {
					app.itemIdx = (short)((int)app.itemIdx + ((int)app.itemIdxSta - num6));
				}
				if ((int)app.itemIdx >= (int)app.have_item_list_max) {
					app.itemIdx = (short)(app.have_item_list_max - 1);
				}
			}
		} else if (app.selGrp == 2) {
			// Bit 2097152 gives 0 and bit 4194304 gives 1; bit 1024 uses selPos instead, and bits
			// 9 toggle selPos. 0 stores the name if CheckString accepts it and returns to selGrp
			// 0, while 1 calls NameInput.OnClick.
			key_idx = ((app.joyTrg & 2097152L) != 0L) ? 0 : (((app.joyTrg & 4194304L) != 0L) ? 1 : -1);
			if ((app.joyTrg & 1024L) != 0L) {
				key_idx = (int)app.selPos;
			} else if ((app.joyTrg & 9L) != 0L) {
				this.snd_req_sub(app, 24, 1);
				int sel_pos = (int)app.selPos;
				app.selPos = (short)((sel_pos + 1) % 2);
			}
			if (key_idx == 0) {
				if (CheckString(NameInput.text)) {
					this.snd_req_sub(app, 25, 1);
					SetName(chr_no, NameInput.text);
					NameInput.Delete();
					app.selGrp = 0;
				}
			} else if (key_idx == 1) {
				NameInput.OnClick();
			}
		}
	}

	/// <summary>
	/// Adds bit 16384 to type when flag is set and sys_save[17] is nonzero, then draws the area
	/// with key passed as a long.
	/// </summary>
	private void draw_button(gameSystem.GameLib app, int x, int y, int w, int h, int type, int key, bool flag, int col = 100) {
		if (flag && app.sys_save[17] != 0) {
			type |= 16384;
		}
		this.draw_win_cur_area(app, x, y, w, h, type, 0, col, (long)key);
	}

	/// <summary>
	/// Draws one equipment row for party member chr, taking the item number from scr_hensu at
	/// soubi_idx_tbl[soubi_tbl[type]] + chr.
	/// </summary>
	private void draw_soubi(gameSystem.GameLib app, int chr, int type, int shx, int shy, int mode = 0) {
		short item_no = app.scr_hensu[this.soubi_idx_tbl[this.soubi_tbl[type]] + chr];
		int text_ofy = 0;
		// A mode other than 0 uses font size 18 and moves the text down 2 pixels. The font is
		// reset to 24 at the end.
		if (mode != 0) {
			this.setFont(0, 18);
			text_ofy = 2;
		} else {
			this.setFont(0, 20);
		}
		// Numbers 100 to 219 draw the weapon name and the options stored at scr_hensu[1734 + chr].
		// Numbers of 220 and above draw the name from item_nam_tbl. Numbers below 100 draw image
		// 468 plus the slot kind, or 470 for kinds of 3 and above, with a fixed label.
		if (item_no >= 100) {
			int item_icon = this.get_item_icon((int)item_no);
			if (item_no < 220) {
				this.draw_ptn_sub2(app, item_icon, shx + 18, shy + 18, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				this.wep_name_draw(app, 150 + chr, shx + 64 + 2, shy + 16 + text_ofy, 9, 8);
				this.wep_option_draw(app, shx + 66 + 20, shy + 52 - 9, app.scr_hensu[1734 + chr], 0);
			} else {
				this.draw_ptn_sub2(app, item_icon, shx + 18, shy + 18, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				this.drawString_sub(app, gameSystem.item_nam_tbl[(int)item_no], shx + 64 + 4, shy + 24 + 12 + text_ofy, 8);
			}
		} else {
			int im_no = 468 + this.soubi_tbl[type];
			if (this.soubi_tbl[type] >= 3) {
				im_no = 470;
			}
			this.draw_ptn_sub2(app, im_no, shx + 18, shy + 18, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			this.drawString_sub(app, "未装備", shx + 64 + 4, shy + 24 + 12 + text_ofy, 8);
		}
		this.setFont(0, 24);
	}
}
