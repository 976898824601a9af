/*
 * Battle-side helpers for a turn-based fight. Characters are indexed with players first (0 to
 * btl_ply_max-1) and enemies after them (up to btl_chr_max-1); enemy areas from 5 upward are split
 * by (area-5)%3 and (area-5)/3. The code turns a skill's range tag into the set of characters it
 * hits, sets status and action flag bits, counts living or flagged characters, finds a character
 * able to guard another, picks a fallback enemy or player slot, and queues delayed sounds. It also
 * clamps damage, splits it into digits that btl_kazu_ani_draw then animates, and requests the
 * effect for a normal attack. State is shared through app's arrays and through this class's
 * current-actor fields, which btl_nor_atk_efe_set fills.
 */
using UnityEngine;

public partial class gameSystem {

#region バトル関連
	/// <summary>
	/// Current actor's model, object index, position, scale and motion name; btl_nor_atk_efe_set
	/// fills the actor fields when it requests a normal attack.
	/// </summary>
	GameObject now_act_ply_obj, now_tag_obj;
	byte now_act_ply_obj_idx;
	Vector3 now_act_ply_pos, now_act_ply_scale, now_tag_pos;
	string now_ply_motion_name;
	// (effect, wait) of the attack of monster images 0-3: effect 104, the one auto battle uses
	short[] btl_mon_atk_efe_dat = new short[]{ 104, 0, 104, 0, 104, 0, 104, 0 };
	// rise of a damage digit by frame 0-14: a hop and a small bounce
	sbyte[] dam_move2 = new sbyte[]{ 0, 8, 14, 18, 20, 18, 14, 8, 0, 4, 6, 4, 0, 0, 0 };
	/// <summary>
	/// Per image number: [0] is the size passed to draw_ptn_sub_rgb for each digit, [1] is the x
	/// step between digits.
	/// </summary>
	int[,] num_size_tbl2 = new int[,]{ { 100, 20 }, { 100, 20 }, { 100, 20 } };
	// attack effect of weapon types 0-5: 8, the one get_btl_atk_efe_no gives the others
	short[] buki_effect_no_tbl = new short[]{ 8, 8, 8, 8, 8, 8 };
#endregion
	
	//2015.02.xx ↓ 選択可能キャラを見つける

	// How often target idx has fallen in the ranges the enemy actor weighs this turn, this time
	// included (emy_chk_think_target is cleared at the start of its turn).
	int get_chk_think_target_cnt( gameSystem.GameLib app, int actor, int idx ) {
		// actor must be an enemy index (at least btl_ply_max), because the first dimension is
		// actor-btl_ply_max.
		return app.emy_chk_think_target[actor-app.btl_ply_max,0,idx] + 1;
	}

