using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.PlayerLoop;

public partial class gameSystem
{
	// animation speed by the auto setting sys_save[152] (0-2)
	float[] btl_spd_tbl = new float[]{ 1f, 1.5f, 2f };
	int req_efe_idx, req_efe_idx2;
	int req_efe_speed;
	int req_efe_delay;
	float req_efe_size;
	// {first, last, background} of the world map's tiles and terrain: all of it background 1, the reader's default
	short[][] world_ptn_btl_btbg_tbl = new short[][]{ new short[]{ 0, 32767, 1 } };
	short[][] world_ptn_btl_btbg_tbl2 = new short[][]{ new short[]{ 0, 32767, 1 } };
	// by party size 1-6: x, y, z and angles of each member, in a row one unit apart about x 0
	float[][][] btl_chr_pos_dat_sub = Enumerable.Range(1, 6).Select(n => Enumerable.Range(0, n).Select(i => new float[]{ i - (n - 1) / 2f, 0f, 0f, 0f, 0f, 0f }).ToArray()).ToArray();
	// bt_map_kousei_dat rows to pick from, by background 0-28 and by field (scr_hensu[299], 0-28 and 99): the one row, 0
	sbyte[][] bt_map_kousei_dat_sub = Enumerable.Range(0, 29).Select(f => new sbyte[]{ 0 }).ToArray();
	sbyte[][] bt_map_kousei_dat_sub2 = Enumerable.Range(0, 100).Select(f => new sbyte[]{ 0 }).ToArray();



	private int party_lvup_ani_end_chk(GameLib app, int time)
	{
		int i, flg = 0;

		for (i = 0; i < app.btl_ply_max; i++)
		{
			// A time of -1 asks whether any of the four level tracks still has an animation or a
			// pending count. Any other value only checks whether track 0's animation equals time.
			if (time == -1)
			{
				//nếu != 0 là đang lên lv
				if (app.lvup_ani[0][i] > 0 || app.lvup_cnt[0][i] > 0 || app.lvup_ani[1][i] > 0 || app.lvup_cnt[1][i] > 0 ||
				app.lvup_ani[2][i] > 0 || app.lvup_cnt[2][i] > 0 || app.lvup_ani[3][i] > 0 || app.lvup_cnt[3][i] > 0)
				{
					flg = 1;
					break;
				}
			}
			else
			{
				if (app.lvup_ani[0][i] == time)
				{
					flg = 1;
					break;
				}
			}
		}

		return flg;
	}
	private int party_skill_get_chk(GameLib app, int mode)
	{
		int i, pow = 0;

		// Mode 0 returns 1 if any member learned a skill. Other modes count the members whose
		// display index has reached their learned-skill count.
		if (mode == 0)
		{
			for (i = 0; i < app.btl_ply_max; i++)
			{
				if (now_get_skill_max(app, i) != 0)
				{
					pow = 1;
					break;
				}
			}
		}
		else
		{
			for (i = 0; i < app.btl_ply_max; i++)
			{
				if (app.get_skill_tbl_idx[i] >= now_get_skill_max(app, i))
				{
					pow++;
				}
			}
		}

		return pow;
	}
	private void mov_rol_req_reset(GameLib app)
	{
		int i, j;

		for (i = 0; i < KEY_DIR_16; i++)
		{
			// -1 marks a slot with no pending move or rotate request.
			for (j = 0; j < 6; j++) app.btl_chr_trans_req[i, j] = -1;
			for (j = 0; j < 2; j++)
			{
				app.btl_chr_trans_reqf[i, j].x = 0;
				app.btl_chr_trans_reqf[i, j].y = 0;
				app.btl_chr_trans_reqf[i, j].z = 0;
			}
		}

		for (i = 0; i < KEY_DIR_16; i++)
		{
			for (j = 0; j < 4; j++) app.btl_chr_rotate_req[i, j] = -1;
			for (j = 0; j < 2; j++) app.btl_chr_rotate_reqf[i, j] = Quaternion.identity;
		}
	}

	private void act_tbl_copy(GameLib app)
	{
		int i;
		for (i = 0; i < KEY_DIR_SC_UP; i++)
		{
			app.keep_act_que_tbl[i, 0] = app.btl_act_que_tbl[i];
			app.keep_act_que_tbl[i, 1] = 0;
		}
	}
	private int keep_act_tbl_chk(GameLib app, int mode)
	{
		int i, flg = 0;

		// In auto battle the kept table is synced at once and no change is reported.
		if (app.btl_auto_flg)
		{
			act_tbl_copy(app);
			return 0;
		}
		for (i = 0; i < KEY_DIR_SC_UP; i++)
		{
			if (app.keep_act_que_tbl[i, 0] != app.btl_act_que_tbl[i])
			{
				flg = 1;
				// In mode 1 a changed entry is only taken over after it has differed on 6 calls.
				if (mode == 1)
				{
					app.keep_act_que_tbl[i, 1]++;
					if (app.keep_act_que_tbl[i, 1] >= 6)
					{
						app.keep_act_que_tbl[i, 0] = app.btl_act_que_tbl[i];
						app.keep_act_que_tbl[i, 1] = 0;
					}
				}
			}
		}

		return flg;
	}

	private int keep_act_tbl_idx_get(GameLib app, int dat)
	{
		int i;

		for (i = 0; i < KEY_DIR_SC_UP; i++)
		{
			if (app.keep_act_que_tbl[i, 0] == dat) break;
		}

		// Returns KEY_DIR_SC_UP when dat is not found.
		return i;
	}

