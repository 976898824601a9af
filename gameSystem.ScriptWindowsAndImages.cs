/*
 * Runs helper routines for one game's script-driven screens: battle character highlight and camera
 * switching, up to two item-drop info windows, character portrait placement, a timed window-hide,
 * the table that maps item numbers to display rows, a message wait that holds until script flags
 * or variables match, tweened image slots, and drawing of layout lists. Most routines share state
 * kept in this partial class's fields, and initScrSub resets the window, portrait, hide,
 * item-table and message-wait state together. The battle helpers instead read and change objects
 * held by the GameLib passed in.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
	/// <summary>
	/// Portrait placement state: -1 means nothing is recorded. firstBustupPosion holds the first
	/// position given out since the last clear and updateBustupPosion holds the latest one;
	/// getUpdateBustupPosition uses them to place a new character opposite the first one shown.
	/// </summary>
	private int updateBustupPosion;
	private int firstBustupPosion;
	private int defBustupPosion;
	/// <summary>
	/// Timed hide of the screen window: checkHideScrWindow arms the flag, setHideScrWindow turns it
	/// into a countdown of maxTimeHideScrWindow frames, and procHideScrWindow counts it down.
	/// </summary>
	private int maxTimeHideScrWindow;
	private int cntTimeHideScrWindow;
	private bool isSetTimeHideScrWindow;
	/// <summary>
	/// Message-wait state: messageGameWaitParaCnt is how many condition entries in
	/// messageGameWaitPara are filled, and these flags are reset by initMessageGameWait.
	/// </summary>
	private bool actMessageGameWait;
	private bool isHideWindowMessageGameWait;
	private int messageGameWaitParaCnt;
	/** 画面設定 */
	private SetumeiWinCtrl[] workSetumeiWinCtrl = new SetumeiWinCtrl[2];
	/** キャラクター立ち絵設定：位置情報 */
	private int[] charBusupPosion = new int[100];											/* キャラクター立ち絵設定：位置情報 */
	/** メッセージウェイトパラメータ */
	private MessageGameWaitPara[] messageGameWaitPara = new MessageGameWaitPara[2];
	/** 画像制御情報 */
	private ImgCtrl[] imgCtrl = new ImgCtrl[8];
	/** カメラ名アクセス用 */
	// slot 0 stays empty; g2d_init makes the 2D layer cameras 1-9, as gcam_tbl_en and gobj2d_tbl
	private GameObject[] gcam_tbl = new GameObject[10];
	/** 日本語版：画面設定テーブル*/
	private SetumeiWinTbl[] JpnSetumeiWinTbl = { 
		new SetumeiWinTbl(new int[]{(int)global_defineitem.item_IDM060, 1, (int)global_defineitem.item_IDM084, 6, (int)global_defineitem.item_IDM082, 37, (int)global_defineitem.item_IDM096, 38, (int)global_defineitem.item_IDM090, 42, (int)global_defineitem.item_IDM102, 42, (int)global_defineitem.item_IDM108, 42, (int)global_defineitem.item_IDM118, 44, -1, 0}),
		new SetumeiWinTbl(new int[]{(int)global_defineitem.item_IDM062, 1, (int)global_defineitem.item_IDM100, 6, (int)global_defineitem.item_IDM094, 37, (int)global_defineitem.item_IDM092, 38, (int)global_defineitem.item_IDM098, 42, (int)global_defineitem.item_IDM104, 42, (int)global_defineitem.item_IDM112, 42, (int)global_defineitem.item_IDM120, 44, -1, 0}),
		new SetumeiWinTbl(new int[]{(int)global_defineitem.item_IDM066, 6, (int)global_defineitem.item_IDM060, 28, (int)global_defineitem.item_IDM090, 38, (int)global_defineitem.item_IDM082, 42, (int)global_defineitem.item_IDM102, 42, (int)global_defineitem.item_IDM108, 42, (int)global_defineitem.item_IDM118, 42, (int)global_defineitem.item_IDM084, 44, -1, 0}),
	};
	/// <summary>
	/// Static, so every gameSystem instance shares the drawn-item table and its roll result;
	/// getSetumeiWinItem rebuilds both.
	/// </summary>
	private static SetumeiWinTbl battle_get_item;
	private static SetumeiWinTbl result_battle_get_item;
	/** アイテム番号対応情報 */
	private short[] item_base_tbl = {0
	, 0, 28, 56, 84, 112, 140, 168, 196, 224, 250, 280, 308, 336, 364
	, 392, 420, 448, 476, 504, 532, 560, 588, 616, 244, 622, 650, 678, 706
	, 734, 762, 548, 574, 602, 630, 658, 686, 714, 742, 770, 344, 798, 826
	, 854, 882, 910, 316, 372, 400, 428, 456, 484, 512, 540, 568, 596, 624
	, 652, 680, 708, 736, 764, 902, 930, 958, 986, 1014, 1042, 1070, 2370, 2400, 2835
	, 3020, 3290, 3535, 3760, 11000, 11165, 11525, 11794, 11974, 12159, 12430, 12625, 12805, 14000
	, 14245, 14490, 14735
	};
	/// <summary>
	/// getClassItemTbxPicChangeTbl searches these rows in order and returns the first whose
	/// itemSt/itemEd range holds the item number.
	/// </summary>
	private ItemTbxPicChangeTbl[] itemTbxPicChangeTbl = {
		new ItemTbxPicChangeTbl(0, 0, 0)
	, new ItemTbxPicChangeTbl(0, 1, 1)
	, new ItemTbxPicChangeTbl(1, 2, 2)
	, new ItemTbxPicChangeTbl(2, 3, 3)
	, new ItemTbxPicChangeTbl(3, 4, 4)
	, new ItemTbxPicChangeTbl(4, 5, 5)
	, new ItemTbxPicChangeTbl(5, 6, 6)
	, new ItemTbxPicChangeTbl(6, 7, 7)
	, new ItemTbxPicChangeTbl(7, 8, 8)
	, new ItemTbxPicChangeTbl(8, 9, 9)
	, new ItemTbxPicChangeTbl(9, 10, 10)
	, new ItemTbxPicChangeTbl(10, 11, 11)
	, new ItemTbxPicChangeTbl(11, 12, 12)
	, new ItemTbxPicChangeTbl(12, 13, 13)
	, new ItemTbxPicChangeTbl(13, 14, 14)
	, new ItemTbxPicChangeTbl(14, 15, 15)
	, new ItemTbxPicChangeTbl(15, 16, 16)
	, new ItemTbxPicChangeTbl(16, 17, 17)
	, new ItemTbxPicChangeTbl(19, 20, 18)
	, new ItemTbxPicChangeTbl(20, 21, 19)
	, new ItemTbxPicChangeTbl(21, 22, 20)
	, new ItemTbxPicChangeTbl(22, 23, 21)
	, new ItemTbxPicChangeTbl(23, 24, 22)
	, new ItemTbxPicChangeTbl(24, 25, 23)
	, new ItemTbxPicChangeTbl(25, 27, 24)
	, new ItemTbxPicChangeTbl(27, 29, 25)
	, new ItemTbxPicChangeTbl(29, 31, 26)
	, new ItemTbxPicChangeTbl(31, 33, 27)
	, new ItemTbxPicChangeTbl(33, 34, 28)
	, new ItemTbxPicChangeTbl(34, 35, 29)
	, new ItemTbxPicChangeTbl(35, 36, 30)
	, new ItemTbxPicChangeTbl(36, 37, 31)
	, new ItemTbxPicChangeTbl(37, 38, 32)
	, new ItemTbxPicChangeTbl(38, 39, 33)
	, new ItemTbxPicChangeTbl(39, 40, 34)
	, new ItemTbxPicChangeTbl(40, 41, 35)
	, new ItemTbxPicChangeTbl(41, 42, 36)
	, new ItemTbxPicChangeTbl(42, 43, 37)
	, new ItemTbxPicChangeTbl(43, 44, 38)
	, new ItemTbxPicChangeTbl(44, 45, 39)
	, new ItemTbxPicChangeTbl(45, 46, 40)
	, new ItemTbxPicChangeTbl(46, 47, 41)
	, new ItemTbxPicChangeTbl(47, 48, 42)
	, new ItemTbxPicChangeTbl(48, 49, 43)
	, new ItemTbxPicChangeTbl(49, 50, 44)
	, new ItemTbxPicChangeTbl(50, 51, 45)
	, new ItemTbxPicChangeTbl(51, 52, 46)
	, new ItemTbxPicChangeTbl(52, 53, 47)
	, new ItemTbxPicChangeTbl(53, 54, 48)
	, new ItemTbxPicChangeTbl(54, 55, 49)
	, new ItemTbxPicChangeTbl(55, 56, 50)
	, new ItemTbxPicChangeTbl(56, 57, 51)
	, new ItemTbxPicChangeTbl(57, 58, 52)
	, new ItemTbxPicChangeTbl(58, 59, 53)
	, new ItemTbxPicChangeTbl(59, 61, 54)
	, new ItemTbxPicChangeTbl(61, 63, 55)
	, new ItemTbxPicChangeTbl(63, 65, 56)
	, new ItemTbxPicChangeTbl(65, 67, 57)
	, new ItemTbxPicChangeTbl(67, 69, 58)
	, new ItemTbxPicChangeTbl(69, 100, 59)
	, new ItemTbxPicChangeTbl(100, 200, 60)
	, new ItemTbxPicChangeTbl(200, 300, 61)
	, new ItemTbxPicChangeTbl(300, 400, 62)
	, new ItemTbxPicChangeTbl(400, 500, 63)
	, new ItemTbxPicChangeTbl(500, 600, 64)
	, new ItemTbxPicChangeTbl(600, 700, 65)
	, new ItemTbxPicChangeTbl(10000, 10042, 66)
	, new ItemTbxPicChangeTbl(10042, 10064, 67)
	, new ItemTbxPicChangeTbl(10064, 10086, 68)
	, new ItemTbxPicChangeTbl(11000, 11042, 69)
	, new ItemTbxPicChangeTbl(11042, 11064, 70)
	, new ItemTbxPicChangeTbl(12000, 12042, 71)
	, new ItemTbxPicChangeTbl(12042, 12064, 72)
	};

	/// <summary>
	/// Shades the selected battle character by pulsing the _OverColor RGB through col_fade_tbl,
	/// which ramps 0.00 up to 0.50 and back; the material's alpha is kept. Players map to the
	/// object number stored in scr_hensu[269 + chr_idx], and enemies map to 9 + (chr_idx -
	/// btl_ply_max). For example, with btl_ply_max 3, chr_idx 4 is object 10.
	/// </summary>
	private void btl_chr_tag_sel_col_fade(GameLib app, int chr_idx)
	{
		float[] col_fade_tbl = { 0.00f, 0.05f, 0.10f, 0.15f, 0.20f, 0.25f, 0.30f, 0.35f, 0.40f, 0.45f, 0.50f, 0.45f, 0.40f, 0.35f, 0.30f, 0.25f, 0.20f, 0.15f, 0.10f, 0.05f };
		int obj_no;
		if (chr_idx < app.btl_ply_max)	/* プレイヤー */
		{
			obj_no = app.scr_hensu[269 + chr_idx];
		}
		else	/* 敵 */
		{
			obj_no = 9 + chr_idx - app.btl_ply_max;
		}

		if (GSYS.cobj_data_obj[obj_no] != null)
		{
			int i, j;

			// The first four phases (0 to 3) all hold the colour at 0, and later phases step
			// through the table from its start. For example, a phase of 5 gives index 2, which is
			// 0.10.
			int cnt = ((app.sysTim / 2) % (KEY_DIR_9));
			if (cnt <= 3)
			{
				cnt = 0;
			}
			else
			{
				cnt -= 3;
			}

			/* オブジェクトコンポーネントアクセス */
			Renderer[] rend = GSYS.cobj_data_obj[obj_no].GetComponentsInChildren<Renderer>();
			for (i = 0; i < rend.Length; i++)
			{
				for (j = 0; j < rend[i].materials.Length; j++)
				{
					if (rend[i].materials[j].HasProperty("_OverColor"))
					{
						Color c = rend[i].materials[j].GetColor("_OverColor");

						Color col = new Color(col_fade_tbl[cnt], col_fade_tbl[cnt], col_fade_tbl[cnt], c.a);
						rend[i].materials[j].SetColor("_OverColor", col);
					}
				}
			}
		}

		return;
	}

	/// <summary>
	/// Undoes btl_chr_tag_sel_col_fade: it finds the object the same way and sets _OverColor's RGB
	/// to black, keeping its alpha.
	/// </summary>
	private void btl_chr_tag_sel_col_reset(GameLib app, int chr_idx)
	{
		int obj_no;
		if (chr_idx < app.btl_ply_max)	/* プレイヤー */
		{
			obj_no = app.scr_hensu[269 + chr_idx];
		}
		else	/* 敵 */
		{
			obj_no = 9 + chr_idx - app.btl_ply_max;
		}

		if (GSYS.cobj_data_obj[obj_no] != null)
		{
			int i, j;

			/* オブジェクトコンポーネントアクセス */
			Renderer[] rend = GSYS.cobj_data_obj[obj_no].GetComponentsInChildren<Renderer>();
			for (i = 0; i < rend.Length; i++)
			{
				for (j = 0; j < rend[i].materials.Length; j++)
				{
					if (rend[i].materials[j].HasProperty("_OverColor"))
					{
						Color c = rend[i].materials[j].GetColor("_OverColor");

						Color col = new Color(0.0f, 0.0f, 0.0f, c.a);
						rend[i].materials[j].SetColor("_OverColor", col);
					}
				}
			}
		}

		return;
	}

	/// <summary>
	/// Skipped once game_end_flg is set. Index 0 of btl_cam_obj is left alone here, unlike
	/// btl_camera_compo_active, which toggles every entry.
	/// </summary>
	public void btl_camera_enable(GameLib app, bool flg)
	{
		if (app.game_end_flg == 0 && app.btl_cam != null)
		{
			app.btl_cam.enabled = flg;

			for (int i = 1; i < app.btl_cam_obj.Length; ++i)
			{
				Camera cam = app.btl_cam_obj[i].GetComponent<Camera>();
				if (cam != null)
				{
					cam.enabled = flg;
				}
			}
		}
	}

	/// <summary>
	/// When the battle cameras are on, layer camera 1 clears only depth so it draws over their
	/// image; when they are off it clears to a solid colour instead.
	/// </summary>
	public void btl_camera_compo_active(GameLib app, bool flg)
	{
		if (app.btl_cam != null)
		{
			if (flg)
			{
				gcam_tbl[1].GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
			}
			else
			{
				gcam_tbl[1].GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
			}

			for (int i = 0; i < app.btl_cam_obj.Length; ++i)
			{
				Camera cam = app.btl_cam_obj[i].GetComponent<Camera>();
				if (cam != null)
				{
					cam.enabled = flg;
				}
			}
		}
	}

	/// <summary>
	/// Returns the shared table entry, or null when num is outside the three entries.
	/// </summary>
	private SetumeiWinTbl getSetumeiWinTbl(int num){
		SetumeiWinTbl wtbl = null;
		SetumeiWinTbl[] nowTbl = JpnSetumeiWinTbl;
		if(num >= 0 && num < nowTbl.Length){
			wtbl = nowTbl[num];
		}
		return wtbl;
	}

	/// <summary>
	/// Goes through CloneWinTbl instead of handing back the shared entry; returns null for an
	/// out-of-range num.
	/// </summary>
	private SetumeiWinTbl cloneSetumeiTbl(int num){
		SetumeiWinTbl wtbl = null;
		SetumeiWinTbl[] nowTbl = JpnSetumeiWinTbl;
		if(num >= 0 && num < nowTbl.Length){
			wtbl = nowTbl[num].CloneWinTbl();
		}
		return wtbl;
	}

	private void initSetumeiWinCtrl(GameLib app){
		for(int i = 0; i < 2; i++){
			if(workSetumeiWinCtrl[i]==null){
				workSetumeiWinCtrl[i]=new SetumeiWinCtrl();
			}
			if(workSetumeiWinCtrl[i] != null){
				workSetumeiWinCtrl[i].init();
			}
		}
	}

	/// <summary>
	/// Finds the slot whose num equals num. When make is true, the first free slot (num == -1) is
	/// remembered but the search goes on, so an existing slot with the same num still wins. For
	/// example, with slot 0 free and slot 1 holding num 2, asking for 2 returns slot 1, while
	/// asking for 1 returns slot 0.
	/// </summary>
	private SetumeiWinCtrl getClassSetumeiWinCtrl(GameLib app, int num, bool make){
		SetumeiWinCtrl win_ctrl;
		int n = -1;
		for(int i = 0; i < 2; i++){
			win_ctrl = workSetumeiWinCtrl[i];
			if(win_ctrl!=null){
				if(make == true && n == -1 && win_ctrl.num == -1){
					n = i;
				}else if(win_ctrl.num == num){
					n = i;
					break;
				}
			}
		}
		win_ctrl = null;
		if(n != -1){
			win_ctrl=workSetumeiWinCtrl[n];
		}
		return win_ctrl;
	}

	/// <summary>
	/// para[0] is the table number, so the window is reused if that table is already shown. Fewer
	/// than two parameters are ignored.
	/// </summary>
	private void setSetumeiWinCtrl(GameLib app, int[] para, int cnt, int ofx = 0)
	{
		if (cnt >= 2)
		{
			SetumeiWinCtrl win_ctrl = getClassSetumeiWinCtrl(app, para[0], true);
			if (win_ctrl != null)
			{
				win_ctrl.set(para, cnt, ofx);
			}
		}
	}

	private void clearSetumeiWinCtrl(GameLib app, int num){
		SetumeiWinCtrl win_ctrl = getClassSetumeiWinCtrl(app, num, false);
		if(win_ctrl != null){
			win_ctrl.clear();
		}
	}

	/// <summary>
	/// Only windows of type 0 are closed here; other types stay until clearSetumeiWinCtrl is called
	/// for them.
	/// </summary>
	private void checkClearSetumeiWinCtrl(GameLib app)
	{
		SetumeiWinCtrl win_ctrl;
		for (int i = 0; i < 2; i++)
		{
			win_ctrl = workSetumeiWinCtrl[i];
			if(win_ctrl!=null){
				bool fg = false;
				switch(win_ctrl.type){
				case 0:
					fg=true;
					break;
				}
				if(fg){
					win_ctrl.clear();
				}
			}
		}
	}
	
	private void procSetumeiWinCtrl(GameLib app)
	{
		SetumeiWinCtrl win_ctrl;
		for(int i = 0; i < 2; i++){
			win_ctrl = workSetumeiWinCtrl[i];
			if(win_ctrl != null){
				drawSetumeiWinCtrl(app, win_ctrl);
			}
		}
	}
	
	/// <summary>
	/// item_tbl_no must pick one of the three table entries, because the loop reads the clone
	/// without a null check. Each of the 8 entries is kept when srnd(app) % 100 &lt; rnd; for
	/// example, rnd 37 keeps it when the roll is 0 to 36. Kept items are packed to the front with
	/// rnd 100, and the rest of the slots get rnd 0.
	/// </summary>
	private void getSetumeiWinItem(GameLib app, int item_tbl_no){
		gameSystem.battle_get_item = null;
		gameSystem.battle_get_item = cloneSetumeiTbl(item_tbl_no);
		
		gameSystem.result_battle_get_item = null;
		gameSystem.result_battle_get_item = new gameSystem.SetumeiWinTbl();
		int i, j=0;
		for(i = 0; i < 8; i++){
			int rnd = gameSystem.battle_get_item.rnd[i];
			if(rnd > 0 && srnd(app) % 100 < rnd){
				gameSystem.result_battle_get_item.rnd[j] = 100;
				gameSystem.result_battle_get_item.item[j] = gameSystem.battle_get_item.item[i];
				j++;
			}
		}
		for(; j < 8; j++){
			gameSystem.result_battle_get_item.rnd[j] = 0;
		}
	}

	/// <summary>
	/// Must follow getSetumeiWinItem: it passes every item that survived the roll to item_chk with
	/// a count of 1.
	/// </summary>
	private void setResultSetumeiWinItem(GameLib app)
	{
		int i;
		for (i = 0; i < 8; i++)
		{
			int rnd = gameSystem.result_battle_get_item.rnd[i];
			if (rnd > 0)
			{
				item_chk(app, result_battle_get_item.item[i], 1);
			}
		}
	}

	/// <summary>
	/// Draws the window, then the centred title lines starting at tofy and spaced by tady, then one
	/// row per item. The title font is fsize-4 and the item font is fsize-8, and the caller's font
	/// size is restored at the end.
	/// </summary>
	private void drawSetumeiWinCtrl(GameLib app, SetumeiWinCtrl wCtrl){
		SetumeiWinTbl wtbl = getSetumeiWinTbl(wCtrl.num);
		if(wtbl != null){
			int i, x, y, w, h;

			/* フォントサイズ値を保持 */
			int gfsize = font_size;

			String[] nam_tbl = item_nam_tbl;

			x = wCtrl.x;
			y = wCtrl.y;
			w = wCtrl.w;
			h = wCtrl.h;

			/* ウィンドウ描画 */
			window_draw(app, x, y, w, h, 1, 0, 100);

			/* タイトルの文字描画 */
			setFont(0, wCtrl.fsize - 4);
			__setColor(app, wCtrl.tcol);
			
			int oy = wCtrl.tofy;
			int ady = wCtrl.tady;
			for (i = 0; i < wtbl.title.Length; i++){
				drawString_sub(app, wtbl.title[i], x + w / 2, y + oy, 1);
				oy += ady;
			}
			
			/* アイテム名の文字描画 */
			setFont(0, wCtrl.fsize - 8);
			__setColor(app, wCtrl.fcol);
			
			oy = wCtrl.iofy;
			ady = wCtrl.iady;
			for(i = 0; i < wtbl.item.Length; i++){
				int item_no = wtbl.item[i];
				// Only items numbered 0 to 699 with a non-zero chance get a row, and skipped
				// entries do not advance oy, so no gaps are left.
				if(item_no >= 0 && item_no < 700 && wtbl.rnd[i] > 0){
					// Pads the number to three columns (for example "  6%"); the measured width
					// places it right-aligned, KEY_DIR_12 in from the right edge.
					String str = string.Format("{0,3}%", wtbl.rnd[i]);
					int ln = get_str_width(str);
					drawString_sub(app, nam_tbl[item_no], x + KEY_DIR_12, y + oy, 0);
					drawString_sub(app, str, x + w - (ln + KEY_DIR_12), y + oy, 0);
					oy += ady;
				}
			}

			setFont(0, gfsize);
		}
	}

	/// <summary>
	/// Left edge of the free screen area: -screen_ofx, or the right edge of the left info window
	/// (slot 0) when it is in use and lies further right. For example, x 10 with w 200 gives 210.
	/// </summary>
	private int getScrSelWakuX(){
		int ret = -screen_ofx;
		if(workSetumeiWinCtrl != null && workSetumeiWinCtrl.Length >= 2){
			SetumeiWinCtrl win_ctrl = workSetumeiWinCtrl[0];
			if(win_ctrl != null && win_ctrl.num != -1){
				if(ret < win_ctrl.x + win_ctrl.w){
					ret = win_ctrl.x + win_ctrl.w;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Width of the free area, running up to the right info window's x. For example, a right window
	/// at 600 with the left edge at 210 gives 390; with no right window it is screen_width.
	/// </summary>
	private int getScrSelWakuW(){
		int ret = screen_width;
		if(workSetumeiWinCtrl != null && workSetumeiWinCtrl.Length >= 2){
			SetumeiWinCtrl win_ctrl = workSetumeiWinCtrl[1];	// 右の枠
			if(win_ctrl != null && win_ctrl.num != -1){			// 使われていたら
				int lx = getScrSelWakuX();
				ret = win_ctrl.x - lx;
			}
		}
		return ret;
	}

	/// <summary>
	/// defBustupPosion changes to 2 only when mode is non-zero; otherwise it keeps its last value,
	/// which starts at 0.
	/// </summary>
	private void initBustupPosition(GameLib app, int mode = 0){
		if(mode != 0){
			defBustupPosion = 2;
		}
		clearUpdateBustupPosition();
	}

	private void clearCharBustupPosition(int chrNum){
		charBusupPosion[chrNum] = -1;
	}

	private void clearUpdateBustupPosition(){
		for(int chrNum = 0; chrNum < charBusupPosion.Length; chrNum++){
			clearCharBustupPosition(chrNum);
		}
		firstBustupPosion = -1;
		updateBustupPosion = -1;
	}

	/// <summary>
	/// Only positive positions update first/last, so storing -1 or 0 marks the character without
	/// changing where the next one goes.
	/// </summary>
	private void setUpdateBustupPosition(GameLib app, int chrNum, int pos){
		
		charBusupPosion[chrNum] = pos;
		if(pos > 0){
			int ipos = pos;
			if(firstBustupPosion == -1){
				firstBustupPosion = ipos;
			}
			updateBustupPosion = ipos;
		}
	}

	/// <summary>
	/// A character keeps a position it already has. Otherwise, if some position is already in use,
	/// it takes the side opposite the first one (first 2 gives 1, anything else gives 2). With
	/// nothing placed it takes defBustupPosion. The result is recorded for the character.
	/// </summary>
	private int getUpdateBustupPosition(GameLib app, int chrNum){
		int ret = -1;
		if(charBusupPosion[chrNum] != -1){
			ret = charBusupPosion[chrNum];
		}else if(updateBustupPosion > 0){
			if(firstBustupPosion == 2){
				ret = 1;
			}else{
				ret = 2;
			}
		}else{
			ret = updateBustupPosion <= 0 ? defBustupPosion : updateBustupPosion;
		}
		setUpdateBustupPosition(app, chrNum, ret);
		return ret;
	}

	/// <summary>
	/// True when the character already holds pos or no character holds it, so the position can be
	/// given to this character.
	/// </summary>
	private bool isUseCharBustupPosition(int chrNum, int pos){
		bool ret = false;
		if(charBusupPosion[chrNum] == pos){
			ret = true;
		}else{
			ret = true;
			for(int charNum = 0; charNum < charBusupPosion.Length; charNum++){
				if(charBusupPosion[charNum] == pos){
					ret = false;
					break;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// With chk_pos -1 this searches bupImg from the top index down to 1, so slot 0 is never
	/// matched; otherwise only chk_pos is checked. Returns the slot showing chrNum, or -1.
	/// </summary>
	private int chkBustupChr(GameLib app, int chrNum, int chk_pos){
		int i, st, ed;
		if(chk_pos == -1){
			st = (app.bupImg.Length - 1);
			ed = 1;
		}else{
			st = chk_pos;
			ed = chk_pos;
		}
		for(i = st; i >= ed; i--){
			if(app.bupImg[i] == chrNum){
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// The make flag is not used here, and the position handed out and recorded is always 2.
	/// </summary>
	private int getBustupPosition(GameLib app, int chrNum, bool make){
		int n = 2;
		if(n != -1){
			setUpdateBustupPosition(app, chrNum, n);
		}
		return n;
	}

	/// <summary>
	/// str[idx] is a position code and the two digits after it are the character number, which
	/// int.Parse turns into chr and which must be digits. The code picks pos: a digit gives code -
	/// KEY_DIR_SHARP; 'w' gives 200 in mode 1, and in mode 0 clears the character's record and sets
	/// chr to 0 if the character is already shown.
	/// </summary>
	private void changeBustupPosition(GameLib app, String str, int idx, ref int pos, ref int chr, int mode = 0){
		int[] tbl = { 0, 0, 7 };
		int i, n;
		char code = str[idx];
		chr = int.Parse(str.Substring(idx + 1, 2));
		n = -1;
		pos = -1;
		/** @brief	数字	 */
		if(code >= '0' && code <= '9'){
			n = code - KEY_DIR_SHARP;
			// This value with character 00 in mode 0 wipes every recorded position, so the next
			// portraits are placed again from the default.
			if(n == 3 && chr == 0 && mode == 0 && updateBustupPosion != -1){
				clearUpdateBustupPosition();
			}
		}else if(code == 'w'){			/** @brief	ウェイト表示	 */
			if(mode == 0){
				n = getBustupPosition(app, chr, false);
			}else{
				n = 200;
			}
			if(n != -1){
				clearCharBustupPosition(chr);
				if(chkBustupChr(app, chr, -1) != -1){
					chr = 0;
				}
			}
		}else{							/** @brief	左右丸中	 */
			// Other codes map into tbl by (code - KEY_ALL_WORK_IDX) % 3. For example, index 2
			// gives 2 + 7 = 9 in mode 0, or 107 in other modes; indexes 0 and 1 give 2 or 100.
			i = code - KEY_ALL_WORK_IDX;
			i = i % tbl.Length;
			if(mode == 0){
				n = getBustupPosition(app, chr, true);
				n += tbl[i];
			}else{
				n = tbl[i] + 100;
			}
		}
		pos = n;
	}

	private void initHideScrWindow(){
		clearHideScrWindow();
		setMaxTimeHideScrWindow(10);
	}

	private void clearHideScrWindow()
	{
		cntTimeHideScrWindow = 0;
		isSetTimeHideScrWindow = false;
	}

	private void setMaxTimeHideScrWindow(int max)
	{
		maxTimeHideScrWindow = max;
	}
	
	private void checkHideScrWindow(){
		if(!isSetTimeHideScrWindow){
			isSetTimeHideScrWindow = true;
		}
	}
	/// <summary>
	/// Starts the countdown only if it was armed since the last start, and disarms it. With a
	/// maximum of 0 or less, any hide state is cleared instead.
	/// </summary>
	private void setHideScrWindow(){
		if(maxTimeHideScrWindow > 0){
			if(isSetTimeHideScrWindow){
				cntTimeHideScrWindow = maxTimeHideScrWindow;
				isSetTimeHideScrWindow = false;
			}
		}else{
			clearHideScrWindow();
		}
	}

	/// <summary>
	/// Hidden only while armed with frames left on the counter.
	/// </summary>
	private bool isHideScrWindow(){
		return (isSetTimeHideScrWindow && cntTimeHideScrWindow > 0) ? true : false;
	}

	private void procHideScrWindow(){
		if(maxTimeHideScrWindow > 0){
			if(cntTimeHideScrWindow > 0){
				cntTimeHideScrWindow--;
			}
		}
	}

	private void initTbxPicChange(GameLib app){
		clearTbxPicChange();
	}

	private void clearTbxPicChange(){
		for(int i = 0; i < USER_KEY_BUTTON_MAX; i++){
			itemNumTbxTbl[i] = 0;
		}
		itemNumTbxTblMax = 0;
		itemNumTbxTblMaxOnlyTBX = 0;
	}

	/// <summary>
	/// Scans the script bytes from the low 16 bits of scr_hensu[KEY_DIR_1]. After each 255 byte, if
	/// the next byte is KEY_DIR_SC_DN, the item number after the next 236 byte is added to
	/// itemNumTbxTbl. The scan stops only at a 254 byte; entries past USER_KEY_BUTTON_MAX are
	/// scanned but not stored.
	/// </summary>
	private void makeItemNumTbxTbl(GameLib app){
		int scrIdx, n, idx2, code;

		idx2 = 0;
		scrIdx = app.scr_hensu[KEY_DIR_1 /*15*/] & 0xffff;
		while(true){
			scrIdx = getIdxScrCode(app, scrIdx, 255);
			if(scrIdx == -1){
				break;
			}

			code = get_byte_code(app, scrIdx);
			if(code == KEY_DIR_SC_DN /*13*/){
				scrIdx = getIdxScrCode(app, scrIdx, 236);
				if(scrIdx == -1){
					break;
				}

				if(idx2 < USER_KEY_BUTTON_MAX /*64*/){
					n = getItemNumScrData(app, scrIdx);
					itemNumTbxTbl[idx2] = n;
					idx2++;
					itemNumTbxTblMax = idx2;
				}
			}
		}
	}

	/// <summary>
	/// Byte a picks the category and b the offset within it. Categories 5, 15 and 14 return the
	/// fixed bases 10000, 11000 and 12000 and ignore b; others return item_base_tbl[a] + b, so a=2
	/// with b=3 gives 28+3=31.
	/// </summary>
	private int getItemNumScrData(GameLib app, int scrIdx){
		int ret;
		int a = get_byte_code(app, scrIdx);
		int b = get_byte_code(app, scrIdx + 1);
		int c = get_byte_code(app, scrIdx + 2);
		if(a == 5){
			ret = 10000;
		}else if(a == 15){
			ret = 11000;
		}else if(a == 14){
			ret = 12000;
		}else{
			ret = item_base_tbl[a] + b;
		}
		return ret;
	}

	/// <summary>
	/// Mode 0 takes a screen index and subtracts tboxIdx (when not -1) before reading
	/// itemNumTbxTbl; mode 1 takes the item number itself; other modes read itemNumTbxTbl without
	/// the offset. Returns null when no row matches.
	/// </summary>
	private ItemTbxPicChangeTbl getClassItemTbxPicChangeTbl(GameLib app, int num, int mode = 0){
		ItemTbxPicChangeTbl cls, retCls = null;
		int i, itemNo;
		if(mode == 0){
			if(app.tboxIdx != -1){
				num -= app.tboxIdx;
			}
			itemNo = itemNumTbxTbl[num];
		}else if(mode == 1){
			itemNo = num;
		}else{
			itemNo = itemNumTbxTbl[num];
		}
		for(i = 0; i < itemTbxPicChangeTbl.Length; i++){
			bool fg = false;
			cls = itemTbxPicChangeTbl[i];
			// An end of 0 means the row matches only its start number exactly; otherwise the range
			// is start-inclusive and end-exclusive.
			if(cls.itemEd == 0){
				if(itemNo == cls.itemSt){
					fg = true;
				}
			}else if(itemNo >= cls.itemSt && itemNo < cls.itemEd){
				fg = true;
			}
			if(fg){
				retCls = cls;
				break;
			}
		}
		return retCls;
	}

	private int getColIdxItemTbxPicChangeTbl(GameLib app, int itemNum, int mode = 0)
	{
		ItemTbxPicChangeTbl cls = getClassItemTbxPicChangeTbl(app, itemNum, mode);
		int ret = -1;
		if(cls != null){
			ret = cls.colIdx;
		}
		return ret;
	}

	/// <summary>
	/// Run once before a script screen starts, so the windows, portraits, hide timer, item table
	/// and message wait all begin empty.
	/// </summary>
	private void initScrSub(GameLib app)
	{
		initSetumeiWinCtrl(app);				/* 画面「窓」初期化 */

		initBustupPosition(app);				/* キャラクター立ち絵設定：初期化 */

		initHideScrWindow();					/* 画面「窓」非表示の初期化 */

		initTbxPicChange(app);					/* 素材取得所持アイテム名変更テーブル：初期化 */

		initMessageGameWait(app);				/* メッセージウェイト制御パラメータ：初期化 */
	}

	/// <summary>
	/// Returns 0 for any failed parse, including null, non-numeric text and overflow, so a real 0
	/// and a failure look the same.
	/// </summary>
	private int int_Parse(String numStr){
		try
		{
			return int.Parse(numStr);
		}
		catch (Exception)
		{
			return 0;
		}
	}

	/// <summary>
	/// Returns the index just after the first byte equal to code, so the caller reads the data that
	/// follows. Reaching a 254 byte first returns -1.
	/// </summary>
	private int getIdxScrCode(GameLib app, int scrIdx, int code)
	{
		while(true){
			int n = get_byte_code(app, scrIdx);
			scrIdx++;
			if(n == code){
				break;
			}
			if(n == 254){
				scrIdx = -1;
				break;
			}
		}
		return scrIdx;
	}

	/// <summary>
	/// Existing parameter objects are kept; only the count and flags are reset, so old entries are
	/// ignored rather than erased.
	/// </summary>
	private void initMessageGameWait(GameLib app)
	{
		for (int i = 0; i < 2; i++)
		{
			if (messageGameWaitPara[i] == null)
			{
				messageGameWaitPara[i] = new MessageGameWaitPara("", 0, 0);
			}
		}

		messageGameWaitParaCnt = 0;
		actMessageGameWait = false;
		isHideWindowMessageGameWait = false;
	}

	/// <summary>
	/// Each condition command fills the next entry with its flag or variable index. WIN with dat 0
	/// hides the message window during the wait. Any other command stores its value as dat on the
	/// most recently added condition, so a condition must come before its value.
	/// </summary>
	private void setParaMessageGameWait(GameLib app, String cmd, int dat){
		if(cmd=="FON" || cmd=="FOF" || cmd=="FEQ" || cmd=="FDE" || cmd=="FSE"
		|| cmd=="HEQ" || cmd=="HNE" || cmd=="HDE" || cmd=="HSE")
		{
			int i = messageGameWaitParaCnt;
			messageGameWaitPara[i].cmd = cmd;
			messageGameWaitPara[i].idx = dat;
			messageGameWaitParaCnt++;
		}else if(cmd=="WIN"){
			isHideWindowMessageGameWait = (dat == 0) ? true : false;
		}else{
			int i = messageGameWaitParaCnt - 1;
			messageGameWaitPara[i].dat = dat;
		}
	}

	/// <summary>
	/// Every condition is evaluated, without stopping at the first failure. The result is only
	/// written to scr_hensu[276] when at least one fails; when all pass, the variable is left as it
	/// was.
	/// </summary>
	private void procMessageGameWait(GameLib app)
	{
		// 一旦正しいと仮定して、チェックしていく
		actMessageGameWait = true;
		int i, idx, dat;
		String cmd;
		bool f = true;
		for (i = 0; i < messageGameWaitParaCnt; i++)
		{
			cmd = messageGameWaitPara[i].cmd;
			idx = messageGameWaitPara[i].idx;
			dat = messageGameWaitPara[i].dat;
			if (!checkScrFlgScrHensu(app, cmd, idx, dat))
			{
				f = false;
			}
		}

		if (!f)
		{
			/* スクリプトの位置を変える */
			app.scr_hensu[276] = 1;
		}
	}

	/// <summary>
	/// Does nothing unless a wait ran. The redraw flag is set only when the window was not hidden,
	/// and the parameters are then reset for the next wait.
	/// </summary>
	private void exitMessageGameWait(GameLib app)
	{
		if(actMessageGameWait){
			if(!isHideWindowMessageGameWait){
				/* 描画反映 */
				app.cptDrw |= 8;
			}
			initMessageGameWait(app);
		}
	}

	// メッセージウェイト制御用メッセージウィンドウ表示が有効
	private bool isHideMessageWindow(GameLib app){
		bool ret = false;
		if(actMessageGameWait){
			ret = isHideWindowMessageGameWait;
		}
		return ret;
	}

	// メッセージウェイト制御パラメータのスクリプトフラグ及びスクリプト変数の制御中の関数
	private bool checkScrFlgScrHensu(GameLib app, String cmd, int idx, int dat)
	{
		bool f = true;
		if(cmd=="FON"){
			if((flg_chk_data_get(app, idx, dat) & 1) == 0){
				f = false;
			}
		}else if(cmd=="FOF"){
			if((flg_chk_data_get(app, idx, dat) & 1) != 0){
				f = false;
			}
		}else if(cmd=="FEQ"){
			if(flg_chk_data_get(app, idx, dat) != dat){
				f = false;
			}
		}else if(cmd=="FDE"){
			if(flg_chk_data_get(app, idx, dat) < dat){
				f = false;
			}
		}else if(cmd=="FSE"){
			if(flg_chk_data_get(app, idx, dat) > dat){
				f = false;
			}
		}else if(cmd=="HEQ"){
			if(hensu_chk_data_get(app, idx, dat) != dat){
				f = false;
			}
		}else if(cmd=="HNE"){
			if(hensu_chk_data_get(app, idx, dat) == dat){
				f = false;
			}
		}else if(cmd=="HDE"){
			if(hensu_chk_data_get(app, idx, dat) < dat){
				f = false;
			}
		}else if(cmd=="HSE"){
			if(hensu_chk_data_get(app, idx, dat) > dat){
				f = false;
			}
		}
		return f;
	}

	/// <summary>
	/// Negative durations are stored as 0, so the timer reads as already finished.
	/// </summary>
	private void setTimer(ref float tim, float sec)
	{
		if (sec < 0f)
		{
			sec = 0f;
		}

		tim = sec;
	}

	/// <summary>
	/// Subtracts the frame time and stops at 0, so a finished timer stays at exactly 0.
	/// </summary>
	private void countdownTimer(ref float tim)
	{
		if (tim > 0f)
		{
			tim -= UnityEngine.Time.deltaTime;
			if (tim < 0f)
			{
				tim = 0f;
			}
		}
	}

	/// <summary>
	/// Counts down as it checks, so it should be called once per frame for each timer.
	/// </summary>
	private bool isCompletedCountdownTimer(ref float tim)
	{
		countdownTimer(ref tim);

		return isCompletedTimer(ref tim);
	}

	private bool isCompletedTimer(ref float tim)
	{
		return (tim <= 0f) ? true : false;
	}

	/// <summary>
	/// Copies only as many entries as the shorter array holds; the rest of pos is left unchanged.
	/// </summary>
	private void getPosision(ref Pos2Int[] pos, Pos2Int[] ptbl)
	{
		for(int i = 0; i < pos.Length && i < ptbl.Length; i++){
			pos[i] = ptbl[i];
		}
	}

	private void getRect(ref RectInt[] rect, RectInt[] rtbl)
	{
		for (int i = 0; i < rect.Length && i < rtbl.Length; i++)
		{
			rect[i] = rtbl[i];
		}
	}

	/// <summary>
	/// Ends any running slot before replacing it. Every slot must be created here before the
	/// lookups run, because they read fields on each slot.
	/// </summary>
	private void initImgCtrl()
	{
		for(int i = 0; i < imgCtrl.Length; i++)
		{
			if (imgCtrl[i] != null)
			{
				imgCtrl[i].Exit();
			}
			imgCtrl[i] = new ImgCtrl();
		}
	}

	/// <summary>
	/// Mode 0 returns the first inactive slot, unless an active slot already has the name, in which
	/// case that slot is returned. Mode 1 returns only an active slot with the name, and -1 means
	/// none.
	/// </summary>
	private int getIdxImgCtrl(string name, int mode)
	{
		ImgCtrl work;
		int n = -1;
		for (int i = 0; i < imgCtrl.Length; i++)
		{
			work = imgCtrl[i];
			if (mode == 0 && n == -1 && work.act == false)
			{
				n = i;
			}
			else if (work.act == true && work.name.Equals(name))
			{
				n = i;
				break;
			}
		}
		return n;
	}

	private ImgCtrl getClassImgCtrl(string name)
	{
		ImgCtrl ret = null;
		int n = getIdxImgCtrl(name, 1);
		if (n != -1)
		{
			ret = imgCtrl[n];
		}
		return ret;
	}

	/// <summary>
	/// A request for a name already shown restarts that slot; when all eight slots are active and
	/// none matches, the request is dropped.
	/// </summary>
	private void reqImgCtrl(string name, Pos2Int pos, Pos2Int sca = null, int alp = 100, int rgb = 0xffffff, 
							float time = 0f, string easeType = "easeOutExpo")
	{
		int n = getIdxImgCtrl(name, 0);
		if (n != -1)
		{
			imgCtrl[n].Req(name, pos, sca, alp, rgb, time, easeType);
		}
	}

	private void offImgCtrl(string name)
	{
		int n = getIdxImgCtrl(name, 1);
		if (n != -1)
		{
			imgCtrl[n].Exit();
			imgCtrl[n] = new ImgCtrl();
		}
	}

	/// <summary>
	/// Call once per frame to move every active image one step.
	/// </summary>
	private void execImgCtrl()
	{
		for (int i = 0; i < imgCtrl.Length; i++)
		{
			ImgCtrl cls = imgCtrl[i];
			if (cls.act)
			{
				calcImgCtrl(i);
			}
		}
	}

	private void calcImgCtrl(string name)
	{
		int n = getIdxImgCtrl(name, 1);
		if (n != -1)
		{
			calcImgCtrl(n);
		}
	}

	private void calcImgCtrl(int idx)
	{
		ImgCtrl cls = imgCtrl[idx];
		if (cls.act)
		{
			cls.MoveCalc();
		}
	}

	/// <summary>
	/// Scales each channel of col by rgb percent and forces alpha to 0xff. For example, 0xffffff at
	/// 50 gives 127 per channel, which is 0xff7f7f7f. Results are masked to 8 bits.
	/// </summary>
	private int getRGBColorCalc(int col, int rgb)
	{
		int r = ((col >> KEY_DIR_2/*16*/) & 0xff) * rgb / 100;
		int g = ((col >> 8) & 0xff) * rgb / 100;
		int b = (col & 0xff) * rgb / 100;

		return (int)((b & 0xff) | ((g & 0xff) << 8) | ((r & 0xff) << KEY_DIR_2/*16*/) | (0xff000000));
	}

	private void drawLayoutItem(GameLib app, LayoutItem[] layout, bool act = true, int sca = 100,
								int alp = 100, int rgb = 100, int col = 0xffffff, int cols = 0x000000, int dtype = 0,
								bool active_flg = false, bool dkey_flg = false)
	{
		// A type-1 entry sets the reference item (lir) whose position, scale, alpha and colour
		// apply to the entries after it. The last key hit-rect and the zoom offsets also carry
		// over to later entries.
		int i, zoomX, zoomY;
		LayoutItem li, lir = new LayoutItem();

		RectInt rect = new RectInt(0, 0, 0, 0);

		zoomX = zoomY = 0;
		for (i = 0; i < layout.Length; i++)
		{
			li = layout[i];
			switch (li.type)
			{
				// W
				case 1:
					lir = li;
					break;
				// P
				case 2:
					// The tap-icon scale replaces sca for this entry and every later one in the
					// list.
					if(dkey_flg == true){
						int tsca = sca;
						sca = get_tap_icon_scale(app, tsca, li.key);
						if(sca != tsca){
							set_ptn_zoom_ofs(app, li.key, tsca, sca);
							zoomX = app.zoom_ofs[0];
							zoomY = app.zoom_ofs[1];
						}
					}
					drawLayoutPtn(app, li, lir, ref rect, act, sca, alp, rgb, zoomX, zoomY);
					break;
				// S
				case 3:
					// 文字はRGBを乗算で計算
					int scol = getRGBColorCalc(col, rgb);
					int scols = (cols != 0x000000) ? getRGBColorCalc(cols, rgb) : cols;
					drawLayoutStr(app, li, lir, ref rect, sca, scol, scols, dtype, zoomX);
					break;
				// B
				case 4:
					// キー押しの演出
					if(li.key != 0 && (app.joyTrg & (1L << li.key)) == 0 && (app.joy & (1L << li.key)) != 0)
					{
						sca = 110;
						int w = get_ptn_width(app, 303);
						int h = get_ptn_height(app, 303);
						zoomX = (w - w * sca / 100) / 2;
						zoomY = (h - h * sca / 100) / 2;
					}
					// Bit 14 of the pattern number is set when active_flg is true.
					window_draw(app, lir.x + li.x + zoomX, lir.y + li.y + zoomY, li.scax, li.scay, 
								!active_flg ? li.ptn : (li.ptn | (1 << 14)), 0, (li.rgb * rgb / 100));

					if (li.key != 0)
					{
						// Saves the button's area so later entries at -99999 can centre on it; the
						// hit area is registered only when act is true.
						rect = new RectInt(lir.x + li.x, lir.y + li.y, li.scax, li.scay);
						if (act)
						{
							sys_key_req(li.key, lir.x + li.x, lir.y + li.y, li.scax, li.scay, 1, 2);
						}
					}
					break;
			}
		}
	}

	/// <summary>
	/// Scales multiply as percentages: lir 100, li 50 and sca 110 give 100*50*110/10000 = 55. The
	/// -99999 coordinate centres the pattern inside the last key rect, or on lir's point when no
	/// rect is set.
	/// </summary>
	private void drawLayoutPtn(GameLib app, LayoutItem li, LayoutItem lir, ref RectInt rect, bool act = true, int sca = 100, int alp = 100, int rgb = 100, int ofsx = 0, int ofsy = 0)
	{
		int x, y, w, h, scax, scay, z;
		int aw;

		// キー押しの演出
		int cx = 0, cy = 0;
		// A held key enlarges the pattern to 110% and shifts it by half of the growth so it stays
		// centred.
		if(li.key != 0 && (app.joy & key_idx_flg_tbl[li.key]) != 0)
		{
			sca = 110;
			int sw = get_ptn_width(app, li.ptn);
			int sh = get_ptn_height(app, li.ptn);
			cx = (sw - sw * sca / 100) / 2;
			cy = (sh - sh * sca / 100) / 2;
		}

		scax = lir.scax * li.scax * sca / 10000;
		scay = lir.scay * li.scay * sca / 10000;
		w = get_ptn_width(app, li.ptn) * scax / 100;
		h = get_ptn_height(app, li.ptn) * scay / 100;

		if (li.x == -99999)
		{
			if (rect.width > 0)
			{
				x = rect.x + (rect.width - w) / 2;
			}
			else
			{
				x = lir.x - w / 2;
			}
		}
		else
		{
			x = lir.x + li.x * scax / 100;
		}

		if (li.y == -99999)
		{
			if (rect.height > 0)
			{
				y = rect.y + (rect.height - h) / 2;
			}
			else
			{
				y = lir.y - h / 2;
			}
		}
		else
		{
			y = lir.y + li.y * scay / 100;
		}

		// Alpha and colour combine the same way as the scales, as a product of three percentages.
		z = (lir.alp * li.alp * alp / 10000);
		aw = (lir.rgb * li.rgb) * rgb / 10000;

		// キー押し演出
		x += cx;
		y += cy;
		draw_ptn_sub2(app, li.ptn, x, y, scax, scay, 0, z, aw, 0, 0, 0, 0, 0, 0);

		if (li.key != 0)
		{
			rect = new RectInt(x, y, w, h);
			if (act)
			{
				sys_key_req(li.key, x, y, w, h, 1, 2);
			}
		}
	}

	/// <summary>
	/// The font size is li.fsize scaled by the reference width. Centring at -99999 uses the middle
	/// of the last key rect, and ofs shifts both x and y by the same amount.
	/// </summary>
	private void drawLayoutStr(GameLib app, LayoutItem li, LayoutItem lir, ref RectInt rect, int sca = 100, int col = 0xffffff, int cols = 0x000000, int dtype = 0, int ofs = 0)
	{
		int x, y, c, fw, fh, t;
		int gfsize = font_size;
		fw = lir.scax * sca / 100;
		fh = lir.scay * sca / 100;
		t = li.fsize * fw / 100;

		setFont(0, t);
		if (li.x == -99999)
		{
			x = rect.x + (rect.width / 2);
		}
		else
		{
			x = lir.x + li.x * fw / 100;
		}

		if (li.y == -99999)
		{
			y = rect.y + (rect.height - font_size) / 2;
		}
		else
		{
			y = lir.y + li.y * fh / 100;
		}

		// 色指定の判定
		c = (col != 0xffffff && col != -1) ? col : li.col;
		__setColor(app, c);
		c = (cols != 0x000000) ? cols : li.cols;
		setShadowColor(app, c);
		t = (dtype != 0) ? dtype : li.dtype;
		drawString_sub(app, li.str, x + ofs, y + ofs, t);
		setFont(0, gfsize);
	}

}