	/// <summary>
	/// Applies range tag tag, centred on idx, to every character the skill reaches. Each hit goes
	/// to btl_target_set_sub with mode, or with mode above 1 it only raises the acting enemy's
	/// count in emy_chk_think_target. The side scanned defaults to players and switches to enemies
	/// when idx is an enemy.
	/// </summary>
	void skl_target_set_sub( gameSystem.GameLib app, int idx, int tag, int mode ) {
		//エフェクト選択（対象指定）
		int i, tag2;
		int start = 0;
		int end = app.btl_ply_max;
		int set_flg = 0;
		// Example: mode 2 sets set_flg, so targets are counted instead of set; mode is zeroed
		// because it is no longer passed anywhere.
		if( mode > 1 ) {
			set_flg = 1;
			mode = 0;
		}
		if( idx >= app.btl_ply_max ) {
			start = app.btl_ply_max;
			end   = app.btl_chr_max;
		}
		
		// A player's normal attack takes its range from equipment: checks 1, 0 and 2 are tried in
		// that order and the first nonzero one wins, so an item passing check 1 gives a whole-side
		// range even if check 0 also passes; with none the range is single.
		if( app.btl_com_dat == 1 && app.btl_act_que_tbl[0] < app.btl_ply_max ) {
			tag = 0;
			if( atk_hani_chg_soubi_chk( app, app.btl_act_que_tbl[0], 1 ) != 0 ) {
				tag = KEY_DIR_SC_UP;
			} else if( atk_hani_chg_soubi_chk( app, app.btl_act_que_tbl[0], 0 ) != 0 ) {
				tag = 7;
			} else if( atk_hani_chg_soubi_chk( app, app.btl_act_que_tbl[0], 2 ) != 0 ) {
				tag = 10;
			}
		}
		else if( ( app.btl_chr_flg[app.btl_act_que_tbl[0]] & 2097152 ) != 0 ) {
			if( app.btl_pha == 7 || app.btl_pha == 6 ) {
				tag = 0;
			}
		}
		
		switch( tag ) {
		case 0:		//通常単体（ランダム発動）
		case 2:		//単体（前列攻撃）
		case 5:		//単体（後列攻撃）
		case 1:		//単体（上級者）
			// Single ranges touch only idx, with no alive or zen_tag_chk test here.
			if( set_flg == 0 ) {
				btl_target_set_sub( app, idx, mode );
			} else {
				app.emy_chk_think_target[app.btl_act_que_tbl[0]-app.btl_ply_max,0,idx] = 
					get_chk_think_target_cnt( app, app.btl_act_que_tbl[0], idx );
			}
			break;
		case 14:	//全体（味方リーダー攻撃）
		case KEY_DIR_1:		//全体（上級者）
			// These two tags scan both sides, every index up to btl_chr_max, keeping those
			// zen_tag_chk accepts.
			for( i=0;i<app.btl_chr_max;i++ ) {
				if( zen_tag_chk( app, i ) != 0 ) {
					if( set_flg == 0 ) {
						btl_target_set_sub( app, i, mode );
					} else {
						app.emy_chk_think_target[app.btl_act_que_tbl[0]-app.btl_ply_max,0,i] = 
							get_chk_think_target_cnt( app, app.btl_act_que_tbl[0], i );
					}
				}
			}
			break;
		case KEY_DIR_SC_UP:		//敵全体攻撃
		case KEY_DIR_SC_DN:		//味方全体攻撃
		default:
			// Tags below KEY_DIR_SC_UP that no case names fall here and hit nothing;
			// KEY_DIR_SC_UP, KEY_DIR_SC_DN and higher unnamed tags hit the whole side.
			if( tag < KEY_DIR_SC_UP ) {
				break;
			}
			// Skills whose data column 2 is 10 or more take the side from idx.
			if( skill_data_tbl[app.skillIdxSta][2] >= 10 ) {
				if( idx < app.btl_ply_max ) {
					start = 0;
					end = app.btl_ply_max;
				} else {
					start = app.btl_ply_max;
					end   = app.btl_chr_max;
				}
			}
			tag2 = 0;
			for( i=start;i<end;i++ ) {
				if( zen_tag_chk( app, i ) != 0 ) {
					if( set_flg == 0 ) {
						btl_target_set_sub( app, i, mode );
					} else {
						app.emy_chk_think_target[app.btl_act_que_tbl[0]-app.btl_ply_max,0,i] = 
							get_chk_think_target_cnt( app, app.btl_act_que_tbl[0], i );
					}
				}
			}
			break;
		case 10:		//単体（縦攻撃）
		case 11:		//単体（後列縦攻撃）
			for( i=start;i<end;i++ ) {
				// Hits anyone sharing idx's btl_chr_pos, any size-2 character, and size-4
				// characters counted one step further on: a size-4 enemy in area 5 gives (5+3-5)/3
				// = 1, matching an idx in area 8 where (8-5)/3 = 1.
				if( app.btl_chr_pos[idx] == app.btl_chr_pos[i] || app.btl_chr_size[i] == 2 || ( app.btl_chr_size[i] == 4 && 
					( ( app.btl_chr_area[i] + 3 - 5 ) / 3 ) == ( ( app.btl_chr_area[idx] - 5 ) / 3 ) ) ) {
					if( zen_tag_chk( app, i ) != 0 ) {
						if( set_flg == 0 ) {
							btl_target_set_sub( app, i, mode );
						} else {
							app.emy_chk_think_target[app.btl_act_que_tbl[0]-app.btl_ply_max,0,i] = 
								get_chk_think_target_cnt( app, app.btl_act_que_tbl[0], i );
						}
					}
				}
			}
			break;
		case 7:		//単体（横攻撃）
		case 8:		//３体（横攻撃）
			// Against a player only idx is hit; against enemies every one with the same (area-5)%3
			// as idx is hit.
			if( idx < app.btl_ply_max ) {
				if( set_flg == 0 ) {
					btl_target_set_sub( app, idx, mode );
				} else {
					app.emy_chk_think_target[app.btl_act_que_tbl[0]-app.btl_ply_max,0,idx] = 
						get_chk_think_target_cnt( app, app.btl_act_que_tbl[0], idx );
				}
			}
			else if( tag == 7  || tag == 8 ) {
				for( i=start;i<end;i++ ) {
					tag2 = ( ( app.btl_chr_area[idx] - 5 ) % 3 );
					// When idx's value is 0, size-3 enemies with value 1 are included too; e.g.
					// idx in area 8 gives 0, a size-3 enemy in area 6 gives 1 and is hit.
					if( tag2 == ( ( app.btl_chr_area[i] - 5 ) % 3 ) || ( tag2 == 0 && tag2 + 1 == ( ( app.btl_chr_area[i] - 5 ) % 3 ) 
						&& app.btl_chr_size[i] == 3 ) ) {
						if( zen_tag_chk( app, i ) != 0 ) {
							if( set_flg == 0 ) {
								btl_target_set_sub( app, i, mode );
							} else {
								app.emy_chk_think_target[app.btl_act_que_tbl[0]-app.btl_ply_max,0,i] = 
									get_chk_think_target_cnt( app, app.btl_act_que_tbl[0], i );
							}
						}
					}
				}
			}
			break;
		case 4:	//単体（前列攻撃）
		case 6:	//単体（前列縦攻撃）
			for( i=start;i<end;i++ ) {
				// Front-row ranges skip zen_tag_chk and test directly: btl_chr_pos 0 or size 2, hp
				// above 0, none of the bits in 17301504, and not the character at kibako_idx while
				// kibako_open_flg is set.
				if( app.btl_chr_pos[i] == 0 || app.btl_chr_size[i] == 2 ) {	//前列
					if( app.btl_chr_hp[i] > 0 && ( app.btl_chr_flg[i] & 17301504 ) == 0 ) {
						if( !app.kibako_open_flg || app.kibako_idx != i ) {
							if( set_flg == 0 ) {
								btl_target_set_sub( app, i, mode );
							} else {
								app.emy_chk_think_target[app.btl_act_que_tbl[0]-app.btl_ply_max,0,i] = 
									get_chk_think_target_cnt( app, app.btl_act_que_tbl[0], i );
							}
						}
					}
				}
			}
			break;
		}
	}
	
//2015.02.xx↑
	
	void btl_stat_flg_set( gameSystem.GameLib app, int idx, int flg, int mode ) {
		//状態異常フラグ設定
		if( mode == 0 ) {
			// Mode 0 ORs the bits in and, for an enemy, restarts that enemy's status icon timer at
			// KEY_DIR_26; any other mode clears the bits.
			app.btl_chr_stat[idx] |= flg;
			if( idx >= app.btl_ply_max ) {
				app.stat_icon_draw_time[idx-app.btl_ply_max] = KEY_DIR_26;
			}
		} else {
			app.btl_chr_stat[idx] &= ~flg;
		}
	}
	
