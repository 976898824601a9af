/*
 * Battle rules for one character at a time: bringing a fallen character back into play, deciding
 * whether a skill may be used, and scaling a raw damage value through a long chain of modifiers.
 * revival_set refills HP, clears most status bits, puts the character back into both action queues
 * and resets either the player display or the monster's scale, element and event counters.
 * skill_use_chk returns a code that blocks or allows a skill, with separate rule sets for mode 1
 * and for other modes. add_para_hosei_dam_get reads the current skill from app.skillIdxSta and the
 * command from app.btl_com_dat, so the caller must set both first. It also changes
 * app.dam_req_num, so calling it twice for one hit changes the outcome.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Profiling;

// ゲームシステム
public partial class gameSystem {

	/// <summary>
	/// A skill's position in this array is its bit number in btl_one_skill_flg.
	/// </summary>
	// skills usable once a battle: none
	private int[] btl_one_skill_tbl = new int[]{};

	// 物理のダメージ計算用の配列です。
	// percent of the damage characters 0-7 take
	private byte[] buturi_dam_bairitu = new byte[]{ 100, 100, 100, 100, 100, 100, 100, 100 };

	// 魔法のダメージ計算用の配列です。
	private byte[] mahou_dam_bairitu = new byte[]{ 100, 100, 100, 100, 100, 100, 100, 100 };

	/// <summary>
	/// Restores character idx with dat percent of max HP, or a fixed amount capped at max HP when
	/// dat is 0 or less. It then rebuilds its battle state and returns it to the action queue.
	/// </summary>
	private void revival_set(gameSystem.GameLib app, int idx, int dat)
	{
		// HP取得
		if (dat > 0)
		{
			// HP rounds up: max 150 at dat 25 gives 3750 / 100 = 37, remainder 50 is not 0, so HP
			// becomes 38.
			app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx] * dat / 100;
			if (app.btl_chr_hp_max[idx] * dat % 100 != 0)
			{
				app.btl_chr_hp[idx]++;
			}
			// The cap matters when dat is above 100, for example dat 150.
			if (app.btl_chr_hp[idx] > app.btl_chr_hp_max[idx])
			{
				app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx];
			}
		}
		else
		{
			app.btl_chr_hp[idx] = 0x2EE0;
			if (app.btl_chr_hp[idx] > app.btl_chr_hp_max[idx])
			{
				app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx];
			}
		}
		// The displayed HP is synced with the new value so the display starts from it.
		app.btl_chr_hp_write[idx] = app.btl_chr_hp[idx];
		// ステータズ初期化
		app.btl_chr_flg[idx] &= 0x2000000;
		app.btl_chr_flg2[idx] &= 0x9400400;
		app.btl_chr_flg3[idx] &= 0x10094;
		app.btl_chr_stat[idx] = 0;
		// アクションのためのテーブルに戻す
		app.btl_act_que_time_cnt[idx] = app.btl_act_stn_time * 0x32;
		// The death count drops first, then idx is written at slot btl_chr_max - btl_chr_death -
		// 1. With 8 characters and 3 dead, the count becomes 2 and idx goes to slot 5.
		app.btl_chr_death--;
		app.btl_act_que_tbl[app.btl_chr_max - app.btl_chr_death - 1] = (short)idx;
		// Indices below btl_ply_max are players; higher ones are monsters, numbered idx -
		// btl_ply_max in the monster tables.
		if (idx < app.btl_ply_max)
		{
			// A nonzero vector is reset to 0 and the model is turned 180 degrees about Y.
			if (app.btl_chr_vector[idx] != 0)
			{
				app.btl_chr_vector[idx] = 0;
				M_postRotate2(app.scr_hensu[0x10D + idx], 0f, 180f, 0f);
			}
			// chr_no is the party slot taken from scr_hensu, and it indexes the HP display
			// variables below.
			int chr_no = app.scr_hensu[0x10D + idx];
			// HP表示
			sint_set2(app, app.scr_hensu, 0x18A + chr_no, 0x45B + chr_no, app.btl_chr_hp[idx]);
			obj_ani_end_set(app, 3, chr_no, 1);
			app.btl_ply_death--;
			// If equipment effect 0x6F gives a nonzero value, that value raises all parameters on
			// revival.
			int kouka_val = soubi_kouka_chk(app, idx, 0x6F);
			if (kouka_val != 0)
			{
				para_all_up_set(app, idx, kouka_val, 0);
			}
		}
		else
		{
			if (app.btl_chr_vector[idx] != 0)
			{
				app.btl_chr_vector[idx] = 0;
				M_postRotate2(9 + idx - app.btl_ply_max, 0f, 180f, 0f);
			}
			// Column 2 of the monster data is a scale percentage, so 150 gives 1.5 on both axes.
			app.btl_chr_scale[idx, 0] = app.monster_dat_tbl[idx - app.btl_ply_max][2] * 1f / 100f;
			app.btl_chr_scale[idx, 1] = app.monster_dat_tbl[idx - app.btl_ply_max][2] * 1f / 100f;
			// The X scale is negated when hanten_emy_chk returns nonzero. A negative monster id is
			// passed as -1, any other id as its low byte.
			if (hanten_emy_chk(app.monster_dat_tbl[idx - app.btl_ply_max][0] < 0 ? -1 : (app.monster_dat_tbl[idx - app.btl_ply_max][0] & 0xFF)) != 0)
			{
				app.btl_chr_scale[idx, 0] *= -1f;
			}
			// The monster's object is number 9 plus its monster index.
			M_postScale(9 + idx - app.btl_ply_max, app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
			app.btl_mst_max++;
			app.btl_chr_death_turn[idx - app.btl_ply_max] = 0;
			app.btl_mst_zoku[idx - app.btl_ply_max] = (sbyte)app.monster_dat_tbl[idx - app.btl_ply_max][13];
			area_emy_idx_set(app, app.btl_chr_area[idx], idx, app.btl_chr_size[idx]);
			// All 20 monster event counters and flags are cleared, so event checks start over for
			// the revived monster.
			for (int i = 0; i < 20; i++)
			{
				app.btl_mon_ev_cnt[idx - app.btl_ply_max][i] = 0;
				app.btl_mon_ev_chk[idx - app.btl_ply_max][i] = false;
			}
		}
		// アクション待機列に戻す
		this.act_tbl_copy(app);
		app.btl_act_que_tbl_back[app.btl_chr_max - app.btl_chr_death - 1] = (short)idx;
		// Jスキルチェック
		this.jskill_chk(app, idx);
	}

	/// <summary>
	/// Returns 0 when the skill is allowed; the codes are listed below. Later checks can override
	/// earlier ones, so the final code depends on their order.
	/// </summary>
	private int skill_use_chk(gameSystem.GameLib app, int chr, int skill_no, int sp, int mode)
	{
		// 0:使用可能/1:使用不可/2:SP不足/3:zokuがあってない
		int ret = 0;
		// btl_skl_use_select of -1 allows every skill; any other value allows only that skill
		// number, and all others get 1.
		if (app.btl_skl_use_select == -1 || app.btl_skl_use_select == (short)skill_no)
		{
			if (ret == 0)
			{
				// Mode 1 only ever sets 1, so any single failed check blocks the skill and no
				// later check can clear it.
				if (mode == 1)
				{
					int narabi_idx = this.btl_narabi_idx_get(app, chr);
					// The SP cost check is skipped while btl_fusion_act_flg is nonzero.
					if (app.btl_fusion_act_flg == 0)
					{
						int need_sp = this.ace_shouhi_sp_get(app, narabi_idx, (int)this.skill_data_tbl[skill_no][0], skill_no, 0);
						if (sp < need_sp)
						{
							ret = 1;
						}
					}
					// A skill with column 11 equal to -106 is blocked when living_chr_get reports
					// 1 or fewer, unless column 8 is 0x19.
					if (this.skill_data_tbl[skill_no][11] == -106 && this.living_chr_get(app, 0) <= 1 && this.skill_data_tbl[skill_no][8] != 0x19)
					{
						ret = 1;
					}
					if (this.skill_data_tbl[skill_no][2] == 0x13)
					{
						ret = 1;
					}
					// Column 9 value 0x183 draws on the counter scr_hensu[0x134]. A negative
					// column 12 only needs the counter above 0; otherwise the need is column 12,
					// scaled by column 13.
					if (this.skill_data_tbl[skill_no][9] == 0x183)
					{
						if (this.skill_data_tbl[skill_no][12] < 0)
						{
							if (this.sint_get(app, app.scr_hensu, 0x134) <= 0)
							{
								ret = 1;
							}
						}
						else
						{
							int stock_mul = 1;
							int stock_need = (int)this.skill_data_tbl[skill_no][12];
							// Column 13 value 1 multiplies the need by btl_emy_max, so 3 with 4
							// enemies needs 12. Value 2 multiplies it by ten, so 3 needs 30.
							if (this.skill_data_tbl[skill_no][13] == 1)
							{
								stock_mul = app.btl_emy_max;
							}
							else if (this.skill_data_tbl[skill_no][13] == 2)
							{
								stock_need *= 10;
							}
							if (this.sint_get(app, app.scr_hensu, 0x134) < stock_need * stock_mul)
							{
								ret = 1;
							}
						}
					}
					// Column 8 value 0x34 is usable only while btl_esc_flg is set.
					if (!app.btl_esc_flg && this.skill_data_tbl[skill_no][8] == 0x34)
					{
						ret = 1;
					}
					int one_skill_idx = 0;
					// Position j in btl_one_skill_tbl matches bit j of the user's
					// btl_one_skill_flg, and a set bit blocks the skill. With the table declared
					// empty, the loop body never runs.
					while (one_skill_idx < this.btl_one_skill_tbl.Length)
					{
						if (this.btl_one_skill_tbl[one_skill_idx] == skill_no && (app.btl_one_skill_flg[narabi_idx] & 1 << one_skill_idx) != 0)
						{
							ret = 1;
							break;
						}
						one_skill_idx++;
					}
					// Column 9 value 0x182 needs a nonzero item_get count for column 13, and also
					// for column 12 unless column 12 is -1.
					if (this.skill_data_tbl[skill_no][9] == 0x182)
					{
						if ((this.skill_data_tbl[skill_no][12] != -1 && this.item_get(app, (int)this.skill_data_tbl[skill_no][12]) == 0) || this.item_get(app, (int)this.skill_data_tbl[skill_no][13]) == 0)
						{
							ret = 1;
						}
					}
				}
				else
				{
					// Outside mode 1, only skills with column 2 of 0xA or 0xC, or column 8 or 9 of
					// 0xFD or 0x88, pass this first test.
					if (this.skill_data_tbl[skill_no][2] != 0xA && this.skill_data_tbl[skill_no][2] != 0xC && this.skill_data_tbl[skill_no][8] != 0xFD && this.skill_data_tbl[skill_no][9] != 0xFD && this.skill_data_tbl[skill_no][8] != 0x88 && this.skill_data_tbl[skill_no][9] != 0x88)
					{
						ret = 1;
					}
					else if ((this.skill_data_tbl[skill_no][2] == 0xA && (this.skill_data_tbl[skill_no][8] == 0x104 || this.skill_data_tbl[skill_no][8] == 0x105)) || this.skill_data_tbl[skill_no][3] == 2)
					{
						ret = 1;
					}
					else if (sp < this.ace_shouhi_sp_get(app, this.btl_narabi_idx_get(app, chr), (int)this.skill_data_tbl[skill_no][0], skill_no, 0))
					{
						ret = 2;
					}
					// The item check can still turn a code 2 into 1.
					if (this.skill_data_tbl[skill_no][9] == 0x182)
					{
						if ((this.skill_data_tbl[skill_no][12] != -1 && this.item_get(app, (int)this.skill_data_tbl[skill_no][12]) == 0) || this.item_get(app, (int)this.skill_data_tbl[skill_no][13]) == 0)
						{
							ret = 1;
						}
					}
					// The element check runs unless the code is 1, so a failed chr_zoku_chk
					// replaces an SP-short 2 with 3.
					if (ret != 1 && this.chr_zoku_chk(app, chr, skill_no) == 0)
					{
						ret = 3;
					}
				}
			}
		}
		else
		{
			ret = 1;
		}
		return ret;
	}

	/// <summary>
	/// Applies the percentage modifiers in order to dam. Mode 0 follows the physical branch; any
	/// other mode gets the shared rules plus the magic table at the end, but only mode 1 gets the
	/// magic branch. Each step works on the result of the one before and truncates, so +20% then
	/// -20% turns 1000 into 1200 and then 960, not back to 1000.
	/// </summary>
	private int add_para_hosei_dam_get(gameSystem.GameLib app, int use_idx, int target_idx, int dam, int mode)
	{
		// A long holds the products work_dam * percent, which could exceed int range before the
		// division.
		long work_dam = (long)dam;
		int i = 0;
		// loop_max is 1, so the body runs exactly once.
		int loop_max = 1;
		while (i < loop_max)
		{
			long kouka_per;
			if (mode == 0)
			{
				// 物理ダメージ
				// 全キャラ力
				if (app.btl_chr_add_str[use_idx] + app.btl_chr_add_str2[use_idx] != 0)
				{
					if (app.btl_chr_add_str[use_idx] + app.btl_chr_add_str2[use_idx] > 0)
					{
						// With a positive total, the first bonus counts double: 10 and 5 give 25%,
						// turning 1000 into 1250. A negative total uses the plain sum.
						work_dam += work_dam * (long)(app.btl_chr_add_str[use_idx] * 2 + app.btl_chr_add_str2[use_idx]) / 100L;
					}
					else
					{
						work_dam += work_dam * (long)(app.btl_chr_add_str[use_idx] + app.btl_chr_add_str2[use_idx]) / 100L;
					}
				}
				// 全キャラ守備
				if (this.skill_data_tbl[app.skillIdxSta][8] != 0xB1 || app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx] < 0)
				{
					if (app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx] != 0)
					{
						work_dam -= work_dam * (long)(app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx]) / 100L;
					}
				}
				// A player using command 9 gets effect 0xC0 for skills with column 3 of 0xD or
				// column 2 of 1 or 2, and effect 0xC1 for all other skills.
				if (app.btl_com_dat == 9 && use_idx < app.btl_ply_max)
				{
					if (this.skill_data_tbl[app.skillIdxSta][3] == 0xD || this.skill_data_tbl[app.skillIdxSta][2] == 2 || this.skill_data_tbl[app.skillIdxSta][2] == 1)
					{
						long skl_kouka_per = (long)this.soubi_kouka_chk(app, use_idx, 0xC0);
						if (skl_kouka_per != 0L)
						{
							work_dam += work_dam * skl_kouka_per / 100L;
						}
					}
					else
					{
						kouka_per = (long)this.soubi_kouka_chk(app, use_idx, 0xC1);
						if (kouka_per != 0L)
						{
							work_dam += work_dam * kouka_per / 100L;
						}
					}
				}
				// Effects 0x4B and 0x71 cut damage and 0x42 raises it. 0x4B and 0x42 are checked
				// on both attacker and target, so both can stack.
				kouka_per = (long)this.soubi_kouka_chk(app, use_idx, 0x4B);
				if (kouka_per != 0L)
				{
					work_dam -= work_dam * kouka_per / 100L;
				}
				kouka_per = (long)this.soubi_kouka_chk(app, target_idx, 0x4B);
				if (kouka_per != 0L)
				{
					work_dam -= work_dam * kouka_per / 100L;
				}
				kouka_per = (long)this.soubi_kouka_chk(app, target_idx, 0x71);
				if (kouka_per != 0L)
				{
					work_dam -= work_dam * kouka_per / 100L;
				}
				kouka_per = (long)this.soubi_kouka_chk(app, use_idx, 0x42);
				if (kouka_per != 0L)
				{
					work_dam += work_dam * kouka_per / 100L;
				}
				kouka_per = (long)this.soubi_kouka_chk(app, target_idx, 0x42);
				if (kouka_per != 0L)
				{
					work_dam += work_dam * kouka_per / 100L;
				}
				// Attacker status bit 0x10000 cuts physical damage by 20%.
				if ((app.btl_chr_stat[use_idx] & 0x10000) != 0)
				{
					work_dam -= work_dam * 20L / 100L;
				}
				if (app.btl_com_dat == 9 || app.btl_com_dat == 2 || app.btl_com_dat == 1)
				{
					// The kind comes from skill column 1 for commands 9 and 2, and from
					// get_btl_chr_zoku for command 1. Kinds 1, 2 and 4/3 each have their own
					// weapon parameter, attacker effect and target effect.
					if ((app.btl_com_dat == 9 || app.btl_com_dat == 2 || app.btl_com_dat == 1) && (((app.btl_com_dat == 9 || app.btl_com_dat == 2) && this.skill_data_tbl[app.skillIdxSta][1] == 1) || (app.btl_com_dat == 1 && this.get_btl_chr_zoku(app, use_idx) == 1)))
					{
						if (use_idx < app.btl_ply_max && target_idx >= app.btl_ply_max)
						{
							// The weapon bonus applies only when a player hits a monster, and -1
							// from get_wep_param_chk means the weapon has no such parameter.
							int wep_per = this.get_wep_param_chk(app, app.scr_hensu[0x6C6 + app.scr_hensu[0x10D + use_idx]], 0x22);
							if (wep_per != -1)
							{
								work_dam += work_dam * (long)wep_per / 100L;
							}
						}
						kouka_per = (long)this.soubi_kouka_chk(app, use_idx, 0x75);
						if (kouka_per != 0L)
						{
							work_dam += work_dam * kouka_per / 100L;
						}
						kouka_per = (long)this.soubi_kouka_chk(app, target_idx, 0x79);
						if (kouka_per != 0L)
						{
							work_dam -= work_dam * kouka_per / 100L;
						}
					}
					else if ((app.btl_com_dat == 9 || app.btl_com_dat == 2 || app.btl_com_dat == 1) && (((app.btl_com_dat == 9 || app.btl_com_dat == 2) && this.skill_data_tbl[app.skillIdxSta][1] == 2) || (app.btl_com_dat == 1 && this.get_btl_chr_zoku(app, use_idx) == 2)))
					{
						if (use_idx < app.btl_ply_max && target_idx >= app.btl_ply_max)
						{
							int wep_per = this.get_wep_param_chk(app, app.scr_hensu[0x6C6 + app.scr_hensu[0x10D + use_idx]], 0x23);
							if (wep_per != -1)
							{
								work_dam += work_dam * (long)wep_per / 100L;
							}
						}
						kouka_per = (long)this.soubi_kouka_chk(app, use_idx, 0x76);
						if (kouka_per != 0L)
						{
							work_dam += work_dam * kouka_per / 100L;
						}
						kouka_per = (long)this.soubi_kouka_chk(app, target_idx, 0x7A);
						if (kouka_per != 0L)
						{
							work_dam -= work_dam * kouka_per / 100L;
						}
					}
					else
					{
						if ((app.btl_com_dat == 9 || app.btl_com_dat == 2) && this.skill_data_tbl[app.skillIdxSta][1] == 0x10)
						{
							kouka_per = (long)this.soubi_kouka_chk(app, target_idx, 0x7B);
							if (kouka_per != 0L)
							{
								work_dam -= work_dam * kouka_per / 100L;
							}
						}
						else if (((app.btl_com_dat == 9 || app.btl_com_dat == 2) && this.skill_data_tbl[app.skillIdxSta][1] == 4) || (app.btl_com_dat == 1 && this.get_btl_chr_zoku(app, use_idx) == 3))
						{
							if (use_idx < app.btl_ply_max && target_idx >= app.btl_ply_max)
							{
								int wep_per = this.get_wep_param_chk(app, app.scr_hensu[0x6C6 + app.scr_hensu[0x10D + use_idx]], 0x25);
								if (wep_per != -1)
								{
									work_dam += work_dam * (long)wep_per / 100L;
								}
							}
							kouka_per = (long)this.soubi_kouka_chk(app, use_idx, 0x88);
							if (kouka_per != 0L)
							{
								work_dam += work_dam * kouka_per / 100L;
							}
							kouka_per = (long)this.soubi_kouka_chk(app, target_idx, 0x9C);
							if (kouka_per != 0L)
							{
								work_dam -= work_dam * kouka_per / 100L;
							}
						}
					}
				}
				// Target flag3 bit 0x40 cuts physical damage to a third.
				if ((app.btl_chr_flg3[target_idx] & 0x40) != 0)
				{
					work_dam /= 3L;
				}
			}
			else if (mode == 1)
			{
				// 魔法ダメージ
				// 全キャラ魔力
				if (app.btl_chr_add_mnd[use_idx] + app.btl_chr_add_mnd2[use_idx] != 0)
				{
					if (app.btl_chr_add_mnd[use_idx] + app.btl_chr_add_mnd2[use_idx] > 0)
					{
						// Same rule as the strength bonus: positive totals count the first array
						// double.
						work_dam += work_dam * (long)(app.btl_chr_add_mnd[use_idx] * 2 + app.btl_chr_add_mnd2[use_idx]) / 100L;
					}
					else
					{
						work_dam += work_dam * (long)(app.btl_chr_add_mnd[use_idx] + app.btl_chr_add_mnd2[use_idx]) / 100L;
					}
				}
				// 全キャラ魔防
				if (app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx] != 0)
				{
					// Skills with column 8 of 0xDF ignore positive magic defense. When the total
					// is negative the first array counts double, so -10 and -5 raise damage by
					// 25%.
					if (this.skill_data_tbl[app.skillIdxSta][8] != 0xDF || app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx] < 0)
					{
						if (app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx] < 0)
						{
							work_dam -= work_dam * (long)(app.btl_chr_add_mdef[target_idx] * 2 + app.btl_chr_add_mdef2[target_idx]) / 100L;
						}
						else
						{
							work_dam -= work_dam * (long)(app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx]) / 100L;
						}
					}
				}
				// Command 3 skips the whole kind-based block, including effect 0x17.
				if (app.btl_com_dat != 3)
				{
					if ((app.btl_chr_stat[use_idx] & 0x40000) != 0)
					{
						work_dam -= work_dam * 20L / 100L;
					}
					if (this.skill_data_tbl[app.skillIdxSta][1] == 1)
					{
						if (use_idx < app.btl_ply_max && target_idx >= app.btl_ply_max)
						{
							int wep_per = this.get_wep_param_chk(app, app.scr_hensu[0x6C6 + app.scr_hensu[0x10D + use_idx]], 0x22);
							if (wep_per != -1)
							{
								work_dam += work_dam * (long)wep_per / 100L;
							}
						}
						kouka_per = (long)this.soubi_kouka_chk(app, use_idx, 0x75);
						if (kouka_per != 0L)
						{
							work_dam += work_dam * kouka_per / 100L;
						}
						kouka_per = (long)this.soubi_kouka_chk(app, target_idx, 0x79);
						if (kouka_per != 0L)
						{
							work_dam -= work_dam * kouka_per / 100L;
						}
					}
					else if (this.skill_data_tbl[app.skillIdxSta][1] == 2)
					{
						if (use_idx < app.btl_ply_max && target_idx >= app.btl_ply_max)
						{
							int wep_per = this.get_wep_param_chk(app, app.scr_hensu[0x6C6 + app.scr_hensu[0x10D + use_idx]], 0x23);
							if (wep_per != -1)
							{
								work_dam += work_dam * (long)wep_per / 100L;
							}
						}
						kouka_per = (long)this.soubi_kouka_chk(app, use_idx, 0x76);
						if (kouka_per != 0L)
						{
							work_dam += work_dam * kouka_per / 100L;
						}
						kouka_per = (long)this.soubi_kouka_chk(app, target_idx, 0x7A);
						if (kouka_per != 0L)
						{
							work_dam -= work_dam * kouka_per / 100L;
						}
					}
					else if (this.skill_data_tbl[app.skillIdxSta][1] == 0x10)
					{
						kouka_per = (long)this.soubi_kouka_chk(app, target_idx, 0x7B);
						if (kouka_per != 0L)
						{
							work_dam -= work_dam * kouka_per / 100L;
						}
					}
					else if (this.skill_data_tbl[app.skillIdxSta][1] == 4)
					{
						if (use_idx < app.btl_ply_max && target_idx >= app.btl_ply_max)
						{
							int wep_per = this.get_wep_param_chk(app, app.scr_hensu[0x6C6 + app.scr_hensu[0x10D + use_idx]], 0x25);
							if (wep_per != -1)
							{
								work_dam += work_dam * (long)wep_per / 100L;
							}
						}
						kouka_per = (long)this.soubi_kouka_chk(app, use_idx, 0x88);
						if (kouka_per != 0L)
						{
							work_dam += work_dam * kouka_per / 100L;
						}
						kouka_per = (long)this.soubi_kouka_chk(app, target_idx, 0x9C);
						if (kouka_per != 0L)
						{
							work_dam -= work_dam * kouka_per / 100L;
						}
					}
					// Effect 0x17 is not applied while bcombo_ply_flg is set.
					if (!app.bcombo_ply_flg)
					{
						kouka_per = (long)this.soubi_kouka_chk(app, use_idx, 0x17);
						if (kouka_per != 0L)
						{
							work_dam += work_dam * kouka_per / 100L;
						}
					}
				}
				kouka_per = (long)this.soubi_kouka_chk(app, target_idx, 0x99);
				if (kouka_per != 0L)
				{
					work_dam -= work_dam * kouka_per / 100L;
				}
				// Target flag3 bit 0x80000 halves magic damage.
				if ((app.btl_chr_flg3[target_idx] & 0x80000) != 0)
				{
					work_dam /= 2L;
				}
			}
			// Against a monster, effect 0xC3 applies to a monster with nonzero btl_mst_zoku, and
			// 0xC2 applies only to one with zero.
			if (target_idx >= app.btl_ply_max)
			{
				kouka_per = (long)this.soubi_kouka_chk(app, use_idx, 0xC3);
				if (kouka_per != 0L && app.btl_mst_zoku[target_idx - app.btl_ply_max] != 0)
				{
					work_dam += work_dam * kouka_per / 100L;
				}
				if (app.btl_mst_zoku[target_idx - app.btl_ply_max] == 0)
				{
					kouka_per = (long)this.soubi_kouka_chk(app, use_idx, 0xC2);
					if (kouka_per != 0L)
					{
						work_dam += work_dam * kouka_per / 100L;
					}
				}
				// A skill with column 8 of 0xDE adds 50% against a monster whose data column 7 has
				// bit 0x400.
				if (this.skill_data_tbl[app.skillIdxSta][8] == 0xDE && (app.monster_dat_tbl[target_idx - app.btl_ply_max][7] & 0x400) != 0)
				{
					work_dam += work_dam / 2L;
				}
				// The fusion bonus applies only when btl_fusion_act_flg is 1 or 3 and
				// btl_fusion_dam_up is nonzero.
				if ((app.btl_fusion_act_flg == 1 || app.btl_fusion_act_flg == 3) && app.btl_fusion_dam_up != 0)
				{
					work_dam += work_dam * (long)app.btl_fusion_dam_up / 100L;
				}
			}
			else if (app.scr_flg[0x8E] == 1)
			{
				int num9 = app.scr_hensu[0x12];
				int num11 = app.scr_hensu[0x13];
				// Damage to a player doubles when scr_flg[0x8E] is 1 and 3 * scr_hensu[0x12] +
				// scr_hensu[0x13] equals 2, for example 0 and 2.
				int num12 = 3 * num9 + num11;
				if (num12 == 2)
				{
					work_dam *= 2L;
				}
			}
			// Each target status bit here adds 20% only against its matching kind, chosen the same
			// way as in the physical branch.
			if ((app.btl_chr_stat[target_idx] & 0x10000) != 0 && ((app.btl_com_dat == 9 || app.btl_com_dat == 2) && this.skill_data_tbl[app.skillIdxSta][1] == 1 || (app.btl_com_dat == 1 && this.get_btl_chr_zoku(app, use_idx) == 1)))
			{
				work_dam += work_dam * 20L / 100L;
			}
			if ((app.btl_chr_stat[target_idx] & 0x20000) != 0 && ((app.btl_com_dat == 9 || app.btl_com_dat == 2) && this.skill_data_tbl[app.skillIdxSta][1] == 2 || (app.btl_com_dat == 1 && this.get_btl_chr_zoku(app, use_idx) == 2)))
			{
				work_dam += work_dam * 20L / 100L;
			}
			if ((app.btl_chr_stat[target_idx] & 0x40000) != 0 && ((app.btl_com_dat == 9 || app.btl_com_dat == 2) && this.skill_data_tbl[app.skillIdxSta][1] == 4 || (app.btl_com_dat == 1 && this.get_btl_chr_zoku(app, use_idx) == 3)))
			{
				work_dam += work_dam * 20L / 100L;
			}
			if ((app.btl_chr_stat[target_idx] & 0x20000) != 0)
			{
				work_dam += work_dam * 20L / 100L;
			}
			// weak_zoku_action_chk result 2 adds 50%, result 1 removes 50%, and any other result
			// leaves damage unchanged.
			int num13 = this.weak_zoku_action_chk(app, use_idx, target_idx);
			if (num13 == 2)
			{
				work_dam += work_dam * 50L / 100L;
			}
			else if (num13 == 1)
			{
				work_dam -= work_dam * 50L / 100L;
			}
			if (this.skill_data_tbl[app.skillIdxSta][8] == 0xC1)
			{
				// For column 8 of 0xC1, damage scales with total agility over 200. For example,
				// agility 100, agility2 20, a 10% bonus and 0 from hinshi_param_get give 130. Bit
				// 0x20000000 raises that to 208, so 1000 becomes 1040.
				num13 = app.btl_chr_agl[use_idx] + app.btl_chr_agl2[use_idx] + app.btl_chr_agl[use_idx] * (app.btl_chr_add_agl[use_idx] + app.btl_chr_add_agl2[use_idx]) / 100 + this.hinshi_param_get(app, use_idx, app.btl_chr_agl[use_idx]);
				if ((app.btl_chr_flg[use_idx] & 0x20000000) != 0)
				{
					num13 += num13 * 60 / 100;
				}
				work_dam = work_dam * (long)num13 / 200L;
			}
			// The column 9 0xB6 percentage scaling is in the else branch, so it applies only to
			// targets without flag2 bit 4.
			if ((app.btl_chr_flg2[target_idx] & 0x4) != 0)
			{
				if (this.skill_data_tbl[app.skillIdxSta][8] == 0x7F || this.skill_data_tbl[app.skillIdxSta][9] == 0x7F)
				{
					work_dam += work_dam * 5L / 10L;
				}
			}
			else if (this.skill_data_tbl[app.skillIdxSta][9] == 0xB6)
			{
				work_dam = work_dam * (long)this.skill_data_tbl[app.skillIdxSta][12] / 100L;
			}
			if ((app.btl_chr_flg2[use_idx] & 0x800) != 0)
			{
				work_dam += work_dam * 30L / 100L;
			}
			if ((app.btl_chr_flg2[use_idx] & 0x100) != 0)
			{
				// Adding twice the value triples the damage.
				work_dam += work_dam * 2L;
			}
			if ((app.btl_chr_flg[target_idx] & 0x200) != 0)
			{
				work_dam /= 2L;
			}
			if ((app.btl_chr_flg2[target_idx] & 0x100) != 0)
			{
				work_dam += work_dam / 2L;
			}
			if ((app.btl_chr_flg3[use_idx] & 0x400000) != 0)
			{
				work_dam += work_dam;
			}
			if (app.btl_com_dat == 1 && (app.btl_chr_flg2[target_idx] & 0x400000) != 0)
			{
				kouka_per = (long)this.soubi_kouka_chk(app, use_idx, 0x25);
				if (kouka_per != 0L)
				{
					work_dam += work_dam * kouka_per / 100L;
				}
			}
			// Attacker status 0x80000 adds 30%; only without it does bit 0x100 remove a quarter
			// via the shift.
			if ((app.btl_chr_stat[use_idx] & 0x80000) != 0)
			{
				work_dam += work_dam * 30L / 100L;
			}
			else if ((app.btl_chr_stat[use_idx] & 0x100) != 0)
			{
				work_dam -= work_dam >> 2;
			}
			if ((app.btl_chr_flg2[target_idx] & 0x4000000) != 0)
			{
				work_dam >>= 1;
			}
			if ((app.btl_chr_stat[target_idx] & 0x80000) != 0)
			{
				work_dam += work_dam * 30L / 100L;
			}
			// The 30% bonus for a nonzero target vector applies only between opposite sides, not
			// to attacks on allies.
			if ((target_idx < app.btl_ply_max && use_idx >= app.btl_ply_max) || (target_idx >= app.btl_ply_max && use_idx < app.btl_ply_max))
			{
				if (app.btl_chr_vector[target_idx] != 0)
				{
					work_dam += work_dam * 30L / 100L;
				}
			}
			if (app.nakama_kougeki_flg)
			{
				work_dam >>= 1;
			}
			if (app.skl_combo_num > 0)
			{
				// 攻撃コンボ
				int skl_combo_num = app.skl_combo_num;
				// Combo count is capped at 200. It is divided by 5 and then by 25, so 50 hits give
				// 10 / 25, which is +40%, and the cap gives +160%. Each full 5 hits adds 4%.
				if (skl_combo_num >= 200)
				{
					skl_combo_num = 200;
				}
				work_dam += work_dam * (long)(skl_combo_num / 5) / 0x19L;
			}
			if (app.btl_com_dat == 9 || app.btl_com_dat == 2)
			{
				// Column 9 value 0xA3 halves damage unless btl_esc_flg is set.
				if (this.skill_data_tbl[app.skillIdxSta][9] == 0xA3 && !app.btl_esc_flg)
				{
					work_dam >>= 1;
				}
			}
			// Column 8 or 9 value 0xC0 halves damage to a target whose btl_chr_pos is nonzero.
			if ((this.skill_data_tbl[app.skillIdxSta][8] == 0xC0 || this.skill_data_tbl[app.skillIdxSta][9] == 0xC0) && app.btl_chr_pos[target_idx] != 0)
			{
				work_dam >>= 1;
			}
			if ((app.btl_chr_flg[use_idx] & 0x800000) != 0)
			{
				work_dam += work_dam;
			}
			// 攻撃＆魔法ダメージ倍率
			if ((app.btl_chr_flg2[use_idx] & 0x80000000) != 0)
			{
				work_dam *= 8L;
			}
			else if ((app.btl_chr_flg2[use_idx] & 0x2000000) != 0)
			{
				work_dam /= 2L;
			}
			// 攻撃＆魔法ダメージ倍率 逆パターン
			if ((app.btl_chr_flg2[target_idx] & 0x80000000) != 0)
			{
				work_dam /= 2L;
			}
			else if ((app.btl_chr_flg2[target_idx] & 0x2000000) != 0)
			{
				work_dam *= 2L;
			}
			// 師匠
			if (app.sensei_flg)
			{
				kouka_per = (long)this.soubi_kouka_chk(app, use_idx, 0x14);
				if (kouka_per != 0L)
				{
					work_dam += work_dam * kouka_per / 100L;
				}
			}
			if (app.btl_up_damage[use_idx] != 0)
			{
				work_dam += work_dam * (long)app.btl_up_damage[use_idx] / 100L;
			}
			// With effect 0x50, the combo count is added directly as a percentage, capped at 400.
			// A 150-hit combo adds 150%.
			if (this.soubi_kouka_chk(app, use_idx, 0x50) != 0)
			{
				// 攻撃コンボ
				int skl_combo_num = app.skl_combo_num;
				if (skl_combo_num > 400)
				{
					skl_combo_num = 400;
				}
				work_dam += work_dam * (long)skl_combo_num / 100L;
			}
			kouka_per = (long)this.soubi_kouka_chk(app, use_idx, 0x15);
			if (kouka_per != 0L)
			{
				work_dam += work_dam * kouka_per / 100L;
			}
			kouka_per = (long)this.soubi_kouka_chk(app, target_idx, 0x73);
			if (kouka_per != 0L)
			{
				work_dam -= work_dam * kouka_per / 100L;
			}
			if (app.btl_com_dat == 9)
			{
				kouka_per = (long)this.soubi_kouka_chk(app, use_idx, 0x1C);
				if (kouka_per != 0L)
				{
					work_dam += work_dam * kouka_per / 100L;
				}
			}
			if (app.btl_com_dat == 9 || app.bcombo_ply_flg)
			{
				kouka_per = (long)this.soubi_kouka_chk(app, use_idx, 0xD);
				if (kouka_per != 0L)
				{
					work_dam += work_dam * kouka_per / 100L;
				}
			}
			if (app.bcombo_ply_flg)
			{
				// Combo play removes a sixth, so 600 becomes 500.
				work_dam -= work_dam / 6L;
			}
			i++;
		}
		// These rules run after the loop, so they act on the fully modified value.
		if (mode == 0)
		{
			// 物理ダメージ
			if (target_idx < app.btl_ply_max)
			{
				// The player's party slot picks an entry from the percentage table. As declared,
				// every entry is 100, so damage stays the same.
				work_dam = work_dam * (long)((ulong)this.buturi_dam_bairitu[(int)app.scr_hensu[0x10D + target_idx]]) / 100L;
			}
			else if ((app.monster_dat_tbl[target_idx - app.btl_ply_max][7] & 0x2000) != 0)
			{
				work_dam /= 2L;
			}
			else if ((app.monster_dat_tbl[target_idx - app.btl_ply_max][7] & 0x40) != 0)
			{
				// A monster with column 7 bit 0x40 always takes exactly 1 physical damage, unless
				// bit 0x2000 already halved it in the branch above.
				work_dam = 1L;
			}
		}
		else
		{
			// 魔法ダメージ
			if (target_idx < app.btl_ply_max)
			{
				work_dam = work_dam * (long)((ulong)this.mahou_dam_bairitu[(int)app.scr_hensu[0x10D + target_idx]]) / 100L;
			}
		}
		// 連続技
		int skl_kouka = this.skill_data_tbl[app.skillIdxSta][8];
		int skl_kouka2 = this.skill_data_tbl[app.skillIdxSta][9];
		// Column 8 or 9 value 190 adjusts each hit of a multi-hit skill, based on app.dam_req_num.
		if (skl_kouka == 190 || skl_kouka2 == 190)
		{
			if (this.skill_data_tbl[app.skillIdxSta][3] == 0xD || this.skill_data_tbl[app.skillIdxSta][3] == 0xF || this.skill_data_tbl[app.skillIdxSta][3] == 0xB || this.skill_data_tbl[app.skillIdxSta][3] == 6 || this.skill_data_tbl[app.skillIdxSta][3] == 8 || this.skill_data_tbl[app.skillIdxSta][2] == 2 || this.skill_data_tbl[app.skillIdxSta][2] == 1)
			{
				if (skl_kouka2 == 229)
				{
					// With column 9 of 229, each hit after the first adds half of the current
					// damage: with dam_req_num 3, 1000 becomes 1000 + 500 * 2 = 2000.
					work_dam += (work_dam >> 1) * (long)(app.dam_req_num - 1);
				}
				else
				{
					// Otherwise each counted hit removes 5%, so with dam_req_num 2, 1000 becomes
					// 900. The count then goes up, which changes the next call.
					work_dam -= work_dam * (long)(app.dam_req_num * 5) / 100L;
					if (skl_kouka2 == 0xC9 || ((this.skill_data_tbl[app.skillIdxSta][2] == 2 || this.skill_data_tbl[app.skillIdxSta][2] == 1) && this.skill_data_tbl[app.skillIdxSta][3] != 0))
					{
						// For these skills the count rises only while the target is dam_req_idx;
						// for the others it rises on every call.
						if (app.dam_req_idx == target_idx)
						{
							app.dam_req_num++;
						}
					}
					else
					{
						app.dam_req_num++;
					}
				}
			}
		}
		// long_damage_counter_stop handles the final long value before the cast to int.
		work_dam = this.long_damage_counter_stop(app, work_dam);
		dam = (int)work_dam;
		return dam;
	}
}
