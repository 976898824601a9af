/*
 * Keeps the party's weapons inside the shared script-variable array app.scr_hensu. It holds each
 * character's equipped item and weapon-work number, and a held list of up to 150 packed shorts:
 * item minus 100 in the low byte, the 1-based work number in the high byte, and -1 for an empty
 * place. It also holds eight-short weapon works whose option types and levels get_wep_param reads
 * as params 10-13 and 2-5. add_have_wep_item builds a work and writes the entry at the list top,
 * while the delete methods free works and close gaps so the first -1 can end the list scans. The
 * slot checks compare those params with wep_option_lv_max, the menu builders use them to fill
 * shop_item_list or have_item_list, and wep_sort_list then groups the held entries by item.
 * wep_option_draw renders the four slots for several screens, and the last methods turn an attack
 * value into the experience needed for the next rank.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Application = UnityEngine.Application;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

//==========================================================================================
// 武器フィールド処理
//==========================================================================================
public partial class gameSystem
{
	/// <summary>
	/// Labels for slot positions 0-3; wep_option_draw mode 2 picks one by slot index, so the array
	/// must keep four entries.
	/// </summary>
	string[] wepSlotStr = {"１", "２", "３", "４"};

	/// <summary>
	/// One row per option type, indexed by type minus 1 because type 0 means no option. Column 0 is
	/// the pattern number returned by getPtnNum_para_icon_tbl, and column 1 is the percent scale
	/// that getPtnScale_para_icon_tbl scales further. Its 38 rows line up with the 38 entries of
	/// wep_option_lv_max_tbl. Example: type 1 reads row 0 and gives pattern 2 drawn at 65 when the
	/// caller passes 100.
	/// </summary>
	int[][] para_icon_tbl = {
		new int[]{ 2, 65 },			// 最大筋力
		new int[]{ 2, 50 },			// 最大生命力
		new int[]{ 2, 60 },			// 最大敏捷力
		new int[]{ 2, 68 },			// 最大知力
		new int[]{ 2, 70 },			// 最大運勢
		new int[]{ 2, 74 },			// 攻撃物理
		new int[]{ 2, 76 },			// 攻撃魔力
		new int[]{ 2, 72 },			// クリティカル物理
		new int[]{ 2, 78 },			// クリティカル魔力
		new int[]{ 2, 44 },			// ＨＰ物理回復
		new int[]{ 2, 48 },			// ＳＰ魔力回復
		new int[]{ 2, 38 },			// 反撃物理確率
		new int[]{ 2, 34 },			// 物理避け
		new int[]{ 2, 36 },			// 魔力避け
		new int[]{ 3, 52 },			// ・精霊魔法
		new int[]{ 2, 84 },			// １行動２回動作
		new int[]{ 2, 66 },			// 状態割合回復
		new int[]{ 2, 106 },		// 状態回復
		new int[]{ 2, 108 },		// 状態回復障壁
		new int[]{ 2, 90 },			// 限界突破
		new int[]{ 2, 88 },			// 全員攻撃
		new int[]{ 2, 92 },			// 即死
		new int[]{ 2, 42 },			// 吸収
		new int[]{ 2, 96 },			// 逃走撃破
		new int[]{ 2, 104 },		// 行動終了
		new int[]{ 2, 101 },		// 硬化
		new int[]{ 2, 32 },			// 回復魔法強化
		new int[]{ 33, 163 },		// 魔力障壁
		new int[]{ 3, 324 },		// ダメージカット
		new int[]{ 3, 323 },		// HP障壁
		new int[]{ 2, 94 },			// 物理障壁
		new int[]{ 4, 329 },		// 盾突進
		new int[]{ 3, 56 },			// 杖、魔晶、フルート
		new int[]{ 3, 54 },			// 鍵
		new int[]{ 3, 58 },			// 解析器
		new int[]{ 4, 155 },		// ライブ楽器
		new int[]{ 3, 326 },		// ライブ訓練
		new int[]{ 3, 332 }			// 力の気配
	};

	/// <summary>
	/// Rank labels for option types KEY_DIR_13 to KEY_DIR_15. wep_option_draw maps a level of 0-25
	/// to index 0, 26-50 to index 1 and anything above 50 to index 2, so level 40 shows the middle
	/// label.
	/// </summary>
	string[] skill_lank = new string[]{"弱", "中", "強"};

	/// <summary>
	/// Rows for the custom screen, chosen in wep_option_draw mode 5 by
	/// app.shop_item_list[app.menu_csr], so menu values must be valid row numbers. Column 0 is read
	/// as an option type (its icon and maximum level). Column 1 is the level shown when that type
	/// is one of KEY_DIR_13 to KEY_DIR_15. The other columns are not read in this code.
	/// </summary>
	int[,] custom_data_tbl = {
		{1,1,240,1,901},
		{1,1,320,2,901},
		{1,2,480,4,901},
		{1,3,240,1,901},
		{1,3,320,2,901},
		{1,3,480,4,901},
		{1,4,80,1,901},
		{1,4,120,2,901},
		{1,4,180,4,901},
		{2,3,48,2,902},
		{2,3,80,4,902},
		{2,8,80,2,902},
		{2,8,140,4,902},
		{3,17,40,2,902},
		{3,17,80,4,902},
		{3,25,40,2,902},
		{3,25,80,4,902},
		{4,34,50,1,903},
		{4,34,100,2,903},
		{4,34,200,4,903},
		{4,35,50,1,903},
		{4,35,100,2,903},
		{4,35,200,4,903},
		{5,44,280,0,902},
		{5,44,400,0,903},
		{5,44,560,0,904},
		{5,46,1,0,905}
	};

	// 武器マスタ
	// 0=種別、1=値、2=モード(0特殊、1武器、2シールド、4帽子＋装飾品)、3=対応キャラ(2進化)
	/// <summary>
	///  アイテム、武器、防具の各情報テーブル
	/// </summary>
	int [][] item_dat_tbl = new int[][]{
		// item 0 heals (item_effect_no_tbl) and is used from the field menu (bit 16)
		new int[]{16,  1,  1,32062},	// 	100	鉄の剣
		new int[]{0,  22,  1,63},		// 	101	正義の剣改
		new int[]{0,  27,  1,63},		// 	102	逆賊の剣改
		new int[]{0,  37,  1,63},		// 	103	黒の剣改
		new int[]{0,  42,  1,1},		// 	104	擬人化処理に使うので専用武器が無い時は触らない事
		new int[]{0,  51,  1,63},		// 	105	破壊の剣改
		new int[]{0,  84,  1,63},		// 	106	再生の剣改
		new int[]{0,  88,  1,63},		// 	107	提督の剣
		new int[]{0,  90,  1,6},		// 	108	快刀乱麻
		new int[]{0, 100,  1,63},		// 	109	光の剣Ⅲ
		new int[]{0, 101,  1,63},		// 	110	聖鍵
		new int[]{0, 102,  1,63},		// 	111	穢れの剣Ⅲ
		new int[]{0, 103,  1,63},		// 	112	影の剣Ⅲ
		new int[]{0, 106,  1,63},		// 	113	破滅の剣改
		new int[]{0, 140,  1,63},		// 	114	時の剣Ⅲ
		new int[]{0, 154,  1,32},		// 	115	英雄の羽
		new int[]{0, 174,  1,63},    	// 	116	雷の君撃ち剣
		new int[]{0, 183,  1,63},    	// 	117	水の君撃ち剣
		new int[]{0, 195,  1,32},    	// 	118	七曜の天扇
		new int[]{0, 228,  1,63},    	// 	119	機鉄のソードバスター
		new int[]{0, 238,  1,63},		// 	120	七刀
		new int[]{0, 242,  1,63},		// 	121	破滅を招く魔剣
		new int[]{0, 253,  1,63},		// 	122	神無鉄
		new int[]{0, 261,  1,1},		// 	123	フェアリテイル
		new int[]{0, 265,  1,32},		// 	124	神撃の会、会員証
		new int[]{0, 276,  1,63},		// 	125	アルファブレード
		new int[]{0, 282,  1,32},		// 	126	真・七曜の天扇
		new int[]{0, 283,  1,32},		// 	127	真・フェアリテイル
		new int[]{0, 295,  1,63},		// 	128	真・破滅を招く魔剣
		new int[]{0, 300,  1,63},		// 	129	一思い
		new int[]{0, 318,  1,63},		// 	130	スターダスト・ピリオド
		new int[]{0, 328,  1,63},		// 	131	電撃の槍
		new int[]{0, 335,  1,63},		//	132
		new int[]{0,  73,  2,63},    	// 	200	反魔晶片改
		new int[]{0,  74,  2,63},    	// 	201	物魔晶片改
		new int[]{0, 142,  2,63},    	// 	202	転生反魔晶片
		new int[]{0, 143,  2,63},    	// 	203	転生反魔晶片
		new int[]{0, 265,  2,32},    	// 	204	火鉢
		new int[]{0,  13,  4,63},    	// 	205	教星の帽子
		new int[]{0,  85,  4,63},    	// 	206	再生の帽子改
		new int[]{0,  93,  4,63},    	// 	207	王冠
		new int[]{0, 151,  4,63},    	// 	208	戦士の鉢巻
		new int[]{0, 152,  4,63},    	// 	209	放浪の鉢巻
		new int[]{0, 160,  4,63},    	// 	210	賢者の帽子
		new int[]{0, 170,  4,32},    	// 	211	道化の頭巾
		new int[]{0, 171,  4,32},    	// 	212	天匣の迷い
		new int[]{0, 212,  4,32},    	// 	213	闇天の帷
		new int[]{0, 239,  4,63},		//	214	運命を見守る七劫
		new int[]{0, 154,  4,32},    	// 	215	英雄の羽
		new int[]{0, 279,  4,32},    	// 	216	真・天匣の迷い
		new int[]{0, 318,  4,63},		//	217	怨炎の指輪
		new int[]{0,  84,  4,63},    	// 	218	再生の帽子改
		new int[]{0, 172,  4,63},    	// 	219	魔女装束
		new int[]{0, 177,  4,63},    	// 	220	魔法使いの帽子
		new int[]{0, 180,  4,32},    	// 	221	生命の草冠
		new int[]{0, 186,  4,63},    	// 	222	響彩の組紐
		new int[]{0, 187,  4,32},    	// 	223	花嫁のベール
		new int[]{0, 188,  4,32},    	// 	224	水の羽衣
		new int[]{0, 193,  4,32},    	// 	225	氷結の冠
		new int[]{0, 194,  4,63},    	// 	226	旋風の輪
		new int[]{0, 195,  4,32},    	// 	227	七曜の天冠
		new int[]{0, 203,  4,32},    	// 	228	時の旋羽
		new int[]{0, 210,  4,32},    	// 	229	生命
		new int[]{0, 226,  4,32},    	// 	230	花酔冠
		new int[]{0, 262,  4,63},    	// 	231	スーツ
		new int[]{0, 263,  4,32},    	// 	232	栄光の羽
		new int[]{0, 265,  4,32},    	// 	233	会員証
		new int[]{0, 276,  4,32},    	// 	234	アルファハット
		new int[]{0, 277,  4,32},    	// 	235	空王ベール
		new int[]{0, 278,  4,32},    	// 	236	黄猫のヘアバンド
		new int[]{0, 282,  4,32},    	// 	237	真・七曜の天扇
		new int[]{0, 283,  4,32},    	// 	238	真・フェアリテイル
		new int[]{0, 284,  4,32},    	// 	239	真・閃流の鉢巻
		new int[]{0, 285,  4,32},    	// 	240	真・炎魔の紋章
		new int[]{0, 286,  4,32},    	// 	241	真・時の旋羽
		new int[]{0, 287,  4,32},    	// 	242	真・火炎神の帽子
		new int[]{0, 288,  4,32},    	// 	243	真・流雲の鉢巻
		new int[]{0, 289,  4,32},    	// 	244	真・怨霊の帽子
		new int[]{0, 290,  4,32},    	// 	245	真・冰炎神の帽子
		new int[]{0, 291,  4,32},    	// 	246	真・飛行石の帽子
		new int[]{0, 292,  4,32},    	// 	247	真・浮遊石の帽子
		new int[]{0, 293,  4,32},    	// 	248	真・剛炎神の帽子
		new int[]{0, 294,  4,32},    	// 	249	真・生命
		new int[]{0, 296,  4,32},    	// 	250	真・堕天記
		new int[]{0, 297,  4,32},    	// 	251	真・氷血花の心
		new int[]{0, 298,  4,32},    	// 	252	真・石花の常穹
		new int[]{0, 299,  4,32},    	// 	253	真・暗王火炎神の冠
		new int[]{0, 304,  4,32},    	// 	254	真・水結の純心品
		new int[]{0, 308,  4,32},    	// 	255	絶・新世の砲流
		new int[]{0, 310,  4,32},    	// 	256	絶・天雅神の顎
		new int[]{0, 312,  4,32},    	// 	257	本・勇者のはちまき
		new int[]{0, 314,  4,32},    	// 	258	絶・火炎神の帽子
		new int[]{0, 315,  4,32},    	// 	259	絶・流雲の鉢巻
		new int[]{0, 316,  4,32},    	// 	260	絶・怨霊の帽子
		new int[]{0, 317,  4,32},    	// 	261	絶・氷炎神の帽子
		new int[]{0, 320,  4,32},    	// 	262	絶・石花の常穹
		new int[]{0, 321,  4,32},    	// 	263	絶・暗王火炎神の冠
		new int[]{0, 322,  4,32},    	// 	264	絶・水結の純心
		new int[]{0, 329,  4,63},		//	265	矛盾
		new int[]{0, 330,  4,32},		//	266	絶・閃流の鉢巻
		// item 100, the members' first weapon (ini_ply_data), is a weapon of characters 0-5
		new int[]{1, 331,  4,63},		//	267	絶・炎魔の紋章
		new int[]{0, 336,  4,32},		//	268	落日の月冠
		new int[]{0,  13, 16,63},    	// 	300	教星の帽子
		new int[]{0,  85, 16,63},    	// 	301	再生の帽子改
		new int[]{0,  93, 16,63},    	// 	302	王冠
		new int[]{0, 151, 16,63},    	// 	303	戦士の鉢巻
		new int[]{0, 152, 16,63},    	// 	304	放浪の鉢巻
		new int[]{0, 160, 16,63},    	// 	305	賢者の帽子
		new int[]{0, 170, 16,32},    	// 	306	道化の頭巾
		new int[]{0, 171, 16,32},    	// 	307	天匣の迷い
		new int[]{0, 212, 16,32},    	// 	308	闇天の帷
		new int[]{0, 239, 16,32},		//	309	運命を見守る七劫
		new int[]{0, 154, 16,32},    	// 	310	英雄の羽
		new int[]{0, 279, 16,32},    	// 	311	真・天匣の迷い
		new int[]{0, 330, 16,32},		//	312	絶・閃流の鉢巻
		new int[]{0, 318, 16,63},		//	313	怨炎の指輪
		new int[]{0,  84, 16,63},    	// 	314	再生の帽子改
		new int[]{0, 380, 16,63},    	// 	315	進化再生の帽子改
		new int[]{0, 415, 16,63},    	// 	316	ロベリア
		new int[]{0, 420, 16,63},    	// 	317	笑えるァ王
		new int[]{0, 172, 16,63},    	// 	318	魔女装束
		new int[]{0, 177, 16,63},    	// 	319	魔法使いの帽子
		new int[]{0, 180, 16,32},    	// 	320	生命の草冠
		new int[]{0, 186, 16,63},    	// 	321	響彩の組紐
		new int[]{0, 187, 16,32},    	// 	322	花嫁のベール
		new int[]{0, 188, 16,32},    	// 	323	水の羽衣
		new int[]{0, 193, 16,32},    	// 	324	氷結の冠
		new int[]{0, 194, 16,63},    	// 	325	旋風の輪
		new int[]{0, 195, 16,32},    	// 	326	七曜の天冠
		new int[]{0, 203, 16,32},    	// 	327	時の旋羽
		new int[]{0, 210, 16,32},    	// 	328	生命
		new int[]{0, 226, 16,32},    	// 	329	花酔冠
		new int[]{0, 262, 16,63},    	// 	330	スーツ
		new int[]{0, 263, 16,32},    	// 	331	栄光の羽
		new int[]{0, 265, 16,32},    	// 	332	会員証
		new int[]{0, 276, 16,32},    	// 	333	アルファハット
		new int[]{0, 277, 16,32},    	// 	334	空王ベール
		new int[]{0, 278, 16,32},    	// 	335	黄猫のヘアバンド
		new int[]{0, 282, 16,32},    	// 	336	真・七曜の天扇
		new int[]{0, 283, 16,32},    	// 	337	真・フェアリテイル
		new int[]{0, 284, 16,32},    	// 	338	真・閃流の鉢巻
		new int[]{0, 285, 16,32},    	// 	339	真・炎魔の紋章
		new int[]{0, 286, 16,32},    	// 	340	真・時の旋羽
		new int[]{0, 287, 16, 0},    	// 	341	真・火炎神の帽子（敵専用）
		new int[]{0, 288, 16, 0},    	// 	342	真・流雲の鉢巻（敵専用）
		new int[]{0, 289, 16, 0},    	// 	343	真・怨霊の帽子（敵専用）
		new int[]{0, 290, 16, 0},    	// 	344	真・冰炎神の帽子（敵専用）
		new int[]{0, 291, 16, 0},    	// 	345	真・飛行石の帽子（敵専用）
		new int[]{0, 292, 16, 0},    	// 	346	真・浮遊石の帽子（敵専用）
		new int[]{0, 293, 16,32},    	// 	347	真・剛炎神の帽子
		new int[]{0, 294, 16,32},    	// 	348	真・生命
		new int[]{0, 296, 16,32},    	// 	349	真・堕天記
		new int[]{0, 297, 16, 0},    	// 	350	真・氷血花の心（敵専用）
		new int[]{0, 298, 16,32},    	// 	351	真・石花の常穹
		new int[]{0, 299, 16,32},    	// 	352	真・暗王火炎神の冠
		new int[]{0, 304, 16, 0},    	// 	353	真・水結の純心品（敵専用）
		new int[]{0, 308, 16, 0},    	// 	354	絶・新世の砲流（敵専用）
		new int[]{0, 310, 16,32},    	// 	355	絶・天雅神の顎
		new int[]{0, 312, 16, 0},    	// 	356	本・勇者のはちまき（敵専用）
		new int[]{0, 314, 16,32},    	// 	357	絶・火炎神の帽子
		new int[]{0, 315, 16, 0},    	// 	358	絶・流雲の鉢巻（敵専用）
		new int[]{0, 316, 16,32},    	// 	359	絶・怨霊の帽子
		new int[]{0, 317, 16,32},    	// 	360	絶・氷炎神の帽子
		new int[]{0, 320, 16,32},    	// 	361	絶・石花の常穹
		new int[]{0, 321, 16,32},    	// 	362	絶・暗王火炎神の冠
		new int[]{0, 322, 16, 0},    	// 	363	絶・水結の純心（敵専用）
		new int[]{0, 329, 16,63},		//	364	矛盾
		new int[]{0, 336, 16,32},		//	365	矛盾
        new int[]{0, 380, 16,63},		//	366	空木-サイケ-
    // The readers index this table by item id 0-480, the rows above being ids 0-168. Ids 169-480:
    // the slot kind bit of item_type_tbl (1 weapons to 219, 2 armour to 299, 8 accessories to 399)
    // for every character; the treasures 400-480 fit no slot.
    }.Concat(Enumerable.Range(169, 312).Select(i => new int[]{ i < 220 ? 1 : i < 300 ? 2 : i < 400 ? 8 : 0, 0, 0, i < 400 ? 63 : 0 })).ToArray();

	// 武器固有属性（0=属性、1=値）
	sbyte[][] wep_fast_kouka_tbl = new sbyte[][]{
		new sbyte[]{  0,   0},	// ダミー
		new sbyte[]{  0,   0},	// 正義の剣改
		new sbyte[]{  0,   0},	// 逆賊の剣改
		new sbyte[]{  0,   0},	// 黒の剣改
		new sbyte[]{  0,   0},	// ルカ用改造武器
		new sbyte[]{  0,   0},	// 破壊の剣改
		new sbyte[]{  0,   0},	// 再生の剣改
		new sbyte[]{  0,   0},	// 提督の剣
		new sbyte[]{  0,   0},	// 快刀乱麻：固定値
		new sbyte[]{ -1,  40},	// 光の剣Ⅲ
		new sbyte[]{ -1,  50},	// 聖鍵
		new sbyte[]{  3,  40},	// 穢れの剣Ⅲ
		new sbyte[]{  3,  50},	// 影の剣Ⅲ
		new sbyte[]{  0,   0},	// 破滅の剣改
		new sbyte[]{  0,   0},	// 時の剣Ⅲ
		new sbyte[]{  0,   0},	// 英雄の羽
		new sbyte[]{  0,   0},	// 雷の君撃ち剣
		new sbyte[]{  0,   0},	// 水の君撃ち剣
		new sbyte[]{  0,   0},	// 七曜の天扇
		new sbyte[]{  0,   0},	// 機鉄のソードバスター
		new sbyte[]{  1,   0},	// 破滅を招く魔剣
		new sbyte[]{  0,   0},	// 神無鉄
		new sbyte[]{  0,   0},	// フェアリテイル
		new sbyte[]{  0,   0},	// 会員証
		new sbyte[]{  0,   0},	// アルファブレード
		new sbyte[]{  0,   0},	// 真・七曜の天扇
		new sbyte[]{  0,   0},	// 真・フェアリテイル
		new sbyte[]{  1,  50},	// 真・破滅を招く魔剣
		new sbyte[]{  0,   0},	// 一思い
        new sbyte[]{  0,   0},	// スターダスト・ピリオド
        new sbyte[]{ -1,   0},	// 電撃の槍
        new sbyte[]{  1,   0},	// 青い鎖
        // Weapons are ids 100-219 (item_chk); those past the rows above have no fixed attribute.
    }.Concat(Enumerable.Repeat(new sbyte[]{ 0, 0 }, 88)).ToArray();

	//==========================================================================================
	// メソッド
	//==========================================================================================

	//------------------------------------------------------------------------------------------
	// 所持武器リストの武器攻撃力参照
	// list_idx=所持武器リストインデックス
	// mode=0メイン1経験値
	// add_lv=プラスlv
	//------------------------------------------------------------------------------------------

	private int get_have_wep_atk( gameSystem.GameLib app, int list_idx, int mode, int add_lv ){

		// Turns a list index into the weapon's item number and work number and passes both, with
		// mode and add_lv, to get_wep_atk. Indices of 150 and up stand for the equipped weapon of
		// character list_idx-150, read from scr_hensu[514+] and scr_hensu[1734+]; lower ones
		// unpack a held entry. Example: held entry 0x0305 gives item 105 (low byte 5 plus 100) and
		// work 3.
		int	item;
		int	slvup;
		int		wep_atk	= 0;

		// 武器アイテムNO
		if( list_idx >= 150 ){
			// 装備中
			item = app.scr_hensu[514+(list_idx-150)];
			slvup = app.scr_hensu[1734+(list_idx-150)];
		}else{
			// 所持リスト
			item = (app.scr_hensu[1740+list_idx] & 0xff) + 100;
			// The high byte is the 1-based work number stored by add_have_wep_item, the same value
			// get_wep_param takes as its first argument.
			slvup = (app.scr_hensu[1740+list_idx]>>8) & 0xff;
		}
		// 攻撃力
		wep_atk = get_wep_atk( app, item, slvup, mode, add_lv );

		return( wep_atk );
	}

	//------------------------------------------------------------------------------------------
	// 所持武器数取得
	// result=所持武器数
	//------------------------------------------------------------------------------------------

	private int get_have_wep_num( gameSystem.GameLib app ){

		// Counts weapons against the cap from get_now_wep_have_max. It counts equipped weapons of
		// characters 0-5 that have an item and a work number above 0, plus every held entry.
		// Example: two such equipped weapons and held entries A, B, then -1 give 4.
		int i;
		int	num = 0;

		// 装備中
		for( i=0; i<6; i++ ){
			if( app.scr_hensu[514+i] != -1 && app.scr_hensu[1734+i] > 0 ){
				num++;
			}
		}

		// 所持リスト
		for( i=0; i<150; i++ ){
			// The held list is kept packed, so the first -1 ends it and later places are not read.
			if( app.scr_hensu[1740+i] == -1 ){
				break;
			}
			num++;
		}

		return( num );
	}

	//------------------------------------------------------------------------------------------
	// Weapons that may be held, equipped ones included: the 150 entries of the held list
	// (scr_hensu[1740..1889]). A work with no game begun holds 0 there, so it counts as full.
	//------------------------------------------------------------------------------------------

	private int get_now_wep_have_max( gameSystem.GameLib app ){

		// Fixed cap that add_have_wep_item checks against get_have_wep_num plus one. Equipped
		// weapons with a work are counted too, so six of them leave room for 144 held entries
		// before adding is refused.
		return( 150 );
	}

	//------------------------------------------------------------------------------------------
	// 所持武器数取得(製作武器に含める製作ベースアイテムを除く)
	//------------------------------------------------------------------------------------------

	private int get_have_wep_num( gameSystem.GameLib app, int item_no, int mode ){

		// Counts copies of item_no. Mode 0 adds equipped weapons of characters 0-5 whose item
		// equals item_no and whose work number is above 0; other modes count only the held list.
		// Held entries match on the low byte, so item_no 105 matches every entry whose low byte is
		// 5, whatever work it uses.
		int i;
		int	num = 0;

		if( mode == 0 ){
			// 装備中
			for( i=0; i<6; i++ ){
				if( app.scr_hensu[514+i] == item_no && app.scr_hensu[1734+i] > 0 ){
					num++;
				}
			}
		}

		// 所持リスト
		for( i=0; i<150; i++ ){
			if( app.scr_hensu[1740+i] == -1 ){
				break;
			}
			if( (app.scr_hensu[1740+i]&0xff) == (item_no-100) ){
				num++;
			}
		}

		return( num );
	}

	//------------------------------------------------------------------------------------------
	// 所持武器のスロットの空きチェック
	//------------------------------------------------------------------------------------------

	private bool chk_have_wep_slot( gameSystem.GameLib app, int idx, int slot_type ){

		// True when the weapon at idx carries slot_type in one of its four option slots (params
		// 10-13). A slot only counts when its type is above 0 and below KEY_DIR_29, so slot_type 0
		// and types from KEY_DIR_29 up always give false. Held indices at or past the list top are
		// empty places and also give false.
		int i;
		int	wk1 = -1;
		int		wk2;
		bool	result = false;

		// Indices 150 and up are the equipped weapons of character idx-150. Indices below the list
		// top are held entries, which keep the work number in the high byte.
		if( idx < get_have_wep_list_top( app ) || idx >= 150 ){
			if( idx >= 150 ){
				// 装備中
				wk2 = app.scr_hensu[1734+(idx-150)];
			}else{
				// 所持リスト
				wk2 = (app.scr_hensu[1740+idx]>>8) & 0xff;
			}

			// チェック
			for( i=0; i<4; i++ ){
				wk1 = get_wep_param( app, wk2, 10+i );
				if( wk1 > 0 && wk1 < KEY_DIR_29 && wk1 == slot_type ){
					result = true;
					break;
				}
			}
		}

		return( result );
	}

	//------------------------------------------------------------------------------------------
	// 所持武器のスロットの空きチェック2
	// idx=所持武器リストインデックス
	// slot_type=スロット種別
	// result=スロットポジションのビットリスト
	//------------------------------------------------------------------------------------------

	private int chk_have_wep_slot_pos( gameSystem.GameLib app, int idx, int slot_type ){

		// Gives the first slot, 0-3, whose type equals slot_type, or -1 when none does or idx is
		// an empty held place. Unlike chk_have_wep_slot, a type of 0 is accepted, so slot_type 0
		// finds the first slot holding type 0. chk_wep_slot_lv reads -1 from here as proof that
		// the base lacks a type.
		int i;
		int	wk1 = -1;
		int		wk2;
		int		result = -1;

		if( idx < get_have_wep_list_top( app ) || idx >= 150 ){
			if( idx >= 150 ){
				// 装備中
				wk2 = app.scr_hensu[1734+(idx-150)];
			}else{
				// 所持リスト
				wk2 = (app.scr_hensu[1740+idx]>>8) & 0xff;
			}

			// チェック
			for( i=0; i<4; i++ ){
				wk1 = get_wep_param( app, wk2, 10+i );
				if( wk1 >= 0 && wk1 < KEY_DIR_29 && wk1 == slot_type ){
					result = i;
					break;
				}
			}
		}

		return( result );
	}

	//------------------------------------------------------------------------------------------
	// 所持武器のスロットの空きチェック3
	// idx=所持武器リストインデックス
	// slot_type=スロット種別
	// mode=チェックモード
	// result=スロットポジションのビットリスト
	//------------------------------------------------------------------------------------------

	private int chk_have_wep_slot_pos2( gameSystem.GameLib app, int idx, int slot_type, int mode ){

		// Returns one bit per slot holding slot_type, bit i for slot i, or 0 when none match. In
		// mode 1 a slot whose level (params 2-5) has already reached wep_option_lv_max is left
		// out, so the mask lists only slots that can still rise. Example: types {5,5,0,7}, levels
		// {25,10,0,3}, slot_type 5 outside the rank types: mode 0 gives 3 and mode 1 gives 2.
		int i;
		int	wk1 = -1;
		int		wk2;
		int		result = 0;

		if( idx < get_have_wep_list_top( app ) || idx >= 150 ){
			if( idx >= 150 ){
				// 装備中
				wk2 = app.scr_hensu[1734+(idx-150)];
			}else{
				// 所持リスト
				wk2 = (app.scr_hensu[1740+idx]>>8) & 0xff;
			}

			// チェック
			for( i=0; i<4; i++ ){
				wk1 = get_wep_param( app, wk2, 10+i );
				if( wk1 >= 0 && wk1 < KEY_DIR_29 && wk1 == slot_type ){
					if( mode == 1 && get_wep_param( app, wk2, 2+i ) >= wep_option_lv_max( app, wk1 ) ){
						continue;
					}
					result |= (1<<i);
				}
			}
		}

		return( result );
	}

	//------------------------------------------------------------------------------------------
	// Whether weapon idx can still give base_idx an option: it must carry an option of slot_type
	// (any option when slot_type is 0) that base_idx holds below its maximum (checked as
	// chk_have_wep_slot_pos2 in mode) or can take into an empty slot. Types KEY_DIR_13 to
	// KEY_DIR_15 never merge, and with duplicate 0 an option base_idx already has takes no
	// second slot.
	//------------------------------------------------------------------------------------------

	private bool chk_wep_slot_lv( gameSystem.GameLib app, int idx, int slot_type, int mode, int base_idx, int duplicate ){

		// Both indices are decoded as elsewhere, with 150 and up meaning an equipped weapon, but
		// there is no list-top check, so idx and base_idx must name filled places. wep_list_set2
		// passes its sel_list_idx here as base_idx and its mode as slot_type.
		int i;
		int opt;
		int wk;
		int base_wk;

		wk = ( idx >= 150 ) ? app.scr_hensu[1734+(idx-150)] : (app.scr_hensu[1740+idx]>>8) & 0xff;
		base_wk = ( base_idx >= 150 ) ? app.scr_hensu[1734+(base_idx-150)] : (app.scr_hensu[1740+base_idx]>>8) & 0xff;

		for( i=0; i<4; i++ ){
			opt = get_wep_param( app, wk, 10+i );
			// Skips slots of idx that hold no option (0 or less) or a type from KEY_DIR_29 up,
			// and, when a type is asked for, slots of any other type.
			if( opt <= 0 || opt >= KEY_DIR_29 || ( slot_type != 0 && opt != slot_type ) ){
				continue;
			}
			// A rank type skips this test, so it counts only if it can go into an empty slot of
			// the base. Example: the base holds the same non-rank type at level 10 of 25; pos2
			// returns that slot's bit, so the weapon counts at once.
			if( ( opt < KEY_DIR_13 || opt > KEY_DIR_15 ) && chk_have_wep_slot_pos2( app, base_idx, opt, mode ) != 0 ){
				return( true );
			}
			// Needs at least one empty slot in the base's work. With duplicate 0 the base must
			// also lack the type altogether, which chk_have_wep_slot_pos shows by returning -1.
			if( get_wep_slot_num_empty( app, base_wk ) > 0 && ( duplicate != 0 || chk_have_wep_slot_pos( app, base_idx, opt ) == -1 ) ){
				return( true );
			}
		}

		return( false );
	}

	//------------------------------------------------------------------------------------------
	// 装着している武器のスロットの空きと対象のスロット種別が一致するスロットingIDXを取得する
	// result=0〜スロット、-1その種別が空きになくスロットが使えない場合
	//------------------------------------------------------------------------------------------

	private int get_slot_idx( gameSystem.GameLib app, int idx, int slot_type ){

		// Picks the slot of the weapon at idx where an option of slot_type can still rise: the
		// first slot of that type whose level is below wep_option_lv_max. Returns -1 when there is
		// no such slot, when every such slot is full, or when idx is an empty held place; type 0
		// never matches.
		int i;
		int	wk1 = -1;
		int		wk2;
		int		wk3;
		int		result = -1;

		if( idx < get_have_wep_list_top( app ) || idx >= 150 ){
			if( idx >= 150 ){
				// 装備中
				wk2 = app.scr_hensu[1734+(idx-150)];
			}else{
				// 所持リスト
				wk2 = (app.scr_hensu[1740+idx]>>8) & 0xff;
			}

			// チェック
			for( i=0; i<4; i++ ){
				wk1 = get_wep_param( app, wk2, 10+i );
				wk3 = get_wep_param( app, wk2, 2+i );
				if( wk1 > 0 && wk1 < KEY_DIR_29 && wk1 == slot_type && wk3 < wep_option_lv_max( app, wk1 ) ){
					result = i;
					break;
				}
			}
		}

		return( result );
	}

	//------------------------------------------------------------------------------------------
	// 武器のスロットの空きと対象のスロット種別が一致するスロットISPOSが、
	// 空きスロット内にあるかを取得する
	// result=0〜スロット、-1その種別がスロットに無い場合
	// ※レベルフリーでスロットに有れば返す
	//------------------------------------------------------------------------------------------

	private int chk_wep_slot_pos( gameSystem.GameLib app, int param_idx, int slot_type ){

		// Takes a work number directly rather than a list index. It returns the first slot whose
		// type is slot_type regardless of its level, or -1; type 0 is accepted, as in
		// chk_have_wep_slot_pos.
		int i;
		int	wk1 = -1;
		int		result = -1;

		// チェック
		for( i=0; i<4; i++ ){
			wk1 = get_wep_param( app, param_idx, 10+i );
			if( wk1 >= 0 && wk1 < KEY_DIR_29 && wk1 == slot_type ){
				result = i;
				break;
			}
		}

		return( result );
	}

	//------------------------------------------------------------------------------------------
	// 武器所持リストの先頭の空き位置を取得
	//------------------------------------------------------------------------------------------

	private int get_have_wep_list_top( gameSystem.GameLib app ){

		// Returns the index of the first -1 in the held list, or 150 when every place is filled.
		// add_have_wep_item writes the new entry there, and the slot checks treat held indices at
		// or above it as empty.
		int i;
		int	list_top = 150;

		for( i=0; i<150; i++ ){
			if( app.scr_hensu[1740+i] == -1 ){
				list_top = i;
				break;
			}
		}

		return( list_top );
	}

	//------------------------------------------------------------------------------------------
	// 武器のリストインデックスを取得してみる
	//------------------------------------------------------------------------------------------

	private int get_have_wep_list_idx( gameSystem.GameLib app, int item ){

		// Compares the whole packed entry (work number in the high byte, item minus 100 in the low
		// byte) with item, so item must be given in that packed form. Returns -1 when no entry
		// matches. Example: item 0x0305 finds the entry for work 3 of item 105. Unlike the
		// counters, this scan passes over -1 places instead of stopping at them.
		int i;
		int list_idx = -1;

		for( i=0; i<150; i++ ){
			if( app.scr_hensu[1740+i] != -1 && (app.scr_hensu[1740+i]&0xffff) == item ){
				list_idx = i;
				break;
			}
		}

		return( list_idx );
	}

	//------------------------------------------------------------------------------------------
	// 所持武器を追加する
	// mode=0装着：item、スロットレベル、スロット1、スロット2、スロット3、スロット4
	// mode=1肉体進化：item
	// result=武器所持リストインデックス
	//------------------------------------------------------------------------------------------

	private int add_have_wep_item( gameSystem.GameLib app, int item, int mode, params short[] para ){

		// Adds a weapon and returns its held list index, or -1 when the count from
		// get_have_wep_num would pass the cap or no weapon work is free. Modes 0 and 2 build an
		// eight-short work from para: para[0] keeps 12 bits in work[1], and the (type, level)
		// pairs from para[1] on fill slots 0-3. Other modes build no work and take the work number
		// from the upper 16 bits of item.
		int		i;
		int j;
		int	idx;
		int			no;
		int				pos;
		int result = -1;
		int cnt;
		short[]	wk =  new short[8];

		// Only the modes that build a work call wep_work_err_chk, and they do so before the free
		// counts are read.
		if( mode == 0 || mode == 2 ){
			wep_work_err_chk( app );
		}

		// 空きをチェックする
		if( (get_have_wep_num( app ) + 1) <= get_now_wep_have_max( app ) ){

			// 先頭の空きをチェックする
			idx = get_have_wep_list_top( app );

			if( mode == 0 || mode == 2 ){

				// 武器NO
				no = item & 0xffff;

				// 空き武器ワーク位置を取得
				pos = get_empty_wep_work( app );

				// 武器ワークの空きと、所持武器リストの空きがあれば
				if( pos >= 0 && idx >= 0 ){

					// ワークのクリア
					wk[0] = 0;
					wk[1] = 0;
					wk[2] = 0;
					wk[3] = 0;
					wk[4] = 0;
					wk[5] = 0;
					wk[6] = 0;
					wk[7] = 0;

					// 武器固有の属性をパラの先頭に入れ込む
					if( mode == 0 ){
						// Mode 0 puts the weapon's fixed attribute from wep_fast_kouka_tbl[no-100]
						// ahead of the given options. Each row of that table is a single (type,
						// value) pair, so cnt is 1, and no must be 100 or more.
						cnt = wep_fast_kouka_tbl[no-100].Length / 2;

						// The copy grows by one pair but is capped at nine shorts, the size that
						// holds para[0] and four pairs.
						j = (para.Length + cnt * 2);
						if( j > 9 ){
							j = 9;
						}
						short[] wk2 =  new short[j];

						// 通常の武器属性＋魔法
						Array.Copy( para, 0, wk2, 0, para.Length );

						// Moves each given pair one place later, starting from the last one. Pair
						// 3 is never moved, so with four pairs given the fourth drops out and the
						// other three land in slots 1-3. Example: para {p,5,10} becomes
						// {p,5,10,5,10} after this loop.
						j = (para.Length - (cnt * 2 + 1)) / 2;
						for( ; j>=0; j-- ){
							// 反則属性の４番目は特殊武器属性が入っている
							if( j == 3 ){
								continue;
							}
							wk2[1+j*2+cnt*2] = para[1+j*2];
							wk2[1+j*2+cnt*2+1] = para[1+j*2+1];
						}

						for( i=0; i<cnt; i++ ){
							if( wep_fast_kouka_tbl[no-100][i*2] != 0 ){
								if( para.Length <= 1 ){
									// With only para[0] or nothing given, the fixed attribute goes
									// straight into slot 0 of the work: its value in the high byte
									// of work[2] and its type in the high byte of work[6]. The
									// fill below does not overwrite these, because it needs more
									// than one entry.
									wk[2] = (short)((wep_fast_kouka_tbl[no-100][i*2+1]&0xff) << 8);

									if( i%2 == 0 ){
										wk[6+i/2] |= (short)((sbyte)(wep_fast_kouka_tbl[no-100][i*2]&0xff)<<8);
									}else{
										wk[6+i/2] |= (short)(wep_fast_kouka_tbl[no-100][i*2]&0xff);
									}
								}else{
									// Otherwise the attribute becomes pair 0 of the copy, and para
									// switches to the copy after the last row pair. Example: item
									// 109, whose row is {-1,40}, with para {p,5,10} ends as
									// {p,-1,40,5,10}, so slot 0 gets type -1 with value 40 and
									// slot 1 gets type 5 with level 10. A row type of 0 leaves
									// para unchanged.
									wk2[1+(i*2+1)] = wep_fast_kouka_tbl[no-100][i*2+1];
									wk2[1+i*2] = wep_fast_kouka_tbl[no-100][i*2];

									// 魔法をセットする
									if( i == cnt-1 ){
										para = wk2;
									}
								}
							}
						}
					}

					// 指定数分、初期化する
					if( para.Length > 0 ){
						// Each (type, level) pair goes to its own slot. Levels go into the high
						// byte of work[2]-work[5]; types of slots 0 and 2 go into the high byte
						// and slots 1 and 3 into the low byte of work[6] and work[7]. Both are cut
						// to 8 bits, so a type of -1 is stored as 0xFF.
						wk[1] = (short)(para[0]&0xfff);

						if( para.Length > 1 ){
							wk[2] = (short)(((sbyte)para[2]&0xff)<<8);
							wk[6] |= (short)(((sbyte)para[1]&0xff)<<8);
						}
						if( para.Length > 3 ){
							wk[3] = (short)(((sbyte)para[4]&0xff)<<8);
							wk[6] |= (short)(para[3]&0xff);
						}
						if( para.Length > 5 ){
							wk[4] = (short)(((sbyte)para[6]&0xff)<<8);
							wk[7] |= (short)(((sbyte)para[5]&0xff)<<8);
						}
						if( para.Length > 7 ){
							wk[5] = (short)(((sbyte)para[8]&0xff)<<8);
							wk[7] |= (short)(para[7]&0xff);
						}
					}

					// 転送
					Array.Copy( wk, 0, app.scr_hensu, 1890+pos*8, wk.Length );

					// 武器ワーク位置を＋１する
					pos += 1;

					// 武器を追加する[8bit][8bit] = [武器の位置ワーク番号][武器NO-100]
					app.scr_hensu[1740+idx] = (short)((pos&0xff)<<8 | (((no-100)&0xff)));

					// リストインデックスを返す
					result = idx;
				}

			}else{

				// スロットの無い武器追加
				no = item & 0xffff;
				// Without a work, the caller packs the work number above bit 16 of item. Example:
				// (4<<16) | 120 is stored as entry 0x0414.
				pos = (item >> 16) & 0xffff;
				app.scr_hensu[1740+idx] = (short)((pos&0xff)<<8 | (((no-100)&0xff)));

				// リストインデックスを返す
				result = idx;
			}
		}

		return( result );
	}

	//------------------------------------------------------------------------------------------
	// Puts the preferred options of weapon item (wep_yusen_option_tbl, type/level pairs by
	// item-100) into the empty type/level pairs of work, in order; returns how many were put.
	//------------------------------------------------------------------------------------------

	private short[][] wep_yusen_option_tbl = Enumerable.Range(0, 120).Select(i => new short[0]).ToArray();

	/// <summary>
	/// Fills the pairs of work from the front, type then level, skipping pairs whose type is
	/// already set, and stops when the table or the work runs out. Example: work {3,5,0,0,0,0} with
	/// table pairs {7,10} becomes {3,5,7,10,0,0} and returns 1. item must be 100-219 to index the
	/// 120 rows.
	/// </summary>
	private int wep_yusen_option_set( gameSystem.GameLib app, int item, short[] work, int mode ){

		int i;
		int j = 0;
		int cnt = 0;
		short[] tbl = wep_yusen_option_tbl[item-100];

		for( i=0; i<tbl.Length/2; i++ ){
			// j is not reset between table pairs, so each table pair takes the next empty pair
			// after the one filled before it.
			while( j < work.Length/2 && work[j*2] != 0 ){
				j++;
			}
			if( j >= work.Length/2 ){
				break;
			}
			work[j*2] = tbl[i*2];
			work[j*2+1] = tbl[i*2+1];
			cnt++;
		}

		return( cnt );
	}

	//------------------------------------------------------------------------------------------
	// 所持武器を削除する
	// mode=0装着武器削除
	// mode=1肉体進化
	//------------------------------------------------------------------------------------------

	private void del_have_wep_item( gameSystem.GameLib app, int list_idx, int mode ){

		// Removes held entry list_idx and closes the gap; an index that is negative or already -1
		// does nothing. Mode 0 also frees the weapon's work by setting its first short to -1 and
		// the other seven to 0. Work numbers 1-150 give offsets 0-1192, while a high byte of 0
		// gives -8, so no work is cleared. Mode 1 leaves the work untouched.
		int i;
		int j;
		int				k;
		int wk1;

		if( list_idx >= 0 && app.scr_hensu[1740+list_idx] != -1 ){

			if( mode == 0 ){

				// 武器ワーク位置
				wk1 = ((((app.scr_hensu[1740+list_idx]>>8) & 0xff)-1)*8);

				// 武器ワークの位置を有効かチェック！
				if( wk1 >= 0 && wk1 < 1200 ){
					// 武器ワークのクリア
					app.scr_hensu[1890+wk1] = -1;
					for( j=1; j<8; j++ ){
						app.scr_hensu[1890+wk1+j] = 0;
					}
				}
			}

			// 所持リストから外す
			app.scr_hensu[1740+list_idx] = -1;

			// 上に詰める
			for( i=list_idx; i<150; i++ ){
				// Each -1 from list_idx on is swapped with the next filled place after it, which
				// keeps the order. Example: [A,B,C,-1] with B removed becomes [A,-1,C,-1] and then
				// [A,C,-1,-1].
				if( app.scr_hensu[1740+i] == -1 ){
					for( j=i+1; j<150; j++ ){
						if( app.scr_hensu[1740+j] != -1 ){
							k = app.scr_hensu[1740+i];
							app.scr_hensu[1740+i] = app.scr_hensu[1740+j];
							app.scr_hensu[1740+j] = (short)k;
							break;
						}
					}
				}
			}
		}
	}

	//------------------------------------------------------------------------------------------
	// 同じ武器を持ってるもの全部を削除する（上の関数から削除プロセスを抜き出したもの）
	//------------------------------------------------------------------------------------------

	private void del_have_wep_item_list( gameSystem.GameLib app, int list_idx, int mode ){

		// Splits removal into two steps. Mode 0 frees the entry's work and marks the entry -1 but
		// leaves the gap, so other indices stay valid while several entries are removed. Any other
		// mode ignores list_idx and compacts the whole list from place 0, the same way
		// del_have_wep_item does from list_idx.
		int i;
		int j;
		int				k;
		int wk1;

		if( mode == 0 ){

			if( list_idx >= 0 && app.scr_hensu[1740+list_idx] != -1 ){

				// 武器ワーク位置
				wk1 = ((((app.scr_hensu[1740+list_idx]>>8) & 0xff)-1)*8);

				// 武器ワークの位置を有効かチェック！
				if( wk1 >= 0 && wk1 < 1200 ){
					// 武器ワークのクリア
					app.scr_hensu[1890+wk1] = -1;
					for( j=1; j<8; j++ ){
						app.scr_hensu[1890+wk1+j] = 0;
					}
				}
				// 所持リストから外す
				app.scr_hensu[1740+list_idx] = -1;
			}
		}else{
			// 上に詰める
			for( i=0; i<150; i++ ){
				if( app.scr_hensu[1740+i] == -1 ){
					for( j=i+1; j<150; j++ ){
						if( app.scr_hensu[1740+j] != -1 ){
							k = app.scr_hensu[1740+i];
							app.scr_hensu[1740+i] = app.scr_hensu[1740+j];
							app.scr_hensu[1740+j] = (short)k;
							break;
						}
					}
				}
			}
		}
	}

	//------------------------------------------------------------------------------------------
	// 所持武器を削除する(インデックスで見つからないので武器から)
	//------------------------------------------------------------------------------------------

	private void del_have_wep_item2( gameSystem.GameLib app, int item_no ){

		// Removes one copy of item_no by item number. First, the first character below
		// player_num_get whose equipped item equals item_no gets item_soubi and ace_skill_reset.
		// Then the first held entry whose low byte is item_no minus 100 is deleted, with its work,
		// through del_have_wep_item. Each part stops at its first match, and either part may find
		// none.
		int i;
		int				list_idx = -1;

		// 装備中の武器を外す
		for( i=0; i<player_num_get( app ); i++ ){
			// 装備しているものと同じであれば
			if( app.scr_hensu[514+i] == item_no ){
				// 装備から外す
				item_soubi( app, 0, 9999, i, -1, 0 );
				ace_skill_reset( app, i );
				break;
			}
		}

		for( i=0; i<150; i++ ){
			if( app.scr_hensu[1740+i] == -1 ){
				break;
			}
			if( (app.scr_hensu[1740+i]&0xff) == (item_no-100) ){
				list_idx = i;
				break;
			}
		}

		if( list_idx != -1 ){
			// 所持リストから外す
			del_have_wep_item( app, list_idx, 0 );
		}
	}

	//------------------------------------------------------------------------------------------
	// para_icon_tblのPTN番号の取得
	//------------------------------------------------------------------------------------------

	private int getPtnNum_para_icon_tbl( int idx )
	{
		// Returns -1 for indexes outside the table, which is what option type 0 produces when
		// callers pass type minus 1.
		int ptnnum = -1;

		if( idx >= 0 && idx < para_icon_tbl.Length ){
			ptnnum		= para_icon_tbl[idx][0];
		}

		return( ptnnum );
	}

	//------------------------------------------------------------------------------------------
	// para_icon_tblのPTN拡大率を取得
	//------------------------------------------------------------------------------------------

	private int getPtnScale_para_icon_tbl( int idx, int sca )
	{
		// Scales the row's percent by sca with integer division: row 0 with sca 50 gives 65*50/100
		// = 32. Out-of-range indexes give 100 without applying sca.
		int ptnsca = 100;

		if( idx >= 0 && idx < para_icon_tbl.Length ){
			ptnsca		= para_icon_tbl[idx][1] *sca/100;
		}

		return( ptnsca );
	}

	//------------------------------------------------------------------------------------------
	// Maximum level of an option type, from wep_option_lv_max_tbl indexed like para_icon_tbl
	// (type minus 1). Type 0 and types past the table have no level and give 0.
	//------------------------------------------------------------------------------------------

	// Types KEY_DIR_13 to KEY_DIR_15 go up through three ranks of 25 (skill_lank); the others stop
	// at 25.
	private int[] wep_option_lv_max_tbl = Enumerable.Range(1, 38).Select(t => (t >= KEY_DIR_13 && t <= KEY_DIR_15) ? 75 : 25).ToArray();

	/// <summary>
	/// Callers test levels with &lt; against this value, so the 0 returned for unknown types makes
	/// any level count as full. Example: a type inside KEY_DIR_13 to KEY_DIR_15 gives 75, and any
	/// other type from 1 to 38 gives 25.
	/// </summary>
	private int wep_option_lv_max( gameSystem.GameLib app, int opt ){

		if( opt > 0 && opt <= wep_option_lv_max_tbl.Length ){
			return( wep_option_lv_max_tbl[opt-1] );
		}

		return( 0 );
	}

	//------------------------------------------------------------------------------------------
	// オプション表示
	// param_idx=オプションの値
	// mode=1武器詳細、2スロットリスト(２字)、5カスタム画面、6合成画面
	//------------------------------------------------------------------------------------------

	private void wep_option_draw( gameSystem.GameLib app, int x, int y, int param_idx, int mode ){

		// Draws the four slots of work param_idx from left to right, stepping x by mess_tbl[mode].
		// Modes 2, 5 and 6 go on to consider slots with type 0 or less, while other modes skip
		// them. Rank types show a label from skill_lank and other types show a number. Modes 1, 5
		// and 6 add a pending gain drawn as +n.
		int idx = 0;
		int i;
		int j;
		int		pwx	= 0;
		int		lv;
		int		opt;
		int		opt_max;
		int			ptnnum;
		int			ptnscax;
		int				fontsize;
		int			prev;
		int		img;
		// Horizontal step per mode, indexed by mode: 96 for mode 1, 175 for mode 2, and 110 for
		// modes 5 and 6. mode must stay within 0-6.
		int[]	mess_tbl = {70,96,175,80,78,110,110};
		string		mes;
		// Types already shown in mode 6, by slot, so a later slot does not repeat a type whose
		// maximum is 25.
		int[]	pre_opt_idx_tbl = new int[4];

		// 描画
		for( i=idx; i<4; i++ ){

			// オプション
			opt = get_wep_param( app, param_idx, 10+i );

			// 表示対象をフィルタリング
			switch( mode ){
				case	2:	// 武器リスト
							break;
				case	5:	// カスタム
							break;
				default:	// それ以外
							// Mode 6 falls through here but keeps its empty slots, which are
							// filled from app.gousei_slot_param below.
							if( mode != 6 ){
								if( opt <= 0 ){
								continue;
								}
							}
							break;
			}

			// オプションがあれば表示する
			if( opt != KEY_DIR_29 && opt != -1 ){

				// 武器詳細画面
				if( mode == 1 ){

					// 枠
					sub_window_draw( app, x+i*mess_tbl[mode], y, 72, 1 );

					// ステータス開始
					__setColor( app, 0xffffff );
					setShadowColor( app, 0 );

					// 最大値取得
					opt_max = wep_option_lv_max( app, opt );

					// ハート(属性情報)
					ptnnum	= getPtnNum_para_icon_tbl( opt-1 );
					ptnscax	= getPtnScale_para_icon_tbl( opt-1, 100 );
					draw_ptn_sub( app, ptnnum, x-20+i*mess_tbl[mode], y-4, ptnscax, ptnscax, 0 );

					// 文字の大きさ指定
					fontsize = setFont( 0, 16 );

					//---------------------------------------------------------------------
					// Lv値
					//---------------------------------------------------------------------

					lv = get_wep_param( app, param_idx, 2+i );
					// Rank types print a rank label derived from the level; other types print the
					// level itself.
					if( opt >= KEY_DIR_13 && opt <= KEY_DIR_15 ){
						drawString_sub( app, skill_lank[ lv > 25 ? ( lv > 50 ? 2 : 1 ) : 0 ], x+30+i*mess_tbl[mode], y+4, 8 );
					}else{
						draw_kazu_str_sub( app, lv, 1, x+30+i*mess_tbl[mode], y+4, 0, 8, 8 );
					}

					// 計算中
					__setColor( app, 0xffff );
					// app.slot_param_lv[i] is the gain waiting for slot i. It is shown only while
					// the slot is below its maximum, and it is cut to the room left. Example:
					// level 20, gain 8, maximum 25 shows +5.
					if( app.slot_param_lv[i] > 0 && lv < opt_max  ){
						if( app.slot_param_lv[i]+lv > opt_max ){
							lv = opt_max - lv;
						}else{
							lv = app.slot_param_lv[i];
						}
						drawString_sub( app, "+", x+30+8+i*mess_tbl[mode], y+4, 8 );
						draw_kazu_str_sub( app, lv, 1, x+30+32+i*mess_tbl[mode], y+4, 0, 8, 8 );
					}

					// 文字の大きさを戻す
					setFont( 0, fontsize );

				// 勾玉装着スロット名表示
				}else if( mode == 2 ){

					// Fixed offsets for the slot name and the icon; j equals i because idx stays
					// 0.
					int temp_x = x + 111;   //スロット名のX位置
                    int temp_x2 = x + 37;    //属性アイコンのX位置
                    j = i - idx;

					// ステータス開始
					__setColor( app, 0xffffff );
					setShadowColor( app, 0 );

					mes = wepSlotStr[i];
                    drawString_sub( app, mes, temp_x + j * mess_tbl[mode], y + 13, 9 );
                    // A slot with a type above 0 shows its icon and level; otherwise it shows the
                    // empty label.
                    if ( opt > 0 )
                    {
                        // ハート(属性情報)
                        ptnnum = getPtnNum_para_icon_tbl( opt-1 );
                        ptnscax	= getPtnScale_para_icon_tbl( opt-1, 100 );
                        draw_ptn_sub( app, ptnnum, temp_x2 + j * mess_tbl[mode], y + 41, ptnscax, ptnscax, 0 );

                        lv = get_wep_param( app, param_idx, 2 + i );
                        draw_kazu_str_sub(app, lv, 1, x + 30 + 80 + j * mess_tbl[mode], y + 48 + 4, 1, 8, 15);
                    }
                    else
                    {
                        drawString_sub(app, "空き", temp_x + j * mess_tbl[mode], y + 48 + 4, 9);
                    }
				}else if( mode == 5 ){
					// Drawn only when the slot has a type or a gain is pending for it.
					if( opt != 0 || app.slot_param_lv[i] > 0 ){

						// 枠
						sub_window_draw( app, x+i*mess_tbl[mode], y, 98, 1 );

						// ステータス開始
						__setColor( app, 0xffffff );
						setShadowColor( app, 0 );

						img = opt;
						// An empty slot previews the option of the custom_data_tbl row under the
						// menu cursor, with its icon and maximum. The level is 0 for a plain type,
						// or column 1 for a rank type; in that case img takes the row's type so
						// the rank label is used.
						if( opt == 0 ){
							// ハート
							ptnnum	= getPtnNum_para_icon_tbl( custom_data_tbl[app.shop_item_list[app.menu_csr],0]-1 );
							ptnscax	= getPtnScale_para_icon_tbl( custom_data_tbl[app.shop_item_list[app.menu_csr],0]-1, 100 );

							// 最大値取得
							opt_max = wep_option_lv_max( app, custom_data_tbl[app.shop_item_list[app.menu_csr],0] );

							// LV
							lv = 0;
							if(custom_data_tbl[app.shop_item_list[app.menu_csr],0] >= KEY_DIR_13 && custom_data_tbl[app.shop_item_list[app.menu_csr],0] <= KEY_DIR_15){
								img = custom_data_tbl[app.shop_item_list[app.menu_csr],0];
								lv = custom_data_tbl[app.shop_item_list[app.menu_csr],1];
							}
						}else{
							// ハート(属性情報)
							ptnnum	= getPtnNum_para_icon_tbl( opt-1 );
							ptnscax	= getPtnScale_para_icon_tbl( opt-1, 100 );

							// 最大値取得
							opt_max = wep_option_lv_max( app, opt );
							lv = get_wep_param( app, param_idx, 2+i );
						}
						draw_ptn_sub( app, ptnnum, x-6+i*mess_tbl[mode], y, ptnscax, ptnscax, 0 );

						// 文字の大きさ指定
						fontsize = setFont( 0, 20 );

						//---------------------------------------------------------------------
						// Lv値
						//---------------------------------------------------------------------

						if( img >= KEY_DIR_13 && img <= KEY_DIR_15 ){
							// A previewed rank is drawn in the pending colour instead of white.
							if( opt == 0 ){
								__setColor( app, 0xb7ee );
							}
							drawString_sub( app, skill_lank[ lv > 25 ? ( lv > 50 ? 2 : 1 ) : 0 ], x+42-10+i*mess_tbl[mode], y+2, 8 );
						}else{
							draw_kazu_str_sub( app, lv, 1, x+30+12+i*mess_tbl[mode], y+2, 0, 8, 10 );
						}

						// 計算中
						if( img < KEY_DIR_13 || img > KEY_DIR_15 ){
							__setColor( app, 0xb7ee );
							if( app.slot_param_lv[i] > 0 && lv < opt_max  ){
								if( app.slot_param_lv[i]+lv > opt_max ){
									lv = opt_max - lv;
								}else{
									lv = app.slot_param_lv[i];
								}
								drawString_sub( app, "+", x+82-30+i*mess_tbl[mode], y+2, 8 );
								draw_kazu_str_sub( app, lv, 1, x+82+i*mess_tbl[mode], y+2, 0, 8, 10 );
							}
						}

						// 文字の大きさを戻す
						setFont( 0, fontsize );
					}
				}else if( mode == 6 ){
					// Chooses which entry of app.gousei_slot_param this slot shows, starting from
					// pwx: a slot with its own type uses that type, and an empty slot uses the
					// entry's type. A type whose maximum is 25 that an earlier slot already showed
					// is passed over, moving pwx on; rank types and type 0 never are. The loop
					// ends at the first usable entry or at the end of the list.
					do {
						prev = 1;
						if( opt != 0 ){
							img = opt;
						}else{
							img = app.gousei_slot_param[pwx];
						}

						// 上位があるもの
						if( wep_option_lv_max( app, img ) == 25 ){
							for( j=0; j<4; j++ ){
								if( pre_opt_idx_tbl[j] == img ){
									prev = 0;
									break;
								}
							}
							if( prev == 0 ){
								pwx ++;
							}
						}
					} while( prev == 0 && pwx < app.gousei_slot_param.Length );

					// 残っていれば
					if( pwx < app.gousei_slot_param.Length ){

						// 属性ありの場合
						if( opt != 0 || app.gousei_slot_param_lv[pwx] > 0 ){

							// 枠
							sub_window_draw( app, x+i*mess_tbl[mode], y, 98, 1 );

							// ステータス開始
							__setColor( app, 0xffffff );
							setShadowColor( app, 0 );

							// An empty slot shows the entry's type; its level stays 0 unless it is
							// a rank type, which shows the entry's level.
							if( opt == 0 ){
								// ハート
								ptnnum	= getPtnNum_para_icon_tbl( app.gousei_slot_param[pwx]-1 );
								ptnscax	= getPtnScale_para_icon_tbl( app.gousei_slot_param[pwx]-1, 100 );

								// 最大値取得
								opt_max = wep_option_lv_max( app, app.gousei_slot_param[pwx]);

								// LV
								lv = 0;
								img = app.gousei_slot_param[pwx];
								if( img >= KEY_DIR_13 && img <= KEY_DIR_15 ){
									lv = app.gousei_slot_param_lv[pwx];
								}
							}else{
								// ハート(属性情報)
								ptnnum	= getPtnNum_para_icon_tbl( opt-1 );
								ptnscax	= getPtnScale_para_icon_tbl( opt-1, 100 );

								// 最大値取得
								opt_max = wep_option_lv_max( app, opt );
								lv = get_wep_param( app, param_idx, 2+i );
								img = opt;
							}
							draw_ptn_sub( app, ptnnum, x-6+i*mess_tbl[mode], y, ptnscax, ptnscax, 0 );

							// 文字の大きさ指定
							fontsize = setFont( 0, 20 );

							//---------------------------------------------------------------------
							// Lv値
							//---------------------------------------------------------------------

							if( img >= KEY_DIR_13 && img <= KEY_DIR_15 ){
								if( opt == 0 ){
									__setColor( app, 0xb7ee );
								}
								drawString_sub( app, skill_lank[ lv > 25 ? ( lv > 50 ? 2 : 1 ) : 0 ], x+42-10+i*mess_tbl[mode], y+2, 8 );
							}else{
								draw_kazu_str_sub( app, lv, 1, x+30+12+i*mess_tbl[mode], y+2, 0, 8, 10 );
							}

							// 計算中
							if( img < KEY_DIR_13 || img > KEY_DIR_15 ){
								__setColor( app, 0xb7ee );
								// Here the entry holds the level to be reached, so the gain is the
								// difference. Example: entry level 18 over current level 12 shows
								// +6, and nothing is shown when the difference is 0 or less.
								if( app.gousei_slot_param_lv[pwx] > 0 && lv < opt_max  ){
									lv = app.gousei_slot_param_lv[pwx] - lv;
									if( lv > 0 ){
										drawString_sub( app, "+", x+82-30+i*mess_tbl[mode], y+2, 8 );
										draw_kazu_str_sub( app, lv, 1, x+82+i*mess_tbl[mode], y+2, 0, 8, 10 );
									}
								}
							}

							// 文字の大きさを戻す
							setFont( 0, fontsize );

							// 効果済みリストに入れておく
							pre_opt_idx_tbl[i] = img;

							pwx ++;
						}
					}
				}else{
					// 武器ウィンドウ
					sub_window_draw( app, x+i*mess_tbl[mode], y, 58, 1 );

					// ハート
					ptnnum	= getPtnNum_para_icon_tbl( opt-1 );
					ptnscax	= getPtnScale_para_icon_tbl( opt-1, 100 );
					draw_ptn_sub( app, ptnnum, x-20+10+i*mess_tbl[mode], y, ptnscax, ptnscax, 0 );

					// 文字の大きさ指定
					fontsize = setFont( 0, 20 );

					__setColor( app, 0xffffff );
					if( opt >= KEY_DIR_13 && opt <= KEY_DIR_15 ){
						lv = get_wep_param( app, param_idx, 2+i );
						drawString_sub( app, skill_lank[ lv > 25 ? ( lv > 50 ? 2 : 1 ) : 0 ], x+42-10+i*mess_tbl[mode], y+2, 8 );
					}else{
						draw_kazu_str_sub( app, get_wep_param( app, param_idx, 2+i ), 1, x+30+12+i*mess_tbl[mode], y+2, 0, 8, 10 );
					}

					// 文字の大きさを戻す
					setFont( 0, fontsize );
				}
			}
		}
	}

	//------------------------------------------------------------------------------------------
	// 武器リストセット
	// chr=装備キャラ（片手に入れるケース２つ手に入れるケース）
	//   -1=プレイヤ１、キャラ他
	// sel_list_idx=選択武器リストインデックス（特殊武器合成で使っている）
	//				初期値150
	// mode=0片手武器、1片手武器（神探し追加）、2両手武器　－１＝スロット空きがあるチェックを行わない
	// result=武器リストの数、武器リストにワーク番号を格納
	//    両手武器の場合は--でスキップ
	//------------------------------------------------------------------------------------------

	private void wep_list_set2( gameSystem.GameLib app, int chr, int sel_list_idx, int mode, int duplicate = 0 ){

		// Fills app.shop_item_list for a weapon pick, with app.mnuMax ending as the entry count.
		// It first adds the markers 9998, 9997 and 9999 when items 73, 86 and 87 are held (not
		// with negative mode), then held list indices of weapons for character chr other than
		// sel_list_idx. With mode 0 or more, mode goes to chk_wep_slot_lv as slot_type, with
		// sel_list_idx as the base, so only weapons that can still give the base an option are
		// kept; mode -1 keeps them all.
		int a;
		int						i;
		int		se = 0;
		int			item;
		int[,]	wep_list_chk_tbl = {{0,5},{1,4},{2,3}};

		// リストを作成
		app.mnuMax = 0;

		// se ends as the number of markers added, so wep_sort_list starts after them whichever
		// subset is held.
		if( mode >= 0 && get_have_item_num( app, 73, 0, 0 ) > 0 ){
			app.shop_price_list[app.mnuMax] = 0;
			app.shop_item_list[app.mnuMax ++] = 9998;
			se = app.mnuMax;
		}
		if( mode >= 0 && get_have_item_num( app, 86, 0, 0 ) > 0 ){
			app.shop_price_list[app.mnuMax] = 0;
			app.shop_item_list[app.mnuMax ++] = 9997;
			se = app.mnuMax;
		}
		if( mode >= 0 && get_have_item_num( app, 87, 0, 0 ) > 0 ){
			app.shop_price_list[app.mnuMax] = 0;
			app.shop_item_list[app.mnuMax ++] = 9999;
			se = app.mnuMax;
		}

		// 表示リスト作成
		if( sel_list_idx < 150 ){
			// Row chr of wep_list_chk_tbl begins with chr itself, so chr keeps its value; it must
			// be 0-2.
			i = chr; chr = wep_list_chk_tbl[i,0];
		}else{
			i = chr; chr = wep_list_chk_tbl[i,0];
		}
		for( a=0; a<150; a++ ){
			if( sel_list_idx >= 150 || sel_list_idx != a ){
				if( app.scr_hensu[1740+a] != -1 ){
					// 空きをチェック
					if( mode >= 0 && !chk_wep_slot_lv( app, a, mode, 1, sel_list_idx, duplicate ) ){
						continue;
					}
					// Column 3 of item_dat_tbl is a bit mask of characters. The weapon is listed
					// when bit chr is set and it is not item 106. Example: mask 63 sets bits 0-5,
					// while mask 32 sets only bit 5.
					item = (app.scr_hensu[1740+a] & 0xff) + 100;

					// 対象キャラの装着装備の種別と合致していれば
					if( ( item_dat_tbl[item][3] & (1<<chr) ) != 0 && item != 106 ){	// 再生の剣改は武器に出ない
						app.shop_price_list[app.mnuMax] = 0;
						app.shop_item_list[app.mnuMax ++] = (short)a;
					}
				}
			}
		}

		// ソート
		wep_sort_list( app, app.shop_item_list, se, app.mnuMax );
	}

	//------------------------------------------------------------------------------------------
	// 合成用武器リスト作成
	//------------------------------------------------------------------------------------------

	private void wep_list_set3( gameSystem.GameLib app, int chr, int sel_list_idx ){

		// Builds the synthesis pick list in app.shop_item_list: a 9999 marker when item 87 is
		// held, followed by the item numbers in item_tbl that are held. se keeps the marker out of
		// the sort.
		int						i;
		int		se = 0;
		int[]	item_tbl = new int[5];

		// リストを作成
		app.mnuMax = 0;

		if( get_have_item_num( app, 87, 0, 0 ) > 0 ){
			app.shop_price_list[app.mnuMax] = 0;
			app.shop_item_list[app.mnuMax ++] = 9999;
			se = app.mnuMax;
		}

		for( i=0; i<item_tbl.Length; i++ ){
			if( get_have_item_num( app, item_tbl[i], 0, 0 ) > 0 ){
				app.shop_price_list[app.mnuMax] = 0;
				app.shop_item_list[app.mnuMax ++] = (short)item_tbl[i];
			}
		}

		// ソート
		wep_sort_list( app, app.shop_item_list, se, app.mnuMax );
	}

	//------------------------------------------------------------------------------------------
	// 武器リストセット
	// chr=装備キャラ（片手に入れるケース２つ手に入れるケース
	//   -1=プレイヤ１、キャラ他
	//------------------------------------------------------------------------------------------

	private void wep_list_set( gameSystem.GameLib app, int chr ){

		// Fills app.have_item_list with equipped weapons first, stored as 150 plus the character,
		// then held list indices. For chr 0-2 the equipped candidates are the two characters in
		// row chr of wep_list_chk_tbl that btl_narabi_idx_get2 finds. For chr -1 they are the
		// characters listed in scr_hensu[269..274], skipping -1. Only equipped items from 100 to
		// 219 count.
		int a;
		int						i;
		int		se;
		int			item;
		int				start;
		int[,]	wep_list_chk_tbl = {{0,5},{1,4},{2,3}};
		int[][]		dat_tbl = new int[][]{new int[2],new int[2],new int[2],new int[2],new int[2],new int[2]};

		// リストを作成
		app.have_item_list_max = 0;
		if( chr != -1 ){
			start = chr;
			for( i=0; i<2; i++ ){
				chr = wep_list_chk_tbl[start,i];
				if( app.scr_hensu[514+chr] >= 100 && app.scr_hensu[514+chr] < 220 ){
					if( btl_narabi_idx_get2( app, chr ) != -1 ){
						if( dat_tbl[chr][0] == 0 || app.scr_hensu[dat_tbl[chr][0]] >= dat_tbl[chr][1] ){
							// 戦闘に参加しているキャラのみ
							app.have_item_list[ app.have_item_list_max ++ ] = (short)(150+chr);
						}
					}
				}
			}
			// After the loop, chr is reset to the first character of the pair so the held filter
			// below tests that character's bit; chr -1 lists every held weapon.
			chr = wep_list_chk_tbl[start,0];
		}else{
			for( i=0; i<6; i++ ){
				if( app.scr_hensu[269+i]!= -1 && app.scr_hensu[514+app.scr_hensu[269+i]] >= 100 && app.scr_hensu[514+app.scr_hensu[269+i]] < 220 ){
					if( dat_tbl[app.scr_hensu[269+i]][0] == 0 || app.scr_hensu[dat_tbl[app.scr_hensu[269+i]][0]] >= dat_tbl[app.scr_hensu[269+i]][1] ){
						// 戦闘に参加しているキャラのみ
						app.have_item_list[ app.have_item_list_max ++ ] = (short)(150+app.scr_hensu[269+i]);
					}
				}
			}
		}
		// se marks where the held entries begin, so only they are sorted and the equipped ones
		// stay in front.
		se = app.have_item_list_max;
		for( a=0; a<150; a++ ){
			if( app.scr_hensu[1740+a] != -1 ){
				item = (app.scr_hensu[1740+a]&0xff)+100;
				// 対象キャラの装着装備の種別と合致していれば
				if( chr == -1 || ( item_dat_tbl[item][3] & (1<<chr) ) != 0 ){
					app.have_item_list[ app.have_item_list_max ++ ] = (short)a;
				}
			}
		}

		// ソート
		wep_sort_list( app, app.have_item_list, se, app.have_item_list_max );
	}

	//------------------------------------------------------------------------------------------
	// リストをソートさせる
	// list=ソートさせるリスト
	// start_idx=武器リスト中の手持ち武器の先頭位置
	// sort_max=ソートの終了位置
	//------------------------------------------------------------------------------------------

	private void wep_sort_list( gameSystem.GameLib app, short[] list, int start_idx, int sort_max ){

		// Orders list[start_idx..sort_max) of held indices in three passes. It gathers the
		// distinct items (low bytes) in first-seen order, orders them by
		// get_soubi_item_narabi_idx, and builds list_wk with each item's entries kept together and
		// ordered. It then writes the groups back in item order. Every entry in the range must be
		// a held index, because scr_hensu[1740+entry] is read.
		int		i;
		int	item;
		int		j;
		int			k;
		int				l;
		int			m;
		int			n;
		int					mode_idx = 0;
		int[]				item_no_tbl	= new int[150];
		System.Collections.Generic.List<short>				list_wk;

		list_wk = new System.Collections.Generic.List<short>(150);

		i = start_idx;
		while(i < sort_max)
		{
            // 武器種別を登録
            for (j = 0; j < 150; j++)
            {
                // ソート用テーブルに上にあるか、ソート用テーブルが見つからなかった
                if (j == mode_idx || item_no_tbl[j] == (short)(app.scr_hensu[1740 + list[i]] & 0xff))
                {
                    // j reaching mode_idx means the item has not been seen yet, so it is added at
                    // the end of the table.
                    if (j == mode_idx)
                    {
                        item_no_tbl[j] = (short)(app.scr_hensu[1740 + list[i]] & 0xff);
                        mode_idx++;
                    }
                    break;
                }
            }
			i += 1;
		}

		// 名前でソートする
		i = 0;
		while(i < mode_idx)
		{
			// Exchange sort by ascending get_soubi_item_narabi_idx of item plus 100; only the
			// mode_idx distinct items take part.
			for( j=i+1; j<mode_idx; j++ ){
				if( get_soubi_item_narabi_idx( app, item_no_tbl[i]+100 ) > get_soubi_item_narabi_idx( app, item_no_tbl[j]+100 ) ){
					k = item_no_tbl[i];item_no_tbl[i] = item_no_tbl[j];item_no_tbl[j] = k;
				}
			}
			i += 1;
		}

		for( i=start_idx; i<sort_max; i++ ){

			item = (app.scr_hensu[1740+list[i]] & 0xff);

			// 検索
			m = list_wk.FindLastIndex( (short list_idx) => {
				return( (app.scr_hensu[1740+list_idx] & 0xff) == item );
			} );
			// The first entry of an item opens a new group at the end of list_wk.
			if( m == -1 ){
				list_wk.Add( list[i] );
			}else{
				// スロット数が多い奴が前で、スロット数が同じなら、HP+が大きい奴が前
				k = get_wep_slot_num( app, (short)((app.scr_hensu[1740+list[i]]>>8)&0xff) );
				l = get_wep_param( app, (short)((app.scr_hensu[1740+list[i]]>>8)&0xff), 1 );

				// 挿入する位置を取得
				n = list_wk.FindIndex( (short list_idx) => {
					return( (app.scr_hensu[1740+list_idx] & 0xff) == item );
				} );
				// Walks back from the last member and inserts just after the first one that beats
				// the new entry on slot count, or on param 1 when the counts are equal. If none
				// beats it, it goes to the front of its group.
				for( j=m; j>=n; j-- ){
					if( k < get_wep_slot_num( app, (short)((app.scr_hensu[1740+list_wk[j]]>>8)&0xff) ) ||
						( k == get_wep_slot_num( app, (short)((app.scr_hensu[1740+list_wk[j]]>>8)&0xff) ) &&
						    l < get_wep_param( app, (short)((app.scr_hensu[1740+list_wk[j]]>>8)&0xff), 1 ) ) ){
						list_wk.Insert( j+1, list[i] );
						break;
					}
				}
				// j falls below n only when no member of the group beats the new entry.
				if( j < n ){
					list_wk.Insert( n, list[i] );
				}
			}
		}

		// コピー
		j = 0;
		// Copies the groups back from start_idx in the sorted item order; j counts entries written
		// and ends at sort_max minus start_idx.
		for( i=0; i<mode_idx; i++ ){

			// 検索
			m = list_wk.FindIndex( (short list_idx) => {
				return( (app.scr_hensu[1740+list_idx] & 0xff) == item_no_tbl[i] );
			} );
			if( m >= 0 ){
				while( list_wk.Count > m && (app.scr_hensu[1740+list_wk[m]] & 0xff) == item_no_tbl[i] ){
					list[start_idx+j] = list_wk[m];
					m ++;
					j ++;
				}
			}
		}
	}

	//------------------------------------------------------------------------------------------
	// カスタム用アイテムリスト作成
	//------------------------------------------------------------------------------------------

	private void custom_item_list_set( gameSystem.GameLib app, int mode ){

		// リストを作成
		app.mnuMax = 0;

		// Sets app.mnuMax to 0, so the menu list starts empty for either mode.
		if( mode == 0 ){

		}else if( mode == 1 ){

		}
	}

	//------------------------------------------------------------------------------------------
	// 次のランクまでに必要な経験値の計算
	//------------------------------------------------------------------------------------------

	private int get_wep_next_exp( int atk ){

		// rate grows from 0.5 by 0.5 for each 100 of attack; the product is truncated and then
		// capped at 999. Examples: attack 50 gives rate 0.75 and 37, 100 gives 100, 200 gives 300,
		// and 400 gives 1000, which is capped to 999.
		float	rate	= 0.5f + ((float)atk / 100.0f) * 0.5f;

		int next_exp = (int)(atk * rate * 1.0f);

		if( next_exp > 999 ){
			next_exp = 999;
		}

		return( next_exp );
	}

	//------------------------------------------------------------------------------------------
	// 次のランクに必要な経験値の取得
	//------------------------------------------------------------------------------------------

	private int get_equ_wep_next_exp( gameSystem.GameLib app, int chr ){

		int atk;
		int next_exp;

		// 攻撃値を計算
		atk = get_equ_wep_atk( app, chr, 3 );

		// Converts the equipped weapon's attack, taken from get_equ_wep_atk with mode 3, into
		// experience through get_wep_next_exp.
		next_exp = get_wep_next_exp( atk );

		return( next_exp );
	}

	//------------------------------------------------------------------------------------------
	private int get_equ_wep_next_exp( gameSystem.GameLib app, int chr, int add_lv ){

		int atk;
		int next_exp;

		// 攻撃値を計算
		atk = get_equ_wep_atk( app, chr, 3, add_lv );

		// Same as the two-argument form, with add_lv passed through to get_equ_wep_atk before the
		// conversion.
		next_exp = get_wep_next_exp( atk );

		return( next_exp );
	}

	//------------------------------------------------------------------------------------------
	// 次のランクに必要な経験値の取得
	//------------------------------------------------------------------------------------------

	private int get_have_wep_next_exp( gameSystem.GameLib app, int list_idx ){

		int atk;
		int next_exp;

		// 攻撃値を計算
		atk = get_have_wep_atk( app, list_idx, 3 );

		// list_idx follows get_have_wep_atk's rule: 150 and up for equipped weapons, below that
		// held entries.
		next_exp = get_wep_next_exp( atk );

		return( next_exp );
	}

	//------------------------------------------------------------------------------------------
	private int get_have_wep_next_exp( gameSystem.GameLib app, int list_idx, int add_lv ){

		int atk;
		int next_exp;

		// 攻撃値を計算
		atk = get_have_wep_atk( app, list_idx, 3, add_lv );

		// add_lv is passed to get_have_wep_atk, and its mode 3 result sets the cost through
		// get_wep_next_exp.
		next_exp = get_wep_next_exp( atk );

		return( next_exp );
	}
}