	private int lv_up_cap_chk(GameLib app, int chr, int lv, int mode)
	{
		int ret = 0;

		// Returns 1 when lv has reached the cap, which is the character's own limit read through
		// hen_lim_idx, or 99 when that entry is -1.
		if (hen_lim_idx[mode] != -1)
		{
			if (app.scr_hensu[hen_lim_idx[mode] + chr] <= lv) ret = 1;
		}
		else if (lv >= 99) ret = 1;

		return ret;
	}
	//get modifier from data table
	private int bskill_pw_get(GameLib app, int chr, int skl_idx, int pow, int mode, int lv = 0)
	{
		int i, idx = 0, mul, t_add, t_ten, sub_exp;
		int base_pow = pow;
		int[] lv_tbl = { 10, 25, 50, 100 };
		int[] lv_add_tbl = { 10, 4, 2, 1 };
		int[] lv_mul_tbl = { 50, 20, 10, 5 };
		if (lv <= 0) lv = skill_lv_get(app, chr, skl_idx);
		// Level 1 or below returns pow unchanged; the scaling below applies only from level 2 up.
		if (lv > 1)
		{
			for (i = 0; i < lv_tbl.Length; i++)
			{
				if (lv < lv_tbl[i])
				{
					idx = i;
					break;
				}
			}
			sub_exp = 0;
			if (idx > 0) sub_exp = lv - lv_tbl[idx - 1];
			else sub_exp = lv - 1;
			if (mode == 0)
			{
				//Skill damage power
				mul = 0;
				t_add = -1;
				// t_add starts at -1 because level 1 adds nothing, so the first band counts only
				// levels 2 to 10. Example for lv 30 (idx 2, sub_exp 5): 9*50 + 15*20 = 750, plus
				// 5*10 gives 800 before the type adjustments.
				for (i = 0; i < idx; i++)
				{
					t_add += lv_tbl[i] - (i <= 0 ? 0 : lv_tbl[i - 1]);
					mul += lv_mul_tbl[i] * t_add;
					t_add = 0;
				}
				// Each band of lv_tbl adds a fixed amount per level from lv_mul_tbl, so the bonus
				// grows more slowly at higher levels: 50 per level up to 10, then 20 per level up
				// to 25, then 10 per level up to 50.
				pow = mul + sub_exp * lv_mul_tbl[idx];

				if (skill_data_tbl[skl_idx][3] == 10)
				{
					pow = pow * 8 / 10;
				}
				else if (skill_data_tbl[skl_idx][3] == KEY_DIR_SC_UP)
				{
					pow = pow * 6 / 10;
				}

				if (skill_data_tbl[skl_idx][3] == KEY_DIR_SC_DN ||
					skill_data_tbl[skl_idx][3] == KEY_DIR_1 ||
					skill_data_tbl[skl_idx][3] == 11 ||
					skill_data_tbl[skl_idx][3] == 8 ||
					skill_data_tbl[skl_idx][3] == 6 ||
					skill_data_tbl[skl_idx][2] == 2 ||
					skill_data_tbl[skl_idx][2] == 1)
				{
					if (app.battle_flg)
					{
						idx = btl_narabi_idx_get(app, chr);
						i = skl_atk_num_get(app, skl_idx, app.btl_chr_hp_write[idx], get_btl_chr_sp_write(app, idx), 0, idx);
					}
					else i = skl_atk_num_get(app, skl_idx, sint_get2(app, app.scr_hensu, 394+chr, 1115+chr), app.scr_hensu[410+chr], 0, btl_narabi_idx_get(app, chr));
					// For these skill types the bonus is split by the count from skl_atk_num_get,
					// and it never drops below 1.
					pow /= i;
					if (pow <= 0) pow = 1;
				}
				pow = base_pow + pow;
            }
			else if (mode == 3)
			{
				//Buff/debuff effect power
				mul = 0;
				t_add = -1;
				// Same banding as mode 0 but with lv_add_tbl. For lv 30 this gives 9*10 + 15*4 +
				// 5*2 = 160.
				for (i = 0; i < idx; i++)
				{
					t_add += lv_tbl[i] - (i <= 0 ? 0 : lv_tbl[i - 1]);
					mul += lv_add_tbl[i] * t_add;
					t_add = 0;
				}
				pow = mul + sub_exp * lv_add_tbl[idx];

				if (btl_com_dat_get(app, skl_idx) == 2 ||
					btl_com_dat_get(app, skl_idx) == 9 && (skill_data_tbl[skl_idx][2] == 0 ||
					skill_data_tbl[skl_idx][9] == 121 || skill_data_tbl[skl_idx][12] == -109))
				{
					//120%の効果量
					pow = pow * KEY_ALL_WORK_IDX / 100;
				}

				// A base power of zero or less stays zero, so an effect with no base never gains a
				// level bonus.
				if (base_pow > 0) pow = base_pow + pow;
				else pow = 0;
			}
		}

		return pow;
	}

	private int skill_lv_get(GameLib app, int chr, int skill_no)
	{
		int lv = -1;
		return lv;
	}

	private void bskill_exp_add(GameLib app, int idx, int skl_idx)
	{
	}
	private void bskill_master_chk(GameLib app, int idx, int mode)
	{
		int i, ply_zoku, k, j;
		ply_zoku = app.scr_hensu[269 + idx];
		k = get_wep_type(app, ply_zoku, 0);
		for (i = skl_start_tbl[4 + k]; i < skl_start_tbl[4 + k] + skl_max_tbl[4 + k]; i++)
		{
			// A weapon skill is learned once level + 1 reaches its required level (column 6). Each
			// skill owns bit i + 1 in the character's 32-word bit block, so it is recorded only
			// once.
			if (app.scr_hensu[738 + ply_zoku] + 1 >= skill_data_tbl[i][6])
			{
				if (sint_bit_get(app, app.scr_hensu, 3229 + ply_zoku * 32, 32, i + 1) == 0)
				{
					sint_bit_set(app, app.scr_hensu, 3229 + ply_zoku * 32, 32, i + 1, 1);
					if (mode == 0)
					{
						j = now_get_skill_max(app, idx);
						// Only the first 30 entries are recorded for display.
						if (j < 30) app.btl_get_skill[idx][j] = (short)(i + 1);
					}
				}
			}
		}
	}
	private int magic_lv_up_chk(GameLib app, int chr, int h_zoku, int cnt, int mode)
	{
		int ret = 1;
		// The points are measured against the threshold for the current level plus the levels
		// already pending (cnt). The return value is the new pending count.
		while (app.scr_hensu[426 + chr + h_zoku*8] >= ply_next_skill_lv[app.scr_hensu[896 + chr + h_zoku * 8] + cnt])
		{
			// The check runs both before and after each level-up, so once level 99 or the cap
			// would be reached, the leftover points are discarded instead of kept.
			if(app.scr_hensu[896 + chr + h_zoku * 8] + cnt + 1 >= 99 ||
				lv_up_cap_chk(app, chr, app.scr_hensu[896 + chr + h_zoku * 8] + cnt + 1, mode) != 0)
			{
				app.scr_hensu[426 + chr + h_zoku * 8] = 0;
				break;
			}
			else
			{
				app.scr_hensu[426 + chr + h_zoku * 8] -= ply_next_skill_lv[app.scr_hensu[896 + chr + h_zoku * 8] + cnt];
				cnt++;
				if (app.scr_hensu[896 + chr + h_zoku * 8] + cnt + 1 >= 99 || lv_up_cap_chk(app, chr, app.scr_hensu[896 + chr + h_zoku * 8] + cnt + 1, mode) != 0)
				{
					app.scr_hensu[426 + chr + h_zoku * 8] = 0;
					break;
				}
			}
		}

		return cnt;
	}

