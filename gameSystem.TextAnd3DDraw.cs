/*
 * Queues 2D text and shapes and drives the 3D pass of a Unity scene through one shared request
 * buffer. Flat shapes and lines fill numbered slots in the parallel req_* arrays at req_cnt. Text
 * glyphs take a slot first and get their geometry later: draw_dynamic_str_tex records each glyph
 * in font_str_req_dict, and dynamic_font_pos_recalc turns it into a clipped quad with atlas UVs.
 * draw3d_start and draw3d_end flush the buffer and switch between the 3D camera of cam_layer and
 * 2D drawing. Between them, g3d_req sets layers and render queues, and the colour, animation,
 * camera and shake helpers change the objects in GSYS.cobj_data_obj.
 */
using System;
using UnityEngine;
using System.Linq;

public partial class gameSystem {

	/// <summary>
	/// Next free slot in the parallel request arrays below. Each draw call writes its slot and then
	/// increments this, so it must stay below their 5000 slots.
	/// </summary>
	private int req_cnt;
	/// <summary>
	/// Current drawing colour used by the int-based shape and string helpers.
	/// </summary>
	private Color req_col2;
	/// <summary>
	/// Per-slot texture number; text glyph slots get 299 plus the font index.
	/// </summary>
	private int[] req_tno = new int[5000];
	private Vector3[][] req_vert = new Vector3[5000][];
	private Vector2[][] req_uv = new Vector2[5000][];
	private Color[][] req_col = new Color[5000][];
	/// <summary>
	/// Per-slot vertex count: 4 for quads and glyphs, 3 for triangles.
	/// </summary>
	private int[] req_vcnt = new int[5000];
	/// <summary>
	/// Per-slot flags: 16 requests additive blending, and bit 1 is set on text glyph slots.
	/// </summary>
	private int[] req_flg = new int[5000];
	private int[] req_mtl = new int[5000];
	public Font[] tex_font_res = new Font[1];
	// frame count, start and end frame, and hold-at-end flag of each object's animation, as cobj_ani_loop_flg
	public short[] cobj_ani_tim = new short[300];
	public short[] cobj_ani_st = new short[300];
	public short[] cobj_ani_ed = new short[300];
	public short[] cobj_ani_stop = new short[300];
	public bool[] cobj_ani_loop_flg = new bool[300];
	/// <summary>
	/// Value of g3d_req_cnt and layer recorded by g3d_req for each object index, used to skip
	/// reapplying an unchanged layer and queue.
	/// </summary>
	public int[] cobj_req_cnt = new int[300];
	public int[] cobj_req_layer = new int[300];
	private GameObject gcam;
	/// <summary>
	/// Render queue number handed to the next object passed to g3d_req; it rises by one per object.
	/// </summary>
	private int g3d_req_cnt;
	private int font_size;
	/// <summary>
	/// cam_shake_flg runs the strong shake using cam_shake_time as a frame counter; cam_shake_time2
	/// counts down the frames of the weak shake.
	/// </summary>
	private bool cam_shake_flg;
	private int cam_shake_time, cam_shake_time2, cam_shake_set_id;
	// r, g, b, a factors of each battle field 0-28 on the characters: all plain white
	private float[][] btl_chr_amb_light_col_tbl = Enumerable.Range(0, 29).Select(f => new float[]{ 1f, 1f, 1f, 1f }).ToArray();

	/// <summary>
	/// alpha is a percentage here: 50 gives 0.5, while the RGB comes from req_col2.
	/// </summary>
	private void fillRect_half(int x, int y, int w, int h, int alpha) {

		Color dst = new Color(this.req_col2.r, this.req_col2.g,
			this.req_col2.b, (float)alpha / 100f);
		this.fillRect((float)x, (float)y, (float)w, (float)h, 0, dst, dst, dst, dst);
	}

	/// <summary>
	/// rgb is packed 0xRRGGBB and alpha runs 0-255: 0xFF8000 with alpha 128 gives about (1, 0.50,
	/// 0, 0.50). SPR_BLEND_ADD maps to flag 16; any other blend value gives 0.
	/// </summary>
	private void fillRect_halfRGB(int x, int y, int w, int h, int rgb, int alpha, int blend) {
		float col_r = (float)(rgb >> 16 & 255) / 255f;
		float col_g = (float)(rgb >> 8 & 255) / 255f;
		float col_b = (float)(rgb & 255) / 255f;
		Color dst = new Color(col_r, col_g, col_b, (float)alpha / 255f);
		int flg = 0;
		if (blend == Glb.Def.SPR_BLEND_ADD) {
			flg = 16;
		}
		this.fillRect((float)x, (float)y, (float)w, (float)h, flg, dst, dst, dst, dst);
	}

	/// <summary>
	/// Unlike fillRect_halfRGB, both alphas here are percentages. With vec 0, corners 0 and 1 get
	/// the first colour and corners 2 and 3 the second. Any other vec gives corners 0 and 3 the
	/// first colour and corners 1 and 2 the second, so the blend runs along the other axis.
	/// </summary>
	private void fill_gradation(int x, int y, int w, int h, int rgb0, int rgb1, int alpha0, int alpha1, int blend, int vec) {
		Color dst = new Color((float)(rgb0 >> 16 & 255) / 255f, (float)(rgb0 >> 8 & 255) / 255f, (float)(rgb0 & 255) / 255f, (float)alpha0 / 100f);
		Color dst2 = new Color((float)(rgb1 >> 16 & 255) / 255f, (float)(rgb1 >> 8 & 255) / 255f, (float)(rgb1 & 255) / 255f, (float)alpha1 / 100f);
		int flg = 0;
		if (blend == Glb.Def.SPR_BLEND_ADD) {
			flg = 16;
		}
		if (vec == 0) {
			this.fillRect((float)x, (float)y, (float)w, (float)h, flg, dst, dst, dst2, dst2);
		} else {
			this.fillRect((float)x, (float)y, (float)w, (float)h, flg, dst, dst2, dst2, dst);
		}
	}

