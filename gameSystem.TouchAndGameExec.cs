/*
 * Turns each frame's raw touches into per-slot press, drag and release events, and runs the
 * per-frame game step around them. onTouchEvent maps up to three touches into virtual-resolution
 * coordinates and gives each a slot from 0 to 2. It then calls onTouchEventSub, which keeps the
 * last raw position per slot in old_mv_x/old_mv_y (-1 meaning free) and appends a typed event to
 * the active bank of sys_touch_on_buff. game_exec reads touches only while not_render_flg is 0,
 * then runs sound, touch and key handling, the purchase flow, painting and the gameMode steps, and
 * finally requests on-screen key areas. Small helpers also rotate or scale objects by index in
 * GSYS.cobj_data_obj.
 */
using UnityEngine;
using System;

public partial class gameSystem {
	/// <summary>
	/// Last raw virtual-resolution position per slot (0 to 2). A value of -1 marks a slot with no
	/// press in progress, and that decides whether a touch sends a press (free slot) or a drag
	/// (held slot).
	/// </summary>
	private int[] old_mv_x = new int[3];
	private int[] old_mv_y = new int[3];
	/// <summary>
	/// Per-slot position after onTouchEventSub applies the touch offsets, the 180-degree mirroring
	/// and canvas_scale. Reset to -1 on release.
	/// </summary>
	private int[] old_mv_x2 = new int[3];
	private int[] old_mv_y2 = new int[3];
	private int old_ev_time;
	/// <summary>
	/// Number of slots counted as pressed. It is -1 after key_old_posi_work_init, and the press
	/// paths raise it to 0 before counting, so the first press yields 1.
	/// </summary>
	private int sys_key_old_cnt;
	// Two banks of SYS_TOUCH_MAX events of {type, x, y}.
	private int[,,] sys_touch_on_buff = new int[2, SYS_TOUCH_MAX, 3];
	/// <summary>
	/// Next write index in each bank. It wraps to 0 after SYS_TOUCH_MAX - 1, so the oldest events
	/// are overwritten once a bank fills.
	/// </summary>
	private int[] sys_touch_on_cnt = new int[2];
	/// <summary>
	/// Selects which of the two banks onTouchEventSub writes into.
	/// </summary>
	private int sys_touch_swap;
	/// <summary>
	/// 0 means no pinch. Once a pinch starts: 1 steady, 2 fingers closer, 3 fingers apart, judged
	/// by more than 3 pixels of change per frame.
	/// </summary>
	private int pinch_flg;
	private float pinch_dist;
	/// <summary>
	/// 9999 means no baseline distance yet; onTouchEvent resets it to this whenever fewer than two
	/// touches are down.
	/// </summary>
	private float pinch_old_dist = 9999.0f;
	private int sys_width, sys_height;
	private int touch_offwidth, touch_offheight;
	private int touch_screen_width, touch_screen_height;
	private int not_render_flg;
	private int taiken_item_buy_chk;
	private string model_name;
	/// <summary>
	/// Per touch position i this frame: virtual-resolution x and y, and the slot chosen for it, or
	/// -1 if none.
	/// </summary>
	private int[] key_newx = new int[3], key_newy = new int[3], key_newidx = new int[3];
	/// <summary>
	/// Scratch flags that pick which positions or slots get press or release events; their meaning
	/// differs per loop below.
	/// </summary>
	private int[] key_flgp = new int[3];
	private int last_mv_x, last_mv_y, last_mv_timer;
	private int last_key_pos_on_x, last_key_pos_on_y;
	private int call_touch_x, call_touch_y;
	// -9999: the mirrored offset is not worked out yet.
	private int calac_key_x = -9999, calac_key_y;
	/// <summary>
	/// onTouchEventSub treats only 180 specially; any other value just subtracts the touch offsets.
	/// </summary>
	private int canvas_rotate;
	private float canvas_scale = 1.0f;
	private int disp_width, disp_height;
	public static int G2dCameraOffsetX, G2dCameraOffsetY;
	private bool[] cam_flush_flg = new bool[3];
	/// <summary>
	/// Purchase request state read by game_exec; a request is handled only while kakin_ans_flg and
	/// kakin_cancel_flg are both 0.
	/// </summary>
	private int kakin_req_flg, kakin_ans_flg, kakin_cancel_flg;

    /// <summary>
    /// Adds the given Euler rotation (degrees) to the object's current rotation. A null entry is
    /// skipped, but cobj_num must still be a valid index into cobj_data_obj.
    /// </summary>
    void M_postRotate2(int cobj_num, float x, float y, float z)
    {

        Vector3 rot = new Vector3(x, y, z);
        if (GSYS.cobj_data_obj[cobj_num] != null)
        {
            GSYS.cobj_data_obj[cobj_num].transform.Rotate(rot);
        }
    }

    /// <summary>
    /// Replaces the object's world rotation with the given Euler angles, unlike M_postRotate2,
    /// which adds to the current one.
    /// </summary>
    void M_postRotate(int cobj_num, float x, float y, float z) {

		Vector3 rot = new Vector3 (x, y, z);
        if (GSYS.cobj_data_obj[cobj_num] != null )
        {
            GSYS.cobj_data_obj[cobj_num].transform.rotation = Quaternion.Euler(rot);

        }
	}

	/// <summary>
	/// Sets local scale to (x, y, z); the local named rot holds a scale here.
	/// </summary>
	void M_postScale( int cobj_num , float x , float y , float z ){

		Vector3 rot = new Vector3 (x, y, z);
		if (GSYS.cobj_data_obj[cobj_num] != null) 
		{
			GSYS.cobj_data_obj[cobj_num].transform.localScale = rot;
		}
	}
	
	/// <summary>
	/// Writes 300 entries, so keep_read_tex_name needs at least 300 slots.
	/// </summary>
	void keep_read_tex_name_reset()
	{
		for(int i=0;i<300;i++)
		{
			keep_read_tex_name[i] = "";
		}
		return ;
	}

	
	int hard_shadow_chk(int mode)
	{
		int status;
		string txt;
		
		status = 0;

		if( mode == 0 )
		{
			txt = SystemInfo.operatingSystem;
			
			if( txt.Contains("OS 2") )
			{
				status = 0;
			}
			
			txt = SystemInfo.graphicsDeviceName;
			if( txt.Contains("Tegra") )
			{
				status = 0;
			}
			if( txt.Contains("Adreno (TM) 205") || txt.Contains("Adreno (TM) 220") )
			{
				
				status = 0;
			}
			if( txt.Contains("PowerVR") )
			{
				status = 0;
			}
			
		}
		
		
		return status;
	}
	
