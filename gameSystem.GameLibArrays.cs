using System;

using UnityEngine;
using UnityEngine.UI;
using System.Text;

public partial class gameSystem {

	//[オリジナルスタック配列代替]----------------------------------------------------------------------------------------------------------
	//[オリジナルスタック配列代替]----------------------------------------------------------------------------------------------------------
	
	
	//###################################################################################
	//###################################################################################
	//###################################################################################
	//##
	//###################################################################################------
	
	public partial class GameLib{
		
		//## ローカル変数 ------{
	
		public sbyte[] local_buff = new sbyte[1024];										// ランク：1024
		
		//## ローカル変数 ------}
	
		//## システム変数 ------{
	
		public string[] soft_label =  new string[2];
		public sbyte[] menu_return = new sbyte[2];											// ランク：2
		public sbyte[] menu_end = new sbyte[2];												// ランク：2
		public sbyte[] c_menu_return = new sbyte[2];										// ランク：2
		public long[] _joyCnterOld = new long[6];											// ランク：6
																							// 原作処理ではhenzu[800]
		public bool[] texture_load_flg = new bool[300];										// ランク：300
	
		/// <summary>
		/// Pre-filled with string.Empty so that every slot can be read as a string before anything
		/// is assigned to it.
		/// </summary>
		public string[] dia_sub_str = new string[5] {string.Empty,string.Empty,string.Empty,
			string.Empty,string.Empty};														// ランク：5
		
		/// <summary>
		/// Entries start empty, as dia_sub_str's do, so that text drawn before the first script
		/// (the store from the title) can be kept here. save_now_scr_msg, scr_keep_msg_line and
		/// scr_msg_draw_flg have the same length of 11.
		/// </summary>
		public string[] now_scr_msg = new string[11] {string.Empty,string.Empty,string.Empty,string.Empty,
			string.Empty,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty};	// ランク：11
		public string[] save_now_scr_msg = new string[11];									// ランク：11
		/// <summary>
		/// scr_keep_msg, scr_keep_msg_code_flg and scr_keep_name_idx all have 50 entries, so one
		/// index is in range for all three.
		/// </summary>
		public string[] scr_keep_msg = new string[50];										// ランク：50
		public int[] scr_keep_msg_code_flg = new int[50];									// ランク：50
		public int[] scr_keep_msg_line = new int[11];										// ランク：11
		public short[] scr_keep_name_idx = new short[50];									// ランク：50
		public int[] scr_msg_draw_flg = new int[11];										// ランク：11
		/// <summary>
		/// 256 sbytes, indices 0 to 255.
		/// </summary>
		public sbyte[] sys_save = new sbyte[256];								// ランク：256
		
		public short[] btl_act_que_tbl = new short[12];										// ランク：12
		public short[] btl_chr_pos = new short[12];											// ランク：12
		public short[] btl_chr_area = new short[12];										// ランク：12
		public short[] btl_chr_down_x = new short[12];										// ランク：12
		public short[] btl_chr_down_y = new short[12];										// ランク：12
		public short[] btl_chr_top_y = new short[12];										// ランク：12
		public short[] btl_chr_cen_x = new short[12];										// ランク：12
		public short[] btl_chr_cen_y = new short[12];										// ランク：12
	
		/// <summary>
		/// Only the 256 row references exist; each row is null until it is assigned. With 256 rows,
		/// any value from 0 to 255 is a valid row index. map_ex_data, map_ex2_data and
		/// map_ex_data_hit have the same row count.
		/// </summary>
		public sbyte[][] map_emy_data = new sbyte[256][];										// ランク：256
		public short[][] map_ex_data = new short[256][];										// ランク：256
		public short[][] map_ex2_data = new short[256][];										// ランク：256
		public short[][] map_ex_data_hit = new short[256][];									// ランク：256
	
		public int[] v2_scr_x = new int[2];													// ランク：2
		public int[] v2_scr_y = new int[2];													// ランク：2
		public int[] v2_scr_min_x = new int[2];												// ランク：2
		public int[] v2_scr_min_y = new int[2];												// ランク：2
		public int[] v2_scr_max_x = new int[2];												// ランク：2
		public int[] v2_scr_max_y = new int[2];												// ランク：2
		public int[] v2_scr_put_size_x = new int[2];										// ランク：2
		public int[] v2_scr_put_size_y = new int[2];										// ランク：2
		public int[] v2_scr_ofs_x = new int[2];												// ランク：2
		public int[] v2_scr_ofs_y = new int[2];												// ランク：2
		public int[] v2_scr_put_dot_size_x = new int[2];										// ランク：2
		public int[] v2_scr_put_dot_size_y = new int[2];										// ランク：2
		public int[] v2_mini_scr_x = new int[2];												// ランク：2
		public int[] v2_mini_scr_y = new int[2];												// ランク：2
		public int[] v2_mini_scr_put_size_x = new int[2];									// ランク：2
		public int[] v2_mini_scr_put_size_y = new int[2];									// ランク：2
		public int[] v2_mini_scr_put_dot_size_x = new int[2];								// ランク：2
		public int[] v2_mini_scr_put_dot_size_y = new int[2];								// ランク：2
	
		/// <summary>
		/// Only the 50 row references are created. Each [2] row named in the comment must be
		/// allocated before it is indexed, or the access throws NullReferenceException.
		/// </summary>
		public short[][] scr_stop = new short[50][];											// ランク：[50][2]
		public string[] any_str = new string[4];											// ランク：4
	
		public string diaStr = string.Empty;
		public string diaSubStr = string.Empty;
		
		//## システム変数 ------}
	
		//## ハブ・マップ変数 ------{
	
		public short[] all_ptn = new short[12388];					// ランク：12388
		/// <summary>
		/// all_ptn is exactly four times this length: 4 × 3097 = 12388.
		/// </summary>
		public short[] all_idx = new short[3097];					// ランク：3097
		public sbyte[] img_type_tbl = new sbyte[80];				// ランク：80
	
		// 処理番号の再利用により、初期化必要
		public sbyte[] resDat = new sbyte[1200];					// ランク：1200
		
		//## ハブ・マップ変数 ------}
	
		//## 共通変数 ------{
	
		public short[] efe_draw_slide_x = new short[32];					// ランク：32
		public short[] efe_draw_slide_spd = new short[32];					// ランク：32

		public short[] mov_yuka_x = new short[2];						// ランク：2
		public short[] mov_yuka_y = new short[2];						// ランク：2
		public short[] mov_yuka_chk_chr = new short[2];					// ランク：2
		public sbyte[] trwWlk = new sbyte[2];						// ランク：2
	
		/// <summary>
		/// 524288 sbytes is 512 × 1024. The block is held for the whole life of the GameLib
		/// instance, whether or not any part of it is in use.
		/// </summary>
		public sbyte[] any_buff = new sbyte[524288];						// ランク：524288

		//## 共通変数 ------}
	
		//## ハブ・マップ変数 ------{
	
		public sbyte[] pro_img_flg = new sbyte[2];						// ランク：2
	
		//## ハブ・マップ変数 ------}
	
		//## ショップ変数 ------{
	
		public short[] shop_item_list = new short[700];					// ランク：700
		/// <summary>
		/// shop_item_list, shop_price_list and shop_buy_num_list share the length 700, so one index
		/// covers an item, its price and its count. Prices are int, while the other two tables are
		/// short.
		/// </summary>
		public int[] shop_price_list = new int[700];									// ランク：700
		public short[] shop_buy_num_list = new short[700];				// ランク：700
		
		//## ショップ変数 ------}
	
		//## バトル・イベント・デモ変数 ------{

		public sbyte[,] chr_ani_end_req = new sbyte[49,3];											// ランク：[49][3]
		/// <summary>
		/// Rectangular, so all 49 × 2 = 98 entries exist from the start. chr_ani_end_req,
		/// obj_ani_end_req_name and btl_obj_ani_req also have 49 entries, so one index covers all
		/// four.
		/// </summary>
		public int[,] obj_ani_end_req_dat = new int[49, 2];															// ランク：[49][2]
		public string[] obj_ani_end_req_name = new string[49];																	// ランク：49
		public gameSystem.ObjAniReq[] btl_obj_ani_req = new gameSystem.ObjAniReq[49];											// ランク：49
		
		//## バトル・イベント・デモ変数 ------}

		//## 経験値・所持金等の変数吸出し変数 ------{
	
		public short[] have_item_list = new short[700];								// ランク：700
		/// <summary>
		/// 102 null rows, each of which must be allocated before use.
		/// </summary>
		public sbyte[][] map_worp = new sbyte[102][];										// ランク：102

		//## 経験値・所持金等の変数吸出し変数 ------}

		//## セーブ・ロード変数 ------{
	
		public short[] tmp_hensu = new short[725];										// ランク：725

		// マイパラメータの再利用により、初期化必要
		public short[][] sav_tmp_dat = new short[5][];											// ランク：[5][300]
		/// <summary>
		/// sav_tmp_dat and this table each hold five null rows. Once a row here is allocated, its
		/// strings start null as well.
		/// </summary>
		public string[][] sav_tmp_dat_name = new string[5][];									// ランク：[5][20]
	
		//## セーブ・ロード変数 ------}

		//## マイパラメータ・バトルチップ変数 ------{
	
		public short[] bh_item_list = new short[274];									// ランク：274
	
		public sbyte[] auto_brain_hosei_chk = new sbyte[4];									// ランク：4
		public sbyte[] brain_action_time = new sbyte[4];									// ランク：4
	
		public short[] btbg_act_koma = new short[30];										// ランク：30
	
		//## マイパラメータ・バトルチップ変数 ------}
	
		//## コンフィグ更新変数 ------{
	
		public string[] ply_name_tbl = new string[8];										// ランク：8

		//## コンフィグ更新変数 ------}
	
		//## 脳味噌用途変更変数 ------{
	
		public sbyte[,] job_brain_tbl = new sbyte[8,14];										// ランク：[8,14]
		/// <summary>
		/// job_brain_tbl, just above, is rectangular: a row of 14 for each character 0-7 (the
		/// row is the character number, as in btl_brain_set and auto_brain_set).
		/// </summary>
		public sbyte[] sort_chr_tbl = new sbyte[4];											// ランク：4

		//## 脳味噌用途変更変数 ------}
	
		//## リスト系変数 ------{
	
		public short[] input_name = new short[18];											// ランク：18
	
		/// <summary>
		/// Four null rows, each allocated separately before use.
		/// </summary>
		public sbyte[][] map_item_max_keep_tbl = new sbyte[4][];								// ランク：4
		public sbyte[] tbox_map_idx_tbl = new sbyte[64];											// ランク：64

		//## リスト系変数 ------}
	
		//## モンスタ情報収集変数 ------{
	
		public short[][] map_mon_put_dat = new short[6][];										// ランク：6
		public short[] map_mon_use_img = new short[3];					// ランク：3
		/// <summary>
		/// Rows start null. There are three of them, the same count as map_mon_use_img.
		/// </summary>
		public short[][] map_mon_pat_tbl = new short[3][];								// ランク：3
	
		public short[] btl_emy_lv = new short[4];						// ランク：4
		/// <summary>
		/// Rows start null (20 entries each per the comment). monster_dat_tbl_uni and
		/// zukan_monster_dat_tbl both have 22 entries.
		/// </summary>
		public int[][] monster_dat_tbl = new int[4][];		// ランク：[4][20]
		public int[] monster_dat_tbl_uni = new int[22];						// ランク：22
		public short[] now_monster_group_tbl = new short[4];																					// ランク：4
	
		//## モンスタ情報収集変数 ------}
	
		//## エフェクト変数 ------{
	
		public int[] efe_para_fix = new int[4];											// ランク：4
		
		public int[] e_pos = new int[2];										// ランク：2

		/// <summary>
		/// Rows start null. The 300 rows match texture_load_flg, so one texture index fits both
		/// tables.
		/// </summary>
		public short[][] _tex_size = new short[300][];										// ランク：[300][2]

		//## エフェクト変数 ------}
	