	private void drawRect(int x, int y, int w, int h) {
		this.drawRect((float)x, (float)y, (float)w, (float)h, this.req_col2);
	}

	private void drawLine(int x0, int y0, int x1, int y1) {
		this.drawLine((float)x0, (float)y0, (float)x1, (float)y1, this.req_col2);
	}

	/// <summary>
	/// The end point is x + w - 1, so the line covers w pixels inclusive: x 10 and w 5 span 10 to
	/// 14.
	/// </summary>
	private void drawLineWidth(int x, int y, int w) {
		this.drawLine(x, y, x + w - 1, y);
	}

	private void drawLineHeight(int x, int y, int h) {
		this.drawLine(x, y, x, y + h - 1);
	}

	private void font_init() {
		this.set_font_type(0);
	}

	/// <summary>
	/// Type 0 picks the normal size and type 1 the alternate one, each different for the Japanese
	/// build; any other type leaves font_size unchanged.
	/// </summary>
	private void set_font_type(int type) {
		switch (type) {
		case 0:
			if (gameSystem.japan) {
				this.font_size = KEY_DIR_6;
			} else {
				this.font_size = KEY_DIR_4;
			}
			break;
		case 1:
			if (gameSystem.japan) {
				this.font_size = 14;
			} else {
				this.font_size = KEY_DIR_SC_DN;
			}
			break;
		}
	}
	private void set_font_type_eng(int size) {
		if (!gameSystem.japan) {
			this.font_size = size;
		}
	}
	/// <summary>
	/// The size is reduced per language: 16 becomes 14 for Japanese and 13 otherwise.
	/// </summary>
	private void set_font_type2(int size) {
		if (gameSystem.japan) {
			this.font_size = size - 2;
		} else {
			this.font_size = size - 3;
		}
	}

	/// <summary>
	/// Copies at most moji_max characters and draws them when write_flg is set. Returns x advanced
	/// by the width of the copied text, so the result can be chained as the next x. If moji_max is
	/// 0 or less, nothing is copied and x comes back unchanged. A null string returns 0, not x.
	/// </summary>
	private int drawString_sub(string str, int x, int y, bool write_flg, int moji_max) {
		string draw_str = string.Empty;
		int moji_cnt = 0;
		Color col = this.req_col2;
		if (str == null) {
			return 0;
		}
		for (int i = 0; i < str.Length; i++) {
			char c = str[i];
			// Both checks are needed: the second one stops the loop as soon as the limit is
			// reached, including when moji_max is 0 or less from the start.
			if (moji_cnt < moji_max) {
				draw_str += c;
				moji_cnt++;
			}
			if (moji_cnt >= moji_max) {
				break;
			}
		}
		if (draw_str != string.Empty) {
			if (write_flg) {
				this.drawString_wt(draw_str, x, y);
			}
			// The width is measured even when nothing is drawn, so a false write_flg just measures
			// the text.
			x += this.str_getWidth(draw_str);
		}
		// Restores the colour saved on entry, so the caller's req_col2 is kept whatever the
		// drawing calls do to it.
		this.req_col2 = col;
		return x;
	}

	private void drawString(string str, int x, int y) {
		this.drawString_sub(str, x, y, true, 255);
	}

	private void drawString_wt(string str, int x, int y) {

		// Outline mode: the string is queued four times in bold_col, shifted one pixel left,
		// right, up and down, before the main copy in req_col2.
		if (gameLibWork.bold_flg != 0 && gameLibWork.bold_flg_type == 1) {

			// bold_col is packed 0xRRGGBB and the outline is always fully opaque.
			Color bold_col_col = new Color(((float)((gameLibWork.bold_col >> 16) & 255)) / 255f,
				((float)((gameLibWork.bold_col >> 8) & 255)) / 255f,
				((float)((gameLibWork.bold_col >> 0) & 255)) / 255f, 1f);

			this.tex_font_req(str, x - 1, y, bold_col_col);
			this.tex_font_req(str, x + 1, y, bold_col_col);
			this.tex_font_req(str, x, y - 1, bold_col_col);
			this.tex_font_req(str, x, y + 1, bold_col_col);

		}

		this.tex_font_req(str, x, y, this.req_col2);
	}

	private void _drawStringCenter(string str, int x, int y) {
		// Integer halving: a width of 101 moves x back by 50.
		x -= this.str_getWidth(str) / 2;
		this.drawString(str, x, y);
	}

	private void drawStringRight(string str, int x, int y) {
		x -= this.str_getWidth(str);
		this.drawString(str, x, y);
	}