	#region タッチコントロール
	//情報取得は共通；
	public void onTouchEvent()
	{
		// Called once per frame from game_exec. Clearing the touch positions first means
		// touch_pos_* only hold positions seen in this frame.
		int mv_x = 0;
		int mv_y = 0;
		int i = 0;
		int j;
		int k;
		int idx = -1;
		
		
		//最初にタッチ座標をクリアする
		touch_pos_clr();
		
		//フリック終了位置を初期化
		flick_end_flg = 0;
		
		//戻るボタン		
		if (Input.GetKeyDown((KeyCode)KEY_DIR_13))
		{
			// KEY_DIR_13 is cast to a KeyCode. The back key takes priority, so a frame where it
			// goes down skips the Menu and icade_key_event_chk checks.
			onKeyEventBack(0);
		}
		else if (Input.GetKeyDown(KeyCode.Menu))
		{
			onKeyEventMenu();
		}
		else
		{
		    icade_key_event_chk();
		}

		int type, key_state;
		int tile, touch_count;

		//タッチイベント
		key_state = 0;
		if (key_state == 0)
		{
			//イベントタッチ数
			tile = Input.touchCount;
			// Only the first three touches are handled, because every per-slot array here has
			// length 3.
			if (tile > 3) tile = 3;

			//イベント情報設定
			//座標更新
			//idx＝１．０から保存数に組み替え
			//del・・押しっぱなしを離したとき、新規に押し直したとき
//touch数ループ
			for (i = 0; i < Input.touchCount; ++i)
			{
				if (i >= 3) break;

				Touch touch = Input.GetTouch(i);

				//イベント情報
				type = i;
				// Unity reports touch positions with the origin at the bottom left, so the y flip
				// makes it top left. A nonzero screen_rotate then mirrors both axes.
				mv_x = (int)touch.position.x;
				mv_y = (int)touch.position.y;
				//Y座標反転
				mv_y = camera.pixelHeight - mv_y;
				//pc用
				if (screen_rotate != 0)
				{
					mv_x = camera.pixelWidth - mv_x;
					mv_y = camera.pixelHeight - mv_y;
				}

				//仮想解像度へ拡縮してタッチ座標変更
				key_newx[i] = (int)((mv_x - view_x) / view_scale) + G2dCameraOffsetX;
				key_newy[i] = (int)((mv_y - view_y) / view_scale) + G2dCameraOffsetY;

				//タッチバリア判定(ドラッグとプレス判定反映)
				int cnt = 0;
				int far = 80;
				// A moving touch searches with cnt 0 and far 80; any other phase passes KEY_DIR_12
				// for both to getPointerId.
				if (touch.phase != TouchPhase.Moved)
				{
					cnt = KEY_DIR_12;
					far = KEY_DIR_12;
				}

                //キー追加で値をプラス
                if (gameLibWork.sys_save[KEY_DIR_4] == 0)
                {
                    //キーの値は入力分だけ埋める
                    key_newidx[i] = touch.fingerId;

                    //配列範囲から出たら±からキーを取る
                    if (key_newidx[i] >= 3)
                    {
                        // fingerId is used as the slot directly. Above 2 it no longer fits, so
                        // getPointerId is tried with the search values times 1 and then times 2,
                        // since cnt2 stops before 3. Example: a moving finger with fingerId 4 is
                        // looked up with (0, 80), then (0, 160).
                        int cnt2 = 1;
                        key_newidx[i] = -1;

                        //3.4.5のキーが設定されている時だけトライ
                        while (key_newidx[i] == -1 && cnt2 < 3)
                        {
                            key_newidx[i] = getPointerId(key_newx[i], key_newy[i], cnt * cnt2, far * cnt2);
                            cnt2++;
                        }
                    }

                    //とれなかった場合
                    if (key_newidx[i] == -1)
                    {
                        // With sys_save[KEY_DIR_4] at 0, a touch always ends with a slot: anything
                        // still unresolved goes into slot 2.
                        key_newidx[i] = 2;
                    }
                }
                else {
                    // With sys_save[KEY_DIR_4] nonzero, the slot comes only from getPointerId and
                    // may stay -1, which the later loops skip.
                    key_newidx[i] = getPointerId(key_newx[i], key_newy[i], cnt, far);
                }

			}
		
			
			// Second pass over the same touches, now that every position's slot is known, so each
			// phase handler can look at all touches of the frame.
			for (i = 0; i < tile; ++i)
			{
				type = i;
				Touch touch = Input.GetTouch(i);
				switch (touch.phase)
				{
					//タッチした
					case TouchPhase.Began:
					case TouchPhase.Stationary:
						//タッチ数分ループする//押しっぱの判定削除
						//キーのデータは各タッチごとに設定する
						//自分自身のキーは省く//押しっぱなし先削除
						//タッチの数＞弾いた指の数＞フリックを除く指だけ入れたデータ
						//新規で押したキーだけを送るつもりで
						for (j = 0; j < 3; j++ )
						{
							// Here key_flgp is indexed by touch position: a position is flagged
							// when its touch got a slot.
							key_flgp[j] = 0;
						}
						//使う予定のデータのフラグをたてる//結局KEY_MAX分回さずタイ数分回すおことに
						for (k = 0; k < tile; k++)
						{
							mv_x = key_newx[k];
							mv_y = key_newy[k];
							idx = key_newidx[k];
							if (idx != -1) key_flgp[k] = 1;
						}

						//旧キーを使ったカウンタをリセット
						if (sys_key_old_cnt < 0) sys_key_old_cnt = 0;
						//今回のタッチ分だけ送る//新規追加値以外にもフラグを立てて送ることに
						for (j = 0; j < 3; j++)
						{
							if (key_flgp[j] == 0)	continue;

							// Only a free slot (old_mv_x of -1) gets a press event. A slot already
							// held is left to the drag loop below, so a Stationary touch doesn't
							// press again every frame.
							if (old_mv_x[key_newidx[j]] != -1) continue;
							//旧キー情報に登録
							onTouchEventSub(key_newidx[j], key_newx[j], key_newy[j], 0);
							//カウンタ進める
							sys_key_old_cnt++;
						}


						//Particleの位置更新
						if (i < 2)
						{
							//通常のタッチの時だけ演出
							if (gameLibWork.sys_save[KEY_DIR_MENU] != 0)

							{
								//TOUCH最初の１点から波紋演出
								if (touch.phase == TouchPhase.Began)
								{
									// Particles appear only when sys_save[KEY_DIR_MENU] is nonzero
									// and only for the first two touches: type 1 once on Began,
									// and type 0 on every such frame.
									Glb.Wk.touch_particle.make_particle(mv_x, mv_y, 1, 499.9f);
								}
								//波紋追加 fortest
								Glb.Wk.touch_particle.make_particle(mv_x, mv_y, 0, 499.9f);
							}

							// touch_pos_* were cleared at the start of the frame, so this refills
							// them; the first-touch position is written only on Began.
							if (key_newidx[i] != -1) set_touch_pos(key_newidx[i], key_newx[i], key_newy[i]);
							if (touch.phase == TouchPhase.Began && key_newidx[i] != -1)
							{
								set_first_touch_pos(key_newidx[i], key_newx[i], key_newy[i]);
							}
						}
						break;
					//タッチ終了
					case TouchPhase.Ended:
					case TouchPhase.Canceled:
						//kari
						int tile_tmp;
						// tile is used as a countdown below and restored afterwards, because it is
						// also the bound of the outer loop over touches.
						tile_tmp = tile;

						//旧タッチ数と現タッチ数同じの場合
						//現在のタッチを終了にする
						if (sys_key_old_cnt >= tile)
						{
							//弾いた指の分のデータを設定する
							for (j = 0; j < 3; j++)
							{
								// When at least as many slots are held as touches are down, every
								// flag starts set. Positions that have a slot are cleared, then
								// the entry at the ending touch's slot number is set again.
								key_flgp[j] = 1;//flase解除ずっと押しっぱにしておく//true解除知りたい時は反対に
							}
							//押しっぱ後に変えたものだけを送るように
							for (k = 0; k < tile; k++)
							{
								mv_x = key_newx[k];
								mv_y = key_newy[k];
								idx = key_newidx[k];
								//放した指のキーはfalseにする
								if (idx != -1) key_flgp[k] = 0;
							}
							//現在放している指もfalseにする
							if (key_newidx[type] != -1) key_flgp[key_newidx[type]] = 1;

							//タッチの数のぶんだけ回す(旧タッチの数)
							for (j = 0; j < 3; j++)
							{
								if (key_flgp[j] == 0 )	continue;
								if (key_newidx[j] == -1) continue;
								// Each release is sent with the slot's stored old position, not
								// the current one, and each release lowers tile by one.
								if (old_mv_x[key_newidx[j]] == -1) continue;

								//キータッチデータのはずっと渡されている値があるらしいので、それで渡されてないやつを探し出し
								onTouchEventSub(key_newidx[j], old_mv_x[key_newidx[j]], old_mv_y[key_newidx[j]], 1);

								//キーを使ったカウンタを進める
								tile--;
							}
						}
						else
						{
							//１つづつだけでいい時は全部ループしない//放した時の指の番号の座標でやる
							idx = key_newidx[type];
							// With fewer slots held than touches down, only the ending touch's own
							// slot is released, and only if it still holds a position.
							if (idx != -1 && old_mv_x[idx] != -1)
							{
								onTouchEventSub(idx, old_mv_x[idx], old_mv_y[idx], 1);
							}
						}


						// The ending touch's position is also stored, clamped, as the last touch
						// position for its slot.
						if (key_newidx[i] != -1) set_last_touch_pos(key_newidx[i], key_newx[i], key_newy[i]);

						//旧タッチ数を操作
						sys_key_old_cnt = tile;
						tile = tile_tmp;

						break;
				}


//ドラッグ処理
				//Moved時コピーを消し
				if (touch.phase == TouchPhase.Moved)
				{
					// type holds the current touch index, so that position is skipped in the drag
					// loop after its press or release above. A Moved touch sets -1, so every
					// position, its own included, can send a drag.
					type = -1;
				}
//押されてるキー数cntでループする
				for (j = 0; j < tile; j++)
				{
					if (key_newidx[j] == -1) continue;
					mv_x = key_newx[j];
					mv_y = key_newy[j];
					idx = key_newidx[j];

                    // Drags go only to slots that already hold a press. A Moved phase forces the
                    // event even if the rounded position is unchanged, and onTouchEventSub then
                    // drops moves under 3 pixels on both axes.
                    if (j != type && old_mv_x[idx] != -1) {
					//座標が変わっていたら反映
					if (old_mv_x[idx] != mv_x || old_mv_y[idx] != mv_y || touch.phase == TouchPhase.Moved)
					{
						//旧情報登録処理(ev==2で立てるつもりだが)
						//全部三つにしてもいいが、index保存情報がある関係上ifであったらのほうが都合がいい
						onTouchEventSub(idx, mv_x, mv_y, 2);

						//座標更新 TOUCH最初の１点から
						if (j < 2)
						{
							//通常のタッチの時だけ演出
							if (gameLibWork.sys_save[KEY_DIR_MENU] != 0)
							{
								//u1.42.2 旧sendMessage dr ondrag更新用波紋
								Glb.Wk.touch_particle.make_particle(mv_x, mv_y, 0, 499.9f);
							}

							// While dragging, only the first two positions refresh touch_pos_* and
							// the particles.
							set_touch_pos(key_newidx[j], key_newx[j], key_newy[j]);
						}
					}
					}

				}
			}




			//double touch ctrl
			if (Input.touchCount >= 2)
			{
				// The pinch uses the first two touches in raw screen pixels, not the
				// virtual-resolution positions.
				Touch touch0 = Input.GetTouch(0);
				Touch touch1 = Input.GetTouch(1);

				//pinch get
				pinch_dist = Vector2.Distance(touch0.position, touch1.position);

				//pinch check
				if (pinch_old_dist != 9999.0f)
				{
					float distance;

					//距離の更新
					distance = (pinch_dist - pinch_old_dist);

					if (pinch_flg == 0)
					{
						//難しくしてみたとき
						if (distance < 0)
						{
							distance = (distance) * -1;
						}
						//値が大きかったらvecftoint2ぴ
						if (distance > 50)
						{
							//距離もdeないが
							pinch_flg = 1;//ifがあるからタッチで
							//てすと
							touch_pos_clr();

						}
						//変わらないｇ
						//screen拡縮とか
					}
					else
					{
						// While a pinch is active, the change is measured from the previous frame,
						// because the baseline is updated every frame below.
						if (distance > 3)
						{
							//脂の距離を足した
							pinch_flg = 3;
						}
						else if (distance < -3)
						{
							//脂の距離を減らした
							pinch_flg = 2;
						}
						else
						{
							//脂の表さらす
							pinch_flg = 1;
						}
					}
				}

				// The baseline is saved on the first two-finger frame and on every frame of an
				// active pinch.
				if (pinch_flg != 0 || pinch_old_dist == 9999.0f)
				{
					//前回距離情報保存
					pinch_old_dist = pinch_dist;

				}
			}
			else	//増やしたらお終れる
			{
				// Ending a pinch clears the touch positions, so none from that frame survive.
				if (pinch_flg != 0)
				{
					//押した情報消し
					touch_pos_clr();
				}
				pinch_flg = 0;
				pinch_old_dist = 9999.0f;
			}
			//double touch ctrl

		}
		else
		{

			//マウスコントロール
			if (Input.GetMouseButtonDown(0) ||
				Input.GetMouseButtonUp(0) ||
				Input.GetMouseButton(0))
			{
				// The mouse is handled as a single touch at position 0 and follows the touch path:
				// press on button down or held, release on button up, then drag while held.
				type = 0;
				tile = 1;
				touch_count = 0;
				int cnt = 0;
				int far = 80;
				if (Input.GetMouseButton(0) == false)
				{
					cnt = KEY_DIR_12;
					far = KEY_DIR_12;
				}

                //事前設定
                {
                    mv_x = (int)Input.mousePosition.x;
                    mv_y = (int)Input.mousePosition.y;
                    //Y座標反転
                    mv_y = camera.pixelHeight - mv_y;
                    //pc用
                    if (screen_rotate != 0)
                    {
                        mv_x = camera.pixelWidth - mv_x;
                        mv_y = camera.pixelHeight - mv_y;
                    }

                    //仮想解像度へ拡縮してタッチ座標変更
                    key_newx[type] = (int)((mv_x - view_x) / view_scale) + G2dCameraOffsetX;
                    key_newy[type] = (int)((mv_y - view_y) / view_scale) + G2dCameraOffsetY;

                    //キー追加で値をプラス

                    if (gameLibWork.sys_save[KEY_DIR_4] == 0)
                    {
                        key_newidx[type] = 0;
                        //キーの値は入力分だけ埋める
                        if (key_newidx[type] >= 3)
                        {
                            key_newidx[type] = getPointerId(key_newx[type], key_newy[type], cnt, far);
                        }
                    }
                    else {
                        key_newidx[type] = getPointerId(key_newx[type], key_newy[type], cnt, far);
                    }
                }

				if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
				{
					//扱うタッチを０で固定しない
					for (touch_count = 0; touch_count < 3; touch_count++)
					{
						key_flgp[touch_count] = 0;
					}
					//使うキーの初期化
					for (i = 0; i < tile; i++)
					{
						mv_x = key_newx[i];
						mv_y = key_newy[i];
						idx = key_newidx[i];
						if (idx != -1) key_flgp[idx] = 1;
					}
					//キーの数が０未満なら０をセット
					if (sys_key_old_cnt < 0) sys_key_old_cnt = 0;
					//登録
					for (touch_count = 0; touch_count < 3; touch_count++)
					{
						if (key_flgp[touch_count] == 0)	continue;

						if (old_mv_x[touch_count] != -1) continue;

						onTouchEventSub(touch_count, key_newx[touch_count], key_newy[touch_count], 0);
						sys_key_old_cnt++;
					}

					//通常のタッチの時だけ演出
					if (gameLibWork.sys_save[KEY_DIR_MENU] != 0)
					{
						//TOUCH最初の１点から波紋演出
						if (Input.GetMouseButtonDown(0))
						{
							Glb.Wk.touch_particle.make_particle(mv_x, mv_y, 1, 499.9f);
						}
						//波紋追加 fortest
						Glb.Wk.touch_particle.make_particle(mv_x, mv_y, 0, 499.9f);
					}

					if (key_newidx[0] != -1) set_touch_pos(key_newidx[0], key_newx[0], key_newy[0]);

					//最初に押したタッチ位置を記憶する
					if (Input.GetMouseButtonDown(0) && key_newidx[0] != -1)
					{
						set_first_touch_pos(key_newidx[0], key_newx[0], key_newy[0]);
					}

				}
				//タッチ終了
				else if (Input.GetMouseButtonUp(0))
				{
					int touch_tmp;
					touch_tmp = tile;

					//タッチ数が変わらない場合
					if (sys_key_old_cnt >= tile)
					{
						//弾いた指のデータを設定する
						for (touch_count = 0; touch_count < 3; touch_count++)
						{
							key_flgp[touch_count] = 1;
						}
						for (i = 0; i < tile; i++)
						{
							mv_x = key_newx[i];
							mv_y = key_newy[i];
							idx = key_newidx[i];
							if (idx != -1) key_flgp[idx] = 0;
						}

						//全部にはいれない
						if (key_newidx[type] != -1) key_flgp[key_newidx[type]] = 1;

						//タッチの数のぶんだけ回す(旧タッチの数)
						for (touch_count = 0; touch_count < 3; touch_count++)
						{
							if (key_flgp[touch_count] == 0)	continue;

							if (old_mv_x[touch_count] == -1) continue;

							onTouchEventSub(touch_count, old_mv_x[touch_count], old_mv_y[touch_count], 1);

							//キーを使ったカウンタを進める
							tile--;
						}
					}
					else
					{
						//１つづつだけでいい時は全部ループしない//放した時の指の番号の座標でやる
						idx = key_newidx[type];
						if (idx != -1 && old_mv_x[idx] != -1)
						{
							onTouchEventSub(idx, old_mv_x[idx], old_mv_y[idx], 1);
						}
					}

					if (key_newidx[0] != -1) set_last_touch_pos(key_newidx[0], key_newx[0], key_newy[0]);
					//旧キータッチ数に現タッチ数を
					sys_key_old_cnt = tile;
					//戻す
					tile = touch_tmp;
				}

				//ドラッグ
				if (Input.GetMouseButton(0))
				{
					//ドラッグはコピーを残し
					type = -1;
				}
				for (i = 0; i < tile; i++)
				{
					if (key_newidx[i] == -1) continue;
					mv_x = key_newx[i];
					mv_y = key_newy[i];
					idx = key_newidx[i];

                    if (i != type && old_mv_x[idx] != -1) {	//ドラッグ時の座標登録
					//座標が変わっていたら反映
					if (old_mv_x[idx] != mv_x || old_mv_y[idx] != mv_y)
					{
						//旧情報登録処理(ev==2で立てるつもりだが)
						//全部三つにしてもいいが、index保存情報がある関係上ifであったらのほうが都合がいい
						onTouchEventSub(idx, mv_x, mv_y, 2);
					}
                    }

					//通常のタッチの時だけ演出
					if (i == 0)
                    {
                        if (gameLibWork.sys_save[KEY_DIR_MENU] != 0)
                        {
                            //座標更新 TOUCH最初の１点から
                            //u1.42.2 旧update dr ondrag更新用波紋
                            Glb.Wk.touch_particle.make_particle(mv_x, mv_y, 0, 499.9f);
                        }

                        set_touch_pos(key_newidx[i], key_newx[i], key_newy[i]);
					}
				}

			}
		}
	}
	
