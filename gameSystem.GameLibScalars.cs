/*
 * Declares the shared scalar state of GameLib as public instance fields: 64-bit input words,
 * screen, map and mini-map geometry, script message counters, menu cursors, battle counters and
 * flags, and a few Unity object references. Nothing here reads or writes them; any code holding a
 * GameLib can change any field at any time, so this file imposes no call order. Every field starts
 * at its type's default (0, false, null, '\0', DateTime.MinValue, or an all-zero Vector3 or
 * Quaternion). The exceptions are the four late counters, which start at 1, and btl_cam_obj, which
 * starts as an empty array.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class gameSystem
{
    public partial class GameLib
    {
        //### リソースロックフラグ ##########################################################
        public sbyte lock_flg;
        /// <summary>
        /// Null until something assigns it. String concatenation treats null as empty, but reading
        /// a member such as Length before assignment throws NullReferenceException.
        /// </summary>
        public string num_str_buff;
        /// <summary>
        /// Signed 16-bit, so it holds -32768 to 32767. Arithmetic on a short is evaluated as int,
        /// so storing a result back here needs an explicit cast that keeps only the low 16 bits.
        /// </summary>
        public short next_not_flip_cnt;

        //### 入力用 ########################################################################
        public string str_buff;             //取得文字列バッファ
        /// <summary>
        /// A 64-bit word. An int mask is widened with sign extension when combined with it, so key
        /// &amp; ~m for a positive int m leaves all 32 upper bits untouched. A hex literal such as
        /// 0x80000000 is typed uint and widens without sign extension.
        /// </summary>
        public Int64 key;                   //入力バッファ
        /// <summary>
        /// Same Int64 width as key, so values copy between key, joy_chk and joy_memo with no cast
        /// and no lost bits.
        /// </summary>
        public Int64 joy_chk;               //JOYパッド入力のクリア用
        public Int64 joy_memo;              //ジョイスティックの入力値を保存（仮想ボタンの保存に使用）
        /// <summary>
        /// Even if raised by one every frame at 60 frames per second, a signed 64-bit counter would
        /// take far longer than any play session to reach its maximum of 9,223,372,036,854,775,807.
        /// </summary>
        public Int64 joyCnt;                //保持入力カウンタ
        public Int64 joyCntPad;             //パッド入力データ
        public Int64 joyCntPadCnt;           //パッド入力データ
        public Int64 joyPad;                //パッド入力データ
        public Int64 joySripKey;            //パッド入力データ00
        public Int64 joy_mem;               //オプション用パッド
        /// <summary>
        /// Int32 rather than the Int64 used by the input words around it, and it reads 0 on a
        /// freshly created GameLib.
        /// </summary>
        public Int32 _not_key_cnt;           //スワイプ入力後の保持ボタンの誤入力連打を防ぐ
        /// <summary>
        /// _joyOld and the later joyOld are two separate fields whose names differ only by the
        /// leading underscore. Writing one never updates the other.
        /// </summary>
        public Int64 _joyOld;                //前フレームのボタン
        /// <summary>
        /// fontHeight and fonty are plain Int32 values that start at 0. Nothing in this declaration
        /// keeps them positive or related to each other.
        /// </summary>
        public Int32 fontHeight;             //文字の大きさ(縦)        
        public Int32 fonty;                  //縦の演算後、桁

        /// <summary>
        /// An Int32 rather than a bool, so it can hold values other than 0 and 1. It reads 0 until
        /// assigned.
        /// </summary>
        public Int32 endFlg;                 //アプリケーションを終了してよいか判定
        public Int32 _cur_before;            //before
        public Int32 menu_one_select_cnt;        //1プッシュに対して一回だけ選択するようにしとくチェック
        /// <summary>
        /// _offwidth and _offheight are distinct from offWidth and offHeight further down. The
        /// names differ only in underscore and capitalisation, and each pair keeps its own values.
        /// </summary>
        public Int32 _offwidth;              //オープンウィンドサイズ（横幅）
        public Int32 _offheight;             //オープンウィンドサイズ（縦幅）
        public Int32 bold_flg;               //太字チェック
        public Int32 bold_col;               //太字色
        public Int32 bold_flg_type;          //太字タイプ
        /// <summary>
        /// width and height are independent of scrn_width and scrn_height declared later. Changing
        /// one pair leaves the other as it was.
        /// </summary>
        public Int32 width;                  //横幅
        public Int32 height;                 //縦幅
        public Int32 _sensor_pause_flg;      //レジューム復帰処理色々
        /// <summary>
        /// _pause_flg, Pause_flg, key_pause_flg, btl_pause_flg and pause_bgm_flg are five separate
        /// fields. C# is case sensitive, so _pause_flg and Pause_flg never share storage.
        /// </summary>
        public Int32 _pause_flg;             //レジューム復帰処理色々
        /// <summary>
        /// Two independent signed 64-bit values. Nothing here gives them a starting value other
        /// than 0.
        /// </summary>
        public Int64 srnd_num;
        public Int64 srnd2_num;
        public Int32 vib_cnt;
        /// <summary>
        /// Unsigned 8-bit, covering 0 to 255. In an unchecked context, subtracting 1 from 0 wraps
        /// to 255 instead of going negative.
        /// </summary>
        public byte game_end_flg;
        /// <summary>
        /// Also a byte, so it can never hold a negative index; it reads 0 until assigned.
        /// </summary>
        public byte end_idx;
        public Int32 scr_msg_draw_chk;
        public Int32 scr_msg_record;         //前回の画面を残しておく為
        /// <summary>
        /// Null until assigned, like every string field in this class. Comparing it with == to a
        /// literal returns false while it is null and does not throw.
        /// </summary>
        public string keep_scr_name;
        /// <summary>
        /// These two are Int16, while scr_msg_idx is Int32. Copying an index from there needs a
        /// cast that keeps the low 16 bits, so 40000 would become -25536.
        /// </summary>
        public Int16 scr_keep_msg_idx;
        public Int16 scr_keep_msg_idx2;
        /// <summary>
        /// key_zero_cnt and the three *_key_zero_cnt_time fields are separate Int32 values that all
        /// start at 0.
        /// </summary>
        public Int32 key_zero_cnt;           //スクリプトAPI　実行中　入力防止
        public Int32 key_zero_cnt_time;
        public Int32 spc_key_zero_cnt_time;
        public Int32 not_key_zero_cnt_time;
        /// <summary>
        /// scr_msg_draw_cnt_old has the same Int32 type as scr_msg_draw_cnt, so copying a value
        /// between them loses nothing.
        /// </summary>
        public Int32 scr_msg_draw_cnt;
        public Int32 scr_msg_draw_cnt_old;
        public Int32 not_scr_msg_draw_cnt;

        /// <summary>
        /// scr_msg_draw_flg_cnt and its _max companion are separate Int32 fields. Nothing here
        /// stops the count from exceeding the max.
        /// </summary>
        public Int32 scr_msg_draw_flg_cnt;
        public Int32 scr_msg_draw_flg_cnt_max;
        /// <summary>
        /// A byte, so the flag can take 256 distinct values from 0 to 255.
        /// </summary>
        public byte rireki_disp_flg;
        public Int32 keep_scr_name_idx;

        /// <summary>
        /// All of these input words are Int64. Assigning one to the Int32 buffers ONKeyBuff,
        /// KeyBuff or UNKeyBuff needs an explicit cast, which discards bits 32 to 63.
        /// </summary>
        public Int64 joyKeyOld;
        public Int64 joy;
        public Int64 joyTrg;
        public Int64 joyAdd;
        public Int64 joyAddTrg;
        public Int64 joyAddOld;
        public Int64 joy_wait;
        /// <summary>
        /// joyOld, _joyOld and joyKeyOld are three separate 64-bit fields despite their similar
        /// names.
        /// </summary>
        public Int64 joyOld;
        public Int64 next_key_trg;
        /// <summary>
        /// mnuFlg and gamPha are Int32. The later bk_gamPha has the same type, so a backup of
        /// gamPha round-trips exactly.
        /// </summary>
        public Int32 mnuFlg;
        public Int32 gamPha;
        /// <summary>
        /// not_flip_cnt_w has the same Int16 type as not_flip_cnt, so a copy and restore between
        /// them preserves every value from -32768 to 32767.
        /// </summary>
        public Int16 not_flip_cnt;
        public Int16 not_flip_cnt_w;         //not_flip_cntをバックアップ
        public Int16 msg_not_clr_cnt;
        /// <summary>
        /// btl_ply_max, btl_chr_max and player_max are separate fields of different widths (Int16,
        /// Int16 and SByte). Moving a value into player_max keeps only its low 8 bits.
        /// </summary>
        public Int16 btl_ply_max;
        /// <summary>
        /// Unsigned 8-bit counter covering 0 to 255.
        /// </summary>
        public byte reset_cnt;
        public Int32 dialogFlg;          //ダイアログの現在の状硬化保存

        public SByte sys_key_req_hosei_flg;   //システム入力延長
        /// <summary>
        /// Both bools start false and are independent of the Int32 fields _init_flg and init_flg.
        /// </summary>
        public bool gamIniFlg;
        public bool gamIniFlg2;
        /// <summary>
        /// Three more Int64 input words. They have the same width as joy and joyTrg, so masks and
        /// copies between them need no cast.
        /// </summary>
        public Int64 joyOffTrg;
        public Int64 joyNowTrg;
        public Int64 joyJustTrg;

        /// <summary>
        /// The block counts are Int16, but their product is computed as int. For example, 300 * 300
        /// = 90000 is correct as an int, but it needs a cast to be stored in an Int16, and the cast
        /// would turn it into 24464.
        /// </summary>
        public Int16 map_size_x;          //x方向のブロック数
        public Int16 map_size_y;          //y方向のブロック数
        public Int16 map_put_size_x;      //x方向に描画する最大ブロック数
        public Int16 map_put_size_y;      //y方向に描画する最大ブロック数
        /// <summary>
        /// map_cel_size * a block count is also evaluated as int. For example, 64 * 600 = 38400 is
        /// fine there but would wrap to -27136 if written back into any Int16 field here.
        /// </summary>
        public Int16 map_cel_size;        //1ブロックのサイズ
        public Int16 map_cel_line_x;      //1行に表示できる最大ブロック数
        /// <summary>
        /// The mini-map counts are Int16, separate from map_put_size_x and map_put_size_y, so
        /// changing one set does not resize the other.
        /// </summary>
        public Int16 mini_map_put_size_x; //ミニマップに描画する最大ブロック数 x
        public Int16 mini_map_put_size_y; //ミニマップに描画する最大ブロック数 y
        public Int16 mini_map_pos;       //ミニマップの位置
        public SByte mini_map_wait;        //ミニマップ更新のウェイト
        /// <summary>
        /// map_emy_flg is Int16, while map_rewrite_flg and map_reload_flg are Int32. All three
        /// start at 0.
        /// </summary>
        public Int16 map_emy_flg;
        public Int32 map_rewrite_flg;
        public Int32 now_def_cam_type;
        public Int32 map_reload_flg;

        /// <summary>
        /// scr_tobi_flg and scr_loop_flg are Int32 flags that read 0 until set.
        /// </summary>
        public Int32 scr_tobi_flg;
        public Int32 scr_loop_flg;
        public Int32 scr_x;
        public Int32 scr_y;
        /// <summary>
        /// Nothing in these declarations keeps scr_min_x at or below scr_max_x (or the y pair); all
        /// four start at 0 together.
        /// </summary>
        public Int32 scr_min_x;
        public Int32 scr_min_y;
        public Int32 scr_max_x;
        public Int32 scr_max_y;
        public Int32 scr_put_size_x;  //最初の画面以外では使用
        public Int32 scr_put_size_y;  //最初の画面以外では使用

        /// <summary>
        /// map_jamp_flg (bool) and the later map_jump_flg (SByte) are different fields of different
        /// types; the spelling difference is the only thing separating them.
        /// </summary>
        public bool map_loop_worp_flg;
        public bool map_jamp_flg;
        /// <summary>
        /// The per-step offsets and next positions are Int16, so a position built from them must
        /// stay within -32768 to 32767 to be stored here.
        /// </summary>
        public Int16 map_addx;
        public Int16 map_addy;
        public Int16 map_next_x;
        public Int16 map_next_y;
        /// <summary>
        /// SByte covers -128 to 127. Incrementing 127 in an unchecked context yields -128.
        /// </summary>
        public SByte map_mov_cnt;
        /// <summary>
        /// SByte, like map_mov_cnt, so the same -128 to 127 range applies.
        /// </summary>
        public SByte map_ask_flg;
        /// <summary>
        /// Int32 counter. At one increment per frame and 60 frames per second, it would pass
        /// 2,147,483,647 after about 414 days and wrap negative in an unchecked context.
        /// </summary>
        public Int32 map_tim_cnt;
        public SByte enco_chk_flg;        //エンカウントチェック
        public Int32 scr_put_dot_size_x; //実描画サイズ（ピクセルサイズ）
        public Int32 scr_put_dot_size_y; //実描画サイズ（ピクセルサイズ）
        public Int32 scr_ofs_x;          //画面母体の座標
        public Int32 scr_ofs_y;          //画面母体の座標
        /// <summary>
        /// Int32 that starts at 0 on a new GameLib.
        /// </summary>
        public Int32 btl_scr_mode;

        /// <summary>
        /// The mini_scr_* fields mirror the scr_* names but are separate storage. Nothing here
        /// copies values between the two groups.
        /// </summary>
        public Int32 mini_scr_x;
        public Int32 mini_scr_y;
        public Int32 mini_scr_put_size_x;
        public Int32 mini_scr_put_size_y;
        public Int32 mini_scr_put_dot_size_x;
        public Int32 mini_scr_put_dot_size_y;
        /// <summary>
        /// v2_scr_idx and v2_scr_chr are Int32 and read 0 until assigned.
        /// </summary>
        public Int32 v2_scr_idx;
        public Int32 v2_scr_chr;
        /// <summary>
        /// SByte, so a stop count beyond 127 cannot be stored.
        /// </summary>
        public SByte scr_stop_cnt;
        public SByte genFlg;              //エフェクトフラグ
        public SByte delFlg;              //エフェクトフラグ
        public Int32 genCnt;        //エフェクトカウント
        /// <summary>
        /// The three key buffers are Int32, half the width of the Int64 joy words, so only the low
        /// 32 bits of an input word fit.
        /// </summary>
        public Int32 ONKeyBuff;           //「入力キー」保持用バッファ
        public Int32 KeyBuff;             //「入力キー」作業用バッファー
        public Int32 UNKeyBuff;
        /// <summary>
        /// Both gauge fields are Int16.
        /// </summary>
        public Int16 draw_gage_flg;
        public Int16 draw_gage_len;     //HPゲージ表示長

        //### 初期化系 ######################################################################
        public Int32 _init_flg;                  //必ず起動時にTrueチェックすること。
        /// <summary>
        /// Int32. At 60 increments per second it would overflow after roughly 414 days, since
        /// 2,147,483,647 / 60 / 86,400 is about 414.
        /// </summary>
        public Int32 sysTim;

        //### 処理共有ワーク ################################################################
        public Int32 curTim;                     //　カーソル系タイミング共有
        /// <summary>
        /// curTim and curTim2 are independent Int32 timers that start at 0.
        /// </summary>
        public Int32 curTim2;                    //　カーソル系タイミング共有

        //### ゲームモード ################################################################
        public Int32 gamMod;                     //　現ゲームオードを入れるバッファ
        /// <summary>
        /// gamModNext and gamModBack share gamMod's Int32 type, so a mode copies exactly in any
        /// direction among the three.
        /// </summary>
        public Int32 gamModNext;                 //　現ゲームオードを入れるバッファ
        public Int32 gamModBack;                 //　現ゲームオードを入れるバッファ
        /// <summary>
        /// Int32 that reads 0 until an error number is stored.
        /// </summary>
        public Int32 errNum;                     //　エラーメッセージ番号を格納する

        //### シーン次回ワーク #############################################################
        public Int32 bk_gamPha;
        /// <summary>
        /// bk_bgm and bk_bgm2 are separate Int32 slots.
        /// </summary>
        public Int32 bk_bgm;
        public Int32 bk_bgm2;

        /// <summary>
        /// Both strings start null. Code that concatenates them gets an empty part, and code that
        /// dereferences them throws.
        /// </summary>
        public string _jump_url;
        public string _jump_url2;
        //###　ゲームシステム #############################################################
        public Int32 mov_vec;                   //　移動方向
        /// <summary>
        /// mov_vec and mov_joy_old are Int32, unlike the Int64 joy words, so storing an input word
        /// here needs a cast.
        /// </summary>
        public Int32 mov_joy_old;            //　移動方向
        /// <summary>
        /// SByte, while joyCnt is Int64. Assigning joyCnt here keeps only the low 8 bits, so 300
        /// becomes 44.
        /// </summary>
        public SByte joyCnt_cnt;
        /// <summary>
        /// key_stat is Int32; intFlg and _intEve are bools that start false.
        /// </summary>
        public Int32 key_stat;
        public bool intFlg;                 //フラグ指定
        public bool _intEve;

        //### キャラクター処理 #############################################################
        public Int32 now_col;            //　表示色
        /// <summary>
        /// now_col, huti_col and shadow_col are three separate Int32 colour values, all 0 until
        /// set.
        /// </summary>
        public Int32 huti_col;           //　縁色
        public Int32 shadow_col;           //　影色

        //### OPENGL ### メニューで使用できる機能一覧
        public Int32 paint_flg; //この下で使われる機能
        /// <summary>
        /// paint_flg and paint_mode are Int32; now_not_flip_flg is a bool. Pause_flg here is
        /// distinct from _pause_flg declared earlier.
        /// </summary>
        public Int32 paint_mode; //この下で使われる機能
        public bool now_not_flip_flg; //この下で使われる機能
        public Int32 Pause_flg;
        public Int32 ret_title;

        //###　システム稼働色々 #############################################################
        public SByte paint_sub_flg;
        /// <summary>
        /// Six SByte flags, each limited to -128 to 127 and starting at 0.
        /// </summary>
        public SByte spr_trew_flg;
        public SByte key_pause_flg;
        public SByte quick_save_flg;          //クイックセーブのロード再開を保存が終わるまで停止
        public SByte quick_save_cansel;       //クイックセーブのロード再開を保存が終わるまで停止
        public SByte dialog_disp_flg;

        //### オートバトル色々 #############################################################
        public Int32 btl_pause_flg;     //戦闘オートモード停止フラグ

        //### ダイアログ #############################################################
        public Int32 dia_sub_str_col_num;     //サブ文字列の色変更
        /// <summary>
        /// dia_str_col_num and diaTim are Int32, alongside dia_sub_str_col_num.
        /// </summary>
        public Int32 dia_str_col_num;
        public Int32 diaTim;

        //### セレクト #############################################################
        public Int32 selNum;     //ダイアログキャンセル制御
        /// <summary>
        /// Each bk_sel* field has the same Int32 type as its partner, so saving and restoring
        /// selNum, selMax, selVec, selXlen and selLoopMode preserves every value.
        /// </summary>
        public Int32 bk_selNum;     //ダイアログキャンセル制御
        public Int32 selMax;     //セレクトの最大値
        public Int32 bk_selMax;     //セレクトの最大値
        public Int32 selVec;     //縦か横か
        public Int32 bk_selVec;     //縦か横か
        public Int32 selXlen;     //セレクトの実幅
        public Int32 bk_selXlen;     //セレクトの実幅
        /// <summary>
        /// selLoopMode and bk_selLoopMode have no initialiser, so both read 0 until set.
        /// </summary>
        public Int32 selLoopMode;
        public Int32 bk_selLoopMode;
        public Int32 selOpt;     //オプション切り替え
        /// <summary>
        /// selOptSta and menu_sel are plain Int32 fields that start at 0.
        /// </summary>
        public Int32 selOptSta;
        public Int32 menu_sel;

        //### エフェクト ##################################################################
        //### スノー　パーティクル ########################################################
        public byte farm_efe_set;

        //### サウンド ####################################################################
        public Int32 snd_wait;
        /// <summary>
        /// snd_wait and pause_bgm_flg are Int32 and start at 0.
        /// </summary>
        public Int32 pause_bgm_flg;

        //### ローディング ################################################################
        public Int32 vib_time_cnt;

        //### プレイ時間カウント　####################################################
        public Int32 offWidth;           //オープンウィンドサイズ（横幅）
        /// <summary>
        /// offHeight pairs with offWidth. Both are independent of _offwidth and _offheight.
        /// </summary>
        public Int32 offHeight;           //オープンウィンドサイズ（縦幅）


        //###　パフォーマンス計測用 #############################################################
        public System.Int64 startGameTime;
        /// <summary>
        /// System.Int64 is the same type as long, so these can hold a value such as DateTime.Ticks
        /// without truncation.
        /// </summary>
        public System.Int64 suspendTime;

        //### ライティング ################################################################
        public bool snow_btl_map_flg;
        //##########> オブジェクト　カレント
        public Light d_light;
        /// <summary>
        /// Unity object fields start null. Unity overloads == so that a destroyed object compares
        /// equal to null, but the ?. operator and "is null" bypass that overload.
        /// </summary>
        public Light s_light;
        public GameObject light_obj;
        /// <summary>
        /// light_obj and slight_obj are GameObject references, separate from the Light components
        /// d_light and s_light above.
        /// </summary>
        public GameObject slight_obj;
        //##########> シャドウ描画テクスチャ

        public Int32 draw_tex_scale;
        //### セーブ製作者用 #87550より開始
        public sbyte taiken_save_flg;
        //### #89721
        public Int32 sftKeyChg; //---- 左右シフト入力on
        /// <summary>
        /// Each sftKeyChg field has a bk_ copy of the same Int32 type. The sftKeyNum fields have no
        /// backup counterpart.
        /// </summary>
        public Int32 sftKeyNum;
        public Int32 sftKeyChg2; //---- 左右シフト入力on
        public Int32 sftKeyNum2;
        public Int32 bk_sftKeyChg;
        public Int32 bk_sftKeyChg2;
        /// <summary>
        /// shpFlg, datLodFlg and ttlDsp are SByte and start at 0.
        /// </summary>
        public SByte shpFlg; //---- 左右シフト入力on
        public SByte datLodFlg; //---- システムロード時に主の名前をいれる
        public SByte ttlDsp;
        //### #100353 PS4タッチボタンVOL用

        //### #101414　演出用地形データ差し替え
        public bool cut_cen_data_flg;
        /// <summary>
        /// SByte, unlike the bool cut_cen_data_flg above.
        /// </summary>
        public SByte cut_cancel_flg;

        /// <summary>
        /// A bool that reads false until set.
        /// </summary>
        public bool map_op_del_flg;

        //### #102799　ストアから最新版を導入したかどうかを判定する
        public SByte get_res_mode;
        /// <summary>
        /// Both get_res_mode fields are SByte.
        /// </summary>
        public SByte get_res_mode_idx;

        //### #103246
        public Int32 efe_draw_time;
        /// <summary>
        /// The efe_* timers, flags and background numbers are all Int32 and independent of one
        /// another; no initialiser links their start values.
        /// </summary>
        public Int32 efe_draw_st_time;
        public Int32 efe_fade_draw_time;
        public Int32 efe_fade_draw_st_time;
        public Int32 efe_fade_draw_next_bg;
        public Int32 efe_draw_flg;
        public Int32 efe_fade_draw_flg;
        public Int32 efe_draw_spd;
        public Int32 efe_draw_next_bg;
        public Int32 efe_draw_key_wait;

        //### #104677　空間　ゲーム終了画面削除
        public Int16 map_effect_mode;
        public Int16 draw_req_alpha; //---- galaxy用　マップ上のアルファを操作する変数 

        //### #106829 ガチャ　スキル解放　エッグ卵作り
        public Int32 credit_timer; //---- クレジット
        /// <summary>
        /// credit_timer and credit_idx are Int32, while the two credit_img indices are SByte and
        /// limited to 127.
        /// </summary>
        public Int32 credit_idx; //---- クレジット
        public SByte credit_img_idx;
        public SByte credit_img_idx2;

        //### #152741
        public Int32 mapNum;
        /// <summary>
        /// mapNum, fldNum and plaNum are Int32. OldmapNum, declared much later, is a separate field
        /// of the same type.
        /// </summary>
        public Int32 fldNum;
        public Int32 plaNum;

        //### #154864
        public SByte proPha;
        /// <summary>
        /// proPha and the pro_img_* indices are SByte (-128 to 127), while pro_fill_ht and
        /// pro_str_idx are Int16.
        /// </summary>
        public Int16 pro_fill_ht;
        public Int16 pro_str_idx;
        public SByte pro_img_pha_idx;
        public SByte pro_img_idx;
        public SByte pro_img_old_idx;

        //### #167232
        public Int32 shop_all_price; //---- ショップに並んでるアイテムをすべて買う場合の合計額

        //### #167232
        public SByte datIni;
        /// <summary>
        /// semi_auto_msg starts null. have_item_list_max and now_list_cnt_max are Int16 counts.
        /// </summary>
        public string semi_auto_msg;
        public Int16 have_item_list_max;
        public Int16 now_list_cnt_max;

        //### #204436 コンティニュー
        public SByte continue_flg;

        /// <summary>
        /// SByte, separate from continue_flg above.
        /// </summary>
        public SByte con_mst_flg;

        //### #227664
        public SByte worpFlg; //---- ワープ稼働チェック
        public Int32 worpPosX; //---- ワープ座標x
        public Int32 worpPosY; //---- ワープ座標y
        public Int32 worpPosZ; //---- ワープ座標z
        /// <summary>
        /// worpMuki and worpWalk are SByte, while the positions and worpMap are Int32. worpMuki2
        /// and worpWalkOld further down are separate sbyte fields.
        /// </summary>
        public SByte worpMuki;
        public Int32 worpMap;
        public SByte worpWalk;
        public SByte map_worp_cnt; //---- ラストマップワープ
        public SByte map_worp_make_flg; //---- ラストマップワープ

        //### #240615
        public SByte help_idx;
        /// <summary>
        /// help_idx and help_sub_idx are SByte; help_idx_sta is Int16, with a backup
        /// help_idx_sta_bk of the same type declared later.
        /// </summary>
        public SByte help_sub_idx;
        public Int16 help_idx_sta;

        //### #253834 #233906
        public Int16 save_item_hp;
        /// <summary>
        /// The saved values are Int16, so an hp above 32767 cannot be held here without wrapping.
        /// </summary>
        public Int16 save_item_hp_max;
        public Int16 save_item_stat;
        public Int16 save_item_chr_idx;
        /// <summary>
        /// SByte flag that starts at 0.
        /// </summary>
        public SByte clr_save_flg;

        /// <summary>
        /// Declared on one line, scrn_width and scrn_height are both Int32 and both start at 0.
        /// </summary>
        public Int32 scrn_width, scrn_height;

        //### #266148
        public Int32 k_skl_idx;
        /// <summary>
        /// k_skl_idx and bh_item_list_max are Int32; the two btbg_kousei_tbl indices are SByte.
        /// </summary>
        public Int32 bh_item_list_max;
        public SByte btbg_kousei_tbl_idx;
        public SByte btbg_kousei_tbl_sub_idx;

        /// <summary>
        /// The name_input_* fields are Int16, except name_input_end_chk, which is SByte.
        /// </summary>
        public Int16 input_chr_no;
        public Int16 name_input_idx;
        public Int16 name_input_mode;
        public Int16 name_input_end;
        public Int16 name_input_csr_x;
        public Int16 name_input_csr_y;

        public Int16 name_input_on_flg;
        public Int16 name_input_cnt;

        public SByte name_input_end_chk;

        /// <summary>
        /// Null until assigned. Reading Length or indexing it beforehand throws
        /// NullReferenceException.
        /// </summary>
        public byte[] monster_all_data;
        /// <summary>
        /// efe_wait_pha is SByte; the three efe_wait_worp values are Int16.
        /// </summary>
        public SByte efe_wait_pha;
        public Int16 efe_wait_worp_muki;
        public Int16 efe_wait_worp_x;
        public Int16 efe_wait_worp_y;

        //### #271167 戦闘システム
        public SByte ply_stat_draw_flg;
        /// <summary>
        /// ply_stat_draw_flg and gage_disp_flg are SByte, while the atk_hit_draw flags and their
        /// _chk copies are four independent bools.
        /// </summary>
        public SByte gage_disp_flg;
        public bool atk_hit_draw_flg;
        public bool atk_hit_draw_flg2;

        public bool atk_hit_draw_flg_chk;
        public bool atk_hit_draw_flg_chk2;

        /// <summary>
        /// SByte, so at most 128 non-negative camera numbers (0 to 127) fit.
        /// </summary>
        public SByte camera_num;

        /// <summary>
        /// efe_cam_idx and efe_cam_time are Int32.
        /// </summary>
        public Int32 efe_cam_idx;
        public Int32 efe_cam_time;

        public Int16 trans_mode;

        public Int32 nearest_mode; //---- 0：何も時　1：cullface解除　2：カメラ差し替え
        /// <summary>
        /// color_kye_mode is Int16; logo_idx, logo_cnt and fade_cnt are Int32; fade_read_flg starts
        /// false.
        /// </summary>
        public Int16 color_kye_mode;
        public Int32 logo_idx;
        public Int32 logo_cnt;
        public Int32 fade_cnt;
        public bool fade_read_flg;

        /// <summary>
        /// A float has a 24-bit significand. Near 86,400 the spacing between representable values
        /// is 0.0078125, so adding very small per-frame deltas to a large total loses precision.
        /// </summary>
        public float logoTime;
        public Int32 sync_time;

        /// <summary>
        /// init_flg and _init_flg are separate Int32 fields; setting one leaves the other at its
        /// own value.
        /// </summary>
        public Int32 init_flg;
        public Int32 srnd_push_idx;
        /// <summary>
        /// Int16, unlike the neighbouring Int32 srnd_push_idx.
        /// </summary>
        public Int16 recordstore_err;



        //---- #350755
        public Int32 crc_table_computed;

        //### #364150
        public Int32 gamPhaMem; //---- このワークは　関数の先頭での現在の値を保存すること　自動的にメモリから消去します

        //### エリアデバッグ
        public Int32 debIdx;
        /// <summary>
        /// The deb* fields are all Int32 and start at 0 on every new GameLib.
        /// </summary>
        public Int32 debExpFlg;
        public Int32 debSklExpFlg;
        public Int32 debBSklExpFlg;
        public Int32 debBtlFlg;
        public Int32 debGldNum;
        public Int32 debBsklNum;
        public Int32 debComIdx;
        public Int32 debRituMax;
        public Int32 debItemMax;
        public Int32 debIdxSta;
        public Int32 debAtrFlg;
        /// <summary>
        /// player_walk_end_flg has a same-typed Int32 companion, player_walk_end_flg_bk, declared
        /// further down.
        /// </summary>
        public Int32 player_walk_end_flg;
        /// <summary>
        /// eveChrCnt and eat_gem_no are Int16.
        /// </summary>
        public Int16 eveChrCnt;
        public Int16 eat_gem_no;

        //### オートロード
        public Int32 pshChr;

        /// <summary>
        /// scr_btl_field, keep_btl_field and the later mem_scr_btl_field are all Int16, so copies
        /// among them are exact.
        /// </summary>
        public Int16 scr_btl_field;
        public Int16 keep_btl_field;

        /// <summary>
        /// keep_data_chk_start is SByte; btl_pha and ret_btl_pha_idx are Int32. kepp_btl_pha,
        /// declared much later, is another separate Int32.
        /// </summary>
        public SByte keep_data_chk_start;
        public Int32 btl_pha;

        public Int32 ret_btl_pha_idx;

        /// <summary>
        /// The battle gains and bonuses are Int32. Their sum is computed as int and can exceed
        /// 2,147,483,647 without an error in an unchecked context.
        /// </summary>
        public Int32 btl_get_exp;
        public Int32 btl_get_gold;
        public Int32 btl_get_exp_bonus;
        public Int32 btl_get_gold_bonus;
        public Int32 btl_get_hunter_exp;
        public Int32 btl_effect;
        public Int32 skillIdxSta; //-- スキル画面　スキルカーソルの初期値

        public Int32 learning_skill_no;
        public Int32 learning_msg_wait;

        public Int32 moji_time;

        public Int32 dam_ani_time;

        public Int32 btl_damage_point;

        public Int32 all_damage_point;

        /// <summary>
        /// These totals are Int64. Even if every addition were the Int32 maximum of 2,147,483,647,
        /// it would take about 4.29 billion additions to overflow.
        /// </summary>
        public System.Int64 btl_total_dam; //---- 切切用累積ダメージ        
        public System.Int64 btl_total_dam2; //---- トロピー用累積ダメージ

        public System.Int64 btl_high_total_dam2; //---- 切切用累積ダメージ        
        public System.Int64 rupi_dam_goukei; //---- 切切用累積ダメージ        

        /// <summary>
        /// Int32. Assigning one of the Int64 totals here needs an explicit cast, which keeps only
        /// the low 32 bits.
        /// </summary>
        public Int32 btl_damage_max;

        /// <summary>
        /// btl_get_skill_point is Int32; the bonus on the next declaration is separate.
        /// </summary>
        public Int32 btl_get_skill_point;

        public Int32 btl_get_skill_point_bonus; //---- バトル終了で各ボーナスの記入

        /// <summary>
        /// Int16, so an added amount above 32767 cannot be recorded without wrapping.
        /// </summary>
        public Int16 keep_get_sp; //---- 終了時処理で　SPを加算した分記録しておく
        public Int16 nor_atk_num; //---- 通常攻撃連打数
        public Int16 btl_mst_max; //---- モンスターの数
        /// <summary>
        /// Attack_Target, last_Attack_Target and keep_Target are three independent Int16 fields;
        /// writing one does not update the others.
        /// </summary>
        public Int16 Attack_Target; //---- 現在のターゲットを格納する変数        
        public Int16 last_Attack_Target; //---- 最後に攻撃したターゲットを格納する変数     
        public Int16 keep_Target; //---- 現在のターゲットを退避して固定する変数
        public Int16 now_turn_chr; //---- 現在行動中のキャラを記録
        /// <summary>
        /// btl_chr_death and btl_ply_death are separate Int16 values. now_turn_death further down
        /// is a third Int16 field.
        /// </summary>
        public Int16 btl_chr_death;
        public Int16 btl_ply_death;
        public Int16 btl_act_stn_time;
        public Int16 other_flg; //---- その他の選択項目を保存しておく
        public Int16 battle_efe_idx; //---- スキルエフェクトの番号
        public Int16 loop_exp_point; //----　周回系で表示させるポイント

        //### #273441
        public Int16 rare_percentage_up; //---- レア率アップの点数

        /// <summary>
        /// These Int16 battle values all start at 0 on a new GameLib.
        /// </summary>
        public Int16 speak_tbl_idx;
        public Int16 btl_shouhi_hp;
        public Int16 btl_shouhi_ep;
        public Int16 btl_all_trun;
        public Int16 result_ani_time;
        public Int16 get_bskill_num; //---- バトルスキルのドロップ

        /// <summary>
        /// skl_combo_num and the draw copies are Int16, sharing a type so values move between them
        /// without a cast. bcombo_num_max and bcombo_num_idx below are SByte.
        /// </summary>
        public Int16 skl_combo_num; //---- 必殺技コンボ数
        public Int16 skl_combo_draw_num; //---- 必殺技コンボ数
        public Int16 skl_combo_draw_num_sub; //---- 必殺技コンボ数
        public Int16 act_chr_idx; //---- 攻撃タイミングを指名
        public Int16 dam_req_idx_max; //---- 攻撃タイミングを指名
        public Int16 dam_req_idx_max_kp; //---- 攻撃タイミングを指名

        /// <summary>
        /// Int16, like dam_req_idx_max. dam_req_idx and dam_req_num are SByte.
        /// </summary>
        public Int16 tag_set_idx_max; //---- タグのセット数

        public Int16 skl_combo_draw_num_max; //---- 必殺技コンボ数        
        public Int16 dam_up_tag_idx;
        public Int16 stan_chk_dam_idx;
        /// <summary>
        /// SByte, so this wait cannot exceed 127.
        /// </summary>
        public SByte btl_acm_mov_wait;

        /// <summary>
        /// blvup_efe_req_flg and btl_toppa_klv_max_flg are bools. btl_toppa_klv and btl_get_kp are
        /// Int16.
        /// </summary>
        public bool blvup_efe_req_flg;
        public bool btl_toppa_klv_max_flg;  //---- タグ突破LVのオーバーチェック
        public Int16 btl_toppa_klv;  //---- タグ突破LV
        public Int16 btl_get_kp; //---- 攻撃で対して得られるKP
        /// <summary>
        /// These SByte fields are limited to -128 to 127 and start at 0.
        /// </summary>
        public SByte death_voi_wait;
        public SByte btl_item_use_cnt; //---- 戦闘中のアイテム使用カウント
        public SByte kp_tag_lock_idx; //---- タグロックIDX
        public SByte btl_over_kill_max; //---- オーバーキル状態
        public SByte keep_atk_wait;
        public SByte keep_snd_wait;
        public SByte keep_act_chr_idx;
        public SByte dam_req_idx;

        //### #269010
        public Int16 btlaniTime;
        /// <summary>
        /// btlaniTime2, startbtlaniTime and btldeathTime are Int16, while btlemyTime is SByte.
        /// </summary>
        public Int16 btlaniTime2;
        public SByte btlemyTime;
        public Int16 startbtlaniTime;
        public Int16 btldeathTime;

        //### #269009
        public SByte result_wait;        //---- 全員の水平Y回転を追加する
        /// <summary>
        /// These waits and counts are SByte. A value such as 200 cannot be stored; a cast from int
        /// would turn it into -56.
        /// </summary>
        public SByte get_item_wait;      //---- 全員の水平Y回転を追加する
        public SByte atk_btl_wait;       //---- 攻撃時に遅延させる為に使用します
        public SByte forward_cnt;
        public SByte back_cnt;
        public SByte get_item_cnt;       //---- REC_moreのテキストを入れるワークの個数（計測後変更する）
        public SByte area_check;         //---- どこかしらに触れてる値        
        public SByte com_set_area_check; //---- どこかしらに触れてる値            
        public SByte keep_ev_no;
        public SByte keep_ev_chr;
        /// <summary>
        /// result_phase is Int16, unlike the SByte fields around it.
        /// </summary>
        public Int16 result_phase; //---- リザルト
        public SByte btl_com_pha; //---- コンバットスクリプト実行状態
        public SByte dam_draw_position; //---- ダメージ値の表示チェックタイミングNumの値が以上と以下で切り替え
        public SByte double_atk_death_time; //---- ダブ遠の蘇生処理は5カウント   
        public SByte reflect_cnt; //---- ダブ遠の蘇生処理は5カウント 
        public SByte reflect_cnt_keep; //---- ダブ遠の蘇生処理は5カウント 

        /// <summary>
        /// atk_dam_late has no initialiser, so it starts at 0, unlike the four late fields that
        /// follow.
        /// </summary>
        public SByte atk_dam_late; //---- 全員の水平Y回転を追加する
        public Int16 efe_chk_cnt; //---- 行動選択の後に次のキャラがエフェクト参照してるかチェック
        public SByte mov_chk_cnt; //---- 行動選択の後に次のキャラがエフェクト参照してるかチェック    
        /// <summary>
        /// These four are the only scalar fields in the class with a field initialiser. Each new
        /// GameLib starts them at 1, not 0.
        /// </summary>
        public SByte get_exp_late = 1; //---- 全員の水平Y回転を追加する
        public SByte get_gold_late = 1; //---- 全員の水平Y回転を追加する
        public SByte get_exp_late2 = 1; //---- 全員の水平Y回転を追加する
        public SByte get_gold_late2 = 1; //---- 全員の水平Y回転を追加する
        /// <summary>
        /// damage_wait, keep_bgm_no and keep_bgm_wait are SByte, so a stored BGM number is limited
        /// to 127.
        /// </summary>
        public SByte damage_wait; //---- ダメージの表示位置の遅延   
        public SByte keep_bgm_no; //---- BGMを戦闘終了まで保持しておく   
        public SByte keep_bgm_wait; //---- BGMを戦闘終了まで保持しておく   
        public SByte bcombo_num_max;
        public SByte bcombo_num_idx;

        //### #269004
        public SByte takara_num; //---- リザルト時の表示
        /// <summary>
        /// These SByte waits and indices start at 0, and each can hold at most 127.
        /// </summary>
        public SByte takara_op_ani_wait;
        public SByte tag_area_draw_wait; //---- タグエリアを表示するウェイト
        public SByte drop_item_msg_idx; //---- アイテムドロップのメッセージ表示位置
        public SByte btl_menu_move_time; //---- バトルメンユーを上に逃がす
        public SByte btl_menu_move_set_time; //---- バトルメンユーを上に逃がす

        //### #270579
        public SByte moshasu_chr_idx;
        /// <summary>
        /// SByte, like moshasu_chr_idx.
        /// </summary>
        public SByte moshasu_chr_ebup;

        /// <summary>
        /// Each flag with a 2 suffix is a separate bool from its unsuffixed partner; setting one
        /// never sets the other.
        /// </summary>
        public bool exp_up_item_use;
        public bool exp_up_item_use2;
        public bool sp_up_item_use;
        public bool sp_up_item_use2;
        public bool gold_up_item_use;
        public bool gold_up_item_use2;
        public bool btl_menu_move_set_flg;
        public bool dcounter_end_flg; //---- 救助活動　終了タイミング
        public bool dcounter_chk_flg; //---- 救助活動　終了タイミング
        public bool brave_arts_use; //---- 必殺
        public bool btl_sp_up_flg;
        public bool btl_gold_up_flg;
        public bool btl_exp_up_flg;
        public bool btl_sp_up_flg2;
        public bool btl_gold_up_flg2;
        public bool btl_exp_up_flg2;
        public bool takara_op_end;
        public bool skl_combo_num_flg;
        public bool attack_hit_flg;
        public bool btl_end_flg;
        public bool ncall_flg;
        public bool effect_draw_end; //---- エフェクトが終了したか判定
        public bool btl_menu_flg;
        public bool btl_esc_flg;
        public bool trap_btl_flg;
        public bool dam_non_hendou;
        public bool btl_all_esc_flg;
        public bool draw_dam_num_chk;
        /// <summary>
        /// Every bool in this run starts false on a new GameLib.
        /// </summary>
        public bool battle_flg;

        //### #269002
        public bool jskl_set_flg;
        /// <summary>
        /// btl_auto_flg_keep is a separate bool that can hold a copy of btl_auto_flg; nothing here
        /// keeps the two in step.
        /// </summary>
        public bool btl_auto_flg;
        public bool btl_auto_flg_keep;
        public bool battle_end_flg;
        public bool btl_auto_chg_flg;
        public bool skl_death_set_flg; //---- ダブ遠の蘇生処理は5カウント 

        //### #273739
        public int kakin_save_flg;
        /// <summary>
        /// These bools start false. kakin_save_flg, declared just above, is an int rather than a
        /// bool.
        /// </summary>
        public bool dram_draw_flg; //---- ドラムンエフェクトを出現させるときに使用
        public bool chr_move_flg; //---- ドラムンエフェクトを出現させるときに使用
        public bool flash_req_flg;
        public bool btl_ranaway_flg;

        //### #266870
        public bool btl_auto_flg_chg_chk_flg;

        //### #269006
        public bool result_start_flg; //---- エフェクトが終了したか判定

        //### #269005 戦闘対話
        public bool kaiwa_flg;

        //### #268348
        public bool auto_moji_non_kasoku_flg;

        //### #269005
        public bool inferno_flg;
        /// <summary>
        /// These bools are all independent and start false.
        /// </summary>
        public bool d_dnt_chk;
        public bool draw_name_flg;
        public bool esc_win_flg;
        public bool death_set_flg;
        public bool kakure_end_flg;
        public bool emy_attack_flg;
        public bool non_act_flg;
        public bool mahi_sleep_flg;
        public bool sensei_flg;
        public bool fuiuchi_flg;
        public bool boss_cam_flg;
        public bool effect_set_flg;
        public bool chr_hanten_reset_flg;
        public bool dam_limit_flg;
        public bool hinshi_hit_flg;
        public bool kabau_flg;
        public bool dam_ref_flg; //---- 戦闘のダメージのどっかで呼び出してレフレクトをうっかフかチェックする

        //### #269992
        public bool atk_auto_flg;
        /// <summary>
        /// A bool that starts false, like atk_auto_flg.
        /// </summary>
        public bool kakuri_chk_flg;

        //### #269009
        public bool ran_dam_flg;
        /// <summary>
        /// Five independent bools that read false until set.
        /// </summary>
        public bool nor_atk_heel_flg; //---- 通常攻撃回復
        public bool tag_set_flg;
        public bool win_ret_ani_flg;
        public bool nakama_kougeki_flg;
        public bool btl_result_flg;

        //### #269008
        public bool res_bonus_end_flg;
        /// <summary>
        /// act_chr_flg is a bool, separate from the Int16 now_turn_chr.
        /// </summary>
        public bool act_chr_flg; //---- 現在行動中のキャラを記録
        public bool bcombo_ply_flg;

        //### #270087
        public bool hoshoku_flg;

        //### #270092
        public bool semi_auto_flg;
        public bool repeat_flg;//---- 同じスキルをリピートする(リピートしていい時はTrueになる)
        public bool repeat_end_flg;//---- MPが切れてリピート終わり

        //### #273719
        public bool trust_skill_flg;
        /// <summary>
        /// These five bools start false.
        /// </summary>
        public bool she_hit_flg;
        public bool she_miss_flg;
        public bool jyogai_flg;
        public bool zenmetu_flg;
        public bool subsuteyu_flg;

        //### #273722
        public bool skill_execute_flg;
        /// <summary>
        /// Three more bools that default to false.
        /// </summary>
        public bool skill_eisyou_flg;
        public bool non_pos_reset_flg;
        public bool auto_lock_flg; //---- オート時だけ有効にするロック

        //### #273709
        public bool btl_main_loop_flg;

        //### #274638
        public bool skill_dam_up_flg;

        //### #274069
        public bool atk_critical_flg;


        //### #278142
        public sbyte steal_msg_idx;
        /// <summary>
        /// steal_msg_idx and steal_msg_draw_idx are sbyte; the three flags are bools.
        /// </summary>
        public sbyte steal_msg_draw_idx;
        public bool steal_msg_flg;
        public bool ijyou_fuyo_flg;
        public bool non_escape_flg;

        //### #258036_0
        public bool stat_msg_set;
        /// <summary>
        /// A bool paired with stat_msg_set; both start false.
        /// </summary>
        public bool stat_wep_kouka_chk;

        //### #284322
        public bool resist_flg;

        //### #284326
        public sbyte btl_retry_flg;

        //### #287071
        public bool kakin_makechisiki_flg;
        /// <summary>
        /// sbyte, and separate from the short mamechisiki_idx declared below.
        /// </summary>
        public sbyte kakin_mamechisiki_idx;

        //### #304866
        public bool ply_escape_flg;

        //### #305968
        public short dam_ref_cnt;

        //### 274638
        public short btl_jinkei_type;
        /// <summary>
        /// mamechisiki_idx, btl_turn_cnt and command_ini_wait_time are short, so a turn count stops
        /// fitting after 32767.
        /// </summary>
        public short mamechisiki_idx;
        public short btl_turn_cnt;
        public short command_ini_wait_time;

        /// <summary>
        /// ncall_idx is short; btl_moji_flg is int.
        /// </summary>
        public short ncall_idx;
        public int btl_moji_flg;

        //### #within_radius #32185
        public int btl_com_dat;
        /// <summary>
        /// btl_chr_lv_ave and btl_emy_max_lv are sbyte, so a level above 127 cannot be stored
        /// without wrapping. ran_critical_flash_wait is an unsigned byte.
        /// </summary>
        public int btl_short_cut_num;
        public sbyte btl_chr_lv_ave;
        public sbyte btl_emy_max_lv;
        public int keep_skl_no;
        public byte ran_critical_flash_wait;

        //### #309560 #309560敵、味方の最強武器移動攻撃属性を保存しておく
        public Int16 use_zoku_max;

        //### #312079 #312079
        public bool tap_key_select;

        //### #312081
        public bool skl_effect_on;
        /// <summary>
        /// SByte, next to the bool trans_chg_flg.
        /// </summary>
        public SByte ambient_light_chg_tim;
        public bool trans_chg_flg;
        //### バトル管理 ////////////////////////////////////////
        //### #help_awake_point #317714
        public Int16 btl_emy_max;
        /// <summary>
        /// btl_emy_max and btl_chr_max are Int16, and dam_draw_num is SByte.
        /// </summary>
        public Int16 btl_chr_max;
        public SByte dam_draw_num;

        //### #320487
        public sbyte trans_action_time;
        /// <summary>
        /// These sbyte indices, counts and times start at 0; the two bools start false.
        /// </summary>
        public sbyte tuigeki_tag_keep_idx;
        public bool atk_tuigeki_flg;
        public sbyte keep_tuigeki_idx;
        public sbyte top_tag_idx;
        public sbyte atc_end_idx;
        public sbyte dam_req_num;
        public bool btl_efe_cam_roll_flg;

        //### #322330
        public Int16 btl_in_voi_idx;
        /// <summary>
        /// btl_voi_boss_idx is sbyte, while btl_voi_boss_no, voice_req_dat and voice_req_wait are
        /// Int16.
        /// </summary>
        public sbyte btl_voi_boss_idx;
        public Int16 voice_req_dat;
        public Int16 voice_req_wait;
        public Int16 btl_voi_boss_no;
        public bool btl_in_voi_req_flg;

        //### #322334
        public sbyte fast_emy_num;
        /// <summary>
        /// Both are sbyte counts limited to 127.
        /// </summary>
        public sbyte emy_iwa_num;
        public sbyte emy_takara_num;

        //### #322456
        public sbyte leader_kouka;
        /// <summary>
        /// short, unlike the sbyte leader_kouka above.
        /// </summary>
        public short btl_counter_use_idx;

        //### #322463
        public int btl_emy_sum_damage;
        /// <summary>
        /// btl_msg_log_tbl, btl_msg_log_tbl2 and eat_gem_msg are single strings, not tables, and
        /// start null. The log times are short.
        /// </summary>
        public short btl_act_chr_idx;
        public short btl_skill_idx_bak;
        public string btl_msg_log_tbl;
        public string btl_msg_log_tbl2;
        public string eat_gem_msg;
        public int btl_shouhi_agp_num;
        public short btl_msg_log_time;
        public short btl_msg_log_time2;

        //### #322470
        public sbyte stan_button_draw_time;

        //### #322471
        public bool turuhasi_flg;
        /// <summary>
        /// Three bools that start false.
        /// </summary>
        public bool btl_code_msg_draw_flg;
        public bool stan_moji_draw_flg;
        public bool stan_button_draw_flg;

        //### #322474
        public bool non_tex_load_flg;

        //### #323856 キルリミット
        public bool battle_kyousei_end_flg;
        /// <summary>
        /// A bool next to battle_kyousei_end_flg; both default to false.
        /// </summary>
        public bool btl_skl_msg_flg;

        //### #325576
        public bool rand_dam_req_flg;

        //### #323842
        public bool big_emy_flg;
        /// <summary>
        /// big_emy_flg, big_emy_flg2, small_emy_flg and middle_emy_flg are independent bools.
        /// Nothing here prevents more than one from being true.
        /// </summary>
        public bool big_emy_flg2;
        public bool small_emy_flg;
        public bool middle_emy_flg;
        public bool btl_in_boss_voi_flg;

        //### #322456
        public bool atk_rot_req_flg;

        //### #322705
        public bool eizoku_doku_flg;
        /// <summary>
        /// Each eizoku_* state has its own _msg_flg bool; setting the state flag does not set its
        /// message flag.
        /// </summary>
        public bool eizoku_doku_msg_flg;
        public bool eizoku_virus_flg;
        public bool eizoku_virus_msg_flg;
        public bool eizoku_taida_flg;
        public bool eizoku_taida_msg_flg;
        public bool eizoku_hirou_flg;
        public bool eizoku_hirou_msg_flg;
        public bool kiri_msg_draw_flg;
        public bool kiri_kouka_set_flg;
        public bool llboss_death_flg;

        //### #328268
        public bool btl_tw_flg_set;

        //### #329092
        public sbyte wlong_emy_num;
        /// <summary>
        /// A bool that starts false, next to the sbyte wlong_emy_num.
        /// </summary>
        public bool btl_shokai_chart_flg;

        //### #329777
        public sbyte btl_start_mov_wait;
        /// <summary>
        /// btl_start_mov_wait and btl_start_mov_time are sbyte and independent of the bool
        /// btl_start_mov.
        /// </summary>
        public sbyte btl_start_mov_time;

        //### #331965
        public sbyte draw_stat_str_chg_tim;
        /// <summary>
        /// sbyte, like draw_stat_str_chg_tim.
        /// </summary>
        public sbyte emy_draw_stat_str_chg_tim;

        //### #332006
        public sbyte moshasu_chg_idx;
        /// <summary>
        /// moshasu_chg_idx and moshasu_wait are sbyte and start at 0.
        /// </summary>
        public sbyte moshasu_wait;

        //### #334007
        public sbyte brave_efe_wait;

        //### #335004
        public Transform[] sho_trans;

        /// <summary>
        /// btl_keep_sp and btl_keep_bp are Int32, unlike the Int16 keep_get_sp.
        /// </summary>
        public Int32 btl_keep_sp;
        public Int32 btl_keep_bp;

        /// <summary>
        /// Int32 that starts at 0.
        /// </summary>
        public Int32 ref_dam_pt;

        /// <summary>
        /// These move_* and wk_scr_* fields are Int32 and start at 0; no initialiser gives them
        /// other values.
        /// </summary>
        public Int32 move_chr_cnt;
        public Int32 move_act_flg;
        public Int32 move_lop_chr;
        public Int32 move_aft_eve;
        public Int32 npc_eve_req;
        public Int32 wk_scr_ofs_x;
        public Int32 wk_scr_ofs_y;
        public Int32 wk_scr_ofs_chr;
        public Int32 wk_scr_gosub_cnt;
        public Int32 wk_scr_gosub_chr;
        public Int32 wk_scr_gosub_ret_key;

        //### #336570 ゲームカメラの画角角度を増減する
        public float gcam_angle;
        /// <summary>
        /// gcam_angle and gcam_angle_add are floats that start at 0.0; btl_gcam_type is an int and
        /// is separate from btl_cam_type.
        /// </summary>
        public float gcam_angle_add;
        public int btl_gcam_type;

        //### #336272 #336272
        public bool btl_start_mov;

        //### #seven_tins
        public short bk_HenMsgGamNum;
        /// <summary>
        /// These battle event fields mix short and int: btl_chr_no_death, btl_chr_one_death,
        /// btl_eve_jmp_label and btl_end_chr are int, and the rest are short.
        /// </summary>
        public short btl_dth_chr;
        public int btl_eve_jmp_label;
        public short scr_btl_wait_idx;
        public short scr_btl_sakusen_lock;
        public short btl_skl_use_select;
        public int btl_chr_no_death;
        public int btl_chr_one_death;
        public short btl_tut_flg;
        public short btl_last_flg; //---- ラストダンジョン時はSP経験値２倍
        public int btl_end_chr;

        //### APIの稼働事項 #25765_12
        public short btl_eve_target; // Battle_Evecode_set2()
                                     //---- スクリプトAPI　戦闘中「すべて逃げる」処理フラグ
        public int btl_menu_sel_chr;
        /// <summary>
        /// unipar_tenmetu_flg, unipar_tenmetu_cnt and gpst_disp_flg are short.
        /// </summary>
        public short unipar_tenmetu_flg;
        public short unipar_tenmetu_cnt;
        public short gpst_disp_flg;
        public SByte que_irekae_lock; //ダイアログ生成の際は　リング交換不可
        public SByte efe_tame_lock;       //エフェクト表示准中は　ダイアログ生成不可

        /// <summary>
        /// int, and it starts at 0.
        /// </summary>
        public int next_talk_chk;
        //### 木箱の再抽選
        //取り直し用ワーク 基本的には　キャラクター座標
        public bool eve_btl_fade;

        /// <summary>
        /// ply_old_x and ply_old_y are short, matching the short ply_now_x and ply_now_y further
        /// down, so copies between them need no cast.
        /// </summary>
        public short ply_old_x;
        public short ply_old_y;

        /// <summary>
        /// draw_chr_line and mag_atk_cnt are int.
        /// </summary>
        public int draw_chr_line;
        public int mag_atk_cnt;

        public int cptDrw;    //ダイアログ[コピー]数

        //ゲームシステム
        public Int32 new_game_flg;
        /// <summary>
        /// msgFlg is Int32, like new_game_flg.
        /// </summary>
        public Int32 msgFlg;

        /// <summary>
        /// Each sel* cursor here is a separate Int32. selBtlBk has the same type as selBtl, so a
        /// backup round-trips exactly.
        /// </summary>
        public Int32 com_set_selUse;
        public Int32 selMnu;
        public Int32 selItm;
        public Int32 selUse;
        public Int32 selSys;
        public Int32 selAsk;
        public Int32 selBtl;
        public Int32 selBtlBk;
        public Int32 selEqu;
        public Int32 selOdr;
        public Int32 selSubMnu;
        public Int32 selGrp;
        public Int32 loadAsk;//24/2/18    標準機能に頼るのをやめて　独自でセレクトシーケンスを持つ

        //メニュー
        public Int16 sub_menu_flg;

        //マップ座標
        public Int16 map_ply_x;  //ギルドマップ上の座標
        /// <summary>
        /// The position pairs are Int16, so each coordinate is limited to -32768 to 32767.
        /// </summary>
        public Int16 map_ply_y;  //ギルドマップ上の座標
        public Int16 map_ship_x;   //ギルドマップ上の座標
        public Int16 map_ship_y;   //ギルドマップ上の座標
        public Int16 map_airship_x;//ギルドマップ上の座標
        public Int16 map_airship_y;//ギルドマップ上の座標
        public Int16 map_rikka_x;
        public Int16 map_rikka_y;

        public SByte map_jump_flg;//マップジャンプのフラグ　マップ再生成の時のプレイヤーをプルジャンプさせる
        /// <summary>
        /// Int32. map_scale_f and map_scale_f2 are floats; converting an int to float is exact only
        /// up to 16,777,216 (2^24).
        /// </summary>
        public Int32 map_scale;

        //###
        public bool ttl_btl_flg;
        /// <summary>
        /// title_jump and btl_jump are SByte; ttl_btl_flg is a bool.
        /// </summary>
        public SByte title_jump;
        public SByte btl_jump;


        /// <summary>
        /// The three menu action times are SByte and start at 0.
        /// </summary>
        public SByte menu_act_time;
        public SByte b_menu_act_time;
        public SByte b_menu_act_time_now;

        /// <summary>
        /// SByte flag that reads 0 until set.
        /// </summary>
        public SByte scut_save_flg;

        //###
        public Int16 bup_active_num;
        /// <summary>
        /// bup_active_alpha is Int32, while bup_active_no_aplha and the other bup_active_* fields
        /// are Int16.
        /// </summary>
        public Int16 bup_active_pos;
        public Int16 bup_active_pos_old;
        public Int16 bup_active_on;
        public Int32 bup_active_alpha;
        public Int16 bup_active_no_aplha;

        /// <summary>
        /// Int16 wait that starts at 0.
        /// </summary>
        public Int16 msg_draw_wait;

        //### アイテム画面カーソル
        public Int32 tboxIdx;
        /// <summary>
        /// tboxIdx and map_tbox_idx are separate Int32 indices.
        /// </summary>
        public Int32 map_tbox_idx;
        public Int32 itemIdx;
        public Int32 itemIdxSta;
        /// <summary>
        /// item_csr_mode and item_csr_mode2 are SByte.
        /// </summary>
        public SByte item_csr_mode;
        public SByte item_csr_mode2;
        /// <summary>
        /// Each Keep and Bk copy has the same Int32 type as itemIdx or itemIdxSta, so saving and
        /// restoring a cursor position preserves it exactly.
        /// </summary>
        public Int32 itemIdxKeep;
        public Int32 itemIdxStaKeep;
        public Int32 itemIdxKeep2;
        public Int32 itemIdxStaKeep2;
        public Int32 itemIdxBk;
        public Int32 itemIdxStaBk;
        public SByte item_use_mode; //---- 表示のされかたの切り替え
        public Int16 use_item_num; //---- 使用済みのアイテム数
        public Int16 use_item_chr; //---- 対象キャラクター
        public Int16 use_item_wait_cnt; //---- 使用カウンタ
        /// <summary>
        /// item_show_mode is SByte, like item_use_mode.
        /// </summary>
        public SByte item_show_mode;
        public SByte player_max;//パーティー人数

        /// <summary>
        /// selCurPos, selCurSubPos, selPos and selSubPos are Int16, narrower than the Int32 sel*
        /// cursors above.
        /// </summary>
        public Int16 selCurPos;
        public Int16 selCurSubPos;
        public Int16 selPos;
        public Int16 selSubPos;

        //ギルドマップ生成用
        public Int32 eve_chr_num;
        public Int16 air_ship_ofy;//飛空艇のy座標ズレ　減少して状態表現
        /// <summary>
        /// SByte, while air_ship_ofy is Int16.
        /// </summary>
        public SByte air_ship_addy;//飛空艇のy座標ズレ_向き

        //23/11/2
        public SByte movKey;
        /// <summary>
        /// magTrg and iniMesFlg are SByte; ply_atr_now_eve is Int32, with its own bool set flag.
        /// </summary>
        public SByte magTrg;
        public SByte iniMesFlg;
        public Int32 ply_atr_now_eve;
        public bool ply_atr_now_eve_set_flg;
        /// <summary>
        /// cur_col and last_cur_col are separate Int32 values of the same type.
        /// </summary>
        public Int32 cur_col; //---- 回転
        public Int32 last_cur_col; //---- 回転

        //### #251477_0
        public SByte kaiwa_sel_flg;
        /// <summary>
        /// Int32, while kaiwa_time_add is Int16 and kaiwa_sel_flg is SByte.
        /// </summary>
        public Int32 kaiwa_time;
        public Int16 kaiwa_time_add; //---- テスト用 戦闘対話時に入力された会話を記録する［＃29045］

        //### #251477_0
        public SByte show_stat_sel;
        /// <summary>
        /// The show_* selections are SByte and start at 0.
        /// </summary>
        public SByte show_chr;
        public SByte show_skill_flg;
        public SByte show_chr_sel;
        public SByte show_equ_sel;
        public SByte show_quest;

        public SByte show_item_sel;
        public SByte show_quest_sel;
        //### #251477_0		
        public SByte command_sel_flg;   // #254355 戦闘ダイアログコマンド画面で使用
        /// <summary>
        /// item_chg_flg and keep_mon_idx are SByte.
        /// </summary>
        public SByte item_chg_flg;
        public SByte keep_mon_idx;

        //### #255133
        public Int16 item_chg_sel; //---- リングの現在のカーソル座標

        //### #255376
        public Int16 name_win_idx; //---- ネームウィンドウのインデックス
        /// <summary>
        /// name_win_cod_old has the same Int16 type as name_win_cod, so a previous code is copied
        /// exactly.
        /// </summary>
        public Int16 name_win_cod; //---- ネームウィンドウのコードNo
        public Int16 name_win_cod_old; //---- ネームウィンドウのコードNo

        //### #256023
        public int next_clear_pos;

        //### #260439
        public Int16 name_kao_set_flg;

        //265970
        public int worp_chr_idx;
        /// <summary>
        /// The worp, mst and obj idx/cnt pairs are int, except worp_snd_flg, which is SByte.
        /// </summary>
        public int worp_chr_cnt;
        public int worp_hit_idx;
        public SByte worp_snd_flg;
        public int mst_chr_idx;
        public int mst_chr_cnt;
        public int obj_chr_idx;
        public int obj_chr_cnt;


        //### #258036_0
        public Int16 jinkei_sel; //---- ずかんで使用するオブジェクト配置テーブルの初期値決定



        //---- #258036_0
        public Int32 zukan_hp;

        /// <summary>
        /// The zukan_* numbers are Int32 for hp, mp, gold and sizes, and Int16 for weak, item and
        /// rare.
        /// </summary>
        public Int32 zukan_mp;

        public Int32 zukan_gold;

        public Int32 zukan_mst_wh;

        public Int32 zukan_mst_ht;


        public Int16 zukan_weak;

        public Int16 zukan_item;

        public Int16 zukan_rare;


        /// <summary>
        /// kibako_set_flg and kibako_open_flg are independent bools.
        /// </summary>
        public bool kibako_set_flg;
        public bool kibako_open_flg;

        //### #260635_0
        public SByte auto_chg_wait; //---- オートモードの切り返送りを防止する為のウェイト


        public Int16 now_turn_death; //---- 死んだキャラのIDを入力

        /// <summary>
        /// SByte, so it cannot exceed 127.
        /// </summary>
        public SByte kibako_idx;


        /// <summary>
        /// A bool that starts false.
        /// </summary>
        public bool ev_atk_flg;

        /// <summary>
        /// Int32 that starts at 0.
        /// </summary>
        public Int32 zukan_emy_no;

        //### #263340
        public SByte map_half_poly_flg;

        //### #263340
        public Int32 map_half_poly_col;


        /// <summary>
        /// SByte that starts at 0.
        /// </summary>
        public SByte encounter_init_flg;

        //### #263340
        public SByte niku_reset_cancel_flg;

        //### #265370
        public Int16 hitX;

        /// <summary>
        /// hitY is Int16, like hitX.
        /// </summary>
        public Int16 hitY;

        /// <summary>
        /// Int32 counter that starts at 0.
        /// </summary>
        public Int32 item_chk_cnt;

        /// <summary>
        /// view_x, view_y and view_spd are Int32, as are view_object_x and view_object_y.
        /// </summary>
        public Int32 view_x;
        public Int32 view_y;
        public Int32 view_object_x;
        public Int32 view_object_y;
        public Int32 view_spd;
        /// <summary>
        /// The map_name_* coordinates and width are Int16, while map_name_pha, map_name_cnt,
        /// map_name_cancel, map_name_alpha and map_name_wait are SByte.
        /// </summary>
        public Int16 map_name_x;
        public Int16 map_name_x2;
        public Int16 map_name_y;
        public Int32 map_disp_col; //---- マップの色
        public Int16 map_disp_col_time; //---- マップの色の時間

        public Int16 map_name_pos_x; //---- マップ上の文字列のx座標指定
        public Int16 map_name_pos_x2; //---- マップ上の文字列のx座標指定
        public Int32 map_name_floor_flg; //---- マップ上に文字列を表示するときに座標表示するかしないかのフラグ
        public Int32 map_name_idx; //---- マップ上に文字列を表示するかしないかのフラグ	
        public SByte map_name_pha; //---- 表示フェーズ
        public SByte map_name_cnt; //---- 表示カウンタ
        public SByte map_name_cancel; //---- イベント戦闘終了時などはキャンセル
        public Int16 map_name_width; //---- マップ上の文字列の大きさ
        /// <summary>
        /// SByte, so this alpha is limited to -128 to 127 rather than the 0 to 255 of a byte.
        /// </summary>
        public SByte map_name_alpha;
        public SByte map_name_wait;

        /// <summary>
        /// makFlgCnt is Int16, while the other mak* counters are Int32.
        /// </summary>
        public Int16 makFlgCnt;
        public Int32 makWorpCnt;
        public Int32 makMstCnt;
        public Int32 makObjCnt;

        public Int32 makMedalCnt;
        public Int32 chkChrHit;

        public Int32 makParCnt;
        /// <summary>
        /// chrMakChk, mov_next_chk, mov_next_flg and bup_not_clr are bools that start false.
        /// </summary>
        public bool chrMakChk;
        public bool mov_next_chk;
        public bool mov_next_flg;
        public bool bup_not_clr;
        public Int32 set_par_flg;

        /// <summary>
        /// The chr_mov_* flags are SByte, chr_mov_dis is Int16 and chr_mov_idx is Int32, so moving
        /// values between them needs casts.
        /// </summary>
        public SByte chr_mov_flg;
        public SByte chr_mov_num;
        public SByte chr_mov_cod;
        public SByte chr_mov_ply;
        public SByte chr_mov_spd;
        public Int16 chr_mov_dis;
        public Int16 kouka_hatudou_soubi;

        public Int32 chr_mov_idx;

        //### #271778
        public bool q_save_flg;
        /// <summary>
        /// q_active and q_active2 are Int16; q_selAsk is SByte, unlike the Int32 selAsk.
        /// </summary>
        public Int16 q_active;
        public Int16 q_active2;
        public SByte q_selAsk;

        //### #indie有効判定 #276380
        public bool skill_act_flg;
        /// <summary>
        /// A bool next to skill_act_flg; mem_scr_btl_field is Int16.
        /// </summary>
        public bool skill_miss_flg;
        public Int16 mem_scr_btl_field;


        public Int32 scr_idx; //---- !!!@@@警告!!! scr_work.csと参照してるデータが逆になっているので技の読み込みなどは気をつけること
        public Int32 scr_idxw;               //---- !!!@@@警告!!! scr_work.csと参照してるデータが逆になっているので技の読み込みなどは気をつけること

        /// <summary>
        /// These scr_msg_* positions, waits and counts are Int32. old_scr_msg_wait shares
        /// scr_msg_wait's type, so a value copies exactly between them.
        /// </summary>
        public Int32 next_target_set;
        public Int32 scr_msg_idx;
        public Int32 scr_msg_idx_mem;
        public Int32 scr_msg_line;
        public Int32 scr_msg_wait_cnt;
        public Int32 scr_msg_wait;
        public Int32 scr_msg_wait_mode; //1フレスキップから２フレスキップ
        public Int32 old_scr_msg_wait;
        public Int32 scr_msg_spd;
        public Int32 scr_msg_x;
        public Int32 scr_msg_y;
        /// <summary>
        /// Int32 that starts at 0.
        /// </summary>
        public Int32 ret_cnt;

        //### #251477_0
        public Int16 uin_cnt;     //ぷるぷるのカウンタ
        /// <summary>
        /// uin_cnt_max and uin_sindo are Int16, like uin_cnt.
        /// </summary>
        public Int16 uin_cnt_max; //ぷるぷるのカウンタ
        public Int16 uin_sindo;   //ぷるぷるの振動数増減が可能

        //### #251477_1
        public Int16 uin_cnt_copy;       //ぷるぷるのカウンタ

        /// <summary>
        /// sel_idx, cur_center_flg and cur_msg_len are Int16.
        /// </summary>
        public Int16 sel_idx;
        public Int16 cur_center_flg;
        public Int16 cur_msg_len;

        /// <summary>
        /// These Int32 fields start at 0; rnd_line_end is a separate value from rnd_line_sta.
        /// </summary>
        public Int32 scr_now_chk_msg;
        public Int32 can_idx;
        public Int32 sel_cnt;
        public Int32 rnd_line_sta; //---- ランダムで記入引動作を終了させるラインの行数
        public Int32 rnd_line_end;
        public Int32 rnd_idx;

        /// <summary>
        /// Each *_bit field is Int32, so if used as a bit set it has 32 positions, and setting bit
        /// 31 (1 &lt;&lt; 31) makes the stored value negative.
        /// </summary>
        public Int32 mes_flg_cnt;
        public Int32 mes_flg_bit;

        public Int32 mes_hen_cnt;
        public Int32 mes_hen_bit;

        public Int32 mes_befe_cnt;
        public Int32 mes_befe_bit;
        public Int32 mes_fuki_cnt;
        public Int32 mes_fuki_bit;
        public Int32 mes_worp_flg;
        /// <summary>
        /// Five SByte message flags that start at 0.
        /// </summary>
        public SByte mes_vib_flg;
        public SByte mes_gold_flg;
        public SByte mes_medal_flg;
        public SByte mes_kakin_point_flg;
        public SByte mes_quest_count_flg;



        /// <summary>
        /// Int32 pair that starts at 0, like the other cnt/bit pairs above.
        /// </summary>
        public Int32 mes_flg_hen_rnd_cnt;
        public Int32 mes_flg_hen_rnd_bit;

        /// <summary>
        /// These request flags are Int16. scr_voice_req_flg_bk has the same type as
        /// scr_voice_req_flg, so a saved value restores unchanged.
        /// </summary>
        public Int16 scr_snd_req_flg;
        public Int16 scr_bgm_req_flg;
        public Int16 msg_se_flg;
        public Int16 scr_voice_req_flg;
        public Int16 scr_voice_req_flg_bk;

        /// <summary>
        /// Five Int32 flags that read 0 until set.
        /// </summary>
        public Int32 msg_null_flg;
        public Int32 item_set_flg;
        public Int32 item_clr_flg;
        public Int32 top_msg_set_flg;
        public Int32 tefe_set_flg;

        //### #251926
        public Int32 item_set_cnt;
        /// <summary>
        /// item_clr_cnt, top_msg_set_cnt and tefe_set_cnt are Int32; the next three fields are
        /// SByte.
        /// </summary>
        public Int32 item_clr_cnt;
        public Int32 top_msg_set_cnt;
        public Int32 tefe_set_cnt;
        public SByte tefe_lock_cnt;
        public SByte fairy_end_flg;
        public SByte yad_plate_flg;

        //### 育成難易度
        public Int32 rireki_enable;

        /// <summary>
        /// top_msg_tbl_cnt, top_msg_flg and top_msg_id are SByte, while the str_num_* fields are
        /// Int32.
        /// </summary>
        public SByte top_msg_tbl_cnt;
        public SByte top_msg_flg;
        public SByte top_msg_id;
        public Int32 str_num_idx;
        public Int32 str_num_dec;
        public Int32 str_num_car;
        /// <summary>
        /// A Char starts as '\0' until a code is stored.
        /// </summary>
        public Char str_end_cod;//終了コード判定

        public SByte msg_jmp_flg;
        /// <summary>
        /// Int32, separate from scr_msg_wait and scr_msg_wait_mem.
        /// </summary>
        public Int32 scr_msg_wait_time;

        /// <summary>
        /// The msg_jmp_* targets are Int32. msg_cmd_str is a string that starts null.
        /// </summary>
        public Int32 msg_jmp_lavel;
        public Int32 msg_jmp_map;
        public Int32 msg_jmp_x;
        public Int32 msg_jmp_y;
        public Int32 msg_jmp_muki;
        public string msg_cmd_str;
        public Int32 msg_num_cnt;//式を読み込むときに使用

        //文字列の入力の改行処理などでPrint文内の動作を記録し　終了後に再生するとき実行するしない判定    [＆20143]
        public Int32 msg_if_jmp_cnt;
        /// <summary>
        /// Int32 that starts at 0, paired with msg_if_jmp_cnt.
        /// </summary>
        public Int32 msg_if_jyoken;

        //###ギルドイベントＮＰＣ用 #243822
        public Int32 map_msg_eve;

        //### 画面メッセージ総エリア #251926
        public Int32 scr_msg_cnt_max;        //-- 画面メッセージ枠の　通常時はFIELD_SCR_MSG_AREA1とFIELD_SCR_MSG_AREA2は等しい
        /// <summary>
        /// bk_scr_msg_put_cnt has the same Int32 type as scr_msg_put_cnt, so a backup round-trips
        /// exactly.
        /// </summary>
        public Int32 scr_msg_put_cnt;        //--現在の枠数を表す
        public Int32 bk_scr_msg_put_cnt;
        public Int32 scr_msg_cnt_add;        //-- 増加変数

        //### #255738
        public Int32 scr_msg_disp_up_flg;

        //### #255738
        public SByte scr_msg_up_flg;
        /// <summary>
        /// bk_scr_msg_up_flg matches scr_msg_up_flg's SByte type.
        /// </summary>
        public SByte bk_scr_msg_up_flg;
        public SByte scr_msg_win_put_flg;
        public SByte scr_msg_shop_msg_flg;
        public SByte mes_clear_save_flg;

        /// <summary>
        /// SByte flag that starts at 0.
        /// </summary>
        public SByte scr_msg_fuki_cancel_flg;

        /// <summary>
        /// Int16 position that starts at 0.
        /// </summary>
        public Int16 scr_msg_fuki_pos_x;

        /// <summary>
        /// get_w, get_w2, get_lidx and get_dat are Int32; get_cmd is a string that starts null.
        /// </summary>
        public SByte scr_yad_flg;
        public SByte scr_tp_add_flg;
        public Int32 get_w;
        public Int32 get_w2;
        public Int32 get_lidx;
        public string get_cmd;
        public Int32 get_dat;
        /// <summary>
        /// item_col_idx2 and item_col_idx are separate Int32 fields.
        /// </summary>
        public Int32 item_col_idx2;
        public Int32 item_col_idx;

        //### #255075_0
        public SByte shop_mode;
        public SByte shop_sel_flg;  //--- 数量指定の際のセレクト遅延調整
        public SByte shop_sel_wait; //--- 数量指定の際のセレクト遅延調整

        /// <summary>
        /// menu_csr and menu_idx_start are Int32, while mnuMax is Int16.
        /// </summary>
        public Int32 menu_csr;
        public Int32 menu_idx_start;
        public Int16 mnuMax;

        //### #255340_0
        public Int16 lock_ani_wep_idx;
        /// <summary>
        /// Int16, like lock_ani_wep_idx.
        /// </summary>
        public Int16 lock_ani_time;


        //### #255338_0
        public bool tag_chg_flg; //--- 表示のされかたの切り替え

        //### カスタムメイド
        public SByte scr_unprotect_flg;
        /// <summary>
        /// SByte that starts at 0.
        /// </summary>
        public SByte map_stop_err_flg;

        //### #255736_016 タイムカウントあり
        public Int16 map_stop_err_sizex;
        /// <summary>
        /// Int16 offset paired with map_stop_err_sizex.
        /// </summary>
        public Int16 map_stop_err_ofx;
        public Int16 sys_sc_flg; //--- システムチェック　cheat

        //### #255736_017 敵キャラ表示時のサイズ調整
        public Int16 emy_draw_add_cnt; //--- システムチェック　cheat
        /// <summary>
        /// Int16, so an index above 32767 cannot be held.
        /// </summary>
        public Int16 btl_emy_efe_idx; //---- 戦闘バトルファイルの番号


        //### #255736_019 キャラ表示用のスクロール補正
        public Int16 map_write_ofx;
        /// <summary>
        /// Int16, like map_write_ofx.
        /// </summary>
        public Int16 map_write_ofy; //-- グローバル指定なので遅い処理, FIELD_MODEはここだけ

        //### #352698　アニメーション移動処理用
        public Vector3 _up;
        /// <summary>
        /// Vector3 fields start at (0, 0, 0).
        /// </summary>
        public Vector3 kp_cam;
        public Vector3 kp_ye_cam;
        /// <summary>
        /// default(Quaternion) is (0, 0, 0, 0), not Quaternion.identity, which is (0, 0, 0, 1).
        /// kp_qua, bk_camera_rot and zukan_rot hold that all-zero value until assigned.
        /// </summary>
        public Quaternion kp_qua;

        //### #364410
        public int clrDrw;

        /// <summary>
        /// scr_font_size and the user message offsets are int. Each bk_ copy has its partner's
        /// type, so saving and restoring a position is exact.
        /// </summary>
        public int scr_font_size;
        public int scr_msg_user_x; //---- スクリプトAPIでスクリプトメッセージのｘ座標を移動させる
        public int scr_msg_user_y; //---- スクリプトAPIでスクリプトメッセージのｙ座標を移動させる
        public int bk_scr_msg_user_x; //---- スクリプトAPIでスクリプトメッセージのｘ座標を移動させる
        public int bk_scr_msg_user_y; //---- スクリプトAPIでスクリプトメッセージのｙ座標を移動させる

        /// <summary>
        /// selOption, selOptIdx and selOptNum are int and are separate from selOpt and selOptSta.
        /// </summary>
        public int selOption;
        public int selOptIdx;
        public int selOptNum;


        //---- #371611　

        public System.DateTime kijyun_dt;

        /// <summary>
        /// A DateTime field starts at DateTime.MinValue with Kind Unspecified. Subtracting that
        /// from a current time gives a very large TimeSpan.
        /// </summary>
        public System.DateTime kijyun_utc_dt;

        /// <summary>
        /// title_menu_end_flg is sbyte, sys_menu_pha and the help_idx values are short, and
        /// help_idx_ana_spd is int.
        /// </summary>
        public sbyte title_menu_end_flg;
        public short sys_menu_pha;
        public byte sub_cock_draw_cancel_flg;
        public short help_idx_ana_y;
        public short help_idx_sta_bk;
        public int help_idx_ana_spd;

        /// <summary>
        /// worp_name_bk, worp_bit_bk and cock_draw_alpha are sbyte; cock_half_wait is int.
        /// </summary>
        public sbyte worp_name_bk;
        public sbyte worp_bit_bk;
        public int cock_half_wait;
        public sbyte cock_draw_alpha;

        //### #371898
        public sbyte scr_tbox_msg_flg;
        /// <summary>
        /// The ply_next_* positions, hosei and directions are short. ply_next_move_not_cnt is
        /// sbyte, and ply_next_pos_key is a 64-bit long, matching the width of the input words.
        /// </summary>
        public short ply_next_pos_set_wait;
        public short ply_next_pos_wait;
        public short ply_next_pos_x;
        public short ply_next_pos_y;
        public short ply_next_pos_before_x;
        public short ply_next_pos_before_y;
        public short ply_next_pos_old_x;
        public short ply_next_pos_old_y;
        public short ply_next_key_dir;
        public short ply_next_key_dir_cnt;
        public short ply_next_pos_start_x;
        public short ply_next_pos_start_y;
        public short ply_next_pos_disp_x;
        public short ply_next_pos_disp_y;
        public short ply_next_hosei_x;
        public short ply_next_hosei_y;
        public sbyte ply_next_move_not_cnt;
        public short ply_next_talk_id;
        public long ply_next_pos_key;

        public bool shadow_use_flg; //---- false の時は　戦闘画面扱いに、二つのレイヤーで處理させる


        /// <summary>
        /// short that starts at 0.
        /// </summary>
        public short efe_end_next_pha;

        public float map_scale_f;
        public float map_scale_f2; //---- map_scaleをfloat型に変更したもの
        /// <summary>
        /// The map_top_obj_* times, type and mode are short; the on and wind flags are sbyte.
        /// </summary>
        public sbyte map_top_obj_on;
        public short map_top_obj_make_time;
        public short map_top_obj_make_time_max;
        public short map_top_obj_type;
        public short map_top_obj_mode;
        public short map_top_obj_sub_time;
        public sbyte map_top_obj_wind;
        public sbyte map_top_obj_wind_flg;

        //### #373177
        public int scr_work32;

        //### #373178
        public int title_bg_cnt;
        /// <summary>
        /// title_bg_cnt2 and title_bg_add are int, while title_bg_add_hugo is short.
        /// </summary>
        public int title_bg_cnt2;
        public int title_bg_add;
        public short title_bg_add_hugo;

        /// <summary>
        /// ship_btn_ctrl_typ, ship_chk_cancel and kakoi_cnt are int.
        /// </summary>
        public int ship_btn_ctrl_typ;
        public int ship_chk_cancel;
        public int kakoi_cnt;

        public short air_ship_obj_x;
        /// <summary>
        /// air_ship_obj_y is short, like air_ship_obj_x.
        /// </summary>
        public short air_ship_obj_y;

        //### #373178
        public short kotei_flo_cnt;
        /// <summary>
        /// These are mixed widths: top_draw_cnt and kakin_jump_flg are short, keep_kakin_point is
        /// int, review_flg and menu_btl_flg are sbyte, and bk_layer_zoom is a float.
        /// </summary>
        public short top_draw_cnt;
        public int keep_kakin_point;
        public short kakin_jump_flg;
        public sbyte review_flg;
        public sbyte menu_btl_flg;
        public float bk_layer_zoom;

        //### #373244 #355364
        public byte kakin_shop_flg;

        //### #355205
        public byte game_load_flg;
        /// <summary>
        /// byte, so it covers 0 to 255 and cannot go negative.
        /// </summary>
        public byte ply_fbx_load_idx;

        //### #352162
        public int def_chr_obj_num;

        //### #349175
        public byte ret_sel_flg; //---- 横振りか上下上げかの判別

        //### #346012
        public float time_f;

        //### #343101
        public int eat_keep_max;

        //### #343101
        public short yuka_dam_posx;
        /// <summary>
        /// yuka_dam_posy and yuka_dam_ptn are short, like yuka_dam_posx.
        /// </summary>
        public short yuka_dam_posy;
        public short yuka_dam_ptn;

        //### #338703
        public SByte jidou_muki;

        //### #337852
        public sbyte max_use_mode;

        //### #336570 #336272
        public Int16 key_pad_chg_draw;
        /// <summary>
        /// Int16 wait next to key_pad_chg_draw.
        /// </summary>
        public Int16 pad_chg_wait;

        //### #336272 FlgHalfDrawAlphaObj用
        public Int32 data_FlgHalfDrawAlphaObj;
        /// <summary>
        /// The data_FlgHalfDrawAlpha* values are Int32; heal_auto_pha is a byte.
        /// </summary>
        public Int32 data_FlgHalfDrawAlphaWork;
        public Int32 data_FlgHalfDrawAlphaAdd;
        public Int32 data_FlgHalfDrawAlphaWait;
        public byte heal_auto_pha;

        //---- #110360
        public bool atk_spd_up_flg;
        /// <summary>
        /// A bool next to atk_spd_up_flg; both start false.
        /// </summary>
        public bool two_active_flg;

        //---- #120704
        public bool efe_req_wait_chk; //---- 行動前のギミックエフェクト用待機

        //### #256503_0 カメラ配置データ作り直し
        public SByte list_camera_cancel;
        /// <summary>
        /// scr_msg_sel_wait is Int16; custom_idx_max is SByte.
        /// </summary>
        public Int16 scr_msg_sel_wait;
        public SByte custom_idx_max;

        //'### #119704
        public short custom_base_lv;
        /// <summary>
        /// custom_add_lv and custom_add_lv2 are short, like custom_base_lv.
        /// </summary>
        public short custom_add_lv;
        public short custom_add_lv2;

        //'### #119717
        public int custom_add_exp;
        /// <summary>
        /// custom_sub_exp and custom_base_exp are int, like custom_add_exp.
        /// </summary>
        public int custom_sub_exp;
        public int custom_base_exp;

        //'### #126961
        public SByte shop_sell_type;

        //'### #259795
        public Int16 tbox_wep_idx;

        //'### #261786
        public SByte dmg_yuka_chk;

        //'### #261786[59559]
        public Int32 btl_chart_draw_cnt;
        /// <summary>
        /// Int32, separate from btl_pha. The three bools that follow start false.
        /// </summary>
        public Int32 kepp_btl_pha;
        public bool emy_heni_flg;
        public bool emy_taru_iwa_flg;
        public bool leader_emy_flg;

        /// <summary>
        /// menu_pos_add_x and menu_pos_spd_x are int.
        /// </summary>
        public int menu_pos_add_x;
        public int menu_pos_spd_x;

        //### #253858
        public byte now_loading_type;   //---- ロードタイプ	

        //### #255577
        public byte soft_key_ret_hide;
        /// <summary>
        /// SByte, next to the byte soft_key_ret_hide.
        /// </summary>
        public SByte bup_all_clr_flg;

        //### #257623_0
        public byte zukan_jump_flg;

        //### #257623_1 30335
        public byte encount_off_mode;

        //### #258554
        public int menu_flick_jump_idx;
        /// <summary>
        /// menu_flick_jump_csr is int; max_use_flg is SByte and separate from the sbyte
        /// max_use_mode.
        /// </summary>
        public int menu_flick_jump_csr;
        public SByte max_use_flg;

        //### #259793
        public SByte item_dust_flg;

        //### #260255 カプセル
        public byte kakin_gatya_flg;
        /// <summary>
        /// map_full_flg is sbyte, while kakin_gatya_mode and kakin_gatya_level are byte and
        /// gatya_rare is Int16.
        /// </summary>
        public sbyte map_full_flg;
        public byte kakin_gatya_mode;
        public byte kakin_gatya_level;
        public Int16 gatya_rare;
        public SByte gatya_renzoku_flg;

        /// <summary>
        /// gatya_renzoku_idx is SByte; ticket_num is int.
        /// </summary>
        public SByte gatya_renzoku_idx;
        public int ticket_num;

        /// <summary>
        /// byte, covering 0 to 255.
        /// </summary>
        public byte gatya_rare_cnt;

        //### #260745
        public byte gatya_event_flg;
        /// <summary>
        /// gatya_skip_flg is a byte; save_admob_req_flg is SByte.
        /// </summary>
        public byte gatya_skip_flg;
        public SByte save_admob_req_flg;

        //### #260906
        public SByte bcombo_save_max;
        /// <summary>
        /// SByte, like bcombo_save_max.
        /// </summary>
        public SByte bcombo_psave_max;

        /// <summary>
        /// bcombo_menu_pha and its _back and _sub companions are sbyte, so a saved phase restores
        /// exactly.
        /// </summary>
        public sbyte bcombo_menu_pha;

        public sbyte bcombo_menu_pha_back;
        public SByte bcombo_skl_type_max;

        /// <summary>
        /// sbyte, so a cost above 127 cannot be stored.
        /// </summary>
        public sbyte now_max_cost;
        public sbyte bcombo_menu_pha_sub;

        /// <summary>
        /// bcombo_name_end and bcombo_list_show are sbyte.
        /// </summary>
        public sbyte bcombo_name_end;

        public sbyte bcombo_list_show;

        //### #261786[58923]
        public byte zukan_draw_chg_time;

        //### #try_next
        public int koukoku_buy_chk;

        //### #263142
        public SByte top_change_menu_flg;
        /// <summary>
        /// trophy_menu_flg is SByte, top_chg_flg is Int16, and top_chg_x and top_chg_y are Int32.
        /// </summary>
        public SByte trophy_menu_flg;
        public Int16 top_chg_flg;
        public Int32 top_chg_x;
        public Int32 top_chg_y;

        //### #263940
        public int emy_pos_area;
        /// <summary>
        /// int, like emy_pos_area.
        /// </summary>
        public int btl_emy_pos_num;

        //### #263942
        public Int16 symbol_enc_kaihi_cnt;
        /// <summary>
        /// These symbol_enc_* and symbol_sensei_flg values are Int16 and start at 0.
        /// </summary>
        public Int16 symbol_enc_kaihi_flg;
        public Int16 symbol_enc_kaihi_clr_wait;
        public Int16 symbol_enc_bonus_mode;
        public Int16 symbol_sensei_flg;

        //### #263943
        public bool symbol_kill_chk;
        /// <summary>
        /// Int32 counter, next to the bool symbol_kill_chk.
        /// </summary>
        public Int32 symbol_kill_cancel_cnt;

        //### #264804
        public Int32 taihou_hit_per; //---- 対象の敵キャラクターの命中率を保存しておく
        /// <summary>
        /// pre_action_csr and taihou_csr_flg are SByte, while taihou_hit_per is Int32.
        /// </summary>
        public SByte pre_action_csr; //---- 対象の敵キャラクターの命中率を保存しておく
        public SByte taihou_csr_flg;

        //### #267115
        public SByte taihou_active_flg; //---- タルでのメニュー動作の使用を判別

        //### #267116
        public SByte taihou_action_flg;
        /// <summary>
        /// The taihou_* bonuses and flags here are Int16. skill_use_flg is a bool that starts
        /// false.
        /// </summary>
        public Int16 turn_through_chr;
        public Int16 active_copy_chr;
        public Int16 taihou_charge_lv;
        public Int16 taihou_bonus_gold;
        public Int16 taihou_bonus_exp;
        public Int16 taihou_bonus_nor_drop;
        public Int16 taihou_bonus_rare_drop;
        public Int16 taihou_failed_flg;
        public Int16 taihou_str;
        public Int16 tougijyou_next_flg;
        public bool skill_use_flg; //---- スキルの確定使用キーが押されたらTrueになる



        //### #265237
        public SByte btl_pha_end_action_flg;

        //### #265238
        public SByte libra_mode_flg;

        //### #265239
        public int libra_scr_x_bk;
        /// <summary>
        /// The libra_* scroll backups, bases, offsets and positions are int and start at 0.
        /// </summary>
        public int libra_scr_y_bk;
        public int libra_base_x;
        public int libra_base_y;
        public int libra_add_x;
        public int libra_add_y;
        public int libra_chr_x;
        public int libra_chr_y;
        public int libra_cam_x;
        public int libra_cam_y;

        //### #266262
        public SByte boot_day_type;

        //### #266262
        public Int16 zenmetu_bonus_item_cnt;

        //### #267309
        public short tougijyou_btl_cnt;

        //### #267684
        public sbyte gatya_img_load_flg;

        //### #267950
        public int bk_kakin_point;

        //### #268088
        public short btl_admob_cnt;

        //### #268124
        public Int16 warp_cur;
        /// <summary>
        /// Int16, like warp_cur.
        /// </summary>
        public Int16 map_list_max;

        //### #268181
        public SByte home_flg;
        /// <summary>
        /// SByte, like home_flg.
        /// </summary>
        public SByte skill_equ_flg;

        //### #268217
        public SByte map_warp_fade_in_req;

        //### #305130
        public byte world_map_ret_flg;

        //### #268484
        public Int32 gousei_item_no;

        //### #268932
        public Int16 gousei_wep_atk;

        //### #269062_02
        public Int32 dlgDrwFlg; //---- ダイアログ表示

        //### #269764
        public Int16 equ_wep;

        //### #270084
        public Int16 equ_amr;

        //### #270086
        public Int16 equ_ace;

        //### #270092
        public Int16 equ_hed;

        //### #275260
        public SByte map_trap_menu_flg;

        //### #269938
        public SByte taihou_enable_flg;
        /// <summary>
        /// taihou_enable_add_y is Int16, the slot cursors are Int32, and taihou_zokusei is SByte.
        /// </summary>
        public Int16 taihou_enable_add_y;
        public Int32 taihou_slot_csr;
        public Int32 taihou_slot_csr_start;
        public SByte taihou_zokusei;

        //### #322851
        public int have_hokaku_tbl_idx;
        /// <summary>
        /// int, next to have_hokaku_tbl_idx.
        /// </summary>
        public int btl_energy_write;

        //### #283748
        public Int16 btl_emy_hokaku_idx_tbl_idx;
        /// <summary>
        /// zukan_cam starts at (0, 0, 0) and zukan_rot at the all-zero quaternion.
        /// zukan_field_of_view is 0.0 until assigned.
        /// </summary>
        public Vector3 zukan_cam;
        public Quaternion zukan_rot;
        public float zukan_field_of_view;
        public bool doubling_flg;

        //& #287086
        public SByte auto_quest_eve_flg;

        //### #287090
        public SByte auto_quest_lock_flg;

        //'### #308368
        public bool trap_btl_set_flg;

        //'### #325278
        public byte zukan_map_new_flg;

        //### #333675 ＮＰＣのマップ描画抑制 毎回更新させなくてもよい。ウェイトをつける
        public SByte mini_map_draw_wait;

        //### #334145
        public Int16[] mon_zukan_atama_tbl;
        /// <summary>
        /// Kept separately from mon_zukan_atama_tbl, so nothing here ties it to that array's
        /// Length. The array itself is null until assigned.
        /// </summary>
        public Int16 mon_zukan_atama_tbl_max;

        //### #333641
        public int btl_model_load_flg;
        /// <summary>
        /// btl_model_del_flg is an int, separate from btl_model_load_flg.
        /// </summary>
        public int btl_model_del_flg;

        //### #329094
        public Int16 recipe_disp_data_max;

        //### #329759
        public int auto_eve_chk_set_flg;
        /// <summary>
        /// int that starts at 0.
        /// </summary>
        public int continue_pos_chk_flg;

        //### イメージダウンロード
        public string download_text;
        /// <summary>
        /// download_file_name and download_text are strings that start null.
        /// </summary>
        public string download_file_name;

        //### #331966
        public SByte btl_mission_flg;
        /// <summary>
        /// btl_mission_success_flg is SByte, btl_mission_type is Int16, and the sub type and index
        /// are int.
        /// </summary>
        public SByte btl_mission_success_flg;
        public Int16 btl_mission_type;
        public int btl_mission_sub_type;
        public int btl_mission_sub_idx; //---- 特定モンスターにダメージを与える時の対象IDを入れとく

        //### #328262 チャートの生成を加算式に切り替える
        //### #334009 チャートの生成を加算式に切り替える
        public Int16 btl_mission_win_time; //---- 勝利条件の保存　一定時間時間内に入った時はＴＭの加算

        //### #328262 投了勝利条件
        public int btl_mission_defence_flg;
        /// <summary>
        /// The heal flags are int, like btl_mission_defence_flg.
        /// </summary>
        public int btl_mission_heal_hp_flg;
        public int btl_mission_heal_mp_flg;

        //### #334540 親子飛空艇ギミック
        public int btl_mission_total_dmg;

        //### #334540 親子飛空艇ギミック
        public int menu_ret_posy_ofs;

        //### #336674
        public SByte airship_chg_wait;

        //### #331970 活性化
        public Int16 drop_percentage_up;

        //### #331970 活性化
        public int menu_open_flg;
        /// <summary>
        /// menu_open_cnt, menu_open_spd and short_menu_dis are int.
        /// </summary>
        public int menu_open_cnt;
        public int menu_open_spd;
        public int short_menu_dis;

        //### #338192
        public int btl_metal_bonus;

        //### #338273
        public int menu_spe_job_flg;
        /// <summary>
        /// int counter paired with menu_spe_job_flg.
        /// </summary>
        public int menu_spe_job_cnt;

        //### #336652 食物を使用した際に金槌スキルなどを使用していないときはキャンセル
        public int btl_skill_use_item;

        //### #338344
        public int btl_lv_up_max_flg;

        //### #338421 とどめチェック
        public int btl_dam_kabau_chr;

        //### #338640 貫魂チェック
        public short kanden_skill_cancel;

        //## #339010
        public int bg_num;

        //### #355918
        public System.Int64 twitter_joy;

        //### #360329
        public short submarine_flg;

        //### #366842
        public bool btl_hatudou_motion_end_flg;
        /// <summary>
        /// A separate bool from btl_hatudou_motion_end_flg; both start false.
        /// </summary>
        public bool btl_hatudou_motion_end_flg2;

        //### #367605
        public short air_submarine_pha;

        //### #370077
        public short guild_shop_coin_mode;




        //### 

        public GameObject menu_efe_obj;
        /// <summary>
        /// menu_efe_obj_flg is SByte. The GameObject, Light and Camera fields that follow are null
        /// until assigned.
        /// </summary>
        public SByte menu_efe_obj_flg;
        public GameObject zukan_light_obj;
        public Light zukan_light;
        public GameObject btl_cam_obj_res;
        /// <summary>
        /// The only array here with an initialiser: it starts empty rather than null, so Length is
        /// 0 and a foreach over it runs no iterations.
        /// </summary>
        public GameObject[] btl_cam_obj = new GameObject[0];
        public Camera btl_cam;
        /// <summary>
        /// Int32, separate from the int btl_gcam_type.
        /// </summary>
        public Int32 btl_cam_type;

        //**********************************

        //カメラのフェード中の比較用
        public Vector3 bk_camera_pos;
        /// <summary>
        /// Quaternion that starts at (0, 0, 0, 0), like kp_qua, rather than identity.
        /// </summary>
        public Quaternion bk_camera_rot;

        //### #386208
        public int btl_fusion_list_max;
        /// <summary>
        /// The btl_fusion_* values are int and start at 0.
        /// </summary>
        public int btl_fusion_act_idx;
        public int btl_fusion_act_flg;
        public int btl_fusion_dam_up;
        public int btl_fusion_target;
        public int btl_fusion_target_type;
        public int btl_fusion_bk_act_chr;

        //### #386211
        public int skl_first_dam_up_flg;

        //### #386612
        public float timelimit;
        /// <summary>
        /// int that starts at 0, next to the float timelimit.
        /// </summary>
        public int map_obj_enable_req;

        //### 強いボス
        public bool btl_no_big_flg;
        /// <summary>
        /// btl_no_big_flg2 and btl_no_big_flg3 are independent bools.
        /// </summary>
        public bool btl_no_big_flg2;
        public bool btl_no_big_flg3;

        //### 強いボス
        public int btl_no_big_boss_idx;

        //### #386677 #386672
        public short main_quest_clear_cnt;
        /// <summary>
        /// short, like main_quest_clear_cnt.
        /// </summary>
        public short sub_quest_clear_cnt;

        //### #389151
        public GameObject fairy_efe; //---- 妖精エフェクトを格納

        /// <summary>
        /// SByte flag that starts at 0.
        /// </summary>
        public SByte scut_kakin_shop_flg;

        //### #389823
        public int btl_chart_idx; //---- 現在のチャート位置を格納

        //### #396560
        public int key_buf_clear_cnt;
        /// <summary>
        /// view_char is short; make_scr_x and make_scr_y are int.
        /// </summary>
        public short view_char;
        public int make_scr_x;
        public int make_scr_y;

        /// <summary>
        /// Null until assigned, so its Length cannot be read beforehand.
        /// </summary>
        public string[] memo_dialog_str;

        //### #397952 EX遠ダメージによる
        public long chg_key_flg;

        //### #398674
        public long chg_key_flgw;

        //### #book_unwind #88113 -- ここからゲームステータスのみ保存　可変長動的配列 変更しないので早し！
        public int plyIdx;															//  キャラクター設定
        /// <summary>
        /// These movement, load and map fields are Int32 and start at 0.
        /// </summary>
        public Int32       ply_sub_num;              //キャラクター設定
        public int ply_npc_num;                     //キャラクター設定
        public int ply_npc_img;                     //キャラクター設定
        public int ply_npc_muki;                    //キャラクター設定
        public Int32       now_mov_flg;              //移動　制御
        /// <summary>
        /// Int32 that starts at 0.
        /// </summary>
        public Int32       map_haba;                 //マッププルの横幅

        public Int32       spc_load_flg;             //ロード時の特別フラグ
        public Int32       game_think_cnt;

        public Int32       map_fade_cnt;
        public Int32       local_map_jmp;            //マップ移動スクリプト　読み込み済み
        public Int32       worp_on_flg;              //ワープ

        /// <summary>
        /// chg_not_cnt, worpPosAddX and worpPosAddY are Int32, separate from worpPosX and worpPosY.
        /// </summary>
        public Int32       chg_not_cnt;               //ロード時の特別フラグ
        public Int32       worpPosAddX;              //ロード時の特別フラグ
        public Int32       worpPosAddY;              //ロード時の特別フラグ

        public Int32       mapLvl;
        /// <summary>
        /// Int32, so mapNum copies into OldmapNum without a cast.
        /// </summary>
        public Int32       OldmapNum;

        public Int32       map_continue_flg;         //コンティニュー　特定フロアで回復
        public Int32       diaMod;                   //コマンド画面の状態を状態を記録

        public Int32       last_move_cnt;              //最後に踏んだ月
        public Int32       scr_unlock;                     //PSメッセージ送り
        /// <summary>
        /// Same Int32 type as player_walk_end_flg, so a backup between the two is exact.
        /// </summary>
        public Int32       player_walk_end_flg_bk;
        public Int32       gchr_talk_id;                     //ギルドマップ用 話しかけ先の指定

        public Int32       paint_init_flg;
        public Int32       move_masu_flg;              //移動　制御
        /// <summary>
        /// These Int32 fields start at 0. omori_wit_old shares omori_wit's type.
        /// </summary>
        public Int32       worp_ret;                   //ワープの再判定
        public Int32       omori_wit;
        public Int32       omori_wit_old;
        public Int32       brkChrIdx;              //壊れるキャラクター
        public Int32       squ_hit_cnt;              //スクワット
        public Int32       pshCnt;
        public Int32       bk_talk_id;
        public Int32       boots_time;               //ブーツ部分のエフェクト表示時間
        public Int32       spike_time;               //スパイクの部分のエフェクト表示時間
        public Int32       not_srip_cnt;

        /// <summary>
        /// old_speed, chr_ind_spd, throw_ofs and cntStp are Int32.
        /// </summary>
        public Int32       old_speed;                  //以前のスピード
        public Int32       chr_ind_spd;                  //移動　制御
        public Int32       throw_ofs;
        public Int32       cntStp;                     //連続ジャンプ
        public Int32       scr_msg_wait_mem;
        public Int32       scr_msg_next_cnt;           //　フレーム数　カウント

        public Int32       yes_no_flg;                 //ダイアログで使用する現在の開封しているダイアログ
        public Int32       title_wait;                 //タイトル画面での余白演算

        /// <summary>
        /// scr_now_x, scr_now_y, their w copies and the add_scr_* values are all Int32, so copying
        /// between them needs no cast.
        /// </summary>
        public Int32       scr_now_x;
        public Int32       scr_now_y;
        public Int32       scr_now_xw;
        public Int32       scr_now_yw;
        public Int32       add_scr_x;
        public Int32       add_scr_y;
        public Int32       add_scr_x_work;
        public Int32       add_scr_y_work;
        public Int32       scr_stop_idx;
        public Int32       next_sroll_init;
        /// <summary>
        /// deathMapCnt, deathMapNum and deathPlaNum are Int32, the same type as mapNum and plaNum.
        /// </summary>
        public Int32       deathMapCnt;
        public Int32       deathMapNum;
        public Int32       deathPlaNum;

        /// <summary>
        /// ms_lock_cnt and ms_lock_work are Int32.
        /// </summary>
        public Int32       ms_lock_cnt;
        public Int32       ms_lock_work;

        /// <summary>
        /// The ply_nor_skill_* values, including the two generations of old positions, are Int32
        /// and start at 0.
        /// </summary>
        public Int32       ply_nor_skill_button;
        public Int32       ply_nor_skill;
        public Int32       ply_nor_skill_mode;
        public Int32       ply_nor_skill_muki;
        public Int32       ply_nor_skill_x;
        public Int32       ply_nor_skill_y;
        public Int32       ply_nor_skill_x_old;
        public Int32       ply_nor_skill_y_old;
        public Int32       ply_nor_skill_x_old2;
        public Int32       ply_nor_skill_y_old2;
        public Int32       ply_nor_skill_add_x;
        public Int32       ply_nor_skill_add_y;
        public Int32       ply_nor_skill_talk_id;
        public Int32       ply_hit_mv_cnt;
        public Int32       nuru_vec;

        /// <summary>
        /// nuru_xw and nuru_yw are Int16, while nuru_vec and now_worp_hit are Int32.
        /// </summary>
        public Int16       nuru_xw;
        public Int16       nuru_yw;
        public Int32       now_worp_hit;

        /// <summary>
        /// mapNumDsp and plaNumDsp are Int16, so copying from the Int32 mapNum and plaNum keeps
        /// only the low 16 bits.
        /// </summary>
        public Int16       mapNumDsp;
        public Int16       plaNumDsp;
        public Int16       null_parts_map_num;

        /// <summary>
        /// magSelFlg, scr_move_flg and scr_sel_idx are Int16.
        /// </summary>
        public Int16       magSelFlg;
        public Int16       scr_move_flg;
        public Int16       scr_sel_idx;

        public Int32       worpPosXSub;                 //スイッチ接触イベント時の座標保持
        public Int32       worpPosYSub;                 //スイッチ接触イベント時の座標保持
        /// <summary>
        /// worpMukiSub is Int16, unlike the SByte worpMuki, while worpPosXSub and worpPosYSub are
        /// Int32 like worpPosX and worpPosY.
        /// </summary>
        public Int16       worpMukiSub;                  //スイッチ接触イベント時の座標保持
        public Int16       now_chr_worp_flg;                  //スイッチ接触イベント時の座標保持
        public Int16       now_hit_worp_idx;                  //スイッチ接触イベント時の座標保持
        public Int16       hit_worp_idx_cancel;                  //スイッチ接触イベント時の座標保持
        public Int16       now_hit_chr_num;                  //スイッチ接触イベント時の座標保持

        /// <summary>
        /// These Int16 offsets and counters start at 0.
        /// </summary>
        public Int16       chr_disp_off_x;
        public Int16       chr_disp_off_y;                 //凍る床　
        public Int16       last_sepa_cnt;
        public Int16       hpAdd;
        public Int16       gchr_up_disp_cnt;               //説明文の表示を調整

        /// <summary>
        /// The mini_map_png_* and mini_map_obj_* values are Int16, like mini_map_put_w and
        /// mini_map_put_h.
        /// </summary>
        public Int16       egg_mon_make_flg;
        public Int16       mini_map_zoom;
        public Int16       mini_map_put_w;  //ミニマップの横幅
        public Int16       mini_map_put_h;  //ミニマップの縦幅
        public Int16       mini_map_png_act;
        public Int16       mini_map_png_px;
        public Int16       mini_map_png_py;
        public Int16       mini_map_png_w;
        public Int16       mini_map_png_h;
        public Int16       mini_map_png_siz;
        public Int16       mini_map_obj_act;

        public Int16       mini_map_obj_px;
        public Int16       mini_map_obj_py;
        /// <summary>
        /// msg_next_lock, eve_mag_chr and door_op_msg_wait are Int16.
        /// </summary>
        public Int16       msg_next_lock;
        public Int16       eve_mag_chr;
        public Int16       door_op_msg_wait;      //NPCに指されないように

        //### 戦闘ソート用 #23996
        public Int16       snd_wait_cnt;             //NPCに指されないように
        /// <summary>
        /// The suikomi fields and map_floor_num_flo are Int16.
        /// </summary>
        public Int16       scr_eve_move_suikomi_eve;
        public Int16       scr_eve_move_suikomi_chr;
        public Int16       map_floor_num_flo;
        //### 戦闘ソート用 #23996 #123380
        public Int16       map_floor_num_nam;

        /// <summary>
        /// map_floor_num_typ and map_floor_num_idx are Int16, like map_floor_num_nam.
        /// </summary>
        public Int16       map_floor_num_typ;
        public Int16       map_floor_num_idx;
        public Int16       memo_dialog_mode;
        public Int16       jouhou_act;

        /// <summary>
        /// The scr_go_pause_* and ship_* values are Int16.
        /// </summary>
        public Int16       scr_go_pause_mode;
        public Int16       scr_go_pause_kill;
        public Int16       ship_chr_idx;
        public Int16       ship_chk_hit;
        public Int16       ship_exit_x;
        public Int16       ship_exit_y;

        /// <summary>
        /// ship_ori_x, ship_ori_y and ship_ori_idx are Int16, as are bomb_chr_idx and
        /// bom_throw_ofs.
        /// </summary>
        public Int16       ship_ori_x;
        public Int16       ship_ori_y;
        public Int16       ship_ori_idx;
        public Int16       bomb_chr_idx;
        public Int16       bom_throw_ofs;

        /// <summary>
        /// bom_act_ach_cnt and bom_act_ach_max are both Int16, so a count can reach any max up to
        /// 32767 without wrapping.
        /// </summary>
        public Int16 bom_act_num;
        public Int16 bom_act_pha;
        public Int16 bom_act_time_out;
        public Int16 bom_act_ach_cnt;
        public Int16 bom_act_ach_max;

        /// <summary>
        /// chr_make_pos_typ is Int16; the sbyte fields that follow are each limited to -128 to 127.
        /// </summary>
        public Int16 chr_make_pos_typ;
        public sbyte worpMuki2;
        public sbyte worpWalkOld;
        public sbyte spc_key_on;
        public sbyte move_add_lock;
        public sbyte move_add_muki;
        public sbyte separate_flg; //セパレートフラグ
        public sbyte map_png_num;
        public sbyte first_suberi_flg;
        public sbyte mst_lok_fall;
        public sbyte play_lock_cnt;
        /// <summary>
        /// sbyte, so a count above 127 wraps to -128 in an unchecked context.
        /// </summary>
        public sbyte plyDth; //自機死亡カウント
        public sbyte chr_ind_muki;
        public sbyte mapEV_clr_cansel;
        public sbyte spd_mul;
        public sbyte gchr_main_sub_flg;
        public sbyte dashAtk; //必殺技反応
        public sbyte spCnt;
        public sbyte spFlg;
        public sbyte hpCnt;
        public sbyte msg_qsv_set;
        public sbyte kaiwa_add_idx;
        public sbyte map_stop_no; //マップの処理停止
        public sbyte map_scroll_hosei_flg; //マップのちょんぎれをフォロー

        /// <summary>
        /// The chr_mov_* positions and scr_msg_bom_* and scr_msg_efeAge_* values are short.
        /// </summary>
        public short chr_mov_num_sub;
        public short chr_mov_x;
        public short chr_mov_y;
        public short scr_msg_bom_tim;
        public short scr_msg_bom_x;
        public short scr_msg_bom_y;
        public short scr_msg_efeAge_act;
        public short scr_msg_efeAge_idx;
        public short scr_msg_efeAge_cnt;
        public short scr_msg_efeAge_x;
        public short scr_msg_efeAge_y;
        public short scr_mag_act;

        /// <summary>
        /// ply_efe_num, ply_efe_cnt and ply_efe_dis are int, while ply_efe_vec, ply_efe_level and
        /// ply_rec_moreCnt are sbyte.
        /// </summary>
        public int ply_efe_num;
        public int ply_efe_cnt;
        public int ply_efe_dis;
        public sbyte ply_efe_vec;
        public sbyte ply_efe_level;
        public sbyte ply_rec_moreCnt;

        /// <summary>
        /// chr_eve_num and chr_eve_num_sub are int; the chr_eve_pos and fal_siz values are short.
        /// </summary>
        public int chr_eve_num;
        public int chr_eve_num_sub;

        public short chr_eve_pos_x;
        public short chr_eve_pos_y;
        public short chr_eve_fal_siz;
        public int inhala_dis;

        /// <summary>
        /// These ply_* and town_in_flg fields are sbyte and start at 0.
        /// </summary>
        public sbyte town_in_flg;
        public sbyte ply_fal_flg;
        public sbyte ply_acc_flg; //	//吹っ飛んでいる時フラグ
        public sbyte ply_plt_cnt; //	//落ちている時間
        public sbyte ply_plt_efe; //	//落ちている時間

        /// <summary>
        /// efe_ptn_idx and the ply_act_* values are int, and old_ply_act_num has ply_act_num's
        /// type.
        /// </summary>
        public int efe_ptn_idx;
        public int ply_act_flg;
        public int ply_act_num;
        public int old_ply_act_num;
        public int ply_act_time_out;
        public short ply_now_x;
        public short ply_now_y;
        /// <summary>
        /// sbyte, while ply_act_ach_max is int. If the max were 200, an sbyte count raised one at a
        /// time would go from 127 to -128 in an unchecked context and never reach it.
        /// </summary>
        public sbyte ply_act_ach_cnt;
        public int ply_act_ach_max;
        /// <summary>
        /// These int fields start at 0. mst_eve_cnt and mst_eve_suc are sbyte.
        /// </summary>
        public int next_magic_flg;  //			//次にかける魔法を予約する
        public int not_mag_cnt; //			//入力防止カウント
        public int select_cnt; //			//入力防止カウント
        public int ply_up_cnt; //	//レベルアップ表示カウント
        public sbyte mst_eve_cnt; //	//スクリプト演出用カウント
        public sbyte mst_eve_suc; //	//スクリプト演出をファイル単体で使用可能に変更
        /// <summary>
        /// ply_srp_cnt and ply_sub_srp_cnt are int, while their ply_srp_flg and ply_sub_srp_flg
        /// partners are sbyte.
        /// </summary>
        public int ply_srp_cnt; //	//スリップ時間
        public int ply_sub_srp_cnt; //	//スリップ時間

        //### 
        public int ply_wit_cnt; //	//待機時間c
        /// <summary>
        /// ply_hit_mst and ply_sub_jmp_flg_wait are int; the jump and move flags are sbyte.
        /// </summary>
        public int ply_hit_mst; //	//待機時間c
        public int ply_sub_jmp_flg_wait; //	//待機時間c
        public sbyte ply_sub_jmp_flg; //	ジャンプに使用
        public sbyte ply_sub_mov_flg; //	移動に使用
        public sbyte ply_sub_jmp_vec; //	ジャンプに使用

        /// <summary>
        /// These sbyte fields start at 0 and are limited to 127.
        /// </summary>
        public sbyte ply_chg_flg; //	イベント町に入った
        public sbyte ply_ent_flg; //	登場カウンター
        public sbyte ply_srp_flg;
        public sbyte ply_sub_srp_flg;
        public sbyte ply_ara_cnt; //	//落ちている時間
        public sbyte ply_jmp_cnt; //	//落ちている時間
        public sbyte ply_buf_chk; //	//バッファ

        //---- #346233
        public short mst_idx_sta;
        /// <summary>
        /// mst_idx_max, brk_idx_sta and brk_idx_max are short, like mst_idx_sta.
        /// </summary>
        public short mst_idx_max;
        public short brk_idx_sta;
        public short brk_idx_max;

        //### #358913 一周=９０度の極座標で実装する
        public int flo_start_idx;

        //### #358913 一周=９０度の極座標で実装する
        public short flo_idx_max;
        /// <summary>
        /// flo_ply_sub_flg, lif_idx_max, lif_thw_flg and sikake_idx_max are sbyte; put_uin_num is
        /// short.
        /// </summary>
        public sbyte flo_ply_sub_flg;
        public sbyte lif_idx_max;
        public sbyte lif_thw_flg;
        public sbyte sikake_idx_max;
        public short put_uin_num;

        /// <summary>
        /// int that starts at 0.
        /// </summary>
        public int hako_nose_cnt;
        //### #415685
        public short bosWarItemGetNum;
        /// <summary>
        /// bosWarItemGetTim and bosWarItemGetTimMax are short, so nothing here keeps the time at or
        /// below the max.
        /// </summary>
        public short bosWarItemGetTim;
        public short bosWarItemGetTimMax;

        //### #433459 雪の代わりに　移動不可属性の影響で移動アニメーションを停止する！
        public short atrWlkStiStart;

        //### #441718
        public short chgWlkCnt;

        //### #474685
        public int atrCnt_hedge_hit;
        /// <summary>
        /// atrCnt_L_hit and atrCnt_blk_hit are int, like atrCnt_hedge_hit.
        /// </summary>
        public int atrCnt_L_hit;
        public int atrCnt_blk_hit;

        ////### 戦闘のモンスターのサイズ調整
        public int draw_chr_zoom;
        /// <summary>
        /// draw_chr_zoom_idx and draw_chr_zoom_idx_sub are int, like draw_chr_zoom.
        /// </summary>
        public int draw_chr_zoom_idx;
        public int draw_chr_zoom_idx_sub;

        //### 落下処理要　マップ画像のずらし幅を記録しておく
        public int draw_fall_line;

        ////### マップ上部のロックオンを消す
        public int map_hit_umi;
        /// <summary>
        /// int, next to map_hit_umi; both start at 0.
        /// </summary>
        public int map_hit_base;
    }
}
