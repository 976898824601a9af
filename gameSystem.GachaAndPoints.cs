/*
 * Runs the paid lottery (gacha) and the paid point balance, and adds small map helpers for overlay
 * objects, wind, snow and stop areas. gatya_play is the entry point: it calls gatya_item_generate
 * once, or once per prize in a batch, and each call rolls a tier and its contents from the weight
 * tables into a short buffer. gatya_play then adds the prizes, fills a Gatya.Object for the result
 * animation, charges points, a ticket or item 479, and saves. The point balance lives in
 * kakin_hensu slot 0, capped at 99999, and each change is saved and then reported through
 * kakin_point_update. The map helpers share scr_hensu[299] and the app's stop-area list.
 */
using UnityEngine;
using Gatya;
using System;
using Project3D;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;

public partial class gameSystem {
	/// <summary>
	/// Result animation object, created again by gatya_play for each batch; a single non-test draw
	/// only clears the draw requests and does not touch it.
	/// </summary>
	private Gatya.Object GatyaObject;
	/// <summary>
	/// Set by a single non-event draw when it uses up the last ticket, and cleared at the start of
	/// that save step.
	/// </summary>
	private bool ticket_zero;
	/// <summary>
	/// Point amount waiting for kakin_point_add_ctrl; one nonzero request is applied and then
	/// cleared, and a second deferred request made before then replaces the first.
	/// </summary>
	private int kakin_point_add_req;
	/// <summary>
	/// Set when kakin_menu_save_init runs with mode 3.
	/// </summary>
	private bool kakin_point_henkou;
	
	/// <summary>
	/// There is one row per scr_hensu[299] value. Element 0 is the overlay type, and the rest are
	/// the stop areas where it appears.
	/// </summary>
	// char_font_set reads element 0 of the row of every field 1-28 and 99: type 0 with no area
	// (no overlay) for fields 3 and 4 and from field 8 on
	private short[][] top_obj_make_area_tbl = new short[][]{
		new short[]{},
		new short[]{11, 47, 52, 57, 99, 127, 137, 143, 144, 147, 149, 155, 156, 158, 159, 175, 179, 184, 185, 186, 193, 194},
		new short[]{246},
		new short[]{0},
		new short[]{0},
		new short[]{273},
		new short[]{277},
		new short[]{0, 6},
	}.Concat(Enumerable.Repeat(new short[]{ 0 }, 92)).ToArray();
	
	/// <summary>
	/// Rectangles as {x0, y0, x1, y1} in map cells, read by snow_area_chk with x0 and y0 inclusive
	/// and x1 and y1 exclusive.
	/// </summary>
	private short[,] world_snow_area_tbl = new short[,]{
		{126, 11, 188, 95},
		{134, 6, 188, 11},
		{137, 99, 171, 106},
		{134, 92, 134, 106},
	};
	
	/// <summary>
	/// Single-draw point prices: index selOpt for weapon pages, whose rank is selOpt + 1, and index
	/// 3 for the seed lottery.
	/// </summary>
	private short[] gatya_price_tbl = new short[]{120, 245, 615, 800};
	
	/// <summary>
	/// Batch costs: [0] is the count of item 479 set before item_chk for mode 1, [1] the points for
	/// a weapon batch and [2] the points for a seed batch.
	/// </summary>
	private short[] gatya_10_price_tbl = new short[]{10, 2010, 1300};
	
	/// <summary>
	/// [0] holds weapon tier weights per rank, [1] option pool weights, [2] option level weights
	/// and [3] seed tier weights. Each is rolled against one draw out of 10000. Every part has a
	/// row for each of the six ranks of [0]; past the rows given, the last one repeats.
	/// </summary>
	private short[][][] gatya_rare_tbl = new short[][][]{
		new short[][]{
			new short[]{8, 28, 114, 350, 9500},
			new short[]{4, 15, 50, 150, 500, 1500, 9500},
			new short[]{2, 32, 90, 190, 660, 1700, 9500},
			new short[]{4, 13, 43, 93, 860, 8500, 9500},
			new short[]{4, 4, 19, 63, 210, 720, 3760, 5280, 9500},
			new short[]{2, 9, 30, 110, 342, 10308, 9500},
		},
		new short[][]{
			new short[]{3000, 2900, 2700, 1400},
			new short[]{3050, 2900, 2900, 1100},
		}.Concat(Enumerable.Repeat(new short[]{3050, 2900, 2900, 1100}, 4)).ToArray(),
		Enumerable.Repeat(new short[]{4000, 2500, 2000, 1200, 300}, 6).ToArray(),
		Enumerable.Repeat(new short[]{5600, 4000, 400}, 6).ToArray(),
	};
	
	/// <summary>
	/// Attack id per [rank][tier]. Rank 1 (lottery page 1) has one for each of its seven tiers in
	/// gatya_rare_tbl[0], as gatya_op_num_tbl does; the seventh repeats the sixth.
	/// </summary>
	private short[][] gatya_atk_tbl = new short[][]{
		new short[]{1, 1, 1, 1, 1, 1},
		new short[]{7, 7, 9, 7, 7, 9, 9},
		new short[]{11, 11, 12, 11, 11, 12},
		new short[]{14, 14, 16, 14, 14, 16},
		new short[]{18, 18, 21, 18, 18, 21},
		new short[]{22, 27, 27, 22, 27, 27},
	};
	
	/// <summary>
	/// Option ids per [rank][pool]. The pool is chosen by the weights in gatya_rare_tbl[1].
	/// gatya_item_generate copies only the first KEY_DIR_6 ids of each pool into its working table.
	/// </summary>
	private short[][][] gatya_op_tbl = new short[][][]{
		new short[][]{
			new short[]{56, 57, 58, 60, 61},
			new short[]{46, 49, 50, 51, 53, 54, 55, 56, 57, 60},
			new short[]{49, 54, 62, 63, 64, 65},
		},
		new short[][]{
			new short[]{56, 57, 58, 60, 61},
			new short[]{46, 49, 50, 51, 53, 54, 55, 56, 57, 60},
			new short[]{45, 49, 54, 62, 63, 64, 65, 66},
		},
		new short[][]{
			new short[]{56, 57, 58, 60, 61},
			new short[]{46, 49, 50, 51, 53, 54, 55, 56, 57, 60},
			new short[]{34, 35, 36, 37, 45, 49, 54, 62, 63, 64, 65, 66},
		},
		new short[][]{
			new short[]{56, 57, 58, 60, 61},
			new short[]{46, 49, 50, 51, 53, 54, 55, 56, 57, 60},
			new short[]{19, 27, 34, 35, 36, 37, 45, 49, 54, 62, 63, 64, 65, 66},
		},
		new short[][]{
			new short[]{56, 57, 58, 60, 61},
			new short[]{46, 49, 50, 51, 53, 54, 55, 56, 57, 60},
			new short[]{3, 4, 7, 19, 27, 34, 35, 36, 37, 45, 49, 54, 62, 63, 64, 65, 66},
		},
		new short[][]{
			new short[]{56, 57, 58, 60, 61},
			new short[]{46, 49, 50, 51, 53, 54, 55, 56, 57, 60},
			new short[]{0, 3, 4, 6, 7, 9, 19, 27, 34, 35, 36, 37, 45, 49, 54, 62, 63, 64, 65, 66},
		},
	};
	