	/// <summary>
	/// ev selects the event: 0 press, 1 release, 2 drag. A drag of less than 3 pixels on both axes
	/// from the stored position returns early and leaves the stored position unchanged, so slow
	/// moves build up until one axis reaches 3.
	/// </summary>
	public void onTouchEventSub(int idx,int x, int y,int ev)
	{
		int wx, wy;

		//ドラッグ時チェック
		if (ev == 2)
		{
			//差分保存
			wx = old_mv_x[idx] - x;
			wy = old_mv_y[idx] - y;
			if (wx < 0) wx *= -1 ;
			if (wy < 0) wy *= -1;
			//１０から３へ振分時低負荷
			if (wx < 3 && wy < 3)
			{
				//情報保存しないで抜ける
				return;
			}
		}

		//お旧情報保存
		old_mv_x[idx] = x;
		old_mv_y[idx] = y;
		
		if( canvas_rotate == 180 )
		{
			// The mirrored offset is worked out once and reused on later calls. Example: sys_width
			// 1000, touch_offwidth 100 and touch_screen_width 800 give 1000 - 900 = 100, so x 150
			// becomes 800 - (150 - 100) = 750.
			if( calac_key_x == -9999 )
			{
				calac_key_x = sys_width - (touch_offwidth + touch_screen_width);
				calac_key_y = sys_height - (touch_offheight + touch_screen_height);
			}
			
			x -= calac_key_x;
			y -= calac_key_y;
			x = (touch_screen_width - x);
			y = (touch_screen_height - y);
		}
		else
		{
			x -= touch_offwidth;
			y -= touch_offheight;
		}
		
		// The float result is truncated to int; e.g. 750 / 1.25 gives 600.
		x = (int)(x/canvas_scale);
		y = (int)(y/canvas_scale);
		
		//新旧情報保存
		old_mv_x2[idx] = x;
		old_mv_y2[idx] = y;
		
		call_touch_x = x;
		call_touch_y = y;
		
		// wx is reused as the write index in the active bank. The counter wraps, so the index
		// cycles through 0 to SYS_TOUCH_MAX - 1.
		wx = sys_touch_on_cnt[sys_touch_swap];
		sys_touch_on_cnt[sys_touch_swap] = (sys_touch_on_cnt[sys_touch_swap]+1)%SYS_TOUCH_MAX;
		
		
		switch(ev)
		{
		// Buffer type codes differ from ev: a press is stored as 0, a drag as 1 and a release as
		// 2.
		case 0:
			// A press also sets the shared touch_sensor_flg to 1; this method never clears it.
			shared_data.touch_sensor_flg = 1;
			
			sys_touch_on_buff[sys_touch_swap,wx,0] = 0;
			sys_touch_on_buff[sys_touch_swap,wx,1] = x;
			sys_touch_on_buff[sys_touch_swap,wx,2] = y;
			
			last_key_pos_on_x = x;
			last_key_pos_on_y = y;
			break;
		case 1:
			last_key_pos_on_x = -1;
			last_key_pos_on_y = -1;
			
			sys_touch_on_buff[sys_touch_swap,wx,0] = 2;
			sys_touch_on_buff[sys_touch_swap,wx,1] = x;
			sys_touch_on_buff[sys_touch_swap,wx,2] = y;

			//旧情報を初期値にする
			old_mv_x[idx] = old_mv_y[idx] = -1;
			old_mv_x2[idx] = old_mv_y2[idx] = -1;
			break;
		case 2:
			//起動直後だけ登録していなかったら最初の座標を登録
			if (last_key_pos_on_x <= 0)
			{
				// last_key_pos_on_x is -1 after a release, so the first drag after one records its
				// own position as the start.
				last_key_pos_on_x = x;
				last_key_pos_on_y = y;
			}

			//弾いた次の初謀が４回のときがある
			sys_touch_on_buff[sys_touch_swap,wx,0] = 1;
			sys_touch_on_buff[sys_touch_swap,wx,1] = x;
			sys_touch_on_buff[sys_touch_swap,wx,2] = y;
			break;
		}
	}
	
