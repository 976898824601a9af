/*
 * Gathers the game shell's platform glue: screen capture, movie playback, a native web view whose
 * pixel margins are worked out from the letterboxed game view, and counted analytics events built
 * from a per-event string table. Events sent by index go out through Unity Analytics only when
 * sys_save[KEY_DIR_SHARP] is nonzero. notify_req queues notices in a ring of ten, and each
 * notify_ctrl call moves them one step as they slide in and out at the top of the screen. Log
 * lines build up in a static list that is written to numbered files of up to 1000 lines. g2d_init
 * and g2d_camera_init set up the 2D layer cameras and the view_scale that the capture and web view
 * code reuse.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using UnityEngine.Analytics;
using UnityStandardAssets.ImageEffects;

public partial class gameSystem
{
	/// <summary>
	/// Pixels per game unit, set by g2d_camera_init as the smaller of the width and height ratios.
	/// </summary>
	private float view_scale;
	/// <summary>
	/// Letterbox offsets in pixels of the fitted game area, from g2d_camera_init.
	/// </summary>
	private float view_x, view_y;
	/// <summary>
	/// Last result of the native network check; network_act_chk returns it again for any mode but
	/// 0.
	/// </summary>
	private bool network_act;
	/// <summary>
	/// Nonzero while a news window request is open, so the window is requested once and released
	/// once.
	/// </summary>
	private int news_flg;
	/// <summary>
	/// 0 idle, 1 set by web_view_req so the next web_view_ctrl opens the view, 2 view open, 3 no
	/// connection and the error box shown.
	/// </summary>
	private int web_view_ctrl_pha;
	private string web_view_url;
	/// <summary>
	/// Pixel margins from the left, top, right and bottom window edges, handed to webViewReq.
	/// </summary>
	private int web_view_ml, web_view_mt, web_view_mr, web_view_md;
	/// <summary>
	/// The web view rect in game coordinates, used only to draw the frame and the error box.
	/// </summary>
	private int web_view_window_x, web_view_window_y, web_view_window_w, web_view_window_h;
	/// <summary>
	/// notify_req writes at notify_req_idx and notify_ctrl reads at notify_draw_idx, both wrapping
	/// at 10; notify_req_cnt counts notices not yet finished.
	/// </summary>
	private string[] notify_tit = new string[10];
	private string[] notify_mes = new string[10];
	private string notify_draw_tit;
	private string notify_draw_mes;
	private int notify_draw_idx, notify_req_idx, notify_req_cnt, notify_pha, notify_wait;
	/// <summary>
	/// notify_y slides between -notify_h and notify_dy by notify_spd per step; notify_th and
	/// notify_mh are the title and message band heights.
	/// </summary>
	private int notify_x, notify_y, notify_dy, notify_spd, notify_w, notify_h, notify_th, notify_mh;
	private int n_icon_x, n_icon_w;
	// characters a typed name may not hold: '%' starts a text code and '\n' a new line (_code_drawString)
	public static string without_string = "%\n";
	/// <summary>
	/// 1 for each of cameras 1–9 switched on by a plain enable call; modes -2 and -3 read it
	/// without changing it, so a later enable(-2) restores the same set.
	/// </summary>
	private int[] gcam_tbl_en = new int[10];
	/// <summary>
	/// Pending log lines shared by LogFile and _LogFile, null before the first line and after
	/// LogOut; log_file_cnt numbers the file the list will go to.
	/// </summary>
	private static ArrayList logfile;
	private static int log_file_cnt;
	/// <summary>
	/// Slots 0 to analytics_item_cnt-1 pair an analytics event with its summed count, at most
	/// KEY_ALL_WORK_IDX distinct events.
	/// </summary>
	private int[] analytics_item_req_idx = new int[KEY_ALL_WORK_IDX];
	private int[] analytics_item_req_val = new int[KEY_ALL_WORK_IDX];
	private int analytics_item_cnt;
	// events 0-119: category, action (the event name), label (the parameter key), value ({0} takes the number)
	private string[][] analytics_send_str = Enumerable.Range(0, KEY_ALL_WORK_IDX).Select(i => new string[]{ "game", "event" + i, "value", "{0}" }).ToArray();
	// paid items {-, -, item, count sold together}: item 479, the ticket gatya category 2 counts, singly;
	// and per row {analytics event, 1: sent}, ending at -1
	private int[,] kakin_item_para = new int[,]{ { 0, 0, 479, 1 } };
	/// <summary>
	/// With these tables, item 479 bought with base count 1 is tallied under event 1; any other
	/// item or base count matches no row.
	/// </summary>
	private int[][] analytics_item_send_idx_tbl = new int[][]{ new int[]{ 1, 1 }, new int[]{ -1, 0 } };
	/// <summary>
	/// For each opt_chg_chk_tbl row, the two values captured by analytics_option_change_chk_start
	/// for later comparison.
	/// </summary>
	private sbyte[][] analytics_option_mem;
	// {sys_save offset, offset, rule, analytics event} ending at -1: no option change is reported
	private int[][] opt_chg_chk_tbl = new int[][]{
		new int[]{ -1, -1, 0, 0 },
	};

	/***************************
	  初期化
	 ***************************/
	public void init_start_end() {
		// Frees the font texture in slot KEY_DIR_3, marks the slot empty with -1, then sets
		// GSYS.res_unload_req_flg.
		deleteTexture2(shared_data.sys_tex_font[KEY_DIR_3]);
		shared_data.sys_tex_font[KEY_DIR_3] = -1;
		GSYS.res_unload_req_flg = 1;
	}


	/***************************
	  ムービー
	 ***************************/
	public void play_movie(string fname) {
		// AspectFill keeps the movie's aspect ratio and crops to fill the screen, while Fill
		// stretches it; mv_nexus_flg picks which one is used.
		Glb.Wk.mv_req_flg = 1;
		if (Glb.Wk.mv_nexus_flg == 0) {
			//PC
			Handheld.PlayFullScreenMovie(fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
		} else {
			//Nexus5
			Handheld.PlayFullScreenMovie(fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.Fill);
		}
	}


	/***************************
	  スクリーンキャプチャ
	 ***************************/
	public void screen_capture() {
		// ReadPixels copies from the active render target at the moment of the call, so the
		// texture holds whatever has been drawn by then; Apply uploads it, and the texture stays
		// in tex_tbl slot 298 until screen_capture_delete.
		Texture2D tex = new Texture2D(camera.pixelWidth, camera.pixelHeight, TextureFormat.ARGB32, false);
		tex.ReadPixels(new Rect(0, 0, camera.pixelWidth, camera.pixelHeight), 0, 0);
		tex.Apply();
		tex_tbl[298] = tex;
	}


	public void capture_draw_start() {
		// Gives the camera the whole window with a half-height equal to half the pixel height, so
		// one world unit maps to one screen pixel while capturing; the clip is widened to match.
		gcam.GetComponent<Camera>().rect  = new Rect(0f, 0f, 1f, 1f);
		gcam.GetComponent<Camera>().orthographicSize = camera.pixelHeight / 2.0f;
		gcam.GetComponent<Camera>().transform.position = new Vector3(camera.pixelWidth / 2.0f, camera.pixelHeight / 2.0f, 5000.0f);

		setClip2(0, 0, camera.pixelWidth, camera.pixelHeight);
	}

	public void capture_draw_end() {
		float x, y, w, h;

		// Flushes the draws queued in pixel space before the camera goes back to the letterboxed
		// view, e.g. a 960x640 screen at scale 1.5 in a 1600x960 window gives w 1440, h 960, x 80,
		// y 0.
		req_flush(1);
		g2d_req_init(layer_zoom[cam_layer], -1);

		w = screen_width * view_scale;
		h = screen_height * view_scale;
		x = (camera.pixelWidth - w) / 2;
		y = (camera.pixelHeight - h) / 2;
		gcam.GetComponent<Camera>().rect  = new Rect(x / camera.pixelWidth, y / camera.pixelHeight, w / camera.pixelWidth, h / camera.pixelHeight);
		gcam.GetComponent<Camera>().orthographicSize = (int)(screen_height / 2);
		gcam.GetComponent<Camera>().transform.position = new Vector3((int)(screen_width / 2), (int)(screen_height / 2), 5000.0f);

		setClip(0, 0, screen_width, screen_height);
	}

	public void screen_capture_delete() {
		tex_tbl[298] = null;
	}

	/***************************
	     課金確認
	 ***************************/
	private bool story_buy_chk() {
		bool result;

		// Returns the native purchase check for the fixed product code.
		result = Binding.priritec_buy_item_chk("kemcoit01320000");

		return result;
	}


	/***************************
	  暗号化resourceチェック
	 ***************************/
	private int crack_chk() {
		int result;

		// The native check runs between the plugin reset and end calls, like otoiawase_req.
		Binding.priritec_plugin_reset();
		result = Binding.crack_chk();
		Binding.priritec_plugin_end();

		return result;
	}


	/***************************
	  エクスペリアプレイ チェック
	 ***************************/
	private int xplay_chk() {
		int result;

		result = Binding.xplay_chk();

		return result;
	}


	/***************************
	  エクスペリアプレイ key チェック
	 ***************************/
	private int xplay_key_chk() {
		int result;

		result = Binding.xplay_key_chk();

		return result;
	}

	/***************************
	  ネット接続チェック
	 ***************************/
	private bool network_act_chk(int mode) {
		// Mode 0 queries natively and caches the answer; any other mode returns the cached value
		// with no new query; web_view_ctrl passes 0 for a fresh check.
		if ( mode == 0 ) {
			network_act = Binding.netWorkCheck();
		}

		return network_act;
	}

	/***************************
	  ブラウザ起動
	 ***************************/
	private int jump_web_page2(string url, string err_url) {
		string path;

		// Calls the pause handler with true before handing off to the browser; the result is 0 in
		// every case.
		GSYS.OnApplicationPauseSub(true);

		path = url;
		Application.OpenURL(path);

		return 0;
	}


	/***************************
	  お問い合わせ
	 ***************************/
	private void otoiawase_req() {
		// Brackets the native inquiry request, made with a fixed code, between plugin reset and
		// end.
		Binding.priritec_plugin_reset();

		Binding.otoiawase_req("AD01320000");

		Binding.priritec_plugin_end();
	}


	/***************************
	  news window
	 ***************************/
	private void news_window_init() {
		news_flg = 0;
	}

	private void news_window_ctrl() {
		int x, y;
		// The first call asks for the window at x screen_ofx+4, 100 pixels above the bottom of the
		// camera's pixel area; the flag keeps later calls idle until a release. The plugin reset
		// here pairs with the end call in the release methods.
		if ( news_flg == 0 ) {
			x = screen_ofx + 4;
			y = camera.pixelHeight - 100;
			news_flg = 1;
			Binding.priritec_plugin_reset();
			Binding.news_req(x, y);
		}
	}
	
	public void news_window_release() {
		// Acts only while a window is open; news_window_release2 does the same through a different
		// native release call.
		if ( news_flg != 0 ) {
			Binding.news_release();
			Binding.priritec_plugin_end();
			news_flg = 0;
		}
	}

	public void news_window_release2() {
		if ( news_flg != 0 ) {
			Binding.news_release2();
			Binding.priritec_plugin_end();
			news_flg = 0;
		}
	}


	/***************************
	  web page
	 ***************************/
	private int web_view_ctrl(GameLib app) {
		int result = 0;

		// Called once per frame; returns 1 only on the call where soft key 1 closes the view,
		// otherwise 0, and phase 0 does nothing.
		switch ( web_view_ctrl_pha ) {
		case 1:
			//通信チェック
			if ( network_act_chk(0) == true ) {
				GSYS.webViewReq(web_view_url, web_view_ml, web_view_mt, web_view_mr, web_view_md);
				web_view_ctrl_pha = 2;
			} else {
				web_view_ctrl_pha = 3;
			}
			break;
		case 2:
			// Only one action runs per frame, checked in this order: soft key 1 closes, then
			// PageUp or the up arrow scrolls up, then PageDown or the down arrow scrolls down.
			if ( (app.joyTrg & _KEY_DIR_SOFT1) != (long)0 ) {
				GSYS.webViewExit();
				web_view_ctrl_pha = 0;
				result = 1;
			} else if ( Input.GetKeyDown(KeyCode.PageUp) || Input.GetKeyDown(KeyCode.UpArrow) ) {
				GSYS.webViewPageUp();
			} else if ( Input.GetKeyDown(KeyCode.PageDown) || Input.GetKeyDown(KeyCode.DownArrow) ) {
				GSYS.webViewPageDown();
			}
			break;
		case 3:
			// Nothing was opened natively in phase 3, but webViewExit is still called before
			// returning 1.
			if ( (app.joyTrg & _KEY_DIR_SOFT1) != (long)0 ) {
				GSYS.webViewExit();
				web_view_ctrl_pha = 0;
				result = 1;
			}
			break;
		}

		return result;
	}

	private void web_view_ctrl_draw(GameLib app) {
		int w, h, x, y;

		int menu_w = 10;
		int dy = KEY_DIR_SC_UP;

		// The frame reaches menu_w=10 units past the window on every side, e.g. a 400x300 window
		// at (100,50) gives a 420x320 fill at (90,40) in colour 0x99000000.
		w = web_view_window_w + (menu_w * 2);
		h = web_view_window_h + (menu_w * 2);
		x = web_view_window_x - menu_w;
		y = web_view_window_y - menu_w;
		fillRectRGB(x, y, w, h, unchecked((int)0x99000000), 0, 1);

		switch ( web_view_ctrl_pha ) {
		// Phase 3 draws a white box with the black no-connection message centred at x 480, raised
		// by KEY_DIR_SC_UP from the box's mid height.
		case 3:
			w = web_view_window_w;
			h = web_view_window_h;
			x = web_view_window_x;
			y = web_view_window_y;
			__setColor(app, 0xffffff);
			fillRect(x, y, w, h);
			__setColor(app, 0x000000);
			drawStringCenter("通信できませんでした。通信状況をご確認ください。", 480, y + (h / 2) - dy);
			break;
		default:
			break;
		}
	}

	private void web_view_req(string url, int mx, int my, int mw, int mh) {
		int ml, mt, mr, md;
		int mx1, my1, mx2, my2;
		float tmp_mx1, tmp_my1, tmp_mx2, tmp_my2;
		int w, h;
		float tmp_w, tmp_h;
		float tmp_view_scale;

		//手動で計算
		//native側でWebのサイズ取得できない
		tmp_view_scale = view_scale;
		float dw, dh;
		float mg_w, mg_h;
		// The fitted game area in pixels is the screen size times view_scale, rounded; mg_w and
		// mg_h are the letterbox bars, clamped at 0 when the area overflows the window.
		dw = Glb.Wk.main_camear.pixelWidth;
		dh = Glb.Wk.main_camear.pixelHeight;
		w = screen_width;
		h = screen_height;
		tmp_w = (float)(System.Math.Round(w * tmp_view_scale));
		tmp_h = (float)(System.Math.Round(h * tmp_view_scale));
		mg_w = (dw - tmp_w) / 2;
		if ( mg_w < 0 ) mg_w = 0;
		mg_h = (dh - tmp_h) / 2;
		if ( mg_h < 0 ) mg_h = 0;

		//左・上
		tmp_mx1 = (float)(System.Math.Round(mx * tmp_view_scale));
		tmp_my1 = (float)(System.Math.Round((my+screen_ofy) * tmp_view_scale));
		// Example: screen 960x640, view_scale 1.5, window 1600x960 gives mg_w 80 and mg_h 0; a
		// rect at (100,50) with screen_ofy 0 gets left margin 150+80=230 and top margin 75.
		mx1 = (int)(tmp_mx1 + mg_w);
		my1 = (int)(tmp_my1 + mg_h);

		//右・下
		tmp_mx2 = (float)(System.Math.Round((mx+mw) * tmp_view_scale));
		tmp_my2 = (float)(System.Math.Round((my+mh+screen_ofy) * tmp_view_scale));

		//ここから計算
		mx2 = (int)(dw - (tmp_mx2 + mg_w));
		// Right and bottom margins are measured from the far edges: a 400x300 rect at (100,50)
		// ends at 750+80=830 and 525, giving margins 1600-830=770 and 960-525=435.
		my2 = (int)(dh - (tmp_my2 + mg_h));

		ml = mx1;
		mt = my1;
		mr = mx2;
		md = my2;

		// The drawing rect shifts x by -screen_ofx but leaves y unshifted, while the margins above
		// add screen_ofy to y. Phase 1 is set last so the next web_view_ctrl call opens the view.
		web_view_window_x = mx + (- screen_ofx);
		web_view_window_y = my + (  0          );
		web_view_window_w = mw;
		web_view_window_h = mh;

		web_view_url = url;
		web_view_ml = ml;
		web_view_mt = mt;
		web_view_mr = mr;
		web_view_md = md;
		web_view_ctrl_pha = 1;
	}


	private void web_view_exit() {
		GSYS.webViewExit();
	}


	private void web_view_pageUp() {
		GSYS.webViewPageUp();
	}


	private void web_view_pageDown() {
		GSYS.webViewPageDown();
	}

	// The native web view. There is none on this machine: these keep what was asked of it (the
	// page, its margins, whether it is open, and the pages scrolled).
	private static string web_view_req_url;
	private static int[] web_view_req_margin = new int[4];
	private static bool web_view_req_open;
	private static int web_view_req_page;

	/// <summary>
	/// Records the request, then resets the scroll count to 0 and marks the view open.
	/// </summary>
	public static void webViewReq(string url, int ml, int mt, int mr, int md) {
		web_view_req_url = url;
		web_view_req_margin[0] = ml;
		web_view_req_margin[1] = mt;
		web_view_req_margin[2] = mr;
		web_view_req_margin[3] = md;
		web_view_req_page = 0;
		web_view_req_open = true;
	}

	public static void webViewExit() {
		web_view_req_open = false;
	}

	public static void webViewPageUp() {
		// Scrolling counts only while the view is open; the count never goes below 0, and PageDown
		// has no upper limit.
		if ( web_view_req_open && web_view_req_page > 0 ) {
			web_view_req_page--;
		}
	}

	public static void webViewPageDown() {
		if ( web_view_req_open ) {
			web_view_req_page++;
		}
	}


	/***************************
	  ANALYTICS アイテム送信
	 ***************************/
	private void analytics_item_init() {
		// Empties every slot (event -1, count 0); analytics_item_send calls this again after
		// sending.
		for ( int i=0; i<KEY_ALL_WORK_IDX; i++ ) {
			analytics_item_req_idx[i] = -1;
			analytics_item_req_val[i] = 0;
		}
		analytics_item_cnt = 0;
	}

	private int analytics_item_send_idx_tbl_idx_get(int num, int base_cnt) {
		int i;
		int idx = -1;
		// The search stops at the -1 sentinel or at the end of kakin_item_para, whichever comes
		// first; a row matches when both item and base count are equal and its send flag is 1. The
		// result is that row's index, or -1.
		for ( i=0; analytics_item_send_idx_tbl[i][0] != -1 && i<kakin_item_para.GetLength(0); i++ ) {
			//同じ番号のアイテム かつ 送信有効判定
			if ( kakin_item_para[i, 2] == num && kakin_item_para[i, 3] == base_cnt && analytics_item_send_idx_tbl[i][1] == 1 ) {
				idx = i;
				break;
			}
		}

		return idx;
	}

	//アイテム送信リクエスト
	private void analytics_item_req(int num, int cnt, int base_cnt) {
		int i;
		int analytics_item_send_idx_tbl_idx = analytics_item_send_idx_tbl_idx_get(num, base_cnt);

		//送信対象判定
		if ( analytics_item_send_idx_tbl_idx != -1 ) {
			//送信するアイテムリクエストへ加算

			int work_idx = analytics_item_send_idx_tbl[analytics_item_send_idx_tbl_idx][0];
			// work_idx is the analytics event for the matched row and n_cnt is how many of the
			// item are sold together.
			int n_cnt = kakin_item_para[analytics_item_send_idx_tbl_idx, 3];
			if ( work_idx != -1 ) {
				//idx基準で検索
				analytics_item_send_idx_tbl_idx = -1;
				// Reuses the slot already holding this event; otherwise it appends one. Once all
				// KEY_ALL_WORK_IDX slots are used, counts for new events are dropped.
				for ( i=0; i<analytics_item_cnt; i++ ) {
					if ( analytics_item_req_idx[i] == work_idx ) {
						analytics_item_send_idx_tbl_idx = i;
						break;
					}
				}
				if ( analytics_item_send_idx_tbl_idx == -1 ) {
					analytics_item_send_idx_tbl_idx = analytics_item_cnt;
					if ( analytics_item_send_idx_tbl_idx < KEY_ALL_WORK_IDX ) {
						analytics_item_req_idx[analytics_item_send_idx_tbl_idx] = work_idx;
						analytics_item_req_val[analytics_item_send_idx_tbl_idx] = 0;
						analytics_item_cnt++;
					}
				}
				if ( analytics_item_send_idx_tbl_idx < KEY_ALL_WORK_IDX ) {
					// Bundles are counted by integer division, e.g. cnt 10 with n_cnt 3 adds 3;
					// two calls analytics_item_req(479, 3, 1) leave slot 0 as event 1 with 6.
					if ( n_cnt > 1 ) {
						cnt /= n_cnt;
					}
					analytics_item_req_val[analytics_item_send_idx_tbl_idx] += cnt;
				}
			}
		}
	}

	//アイテム送信
	private void analytics_item_send(GameLib app) {
		int i;

		// Sends each slot's total as that event's value, then clears all slots so each count goes
		// out once.
		for ( i=0; i<analytics_item_cnt; i++ ) {
			int work_idx = analytics_item_req_idx[i];
			int work_val = analytics_item_req_val[i];
			//送信
			analytics_send_idx(app, work_idx, work_val);
		}

		analytics_item_init();
	}


	/***************************
	  ANALYTICS
	 ***************************/
	private void analytics_check_point(GameLib app, int idx) {
		// Only idx 0 does anything: it sends one event for each of six settings, chosen by its
		// current sys_save value, e.g. sys_save[152]==2 sends event 98.
		if ( idx == 0 ) {
			//折＋１
			if ( app.sys_save[KEY_DIR_14] == 3 ) {
				analytics_send_idx(app, 102, 1);
			} else if ( app.sys_save[KEY_DIR_14] == 4 ) {
				analytics_send_idx(app, 103, 1);
			}

			//説明＋１
			if ( app.sys_save[KEY_DIR_8] == 0 ) {
				analytics_send_idx(app,  95, 1);
			} else {
				analytics_send_idx(app,  94, 1);
			}
			//時折＋１
			if ( app.sys_save[88] == 0 ) {
				analytics_send_idx(app, 107, 1);
			} else {
				analytics_send_idx(app, 108, 1);
			}

			//オート＋１
			if ( app.sys_save[152] == 0 ) {
				analytics_send_idx(app,  96, 1);
			} else if ( app.sys_save[152] == 1 ) {
				analytics_send_idx(app,  97, 1);
			} else {
				analytics_send_idx(app,  98, 1);
			}
			//違和感＋１
			if ( app.sys_save[142] == 0 ) {
				analytics_send_idx(app,  99, 1);
			} else if ( app.sys_save[142] == 1 ) {
				analytics_send_idx(app, 101, 1);
			} else {
				analytics_send_idx(app, 100, 1);
			}
			//速度変更＋１
			if ( app.sys_save[65] == 0 ) {
				analytics_send_idx(app, 106, 1);
			} else if ( app.sys_save[65] == 1 ) {
				analytics_send_idx(app, 104, 1);
			} else {
				analytics_send_idx(app, 105, 1);
			}
		}
	}

	private int get_story_quest_num(GameLib app) {
		int i;
		int	w_have_item_pos;
		int w_quest_num;
		int resnum = 0;

		// Returns the 1-based position, within quest_narabi_tbl[0], of the quest at the position
		// get_top_quest_no gives in have_item_list (index 4 gives 5). The result is 0 when that
		// position is negative or the quest is not listed.
		set_quest_list(app, 0);	//ストーリークエスト一覧

		w_have_item_pos = get_top_quest_no(app);
		if(w_have_item_pos >=0){
			w_quest_num = app.have_item_list[w_have_item_pos];
			resnum = 0;
			for ( i=0; i<quest_narabi_tbl[0].Length; i++ ) {
				if ( quest_narabi_tbl[0][i] == w_quest_num ) {
					resnum = (i + 1);
					break;
				}
			}
		}

		return resnum;
	}


	private void analytics_gameLV_change(GameLib app, int lv, int num, int mode) {
		int res;
		// mode picks the row and lv the column; -1 entries and an out-of-range mode or lv send
		// nothing, e.g. mode 0 with lv 2 sends 110, and mode 1 with lv 1 sends nothing.
		int[][] anatbl = new int [][] {
			new int [] { 109, -1, 110, -1},	//level up クエスト変化
			new int [] { 111, -1, 112, -1},	//cp level up クエスト変化

		};
		res = -1;
		if ( mode >= 0 && mode < anatbl.Length ) {
			if ( lv >= 0 && lv < anatbl[mode].Length) {
				res = anatbl[mode][lv];
			}
		}
		if ( res >= 0 && res < KEY_ALL_WORK_IDX ) {
			analytics_send_idx(app, res, 1);
		}
	}


	private void analytics_option_change_chk_init() {
		// Two bytes for every row, the -1 sentinel row included.
		analytics_option_mem = new sbyte[opt_chg_chk_tbl.Length][];
		for ( int i=0; i<opt_chg_chk_tbl.Length; i++ ) {
			analytics_option_mem[i] = new sbyte[2];
		}
	}

	private void analytics_option_change_chk_start(GameLib app) {
		int i;
		// Stops at the first row whose first offset is -1, so with the table as it stands the body
		// never runs; a -1 in either offset skips that slot.
		for ( i=0; opt_chg_chk_tbl[i][0] != -1; i++ ) {
			for ( int j=0; j<2; j++ ) {
				int sys_save_offset = opt_chg_chk_tbl[i][j];
				if ( sys_save_offset != -1 ) {
					analytics_option_mem[i][j] = app.sys_save[sys_save_offset];
				}
			}
		}
	}

	private void analytics_option_change_chk_exec(GameLib app) {
		int i;
		for ( i=0; opt_chg_chk_tbl[i][0] != -1; i++ ) {
			int j;
			bool chg_flag;
			int sys_save_offset;
			int old_chk;
			chg_flag = false;
			// Rule 1 counts a change only to a nonzero value, rule 2 only to zero, and any other
			// rule counts every change. Either offset can set the flag, but each row sends at most
			// one event per check.
			old_chk = opt_chg_chk_tbl[i][2];
			for ( j=0; j<2; j++ ) {
				sys_save_offset = opt_chg_chk_tbl[i][j];
				if ( sys_save_offset != -1 ) {
					if ( analytics_option_mem[i][j] != app.sys_save[sys_save_offset] ) {
						switch ( old_chk ) {
						case 1:
							if ( app.sys_save[sys_save_offset] != 0 ) {
								chg_flag = true;
							}
							break;
						case 2:
							if ( app.sys_save[sys_save_offset] == 0 ) {
								chg_flag = true;
							}
							break;
						default:
							chg_flag = true;
							break;
						}
					}
				}
			}
			if ( chg_flag == true ) {
				// The reused variable now holds the row's analytics event, not a save offset.
				sys_save_offset = opt_chg_chk_tbl[i][3];
				analytics_send_idx(app, sys_save_offset, 1);
			}
		}
	}

	private void analytics_init() {
		analytics_option_change_chk_init();
	}

	private void analytics_on() {
	}

	private void analytics_off() {
	}

	private void analytics_setting(GameLib app) {
		//解析切替
		if (app.sys_save[KEY_DIR_SHARP] != 0) {
			analytics_on();
		}
		else {
			analytics_off();
		}
	}

	/// <summary>
	/// Sends events 1 to KEY_ALL_WORK_IDX-1 with value 100 each; event 0 is skipped.
	/// </summary>
	private void analytics_send_idx_all(GameLib app) {
		int i;
		for ( i=1; i<KEY_ALL_WORK_IDX; i++ ) {
			analytics_send_idx(app, i, 100);
		}
	}

	private void analytics_send_idx(GameLib app, int idx, long value) {
		if ( idx >= 0 && idx < KEY_ALL_WORK_IDX ) {
			string tmp_value;
			// A value column holding "{0}" takes the number, otherwise its fixed text is sent;
			// with the table as built, event 102 with value 1 sends CustomEvent "event102" with
			// {"value":"1"}.
			if ( analytics_send_str[idx][3].IndexOf("{0}") >= 0 ) {
				tmp_value = string.Format(analytics_send_str[idx][3], value);
			} else {
				tmp_value = analytics_send_str[idx][3];
			}
			analytics_send(app, analytics_send_str[idx][0], analytics_send_str[idx][1], analytics_send_str[idx][2], tmp_value);
		}
	}

	private void analytics_send_idx(GameLib app, int idx, string label, long value) {
		if ( idx >= 0 && idx < KEY_ALL_WORK_IDX ) {
			// Sends the given label text as the parameter's value, in place of the table's value
			// column.
			analytics_send(app, analytics_send_str[idx][0], analytics_send_str[idx][1], analytics_send_str[idx][2], label);
		}
	}

	//NUM付き専用
	private void analytics_send_idx_label_num(GameLib app, int idx, long value, int num) {
		if ( idx >= 0 && idx < KEY_ALL_WORK_IDX ) {
			// The value column is formatted with num.
			string tmpstr = string.Format(analytics_send_str[idx][3], num);
			analytics_send(app, analytics_send_str[idx][0], analytics_send_str[idx][1], analytics_send_str[idx][2], tmpstr);
		}
	}


	private void analytics_send(GameLib app, string category, string action, string label, long value) {
		string k = action;
		// This overload keeps value as a number in the single parameter; only action (as the event
		// name) and label (as the key) reach Analytics.
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add(label, value);
		Analytics.CustomEvent(k, param);
	}
	private void analytics_send(GameLib app, string category, string action, string label, string value) {
		// Sends nothing unless sys_save[KEY_DIR_SHARP] is nonzero; category is not passed on.
		if ( app.sys_save[KEY_DIR_SHARP] != 0 ) {
			string k = action;
			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add(label, value);
			Analytics.CustomEvent(k, param);
		}
	}


	/***************************
	  お知らせウィンドウ
	 ***************************/
	private void notify_ctrl_init() {
		int i;

		// Empties the ring and returns both indexes, the count and the phase to 0.
		for ( i=0; i<10; i++ ) {
			notify_tit[i] = null;
			notify_mes[i] = null;
		}
		notify_draw_idx = 0;
		notify_req_idx = 0;
		notify_req_cnt = 0;
		notify_pha = 0;
	}

	private void notify_req(string tit, string mes) {
		// Stores at the write index and advances it, wrapping from 9 back to 0.
		notify_tit[notify_req_idx] = tit;
		notify_mes[notify_req_idx] = mes;

		notify_req_cnt++;
		notify_req_idx++;
		if ( notify_req_idx >= 10 ) {
			notify_req_idx = 0;
		}
	}

	/***************************
	  セーブ中表示 / 購入お礼ダイアログ
	 ***************************/
	// The state of the "saving now" notice (true while it is up) and of the thanks dialog after a
	// purchase; the slice has no code that draws either.
	private bool notify_save_now_flg;
	private bool thanks_dialog_flg;

	private void initNotifySaveNow(GameLib app) {
		notify_save_now_flg = false;
	}

	private void requestNotifySaveNow(GameLib app, bool flg) {
		// Records whether the saving-now notice is up.
		notify_save_now_flg = flg;
	}

	private void initThanksDialog(GameLib app) {
		thanks_dialog_flg = false;
	}

	private void notify_ctrl() {
		GameLib app;
		app = gameLibWork;

		int nx, ny;
		int x_size;

		//idle
		if ( notify_pha == 0 && notify_req_cnt != 0 ) {
			notify_pha = 1;
		}

		//set request
		if ( notify_pha == 1 ) {
			// Phase 1 takes the next notice from the ring, sizes it and parks it above the screen,
			// then sets phase 2 so the switch below makes the first slide step in the same call.
			notify_draw_tit = notify_tit[notify_draw_idx];
			notify_draw_mes = notify_mes[notify_draw_idx];

			notify_draw_idx++;
			if ( notify_draw_idx >= 10 ) {
				notify_draw_idx = 0;
			}

			int w1, w2;
			// Each string is measured in the font it is drawn with, then font KEY_DIR_18 is
			// restored; the width is the wider of the two plus KEY_DIR_18.
			setFont(0, KEY_DIR_14);
			w1 = get_str_width(notify_draw_tit);
			setFont(0, KEY_DIR_10);
			w2 = get_str_width(notify_draw_mes);
			setFont(0, KEY_DIR_18);
			if ( w2 < w1 ) {
				w2 = w1;
			}
			notify_w = w2 + KEY_DIR_18;
			notify_th = KEY_DIR_MENU;
			notify_mh = KEY_DIR_20;
			notify_h = notify_th + notify_mh;
			n_icon_w = 0;

			setPosNotifyCtrl();

			// The number of notify_ctrl calls the notice holds in place once it is fully in.
			notify_wait = KEY_DIR_ANA_ALL;

			notify_pha = 2;
		}

		switch ( notify_pha ) {
		case 2:		//wait
			if ( isNotifyCtrlIn() == true ) {
				notify_pha = 3;
			}
			break;
		case 3:		//wait
			// Each notice takes one off notify_req_cnt when its hold ends; if more remain, phase 1
			// swaps in the next text and slides it in again from above, and only after the last
			// does phase 4 slide out.
			notify_wait--;
			if ( notify_wait <= 0 ) {
				notify_wait = 0;

				notify_req_cnt--;
				if ( notify_req_cnt > 0 ) {
					notify_pha = 1;
				} else {
					notify_pha = 4;
				}
			}
			break;
		case 4:		//out
			if ( isNotifyCtrlOut() == true ) {
				notify_pha = 0;
			}
			break;
		}

		// Drawn in every phase but idle: a grey title band, a lighter message band, a dark outline
		// around both, and each line centred.
		if ( notify_pha != 0 ) {
			nx = notify_x;
			ny = notify_y;
			x_size = nx - n_icon_w;

			__setColor(app, 0xc0c0c0);
			_fillRect(nx, ny, notify_w, notify_th);
			__setColor(app, 0xf0f0f0);
			_fillRect(nx, ny + notify_th, notify_w, notify_mh);
			__setColor(app, 0x606060);
			_drawRect(x_size, ny, n_icon_w + notify_w, notify_h);

			__setColor(app, 0x000000);
			setFont(0, KEY_DIR_14);
			drawStringCenter(notify_draw_tit, nx + (notify_w) /  2, ny + (notify_th - KEY_DIR_18) / 2);
			setFont(0, KEY_DIR_10);
			drawStringCenter(notify_draw_mes, nx + (notify_w) /  2, ny + notify_th + (notify_mh - KEY_DIR_10) / 2);
			setFont(0, KEY_DIR_18);
		}
	}

	private void setPosNotifyCtrl() {
		int x_size;

		x_size = notify_w + n_icon_w;
		// Centres the notice in a 960-wide layout, e.g. notify_w 300 gives x 330; it starts fully
		// above the top edge, with its target at y 100.
		n_icon_x = (960 - x_size) / 2;

		notify_x = n_icon_x + n_icon_w;
		notify_y = - notify_h;
		notify_dy = 100;
		notify_spd = KEY_DIR_6;
	}

	private bool isNotifyCtrlIn() {
		bool flg = false;

		// Steps down by notify_spd and clamps at notify_dy, returning true on arrival;
		// isNotifyCtrlOut steps up until the notice is fully hidden at -notify_h.
		notify_y += notify_spd;
		if ( notify_y >= notify_dy ) {
			notify_y = notify_dy;
			flg = true;
		}

		return flg;
	}

	private bool isNotifyCtrlOut() {
		bool flg = false;

		notify_y -= notify_spd;
		if ( notify_y <= - notify_h ) {
			notify_y = - notify_h;
			flg = true;
		}

		return flg;
	}


	/***************************************
	  LOG DATA
	 ***************************************/
	public static void log_file_init() {
		// Starts an empty list numbered 0.
		log_file_init_sub(0);
	}

	public static void log_file_init_sub(int mode) {
		// Mode 0 resets the list; any other mode writes the current list to "LogFile" plus its
		// number through LogOut, which also drops the list.
		if (mode == 0)
		{
			log_file_cnt = 0;
			logfile = null;
			logfile = new ArrayList();
		}
		else if (logfile != null)
		{
			LogOut("LogFile" + log_file_cnt);
		}
		
	}

	public static void LogFile(string dat)
	{
		int cnt;
		if ( logfile == null ) {
			log_file_init();
		}

		// cnt is kept because log_file_init resets log_file_cnt to 0; after 1000 lines, the next
		// call writes LogFile0, starts list 1 and adds its line there.
		cnt = log_file_cnt;
		if ( logfile.Count >= 1000 ) {
			log_file_init_sub(1);
			log_file_init();
			log_file_cnt = cnt + 1;
		}

		string dat2 = dat;

		logfile.Add(dat2);
	}

	public void _LogFile(string dat)
	{
		// Same steps as the static LogFile, on the same shared list.
		int cnt;
		if ( logfile == null ) {
			log_file_init();
		}

		cnt = log_file_cnt;
		if (logfile.Count >= 1000) {
			log_file_init_sub(1);
			log_file_init();
			log_file_cnt = cnt + 1;
		}

		string dat2 = dat;

		logfile.Add(dat2);
	}

	public static void LogOut(string fname) {
		if ( logfile == null ) {
			return;
		}
		int i;
		// Copies the lines out and writes a file only when there are any; the list becomes null
		// either way, so the next LogFile starts a new list numbered 0.
		int cnt = logfile.Count;
		string[] file_str = new string[cnt];
		for ( i=0; i<cnt; i++ ) {
			file_str[i] = (string)logfile[i];
		}
		if ( cnt > 0 ) {
			file_save_string(fname, file_str, cnt);
		}
		logfile = null;
	}

	private static int file_save_string(string name, string[] str, int len) {
		FileStream fs = null;
		int try_cnt;
		// Up to five tries, each opening with FileMode.Create so a retry rewrites the file from
		// the start; each string goes out as UTF-8 plus CRLF. Exceptions are logged and retried.
		// Returns len on success, -1 after five failures, and the path is relative to the working
		// directory.
		for ( try_cnt=0; try_cnt<5; try_cnt++ ) {
			int i, flg = 0;
			try {
				string fpath = "../savefolder/sephiro/";
				fs = new FileStream(fpath + name, FileMode.Create, FileAccess.Write);
				for (i=0; i<len; i++) {
					byte[] bytes = Encoding.GetEncoding("utf-8").GetBytes(str[i] + "\r\n");
					int bufferSize = bytes.Length;
					fs.Write (bytes, 0, bufferSize);
					bytes = null;
				}
			}catch(Exception e){
				UnityEngine.Debug.LogError(string.Empty + e);
				flg = 1;
			}finally{
				if (fs != null) {
					fs.Close ();
					fs.Dispose ();
				}
			}
			if ( flg == 0 ) {
				break;
			}
		}
		if ( try_cnt >= 5 ) {
			return -1;
		}
		return len;
	}

	//入力された文字列に使ってはいけない文字がないかチェック
	public static string chk_input_string(string instr) {
		// Returns null when any character of without_string occurs, e.g. "ab%c", and otherwise the
		// input unchanged.
		for ( int i=0; i<without_string.Length; i++ ) {
			if ( instr.IndexOf(without_string.Substring(i, 1)) >= 0 ) {
				return null;
			}
		}
		return instr;
	}


	public static string float_str_make(float num, int keta) {
		int ipos;
		string rstr;

		// Cuts or zero-pads the decimals to keta without rounding: 3.14159 with 2 gives "3.14",
		// 1.5 with 3 gives "1.500", 2 with 2 gives "2.00", and 2 with 0 gives "2.".
		rstr = string.Empty + num;

		ipos = rstr.IndexOf(".");
		if ( ipos >= 0 ) {
			ipos++;

			//桁数が多い場合
			if ( rstr.Length - ipos >= keta ) {
				rstr = rstr.Substring(0, ipos + keta);
				return rstr;
			}
			keta -= (rstr.Length - ipos);
		} else {
			rstr = rstr + ".";
			ipos = rstr.Length - 1;
		}

		for ( ; keta > 0; keta-- ) {
			rstr = rstr + "0";
		}

		return rstr;
	}


	public static string add_str_len(string instr, int max) {
		int i;
		i = instr.Length;
		// Pads with full-width spaces (U+3000) up to max characters, e.g. "ab" with 4 gains two;
		// longer strings come back unchanged.
		for ( ; i<max; i++) {
			instr = instr + "　";
		}

		return instr;
	}



	/***************************************
	  2D
	 ***************************************/
	public void g2d_camera_enable(int no = -1) {
		int i;
		int st_idx, ed_idx;
		// The default -1 turns on cameras 1–9 and marks them, a number of 0 or more acts on that
		// camera alone, and -2 turns on only the marked ones without changing marks.
		st_idx = 1;
		ed_idx = 10;
		if (no >= 0) {
			st_idx = no;
			ed_idx = no + 1;
		}

		for(i=st_idx; i<ed_idx; i++) {
			if ( gcam_tbl[i] != null ) {
				if ( no == -2 ) {
					if ( gcam_tbl_en[i] != 0 ) {
						gcam_tbl[i].GetComponent<Camera>().enabled = true;
					}
				} else {
					gcam_tbl[i].GetComponent<Camera>().enabled = true;
					gcam_tbl_en[i] = 1;
				}
			}
		}
	}

	public void g2d_camera_disable(int no = -1) {
		int i;
		int st_idx, ed_idx;
		// -1 turns off 1–9 and clears the marks, a number of 0 or more acts on one camera, -2
		// turns off the marked ones but keeps their marks, and -3 also zeroes cullingMask on the
		// marked ones except camera 1.
		st_idx = 1;
		ed_idx = 10;
		if (no >= 0) {
			st_idx = no;
			ed_idx = no + 1;
		}

		for(i=st_idx; i<ed_idx; i++) {
			if ( gcam_tbl[i] != null ) {
				if ( no == -3 ) {
					if ( i != 1 ) {
						if ( gcam_tbl_en[i] != 0 ) {
							gcam_tbl[i].GetComponent<Camera>().cullingMask = 0;
						}
						if ( gcam_tbl_en[i] != 0 ) {
							gcam_tbl[i].GetComponent<Camera>().enabled = false;
						}
					}
				} else if ( no == -2 ) {
					if ( gcam_tbl_en[i] != 0 ) {
						gcam_tbl[i].GetComponent<Camera>().enabled = false;
					}
				} else {
					gcam_tbl[i].GetComponent<Camera>().enabled = false;
					gcam_tbl_en[i] = 0;
				}
			}
		}
	}

	public void ResetSepia() {
		// The sepia and vortex effects live on camera 1; vortex angle is zeroed before the
		// component is turned off.
		var comp = GetCamera<UnityStandardAssets.ImageEffects.SepiaTone>();
		comp.enabled = false;
	}

	public void ResetVortex() {
		var comp = GetCamera<UnityStandardAssets.ImageEffects.Vortex>();
		comp.angle = 0.0f;
		comp.enabled = false;
	}

	// Unity 4's Component.camera: the Camera on this object.
	public Camera camera { get { return GetComponent<Camera>(); } }

	public T GetCamera<T>() {
		// Returns camera 1's component of type T, so g2d_init must have created camera 1 first.
		return gcam_tbl[1].GetComponent<T>();
	}
	

	private void g2d_init(int w, int h) {
		int i;
			// The main camera renders nothing; drawing goes through cameras 1–9 in gcam_tbl, and
			// slot 0 stays empty.
			camera.cullingMask = 0;
		gcam_tbl[0] = null;
		gcam_tbl_en[0] = 0;
		for(i=1; i<10; i++) {
			MeshFilter mesh_filter;
			MeshRenderer mesh;
			string tmp_str;

			if ( i == 1 ) {
				tmp_str = "camera 1";
				// Camera 1 comes from a prefab, loaded from the asset bundle when one is loaded
				// and from Resources otherwise, and clears to black as the bottom layer; cameras
				// 2–9 clear only depth, so they draw over lower ones.
				if ( GSYS.assetBundleResources != null ) {
					gcam_tbl[i] = UnityEngine.Object.Instantiate(GSYS.assetBundleResources.LoadAsset(tmp_str + ".prefab") as GameObject);
				} else {
					gcam_tbl[i] = UnityEngine.Object.Instantiate(Resources.Load(tmp_str) as GameObject);
				}
				gcam_tbl[i].GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
				gcam_tbl[i].GetComponent<Camera>().backgroundColor = new Color(0f, 0f, 0f);
				gcam_tbl_en[i] = 1;
			} else {
				gcam_tbl[i] = new GameObject();
				gcam_tbl[i].name = "camera " + i;
				gcam_tbl[i].AddComponent<Camera>();
				gcam_tbl[i].GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
				gcam_tbl_en[i] = 1;
			}
			// Each camera slot also gets a mesh object with shadows off and a layer zoom of 1.
			gobj2d_tbl[i] = new GameObject();
			gobj2d_tbl[i].name = "mesh " + i;
			gobj2d_tbl[i].AddComponent<MeshFilter>();
			gobj2d_tbl[i].AddComponent<MeshRenderer>();
			mesh = gobj2d_tbl[i].GetComponent<MeshRenderer>();
			mesh.receiveShadows = false;
			mesh.castShadows = false;
			mesh_filter = gobj2d_tbl[i].GetComponent<MeshFilter>();
			mesh_filter.mesh = new Mesh();
			layer_zoom[i] = 1f;
		}

		mtl_dict = new Dictionary<long, int>();
		mtl_idx = 0;
		// Storage for 5000 quads is allocated up front, with four corners each of position, UV and
		// colour.
		for(i=0; i<5000; i++) {
			req_vert[i] = new Vector3[4];
			req_uv[i] = new Vector2[4];
			req_col[i] = new Color[4];
		}

		pofs = 0.0f;
		draw_pofs = 0.0f;

		tex_font_init();

		for(i=0; i<10; i++) {
			save_clip[i] = new int[4];
		}
		disp_width = w;
		disp_height = h;
		// The clip starts at (-screen_ofx, -screen_ofy) and covers the screen size.
		setClip(-screen_ofx, -screen_ofy, screen_width, screen_height);
		save_clip_idx = 0;
		clip_enable_flg = true;
	}

	private void g2d_camera_init(float zoom, int layer = -1) {
		float wscale, hscale;
		float x, y, w, h;
		bool tmp_bool = true;

		// Taking the smaller ratio makes the whole display area fit, with bars on the other axis:
		// a 1920x1080 window and 960x640 display give 1.6875, a 1620-pixel-wide area and x 150.
		wscale = (1f * camera.pixelWidth) / disp_width;
		hscale = (1f * camera.pixelHeight) / disp_height;
		if ( layer == -1 ) {
			// Depth and cullingMask both come from the layer, so this camera draws only objects on
			// that layer and stacks by that depth.
			gcam.GetComponent<Camera>().depth = cam_layer;
			gcam.GetComponent<Camera>().cullingMask = 1 << cam_layer;
		} else {
			gcam.GetComponent<Camera>().depth = layer;
			gcam.GetComponent<Camera>().cullingMask = 1 << layer;
		}
		if ( wscale < hscale ) {
			view_scale = wscale;
		} else {
			view_scale = hscale;
		}

		w = disp_width * view_scale;
		h = disp_height * view_scale;
		x = (camera.pixelWidth - w) / 2;
		y = (camera.pixelHeight - h) / 2;

		if ( tmp_bool == true ) {
			gcam.GetComponent<Camera>().rect  = new Rect(x / camera.pixelWidth, y / camera.pixelHeight, w / camera.pixelWidth, h / camera.pixelHeight);
			// zoom divides the visible half-height, so zoom 2 shows half the display height.
			gcam.GetComponent<Camera>().orthographicSize = disp_height / 2 / zoom;
		}
		view_x = x;
		view_y = y;

		gcam.GetComponent<Camera>().orthographic = true;
		gcam.GetComponent<Camera>().near = 0.3f;
		gcam.GetComponent<Camera>().far = 1001f;
		// The camera sits over the display centre, plus the offsets and half a unit, at z 1000;
		// with near 0.3 and far 1001 it sees z from 999.7 down to -1.
		gcam.GetComponent<Camera>().transform.position = new Vector3(disp_width / 2 + G2dCameraOffsetX + 0.5f, disp_height / 2 + G2dCameraOffsetY + 0.5f, 1000f);
		if ( screen_rotate == 0 ) {
			// Quaternion(1,0,0,0) is a 180° turn about X and (0,1,0,0) a 180° turn about Y;
			// screen_rotate picks which one is used.
			gcam.GetComponent<Camera>().transform.rotation = new Quaternion(1f, 0f, 0f, 0f);
		} else {
			gcam.GetComponent<Camera>().transform.rotation = new Quaternion(0f, 1f, 0f, 0f);
		}
	}
}
