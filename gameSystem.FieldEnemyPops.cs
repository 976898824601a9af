//----------------------------
// ゲームシステム
//    gameSys.cs
//----------------------------
using System;
using System.IO.IsolatedStorage;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

public partial class gameSystem {


    // 討魔の塔用の戦闘カウント
    short[] tougijyou_btl_cnt_tbl = new short[]{
		0,
		6,
		7,
		8,
		30,
		0,
	};
	
	// 討魔の塔用の戦闘グループ番号テーブル
	short[][][] btl_guild_tbl = new short[][][]{
		new short[][]{new short[]{-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1}}, 
		new short[][]{new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}}, 
		new short[][]{new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}}, 
		new short[][]{new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}}, 
		new short[][]{new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}, new short[]{-1, -1, -1, -1, -1, -1}}
	};
	
	//
	//   敵キャラ画像の高さ補正
	//
	// Triples by enemy image 0-3, as the readers take them: monster model (ModelNameList[128 + n];
	// 8 takes field model 124), height offset in tenths, zoom in percent
	static short[] emy_chr_img_tbl = new short[]{
		0,
		0,
		100,
		1, 0, 100,
		2, 0, 100,
		3, 0, 100,
	};
	
	// shadow scale of the field objects of enemy images 0-3: 1 leaves the shadow as it is
	public static float[] emy_obj_shadow_scale = new float[]{ 1f, 1f, 1f, 1f };
	// quarters (0,0), (1,0), (0,1), (1,1) of a tile of hit groups 0-11 (map_hit_grp_chk); '#' blocks the quarter
	public static char[,] char_map_hit_tbl = new char[,]{
		{ '#', '.', '.', '.' }, { '.', '#', '.', '.' }, { '.', '.', '#', '.' }, { '.', '.', '.', '#' },
		{ '#', '#', '.', '.' }, { '.', '.', '#', '#' }, { '#', '.', '#', '.' }, { '.', '#', '.', '#' },
		{ '#', '#', '#', '.' }, { '#', '#', '.', '#' }, { '#', '.', '#', '#' }, { '.', '#', '#', '#' },
	};
	
	//
	//   マップごとの照明色（環境光）
	//
	int[] map_ambient_col = new int[]{
		16777215,
		13421772,
		13421772,
		16777215,
		13421772,
		13421772,
		16777215,
		13421772,
		13421772,
		13421772,
		16777215,
		13421772,
		13421772,
		13421772,
		16777215,
		13421772,
		13421772,
		13421772,
		16777215,
		13421772,
		13421772,
		13421772,
		16777215,
		13421772,
		13421772,
		13421772,
		16777215,
		13421772,
		13421772,
		13421772,
		16777215,
		13421772,
		13421772,
		13421772,
		16777215,
		13421772,
		13421772,
		13421772,
		16777215,
		13421772,
		13421772,
		13421772,
		16777215,
		13421772,
		13421772,
		13421772,
		16777215,
		13421772,
		13421772,
		13421772,
		16777215,
		13421772,
		13421772,
		13421772,
		16777215,
		13421772,
		13421772,
		13421772,
		16777215,
		13421772,
		13421772,
		13421772,
		16777215,
		13421772,
		13421772,
		13421772,
		16777215,
		13421772,
		13421772,
		13421772,
		16777215,
		13421772,
		13421772,
		13421772,
		16777215,
		13421772,
		13421772,
		13421772,
		16777215,
		16777215,
		16777215,
		16777215,
		// up to field 99 (scr_hensu[299] indexes the three light tables): white
		16777215, 16777215, 16777215, 16777215, 16777215, 16777215, 16777215, 16777215, 16777215,
		16777215, 16777215, 16777215, 16777215, 16777215, 16777215, 16777215, 16777215, 16777215
	};
	
	//
	//   マップごとの照明色（パイロット光）
	//
	int[] map_light_col = new int[]{
		16773788,
		16777215,
		16777215,
		16777215,
		16777215,
		10066329,
		16543354,
		16777215,
		10066329,
		10066329,
		16777215,
		10066329,
		10066329,
		10066329,
		16777215,
		10066329,
		10066329,
		10066329,
		16777215,
		10066329,
		10066329,
		10066329,
		16777215,
		10066329,
		10066329,
		10066329,
		16777215,
		10066329,
		10066329,
		10066329,
		16777215,
		10066329,
		10066329,
		10066329,
		16777215,
		10066329,
		10066329,
		10066329,
		16777215,
		10066329,
		10066329,
		10066329,
		16777215,
		10066329,
		10066329,
		10066329,
		16777215,
		10066329,
		10066329,
		10066329,
		16777215,
		10066329,
		10066329,
		10066329,
		16777215,
		10066329,
		10066329,
		10066329,
		16777215,
		10066329,
		10066329,
		10066329,
		16777215,
		10066329,
		10066329,
		10066329,
		16777215,
		10066329,
		10066329,
		10066329,
		16777215,
		10066329,
		10066329,
		10066329,
		16777215,
		10066329,
		10066329,
		10066329,
		16777215,
		16777215,
		16777215,
		16777215,
		// up to field 99: white
		16777215, 16777215, 16777215, 16777215, 16777215, 16777215, 16777215, 16777215, 16777215,
		16777215, 16777215, 16777215, 16777215, 16777215, 16777215, 16777215, 16777215, 16777215
	};
	
	/// <summary>
	/// Per-field Euler angles in degrees for the directional light, indexed by the same field
	/// number (scr_hensu[299]) as map_ambient_col and map_light_col; light_obj_set passes the entry
	/// straight to Quaternion.Euler, so x tilts the light down and y turns it around the vertical
	/// axis.
	/// </summary>
	Vector3[] map_directional_light_rot = new Vector3[]{
		new Vector3(50, -30, 0),
		new Vector3(70, 120, 0),
		new Vector3(70, 120, 0),
		new Vector3(70, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, -130, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, -130, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, -130, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		new Vector3(80, 120, 0),
		// up to field 99: as the rows above
		new Vector3(80, 120, 0), new Vector3(80, 120, 0), new Vector3(80, 120, 0), new Vector3(80, 120, 0), new Vector3(80, 120, 0), new Vector3(80, 120, 0),
		new Vector3(80, 120, 0), new Vector3(80, 120, 0), new Vector3(80, 120, 0), new Vector3(80, 120, 0), new Vector3(80, 120, 0), new Vector3(80, 120, 0),
		new Vector3(80, 120, 0), new Vector3(80, 120, 0), new Vector3(80, 120, 0), new Vector3(80, 120, 0), new Vector3(80, 120, 0), new Vector3(80, 120, 0),
		new Vector3(80, 120, 0), new Vector3(80, 120, 0), new Vector3(80, 120, 0), new Vector3(80, 120, 0)
	};
	
	// 時間セーブ漏れ救済
	void syuukaku_time_err_chk( GameLib app )
	{
		// The saved stamp sits in sys_save as five 2-byte fields at offsets 90, 92, 94, 96 and 98,
		// which the constructor below takes as year, month, day, hour and minute; a zero year
		// field counts as nothing saved, and the check is skipped.
		if( bdat_get(app,app.sys_save,90,2) != 0 )
		{	// セーブされていた時間
			// Seconds are fixed at 0; stored fields outside calendar ranges make the DateTime
			// constructor throw, and nothing in this method catches it.
			var t1 = new DateTime(bdat_get(app,app.sys_save,90,2),bdat_get(app,app.sys_save,92,2),bdat_get(app,app.sys_save,94,2),bdat_get(app,app.sys_save,96,2),bdat_get(app,app.sys_save,98,2),0);
			// 現在時間
			var t2 = DateTime.UtcNow;
			// 時間差を見る
			var t3 = t2 - t1;
			// 基準
			var t4 = -1f;
			// 基準より未来を参照している場合のみ、救済
			if( t3.TotalHours < t4 )
			{
				// Runs only when the saved stamp lies more than one hour after the current UTC
				// time: saved 12:00 with now 10:30 gives -1.5 hours and calls syuukaku_time_keep,
				// while saved 11:00 gives -0.5 hours and does nothing.
				syuukaku_time_keep(app);
			}
		}
	}
	
	//
	//    log2関数
	//
	int math_log( int dat )
	{
		// Floor of the base-2 logarithm by repeated halving: dat 10 goes 5, 2, 1 and returns 3,
		// dat 8 goes 4, 2, 1 and returns 3, and any dat of 1 or less, including 0 and negatives,
		// returns 0.
		int ret = 0;
		
		while( dat > 1 )
		{
			dat /= 2;
			ret++;
		}
		
		return ret;
	}
	
	//
	//    エンカウントなし状態かチェック
	//            0: エンカウント中
	//            1: エンカウントほんとはないけど、システム的にありとする
	//
	int encount_off_chk( GameLib app )
	{
		// Returns 1 as soon as any one of the three conditions below holds, otherwise 0;
		// emy_all_pop treats a nonzero result as the cue to deactivate the enemies it has just
		// placed.
		int ret = 0;
		
		// エンカウントオフな状況を網羅
		// 謎の特殊エンコがオフ゛
		// キューブ化モードON
		// 黄金の杯装備中
		if( app.scr_flg[102] == 1 || (app.scr_hensu[299] == KEY_DIR_14 && app.scr_flg[104] >= 1)  || all_chr_soubi_chk( app, 399, 0 ) != 0 )
		{
			// The middle condition applies only on field KEY_DIR_14, as read from scr_hensu[299],
			// the field index that also selects the light tables.
			ret = 1;
		}
		
		return ret;
	}
	
	// 討魔の塔テーブル初期化
	void tougijyou_group_init( GameLib app, int nanido )
	{
		// Copies the chosen difficulty's group lists into the shop arrays, which serve as scratch
		// storage here: group ii's entries start at shop_buy_num_list[ii * 100] and
		// shop_price_list[ii] holds how many remain; nanido must index btl_guild_tbl (0 to 4).
		int ii, kk, cnt = 0;
		
		// Resets the battle counter that get_toubijyou_group reads to choose a group, so this must
		// run before the first draw.
		app.tougijyou_btl_cnt = 0;
		
		for( ii = 0; ii < btl_guild_tbl[nanido].Length; ii++ )
		{
			app.shop_price_list[ii] = 0;
			
			for( kk = 0; kk < btl_guild_tbl[nanido][ii].Length; kk++ )
			{
				app.shop_buy_num_list[cnt] = btl_guild_tbl[nanido][ii][kk];
				cnt++;
				app.shop_price_list[ii]++;
			}
			
			// Each group block starts at a fixed multiple of 100 whatever the previous row's
			// length, so a row longer than 100 would run into the next block; for nanido 1 the 15
			// rows of 6 land at 0-5, 100-105, and so on up to 1400-1405.
			cnt = (ii+1) * 100;
		}
	}
	
	// 討魔の塔テーブル要素取出し
	int get_toubijyou_group( GameLib app, int nanido )
	{
		// Draws one entry without replacement from the current group and advances the battle
		// counter; it returns 0 when that group's block is empty.
		int ii, kk, ret = 0;
		// Every five battles move to the next group block: counts 0-4 use block 0, counts 5-9 use
		// block 1.
		int dat = app.tougijyou_btl_cnt / 5;
		
		// On difficulty 3 the final battle takes the next block early: tougijyou_btl_cnt_tbl[3] is
		// 8, so at count 7 dat becomes 7 / 5 + 1 = 2.
		if( nanido == 3 && app.tougijyou_btl_cnt == tougijyou_btl_cnt_tbl[nanido] - 1 )
		{
			dat++;
		}
		
		if( app.shop_price_list[dat] > 0 )
		{
			// Picks a random position in the block, then closes the gap by shifting the later
			// entries down one place; with 6 entries at 100-105 and a pick of 2, entry 102 is
			// returned, 103-105 move to 102-104 and the count drops to 5.
			ii = srnd(app) % app.shop_price_list[dat];
			ii += (dat * 100);
			ret = app.shop_buy_num_list[ii];
			
			for( kk = ii; kk < (dat * 100) + app.shop_price_list[dat]-1; kk++ )
			{
				app.shop_buy_num_list[kk] = app.shop_buy_num_list[kk+1];
			}
			
			app.shop_price_list[dat]--;
		}
		
		// The counter advances even when the block was empty, so the next call can still move on
		// to a later block.
		app.tougijyou_btl_cnt++;
		
		return ret;
	}
	
	//
	//    移動可能判定
	//
	    int land_hit_chk4(GameLib app, int idx, int x, int y)
    {
        // Tests the four points (x, y), (x + 30, y), (x, y + 30) and (x + 30, y + 30); with tiles
        // 60 units wide and quarters 30 wide, these points fall into neighbouring quarters. The
        // method returns 0 at the first blocked point and 1 only if all four are walkable.
        if (land_hit_chk4_sub(app, idx, x, y) == 0)
        {
            return 0;
        }
        if (land_hit_chk4_sub(app, idx, x + 30, y) == 0)
        {
            return 0;
        }
        if (land_hit_chk4_sub(app, idx, x, y + 30) == 0)
        {
            return 0;
        }
        if (land_hit_chk4_sub(app, idx, x + 30, y + 30) == 0)
        {
            return 0;
        }
        return 1;
    }

    /// <summary>
    /// Returns 1 if the point (x, y) lies on a walkable quarter tile, otherwise 0; land_hit_chk4
    /// leaves mode at 0, so the sea inversion below is skipped on those calls.
    /// </summary>
    int land_hit_chk4_sub(GameLib app, int idx, int x, int y, int mode = 0)
    {
        int i;
        int dammy = 0;

        // 四隅の座標が、方向を向いているマスの上にあるか判定する
        int w = (x) % 60;
        // Splits the point into a tile index (x / 60) and an offset inside the tile (0-59): x 95
        // gives tile 1 with offset 35, which later becomes quarter column 1.
        int z = (y) % 60;
        x = (x) / 60;
        y = (y) / 60;

        dammy = 0;
        //障害物のチェック(全体マップ上で)
        i = spc_land_hit_chk(app, 0, x, y);
        // spc_land_hit_chk's 0 leaves the point walkable, 2 blocks it, and any other value (1)
        // sends it to the quarter-tile test below.
        if (i != 0)
        {
            if (i == 2)
            {
                dammy = 1;
            }
            else
            {
                // Reads the map attribute through the global game_system instance and its
                // gameLibWork rather than through app.
                i = Glb.Wk.game_system.map_data_get(Glb.Wk.game_system.gameLibWork, x, y);    // マップデータを読み込み

                if (mode != 0 && app.map_hit_umi != 0)
                {
                    // 海の当たり判定をキャラと船でひっくり返す処理
                    if (app.map_hit_umi != 0 && i > app.atrWlk[3] && i <= app.atrWlk[19])
                    {
                        // Only with mode nonzero and map_hit_umi set, and only for attributes
                        // above atrWlk[3] and up to atrWlk[19], is the attribute replaced by
                        // map_toti_hanten's result before the group lookup.
                        i = map_toti_hanten(app, i);
                    }
                }

                // A result of -1 means the attribute has no hit group, and the point is treated as
                // blocked.
                i = Glb.Wk.game_system.map_hit_grp_chk(Glb.Wk.game_system.gameLibWork, i);   // グループ番号のチェック
                if (i == -1)
                {
                    dammy = 1;
                }
                else
                {
                    // hit_d is indexed [column, row], matching the table's quarter order (0,0),
                    // (1,0), (0,1), (1,1); group 4, '#','#','.','.', blocks both quarters of the
                    // upper row (z = 0) and leaves the lower row open.
                    char[,] hit_d = new char[2, 2];
                    w = w / 30;
                    z = z / 30;
                    hit_d[0, 0] = GSYS.char_map_hit_tbl[i, 0];
                    hit_d[1, 0] = GSYS.char_map_hit_tbl[i, 1];
                    hit_d[0, 1] = GSYS.char_map_hit_tbl[i, 2];
                    hit_d[1, 1] = GSYS.char_map_hit_tbl[i, 3];

                    if (hit_d[w, z] == '#')
                    {
                        dammy = 1;
                    }
                }
            }
        }
        // The sense is the reverse of spc_land_hit_chk: here 1 means walkable.
        if (dammy != 0)
        {
            return 0;
        }

        return 1;
    }

    // Whole-tile answer for the quarter test at tile (x, y): 0 walkable, 2 blocked, 1 a partly walkable
    // tile (an attribute group of char_map_hit_tbl) whose quarters decide. Fences and fixed floors
    // override the map, as in map_hit_get.
    int spc_land_hit_chk(GameLib app, int mode, int x, int y)
    {
        // kakoi_wlk_chk returns -1 when it does not decide the tile; otherwise a nonzero result
        // makes the tile walkable and 0 makes it blocked.
        int k = kakoi_wlk_chk(app, x, y);
        if (k != -1)
        {
            return (k != 0) ? 0 : 2;
        }
        if (kotei_flo_chk(app, x, y) != 0)
        {
            return 0;
        }
        int hit = map_data_get(app, x, y);
        if (map_hit_grp_chk(app, hit) != -1)
        {
            return 1;
        }
        // With no fence, no fixed floor and no hit group, the attribute alone decides: values
        // below atrWlk[1] are walkable, all others are blocked.
        return (hit < app.atrWlk[1]) ? 0 : 2;
    }
	
	//
	// プレイヤーの位置情報システム変数にセット（毎フレーム呼んだとしても問題ないはず）
	//
	void player_pos_hensu_set( GameLib app, short[] hensu, short x, short y, short muki )
	{
		hensu[294] = x;
		hensu[295] = y;
        hensu[1110] = muki;
        // Converts direction 1-4 into a yaw in [-180, 180): ((muki - 1) & 3) * 90 gives 0, 90, 180
        // or 270, and values of 180 or more lose 360, so muki 1 gives 0, muki 3 gives -180, and
        // muki 4 (or 0, through the mask) gives -90.
        float muki_F = (((muki - 1) & 0x3) * 90) >= 180 ? ((((muki - 1) & 0x3) * 90) - 360) : (((muki - 1) & 0x3) * 90);
                
		Vector3 pos = Project3D.FieldManager.ObjectPosGet( app.plyIdx );
		// x / 60 and y / 60 are integer divisions, so the world position snaps to the tile before
		// scaling by chr_size, and the height is kept from the player object's current y. The
		// float overload also rewrites slots 294, 295 and 1110.
		player_pos_hensu_set(app, hensu, new Vector3((x / 60) * Project3D.FieldManager.chr_size, (float)pos.y, 
		                                             (y / 60) * Project3D.FieldManager.chr_size), muki_F );
	}
	
	//
	// プレイヤーの位置情報システム変数にセット（毎フレーム呼んだとしても問題ないはず）
	//
	void player_pos_hensu_set( GameLib app, short[] hensu, Vector3 pos, float muki )
	{
		// x
		byte[] src = BitConverter.GetBytes(pos.x);
		// Each float is stored as its four BitConverter bytes split over two shorts, low pair
		// first, using the machine's byte order; player_pos_hensu_get_f rebuilds it the same way.
		// On a little-endian machine, 1.0f (0x3F800000) gives 0x0000 in the first slot and 0x3F80
		// in the second. The slots are x 714/715, z 716/717, y 718/719 and angle 720/721.
		hensu[714] = (short)(((src[1] & 0xFF) << 8) | ((src[0] & 0xFF) << 0));
		hensu[715] = (short)(((src[3] & 0xFF) << 8) | ((src[2] & 0xFF) << 0));
		// z
		src = BitConverter.GetBytes(pos.z);
		hensu[716] = (short)(((src[1] & 0xFF) << 8) | ((src[0] & 0xFF) << 0));
		hensu[717] = (short)(((src[3] & 0xFF) << 8) | ((src[2] & 0xFF) << 0));
		// y
		src = BitConverter.GetBytes(pos.y);
		hensu[718] = (short)(((src[1] & 0xFF) << 8) | ((src[0] & 0xFF) << 0));
		hensu[719] = (short)(((src[3] & 0xFF) << 8) | ((src[2] & 0xFF) << 0));
		// muki
		src = BitConverter.GetBytes(muki);
		hensu[720] = (short)(((src[1] & 0xFF) << 8) | ((src[0] & 0xFF) << 0));
		hensu[721] = (short)(((src[3] & 0xFF) << 8) | ((src[2] & 0xFF) << 0));
		
		// 古い奴も対応しておく
		hensu[294] = (short)(pos.x*60f);
		hensu[295] = (short)(pos.z*60f);
        // Maps the angle to a direction index 0-3 through angle / 90 + 3 modulo 4; negative angles
        // first get 360 added, so -90 becomes 270 and gives (3 + 3) % 4 = 2, while 90 gives 0.
        hensu[1110] = muki >= 0 ? (short)((muki / 90f + 3f) % 4f) : (short)(((muki + 360f) / 90f + 3f) % 4f);
	}

	//
	// プレイヤーの位置情報システム変数取得
	//
	short player_pos_hensu_get( GameLib app, short[] hensu, int mode )
	{
		// Mode 0 returns x and mode 1 returns y from the legacy slots; any other mode returns the
		// direction in slot 1110.
		if( mode == 0 )
		{
			return hensu[294];
		}
		else if( mode == 1 )
		{
			return hensu[295];
		}
		else
		{	// 900より物理に
			return hensu[1110];
		}
	}
	
	float player_pos_hensu_get_f( GameLib app, short[] hensu, int mode )
	{
		// Rebuilds a float from two slots in the order player_pos_hensu_set wrote them. Mode 0 is
		// x, mode 1 is z, mode 2 is y, and any other mode is the facing angle.
		var bytes = new byte[4];
		float ret = 0;
		if( mode == 0 )
		{
			bytes[0] = (byte)((hensu[714] >> 0) & 0xFF);
			bytes[1] = (byte)((hensu[714] >> 8) & 0xFF);
			bytes[2] = (byte)((hensu[715] >> 0) & 0xFF);
			bytes[3] = (byte)((hensu[715] >> 8) & 0xFF);
			try
			{
				ret = BitConverter.ToSingle(bytes, 0);
			}
			catch (Exception e){}
			return ret;
		}
		else if( mode == 1 )
		{
			bytes[0] = (byte)((hensu[716] >> 0) & 0xFF);
			bytes[1] = (byte)((hensu[716] >> 8) & 0xFF);
			bytes[2] = (byte)((hensu[717] >> 0) & 0xFF);
			bytes[3] = (byte)((hensu[717] >> 8) & 0xFF);
			try
			{
				ret = BitConverter.ToSingle(bytes, 0);
			}
			catch (Exception e){}
			return ret;
		}
		else if( mode == 2 )
		{
			bytes[0] = (byte)((hensu[718] >> 0) & 0xFF);
			bytes[1] = (byte)((hensu[718] >> 8) & 0xFF);
			bytes[2] = (byte)((hensu[719] >> 0) & 0xFF);
			bytes[3] = (byte)((hensu[719] >> 8) & 0xFF);
			try
			{
				ret = BitConverter.ToSingle(bytes, 0);
			}
			catch (Exception e){}
			return ret;
		}
		else
		{
			bytes[0] = (byte)((hensu[720] >> 0) & 0xFF);
			bytes[1] = (byte)((hensu[720] >> 8) & 0xFF);
			bytes[2] = (byte)((hensu[721] >> 0) & 0xFF);
			bytes[3] = (byte)((hensu[721] >> 8) & 0xFF);
			try
			{
				ret = BitConverter.ToSingle(bytes, 0);
			}
			catch (Exception e){}
			return ret;
		}
	}
	
	//
	// 環境光、照射色、光の向きの設定
	//
	void light_obj_set( GameLib app )
	{
		// The table ints are packed 0xRRGGBB and each byte is scaled to 0-1: 16777215 (0xFFFFFF)
		// gives white and 13421772 (0xCCCCCC) gives 0.8 per channel; a field number outside the
		// tables throws IndexOutOfRangeException.
		RenderSettings.ambientLight = new Color(((map_ambient_col[app.scr_hensu[299]] >> 16) & 0xFF) / (float)0xFF,
		                                        ((map_ambient_col[app.scr_hensu[299]] >> 8) & 0xFF) / (float)0xFF,
		                                        ((map_ambient_col[app.scr_hensu[299]] >> 0) & 0xFF) / (float)0xFF);
		app.d_light.enabled	         = true;
		app.d_light.color            = new Color(((map_light_col[app.scr_hensu[299]] >> 16) & 0xFF) / (float)0xFF,
		                                         ((map_light_col[app.scr_hensu[299]] >> 8) & 0xFF) / (float)0xFF,
		                                         ((map_light_col[app.scr_hensu[299]] >> 0) & 0xFF) / (float)0xFF);
		// Mask value 2 is bit 1 only, so this light affects objects on layer 1 alone.
		app.d_light.cullingMask      = 2;
		app.d_light.shadows	         = LightShadows.Soft;
		app.d_light.transform.rotation  = Quaternion.Euler(map_directional_light_rot[app.scr_hensu[299]]);
	}
	
	//
	// 敵出現位置ワークの初期化
	//
	void emy_pos_init( GameLib app )
	{
		// Prepares all 100 spawn-point slots: no group (-1), no points, and a 1000-byte buffer
		// each. emy_pos_get reads a buffer as x, y byte pairs (point n at [n * 2] and [n * 2 + 1],
		// each masked to 0-255), so a buffer holds up to 500 points.
		int ii, kk;
		
		for( ii = 0; ii < 100; ii++ )
		{
			app.emy_pos_work_idx_tbl[ii] = -1;
			app.emy_pos_work_idx_cnt[ii] = 0;
			
			app.emy_pos_work_tbl[ii] = new sbyte[1000];
			
			for( kk = 0; kk < 1000; kk++ )
			{
				app.emy_pos_work_tbl[ii][kk] = 0;
			}
		}
	}
	
	//
	// エネミー初期位置と仲間モンスターの位置が被っていないか判定
	//
	int emy_chr_hit_chk( GameLib app, int emy_x, int emy_y )
	{
		// Returns 1 at the first character overlapping the spawn point and 0 otherwise. Only the
		// player, characters with image numbers 51-56 and characters of type 2 are checked; all
		// others are skipped.
		int ii;
		int ret = 0;
		
		for( ii = 0; ii < app.eveChrCnt; ii++ )
		{
			// 主人公と仲間は地形判定なしで判定する
			if( ii == app.plyIdx || app.gchr_image_num[ii] == 51 || app.gchr_image_num[ii] == 52 || app.gchr_image_num[ii] == 53 || app.gchr_image_num[ii] == 54 || app.gchr_image_num[ii] == 55 || app.gchr_image_num[ii] == 56 )
			{
				if( emy_pos_hit_chk( app, app.gchr_x[ii], app.gchr_y[ii], emy_x, emy_y, 0 ) != 0 )
				{
					ret = 1;
					break;
				}
			}
			else if( app.gchr_char_type[ii] == 2 )	// 大きい配置物以外判定はしない
			{
				int chr_x = app.gchr_x[ii];
				int chr_y = app.gchr_y[ii];
				
				// x
				if( app.gchr_atr_size_x[ii] > 60 )
				{	// 60以上は中央よりで判定する
					// For wide objects the test point moves toward the object's centre by half the
					// excess over 60: a size of 180 shifts chr_x by 60.
					chr_x = chr_x + (app.gchr_atr_size_x[ii] - 60) / 2;
				}
				
				// y
				if( app.gchr_atr_size_y[ii] > 60 )
				{	// 60以上は中央よりで判定する
					chr_y = chr_y + (app.gchr_atr_size_y[ii] - 60) / 2;
				}
				
				// 配置物はしっかり判定する
				if( emy_pos_hit_chk( app, chr_x, chr_y, emy_x, emy_y, 1 ) != 0 )	//地形判定も行う
				{
					ret = 1;
					break;
				}
			}
		}
		
		return ret;
	}
	
	//
	// 敵出現座標取得
	//
	int[] emy_pos_get( GameLib app, int group )
	{
		// Returns {slot, point index} for the group's spawn points, or slot -1 if the group has no
		// slot or no usable point was found; the slot's point count must be above zero, since it
		// is the modulus of the random draw.
		int ii;
		int max_try = 0;
		var ret = new int[]{-1,-1};
		
		for( ii = 0; ii < 100; ii++ )
		{
			if( app.emy_pos_work_idx_tbl[ii] == group )
			{
				break;
			}
		}
		
		if( ii < 100 )
		{
			ret[0] = ii;
			// A point is redrawn while it overlaps a character or FieldManager.CheckEnemyPos
			// rejects it; after 20 redraws the method gives up and reports slot -1.
			ret[1] = (srnd(app) % app.emy_pos_work_idx_cnt[ii]);
			
			// 主人公との距離、他の敵わぶつからないようにする
			while( (emy_chr_hit_chk( app, (app.emy_pos_work_tbl[ret[0]][ret[1]*2] & 0xFF), (app.emy_pos_work_tbl[ret[0]][ret[1]*2+1] & 0xFF) ) != 0 || !Project3D.FieldManager.CheckEnemyPos( (app.emy_pos_work_tbl[ret[0]][ret[1]*2] & 0xFF), 0, (app.emy_pos_work_tbl[ret[0]][ret[1]*2+1] & 0xFF))) && (max_try < 20) )
			{
				ret[1] = (srnd(app) % app.emy_pos_work_idx_cnt[ii]);
				max_try++;
			}
			
			if( max_try >= 20 )
			{
				ret[0] = -1;
			}
		}
		
		return ret;
	}
	
	//
	// 敵予約変数をシステム通常変数にセーブ
	//
	void emy_data_save( GameLib app )
	{
		// Packs the state of the KEY_DIR_16 enemy slots into scr_hensu so that emy_data_load can
		// rebuild it. Each slot takes 30 shorts from 4000 + ii * 30, and the spawn areas take two
		// shorts per slot from 4900, so the layout stays clear of 4900 only while KEY_DIR_16 is 30
		// or less.
		int ii, kk;
		
		for( ii = 0; ii < KEY_DIR_16; ii++)
		{
			// 32-bit fields are split low half first: an emy_pos_x of 70000 (0x00011170) is stored
			// as 0x1170 then 0x0001.
			app.scr_hensu[4000+(ii*30)]   = (short)(app.emy_pos_x[ii] & 0xFFFF);
			app.scr_hensu[4000+(ii*30)+1] = (short)((app.emy_pos_x[ii]>>16) & 0xFFFF);
			app.scr_hensu[4000+(ii*30)+2] = (short)(app.emy_pos_y[ii] & 0xFFFF);
			app.scr_hensu[4000+(ii*30)+3] = (short)((app.emy_pos_y[ii]>>16) & 0xFFFF);
			app.scr_hensu[4000+(ii*30)+4] = (short)(app.emy_repop_time[ii] & 0xFFFF);
			app.scr_hensu[4000+(ii*30)+5] = (short)((app.emy_repop_time[ii]>>16) & 0xFFFF);
			app.scr_hensu[4000+(ii*30)+6] = (short)(app.emy_btl_group[ii] & 0xFFFF);
			app.scr_hensu[4000+(ii*30)+7] = (short)((app.emy_btl_group[ii]>>16) & 0xFFFF);
			app.scr_hensu[4000+(ii*30)+8] = (short)(app.emy_btl_group_idx[ii] & 0xFFFF);
			app.scr_hensu[4000+(ii*30)+9] = (short)((app.emy_btl_group_idx[ii]>>16) & 0xFFFF);
			app.scr_hensu[4000+(ii*30)+10] = (short)(app.emy_btl_time[ii] & 0xFFFF);
			app.scr_hensu[4000+(ii*30)+11] = (short)((app.emy_btl_time[ii]>>16) & 0xFFFF);
			app.scr_hensu[4000+(ii*30)+12] = app.emy_group_no[ii];
			app.scr_hensu[4000+(ii*30)+13] = app.emy_scr_stop[ii];
			
			for( kk = 0; kk < 4; kk++ )
			{
				app.scr_hensu[4000+(ii*30)+14+kk] = app.emy_btl_no_tbl[ii,kk];
			}
			
			app.scr_hensu[4000+(ii*30)+18] = app.emy_btl_bonus_flg[ii];
			app.scr_hensu[4000+(ii*30)+19] = app.emy_btl_search_lv[ii];
			
			for( kk = 0; kk < 4; kk++ )
			{
				app.scr_hensu[4000+(ii*30)+20+(kk*2)] = app.emy_btl_drop_item[ii,kk,0];
				app.scr_hensu[4000+(ii*30)+21+(kk*2)] = app.emy_btl_drop_item[ii,kk,1];
			}
			
			// Only the low 8 bits of image, level, active and direction are kept, paired high and
			// low in one short each.
			app.scr_hensu[4000+(ii*30)+28] = (short)(((app.emy_chr_img[ii] & 0xFF) << 8) | ((app.emy_pos_lv[ii] & 0xFF) << 0));
			app.scr_hensu[4000+(ii*30)+29] = (short)(((app.emy_active[ii] & 0xFF) << 8) | ((app.emy_pos_muki[ii] & 0xFF) << 0));
		}
		
		for( ii = 0; ii < KEY_DIR_16; ii++ )
		{
			// The four area values of a slot are packed a byte each, [0] and [1] in 4900 + ii * 2,
			// [2] and [3] in the next short.
			app.scr_hensu[4900+(ii*2)]   = (short)(((app.emy_pos_set_area[ii,0] & 0xFF) << 8) | ((app.emy_pos_set_area[ii,1] & 0xFF) << 0));
			app.scr_hensu[4901+(ii*2)] = (short)(((app.emy_pos_set_area[ii,2] & 0xFF) << 8) | ((app.emy_pos_set_area[ii,3] & 0xFF) << 0));
		}
	}
	
	//
	// 敵予約変数をシステムセーブ変数からロード
	//
	void emy_data_load( GameLib app )
	{
		int ii, kk;
		
		for( ii = 0; ii < KEY_DIR_16; ii++ )
		{
			// Each short is masked with 0xFFFF after promotion, so a negative half does not
			// sign-extend into the upper 16 bits when the two halves are joined.
			app.emy_pos_x[ii]          = ((app.scr_hensu[4000+(ii*30)+1] & 0xFFFF) << 16) | ((app.scr_hensu[4000+(ii*30)]   & 0xFFFF) << 0);
			app.emy_pos_y[ii]          = ((app.scr_hensu[4000+(ii*30)+3] & 0xFFFF) << 16) | ((app.scr_hensu[4000+(ii*30)+2] & 0xFFFF) << 0);
			app.emy_repop_time[ii]     = ((app.scr_hensu[4000+(ii*30)+5] & 0xFFFF) << 16) | ((app.scr_hensu[4000+(ii*30)+4] & 0xFFFF) << 0);
			app.emy_btl_group[ii]      = ((app.scr_hensu[4000+(ii*30)+7] & 0xFFFF) << 16) | ((app.scr_hensu[4000+(ii*30)+6] & 0xFFFF) << 0);
			app.emy_btl_group_idx[ii]  = ((app.scr_hensu[4000+(ii*30)+9] & 0xFFFF) << 16) | ((app.scr_hensu[4000+(ii*30)+8] & 0xFFFF) << 0);
			app.emy_btl_time[ii]       = ((app.scr_hensu[4000+(ii*30)+11] & 0xFFFF) << 16) | ((app.scr_hensu[4000+(ii*30)+10] & 0xFFFF) << 0);
			app.emy_group_no[ii]    = app.scr_hensu[4000+(ii*30)+12];
			app.emy_scr_stop[ii]    = app.scr_hensu[4000+(ii*30)+13];
			
			for( kk = 0; kk < 4; kk++ )
			{
				app.emy_btl_no_tbl[ii,kk] = app.scr_hensu[4000+(ii*30)+14+kk];
			}
			
			app.emy_btl_bonus_flg[ii] = app.scr_hensu[4000+(ii*30)+18];
			app.emy_btl_search_lv[ii] = app.scr_hensu[4000+(ii*30)+19];
			
			for( kk = 0; kk < 4; kk++ )
			{
				app.emy_btl_drop_item[ii,kk,0] = app.scr_hensu[4000+(ii*30)+20+(kk*2)];
				app.emy_btl_drop_item[ii,kk,1] = app.scr_hensu[4000+(ii*30)+21+(kk*2)];
			}
			
			app.emy_chr_img[ii]     = (short)(((app.scr_hensu[4000+(ii*30)+28] >> 8) & 0xFF));
			// The image number must already be loaded, since it selects the height and zoom triple
			// in emy_chr_img_tbl; that table holds images 0-3, and higher numbers throw.
			app.emy_chr_addh[ii]    = (short)emy_chr_img_tbl[app.emy_chr_img[ii]*3+1];
			app.emy_chr_zoom[ii]    = (short)emy_chr_img_tbl[app.emy_chr_img[ii]*3+2];
			app.emy_pos_lv[ii]      = (short)((app.scr_hensu[4000+(ii*30)+28] >> 0) & 0xFF);
			// Stored bytes of 128 or more come back negative through the sbyte cast.
			app.emy_active[ii]      = (sbyte)((app.scr_hensu[4000+(ii*30)+29] >> 8) & 0xFF);
			app.emy_pos_muki[ii]    = (sbyte)((app.scr_hensu[4000+(ii*30)+29] >> 0) & 0xFF);
			
			// 情報が更新されているときのみ。
			if( app.emy_group_no[ii] != -1 )
			{
				// A loaded enemy that now overlaps a character is made inactive before its field
				// object is built, so it does not appear on top of the character.
				if( emy_chr_hit_chk( app, app.emy_pos_x[ii], app.emy_pos_y[ii] ) != 0 )
				{
					app.emy_active[ii] = 0;
				}
				
				emy_obj_make( app, ii, app.emy_active[ii] );	//全情報化
			}
			
		}
		
		for( ii = 0; ii < KEY_DIR_16; ii++ )
		{
			// Areas are restored after the slot loop, so emy_obj_make has already run for every
			// slot when they are set.
			app.emy_pos_set_area[ii,0] = (sbyte)((app.scr_hensu[4900+(ii*2)] >> 8) & 0xFF);
			app.emy_pos_set_area[ii,1] = (sbyte)((app.scr_hensu[4900+(ii*2)] >> 0) & 0xFF);
			app.emy_pos_set_area[ii,2] = (sbyte)((app.scr_hensu[4901+(ii*2)] >> 8) & 0xFF);
			app.emy_pos_set_area[ii,3] = (sbyte)((app.scr_hensu[4901+(ii*2)] >> 0) & 0xFF);
		}
	}
	
	//
	// 敵情報初期化
	//
	void emy_data_init( GameLib app, int mode )
	{
		// Frees every enemy slot and deletes its field object, id 5000 + slot, the same id
		// emy_pop_kill removes.
		int ii;
		
		for( ii = 0; ii < KEY_DIR_16; ii++ )
		{
			app.emy_group_no[ii] = -1;
			Project3D.FieldManager.DeleteObject(5000 + ii);	// エネミーも消しておく
		}
		
		// mode 0だと位置もリセットする
		if( mode == 0 )
		{
			// emy_pos_area_set compares the new area against this stored value, so -1 makes the
			// next call report an area change.
			app.emy_pos_area = -1;	//一度リセットすると発生させるために-1にしている
		}
		
		// Drops any pending symbol-kill request and its countdown, so emy_pop_ctrl will not kill
		// enemies from a request made before this reset.
		app.symbol_kill_chk = false;
		app.symbol_kill_cancel_cnt = 0;
	}
	
	//
	// 敵情報のエリア更新
	//
	void emy_pos_area_init( GameLib app )
	{
		int ii;
		
		for( ii = 0; ii < 100; ii++ )
		{
			if( app.emy_pos_work_idx_tbl[ii] != -1 )
			{
				// Each used slot's area is taken from its first point only (bytes 0 and 1) and
				// stored plus 1, the same offset emy_pos_area_set adds; emy_all_pop compares the
				// two values directly.
				app.emy_pos_work_idx_area[ii] = (sbyte)(Project3D.FieldManager.GetMapArea(new Vector3((float)(app.emy_pos_work_tbl[ii][0] & 0xFF),
				                                                  2.0f,
				                                                  (float)(app.emy_pos_work_tbl[ii][1] & 0xFF))) + 1);
			}
		}
	}
	
	//
	// 現在の座標を保存
	//
	int emy_pos_area_set( GameLib app, int x, int y )
	{
		int pre_area = app.emy_pos_area;
		
		// Converts to tile units and passes y as the z axis at height 2: x 130, y 65 queries (2,
		// 2, 1).
		app.emy_pos_area = Project3D.FieldManager.GetMapArea(new Vector3((float)(x/60),
	                                                                     2.0f,
	                                                                     (float)(y/60))) + 1;
		
		if( pre_area != app.emy_pos_area )
		{
			return 1;	// エリア移動完了
		}
		
		return 0;
	}
	
	//
	//  敵モンスターの総数をカウント（通常変数に持っているときは使える)
	//
	int get_emy_pop_cnt( GameLib app )
	{
		// Counts slots that have a group and are active; inactive slots waiting to return are not
		// counted.
		int ii;
		int emycnt = 0;
		
		for( ii = 0; ii < KEY_DIR_16; ii++ )
		{
			if( app.emy_group_no[ii] != -1 && app.emy_active[ii] != 0 )
			{
				emycnt++;
			}
		}
		
		return emycnt;
	}
	
	//
	// 敵のリポップ管理
	//
	void emy_pop_ctrl( GameLib app )
	{
		int ii;
		
		for( ii = 0; ii < KEY_DIR_16; ii++ )
		{
			if( app.emy_group_no[ii] != -1 && app.emy_active[ii] != 0 )
			{
				// The direction timer only runs while none of the heal, menu, libra and
				// world-map-return flags is set; at 121 counted calls it passes 120, a new random
				// direction 0-3 is chosen, and the timer restarts at 0.
				if( app.heal_auto_pha == 0 && app.mnuFlg == 0 && app.libra_mode_flg == 0 && app.world_map_ret_flg == 0 )
				{
					app.emy_btl_time[ii]++;
					
					if( app.emy_btl_time[ii] > 120 )
					{
						app.emy_pos_muki[ii] = (sbyte)(srnd(app) % 4);
						app.emy_btl_time[ii] = 0;
					}
				}
				
				//  シンボルキルのチェック
				if( app.symbol_kill_chk == true && app.symbol_kill_cancel_cnt == 0 )
				{
					// When a symbol kill is requested and no countdown is running, each active
					// enemy overlapping a character is removed through emy_pop_kill.
					if( emy_chr_hit_chk( app, app.emy_pos_x[ii], app.emy_pos_y[ii] ) != 0 )
					{
						emy_pop_kill( app, ii );
					}
				}
			}
		}
		
		if( app.symbol_kill_cancel_cnt > 0 )
		{
			app.symbol_kill_cancel_cnt--;
		}
		
		// The request is cleared on every call, so a set symbol_kill_chk applies to one pass only.
		app.symbol_kill_chk = false;
	}
	
	//
	//  敵のキル
	//
	void emy_pop_kill( GameLib app, int idx )
	{
		// Ignores negative indexes, empty slots and enemies that are already inactive; the slot
		// keeps its group, so emy_repop can later place it again.
		if( idx >= 0 && app.emy_group_no[idx] != -1 && app.emy_active[idx] != 0 )
		{
			app.emy_active[idx] = 0;
			app.emy_repop_time[idx] = 100;	// 100歩経過待ち
			
			Project3D.FieldManager.DeleteObject(5000 + idx);
		}
	}
	
	//
	// 1匹リポップさせる
	//
	void emy_repop( GameLib app, int idx )
	{
		int[] work;
		
		// Only assigned, inactive slots are placed; if emy_pos_get finds no point, the slot stays
		// inactive.
		if( app.emy_group_no[idx] != -1 && app.emy_active[idx] == 0 )
		{
			work = emy_pos_get( app, app.emy_group_no[idx] );
			
			if( work[0] != -1 )
			{
				emy_pos_data_set( app, idx, work );
			}
		}
	}
	
	//
	// 一気に出す
	//
	void emy_all_pop( GameLib app )
	{
		// Places enemies for every spawn group in the current area, then saves the result into
		// scr_hensu. group has 100 entries, one per spawn-point slot, so it cannot overflow.
		int ii, kk, group_cnt = 0;
		int[] work;
		int[] group = new int[100];
		
		// 現在エリアのグループを抽出する
		for( ii = 0; ii < 100; ii++ )
		{
			if( app.emy_pos_work_idx_tbl[ii] != -1 && app.emy_pos_work_idx_area[ii] == app.emy_pos_area )
			{
				group[group_cnt++] = app.emy_pos_work_idx_tbl[ii];
			}
		}
		
		for( ii = 0; ii < group_cnt; ii++ )
		{
			// The scan stops at whichever comes first, a free slot or a slot already holding this
			// group; if all KEY_DIR_16 slots hold other groups, this group gets no enemy.
			for( kk = 0; kk < KEY_DIR_16; kk++ )
			{
				if( app.emy_group_no[kk] == -1 )
				{	// 空いているスロットにグループ番号を設定する
					work = emy_pos_get( app, group[ii] );
					
					if( work[0] != -1 )
					{	// 敵の復活
						app.emy_group_no[kk] = (short)group[ii];
						emy_pos_data_set( app, kk, work );
					}
					
					break;
				}
				else if( app.emy_group_no[kk] == group[ii] )
				{	// 既存グループ（一気に敵を出現させるやり方、もう使っていないけど）
					work = emy_pos_get( app, (int)app.emy_group_no[kk] );
					
					if( work[0] != -1 )
					{	// 敵の復活
						emy_pos_data_set( app, kk, work );
					}
					break;
				}
			}
		}
		
		// The inner loop clears every assigned slot, not only this area's groups, and it runs only
		// when at least one group was found in the area.
		if( encount_off_chk( app ) != 0 || app.scr_flg[139] != 0 )
		{
			for( ii = 0; ii < group_cnt; ii++ )
			{
				for( kk = 0; kk < KEY_DIR_16; kk++ )
				{
					if( app.emy_group_no[kk] != -1 )
					{	// 敵のリポップ確認してキャンセル
						app.emy_active[kk] = 0;
					}
				}
			}
		}
		
		// Saving last keeps scr_hensu in step with the slots that were just placed or deactivated.
		emy_data_save(app);
	}
}