		//## 乱数変数 -----------------------------------------------{
		public long[] srnd_x =new  long[2];											// ランク：2
		/// <summary>
		/// srnd_x, srnd_y, srnd_z and srnd_w each keep two independent entries, indexed 0 and 1.
		/// Any code that moves one state word has to move the other three at the same index.
		/// </summary>
		public long[] srnd_y = new long[2];											// ランク：2
		public long[] srnd_z = new long[2];											// ランク：2
		public long[] srnd_w = new long[2];											// ランク：2
		
		/// <summary>
		/// Length 1 holds a single saved value per state word. Saving again before restoring
		/// replaces the earlier copy.
		/// </summary>
		public long[] push_srnd_x = new long[1];									// ランク：1
		public long[] push_srnd_y = new long[1];									// ランク：1
		public long[] push_srnd_z = new long[1];									// ランク：1
		public long[] push_srnd_w = new long[1];									// ランク：1
		
		/// <summary>
		/// 256 entries, one for each possible byte value, so a byte masked to 0..255 indexes it
		/// directly.
		/// </summary>
		public long[] crc_table = new long[256];									// ランク：256
	
		//## 乱数変数 -----------------------------------------------}
	
		//## バトル変数 ------{
	
		public short[] getItem = new short[11];											// ランク：11
		/// <summary>
		/// getItem, getItemEmyLv, getItemRareLv and getWepSetIdx share the length 11, the same as
		/// the renzoku_ save tables.
		/// </summary>
		public short[] getItemEmyLv = new short[11];									// ランク：11
		public short[] getItemRareLv = new short[11];									// ランク：11
		public short[] getWepSetIdx = new short[11];									// ランク：11
				
		/// <summary>
		/// One entry per row of chr_ptn_idx_tbl (145), which char_font_set copies in and the
		/// character draws read by the same image number.
		/// </summary>
		public short[] image_ptn = new short[145];										// ランク：145
	
		//## バトル変数 ------}
	
		//## 戦闘ユーザー変数群 ------{
	
		public short[] keep_wep_tbl = new short[6];										// ランク：6
		public short[] keep_amr_tbl = new short[6];										// ランク：6
		public short[] keep_ace_tbl = new short[6];										// ランク：6
		public short[] keep_ace2_tbl = new short[6];									// ランク：6
		public short[] keep_ace3_tbl = new short[6];									// ランク：6
		public short[] keep_ace4_tbl = new short[6];									// ランク：6
		public short[] keep_ace5_tbl = new short[6];									// ランク：6
		public short[] keep_ace6_tbl = new short[6];									// ランク：6
		
		//## 戦闘ユーザー変数群 ------}
	
		//## 戦闘フェーズ判別変数群 ------{
	
		public int[] ret_btl_pha = new int[5];											// ランク：5
		public int[] keep_death_hp = new int[4];										// ランク：4
		/// <summary>
		/// Ten null rows (24 entries each per the comment), allocated before use.
		/// </summary>
		public int[][] draw_2d_req_efe_tbl = new int[10][];						// ランク：[10][24] try10
		
		//## 戦闘フェーズ判別変数群 ------}
	
		//## 戦闘奪取変数 ------{
	
		public short[] steal_item_no = new short[16];										// ランク：16
		public short[] btl_emy_no = new short[4];											// ランク：4
	
		//## 戦闘奪取変数 ------}
	
		//## 戦闘宝箱用変数 ------{
	
		public short[] takara_spd = new short[4];											// ランク：4
		public short[] takara_item_idx = new short[4];										// ランク：4
		public bool[] takara_kara_flg = new bool[4];                                        // ランク：4
		public short[] takara_item_idx_kp = new short[4];										// ランク：4
		/// <summary>
		/// Bool entries start false. The _kp pair has the same length as takara_item_idx and
		/// takara_kara_flg, so the two pairs can be copied index for index.
		/// </summary>
		public bool[] takara_kara_flg_kp = new bool[4];                                     // ランク：4

		//## 戦闘宝箱用変数 ------}
	
		//## スキル習得判別用変数 ------{
	
		public short[][] btl_get_skill = new short[4][];										// ランク：4
		
		//## スキル習得判別用変数 ------}
	
		// マップ乱数用変数----{
		public short[] mon_set_area_tbl = new short[4];									// ランク：4
		// マップ乱数用変数----}

		//## 効果音ボイス鳴らし用変数 ------{
	
		public sbyte[] req_sound = new sbyte[2];		// ランク：2
		//## 効果音ボイス鳴らし用変数 ------}
	
		//## キャラクタレベルアップ判別用変数 ------{
		public sbyte[][] lvup_cnt = new sbyte[4][];										// ランク：6*4
		/// <summary>
		/// lvup_cnt and lvup_ani each have four null rows.
		/// </summary>
		public sbyte[][] lvup_ani = new sbyte[4][];										// ランク：6*4
		//## キャラクタレベルアップ判別用変数 ------}
	
		//## スキル習得情報判別用テーブル ------{
	
		public sbyte[] get_skill_tbl_idx = new sbyte[4];										// ランク：4
		
		//## スキル習得情報判別用テーブル ------}
	
		//## 味方被ダメージ処理用テーブル ------{
	
		public sbyte[] kabaware_chr_idx = new sbyte[4];										// ランク：4
		
		//## 味方被ダメージ処理用テーブル ------}
	
		//## モンスター感情変更処理用テーブル ------{
	
		public sbyte[][] btl_mon_ev_cnt = new sbyte[4][];										// ランク：5 * 4
		
		//## モンスター感情変更処理用テーブル ------}
	
		//## ダメージ数字表示用テーブル ------{
	
		public sbyte[][][] btl_dam_moji = new sbyte[4000][][];										// ランク：[4000][9][9]
		/// <summary>
		/// btl_dam_moji, just above, allocates only its 4000 outer slots. Both inner levels stay
		/// null until they are assigned. Filling every slot to the [9][9] shape in its comment
		/// would take 4000 × 9 × 9 = 324000 sbytes, plus the inner array objects.
		/// </summary>
		public sbyte[] kabau_dam_draw_wait = new sbyte[4];		// ランク：4
		
		//## ダメージ数字表示用テーブル ------}
	
		//## エネミー攻撃既に受けたタグ処理用テーブル ------{
	
		public sbyte[] btl_emy_atk_tag = new sbyte[4];										// ランク：4
		
		//## エネミー攻撃既に受けたタグ処理用テーブル ------}
	
		//## 大砲キャラ隊列状態保存用テーブル ------{
	
		public sbyte[] keep_chr_narabi = new sbyte[4];										// ランク：4
		
		//## 大砲キャラ隊列状態保存用テーブル ------}
	
		//## 表示ステータス表示フレーム数調整テーブル ------{
	
		public sbyte[] stat_icon_draw_time = new sbyte[4];										// ランク：4
		
		//## 表示ステータス表示フレーム数調整テーブル ------}
	
		//## 追加ダメージ有無フラグ ------{
	
		public bool[] fa_tuika_dam_flg = new bool[4];					// ランク：4
		/// <summary>
		/// Rectangular, so all 4 × 3 = 12 flags exist from the start, and each one starts false.
		/// </summary>
		public bool[,] fa_tuika_dam_flg2 = new bool[4,3];		// ランク：[4][3]

		public bool[] tuigeki_chk_flg = new bool[12];				// ランク：12
		/// <summary>
		/// steal_end_chk and btl_mon_ev_chk each have four null rows. Once a row is allocated, its
		/// flags start false.
		/// </summary>
		public bool[][] steal_end_chk = new bool[4][];							// ランク：4 * item:4
		public bool[][] btl_mon_ev_chk = new bool[4][];							// ランク：4 * 5

		public bool[] death_dam_req_flg = new bool[4];				// ランク：4
		public bool[] action_two_flg = new bool[12];				// ランク：12
		public bool[] buki_kouka_chk_flg = new bool[12];			// ランク：12

		public bool[] dam_bar_write_flg = new bool[4];				// ランク：4
		public bool[] dam_tenmetu_flg = new bool[4];				// ランク：4
		
		//## 追加ダメージ有無フラグ ------}
	
		//## 戦闘ロックオンテーブル ------{
	
		public sbyte[] tag_lock_idx = new sbyte[4];											// ランク：4
		
		//## 戦闘ロックオンテーブル ------}
	
		//## 盗んだアイテム名収集テーブル ------{
	
		public string[] steal_msg = new string[16];												// ランク：16
		/// <summary>
		/// steal_item_no, steal_msg and this table all have 16 entries. steal_msg's strings start
		/// null.
		/// </summary>
		public short[] steal_wep_set_idx = new short[16];				// ランク：16
		
		//## 盗んだアイテム名収集テーブル ------}
	
		//## マスタ画像判別テーブル ------{
	
		public short[] mst_img_tbl = new short[4];					// ランク：4
		
		//## マスタ画像判別テーブル ------}
		//## 戦闘キャラステータステーブル ------{
		public int[] btl_chr_ptn = new int[12];						// ランク：12
		public int[] btl_chr_hp = new int[12];						// ランク：12
		public int[] btl_chr_hp_write = new int[12];				// ランク：12
		public int[] btl_chr_hp_max = new int[12];					// ランク：12
		public int[] btl_chr_sp = new int[12];						// ランク：12
		public int[] btl_chr_sp_max = new int[12];					// ランク：12
		public int[] btl_chr_sp_write = new int[12];				// ランク：12
		public int[] btl_chr_bp_write = new int[12];				// ランク：12
	
		public int[] btl_chr_flg = new int[12];						// ランク：12
		public int[] btl_chr_flg2 = new int[12];					// ランク：12
		public int[] btl_chr_flg3 = new int[12];					// ランク：12
		public int[] dam_keep_tbl = new int[12];					// ランク：12

		public short[] btl_chr_str = new short[12];					// ランク：12
		public short[] btl_chr_str2 = new short[12];					// ランク：12

		public short[] btl_chr_atk2 = new short[12];					// ランク：12

		public short[] btl_chr_def = new short[12];					// ランク：12
		public short[] btl_chr_def2 = new short[12];					// ランク：12

		public short[] btl_chr_vit = new short[12];					// ランク：12
		public short[] btl_chr_mnd = new short[12];					// ランク：12
		public short[] btl_chr_mnd2 = new short[12];					// ランク：12

		public short[] btl_chr_mdef = new short[12];					// ランク：12
		public short[] btl_chr_mdef2 = new short[12];				// ランク：12
		public short[] btl_chr_agl = new short[12];					// ランク：12
		public short[] btl_chr_agl2 = new short[12];				// ランク：12

		public int[] btl_chr_stat = new int[12];					// ランク：12
		public short[] btl_chr_size = new short[12];				// ランク：12
		public short[] btl_chr_turn = new short[12];				// ランク：12
		public short[] btl_chr_skill = new short[12];				// ランク：12
		public short[] btl_chr_img_no = new short[12];				// ランク：12
		public short[] btl_chr_col_no = new short[12];				// ランク：12
		public short[] btl_chr_img_idx = new short[12];				// ランク：12
		public short[] btl_chr_add_str = new short[12];				// ランク：12
		public short[] btl_chr_add_def = new short[12];				// ランク：12
		public short[] btl_chr_add_agl = new short[12];				// ランク：12
		public short[] btl_chr_add_mnd = new short[12];				// ランク：12
		public short[] btl_chr_add_mdef = new short[12];			// ランク：12
		public short[] btl_chr_add_str2 = new short[12];			// ランク：12
		public short[] btl_chr_add_def2 = new short[12];			// ランク：12
		public short[] btl_chr_add_agl2 = new short[12];			// ランク：12
		public short[] btl_chr_add_mnd2 = new short[12];			// ランク：12
		public short[] btl_chr_add_mdef2 = new short[12];			// ランク：12
		public short[] btl_chr_str_keep = new short[12];			// ランク：12
		public short[] btl_chr_def_keep = new short[12];			// ランク：12
		public short[] btl_chr_mnd_keep = new short[12];			// ランク：12
		public short[] btl_chr_mdef_keep = new short[12];			// ランク：12
		public short[] btl_chr_agl_keep = new short[12];			// ランク：12
	