	/// <summary>
	/// Stores a clamped position: each axis is limited to the range from the camera offset to the
	/// display size plus that offset. Example: offset 0 and disp_width 640 turn x 700 into 640 and
	/// x -5 into 0.
	/// </summary>
	public void set_touch_pos(int idx,int x, int y)
	{
		
		int cameraOffsetX = G2dCameraOffsetX;
		int cameraOffsetY = G2dCameraOffsetY;
		
        touch_pos_x[idx] = x;
        touch_pos_y[idx] = y;

        if (touch_pos_x[idx] < cameraOffsetX)
        {
            touch_pos_x[idx] = cameraOffsetX;
        }
        else if (touch_pos_x[idx] > (disp_width+cameraOffsetX))
        {
            touch_pos_x[idx] = (disp_width+cameraOffsetX);
        }

        if (touch_pos_y[idx] < cameraOffsetY)
        {
            touch_pos_y[idx] = cameraOffsetY;
        }
        else if (touch_pos_y[idx] > (disp_height+cameraOffsetY))
        {
            touch_pos_y[idx] = (disp_height+cameraOffsetY);
        }
    }
	
	/// <summary>
	/// Same clamping as set_touch_pos, written to last_touch_pos_*.
	/// </summary>
	public void set_last_touch_pos(int idx,int x, int y)
	{
		
		int cameraOffsetX = G2dCameraOffsetX;
		int cameraOffsetY = G2dCameraOffsetY;
		
        last_touch_pos_x[idx] = x;
        last_touch_pos_y[idx] = y;

        if (last_touch_pos_x[idx] < cameraOffsetX)
        {
            last_touch_pos_x[idx] = cameraOffsetX;
        }
        else if (last_touch_pos_x[idx] > (disp_width+cameraOffsetX))
        {
            last_touch_pos_x[idx] = (disp_width+cameraOffsetX);
        }

        if (last_touch_pos_y[idx] < cameraOffsetY)
        {
            last_touch_pos_y[idx] = cameraOffsetY;
        }
        else if (last_touch_pos_y[idx] > (disp_height+cameraOffsetY))
        {
            last_touch_pos_y[idx] = (disp_height+cameraOffsetY);
        }
    }
	
