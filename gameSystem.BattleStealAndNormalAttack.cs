/*
 * Runs the steal skill and plain attacks in battle. skill_steal_set makes one or more attempts
 * against a target. Each attempt rolls for success, picks one of the enemy's drop slots or the
 * medal slot in mode 2, and marks that slot in app.steal_end_chk. It then grants the item through
 * the weapon, medal, material or normal item path, writes a message at app.steal_msg_idx and
 * requests an effect. The plain attack methods share per-target arrays on app: hit flags written
 * by nor_atk_tag_set, animation waits queued by nor_atk_act_set, and effect waits set by
 * tag_req_wait_set. tag_emy_chr_chg_chk returns 0 or 1 from item or skill table data and from the
 * party's state.
 */
using UnityEngine;
using UnityEngine.UI;
public partial class gameSystem {
	/// <summary>
	/// Inside nor_atk_tag_set, the parameter of the same name hides this field, so that method
	/// reads and writes only its parameter.
	/// </summary>
	private int[] tag_idx;
	// frames of the three phases of a plain attack animation
	private byte[] atk_anim_wait_tbl = new byte[]{ 10, 10, 10 };

	/// <summary>
	/// idx is the target's battle index. Enemies start at btl_ply_max, and row idx - btl_ply_max
	/// selects their monster_dat_tbl and steal_end_chk entries. Columns 16 to 18 hold the items of
	/// slots 0 to 2, and flag 3 is the medal slot used only by mode 2. Each attempt uses one of at
	/// most 16 message slots.
	/// </summary>
	private void skill_steal_set(GameLib app, int idx, int mode) {
		// Base success chance in percent. slot1_max below is the upper bound of the roll for the second
		// slot.
		int steal_per = 25;
		int i;
		int slot1_max = 95;
		int steal_slot = 0;
		int taken_slot;
		int slot_rnd;
		int efe_item_no;
		// num8 comes from skill column 11. A value of 1 gives a 25% chance to force slot 1. A
		// value of 2 gives 15% to force slot 2, else 25% to force slot 1. A value of 4 gives three
		// certain attempts. A value of 0 makes the first slot test always pick slot 0.
		int num8 = this.skill_data_tbl[(int)app.skillIdxSta][11];
		// num9 comes from skill column 12. A value of 2 forces slot 1, 3 gives slot 1 then slot 2,
		// and 4 gives slot 0, 1, 2 by attempt. After a failed roll it also picks whether the
		// effect uses the slot 0 item (num9 0) or the slot 1 item.
		int num9 = (int)this.skill_data_tbl[(int)app.skillIdxSta][12];
		bool force_slot1 = false;
		bool force_slot2 = false;
		int try_max = 1;
		// Column 13 overrides. A value of 99 makes every roll succeed. Values 98 and 97 force mode
		// 0, so a mode 2 call becomes a normal slot steal. 98 clears num8 and num9, and 97 sets
		// num9 to 2, which forces slot 1.
		if (this.skill_data_tbl[(int)app.skillIdxSta][13] == 99) {
			steal_per = 100;
		}
		else if (this.skill_data_tbl[(int)app.skillIdxSta][13] == 98) {
			mode = 0;
			num8 = 0;
			num9 = 0;
		}
		else if (this.skill_data_tbl[(int)app.skillIdxSta][13] == 97) {
			mode = 0;
			num8 = 3;
			num9 = 2;
		}
		// num9 4 only reaches its attempt 1 and 2 cases when num8 4 has set try_max to 3. num9 3
		// still sets two attempts in mode 2, even though the forcing block below is skipped there.
		if (mode != 2 && num8 == 4) {
			try_max = 3;
			steal_per = 100;
		}
		else if (num9 == 3) {
			steal_per = 100;
			try_max = 2;
		}
		// Bonuses apply only when the unit at the head of the action queue is a party member.
		// Example: 25 base + 10 weapon + 5 equipment gives 40. The clamp keeps the result at most
		// 100.
		if ((int)app.btl_act_que_tbl[0] < app.btl_ply_max) {
			// The second argument is read from scr_hensu at 1734 plus the value stored at 269 plus
			// the actor index; 42 selects the parameter queried.
			int bonus_per = this.get_wep_param_chk(app, (int)app.scr_hensu[1734 + (int)app.scr_hensu[269 + (int)app.btl_act_que_tbl[0]]], 42);
			if (bonus_per > 0) {
				steal_per += bonus_per;
			}
			bonus_per = this.soubi_kouka_chk(app, (int)((int)app.btl_act_que_tbl[0]), 173);
			if (bonus_per != 0) {
				steal_per += bonus_per;
			}
			if (steal_per > 100) {
				steal_per = 100;
			}
		}
		// Once steal_msg_idx reaches 16, the remaining attempts skip everything, including
		// effects.
		for (i = 0; i < try_max; i++) {
			if ((int)app.steal_msg_idx < 16) {
				// Cleared first, so attempts that end in an effect only, with no message, leave an
				// empty string in this slot.
				app.steal_msg[(int)app.steal_msg_idx] = string.Empty;
				taken_slot = -1;
				if (idx >= app.btl_ply_max) {
					// Attempts continue while any of the four flags is still false. With all four
					// set, the attempt falls through to the "nothing to drop" message or an
					// empty-handed effect.
					if (!app.steal_end_chk[idx - app.btl_ply_max][0] || !app.steal_end_chk[idx - app.btl_ply_max][1] || !app.steal_end_chk[idx - app.btl_ply_max][2] || !app.steal_end_chk[idx - app.btl_ply_max][3]) {
						// srnd % 100 gives 0..99, so steal_per 25 succeeds on 25 of the 100 values
						// and steal_per 100 on all of them.
						if (this.srnd(app) % 100 < steal_per) {
							// Slot roll 0..99. Below 80 (or always, when num8 is 0) it picks slot
							// 0. Below 95 it picks slot 1. Otherwise it picks slot 2. force_slot1 forces
							// slot 1 and force_slot2 forces slot 2.
							slot_rnd = this.srnd(app) % 100;
							// force_slot1 and force_slot2 are declared outside the loop, so a value set on one
							// attempt is still set on later attempts unless num9 3 or 4 clears it.
							if (mode != 2) {
								if (num8 == 1) {
									if (this.srnd(app) % 100 < 25) {
										force_slot1 = true;
									}
								}
								else if (num8 == 2) {
									// The 25% roll for force_slot1 only happens when the 15% roll for
									// force_slot2 fails, so both cannot be set here.
									if (this.srnd(app) % 100 < 15) {
										force_slot2 = true;
									}
									else if (this.srnd(app) % 100 < 25) {
										force_slot1 = true;
									}
								}
								// num9 is applied after the num8 rolls, so num9 3 and 4 discard
								// whatever num8 chose on this attempt.
								if (num9 == 2) {
									force_slot1 = true;
								}
								else if (num9 == 3) {
									force_slot2 = (force_slot1 = false);
									if (i == 0) {
										force_slot1 = true;
									}
									else {
										force_slot2 = true;
									}
								}
								else if (num9 == 4) {
									// On attempt 0, slot_rnd 0 with both flags clear always lands
									// in the slot 0 branch. Example: with try_max 3, attempts take
									// slot 0, then slot 1, then slot 2.
									force_slot2 = (force_slot1 = false);
									if (i == 0) {
										slot_rnd = 0;
									}
									else if (i == 1) {
										force_slot1 = true;
									}
									else if (i == 2) {
										force_slot2 = true;
									}
								}
							}
							// -1 means nothing was taken. The block at 164 only runs when a branch
							// below replaced it.
							app.steal_item_no[(int)app.steal_msg_idx] = -1;
							// Mode 2 ignores the drop slots and uses flag 3. The item is 96,
							// upgraded to 97 when srnd % 1000 is 0, a 1 in 1000 chance. After flag
							// 3 is set, later successful mode 2 rolls leave the item at -1 and
							// take the effect path at 217.
							if (mode == 2) {
								if (!app.steal_end_chk[idx - app.btl_ply_max][3]) {
									app.steal_item_no[(int)app.steal_msg_idx] = 96;
									if (this.srnd(app) % 1000 == 0) {
										app.steal_item_no[(int)app.steal_msg_idx] = 97;
									}
									app.steal_end_chk[idx - app.btl_ply_max][3] = true;
									steal_slot = 0;
									this.efe_pos_set(app, idx, 0);
									this.effect_request2(this.drop_item_efe_no_get(app, (int)app.steal_item_no[(int)app.steal_msg_idx], 0), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx));
								}
							}
							else if ((slot_rnd < 80 || num8 == 0) && !force_slot1 && !force_slot2) {
								if (!app.steal_end_chk[idx - app.btl_ply_max][0] && app.monster_dat_tbl[idx - app.btl_ply_max][16] != -1) {
									app.steal_item_no[(int)app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][16];
									app.steal_end_chk[idx - app.btl_ply_max][0] = true;
									steal_slot = 0;
									this.efe_pos_set(app, idx, 0);
									this.effect_request2(this.drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][16], 0), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx));
								}
								else if (app.steal_end_chk[idx - app.btl_ply_max][0]) {
									taken_slot = 0;
								}
							}
							else if ((slot_rnd < slot1_max || force_slot1) && !force_slot2) {
								if (!app.steal_end_chk[idx - app.btl_ply_max][1] && app.monster_dat_tbl[idx - app.btl_ply_max][17] != -1) {
									app.steal_item_no[(int)app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][17];
									app.steal_end_chk[idx - app.btl_ply_max][1] = true;
									// steal_slot is the slot index passed to btl_wep_get. Slot 0 and
									// medal effects start with no delay, while slots 1 and 2 are
									// delayed i * 5 per attempt.
									steal_slot = 1;
									this.efe_pos_set(app, idx, 0);
									this.effect_request2(this.drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][17], 1), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, i * 5, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx));
								}
								else if (app.steal_end_chk[idx - app.btl_ply_max][1]) {
									taken_slot = 1;
								}
							}
							else {
								if (!app.steal_end_chk[idx - app.btl_ply_max][2] && app.monster_dat_tbl[idx - app.btl_ply_max][18] != -1) {
									app.steal_item_no[(int)app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][18];
									app.steal_end_chk[idx - app.btl_ply_max][2] = true;
									steal_slot = 2;
									this.efe_pos_set(app, idx, 0);
									this.effect_request2(this.drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][18], 2), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, i * 5, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx));
								}
								else if (app.steal_end_chk[idx - app.btl_ply_max][2]) {
									taken_slot = 2;
								}
							}
							// The item number picks the store. 100..219 go to weapon inventory,
							// 96/97 to medals, 93/94 to materials, and everything else to the
							// normal item count, which is capped at 99.
							if (app.steal_item_no[(int)app.steal_msg_idx] != -1) {
								if ((int)app.steal_item_no[(int)app.steal_msg_idx] >= 100 && (int)app.steal_item_no[(int)app.steal_msg_idx] < 220) {
									// The slot flag was already set above. A full weapon inventory
									// still uses up the slot and only changes the message to
									// "could not carry".
									if ((int)this.get_have_wep_num(app) < get_now_wep_have_max(app)) {
										// btl_wep_get receives the enemy's level and steal_slot.
										// Its returned index names the weapon in the message.
										app.steal_wep_set_idx[(int)app.steal_msg_idx] = (short)this.btl_wep_get(app, (int)app.steal_item_no[(int)app.steal_msg_idx], (int)app.btl_emy_lv[idx - app.btl_ply_max], steal_slot);
										app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を盗んだ", this.get_have_wep_name_code(app, (int)app.steal_wep_set_idx[(int)app.steal_msg_idx], 0));
										this.Update_Counter(app, 1073, 1);
									}
									else {
										app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を盗んだが持ちきれない", gameSystem.item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
									}
								}
								else if ((int)app.steal_item_no[(int)app.steal_msg_idx] == 96 || (int)app.steal_item_no[(int)app.steal_msg_idx] == 97) {
									// ans selects which counter medal_compare and medal_add use: 0
									// for item 96, 1 for 97. A compare against 9999 that returns 0
									// or more gives the "could not carry" message.
									int ans = 0;
									if ((int)app.steal_item_no[(int)app.steal_msg_idx] == 97) {
										ans = 1;
									}
									if (this.medal_compare(app, 9999, ans) >= 0) {
										app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を盗んだが持ちきれない", gameSystem.item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
									}
									else {
										app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を盗んだ", gameSystem.item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
										this.medal_add(app, 1, ans);
									}
								}
								else if ((int)app.steal_item_no[(int)app.steal_msg_idx] == 93 || (int)app.steal_item_no[(int)app.steal_msg_idx] == 94) {
									// Same pattern as the medals: 93 maps to ans2 0 and 94 to 1,
									// checked against 9999 before custom_sozai_add.
									int ans2 = 0;
									if ((int)app.steal_item_no[(int)app.steal_msg_idx] == 94) {
										ans2 = 1;
									}
									if (this.custom_sozai_compare(app, 9999, ans2) >= 0) {
										app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を盗んだが持ちきれない", gameSystem.item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
									}
									else {
										app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を盗んだ", gameSystem.item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
										this.custom_sozai_add(app, 1, ans2);
									}
								}
								else if (this.get_have_item_num(app, (int)app.steal_item_no[(int)app.steal_msg_idx], 0, 0) < 99) {
									this.item_chk(app, (int)app.steal_item_no[(int)app.steal_msg_idx], 1);
									if ((int)this.skill_data_tbl[(int)app.skillIdxSta][8] == 207) {
										app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を落とした", gameSystem.item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
									}
									else {
										app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を盗んだ", gameSystem.item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
									}
								}
								else if ((int)this.skill_data_tbl[(int)app.skillIdxSta][8] == 207) {
									app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を落としたが持ちきれない", gameSystem.item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
								}
								else {
									app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を盗んだが持ちきれない", gameSystem.item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
								}
							}
							else if (mode == 2) {
								this.efe_pos_set(app, idx, 0);
								this.effect_request2((int)this.steal_item_efe_no_get(app, 96, 1), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, i * 5, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx));
							}
							else if (this.skill_data_tbl[(int)app.skillIdxSta][12] != 4) {
								if (app.monster_dat_tbl[idx - app.btl_ply_max][16] != -1 || app.monster_dat_tbl[idx - app.btl_ply_max][17] != -1 || app.monster_dat_tbl[idx - app.btl_ply_max][18] != -1) {
									if ((int)this.skill_data_tbl[(int)app.skillIdxSta][8] == 207) {
										app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}は落とさなかった", this.emy_name_get(app, idx));
									}
									else {
										this.efe_pos_set(app, idx, 0);
										// taken_slot may already be 0, 1 or 2 from the branch
										// above. Here it is also set when the chosen slot is
										// empty. Any non -1 value selects variant 1 of the effect.
										if (num9 == 0) {
											efe_item_no = app.monster_dat_tbl[idx - app.btl_ply_max][16];
											if (efe_item_no == -1 || app.steal_end_chk[idx - app.btl_ply_max][0]) {
												taken_slot = 0;
											}
										}
										else {
											efe_item_no = app.monster_dat_tbl[idx - app.btl_ply_max][17];
											if (efe_item_no == -1 || app.steal_end_chk[idx - app.btl_ply_max][1]) {
												taken_slot = 1;
											}
										}
										if (taken_slot == -1) {
											this.effect_request2((int)this.steal_item_efe_no_get(app, efe_item_no, 0), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, i * 5, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx));
										}
										else {
											this.effect_request2((int)this.steal_item_efe_no_get(app, efe_item_no, 1), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, i * 5, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx));
										}
									}
								}
								else if ((int)this.skill_data_tbl[(int)app.skillIdxSta][8] == 207) {
									app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}は落とす物がない", this.emy_name_get(app, idx));
								}
								else {
									// The enemy has no items: item 0 (num9 0) or 96 with variant
									// 1.
									this.efe_pos_set(app, idx, 0);
									if (num9 == 0) {
										efe_item_no = 0;
									}
									else {
										efe_item_no = 96;
									}
									this.effect_request2((int)this.steal_item_efe_no_get(app, efe_item_no, 1), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, i * 5, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx));
								}
							}
							else {
								this.efe_pos_set(app, idx, 0);
								this.effect_request2((int)this.steal_item_efe_no_get(app, 0, 1), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, i * 5, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx));
							}
						}
						else if (mode == 2) {
							if (app.steal_end_chk[idx - app.btl_ply_max][3]) {
								this.efe_pos_set(app, idx, 0);
								this.effect_request2((int)this.steal_item_efe_no_get(app, 1, 1), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, i * 5, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx));
							}
							else {
								this.efe_pos_set(app, idx, 0);
								this.effect_request2((int)this.steal_item_efe_no_get(app, 1, 0), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, i * 5, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx));
							}
						}
						else if (app.monster_dat_tbl[idx - app.btl_ply_max][16] == -1 && app.monster_dat_tbl[idx - app.btl_ply_max][17] == -1 && app.monster_dat_tbl[idx - app.btl_ply_max][18] == -1) {
							app.steal_end_chk[idx - app.btl_ply_max][0] = (app.steal_end_chk[idx - app.btl_ply_max][1] = (app.steal_end_chk[idx - app.btl_ply_max][2] = true));
							if ((int)this.skill_data_tbl[(int)app.skillIdxSta][8] == 207) {
								app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}は落とす物がない", this.emy_name_get(app, idx));
							}
							else {
								this.efe_pos_set(app, idx, 0);
								if (num9 == 0) {
									efe_item_no = 0;
								}
								else {
									efe_item_no = 96;
								}
								this.effect_request2((int)this.steal_item_efe_no_get(app, efe_item_no, 1), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, i * 5, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx));
							}
						}
						else if ((int)this.skill_data_tbl[(int)app.skillIdxSta][8] == 207) {
							app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}は落とさなかった", this.emy_name_get(app, idx));
						}
						else {
							this.efe_pos_set(app, idx, 0);
							// Failed roll with items shows the slot 0 or slot 1 item effect.
							// slot_taken switches it to variant 1 once that slot has been stolen.
							int slot_taken = 0;
							if (num9 == 0) {
								efe_item_no = app.monster_dat_tbl[idx - app.btl_ply_max][16];
								if (app.steal_end_chk[idx - app.btl_ply_max][0]) {
									slot_taken = 1;
								}
							}
							else {
								efe_item_no = app.monster_dat_tbl[idx - app.btl_ply_max][17];
								if (app.steal_end_chk[idx - app.btl_ply_max][1]) {
									slot_taken = 1;
								}
							}
							this.effect_request2((int)this.steal_item_efe_no_get(app, efe_item_no, slot_taken), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, i * 5, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx));
						}
					}
					else if ((int)this.skill_data_tbl[(int)app.skillIdxSta][8] == 207) {
						app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}は落とす物がない", this.emy_name_get(app, idx));
					}
					else {
						this.efe_pos_set(app, idx, 0);
						this.effect_request2((int)this.steal_item_efe_no_get(app, 0, 1), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, i * 5, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx));
					}
				}
				else {
					// Targeting a party member gives this refusal message and still uses a message
					// slot.
					app.steal_msg[(int)app.steal_msg_idx] = "仲間から盗むなんてとんでもない！";
				}
				app.steal_msg_idx += 1;
			}
		}
	}

	/// <summary>
	/// Clears the hit and crit flags that nor_atk_tag_set indexes by target battle index, for
	/// indices below KEY_DIR_SC_UP.
	/// </summary>
	private void nor_atk_flg_reset(GameLib app) {
		for (int i = 0; i < KEY_DIR_SC_UP; i++) {
			app.nor_atk_hit_flg[i] = false;
			app.nor_atk_cri_flg[i] = false;
		}
	}

	/// <summary>
	/// For a party member, queues three animation phases from phase_ani_tbl, each later than the
	/// previous one. Example: wait 0, nor_atk_num 2, normal speed gives phases at 0, 10 and 30,
	/// since phase 1 adds 10 + 1 * 10.
	/// </summary>
	private void nor_atk_act_set(GameLib app, int idx, int wait) {
		int i;
		float anim_speed = 1f;
		int[] phase_ani_tbl = new int[] { 11, 5 + (app.nor_atk_num - 1), 12 };
		int[] phase_ani = phase_ani_tbl;
		int anim_wait = wait;
		if (idx < app.btl_ply_max) {
			for (i = 0; i < 3; i++) {
				// Animator speeds are reset to 1 on every pass and set to 2 in auto battle. The
				// halving of anim_wait also runs on every pass. Example: auto, wait 0, nor_atk_num
				// 1 gives requests at 0, 5 and 7.
				if (GSYS.cobj_data_obj[(int)app.scr_hensu[269 + idx]] != null) {
					Animator[] componentsInChildren = GSYS.cobj_data_obj[(int)app.scr_hensu[269 + idx]].GetComponentsInChildren<Animator>();
					for (int j = 0; j < componentsInChildren.Length; j++) {
						componentsInChildren[j].speed = 1f;
					}
					if (app.btl_auto_flg) {
						for (int k = 0; k < componentsInChildren.Length; k++) {
							componentsInChildren[k].speed = 2f;
						}
						anim_speed = 2f;
						anim_wait /= 2;
					}
				}
				else if (app.btl_auto_flg) {
					anim_speed = 2f;
					anim_wait /= 2;
				}
				// Bit 8 of other_flg replaces all three phases with one animation 23 and leaves
				// the loop.
				if ((app.other_flg & 8) != 0) {
					this.btl_animation_req((int)app.scr_hensu[269 + idx], 23, 0f, 0);
					break;
				}
				// Both arms make the same calls, so the choice depends only on anim_wait: 0
				// requests the phase at once, and any other value is passed to btl_animation_req2
				// as a delay.
				if (anim_speed == 1f && this.atk_hani_chg_soubi_chk(app, idx, -1) == 0) {
					if (anim_wait == 0) {
						this.btl_animation_req((int)app.scr_hensu[269 + idx], phase_ani[i], 0f, 0);
					}
					else {
						this.btl_animation_req2(app, (int)app.scr_hensu[269 + idx], phase_ani[i], 0f, 0, anim_wait);
					}
				}
				else if (anim_wait == 0) {
					this.btl_animation_req((int)app.scr_hensu[269 + idx], phase_ani[i], 0f, 0);
				}
				else {
					this.btl_animation_req2(app, (int)app.scr_hensu[269 + idx], phase_ani[i], 0f, 0, anim_wait);
				}
				if (i == 1) {
					anim_wait += (int)(this.atk_anim_wait_tbl[i] + (app.nor_atk_num - 1) * 10);
				}
				else {
					anim_wait += (int)this.atk_anim_wait_tbl[i];
				}
			}
		}
		else {
			// For enemies, the object slot is 9 + enemy row. Auto battle sets atk_btl_wait 0 and
			// btlaniTime 2 in place of 5 and 4.
			if (GSYS.cobj_data_obj[9 + idx - app.btl_ply_max] != null) {
				app.btlaniTime = 4;
				app.atk_btl_wait = 5;
				if (app.btl_auto_flg) {
					app.atk_btl_wait = 0;
					app.btlaniTime = 2;
					anim_speed = 4f;
					wait /= 4;
				}
			}
			else {
				app.btlaniTime = 4;
				if (app.btl_auto_flg) {
					app.atk_btl_wait = 0;
					app.btlaniTime = 2;
					anim_speed = 4f;
					wait /= 4;
				}
			}
			if (anim_speed == 2f) {
				this.btl_emy_animation_req(idx - app.btl_ply_max, (int)this.btl_emy_ani_idx_chk(app, idx, 3), 0.1f, 1);
			}
			else {
				this.btl_emy_animation_req(idx - app.btl_ply_max, (int)this.btl_emy_ani_idx_chk(app, idx, 3), 0f, 0);
			}
		}
	}

	/// <summary>
	/// Returns tag_idx, which a confused attacker (bit 8192) may have redirected. The range code
	/// comes from the first equipment check in order 1, 0, 2 that is nonzero, giving 12, 7 or 10.
	/// Those checks read the unit at the head of the action queue, not act_chr_idx.
	/// </summary>
	private int nor_atk_tag_set(GameLib app, int act_chr_idx, int tag_idx) {
		int i;
		int bonus_delay;
		int bonus_per;
		this.btl_target_reset(app);
		if ((app.btl_chr_stat[act_chr_idx] & 8192) != 0) {
			tag_idx = this.konran_skl_tag_chk(app, act_chr_idx, tag_idx, 0);
		}
		int ans;
		if (this.atk_hani_chg_soubi_chk(app, (int)((int)app.btl_act_que_tbl[0]), 1) != 0) {
			ans = 12;
		}
		else if (this.atk_hani_chg_soubi_chk(app, (int)((int)app.btl_act_que_tbl[0]), 0) != 0) {
			ans = 7;
		}
		else if (this.atk_hani_chg_soubi_chk(app, (int)((int)app.btl_act_que_tbl[0]), 2) != 0) {
			ans = 10;
		}
		else {
			ans = 0;
		}
		this.skl_target_set(app, tag_idx, ans);
		if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] == 1 && !app.btl_auto_flg) {
			this.btl_animation_req((int)app.scr_hensu[269 + act_chr_idx], 5, 0f, 0);
		}
		else {
			this.btl_animation_req((int)app.scr_hensu[269 + act_chr_idx], 5, 0f, 0);
		}
		int efe_delay = 0;
		// btl_tag_set_tbl entries of -1 are skipped. Each real target gets its hit result copied
		// into nor_atk_hit_flg at that target's battle index.
		for (i = 0; i < (int)app.tag_set_idx_max; i++) {
			if ((int)app.btl_tag_set_tbl[i] != -1) {
				this.atk_hit_chk(app, act_chr_idx, (int)((int)app.btl_tag_set_tbl[i]), 0);
				app.nor_atk_hit_flg[(int)((int)app.btl_tag_set_tbl[i])] = app.attack_hit_flg;
				// With sys_save[22] equal to 1 and no auto battle, each target's effect waits one
				// step longer than the one before: 0, 1, 2. Otherwise it uses mode -7 with no
				// delay.
				if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] == 1 && !app.btl_auto_flg) {
					app.battle_efe_idx = (short)this.btl_nor_atk_efe_set(app, act_chr_idx, (int)((int)app.btl_tag_set_tbl[i]) + 1, 0, Vector3.zero, efe_delay);
					efe_delay++;
				}
				else {
					app.battle_efe_idx = (short)this.btl_nor_atk_efe_set(app, act_chr_idx, (int)((int)app.btl_tag_set_tbl[i]) + 1, -7, Vector3.zero, 0);
				}
				// The discarded srnd call moves the generator on, so the bonus rolls below use
				// later values.
				this.srnd(app);
				bonus_delay = 0;
				bool bonus_hit = false;
				// Equipment effects 187, 188 and 189 are rolled independently, setting
				// fa_tuika_dam_flg[1..3]. Each earlier success adds 10 to the next effect's start.
				// Example: if the first two hit, they start at 30 and 40, and a third would start
				// at 50.
				bonus_per = this.soubi_kouka_chk(app, act_chr_idx, 187);
				if (this.srnd(app) % 100 < bonus_per) {
					if (!app.btl_auto_flg_chg_chk_flg && (int)app.sys_save[22] >= 1 && !app.btl_auto_flg) {
						this.efe_pos_set(app, (int)((int)app.btl_tag_set_tbl[i]), 0);
						app.battle_efe_idx = (short)this.effect_request(19, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], (int)app.btl_tag_set_tbl[i] + 1, 30, this.btl_efe_size_get(app, (int)((int)app.btl_tag_set_tbl[i])), this.tag_pos_vec_get(app, act_chr_idx), this.tag_pos_vec_get(app, (int)((int)app.btl_tag_set_tbl[i])));
					}
					app.fa_tuika_dam_flg[1] = true;
					bonus_hit = true;
					bonus_delay += 10;
				}
				bonus_per = this.soubi_kouka_chk(app, act_chr_idx, 188);
				if (this.srnd(app) % 100 < bonus_per) {
					if (!app.btl_auto_flg_chg_chk_flg && (int)app.sys_save[22] >= 1 && !app.btl_auto_flg) {
						this.efe_pos_set(app, (int)((int)app.btl_tag_set_tbl[i]), 0);
						app.battle_efe_idx = (short)this.effect_request(27, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], (int)app.btl_tag_set_tbl[i] + 1, 30 + bonus_delay, this.btl_efe_size_get(app, (int)((int)app.btl_tag_set_tbl[i])), this.tag_pos_vec_get(app, act_chr_idx), this.tag_pos_vec_get(app, (int)((int)app.btl_tag_set_tbl[i])));
					}
					app.fa_tuika_dam_flg[2] = true;
					bonus_hit = true;
					bonus_delay += 10;
				}
				bonus_per = this.soubi_kouka_chk(app, act_chr_idx, 189);
				if (this.srnd(app) % 100 < bonus_per) {
					if (!app.btl_auto_flg_chg_chk_flg && (int)app.sys_save[22] >= 1 && !app.btl_auto_flg) {
						this.efe_pos_set(app, (int)((int)app.btl_tag_set_tbl[i]), 0);
						app.battle_efe_idx = (short)this.effect_request(36, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], (int)app.btl_tag_set_tbl[i] + 1, 30 + bonus_delay, this.btl_efe_size_get(app, (int)((int)app.btl_tag_set_tbl[i])), this.tag_pos_vec_get(app, act_chr_idx), this.tag_pos_vec_get(app, (int)((int)app.btl_tag_set_tbl[i])));
					}
					app.fa_tuika_dam_flg[3] = true;
					bonus_hit = true;
				}
				// At most one log line per target, however many bonuses fired.
				if (bonus_hit) {
					this.btl_msg_log_set2(app, "武器の追加ダメージの効果発動！", 56);
				}
			}
		}
		return tag_idx;
	}

	/// <summary>
	/// Zeroes the per-character waits that tag_req_wait_set fills in.
	/// </summary>
	private void tag_req_wait_reset(GameLib app) {
		for (int i = 0; i < KEY_DIR_SC_UP; i++) {
			app.btl_req_wait_time[i] = 0;
		}
	}

	/// <summary>
	/// Acts only with sys_save[22] equal to 1 and auto battle off. It scans areas 0 up to
	/// btl_ply_max for a party target, or areas 5..10 for an enemy target. Each targeted character
	/// gets a wait of 0, 6, 12 and so on in area order. Example: targets in areas 5 and 7 get 0 and
	/// 6.
	/// </summary>
	private void tag_req_wait_set(GameLib app, int tag) {
		int wait_time = 0;
		int area_start;
		int area_end;
		int area_idx;
		int num6;
		int chr_idx;
		if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] == 1 && !app.btl_auto_flg) {
			num6 = 0;
			while (num6 < KEY_DIR_SC_UP) {
				app.btl_req_wait_time_chk[num6] = false;
				num6++;
			}
			area_start = 0;
			area_end = app.btl_ply_max;
			if (tag >= app.btl_ply_max) {
				area_start = 5;
				area_end = 11;
			}
			for (area_idx = area_start; area_idx < area_end; area_idx++) {
				chr_idx = this.area_emy_idx_get(app, area_idx);
				if (chr_idx != -1) {
					num6 = 0;
					while (num6 < (int)app.tag_set_idx_max) {
						// The chk flag stops a character found through two areas from getting a
						// second, larger wait.
						if ((int)chr_idx == (int)app.btl_tag_set_tbl[num6] && !app.btl_req_wait_time_chk[chr_idx]) {
							app.btl_req_wait_time[chr_idx] = (sbyte)wait_time;
							app.btl_req_wait_time_chk[chr_idx] = true;
							wait_time += 6;
							break;
						}
						num6++;
					}
				}
			}
		}
	}
	/// <summary>
	/// Returns 1 unless a rule below yields 0. selBtl 3 tests the selected item's effect mask, and
	/// selBtl 1 or 99 tests the selected skill's columns 2, 3 and 8.
	/// </summary>
	private int tag_emy_chr_chg_chk(GameLib app) {
		int ret = 1;
		if (app.selBtl == 3) {
			if ((this.item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] & 1075511808) != 0) {
				ret = 0;
			}
		}
		else if (app.selBtl == 99 || app.selBtl == 1) {
			if (this.skill_data_tbl[(int)app.skillIdxSta][3] == 13 || this.skill_data_tbl[(int)app.skillIdxSta][3] == 15 || this.skill_data_tbl[(int)app.skillIdxSta][3] == 11 || this.skill_data_tbl[(int)app.skillIdxSta][3] == 8 || this.skill_data_tbl[(int)app.skillIdxSta][3] == 6 || (this.skill_data_tbl[(int)app.skillIdxSta][2] == 2 && this.skill_data_tbl[(int)app.skillIdxSta][3] == 12) || (this.skill_data_tbl[(int)app.skillIdxSta][2] == 1 && this.skill_data_tbl[(int)app.skillIdxSta][3] == 12)) {
				// Returns 0 early for skills indexed 78..155 of the listed types when
				// living_chr_get reports at most one.
				if (this.living_chr_get(app, 0) <= 1 && app.skillIdxSta >= 78 && app.skillIdxSta < 156) {
					return 0;
				}
			}
			if (this.skill_data_tbl[(int)app.skillIdxSta][8] == 25 || this.skill_data_tbl[(int)app.skillIdxSta][8] == 63 || this.skill_data_tbl[(int)app.skillIdxSta][8] == 150 || this.skill_data_tbl[(int)app.skillIdxSta][8] == 88 || this.skill_data_tbl[(int)app.skillIdxSta][8] == 179 || this.skill_data_tbl[(int)app.skillIdxSta][8] == 95 || this.skill_data_tbl[(int)app.skillIdxSta][8] == 70 || this.skill_data_tbl[(int)app.skillIdxSta][3] == 2 || this.skill_data_tbl[(int)app.skillIdxSta][8] == 227 || this.skill_data_tbl[(int)app.skillIdxSta][8] == 169 || this.skill_data_tbl[(int)app.skillIdxSta][8] == 97 || this.skill_data_tbl[(int)app.skillIdxSta][8] == 40 || this.skill_data_tbl[(int)app.skillIdxSta][8] == 39 || this.skill_data_tbl[(int)app.skillIdxSta][8] == 154) {
				ret = 0;
			}
			else if (this.skill_data_tbl[(int)app.skillIdxSta][3] == 4 || this.skill_data_tbl[(int)app.skillIdxSta][3] == 6 || this.skill_data_tbl[(int)app.skillIdxSta][3] == 5) {
				ret = 0;
				for (int i = 0; i < (int)app.btl_ply_max; i++) {
					if ((int)app.btl_chr_pos[i] == 0 && (int)app.btl_chr_hp[i] > 0) {
						ret = 1;
						break;
					}
				}
			}
		}
		return ret;
	}
}
