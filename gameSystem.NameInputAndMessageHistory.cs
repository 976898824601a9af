/*
 * Turns taps on the field into player movement, runs the character name entry screen, keeps and
 * scrolls the message history, and queues 2D effect requests. A tap is snapped to a 60-pixel cell,
 * and touch_pos_chg_key finds a way there with the breadth-first search of next_map_posi_get. The
 * corners of that way sit in static route state, and each frame the next corner goes to
 * ply_next_pos_set, while ply_next_pos_key_get supplies mjoy. name_input_init must run before
 * name_input_ctrl and name_input_draw, which step selGrp from 0 (typing) to 1 (confirm) to 2
 * (done). msg_rireki_set fills the 50-entry history that rireki_init and rireki_draw page through
 * in 32-pixel lines.
 */
using UnityEngine;
using System;

public partial class gameSystem {
	/// <summary>
	/// Element 0 is -1 while no flick is under way; a touch only counts as a tap when it is.
	/// </summary>
	private int[] flick_start_x = new int[4];
	private int[] flick_start_y = new int[4];
	private int[] flick_time = new int[4];
	/// <summary>
	/// When non-zero, the last touch position is reused as the tap if the current one is already
	/// cleared.
	/// </summary>
	private int flick_end_flg;
	/// <summary>
	/// Drawing and focus pause flags; name_input_init clears all three when the field manager is
	/// on.
	/// </summary>
	public static int draw_pause, draw_pause_camera, focus_pause;
	/// <summary>
	/// Element 0 is the current tap in screen pixels, -1 when there is none.
	/// </summary>
	private int[] touch_pos_x = new int[3];
	private int[] touch_pos_y = new int[3];
	/// <summary>
	/// A cell tapped while the layer is zoomed, held until the zoom is back to 1.0; -1 when none is
	/// pending.
	/// </summary>
	private int zoom_tx = -1, zoom_ty = -1;
	public static int route_key_wait;
	// The tap route: its corner points in pixels, walked in turn, and the last grid point stood on.
	private static int[] route_x = new int[0], route_y = new int[0];
	/// <summary>
	/// route_cnt corners are stored and route_idx is the next one to walk to.
	/// </summary>
	private static int route_cnt, route_idx;
	/// <summary>
	/// Pixel position of the last grid point, -1 when forgotten; next_map_posi_get starts from it
	/// when the player's own point is blocked.
	/// </summary>
	private static int route_old_x = -1, route_old_y = -1;
	/// <summary>
	/// Element 0 other than -1 stops the history's flick inertia in rireki_draw.
	/// </summary>
	private int[] drag_start_y = new int[3];
	// linked effects 5100-5107, the lottery reveal of rarity 0-7 (a tier of gatya_rare_tbl[0], shown from 0 or from 1): (effect, delay) pairs ending at -1; none plays one
	private int[][] anime_link_tbl = new int[][]{
		new int[]{ -1 }, new int[]{ -1 }, new int[]{ -1 }, new int[]{ -1 }, new int[]{ -1 }, new int[]{ -1 }, new int[]{ -1 }, new int[]{ -1 },
	};
	/// <summary>
	/// Per-frame tap movement: picks the tapped cell, classifies it into a hit code col, routes to
	/// it and leaves the direction bits in mjoy and ply_next_pos_key. A key already held (mjoy
	/// non-zero) cancels the tap target and forgets the route. With sys_save[28] equal to 1 the
	/// routeless touch_pos_chg_key2 runs instead.
	/// </summary>
	private void touch_pos_chg_key(GameLib app, ref int mjoy, int spd) {
		int hit;
		int col = -1;
		int set_x = -1, set_y = -1;
		if(app.sys_save[28] == 1) {
			touch_pos_chg_key2(app, ref mjoy, spd);
			return;
		}
		Pnt.Point2D p = new Pnt.Point2D(0, 0);
		// Only a player standing exactly on a 30-pixel grid point updates the remembered grid
		// point.
		if(app.gchr_x[app.plyIdx] % 30 == 0 && app.gchr_y[app.plyIdx] % 30 == 0) {
			GSYS.next_map_posi_set_old(app.gchr_x[app.plyIdx] / 30, app.gchr_y[app.plyIdx] / 30);
		}
		app.ply_next_pos_key = 0;
		if(flick_end_flg != 0) {
			if(touch_pos_x[0] == -1 && last_touch_pos_x[0] != -1) {
				touch_pos_x[0] = last_touch_pos_x[0];
				touch_pos_y[0] = last_touch_pos_y[0];
			}
		}
		// Runs for a fresh tap, or when a tap made while zoomed is waiting and the zoom has
		// returned to 1.0.
		if(layer_zoom[1] == 1.0f && zoom_tx != -1 || (touch_pos_x[0] != -1 && flick_start_x[0] == -1)) {
			// A new tap discards any target held from a zoomed tap.
			if(touch_pos_x[0] != -1 && flick_start_x[0] == -1) {
				zoom_tx = zoom_ty = -1;
			}
			if(zoom_tx != -1) {
				if(layer_zoom[1] == 1.0f) {
					set_x = zoom_tx;
					set_y = zoom_ty;
					zoom_tx = zoom_ty = -1;
					app.ply_next_pos_set_wait = 0;
					GSYS.route_key_wait = 0;
				}
			} else {
				// Screen to map: the offset from the point (480, 320) is divided by the zoom, then
				// the scroll is added and the result snapped down to 60. Example: touch x 600 at
				// zoom 2 gives 120 / 2 + 480 = 540, plus scr_x 100 is 640, snapped to 600.
				float tx = (touch_pos_x[0] - 480.0f);
				float ty = (touch_pos_y[0] - 320.0f);
				tx = tx / layer_zoom[1] + 480.0f;
				ty = ty / layer_zoom[1] + 320.0f;
				set_x = ((int)tx + app.scr_x) / 60 * 60;
				set_y = ((int)ty + app.scr_y) / 60 * 60;
				// While zoomed the cell is only stored; it is routed to on a later frame once
				// layer_zoom[1] is 1.0.
				if(layer_zoom[1] != 1.0f) {
					zoom_tx = set_x;
					zoom_ty = set_y;
				}
			}
			hit = map_hit_get(app, app.plyIdx, set_x / 60, set_y / 60, 0);
			// col: -1 plain or blocked ground, 1000 + index for a warp on walkable ground, a
			// character hit otherwise, and 9999 for blocked ground while KEY_DIR_23 is set outside
			// the submarine case.
			if(app.scr_flg[KEY_DIR_23] == 0 || (app.scr_flg[KEY_DIR_23] == 1 && now_submarine_chk(app) != 0)) {
				col = chr_box_hit_chk(app, app.plyIdx, (short)(set_x / 60 * 60), (short)(set_y / 60 * 60));
				if(col == -1) {
					col = chr_hit_chk(app, app.plyIdx, (short)(set_x / 60 * 60), (short)(set_y / 60 * 60), 0);
					// No character: walkable ground is checked for a warp, blocked ground stays
					// -1.
					if(col < 0) {
						if(hit >= app.atrWlk[1]) {
							col = -1;
						} else {
							int idx;
							idx = gctrl_worp_idx_search(app, app.plyIdx, (short)(set_x / 60 * 60), (short)(set_y / 60 * 60));
							if(idx >= 0) {
								col = 1000 + idx;
							}
						}
					} else if(col == 1) {
						if(hit >= app.atrWlk[1]) {
							col = -1;
						} else {
							col = -1;
						}
					}
				}
			} else {
				if(hit >= app.atrWlk[1]) {
					col = 9999;
				}
			}
			// The nearest grid point is remembered before the search so it can serve as its
			// fallback start.
			GSYS.next_map_old_set(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
			// While ply_next_pos_set_wait is above zero no new search is made; 8 is stored after
			// each successful one.
			if(app.ply_next_pos_set_wait <= 0) {
				Pnt.Point2D sp = new Pnt.Point2D(0, 0);
				// sp is the reachable goal; the first corner of its route then replaces it as the
				// immediate target with talk code -2.
				sp = GSYS.next_map_posi_get(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], set_x, set_y, col);
				if(sp.x != -1 && sp.y != -1 && app.ply_next_pos_wait == 0) {
					// Negative coordinates are flipped back and the on-screen target marker is
					// hidden.
					if(sp.x < 0) {	// お宝ポイント
						sp.x *= -1;
						sp.y *= -1;
						ply_next_pos_set(app, sp.x, sp.y, col);
						app.ply_next_pos_disp_x = -1;
						app.ply_next_pos_disp_y = -1;
					} else {
						ply_next_pos_set(app, sp.x, sp.y, col);
					}
					set_x = sp.x;
					set_y = sp.y;
					p = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
					if(p.x != -1) {
						ply_next_pos_set(app, p.x, p.y, -2);
					}
					app.ply_next_pos_wait = 0;
					app.ply_next_pos_set_wait = 8;
				} else {
					// No way found: the tap and the remembered last tap are both dropped so they
					// are not retried.
					touch_pos_x[0] = touch_pos_y[0] = last_touch_pos_x[0] = last_touch_pos_y[0] = -1;
				}
			}
			// While ply_next_pos_wait is set the route is dropped and the tap discarded.
			if(app.ply_next_pos_wait != 0) {
				GSYS.route_ctrl_init(0);
				touch_pos_x[0] = -1;
				touch_pos_y[0] = -1;
			}
		}
		// With no target while on a grid point, or with the target reached, the next corner is
		// taken from the route.
		if((app.ply_next_pos_x == -1 || app.ply_next_pos_y == -1) && (app.gchr_x[app.plyIdx] % 30 == 0 && app.gchr_y[app.plyIdx] % 30 == 0) || (app.ply_next_pos_x == app.gchr_x[app.plyIdx] && app.ply_next_pos_y == app.gchr_y[app.plyIdx])) {
			p = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
			if(p.x != -1) {	// 制御マスの場合は移動先が移すようにする
				// A corner equal to the player's current grid point is not set again.
				if(p.x != app.gchr_x[app.plyIdx] / 30 * 30 || p.y != app.gchr_y[app.plyIdx] / 30 * 30) {
					ply_next_pos_set(app, p.x, p.y, -2);
				}
			} else {
				// Route finished: p is (-1, -1) here and is passed on with code -3.
				ply_next_pos_set(app, p.x, p.y, -3);	// お宝ポイント無効
			}
		}
		if(mjoy == 0 && app.ply_next_pos_wait == 0) {	// ｷｰ操作による移動が行われていない場合に設定
			mjoy = ply_next_pos_key_get(app);
		} else {
			// A key press overrides the tap: the target is cleared and the route and last grid
			// point are forgotten.
			if(app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1) {
				ply_next_pos_init(app);
				GSYS.route_ctrl_init(1);
			}
		}
		// No target left means no marker and no pending talk; otherwise the produced direction
		// bits are published.
		if(app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1) {
			app.ply_next_pos_disp_x = -1;
			app.ply_next_pos_disp_y = -1;
			app.ply_next_talk_id = -1;
		} else {
			app.ply_next_pos_key = mjoy;
		}
	}
	// Whether the player's 60-pixel square fits one 30-pixel step (dx, dy) from grid point (x, y), by the
	// quarter-tile test of land_hit_chk4: 0 blocked.
	public static int easy_map_chk(int x, int y, int dx, int dy) {
		GameLib app = Glb.Wk.game_system.gameLibWork;
		// The square is tested at its new top-left corner; any negative coordinate counts as
		// blocked.
		x += dx * 30;
		y += dy * 30;
		if(x < 0 || y < 0) {
			return 0;
		}
		return Glb.Wk.game_system.land_hit_chk4(app, app.plyIdx, x, y);
	}
	// Mode 0 drops the route; 1 also forgets the last grid point (new map, menu, event).
	public static void route_ctrl_init(int mode) {
		// Both modes reset the route so next_map_posi_ctrl returns -1 until a new search.
		route_cnt = route_idx = 0;
		if(mode != 0) {
			route_old_x = route_old_y = -1;
		}
	}
	// The last grid point stood on, given in 30-pixel cells or as the pixel position nearest it.
	public static void next_map_posi_set_old(int cx, int cy) {
		route_old_x = cx * 30;
		route_old_y = cy * 30;
	}
	public static void next_map_old_set(int x, int y) {
		// Adding 15 before dividing rounds to the nearest grid point: x 44 gives 59 / 30 = 1,
		// pixel 30; x 45 gives 2, pixel 60.
		route_old_x = (x + 15) / 30 * 30;
		route_old_y = (y + 15) / 30 * 30;
	}
	/// <summary>
	/// Finds the way from (x, y) to the tapped cell (tx, ty) by a breadth-first search over the 30-pixel
	/// grid points where the player's square fits (easy_map_chk). It starts at the grid point nearest
	/// (x, y), or at the last one stood on when that one is blocked; when the target cannot be reached
	/// the reached point nearest to it is the goal. The corners of the way are kept for
	/// next_map_posi_ctrl and the goal is returned; -1 when no step can be made. col (the tap's hit
	/// code) does not change the way.
	/// </summary>
	public static Pnt.Point2D next_map_posi_get(int x, int y, int tx, int ty, int col) {
		GameLib app = Glb.Wk.game_system.gameLibWork;
		// Grid points are 30 pixels apart and a 60-pixel square starting at point k fits the map
		// while k is at most 2 * map_size_x - 2, which gives 2 * map_size_x - 1 points per row.
		int w = app.map_size_x * 2 - 1;
		int h = app.map_size_y * 2 - 1;
		int sx = (x + 15) / 30, sy = (y + 15) / 30;
		route_cnt = route_idx = 0;
		// The start is the nearest grid point unless it is off the map or blocked; then the
		// remembered point is tried, and if that fails too there is no way.
		if(x < 0 || y < 0 || sx >= w || sy >= h || easy_map_chk(sx * 30, sy * 30, 0, 0) == 0) {
			sx = route_old_x / 30;
			sy = route_old_y / 30;
			if(route_old_x < 0 || sx >= w || sy >= h || easy_map_chk(route_old_x, route_old_y, 0, 0) == 0) {
				return new Pnt.Point2D(-1, -1);
			}
		}
		int[] dx = { 1, -1, 0, 0 }, dy = { 0, 0, 1, -1 };
		// from marks visited points (-1 unvisited) and holds each point's parent; queue can hold
		// every point since each is queued at most once.
		int[] from = new int[w * h];
		int[] queue = new int[w * h];
		for(int i = 0; i < from.Length; i++) {
			from[i] = -1;
		}
		// The tapped cell is a multiple of 60, so its grid point has even coordinates.
		int gx = tx / 30, gy = ty / 30;
		int start = sy * w + sx, best = start;
		// best tracks the reached point with the smallest Manhattan distance to the goal; on ties
		// the one found first, so the nearer by steps, is kept.
		int best_d = Math.Abs(sx - gx) + Math.Abs(sy - gy);
		int head = 0, tail = 0;
		from[start] = start;
		queue[tail++] = start;
		// The search ends once the goal itself is reached or when nothing more can be reached.
		while(head < tail && best_d > 0) {
			int p = queue[head++];
			for(int k = 0; k < 4; k++) {
				int nx = p % w + dx[k], ny = p / w + dy[k];
				// The step is tested from the current point with easy_map_chk, so both the bounds
				// and the square's fit at the new point must pass.
				if(nx < 0 || ny < 0 || nx >= w || ny >= h || from[ny * w + nx] != -1 || easy_map_chk(p % w * 30, p / w * 30, dx[k], dy[k]) == 0) {
					continue;
				}
				from[ny * w + nx] = p;
				queue[tail++] = ny * w + nx;
				if(Math.Abs(nx - gx) + Math.Abs(ny - gy) < best_d) {
					best = ny * w + nx;
					best_d = Math.Abs(nx - gx) + Math.Abs(ny - gy);
				}
			}
		}
		// Nothing closer than the start was reached, which covers standing on the goal already.
		if(best == start) {
			return new Pnt.Point2D(-1, -1);
		}
		// The way is walked back from the goal; a point is a corner where the direction changes.
		int n = 0;
		// queue is reused to hold the way from goal back to the first step; start itself is not
		// stored.
		for(int p = best; p != start; p = from[p]) {
			queue[n++] = p;
		}
		route_x = new int[n];
		route_y = new int[n];
		// Walked forward from the first step. Index steps are 1 for a horizontal move and w for a
		// vertical one, so a point is kept when the step into it differs from the step out of it.
		// Example: start (0,0), way (1,0), (2,0), (2,1): steps 1, 1, w keep only (2,0) and the
		// goal, giving corners (60,0) and (60,30).
		for(int i = n - 1; i >= 0; i--) {
			int prev = (i == n - 1) ? start : queue[i + 1];
			// The goal, at i 0, is always kept as the last corner.
			if(i == 0 || queue[i] - prev != queue[i - 1] - queue[i]) {
				route_x[route_cnt] = queue[i] % w * 30;
				route_y[route_cnt++] = queue[i] / w * 30;
			}
		}
		return new Pnt.Point2D(best % w * 30, best / w * 30);
	}
	// The next corner of the route for a player at (x, y), passing over those already reached; -1 when the
	// route is done.
	public static Pnt.Point2D next_map_posi_ctrl(int x, int y) {
		// Corners are matched exactly in pixels; a player between grid points does not pass a
		// corner.
		while(route_idx < route_cnt && route_x[route_idx] == x && route_y[route_idx] == y) {
			route_idx++;
		}
		if(route_idx >= route_cnt) {
			// An emptied route is reset so later calls keep returning -1.
			route_cnt = route_idx = 0;
			return new Pnt.Point2D(-1, -1);
		}
		return new Pnt.Point2D(route_x[route_idx], route_y[route_idx]);
	}
	/// <summary>
	/// Sets the target and its on-screen marker to the same point along with the talk id, each
	/// stored as a short.
	/// </summary>
	private void ply_next_pos_set2(GameLib app, int x, int y, int talk_id) {
		app.ply_next_pos_x = (short)x;
		app.ply_next_pos_y = (short)y;
		app.ply_next_pos_disp_x = app.ply_next_pos_x;
		app.ply_next_pos_disp_y = app.ply_next_pos_y;
		app.ply_next_talk_id = (short)talk_id;
	}
	/// <summary>
	/// Shifts the target and its marker by the same offset.
	/// </summary>
	private void ply_next_pos_add(GameLib app, int ofx, int ofy) {
		app.ply_next_pos_x += (short)ofx;
		app.ply_next_pos_y += (short)ofy;
		app.ply_next_pos_disp_x += (short)ofx;
		app.ply_next_pos_disp_y += (short)ofy;
	}
	/// <summary>
	/// Clears the target, marker, previous target, talk id, published key bits and route_move.
	/// </summary>
	private void ply_next_pos_init2(GameLib app) {
		route_move = 0;
		app.ply_next_pos_before_x = -1;
		app.ply_next_pos_before_y = -1;
		app.ply_next_pos_x = -1;
		app.ply_next_pos_y = -1;
		app.ply_next_pos_disp_x = -1;
		app.ply_next_pos_disp_y = -1;
		app.ply_next_talk_id = -1;
		app.ply_next_pos_key = 0;
		app.ply_next_move_not_cnt = 0;
	}
	/// <summary>
	/// Turns the target into direction bits: 128 left, 64 right, 1 up, 8 down. An axis only moves
	/// while at least one step of the player's speed remains; with speed 4 a gap of 3 gives no bit
	/// for that axis.
	/// </summary>
	private int ply_next_pos_key_get2(GameLib app) {
		int mjoy = 0;
		int psp = app.gchr_spd[app.plyIdx];
		if(app.ply_next_pos_x >= 0) {
			int abx = app.ply_next_pos_x - app.gchr_x[app.plyIdx];
			if(abx <= -psp) {	// 左移動
				mjoy |= 128;
			}
			else if(abx >= psp) {	// 右移動
				mjoy |= 64;
			}
		}
		if(app.ply_next_pos_y >= 0) {
			int aby = app.ply_next_pos_y - app.gchr_y[app.plyIdx];
			if(aby <= -psp) {	// 上移動
				mjoy |= 1;
			}
			else if(aby >= psp) {	// 下移動
				mjoy |= 8;
			}
		}
		return mjoy;
	}
	/// <summary>
	/// Routeless tap movement: the tapped cell becomes the target directly, with no zoom conversion
	/// and no path search, and the player heads straight for it on each axis.
	/// </summary>
	private void touch_pos_chg_key2(GameLib app, ref int mjoy, int spd) {
		int hit;
		int col = -1;
		app.ply_next_pos_key = 0;
		if(flick_end_flg != 0) {
			if(touch_pos_x[0] == -1 && last_touch_pos_x[0] != -1) {
				touch_pos_x[0] = last_touch_pos_x[0];
				touch_pos_y[0] = last_touch_pos_y[0];
			}
		}
		if(touch_pos_x[0] != -1 && flick_start_x[0] == -1) {
			// Screen plus scroll, snapped down to the 60-pixel cell.
			int set_x = (touch_pos_x[0] + app.scr_x) / 60 * 60;
			int set_y = (touch_pos_y[0] + app.scr_y) / 60 * 60;
			hit = map_hit_get(app, app.plyIdx, set_x / 60, set_y / 60, 0);
			// Same classification as touch_pos_chg_key, but without the box check and with blocked
			// ground coded 9999 instead of -1.
			if(app.scr_flg[KEY_DIR_23] == 0 || (app.scr_flg[KEY_DIR_23] == 1 && now_submarine_chk(app) != 0)) {
				col = chr_hit_chk(app, app.plyIdx, (short)(set_x / 60 * 60), (short)(set_y / 60 * 60), 0);
				if(col < 0) {
					if(hit >= app.atrWlk[1]) {
						col = 9999;
					} else {
						int idx;
						idx = gctrl_worp_idx_search(app, app.plyIdx, (short)(set_x / 60 * 60), (short)(set_y / 60 * 60));
						if(idx >= 0) {
							col = 1000 + idx;
						}
					}
				} else if(col == 1) {
					if(hit >= app.atrWlk[1]) {
						col = 9999;
					} else {
						col = -1;
					}
				}
			} else {
				if(hit >= app.atrWlk[1]) {
					col = 9999;
				}
			}
			if(app.ply_next_pos_wait == 0) {
				ply_next_pos_set(app, set_x, set_y, col);
			} else {
				touch_pos_x[0] = -1;
				touch_pos_y[0] = -1;
			}
		}
		// Each axis moves while any gap remains and its target is cleared once the gap is zero;
		// when both are cleared the marker goes too.
		if(mjoy == 0) {	// ｷｰ操作による移動が行われていない場合に設定
			if(app.ply_next_pos_x >= 0) {
				int abx = app.ply_next_pos_x - app.gchr_x[app.plyIdx];
				if(abx <= -1) {	// 左移動
					mjoy |= 128;
				}
				else if(abx >= 1) {	// 右移動
					mjoy |= 64;
				} else {
					app.ply_next_pos_x = -1;
				}
			}
			if(app.ply_next_pos_y >= 0) {
				int aby = app.ply_next_pos_y - app.gchr_y[app.plyIdx];
				if(aby <= -1) {	// 上移動
					mjoy |= 1;
				}
				else if(aby >= 1) {	// 下移動
					mjoy |= 8;
				} else {
					app.ply_next_pos_y = -1;
				}
			}
		} else {
			// A held key drops the tap target.
			if(app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1) {
				ply_next_pos_init2(app);
			}
		}
		if(app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1) {
			app.ply_next_pos_disp_x = -1;
			app.ply_next_pos_disp_y = -1;
			app.ply_next_talk_id = -1;
		} else {
			app.ply_next_pos_key = mjoy;
		}
	}
	/// <summary>
	/// A name is accepted when chk_input_string returns something other than null.
	/// </summary>
	public bool CheckString(string str) {
		return chk_input_string(str) != null;
	}
	/// <summary>
	/// Stores the name for character chr and then rebuilds its display string, in that order.
	/// </summary>
	public void SetName(int chr, string name) {
		GameLib app = Glb.Wk.game_system.gameLibWork;
		name_data_set(app, name, chr);
		name_str_set(app, chr);
	}
	public bool CheckString(GameLib app, string str) {
		return chk_input_string(str) != null;
	}
	public void SetName(GameLib app, int chr, string name) {
		name_data_set(app, name, chr);
		name_str_set(app, chr);
	}
	/// <summary>
	/// Character slots do not map in index order. Slot 3 uses bup05, slot 4 uses bup03 and slot 5
	/// uses bup04, each with its own base number, so keep the three values of each call together.
	/// The bust-up goes into image img: 4 for the name input, 79 for the status screens.
	/// </summary>
	private void set_bup_chr(GameLib app, int chr, int img = 4) {
		// Any chr outside 0-5 loads nothing into image img.
		if(chr == 0) {
			image_ptn_set_name_png(app, "set1", img, bup00_ptn, 1670, 0, KEY_ALL_WORK_IDX);
		}
		else if(chr == 1) {
			image_ptn_set_name_png(app, "set1", img, bup01_ptn, 1723, 1, KEY_ALL_WORK_IDX);
		}
		else if(chr == 2) {
			image_ptn_set_name_png(app, "set1", img, bup02_ptn, 1776, 2, KEY_ALL_WORK_IDX);
		}
		else if(chr == 3) {
			image_ptn_set_name_png(app, "set1", img, bup05_ptn, 1935, 5, KEY_ALL_WORK_IDX);
		}
		else if(chr == 4) {
			image_ptn_set_name_png(app, "set1", img, bup03_ptn, 1829, 3, KEY_ALL_WORK_IDX);
		}
		else if(chr == 5) {
			image_ptn_set_name_png(app, "set1", img, bup04_ptn, 1882, 4, KEY_ALL_WORK_IDX);
		}
	}
	/// <summary>
	/// Letterboxes the disp_width by disp_height screen into the camera: the smaller of the two
	/// scale factors is kept in view_scale and the scaled screen is centred. Returns the viewport
	/// as fractions of the camera size. Example with a 1920x1080 camera and a 960x640 screen:
	/// scales 2 and 1.6875, kept 1.6875, size 1620x1080, left margin 150, so Rect(0.078125, 0,
	/// 0.84375, 1).
	/// </summary>
	public Rect GetCameraRect() {
		float sw = (float)camera.pixelWidth / (float)disp_width;
		float sh = (float)camera.pixelHeight / (float)disp_height;
		if(sw < sh) {
			view_scale = sw;
		} else {
			view_scale = sh;
		}

		float orgx, orgy;
		float dispw = (float)(disp_width * view_scale);
		float disph = (float)(disp_height * view_scale);
		orgx = (camera.pixelWidth - dispw) / 2.0f;
		orgy = (camera.pixelHeight - disph) / 2.0f;
		
		return new Rect(orgx / camera.pixelWidth,
						orgy / camera.pixelHeight,
						dispw / camera.pixelWidth,
						disph / camera.pixelHeight);
	}
	/// <summary>
	/// Opens the name entry for chr in state 0 with button 0 selected, pre-filled with the current
	/// name; it must run before name_input_ctrl and name_input_draw.
	/// </summary>
	private void name_input_init(GameLib app, int chr) {
		set_bup_chr(app, chr);
		
		int px = -196;
		int py = -245;
		app.show_chr = (sbyte)chr;
		app.selGrp = 0;
		app.selPos = 0;
		// Leaving the field manager: draw pauses are lifted and the cameras are switched on;
		// exceptions from the input setup are swallowed.
		if(GSYS.FieldManagerOn != 0) {
			GSYS.draw_pause_camera = 0;
			GSYS.draw_pause = 0;
			GSYS.focus_pause = 0;
			if(Glb.Wk.game_system != null) {
				g2d_camera_enable(-2);
				camera.enabled = true;
			}
			try {
				NameInput.ShowFlag = true;
				if(app.gamPha != 39) {
					btl_camera_enable(app, true);
				}
			}
			catch(System.Exception) {}
		}
		GSYS.FieldManagerOn = 0;	// 必ずOFFにしておく
		float enableGame = 0.0f;
		// Passed to NameInput.Init as 1.0 when the screen has a horizontal offset, 0.0 otherwise.
		if(screen_ofx != 0) {
			enableGame = 1.0f;
		}
		NameInput.Init(get_chr_name(app, chr), GetCameraRect(), enableGame, px, py);
	}
	/// <summary>
	/// State machine on selGrp: 0 typing, 1 confirming, 2 finished. The text field only takes input
	/// in state 0, and a game end disables it.
	/// </summary>
	private void name_input_ctrl(GameLib app, int input_mode) {
		if(app.selGrp == 2) {	// 入力終了
			return;
		}
		if(gameLibWork.game_end_flg != 0) {
			NameInput.Enabled = false;
			return;
		}
		NameInput.Enabled = (app.selGrp == 0);
		app.cptDrw |= (1 << 16);
		if(app.selGrp == 0) {
			int push_no = -1;
			// KEY_DIR_7 and KEY_DIR_8 act as direct presses of button 0 and button 1; the select
			// key presses the highlighted one.
			if((app.joyTrg & _KEY_DIR_7) != 0) {
				push_no = 0;
			} else if((app.joyTrg & _KEY_DIR_8) != 0) {
				push_no = 1;
			}
			if((app.joyTrg & _KEY_DIR_SELECT) != 0) {	// Enter
				push_no = app.selPos;
			} else if((app.joyTrg & 9) != 0) {
				snd_req_sub(app, 24, 1);
				int selPos = app.selPos;
				app.selPos = (short)((selPos + 1) % 2);
			}
			// Moving to confirmation requires a valid name; an invalid one is ignored without a
			// sound.
			if(push_no == 0 || (app.joyTrg & _KEY_DIR_SOFT1) != 0) {
				if(CheckString(NameInput.text)) {
					snd_req_sub(app, 25, 1);
					app.selGrp = 1;
					app.selPos = 0;
				}
			}
			else if(push_no == 1) {
				NameInput.OnClick();
			}
		}
		else if(app.selGrp == 1) {
			int push_no = -1;
			if((app.joyTrg & _KEY_DIR_7) != 0) {
				push_no = 0;
			} else if((app.joyTrg & _KEY_DIR_8) != 0) {
				push_no = 1;
			}
			// A direct button press highlights that button first, so the branch below acts on it.
			if(push_no != -1) {
				app.selPos = (short)push_no;
			}
			// SOFT1 is checked first and returns to typing even when another key is pressed in the
			// same frame.
			if((app.joyTrg & _KEY_DIR_SOFT1) != 0) {	// ×ボタン
				snd_req_sub(app, 25, 1);
				app.selPos = 0;
				app.selGrp = 0;
			} else if((app.joyTrg & 9) != 0) {
				snd_req_sub(app, 24, 1);
				int selPos = app.selPos;
				app.selPos = (short)((selPos + 1) % 2);
			} else if((app.joyTrg & _KEY_DIR_SELECT) != 0 || push_no != -1) {
				snd_req_sub(app, 25, 1);
				// Button 0 commits: the name is stored for show_chr, the input is removed and the
				// finish flags are set; button 1 goes back to typing.
				if(app.selPos == 0) {
					app.selGrp = 2;
					SetName((int)app.show_chr, NameInput.text);
					NameInput.Delete();
					app.name_input_end_chk = 1;
					app.scr_hensu[276] = 1;
					app.scr_hensu[277] = 0;
					app.not_flip_cnt = 1;
					shared_data.key_spr_not_draw = 0;
					app.sftKeyChg = 0;
				} else {
					app.selGrp = 0;
				}
			}
		}
	}
	/// <summary>
	/// Draws the bust-up and the window for state 0 or 1; nothing is drawn in state 2.
	/// </summary>
	private void name_input_draw(GameLib app, int input_mode) {
		// One offset per character slot 0-5, all zero, indexed by show_chr.
		int[] bup_ofs = {
			0, 0, 0,
			0, 0, 0
		};
		if(app.selGrp == 2) {	// 入力終了
			return;
		}
		req_flush(1);
		g2d_req_init(layer_zoom[cam_layer], -1);
		menu_bup_draw(app, 368 + (int)bup_ofs[(int)app.show_chr], -296, app.show_chr, 0, 0, 100);
		if(app.selGrp == 0) {
			window_draw(app, 16, 188, 530, 262, 1, 11, 100);
			window_draw(app, 16, 188, 530, 262, 4, 11, 100);
			__setColor(app, 0x00FF00);
			setFont(0, 18);
			drawString_sub(app, "＊最大５文字まで入力できます。", 281, 384, 9);
			drawString_sub(app, "(絵文字や一部の漢字は使用できない場合があります。)", 281, 410, 9);
			setFont(0, 32);
			__setColor(app, 0xFFFFFF);
			// A valid name shows the prompt and the normal confirm button; an invalid one shows an
			// error line and draws the button with 50 instead of 100.
			if(CheckString(NameInput.text)) {
				__setColor(app, 0xFFFFFF);
				setShadowColor(app, 0);
				drawString_sub(app, "名前を入力してください", 281, 208, 9);
				// The highlight frame and the yellow label only appear when sys_save[31] is
				// non-zero.
				if(app.sys_save[31] != 0 && app.selPos == 1) {
					window_draw(app, 154, 240, 257, 76, 16, 0, 100);
				}
				draw_button(app, 128, 316, 302, 56, 16, 21, app.selPos == 0, 100);
				__setColor(app, 0x2C2113);
				if(app.sys_save[31] != 0 && app.selPos == 0) {
					__setColor(app, 0xFFFF00);
				}
				drawString_sub(app, "決定", 279, 330, 9);
				__setColor(app, 0xFFFFFF);
			} else {
				__setColor(app, 0xFFFFFF);
				setShadowColor(app, 0);
				drawString_sub(app, "使用できない文字が含まれています", 281, 208, 9);
				if(app.sys_save[31] != 0 && app.selPos == 1) {
					window_draw(app, 154, 240, 257, 76, 16, 0, 100);
				}
				draw_button(app, 128, 316, 302, 56, 16, 21, app.selPos == 0, 50);
				__setColor(app, 0x2C2113);
				drawString_sub(app, "決定", 279, 330, 9);
				__setColor(app, 0xFFFFFF);
			}
		}
		if(app.selGrp == 1) {
			window_draw(app, 16, 188, 530, 262, 1, 11, 100);
			window_draw(app, 16, 188, 530, 262, 4, 11, 100);
			__setColor(app, 0xFFFFFF);
			drawString_sub(app, NameInput.text, 281, 220, 1);
			drawString_sub(app, "この名前で決定しますか？", 281, 270, 9);
			setFont(0, 24);
			draw_button(app, 154, 312, 248, KEY_SENSOR_INIT, 16, 21, app.selPos == 0, 100);
			__setColor(app, 0x2C2113);
			if(app.sys_save[31] != 0 && app.selPos == 0) {
				__setColor(app, 0xFFFF00);
			}
			drawString_sub(app, "決定する", 278, 326, 9);
			__setColor(app, 0xFFFFFF);
			draw_button(app, 154, 376, 248, KEY_SENSOR_INIT, 16, 22, app.selPos == 1, 100);
			__setColor(app, 0x2C2113);
			if(app.sys_save[31] != 0 && app.selPos == 1) {
				__setColor(app, 0xFFFF00);
			}
			drawString_sub(app, "キャンセル", 278, 389, 9);
			__setColor(app, 0xFFFFFF);
		}
	}
	/// <summary>
	/// Empties all 50 history slots and the kept speaker name, and marks the history unused.
	/// </summary>
	private void msg_rireki_init(GameLib app) {
		int i;
		for(i = 0; i < 50; i++) {
			app.scr_keep_msg[i] = string.Empty;
			app.scr_keep_name_idx[i] = -1;
		}
		app.keep_scr_name = string.Empty;
		app.scr_keep_msg_idx = 0;
		app.keep_scr_name_idx = -1;
		app.rireki_enable = 0;
	}
	private void msg_rireki_set(GameLib app) {
		int i, j;
		int disp_cnt = 0;
		app.rireki_enable = 1;
		for(i = 0; i < 11; i++) {
			if(app.save_now_scr_msg[i] != string.Empty && app.save_now_scr_msg[i] != " ") {
				if(app.scr_keep_msg_idx == 50) {
					for(j = 1; j < 50; j++) {
						app.scr_keep_msg[j - 1] = app.scr_keep_msg[j];
						app.scr_keep_name_idx[j - 1] = app.scr_keep_name_idx[j];
					}
					app.scr_keep_msg_idx--;
				}
				app.scr_keep_msg[(int)app.scr_keep_msg_idx] = app.save_now_scr_msg[i];
				app.scr_keep_name_idx[(int)app.scr_keep_msg_idx] = -1;
				if(i == 0) {
					app.scr_keep_name_idx[(int)app.scr_keep_msg_idx] = 1;
					app.keep_scr_name = app.save_now_scr_msg[i];
					app.keep_scr_name_idx = app.name_win_cod;
				}
				app.save_now_scr_msg[i] = string.Empty;
				app.scr_keep_msg_idx++;
			}
			app.now_scr_msg[i] = string.Empty;
			app.key_zero_cnt_time = 0;
		}
	}
	/// <summary>
	/// Opens the history scrolled to its end: the offset is in pixels at 32 per line with 17 lines
	/// shown, so 30 entries start at (30 - 17) * 32 = 416; fewer than 17 start at 0.
	/// </summary>
	private void rireki_init(GameLib app) {
		app.itemIdx = 0;
		app.itemIdxSta = (app.scr_keep_msg_idx - 17) * 32;
		if(app.itemIdxSta < 0) {
			app.itemIdxSta = 0;
		}
		app.sftKeyChg2 = 0;
		app.sftKeyChg = 0;
		app.rireki_disp_flg = 1;
		app.genCnt = 0;
		// genFlg 10 starts the fade-in counted down in rireki_draw.
		app.genFlg = 10;
		app.menu_title = "履歴";
	}
	/// <summary>
	/// Draws and drives the history. After a 10-frame fade it shows 17 or 18 lines from the pixel
	/// offset itemIdxSta plus drag offset itemIdx, then handles close, analog bar, drag, flick
	/// inertia and key paging.
	/// </summary>
	private void rireki_draw(GameLib app) {
		int j;
		int i, disp_max, itemIdx_work;
		int bar_x = 92;
		int bar_y = 382;
		
		app.not_key_zero_cnt_time = 3;
		app.key_zero_cnt_time = 0;
		app.scr_msg_draw_cnt_old = app.scr_msg_draw_cnt = 0;
		shared_data.sys_window_flg = (short)(shared_data.sys_window_flg & ~(1 << 0));
		shared_data.sys_window_flg |= (1 << 5);

		if(app.genFlg > 0) {
			app.genFlg--;
			// The fade darkens in steps of 8 up to the 80 used once it ends.
			fillRectGradationRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, (10 - app.genFlg) * 8, (10 - app.genFlg) * 8, 0);
			if(app.genFlg == 0) {
				double_touch_init(false);
			}
		} else {
			fillRectGradationRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 80, 80, 0);	// 枠用背景
			itemIdx_work = app.itemIdxSta + app.itemIdx;
			// i is the first entry shown and j the pixel part of the offset; a part-scrolled view
			// needs one extra line at the bottom.
			i = itemIdx_work / 32;
			j = itemIdx_work % 32;
			disp_max = 17;
			if(j != 0) {
				disp_max++;
			}
			setClipPush();
			setClip(120, 60, 800, 552);
			for(int y = 0; y < disp_max; y++) {
				int cnt_disp = y + i;
				if(y >= app.scr_keep_msg_idx) {
					break;
				}
				__setColor(app, 0xFFFFFF);
				if(app.scr_keep_name_idx[cnt_disp] != -1) {
					__setColor(app, 0xFFFF00);
				}
				setFont(0, 20);
				_drawString(app.scr_keep_msg[cnt_disp], 124, 60 + (y * 32) - j);
			}
			setClipPop();
			// The scroll bar and drag area are only set up once the history fills the 17 visible
			// lines.
			if(app.scr_keep_msg_idx >= 17) {
				draw_item_bar_analog(app, 600, bar_x, bar_y, app.scr_keep_msg_idx * 32, 544, app.itemIdxSta + app.itemIdx);
				drag_area_set(0, -screen_ofx, -screen_ofy, 640 + screen_ofx, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
			}
			app.sftKeyChg = 3;
			if((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
				snd_req_sub(app, 25, 1);
				app.rireki_disp_flg = 0;
				// When Scr_lock_chk holds on closing, sftKeyChg2 is set to 41.
				if(Scr_lock_chk(app)){
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 41;
				}
			} else if((app.joy & _KEY_DIR_ANA_ALL3) != 0) {
				int bar_pos = get_analog_item_bar_cur_pos(app, bar_x + 12, bar_y - 65, 0, 2);
				// The bar position is scaled to 0-65535 and then to 0..(entries - 17) * 32.
				// Example with 30 entries: a bar at the bottom, 317, gives 65535 and an offset of
				// 416.
				i = bar_pos * 65535 / (bar_y - 65);
				app.itemIdxSta = (app.scr_keep_msg_idx - 17) * 32 * i / 65535;
				if(app.itemIdxSta < 0) {
					app.itemIdxSta = 0;
				}
			} else {
				int touch_type;
				int push_menu, push_tap_id, move_flg, move_id, move_dir;
				touch_type = drag_ctrl(0, out push_menu, out move_flg, out move_dir, out push_tap_id, out move_id, true, 7, 6);
				if(move_flg != 0 || app.genCnt != 0) {
					if(app.genCnt != 0) {
						if(drag_start_y[0] != -1) {
							app.genCnt = 0;
						} else {
							// Inertia speed is fixed-point with 65535 per pixel: each frame it
							// moves the offset, keeps 85 percent, and stops once it is within 5
							// pixels either way. A new touch also stops it. Example: 20 pixels
							// becomes 17, then 14, and so on.
							app.itemIdxSta += (app.genCnt * -1) / 65535;
							app.genCnt = (app.genCnt * 85) / 100;
							if(app.genCnt / 65535 <= 5 && app.genCnt / 65535 >= -5) {
								app.genCnt = 0;
							}
						}
						// The offset is clamped between 0 and the last page, (entries * 32) - 544,
						// where 544 is 17 lines of 32.
						if(app.itemIdxSta + app.itemIdx < 0) {
							app.itemIdxSta = 0;
							app.itemIdx = 0;
							app.genCnt = 0;
							drag_ctrl_start_pos_set(0, 0, 0);
						} else if (app.itemIdxSta + app.itemIdx + 544 > app.scr_keep_msg_idx * 32){
							app.itemIdxSta = app.scr_keep_msg_idx * 32 - 544;
							app.itemIdx = 0;
							app.genCnt = 0;
							drag_ctrl_start_pos_set(0, 0, 0);
						}
					} else {
						move_flg *= -1;
						app.itemIdx = (short)move_flg;
						// touch_type 0 folds the drag offset into the base offset and clamps; 1
						// only clamps while dragging; 6-9 and 14-17 start inertia of 20, 30, 40 or
						// 50 pixels per frame in opposite directions.
						if(touch_type == 0) {
							app.itemIdxSta += app.itemIdx;
							app.itemIdx = 0;
							if(app.itemIdxSta < 0) {
								app.itemIdxSta = 0;
							} else if (app.itemIdxSta + 544 > app.scr_keep_msg_idx * 32){
								app.itemIdxSta = app.scr_keep_msg_idx * 32 - 544;
							}
						} else if(touch_type == 1) {
							if(app.itemIdxSta + app.itemIdx < 0) {
								app.itemIdxSta = 0;
								app.itemIdx = 0;
								drag_ctrl_start_pos_set(0, 0, 0);
							} else if (app.itemIdxSta + app.itemIdx + 544 > app.scr_keep_msg_idx * 32){
								app.itemIdxSta = app.scr_keep_msg_idx * 32 - 544;
								app.itemIdx = 0;
								drag_ctrl_start_pos_set(0, 0, 0);
							}
						} else if(touch_type >= 6 && touch_type <= 9) {
							app.genCnt = -(20 + (touch_type - 6) * 10) * 65535;
							app.itemIdxSta += app.itemIdx;
							app.itemIdx = 0;
						} else if(touch_type >= 14 && touch_type <= 17) {
							app.genCnt = (20 + (touch_type - 14) * 10) * 65535;
							app.itemIdxSta += app.itemIdx;
							app.itemIdx = 0;
						}
					}
				} else {
					// Key paging moves one line per press; up at the top jumps to the last page
					// and down at the last page jumps to the top.
					if(app.scr_keep_msg_idx > 17) {
						if((app.joyCnt & 1) != 0) {
							if(app.itemIdxSta > 0) {
								app.itemIdxSta -= 32;
								if(app.itemIdxSta < 0) {
									app.itemIdxSta = 0;
								}
							} else {
								app.itemIdxSta = (app.scr_keep_msg_idx - 17) * 32;
								if(app.itemIdxSta < 0) {
									app.itemIdxSta = 0;
								}
							}
							app.itemIdx = 0;
						} else if((app.joyCnt & 8) != 0) {
							if(app.itemIdxSta + 544 == app.scr_keep_msg_idx * 32) {
								app.itemIdxSta = 0;
							} else {
								app.itemIdxSta += 32;
								if(app.itemIdxSta + 544 > app.scr_keep_msg_idx * 32) {
									app.itemIdxSta = app.scr_keep_msg_idx * 32 - 544;
								}
							}
							app.itemIdx = 0;
						}
					}
				}
			}
		}
		cock_waku_draw(app, 0);
	}
	/// <summary>
	/// Returns 11 in both branches.
	/// </summary>
	private int gacha_renzoku_max_get(GameLib app) {
		int max = 11;
		if(app.kakin_gatya_flg == 1) {
			max = 11;
		}
		return max;
	}
	private void kakin_sel_ctrl_init(GameLib app, int sel) {
		int max = 5;
		// sel_ctrl_init receives 4 as its max.
		max = 4;
		sel_ctrl_init(app, 0, sel, max);
	}
	public void DrawInit2D(GameLib app) {
		draw_2d_req_init(app);
	}
	public void Draw2D(GameLib app, int efe_no, int x, int y, int wait = 0) {
		draw_2d_req(app, efe_no, x, y, wait);
	}
	/// <summary>
	/// Queues a 2D effect with its position and delay in the first free one of 10 slots, a slot
	/// being free when its effect is -1. With all slots taken the request is dropped. Numbers 5100
	/// and up pick a row of anime_link_tbl and queue each (effect, delay) pair of that row, storing
	/// negative effects as positive; every row holds only the -1 end mark, so nothing is queued for
	/// them.
	/// </summary>
	private void draw_2d_req(GameLib app, int efe_no, int x, int y, int wait = 0) {
		int i;
		if(efe_no >= 5100) {
			int n;
			int cnt;
			n = efe_no - 5100;
			cnt = 0;
			while(anime_link_tbl[n][cnt * 2] != -1) {
				efe_no = anime_link_tbl[n][cnt * 2];
				if(efe_no < 0) {
					efe_no *= -1;
				}
				for(i = 0; i < 10; i++) {
					if(app.draw_2d_req_efe_tbl[i][0] == -1) {
						app.draw_2d_req_efe_tbl[i][0] = efe_no;
						app.draw_2d_req_efe_tbl[i][1] = x;
						app.draw_2d_req_efe_tbl[i][2] = y;
						app.draw_2d_req_efe_tbl[i][3] = anime_link_tbl[n][1 + cnt * 2];
						req_efe_idx++;
						break;
					}
				}
				cnt++;
			}
		} else {
			for(i = 0; i < 10; i++) {
				if(app.draw_2d_req_efe_tbl[i][0] == -1) {
					app.draw_2d_req_efe_tbl[i][0] = efe_no;
					app.draw_2d_req_efe_tbl[i][1] = x;
					app.draw_2d_req_efe_tbl[i][2] = y;
					app.draw_2d_req_efe_tbl[i][3] = wait;
					break;
				}
			}
		}
	}
}