	/// <summary>
	/// Counts leading nonzero entries of btl_get_skill[idx], stopping at the first 0 or at
	/// KEY_DIR_16; e.g. {5, 3, 0, 7} gives 2.
	/// </summary>
	int now_get_skill_max( gameSystem.GameLib app, int idx ) {
		int i;
		for( i=0;i<KEY_DIR_16;i++ ) {
			if( app.btl_get_skill[idx][i] == 0 ) {
				break;
			}
		}
		return( i );
	}
	
	/// <summary>
	/// Mode 1 counts living enemies; modes 0 and 2 count living players, and mode 2 leaves out
	/// those with any bit of 1051648 in btl_chr_stat.
	/// </summary>
	int living_chr_get( gameSystem.GameLib app, int mode ) {
		//生存キャラクター人数取得
		int i;
		int start = 0, end = app.btl_ply_max;
		int chr_cnt = 0;
		
		if( mode == 1 ) {
			start = app.btl_ply_max;
			end   = app.btl_chr_max;
		}
		for( i=start;i<end;i++ ) {
			if( app.btl_chr_hp[i] > 0 ) {
				if( mode != 2 ||
					( app.btl_chr_stat[i] & 1051648 ) == 0 ) {	//毒と混乱は生きていることにする
					chr_cnt++;
				}
			}
		}
		return( chr_cnt );
	}
	
	//2015.05.20 ↓ 施設バトル
	int jyogai_chk( gameSystem.GameLib app, int mode ) {
		//除外キャラクター人数取得
		int i;
		// Counts characters with flag bit 524288 set, on the enemy side for mode 1 and the player
		// side for any other mode.
		int start = 0, end = app.btl_ply_max;
		int chr_cnt = 0;
		
		if( mode == 1 ) {
			start = app.btl_ply_max;
			end   = app.btl_chr_max;
		}
		for( i=start;i<end;i++ ) {
			if( ( app.btl_chr_flg[i] & 524288 ) != 0 ) {
				chr_cnt++;
			}
		}
		return( chr_cnt );
	}
	//2015.05.20 ↑ 施設バトル
	
	void btl_chr_flg_set( gameSystem.GameLib app, int idx, int flg ) {
		//行動・対象フラグ設定
		app.btl_chr_flg[idx]  |= flg;
		// Besides ORing the bits, marks the attack as hit; when no damage request is queued
		// (req_dam_tbl[0][0] is -1) it restarts btlaniTime and moves to phase 5, unless a level-up
		// effect is pending.
		app.attack_hit_flg = true;
		if( app.req_dam_tbl[0][0] == -1 ) {
			app.btlaniTime = 0;
			if( !app.blvup_efe_req_flg ) {
				app.btl_pha = 5;
			}
		}
	}

	void btl_chr_flg_set2( gameSystem.GameLib app, int idx, int flg ) {
		//行動・対象フラグ設定
		app.btl_chr_flg2[idx] |= flg;
		// Same as btl_chr_flg_set, applied to btl_chr_flg2.
		app.attack_hit_flg = true;
		if( app.req_dam_tbl[0][0] == -1 ) {
			app.btlaniTime = 0;
			if( !app.blvup_efe_req_flg ) {
				app.btl_pha = 5;
			}
		}
	}

	void btl_chr_flg_set3( gameSystem.GameLib app, int idx, int flg ) {
		//行動・対象フラグ設定
		app.btl_chr_flg3[idx] |= flg;
		// Same as btl_chr_flg_set, applied to btl_chr_flg3.
		app.attack_hit_flg = true;
		if( app.req_dam_tbl[0][0] == -1 ) {
			app.btlaniTime = 0;
			if( !app.blvup_efe_req_flg ) {
				app.btl_pha = 5;
			}
		}
	}
	
	/// <summary>
	/// Returns the lowest-index player able to guard idx, or -1.
	/// </summary>
	int btl_chr_kabau_get( gameSystem.GameLib app, int idx ) {
		//******************************************************
		// かばえるキャラクター取得
		//******************************************************
		int i;
		int k_idx;
		k_idx = -1;
//add 2016/05/11↓
		for( i=0;i<app.btl_ply_max;i++ ) {
			if( ( app.btl_chr_flg[i] & 512 ) != 0 ) {
				// A player already guarding (flag bit 2, set by kabau_set) is skipped unless its
				// kabaware_chr_idx is 4, which lets it guard more than once.
				if( ( app.btl_chr_flg[i] & 2 ) == 0 ||
					app.kabaware_chr_idx[i] == 4 ) {	//みんなかばうパッシブを持っているか
//add 2016/05/11↑
					if( ( app.btl_chr_stat[i] & 1059840 ) == 0 &&
						( app.btl_chr_flg[i] & 17301540 ) == 0 &&
						app.btl_chr_hp[i] > 0 && app.btl_chr_hp[idx] > 0 &&
						( app.btl_chr_flg3[idx] & 8192 ) == 0 ) {			//かばわれてる最中でないこと
						// The guard must be linked to idx itself, or hold 4, which matches any
						// idx.
						if( app.kabaware_chr_idx[i] == idx || app.kabaware_chr_idx[i] == 4 ) {
							k_idx = i;
							break;
						}
					}
				}
			}
		}
		return( k_idx );
	}
	
