/*
 * Runs the battle's two-line message log, picks default targets for a command, highlights the
 * chosen characters, draws enemy HP gauges and status panels, and resets the camera and skill
 * motions. All state lives on the GameLib instance that each method receives. The set methods
 * write btl_msg_log_tbl/time and the matching "2" fields. btl_msg_log_ctrl counts them down each
 * frame and btl_msg_log_draw shows whichever are non-zero. fast_tag_set_sub fills selUse and
 * area_check and builds the target table through skl_target_set or btl_target_set, and
 * tag_area_draw_sub then walks that table; btl_chr_icade_reset restores colours before any dimming
 * or fading.
 */
using UnityEngine;

public partial class gameSystem:MonoBehaviour{
    // x, y offset and width, height of the touch area of monster images 0-3 (as btl_mon_size_tbl)
    private short[][] btl_mon_tap_aera_ofs_tbl = new short[][]{ new short[]{ 0, 0, 100, 200 }, new short[]{ 0, 0, 100, 200 }, new short[]{ 0, 0, 100, 200 }, new short[]{ 0, 0, 100, 200 } };
    // by skill: 0 picks the actor's motion from its state
    private short[] skl_hatudou_motion_type = new short[83];
    // (skill, model) pairs of enemies that change model for a skill: none
    private short[] emy_skill_chg_model = new short[]{};
    // camera offset by the size kind 0-8 of a big boss (btl_no_big_boss_idx, set for kinds 2 and 8): none
    public float[,] mon_size_camera_ofs = new float[,]{ { 0f, 0f, 0f }, { 0f, 0f, 0f }, { 0f, 0f, 0f }, { 0f, 0f, 0f }, { 0f, 0f, 0f }, { 0f, 0f, 0f }, { 0f, 0f, 0f }, { 0f, 0f, 0f }, { 0f, 0f, 0f } };
    // icon of each monster attribute 1-4 (0 draws pattern 0)
    private int[] mon_zoku_icon_tbl = new int[]{ 0, 180, 181, 182, 183 };
    // the four enemy areas (5-13) that get a status panel
    private int[] b_chk_area = new int[]{ 5, 6, 7, 8 };
    // status icon pattern of enemy areas 5-13
    private short[] emy_ico_ptn_tbl = new short[]{ 0, 0, 0, 0, 0, 0, 0, 0, 0 };
    /// <summary>
    /// Puts msg followed by msg2 on the first line and clears the skill flag, so it is drawn with 9
    /// unless the caller sets the flag afterwards. A positive time gets 5 extra frames (30 becomes
    /// 35). A time of 0 stays 0, so the line is stored but not shown. moji_time always gets time+5.
    /// </summary>
    void btl_msg_log_set(GameLib app, string msg, string msg2, int time){
		app.btl_msg_log_tbl = msg + msg2;
		app.btl_msg_log_time = (short)time;
		if( time>0 ){
			app.btl_msg_log_time += 5;
		}
		app.btl_skl_msg_flg = false;
		app.moji_time = time + 5;
	}

