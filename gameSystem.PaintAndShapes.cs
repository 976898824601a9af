/*
 * Sets up the game state once, drives each frame's drawing, and supplies the 2D primitives the
 * frame code uses: lines, rectangles, circles, rounded rectangles, gradients and button windows.
 * appCanvas resets GameLib fields, seeds the random generator, fills sys_save defaults, clears
 * image load states, finds the scene lights and sets _init_flg, which paint checks before it hands
 * a frame to paint_sub. paint also runs the quit countdown, suspend/resume timing, end-of-game
 * frames, pause recovery and the error screen, then masks the screen border. The *Half wrappers
 * turn shared_data.alpha_mode 0, 1 or any other value into flg 1, 2 or 3 for the matching *Poly
 * routine.
 */
using System;

using Project3D;
using UnityEngine;

public partial class gameSystem
{
	private float movie_loop_cnt;
	private int otoiawase_wait;
	private int otoiawase_key_wait;
	private string pack_name;
	private string app_date_ver;
	private int app_date_ver_num;
	/// <summary>
	/// While nonzero, paint adds one to it each frame and calls Application.Quit once it passes 10.
	/// </summary>
	public static int application_quit_flg;
	public static int ev_suspend_resume_flg, ev_suspend_resume_scr_wait;
	/// <summary>
	/// appCanvas sets this true, then false when story_buy_chk returns true.
	/// </summary>
	private bool kakin_taiken_flg;
	private int back_draw_cnt;
	private int ios_flg;
	//移動場所情報
	//レイヤ単位でのズーム率
	//画像テーブル用データタイプ