	void kabau_set( gameSystem.GameLib app, int target_idx, int k_idx ) {
		//******************************************************
		// かばう処理
		//******************************************************
		Vector3 vec;
		// These two bits are the ones btl_chr_kabau_get tests, so the same target is not guarded
		// twice.
		app.btl_chr_flg[k_idx] |= 2;
		app.btl_chr_flg3[target_idx] |= 8192;
		// Only phase 4 moves the guard's model. It goes beside the target (+0.5 x) unless the
		// skill's data column 3 is nonzero, the move is not a normal attack and the guard holds 4;
		// then it stays at its own place (+0.3 x).
		if( app.btl_pha == 4 ) {
			if( skill_data_tbl[app.skillIdxSta][3] == 0 || app.btl_com_dat == 1 || app.kabaware_chr_idx[k_idx] != 4 ) {
				vec = GSYS.cobj_data_obj[app.scr_hensu[269+target_idx]].transform.position;
				vec.x += 0.5f;
			} else {
				vec = GSYS.cobj_data_obj[app.scr_hensu[269+k_idx]].transform.position;
				vec.x += 0.3f;
			}
			if( app.kabaware_chr_idx[k_idx] == 4 ) {
				btl_msg_log_set2( app, "みんな守る効果発動！", KEY_DIR_26 );
			} else {
				btl_msg_log_set2( app, "まもる効果発動！", KEY_DIR_26 );
			}
			GSYS.cobj_data_obj[app.scr_hensu[269+k_idx]].transform.position = vec;
		}
	}
	
	void btl_emy_pos_chg_chk( gameSystem.GameLib app ) {
	}

	/// <summary>
	/// Picks a living slot near area_check, trying up to three (mode 1: two) lanes before giving up
	/// and returning area_check-1. Modes 0 and 1 search enemies and return an area offset; other
	/// modes search players by btl_chr_pos%3 from selUse and return a player index.
	/// </summary>
	int emy_pos_sel_get( gameSystem.GameLib app, int mode, int add ) {
		//敵ポジ取得（後列生存してたら後列、いなかったら前列）
		int loop;
		int i, idx;
		int pos = 0;
		int ret = app.area_check - 1;
		
		if( mode == 0 ) {
			// Starting lane from area_check%3: with add not 1, 0→2, 1→0, 2→1; with add 1, 0→1,
			// 1→2, 2→0. Each failed lane steps again the same way; e.g. area_check 3, add 0 tries
			// lanes 2, 1, then 0.
			if( add != 1 ) {
				pos = 1;
				if( ( app.area_check % 3 ) == 0 ) {
					pos = 2;
				} else if( ( app.area_check % 3 ) == 1 ) {
					pos = 0;
				}
			} else {
				if( ( app.area_check % 3 ) == 0 ) {
					pos = 1;
				} else if( ( app.area_check % 3 ) == 1 ) {
					pos = 2;
				}
			}
			
			for( loop=0;loop<3;loop++ ) {
				for( i=app.btl_ply_max;i<app.btl_chr_max;i++ ) {
					if( ( ( app.btl_chr_area[i] - 5 ) % 3 ) == pos && app.btl_chr_hp[i] > 0 ) {
						// Returns the found enemy's area-5 plus add.
						ret = ( app.btl_chr_area[i] - 5 ) + add;
						break;
					}
				}
				if( i != app.btl_chr_max ) {
					break;
				} else {
					if( add != 1 ) {
						if( ( pos % 3 ) == 0 ) {
							pos = 2;
						} else if( ( pos % 3 ) == 1 ) {
							pos = 0;
						} else {
							pos = 1;
						}
					} else {
						if( ( pos % 3 ) == 0 ) {
							pos = 1;
						} else if( ( pos % 3 ) == 1 ) {
							pos = 2;
						} else {
							pos = 0;
						}
					}
				}
			}
		} else if( mode == 1 ) {
			// Mode 1 works on (area-5)/3 values 0 and 1 instead, starting at 1 when area_check/3
			// is 0, and returns area-5-1.
			pos = 0;
			if( ( app.area_check / 3 ) == 0 ) {
				pos = 1;
			}
			
			for( loop=0;loop<2;loop++ ) {
				for( i=app.btl_ply_max;i<app.btl_chr_max;i++ ) {
					if( ( ( app.btl_chr_area[i] - 5 ) / 3 ) == pos && app.btl_chr_hp[i] > 0 ) {
						ret = ( app.btl_chr_area[i] - 5 ) - 1;
						break;
					}
				}
				if( i != app.btl_chr_max ) {
					break;
				} else {
					if( pos == 0 ) {
						pos = 1;
					} else if( pos == 1 ) {
						pos = 0;
					}
				}
			}
		} else if( mode == 2 ) {			// 横にふんずける
			// Modes 2 and other values run the same search, over players, starting from the lane
			// of selUse's btl_chr_pos.
			if( add != 1 ) {
				pos = 1;
				if( app.btl_chr_pos[app.selUse] == 0 ) {
					pos = 2;
				} else if( app.btl_chr_pos[app.selUse] == 1 ) {
					pos = 0;
				}
			} else {
				pos = 0;
				if( app.btl_chr_pos[app.selUse] == 0 ) {
					pos = 1;
				} else if( app.btl_chr_pos[app.selUse] == 1 ) {
					pos = 2;
				}
			}
			
			for( loop=0;loop<3;loop++ ) {
				for( i=0;i<app.btl_ply_max;i++ ) {
					if( ( app.btl_chr_pos[i] % 3 ) == pos && app.btl_chr_hp[i] > 0 ) {
						ret = i;
						break;
					}
				}
				if( i != app.btl_ply_max ) {
					break;
				} else {
					if( add != 1 ) {
						if( ( pos % 3 ) == 0 ) {
							pos = 2;
						} else if( ( pos % 3 ) == 1 ) {
							pos = 0;
						} else {
							pos = 1;
						}
					} else {
						if( ( pos % 3 ) == 0 ) {
							pos = 1;
						} else if( ( pos % 3 ) == 1 ) {
							pos = 2;
						} else {
							pos = 0;
						}
					}
				}
			}
		} else {
			if( add != 1 ) {
				pos = 1;
				if( app.btl_chr_pos[app.selUse] == 0 ) {
					pos = 2;
				} else if( app.btl_chr_pos[app.selUse] == 1 ) {
					pos = 0;
				}
			} else {
				pos = 0;
				if( app.btl_chr_pos[app.selUse] == 0 ) {
					pos = 1;
				} else if( app.btl_chr_pos[app.selUse] == 1 ) {
					pos = 2;
				}
			}
			
			for( loop=0;loop<3;loop++ ) {
				for( i=0;i<app.btl_ply_max;i++ ) {
					if( ( app.btl_chr_pos[i] % 3 ) == pos && app.btl_chr_hp[i] > 0 ) {
						ret = i;
						break;
					}
				}
				if( i != app.btl_ply_max ) {
					break;
				} else {
					if( add != 1 ) {
						if( ( pos % 3 ) == 0 ) {
							pos = 2;
						} else if( ( pos % 3 ) == 1 ) {
							pos = 0;
						} else {
							pos = 1;
						}
					} else {
						if( ( pos % 3 ) == 0 ) {
							pos = 1;
						} else if( ( pos % 3 ) == 1 ) {
							pos = 2;
						} else {
							pos = 0;
						}
					}
				}
			}
		}
		return( ret );
	}

