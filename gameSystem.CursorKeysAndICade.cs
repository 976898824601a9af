using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Xml.Serialization;
using UnityEngine.Audio;
#if UNITY_EDITOR
using UnityEditor;
#endif


public partial class gameSystem
{
	public static int sys_key_wait;
	private int menu_ok_wait;
	private int sys_key_clr_time;
	private int sys_key_flg;
	private int sys_key_req_num, sys_key_req_tag;
	private int tag_typ_flg;
	private int real_ana_key, real_ana_key_old, real_ana_key_trg;
	private long old_gpad_key, new_gpad_key, reset_gpad_key;
	private int trb_button_ret, map_trb_button_ret;
	private int not_game_pad_time;
	private int sys_menu_csr_select, sys_menu_csr_select_idx;
	private int sys_menu_csr_add_x, sys_menu_csr_add_y;
	private int sys_menu_csr_add_x_old, sys_menu_csr_add_y_old;
	private int sys_move_key_timer;
	private int zoom_up_flg, zoom_down_flg, zoom_up_down_flg_old;
	private int st_select_key;
	// joy bits of the iCade buttons by icade_joy_data_idx: 0-3 the stick up, right, down, left (the masks of
	// dim_key_move_ctrl), 4-10 actions 0-6 of sys_save[102-108]: confirm, back (-2), menu (-3) and the
	// shortcut keys 20-23; actions 3-6 read the column of their request type (icade_joy_act - 1), the
	// others column 0; both columns alike
	private long[][] icade_joy_tbl = new long[][]{
		new long[]{ 1L, 1L }, new long[]{ 64L, 64L }, new long[]{ 8L, 8L }, new long[]{ 128L, 128L },
		new long[]{ _KEY_DIR_SELECT, _KEY_DIR_SELECT }, new long[]{ -2L, -2L }, new long[]{ -3L, -3L },
		new long[]{ _KEY_DIR_20, _KEY_DIR_20 }, new long[]{ _KEY_DIR_21, _KEY_DIR_21 }, new long[]{ _KEY_DIR_22, _KEY_DIR_22 }, new long[]{ _KEY_DIR_23, _KEY_DIR_23 },
	};
	// iCade buttons 0-11 held down: none until an iCade key event sets one
	private bool[] icade_button_selected = new bool[KEY_DIR_SC_UP];
	private int chk_real_ana_key, chk_real_ana_key_old, chk_real_ana_key_trg;
	private long global_joy, global_trg;
	private int battle_auto_wait, battle_auto_trg, battle_semi_auto_trg, battle_waza_trg, battle_auto_cancel;
	private bool code_escape_on, code_menu_on, l_code_escape_on;
	private int ios_save_scut_flg, ios_btag_scut_flg;
	private int dim_key_flg;
	private int check_dim_key_csr_x, check_dim_key_csr_y, check_dim_key_csr_num, check_dim_key_csr_num_chg_wait;
	private int check_key_dim_x, check_key_dim_y, check_key_dim_x_max, check_key_dim_y_max;
	private int check_key_dim_min_idx, check_key_dim_min_x, check_key_dim_min_y, check_key_dim_sx, check_key_dim_sy;
	// [column 0-9][row]: at most one row per registered button.
	private int[][] check_key_dim_tbl = System.Array.ConvertAll(new int[10][], row => new int[KEY_ALL_WORK_IDX]);
	private long icade_joy_mem;
	private int icade_btn_num, icade_btn_num_trg, icade_btn_on_cnt;
	private int icade_opt_chg_btn, icade_opt_chg_num;
	private int icade_page_over, icade_page_over_x, icade_page_over_y;
	private int icade_cur_loop_typ, icade_cur_snd_ok, icade_not_flip_flg;
	private sbyte[] icade_joy_act = new sbyte[KEY_DIR_SC_UP], icade_joy_act_chk = new sbyte[KEY_DIR_SC_UP], icade_joy_data_idx = new sbyte[KEY_DIR_SC_UP];

