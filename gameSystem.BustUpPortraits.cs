///-----------------------------------------------------------------
///
/// @file		gameSystem.cs
/// @brief		システム処理
/// @date		Version 1.0	2015.09.11 (from gameSystem.mm)
///-----------------------------------------------------------------

using UnityEngine;
using System;

/// <summary>
/// 定数
/// </summary>
public partial class gameSystem
{
	/// <summary>
	/// 立ち絵顔テーブル定義
	/// </summary>
	short[] bup00_ptn = new short[] {
		/* bup00 */
		665, 930,
	};
	/// <summary>
	/// Each pattern table holds two shorts and is passed to image_ptn_set_name_png by bup_set,
	/// picked by num-1; the values repeat every four tables, so bup00, bup04, bup08 and so on are
	/// equal.
	/// </summary>
	short[] bup01_ptn = new short[] {
		/* bup01 */
		934, 1574,
	};
	short[] bup02_ptn = new short[] {
		/* bup02 */
		1524, 2464,
	};
	short[] bup03_ptn = new short[] {
		/* bup03 */
		2562, 3402,
	};
	short[] bup04_ptn = new short[] {
		/* bup04-1 */
		665, 930,
	};
	short[] bup05_ptn = new short[] {
		/* bup04-1 */
		934, 1574,
	};
	short[] bup06_ptn = new short[] {
		/* bup04-1 */
		1524, 2464,
	};
	short[] bup07_ptn = new short[] {
		/* bup04-1 */
		2562, 3402,
	};
	short[] bup08_ptn = new short[] {
		/* bup04-1 */
		665, 930,
	};
	short[] bup09_ptn = new short[] {
		/* bup04-1 */
		934, 1574,
	};
	short[] bup10_ptn = new short[] {
		/* bup04-1 */
		1524, 2464,
	};
	short[] bup11_ptn = new short[] {
		/* bup04-1 */
		2562, 3402,
	};
	short[] bup12_ptn = new short[] {
		/* bup04-1 */
		665, 930,
	};
	short[] bup13_ptn = new short[] {
		/* bup04-1 */
		934, 1574,
	};
	short[] bup14_ptn = new short[] {
		/* bup04-1 */
		1524, 2464,
	};
	short[] bup15_ptn = new short[] {
		/* bup04-1 */
		2562, 3402,
	};
	short[] bup16_ptn = new short[] {
		/* bup04-1 */
		665, 930,
	};
	short[] bup17_ptn = new short[] {
		/* bup04-1 */
		934, 1574,
	};
	short[] bup18_ptn = new short[] {
		/* bup04-1 */
		1524, 2464,
	};
	short[] bup19_ptn = new short[] {
		/* bup04-1 */
		2562, 3402,
	};
	short[] bup20_ptn = new short[] {
		/* bup04-1 */
		665, 930,
	};
	short[] bup21_ptn = new short[] {
		/* bup04-1 */
		934, 1574,
	};
	short[] bup22_ptn = new short[] {
		/* bup04-1 */
		1524, 2464,
	};
	short[] bup23_ptn = new short[] {
		/* bup04-1 */
		2562, 3402,
	};

	/// <summary>
	/// X anchors for slots 0 to 2; bup_set subtracts half the image width from the slot's anchor to
	/// centre it, e.g. slot 1 with width 200 gives 516 - 100 = 416, plus the row's offset.
	/// </summary>
	int[] bup_pos_tbl = new int[] {
		156+32,
		484+32,
		812+32,
	};

