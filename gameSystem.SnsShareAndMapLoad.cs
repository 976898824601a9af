/*
 * Handles three jobs: opening the message history from a key or on-screen button, a share dialog
 * that posts a prepared message to Twitter or LINE and grants rewards, and a coroutine that loads
 * a field map in steps. twitter_req opens the dialog by setting twitter_req_stat to 1.
 * twitter_ctrl then advances that state and takes the frame's input, while twitter_draw renders
 * the same state. On confirmation twitter_ctrl builds the text and calls share_url_req, which
 * opens the browser through twitter_url_req or line_url_req. daily_chk limits the share reward to
 * once a day using the date kept in sys_save, and coroutine_map_res_read reports its progress
 * through coroutine_pha.
 */
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// Load progress for coroutine_map_res_read: the resource stage runs only when this is 1 on
	/// entry; the coroutine sets it to 2 once that stage is past and to 0 when loading ends.
	/// </summary>
	private int coroutine_pha;


	// by area 0-99: [0] below 0 bars the escape item, 9999 keeps scr_hensu[268]; every area allows it
	private short[][] map_escape_tbl = new short[][]{
		new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 },
		new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 },
		new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 },
		new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 },
		new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 },
		new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 },
		new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 },
		new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 },
		new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 },
		new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 },
	};
	/// <summary>
	/// Dialog state: 0 closed, 1 opening animation (five frames counted by twitter_req_time), 2
	/// waiting for a choice.
	/// </summary>
	private int twitter_req_stat;
	/// <summary>
	/// Selects the message and reward: 0 daily adventure share, 1 or 2 a single rarity result, 3 a
	/// count of second-prize-or-better draws, 4 to 7 one of four fixed entries in item_nam and
	/// item_point.
	/// </summary>
	private int twitter_req_mode;
	private int twitter_req_time;
	/// <summary>
	/// Highlighted button: 1 for Twitter, 2 for LINE; 0 would be the cancel slot, which is never
	/// drawn.
	/// </summary>
	private int twitter_sel_idx;

	// rarity names 0-7 (a tier of gatya_rare_tbl[0], shown from 0 or from 1)
	private string[] gatya_rare_str_tbl = new string[]{ "レア0", "レア1", "レア2", "レア3", "レア4", "レア5", "レア6", "レア7" };

	//========================================================================
	// 履歴表示
	//   引 数：GameLib
	//   戻り値：int 処理状態0/1終了
	//------------------------------------------------------------------------
	private int rireki_ctrl(GameLib app){
		// The history cannot open while scr_flg[177] is set or scr_flg[136] is 2, nor while any
		// listed display, shop message or scr_hensu[277] state is active.
		if (app.scr_flg[177] == 0 && app.scr_flg[136] != 2) {
			int proc = 0;

			if (app.rireki_disp_flg == 0 && app.yad_plate_flg == 0
				&& app.scr_hensu[277] != 5 && app.scr_hensu[301] == 0 &&
				app.scr_msg_shop_msg_flg == 0 && app.scr_hensu[277] != 8 &&
				app.scr_hensu[277] != 9 && app.scr_hensu[277] != 4 &&
				app.scr_hensu[277] != 10 && app.scr_hensu[277] != KEY_DIR_SC_DN)
            {
				// When scr_hensu[276] is nonzero, states 0 and 2 of scr_hensu[277] also block the
				// history; when it is zero they do not.
				if( app.scr_hensu[276] == 0 || (app.scr_hensu[277] != 0 && app.scr_hensu[277] != 2 )){
					// The soft-key label is set on every frame the history is available, even when
					// no key is pressed.
					app.sftKeyChg2 = KEY_DIR_27;
					// Bit 512 of the trigger mask or the on-screen history button opens it; the 1
					// returned tells the caller the history took over this frame.
					if( (app.joyTrg & 512) != 0 || hp_history_btn_chk(1)){
						snd_req_sub(app, 25, 1);
						rireki_init(app);
						if( app.scr_msg_wait == 2 ){
							// While the message is in wait mode 2, a positive uin_cnt is kept in
							// uin_cnt_copy before being cleared; a zero or negative count is not
							// copied, so an earlier copy stays.
							if( app.uin_cnt > 0 ){
								app.uin_cnt_copy = app.uin_cnt;
							}
							app.uin_cnt = 0;
						}
						else if( app.scr_msg_wait == 3 || app.scr_msg_wait == 9 || app.scr_msg_wait == 4 || app.scr_msg_wait == 8 ){
							// In wait modes 3, 4, 8 and 9 the picture is cleared with bup_not_clr
							// before the history is shown.
							cptDraw_clr(app, app.bup_not_clr);
						}
						return 1;
					}
				}
			}
		}
		return 0;
	}

	//========================================================================
	// 広告イベント後チェック
	//   引 数：GameLib
	//   戻り値：bool
	//------------------------------------------------------------------------
	private bool koukoku_event_after_chk(GameLib app){
		bool flg = false;
		// The threshold is fixed at 75: a value of 74 gives false, 75 or more gives true.
		if( app.scr_hensu[KEY_DIR_7] >= 75 ){
			flg = true;
		}
		return flg;
	}


	//========================================================================
	// マップ表示
	//   引 数：GameLib
	//   戻り値：なし
	//------------------------------------------------------------------------
	private void obj_set_active( GameLib app, bool active ){
		// The app argument is not used; only the flag is passed to the field manager.
		Project3D.FieldManager.MapSetShow(active);
	}

	private void twitter_req(GameLib app, int mode){
		// Does nothing when sys_save[72] is zero, so the dialog never appears while that setting
		// is off.
		if( app.sys_save[72] != 0){
			twitter_req_mode = mode;
			twitter_req_stat = 1;
			twitter_req_time = 0;
			// The choice starts on the Twitter button and the opening animation restarts from
			// frame 0.
			twitter_sel_idx = 1;
			app.not_flip_cnt = 1;
		}
	}

	private	void twitter_ctrl(GameLib app){
		int key_ok	= 0;
		int key_start = 0;

		string str;

		// Four texts and reward amounts for modes 4 to 7, indexed by twitter_req_mode - 4.
		string[] item_nam = {
			 "１０００００００",										/* ゴールドの日		*/
			 "５０００００００",										/* トレジャーの日	*/
			"１００００００００",									/* テフラの日		*/
			"２００００００００",									/* アルストの日		*/
		};
		int[] item_point = {
			5, 10, KEY_DIR_1, KEY_DIR_6,
		};

		// Key sprites are hidden only outside menus; they are shown again from the same check when
		// the dialog closes.
		if( app.mnuFlg == 0 ){
			shared_data.key_spr_not_draw = 1;
		}

		switch( twitter_req_stat ){
		case 1:
			twitter_req_time++;
			// Five frames after the request the dialog accepts input; twitter_draw uses the same
			// count for the zoom-in.
			if( twitter_req_time >= 5 ){
				twitter_req_stat = 2;
			}
			break;

		case 2:
			// A touch counts only when none of the held bits in 1225 are down; bits in 98304 are
			// the on-screen buttons, turned into an index by get_sc_key_idx.
			if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 98304) != 0){
				twitter_sel_idx = get_sc_key_idx(app.joyTrg & 98304);							/* タッチされたボタンの番号に変換 */
				key_ok = 1;
			}

			// The soft key cancels: key_start stays 1, which closes the dialog without sharing.
			if( (app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ){				// ソフトウェアキー１
				snd_req_sub(app, 25, 1);
				key_start = 1;
			}
			else
			if( (app.joyTrg & _KEY_DIR_SELECT) != 0){				// セレクトキー
				snd_req_sub(app, 25, 1);
				key_start = 1;
				// Confirm gives key_start = 1 + twitter_sel_idx, so 2 means Twitter and 3 means
				// LINE; share_url_req later gets key_start - 2, which is 0 or 1.
				key_start += twitter_sel_idx;
			}
			else
			if( key_ok != 0)
			{																/*クリック確定	 */
				snd_req_sub(app, 25, 1);
				key_start = 1;
				key_start += twitter_sel_idx;
			}
			else
			if( ( app.joyCnt & 128 ) != 0 ){						// 左キー
				snd_req_sub(app, 24, 1);
				twitter_sel_idx--;
				// Left and right wrap between 1 and 2 without reaching 0, so the cancel slot
				// cannot be picked with keys.
				if( twitter_sel_idx <= 0 ){
					twitter_sel_idx = 2;
				}
			}
			else
			if( ( app.joyCnt & 64 ) != 0 ){							// 右キー
				snd_req_sub(app, 24, 1);
				twitter_sel_idx++;
				if( twitter_sel_idx > 2 ){
					twitter_sel_idx = 1;
				}
			}

			if( key_start >= 1 ){
				twitter_req_stat = 0;

				if( app.mnuFlg == 0 ){
					shared_data.key_spr_not_draw = 0;
				}

				// Only key_start 2 or 3 shares; key_start 1 is the cancel case in the else branch.
				if( key_start >= 2 ){
					if( twitter_req_mode == 0 ){
						bool flg = false;

						// daily_chk with mode 1 also writes today's date, so the three tickets
						// come only with the first share of each calendar day.
						if( daily_chk(app, 1) != 0){
							app.item_chk_cnt = 3;
							item_chk(app, 479, 1);							/* 福引チケット獲得 */
							flg = true;
						}

						str = string.Format("#セフィロティックストーリーズ ただいま{0}を冒険中！", map_str[app.scr_hensu[260]]);
						share_url_req(app, key_start - 2, str, "皆もKEMCOのファンタジーRPGで遊ぼう！ #PRIRITEC ");
						// The ticket dialog is raised after the browser request, and only when
						// tickets were actually given.
						if( flg ){
							app.dialogFlg = 2;
							dialog(app, item_nam_tbl[479] + "３枚を手に入れた！");
						} 
					}
					else if( twitter_req_mode == 1 || twitter_req_mode == 2 ){
						kakin_point_add(app, 10, 1);				/* 10ﾎﾟｲﾝﾄ加算 */
						// Mode 1 picks gatya_rare_str_tbl[3] and mode 2 picks
						// gatya_rare_str_tbl[4].
						str = string.Format("#セフィロティックストーリーズ 創生に挑戦で{0}を獲得したよ！", gatya_rare_str_tbl[twitter_req_mode - 1 + 2 + 1]);
						share_url_req(app, key_start - 2, str, "皆もKEMCOのファンタジーRPGで遊ぼう！ #PRIRITEC ");
					}
					else if( twitter_req_mode == 3 ){		/* 2等以上でシェア */
						// Points grow with the number of hits: three hits give 30 points.
						kakin_point_add(app, 10 * app.gatya_rare_cnt, 1);/* 10ﾎﾟｲﾝﾄ * 回数加算 */
						str = string.Format("#セフィロティックストーリーズ 創生に挑戦で2等以上が{0}回当たったよ！", get_str_small_num(app, app.gatya_rare_cnt, 1));
						share_url_req(app, key_start - 2, str, "皆もKEMCOのファンタジーRPGで遊ぼう！ #PRIRITEC ");
					}
					else if( twitter_req_mode >= 4 && twitter_req_mode <= 7 ){
						// Modes 4 to 7 use slots 223 to 226 of scr_flg and 77 to 80 of sys_save;
						// mode 5, for example, sets scr_flg[224] to 2, adds item_point[1] (10) and
						// marks sys_save[78].
						app.scr_flg[223 + twitter_req_mode - 4] = 2;
						kakin_point_add( app, item_point[twitter_req_mode - 4], 1);
						app.sys_save[77 + twitter_req_mode - 4] = 1;		/* シェア済み */
						// The shared mark is written to storage at once so it persists.
						data_idx_save( app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON );
						str = string.Format("#セフィロティックストーリーズ 億千万の帰郷で受付嬢に{0}のダメージを与えたよ！", item_nam[twitter_req_mode - 4]);
						share_url_req(app, key_start - 2, str, "皆もKEMCOのファンタジーRPGで遊ぼう！ #PRIRITEC ");
					}
				}
				else{
					if( twitter_req_mode >= 4 && twitter_req_mode <= 7 ){
						// Cancelling from modes 4 to 7 sets the matching scr_flg slot to 0 rather
						// than 2.
						app.scr_flg[223 + twitter_req_mode - 4] = 0;
					}
				}
			}
			break;
		}

		// Whatever the state, the frame's raw input is kept in twitter_joy and every input field
		// is cleared, so code run later in the frame sees no keys; twitter_draw puts twitter_joy
		// back briefly for menu_ckpt_item_draw.
		app.twitter_joy = app.joy;
		app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyNowTrg = app.joyPad = 0;
	}

	private	void twitter_draw(GameLib app){
		int a, b;
		int index;
		int idx;
		int mul;
		int width;
		int tex_offset_y	= 140;
		int ptn_width = get_ptn_width(app, 1297);
		int ptn_height = get_ptn_height(app, 1297);

		string str;
		int mofs=KEY_DIR_10;

		string[] slc_msg	= {"キャンセル", "TWITTER", "LINE"};
		
		string[] item_nam = {
			 "１０００００００",										/* ゴールドの日		*/
			 "５０００００００",										/* トレジャーの日	*/
			"１００００００００",									/* テフラの日		*/
			"２００００００００",									/* アルストの日		*/
		};
		int[] item_point = {
			5, 10, KEY_DIR_1, KEY_DIR_6,
		};

		switch( twitter_req_stat ){
		case 1:
			// Covers the whole 960 by 640 screen with a fixed colour before the panel is drawn.
			fillRectRGB(0, 0, 0x3c0, 0x280, -1308622848, 0, 1);
			if (twitter_req_time < 5){
				// Zoom-in: the scale is twitter_req_time * 0.2 and the position is offset so the
				// panel grows from its centre; with a 600-pixel-wide pattern at frame 2, x is 146
				// + 300 - 120 = 326 at scale 0.4.
				draw_ptn_sub2f( app,
					1297,
					146 + ptn_width / 2 - ptn_width / 2 * twitter_req_time * 20 / 100,
					tex_offset_y + ptn_height / 2 - ptn_height / 2 * twitter_req_time * 20 / 100,
					twitter_req_time * 0.2f,
					twitter_req_time * 0.2f,
					0,
					100,
					100,
					0,
					0,
					0,
					0,
					0,
					0);
			}
			else{
				// From frame 5 on the panel is drawn at full size at its resting position.
				draw_ptn_sub2f( app,
					1297,
					146,
					tex_offset_y,
					1f,
					1f,
					0,
					100,
					100,
					0,
					0,
					0,
					0,
					0,
					0);
			}
			break;

		case 2:
			fillRectRGB(0, 0, 0x3c0, 0x280, -1308622848, 0, 1);
			draw_ptn_sub2f( app, 
				1297,
				146,
				tex_offset_y,
				1f,
				1f,
				0,
				100,
				100,
				0,
				0,
				0,
				0,
				0,
				0);
			__setColor(app, 0xffffff);
			setShadowColor(app, 0);
			setFont(0, 20);
			int sy = tex_offset_y + KEY_DIR_12;

			// Body text depends on the mode; modes 4 to 7 show only the settings note below.
			if (twitter_req_mode == 0){
				drawString_sub(app, "冒険の内容を皆とシェアしてみませんか？", 960/2, sy, 9);
				drawString_sub(app, "シェアすることで、ショップのチケット創生に必要な、", 960/2, sy + mofs * 2, 9);
				drawString_sub(app, "ふくびきチケットが１日３枚もらえます！", 960/2, sy + mofs * 3, 9);
			}
			else if( twitter_req_mode == 1 || twitter_req_mode == 2 ){
				drawString_sub(app, "おめでとうございます！", 960/2, sy, 9);
				str = string.Format("{0}を獲得しました！", gatya_rare_str_tbl[twitter_req_mode - 1 + 2 + 1]);
				drawString_sub(app, str, 960/2, sy + mofs * 1, 9);
				drawString_sub(app, "結果をシェアすることで、貴重アイテムの購入に", 960/2, sy + mofs * 3, 9);
				drawString_sub(app, "使えるSEPが10ポイントもらえます！", 960/2, sy + mofs * 4, 9);
			}
			else if( twitter_req_mode == 3 ){
				drawString_sub(app, "おめでとうございます！", 960/2, sy, 9);
				str = string.Format("2等以上が合わせて{0}回、当たりました！", get_str_small_num( app, app.gatya_rare_cnt, 1 ));
				drawString_sub(app, str, 960/2, sy + mofs * 1, 9);
				drawString_sub(app, "結果をシェアすることで、貴重アイテムの購入に", 960/2, sy + mofs * 3, 9);
				str = string.Format("使えるSEPが{0}ポイントもらえます！", get_str_small_num( app, app.gatya_rare_cnt * 10, 1 ));
				drawString_sub(app, str, 960/2, sy + mofs * 4, 9);
			}

			drawString_sub(app, "※シェア連携を使用しない場合、設定画面で", 960/2, sy + mofs * 6, 9);
			drawString_sub(app, "切り替えられます。", 960/2, sy + mofs * 7, 9);
			// px centres one third of the panel width on the panel; buttons are placed width apart
			// from it.
			int px = 146 + get_ptn_width(app, 1297)/2 - get_ptn_width(app, 1297)/3/2;
			width = get_ptn_width(app, 1297)/3;
			for (a = 0; a < 3;a++){
				if( a == 0 ){
					continue;	/* キャンセルは表示しない	*/
				}
				__setColor(app, 2892051);		/* 未選択ボタンのカラー		*/
				idx = 0;
				mul = KEY_DIR_2;
				b = 100;
				// The selected button is highlighted only when sys_save[KEY_DIR_17] is nonzero.
				if (a == twitter_sel_idx && app.sys_save[KEY_DIR_17] != 0){
					idx = 0;
					mul |= 16384;
					b = icade_col_par_get();							/* 選択ボタンを明るく表示させる明るさのパラメータ	*/
					__setColor(app, 0xffff00);		/* 選択中のカラー			*/
				}

				// Subtracting 1 puts Twitter in column 0 and LINE in column 1, since slot 0 is
				// skipped.
				index = a - 1;		/* キャンセル不要考慮 */

				if( slc_msg[a] == "LINE" ){
					// Each button registers touch area 14 + a at the same spot where its icon is
					// drawn.
					sys_key_req( 14 + a, px - KEY_DIR_26 + index * width, 146 + tex_offset_y + 100 - mofs, 80, 80, 1, 0x2);
					SprReqSub( shared_data.sys_tex_font[ KEY_DIR_SC_DN ],
							px - KEY_DIR_26 + index * width, 146 + tex_offset_y + 100 - mofs,
							0, 0, 80, 80, 0, 0, 100, 100, 0, -1, 0, 100, b );		/* ゲーム内テクスチャー */
				}
				else if( slc_msg[a] == "TWITTER" ){
					sys_key_req( 14 + a, px - KEY_DIR_26 + index * width, 146 + tex_offset_y + 100 - mofs, 80, 80, 1, 0x2);
					SprReqSub( shared_data.sys_tex_font[ 14 ],
							px - KEY_DIR_26 + index * width, 146 + tex_offset_y + 100 - mofs,
							0, 0, 80, 80, 0, 0, 100, 100, 0, -1, 0, 100, b );		/* ゲーム内テクスチャー */
				}
				else{
					window_draw(app, 212 + (a) * 220,
            			tex_offset_y + (146+100)-mofs, 186, 70, mul, idx, 100 );
					sys_key_req( 14 + a, 212 + (a) * 220,
							146 + tex_offset_y + 100-mofs, 186, 80, 1, 0x2);

					drawString_sub(app, slc_msg[a],
						304-2 + a * 220,
						tex_offset_y + (146+100)-mofs + (70 - font_size) / 2,
						9);
				}
			}

			setFont(0, 24);
			// The raw input saved by twitter_ctrl is restored only for this call and then cleared
			// again.
			app.joy = app.twitter_joy;
			menu_ckpt_item_draw(app, 0, (int)app.sys_save[149] * 864, 542, 2, 0, 8);
			app.joy = 0;
			break;
		}
	}

	private void twitter_url_req( GameLib app, params string[] para )
	{
		// Builds a Twitter intent link whose text parameter holds all parts.
		string ctl = "https://twitter.com/intent/tweet?&text={0}";

		System.Text.StringBuilder sb = new System.Text.StringBuilder();

		for( int i = 0; i < para.Length; i++ )
		{
			// Parts are joined with an escaped line feed, so each part becomes its own line.
			if ( i > 0 )
			{
				sb.Append( "%0a" );
			}
			sb.Append( WWW.EscapeURL ( para[ i ] ) );
		}

		// The share link is added straight after the last part with no separator; the japan flag
		// picks the language version.
		if ( japan )
		{
			sb.Append( WWW.EscapeURL ( "http://share.example/ja" ) );
		}
		else
		{
			sb.Append( WWW.EscapeURL ( "http://share.example/en" ) );
		}

		string path = string.Format( ctl , sb.ToString() );

		// Application.OpenURL hands the finished link to the system browser.
		Application.OpenURL( path );
	}

	private void line_url_req( GameLib app, params string[] para )
	{
		string ctl = "https://line.naver.jp/R/msg/text/?{0}";

		System.Text.StringBuilder sb = new System.Text.StringBuilder();

		for( int i = 0; i < para.Length; i++ )
		{
			if ( i > 0 )
			{
				sb.Append( "%0a" );
			}
			string str = para[ i ];
			// For LINE, ASCII spaces become ideographic spaces (U+3000) and every '=' is removed
			// before UTF-8 escaping.
			str = str.Replace( " ", "\u3000" );
			str = str.Replace( "=", string.Empty );
			sb.Append( WWW.EscapeURL ( str, System.Text.Encoding.UTF8 ) );
		}

		if ( japan )
		{
			sb.Append( WWW.EscapeURL ( "http://share.example/ja", System.Text.Encoding.UTF8 ) );
		}
		else
		{
			sb.Append( WWW.EscapeURL ( "http://share.example/en", System.Text.Encoding.UTF8 ) );
		}

		string txt = sb.ToString();

		string path;
		
		// The escaped text fills the query part of the LINE message link.
		path = string.Format( ctl, txt );

		Application.OpenURL( path );
	}

	private void share_url_req( GameLib app, int mode, params string[] para ){

		// Mode comes from key_start - 2 in twitter_ctrl: 0 opens Twitter, any other value opens
		// LINE.
		if( mode == 0 ){		/* twitter */
			twitter_url_req( app, para );
		}
		else{					/* line */
			line_url_req( app, para );
		}

	}

	//========================================================================
	// 日付更新チェック
	//   引 数：GameLib , mode１:セーブ反映	 
	//   戻り値：1=日付が変わった
	//------------------------------------------------------------------------
	private int daily_chk(GameLib app, int mode )
	{
		int updt = 0;
		
		int nen, tuki, hi;					/* 現在の年月日 */
		int nen2, tuki2, hi2;				/* 保存した年月日 */

		int day;

		System.DateTime now_time;

		now_time = System.DateTime.Now;

		nen = now_time.Year;
		tuki = now_time.Month;
		hi = now_time.Day;

		// The stored date is a two-byte year at sys_save[73], then month at [75] and day at [76].
		nen2 = bdat_get( app, app.sys_save, 73, 2 );
		tuki2 = app.sys_save[75];
		hi2 = app.sys_save[76];

		// A stored year of zero means no date was ever saved, which counts as a new day.
		if( nen2 != 0 ){
			// Elapsed time is measured from midnight of the stored date, so a date saved on the
			// 10th with now 00:05 on the 11th gives Days = 1; if the clock is earlier than the
			// stored date, Days is zero or negative and there is no update.
			day = (now_time - new System.DateTime( nen2, tuki2, hi2 )).Days;			/* 経過日数　*/
			if( day >= 1 ){
				updt = 1;
			}
		}
		else{
			updt = 1;
		}

		// With mode 0 the check only reports; with a nonzero mode a new day is also written and
		// saved, so a second call that day returns 0.
		if( updt != 0 && mode != 0 ){
  			bdat_set( app, app.sys_save, 73, (short)(nen & 0xFFFF), 2 );
			app.sys_save[75] = (sbyte)tuki;
			app.sys_save[76] = (sbyte)hi;
			data_idx_save( app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON );
		}

		return updt;
	}

	//-----------------------------------------------------------------------------
	//	マップリソース読み込み
	//-----------------------------------------------------------------------------
	public System.Collections.IEnumerator coroutine_map_res_read( GameLib app )
	{
		int i;
		
		// Each step frees memory with two collections around pending finalizers and unloads unused
		// assets, then yields so the load runs over several steps.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets ();
		yield return 0;

		if ( coroutine_pha == 1 )
		{
			// Map resources are reloaded only when field scr_hensu[299] or place scr_hensu[300]
			// differs from the loaded fldNum and plaNum.
			if ( app.fldNum != app.scr_hensu[299] || app.plaNum != app.scr_hensu[300] )
			{
				if ( app.scr_hensu[299] <= 0 )
				{
					// Cell counts round up: a 960-pixel width gives (960 + 59) / 60 = 16 cells,
					// and 1000 pixels give 17.
					app.map_put_size_x = (short)((screen_width + 59)/60);
					app.map_put_size_y = (short)((screen_height + 59)/60);
					app.map_cel_size = 60;
					app.map_cel_line_x = (short)((screen_width + 59)/60);
					app.mini_map_put_size_x = KEY_DIR_10;
					app.mini_map_put_size_y = KEY_DIR_10;

				}
				else
				{
					app.map_put_size_x = (short)((screen_width + 59)/60);
					app.map_put_size_y = (short)((screen_height + 59)/60);
					app.map_cel_size = 60;
					app.map_cel_line_x = (short)((screen_width + 59)/60);
					app.mini_map_put_size_x = KEY_DIR_SHARP;
					app.mini_map_put_size_y = KEY_DIR_SHARP;
				}

				mov_yuka_chk_init(app);

				app.enco_chk_flg = 0;

				if( GSYS.FieldManagerOn != 0){
					GSYS.draw_pause_camera = 0;
					GSYS.draw_pause = 0;
					GSYS.focus_pause = 0;

					if (Glb.Wk.game_system != null){
						g2d_camera_enable(-2);
						camera.enabled = true;
					}
					// Any exception raised while enabling the name input flag or the battle camera
					// is caught and ignored, and loading goes on.
					try{
						NameInput.ShowFlag = true;
						if( app.gamPha != KEY_DIR_25){
							btl_camera_enable(app, true);
						}
					}
					catch(System.Exception){
					}
				}

				Project3D.FieldManager.TransistMap(chk_load_map(app, app.scr_hensu[299]), 0, 0, 0);
				// After the map change, objects 0 to 199 and 5000 onward (KEY_DIR_16 of them) are
				// deleted.
				for( i = 0; i < 200; i++ ){
					Project3D.FieldManager.DeleteObject(i);
				}
				for( i = 0; i < KEY_DIR_16; i++ ){
					Project3D.FieldManager.DeleteObject(5000+i);
				}
				// Fields at or below 0 keep the 3D map hidden.
				if( app.scr_hensu[299] <= 0 ){
					obj_set_active( app, false );
				}
				light_obj_set(app);

				gctrl_map_png_set( app, app.scr_hensu[299], app.scr_hensu[300] );

				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				System.GC.Collect();
				Resources.UnloadUnusedAssets ();
				yield return 0;

				map_emy_tbl_get( app, app.scr_hensu[299], app.scr_hensu[300] );

				// fldNum and plaNum are updated only after the map loads, so the comparison above
				// triggers again if loading stops before this point.
				app.fldNum = (sbyte)app.scr_hensu[299];
				app.plaNum = (sbyte)app.scr_hensu[300];

				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				System.GC.Collect();
				Resources.UnloadUnusedAssets ();
				yield return 0;

				if( app.scr_hensu[299] <= 0 && app.scr_hensu[299] != 99 )
				{
					char_font_set( app, KEY_DIR_18 );
				}
				else
				{
					char_font_set( app, USER_KEY_BUTTON_MAX );
				}
				app.map_op_del_flg = false;

			} else if (app.map_op_del_flg) {
				// Without a map change, the map_op_del_flg path only restores the font set and
				// resets ply_speed to 1.
				if( app.scr_hensu[299] <= 0 && app.scr_hensu[299] != 99 )
				{
					char_font_set( app, KEY_DIR_18 );
				}
				else{
					char_font_set( app, USER_KEY_BUTTON_MAX );
				}
				ply_speed = 1;
				app.map_op_del_flg = false;
			}

			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets ();
			yield return 0;

			image_ptn_set_name_png(app, "set", 0, null, -1, 2, KEY_ALL_WORK_IDX);

			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets ();
			yield return 0;

			image_ptn_set_name_png(app, "set1", KEY_DIR_SC_UP, null, -1, KEY_DIR_6, KEY_ALL_WORK_IDX);

			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets ();
			yield return 0;

			map_chr_img_set2( app, app.scr_hensu[299] );

			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets ();
			yield return 0;
		}

		// Past the resource stage; the steps below run whatever coroutine_pha was on entry.
		coroutine_pha = 2;

		// Map number packs field and place as field * 4 + place: field 3, place 2 gives 14.
		app.mapNum = (app.scr_hensu[299]<<2)+app.scr_hensu[300];

		gctrl_gchr_init( app );
		gchr_init( app );

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets ();
		yield return 0;

		// The common script mstr_000 is read first, and its size becomes the offset for the field
		// script.
		string buff = string.Format("{0}_{1:D3}", "mstr", 0);
		int scr_size = file_read( buff, app.scr_data, 0, app.scr_data.Length, 1 );

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets ();
		yield return 0;

		if( app.scr_hensu[260] != 999 ){
			// The field script name is field + 1 with three digits, so field 4 reads mstr_005,
			// appended after the common script.
			buff = string.Format("{0}_{1:D3}", "mstr", app.scr_hensu[299] + 1);
			scr_size += file_read( buff, app.scr_data, scr_size, app.scr_data.Length, 1 );

			scr_init( app, 0, scr_size );
			app.scr_hensu[0] = 3;
		}else{
			app.scr_hensu[6] = 0;
		}

		effect_work_init();

		app.air_ship_ofy = 0;
		app.air_ship_addy = 0;
		app.submarine_flg = 0;
		Slb.SndDrv.snd_req_wait = KEY_DIR_6;

		// A pending airship arrival on a field at or below 0 lifts it by 96, stores its type in
		// scr_flg[KEY_DIR_23] and clears the request.
		if (app.scr_flg[62] != 0 && app.scr_hensu[299] <= 0){
			app.air_ship_ofy = 96;
			app.scr_flg[62] = 0;

			app.scr_flg[KEY_DIR_23] = (sbyte)airship_typ_get( app );

			app.scr_flg[58] = 0;
			if( app.scr_flg[KEY_DIR_ANA_ALL4] == 3 ){
				efe_set( app, 11, 4, 9998, 9998, 0 );
				app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
			}
		}

		if( app.scr_hensu[299] == 0 ){
			if( app.scr_flg[KEY_DIR_23] == 1 ){
				app.scr_flg[KEY_SENSOR_INIT] = 0;
				app.scr_flg[58] = 0;
			}
			else if( app.scr_flg[KEY_DIR_23] == 2 ){
				app.scr_flg[58] = 0;
				app.scr_flg[KEY_SENSOR_INIT] = 0;
				app.air_ship_ofy = 96;
			}
		}

		// A continued game restores the airship height for types 2 and 5 and skips the map name
		// when scr_flg[60] is set; this must run before scr_flg[60] is cleared further down.
		if( app.continue_flg != 0 ){
			if( app.scr_flg[KEY_DIR_23] == 2 || app.scr_flg[KEY_DIR_23] == 5 ){
				app.air_ship_ofy = 96;
			}
			if (app.scr_flg[60] != 0){
				app.map_name_cancel = 1;
			}
		}

		GSYS.ev_suspend_resume_flg = 0;

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets ();
		yield return 0;

		if( app.continue_flg == 0 ){
			// A fresh arrival clears scr_hensu[100] onward (KEY_DIR_6 entries), leaving the first
			// two alone when niku_reset_cancel_flg is set.
			for( i = 0; i < KEY_DIR_6; i++ ){
				if (app.niku_reset_cancel_flg != 0 && i < 2){
					continue;
				}
			  	app.scr_hensu[100 + i] = 0;
			}
			app.encounter_init_flg = 1;
			app.scr_hensu[763] = 0;
			app.scr_hensu[176] = 0;
			sp_chr_init( app );
		}else{
			// A continued game draws a value from 1 to 4 for scr_hensu[310] only when it is 0,
			// scr_hensu[1094] is 0 and scr_hensu[1106] is between 0 and 3.
			if( app.scr_hensu[310] == 0
				&& app.scr_hensu[1094] == 0
				&& app.scr_hensu[1106] >= 0
				&& (app.scr_hensu[1106] + 1 < 5)
			  ){
				app.scr_hensu[310] = (short)(srnd(app) % 4 + 1);
			}
		}

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets ();
		yield return 0;


		app.scr_hensu[261] = 0;

		app.mnuFlg = 0;
			app.selMnu = 0;
		app.map_rewrite_flg = 1;
		app.joy_wait = 8;
		app.map_effect_mode = 0;
		app.null_parts_map_num = app.scr_hensu[299];
		int idx = app.scr_hensu[300];
		app.OldmapNum = app.mapNum;
		// Only the KEY_DIR_1 bits of the place number select the pattern, height, stop and warp
		// tables below.
		idx	&= KEY_DIR_1;

		gctrl_map_ptn_tbl_get( app, app.scr_hensu[299], idx );

		map_ex_ptn_tbl_get( app, app.scr_hensu[299], idx );

		app.scr_min_x = app.scr_min_y = 0;
		// Scroll limits are the map size in 60-pixel cells.
		app.scr_max_x = app.map_size_x*60;
		app.scr_max_y = app.map_size_y*60;

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets ();
		yield return 0;

		// A scr_hensu[290] of 0 gives one full-screen view; otherwise two views each take half the
		// width, with half the columns rounded up, such as (16 + 1) / 2 = 8.
		if( app.scr_hensu[290] == 0 ){
			gctrl_v2_scr_data_set( app, 0,
						   app.scr_hensu[3701],
						   0, 0,
						   (short)((screen_width+59)/60),
						   (short)((screen_height+59)/60),
						   screen_width,
						   screen_height );

			gctrl_v2_scr_stop_set( app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y );
		}

		else{

			v2_scr_cnt_set( app, 1 );
			gctrl_v2_scr_data_set( app, 0,
						   0,
						   0, 0,
						   (short)((((screen_width+59)/60)+1)/2),
						   (short)((screen_height+59)/60),
						   screen_width/2,
						   screen_height );
			gctrl_v2_scr_stop_set( app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y );
			gctrl_v2_scr_data_set( app, 1,
						   1,
						   screen_width/2, 0,
						   (short)((((screen_width+59)/60)+1)/2),
						   (short)((screen_height+59)/60),
						   screen_width/2,
						   screen_height );
			gctrl_v2_scr_stop_set( app, 1, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y );
		}

		// View 0 is pushed after both views are set up.
		gctrl_v2_scr_push( app, 0 );

		gctrl_map_height_get( app, app.scr_hensu[299], idx );

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets ();
		yield return 0;

		gctrl_map_stop_get( app, app.scr_hensu[299], idx );
		gctrl_map_worp_get( app, app.scr_hensu[299], idx );

		app.map_scroll_hosei_flg = 1;

		emy_data_init( app, 0 );
		emy_pos_area_init( app );

		// scr_flg[60] maps to scr_flg[59]: 0 stays 0, 1 gives 1, any other value gives 3, and
		// scr_flg[60] is then cleared.
		if( app.scr_flg[60] == 0 ){
			app.scr_flg[59] = 0;
		}else{
			if( app.scr_flg[60] == 1 ){
				app.scr_flg[59] = 1;
			}else{
				app.scr_flg[59] = 3;
			}
			app.scr_flg[60] = 0;
		}

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets ();
		yield return 0;

		app.scr_btl_field = -1;
		app.btbg_kousei_tbl_sub_idx = 0;

		map_name_chk(app, app.scr_hensu[260]);
		map_name_floor_chk(app, app.scr_hensu[260]);

		// An effect request of 2 or more is played and cleared: 4 uses 9999, others 9998; a value
		// of 3 was already handled and cleared on the airship path above.
		if( app.scr_flg[KEY_DIR_ANA_ALL4] >= 2 ){
			if( app.scr_flg[KEY_DIR_ANA_ALL4] == 4 ){
				efe_set( app, 11, 4, 9999, 9999, 0 );
			}else{
				efe_set( app, 11, 4, 9998, 9998, 0 );
			}
			app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
		}

		// scr_hensu[268] is cleared on arrival unless the area's escape entry is 9999; area 999
		// skips the table.
		if( app.scr_hensu[260] != 999 && map_escape_tbl[app.scr_hensu[260]][0] != 9999 ){
			app.scr_hensu[268] = 0;
		}

		app.niku_reset_cancel_flg = 0;

		btl_wait_jyoken_reset( app );

		btl_eve_work_init(app);

		cock_half_wait_init(app);

		map_top_obj_init(app);
		// Setting 0 marks the load done before the final cleanup and the clamps below.
		coroutine_pha = 0;

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets ();

		// Negative values of scr_hensu[1094] and scr_hensu[1096] are raised to 0 as the last step.
		if( app.scr_hensu[1094] < 0 ){
			app.scr_hensu[1094] = 0;
		}

		if( app.scr_hensu[1096] < 0 ){
			app.scr_hensu[1096] = 0;
		}
	}
	
}