	void dim_key_move_ctrl(){
		int		i;
		long	scut_joy;
		long	key_trg = 0;
		long	key_patch_flag;
		long	key_y;
		long	key_dir = 0;
		int mute_replay = 0;

		if( menu_ok_wait > 0 ){
			menu_ok_wait--;
		}

		if( sys_key_clr_time > 0 ){
			sys_key_clr_time--;
		}

		l_code_escape_on = false;
		bool	l_kid_connect_window_on = false;
		code_escape_on = false;
		code_menu_on = false;
		int l_Key_On_Sta = 0;
		int map_trb_on = 0;

		GameLib	game = gameLibWork;
		real_ana_key_old = real_ana_key;
		real_ana_key = 0;
		key_patch_flag = dim_key_flg;
		trb_button_ret = 0;
		map_trb_button_ret = 0;
		icade_opt_chg_btn = -1;
		icade_page_over = 0;
		icade_joy_mem = 0;

		int ana_key_on = 0;
		if( game.kakin_save_flg != 0 ){
			mute_replay = 1;
		}
		float	ana_x = 0, ana_y = 0;
		int		ana_x_int, ana_y_int;
		int		ana_key_check_x;
		int		ana_key_check_y;
		ana_x_int = ana_key_check_x = 0;
		ana_y_int = ana_key_check_y = 0;
		ana_x = ana_y = 0.0f;
		if( mute_replay == 0 && ana_x == 0 && ana_y == 0 ){
			ana_x = get_ana_key_x() * 1000;
			ana_y = get_ana_key_y() * 1000;
			if( not_game_pad_time > 0 ){
				ana_x = 0;
				ana_y = 0;
			}
			ana_x_int = ana_key_check_x = (int)ana_x;
			ana_y_int = ana_key_check_y = (int)ana_y;
			if( ana_key_check_x < 0 ){
				ana_key_check_x *= -1;
			}
			if( ana_key_check_y < 0 ){
				ana_key_check_y *= -1;
			}
			if( ana_key_check_x < 100 && ana_key_check_y < 100 ){
				ana_x = ana_y = 0.0f;
			}
		}
		if( ana_x != 0 || ana_y != 0 ){
			if( ana_key_check_x >= 100 || ana_key_check_y >= 100 ){
				ana_key_on = 1;
				int	add_deg;
				add_deg = search_deg4096( 100, 100, ( ana_x_int + 1000 ) / 10, ( ana_y_int + 1000 ) / 10, 0 );
				add_deg = 4096 - add_deg;
				add_deg += SYS_KEY_BUTTON_OFF;
				int eag_span = 417;
				int	down_span = 607;
				while( add_deg < 0 ){
					add_deg += 4096;
				}
				while( add_deg >= 4096 ){
					add_deg -= 4096;
				}

				if( add_deg < down_span ){		//down
					real_ana_key |= 64;
				}else if( add_deg < down_span + eag_span ){	//srdn
					real_ana_key |= 72;
				}else if( add_deg < down_span + eag_span + down_span ){	//right
					real_ana_key |= 8;
				}else if( add_deg < down_span + eag_span + down_span + eag_span ){	//srup
					real_ana_key |= 136;
				}else if( add_deg < down_span + eag_span + down_span + eag_span + down_span ){	//up
					real_ana_key |= 128;
				}else if( add_deg < down_span + eag_span + down_span + eag_span + down_span + eag_span ){	//srup
					real_ana_key |= 129;
				}else if( add_deg < down_span + eag_span + down_span + eag_span + down_span + eag_span + down_span ){	//left
					real_ana_key |= 1;
				}else{
					real_ana_key |= 65;
				}
			}
		}
		if( ana_key_on == 0 ){
			if( Input_GetButton( 0 ) || Input_GetButtonDown( 0 ) ){
				real_ana_key |= 1;
			}
			if( Input_GetButton( 1 ) || Input_GetButtonDown( 1 ) ){
				real_ana_key |= 8;
			}
			if( Input_GetButton( 2 ) || Input_GetButtonDown( 2 ) ){
				real_ana_key |= 64;
			}
			if( Input_GetButton( 3 ) || Input_GetButtonDown( 3 ) ){
				real_ana_key |= 128;
			}

			if(Input_GetButton(4)){
				l_Key_On_Sta = 1;
			}
		}

		real_ana_key_trg = real_ana_key & ~ real_ana_key_old;
		chk_real_ana_key_trg = real_ana_key_trg;
		chk_real_ana_key = real_ana_key;
		chk_real_ana_key_old = real_ana_key_old;

		if(battle_auto_wait > 0){
			battle_auto_wait--;
		}
		
		if(battle_auto_trg > 0){
			battle_auto_trg--;
		}

		if(battle_semi_auto_trg > 0){
			battle_semi_auto_trg--;
		}
		
		if(battle_waza_trg > 0){
			battle_waza_trg--;
		}

		if(battle_auto_cancel > 0){
			battle_auto_cancel--;
		}
		if( ( tag_typ_flg & 4096 ) != 0 && sys_key_flg == 1 && icade_btn_num >= 4 ){
			i = check_key_dim_tbl[ check_dim_key_csr_x ][ check_dim_key_csr_y ];
			if( i != -1 ){
				if( (int)sys_button_key[ i, KEY_DIR_SC_DN ] == KEY_DIR_SC_UP ){
					icade_opt_chg_num = (int)sys_button_key[ i, KEY_DIR_SC_UP ];
					icade_opt_chg_btn = icade_btn_num;
					sys_key_flg = 0;
				}
			}
		}
		
		/////////////////////////////////
		//操作切り替え
		/////////////////////////////////
		if( sys_menu_csr_select == 1 ){
			sys_key_clr_time = 2;
			sys_key_flg = 0;
			sys_menu_csr_select = 2;
			if( key_patch_flag != 0 ){
				i = check_key_dim_tbl[ check_dim_key_csr_x ][ check_dim_key_csr_y ];
				if( i != -1 ){
					sys_menu_csr_select_idx = i;
					sys_key_chk( (int)sys_button_key[ i, 0 ], (int)sys_button_key[ i, 1 ], 1 );
				}
			}else{
				scut_joy = icade_joy_data_get( icade_btn_num );
				if( icade_btn_on_cnt > 0 ){
					gameLibWork.joyTrg |= scut_joy;
					gameLibWork.joyNowTrg |= scut_joy;
				}
				icade_joy_mem |= scut_joy;
			}
			sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
		}else if( sys_menu_csr_select < 0 ){
			sys_key_flg = 0;
			sys_menu_csr_select = 0;
			if( key_patch_flag != 0 ){
				sys_key_chk( (int)sys_button_key[ sys_menu_csr_select_idx, 0 ], (int)sys_button_key[ sys_menu_csr_select_idx, 1 ], 2 );
			}
			sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
		}

		reset_gpad_key = 0;
		old_gpad_key = new_gpad_key;

		ios_save_scut_flg = 0;
		ios_btag_scut_flg = 0;
		
		global_joy = key_y = key_dir;
		key_y &= ~201L;
		global_trg = key_trg = ( old_gpad_key & key_dir ^ ~ 0 ) & key_dir;
		reset_gpad_key = old_gpad_key & ( key_y ^ ~ 0 ) ^ ~ 0;
		new_gpad_key = key_y;

		if( ( key_dir & _KEY_DIR_SELECT ) == 0 ){
			if( l_kid_connect_window_on || l_code_escape_on || key_trg != 0 || sys_key_flg == 1 ){

				sys_move_key_timer = 0;

				if( sys_key_flg == 1 ){
					sys_key_flg = 2;
				}

				scut_joy = icade_joy_data_get( icade_btn_num ) | key_trg;

				if( ( tag_typ_flg & 8192 ) != 0 ){	//右禁止
					scut_joy &= ~64L;
				}
				if( ( tag_typ_flg & 16384 ) != 0 ){	//左禁止
					scut_joy &= ~128L;
				}
				if( ( tag_typ_flg & 32768 ) != 0 ){	//下禁止
					scut_joy &= ~8L;
				}
				if( ( tag_typ_flg & 65536 ) != 0 ){	//上禁止
					scut_joy &= ~1L;
				}

				gameLibWork.joyTrg |= scut_joy;
				gameLibWork.joyAddTrg |= scut_joy;
				gameLibWork.joyNowTrg |= scut_joy;

				icade_joy_mem |= scut_joy;

				btntrg_tag_typ_set();

				if( menu_ok_wait > 0 ){
					l_code_escape_on = code_escape_on = false;
					l_kid_connect_window_on = code_menu_on = false;
				}

				if( l_code_escape_on  || code_escape_on ){
					menu_ok_wait = 2;
					onKeyEventBack( 1 );
				}

				if( l_kid_connect_window_on || code_menu_on ){
					menu_ok_wait = 2;
					onKeyEventMenu();
				}
			}
		}
		scut_joy = icade_joy_data_get( KEY_DIR_SC_UP );
		scut_joy |= dim_key_tag_dir_btn_get( 1920 );
		scut_joy |= key_y;
		scut_joy &= reset_gpad_key;

		if( trb_button_ret != 0 || map_trb_on != 0 || zoom_up_down_flg_old != 0 ){
			scut_joy &= ~64L;
			scut_joy &= ~128L;
			scut_joy &= ~8L;
			scut_joy &= ~1L;
			reset_gpad_key |= DEF_KEY_MOVE;
		}


		if( zoom_up_down_flg_old > 0 ){
			zoom_up_down_flg_old--;
		}
		if( map_trb_on != 0 ){
			zoom_up_down_flg_old = 2;
		}else if( trb_button_ret != 0 && zoom_up_down_flg_old == 0){
			zoom_up_down_flg_old = 1;
		}

		if( ( tag_typ_flg & 8192 ) != 0 ){	//右禁止
			scut_joy &= ~64L;
		}
		if( ( tag_typ_flg & 16384 ) != 0 ){	//左禁止
			scut_joy &= ~128L;
		}
		if( ( tag_typ_flg & 32768 ) != 0 ){	//下禁止
			scut_joy &= ~8L;
		}
		if( ( tag_typ_flg & 65536 ) != 0 ){	//上禁止
			scut_joy &= ~1L;
		}
		
		gameLibWork.joy &= reset_gpad_key;
		gameLibWork.joyAdd &= reset_gpad_key;

		gameLibWork.joy |= scut_joy;
		gameLibWork.joyAdd |= scut_joy;
		icade_joy_mem |= scut_joy;
		if( sys_key_flg != 0 ){

			if( sys_move_key_timer == 0 || sys_move_key_timer >= 8 ){
				if( sys_move_key_timer >= 8 ){
					sys_move_key_timer = 4;
					sys_menu_csr_add_x = sys_menu_csr_add_x_old;
					sys_menu_csr_add_y = sys_menu_csr_add_y_old;
					btntrg_tag_typ_set();
				}else{
					sys_menu_csr_add_x_old = sys_menu_csr_add_x;
					sys_menu_csr_add_y_old = sys_menu_csr_add_y;
				}
				
				dim_key_csr_move( sys_menu_csr_add_x, sys_menu_csr_add_y );
				sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
			}
		}

		/////////////////////////////////
		//マウスを離したシーンの処理
		/////////////////////////////////
		if( sys_key_flg == 3 ){
			sys_key_flg = 0;
		}

		if( sys_key_flg == 0 && sys_key_wait > 0 ){
			sys_key_wait--;
		}

		/////////////////////////////////
		sys_move_key_timer++;

		dim_key_flg = 0;
		tag_typ_flg = 0;

		icade_cur_snd_ok = 1;
		icade_cur_loop_typ = 0;
		icase_joy_act_clr();

		if( icade_joy_mem != 0 ){			//アプリのオペレーションを使っていたら
			icade_btn_on_cnt = 99999;
		}else if( icade_btn_on_cnt > 0 && icade_btn_on_cnt != 99999  ){
			icade_btn_on_cnt--;
		}

		if( zoom_down_flg != 0 || zoom_up_flg != 0 ){
			global_trg &= ~201L;
			global_joy &= ~201L;

			global_trg &= ~201L;
			gameLibWork.joy &= ~201L;
			gameLibWork.joyAdd &= ~201L;
			gameLibWork.joyTrg &= ~201L;
			gameLibWork.joyAddTrg &= ~201L;
			icade_joy_mem &= ~201L;
		}

		game.joyCntPad = 0;
		game.joyPad = 0;
		if( game.joyCntPadCnt > 0 ){
			game.joyCntPadCnt--;
		}
		if( l_Key_On_Sta != 0 ){
			if( game.joyCntPadCnt == 0 ){
				game.joyCntPad = _KEY_DIR_SELECT;
				game.joyCntPadCnt = 10;
			}else if( game.joyCntPadCnt < 5 ){
				game.joyCntPadCnt += 5;
				game.joyCntPad = _KEY_DIR_SELECT;
			}
			game.joyPad = _KEY_DIR_SELECT;
		}
		st_select_key = 0;
	}