		public short[] btl_chr_width = new short[12];				// ランク：12
		public short[] btl_chr_height = new short[12];				// ランク：12
	
		public float[] btl_chr_pos_ofsz = new float[12];				// ランク：12
	
		public short[] btl_chr_alpha = new short[12];				// ランク：12
		public float[] btl_chr_alpha_now = new float[12];				// ランク：12
		public float[,] btl_chr_col = new float[12,3];			// ランク：[12][3]
		public float[,] btl_chr_scale = new float[12,3];		// ランク：[12][3]
		/// <summary>
		/// Same [12,3] shape as btl_chr_scale, so a whole-table copy between the two lines up
		/// element for element. Each fighter holds the plain scale 1 until its own is kept.
		/// </summary>
		public float[,] btl_chr_scale_kp = new float[,]{ { 1f, 1f, 1f }, { 1f, 1f, 1f }, { 1f, 1f, 1f }, { 1f, 1f, 1f }, { 1f, 1f, 1f }, { 1f, 1f, 1f },
			{ 1f, 1f, 1f }, { 1f, 1f, 1f }, { 1f, 1f, 1f }, { 1f, 1f, 1f }, { 1f, 1f, 1f }, { 1f, 1f, 1f } };		// ランク：[12][3]

		public short[] emy_req_use_item = new short[4];				// ランク：4

		public short[] btl_chr_ptn_chg = new short[12];			// ランク：12

		/// <summary>
		/// Slots start null. Unity's overloaded == also reports a destroyed GameObject as null, but
		/// the ?. and ?? operators bypass that overload and still see the stale reference. The
		/// eight slots here plus the four of btl_efe_obj_id_emy give 12, the length of the btl_chr_
		/// tables. btl_chr_body has 15 slots, so an index valid there can be out of range here.
		/// </summary>
		public GameObject[] btl_efe_obj_id = new GameObject[8];	// ランク：8
		public GameObject[] btl_efe_obj_id_emy = new GameObject[4];	// ランク：4
		public GameObject[] btl_efe_obj_id_tag = new GameObject[8];		// ランク：8
		public GameObject[] btl_efe_obj_id_ijou = new GameObject[8];	// ランク：8

		//## 戦闘キャラステータステーブル ------}
	
		//## 戦闘ステータス警告表示用テーブル ------{
	
		public sbyte[][] btl_chr_stat_counter = new sbyte[12][];				// ランク：12 * 6
		public sbyte[][] btl_stat_chk_start_cnt = new sbyte[12][];				// ランク：12 * 6
		public sbyte[][] btl_stat_chk_max_cnt = new sbyte[12][];				// ランク：12 * 6
		
		//## 戦闘ステータス警告表示用テーブル ------}
	
		//## 戦闘キャラスキルテーブル ------{
	
		public sbyte[] btl_chr_skill_tag = new sbyte[12];					// ランク：12
		public short[] btl_up_damage = new short[12];					// ランク：12
		
		//## 戦闘キャラスキルテーブル ------}

		// バトルキャラクタ情報テーブル ------{

		public sbyte[] btl_chr_lv = new sbyte[12];							// ランク：12

		// バトルキャラクタ情報テーブル ------}

		//## エネミー属性テーブル ------{
	
		public sbyte[] btl_mst_tag_thk = new sbyte[4];										// ランク：4
		public sbyte[] btl_mst_zoku = new sbyte[4];											// ランク：4
		public sbyte[] btl_mst_skl_tbl_no = new sbyte[4];										// ランク：4
		public sbyte[] btl_ref_draw_time = new sbyte[12];
		public sbyte[] skill_fore_use_flg = new sbyte[4];									// ランク：4
		
		//## エネミー属性テーブル ------}
	
		//## 味方HPMIN保存テーブル ------{

		public sbyte[] btl_chr_vector = new sbyte[12];									// ランク：12
	
		//## 味方HPMIN保存テーブル ------}
	
		//## イベント補間処理用テーブル群 ------{
	
		
		public short[] over_kill_num = new short[12];					// ランク：12
		public sbyte[] btl_chr_ptn_chg_req = new sbyte[12];						// ランク：12
	
		public sbyte[] renkei_atk_chr_idx = new sbyte[12];										// ランク：12
	
		public sbyte[] skl_count = new sbyte[12];												// ランク：12
		public sbyte[] madmaddo_idx = new sbyte[12];												// ランク：12

		public bool[] nor_atk_hit_flg = new bool[12];				// ランク：12
		public bool[] nor_atk_cri_flg = new bool[12];				// ランク：12
		public bool[] renkei_atk_hit_flg = new bool[12];			// ランク：12
		public bool[] renkei_atk_clr_flg = new bool[12];			// ランク：12
	
		public float[] kp_add_mini_ofs_x = new float[12];				// ランク：12
		public float[] kp_add_fuyuu_ofs_y = new float[12];				// ランク：12
		
		//## イベント補間処理用テーブル群 ------}
	
		//## 戦闘噛み合い属性処理用テーブル群 ------{
	
		public short[] use_zoku_tbl = new short[6];							// ランク：6
	
		//## 戦闘噛み合い属性処理用テーブル群 ------}
	
		//## 戦闘キャラクタ補間処理リクエスト群 ------{
		
		//はみ出しアニメ
		public short[,] btl_chr_alpha_req = new short[30,5];						// ランク：[30][5]
		/// <summary>
		/// Rectangular, so all 30 × 7 = 210 entries exist from the start, unlike the jagged tables
		/// in this class.
		/// </summary>
		public short[,] btl_chr_color_req = new short[30,7];						// ランク：[30][7]
		public short[,] btl_chr_trans_req = new short[30,6];						// ランク：[30][6]
		/// <summary>
		/// Unset entries are zero vectors. This table and the other btl_chr_*_req tables in this
		/// group all have 30 rows, so one request row index is in range for every one of them.
		/// </summary>
		public Vector3[,] btl_chr_trans_reqf = new Vector3[30,2];						// ランク：[30][2]
		public short[,] btl_chr_rotate_req = new short[30,4];						// ランク：[30][4]
		/// <summary>
		/// Quaternion is a struct, so unset entries are (0, 0, 0, 0), not Quaternion.identity (0,
		/// 0, 0, 1). Applying an unset entry as a rotation does not leave an object unrotated.
		/// </summary>
		public Quaternion[,] btl_chr_rotate_reqf = new Quaternion[30,2];						// ランク：[30][2]
		public short[,] btl_chr_scale_req = new short[30,6];						// ランク：[30][6]
		public short[,] btl_chr_scale_req2 = new short[30,4];						// ランク：[30][4]
		public Vector3[,] btl_chr_scale_req2f = new Vector3[30,2];						// ランク：[30][2]
	
		//## 戦闘キャラクタ補間処理リクエスト群 ------}
	
	
		//wkMov[n] 1..15で再利用
		public float[,] btl_chr_pos_dat = new float[6,6];								// ランク：[6][6]
		
		
		//## 戦闘ダメージ再現用テーブル ------{
		//テーブル全部まとめて10000から（エフェクトShot.dat)
		public short[] btl_chr_senjyutu_set = new short[4];									// ランク：4
		public int[] req_dam_tbl_num = new int[4000];						// ランク：4000
		/// <summary>
		/// Rows start null and must be allocated before they are indexed. req_dam_tbl_num,
		/// req_dam_tbl, btl_dam_moji and btl_tag_set_tbl all have 4000 entries, so one index is in
		/// range for all four.
		/// </summary>
		public short[][] req_dam_tbl = new short[4000][];									// ランク：4000 * 10
	
		
		//## 戦闘ダメージ再現用テーブル ------}
	
		//## 戦闘タグセット時処理テーブル ------{
	
		public short[] btl_tag_set_tbl = new short[4000];									// ランク：4000
	
		//## 戦闘タグセット時処理テーブル ------}
	
		//## 戦闘敵スキル取得テーブル ------{
	
		public short[][] btl_emy_skill = new short[4][];										// ランク：4
		/// <summary>
		/// btl_emy_skill, just above, holds four null rows. This table has one entry per row.
		/// </summary>
		public short[] btl_emy_skill_tbl_no = new short[4];										// ランク：4
		
		//## 戦闘敵スキル取得テーブル ------}
	
		//## 戦闘デストラクション画面演出用テーブル ------{
	
		public sbyte[] btl_chr_death_turn = new sbyte[4];									// ランク：4
		public string[] btl_mon_name = new string[4];												// ランク：4
	
		//## 戦闘デストラクション画面演出用テーブル ------}
	
		//## 戦闘DRAIN演出処理用テーブル ------{
		
		public int[] btl_chr_drain_damage = new int[12];							// ランク：12
	
		//## 戦闘DRAIN演出処理用テーブル ------}
	
		//## 戦闘追撃情報収集用テーブル ------{
	
		public short[] tuigeki_tag_keep = new short[12];					// ランク：12
	
		//## 戦闘追撃情報収集用テーブル ------}
	
		//## スキルテンテキスト用エネミー特定テーブル ------{
		public short[] btl_mst_thk = new short[4];											// ランク：4
		
		//## スキルテンテキスト用エネミー特定テーブル ------}
	
		//## バトル行動時間用テーブル ------{
	
		public int[] btl_act_que_time_cnt = new int[12];				// ランク：12
	
		//## バトル行動時間用テーブル ------}
	
		//## キーパッド用、私たちのチームメイトの記憶テーブル ------{
	
		//　C2*NO2
		public short[,] keep_act_que_tbl = new short[12,2];							// ランク：[12][2]
	
		//## キーパッド用、私たちのチームメイトの記憶テーブル ------}
	
		//## キーパッド用、私たちのチームメイトの記憶テーブル back ------{
	
		public short[] btl_act_que_tbl_back = new short[12];						// ランク：12
		
		//## キーパッド用、私たちのチームメイトの記憶テーブル back ------}
	
		//## キーパッド用、エネミーのリーダーかいなか判別テーブル ------{
	
		public bool[] kp_leader_emy_flg = new bool[4];				// ランク：4
	
		//## キーパッド用、エネミーのリーダーかいなか判別テーブル ------}
	
		//## キーパッド用、モンスター関門処理用 ------{
	
		public bool[] kp_kachin_emy_flg = new bool[4];				// ランク：4
		public bool[] kp_big_emy_flg = new bool[4];				// ランク：4
		public bool[] kp_small_emy_flg = new bool[4];				// ランク：4
		
		//## キーパッド用、モンスター関門処理用 ------}
	
		//## モーション処理変数 ------{
	
		//## キー数 ------{
	
		public int[] MoveChrSetCnt = new int[16];					// ランク：16
	
		
		public int[] MoveChr = new int[16];						// ランク：16
	
		//## キー数 ------}
	
		//## モーションのフラグ確保数 ------{
	