	/// <summary>
	/// Reserves slot req_cnt for one glyph but leaves its vertices and UVs unset. It stores the
	/// glyph's scaled screen box, colour, flags, the clip rectangle in force now and the font index
	/// in font_str_req_dict under that slot number. dynamic_font_pos_recalc fills the slot later.
	/// </summary>
	private void draw_dynamic_str_tex(int tno, float x, float y, float sx, float sy, Color col, int flg, CharacterInfo cinfo, int font_idx) {
		float right_x = 0f;
		float vert_x = 0f;
		float vert_y = 0f;
		float glyph_w = 0f;
		float bottom_y = 0f;
		float x3 = 0f;
		float y2 = 0.5f;
		vert_x = cinfo.vert.x;
		vert_y = cinfo.vert.y;
		glyph_w = (float)cinfo.width;
		bottom_y = 28f;
		// Shifts the glyph by draw_pofs before its offset inside the cell is applied.
		x -= this.draw_pofs;
		y -= this.draw_pofs;
		glyph_w += this.draw_pofs;
		bottom_y += this.draw_pofs;
		Rect uv = cinfo.uv;
		Rect vert = cinfo.vert;
		bool flipped = cinfo.flipped;
		x += vert.x * sx;
		// The glyph's vertical offset is subtracted, and the bottom edge at 199 lies vert.height *
		// sy from the top.
		y -= vert.y * sy;
		right_x = x + vert.width * sx;
		bottom_y = y - vert.height * sy;
		FontStrReqPos fontStrReqPos = new FontStrReqPos();
		fontStrReqPos.x = x;
		fontStrReqPos.y = y;
		fontStrReqPos.r = right_x;
		fontStrReqPos.b = bottom_y;
		fontStrReqPos.col = col;
		fontStrReqPos.flg = flg;
		// Only the glyph's character is kept, so its UVs can be looked up again once the font
		// atlas is final.
		fontStrReqPos.str = ((char)cinfo.index).ToString();
		fontStrReqPos.cx = this.clip_x;
		fontStrReqPos.cy = this.clip_y;
		fontStrReqPos.cw = this.clip_w;
		fontStrReqPos.ch = this.clip_h;
		fontStrReqPos.font_idx = font_idx;
		this.font_str_req_dict.Add(this.req_cnt, fontStrReqPos);
		this.req_cnt++;
		this.float_req_cnt += 0.1f;
	}

	/// <summary>
	/// Completes every glyph slot reserved by draw_dynamic_str_tex and then empties the dictionary,
	/// so each request is finished once. When font_render_flg is 0, all pending characters are
	/// first added to their font textures. This happens before any UV is read, because adding
	/// characters can rebuild the atlas and move glyphs already there. A glyph whose info lookup
	/// fails leaves its slot unwritten.
	/// </summary>
	private void dynamic_font_pos_recalc() {
		if (this.font_render_flg == 0) {
			foreach (FontStrReqPos font_req in this.font_str_req_dict.Values) {
				this.tex_font_res[font_req.font_idx].RequestCharactersInTexture(font_req.str);
			}
		}
		foreach (int req_idx in this.font_str_req_dict.Keys) {
			FontStrReqPos fontStrReqPos = this.font_str_req_dict[req_idx];
			CharacterInfo cinfo;
			if (this.tex_font_res[fontStrReqPos.font_idx].GetCharacterInfo(fontStrReqPos.str[0], out cinfo)) {
				Rect uv = cinfo.uv;
				float half_px = 0.5f;
				float trim_b = 0f;
				float trim_r = 0f;
				float trim_l = 0f;
				float trim_t = 0f;
				// Each edge is clamped to the clip rectangle captured at request time, and the
				// trimmed pixel amounts (trim_l left, trim_t top, trim_r right, trim_b bottom) are kept so
				// the UVs can be trimmed by the same share.
				if ((float)fontStrReqPos.x < (float)fontStrReqPos.cx) {
					trim_l = (float)fontStrReqPos.cx - (float)fontStrReqPos.x;
					fontStrReqPos.x = fontStrReqPos.cx;
				}
				if ((float)fontStrReqPos.y < (float)fontStrReqPos.cy) {
					trim_t = (float)fontStrReqPos.cy - (float)fontStrReqPos.y;
					fontStrReqPos.y = fontStrReqPos.cy;
				}
				if (fontStrReqPos.r > fontStrReqPos.cx + fontStrReqPos.cw) {
					trim_r = (float)fontStrReqPos.r - ((float)fontStrReqPos.cx + (float)fontStrReqPos.cw);
					fontStrReqPos.r = fontStrReqPos.cx + fontStrReqPos.cw;
				}
				if (fontStrReqPos.b > fontStrReqPos.cy + fontStrReqPos.ch) {
					trim_b = (float)fontStrReqPos.b - ((float)fontStrReqPos.cy + (float)fontStrReqPos.ch);
					fontStrReqPos.b = fontStrReqPos.cy + fontStrReqPos.ch;
				}
				int atlas_tno = 299 + fontStrReqPos.font_idx;
				this.req_tno[req_idx] = atlas_tno;
				// The bottom edge is extended by half_px (0.5 px), and the UV is extended by the
				// matching half texel; on a 512-texel atlas that is 0.5 / 512, about 0.001.
				this.set_vert(this.req_vert[req_idx], (float)fontStrReqPos.x, (float)fontStrReqPos.y, (float)fontStrReqPos.r, (float)fontStrReqPos.y, (float)fontStrReqPos.r, (float)fontStrReqPos.b + half_px, (float)fontStrReqPos.x, (float)fontStrReqPos.b + half_px);
				// A flipped glyph is stored rotated in the atlas, so horizontal trims are divided
				// by the texture height and vertical ones by its width. The UV corners are also
				// walked in rotated order so the quad still shows the glyph upright.
				if (cinfo.flipped) {
					half_px /= (float)this.tex_tbl[atlas_tno].width;
					if (trim_l != 0f) {
						trim_l /= (float)this.tex_tbl[atlas_tno].height;
					}
					if (trim_t != 0f) {
						trim_t /= (float)this.tex_tbl[atlas_tno].width;
					}
					if (trim_r != 0f) {
						trim_r /= (float)this.tex_tbl[atlas_tno].height;
					}
					if (trim_b != 0f) {
						trim_b /= (float)this.tex_tbl[atlas_tno].width;
					}
					this.req_uv[req_idx][0] = new Vector2(uv.x + uv.width - trim_t, uv.y - trim_l);
					this.req_uv[req_idx][1] = new Vector2(uv.x + uv.width - trim_t, uv.y + uv.height + trim_r);
					this.req_uv[req_idx][2] = new Vector2(uv.x - half_px + trim_b, uv.y + uv.height + trim_r);
					this.req_uv[req_idx][3] = new Vector2(uv.x - half_px + trim_b, uv.y - trim_l);
				} else {
					half_px /= (float)this.tex_tbl[atlas_tno].height;
					if (trim_l != 0f) {
						trim_l /= (float)this.tex_tbl[atlas_tno].width;
					}
					if (trim_t != 0f) {
						trim_t /= (float)this.tex_tbl[atlas_tno].height;
					}
					if (trim_r != 0f) {
						trim_r /= (float)this.tex_tbl[atlas_tno].width;
					}
					if (trim_b != 0f) {
						trim_b /= (float)this.tex_tbl[atlas_tno].height;
					}
					// Corner order matches the vertices set above: top-left, top-right,
					// bottom-right, bottom-left. The top edge uses the high V value.
					this.req_uv[req_idx][0] = new Vector2(uv.x + trim_l, uv.y + uv.height + trim_t);
					this.req_uv[req_idx][1] = new Vector2(uv.x + uv.width - trim_r, uv.y + uv.height + trim_t);
					this.req_uv[req_idx][2] = new Vector2(uv.x + uv.width - trim_r, uv.y + half_px - trim_b);
					this.req_uv[req_idx][3] = new Vector2(uv.x + trim_l, uv.y + half_px - trim_b);
				}
				for (int i = 0; i < 4; i++) {
					this.req_col[req_idx][i] = fontStrReqPos.col;
				}
				this.req_vcnt[req_idx] = 4;
				// Bit 1 marks the slot as a text glyph on top of the flags given at request time.
				this.req_flg[req_idx] = (fontStrReqPos.flg | 1);
			}
		}
		this.font_str_req_dict.Clear();
	}