	void snd_req_set( gameSystem.GameLib app, int no, int wait ) {
        //******************************************************
        // 曲再生予約
        //******************************************************
        if( app.btl_auto_flg ) {
            // Auto battle shortens the delay to a quarter, e.g. 20 becomes 5. Both values are
            // stored as sbyte, so they must fit in -128 to 127.
            wait /= 4;  //2015.03.03 オート戦
        }
        app.req_sound[0] = ( sbyte )no;
        app.req_sound[1] = ( sbyte )wait;
		
	}
	
	void snd_req_chk( gameSystem.GameLib app ) {
		//******************************************************
		// 曲再生チェック
		//******************************************************
		if( app.req_sound[0] != -1 ) {
			// The slot is -1 when empty. A wait of 2 counts down on two calls and plays on the
			// third, after which the slot is emptied.
			if( app.req_sound[1] <= 0 ) {
				app.req_sound[1] = 0;
				snd_req_sub( app, app.req_sound[0], 1 );
				app.req_sound[0] = -1;
			} else {
				app.req_sound[1]--;
			}
		}
		// A kept BGM number plays once its own countdown reaches 0; a zero wait means nothing is
		// pending.
		if( app.keep_bgm_wait != 0 ) {
			app.keep_bgm_wait--;
			if( app.keep_bgm_wait == 0 ) {
				bgm_req( app, app.keep_bgm_no, 0, 0, 1 );
			}
		}
	}
	
	void btl_chr_ptn_chg_chk( gameSystem.GameLib app ) {
		//キャラクターパターン切り替えチェック
		for( int i=0;i<app.btl_ply_max;i++ ) {
			// Only players with the top flag bit are handled. Until btl_chr_ptn_chg reaches ptn+4
			// or ptn+6 a pattern change of 5 is requested again; once it does, the change state is
			// reset, the top bit is cleared and SYS_KEY_BUTTON_OFF is set.
			if( ( app.btl_chr_flg[i] & 0x80000000 ) != 0 ) {
				int  ptn = app.btl_chr_ptn[i];
				int wep_type = get_wep_type( app, app.scr_hensu[269+i], 0 );
				//転換棒にしまう
				if( app.btl_chr_ptn_chg[i] != ptn + 4 && app.btl_chr_ptn_chg[i] != ptn + 6 ) {
					app.btl_chr_ptn_chg_req[i] = 5;
				} else {
					app.btl_chr_ptn_chg[i] = -1;
					app.btl_chr_ptn_chg_req[i] = -1;
					app.btl_chr_flg[i] &= 0x7FFFFFFF;
					app.other_flg |= SYS_KEY_BUTTON_OFF;
				}
			}
		}
	}
	
	long long_damage_counter_stop( gameSystem.GameLib app, long damage ) {
		//ダメージ関連
		if( damage > 999999 ) {
			damage = 999999;
		}
		if( damage <= 0 ) {
			damage = 1;
		}
		return( damage );
	}

	int damage_counter_stop( gameSystem.GameLib app, int damage, int mode = 0 ) {
		//ダメージ関連
		if( damage > 999999 ) {
			damage = 999999;
		}
		// Mode 1 keeps zero and negative values, e.g. -5 stays -5; only the upper clamp still
		// applies.
		if( mode != 1 ) {
			if( damage <= 0 ) {
				damage = 1;
			}
		}
		return( damage );
	}