		public int[] move_pos_idx = new int[16];						// ランク：16
		public int[] move_pos_cnt = new int[16];						// ランク：16
		public int[] move_lop_flg = new int[16];						// ランク：16
		public int[] move_wait_time = new int[16];					// ランク：16
		public short[] move_chr_spd_mem = new short[16];					// ランク：16
		/// <summary>
		/// move_pos_h through move_zspd keep 16 rows, the same count as MoveChr and MoveChrSetCnt.
		/// Each row is null until its own array (28 entries per the comments) is assigned.
		/// </summary>
		public short[][] move_pos_h = new short[16][];								// ランク：16 * 28
		public short[][] move_pos_x = new short[16][];								// ランク：16 * 28
		public short[][] move_pos_y = new short[16][];								// ランク：16 * 28
		public short[][] move_spd = new short[16][];								// ランク：16 * 28
		public short[][] move_wait = new short[16][];								// ランク：16 * 28
		public sbyte[][] move_muki = new sbyte[16][];								// ランク：16 * 28
		public sbyte[][] move_muki_chr = new sbyte[16][];							// ランク：16 * 28
		public sbyte[][] move_muki_dir = new sbyte[16][];							// ランク：16 * 28
		public sbyte[][] move_jmp = new sbyte[16][];									// ランク：16 * 28
		public sbyte[][] move_pyon_cnt = new sbyte[16][];							// ランク：16 * 28
		public int[][] move_flg_set = new int[16][];							// ランク：16 * 28
		public int[][] move_flg_clr = new int[16][];							// ランク：16 * 28
		public sbyte[][] move_pyon_rot = new sbyte[16][];							// ランク：16 * 28
		public sbyte[][] move_ang = new sbyte[16][];									// ランク：16 * 28
		public sbyte[][] move_ang_cnt = new sbyte[16][];								// ランク：16 * 28
		public sbyte[][] move_alpha = new sbyte[16][];								// ランク：16 * 28
		public sbyte[][] move_alpha_time = new sbyte[16][];							// ランク：16 * 28
		public sbyte[][] move_pyon_rot_frame = new sbyte[16][];						// ランク：16 * 28
		public sbyte[][] move_draw_ofx = new sbyte[16][];							// ランク：16 * 28
		public sbyte[][] move_draw_ofy = new sbyte[16][];							// ランク：16 * 28
		public sbyte[][] move_blend_add = new sbyte[16][];							// ランク：16 * 28
		public sbyte[][] move_blend_add_cnt = new sbyte[16][];						// ランク：16 * 28
		public sbyte[][] move_blend_add_time = new sbyte[16][];						// ランク：16 * 28
		
		public int[][] move_pos_z = new int[16][];								// ランク：16 * 28
		public int[][] move_zspd = new int[16][];								// ランク：16 * 28
		
		
		public int[] move_alpha_obj = new int[16];					// ランク：16
		public int[] move_alpha_now = new int[16];					// ランク：16
		public int[] move_alpha_spd = new int[16];					// ランク：16
		public sbyte[] move_blend_add_base = new sbyte[16];					// ランク：16
		public int[] move_blend_add_cnt_max = new int[16];				// ランク：16
		public int[] move_blend_add_cnt_now = new int[16];				// ランク：16
		public int[] move_blend_add_spd = new int[16];					// ランク：16
		
		//## モーションのフラグ確保数 ------}
	
		//## モーション時シーン作成ワーク ------{
	
		public sbyte[][] move_anime_no = new sbyte[20][];							// ランク：16 + 1 * 28
		public float[][] move_time = new float[20][];									// ランク：16 + 1 * 28

		public short[] wk_move_pos_h = new short[20];									// ランク：16 + 1 * 28
		public short[] wk_move_pos_x = new short[20];									// ランク：16 + 1 * 28
		public short[] wk_move_pos_y = new short[20];									// ランク：16 + 1 * 28
		public short[] wk_move_spd = new short[20];										// ランク：16 + 1 * 28
		public short[] wk_move_wait = new short[20];									// ランク：16 + 1 * 28
		public sbyte[] wk_move_muki = new sbyte[20];									// ランク：16 + 1 * 28
		public sbyte[] wk_move_muki_chr = new sbyte[20];									// ランク：16 + 1 * 28
		public sbyte[] wk_move_muki_dir = new sbyte[20];									// ランク：16 + 1 * 28
		public sbyte[] wk_move_jmp = new sbyte[20];									// ランク：16 + 1 * 28
		public sbyte[] wk_move_pyon_cnt = new sbyte[20];								// ランク：16 + 1 * 28
		public int[] wk_move_flg_set = new int[20];									// ランク：16 + 1 * 28
		public int[] wk_move_flg_clr = new int[20];									// ランク：16 + 1 * 28
		public sbyte[] wk_move_pyon_rot = new sbyte[20];								// ランク：16 + 1 * 28
		
		/// <summary>
		/// 16 rows, while its work copy wk_move_pru_cnt has 20 entries. An index valid for the work
		/// copy can therefore be out of range here.
		/// </summary>
		public sbyte[][] move_pru_cnt = new sbyte[16][];								// ランク：16 + 1 * 28
		public sbyte[] wk_move_pru_cnt = new sbyte[20];									// ランク：16 + 1 * 28
		
		public sbyte[] wk_move_ang = new sbyte[20];									// ランク：16 + 1 * 28
		public sbyte[] wk_move_ang_cnt = new sbyte[20];									// ランク：16 + 1 * 28
		public sbyte[] wk_move_alpha = new sbyte[20];									// ランク：16 + 1 * 28
		public sbyte[] wk_move_alpha_time = new sbyte[20];								// ランク：16 + 1 * 28
		public sbyte[] wk_move_pyon_rot_frame = new sbyte[20];							// ランク：16 + 1 * 28
		public sbyte[] wk_move_draw_ofx = new sbyte[20];								// ランク：16 + 1 * 28
		public sbyte[] wk_move_draw_ofy = new sbyte[20];								// ランク：16 + 1 * 28
		public sbyte[] wk_move_blend_add = new sbyte[20];							// ランク：16 + 1 * 28
		public sbyte[] wk_move_blend_add_cnt = new sbyte[20];							// ランク：16 + 1 * 28
		public sbyte[] wk_move_blend_add_time = new sbyte[20];							// ランク：16 + 1 * 28
		
		public int[] wk_move_pos_z = new int[20];										// ランク：16 + 1 * 28
		public int[] wk_move_zspd = new int[20];										// ランク：16 + 1 * 28

		public sbyte[] wk_move_anime_no = new sbyte[20];									// ランク：16 + 1 * 28
		public float[] wk_move_time = new float[20];										// ランク：16 + 1 * 28
		//## モーション時シーン作成ワーク ------}
	
		//## スクリプトサブルーチン用 ------{
	
		public int[] wk_scr_gosub = new int[10];								// ランク：10
		/// <summary>
		/// Paired index for index with wk_scr_gosub. Both hold ten entries, so index 10 throws
		/// IndexOutOfRangeException instead of growing the table.
		/// </summary>
		public int[] wk_scr_gosub_key = new int[10];							// ランク：10
		
		//## スクリプトサブルーチン用 ------}
	
		//エフェクト（モーション用）
		public sbyte[][][] move_efe_para = new sbyte[16][][];							// ランク：16 + 3 * 20
		/// <summary>
		/// move_efe_para and move_snd_para have 16 outer entries, while their wk_ versions have 20.
		/// Every level below the outermost is null until it is allocated.
		/// </summary>
		public sbyte[][] wk_move_efe_para = new sbyte[20][];							// ランク：16 + 3 * 20
		public sbyte[][][] move_snd_para = new sbyte[16][][];							// ランク：16 + 3
		public sbyte[][] wk_move_snd_para = new sbyte[20][];							// ランク：16 + 3
		/// <summary>
		/// Four levels deep, and only the outer 16 entries exist. Reaching a value takes three more
		/// allocated levels, and any one of them can still be null. The wk_ form has one level
		/// fewer and 20 outer entries.
		/// </summary>
		public short[][][][] move_fset_para = new short[16][][][];						// ランク：16 + 3 * 20 * 7
		public short[][][] wk_move_fset_para = new short[20][][];						// ランク：16 + 3 * 20 * 7
		//hset
		public short[][][][] move_hset_para = new short[16][][][];						// ランク：16 + 3 * 20 * 7
		public short[][][] wk_move_hset_para = new short[20][][];						// ランク：16 + 3 * 20 * 7
		public short[][][][] move_cmd_para = new short[16][][][];						// ランク：16 + 3 * 20 * 7
		public short[][][] wk_move_cmd_para = new short[20][][];						// ランク：16 + 3 * 20 * 7

		public short[][] move_ptn_num = new short[16][];									// ランク：16 + 1 * 28
		public short[] wk_move_ptn_num = new short[20];									// ランク：16 + 1 * 28
		
		//## スクリプト処理用キャラタグ ------{
	
		public short[] scr_btl_wait = new short[4];										// ランク：4
		public short[] scr_btl_wait_chr = new short[4];										// ランク：4
		public int[] scr_btl_wait_dat = new int[4];										// ランク：4
		public int[] scr_btl_wait_label = new int[4];										// ランク：4
		
		//## スクリプト処理用キャラタグ ------}
	
		//## QUE位置記憶用 ------{
		public int[] btl_que_chr_pos_ini = new int[12];								// ランク：12
	
		//## QUE位置記憶用 ------}
	
		//## スキル使用処理用テーブル ------{
	
		public short[] toki_btl_skl_use_select = new short[12];							// ランク：12
	
		//## スキル使用処理用テーブル ------}
	
		//## スクリプト記述変数 ------{
	
		//## 時間指定のための条件発動用変数 -----------------------------{
	
		public int[] gchr_atr_size_x = new int[200];				// ランク：200
		public int[] gchr_atr_size_y = new int[200];				// ランク：200
		
		//## 時間指定のための条件発動用変数 -----------------------------}
	
		//## 基本フラグ ------{

		public int[] gchr_flg = new int[200];				// ランク：200
		public int[] gchr_flg_old = new int[200];			// ランク：200
		public int[] gchr_flg2 = new int[200];				// ランク：200
	
		
		public short[] gchr_load = new short[200];						// ランク：200
		public short[] gchr_image = new short[200];					// ランク：200
		public short[] gchr_angle = new short[200];					// ランク：200
		public short[] gchr_col = new short[200];						// ランク：200
		public short[] gchr_anime = new short[200];					// ランク：200
		public short[] gchr_s_chr = new short[200];					// ランク：200
		public short[] gchr_x = new short[200];						// ランク：200
		public short[] gchr_y = new short[200];						// ランク：200
		public short[] gchr_h = new short[200];						// ランク：200
		public short[] gchr_zoom = new short[200];					// ランク：200
		public short[] gchr_ofy = new short[200];						// ランク：200
		/// <summary>
		/// sbyte, so the largest timer value this can hold is 127.
		/// </summary>
		public sbyte[] gchr_ofy_tim = new sbyte[200];						// ランク：200
		public int[] gchr_z = new int[200];							// ランク：200
	
		public short[] gchr_old_x = new short[200];					// ランク：200と思われる
		public short[] gchr_old_y = new short[200];					// ランク：200と思われる
		public int[] gchr_old_z = new int[200];						// ランク：200と思われる
	
		public short[] gchr_object_h = new short[200];				// ランク：200
		public short[] gchr_object_h_spd = new short[200];			// ランク：200
		public short[] gchr_object_x = new short[200];				// ランク：200
		public short[] gchr_object_y = new short[200];				// ランク：200
		public int[] gchr_object_z = new int[200];					// ランク：200
		public short[] gchr_bef_x = new short[200];					// ランク：200
		public short[] gchr_bef_y = new short[200];					// ランク：200
		public int[] gchr_bef_z = new int[200];						// ランク：200
		public short[] gchr_add_pru = new short[200];					// ランク：200
		public sbyte[] gchr_add_pru_cnt = new sbyte[200];					// ランク：200
		public sbyte[] gchr_rot_add = new sbyte[200];						// ランク：200
		public sbyte[] gchr_rot_muki = new sbyte[200];						// ランク：200
		public sbyte[] gchr_image_num = new sbyte[200];						// ランク：200
		public sbyte[] gchr_char_type = new sbyte[200];						// ランク：200
		public sbyte[] gchr_muki = new sbyte[200];							// ランク：200
		public sbyte[] gchr_muki_wait = new sbyte[200];						// ランク：200
		public sbyte[] gchr_move_muki = new sbyte[200];						// ランク：200
		public sbyte[] gchr_move_muki_chr = new sbyte[200];						// ランク：200
		public sbyte[] gchr_move_muki_dir = new sbyte[200];						// ランク：200
		public sbyte[] gchr_move_type = new sbyte[200];						// ランク：200
		public sbyte[] gchr_atr_type = new sbyte[200];						// ランク：200
		public sbyte[] gchr_ofs_x = new sbyte[200];							// ランク：200
		public sbyte[] gchr_ofs_y = new sbyte[200];							// ランク：200
		public short[] gchr_make_x = new short[200];					// ランク：200
		public short[] gchr_make_y = new short[200];					// ランク：200
		public int[] gchr_make_z = new int[200];						// ランク：200
		public short[] gchr_spd = new short[200];						// ランク：200
		/// <summary>
		/// sbyte holds -128 to 127. Under C#'s default unchecked arithmetic, 127 + 1 stored back
		/// wraps to -128, so counters of this type must stay below that limit.
		/// </summary>
		public sbyte[] gchr_ptn_cnt = new sbyte[200];						// ランク：200
		public sbyte[] gchr_make_muki = new sbyte[200];						// ランク：200
		public sbyte[] gchr_old_move = new sbyte[200];						// ランク：200
		public sbyte[] gchr_think_cnt = new sbyte[200];						// ランク：200
		public sbyte[] gchr_act_cnt = new sbyte[200];							// ランク：200
		public sbyte[] gchr_muki_chg = new sbyte[200];						// ランク：200
		public sbyte[] gchr_eve = new sbyte[200];							// ランク：200
		public sbyte[] gchr_fuk = new sbyte[200];							// ランク：200
		public sbyte[] gchr_fuk_mode = new sbyte[200];						// ランク：200
		public sbyte[] gchr_fuk_move_cnt = new sbyte[200];					// ランク：200
		public sbyte[] gchr_fuk_life_time = new sbyte[200];					// ランク：200
		public sbyte[] gchr_ang_cnt = new sbyte[200];						// ランク：200
		public sbyte[] gchr_ang_idx = new sbyte[200];						// ランク：200
		public sbyte[] gchr_ang = new sbyte[200];							// ランク：200
		public sbyte[] gchr_make_ang = new sbyte[200];						// ランク：200
		public short[] gchr_hp_max = new short[200];					// ランク：200
		public short[] gchr_bas_spd = new short[200];					// ランク：200
		public short[] gchr_stat_idx = new short[200];					// ランク：200
		public short[] gchr_dmg = new short[200];						// ランク：200
		public short[] gchr_dam_acm = new short[200];					// ランク：200
		