	/// <summary>
	/// Number of option rolls per [rank][tier]; a roll can still add nothing when it lands on the
	/// none share.
	/// </summary>
	private short[][] gatya_op_num_tbl = new short[][]{
		new short[]{2, 0, 0, 0, 0, 0},
		new short[]{3, 3, 0, 3, 0, 0, 0},
		new short[]{3, 3, 3, 3, 3, 3},
		new short[]{3, 3, 3, 3, 3, 3},
		new short[]{3, 3, 3, 3, 3, 3},
		new short[]{3, 3, 3, 3, 3, 3},
	};
	
	/// <summary>
	/// Option level per [rank][level tier], where the level tier comes from the weights in
	/// gatya_rare_tbl[2]; rows shorter than five leave the last weight with no level.
	/// </summary>
	private short[][] gatya_op_lv_tbl = new short[][]{
		new short[]{1, 0, 0, 0, 0},
		new short[]{3, 3, 0, 3, 1},
		new short[]{4, 3, 3, 2, 4, 1},
		new short[]{4, 4, 3, 3, 5},
		new short[]{5, 4, 4, 4, 6},
		new short[]{5, 6, 5, 5, 7},
	};
	/// <summary>
	/// Indexed [rank][weapon type][tier]. Each entry is a pool of weapon ids from 100 up. The
	/// lottery pages draw weapon type 0 of ranks 0 and 1, which have a pool for every tier of
	/// gatya_rare_tbl[0]; the tiers added hold weapon 100, which has no fixed effects, leaving room
	/// for the tier's rolled options.
	/// </summary>
	private short[][][][] gatya_item_tbl = new short[][][][]{
		new short[][][]{
			new short[][]{
				new short[]{102},
				new short[]{117},
				new short[]{102, 105, 111, 114, 116, 126, 127},
				new short[]{100, 105, 107, 108, 112, 113, 116, 127},
				new short[]{100},
			},
			new short[][]{
				new short[]{111},
				new short[]{116},
				new short[]{126, 127},
			},
			new short[][]{
				new short[]{117},
				new short[]{111, 112},
				new short[]{102, 103, 104, 105, 106, 107, 108, 109, 110},
			},
			new short[][]{
				new short[]{100},
				new short[]{102},
				new short[]{100, 102},
				new short[]{117},
			},
		},
		new short[][][]{
			new short[][]{
				new short[]{102, 120},
				new short[]{100, 121},
			}.Concat(Enumerable.Repeat(new short[]{100}, 5)).ToArray(),
			new short[][]{
				new short[]{120},
				new short[]{116},
				new short[]{105, 109},
			},
			new short[][]{
				new short[]{121},
				new short[]{111},
				new short[]{107, 120},
			},
			new short[][]{
				new short[]{100},
				new short[]{109, 121},
			},
		},
		new short[][][]{
			new short[][]{
				new short[]{122},
				new short[]{123},
				new short[]{122, 124},
				new short[]{100, 103, 115, 119, 124},
			},
			new short[][]{
				new short[]{104, 119},
				new short[]{115, 124},
				new short[]{103, 122},
			},
			new short[][]{},
			new short[][]{
				new short[]{118},
				new short[]{103, 124},
			},
		},
		new short[][][]{
			new short[][]{
				new short[]{125},
				new short[]{125},
				new short[]{106},
			},
			new short[][]{
				new short[]{125},
				new short[]{125},
				new short[]{125},
			},
			new short[][]{
				new short[]{125},
				new short[]{125},
			},
			new short[][]{
				new short[]{125},
			},
		},
	};
	
	/// <summary>
	/// Seed prizes per [rank][tier][combo]. Each combo is a flat list of (item id, count) pairs.
	/// gatya_item_generate reports a combo by its position counted across every tier of the rank.
	/// </summary>
	private short[][][][] gatya_seed_item_tbl = new short[][][][]{
		new short[][][]{
			new short[][]{
				new short[]{201, 1, 202, 1},
				new short[]{201, 1, 203, 1},
				new short[]{202, 1, 203, 1},
				new short[]{201, 2},
				new short[]{202, 2},
				new short[]{203, 2},
				new short[]{201, 1, 202, 2},
				new short[]{201, 1, 203, 2},
				new short[]{202, 1, 203, 2},
				new short[]{201, 2, 202, 1},
				new short[]{201, 2, 203, 1},
				new short[]{202, 2, 203, 1},
				new short[]{201, 2, 202, 2},
				new short[]{201, 2, 203, 2},
				new short[]{202, 2, 203, 2},
			},
			new short[][]{},
			new short[][]{},
			new short[][]{},
		},
		new short[][][]{
			new short[][]{
				new short[]{205, 1},
				new short[]{206, 1},
			},
			new short[][]{
				new short[]{205, 2},
			},
			new short[][]{
				new short[]{206, 2},
			},
			new short[][]{
				new short[]{206, 1, 205, 1},
			},
		},
		new short[][][]{
			new short[][]{
				new short[]{207, 1},
				new short[]{209, 1},
				new short[]{208, 1},
				new short[]{207, 2},
				new short[]{209, 2},
				new short[]{208, 2},
				new short[]{207, 1, 209, 1},
				new short[]{207, 1, 208, 1},
				new short[]{207, 1, 209, 2},
				new short[]{207, 1, 208, 2},
				new short[]{207, 2, 209, 1},
				new short[]{207, 2, 208, 1},
				new short[]{209, 1, 208, 1},
				new short[]{207, 2, 209, 2},
				new short[]{207, 2, 208, 2},
				new short[]{209, 1, 208, 2},
				new short[]{209, 2, 208, 1},
				new short[]{209, 2, 208, 2},
			},
			new short[][]{
				new short[]{211, 1},
				new short[]{211, 2},
			},
			new short[][]{
				new short[]{212, 1},
				new short[]{212, 2},
			},
			new short[][]{
				new short[]{212, 1, 211, 1},
				new short[]{212, 1, 211, 2},
				new short[]{212, 2, 211, 1},
				new short[]{212, 2, 211, 2},
			},
		},
		new short[][][]{
			new short[][]{
				new short[]{213, 1},
				new short[]{215, 1},
				new short[]{214, 1},
				new short[]{213, 2},
				new short[]{215, 2},
				new short[]{214, 2},
				new short[]{213, 1, 215, 1},
				new short[]{213, 1, 214, 1},
				new short[]{213, 1, 215, 2},
				new short[]{213, 1, 214, 2},
				new short[]{213, 2, 215, 1},
				new short[]{213, 2, 214, 1},
				new short[]{215, 1, 214, 1},
				new short[]{213, 2, 215, 2},
				new short[]{213, 2, 214, 2},
				new short[]{215, 1, 214, 2},
				new short[]{215, 2, 214, 1},
				new short[]{215, 2, 214, 2},
			},
			new short[][]{
				new short[]{216, 1},
				new short[]{216, 2},
			},
			new short[][]{
				new short[]{217, 1},
				new short[]{217, 2},
			},
			new short[][]{
				new short[]{217, 1, 216, 1},
				new short[]{217, 1, 216, 2},
				new short[]{217, 2, 216, 1},
				new short[]{217, 2, 216, 2},
			},
		},
	};
	
	
	