	/*****************************************************************/
	/* */
	/* 初期化 */
	/* */
	/*****************************************************************/
	public void appCanvas(GameLib app)
	{
		efe_wait_init();
		// 20180329 アプリ内日付＆VerNo取得
		app_date_ver = "2018/03/29 19:56";
		// These four Replace calls strip the separators and every "20" substring so that only
		// digits should remain. Int32.Parse throws FormatException if anything else is left.
		// Dividing by 10000 then drops the last four digits, so 12345678 becomes 1234.
		app_date_ver = app_date_ver.Replace("/", string.Empty);
		app_date_ver = app_date_ver.Replace("20", string.Empty);
		app_date_ver = app_date_ver.Replace(" ", string.Empty);
		app_date_ver = app_date_ver.Replace(":", string.Empty);
		app_date_ver_num = Int32.Parse(app_date_ver) / 10000;
		app.init_flg = 0;
		//メモリの初期化
		app_mem_init( app );
		gctrl_mem_init( app );
		app.offWidth = app._offwidth;
		app.offHeight = app._offheight;
		//ソフトウェアキー
		app.sftKeyChg = -1;
		app.sftKeyNum = 0;
		_setSoftLabel( app , 0 , "" );
		app.sftKeyChg2 = -1;
		app.sftKeyNum2 = 0;
		_setSoftLabel( app , 1 , "" );
		//パッド入力の初期化
		app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyPad = 0;
		app.key_stat = 0;
		//乱数の初期化
		app.srnd_num = 13;
		app.srnd_x[0] = 123456789L;
		app.srnd_y[0] = 362436069L;
		app.srnd_z[0] = 521288629L;
		app.srnd_w[0] = 88675123L;
		app.srnd_push_idx = 0;
		set_seed( app , 1 , (int)System.DateTime.Now.Millisecond + 1 );
		//ゲーム進行状態の初期化
		app.sysTim = 0;
		app.gamPha = 0;
		app.gamMod = 0;
		app.errNum = 0;
		app.datIni = 0;
		//フォント
		app.fonty = 0;
		app.fontHeight = KEY_DIR_1;
		app.get_res_mode = 0;
		app.get_res_mode_idx = 0;
		setHutiColor( app , 0 );
		setFont( 0 , 24 );
		//スクリーンサイズ
		app.scrn_width = app.width;
		app.scrn_height = app.height;
		app.trans_mode = 0;
		app.nearest_mode = 0;
		app.color_kye_mode = 1;
		app.sync_time = 90;
		app.cut_cancel_flg = 0;
		for( int i = 0 ; i < 80 ; i++ )
			app.img_type_tbl[ i ] = (sbyte)0;
		app.intFlg = app._intEve = false;
		// システム値の初期化
		for ( int i = 0; i < SYS_KEY_BUTTON_ON; i++ ) app.sys_save[ i ] = 0;
		app.sys_save[ 2 ] = KEY_DIR_ANA_ALL;
		app.sys_save[ KEY_DIR_12 ] = KEY_DIR_ANA_ALL;
		app.sys_save[ KEY_DIR_13 ] = 0;
		app.sys_save[ 4 ] = 0;
		app.sys_save[ 3 ] = 1;
		app.sys_save[ 6 ] = 2;
		app.sys_save[ KEY_DIR_5 ] = 0;
		app.sys_save[ KEY_DIR_6 ] = 0;
		app.sys_save[ KEY_DIR_7 ] = 1;
		app.sys_save[ KEY_DIR_8 ] = 1;
		app.sys_save[ KEY_DIR_9 ] = 0;
		app.sys_save[ KEY_DIR_10 ] = 0;
		app.sys_save[ KEY_DIR_11 ] = 1;
		app.sys_save[ KEY_DIR_15 ] = 1;
		app.sys_save[ KEY_DIR_30 ] = 100;
		app.sys_save[ 157 ] = 0;
		app.sys_save[KEY_DIR_MENU] = 1;
		app.sys_save[KEY_DIR_23] = 1;
		app.sys_save[KEY_DIR_ANA_ALL4] = 0;
		app.sys_save[KEY_SENSOR_INIT] = 2;
		app.sys_save[KEY_DIR_ALL] = 1;
		app.sys_save[KEY_DIR_MAX] = 1;
		app.sys_save[ 61 ] = 1;
		app.sys_save[ 65 ] = 1;
		app.sys_save[ USER_KEY_BUTTON_MAX ] = 1;
		app.sys_save[88] = 0;
		app.sys_save[KEY_DIR_14] = 3;

		// These lines read the slot-1 values that set_seed has just written, so they must stay
		// after it. Each is given width 4, and the offsets step by 4, placing the four values back
		// to back from 110 through 125.
		bdat_set( app , app.sys_save , 110 , (int)app.srnd_x[1] , 4 );
		bdat_set( app , app.sys_save , 114 , (int)app.srnd_y[1] , 4 );
		bdat_set( app , app.sys_save , 118 , (int)app.srnd_z[1] , 4 );
		bdat_set( app , app.sys_save , 122 , (int)app.srnd_w[1] , 4 );

		app.sys_save[ 130 ] = 0;
		app.sys_save[ 131 ] = 1;
		app.sys_save[ 132 ] = 1;
		app.sys_save[ 137 ] = 0;
		app.sys_save[ 138 ] = 1;
		app.sys_save[ 139 ] = 2;
		app.sys_save[ 72 ] = 1;
		icade_btn_data_init();
		//初期化完了フラグ
		app._init_flg = 1;
		app.item_chk_cnt = 1;
        app.map_reload_flg = 0;
        app.draw_tex_scale = 100;
		app.enco_chk_flg = 0;

        app.keep_data_chk_start = 0;
        app.gage_disp_flg = 0;
		app.map_op_del_flg = false;

		app.gamPhaMem = 0;

		app.draw_req_alpha = 100;
		kakin_point_henkou = false;


		//画像のロード状態リセット
		for ( int i = 0; i < SYS_KEY_BUTTON_ON; i++ )
		{
			shared_data.all_img[ i ] = -1;
			img_load_type[ i ] = (sbyte)0;
		}


		font_init();

		app.shadow_use_flg = false;

		// GameObject.Find returns null when no active object has that name, and GetComponent would
		// then throw. Both lights must therefore be active in the scene at this point. The
		// spotlight is switched off only after its Light has been taken.
		app.light_obj = GameObject.Find("Directional light");
		app.d_light = app.light_obj.GetComponent<Light>();
		app.slight_obj = GameObject.Find("EVSpotlight");
		app.s_light = app.slight_obj.GetComponent<Light>();
		app.slight_obj.SetActive(false);

		app.map_loop_worp_flg = false;


		//戦闘後のイベント再開Pha保存用
		app.efe_end_next_pha = 0;

		// Copies the first 7 names from chr_name_tbl.
		for ( int i = 0; i < 7; i++ )
			app.ply_name_tbl[i] = chr_name_tbl[i];

		movie_loop_cnt = 0.0f;

		back_draw_cnt = 0;
		menu_stat_img_set_flg = 0;

		// DayOfWeek runs from Sunday = 0 to Saturday = 6.
		app.boot_day_type = (sbyte)(int)System.DateTime.Now.DayOfWeek;
		app.btl_admob_cnt = 0;

		emy_pos_init(app);

		// The path and the package name are read between the plugin's init and end calls.
		Binding.exe_plugin_init();
		mem_path = Application.persistentDataPath + "/";
		sdcard_path = null;
		pack_name = Binding.package_name;
		Binding.exe_plugin_end();

		g2d_init(screen_width, screen_height);


		ios_flg = 0;


		otoiawase_wait = 0;
		otoiawase_key_wait = 0;

		//お知らせウィンドウ初期化
		news_window_init();

		//アナリティクス初期化
		analytics_init();

		init_eve_field_map_tbl(app);

		initKakinShop(app, 0);

		//セーブダイアログ表示
		initNotifySaveNow(app);

		initThanksDialog(app);

		initImgCtrl();

		initLockJoy();

		version_data_init();

		// FieldManager.Init runs only when asset bundle resources are present.
		if(GSYS.assetBundleResources != null)
		{
			FieldManager.Init();
		}

		initLockFadeOut();

		kakin_taiken_flg = true;

		if (story_buy_chk())
		{
			kakin_taiken_flg = false;
		}

	}