	void btntrg_tag_typ_set(){
		long key_mask;
		int move_dir;

		GameLib	game = gameLibWork;

		move_dir = -1;
		if( sys_menu_csr_add_x < 0 ){
			move_dir = 3;
		}else if( sys_menu_csr_add_x > 0 ){
			move_dir = 1;
		}else if( sys_menu_csr_add_y < 0 ){
			move_dir = 0;
		}else if( sys_menu_csr_add_y > 0 ){
			move_dir = 2;
		}

		if( ( tag_typ_flg & 2048 ) != 0 ){
			if( move_dir == 3 || move_dir == 1 || move_dir == 0 || move_dir == 2 ){
				icade_btn_num_trg = move_dir;
			}	
		}

		if( ( tag_typ_flg & 128 ) != 0 && move_dir == 0 ){
			key_mask = dim_key_tag_dir_btn_get( 128 );
			gameLibWork.joyTrg |= key_mask;
			gameLibWork.joyAddTrg |= key_mask;
			gameLibWork.joyNowTrg |= key_mask;
			icade_joy_mem |= key_mask;
		}else if( ( tag_typ_flg & SYS_KEY_BUTTON_OFF ) != 0 && move_dir == 2){
			key_mask = dim_key_tag_dir_btn_get( SYS_KEY_BUTTON_OFF );
			gameLibWork.joyTrg |= key_mask;
			gameLibWork.joyAddTrg |= key_mask;
			gameLibWork.joyNowTrg |= key_mask;
			icade_joy_mem |= key_mask;
		}

		if( ( tag_typ_flg & SYS_KEY_BUTTON_MOVE_END ) != 0 && move_dir == 3){
			key_mask = dim_key_tag_dir_btn_get( SYS_KEY_BUTTON_MOVE_END );
			gameLibWork.joyTrg |= key_mask;
			gameLibWork.joyAddTrg |= key_mask;
			gameLibWork.joyNowTrg |= key_mask;
			icade_joy_mem |= key_mask;
		}else if( ( tag_typ_flg & SYS_KEY_BUTTON_ON ) != 0 && move_dir == 1){
			key_mask = dim_key_tag_dir_btn_get( SYS_KEY_BUTTON_ON );
			gameLibWork.joyTrg |= key_mask;
			gameLibWork.joyAddTrg |= key_mask;
			gameLibWork.joyNowTrg |= key_mask;
			icade_joy_mem |= key_mask;
		}
	}