	/// <summary>
	/// Fixed effects per weapon id minus 100, as (option id, level) pairs. Pairs whose option id is
	/// 0 are skipped, and the rest go before any rolled options on the weapon.
	/// </summary>
	private sbyte[][] wep_fast_kouka_tbl2 = new sbyte[][]{
		new sbyte[]{},
		new sbyte[]{},
		new sbyte[]{61, 50, 61, 100},
		new sbyte[]{},
		new sbyte[]{},
		new sbyte[]{},
		new sbyte[]{61, 81, 61, 94},
		new sbyte[]{61, 50, 61, 100},
		new sbyte[]{13, 50, 13, 90},
		new sbyte[]{},
		new sbyte[]{57, 1, 3, 1},
		new sbyte[]{61, 50, 61, 100},
		new sbyte[]{},
		new sbyte[]{},
		new sbyte[]{14, 50, 14, 90, 10, 10},
		new sbyte[]{14, 50, 14, 90, 10, 15},
		new sbyte[]{14, 50, 14, 90, 10, 20},
		new sbyte[]{14, 50, 14, 90, 50, 10},
		new sbyte[]{14, 50, 14, 90, 50, 15},
		new sbyte[]{14, 50, 14, 90, 50, 20},
		new sbyte[]{14, 50, 14, 90, 30, 10},
		new sbyte[]{14, 50, 14, 90, 30, 15},
		new sbyte[]{14, 50, 14, 90, 30, 20},
		new sbyte[]{14, 50, 14, 90, 10, 30},
		new sbyte[]{14, 50, 14, 90, 50, 30},
		new sbyte[]{14, 50, 14, 90, 30, 30},
		new sbyte[]{14, 50, 14, 90, 1, 15},
		new sbyte[]{14, 50, 14, 90, 1, 30},
		new sbyte[]{14, 50, 14, 90, 3, 10},
		new sbyte[]{14, 50, 14, 90, 3, 20},
	};
	
	/// <summary>
	/// Sends the player to the store page built from pack_name and records that the review was
	/// done. Both the system flags and the point block are saved straight away.
	/// </summary>
	void review_jump_set( GameLib app )
	{
		Application.OpenURL("market://details?id="+pack_name);
		app.review_flg = 0;
		back_draw_cnt = 3;
		// Only outside the title jump is scr_flg[185] raised, and only there are the 276/277
		// message state and bit 26 of cptDrw reset.
		if( app.title_jump == 0 ) {
			app.scr_flg[185] = 1;
		}
		app.sys_save[KEY_DIR_18] = 1;
		// KEY_DIR_18 is marked before the save so the review state persists.
		data_idx_save( app,app.sys_save, 0, 0, SYS_KEY_BUTTON_ON );
		data_idx_save_short( app,app.kakin_hensu, 6, 0, app.kakin_hensu.Length );
		kakin_point_update( app );
		if( app.title_jump == 0 ) {
			if( app.scr_hensu[277] == 9 ) {
				app.scr_hensu[276] = 1;
				app.scr_hensu[277] = 0;
			}
			app.cptDrw &= ~(1 << 26);
		}
	}
	
	/// <summary>
	/// Stores the current selection in selOpt, selUse and selSubMnu before any of it is reset. The
	/// copy has to come first: selGrp is zeroed further down, after its value has gone to selUse.
	/// Mode 0 marks a review request, and any other mode is kept in kakin_jump_flg.
	/// </summary>
	void kakin_menu_save_init( GameLib app, short mode )
	{
		app.selOpt = app.selSys;
		app.selUse = app.selGrp;
		app.selSubMnu = app.selAsk;
		if( mode == 0 ) {
			app.review_flg = 1;
		}else {
			app.kakin_jump_flg = mode;
			if( mode == 3 ) {
				kakin_point_henkou = true;
			}
		}
		// Outside the shop the whole menu state is rebuilt: player position, message state 276,
		// 277 and 7 kept in keep_msg_game, and cursors cleared. Inside the shop only
		// menu_save_init runs, and kakin_shop_flg moves to 2.
		if( app.kakin_shop_flg == 0 ) {
			app.selMnu = 8;
			app.selSys = 0;
			app.not_flip_cnt = 2;
			
			player_pos_hensu_set( app, app.scr_hensu, FieldManager.ObjectPosGet(app.plyIdx), FieldManager.ObjectAngleGet(app.plyIdx) );
			app.keep_msg_game[0] = app.scr_hensu[276];
			app.keep_msg_game[1] = app.scr_hensu[277];
			app.keep_msg_game[2] = app.scr_hensu[7];
			app.mnuFlg = KEY_DIR_SHARP;
			app.player_max = (sbyte)player_num_get( app );
			app.map_name_pha = 0;
			app.itemIdxSta = 0;
			app.itemIdx = 0;
			app.show_stat_sel = 0;
			app.show_chr = 0;
			app.selGrp = 0;
			app.selCurPos = -1;
			app.selCurSubPos = -1;
			app.item_use_mode = 0;
			app.use_item_num = -1;
			app.use_item_chr = -1;
			app.sub_cock_draw_cancel_flg = 0;
			menu_save_init( app );
			app.sftKeyChg = 0;
		}else {
			menu_save_init( app );
			app.kakin_shop_flg = 2;
		}
	}
	
	/// <summary>
	/// kakin_shop_flg is 0 outside the shop; kakin_menu_save_init sets 2 for the save screen it opens.
	/// </summary>
	void initKakinShop( GameLib app, int mode )
	{
		// The mode is cast to byte, so any value that is nonzero as a byte makes isKakinShop true.
		app.kakin_shop_flg = (byte)mode;
	}
	
	bool isKakinShop( GameLib app )
	{
		return app.kakin_shop_flg != 0;
	}
	
	/// <summary>
	/// A non-positive setPoint does nothing. With set_flg 0 the amount is added. Otherwise the
	/// difference from the current balance is added so the balance becomes setPoint: balance 300
	/// with setPoint 1000 adds 700, and setPoint 200 adds -100.
	/// </summary>
	void kakin_point_set( GameLib app, int setPoint, int set_flg = 0 )
	{
		int point;
		
		if( setPoint > 0 ) {
			if( set_flg == 0 ) {
				kakin_point_add( app, setPoint );
			}else {
				point = sint_get( app, app.kakin_hensu ,0);
				point = setPoint - point;
				kakin_point_add( app, point );
			}
		}
	}
	
