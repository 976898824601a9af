/*
 * Works out where the tile map view scrolls and draws the main map, its overlay layers and a
 * zoomed mini map, all through shared fields of the GameLib passed in. gctrl_scroll_map sets the
 * target scroll position app.scr_now_x/y. It either follows view_x/view_y, or centres on a point
 * and wraps the player on loop maps, and it sets map_rewrite_flg. gctrl_scr_map_write then moves
 * app.scr_x/y toward that target by a capped step per call, adds any shake offset, and hands off
 * to gctrl_map_write. gctrl_map_write walks the screen in 60-pixel cells. mini_map_write saves
 * every scroll field, runs the same two steps with put_mode 999 for a smaller view, and restores
 * the fields afterwards. The v2 push/pop pair copies scroll state between the active fields and
 * per-view arrays indexed by idx.
 */
using UnityEngine;
using System.Linq;

public partial class gameSystem
{
	// {map_no, stop_no, u, d, r, l}: no field widens its scroll stops
	private int[][] map_scroll_space_tbl = new int[][]{
		new int[]{ 0, 0, 0, 0, 0, 0 },
	};
	/// <summary>
	/// Frame counter used by gctrl_v2_ctrl_draw: it rises while the mini map may be shown, is
	/// capped at 8 and is reset to 0 otherwise; the mini map is drawn only at 8. It is static, so
	/// every instance shares it.
	/// </summary>
	public static int mini_map_on_cnt;
	/// <summary>
	/// Static request flag; gctrl_v2_ctrl_draw clears it whenever it forces a mini map draw.
	/// </summary>
	public static int mini_map_write_flg;
	/// <summary>
	/// Read by gctrl_v2_ctrl_draw: while positive and no menu is open, the mini map is drawn at
	/// once (mini_map_on = 2) without waiting for the 8-frame delay.
	/// </summary>
	private int mini_map_write_flg_cnt;
	/// <summary>
	/// Set to -1 on every gctrl_scroll_map call.
	/// </summary>
	private int mini_map_posi;
	/// <summary>
	/// Negated and passed to set_draw_pofs at the start of gctrl_scr_map_write, which resets it to
	/// 0 on every exit.
	/// </summary>
	private int set_ofs_num;
	// tile set 0: {hidden floor tile, tile shown for it}: none (no masked tile is -1)
	private short[][] kakusi_yuka_tbl = new short[][]{ new short[]{ -1, -1 } };
	// tile set 0 (the only row of map_png_name_tbl), map modes 0-2: no animated tiles
	private short[][][][] map_ani_ofs_tbl = new short[][][][]{
		new short[][][]{ new short[][]{ new short[]{ -1, 1 } }, new short[][]{ new short[]{ -1, 1 } }, new short[][]{ new short[]{ -1, 1 } } },
	};
	// by field (scr_hensu[299], 0-28 and 99; so are the two tables after it): pairs of stop area and the
	// tile drawn outside the map; none
	private short[][] map_over_ptn_tbl = new short[][]{
		new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{},
		new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{},
		new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{}, new short[]{},
	}.Concat(Enumerable.Repeat(new short[]{}, 71)).ToArray();
	// by field: the tile for cells with no data; -1 draws none
	private short[] map_null_parts_idx_tbl = new short[]{
		-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
		-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
	}.Concat(Enumerable.Repeat((short)-1, 71)).ToArray();
	// by field: first sheet row (17 tiles a row) drawn in front; row 89 is past tile 1499, so none
	private sbyte[] map_kabuse_start_tbl = new sbyte[]{
		89, 89, 89, 89, 89, 89, 89, 89, 89, 89, 89, 89, 89, 89, 89,
		89, 89, 89, 89, 89, 89, 89, 89, 89, 89, 89, 89, 89, 89,
	}.Concat(Enumerable.Repeat((sbyte)89, 71)).ToArray();

