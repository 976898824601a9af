/*
 * Restores and sets up the battle scene's visuals: character transparency and placement, the
 * battle camera, one-time tutorial charts, living-enemy counts, edge-of-field character picks, and
 * the release and reload of battle models and textures. The static slot tables gobj3d_tbl,
 * keep_read_fbx_name and cobj_ply_motion_name are indexed by model slot, with enemies in slot 9 +
 * enemy index. btl_fbx_tex_release clears slots and records what it cleared in btl_release_tex_flg
 * or btl_model_del_flg, and btl_fbx_tex_reset reads those to decide what to rebuild.
 * btl_chart_draw_chk saves btl_pha and switches it to KEY_DIR_24, and btl_chart_draw restores the
 * saved phase when the chart is dismissed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem : MonoBehaviour
{
	// battle camera by type 0-11 (type 11 is read directly): position, angles, field of view; every type
	// looks on the party's row (z 0) and the enemies beyond it from behind and above
	private float[,] btl_cam_dat = new float[,]{
		{ 0f, 3f, -6f, 15f, 0f, 0f, 45f }, { 0f, 3f, -6f, 15f, 0f, 0f, 45f }, { 0f, 3f, -6f, 15f, 0f, 0f, 45f }, { 0f, 3f, -6f, 15f, 0f, 0f, 45f },
		{ 0f, 3f, -6f, 15f, 0f, 0f, 45f }, { 0f, 3f, -6f, 15f, 0f, 0f, 45f }, { 0f, 3f, -6f, 15f, 0f, 0f, 45f }, { 0f, 3f, -6f, 15f, 0f, 0f, 45f },
		{ 0f, 3f, -6f, 15f, 0f, 0f, 45f }, { 0f, 3f, -6f, 15f, 0f, 0f, 45f }, { 0f, 3f, -6f, 15f, 0f, 0f, 45f }, { 0f, 3f, -6f, 15f, 0f, 0f, 45f },
	};
	// tutorial charts 0-4: scr_flg index (no other code uses 6900-6904), its value before the chart, image set1_<n>
	private int[][] chart_chk_tbl = new int[][]{
		new int[]{ 6900, 0, 100 }, new int[]{ 6901, 0, 101 }, new int[]{ 6902, 0, 102 }, new int[]{ 6903, 0, 103 }, new int[]{ 6904, 0, 104 },
	};
	/// <summary>
	/// Game object per model slot. Slots 9 to 14 hold enemies, and slots 139 to 144 are cleared
	/// along with them when shadows are off.
	/// </summary>
	public static GameObject[] gobj3d_tbl = new GameObject[300];
	/// <summary>
	/// Name of the model last read into each slot. Every release path here writes "\0" into a slot
	/// it clears.
	/// </summary>
	public static string[] keep_read_fbx_name = new string[300];
	/// <summary>
	/// Motion name per slot. btl_fbx_tex_reset replays it on each rebuilt enemy slot, so release
	/// clears it only where it destroys the model.
	/// </summary>
	public static string[] cobj_ply_motion_name = new string[300];
	/// <summary>
	/// btl_release_tex_flg is set by the battle-mode release and read and cleared by
	/// btl_fbx_tex_reset. flg2 is only cleared here.
	/// </summary>
	public static bool btl_release_tex_flg, btl_release_tex_flg2;
	public static bool emy_tex_png_flg;
	public static bool game_btl_flg;
	/// <summary>
	/// Mode 1 keeps each shown character's current alpha and skips the camera step. Other modes set
	/// shown characters to alpha 100 and reapply the default camera. Every mode hides flagged
	/// characters and dead enemies and puts party members back on their row.
	/// </summary>
	private void btl_cam_alpha_tra_reset(GameLib app, int mode)
	{
		for (int i = 0; i < app.btl_chr_max; i++)
		{
			// When btl_short_cut_num is at least KEY_DIR_2, enemies are left untouched both here
			// and in the enemy placement block below.
			if (app.btl_short_cut_num >= gameSystem.KEY_DIR_2 && i >= app.btl_ply_max)
			{
				continue;
			}
			if ((app.btl_chr_flg[i] & 0x80000) == 0)
			{
				// Party members stay visible even at 0 hp unless they carry flag 0x80000. For
				// example, a dead enemy falls through to alpha 0, but a dead, unflagged party
				// member gets 100.
				if (app.btl_chr_hp[i] > 0 || i < app.btl_ply_max)
				{
					if (mode != 1)
					{
						this.btl_chr_alpha_req_set(app, i, 100, 1, 0);
					}
					else
					{
						this.btl_chr_alpha_req_set(app, i, app.btl_chr_alpha[i], 1, 0);
					}
					continue;
				}
			}
			this.btl_chr_alpha_req_set(app, i, 0, 1, 0);
		}
		for (int i = 0; i < app.btl_ply_max; i++)
		{
			if (app.btl_chr_alpha[i] != 0)
			{
				// 0x1080000 includes the 0x80000 bit. The row offset is btl_chr_pos * 0.21, so row
				// 2 puts the member at 0.42, and the member's saved scale is reapplied.
				if ((app.btl_chr_flg[i] & 0x1080000) == 0)
				{
					this.btl_chr_pos_reset(app, i, 1, (float)app.btl_chr_pos[i] * 0.21f, app.btl_chr_scale[i, 0], app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
					if (app.btl_efe_cam_roll_flg)
					{
						// During a camera roll, only the current actor (the queue head) is turned
						// back to its stored angles, columns 3 to 5 of btl_chr_pos_dat.
						if (i == (int)app.btl_act_que_tbl[0])
						{
							this.btl_chr_rotate_req_set(app, i, new Vector3(app.btl_chr_pos_dat[i, 3], app.btl_chr_pos_dat[i, 4], app.btl_chr_pos_dat[i, 5]), 8, 0);
						}
					}
				}
			}
		}
		if (app.btl_short_cut_num < gameSystem.KEY_DIR_2)
		{
			for (int i = app.btl_ply_max; i < app.btl_chr_max; i++)
			{
				if (app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[i] & 0x80000) == 0)
				{
					// Enemy i uses model slot 9 + i - btl_ply_max, so with four party members
					// enemy 4 is slot 9. Its position comes from area index btl_chr_area - 5 plus
					// its own z offset.
					this.M_postTranslate2(9 + i - app.btl_ply_max, this.emy_pos_get(app, i, app.btl_chr_area[i] - 5, 0), this.emy_pos_get(app, i, app.btl_chr_area[i] - 5, 1), this.emy_pos_get(app, i, app.btl_chr_area[i] - 5, 2) + (float)app.btl_chr_pos_ofsz[i]);
				}
				else
				{
					// Dead or 0x80000-flagged enemies are placed 7 units higher than living ones.
					this.M_postTranslate2(9 + i - app.btl_ply_max, this.emy_pos_get(app, i, app.btl_chr_area[i] - 5, 0), this.emy_pos_get(app, i, app.btl_chr_area[i] - 5, 1) + 7f, this.emy_pos_get(app, i, app.btl_chr_area[i] - 5, 2) + (float)app.btl_chr_pos_ofsz[i]);
				}
				app.kp_add_fuyuu_ofs_y[i] = 0f;
				// stat_icon_draw_time is indexed by enemy number, not by character index.
				app.stat_icon_draw_time[i - app.btl_ply_max] = 0;
			}
		}
		if ((app.other_flg & gameSystem.KEY_DIR_2) == 0)
		{
			if (app.atk_rot_req_flg)
			{
				// The rotate request is used up only when the actor is a party member and
				// other_flg lacks the KEY_DIR_2 bit. Otherwise atk_rot_req_flg stays set.
				if (app.btl_act_que_tbl[0] < app.btl_ply_max)
				{
					this.btl_chr_rotate_req_set(app, (int)app.btl_act_que_tbl[0], new Vector3(app.btl_chr_pos_dat[(int)app.btl_act_que_tbl[0], 3], app.btl_chr_pos_dat[(int)app.btl_act_que_tbl[0], 4], app.btl_chr_pos_dat[(int)app.btl_act_que_tbl[0], 5]), 5, 0);
					app.atk_rot_req_flg = false;
				}
			}
		}
		if (mode != 1)
		{
			int old_cam_type = app.now_def_cam_type;
			// btl_default_cam_type_get returns 0 here, so def_cam_type != old_cam_type holds only when
			// now_def_cam_type is nonzero.
			int def_cam_type = this.btl_default_cam_type_get(app, 1);
			// The roll path rotates index KEY_DIR_8 to the default type's angles (btl_cam_dat
			// columns 3 to 5) instead of calling set_3d_camera. Clearing the roll flag sends later
			// calls down the set_3d_camera path.
			if (app.btl_efe_cam_roll_flg)
			{
				this.btl_chr_rotate_req_set(app, gameSystem.KEY_DIR_8, new Vector3(this.btl_cam_dat[def_cam_type, 3], this.btl_cam_dat[def_cam_type, 4], this.btl_cam_dat[def_cam_type, 5]), 8, 0);
				app.btl_efe_cam_roll_flg = false;
				app.btl_gcam_type = def_cam_type;
			}
			else
			{
				if (mode != 0)
				{
					// This is reached only for modes other than 0 and 1, which reset the camera
					// animation state before the camera is set.
					this.btl_cam_anime_ini_state_reset(app);
				}
				if (mode == 2 && def_cam_type != old_cam_type)
				{
					// For a big boss, the row btl_no_big_boss_idx of mon_size_camera_ofs is passed
					// to set_3d_camera as an offset.
					if (app.btl_no_big_flg)
					{
						this.set_3d_camera(app, def_cam_type, 1, 0, 0, new Vector3?(new Vector3(this.mon_size_camera_ofs[app.btl_no_big_boss_idx, 0], this.mon_size_camera_ofs[app.btl_no_big_boss_idx, 1], this.mon_size_camera_ofs[app.btl_no_big_boss_idx, 2])));
					}
					else
					{
						this.set_3d_camera(app, def_cam_type, 1, 0, 0, null);
					}
				}
				else if (app.btl_no_big_flg)
				{
					this.set_3d_camera(app, def_cam_type, 0, 0, 0, new Vector3?(new Vector3(this.mon_size_camera_ofs[app.btl_no_big_boss_idx, 0], this.mon_size_camera_ofs[app.btl_no_big_boss_idx, 1], this.mon_size_camera_ofs[app.btl_no_big_boss_idx, 2])));
				}
				else
				{
					this.set_3d_camera(app, def_cam_type, 0, 0, 0, null);
				}
			}
		}
		if (app.skl_effect_on)
		{
			// The ambient light timer is armed only if a skill effect was on, but the flag is
			// cleared in every case.
			app.ambient_light_chg_tim = 10;
		}
		app.skl_effect_on = false;
	}
	/// <summary>
	/// Mode 0 sets the actor's close-up camera and fades everyone else out. Mode 1 picks a camera
	/// from which side acts on which side. Mode 2 brings back every eligible character. Mode 3
	/// fades in only the characters the act involves. Camera and fade-out changes happen only
	/// outside auto battle and when sys_save[KEY_DIR_8] is 1. wait is passed on as the delay for
	/// each alpha request.
	/// </summary>
	private void skl_item_act_set(GameLib app, int mode, byte top_target_flg, int skl_tag, int wait)
	{
		int cam_base;
		// Indexed by actor area - 5. Entries 2 and 5 hold -1.
		int[] area_cam_tbl = new int[] { gameSystem.KEY_DIR_ANA_ALL, gameSystem.KEY_DIR_ANA_ALL2, -1, gameSystem.KEY_DIR_ANA_ALL3, gameSystem.KEY_DIR_ANA_ALL4, -1 };
		if (mode != 0)
		{
			if (mode != 1)
			{
				if (mode != 2)
				{
					if (mode == 3)
					{
						// When a party member acts on the party, every other unflagged party
						// member fades in.
						if (app.btl_act_que_tbl[0] < app.btl_ply_max && app.Attack_Target < app.btl_ply_max)
						{
							for (int i = 0; i < app.btl_ply_max; i++)
							{
								if (i != (int)app.btl_act_que_tbl[0])
								{
									if ((app.btl_chr_flg[i] & 0x1080000) == 0)
									{
										this.btl_chr_alpha_req_set(app, i, 100, 1, wait);
									}
								}
							}
						}
						else if (app.btl_act_que_tbl[0] < app.btl_ply_max && app.Attack_Target >= app.btl_ply_max)
						{
							// For commands 2 and 9, skill_data_tbl column 3 (the range) decides
							// which enemies fade in. Any other command shows only the target.
							if (app.btl_com_dat == 2 || app.btl_com_dat == 9)
							{
								if ((int)this.skill_data_tbl[app.skillIdxSta][3] == gameSystem.KEY_DIR_SC_UP || (int)this.skill_data_tbl[app.skillIdxSta][3] == gameSystem.KEY_DIR_SC_DN || (int)this.skill_data_tbl[app.skillIdxSta][3] == 10 || (int)this.skill_data_tbl[app.skillIdxSta][3] == 11 || (int)this.skill_data_tbl[app.skillIdxSta][3] == 7 || (int)this.skill_data_tbl[app.skillIdxSta][3] == 8)
								{
									if ((int)this.skill_data_tbl[app.skillIdxSta][3] == 10 || (int)this.skill_data_tbl[app.skillIdxSta][3] == 11)
									{
										for (int i = app.btl_ply_max; i < app.btl_chr_max; i++)
										{
											if ((int)app.btl_chr_pos[(int)app.Attack_Target] == (int)app.btl_chr_pos[i] && app.btl_chr_hp[i] > 0)
											{
												this.btl_chr_alpha_req_set(app, i, 100, 1, wait);
											}
										}
									}
									else if ((int)this.skill_data_tbl[app.skillIdxSta][3] == 7 || (int)this.skill_data_tbl[app.skillIdxSta][3] == 8)
									{
										for (int i = app.btl_ply_max; i < app.btl_chr_max; i++)
										{
											// Ranges 7 and 8 match (area - 5) % 3. For example,
											// areas 6 and 9 give 1 and 4, and 1 % 3 = 4 % 3 = 1,
											// so both fade in.
											if ((app.btl_chr_area[(int)app.Attack_Target] - 5) % 3 == (app.btl_chr_area[i] - 5) % 3 && app.btl_chr_hp[i] > 0)
											{
												this.btl_chr_alpha_req_set(app, i, 100, 1, wait);
											}
										}
									}
									else
									{
										for (int i = app.btl_ply_max; i < app.btl_chr_max; i++)
										{
											if (app.btl_chr_hp[i] > 0)
											{
												this.btl_chr_alpha_req_set(app, i, 100, 1, wait);
											}
										}
									}
								}
								else
								{
									this.btl_chr_alpha_req_set(app, app.Attack_Target, 100, 1, wait);
								}
							}
							else
							{
								this.btl_chr_alpha_req_set(app, app.Attack_Target, 100, 1, wait);
							}
						}
						else if (app.btl_act_que_tbl[0] >= app.btl_ply_max && app.Attack_Target >= app.btl_ply_max)
						{
							for (int i = app.btl_ply_max; i < app.btl_chr_max; i++)
							{
								if (app.btl_chr_hp[i] > 0)
								{
									this.btl_chr_alpha_req_set(app, i, 100, 1, wait);
								}
							}
						}
						else if (app.btl_act_que_tbl[0] >= app.btl_ply_max && app.Attack_Target < app.btl_ply_max)
						{
							// For an enemy acting on the party, skl_tag 0 or 7 shows only the
							// target. Ranges 10 and 11 show the living members on the target's
							// row. Anything else shows every living, unflagged member.
							if (skl_tag == 0 || skl_tag == 7)
							{
								for (int i = 0; i < app.btl_ply_max; i++)
								{
									if ((int)app.Attack_Target == i)
									{
										if ((app.btl_chr_flg[i] & 0x1080000) == 0)
										{
											this.btl_chr_alpha_req_set(app, i, 100, 1, wait);
										}
									}
								}
							}
							else if ((int)this.skill_data_tbl[app.skillIdxSta][3] == 10 || (int)this.skill_data_tbl[app.skillIdxSta][3] == 11)
							{
								for (int i = 0; i < app.btl_ply_max; i++)
								{
									if ((int)app.btl_chr_pos[(int)app.Attack_Target] == (int)app.btl_chr_pos[i] && app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[i] & 0x1080000) == 0)
									{
										this.btl_chr_alpha_req_set(app, i, 100, 1, wait);
									}
								}
							}
							else
							{
								for (int i = 0; i < app.btl_ply_max; i++)
								{
									if (app.btl_chr_hp[i] > 0)
									{
										if ((app.btl_chr_flg[i] & 0x1080000) == 0)
										{
											this.btl_chr_alpha_req_set(app, i, 100, 1, wait);
										}
									}
								}
							}
						}
					}
				}
				else
				{
					for (int i = 0; i < app.btl_chr_max; i++)
					{
						if ((app.btl_chr_flg[i] & 0x1080000) == 0)
						{
							// With wait 0, colour and alpha are written at once, including
							// btl_chr_alpha, instead of being requested as a timed fade.
							if (wait == 0)
							{
								// The character is included if it is a party member, passes
								// non_jaaku_mon_chk, or is a living enemy.
								if (i < app.btl_ply_max || this.non_jaaku_mon_chk(app, i) != 0 || app.btl_chr_hp[i] > 0)
								{
									this.g3d_col_set_chr(app, i, app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], 1f, 0);
									app.btl_chr_alpha[i] = 100;
								}
							}
							else if (i < app.btl_ply_max || this.non_jaaku_mon_chk(app, i) != 0 || app.btl_chr_hp[i] > 0)
							{
								this.btl_chr_alpha_req_set(app, i, 100, 1, wait);
							}
						}
					}
				}
			}
			else
			{
				if (!app.btl_auto_flg)
				{
					if (app.sys_save[gameSystem.KEY_DIR_8] == 1)
					{
						if (app.btl_act_que_tbl[0] < app.btl_ply_max && app.Attack_Target < app.btl_ply_max)
						{
							this.set_3d_camera(app, gameSystem.KEY_DIR_MOVE, 0, 0, wait + gameSystem.KEY_DIR_16, null);
						}
						else if (app.btl_act_que_tbl[0] < app.btl_ply_max && app.Attack_Target >= app.btl_ply_max)
						{
							if (app.btl_no_big_flg3)
							{
								this.set_3d_camera(app, gameSystem.KEY_SENSOR_INIT, 0, 0, wait + gameSystem.KEY_DIR_16, null);
							}
							else if (app.btl_no_big_flg2)
							{
								this.set_3d_camera(app, gameSystem.KEY_SENSOR_INIT, 0, 0, wait + gameSystem.KEY_DIR_16, null);
							}
							else
							{
								this.set_3d_camera(app, gameSystem.KEY_SENSOR_INIT, 0, 0, wait + gameSystem.KEY_DIR_16, null);
							}
						}
						else if (app.btl_act_que_tbl[0] >= app.btl_ply_max && app.Attack_Target >= app.btl_ply_max)
						{
							this.set_3d_camera(app, gameSystem.KEY_DIR_MAX, 0, 0, wait + gameSystem.KEY_DIR_16, null);
						}
						else if (app.btl_act_que_tbl[0] >= app.btl_ply_max && app.Attack_Target < app.btl_ply_max)
						{
							if (app.btl_no_big_flg3)
							{
								this.set_3d_camera(app, gameSystem.KEY_SENSOR_INIT, 0, 0, wait + gameSystem.KEY_DIR_16, null);
							}
							else if (app.btl_no_big_flg2)
							{
								this.set_3d_camera(app, gameSystem.KEY_SENSOR_INIT, 0, 0, wait + gameSystem.KEY_DIR_16, null);
							}
							else
							{
								this.set_3d_camera(app, gameSystem.KEY_SENSOR_INIT, 0, 0, wait + gameSystem.KEY_DIR_16, null);
							}
						}
						else if (app.btl_no_big_flg)
						{
							this.set_3d_camera(app, 0, 0, 0, wait + gameSystem.KEY_DIR_16, new Vector3?(new Vector3(this.mon_size_camera_ofs[app.btl_no_big_boss_idx, 0], this.mon_size_camera_ofs[app.btl_no_big_boss_idx, 1], this.mon_size_camera_ofs[app.btl_no_big_boss_idx, 2])));
						}
						else
						{
							this.set_3d_camera(app, 0, 0, 0, wait + gameSystem.KEY_DIR_16, null);
						}
					}
				}
			}
		}
		else
		{
			if (app.btl_act_que_tbl[0] < app.btl_ply_max)
			{
				if (!app.btl_auto_flg)
				{
					if (app.sys_save[gameSystem.KEY_DIR_8] == 1)
					{
						// The close-up base depends on party size: 1 gives 62, 2 gives 60, 3 gives
						// 57, and anything else KEY_DIR_31. The actor index is then added, so with
						// two members actor 1 gets camera type 61.
						cam_base = this.player_num_get(app);
						if (cam_base == 1)
						{
							cam_base = 62;
						}
						else if (cam_base == 2)
						{
							cam_base = 60;
						}
						else if (cam_base == 3)
						{
							cam_base = 57;
						}
						else
						{
							cam_base = gameSystem.KEY_DIR_31;
						}
						this.set_3d_camera(app, cam_base + (int)app.btl_act_que_tbl[0], 0, 0, 0, null);
					}
				}
			}
			else if (!app.btl_auto_flg)
			{
				if (app.sys_save[gameSystem.KEY_DIR_8] == 1)
				{
					if (app.btl_no_big_flg3)
					{
						// The area_cam_tbl is indexed by area - 5, so the actor's area must be 5 to 10.
						this.set_3d_camera(app, area_cam_tbl[app.btl_chr_area[(int)app.btl_act_que_tbl[0]] - 5], 0, 0, 0, null);
					}
					else if (app.btl_no_big_flg2)
					{
						this.set_3d_camera(app, area_cam_tbl[app.btl_chr_area[(int)app.btl_act_que_tbl[0]] - 5], 0, 0, 0, null);
					}
					else
					{
						this.set_3d_camera(app, area_cam_tbl[app.btl_chr_area[(int)app.btl_act_que_tbl[0]] - 5], 0, 0, 0, null);
					}
				}
			}
			if (!app.btl_auto_flg)
			{
				if (app.sys_save[gameSystem.KEY_DIR_8] == 1)
				{
					// Every character except the actor fades to 0 under the same auto-battle and
					// setting checks.
					for (int i = 0; i < app.btl_chr_max; i++)
					{
						if (i != (int)app.btl_act_que_tbl[0])
						{
							this.btl_chr_alpha_req_set(app, i, 0, 1, wait);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Returns 1 for every index.
	/// </summary>
	private float btl_efe_size_get(GameLib app, int idx)
	{
		float result = 1f;
		return result;
	}
	/// <summary>
	/// Returns 1 and opens chart chk_no only while its scr_flg entry still holds the before value.
	/// Chart 4 also needs more than one enemy. The flag is then set to 1, so each chart opens at
	/// most once. The image is loaded into slot 0x1e, the all_img[30] slot that btl_chart_draw
	/// draws and deletes.
	/// </summary>
	private int btl_chart_draw_chk(GameLib app, int chk_no)
	{
		int result = 0;
		if (app.scr_flg[this.chart_chk_tbl[chk_no][0]] == this.chart_chk_tbl[chk_no][1])
		{
			if (chk_no != 4 || app.btl_emy_max > 1)
			{
				app.soft_label[0] = string.Empty;
				app.c_menu_return[0] = 0;
				app.kepp_btl_pha = app.btl_pha;
				app.btl_pha = gameSystem.KEY_DIR_24;
				app.btl_chart_draw_cnt = 5;
				app.scr_flg[this.chart_chk_tbl[chk_no][0]] = 1;
				this.image_ptn_set_name_png(app, "set1", 0x1e, null, -1, this.chart_chk_tbl[chk_no][2], 120);
				app.btl_chart_idx = chk_no;
				result = 1;
			}
		}
		return result;
	}
	private void btl_chart_draw(GameLib app)
	{
		int ptr_ofy = 0;
		// The zoom grows by 20 per frame as the counter falls: 5 gives 0%, and 0 gives 100%. For
		// example, at count 2 the zoom is 60, the image is 614 x 307, and the left edge is 480 -
		// 307 = 173.
		int zoom_per = 100 - 0x14 * app.btl_chart_draw_cnt;
		int img_w = 0x400 * zoom_per / 100;
		int img_h = 0x200 * zoom_per / 100;
		this.SprReq(this.shared_data.all_img[30], 480 - img_w / 2, 320 - img_h / 2 - 70, -1, -1, -1, -1, 0, 0, zoom_per, zoom_per, 0, -1, 0);
		// Input is read only once the counter reaches 0, that is, at full size.
		if (app.btl_chart_draw_cnt != 0)
		{
			app.btl_chart_draw_cnt--;
		}
		else
		{
			if (app.btl_chart_idx == 6)
			{
				// Chart index 6 lifts the pointer 72 pixels.
				ptr_ofy = -72;
			}
			this.sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
			// The pointer bobs 0 to 4 pixels, following sysTim / 4 % 5.
			this.draw_ptn(app, 77, 480 + img_w / 2 - 88, 320 + img_h / 2 - 70 + 80 + ptr_ofy + app.sysTim / 4 % 5);
			// Any trigger bit in mask 17408 closes the chart: it saves and clears the soft key
			// number, deletes image 30, restores the saved phase and plays a sound.
			if ((app.joyTrg & 17408L) != 0L)
			{
				app.sftKeyChg = app.sftKeyNum;
				app.sftKeyNum = 0;
				this.image_delete(app, 30);
				app.btl_pha = app.kepp_btl_pha;
				app.not_flip_cnt = 1;
				this.snd_req_sub(app, gameSystem.KEY_DIR_11, 1);
			}
		}
	}
	/// <summary>
	/// Returns 1 only when the living-enemy count differs from btl_mst_max, updating that count and
	/// btl_chr_death. It still returns 0 if the living count minus takara_num is 0 or less. For
	/// example, going from 3 living to 2 with takara_num 0 returns 1, but with takara_num 2 it
	/// returns 0.
	/// </summary>
	private int emy_zenmetu_chk(GameLib app)
	{
		int ret = 0;
		short living_emy = 0;
		short death_cnt = 0;
		for (int i = 0; i < app.btl_chr_max; i++)
		{
			// This count covers every character, party members included.
			if (app.btl_chr_hp[i] <= 0)
			{
				death_cnt += 1;
			}
		}
		for (int i = app.btl_ply_max; i < app.btl_chr_max; i++)
		{
			if (app.btl_chr_hp[i] > 0)
			{
				living_emy += 1;
			}
		}
		if (app.btl_mst_max != living_emy)
		{
			app.btl_mst_max = living_emy;
			if (app.btl_chr_death != death_cnt)
			{
				app.btl_chr_death = death_cnt;
			}
			ret = 1;
		}
		if (ret != 0)
		{
			if (app.btl_mst_max - app.takara_num <= 0)
			{
				ret = 0;
			}
		}
		return ret;
	}
	private int get_fast_chr_idx(GameLib app, int idx_mode, int chk_mode)
	{
		int chr_idx = -1;
		int area_start = 0;
		int area_end = 5;
		// idx_mode 0 scans areas 0 to 4. Any other idx_mode scans area 5 up to KEY_DIR_4 - 1. The
		// result is -1 if no area yields a character.
		if (idx_mode != 0)
		{
			area_start = 5;
			area_end = gameSystem.KEY_DIR_4;
		}
		if (chk_mode == 0)
		{
			for (int i = area_start; i < area_end; i++)
			{
				chr_idx = this.area_chr_idx_get(app, i);
				if (chr_idx != -1)
				{
					break;
				}
			}
		}
		else
		{
			// Scanning from the far end, a found character is dropped and the scan continues when
			// the current command could not reach it. Command 3 never drops one.
			for (int i = area_end - 1; i >= area_start; i--)
			{
				chr_idx = this.area_chr_idx_get(app, i);
				if (chr_idx != -1 && app.btl_com_dat != 3)
				{
					// Command 1 or skill range 5 drops a character for which btl_atk_chk returns
					// 0. Other commands with range 4 or 6 drop a character whose size is not 2 and
					// whose row is not 0.
					if ((app.btl_com_dat == 1 || this.skill_data_tbl[app.skillIdxSta][3] == 5) && this.btl_atk_chk(app, chr_idx) == 0 || app.btl_com_dat != 1 && app.btl_chr_size[chr_idx] != 2 && (this.skill_data_tbl[app.skillIdxSta][3] == 4 || this.skill_data_tbl[app.skillIdxSta][3] == 6) && app.btl_chr_pos[chr_idx] != 0)
					{
						chr_idx = -1;
					}
				}
				if (chr_idx != -1)
				{
					break;
				}
			}
		}
		return chr_idx;
	}
	private int btl_default_cam_type_get(GameLib app, int mode)
	{
		// Returns 0 for any mode.
		return 0;
	}
	public void btl_fbx_tex_release(GameLib app)
	{
		if (GSYS.game_btl_flg)
		{
			// In battle mode, textures 100 to 107 are always unloaded. Those from 108 up, and the
			// enemy slots 9 to 14, are released only when non_tex_load_flg is false.
			for (int i = 100; i < 108; i++)
			{
				if (this.tex_tbl[i] != null)
				{
					Resources.UnloadAsset(this.tex_tbl[i]);
					this.tex_tbl[i] = null;
				}
			}
			if (!app.non_tex_load_flg)
			{
				// Slots 108 to 119 only lose their reference and are not passed to
				// Resources.UnloadAsset.
				for (int i = 108; i <= 113; i++)
				{
					if (this.tex_tbl[i] != null)
					{
						this.tex_tbl[i] = null;
					}
				}
				for (int i = 114; i <= 119; i++)
				{
					if (this.tex_tbl[i] != null)
					{
						this.tex_tbl[i] = null;
					}
				}
				for (int i = 9; i <= 14; i++)
				{
					if (GSYS.gobj3d_tbl[i] != null)
					{
						GSYS.gobj3d_tbl[i] = null;
					}
					if (GSYS.cobj_data_obj[i] != null)
					{
						UnityEngine.Object.Destroy(GSYS.cobj_data_obj[i]);
						GSYS.cobj_data_obj[i] = null;
					}
					GSYS.keep_read_fbx_name[i] = "\0";
					GSYS.cobj_ply_motion_name[i] = string.Empty;
				}
				for (int i = 120; i <= 124; i++)
				{
					if (this.tex_tbl[i] != null)
					{
						Resources.UnloadAsset(this.tex_tbl[i]);
						this.tex_tbl[i] = null;
					}
				}
				for (int i = 125; i <= 129; i++)
				{
					if (this.tex_tbl[i] != null)
					{
						Resources.UnloadAsset(this.tex_tbl[i]);
						this.tex_tbl[i] = null;
					}
				}
				for (int i = 130; i <= 133; i++)
				{
					if (this.tex_tbl[i] != null)
					{
						Resources.UnloadAsset(this.tex_tbl[i]);
						this.tex_tbl[i] = null;
					}
				}
				for (int i = 134; i < 300; i++)
				{
					if (this.tex_tbl[i] != null)
					{
						Resources.UnloadAsset(this.tex_tbl[i]);
						this.tex_tbl[i] = null;
					}
				}
				if (!app.shadow_use_flg)
				{
					for (int i = 139; i <= 144; i++)
					{
						if (GSYS.gobj3d_tbl[i] != null)
						{
							GSYS.gobj3d_tbl[i] = null;
						}
						if (GSYS.cobj_data_obj[i] != null)
						{
							UnityEngine.Object.Destroy(GSYS.cobj_data_obj[i]);
							GSYS.cobj_data_obj[i] = null;
						}
						GSYS.keep_read_fbx_name[i] = "\0";
					}
				}
			}
			// btl_release_tex_flg true is what makes btl_fbx_tex_reset take its full rebuild path.
			this.keep_read_tex_name_reset();
			GSYS.btl_release_tex_flg = true;
			GSYS.btl_release_tex_flg2 = false;
			GSYS.emy_tex_png_flg = false;
			GSYS.res_unload_req_flg = 1;
		}
		else
		{
			if (app.btl_model_load_flg == 0)
			{
				// With btl_model_load_flg 0, the first sys_save[KEY_DIR_29] slots are cleared.
				// Otherwise only slots 0 to 3 are cleared.
				for (int i = 0; i < app.sys_save[gameSystem.KEY_DIR_29]; i++)
				{
					if (GSYS.gobj3d_tbl[i] != null)
					{
						GSYS.gobj3d_tbl[i] = null;
					}
					if (GSYS.cobj_data_obj[i] != null)
					{
						UnityEngine.Object.Destroy(GSYS.cobj_data_obj[i]);
						GSYS.cobj_data_obj[i] = null;
					}
					GSYS.keep_read_fbx_name[i] = "\0";
					GSYS.cobj_ply_motion_name[i] = string.Empty;
					if (!app.shadow_use_flg)
					{
						GSYS.keep_read_fbx_name[i] = "\0";
					}
				}
			}
			else
			{
				for (int i = 0; i < 4; i++)
				{
					if (GSYS.gobj3d_tbl[i] != null)
					{
						GSYS.gobj3d_tbl[i] = null;
					}
					if (GSYS.cobj_data_obj[i] != null)
					{
						UnityEngine.Object.Destroy(GSYS.cobj_data_obj[i]);
						GSYS.cobj_data_obj[i] = null;
						// Each destroyed slot sets its bit so that reset reloads only those. For
						// example, destroying slots 0 and 2 gives 0b101 = 5.
						app.btl_model_del_flg |= 1 << i;
					}
					GSYS.keep_read_fbx_name[i] = "\0";
					GSYS.cobj_ply_motion_name[i] = string.Empty;
					if (!app.shadow_use_flg)
					{
						GSYS.keep_read_fbx_name[i] = "\0";
					}
				}
			}
			GSYS.res_unload_req_flg = 1;
		}
	}
	public void btl_fbx_tex_reset(GameLib app)
	{
		if (GSYS.btl_release_tex_flg)
		{
			// The collection runs before models are rebuilt, with an unload request also set.
			GC.Collect();
			GSYS.res_unload_req_flg = 1;
			// Mode 1 only reapplies party colours and does not reload party models.
			this.btl_chr_fbx_road(app, 1);
			for (int i = 0; i < app.btl_ply_max; i++)
			{
				this.g3d_col_set_chr(app, i, app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], app.btl_chr_alpha_now[i], 0);
			}
			for (int i = app.btl_ply_max; i < app.btl_chr_max; i++)
			{
				// Each enemy is rebuilt in slot 9 + enemy index: its model is set, its stored
				// motion replayed, it is placed as in btl_cam_alpha_tra_reset, turned 180 degrees
				// when btl_chr_vector is nonzero, and recoloured with its current alpha.
				this.btl_emy_model_set(app, i, app.btl_chr_area[i], app.monster_dat_tbl[i - app.btl_ply_max][gameSystem.KEY_DIR_7]);
				this.btl_obj_animation_req(9 + i - app.btl_ply_max, GSYS.cobj_ply_motion_name[9 + i - app.btl_ply_max], 0f, 0);
				this.M_postTranslate2(9 + i - app.btl_ply_max, this.emy_pos_get(app, i, app.btl_chr_area[i] - 5, 0), this.emy_pos_get(app, i, app.btl_chr_area[i] - 5, 1), this.emy_pos_get(app, i, app.btl_chr_area[i] - 5, 2) + (float)app.btl_chr_pos_ofsz[i]);
				if (app.btl_chr_vector[i] != 0)
				{
					this.M_postRotate2(9 + i - app.btl_ply_max, 0f, 180f, 0f);
				}
				this.g3d_col_set_chr(app, i, app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], app.btl_chr_alpha_now[i], 0);
			}
			this.btl_alpha_pos_rreset(app);
			GSYS.btl_release_tex_flg = false;
		}
		else if (app.btl_model_load_flg == 0)
		{
			for (int i = 0; i < app.sys_save[gameSystem.KEY_DIR_29]; i++)
			{
				// Each reloaded model's animators run at spd_base * ply_speed.
				GSYS.fbx_data_read(i, "3D/Models/cha0" + gameSystem.player_model_tbl[i], "prefab");
				foreach (Animator animator in GSYS.cobj_data_obj[i].GetComponentsInChildren<Animator>())
				{
					animator.speed = gameSystem.spd_base * this.ply_speed;
				}
				this.btl_animation_gobj_set(i);
			}
		}
		else
		{
			for (int i = 0; i < 4; i++)
			{
				// Only slots flagged by the release are reloaded and scaled to 3. The mask is then
				// cleared.
				if ((app.btl_model_del_flg & 1 << i) != 0)
				{
					GSYS.fbx_data_read(i, "3D/Models/cha0" + gameSystem.player_model_tbl[i], "prefab");
					foreach (Animator animator2 in GSYS.cobj_data_obj[i].GetComponentsInChildren<Animator>())
					{
						animator2.speed = gameSystem.spd_base * this.ply_speed;
					}
					this.btl_animation_gobj_set(i);
					this.M_postScale(i, 3f, 3f, 3f);
				}
			}
			app.btl_model_del_flg = 0;
		}
	}
	/// <summary>
	/// scr_hensu 269 to 274 hold one character number per party position, with -1 meaning empty.
	/// The number serves as both the model number and the slot. Mode 0 loads (unless retrying) and
	/// places each character. Mode 1 only reapplies its saved colour and alpha.
	/// </summary>
	private void btl_chr_fbx_road(GameLib app, int mode)
	{
		for (int i = 0; i < 6; i++)
		{
			if (app.scr_hensu[269 + i] != -1)
			{
				short chr_no = app.scr_hensu[269 + i];
				int model_no = (int)chr_no;
				int cobj_idx = (int)chr_no;
				if (app.btl_retry_flg == 0)
				{
					if (mode == 0)
					{
						GSYS.fbx_data_read(cobj_idx, "cha/cha0" + model_no, "fbx");
						foreach (Animator animator in GSYS.cobj_data_obj[cobj_idx].GetComponentsInChildren<Animator>())
						{
							animator.speed = gameSystem.spd_base * this.ply_speed;
						}
						this.btl_animation_gobj_set(cobj_idx);
					}
				}
				else
				{
					// On retry no model is read. An existing object keeps its model, gets its
					// animator speed reset, and is given an all-zero quaternion as rotation.
					if (GSYS.cobj_data_obj[cobj_idx] != null)
					{
						foreach (Animator animator2 in GSYS.cobj_data_obj[cobj_idx].GetComponentsInChildren<Animator>())
						{
							animator2.speed = gameSystem.spd_base * this.ply_speed;
						}
						GSYS.cobj_data_obj[cobj_idx].transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
					}
				}
				if (mode == 0)
				{
					// Positions 0 to 3 get the row offset btl_chr_pos * 0.21. Positions 4 and 5
					// are placed at 0.
					if (i < 4)
					{
						this.btl_chr_pos_reset(app, i, 0, (float)app.btl_chr_pos[i] * 0.21f, 1f, 1f, 1f);
					}
					else
					{
						this.btl_chr_pos_reset(app, i, 0, 0f, 1f, 1f, 1f);
					}
				}
				if (mode == 0)
				{
					// Colour calls use the position i, while object access uses the character's
					// slot cobj_idx.
					this.g3d_col_set_chr(app, i, 1f, 1f, 1f, 1f, 6);
					if (i >= 4)
					{
						// Positions 4 and 5 have their object passed to g3d_del_req, and its
						// animators are set to always animate.
						if (GSYS.cobj_data_obj[cobj_idx] != null)
						{
							this.g3d_del_req(GSYS.cobj_data_obj[cobj_idx]);
							foreach (Animator animator3 in GSYS.cobj_data_obj[cobj_idx].GetComponentsInChildren<Animator>())
							{
								animator3.cullingMode = AnimatorCullingMode.AlwaysAnimate;
							}
						}
					}
					else
					{
						app.btl_chr_alpha_now[i] = 1f;
						if (app.btl_retry_flg != 0)
						{
							this.chr_btl_animation_all_stop(app, cobj_idx, -1);
						}
						if (GSYS.cobj_data_obj[cobj_idx] != null)
						{
							foreach (Animator animator4 in GSYS.cobj_data_obj[cobj_idx].GetComponentsInChildren<Animator>())
							{
								animator4.cullingMode = AnimatorCullingMode.AlwaysAnimate;
							}
						}
					}
				}
				else
				{
					this.g3d_col_set_chr(app, i, app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], app.btl_chr_alpha_now[i], 2);
				}
			}
		}
	}
}