		void dim_key_csr_move( int addx, int addy ){
			int csr_x, csr_y, move_x, move_y;
			int snd_ok;
			long scut_joy;

			GameLib	game = gameLibWork;

			if( check_key_dim_y > 0 ){
				if( addx != 0 || addy != 0 ){
					csr_x = check_dim_key_csr_x;
					csr_y = check_dim_key_csr_y;
					check_dim_key_csr_x += addx;
					check_dim_key_csr_y += addy;

					while( check_dim_key_csr_y < 0 ){
						check_dim_key_csr_y += check_key_dim_y;
					}
					while( check_dim_key_csr_y >= check_key_dim_y ){
						check_dim_key_csr_y = 0;
					}

					while( check_dim_key_csr_x < 0 ){
						check_dim_key_csr_x += 10;
					}

					move_x = move_y = 0;

					while( check_dim_key_csr_x >= 0 && check_dim_key_csr_y >= 0 && check_key_dim_tbl[ check_dim_key_csr_x ][ check_dim_key_csr_y ] == -1 ){	//表示位置じゃない
						if( addx > 0 ){
							check_dim_key_csr_x = 0;
							move_x = 1;
						}else if( addx < 0 || icade_cur_loop_typ == 0 ){
							check_dim_key_csr_x--;
							move_x = -1;
						}

						if( icade_cur_loop_typ == 1 ){
							if( addy > 0 ){
								check_dim_key_csr_y = 0;
								move_y = 1;
							}else if( addy < 0 ){
								check_dim_key_csr_y--;
								move_y = -1;
							}
						}
					}

					if( check_dim_key_csr_x < 0 ){
						check_dim_key_csr_x = 0;
					}
					if( check_dim_key_csr_y < 0 ){
						check_dim_key_csr_y = 0;
					}


					snd_ok = icade_cur_snd_ok;
					if( move_x != 0 || move_y != 0 ){


						scut_joy = 0;
						if( move_x > 0 && ( tag_typ_flg & 8192 ) != 0 ){	//右禁止
							scut_joy |= 64;
						}else if( move_x < 0 && ( tag_typ_flg & 16384 ) != 0 ){	//左禁止
							scut_joy |= 128;
						}
						if( move_y > 0 && ( tag_typ_flg & 32768 ) != 0 ){	//下禁止
							scut_joy |= 8;
						}else if( move_y < 0 && ( tag_typ_flg & 65536 ) != 0 ){	//上禁止
							scut_joy |= 1;
						}
						if( scut_joy != 0 ){
							gameLibWork.joyTrg |= scut_joy;
							gameLibWork.joyAddTrg |= scut_joy;
							gameLibWork.joyNowTrg |= scut_joy;

							icade_joy_mem |= scut_joy;

							icade_page_over = 1;
							icade_page_over_x = check_dim_key_csr_x;
							icade_page_over_y = check_dim_key_csr_y;
							snd_ok = 0;
						}

					}

					if( csr_x != check_dim_key_csr_x || csr_y != check_dim_key_csr_y ){
						if( dim_key_flg != 0 ){
							icade_csr_move_num_set( check_dim_key_csr_x,  check_dim_key_csr_y, snd_ok );
						}
					}
				}
			}
		}

	void dim_key_work_init(){
		// The pad cursor over the touch buttons starts idle.
		dim_key_flg = 0;
		tag_typ_flg = 0;
		sys_key_flg = 0;
		sys_key_wait = 0;
		sys_move_key_timer = 0;
		sys_menu_csr_select = 0;
		sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
		sys_menu_csr_add_x_old = sys_menu_csr_add_y_old = 0;
	}