	/// <summary>
	/// Same clamping as set_touch_pos, written to first_touch_pos_*.
	/// </summary>
	public void set_first_touch_pos(int idx,int x, int y)
	{
		
		int cameraOffsetX = G2dCameraOffsetX;
		int cameraOffsetY = G2dCameraOffsetY;
		
        first_touch_pos_x[idx] = x;
        first_touch_pos_y[idx] = y;

        if (first_touch_pos_x[idx] < cameraOffsetX)
        {
            first_touch_pos_x[idx] = cameraOffsetX;
        }
        else if (first_touch_pos_x[idx] > (disp_width+cameraOffsetX))
        {
            first_touch_pos_x[idx] = (disp_width+cameraOffsetX);
        }

        if (first_touch_pos_y[idx] < cameraOffsetY)
        {
            first_touch_pos_y[idx] = cameraOffsetY;
        }
        else if (first_touch_pos_y[idx] > (disp_height+cameraOffsetY))
        {
            first_touch_pos_y[idx] = (disp_height+cameraOffsetY);
        }
		
		// When any _KEY_DIR_SELECT bit is set in joy, recording a new first touch also clears the
		// bit with mask 1024.
		if( (gameLibWork.joy & _KEY_DIR_SELECT) != 0 )
		{
			gameLibWork.joy &= ~1024L;
		}
		
    }
	
	/// <summary>
	/// -1 marks no position; this clears the current, last and first positions of all three slots.
	/// </summary>
	public void touch_pos_clr()
	{
		for(int i=0;i<3;i++)
		{
			touch_pos_x[i] = -1;
			touch_pos_y[i] = -1;
			last_touch_pos_x[i] = -1;
			last_touch_pos_y[i] = -1;
			first_touch_pos_x[i] = -1;
			first_touch_pos_y[i] = -1;
		}
	}
	
