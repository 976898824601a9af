/*
 * Spawns field enemies, runs the world-map destination menu, and keeps several counters, flags and
 * the download state. emy_pos_data_set picks a spawn tile and a monster group, which is sometimes
 * altered by a random roll. It places each monster in a battle area, fills its drops and average
 * level, then has emy_obj_make create or reuse the 3D object 5000 + idx. pha_world runs
 * world_data_init once per visit, then player_world_main and world_point_draw each frame, until
 * scr_hensu[6] reaches 6 and the warp loads. file_down_set arms a download through
 * coroutine_make_flg, and file_down_get_state polls data_download_end_flg for the result.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Set to 5 whenever a download should start or be retried.
	/// </summary>
	private int coroutine_make_flg;
	/// <summary>
	/// Only reset, to 0, by file_down_init.
	/// </summary>
	private int final_gage_len;

	/// <summary>
	/// Fills enemy slot idx from pos: pos[0] picks a row of emy_pos_work_tbl and pos[1] a pair of
	/// bytes in it. If monster_group_get finds no group for that tile, the slot is made inactive
	/// again and nothing else is written.
	/// </summary>
	private void emy_pos_data_set(GameLib app, int idx, int[] pos)
	{
		int i;
		int j;
		int k = 0;
		int m;
		int n;
		int c;
		int d;
		int z;

		app.emy_active[idx] = 1;
		// Only the low byte of each entry is kept. For example, pos = {2, 3} reads row 2, entries
		// 6 and 7.
		app.emy_pos_x[idx] = app.emy_pos_work_tbl[pos[0]][pos[1] * 2] & 0xff;
		app.emy_pos_y[idx] = app.emy_pos_work_tbl[pos[0]][pos[1] * 2 + 1] & 0xff;

		m = monster_group_get(app, app.emy_pos_x[idx], app.emy_pos_y[idx]);
		if (m < 0)
		{
			app.emy_active[idx] = 0;
			return;
		}
		app.emy_repop_time[idx] = 0;
		// Random starting facing from 0 to 3.
		app.emy_pos_muki[idx] = (sbyte)(srnd(app) % 4);
		app.emy_btl_bonus_flg[idx] = -1;
		app.emy_btl_time[idx] = 0;
		app.emy_ani_cnt[idx] = 0;
		app.emy_pos_lv[idx] = 0;
		app.emy_chr_bk_alpha[idx] = 0; // 半透明開始
		app.emy_btl_group[idx] = m;
		app.emy_btl_group_idx[idx] = srnd(app) % (map_monster_group_tbl[app.emy_btl_group[idx]].Length - 1);
		app.scr_hensu[317] = map_monster_group_tbl[app.emy_btl_group[idx]][app.emy_btl_group_idx[idx]];

		// emy_group_quest_chg returns KEY_DIR_6 instead when scr_flg[465] is 1 and scr_hensu[299]
		// is 9; otherwise the group is unchanged.
		app.scr_hensu[317] = (short)emy_group_quest_chg(app, app.scr_hensu[299], app.scr_hensu[317]);	//☆クエストモンスター変更

		short[][] monGroups = null;
		// Percent chance of the altered group: 3, or 5 when scr_hensu[299] is 2.
		int u2_rnd = 3;
		if (app.scr_hensu[299] == 2)
		{
			u2_rnd = 5;
		}
		if ((srnd(app) % 100) < u2_rnd)
		{
			// The row's last entry names the monster_group_tbl row whose first four slots supply
			// the replacement candidate.
			int level = (int)map_monster_group_tbl[app.emy_btl_group[idx]][(map_monster_group_tbl[app.emy_btl_group[idx]]).Length - 1];
			int r1 = -1;
			int r2 = -1;
			monGroups = new short[1][];
			monGroups[0] = new short [8];
			for (i = 0; i < 8; i++)
			{
				monGroups[0][i] = gameSystem.monster_group_tbl[app.scr_hensu[317]][i];
			}

			// r2 keeps the first occupied candidate slot. Each occupied slot is taken as r1 with a
			// KEY_DIR_ANA_ALL percent roll, and r1 falls back to r2 when no roll hits. If all four
			// slots are -1, r1 stays -1.
			for (i = 0; i < 4; i++)
			{
				if (gameSystem.monster_group_tbl[level][i] != -1)
				{
					if (r2 == -1)
					{
						r2 = gameSystem.monster_group_tbl[level][i];
					}
					if ((srnd(app) % 100) < KEY_DIR_ANA_ALL)
					{
						r1 = gameSystem.monster_group_tbl[level][i];
						break;
					}
				}
			}
			if (r1 == -1)
			{
				r1 = r2;
			}

			// Candidate 63 replaces all 8 entries with the level row. Any other candidate
			// overwrites one occupied member of the copied group.
			if (r1 == 63)
			{
				for (i = 0; i < 8; i++)
				{
					monGroups[0][i] = gameSystem.monster_group_tbl[level][i];
				}
			}
			else
			{
				// Each occupied slot is rolled in turn. If no roll hits, i ends at 4 and the first
				// occupied slot is overwritten. A group with no occupied slot is left as it is.
				for (i = 0; i < 4; i++)
				{
					if (monGroups[0][i] != -1)
					{
						if ((srnd(app) % 100) < KEY_DIR_ANA_ALL)
						{
							monGroups[0][i] = (short)r1;
							break;
						}
					}
				}
				if (i >= 4)
				{
					for (i = 0; i < 4; i++)
					{
						if (monGroups[0][i] != -1)
						{
							monGroups[0][i] = (short)r1;
							break;
						}
					}
				}
			}
		}
		// A null monGroups means no override. The loops below read now_monster_group_tbl and
		// monster_dat_tbl as these two calls leave them.
		now_monster_set(app, app.scr_hensu[317], 1, monGroups);
		monster_set(app, app.scr_hensu[317], 0);

		// k counts occupied slots. Every emy_pos_set_area entry starts at -1, so a monster that
		// fails placement keeps -1.
		k = 0;
		for (i = 0; i < 4; i++)
		{
			app.emy_pos_set_area[idx, i] = -1;
			if (app.now_monster_group_tbl[i] >= 0)
			{
				k++;
			}
		}
		// Area numbers z run from 5 to 13, and z - 5 is read as a 3x3 grid with column (z-5)%3 and
		// row (z-5)/3.
		for (i = 0; i < 9; i++)
		{
			app.area_emy_idx_tbl[i] = -1;
		}
		n = 0;
		for (i = 0; i < 4; i++)
		{
			if (app.now_monster_group_tbl[i] >= 0)
			{
				// c is the count of monsters placed so far, not the slot i. A skipped monster
				// leaves n unchanged, so the next occupied slot reuses the same monster_dat_tbl
				// row.
				c = n;
				d = 0;
				// area_free_chk returning 0 skips this monster without placing it.
				if (area_free_chk(app, app.monster_dat_tbl[c][1], k) == 0)
				{
					continue;
				}
				// Value 4 draws z from 5 to 10, but only z = 5 (column 0, row 0) passes, and it
				// needs areas 5 and 8 free. After 200 draws the monster gives up.
				if (app.monster_dat_tbl[c][1] == 4)
				{
					do
					{
						z = 5 + srnd(app) % 6;
						d++;
						if (d >= 200)
						{
							break;
						}
					} while ((((((z - 5) % 3) != 0)
						|| (((z - 5) / 3) != 0))
						|| (area_chr_chk(app, z, 1) != 0))
						|| (area_chr_chk(app, z + 3, 1) != 0));
				}
				else if (app.monster_dat_tbl[c][1] == 3)
				{
					// Value 3 needs column 1, which in 5..10 means z = 6 or 9, with z and z - 1
					// both free.
					do
					{
						z = 5 + srnd(app) % 6;
						d++;
						if (d >= 200)
						{
							break;
						}
					} while (((((z - 5) % 3) != 1)
						|| (area_chr_chk(app, z, 1) != 0))
						|| (area_chr_chk(app, z - 1, 1) != 0));
				}
				else if (n == 0)
				{
					// The first placed monster of any other value lands in area 5 or 6, with no
					// occupancy check; d stays 0.
					z = 5 + srnd(app) % 2;
				}
				else if (app.monster_dat_tbl[c][1] == 1)
				{
					// Value 1 keeps z in columns 0–1 and rows 0–1 (5, 6, 8, 9) and free. It also
					// rejects 6 when area_emy_idx_tbl[3] holds a monster whose column-1 value is
					// 0.
					do
					{
						z = 5 + srnd(app) % 9;
						d++;
						if (d >= 200)
						{
							break;
						}
					} while ((((((z - 5) % 3) == 2)
						|| (((z - 5) / 3) == 2))
						|| (area_chr_chk(app, z, 1) != 0))
						|| (((z == 6)
						&& (app.area_emy_idx_tbl[3] != -1))
						&& (app.monster_dat_tbl[app.area_emy_idx_tbl[3]][1] == 0)));
				}
				else
				{
					// Same candidate set as above, but it rejects 8 when area_emy_idx_tbl[1] holds
					// a monster whose column-1 value is 1.
					do
					{
						z = 5 + srnd(app) % 9;
						d++;
						if (d >= 200)
						{
							break;
						}
					} while ((((((z - 5) % 3) == 2)
						|| (((z - 5) / 3) == 2))
						|| (area_chr_chk(app, z, 1) != 0))
						|| (((z == 8)
						&& (app.area_emy_idx_tbl[1] != -1))
						&& (app.monster_dat_tbl[app.area_emy_idx_tbl[1]][1] == 1)));
				}
				// With at most one monster in the group, slot 0 is forced to area 9 for value 2
				// and to area 5 otherwise, whatever was drawn.
				if (((k <= 1) && (i == 0)))
				{
					if (app.monster_dat_tbl[c][1] == 2)
					{
						z = 9;
					}
					else
					{
						z = 5;
					}
				}
				// d reaching 200 means every draw failed. The monster is skipped, so its area
				// stays -1 and n does not advance.
				if (d >= 200)
				{
					continue;
				}
				else
				{
					// The area is stored under the monster index c, not under the slot i.
					app.emy_pos_set_area[idx, c] = (short)z;
					area_emy_idx_set(app, z, c, (int)app.monster_dat_tbl[c][1]);
					n++;
				}
			}
		}

		// Second pass: copies the group into the slot, clears both drop entries to -1, and reads
		// monster_dat_tbl rows in order for the occupied slots.
		n = 0;
		k = 0;
		for (j = 0; j < 4; j++)
		{
			app.emy_btl_no_tbl[idx, j] = app.now_monster_group_tbl[j];
			app.emy_btl_drop_item[idx, j, 0] = -1;
			app.emy_btl_drop_item[idx, j, 1] = -1;
			if (app.emy_btl_no_tbl[idx, j] != -1)
			{
				if (n == 0)
				{
					// The first monster sets the look. The low byte of column 0 indexes
					// emy_chr_img_tbl triples (entries +1 and +2 give the height and zoom values),
					// and bits 8–15 become emy_btl_search_lv.
					i = (app.monster_dat_tbl[n][0] < 0) ? (-1) : (app.monster_dat_tbl[n][0] & 0xff);
					app.emy_chr_img[idx] = (short)i;
					app.emy_chr_addh[idx] = emy_chr_img_tbl[i * 3 + 1];
					app.emy_chr_zoom[idx] = emy_chr_img_tbl[i * 3 + 2];
					app.emy_btl_search_lv[idx] = (short)(((app.monster_dat_tbl[n][0]) >> 8) & 0xff);
				}
				// Columns 2 and 3 become drop entries 0 and 1.
				for (m = 2; m <= 3; m++)
				{
					app.emy_btl_drop_item[idx, j, m - 2] = (short)(app.monster_dat_tbl[n][m]);
				}

				// Adds column 3 scaled by slv_late[scr_flg[140]] percent. For example, 20 at 150
				// gives 30.
				app.emy_pos_lv[idx] += (short)((app.monster_dat_tbl[n][3] * slv_late[app.scr_flg[140]]) / 100);
				n++;
			}
		}
		if (n > 0)
		{
			// Integer average: monsters of 30 and 11 give 41 / 2 = 20.
			app.emy_pos_lv[idx] = (short)(app.emy_pos_lv[idx] / n);
		}
		// Cleared so the group number is not carried past this spawn.
		app.scr_hensu[317] = -1;

		emy_obj_make(app, idx);
	}

	/// <summary>
	/// Object id is 5000 + idx. With mode 0, an existing object is deleted and a missing one is
	/// left missing. With mode 1, a missing object is created and textured, and an existing one is
	/// shown again and moved.
	/// </summary>
	private void emy_obj_make(GameLib app, int idx, int mode = 1)
	{
		float f_muki;
		int emy_img;
		Project3D.FieldObject obj = Project3D.FieldManager.Object(5000 + idx);
		if(obj == null)
		{
			if(mode == 0) {
				return;
			}
			// Facing becomes ((muki - 1) & 3) * 90, folded to -180..90. muki 0 gives 270, then
			// -90; 1 gives 0; 2 gives 90; 3 gives 180, then -180.
			f_muki = ((((app.emy_pos_muki[idx] - 1) & 3) * 90) >= 180) ? ((((app.emy_pos_muki[idx] - 1) & 3) * 90) - 360) : (((app.emy_pos_muki[idx] - 1) & 3) * 90);

			// The first entry of the image triple gives the model: 8 becomes 124, any other value
			// is offset by 128.
			emy_img = gameSystem.emy_chr_img_tbl[app.emy_chr_img[idx] * 3];
			if(emy_img == 8)
			{
				emy_img = 124;
			}
			else
			{
				emy_img += 128;
			}

			obj = Project3D.FieldManager.CreateObject(5000 + idx, emy_img, 4, (float)app.emy_pos_x[idx], 9999, (float)app.emy_pos_y[idx], f_muki, 1, 1, (float)app.emy_chr_addh[idx] / 10f, (int)app.emy_chr_zoom[idx]);
			if(obj != null)
			{
				// Every child transform is moved to cam_layer.
				foreach (Transform t in obj.GetComponentsInChildren<Transform>())
				{
					t.gameObject.layer = cam_layer;
				}
				Project3D.FieldManager.SetShadowScale(5000 + idx, gameSystem.emy_obj_shadow_scale[app.emy_chr_img[idx]]);

				// Textures are swapped only when the search level indexes an existing texture set
				// for this image.
				if(app.emy_btl_search_lv[idx] < gameSystem.btl_mon_tex_tbl[app.emy_chr_img[idx]].Length)
				{
					Renderer[] rs = obj.gameObject.GetComponentsInChildren<Renderer>();
					Material[] ms;
					Texture2D[] t2 = new Texture2D[gameSystem.btl_mon_tex_tbl[app.emy_chr_img[idx]][app.emy_btl_search_lv[idx]].Length];
					string n;
					int i;
					int j;
					for (int k = 0; k < t2.Length; k++)
					{
						// Each name is loaded under "mon/": from the asset bundle (with ".png"
						// appended) when one is loaded, otherwise from Resources.
						n = "mon/" + gameSystem.btl_mon_tex_tbl[app.emy_chr_img[idx]][app.emy_btl_search_lv[idx]][k];
						if (GSYS.assetBundleResources != null)
						{
							t2[k] = GSYS.assetBundleResources.LoadAsset(GSYS.getFileNameAssetBundleResources(n) + ".png") as Texture2D;
						}
						else
						{
							t2[k] = Resources.Load(n) as Texture2D;
						}
					}
					for (int k = 0; k < rs.Length; k++)
					{
						ms = rs[k].materials;

						for (int v = 0; v < rs[k].materials.Length; v++)
						{
							// Materials whose name maps to 108 get texture 0, other mapped
							// materials get texture 1, and unmapped ones (negative) are left
							// alone.
							i = GSYS.tex_name_to_no(rs[k].materials[v].name);
							if(i >= 0)
							{
								j = 0;
								if(i != 108)
								{
									j = 1;
								}
								// An exception, such as indexing t2[1] when the set has one
								// texture, is logged and that material keeps its texture.
								try
								{
									if(t2[j] != null)
									{
										ms[v].SetTexture("_BaseMap", t2[j]);
										ms[v].SetTexture("_1st_ShadeMap", t2[j]);
										ms[v].SetTexture("_2nd_ShadeMap", t2[j]);
										ms[v].SetTexture("_Outline_Sampler", t2[j]);
									}
								}
								catch(Exception e)
								{
									Debug.LogError("## Texture　エラー XXXX");
								}
							}
						}
					}
				}
			}
		} else {
			if(mode == 0) {
				Project3D.FieldManager.DeleteObject(5000 + idx);
			} else {
				Project3D.FieldManager.SetActive(5000 + idx, true);
				// Same facing formula as the creation path. The existing object is moved to the
				// slot's stored position.
				f_muki = ((((app.emy_pos_muki[idx] - 1) & 3) * 90) >= 180) ? ((((app.emy_pos_muki[idx] - 1) & 3) * 90) - 360) : (((app.emy_pos_muki[idx] - 1) & 3) * 90);

				Project3D.FieldManager.ObjectPosSet(5000 + idx, (float)app.emy_pos_x[idx], 9999, (float)app.emy_pos_y[idx], f_muki, 0);
			}
		}
	}

	private int emy_pos_hit_chk(GameLib app, int chk_x, int chk_y, int emy_x, int emy_y, int mode = 0)
	{
		int r;
		int x1;
		int y1;
		int x2;
		int y2;
		int len;
		
		r = 0;
		x1 = chk_x;
		y1 = chk_y;
		x2 = KEY_DIR_26;
		y2 = KEY_DIR_26;
		
		// Mode 0 is a box test around tile (emy_x, emy_y) at 60 pixels per tile: it hits when both
		// |chk_x - emy_x*60| and |chk_y - emy_y*60| are under KEY_DIR_26. Tile (3, 4) is pixel
		// (180, 240).
		if(mode == 0)
		{
			len = emy_x * 60;
			len = x1 - len;
			if(len < 0)
			{
				len *= -1;
			}
			
			y1 = emy_y * 60;
			y1 = chk_y - y1;
			if(y1 < 0)
			{
				y1 *= -1;
			}
		}
		else
		{
			// Mode 1 hits when get_distance is under 480, but only while scr_hensu[KEY_DIR_6] is
			// at least KEY_DIR_1.
			len = emy_x * 60;
			y1 = emy_y * 60;

			x2 = get_distance(x1, chk_y, len, y1);	// 距離
			if(app.scr_hensu[KEY_DIR_6] >= KEY_DIR_1)
			{
				if(x2 < 480)
				{
					r = 1;
				}
			}
		}
		if(mode == 0)
		{
			if((len < x2) && (y1 < y2))
			{
				r = 1;
			}
		}
		return r;
	}

	private int emy_pos_hit_chk(GameLib app, int chk_x, int chk_y)
	{
		int i;

		int r = 0;
		int num = 0;
		int e;
		int m;

		// FieldManager reports the touched object id and a value m. Ids of enemy objects are 5000
		// + slot.
		e = Project3D.FieldManager.GetEnemyID(out m);
		if (e != -1)
		{
			// Only slots with a group and an active flag count. The result is slot + 1, so 0 means
			// no enemy.
			for (i = 0; i < KEY_DIR_16; i++)
			{
				if ((app.emy_group_no[i] != -1)
					&& (app.emy_active[i] != 0)
					&& ((e - 5000) == i))
				{
					r = i + 1;
					break;
				}
			}
			// m is packed above bit KEY_DIR_SC_UP of the result.
			if (r != 0)
			{
				r |= m << KEY_DIR_SC_UP;
			}
		}
		return r;
	}

	private int world_btl_area_chk(GameLib app, int x, int y)
	{
		int i;
		int a = 0;

		// The table holds groups of four tile values: x0, y0, x1, y1. Each group is tested as a
		// half-open pixel rectangle, and the first match returns its group number (offset 8 gives
		// 2). No match returns 0, the same as group 0.
		for (i = 0; i < gameSystem.world_btl_area_tbl.Length; i += 4)
		{
			if ((x >= gameSystem.world_btl_area_tbl[i] * 60)
				&& (x < gameSystem.world_btl_area_tbl[i + 2] * 60)
				&& (y >= gameSystem.world_btl_area_tbl[i + 1] * 60)
				&& (y < gameSystem.world_btl_area_tbl[i + 3] * 60))
			{
				a = i / 4;
				break;
			}
		}
		return a;
	}

	private void world_data_init(GameLib app)
	{
		app.sftKeyChg2 = 0;
		app.sftKeyChg = 0;
		app.player_max = (sbyte)player_num_get(app);
		app.show_chr = (sbyte)(app.selCurPos = 0);

		// Loads the image set before the menu is drawn.
		image_ptn_set_name_png(app, "set", 1, null, -1, 11, KEY_ALL_WORK_IDX);
		
		shared_data.key_spr_not_draw = 1;

		app.selOpt = 0;
		app.warp_cur = 0;
		app.selAsk = 1;
		app.genFlg = 0;

		int i;

		// shop_item_list is reused to hold the destination point indices and is cleared over 700
		// entries; warp_list_make requires that it has room for every listed point.
		for(i = 0; i < 700; i++)
		{
			app.shop_item_list[i] = 0;
		}
		app.menu_csr = 0;
		app.menu_idx_start = 0;
		app.warp_cur = 0;

		app.mnuMax = (short)warp_list_make(app, app.shop_item_list);

		// ☆所在地を表示
		if(app.scr_hensu[258] >= 0)
		{
			// The cursor starts on the current location when it is listed, otherwise on entry 0.
			for(i = 0; i < app.mnuMax; i++)
			{
				if(app.scr_hensu[258] == app.shop_item_list[i])
				{
					app.menu_csr = (short)i;
					break;
				}
			}
		}

		app.scr_hensu[161] = 0;
}

	private bool world_entered;

	// Phase 41: the world map, after its load. On entry its points (world_data_init), then each frame
	// the point chosen and confirmed (player_world_main) over the world's image (world_point_draw);
	// the warp to the chosen field loads it (worp_map_load).
	private void pha_world(GameLib app)
	{
		// world_entered limits world_data_init to the first frame of each visit. It is cleared
		// when the warp starts, so the next visit starts a fresh menu.
		if (!world_entered)
		{
			world_entered = true;
			world_data_init(app);
		}
		player_world_main(app);
		world_point_draw(app);
		// player_world_main sets scr_hensu[6] to 6 on a confirmed destination.
		if (app.scr_hensu[6] == 6)
		{
			world_entered = false;
			worp_map_load(app);
		}
	}

	// The world the party is in: scr_hensu[1114] keeps the last world map entered (worp_hit_para_set). Any
	// other value there (a new game stores its start area) counts as world 0.
	private int get_now_world(GameLib app)
	{
		int w = app.scr_hensu[1114];
		return (w >= 0 && w < world_map_img_tbl.Length) ? w : 0;
	}

	// Lists the open points of this world into list and returns their count. Mode 0 takes every point in
	// table order, as world_point_draw shows them; mode 1 only the world's towns (mini_map_town_point).
	private int warp_list_make(GameLib app, short[] list, int mode = 0)
	{
		int w = get_now_world(app);
		int max = (mode == 0) ? world_point_tbl.Length : mini_map_town_point[w].Length;
		int n = 0;
		for(int i = 0; i < max; i++)
		{
			// A point qualifies when its x and y are not negative, column 4 matches the world, its
			// map_bit_tbl entry is not -1, and the bit sint_bit_get reads from scr_hensu at 312
			// for map_bit_tbl[j][0] + 1 is set. list must have room for every match.
			int j = (mode == 0) ? i : mini_map_town_point[w][i];
			if((world_point_tbl[j][0] >= 0) && (world_point_tbl[j][1] >= 0)
				&& (w == world_point_tbl[j][4])
				&& (map_bit_tbl[j][0] != -1)
				&& (sint_bit_get(app, app.scr_hensu, 312, 3, (map_bit_tbl[j][0] + 1)) != 0)
			)
			{
				list[n++] = (short)j;
			}
		}
		return n;
	}

	// Whether vehicle ride (1 ship, 2 airship, 3 rikka) waits on the world map: scr_flg 54, 58, 65.
	private int world_flg_ride_map_get(GameLib app, int ride)
	{
		return (app.scr_flg[new int[] { 0, KEY_SENSOR_INIT, 58, 65 }[ride]] != 0) ? 1 : 0;
	}

	/// <summary>
	/// Setter for the same flags as world_flg_ride_map_get, with data stored as sbyte.
	/// </summary>
	private void world_flg_ride_map_set(GameLib app, int ride, int data)
	{
		app.scr_flg[new int[] { 0, KEY_SENSOR_INIT, 58, 65 }[ride]] = (sbyte)data;
	}

	// Where vehicle idx (0 ship, 1 airship, 2 rikka) waits: item 0 x and 1 y in scr_hensu (pixels), 2 the
	// facing in scr_flg.
	private short world_ride_pos_get(GameLib app, int idx, int item)
	{
		if(item == 2)
		{
			return app.scr_flg[new int[] { KEY_DIR_25, KEY_DIR_26, KEY_DIR_17 }[idx]];
		}
		return app.scr_hensu[new int[] { 253, 93, 95 }[idx] + item];
	}

	/// <summary>
	/// Setter for world_ride_pos_get: item 2 goes to scr_flg as sbyte, items 0 and 1 to scr_hensu
	/// at 253, 93 or 95 plus item.
	/// </summary>
	private void world_ride_pos_set(GameLib app, int idx, int item, int data)
	{
		if(item == 2)
		{
			app.scr_flg[new int[] { KEY_DIR_25, KEY_DIR_26, KEY_DIR_17 }[idx]] = (sbyte)data;
		}
		else
		{
			app.scr_hensu[new int[] { 253, 93, 95 }[idx] + item] = (short)data;
		}
	}

	private void player_world_main(GameLib app)
	{
		int i;
		int p_id;
		int n;
		int len;
		int key_flg = 0;

		// genFlg 0 is choosing a point and genFlg 1 is the yes/no confirm. Cancel only acts during
		// the confirm, where it returns to choosing.
		if((app.joyTrg & _KEY_DIR_SOFT1) != 0)	// CANCEL
		{
			if(app.genFlg != 0)
			{
				snd_req_sub(app, KEY_DIR_11, 1);
				app.genFlg = 0;
				app.sftKeyChg = 0;
			}
		}
		else
		{
			if(app.genFlg == 0)	// 行き先選択！！
			{
				// キー入力での選択
				if(((app.joyCnt & 1225L) == 0)
					&& ((app.joyTrg & 17179852800L) != 0))
				{
					// A direct key in the mask, pressed while none of the 1225 hold bits are down,
					// selects the entry at its index. It counts only if the index is below mnuMax,
					// and then it acts like a select press.
					n = get_sc_key_idx(app.joyTrg & 17179852800L);
					if(app.mnuMax > n)
					{
						app.menu_csr = (short)n;
						key_flg = 1;
					}
				}

				if(((app.joyTrg & _KEY_DIR_SELECT) != 0) || (key_flg != 0))
				{
					app.selOpt = app.menu_csr;
					// 世界マップ飛び先候補
					if(app.selOpt < app.mnuMax)
					{
						// With an empty list (mnuMax 0), the select is ignored and selOpt returns
						// to 0.
						app.sftKeyChg = 3;

						snd_req_sub(app, KEY_DIR_11, 1);
						app.genFlg = 1;
						app.selAsk = 1;
						app.warp_cur = (short)app.selOpt;
					}
					else
					{
						app.selOpt = 0;
					}
				}
				// ポインティング＆キー入力での判定
				else
				{
					p_id = app.menu_csr;
					//ポインティング
					if((app.joyCnt & DEF_KEY_MOVE) != 0)
					{
						// Bits 129 step back, wrapping from 0 to mnuMax - 1; any other move steps
						// forward, wrapping to 0.
						if((app.joyCnt & 129L) != 0)
						{
							app.menu_csr--;
							if(app.menu_csr < 0)
							{
								app.menu_csr += app.mnuMax;
							}
						}
						else
						{
							app.menu_csr++;
							if(app.menu_csr >= app.mnuMax)
							{
								app.menu_csr = 0;
							}
						}
					}
					// サウンド
					if(p_id != app.menu_csr)
					{
						// The move sound plays only when the cursor really changed.
						snd_req_sub(app, KEY_DIR_10, 1);
					}
				}
			}
			else
			{
				// 行き先メッセージ
				if(((app.joyCnt & 1225L) == 0)
					&& ((app.joyTrg & 0xc000) != 0))
				{
					// In the confirm state, a direct key sets the answer. selAsk 0 means no and
					// returns to choosing.
					app.selAsk = get_sc_key_idx(app.joyTrg & 0xc000);
					key_flg = 1;
				}
				if(((app.joyTrg & _KEY_DIR_SELECT) != 0) || (key_flg != 0))
				{
					snd_req_sub(app, KEY_DIR_11, 1);
					
					app.sftKeyChg = 0;

					if(app.selAsk == 0)	//ダメ
					{
						app.genFlg = 0;
						
					}
					else
					{
						efe_wait_set(app, 1, 1, 0);

						// i is the chosen point's index into the world tables, taken from the list
						// built by world_data_init.
						i = app.shop_item_list[app.warp_cur];

						p_id = get_now_world(app);
						// n < len afterwards means the point is one of this world's towns. Only
						// towns whose jump x and y are both nonzero warp to those tiles (times
						// 60); every other case keeps the player's current position.
						short[] dEnt = new short[gameSystem.mini_map_town_point[p_id].Length];
						len = warp_list_make(app, dEnt, 1);

						for(n = 0; n < len; n++)
						{
							if(dEnt[n] == i)
							{
								break;
							}
						}
						// The map number is stored both plainly and shifted left by 2 for worpMap.
						app.scr_hensu[260] = gameSystem.world_map_jmp_tbl[i][2];
						app.worpMap = (short)(gameSystem.world_map_jmp_tbl[i][2] << 2);
						app.worpFlg = 2;
						if(n < len)
						{
							if((gameSystem.world_map_jmp_tbl[i][0] != 0) && (gameSystem.world_map_jmp_tbl[i][1] != 0))
							{
								app.worpPosX = gameSystem.world_map_jmp_tbl[i][0] * 60;
								app.worpPosY = gameSystem.world_map_jmp_tbl[i][1] * 60;
							}
							else
							{
								//マップ    
								app.worpPosX = app.gchr_x[app.plyIdx];
								app.worpPosY = app.gchr_y[app.plyIdx];
							}
						}
						else
						{
							//マップ    
							app.worpPosX = app.gchr_x[app.plyIdx];
							app.worpPosY = app.gchr_y[app.plyIdx];
						}
						//マップ    
						app.worpMuki = (sbyte)gameSystem.world_map_jmp_tbl[i][3];
						// scr_hensu[6] = 6 ends the menu in pha_world, which then loads the warp.
						app.scr_flg[KEY_DIR_23] = 0;
						app.scr_flg[65] = 0;
						app.selOpt = 0;
						app.scr_hensu[6] = 6;
					}
				}
				else if((app.joyCnt & 0x9L) != 0)
				{
					// + binds before &, so this toggles selAsk between 0 and 1.
					app.selAsk = app.selAsk + 1 & 1;
					snd_req_sub(app, KEY_DIR_10, 1);
				}
			}
		}

	}

	private void world_point_draw(GameLib app)
	{
		int i;
		int j;
		int x;
		int y;
		int off_x = 0;
		int off_y = 0;
		int cx = 0;
		int cy = 0;
		int idx = 0;
		int col;

		app.sync_time = 90;
		snd_on_off_chk(app);

		int curWorldType = get_now_world(app);
		col = 100;

		// アイキャッチ時の背景
		SprReqSubF(shared_data.all_img[1], -213, -64, -1, -1, -1, -1, 0, 0,
				(1386 / (float)Iget_image_width(1)), (768 / (float)Iget_image_height(1)), 0, -1, 0, 100, 100);

		menu_title_draw(app, 4, -screen_ofy, "探索地選択", 520);
		window_draw(app, 7, 554, 920, KEY_DIR_ANA_ALL3, USER_KEY_BUTTON_MAX, 0, 100);

		__setColor(app, 0xffffff);
		drawString_sub(app, "移動したい場所を選択してください",
				480, (554 + ((KEY_DIR_ANA_ALL3 - font_size) / 2)),
				9);
		__setColor(app, 0xf1e1c7);
		setShadowColor(app, 0);
		setHutiColor(app, 0);
		// First pass: draws a marker for each listed point. idx advances even when column 2 is
		// negative, so touch area 14 + idx matches the point's position in shop_item_list, which
		// uses the same filter and order.
		i = gameSystem.world_point_tbl.Length;
		idx = 0;
		for(j = 0; j < i; j++)
		{
			if((gameSystem.world_point_tbl[j][0] >= 0) && (gameSystem.world_point_tbl[j][1] >= 0)
				&& (curWorldType == gameSystem.world_point_tbl[j][4])
				&& (gameSystem.map_bit_tbl[j][0] != -1)
				&& (sint_bit_get(app, app.scr_hensu, 312, 3, (gameSystem.map_bit_tbl[j][0] + 1)) != 0)
			)
			{
				x = off_x + gameSystem.world_point_tbl[j][0];
				y = off_y + gameSystem.world_point_tbl[j][1];
				if(gameSystem.world_point_tbl[j][2] >= 0)
				{
					col = gameSystem.world_point_tbl[j][2];
					if(col >= 0)
					{
						col = gameSystem.point_col_tb[gameSystem.world_point_tbl[j][2]];

						// The current location overrides the marker with 622. The marker under the
						// cursor is tinted when sys_save[17] is nonzero.
						if(app.scr_hensu[258] == j)			// 所在地赤基底色
						{
							col = 622;
						}

						if((app.shop_item_list[app.menu_csr] == j) && (app.sys_save[17] != 0))
						{
							draw_ptn_sub2(app, col,
								(x - get_ptn_width(app, col) / 2), (y - get_ptn_height(app, col) / 2),
								100, 100, 0, 100, icade_col_par_get(),
								0, 0, 0, 0, 0, 0);
						}
						else
						{
							draw_ptn_sub2(app, col, (x - get_ptn_width(app, col) / 2), (y - get_ptn_height(app, col) / 2),
								100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
						}

						// The correction flag is off only for this registration and is then
						// restored.
						app.sys_key_req_hosei_flg = 0;
						sys_key_req(14 + idx, x - get_ptn_width(app, col) / 2, y - get_ptn_height(app, col) / 2, get_ptn_width(app, col), get_ptn_height(app, col), 1, 2);
						app.sys_key_req_hosei_flg = 1;
					}
				}
				idx++;
			}
		}
		setFont(0, 2);
		// Second pass: labels points whose column 3 is nonzero, in the small font. The larger font
		// is restored afterwards.
		for(j = 0; j < i; j++)
		{
			if((gameSystem.world_point_tbl[j][0] >= 0) && (gameSystem.world_point_tbl[j][1] >= 0)
				&& (curWorldType == gameSystem.world_point_tbl[j][4])
				&& (gameSystem.map_bit_tbl[j][0] != -1)
				&& (sint_bit_get(app, app.scr_hensu, 312, 3, (gameSystem.map_bit_tbl[j][0] + 1)) != 0)
			)
			{
				x = off_x + gameSystem.world_point_tbl[j][0] + cx;
				y = off_y + gameSystem.world_point_tbl[j][1] + cy;
				if(gameSystem.world_point_tbl[j][3] != 0)
				{
					col = get_str_width(gameSystem.mini_map_str[j]) + 10;	//10補正
					if(((gameSystem.world_point_str_pos_tbl[j, 0] & 0x8000) != 0)
						&& ((gameSystem.world_point_str_pos_tbl[j, 0] & 0x4000) == 0))	// 設定済みかつ絶対座標なら
					{
						int px;
						int py;

						// Bit 15 set and bit 14 clear mark an absolute label position in the low
						// 11 bits (0 to 2047). The box width is the text width plus 10.
						px = gameSystem.world_point_str_pos_tbl[j, 0] & 0x07ff;
						py = gameSystem.world_point_str_pos_tbl[j, 1] & 0x07ff;

						sub_window_draw(app, px - (col / 2), py - ((KEY_DIR_12 - font_size) / 2), col, 1);

						drawString_sub(app, gameSystem.mini_map_str[j],
							px,
							py,
							9);
					}
					else
					{
						// Otherwise the entries are offsets from the point, with a fixed 162-wide
						// box centred by subtracting 81.
						sub_window_draw(app, x + gameSystem.world_point_str_pos_tbl[j, 0] - 81,
							y + gameSystem.world_point_str_pos_tbl[j, 1] - ((KEY_DIR_12 - font_size) / 2),
							162, 1);

						drawString_sub(app, gameSystem.mini_map_str[j],
							x + gameSystem.world_point_str_pos_tbl[j, 0],
							y + gameSystem.world_point_str_pos_tbl[j, 1],
							9);
					}
				}
			}
		}
		setFont(0, KEY_DIR_10);

		if(app.genFlg != 0)	// 行き先を選択した後
		{
			// Once a point is chosen, the screen is dimmed with 0x7f000000 and the yes/no dialog
			// shows the point's name. The dialog cursor is (selAsk + 1) & 1.
			string[] mst = new string[2];
			mst[0] = string.Format(gameSystem.menu_sel_str_tbl[66][0], gameSystem.mini_map_str[app.shop_item_list[app.warp_cur]]);
			mst[1] = gameSystem.menu_sel_str_tbl[66][1];

			// 行き先をロードする時
			// 行き先の画面をフェードさせる(少し暗く)
			fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);

			sel_window_draw(app, 146, 140, mst, gameSystem.menu_sel_ans_str_tbl[66], 2, (app.selAsk + 1 & 1), KEY_DIR_1, 1, 0);
		}

		// Effects are drawn only when a flag is nonzero and its 0x80 bit is clear.
		if(((app.efe_draw_flg != 0) && ((app.efe_draw_flg & 0x80) == 0))
		|| ((app.efe_fade_draw_flg != 0) && ((app.efe_fade_draw_flg & 0x80) == 0)))
		{
			efe_draw(app);
		}
	}

/************************************************/
/* 安堵度管理タイプ処理							*/
/************************************************/
	public void yodomi_add(GameLib app)
	{
		// Adds to the counter in scr_hensu[3498] unless soubi_kouka_chk(app, -1, 0xcd) is nonzero.
		// It then converts the counter to a percent in scr_hensu[175] and may queue a talk from
		// yodomi_event_tbl. Update_Counter(1097) runs on every call.
		int i1;
		int ret = 0;
		int area_id;

		// オプションによる討伐抑制
		if(soubi_kouka_chk(app, -1, 0xcd) == 0)
		{
			area_id = Project3D.FieldManager.AreaID;
			// Areas past the end of the map's row use the row's last amount.
			if(area_id >= gameSystem.yodomi_add_tbl[app.scr_hensu[299]].Length)
			{
				area_id = gameSystem.yodomi_add_tbl[app.scr_hensu[299]].Length - 1;
			}
			if(gameSystem.yodomi_add_tbl[app.scr_hensu[299]][area_id] > 0)
			{
				int i = gameSystem.yodomi_add_tbl[app.scr_hensu[299]][area_id];
				// When scr_hensu[269] is 3, the amount is halved but stays at least 1: 3 gives 1,
				// 1 gives 1.
				if((i > 0) && (app.scr_hensu[269] == 3))
				{
					i /= 2;
					if(i == 0)
					{
						i = 1;
					}
				}
				app.scr_hensu[3498] += (short)i;
				// The cap is 3000 while scr_hensu[KEY_DIR_7] is below KEY_DIR_ANA_ALL, and 20000
				// in every case.
				if(app.scr_hensu[KEY_DIR_7] < KEY_DIR_ANA_ALL)
				{
					i1 = 3000;
					if(app.scr_hensu[3498] > i1)
					{
						app.scr_hensu[3498] = (short)i1;
					}
				}
				if(app.scr_hensu[3498] > 20000)
				{
					app.scr_hensu[3498] = 20000;
				}
			}
		}
		// Percent of 20000, rounded down, but at least 1 once the counter is above 0. For example,
		// 9000 gives 45 and 150 gives 1.
		app.scr_hensu[175] = (short)((app.scr_hensu[3498] / 20000f) * 100);
		if((app.scr_hensu[3498] > 0) && (app.scr_hensu[175] == 0))
		{
			app.scr_hensu[175] = 1;
		}

		// Entries are triples of percent, index and kind. Index -1 fires on any matching percent.
		// Kind 0 needs scr_hensu[index] to be 0, any other kind needs scr_flg[index] to be 0.
		for(i1 = 0; i1 < (gameSystem.yodomi_event_tbl.Length / 3); i1++)
		{
			if(gameSystem.yodomi_event_tbl[i1 * 3] == app.scr_hensu[175])
			{
				if(gameSystem.yodomi_event_tbl[i1 * 3 + 1] == -1)	// 無条件で会話
				{
					ret = 1;
					break;
				}
				if(gameSystem.yodomi_event_tbl[i1 * 3 + 2] == 0)	// 変数式
				{
					if(app.scr_hensu[gameSystem.yodomi_event_tbl[i1 * 3 + 1]] == 0)
					{
						ret = 1;
						break;
					}
				}
				else	// フラグ式
				{
					if(app.scr_flg[gameSystem.yodomi_event_tbl[i1 * 3 + 1]] == 0)
					{
						ret = 1;
						break;
					}
				}
			}
		}
		// A talk is queued only when none is pending (-1).
		if((ret != 0) && (app.next_talk_chk == -1))
		{
			app.next_talk_chk = 0x3;
		}

		Update_Counter(app, 1097, 1);
	}

	private void yodomi_win_draw(GameLib app, int x, int y)
	{
		//ウィンドウ
		draw_ptn(app, 616, x, y);
		//ゲージ画像
		stat_gage_draw3(app, app.scr_hensu[3498], 20000L, (x + KEY_DIR_22), ((y + 10)), 2, 70, KEY_DIR_2);
		// The gauge shows scr_hensu[3498] out of 20000, followed by the percent value.
		__setColor(app, 0xffffff);
		draw_kazu_str_sub(app, app.scr_hensu[175], 1, (x + 140) - KEY_DIR_SC_UP, (y + 6), 0, 8, KEY_DIR_SC_UP);	// 数字，安堵度
		drawString_sub(app, "%", x + 140, y + 6, 8);					// %
	}

	private void timelimit_win_draw(GameLib app, int x, int y)
	{
		int time;
		int h;
		int m;
		int s;

		//ウィンドウ
		draw_ptn(app, 616, x, y);
		draw_ptn(app, 617, x + KEY_DIR_24, y + 4);

		// The float seconds are truncated and split: 3725 gives 1, 2, 5.
		time = (int)(app.timelimit);
		h = time / 3600;
		time = time % 3600;
		m = time / 60;
		time = time % 60;
		s = time;

		time_draw(app, x + 140, y + 6, 0, h, m, s);
	}

