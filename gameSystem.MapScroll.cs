/*
 * Keeps the map camera around a tracked point and draws the tile map and its overlay for it.
 * scroll_map and scroll_base_pos_get move the main origin (scr_x/scr_y) and the mini-map origin
 * (mini_scr_x/mini_scr_y). Each origin moves only when the point leaves a dead zone around the
 * view centre, and is then clamped to the scroll limits; scroll_map can also warp the player
 * across a looping map through chara_worp. scr_map_write clamps the origin again, picks a shake
 * offset and passes the visible cell range to map_write, which either draws tiles or paints a
 * coloured collision preview. v2_scr_push copies a view slot into the shared scr_* and mini_scr_*
 * fields and v2_scr_pop writes them back, so the scroll and draw methods act on whichever slot is
 * loaded; draw_mini_map brackets each slot this way, and v2_ctrl_draw loops over slots with gctrl_
 * counterparts.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Zoom values indexed by layer; map_write passes the cam_layer entry when it restarts the draw
	/// batch during the collision preview.
	/// </summary>
	public float[] layer_zoom = new float[32];


	//海面のオフセットテーブル　横４パターン
	private sbyte[][] map_sea_ofs_tbl = new sbyte[][] {
			new sbyte[]{0, 10, 20, 10, 0, -10, -20, -10, 1, 2, 3, 2, 1, 0, -1, 0, -1, -2, -3, -2, 0, 0, 0, 0},
			new sbyte[]{0, 15, 30, 15, 0, -15, -30, -15, 1, 0, -1, 0, 1, 0, -1, 0, -1, 0, 1, 0, 0, 0, 0, 0},
			new sbyte[]{0, 20, 40, 20, 0, -20, -40, -20, -1, -2, -3, -2, -1, 0, 1, 0, 1, 2, 3, 2, 0, 0, 0, 0},
			new sbyte[]{0, 15, 30, 15, 0, -15, -30, -15, -1, 0, 1, 0, -1, 0, 1, 0, 1, 0, -1, 0, 0, 0, 0, 0},
			new sbyte[]{-2, -1, 1, 2, 2, 1, -1, -2},
		};

	//画面ぶれオフセットテーブル
	private sbyte[][] shake_pos_tbl = new sbyte[][] { new sbyte[]{
				8,
				-8
			}, new sbyte[]{
				-4,
				4
			}, new sbyte[]{
				2,
				-2
			}, new sbyte[]{
				2,
				5
			}, new sbyte[]{
				-2,
				4
			}, new sbyte[]{
				0,
				0
			}
		};

    //------------------------------------------------
	//スクロール処理
	//------------------------------------------------

	private void scroll_map(gameSystem.GameLib app, int xpos, int ypos)
	{
		//画面左上位置を常にxpos,yposが画面中央に来るように修正
		
		//まずはX

		app.map_write_ofx = (short)(app.map_write_ofy = 0);
		// Both draw offsets were zeroed just above, so any edge overshoot shift is rebuilt on
		// every call. tmp holds the signed pixel distance between a target and the current origin
		// or view centre.
		int tmp;
		// When scr_flg[KEY_DIR_SC_DN] is set, both views follow view_x/view_y instead of
		// xpos/ypos. Each origin jumps straight to view_x/view_y and is clamped only on the side
		// it moved toward: moving right checks the max limit, moving left checks the min limit,
		// and no change does nothing.
		if (app.scr_flg[KEY_DIR_SC_DN] != 0)
		{
			tmp = app.view_x - app.scr_x;
			if (tmp > 0)
			{
				app.scr_x = app.view_x;
				if (app.scr_x > app.scr_max_x - app.scr_put_dot_size_x)
				{
					app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
				}
			}
			else if (tmp < 0)
			{
				app.scr_x = app.view_x;
				if (app.scr_x < app.scr_min_x)
				{
					app.scr_x = app.scr_min_x;
				}
			}
			tmp = app.view_y - app.scr_y;
			if (tmp > 0)
			{
				app.scr_y = app.view_y;
				if (app.scr_y > app.scr_max_y - app.scr_put_dot_size_y)
				{
					app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
				}
			}
			else if (tmp < 0)
			{
				app.scr_y = app.view_y;
				if (app.scr_y < app.scr_min_y)
				{
					app.scr_y = app.scr_min_y;
				}
			}
				// The mini-map origin follows the same rule but is limited by its own width,
				// mini_scr_put_dot_size_x.
				tmp = app.view_x - app.mini_scr_x;
			if (tmp > 0)
			{
				app.mini_scr_x = app.view_x;
				if (app.mini_scr_x > app.scr_max_x - app.mini_scr_put_dot_size_x)
				{
					app.mini_scr_x = app.scr_max_x - app.mini_scr_put_dot_size_x;
				}
			}
			else if (tmp < 0)
			{
				app.mini_scr_x = app.view_x;
				if (app.mini_scr_x < app.scr_min_x)
				{
					app.mini_scr_x = app.scr_min_x;
				}
			}
			tmp = app.view_y - app.mini_scr_y;
			if (tmp > 0)
			{
				app.mini_scr_y = app.view_y;
				if (app.mini_scr_y > app.scr_max_y - app.mini_scr_put_dot_size_y)
				{
					app.mini_scr_y = app.scr_max_y - app.mini_scr_put_dot_size_y;
				}
			}
			else if (tmp < 0)
			{
				app.mini_scr_y = app.view_y;
				if (app.mini_scr_y < app.scr_min_y)
				{
					app.mini_scr_y = app.scr_min_y;
				}
			}
		}
		else
		{
			// move_flg records a loop warp. When it is set, the mini-map pass below is skipped
			// because the warp code has already placed mini_scr_x or mini_scr_y.
			int move_flg = 0;
			// Dead zone: with 60 px cells and a 960 px view the centre is scr_x+480. If xpos is
			// scr_x+530, tmp is 50, which is more than 30, so scr_x advances by 20 and the point
			// ends exactly 30 px right of centre.
			tmp = xpos - (app.scr_x + app.scr_put_dot_size_x / 2);
			if (tmp > app.map_cel_size / 2)
			{
				app.scr_x += tmp - app.map_cel_size / 2;
				if (app.scr_loop_flg != 0)
				{
					// On a looping map, coming within six cells of the right limit warps the
					// player to x = KEY_DIR_SC_DN*map_cel_size. scr_x is then reset to seven cells
					// past scr_min_x. scr_y is saved before the warp and written back after it, so
					// only the horizontal view changes.
					if (app.scr_x >= app.scr_max_x - (app.scr_put_dot_size_x + app.map_cel_size * 6))
					{
						int save_scr_y = app.scr_y;
						this.chara_worp(app, (short)(KEY_DIR_SC_DN * app.map_cel_size), app.gchr_y[app.plyIdx], (short)app.gchr_muki[app.plyIdx]);
						app.scr_x = app.scr_min_x + app.map_cel_size + app.map_cel_size * 6;
						app.scr_y = save_scr_y;
						// The mini-map origin is kept six cells left of the new main origin.
						app.mini_scr_x = app.scr_x - app.map_cel_size * 6;
						move_flg = 1;
					}
				}
				else if (app.scr_x > app.scr_max_x - app.scr_put_dot_size_x)
				{
					app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
					// On a non-looping map clamped at the right edge with scr_hensu[299] nonzero,
					// a target more than 180 px right of centre shifts the drawn map left by the
					// excess, up to 60 px. tmp still holds the unadjusted distance, so tmp 200
					// gives map_write_ofx -20 and tmp 300 gives -60.
					if (app.scr_hensu[299] != 0 && tmp > 180)
					{
						app.map_write_ofx = (short)((tmp - 180) * -1);
						if (app.map_write_ofx < -60)
						{
							app.map_write_ofx = -60;
						}
					}
				}
			}
			// tmp is not recomputed, and the right and left tests cannot both pass for one value.
			if (tmp < -(app.map_cel_size / 2))
			{
				app.scr_x += tmp + app.map_cel_size / 2;
				if (app.scr_loop_flg != 0)
				{
					if (app.scr_x <= app.scr_min_x + app.map_cel_size * 6)
					{
						int save_scr_y = app.scr_y;
						// The left warp target reduces to scr_max_x - view width - 2 cells. The
						// new origin sits seven cells before the right limit, mirroring the right
						// warp; with 60 px cells the player lands 120 px short of scr_max_x - view
						// width.
						int xx = app.scr_max_x - app.scr_put_dot_size_x - app.map_cel_size * 6 + app.map_cel_size * 4;
						this.chara_worp(app, (short)xx, app.gchr_y[app.plyIdx], (short)app.gchr_muki[app.plyIdx]);
						app.scr_x = app.scr_max_x - app.scr_put_dot_size_x - app.map_cel_size - app.map_cel_size * 6;
						app.scr_y = save_scr_y;
						app.mini_scr_x = app.scr_x - app.map_cel_size * 6;
						move_flg = 1;
					}
				}
				else if (app.scr_x < app.scr_min_x)
				{
					app.scr_x = app.scr_min_x;
					// This mirrors the right edge: tmp -200 gives map_write_ofx +20, capped at
					// +60.
					if (app.scr_hensu[299] != 0 && tmp < -180)
					{
						app.map_write_ofx = (short)((tmp + 180) * -1);
						if (app.map_write_ofx > 60)
						{
							app.map_write_ofx = 60;
						}
					}
				}
			}
			// The vertical axis uses the same dead zone and loop warp, but has no edge overshoot
			// shift.
			tmp = ypos - (app.scr_y + app.scr_put_dot_size_y / 2);
			if (tmp > app.map_cel_size / 2)
			{
				app.scr_y += tmp - app.map_cel_size / 2;
				if (app.scr_loop_flg != 0)
				{
					if (app.scr_y >= app.scr_max_y - app.scr_put_dot_size_y - app.map_cel_size * 6)
					{
						int save_scr_x = app.scr_x;
						this.chara_worp(app, app.gchr_x[app.plyIdx], (short)(KEY_DIR_SC_DN * app.map_cel_size), (short)app.gchr_muki[app.plyIdx]);
						app.scr_y = app.scr_min_y + app.map_cel_size + app.map_cel_size * 6;
						app.scr_x = save_scr_x;
						app.mini_scr_y = app.scr_y - app.map_cel_size * 6;
						move_flg = 1;
					}
				}
				else if (app.scr_y > app.scr_max_y - app.scr_put_dot_size_y)
				{
					app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
				}
			}
			if (tmp < -(app.map_cel_size / 2))
			{
				app.scr_y += tmp + app.map_cel_size / 2;
				if (app.scr_loop_flg != 0)
				{
					if (app.scr_y <= app.scr_min_y + app.map_cel_size * 6)
					{
						int save_scr_x = app.scr_x;
						int yy = app.scr_max_y - app.scr_put_dot_size_y - app.map_cel_size * 6 + app.map_cel_size * 4;
						this.chara_worp(app, app.gchr_x[app.plyIdx], (short)yy, (short)app.gchr_muki[app.plyIdx]);
						app.scr_y = app.scr_max_y - app.scr_put_dot_size_y - app.map_cel_size - app.map_cel_size * 6;
						app.scr_x = save_scr_x;
						app.mini_scr_y = app.scr_y - app.map_cel_size * 6;
						move_flg = 1;
					}
				}
				else if (app.scr_y < app.scr_min_y)
				{
					app.scr_y = app.scr_min_y;
				}
			}
			// The mini-map dead zone is uneven. With 60 px cells it moves right once the point is
			// more than 30 px right of its centre, but moves left only once the point is more than
			// 60 px left of its centre. The vertical axis is the same.
			if (move_flg == 0)
			{
				tmp = xpos - (app.mini_scr_x + app.mini_scr_put_dot_size_x / 2);
				if (tmp > app.map_cel_size / 2)
				{
					app.mini_scr_x += tmp - app.map_cel_size / 2;
					if (app.mini_scr_x > app.scr_max_x - app.mini_scr_put_dot_size_x)
					{
						app.mini_scr_x = app.scr_max_x - app.mini_scr_put_dot_size_x;
					}
				}
				if (tmp < -(app.map_cel_size))
				{
					app.mini_scr_x += tmp + app.map_cel_size;
					if (app.mini_scr_x < app.scr_min_x)
					{
						app.mini_scr_x = app.scr_min_x;
					}
				}
				tmp = ypos - (app.mini_scr_y + app.mini_scr_put_dot_size_y / 2);
				if (tmp > app.map_cel_size / 2)
				{
					app.mini_scr_y += tmp - app.map_cel_size / 2;
					if (app.mini_scr_y > app.scr_max_y - app.mini_scr_put_dot_size_y)
					{
						app.mini_scr_y = app.scr_max_y - app.mini_scr_put_dot_size_y;
					}
				}
				if (tmp < -(app.map_cel_size))
				{
					app.mini_scr_y += tmp + app.map_cel_size;
					if (app.mini_scr_y < app.scr_min_y)
					{
						app.mini_scr_y = app.scr_min_y;
					}
				}
			}
		}

		// This flag makes scr_map_write redraw on its next call even when no other redraw
		// condition holds.
		app.map_rewrite_flg = 1;
	}

	//選択キャラがスクロール枠内に収まる座標をチェック

	private void scroll_base_pos_get(gameSystem.GameLib app, int xpos, int ypos)
	{
		// Follows the same dead-zone rule as scroll_map's else branch, but with no view override,
		// looping or overshoot shift. The left branch also checks the max limit, in case the
		// origin started above it.
		int a;
		
		//まずはX
		
		a = xpos - (app.scr_x + app.scr_put_dot_size_x / 2);
		if (a > app.map_cel_size / 2)
		{
			app.scr_x += a - app.map_cel_size / 2;
			if (app.scr_x > app.scr_max_x - app.scr_put_dot_size_x)
			{
				app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
			}
		}
		if (a < -(app.map_cel_size / 2))
		{
			app.scr_x += a + app.map_cel_size / 2;
			if (app.scr_x < app.scr_min_x)
			{
				app.scr_x = app.scr_min_x;
			}
			else if (app.scr_x > app.scr_max_x - app.scr_put_dot_size_x)
			{
				app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
			}
		}
		a = ypos - (app.scr_y + app.scr_put_dot_size_y / 2);
		if (a > app.map_cel_size / 2)
		{
			app.scr_y += a - app.map_cel_size / 2;
			if (app.scr_y > app.scr_max_y - app.scr_put_dot_size_y)
			{
				app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
			}
		}
		if (a < -(app.map_cel_size / 2))
		{
			app.scr_y += a + app.map_cel_size / 2;
			if (app.scr_y < app.scr_min_y)
			{
				app.scr_y = app.scr_min_y;
			}
			else if (app.scr_y > app.scr_max_y - app.scr_put_dot_size_y)
			{
				app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
			}
		}



		//ミニマップ用スクロール更新
		a = xpos - (app.mini_scr_x + app.mini_scr_put_dot_size_x / 2);
		if (a > app.map_cel_size / 2)
		{
			app.mini_scr_x += a - app.map_cel_size / 2;
			if (app.mini_scr_x > app.scr_max_x - app.mini_scr_put_dot_size_x)
			{
				// When the mini view is wider than scr_max_x, the limit would be negative. Instead
				// the origin snaps to scr_min_x and the mini view width is cut to scr_max_x, a
				// lasting change: with scr_max_x 600 and width 900, the width becomes 600.
				if (app.scr_max_x - app.mini_scr_put_dot_size_x < 0)
				{
					app.mini_scr_x = app.scr_min_x;
					app.mini_scr_put_dot_size_x = app.scr_max_x;
				}
				else
				{
					app.mini_scr_x = app.scr_max_x - app.mini_scr_put_dot_size_x;
				}
			}
		}
		// As in scroll_map, the mini-map moves left only after a full cell of distance.
		if (a < -app.map_cel_size)
		{
			app.mini_scr_x += a + app.map_cel_size;
			if (app.mini_scr_x < app.scr_min_x)
			{
				app.mini_scr_x = app.scr_min_x;
			}
			else if (app.mini_scr_x > app.scr_max_x - app.mini_scr_put_dot_size_x)
			{
				if (app.scr_max_x - app.mini_scr_put_dot_size_x < 0)
				{
					app.mini_scr_x = app.scr_min_x;
					app.mini_scr_put_dot_size_x = app.scr_max_x;
				}
				else
				{
					app.mini_scr_x = app.scr_max_x - app.mini_scr_put_dot_size_x;
				}
			}
		}
		a = ypos - (app.mini_scr_y + app.mini_scr_put_dot_size_y / 2);
		if (a > app.map_cel_size / 2)
		{
			app.mini_scr_y += a - app.map_cel_size / 2;
			if (app.mini_scr_y > app.scr_max_y - app.mini_scr_put_dot_size_y)
			{
				if (app.scr_max_y - app.mini_scr_put_dot_size_y < 0)
				{
					app.mini_scr_y = app.scr_min_y;
					app.mini_scr_put_dot_size_y = app.scr_max_y;
				}
				else
				{
					app.mini_scr_y = app.scr_max_y - app.mini_scr_put_dot_size_y;
				}
			}
		}
		if (a < -app.map_cel_size)
		{
			app.mini_scr_y += a + app.map_cel_size;
			if (app.mini_scr_y < app.scr_min_y)
			{
				app.mini_scr_y = app.scr_min_y;
			}
			else if (app.mini_scr_y > app.scr_max_y - app.mini_scr_put_dot_size_y)
			{
				if (app.scr_max_y - app.mini_scr_put_dot_size_y < 0)
				{
					app.mini_scr_y = app.scr_min_y;
					app.mini_scr_put_dot_size_y = app.scr_max_y;
				}
				else
				{
					app.mini_scr_y = app.scr_max_y - app.mini_scr_put_dot_size_y;
				}
			}
		}
	}

	//戦闘エフェクト用の横座標取得

	private int scroll_base_x_get(gameSystem.GameLib app, int xpos, int siz)
	{
		int a;

		// Returns the origin that centres an object spanning xpos to xpos+siz in the view, without
		// changing scr_x. With a 960 px view, siz 200 and xpos 1000, a = 1000 - 380 = 620.
		a = xpos - (app.scr_put_dot_size_x - siz) / 2;
		// A nonzero scr_flg[63] skips the clamp, so the returned origin may fall outside the
		// scroll limits.
		if (app.scr_flg[63] == 0)
		{
			if (a > app.scr_max_x - app.scr_put_dot_size_x)
			{
				a = app.scr_max_x - app.scr_put_dot_size_x;
			}
			else if (a < app.scr_min_x)
			{
				a = app.scr_min_x;
			}
		}
		return a;
	}

	//戦闘エフェクト用の縦座標取得

	private int scroll_base_y_get(gameSystem.GameLib app, int ypos, int siz)
	{
		int a;
		int b = app.scr_put_dot_size_y;
		// This is the vertical counterpart of scroll_base_x_get: the view height is 640, siz 100
		// and ypos 500 give 500 - 270 = 230 before clamping.
		a = ypos - (b - siz) / 2;
		if (app.scr_flg[63] == 0)
		{
			if (a > app.scr_max_y - app.scr_put_dot_size_y)
			{
				a = app.scr_max_y - app.scr_put_dot_size_y;
			}
			else if (a < app.scr_min_y)
			{
				a = app.scr_min_y;
			}
		}
		return a;
	}

	//フィルド画面描画

	private void scr_map_write(gameSystem.GameLib app)
	{
		// Nothing is drawn while no map is loaded (map_size_x 0).
		if (app.map_size_x == 0)
		{
			return;
		}
		
		//描画フラグチェック
		if (app.map_rewrite_flg != 0 || (app.cptDrw & 1) != 0 || app.scr_flg[KEY_DIR_MAX] != 0)
		{
			int ofx, ofy;

			//背景色を黒(0)に設定
			this.__setColor(app, 0);

			//スクリーン座標を再設定
			if (app.scr_x < app.scr_min_x)
			{
				app.scr_x = app.scr_min_x;
			}
			else if (app.scr_x > app.scr_max_x - app.scr_put_dot_size_x)
			{
			   app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
			}
			if (app.scr_y < app.scr_min_y)
			{
				app.scr_y = app.scr_min_y;
			}
			else if (app.scr_y > app.scr_max_y - app.scr_put_dot_size_y)
			{
				app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
			}
			
			//地震演出用振動チェック
			ofx = ofy = 0;
			int a = 0;
			if (app.efe_draw_flg == 7 && app.efe_draw_time > 1)
			{
				// The quake effect (efe_draw_flg 7) takes priority over back_shake. It steps
				// through the six shake_pos_tbl pairs by elapsed effect time, wrapping around: 8
				// elapsed ticks pick pair 2.
				a = (app.efe_draw_st_time - app.efe_draw_time) % shake_pos_tbl.Length;
				ofx = shake_pos_tbl[a][0];
				ofy = shake_pos_tbl[a][1];

				//地震演出の振動時、背景を黒で塗る
				this.__setColor(app, 0);
				// The full 960x640 screen is filled first, so gaps exposed by the shifted map show
				// the fill colour.
				this._fillRect(0, 0, 960, 640);
			}
			else
			{
				if (shared_data.back_shake != 0)
				{
					// back_shake instead indexes the same table by the system timer.
					a = app.sysTim % shake_pos_tbl.Length;
					ofx = shake_pos_tbl[a][0];
					ofy = shake_pos_tbl[a][1];

					//振動演出の振動時、背景を黒で塗る
					this.__setColor(app, 0);
					this._fillRect(0, 0, 960, 640);
				}
			}

			//地図部分描画
			map_write(app, app.map_rewrite_flg, app.scr_x / app.map_cel_size, app.scr_y / app.map_cel_size, app.scr_put_size_x, app.scr_put_size_y, ofx, ofy, 0);
		}
	}

	//実際の地図の描画
	private void map_write(gameSystem.GameLib app, int mode, int sx, int sy, int sizex, int sizey, int ofx, int ofy,int sml=0)
	{
		int n4,n,n2;
		int i;
		int j;
		int ea;
		int eb;
		int eex;
		int eey;
		int[] ecol = new int[3];
		// Returns at once when no map is loaded.
		if (app.map_size_x == 0)
		{
			return;
		}
		if(screen_shot_timer > 0)
        {
			fillRectRGB(0, 0, 960, 640, -1, -1, 1);
		}
		int maptip = -1;
		// One extra column or row is drawn unless the view is at the far end, because a partial
		// scroll exposes part of the next cell. With a map 40 wide and a 16-cell view, sx 10 draws
		// 17 columns and sx 24 draws 16.
		if (sx < app.map_size_x - app.scr_put_size_x)
		{
			sizex++;
		}
		if (sy < app.map_size_y - app.scr_put_size_y)
		{
			sizey++;
		}
		eex = sx + sizex;
		eey = sy + sizey;
		int savex;
		//通常描画と移動判定簡易描画で処理を分ける
		int savey;
		// Normal drawing starts at the view offset minus the origin's remainder within a cell,
		// plus the overshoot and stop offsets, minus screen_ofx. scr_ofs_x 0 and scr_x 130 with 60
		// px cells give -10 before the other terms. The preview uses a fixed corner at 120,40.
		if (sml == 0)
		{
			savex = app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
			savey = app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy - screen_ofy;
		}
		else
		{
			savex = 120;
			savey = 40;
		}
		ea = savex;
		eb = savey;

		this.__setColor(app, 0);
		// C# shifts before masking, so n4 is (sysTim>>4)&3: it steps every 16 ticks and cycles 0
		// to 3.
		n4 = app.sysTim >> 4 & 3;
		//最初にイメージモード切替関数を実行
		set_tex_pofs(0.5f);

		//通常描画の場合
		if (sml == 0)
		{
			n = app.map_cel_size;
			n2 = app.map_cel_size;

			// Tiles are drawn only when the buffered write starts, and the matching end call sits
			// inside the same block.
			if (this.drawAtPointMapBuff_Write_id_init())
			{
				for (i = sx; i < eex; i++)
				{
					eb = savey;
					for (j = sy; j < eey; j++)
					{
						// The low byte is the tile number. The value 255 marks an empty cell,
						// drawn with maptip (-1).
						int n6 = app.map_data[i][j] & 255;
						if (n6 < 255)
						{
							// Tiles in the KEY_DIR_23..KEY_DIR_SHARP range get
							// map_sea_ofs_tbl[0][n4] added, so their image cycles through the
							// first four entries of row 0. Every other case draws the tile number
							// unchanged.
							if (app.scr_hensu[299] <= 0)
							{
								if (n6 >= KEY_DIR_23 && n6 <= KEY_DIR_SHARP)
								{
									this.id_drawImageNum(app, n6 + this.map_sea_ofs_tbl[0][n4], ea + ofx, eb + ofy);
								}
								else
								{
									this.id_drawImageNum(app, n6, ea + ofx, eb + ofy);
								}
							}
							else if (ecol[0] != -1)
							{
								this.id_drawImageNum(app, n6, ea + ofx, eb + ofy);
							}
							else
							{
								this.id_drawImageNum(app, n6, ea + ofx, eb + ofy);
							}
						}
						else
						{
							this.id_drawImageNum(app, maptip, ea + ofx, eb + ofy);
						}
						// The inner loop moves down and the outer loop moves right, so map_data is
						// indexed [column][row].
						eb += n2;
					}
					ea += n;
				}
				this.drawAtPointMapBuff_Write_id_end();
			}
		}
		//移動判定用簡易画面
		else
		{

			// Preview mode splits each cell into 2x2 squares, each map_cel_size/60 px wide (1 px
			// for 60 px cells). The ranges are doubled into half-cell units, and i*30 turns a
			// half-cell index back into a pixel coordinate.
			n = (int)app.map_cel_size / 60;
			n2 = (int)app.map_cel_size / 60;
			sx *= 2;
			eex *= 2;
			sy *= 2;
			eey *= 2;
    		int renderingTime = 0;

            for (i = sx; i < eex; i++)
			{
				eb = savey;

				for (j = sy; j < eey; j++)
				{
					int clipFlag = 0;
					int seaFlag = 0;
					int hitFlag = 0;
					//簡易移動判定でヒット
					hitFlag = land_hit_chk4_sub(app, app.plyIdx, i * 30, j * 30, 0);

					// map_hit_get is checked on the whole cell; a result of 99 marks the square to
					// be painted with colour 255, which takes priority over every other colour.
					int gimmick = this.map_hit_get(app, app.plyIdx, i / 2, j / 2, 99);
					if (gimmick == 99)
					{
						clipFlag = 1;
					}

					//簡易移動判定で判定がとれず、海が判定をとっていいなら判定する
					if (hitFlag == 0 && app.map_hit_umi != 0)
					{
						hitFlag = 1;
						seaFlag = 1;
					}

					//素通りのタイルなら判定なし
					if ((app.map_ex_data[i * 30 / 60][j * 30 / 60] & 65535) == 283)
					{
						hitFlag = 0;
					}

					// Any remaining miss is checked again with mode 1 and marked as sea, whatever
					// that check returns.
					if (hitFlag == 0)
					{
						//再度簡易判定読み込み
						hitFlag = land_hit_chk4_sub(app, app.plyIdx, i * 30, j * 30, 1);
						seaFlag = 1;
					}
					//クリップ対象の場合
					if (clipFlag != 0)
					{
						this.__setColor(app, 255);
						this._fillRect(ea, eb, n, n2);
					}
					//白で塗る
					else if (hitFlag == 9)
					{
						this.__setColor(app, 16777215);
						this._fillRect(ea, eb, n, n2);
					}
					//判定がなかった場合は、緑で塗る
					else if (hitFlag == 0)
					{
						this.__setColor(app, 65280);
						this._fillRect(ea, eb, n, n2);
					}
					else
					{
						//高さに応じて色を設定
						int height = app.map_dat_height[i / 2][j / 2] & 15;
						if (height < 0)
						{
							height = 0;
						}
						else if (height >= 15)
						{
							height = 15;
						}

						// Sea squares ignore the height and use the value 17.
						if (seaFlag != 0)
						{
							height = 17;
						}

						// Height 0 gives 0x151515; larger heights add to both the low byte and the
						// upper bits.
						__setColor(app, 0x101010 + (height * 12 * 0x100000 + height * 40 + 0x50505));
						_fillRect(ea, eb, n, n2);

					}

					//一定数以上で切り上げ
					if (++renderingTime >= 10000)
					{
						req_flush(1);
						g2d_req_init(layer_zoom[cam_layer], -1);
						renderingTime = 0;
					}
					eb += n2;
				}
				ea += n;
			}
		}

		// Both paths end the texture request and undo the 0.5 pixel offset, then sort and submit
		// all queued sprite requests.
		tex_req_end();
		set_tex_pofs(0f);

		SprReqSort(0, shared_data.spr_req_cnt);
		SprReqTrans(0, shared_data.spr_req_cnt, 0);
	}


	//--------------------------------------------------------------------
	//マップ拡張データの描画
	private void map_write_ex(gameSystem.GameLib app)
	{
		int i;
		int j;
		int ex;
		int ey;
		int sn;
		
		int spx = app.scr_x / app.map_cel_size;
		int spy = app.scr_y / app.map_cel_size;
		int pw = app.scr_put_size_x;
		int ph = app.scr_put_size_y;
		int a;

		int ofs1 = 0;
		int ofs2 = 0;
		// It uses the same shake choice as scr_map_write so the overlay moves with the tiles.
		if (app.efe_draw_flg == 7 && app.efe_draw_time > 1)
		{
			a = (app.efe_draw_st_time - app.efe_draw_time) % shake_pos_tbl.Length;
			ofs1 = shake_pos_tbl[a][0];
			ofs2 = shake_pos_tbl[a][1];
		}
		else
		{
			if (shared_data.back_shake != 0)
			{
				a = app.sysTim % shake_pos_tbl.Length;
				ofs1 = shake_pos_tbl[a][0];
				ofs2 = shake_pos_tbl[a][1];
			}
		}
		
		if (app.map_size_x == 0)
		{
			return;
		}
		// The extra column and row follow the same rule as map_write.
		if (spx < app.map_size_x - app.scr_put_size_x)
		{
			pw++;
		}
		if (spy < app.map_size_y - app.scr_put_size_y)
		{
			ph++;
		}
		ex = spx + pw;
		ey = spy + ph;
		// This is the same origin formula as map_write's normal path, so overlay cells line up
		// with the tiles.
		int ox = app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
		int oy = app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy - screen_ofy;
		
		int wx = ox;
		int wy;
		wy = oy;
		int pt;
		
		// The texture id keeps the low 15 bits of all_img[KEY_DIR_15]; the font set call gets the
		// 0x8000 bit added.
		shared_data.map_write_texture = shared_data.all_img[ KEY_DIR_15 ] & 0x7fff;
		
		spr_req_font_set(0x8000 | shared_data.map_write_texture);
		
		set_tex_pofs( 0.5f );

		tex_req_start(shared_data.map_write_texture);
		
		for (i = spx; i < ex; i++)
		{
			wy = oy;
			for (j = spy; j < ey; j++)
			{
				// A low byte of 255 means no overlay. Otherwise the low 6 bits pick sprite 3032 to
				// 3095, whose four all_ptn values start at sn*4: a byte of 0x45 gives sn 3037 and
				// pt 12148.
				if ((app.map_ex_data[i][j] & 255) != 255)
				{
					sn = 3032 + (app.map_ex_data[i][j] & 63);
					pt = sn * 4;
					// Sprites with an all_idx value of 80 or more are skipped.
					if (app.all_idx[sn] < 80)
					{
						this.drawAtPointMapBuff_Write(shared_data.map_write_texture, wx + ofs1, wy + ofs2, app.all_ptn[pt + 0] & 65535, app.all_ptn[pt + 1] & 65535, app.all_ptn[pt + 2] & 65535, app.all_ptn[pt + 3] & 65535, 1);
					}
				}
				wy += app.map_cel_size;
			}

			wx += app.map_cel_size;
		}
		
		tex_req_end();
		
		set_tex_pofs(0f);
	}

	//----------------------------------------------
	//

	private void v2_ctrl_draw(gameSystem.GameLib app)
	{
		int i;

		// scr_hensu[290] holds the highest slot index. The loop runs down to 0, so slot 0 is drawn
		// last and on top.
		i = app.scr_hensu[290];
		while (i >= 0)
		{
			app.v2_scr_idx = i;
			app.v2_scr_chr = app.scr_hensu[291 + i];
			this.gctrl_v2_scr_push(app, i);
			// With map_stop_err_flg set, the horizontal view width is swapped for
			// map_stop_err_sizex cells for this slot and restored from org_pw before the slot is
			// popped.
			int org_pw = app.map_put_size_x;
			if (app.map_stop_err_flg != 0)
			{
				app.map_put_size_x = app.map_stop_err_sizex;
				app.scr_put_size_x = app.map_stop_err_sizex;
				app.scr_put_dot_size_x = app.map_stop_err_sizex * app.map_cel_size;
			}

			// When a redraw is pending, scr_tobi_flg 0 follows the slot's character, while 2 skips
			// the follow once and clears itself.
			if (app.map_rewrite_flg != 0)
			{
				if (app.scr_tobi_flg == 0)
				{
					this.gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], 0, 0, screen_width, screen_height, 0);
				}
				else if (app.scr_tobi_flg == 2)
				{
					app.scr_tobi_flg = 0;
				}
			}
			// The draw order is map pass 0, char_disp, map pass 1, then fukidasi_draw, so
			// characters sit between the two map passes.
			this.gctrl_scr_map_write(app, app.v2_scr_ofs_x[i], app.v2_scr_ofs_y[i], 0);
			this.char_disp(app);
			this.gctrl_scr_map_write(app, app.v2_scr_ofs_x[i], app.v2_scr_ofs_y[i], 1);
			this.fukidasi_draw(app);
			if (app.scr_hensu[299] > 0 && app.scr_stop_cnt > 0)
			{
				//iv(行動不能処理)で行動そのものを止めて視点を動かしている
				//でも移動が画面端で止まってしまうので、背景を塗って隠してしまう

				//背景を黒で塗ります
				this.__setColor(app, 0);
				//視点が限界まで行ってたら、はみ出し部分を黒で塗ります
				int max;
				int wk_x;
				int wk_y;
				// At the right limit, the strip from the map's right edge to screen x 960 is
				// filled. At the left limit, the strip from 0 to the map's left edge is filled,
				// only if that edge is right of 0.
				if (app.scr_x + app.scr_put_dot_size_x >= app.scr_max_x)
				{
					wk_x = app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx + app.scr_put_dot_size_x;
					wk_y = app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy;
					this._fillRect(wk_x, wk_y, 960 - wk_x, 640);
				}
				if (app.scr_x <= app.scr_min_x)
				{
					wk_x = app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx;
					wk_y = app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy;

					max = wk_x;
					if (max > 0)
					{
						this._fillRect(0, wk_y, max, 640);
					}
				}
			}
			if (app.map_stop_err_flg == 1)
			{
				this.__setColor(app, 0);
			}
			else if (app.map_stop_err_flg == 2)
			{
				this.__setColor(app, 0);
			}
			if (app.map_stop_err_flg != 0)
			{
				app.map_put_size_x = (short)org_pw;
				app.scr_put_size_x = org_pw;
				app.scr_put_dot_size_x = org_pw * app.map_cel_size;
			}
			this.gctrl_v2_scr_pop(app, i);
			i--;
		}
		// Outside the state where scr_flg[KEY_DIR_MAX] is set and gamPha is KEY_DIR_SC_DN, the
		// mini-map draws when there is no lock and no message wait, or when scr_hensu[3] is one of
		// the four listed values. Because && binds tighter than ||, any of those four values draws
		// it regardless of lock or wait.
		if (app.scr_flg[KEY_DIR_MAX] == 0 || app.gamPha != KEY_DIR_SC_DN)
		{
			if (!this.Scr_lock_chk(app) && app.scr_msg_wait == 0 || app.scr_hensu[3] == KEY_DIR_25 || app.scr_hensu[3] == KEY_DIR_26 || app.scr_hensu[3] == KEY_DIR_12 || app.scr_hensu[3] == KEY_DIR_13)
			{
				this.draw_mini_map(app);
			}
		}
		else
		{
			// In that state the mini-map draws only while mini_map_write_flg_cnt is positive and
			// mnuFlg is 0, and drawing clears mini_map_write_flg.
			if (mini_map_write_flg_cnt > 0)
			{
				if (app.mnuFlg == 0)
				{
					this.draw_mini_map(app);
					mini_map_write_flg = 0;
				}
			}


		}
		// With a second slot active, a 2 px line is drawn at slot 1's left edge over its full
		// height.
		if (app.scr_hensu[290] != 0)
		{
			this.__setColor(app, 16777215);
			this._fillRect(app.v2_scr_ofs_x[1] - 1, app.v2_scr_ofs_y[1], 2, app.v2_scr_put_dot_size_y[1]);
		}
	}

	private void draw_mini_map(gameSystem.GameLib app)
	{
		// With more than one slot, each slot is loaded in turn and the mini-map is drawn only for
		// the slot tracking plyIdx. The pop writes the slot back, so changes made while drawing
		// persist.
		if (app.scr_hensu[290] > 0)
		{
			for (int i = app.scr_hensu[290]; i >= 0; i--)
			{
				app.v2_scr_idx = i;
				app.v2_scr_chr = app.scr_hensu[291 + i];
				this.v2_scr_push(app, i);

				if (app.v2_scr_chr == app.plyIdx)
				{
					this.mini_map_draw(app);
				}
				this.v2_scr_pop(app, i);
			}
		}
		else
		{
			mini_map_draw(app);
		}
	}

	private void v2_scr_cnt_set(gameSystem.GameLib app, int cnt)
	{
		// Only bit 0 of cnt is kept, so the highest slot index is 0 or 1: cnt 3 gives 1 and cnt 2
		// gives 0.
		app.scr_hensu[290] = (short)(cnt & 1);
	}
	private void v2_scr_push(gameSystem.GameLib app, int idx)
	{
		// Loads slot idx into the shared fields. Call v2_scr_pop with the same idx afterwards, or
		// any scroll changes are lost when another slot is loaded.
		app.scr_x = app.v2_scr_x[idx];
		app.scr_y = app.v2_scr_y[idx];
		app.scr_min_x = app.v2_scr_min_x[idx];
		app.scr_min_y = app.v2_scr_min_y[idx];
		app.scr_max_x = app.v2_scr_max_x[idx];
		app.scr_max_y = app.v2_scr_max_y[idx];
		app.scr_put_size_x = app.v2_scr_put_size_x[idx];
		app.scr_put_size_y = app.v2_scr_put_size_y[idx];
		app.scr_put_dot_size_x = app.v2_scr_put_dot_size_x[idx];
		app.scr_put_dot_size_y = app.v2_scr_put_dot_size_y[idx];
		app.scr_ofs_x = app.v2_scr_ofs_x[idx];
		app.scr_ofs_y = app.v2_scr_ofs_y[idx];
		app.mini_scr_x = app.v2_mini_scr_x[idx];
		app.mini_scr_y = app.v2_mini_scr_y[idx];
		app.mini_scr_put_size_x = app.v2_mini_scr_put_size_x[idx];
		app.mini_scr_put_size_y = app.v2_mini_scr_put_size_y[idx];
		app.mini_scr_put_dot_size_x = app.v2_mini_scr_put_dot_size_x[idx];
		app.mini_scr_put_dot_size_y = app.v2_mini_scr_put_dot_size_y[idx];
	}
	private void v2_scr_pop(gameSystem.GameLib app, int idx)
	{
		// Saves the shared fields back into slot idx; it is the exact inverse of v2_scr_push.
		app.v2_scr_x[idx] = app.scr_x;
		app.v2_scr_y[idx] = app.scr_y;
		app.v2_scr_min_x[idx] = app.scr_min_x;
		app.v2_scr_min_y[idx] = app.scr_min_y;
		app.v2_scr_max_x[idx] = app.scr_max_x;
		app.v2_scr_max_y[idx] = app.scr_max_y;
		app.v2_scr_put_size_x[idx] = app.scr_put_size_x;
		app.v2_scr_put_size_y[idx] = app.scr_put_size_y;
		app.v2_scr_put_dot_size_x[idx] = app.scr_put_dot_size_x;
		app.v2_scr_put_dot_size_y[idx] = app.scr_put_dot_size_y;
		app.v2_scr_ofs_x[idx] = app.scr_ofs_x;
		app.v2_scr_ofs_y[idx] = app.scr_ofs_y;
		app.v2_mini_scr_x[idx] = app.mini_scr_x;
		app.v2_mini_scr_y[idx] = app.mini_scr_y;
		app.v2_mini_scr_put_size_x[idx] = app.mini_scr_put_size_x;
		app.v2_mini_scr_put_size_y[idx] = app.mini_scr_put_size_y;
		app.v2_mini_scr_put_dot_size_x[idx] = app.mini_scr_put_dot_size_x;
		app.v2_mini_scr_put_dot_size_y[idx] = app.mini_scr_put_dot_size_y;
	}

	private void v2_scr_stop_set(gameSystem.GameLib app, int idx, int min_x, int min_y, int max_x, int max_y)
	{
		// Resets the stop state first. If any limit is nonzero and max_x-min_x is narrower than
		// the map put width, the flag becomes 2, or 1 when min_x is nonzero. For a 960 px put
		// width and range 600, ofx = 180; screen_width 1000 gives sizex (1000+59)/60 = 17 cells.
		app.map_stop_err_flg = 0;
		app.map_stop_err_ofx = 0;
		if (min_x != 0 || max_x != 0 || min_y != 0 || max_y != 0)
		{
			if (max_x - min_x < app.map_put_size_x * app.map_cel_size)
			{
				app.map_stop_err_flg = 2;
				app.map_stop_err_sizex = (short)((screen_width + 59) / 60);
				app.map_stop_err_ofx = (short)((app.map_put_size_x * app.map_cel_size - (max_x - min_x)) / 2);
				if (min_x != 0)
				{
					app.map_stop_err_flg = 1;
				}
			}
		}
		// The limits are stored even when all four are zero.
		app.v2_scr_min_x[idx] = min_x;
		app.v2_scr_min_y[idx] = min_y;
		app.v2_scr_max_x[idx] = max_x;
		app.v2_scr_max_y[idx] = max_y;
	}

	private void v2_scr_data_set(gameSystem.GameLib app, int idx, int chr, int ofs_x, int ofs_y, int put_x, int put_y)
	{
		// Binds slot idx to character chr and starts both origins at the character's coordinates.
		// Pixel sizes are cell counts times map_cel_size, the mini view takes the global mini-map
		// size, and limits are set separately by v2_scr_stop_set.
		app.scr_hensu[291 + idx] = (short)chr;

		app.v2_scr_x[idx] = app.gchr_x[chr];
		app.v2_scr_y[idx] = app.gchr_y[chr];
		app.v2_scr_put_size_x[idx] = put_x;
		app.v2_scr_put_size_y[idx] = put_y;
		app.v2_scr_put_dot_size_x[idx] = put_x * app.map_cel_size;
		app.v2_scr_put_dot_size_y[idx] = put_y * app.map_cel_size;
		app.v2_scr_ofs_x[idx] = ofs_x;
		app.v2_scr_ofs_y[idx] = ofs_y;
		app.v2_mini_scr_x[idx] = app.v2_scr_x[idx];
		app.v2_mini_scr_y[idx] = app.v2_scr_y[idx];
		app.v2_mini_scr_put_size_x[idx] = app.mini_map_put_size_x;
		app.v2_mini_scr_put_size_y[idx] = app.mini_map_put_size_y;
		app.v2_mini_scr_put_dot_size_x[idx] = app.mini_map_put_size_x * app.map_cel_size;
		app.v2_mini_scr_put_dot_size_y[idx] = app.mini_map_put_size_y * app.map_cel_size;
	}
}
