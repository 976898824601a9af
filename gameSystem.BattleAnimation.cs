/*
 * Drives battle-scene models. It maps animation names to Animator triggers or booleans, queues
 * delayed animation starts and loop ends in fixed slot arrays on GameLib, and loads the battle map
 * model with its map data. It also computes or restores character positions, colours and effect
 * spawn points. Allies sit at object ids read from scr_hensu[269+i], and ids below 9 are treated
 * as allies; enemy i sits at object 9+i, and the map sits at 121. A queue slot is free when its id
 * field is -1, and its check method counts the wait down by one per call, acting once it reaches
 * 0. Each name table and its type table are parallel arrays that must stay aligned by index.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Text;
using Project3D;
using System.Runtime.InteropServices;

public partial class gameSystem{
    /// <summary>
    /// Per object id, the index of the looping (type 1) animation last recorded by
    /// btl_animation_req, btl_animation_req2 or btl_emy_animation_req; 0 means there is nothing to
    /// restart. chr_ani_chg_chk reads it for allies only and looks it up in anime_name_tbl. In the
    /// type tables below, type 0 fires an Animator trigger and type 1 sets a boolean that stays on
    /// until obj_ani_end_set clears it. For any other type, btl_obj_animation_req sends nothing.
    /// </summary>
    public byte[] cobj_ani_type = new byte[300];
    /// <summary>
    /// Static, so one set of 300 object slots is shared by every gameSystem instance; a null slot
    /// means no object.
    /// </summary>
    public static GameObject[] cobj_data_obj = new GameObject[300];

    //Animation型アニメの登録名
    public string[] anime_name_tbl = {
        "stand",
        "stand2",
        "warai",
        "warai_big",
        "guu_big",
        "damage_front",
        "damage_back",
        "kougeki_front",
        "kougeki2_front",
        "item_use",
        "kaihi_back",
        "daisay_stand",
        "j_syounin_front",
        "tatigireru",
        "rune_get",
        "hide_in",
        "hide_out",
        "tansu_jump",
        "tansu_idle",
        "tansu_down",
        "hagemasi1_up",
        "hagemasi1_front",
        "hagemasi2_up",
        "hagemasi2_front",
        "j_syazai_up",
        "j_syazai_front",
        "j_ugoku_up",
        "j_ugoku_front",
        "j_ugokasu_up",
        "j_ugokasu_front",
        "j_farewell_front",
        "j_hanasikake_up",
        "j_hanasikake_front",
        "j_sihaisyaidle_front",
        "j_sihaisyabow_front",
        "j_sihaisyappun_front",
        "j_kaiten_up",
        "j_kaitentate_up",
        "j_kaitentate_front",
        "j_kaitenkumi_up",
        "j_kaitenkumi_front",
        "j_tornado_up",
        "j_tornado_front",
        "j_kasoku_up",
        "j_kasoku_front",
        "j_kasokutame_up",
        "j_kasokutame_front",
        "j_kasokujyosyou_up",
        "j_kasokujyosyou_front",
        "j_sirooi_up",
        "j_sirooi_front",
        "j_jyuryoku_up",
        "j_jyuryoku_front",
        "j_munou_up",
        "j_munou_front",
        "j_ikazuti_up",
        "j_ikazuti_front",
        "j_ninkan_up",
        "j_ninkan_front",
        "j_syoukanato_up",
        "j_syoukantate_up",
        "j_syoukantate_front",
        "j_syoukan_up",
        "j_syoukan_front",
        "j_varolls_up",
        "j_varolls_front",
        "j_fiveg_up",
        "j_fiveg_front",
        "j_fiveh_up",
        "j_fiveh_front",
        "alchemist_a1_up",
        "alchemist_a1_front",
        "pope_a1_up",
        "pope_a1_front",
        "pope_b2_up",
        "pope_b2_front",
        "hunter_a1_up",
        "hunter_a1_front",
        "solist_tame1",
        "solist_tame2",
        "solist_tame3",
        "solist_a1",
        "solist_b1",
        "solist_b2",
        "solist_b3",
        "solist_c4",
        "solist_a2",
        "solist_b4",
        "solist_a4",
        "solist_c1",
        "solist_c4_ready",
        "solist_c4_tame",
        "jago_fly",
        "jago_death",
        "setsuna4_5_front",
        "jiujiutsu3_front",
        "jiujiutsu_fly",
        "hagemasi_tokin",
        "bmagecent4_front",
        "bmagecent4_up",
        "cHell4_front",
        "cHell4_up",
        "cHell4_end",
        "tOak1_up",
        "tOak1_front",
        "tTrap3_up",
        "tTrap3_front",
        "sunstroke_up",
        "sunstroke_front",
        "sunstroke_end_up",
        "sunstroke_end_front",
        "confusion_up",
        "confusion_front",
        "confusion_end_up",
        "confusion_end_front",
        "sleep_in_up",
        "sleep_in_front",
        "sleep_up",
        "sleep_front",
        "sleep_end_up",
        "sleep_end_front",
        "weak_down",
        "curse_up",
        "curse_front",
        "curse_end_up",
        "curse_end_front",
        "panic_up",
        "panic_front",
        "panic_end_up",
        "panic_end_front",
        "fear_up",
        "fear_front",
        "fear_end_up",
        "fear_end_front",
        "madness_up",
        "midness_front",
        "madness_end_up",
        "madness_end_front",
        "nemui_up",
        "nemui_front",
        "memai_up",
        "memai_front",
        "sinindamage_up",
        "sinindamage_front",
        "boost_up",
        "boost_end_up",
        "avoid",
        "jouriki",
        "takefuse",
        "skill",
        "non_touch",
    };
    //アニメの種類
    public byte[] anime_type_tbl = {
        1, //stand
        1, //stand2
        0, //warai
        0, //warai_big
        0, //guu_big
        1, //damage_front
        1, //damage_back
        0, //kougeki_front
        0, //kougeki2_front
        0, //item_use
        0, //kaihi_back
        6, //daisay_stand
        6, //j_syounin_front
        0, //tatigireru
        0, //rune_get
        0, //hide_in
        1, //hide_out
        0, //tansu_jump
        0, //tansu_idle
        1, //tansu_down
        0, //hagemasi1_up
        1, //hagemasi1_front
        0, //hagemasi2_up
        1, //hagemasi2_front
        0, //j_syazai_up ★
        1, //j_syazai_front
        0, //j_ugoku_up ★
        1, //j_ugoku_front
        0, //j_ugokasu_up ★
        1, //j_ugokasu_front
        0, //j_farewell_front
        0, //j_hanasikake_up
        1, //j_hanasikake_front
        0, //j_sihaisyaidle_front
        0, //j_sihaisyabow_front
        0, //j_sihaisyappun_front
        0, //j_kaitenup
        0, //j_kaitentate_up ★
        1, //j_kaitentate_front
        0, //j_kaitenkumi_up ★
        1, //j_kaitenkumi_front
        0, //j_tornado_up ★
        1, //j_tornado_front
        0, //j_kasoku_up ★
        1, //j_kasoku_front
        0, //j_kasokutame_up ★
        1, //j_kasokutame_front
        0, //j_kasokujyosyou_up ★
        1, //j_kasokujyosyou_front
        4, //j_sirooi_up ★
        1, //j_sirooi_front
        0, //j_jyuryoku_up ★
        1, //j_jyuryoku_front
        0, //j_munou_up ★
        1, //j_munou_front
        0, //j_ikazuti_up ★
        1, //j_ikazuti_front
        0, //j_ninkan_up ★
        1, //j_ninkan_front
        0, //j_syoukanato_up
        0, //j_syoukantate_up ★
        1, //j_syoukantate_front
        0, //j_syoukan_up ★
        1, //j_syoukan_front
        0, //j_varolls_up
        1, //j_varolls_front
        0, //j_fiveg_up
        1, //j_fiveg_front
        0, //j_fiveh_up ★
        1, //j_fiveh_front
        0, //alchemist_a1_up 
        1, //alchemist_a1_front
        0, //pope_a1_up
        1, //pope_a1_front
        0, //pope_b2_up  ★
        1, //pope_b2_front
        0, //hunter_a1_up
        1, //hunter_a1_front
        5, //solist_tame1
        5, //solist_tame2
        5, //solist_tame3
        0, //solist_a1
        0, //solist_b1
        0, //solist_b2
        0, //solist_b3
        0, //solist_c4
        0, //solist_a2
        0, //solist_b4
        0, //solist_a4
        0, //solist_c1
        0, //solist_c4_ready
        5, //solist_c4_tame
        1, //jago_fly
        0, //jago_death
        0, //setsuna4_5_front
        0, //jiujiutsu3_front
        0, //jiujiutsu_fly
        0, //hagemasi_tokin
        0, //bmagecent4_front ★
        1, //bmagecent4_up
        0, //cHell4_front ★
        0, //cHell4_up
        0, //cHell4_end
        0, //tOak1_up ★
        1, //tOak1_front
        0, //tTrap3_up ★
        1, //tTrap3_front
        1, //sunstroke_up
        1, //sunstroke_front
        1, //sunstroke_end_up
        1, //sunstroke_end_front
        1, //confusion_up
        1, //confusion_front
        1, //confusion_end_up
        1, //confusion_end_front
        0, //sleep_in_up ★
        0, //sleep_in_front ★
        1, //sleep_up
        1, //sleep_front
        1, //sleep_end_up
        1, //sleep_end_front
        1, //weak_down
        1, //curse_up
        1, //curse_front
        1, //curse_end_up
        1, //curse_end_front
        1, //panic_up
        1, //panic_front
        1, //panic_end_up
        1, //panic_end_front
        1, //fear_up
        1, //fear_front
        1, //fear_end_up
        1, //fear_end_front
        1, //madness_up
        1, //midness_front
        1, //madness_end_up
        1, //madness_end_front
        0, //nemui_up
        0, //nemui_front
        0, //memai_up
        0, //memai_front
        0, //sinindamage_up ★
        0, //sinindamage_front ★
        0, //boost_up ★
        0, //boost_end_up
        0, //avoid ★
        0, //jouriki ★
        0, //takefuse ★
        0, //skill
        1, //non_touch ★
    };

//FBX型アニメの登録名
    private string[] emy_anime_name_tbl = {
        "battle_club",
        "battle_hit01",
        "battle_wait",
        "win_es",
        "warai",
        "battle_attack01",
        "damage_front",
        "damage_back",
        "battle_attack01",
        "battle_attack02",
        "daisay_stand",
        "j_syounin_idle",
        "j_syounin_meireiattack",
        "j_syazai_idle",
        "j_syazai_windup",
        "j_syazai_attack",
        "j_syazai_speakup",
        "j_ugoku_idle",
        "j_ugoku_wind",
        "j_ugoku_action",
        "j_ugoku_damage",
        "j_ugokasu_idle",
        "j_ugokasu_wind",
        "j_ugokasu_action",
        "j_ugokasu_damage",
        "j_estissimo3_idle",
        "j_estissimo3_magicr",
        "j_estissimo3_attack",
        "j_estissimo3_speakup",
        "j_estissimo3_speakdown",
        "j_kaitennuri_wind",
        "j_kaitennuri_attack",
        "j_kaitentate_wind",
        "j_kaitentate_attack",
        "j_kaitenkumi_idle",
        "j_kaitenkumi_wind",
        "j_kaitenkumi_attack",
        "j_kaitenkumi_damage",
        "j_tornado_wind",
        "j_tornado_attack",
        "j_tornado_speakup",
        "j_tornado_speakdown",
        "j_precio_purposedown",
        "j_precio_purposeup",
        "j_kasoku_idle",
        "j_kasoku_wind",
        "j_kasoku_attack",
        "j_kasoku_speakup",
        "j_kasokutame_idle",
        "j_kasokutame_wind",
        "j_kasokutame_attack",
        "j_kasokutame_speakup",
        "j_kasokujyosyou_idle",
        "j_kasokujyosyou_wind",
        "j_kasokujyosyou_attack",
        "j_kasokujyosyou_speakup",
        "j_sirooi_idle",
        "j_sirooi_wind",
        "j_sirooi_attack",
        "j_sirooi_speakup",
        "j_jyuryoku_idle",
        "j_jyuryoku_wind",
        "j_jyuryoku_attack",
        "j_jyuryoku_speakup",
        "j_jyuryoku_speakdown",
        "j_munou_idle",
        "j_munou_wind",
        "j_munou_attack",
        "j_munou_speakup",
        "j_ikazutimizu_idle",
        "j_ikazutimizu_wind",
        "j_ikazutimizu_attack",
        "j_ikazutimizu_speakup",
        "j_ikazutigae_idle",
        "j_ikazutigae_attack",
        "j_ninkan_idle",
        "j_ninkan_attack",
        "j_ninkan_speakup",
        "j_syoukanato_idle",
        "j_syoukanko_wind",
        "j_syoukanko_attack",
        "j_syoukanko_speakup",
        "j_syoukantate_idle",
        "j_syoukantate_wind",
        "j_syoukantate_attack",
        "j_syoukantate_speakup",
        "j_varolls_wind",
        "j_varolls_attack",
        "j_fiveg_idle",
        "j_fiveg_wind",
        "j_fiveg_attack",
        "j_fiveg_alert",
        "j_fiveg_furimuki",
        "j_fiveg_speakup",
        "j_fiveh_idle",
        "j_fiveh_wind",
        "j_fiveh_attack",
        "j_fiveh_speak",
        "b_alch_3a1_idle",
        "b_alch_3a1_up",
        "b_pope_3a1_idle",
        "b_pope_3a1_ready",
        "b_pope_3b2_idle",
        "b_pope_3b2_ready",
        "b_hunter_3a1_idle",
        "b_hunter_3a1_ready",
        "b_solist_3_tame01",
        "b_solist_3_tame02",
        "b_solist_3_tame03",
        "b_solist_3a1",
        "b_solist_3b1",
        "b_solist_3b2",
        "b_solist_3b3",
        "b_solist_3_special4",
        "b_solist_3_ennen",
        "b_solist_3b4",
        "hagemashi_takin",
        "b_bmagecento4_down",
        "b_bmagecento4_risenup",
        "b_bmagecento4_up",
        "b_bmagecento4_upidle",
        "b_bmagecento4_down_ready",
        "b_tOak1_up",
        "b_tOak1_down",
        "sunstroke",
        "confusion",
        "sleep",
        "devilblood",
        "panic",
        "fear",
        "madness",
        "nemui",
        "memai",
        "shinindamage",
        "_",
        "_",
        "_",
        "_",
    };
    //FBXアニメの種類
    public byte[] emy_anime_type_tbl = {
        1, //battle_club
        0, //battle_hit01
        1, //battle_wait
        1, //win_es
        0, //warai
        0, //battle_attack01
        0, //damage_front
        0, //damage_back
        0, //battle_attack01
        0, //battle_attack02
        6, //daisay_stand
        0, //j_syounin_idle
        0, //j_syounin_meireiattack
        0, //j_syazai_idle
        0, //j_syazai_windup
        0, //j_syazai_attack
        0, //j_syazai_speakup ★
        0, //j_ugoku_idle
        1, //j_ugoku_wind
        0, //j_ugoku_action
        0, //j_ugoku_damage
        0, //j_ugokasu_idle
        0, //j_ugokasu_wind
        0, //j_ugokasu_action
        0, //j_ugokasu_damage
        0, //j_estissimo3_idle
        0, //j_estissimo3_magicr
        0, //j_estissimo3_attack
        0, //j_estissimo3_speakup
        0, //j_estissimo3_speakdown
        0, //j_kaitennuri_wind
        0, //j_kaitennuri_attack
        0, //j_kaitentate_wind
        0, //j_kaitentate_attack
        0, //j_kaitenkumi_idle
        0, //j_kaitenkumi_wind
        0, //j_kaitenkumi_attack
        0, //j_kaitenkumi_damage
        0, //j_tornado_wind
        0, //j_tornado_attack
        0, //j_tornado_speakup
        0, //j_tornado_speakdown
        0, //j_precio_purposedown
        0, //j_precio_purposeup
        0, //j_kasoku_idle
        0, //j_kasoku_wind
        0, //j_kasoku_attack
        0, //j_kasoku_speakup
        0, //j_kasokutame_idle
        0, //j_kasokutame_wind
        0, //j_kasokutame_attack
        0, //j_kasokutame_speakup
        0, //j_kasokujyosyou_idle
        0, //j_kasokujyosyou_wind
        0, //j_kasokujyosyou_attack
        0, //j_kasokujyosyou_speakup
        0, //j_sirooi_idle
        0, //j_sirooi_wind
        0, //j_sirooi_attack
        0, //j_sirooi_speakup
        0, //j_jyuryoku_idle
        0, //j_jyuryoku_wind
        0, //j_jyuryoku_attack
        0, //j_jyuryoku_speakup
        0, //j_jyuryoku_speakdown
        0, //j_munou_idle
        0, //j_munou_wind
        0, //j_munou_attack
        0, //j_munou_speakup
        0, //j_ikazutimizu_idle
        0, //j_ikazutimizu_wind
        0, //j_ikazutimizu_attack
        0, //j_ikazutimizu_speakup
        0, //j_ikazutigae_idle
        0, //j_ikazutigae_attack
        0, //j_ninkan_idle
        0, //j_ninkan_attack
        0, //j_ninkan_speakup
        0, //j_syoukanato_idle ★
        0, //j_syoukanko_wind
        0, //j_syoukanko_attack
        0, //j_syoukanko_speakup
        0, //j_syoukantate_idle
        0, //j_syoukantate_wind
        0, //j_syoukantate_attack
        0, //j_syoukantate_speakup
        0, //j_varolls_wind
        0, //j_varolls_attack
        0, //j_fiveg_idle
        0, //j_fiveg_wind
        0, //j_fiveg_attack
        0, //j_fiveg_alert
        0, //j_fiveg_furimuki
        0, //j_fiveg_speakup
        0, //j_fiveh_idle
        0, //j_fiveh_wind
        0, //j_fiveh_attack ★
        0, //j_fiveh_speak
        0, //b_alch_3a1_idle ★
        0, //b_alch_3a1_up ★
        0, //b_pope_3a1_idle ★
        0, //b_pope_3a1_ready ★
        0, //b_pope_3b2_idle
        0, //b_pope_3b2_ready
        0, //b_hunter_3a1_idle ★
        0, //b_hunter_3a1_ready ★
        1, //b_solist_3_tame01
        1, //b_solist_3_tame02
        1, //b_solist_3_tame03
        0, //b_solist_3a1
        0, //b_solist_3b1
        0, //b_solist_3b2
        0, //b_solist_3b3
        0, //b_solist_3_special4
        0, //b_solist_3_ennen
        0, //b_solist_3b4
        0, //hagemashi_takin
        0, //b_bmagecento4_down
        0, //b_bmagecento4_risenup
        0, //b_bmagecento4_up
        0, //b_bmagecento4_upidle ★
        0, //b_bmagecento4_down_ready ★
        0, //b_tOak1_up
        0, //b_tOak1_down ★
        3, //sunstorke
        3, //confusion
        3, //sleep
        3, //devilblood
        3, //panic
        3, //fear
        3, //madness
        3, //nemui
        3, //memai
        0, //shinindamage
        2, //_
        2, //_
        2, //_
        2, //_
    };

    /// <summary>
    /// Euler angles in degrees per field 0-28, applied through Transform.Rotate to the map in slot
    /// 121 after loading. Every row here is zero, so the model keeps the orientation it was loaded
    /// with.
    /// </summary>
    private float[][] btbg_rotate_tbl = Enumerable.Range(0, 29).Select(f => new float[]{ 0f, 0f, 0f }).ToArray();
    /// <summary>
    /// Per field, one entry per Renderer, in the order GetComponentsInChildren returns them. Each
    /// row must be at least as long as the map has renderers.
    /// </summary>
    // fields 0-28 (map_fbx_name_tbl), up to 8 renderers each
    private bool[][] btbg_layer_cast_shadows_tbl = Enumerable.Range(0, 29).Select(f => Enumerable.Repeat(true, 8).ToArray()).ToArray();
    /// <summary>
    /// Same layout as the cast-shadow table, fed to Renderer.receiveShadows for each renderer of
    /// the map model; every entry here is true.
    /// </summary>
    private bool[][] btbg_layer_receive_shadows_tbl = Enumerable.Range(0, 29).Select(f => Enumerable.Repeat(true, 8).ToArray()).ToArray();
    /// <summary>
    /// Base asset names per field number. btl_3d_map_read appends "_0" for the model under
    /// 3D/MapModels and uses the bare name for the MapData under 3D/MapData, so field_num must be
    /// 0-28.
    /// </summary>
    private string[] map_fbx_name_tbl = new string[]{
        "map_000", "map_001", "map_002", "map_003", "map_004", "map_005", "map_006", "map_007", "map_008", "map_009",
        "map_010", "map_011", "map_012", "map_013", "map_014", "map_015", "map_016", "map_017", "map_018", "map_019",
        "map_020", "map_021", "map_022", "map_023", "map_024", "map_025", "map_026", "map_027", "map_028",
    };
    /// <summary>
    /// Animation indexes that chr_ani_chg_chk stops when they differ from a character's recorded
    /// loop. It is empty here, so that loop never runs and only the IsPlaying test can re-request
    /// the loop.
    /// </summary>
    private int[] chk_ani_name_tbl_idx_list = new int[]{};
    /// <summary>
    /// Default background number per map, used when btl_btbg_chg_tbl has no match.
    /// </summary>
    // by field (scr_hensu[299], 0-28 and 99): each fights on the field of its own number, field 99 on field 0
    private sbyte[] btl_btbg_tbl = new sbyte[]{
        0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28,
    }.Concat(Enumerable.Repeat((sbyte)0, 71)).ToArray();
    /// <summary>
    /// Background overrides per map (100 rows), read by btl_map_num_set. A first value of -1
    /// disables the override; otherwise a row is groups made of a background number, its stop-area
    /// indices and a -1 terminator. Every row here is just -1, so the default from btl_btbg_tbl is
    /// always used.
    /// </summary>
    private sbyte[][] btl_btbg_chg_tbl = Enumerable.Range(0, 100).Select(m => new sbyte[]{ -1 }).ToArray();
    /// <summary>
    /// Effect numbers read by efe_pos_hosei_chk for enemies: a listed number keeps its normal
    /// position, and an unlisted one is moved to the center bone. The table is empty here, so every
    /// enemy effect moves whenever a center bone was cached.
    /// </summary>
    private short[] non_center_mov_efe_tbl = new short[]{};
    /// <summary>
    /// For allies the meaning is reversed: only listed effect numbers, or -1, are moved to the
    /// center bone. The table is empty here, so only efe_no -1 moves for allies.
    /// </summary>
    private short[] chr_center_mov_efe_tbl = new short[]{};

    /// <summary>
    /// Puts character models back at their stand positions. Allies go to btl_chr_pos_dat plus 0.21
    /// per btl_chr_pos step on x, so a step of 2 adds 0.42. Allies with alpha 0 are left where they
    /// are.
    /// </summary>
    private void btl_end_fbx_mov_reset(GameLib app) {
        int cnt;

        for(cnt=0; cnt<app.btl_ply_max; cnt++) {
            if(app.btl_chr_alpha[cnt] != 0) {
                M_postTranslate2(app.scr_hensu[269+cnt],
                                  app.btl_chr_pos_dat[cnt,0]+(app.btl_chr_pos[cnt]*0.21f),
                                  app.btl_chr_pos_dat[cnt,1],
                                  app.btl_chr_pos_dat[cnt,2]);
            }
        }

        // Enemies are re-placed whatever their alpha, at object 9+(cnt-btl_ply_max), using
        // emy_pos_get with btl_chr_area minus 5 and the enemy's z offset added.
        for(cnt=app.btl_ply_max; cnt<app.btl_chr_max; cnt++) {
            M_postTranslate2(9+(cnt-app.btl_ply_max),
                              emy_pos_get(app,cnt,app.btl_chr_area[cnt]-5,0),
                              emy_pos_get(app,cnt,app.btl_chr_area[cnt]-5,1),
                              emy_pos_get(app,cnt,app.btl_chr_area[cnt]-5,2)+app.btl_chr_pos_ofsz[cnt]);
        }
    }

    //フィールド判定チェック用FBX MeshRender射影変更
    private void btl_3d_map_read(int field_num, int mode) {
        Renderer[] fbx_render = null;
        Vector3 temp_vec;
        int cnt = 0;
        int fbx_scene_cnt = 0;

        // Only mode 0 loads the model and builds the map object. Other modes redo the shadow
        // flags, the shift and the rotation on whatever already occupies slot 121.
        if(mode == 0) {
            GSYS.fbx_data_read(121, "3D/MapModels/"+map_fbx_name_tbl[field_num]+"_0", "obj");
            cobj_ani_loop_flg[121] = true;
            M_postScale(121, 1.0f, 1.0f, 1.0f);

            string dataPath = "3D/MapData/"+map_fbx_name_tbl[field_num];
            // When an asset bundle is loaded, the MapData comes from it under its bundle file name
            // plus ".asset"; otherwise it comes from Resources at the same path. Either way
            // FieldManager builds the battle map object from it.
            if(GSYS.assetBundleResources != null) {
                FieldManager.CreateBattleMapObject(GSYS.assetBundleResources.LoadAsset(GSYS.getFileNameAssetBundleResources(dataPath)+".asset") as MapData);
            } else {
                FieldManager.CreateBattleMapObject(Resources.Load<MapData>(dataPath));
            }
        }

        // レイヤーの取得
        fbx_render = GSYS.cobj_data_obj[121].GetComponentsInChildren<Renderer>();

        // レイヤーのShadow設定
        for(cnt = 0, fbx_scene_cnt = fbx_render.Length; cnt < fbx_scene_cnt; cnt++) {
            // Column cnt belongs to the cnt-th renderer in GetComponentsInChildren order, which
            // includes a renderer on the root object itself.
            fbx_render[cnt].castShadows    = btbg_layer_cast_shadows_tbl[field_num][cnt];
            fbx_render[cnt].receiveShadows = btbg_layer_receive_shadows_tbl[field_num][cnt];
        }

        // The shift is relative to the current position, so each call lowers the model another 2
        // units. Rotate likewise adds the table angles on top of the current rotation.
        temp_vec = GSYS.cobj_data_obj[121].transform.position;
        temp_vec.y = temp_vec.y-2.0f;
        GSYS.cobj_data_obj[121].transform.position = temp_vec;
        GSYS.cobj_data_obj[121].transform.Rotate(new Vector3(btbg_rotate_tbl[field_num][0],
                                                             btbg_rotate_tbl[field_num][1],
                                                             btbg_rotate_tbl[field_num][2]));
    }

    private void btl_map_png_set(GameLib app, int field_num) {
        // Always performs the full load (mode 0) for field_num.
        btl_3d_map_read(field_num, 0);
    }

    /// <summary>
    /// Chooses the battle background for map_num. btl_btbg_tbl gives the default, and an enabled
    /// override row lets the stop area holding the player's gchr position pick another background.
    /// Example row {3,0,2,-1,5,1,-1} with the player in area 1: group 3 lists 0 and 2, so no match;
    /// group 5 lists 1, so the result is 5. With the player in area 4, no group matches and the
    /// default stays.
    /// </summary>
    private int btl_map_num_set(GameLib app, int map_num) {
        int   cnt;
        int   num;

        int   loop_cnt;
        // 9999 marks "no area found"; any value at or above scr_stop_cnt skips the override
        // search.
        int   no=9999;

        int   btbg_num= btl_btbg_tbl[map_num];

        // チェック
        if(btl_btbg_chg_tbl[map_num][0] >= 0) {
            // 移動先特定
            for(cnt=0; cnt<app.scr_stop_cnt; cnt++) {
                // Areas are half-open rectangles, x in [scr_stop[cnt][0], scr_stop[cnt][2]) and y
                // in [scr_stop[cnt][1], scr_stop[cnt][3]), and the first area containing the
                // player wins.
                if(app.gchr_x[app.plyIdx]>=app.scr_stop[cnt][0] && app.gchr_x[app.plyIdx]<app.scr_stop[cnt][2] &&
                   app.gchr_y[app.plyIdx]>=app.scr_stop[cnt][1] && app.gchr_y[app.plyIdx]<app.scr_stop[cnt][3]) {
                    no=cnt;
                    break;
                }
            }

            if(no<app.scr_stop_cnt) {
                // cnt advances inside the body: once for the group's background number, then
                // through the while condition for each area index up to and including the -1.
                // Every group needs its -1 terminator for the while to stop inside the row.
                // loop_cnt = -1 carries the match out of both loops.
                for(cnt=0, loop_cnt=0; cnt<btl_btbg_chg_tbl[map_num].Length;) {
                    num=btl_btbg_chg_tbl[map_num][cnt++];
                    while(btl_btbg_chg_tbl[map_num][cnt++] != -1) {
                        if(btl_btbg_chg_tbl[map_num][cnt-1]==no) {
                            loop_cnt=-1;
                            break;
                        }
                    }
                    if(loop_cnt==-1) {
                        btbg_num=num;
                        break;
                    }
                }
            }
        }
        return btbg_num;
    }

    //アニメーション再生予約
    private void obj_ani_end_set2(GameLib app, int obj_idx, string ani_name, int wait) {
        // Queues a loop end by name for obj_idx in the first slot whose id is -1. When all
        // KEY_DIR_MOVE slots are busy, the request is dropped without notice.
        for(int req_cnt=0; req_cnt<gameSystem.KEY_DIR_MOVE; req_cnt++) {
            //空の予約枠に詰める
            if(app.obj_ani_end_req_dat[req_cnt, 0]==-1) {
                app.obj_ani_end_req_dat[req_cnt, 0]=obj_idx;
                app.obj_ani_end_req_dat[req_cnt, 1]=wait;
                app.obj_ani_end_req_name[req_cnt]=ani_name;
                break;
            }
        }
    }

    //アニメーション再生のために予約されているかチェック
    private void obj_ani_end_set_chk(GameLib app) {
        // Drains the queue filled by obj_ani_end_set2. A slot fires on the call that finds its
        // wait at 0, so wait 2 fires on the third call (2 to 1, 1 to 0, then fire). If the object
        // is gone, the slot is still freed, so the request is discarded.
        for(int req_cnt=0; req_cnt<gameSystem.KEY_DIR_MOVE; req_cnt++) {
            //予約あり
            if(app.obj_ani_end_req_dat[req_cnt, 0] != -1) {
                //ウエイト終了
                if(app.obj_ani_end_req_dat[req_cnt, 1]==0) {
                    //安全チェック(オブジェクトが消えていないか)
                    if(GSYS.cobj_data_obj[app.obj_ani_end_req_dat[req_cnt, 0]]!=null)
                        obj_ani_end_set(app, app.obj_ani_end_req_dat[req_cnt, 0], app.obj_ani_end_req_name[req_cnt]);
                    // Resetting all three fields returns the slot to the free state (-1) that
                    // obj_ani_end_set2 searches for.
                    app.obj_ani_end_req_dat[req_cnt, 0]=-1;
                    app.obj_ani_end_req_dat[req_cnt, 1]=0;
                    app.obj_ani_end_req_name[req_cnt]=string.Empty;
                } else {
                    app.obj_ani_end_req_dat[req_cnt, 1]--;
                }
            }
        }
    }

    //強制でアニメーションのチェックを書き換える枠
    private int motion_chg_chk(GameLib app, int idx, int mmode) {
        // Returns mmode unchanged, so chr_ani_chg_chk compares the list value directly with the
        // recorded loop.
        return mmode;
    }

    //変更
    private void chr_ani_chg_chk(GameLib app) {
        // For each living ally (flag bit 4 clear and hp above 0) with a recorded loop index, this
        // stops listed animations that differ from that loop. It then re-requests the loop if
        // anything was stopped or if it is no longer playing. Both checks use
        // GetComponent<Animation>() on the root object, which is separate from the child Animators
        // that btl_obj_animation_req drives.
        int cnt;
        int req_cnt;

        //キャラアニメ変更リクエスト
        for(cnt=0; cnt<app.btl_ply_max; cnt++) {
            req_cnt=0;
            //死亡時
            if((app.btl_chr_flg[cnt]&4)==0 && app.btl_chr_hp[cnt]>0) {
                // scr_hensu[269+cnt] holds the object id of ally cnt, the same mapping the
                // positioning methods use.
                int obj_idx=(int)app.scr_hensu[269+cnt];



                //アニメ型以外
                if(cobj_ani_type[obj_idx]>0) {
                    //常時チェックアニメ
                    //ここから
                    for(int chk_cnt=0; chk_cnt<chk_ani_name_tbl_idx_list.Length; chk_cnt++) {

                        //アニメ停止
                        //animationの停止
                        if(GSYS.cobj_data_obj[obj_idx]!=null && motion_chg_chk(app,cnt,chk_ani_name_tbl_idx_list[chk_cnt])!=cobj_ani_type[obj_idx]) {
                            GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().Stop(anime_name_tbl[motion_chg_chk(app,cnt,chk_ani_name_tbl_idx_list[chk_cnt])]);
                            req_cnt++;
                        }
                    }
                    //ここまで

                    if(req_cnt!=0
                       || (GSYS.cobj_data_obj[obj_idx]!=null && !GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().IsPlaying(anime_name_tbl[cobj_ani_type[obj_idx]]))) {
                        // Re-requests with no fade and mode 0; for a type 1 entry this sets its
                        // Animator boolean true again. cobj_ani_type is left as it is.
                        btl_obj_animation_req(obj_idx, anime_name_tbl[cobj_ani_type[obj_idx]], 0.0f, 0);
                    }
                }
            }
        }
    }

    //ループアニメーションの終了
    private void obj_ani_end_set(GameLib app, int obj_idx, string ani_name) {
        // Ends a looping animation by name. Ids below 9 look the name up in the ally tables and
        // others in the enemy tables, and only a type 1 entry has its boolean set false on every
        // child Animator. A type 0 name does nothing. An unmatched name resolves to index 0, which
        // is type 1 in both tables, so entry 0's boolean is cleared instead.
        if(GSYS.cobj_data_obj[obj_idx]!=null) {
            int ani_name_idx;
            //味方キャラ
            if(obj_idx<9) {
                ani_name_idx=btl_chr_ani_name_idx_get(ani_name);
                if(anime_type_tbl[ani_name_idx]==1) {
                    foreach(Animator anim in GSYS.cobj_data_obj[obj_idx].GetComponentsInChildren<Animator>()) {
                        anim.SetBool(anime_name_tbl[ani_name_idx], false);
                    }
                }
            } else {
                ani_name_idx=btl_emy_ani_name_idx_get(ani_name);
                if(emy_anime_type_tbl[ani_name_idx]==1) {
                    foreach(Animator anim in GSYS.cobj_data_obj[obj_idx].GetComponentsInChildren<Animator>()) {
                        anim.SetBool(emy_anime_name_tbl[ani_name_idx], false);
                    }
                }
            }
        }
    }

    //アニメーションを再生予約がかかっているかチェック
    private void obj_ani_end_chk(GameLib app) {
        // Drains chr_ani_end_req, whose slot columns are animation index, object id and wait. The
        // wait counts down once per call. At 0, the ally-table name for the index goes to
        // obj_ani_end_set, which still chooses its table by object id, and then the slot is freed.
        for(int req_cnt=0; req_cnt<gameSystem.KEY_DIR_MOVE; req_cnt++) {
            //アニメ予約あり
            if(app.chr_ani_end_req[req_cnt, 0]!=-1) {
                //管理種類フレームを待つ
                if(app.chr_ani_end_req[req_cnt, 2]!=0) {
                    app.chr_ani_end_req[req_cnt, 2]--;
                } else {
                    //アニメーション終了
                    obj_ani_end_set(app, app.chr_ani_end_req[req_cnt, 1], anime_name_tbl[app.chr_ani_end_req[req_cnt, 0]]);
                    app.chr_ani_end_req[req_cnt, 0]=-1;
                    app.chr_ani_end_req[req_cnt, 1]=0;
                    app.chr_ani_end_req[req_cnt, 2]=0;
                }
            }
        }
    }

    //アニメーション変更予約
    private void obj_ani_end_set(GameLib app, int no, int obj_idx, int wait) {
        // Queues the end of animation index no on obj_idx after wait calls of obj_ani_end_chk. All
        // three values are stored as sbyte, so each must lie in -128..127, and no must not be -1,
        // which marks a free slot. If the recorded loop of obj_idx is no, the record is cleared at
        // queue time, so chr_ani_chg_chk does not restart an animation that is about to end. A
        // full queue drops the request.
        for(int req_cnt=0; req_cnt<gameSystem.KEY_DIR_MOVE; req_cnt++) {
            //変更予約の空が出るまで
            if(app.chr_ani_end_req[req_cnt, 0] == -1) {
                app.chr_ani_end_req[req_cnt, 0]=(sbyte)no;
                app.chr_ani_end_req[req_cnt, 1]=(sbyte)obj_idx;
                app.chr_ani_end_req[req_cnt, 2]=(sbyte)wait;
                //LOOP形は外す
                if(cobj_ani_type[obj_idx]==no) cobj_ani_type[obj_idx]=0;

                break;
            }
        }
    }

    /// <summary>
    /// Places ally idx at its btl_chr_pos_dat position with ofsx added on x. Mode 0 also resets
    /// rotation to identity before applying the pos_dat angles (columns 3-5), so those angles start
    /// from a reset orientation; other modes keep the current rotation. Scale is always set, and
    /// kp_add_mini_ofs_x and kp_add_fuyuu_ofs_y are zeroed for this ally.
    /// </summary>
    private void btl_chr_pos_reset(GameLib app, int idx, int mode, float ofsx, float sx, float sy, float sz) {
        M_postTranslate2(app.scr_hensu[269+idx],
                          app.btl_chr_pos_dat[idx, 0]+ofsx,
                          app.btl_chr_pos_dat[idx, 1],
                          app.btl_chr_pos_dat[idx, 2]);

        if(mode==0) {
            if(GSYS.cobj_data_obj[app.scr_hensu[269+idx]]!=null) GSYS.cobj_data_obj[app.scr_hensu[269+idx]].transform.rotation=Quaternion.identity;
            M_postRotate2(app.scr_hensu[269+idx],
                          app.btl_chr_pos_dat[idx, 3],
                          app.btl_chr_pos_dat[idx, 4],
                          app.btl_chr_pos_dat[idx, 5]);
        }
        M_postScale(app.scr_hensu[269+idx],
                     sx,
                     sy,
                     sz);

        //座標系リセット
        app.kp_add_mini_ofs_x[idx]=0.0f;
        app.kp_add_fuyuu_ofs_y[idx]=0.0f;
    }

    private void btl_obj_animation_req_clear(GameLib app, int obj_idx) {
        // Frees every queued start for obj_idx, not just the first one. Starts already sent to the
        // Animator are unaffected.
        for(int cnt=0; cnt<gameSystem.KEY_DIR_MOVE; cnt++) {
            if(app.btl_obj_ani_req[cnt].obj_idx==obj_idx) {
                app.btl_obj_ani_req[cnt].obj_idx=-1;
                app.btl_obj_ani_req[cnt].mode=0;
                app.btl_obj_ani_req[cnt].wait=0;
                app.btl_obj_ani_req[cnt].fade_time=0.0f;
                app.btl_obj_ani_req[cnt].ani_name=string.Empty;
            }
        }
    }

    private void btl_obj_animation_req2(GameLib app, int obj_idx, string ani_name, float fade_time, int mode, int wait) {
        // Queues a start of ani_name on obj_idx in the first slot whose obj_idx is -1, to run
        // after wait calls of btl_obj_animation_chk. With no free slot the request is dropped.
        for(int cnt=0; cnt<gameSystem.KEY_DIR_MOVE; cnt++) {
            if(app.btl_obj_ani_req[cnt].obj_idx==-1) {
                app.btl_obj_ani_req[cnt].obj_idx=obj_idx;
                app.btl_obj_ani_req[cnt].mode=mode;
                app.btl_obj_ani_req[cnt].wait=wait;
                app.btl_obj_ani_req[cnt].fade_time=fade_time;
                app.btl_obj_ani_req[cnt].ani_name=ani_name;
                break;
            }
        }
    }

    private void btl_obj_animation_chk(GameLib app) {
        // Counts down each waiting slot, sends those at 0 to btl_obj_animation_req and frees them.
        // A request queued with wait 0 fires on the next call.
        for(int cnt=0; cnt<gameSystem.KEY_DIR_MOVE; cnt++) {
            if(app.btl_obj_ani_req[cnt].obj_idx!=-1) {
                if(app.btl_obj_ani_req[cnt].wait==0) {
                    btl_obj_animation_req(app.btl_obj_ani_req[cnt].obj_idx,
                                          app.btl_obj_ani_req[cnt].ani_name,
                                          app.btl_obj_ani_req[cnt].fade_time,
                                          app.btl_obj_ani_req[cnt].mode);
                    app.btl_obj_ani_req[cnt].obj_idx=-1;
                    app.btl_obj_ani_req[cnt].mode=0;
                    app.btl_obj_ani_req[cnt].wait=0;
                    app.btl_obj_ani_req[cnt].fade_time=0.0f;
                    app.btl_obj_ani_req[cnt].ani_name=string.Empty;
                } else {
                    app.btl_obj_ani_req[cnt].wait--;
                }
            }
        }
    }

    //キャラのアニメーション名のインデックスを返す関数
    public int btl_chr_ani_name_idx_get(string ani_name) {
        // Linear search that returns the first index whose name compares equal under
        // string.Compare. When nothing matches it returns 0, so an unknown name is handled exactly
        // like entry 0.
        int cnt, loop;
        int ret_num=0;
        for(loop=anime_name_tbl.Length,cnt=0;cnt<loop;cnt++) {
            if(string.Compare(ani_name, anime_name_tbl[cnt])==0) {
                ret_num=cnt;
                break;
            }
        }
        return ret_num;
    }

    /// <summary>
    /// Same search, but it returns -1 when nothing matches, which lets a caller tell an unknown
    /// name from entry 0. Matching goes through StringBuilder.Equals on builders that hold each
    /// name.
    /// </summary>
    public int btl_chr_ani_name_idx_get2(string ani_name) {
        int cnt, loop;
        int ret_num=-1;

        StringBuilder str_a=new StringBuilder();

        str_a.Length=0;
        str_a.Append(ani_name);
        for(loop=anime_name_tbl.Length,cnt=0;cnt<loop;cnt++) {
            StringBuilder str_b=new StringBuilder();
            str_b.Append(anime_name_tbl[cnt]);
            if(str_a.Equals(str_b)) {
                ret_num=cnt;
                break;
            }
        }
        return ret_num;
    }

    /// <summary>
    /// Enemy-table counterpart of btl_chr_ani_name_idx_get: first match wins and no match gives 0.
    /// A name listed twice in emy_anime_name_tbl therefore always resolves to its first position.
    /// </summary>
    public int btl_emy_ani_name_idx_get(string ani_name) {
        int cnt,loop;
        int ret_num=0;

        StringBuilder str_a=new StringBuilder();

        str_a.Length=0;
        str_a.Append(ani_name);

        for(loop=emy_anime_name_tbl.Length,cnt=0;cnt<loop;cnt++) {
            StringBuilder str_b=new StringBuilder();
            str_b.Append(emy_anime_name_tbl[cnt]);
            if(str_a.Equals(str_b)) {
                ret_num=cnt;
                break;
            }
        }
        return ret_num;
    }

    private void btl_animation_gobj_set(int chr_idx) {
    }

    private void btl_animation_gobj_set2(int chr_idx, int model_idx) {
    }

    // Animation変更
    // idx: オブジェクトID.
    // anime_idx: アニメーション名のインデックス
    private void btl_animation_obj_chg(int obj_idx, int anime_idx) {
    }

    /// <summary>
    /// Starts ani_name at once on every Animator under the object. Ids below 9 use the ally tables
    /// and others the enemy tables, and the entry's type selects SetTrigger (0) or SetBool true
    /// (1). The index comes from this instance's lookup but the parameter name comes from
    /// Glb.Wk.game_system, so both must hold the same tables. For every existing object, the name
    /// is then stored in cobj_ply_motion_name whatever its type.
    /// </summary>
    private void btl_obj_animation_req(int obj_idx, string ani_name, float fade_time, int mode) {
        if(GSYS.cobj_data_obj[obj_idx]!=null) {
            //味方キャラ
            if(obj_idx<9) {
                Animator[] anim;
                anim=GSYS.cobj_data_obj[obj_idx].GetComponentsInChildren<Animator>();
                int ani_name_idx=btl_chr_ani_name_idx_get(ani_name);
                if(anime_type_tbl[ani_name_idx]==0) {
                    for(int c = 0; c < anim.Length; c++) {
                        anim[c].SetTrigger(Glb.Wk.game_system.anime_name_tbl[ani_name_idx]);
                    }
                } else if(anime_type_tbl[ani_name_idx]==1) {
                    for(int c = 0; c < anim.Length; c++) {
                        anim[c].SetBool(Glb.Wk.game_system.anime_name_tbl[ani_name_idx],true);
                    }
                }
            } else {
                Animator[] anim;
                anim=GSYS.cobj_data_obj[obj_idx].GetComponentsInChildren<Animator>();
                int ani_name_idx=btl_emy_ani_name_idx_get(ani_name);
                if(emy_anime_type_tbl[ani_name_idx]==0) {
                    for(int c = 0; c < anim.Length; c++) {
                        anim[c].SetTrigger(Glb.Wk.game_system.emy_anime_name_tbl[ani_name_idx]);
                    }
                } else if(emy_anime_type_tbl[ani_name_idx]==1) {
                    for(int c = 0; c < anim.Length; c++) {
                        anim[c].SetBool(Glb.Wk.game_system.emy_anime_name_tbl[ani_name_idx],true);
                    }
                }
            }

            //モーション終了チェックのため再生中のアニメーション名を記憶
            GSYS.cobj_ply_motion_name[obj_idx]=ani_name;
        }
    }

    /// <summary>
    /// Sets false every type 1 boolean of anime_name_tbl on all child Animators of object chr,
    /// using the ally table even for enemy ids. It skips non_ani_idx (-1 skips none) and the
    /// indices equal to KEY_DIR_7 and KEY_DIR_5.
    /// </summary>
    private void chr_btl_animation_all_stop(GameLib app, int chr, int non_ani_idx) {
        int cnt;

        if(GSYS.cobj_data_obj[chr]!=null) {
            Animator[] anim;

            anim=GSYS.cobj_data_obj[chr].GetComponentsInChildren<Animator>();
            for(cnt = 0; cnt < anime_name_tbl.Length; cnt++) {
                if(anime_type_tbl[cnt]==1) {
                    if(non_ani_idx==-1 || non_ani_idx!=cnt) {
                        if(cnt!=gameSystem.KEY_DIR_7 &&
                           cnt!=gameSystem.KEY_DIR_5) {
                            for(int c = 0; c < anim.Length; c++) {
                                anim[c].SetBool(anime_name_tbl[cnt], false);
                            }
                        }
                    }
                }
            }
        }
    }

    private int btl_obj_animation_idx_chk(GameLib app, int chr, int ani_idx) {
        // The index passed in is returned unchanged.
        int btl_narabi=btl_narabi_idx_get(app,chr);
        return ani_idx;
    }

    private void btl_animation_req2(GameLib app, int chr, int ani_idx, float fade_time, int mode, int wait) {
        // Queues the start through btl_obj_animation_req2 but records the looping index in
        // cobj_ani_type at once, before the queued start plays. The record needs an existing
        // object, and index 6 is never recorded.
        btl_obj_animation_req2(app,chr, anime_name_tbl[ani_idx], fade_time, mode, wait);

        //ループアニメだったら記録
        if(GSYS.cobj_data_obj[chr]!=null && anime_type_tbl[ani_idx]==1 && ani_idx!=6) {
            cobj_ani_type[chr]=(byte)ani_idx;
        }
    }

    private void btl_animation_req(int chr, int ani_idx, float fade_time, int mode) {
        // Immediate version: it starts the animation now and records any type 1 index other than
        // 6, which is the record chr_ani_chg_chk later uses to restart it.
        btl_obj_animation_req(chr, anime_name_tbl[ani_idx], fade_time, mode);

        //ループアニメだったら記録
        if(GSYS.cobj_data_obj[chr]!=null && anime_type_tbl[ani_idx]==1 && ani_idx!=6) {
            cobj_ani_type[chr]=(byte)ani_idx;
        }
    }

    private void btl_emy_animation_req(int chr, int ani_idx, float fade_time, int mode) {
        // Enemy chr maps to object 9+chr and indexes emy_anime_name_tbl; every type 1 index is
        // recorded, with no exception for 6.
        btl_obj_animation_req(9+chr, emy_anime_name_tbl[ani_idx], fade_time, mode);

        //ループアニメだったら記録
        if(GSYS.cobj_data_obj[9+chr]!=null && emy_anime_type_tbl[ani_idx]==1) {
            cobj_ani_type[9+chr]=(byte)ani_idx;
        }
    }

    private void efe_pos_set(GameLib app, int idx, int mode) {
        // Writes a spawn point to efe_pos in hundredths of a unit, truncated to int. Allies use
        // the stand position plus 0.21 per btl_chr_pos step: x 1.5 with step 2 gives
        // (1.5+0.42)*100 = 192. Mode 2 overwrites this with the object's current world position.
        // An idx at or above btl_chr_max leaves efe_pos untouched.
        if(idx<app.btl_ply_max) {
            app.efe_pos[0]=(int)((app.btl_chr_pos_dat[idx, 0]+(app.btl_chr_pos[idx]*0.21f))*100.0f);
            app.efe_pos[1]=(int)(app.btl_chr_pos_dat[idx, 1]*100.0f);
            app.efe_pos[2]=(int)(app.btl_chr_pos_dat[idx, 2]*100.0f);
            //アタッチのエフェクトであればオブジェクトの座標参照で値上書き
            if(mode==2 && GSYS.cobj_data_obj[app.scr_hensu[269+idx]]!=null) {
                app.efe_pos[0]=(int)(GSYS.cobj_data_obj[app.scr_hensu[269+idx]].transform.position.x*100.0f);
                app.efe_pos[1]=(int)(GSYS.cobj_data_obj[app.scr_hensu[269+idx]].transform.position.y*100.0f);
                app.efe_pos[2]=(int)(GSYS.cobj_data_obj[app.scr_hensu[269+idx]].transform.position.z*100.0f);
            }
        } else if(idx<app.btl_chr_max) {
            app.efe_pos[0]=(int)(emy_pos_get(app,idx,app.btl_chr_area[idx]-5,0)*100.0f);
            app.efe_pos[1]=(int)(emy_pos_get(app,idx,app.btl_chr_area[idx]-5,1)*100.0f);
            app.efe_pos[2]=(int)((emy_pos_get(app,idx,app.btl_chr_area[idx]-5,2)+app.btl_chr_pos_ofsz[idx])*100.0f);

            // When scr_hensu[317] is 999, enemy effects are raised by 200 hundredths, which is 2
            // units on y.
            if(app.scr_hensu[317]==999) {
                app.efe_pos[1]+=2*100;
            }

            // Enemies of size 8 get a further y raise of KEY_DIR_ANA_ALL hundredths.
            if(app.btl_chr_size[idx]==8) {
                app.efe_pos[1]+=gameSystem.KEY_DIR_ANA_ALL;
            }
        }
    }

    //エフェクト位置補正用のボーン検索
    private void efe_pos_hosei_data_init(GameLib app, int chr_idx) {
        // Caches, per character, the index of the first transform named "center" in
        // GetComponentsInChildren order, or -1 when there is none or the object is missing.
        // chr_idx -1 scans all characters; any other value scans only that one. efe_pos_hosei_chk
        // applies the cached index to a fresh GetComponentsInChildren array, so the hierarchy must
        // not change in between.
        int cnt,loop,loop2;

        int start=0;
        int end=app.btl_chr_max;

        if(chr_idx!=-1) {
            start=chr_idx;
            end=chr_idx+1;
        }

        for(cnt=start;cnt<end;cnt++) {
            app.center_trans_idx_keep[cnt]=-1;
            //敵
            if(cnt>=app.btl_ply_max) {
                // Enemy character cnt sits at object 9+(cnt-btl_ply_max).
                if(GSYS.cobj_data_obj[9+cnt-app.btl_ply_max]!=null) {
                    StringBuilder centerstr=new StringBuilder();
                    centerstr.Length=0;
                    centerstr.Append("center");

                    Transform[] tr=GSYS.cobj_data_obj[9+cnt-app.btl_ply_max].GetComponentsInChildren<Transform>();
                    for(loop=tr.Length,loop2=0;loop2<loop;loop2++) {
                        StringBuilder findname=new StringBuilder();
                        findname.Append(tr[loop2].gameObject.name);
                        if(centerstr.Equals(findname)) {
                            app.center_trans_idx_keep[cnt]=(short)loop2;
                            break;
                        }
                    }
                }
            } else {
                if(GSYS.cobj_data_obj[(int)app.scr_hensu[269+cnt]]!=null) {
                    StringBuilder centerstr=new StringBuilder();
                    centerstr.Length=0;
                    centerstr.Append("center");

                    Transform[] tr=GSYS.cobj_data_obj[(int)app.scr_hensu[269+cnt]].GetComponentsInChildren<Transform>();
                    for(loop=tr.Length,loop2=0;loop2<loop;loop2++) {
                        StringBuilder findname=new StringBuilder();
                        findname.Append(tr[loop2].gameObject.name);
                        if(centerstr.Equals(findname)) {
                            app.center_trans_idx_keep[cnt]=(short)loop2;
                            break;
                        }
                    }
                }
            }
        }
    }

    //エフェクト発生位置補正
    private int efe_pos_hosei_chk(GameLib app ,int idx, int efe_no) {
        // Moves efe_pos onto character idx's cached center bone and returns 1 if it did, 0
        // otherwise. It needs battle_flg set and a cached bone. With efe_no -1, the bone's x and y
        // are subtracted from the current efe_pos, leaving an offset; any other number overwrites
        // x, y and z.
        int ret=0;
        int cnt;
        int loop;

        //アタッチされているボーン獲得済みであることを確認
        if(app.battle_flg && app.center_trans_idx_keep[idx]!=-1) {
            if(idx>=app.btl_ply_max) {
                if(GSYS.cobj_data_obj[9+idx-app.btl_ply_max]==null) {
                    return ret;
                }
                loop=non_center_mov_efe_tbl.Length;
                    for(cnt=0;cnt<non_center_mov_efe_tbl.Length;cnt++) {
                        if(non_center_mov_efe_tbl[cnt]==efe_no) break;
                    }
            } else {
                if(GSYS.gobj3d_tbl[(int)app.scr_hensu[269+idx]]==null) {
                    return ret;
                }
                loop=chr_center_mov_efe_tbl.Length;

                    for(cnt=0;cnt<chr_center_mov_efe_tbl.Length;cnt++) {
                        if(chr_center_mov_efe_tbl[cnt]==efe_no) break;
                    }

                    // Maps the ally search onto the shared test below. A hit sets cnt to Length,
                    // which equals loop, so the effect moves; a miss sets Length-1, which never
                    // equals loop. With the empty table, cnt becomes -1, so only efe_no -1 moves.
                    if(cnt!=chr_center_mov_efe_tbl.Length) {
                        cnt=chr_center_mov_efe_tbl.Length;
                    } else {
                        cnt=chr_center_mov_efe_tbl.Length-1;
                    }
            }

            // For enemies, cnt equals loop only when the search ran off the end, meaning the
            // effect number was not listed.
            if(cnt==loop || efe_no==-1) {
                Transform[] tr;
                if(idx>=app.btl_ply_max) {
                    tr=GSYS.cobj_data_obj[9+idx-app.btl_ply_max].GetComponentsInChildren<Transform>();
                } else {
                    tr=GSYS.cobj_data_obj[(int)app.scr_hensu[269+idx]].GetComponentsInChildren<Transform>();
                }
                Vector3 pos=tr[(int)app.center_trans_idx_keep[idx]].gameObject.transform.position;

                //エフェクトID-1指定時
                if(efe_no==-1) {
                    app.efe_pos[0]-=(int)(pos.x*100.0f);
                    app.efe_pos[1]-=(int)(pos.y*100.0f);
                } else {
                    app.efe_pos[0]=(int)(pos.x*100.0f);
                    app.efe_pos[1]=(int)(pos.y*100.0f);
                    app.efe_pos[2]=(int)(pos.z*100.0f);
                }

                ret=1;
            }
        }
        return ret;
    }

    /// <summary>
    /// Restores the stored colour at full alpha and sets btl_chr_alpha to 100. Mode 1 covers
    /// enemies, mode 2 everyone, and any other value allies only. Allies are always restored;
    /// enemies only when alive or when non_jaaku_mon_chk returns nonzero.
    /// </summary>
    private void btl_cha_alpha_reset(GameLib app, int mode) {
        int cnt;
        int start=0;
        int end=app.btl_ply_max;

        if(mode==1) { start=app.btl_ply_max; end=app.btl_chr_max; }
        else if(mode==2) { start=0; end=app.btl_chr_max;}

        for(cnt = start ; cnt < end ; cnt++) {
            if(non_jaaku_mon_chk(app, cnt)!=0 || app.btl_chr_hp[cnt]>0 || cnt<app.btl_ply_max) {
                g3d_col_set_chr(app, cnt,
                                app.btl_chr_col[cnt,0],
                                app.btl_chr_col[cnt,1],
                                app.btl_chr_col[cnt,2],
                                1.0f, 0);
                app.btl_chr_alpha[cnt]=100;
            }
        }
    }

    //アルファ値処理の位置関係ずらし
    private void btl_alpha_pos_reset(GameLib app) {
        // Requests alpha 100 for allies without flag 524288 and 0 for those with it, through
        // btl_chr_alpha_req_set rather than by setting the colour directly.
        for(int loop = 0; loop < app.btl_ply_max; loop++) {
            if(loop < app.btl_ply_max) {
                if((app.btl_chr_flg[loop]&524288)==0) {
                    btl_chr_alpha_req_set(app, loop, 100, 1, 0);
                } else {
                    btl_chr_alpha_req_set(app, loop, 0, 1, 0);
                }
            }
        }

        // Each ally with nonzero alpha and without flag 16777216 is reset to its position and
        // scale with mode 1, which keeps its rotation. If btl_efe_cam_roll_flg is set, the first
        // actor in btl_act_que_tbl also gets a rotation request back to its pos_dat angles.
        for(int loop = 0; loop < app.btl_ply_max; loop++) {
            if(app.btl_chr_alpha[loop]!=0 && (app.btl_chr_flg[loop]&16777216)==0) {
                btl_chr_pos_reset(app, loop, 1,
                                  (app.btl_chr_pos[loop]*0.21f),
                                  app.btl_chr_scale[loop,0],
                                  app.btl_chr_scale[loop,1],
                                  app.btl_chr_scale[loop,2]);

                if(app.btl_efe_cam_roll_flg && loop==app.btl_act_que_tbl[0]) {
                    btl_chr_rotate_req_set(app, loop, new Vector3(
                                               app.btl_chr_pos_dat[loop,3],
                                               app.btl_chr_pos_dat[loop,4],
                                               app.btl_chr_pos_dat[loop,5]), 8, 0);
                }
            }
        }
    }


    //アルファ値処理の位置関係ずらし
    private void btl_alpha_pos_rreset(GameLib app) {
        // For camera types KEY_DIR_17, KEY_DIR_22 and KEY_DIR_21, only the current actor's colour
        // is restored at full alpha. For any other camera type, only phase 6 does any work.
        if(app.btl_gcam_type==KEY_DIR_17
            ||app.btl_gcam_type==KEY_DIR_22
            ||app.btl_gcam_type==KEY_DIR_21
        ) {
            g3d_col_set_chr(app, app.btl_act_que_tbl[0],
                            app.btl_chr_col[app.btl_act_que_tbl[0],0],
                            app.btl_chr_col[app.btl_act_que_tbl[0],1],
                            app.btl_chr_col[app.btl_act_que_tbl[0],2],
                            1.0f, 0);

        } else if(app.btl_pha==6) {
            // Phase 6 sets colour directly instead of by request: visible allies become opaque, or
            // fully transparent when flag 524288 is set. They then get the same position and
            // rotation reset as in btl_alpha_pos_reset.
            for(int loop = 0; loop < app.btl_ply_max; loop++) {
                if(app.btl_chr_alpha[loop]!=0) {
                    if((app.btl_chr_flg[loop]&524288)==0) {
                        g3d_col_set_chr(app, loop,
                                        app.btl_chr_col[loop,0],
                                        app.btl_chr_col[loop,1],
                                        app.btl_chr_col[loop,2],
                                        1.0f, 0);
                    } else {
                        g3d_col_set_chr(app, loop,
                                        app.btl_chr_col[loop,0],
                                        app.btl_chr_col[loop,1],
                                        app.btl_chr_col[loop,2],
                                        0.0f, 0);
                    }
                    if((app.btl_chr_flg[loop]&16777216)==0) {
                        btl_chr_pos_reset(app, loop, 1,
                                          (app.btl_chr_pos[loop]*0.21f),
                                          app.btl_chr_scale[loop,0],
                                          app.btl_chr_scale[loop,1],
                                          app.btl_chr_scale[loop,2]);

                        if(app.btl_efe_cam_roll_flg && loop==app.btl_act_que_tbl[0]) {
                            btl_chr_rotate_req_set(app, loop, new Vector3(
                                                       app.btl_chr_pos_dat[loop,3],
                                                       app.btl_chr_pos_dat[loop,4],
                                                       app.btl_chr_pos_dat[loop,5]), 8, 0);
                        }
                    }
                }
            }
        }
    }
}
