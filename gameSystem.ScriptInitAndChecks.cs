/*
 * Draws a status bar, keeps equipment slots within their id ranges, reads capped character stats,
 * adjusts HP, SP and money along with running totals, buffers quick saves, resets script and
 * message state, and reads and tests the script byte data. Nearly all state sits in app.scr_hensu
 * (variables) and app.scr_flg (flags), addressed by fixed slot numbers, so these methods share
 * those slots. scr_init clears interpreter state and indexes label markers in scr_data, which
 * get_scr_code later resolves. chk_hensu and chk_flg turn mode codes into comparisons, and
 * chk_hensu gets computed values from hensu_chk_data_get. chr_soubi_keep has to run before
 * ijyou_soubi_chk, because the second restores from the tables the first fills.
 */
using UnityEngine;

using UnityEngine.SceneManagement;
using System.Runtime.CompilerServices;

public partial class gameSystem{
	/// <summary>
	/// msg_show_flg and msg_bust_clr_flg are reset to 0 by scr_init, and msg_skip_wait is set to 5
	/// by scr_msg_clr.
	/// </summary>
	int msg_show_flg;
	int msg_bust_clr_flg;
	int msg_skip_wait;

	/// <summary>
	/// Draws five framed boxes in one row, each with an icon and a number, and play time in the
	/// last box.
	/// </summary>
	void time_gold_draw(GameLib app,int x,int y){
		//路銀と時間表示
		//*******************************************消す時は注意
		int tm_w;
		int i,j;
		int yy,xx;
		yy=xx=0;

		int ofx=0;
		int ofy=0;
		setFont(0,KEY_DIR_10);
		__setColor(app,0xffffff);
		setShadowColor(app,0);
		// xx and yy are still 0 at this point, so the first, third and fourth boxes get exactly
		// their base widths.
		window_draw(app,x+82+ofx,y+ofy,162+xx,50,1, 0,100);
		window_draw(app,x+82+168,y+ofy,148,50,1, 0,100);
		window_draw(app,x+82+322,y+ofy,124+yy,50,1, 0,100);
		window_draw(app,x+82+452,y+ofy,124+yy,50,1, 0,100);
		window_draw(app,x+82+582,y+ofy,204,50,1, 0,100);
		draw_ptn(app,365,ofx+x+82+12,ofy+y+10);
		draw_kazu_str_sub(app,sint_get(app,app.scr_hensu,308),1,x+82+12+116,y+14,0);			//じぇね
		draw_ptn(app,366,ofx+x+82+182,ofy+y+10);
		if(!app.battle_flg)draw_kazu_str_sub(app,sint_get(app,app.kakin_hensu,0),1,x+82+168+118,y+14,0);				//武器防具課金
		// During battle the shown value is the stored amount plus btl_shouhi_agp_num; outside
		// battle it is the stored amount alone.
		if(app.battle_flg)draw_kazu_str_sub(app,sint_get(app,app.kakin_hensu,0)+app.btl_shouhi_agp_num,1,x+82+168+118,y+14,0);				//武器防具課金
		draw_ptn(app,367,ofx+x+82+344,ofy+y+10);
		draw_kazu_str_sub(app,sint_get2(app,app.scr_hensu,255,1249),1,x+82+322+90,y+14,0);		//創造
		draw_ptn(app,368,ofx+x+82+474,ofy+y+10);
		draw_kazu_str_sub(app,sint_get2(app,app.scr_hensu,1262,1263),1,x+82+452+90,y+14,0);		//アルケミスト
		//時間
		long t=now_get_game_time(app);
		// The game time is divided by 1000 and then split into h:m:s. For example 3,725,000
		// becomes 3725 s, which gives i=1 hour, j=2 minutes and tm_w=5 seconds.
		t/=1000;
		i=(int)(t/3600);		//hour
		t%=3600;
		j=(int)(t/60);
		t%=60;
		tm_w=(int)t;

		xx-=screen_ofx;
		yy-=screen_ofy;
		drawString_sub(app,"Time",x+82+582+22,y+14,8);		//プレイタイム
		time_draw(app,x+82+582+12+162,y+14,0,i,j,tm_w);
	}
	/// <summary>
	/// Checks eight equipment slot groups for each of six characters. A non-negative id outside its
	/// range (weapons 100–219, armour 220–299, accessories 300–399) is replaced by the id that
	/// chr_soubi_keep saved, if that id is in range, and by -1 otherwise. Negative (empty) slots
	/// are left untouched. For example, if slot 514 holds 250 and keep_wep_tbl[0] holds 105, the
	/// slot becomes 105; if the kept value is also 250, the slot becomes -1.
	/// </summary>
	void ijyou_soubi_chk(GameLib app){
		//装備チェック＆修正
		int i=0;
		for(i=0;i<6;i++){
			if(app.scr_hensu[514+i]>=0){
				if(app.scr_hensu[514+i]<100||app.scr_hensu[514+i]>=220){
					if(app.keep_wep_tbl[i]<100||app.keep_wep_tbl[i]>=220){
						app.scr_hensu[514+i]=-1;		//武器
					}else{
						app.scr_hensu[514+i]=app.keep_wep_tbl[i];
					}
				}
			}
			if(app.scr_hensu[522+i]>=0){
				if(app.scr_hensu[522+i]<220||app.scr_hensu[522+i]>=300){
					if(app.keep_amr_tbl[i]<220||app.keep_amr_tbl[i]>=300){
						app.scr_hensu[522+i]=-1;		//防具
					}else{
						app.scr_hensu[522+i]=app.keep_amr_tbl[i];
					}
				}
			}
			if(app.scr_hensu[530+i]>=0){
				if(app.scr_hensu[530+i]<300||app.scr_hensu[530+i]>=400){
					if(app.keep_ace_tbl[i]<300||app.keep_ace_tbl[i]>=400){
						app.scr_hensu[530+i]=-1;		//アクセサリ
					}else{
						app.scr_hensu[530+i]=app.keep_ace_tbl[i];
					}
				}
			}

			if(app.scr_hensu[466+i]>=0){
				if(app.scr_hensu[466+i]<300||app.scr_hensu[466+i]>=400){
					if(app.keep_ace2_tbl[i]<300||app.keep_ace2_tbl[i]>=400){
						app.scr_hensu[466+i]=-1;		//アクセサリ2
					}else{
						app.scr_hensu[466+i]=app.keep_ace2_tbl[i];
					}
				}
			}
			if(app.scr_hensu[594+i]>=0){
				if(app.scr_hensu[594+i]<300||app.scr_hensu[594+i]>=400){
					if(app.keep_ace3_tbl[i]<300||app.keep_ace3_tbl[i]>=400){
						app.scr_hensu[594+i]=-1;		//アクセサリ3
					}else{
						app.scr_hensu[594+i]=app.keep_ace3_tbl[i];
					}
				}
			}
			if(app.scr_hensu[1219+i]>=0){
				if(app.scr_hensu[1219+i]<300||app.scr_hensu[1219+i]>=400){
					if(app.keep_ace4_tbl[i]<300||app.keep_ace4_tbl[i]>=400){
						app.scr_hensu[1219+i]=-1;		//アクセサリ4
					}else{
						app.scr_hensu[1219+i]=app.keep_ace4_tbl[i];
					}
				}
			}
			if(app.scr_hensu[1227+i]>=0){
				if(app.scr_hensu[1227+i]<300||app.scr_hensu[1227+i]>=400){
					if(app.keep_ace5_tbl[i]<300||app.keep_ace5_tbl[i]>=400){
						app.scr_hensu[1227+i]=-1;		//アクセサリ5
					}else{
						app.scr_hensu[1227+i]=app.keep_ace5_tbl[i];
					}
				}
			}
			if(app.scr_hensu[1235+i]>=0){
				if(app.scr_hensu[1235+i]<300||app.scr_hensu[1235+i]>=400){
					if(app.keep_ace6_tbl[i]<300||app.keep_ace6_tbl[i]>=400){
						app.scr_hensu[1235+i]=-1;		//アクセサリ6
					}else{
						app.scr_hensu[1235+i]=app.keep_ace6_tbl[i];
					}
				}
			}
		}
	}
	/// <summary>
	/// Copies the current equipment ids of all six characters into the keep tables that
	/// ijyou_soubi_chk restores from, using the same slot offsets.
	/// </summary>
	void chr_soubi_keep(GameLib app){
		//装備おぼえておく
		int i=0;
		for(i=0;i<6;i++){
			app.keep_wep_tbl[i]=app.scr_hensu[514+i];
			app.keep_amr_tbl[i]=app.scr_hensu[522+i];
			app.keep_ace_tbl[i]=app.scr_hensu[530+i];
			app.keep_ace2_tbl[i]=app.scr_hensu[466+i];
			app.keep_ace3_tbl[i]=app.scr_hensu[594+i];
			app.keep_ace4_tbl[i]=app.scr_hensu[1219+i];
			app.keep_ace5_tbl[i]=app.scr_hensu[1227+i];
			app.keep_ace6_tbl[i]=app.scr_hensu[1235+i];
		}
	}
	/// <summary>
	/// Mode 0 and 2 (and likewise 1 and 3) use the same three-slot sum. Mode 0 adds the weapon's
	/// wep_str_tbl entry and mode 1 adds the armour's amr_def_tbl entry. Any unknown mode returns
	/// 0.
	/// </summary>
	int chr_para_get(GameLib app,int chr,int mode){
		//[mode=0]武器攻撃力(st+ba+so)
		//[mode=1]防具攻撃力(st+ba+so)
		//[mode=2]攻撃力(st+ba+so)
		//[mode=3]防御力(st+ba+so)
		//[mode=4]素早さ(st+ba+so)
		//[mode=5]運(st+ba+so)
		//[mode=6]HP(st+bapara+itepara)
		//[mode=7]SP(st)
		//[mode=8]HPMAX(st+bapara+itepara)
		//[mode=9]SPMAX(st)
		int num=0;
		if(mode==6){
			// HP and HP max are read through sint_get2 with two slots each, while SP values come
			// from a single scr_hensu entry.
			num=sint_get2(app,app.scr_hensu,394+chr,1115+chr);
		}else if(mode==8){
			num=sint_get2(app,app.scr_hensu,402+chr,1123+chr)
			+sint_get2(app,app.scr_hensu,546+chr,1131+chr)
			+sint_get2(app,app.scr_hensu,722+chr,1139+chr);
		}else if(mode==7){
			num=app.scr_hensu[410+chr];
		}else if(mode==9){
			num=app.scr_hensu[418+chr]
			+app.scr_hensu[554+chr]
			+app.scr_hensu[730+chr];
		}else if(mode==0||mode==2){
			num=app.scr_hensu[474+chr]
			+app.scr_hensu[562+chr]
			+app.scr_hensu[936+chr];
			if(mode==0 && app.scr_hensu[514+chr]>=100){
				// The table index is the weapon id minus the start of the weapon range: id 105
				// reads wep_str_tbl[5]. The armour case below uses id minus 220 in the same way.
				num+=wep_str_tbl[app.scr_hensu[514+chr]-100];
			}
		}else if(mode==1||mode==3){
			num=app.scr_hensu[490+chr]
			+app.scr_hensu[570+chr]
			+app.scr_hensu[944+chr];
			if(mode==1 && app.scr_hensu[522+chr]>=220){
				num+=amr_def_tbl[app.scr_hensu[522+chr]-220];
			}
		}else if(mode==4){
			num=app.scr_hensu[498+chr]
			+app.scr_hensu[586+chr]
			+app.scr_hensu[960+chr];
		}else if(mode==5){
			num=app.scr_hensu[506+chr]
			+app.scr_hensu[578+chr]
			+app.scr_hensu[952+chr];
		}
		// HP and HP max are capped at 9999 and every other mode at 999, but no lower limit
		// applies. For example, 400+300+250 plus a weapon bonus of 80 gives 1030, so mode 0
		// returns 999.
		if(mode==2||mode==3||mode==4||mode==5){
			if(num>999)num=999;
		}else if(mode==6||mode==8){
			if(num>9999)num=9999;
		}else if(mode==7||mode==9){
			if(num>999)num=999;
		}else{
			if(num>999)num=999;
		}


		return num;
	}
	// Adds to the character's HP, kept within 0 and its HP max.
	void add_chr_hp(GameLib app,int chr,int add){
		int num=chr_para_get(app,chr,6)+add;
		if(num>chr_para_get(app,chr,8))num=chr_para_get(app,chr,8);
		if(num<0)num=0;
		// This writes through the same two slots that mode 6 reads. For example, HP 50 with max
		// 120 and add 100 gives 150, which is stored as 120.
		sint_set2(app,app.scr_hensu,394+chr,1115+chr,num);
	}
	int get_chr_sp(GameLib app,int chr){
		return chr_para_get(app,chr,7);
	}
	// Adds to the character's SP, kept within 0 and its SP max.
	void add_chr_sp(GameLib app,int chr,int add){
		// This reads the raw slot, not chr_para_get mode 7, so the 999 cap on current SP is not
		// applied before adding.
		int num=app.scr_hensu[410+chr]+add;
		if(num>chr_para_get(app,chr,9))num=chr_para_get(app,chr,9);
		if(num<0)num=0;
		app.scr_hensu[410+chr]=(short)num;
	}
    int sys_stat_ico_draw(GameLib app, int x, int y, int stat)
    {
        // Forwards the call with fixed trailing arguments 0 and 100.
        return sys_stat_ico_draw_sub(app, x, y, stat, 0, 100);
    }
    /// <summary>
    /// map_item_max_keep_tbl holds four rows of [place, count]. The first row that is empty (place
    /// 0) or already holds this place gets the place and one more count. When tbox_pla_no is -1,
    /// the first row is always taken and the place comes from scr_hensu[260]. If no row matches,
    /// nothing is recorded.
    /// </summary>
    void map_item_max_add(GameLib app, int tbox_pla_no, int tbox_idx)
    {
        int i;

        for (i = 0; i < 4; i++)
        {
            if ((app.map_item_max_keep_tbl[i][0] == 0) | (app.map_item_max_keep_tbl[i][0] == tbox_pla_no) | (tbox_pla_no == -1))
            {
                if (tbox_pla_no == (-1)) tbox_pla_no = app.scr_hensu[260];
                // Place numbers are stored as sbyte, so only values from -128 to 127 keep their
                // value.
                app.tbox_map_idx_tbl[tbox_idx] = (sbyte)tbox_pla_no;
                app.map_item_max_keep_tbl[i][0] = (sbyte)tbox_pla_no;
                app.map_item_max_keep_tbl[i][1]++;
                break;
            }
        }

    }
	/// <summary>
	/// Returns the count of the first row whose place matches, or 0 if no row matches.
	/// </summary>
	int map_item_max_get(GameLib app,int sav_pla_no){
		int i;
		int num=0;
		for(i=0;i<4;i++){
			if(app.map_item_max_keep_tbl[i][0]==sav_pla_no){
				num=app.map_item_max_keep_tbl[i][1];
				break;
			}
		}
		return num;
	}