	void check_dim_key_init(){
		check_key_dim_min_idx = -1;
		check_key_dim_x = check_key_dim_y = 0;
		check_key_dim_x_max = check_key_dim_y_max = 0;
		for( int x = 0; x < check_key_dim_tbl.Length; x++ ){
			for( int y = 0; y < check_key_dim_tbl[ x ].Length; y++ ){
				check_key_dim_tbl[ x ][ y ] = -1;
			}
		}
	}

	void check_dim_key_csr_init(){
		check_dim_key_csr_x = check_dim_key_csr_y = 0;
		check_dim_key_csr_num = -1;
		check_dim_key_csr_num_chg_wait = 0;
	}

	void check_dem_key_csr_pos_set( int num, int wait ){
		// check_dim_key_get puts the cursor on the button numbered num once wait frames have
		// passed; -1 waits until buttons are laid out.
		check_dim_key_csr_num = num;
		check_dim_key_csr_num_chg_wait = wait;
	}

	void check_dim_key_get(){
		int x, y;
		int num, check_num;
		int dim_end;

			dim_end = 0;

			check_key_dim_min_idx = -1;
			check_key_dim_x = check_key_dim_y = 0;
			check_key_dim_x_max = check_key_dim_y_max = 0;

			while( dim_end == 0 ){
				check_num = chk_dim_near_idx( check_key_dim_min_idx );
				if( check_key_dim_min_idx == -1 && check_num != -1 ){
					check_key_dim_sx = 0;
					check_key_dim_sy = 0;
					check_key_dim_min_idx = check_num;
				}else if( check_num != -1 ){
					x = (int)sys_button_key[ check_num, 0 ] / 4;
					y = (int)sys_button_key[ check_num, 1 ] / 4;

					if( y > check_key_dim_min_y ){
						for( int i = check_key_dim_x; i < 10; i++ ){
							check_key_dim_tbl[ i ][ check_key_dim_y ] = -1;
						}
						check_key_dim_y++;
						check_key_dim_y_max = check_key_dim_y;
						if( check_key_dim_x_max < check_key_dim_x ){
							check_key_dim_x_max = check_key_dim_x;
						}
						check_key_dim_x = 0;
					}

					check_key_dim_min_idx = check_num;
				}else{
					dim_end = 1;
				}

				if( dim_end == 0 && check_key_dim_min_idx != -1 ){

					check_key_dim_tbl[ check_key_dim_x ][ check_key_dim_y ] = check_key_dim_min_idx;

					check_key_dim_min_x = (int)sys_button_key[ check_key_dim_min_idx, 0 ] / 4;
					check_key_dim_min_y = (int)sys_button_key[ check_key_dim_min_idx, 1 ] / 4;

					check_key_dim_x++;
				}

			}

			if( check_key_dim_x > 0 ){
				for( int i = check_key_dim_x; i < 10; i++ ){
					check_key_dim_tbl[ i ][ check_key_dim_y ] = -1;
				}
				check_key_dim_y++;
				check_key_dim_y_max = check_key_dim_y;
				if( check_key_dim_x_max < check_key_dim_x ){
					check_key_dim_x_max = check_key_dim_x;
				}
			}

			if( check_dim_key_csr_num != -1 ){
				if( check_dim_key_csr_num_chg_wait < 0 ){
					if( check_key_dim_x_max > 0 && check_key_dim_y_max > 0 ){
						check_dim_key_csr_num_chg_wait = 0;
					}
				}
				if( check_dim_key_csr_num_chg_wait == 0 ){
					if( check_key_dim_x_max > 0 && check_key_dim_y_max > 0 ){
						int	move_x, move_y;
						int	key_find;

						key_find = move_x = move_y = 0;
						for( y = 0; y < check_key_dim_y_max; y++ ){
							for( x = 0; x < check_key_dim_x_max; x++ ){
								check_key_dim_min_idx = check_key_dim_tbl[ x ][ y ];
								if( check_key_dim_min_idx != -1 ){
									num = (int)sys_button_key[ check_key_dim_min_idx, KEY_DIR_SC_UP ];
									if( num == check_dim_key_csr_num ){
										move_x = x;
										move_y = y;
										key_find = 1;
										break;
									}
								}
							}
							if( key_find != 0 ){
								break;
							}
						}
						check_dim_key_csr_x = move_x;
						check_dim_key_csr_y = move_y;
					}else{
						check_dim_key_csr_x = check_dim_key_csr_y = 0;
					}
					check_dim_key_csr_num = -1;
				}else if( check_dim_key_csr_num_chg_wait > 0 ){
					check_dim_key_csr_num_chg_wait--;
				}	
			}
		}

