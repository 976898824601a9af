#if UNITY_ANDROID
using UnityEngine.Android;
#endif


public partial class gameSystem
{
    private int[][] ply_act_ach_tbl = new int[][] { new int[] { 0, 18, 17, 16, 15, 14, 13, 12, 13, 14, 15, 16, 17, 18, 0, 0, 0, 0, 0, 0, 0, 0 }, new int[] { 0, 25, 24, 23, 22, 21, 20, 19, 20, 21, 22, 23, 24, 25, 0, 0, 0, 0, 0, 0, 0, 0 }, new int[] { 0, 40, 39, 38, 37, 36, 35, 34, 33, 32, 40, 39, 38, 37, 36, 35, 34, 33, 32, 0, 0, 0 }};
	private int ply_act_go(GameLib app, int chr_idx)
	{
		int ret = 0;
		int mod;
		int add_y;
		int chr_i;
		int talk_flg;
		int arrIdx;
		int diff;
		int center_x;
		int bottom_y;
		int speed;
		
		if(chr_idx < 2)
		{
			arrIdx = (chr_idx + 1) * 2;
			if(chr_idx == app.plyIdx && app.gchr_hp[chr_idx] == 0)
			{
				return 1;
			}
		}
		else
		{
			arrIdx = 0;
		}
		
		chr_i = 0;
		app.ply_act_time_out++;
		if(chr_idx > 2 && ((app.scr_hensu[3700]) & KEY_DIR_2) > 0)
		{
			return 1;
		}
		if((app.scr_hensu[3700] & 4096) > 0 && chr_idx != app.plyIdx)
		{
			return 1;
		}
		if(app.ply_act_flg == 4)
		{
			if(app.gchr_y[chr_idx] >= app.ply_act_mov_pos[arrIdx + 1])
			{
				if(chr_idx == 1)
				{
					app.ply_act_flg = 2;
				}
				else
				{
					app.ply_act_flg = 3;
				}
				ply_act_init(app, chr_idx, (int)app.ply_act_flg);
			}
			else
			{
				add_y = 10;
				app.gchr_y[chr_idx] = app.gchr_object_y[chr_idx] = (short)((int)app.gchr_object_y[chr_idx] + add_y);
			}
		}
		else if(app.ply_act_flg == 2 || app.ply_act_flg == 3)
		{
			center_x = (int)app.gchr_x[chr_idx] + (int)app.gchr_atr_size_x[chr_idx] / 2;
			bottom_y = (int)app.gchr_y[chr_idx] + ((int)app.gchr_atr_size_y[chr_idx] - 1);
			if(center_x >= (int)app.ply_act_mov_pos[arrIdx] - 8 && center_x <= (int)app.ply_act_mov_pos[arrIdx] + 8 && bottom_y >= (int)app.ply_act_mov_pos[arrIdx + 1] - 8 && bottom_y <= (int)app.ply_act_mov_pos[arrIdx + 1] + 8)
			{
				app.gchr_x[chr_idx] = app.gchr_object_x[chr_idx] = (short)(app.ply_act_mov_pos[arrIdx] - app.gchr_atr_size_x[chr_idx] / 2);
				app.gchr_y[chr_idx] = app.gchr_object_y[chr_idx] = (short)(app.ply_act_mov_pos[arrIdx + 1] - ((int)app.gchr_atr_size_y[chr_idx] - 1));
				if(chr_idx < 2)
				{
					app.ply_fmov_x[chr_idx] = (int)app.gchr_x[chr_idx] << 16;
					app.ply_fmov_y[chr_idx] = (int)app.gchr_y[chr_idx] << 16;
				}
				app.gchr_spd_x[chr_idx] = 0;
				app.gchr_spd_y[chr_idx] = 0;
				app.ply_act_flg = -1;
			}
			else
			{
				if(center_x < (int)app.ply_act_mov_pos[arrIdx] - 8 || center_x > (int)app.ply_act_mov_pos[arrIdx] + 8)
				{
					app.gchr_x[chr_idx] = app.gchr_object_x[chr_idx] = (short)((int)app.gchr_object_x[chr_idx] + (int)app.gchr_spd_x[chr_idx] / KEY_DIR_18);
					if((int)app.gchr_spd_x[chr_idx] / KEY_DIR_18 == 0)
					{
						app.gchr_x[chr_idx] = (short)((int)app.ply_act_mov_pos[arrIdx] - (int)app.gchr_atr_size_x[chr_idx] / 2);
					}
					if(chr_idx < 2)
					{
						app.ply_fmov_x[chr_idx] = (int)app.gchr_x[chr_idx] << 16;
					}
				}
				if(bottom_y < (int)app.ply_act_mov_pos[arrIdx + 1] - 8 || bottom_y > (int)app.ply_act_mov_pos[arrIdx + 1] + 8)
				{
					app.gchr_y[chr_idx] = app.gchr_object_y[chr_idx] = (short)((int)app.gchr_object_y[chr_idx] + (int)app.gchr_spd_y[chr_idx] / KEY_DIR_18);
					if((int)app.gchr_spd_y[chr_idx] / KEY_DIR_18 == 0)
					{
						app.gchr_y[chr_idx] = (short)((int)app.ply_act_mov_pos[arrIdx + 1] - ((int)app.gchr_atr_size_y[chr_idx] - 1));
					}
					if(chr_idx < 2)
					{
						app.ply_fmov_y[chr_idx] = (int)app.gchr_y[chr_idx] << 16;
					}
				}
			}
		}
		else if(app.ply_act_flg == 6)
		{
			if(chr_idx == app.ply_sub_num && ((app.scr_hensu[3700] & 4) > 0))
			{
				return 1;
			}
			if(app.throw_ofs > 0)
			{
				if(app.gchr_spd_y[chr_idx] > 0)
				{
					app.throw_ofs = (short)((int)app.throw_ofs - (int)app.gchr_spd_y[chr_idx]);
				}
				else
				{
					app.throw_ofs = (short)((int)app.throw_ofs + (int)app.gchr_spd_y[chr_idx]);
				}
			}
			if(app.throw_ofs < 0)
			{
				app.throw_ofs = 0;
			}
			app.gchr_y[chr_idx] = app.gchr_object_y[chr_idx] = (short)(app.gchr_object_y[chr_idx] + app.gchr_spd_y[chr_idx]);
			if(app.ply_act_mov_sub[arrIdx + 1] != 0)
			{
				diff = (int)app.ply_act_mov_pos[arrIdx] - app.gchr_x[chr_idx];
				if(diff < 0)
				{
					diff = (int)diff * -1;
					if(diff > KEY_DIR_2)
					{
						diff = KEY_DIR_2;
					}
					app.gchr_x[chr_idx] = (short)((int)app.gchr_x[chr_idx] - diff);
					app.gchr_object_x[chr_idx] = app.gchr_x[chr_idx];
					if(chr_idx < 2)
					{
						app.ply_fmov_x[chr_idx] = (int)app.gchr_x[chr_idx] << 16;
					}
				}
				else if(diff > 0)
				{
					if(diff > KEY_DIR_2)
					{
						diff = KEY_DIR_2;
					}
					app.gchr_x[chr_idx] = (short)((int)app.gchr_x[chr_idx] + diff);
					app.gchr_object_x[chr_idx] = app.gchr_x[chr_idx];
					if(chr_idx < 2)
					{
						app.ply_fmov_x[chr_idx] = (int)app.gchr_x[chr_idx] << 16;
					}
				}
				if(app.ply_act_time_out > KEY_DIR_26 || app.gchr_y[chr_idx] <= (int)app.ply_act_mov_sub[arrIdx + 1])
				{
					app.ply_act_time_out = 0;
					app.gchr_y[chr_idx] = app.gchr_object_y[chr_idx] = app.ply_act_mov_sub[arrIdx + 1];
					app.ply_act_mov_sub[arrIdx + 1] = 0;
					if((int)app.gchr_muki[app.plyIdx] == 1)
					{
						app.gchr_spd_y[chr_idx] = (short)(-(int)app.gchr_spd_y[chr_idx] / 2);
					}
					else
					{
						app.gchr_spd_y[chr_idx] = (short)((int)app.gchr_spd_y[chr_idx] * -1 * 2);
					}
				}
			}
			else
			{
				diff = (int)app.ply_act_mov_pos[arrIdx] - app.gchr_x[chr_idx];
				if(diff < 0)
				{
					diff = (int)diff * -1;
					if(diff > KEY_DIR_2)
					{
						diff = KEY_DIR_2;
					}
					app.gchr_x[chr_idx] = (short) ((int)app.gchr_x[chr_idx] - diff);
					app.gchr_object_x[chr_idx] = app.gchr_x[chr_idx];
					if(chr_idx < 2)
					{
						app.ply_fmov_x[chr_idx] = (int)app.gchr_x[chr_idx] << 16;
					}
				}
				else if(diff > 0)
				{
					if(diff > KEY_DIR_2)
					{
						diff = KEY_DIR_2;
					}
					app.gchr_x[chr_idx] = (short) ((int)app.gchr_x[chr_idx] + diff);
					app.gchr_object_x[chr_idx] = app.gchr_x[chr_idx];
					if(chr_idx < 2)
					{
						app.ply_fmov_x[chr_idx] = (int)app.gchr_x[chr_idx] << 16;
					}
				}
				if(app.ply_act_time_out > KEY_DIR_26 || app.gchr_y[chr_idx] >= app.ply_act_mov_pos[arrIdx + 1])
				{
					app.ply_act_time_out = 0;
					mod = app.scr_hensu[3700];
					app.gchr_x[chr_idx] = app.gchr_object_x[chr_idx] = app.ply_act_mov_pos[arrIdx];
					app.gchr_y[chr_idx] = app.gchr_object_y[chr_idx] = app.ply_act_mov_pos[arrIdx + 1];
					if(chr_idx < 2)
					{
						app.ply_fmov_x[chr_idx] = (int)app.gchr_x[chr_idx] << 16;
						app.ply_fmov_y[chr_idx] = (int) app.gchr_y[chr_idx] << 16;
					}
					ret = 99;
					ply_act_end(app, chr_idx);
					if(app.gchr_char_type[chr_idx] == 0)
					{
						if((mod & 16) == 0)
						{
							app.scr_hensu[3700] = (short) ((int)app.scr_hensu[3700] | 2);
							ply_main_chg(app);
						}
						else
						{
							ret = 0;
							if((mod & 2) > 0)
							{
								ret = 1;
							}
						}
					}
					else if(app.gchr_char_type[chr_idx] == 1 && app.gchr_dmg[chr_idx] == -1)
					{
						app.gchr_dmg[chr_idx] = 0;
					}
				}
			}
		}
		else if(app.ply_act_flg == 7)
		{
			if(chr_idx == app.ply_sub_num && ( ((app.scr_hensu[3700] & 4) > 0) ))
			{
				return 1;
			}
			if(app.throw_ofs > 0)
			{
				if(app.gchr_spd_y[chr_idx] > 0)
				{
					app.throw_ofs = (short)((int)app.throw_ofs - (int)app.gchr_spd_y[chr_idx]);
				}
				else
				{
					app.throw_ofs = (short)((int)app.throw_ofs + (int)app.gchr_spd_y[chr_idx]);
				}
			}
			if(app.throw_ofs < 0)
			{
				app.throw_ofs = 0;
			}
			speed = 0;
			switch(app.ply_act_ach_max)
			{
				case 5:
					speed = 1;
					break;
				case 6:
					speed = 2;
					break;
				case 7:
					speed = 2;
					break;
			}
			app.gchr_x[chr_idx] = app.gchr_object_x[chr_idx] = (short)((int)app.gchr_object_x[chr_idx] + app.gchr_spd_x[chr_idx]);
			app.gchr_y[chr_idx] = app.gchr_object_y[chr_idx] = (short)((int)app.gchr_object_y[chr_idx] + ply_act_ach_tbl[speed][(int)app.ply_act_ach_cnt]);
			if(chr_idx < 2)
			{
				app.ply_fmov_x[chr_idx] = (int)app.gchr_x[chr_idx] << 16;
				app.ply_fmov_y[chr_idx] = (int)app.gchr_y[chr_idx] << 16;
			}
			app.ply_act_ach_cnt++;
			if(app.ply_act_time_out > KEY_DIR_26 || (int)app.ply_act_ach_cnt > (int) app.ply_act_ach_max)
			{
				app.ply_act_time_out = 0;
				mod = app.scr_hensu[3700];
				app.gchr_x[chr_idx] = app.gchr_object_x[chr_idx] = app.ply_act_mov_pos[arrIdx];
				app.gchr_y[chr_idx] = app.gchr_object_y[chr_idx] = app.ply_act_mov_pos[arrIdx + 1];
				if(chr_idx < 2)
				{
					app.ply_fmov_x[chr_idx] = (int)app.gchr_x[chr_idx] << 16;
					app.ply_fmov_y[chr_idx] = (int)app.gchr_y[chr_idx] << 16;
				}
				ret = 99;
				ply_act_end(app, chr_idx);
				if(app.gchr_char_type[chr_idx] == 0)
				{
					if((mod & 16) == 0)
					{
						app.scr_hensu[3700] = (short) ((int)app.scr_hensu[3700] | 2);
						ply_main_chg(app);
					}
					else
					{
						ret = 0;
						if((mod & 2) > 0)
						{
							ret = 1;
						}
					}
				}
				else if(app.gchr_char_type[chr_idx] == 1 && app.gchr_dmg[chr_idx] == -1)
				{
					app.gchr_dmg[chr_idx] = 0;
				}
			}
		}
		else if(app.ply_act_flg == 9)
		{
			speed = (int)app.gchr_spd[chr_idx];
			if(speed == 0)
			{
				speed = 5;
			}
			app.gchr_y[chr_idx] = app.gchr_object_y[chr_idx] = (short) ((int)app.gchr_object_y[chr_idx] + speed);
			if(app.ply_act_time_out > KEY_DIR_26 || app.gchr_y[chr_idx] >= app.gchr_object_y[app.plyIdx])
			{
				app.ply_act_time_out = 0;
				app.gchr_y[chr_idx] = app.gchr_object_y[chr_idx] = app.gchr_object_y[app.plyIdx];
				ret = 99;
				chr_i = 9;
				if(app.gchr_char_type[chr_idx] == 0)
				{
					ret = 0;
				}
				else if(app.gchr_char_type[chr_idx] == 1)
				{
					if(app.gchr_dmg[chr_idx] == -1)
					{
						app.gchr_dmg[chr_idx] = 0;
					}
					ret = 0;
				}
				
				if(ret != 0 && (((int) app.scr_hensu[3700]) & 8) != 0)
				{
					chr_lift_save(app, (short)app.scr_hensu[299], (short)app.scr_hensu[300], chr_idx, 0);
				}
				ply_act_end(app, chr_idx);
			}
		}
		else if (app.ply_act_flg >= 11 && app.ply_act_flg <= KEY_DIR_SC_DN)
		{
		    mod = sub_dis_get(app, (int) app.gchr_x[chr_idx], (int) app.gchr_y[chr_idx], (int) app.ply_act_mov_pos[arrIdx], (int) app.ply_act_mov_pos[arrIdx + 1]);
			if(chr_idx < 2)
			{
				app.draw_fall_line = (int) app.draw_fall_line_fall[chr_idx];
			}
			if(app.ply_act_time_out > KEY_DIR_26 || (mod <= KEY_DIR_2 || mod >= (int)app.inhala_dis) || app.draw_fall_line != 0)
			{
				if(app.ply_act_num == chr_idx || (chr_idx < 2 && (app.scr_hensu[3700] & 4096) != 0))
				{
					int plyNum = -1;
					if (chr_idx == 0)
					{
						if((app.scr_hensu[3700] & 4) != 0 || ((app.scr_hensu[3700] & 8) != 0 && app.old_ply_act_num != -1))
						{
							if(app.old_ply_act_num != -1)
							{
								plyNum = app.old_ply_act_num;
								if(app.gchr_char_type[plyNum] == 1)
								{
									if(app.gchr_dmg[plyNum] == -1)
									{
										app.gchr_dmg[plyNum] = 0;
									}
									plyNum = app.old_ply_act_num = -1;
								}
							}
							else
							{
								plyNum = 1;
							}
							
							if(plyNum != -1)
							{
								int x_pos = (int)app.ply_act_mov_pos[arrIdx];
								int y_pos = (int)app.gchr_y[plyNum] - (int)app.gchr_y[chr_idx];
								y_pos += (int)app.ply_act_mov_pos[arrIdx + 1];
								app.gchr_x[plyNum] = app.gchr_object_x[plyNum] = (short)x_pos;
								app.gchr_y[plyNum] = app.gchr_object_y[plyNum] = (short)y_pos;
							}
						}
					}
					
					app.ply_act_time_out = 0;
					app.gchr_x[chr_idx] = app.gchr_object_x[chr_idx] = app.ply_act_mov_pos[arrIdx];
					app.gchr_y[chr_idx] = app.gchr_object_y[chr_idx] = app.ply_act_mov_pos[arrIdx + 1];
					if(chr_idx < 2)
					{
						app.ply_fmov_x[chr_idx] = (int)app.gchr_x[chr_idx] << 16;
						app.ply_fmov_y[chr_idx] = (int)app.gchr_y[chr_idx] << 16;
					}
					
					if(app.ply_act_flg != KEY_DIR_SC_DN)
					{
						app.chr_eve_num = chr_idx;
						app.draw_fall_line = (int)app.gchr_y[chr_idx] + (int)app.gchr_atr_size_y[chr_idx] + 2;
						app.chr_eve_fal_siz++;
						app.gchr_y[chr_idx] = app.gchr_object_y[chr_idx] = (short) ((int)app.gchr_object_y[chr_idx] + app.chr_eve_fal_siz);
						if(plyNum != -1)
						{
							app.chr_eve_num_sub = plyNum;
							app.gchr_y[plyNum] = app.gchr_object_y[plyNum] = (short) ((int)app.gchr_object_y[plyNum] + app.chr_eve_fal_siz);
						}
						if(chr_idx < 2)
						{
							app.draw_fall_line_fall[chr_idx] = app.draw_fall_line;
						}
					}
					
					if(app.draw_fall_line == 0 || app.chr_eve_fal_siz >= 10)
					{
						ply_act_end(app, chr_idx);
						if(chr_idx == app.plyIdx)
						{
							app.separate_flg = 1;
						}
						if((chr_idx < 2 && (app.scr_hensu[3700] & 2) != 0) && (app.scr_hensu[3700] & 128) != 0)
						{
							app.worpPosX = app.scr_hensu[3732 + app.plyIdx];
							app.worpPosY = app.scr_hensu[3734 + app.plyIdx];
							app.gchr_make_x[app.plyIdx] = app.scr_hensu[3714 + app.plyIdx] = (short)app.worpPosX;
							app.gchr_make_y[app.plyIdx] = app.scr_hensu[3716 + app.plyIdx] = (short)app.worpPosY;
							app.gchr_make_x[app.ply_sub_num] = app.scr_hensu[3714 + app.ply_sub_num] = app.scr_hensu[3732 + app.ply_sub_num];
							app.gchr_make_y[app.ply_sub_num] = app.scr_hensu[3716 + app.ply_sub_num] = app.scr_hensu[3734 + app.ply_sub_num];
							worp_pos_para_set(app, app.plyIdx);
							app.worpPosX = app.scr_hensu[3732 + app.plyIdx];
							app.worpPosY = app.scr_hensu[3734 + app.plyIdx];
							app.worpMuki = app.gchr_muki[app.plyIdx];
							app.worpMap = app.scr_hensu[3730 + app.plyIdx];
							app.scr_hensu[6] = 6;
							app.local_map_jmp = -1;
						}
						else
						{
							if(chr_idx == app.plyIdx)
							{
								app.mapEV_clr_cansel = 2;
							}
							worp_pos_para_set(app, chr_idx);
						}
					}
				}
			}
			else
			{
				app.gchr_x[chr_idx] = app.gchr_object_x[chr_idx] = (short) ((int)app.gchr_object_x[chr_idx] + ((int)app.gchr_spd_x[chr_idx] / KEY_DIR_18));
				app.gchr_y[chr_idx] = app.gchr_object_y[chr_idx] = (short) ((int)app.gchr_object_y[chr_idx] + ((int)app.gchr_spd_y[chr_idx] / KEY_DIR_18));
				if(chr_idx < 2)
				{
					app.ply_fmov_x[chr_idx] = (int)app.gchr_x[chr_idx] << 16;
					app.ply_fmov_y[chr_idx] = (int)app.gchr_y[chr_idx] << 16;
				}
			}
			app.inhala_dis = mod;
		}
		
		
		if(chr_idx != app.ply_act_num && ((app.scr_hensu[3700] & KEY_DIR_SC_UP) > 0))
		{
			app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[chr_idx];
			app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = (short)((int)app.gchr_y[chr_idx] - (int)app.gchr_atr_size_y[chr_idx] + 8);
			if(app.ply_act_num < 2)
			{
				app.ply_fmov_x[app.ply_act_num] = (int)app.gchr_x[app.ply_act_num] << 16;
				app.ply_fmov_y[app.ply_act_num] = (int)app.gchr_y[app.ply_act_num] << 16;
			}
		}
		
		if(ret == 99)
		{
			ret = talk_flg = 0;
			arrIdx = squ_hit_chk(app, chr_idx, (int)app.gchr_object_x[chr_idx], (int)app.gchr_object_y[chr_idx], 2);
			if(arrIdx == app.worp_chr_idx)
			{
				arrIdx = -1;
			}
			if(arrIdx < 2 || (arrIdx != -1 && app.gchr_move_type[arrIdx] == 5))
			{
				arrIdx = -1;
			}
			if(arrIdx != -1 && (app.squ_hit_cnt > 1 || app.gchr_muki[arrIdx] != 127 || chr_succes_chk(app, chr_idx, arrIdx, 0) != 0))
			{
				if(map_floor_chk(app, chr_idx, (int)app.gchr_object_x[chr_idx], (int)app.gchr_object_y[chr_idx], (int)app.gchr_muki[chr_idx], 2) != 0)
				{
					arrIdx = -1;
				}
				else
				{
					if(app.gchr_char_type[chr_idx] == 1)
					{
						app.scr_hensu[13] = 4;
					}
					app.scr_hensu[11] = (short) chr_idx;
					if(Scr_event_go_chk(app, (short) arrIdx))
					{
						ret = 2;
					}
					else
					{
						app.scr_hensu[11] = 0;
					}
				}
			}
			else
			{
				if(arrIdx > 1)
				{
					arrIdx = app.plyIdx;
				}
				else
				{
					arrIdx = app.ply_sub_num;
				}
				
				app.gchr_move_muki[chr_idx] = app.gchr_muki[arrIdx];
				app.lif_thw_flg = 1;
				arrIdx = talk_chk(app, chr_idx, (int)app.gchr_x[chr_idx], (int)app.gchr_y[chr_idx], (int)app.gchr_muki[arrIdx], 3);
				app.lif_thw_flg = 0;
				if(arrIdx >= 0 && arrIdx <= app.atrWlk[3] && app.gchr_char_type[chr_idx] != 1)
				{
					if(chr_idx == 1)
					{
						ply_efe_draw_clr(app);
						app.map_name_pha = 0;
					}
					talk_flg = 1;
				}
			}
			if(chr_i != 9 && app.gchr_char_type[chr_idx] != 0 && talk_flg == 0)
			{
				chr_lift_save(app, (short)app.scr_hensu[299], (short)app.scr_hensu[300], chr_idx, 1);
			}
		}
		return ret;
	}
	// Starts action flg of character chr_idx for ply_act_go (ply_act_end stops it): a new timeout and arc
	// count; a character other than the player becomes the acting one.
	private void ply_act_init(GameLib app, int chr_idx, int flg)
	{
		app.ply_act_flg = flg;
		app.ply_act_time_out = 0;
		app.ply_act_ach_cnt = 0;
		if(chr_idx != app.plyIdx)
		{
			app.ply_act_num = chr_idx;
		}
	}
	private void ply_act_end(GameLib app, int chr_idx)
	{
		shared_data.syswindow_key_on_wait += 2;
		if(chr_idx == app.plyIdx)
		{
			if((app.scr_hensu[3700] & KEY_DIR_2) > 0)
			{
				app.joy_wait = 3;
			}
			app.scr_hensu[3700] = (short)((app.scr_hensu[3700] & ~48));
		}
		else
		{
			app.scr_hensu[3700] = (short)((app.scr_hensu[3700] & ~1036));
			if(chr_idx > 2)
			{
				app.scr_hensu[3700] = (short)((int)app.scr_hensu[3700] & ~32);
			}
			app.ply_act_num = -1;
		}
		app.gchr_spd_x[chr_idx] = app.gchr_spd_y[chr_idx] = 0;
		chr_height_set(app, chr_idx);
		app.gchr_flg[chr_idx] &= ~64;
		app.ply_act_flg = -1;
		app.worpWalkOld = app.worpWalk = 0;
	}
	private void ply_main_chg(GameLib app)
	{
		int old_muki;
		int i;
		int n3;
		int old_y;
		int plyIdx = (int) app.scr_hensu[269 + app.plyIdx];
		if(app.scr_hensu[305] == 0)
		{
			if(app.continue_flg == 0 && (int)app.scr_hensu[3730] != (int)app.scr_hensu[3731])
			{
				app.gamPha = KEY_DIR_SC_UP;
				app.continue_flg = 2;
				return;
			}
			app.scr_hensu[3730 + app.plyIdx] = (short) (((((int)app.scr_hensu[299] & 63) << 2) | (int) app.scr_hensu[300]));
			if(plyIdx >= 0 && plyIdx < 2)
			{
				app.scr_hensu[3718 + plyIdx] = app.gchr_hp[app.plyIdx];
			}
			app.scr_hensu[3714 + app.plyIdx] = app.gchr_object_x[app.plyIdx];
			app.scr_hensu[3716 + app.plyIdx] = app.gchr_object_y[app.plyIdx];
			if(app.scr_hensu[3730] != app.scr_hensu[3731])
			{
				app.scr_hensu[6] = 6;
				app.worpMap = app.scr_hensu[3730 + app.ply_sub_num];
				app.continue_flg = 2;
				app.ply_chg_flg = 1;
				app.ply_sub_mov_flg = 0;
			}
			if((app.scr_hensu[3700] & 2) == 0)
			{
				n3 = (int)app.gchr_object_x[0];
				old_y = (int)app.gchr_object_y[0];
				app.gchr_x[0] = app.gchr_object_x[0] = app.gchr_old_x[0] = app.gchr_object_x[1];
				app.gchr_y[0] = app.gchr_object_y[0] = app.gchr_old_y[0] = app.gchr_object_y[1];
				app.gchr_x[1] = app.gchr_object_x[1] = app.gchr_old_x[1] = (short)n3;
				app.gchr_y[1] = app.gchr_object_y[1] = app.gchr_old_y[1] = (short)old_y;
				old_muki = (int)app.gchr_muki[app.plyIdx];
				app.gchr_move_muki[app.plyIdx] = app.gchr_muki[app.plyIdx] = app.gchr_muki[app.ply_sub_num];
				app.gchr_move_muki[app.ply_sub_num] = app.gchr_muki[app.ply_sub_num] = (sbyte)old_muki;
				chr_height_set(app, app.ply_sub_num);
				app.ply_fmov_x[0] = (int)app.gchr_x[0] << 16;
				app.ply_fmov_y[0] = (int)app.gchr_y[0] << 16;
				app.ply_fmov_muki[0] = app.gchr_muki[0];
			}
			else
			{
				app.gchr_muki[app.plyIdx] = 3;
			}
			app.gchr_spd[app.ply_sub_num] = (short)(60 / cel_move_cnt);
			app.ply_sub_num = (sbyte) app.scr_hensu[3701];
			app.scr_hensu[3701] = (short)((((int)app.scr_hensu[3701] + 1) & 1));
			if(app.scr_hensu[290] == 0)
			{
				app.scr_hensu[291] = app.scr_hensu[3701];
			}
			else
			{
				i = -1;
				n3 = 0;
				for(;n3 < 2;n3++)
				{
					if(app.scr_hensu[291 + n3] == app.ply_sub_num)
					{
						i = n3;
					}
					else if(app.scr_hensu[291 + n3] == app.scr_hensu[3701])
					{
						break;
					}
				}
				if(n3 == 2)
				{
					if(i == -1)
					{
						i = 0;
					}
					app.scr_hensu[291 + i] = app.scr_hensu[3701];
				}
			}
			gctrl_char_view_change(app, app.scr_hensu[3701]);
			app.cptDrw = (sbyte) (app.cptDrw | 2);
			app.plyIdx = (sbyte) app.scr_hensu[3701];
			app.mag_atk_cnt = 0;
			app.not_mag_cnt = 0;
			app.ply_hit_mst = 0;
			app.ply_jmp_cnt = 0;
			if(scroll_area_chk(app, (int) app.scr_hensu[3714], (int) app.scr_hensu[3716]) == 0 || scroll_area_chk(app, (int) app.scr_hensu[3715], (int) app.scr_hensu[3717]) == 0)
			{
				app.next_sroll_init = 3;
			}
		}
	}
	private int scroll_area_chk(GameLib app, int x, int y)
	{
		if(x >= app.scr_min_x && x < app.scr_max_x && y >= app.scr_min_y && y < app.scr_max_y)
		{
			return 1;
		}
		return 0;
	}
	private void ply_npc_init(GameLib app)
	{
		app.ply_npc_num = 0;
		app.ply_npc_img = 0;
		app.ply_npc_muki = 3;
	}
	private int ply_npc_get(GameLib app)
	{
		int chr = 0;
		if(app.scr_hensu[3705] > 0 && app.ply_npc_num > 0 && app.scr_hensu[3705] == app.ply_npc_img)
		{
			chr = app.ply_npc_num;
		}
		return chr;
	}
	private int ply_npc_chk(GameLib app)
	{
		int result = 0;
		if(app.scr_hensu[3705] > 0 && app.ply_npc_num > 0 && app.scr_hensu[3705] == app.ply_npc_img)
		{
			result = 1;
		}
		return result;
	}
	private int ply_npc_act_chk(GameLib app)
	{
		int result = 0;
		int chr = ply_npc_get(app);
		if(chr > 0)
		{
			if(((app.scr_hensu[3700]) & 2) == 0 || app.plyIdx == 0)
			{
				result = 1;
			}
		}
		return result;
	}
	private int chr_dis_get(GameLib app, int chr_idx, int trg_idx, int mod)
	{
		int src_x = (int)app.gchr_object_x[chr_idx] + ((int)app.gchr_atr_size_x[chr_idx] / 2);
		int src_y = (int)app.gchr_object_y[chr_idx] + ((int)app.gchr_atr_size_y[chr_idx] / 2);
		int dis;
		if(mod == 0)
		{
			dis = sub_dis_get(app, src_x, src_y, (int)app.gchr_object_x[trg_idx] + ((int)app.gchr_atr_size_x[trg_idx] / 2), (int)app.gchr_object_y[trg_idx] + ((int)app.gchr_atr_size_y[trg_idx] / 2));
		}
		else
		{
			dis = sub_dis_get_light(app, src_x, src_y, (int)app.gchr_object_x[trg_idx] + ((int)app.gchr_atr_size_x[trg_idx] / 2), (int)app.gchr_object_y[trg_idx] + ((int)app.gchr_atr_size_y[trg_idx] / 2));
		}
		return dis;
	}
	private int chr_wid_range_chk(GameLib app, int chr_idx, int trg, int vec, int siz)
	{
		int srcL = (int) app.gchr_x[chr_idx];
		int srcT = (int) app.gchr_y[chr_idx];
		int srcR = (int) app.gchr_x[chr_idx] + ((int) app.gchr_atr_size_x[chr_idx] - 1);
		int srcB = (int) app.gchr_y[chr_idx] + ((int) app.gchr_atr_size_y[chr_idx] - 1);
		switch(vec)
		{
		case 0:
			srcR += siz;
			break;
		case 1:
			srcT -= siz;
			break;
		case 2:
			srcL -= siz;
			break;
		case 3:
			srcB += siz;
			break;
		case 4:
			srcR += siz;
			srcT -= siz;
			break;
		case 5:
			srcL -= siz;
			srcT -= siz;
			break;
		case 6:
			srcL -= siz;
            srcB += siz;
			break;
		case 7:
			srcR += siz;
			srcB += siz;
			break;
		default:
			srcL -= siz;
			srcT -= siz;
			srcR += siz;
			srcB += siz;
			break;
		}
		
		int dstL = (int) app.gchr_x[trg];
		int dstT = (int) app.gchr_y[trg];
		int dstR = (int) app.gchr_x[trg] + ((int) app.gchr_atr_size_x[trg] - 1);
		int dstB = (int) app.gchr_y[trg] + ((int) app.gchr_atr_size_y[trg] - 1);
		
		if(srcL < dstR && srcR > dstL && srcT < dstB && srcB > dstT)
		{
		    return 1;
		}
		return 0;
	}
}