	/// <summary>
	/// Sets the target scroll origin app.scr_now_x/y and marks the map for redraw; f remembers the
	/// old X so that a horizontal change can re-place the top objects. With mode 1, as
	/// mini_map_write uses it, the add_scr offsets are also zeroed. The final block centres the
	/// view whenever the scroll range is no wider than the screen size passed in.
	/// </summary>
	private void gctrl_scroll_map(
		gameSystem.GameLib app
		, int				xpos
		, int				ypos
		, int				sofsx
		, int				sofsy
		, int				ssizex
		, int				ssizey
		, int				mode
		)
	{
		int			tmp, d, e, f, g;
		int			put_y = app.scr_put_dot_size_y;

		// Follow mode: the origin jumps to view_x/view_y. It is clamped only against the edge it
		// moved toward, so moving right can never be clamped at scr_min_x.
		if ((mode == 0) && (app.scr_flg[13] != 0))
		{
			f = app.scr_now_x;

			/* X方向を修正 */
			tmp = app.view_x - app.scr_now_x;
			if (tmp > 0)
			{
				app.scr_now_x = app.view_x;
				// A nonzero scr_flg[63] turns off every edge clamp in this method and lets the
				// view leave the map range.
				if ((app.scr_flg[63] == 0) && (app.scr_now_x > (app.scr_max_x - app.scr_put_dot_size_x)))
				{
					app.scr_now_x = (app.scr_max_x - app.scr_put_dot_size_x);
				}
			}
			else if (tmp < 0)
			{
				app.scr_now_x = app.view_x;
				if ((app.scr_flg[63] == 0) && (app.scr_now_x < app.scr_min_x))
				{
					app.scr_now_x = app.scr_min_x;
				}
			}

			/* Y方向を修正 */
			tmp = app.view_y - app.scr_now_y;
			if (tmp > 0)
			{
				app.scr_now_y = app.view_y;
				if ((app.scr_flg[63] == 0) && (app.scr_now_y > (app.scr_max_y - app.scr_put_dot_size_y)))
				{
					app.scr_now_y = (app.scr_max_y - app.scr_put_dot_size_y);
				}
			}
			else if (tmp < 0)
			{
				app.scr_now_y = app.view_y;
				if ((app.scr_flg[63] == 0) && (app.scr_now_y < app.scr_min_y))
				{
					app.scr_now_y = app.scr_min_y;
				}
			}
		}
		else
		{
			int		i, k;
			int		x;
			int		y;
			int		wx;
			int		wy;
			tmp = 0;
			// On loop maps the vertical wrap uses scr_max_y minus 240 as the bottom limit, not
			// scr_max_y.
			int		map_y_lim = app.scr_max_y - 240;

			f = app.scr_now_x;
			g = app.scr_now_y;

			/* 中心補正 */
			app.scr_now_x = xpos - (app.scr_put_dot_size_x / 2) + 30;
			// Puts the point at screen centre, plus 30 for half a cell. Example: xpos 1200 with a
			// 720-pixel view gives 1200 - 360 + 30 = 870.
			app.scr_now_y = ypos - (put_y / 2) + 30;


			/* ループマップならば、フィールド中心を補正 */
			i = 0;
			// k is the wrap margin. On a loop map, a player within 600 pixels of an edge is moved
			// to the matching spot 600 pixels in from the opposite edge. Bits in i record the
			// side: 0x01 left, 0x04 right, 0x02 top, 0x08 bottom.
			k = 600;
			x = app.gchr_x[app.plyIdx];
			y = app.gchr_y[app.plyIdx];
			if (app.scr_loop_flg != 0)
			{
				// Example with min 0, max 6000: player X 500 gives tmp 100, so the new X is 5400 -
				// 100 = 5300.
				if (x < (app.scr_min_x + k))
				{
					tmp = (app.scr_min_x + k) - x;
					x = (app.scr_max_x - k) - tmp;
					i |= 0x01;
				}
				else if (x > (app.scr_max_x - k))
				{
					// Example with max 6000: player X 5700 gives d 300, so the new X is 600 + 300
					// = 900.
					d = x - (app.scr_max_x - k);
					x = (app.scr_min_x + k) + d;
					i |= 0x04;
				}
			}
			else
			{
				// Non-loop maps clamp the centred origin into [scr_min_x, scr_max_x - view width].
				if (app.scr_flg[63] == 0)
				{
					if (app.scr_now_x < app.scr_min_x)
					{
						app.scr_now_x = app.scr_min_x;
					}
					else if ((app.scr_now_x + app.scr_put_dot_size_x) >= app.scr_max_x)
					{
						app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
					}
				}
			}
			if (app.scr_loop_flg != 0)
			{
				if (y < (app.scr_min_y + k))
				{
					tmp = (app.scr_min_y + k) - y;
					y = (map_y_lim - k) - tmp;
					i |= 0x02;
				}
				else if (y > (map_y_lim - k))
				{
					d = y - (map_y_lim - k);
					y = (app.scr_min_y + k) + d;
					i |= 0x08;
				}
			}
			else
			{
				if (app.scr_flg[63] == 0)
				{
					// The bottom clamp limit is scr_max_y plus the constant
					// gameSystem.KEY_ALL_WORK_IDX, not scr_max_y alone.
					d = gameSystem.KEY_ALL_WORK_IDX;
					if (app.scr_now_y < app.scr_min_y)
					{
						app.scr_now_y = app.scr_min_y;
					}
					else if ((app.scr_now_y + app.scr_put_dot_size_y) >= (app.scr_max_y + d))
					{
						app.scr_now_y = (app.scr_max_y + d) - app.scr_put_dot_size_y;
					}
				}
			}
			/* キャラとフィールドの基準地点を補正 */
			if (i != 0)
			{
				// 座標補正が入る時はループしたマップと判定
				app.map_loop_worp_flg = true;

				// wx/wy are the jump sizes. An axis gets a nonzero value only when its wrap bits
				// (0x05 for X, 0x0a for Y) are set, so top objects and the queued next position
				// shift by exactly the distance the player is moved.
				wx = wy = 0;
				if ((i & 0x05) != 0)
				{
					wx = x - app.gchr_x[app.plyIdx];
				}
				if ((i & 0x0a) != 0)
				{
					wy = y - app.gchr_y[app.plyIdx];
				}
				/* 上部表示オブジェクトのオフセットを修正 */
				map_top_obj_ofs_add(app, wx, wy);

				/* 次の位置がある場合は次の位置も補正する */
				if (app.sys_save[28] == 1)
				{
					// The queued next position is shifted only when at least one of its
					// coordinates is not -1.
					if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
					{
						ply_next_pos_add(app, wx, wy);
					}
				}

				/* プレイヤーを移動させループを解消 */
				gctrl_chara_worp(app, app.plyIdx, (short)x, (short)y, (short)app.gchr_muki[app.plyIdx]);

				/* ルートサーチリストをループ */
				if (app.sys_save[28] == 0)
				{
					// The route search list gets the side bits and the margin so it can wrap in
					// the same way.
					route_search_loop(app, i, k);
				}
			}
		}

		/* スクロール座標の補正 */
		d = app.scr_max_x - app.scr_min_x - ssizex;
		// d and e are the spare room of the scroll range over the drawn size. A value of zero or
		// less means the map fits on screen.
		e = app.scr_max_y - app.scr_min_y - ssizey;
		if (d <= 0)
		{
			// Example: range 0..600 with ssizex 720 gives d = -120, halved to -60, so scr_now_x =
			// -60 and a 60-pixel border shows on each side.
			d /= 2;
			app.scr_now_x = app.scr_min_x + d;
		}
		if (e <= 0)
		{
			e /= 2;
			app.scr_now_y = app.scr_min_y + e;
		}

		// Top objects are moved only when the horizontal origin changed in this call; the flag
		// value minus 1 is passed on.
		if ((app.map_top_obj_wind_flg != 0) && (f != app.scr_now_x))
		{
			/* 上部表示オブジェクトの位置を切り替える */
			map_top_obj_wind_set(app, app.map_top_obj_wind_flg - 1);
		}

		d = e = 0;
		// The work offsets are always cleared, and add_scr is cleared too while next_sroll_init is
		// pending, so the next redraw starts from the bare target.
		app.add_scr_x_work = 0;
		app.add_scr_y_work = 0;

		/* 初期化フラグ立ってたら加算座標は0 */
		if (app.next_sroll_init > 0)
			app.add_scr_x = app.add_scr_y = 0;

		mini_map_posi = -1;
		// Mode 0 keeps add_scr_x/y; any other mode zeroes them.
		if (mode == 0)
		{
		}
		else
		{
			app.add_scr_x_work = 0;
			app.add_scr_y_work = 0;
			app.add_scr_x = 0;
			app.add_scr_y = 0;
		}

		// gctrl_scr_map_write redraws only when this flag, put_mode 999 or bit 0 of cptDrw is set.
		app.map_rewrite_flg = 1;
	}