	private void g3d_init() {
	}

	/// <summary>
	/// Sets the camera of the current layer: it draws at depth cam_layer and sees only objects on
	/// that layer (mask 1 &lt;&lt; cam_layer). Its viewport is the given pixel rectangle divided by
	/// the main camera's pixel size. It uses perspective projection with the given clip planes and
	/// starts at the origin.
	/// </summary>
	private void g3d_camera_init(float x, float y, float w, float h, float near, float far) {
		this.gcam.GetComponent<Camera>().depth = (float)this.cam_layer;
		this.gcam.GetComponent<Camera>().cullingMask = 1 << this.cam_layer;
		this.gcam.GetComponent<Camera>().rect = new Rect(x / (float)this.camera.pixelWidth, y / (float)this.camera.pixelHeight, w / (float)this.camera.pixelWidth, h / (float)this.camera.pixelHeight);
		this.gcam.GetComponent<Camera>().orthographic = false;
		this.gcam.GetComponent<Camera>().orthographicSize = 3f / this.btl_3d_camera_scale_factor;
		this.gcam.GetComponent<Camera>().near = near;
		this.gcam.GetComponent<Camera>().far = far;
		this.gcam.GetComponent<Camera>().transform.position = new Vector3(0f, 0f, 0f);
		this.gcam.GetComponent<Camera>().transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
	}

	/// <summary>
	/// Takes screen coordinates with y downward and converts them to the bottom-up viewport space
	/// Unity uses. With screen_height 480, y 40 and h 100, y becomes 340. The result is then scaled
	/// by view_scale and offset by view_x and view_y before being passed to the camera.
	/// </summary>
	private void g3d_req_init(float x, float y, float w, float h, float near, float far) {
		this.gcam = this.gcam_tbl[this.cam_layer];
		this.gobj2d = this.gobj2d_tbl[this.cam_layer];
		y = (float)this.screen_height - (y + h);
		this.g3d_camera_init(this.view_x + x * this.view_scale, this.view_y + y * this.view_scale, w * this.view_scale, h * this.view_scale, near, far);
		this.gcam.SetActiveRecursively(true);
		this.gobj2d.SetActiveRecursively(true);
	}
	private void set_vert(Vector3[] vert, float x0, float y0, float z0, float x1, float y1, float z1, float x2, float y2, float z2, float x3, float y3, float z3) {
		vert[0] = new Vector3(x0, y0, z0);
		vert[1] = new Vector3(x1, y1, z1);
		vert[2] = new Vector3(x2, y2, z2);
		vert[3] = new Vector3(x3, y3, z3);
	}
	/// <summary>
	/// Queues a coloured quad with four 3D vertices and one colour per vertex into slot req_cnt.
	/// </summary>
	private void fillRect(Vector3 ver0, Vector3 ver1, Vector3 ver2, Vector3 ver3, int flg, Color col0, Color col1, Color col2, Color col3) {
		this.set_vert(this.req_vert[this.req_cnt], ver0.x, ver0.y, ver0.z, ver1.x, ver1.y, ver1.z, ver2.x, ver2.y, ver2.z, ver3.x, ver3.y, ver3.z);
		this.req_col[this.req_cnt][0] = col0;
		this.req_col[this.req_cnt][1] = col1;
		this.req_col[this.req_cnt][2] = col2;
		this.req_col[this.req_cnt][3] = col3;
		this.req_vcnt[this.req_cnt] = 4;
		this.req_flg[this.req_cnt] = (flg | 0);
		this.req_cnt++;
	}