	/// <summary>
	/// In auto battle both lines are wiped and msg goes on the first line. Otherwise only the
	/// second line is written, and the first keeps its text and countdown.
	/// </summary>
	void btl_msg_log_set2( GameLib app, string msg, int time ){
		if( app.btl_auto_flg ){
			btl_msg_log_clear( app );
			btl_msg_log_set( app, msg, "", time );
		}else{
			app.btl_msg_log_tbl2 = msg;
			app.btl_msg_log_time2 = (short)time;
			if( time>0 ){
				app.btl_msg_log_time2 += 5;
			}
			app.moji_time = time = time + 5;
		}
	}
    /// <summary>
    /// Called once per frame. Each countdown drops by ply_speed cast to short and is clamped at 0,
    /// and the text is emptied at that point. At speed 2, a 35-frame line lasts 18 calls (35, 33, …
    /// 1, then -1 clamped to 0).
    /// </summary>
    void btl_msg_log_ctrl(GameLib app){
		if( app.btl_msg_log_time>0 ){
			app.btl_msg_log_time -= (short)(1*ply_speed);
			if( app.btl_msg_log_time <=0 ){
				app.btl_msg_log_time = 0;
				app.btl_msg_log_tbl = string.Empty;
				app.btl_skl_msg_flg = false;
			}
		}
		if( app.btl_msg_log_time2>0 ){
			app.btl_msg_log_time2 -= (short)(1*ply_speed);
			if( app.btl_msg_log_time2 <=0 ){
				app.btl_msg_log_time2 = 0;
				app.btl_msg_log_tbl2 = string.Empty;
			}
		}
	}
    void btl_msg_log_draw(GameLib app){
		int	i3, i4, i6 = 0, chr;
		Color color;
		int	col_flg = 0;	// ログ表示フラグ
		// Stays -3 only when just the second line is visible; a visible first line resets it to 0.
		int	scr_ofy = -3; 	// yオフセット
		i4=152;
		// The strip is one KEY_DIR_10 row tall per visible line, plus 1 pixel when only one line
		// shows.
		if(app.btl_msg_log_time!=0 || app.btl_msg_log_time2!=0){
			if(app.btl_msg_log_time!=0){
				i6+=KEY_DIR_10;
				scr_ofy=0;
				col_flg++;
			}
			if(app.btl_msg_log_time2!=0){
				i6+=KEY_DIR_10;
				col_flg++;
			}
			if(col_flg==1) i6+=1;
			// The three fills span x 152–232, 232–712 and 712–792. Their last colour values ramp
			// from 0 to 70, hold 70, then fall back to 0. req_col2 is put back afterwards so later
			// drawing sees the colour it had before the strip.
			color = req_col2;
			fillRectGradationRGB(i4,136,80,i6,0,0,0,70,1);
			fillRectGradationRGB(i4+80,136,480,i6,0,0,70,70,1);
			fillRectGradationRGB(i4+80+620-140,136,80,i6,0,0,70,0,1);
			req_col2 = color;
		}
		setFont(0,20);
		if(app.btl_msg_log_time!=0){
			i6=9;
			// Skill messages pass 6 instead of 9 to the string draw.
			if(app.btl_skl_msg_flg) i6=6;
			int off = 0;
			// Drawn at x 480, centred vertically in a KEY_DIR_10-high row starting at y 136.
			_code_drawString2( app, app.btl_msg_log_tbl, 480, 136+(KEY_DIR_10-font_size)/2+off, i6, 1,0 );
		}
		if(app.btl_msg_log_time2!=0){
			int off = 0;
			// The second line drops one row when the first line is also shown; otherwise it takes
			// the first row, raised by scr_ofy.
			if(app.btl_msg_log_time!=0) off=KEY_DIR_10;
			i6=9;
			_code_drawString2( app, app.btl_msg_log_tbl2, 480, 136+(KEY_DIR_10-font_size)/2+off+scr_ofy, i6, 1,0 );
		}
		// Puts the font size back to KEY_DIR_10 for the drawing that follows.
		setFont(0,KEY_DIR_10);
	}
	/// <summary>
	/// Wipes both lines and the message flags at once, so nothing is left for btl_msg_log_ctrl to
	/// count down.
	/// </summary>
	void btl_msg_log_clear(GameLib app){
		app.btl_msg_log_tbl = string.Empty;
		app.btl_msg_log_time = 0;
		app.btl_msg_log_tbl2 = string.Empty;
		app.btl_msg_log_time2 = 0;
		app.btl_skl_msg_flg = false;
		app.btl_code_msg_draw_flg = false;
		app.auto_moji_non_kasoku_flg = false;
	}

    /// <summary>
    /// Mode 0 returns -1. Otherwise it scans areas 5 to KEY_DIR_4-1 and returns the first enemy
    /// index that is present, lacks flag 131072 and passes the filters. hp_chk_mode 0 wants living
    /// enemies and 1 dead ones; any other value skips every area. When nothing matches it returns
    /// btl_ply_max, which callers subtract to get 0. With btl_ply_max 3 and a match at index 4, the
    /// caller's selUse becomes 1.
    /// </summary>
    int fast_area_tag_get(GameLib app, int mode, int hp_chk_mode, int forward_chk_flg){
		int i, area;
		int rt_area = -1;
		if(mode==0) return rt_area;
		rt_area = app.btl_ply_max;
		for(i=5;i<KEY_DIR_4;i++){
			area = area_emy_idx_get(app, i);
			if(area==-1) continue;
			if((app.btl_chr_flg[area]&131072)!=0) continue;
			if(hp_chk_mode!=0 && hp_chk_mode!=1) continue;
			if(hp_chk_mode==0 && app.btl_chr_hp[area]<=0) continue;
			if(hp_chk_mode==1 && app.btl_chr_hp[area]>0) continue;
			if(forward_chk_flg!=0 && app.btl_chr_pos[area]!=0) continue;
			rt_area = area;
			break;
		}
		return rt_area;
	}