		public short[] gchr_str = new short[200];						// ランク：200
		public short[] gchr_def = new short[200];						// ランク：200
		public sbyte[] gchr_rot_add_frame = new sbyte[200];					// ランク：200
		public sbyte[] gchr_rot_add_frame_add = new sbyte[200];				// ランク：200
		public int[] gchr_add_z = new int[200];						// ランク：200
		public int[] gchr_add_zspd = new int[200];					// ランク：200
		public short[] gchr_change = new short[200];					// ランク：200
		public short[] gchr_wait_cnt = new short[200];					// ランク：200
		public sbyte[] gchr_stp_cnt = new sbyte[200];						// ランク：200
	
		// 戦闘ヒンメル君HP表記用
		//==> 戦闘長と名称カブるため10000越えの値で処理分ける
		public short[] gchr_hp = new short[200];					// ランク：200
	
		/// <summary>
		/// gchr_hp, just above, is a short, so its maximum is 32767. Values kept above 10000
		/// therefore have the range 10001 to 32767, which is 22767 values. Adding past 32767 wraps
		/// to a negative number under C#'s default unchecked arithmetic.
		/// </summary>
		public sbyte[] gchr_spc_type = new sbyte[200];						// ランク：200
		public int[] gchr_para1 = new int[200];						// ランク：200
		public sbyte[] gchr_record = new sbyte[200];						// ランク：200
		public sbyte[] gchr_blend_add_cnt = new sbyte[200];				// ランク：200
		public sbyte[] gchr_blend_add_num = new sbyte[200];				// ランク：200
		public short[] mst_mov_par1 = new short[200];					// ランク：200
		public short[] mst_mov_par2 = new short[200];					// ランク：200
	
		/// <summary>
		/// Entries start as default(DateTime), which equals DateTime.MinValue. DateTime.Now minus
		/// an unset entry is therefore a very large span, not zero.
		/// </summary>
		public DateTime[] gchr_anime_wait = new DateTime[200];              // ランク：200

		//## 基本フラグ ------}
	
		//## メッセージ ------{
	
		//## ウィンドウ吹き出しNO ------{

		public short[] bupNum = new short[3];		// ランク：3
		public short[] bupPosX = new short[3];		// ランク：3
		public short[] bupPosY = new short[3];		// ランク：3
		public short[] bupOpt1Num = new short[3];	// ランク：3
		public short[] bupOpt1PosX = new short[3];	// ランク：3
		public short[] bupOpt1PosY = new short[3];	// ランク：3
		public short[] bupOpt2Num = new short[3];	// ランク：3
		public short[] bupOpt2PosX = new short[3];	// ランク：3
		public short[] bupOpt2PosY = new short[3];	// ランク：3
		public sbyte[] bupOldNum = new sbyte[3];	// ランク：3
		public sbyte[] bupImg = new sbyte[3];		// ランク：3
		public short[] bupCnt = new short[3];		// ランク：3
		public short[] bupChr = new short[3];		// ランク：3
		
		//## ウィンドウ吹き出しNO ------}
	
		//## 表情 ------{
	
		public sbyte[] face_type = new sbyte[3];			// ランク：3
		public sbyte[] mouth_type = new sbyte[3];			// ランク：3
		public sbyte[] face_sub_type = new sbyte[3];		// ランク：3
		public sbyte[] mouth_sub_type = new sbyte[3];		// ランク：3
		public sbyte[] tere_type = new sbyte[3];			// ランク：3
		public short[] mimic_idx_tbl = new short[8];		// ランク：8
	
		//## 表情 ------}
	
		//## ウィンドウ座標 ------{

		public sbyte[] worp_flg = new sbyte[120];			// ランク：120
		public short[] worp_x = new short[120];			// ランク：120
		public short[] worp_y = new short[120];			// ランク：120

		public int[] worp_atr_size_x = new int[120];		// ランク：120
		public int[] worp_atr_size_y = new int[120];		// ランク：120
		public sbyte[] worp_image_num = new sbyte[120];	// ランク：120
		public sbyte[] worp_muki = new sbyte[120];			// ランク：120
	
		public sbyte[] worp_height = new sbyte[120];		// ランク：120
	
		public sbyte[] worp_para_cnt = new sbyte[120];	// ランク：120

		/// <summary>
		/// Rows start null. worp_para_cnt is an sbyte, so a count kept there cannot exceed 127.
		/// </summary>
		public int[][] worp_para = new int[120][];	// ランク：120
	
		
		public sbyte[] worp_map_name = new sbyte[120];	// ランク：120
		public sbyte[] worp_bit_num = new sbyte[120];		// ランク：120
		public int[] worp_target_atr_size_x = new int[120];// ランク：120
		public int[] worp_target_atr_size_y = new int[120];// ランク：120
		/// <summary>
		/// Vector3 is a struct, so entries start as zero vectors rather than null.
		/// </summary>
		public Vector3[] worp_pos = new Vector3[120];	// ランク：120
	
		//## ウィンドウ座標 ------}
	
		//## スクリプト記述変数 ------}
	
		//## CtoC生命体キャノンの箱発動時フラグ変数 ------{
	
		public bool[] kibako_open_chr_flg = new bool[4];		// ランク：4
	
		//## CtoC生命体キャノンの箱発動時フラグ変数 ------}
	
		//## バトルウェイト用カウンター ------{
	
		public sbyte[] btl_req_wait_time = new sbyte[12];						// ランク：12
	
		//## バトルウェイト用カウンター ------}

		//## バトルウェイト用カウンター ------{

		public sbyte[] stan_chk_flg = new sbyte[12];						// ランク：12

		//## バトルウェイト用カウンター ------}

		//## 描画優先度調整用　スタック配列 ------{

		public int[] disp_pri_tbl = new int[12];							// ランク：12

		//## 描画優先度調整用　スタック配列 ------}

		//## バトル追加要素用　スタック配列 ------{

		public bool[] btl_req_wait_time_chk = new bool[12];					// ランク：12
		public short[] center_trans_idx_keep = new short[12];				// ランク：12

		//## バトル追加要素用　スタック配列 ------}
	
		public string menu_title = string.Empty;
	
		/// <summary>
		/// 200 entries, the same as the gchr_ tables.
		/// </summary>
		public int[] makFlgIdx = new int[200];								// ランク：200
		/// <summary>
		/// 120 entries, the same as the worp_ tables.
		/// </summary>
		public int[] makWorpIdx = new int[120];							// ランク：120
		public int[] makMstIdx = new int[10];								// ランク：10
		public int[] makObjIdx = new int[60];								// ランク：60
		public int[] makMedalIdx = new int[1];								// ランク：１
		public int[] makParDat = new int[64];								// ランク：MakeParaSetStart - MakeParaSetMax -1
		
		/// <summary>
		/// Every table in GameLib is allocated by a field initializer, so each new GameLib builds
		/// all of them at once. The largest three alone come to more than 900,000 bytes: any_buff
		/// (524288), this table (171240) and the four 26409-entry short tables (4 × 52818 =
		/// 211272), 906800 bytes in total.
		/// </summary>
		public sbyte[] scr_data = new sbyte[171240];
		public int[] scr_label = new int[200];
		
		/// <summary>
		/// mem_hensu, mem_hensu_q and mem_hensu_btl all have this 26409 length, 52818 bytes each. A
		/// whole-array copy between any two of them needs all four lengths to stay equal.
		/// </summary>
		public short[] scr_hensu = new short[26409];
		public short[] mem_hensu = new short[26409];
		/// <summary>
		/// Each flag is an sbyte, so one entry holds -128 to 127. mem_flg, mem_flg_q and
		/// mem_flg_btl have the same 7000 length.
		/// </summary>
		public sbyte[] scr_flg = new sbyte[7000];
		public sbyte[] mem_flg = new sbyte[7000];
		
		//## フィールド直前起動メイン用 ------{

		public short[] mem_hensu_q = new short[26409];
		public sbyte[] mem_flg_q = new sbyte[7000];

		public short[] mem_hensu_btl = new short[26409];
		public sbyte[] mem_flg_btl = new sbyte[7000];
	
		/// <summary>
		/// Explicitly zero, which is the same value the Vector3 struct default would give.
		/// </summary>
		public Vector3 before_player_old_pos = new Vector3(0, 0, 0);
		public Vector3 player_old_pos = new Vector3(0, 0, 0);

		//## フィールド直前起動メイン用 ------}

		//## パスワード解析用テーブル ------{

		public string[] scr_msg = new string[10];						// ランク：10
		public string[] bk_scr_msg = new string[10];
		/// <summary>
		/// String array entries default to null. a_msg, further down, is different: its ten
		/// StringBuilders are created up front, so Append, Clear and Length work on it without a
		/// null check. On these string tables the same calls throw until an entry is assigned.
		/// </summary>
		public string[] bk_a_msg = new string[10];

		//## パスワード解析用テーブル ------}

		//## 複雑定義項目回避用 ------{

		public int[] ret_idx = new int[8];								// ランク：8

		//## 複雑定義項目回避用 ------}

		//## ウインドウ選択肢作成座標テーブル ------{
		public short[][] uin_posi = new short[4][];							// ランク：4
		//## ウインドウ選択肢作成座標テーブル ------}
		//## サブルーチンテーブル ------{

		public string[] rnd_msg_tmp = new string[4];						// ランク：4

		//## サブルーチンテーブル ------}
	
		//## キャラ戦闘ムチャ表示回避用 ------{

		public short[] tefe_lock_tbl = new short[200];						// ランク：200

		//## キャラ戦闘ムチャ表示回避用 ------}
		
		//## 上画面パスワード発動メッセージ ------{
		public short[][] top_msg_tbl = new short[30][];						// ランク：30
		/// <summary>
		/// top_msg_tbl's 30 rows start null, and so do these 30 strings.
		/// </summary>
		public string[] top_msg = new string[30];							// ランク：30

		//## 上画面パスワード発動メッセージ ------}

		//## メッセージ複写対応 ------{

		public int[] msg_num = new int[20];				// ランク：20
		