	private void skl_point_dat_set(GameLib app, int idx, int num)
	{
		int i, j, chr, t_hz, okay, rand, rand_flg = 0;
		int rand_p = 0;
		int[] t_hz_tbl = { 0, 1, 2, 3 };
		int[] t_z_tbl = { 0, 1, 2, 3 };
		int[] hen_zoku_idx_def = { 0, 1, 2, -1 };
		int[] hen_lim_idx_def = { KEY_DIR_ANA_ALL, 99 };
		int[,] t_lim_tbl = new int[4, 6];
		chr = app.scr_hensu[269 + idx];
		if (sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > 0 && (app.btl_chr_flg[idx] & 0x80000) == 0)
		{
			t_hz = 0;
			if (ace_soubi_chk(app, idx, 307) == 0 && ace_soubi_chk(app, idx, 308) == 0)
			{
				// Normal path: each level slot the character has set (not -1) gets one point per
				// iteration of num, unless its cap is reached.
				for (i = 0; i < 4; i++)
				{
					t_hz_tbl[i] = -1;
					if (app.scr_hensu[hen_zoku_idx[i] + chr * 4] != -1)
					{
						t_z_tbl[t_hz] = i;
						t_hz_tbl[t_hz] = app.scr_hensu[hen_zoku_idx[i] + chr * 4];
						t_hz++;
					}
				}
			}
			else
			{
				// Accessory 307/308 path: slots 0 to 2 are used as they stand. Each one collects
				// the limits of matching slots plus the accessory limits into t_lim_tbl, where
				// zero marks an unused entry.
				rand_flg = 1;
				for (i = 0; i < 3; i++)
				{
					t_hz_tbl[i] = (int)hen_zoku_idx_def[i];
					t_z_tbl[i] = i;
					rand = 0;
					for (j = 0; j < 4; j++)
					{
						if (app.scr_hensu[hen_zoku_idx[j] + chr * 4] != -1)
						{
							if (t_hz_tbl[i] == app.scr_hensu[hen_zoku_idx[j] + chr * 4])
							{
								t_lim_tbl[i, rand] = app.scr_hensu[hen_lim_idx[j] + chr];
								rand++;
							}
						}
					}
					if (ace_soubi_chk(app, idx, 307) != 0)
					{
						t_lim_tbl[i, rand] = (int)hen_lim_idx_def[0];
						rand++;
					}
					if (ace_soubi_chk(app, idx, 308) != 0)
					{
						t_lim_tbl[i, rand] = (int)hen_lim_idx_def[1];
						rand++;
					}
				}
			}

			for (j = 0; j < num; j++)
			{
				if (rand_flg == 0)
				{
					rand_p = 0;
					for (i = 0; i < t_hz; i++)
					{
						if (t_hz_tbl[i] != -1)
						{
							okay = app.lvup_cnt[t_z_tbl[i]][idx];
							if (lv_up_cap_chk(app, chr, app.scr_hensu[896 + chr + t_hz_tbl[i] * 8] + 1 + okay, t_z_tbl[i]) == 0)
							{
								app.scr_hensu[426 + chr + t_hz_tbl[i] * 8]++;
								app.lvup_cnt[t_z_tbl[i]][idx] += (sbyte)(magic_lv_up_chk(app, chr, t_hz_tbl[i], okay, t_z_tbl[i]) - okay);
							}
							rand_p++;
						}
					}
				}
				else
				{
					for (i = 0; i < 3; i++)
					{
						for (rand_p = 0; rand_p < 6; rand_p++)
						{
							// Every non-zero limit entry gives its own point, so several limits
							// for one slot give several points per iteration.
							if (t_lim_tbl[i, rand_p] != 0)
							{
								okay = app.lvup_cnt[t_z_tbl[i]][idx];
								if (app.scr_hensu[896 + chr + t_hz_tbl[i] * 8] + 1 + okay < t_lim_tbl[i, rand_p])
								{
									app.scr_hensu[426 + chr + t_hz_tbl[i] * 8]++;
									// t_hz now counts pending levels for this slot and is no
									// longer a slot count.
									t_hz = okay;
									while (app.scr_hensu[426 + chr + t_hz_tbl[i] * 8] >= ply_next_skill_lv[app.scr_hensu[896 + chr + t_hz_tbl[i] * 8] + t_hz])
									{
										if (app.scr_hensu[896 + chr + t_hz_tbl[i] * 8] + t_hz + 1 >= 99 ||
											app.scr_hensu[896 + chr + t_hz_tbl[i] * 8] + t_hz + 1 >= t_lim_tbl[i, rand_p])
										{
											app.scr_hensu[426 + chr + t_hz_tbl[i] * 8] = 0;
											break;
										}
										else
										{
											app.scr_hensu[426 + chr + t_hz_tbl[i] * 8] -= ply_next_skill_lv[app.scr_hensu[896 + chr + t_hz_tbl[i] * 8] + t_hz];
											t_hz++;
											if (app.scr_hensu[896 + chr + t_hz_tbl[i] * 8] + t_hz + 1 >= 99 ||
												app.scr_hensu[896 + chr + t_hz_tbl[i] * 8] + t_hz + 1 >= t_lim_tbl[i, rand_p])
											{
												app.scr_hensu[426 + chr + t_hz_tbl[i] * 8] = 0;
												break;
											}
										}
									}
									// lvup_cnt is sbyte, so only the number of new levels is
									// added.
									app.lvup_cnt[t_z_tbl[i]][idx] += (sbyte)(t_hz - okay);
								}
							}
						}
					}
				}
			}
        }
    }

	//Add experience/level of the character.
	private int exp_dat_set(GameLib app, int i, int num)
	{
		int ply_zoku, ret = 0, t_ln;

		if (i == 11) ply_zoku = 5;
		else ply_zoku = app.scr_hensu[269 + i];
        
        // Equipment effects 171 and 172 raise the gain by a percentage, using integer math, e.g.
        // 200 with 10 gives 220.
        t_ln = soubi_kouka_chk(app, i, 171) + soubi_kouka_chk(app, i, 172);
        if (t_ln != 0)
        {
            num += (num * t_ln / 100);
        }
        
		if (sint_get2(app, app.scr_hensu, 394 + ply_zoku, 1115 + ply_zoku) > 0 && (app.btl_chr_flg[i] & 0x80000) == 0)
		{
			// The value at 746 is what is still needed for the next level. Levels are gained while
			// it is zero or below, and each level adds that level's threshold back.
			sint_add(app, app.scr_hensu, 746 + ply_zoku * 2, -num);
			while(sint_get(app, app.scr_hensu, 746+ply_zoku*2) <= 0)
			{
				// Index 11 raises the stored level at once. Other characters build up pending
				// levels in lvup_cnt[0] so the level-up can be shown before it is applied.
				if (i == 11)
				{
					if (app.scr_hensu[738+ply_zoku] >= 98)
					{
						sint_set(app, app.scr_hensu, 746 + ply_zoku * 2, 0);
						break;
					}
					app.scr_hensu[738 + ply_zoku]++;
					if (app.scr_hensu[738 + ply_zoku] < 98)
					{
						sint_add(app, app.scr_hensu, 746 + ply_zoku * 2, ply_next_lv[app.scr_hensu[738 + ply_zoku]]);
					}
					else
					{
						// C# division truncates toward zero, so levels just under 99 give index 0.
						// The index is also clamped to the last entry of ply_next_lv2.
						t_ln = (app.scr_hensu[738 + ply_zoku] - 99) / 100;
						if (t_ln < 0) t_ln = 0;
						else if (t_ln >= ply_next_lv2.Length) t_ln = ply_next_lv2.Length - 1;
						sint_add(app, app.scr_hensu, 746 + ply_zoku * 2, ply_next_lv2[t_ln]);
					}
					ret++;
				}
				else
				{
					if (app.scr_hensu[738 + ply_zoku] + app.lvup_cnt[0][i] >= 98)
					{
						sint_set(app, app.scr_hensu, 746 + ply_zoku * 2, 0);
						break;
					}
					else
					{
						app.lvup_cnt[0][i]++;
						if (app.scr_hensu[738+ply_zoku]+ app.lvup_cnt[0][i] < 98)
						{
							sint_add(app, app.scr_hensu, 746 + ply_zoku * 2, ply_next_lv[app.scr_hensu[738 + ply_zoku] + app.lvup_cnt[0][i]]);
						}
						else
						{
							t_ln = (app.scr_hensu[738 + ply_zoku] + app.lvup_cnt[0][i] - 99) / 100;
							if (t_ln < 0) t_ln = 0;
							else if (t_ln >= ply_next_lv2.Length) t_ln = ply_next_lv2.Length - 1;
							sint_add(app, app.scr_hensu, 746 + ply_zoku * 2, ply_next_lv2[t_ln]);
						}
						ret++;
					}
				}
			}
			sint_add(app, app.scr_hensu, 808 + ply_zoku * 2, num);
			// Total experience is clamped at 999999999.
			if (sint_get(app, app.scr_hensu, 808+ply_zoku*2) > 999999999)
			{
				sint_set(app, app.scr_hensu, 808 + ply_zoku * 2, 999999999);
			}
		}

		// The return value is the number of levels gained in this call.
		return ret;
    }