	/// <summary>
	/// Updates the balance in slot 308, capped at 99,999,999 and kept from going below 0. Only the
	/// amount that actually moved is added to the spent total (1005) or the gained total (3188),
	/// and each total is capped at 99,999,999 too. For example, with a balance of 30 and gold -100,
	/// the balance becomes 0 and 30 is added to 1005. With a balance of 99,999,990 and gold 50,
	/// only 9 is added to 3188. Gold 0 just rewrites the balance.
	/// </summary>
	void hen_gold_add(GameLib app,int gold)
	{
		// じぇね＆創造推移
		int old_gold = sint_get(app, app.scr_hensu, 308);
		int work;

		work = old_gold + gold;
		if (work >= 99999999)
		{
			work = 99999999;
		}

		if (gold < 0)
		{
			if (work <= 0)
			{
				work = 0;
				gold = sint_get(app, app.scr_hensu, 308) * -1;
			}
			//// 創造主
			sint_add(app, app.scr_hensu, 1005, (int)(gold * -1));

			if (sint_get(app, app.scr_hensu, 1005) > 99999999)
			{
				sint_set(app, app.scr_hensu, 1005, 99999999);
			}

			// The trophy check runs only on the spending path, right after slot 1005 changes.
			trophy_data_chk(app, 1005);
		}
		else if (gold > 0)
		{
			if (work >= 99999999)
			{
				gold = 99999999 - sint_get(app, app.scr_hensu, 308);
			}
			//// 錬金術師
			sint_add(app, app.scr_hensu, 3188, gold);

			if (sint_get(app, app.scr_hensu, 3188) > 99999999)
			{
				sint_set(app, app.scr_hensu, 3188, 99999999);
			}
		}
		sint_set(app, app.scr_hensu, 308, work);
	}