	private void fillTriangle(Vector3 ver0, Vector3 ver1, Vector3 ver2, int flg, Color col0, Color col1, Color col2) {
		// The unused fourth vertex is zeroed, and a vertex count of 3 marks the slot as a
		// triangle.
		this.set_vert(this.req_vert[this.req_cnt], ver0.x, ver0.y, ver0.z, ver1.x, ver1.y, ver1.z, ver2.x, ver2.y, ver2.z, 0f, 0f, 0f);
		this.req_col[this.req_cnt][0] = col0;
		this.req_col[this.req_cnt][1] = col1;
		this.req_col[this.req_cnt][2] = col2;
		this.req_vcnt[this.req_cnt] = 3;
		this.req_flg[this.req_cnt] = (flg | 0);
		this.req_cnt++;
	}
	/// <summary>
	/// Draws a world-space line h pixels thick that keeps the same screen thickness at any
	/// distance. Both ends are projected to screen pixels, with y flipped downward. A horizontal
	/// quad one pixel longer than the line is built at the start point and rotated to the line's
	/// angle. Each corner is then projected back to the depth of its own end.
	/// </summary>
	private void drawLine(Vector3 ver0, Vector3 ver1, Color col0, Color col1, float h) {
		ver0 = this.gcam.GetComponent<Camera>().WorldToViewportPoint(ver0);
		ver1 = this.gcam.GetComponent<Camera>().WorldToViewportPoint(ver1);
		float start_x = ver0.x * (float)this.screen_width;
		float start_y = (1f - ver0.y) * (float)this.screen_height;
		float end_x = ver1.x * (float)this.screen_width;
		float end_y = (1f - ver1.y) * (float)this.screen_height;
		start_x -= 0.5f;
		end_x -= 0.5f;
		start_y -= h / 2f;
		end_y -= h / 2f;
		// Example: ends (0,0) and (3,4) give length 5 + 1 = 6.
		float line_len = (float)Math.Sqrt((double)((end_x - start_x) * (end_x - start_x) + (end_y - start_y) * (end_y - start_y))) + 1f;
		float quad_r = start_x + line_len;
		float quad_b = start_y + h;
		// Screen angle in degrees; the y difference is taken start minus end because screen y
		// grows downward. The constant converts radians to degrees.
		float ang = (float)(Math.Atan2((double)(start_y - end_y), (double)(end_x - start_x)) / 0.017453292519943295);
		this.set_vert(this.req_vert[this.req_cnt], start_x, start_y, quad_r, start_y, quad_r, quad_b, start_x, quad_b);
		if (ang != 0f) {
			this.roll_vert(this.req_vert[this.req_cnt], ang, start_x + 0.5f, start_y + h / 2f);
		}
		// Corners 0 and 3 take the start depth and corners 1 and 2 the end depth, matching the
		// colours below: col0 at the start side and col1 at the end side.
		this.req_vert[this.req_cnt][0] = this.gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(this.req_vert[this.req_cnt][0].x / (float)this.screen_width, 1f - this.req_vert[this.req_cnt][0].y / (float)this.screen_height, ver0.z));
		this.req_vert[this.req_cnt][1] = this.gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(this.req_vert[this.req_cnt][1].x / (float)this.screen_width, 1f - this.req_vert[this.req_cnt][1].y / (float)this.screen_height, ver1.z));
		this.req_vert[this.req_cnt][2] = this.gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(this.req_vert[this.req_cnt][2].x / (float)this.screen_width, 1f - this.req_vert[this.req_cnt][2].y / (float)this.screen_height, ver1.z));
		this.req_vert[this.req_cnt][3] = this.gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(this.req_vert[this.req_cnt][3].x / (float)this.screen_width, 1f - this.req_vert[this.req_cnt][3].y / (float)this.screen_height, ver0.z));
		this.req_col[this.req_cnt][0] = (this.req_col[this.req_cnt][3] = col0);
		this.req_col[this.req_cnt][1] = (this.req_col[this.req_cnt][2] = col1);
		this.req_vcnt[this.req_cnt] = 4;
		this.req_flg[this.req_cnt] = 0;
		this.req_cnt++;
	}

	/// <summary>
	/// Moves gobj and all its children to a camera layer: cam_layer when layer is -1, otherwise the
	/// given layer. Every material gets the next render queue number, so objects draw in the order
	/// they are requested. With an object index, the queue and layer used are recorded in the
	/// shared game_system instance.
	/// </summary>
	private void g3d_req(GameObject gobj, int layer = -1, int idx = -1) {
		int use_layer = this.cam_layer;
		// Same layer and same queue number as last time means the materials already hold that
		// value. The counter is still advanced so later objects get the numbers they had before.
		if (idx != -1 && Glb.Wk.game_system.cobj_req_layer[idx] == layer && Glb.Wk.game_system.cobj_req_cnt[idx] == this.g3d_req_cnt) {
			this.g3d_req_cnt++;
			return;
		}
		if (idx != -1) {
			Glb.Wk.game_system.cobj_req_cnt[idx] = this.g3d_req_cnt;
			Glb.Wk.game_system.cobj_req_layer[idx] = layer;
		}
		if (layer != -1) {
			use_layer = layer;
		}
		if (gobj != null) {
			gobj.layer = use_layer;
			// The Transform list includes gobj itself, so the root layer set above is set again
			// here.
			Transform[] componentsInChildren = gobj.GetComponentsInChildren<Transform>();
			int i = 0;
			int child_cnt = componentsInChildren.Length;
			while (i < child_cnt) {
				componentsInChildren[i].gameObject.layer = use_layer;
				i++;
			}
			Renderer[] componentsInChildren2 = gobj.GetComponentsInChildren<Renderer>();
			i = 0;
			child_cnt = componentsInChildren2.Length;
			while (i < child_cnt) {
				for (int j = 0; j < componentsInChildren2[i].materials.Length; j++) {
					componentsInChildren2[i].materials[j].renderQueue = this.g3d_req_cnt;
				}
				i++;
			}
			this.g3d_req_cnt++;
		}
	}

	/// <summary>
	/// Moves the object tree to layer KEY_DIR_6 and resets every material's render queue to 200,
	/// undoing g3d_req.
	/// </summary>
	private void g3d_del_req(GameObject gobj) {
		if (gobj != null) {
			gobj.layer = KEY_DIR_6;
			Transform[] componentsInChildren = gobj.GetComponentsInChildren<Transform>();
			int i = 0;
			int child_cnt = componentsInChildren.Length;
			while (i < child_cnt) {
				componentsInChildren[i].gameObject.layer = KEY_DIR_6;
				i++;
			}
			Renderer[] componentsInChildren2 = gobj.GetComponentsInChildren<Renderer>();
			i = 0;
			child_cnt = componentsInChildren2.Length;
			while (i < child_cnt) {
				for (int j = 0; j < componentsInChildren2[i].materials.Length; j++) {
					componentsInChildren2[i].materials[j].renderQueue = 200;
				}
				i++;
			}
		}
	}

	private void g3d_col_set_chr(GameLib app, int chr_idx, float r, float g, float b, float a, int max_ofs) {
		this.g3d_col_set_chr_sub(app, chr_idx, r, g, b, a, max_ofs, -1, string.Empty);
	}
	/// <summary>
	/// Tints one battle character by r, g, b, a multiplied by the ambient table row of
	/// app.keep_btl_field. The tint applies to every renderer, or only to renderers named ren_name
	/// when that is not empty. It also handles the shadow and hide or show changes that follow when
	/// the alpha crosses zero.
	/// </summary>
	private void g3d_col_set_chr_sub(GameLib app, int chr_idx, float r, float g, float b, float a, int max_ofs, int hako_idx, string ren_name) {
		float new_alpha = a;
		int gobj_idx;
		// Characters below btl_ply_max + max_ofs look up their object number in app.scr_hensu.
		// Others are numbered from 9 in order: btl_ply_max 4 and chr_idx 6 give object 11.
		if (chr_idx < app.btl_ply_max + max_ofs) {
			gobj_idx = app.scr_hensu[269 + chr_idx];
			if (ren_name == string.Empty) {
				this.g3d_col_set(gobj_idx, new Color(this.btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][0] * r, this.btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][1] * g, this.btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][2] * b, this.btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][3] * a));
			} else {
				this.g3d_col_set2(gobj_idx, new Color(this.btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][0] * r, this.btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][1] * g, this.btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][2] * b, this.btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][3] * a), ren_name);
			}
		} else {
			gobj_idx = 9 + chr_idx - app.btl_ply_max;
			if (ren_name == string.Empty) {
				this.g3d_col_set(gobj_idx, new Color(this.btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][0] * r, this.btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][1] * g, this.btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][2] * b, this.btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][3] * a));
			} else {
				this.g3d_col_set2(gobj_idx, new Color(this.btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][0] * r, this.btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][1] * g, this.btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][2] * b, this.btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][3] * a), ren_name);
			}
		}
		// Without app.shadow_use_flg, the shadow object is reset to white at 70% of the
		// character's alpha, so a = 1 gives 0.7.
		if (max_ofs == 0 && !app.shadow_use_flg) {
			int gobj_idx2;
			if (chr_idx < app.btl_ply_max + max_ofs) {
				gobj_idx2 = 131 + app.scr_hensu[269 + chr_idx];
			} else {
				gobj_idx2 = 139 + chr_idx - app.btl_ply_max;
			}
			this.g3d_col_set(gobj_idx2, new Color(1f, 1f, 1f, a * 0.7f));
		}
		// This branch covers every character except the one at btl_ply_max + 5, and only when
		// max_ofs is 0.
		if (chr_idx - app.btl_ply_max != 5) {
			if (max_ofs == 0) {
				// At alpha 0 the _OverColor alpha is cleared, and the shadow and limit effect
				// objects are deactivated. That happens only when the character object exists.
				if (new_alpha == 0f) {
					if (GSYS.cobj_data_obj[gobj_idx] != null) {
						Renderer[] componentsInChildren = GSYS.cobj_data_obj[gobj_idx].GetComponentsInChildren<Renderer>();
						for (int i = 0; i < componentsInChildren.Length; i++) {
							for (int j = 0; j < componentsInChildren[i].materials.Length; j++) {
								if (componentsInChildren[i].materials[j].HasProperty("_OverColor")) {
									Color color = componentsInChildren[i].materials[j].GetColor("_OverColor");
									color.a = new_alpha;
									componentsInChildren[i].materials[j].SetColor("_OverColor", color);
								}
							}
						}
						int shadow_idx;
						if (chr_idx < app.btl_ply_max + max_ofs) {
							shadow_idx = 131 + app.scr_hensu[269 + chr_idx];
						} else {
							shadow_idx = 139 + chr_idx - app.btl_ply_max;
						}
						if (GSYS.cobj_data_obj[shadow_idx] != null) {
							GSYS.cobj_data_obj[shadow_idx].active = false;
						}
						if (app.limit_efe_obj_id[chr_idx] != null) {
							app.limit_efe_obj_id[chr_idx].active = false;
						}
					}
				} else if (app.btl_chr_alpha_now[chr_idx] == 0f && new_alpha != 0f && GSYS.cobj_data_obj[gobj_idx] != null) {
					Renderer[] componentsInChildren = GSYS.cobj_data_obj[gobj_idx].GetComponentsInChildren<Renderer>();
					for (int i = 0; i < componentsInChildren.Length; i++) {
						for (int j = 0; j < componentsInChildren[i].materials.Length; j++) {
							if (componentsInChildren[i].materials[j].HasProperty("_OverColor")) {
								Color color = componentsInChildren[i].materials[j].GetColor("_OverColor");
								color.a = new_alpha;
								componentsInChildren[i].materials[j].SetColor("_OverColor", color);
							}
						}
					}
					int shadow_idx;
					if (chr_idx < app.btl_ply_max + max_ofs) {
						shadow_idx = 131 + app.scr_hensu[269 + chr_idx];
					} else {
						shadow_idx = 139 + chr_idx - app.btl_ply_max;
					}
					if (GSYS.cobj_data_obj[shadow_idx] != null) {
						GSYS.cobj_data_obj[shadow_idx].active = true;
					}
					if (app.limit_efe_obj_id[chr_idx] != null) {
						app.limit_efe_obj_id[chr_idx].active = true;
					}
				}
				// Stores the alpha just applied so the next call can detect that change.
				app.btl_chr_alpha_now[chr_idx] = new_alpha;
			}
		} else if (hako_idx != -1 && max_ofs == 0) {
			if (new_alpha == 0f) {
				if (GSYS.cobj_data_obj[gobj_idx] != null) {
					Vector3 position = GSYS.cobj_data_obj[gobj_idx].transform.position;
					position.y = -7f;
					GSYS.cobj_data_obj[gobj_idx].transform.position = position;
				}
			} else if (app.btl_chr_alpha_now[hako_idx] == 0f && new_alpha != 0f && GSYS.cobj_data_obj[gobj_idx] != null) {
				Vector3 position = GSYS.cobj_data_obj[gobj_idx].transform.position;
				position.y = this.emy_pos_get(app, hako_idx, app.btl_chr_area[hako_idx] - 5, 1);
				GSYS.cobj_data_obj[gobj_idx].transform.position = position;
			}
		}
	}

	private void g3d_col_set(int gobj_idx, Color col) {
		this.g3d_col_set_sub(GSYS.cobj_data_obj[gobj_idx], col);
	}

	/// <summary>
	/// Sets the same colour on every material of every renderer in the object tree; a null object
	/// is ignored.
	/// </summary>
	private void g3d_col_set_sub(GameObject obj, Color col) {
		if (obj != null) {
			Renderer[] componentsInChildren = obj.GetComponentsInChildren<Renderer>();
			int i = 0;
			int ren_cnt = componentsInChildren.Length;
			while (i < ren_cnt) {
				int j = 0;
				int mat_cnt = componentsInChildren[i].materials.Length;
				while (j < mat_cnt) {
					componentsInChildren[i].materials[j].color = col;
					j++;
				}
				i++;
			}
		}
	}

	private void g3d_col_set2(int gobj_idx, Color col, string ren_name) {
		this.g3d_col_set_sub2(GSYS.cobj_data_obj[gobj_idx], col, ren_name);
	}

	/// <summary>
	/// Like g3d_col_set_sub, but only renderers whose name equals ren_name are recoloured.
	/// </summary>
	private void g3d_col_set_sub2(GameObject obj, Color col, string ren_name) {
		if (obj != null) {
			Renderer[] componentsInChildren = obj.GetComponentsInChildren<Renderer>();
			int i = 0;
			int ren_cnt = componentsInChildren.Length;
			while (i < ren_cnt) {
				if (ren_name == componentsInChildren[i].name) {
					int j = 0;
					int mat_cnt = componentsInChildren[i].materials.Length;
					while (j < mat_cnt) {
						componentsInChildren[i].materials[j].color = col;
						j++;
					}
				}
				i++;
			}
		}
	}

	/// <summary>
	/// Seeks the object's default animation clip to time in seconds. With loop set, the time wraps
	/// by the clip length: 5 seconds on a 2-second clip gives 1. The object must have an Animation
	/// component with a clip assigned.
	/// </summary>
	private void g3d_animation(GameObject gobj, float time, bool loop) {
		if (gobj != null) {
			if (loop) {
				time %= gobj.GetComponent<Animation>()[gobj.GetComponent<Animation>().clip.name].length;
			}
			gobj.GetComponent<Animation>()[gobj.GetComponent<Animation>().clip.name].time = time;
		}
	}

	private void M_animate2(int cobj_num) {
		// Frame = start + elapsed. If it reaches the end frame and the stop flag is set, it holds
		// at the end frame. Example: start 10, elapsed 25, end 30 gives 30 with the stop flag, or
		// 35 without it.
		int ani_frame = (int)(this.cobj_ani_tim[cobj_num] + this.cobj_ani_st[cobj_num]);
		if ((int)(this.cobj_ani_st[cobj_num] + this.cobj_ani_tim[cobj_num]) >= (int)this.cobj_ani_ed[cobj_num] && this.cobj_ani_stop[cobj_num] != 0) {
			ani_frame = (int)this.cobj_ani_ed[cobj_num];
		}
		this.M_animate2_sub(cobj_num, ani_frame, this.cobj_ani_loop_flg[cobj_num]);
	}

	private void M_animate2_sub(int cobj_num, int time, bool loop) {
		// Frames are converted at 30 per second: frame 45 plays at 1.5 seconds.
		float time_sec = (float)time / 30f;
		this.g3d_animation(GSYS.cobj_data_obj[cobj_num], time_sec, loop);
	}

	private void draw3d_start_sub(int x, int y, int w, int h, float c_near, float c_far) {
		// Pending requests are flushed before the camera and layer change, so they are not drawn
		// with the 3D setup.
		this.req_flush(1);
		this.g3d_req_init((float)x, (float)y, (float)w, (float)h, c_near, c_far);
	}

	private void draw3d_start(int x, int y, int w, int h) {
		// Default clip planes: near 0.1 and far 1000.
		this.draw3d_start_sub(x, y, w, h, 0.1f, 1000f);
	}

	private void draw3d_end(int layer_add = -1) {
		// Flushes what was queued during the 3D section before returning to 2D drawing; layer_add
		// is passed on to g2d_req_init.
		this.req_flush(1);
		this.g2d_req_init(1f, layer_add);
	}

	private Vector3 draw3d_camera_pos_get() {
		return this.gcam.GetComponent<Camera>().transform.position;
	}

	private Quaternion draw3d_camera_rot_get() {
		return this.gcam.GetComponent<Camera>().transform.rotation;
	}

	/// <summary>
	/// Returns the camera position with the current shake offset and advances the shake counter by
	/// one frame. The strong shake runs while cam_shake_flg is set and takes precedence. The weak
	/// shake runs while cam_shake_time2 is nonzero and stops when it counts down to 0.
	/// </summary>
	private Vector3 shake_cam_chk(Vector3 cam_vec) {
		if (this.cam_shake_flg) {
			// An 8-frame cycle: frames 0-1 add 0.1 to y, frames 2-3 add nothing, frames 4-5 add
			// 0.2 to x and take 0.1 from y, frames 6-7 add nothing.
			int shake_phase = this.cam_shake_time / 2 & 3;
			if (shake_phase == 0) {
				cam_vec.y += 0.1f;
			} else if (shake_phase == 2) {
				cam_vec.x += 0.2f;
				cam_vec.y -= 0.1f;
			}
			this.cam_shake_time++;
		} else if (this.cam_shake_time2 != 0) {
			// The bit test only gives 0 or 2, so the offset flips between +0.01 and -0.01 on both
			// axes every two frames.
			int shake_phase = this.cam_shake_time2 & 2;
			if (shake_phase == 0) {
				cam_vec.y += 0.01f;
				cam_vec.x += 0.01f;
			} else if (shake_phase == 2) {
				cam_vec.x -= 0.01f;
				cam_vec.y -= 0.01f;
			}
			this.cam_shake_time2--;
		}
		return cam_vec;
	}

	/// <summary>
	/// Fits the logical screen's aspect ratio inside the window and centres it. The rect is first
	/// reset to full so the pixel size read is the whole window. Example: a 640x480 screen (0.75)
	/// in a 1920x1080 window (0.5625) gives fit_size 0.75 and offset 0.125. That is a
	/// 1440-pixel-wide 4:3 viewport.
	/// </summary>
	private void cam_aspect_chk() {
		float screen_aspect = (float)this.screen_height / (float)this.screen_width;
		this.gcam.GetComponent<Camera>().rect = new Rect(0f, 0f, 1f, 1f);
		float win_aspect = (float)this.gcam.GetComponent<Camera>().pixelHeight / (float)this.gcam.GetComponent<Camera>().pixelWidth;
		float fit_ofs;
		float fit_size;
		if (screen_aspect > win_aspect) {
			fit_size = win_aspect / screen_aspect;
			fit_ofs = (1f - fit_size) * 0.5f;
			this.gcam.GetComponent<Camera>().rect = new Rect(fit_ofs, 0f, fit_size, 1f);
		} else {
			fit_size = screen_aspect / win_aspect;
			fit_ofs = (1f - fit_size) * 0.5f;
			this.gcam.GetComponent<Camera>().rect = new Rect(0f, fit_ofs, 1f, fit_size);
		}
	}

	/// <summary>
	/// The shake offset is applied to the position, and the aspect fit runs after the camera is
	/// set.
	/// </summary>
	private void draw3d_camera2(Vector3 cam, Quaternion rot, Vector3 up, float fov) {
		this.gcam.GetComponent<Camera>().transform.position = this.shake_cam_chk(cam);
		this.gcam.GetComponent<Camera>().transform.up = up;
		this.gcam.GetComponent<Camera>().transform.rotation = rot;
		this.gcam.GetComponent<Camera>().fieldOfView = fov;
		this.cam_aspect_chk();
	}

	private void draw3d_camera(Vector3 cam, Vector3 look, Vector3 up) {
		this.gcam.GetComponent<Camera>().transform.position = cam;
		this.gcam.GetComponent<Camera>().transform.up = up;
		this.gcam.GetComponent<Camera>().transform.LookAt(look);
	}

	/// <summary>
	/// The given view matrix replaces the camera's own transform-based view.
	/// </summary>
	private void draw3d_camera(Matrix4x4 mat) {
		this.gcam.GetComponent<Camera>().worldToCameraMatrix = mat;
	}

	/// <summary>
	/// Sets an absolute world position, not an offset; a missing object is ignored.
	/// </summary>
	private void M_postTranslate2(int cobj_num, float x, float y, float z) {
		if (GSYS.cobj_data_obj[cobj_num] != null) {
			GSYS.cobj_data_obj[cobj_num].transform.position = new Vector3(x, y, z);
		}
	}
}