	/// <summary>
	/// Scrolls only when the point leaves a dead zone of half a cell around the view centre, and
	/// then by the excess only. Example with map_cel_size 60 and centre X 1000: xpos 1050 gives tmp
	/// 50, and 50 &gt; 30, so scr_now_x grows by 20. Each side is clamped only in the direction it
	/// moved.
	/// </summary>
	private void gctrl_scroll_base_pos_get(
		gameSystem.GameLib app
			, int xpos
			, int ypos
		)
	{
		int	tmp;
		int	ssizey = app.scr_put_dot_size_y;

		// X方向を修正
		tmp = xpos - (app.scr_now_x + ((app.scr_put_dot_size_x) / 2));
		if (tmp > (app.map_cel_size / 2)) {
			app.scr_now_x += tmp - (app.map_cel_size / 2);
			if (app.scr_now_x > (app.scr_max_x - app.scr_put_dot_size_x)) {
				app.scr_now_x = (app.scr_max_x - app.scr_put_dot_size_x);
			}
		}
		if (tmp < (-app.map_cel_size / 2)) {
			app.scr_now_x += tmp - (-app.map_cel_size / 2);
			if (app.scr_now_x < app.scr_min_x) {
				app.scr_now_x = app.scr_min_x;
			}
		}

		// Y方向を修正
		tmp = ypos - (app.scr_now_y + (ssizey / 2));
		if (tmp > (app.map_cel_size / 2)) {
			app.scr_now_y += tmp - (app.map_cel_size / 2);
			if (app.scr_now_y > (app.scr_max_y - app.scr_put_dot_size_y)) {
				app.scr_now_y = (app.scr_max_y - app.scr_put_dot_size_y);
			}
		}
		if (tmp < (-app.map_cel_size / 2)) {
			app.scr_now_y += tmp - (-app.map_cel_size / 2);
			if (app.scr_now_y < app.scr_min_y) {
				app.scr_now_y = app.scr_min_y;
			}
		}
	}

	/// <summary>
	/// Returns the left edge that centres an object siz pixels wide at xpos. Example: xpos 1000,
	/// view 720, siz 60 gives 1000 - 330 = 670. The upper clamp is tested first, so when the range
	/// is narrower than the view the result can fall below scr_min_x.
	/// </summary>
	int gctrl_scroll_base_x_get(
		gameSystem.GameLib app
			, int xpos
			, int siz
		)
	{
		int		x;

		x = xpos - ((app.scr_put_dot_size_x - siz) / 2);
		if (x > (app.scr_max_x - app.scr_put_dot_size_x))
		{
			x = (app.scr_max_x - app.scr_put_dot_size_x);
		}
		else if (x < app.scr_min_x)
		{
			x = app.scr_min_x;
		}
		return x;
	}

	/// <summary>
	/// The Y counterpart of gctrl_scroll_base_x_get, with the same clamp order.
	/// </summary>
	int gctrl_scroll_base_y_get(
		gameSystem.GameLib app
			, int ypos
			, int siz
		)
	{
		int		y;

		y = ypos - ((app.scr_put_dot_size_y - siz) / 2);
		if (y > (app.scr_max_y - app.scr_put_dot_size_y))
		{
			y = (app.scr_max_y - app.scr_put_dot_size_y);
		}
		else if (y < app.scr_min_y)
		{
			y = app.scr_min_y;
		}
		return y;
	}

	/// <summary>
	/// Moves the drawn origin scr_x/y toward the target scr_now + add_scr, applies any shake
	/// offset, finds extra scroll room for the stop area at xpos/ypos, and draws through
	/// gctrl_map_write. Scroll easing runs only for put_mode 0 and 999.
	/// </summary>
	private void gctrl_scr_map_write(
		gameSystem.GameLib app
			, int xpos
			, int ypos
			, int put_mode
		)
	{
		// Every return path must end with set_draw_pofs(0) to undo this offset.
		set_draw_pofs(-set_ofs_num);

		/* 天体望遠鏡視点だったらスクロール座標を変更 */
		if (app.libra_mode_flg != 0)
		{
			// libra_mode_flg 2 puts back the saved scroll and clears the mode. Any other nonzero
			// value pins the view to the libra camera. Both set scr_x and scr_now together, so no
			// easing follows.
			if (app.libra_mode_flg == 2)
			{	//元に戻す
				app.scr_x = app.scr_now_x = app.libra_scr_x_bk;
				app.scr_y = app.scr_now_y = app.libra_scr_y_bk;
				app.libra_mode_flg = 0;
			}
			else
			{
				app.scr_x = app.scr_now_x = app.libra_cam_x;
				app.scr_y = app.scr_now_y = app.libra_cam_y;
			}
		}

		// With no map loaded, nothing is drawn.
		if (app.map_size_x == 0)
		{
			set_draw_pofs(0);
			return;
		}

		// put_mode 999 always redraws. Other modes redraw only when map_rewrite_flg or bit 0 of
		// cptDrw asks for it.
		if ((put_mode == 999) || (app.map_rewrite_flg != 0) || (app.cptDrw & 0x01) != 0)
		{
			int			pos_sx, pos_sy;
			int			psx, psy;

			if ((put_mode == 0) || (put_mode == 999))
			{
				/* スクロール座標調整 */

				pos_sx = psx = app.scr_now_x + app.add_scr_x - app.scr_x;
				// psx/psy keep the signed gap to the target, and pos_sx/pos_sy its absolute size.
				pos_sy = psy = app.scr_now_y + app.add_scr_y - app.scr_y;

				if (pos_sx < 0)
				{
					pos_sx *= -1;
				}
				if (pos_sy < 0)
				{
					pos_sy *= -1;
				}

				/* 移動ベースを超えていたら一気に移動 */
				if ((app.next_sroll_init != 0) || (app.scr_x == -9999) || (pos_sx > 300) || (pos_sy > 300))
				{
					// Snaps straight to the target when an init is pending, when scr_x is -9999,
					// or when either gap exceeds 300 pixels. Each snap taken while next_sroll_init
					// is positive uses up one count.
					app.scr_x = app.scr_now_x + app.add_scr_x;
					app.scr_y = app.scr_now_y + app.add_scr_y;

					if (app.next_sroll_init > 0)
						app.next_sroll_init--;
				}
				else
				{
					int max_worp;
					// max_worp caps the step per call: 600 in follow mode, otherwise 60 /
					// cel_move_cnt using integer division. The cap is doubled when the player is
					// not warp-walking, scrolling is not locked, nothing is being pushed, and
					// speed_max_chk, scr_flg[37] or bit 0x0400 of the player's flags holds.
					if (put_mode == 0 && app.scr_flg[13] != 0)
					{
						max_worp = 600;
					}
					else {
						max_worp = 60 / gameSystem.cel_move_cnt;
						if (app.worpWalk == 0 && !Scr_lock_chk(app) && app.pshChr == -1)
						{
							if ((speed_max_chk(app) != 0 || (app.scr_flg[37] != 0) || (app.gchr_flg[app.plyIdx] & 0x0400) != 0))
							{
								max_worp = 60 / gameSystem.cel_move_cnt * 2;
							}
						}
					}

					// A gap within the cap lands on the target exactly. Otherwise the step keeps
					// the sign of psx. Example with work 0 and cap 15: a gap of -40 moves scr_x by
					// -15.
					if ((pos_sx + app.add_scr_x_work) <= max_worp)
					{
						app.scr_x = app.scr_now_x + app.add_scr_x;
					}
					else
					{
						if ((pos_sx + app.add_scr_x_work) > max_worp)
							pos_sx = max_worp - app.add_scr_x_work;

						if (psx < 0)
						{
							pos_sx *= -1;
						}
						app.scr_x += pos_sx + app.add_scr_x_work;
					}
					if ((pos_sy + app.add_scr_y_work) <= max_worp)
					{
						app.scr_y = app.scr_now_y + app.add_scr_y;
					}
					else
					{
						if ((pos_sy + app.add_scr_y_work) > max_worp)
							pos_sy = max_worp - app.add_scr_y_work;

						if (psy < 0)
						{
							pos_sy *= -1;
						}
						app.scr_y += pos_sy + app.add_scr_y_work;
					}
				}
			}

			pos_sx = pos_sy = 0;
			if ((put_mode == 0) || (put_mode == 1) || (put_mode == 2) || (put_mode == 3))
			{
				/* 画面揺れの場合 */
				if (app.efe_draw_flg == 7 && app.efe_draw_time > 1)
				{
					// Shake offsets come from the row (efe_draw_st_time - efe_draw_time) mod 6 of
					// shake_pos_tbl, so they cycle through six rows. In put_mode 0 the whole
					// screen is filled with colour 0 before the shifted map is drawn.
					int cnt = (app.efe_draw_st_time - app.efe_draw_time) % 6;
					pos_sx = shake_pos_tbl[cnt][0];
					pos_sy = shake_pos_tbl[cnt][1];
					if(put_mode == 0) {
						/* 画面全体を背景色で塗りつぶし */
						__setColor(app, 0);
						shared_data.fill_tex_no = -1;
						_fillRect(-screen_ofx, -screen_ofy, screen_width, screen_height);
					}
				}
			}

			/*
			 * マップ侵入禁止エリアチェック
			 */
			int		stop_no;
			int		space_u, space_d, space_r, space_l;
			space_l = space_r = space_u = space_d = 0;
			// map_space_get returns the extra cells for the stop area found at xpos/ypos in field
			// scr_hensu[299].
			stop_no = map_stop_area_chk(app, xpos, ypos, 0);
			map_space_get(app.scr_hensu[299], stop_no, ref space_u, ref space_d, ref space_r, ref space_l);

			/*
			 * マップの描画
			 */
			gctrl_map_write(app
					, app.map_rewrite_flg
					, xpos
					, ypos
					, app.scr_x + pos_sx
					, app.scr_y + pos_sy
					, app.scr_put_size_x
					, app.scr_put_size_y
					, put_mode
					, space_u
					, space_d
					, space_r
					, space_l
				);
		}
		set_draw_pofs(0);
	}