	/// <summary>
	/// The bit index is the monster number doubled, so monster 5 uses bit 10. The counter at 3190
	/// goes up only when the bit was still clear, which counts each monster once no matter how
	/// often this is called.
	/// </summary>
	void mon_zukan_set(GameLib app,int mon_num,int flg)
	{
		//モンスター図鑑用モンスター毎コンプリート記録
		//モンスターバトルの1戦目のみこれを行う
		if(byte_bit_get(app,app.scr_flg,1601,100,((mon_num)<<1))==0){
			Update_Counter(app, 3190, 1);
		}
		byte_bit_set(app,app.scr_flg,1601,100,((mon_num)<<1),1);
	}
	/// <summary>
	/// Copies 7000 flags and 26409 variables into the quick buffers, then writes the player
	/// position into the copy only; live scr_hensu is not changed. The overload below does the same
	/// with a Vector3 position and a float direction.
	/// </summary>
	void q_save(GameLib app,int x,int y,int muki)
	{
		//スクリプト速度アップ用/セーブ内容を一時代入
		int i = 0;
		for(i = 0;i < 7000;i++)
		    app.mem_flg_q[i] = (sbyte)(app.scr_flg[i]);
		for(i = 0;i < 26409;i++)
		    app.mem_hensu_q[i] = app.scr_hensu[i];

		player_pos_hensu_set(app,app.mem_hensu_q,(short)x,(short)y,(short)muki);
	}