	//課金キャンペーン
	public void priritec_kakin_init()
	{
		// Called once, from gameMode 0 in game_exec.
		Binding.priritec_point_max_set(14999);
	}
	#endregion
	
	/// <summary>
	/// Runs one frame. Input is read only while not_render_flg is 0, and sound, touch and key
	/// handling run before anything can return early. sys_key_req(-2, ...) and drag_area_reset come
	/// before every key area request made later in the frame.
	/// </summary>
	public void game_exec()
	{
		int flg = 0;
		int wx,wy;
		
		if( not_render_flg == 0 )
		{
			onTouchEvent();
			double_touch_ctrl();
		}
		
		
		//sound ctrl
		Slb.SndDrv.snd_drv_ctrl();
		
		//touch ctrl
		sys_touch_ctrl();
		//touch ctrl

		//key ctrl
		key_ctrl();
		icade_key_ctrl();
		key_make(gameLibWork);
		
		sys_key_req(-2, -1, -1, -1, -1,0,0);
		drag_area_reset();
		
		//課金ダイアログの状態で待機
		if (Binding.priritec_point_dialog() != -1)
		{
			// While the purchase dialog reports anything other than -1, the screen is filled and
			// the frame ends here, with no paint, gameMode step or key area work.
			fillRectRGB(0, 0, screen_width, screen_height, -16777216, -1,1);
			return;
		}
		else
		{
			//免許証アドオン決済確認と購入確認の処理まわり
			//課金アクセス後の課金処理を追加
			if( Binding.user_priritec_point_add_get(1) > 0 )
			{
				// Points the plugin reports as added are applied with mode 1.
				kakin_point_set(gameLibWork,Binding.user_priritec_point_get(),1);
			}
			//体験版アイテムの購入
			if( taiken_item_buy_chk != 0 )
			{
				// taiken_item_buy_chk is set by a purchase request below. Once the dialog is gone,
				// a confirmed story purchase grants 800 points only once, guarded by sys_save[158]
				// and saved at once. The check flag is cleared whether or not the purchase went
				// through.
				if( story_buy_chk() == true )
				{
					//体験版アイテムを購入したら　課金特記メッセージフラグ解除
					kakin_taiken_flg = false;
					//ここで課金Point800を付与する
					if( gameLibWork.sys_save[158] == 0 )
					{
						gameLibWork.sys_save[158] = 1;
						kakin_point_set(gameLibWork,800,0);
						data_idx_save(gameLibWork,gameLibWork.sys_save,0,0,SYS_KEY_BUTTON_ON);
					}
					gameLibWork.chrMakChk = true;
				}
				taiken_item_buy_chk = 0;
			}
		}
		
		// A request is handled only while neither answer nor cancel is set, and such a frame
		// doesn't paint. 6 starts a point purchase and 7 a point check; both move to 8 and call
		// OnApplicationPauseSub(true). Any other nonzero value, including 8 on a later frame, ends
		// the plugin and clears the request.
		if( kakin_req_flg != 0 && kakin_ans_flg == 0 && kakin_cancel_flg == 0 )
		{
			if( kakin_req_flg == 6 )
			{
				kakin_req_flg = 8;
				taiken_item_buy_chk = 1;
				// If the story item is already owned, no purchase check is queued for later.
				if( story_buy_chk() == true )
				{
					taiken_item_buy_chk = 0;
				}
				Binding.priritec_plugin_init();
				// The second argument of priritec_point_buy is 1 only when kakin_taiken_flg is
				// true.
				if( kakin_taiken_flg == true )
				{
					Binding.priritec_point_buy(0 , 1);
				}
				else
				{
					Binding.priritec_point_buy(0,0);
				}
				GSYS.OnApplicationPauseSub(true);
			}
			else if( kakin_req_flg == 7 )
			{
				kakin_req_flg = 8;
				taiken_item_buy_chk = 2;
				Binding.priritec_plugin_init();
				Binding.priritec_point_chk();
				GSYS.OnApplicationPauseSub(true);
			}
			else if( kakin_req_flg != 0 )
			{
				Binding.priritec_plugin_end();
				kakin_req_flg = 0;
			}
		}
		else
		{
			paint(gameLibWork);
		}
		//バイブ制御
		vib_ctrl();
		//ジングル演奏チェック
		jingle_play_chk();
		
		//リセット終了後に、ゲームメインループを開始する
		switch (gameWork.gameMode)
		{

		    // gameMode advances one step per frame: 0 to 1, 1 to 3, 2 to 3 and 3 to 4. Values from
		    // 4 up run the default branch on every frame.
		    case 0:
			    shared_data.sys_window_flg = KEY_DIR_18;
                shared_data.syswindow_key_on_wait = 0;
                //脱獄端末判定
                shared_data.crack_flg = crack_chk();
                //課金モデルを取得
                model_name = Binding.model_name_get();
				// These three init calls run only here, on the first frame in mode 0.
				xplay_ctrl_init();
				notify_ctrl_init();
				priritec_kakin_init();
				gameWork.gameMode = 1;
				break;
			
            case 1://アプリケーションモード
                gameWork.gameMode = 3;
                break;

            case 2://ゲームモード（新バージョン）
                gameWork.gameMode = 3;
                break;

            case 3://強制終了モード
                // Setting not_flip_cnt to 2 makes not_flip_cnt_ctrl hold not_render_flg at 1 for
                // its next three calls, so touches aren't read during those frames.
                gameLibWork.not_flip_cnt = 2;
                gameWork.gameMode = 4;
                break;

            default:
                flg = 0;

                //フレンド通知
                xplay_ctrl();

                int func_key = -1;
                int func_no = -1;

                {
                    //システム用押されたキー取得
                    if (shared_data.key_spr_not_draw == 0)
                    {
                        int xx, yy, ww, hh, ss;

                        int add_x = 0;
                        bool key_area_req = false;

                        //選択肢の上では物理キーを受け付けない
                        if ((shared_data.sys_window_flg & 545) != 0) {
                            // Any of the bits in 545 (1, 32 and 512) cancels the remaining key-on
                            // wait.
                            shared_data.syswindow_key_on_wait = 0;
                        }

                        // Key areas are requested only when every listed work flag is 0,
                        // Scr_lock_chk returns false and scr_msg_wait is 0.
                        if (gameLibWork.scr_hensu[301] == 0 &&
                            gameLibWork.mnuFlg == 0 &&
                            gameLibWork.heal_auto_pha == 0 &&
                            gameLibWork.libra_mode_flg == 0 &&
                            gameLibWork.world_map_ret_flg == 0 &&
                            gameLibWork.map_ask_flg == 0 &&
                            gameLibWork.zenmetu_bonus_item_cnt == 0 &&
                            gameLibWork.map_trap_menu_flg == 0 &&
                            gameLibWork.air_submarine_pha == 0 &&
                            !Scr_lock_chk(gameLibWork) &&
                            gameLibWork.scr_msg_wait == 0
                        )
                        {
                            // A remaining syswindow_key_on_wait bypasses the window-flag test, so
                            // areas stay registered for those frames.
                            if (shared_data.syswindow_key_on_wait > 0 ||
                                (
                                    (shared_data.sys_window_flg & 257) == 0 &&
                                    (
                                        (
                                            (shared_data.sys_window_flg & KEY_DIR_18) == 0 &&
                                            shared_data.precious_menu_flg == 0 &&		//貴重品モードでは物理キーにタッチをわりあてない
                                            shared_data.result_menu_flg == 0 &&			//戦闘リザルト画面では物理キ＾にタッチをわりあてない
                                            (shared_data.sys_window_flg & KEY_DIR_2) != 0
                                        ) ||
                                        (shared_data.sys_window_flg & KEY_DIR_ASTER) == 0
                                    )
                                )
                            )
                            {
                                // func_targetBtn_size_per is 100, so the target area's width and
                                // height are just the image size plus KEY_DIR_26.
                                if (select_btn_typ_get(gameLibWork) != 0 &&
                                    gameLibWork.sys_save[KEY_DIR_14] <= 1
                                )
                                {
                                    int func_target_x, func_target_y, func_target_w, func_target_h, func_targetBtn_size_per;
                                    func_targetBtn_size_per = 100;
                                    func_target_x = 726 + disp_size_ofs;
                                    func_target_y = 448 + screen_ofy;
                                    func_target_w = (get_sys_image_size(0, 0) + KEY_DIR_26) * func_targetBtn_size_per / 100;
                                    func_target_h = (get_sys_image_size(0, 1) + KEY_DIR_26) * func_targetBtn_size_per / 100;

                                    //ターゲットカーソルタッチバリア設定
                                    sys_key_req(10, func_target_x, func_target_y, func_target_w, func_target_h, 1, 2);
                                }

                                //アナログパッドonOFF
                                if (gameLibWork.sys_save[KEY_DIR_14] > 1 && gameLibWork.sys_save[KEY_DIR_17] == 0)
                                {
                                    // Analog pad setup runs when sys_save[KEY_DIR_14] is above 1
                                    // and sys_save[KEY_DIR_17] is 0. A window with the KEY_DIR_2
                                    // bit set raises the wait to at least KEY_DIR_SC_DN.
                                    if ((shared_data.sys_window_flg & KEY_DIR_2) != 0 && shared_data.syswindow_key_on_wait < KEY_DIR_SC_DN)
                                    {
                                        shared_data.syswindow_key_on_wait = KEY_DIR_SC_DN;
                                    }

                                    // With no movement bits in joy, the stored pad direction is
                                    // reset to -1.
                                    if ((gameLibWork.joy & DEF_KEY_MOVE) == 0)
                                    {
                                        shared_data.key_deg = -1;
                                    }

                                    //デフォルト押されたキー取得
                                    wx = KEY_DIR_ANA_ALL + shared_data.key_disp_ofs[0].ofsX - disp_size_ofs;
                                    wy = 390 + shared_data.key_disp_ofs[0].ofsY + screen_ofy;

                                    // Settings 3 and 4 ignore the user offset: 3 sets x to
                                    // KEY_DIR_ANA_ALL - screen_ofx, and 4 sets it to 628 +
                                    // screen_ofx.
                                    if (gameLibWork.sys_save[KEY_DIR_14] == 3 || gameLibWork.sys_save[KEY_DIR_14] == 4)
                                    {
                                        wx = KEY_DIR_ANA_ALL - screen_ofx;
                                        if (gameLibWork.sys_save[KEY_DIR_14] == 4)
                                        {
                                            wx = 628 + screen_ofx;
                                        }

                                        wy = 390 + screen_ofy;
                                    }

                                    ss = 600;
                                    xx = get_sys_image_size(2, 0);
                                    yy = get_sys_image_size(2, 1);

                                    // Above 2, the pad is passed argument 1 (shown all the time).
                                    if (gameLibWork.sys_save[KEY_DIR_14] > 2)
                                    {
                                        sys_touch_ana_on(1);	//常に出現
                                    }
                                    else
                                    {
                                        sys_touch_ana_on(0);
                                    }

                                    set_key_def(gameLibWork);

                                    if (gameLibWork.sys_save[KEY_DIR_14] > 2)
                                    {
                                        int size_basic = 240;
                                        // ss is recomputed from 240 + KEY_DIR_2, scaled by
                                        // KEY_ALL_WORK_IDX percent, replacing 600.
                                        ss = (size_basic + KEY_DIR_2) * KEY_ALL_WORK_IDX / 100;
                                        size_basic = 140;
                                        sys_ana_touch_set_flg = 1;
                                        // The button areas sit near x 746 for setting 3 and near x
                                        // 88 otherwise. The 140-pixel square is centred on the
                                        // button image by subtracting half of (140 - image size);
                                        // e.g. an image 100 wide gives 746 + screen_ofx - 20.
                                        if (gameLibWork.sys_save[KEY_DIR_14] == 3)
                                        {
                                            sys_key_req(10,
                                                        746 + screen_ofx - (size_basic - get_sys_image_size(0, 0)) / 2,
                                                        468 + screen_ofy - (size_basic - get_sys_image_size(0, 1)) / 2,
                                                        size_basic,
                                                        size_basic,
                                                        1,
                                                        2
                                            );
                                            sys_key_req(KEY_DIR_22,
                                                        746 + screen_ofx,
                                                        468 + screen_ofy - 80,
                                                        get_sys_image_size(0, 0) / 2,
                                                        get_sys_image_size(0, 1) / 2,
                                                        1,
                                                        2
                                            );
                                        }
                                        else
                                        {
                                            sys_key_req(10,
                                                        88 - screen_ofx - (size_basic - get_sys_image_size(0, 0)) / 2,
                                                        468 + screen_ofy - (size_basic - get_sys_image_size(0, 1)) / 2,
                                                        size_basic,
                                                        size_basic,
                                                        1,
                                                        2
                                            );
                                            sys_key_req(KEY_DIR_22,
                                                        88 - screen_ofx,
                                                        468 + screen_ofy - 80,
                                                        get_sys_image_size(0, 0) / 2,
                                                        get_sys_image_size(0, 1) / 2,
                                                        1,
                                                        2
                                            );
                                        }
                                    }

                                    //プレビュー用
                                    if (sys_ana_touch_set_flg != 0)
                                    {
                                        //デフォルト押されたキー取得
                                        wx = KEY_DIR_ANA_ALL + shared_data.key_disp_ofs[0].ofsX - disp_size_ofs;
                                        wy = 390 + shared_data.key_disp_ofs[0].ofsY + screen_ofy;

                                        if (gameLibWork.sys_save[KEY_DIR_14] == 3 || gameLibWork.sys_save[KEY_DIR_14] == 4)
                                        {
                                            wx = KEY_DIR_ANA_ALL - screen_ofx + add_x;
                                            if (gameLibWork.sys_save[KEY_DIR_14] == 4)
                                            {
                                                wx = 628 + screen_ofx;
                                            }

                                            wy = 390 + screen_ofy;
                                        }
                                    }
                                    else
                                    {
                                        // Without sys_ana_touch_set_flg, the pad area is placed at
                                        // -9999 with no margin, outside the screen.
                                        wx = wy = -9999;
                                        ss = 0;
                                    }


                                    // flg 1 tells the end of game_exec to keep shared_data.key_deg
                                    // this frame.
                                    flg = 1;

                                    sys_key_req_num_tag(0, 6);

                                    // The move area spans ss/2 beyond the image on every side.
                                    // Example: wx 100, ss 600 and image width 120 give x -200 and
                                    // width 720.
                                    sys_key_req(KEY_DIR_MOVE, wx - ss / 2, wy - ss / 2, xx + ss, yy + ss, 1, 3);

                                    if (shared_data.key_deg != -1)
                                    {
                                        hh = KEY_DIR_26;
                                        long[] mvUp = {
                                            64,
                                            65,
                                            1,
                                            129,
                                            128,
                                            136,
                                            8,
                                            72
                                        };

                                        //検索
                                        for (ww = 0; ww < 8; ww++)
                                        {
                                            if (shared_data.analog_key_dir_flg == mvUp[ww])
                                            {
                                                break;
                                            }
                                        }
                                    }

                                    if (gameLibWork.menu_return[0] == 0)
                                    {
                                        func_key = KEY_DIR_5;
                                        func_no = 8;
                                        shared_data.menuKeyChk = _KEY_DIR_SOFT1;
                                    }
                                }

                                key_area_req = true;
                            }
                        }
                        // If no key areas were requested and window bit 1 is set, one area with id
                        // 10 covers the whole screen.
                        if (!key_area_req && (shared_data.sys_window_flg & 1) != 0)
                        {
                            sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 2, 2);
                        }
                        //必要な場合
                        if (gameLibWork.menu_return[0] == 1)
                        {
                            func_key = KEY_DIR_4;
                            func_no = 8;
                            shared_data.menuKeyChk = _KEY_DIR_SOFT1;
                        }

                    }
                    else
                    {
                        func_no = 8;
                        shared_data.menuKeyChk = _KEY_DIR_SOFT1;
                    }

                    // -946 is ~945, so this clears bits 1, 16, 32, 128, 256 and 512 every frame.
                    // The bits tested above (545, 257 and 1) must be set again each frame to have
                    // any effect.
                    shared_data.sys_window_flg = shared_data.sys_window_flg & -946;

                    if (shared_data.syswindow_key_on_wait > 0)
                    {
                        // Counts down by one per frame until it reaches 0.
                        shared_data.syswindow_key_on_wait -= 1;
                    }
                }

                break;
		}

