/*
 * Battle helpers for the gameSystem partial class, all working through state on the GameLib passed
 * in. They draw the scrolling 2D battle-background layers with camera shake, set up a defend
 * action with equipment-triggered stat changes, sort skills into command indices, total equipment
 * effects across the party, and run enemy behaviour scripts. emy_think_chk scans each living
 * enemy's condition records in btl_mon_thk_tbl and returns the first record whose condition holds
 * and whose action field is 101 or more. emy_event_chk then carries out that record's action and
 * marks it fired in btl_mon_ev_chk and btl_mon_ev_cnt, and emy_think_chk skips fired records.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
public partial class gameSystem {

    // monster behaviour rows by btl_mst_thk: [0], then condition records of 6 up to a -1; row 0 has none,
    // row 1 (the first map's weak monster) uses skill 0 (action 107) on its second turn (condition 11)
    private short[][] btl_mon_thk_tbl = new short[][]{ new short[]{ 0 }, new short[]{ 0, 11, 2, 107, 0, 0, 0, -1 } };
    /// <summary>
    /// Skill numbers that un_learning_chk reports as listed; while it is empty, every check returns
    /// 0.
    /// </summary>
    private short[] un_learning_skl_list = new short[]{};
    /// <summary>
    /// Per background: [0] is the layer count, then 10 values per layer: signed pattern count, base
    /// pattern, start x, start y, end x, end y, repeat count, cycle length, frames per pattern.
    /// </summary>
    // one with no 2D layers: the battle map is the 3D model alone
    private short[][] bt_map_kousei_dat = new short[][]{ new short[]{ 0 } };
    // enemy models drawn mirrored: none
    private short[] hanten_emy_model_tbl = new short[]{};
    // by equipment 100-480 (id - 100): effect 1, effect 2 and their values; none has one
    private int[][] soubi_kouka_tbl = Enumerable.Range(0, 381).Select(i => new int[] { 0, 0, 0, 0 }).ToArray();
    
                    /// <summary>
                    /// mode 0 draws the layers whose signed pattern count is zero or more and mode
                    /// 1 draws the negative ones. Only a mode 1 call advances every layer's frame
                    /// counter, so a frame needs one call in each mode.
                    /// </summary>
                    private void btl_map_draw(gameSystem.GameLib app,int ofs_x,int ab_col,int mode)
                {
int i,scr_x,scr_y,cnt_tmp,ptn_pos_y;
float x_mv,y_mv;

		if(cam_shake_flg){
			// (time/2)&3 steps through 0..3 every two frames: 0 adds 5, 2 subtracts 5, and 1 and 3
			// leave the offset alone. For example, time 4 gives 2, so the picture shifts 5 left.
			int shake_no=((cam_shake_time/2)&3);
			if(shake_no==0){
				ofs_x+=5;
			}else
			if(shake_no==2){
				ofs_x-=5;
			}
		}else
		if(cam_shake_time2!=0){
			// &2 yields only 0 or 2, so this weaker shake swaps between +1 and -1 every two
			// frames.
			int shake_no=(cam_shake_time2&2);
			if(shake_no==0){
				ofs_x+=1;
			}else
			if(shake_no==2){
				ofs_x-=1;
			}
		}

		cnt_tmp=0;
		for(int j=0;j<bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][0];j++){
			int ptn_no = Math.Abs((int)bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+j*10]);
			if( (mode == 0 && bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+j*10]>=0) || (mode==1 && bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+j*10]<0) ){
				// Once the frame counter reaches the last step, the layer sits at its end point;
				// before that it moves linearly.
				if(app.btbg_act_koma[j]>=ptn_no-1){
					scr_x=bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+j*10+4];
					scr_y=bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+j*10+5];
				}else{
					// Per-frame step is (end - start) / pattern count. For example, start x 0, end
					// 100 and 4 patterns give 25 per frame, so frame 2 draws at x 50 and frame 3
					// snaps to 100.
					x_mv=(float)(bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+j*10+4]-bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+j*10+2])/ptn_no;
					y_mv=(float)(bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+j*10+5]-bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+j*10+3])/ptn_no;
					scr_x=bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+j*10+2]+(int)(x_mv*app.btbg_act_koma[j]);
					scr_y=bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+j*10+3]+(int)(y_mv*app.btbg_act_koma[j]);
				}

				// With 0 frames per pattern the layer keeps its base pattern. Otherwise, frame 7
				// with 2 frames per pattern and a cycle of 3 gives 7/2 = 3, and 3 % 3 = 0, so the
				// base pattern again.
				if(bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+j*10+8]==0){
					ptn_pos_y=bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+j*10+1];
				}else{
					ptn_pos_y=bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+j*10+1] + app.btbg_act_koma[j]/bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+j*10+8]%bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+j*10+7];
				}

				// Draws the pattern repeat-count times side by side, each copy shifted right by
				// the third of the pattern's four all_ptn values.
				for(i=0;i<bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+j*10+6];i++){
					SprReqSub(shared_data.all_img[app.all_idx[ptn_pos_y]],scr_x+ofs_x+shared_data.btl_scr_ofs_x-cnt_tmp+i*app.all_ptn[ptn_pos_y*4+2],scr_y,
									app.all_ptn[ptn_pos_y*4],app.all_ptn[ptn_pos_y*4+1],app.all_ptn[ptn_pos_y*4+2],app.all_ptn[ptn_pos_y*4+3]
									,0,0,100,100
									,0,-1,0
									,100,ab_col);
				}
			}
			if(mode==1){
				app.btbg_act_koma[j]++;
				// Wraps the counter at the pattern count, so the layer's movement restarts from
				// its start point.
				if(app.btbg_act_koma[j]>=ptn_no){app.btbg_act_koma[j]=0;}
			}
		}

	}

    /// <summary>
    /// Works on the character at the head of the action queue; no_tmp is its character number taken
    /// from scr_hensu[269 + slot].
    /// </summary>
    private void def_action_set(gameSystem.GameLib app)
{
	/* 防御処理を入れる */
	int no_tmp = app.scr_hensu[269+(int)app.btl_act_que_tbl[0]];
	int buf_kouka_chk,two_draw_flg=0, buf_num=0;
	app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] |= 1;
	btl_animation_req(no_tmp,2,0f,0);	/* 防御アニメセット */

	// Each stat whose add value is not KEY_DIR_11 asks the equipment for its matching effect.
	// Every queued change advances buf_num by 6, so the next change gets its own display offset.
	if(app.btl_chr_add_str[(int)app.btl_act_que_tbl[0]]!=KEY_DIR_11){
		buf_kouka_chk = soubi_kouka_chk(app,app.btl_act_que_tbl[0],KEY_DIR_17);
		if(buf_kouka_chk!=0){
			para_chg_dat_set(app,app.btl_act_que_tbl[0],buf_kouka_chk,0,1,5,8, KEY_DIR_SC_UP,KEY_DIR_11,1);
			two_draw_flg=1;
			buf_num+=6;
		}
	}
	if(app.btl_chr_add_def[(int)app.btl_act_que_tbl[0]]!=KEY_DIR_11){
		buf_kouka_chk = soubi_kouka_chk(app,app.btl_act_que_tbl[0],KEY_DIR_18);
		if(buf_kouka_chk!=0){
			para_chg_dat_set(app,app.btl_act_que_tbl[0],buf_kouka_chk,buf_num,2,5,8, KEY_DIR_SC_DN,KEY_DIR_11,1);
			two_draw_flg=1;
			buf_num+=6;
		}
	}
	if(app.btl_chr_add_mnd[(int)app.btl_act_que_tbl[0]]!=KEY_DIR_11){
		buf_kouka_chk = soubi_kouka_chk(app,app.btl_act_que_tbl[0],KEY_DIR_19);
		if(buf_kouka_chk!=0){
			para_chg_dat_set(app,app.btl_act_que_tbl[0],buf_kouka_chk,buf_num,3,5,8,14,KEY_DIR_11,1);
			two_draw_flg=1;
			buf_num+=6;
		}
	}
	if(app.btl_chr_add_agl[(int)app.btl_act_que_tbl[0]]!=KEY_DIR_11){
		buf_kouka_chk = soubi_kouka_chk(app,app.btl_act_que_tbl[0],KEY_DIR_20);
		if(buf_kouka_chk!=0){
			para_chg_dat_set(app,app.btl_act_que_tbl[0],buf_kouka_chk,buf_num,0,5,8,11,KEY_DIR_11,1);
			two_draw_flg=1;
			buf_num+=6;
		}
	}
	// If any of the four stats is not at KEY_DIR_11, effect KEY_DIR_21 raises all of them at once.
	if(app.btl_chr_add_agl[(int)app.btl_act_que_tbl[0]]!=KEY_DIR_11 || app.btl_chr_add_str[(int)app.btl_act_que_tbl[0]]!=KEY_DIR_11 || app.btl_chr_add_def[(int)app.btl_act_que_tbl[0]]!=KEY_DIR_11 || app.btl_chr_add_mnd[(int)app.btl_act_que_tbl[0]]!=KEY_DIR_11){
		buf_kouka_chk = soubi_kouka_chk(app,app.btl_act_que_tbl[0],KEY_DIR_21);
		if(buf_kouka_chk!=0){
			para_all_up_set(app,app.btl_act_que_tbl[0],buf_kouka_chk,0);
			two_draw_flg=1;
		}
	}
	// The message names kouka_hatudou_soubi, which holds the last matching item from the
	// soubi_kouka_chk calls above, so it must be shown before the effect 202 check below
	// overwrites it.
	if(two_draw_flg!=0){
		item_kouka_msg_set(app,app.kouka_hatudou_soubi,1);
	}

	/* 1ターンだけflip処理を止める */
	app.not_flip_cnt = 2;
	// Effect 202 is a percentage of max HP and SP. For example, max HP 300 and a value of 10
	// request 30, drawn at the next free offset after the stat changes.
	buf_kouka_chk = soubi_kouka_chk(app,app.btl_act_que_tbl[0],202);
	if(buf_kouka_chk!=0){
		dam_draw_req( app , app.btl_act_que_tbl[0] , app.btl_chr_hp_max[(int)app.btl_act_que_tbl[0]]*buf_kouka_chk/100 , 0, 14 , buf_num );
		dam_draw_req( app , app.btl_act_que_tbl[0] , app.btl_chr_sp_max[(int)app.btl_act_que_tbl[0]]*buf_kouka_chk/100 , 1, 14 , buf_num+KEY_DIR_6 );
	}

	btl_chr_icade_reset( app );
}

    /// <summary>
    /// Returns 2 or 9. Skills below 78 give 2 and skills 78 to 155 give 9. Higher skills give 9
    /// when their field 2 is 2 or 4, unless field 9 is 121 or field 12 is -109. Higher skills whose
    /// field 2 is something else give 9 when field 2 is 9 or 11 with field 1 at 0, or when field 9
    /// is 122; any other higher skill gives 2.
    /// </summary>
    private int btl_com_dat_get(gameSystem.GameLib app,int skl_dat)
{
	int com_idx = 2;
	if(skl_dat<78){
		com_idx = 2;
	}else
	if(skl_dat>=78 && skl_dat<156){
		com_idx = 9;
	}else
	if(skill_data_tbl[skl_dat][2]==2 || skill_data_tbl[skl_dat][2]==4 ){
		com_idx = 9;
		if(skill_data_tbl[skl_dat][9] == 121 || skill_data_tbl[skl_dat][12]== -109 || skill_data_tbl[skl_dat][2]==1 /*全体時は通常スキル*/){
			com_idx = 2;
		}
	}else{
		if ( skill_data_tbl[skl_dat][2]==9 || skill_data_tbl[skl_dat][2]==11 ) {
			if(skill_data_tbl[skl_dat][1]==0){
				com_idx=9;
			}
		}
		if(skill_data_tbl[skl_dat][9]==122){
			com_idx=9;
		}
	}
	return com_idx;
}

    /// <summary>
    /// Returns 1, or 0 when the item has bit 2048 in field 2 and either the scenario test on
    /// scr_hensu[317] and scr_flg[142] matches or field 3 is 0, 1 or 2.
    /// </summary>
    private int exp_up_item_use_chk(gameSystem.GameLib app,int item_no)
{
	int ret_val=1;
	
	if((item_effect_no_tbl[item_no][2]&2048)!=0)
	{
		if( app.scr_hensu[317]== 264	|| app.scr_hensu[317]==999	|| app.scr_hensu[317]==999	|| app.scr_hensu[317]==999	|| app.scr_hensu[317]==999 || app.scr_flg[142]==1)
		{
			ret_val=0;
		}else
		if(item_effect_no_tbl[item_no][3]==0){
			ret_val=0;
		}else
		if(item_effect_no_tbl[item_no][3]==1){
			ret_val=0;
		}else
		if(item_effect_no_tbl[item_no][3]==2){
			ret_val=0;
		}
	}
	return ret_val;
}

    /// <summary>
    /// Returns 0 when field 8 or field 9 of the skill equals any id in the list, and 1 otherwise.
    /// </summary>
    private int non_repeat_skill_chk(gameSystem.GameLib app,int skill_no)
{
	int ret_val=1;
	int buf,i;
	short[] skill_id_tbl={
		87,
		35,
		205,
		95,
		63,
		164,
		34,
		102,
		162,
		150,
		159,
		181,
		153,230,142,106,44,273,376};
	buf = 0;

	if(skill_no>=156 && skill_no<156){
		ret_val = 0;
	}else{
		buf = skill_id_tbl.Length;
		for(i=0;i<buf;i++){
			if(skill_data_tbl[skill_no][8]==skill_id_tbl[i] || skill_data_tbl[skill_no][9]==skill_id_tbl[i]){
				ret_val = 0;
				break;
			}
		}
	}
	return ret_val;
}

    /// <summary>
    /// idx -1 checks every party slot, up to player_num_get outside battle or btl_ply_max in
    /// battle; any other idx checks just that slot.
    /// </summary>
    private int soubi_kouka_chk(gameSystem.GameLib app,int idx,int chk_kouka)
{
	int att_add=0, kouka_flg=0, lp1=idx, lp2=idx+1;
	int buf_idx;
	int i,soubi1,soubi2,soubi3,bag1,bag2,bag3,shou1,shou2,shou3;
	int ply = player_num_get(app);

	if(idx==-1){
		lp1 = 0;
		if(!app.battle_flg){
			lp2 = player_num_get(app);
		}else{
			lp2 = app.btl_ply_max;
		}
	}

	for(i=lp1;i<lp2;i++){
		if(app.battle_flg == false && i>= ply || app.battle_flg == true && i >= app.btl_ply_max){
			continue;
		}
		buf_idx = app.scr_hensu[269+i];		/* キャラ番号に変換 */
		if(buf_idx<0){ continue; }

		/* 各防具の定義 */
		soubi1=app.scr_hensu[514+buf_idx]-100;
		soubi2=app.scr_hensu[522+buf_idx]-100;
		soubi3=app.scr_hensu[530+buf_idx]-100;
		bag1= app.scr_hensu[466+buf_idx]-100;
		bag2= app.scr_hensu[594+buf_idx]-100;
		bag3= app.scr_hensu[3192+buf_idx]-100;
		shou1= app.scr_hensu[1219+buf_idx]-100;
		shou2= app.scr_hensu[1227+buf_idx]-100;
		shou3= app.scr_hensu[1235+buf_idx]-100;

		// Slots are checked in the order soubi1, soubi2, bag3, soubi3, bag1, bag2, shou1. Each
		// matches on effect 1 first, then on effect 2, and the last match found sets
		// kouka_hatudou_soubi.
		if(soubi1>=0){
			if(soubi_kouka_tbl[soubi1][0]==chk_kouka){
				att_add+=soubi_kouka_tbl[soubi1][2];
				app.kouka_hatudou_soubi = (short)(soubi1+100);
				kouka_flg=1;
			}else if(soubi_kouka_tbl[soubi1][1]==chk_kouka){
				att_add+=soubi_kouka_tbl[soubi1][3];
				app.kouka_hatudou_soubi = (short)(soubi1+100);
				kouka_flg=1;
			}
		}

		// For effect 172 only the first match counts. kouka_flg is never cleared, so after a hit
		// the remaining slots are skipped, and each later member still has its first slot checked.
		if(chk_kouka==172 && kouka_flg!=0) { continue; }

		if(soubi2>=0){
			if(soubi_kouka_tbl[soubi2][0]==chk_kouka){
				att_add+=soubi_kouka_tbl[soubi2][2];
				app.kouka_hatudou_soubi = (short)(soubi2+100);
				kouka_flg=1;
			}else if(soubi_kouka_tbl[soubi2][1]==chk_kouka){
				att_add+=soubi_kouka_tbl[soubi2][3];
				app.kouka_hatudou_soubi = (short)(soubi2+100);
				kouka_flg=1;
			}
		}

		if(chk_kouka==172 && kouka_flg!=0) { continue; }

		if(bag3>=0){
			if(soubi_kouka_tbl[bag3][0]==chk_kouka){
				att_add+=soubi_kouka_tbl[bag3][2];
				app.kouka_hatudou_soubi = (short)(bag3+100);
				kouka_flg=1;
			}else if(soubi_kouka_tbl[bag3][1]==chk_kouka){
				att_add+=soubi_kouka_tbl[bag3][3];
				app.kouka_hatudou_soubi = (short)(bag3+100);
				kouka_flg=1;
			}
		}

		if(chk_kouka==172 && kouka_flg!=0) { continue; }

		if(soubi3>=0){
			if(soubi_kouka_tbl[soubi3][0]==chk_kouka){
				att_add+=soubi_kouka_tbl[soubi3][2];
				app.kouka_hatudou_soubi = (short)(soubi3+100);
				kouka_flg=1;
			}else if(soubi_kouka_tbl[soubi3][1]==chk_kouka){
				att_add+=soubi_kouka_tbl[soubi3][3];
				app.kouka_hatudou_soubi = (short)(soubi3+100);
				kouka_flg=1;
			}
		}

		if(chk_kouka==172 && kouka_flg!=0) { continue; }

		if(bag1>=0){
			if(soubi_kouka_tbl[bag1][0]==chk_kouka){
				att_add+=soubi_kouka_tbl[bag1][2];
				app.kouka_hatudou_soubi = (short)(bag1+100);
				kouka_flg=1;
			}else if(soubi_kouka_tbl[bag1][1]==chk_kouka){
				att_add+=soubi_kouka_tbl[bag1][3];
				app.kouka_hatudou_soubi = (short)(bag1+100);
				kouka_flg=1;
			}
		}

		if(chk_kouka==172 && kouka_flg!=0) { continue; }

		if(bag2>=0){
			if(soubi_kouka_tbl[bag2][0]==chk_kouka){
				att_add+=soubi_kouka_tbl[bag2][2];
				app.kouka_hatudou_soubi = (short)(bag2+100);
				kouka_flg=1;
			}else if(soubi_kouka_tbl[bag2][1]==chk_kouka){
				att_add+=soubi_kouka_tbl[bag2][3];
				app.kouka_hatudou_soubi = (short)(bag2+100);
				kouka_flg=1;
			}
		}

		if(chk_kouka==172 && kouka_flg!=0) { continue; }

		if(shou1>=0){
			if(soubi_kouka_tbl[shou1][0]==chk_kouka){
				att_add+=soubi_kouka_tbl[shou1][2];
				app.kouka_hatudou_soubi = (short)(shou1+100);
				kouka_flg=1;
			}else if(soubi_kouka_tbl[shou1][1]==chk_kouka){
				att_add+=soubi_kouka_tbl[shou1][3];
				app.kouka_hatudou_soubi = (short)(shou1+100);
				kouka_flg=1;
			}
		}

	}
	// A match whose values sum to 0 still returns 1, so callers can treat any nonzero result as
	// the effect being present. For example, values 5 and 0 return 5, and a lone 0 returns 1.
	if(kouka_flg!=0){
		if(att_add==0){
			att_add=1;
		}
	}
	return att_add;
}


    /// <summary>
    /// Returns 1 when skl_no is in un_learning_skl_list, found by the loop stopping early, and 0
    /// when the loop runs to the end.
    /// </summary>
    private int un_learning_chk(int skl_no)
{

	int i,lp_max,ret_val=1;

	lp_max=un_learning_skl_list.Length;
	for(i=0;i<lp_max;i++){
		if(skl_no==un_learning_skl_list[i]){
			break;
		}
	}

	if(i==lp_max){
		ret_val=0;
	}

	return ret_val;

}

    /// <summary>
    /// Returns 1 if the model number is in hanten_emy_model_tbl; with that table empty, the result
    /// is 0 for every model.
    /// </summary>
    private int hanten_emy_chk(int model_no)
{

	int i,lp_num,ret_val=0;

	lp_num = hanten_emy_model_tbl.Length;
	for(i=0;i<lp_num;i++){
		if(model_no==hanten_emy_model_tbl[i]){
			ret_val=1;
			break;
		}
	}

	return ret_val;
}

    /// <summary>
    /// Adds 1 to the base 156 for each skill 200 to 273 not listed; with the empty list that is 156
    /// + 74 = 230.
    /// </summary>
    private int learning_skill_max_get()
{

	int i,max=156;
	for(i=200;i<274;i++){
		if(un_learning_chk(i)==0){ max+=1; }
	}

	return max;
}

    /// <summary>
    /// Returns 0 whatever idx and num are.
    /// </summary>
    private int hinshi_param_get(gameSystem.GameLib app,int idx,int num)
{
	int val=0;
	return val;
}

    private int living_emy_chk(gameSystem.GameLib app,int emy_no)
{

	int i,val=0;
	// Enemy battle slots run from btl_ply_max to btl_chr_max - 1, and btl_emy_no is indexed from
	// 0, hence the subtraction.
	for(i=app.btl_ply_max;i<app.btl_chr_max;i++){
		if(app.btl_emy_no[i-app.btl_ply_max]==emy_no &&
app.btl_chr_hp_write[i]>0){	/* １体生きてないか見る */
			val=1;
		}
	}
	
	return val;
}

    /// <summary>
    /// Returns {record index, enemy index} as sbytes. When no record is chosen, the outer loop runs
    /// out and the enemy index equals emy_max.
    /// </summary>
    private sbyte[] emy_think_chk(gameSystem.GameLib app,int ply_max,int emy_max,int emy_idx,int act_idx)
{

	int i,j;
	int ret_val = 0,mst_max;
	int ev_no;

	int chk_val=0;
	bool flag=false;

	sbyte[] ret_val2=new sbyte[2];

	for(i=0;i<emy_max;i++){
		if(emy_idx != -1 && i!=emy_idx)	continue;	/* 1体指定かつその他は処理を飛ばす */

		ret_val=0;
		while( (true))
		{	/* 判定するのはあくまで生きてるもののみで！ */
			flag = false;
			// Dead enemies and enemies with flag bit 4, the bit emy_event_chk sets when it starts
			// a skill, are not evaluated.
			if(app.btl_chr_hp[i+ply_max]<=0 || (app.btl_chr_flg[i+ply_max]&4)!=0 )	/* チェック時にHPが0以下なら見ない */
			{	ev_no=-1;	break;
			}

			// Record r starts at 1 + r*6; running past the row, as row 0 with only its leading 0
			// does at once, ends this enemy's scan.
			mst_max = btl_mon_thk_tbl[app.btl_mst_thk[i]].Length;
			if(1+ret_val*6>=mst_max)
			{
				ev_no = -1;
				break;
			}
			ev_no = btl_mon_thk_tbl[app.btl_mst_thk[i]][1+ret_val*6];
			chk_val=btl_mon_thk_tbl[app.btl_mst_thk[i]][1+ret_val*6+1];

			// Records already marked fired keep flag false but still pass through the checks
			// below, so the scan moves on to later records.
			if(app.btl_mon_ev_chk[i][ret_val]==false)
			{
				switch(ev_no)
				{
				// HP at or below a percentage of max, checked even when this enemy is not acting.
				// For example, max HP 200 and a value of 30 trigger at 60 or less.
				case 1:
					if(app.btl_chr_hp[ply_max+i]<= app.btl_chr_hp_max[ply_max+i]*chk_val/100){
						flag=true;
					}

					break;

				case 2:
					if(app.btl_chr_turn[ply_max+i]%chk_val==0 && ply_max+i==act_idx){
						flag=true;
					}

					break;

				case 11:	/* 指定ターン */
					if(app.btl_chr_turn[ply_max+i]==chk_val && ply_max+i==act_idx){
						flag=true;
					}
					break;

				case 9:	/* 自HPが何％以下 */
					if(app.btl_chr_hp[ply_max+i]<=app.btl_chr_hp_max[ply_max+i]*chk_val/100 && ply_max+i==act_idx ){
						flag=true;
					}
					break;

				case 12:
				{
					for(j=0;j<app.btl_chr_max-ply_max;j++){
						if(app.btl_chr_death_turn[j]>=chk_val && ply_max+i==act_idx ){
							flag=true;
						}
					}
					break;
}				case 18:
					if(app.skl_count[ply_max+i]==chk_val && ply_max+i==act_idx ){
						flag=true;
					}
					break;

				case 17:	/* 生存者が指定数に行ったら */
					if(living_chr_get(app,1)<=chk_val && ply_max+i==act_idx ){
						flag=true;
					}
					break;

				case 13:	/* 逃げる者が指定数以上 */
					if(ply_max+i==act_idx){
						int lan_num = 0;
						for(j=0;j<ply_max;j++){
							if(app.btl_chr_hp[j]>0 && (app.btl_chr_flg[j]&8192)!=0){
								lan_num++;
							}
						}
						if(lan_num>=chk_val){
							flag=true;
						}
					}

					break;

				// Value 4 needs btl_ply_death to equal the party size; any other value triggers on
				// any player at 0 HP.
				case 6:	/* プレイヤーが死亡したら */
					if(chk_val==4){
						if(app.btl_ply_death == ply_max){
							flag=true;
						}
					}else{
						for(j=0;j<ply_max;j++){
							if(app.btl_chr_hp[j]<=0){
								flag=true;
								break;
							}
						}
					}
					break;

				case 7:	/* 自分以外の死亡 */
				case 10:	/* 指定キャラ以外の死亡 */
					{
						int num=0,target=ev_no;
						for(j=0;j<ply_max;j++){
							if(app.scr_hensu[269+j]!=chk_val && app.btl_chr_hp[j]<=0){
								num++;
							}
						}
						if(num==(ply_max-1)){
							if(target!=10 || ply_max+i==act_idx){
								flag=true;
							}
						}
					}
					break;

				case 8:
					for(j=0;j<ply_max;j++){
						if(app.scr_hensu[269+j]==chk_val){
							flag=true;
							break;
						}
					}
					break;

				case 16:
					for(j=0;j<app.btl_chr_max-ply_max;j++){
						// Triggers while an enemy with that enemy number is alive and has none of
						// the bits in the 1051648 mask set.
						if(app.btl_emy_no[j]==chk_val && app.btl_chr_hp[j+ply_max]>0 && (app.btl_chr_stat[j+ply_max]&1051648)==0){
							flag=true;
							break;	/* 居たらジャンプ */
						}
					}
					break;

				default:
					break;
				}
			}

			// Only an action field of 101 or more stops the scan on a true condition. For row 1,
			// an enemy acting on its second turn stops at record 0 with action 107.
			if(	flag && btl_mon_thk_tbl[app.btl_mst_thk[i]][1+ret_val*6+2]>=101){
				break;
			}
			// A -1 where the next record would start ends the list after the current record has
			// been checked.
			if(btl_mon_thk_tbl[app.btl_mst_thk[i]][1+(ret_val+1)*6]==-1){
				ev_no=btl_mon_thk_tbl[app.btl_mst_thk[i]][1+(ret_val+1)*6];
				break;
			}
			ret_val++;
		}
		if(ev_no!=-1){ break; }
	}
	ret_val2[0]=(sbyte)ret_val;
	ret_val2[1]=(sbyte)i;
	
	return ret_val2;
}



    /// <summary>
    /// ev_no is an offset into the behaviour row such that ev_no+2 is the action field, ev_no+4 the
    /// parameter and ev_no/6 the record index. For example, with 1 + r*6 for record 1, the offset
    /// is 7, so the action is at 9, the parameter at 11 and the record index is 1.
    /// </summary>
    private void emy_event_chk(gameSystem.GameLib app,int ev_chr,int ev_no,int mode)
{
	int i=0, mst_max;
	bool event_flg=false;

	app.btl_pha = 30;

	mst_max = btl_mon_thk_tbl[app.btl_mst_thk[ev_chr]][ev_no+2];
	switch(mst_max)
	{
		case 102:
		case 109:
		case 111:
			// Message actions start only when no battle animation timer is running and mode is 0,
			// with a 40-frame timer, cut to 15 while escaping.
			if(app.startbtlaniTime==0 && mode==0 ){
				app.btlaniTime=(short)(app.moji_time=30+10);
				app.startbtlaniTime=app.btlaniTime;
				app.speak_tbl_idx = btl_mon_thk_tbl[app.btl_mst_thk[ev_chr]][ev_no+4];
				app.Attack_Target = -1;
				app.btl_moji_flg |= SYS_KEY_BUTTON_MOVE_END;
				app.kaiwa_flg=true;
				if(app.btl_esc_flg){
					btl_msg_set(app , app.speak_tbl_idx , 15); 
					app.btlaniTime=(short)(app.moji_time=15);
				}else{
					btl_msg_set(app , app.speak_tbl_idx , 30+10); 
				}
			}
			break;
		case 107:

			// The skill goes to whoever heads the action queue, with target 0 by default.
			app.btl_chr_skill[(int)app.btl_act_que_tbl[0]] = btl_mon_thk_tbl[app.btl_mst_thk[ev_chr]][ev_no+4];
			app.btl_chr_skill_tag[(int)app.btl_act_que_tbl[0]]=0;
			// Skills whose field 2 is 10 or 11 target the caster. If field 8 is also 25, the
			// target becomes the first enemy-side slot at 0 HP without flag bit 524288.
			if(skill_data_tbl[app.btl_chr_skill[(int)app.btl_act_que_tbl[0]]][2]==11||skill_data_tbl[app.btl_chr_skill[(int)app.btl_act_que_tbl[0]]][2]==10){
				app.btl_chr_skill_tag[(int)app.btl_act_que_tbl[0]]=(sbyte)app.btl_act_que_tbl[0];
				if(skill_data_tbl[app.btl_chr_skill[(int)app.btl_act_que_tbl[0]]][8]==25){
					int buf;
					for(buf=app.btl_ply_max;buf<app.btl_chr_max;buf++){
						if(app.btl_chr_hp[buf]<=0 && (app.btl_chr_flg[buf]&524288)==0){
							app.btl_chr_skill_tag[(int)app.btl_act_que_tbl[0]]=(sbyte)buf;
							break;
						}
					}
				}
			}

			if(skill_data_tbl[app.btl_chr_skill[(int)app.btl_act_que_tbl[0]]][3]==2){
				app.btl_chr_skill_tag[(int)app.btl_act_que_tbl[0]]=(sbyte)app.btl_act_que_tbl[0];
			}

			// In mode 0 the skill is started right away: bit 4 is set, the phase becomes 26 and
			// the record is marked fired here. event_flg then keeps the marking block below from
			// running a second time.
			if(mode==0){
				/* 敵のスキル発動は、スキルとは区分して処理 */
				app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] |= 4;
				app.btlaniTime = 0;
				app.dcounter_end_flg = app.dcounter_chk_flg = false;
				app.btl_pha = 26;
				app.btl_mon_ev_chk[ev_chr][ev_no/6] = true ;
				app.btl_mon_ev_cnt[ev_chr][ev_no/6]++;
				event_flg = true;

				// The combo count is reset when the acting side changes from player to enemy or
				// from enemy to player.
				if((app.btl_act_que_tbl[0]>=app.btl_ply_max && app.act_chr_idx<app.btl_ply_max) || (app.btl_act_que_tbl[0]<app.btl_ply_max && app.act_chr_idx>=app.btl_ply_max) ){
					/* 敵が動いたら今までのコンボ数をリセット */
					app.skl_combo_num= app.skl_combo_draw_num_sub = app.skl_combo_draw_num = 0;
				}

				app.act_chr_idx = app.btl_act_que_tbl[0];
			}
			break;

		case 103:
			app.btl_ranaway_flg = true;
			app.btlaniTime = 0;
			break;
		case 112:	/* 混乱させる*/
			app.btl_chr_flg2[(int)app.btl_act_que_tbl[0]] |= 262144;
			break;

	}

	// When a message timer was just started here, it is nonzero, so marking waits for a later call
	// made after the timer has returned to 0.
	if(app.btlaniTime==0 && event_flg==false)
	{
		app.btl_pha = 29;
		switch(mst_max){
			case 102:
			case 109:
			case 110:
			case 111:
				app.kaiwa_flg=false;
				btl_msg_log_clear( app );
				// For message actions the record is marked for every enemy that shares ev_chr's
				// enemy number, so a group of the same monster speaks only once.
				for(i=0;i<app.btl_emy_max;i++){
					if( app.btl_emy_no[ev_chr]==app.btl_emy_no[i] ){
						/* ｲﾍﾞﾝﾄﾌﾗｸﾞと塊ﾌﾗｸﾞを見る */
						app.btl_mon_ev_chk[i][ev_no/6]=true;
						app.btl_mon_ev_cnt[i][ev_no/6]++;
					}
				}
				break;
			default:
				app.btl_mon_ev_chk[ev_chr][ev_no/6] = true ;
				app.btl_mon_ev_cnt[ev_chr][ev_no/6]++;
				break;
		}
	}
}


}