		/// <summary>
		/// Each msg_if_jmp_ table holds two entries, indexed 0 and 1.
		/// </summary>
		public int[] msg_if_jmp_map = new int[2];			// ランク：2
		public int[] msg_if_jmp_lavel = new int[2];			// ランク：2
		public int[] msg_if_jmp_x = new int[2];			// ランク：2
		public int[] msg_if_jmp_y = new int[2];			// ランク：2
		public int[] msg_if_jmp_muki = new int[2];			// ランク：2
		public short[] msg_if_jmp_lavel_adr = new short[2];	// ランク：2

		//## メッセージ複写対応 ------}

		//## キャラクター複写対応 ------{

		public int[] scr_msg_cnt = new int[10];							// ランク：10
		
		/// <summary>
		/// code_put_work and code_put_work_str share the length 10. The string entries start null.
		/// </summary>
		public int[] code_put_work = new int[10];							// ランク：10
		public string[] code_put_work_str = new string[10];						// ランク：10

		//## キャラクター複写対応 ------}

		//## ピンチ処理開始フェード解除スキップ用 ------{

		public string[] menu_one_page_data = new string[700];					// ランク：700

		//## ピンチ処理開始フェード解除スキップ用 ------}

		//## フィールドエフェクトワークデータ拡張 ------{

		public short[] efe_buff_data_efe_no = new short[200];					// ランク：200
		/// <summary>
		/// All efe_buff_ tables have 200 entries. The two Vector3 tables start as zero vectors.
		/// </summary>
		public short[] efe_buff_data_efe_file_no = new short[200];				// ランク：200
		public sbyte[] efe_buff_data_wait_cnt = new sbyte[200];					// ランク：200
		public sbyte[] efe_buff_data_end_flg = new sbyte[200];					// ランク：200
		public sbyte[] efe_buff_data_efe_ani_end_idx = new sbyte[200];			// ランク：200
		public sbyte[] efe_buff_data_mode = new sbyte[200];						// ランク：200
		public sbyte[] efe_buff_data_act_mode = new sbyte[200];					// ランク：200
		public short[] efe_buff_data_mk_wait = new short[200];					// ランク：200
		public Vector3[] efe_buff_hatudou_pos = new Vector3[200];					// ランク：200
		public Vector3[] efe_buff_target_pos = new Vector3[200];					// ランク：200

		public sbyte[] area_emy_idx_tbl = new sbyte[9];							// ランク：9
		//## フィールドエフェクトワークデータ拡張 ------}

		//## LIFT時持ち上げキャラ配列 ------{

		public int[] lift_chr_num = new int[10];						// ランク：10
		public int[] lift_chr_flg = new int[10];						// ランク：10

		//## LIFT時持ち上げキャラ配列 ------}
		
		//## メッセージウインドウ特殊仕様化（広告） ------{
		public StringBuilder[] a_msg = new StringBuilder[10] {new StringBuilder(), new StringBuilder(), new StringBuilder(), new StringBuilder(), new StringBuilder(),
			new StringBuilder(), new StringBuilder(), new StringBuilder(), new StringBuilder(), new StringBuilder() };			// ランク：10
		//## メッセージウインドウ特殊仕様化（広告） ------}
	
		//## 鳴っている音の変更を行う必要がある場合用 ------{
		public sbyte[] opt_sound_chg_flg = new sbyte[3];						// ランク：3
		//## 鳴っている音の変更を行う必要がある場合用 ------}

		//## マップ上設置２Ｄアニメーション物 ------{

		public sbyte[] map_top_obj_use = new sbyte[400];					// ランク：400
		/// <summary>
		/// map_top_obj_use through map_top_obj_work all have 400 entries, so one index fits every
		/// field of an object.
		/// </summary>
		public int[] map_top_obj_x = new int[400];						// ランク：400
		public int[] map_top_obj_y = new int[400];						// ランク：400
		public int[] map_top_obj_ptn = new int[400];					// ランク：400
		public int[] map_top_obj_spdx = new int[400];					// ランク：400
		public int[] map_top_obj_spdy = new int[400];					// ランク：400
		public int[] map_top_obj_time = new int[400];					// ランク：400
		public short[] map_top_obj_alpha = new short[400];				// ランク：400
		public short[] map_top_obj_work = new short[400];				// ランク：400

		//## マップ上設置２Ｄアニメーション物 ------}

		//## タイトル背景 ------{

		public int[] title_bg_x = new int[10];							// ランク：10
		public int[] title_bg_y = new int[10];							// ランク：10
		public sbyte[] title_bg_use = new sbyte[10];					// ランク：10
		public int[] title_bg_spd = new int[10];						// ランク：10

		//## タイトル背景 ------}
	
		//## マップ挙動変数 ------{
	
		public int[] kakoi_num = new int[5];											// ランク：5
		public short[] kotei_flo_num = new short[16];					// ランク：16
		public short[] kotei_flo_x = new short[16];					// ランク：16
		public short[] kotei_flo_y = new short[16];					// ランク：16
		public short[] kotei_flo_sx = new short[16];					// ランク：16
		public short[] kotei_flo_sy = new short[16];					// ランク：16
		
		//## マップ挙動変数 ------}
	
		public int[] top_draw_idx = new int[2];						// ランク：2
		public int[] top_draw_x = new int[2];							// ランク：2
		public int[] top_draw_y = new int[2];							// ランク：2
		public short[] top_draw_pat = new short[2];					// ランク：2
		public int[] top_draw_alpha = new int[2];					// ランク：2
		public int[] top_draw_rgb_alpha = new int[2];				// ランク：2
		public int[] top_draw_kage = new int[2];					// ランク：2
		public short[] top_draw_mode = new short[2];					// ランク：2
		public short[] top_draw_img_mode = new short[2];				// ランク：2
		//## 上画面描画用ワーク ここまで ------}
	
		//## 拡張ウィンドウ関連 ------{
		public short[] kakin_hensu = new short[20];					// ランク：20
		public short[] keep_msg_game = new short[3];					// ランク：3
		
		public int[] menu_move_time = new int[12];					// ランク：12
		
		/// <summary>
		/// Rectangular: 6 × 2 = 12 ints exist from the start.
		/// </summary>
		public int[,] eat_keep_data = new int[6, 2];		// ランク：[6][2]
		
		//## 拡張ウィンドウ関連 ------}
	
		//## 新カスタムパラメーター項目拡充対応 //------{
	
		public short[] custom_idx_list = new short[5];						// ランク：5
		public short[] slot_param_mode = new short[4];						// ランク：4
		public short[] slot_param_lv = new short[4];						// ランク：4
		public int[] custom_exp_list = new int[150];					// ランク：150
		public short[] gousei_slot_param = new short[44];					// ランク：44
		public short[] gousei_slot_param_lv = new short[44];				// ランク：44
		public short[] tbox_wep_param = new short[10];						// ランク：10
	
		//## 新カスタムパラメーター項目拡充対応 ------}
	
		//## 戦闘補間処理用敵リクエスト一時保存テーブル ------{
		public int[] efe_pos = new int[3];									// ランク：3
		
		//## 戦闘補間処理用敵リクエスト一時保存テーブル ------}
	
		//## ズーム演出専用処理用テーブル ------{

		public int[] zoom_ofs = new int[2];								// ランク：2

		//## ズーム演出専用処理用テーブル ------}
	
		//## ボタン連打モード ------{

		public bool[] push_button_mode = new bool[5];							// ランク：5

		//## ボタン連打モード ------}
	
		//## 戦闘帰還時敵瞬殺演出用テーブル ------{

		public short[] mst_no_keep_tbl = new short[4];							// ランク：4

		//## 戦闘帰還時敵瞬殺演出用テーブル ------}
	
		//## 選択肢ウィンドウ選択不可記録テーブル ------{

		public int[] sel_window_enable_tbl = new int[5];					// ランク：5

		//## 選択肢ウィンドウ選択不可記録テーブル ------}
	
		//## スキル合成関連処理一時保存ワーク ------{

		public short[] skill_gousei = new short[2];						// ランク：2

		//## スキル合成関連処理一時保存ワーク ------}
	
		//## 未使用スロット削る先読みワーク ------{

		public short[] generate_data = new short[21];						// ランク：21

		public short[] renzoku_wep_rare_save = new short[11];				// ランク：11
		public int[] renzoku_wep_idx_save = new int[11];						// ランク：11

		/// <summary>
		/// Rectangular [11, 20], so 220 entries exist from the start. The first index lines up with
		/// the other 11-entry renzoku_ tables.
		/// </summary>
		public short[,] renzoku_item_no_save = new short[11, 20];				// ランク：[11][20]
		public short[,] renzoku_item_num_save = new short[11, 20];				// ランク：[11][20]

		public short[] renzoku_board_save = new short[11];					// ランク：11

		//## 未使用スロット削る先読みワーク ------}
	
		//## チケットシステム追加処理 ------{

		public sbyte[] ticket_hensuD1 = new sbyte[20];						// ランク：20
		
		public sbyte[] ticket_hensu = new sbyte[20];						// ランク：20

		//## チケットシステム追加処理 ------}
	
		//## 戦闘複合攻撃相殺利用テーブル ------{	
	
		public string[] bcombo_name_tbl = new string[6] {string.Empty,string.Empty,string.Empty,
			string.Empty,string.Empty,string.Empty};										// ランク：6
		/// <summary>
		/// Five entries, while bcombo_name_tbl above has six, pre-filled with string.Empty.
		/// </summary>
		public short[] bcombo_skl_keep_tbl = new short[5];					// ランク：5
		public int[] bcombo_work_bk = new int[9];							// ランク：9
		
		//## 戦闘複合攻撃相殺利用テーブル ------}
	
		//## ずかん用敵スキルワーク ------{

		public short[] zukan_emy_skill = new short[9];						// ランク：9
	
		//## ずかん用敵スキルワーク ------}
	
		//## 敵配置テーブル書き換え用テーブル ------{

		public sbyte[] emy_pos_work_idx_tbl = new sbyte[100];						// ランク：100
		public sbyte[] emy_pos_work_idx_cnt = new sbyte[100];						// ランク：100
		public sbyte[] emy_pos_work_idx_area = new sbyte[100];						// ランク：100
		/// <summary>
		/// Rows start null. All 100 must be allocated before they are indexed.
		/// </summary>
		public sbyte[][] emy_pos_work_tbl = new sbyte[100][];									// ランク：100

		//## 敵配置テーブル書き換え用テーブル ------}
	
		//## 敵配置登録保存用テーブル ------{
		public sbyte[] emy_active = new sbyte[30];				// ランク：30
		/// <summary>
		/// emy_active through emy_chr_bk_alpha all have 30 entries, so one slot index fits all of
		/// them. emy_chr_bk_alpha is a float table, and its unset entries hold 0f.
		/// </summary>
		public int[] emy_pos_x = new int[30];				// ランク：30
		public int[] emy_pos_y = new int[30];				// ランク：30
		public sbyte[] emy_pos_muki = new sbyte[30];				// ランク：30
		public short[] emy_group_no = new short[30];					// ランク：30
		public short[] emy_scr_stop = new short[30];					// ランク：30
		public int[] emy_repop_time = new int[30];					// ランク：30
		//## 敵配置登録保存用テーブル ------}
	
		//## バトル送り返し用保存テーブル ------{

		public int[] emy_btl_group = new int[30];						// ランク：30
		public int[] emy_btl_group_idx = new int[30];					// ランク：30
		public short[,] emy_btl_no_tbl = new short[30, 4];						// ランク：[30][4]
		public short[] emy_btl_bonus_flg = new short[30];						// ランク：30
		public short[] emy_btl_search_lv = new short[30];						// ランク：30
		public int[] emy_btl_time = new int[30];						// ランク：30
		public sbyte[] emy_ani_cnt = new sbyte[30];							// ランク：30
		/// <summary>
		/// Each placement slot holds 4 × 2 values, 240 shorts in all. The first index runs from 0
		/// to 29, like every other 30-entry emy_ table in this group.
		/// </summary>
		public short[,,] emy_btl_drop_item = new short[30, 4, 2];				// ランク：[30][4][2]
		//## バトル送り返し用保存テーブル ------}
	
