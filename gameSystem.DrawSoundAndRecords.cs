/*
 * Thin drawing, sound, random-number and save-record helpers used by the rest of gameSystem. Most
 * drawing wrappers share one coordinate step. When draw_pos_bai_flg is set, positions are doubled
 * (and, for rectangles, sizes too), then shared_data.sys_2d_ofs_x/y is added before the
 * lower-level draw call; draw_cut_bai_flg doubles texture cut rectangles. Sound requests check
 * sys_save switches before reaching Slb.SndDrv. The random helpers advance four-word generator
 * states held in GameLib, and the record helpers move sbyte buffers to and from files under
 * mem_path, trying up to FILE_RETRY_NUM times.
 */
using System;
using System.Linq;
using System.IO;

using UnityEngine;
public partial class gameSystem
{
	/// <summary>
	/// Size last passed to set_font_type2 by setFont; it is the base for relative sizes and for the
	/// 999 "keep" request.
	/// </summary>
	private int old_font_size;
	/// <summary>
	/// Prefix put directly in front of every record file name, so it must end with a path separator
	/// if it names a folder.
	/// </summary>
	private string mem_path;
	/// <summary>
	/// When draw_pos_bai_flg is nonzero, screen positions are doubled; when draw_cut_bai_flg is
	/// nonzero, texture cut rectangles, sizes and centres are doubled.
	/// </summary>
	private int draw_pos_bai_flg, draw_cut_bai_flg;

	// soft key labels, KEY_DIR_28 of them; "" is label 0 (no label); 3 is the back key that the menus
	// and shops ask for (key_ctrl turns "戻る" into menu_return)
	private static string[] sftKeyTbl = new[] { "", "キー1", "キー2", "戻る" }.Concat(Enumerable.Range(4, 38).Select(i => "キー" + i)).ToArray();
	// the same labels for the English build
	private static string[] e_sftKeyTbl = new[] { "", "Key1", "Key2", "BACK" }.Concat(Enumerable.Range(4, 38).Select(i => "Key" + i)).ToArray();

	// sin 0..90 degrees in 16.16 fixed point (callers divide by 65536)
	private int[] sin90_tbl = new int[]{
		0, 1144, 2287, 3430, 4572, 5712, 6850, 7987, 9121, 10252,
		11380, 12505, 13626, 14742, 15855, 16962, 18064, 19161, 20252, 21336,
		22415, 23486, 24550, 25607, 26656, 27697, 28729, 29753, 30767, 31772,
		32768, 33754, 34729, 35693, 36647, 37590, 38521, 39441, 40348, 41243,
		42126, 42995, 43852, 44695, 45525, 46341, 47143, 47930, 48703, 49461,
		50203, 50931, 51643, 52339, 53020, 53684, 54332, 54963, 55578, 56175,
		56756, 57319, 57865, 58393, 58903, 59396, 59870, 60326, 60764, 61183,
		61584, 61966, 62328, 62672, 62997, 63303, 63589, 63856, 64104, 64332,
		64540, 64729, 64898, 65048, 65177, 65287, 65376, 65446, 65496, 65526,
		65536,
	};

	/// <summary>
	/// Passes straight through: unlike _fillRect, there is no full-screen widening, doubling or 2D
	/// offset here.
	/// </summary>
	private void fillRect(int x1, int y1, int sx, int dankai_sz)
	{
		__fillRect(x1, y1, sx, dankai_sz);
	}

	/// <summary>
	/// Uses cos(a) = sin(90 - a); e.g. cos_get(30) becomes sin_get(60) = 56756. An angle above 90
	/// goes negative and is wrapped by adding 360.
	/// </summary>
	private int cos_get(int ang)
	{
		ang = 90 - ang;
		if (ang < 0)
		{
			ang += 360;
		}
		return (sin_get(ang));
	}

	/// <summary>
	/// Returns sin of a whole-degree angle scaled by 65536, folding it into 0..90 for the table. A
	/// single wrap covers -360..719.
	/// </summary>
	private int sin_get(int ang)
	{
		int sig;

		sig = 1;
		if (ang < 0)
		{
			ang += 360;
		}
		else if (ang >= 360)
		{
			ang -= 360;
		}

		// Angles in 181..359 use sin(a) = -sin(a - 180); e.g. 200 becomes -sin90_tbl[20] = -22415.
		if (ang > 180)
		{
			ang -= 180;
			sig = -1;
		}

		if (ang <= 90)
		{
			sig *= sin90_tbl[ang];
		}
		else if (ang <= 180)
		{
			sig *= sin90_tbl[180 - ang];
		}
		return (sig);
	}

	private void _fillRect(int x, int y, int sx, int sy)
	{
		// A rectangle of exactly 960x640 at the origin counts as "whole screen". On each axis with
		// a nonzero screen offset, it is widened to the real screen size starting at -offset, so
		// bars outside the 960x640 area are covered too.
		if (x == 0 && y == 0 && sx == 960 && sy == 640)
		{
			if (screen_ofx != 0)
			{
				x = -screen_ofx;
				sx = screen_width;
			}
			if (screen_ofy != 0)
			{
				y = -screen_ofy;
				sy = screen_height;
			}
		}
		// Widening happens before doubling and offsetting, so the widened rectangle is doubled as
		// well.
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
			sx *= 2;
			sy *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;

		__fillRect(x, y, sx, sy);
	}

	private void _drawLine(int sx, int sy, int ex, int ey)
	{
		drawLine(sx, sy, ex, ey);
	}

	/// <summary>
	/// Reads a whole file through sysFile.fread_buff and copies at most data_size bytes into data
	/// from sta_idx. It returns the count copied, or -1 when the read gives zero bytes. For
	/// example, a 100-byte file with data_size 256 copies 100.
	/// </summary>
	private int file_read(string fname, sbyte[] data, int sta_idx, int data_size, int res_mode = 0)
	{
		int size;
		byte[] work = sysFile.fread_buff(fname, out size, japan, res_mode);
		if (size == 0)
		{
			return (-1);
		}
		if (data_size > size)
		{
			data_size = size;
		}

		// Buffer.BlockCopy counts bytes, so the sbyte destination takes the raw byte values
		// unchanged.
		System.Buffer.BlockCopy(work, 0, data, sta_idx, data_size);
		work = null;

		return (data_size);
	}