	void skill_target_name_draw( gameSystem.GameLib app, int target ) {
		//スキル対象表示
		int x, y;
		int xofs = 0, yofs = 0;
		int js = 0;
		string mot;
		string mot2 = string.Empty;
		int rCode;
		
		x = 152;
		// Draws a band at y 136 and the target label at x 480. While a message log is showing, the
		// band grows by KEY_DIR_SHARP and the text moves down by the same amount.
		y = 136 + ( KEY_DIR_10 - font_size ) / 2;
		
		rCode = 1;
		if( app.btl_msg_log_time != 0 || app.btl_msg_log_time2 != 0 ) {
			js = KEY_DIR_SHARP;
		}
		x += xofs;
		y += yofs;
		
		Color nowCol = req_col2;
		// Three pieces: 80 wide fading in, 480 wide solid at x+80, then 80 wide fading out at
		// x+560, where the middle piece ends. req_col2 is saved before the fills and put back
		// after them.
		fillRectGradationRGB(x,136,80,
								KEY_DIR_10+js,
							    0,0,0,70,1);
		fillRectGradationRGB(x+80,136,480		,KEY_DIR_10+js,
								0,0,70,70,1);
		fillRectGradationRGB(x+80+620-140,136,80,KEY_DIR_10+js,
								0,0,70,0,1);
		
		
		req_col2 = nowCol;
		x = 480;
		__setColor( app, 0xffffff );
		mot = "味方";
		// Label prefix is ally, or enemy in phase 7.
		if( app.btl_pha == 7 ) {
			mot = "敵";
		}
		
		// Same equipment override as skl_target_set_sub, so the label matches the range actually
		// used.
		if( app.btl_com_dat == 1 && app.btl_act_que_tbl[0] < app.btl_ply_max ) {
			target = 0;
			if( atk_hani_chg_soubi_chk( app, app.btl_act_que_tbl[0], 1 ) != 0 ) {
				target = KEY_DIR_SC_UP;
			} else if( atk_hani_chg_soubi_chk( app, app.btl_act_que_tbl[0], 0 ) != 0 ) {
				target = 7;
			} else if( atk_hani_chg_soubi_chk( app, app.btl_act_que_tbl[0], 2 ) != 0 ) {
				target = 10;
			}
		}
			
		// In phase 2, an actor without flag bit 4 and with a chosen enemy (com_set_selUse not -1),
		// outside a fusion action, gets that enemy's name with no side prefix.
		if( app.btl_pha == 2 && ( app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4 ) == 0 &&
			app.com_set_selUse != -1 && app.btl_fusion_act_flg == 0 ) {
			mot = mot2;
			mot += emy_name_get( app, app.com_set_selUse + app.btl_ply_max );
			drawString_sub( app, mot, x+xofs, y+js, rCode );
		} else {
			switch( target ) {
			case 0:		//通常単体（ランダム発動）
			case 5:		//単体（後列攻撃）
			case 1:		//単体（上級者）
				// Single targets show a player's name in phase 6, otherwise the enemy in slot
				// selUse.
				if( app.btl_pha == 6 ) {
					mot = string.Format( "{0}{1}", mot2, get_chr_name( app, app.scr_hensu[269+app.selUse] ) );
					drawString_sub( app, mot, x+xofs, y+js, rCode );
				} else {
					mot = mot2;
					mot += emy_name_get( app, app.selUse + app.btl_ply_max );
					drawString_sub( app, mot, x+xofs, y+js, rCode );
				}
				break;
			case KEY_DIR_SC_UP:		//敵全体攻撃
			case KEY_DIR_SC_DN:		//味方全体攻撃
				mot += "全体";
				
				drawString_sub( app, mot, x+xofs, y+js, rCode );
				break;
			case 14:	//全体（味方リーダー攻撃）
			case KEY_DIR_1:		//全体（上級者）
				mot = string.Format( "{0}敵味方全体", mot2 );
				drawString_sub( app, mot, x+xofs, y+js, rCode );
				break;
			case 4:	//単体（前列攻撃）
			case 6:	//単体（前列縦攻撃）
				mot += "前列";
				drawString_sub( app, mot, x+xofs, y+js, rCode );
				break;
			case 10:		//単体（縦攻撃）
			case 11:		//単体（後列縦攻撃）
				mot += "縦列";
				drawString_sub( app, mot, x+xofs, y+js, rCode );
				break;
			case 7:		//単体（横攻撃）
			case 8:		//３体（横攻撃）
				mot += "横列";
				drawString_sub( app, mot, x+xofs, y+js, rCode );
				break;
			}
		}
	}
	
	/// <summary>
	/// Writes |dam|'s digits, lowest first, into btl_dam_moji[idx]: [0] digit, [1] frame in
	/// dam_move2, [2] start delay. The lowest digit starts at frame 1 with no delay, digit k at
	/// frame 0 with delay k-1. Example 352: digits 2, 5, 3, with delays 0 and 1 for the 5 and the
	/// 3. Returns the digit count, 0 for dam 0.
	/// </summary>
	int damage_bunkai_set( gameSystem.GameLib app, int idx, int dam ) {
		int loop;
		int tag;
		int move = 0;
		if( dam < 0 ) {
			dam *= -1;
		}
		while( dam != 0 ) {
			tag = dam % 10;
			dam -= tag;
			dam /= 10;
			app.btl_dam_moji[idx][move][0] = ( sbyte )tag;
			app.btl_dam_moji[idx][move][1] = 0;
			app.btl_dam_moji[idx][move][2] = ( sbyte )( move-1 );
			if( move == 0 ) {
				app.btl_dam_moji[idx][move][1] = 1;
				app.btl_dam_moji[idx][move][2] = 0;
			}
			move++;
		}
		return( move );
	}
	
	void draw_btl_kazu_img( gameSystem.GameLib app, int data, int zketa, int psX, int psY, int col, int img_no, int ofs_size ) {
		int tag;
		int xx = 7;
		// Moves psX to the lowest digit's place so the number is centred: with ofs_size 0, step 20
		// and three digits it adds 20-10 = 10. It is then clamped so that digit fits before x 960.
		psX += ( ( num_size_tbl2[img_no,1] * ( kazu_keta_get( app, data ) - 1 ) ) >> 1 ) 
			- ( num_size_tbl2[img_no,1] >> 1 ) - ofs_size * num_size_tbl2[img_no,1] / 2 
			+ ofs_size * num_size_tbl2[img_no,1] / 2 * ( kazu_keta_get( app, data ) - 1 );
		if( ( psX + num_size_tbl2[img_no,1] > 960 ) ) {
			psX = 960 - num_size_tbl2[img_no,1];
		}
		// Draws right to left, stepping left by step plus ofs_size times step. The do-while draws
		// at least one digit, and a nonzero zketa pads with zeros to that many digits.
		do {
			tag = data % 10;
			data -= tag;
			data /= 10;
			draw_ptn_sub_rgb( app, tag, psX, psY, num_size_tbl2[img_no,0] + ofs_size,
				num_size_tbl2[img_no,0] + ofs_size, 0, ptn_col_tbl[col] );
				
			psX -= ( num_size_tbl2[img_no,1] + ( ofs_size * num_size_tbl2[img_no,1] ) );
			if( zketa != 0 ) {
				zketa--;
			}
		} while( data != 0 || zketa != 0 );
	}
	