	/// <summary>
	/// bup_set reads row num-1: column 0 becomes bupNum, column 2 becomes bupChr, column 3 is added
	/// to X (all zero here); column 1 is not read in this file.
	/// </summary>
	short[][] bup_num_tbl = new short[][] {
		/* bupＮｏ・・・元絵のナンバリング
		   data.msg上のナンバリングによって与えられる値
		   左からbupＮｏ　patNo　name　ofsX		*/

		/* 255 */new short[]{15, 0,  5,   0},	/* 表情00			*/
		/* 1 */ new short[]{16, 2,  6,   0},	/* 表情01			*/
		/* 2 */ new short[]{17, 3,  7,   0},	/* 表情02			*/
		/* 3 */ new short[]{18, 5,  8,   0},	/* 表情03			*/
		/* 4 */ new short[]{19, 6,  9,   0},	/* 表情03			*/
		/* 5 */ new short[]{20, 8,  10,   0},	/* 表情03			*/
		/* 6 */ new short[]{21, 9,  11,   0},	/* 表情04			*/
		/* 7 */ new short[]{22, 11, 12,   0},	/* 表情04			*/
		/* 8 */ new short[]{23, 12, 13,   0},	/* 表情04			*/
		/* 9 */ new short[]{24, 14, 14,   0},	/* 表情05			*/
		/* 10 */new short[]{25, 15, 15,   0},	/* 表情05			*/
		/* 11 */new short[]{26, 17, 16,   0},	/* 表情05			*/
		/* 12 */new short[]{27, 18, 17,   0},	/* 表情05			*/
		/* 13 */new short[]{28, 20, 18,   0},	/* 表情06			*/
		/* 14 */new short[]{29, 21, 19,   0},	/* 表情06			*/
	};
	/// <summary>
	/// 立ち絵顔のコントロールイメージを削除する
	/// </summary>
	/// <param name="app">App.</param>
	void ctl_img_free(GameLib app)
	{
		// Slot state is reset first, then the three face images (4 to 6), the balloon image and
		// the image at KEY_DIR_29 are deleted.
		bup_init(app);
		for (int cno = 0; cno < 3; cno++) image_delete(app, (4 + cno));		// 立ち絵の顔
		image_delete(app, 3);	// フキダシ(立ち絵のバルーン)
		bg_init(app);				// 背景消去
		image_delete(app, KEY_DIR_29);	// ステータスにゃん
	}

	/// <summary>
	/// 背景を初期化する: no event background (bg_num 0, as a new game starts).
	/// </summary>
	/// <param name="app">App.</param>
	void bg_init(GameLib app)
	{
		// Only bg_num is reset; no image is deleted here.
		app.bg_num = 0;
	}

	/// <summary>
	/// 立ち絵の顔を初期化する
	/// </summary>
	/// <param name="app">App.</param>
	void bup_init(GameLib app)					/* 初期化					*/
	{
		int	lop;
		// Resets all three slots: numbers to 0, option numbers and positions to -1 for none, and
		// character to KEY_DIR_16; loaded images are left alone, which is why ctl_img_free deletes
		// them separately.
		for (lop=0; lop<3; lop++) {
			app.bupNum[lop]=0;
			app.bupOldNum[lop]=0;
			app.bupImg[lop]=0;
			app.bupChr[lop]=KEY_DIR_16;
			app.bupOpt1Num[lop]=-1;
			app.bupOpt1PosX[lop]=-1;
			app.bupOpt1PosY[lop]=-1;
			app.bupOpt2Num[lop]=-1;
			app.bupOpt2PosX[lop]=-1;
			app.bupOpt2PosY[lop]=-1;
			app.face_type[lop]=0;
			app.mouth_type[lop]=0;
			app.tere_type[lop]=0;
			app.face_sub_type[lop]=0;
			app.mouth_sub_type[lop]=0;
		}
		app.bup_active_num=99;
		// -1 marks that no slot holds the active portrait.
		app.bup_active_pos=-1;
		app.bup_active_pos_old = -1;
	}