	void q_save(GameLib app, Vector3 pos, float muki)
	{
		//スクリプト速度アップ用/セーブ内容を一時代入
		int i = 0;
		for (i = 0; i < 7000; i++)
			app.mem_flg_q[i] = (sbyte)(app.scr_flg[i]);
		for (i = 0; i < 26409; i++)
			app.mem_hensu_q[i] = app.scr_hensu[i];

		player_pos_hensu_set(app, app.mem_hensu_q, pos, muki);
	}

	/// <summary>
	/// Returns the stored move direction for the current player index plyIdx.
	/// </summary>
	int chk_ply_move_dir(GameLib app)
	{
		return app.ply_fmov_muki[app.plyIdx];
	}
	/// <summary>
	/// Counts the leading party entries at 269–272, stopping at the first negative one. For each
	/// member found, the value at 538 plus the member id is lowered to 2 if it is higher. For
	/// example, party [2,0,-1,…] checks slots 540 and 538.
	/// </summary>
	void narabi_chk(GameLib app){
		//*******************
		//***仲間の並びをチェック
		int p=0;
		int i;
		for(i=0;i<4;i++){
			if(app.scr_hensu[269+i]<0)break;
		}
		for(p=0;p<i;p++){
			if(app.scr_hensu[538+app.scr_hensu[269+p]]>=2){
				app.scr_hensu[538+app.scr_hensu[269+p]]=2;
			}
		}
	}
	void scr_init(GameLib app,int datIdx,int scr_size){
		int i,j,l;
		efe_wait_init();
		init_name_bust_up();
		app.eve_btl_fade=false;
		app.next_talk_chk=-1;
		app.next_target_set=0;
        msg_show_flg = 0;
        msg_bust_clr_flg = 0;
        initBustupPosition(app, 1);
		app.msg_draw_wait=0;
		app.msg_not_clr_cnt=0;
        sys_msg_key_wait_req = 0;
        sys_msg_key_wait = 0;
		app.short_menu_dis=0;
		// scr_msg_clr uses scr_hensu[7] as an index into two-entry tables, so that slot must hold
		// 0 or 1 here. It is reset to 0 only further down, so this call uses the value left from
		// before.
		scr_msg_clr(app);				//メッセージ関連クリア

        app.msg_se_flg = 0;

		app.scr_msg_wait_time=0;
		app.uin_sindo=app.sel_idx=app.uin_cnt=app.uin_cnt_max=app.uin_cnt_copy=0;
		// scr_idx has to be -1 before the label scan, because the scan uses -1 to recognise the
		// first label found.
		app.scr_idx=-1;
		app.scr_msg_idx_mem=-1;
		app.scr_msg_idx=-1;
		app.scr_msg_wait_cnt=0;
		app.scr_msg_wait=app.old_scr_msg_wait=0;
        app.scr_msg_wait_mode = 0;
        app.scr_msg_spd = 0;
        
        app.mes_fuki_bit=0;
        app.mes_fuki_cnt=0;

        app.mes_flg_bit=
	    app.mes_hen_bit=
	    app.mes_befe_cnt=
        app.item_set_cnt=
        app.item_clr_cnt=
	    app.top_msg_set_cnt=
        app.tefe_set_cnt=0;

        app.mes_flg_cnt=
	    app.mes_hen_cnt=
	    app.mes_befe_bit=
        app.item_set_flg=
        app.item_clr_flg=
	    app.top_msg_set_flg=
        app.tefe_set_flg=0;

	    app.mes_flg_hen_rnd_bit=
	    app.mes_flg_hen_rnd_cnt=0;

        app.mes_medal_flg=
        app.mes_vib_flg=
        app.mes_gold_flg=0;
        app.scr_snd_req_flg=
        app.scr_bgm_req_flg=
        app.scr_voice_req_flg=
        app.scr_voice_req_flg_bk=0;
        app.mes_clear_save_flg=0;
	    app.mes_kakin_point_flg=0;
        app.mes_quest_count_flg=0;
        app.wk_scr_ofs_x = 0;
        app.wk_scr_ofs_y = 0;
        app.wk_scr_ofs_chr = 0;
        app.wk_scr_gosub_cnt = -1;
        app.wk_scr_gosub_chr = -1;
        app.wk_scr_gosub_ret_key=0;

        for(i=0;i<200;i++){
        	app.tefe_lock_tbl[i]=-1;
        }

        app.tefe_lock_cnt=0;

		for(i=0;i<30;i++){
			// Each of the 30 top-message slots is marked free with 9999 and an empty string.
			app.top_msg_tbl[i][0]=9999;
			app.top_msg[i]="";
		}
		app.top_msg_tbl_cnt=0;
		app.top_msg_flg=0;
		app.top_msg_id=0;

		app.mes_worp_flg=0;
		app.msg_null_flg=1;
		app.mini_map_wait=0;
		txt_spd_chg(app);

		int all_size=scr_size;
		for(i=0;i<200;i++){
			app.scr_label[i]=0;
		}
		for(i=0;i<11;i++){
			app.now_scr_msg[i]="";
            app.save_now_scr_msg[i]="";
			app.scr_keep_msg_line[i]=0;
		}
		app.rireki_enable=0;
		app.scr_keep_msg_idx2=0;

		//ラベル抜き出し
		for(i=j=0;i<all_size-3;i++){		// a ラベル検索用
			if((app.scr_data[i]&255)==255 && (app.scr_data[i+1]&255)==252){		// ラベル検出
				l=((app.scr_data[i+1]&3)*256)+(app.scr_data[i+2]&255);
				app.scr_label[l]=i+3;									//ラベル検出場所保存
                if (app.scr_idx == -1)
                {
                    app.scr_idxw = app.scr_idx = i + 3;
                }
				i+=2;
			}
		}
		app.chrMakChk=false;
		app.mov_next_chk=false;
		app.mov_next_flg=false;
		app.bup_not_clr=false;
		app.ret_cnt=0;
		app.scr_flg[KEY_DIR_22]=app.scr_flg[0]=app.scr_flg[KEY_DIR_SC_DN]=0;
		app.scr_flg[KEY_DIR_2]=app.scr_flg[KEY_DIR_3]=0;
		// Only flags 6 to 9 are cleared here; flags 0 to 5 are handled by the explicit assignments
		// above.
		for(j=6;j<10;j++){			//+-以外はクリア
			app.scr_flg[j]=0;
		}

		app.scr_hensu[0]=0;
		app.scr_hensu[6]=0;
		app.scr_hensu[7]=0;		//実験用メッセージフレーム template1
		app.scr_hensu[278]=9999;
		//真ん中の数
		app.makParCnt=0;
		app.set_par_flg=0;
		app.name_kao_set_flg=0;
		app.name_win_cod=app.name_win_idx=999;
		app.name_win_cod_old=999;
		app.next_clear_pos = -1;
		app.yad_plate_flg=0;
		app.scr_msg_disp_up_flg=0;
        app.scr_msg_win_put_flg = 0;
		app.msg_jmp_flg=0;
		app.msg_if_jyoken=-1;
		app.msg_jmp_x=
		app.msg_jmp_y=
		app.msg_jmp_muki=-1;
		app.ply_atr_now_eve_set_flg=true;

        app.scr_msg_fuki_cancel_flg = 0;
        app.scr_msg_fuki_pos_x = 0;

        app.scr_hensu[250] = 0;
        app.scr_unprotect_flg = 0;
        app.scr_work32 = 0;

		app.scr_hensu[318] = 0;
        app.data_FlgHalfDrawAlphaWait = 0;
        app.rireki_disp_flg = 0;
        app.symbol_enc_kaihi_cnt = 0;
        app.scr_msg_shop_msg_flg=0;
        initScrSub(app);
        delete_eve_field_map_tbl(app);
		app.scr_flg[KEY_DIR_11]=0;
        initLockFadeOut();
		isTimeUp = false;
		app.key_buf_clear_cnt=0;
		return;
	}
	/// <summary>
	/// Stores num as two little-endian bytes, low byte first. For example, 0x1234 puts 0x34 at idx
	/// and 0x12 at idx+1; bits above 16 are dropped.
	/// </summary>
	void set_scr_work(GameLib app,int idx,int num){
		app.scr_data[idx]=(sbyte)(num&255);
		app.scr_data[idx+1]=(sbyte)((num>>8)&255);
	}
	/// <summary>
	/// Reads two bytes at idx and leaves them, and any label index, in app.get_w, get_w2 and
	/// get_lidx. A first byte of 252–254 is a label reference: index = (first&amp;3)*256 + second,
	/// so bytes 253,7 give 263. Mode 0 returns one byte: 255 for a 255,252 marker, the byte at the
	/// label's target for a reference, or the first byte otherwise. Any other mode returns a 16-bit
	/// little-endian value, read from the label target for a reference. Mode 2 returns the label
	/// position itself, or -1 when the bytes are not a reference.
	/// </summary>
	int get_scr_code(GameLib app,int idx,int mode){
		app.get_w=app.scr_data[idx]&255;
		app.get_w2=app.scr_data[idx+1]&255;
		if(mode==0){	// rnd cnd 0 長さ255の時
			if(app.get_w==255 && app.get_w2==252)return 255;
			if(app.get_w!=255 && app.get_w>=252){				//ラベル
				app.get_lidx=((app.get_w&3)*256)+app.get_w2;
				app.get_w=app.scr_data[app.scr_label[app.get_lidx]] & 255;
			}
		}else{		// mode==1
			if(app.get_w!=255 && app.get_w>=252){	//ラベル
				app.get_lidx=((app.get_w&3)*256)+app.get_w2;
				//ラベルGOSUB[252][1]などはラベル記録場所を返す->ラベルを記録する
				if(mode==2){
					return app.scr_label[app.get_lidx];
				}
				app.get_w=app.scr_data[app.scr_label[app.get_lidx]] & 255;
				app.get_w+=(app.scr_data[app.scr_label[app.get_lidx]+1] & 255)*256;
				app.get_w&=65535;
			}else{
				if(mode==2){
					return -1;
				}
				app.get_w+=app.get_w2*256;
				app.get_w&=65535;
			}
		}
		return app.get_w;
	}