	/// <summary>
	/// Linear search of map_scroll_space_tbl in which the first row matching both map_no and
	/// stop_no wins. The outputs are zeroed first, so no match gives 0 on every side. GetLength(0)
	/// on this jagged array is its row count.
	/// </summary>
	void map_space_get(
		int map_no
		, int stop_no
		, ref int u
		, ref int d
		, ref int r
		, ref int l
		)
	{
		u = d = r = l = 0;
		int		i;
		int		n;
		n = map_scroll_space_tbl.GetLength(0);
		for (i = 0; i < n; i++)
		{
			if (map_scroll_space_tbl[i][0] == map_no && map_scroll_space_tbl[i][1] == stop_no)
			{
				u = map_scroll_space_tbl[i][2];
				d = map_scroll_space_tbl[i][3];
				r = map_scroll_space_tbl[i][4];
				l = map_scroll_space_tbl[i][5];
				break;
			}
		}
	}

	/// <summary>
	/// Walks the screen column by column, then row by row. a/b are screen pixels and sx/sy are map
	/// cells. i/k are the source pixel offsets inside the first cell, and m/n the drawn width and
	/// height of the current cell, which is clipped at the edges. put_mode 0 draws the base layer,
	/// 999 the zoomed mini map, 1 and 2 the front and back parts of map_ex_data, and 3
	/// map_ex2_data. Only modes 0 and 999 fill empty cells with colour.
	/// </summary>
	private void gctrl_map_write(
		gameSystem.GameLib app
			, int mode					/* マップ上映像の変更・・・・・・ */
			, int wx
			, int wy
			, int sx
			, int sy
			, int sizex
			, int sizey
			, int put_mode				/* マップ描画モード 0:通常 1:UP前面 2:UP背面 3:bunp */
			, int ofs_u = 0				/* 移動範囲 0:通常 が最小 1で1マスづつ拡大 範囲-1〜2 */
			, int ofs_d = 0
			, int ofs_r = 0
			, int ofs_l = 0
		)
	{
		int			a, b, c, d, e, f, g, h, i, k, l, m, n, p, q, r, u, ww, w, x, y, tmp;
		// 9999 means no tile animation. It becomes the tile set index when map_ani_ofs_tbl has
		// entries for it.
		int			syou_flg = 9999;
		int			mapex_ox = sizex;
		int			mapex_oy = sizey;
		int			oy_no;
		// Tile used for base-layer cells outside the scroll zone. 65535 read as short is -1, so
		// unless map_over_ptn_tbl supplies one, those cells fall through to the null-part tile and
		// then to a colour fill.
		int			yarare = 65535;
		int			map_mode = put_mode;

		if (app.map_size_x == 0)
		{
			return;
		}

		wx -= screen_ofx;
		wy -= screen_ofy;
		int		ltmp;
		// sizex/sizey become the right and bottom pixel limits. Example: wx 0 with 12 cells gives
		// 720.
		p = sizex = wx + (60 * sizex);
		q = sizey = wy + (60 * sizey);

		/* 初期設定 */
		m = n = 60;
		if (sx < 0)
		{
			// Gives a non-negative remainder for negative pixels. Example: sx -70 gives 60 - 10 =
			// 50, because -70 = -2 * 60 + 50; for sx -60, the second %60 turns 60 into 0.
			i = 60 - ((-sx) % 60);
			i %= 60;
		}
		else
		{
			i = (sx % 60);
		}

		// First column width. Example: sx 130 gives i 10 and m 50.
		if (i != 0)
		{
			/* 開始位置を修正 */
			m = 60 - i;
		}

		if (sy < 0)
		{
			k = 60 - ((-sy) % 60);
			k %= 60;
		}
		else
		{
			k = (sy % 60);
		}

		if (k != 0)
		{
			/* 開始位置を修正 */
			n = 60 - k;
		}

		oy_no = n;

		/* マップ座標を取得 */
		if (sx < 0)
		{
			// Floor division, since C# truncates toward zero. Example: -70 gives -129 / 60 = -2,
			// and -60 gives -119 / 60 = -1.
			sx = ((sx - 59) / 60);
		}
		else
		{
			sx /= 60;
		}
		if (sy < 0)
		{
			sy = ((sy - 59) / 60);
		}
		else
		{
			sy /= 60;
		}

		/* 補正 */
		c = wy;
		// c, d and l hold the first row's pixel, cell and offset so each column can restart from
		// them.
		d = sy;
		l = k;

		/* スクロールＺＯＮＥ範囲 */
		e = (app.scr_min_x / 60);
		e -= ofs_l;
		if (e < 0)
		{
			e = 0;
		}

		f = (app.scr_max_x / 60);
		f += ofs_r;
		if (f >= 256)
		{
			f = 255;
		}
		g = (app.scr_min_y / 60);
		g -= ofs_u;
		if (g < 0)
		{
			g = 0;
		}

		h = (app.scr_max_y / 60);
		h += ofs_d;
		if (h >= 256)
		{
			h = 255;
		}

	{
		/* スクリーンを一応クリア */
		__setColor(app, 0);

	}

		/* 2dSprite拡大 */
		if (put_mode == 999)
		{
			// The limits shrink by the zoom factor, so each mini map cell advances 60 /
			// mini_map_zoom pixels.
			sizex /= app.mini_map_zoom;
			sizey /= app.mini_map_zoom;
		}

		// アニメーションデータ取得(先にやっとかないとアニメUP判定をわける必要がでてくる
		int		bg_png_idx = 0;
		// r keeps sys_flag_3gs, which is restored at the end. The mini map leaves it at 0 or 1,
		// and every other mode forces it to 0.
		r = shared_data.sys_flag_3gs;
		if (put_mode == 999)
		{
			if (r != 0) shared_data.sys_flag_3gs = 1;
			else {
				shared_data.sys_flag_3gs = 0;
			}
		}
		else
		{
			shared_data.sys_flag_3gs = 0;
			// Caps the mode at 2 because map_ani_ofs_tbl holds three mode rows; put_mode 3 uses
			// row 2.
			if (map_mode >= 2) map_mode = 2;
			bg_png_idx = gctrl_map_png_idx_get(app);
			// Animation is on only when scr_flg[139] is 0, the tile set index is inside the table,
			// and its first entry is not -1.
			if ((app.scr_flg[139] == 0) &&
				(bg_png_idx >= 0) &&
				(bg_png_idx < map_ani_ofs_tbl.Length) &&
				(map_ani_ofs_tbl[bg_png_idx][map_mode][0][0] != -1))
			{
				syou_flg = bg_png_idx;
			}
		}

		// With layer zoom, the drawn area grows by half the cell count, rounded up, on each side.
		// Example: 12 columns gives tmp 6, so drawing starts 6 cells further left and ends 6 cells
		// further right.
		if ((layer_zoom[1] != 1) || (zoom_normal_flg != 0))
		{
			tmp = (mapex_ox + 1) / 2;
			wx -= tmp * 60;
			sx -= tmp;
			sizex += tmp * 60;

			tmp = (mapex_oy + 1) / 2;
			wy -= tmp * 60;
			sy -= tmp;
			sizey += tmp * 60;

			c = wy;
			d = sy;
		}

		/* ループ描画 */
		if (put_mode == 0)
		{
			int		chip;
			// For the base layer, the outside tile is the one paired with the player's stop area
			// in the field's map_over_ptn_tbl row. Pairs are read as {area, tile} and the first
			// match wins.
			chip = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0);
			for (tmp = 0; tmp < map_over_ptn_tbl[app.scr_hensu[299]].Length; tmp += 2)
			{
				if (map_over_ptn_tbl[app.scr_hensu[299]][tmp] == chip)
				{
					yarare = map_over_ptn_tbl[app.scr_hensu[299]][tmp + 1];
					break;
				}
			}
		}