	/// <summary>
	/// 立ち絵の顔のデータをセットして描画を予約する
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="num">Number.</param>
	/// <param name="pos">Position.</param>
	/// <param name="no_clr_pos">残したい立ち絵がいたらその場所</param>
	void bup_set(GameLib app, int num, int pos, int no_clr_pos = -1)					/* 立ち絵番号のセット		*/
	{
		int		lop;
		int		bup_set2;
		int		chk = 255, offset = 0;
		int		oldNo;
		// 014686:bup_ptn bytes:2,_chk:255,_id:14,name:5,pat:0,size:47
		short[][] bup_ptn = new short[][] {
			bup00_ptn, bup01_ptn, bup02_ptn, bup03_ptn, bup04_ptn, bup05_ptn, bup06_ptn, bup07_ptn,
			bup08_ptn, bup09_ptn, bup10_ptn, bup11_ptn, bup12_ptn, bup13_ptn, bup14_ptn, bup15_ptn,
			bup16_ptn, bup17_ptn, bup18_ptn, bup19_ptn, bup20_ptn, bup21_ptn, bup22_ptn, bup23_ptn,
		};
		// 001670:bup_def_ptn bytes:2,utage:0,size:47
		int[] bup_def_ptn = new int[] {
			1670, 0,
			1723, 1,
			1776, 2,
			1829, 3,
			1882, 4,
			1935, 5,
			1988, 6,
			2041, 7,
			2094, 8,
			2147, 9,
			2200, 10,
			2253, 11,
			2306, 12,
			2359, 13,
			2412, 14,
			2465, 15,
			2518, 16,
			2571, 17,
			2624, 18,
			2677, 84,
			2730, 85,
			2783, 86,
			2836, 87,
			2889, 88,
		};

		// num 99 only records pos in defBustupPosion and returns before the redraw flag or any
		// slot is touched.
		if (num == 99) {
			defBustupPosion = pos;
			pos = 3;
			return;
		}
		// Flagged before either branch so the map is redrawn after a set or a clear.
		app.map_rewrite_flg = 1;	/* MAPの更新		*/
		switch (num) {
		case 0:						/* 立ち絵の消去			*/
		case 99:
			// pos 3 means all three slots; no_clr_pos is spared, e.g. pos 3 with no_clr_pos 1
			// clears slots 0 and 2.
			if (pos==3) {
				for (lop=0; lop<3; lop++) {
					if (lop!=no_clr_pos) {
						bup_clr(app, lop);
					}
				}
			} else {
				if (pos!=no_clr_pos) {
					bup_clr(app, pos);
				}
			}
			break;

		default:					/* 立ち絵番号のセット	*/

			// Zero-based row for bup_num_tbl, bup_ptn and bup_def_ptn, the last read in pairs; num
			// 3 gives row 2, so bupNum 17, bupChr 7 and bup_def_ptn values 1776 and 2.
			bup_set2 = num-1;
			oldNo = app.bupNum[pos];
			// Numbers below KEY_DIR_11 use their own row and make this slot active; higher numbers
			// all share row KEY_DIR_10 and leave no slot active.
			if (num< KEY_DIR_11) {
				app.bupNum[pos] = bup_num_tbl[bup_set2][0];
				app.bupChr[pos] = bup_num_tbl[bup_set2][2];
				offset = bup_num_tbl[bup_set2][3];
				app.bup_active_pos = (short)pos;
			} else {
				app.bupNum[pos] = bup_num_tbl[KEY_DIR_10][0];
				app.bupChr[pos] = bup_num_tbl[KEY_DIR_10][2];
				offset = bup_num_tbl[KEY_DIR_10][3];
				app.bup_active_pos = -1;
			}
				
			// Loading is skipped when this slot already shows num.
			if (app.bupImg[pos] != (sbyte)num) {
				if (num <= KEY_DIR_10) {
					// Two numbers mapping to the same bupNum share one image, so the old image is
					// deleted and the new one loaded only when bupNum changed.
					if (oldNo != app.bupNum[pos]) {		// すでにロード済みの立ち絵なら読み込まない。
						image_delete(app, (4+pos));
						image_ptn_set_name_png(app, "set1", (4+pos), bup_ptn[bup_set2], bup_def_ptn[bup_set2*2], bup_def_ptn[bup_set2*2+1], KEY_ALL_WORK_IDX);
					}
				} else {
					/* 時報表示用の人物フキダシの差替え				*/
					if (num>=KEY_DIR_11) {
						// Loads into image 4 whatever pos is, with no pattern table and pattern
						// KEY_DIR_14 + (num - KEY_DIR_11).
						image_ptn_set_name_png(app, "set1", 4, null, -1, (KEY_DIR_14+num-KEY_DIR_11), KEY_ALL_WORK_IDX);
					}
				}
				// Recording num and resetting bupCnt makes a repeat call with the same num skip
				// loading.
				app.bupImg[pos] = (sbyte)num;
				app.bupCnt[pos] = 0;
			}
			app.bupOldNum[pos]=(sbyte)num;
			
			if (num< KEY_DIR_11) {
				if(num <= KEY_DIR_10) {
					// all_ptn holds four values per pattern; the third is halved to centre X on
					// the anchor, the fourth is subtracted so the image's bottom sits at 640 +
					// screen_ofy.
					app.bupPosX[pos] = (short)(bup_pos_tbl[pos] - (app.all_ptn[app.bupNum[pos]*4+2]/2&0xffff) + offset);	// 立ち絵位置修正
					app.bupPosY[pos] = (short)(640 + screen_ofy - (app.all_ptn[app.bupNum[pos]*4+3]&0xffff));		// 立ち絵位置修正
				} else {
					app.bupPosY[pos]=64;
				}
			} else {
				// Centres on x 480 using the width of image 4, the image loaded for these numbers.
				app.bupPosX[pos]=(short)(480-Iget_image_width(4)/2);		/* 画面中央									*/
				app.bupPosY[pos]=0;						/* 元絵上部が画面上						*/
			}
			// This bit stays set until bup_clr finds every slot empty.
			app.cptDrw |= SYS_KEY_BUTTON_OFF;			/* ソフト上方向キー描画						*/
			break;
		}
	}

