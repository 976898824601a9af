using UnityEngine;
using UnityEngine.SceneManagement;

#if UNITY_EDITOR
using UnityEditor;
#endif

public partial
class gameSystem {
	int last_quality;


	bool char_atr_chk(GameLib app, int num,int muki,int chk){

		bool result = false;

		sbyte count = app.gchr_mtk_cnt[chk];

		if(count == 0 && app.gchr_act_cnt[num] == 0){
		//高さv
			if(
				app.gchr_height[num][(app.gchr_muki[num] & 3)] !=
				app.gchr_height[chk][(app.gchr_muki[chk] & 3)]){		
				return(false);
			}
			//操作キャラのコントロールチェック
			if(muki == 9999){
				return(true);
			}
			if(chr_wid_range_chk(app , num,chk,muki,8) != 0){
				return(true);
			}
		}
		return(result);
	}

	int char_atr_chk2(GameLib app, int num,int tarDis){
		int i;
		i = app.eveChrCnt-1;
		for(;i >= 0;i--){
			if(app.gchr_char_type[i] != 1 || i == num || i == app.ply_act_num || i == app.ply_sub_num){
				continue;
			}
			
			//高さv
			if(
				app.gchr_height[i][(app.gchr_muki[i] & 3)] ==
				app.gchr_height[num][(app.gchr_muki[num] & 3)] &&
				(
					chk_scr_area(app,i,app.gchr_x[i],app.gchr_y[i],0,0) &&
					gchr_chk_life(app,i) &&
					(app.gchr_flg[i] & KEY_DIR_18) == 0 &&
					chr_wid_range_chk(app , num,i,127,tarDis) != 0)
			){					
				break;
			}
		}
		return(i);
	}

	void run_scr_work_clr(GameLib app){
		app.spd_mul = 0;
		app.gchr_main_sub_flg = 0;
	
		if(app.scr_move_flg > 0){
			app.scr_move_flg--;
		}

		if(app.move_add_lock > 0){
			app.move_add_lock--;
		}

		for(int i = 0;i < app.map_size_x; i++){
			for(int j = 0;j < app.map_size_y; j++){
				if((app.map_data[i][j] & 0x2000) != 0 && app.map_atr_cnt[i][j] == 0){
					app.map_data[i][j] &= ~0x2000;
				}		
				app.map_atr_cnt[i][j] = 0;
			}
		}

		app.map_top_obj_wind_flg = 0;

		ship_btn_ctrl_init(app);

	}

	int talk_dir_chk(GameLib app,int chr_id, int ply_id){

		int xx,yy,axx,ayy;

		
		int result = -1;

		if((app.gchr_flg[chr_id] & 0x0080) == 0){	
			if(app.gchr_image_num[chr_id] >= 2	&&  app.gchr_image_num[chr_id] <= KEY_DIR_28){//マップキャラ
					if(app.gchr_atr_size_x[chr_id] == 60 && app.gchr_atr_size_y[chr_id] == 60){
						xx = axx = app.gchr_x[chr_id] - app.gchr_x[ply_id]  ;
						yy = ayy = app.gchr_y[chr_id] - app.gchr_y[ply_id]  ;
						if(axx < 0){
							axx *= -1;					
						}
						if(ayy < 0){
							ayy *= -1;					
						}

						if(axx > ayy){
							yy = 0;
						}else{
							xx = 0;
						}

						if(xx > 0){
							result = 2;
						}else if(xx < 0){
							result = 0;
						}else if(yy > 0){
							result = 1;
						}else if(yy < 0){
							result = 3;
						}
					}else{
						result = app.gchr_muki[chr_id];
					}
			}		
		}
		return(result);
	}

	int muki_spd_x_get(GameLib app,int muki,int spd){
		int result = 0;
		//dir 0　右
		switch(muki){
			case 0:		result = spd;				break;
			case 2:		result = -spd;				break;
			case 4:		result = (spd * 49152)/65536;	break;
			case 5:		result = -((spd * 49152)/65536);	break;
			case 6:		result = -((spd * 49152)/65536);	break;
			case 7:		result = (spd * 49152)/65536;	break;
		}
		return(result);
	}

	int muki_spd_y_get(GameLib app,int muki,int spd){
		int result = 0;
		//dir 0　右
		switch(muki){
			case 3:		result = spd;				break;
			case 1:		result = -spd;				break;
			case 6:		result = (spd * 49152)/65536;	break;
			case 4:		result = -((spd * 49152)/65536);	break;
			case 5:		result = -((spd * 49152)/65536);	break;
			case 7:		result = (spd * 49152)/65536;	break;
		}
		return(result);
	}

	//スイッチオンオフキャラかどうか
	int swt_on_off_chr_chk(GameLib app,int talk_id,int bk_talk_id){
		int result = 0;
		if(talk_id != -1 && bk_talk_id != -1){
			if(
				(app.gchr_image_num[talk_id] == 57					&& 
				 app.gchr_image_num[bk_talk_id] == 58)				|| 
				 (
				 app.gchr_image_num[talk_id] == 58					&&
				 app.gchr_image_num[bk_talk_id] == 57)
				){
				if(app.gchr_x[talk_id] == app.gchr_x[bk_talk_id]	&& 
				   app.gchr_y[talk_id] == app.gchr_y[bk_talk_id]){
					result = 1;
				}
			}
		}
		return(result);
	}

	//履歴ボタンを押したか
	bool hp_history_btn_chk(int mode){
		bool result = false;

		if(mode == 0){
			result = Input_GetButtonDown(Input_GBtn.RETURN);	//人
		}else if(mode == 1){
			result = Input_GetButtonDown(Input_GBtn.X);			//エリア
		}else if(mode == 2){
			result = Input_GetButtonDown(Input_GBtn.CROSS);		//アイテム
		}

		return(result);
	}

	void set_game_quality(GameLib app,int mode = 0){

		switch(gameLibWork.sys_save[142]){
			case 0:app.scr_hensu[5996] = 1;app.scr_hensu[5997] = 1;	break;
			case 1:app.scr_hensu[5996] = 2;app.scr_hensu[5997] = 1;	break;
			case 2:app.scr_hensu[5996] = 0;app.scr_hensu[5997] = 1;	break;
		}


		string tes = string.Empty;

		string[] nm = QualitySettings.names;

		switch(app.scr_hensu[5996]){
			case 0:tes = "Fast";				break;
			case 1:tes = "Simple";			break;
			case 2:tes = "Good";				break;				
		}

		if(mode == 0){

			for(int i = 0;i < nm.Length; i++){
				if(nm[i] == tes){
					try{
						QualitySettings.SetQualityLevel(i, true);
					}
					catch (System.Exception) {
						UnityEngine.Debug.LogError("## SetQualityLevelError="+app.scr_hensu[5996]);
					}
				}
			}
			
			last_quality = -1;
		}
		if(app.scr_hensu[5996] == 0){
			app.d_light.shadows = UnityEngine.LightShadows.None;
		}else{
			app.d_light.shadows = UnityEngine.LightShadows.Soft;
		}

		if(last_quality != gameLibWork.sys_save[142]){
			GSYS.set_fps(-2,0,1);
			last_quality = gameLibWork.sys_save[142];
		}
	}

	static int game_fps = 30;

	// Asks Unity for fps frames a second; -2 asks again for the rate set last (30 at first), as
	// a quality change may have reset it. vsync and mode are not used.
	public static void set_fps(int fps, int vsync, int mode){
		if(fps != -2){
			game_fps = fps;
		}
		Application.targetFrameRate = game_fps;
	}

}