	/*****************************************************************/
	/* */
	/* 描画 */
	/* */
	/*****************************************************************/
	public void paint(GameLib app)
	{
		// アプリ終了処理
		if (application_quit_flg != 0)
		{
			// Keys are reset on every countdown frame. A flag set to 1 becomes 11 on the tenth
			// frame, and that frame quits. Until then the rest of paint runs as usual.
			application_quit_flg = application_quit_flg + 1;
			// キーの状態リセット
			sys_key_init(-1, -1);
			if (application_quit_flg > 10)
			{
				Application.Quit();
				return;
			}
		}

		if (GSYS.ev_suspend_resume_flg != 0 && GSYS.ev_suspend_resume_scr_wait > 0)
		{
			GSYS.ev_suspend_resume_scr_wait--;
		}

		// サスペンド～レジュームの間に経過した時間をゲーム開始時刻に足す
		if (app.startGameTime != 0 && app.suspendTime != 0)
		{
			// The start time moves forward by the span spent suspended, so elapsed game time
			// leaves that span out. For example, start 1000, suspend at 5000 and resume at 8000
			// give a new start of 4000. A negative span counts as 0. A sum that overflows keeps
			// the old start, and if that is negative too, the current time is used.
			long temp = currentTimeMillis();
			temp = temp - app.suspendTime;
			if (temp < 0) temp = 0;
			temp = temp + app.startGameTime;
			if (temp < 0) temp = app.startGameTime;
			if (temp < 0) temp = currentTimeMillis();
			app.startGameTime = temp;
			app.suspendTime = 0;
			key_buf_clear();

			// キーの状態リセット
			app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyNowTrg = app.joyPad = 0;
		}

		// Once ending has begun, every frame draws only the black fill, the minimap step and the
		// end dialog, then returns before normal drawing. The g2d request layer depends on whether
		// a battle camera resource exists.
		if (app.game_end_flg > 1)
		{
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);             //背景描画
			FieldManager.MiniMapCtrl(0);
			req_flush(1);
			if (app.btl_cam_obj_res == null)
			{
				g2d_req_init(layer_zoom[cam_layer], -1);
			}
			else
			{
				g2d_req_init(layer_zoom[cam_layer], cam_layer + KEY_DIR_2 + 1);
			}

			draw_end_dialog(app);

			return;
		}

		// This branch handles the first frame after a pause. It asks for a map redraw, holds input
		// for 5 frames, and returns without running the phase. A pending title return is moved to
		// state 2. With no dialog, gauge or title return, it paints a black frame.
		if (shared_data.err_code == 0 && app.Pause_flg != 0)
		{
			app.map_rewrite_flg = 1;
			app.joy_wait = 5;
			app.Pause_flg = 0;
			if (app.gamPha == 10)
			{
				app.pause_bgm_flg = 1;
			}
			vib_time_set(app, 99);
			if (app.ret_title != 0 || app.draw_gage_flg != 0 || app.dialogFlg != 0)
			{
				if (app.ret_title != 0) app.ret_title = 2;

				return;

			}

			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			return;
		}

		//初期化完了以前はスルー
		if (shared_data.err_code == 0 && app._init_flg == 0) return;

		if (shared_data.err_code == 0)
		{                             // 描画
			int alpha_chg_flg = app.dialogFlg;

			// A phase frame runs when a dialog is open or no gauge is shown. Otherwise only the
			// gauge is drawn. paint_sub_flg is set around the call, so a nested paint cannot start
			// paint_sub again.
			if (app.dialogFlg != 0 || app.draw_gage_flg == 0)
			{
				if (app.paint_sub_flg == 0)
				{
					app.paint_sub_flg = 1;

					black_draw_chk_flg = 0;
					//スリープ制御用カウント>>>
					if (never_sleep > 0)
					{
						// never_sleep counts frames down, and on reaching 0 it hands the sleep
						// timeout back to the system setting.
						never_sleep--;
						if (never_sleep == 0)
						{
							Screen.sleepTimeout = SleepTimeout.SystemSetting;
						}
					}
					//<<<

                    kakin_point_add_ctrl(app);

                    paint_sub( app );
					app.paint_sub_flg = 0;
					black_draw_chk( app );
				}
			}
			//ゲージの描画
			else{ draw_gage(app , app.draw_gage_len);}
		}
		//致命的なエラー発生時
		else
		{
			// A nonzero err_code replaces the whole phase frame with the error screen.
			app.not_flip_cnt = 0;
			_paint_err( app );
		}


		// State 1 gets one black frame and then becomes 2, so the next frames take the early end
		// branch above. On phase 13 with scr_hensu[299] set, the camera pose is saved and the
		// field objects are hidden. On phase 34, the battle camera component is disabled instead.
		if (app.game_end_flg == 1)
		{
			fillRectRGB(0, 0, 960, 640, int.MinValue, 0, 1);
			app.game_end_flg = 2;

			if (app.gamPha == 13 && app.scr_hensu[299] > 0)
			{
				app.bk_camera_pos = FieldManager.GetCameraPosition();
				app.bk_camera_rot = FieldManager.GetCameraRotation();
				FieldManager.CameraSetPosFlg(false, 0);
				obj_set_active(app, false);
			}
			else if (app.gamPha == 34)
			{
				btl_camera_compo_active(app, false);
			}
		}
		