		//## 任意設定高度化用保存テーブル ------{
	
		public short[] emy_chr_img = new short[30];					// ランク：30
		public short[] emy_chr_zoom = new short[30];					// ランク：30
		public short[] emy_chr_addh = new short[30];					// ランク：30
		
		//## 任意設定高度化用保存テーブル ------}
	
		//## 登録エネミーの任意レベル調整保存用 ------{
	
		public short[] emy_pos_lv = new short[30];					// ランク：30

		//## 登録エネミーの任意レベル調整保存用 ------}
	
		//## イベントエネミー出現エリア設定用保存テーブル ------{
	
		public short[,] emy_pos_set_area = new short[30, 4];					// ランク[30][4]
	
		//## イベントエネミー出現エリア設定用保存テーブル ------}
	
		//## 設定エネミーグラフィックアルファ値変更用テーブル ------{
	
		public float[] emy_chr_bk_alpha = new float[30];
	
		//## 設定エネミーグラフィックアルファ値変更用テーブル ------}
	
		//## 戦闘思考ロジック追加 ------{
	
		// [キャラ][0 = メイン思考 / 1 = サブ思考][+0 = 番号 / +1..3 = その他補足条件]
		public sbyte[,] emy_chk_think_command = new sbyte[4,2];					// ランク：[4][2]
		public int[,,] emy_chk_think_target = new int[4, 2, 4];				// ランク：[4][2][4]
		public sbyte[,] emy_chk_think_skill_target = new sbyte[4,2];				// ランク：[4][2]
		public short[,] emy_chk_think_skill = new short[4,2];         // ランク：[4][2]
		public sbyte[] emy_chk_think_idx = new sbyte[4];						// ランク：4
		/// <summary>
		/// Four long values for each of the four enemies. This is the same count as the four state
		/// words srnd_x, srnd_y, srnd_z and srnd_w.
		/// </summary>
		public long[,] emy_chk_think_srnd = new long[4,4];						// ランク：[4][4]//元[]27*8バイト
	
		//## 戦闘思考ロジック追加 ------}
	
		//## バトル処理用敵判定処理用テーブル ------{
	
		public sbyte[] emy_chk_think_flg = new sbyte[4];						// ランク：4
	
		//## バトル処理用敵判定処理用テーブル ------}
	
		//## チャージ中扱いにする処理用テーブル ------{
	
		public sbyte[] btl_chr_charged_flg = new sbyte[4];						// ランク：4
	
		//## チャージ中扱いにする処理用テーブル ------}
	
		//## 消費MP減少装備フラグ条件πチャージ時使用不能処理 ------{
	
		public sbyte[] pre_action_chk_tbl = new sbyte[4];						// ランク：4
		
		//## 消費MP減少装備フラグ条件πチャージ時使用不能処理 ------}
	
		//## 一時キー記憶テーブル ------{
	
		public int[] bk_btl_act_que_time_cnt = new int[12];						//ランク：12
	
		/// <summary>
		/// Same length of 12 as btl_act_que_tbl and btl_act_que_tbl_back, so a backup copy covers
		/// every queue slot.
		/// </summary>
		public short[] bk_btl_act_que_tbl = new short[12];						//ランク：12

		//## 一時キー記憶テーブル ------}
	
		//## 大砲求葉制ゾク力リストアップ処理用テーブル------{
	
		public short[] taihou_zoku_lv_tbl = new short[5];					// ランク：5
		
		//## 大砲求葉制ゾク力リストアップ処理用テーブル------}
	
		//## 戦闘全滅スキップ演出用テーブル ------{
	
		public short[] zenmetu_bonus_item = new short[4];						// ランク：4
	
		//## 戦闘全滅スキップ演出用テーブル ------}
	
		//## リザルト描画専用エフェクト用テーブル ------{

		public GameObject[] limit_efe_obj_id = new GameObject[8];					// ランク：8
	
		//## リザルト描画専用エフェクト用テーブル ------}
	
		//## マップ切り替えリスト ------{
		public short[] map_list = new short[39];						// ランク：39
		
		//## マップ切り替えリスト ------}
	
		//未使用サーチU ------{
	
		public sbyte[] ticket_hensuD2 = new sbyte[20];						// ランク：20
		
		//未使用サーチU ------}
	
		//## 戦闘結束力システム ------{
	
		public short[] gousei_sozai = new short[3];						// ランク：3
		/// <summary>
		/// Rectangular: 4 × 2 = 8 shorts exist from the start.
		/// </summary>
		public short[,] gousei_wep_op = new short[4, 2];						// ランク：[4][2]
		public short[] gousei_atama_tbl = new short[10];
	
		//## 戦闘結束力システム ------}

		//## 戦闘補填素材ぜんで消すので消費が…っ ------{

		public short[] btl_mst_hokaku_per = new short[4];              // ランク：4
		public short[] btl_mst_hokaku_tbl = new short[4];              // ランク：4
		public short[] btl_emy_hokaku_idx_tbl = new short[4];          // ランク：4
		public sbyte[] btl_emy_hokaku_per_hosei = new sbyte[4];          // ランク：4
		public sbyte[] btl_emy_hokaku_per_hosei2 = new sbyte[4];          // ランク：4
		public sbyte[] btl_emy_hokaku_gage_hosei = new sbyte[4];          // ランク：4

		//## 戦闘補填素材ぜんで消すので消費が…っ ------}

		//## ステータスエネミー図鑑再現システム ------{
	
		public short[] zukan_monster_group_tbl = new short[1];                         // ランク：1
		public int[] zukan_monster_dat_tbl = new int[22];                              // ランク：22
		/// <summary>
		/// Under the [4][3] layout in the comment, taken in row-major order, entry (r, c) sits at r
		/// × 3 + c. For example, (2, 1) is index 7 and (3, 2) is the last index, 11.
		/// </summary>
		public int[] btl_chr_stat_chk = new int[12];						// ランク：12  配列構成 ( [4][3] : ステータスごとの上下矢印 )
		public sbyte[] btl_ply_zoku = new sbyte[4];											// ランク：4
		
		//## ステータスエネミー図鑑再現システム ------}
	
		//## デズニゃーランドレシピ表示機能 ------{
	
		public short[,] recipe_disp_data = new short[50, 4];					// ランク：[50][4]
	
		//## デズニゃーランドレシピ表示機能 ------}
		
		//## ミッションストッパー機能のストッパー格納配列 ------{
	
		public int[] btl_mission_jyoken_tbl = new int[3];
	
		//## ミッションストッパー機能のストッパー格納配列 ------}
	
		//## ミッションストッパー機能の判定用配列 ------{
	
		public int[] btl_chk_data = new int[10];
	
		//## ミッションストッパー機能の判定用配列 ------}
	
		//## クリティカルパーセント表示用いろいろ ------{
	
		public short[] cri_per_num = new short[12];						// ランク：12
		public short[] rerays_efe = new short[12];						// ランク：12
		public short[] rerays_power = new short[12];						// ランク：12
	
		//## クリティカルパーセント表示用いろいろ ------}
	
		//## 一部スキル二回攻撃防止のための補助データ ------{
	
		public int[] btl_one_skill_flg = new int[12];						// ランク：12
	
		//## 一部スキル二回攻撃防止のための補助データ ------}
	
		//## バトル開始敵大砲レベル延長用データ ------{
	
		public short[] btl_emy_toppa_lv = new short[4];
	
		//## バトル開始敵大砲レベル延長用データ ------}
	
		//## 回し替え ------{
	
		// 原作処理ではペタ書き
		public short[] bg_act_koma = new short[30];						// ランク：30
	
		// 大砲時の処理用CPFLAG判断 > 純粋な大砲時・大砲時以外 判断の2種が可能
		public short[] ply_zoku_chg_flg = new short[4];					// ランク：4
		//## 回し替え ------}
	
		//## エリアカメラリクエストキュー ------{

		public int[] btl_cam_type_req_wait = new int[10];				// ランク：10
		public int[] btl_cam_type_req = new int[10];						// ランク：10
		/// <summary>
		/// Unset entries are zero vectors. There are ten, the same as btl_cam_type_req_wait and
		/// btl_cam_type_req.
		/// </summary>
		public Vector3[] btl_cam_type_req_vec = new Vector3[10];				// ランク：10
		
		//## エリアカメラリクエストキュー ------}
	
		//## キー並べ替え ------{
	
		public short[] btl_fusion_list = new short[6];
		public bool[] btl_fusion_repeat_flg = new bool[4];
	
		//## キー並べ替え ------}
	
		//## 戦闘キャラオブジェクト ------{
	
		public GameObject[] btl_chr_body = new GameObject[15];			// ランク：15
		
		//## 戦闘キャラオブジェクト ------}
		
		//## マップ情報バッファ拡張数チェック template追加項目 ------{
		
		public int[][] map_data = new int[256][];												// ランク：256
		/// <summary>
		/// As with map_emy_data, only row references are created here, and rows start null.
		/// map_data, map_data_put, map_atr_cnt and map_dat_height all have 256 rows.
		/// </summary>
		public int[][] map_data_put = new int[256][];												// ランク：256
		public sbyte[][] map_atr_cnt = new sbyte[256][];												// ランク：256
		public sbyte[][] map_dat_height = new sbyte[256][];
		
		//## マップ情報バッファ拡張数チェック ------}
	
		public short[][] ply_pos_buf = new short[12][];											// ランク：12
		/// <summary>
		/// ply_pos_buf and bk_ply_pos_buf each have twelve null rows. A row copied by reference
		/// rather than element by element would make the two tables share one array.
		/// </summary>
		public short[][] bk_ply_pos_buf = new short[12][];										// ランク：12

		//## 乱数変数 ここから-------				
		public short[] ply_sub_jmp_pos = new short[6];							// ランク：6
		
		//## 戦闘ワーク ここから----
		public int[] gchr_spd_x = new int[200];						// ランク：200
		public int[] gchr_spd_y = new int[200];						// ランク：200
		
		public sbyte[] gchr_bur_chr = new sbyte[200];						// ランク：200
		public sbyte[] gchr_talk_flg = new sbyte[200];					// ランク：200
		public sbyte[] gchr_spc = new sbyte[200];							// ランク：200
		public sbyte[] gchr_alpha = new sbyte[200];						// ランク：200
		
		public short[] gchr_think_val = new short[200];				// ランク：200
		public sbyte[] gchr_think_dat = new sbyte[200];						// ランク：200
		
		public sbyte[] gchr_dam_cnt = new sbyte[200];						// ランク：200
		public sbyte[] gchr_mtk_cnt = new sbyte[200];						// ランク：200
		public sbyte[] gchr_atk_cnt = new sbyte[200];						// ランク：200
		public sbyte[] gchr_out_cnt = new sbyte[200];						// ランク：200
		
		public sbyte[] gchr_dam_sub = new sbyte[200];						// ランク：200
		public sbyte[] gchr_weight = new sbyte[200];						// ランク：200
		public sbyte[] gchr_dam_atb = new sbyte[200];						// ランク：200
		
		public sbyte[] mst_nxt_stp = new sbyte[200];						// ランク：200
		public sbyte[] mst_mov_typ = new sbyte[200];						// ランク：200
		
		public sbyte[] mst_mov_tim = new sbyte[200];						// ランク：200
		public sbyte[] gchr_rot_cnt = new sbyte[200];						// ランク：200

		/// <summary>
		/// 200 null rows, one for each gchr_ index, allocated before use.
		/// </summary>
		public sbyte[][] gchr_height = new sbyte[200][];											// ランク：200
	
		//## 戦闘ワーク ここまで----
		
		//## 乱数変数 ここまで-------
	
		//## スクリプト記述変数 ------{
	
		//## プレイヤー代理操作機能 ------{
	
		public int[] ply_fmov_x = new int[2];							// ランク：2
		public int[] ply_fmov_y = new int[2];							// ランク：2
		public int[] ply_fmov_spd = new int[2];						// ランク：2
		public int[] ply_fmov_spd_x = new int[2];						// ランク：2
		public int[] ply_fmov_spd_y = new int[2];						// ランク：2