        notify_ctrl();
        analytics_item_send(gameLibWork);

        // key_deg resets whenever the analog pad branch didn't run this frame.
        if (flg == 0)
        {
            shared_data.key_deg = -1;

        }

        // While key_off_stop_cnt counts down, sys_key_req(-3, ...) is held back; it runs once the
        // count is 0.
        if (shared_data.key_off_stop_cnt > 0)
        {
            shared_data.key_off_stop_cnt -= 1;
        }
        else
        {
            sys_key_req(-3, -1, -1, -1, -1, 0, 0);
        }

        // The frame's key handling is closed and the drag areas cleared last, after every request
        // of the frame.
        sys_key_ctrl_end();

        drag_area_clr();
	}
	
	//インターバル解消用
	public void not_flip_cnt_ctrl()
	{
		// A request of N frames becomes N + 1 calls with not_render_flg set: N moves into
		// not_flip_cnt_w as N + 1 and is decremented in the same call. Example: 2 becomes 3, then
		// calls leave 2, 1 and 0 with the flag set, and the fourth call clears it.
		not_render_flg = 0;
		
		if( gameLibWork.not_flip_cnt > 0 )
		{
			gameLibWork.not_flip_cnt_w = (short)(gameLibWork.not_flip_cnt+1);
			gameLibWork.not_flip_cnt = 0;
		}
		
		if( gameLibWork.not_flip_cnt_w > 0 )
		{
			gameLibWork.not_flip_cnt_w--;
			
			not_render_flg = 1;
		}
	}
	
	//Touch bug fix
	private void key_old_posi_work_init()
    {
        // Frees all three slots with -1, so the first touch in each sends a press. Only
        // old_mv_x/old_mv_y are reset here, not the transformed copies.
        int i;

        //旧タッチデータ
        for (i = 0; i < 3; i++)
        {
            //ドラッグ情報。１つめのタッチの座標を
            old_mv_x[i] = old_mv_y[i] = -1;
        }
        old_ev_time = 0;

        //old
        sys_key_old_cnt = -1;		//１つめが押されるまで１つめは無視する
        last_mv_y = last_mv_x = -1;	//呼ぶ値初期化
        last_mv_timer = 0;
    }
	
	private void obj_del_flg_ini()
	{
		
		// Clears KEY_DIR_21 object deletion flags and 300 texture deletion flags, plus the three
		// GSYS battle flags.
		int i;
		
		for(i=0;i<KEY_DIR_21;i++)
		{
			cobj_data_del_flg[i] = false;
		}
		
		for(i=0;i<300;i++)
		{
			cobj_tex_del_flg[i] = false;
		}
		
		GSYS.btl_release_tex_flg = false;
		GSYS.btl_release_tex_flg2 = false;
		
		GSYS.game_btl_flg = false;
	}
	
	public void game_sys_init()
    {
        // Resets key, camera shake and touch state before sys_key_init(640, 960) and the key
        // request list, then sets up tables, canvas and menu. key_old_posi_work_init runs here so
        // every slot starts free before touches arrive.
        backKeyTrg = backKeyChk = 0;
        backKeyPadFlg = backKeyOnFlg = 0;
        touch_time = 0;
        req_efe_idx = req_efe_idx2 = 0;

        cam_shake_time = cam_shake_time2 = 0;
        cam_shake_set_id = -1;
        cam_shake_flg = false;
        cam_flush_flg[0] = cam_flush_flg[1] = cam_flush_flg[2] = false;

        menuKeyTrg = 0;
        shared_data.menuKeyChk = 0;
        key_old_posi_work_init();

        sys_key_init(640, 960);
        sys_key_req_init();
		
		//gimmickのdel check
		obj_del_flg_ini();

        //バイブレーション
        gameLibWork.vib_cnt = 0;

        sjis_tbl_set();
        //libcall call分
        appCanvas(gameLibWork);
        //ゲーム初期設定


        //メニュー初期化
        menu_init();

        //ピンチアップ
        pinch_flg = 0;
    }
	
	#region VIBRATION
	public void vib_ctrl()
	{
		// Called once per game_exec frame, so a vib_cnt of N gives N Vibrate calls, one per frame.
		if( gameLibWork.vib_cnt > 0 )
		{
			Handheld.Vibrate();
			gameLibWork.vib_cnt--;
		}
	}
	#endregion
}