	/// <summary>
	/// Digit count of |num|, e.g. 1050 gives 4; 0 gives 0.
	/// </summary>
	int kazu_keta_get( gameSystem.GameLib app, int num ) {
		int move = 0;
		if( num < 0 ) {
			num *= -1;
		}
		while( num != 0 ) {
			num /= 10;
			move++;
		}
		return( move );
	}
	
	int kazu_keta_getL( gameSystem.GameLib app, long num ) {
		int move = 0;
		if( num < 0 ) {
			num *= -1;
		}
		while( num != 0 ) {
			num /= 10;
			move++;
		}
		return( move );
	}
	
	void btl_kazu_ani_draw( gameSystem.GameLib app, int idx, int psX, int psY, int keta, int col, int img_no ) {
		//ダメージ表示アニメ
		int loop = 0;
		int tag;
		int ydata = 0;
		int ydata2 = 1;
		// Shifts right by half of keta-1 steps of KEY_DIR_18, then clamps so the first glyph stays
		// before x 960.
		psX += ( ( KEY_DIR_18 ) * ( keta - 1 ) ) >> 1;
		if( ( psX + KEY_DIR_2 > 960 ) ) {
			psX = 960 - KEY_DIR_2;
		}
		do {
			// Digits still at frame 0 are drawn shifted by ydata, which grows 0, 1, 3, 7 as such
			// digits follow each other; started digits use their dam_move2 height.
			if( app.btl_dam_moji[idx][loop][1] == 0 ) {
				draw_ptn_sub_rgb( app, app.btl_dam_moji[idx][loop][0], psX - KEY_DIR_2, 
					psY - dam_move2[app.btl_dam_moji[idx][loop][1]] + ydata, 
					num_size_tbl2[img_no,0], num_size_tbl2[img_no,0], 0, ptn_col_tbl[col] );
				
				ydata += ydata2;
				ydata2 += ydata2;
			} else {
				draw_ptn_sub_rgb( app, app.btl_dam_moji[idx][loop][0], psX - KEY_DIR_2, 
					psY - dam_move2[app.btl_dam_moji[idx][loop][1]], 
					num_size_tbl2[img_no,0], num_size_tbl2[img_no,0], 0, ptn_col_tbl[col] );
			}
			// A digit moves on only while below frame 14, not -1 and with no delay left; the step
			// is ply_speed cut to a whole sbyte, clamped to the last table index 14.
			if( app.btl_dam_moji[idx][loop][1] < 14 && app.btl_dam_moji[idx][loop][1] != -1 && app.btl_dam_moji[idx][loop][2] <= 0 ) {
				app.btl_dam_moji[idx][loop][1] += ( sbyte )( 1.0f * ply_speed );		//Edit! 2015/09/xx
				if( app.btl_dam_moji[idx][loop][1] >= dam_move2.Length ) {
					app.btl_dam_moji[idx][loop][1] = ( sbyte )( dam_move2.Length - 1 );
				}
			}
			// The delay counts down by the same step and stops at 0, so higher digits start their
			// hop later.
			if( app.btl_dam_moji[idx][loop][2] > 0 ) {
				app.btl_dam_moji[idx][loop][2] -= ( sbyte )( 1.0f * ply_speed );		//Edit! 2015/09/xx
				if( app.btl_dam_moji[idx][loop][2] < 0 ) {
					app.btl_dam_moji[idx][loop][2] = 0;
				}
			}
			psX -= KEY_DIR_18;
			if( keta != 0 ) {
				keta--;
			}
			loop++;
			// At most six digits are drawn, whatever keta says.
			if( loop == 6 ) {
				break;
			}
		} while( keta != 0 );
	}
	
	void monster_data_copy( gameSystem.GameLib app, int idx, int tag, int mode ) {
		int loop;
		// Mode 0 copies the first KEY_DIR_8 values of row tag into row idx; any other mode copies
		// them from monster_dat_tbl_uni.
		if( mode == 0 ) {
			for( loop=0;loop<KEY_DIR_8;loop++ ) {
				app.monster_dat_tbl[idx][loop] = app.monster_dat_tbl[tag][loop];
			}
		} else {
			for( loop=0;loop<KEY_DIR_8;loop++ ) {
				app.monster_dat_tbl[idx][loop] = app.monster_dat_tbl_uni[loop];
			}
		}
	}
	
	int area_chr_idx_get( gameSystem.GameLib app, int area ) {
		//エリアにいるキャラクターのIDを返す
		int ret = -1;
		int i;
		// Areas below 5 are player areas: the first player with that btl_chr_area, or -1. Enemy
		// areas read area_emy_idx_tbl.
		if( area < 5 ) {
			for( i=0;i<app.btl_ply_max;i++ ) {
				if( area == app.btl_chr_area[i] ) {
					ret = i;
					break;
				}
			}
		} else if( area >= 5 ) {
			ret = app.area_emy_idx_tbl[area-5];
		}
		return( ret );
	}
	