		public sbyte[] ply_fmov_muki = new sbyte[2];					// ランク：2
		public long[] suberi_key = new long[2];						// ランク：2
		public long[] chr_ptn_lock = new long[2];						// ランク：2
		public short[] chr_ptn_lock_wait = new short[2];				// ランク：2

		public short[] ply_spd_chg = new short[2];						// ランク：2
		public short[] ply_dam = new short[2];							// ランク：2
		//## プレイヤー代理操作機能 ------}
		//## 戦闘ハブ用ワーク　ここから ----
		
		//## ダンジョン用 ------{
	
		public int[] v2_scr_now_x = new int[2];						// ランク：2
		public int[] v2_scr_now_y = new int[2];						// ランク：2
		public int[] v2_add_scr_x = new int[2];						// ランク：2
		public int[] v2_add_scr_y = new int[2];						// ランク：2
		public int[] v2_old_scr_x = new int[2];						// ランク：2
		public int[] v2_old_scr_y = new int[2];						// ランク：2
		
		//## ダンジョン用 ------}

		//## 戦闘ハブ用ワーク　ここまで ----
		
	
		//## スクリプト記述変数 ------}
	
		//## ウィンドウ描画Ｘ・Ｙ設定 ------{
	
		public int[] worp_x_ofs = new int[120];							// ランク：120
	
		public int[] worp_y_ofs = new int[120];							// ランク：120
		
		//## ウィンドウ描画Ｘ・Ｙ設定 ------}
	
		//## モーション関連描画抑止用ワーク ------{
	
		public short[] gchr_up_disp_img = new short[8];			// ランク：8
		public short[] gchr_up_disp_pat = new short[8];			// ランク：8
		public short[] gchr_up_disp_x = new short[8];				// ランク：8
		public short[] gchr_up_disp_y = new short[8];				// ランク：8
		public short[] gchr_up_disp_pri = new short[8];			// ランク：8
		public short[] gchr_up_disp_alp = new short[8];			// ランク：8
		public short[] gchr_up_disp_zom = new short[8];			// ランク：8

		//## モーション関連描画抑止用ワーク ------}
	
		//## マップイベントボム追加移動格納配列 ------{
	
		public short[] bom_act_mov_pos = new short[2];					// ランク：2
		public short[] bom_act_mov_sub = new short[2];					// ランク：2
		public short[] throw_chk_pos = new short[2];					// ランク：2

		//## マップイベントボム追加移動格納配列  ------}
		//## スピード演出描画ワーク ------{

		public short[] ply_efe_zan_x = new short[2];						// ランク：2
		public short[] ply_efe_zan_y = new short[2];						// ランク：2
		public sbyte[] ply_efe_zan_vec = new sbyte[2];						// ランク：2

		//## スピード演出描画ワーク  ------}
		//## キャラ個別回復描画用素材テーブル ------{

		public short[] ply_rec_hp = new short[2];						// ランク：2
		public short[] ply_rec_mp = new short[2];						// ランク：2
		public short[] ply_rec_hpDec = new short[2];					// ランク：2
		public short[] ply_rec_mpDec = new short[2];					// ランク：2
		public sbyte[] ply_rec_hpCnt = new sbyte[2];						// ランク：2
		public sbyte[] ply_rec_mpCnt = new sbyte[2];						// ランク：2
		public sbyte[] ply_fsh_hpCnt = new sbyte[2];						// ランク：2
		public sbyte[] ply_fsh_mpCnt = new sbyte[2];						// ランク：2

		//## キャラ個別回復描画用素材テーブル  ------}
		//## 落とし穴作動判断装置 ------{

		public short[] chr_eve_pos_fall_x = new short[2];							// ランク：2
		public short[] chr_eve_pos_fall_y = new short[2];							// ランク：2

		//## 落とし穴作動判断装置  ------}
		//## ブレーキ足移動情報保存用 ------{

		public short[] ply_act_mov_pos = new short[6];								// ランク：6
		public short[] ply_act_mov_sub = new short[6];								// ランク：6

		//## ブレーキ足移動情報保存用  ------}
		//## キーボート早押し対応//------{

		public int[] oldMapX = new int[2];									// ランク：2
		public int[] oldMapY = new int[2];									// ランク：2
		//## キーボート早押し対応 ------}
		//## マップ設置型思考オブジェクト拡張 ------{

		public sbyte[] mst_eve_thk = new sbyte[20];							// ランク：20
		public int[] mst_eve_num = new int[20];						// ランク：20
		public int[] mst_eve_pat = new int[20];						// ランク：20
		
		//## マップ設置型思考オブジェクト拡張 ------}
		//## クラッシュブロック追加対応 ------{

		public sbyte[] brk_hit_atr = new sbyte[10];							// ランク：10
		public sbyte[] brk_hit_cnt = new sbyte[10];							// ランク：10
		public short[] brk_chr_x = new short[10];						// ランク：10
		public short[] brk_chr_y = new short[10];						// ランク：10
		//## クラッシュブロック追加対応 ------}
		//## スロードラッグ描画仕様調整//------{

		public sbyte[] ply_slw_efe_cnt = new sbyte[2];						// ランク：2
		public int[] ply_slw_cnt = new int[2];							// ランク：2

		//## スロードラッグ描画仕様調整 ------}
		
		//## 位置加工 ------{

		public short[] ply_rep_pos_flg = new short[2];					// ランク：2

		//## 位置加工 ------}
		
		//## ビタ岩連打抑制対応 ------{

		public sbyte[] sikake_num = new sbyte[2];												// ランク：2
		public short[] sikake_chk_y = new short[2];						// ランク：2

		//## ビタ岩連打抑制対応 ------}
		
		//## リフトキャラ番号追加対応 ------{

		public sbyte[][] hako_nose_chr = new sbyte[2][];											// ランク2 * 2

		//## リフトキャラ番号追加対応 ------}

		//## アイテム芽生え演出調整箇所 ------{

		public sbyte[] itemDspTch = new sbyte[8];					// ランク：端数切り上げ((okPlyNum + 1) / 2 )
		/// <summary>
		/// All itemDsp tables have eight entries, indexed 0 to 7.
		/// </summary>
		public short[] itemDspCnt = new short[8];					// ランク：端数切り上げ((okPlyNum + 1) / 2 )
		public short[] itemDspEfe = new short[8];					// ランク：端数切り上げ((okPlyNum + 1) / 2 )
		public short[] itemDspIdx = new short[8];					// ランク：端数切り上げ((okPlyNum + 1) / 2 )
		
		public int[] itemDspPosX = new int[8];						// ランク：端数切り上げ((okPlyNum + 1) / 2 )
		public int[] itemDspPosY = new int[8];						// ランク：端数切り上げ((okPlyNum + 1) / 2 )
		public int[] itemDspBseX = new int[8];						// ランク：端数切り上げ((okPlyNum + 1) / 2 )
		public int[] itemDspBseY = new int[8];						// ランク：端数切り上げ((okPlyNum + 1) / 2 )
		
		public short[] itemDspSpdX = new short[8];					// ランク：端数切り上げ((okPlyNum + 1) / 2 )
		public short[] itemDspSpdY = new short[8];					// ランク：端数切り上げ((okPlyNum + 1) / 2 )

		//## アイテム芽生え演出調整箇所 ------}
		
		//## シルバーヴォルテールギミック用拡張環境 ------{
		
		public short[] atrWlk = new short[1500];					// ランク：1000 + 500
		/// <summary>
		/// atrWlk, atrWlkCnt and chgWlk share the length 1500 (1000 + 500).
		/// </summary>
		public short[] atrWlkCnt = new short[1500];					// ランク：1000 + 500
		public short[] chgWlk = new short[1500];					// ランク：1000 + 500
		
		//## シルバーヴォルテールギミック用拡張環境 ------}
		//## 落下描画用ワーク ------{

		public int[] draw_chr_line_fall = new int[2];						// ランク：2
		public int[] draw_chr_zoom_fall = new int[2];						// ランク：2
		public int[] draw_chr_zoom_idx_fall = new int[2];					// ランク：2

		public int[] draw_fall_line_fall = new int[2];						// ランク：2

		//## 落下描画用ワーク ------}

		//## マップタマ列描画箇所//------{

		public int[] tama_sch = new int[1];										// ランク：1
		public int[] tama_ofs_chr = new int[1];										// ランク：1
		public int[] tama_flg = new int[1];							// ランク：1
		/// <summary>
		/// Length 1, so index 0 is the only valid index in every tama_ table.
		/// </summary>
		public int[] tama_x = new int[1];								// ランク：1
		public int[] tama_y = new int[1];								// ランク：1
		public int[] tama_spd = new int[1];							// ランク：1
		public int[] tama_spd_x = new int[1];							// ランク：1
		public int[] tama_spd_y = new int[1];							// ランク：1
		public int[] tama_spd_add = new int[1];						// ランク：1
		public int[] tama_han = new int[1];							// ランク：1
		public int[] tama_han_add = new int[1];						// ランク：1
		public int[] tama_zan_x = new int[1];							// ランク：1
		public int[] tama_zan_y = new int[1];							// ランク：1
		public int[] tama_zan2_x = new int[1];							// ランク：1
		public int[] tama_zan2_y = new int[1];							// ランク：1
		public int[] tama_bef_zan_x = new int[1];						// ランク：1
		public int[] tama_bef_zan_y = new int[1];						// ランク：1
		public int[] tama_bef_zan2_x = new int[1];						// ランク：1
		public int[] tama_bef_zan2_y = new int[1];						// ランク：1
		
		
		public short[] tama_zof_x = new short[1];						// ランク：1
		public short[] tama_zof_y = new short[1];						// ランク：1
		public short[] tama_size_x = new short[1];						// ランク：1
		public short[] tama_size_y = new short[1];						// ランク：1
		public short[] tama_str = new short[1];						// ランク：1
		public short[] tama_tim = new short[1];						// ランク：1
		public short[] tama_deg = new short[1];						// ランク：1
		public short[] tama_deg_add = new short[1];					// ランク：1
		public short[] tama_near_search_deg = new short[1];			// ランク：1
		public short[] tama_img = new short[1];						// ランク：1
		public short[] tama_img_pat = new short[1];					// ランク：1
		public short[] tama_img_pat_base = new short[1];				// ランク：1
		public short[] tama_zan_pat = new short[1];					// ランク：1
		public short[] tama_zan_pat2 = new short[1];					// ランク：1
		public short[] tama_next_spd = new short[1];					// ランク：1
		public short[] tama_next_deg = new short[1];					// ランク：1
		public short[] tama_wait = new short[1];						// ランク：1
		public short[] tama_life_cnt = new short[1];					// ランク：1
		public short[] tama_make_chr = new short[1];					// ランク：1
		public short[] tama_alpha = new short[1];						// ランク：1
		public short[] tama_zoom = new short[1];						// ランク：1
		public short[] tama_search_wait = new short[1];				// ランク：1
		public short[] tama_search_dis = new short[1];				// ランク：1
		public short[] tama_think_wait = new short[1];				// ランク：1
		public short[] tama_data = new short[1];						// ランク：1
		
		public sbyte[] tama_map_not_hit_cnt = new sbyte[1];			// ランク：1
		public sbyte[] tama_cnt = new sbyte[1];						// ランク：1
		public sbyte[] tama_near_search_cnt = new sbyte[1];			// ランク：1
		public sbyte[] tama_lv = new sbyte[1];						// ランク：1
		public sbyte[] tama_efe = new sbyte[1];						// ランク：1
		public sbyte[] tama_blink = new sbyte[1];						// ランク：1
		public sbyte[] tama_height = new sbyte[1];					// ランク：1
		public sbyte[] tama_ani_cnt = new sbyte[1];					// ランク：1
		public sbyte[] tama_next = new sbyte[1];						// ランク：1
		public sbyte[] tama_next_cnt = new sbyte[1];					// ランク：1
		public sbyte[] tama_next_fre = new sbyte[1];					// ランク：1

		//## マップタマ列描画箇所//------}

		public GameLib() {
		}

	}
}