	int chk_dim_near_idx( int idx ){
		int csr_x, csr_y;

		int i;
		int move_val, min_val;

			min_val = 9999999;
			csr_x = csr_y = 0;
			i = -1;

			if( idx != -1 ){
				csr_x = (int)sys_button_key[ idx, 0 ] / 4;
				csr_y = (int)sys_button_key[ idx, 1 ] / 4;
				idx = csr_y * SYS_KEY_BUTTON_MOVE_END + csr_x;
			}
			for( int i1 = 0; i1 < KEY_ALL_WORK_IDX; i1++ ){

				if( sys_button_key[ i1, KEY_DIR_SC_UP ] != -1 ){
					int type = (int)sys_button_key[ i1, 11 ];

					if( ( type >= 14 && type <= 44 ) || type == 10 ){
						csr_x = (int)sys_button_key[ i1, 0 ] / 4;
						csr_y = (int)sys_button_key[ i1, 1 ] / 4;
						move_val = csr_y * SYS_KEY_BUTTON_MOVE_END + csr_x;

						if( move_val < min_val && move_val > idx ){
							min_val = move_val;
							i = i1;
						}
					}



				}

			}



			return i;
		}
		void sys_key_resize(){

			int i = 0;
			while( i < KEY_ALL_WORK_IDX ){
				int num = (int)sys_button_key[ i, KEY_DIR_SC_UP ];
				if( num != -1 ){
					sys_button_key[ i, 0 ] = sys_button_key[ i, 4 ];
					sys_button_key[ i, 1 ] = sys_button_key[ i, 5 ];
					sys_button_key[ i, 2 ] = sys_button_key[ i, 6 ];
					sys_button_key[ i, 3 ] = sys_button_key[ i, 7 ];
				}
				i++;
			}

			for( int count = 0; count < KEY_DIR_1; count++ ){
				i = 0;
				while( i < KEY_ALL_WORK_IDX ){
					int num = (int)sys_button_key[ i, KEY_DIR_SC_UP ];
					if( num != -1 ){
						for( int j = 0; j < 4; j++ ){
							int check_x = (int)sys_button_key[ i, 0 ];
							int check_y = (int)sys_button_key[ i, 1 ];
							int check_w = (int)sys_button_key[ i, 0 ] + (int)sys_button_key[ i, 2 ];
							int check_h = (int)sys_button_key[ i, 1 ] + (int)sys_button_key[ i, 3 ];
							bool check_flg = false;
							switch( j ){
							case 0:
								check_x--;
								break;
							case 1:
								check_y--;
								break;
							case 2:
								check_w++;
								break;
							case 3:
								check_h++;
								break;
							}

							for( int count2 = 0; count2 < KEY_ALL_WORK_IDX; count2++ ){
								int key_chk_num = (int)sys_button_key[ count2, KEY_DIR_SC_UP ];
								if( key_chk_num != -1 && i != count2 ){
									int key_chk_type = (int)sys_button_key[ count2, KEY_DIR_SC_DN ];
									if( key_chk_type != 5 ){
										int chk_x = (int)sys_button_key[ count2, 0 ];
										int chk_y = (int)sys_button_key[ count2, 1 ];
										int chk_w = (int)sys_button_key[ count2, 0 ] + (int)sys_button_key[ count2, 2 ];
										int chk_h = (int)sys_button_key[ count2, 1 ] + (int)sys_button_key[ count2, 3 ];

										if( check_x < chk_w && check_w > chk_x && check_y < chk_h && check_h > chk_y ){
											check_flg = true;
											break;
										}
									}
								}
							}
							if( check_flg == false ){
								sys_button_key[ i, 0 ] = check_x;
								sys_button_key[ i, 1 ] = check_y;
								sys_button_key[ i, 2 ] = check_w - check_x;
								sys_button_key[ i, 3 ] = check_h - check_y;
							}

						}

					}
					i++;
				}
			}
		}

		void sys_key_chk( int x, int y, int action ){
			int i;
			int hit_flg = 0;
			GameLib	game = gameLibWork;

			if( action == 1 || action == 3 || action == 2 ){
			}else{
				return;
			}

			sys_key_resize();

			for( i = 0; i < KEY_ALL_WORK_IDX; i++ ){
				int idx_num = (int)sys_button_key[ i, KEY_DIR_SC_UP ];
				if( idx_num != -1 && x >= sys_button_key[ i, 0 ] && x < sys_button_key[ i, 0 ] + sys_button_key[ i, 2 ] && y >= sys_button_key[ i, 1 ] && y < sys_button_key[ i, 1 ] + sys_button_key[ i, 3 ] ){
					if( action == 1 || action == 3 ){
						int snd_lock = 0;
						int idx_type = (int)sys_button_key[ i, KEY_DIR_SC_DN ];
						if( idx_type == 1 ){
							game.selNum = shared_data._selNum = idx_num;
							snd_lock = 1;
						}
						snd_lock = 1;
						if( hit_flg > 0 && sys_button_key[ i, KEY_DIR_SC_DN ] == 5 ){
							break;
						}
						if( snd_lock != 0 && icade_not_flip_flg == 0 ){
							long idx_joy = 1L << (int)sys_button_key[i,11];
							if( icade_btn_on_cnt > 0 ){
								gameLibWork.joy |= idx_joy;
								gameLibWork.joyAdd |= idx_joy;
								if( action == 1 ){
									gameLibWork.joyTrg |= idx_joy;
									gameLibWork.joyAddTrg |= idx_joy;
									gameLibWork.joyNowTrg |= idx_joy;
									shared_data.menu_select_flg = 1;
								}
								hit_flg++;
							}
							icade_joy_mem |= idx_joy;
						}
					}
				}
			}
		}

		void sys_key_time_chk(){
			for( int i = 0; i < KEY_ALL_WORK_IDX; i++ ){
				int num = (int)sys_button_key[ i, KEY_DIR_SC_UP ];
				if( num != -1 ){
					sys_button_key[ i, 14 ]--;
					if( sys_button_key[ i, 14 ] <= 0 ){
						sys_button_key[ i, KEY_DIR_SC_UP ] = -1;
					}
				}

			}
		}

		void sys_key_req_num_tag( int num, int tag ){
		
			switch( tag ){
			case ( 1 ):
				dim_key_flg = 1;
				break;
			}
			if( tag != 0 ){
				tag_typ_flg |= 1 << tag;
			}
			sys_key_req_num = num;
			sys_key_req_tag = tag;
		}

		void icade_btn_data_init(){
			int i;
			GameLib	game = gameLibWork;

			short[] scut_joy_sel_type_work = new short[]{
					9
					,11
					,4
					,8
					,10
					,7
					,5
					, -1
			};
			for( i = 0; scut_joy_sel_type_work[ i ] != -1; i++ ){
				gameLibWork.sys_save[ 102 + i ] = (sbyte)scut_joy_sel_type_work[ i ];
			}
		}

