/*
 * Draws sprites, shapes and text for the game screen, and loads the images and lookup tables they
 * use. The sprite routines double coordinates when draw_pos_bai_flg or draw_cut_bai_flg is set and
 * add shared_data's 2D offset. The SprReqSub variants also turn percentage alpha and brightness
 * into a Color before calling drawImage. The pattern loaders fill app.all_idx and app.all_ptn,
 * which the draw_ptn_sub routines read to find an image slot and its cut rectangle, so a pattern
 * must be loaded before it is drawn. sjis_tbl_set builds the uni table that sjis_to_unicode looks
 * codes up in, and draw_end_dialog moves its prompt through states held in app.game_end_flg.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Scratch point for drawRectPolyAng: each corner is copied into slots 0 and 1, spr_rotate2
	/// turns it in place, and it is read back. The shown code uses only those two slots.
	/// </summary>
	public int[] e_pos = new int[8];

	/// <summary>
	/// FontReq scans slots 80-297 of this table for the first null entry. The 3097 size matches
	/// img_load_type and the ptnIdx bound in the pattern loaders.
	/// </summary>
	public Texture2D[] tex_tbl = new Texture2D[3097];

	public gameSystem.GameLib gameLibWork = new gameSystem.GameLib();

	private string sdcard_path;

	/// <summary>
	/// get_bgm_bundle_name and get_bvoice_bundle_name use sdcard_path when this is 1 and mem_path
	/// for any other value.
	/// </summary>
	private int storage_mode;

	/// <summary>
	/// Static, so it is shared by every gameSystem, while uni is per instance. sjis_tbl_set sets it
	/// to 1 before parsing, so the table is read at most once, even if that parse throws.
	/// </summary>
	public static int sjis_set_flg;

	// The Japanese-version flag is the program's own (Glb.japan).
	public static bool japan { get { return Glb.japan; } }

	/// <summary>
	/// Holds the 2D draw offset, the image handles in all_img (-1 means not loaded), the sprite
	/// flip flag, alpha_mode and the system texture handles used throughout this file.
	/// </summary>
	private gameSystem.SHARED_DATA shared_data = new gameSystem.SHARED_DATA();

	/// <summary>
	/// Maps a Shift-JIS code to a char. Single-byte codes are the byte value; double-byte codes are
	/// lead &lt;&lt; 8 | trail, as sjis_to_unicode builds them.
	/// </summary>
	private Hashtable uni = new Hashtable();

	/// <summary>
	/// Nine spaces, so the left-aligned branch of NumKeta can take Substring(9 - keta) for any
	/// width up to 9.
	/// </summary>
	public string nums = "         ";
	// 10 to the power of each width 1-9, added to pad a number with zeros; width 0 adds nothing
	private static int[] num_keta_tbl = new int[]{ 0, 10, 100, 1000, 10000, 100000, 1000000, 10000000, 100000000, 1000000000 };


	/// <summary>
	/// java_image_ptn_set_file_png sets the slot to 1 after a load attempt, whether or not the
	/// texture was made.
	/// </summary>
	private sbyte[] img_load_type = new sbyte[3097];

	/// <summary>
	/// Indexed by image_set_tbl and FontReq. e_texture_tbl must keep the same order and length,
	/// because the two tables are swapped by gameSystem.japan.
	/// </summary>
	private string[] texture_tbl = new string[]
	{
		"trial_win_all_new",
		"trial_number_new",
		"trial_repeat_bar",
		"sys_font0",
		"sys_font1",
		"sys_font_shu",
		"font01",
		"scissors",
		"paper",
		"stone"
	};

	private string[] e_texture_tbl = new string[]
	{
		"eng_trial_win_all_new",
		"eng_trial_number_new",
		"eng_trial_repeat_bar",
		"eng_sys_font",
		"eng_sys_font1",
		"eng_sys_font_shu",
		"eng_font01",
		"eng_scissors",
		"eng_paper",
		"eng_stone"
	};

	// captions of the two answer buttons; button 0, the confirming one, shows ask_str[1]
	private static string[] ask_str = new string[]{ "いいえ", "はい" };

	/// <summary>
	/// Row 0 holds the selection buttons' left x, width and horizontal step. sel_window_draw_sub
	/// takes row n-1 for n text buttons (rows 2-4: a column of 376 wide buttons 50 apart) and row
	/// n+4 for n portraits (rows 5-10: 140 wide tiles 150 apart, centred in the 944 window).
	/// </summary>
	private short[,] sel_btn_pos_tbl = new short[,]
	{
		{
			191,
			110,
			336
		},
		{
			228,
			91,
			252
		},
		{
			146,
			376,
			50
		},
		{
			146,
			376,
			50
		},
		{
			146,
			376,
			50
		},
		{
			402,
			140,
			150
		},
		{
			327,
			140,
			150
		},
		{
			252,
			140,
			150
		},
		{
			177,
			140,
			150
		},
		{
			102,
			140,
			150
		},
		{
			27,
			140,
			150
		}
	};

	/// <summary>
	/// Draws a texture region with float zoom. Doubling and the 2D offset are applied to the
	/// position before the no == -1 check. A cutx of -1 means the whole texture. cenx and ceny are
	/// doubled, but the centre passed on is half the cut size.
	/// </summary>
	private void SprReqSubF(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, float zoomx, float zoomy, int turn, int pri, int flg, int alpha, int rgb_alpha)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += this.shared_data.sys_2d_ofs_x;
		y += this.shared_data.sys_2d_ofs_y;
		if (no == -1)
		{
			return;
		}
		if (cutx == -1)
		{
			cutx = 0;
			cuty = 0;
			sizex = this.tex_getWidth(no);
			sizey = this.tex_getHeight(no);
		}
		if (this.draw_cut_bai_flg != 0)
		{
			cutx *= 2;
			cuty *= 2;
			sizex *= 2;
			sizey *= 2;
			cenx *= 2;
			ceny *= 2;
		}
		float col_a = 1f;
		float f = 1f;
		float col_r = f;
		float col_b = f;
		float col_g = f;
		// rgb_alpha is a brightness percentage applied equally to red, green and blue; for
		// example, 50 gives 0.5 on each channel.
		if (rgb_alpha != 100)
		{
			float rgb_rate = (float)rgb_alpha / 100f;
			col_b = rgb_rate;
			col_g = rgb_rate;
			col_r = rgb_rate;
		}
		// flg is only reinterpreted at full alpha. 4096 becomes 16; 8192 is kept but forces all
		// channels to 0.3, overriding rgb_alpha; any other value is cleared to 0. Below 100 the
		// caller's flg passes through unchanged.
		if (alpha != 100)
		{
			col_a = (float)alpha / 100f;
		}
		else if (flg == 4096)
		{
			flg = 16;
		}
		else if (flg == 8192)
		{
			float gray = 0.3f;
			col_b = gray;
			col_g = gray;
			col_r = gray;
		}
		else
		{
			flg = 0;
		}
		Color color = new Color(col_r, col_g, col_b, col_a);
		// All four corners get the same colour, and the rotation centre is the middle of the
		// possibly doubled cut.
		this.drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx, zoomy, turn, sizex / 2, sizey / 2, color, color, color, color, flg, this.shared_data.sprite_hanten_flg);
	}

	/// <summary>
	/// Like SprReqSubF, but the tint is a packed 0xRRGGBB colour instead of a brightness
	/// percentage. There is no 8192 branch, so at full alpha any flag other than 4096 becomes 0.
	/// </summary>
	private void SprReqSubRGB(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, float zoomx, float zoomy, int turn, int pri, int flg, int alpha, int rgb)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += this.shared_data.sys_2d_ofs_x;
		y += this.shared_data.sys_2d_ofs_y;
		if (no == -1)
		{
			return;
		}
		if (cutx == -1)
		{
			cutx = 0;
			cuty = 0;
			sizex = this.tex_getWidth(no);
			sizey = this.tex_getHeight(no);
		}
		if (this.draw_cut_bai_flg != 0)
		{
			cutx *= 2;
			cuty *= 2;
			sizex *= 2;
			sizey *= 2;
			cenx *= 2;
			ceny *= 2;
		}
		float a = 1f;
		// Each channel is one byte scaled to 0-1. For example, rgb 16776960 gives red 255 and
		// green 255, so (1, 1, 0).
		float col_r = (float)(rgb >> 16 & 255) / 255f;
		float col_g = (float)(rgb >> 8 & 255) / 255f;
		float col_b = (float)(rgb & 255) / 255f;
		if (alpha != 100)
		{
			a = (float)alpha / 100f;
		}
		else if (flg == 4096)
		{
			flg = 16;
		}
		else
		{
			flg = 0;
		}
		Color color = new Color(col_r, col_g, col_b, a);
		this.drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx, zoomy, turn, sizex / 2, sizey / 2, color, color, color, color, flg, this.shared_data.sprite_hanten_flg);
	}

	/// <summary>
	/// Draws with two colours: the first two corner slots of drawImage get the first colour and the
	/// last two get the second. Zoom arrives as whole percentages and is divided by 100, so 150
	/// gives 1.5.
	/// </summary>
	private void SprReqSubGrad(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg, int alpha, int alpha2, int rgb_alpha, int rgb_alpha2)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += this.shared_data.sys_2d_ofs_x;
		y += this.shared_data.sys_2d_ofs_y;
		if (no == -1)
		{
			return;
		}
		if (cutx == -1)
		{
			cutx = 0;
			cuty = 0;
			sizex = this.tex_getWidth(no);
			sizey = this.tex_getHeight(no);
		}
		if (this.draw_cut_bai_flg != 0)
		{
			cutx *= 2;
			cuty *= 2;
			sizex *= 2;
			sizey *= 2;
			cenx *= 2;
			ceny *= 2;
		}
		float a = 1f;
		float col2_a = 1f;
		float col2_r = 1f;
		float col2_b = col2_r;
		float col_r = col2_r;
		float col_g = col2_r;
		float col_b = col2_r;
		float col2_g = col2_r;
		if (rgb_alpha != 100)
		{
			float rgb_rate = (float)rgb_alpha / 100f;
			col_b = rgb_rate;
			col_g = rgb_rate;
			col_r = rgb_rate;
		}
		if (rgb_alpha2 != 100)
		{
			float rgb_rate2 = (float)rgb_alpha2 / 100f;
			col2_b = rgb_rate2;
			col2_g = rgb_rate2;
			col2_r = rgb_rate2;
		}
		// alpha2 is only read when alpha is below or above 100; at alpha 100 the second colour
		// stays fully opaque.
		if (alpha != 100)
		{
			a = (float)alpha / 100f;
			col2_a = (float)alpha2 / 100f;
		}
		else if (flg == 4096)
		{
			flg = 16;
		}
		else if (flg == 8192)
		{
			float gray = 0.3f;
			col2_b = gray;
			col2_g = gray;
			col2_r = gray;
			col_b = gray;
			col_g = gray;
			col_r = gray;
		}
		else
		{
			flg = 0;
		}
		Color color = new Color(col_r, col_g, col_b, a);
		Color color2 = new Color(col2_r, col2_g, col2_b, col2_a);
		this.drawImage(no, x, y, cutx, cuty, sizex, sizey, (float)zoomx / 100f, (float)zoomy / 100f, turn, sizex / 2, sizey / 2, color, color, color2, color2, flg, this.shared_data.sprite_hanten_flg);
	}

	/// <summary>
	/// Draws a cut of an image slot. Unlike SprReqSubF, it scales the cut before adding the offset,
	/// always uses white and flag 0, and does nothing when the slot's handle is -1.
	/// </summary>
	private void IdrawImageNumCut(int img_no, int x, int y, int px, int py, int sx, int sy)
	{
		float zoom = 1f;
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		if (this.draw_cut_bai_flg != 0)
		{
			px *= 2;
			py *= 2;
			sx *= 2;
			sy *= 2;
		}
		x += this.shared_data.sys_2d_ofs_x;
		y += this.shared_data.sys_2d_ofs_y;
		int cen_x = 0;
		int cen_y = 0;
		// The low two bits of trans_mode pick a quarter turn. For example, trans_mode 6 gives 6 &
		// 3 = 2, so 180 degrees about the cut's middle; with no turn the centre stays at 0, 0.
		int rotation = this.gameLibWork.trans_mode & 3;
		if (rotation != 0)
		{
			rotation *= 90;
			cen_x = sx / 2;
			cen_y = sy / 2;
		}
		if (this.shared_data.all_img[img_no] != -1)
		{
			Color tl = Color.white;
			if (this.chr_draw_scale_half_flg != 0)
			{
				zoom = 0.5f;
			}
			this.drawImage(this.shared_data.all_img[img_no], x, y, px, py, sx, sy, zoom, zoom, rotation, cen_x, cen_y, tl, tl, tl, tl, 0, this.shared_data.sprite_hanten_flg);
		}
	}

	private void java__drawImageNum(int img_no, int x, int y)
	{
		// The whole image, with its top-left corner at x, y.
		this.IdrawImageNumCut(img_no, x, y, 0, 0, this.Iget_image_width(img_no), this.Iget_image_height(img_no));
	}

	/// <summary>
	/// Loads a raw image into slot imgIdx, optionally overlays a palette, and registers its pattern
	/// rows. Any exception, such as a short table or an index past an array, ends the load silently
	/// and keeps whatever was already written.
	/// </summary>
	private void java_image_ptn_set_file(gameSystem.GameLib app, string file, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int cen_flg)
	{
        int cut_cen_idx = this.shared_data.cut_cen_idx;
        try
		{
			this.Iimage_free(imgIdx);
			int read_size;
			byte[] img_buf = sysFile.fread_buff(file, out read_size, gameSystem.japan, 0);
			if (read_size > 0)
			{
				// A pal of 120 keeps the image's own bytes. Otherwise the palette file's bytes are
				// copied over img_buf starting at offset 41, one byte for each byte read.
				if (pal != 120)
				{
					string path = string.Format("set_{0:D3}", 9999 + pal);
					byte[] pal_buf = sysFile.fread_buff(path, out read_size, gameSystem.japan, 0);
					if (read_size > 0)
					{
						for (int i = 0; i < read_size; i++)
						{
							img_buf[41 + i] = pal_buf[i];
						}
					}
				}
				this.shared_data.all_img[imgIdx] = this.makeTexture(imgIdx, img_buf, 1);
				// Pattern rows are 4 entries (cut x, y, width, height), or 6 when cen_flg is set.
				// In that case the last two entries of each row are halved into efe_tex_center.
				// all_idx[ptnIdx + row] gets the image slot and all_ptn[ptnIdx * 4 + ...] gets the
				// rectangle.
				if (this.shared_data.all_img[imgIdx] != -1 && ptnTbl != null)
				{
					if (ptnIdx != -1 && ptnIdx < 3097)
					{
						int idx_pos = ptnIdx;
						int ptn_pos = ptnIdx * 4;
						int ptn_len = ptnTbl.Length;
						for (int i = 0; i < ptn_len; i++)
						{
							// For example, with cen_flg set and 12 entries, there are two
							// patterns; entries 4, 5, 10 and 11 go to efe_tex_center. The counter
							// is a local copy, so shared_data.cut_cen_idx itself is not advanced.
							if (cen_flg != 0)
							{
								if (i % 6 == 0)
								{
									app.all_idx[idx_pos++] = (sbyte)imgIdx;
								}
								if (i % 6 < 4)
								{
									app.all_ptn[ptn_pos++] = (short)ptnTbl[i];
								}
								else
								{
									this.shared_data.efe_tex_center[cut_cen_idx++] = (short)((int)ptnTbl[i] / 2);
								}
							}
							else
							{
								if (i % 4 == 0)
								{
									app.all_idx[idx_pos++] = (sbyte)imgIdx;
								}
								app.all_ptn[ptn_pos++] = (short)ptnTbl[i];
							}
						}
					}
				}
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// PNG version of java_image_ptn_set_file, with no palette step. Its pattern registration is
	/// the same: rows of 4 entries, or 6 with the last two halved into efe_tex_center.
	/// </summary>
	private void java_image_ptn_set_file_png(gameSystem.GameLib app, string file, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int cen_flg)
	{
        int cut_cen_idx = this.shared_data.cut_cen_idx;
        try
		{
			this.Iimage_free(imgIdx);
			// Outside the Japanese version, names starting with "set" first try an "e"-prefixed
			// file and fall back to the plain name if that returns -1.
			if (!gameSystem.japan)
			{
				if (file.IndexOf("set") == 0)
				{
					string fname = "e" + file;
					this.shared_data.all_img[imgIdx] = this.makeTexture_png(imgIdx, fname, 1);
					if (this.shared_data.all_img[imgIdx] == -1)
					{
						this.shared_data.all_img[imgIdx] = this.makeTexture_png(imgIdx, file, 1);
					}
				}
				else
				{
					this.shared_data.all_img[imgIdx] = this.makeTexture_png(imgIdx, file, 1);
				}
			}
			else
			{
				this.shared_data.all_img[imgIdx] = this.makeTexture_png(imgIdx, file, 1);
			}
			this.img_load_type[imgIdx] = 1;
			if (this.shared_data.all_img[imgIdx] != -1 && ptnTbl != null)
			{
				if (ptnIdx != -1 && ptnIdx < 3097)
				{
					int idx_pos = ptnIdx;
					int ptn_pos = ptnIdx * 4;
					int ptn_len = ptnTbl.Length;
					for (int i = 0; i < ptn_len; i++)
					{
						if (cen_flg != 0)
						{
							if (i % 6 == 0)
							{
								app.all_idx[idx_pos++] = (sbyte)imgIdx;
							}
							if (i % 6 < 4)
							{
								app.all_ptn[ptn_pos++] = (short)ptnTbl[i];
							}
							else
							{
								this.shared_data.efe_tex_center[cut_cen_idx++] = (short)((int)ptnTbl[i] / 2);
							}
						}
						else
						{
							if (i % 4 == 0)
							{
								app.all_idx[idx_pos++] = (sbyte)imgIdx;
							}
							app.all_ptn[ptn_pos++] = (short)ptnTbl[i];
						}
					}
				}
			}
		}
		catch (Exception)
		{
		}
	}

	public string get_data_bundle_name(string fname)
	{
		return null;
	}

	/// <summary>
	/// The directory string is joined to "data00.bin" with no separator, so it must already end
	/// with one.
	/// </summary>
	public string get_bgm_bundle_name()
	{
		string bin_name = "data" + string.Format("{0:D2}", 0) + ".bin";
		string dir_path;
		if (this.storage_mode == 1)
		{
			dir_path = this.sdcard_path;
		}
		else
		{
			dir_path = this.mem_path;
		}
		return dir_path + bin_name;
	}

	/// <summary>
	/// Same as get_bgm_bundle_name, but the file is "data02.bin".
	/// </summary>
	public string get_bvoice_bundle_name()
	{
		string bin_name = "data" + string.Format("{0:D2}", 2) + ".bin";
		string dir_path;
		if (this.storage_mode == 1)
		{
			dir_path = this.sdcard_path;
		}
		else
		{
			dir_path = this.mem_path;
		}
		return dir_path + bin_name;
	}

	private void vib_set()
	{
		this.gameLibWork.vib_cnt = 1;
	}

	private bool drawAtPointMapBuff_Write_id_init()
	{
		return true;
	}

	private void drawAtPointMapBuff_Write_id_end()
	{
	}

	private void SprReqSort(int st, int ed)
	{
	}

	private void SprReqTrans(int st, int ed, int mode)
	{
	}

	/// <summary>
	/// A keta of 10 or more means pad on the right to width keta % 10; a smaller keta pads on the
	/// left. For example, "ab" with 14 gives "ab  " and with 4 gives "  ab". Longer strings are not
	/// cut, and 20 adds nothing.
	/// </summary>
	private string StrKeta(gameSystem.GameLib app, string str, int keta)
	{
		int left_align = 0;
		if (keta >= 10)
		{
			left_align = 1;
			keta %= 10;
		}
		int length = str.Length;
		for (int i = length; i < keta; i++)
		{
			if (left_align != 0)
			{
				str += " ";
			}
			else
			{
				str = " " + str;
			}
		}
		return str;
	}

	/// <summary>
	/// Builds a zero-padded number by adding 10 to the power keta and dropping the leading 1. For
	/// example, 42 with keta 5 gives 100042, then "00042". If num already has keta digits or more,
	/// its leading digit is lost: 123456 with 5 gives "23456".
	/// </summary>
	private string NumKeta(gameSystem.GameLib app, int num, int keta)
	{
		int left_align = 0;
		if (keta >= 10)
		{
			left_align = 1;
			keta %= 10;
		}
		string num_str;
		if (left_align == 0)
		{
			// A negative number gives up one digit to the minus sign. For example, -42 with keta 5
			// uses 42 + 10000 = 10042 and returns "-0042".
			if (num < 0)
			{
				num *= -1;
				keta--;
				num_str = string.Empty + (num + gameSystem.num_keta_tbl[keta]);
				num_str = "-" + num_str.Substring(1);
			}
			else
			{
				num_str = string.Empty + (num + gameSystem.num_keta_tbl[keta]);
				if (keta != 0)
				{
					num_str = num_str.Substring(1);
				}
			}
		}
		else
		{
			if (num < 0)
			{
				keta--;
			}
			num_str = this.nums + num;
			num_str = num_str.Substring(9 - keta);
		}
		return num_str;
	}

	// joyCnt, the keys that move a cursor: those pressed this frame (pad keys and touch areas
	// alike), then, while they stay held, all held keys once 8 frames have passed and every 4
	// frames after, as the pad cursor repeats (dim_key_move_ctrl).
	private void key_make(gameSystem.GameLib app)
	{
		// Both a new press and releasing every key reset the count. With nothing held, joyNowTrg
		// is 0, so joyCnt is cleared.
		if (app.joyNowTrg != 0L || app.joy == 0L)
		{
			app.joyCnt = app.joyNowTrg;
			app.joyCnt_cnt = 0;
		}
		else if (++app.joyCnt_cnt >= 8)
		{
			app.joyCnt = app.joy;
			app.joyCnt_cnt = 4;
		}
		else
		{
			app.joyCnt = 0L;
		}
	}

	/// <summary>
	/// Applies the same doubling and 2D offset as the sprite routines, then hands off to the
	/// three-argument drawString overload.
	/// </summary>
	private void drawString(string str, int x, int y, int pri, int buff_mode)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += this.shared_data.sys_2d_ofs_x;
		y += this.shared_data.sys_2d_ofs_y;
		this.drawString(str, x, y);
	}

	/// <summary>
	/// The texture goes into slot 80 + idx, the range FontReq searches, and its handle is kept in
	/// sys_tex_font[idx].
	/// </summary>
	public void image_set_tbl(int idx)
	{
		string tex_name;
		if (gameSystem.japan)
		{
			tex_name = this.texture_tbl[idx];
		}
		else
		{
			tex_name = this.e_texture_tbl[idx];
		}
		if (idx == 17)
		{
			tex_name += "1";
		}
        this.shared_data.sys_tex_font[idx] = this.makeTexture_png(80 + idx, tex_name, 1);
    }

	private void app_image_load()
	{
		// The tables hold the first 10 of the 17 images that app_image_delate frees.
		for (int i = 0; i < texture_tbl.Length; i++)
		{
			this.image_set_tbl(i);
		}
	}

	/// <summary>
	/// Each freed slot is set to -1, the value the draw code treats as not loaded, and the resource
	/// unload request flag is raised.
	/// </summary>
	private void app_image_delate(gameSystem.GameLib app)
	{
		for (int i = 0; i < 17; i++)
		{
			this.deleteTexture2(this.shared_data.sys_tex_font[i]);
			this.shared_data.sys_tex_font[i] = -1;
			GSYS.res_unload_req_flg = 1;
		}
	}

	/// <summary>
	/// Returns -1 when slots 80-297 of tex_tbl are all taken; otherwise loads the named font into
	/// the first free slot.
	/// </summary>
	private int FontReq(int idx)
	{
		int result = -1;
		int i;
		for (i = 80; i < 298; i++)
		{
			if (this.tex_tbl[i] == null)
			{
				break;
			}
		}
		if (i < 298)
		{
			if (gameSystem.japan)
			{
				result = this.makeTexture(i, this.texture_tbl[idx], 1);
			}
			else
			{
				result = this.makeTexture(i, this.e_texture_tbl[idx], 1);
			}
		}
		return result;
	}

	private void FontFree(int no)
	{
		this.deleteTexture(no);
	}

	/// <summary>
	/// alpha_flg 1 halves the alpha and 2 requests flag 4096. hanten sets the sprite flip flag only
	/// for this draw, then sets it to 0 rather than restoring the earlier value.
	/// </summary>
	private void drawTex3D_old(gameSystem.GameLib _p_app, int img_idx, int x, int y, int z, int alpha_flg, int size, int ang, int hanten, int pri)
	{
		int img = img_idx * 4;
		int img_idx2 = (int)_p_app.all_idx[img_idx];
		int alpha = 100;
		int flg = 0;
		if (alpha_flg == 1)
		{
			alpha = 50;
		}
		if (alpha_flg == 2)
		{
			flg = 4096;
		}
		if (hanten != 0)
		{
			this.shared_data.sprite_hanten_flg = 1;
		}
		this.draw_ptn_sub2(_p_app, img_idx, x, y, size, size, flg, alpha, 100, 0, 0, 0, 0, ang, pri);
		if (hanten != 0)
		{
			this.shared_data.sprite_hanten_flg = 0;
		}
	}

	/// <summary>
	/// A pattern number indexes all_idx for its image slot and all_ptn at ptn * 4 for its cut. For
	/// example, pattern 5 reads all_ptn[20..23]. The of* offsets are added to that rectangle, and
	/// the draw is skipped if the image is not loaded.
	/// </summary>
	private void draw_ptn_sub2(gameSystem.GameLib _p_app, int ptn, int x, int y, int zoomx, int zoomy, int flg, int alpha, int rgb_alpha, int ofx, int ofy, int ofw, int ofh, int deg, int pri)
	{
		int idx = ptn * 4;
		int img_idx = (int)_p_app.all_idx[ptn];
		if (this.shared_data.all_img[img_idx] == -1)
		{
			return;
		}
		int scale = 1;
		int cutx = _p_app.all_ptn[idx] + ofx;
		int cuty = _p_app.all_ptn[idx + 1] + ofy;
		int sizex = _p_app.all_ptn[idx + 2] + ofw;
		int sizey = _p_app.all_ptn[idx + 3] + ofh;
		this.SprReqSub(this.shared_data.all_img[img_idx], x, y, cutx, cuty, sizex, sizey, 0, 0, zoomx * scale, zoomy * scale, deg, pri, flg, alpha, rgb_alpha);
	}

	/// <summary>
	/// Same lookup as draw_ptn_sub2, but it passes float zoom straight to SprReqSubF.
	/// </summary>
	private void draw_ptn_sub2f(gameSystem.GameLib _p_app, int ptn, int x, int y, float zoomx, float zoomy, int flg, int alpha, int rgb_alpha, int ofx, int ofy, int ofw, int ofh, int deg, int pri)
	{
		int idx = ptn * 4;
		int img_idx = (int)_p_app.all_idx[ptn];
		if (this.shared_data.all_img[img_idx] == -1)
		{
			return;
		}
		int scale = 1;
		int cutx = _p_app.all_ptn[idx] + ofx;
		int cuty = _p_app.all_ptn[idx + 1] + ofy;
		int sizex = _p_app.all_ptn[idx + 2] + ofw;
		int sizey = _p_app.all_ptn[idx + 3] + ofh;
		this.SprReqSubF(this.shared_data.all_img[img_idx], x, y, cutx, cuty, sizex, sizey, 0, 0, zoomx, zoomy, deg, pri, flg, alpha, rgb_alpha);
	}

	/// <summary>
	/// Same lookup as draw_ptn_sub2, but zoom is in whole percentages, so 100 gives 1, and the tint
	/// is a packed rgb for SprReqSubRGB.
	/// </summary>
	private void draw_ptn_subRGB(gameSystem.GameLib _p_app, int ptn, int x, int y, int zoomx, int zoomy, int flg, int alpha, int rgb, int ofx, int ofy, int ofw, int ofh, int deg, int pri)
	{
		int idx = ptn * 4;
		int img_idx = (int)_p_app.all_idx[ptn];
		if (this.shared_data.all_img[img_idx] == -1)
		{
			return;
		}
		int scale = 1;
		int cutx = _p_app.all_ptn[idx] + ofx;
		int cuty = _p_app.all_ptn[idx + 1] + ofy;
		int sizex = _p_app.all_ptn[idx + 2] + ofw;
		int sizey = _p_app.all_ptn[idx + 3] + ofh;
		this.SprReqSubRGB(this.shared_data.all_img[img_idx], x, y, cutx, cuty, sizex, sizey, 0, 0, (float)zoomx / 100f, (float)zoomy / 100f, deg, pri, flg, alpha, rgb);
	}

	/// <summary>
	/// alpha_mode 0 draws with flag 1, mode 1 with flag 2, and any other mode with flag 3.
	/// </summary>
	private void fillRectHalfAng(int x, int y, int z, int wh, int ht, int color, int ang)
	{
		if (this.shared_data.alpha_mode == 0)
		{
			this.fillRectPolyAng(x, y, z, wh, ht, color, 1, ang);
		}
		else if (this.shared_data.alpha_mode == 1)
		{
			this.fillRectPolyAng(x, y, z, wh, ht, color, 2, ang);
		}
		else
		{
			this.fillRectPolyAng(x, y, z, wh, ht, color, 3, ang);
		}
	}

	private void drawRectHalf(int x, int y, int z, int w, int h, int color, int ang)
	{
		this.drawRectPolyAng(x, y, z, w, h, color, 1, ang);
	}

	/// <summary>
	/// Outlines a rectangle whose corners run top-left, top-right, bottom-right, bottom-left,
	/// optionally turned about its centre. The centre uses w &gt;&gt; 1, so odd sizes round down.
	/// </summary>
	private void drawRectPolyAng(int x, int y, int z, int w, int h, int color, int flg, int ang)
	{
		int[] corner_pos = new int[]
		{
			x,
			y,
			x + w,
			y,
			x + w,
			y + h,
			x,
			y + h
		};
		// The angle is brought into 0-359 first; for example, -90 becomes 270. An angle of 0 skips
		// the rotation.
		if (ang != 0)
		{
			while (ang >= 360)
			{
				ang -= 360;
			}
			while (ang < 0)
			{
				ang += 360;
			}
			this.e_pos[0] = corner_pos[0];
			this.e_pos[1] = corner_pos[1];
			this.spr_rotate2(ang, x + (w >> 1), y + (h >> 1), this.e_pos);
			corner_pos[0] = this.e_pos[0];
			corner_pos[1] = this.e_pos[1];
			this.e_pos[0] = corner_pos[2];
			this.e_pos[1] = corner_pos[3];
			this.spr_rotate2(ang, x + (w >> 1), y + (h >> 1), this.e_pos);
			corner_pos[2] = this.e_pos[0];
			corner_pos[3] = this.e_pos[1];
			this.e_pos[0] = corner_pos[4];
			this.e_pos[1] = corner_pos[5];
			this.spr_rotate2(ang, x + (w >> 1), y + (h >> 1), this.e_pos);
			corner_pos[4] = this.e_pos[0];
			corner_pos[5] = this.e_pos[1];
			this.e_pos[0] = corner_pos[6];
			this.e_pos[1] = corner_pos[7];
			this.spr_rotate2(ang, x + (w >> 1), y + (h >> 1), this.e_pos);
			corner_pos[6] = this.e_pos[0];
			corner_pos[7] = this.e_pos[1];
		}
		// The four edges join consecutive corners, and the last one closes back to the first.
		this.drawLinePoly(corner_pos[0], corner_pos[1], corner_pos[2], corner_pos[3], z, color, flg);
		this.drawLinePoly(corner_pos[2], corner_pos[3], corner_pos[4], corner_pos[5], z, color, flg);
		this.drawLinePoly(corner_pos[4], corner_pos[5], corner_pos[6], corner_pos[7], z, color, flg);
		this.drawLinePoly(corner_pos[6], corner_pos[7], corner_pos[0], corner_pos[1], z, color, flg);
	}

	/// <summary>
	/// Only alpha_mode 0 and 1 draw anything; any other mode leaves the circle undrawn.
	/// </summary>
	private void fillCircleHalf(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
	{
		if (this.shared_data.alpha_mode == 0)
		{
			this.fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
		}
		else if (this.shared_data.alpha_mode == 1)
		{
			this.fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
		}
	}

	/// <summary>
	/// Fills an ellipse as a round rect whose corner size equals its full width and height, with
	/// the box centred on x, y.
	/// </summary>
	private void _fillCircle(int x, int y, int rx, int ry)
	{
		this.fillRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
	}

	/// <summary>
	/// Only alpha_mode 0 and 1 draw anything, as in fillCircleHalf.
	/// </summary>
	private void drawCircleHalf(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
	{
		if (this.shared_data.alpha_mode == 0)
		{
			this.drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
		}
		else if (this.shared_data.alpha_mode == 1)
		{
			this.drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
		}
	}

	private void _drawCircle(int x, int y, int rx, int ry)
	{
		this.drawRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
	}

	private void fillRoundRectHalf(int w, int h, int rw, int rh, int x, int y, int z, int color)
	{
		this.fillRoundRectPoly(w, h, rw, rh, x, y, z, color, 1);
	}

	/// <summary>
	/// Corner sizes are clamped to the box and halved into radii. Three bands are filled, then four
	/// quarter circles. For example, w 100, h 40, rw 20, rh 20 give radius 10: a top band 80 by 10,
	/// a middle band 100 by 20 and a bottom band 80 by 10.
	/// </summary>
	private void fillRoundRectPoly(int w, int h, int rw, int rh, int x, int y, int z, int color, int flg)
	{
		if (rw > w)
		{
			rw = w;
		}
		if (rh > h)
		{
			rh = h;
		}
		int rad_x = rw / 2;
		int rad_y = rh / 2;
		this.fillRectPoly(x + rad_x, y, z, w - rw, rad_y, color, flg);
		this.fillRectPoly(x, y + rad_y, z, w, h - rh, color, flg);
		this.fillRectPoly(x + rad_x, y + h - rad_y, z, w - rw, rad_y, color, flg);
		// Each arc's degree range matches its corner: 180-269 top-left, 270-359 top-right, 0-89
		// bottom-right and 90-179 bottom-left. The bottom centres sit one pixel up at y + h -
		// rad_y - 1.
		this.fillCirclePoly(rad_x, rad_y, x + rad_x, y + rad_y, z, color, 180, 269, flg);
		this.fillCirclePoly(rad_x, rad_y, x + w - rad_x, y + rad_y, z, color, 270, 359, flg);
		this.fillCirclePoly(rad_x, rad_y, x + w - rad_x, y + h - rad_y - 1, z, color, 0, 89, flg);
		this.fillCirclePoly(rad_x, rad_y, x + rad_x, y + h - rad_y - 1, z, color, 90, 179, flg);
	}

	private void drawRoundRectHalf(int w, int h, int rw, int rh, int x, int y, int z, int color)
	{
		this.drawRoundRectPoly(w, h, rw, rh, x, y, z, color, 1);
	}

	/// <summary>
	/// Outline version of fillRoundRectPoly. It draws four straight edges between the rounded
	/// corners, then the same four arcs.
	/// </summary>
	private void drawRoundRectPoly(int w, int h, int rw, int rh, int x, int y, int z, int color, int flg)
	{
		if (rw > w)
		{
			rw = w;
		}
		if (rh > h)
		{
			rh = h;
		}
		int rad_x = rw / 2;
		int rad_y = rh / 2;
		this.drawLinePoly(x + rad_x, y, x + w - rad_x, y, z, color, flg);
		this.drawLinePoly(x + w, y + rad_y, x + w, y + h - rad_y, z, color, flg);
		this.drawLinePoly(x + w - rad_x, y + h, x + rad_x, y + h, z, color, flg);
		this.drawLinePoly(x, y + h - rad_y, x, y + rad_y, z, color, flg);
		this.drawCirclePoly(rad_x, rad_y, x + rad_x, y + rad_y, z, color, 180, 269, flg);
		this.drawCirclePoly(rad_x, rad_y, x + w - rad_x, y + rad_y, z, color, 270, 359, flg);
		this.drawCirclePoly(rad_x, rad_y, x + w - rad_x, y + h - rad_y - 1, z, color, 0, 89, flg);
		this.drawCirclePoly(rad_x, rad_y, x + rad_x, y + h - rad_y - 1, z, color, 90, 179, flg);
	}

	/// <summary>
	/// color is packed 0xRRGGBB. alpha_mode 0 draws at half alpha with normal blending; any other
	/// mode draws opaque with additive blending.
	/// </summary>
	private void drawLineHalf(int x, int y, int x2, int y2, int z, int color)
	{
		if (this.shared_data.alpha_mode == 0)
		{
			this.drawLine((float)x, (float)y, (float)x2, (float)y2, new Color((float)(color >> 16 & 255) / 255f, (float)(color >> 8 & 255) / 255f, (float)(color & 255) / 255f, 0.5f), 1f, Glb.Def.SPR_BLEND_NORMAL);
		}
		else
		{
			this.drawLine((float)x, (float)y, (float)x2, (float)y2, new Color((float)(color >> 16 & 255) / 255f, (float)(color >> 8 & 255) / 255f, (float)(color & 255) / 255f, 1f), 1f, Glb.Def.SPR_BLEND_ADD);
		}
	}

	/// <summary>
	/// Unlike the sprite routines, width and height are doubled together with the position. The
	/// colour comes from req_col2.
	/// </summary>
	private void drawRect(float x, float y, float w, float h)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2f;
			y *= 2f;
			w *= 2f;
			h *= 2f;
		}
		x += (float)this.shared_data.sys_2d_ofs_x;
		y += (float)this.shared_data.sys_2d_ofs_y;
		this.drawRect(x, y, w, h, this.req_col2);
	}

	/// <summary>
	/// Reads a little-endian 16-bit value. For example, bytes 0x34, 0x12 give 4660, and 0xFF, 0xFF
	/// give 65535, which the short cast turns into -1.
	/// </summary>
	private short get_s_data_buff(byte[] buff, int pos)
	{
		return (short)((int)(buff[pos] & byte.MaxValue) + (int)buff[pos + 1] * 256);
	}

	/// <summary>
	/// Writes the low byte first, matching get_s_data_buff; only the low 16 bits of data are kept.
	/// </summary>
	private void set_s_data_buff(int data, byte[] buff, int pos)
	{
		for (int i = 0; i < 2; i++)
		{
			buff[pos + i] = (byte)(data >> i * 8 & 255);
		}
	}

	/// <summary>
	/// Little-endian 32-bit read. The four bytes never overlap, so + and | act alike, and the top
	/// byte sets the sign.
	/// </summary>
	private int get_i_data_buff(byte[] buff, int pos)
	{
		return (int)(buff[pos] & byte.MaxValue) + ((int)(buff[pos + 1] & byte.MaxValue) << 8) | (int)(buff[pos + 2] & byte.MaxValue) << 16 | (int)buff[pos + 3] << 24;
	}

	private void set_i_data_buff(int data, byte[] buff, int pos)
	{
		for (int i = 0; i < 4; i++)
		{
			buff[pos + i] = (byte)(data >> i * 8 & 255);
		}
	}

	private float toRadians(float f)
	{
		return (float)((double)f * 3.141592653589793 / 180.0);
	}

	// Turns the point pos[0], pos[1] by ang degrees about (cx, cy), the way roll_vert turns sprite corners.
	private void spr_rotate2(int ang, int cx, int cy, int[] pos)
	{
		double r = (double)this.toRadians((float)ang);
		int px = pos[0] - cx;
		int py = pos[1] - cy;
		// For example, ang 90 about (0, 0) turns (10, 0) into (0, -10): cos is 0, and sin 1 gives
		// -10 for y.
		pos[0] = cx + (int)Math.Round((double)px * Math.Cos(r) + (double)py * Math.Sin(r));
		pos[1] = cy + (int)Math.Round(-(double)px * Math.Sin(r) + (double)py * Math.Cos(r));
	}

	private int j_abs(int num)
	{
		if (num < 0)
		{
			num *= -1;
		}
		return num;
	}

	/// <summary>
	/// Parses the "sjis" file as whitespace-separated hex tokens that alternate code then
	/// character. For example, "8141" then "3001" adds key 0x8141 with char U+3001. The file is
	/// always read with the Japanese flag.
	/// </summary>
	public void sjis_tbl_set()
	{
		int want_char = 0;
		int file_size;
		byte[] file_buf = sysFile.fread_buff("sjis", out file_size, true, 0);
		StringBuilder stringBuilder = new StringBuilder();
		int sjis_code = 0;
		char c = '\0';
		if (gameSystem.sjis_set_flg == 0 && file_size > 0)
		{
			gameSystem.sjis_set_flg = 1;
            for (int i = 0; i < file_size; i++)
			{
				// Tab, CR and LF end a token, and empty tokens between separators are skipped.
				if (file_buf[i] != 9 && file_buf[i] != 13 && file_buf[i] != 10)
				{
                    stringBuilder.Append((char)file_buf[i]);
				}
				else if (stringBuilder.Length > 0)
				{
					if (want_char == 0)
					{
						sjis_code = Convert.ToInt32(stringBuilder.ToString(), 16);
						want_char = 1;
					}
					else
					{
						c = (char)Convert.ToInt32(stringBuilder.ToString(), 16);
						// Hashtable.Add throws on a repeated code, and nothing here catches it, so
						// each code must appear once in the file.
						this.uni.Add(sjis_code, c);
						want_char = 0;
					}
					stringBuilder.Length = 0;
				}
			}
			// A last value with no trailing newline is still paired with the code read before it.
			if (stringBuilder.Length > 0)
			{
				c = (char)Convert.ToInt32(stringBuilder.ToString(), 16);
				this.uni.Add(sjis_code, c);
			}
		}
	}

	/// <summary>
	/// length counts bytes, not characters. Codes missing from uni are dropped from the result.
	/// </summary>
	private string sjis_to_unicode(sbyte[] buff, int start, int length)
	{
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < length && start + i < buff.Length; i++)
		{
			byte lead_byte = (byte)buff[start + i];
			// Bytes 0x80-0x9F and 0xE0-0xFF start a two-byte code that also takes the next byte.
			// For example, 0x82, 0xA0 gives key 0x82A0; other bytes are looked up alone.
			if (lead_byte >= 128 && (lead_byte < 160 || lead_byte >= 224))
			{
				byte trail_byte = (byte)buff[start + i + 1];
				i++;
				int key = (int)lead_byte << 8 | (int)trail_byte;
				if (this.uni.ContainsKey(key))
				{
					char uni_char = (char)this.uni[key];
					stringBuilder.Append(uni_char);
				}
				continue;
			}
			int key2 = (int)lead_byte;
			if (this.uni.ContainsKey(key2))
			{
				stringBuilder.Append(this.uni[key2]);
			}
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// game_end_flg 2 opens the prompt, 3 takes input, 4 means it was answered "no" or the title
	/// fade finished, and 5 runs the fade to the title. The phase checks choose between quitting
	/// the app (phases 5, 6, 7) and returning to the title.
	/// </summary>
	private void draw_end_dialog(gameSystem.GameLib app)
	{
		bool csr_moved = false;
		int win_y = 205;
		// On the opening frame the cursor starts on button 1, which shows "いいえ".
		if (app.game_end_flg == 2)
		{
			this.news_window_release();
			this.gameLibWork.end_idx = 1;
			this.icade_key_csr_init();
		}
		if (app.game_end_flg >= 2)
		{
			// curTim cycles 0, 1, 2 as sysTim counts frames of the dialog.
			app.sysTim++;
			app.curTim = app.sysTim % 3;
			if (app.game_end_flg >= 2)
			{
				this.setFont(0, 24);
				this.__setColor(app, 0);
				this._fillRect(0, 0, 960, 640);
				int h = 150;
				int w = 90;
				this.window_draw(app, 8, 205, 944, 230, 64, 0, 100);
				app.end_idx = (byte)this.icade_key_csr_get((int)app.end_idx);
				this.__setColor(app, 16777215);
				if (app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6)
				{
					if (gameSystem.japan)
					{
						this.drawStringCenter("ゲームを終了しますか？", 480, win_y + 22);
					}
					else
					{
						this.drawStringCenter("End game?", 480, win_y + 22);
					}
				}
				else
				{
					if (gameSystem.japan)
					{
						this.drawStringCenter("タイトルに戻りますか？", 480, win_y + 22);
					}
					else
					{
						this.drawStringCenter("Return to title?", 480, win_y + 22);
					}
					this.__setColor(app, 16728878);
					this.drawStringCenter("ご利用端末や端末内環境によって、アプリの起動や中断からのゲーム再開時、", 480, 550);
					this.drawStringCenter("データの読み込みに多少時間がかかる場合があります。", 480, 578);
				}
				// Button x is 8 + 191 + (1 - i) * 336, so button 0 ("はい") is at 535 and button 1
				// at 199. Each is 110 wide, with its label centred 55 in. The cursor highlight
				// only shows when sys_save[31] is non-zero.
				for (int i = 0; i < 2; i++)
				{
					int col_num = 0;
					int win_mode = 16;
					this.__setColor(app, 2892051);
					if (i == (int)app.end_idx && app.sys_save[31] != 0)
					{
						col_num = 0;
						win_mode |= 16384;
						this.__setColor(app, 16776960);
					}
					this.sys_key_req_num_tag(i, 1);
					this.window_draw(app, (int)(8 + this.sel_btn_pos_tbl[0, 0] + (1 - i) * this.sel_btn_pos_tbl[0, 2]), 328, (int)this.sel_btn_pos_tbl[0, 1], 70, win_mode, col_num, 100);
					this.drawString_sub(app, gameSystem.ask_str[1 - i], (int)(8 + this.sel_btn_pos_tbl[0, 0] + (1 - i) * this.sel_btn_pos_tbl[0, 2] + (int)this.sel_btn_pos_tbl[0, 1] / 2), 352, 9);
					// Registers touch areas 14 and 15 over the two buttons.
					this.sys_key_req(14 + i, (int)(8 + this.sel_btn_pos_tbl[0, 0] + (1 - i) * this.sel_btn_pos_tbl[0, 2]), 328, (int)this.sel_btn_pos_tbl[0, 1], 70, 1, 2);
				}
				if (app.game_end_flg != 5)
				{
					// Input is read only from state 3 on, so the opening frame ignores keys. Only
					// the trigger bits inside mask 49152 count, and get_sc_key_idx turns them into
					// a button index.
					if (app.game_end_flg >= 3 && (app.joyTrg & 49152L) != 0L)
					{
						int sc_key_idx = this.get_sc_key_idx(app.joyTrg & 49152L);
						if ((int)app.end_idx != sc_key_idx)
						{
							app.end_idx = (byte)sc_key_idx;
							this.icade_key_csr_set((int)app.end_idx);
							// When touch_mode is 0, a press that moves the cursor plays the move
							// sound and sets csr_moved, so the same press cannot also confirm. With any
							// other touch_mode, one press both moves and confirms.
							if ((int)this.touch_mode == 0)
							{
								this.snd_req_sub(app, 24, 1);
								csr_moved = true;
							}
						}
						if ((int)app.end_idx == sc_key_idx)
						{
							if (!csr_moved)
							{
								this.snd_req_sub(app, 25, 1);
								if (sc_key_idx == 0)
								{
									// In battle, btl_shouhi_agp_num is added into kakin_hensu,
									// that array is saved and kakin_point_update runs. The count
									// is then zeroed, so confirming again adds nothing.
									if (app.battle_flg && app.btl_shouhi_agp_num != 0)
									{
										this.sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
										this.data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
										this.kakin_point_update(app);
										app.btl_shouhi_agp_num = 0;
									}
									if (app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6)
									{
										if (gameSystem.application_quit_flg == 0)
										{
											gameSystem.application_quit_flg = 1;
										}
									}
									else
									{
										this.efe_set(app, 14, 5, 0, 0, 0);
										app.game_end_flg = 5;
									}
								}
								else
								{
									// Answering "no" closes the prompt and reactivates what the
									// current phase needs: the key cursor in phase 7, the saved
									// camera and objects in phase 13, or the battle camera in
									// phase 34.
									app.game_end_flg = 4;
									if (app.gamPha == 7)
									{
										this.sys_key_work_init();
										this.check_dem_key_csr_pos_set(app.selNum, -1);
									}
									if (app.gamPha == 13 && app.scr_hensu[299] > 0)
									{
										Project3D.FieldManager.CameraSetPosFlg(true, 1, new Vector3?(app.bk_camera_pos), new Quaternion?(app.bk_camera_rot));
										this.obj_set_active(app, true);
									}
									else if (app.gamPha == 34)
									{
										this.btl_camera_compo_active(app, true);
									}
								}
							}
						}
					}
				}
				else
				{
					this.disp_efe_ctrl(app);
					// Once the effect sets bit 128, the screen is blacked, the menu is reset if
					// open, and play moves to phase 5 with the dialog closed.
					if ((app.efe_draw_flg & 128) != 0)
					{
						this.__setColor(app, 0);
						this._fillRect(0, 0, 960, 640);
						if (app.mnuFlg != 0)
						{
							this.menu_work_init();
						}
						app.gamPha = 5;
						app.game_end_flg = 4;
						app.efe_draw_flg = 0;
					}
					else
					{
						this.efe_draw(app);
					}
				}
			}
		}
		// Moving from 2 to 3 only after drawing makes the opening frame's setup run once.
		if (app.game_end_flg == 2)
		{
			app.game_end_flg = 3;
		}
	}

	private void set_draw_pofs(float _pofs)
	{
		this.draw_pofs = _pofs;
	}

	public void init_start_draw()
	{
		this.__setColor(this.gameLibWork, 0);
		this._fillRect(0, 0, 960, 640);
		this.clip_enable_flg = false;
		// Draws sys_tex_font[17] whole at (-213, -64) with clipping off, zoomed to 1386 by 768.
		// That is the 960 by 640 screen plus 213 on each side and 64 above and below. For example,
		// a 693-wide texture gets zoom 2.
		this.SprReqSubF(this.shared_data.sys_tex_font[17], -213, -64, -1, -1, -1, -1, 0, 0, 1386f / Iget_image_width(this.shared_data.sys_tex_font[17]), 768f / Iget_image_height(this.shared_data.sys_tex_font[17]), 0, -1, 0, 100, 100);
		this.clip_enable_flg = true;
	}
}