		/* マップ描画 */
		set_tex_pofs(0.91f);
		// Each column restarts the row walk from the saved first-row values.
		for (a = wx; a < sizex;) {
			wy = c;
			sy = d;

			k = l;
			n = oy_no;

			for (b = wy; b < sizey;) {
				/* マップ座標が範囲外だったら処理を抜ける */
				if (sy < g || sy >= h) {
					// Overlay modes draw nothing outside the zone; the base layer and mini map use
					// yarare.
					if (put_mode == 1 || put_mode == 2 || put_mode == 3)
						w = -1;
					else
						w = yarare;
				}
				else
				if (sx < e || sx >= f) {
					if (put_mode == 1 || put_mode == 2 || put_mode == 3)
						w = -1;
					else
						w = yarare;
				}
				else {
					if (put_mode == 1 || put_mode == 2) {		// UP系
						// Keeps -1 as a full int -1 so the later w != -1 test can skip empty
						// overlay cells, and masks every other value to 16 bits.
						w = app.map_ex_data[sx][sy];
						if ((short)w != -1) w &= 0xffff;
					}
					else if (put_mode == 3) {
						w = app.map_ex2_data[sx][sy];
						if ((short)w != -1) w &= 0xffff;
					}
					else {
						w = (app.map_data_put[sx][sy]) & 0xffff;
						if (app.scr_hensu[1096] > 0) {
							if (w == kakusi_yuka_tbl[bg_png_idx][0]) {
								w = kakusi_yuka_tbl[bg_png_idx][1];
							}
						}
					}
				}

				/* マスデータが無い */
				if ((short)w == -1 && put_mode == 0) {
					// A -1 entry in map_null_parts_idx_tbl becomes 65535, which still reads as -1
					// and leads to a colour fill.
					w = map_null_parts_idx_tbl[app.null_parts_map_num] & 0xffff;
				}

				/* カラー画像 */
				if ((short)w == -1)
				{
					if (put_mode == 0) {
						drawImageMap(app, -1, a, b, i, k, m, n);
					}
					else if (put_mode == 999) {
						drawImageMapSml(app, -1, a, b, i, k, m, n);
					}
				}
				else
				{
					/* アニメーションオフセット取得 */
					if (put_mode != 999 && syou_flg != 9999) {
						// Entries are {tile, ticks per frame, frame tiles...}. Frame 0 keeps the
						// base tile. Example {100, 8, 101, 102}: ww is 3, and sysTim 16 gives 16 /
						// 8 % 3 = 2, which draws 102; sysTim 0-7 keeps 100.
						for (int cnt01 = 0; cnt01 < map_ani_ofs_tbl[syou_flg][map_mode].Length; cnt01++) {
							ww = (map_ani_ofs_tbl[syou_flg][map_mode][cnt01].Length - 2 + 1);		// マップアニメーション開き枠
							x = map_ani_ofs_tbl[syou_flg][map_mode][cnt01][0];
							y = map_ani_ofs_tbl[syou_flg][map_mode][cnt01][1];
							if (x == w) {
								u = app.sysTim / y % ww;
								if (u != 0) {
									w = map_ani_ofs_tbl[syou_flg][map_mode][cnt01][2 + u - 1];
									break;
								}
							}
						}
					}

					/* 描画する */
					if (put_mode == 0) {
						drawImageMap(app, w, a, b, i, k, m, n);
					}
					else if (put_mode == 999) {
						drawImageMapSml(app, w, a, b, i, k, m, n);
					}											/* ↓念のため */
					else if (sx >= 0 && sy >= 0 && w != -1) {
						// Overlay tiles are split by sheet row: put_mode 1 draws tiles at or after
						// row map_kabuse_start_tbl * 17, and put_mode 2 draws those before it.
						if (put_mode == 1 && w >= (map_kabuse_start_tbl[app.null_parts_map_num] * 17)) {
							drawImageMapUP(app, w, a, b, i, k, m, n);
						}
						else if (put_mode == 2 && w < (map_kabuse_start_tbl[app.null_parts_map_num] * 17)) {
							drawImageMapUP(app, w, a, b, i, k, m, n);
						}
						else if (put_mode == 3) {				// 隙間用
							drawImageMapUP(app, w, a, b, i, k, m, n);
						}
					}
				}

				/* マップのタテ座標を加算する */
				k = 0;

				/* 切り替え */
				if (put_mode == 999) {
					// Only the first row uses offset k. Each later row is a full 60 source pixels,
					// clipped at the bottom in source pixels. Example with zoom 2 and sizey 100: b
					// 80 overflows by 10, so n becomes 60 - 20 = 40.
					b += n / app.mini_map_zoom;
					n = 60;

					/* 縦60pixelがけつだったら */
					if ((b + 60 / app.mini_map_zoom) > sizey) {
						/* 補正する */
						ltmp = (b + 60 / app.mini_map_zoom) - sizey;
						ltmp *= app.mini_map_zoom;
						n -= ltmp;
					}
				}
				else {
					b += n;
					n = 60;

					/* 縦60pixelがけつだったら */
					if ((b + 60) > sizey) {

						// put_mode 99 ends the column instead of clipping the last cell.
						if (put_mode != 99) {
							/* 補正する */
							ltmp = (b + 60) - sizey;
							n -= ltmp;
						}
						else {
							b = sizey;
						}
					}
				}

				/* 縦マップ座標をプラス */
				sy++;
			}

			/* マップのヨコ座標を加算する */
			i = 0;

			/* 切り替え */
			if (put_mode == 999) {
				a += m / app.mini_map_zoom;
				m = 60;

				/* 横60pixelがけつだったら */
				if ((a + 60 / app.mini_map_zoom) > sizex) {
					/* 補正する */
					ltmp = (a + 60 / app.mini_map_zoom) - sizex;
					ltmp *= app.mini_map_zoom;
					m -= ltmp;
				}
			}
			else {
				a += m;
				m = 60;

				/* 横60pixelがけつだったら */
				if ((a + 60) > sizex) {
					if (put_mode != 99) {
						/* 補正する */
						ltmp = (a + 60) - sizex;
						m -= ltmp;
					}
					else {
						a = sizex;
					}
				}
			}

			/* 横マップ座標をプラス */
			sx++;
		}