		// Clipping is turned off so the four black bars can be drawn just outside the 960x640
		// area, widened by screen_ofx and screen_ofy, and then turned back on. With offsets of 0,
		// the bars cover y -10..0, y 640..650, x -10..1 and x 960..970.
		clip_enable_flg = false;
		//描画クリッピング
		__setColor( app , 0 );
		_fillRect( -screen_ofx - 10 , -screen_ofy - 10 , screen_width + 20 , 10 );
		_fillRect( -screen_ofx - 10 , 640 + screen_ofy , screen_width + 20 , 10 );
		_fillRect( -screen_ofx - 10 , -screen_ofy , 11 , screen_height );
		_fillRect( 960 + screen_ofx , -screen_ofy , 10 , screen_height );
		clip_enable_flg = true;
	}

	// The frame of the current phase: the queued system dialog and an open dialog first (closed
	// by this frame's press; the boot goes on under its download gauge's), then the share prompt
	// (which takes the frame's input), then the handler of app.gamPha. A phase whose handler no
	// file holds yet draws nothing.
	private void paint_sub(GameLib app)
	{
		sys_dialog_ctrl(app);
		// The trigger is copied before drawDialog, so an open dialog reacts to this frame's press.
		dialog_trg = app.joyTrg;
		if (drawDialog(app) != 0 && app.draw_gage_flg == 0) return;
		if (twitter_req_stat != 0) twitter_ctrl(app);

		switch (app.gamPha)
		{
		case 0: pha_boot(app); break;
		case 5: pha_tit_ini(app); break;
		case 6: pha_tit_ent(app); break;
		case 7: pha_tit(app); break;
		case 8: draw_title(app); GatyaTicketPhase(app); break;
		case 9: pha_tit_eula(app); break;
		case 14: pha_help(app); break;
		case KEY_DIR_3: pha_opt(app); break;
		case KEY_DIR_4: pha_opt_icade(app); break;
		case KEY_DIR_6: pha_load_ini(app); break;
		case KEY_DIR_7: pha_load(app); break;
		case 11:
		// Phase 11 and KEY_DIR_SC_UP share the map load handler.
		case KEY_DIR_SC_UP: pha_map_load(app); break;
		// The script phase steps the script before painting it on the same frame.
		case KEY_DIR_SC_DN: run_scr(app); paint_scr(app); break;
		case 32: pha_btl_ini(app); break;
		case KEY_DIR_MOVE: pha_btl_retry_ini(app); break;
		case KEY_DIR_19: pha_btl_ini_map(app); break;
		case KEY_DIR_ANA_ALL3: pha_btl_ini_map2(app); break;
		case 75: pha_btl_fbx_load(app); break;
		case KEY_DIR_20: pha_btl(app); break;
		case KEY_DIR_ASTER: btl_end_set(app); break;
		case KEY_DIR_25: pha_name_input(app); break;
		case 57: pha_new_game(app); break;
		case KEY_DIR_27: pha_world(app); break;
		case 80: pha_kakin(app); break;
		}
	}

	/*****************************************************************/
	/* */
	/* SYSTEM内部ルーチン */
	/* */
	/*****************************************************************/
	void drawTex_cut(GameLib app, int tex_idx, int x, int y, int alpha_flg,
	int center_flg, int clip_flg, int[] cut_tbl)
	{
		// A negative tex_idx is rejected before it indexes texture_load_flg. cut_tbl holds x, y, w
		// and h. Centering subtracts half of w and h, so w = 64 moves x left by 32.
		if (tex_idx >= 0 && app.texture_load_flg[tex_idx])
		{
			if (center_flg != 0)
			{
				x = x - (cut_tbl[2] / 2);
				y = y - (cut_tbl[3] / 2);
			}

			drawTex_base(app, tex_idx, x, y, 0, alpha_flg, cut_tbl[0], cut_tbl[
				1], cut_tbl[2], cut_tbl[3], 100);

			i3d_flush(app);
		}
	}

	void drawTex_base(GameLib app, int tex_idx, int x, int y, int z, int alpha_flg, int cut_x, int cut_y, int cut_wh, int cut_ht, int size)
	{
	}

	void drawTexHalf(GameLib app, Texture tex, int x, int y, int z, int w,
	int h, int tx, int ty, int tw, int th, int ang, int hanten)
	{
		// A nonzero angle or a flip selects the rotating variant, and alpha_mode picks its flg the
		// same way in both branches.
		if (ang == 0 && hanten == 0)
		{
			if (shared_data.alpha_mode == 0) drawTexPoly(app, tex, x, y, z, w,
			 h, tx, ty, tw, th, 1);
			else if (shared_data.alpha_mode == 1) drawTexPoly(app, tex, x, y, z, w, h, tx,
			 ty, tw, th, 2);
			else drawTexPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 3);
		}
		//回転処理付き描画
		else
		{
			if (shared_data.alpha_mode == 0) drawTexPolyAng(app, tex, x, y, z, w, h, tx,
			 ty, tw, th, 1, ang, hanten);
			else if (shared_data.alpha_mode == 1) drawTexPolyAng(app, tex, x, y, z, w, h,
			 tx, ty, tw, th, 2, ang, hanten);
			else drawTexPolyAng(app, tex, x, y, z, w, h, tx, ty, tw, th, 3, ang, hanten);
		}
	}

	void drawTexNorHalf(GameLib app, Texture tex, int x, int y, int z,
	int w, int h, int tx, int ty, int tw, int th)
	{
		if (shared_data.alpha_mode == 0) drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty,
		 tw, th, 1);
		else if (shared_data.alpha_mode == 1) drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty,
		 tw, th, 2);
		else drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 3);
	}

	void drawTexPoly(GameLib app, Texture tex, int x, int y, int z, int w,
	int h, int tx, int ty, int tw, int th, int flg)
	{
	}

	void drawTexPolyAng(GameLib app, Texture tex, int x, int y, int z,
	int w, int h, int tx, int ty, int tw, int th, int flg, int ang, int hanten)
	{
	}

	void drawTexNorPoly(GameLib app, Texture tex, int x, int y, int z,
	int w, int h, int tx, int ty, int tw, int th, int flg)
	{
	}

	void drawRectHalf(GameLib app, int x, int y, int z, int w, int h, int color, int ang)
	{
		if (ang == 0)
		{
			if (shared_data.alpha_mode == 0) drawRectPoly(app, x, y, z, w, h, color, 1
			);
			else if (shared_data.alpha_mode == 1) drawRectPoly(app, x, y, z, w, h, color,
			 2);
			else drawRectPoly(app, x, y, z, w, h, color, 3);
		}
		else
		{
			if (shared_data.alpha_mode == 0)
				drawRectPolyAng(app, x, y, z, w, h, color, 1, ang);
			else if (shared_data.alpha_mode == 1)
				drawRectPolyAng(app, x, y, z, w, h, color, 2, ang);
			else
				drawRectPolyAng(app, x, y, z, w, h, color, 3, ang);
		}
	}

	void drawRectPoly(GameLib app, int x, int y, int z, int w, int h, int
	 color, int flg)
	{
		// The four edges run from the top-left corner, with h growing downward.
		drawLinePoly(x, y, x + w, y, z, color, flg);
		drawLinePoly(x + w, y, x + w, y + h, z, color, flg);
		drawLinePoly(x + w, y + h, x, y + h, z, color, flg);
		drawLinePoly(x, y + h, x, y, z, color, flg);
	}

	void drawRectPolyAng(GameLib app, int x, int y, int z, int w, int h, int color, int flg, int ang)
	{

		// These corners use y-h, so the box reaches upward from y, unlike drawRectPoly, which
		// grows downward.
		int[] scr_pos = new int[] {
		x,       y,
		x+w,     y,
		x+w,     y-h,
		x,       y-h
		};

		if (ang != 0)
		{
			// The angle is negated and wrapped into 0..359 before rotation. For example, 30
			// becomes 330, and -400 becomes 40.
			ang *= -1;
			while (ang >= 360)
			{
				ang -= 360;
			}
			while (ang < 0)
			{
				ang += 360;
			}

			// Each corner passes through app.e_pos: spr_rotate2 receives that array, and the
			// corner is read back from it. The pivot is the box centre (x+w/2, y-h/2).
			app.e_pos[0] = scr_pos[0];
			app.e_pos[1] = scr_pos[1];
			spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
			scr_pos[0] = app.e_pos[0];
			scr_pos[1] = app.e_pos[1];

			app.e_pos[0] = scr_pos[2];
			app.e_pos[1] = scr_pos[3];
			spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
			scr_pos[2] = app.e_pos[0];
			scr_pos[3] = app.e_pos[1];

			app.e_pos[0] = scr_pos[4];
			app.e_pos[1] = scr_pos[5];
			spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
			scr_pos[4] = app.e_pos[0];
			scr_pos[5] = app.e_pos[1];

			app.e_pos[0] = scr_pos[6];
			app.e_pos[1] = scr_pos[7];
			spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
			scr_pos[6] = app.e_pos[0];
			scr_pos[7] = app.e_pos[1];
		}

		drawLinePoly(scr_pos[0], scr_pos[1], scr_pos[2], scr_pos[3], z, color, flg);
		drawLinePoly(scr_pos[2], scr_pos[3], scr_pos[4], scr_pos[5], z, color, flg);
		drawLinePoly(scr_pos[4], scr_pos[5], scr_pos[6], scr_pos[7], z, color, flg);
		drawLinePoly(scr_pos[6], scr_pos[7], scr_pos[0], scr_pos[1], z, color, flg);


	}

	void drawLineHalf(GameLib app, int x, int y, int x2, int y2, int z, int color)
	{
		if (shared_data.alpha_mode == 0) drawLinePoly(x, y, x2, y2, z, color, 1);
		else if (shared_data.alpha_mode == 1) drawLinePoly(x, y, x2, y2, z, color, 2);
		else drawLinePoly(x, y, x2, y2, z, color, 3);
	}

	void drawLinePoly(int x, int y, int x2, int y2, int z, int color, int
	 flg)
	{
		// Only the low 24 bits of color are used, as 8-bit red, green and blue.
		setColor((color >> 16) & 0xff, (color >> 8) & 0xff, (color & 0xff), 0
		);
		_drawLine(x, y, x2, y2);
	}

	void drawCircleHalf(GameLib app, int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
	{
		if (shared_data.alpha_mode == 0) drawCirclePoly(rx, ry, cen_x, cen_y, z, color,
		 fast_angle, angle_max, 1);
		else if (shared_data.alpha_mode == 1) drawCirclePoly(rx, ry, cen_x, cen_y, z,
		 color, fast_angle, angle_max, 2);
		else drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle,
		 angle_max, 3);
	}

	void drawCirclePoly(int rx, int ry, int cen_x, int cen_y, int z, int
	 color, int fast_angle, int angle_max, int flg)
	{
		// The arc is drawn as 4-degree chords. The trig values are scaled down by 65536, so a cos
		// of 65536 with rx = 100 gives 100. The last chord ends at i+4 and can pass angle_max by
		// up to 4 degrees: for 0..89, i stops at 88 and i2 is 92.
		for (int i = fast_angle; i <= angle_max; i += 4)
		{
			int i2 = i + 4;
			int x = (int)(cos_get(i) * rx / 65536L);
			int y = (int)(sin_get(i) * ry / 65536L);
			int x2 = (int)(cos_get(i2) * rx / 65536L);
			int y2 = (int)(sin_get(i2) * ry / 65536L);
			drawLinePoly(x + cen_x, y + cen_y, x2 + cen_x, y2 + cen_y, z, color
			 , flg);
		}
	}

	void fillCircleHalf(GameLib app, int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
	{
		if (shared_data.alpha_mode == 0) fillCirclePoly(rx, ry, cen_x, cen_y, z, color,
		 fast_angle, angle_max, 1);
		else if (shared_data.alpha_mode == 1) fillCirclePoly(rx, ry, cen_x, cen_y, z,
		 color, fast_angle, angle_max, 2);
		else fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle,
		 angle_max, 3);
	}

	void fillCirclePoly(int rx, int ry, int cen_x, int cen_y, int z, int
	 color, int fast_angle, int angle_max, int flg)
	{
		// Each 4-degree step fills one triangle between two arc points and the centre, forming a
		// fan, with the same overshoot at the end as drawCirclePoly.
		for (int i = fast_angle; i <= angle_max; i += 4)
		{
			int i2 = i + 4;
			int x = (int)(cos_get(i) * rx / 65536L);
			int y = (int)(sin_get(i) * ry / 65536L);
			int x2 = (int)(cos_get(i2) * rx / 65536L);
			int y2 = (int)(sin_get(i2) * ry / 65536L);
			fillTrianglePoly(x + cen_x, y + cen_y, x2 + cen_x, y2 + cen_y, cen_x
			 , cen_y, z, color, flg);
		}
	}

	void fillCirclePoly2(int rx, int ry, int cen_x, int cen_y, int z, int col, int col2, float fast_angle, float angle_max, int flg)
	{

		int i, i2, x, y, x2, y2;
		int r1 = (col >> 16) & 0xff;
		int g1 = (col >> 8) & 0xff;
		int b1 = (col >> 0) & 0xff;
		int r2 = (col2 >> 16) & 0xff;
		int g2 = (col2 >> 8) & 0xff;
		int b2 = (col2 >> 0) & 0xff;
		float delta_angle;

		// Both angles are shifted back by 90 before the trig lookups.
		fast_angle -= 90;
		angle_max -= 90;

		//20分割
		delta_angle = (float)(angle_max - fast_angle) / 20;

		int r3;
		int g3;
		int b3;

		int p = 0;
		for (float tl = fast_angle; tl <= angle_max; tl += delta_angle)
		{
			i = (int)tl;
			i2 = (int)(tl + delta_angle);

			if (i2 > angle_max) i2 = (int)angle_max;

			r3 = r1 + (r2 - r1) * p / 20;
			g3 = g1 + (g2 - g1) * p / 20;
			b3 = b1 + (b2 - b1) * p / 20;

			x = (int)(cos_get(i) * rx / 65536L);
			y = (int)(sin_get(i) * ry / 65536L);
			x2 = (int)(cos_get(i2) * rx / 65536L);
			y2 = (int)(sin_get(i2) * ry / 65536L);
			fillTrianglePoly(x + cen_x, y + cen_y, x2 + cen_x, y2 + cen_y, cen_x, cen_y, z, (r3 << 16) + (g3 << 8) + b3, flg);
			p++;
		}
	}

	void fillRoundRectPoly(GameLib app, int w, int h, int rw, int rh, int
	 x, int y, int z, int color, int flg)
	{
		int rw2;
		int rh2;

		// rw and rh act as corner diameters, capped at the box size, and their halves are the
		// radii. For w = 100, h = 60 and rw = rh = 20, the top strip starts at x+10 with width 80
		// and height 10, the middle spans y+10 to y+50, and the bottom strip starts at y+50.
		if (rw > w) rw = w;
		if (rh > h) rh = h;

		rw2 = rw / 2;
		rh2 = rh / 2;

		//4辺
		fillRectPoly(x + rw2, y, z, w - rw, rh2, color, flg);
		fillRectPoly(x, y + rh2, z, w, h - rh, color, flg);
		fillRectPoly(x + rw2, y + h - rh2, z, w - rw, rh2, color, flg);
		//4つの角
		fillCirclePoly(rw2, rh2, x + rw2, y + rh2, z, color, 180, 269, flg);
		fillCirclePoly(rw2, rh2, x + w - rw2, y + rh2, z, color, 270, 359, flg
		);
		fillCirclePoly(rw2, rh2, x + w - rw2, y + h - rh2 - 1, z, color, 0, 89
		 , flg);
		fillCirclePoly(rw2, rh2, x + rw2, y + h - rh2 - 1, z, color, 90, 179,
		 flg);
	}

	void i3d_flush(GameLib app)
	{
	}

	void __setColor(GameLib app, int col)
	{
		// now_col keeps the last color set through this path, for code that reads shared_data.
		setColor(col);
		shared_data.now_col = col;
	}

	void setHutiColor(GameLib app, int col)
	{
		app.huti_col = col;
	}

	void setShadowColor(GameLib app, int col)
	{
		app.shadow_col = col;

	}

	void gradation(GameLib app, int x, int y, int w, int h, int col, int
	 col2)
	{

		int r = (col >> 16) & 0xff;
		int g = (col >> 8) & 0xff;
		int b = (col >> 0) & 0xff;
		int r2 = (col2 >> 16) & 0xff;
		int g2 = (col2 >> 8) & 0xff;
		int b2 = (col2 >> 0) & 0xff;
		int y2;
		int ht_sub;
		int col_bk;
		int ht_bk;
		int wh_cnt;
		int r3;
		int g3;
		int b3;
		col_bk = -1;
		ht_sub = 0;
		ht_bk = 0;
		wh_cnt = 0;
		b3 = g3 = r3 = wh_cnt;
		// Each row gets a color interpolated with y2/(h-1). Rows build up in ht_bk, and a band is
		// flushed only on every second color change. It is painted in the color held before that
		// change, and the changing row is included. With rows A, A, B, C, C, rows 0..2 are filled
		// with A and rows 3..4 are left for the final fill.
		for (y2 = 0; y2 < h; y2++)
		{
			r3 = r + (r2 - r) * y2 / (h - 1);
			g3 = g + (g2 - g) * y2 / (h - 1);
			b3 = b + (b2 - b) * y2 / (h - 1);
			ht_bk += 1;
			if (col_bk != (((r3 << 16) + (g3 << 8) + (b3))))
			{
				if (wh_cnt >= 1)
				{
					if (col_bk != -1)
					{
						__setColor(app, (int)col_bk);
						_fillRect(x, y + ht_sub, w, ht_bk);
					}
					else
					{
						__setColor(app, (r3 << 16) + (g3 << 8) + (b3));
						_drawLine(x, y, x + w - 1, y);
					}

					ht_sub = y2 + 1;

					ht_bk = 0;
					wh_cnt = 0;
				}
				else
				{
					wh_cnt += 1;
				}
				col_bk = (r3 << 16) + (g3 << 8) + (b3);

			}
		}

		// The rows left after the last flush are filled with the final interpolated color.
		if (ht_bk != 0)
		{
			__setColor(app, (r3 << 16) + (g3 << 8) + (b3));
			_fillRect(x, y + ht_sub, w, ht_bk);
		}
	}

	void gradationV(GameLib app, int x, int y, int w, int h, int col, int col2)
	{

		int r = (col >> 16) & 0xff;
		int g = (col >> 8) & 0xff;
		int b = (col >> 0) & 0xff;
		int r2 = (col2 >> 16) & 0xff;
		int g2 = (col2 >> 8) & 0xff;
		int b2 = (col2 >> 0) & 0xff;
		int x2;
		int ht_sub;
		int col_bk;
		int wh_bk;
		int wh_cnt;
		int r3;
		int g3;
		int b3;
		col_bk = -1;
		ht_sub = 0;
		wh_bk = 0;
		wh_cnt = 0;
		b3 = g3 = r3 = wh_cnt;
		// This works like gradation but along x, stepping by x2/(w-1). ht_sub serves here as the x
		// offset of the next band.
		for (x2 = 0; x2 < w; ++x2)
		{
			r3 = r + (r2 - r) * x2 / (w - 1);
			g3 = g + (g2 - g) * x2 / (w - 1);
			b3 = b + (b2 - b) * x2 / (w - 1);
			wh_bk += 1;
			if (col_bk != (((r3 << 16) + (g3 << 8) + (b3))))
			{
				if (wh_cnt >= 1)
				{
					if (col_bk != -1)
					{
						__setColor(app, (int)col_bk);
						_fillRect(x + ht_sub, y, wh_bk, h);
					}
					else
					{
						__setColor(app, (r3 << 16) + (g3 << 8) + (b3));
						_drawLine(x, y, x, y + h - 1);
					}

					ht_sub = x2 + 1;

					wh_bk = 0;
					wh_cnt = 0;
				}
				else
				{
					wh_cnt += 1;
				}
				col_bk = (r3 << 16) + (g3 << 8) + (b3);

			}
		}
		// Any columns still pending are filled in the final color.
		if (wh_bk != 0)
		{
			__setColor(app, (r3 << 16) + (g3 << 8) + (b3));
			_fillRect(x + ht_sub, y, wh_bk, h);
		}
	}

	void draw_ptn_key_icon(GameLib app, int ptn, int x, int y, int key, int idx, int csr)
	{
		int at;
		int mo;
		int co;
		int window_w = 96;
		int window_h = 78;
		co = 100;
		__setColor(app, 0xffffff);
		setShadowColor(app, 0); //影
		// The color percentage stays at 100 unless iCade is active and the cursor is on this idx.
		if (icade_active && csr == idx && app.sys_save[KEY_DIR_17] != 0) co = icade_col_par_get();

		at = 0x2010;
		mo = 0;
		// The highlight bit 0x4000 is added only when the cursor index matches idx and
		// sys_save[KEY_DIR_17] is nonzero.
		if (csr == idx && app.sys_save[KEY_DIR_17] != 0)
		{
			at |= 0x4000;
			mo = 0;
		}

		window_draw(app, x, y, window_w, window_h, at, mo, co);
		// The pattern sits at +24, +16 inside the 96x78 window, and the touch area registered
		// below matches the window.
		draw_ptn(app, ptn, x + 24, y + 16);
		sys_key_req_num_tag(idx, 1);
		sys_key_req(key, x, y, window_w, window_h, 1, 2);

	}

	void draw_ptn_key2(GameLib app, string str, int x, int y, int key, int idx, int csr, int sel, bool active = true)
	{

		int window_w = 200;
		// draw_ptn_key2 and draw_ptn_key both use a 200x72 button. Only draw_ptn_key2 passes sel
		// through, so draw_ptn_key always draws the unselected state.
		draw_ptn_key_sub(app, str, x, y, window_w, 72, key, idx, csr, sel, active);
	}

	void draw_ptn_key(GameLib app, string str, int x, int y, int key, int idx, int csr, bool active = true)
	{
		int window_w = 200;
		draw_ptn_key_sub(app, str, x, y, window_w, 72, key, idx, csr, 0, active);
	}

	void draw_ptn_key_sub(GameLib app, string str, int x, int y, int w, int h, int key, int idx, int csr, int sel, bool active = true)
	{

		int at;
		int mo;
		int co;
		int fc = 0x2C2113;
		co = 100;
		__setColor(app, 0x2C2113);
		setShadowColor(app, 0); //影
		if (icade_active && csr == idx && app.sys_save[KEY_DIR_17] != 0) co = icade_col_par_get();

		at = 0x2010;//通常
		mo = 0;
		// The cursor adds the highlight bit and turns the text yellow, but only while
		// sys_save[KEY_DIR_17] is nonzero.
		if (csr == idx && app.sys_save[KEY_DIR_17] != 0)
		{
			at |= 0x4000;
			mo = 0;
			fc = 0xFFFF00;//黄色
		}
		// A nonzero sel adds 0x8000 and sets active to false. The text is then grey even when the
		// caller asked for active, and the cursor's yellow is overridden.
		if (sel != 0)
		{
			at |= 0x8000;
			__setColor(app, 0xb4b4b4);
			active = false;
		}


		window_draw(app, x, y, w, h, at, mo, co);

		if (active)
		{
			__setColor(app, fc);
		}
		else {
			__setColor(app, 0xafafaf);
		}

		setFont(0, 24);
		// Flag 9 centres the text on x + w/2. Vertical centring uses (h - font_size)/2, which puts
		// the text at y+24 when h is 72 and font_size is 24.
		drawString_sub(app, str, x + w / 2, y + (h - font_size) / 2, 9);
		//左右中央寄せ

		setFont(0, 24);
		// The touch area is tagged with idx and covers the same rectangle as the window.
		sys_key_req_num_tag(idx, 1);
		sys_key_req(key, x, y, w, h, 1, 2);

	}
}