	private void magic_master_chk(GameLib app, int idx, int h_zoku)
	{
		int i, ply_zoku, j;
		int tch2 = 1;
		ply_zoku = app.scr_hensu[269 + idx];
		for (i = skl_start_tbl[h_zoku]; i < skl_start_tbl[h_zoku] + skl_max_tbl[h_zoku]; i++)
		{
			// A negative required level (column 6) means the skill is never learned this way.
			if (skill_data_tbl[i][6] >= 0 && skill_data_tbl[i][6] <= app.scr_hensu[896 + ply_zoku + h_zoku * 8] + 1)
			{
				if (sint_bit_get(app, app.scr_hensu, 3229 + ply_zoku * 32, 32, i + 1) == 0)
				{
					sint_bit_set(app, app.scr_hensu, 3229 + ply_zoku * 32, 32, i + 1, 1);
					// Only party members in battle get the new skill listed for display.
					if (idx < app.btl_ply_max)
					{
						j = now_get_skill_max(app, idx);
						if (j < KEY_DIR_16) app.btl_get_skill[idx][j] = (short)(i + 1);
					}
				}
			}
		}
	}

	private void get_skill_tbl_clear(GameLib app)
	{
		int i, j;
		for (i = 0; i < 4; i++)
		{
			app.get_skill_tbl_idx[i] = 0;
			for (j = 0; j < KEY_DIR_16; j++) app.btl_get_skill[i][j] = 0;
		}
	}
	/// <summary>
	/// "Now Loading..." centred on the black loading screen, its brightness pulsing with par (the
	/// percent from icade_col_par_get).
	/// </summary>
	private void draw_now_loading(GameLib app, int tim, int par)
	{
		int c = 255 * par / 100;
		__setColor(app, (c << 16) | (c << 8) | c);
		drawStringCenter("Now Loading...", 480, 310);
	}
	/// <summary>
	/// The battle (phase 34), a frame at a time over btl_pha: 0 makes the fighters and the turn
	/// order, 5 runs the time bars to the next turn and ends the battle when a side has fallen, 2
	/// takes a party member's command from the cockpit's keys, 4 plays an attack and applies it
	/// (btl_act_end), 30, 26 and 29 carry out a monster's condition record (a speech counted down,
	/// its skill played as in 4, the turn order going on), KEY_DIR_5 shows the result and
	/// KEY_DIR_2 ends an escape. A fallen party
	/// (zenmetu_flg) gets the game-over menu, whose choice is carried out after its fade.
	/// </summary>
	private void pha_btl(GameLib app)
	{
		btl_msg_log_ctrl(app);
		if (app.zenmetu_flg)
		{
			if (app.q_active2 != 0 && app.efe_draw_flg == 0)
			{
				efe_set(app, 14, 5, 0, 0, 0);
			}
			if (app.efe_draw_flg != 0 && (app.efe_draw_flg & 128) == 0)
			{
				disp_efe_ctrl(app);
			}
			q_select(app);
			if (!app.zenmetu_flg || app.gamPha != KEY_DIR_20)
			{
				app.q_active2 = 0;
				app.q_selAsk = 0;
			}
			return;
		}
		switch (app.btl_pha)
		{
		case 0: btl_start_set(app); break;
		case 5: btl_turn_ctrl(app); break;
		case 2:
			if (delegate_idx > 0)
			{
				menu_ctrl(app);
			}
			else
			{
				btl_com_ctrl(app);
			}
			break;
		case 6:
		case 7: btl_tag_sel_ctrl(app); break;
		case 4: btl_act_ctrl(app); break;
		case 26: btl_emy_skill_set(app); break;
		case 29: app.btl_pha = 5; break;
		case 30:
			app.btlaniTime -= (short)(1f * ply_speed);
			if (app.btlaniTime <= 0)
			{
				app.btlaniTime = 0;
				btl_emy_event_set(app);
			}
			break;
		case KEY_DIR_2: btl_end_set(app); return;
		case KEY_DIR_5: btl_result_ctrl(app); return;
		}
		dam_draw(app);
		if (app.btl_pha == 2 && delegate_idx > 0)
		{
			menu_exec(app, 1);
		}
		else
		{
			btl_cock_draw(app);
		}
		btl_msg_log_draw(app);
	}

	// The fighters: the party from its members' parameters, then the monsters of the group
	// scr_hensu[317] from the monster table, in areas 5 on (area_emy_idx_tbl, where a target is
	// chosen), each entered in the monster book, its row of condition records (btl_mst_thk) the
	// table's field 13; then the turn order.
	private void btl_start_set(GameLib app)
	{
		int i, c, n = 0, lv = 0;
		int[] m;
		now_monster_set(app, app.scr_hensu[317], 0);
		monster_set(app, app.scr_hensu[317], 0);
		btl_mon_name_get(app, app.scr_hensu[317]);
		for (i = 0; i < app.player_max; i++)
		{
			c = app.scr_hensu[269 + i];
			btl_chr_make(app, 0, chr_para_get(app, c, 8), chr_para_get(app, c, 6), chr_para_get(app, c, 9), chr_para_get(app, c, 7),
				chr_para_get(app, c, 0), chr_para_get(app, c, 2), chr_para_get(app, c, 1), chr_para_get(app, c, 3),
				chr_para_get(app, c, 2), chr_para_get(app, c, 3), chr_para_get(app, c, 4), -1, 0, 0, 0, i, app.scr_hensu[738 + c] + 1, 0);
			lv += app.scr_hensu[738 + c] + 1;
		}
		app.btl_chr_lv_ave = (sbyte)(lv / app.player_max);
		for (i = 0; i < 9; i++)
		{
			app.area_emy_idx_tbl[i] = -1;
		}
		for (i = 0; i < 4; i++)
		{
			if (app.now_monster_group_tbl[i] >= 0)
			{
				m = app.monster_dat_tbl[n];
				app.btl_emy_no[n] = app.now_monster_group_tbl[i];
				btl_chr_make(app, 1, m[6], m[6], m[7], m[7], m[8], m[8], m[9], m[9], m[10], m[11], m[12], m[0], 0, 0, m[1], 5 + n, app.btl_emy_lv[n], 0);
				app.btl_mst_thk[n] = (short)m[19];
				area_emy_idx_set(app, 5 + n, app.btl_chr_max - 1, m[1]);
				monster_skill_tbl_set(app, n, app.btl_emy_no[n], 5);
				mon_zukan_set(app, app.btl_emy_no[n], 0);
				n++;
			}
		}
		app.btl_mst_max = (short)n;
		btl_brain_set(app);
		btl_que_tbl_set(app, 0);
		act_time_ini(app, 0, 1);
		btl_msg_log_set(app, app.btl_mon_name[0], "があらわれた！", KEY_DIR_ANA_ALL);
		app.btl_pha = 5;
	}

