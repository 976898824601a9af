/*
 * Turns touches, gamepad or keyboard input and device tilt into a 64-bit key mask, one bit per
 * registered on-screen button, and sizes the logical screen that those buttons live on. Buttons
 * are registered as rectangles in sys_button_key through sys_key_req, sys_key_reqS,
 * sys_key_req_ana and sys_key_req_sub, which clip them to the screen and set their handler kind.
 * Touch events go through sys_key_button_on, sys_key_button_move and sys_key_button_off, which
 * hit-test the rectangles, call the handler and set bits in two on/off/up buffer pairs. Each
 * frame, sys_key_ctrl merges both buffers into the pressed and released masks, and then
 * sys_key_ctrl_end clears keys whose release was just reported, so the two must be called in that
 * order. Input_GetButton and its Down and Up forms read arrow and letter keys on desktop, or
 * prefixed pad axes and buttons on Android.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Logical screen size, built from a 960x640 base by set_screen_size; it grows along one axis
	/// to fit the camera aspect.
	/// </summary>
	private int screen_width, screen_height;
	/// <summary>
	/// Half of the extra width or height beyond the 960x640 base; it centres drawing and is the
	/// left/top edge that sys_key_req_sub clips buttons to.
	/// </summary>
	private int screen_ofx, screen_ofy;
	private int screen_banner_ofy;
	private int screen_rotate;
	private int SysScreenSizeX, SysScreenSizeY;
	/// <summary>
	/// xplay_flg comes from xplay_chk at init; xplay_chk_cnt counts frames down between polls of
	/// xplay_key_chk.
	/// </summary>
	private int xplay_flg, xplay_chk_cnt;
	/// <summary>
	/// Frame counter advanced by touch_posi_ctrl; double taps are timed against it.
	/// </summary>
	private int touch_time;
	/// <summary>
	/// sys_key_old_cnt from the previous frame; when it and the current count are both zero,
	/// touch_posi_ctrl reports that nothing has been touched.
	/// </summary>
	private int sys_key_old_cnt_w;
	/// <summary>
	/// Alternates between 0 and 1 and picks which of the two buffer entries touch events write
	/// into.
	/// </summary>
	private long sys_key_buff_idx;
	/// <summary>
	/// Keys held, keys let go, and keys let go with an up event, each split over the two buffer
	/// entries; sys_key_ctrl ORs both entries together.
	/// </summary>
	private long[] sys_on_key_buff = new long[2];
	private long[] sys_off_key_buff = new long[2];
	private long[] up_sys_key_buff = new long[2];
	// Indexed by touch slot as well as by buffer.
	private long[] last_sys_key_buff = new long[TOUCH_CTRL_MAX];
	/// <summary>
	/// Keys that were both on and off when merged, meaning pressed and then released before
	/// sys_key_ctrl ran; they are reported once and then cleared by sys_key_ctrl_end.
	/// </summary>
	private long end_off_key;
	/// <summary>
	/// ama_key_str caches the platform prefix for pad axis names and stays null on keyboard
	/// platforms, so GetPlatformPrefix runs again on every query there; ama_key_str_back holds the
	/// name of an unhandled platform.
	/// </summary>
	private string ama_key_str, ama_key_str_back;
	/// <summary>
	/// Bit 10 latches the trigger axis so that Down and Up each fire once per press.
	/// </summary>
	private int l2r2_flg;
	/// <summary>
	/// Added to the analog pad's display x in set_key_def; it is set to screen_ofx when the screen
	/// widens, or to 16 in one narrow case.
	/// </summary>
	private int disp_size_ofs;
	private int bk_screen_width, bk_screen_height;
	private float btl_3d_camera_scale_factor;
	/// <summary>
	/// Set by double_touch_init; while false, double_touch_ctrl does nothing.
	/// </summary>
	private bool double_touch_chk_flg;
	/// <summary>
	/// Counted down to zero by sys_touch_ana_ctrl and set to 10 by sys_key_work_init.
	/// </summary>
	private int sys_touch_ana_off_time;
	private int sys_key_spd_x, sys_key_spd_y;
	// Columns are the TOUCH_INDEX values.
	private int[,] sys_button_key = new int[KEY_ALL_WORK_IDX, 19];
	/// <summary>
	/// Per touch slot: BASE holds the slot's use (-1 when free), and DOWN_TIME, DOWN_X, DOWN_Y and
	/// DOUBLE_OK hold double-tap state.
	/// </summary>
	private int[,] touch_posi_work = new int[TOUCH_CTRL_MAX, 19];
	/// <summary>
	/// Analog extents per key slot, taken from sys_key_req_ana and zero for plain buttons.
	/// </summary>
	private int[,] sys_key_ana = new int[KEY_ALL_WORK_IDX, 2];
	/// <summary>
	/// Per key slot: [0] is the press point, [1] is the last move or release point, and [2] is the
	/// point that follows the finger, set on a fresh press and on every move; -1 means unset.
	/// </summary>
	private int[,,] sys_button_set_move = new int[KEY_ALL_WORK_IDX, 3, 2];
	/// <summary>
	/// SYS_KEY_BUTTON_ON while a touch holds the button, -1 otherwise.
	/// </summary>
	private int[] sys_button_set_idx = new int[KEY_ALL_WORK_IDX];
	/// <summary>
	/// Handler kind for the button: 1 menu, 2 plain, 3 analog, 4 the _d analog variant; 0 calls
	/// nothing.
	/// </summary>
	private int[] sys_key_proc = new int[KEY_ALL_WORK_IDX];
	private int[] sys_key_draw_proc = new int[KEY_ALL_WORK_IDX];
	/// <summary>
	/// Marks set by a key_dir -2 request; a later -3 request releases every marked slot.
	/// </summary>
	private int[] sys_req_release_req = new int[KEY_ALL_WORK_IDX];
	/// <summary>
	/// Per touch slot: [0] and [1] hold the last x,y, and [2] holds the key slot held, or -1.
	/// </summary>
	private int[,] sys_buton_old_posi = new int[TOUCH_CTRL_MAX, 3];
	// joy bit of each key slot: key n is bit n; slots 64 and up (past a long) have none
	private static long[] key_idx_flg_tbl = new long[KEY_ALL_WORK_IDX]{
		1L << 0, 1L << 1, 1L << 2, 1L << 3, 1L << 4, 1L << 5, 1L << 6, 1L << 7, 1L << 8, 1L << 9, 1L << 10, 1L << 11, 1L << 12, 1L << 13, 1L << 14, 1L << 15,
		1L << 16, 1L << 17, 1L << 18, 1L << 19, 1L << 20, 1L << 21, 1L << 22, 1L << 23, 1L << 24, 1L << 25, 1L << 26, 1L << 27, 1L << 28, 1L << 29, 1L << 30, 1L << 31,
		1L << 32, 1L << 33, 1L << 34, 1L << 35, 1L << 36, 1L << 37, 1L << 38, 1L << 39, 1L << 40, 1L << 41, 1L << 42, 1L << 43, 1L << 44, 1L << 45, 1L << 46, 1L << 47,
		1L << 48, 1L << 49, 1L << 50, 1L << 51, 1L << 52, 1L << 53, 1L << 54, 1L << 55, 1L << 56, 1L << 57, 1L << 58, 1L << 59, 1L << 60, 1L << 61, 1L << 62, 1L << 63,
		0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L,
		0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L,
		0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L,
		0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L,
	};

	//-----------------------------------------------------------

	private void set_screen_size(){
			// Starts from the 960x640 base and stretches it to the camera aspect. Worked example:
			// a 1920x1080 camera gives cwx 1.777 and new_y 1137, so the width becomes 1137,
			// screen_ofx and disp_size_ofs become (1137-960)/2 = 88, and after padding the size is
			// 1139x641.
			float cwx;
			int iCamAspect;
			bool b_clear = false;

			//ベースサイズ
			screen_width  = 960;
			screen_height = 640;
			screen_ofx = 0;
			screen_ofy = 0;
			// Banner height is read from the Android activity's display metrics.
			screen_banner_ofy = get_banner_height();
			screen_rotate = 0;

			disp_size_ofs = 0;

			set_draw_ofs( 0.0f , 0.0f );
		
			cwx = (float)(Glb.Wk.main_camear.pixelWidth/(float)Glb.Wk.main_camear.pixelHeight);
			iCamAspect = (int)(cwx*100.0f);

			// Aspects of 2.18 or wider are pinned to 2.1653333, so the widened width stops at
			// 640*2.1653333 = 1385.
			if( iCamAspect>= 218 ){
				cwx = 2.1653333f;
				iCamAspect = (int)(cwx*100.0f);
			}

			float new_y = 640.0f*((float)cwx);
			// Aspects narrower than 1.5 keep the width at 960 and grow the height instead: a 4:3
			// camera gives new_y 853, and unless the KEY_DIR_SC_DN test matches, the height
			// becomes 960/1.333 = 720 with screen_ofy 40.
			if( new_y<960.0f ){
				if( (int)(((float)cwx)*1000.0f)/100 == KEY_DIR_SC_DN ){
					// カメラ比率が 分解能が同じとき
					screen_width  = 960;
					screen_height = 640;
					screen_ofx = (screen_width-960)/2;
					disp_size_ofs = 16;
					set_draw_ofs( (int)screen_ofx , 0.0f );
				}else{
					// 幅を画面に合わせて縦が広くなる
					float new_height = 960.0f/((float)cwx);
					screen_width  = 960;
					screen_height = (int)new_height;
					screen_ofy = (screen_height-640)/2;
					set_draw_ofs( 0.0f , screen_ofy );
				}
			}else{
				// 画面に合わせて横が広くなる
				screen_width  = (int)new_y;
				screen_height = 640;
				screen_ofx = (screen_width-960)/2;
				disp_size_ofs = screen_ofx;
				set_draw_ofs( (int)screen_ofx , 0.0f );
			}
			
			// The padding comes after the offsets and draw offset are set, so screen_ofx and
			// screen_ofy come from the unpadded size.
			screen_width += 2;
			screen_height ++;
			
			bk_screen_width  = screen_width;
			bk_screen_height = screen_height;

			// b_clear is never set to true here, so the camera clears to a solid colour and the
			// skybox is removed.
			if( !b_clear ){
				// 背景がプレーンならカメラのバックグランドを利用
				Glb.Wk.main_camear.clearFlags = CameraClearFlags.SolidColor;
				RenderSettings.skybox = null;
			}
			btl_3d_camera_scale_factor = 1.0f;
			return;
	}

	//-----------------------------------------------------------
	public int auto_sign_in_chk(){
		// Stays 0 unless data_idx_load reports a positive result; then the flag is element 66 of
		// the loaded buffer.
		int auto_sign_in_flg = 0;
		if( data_idx_load( gameLibWork  , gameLibWork.any_buff , 0 , SYS_KEY_BUTTON_ON ) > 0 ){
			auto_sign_in_flg = gameLibWork.any_buff[66];
		}
		return auto_sign_in_flg;
	}
	
	//------------------------------------------------------------
	//AdMobのバナーの高さを求める
	//------------------------------------------------------------
	public int get_banner_height()
	{
		// A 50-unit banner scaled by screen density and rounded half up: a density of 2.625 gives
		// 131.25 + 0.5, which truncates to 131.
		int banner_height = 0;

		using (AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity")) {
				// 端末のDisplayMetricsを取得
				using (AndroidJavaObject resources = currentActivity.Call<AndroidJavaObject>("getResources") )
				using (AndroidJavaObject displayMetrics = resources.Call<AndroidJavaObject>("getDisplayMetrics")) {
					
					// 端末密度 ピクセル／インチ）を取得。（単位：1.5とか）
					float density = displayMetrics.Get<float>("density");
					
					// 取得したピクセル／インチ）の値から高さを取得し小数点以下を四捨五入。（単位：75とか）
					banner_height = (int) ( ( (float)50 * density) + 0.5f);
				}
			}
		}
		return banner_height;
	}

	//---------------------------------------------------------
	//  XPLAYキー制御の初期設定
	//---------------------------------------------------------
	private void xplay_ctrl_init(){
		xplay_flg = xplay_chk();
		xplay_chk_cnt = 0;
	}
	//---------------------------------------------------------
	//  XPLAYキー制御
	//---------------------------------------------------------
	private void xplay_ctrl(){
		// On an xplay device, xplay_key_chk is polled once every 17 frames: after a poll the
		// counter is 16 and runs down to 0 before the next poll. A pressed key forces
		// icade_btn_on_cnt to 99999 and sys_save[17] to 1, and none forces both to 0.
		if( xplay_flg != 0 ){
			if( xplay_chk_cnt == 0 ){
				int tmp_no = xplay_key_chk();
				if( tmp_no != 0 ){
					if( gameLibWork.sys_save[17] == 0 ){
						gameLibWork.sys_save[17] = 1;
					}
					icade_btn_on_cnt = 99999;
				}else{
					if( gameLibWork.sys_save[17] != 0 ){
						gameLibWork.sys_save[17] = 0;
					}
					icade_btn_on_cnt = 0;
				}
				xplay_chk_cnt = 16;
			}else{
				xplay_chk_cnt --;
			}
		}else{
			// On other devices, sys_save[17] follows whether icade_btn_on_cnt is above zero.
			if( icade_btn_on_cnt > 0 ){
				if( gameLibWork.sys_save[17] == 0 ){
					gameLibWork.sys_save[17] = 1;
				}
			}else{
				if( gameLibWork.sys_save[17] != 0 ){
					gameLibWork.sys_save[17] = 0;
				}
			}
		}
	}
	//---------------------------------------------------------
	//---------------------------------------------------------
	private bool xplay_key_down_chk(UnityEngine.KeyCode keycode){
		bool userAction = false;
		
		// Only check for Down.
		userAction = UnityEngine.Input.GetKeyDown( keycode );
		
		return( userAction );
	}
	//---------------------------------------------------------
	//  キーの表示座標を北米バージョン用に変更
	//---------------------------------------------------------
	private void set_key_def( GameLib app ){
		// For layout settings 3 and 4 in sys_save[14], the analog pad anchor moves to 304,770, and
		// every aspect branch picks the same values. For other settings the current anchor is
		// kept, and display offset 0 becomes that anchor minus the default of KEY_DIR_ANA_ALL,390,
		// shifted by disp_size_ofs and screen_ofy.
		int ix,iy;
		float cwx;
		int sys_ana_touch_def_x = KEY_DIR_ANA_ALL;
		int sys_ana_touch_def_y = 390;

		int ix_idx = get_sys_image_size( 2, 0 );
		int iy_idx = get_sys_image_size( 2, 1 );
		
		cwx = (float)(Glb.Wk.main_camear.pixelWidth/(float)Glb.Wk.main_camear.pixelHeight);
		
		switch( gameLibWork.sys_save[14] ){
		case 2 :
			break;
		case 3 :
			sys_ana_touch_set_x =  304;

			if( cwx >= 0.75f ){
				sys_ana_touch_set_y = 770;
			}else if( 0.74f <= cwx && cwx < 0.75f ){
				sys_ana_touch_set_y = 770;
			}else if( cwx <= 0.65f ){
				sys_ana_touch_set_y = 770;
			}else{
				sys_ana_touch_set_y = 770;
			}
			break;
		case 4 :
			sys_ana_touch_set_x =  304;

			if( cwx >= 0.75f ){
				sys_ana_touch_set_y = 770;
			}else if( 0.74f <= cwx && cwx < 0.75f ){
				sys_ana_touch_set_y = 770;
			}else if( cwx <= 0.65f ){
				sys_ana_touch_set_y = 770;
			}else{
				sys_ana_touch_set_y = 770;
			}
			break;
		}
		
		ix = sys_ana_touch_set_x;
		iy = sys_ana_touch_set_y;

		shared_data.key_disp_ofs[0].ofsX = (short)(ix - KEY_DIR_ANA_ALL + disp_size_ofs);
		shared_data.key_disp_ofs[0].ofsY = (short)(iy - 390 - screen_ofy);
	}
	
	//---------------------------------------------------------
	private int iphone_game_controller_ctrl() {
		// Returns -1 without reading any controller.
		int rc = -1;
		return( rc );
	}

	//---------------------------------------------------------
	// gamepad button and axis names (after the platform prefix) of buttons 0-12, named as the keys Input_GetButton reads
	// without a prefix
	private string[] ama_key = new string[]{ "Up", "Down", "Right", "Left", "A", "B", "Z", "Y", "R", "L", "P", "M", "H" };

	/// <summary>
	/// Only Android gets a prefix, so pad names become "AndroidDpadX" and similar. The desktop
	/// editors, the Windows player and every other platform return null, which puts the Input_
	/// methods on the keyboard path; an unhandled platform's name is also kept in ama_key_str_back.
	/// </summary>
	private string GetPlatformPrefix()
	{
		switch( UnityEngine.Application.platform) {
			case UnityEngine.RuntimePlatform.Android :
				return("Android");

			case UnityEngine.RuntimePlatform.OSXEditor :
			case UnityEngine.RuntimePlatform.WindowsPlayer :
			case UnityEngine.RuntimePlatform.WindowsEditor :
				return( null );
	
			default :
				if( ama_key_str_back == null ){
					ama_key_str_back = string.Empty + Application.platform;
				}
				break;
		}
		return( null );
	}
	//---------------------------------------------------------
	//---------------------------------------------------------
	private bool Input_GetButton( int no )
	{
		// Button numbers 0-12 follow ama_key: 0-3 are up, down, right and left, and 4-12 are the
		// lettered buttons.
		if( ama_key_str == null ){
			ama_key_str = GetPlatformPrefix();
		}
		// Keyboard path: each number maps to an arrow or letter key, and numbers outside 0-12 are
		// false.
		if( ama_key_str == null ){
			switch( no ){
				case 0 :	if( Input.GetKey( KeyCode.UpArrow ) ){
								return( true );
							}
							return( false );
				case 1 :	if( Input.GetKey( KeyCode.DownArrow ) ){
								return( true );
							}
							return( false );
				case 2 :	if( Input.GetKey( KeyCode.RightArrow ) ){
								return( true );
							}
							return( false );
				case 3 :	if( Input.GetKey( KeyCode.LeftArrow ) ){
								return( true );
							}
							return( false );
				case 4 :	if( Input.GetKey( KeyCode.A ) ){
								return( true );
							}
							return( false );
				case 5 :	if( Input.GetKey( KeyCode.B ) ){
								return( true );
							}
							return( false );
				case 6 :	if( Input.GetKey( KeyCode.Z ) ){
								return( true );
							}
							return( false );
				case 7 :	if( Input.GetKey( KeyCode.Y ) ){
								return( true );
							}
							return( false );
				case 8 :	if( Input.GetKey( KeyCode.R ) ){
								return( true );
							}
							return( false );
				case 9 :	if( Input.GetKey( KeyCode.L ) ){
								return( true );
							}
							return( false );
				case 10 :	if( Input.GetKey( KeyCode.P ) ){
								return( true );
							}
							return( false );
				case 11 :	if( Input.GetKey( KeyCode.M ) ){
								return( true );
							}
							return( false );
				case 12 :	if( Input.GetKey( KeyCode.H ) ){
								return( true );
							}
							return( false );
			}
			return( false );
		}
		// Pad path only: while sys_key_clr_time runs, every pad button reads as up.
		if( sys_key_clr_time > 0 ){
			return( false );
		}
		// Button 10 is an axis read in either direction with a 0.2 threshold, so -0.25 gives 25,
		// which counts as held, and 0.19 gives 19, which does not. Button 11 falls through to
		// false, and the other numbers are named pad buttons.
		if( no >= 4 ){
			if( no == 11 || no == 10 ){
				if( no == 10 ){
					// L2R2
					float tmpLRHold = Input.GetAxisRaw( ama_key_str+ama_key[no] );
					if( tmpLRHold<0 ){
						tmpLRHold = ( tmpLRHold * -1 );
					}
					tmpLRHold *= 100;
					if( (int)(tmpLRHold) >= 20 ){
						return( true );
					}
				}
			}else{
				if( Input.GetButton( ama_key_str+ama_key[no] ) ) {
					return( true );
				}
			}

			return( false );
		}
		// Numbers 0-3 come from the sign of the d-pad axes: up is positive DpadY and right is
		// positive DpadX.
		float ulAxis = Input.GetAxisRaw( ama_key_str+"DpadX" );
		float udAxis = Input.GetAxisRaw( ama_key_str+"DpadY" );
			switch( no ){
				case 0 :	if( udAxis > 0 ){
								return( true );
							}
							return( false );
				case 1 :	if( udAxis < 0 ){
								return( true );
							}
							return( false );
				case 2 :	if( ulAxis > 0 ){
								return( true );
							}
							return( false );
				case 3 :	if( ulAxis < 0 ){
								return( true );
							}
							return( false );
			}
			return( false );
	}
	//---------------------------------------------------------
	//---------------------------------------------------------
	private bool Input_GetButtonDown( int no )
	{
		// Same mapping as Input_GetButton, but it reports only the frame a key or button went
		// down.
		if( ama_key_str == null ){
			ama_key_str = GetPlatformPrefix();
		}
		if( ama_key_str == null ){
			switch( no ){
				case 0 :	if( Input.GetKeyDown( KeyCode.UpArrow ) ){
								return( true );
							}
							return( false );
				case 1 :	if( Input.GetKeyDown( KeyCode.DownArrow ) ){
								return( true );
							}
							return( false );
				case 2 :	if( Input.GetKeyDown( KeyCode.RightArrow ) ){
								return( true );
							}
							return( false );
				case 3 :	if( Input.GetKeyDown( KeyCode.LeftArrow ) ){
								return( true );
							}
							return( false );
				case 4 :	if( Input.GetKeyDown( KeyCode.A ) ){
								return( true );
							}
							return( false );
				case 5 :	if( Input.GetKeyDown( KeyCode.B ) ){
								return( true );
							}
							return( false );
				case 6 :	if( Input.GetKeyDown( KeyCode.Z ) ){
								return( true );
							}
							return( false );
				case 7 :	if( Input.GetKeyDown( KeyCode.Y ) ){
								return( true );
							}
							return( false );
				case 8 :	if( Input.GetKeyDown( KeyCode.R ) ){
								return( true );
							}
							return( false );
				case 9 :	if( Input.GetKeyDown( KeyCode.L ) ){
								return( true );
							}
							return( false );
				case 10 :	if( Input.GetKeyDown( KeyCode.P ) ){
								return( true );
							}
							return( false );
				case 11 :	if( Input.GetKeyDown( KeyCode.M ) ){
								return( true );
							}
							return( false );
				case 12 :	if( Input.GetKeyDown( KeyCode.H ) ){
								return( true );
							}
							return( false );
			}
			return( false );
		}
		if( sys_key_clr_time > 0 ){
			return( false );
		}
		if( no >= 4 ){
			if( no == 11 || no == 10 ){
				if( no == 10 ){
					// L2R2
					float tmpLRHold = Input.GetAxisRaw( ama_key_str+ama_key[no] );
					if( tmpLRHold<0 ){
						tmpLRHold = ( tmpLRHold * -1 );
					}
					tmpLRHold *= 100;
					if( (int)(tmpLRHold) >= 20 ){
						// Bit 10 of l2r2_flg is set here, so this reports down once until the
						// trigger is released and the bit is cleared.
						if( (l2r2_flg & (1<<no)) == 0 ){
							l2r2_flg |= (1<<no);
							return( true );
						}
					}
				}
			}else{
				if( Input.GetButtonDown( ama_key_str+ama_key[no] ) ) {
					return( true );
				}
			}
			return( false );
		}
		// The d-pad cases give the held state, the same as Input_GetButton.
		float ulAxis = Input.GetAxisRaw( ama_key_str+"DpadX" );
		float udAxis = Input.GetAxisRaw( ama_key_str+"DpadY" );
			switch( no ){
				case 0 :	if( udAxis > 0 ){
								return( true );
							}
							return( false );
				case 1 :	if( udAxis < 0 ){
								return( true );
							}
							return( false );
				case 2 :	if( ulAxis > 0 ){
								return( true );
							}
							return( false );
				case 3 :	if( ulAxis < 0 ){
								return( true );
							}
							return( false );
			}
			return( false );
	}
	//---------------------------------------------------------
	//---------------------------------------------------------
	private bool Input_GetButtonUp( int no )
	{
		// Same mapping, reporting the frame a key or button went up.
		if( ama_key_str == null ){
			ama_key_str = GetPlatformPrefix();
		}
		if( ama_key_str == null ){
			switch( no ){
				case 0 :	if( Input.GetKeyUp( KeyCode.UpArrow ) ){
								return( true );
							}
							return( false );
				case 1 :	if( Input.GetKeyUp( KeyCode.DownArrow ) ){
								return( true );
							}
							return( false );
				case 2 :	if( Input.GetKeyUp( KeyCode.RightArrow ) ){
								return( true );
							}
							return( false );
				case 3 :	if( Input.GetKeyUp( KeyCode.LeftArrow ) ){
								return( true );
							}
							return( false );
				case 4 :	if( Input.GetKeyUp( KeyCode.A ) ){
								return( true );
							}
							return( false );
				case 5 :	if( Input.GetKeyUp( KeyCode.B ) ){
								return( true );
							}
							return( false );
				case 6 :	if( Input.GetKeyUp( KeyCode.Z ) ){
								return( true );
							}
							return( false );
				case 7 :	if( Input.GetKeyUp( KeyCode.Y ) ){
								return( true );
							}
							return( false );
				case 8 :	if( Input.GetKeyUp( KeyCode.R ) ){
								return( true );
							}
							return( false );
				case 9 :	if( Input.GetKeyUp( KeyCode.L ) ){
								return( true );
							}
							return( false );
				case 10 :	if( Input.GetKeyUp( KeyCode.P ) ){
								return( true );
							}
							return( false );
				case 11 :	if( Input.GetKeyUp( KeyCode.M ) ){
								return( true );
							}
							return( false );
				case 12 :	if( Input.GetKeyUp( KeyCode.H ) ){
								return( true );
							}
							return( false );
			}
			return( false );
		}
		// On the pad path, while sys_key_clr_time runs, every button reads as released.
		if( sys_key_clr_time > 0 ){
			return( true );
		}
		if( no >= 4 ){
			if( no == 11 || no == 10 ){
				if( no == 10 ){
					// L2R2
					float tmpLRHold = Input.GetAxisRaw( ama_key_str+ama_key[no] );
					if( tmpLRHold<0 ){
						tmpLRHold = ( tmpLRHold * -1 );
					}
					tmpLRHold *= 100;
					// Once the trigger drops under 20, bit 10 is cleared and one release is
					// reported, which re-arms Input_GetButtonDown.
					if( (int)(tmpLRHold) < 20 ){
						if( (l2r2_flg & (1<<no)) != 0 ){
							l2r2_flg &= ~(1<<no);
							return( true );
						}
					}
				}
			}else{
				if( Input.GetButtonUp( ama_key_str+ama_key[no] ) ) {
					return( true );
				}
			}
			return( false );
		}
			// D-pad numbers 0-3 read false here on the pad path.
			return( false );
	}

	//---------------------------------------------------------
	private float get_ana_key_x()
	{
		// Raw left-stick axis on Android; keyboard platforms always read 0.
		if( ama_key_str == null ){
			ama_key_str = GetPlatformPrefix();
		}
		if( ama_key_str == null ){
			return( 0 );
		}
		float lXAxis = Input.GetAxisRaw( ama_key_str+"LeftStickX" );
		return( lXAxis );
	}

	//---------------------------------------------------------
	private float get_ana_key_y()
	{
		if( ama_key_str == null ){
			ama_key_str = GetPlatformPrefix();
		}
		if( ama_key_str == null ){
			return( 0 );
		}
		float lYAxis = Input.GetAxisRaw( ama_key_str+"LeftStickY" );
		return( lYAxis );
	}
	public void touch_ctrl_init()
	{
		// Frees every touch slot, restarts the frame counter, drops pending key triggers and the
		// four flick starts, and turns double-tap watching off.
		for(int i=0;i<TOUCH_CTRL_MAX;i++){
			touch_posi_work[ i , TOUCH_INDEX.BASE ] = -1;
		}
		touch_time = 0;

		end_off_key = 0L;
		gameLibWork.next_key_trg = 0L;
		
		for(int i=0;i<4;i++){
			flick_start_x[i] = -1;
			flick_start_y[i] = -1;
			flick_time[i] = 0;
		}
		double_touch_init( false );
	}
	public void double_touch_init( bool flg )
	{
		// flg true starts watching for a double tap; DOUBLE_OK becomes 1 on the slot that made one.
		double_touch_chk_flg = flg;
		for( int i=0;i<TOUCH_CTRL_MAX;i++ ){
			touch_posi_work[ i , TOUCH_INDEX.DOWN_TIME ] = -1;
			touch_posi_work[ i , TOUCH_INDEX.DOWN_X ] = -1;
			touch_posi_work[ i , TOUCH_INDEX.DOWN_Y ] = -1;
			touch_posi_work[ i , TOUCH_INDEX.DOUBLE_OK ] = -1;
		}
	}
	public void double_touch_ctrl()
	{
		if( double_touch_chk_flg == false ){
			return;
		}
		// first_touch_pos_x of -1 means no new press this frame. Example: a press at frame 100 at
		// (200,300) is stored. A press at frame 115 whose get_distance from it is under 40 sets
		// DOUBLE_OK, and DOWN_TIME becomes -1, so a third tap starts a new pair.
		for( int i=0;i<TOUCH_CTRL_MAX;i++ ){
			if( first_touch_pos_x[i] == -1 ){
				continue;
			}
			// A press within 20 frames and 40 pixels of the one before is a double tap.
			if( touch_posi_work[ i , TOUCH_INDEX.DOWN_TIME ] != -1
					&& touch_time - touch_posi_work[ i , TOUCH_INDEX.DOWN_TIME ] <= 20
					&& get_distance( (int)touch_posi_work[ i , TOUCH_INDEX.DOWN_X ] , (int)touch_posi_work[ i , TOUCH_INDEX.DOWN_Y ] , first_touch_pos_x[i] , first_touch_pos_y[i] ) < 40 ){
				touch_posi_work[ i , TOUCH_INDEX.DOUBLE_OK ] = 1;
				touch_posi_work[ i , TOUCH_INDEX.DOWN_TIME ] = -1;
			}else{
				touch_posi_work[ i , TOUCH_INDEX.DOWN_TIME ] = touch_time;
				touch_posi_work[ i , TOUCH_INDEX.DOWN_X ] = first_touch_pos_x[i];
				touch_posi_work[ i , TOUCH_INDEX.DOWN_Y ] = first_touch_pos_y[i];
			}
		}
	}
	public int touch_posi_key_chk( int xw , int yw )
	{
		// Returns the lowest slot whose rectangle holds the point, with edges inclusive: a button
		// at x 100 and width 50 covers 100 to 150. Free slots have KEY_SET_X -1 and are skipped.
		for( int i=0;i<KEY_ALL_WORK_IDX;i++ ){
			if( sys_button_key[ i , TOUCH_INDEX.KEY_SET_X ] != -1 
					&& sys_button_key[ i , TOUCH_INDEX.KEY_SET_X ] <= xw
					&& xw <= (sys_button_key[ i , TOUCH_INDEX.KEY_SET_X ] + sys_button_key[ i , TOUCH_INDEX.KEY_SIZE_X ]) 
					&& sys_button_key[ i , TOUCH_INDEX.KEY_SET_Y ] <= yw 
					&& yw <= (sys_button_key[ i , TOUCH_INDEX.KEY_SET_Y ] + sys_button_key[ i , TOUCH_INDEX.KEY_SIZE_Y ]) ){
				return( i );
			}
		}
		return( -1 );
	}
	public int touch_posi_idx_chk( int x , int y , int mode )
	{
		// Picks the touch slot: 0 when the point is on the analog move area, 1 anywhere else.
		int tmp = touch_posi_key_chk( x , y );
		if( tmp == KEY_DIR_MOVE ){
			return( 0 );
		}
		return( 1 );
	}
	public void touch_posi_idx_free( int idx )
	{
		// Resets the slot's use and its double-tap state.
		touch_posi_work[ idx , TOUCH_INDEX.BASE ] = -1;
		touch_posi_work[ idx , TOUCH_INDEX.DOWN_TIME ] = -1;
		touch_posi_work[ idx , TOUCH_INDEX.DOWN_X ] = -1;
		touch_posi_work[ idx , TOUCH_INDEX.DOWN_Y ] = -1;
		touch_posi_work[ idx , TOUCH_INDEX.DOUBLE_OK ] = -1;
	}
	public int touch_posi_ctrl()
	{
		// Called once per frame from sys_key_ctrl. It returns 0 only when sys_key_old_cnt was zero
		// both this frame and last, then remembers the count and advances touch_time.
		int rc = 1;

		if( sys_key_old_cnt_w == 0 && sys_key_old_cnt == 0 ){
			rc = 0;
		}
		sys_key_old_cnt_w = sys_key_old_cnt;
		touch_time ++;
		return( rc );
	}
	public int sys_key_buff_idx_chg()
	{
		// Returns the current index and flips it: 0 returns 0 and leaves 1, and 1 returns 1 and
		// leaves (2 & 1) = 0.
		int rc = (int)(sys_key_buff_idx);
		sys_key_buff_idx ++;

		sys_key_buff_idx &= 0x0001;

		return( rc );
	}
	public int chk_key_req_ana()
	{
		// 1 while the analog move area is registered.
		if( sys_button_key[ KEY_DIR_MOVE , TOUCH_INDEX.KEY_SET_X ] != -1 ){
			return( 1 );
		}
		return( 0 );
	}
	public long sys_key_ctrl( int idx , out long up_key )
	{
		int i;
		
		// With no touch for two frames, the analog direction and all held bits are dropped, so
		// nothing can stay held.
		if( touch_posi_ctrl() == 0 ){
			shared_data.analog_key_dir_flg = 0;
			shared_data.analog_key_dir_flg_old = 0;
			shared_data.analog_key_dir_idx_old = 0;

			for( i=0;i<2;i++ ){
				sys_on_key_buff[i] = 0L;
			}
			sys_move_key_to_select_set = 0;
		}
		
		long key = 0L;
		long off_key = 0L;
		long tmp_up_key = 0L;

		for(i=0;i<2;i++){
			key |= sys_on_key_buff[i];
			off_key |= sys_off_key_buff[i];
			tmp_up_key |= up_sys_key_buff[i];
		}
		
		// Example: a key pressed and released since the last call has its bit in both key and
		// off_key, so it goes into end_off_key, stays in key and is reported once. With the up bit
		// from sys_key_button_off it also appears in up_key. A key whose on bit was already
		// cleared keeps only its off bit and is dropped from key.
		end_off_key = key & off_key;
		off_key &= ~end_off_key;
		key &= ~off_key;
		up_key = key & tmp_up_key;
		
		// Off bits are applied to the held bits and then all off and up bits are consumed. The
		// end_off_key bits stay held until sys_key_ctrl_end removes them.
		for(i=0;i<2;i++){
			sys_on_key_buff[i] &= ~off_key;
			sys_off_key_buff[i] = 0x00000000L;
			up_sys_key_buff[i] = 0x00000000L;
		}

 		// While the request wait runs, the buffers are still merged and up_key is still set, but
 		// the key mask returned is -1.
 		if( shared_data.sys_key_req_wait > 0 ){
			shared_data.sys_key_req_wait --;
			return( -1 );
		}
		
		return( key );
	}
	public void sys_key_ctrl_end()
	{
		int i;
		
		// Must follow sys_key_ctrl in the same frame: it removes the keys just reported as
		// released, then ticks the analog pad timers.
		for( i=0;i<2;i++){
			sys_on_key_buff[i] &= ~end_off_key;
		}
		sys_touch_ana_ctrl( 0 );
	}
	public void sys_touch_ana_ctrl( int mode )
	{
		// Counts the analog pad's timers down once a frame. Once the pad is let go and its on-time
		// runs out, a pad shown only on touch (sys_touch_ana_on(0)) drops its anchor.
		if( sys_touch_ana_off_time > 0 ){
			sys_touch_ana_off_time --;
		}
		if( sys_ana_touch_on_time > 0 && sys_button_set_idx[ KEY_DIR_MOVE ] != SYS_KEY_BUTTON_ON ){
			sys_ana_touch_on_time --;
			if( sys_ana_touch_on_time == 0 && sys_ana_touch_on_flg == 1 ){
				sys_ana_touch_set_flg = 0;
			}
		}
	}
	public void sys_touch_ana_on( int mode )
	{
		// 1 keeps the pad shown; 0 lets it hide again when sys_ana_touch_on_time runs out.
		sys_ana_touch_on_flg = 1 + mode;
	}
	public void sys_touch_ana_off()
	{
		// Hides the pad and drops its anchor at once, without waiting for the on-time.
		sys_ana_touch_on_flg = 0;
		sys_ana_touch_set_flg = 0;
	}
	public void sys_key_work_init()
	{
		int i;
		
		// Full reset of the touch state, analog pad state, key buffers and every button slot.
		touch_ctrl_init();
		
		sys_touch_ana_off_time = 10;
		sys_ana_touch_on_flg = 0;
		sys_ana_touch_on_time = 0;
		
		sys_ana_touch_set_flg = 0;
		sys_ana_touch_set_x = 0;
		sys_ana_touch_set_y = 0;
		
		old_last_key_pos_on_x = 0;
		old_last_key_pos_on_y = 0;

		last_key_pos_on_x = 0;
		last_key_pos_on_y = 0;

		// Every off bit starts set and every on bit clear, so nothing is reported until a new
		// press clears its key's off bit.
		sys_on_key_buff[0] = 0x0000000000000000;
		sys_off_key_buff[0] = -1L;

		sys_on_key_buff[1] = 0x0000000000000000;
		sys_off_key_buff[1] = -1L;
		
		last_sys_key_buff[0] = 0x0000000000000000;
		last_sys_key_buff[1] = 0x0000000000000000;

		up_sys_key_buff[0] = 0x0000000000000000;
		up_sys_key_buff[1] = 0x0000000000000000;
		
		sys_key_buff_idx = 0;
		
		key_start_wait_time = new DateTime( 1900 , 1 , 1 , 0 , 0 , 0 , 0 );

		sys_move_key_to_select_set = 0;

		for( int w=0;w<KEY_ALL_WORK_IDX;w++ ){
			// Only the first eight columns and REQ_NUM are reset to -1; the remaining TOUCH_INDEX
			// columns keep their old values.
			for( i=0;i<8;i++ ){
				sys_button_key[w,i] = -1;
			}

			sys_key_ana[w,0] = 0;
			sys_key_ana[w,1] = 0;
			for( i=0;i<3;i++ ){
				for( int l=0;l<2;l++ ){
					sys_button_set_move[w,i,l] = -1;
				}
			}
			
			sys_key_proc[w] = 0;
			sys_key_draw_proc[w] = 0;
			sys_button_set_idx[w] = -1;
			sys_button_key[ w , TOUCH_INDEX.REQ_NUM ] = -1;
		}
		sys_key_req_num_tag( -1 , 0 );

		check_dim_key_init();
		check_dim_key_csr_init();
	}
	public void sys_key_init(int sx , int sy )
	{
		// Subsystems are reset first; the screen size is kept when sx is -1; then the key work is
		// cleared and tilt gets a dead zone of 11 by 9.
		dim_key_work_init();
		icade_init();
		touch_ctrl_init();
		if( sx != -1 ){
			SysScreenSizeX = sx ;
			SysScreenSizeY = sy ;
		}
		sys_key_work_init();
		drag_area_init();
		sys_key_spd_x = sys_key_spd_y = 0;
		sys_katamuki_init( 11,9 );
	}
	private KATAMUKI_KEY katamuki_key = new KATAMUKI_KEY();
	public void sys_katamuki_init( int asobix , int asobiy )
	{
		// asobi is the dead zone in hundredths of g; the first readings only set the base.
		katamuki_key = new KATAMUKI_KEY();
		katamuki_key._key_asobix = asobix;
		katamuki_key._key_asobiy = asobiy;
		katamuki_key._katamuki_key_pos.init_wait = 10;
	}
	public void sys_katamui_sensor_ctrl()
	{
		// Reads the accelerometer once a frame and converts it to hundredths of g, so acc.x 0.25
		// becomes 25.
		KATAMUKI pos = katamuki_key._katamuki_key_pos;
		Vector3 acc = Input.acceleration;
		pos.x = acc.x;
		pos.y = acc.y;
		pos.z = acc.z;
		katamuki_key.now_degx = (short)( acc.x * 100 );
		katamuki_key.now_degy = (short)( acc.y * 100 );
		// For the first 10 frames after sys_katamuki_init, the current tilt becomes the base and
		// no direction is produced.
		if( pos.init_wait > 0 ){
			pos.init_wait --;
			katamuki_key.base_degx = katamuki_key.now_degx;
			katamuki_key.base_degy = katamuki_key.now_degy;
			return;
		}
		// Tilt past the dead zone from the base gives a direction, used while the touch pad gives
		// none.
		int dx = katamuki_key.now_degx - katamuki_key.base_degx;
		int dy = katamuki_key.now_degy - katamuki_key.base_degy;
		long key = 0;
		if( dx > katamuki_key._key_asobix ){
			key |= 64;
		}else if( dx < -katamuki_key._key_asobix ){
			key |= 128;
		}
		if( dy > katamuki_key._key_asobiy ){
			key |= 1;
		}else if( dy < -katamuki_key._key_asobiy ){
			key |= 8;
		}
		katamuki_key._katamuki_key = key;
		if( shared_data.analog_key_dir_flg == 0 ){
			shared_data.analog_key_dir_flg = key;
		}
	}

	//-----------------------------------------------------------
	//-----------------------------------------------------------
	public void sys_key_all_draw_proc()
	{
		for(int i=0;i<KEY_ALL_WORK_IDX;i++){
			switch( sys_key_draw_proc[i] ){
			case 0 :
				break;
			case 1 :
				break;
			case 2 :
				break;
			}
		}
	}
	public void sys_key_req( int key_dir , int x , int y , int szx , int szy , int draw_prog , int proc_prog )
	{
		// When sys_key_req_hosei_flg is set, a button narrower or shorter than USER_KEY_BUTTON_MAX
		// is grown to that size around the same centre. A 40-wide button at x 100 starts at 100 -
		// (def-40)/2. Sizes of -1, as used for releases, pass through unchanged.
		int chg_x = (int)(x);
		int chg_y = (int)(y);
			
		int chg_szx = (int)(szx);
		int chg_szy = (int)(szy);

		if( gameLibWork.sys_key_req_hosei_flg != 0 ){
			int def = USER_KEY_BUTTON_MAX;
			if( 0 < szx && szx < def ){
				chg_x -= (def - szx) / 2;
				chg_szx = def;
			}
			if( 0 < szy && szy < def ){
				chg_y -= (def - szy) / 2;
				chg_szy = def;
			}
		}
		
		sys_key_req_sub( key_dir , chg_x , chg_y , chg_szx , chg_szy , 0 , 0 , draw_prog , proc_prog );
	}
	public void sys_key_reqS( int key_dir , int x , int y , int szx , int szy , int draw_prog , int proc_prog )
	{
		// Takes half-scale coordinates and doubles every position and size before the normal
		// request.
		sys_key_req( key_dir , x * 2 , y * 2 , szx * 2 , szy * 2 , draw_prog , proc_prog );
	}
	//-----------------------------------------------------------
	public void sys_key_req_ana( int key_dir , int x , int y , int szx , int szy , int ana_x , int ana_y , int draw_prog , int proc_prog )
	{
		// Analog areas skip the size enlargement and carry their analog extents.
		sys_key_req_sub( key_dir , x , y , szx , szy , ana_x , ana_y , draw_prog , proc_prog );
	}
	//-----------------------------------------------------------
	public void sys_key_req_sub( int key_dir , int x , int y , int szx , int szy , int ana_x , int ana_y , int draw_prog , int proc_prog )
	{
		int i,key_set_flg;
		int sx,sy,ex,ey;
		
		sx = x;
		sy = y;
	
		ex = szx;
		ey = szy;
	
		int eax = ana_x;
		int eay = ana_y;
		
		int ofx,ofy;

		int chk_idx_st , chk_idx_ed;
		// Negative key_dir covers every slot below KEY_DIR_MAX: -2 only marks the slots, -3
		// releases the marked ones, and -1, -5 and other values fall through to the loop with the
		// given rectangle. With all four values at -1 that releases every slot, and -5 leaves the
		// key buffers untouched.
		if( key_dir < 0 ){
			chk_idx_st = 0;
			chk_idx_ed = KEY_DIR_MAX;
			switch( key_dir ){
			case -5 :
			case -1 :
				break;
			case -2 :
				for( i=chk_idx_st ; i<chk_idx_ed ; i++ ){
					sys_req_release_req[i] = 1;
				}
				return;
			case -3 :
				for( i=chk_idx_st ; i<chk_idx_ed ; i++ ){
					if( sys_req_release_req[i] != 0 ){
						sys_key_req( i , -1 , -1 , -1 , -1 , 0 , 0 );
						sys_req_release_req[i] = 0;
					}
				}
				return;
			}
		}else{
			// The draw offset is added only to a real rectangle, so an all -1 release request
			// stays recognisable.
			if( x != -1 || y != -1 || szx != -1 || szy != -1 ){
				x += (int)(draw_ofx);
				y += (int)(draw_ofy);
			}
			sx = x;
			sy = y;
			
			chk_idx_st = key_dir;
			chk_idx_ed = key_dir + 1;
		}
		
		for( i=chk_idx_st ; i<chk_idx_ed ; i++ ){
			ofx = ofy = 0;

			x = sx;
			y = sy;

			szx = ex;
			szy = ey;
		
			ana_x = eax;
			ana_y = eay;

			sys_req_release_req[i] = 0;

			key_set_flg = 0;
			// A slot that was free gets its held state reset, so it cannot inherit
			// SYS_KEY_BUTTON_ON from an earlier button.
			if( sys_button_key[ i , TOUCH_INDEX.KEY_SET_X ] == -1 ){
				key_set_flg = 1;
			}
			
			if( x != -1 || y != -1 || szx != -1 || szy != -1 ){
				ofx = 0;
				ofy = 0;
				// Clips the rectangle at the screen's left and top edge and keeps the cut amount
				// as a positive offset. Example: screen_ofx 88 and x -100 give a cut of -12, so
				// the width shrinks by 12, x becomes -88 and KEY_OFS_X becomes 12.
				if( x < -screen_ofx ){
					szx += ( x - -screen_ofx );
					ofx = ( x - -screen_ofx );
					x = -screen_ofx;
				}
				if( y < -screen_ofy ){
					szy += ( y - -screen_ofy );
					ofy = ( y - -screen_ofy );
					y = -screen_ofy;
				}
			}else{
				// Release path: analog slots clear their gauges and tracking point, and the move
				// area clears its direction.
				if( KEY_DIR_ANA_ALL <= i && i <= KEY_DIR_ANA_ALL4 ){
					int s = i - KEY_DIR_ANA_ALL;
					gameWork.analog_gage_x = 0;
					shared_data.analog_gage_y = 0;
					shared_data.analog_gage_x_w[s] = 0;
					shared_data.analog_gage_y_w[s] = 0;
					sys_button_set_move[ i , 2 , 0 ] = -1;
					sys_button_set_move[ i , 2 , 1 ] = -1;
				}else if( i == KEY_DIR_MOVE ){
					shared_data.analog_key_dir_flg = 0;
					shared_data.analog_key_dir_flg_old = 0;
					shared_data.analog_key_dir_idx_old = 0;
				}
				// The off bit is set and the on bit cleared in both entries, so a released button
				// is not reported by sys_key_ctrl.
				if( key_dir != -5 ){
					sys_off_key_buff[0] |= key_idx_flg_tbl[i];
					sys_off_key_buff[1] |= key_idx_flg_tbl[i];

					sys_on_key_buff[0] &= ~(key_idx_flg_tbl[i]);
					sys_on_key_buff[1] &= ~(key_idx_flg_tbl[i]);
				}
			}
			sys_button_key[ i , TOUCH_INDEX.KEY_ORG_X ] = x;
			sys_button_key[ i , TOUCH_INDEX.KEY_ORG_Y ] = y;
			sys_button_key[ i , TOUCH_INDEX.KEY_ORG_WIDTH ] = szx;
			sys_button_key[ i , TOUCH_INDEX.KEY_ORG_HEIGHT ] = szy;
			sys_button_key[ i , TOUCH_INDEX.KEY_OFS_X ] = -ofx;
			sys_button_key[ i , TOUCH_INDEX.KEY_OFS_Y ] = -ofy;
			// KEY_SET_X holds -1 after a release, which is the free-slot marker every hit test
			// checks.
			sys_button_key[ i , TOUCH_INDEX.KEY_SET_X ] = x;
			sys_button_key[ i , TOUCH_INDEX.KEY_SET_Y ] = y;

			sys_key_ana[i,0] = ana_x;
			sys_key_ana[i,1] = ana_y;

			sys_button_key[ i , TOUCH_INDEX.KEY_SIZE_X ] = szx;
			sys_button_key[ i , TOUCH_INDEX.KEY_SIZE_Y ] = szy;

			if( key_set_flg != 0 ){
				sys_button_set_idx[i] = -1;
			}

			sys_key_proc[i] = proc_prog;
			sys_key_draw_proc[i] = draw_prog;
			
			sys_button_key[ i , TOUCH_INDEX.KEY_DIR ] = key_dir;
			sys_button_key[ i , TOUCH_INDEX.REQ_NUM ] = sys_key_req_num;
			sys_button_key[ i , TOUCH_INDEX.REQ_TAG ] = sys_key_req_tag;
			sys_button_key[ i , TOUCH_INDEX.KEY_STAT ] = 2;
		}
		sys_key_req_num_tag( -1 , 0 );
	}
	
	public void sys_key_req_init()
	{
		
		touch_ctrl_init();
		
		// Each registered button gets SYS_KEY_BUTTON_OFF from its handler, so none is left
		// pressed. The registrations stay, and the buffers return to their initial all-off state.
		for( int i=0;i<KEY_ALL_WORK_IDX;i++ ){
			if( sys_button_key[i,0] != -1 ){
				switch( sys_key_proc[i] ){
				case 0 :
					break;
				case 1 :
					key_on_proc_menu( i , SYS_KEY_BUTTON_OFF );
					break;
				case 2 :
					key_on_proc( i , SYS_KEY_BUTTON_OFF );
					break;
				case 3 :
					key_on_proc_ana( i , SYS_KEY_BUTTON_OFF );
					break;
				case 4 :
					key_on_proc_ana_d( i , SYS_KEY_BUTTON_OFF );
					break;
				default :
					break;
				}
			}
		}

		sys_on_key_buff[0] = 0x0000000000000000;
		sys_off_key_buff[0] = -1L;

		sys_on_key_buff[1] = 0x0000000000000000;
		sys_off_key_buff[1] = -1L;
		
		last_sys_key_buff[0] = 0x0000000000000000;
		last_sys_key_buff[1] = 0x0000000000000000;

		up_sys_key_buff[0] = 0x0000000000000000;
		up_sys_key_buff[1] = 0x0000000000000000;
		shared_data.sys_key_req_wait = 0;
	}
	public void key_buf_clear()
	{
		// Drops every key held or pending, as after a suspend; the registered buttons stay.
		for( int i=0;i<2;i++ ){
			sys_on_key_buff[i] = 0x0000000000000000;
			sys_off_key_buff[i] = -1L;
			last_sys_key_buff[i] = 0x0000000000000000;
			up_sys_key_buff[i] = 0x0000000000000000;
		}
		shared_data.analog_key_dir_flg = 0;
		shared_data.analog_key_dir_flg_old = 0;
		backKeyTrg = 0;
		menuKeyTrg = 0;
	}
	
	public void sys_key_release( int key_dir )
	{
		// Out-of-range slots are ignored. Unlike a release through sys_key_req, the key buffers,
		// sys_button_set_idx and the draw kind are left as they are.
		int i=key_dir;
		if( 0<=i && i<KEY_ALL_WORK_IDX ){
			for( int l=0;l<8;l++ ){
				sys_button_key[i,l] = -1;
			}
			for( int s=0;s<3;s++ ){
				for( int j=0;j<2;j++ ){
					sys_button_set_move[i,s,j] = -1;
				}
			}
			sys_key_proc[i] = 0;
		}
	}
	
	public void sys_key_button_on( int x , int y , int mode )
	{
		int i,j,k;
		int idx;
		
		// idx is a touch slot, 0 for the move area and 1 elsewhere, and it indexes the per-touch
		// arrays below.
		idx = touch_posi_idx_chk( x , y , mode );
		if( idx == -1 ){
			return;
		}
		// Presses are ignored while the request wait from sys_key_ctrl runs.
		if( shared_data.sys_key_req_wait != 0 ){
			return;
		}
		
		{
			j=x;
			k=y;
			if( idx != -1 ){
				// A non-zero mode is a real press that records the touch point. Mode 0 only
				// collects the bits of every button under the point into in_key_work, with no
				// handlers and no buffer changes.
				if( mode != 0 ){
					sys_buton_old_posi[ idx , 0 ] = j;
					sys_buton_old_posi[ idx , 1 ] = k;
					sys_buton_old_posi[ idx , 2 ] = -1;

					// A touch caps icade_btn_on_cnt at 2.
					if( icade_btn_on_cnt > 2 ){
						icade_btn_on_cnt = 2;
					}
				}
				// In press mode the first matching slot by index wins, because of the break; in
				// mode 0 every overlapping button is counted.
				for( i=0;i<KEY_ALL_WORK_IDX;i++ ){
					if( sys_button_key[ i , TOUCH_INDEX.KEY_SET_X ] != -1 
							&& sys_button_key[ i , TOUCH_INDEX.KEY_SET_X ] <= j
							&& j <= ( sys_button_key[ i , TOUCH_INDEX.KEY_SET_X ] + sys_button_key[ i , TOUCH_INDEX.KEY_SIZE_X ] ) 
							&& sys_button_key[ i , TOUCH_INDEX.KEY_SET_Y ] <= k 
							&& k <= ( sys_button_key[ i , TOUCH_INDEX.KEY_SET_Y ] + sys_button_key[ i , TOUCH_INDEX.KEY_SIZE_Y ] ) ){
						if( mode != 0 ){
							sys_buton_old_posi[idx,2]=i;
							
							sys_button_set_move[ i , 0 , 0 ] = j;
							sys_button_set_move[ i , 0 , 1 ] = k;
							sys_button_set_move[i,1,0] = -1;
							sys_button_set_move[i,1,1] = -1;
							// The tracking point is set only on a fresh press, not when the button
							// is already held.
							if( sys_button_set_idx[i] == -1 ){
								sys_button_set_move[i,2,0] = j;
								sys_button_set_move[i,2,1] = k;
							}

							switch( sys_key_proc[i] ){
							case 0 :
								break;
							case 1 :
								key_on_proc_menu( i , SYS_KEY_BUTTON_ON );
								break;
							case 2 :
								key_on_proc( i , SYS_KEY_BUTTON_ON );
								break;
							case 3 :
								key_on_proc_ana( i , SYS_KEY_BUTTON_ON );
								break;
							case 4 :
								key_on_proc_ana_d( i , SYS_KEY_BUTTON_ON );
								break;
							}
							// The off bit is cleared in both entries and the on bit set in the
							// current one, so the next sys_key_ctrl reports the key as held.
							sys_off_key_buff[(int)(sys_key_buff_idx)]&=~key_idx_flg_tbl[i];
							sys_off_key_buff[(int)((sys_key_buff_idx + 1L)&1L)]&=~key_idx_flg_tbl[i];
							sys_on_key_buff[(int)(sys_key_buff_idx)]|=key_idx_flg_tbl[i];
							last_sys_key_buff[idx] = key_idx_flg_tbl[i];

							sys_button_set_idx[i] = SYS_KEY_BUTTON_ON;
							break;
							
						}else{
							in_key_work |= key_idx_flg_tbl[ i ];
						}
					}
				}
			}
		}
	}
	// Runs button i's handler kind (sys_key_proc) for the touch event mode.
	private void sys_key_proc_call( int i , int mode )
	{
		switch( sys_key_proc[i] ){
		case 1 :
			key_on_proc_menu( i , mode );
			break;
		case 2 :
			key_on_proc( i , mode );
			break;
		case 3 :
			key_on_proc_ana( i , mode );
			break;
		case 4 :
			key_on_proc_ana_d( i , mode );
			break;
		}
	}

	// The touch slot of the held button whose touch was last nearest (x, y), or -1: a move or a
	// release belongs to it.
	private int sys_key_button_held( int x , int y )
	{
		int i,n,d;
		int idx = -1;
		int dm = 0;

		// Uses Manhattan distance, with ties going to slot 0. Example: slot 0 at (100,500), slot 1
		// at (800,500) and a point at (790,480) give 710 and 30, so slot 1 is chosen.
		for( n=0;n<2;n++ ){
			i = sys_buton_old_posi[ n , 2 ];
			if( i != -1 && sys_button_set_idx[i] == SYS_KEY_BUTTON_ON ){
				d = Math.Abs( sys_buton_old_posi[ n , 0 ] - x ) + Math.Abs( sys_buton_old_posi[ n , 1 ] - y );
				if( idx == -1 || d < dm ){
					idx = n;
					dm = d;
				}
			}
		}
		return idx;
	}

	public void sys_key_button_move( int x , int y , int mode )
	{
		int i,n;
		// A move with no held button nearby does nothing.
		int idx = sys_key_button_held( x , y );

		if( idx == -1 ){
			return;
		}
		i = sys_buton_old_posi[ idx , 2 ];
		sys_buton_old_posi[ idx , 0 ] = x;
		sys_buton_old_posi[ idx , 1 ] = y;
		// [1] is the last move point and [2] follows the touch while the button is held.
		sys_button_set_move[ i , 1 , 0 ] = x;
		sys_button_set_move[ i , 1 , 1 ] = y;
		sys_button_set_move[ i , 2 , 0 ] = x;
		sys_button_set_move[ i , 2 , 1 ] = y;
		n = SYS_KEY_BUTTON_MOVE;
		// Leaving the rectangle, with edges inclusive as in the press test, turns the move into
		// SYS_KEY_BUTTON_MOVE_END.
		if( x < sys_button_key[ i , TOUCH_INDEX.KEY_SET_X ]
				|| x > ( sys_button_key[ i , TOUCH_INDEX.KEY_SET_X ] + sys_button_key[ i , TOUCH_INDEX.KEY_SIZE_X ] )
				|| y < sys_button_key[ i , TOUCH_INDEX.KEY_SET_Y ]
				|| y > ( sys_button_key[ i , TOUCH_INDEX.KEY_SET_Y ] + sys_button_key[ i , TOUCH_INDEX.KEY_SIZE_Y ] ) ){
			n = SYS_KEY_BUTTON_MOVE_END;
		}
		sys_key_proc_call( i , n );
		// Sliding off the button lets it go without an up, so it gives no trigger.
		if( n == SYS_KEY_BUTTON_MOVE_END ){
			// Only an off bit remains and both on bits are cleared, so sys_key_ctrl reports
			// neither held nor up.
			sys_off_key_buff[(int)(sys_key_buff_idx)] |= key_idx_flg_tbl[i];
			sys_on_key_buff[0] &= ~key_idx_flg_tbl[i];
			sys_on_key_buff[1] &= ~key_idx_flg_tbl[i];
			last_sys_key_buff[idx] = 0;
			sys_button_set_idx[i] = -1;
			sys_buton_old_posi[ idx , 2 ] = -1;
		}
	}

	public void sys_key_button_off( int x , int y , int mode )
	{
		int i;
		// A release is matched to the held button nearest the point; with none held nothing
		// happens.
		int idx = sys_key_button_held( x , y );

		if( idx == -1 ){
			return;
		}
		i = sys_buton_old_posi[ idx , 2 ];
		// The release point is the last move point, as the handlers read it.
		sys_button_set_move[ i , 1 , 0 ] = x;
		sys_button_set_move[ i , 1 , 1 ] = y;
		sys_key_proc_call( i , SYS_KEY_BUTTON_OFF );
		// Off with up: sys_key_ctrl reports the key once more and key_ctrl makes it joyTrg.
		sys_off_key_buff[(int)(sys_key_buff_idx)] |= key_idx_flg_tbl[i];
		up_sys_key_buff[(int)(sys_key_buff_idx)] |= key_idx_flg_tbl[i];
		// Frees the touch slot and the held state, so later moves and releases no longer find this
		// button.
		last_sys_key_buff[idx] = 0;
		sys_button_set_idx[i] = -1;
		sys_buton_old_posi[ idx , 2 ] = -1;
	}
}
