/*
 * Battle helpers for a partial gameSystem class, all working on state held in the GameLib instance
 * passed in. btl_status_set asks btl_status_rnd_get for an adjusted percentage, rolls srnd against
 * it and records a success in the flag and btl_chr_stat_chk fields, which the next adjustment for
 * an enemy reads back. skl_atk_num_get derives a skill's hit count from skill_data_tbl or from
 * digits of HP or SP. ref_dam_set queues a one-time reflected damage draw guarded by dam_ref_flg,
 * and tag_pos_vec_get borrows efe_pos and restores it. The drop and steal helpers pick an effect
 * number from a small table.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{



	void ref_ere_del(GameLib app, int idx)
	{
		// ~(8192 + 16384) is a mask with both bits off, so every other flag bit survives.
		app.btl_chr_flg[idx] &=  ~(8192 + 16384);
		app.btl_chr_flg2[idx] &= ~16384;
	}

	void ref_dam_set(GameLib app, int idx, int ref_dam = 0)
	{
		// dam_ref_flg is set after either draw, so repeated calls draw at most once until it is
		// cleared elsewhere.
		if (app.dam_ref_flg == false)
		{
			// Column 9 equal to 85 takes a tenth of ref_dam when given, else of btl_damage_point;
			// e.g. 57 gives 570 / 100 = 5, drawn as -5.
			if (skill_data_tbl[app.skillIdxSta][9] == 85)
			{
				int ref_val;
				if (ref_dam != 0)
				{
					ref_val = ref_dam * 10 / 100;
				}
				else
				{
					ref_val = app.btl_damage_point * 10 / 100;
				}
				if (app.btl_act_que_tbl[0] >= app.btl_ply_max)
				{
					if (ref_val > 0)
					{
						// Positive values are negated before drawing; zero or negative values pass
						// unchanged.
						ref_val *= -1;
					}
					dam_draw_req_sub(app, app.btl_act_que_tbl[0], ref_val, 3, 8);
				}
				else
				{
					if (ref_val > 0)
					{
						ref_val *= -1;
					}
					dam_draw_req_sub(app, app.btl_act_que_tbl[0], ref_val, 3, 8);
				}
				app.dam_ref_flg = true;
			}
			else if (app.ref_dam_pt != 0)
			{
				// ref_dam_pt is negated, passed through damage_counter_stop and negated back, then
				// drawn and reset to 0 so it is used once.
				app.ref_dam_pt = damage_counter_stop(app, app.ref_dam_pt * -1, 0) * -1;
				dam_draw_req_sub(app, app.btl_act_que_tbl[0], app.ref_dam_pt, 3, 8);
				app.dam_ref_flg = true;
				app.ref_dam_pt = 0;
			}
		}
	}



	Vector3 tag_pos_vec_get(GameLib app, int idx)
	{
		// efe_pos_set writes into app.efe_pos, so the current three values are saved and put back
		// afterward, leaving efe_pos as the caller had it.
		int[] save_pos = new int[3];
		save_pos[0] = app.efe_pos[0];
		save_pos[1] = app.efe_pos[1];
		save_pos[2] = app.efe_pos[2];
		efe_pos_set(app, idx, 0);
		// Stored positions are hundredths: 250 becomes 2.5f.
		Vector3 result = new Vector3((float)app.efe_pos[0] / 100f, (float)app.efe_pos[1] / 100f, (float)app.efe_pos[2] / 100f);
		app.efe_pos[0] = save_pos[0];
		app.efe_pos[1] = save_pos[1];
		app.efe_pos[2] = save_pos[2];
		return result;
	}

	int skl_atk_num_get(GameLib app, int skl_no, int hp, int sp, int mode, int chr_idx)
	{
		int atk_num = skill_data_tbl[skl_no][11];
		if (skill_data_tbl[skl_no][8] == 123 || skill_data_tbl[skl_no][9] == 123 || skill_data_tbl[skl_no][8] == 117)
		{
			// Mode 0 rolls: column 13 of 99 gives 3 plus srnd mod 3, otherwise column 11 plus srnd
			// mod (column 13 + 1). Mode 1 gives 3 for 99 and keeps column 11 otherwise; any other
			// mode gives 5, or column 11 plus column 13.
			if (mode == 0)
			{
				if (skill_data_tbl[skl_no][13] == 99)
				{
					atk_num = 3 + srnd(app) % 3;
				}
				else
				{
					atk_num += srnd(app) % (int)(skill_data_tbl[skl_no][13] + 1);
				}
			}
			else if (mode == 1)
			{
				if (skill_data_tbl[skl_no][13] == 99)
				{
					atk_num = 3;
				}
			}
			else if (skill_data_tbl[skl_no][13] == 99)
			{
				atk_num = 5;
			}
			else
			{
				atk_num += skill_data_tbl[skl_no][13];
			}
			if (skill_data_tbl[skl_no][8] == 117)
			{
				// For column 8 of 117, half of a scr_hensu value, picked through the character's
				// own scr_hensu entry, is added, and the sum is capped at column 12.
				atk_num += app.scr_hensu[738 + app.scr_hensu[269 + chr_idx]] / 2;
				if (atk_num > (int)skill_data_tbl[skl_no][12])
				{
					atk_num = skill_data_tbl[skl_no][12];
				}
			}
		}
		else if (skill_data_tbl[skl_no][8] == 175)
		{
			// Column 11 picks a digit of hp; e.g. hp 1234 gives 4 for 0, 3 for 1, 3 * 15 = 45 for
			// 2, and 2 * 10 = 20 for 8.
			if (skill_data_tbl[skl_no][11] == 0)
			{
				atk_num = hp % 10;
			}
			else if (skill_data_tbl[skl_no][11] == 1)
			{
				atk_num = hp % 100 / 10;
			}
			else if (skill_data_tbl[skl_no][11] == 2)
			{
				atk_num = hp % 100 / 10 * 15;
			}
			else if (skill_data_tbl[skl_no][11] == 3)
			{
				atk_num = hp % 100 / 10 * 20;
			}
			else if (skill_data_tbl[skl_no][11] == 4)
			{
				atk_num = hp % 100 / 10 + skill_data_tbl[skl_no][13];
			}
			else if (skill_data_tbl[skl_no][11] == 5)
			{
				atk_num = hp % 100 / 10;
			}
			else if (skill_data_tbl[skl_no][11] == 6)
			{
				atk_num = hp % 10 * 2;
			}
			else if (skill_data_tbl[skl_no][11] == 7)
			{
				atk_num = hp % 100 / 10 * 6;
			}
			else if (skill_data_tbl[skl_no][11] == 8)
			{
				atk_num = hp % 1000 / 100 * 10;
			}
			else
			{
				atk_num = hp % 1000 / 100 * 2;
			}
			// Results of 0 or less become 1.
			if (atk_num <= 0)
			{
				atk_num = 1;
			}
		}
		else if (skill_data_tbl[skl_no][8] == 191)
		{
			// Column 8 of 191 uses the tens digit of sp: sp 357 gives 5.
			atk_num = sp % 100 / 10;
		}
		// A zero count from any branch becomes 1; negative counts outside the 175 branch are
		// returned as they are.
		if (atk_num == 0)
		{
			atk_num = 1;
		}
		return atk_num;
	}

	int btl_status_rnd_get(GameLib app, int idx, int status_idx, int rnd)
	{
		int kouka_per;
		// rnd of 200 skips the element, resistance and equipment reductions, but the checks from
		// code 49 onward still apply.
		if (rnd != 200)
		{
			int btl_chr_zoku = get_btl_chr_zoku(app, idx);
			// Statuses 16, 17 and 18 each pair with the three elements: one halves, one blocks and
			// one raises by half, capped at 100; e.g. 60 becomes 90, 80 becomes 100.
			if (status_idx == 16)
			{
				if (btl_chr_zoku == 1)
				{
					rnd = rnd * 50 / 100;
				}
				else if (btl_chr_zoku == 2)
				{
					rnd = 0;
				}
				else if (btl_chr_zoku == 3)
				{
					rnd += rnd * 50 / 100;
					if (rnd > 100)
					{
						rnd = 100;
					}
				}
			}
			if (status_idx == 17)
			{
				if (btl_chr_zoku == 2)
				{
					rnd = rnd * 50 / 100;
				}
				else if (btl_chr_zoku == 3)
				{
					rnd = 0;
				}
				else if (btl_chr_zoku == 1)
				{
					rnd += rnd * 50 / 100;
					if (rnd > 100)
					{
						rnd = 100;
					}
				}
			}
			if (status_idx == 18)
			{
				if (btl_chr_zoku == 3)
				{
					rnd = rnd * 50 / 100;
				}
				else if (btl_chr_zoku == 1)
				{
					rnd = 0;
				}
				else if (btl_chr_zoku == 2)
				{
					rnd += rnd * 50 / 100;
					if (rnd > 100)
					{
						rnd = 100;
					}
				}
			}
		}
		if (idx >= app.btl_ply_max)
		{
			if (rnd != 200)
			{
				// An enemy that already took this status, with the bit set by btl_status_set, gets
				// half the chance.
				if ((app.btl_chr_stat_chk[idx] & (1 << status_idx)) != 0)
				{
					rnd = rnd * 50 / 100;
				}
				// Size 2 or flag2 bit 4194304 cuts status 15 to a tenth and others to half, so 40
				// becomes 4 or 20; any result of 0 or less is then raised to 1.
				if (app.btl_chr_size[idx] == 2 || (app.btl_chr_flg2[idx] & 4194304) != 0)
				{
					if (status_idx == 15)
					{
						rnd = rnd * 10 / 100;
					}
					else
					{
						rnd = rnd * 50 / 100;
					}
				}
				if (rnd <= 0)
				{
					rnd = 1;
				}
			}
			// Enemy number 999 receives no status.
			if (app.btl_emy_no[idx - app.btl_ply_max] == 999 || app.btl_emy_no[idx - app.btl_ply_max] == 999 || app.btl_emy_no[idx - app.btl_ply_max] == 999 || app.btl_emy_no[idx - app.btl_ply_max] == 999)
			{
				rnd = 0;
			}
		}
		else if (rnd != 200)
		{
			// For party members, code 70 cuts every status by its percentage and a per-status code
			// cuts again; the cuts compound, e.g. 100 with 50 and 50 ends at 25.
			kouka_per = soubi_kouka_chk(app, idx, 70);
			if (kouka_per != 0)
			{
				rnd -= rnd * kouka_per / 100;
			}
			if (status_idx == 9)
			{
				kouka_per = soubi_kouka_chk(app, idx, 140);
				if (kouka_per != 0)
				{
					rnd -= rnd * kouka_per / 100;
				}
			}
			if (status_idx == 11)
			{
				kouka_per = soubi_kouka_chk(app, idx, 141);
				if (kouka_per != 0)
				{
					rnd -= rnd * kouka_per / 100;
				}
			}
			if (status_idx == 10)
			{
				kouka_per = soubi_kouka_chk(app, idx, 142);
				if (kouka_per != 0)
				{
					rnd -= rnd * kouka_per / 100;
				}
			}
			if (status_idx == 13)
			{
				kouka_per = soubi_kouka_chk(app, idx, 143);
				if (kouka_per != 0)
				{
					rnd -= rnd * kouka_per / 100;
				}
			}
			if (status_idx == 15)
			{
				kouka_per = soubi_kouka_chk(app, idx, 144);
				if (kouka_per != 0)
				{
					rnd -= rnd * kouka_per / 100;
				}
			}
			if (status_idx == 16)
			{
				kouka_per = soubi_kouka_chk(app, idx, 175);
				if (kouka_per != 0)
				{
					rnd -= rnd * kouka_per / 100;
				}
			}
			if (status_idx == 17)
			{
				kouka_per = soubi_kouka_chk(app, idx, 176);
				if (kouka_per != 0)
				{
					rnd -= rnd * kouka_per / 100;
				}
			}
			if (status_idx == 18)
			{
				kouka_per = soubi_kouka_chk(app, idx, 177);
				if (kouka_per != 0)
				{
					rnd -= rnd * kouka_per / 100;
				}
			}
			if (status_idx == 19 || status_idx == 8)
			{
				// Statuses 19 and 8 are blocked by any nonzero code 52 result.
				int stat_guard = soubi_kouka_chk(app, idx, 52);
				if (stat_guard != 0)
				{
					rnd = 0;
				}
			}
		}
		// Code 49 is checked on the acting character, not on idx, and raises the chance by its
		// percentage.
		kouka_per = soubi_kouka_chk(app, app.btl_act_que_tbl[0], 49);
		if (kouka_per != 0)
		{
			rnd += rnd * kouka_per / 100;
		}
		int all_guard = soubi_kouka_chk(app, idx, 60);
		if (all_guard != 0)
		{
			rnd = 0;
		}
		// flg3 bit 1 blocks one roll and is then cleared; flg3 bit 4096 and flg bit 1 block
		// without being cleared.
		if ((app.btl_chr_flg3[idx] & 1) != 0)
		{
			rnd = 0;
			app.btl_chr_flg3[idx] &= ~1;
		}
		if ((app.btl_chr_flg3[idx] & 4096) != 0)
		{
			rnd = 0;
		}
		if ((app.btl_chr_flg[idx] & 1) != 0)
		{
			rnd = 0;
		}
		return rnd;
	}

	void btl_status_set(GameLib app, int idx, int status_idx, int rnd)
	{
		rnd = btl_status_rnd_get(app, idx, status_idx, rnd);
		// rnd is the percentage threshold compared with srnd mod 100.
		if ((int)(srnd(app) % 100) < rnd)
		{
			btl_stat_flg_set(app, idx, 1 << status_idx, 0);
			// This method only sets attack_hit_flg and does not clear it.
			app.attack_hit_flg = true;
			app.btl_chr_stat_chk[idx] |= 1 << status_idx;
		}
	}

	int drop_item_efe_no_get(GameLib app, int item_no, int rare)
	{
		// Three entries per rare value, one per item kind: column 0 below 100 or from 400, column
		// 1 for 100 to 299, column 2 for 300 to 399; e.g. rare 1 with item 150 picks index 4, 401.
		// rare must be 0 to 2 to stay inside the nine entries.
		int[] efe_tbl = new int[9] { 16, 400, 405, 17, 401, 404, 18, 402, 405 };
		int kind_col = 0;
		if (item_no >= 100 && item_no < 300)
		{
			kind_col = 1;
		}
		else if (item_no >= 300 && item_no < 400)
		{
			kind_col = 2;
		}
		int efe_no = efe_tbl[3 * rare + kind_col];
		// Item 97 gets 18 whatever rare is.
		if (kind_col == 0 && item_no == 97)
		{
			efe_no = 18;
		}
		return efe_no;
	}

	/// <summary>
	/// A failed steal shows the drop effect of the item's kind while the slot still held one
	/// (empty 0), and no effect (-1) when it was empty or already taken.
	/// </summary>
	int steal_item_efe_no_get(GameLib app, int item_no, int empty)
	{
		if (empty != 0 || item_no < 0)
		{
			return -1;
		}
		// Steals use rare row 0.
		return drop_item_efe_no_get(app, item_no, 0);
	}

	/// <summary>
	/// The element (1 to 3, 0 for none) of battle character idx: btl_ply_zoku for the party,
	/// btl_mst_zoku for enemies.
	/// </summary>
	int get_btl_chr_zoku(GameLib app, int idx)
	{
		// Indices below btl_ply_max are party slots; the rest are offset into the enemy table.
		if (idx < app.btl_ply_max)
		{
			return app.btl_ply_zoku[idx];
		}
		return app.btl_mst_zoku[idx - app.btl_ply_max];
	}

	// The one caller passes a battle index with mode 0.
	int get_chr_zoku(GameLib app, int idx, int mode)
	{
		// mode is ignored.
		return get_btl_chr_zoku(app, idx);
	}
}