    void fast_tag_set(GameLib app, int mode){
		// Always selects automatically (sel_mode 0), using column 3 of the current skill as the
		// target kind.
		fast_tag_set_sub(app, mode, 0, skill_data_tbl[app.skillIdxSta][3]);
	}
    /// <summary>
    /// Mode 0 picks a party member and leaves selUse as an absolute index below btl_ply_max. Any
    /// other mode picks an enemy, and selUse is then relative to btl_ply_max. The target table is
    /// reset first so only the new targets remain.
    /// </summary>
    void fast_tag_set_sub(GameLib app, int mode, int sel_mode, int target){
		int i = 0;
		btl_target_reset(app);
		app.area_check = 0;
		if(mode==0){
			if(sel_mode==0){
				while(true){
					// Target kind 2, or column 11 equal to -102, takes the acting character at the
					// head of the action queue without scanning.
					if(target==2 || skill_data_tbl[app.skillIdxSta][11]==-102){
						app.selUse = (sbyte)app.btl_act_que_tbl[0];
						break;
					}
					// Members carrying either of the two flag bits are passed over by every rule
					// below.
					if(i>=0 && (app.btl_chr_flg[i]&(524288+16777216))==0){
						if(app.btl_com_dat == 3){//サブコマンドの対象者設定
							if(item_dat_tbl[app.have_item_list[app.itemIdx]][2]==KEY_DIR_31 || item_dat_tbl[app.have_item_list[app.itemIdx]][2]==79){
								app.selUse = (sbyte)i;
								break;
							}
						}
						// For these item and skill kinds, the member must have HP at or below 0
						// and lack flag 524288.
						if((app.btl_com_dat==3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2]==KEY_DIR_19 || item_dat_tbl[app.have_item_list[app.itemIdx]][2]==KEY_DIR_20))
						|| ((app.btl_com_dat==2 ||app.btl_com_dat==10)&& skill_data_tbl[app.skillIdxSta][8]==KEY_DIR_11)){
							if(app.btl_chr_hp[i]<=0 && (app.btl_chr_flg[i]&524288)==0){
								app.selUse = (sbyte)i;
								break;
							}
						}else{
							if(app.btl_chr_hp[i]>0){
								// Target kinds 4, 5 and 6 also require position 0.
								if(target==4 || target==6 || target==5){
									if(app.btl_chr_pos[i]==0){
										app.selUse = (sbyte)i;
										break;
									}
								}else{
									app.selUse = (sbyte)i;
									break;
								}
							}
						}
					}
					i++;
					// After a full pass with no match, the fallback is the first living member
					// without either flag. If none exists, selUse keeps the value it held before
					// the call.
					if(i>=app.btl_ply_max){
						i = 0;
						for(i=0;i<app.btl_ply_max;i++){
							if(app.btl_chr_hp[i]>0 && (app.btl_chr_flg[i]&(524288+16777216))==0){
								app.selUse = (sbyte)i;
								break;
							}
						}
						break;
					}
				}
			}
			// The item and skill cases mirror the selection rules: the first two mark just the
			// selected member, and everything else lets skl_target_set expand from the member by
			// target kind.
			if(app.btl_com_dat==3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2]==KEY_DIR_31 || item_dat_tbl[app.have_item_list[app.itemIdx]][2]==79)){
				btl_target_set(app, (int)app.selUse);
			}else if((app.btl_com_dat==3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2]==KEY_DIR_19 || item_dat_tbl[app.have_item_list[app.itemIdx]][2]==KEY_DIR_20))
			|| ((app.btl_com_dat==2 || app.btl_com_dat==10)&& skill_data_tbl[app.skillIdxSta][8]==KEY_DIR_11)){
				btl_target_set(app, (int)app.selUse);
			}else{
				skl_target_set(app, (int)app.selUse, target);
			}
			app.area_check = (sbyte)app.btl_chr_area[app.selUse];
		}else{
			// A preset com_set_selUse (not -1) takes priority over automatic choice, together with
			// its stored area.
			if(app.com_set_selUse!=-1){
				app.selUse = (sbyte)app.com_set_selUse;
				app.area_check = (sbyte)app.com_set_area_check;
			}else{
				// With sel_mode other than 0 the current selUse is kept as given.
				if(sel_mode == 0){
					// Target kinds 4 and 6 need a living enemy in position 0; other kinds take the
					// first living enemy.
					if(target==4 || target==6)
						app.selUse = (sbyte)(fast_area_tag_get(app, 1, 0, 1) - app.btl_ply_max);	// 前にいるか？
					else
						app.selUse = (sbyte)(fast_area_tag_get(app, 1, 0, 0) - app.btl_ply_max);	// 死んでるか？ 
				}
				// area_check is the enemy's area minus 5, so area 5 gives 0. When no enemy
				// matched, selUse is 0 and area_check comes from the first enemy's area. The 0/0
				// branch only runs when selUse is negative.
				if(app.selUse >= 0){
					app.area_check = (sbyte)(app.btl_chr_area[app.selUse + app.btl_ply_max] - 5);
				}else{
					app.selUse = 0;
					app.area_check = 0;
				}
			}
			// skl_target_set needs the absolute character index, so btl_ply_max is added back.
			skl_target_set(app, (int)app.selUse + app.btl_ply_max, target);
		}
	}
    void tag_sel_draw(GameLib app){
		switch(app.btl_pha){
		case 6:
			btl_pha_com_sel_chr_set(app);
			break;
		case 7:
			btl_pha_com_sel_emy_set(app);
			break;
		case 4:
		case 23:
			tag_area_draw_sub(app, 0);
			break;
		case 2:
			// In phase 2 the preset target is highlighted only when no log line is showing and
			// none of the blocking flags is set.
			if(app.com_set_selUse!=-1 && (app.btl_chr_flg[app.btl_act_que_tbl[0]]&4)==0 && app.btl_msg_log_time==0 && app.btl_msg_log_time2==0 && app.sys_save[88]==0 && app.btl_fusion_act_flg==0){
				btl_chr_icade_reset(app);
				tag_area_draw(app, app.com_set_selUse + app.btl_ply_max, 0);
			}
			break;
		}
		//強制再設定
		app.tag_set_flg = true;// allways tag_sel_draw
	}
    /// <summary>
    /// Item commands (3) take the target kind from column 1 of the item's effect row, and skills
    /// take it from column 3.
    /// </summary>
    void btl_pha_com_sel_chr_set(GameLib app){
		btl_target_reset(app);
		btl_chr_icade_reset(app);
		if(app.btl_com_dat == 3){//サブコマンドの対象者設定
			skl_target_set(app, (int)app.selUse, (int)item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
			tag_area_draw_sub(app, 0);
		}else{
			skl_target_set(app, (int)app.selUse, (int)skill_data_tbl[app.skillIdxSta][3]);
			tag_area_draw_sub(app, 0);
		}
	}
    /// <summary>
    /// Before building targets, some enemies are drawn at half their stored colour with alpha
    /// unchanged. For items of target kind 4–6, that means enemies not of size 2 and not in
    /// position 0. For skills, it is those failing btl_atk_chk under command 1 or kind 5, plus the
    /// same size and position case for kinds 4 and 6.
    /// </summary>
    void btl_pha_com_sel_emy_set(GameLib app){
		int i;
		btl_target_reset(app);
		btl_chr_icade_reset(app);
		if(app.btl_com_dat == 3){//サブコマンドの対象者設定
			for(i=app.btl_ply_max;i<app.btl_chr_max;i++){
				if(app.btl_chr_size[i] != 2 && item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]>=4 && item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]<=6 && app.btl_chr_pos[i]!=0){
					g3d_col_set_chr(app, i, app.btl_chr_col[i,0]*0.5f, app.btl_chr_col[i,1]*0.5f, app.btl_chr_col[i,2]*0.5f, app.btl_chr_alpha_now[i], 0);
				}
			}
			skl_target_set(app, (int)app.selUse + app.btl_ply_max, (int)item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
		}else{
			for(i=app.btl_ply_max;i<app.btl_chr_max;i++){
				if(((app.btl_com_dat == 1 || (int)skill_data_tbl[app.skillIdxSta][3]==5) && btl_atk_chk(app, i)==0)
				|| (app.btl_com_dat != 1 && app.btl_chr_size[i] != 2 && ((int)skill_data_tbl[app.skillIdxSta][3]==4 || (int)skill_data_tbl[app.skillIdxSta][3]==6)
				&& app.btl_chr_pos[i]!=0)){
					g3d_col_set_chr(app, i, app.btl_chr_col[i,0]*0.5f, app.btl_chr_col[i,1]*0.5f, app.btl_chr_col[i,2]*0.5f, app.btl_chr_alpha_now[i],0);
				}
			}
			skl_target_set(app, (int)app.selUse + app.btl_ply_max, (int)skill_data_tbl[app.skillIdxSta][3]);
		}
		tag_area_draw_sub(app, 0);
	}
    /// <summary>
    /// Walks the first tag_set_idx_max table entries and skips the -1 slots left by the reset.
    /// </summary>
    void tag_area_draw_sub(GameLib app, int mode){
		int i;
		for(i=0;i<app.tag_set_idx_max;i++){
			if(app.btl_tag_set_tbl[i]!=-1){
				tag_area_draw(app, app.btl_tag_set_tbl[i], mode);
			}
		}
	}
    /// <summary>
    /// Restores every character to its stored colour and clears its selection colour. When
    /// btl_short_cut_num is at least KEY_DIR_2, enemies are skipped and keep their current colour.
    /// </summary>
    void btl_chr_icade_reset(GameLib app){
		int i;
		for(i=0;i<app.btl_chr_max;i++){
			if((int)app.btl_short_cut_num>=KEY_DIR_2 && i>=app.btl_ply_max)
				continue;
			g3d_col_set_chr(app, i, app.btl_chr_col[i,0], app.btl_chr_col[i,1], app.btl_chr_col[i,2], app.btl_chr_alpha_now[i], 0);
			btl_chr_tag_sel_col_reset(app, i);
		}
	}
    /// <summary>
    /// A party index clears the draw offset for the call and sets it back to screen_ofx/screen_ofy
    /// at the end; enemy indexes use the offset as it stands. Nothing is drawn outside the listed
    /// phases.
    /// </summary>
    void tag_area_draw(GameLib app, int idx, int mode){
		if(idx<app.btl_ply_max) set_draw_ofs(0, 0);      
		if(app.btl_pha==7 || app.btl_pha==KEY_DIR_9 || app.btl_pha==2 || 
			(app.btl_pha==6 && skill_data_tbl[app.skillIdxSta][11]!=-102 && skill_data_tbl[app.skillIdxSta][3]!=2) || 
			(app.btl_pha==4 && (app.btl_moji_flg&0x0800)!=0)){
			int i3 = pos_x_get(app, idx,app.btl_chr_down_x[idx]);
			int i4 = pos_y_get(app, idx,app.btl_chr_down_y[idx]);
			
			// Only mode 0 records the index as Attack_Target and may raise the button-off bit.
			if(mode==0)
				app.Attack_Target = (sbyte)idx;

			if(app.btl_pha==7 || app.btl_pha==KEY_DIR_9 || app.btl_pha==6 || app.btl_pha==2){
				if((app.btl_moji_flg&(0x01000000+0x00002000))==0 && app.btl_pha != KEY_DIR_9 && mode==0){
					app.btl_moji_flg |= SYS_KEY_BUTTON_OFF;
				    app.moji_time = 1;
				}
			}

			float col = 1;
			// The fade is skipped during auto battle, kept auto, and fusion states other than 0
			// and 2.
			if(app.btl_fusion_act_flg==0 || app.btl_fusion_act_flg==2){
				if(app.btl_auto_flg==false && app.btl_auto_flg_keep==false){
					btl_chr_tag_sel_col_fade(app, idx);
				}
			}
		}
		if(idx<app.btl_ply_max) set_draw_ofs(screen_ofx, screen_ofy);      
	}

    /// <summary>
    /// Clamps x to 0 and hands off to the gauge draw; the attribute is passed through.
    /// </summary>
    void stat_emy_hp_draw(GameLib app, int num, int num_max, int zoku, int x, int y, int idx){
		int i2, i3;
		int i4 = 100;
		int i5 = 100;
		i2=KEY_DIR_4;
		if(x<0) x=0;
		btl_hp_gage_draw(app, num,num_max,x,y,zoku);
	}
    /// <summary>
    /// zoku must be 0–4 to index mon_zoku_icon_tbl; 0 draws pattern 0. The icon sits two KEY_DIR_6
    /// steps left of x, and the gauge starts KEY_DIR_26+10 to the right.
    /// </summary>
    void stat_emy_hp_draw2(GameLib app, int num, int num_max, int zoku, int x, int y, int idx){
		int i2, i3;
		int i4 = 100;
		int i5 = 100;
		if(zoku!=0){
			draw_ptn_sub(app, mon_zoku_icon_tbl[zoku], x-KEY_DIR_6-KEY_DIR_6, y-4, KEY_DIR_13,KEY_DIR_13,0);
			stat_gage_draw2(app, num,num_max, x+KEY_DIR_26+10, y, 0,100);
		}else{
			draw_ptn_sub(app, 0, x-KEY_DIR_6-KEY_DIR_6, y-4, KEY_DIR_13,KEY_DIR_13,0);
			stat_gage_draw2(app, num,num_max, x+KEY_DIR_26+10, y, 0, 100);
		}
	}
    /// <summary>
    /// The bar starts at the enemy's down position, moved left by KEY_DIR_28. At scale 1 or less it
    /// is raised by pos_ofsz times 90 (0.5 gives 45 pixels). It is then clamped to x ≥ 0 and 0 ≤ y
    /// ≤ 500+screen_ofy. Sizes 4 and 8 are shifted up after the clamp, so their y can go negative.
    /// </summary>
    void emy_hp_bar_draw(GameLib app, int idx){
		int width = 10;	// HPゲージの横幅（ゲージ抜き）
		int off_x = app.btl_chr_down_x[idx]+2;
		int off_y = app.btl_chr_down_y[idx]-KEY_DIR_10 + 3;
		off_x -= KEY_DIR_28;
		int maxX = (int)btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][2];
		int maxY = (int)btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][3];
		if(app.btl_chr_scale[idx,0]<=1){
			off_y -= (int)(app.btl_chr_pos_ofsz[idx]*90);
		}
		if(off_x<0){
			off_x = 0;
		}
		if(off_y<0){
			off_y = 0;
		}else if(off_y>500+(int)screen_ofy){
			off_y = 500+(int)screen_ofy;
		}
		if(app.btl_chr_size[idx]==4){
			off_y -= KEY_DIR_26;
		}else if(app.btl_chr_size[idx]==8){
			off_y -= 76;
		}
		// With either flag set, the gauge shows 0 HP unless bcombo_ply_flg is on.
		if((app.btl_chr_flg2[idx]&2097152)!=0 || (app.btl_chr_flg[idx]&131072)!=0){
			if(!app.bcombo_ply_flg)
				stat_emy_hp_draw(app, 0,(int)app.btl_chr_hp_max[idx],(int)app.btl_mst_zoku[idx-app.btl_ply_max],off_x,off_y,idx);
			else
				stat_emy_hp_draw(app, app.btl_chr_hp_write[idx],app.btl_chr_hp_max[idx],(int)app.btl_mst_zoku[idx-app.btl_ply_max],off_x,off_y,idx);
		}else{
			stat_emy_hp_draw(app, app.btl_chr_hp_write[idx],app.btl_chr_hp_max[idx],(int)app.btl_mst_zoku[idx-app.btl_ply_max],off_x,off_y, idx);
			
		}
		btl_stat_ptn_draw(app, idx, off_x-KEY_DIR_6+66,off_y+KEY_DIR_16-5,app.btl_chr_stat[idx]);
	}
    void btl_hp_gage_draw(GameLib app, int num, int num_max, int x, int y, int zoku){
		float gagemax = 76*1.0f;
		int gage_col6 = 0xffa000;	// HP
		if(zoku!=0){
		}
		// Draws a 126-wide gauge offset by KEY_DIR_ANA_ALL and KEY_DIR_16.
		stat_gage_draw3(app,num,num_max,x+KEY_DIR_ANA_ALL,y+KEY_DIR_16,0,126,KEY_DIR_2);
	}
    /// <summary>
    /// Finds which of the four b_chk_area slots holds idx; an enemy outside all four, or one with
    /// HP at or below 0, draws nothing. Slots 0 and 1 sit at x 288 and slots 2 and 3 at x 92, with
    /// odd slots one KEY_DIR_30 lower.
    /// </summary>
    void emy_hp_stat_draw(GameLib app, int idx){ 
		int i2, i3;
		int i4=-1;
		for(i2=0;i2<4;i2++){
			i4 = area_emy_idx_get(app, b_chk_area[i2]);
			if(i4==idx) break;
		}
		if(i2>=4) i4=-1;
		setFont(0,20);
		set_draw_ofs(screen_ofx, screen_ofy);
		if(i4!=-1 && app.btl_chr_hp[i4]>0){
			i3 = 288-(i2/2)*196;
			int y = (i2%2)*KEY_DIR_30 -screen_ofy;
			int off = btl_stat_ptn_draw(app, i4, i3+KEY_DIR_16+80,y+6,app.btl_chr_stat[i4]);
			__setColor(app, 0xffffff);
			// The name is drawn only when the status draw returns 0.
			if(off==0)
				drawString_sub(app, emy_name_get(app, i4), i3 + KEY_DIR_SC_UP, y + 8, 8);

			if((app.btl_chr_flg2[i4]&2097152)!=0 || (app.btl_chr_flg[i4]&131072)!=0){
				if(!app.bcombo_ply_flg)
					stat_emy_hp_draw(app, 0,(int)app.btl_chr_hp_max[i4],(int)app.btl_mst_zoku[i4-app.btl_ply_max],i3,y,i4);
				else
					stat_emy_hp_draw(app, app.btl_chr_hp_write[i4],app.btl_chr_hp_max[i4],(int)app.btl_mst_zoku[i4-app.btl_ply_max],i3,y,i4);
			}else{
				stat_emy_hp_draw(app, app.btl_chr_hp_write[i4],app.btl_chr_hp_max[i4],(int)app.btl_mst_zoku[i4-app.btl_ply_max],i3,y, i4);
			}
			// Indexed by area minus 5, so the area must be 5–13. The attribute icon uses pattern
			// 514 for attribute 1, rising by one per attribute.
			draw_ptn_sub(app,(int)emy_ico_ptn_tbl[app.btl_chr_area[i4]-5],i3+2,y+KEY_DIR_14,100,100,0);
			if((int)app.btl_mst_zoku[i4-app.btl_ply_max]!=0)
				draw_ptn_sub(app,514+app.btl_mst_zoku[i4-app.btl_ply_max]-1,i3+KEY_DIR_16,y+KEY_DIR_14,KEY_DIR_21,KEY_DIR_21,0);
		}
		set_draw_ofs(0, 0);
		setFont(0,KEY_DIR_10);
	}
    /// <summary>
    /// The camera offset comes from row btl_no_big_boss_idx of mon_size_camera_ofs only when
    /// btl_no_big_flg is set.
    /// </summary>
    void btl_com_pha_reset(GameLib app){
		app.sftKeyChg = 0;
		app.btl_com_pha = 0;
		btl_cha_alpha_reset(app,2);//実行者と対象者以外半透明にする
		btl_cam_anime_ini_state_reset(app);
		if(app.btl_no_big_flg){
			set_3d_camera(app, (int)btl_default_cam_type_get(app, 1),0,0,0,new Vector3(mon_size_camera_ofs[app.btl_no_big_boss_idx,0],mon_size_camera_ofs[app.btl_no_big_boss_idx,1],mon_size_camera_ofs[app.btl_no_big_boss_idx,2]));
		}else{
			set_3d_camera(app, (int)btl_default_cam_type_get(app, 1),0,0,0);
		}

		app.not_flip_cnt = 1;
	}
    /// <summary>
    /// Applies only when the actor at the head of the queue is a party member and the other_flg bit
    /// is clear. Motion 4 is used when any status bit in the mask is set or the shown HP is below a
    /// fifth of max, with integer division (max 250 means below 50). Otherwise motion_chg_chk picks
    /// the motion, except that skills 106 and 110 request nothing when their motion type is 0.
    /// </summary>
    void btl_skl_motion_reset(GameLib app){
		if((int)app.btl_act_que_tbl[0] < app.btl_ply_max && (app.other_flg&KEY_DIR_2)==0){
			if((int)skl_hatudou_motion_type[app.skillIdxSta]==0){
				if((app.btl_chr_stat[(int)app.btl_act_que_tbl[0]]&507648)!=0 || app.btl_chr_hp_write[(int)app.btl_act_que_tbl[0]] < (app.btl_chr_hp_max[(int)app.btl_act_que_tbl[0]]/5)){
					btl_animation_req( app.scr_hensu[269+app.btl_act_que_tbl[0]], 4, 0, 0);
				}else{
					if(app.skillIdxSta!=106 && app.skillIdxSta!=110){
						btl_animation_req( app.scr_hensu[269+app.btl_act_que_tbl[0]], motion_chg_chk(app, (int)app.btl_act_que_tbl[0],KEY_DIR_8), 0, 0);
					}
				}
			}else{
				if((app.btl_chr_stat[(int)app.btl_act_que_tbl[0]]&507648)!=0 || app.btl_chr_hp_write[(int)app.btl_act_que_tbl[0]] < (app.btl_chr_hp_max[(int)app.btl_act_que_tbl[0]]/5)){
					btl_animation_req( app.scr_hensu[269+app.btl_act_que_tbl[0]], 4, 0, 0);
				}else{
					btl_animation_req( app.scr_hensu[269+app.btl_act_que_tbl[0]], motion_chg_chk(app, (int)app.btl_act_que_tbl[0],KEY_DIR_8), 0, 0);
				}
			}
		}
	}
	void cha_btl_trans_obj_reset(GameLib app, int chr){
	}
	/// <summary>
	/// Returns 1 when either flag2 bit is set or the equipment check for KEY_DIR_8 is non-zero,
	/// otherwise 0.
	/// </summary>
	int berserker_chk(GameLib app, int idx){
		int rt_flg = 0;
		if((app.btl_chr_flg2[idx]&(256+2048))!=0 || soubi_kouka_chk(app, idx, KEY_DIR_8)!=0)
			rt_flg=1;
		return rt_flg;
	}
	void ran_critical_flash_req(GameLib app, int wait){
		// Stored as a byte, so the wait must be 0–255. A wait of 0 never fires.
		app.ran_critical_flash_wait = (byte)wait;
	}
	/// <summary>
	/// Counts down once per call. When the count reaches 0 it raises the button-off bit and a
	/// vibration of 3, so a wait of 1 fires on the next call.
	/// </summary>
	void ran_critical_flash_chk(GameLib app){
		if(app.ran_critical_flash_wait!=0){
			app.ran_critical_flash_wait--;
			if(app.ran_critical_flash_wait==0){
				app.other_flg |= SYS_KEY_BUTTON_OFF;
			    vib_time_set(app, 3);
			}
		}
	}
	/// <summary>
	/// Reads the table as flat (skill, model) pairs and returns the model of the first matching
	/// skill, or -1. A trailing odd entry is ignored, and the empty table always gives -1.
	/// </summary>
	int rupi_emy_model_chg_skl_chk(GameLib app, int skl_no){
		int i, lmt;
		int rt_model = -1;
		lmt = emy_skill_chg_model.Length / 2;
		for(i=0;i<lmt;i++){
			if(emy_skill_chg_model[i*2] == skl_no){
				rt_model = emy_skill_chg_model[i*2+1];
				break;
			}
		}
		return rt_model;
	}
}