	// ByteArray使用箇所
	int get_byte_code(GameLib app, int idx)
	{
		int w = -1;
		// The mask turns the signed byte into 0–255, so the -1 start value is never returned.
		w = app.scr_data[idx] & 255;
		return w;
	}
    // --------------------------------
    // * メッセージ関連クリア
    // --------------------------------
    void scr_msg_clr(GameLib app, int mode = 0)
    {
        int i;
        // These two-entry tables give window x, y and msgFlg for the layout chosen by
        // scr_hensu[7], which must be 0 or 1.
        int[] yy = { 186, 191 };
        int[] tt = { 2098696, 1072 };
        int[] MSG_WINDOW_X = { 64, 76 };

        app.msg_se_flg = 0;
        app.bk_scr_msg_up_flg = 0;
        app.bk_scr_msg_user_x = -1;
		app.bk_scr_msg_user_y=-1;
        msg_skip_wait = 5;
        app.scr_msg_draw_cnt_old = 0;
        app.scr_msg_draw_cnt = 0;
		app.scr_msg_record=0;//記録用
        app.scr_msg_draw_chk = 0;
        app.scr_msg_draw_flg_cnt = 0;
        app.scr_msg_draw_flg_cnt_max = 0;
		for(i=0;i<11;i++){
			app.scr_keep_msg_code_flg[i]=0;
			app.now_scr_msg[i]="";
            app.save_now_scr_msg[i] = "";
			app.scr_keep_msg_line[i]=0;
			app.scr_msg_draw_flg[i]=0;
		}
        for(i=0;i<10;i++){
			app.bk_scr_msg[i]="";
			app.bk_a_msg[i]="";
            if (app.scr_msg[i] != null)
            {
                app.bk_scr_msg[i] = app.scr_msg[i];
                app.bk_a_msg[i] = app.a_msg[i] + "";
                app.bk_scr_msg_up_flg = app.scr_msg_up_flg;
				app.bk_scr_msg_user_x=app.scr_msg_user_x;
				app.bk_scr_msg_user_y=app.scr_msg_user_y;
            }
			app.scr_msg[i]="";
            app.scr_msg_cnt[i] = 0;
		}
        fukidasi_ctrl(app, 254);
        app.scr_msg_put_cnt = 0;
        app.scr_msg_cnt_max = 0;
		app.rnd_line_sta=10;
		app.rnd_line_end=0;
        app.rnd_idx = -1;
        app.can_idx = -1;
        app.kaiwa_sel_flg = 0;
        app.sel_cnt = 0;
        app.sel_idx = app.uin_cnt = app.uin_cnt_max = 0;
        app.scr_msg_wait_cnt = 0;
        app.scr_msg_wait = 0;
        app.scr_msg_wait_mode = 0;
        app.scr_msg_line = 0;
        app.scr_msg_x = MSG_WINDOW_X[app.scr_hensu[7]];
        app.scr_msg_y = yy[app.scr_hensu[7]];
		app.uin_posi[0][2]=0;
        app.msgFlg = tt[app.scr_hensu[7]];

        app.cur_center_flg = 0;
        app.cur_msg_len = 0;
        app.msg_null_flg = 1;
        app.scr_msg_up_flg = 0;
        // The a_msg buffers are truncated to length zero in place instead of being replaced.
        app.a_msg[0].Length = 0;
        app.a_msg[1].Length = 0;
        app.a_msg[2].Length = 0;
		app.sync_time = 90;
		app.scr_yad_flg=0;
		app.scr_tp_add_flg=0;
		app.scr_font_size = -1;

        app.scr_msg_user_x = -1;
        app.scr_work32 = 0;
		app.scr_msg_sel_wait=0;
		for(i=0;i<app.tbox_wep_param.Length;i++){
			app.tbox_wep_param[i]=0;
		}
		app.bup_all_clr_flg=0;
		app.time_f=0.0f;
    }
	/// <summary>
	/// Returns the raw variable unless hensu_no is one of the computed cases below; 33 and 93 also
	/// fall back to the raw value.
	/// </summary>
	int hensu_chk_data_get(GameLib app,int hensu_no,int num){
		//fieldでは警戒度0,atrではイベント実行順位をはかる
		int data_ret=app.scr_hensu[hensu_no];
		switch(hensu_no){
			case 34://赤竜の首飾り装備倉庫チェック
				data_ret=0;
				if(get_have_wep_num(app)>=get_now_wep_have_max(app)){
					data_ret=1;
				}
		break;
			case 32:
				data_ret=1;
				if(kakin_taiken_flg){
					data_ret=0;	
				}
		break;

			case 33:

		break;
			case 120:
			case 121:
			case 122:
				// The result of this party search is also written back into the variable itself,
				// as 1 when the id is in the first four party entries and 0 otherwise.
				app.scr_hensu[hensu_no]=0;
				data_ret=0;
				int ii;
				for(ii=0;ii<4;ii++){
					if(app.scr_hensu[269+ii]==3+(hensu_no-KEY_ALL_WORK_IDX)){
						break;
					}
				}
				if(ii<4){
					app.scr_hensu[hensu_no]=1;
					data_ret=1;
				}
			break;
			case 91:		//隊列に仲間がいるかをはかる
				data_ret=-1;
				int i;
				// This searches six party entries, 269–274, for num and returns num if found,
				// otherwise -1.
				for(i=0;i<6;i++){
					if(app.scr_hensu[269+i]==num){
						data_ret=num;
						break;
					}
				}
			break;
			case 92:		//移動方向
				if(data_ret!=app.gchr_muki[app.plyIdx]){
					// The returned direction is masked to 0–255 only when it differs from the
					// stored value.
					data_ret=app.gchr_muki[app.plyIdx]&255;
				}
			break;

			case 93:
				break;
			case 1266:		//
				data_ret=0;
				break;
		
			case 1269:		//
				//装備チェック
				// 1268	特定のキャラの時
				data_ret=0;
				//     1268-> -1は誰でも、
				//     1268-> 0-3特定のキャラ4は未使用
				if(num>=100 && num<400){
					if(app.scr_hensu[1268]<=-1){
						if(all_chr_soubi_chk(app,num,0)!=0){
							data_ret=num;
						}
					}else if(app.scr_hensu[1268]<4){
						if(chr_soubi_chk(app,btl_narabi_idx_get(app,(int)app.scr_hensu[1268]),num)!=0){
							data_ret=num;
						}
					}
				}
				break;

			case 5820:		//パーティの人数取得(戦闘参加者は除く)
				data_ret = get_party_cnt(app);
				break;
			case 43:		//戦闘でにげる順点数かどうかをはかる
				int[] junTbl={0,1,2,3};
				int junTbl2,junTbl1;
				int pointx;

				int border=app.scr_flg[187]!=0?100:85;
				int ixx=junTbl.Length;
				// Bubble-sorts indices 0–3 by scr_hensu[39+index] from highest to lowest. Swaps
				// happen only on strictly smaller values, so ties keep the lower index first. For
				// example, values [70,90,90,40] with border 85 sort to [1,2,0,3], and since 90 ≥
				// 85 the result is 1; if the top value is below the border, the result is 99.
				for(i=0;i<ixx-1;i++)
				{
					for(int j=ixx-1;j>i;j--)
					{
						junTbl1=app.scr_hensu[(int)(39+junTbl[j])];
						junTbl2=app.scr_hensu[(int)(39+junTbl[j-1])];
						if(junTbl2<junTbl1){
							pointx=junTbl[j];
							junTbl[j]=junTbl[j-1];
							junTbl[j-1]=(short)pointx;
						}
					}
				}

				if(app.scr_hensu[39+junTbl[0]]>=border){
					data_ret=junTbl[0];
				}else{
					data_ret=99;
				}
				break;

		}
		return data_ret;
	}
	/// <summary>
	/// Returns 1 when the test holds and 0 otherwise, including for unknown modes. Codes 246–251
	/// compare the value with num.
	/// </summary>
	int chk_hensu(GameLib app,int hensu_no,int num,int mode){
		int data_w;
		int chk_w;
		int i;
		data_w=hensu_chk_data_get(app,hensu_no,num);
		switch(mode){
			case 251:		// >=
				if(data_w>=num)return 1;
				break;
			case 250:		// <=
				if(data_w<=num)return 1;
				break;
			case 249:		// >
				if(data_w>num) return 1;
				break;
			case 248:		// <
				if(data_w<num) return 1;
				break;
			case 247:		// ==
				if(data_w==num) return 1;
				break;
			case 246:		// !=
				if(data_w!=num) return 1;
				break;
			case 230:
			case 229:
				int z=0; //チェックする数値
				// Finds the lowest non-zero decimal digit of num, then compares the value's digit
				// at the same place: 230 tests equal and 229 tests different. For example, num 300
				// stops at i=100 with z=3, and a value of 1350 gives (1350/100)%10=3, so mode 230
				// returns 1. When num is 0, the loop ends at i=100000 with z=0.
				for(i=1;i<=10000;i*=10)
				{
					z = (num / i) % 10;
					if(z!=0)break;
				}
				chk_w=(data_w/i)%10;
				if(mode==230){
					if(chk_w==z){
						return 1;
					}
				}else{
					if(chk_w!=z){
						return 1;
					}
				}
				break;
		}

		return 0;
	}
	int chk_data(GameLib app,int chk_code,int param,int cnt){
		int w=0;
		// The count is stored on app before item_chk is called in mode 2. The result is 1 only
		// when item_chk returns exactly param.
		app.item_chk_cnt=cnt;
		if(item_chk(app,chk_code,2)==param){
			w=1;
		}
		return w;
	}
	//***********************************
	int flg_chk_data_get(GameLib app,int flg_no,int num){
		int data_ret=app.scr_flg[flg_no];
		return data_ret;
	}
	/// <summary>
	/// Works like chk_hensu on the raw flag value, with the comparison codes shifted down by 6
	/// (240–245) and no digit modes; unknown modes return 0.
	/// </summary>
	int chk_flg(GameLib app,int flg_no,int num,int mode){
		int data_w;
		data_w=flg_chk_data_get(app,flg_no,num);
		switch(mode){
			case 245:		// >=
				if(data_w>=num) return 1;
				break;
			case 244:		// <=
				if(data_w<=num) return 1;
				break;
			case 243:		// >
				if(data_w>num) return 1;
				break;
			case 242:		// <
				if(data_w<num) return 1;
				break;
			case 241:		// ==
				if(data_w==num) return 1;
				break;
			case 240:		// !=
				if(data_w!=num) return 1;
				break;
		}
		return 0;
	}
	int scr_action_chk(GameLib app,int start_idx,int base_size,int makFlg){
		// Forwards the call with a trailing 0 argument.
		return scr_action_chk_sub(app,start_idx,base_size,makFlg,0);
	}
}