/************************************************/
/* 制限時間系関数								*/
/************************************************/

	private void time_limit_clr(GameLib app)
	{
		// scr_hensu[261] is reset only if it holds 3, the value the timer functions write; any
		// other value is kept.
		app.timelimit = 0;
		app.scr_hensu[176] = 0;	// 表示フラグOFF
		app.scr_hensu[177] = 0;	// タイムアップフラグOFF
		if(app.scr_hensu[261] == 3)
		{
			app.scr_hensu[261] = 0;
		}
	}

	private void time_limit_set(GameLib app, int second)
	{
		// scr_hensu[261] is raised to 3 only from 0.
		app.timelimit = second;
		app.scr_hensu[176] = 1;	// 表示フラグON
		app.scr_hensu[177] = 0;	// タイムアップフラグOFF
		if(app.scr_hensu[261] == 0)
		{
			app.scr_hensu[261] = 3;
		}
	}

	private void time_limit_ctrl(GameLib app)
	{
		// Counts down by frame time. Reaching exactly 0 is not yet a timeout; only going below 0
		// is.
		app.timelimit -= Time.deltaTime;
		if(app.timelimit < 0f)
		{
			app.timelimit = 0;
			app.scr_hensu[176] = 0;	// 表示フラグOFF
			app.scr_hensu[177] = 1;	// タイムアップフラグON
			// On timeout, scr_hensu[0] becomes 3 and isTimeUp is set; the timer stays at 0.
			app.scr_hensu[0] = 3;
			if(app.scr_hensu[261] == 3)
			{
				app.scr_hensu[261] = 0;
			}
			isTimeUp = true;
		}
		else
		{
			if(app.scr_hensu[261] == 0)
			{
				app.scr_hensu[261] = 3;
			}
		}
	}

	private int emy_group_quest_chg(GameLib app, int map_no, int put_no)
	{
		// Returns put_no unless scr_flg[465] is 1 and map_no is 9, in which case it returns
		// KEY_DIR_6.
		int quest_num = put_no;

		//スケジル クエスト発生フラグ
		if ((app.scr_flg[465] == 1) && (map_no == 9))
		{
			quest_num = KEY_DIR_6;
		}
		return quest_num;
	}

	private int chk_flg_on(GameLib app, int st, int ed)
	{
		// Returns the first nonzero flag value from st through ed inclusive, or 0.
		for(int i = st; i <= ed; i++)
		{
			if(app.scr_flg[i] != 0)
			{
				return app.scr_flg[i];
			}
		}
		return 0;
	}

	private int chk_flg_on_senmetu(GameLib app)
	{
		int bit_bf;

		// scr_flg[159] = v selects flag 70 + v, so v = 3 reads flag 73. A v of 0 or below returns
		// -1.
		bit_bf = app.scr_flg[159] - 1 + 71;

		if (bit_bf < 71)
		{
			return -1;
		}

		if (app.scr_flg[bit_bf] != (sbyte)0)
		{
			return app.scr_flg[bit_bf];
		}
		return 0;
	}

	private void chk_flg_set(GameLib app, int st, int ed, int num)
	{
		// Writes num to every flag from st through ed inclusive.
		for(int i = st; i <= ed; i++)
		{
			app.scr_flg[i] = (sbyte)num;
		}
	}
	
	private void chk_flg_set_senmetu(GameLib app, int num)
	{
		int p;

		// Writes the same flag chosen by chk_flg_on_senmetu (0x47 is 71). Nothing is written while
		// scr_flg[159] is 0.
		if (app.scr_flg[159] != (sbyte)0)
		{
			p = (app.scr_flg[159] - 1) + 0x47;
			app.scr_flg[p] = (sbyte)num;
		}
	}

	private void chk_flg_rnd_senmetu(GameLib app, int num)
	{
		int p;

		// num 0 returns early, which keeps the modulo below from dividing by zero.
		if ((num == 0) || (app.scr_flg[159] == (sbyte)0))
		{
			return;
		}
		p = (app.scr_flg[159] - 1) + 0x47;
		if (app.scr_flg[p] == (sbyte)1)
		{
			// A flag at exactly 1 becomes 100 + srnd % num; num 5 gives 100 to 104.
			num = (srnd(app) % num) + 0x64;
			app.scr_flg[p] = (sbyte)num;
		}
	}

	private void chk_flg_rnd(GameLib app, int st, int ed, int num)
	{
		int i;

		// Same rule as chk_flg_rnd_senmetu, over every flag from st through ed.
		if(num == 0)
		{
			return;
		}

		for(i = st; i <= ed; i++)
		{
			if(app.scr_flg[i] == 1)
			{
				app.scr_flg[i] = (sbyte)((srnd(app) % num) + 100);
			}
		}
	}
	
	private void all_ply_kaifuku(GameLib app)
	{
		int chid;
		int i;
		
		// Party slots are scr_hensu[269..274]; a negative entry is an empty slot.
		for(i = 0; i < 6; i++) {
			chid = app.scr_hensu[269 + i];
			if(chid >= 0)
			{
				// For each member, sint_set2 stores chr_para_get(chid, 8) at 394 + chid and 1115 +
				// chid. Entry 410 becomes the sum of entries 418, 554 and 730, entry 1040 keeps
				// only bit 0x4000, and entry 792 is copied to 800.
				sint_set2(app, app.scr_hensu, 394 + chid,
					1115 + chid, chr_para_get(app, chid, 8));
				app.scr_hensu[410 + chid] = (short)(app.scr_hensu[418 + chid]
					+ app.scr_hensu[554 + chid]
					+ app.scr_hensu[730 + chid]);	// U2
				app.scr_hensu[1040 + chid] = (short)(app.scr_hensu[1040 + chid] & 0x4000);	// U2
				app.scr_hensu[800 + chid] = app.scr_hensu[792 + chid];	// U2
			}
		}
	}

	/// <summary>
	/// ファイルからのDL　パラメータを初期値で初期化
	/// </summary>
	/// <param name="app"></param>
	private void file_down_init(GameLib app)
	{
		// Resets the index, count, retries and progress before a new set of files.
		data_download_idx = 0;					// DLファイルのIndex
		data_download_max = 0;					// 最大DL数
		data_download_retry_cnt = 0;			// Retry回数
		data_download_progress = 0;				// DL進捗(データ量単位)
		data_download_progress_add = 0;			// DL進捗(100になる前の進捗)
		data_download_progress_time_out = 0;	// Timeout用カウンタ
		data_download_progress_keep = 0;		// 100になるまでの加算値

		data_download_hash_chk_flg = 0;
		final_gage_len = 0;
	}

	/// <summary>
	/// ファイルのDLセット
	/// </summary>
	/// <param name="app"></param>
	/// <param name="file_name"></param>
	private void file_down_set(GameLib app, string file_name)
	{
		// Only one file is queued. coroutine_make_flg = 5 requests the start, and the end flag is
		// cleared so an old result is not read as this file's.
		data_download_max = 1;	// DLするファイル数をセット

		// DL開始
		coroutine_make_flg = 5;

		data_download_end_flg = 0;					// ファイルダウンロード終了フラグ
		data_download_progress_add = 0;				// 進捗100になるまで
		data_download_progress_time_out = 0;		// 一定時間、進捗が動かなければTimeout
		data_download_progress_keep = 0;			// 進捗バー加算量

		app.download_file_name = file_name;
		app.download_text = null;
	}

	// ファイルのDLステートを受け取る
	/// <summary>
	/// ファイルのDLステートを受け取る
	/// </summary>
	/// <param name="app"></param>
	/// <returns></returns>
	private int file_down_get_state(GameLib app)
	{
		// Returns 0 when nothing is queued, 1 while busy, 2 after the last file, and -1 after more
		// than 3 retries.
		int ret = 0;

	if (data_download_max > 0)
	{
		ret = 1;
		if (data_download_end_flg != 0)
		{
			data_download_progress_add = 0;
			data_download_progress_time_out = 0;
			data_download_progress_keep = 0;

			// End flag 1 is success: progress grows by 100 per file and the next file is requested
			// until idx reaches max.
			if (data_download_end_flg == 1)	// エラーなし
			{
				data_download_retry_cnt = 0;	// Retry回数リセット

				data_download_progress += 100;							// DL進捗(データ量単位)
				data_download_idx++;
				if (data_download_idx >= data_download_max)					// DL完了
				{
					ret = 2;
				}
				else
				{
					// 次のファイルダウンロード
					coroutine_make_flg = 5;
				}
				data_download_end_flg = 0;
			}
			else	// エラーあり
			{
				// Any other end flag is a failure. It blocks the calling thread for one second,
				// then retries. The fourth consecutive failure gives -1 and leaves the end flag
				// set.
				System.Threading.Thread.Sleep(1000);	// 1000ms ウェイト
				data_download_retry_cnt++;				// Retry回数追加
				if (data_download_retry_cnt > 3)	// リトライ回数をチェック
				{
					ret = -1;
				}
				else
				{
					coroutine_make_flg = 5;
					data_download_end_flg = 0;
				}
			}
		}
	}

	return ret;
}
}