	/// <summary>
	/// Same steps as drawStringCenter, but it always returns 0.
	/// </summary>
	private int _drawStringWidthCenter(string str, int x, int y)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		_drawStringCenter(str, x, y);

		return 0;
	}

	private void _drawStringWidth(string str, int x, int y)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawString(str, x, y);
	}

	/// <summary>
	/// Draws a cut of texture tex_idx at unit scale with a white tint. With mode 0, no 2D offset is
	/// added at all; any other mode adds both sys_2d_ofs and offwidth/offheight. A tex_idx of -1
	/// draws nothing.
	/// </summary>
	private void drawAtPointMapBuff_Write(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int mode)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		if (draw_cut_bai_flg != 0)
		{
			wx *= 2;
			wy *= 2;
			szx *= 2;
			szy *= 2;
		}

		if (mode != 0)
		{
			x += shared_data.sys_2d_ofs_x + shared_data.offwidth;
			y += shared_data.sys_2d_ofs_y + shared_data.offheight;
		}
		if (tex_idx != -1)
		{
			Color col = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			drawImage(tex_idx, x, y, wx, wy, szx, szy, 1.0f, 1.0f, 0.0f, 0, 0, col, col, col, col, 0, 0);
		}
	}

	/// <summary>
	/// Like drawAtPointMapBuff_Write, but the cut of szx by szy is stretched to dsx by dsy.
	/// </summary>
	private void drawAtPointMapBuff_WriteScale(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int dsx, int dsy, int mode)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		if (draw_cut_bai_flg != 0)
		{
			wx *= 2;
			wy *= 2;
			szx *= 2;
			szy *= 2;
		}

		if (mode != 0)
		{
			x += shared_data.sys_2d_ofs_x + shared_data.offwidth;
			y += shared_data.sys_2d_ofs_y + shared_data.offheight;
		}
		if (tex_idx != -1)
		{
			Color col;
			float zx = 1.0f, zy = 1.0f;
			// The zoom is taken after any cut doubling, so with draw_cut_bai_flg set, szx 32
			// becomes 64 and a dsx of 64 gives zoom 1.0 rather than 2.0.
			if (szx != dsx || szy != dsy)
			{
				zx = (float)dsx / (float)(szx);
				zy = (float)dsy / (float)(szy);
			}
			col = new Color(1, 1, 1, 1);
			drawImage(tex_idx, x, y, wx, wy, szx, szy, zx, zy, 0.0f, 0, 0, col, col, col, col, 0, 0);
		}
	}

	private void drawRoundRect(int x, int y, int sx, int sy, int aw, int ah)
	{
		drawRoundRectPoly(sx, sy, aw, ah, x, y, 0, shared_data.now_col, 1);
	}

	private void fillRoundRect(int x, int y, int sx, int sy, int aw, int ah)
	{
		fillRoundRectPoly(sx, sy, aw, ah, x, y, 0, shared_data.now_col, 1);
	}

	/// <summary>
	/// Flag 1 draws with the high bit set in the packed value's top byte, using normal blending.
	/// Flag 2 sets the whole top byte and switches alpha_mode to 1 for this call only, so
	/// fillRectRGB blends additively. Any other flag draws nothing.
	/// </summary>
	private void fillRectPolyAng(int x, int y, int z, int wh, int ht, int color, int flg, int ang)
	{
		if (flg == 1)
		{
			// Rebuilds the colour from its three low bytes (the third taken by a KEY_DIR_2 shift)
			// and replaces the top byte, which fillRectRGB reads as alpha.
			fillRectRGB(x, y, wh, ht, color & 0xFF | ((color >> 8) & 0xFF) << 8 | ((color >> KEY_DIR_2) & 0xFF) << KEY_DIR_2 | unchecked((int)0x80000000), 0, 1);
		}
		else if (flg == 2)
		{
			shared_data.alpha_mode = 1;
			fillRectRGB(x, y, wh, ht, color & 0xFF | ((color >> 8) & 0xFF) << 8 | ((color >> KEY_DIR_2) & 0xFF) << KEY_DIR_2 | unchecked((int)0xFF000000), 0, 1);
			shared_data.alpha_mode = 0;
		}
	}

	/// <summary>
	/// Fills an axis-aligned rectangle in col[0] only, with the same blend_mode 1 and 2 handling as
	/// fillRectPolyAng; other modes draw nothing.
	/// </summary>
	private void drawPoly_col(int x, int y, int szx, int szy, int deg, int[] col, int col_cnt, int blend_mode)
	{
		if (blend_mode == 1)
		{
			fillRectRGB(x, y, szx, szy, col[0] & 0xFF | ((col[0] >> 8) & 0xFF) << 8 | ((col[0] >> KEY_DIR_2) & 0xFF) << KEY_DIR_2 | unchecked((int)0x80000000), 0, 1);
		}
		else if (blend_mode == 2)
		{
			shared_data.alpha_mode = 1;
			fillRectRGB(x, y, szx, szy, col[0] & 0xFF | ((col[0] >> 8) & 0xFF) << 8 | ((col[0] >> KEY_DIR_2) & 0xFF) << KEY_DIR_2 | unchecked((int)0xFF000000), 0, 1);
			shared_data.alpha_mode = 0;
		}
	}

	/// <summary>
	/// Fills the triangle given by point[0..5] as three x,y pairs in one flat colour from col[0].
	/// </summary>
	private void drawTriangle_col(int[] point, int point_cnt, int deg, int[] col, int col_cnt, int blend_mode)
	{
		int i;
		int alpha = 100;
		int blend = Glb.Def.SPR_BLEND_NORMAL;
		// Doubles point in place, so the caller's array is changed; calling again with the same
		// array doubles it again.
		if (draw_pos_bai_flg != 0)
		{
			for (i = 0; i < point_cnt; i++)
			{
				point[i] *= 2;
			}
		}
		// Blend mode 1 keeps normal blending with alpha KEY_DIR_ANA_ALL / 100; mode 2 switches to
		// additive blending at full alpha.
		if (blend_mode == 1)
		{
			alpha = KEY_DIR_ANA_ALL;
		}
		else if (blend_mode == 2)
		{
			blend = Glb.Def.SPR_BLEND_ADD;
		}
		Color col1 = new Color(((col[0] >> KEY_DIR_2) & 0xFF) / 255.0f, ((col[0] >> 8) & 0xFF) / 255.0f, (col[0] & 0xFF) / 255.0f, alpha / 100.0f);

		fillTriangle(point[0], point[1], point[2], point[3], point[4], point[5], blend, col1, col1, col1);
	}

	/// <summary>
	/// Packs r, g and b into one int, masking each to a byte, and passes it to the one-argument
	/// setColor; a is not used in the packing.
	/// </summary>
	private void setColor(int r, int g, int b, int a)
	{
		setColor((r & 0xFF) << KEY_DIR_2 | (g & 0xFF) << 8 | (b & 0xFF));
	}

    public long currentTimeMillis()
    {
		// Counts from app start using real time, which keeps running while Time.timeScale is
		// changed; it is not wall-clock time.
		return ((long)(Time.realtimeSinceStartup * 1000));
    }

	// Unity's pause hook: leaving the app (browser, purchase) notes the time, which paint adds to
	// the start time on return; coming back asks paint for its one-frame resume handling.
	public static void OnApplicationPauseSub(bool pause)
	{
		gameSystem gs = Glb.Wk.game_system;
		if (pause)
		{
			gs.gameLibWork.suspendTime = gs.currentTimeMillis();
		}
		else
		{
			gs.gameLibWork.Pause_flg = 1;
		}
	}

	/// <summary>
	/// Sets the font size and returns the size that was in effect before. 999 keeps the current
	/// size, and a negative size is relative. For example, from 24, size -4 gives 20 and returns
	/// 24.
	/// </summary>
	private int setFont(int fno, int size)
	{
		int pre_size;

		if (size == 999)
		{
			size = old_font_size;
		}
		else
		if (size < 0)
		{
			size = old_font_size + size;
		}
		pre_size = old_font_size;
		old_font_size = size;
		set_font_type2(size);
		return (pre_size);
	}

	/// <summary>
	/// Mode 0 sets the first soft label and any other mode sets the second. The matching
	/// c_menu_return slot becomes the label's table index, found by linear search; a text with no
	/// match leaves that slot as it was.
	/// </summary>
	private void _setSoftLabel(GameLib app, int mode, string msg)
	{
		int i;

		if (mode == 0)
		{
			app.soft_label[0] = msg;
			if (japan == true)
			{
				for (i = 0; i < KEY_DIR_28; i++)
				{
					// String equality, so "" always maps to index 0, because the search stops at
					// the first hit.
					if (msg == sftKeyTbl[i])
					{
						app.c_menu_return[0] = (sbyte)i;
						break;
					}
				}
			}
			else
			{
				for (i = 0; i < KEY_DIR_28; i++)
				{
					if (msg == e_sftKeyTbl[i])
					{
						app.c_menu_return[0] = (sbyte)i;
						break;
					}
				}
			}
		}
		else
		{
			app.soft_label[1] = msg;
			if (japan == true)
			{
				for (i = 0; i < KEY_DIR_28; i++)
				{
					if (msg == sftKeyTbl[i])
					{
						app.c_menu_return[1] = (sbyte)i;
						break;
					}
				}
			}
			else
			{
				for (i = 0; i < KEY_DIR_28; i++)
				{
					if (msg == e_sftKeyTbl[i])
					{
						app.c_menu_return[1] = (sbyte)i;
						break;
					}
				}
			}
		}
	}

	// Puts the soft keys asked for in sftKeyChg and sftKeyChg2 (sftKeyTbl indexes) on the labels once
	// per change; -1 asks for none. sftKeyNum and sftKeyNum2 keep what is shown.
	private void soft_key_set(GameLib app)
	{
		if (app.sftKeyChg != -1 && app.sftKeyNum != app.sftKeyChg)
		{
			app.sftKeyNum = app.sftKeyChg;
			_setSoftLabel(app, 0, (japan ? sftKeyTbl : e_sftKeyTbl)[app.sftKeyNum]);
		}
		if (app.sftKeyChg2 != -1 && app.sftKeyNum2 != app.sftKeyChg2)
		{
			app.sftKeyNum2 = app.sftKeyChg2;
			_setSoftLabel(app, 1, (japan ? sftKeyTbl : e_sftKeyTbl)[app.sftKeyNum2]);
		}
	}

	//--サウンド一発発音用
	private void snd_req_sub(GameLib app, int no, int ch)
	{
		// BGM is gated by sys_save[2] and every other channel by sys_save[KEY_DIR_12]. Sound is
		// played only when the driver's request wait is 0, that switch is on, and
		// sys_save[KEY_DIR_6] is 0. Otherwise the request is dropped, not queued.
		int wch = 2;

		if (ch != Slb.AudioTable.CH_BGM)
		{
			wch = (int)KEY_DIR_12;
		}
		if ((Slb.SndDrv.snd_req_wait == 0) && (app.sys_save[wch] != 0) && (app.sys_save[KEY_DIR_6] == 0))
		{
			Slb.SndDrv.se_req(no, ch);
		}
	}

	/// <summary>
	/// Fills a rectangle with the low 24 bits of col as RGB and the byte at col &gt;&gt; KEY_DIR_10
	/// as alpha. It uses the same whole-screen widening, doubling and offset as _fillRect.
	/// alpha_mode 1 switches the fill to additive blending.
	/// </summary>
	public void fillRectRGB(int sx, int sy, int szx, int szy, int col, int pri, int buff_mode)
	{
		if (sx == 0 && sy == 0 && szx == 960 && szy == 640)
		{
			if (screen_ofx != 0)
			{
				sx = -screen_ofx;
				szx = screen_width;
			}
			if (screen_ofy != 0)
			{
				sy = -screen_ofy;
				szy = screen_height;
			}
		}

		if (draw_pos_bai_flg != 0)
		{
			sx *= 2;
			sy *= 2;
			szx *= 2;
			szy *= 2;
		}
		sx += shared_data.sys_2d_ofs_x;
		sy += shared_data.sys_2d_ofs_y;

		if (shared_data.alpha_mode == 1)
		{
			fillRect_halfRGB(sx, sy, szx, szy, col & 0xFFFFFF, (col >> KEY_DIR_10) & 0xFF, Glb.Def.SPR_BLEND_ADD);
		}
		else
		{
			fillRect_halfRGB(sx, sy, szx, szy, col & 0xFFFFFF, (col >> KEY_DIR_10) & 0xFF, Glb.Def.SPR_BLEND_NORMAL);
		}
	}

	/// <summary>
	/// No whole-screen widening here, unlike fillRectRGB. The gradation runs from rgb0/alpha0 to
	/// rgb1/alpha1 in the direction vec, and alpha_mode selects the blend as in fillRectRGB.
	/// </summary>
	void fillRectGradationRGB(int sx, int sy, int szx, int szy, int rgb0, int rgb1, int alpha0, int alpha1, int vec)
	{
		if (draw_pos_bai_flg != 0)
		{
			sx *= 2;
			sy *= 2;
			szx *= 2;
			szy *= 2;
		}
		sx += shared_data.sys_2d_ofs_x;
		sy += shared_data.sys_2d_ofs_y;
		if (shared_data.alpha_mode == 1)
		{
			fill_gradation(sx, sy, szx, szy, rgb0, rgb1, alpha0, alpha1, Glb.Def.SPR_BLEND_ADD, vec);
		}
		else
		{
			fill_gradation(sx, sy, szx, szy, rgb0, rgb1, alpha0, alpha1, Glb.Def.SPR_BLEND_NORMAL, vec);
		}
	}

	private void java_string_field_get(string field_name, int static_flg, string data)
	{
	}

	private void snd_stop(GameLib app, int ch)
	{
		Slb.SndDrv.se_stop(ch);
	}

	private void bgm_set_wait(GameLib app, int wait = 0)
	{
		// Stored on the driver for later BGM requests; it is not applied to a track already
		// playing.
		Slb.SndDrv.req_wait = (int)wait;
	}

	/// <summary>
	/// Plays only when the BGM switch sys_save[2] is on and sys_save[KEY_DIR_6] is 0. bgm_no is
	/// updated in either case, so the requested track is known even while BGM is off.
	/// </summary>
	private void bgm_req(GameLib app, int no, int mode = 0, int wait = 0, int loop_flg = 1)
	{
		if ((app.sys_save[2] != 0) && (app.sys_save[KEY_DIR_6] == 0))
		{
			Slb.SndDrv.bgm_req(no, mode, wait, loop_flg);
		}
		shared_data.bgm_no = no;
	}

	private void jingle_play_chk()
	{
		// Uses the same switches as non-BGM sound effects in snd_req_sub, and reads gameLibWork
		// rather than a passed GameLib.
		if ((gameLibWork.sys_save[KEY_DIR_12] != 0) && (gameLibWork.sys_save[KEY_DIR_6] == 0))
		{
			Slb.SndDrv.jingle_play_chk();
		}
	}

	private void voi_stop(GameLib app)
	{
	}

	private void voice_req_trans(string name, int no)
	{
	}

	private int boss_voi_tbl_idx_get(int boss_idx)
	{
		return (-1);
	}

	private void voice_req(int no)
	{
	}

	private void btl_voi_all_release()
	{
	}

	private void btl_voi_data_set(GameLib app, int btl_no)
	{
	}

	private void _drawString(string str, int x, int y)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawString(str, x, y);
	}

	private void drawStringCenter(string str, int x, int y)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		_drawStringCenter(str, x, y);
	}

	private void _drawStringRight(string str, int x, int y)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawStringRight(str, x, y);
	}

	/// <summary>
	/// With bit 8 of type set, draws a shadow one pixel right and down in shadow_col, then the text
	/// in now_col. Both are moved down by fonty, so y is the top of the text there, but not when
	/// the bit is clear.
	/// </summary>
	private void drawStringRight_sub(GameLib app, string str, int x, int y, int type)
	{
		if ((type & 8) != 0)
		{
			setColor(app.shadow_col);
			_drawStringRight(str, x + 1, y + 1 + app.fonty);
			__setColor(app, shared_data.now_col);
			_drawStringRight(str, x, y + app.fonty);
		}
		else
		{
			_drawStringRight(str, x, y);
		}
	}

	private void str_canvas_flush()
	{
	}

	/// <summary>
	/// Advances generator 0 by one shift-and-xor step over its four words x, y, z, w; the new value
	/// goes into w. The result is w's low 31 bits, so it is never negative.
	/// </summary>
	private int srnd(GameLib app)
	{
		long t;
		// The shift is masked to 32 bits so the long state behaves like 32-bit words.
		t = app.srnd_x[0] ^ ((app.srnd_x[0] << 11) & 0xffffffff);
		app.srnd_x[0] = app.srnd_y[0];
		app.srnd_y[0] = app.srnd_z[0];
		app.srnd_z[0] = app.srnd_w[0];
		app.srnd_w[0] = (app.srnd_w[0] ^ (app.srnd_w[0] >> KEY_DIR_5) & 0x1fff) ^ (t ^ ((t >> 8) & 0xffffff));
		return ((int)(app.srnd_w[0] & 0x7fffffff));
	}

	/// <summary>
	/// Same step as srnd, but returns w % max. While the state is non-negative, this lies in
	/// 0..max-1; e.g. w 1000 with max 7 gives 6.
	/// </summary>
	private int srnd_i(GameLib app, long max)
	{
		long t;
		t = app.srnd_x[0] ^ ((app.srnd_x[0] << 11) & 0xffffffff);
		app.srnd_x[0] = app.srnd_y[0];
		app.srnd_y[0] = app.srnd_z[0];
		app.srnd_z[0] = app.srnd_w[0];
		app.srnd_w[0] = (app.srnd_w[0] ^ (app.srnd_w[0] >> KEY_DIR_5) & 0x1fff) ^ (t ^ ((t >> 8) & 0xffffff));

		return ((int)(app.srnd_w[0] % max));
	}

	/// <summary>
	/// Saves generator 0 on a stack bounded by push_srnd_x.Length. A push onto a full stack is
	/// silently dropped, so a later pop restores an older state.
	/// </summary>
	private void srnd_push(GameLib app)
	{
		if (app.srnd_push_idx < app.push_srnd_x.Length)
		{
			app.push_srnd_x[app.srnd_push_idx] = app.srnd_x[0];
			app.push_srnd_y[app.srnd_push_idx] = app.srnd_y[0];
			app.push_srnd_z[app.srnd_push_idx] = app.srnd_z[0];
			app.push_srnd_w[app.srnd_push_idx] = app.srnd_w[0];
			app.srnd_push_idx++;
		}
	}

	/// <summary>
	/// Restores the last pushed generator 0 state; on an empty stack the current state is left
	/// unchanged. Pushes and pops pair up in reverse order.
	/// </summary>
	private void srnd_pop(GameLib app)
	{
		if (app.srnd_push_idx > 0)
		{
			app.srnd_push_idx--;
			app.srnd_x[0] = app.push_srnd_x[app.srnd_push_idx];
			app.srnd_y[0] = app.push_srnd_y[app.srnd_push_idx];
			app.srnd_z[0] = app.push_srnd_z[app.srnd_push_idx];
			app.srnd_w[0] = app.push_srnd_w[app.srnd_push_idx];
		}
	}

	/// <summary>
	/// ret must hold at least four entries; it gets x, y, z, w of generator 0.
	/// </summary>
	private void get_seed(GameLib app, long[] ret)
	{
		ret[0] = app.srnd_x[0];
		ret[1] = app.srnd_y[0];
		ret[2] = app.srnd_z[0];
		ret[3] = app.srnd_w[0];
	}

	/// <summary>
	/// Builds all four words of generator idx from one seed. Each word is a multiply-and-xor mix of
	/// the previous one, masked to 32 bits, with 1, 2 and 3 added to y, z and w. The same seed
	/// always gives the same sequence, and an idx outside the arrays is ignored.
	/// </summary>
	private void set_seed(GameLib app, int idx, int seed)
	{
		if (idx >= app.srnd_x.Length)
		{
			return;
		}

		app.srnd_x[idx] = unchecked((long)(1812433253 * ((long)(seed ^ (seed >> KEY_DIR_16))))) & 0xffffffffL;

		app.srnd_y[idx] = (unchecked((long)(1812433253 * ((long)(app.srnd_x[idx] ^ (app.srnd_x[idx] >> KEY_DIR_16))))) & 0xffffffffL) + 1;

		app.srnd_z[idx] = (unchecked((long)(1812433253 * ((long)(app.srnd_y[idx] ^ (app.srnd_y[idx] >> KEY_DIR_16))))) & 0xffffffffL) + 2;

		app.srnd_w[idx] = (unchecked((long)(1812433253 * ((long)(app.srnd_z[idx] ^ (app.srnd_z[idx] >> KEY_DIR_16))))) & 0xffffffffL) + 3;
	}

	private void set_seed(GameLib app, int idx, long seed_x, long seed_y, long seed_z, long seed_w)
	{
		if (idx >= app.srnd_x.Length)
		{
			return;
		}
		app.srnd_x[idx] = seed_x;
		app.srnd_y[idx] = seed_y;
		app.srnd_z[idx] = seed_z;
		app.srnd_w[idx] = seed_w;
	}

	/// <summary>
	/// Steps generator idx and returns w % max, or 0 for an idx outside the arrays.
	/// </summary>
	private int srnd_i(GameLib app, int idx, long max)
	{
		long t;
		if (idx >= app.srnd_x.Length)
		{
			return (0);
		}
		t = app.srnd_x[idx] ^ ((app.srnd_x[idx] << 11) & 0xffffffff);
		app.srnd_x[idx] = app.srnd_y[idx];
		app.srnd_y[idx] = app.srnd_z[idx];
		app.srnd_z[idx] = app.srnd_w[idx];
		app.srnd_w[idx] = (app.srnd_w[idx] ^ (app.srnd_w[idx] >> KEY_DIR_5) & 0x1fff) ^ (t ^ ((t >> 8) & 0xffffff));

		// After every step of generator 1, its four words are written into sys_save as four bytes
		// each at offsets 110, 114, 118 and 122.
		if (idx == 1)
		{
			bdat_set(app, app.sys_save, 110, (int)(app.srnd_x[1] & 0xffffffff), 4);
			bdat_set(app, app.sys_save, 114, (int)(app.srnd_y[1] & 0xffffffff), 4);
			bdat_set(app, app.sys_save, 118, (int)(app.srnd_z[1] & 0xffffffff), 4);
			bdat_set(app, app.sys_save, 122, (int)(app.srnd_w[1] & 0xffffffff), 4);
		}

		return ((int)(app.srnd_w[idx] % max));
	}

	/// <summary>
	/// Also clears bgm_no to -1, unlike snd_on_off_chk, which leaves the track recorded.
	/// </summary>
	private void bgm_stop(GameLib app)
	{
		Slb.SndDrv.se_stop(Slb.AudioTable.CH_BGM);
		shared_data.bgm_no = -1;
	}

	// With the BGM switched off (sys_save[2]) or all sound muted (sys_save[KEY_DIR_6]), the BGM
	// channel is stopped; bgm_no keeps the track, as bgm_req records it while muted.
	private void snd_on_off_chk(GameLib app)
	{
		if ((app.sys_save[2] == 0) || (app.sys_save[KEY_DIR_6] != 0))
		{
			Slb.SndDrv.se_stop(Slb.AudioTable.CH_BGM);
		}
	}

	private int get_str_width(string str)
	{
		return str_getWidth(str);
	}

	private int get_sqrt(GameLib app, long r)
	{
		return get_sqrt(r);
	}

	// Integer square root, rounded down; 0 for r of 0 or less.
	private int get_sqrt(long r)
	{
		// The two loops correct any rounding in the double square root, which matters for large r.
		// For example, r 15 gives 3 because 9 <= 15 < 16.
		long x = (r <= 0) ? 0 : (long)Math.Sqrt((double)r);
		while (x * x > r) x--;
		while ((x + 1) * (x + 1) <= r) x++;
		return (int)x;
	}

	/// <summary>
	/// Copies size sbytes from sbuf[sofs..] to dbuf[dofs..], one element at a time.
	/// </summary>
	void data_move_byte2byte(sbyte[] dbuf, sbyte[] sbuf, int dofs, int sofs, int size)
	{
		int ofs = dofs;
		for (int i = sofs; i < sofs + size; i++)
		{
			dbuf[ofs++] = sbuf[i];
		}
	}

	/// <summary>
	/// Writes each short low byte first, so 2 * size bytes are written; e.g. 0x1234 becomes 0x34,
	/// 0x12.
	/// </summary>
	void data_move_short2byte(sbyte[] bbuf, short[] sbuf, int bofs, int sofs, int size)
	{
		int ofs = bofs;
		for (int i = sofs; i < sofs + size; i++)
		{
			bbuf[ofs++] = (sbyte)(sbuf[i] & 0xFF);
			bbuf[ofs++] = (sbyte)((sbuf[i] >> 0x8) & 0xFF);
		}
	}

	/// <summary>
	/// Reverse of data_move_short2byte. sofs indexes shorts and bofs indexes bytes. Operands are
	/// evaluated left to right, so the first byte is the low one: bytes 0x34, 0x12 give 0x1234.
	/// </summary>
	void data_move_byte2short(short[] sbuf, sbyte[] bbuf, int sofs, int bofs, int size)
	{
		int ofs = bofs;
		for (int i = sofs; i < sofs + size; i++)
		{
			sbuf[i] = (short)((bbuf[ofs++] & 0xFF) + (bbuf[ofs++] & 0xFF) * 0x100);
		}
	}

	/// <summary>
	/// Number of tries per file operation before a record call gives up and returns -1.
	/// </summary>
	const int FILE_RETRY_NUM = 5;

	/// <summary>
	/// Writes the first len bytes of data to mem_path + name, replacing any existing file, and
	/// retries on any exception. It returns len, or -1 after FILE_RETRY_NUM failed tries.
	/// </summary>
	public int setRecordName(GameLib app, string name, sbyte[] data, int len)
	{
		byte[] byteData = new byte[len];
		int retry;
		string fileName;
		FileStream fileStream = null;
		fileName = name;

		// FileStream needs byte[], so the sbyte data is copied bytewise into a fresh buffer.
		Buffer.BlockCopy(data, 0, byteData, 0, len);

		for (retry = 0; retry < FILE_RETRY_NUM; retry++)
		{
			int err = 0;

			try
			{
				fileStream = new FileStream(mem_path + fileName, FileMode.Create, FileAccess.Write);
				fileStream.Write(byteData, 0, len);
			}
			catch (Exception e)
			{
				err = 1;
			}
			finally
			{
				// An exception on close also counts as a failed try, so the write is attempted
				// again.
				try
				{
					if (fileStream != null)
					{
						fileStream.Close();
						fileStream.Dispose();
					}
				}
				catch (Exception e)
				{
					err = 1;
				}
			}

			if (err == 0)
			{
				break;
			}
		}

		if (retry >= FILE_RETRY_NUM)
			return -1;
		return len;
	}

	/// <summary>
	/// Reads the whole file mem_path + name, then copies at most len bytes into data and returns
	/// that count. A missing or unreadable file fails on every try and gives -1.
	/// </summary>
	public int getRecordName(GameLib app, string name, sbyte[] data, int len)
	{
		byte[] dataWork = null;
		int retry;
		int res;
		int size;
		int n;
		string fileName = name;
		FileStream fileStream = null;

		for (retry = 0; retry < FILE_RETRY_NUM; retry++)
		{
			int err = 0;

			try
			{
				fileStream = new FileStream(mem_path + fileName, FileMode.Open, FileAccess.Read);

				//--ファイルサイズを取得
				size = (int)fileStream.Length;

				//--ロードするバッファを確保
				if (dataWork != null)
				{
					dataWork = null;
				}
				dataWork = new byte[size];

				res = 0;
				// Read may return fewer bytes than asked, so it is called until the whole length
				// has arrived.
				while (size > 0)
				{
					n = fileStream.Read(dataWork, res, size);
					res += n;
					size -= n;
				}
			}
			catch (Exception e)
			{
				err = 1;
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
					fileStream.Dispose();
				}
			}

			if (err == 0)
			{
				break;
			}
		}

		if (retry >= FILE_RETRY_NUM)
			return -1;

		// A shorter file limits the copy; e.g. len 512 against a 300-byte file copies and returns
		// 300.
		if (len > dataWork.Length)
		{
			len = dataWork.Length;
		}
		Buffer.BlockCopy(dataWork, 0, data, 0, len);
		return len;
	}

	/// <summary>
	/// Same write-and-retry steps as setRecordName, using the file name "savedata" plus num; e.g.
	/// num 3 writes mem_path + "savedata3".
	/// </summary>
	private int setRecord(GameLib app, int num, sbyte[] data, int len)
	{
		FileStream fileStream = null;
		byte[] byteData = new byte[len];
		int retry;
		string fileName = string.Format("savedata{0}", num); ;

		Buffer.BlockCopy(data, 0, byteData, 0, len);

		for (retry = 0; retry < FILE_RETRY_NUM; retry++)
		{
			int err = 0;

			try
			{
				fileStream = new FileStream(mem_path + fileName, FileMode.Create, FileAccess.Write);
				fileStream.Write(byteData, 0, len);
			}
			catch (Exception e)
			{
				err = 1;
			}
			finally
			{
				try
				{
					if (fileStream != null)
					{
						fileStream.Close();
						fileStream.Dispose();
					}
				}
				catch (Exception e)
				{
					err = 1;
				}
			}

			if (err == 0)
			{
				break;
			}
		}

		if (retry >= FILE_RETRY_NUM)
			return -1;
		return len;
	}

	/// <summary>
	/// Same read-and-retry steps as getRecordName, for the file "savedata" plus num.
	/// </summary>
	private int getRecord(GameLib app, int num, sbyte[] data, int len)
	{
		FileStream fileStream = null;
		byte[] dataWork = null;
		int retry, res, size, n;
		string fileName = string.Format("savedata{0}", num);

		for (retry = 0; retry < FILE_RETRY_NUM; retry++)
		{
			int err = 0;

			try
			{
				fileStream = new FileStream(mem_path + fileName, FileMode.Open, FileAccess.Read);

				//--ファイルサイズを取得
				size = (int)fileStream.Length;

				//--ロードするバッファを確保
				if (dataWork != null)
				{
					dataWork = null;
				}
				dataWork = new byte[size];

				res = 0;
				while (size > 0)
				{
					n = fileStream.Read(dataWork, res, size);
					res += n;
					size -= n;
				}
			}
			catch (Exception e)
			{
				err = 1;
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
					fileStream.Dispose();
				}
			}

			if (err == 0)
			{
				break;
			}
		}

		if (retry >= FILE_RETRY_NUM)
			return -1;

		if (len > dataWork.Length)
		{
			len = dataWork.Length;
		}
		Buffer.BlockCopy(dataWork, 0, data, 0, len);
		return len;
	}

	// Record idx is "savedata{idx}": len bytes of buf from ofs are written as the record. Returns
	// len, or -1 when it could not be written.
	private int data_idx_save(GameLib app, sbyte[] buf, int idx, int ofs, int len)
	{
		sbyte[] work = buf;
		// With ofs 0, buf is passed straight through and setRecord copies its first len bytes.
		// Otherwise the slice is copied out first, because setRecord always reads from index 0.
		if (ofs != 0)
		{
			work = new sbyte[len];
			data_move_byte2byte(work, buf, 0, ofs, len);
		}
		return setRecord(app, idx, work, len);
	}

	// The shorts go low byte first, as data_move_short2byte lays them out.
	private int data_idx_save_short(GameLib app, short[] buf, int idx, int ofs, int len)
	{
		// Here len counts shorts, so e.g. 10 shorts are saved as a 20-byte record.
		sbyte[] work = new sbyte[len * 2];
		data_move_short2byte(work, buf, 0, ofs, len);
		return setRecord(app, idx, work, len * 2);
	}

	// Reads at most len bytes of record idx into buf. Returns the count, or -1 when there is none.
	private int data_idx_load(GameLib app, sbyte[] buf, int idx, int len)
	{
		return getRecord(app, idx, buf, len);
	}

	private int java_get_bar_data(GameLib app, int name, sbyte[] buff, int pack, int ofs)
	{
		return (0);
	}

	/// <summary>
	/// Identical in steps to drawAtPointMapBuff_Write, including the mode 0 case that adds no
	/// offset.
	/// </summary>
	private void drawAtPointMapBuff_Write_id(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int mode)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		if (draw_cut_bai_flg != 0)
		{
			wx *= 2;
			wy *= 2;
			szx *= 2;
			szy *= 2;
		}

		if (mode != 0)
		{
			x += shared_data.sys_2d_ofs_x + shared_data.offwidth;
			y += shared_data.sys_2d_ofs_y + shared_data.offheight;
		}
		if (tex_idx != -1)
		{
			Color col = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			drawImage(tex_idx, x, y, wx, wy, szx, szy, 1.0f, 1.0f, 0.0f, 0, 0, col, col, col, col, 0, 0);
		}
	}

	private void _drawRect(int x, int y, int sx, int sy)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
			sx *= 2;
			sy *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawRect(x, y, sx, sy);
	}

	/// <summary>
	/// Releases image slot num if it is loaded. The delete call follows img_load_type: type 1 uses
	/// deleteTexture2 and any other type uses deleteTexture. The slot is then set to -1, and
	/// GSYS.res_unload_req_flg is raised; an empty slot is a no-op.
	/// </summary>
	private void Iimage_free(int num)
	{
		if (shared_data.all_img[num] != -1)
		{
			if (img_load_type[num] == 1)
			{
				deleteTexture2(shared_data.all_img[num]);
			}
			else
			{
				deleteTexture(shared_data.all_img[num]);
			}
			shared_data.all_img[num] = -1;
			img_load_type[num] = 0;
			GSYS.res_unload_req_flg = 1;
		}
	}

	private void spr_req_font_set(int no)
	{
	}

	private void set_tex_pofs(float _pofs)
	{
		pofs = _pofs;
	}

	private void tex_req_start(int num)
	{
	}

	private void tex_req_end()
	{
	}

	private void java_image_ptn_set_sub(GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal, int pat_cnt, int cen_flg)
	{
	}

	/// <summary>
	/// Frees whatever slot imgIdx held, then builds a texture from the first size bytes of buf.
	/// Iimage_free has just reset img_load_type for the slot to 0, and this method leaves it at 0.
	/// It returns the new texture handle stored in all_img.
	/// </summary>
	private int java_image_set(sbyte[] buf, int imgIdx, int size)
	{
		Iimage_free(imgIdx);
		byte[] buf2 = new byte[size];
		System.Buffer.BlockCopy(buf, 0, buf2, 0, size);
		shared_data.all_img[imgIdx] = makeTexture(imgIdx, buf2, 1);

		return (shared_data.all_img[imgIdx]);
	}

	/// <summary>
	/// -1 stands for "no image" and gives width 0 instead of a texture query.
	/// </summary>
	private int Iget_image_width(int no)
	{
		if (no != -1)
		{
			return (tex_getWidth(no));
		}

		return (0);
	}

	private int Iget_image_height(int no)
	{
		if (no != -1)
		{
			return (tex_getHeight(no));
		}

		return (0);
	}

	/// <summary>
	/// Draws texture no with zoom in percent, so 100 is 1.0, with no rotation or tint. A cutx of -1
	/// means the whole texture, with its size read from the texture itself. The position is doubled
	/// and offset even when no is -1 and nothing is drawn.
	/// </summary>
	private void SprReq(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		if (no != -1)
		{
			// This size is read before cut doubling, so with draw_cut_bai_flg set the
			// whole-texture cut is doubled as well.
			if (cutx == -1)
			{
				cutx = 0;
				cuty = 0;
				sizex = tex_getWidth(no);
				sizey = tex_getHeight(no);
			}
			if (draw_cut_bai_flg != 0)
			{
				cutx *= 2;
				cuty *= 2;
				sizex *= 2;
				sizey *= 2;
				cenx *= 2;
				ceny *= 2;
			}

			Color col = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx / 100.0f, zoomy / 100.0f, 0.0f, 0, 0, col, col, col, col, 0, shared_data.sprite_hanten_flg);
		}
	}

	/// <summary>
	/// Like SprReqSub, but zoom is in thousandths, so 1000 is 1.0; e.g. zoomx 1500 draws at 1.5
	/// times.
	/// </summary>
	private void SprReqSub1000(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg, int alpha, int rgb_alpha)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		if (no != -1)
		{
			if (cutx == -1)
			{
				cutx = 0;
				cuty = 0;
				sizex = tex_getWidth(no);
				sizey = tex_getHeight(no);
			}
			if (draw_cut_bai_flg != 0)
			{
				cutx *= 2;
				cuty *= 2;
				sizex *= 2;
				sizey *= 2;
				cenx *= 2;
				ceny *= 2;
			}

			float fAlpha = 1.0f, rate;
			float red = 1.0f, green = 1.0f, blue = 1.0f;
			// rgb_alpha scales all three colour channels by the same percent, e.g. 50 gives 0.5;
			// alpha sets opacity the same way.
			if (rgb_alpha != 100)
			{
				float ralp = (float)rgb_alpha / 100.0f;
				red = ralp;
				green = ralp;
				blue = ralp;
			}

			if (alpha != 100)
			{
				fAlpha = (float)alpha / 100.0f;
			}

			//--Spriteの浮き出る効果を実現する場合
			if (flg == 0x1000)
			{			//--SPR_MIX
				flg = KEY_DIR_2;
			}
			else if (flg == 0x2000)
			{		//--SPR_FLOAT
				rate = 0.3f;
				red = rate;
				green = rate;
				blue = rate;
			}
			else
			{
				flg = 0;
			}

			// red, green and blue always hold one shared value here, so their order in the Color
			// call does not change the tint.
			Color col = new Color(blue, green, red, fAlpha);
			// Rotation uses turn around the middle of the cut, taken after any cut doubling.
			drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx / 1000.0f, zoomy / 1000.0f, turn, sizex / 2, sizey / 2, col, col, col, col, flg, shared_data.sprite_hanten_flg);
		}
	}

	/// <summary>
	/// Draws texture no with zoom in percent, rotation turn around the cut's middle, opacity alpha
	/// percent and a grey tint of rgb_alpha percent. It handles the cut, doubling and flags as in
	/// SprReqSub1000.
	/// </summary>
	private void SprReqSub(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg, int alpha, int rgb_alpha)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		if (no != -1)
		{
			if (cutx == -1)
			{
				cutx = 0;
				cuty = 0;
				sizex = tex_getWidth(no);
				sizey = tex_getHeight(no);
			}
			if (draw_cut_bai_flg != 0)
			{
				cutx *= 2;
				cuty *= 2;
				sizex *= 2;
				sizey *= 2;
				cenx *= 2;
				ceny *= 2;
			}

			float fAlpha = 1.0f, rate;
			float red = 1.0f, green = 1.0f, blue = 1.0f;
			if (rgb_alpha != 100)
			{
				float ralp = (float)rgb_alpha / 100.0f;
				red = ralp;
				green = ralp;
				blue = ralp;
			}

			if (alpha != 100)
			{
				fAlpha = (float)alpha / 100.0f;
			}

			//--Spriteの浮き出る効果を実現する場合
			if (flg == 0x1000)
			{			//--SPR_MIX
				flg = KEY_DIR_2;
			}
			else if (flg == 0x2000)
			{		//--SPR_FLOAT
				rate = 0.3f;
				red = rate;
				green = rate;
				blue = rate;
			}
			else
			{
				flg = 0;
			}

			Color col = new Color(blue, green, red, fAlpha);
			drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx / 100.0f, zoomy / 100.0f, turn, sizex / 2, sizey / 2, col, col, col, col, flg, shared_data.sprite_hanten_flg);
		}
	}

}