	/// <summary>
	/// 立ち絵の顔を消去する
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="pos">Position.</param>
	/// <param name="mode">Mode.</param>
	void bup_clr(GameLib app, int pos, int mode = 0)					/* 消去						*/
	{						/* 消去						*/
		// Deletes the slot's image and resets its fields to the bup_init defaults.
		image_delete(app, (4+pos));
		app.bupNum[pos]=0;
		app.bupChr[pos]=KEY_DIR_16;
		app.bupOldNum[pos]=0;
		app.bupImg[pos]=0;
		app.bupOpt1Num[pos]=-1;
		app.bupOpt1PosX[pos]=-1;
		app.bupOpt1PosY[pos]=-1;
		app.bupOpt2Num[pos]=-1;
		app.bupOpt2PosX[pos]=-1;
		app.bupOpt2PosY[pos]=-1;
		// A nonzero mode keeps the active slot markers even when this slot is the active one.
		if (mode==0) if (app.bup_active_pos == pos) {				// 作戦：mode指定で表情アイコン上がっていても立ち絵も消えるように。
			app.bup_active_pos = -1;
			app.bup_active_pos_old = -1;
		}
		// The key bit is cleared only when every slot's bupNum is 0.
		for (int lop=0; lop<3; lop++)  /* 立ち絵が残っていたら立ち絵有効 */
		{
			if (app.bupNum[lop]!=0) return;
		}
		app.cptDrw &= ~SYS_KEY_BUTTON_OFF;			/* ソフト上方向キー消去						*/
	}

	/// <summary>
	/// 立ち絵の描画チェック
	/// </summary>
	/// <returns>The disp check.</returns>
	/// <param name="app">App.</param>
	int bup_disp_chk(GameLib app)	/* 立ち絵の表示	　　　ｿﾌﾄ描画の方向キー*/
	{
		int lop, ret = 0;
		// Returns 1 only while the screen is locked or a message wait is pending and at least one
		// slot holds a portrait; otherwise 0.
		if(Scr_lock_chk(app) || app.scr_msg_wait != 0) {
			for (lop=0; lop<3; lop++) {
				if (app.bupNum[lop]!=0) {
					ret=1;
					break;
				}
			}
		}
		return ret;
	}
}