		bool icade_btn_data_init_chk(){
			bool flg = false;
			if( gameLibWork.sys_save[ 102 ] == 0 ){
				flg = true;
			}else{
				for( int i = 102; i <= 108; i++ ){
					if( gameLibWork.sys_save[ i ] == 0 ){
						flg = true;
						break;
					}
				}
			}

			return flg;
		}

		void icade_key_ctrl(){
			check_dim_key_get();
			dim_key_move_ctrl();
		}


		void icase_joy_act_clr(){
			for( int i = 0; i < KEY_DIR_SC_UP; i++ ){
				icade_joy_act[ i ] = 0;
			}
		}

		void xplay_btn_act_req( int keyCode, int type ){
			int pseudo_button_no = icade_key_code_tbl_idx_get( keyCode );

			if( pseudo_button_no != -1 ){
				int btn_no = icade_key_code_idx_get( pseudo_button_no );

				icase_joy_act_req_set( btn_no, type );
			}
		}

		void icase_joy_act_req( int idx, int type ){

			if( idx >= 102 && idx <= 108 ){
				int btn_no = gameLibWork.sys_save[ idx ];

				icase_joy_act_req_set( btn_no, type );
			}
		}

		void icase_joy_act_req_set( int idx, int type ){

			if( idx >= 4 && idx < KEY_DIR_SC_UP ){
				if( icade_joy_act_chk[ idx ] != 0 ){
					icade_joy_act[ idx ] = (sbyte)( type + 1 );
				}
			}
		}

		long icase_joy_act_chk( int idx ){
			int button_n;
			long ret_act = 0;

			button_n = icade_joy_data_idx[ idx ];
			if( icade_joy_act_chk[ idx ] != 0 ){
				int btn_chk = icade_joy_act[ idx ];
				if( btn_chk > 0 ){
					ret_act = icade_joy_tbl[ button_n ][ btn_chk-1 ];
				}
			}else{
				ret_act = icade_joy_tbl[ button_n ][ 0 ];
			}

			return ret_act;
		}


		void icade_joy_data_work_set(){
			int i, i2;
			int w_trg;

			GameLib	game = gameLibWork;

			sbyte[] def_type_tbl = new sbyte[]{
				0
				,0
				,0
				,1
				,1
				,1
				,1
			};
			icade_joy_data_idx[ 0 ] = 0;
			icade_joy_data_idx[ 1 ] = 1;
			icade_joy_data_idx[ 2 ] = 2;
			icade_joy_data_idx[ 3 ] = 3;
			icade_joy_act_chk[ 0 ] = 0;
			icade_joy_act_chk[ 1 ] = 0;
			icade_joy_act_chk[ 2 ] = 0;
			icade_joy_act_chk[ 3 ] = 0;

			for( i = 4; i < KEY_DIR_SC_UP; i++ ){
				w_trg = -1;
				for( i2 = 102; i2 <= 108; i2++ ){
					if( gameLibWork.sys_save[ i2 ] == i ){
						w_trg = i2;
						break;
					}
				}
		if( w_trg != -1 ){
			w_trg -= 102;
			icade_joy_data_idx[i] = (sbyte)( 4 + w_trg );
			icade_joy_act_chk[ i ] = def_type_tbl[w_trg];
		}
			}

			icase_joy_act_clr();
		}

		long icade_joy_data_get( int btnNum ){

			long retjoy = 0;

			code_escape_on = code_menu_on = false;
			if( btnNum < 0 || icade_not_flip_flg != 0 ){
				return 0;
			}
			
			int act_bit;
			if( btnNum >= KEY_DIR_SC_UP ){
				act_bit = 0xfff;
			}else{
				act_bit = 1 << btnNum;
			}
			for( int i = 0; i < KEY_DIR_SC_UP; i++ ){
				if( ( act_bit & ( 1 << i ) ) != 0 ){
					if( icade_button_selected[ i ] == true ){
						long keyret = icase_joy_act_chk( i );
						if( keyret == -2 ){
							code_escape_on = true;
						}else if ( keyret == -3 ){
							code_menu_on = true;
						}else if( keyret != 0 ){
							retjoy |= keyret;
						}
					}
				}
			}

			return retjoy;
		}

		int sys_button_key_idx_get( int typ, int dat ){
			int index = -1;
			for( int i = 0; i < KEY_ALL_WORK_IDX; i++ ){
				if( sys_button_key[ i, KEY_DIR_SC_UP ] != -1  ){
					if( sys_button_key[ i, typ ] == dat ){
						index = i;
						break;
					}
				}
			}
			return index;
		}

		long dim_key_tag_joy_get( int tag ){	//タグからボタンをもってくる
			long ret = 0;
			if( tag != 0 ){
				int idx = sys_button_key_idx_get( KEY_DIR_SC_DN, tag );
				if( idx != -1 ){
					int joy_idx = (int)sys_button_key[ idx, 11 ];
					if( joy_idx != 0 ){
						ret = 1L << joy_idx;
					}
				}
			}
			return ret;
		}

		long dim_key_tag_dir_btn_get( int tagFlg ){
			long joyflg = 0;
			int t;
			t = 0;
			if( ( tagFlg & 128 ) != 0 && icade_button_selected[ 0 ] == true ){
				t = 7;
			}else if( ( tagFlg & SYS_KEY_BUTTON_OFF ) != 0 && icade_button_selected[ 2 ] == true ){
				t = 9;
			}
				joyflg |= dim_key_tag_joy_get( t );
				t = 0;
			if( ( tagFlg & SYS_KEY_BUTTON_MOVE_END ) != 0 && icade_button_selected[ 3 ] == true ){
				t = 10;
			}else if( ( tagFlg & SYS_KEY_BUTTON_ON ) != 0 && icade_button_selected[ 1 ] == true ){
				t = 8;
			}
				joyflg |= dim_key_tag_joy_get( t );

			return joyflg;
		}

