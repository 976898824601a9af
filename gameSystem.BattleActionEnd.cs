/*
 * Resolves the end of a battle action and the targeting that feeds it, with all state shared
 * through the GameLib fields and btl_act_que_tbl[0] treated as the acting character. btl_act_end
 * drains the pending damage table into HP or SP, handles deaths, mirrors player values into
 * scr_hensu, and picks one target index for btl_tuigeki_chk. btl_tuigeki_chk either starts a
 * counter, switching btl_pha to 4 and returning, or, when the target is down, may roll a follow-up
 * attack on a new target. btl_target_set_sub appends targets to btl_tag_set_tbl, possibly
 * redirecting them, and btl_target_reset empties that table.
 */
using UnityEngine;
public partial class gameSystem : MonoBehaviour {


	/// <summary>
	/// Sets btl_pha to 5 first; the closing cleanup runs only if it is still 5, so a counter
	/// started by btl_tuigeki_chk (which sets 4) keeps the actor's flags, and mode 1 always skips
	/// that cleanup.
	/// </summary>
	void btl_act_end(GameLib app,int mode){
		int		i;
		int		trg_idx = -1;
		sbyte	atk_flg = 0;
		sbyte	over_flg = 0;
		
		app.btl_pha = 5;
		// Damage is applied only outside a fusion action or on its last entry, e.g.
		// fusion_list_max 3 applies at idx 2 because 2+1 >= 3, and only once the combo count is
		// reached or no combo is playing.
		if(app.btl_fusion_act_flg == 0 || app.btl_fusion_act_idx+1 >= app.btl_fusion_list_max){
			if(app.bcombo_num_idx >= app.bcombo_num_max|| !app.bcombo_ply_flg){
				// Each of the 4000 slots is live when column 0 (character index) is not -1; column
				// 2 is the kind and req_dam_tbl_num the signed amount, and every live slot is
				// cleared at the bottom of the loop.
				for(i=0;i<4000;i++){
					if(app.req_dam_tbl[i][0] != -1){
						int save_FHP;
						// Pre-hit HP is kept so the survive check below can require more than 1 HP
						// before this entry.
						save_FHP = app.btl_chr_hp[(int)app.req_dam_tbl[i][0]];
						// Kinds KEY_DIR_6 and KEY_DIR_14 and characters that are down or carry bit
						// 131072 skip this branch; KEY_DIR_6 is handled by the else-if further
						// down.
						if(app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] > 0 && (app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] & 131072) == 0 && app.req_dam_tbl[i][2] != KEY_DIR_6 && app.req_dam_tbl[i][2] != KEY_DIR_14){
							// Kind 1 and KEY_DIR_15 change SP instead of HP, and KEY_DIR_13
							// changes neither.
							if(app.req_dam_tbl[i][2] != 1 && app.req_dam_tbl[i][2] != KEY_DIR_13 && app.req_dam_tbl[i][2] != KEY_DIR_15){
								// Negative amounts damage, positive ones heal, and the result is
								// clamped to 0..hp_max: HP 30 of 50 with +40 gives 50, with -45
								// gives 0.
								app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] += (int)app.req_dam_tbl_num[i];
								if(app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] > app.btl_chr_hp_max[(int)app.req_dam_tbl[i][0]]){
									app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[(int)app.req_dam_tbl[i][0]];
								}
								if(app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] < 0){
									app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = 0;
								}
								if(app.req_dam_tbl[i][0] >= app.btl_ply_max){
									// An enemy slot is its index minus btl_ply_max; when
									// scr_hensu[317] or that enemy's btl_emy_no is 999, every HP
									// entry ends at full HP.
									if(app.scr_hensu[317] == 999 ||
									   app.btl_emy_no[app.req_dam_tbl[i][0]-app.btl_ply_max] == 999 ||
									   app.btl_emy_no[app.req_dam_tbl[i][0]-app.btl_ply_max] == 999 ||
									   app.btl_emy_no[app.req_dam_tbl[i][0]-app.btl_ply_max] == 999 || 
									   app.btl_emy_no[app.req_dam_tbl[i][0]-app.btl_ply_max] == 999)
									{
										app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[(int)app.req_dam_tbl[i][0]];
									}
								}
								if(app.req_dam_tbl_num[i] < 0){
									if((app.other_flg & 64) == 0){
										// Bits 2048 and 8192 together make 10240; each is reset
										// unless its own guard bit is set, and btl_statu_reset
										// also zeroes the matching counter.
										if((app.btl_chr_stat[(int)app.req_dam_tbl[i][0]] & 10240) != 0){
											if((app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] & 262144) == 0){
												btl_statu_reset(app,(int)app.req_dam_tbl[i][0],2048);
											}
											if((app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] & 65536) == 0){
											btl_statu_reset(app,(int)app.req_dam_tbl[i][0],8192);
											}
										}
										
										// A target whose btl_chr_vector is nonzero is turned back
										// to 0 and its model rotated 180 degrees on Y; players
										// find their object through scr_hensu[269+idx], enemies
										// use 9 plus their enemy slot.
										if((app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] & 32768) == 0 && app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] > 0){
											if(app.btl_chr_vector[(int)app.req_dam_tbl[i][0]] != 0){
												app.btl_chr_vector[(int)app.req_dam_tbl[i][0]] = 0;
												if(app.req_dam_tbl[i][0] < app.btl_ply_max){
													M_postRotate2(app.scr_hensu[269+app.req_dam_tbl[i][0]],0.0f,180.0f,0.0f);
												}else{
													M_postRotate2(9+((int)app.req_dam_tbl[i][0])-app.btl_ply_max,0.0f,180.0f,0.0f);
												}
											}
										}
									}
									// ダメージ
									if(app.req_dam_tbl[i][0] >= app.btl_ply_max){
										app.emy_req_use_item[app.req_dam_tbl[i][0]-app.btl_ply_max] = -1;
									}
									// Any damage other than kind 8 clears flg2 bit 512 together
									// with flg bit 4, and a player also loses its effect object,
									// with a resource unload requested.
									if(app.req_dam_tbl[i][2] != 8 && (app.btl_chr_flg2[(int)app.req_dam_tbl[i][0]] & 512) != 0){
										app.btl_chr_flg2[(int)app.req_dam_tbl[i][0]] &= ~512;
										app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] &= ~4;
										if(((int)app.req_dam_tbl[i][0] < app.btl_ply_max) && (app.btl_efe_obj_id[app.scr_hensu[269+app.req_dam_tbl[i][0]]] != null)){
											Destroy(app.btl_efe_obj_id[app.scr_hensu[269+app.req_dam_tbl[i][0]]]);
											app.btl_efe_obj_id[app.scr_hensu[269+app.req_dam_tbl[i][0]]] = null;
											GSYS.res_unload_req_flg = 1;
										}
									}
								}
								// hp_write follows the applied HP, so later entries for the same
								// character in this pass see the new value in the hp_write check
								// above.
								app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = app.btl_chr_hp[(int)app.req_dam_tbl[i][0]];
							}else if(app.req_dam_tbl[i][2] != KEY_DIR_13 ){
								// 魔力
								app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] += (int)app.req_dam_tbl_num[i];
								// SP is clamped to 0..sp_max and sp_write kept equal to it.
								if( app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] > app.btl_chr_sp_max[(int)app.req_dam_tbl[i][0]]){
									app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] = app.btl_chr_sp_max[(int)app.req_dam_tbl[i][0]];
								}
								if(app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] < 0){
									app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] = 0;
								}
								app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] = app.btl_chr_sp[(int)app.req_dam_tbl[i][0]];
							}
							if(app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] <= 0){
								// 死亡
								if(app.req_dam_tbl[i][2] == 8){
									app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = 1;
									app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = 1;
								}else if(non_death_chk(app,app.req_dam_tbl[i][0]) != 0 || (save_FHP > 1 && soubi_kouka_chk(app,(int)app.req_dam_tbl[i][0],116) != 0)){
									app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = 1;
									app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = 1;
								}else{
									btl_death_set(app,(int)app.req_dam_tbl[i][0],0);
									if(app.req_dam_tbl[i][0] >= app.btl_ply_max){
										over_flg = 1;
									}
								}
							}
							if(app.req_dam_tbl[i][0] < app.btl_ply_max){
								// Player HP and SP are copied into scr_hensu slots offset by the
								// character's object index.
								sint_set2(app,app.scr_hensu,394+app.scr_hensu[269+app.req_dam_tbl[i][0]],1115+app.scr_hensu[269+app.req_dam_tbl[i][0]],app.btl_chr_hp[(int)app.req_dam_tbl[i][0]]);
								app.scr_hensu[410+app.scr_hensu[269+app.req_dam_tbl[i][0]]] = (short)app.btl_chr_sp[(int)app.req_dam_tbl[i][0]];
							}
						}else if(app.req_dam_tbl[i][2] == KEY_DIR_6){
							// じかだめーじ skill to skill no zido
							app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] += (int)app.req_dam_tbl_num[i];
							// This SP change applies whatever the character's HP or bit 131072,
							// and is floored at 0 with no upper clamp.
							if(app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] < 0){
								app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] = 0;
							}
							if(app.req_dam_tbl[i][0] < app.btl_ply_max){
								app.scr_hensu[410+app.scr_hensu[269+app.req_dam_tbl[i][0]]] = (short)app.btl_chr_sp[(int)app.req_dam_tbl[i][0]];
							}
						}
						// Hit entries are kinds 2, 6, KEY_DIR_8, a positive kind 0, or any entry
						// while nor_atk_heel_flg is set.
						if(app.req_dam_tbl[i][2] == 2 || app.nor_atk_heel_flg || app.req_dam_tbl[i][2] == 6 
							|| app.req_dam_tbl[i][2] == KEY_DIR_8 || (app.req_dam_tbl[i][2] == 0 && app.req_dam_tbl_num[i] > 0)){
							// 命中
							if(app.btl_com_dat == 1 || (app.btl_chr_flg3[(int)app.req_dam_tbl[i][0]] & 268435456) != 0){
								// Only hits across sides, or while a follow-up is pending, can
								// choose trg_idx; atk_flg records the choice: 0 none, 1 a downed
								// target or pending follow-up, 2 a living target with stat bit
								// 524288.
								if( (app.btl_act_que_tbl[0] < app.btl_ply_max && app.req_dam_tbl[i][0] >= app.btl_ply_max) ||
									(app.btl_act_que_tbl[0] >= app.btl_ply_max && app.req_dam_tbl[i][0] < app.btl_ply_max) || app.atk_tuigeki_flg ){
									if(atk_hani_chg_soubi_chk(app,app.btl_act_que_tbl[0],-1)!= 0){
										// The first entry with a follow-up pending reuses
										// keep_tuigeki_idx and consumes the follow-up.
										if(atk_flg == 0 && app.atk_tuigeki_flg){
											trg_idx = app.keep_tuigeki_idx;
											app.other_flg &= ~0x20;
											atk_flg = 1;
											app.atk_tuigeki_flg = false;
										}else{
											// Every downed target is appended to tuigeki_tag_keep
											// for btl_tuigeki_chk to fade out, keep_tuigeki_idx
											// ends on the last one, and only the first sets
											// trg_idx.
											if(app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] <= 0 || (app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] & 131072) != 0){
												if(atk_flg == 0 ){
													trg_idx = (int)app.req_dam_tbl[i][0];
													app.other_flg &= ~0x20;
													atk_flg = 1;
												}
												app.keep_tuigeki_idx = (sbyte)app.req_dam_tbl[i][0];
												app.tuigeki_tag_keep[app.tuigeki_tag_keep_idx++] = app.req_dam_tbl[i][0];
												app.atk_tuigeki_flg = true;
											}else if(atk_flg != 2 && (app.other_flg & 8) == 0 && (app.btl_chr_stat[(int)app.req_dam_tbl[i][0]] & 3328) == 0 && (app.btl_chr_stat[(int)app.req_dam_tbl[i][0]] & 524288) != 0){
												trg_idx = (int)app.req_dam_tbl[i][0];
												app.Attack_Target = (short)trg_idx;
												app.other_flg &= ~0x20;
												atk_flg = 2;
											}
										}
									}else{
										// Without the atk_hani_chg_soubi_chk result the first
										// qualifying entry wins.
										if(atk_flg == 0){
											trg_idx = (int)app.req_dam_tbl[i][0];
											app.other_flg &= ~0x20;
											atk_flg = 1;
										}
									}
								}
							}
							// Cleared so the flag qualifies only one entry.
							app.nor_atk_heel_flg = false;
						}
						app.req_dam_tbl[i][0]= -1;
						app.req_dam_tbl[i][1]= 0;
						app.req_dam_tbl_num[i]= 0;
						app.req_dam_tbl[i][2]= 0;
					}
				}
				app.dam_req_idx_max = 0;
				app.stan_chk_dam_idx = -1;
				// btl_tuigeki_chk runs at most once per call, on the single chosen target.
				if(trg_idx != -1){
					btl_tuigeki_chk(app,trg_idx);
				}
				// For living players without flg bit 16777216, animation 4 is requested on any
				// stat bit in 0x7BF00 or HP under a fifth of max, otherwise ended; with max 103
				// the limit is 20, so HP 19 triggers and 20 does not.
				for(i=0;i<app.btl_chr_max;i++){
					if(app.btl_chr_hp_write[i] > 0 && i < app.btl_ply_max){
						if((app.btl_chr_flg[i] & 16777216) == 0){
							if((app.btl_chr_stat[i] & 0x7BF00) != 0 || app.btl_chr_hp[i] < app.btl_chr_hp_max[i] / 5){
								btl_animation_req(app.scr_hensu[269+i],4,0.0f,0);
							}
							if((app.btl_chr_stat[i] & 0x7BF00) == 0 && app.btl_chr_hp[i] >= app.btl_chr_hp_max[i] / 5){
								obj_ani_end_set(app,app.scr_hensu[269+i],anime_name_tbl[4]);
							}
						}
					}
				}
			}
		}
		
		if(mode != 1 && app.btl_pha == 5){
			// Unless other_flg has KEY_DIR_2, the actor loses flg bit 4 and flg2 bit 512.
			if((app.other_flg & KEY_DIR_2) == 0){
				app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] &= ~0x4;
				app.btl_chr_flg2[(int)app.btl_act_que_tbl[0]] &= ~512;	// 全方向射撃の解除
			}
			
			for(i=0;i<app.btl_chr_max;i++){
				app.btl_chr_flg[i] &= ~0x10000002;
				app.btl_chr_flg2[i] &= ~0x80000;
			}
			app.other_flg &= ~0x100;
			nor_atk_flg_reset(app);
			if(app.bcombo_num_idx >= app.bcombo_num_max || !app.bcombo_ply_flg){
				app.dam_req_idx_max = 0;
			}
		}
		// Set on every path, including mode 1 and a started counter.
		app.ply_stat_draw_flg = 1;
	}
	/// <summary>
	/// Returns 1 when both indices are on the same side of btl_ply_max, else 0; with btl_ply_max 4,
	/// (1,3) and (6,7) give 1 and (2,5) gives 0.
	/// </summary>
	int chr_grp_chk(GameLib app, int idx,int idx2){
		int ret = 0;
		if(idx < app.btl_ply_max && idx2 < app.btl_ply_max){
			ret = 1;
		}else if(idx >= app.btl_ply_max && idx2 >= app.btl_ply_max){
			ret = 1;
		}
		return ret;
	}
	
	/// <summary>
	/// Clears the status bits through btl_stat_flg_set and zeroes each matching counter; masks
	/// 0x11, 0x22, 0x44 and 0x88 each test two bits, so either one zeroes that added stat, and
	/// 0x20000 also zeroes btl_chr_add_agl2.
	/// </summary>
	void btl_statu_reset(GameLib app,int idx,int flg){
		btl_stat_flg_set(app,idx,flg,1);
		if((flg & 0x200) != 0){
			stat_counter_set(app,idx,1,0,0);
		}
		if((flg & 0x400) != 0){
			stat_counter_set(app,idx,2,0,0);
		}
		if((flg & 0x800) != 0){
			stat_counter_set(app,idx,4,0,0);
		}
		if((flg & 0x1000) != 0){
			stat_counter_set(app,idx,52,0,0);
		}
		if((flg & 0x8000) != 0){
			stat_counter_set(app,idx,38,0,0);
		}
		if((flg & 0x2000) != 0){
			stat_counter_set(app,idx,37,0,0);
		}
		if((flg & 0x11) != 0){
			app.btl_chr_add_agl[idx] = 0;
		}
		if((flg & 0x22) != 0){
			app.btl_chr_add_str[idx] = 0;
		}
		if((flg & 0x44) != 0){
			app.btl_chr_add_def[idx] = 0;
		}
		if((flg & 0x88) != 0){
			app.btl_chr_add_mnd[idx] = 0;
		}
		if((flg & 0x10000) != 0){
			stat_counter_set(app,idx,54,0,0);
		}
		if((flg & 0x20000) != 0){
			stat_counter_set(app,idx,55,0,0);
			app.btl_chr_add_agl2[idx] = 0;
		}
		if((flg & 0x40000) != 0){
			stat_counter_set(app,idx,56,0,0);
		}
	}
	
	/// <summary>
	/// First tries a counter by idx and returns if one starts; otherwise, if idx is down, may start
	/// a follow-up attack on a new target.
	/// </summary>
	void btl_tuigeki_chk(GameLib app, int idx){
		int i = 0,j=0;
		int res;
		int kabau_per = 0;
		if(idx < app.btl_ply_max){
			// kabau_per is the weapon's parameter 38 floored at 0 plus equipment effect 174, used
			// as a percent roll: 30 passes on a roll of 0 to 29.
			kabau_per = get_wep_param_chk(app,app.scr_hensu[1734+app.scr_hensu[269+idx]],38);
			if(kabau_per < 0){
				kabau_per = 0;
			}
			kabau_per += soubi_kouka_chk(app,idx,174);
		}
		if(app.btl_chr_hp[idx] > 0 && (app.other_flg & 16) == 0){
			
			// Since && binds tighter than ||, the roll applies to players only, while the stat and
			// flag bits in the final group also let enemies counter; srnd is called only when the
			// earlier tests failed and idx is a player.
			if((app.btl_chr_flg[idx] & 2048) != 0 
				|| soubi_kouka_chk(app,idx,77) != 0
				|| (idx < app.btl_ply_max && srnd(app)%100 < kabau_per || ((app.btl_chr_stat[idx] & 524288) != 0 || (app.btl_chr_flg[idx] & 1048576) != 0 || (app.btl_chr_flg3[idx]&0x10000000) != 0))){

				// other_flg bit 8 marks a counter in progress and blocks another until the
				// follow-up stage clears it.
				if((app.other_flg & 8) == 0 && app.btl_chr_vector[idx] == 0 && (app.btl_chr_stat[idx] & 0xd00) == 0){
					app.skl_combo_draw_num = app.skl_combo_draw_num_sub = app.skl_combo_num = 0;
					app.btl_total_dam2 = 0;
					app.btl_pha = 4;
					app.other_flg |= 8;
					app.keep_Target = app.Attack_Target;
					app.btl_act_chr_idx = app.Attack_Target;
					app.btl_com_dat = 1;
					app.moji_time = 6;
					
					// Counter hit range: mode 1 hits every zen_tag_chk enemy, mode 0 those in the
					// actor's (area-5)%4 column (areas 6 and 10 both give 1), mode 2 those at the
					// actor's btl_chr_pos, otherwise only the actor.
					if(atk_hani_chg_soubi_chk(app,idx,1) != 0){
						for(i=app.btl_ply_max;i<app.btl_chr_max;i++){
							app.nor_atk_hit_flg[i] = false;
							if(zen_tag_chk(app,i) != 0){
								atk_hit_chk(app,idx,i,1);
								app.nor_atk_hit_flg[i] = app.attack_hit_flg;
							}
						}
					}else if(atk_hani_chg_soubi_chk(app,idx,0) != 0){
						for(i=app.btl_ply_max;i<app.btl_chr_max;i++){
							app.nor_atk_hit_flg[i] = false;
							if(((app.btl_chr_area[(int)app.btl_act_que_tbl[0]]-5)%4) == ((app.btl_chr_area[i]-5)%4) && zen_tag_chk(app,i) != 0){
								atk_hit_chk(app,idx,i,1);
								app.nor_atk_hit_flg[i] = app.attack_hit_flg;
							}
						}
					}else if(atk_hani_chg_soubi_chk(app,idx,2) != 0){
						for(i=app.btl_ply_max;i<app.btl_chr_max;i++){
							app.nor_atk_hit_flg[i] = false;
							if(app.btl_chr_pos[i] == app.btl_chr_pos[(int)app.btl_act_que_tbl[0]] && zen_tag_chk(app,i) != 0){
								atk_hit_chk(app,idx,i,1);
								app.nor_atk_hit_flg[i] = app.attack_hit_flg;
							}
						}
					}else{
						atk_hit_chk(app,idx,(int)app.btl_act_que_tbl[0],1);
						app.nor_atk_hit_flg[(int)app.btl_act_que_tbl[0]] = app.attack_hit_flg;
					}
					app.btlaniTime = app.startbtlaniTime = 8;
					
					app.atk_btl_wait = 10;
					// Auto battle shortens the animation and removes the wait.
					if(app.btl_auto_flg){
						app.startbtlaniTime = 8;
						app.btlaniTime = 4;
						app.atk_btl_wait = 0;
					}
					if(idx < app.btl_ply_max){
						app.btl_chr_flg[idx] |= 2;
						app.btl_effect = 13;
						
						if(atk_hani_chg_soubi_chk(app,idx,-1) != 0){
							int efe_cnt = 0;
							for(i=app.btl_ply_max;i<app.btl_chr_max;i++){
								if(app.nor_atk_hit_flg[i]){
									app.battle_efe_idx = (short)btl_nor_atk_efe_set(app,idx,i+1, 0,Vector3.zero,efe_cnt);
									efe_cnt++;
								}
							}
						}else{
							// other_flg bit 8 was set just above, so this and the animation check
							// below depend only on flg3 bit 0x10000000.
							if((app.btl_chr_flg3[idx]&0x10000000) != 0 && (app.other_flg & 8) != 0){
								now_act_ply_obj_idx = (byte)app.scr_hensu[269+idx];
								now_act_ply_obj = GSYS.cobj_data_obj[app.scr_hensu[269+idx]];
								now_ply_motion_name = GSYS.cobj_ply_motion_name[app.scr_hensu[269+idx]];
								now_act_ply_pos = new Vector3(app.btl_chr_pos_dat[idx,0]+app.btl_chr_pos[idx]*0.21f,app.btl_chr_pos_dat[idx,1],app.btl_chr_pos_dat[idx,2]);
								now_act_ply_scale = new Vector3(app.btl_chr_scale[idx,0],app.btl_chr_scale[idx,1],app.btl_chr_scale[idx,2]);
							}
							
							// Single effect aimed at the acting character, the target being passed
							// as index plus one.
							app.battle_efe_idx = (short)btl_nor_atk_efe_set(app,idx,app.btl_act_que_tbl[0]+1,0,Vector3.zero,0);
						}
						app.btl_keep_sp = get_btl_chr_sp_write(app,idx);
						string str,str2;
						str = string.Format("{0}の",get_chr_name(app,app.scr_hensu[269+idx]));
						str2 = "カウンター！";
						btl_msg_log_set(app, str,str2,20);
						app.act_chr_idx = (short)idx;
						app.non_pos_reset_flg = false;
						if((app.btl_chr_flg3[idx]&0x10000000) == 0 || (app.other_flg & 8) == 0){
							res = cobj_ani_type[app.scr_hensu[269+idx]];
							btl_animation_req2(app,app.scr_hensu[269+idx],5,0.0f,0,0);
						}
					}else{
						// An enemy counter uses effect 20, clears the actor's flag bit 2 and sets
						// btlemyTime, halved under auto battle.
						app.btl_effect = 20;
						app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] &= ~0x2;
						app.btlemyTime = 4;
						if(app.btl_auto_flg){
							app.btlemyTime = 2;
						}
						app.battle_efe_idx = (short)btl_nor_atk_efe_set(app,idx,app.btl_act_que_tbl[0]+1,0,Vector3.zero,0);
						string str,str2;
						str = string.Format("{0}の",emy_name_get(app,idx));
						str2 = "カウンター！";
						btl_msg_log_set(app, str,str2,20);
						app.act_chr_idx = (short)idx;
					}
					// Returning here skips the follow-up stage entirely.
					app.btl_counter_use_idx = (short)idx;
					return;
				}
			}
		}

		if(app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & 131072) != 0){
			if((app.other_flg & KEY_DIR_SHARP) == 0){
				// The follow-up needs other_flg KEY_DIR_SHARP clear, a roll under the actor's
				// datk_rand_get value and a nonzero living_chr_get result.
				if(srnd(app)%100 < datk_rand_get(app,app.btl_act_que_tbl[0])){
					res = living_chr_get(app,1);
					if(res != 0){
						for(j=0;j<app.tuigeki_tag_keep_idx;j++){
							// Each kept downed target fades out and is flattened on X with doubled
							// Y scale over 21, then the list is emptied.
							btl_chr_alpha_req_set(app,app.tuigeki_tag_keep[j],0,21,0);
							btl_chr_scale_req_set2(app,app.tuigeki_tag_keep[j],0.0f,app.btl_chr_scale[app.tuigeki_tag_keep[j],1]*2,app.btl_chr_scale[app.tuigeki_tag_keep[j],2],21,0);
						}
						app.tuigeki_tag_keep_idx = 0;
						app.btl_chr_flg3[idx] |= (int)KEY_DIR_18;
						for(j=0;j<app.btl_chr_max;j++){
							app.dam_keep_tbl[j] =
							app.over_kill_num[j] = 
							app.renkei_atk_chr_idx[j] = 0;
							app.btl_chr_flg2[j] &= ~0x80000; // ビートマーク解除
						}
						btl_attack_dat_set(app);
						app.other_flg |= KEY_DIR_18;
						// Clearing bit 8 lets a later counter start again.
						app.other_flg &= ~0x8;
						app.atk_tuigeki_flg = false;
						// keep_Target, saved when a counter started, takes priority; if that
						// character is also down, fast_tag_set picks a fresh one on the same side
						// and selUse becomes the target, offset by btl_ply_max for enemies.
						if(app.keep_Target != -1){
							idx = (int)app.keep_Target;
						}
						app.atk_btl_wait = 0;
						app.damage_wait = 0;
						app.keep_Target = -1;
						
						j = idx;
						if(app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & 131072) != 0){
							if(idx < app.btl_ply_max){
								fast_tag_set(app,0);
								app.Attack_Target = (short)app.selUse;
							}else{
								fast_tag_set(app,1);
								app.Attack_Target = (short)(app.selUse+app.btl_ply_max);
							}
						}

						app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] |= 2;
						app.Attack_Target = (short)nor_atk_tag_set(app,(int)app.btl_act_que_tbl[0],(int)app.Attack_Target);
					}
				}
			}
		}
	}
	/// <summary>
	/// Mode 0 redirects without playing reflect effects.
	/// </summary>
	short btl_target_set(GameLib app,int idx){
		return btl_target_set_sub(app,idx,0);
	}
	/// <summary>
	/// Stores idx in the first free slot of btl_tag_set_tbl and returns the index actually stored,
	/// which protection or reflect may change; when the table is full nothing is stored and idx
	/// comes back unchanged.
	/// </summary>
	short btl_target_set_sub(GameLib app,int idx,int mode){
		int i;
		int		j;
		bool	result = false;
		if(idx >= app.btl_ply_max && app.btl_act_que_tbl[0] < app.btl_ply_max){
			app.emy_attack_flg = true;
		}
		for(i=0;i<4000;i++){
			if(app.btl_tag_set_tbl[i] == -1){
				// Redirects are skipped in phases 7, 6 and 22.
				if(app.btl_pha != 7 && app.btl_pha != 6 && app.btl_pha != 22){
					if(idx < app.btl_ply_max && idx != app.btl_act_que_tbl[0]){
						if(app.btl_com_dat == 9 || app.btl_com_dat == 2 || app.btl_com_dat == 1){
							// Command 1 always allows protection; commands 9 and 2 only when the
							// current skill's column 2 is under 10.
							if(app.btl_com_dat == 1 || skill_data_tbl[app.skillIdxSta][2] < 10){
								j = idx;
								j = btl_chr_kabau_get(app,j);
								if(j != -1 && idx != j){
									kabau_set(app,(int)idx,(int)j);
									idx = (sbyte)j;
								}
							}
						}
					}
					// Reflect is checked after protection, so it applies to the protector; the
					// target becomes the actor, reflect_cnt grows by 5 and mode nonzero plays
					// effect 438 for players or 439 for enemies.
					if(idx != app.btl_act_que_tbl[0] && reflect_chk(app,idx) != 0){
						if(mode != 0){
							efe_pos_set(app,(int)idx,0);
						if(idx < app.btl_ply_max){
							effect_request(438,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],(int)idx+1,0,btl_efe_size_get(app,(int)idx),tag_pos_vec_get(app,(int)idx),tag_pos_vec_get(app,(int)idx));
						}else{
							effect_request(439,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],(int)idx+1,0,btl_efe_size_get(app,(int)idx),tag_pos_vec_get(app,(int)idx),tag_pos_vec_get(app,(int)idx));
						}
						}
						app.btl_ref_draw_time[(int)idx] = 3;
						idx = app.btl_act_que_tbl[0];
						app.reflect_cnt += 5 ;
						result = true;
					}
				}
				app.btl_tag_set_tbl[i] = (short)idx;
				if(app.tag_set_idx_max < i+1){
					app.tag_set_idx_max = (short)(i+1);
				}
				// top_tag_idx keeps the lowest (area-5)%3 with ties staying on the earlier one;
				// area 9 gives 1 and beats area 7, which gives 2.
				if(app.top_tag_idx == -1 || ((app.btl_chr_area[(int)idx]-5)%3 < (app.btl_chr_area[(int)app.top_tag_idx]-5)%3)){
					app.top_tag_idx = (sbyte)idx;
				}
				break;
			}
		}
		return (short)idx;
	}
	void btl_target_reset(GameLib app){
		app.reflect_cnt = 0;
		app.reflect_cnt_keep = 0;
		// emy_attack_flg survives a reset during phase 5, the phase btl_act_end sets.
		if(app.btl_pha != 5){
			app.emy_attack_flg = false;
		}
		for(int i=0;i<4000;i++){
			app.btl_tag_set_tbl[i] = -1;
		}
		app.tag_set_idx_max = 0;
		app.top_tag_idx = -1;
	}
	void skl_target_set(GameLib app,int idx,int tag){
		skl_target_set_sub(app,idx,tag,0);
	}
}
