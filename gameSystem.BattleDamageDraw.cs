/*
 * Queues and plays the floating numbers and marks that battle damage, healing and status outcomes
 * produce, and applies their HP, SP and gauge changes when they show. dam_draw_req turns one raw
 * amount into its final value through counter, cover, reflect, defend and conversion checks on the
 * target's flag words. It can queue extra counter entries by calling itself, then stores the
 * result in the first free row of req_dam_tbl, with the amount in req_dam_tbl_num. dam_draw runs
 * each frame over rows up to dam_req_idx_max: it counts down each row's start delay, draws the
 * row, applies its effect on its first shown frame, and counts its animation down to the end.
 * atk_hani_chg_soubi_chk maps equipment effects to an attack range code.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem{
		
	// rise of a damage figure by 14 - count (count 14-0): a hop and a small bounce, as dam_move2
	sbyte[] dam_move = new sbyte[]{ 0, 8, 14, 18, 20, 18, 14, 8, 0, 4, 6, 4, 0, 0, 0 };
	// rise of a block mark by counter 10-0
	sbyte[] up_move = new sbyte[]{ 0, 2, 4, 6, 8, 10, 12, 14, 16, 18, 20 };
	// x, y offset of the damage figure by dam_draw_position 0-1
	sbyte[] multi_dam_pos = new sbyte[]{ 0, 0, 0, -32 };


	// ダメージ発生-----------------------------
	int dam_draw_req(GameLib app,int idx,int damage,int flg,int time,int wait) {
		// Negative damage hurts, positive heals, and zero queues only a mark chosen by flg. The
		// returned value is the amount after every check below, and it is also the amount queued.
		// k is the attacker stored in the row: the head of btl_act_que_tbl, or Attack_Target while
		// bit 8 of other_flg is set.
		int i,j,k;
		int ch=0;//1:物理吸収 2:魔法吸収
		k = app.btl_act_que_tbl[0];
		if( (app.other_flg&8)!=0 ){
			k = app.Attack_Target;
		}
		if(damage<0){	//ダメージ
			// Types 8 and KEY_DIR_12 skip this whole block, including the cover redirect at its
			// end.
			if( flg!=KEY_DIR_12 && flg!=8 ){

				// damage_counter_stop works on the magnitude, so the sign is flipped in and back
				// out. If it returns no positive amount, the target-side checks below are skipped.
				damage = damage_counter_stop(app,damage*-1,0)*-1;	// カウンタ－判定

				if(damage<0){
					
					
					if( (app.btl_chr_flg[idx]&1)!=0 && idx>=app.btl_ply_max ){	//プレイヤー：かばう待ち
						damage = -1;	// 庇いからのダメージは再攻撃の対象外
					}
					
					// btl_com_dat 1 or 9 and btl_com_dat 2 test separate flag bits for the same
					// kinds of reaction. Within each chain only the first matching case applies.
					if(app.btl_com_dat==1||app.btl_com_dat==9){	// プレイヤー

						// A covering target hands the hit to dam_draw_req_sub with attacker k and
						// takes nothing itself. flg 6 is passed on as KEY_DIR_16, and anything
						// else as KEY_DIR_10. Hits typed KEY_DIR_10, 7 or KEY_DIR_16, and attacker
						// 11, are never covered.
						if((app.btl_chr_flg2[idx]&0x00010000)!=0 && flg!=KEY_DIR_10 && flg!=7 && flg!=KEY_DIR_16 && k!=11){	//かばう
							if(flg==6) dam_draw_req_sub(app,k,damage,wait,KEY_DIR_16);	// かばう要求
							else dam_draw_req_sub(app,k,damage,wait,KEY_DIR_10);	// かばう要求
							damage=0;
							
						}else if((app.btl_chr_flg2[idx]&8)!=0){	//被物理反射
							damage=0;

							ch = 1;//物理吸収

							app.btl_chr_flg2[idx]&=~8;
							efe_pos_set(app,idx,0);
							if(idx<app.btl_ply_max){
								effect_request(437,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx+1,0,btl_efe_size_get(app,idx),
									tag_pos_vec_get(app,idx),tag_pos_vec_get(app,idx) );		//単発エフェクト
							}else{
								effect_request(440,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx+1,0,btl_efe_size_get(app,idx),
									tag_pos_vec_get(app,idx),tag_pos_vec_get(app,idx) );		//単発エフェクト
							}
							
						}else if((app.btl_chr_flg2[idx]&0x00000080)!=0){	//改心
							damage=-1;
						}else if((app.btl_chr_flg3[idx]&0x04000000)!=0){	//ダメージ1/2
							damage = damage/2;
						}else{
							// Only btl_com_dat 1, not 9, reaches these two extra checks. Bit
							// 0x8000 of btl_chr_flg3 sends a cover request, and bit 1048576 of
							// btl_chr_flg zeroes the hit.
							if( app.btl_com_dat==1 ){
								if((app.btl_chr_flg3[idx]&0x00008000)!=0){
									dam_draw_req_sub(app,k,damage,wait,KEY_DIR_10);		// かばう要求
									damage = 0;
								}
								if((app.btl_chr_flg[idx]&1048576)!=0) damage = 0;
							}
						}
					
					
					}else if(app.btl_com_dat==2){	// 魔物
						if((app.btl_chr_flg2[idx]&KEY_DIR_2)!=0){	//物理反射あり
							
							damage=0;

							ch = 2;


							// Same one-shot reflection as the player side, with ch set to 2 and
							// bit 0x10 cleared.
							app.btl_chr_flg2[idx]&=~0x00000010;
							efe_pos_set(app,idx,0);
							if(idx<app.btl_ply_max){
								effect_request(437,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx+1,0,btl_efe_size_get(app,idx),
									tag_pos_vec_get(app,idx),tag_pos_vec_get(app,idx) );		//単発エフェクト
							}else{
								effect_request(440,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx+1,0,btl_efe_size_get(app,idx),
									tag_pos_vec_get(app,idx),tag_pos_vec_get(app,idx) );		//単発エフェクト
							}

						}else if((app.btl_chr_flg2[idx]&0x00008000)!=0){	//改心
							damage=-1;
						}else if((app.btl_chr_flg2[idx]&0x00004000)!=0 && flg!=KEY_DIR_10 && flg!=7 && flg!=KEY_DIR_16 && app.bcombo_ply_flg==false ){	//かばう
							if(flg==6) dam_draw_req_sub(app,k,damage,wait,KEY_DIR_16);				// かばう要求
							else dam_draw_req_sub(app,k,damage,wait,KEY_DIR_10);	// かばう要求
							damage=0;
						}else if((app.btl_chr_flg3[idx]&0x08000000)!=0){	//ダメージ1/2
							damage = damage/2;
						}
					}
					// Bits 30 and 22 both block the whole hit unless it was already reflected. Bit
					// 30 is consumed every time. Bit 22 is cleared only when this target's
					// btl_stat_chk_max_cnt at KEY_DIR_4 equals 99.
					if((app.btl_chr_flg[idx]&((1<<30)|(1<<22)))!=0 && ch==0 ){		// 防御中である
						damage = 0;
						app.btl_chr_flg[idx]&=~(1<<30);
						if( (app.btl_chr_flg[idx]&(1<<22))!=0 && app.btl_stat_chk_max_cnt[idx][KEY_DIR_4] == 99 ){	//不動レジストで解除不可のとき
							app.btl_chr_flg[idx]&=~(1<<22);
						}
					}
					if((app.btl_chr_flg3[idx]&0x10000000)!=0){//ダメージ反射
						damage=0;
					}
				}
				
				
				
				// Types 0x19 and 0x1b skip conversion and counter damage. Through the test inside
				// default, so do KEY_DIR_14, KEY_DIR_15, KEY_DIR_6 and 1.
				switch(flg){
				case 0x19:	// 中落
					break;
					
				case 0x1b:	// 超中落
					break;

				default:
					if( flg!=KEY_DIR_14 && flg!=KEY_DIR_15 && flg!=KEY_DIR_6 && flg!=1 ){
						// Heal conversion flips the amount to positive and retypes the entry as 0.
						// If the hit was type 2, nor_atk_heel_flg records it.
						if( (app.btl_chr_flg2[idx]&0x00100000)!=0 ){	//回復化あり
							if(flg==2){ app.nor_atk_heel_flg = true; }	// 通常攻撃の回復吸収フラグ
							damage = damage*-1;
							flg = 0;
						}else if( (app.btl_chr_flg2[idx]&0x10000000)!=0 ){	//ダメージ反撃あり
							// Counter damage is half the magnitude, queued on the same target as
							// type 7, six counts later; for example, -250 queues 125. It is passed
							// as a positive amount, so it runs through this method's heal branch.
							// It is not queued when heal conversion fired.
							i = damage*-1/2;
							if(i>0){
								dam_draw_req(app,idx,i,7,time,wait+6);
							}
						}

						// Equipment effect 203 adds a percentage counter: -250 at 20 percent
						// queues 50. Any result of 0 or less becomes 1, which includes a hit
						// already turned positive by heal conversion.
						i = soubi_kouka_chk(app,idx,203);//ダメージ反撃
						if(i!=0){
							i = damage*-1*i/100;
							if(i<=0) i=1;
							dam_draw_req(app,idx,i,7,time,wait+6);
						}
						// Effect 204 queues a type-1 entry sized from the target's maximum SP, not
						// from the damage: 10 percent of 300 gives 30.
						i = soubi_kouka_chk(app,idx,204);//SPダメージ反撃
						if(i!=0){
							i *= app.btl_chr_sp_max[idx]; i/=100;
							if(i<=0) i=1;
							dam_draw_req(app,idx,i,1,time,wait+6);
						}
					}
					break;
				}
							
				//ダメージかばうによりダメージ入る側の標的を変更
				if(app.btl_dam_kabau_chr != -1){
					// While a cover character is set, a hit on any other player slot moves to it
					// at half strength. C# division truncates toward zero, so -7 becomes -3, and
					// -1 becomes 0, which is then stored as -1. Enemy targets are never
					// redirected.
					if(idx<app.btl_ply_max && app.btl_dam_kabau_chr != idx) {
						idx = app.btl_dam_kabau_chr;
						damage = damage/2;									//かばう発動中のダメージは半分になる
						if(damage == 0) damage = -1;
					}
				}
			}
		}else if(damage>0){		// 回復
			// The heal boost from effect 128 is read from the attacker k, not the target: 100 at
			// 30 percent becomes 130. The counter check then runs in mode 1.
			i = soubi_kouka_chk(app,k,128);	// 与える回復増加
			if(i!=0) damage = damage+damage*i/100;
			
			damage = damage_counter_stop(app,damage,1);	// カウンタ－判定
			
			// Types 8, KEY_DIR_11 and KEY_DIR_13 are never converted. For other types outside
			// KEY_DIR_14, KEY_DIR_15, KEY_DIR_6 and 1, a target with heal conversion receives the
			// amount as damage.
			switch(flg){
			case 8:
			case KEY_DIR_11:
			case KEY_DIR_13:
				break;
				
			default:
				if( flg!=KEY_DIR_14 && flg!=KEY_DIR_15 && flg!=KEY_DIR_6 && flg!=1 ){
					if( (app.btl_chr_flg2[idx]&0x00100000)!=0){	//回復化あり
						damage=damage*-1;
					}
				}
				break;
			}
		}
		
		
		//書き込みリクエスト
		for(i=0;i<4000;i++){
			// A row is claimed by finding the first of the 4000 whose target is -1. If none is
			// free, nothing is queued, but the amount is still returned. Column 7 counts the steps
			// since the row began showing; 0 marks the frame on which dam_draw applies the effect.
			if(app.req_dam_tbl[i][0] == -1){
				app.req_dam_tbl[i][0] = (short)idx;					//atk標的
				app.req_dam_tbl_num[i] = damage;					//攻撃力
				app.req_dam_tbl[i][2] = (short)flg;					//攻撃タイプ
				app.req_dam_tbl[i][3] = (short)time;				//アニメーション
				app.req_dam_tbl[i][6] = app.req_dam_tbl[i][3];		//アニメーション取っておき変数
				// The start delay adds the target's own btl_req_wait_time to the caller's wait.
				app.req_dam_tbl[i][4] = (short)(wait+app.btl_req_wait_time[idx]);	//スタート時間
				app.req_dam_tbl[i][5] = app.dam_draw_position;		//描画位置補正
				app.req_dam_tbl[i][1] = (short)k;					//攻撃者
				app.req_dam_tbl[i][7] = 0;							//複数ダメージのエフェクトと効果音とカメラ演出を１回にする
				// A negative delay is taken as a wait of its magnitude. In auto mode it is halved
				// (-10 gives 5) and any non-negative delay drops to 0. Otherwise -10 gives 10, and
				// non-negative delays stay as they are.
				if(app.btl_auto_flg==true){				//オートON
					if(app.req_dam_tbl[i][4] >= 0){		//ダメージが出る前から表示されないようにする
						app.req_dam_tbl[i][4] = 0;		//すぐに表示
					}else{
						app.req_dam_tbl[i][4] = (short)(app.req_dam_tbl[i][4]*-1/2);	//遅延表示時間を短く
					}
				}else{									//オートOFF
					if(app.req_dam_tbl[i][4] < 0){		//ダメージが出る前のカウントがマイナスに入らないようにする
						app.req_dam_tbl[i][4] = (short)(app.req_dam_tbl[i][4]*-1);
					}
					// damage_bunkai_set splits the figure for this row. From 4 pieces up, the
					// display counter is lengthened by pieces minus 2, so 5 pieces add 3 counts.
					// Auto mode skips the split.
					j = damage_bunkai_set(app,i,damage);				//分割数
					if(j>=4){									//ダメージが分割されている場合
						app.req_dam_tbl[i][3] += (short)(j-2);			//アニメーション時間（表示時間）を延長
						app.req_dam_tbl[i][6] = app.req_dam_tbl[i][3];		//アニメーション取っておき変数
					}
				}
				
				// dam_req_idx_max bounds dam_draw's loop, so it must reach past every claimed row.
				if(app.dam_req_idx_max < i+1) app.dam_req_idx_max = (short)(i+1);	// ダメージ表示配置数更新
				break;
			}
		}
		
		return(damage);
	}
	
	
	
	

	// ダメージ描画-----------------------------
	void dam_draw(GameLib app) {
		// Runs once per frame. A row is live while its target is set and its display counter
		// (column 3) is not -1. draw_dam_num_chk reports whether any live row was seen this frame.
		// A row waits on column 4, then draws every frame, and applies its effect only on the
		// frame where column 7 is 0.
		int j,k;
		int i=0,x=0,y=0,draw_x,draw_y,hit_type=0,kll=0;

		app.draw_dam_num_chk = false;

		for (i = 0; i < app.dam_req_idx_max; i++) {
			if(app.req_dam_tbl[i][0] != -1 && app.req_dam_tbl[i][3] != -1){
				app.draw_dam_num_chk = true;

				// Rows aimed at a character whose btl_chr_hp is 0 or less end at once, without
				// drawing or applying anything.
				if (app.btl_chr_hp[app.req_dam_tbl[i][0]] > 0) {		//死んでいるor出現していない状態でダメージを受けない
					if (app.req_dam_tbl[i][4] <= 0) {
						// Type 9 draws nothing: it sets SYS_KEY_BUTTON_OFF and frees the row,
						// clearing its amount and type.
						if (app.req_dam_tbl[i][2] == 9) {
							app.other_flg |= SYS_KEY_BUTTON_OFF;
							app.req_dam_tbl[i][0] = -1;
							app.req_dam_tbl_num[i] = 0;									//踊り時に表示されるボタンのダメージ表示カットを予防するため
							app.req_dam_tbl[i][2] = 0;
						}else{
							// Screen anchor: x is the target's centre with battle scroll applied,
							// and y sits half the scaled height above its down position. Airborne
							// targets use the unscaled height instead.
							x = pos_x_get(app,app.req_dam_tbl[i][0],app.btl_chr_cen_x[app.req_dam_tbl[i][0]])
								+shared_data.btl_scr_ofs_x - screen_ofx;
							y = pos_y_get(app,app.req_dam_tbl[i][0],app.btl_chr_down_y[app.req_dam_tbl[i][0]]) -
								((int)(app.btl_chr_height[app.req_dam_tbl[i][0]]* app.btl_chr_scale[app.req_dam_tbl[i][0], 1]) >> 1) - screen_ofy;
							//空中の場合の補正
							if( (app.btl_chr_flg2[app.req_dam_tbl[i][0]]&0x02000000) != 0 ){
								y = pos_y_get(app,app.req_dam_tbl[i][0],app.btl_chr_down_y[app.req_dam_tbl[i][0]]) -(app.btl_chr_height[app.req_dam_tbl[i][0]]/2) - screen_ofy;
							}
							
							// hit_type holds the magnitude used for drawing and counters.
							hit_type = app.req_dam_tbl_num[i];

							if(hit_type < 0) hit_type = hit_type*(-1);
							// mankai_flag is the written HP before this row applies. The
							// survive-at-1 equipment effect 116 only works when this was above 1,
							// so a target already at 1 HP still falls.
							int mankai_flag = app.btl_chr_hp_write[app.req_dam_tbl[i][0]];
							if(app.req_dam_tbl_num[i]<0){
								// Damage to an enemy, except type KEY_DIR_11, sets that enemy's
								// bar flag, adds to counter 1103, and raises the battle's largest
								// single hit.
								if(app.req_dam_tbl[i][2]!=KEY_DIR_11 && app.req_dam_tbl[i][0]>=app.btl_ply_max){
									app.dam_bar_write_flg[app.req_dam_tbl[i][0]-app.btl_ply_max] = true;

									Update_Counter(app,1103, hit_type);	/* 敵プレイヤーに与えた/受けた総ダメージ */
									
									if( app.btl_damage_max < hit_type ) app.btl_damage_max = hit_type;
								}
								kll = kazu_keta_get(app,hit_type);	// 数値の桁数
								// multi_dam_pos gives x and y for the position index in column 5,
								// with the x value scaled by the digit count. Position 1 lifts the
								// figure 32 pixels.
								draw_x = (multi_dam_pos[app.req_dam_tbl[i][5]*2]/4)*kll + x;
								draw_y = multi_dam_pos[app.req_dam_tbl[i][5]*2+1] + y;
								
								// j picks the digit style: 6 for type 1, 1 for types 6 and
								// KEY_DIR_16, otherwise 0.
								j = 0;
								if(app.req_dam_tbl[i][2]==1) j=6;
								else if(app.req_dam_tbl[i][2]==6) j=1;
								else if(app.req_dam_tbl[i][2]==KEY_DIR_16) j=1;

								if( (
									app.req_dam_tbl[i][2]!=KEY_DIR_11 
									&& app.req_dam_tbl[i][2]!=KEY_DIR_15
									&& app.req_dam_tbl[i][2]!=KEY_DIR_14
									)// 回復以外
								){
									// Short figures and auto mode use the hop from dam_move at
									// index 14 - counter, so the counter is clamped to 14. For
									// example, counter 10 reads dam_move[4] = 20, the top of the
									// hop. Longer figures go to btl_kazu_ani_draw with this row's
									// index.
									if(kll<4||app.btl_auto_flg||app.btl_auto_flg_chg_chk_flg){	// 桁数が３桁以下、オートの時だけは従来通りの表示にする
										if(app.req_dam_tbl[i][3]>14) {
											app.req_dam_tbl[i][3] = 14;		//最大14カウント前に出現する
											app.req_dam_tbl[i][6] = app.req_dam_tbl[i][3];		//アニメーション取っておき変数
										}
										draw_btl_kazu_img(app,hit_type,1, draw_x,draw_y-KEY_DIR_16- dam_move[14-app.req_dam_tbl[i][3]],j,0,0);
										
									}else{
										btl_kazu_ani_draw(app,i,draw_x,draw_y+5,kll,j,0);
									}
								}
								
								// In auto mode a counter at exactly 2 is cut to 0.
								if(app.btl_auto_flg && app.req_dam_tbl[i][3]==2){	// オートのとき
									app.req_dam_tbl[i][3] = 0;
								}

								// Everything in this block runs once per row, on its first shown
								// frame.
								if(app.req_dam_tbl[i][7]==0){		// 最初のダメージの時だけ
									if(app.req_dam_tbl[i][0]<app.btl_ply_max){		//プレイヤー側へのダメージ
										if(app.req_dam_tbl[i][2]!=KEY_DIR_11 && app.req_dam_tbl[i][2]!=KEY_DIR_15 && app.req_dam_tbl[i][2]!=KEY_DIR_14){		// 回復以外
											Update_Counter(app,1010, hit_type);	// 受けたダメージ総数更新
										}
										// Hits on players, other than types KEY_DIR_10, 7 and
										// KEY_DIR_16, play the hit animation. They also queue two
										// moves: one shifted 0.2 along x, then one back to the
										// unshifted position.
										if(app.req_dam_tbl[i][2]!=KEY_DIR_10 && app.req_dam_tbl[i][2]!=7 && app.req_dam_tbl[i][2]!=KEY_DIR_16){
											btl_animation_req(app.scr_hensu[269+app.req_dam_tbl[i][0]],1,0,0);
											btl_chr_trans_req_set(app,app.req_dam_tbl[i][0],new Vector3(
																								app.btl_chr_pos_dat[app.req_dam_tbl[i][0],0]-0.2f+app.btl_chr_pos[app.req_dam_tbl[i][0]]*0.21f,
																								app.btl_chr_pos_dat[app.req_dam_tbl[i][0],1],
																								app.btl_chr_pos_dat[app.req_dam_tbl[i][0],2]),btl_cam_dat[11,6],1,0);
											//キャラクタ横移動
											btl_chr_trans_req_set(app,app.req_dam_tbl[i][0],new Vector3(
																								app.btl_chr_pos_dat[app.req_dam_tbl[i][0],0]+app.btl_chr_pos[app.req_dam_tbl[i][0]]*0.21f,
																								app.btl_chr_pos_dat[app.req_dam_tbl[i][0],1],
																								app.btl_chr_pos_dat[app.req_dam_tbl[i][0],2]),btl_cam_dat[11,6],3,5);
										}
									}else{										//敵へのダメージ
										btl_emy_animation_req(app.req_dam_tbl[i][0]-app.btl_ply_max,1,0,0);
									}
									// Each counted hit adds 1 plus the attacker's equipment effect
									// 127 to the combo, capped at 999. The record in counter 1012
									// is updated only when a player heads the action queue.
									if(app.req_dam_tbl[i][2]!=KEY_DIR_10 && app.req_dam_tbl[i][2]!=KEY_DIR_16 && app.req_dam_tbl[i][2]!=7 && app.req_dam_tbl[i][2]!=8 && app.req_dam_tbl[i][2]!=KEY_DIR_6){
										app.skl_combo_draw_num_sub ++;//コンボ数
										app.skl_combo_draw_num_sub += (short)soubi_kouka_chk(app,app.req_dam_tbl[i][1],127);		// 上乗せ
										if(app.skl_combo_draw_num_sub>999){ app.skl_combo_draw_num_sub = 999; }
										app.skl_combo_num_flg = true; //コンボ表記出す

										app.dam_draw_num++;
										
										if(app.btl_act_que_tbl[0] < app.btl_ply_max && app.skl_combo_draw_num_max < app.skl_combo_draw_num_sub){
											app.skl_combo_draw_num_max = app.skl_combo_draw_num_sub; Update_Counter(app,1012, app.skl_combo_draw_num_max);	// 最大連続攻撃数更新
										}

									}
									// Types 1, KEY_DIR_13, KEY_DIR_6, 10, KEY_DIR_14 and
									// KEY_DIR_15 leave HP alone. Of these, 1, KEY_DIR_6 and
									// KEY_DIR_15 take the amount from SP instead, floored at 0.
									if(app.req_dam_tbl[i][2]!=1 && app.req_dam_tbl[i][2]!=KEY_DIR_13 && app.req_dam_tbl[i][2]!=KEY_DIR_6 && app.req_dam_tbl[i][2]!=10 && app.req_dam_tbl[i][2]!=KEY_DIR_14 && app.req_dam_tbl[i][2]!=KEY_DIR_15){
										// HP changes only while the written HP is above 0. A hit
										// that takes it to 0 or less leaves 1 for type 8, for
										// non_death_chk, or for effect 116 as above. Otherwise, if
										// the target is the acting character while bcombo_ply_flg
										// is set, bcombo_num_idx jumps to bcombo_num_max.
										if(app.btl_chr_hp_write[app.req_dam_tbl[i][0]] > 0){
											app.btl_chr_hp_write[app.req_dam_tbl[i][0]] += app.req_dam_tbl_num[i];
											if(app.btl_chr_hp_write[app.req_dam_tbl[i][0]] <= 0){
												if(app.req_dam_tbl[i][2]==8||non_death_chk(app,app.req_dam_tbl[i][0])!=0 || (mankai_flag>1&&soubi_kouka_chk(app,app.req_dam_tbl[i][0],116)!=0) ){	// 最低でもHP１の敵
													app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = 1;
												}else{
													if( app.req_dam_tbl[i][0] == app.btl_act_que_tbl[0] && app.bcombo_ply_flg ){	// 部位ブロークンコンボ中でＨＰが０以下になると
														app.bcombo_num_idx = app.bcombo_num_max;	// コンボ数を最大にする
													}
												}
											}
										}
										// While scr_hensu[317] is 999, damage to an enemy is
										// summed into btl_total_dam, and that enemy's written HP
										// is refilled to maximum, so it never falls. A new best is
										// saved at 1079, followed by flags 203 and 204 and the
										// trophy check.
										if(app.req_dam_tbl[i][0]>=app.btl_ply_max && app.scr_hensu[317]==999){		//  リセットの場合
											app.btl_total_dam += app.req_dam_tbl_num[i]*-1;
											if(slong_get(app,app.scr_hensu,1079)<app.btl_total_dam){		// 最高与ダメージ更新
												slong_set(app,app.scr_hensu,1079,app.btl_total_dam);
												if(app.btl_total_dam>=100000000){	// 1億ダメージ出した
													app.scr_flg[203] = 1;
												}
												app.scr_flg[204] = 1;	// 最高ダメージが更新された
												trophy_data_chk(app,1079);
											}

											{
												// Of the 10, 50, 100 and 200 million thresholds,
												// this sets the lowest one not yet flagged in
												// scr_flg or sys_save. btl_tw_flg_set then blocks
												// the others while it stays true.
												if((app.scr_flg[223]==0 && app.sys_save[77]==0) && app.btl_total_dam>=10000000 && !app.btl_tw_flg_set){
													app.scr_flg[223]=1;app.btl_tw_flg_set = true;
													
												}else if((app.scr_flg[224]==0 && app.sys_save[78]==0) && app.btl_total_dam>=50000000 && !app.btl_tw_flg_set){
													app.scr_flg[224]=1;app.btl_tw_flg_set = true;
													
												}else if((app.scr_flg[225]==0 && app.sys_save[79]==0) && app.btl_total_dam>=100000000 && !app.btl_tw_flg_set){
													app.scr_flg[225]=1;
													app.btl_tw_flg_set = true;
													
												}else if((app.scr_flg[226]==0 && app.sys_save[80]==0) && app.btl_total_dam>=200000000&& !app.btl_tw_flg_set){
													app.scr_flg[226]=1;
													app.btl_tw_flg_set = true;
													
												}
											}

											app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[app.req_dam_tbl[i][0]];
										}
										if(app.req_dam_tbl[i][2] != 8){
											// btl_total_dam2 sums all damage except type 8, capped
											// at 999999999.
											app.btl_total_dam2 += app.req_dam_tbl_num[i]*-1;
											if(app.btl_total_dam2>999999999){ app.btl_total_dam2 = 999999999; }
										}
									}else if(app.req_dam_tbl[i][2]==1 || app.req_dam_tbl[i][2]==KEY_DIR_6 || app.req_dam_tbl[i][2]==KEY_DIR_15){
										app.btl_chr_sp_write[app.req_dam_tbl[i][0]] += app.req_dam_tbl_num[i];
										if(app.btl_chr_sp_write[app.req_dam_tbl[i][0]] < 0){	// ０
											app.btl_chr_sp_write[app.req_dam_tbl[i][0]] = 0;
										}
									}
								}
							}else if(app.req_dam_tbl_num[i]>0){			//	プラス（行動ゲージ加算）
								// Type KEY_DIR_13 feeds the fusion gauge once and draws nothing.
								// Types 1, 10 and KEY_DIR_15 restore SP up to its maximum. The
								// rest heal HP, but only for a target whose written HP is above 0,
								// so healing never revives.
								if(app.req_dam_tbl[i][2]==KEY_DIR_13){
									if(app.req_dam_tbl[i][7]==0){
										fusion_gage_add(app,app.req_dam_tbl_num[i]);
									}
								}else if(app.req_dam_tbl[i][2]==1 || app.req_dam_tbl[i][2]==10 || app.req_dam_tbl[i][2]==KEY_DIR_15){		// SP回復
									// Heal figures rise 2 pixels per count: (10 - counter) << 1,
									// since the subtraction binds before the shift.
									draw_btl_kazu_img(app,hit_type,1, x,y-(10-app.req_dam_tbl[i][3]<<1),3,0,0);
									if(app.req_dam_tbl[i][7]==0){
										app.btl_chr_sp_write[app.req_dam_tbl[i][0]] += app.req_dam_tbl_num[i];
										if(app.btl_chr_sp_write[app.req_dam_tbl[i][0]] > app.btl_chr_sp_max[app.req_dam_tbl[i][0]]){
											app.btl_chr_sp_write[app.req_dam_tbl[i][0]] = app.btl_chr_sp_max[app.req_dam_tbl[i][0]];
										}
									}
								}else{
									if(app.req_dam_tbl[i][2]!=KEY_DIR_11 && app.req_dam_tbl[i][2]!=KEY_DIR_15 && app.req_dam_tbl[i][2]!=KEY_DIR_14){
										draw_btl_kazu_img(app,hit_type,1, x,y-(10-app.req_dam_tbl[i][3]<<1),2,0,0);
									}
									if(app.req_dam_tbl[i][0]>=app.btl_ply_max && app.btl_chr_hp_write[app.req_dam_tbl[i][0]] > 0){
										app.dam_bar_write_flg[app.req_dam_tbl[i][0]-app.btl_ply_max] = true;
									}
									if(app.req_dam_tbl[i][7]==0 && app.req_dam_tbl[i][2]!=1 && app.req_dam_tbl[i][2]!=10 && app.req_dam_tbl[i][2]!=KEY_DIR_15 && app.btl_chr_hp_write[app.req_dam_tbl[i][0]] > 0){		// 回復音が鳴った時だけ回復する
										app.btl_chr_hp_write[app.req_dam_tbl[i][0]] += app.req_dam_tbl_num[i];
									}
								}
								
							}else if(app.req_dam_tbl[i][2]==3){	// 戦闘不能
								// Knockout effect 102 plays once. It is placed on the acting
								// character when the target has its side's cover flag, otherwise
								// on the target.
								if(app.req_dam_tbl[i][7]==0){
									if( ((app.btl_com_dat==1||app.btl_com_dat==9)&&(app.btl_chr_flg2[app.req_dam_tbl[i][0]]&0x00010000)!=0 ) 
										|| (app.btl_com_dat==2&&(app.btl_chr_flg2[app.req_dam_tbl[i][0]]&0x00004000)!=0) ){	// キャラがかばっている、吸収する
										efe_pos_set(app,app.btl_act_que_tbl[0],0);
									}else{
										efe_pos_set(app,app.req_dam_tbl[i][0],0);
									}
									effect_request2( 102,	// 戦闘不能
												app.efe_pos[0],	// Ｘ座標(int)
												app.efe_pos[1],	// Ｙ座標(int)
												app.efe_pos[2],	// 表示順(Ｚ座標）(int)
												app.req_dam_tbl[i][0]+1,	// 検索用番号(対象との位置が近いほど番号を近くにすること)(int)
												0,	// 初期時間（０で最初から）(int)
												1,	// エフェクトの大きさ倍率
												new Vector3(0,0,0),	// 軌跡の方向ベクトル
												new Vector3(0,0,0));	// 軌跡の方向ベクトル
								}
								if(app.req_dam_tbl[i][3] == 0 && app.skill_act_flg){	// タクティクスボードで戦闘不能効果が最後に適用されたとき
									app.other_flg|=SYS_KEY_BUTTON_OFF;
								}
							}else if(app.req_dam_tbl[i][2]==11){	// ブロック
								// The marks for types 11, KEY_DIR_SC_UP, KEY_DIR_SC_DN and 14 draw
								// base pattern 158 with a second pattern over it, rising by
								// up_move[10 - counter]. That index is valid only while the
								// counter is 0 to 10.
								draw_ptn_sub(app,158,
									x,y-up_move[10 - app.req_dam_tbl[i][3]],
									100,100,0);
								draw_ptn_sub(app,166,
									x,y-up_move[10 - app.req_dam_tbl[i][3]],
									100,100,0);
							}else if(app.req_dam_tbl[i][2]==4){		// 眠り
							}else if(app.req_dam_tbl[i][2]==5){	// 混乱
							}else if(app.req_dam_tbl[i][2]==KEY_DIR_SC_UP){	// カウンター
								draw_ptn_sub(app,158,
									x,y-up_move[10-app.req_dam_tbl[i][3]],
									100,100,0);
								draw_ptn_sub(app,164,
									x,y-up_move[10-app.req_dam_tbl[i][3]],
									100,100,0);
							}else if(app.req_dam_tbl[i][2]==KEY_DIR_SC_DN){	// ダメージ反撃
								draw_ptn_sub(app,158,
									x,y-up_move[10-app.req_dam_tbl[i][3]],
									100,100,0);
								draw_ptn_sub(app,165,
									x,y-up_move[10-app.req_dam_tbl[i][3]],
									100,100,0);
							}else if(app.req_dam_tbl[i][2]==14){	// かばう
								draw_ptn_sub(app,158,
									x,y-up_move[10-app.req_dam_tbl[i][3]],
									100,100,0);
								draw_ptn_sub(app,167,
									x,y-up_move[10-app.req_dam_tbl[i][3]],
									100,100,0);
							}else if(app.req_dam_tbl[i][2]==KEY_DIR_1){		// 物理攻撃ミス
								// Miss marks use pattern 161 and move 3 pixels down per count,
								// starting KEY_DIR_16 above the anchor.
								draw_ptn_sub(app,161,
									x,y-KEY_DIR_16+(10-app.req_dam_tbl[i][3])*3,
									100,100,0);
								draw_ptn_sub(app,166,
									x,y-KEY_DIR_16+(10-app.req_dam_tbl[i][3])*3,
									100,100,0);
							}else if(app.req_dam_tbl[i][2]==KEY_DIR_2){		// 魔法攻撃ミス
								draw_ptn_sub(app,161,
									x,y-KEY_DIR_16+(10-app.req_dam_tbl[i][3])*3,
									100,100,0);
								draw_ptn_sub(app,164,
									x,y-KEY_DIR_16+(10-app.req_dam_tbl[i][3])*3,
									100,100,0);
							}else if(app.req_dam_tbl[i][2]==KEY_DIR_3){		// 防御ミス
								draw_ptn_sub(app,161,
									x,y-KEY_DIR_16+(10-app.req_dam_tbl[i][3])*3,
									100,100,0);
								draw_ptn_sub(app,165,
									x,y-KEY_DIR_16+(10-app.req_dam_tbl[i][3])*3,
									100,100,0);
							}else if(app.req_dam_tbl[i][2]==KEY_DIR_4){		// 攻撃反撃
								draw_ptn_sub(app,161,
									x,y-KEY_DIR_16+(10-app.req_dam_tbl[i][3])*3,
									100,100,0);
								draw_ptn_sub(app,167,
									x,y-KEY_DIR_16+(10-app.req_dam_tbl[i][3])*3,
									100,100,0);
							}else if(app.req_dam_tbl[i][2]==KEY_DIR_7){		// 常時魔法吸収
								if(app.req_dam_tbl[i][7]==0){	// 最初のダメージの時だけ
									efe_pos_set(app,app.req_dam_tbl[i][0],0);
									effect_request2( 103,
												app.efe_pos[0],	// Ｘ座標(int)
												app.efe_pos[1],	// Ｙ座標(int)
												app.efe_pos[2],	// 表示順(Ｚ座標）(int)
												app.req_dam_tbl[i][0]+1,	// 検索用番号(対象との位置が近いほど番号を近くにすること)(int)
												0,	// 初期時間（０で最初から）(int)
												1,	// エフェクトの大きさ倍率
												new Vector3(0,0,0),	// 軌跡の方向ベクトル
												new Vector3(0,0,0));	// 軌跡の方向ベクトル
								}
							}else{
								// Any other zero-amount type plays effect 101 once.
								if(app.req_dam_tbl[i][7]==0){
									efe_pos_set(app,app.req_dam_tbl[i][0],0);
									effect_request2( 101,
												app.efe_pos[0],	// Ｘ座標(int)
												app.efe_pos[1],	// Ｙ座標(int)
												app.efe_pos[2],	// 表示順(Ｚ座標）(int)
												app.req_dam_tbl[i][0]+1,	// 検索用番号(対象との位置が近いほど番号を近くにすること)(int)
												0,	// 初期時間（０で最初から）(int)
												1,	// エフェクトの大きさ倍率
												new Vector3(0,0,0),	// 軌跡の方向ベクトル
												new Vector3(0,0,0));	// 軌跡の方向ベクトル
								}
							}
							// Whatever branch ran, written HP is kept between 0 and its maximum,
							// with the same survive-at-1 rules as above.
							if(app.btl_chr_hp_write[app.req_dam_tbl[i][0]] <= 0){
								app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = 0;
								if(non_death_chk(app,app.req_dam_tbl[i][0])!=0 || (mankai_flag>1&&soubi_kouka_chk(app,app.req_dam_tbl[i][0],116)!=0) ){
									app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = 1;	// 最低でも１残る
								}
							}
							if(app.btl_chr_hp_write[app.req_dam_tbl[i][0]] > app.btl_chr_hp_max[app.req_dam_tbl[i][0]]){
								app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[app.req_dam_tbl[i][0]];
							}
						}
						// The counter falls by ply_speed per frame, or twice that in auto mode.
						// Column 7 rises by the same step, so it is 0 only on the first shown
						// frame.
						app.req_dam_tbl[i][3]-=(short)(1*ply_speed);
						if(app.btl_auto_flg) app.req_dam_tbl[i][3]-=(short)(1*ply_speed);
						app.req_dam_tbl[i][7]+=(short)(1*ply_speed);
						// Once the counter passes below 0 the row stops drawing. Column 7 and the
						// delay are reset, and this row's six btl_dam_moji entries are cleared.
						if(app.req_dam_tbl[i][3]<0){	// 表示終了
							app.req_dam_tbl[i][3] = -1;
							app.req_dam_tbl[i][7] = 0;	// 最初のダメージ描画を有効にする
              
                            app.req_dam_tbl[i][4] = 0;
							for(k=0;k<6;k++){

								app.btl_dam_moji[i][k][0] = -1;
								app.btl_dam_moji[i][k][1] = -1;
                                app.btl_dam_moji[i][k][2] = 0;

							}
						}

					}else{
						// While still waiting, the start delay counts down by ply_speed.
						app.req_dam_tbl[i][4]-=(short)(1*ply_speed);
					}
				}else{
					// For a dead or absent target, the counter and its copy become -1 and the
					// delay 0, ending the row.
					app.req_dam_tbl[i][3] = -1;
					app.req_dam_tbl[i][6] = -1;
					app.req_dam_tbl[i][4] = 0;
					
				}
			}
		}
		
	}

	
	
	
	// 防具効果による攻撃範囲変更チェック
	int atk_hani_chg_soubi_chk(GameLib app,int idx,int mode) {
		// Modes 0, 1 and 2 test equipment effects 5, 4 and 6 and return 1, 2 or 3. Mode -1 tests
		// all three, and a later match overrides, so effect 6 wins over 4 and 4 over 5. With no
		// match, or any other mode, the result is 0.
		int ret=0;

		if(mode==-1 || mode==0) {
			if(soubi_kouka_chk(app,idx,5)!=0) ret=1;
		}
	
		if(mode==-1 || mode==1) {
			if(soubi_kouka_chk(app,idx,4)!=0) ret=2;
		}
		
		if(mode==-1 || mode==2) {
			if(soubi_kouka_chk(app,idx,6)!=0) ret=3;
		}
		
		return(ret);
	}
	
}