	public void kakin_point_add_ctrl( GameLib app )
	{
		if( kakin_point_add_req != 0 ) {
			kakin_point_add( app, kakin_point_add_req );
			kakin_point_add_req = 0;
		}
	}
	
	/// <summary>
	/// With req nonzero the amount is only queued for kakin_point_add_ctrl. Otherwise it is added,
	/// clamped at 99999 from above only, written back, saved to data slot 6 and reported. Example:
	/// 99950 + 120 stores 99999.
	/// </summary>
	void kakin_point_add( GameLib app, int addPoint, int req = 0 )
	{
		int point;
		
		point = sint_get( app, app.kakin_hensu ,0);
		if( req != 0 ) {
			kakin_point_add_req = addPoint;
		}else {
			point += addPoint;
			if( point > 99999 ) {
				point = 99999;
			}
			sint_set( app, app.kakin_hensu ,0, point);
			data_idx_save_short( app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length );
			kakin_point_update( app );
		}
	}
	
	/// <summary>
	/// Reads the balance from kakin_hensu slot 0 and passes it to
	/// Binding.user_priritec_point_update. Every saving path in this file calls it after changing
	/// points.
	/// </summary>
	void kakin_point_update( GameLib app )
	{
		int point;
		
		point = sint_get( app, app.kakin_hensu, 0);
		Binding.user_priritec_point_update(point);
	}
	