		// Only the base layer sorts and sends its queued sprites here.
		set_tex_pofs(0f);
		if (put_mode == 0)
		{
			/* 描画する */
			SprReqSort(0, shared_data.spr_req_cnt);
			SprReqTrans(0, shared_data.spr_req_cnt, 0);
		}

		// Restores the value saved in r.
		shared_data.sys_flag_3gs = r;
	}

	/// <summary>
	/// Draws the mini map at screen x/y with a view of szx by szy cells, centred on character
	/// v2_scr_chr. Every scroll field it changes is saved first and written back at the end, so the
	/// main view is left as it was. Nothing is drawn while scr_hensu[290] is nonzero.
	/// </summary>
	private void mini_map_write(
		gameSystem.GameLib app,
		int x, int y,
		int szx, int szy)
	{
		/*
		 *
		 * マップ描画前に準備しなければならないシステム変数
		 *
		 * app.view_x									... 視点Ｘ
		 * app.view_y									... 視点Ｙ
		 *
		 * app.scr_now_x								... 中央Ｘ
		 * app.scr_now_y								... 中央Ｙ
		 *
		 * app.scr_put_dot_size_x						... Dot
		 * app.scr_put_dot_size_y						... Dot
		 *
		 * app.scr_max_x
		 * app.scr_max_y
		 *
		 * app.scr_min_x
		 * app.scr_min_y
		 *
		 * app.add_scr_x
		 * app.add_scr_y
		 *
		 * app.add_scr_x_work
		 * app.add_scr_y_work

		 * gctrl_scr_map_write
		 * gctrl_scroll_map
		 *
		 */

		int		i, j, k, l, m, n, o, p, q, r, s, t, u, v, w, ww, ww1, a, b;
		int[] v2_save_ofs_x = new int[2];
		int[] v2_save_ofs_y = new int[2];

		if (app.scr_hensu[290] != 0)
		{
			/* 戦闘中は描画しない */
			return;
		}

		/* bak */
		i = app.scr_put_size_x;
		// All fields that the scroll and write calls below change are saved here.
		j = app.scr_put_size_y;
		v2_save_ofs_x[0] = app.v2_scr_ofs_x[0];
		v2_save_ofs_y[0] = app.v2_scr_ofs_y[0];
		v2_save_ofs_x[1] = app.v2_scr_ofs_x[1];
		v2_save_ofs_y[1] = app.v2_scr_ofs_y[1];

		k = app.next_sroll_init;
		l = app.view_x;
		m = app.view_y;
		n = app.scr_now_x;
		o = app.scr_now_y;
		p = app.scr_put_dot_size_x;
		q = app.scr_put_dot_size_y;
		r = app.scr_max_x;
		s = app.scr_max_y;
		t = app.scr_min_x;
		u = app.scr_min_y;
		v = app.add_scr_x;
		w = app.add_scr_y;
		ww = app.add_scr_x_work;
		ww1 = app.add_scr_y_work;
		a = app.scr_x;
		b = app.scr_y;

		/* システムに合わせる */
		app.scr_put_size_x = szx;
		// Sets the view to the mini map size in cells, at 60 pixels per cell.
		app.scr_put_size_y = szy;
		app.scr_put_dot_size_x = szx * 60;
		app.scr_put_dot_size_y = szy * 60;


		/* マップ操作外は加算座標ナシ */
		app.add_scr_x = app.add_scr_y = 0;
		app.add_scr_x_work = app.add_scr_y_work = 0;

		/* プレイヤー位置基準でスクロールの初期値をセットする */
		app.scr_now_x = app.gchr_x[app.v2_scr_chr] - (app.scr_put_dot_size_x / 2);
		// Starts the view centred on the character, then gctrl_scroll_base_pos_get moves it only
		// if the character lies outside the half-cell dead zone.
		app.scr_now_y = app.gchr_y[app.v2_scr_chr] - (app.scr_put_dot_size_y / 2);
		app.scr_x = app.scr_now_x;
		app.scr_y = app.scr_now_y;
		// Setting next_sroll_init to 1 makes gctrl_scr_map_write snap rather than ease. Its saved
		// value is put back later.
		gctrl_scroll_base_pos_get(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr]);
		/* 次回のスクロールは初期化シークエンスを行う */
		app.next_sroll_init = 1;
		/* スクロールの計算 */
		gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], 0, 0, (app.scr_put_size_x * 60), (app.scr_put_size_y * 60), 1);
		/* 計算結果をスクロール座標に入れてやる */
		app.scr_x = app.scr_now_x;
		// Copies the computed target straight into the drawn origin.
		app.scr_y = app.scr_now_y;

		/* マップ描画オペレーション */

		shared_data.sys_2d_ofs_x = x - 1;
		// Shifts 2D drawing to the mini map position, one pixel up and left.
		shared_data.sys_2d_ofs_y = y - 1;

		// put_mode 999 forces the redraw, and the xpos/ypos of 0,0 is the point used for the stop
		// area check.
		gctrl_scr_map_write(app, 0, 0, 999);

		shared_data.sys_2d_ofs_x = 0;
		shared_data.sys_2d_ofs_y = 0;

		SprReqSort(0, shared_data.spr_req_cnt);
		// Sends the mini map's queued sprites with a third argument of 1; gctrl_map_write passes
		// 0.
		SprReqTrans(0, shared_data.spr_req_cnt, 1);

		/* 操作プレイヤーを明示したいので表示 */
		{
			int		k01;
			int		my_ch_x, my_ch_y;
			// fill_tex_no is set to -1 for the marker fill and put back afterwards.
			k01 = shared_data.fill_tex_no;		//バックアップ

			// The marker centre is the middle of the character's cell, scaled by zoom. Example
			// with zoom 4: X 900 against scr_x 600 gives 330 / 4 = 82, and a 15-pixel square is
			// drawn around it.
			my_ch_x = x + (((app.gchr_x[app.v2_scr_chr]) - app.scr_x + 30) / app.mini_map_zoom);
			my_ch_y = y + (((app.gchr_y[app.v2_scr_chr]) - app.scr_y + 30) / app.mini_map_zoom);

			// Bit 2 of sysTim switches every 4 ticks, so the marker blinks between 0xff19e7 and 0.
			if (((app.sysTim >> 0x02) & 0x01) != 0)
			{
				shared_data.fill_tex_no = -1;
				__setColor(app, 0xff19e7);
			}
			else
			{
				__setColor(app, 0);
				shared_data.fill_tex_no = -1;
			}
			_fillRect(my_ch_x - ((60 / app.mini_map_zoom) / 2), my_ch_y - ((60 / app.mini_map_zoom) / 2),
				(60 / app.mini_map_zoom), (60 / app.mini_map_zoom));
			__setColor(app, 0);
			shared_data.fill_tex_no = k01;		//戻す

			//ミニマップにイベント位置表示
			if (app.mapNum == app.scr_hensu[3708])
			{
				int		x01, y01;
				// Event position in cells, read from scr_hensu[3709]/[3710] for the map number in
				// scr_hensu[3708]. It is drawn only when it overlaps the unscaled view.
				x01 = app.scr_hensu[3709] * 60;
				y01 = app.scr_hensu[3710] * 60;

				x01 -= app.scr_x;
				y01 -= app.scr_y;
				if (x01 + 60 / app.mini_map_zoom > 0 &&
					x01 < app.scr_put_dot_size_x &&
					y01 + 60 / app.mini_map_zoom > 0 &&
					y01 < app.scr_put_dot_size_y)
				{
					my_ch_x = x + (x01 / app.mini_map_zoom);
					my_ch_y = y + (y01 / app.mini_map_zoom);
					mini_map_obj_pos_draw(app, my_ch_x, my_ch_y, (60 / app.mini_map_zoom));
				}
			}



		}

		/* 戻す */
		app.next_sroll_init = k;
		// Restores every saved field, including view_x/view_y and both v2 offsets.
		app.view_x = l;
		app.view_y = m;
		app.scr_now_x = n;
		app.scr_now_y = o;
		app.scr_put_dot_size_x = p;
		app.scr_put_dot_size_y = q;
		app.scr_max_x = r;
		app.scr_max_y = s;
		app.scr_min_x = t;
		app.scr_min_y = u;
		app.add_scr_x = v;
		app.add_scr_y = w;
		app.add_scr_x_work = ww;
		app.add_scr_y_work = ww1;
		app.scr_x = a;
		app.scr_y = b;
		app.v2_scr_ofs_x[0] = v2_save_ofs_x[0];
		app.v2_scr_ofs_y[0] = v2_save_ofs_y[0];
		app.v2_scr_ofs_x[1] = v2_save_ofs_x[1];
		app.v2_scr_ofs_y[1] = v2_save_ofs_y[1];

		app.scr_put_size_x = i;
		app.scr_put_size_y = j;

	}

	/// <summary>
	/// Renders the 3D pass, copying the field camera's pose when FieldManager flags it. It then
	/// decides on the mini map, fills the battle divider, draws the floor number, flushes 2D
	/// requests and restarts them for the top objects and the top half.
	/// </summary>
	private void gctrl_v2_ctrl_draw(gameSystem.GameLib app)
	{
		draw3d_start(0, 0, screen_width, screen_height);

		// The camera pose is copied only when CameraGetPosFlg returns true.
		if (Project3D.FieldManager.CameraGetPosFlg())
		{
			gcam.GetComponent<Camera>().transform.position = Project3D.FieldManager.GetCameraPosition();
			gcam.GetComponent<Camera>().transform.rotation = Project3D.FieldManager.GetCameraRotation();
		}

		g3d_req_cnt++;

		draw3d_end(-1);

		/* ミニマップ表示 */
		int		mini_map_on = 0;
		// The mini map counts up only in an allowed game phase with scr_hensu[301] at 0. It also
		// needs free control or one of the listed scr_hensu[3] values, with scr_flg[66] not 2 and
		// auto_eve_chk_set_flg below 2; scr_flg[25] equal to 1 overrides those last conditions.
		if (app.gamPha != 41
			&& ((app.mnuFlg == 0 && app.scr_flg[56] == 0) || app.gamPha != 13)
			&& app.scr_hensu[301] == 0)
		{
			if (((!Scr_lock_chk(app) && app.scr_msg_wait == 0) ||
				(app.scr_hensu[3] == 39) || (app.scr_hensu[3] == 40) ||
				(app.scr_hensu[3] == 26) || (app.scr_hensu[3] == 27))
				&& app.scr_flg[66] != 2	// マップソーサリオート移動中
				&& app.auto_eve_chk_set_flg < 2		/* マップ移動ツール 自動再生中 */
				|| app.scr_flg[25] == 1
				)
			{
				/* マップ描画可能な場合は遅延カウンタを更新 */
				if (app.scr_hensu[299] != 0) {	// ミニマップあり
					// The field in scr_hensu[299] must be nonzero. The map appears on the 8th
					// qualifying frame in a row and stays on while the count sits at 8.
					mini_map_on_cnt++;
					if (mini_map_on_cnt >= 8) {
						mini_map_on_cnt = 8;
						mini_map_on = 1;
					}
				}
			}
			else
			{
				/* 表示しない場合は遅延カウンタをリセット */
				mini_map_on_cnt = 0;
			}
		}
		else
		{
			mini_map_on_cnt = 0;
		}

		/* 描画要求があった場合は遅延を早める */
		if (mini_map_write_flg_cnt > 0 &&
			mini_map_on == 0 && mini_map_write_flg_cnt > 0 && app.mnuFlg == 0)
		{	// ミニマップが反映されてない場合は
			// A pending request with no menu open draws the mini map now, and the request flag is
			// cleared.
			mini_map_on = 2;						// 表示更新を強制する
			mini_map_write_flg = 0;
		}

		/* ミニマップ合成 */
		if (mini_map_on != 0)
		{
			draw_mini_map(app);

			if (mini_map_on == 2)
			{
				mini_map_write_flg = 0;	// 描画要求フラグを落とす
			}
		}

		/* 戦闘場面ぬりつぶし */
		if (app.scr_hensu[290] != 0)
		{
			// During battle, a white bar 2 pixels wide runs down the left edge of view 1, for view
			// 1's height.
			__setColor(app, 0xffffff);
			_fillRect(app.v2_scr_ofs_x[1] - 1, app.v2_scr_ofs_y[1],
				2, app.v2_scr_put_dot_size_y[1]);
		}

		// The floor number is drawn only when map_floor_num_flo is nonzero after
		// map_floor_num_sp_get.
		map_floor_num_sp_get(app);
		if (app.map_floor_num_flo != 0)
		{
			map_floor_num_draw(app);
		}

		/* 2d描画命令確定 */
		req_flush(1);

		/* 上半分の 上部表示オブジェクトから描画命令を再開する */
		g2d_req_init(layer_zoom[cam_layer], -1);
		// The top objects are drawn after g2d_req_init resets the 2D requests, and top_half_draw
		// follows them.
		map_top_obj_draw2(app);


		top_half_draw(app);
	}

	/// <summary>
	/// Loads view idx into the active scroll fields. scr_now comes from v2_scr_x/y and the drawn
	/// origin from v2_old_scr_x/y. Stop limits set with gctrl_v2_scr_stop_set take effect only
	/// here.
	/// </summary>
	void gctrl_v2_scr_push(gameSystem.GameLib app, int idx)
	{
		app.add_scr_x = app.v2_add_scr_x[idx];
		app.add_scr_y = app.v2_add_scr_y[idx];

		// This -1 is replaced two lines later by the saved old origin.
		app.scr_x = app.scr_y = -1;

		app.scr_now_x = app.v2_scr_x[idx];
		app.scr_now_y = app.v2_scr_y[idx];
		app.scr_x = app.v2_old_scr_x[idx];
		app.scr_y = app.v2_old_scr_y[idx];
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
	}

	/// <summary>
	/// Stores the active scroll fields into view idx. Used with gctrl_v2_scr_push on the same idx,
	/// it switches views without losing either one's state.
	/// </summary>
	void gctrl_v2_scr_pop(gameSystem.GameLib app, int idx)
	{
		app.v2_old_scr_x[idx] = app.scr_x;
		app.v2_old_scr_y[idx] = app.scr_y;

		// scr_now is stored in both v2_scr_x/y and v2_scr_now_x/y; push reads only v2_scr_x/y.
		app.v2_scr_x[idx] = app.scr_now_x;
		app.v2_scr_y[idx] = app.scr_now_y;
		app.v2_add_scr_x[idx] = app.add_scr_x;
		app.v2_add_scr_y[idx] = app.add_scr_y;
		app.v2_scr_now_x[idx] = app.scr_now_x;
		app.v2_scr_now_y[idx] = app.scr_now_y;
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

	}

	/// <summary>
	/// Writes the stop limits only to the view arrays, so they apply after the next
	/// gctrl_v2_scr_push for idx.
	/// </summary>
	void gctrl_v2_scr_stop_set(
		gameSystem.GameLib app
		, int idx
		, int min_x
		, int min_y
		, int max_x
		, int max_y
	)
	{
		app.v2_scr_min_x[idx] = min_x;
		app.v2_scr_min_y[idx] = min_y;
		app.v2_scr_max_x[idx] = max_x;
		app.v2_scr_max_y[idx] = max_y;

	}

	void gctrl_v2_scr_data_set(gameSystem.GameLib app, int idx, int chr, int ofs_x, int ofs_y, int put_x, int put_y, int put_dot_x, int put_dot_y)
	{
		// The character and layout are stored only when map_continue_flg is set or bit 0x0800 of
		// scr_hensu[3700] is clear. scr_hensu[291 + idx] records the character.
		if ((app.map_continue_flg != 0) || ((app.scr_hensu[3700] & 0x0800) == 0))
		{
			app.scr_hensu[291 + idx] = (short)chr;
			app.v2_scr_put_size_x[idx] = put_x;
			app.v2_scr_put_size_y[idx] = put_y;
			app.v2_scr_put_dot_size_x[idx] = put_dot_x;
			app.v2_scr_put_dot_size_y[idx] = put_dot_y;
			app.v2_scr_ofs_x[idx] = ofs_x;
			app.v2_scr_ofs_y[idx] = ofs_y;
		}

		// The view's scroll position is always reset to the character's position.
		app.v2_scr_x[idx] = app.gchr_x[chr];
		app.v2_scr_y[idx] = app.gchr_y[chr];
	}

	/// <summary>
	/// Returns 1 only when chr is view 1's character and not view 0's; otherwise 0.
	/// </summary>
	int gctrl_v2_chr_view_idx_get(gameSystem.GameLib app, int chr)
	{
		if ((app.scr_hensu[292] == chr) && (app.scr_hensu[291] != chr))
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Returns the first view, from 0 up to scr_hensu[290] inclusive, whose area overlaps the
	/// character's box, or -1 if none does.
	/// </summary>
	int gctrl_v2_chr_view_idx_area_get(gameSystem.GameLib app, int chr)
	{
		int		i;
		int		cx1;
		int		cy1;
		int		wx1;
		int		wy1;
		cx1 = app.gchr_x[chr];
		cy1 = app.gchr_y[chr];
		wx1 = app.gchr_atr_size_x[chr];
		wy1 = app.gchr_atr_size_y[chr];
		for (i = 0; i <= app.scr_hensu[290]; i++)
		{
			// The view area is taken 60 pixels larger on its left and top. Example: a view at X
			// 600 overlaps a 40-wide character at X 560, because 600 > 540.
			if (((cx1 + wx1) > (app.v2_scr_x[i] - 60)) &&
				(cx1 < (app.v2_scr_x[i] + app.v2_scr_put_dot_size_x[i])) &&
				((cy1 + wy1) > (app.v2_scr_y[i] - 60)) &&
				(cy1 < (app.v2_scr_y[i] + app.v2_scr_put_dot_size_y[i])))
			{
				return i;
			}
		}
		return -1;
	}

}