	// Between turns: the fighter whose action ended goes to the back of its time bar; a revived
	// party is brought back; the battle ends when no monster or no member stands; otherwise the
	// bars run until a fighter may act.
	private void btl_turn_ctrl(GameLib app)
	{
		int i;
		if (app.act_chr_flg)
		{
			app.btl_act_que_time_cnt[app.keep_act_chr_idx] = app.btl_act_stn_time * KEY_DIR_ANA_ALL;
			app.act_chr_flg = false;
		}
		for (i = 0; i < app.btl_ply_max; i++)
		{
			if ((app.btl_chr_flg3[i] & 128) != 0)
			{
				app.btl_chr_flg3[i] &= ~128;
				revival_set(app, i, 100);
				sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[269 + i], 1115 + app.scr_hensu[269 + i], app.btl_chr_hp[i]);
			}
		}
		if (app.btl_mst_max <= 0)
		{
			btl_result_set(app);
			return;
		}
		if (living_chr_get(app, 0) == 0)
		{
			app.zenmetu_flg = true;
			app.battle_flg = false;
			app.battle_end_flg = true;
			app.selAsk = 1;
			return;
		}
		que_tbl_move_chk(app);
		if (app.act_chr_flg)
		{
			btl_data_ini(app);
			i = app.btl_act_que_tbl[0];
			if (i >= app.btl_ply_max)
			{
				app.startbtlaniTime = 0;
				if (btl_emy_event_set(app))
				{
					return;
				}
				app.btl_com_dat = 1;
				app.btl_chr_flg[i] |= 2;
				app.btl_pha = 4;
				btl_nor_atk_set(app, srnd(app) % app.btl_ply_max);
			}
			else if (app.btl_auto_flg)
			{
				auto_brain_set(app, i);
			}
			else
			{
				semi_auto_msg_get(app, i);
				app.btl_pha = 2;
			}
		}
	}

	// The acting enemy's condition records (btl_mon_thk_tbl, its row btl_mst_thk): the first that
	// fires is carried out by emy_event_chk (phase 30 a speech, 26 its skill, 29 its event over);
	// false when none fires.
	private bool btl_emy_event_set(GameLib app)
	{
		int act = app.btl_act_que_tbl[0];
		sbyte[] ev = emy_think_chk(app, app.btl_ply_max, app.btl_emy_max, act - app.btl_ply_max, act);
		if (ev[1] >= app.btl_emy_max)
		{
			return false;
		}
		emy_event_chk(app, ev[1], 1 + ev[0] * 6, 0);
		return true;
	}

	// The skill that emy_event_chk committed for the acting enemy, played as a member's skill
	// (btl_act_ctrl, command 2) on the target it chose, its name in the battle's message.
	private void btl_emy_skill_set(GameLib app)
	{
		int act = app.btl_act_que_tbl[0];
		app.skillIdxSta = app.btl_chr_skill[act];
		btl_target_reset(app);
		skl_target_set(app, app.btl_chr_skill_tag[act], skill_data_tbl[app.skillIdxSta][3]);
		app.btl_com_dat = 2;
		app.btlaniTime = KEY_DIR_SC_UP;
		app.btl_pha = 4;
		btl_msg_log_set(app, skill_name_tbl[app.skillIdxSta], string.Empty, -1);
		app.btl_skl_msg_flg = true;
	}

	// A normal attack of the fighter at the head of the queue on tag (or the one target_reset
	// picks for it): its targets and hits (a party member's through nor_atk_tag_set), then its
	// motion.
	private void btl_nor_atk_set(GameLib app, int tag)
	{
		int i, act = app.btl_act_que_tbl[0];
		btl_target_reset(app);
		app.Attack_Target = target_reset(app, tag, 0);
		if (act < app.btl_ply_max)
		{
			app.Attack_Target = (short)nor_atk_tag_set(app, act, app.Attack_Target);
		}
		else
		{
			skl_target_set(app, app.Attack_Target, 0);
			for (i = 0; i < app.tag_set_idx_max; i++)
			{
				if (app.btl_tag_set_tbl[i] != -1)
				{
					atk_hit_chk(app, act, app.btl_tag_set_tbl[i], 0);
					app.nor_atk_hit_flg[app.btl_tag_set_tbl[i]] = app.attack_hit_flg;
				}
			}
		}
		nor_atk_act_set(app, act, app.atk_btl_wait);
	}

	// A party member's command, taken from the cockpit's keys (commands 0-7 by b_key_tbl): 0
	// attack, 2 defend, 5 escape (while it is allowed), 6 auto battle on and off. An escape under
	// way counts down in btl_escape_set.
	private void btl_com_ctrl(GameLib app)
	{
		int act = app.btl_act_que_tbl[0];
		long key = app.joyTrg & (255L << KEY_DIR_14);
		if ((app.btl_chr_flg[act] & KEY_DIR_10) != 0)
		{
			btl_escape_set(app, 0);
			return;
		}
		if (key == 0)
		{
			return;
		}
		int com = get_sc_key_idx(key) - (KEY_DIR_14 - 14);
		app.btl_com_pha = (sbyte)(com / 4);
		app.selBtlBk = get_btl_com_to_idx(app, com, 0);
		snd_req_sub(app, KEY_DIR_11, 1);
		switch (com)
		{
		case 0:
			semi_auto_dat_set(app, act, 0, 0);
			btl_attack_dat_set(app);
			fast_tag_set(app, 1);
			btl_nor_atk_set(app, app.selUse + app.btl_ply_max);
			break;
		case 2:
			semi_auto_dat_set(app, act, 2, 0);
			def_action_set(app);
			app.btl_pha = 5;
			break;
		case 1:
			app.itemIdx = app.itemIdxSta = 0;
			app.selSys = 1;
			skl_pos_dat_get(app, act, 1);
			add_menu(new Delegate(btl_skill_ctrl), new Delegate(menu_stat_skill_draw), new Delegate(btl_skill_ret));
			break;
		case 3:
			menu_item_init(app);
			break;
		case 5:
			if (app.btl_esc_flg || app.scr_flg[142] == 2)
			{
				semi_auto_dat_set(app, act, 5, 0);
				btl_escape_set(app, 0);
			}
			break;
		case 6:
			app.btl_auto_flg = app.btl_auto_flg_keep = !app.btl_auto_flg_keep;
			btl_auto_motion_chg(app);
			if (app.btl_auto_flg)
			{
				auto_brain_set(app, act);
			}
			break;
		}
	}

	// The skill list of the member whose turn it is (skl_pos_dat_get, drawn by chr_skill_draw): a
	// press moves the cursor to a row, and a press on the cursor's row takes the skill while its
	// SP can be paid (skill_use_chk) and asks for its target as the item list does: the members
	// for a skill of type 10 or more (skl_target_set_sub), else the enemies.
	private void btl_skill_ctrl(GameLib app)
	{
		int act = app.btl_act_que_tbl[0];
		long key = app.joyTrg & (63L << KEY_DIR_6);
		int i = get_sc_key_idx(key) - (KEY_DIR_6 - 14) + app.itemIdxSta;
		if (key == 0 || i >= app.have_item_list_max)
		{
			return;
		}
		if (app.itemIdx != i)
		{
			snd_req_sub(app, KEY_DIR_10, 1);
			app.itemIdx = i;
			return;
		}
		if (skill_use_chk(app, app.scr_hensu[269 + act], app.have_item_list[i], get_btl_chr_sp_write(app, act), 1) != 0)
		{
			return;
		}
		snd_req_sub(app, KEY_DIR_11, 1);
		app.skillIdxSta = app.have_item_list[i];
		app.btl_com_dat = 2;
		app.tag_set_flg = false;
		app.not_flip_cnt = 1;
		app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
		app.btl_pha = (skill_data_tbl[app.skillIdxSta][2] >= 10) ? 6 : 7;
		fast_tag_set_sub(app, (app.btl_pha == 7) ? 1 : 0, 0, skill_data_tbl[app.skillIdxSta][3]);
	}

	private void btl_skill_ret(GameLib app)
	{
		kill_menu();
	}

	// The target of the skill or item chosen in its list: a press on a member's window
	// (phase 6) or an enemy area's (phase 7), as btl_cock_draw lays them out, uses it on that
	// fighter; back returns to the list.
	private void btl_tag_sel_ctrl(GameLib app)
	{
		int tag = get_sc_key_idx(app.joyTrg & ((1L << 23) - (1L << 14)));
		if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
		{
			app.btl_pha = app.ret_btl_pha[--app.ret_btl_pha_idx];
			return;
		}
		if (tag < 0)
		{
			return;
		}
		if (app.btl_pha == 7)
		{
			tag = area_emy_idx_get(app, tag);
		}
		app.ret_btl_pha_idx--;
		kill_menu();
		snd_req_sub(app, KEY_DIR_11, 1);
		app.selUse = tag;
		if (app.btl_com_dat == 3)
		{
			btl_item_use_dat_set(app, app.itemIdx, 1, tag);
			return;
		}
		btl_target_reset(app);
		skl_target_set(app, tag, skill_data_tbl[app.skillIdxSta][3]);
		btl_skill_use_dat_set(app, app.itemIdx, tag);
	}

	// An attack under way: its damage is asked for once (atk_hit_draw_flg), each target hit for
	// at least 1, and when its time has run out and no figure is still shown, btl_act_end applies
	// it and ends the action.
	private void btl_act_ctrl(GameLib app)
	{
		int i, tag, dam;
		int act = app.btl_act_que_tbl[0];
		if (!app.atk_hit_draw_flg)
		{
			app.atk_hit_draw_flg = true;
			if (app.btl_com_dat == 2)
			{
				dam_draw_req_sub(app, act, -ace_shouhi_sp_get(app, act, skill_data_tbl[app.skillIdxSta][0], app.skillIdxSta, 0), app.atk_btl_wait, 1);
			}
			for (i = 0; i < app.tag_set_idx_max; i++)
			{
				tag = app.btl_tag_set_tbl[i];
				if (tag != -1 && app.btl_com_dat == 3)
				{
					// An item heals the amount btl_item_use_dat_set found: SP for one that
					// restores SP alone, else HP.
					if (app.btl_damage_point > 0)
					{
						dam_draw_req_sub(app, tag, app.btl_damage_point, app.atk_btl_wait, (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 3) == 2 ? 1 : 0);
					}
				}
				else if (tag != -1 && app.btl_com_dat == 2)
				{
					// A skill heals a fighter of the user's side (heel_hp_damage_get) and hurts
					// the other side's, each for at least 1.
					if ((tag < app.btl_ply_max) == (act < app.btl_ply_max))
					{
						dam = Math.Max(heel_hp_damage_get(app, app.btl_chr_mnd[act] + app.btl_chr_mnd2[act], app.skillIdxSta, act), 1);
					}
					else
					{
						dam = -Math.Max(btl_damage_get(app, act, tag, 0), 1);
					}
					dam_draw_req_sub(app, tag, dam, app.atk_btl_wait, 2);
				}
				else if (tag != -1)
				{
					dam = 0;
					if (app.nor_atk_hit_flg[tag])
					{
						dam = nor_atk_dam_chk_chk(app, act, tag, btl_damage_get(app, act, tag, 0));
						if (dam <= 0)
						{
							dam = 1;
						}
					}
					dam_draw_req_sub(app, tag, -dam, app.atk_btl_wait, 2);
				}
			}
		}
		app.btlaniTime -= (short)(1f * ply_speed);
		if (app.btlaniTime <= 0 && !app.draw_dam_num_chk)
		{
			btl_act_end(app, 0);
		}
	}

	// A won battle: the rewards (btl_pha_result_ini_set: gold and items), the experience of each
	// standing member and the levels it brings.
	private void btl_result_set(GameLib app)
	{
		int i, c;
		btl_pha_result_ini_set(app);
		for (i = 0; i < app.btl_ply_max; i++)
		{
			if (app.btl_chr_hp[i] > 0)
			{
				exp_dat_set(app, i, app.btl_get_exp + app.btl_get_exp_bonus);
			}
		}
		app.btlaniTime2 = (short)party_lvup_ani_end_chk(app, -1);
		for (i = 0; i < app.btl_ply_max; i++)
		{
			if (app.lvup_cnt[0][i] > 0)
			{
				c = app.scr_hensu[269 + i];
				app.scr_hensu[738 + c] += app.lvup_cnt[0][i];
				app.lvup_cnt[0][i] = 0;
				lvup_dat_set(app, c, 1);
			}
		}
	}

	// The result on screen until a press: the experience and gold won and a level gained.
	private void btl_result_ctrl(GameLib app)
	{
		__setColor(app, 0);
		_fillRect(0, 0, 960, 640);
		__setColor(app, 16777215);
		drawStringCenter("戦闘に勝利した！", 480, 220);
		drawStringCenter(string.Format("経験値 {0}", app.btl_get_exp + app.btl_get_exp_bonus), 480, 280);
		drawStringCenter(string.Format("{0} G", app.btl_get_gold + app.btl_get_gold_bonus), 480, 330);
		if (app.btlaniTime2 != 0)
		{
			drawStringCenter("レベルアップ！", 480, 380);
		}
		// The whole screen is the select key, as for a message window.
		sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 2, 2);
		if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
		{
			btl_end_set(app);
		}
	}

	// Back to the field after a won or fled battle, and after a lost event battle that the
	// game-over menu ends (phase 47, scr_flg[142] 2): the beaten symbol is taken off, the
	// field's state is kept (emy_data_save) and the map is loaded again as after a continue.
	private void btl_end_set(GameLib app)
	{
		if (app.btl_mst_max <= 0 && app.btl_emy_pos_num >= 0)
		{
			emy_pop_kill(app, app.btl_emy_pos_num);
		}
		emy_data_save(app);
		app.battle_flg = false;
		app.btl_result_flg = false;
		app.scr_hensu[276] = 0;
		shared_data.sys_window_flg &= ~32;
		shared_data.key_spr_not_draw = 0;
		if (app.bk_layer_zoom != 0)
		{
			layer_zoom[1] = app.bk_layer_zoom;
		}
		Project3D.FieldManager.OnBattleEnd();
		app.continue_flg = 2;
		app.gamPha = KEY_DIR_SC_UP;
	}
	private void pha_btl_ini(GameLib app)
	{
		btl_chr_obj_layer_reset();
		GSYS.route_ctrl_init(1);
        ply_next_pos_init(app);
		shared_data.sys_window_flg |= 32;
		shared_data.key_spr_not_draw = 1;
		btl_retry_data_init(app);
		ctl_img_free(app);
		map_chr_img_free(app);
		keep_read_tex_name_reset();
		image_delete(app, 11);
		image_delete(app, KEY_DIR_MOVE);
		image_delete(app, KEY_DIR_25);
		image_delete(app, KEY_DIR_30);
		menu_bup_sub_img_del(app);
		app_image_delate(app);
		app.map_op_del_flg = true;
		GSYS.res_unload_req_flg = 1;
		// The zoom is saved to bk_layer_zoom and reset to 1 so the battle draws unscaled.
		if (layer_zoom[1] != 1.0f)
		{
			app.bk_layer_zoom = layer_zoom[1];
			layer_zoom[1] = 1.0f;
        }
		draw_now_loading(app, app.sysTim, icade_col_par_get());
        app.gamPha = KEY_DIR_MOVE;
        GSYS.res_unload_req_flg = 1;
        System.GC.Collect();

        Animator[] an;
        // The number of loaded character objects is brought to sys_save[KEY_DIR_29] by freeing the
        // extras or loading the missing ones.
        if (app.def_chr_obj_num > app.sys_save[KEY_DIR_29])
        {
            for(int i = app.sys_save[KEY_DIR_29]; i < app.def_chr_obj_num; i++)
            {
                deleteGameObjectRec(i);
            }
        }
        else if (app.def_chr_obj_num < app.sys_save[KEY_DIR_29])
        {
            for (int i = app.def_chr_obj_num; i < app.sys_save[KEY_DIR_29]; i++)
            {
                //Force load game object
                GSYS.fbx_data_read(i, "3D/Models/cha0" + player_model_tbl[i], "prefab");
                an = GSYS.cobj_data_obj[i].GetComponentsInChildren<Animator>();
                // New models must match the current battle speed from the start.
                foreach (Animator am in an) am.speed = spd_base * ply_speed;
                btl_animation_gobj_set(i);
            }
        }
        // Recorded last so the next call compares against the objects that actually exist.
        app.def_chr_obj_num = app.sys_save[KEY_DIR_29];
    }
	private void pha_btl_retry_ini(GameLib app)
	{
		app.jidou_muki = -1;
		if (app.scr_hensu[261] == 0) app.scr_hensu[261] = 2;
		app.scr_flg[59] = 0;
		app.snow_btl_map_flg = false;
		app.btl_pause_flg = 0;
		app.gamPha = KEY_DIR_19;
		app.sftKeyChg = 0;
		app.ply_stat_draw_flg = 1;
		int i;
		if (app.btl_retry_flg == 0)
		{
			btl_chr_img_init(app);
			btl_voi_all_release();
		}
		else
		{
			// On retry the limit effects are destroyed through the stored references and also by
			// their "limit" names.
			for(i = 0; i < 8; i++)
			{
				if (app.limit_efe_obj_id[i] != null)
				{
					GameObject.Destroy(app.limit_efe_obj_id[i]);
					app.limit_efe_obj_id[i] = null;
				}
				GameObject obj = GameObject.Find(string.Format("limit{0}", i));
				if (obj != null)
				{
					GameObject.Destroy(obj);
				}
			}
		}
		__setColor(app, 0);
		_fillRect(0, 0, 960, 640);
		draw_now_loading(app, app.sysTim, icade_col_par_get());
		Animator[] an;
		GameObject gobj;
		for (i = 0; i < 6; i++)
		{
			if (i < app.sys_save[KEY_DIR_29] && GSYS.cobj_data_obj[i] != null)
			{
				chr_btl_animation_all_stop(app, i, -1);
				GSYS.cobj_data_obj[i].transform.rotation = new Quaternion(0, 0, 0, 0);
				GSYS.cobj_data_obj[i].transform.position = new Vector3(0, 0, 0);
				g3d_del_req(GSYS.cobj_data_obj[i]);
				an = GSYS.cobj_data_obj[i].GetComponentsInChildren<Animator>();
				foreach (Animator am in an) am.cullingMode = AnimatorCullingMode.CullCompletely;
				GSYS.cobj_data_obj[i].active = true;
				g3d_col_set_chr(app, btl_narabi_idx_get(app, i), 1.0f, 1.0f, 1.0f, 1.0f, 0);
			}
		}
		GSYS.res_unload_req_flg = 1;
		System.GC.Collect();
	}

	private void pha_btl_ini_map(GameLib app)
	{
		app.sftKeyChg2 = 0;
		if (app.btl_retry_flg != 0) app.sftKeyChg2 = 0;
		int tch = 1;

		if (app.scr_btl_field < 0)
		{
			if (app.scr_hensu[299] < 1)
			{
				int ex_dat, i, okay, add;
				// The position is divided by 60 to get the map cell, e.g. 150 gives column 2.
				int x = app.gchr_x[app.plyIdx] / 60;
				int y = app.gchr_y[app.plyIdx] / 60;
				if (app.scr_flg[KEY_DIR_23] == 1)
				{
					if (app.scr_hensu[299] == 0) tch = 6;
					else tch = 5;
				}
				else
				{
					// The terrain layer is tried first. Ranges are inclusive, and the first
					// matching row wins.
					ex_dat = app.map_ex_data[x][y];	//get world map terrain
					add = world_ptn_btl_btbg_tbl2.Length;
					for (i = 0; i < add; i++)
					{
						if (ex_dat >= world_ptn_btl_btbg_tbl2[i][0] && ex_dat <= world_ptn_btl_btbg_tbl2[i][1])
						{
							tch = world_ptn_btl_btbg_tbl2[i][2];
							break;
						}
					}

					if (i >= add)
                    {
						// Only when no terrain range matches are the low 16 bits of the placed
						// tile checked. If neither matches, background 1 is used.
						ex_dat = app.map_data_put[x][y] & 0xffff;
						add = world_ptn_btl_btbg_tbl.Length;
						for (i = 0; i < add; i++)
						{
							if (ex_dat >= world_ptn_btl_btbg_tbl[i][0] && ex_dat <= world_ptn_btl_btbg_tbl[i][1])
							{
								tch = world_ptn_btl_btbg_tbl[i][2];
								break;
							}
						}
						if (i == add) tch = 1;
                    } 
				}

				add = bt_map_kousei_dat_sub[tch].Length;
				add = srnd(app) % add;
				app.btbg_kousei_tbl_idx = this.bt_map_kousei_dat_sub[tch][add];
			}
			else
			{
				// If btl_map_num_set returns something other than the map's default background, a
				// variant comes from the shared table; otherwise it comes from the per-map table.
				tch = btl_map_num_set(app, app.scr_hensu[299]);
				if (tch != btl_btbg_tbl[app.scr_hensu[299]]) app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub[tch][srnd(app) % bt_map_kousei_dat_sub[tch].Length];
				else app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub2[app.scr_hensu[299]][srnd(app) % bt_map_kousei_dat_sub2[app.scr_hensu[299]].Length];
			}
		}
		else
		{
			tch = app.scr_btl_field;
			// A forced field is used only once and is then cleared back to -1.
			app.scr_btl_field = -1;
			app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub[tch][app.btbg_kousei_tbl_sub_idx];
		}
		app.keep_btl_field = (short)tch;

		if (app.btl_retry_flg == 0)
		{
			btl_chr_img_init(app);
			btl_voi_all_release();
			if (app.tougijyou_next_flg == 0) btl_map_png_set(app, tch);
			app.d_light.shadows = LightShadows.None;
		}
		else
		{
			// tch is reused as a loop counter here, which is why keep_btl_field has to be stored
			// before this block.
			for (tch = 0; tch < 8; tch++)
			{
				if (app.limit_efe_obj_id[tch] != null)
				{
					GameObject.Destroy(app.limit_efe_obj_id[tch]);
					app.limit_efe_obj_id[tch] = null;
				}
				GameObject obj = GameObject.Find(string.Format("limit{0}", tch));
				if (obj != null)
				{
					GameObject.Destroy(obj);
				}
			}
		}
		app.tougijyou_next_flg = 0;
		app.gamPha = KEY_DIR_ANA_ALL3;
		__setColor(app, 0);
		_fillRect(0, 0, 960, 640);
		draw_now_loading(app, app.sysTim, icade_col_par_get());
	}

	private void pha_btl_ini_map2(GameLib app)
	{
		req_efe_idx = 0;
		req_efe_idx2 = 0;
		req_efe_speed = 1;
		req_efe_delay = 0;
		req_efe_size = 1.0f;
		cam_shake_flg = false;
		ply_speed = btl_spd_tbl[app.sys_save[152]];
		app.now_def_cam_type = 0;

		app.mnuFlg = 0;
		app.selMnu = 0;
		app.selBtl = 0;
		app.map_rewrite_flg = 1;
		app.gamPha = KEY_DIR_20;
		app.btl_pha = 0;
		app.joy_wait = 2;
		app.btl_mst_max = 0;
		app.efe_draw_flg = 0;
		app.worpWalk = 0;
		app.player_max = (sbyte)player_num_get(app);
		app.btl_jinkei_type = 0;
		btl_init(app);
		app.trap_btl_flg = false;

		if (app.trap_btl_set_flg)
		{
			app.trap_btl_flg = true;
			app.trap_btl_set_flg = false;
		}

		app.btl_esc_flg = false;
		// btl_esc_flg is set when 276 is zero or 277 is not 0, 2 or 0xb. Otherwise it is set only
		// for events listed in eve_btl_esc_tbl, and always for trap battles.
		if ((app.scr_hensu[276] == 0) || (app.scr_hensu[277] != 0 && app.scr_hensu[277] != 2
			&& app.scr_hensu[277] != 0xb))
		{
			app.btl_esc_flg = true;
		}
		if (!app.btl_esc_flg)
		{
			for (int i = 0; i < eve_btl_esc_tbl.Length; i++)
			{
				if (eve_btl_esc_tbl[i] == app.scr_hensu[317])
				{
					app.btl_esc_flg = true;
					break;
				}
			}
		}
		if (app.trap_btl_flg) app.btl_esc_flg = true;
		for (int i = 0; i < app.player_max; i++)
		{
			if (app.scr_hensu[269 + i] >= 0)
			{
				for (int j = 0; j < 6; j++)
				{
					// The layout row is chosen by party size, player_max - 1.
					app.btl_chr_pos_dat[i, j] = btl_chr_pos_dat_sub[app.player_max - 1][i][j];
				}
			}
		}

		app.btl_short_cut_num = 0;
		app.btl_chr_lv_ave = 0;
		app.btl_emy_max_lv = 0;
		app.emy_iwa_num = 0;
		app.emy_takara_num = 0;
		app.gamPha = 75;
		app.ply_fbx_load_idx = 0;
		__setColor(app, 0);
		_fillRect(0, 0, 960, 640);
		btl_no_big_chk(app);
		draw_now_loading(app, app.sysTim, icade_col_par_get());
	}

	// Phase 75: one party member's battle model loads per frame (char_font_set 0x10 reads
	// ply_fbx_load_idx); when all are loaded the battle runs.
	private void pha_btl_fbx_load(GameLib app)
	{
		if (app.ply_fbx_load_idx < app.player_max)
		{
			char_font_set(app, 0x10);
			app.ply_fbx_load_idx++;
		}
		else
		{
			app.gamPha = KEY_DIR_20;
		}
		__setColor(app, 0);
		_fillRect(0, 0, 960, 640);
		draw_now_loading(app, app.sysTim, icade_col_par_get());
	}

	/// <summary>
	/// Marks a battle against a monster of one of the two size kinds that fill every area: kind 8
	/// sets btl_no_big_flg3 and kind 2 btl_no_big_flg2. Either sets btl_no_big_flg, and the camera
	/// is then moved by row btl_no_big_boss_idx (the size kind) of mon_size_camera_ofs.
	/// </summary>
	private void btl_no_big_chk(GameLib app)
	{
		app.btl_no_big_flg = app.btl_no_big_flg2 = app.btl_no_big_flg3 = false;
		app.btl_no_big_boss_idx = 0;
		for (int i = 0; i < 4; i++)
		{
			int mon_no = app.now_monster_group_tbl[i];
			// btl_init has cleared monster_dat_tbl, so the size kind comes from the monster's own row.
			if (mon_no < 0 || mon_no >= monster_dat_tbl2.Length)
			{
				continue;
			}
			int size = monster_dat_tbl2[mon_no][1];
			if (size == 8 || size == 2)
			{
				app.btl_no_big_flg = true;
				app.btl_no_big_flg3 |= (size == 8);
				app.btl_no_big_flg2 |= (size == 2);
				app.btl_no_big_boss_idx = size;
			}
		}
	}
}