	/// <summary>
	/// Fills wep_data with one prize and returns its tier. For weapons the layout is [0] weapon id,
	/// [1] attack id, [2] option count k, then (option, level) pairs from index 3, with unused
	/// pairs set to -1. For seeds (kakin_gatya_mode nonzero) it is [0] pair count, [1] combo index
	/// across tiers, then (item, count) pairs from index 2, with the rest 0.
	/// </summary>
	int gatya_item_generate( GameLib app, int wep_type, int rank, short[] wep_data )
	{
		int i;
		int j;
		int k;
		int l;
		int m;
		int rnd;
		int pool;
		int ret;
		short item_wep_id;
		short item_atk_id;
		short item_op_num;
		
		short[,] item_op_ary = new short[4, 2];
		short[,] op_tbl_work = new short[3, KEY_DIR_6];
		
		int[] op_pool = new int[3];

		// One draw picks the tier by walking the weights and subtracting each one until the
		// remainder falls below the current weight. Rank 0 {8, 28, ...} with a roll of 30: 30 >= 8
		// leaves 22, and 22 < 28 gives tier 1.
		rnd = srnd_i( app, 1, 10000 );
		if( app.kakin_gatya_mode == 0 ) {
			for( ret=0 ; ret<gatya_rare_tbl[0][rank].Length ; ret++ ) {
				if( rnd < gatya_rare_tbl[0][rank][ret] ) {
					break;
				}
				rnd -= gatya_rare_tbl[0][rank][ret];
			}
			// An event draw always yields tier 0, whatever was rolled.
			if( app.gatya_event_flg != 0 ) {
				ret = 0;
			}
			pool = gatya_item_tbl[rank][wep_type][ret].Length;
			// The draw over the pool length is used directly as an index into that tier's weapon
			// pool.
			rnd = srnd_i( app, 1, (long)pool );
			item_wep_id = gatya_item_tbl[rank][wep_type][ret][rnd];
			item_atk_id = gatya_atk_tbl[rank][ret];
			// Working copies of the three option pools, padded with -1 to KEY_DIR_6 columns.
			// op_pool holds the live count of each pool, so picks can shrink the pools without
			// changing the tables.
			for( j=0 ; j<3 ; j++ ) {
				pool = gatya_op_tbl[rank][j].Length;
				op_pool[j] = 0;
				for( i=0 ; i<KEY_DIR_6 ; i++ ) {
					if( i < pool ) {
						op_tbl_work[j,i] = gatya_op_tbl[rank][j][i];
						op_pool[j]++;
					}else {
						op_tbl_work[j,i] = -1;
					}
				}
			}
			k = 0;
			// Fixed effects are placed first, so rolled options follow them in item_op_ary. Weapon
			// 110 (row 10, {57,1,3,1}) starts with (57,1) and (3,1), so k = 2.
			for( i=0 ; i<wep_fast_kouka_tbl2[item_wep_id - 100].Length/2 ; i++ ) {
				if( wep_fast_kouka_tbl2[item_wep_id - 100][i*2] != 0 ) {
					item_op_ary[k,0] = wep_fast_kouka_tbl2[item_wep_id - 100][i*2];
					item_op_ary[k,1] = wep_fast_kouka_tbl2[item_wep_id - 100][i*2 + 1];
					k++;
				}
			}
			for( i=0 ; i<gatya_op_num_tbl[rank][ret] ; i++ ) {
				rnd = srnd_i( app, 1, 10000 );
				// The pool is picked by weight, one a pool. If the roll passes the pools' weights
				// (a row's last weight is the share of none), this slot adds no option and k stays
				// the same.
				for( j=0 ; j<op_pool.Length ; j++ ) {
					if( rnd < gatya_rare_tbl[1][rank][j] ) {
						// l is drawn over the live count of pool j, so only ids not yet removed
						// can be picked.
						l = srnd_i( app, 1, op_pool[j] );
						item_op_ary[k,0] = op_tbl_work[j,l];
						item_op_num = op_tbl_work[j,l];
						// The chosen id is removed from all three pools, because some ids sit in
						// more than one, so one weapon never rolls the same option twice. Each
						// removal sets the slot to -1, bubbles it past the live entries and lowers
						// the count. For example, 56 picked from pool 0 also leaves pool 1.
						for( m=0 ; m<3 ; m++ ) {
							for( l=0 ; l<op_pool[m] ; l++ ) {
								if( op_tbl_work[m,l] == item_op_num ) {
									break;
								}
							}
							if( l < op_pool[m] ) {
								op_tbl_work[m,l] = -1;
								for( ; l<op_pool[m]-1 ; l++ ) {
									short tmp = op_tbl_work[m,l];
									op_tbl_work[m,l] = op_tbl_work[m,l+1];
									op_tbl_work[m,l+1] = tmp;
								}
								op_pool[m]--;
							}
						}
						// Level roll with the same subtraction walk: 6600 against
						// {4000,2500,2000,...} leaves 2600, then 100, which stops at index 2; for
						// rank 2 that is gatya_op_lv_tbl[2][2] = 3.
						rnd = srnd_i( app, 1, 10000 );
						for( m=0 ; m<gatya_rare_tbl[2][rank].Length ; m++ ) {
							if( rnd < gatya_rare_tbl[2][rank][m] ) {
								item_op_ary[k,1] = gatya_op_lv_tbl[rank][m];
								break;
							}
							rnd -= gatya_rare_tbl[2][rank][m];
						}
						// The ref local writes straight into item_op_ary. Options whose maximum
						// level is KEY_DIR_11 get a quarter of the rolled level, by integer
						// division and never below 1: 6 becomes 1, and 3 gives 0, which is raised
						// to 1.
						if( wep_option_lv_max( app, item_op_ary[k,0] ) == KEY_DIR_11 ) {
							ref short tmp = ref item_op_ary[k,1];
							tmp = (short)(tmp / 4);
							if( item_op_ary[k,1] == 0 ) {
								item_op_ary[k,1] = 1;
							}
						}
						k++;
						break;
					}
					rnd -= gatya_rare_tbl[1][rank][j];
				}
			}
			
			wep_data[0] = item_wep_id;
			wep_data[1] = item_atk_id;
			wep_data[2] = (short)k;

			j=0;
			// Pairs past k are filled with -1 so callers can tell unused slots apart.
			for( i=3 ; i<wep_data.Length ; i+=2 ) {
				if( j < k ) {
					wep_data[i + 0] = item_op_ary[j,0];
					wep_data[i + 1] = item_op_ary[j,1];
					j++;
				}else {
					wep_data[i + 0] = -1;
					wep_data[i + 1] = -1;
				}
			}
		}else {
			// The seed lottery uses the weights in gatya_rare_tbl[3] from the same first roll.
			for( ret=0 ; ret<gatya_rare_tbl[3][rank].Length ; ret++ ) {
				if( rnd < gatya_rare_tbl[3][rank][ret] ) {
					break;
				}
				rnd -= gatya_rare_tbl[3][rank][ret];
			}
			if( app.gatya_event_flg != 0 ) {
				ret = 0;
			}
			pool = gatya_seed_item_tbl[rank][ret].Length;
			int retryFlg;
			// The combo is drawn again until spe_item_get_chk accepts every item id in it. Only
			// the ids are checked; the counts at odd positions are skipped by the step of 2.
			do {
				retryFlg = 0;
				item_wep_id = (short)srnd_i( app, 1, pool );
				for( i=0 ; i<gatya_seed_item_tbl[rank][ret][item_wep_id].Length ; i+=2 ) {
					j = gatya_seed_item_tbl[rank][ret][item_wep_id][i];
					if( !spe_item_get_chk( app, j ) ) {//シードアイテムの特定アイテムを取得してなかったら抽選し直し
						retryFlg= 1;
						break;
					}
				}
			}while( retryFlg != 0 );
			// The whole buffer is zeroed first because it is shared with weapon draws, which write
			// up to index 10.
			for( i=0 ; i<wep_data.Length ; i++ ) {
				wep_data[i] = 0;
			}
			wep_data[0] = (short)(gatya_seed_item_tbl[rank][ret][item_wep_id].Length / 2);
			k = 0;
			// The combo index counts every combo in earlier tiers. Example: rank 1, tier 2, combo
			// 0 gives tiers of length 2 and 1, so wep_data[1] = 3.
			for( i=0 ; i<ret ; i++ ) {
				k += gatya_seed_item_tbl[rank][i].Length;
			}
			wep_data[1] = (short)(k + item_wep_id);
			for( i=0 ; i<gatya_seed_item_tbl[rank][ret][item_wep_id].Length ; i++ ) {
				wep_data[2 + i] = gatya_seed_item_tbl[rank][ret][item_wep_id][i];
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Runs one lottery action and returns the tier, or the highest tier in a batch. Mode 1 draws
	/// rank 0 and is settled through item 479. Other modes draw rank selOpt + 1 (rank 1 in seed
	/// mode) and cost points unless a ticket or an event applies. With test_flg set, only
	/// gatya_item_generate runs: nothing is granted, charged or saved, and ret_wep_idx is -1.
	/// </summary>
	short gatya_play( GameLib app, byte mode, out int ret_wep_idx, bool test_flg )
	{
		short ret;
		long time;
		int i;
		int j;

		ret = 0;
		
		// Both the 2D draw requests and the Gatya.Object use this point, shifted by the screen
		// offset and the 2D camera offset.
		int ofx = 480 + screen_ofx + (int)G2dCameraOffsetX;
		int ofy = 320 + screen_ofy + (int)G2dCameraOffsetY;
		if( test_flg == false ) {
			if( app.gatya_renzoku_flg != 0 ) {
				app.gatya_renzoku_idx = 1;
				app.gatya_rare_cnt = 0;
				draw_2d_req_init( app );
				short max_w_rare = 0;
				if( app.kakin_gatya_mode == 0 ) {
					GatyaObject = Gatya.Object.Init(ofx, ofy, 266);
					// Each prize is added to the inventory as it is drawn, so the generate_data
					// buffer can be reused on the next pass.
					for( i=0 ; i<gacha_renzoku_max_get( app ) ; i++ ) {
						if( mode == 1 ) {
							app.renzoku_wep_rare_save[i] = (short)gatya_item_generate( app, 0, 0, app.generate_data );
						}else {
							app.renzoku_wep_rare_save[i] = (short)gatya_item_generate( app, app.selOdr, app.selOpt + 1, app.generate_data );
						}
						if( max_w_rare < app.renzoku_wep_rare_save[i] ) {
							max_w_rare = app.renzoku_wep_rare_save[i];
						}
						// Ids from 220 up go through item_chk as plain items, and their text shows
						// DEF from amr_def_tbl[id - 220]. Lower ids are weapons.
						if( app.generate_data[0] >= 220 ) {//アイテム
							app.renzoku_wep_idx_save[i] = app.generate_data[0];
							item_chk( app, app.renzoku_wep_idx_save[i], 1 );
						}else {
							// The option count from gatya_item_generate decides how many pairs
							// follow the attack id: 1, 2 or 3 pairs. Any other count, including 0,
							// passes all four pairs, with the unused ones at -1.
							if( app.generate_data[2] == 1 ) {
								app.renzoku_wep_idx_save[i] = add_have_wep_item( app, app.generate_data[0], 0, new short[]{ app.generate_data[1] ,app.generate_data[3] ,app.generate_data[4] } );
							}else {
								if( app.generate_data[2] == 2 ) {
									app.renzoku_wep_idx_save[i] = add_have_wep_item( app, app.generate_data[0], 0, new short[]{ app.generate_data[1] 
																													  ,app.generate_data[3] 
																													  ,app.generate_data[4] 
																													  ,app.generate_data[5] 
																													  ,app.generate_data[6] } );
								}else {
									if( app.generate_data[2] == 3 ) {
										app.renzoku_wep_idx_save[i] = add_have_wep_item( app, app.generate_data[0], 0, new short[]{ app.generate_data[1] 
																														  ,app.generate_data[3] 
																														  ,app.generate_data[4] 
																														  ,app.generate_data[5] 
																														  ,app.generate_data[6] 
																														  ,app.generate_data[7] 
																														  ,app.generate_data[8] } );
									}else {
										app.renzoku_wep_idx_save[i] = add_have_wep_item( app, app.generate_data[0], 0, new short[]{ app.generate_data[1] 
																														  ,app.generate_data[3] 
																														  ,app.generate_data[4] 
																														  ,app.generate_data[5] 
																														  ,app.generate_data[6] 
																														  ,app.generate_data[7] 
																														  ,app.generate_data[8] 
																														  ,app.generate_data[9] 
																														  ,app.generate_data[10] } );
									}
								}
							}
						}
						// Non-mode-1 pages show the tier one step higher, which matches the +1 on
						// their draw-request id below.
						int set_w_r_c;
						if( mode == 1 ) {
							set_w_r_c = app.renzoku_wep_rare_save[i];
						}else {
							set_w_r_c = app.renzoku_wep_rare_save[i] + 1;
						}
						Gatya.Item item = new Gatya.Item( set_w_r_c, app.renzoku_wep_idx_save[i] );
			        	if (item.ItemID >= 220)
			        	{
							item.text = string.Format("{0}を手に入れました！　ＤＥＦ{1}",app.code_put_work_str[0],get_str_large_num( app, amr_def_tbl[item.ItemID - 220], 1 ));
			        	}else {
							// Each held weapon packs its id offset in the low byte and its kind in
							// the high byte. A value of 786 gives weapon 18 + 100 = 118 and kind
							// 3.
							j = (short)(app.scr_hensu[1740 + item.ItemID] & 255) + 100;
							short kind = (short)((app.scr_hensu[1740 + item.ItemID] >> 8) & 255);
							item.text = string.Format("{0}を手に入れました！　ＡＴＫ{1}",get_wep_name_code2( app, j,get_wep_param( app, kind, 1 ),get_wep_slot_num( app, kind ), 0 ),get_str_large_num( app, get_wep_atk( app, j, kind, 3, 0 ), 1 ));
			        	}
						GatyaObject.SetItemList(item);
						// Tiers 2 and up count as rare for gatya_rare_cnt.
						if( app.renzoku_wep_rare_save[i] >= 2 ) {
							app.gatya_rare_cnt++;
						}
					}
					ret = (short)max_w_rare;
					ret_wep_idx = app.renzoku_wep_idx_save[0];//どの武器に対して実行されているか分からないのでとりあえず一つ目の武器を返す
					// Mode 1 spends gatya_10_price_tbl[0] of item 479. Other modes subtract 2010
					// points with no check against the balance.
					if( mode == 1 ) {
						app.item_chk_cnt = gatya_10_price_tbl[0];
						item_chk( app, 479, 0 );
						analytics_send_idx( app, 88, 1 );
					}else {
						sint_add( app, app.kakin_hensu ,0, gatya_10_price_tbl[1] * -1);
						analytics_send_idx( app, 90, 1 );
					}
					// Draw request 5100 + tier when kakin_gatya_flg is 1, and one higher
					// otherwise.
					if( app.kakin_gatya_flg == 1 ) {
						draw_2d_req( app, 5100 + ret, ofx, ofy );
					}else {
						draw_2d_req( app, 5100 + ret + 1, ofx, ofy );
					}
					GatyaObject.StartAnimation();
				}else {
					// A seed batch always runs exactly 11 draws, unlike the weapon batch, which
					// uses gacha_renzoku_max_get.
					GatyaObject = Gatya.Object.Init(ofx, ofy, 266);
					
					for( i=0 ; i<11 ; i++ ) {
						if( mode == 1 ) {
							app.renzoku_wep_rare_save[i] = (short)gatya_item_generate( app, 0, 0, app.generate_data );
						}else {
							app.renzoku_wep_rare_save[i] = (short)gatya_item_generate( app, 0, app.selOpt + 1, app.generate_data );
						}
						if( max_w_rare < app.renzoku_wep_rare_save[i] ) {
							max_w_rare = app.renzoku_wep_rare_save[i];
						}
						if( app.renzoku_wep_rare_save[i] >= 2 ) {
							app.gatya_rare_cnt++;
						}
						// For seeds this slot holds the number of items in the combo, not an
						// inventory index. The Gatya.Item is built from the last item of the
						// combo, and its text is that item's name.
						app.renzoku_wep_idx_save[i] = app.generate_data[0];
						int item_no = 1;
						for( j=0 ; j<app.generate_data[0] ; j++ ) {
							app.renzoku_item_no_save[i,j] = app.generate_data[2 + j * 2];
							app.renzoku_item_num_save[i,j] = app.generate_data[3 + j * 2];
							app.item_chk_cnt = app.generate_data[3 + j * 2];
							item_chk( app, app.generate_data[2 + j * 2], 1 );
							app.code_put_work_str[0] = item_nam_tbl[app.generate_data[2 + j * 2]];
							item_no = app.generate_data[2 + j * 2];
							spe_item_get( app, item_no );
						}
						int set_w_r_c;
						if( mode == 1 ) {
							set_w_r_c = app.renzoku_wep_rare_save[i];
						}else {
							set_w_r_c = app.renzoku_wep_rare_save[i] + 1;
						}
						Gatya.Item item = new Gatya.Item( set_w_r_c, item_no );
						item.text = app.code_put_work_str[0];
						GatyaObject.SetItemList(item);
					}
					ret = (short)max_w_rare;
					ret_wep_idx = 0;//複数獲得した場合０を返す
					if( mode == 1 ) {
						app.item_chk_cnt = gatya_10_price_tbl[0];
						item_chk( app, 479, 0 );
						analytics_send_idx( app, 88, 1 );
					}else {
						sint_add( app, app.kakin_hensu ,0, gatya_10_price_tbl[2] * -1);
						analytics_send_idx( app, 92, 1 );
					}
					if( app.kakin_gatya_flg == 1 ) {
						draw_2d_req( app, 5100 + ret, ofx, ofy );
					}else {
						draw_2d_req( app, 5100 + ret + 1, ofx, ofy );
					}
				}
				// After a batch the game is saved to slot sys_save[4], shifted up by one from 3 so
				// it never lands on slot 3, and then to slot 3. Value 3 saves to 4 and then 3. The
				// point block is then saved and reported.
				GatyaObject.StartAnimation();//ガチャ開始の命令
				time = now_get_game_time( app );
				app.startGameTime = currentTimeMillis();
				if( app.sys_save[4] < 3 ) {
					game_save( app, time, app.sys_save[4] );
				}else {
					game_save( app, time, app.sys_save[4] + 1 );
				}
				game_save( app, time, 3 );
				data_idx_save_short( app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length );
				kakin_point_update( app );
				requestNotifySaveNow( app, false );
			}else {
				draw_2d_req_init( app );
				if( app.kakin_gatya_mode == 0 ) {
					if( mode == 1 ) {
						ret = (short)gatya_item_generate( app, 0, 0, app.generate_data );
						item_chk( app, 479, 0 );
						analytics_send_idx( app, 87, 1 );
					}else {
						ret = (short)gatya_item_generate( app, app.selOdr, app.selOpt + 1, app.generate_data );
						// Points are subtracted only outside events and only when no ticket is
						// held; the ticket itself is taken after the save below.
						if( app.gatya_event_flg == 0 ) {
							if( GetTicket(app) <= 0 ) {
								sint_add( app, app.kakin_hensu ,0, gatya_price_tbl[app.selOpt] * -1);
							}
							analytics_send_idx( app, 89, 1 );
						}
					}
					
					if( app.kakin_gatya_flg == 1 ) {
						draw_2d_req( app, 5100 + ret, ofx, ofy );
					}else {
						draw_2d_req( app, 5100 + ret + 1, ofx, ofy );
					}
					// A single weapon is added with 2 as the second argument of add_have_wep_item,
					// where batch draws pass 0. The returned index becomes ret_wep_idx.
					if( app.generate_data[2] == 1 ) {
						ret_wep_idx = add_have_wep_item( app, app.generate_data[0], 2, new short[]{ app.generate_data[1] ,app.generate_data[3] ,app.generate_data[4] } );
					}else {
						if( app.generate_data[2] == 2 ) {
							ret_wep_idx = add_have_wep_item( app, app.generate_data[0], 2, new short[]{ app.generate_data[1] 
																											  ,app.generate_data[3] 
																											  ,app.generate_data[4] 
																											  ,app.generate_data[5] 
																											  ,app.generate_data[6] } );
						}else {
							if( app.generate_data[2] == 3 ) {
								ret_wep_idx = add_have_wep_item( app, app.generate_data[0], 2, new short[]{ app.generate_data[1] 
																												  ,app.generate_data[3] 
																												  ,app.generate_data[4] 
																												  ,app.generate_data[5] 
																												  ,app.generate_data[6] 
																												  ,app.generate_data[7] 
																												  ,app.generate_data[8] } );
							}else {
								ret_wep_idx = add_have_wep_item( app, app.generate_data[0], 2, new short[]{ app.generate_data[1] 
																												  ,app.generate_data[3] 
																												  ,app.generate_data[4] 
																												  ,app.generate_data[5] 
																												  ,app.generate_data[6] 
																												  ,app.generate_data[7] 
																												  ,app.generate_data[8] 
																												  ,app.generate_data[9] 
																												  ,app.generate_data[10] } );
							}
						}
					}
				}else {
					if( mode == 1 ) {
						ret = (short)gatya_item_generate( app, 0, 0, app.generate_data );
						item_chk( app, 479, 0 );
						analytics_send_idx( app, 87, 1 );
					}else {
						ret = (short)gatya_item_generate( app, 0, 1, app.generate_data );
						if( app.gatya_event_flg == 0 ) {
							if( GetTicket(app) <= 0 ) {
								sint_add( app, app.kakin_hensu ,0, gatya_price_tbl[3] * -1);
							}
							analytics_send_idx( app, 91, 1 );
						}
					}
					if( app.kakin_gatya_flg == 1 ) {
						draw_2d_req( app, 5100 + ret, ofx, ofy );
					}else {
						draw_2d_req( app, 5100 + ret + 1, ofx, ofy );
					}
					// Each (item, count) pair is granted through item_chk with its count, and also
					// passed to spe_item_get so special items are flagged.
					for( i=0 ; i<app.generate_data[0] ; i++ ) {
						app.item_chk_cnt = app.generate_data[3 + i * 2];
						item_chk( app, app.generate_data[2 + i * 2], 1 );
						spe_item_get( app, app.generate_data[2 + i * 2] );
					}
					ret_wep_idx = 0;
				}
				// Event draws skip saving and tickets entirely.
				if( app.gatya_event_flg == 0 ) {
					time = now_get_game_time( app );
					app.startGameTime = currentTimeMillis();
					if( app.sys_save[4] < 3 ) {
						game_save( app, time, app.sys_save[4] );
					}else {
						game_save( app, time, app.sys_save[4] + 1 );
					}
					game_save( app, time, 3 );
					ticket_zero = false;
					// A ticket is used by any single non-event draw held while kakin_gatya_flg is
					// not 1, including mode 1.
					if( GetTicket(app) > 0 && app.kakin_gatya_flg!=1 && app.gatya_event_flg == 0 ) {
						AddTicket(app, -1);
						// Taking the ticket item would name it in place of the prize the result shows.
						string prize = app.code_put_work_str[0];
						item_chk( app, 469, 0 );
						app.code_put_work_str[0] = prize;
						if( GetTicket(app) == 0 ) {
							ticket_zero = true;
						}
						analytics_send_idx( app, 93, 1 );
					}else {
						// Points change only when no ticket was held, so only this branch saves
						// the point block.
						data_idx_save_short( app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length );
					}
					kakin_point_update( app );
					requestNotifySaveNow( app, false );
				}
			}
		}else {
			if( app.kakin_gatya_mode == 0 ) {
				if( mode == 1 ) {
					ret = (short)gatya_item_generate( app, 0, 0, app.generate_data );
				}else {
					ret = (short)gatya_item_generate( app, app.selOdr, app.selOpt + 1, app.generate_data );
				}
			}else {
				if( mode == 1 ) {
					ret = (short)gatya_item_generate( app, 0, 0, app.generate_data );
				}else {
					ret = (short)gatya_item_generate( app, 0, 1, app.generate_data );
				}
			}
			ret_wep_idx = -1;//テストの場合のみ０以下を返す
		}
		
		return ret;
	}
	
	/// <summary>
	/// Flags a special item the first time it is obtained. Row i of spe_item_list has its id in
	/// column 0 and owns bits 2i (got) and 2i+1 (shown) of scr_hensu[1267]. On first get it sets
	/// scr_hensu[column 1] to 1 and sets a bit in the 32-bit block at 3229 + column 2 × 32. Ids not
	/// in the list do nothing.
	/// </summary>
	void spe_item_get( GameLib app, int item_no )
	{
		int i;
		
		for( i=0 ; i<spe_item_list.GetLength(0) ; i++ ) {
			if( spe_item_list[i,0] == item_no ) {
				break;
			}
		}
		if( i < spe_item_list.GetLength(0) ) {
			if( ( app.scr_hensu[1267] & (1 << (i * 2)) ) == 0 ) {
				app.scr_hensu[1267] |= (short)(1 << (i * 2));
				app.scr_hensu[spe_item_list[i,1]] = 1;
				sint_bit_set( app, app.scr_hensu, 3229 + (spe_item_list[i,2] * 32), 32, spe_item_list[i,3] + 1, 1 );
			}
		}
	}
	
	/// <summary>
	/// Returns bit i for each special item obtained but not yet reported, and marks it reported, so
	/// each item comes back once. Row 2 obtained: the first call returns 4 and sets bit 5 of
	/// scr_hensu[1267], and the next call returns 0.
	/// </summary>
	int chk_spe_item_get_disp( GameLib app )
	{
		int i;
		int ret;
		
		ret = 0;
		for( i=0 ; i<spe_item_list.GetLength(0) ; i++ ) {
			if( ( app.scr_hensu[1267] & (1 << (i * 2)) ) != 0 ) {
				if( ( app.scr_hensu[1267] & (1 << (i * 2 + 1)) ) == 0 ) {
					app.scr_hensu[1267] |= (short)(1 << (i * 2 + 1));
					ret |= (1 << i);
				}
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Items 55, 56, 59 and 60 are refused while scr_hensu[KEY_DIR_6] is below KEY_DIR_6, and 57
	/// and 61 while it is below KEY_DIR_31. Any other id passes.
	/// </summary>
	bool spe_item_get_chk( GameLib app, int item_no )
	{
		bool ret = true;
		
		if( app.scr_hensu[KEY_DIR_6] < KEY_DIR_6 ) {
			if( item_no == 55 || item_no == 56 || item_no == 59 || item_no == 60 ) {
				ret = false;
			}
		}
		
		if( app.scr_hensu[KEY_DIR_6] < KEY_DIR_31 ) {
			if( item_no == 57 || item_no == 61 ) {
				ret = false;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Only directions 0 and 2 set wind: strength 4 or 8 (chosen by scr_flg[KEY_DIR_23]) when
	/// scr_hensu[299] &lt;= 0, and 5 otherwise. Direction 0 negates it, so field 3 gives -5. Any
	/// other direction leaves 0.
	/// </summary>
	void map_top_obj_wind_set( GameLib app, int vec )
	{
		app.map_top_obj_wind = 0;
		if( vec == 0 || vec == 2 ) {
			if( app.scr_hensu[299] <= 0 ) {
				if( app.scr_flg[KEY_DIR_23] == 0 ) {
					app.map_top_obj_wind = 4;
				}else {
					app.map_top_obj_wind = 8;
				}
			}else {
				app.map_top_obj_wind = 5;
			}
			if( vec == 0 ) {
				app.map_top_obj_wind *= -1;
			}
		}
	}
	
	/// <summary>
	/// Returns 1 when (x, y) lies in any rectangle with the right and bottom edges exclusive: (130,
	/// 50) falls inside {126, 11, 188, 95}. Otherwise it returns 0.
	/// </summary>
	int snow_area_chk( GameLib app, int x, int y )
	{
		int i;
		int j;
		int ret;
		
		ret = 0;
		j = world_snow_area_tbl.GetLength(0);
		for( i=0 ; i<j ; i++ ) {
			if( x >= world_snow_area_tbl[i,0] && x < world_snow_area_tbl[i,2] && y >= world_snow_area_tbl[i,1] && y < world_snow_area_tbl[i,3] ) {
				ret = 1;
				break;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Returns the first stop area containing the point, using the same half-open test. With no
	/// match it returns def_ret, which by default is 0, the same value as stop area 0.
	/// </summary>
	int map_stop_area_chk( GameLib app, int x, int y, int def_ret = 0 )
	{
		int i;
		int ret;
		
		ret = def_ret;
		for( i=0 ; i<app.scr_stop_cnt ; i++ ) {
			if( x >= app.scr_stop[i][0] && x < app.scr_stop[i][2] && y >= app.scr_stop[i][1] && y < app.scr_stop[i][3] ) {
				ret = i;
				break;
			}
		}
		
		return ret;
	}
	
	void map_top_obj_init( GameLib app )
	{
		app.map_top_obj_on = 0;
		app.map_top_obj_make_time = 0;
		app.map_top_obj_make_time_max = 0;
		app.map_top_obj_type = 0;
		app.map_top_obj_mode = 0;
		app.map_top_obj_sub_time = 0;
		
		// All 400 slots are freed, since map_top_obj_make treats -1 as free. The check after this
		// decides whether the overlay is on for the current field.
		for( int i=0 ; i<400 ; i++ ) {
			app.map_top_obj_use[i] = -1;
			app.map_top_obj_x[i] = 0;
			app.map_top_obj_y[i] = 0;
			app.map_top_obj_ptn[i] = -1;
		}
		map_top_obj_chk( app );
	}
	
	/// <summary>
	/// Claims the first free slot of 400 and returns its index, or -1 when all are in use. The type
	/// is stored as sbyte, and a type of -1 would leave the slot looking free.
	/// </summary>
	int map_top_obj_make( GameLib app, int type, int x, int y, int ptn, int spdx, int spdy )
	{
		int i;
		int ret;
		
		ret = -1;
		for( i=0 ; i<400 ; i++ ) {
			if( app.map_top_obj_use[i] == -1 ) {
				break;
			}
		}
		if( i < 400 ) {
			app.map_top_obj_use[i] = (sbyte)type;
			app.map_top_obj_x[i] = x;
			app.map_top_obj_y[i] = y;
			app.map_top_obj_ptn[i] = ptn;
			app.map_top_obj_spdx[i] = spdx;
			app.map_top_obj_spdy[i] = spdy;
			app.map_top_obj_time[i] = 0;
			app.map_top_obj_alpha[i] = 100;
			app.map_top_obj_work[i] = 0;
			ret = i;
		}
		
		return ret;
	}
	
	void map_top_obj_chk( GameLib app )
	{
		int i;
		int map_st_no;
		sbyte top_obj_on;

		top_obj_on = 0;
		// Non-positive values and 99 skip the area lookup and reset the type to 0.
		if( app.scr_hensu[299] <= 0 || app.scr_hensu[299] == 99 ) {
			if( app.scr_hensu[299] == 99 ) {
				app.map_top_obj_on = 0;
			}else {
				app.map_top_obj_on = 1;
			}
			app.map_top_obj_type = 0;
			return;
		}
		// The area comes from the player's cell position. Without a match map_top_obj_on drops to
		// 0, but map_top_obj_type keeps its earlier value.
		map_st_no = map_stop_area_chk( app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx] );
		// A positive scr_hensu[299] indexes top_obj_make_area_tbl, so it must be below 100. Element
		// 0 of a row is the overlay type, and the stop-area numbers start at element 1.
		for( i=1 ; i<top_obj_make_area_tbl[app.scr_hensu[299]].Length ; i++ ) {
			if( top_obj_make_area_tbl[app.scr_hensu[299]][i] == map_st_no ) {
				top_obj_on = 1;
				app.map_top_obj_type = top_obj_make_area_tbl[app.scr_hensu[299]][0];
				break;
			}
		}
		app.map_top_obj_on = top_obj_on;
	}
}