		int icade_pos_num_get( int x, int y ){
			int pos, num;
			GameLib	game = gameLibWork;
			pos = check_key_dim_tbl[ x ][ y ];
			num = -1;
			if( pos != -1 ){
				num = (int)sys_button_key[ pos,KEY_DIR_SC_UP ];
			}
			return num;
		}
		void icade_csr_move_num_set( int x, int y, int snd ){
			int pos;

			GameLib	game = gameLibWork;

			pos = icade_pos_num_get( x, y );

			if( pos >= 0 ){
				game.selNum = shared_data._selNum = pos;
				if( snd != 0 ){
					snd_req_sub( game, KEY_DIR_10, 1 );
				}
			}
		}

		void icade_init(){
			icade_btn_num = -1;
			for( int i = 0; i < KEY_DIR_SC_UP; i++ ){
				icade_button_selected[ i ] = false;
			}
			icade_joy_data_work_set();
		}

		int icade_key_code_tbl_idx_get( int keyCode ){
			// The keys Input_GetButton reads, in its numbering; -1 for any other key.
			KeyCode[] tbl = new KeyCode[]{
				KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.LeftArrow,
				KeyCode.A, KeyCode.B, KeyCode.Z, KeyCode.Y, KeyCode.R, KeyCode.L, KeyCode.P, KeyCode.M, KeyCode.H
			};
			for( int i = 0; i < tbl.Length; i++ ){
				if( (int)tbl[ i ] == keyCode ){
					return i;
				}
			}
			return -1;
		}

		int icade_key_code_idx_get( int pseudo_button_no ){
			// Input_GetButton's up, down, right, left (0 to 3) are the pad's up, right, down, left;
			// the buttons from 4 keep their numbers.
			if( pseudo_button_no == 1 ){
				return 2;
			}
			if( pseudo_button_no == 2 ){
				return 1;
			}
			return pseudo_button_no;
		}

		void icade_key_event_chk(){
			int btn;
			bool on;
			// Keys and pad buttons become the pad buttons that dim_key_move_ctrl reads: a new press
			// is this frame's button (sys_key_flg 1) and moves the cursor, and letting it go ends it
			// (sys_key_flg 3). A button giving select also presses the button under the cursor.
			for( int no = 0; no < KEY_DIR_SC_UP; no++ ){
				btn = icade_key_code_idx_get( no );
				on = Input_GetButton( no );
				if( on && icade_button_selected[ btn ] == false ){
					icade_button_selected[ btn ] = true;
					icade_btn_num = btn;
					sys_key_flg = 1;
					sys_menu_csr_add_x = ( btn == 1 ) ? 1 : ( ( btn == 3 ) ? -1 : 0 );
					sys_menu_csr_add_y = ( btn == 2 ) ? 1 : ( ( btn == 0 ) ? -1 : 0 );
					if( ( icade_joy_data_get( btn ) & _KEY_DIR_SELECT ) != 0 ){
						sys_menu_csr_select = 1;
					}
				}else if( on == false && icade_button_selected[ btn ] == true ){
					icade_button_selected[ btn ] = false;
					if( btn == icade_btn_num ){
						sys_key_flg = 3;
						if( sys_menu_csr_select == 2 ){
							sys_menu_csr_select = -1;
						}
					}
				}
			}
		}

		bool icade_move_key_on(){
			// A pad direction is held.
			return icade_button_selected[ 0 ] || icade_button_selected[ 1 ] || icade_button_selected[ 2 ] || icade_button_selected[ 3 ];
		}

		void icade_key_csr_init(){
			check_dim_key_csr_init();
			sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
		}

		int icade_key_csr_get( int idx ){
			// While the pad is in use, the choice is the button under the pad cursor.
			if( icade_btn_on_cnt > 0 && check_key_dim_y_max > 0 ){
				int num = icade_pos_num_get( check_dim_key_csr_x, check_dim_key_csr_y );
				if( num >= 0 ){
					return num;
				}
			}
			return idx;
		}

		void icade_key_csr_set( int idx ){
			check_dem_key_csr_pos_set( idx, -1 );
		}

		void icade_opt_chk( sbyte[] idx_cnt, sbyte[] syssave_idx, sbyte[] typ_tbl ){
			int j, col;
			// A pad button pressed with the cursor on a button row (type 1) becomes that row's
			// button, and the setting is saved at once.
			if( icade_opt_chg_btn < 0 ){
				return;
			}
			col = 0;
			for( j = 0; j < typ_tbl.Length && col + idx_cnt[ j ] <= icade_opt_chg_num; j++ ){
				col += idx_cnt[ j ];
			}
			if( j < typ_tbl.Length && typ_tbl[ j ] == 1 ){
				gameLibWork.sys_save[ syssave_idx[ j ] ] = (sbyte)icade_opt_chg_btn;
				icade_joy_data_work_set();
				data_idx_save( gameLibWork, gameLibWork.sys_save, 0, 0, SYS_KEY_BUTTON_ON );
				snd_req_sub( gameLibWork, KEY_DIR_11, 1 );
			}
			icade_opt_chg_btn = -1;
		}

		int icade_col_par_get(){
			return icade_col_par_get_sub( 0, gameLibWork.sysTim );
		}

		int icade_col_par_get_sub( int type, int tim ){
			// The pad cursor's highlight in percent, pulsing 50 to 100 and back over 32 frames of
			// tim; every type pulses alike.
			int t = tim & 31;
			if( t > 16 ){
				t = 32 - t;
			}
			return 50 + t * 50 / 16;
		}

		int icade_fnt_col_get(){
			// Yellow, the colour of a selected entry, pulsing with the highlight.
			int c = 255 * icade_col_par_get() / 100;
			return ( c << 16 ) | ( c << 8 );
		}
}