	int area_emy_idx_get( gameSystem.GameLib app, int area ) {
		// Areas 5-13 read the table; a player area below btl_ply_max is returned as the index
		// itself. Anything else gives btl_ply_max, e.g. area 4 with btl_ply_max 4.
		if( area >= 5 && area < 14 ) {
			return( app.area_emy_idx_tbl[area-5] );
		} else if( area < 5 && area < app.btl_ply_max ) {
			return( area );
		}
		return( app.btl_ply_max );
	}

	int area_chr_chk( gameSystem.GameLib app, int area, int mode ) {
		int ret = 0;
		int i;
		// Every player area counts as occupied; an enemy area only when its table entry is not -1.
		if( area >= 5 ) {
			if( app.area_emy_idx_tbl[area-5] != -1 ) {
				ret = 1;
			}
		} else {
			return( 1 );
		}
		return( ret );
	}
		
//追記分
	int btl_nor_atk_efe_set( gameSystem.GameLib app, int use_idx, int tag_idx, int wait_ofs, Vector3 ofs_vec, int non_move_efe_req = 0 ) {
		//通常攻撃エフェクトセット
		int req_no = -1;
		int wep_type;
		// tag_idx is one higher than the target's character index: efe_pos_set, the size and
		// position lookups use tag_idx-1, while effect_request gets tag_idx.
		int atk_wait = 14+wait_ofs;
		int ts = KEY_DIR_6 + 0;
		efe_pos_set( app, tag_idx-1, 0 );
		if( use_idx < app.btl_ply_max ) {
			now_act_ply_obj_idx = ( byte )app.scr_hensu[269+use_idx];
			now_act_ply_obj = GSYS.cobj_data_obj[app.scr_hensu[269+use_idx]];
			now_ply_motion_name = GSYS.cobj_ply_motion_name[app.scr_hensu[269+use_idx]];
			// The player's attack start is its base position, moved 0.21 in x per btl_chr_pos
			// step, stored with its scale in this class's current-actor fields.
			now_act_ply_pos = new Vector3( app.btl_chr_pos_dat[use_idx,0]+(float)app.btl_chr_pos[use_idx]*0.21f,
				app.btl_chr_pos_dat[use_idx,1], app.btl_chr_pos_dat[use_idx,2] );
			now_act_ply_scale = new Vector3( app.btl_chr_scale[use_idx,0],
				app.btl_chr_scale[use_idx,1], app.btl_chr_scale[use_idx,2] );
			wep_type = get_wep_type( app, app.scr_hensu[269+use_idx], 0 );
			
			// Effect choice: flg2 bit 1073741824 gives effect 8; otherwise flg3 bit 0x10000000
			// while other_flg has bit 8 gives 160; otherwise the weapon type decides through
			// get_btl_atk_efe_no.
			if( ( app.btl_chr_flg2[use_idx] & 1073741824 ) != 0 ) {
				req_no = effect_request( 8, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], 
					tag_idx, app.atk_btl_wait + atk_wait, btl_efe_size_get( app, tag_idx-1 ), tag_pos_vec_get( app, use_idx ), tag_pos_vec_get( app, tag_idx-1 ) );
			} else if( ( app.btl_chr_flg3[use_idx] & 0x10000000 ) != 0 && ( app.other_flg & 8 ) != 0 ) {
				req_no = effect_request( 160, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], 
					tag_idx, app.atk_btl_wait + atk_wait, btl_efe_size_get( app, tag_idx-1 ), tag_pos_vec_get( app, use_idx ), tag_pos_vec_get( app, tag_idx-1 ) );
			} else {
				req_no = effect_request( get_btl_atk_efe_no( app, wep_type ), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], 
					tag_idx, app.atk_btl_wait + atk_wait, btl_efe_size_get( app, tag_idx-1 ), tag_pos_vec_get( app, use_idx ), tag_pos_vec_get( app, tag_idx-1 ) );
			}
		} else {
			// Enemy models sit at object index 9 plus the enemy slot.
			now_act_ply_obj_idx = ( byte )( 9+use_idx-app.btl_ply_max );
			now_act_ply_obj = GSYS.cobj_data_obj[( byte )( 9+use_idx-app.btl_ply_max )];
			
			// The image number selects an (effect, wait) pair, so btl_chr_img_no must be 0-3 for
			// the eight-entry table. Auto battle, or sys_save[KEY_DIR_8] other than 1, always uses
			// effect 104 but keeps the table's wait.
			if(  !app.btl_auto_flg && app.sys_save[KEY_DIR_8] == 1 ) {
				req_no = effect_request( btl_mon_atk_efe_dat[app.btl_chr_img_no[use_idx]*2], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], 
					tag_idx, ts + btl_mon_atk_efe_dat[app.btl_chr_img_no[use_idx]*2+1], btl_efe_size_get( app, tag_idx-1 ), 
					tag_pos_vec_get( app, use_idx ), tag_pos_vec_get( app, tag_idx-1 ) );
			} else {
				req_no = effect_request( 104, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], 
					tag_idx, ts + btl_mon_atk_efe_dat[app.btl_chr_img_no[use_idx]*2+1], btl_efe_size_get( app, tag_idx-1 ), 
					tag_pos_vec_get( app, use_idx ), tag_pos_vec_get( app, tag_idx-1 ) );
			}
		}
		return( req_no );
	}
	
	int get_btl_atk_efe_no( gameSystem.GameLib app, int ply ) {
		int ret;
		
		// Auto battle, or sys_save[KEY_DIR_8] other than 1, always gives 104.
		if( !app.btl_auto_flg && app.sys_save[KEY_DIR_8] == 1 ) {
			ret = 8;
			if( ply < 6 ) {
				if( ply >= buki_effect_no_tbl.Length ) {
					ret = 8;
				} else {
					ret = buki_effect_no_tbl[ply];
				}
			}
		} else {
			ret = 104;
		}
		
		return ret;
	}
}
