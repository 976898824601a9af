/*
 * Builds an enemy's 3D model with its texture variant, shadow, tint and animation phase, releases
 * the battle's images, objects, textures and effect objects when a battle ends, and runs the
 * turn-order queue. The queue lives in app.btl_act_que_time_cnt, one countdown per character.
 * que_tbl_move_chk subtracts a per-character speed from each eligible countdown, and
 * act_que_time_cnt_zero_chk stops it once a living character reaches zero. que_tbl_reset sorts
 * living character indices into btl_act_que_tbl by ascending countdown, so slot 0 is the next
 * actor, which the command setup methods act on. que_tbl_move_draw places icons along a bar by
 * countdown, and act_time_ini and chg_act_que_tbl reshape countdowns or slot order.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class gameSystem
{
    /// <summary>
    /// Element 1 is dereferenced by btl_chr_img_init to reset its scale, so it must be non-null by
    /// the time that method runs.
    /// </summary>
    UnityEngine.GameObject[] gobj2d_tbl = new UnityEngine.GameObject[10];

    // shadow scale by monster image 0-3
    float[]		mon_marukage_scale_tbl = new float[]{ 1f, 1f, 1f, 1f };

    //-------------------------------------------------------------------------
    // 敵モデル表示
    void btl_emy_model_set( GameLib app ,int idx ,int area ,int flg )
    {
        // The two bits of btl_chr_flg2 choose the texture variant, and the transformation bit
        // 0x08000000 wins over 0x00400000. Every branch passes an enemy slot (idx minus
        // btl_ply_max) and an area slot (area minus 5) to btl_mon_fbx_road; for example, with
        // btl_ply_max 4 and idx 5 the enemy slot is 1.
        if( ( app.btl_chr_flg2[idx] & 0x08000000 ) != 0 ){		// 変身
            // A result of 0 from btl_kachin_tex_chg_emy_chk means it found no variant, and
            // KEY_DIR_13 is loaded in its place.
            int tmp_no = btl_kachin_tex_chg_emy_chk( app ,app.btl_chr_img_no[idx] ,app.btl_chr_col_no[idx] );
            if( tmp_no != 0 ){
                btl_mon_fbx_road( app ,app.btl_chr_img_no[idx] ,tmp_no ,idx - app.btl_ply_max ,area - 5 );
            }
            else{
                btl_mon_fbx_road( app ,app.btl_chr_img_no[idx] ,KEY_DIR_13 ,idx - app.btl_ply_max ,area - 5 );
            }
        }
        else if( ( app.btl_chr_flg2[idx] & 0x00400000 ) != 0 &&		// デスナイトは赤限定使用
                btl_boss_tex_chg_emy_chk( app ,app.btl_chr_img_no[idx] ,app.btl_chr_col_no[idx] ) != 0 ){
            // This path resets the tint to white, so the g3d_col_set_chr call further down draws
            // the model untinted; the other branches keep whatever tint btl_chr_col already held.
            app.btl_chr_col[idx,0] = 1.0f;
            app.btl_chr_col[idx,1] = 1.0f;
            app.btl_chr_col[idx,2] = 1.0f;
            btl_mon_fbx_road( app ,app.btl_chr_img_no[idx] ,KEY_DIR_14 ,idx - app.btl_ply_max ,area - 5 );
        }
        else{
            btl_mon_fbx_road( app ,app.btl_chr_img_no[idx] ,app.btl_chr_col_no[idx] ,idx - app.btl_ply_max ,area - 5 );
        }
        // When script variable 317 is not 999, the round shadow is used only if shadow_use_flg is
        // off. When it is 999, only image numbers KEY_DIR_12 and KEY_DIR_13 get a dedicated shadow
        // model. For enemy slot 2 the model is object 11 and the shadow object 141.
        // mon_marukage_scale_tbl has four entries, so the image number must be 0 to 3 here.
        if( app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999 ){
            if(app.shadow_use_flg != true) {
                btl_obj_marukage_set( 9 + (idx - app.btl_ply_max) ,139 + (idx - app.btl_ply_max), mon_marukage_scale_tbl[app.btl_chr_img_no[idx]] );
            }
        }
        else if( app.btl_chr_img_no[idx] == KEY_DIR_12 ){
            GSYS.fbx_data_read( 139 + (idx - app.btl_ply_max) ,"mon/shadow0" ,"fbx" );
            GSYS.obj_parent_set( 9 + (idx - app.btl_ply_max) ,139 + (idx - app.btl_ply_max) ,"shadow" );
        }
        else if( app.btl_chr_img_no[idx] == KEY_DIR_13 ){
            GSYS.fbx_data_read( 139 + (idx - app.btl_ply_max) ,"mon/shadow1" ,"fbx" );
            GSYS.obj_parent_set( 9 + (idx - app.btl_ply_max) ,139 + (idx - app.btl_ply_max) ,"shadow" );
        }
        // Applies the stored RGB tint with alpha 1 after the model and shadow are in place, so the
        // tint reaches the newly loaded model.
        g3d_col_set_chr( app ,idx ,app.btl_chr_col[idx,0] ,app.btl_chr_col[idx,1] ,app.btl_chr_col[idx,2] ,1.0f ,0 );
        if( GSYS.cobj_data_obj[9 + (idx - app.btl_ply_max)] != null ){
            // Each Animator under the model restarts the state it is in on layer 0 at a random
            // normalized time of (srnd % KEY_DIR_16)/30. This lets several copies of one monster
            // fall out of step.
            Animator[] animatorComponents = GSYS.cobj_data_obj[9 + (idx - app.btl_ply_max)].GetComponentsInChildren<Animator>();
            for ( int obj_cnt = 0 ; obj_cnt < animatorComponents.Length ; obj_cnt ++ ) {
                AnimatorStateInfo state = animatorComponents[obj_cnt].GetCurrentAnimatorStateInfo(0);
                animatorComponents[obj_cnt].Play(state.nameHash, -1, (float)(srnd(app) % KEY_DIR_16) / (float)30);
            }
        }
    }

    //-------------------------------------------------------------------------
    // round shadow
    void btl_obj_marukage_set( int no ,int kage_no ,float scale )
    {
        // The round shadow model goes into object kage_no, hung from the "shadow" node of object
        // no (from its origin when it has none) and spread flat by scale.
        GSYS.fbx_data_read( kage_no ,"mon/marukage" ,"fbx" );
        GSYS.obj_parent_set( no ,kage_no ,"shadow" );
        M_postScale( kage_no ,scale ,1f ,scale );
    }

    //-------------------------------------------------------------------------
    // キャラの位置セット
    void btl_chr_pos_set( GameLib app )
    {
        // Party rows come from script variables: the value at 269+i indexes a table at 538, where
        // a zero entry gives position 0 and any other value gives position 1.
        int i;

        for( i = 0 ; i < app.btl_ply_max ; i ++ ){
            if( app.scr_hensu[538 + app.scr_hensu[269 + i]] == 0 ){
                app.btl_chr_pos[i] = 0;
            }
            else{
                app.btl_chr_pos[i] = 1;
            }
        }
        // An enemy whose btl_chr_ptn[i] is non-negative gets a position from its area: 7 or less
        // gives 0, 8 to 10 gives 1, and anything higher gives 2. Enemies failing the test keep
        // their old position.
        for( i = 0 ; i < app.btl_emy_max ; i ++ ){
            if( app.btl_chr_ptn[i] >= 0 ){
                if( app.btl_chr_area[i + app.btl_ply_max] <= 7 ){
                    app.btl_chr_pos[i + app.btl_ply_max] = 0;
                }
                else if( app.btl_chr_area[i + app.btl_ply_max] <= 10 ){
                    app.btl_chr_pos[i + app.btl_ply_max] = 1;
                }
                else{
                    app.btl_chr_pos[i + app.btl_ply_max] = 2;
                }
            }
        }
    }

    //-------------------------------------------------------------------------
    // チップイメージを解放
    void btl_chr_img_init( GameLib app )
    {
        int		i  ,j;

        // Background, select and related images are kept when tougijyou_next_flg is nonzero, so
        // they can carry over into the next fight.
        if( app.tougijyou_next_flg == 0 ){		// 次の試技場チェック
            image_delete( app ,KEY_DIR_3 );		//背景
            image_delete( app ,KEY_DIR_4 );		//セレクト
            image_delete( app ,KEY_DIR_18 );		//背景2
            image_delete( app ,7 );
            image_delete( app ,KEY_DIR_23 );
        }
        // Frees the four enemy image slots, and setting every mst_img_tbl entry to -1 makes
        // btl_chr_img_set see all four as free.
        for( i = 0 ; i < 4 ; i ++ ){
            image_delete( app ,KEY_DIR_9 + i );//敵画像
        }
        for( i = 0 ; i < 4 ; i ++ ){
            app.mst_img_tbl[i] = -1;
        }
        // Six passes. Object i is deleted from the sys_save[KEY_DIR_29] count upward, so with a
        // value of 3 objects 0 to 2 survive. The first five indices also delete object
        // KEY_DIR_1+i, the KEY_DIR_2 objects starting at KEY_DIR_7+i*KEY_DIR_2, and four texture
        // records. Shadow object 131+i is deleted only when shadow_use_flg is off.
        for( i = 0 ; i < 6 ; i ++ ){
            if( i >= app.sys_save[KEY_DIR_29] ){
                deleteGameObjectRec( i ); 
            }
            if( i < 5 ){
                deleteGameObjectRec( KEY_DIR_1 + i );
                for( j = 0 ; j < KEY_DIR_2 ; j ++ ){
                    deleteGameObjectRec( KEY_DIR_7 + i * KEY_DIR_2 + j ); 
                }
                if(app.shadow_use_flg != true) {
                    deleteGameObjectRec( 131 + i );
                }
                deleteTexRec( 100 + i );
                deleteTexRec( KEY_ALL_WORK_IDX + i );
                deleteTexRec( 125 + i );
                deleteTexRec( 130 + i );
            }
        }
        deleteGameObjectRec( 8 );
        if(app.shadow_use_flg != true) {
            deleteGameObjectRec( 145 );
            deleteGameObjectRec( 146 );
            deleteGameObjectRec( 147 );
        }
        // Enemy models 9 to 12 and their textures are kept once btl_short_cut_num reaches
        // KEY_DIR_2. Shadow objects 139 to 142 are deleted with them, except when shadow_use_flg
        // is on and script variable 317 is 999.
        if( app.btl_short_cut_num < KEY_DIR_2 ){
            for( i = 0 ; i < 4 ; i ++ ){
                deleteGameObjectRec( 9 + i );
                if(app.shadow_use_flg != true) {
                    deleteGameObjectRec( 139 + i );
                }
                else {
                    if( app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999 ){
                        deleteGameObjectRec( 139 + i );
                    }
                }
                deleteTexRec( 108 + i );
                deleteTexRec( 114 + i );
            }
        }
        deleteGameObjectRec( 121 );
        // Clears the animation request slots. The effect objects below are destroyed and their
        // slots nulled, because later code tests these arrays against null.
        for( i = 0 ; i < KEY_DIR_MOVE ; i ++ ){
            app.btl_obj_ani_req[i] = null;
        }
        for( i = 0 ; i < 8; i ++ ){
            if( app.btl_efe_obj_id_tag[i] != null ){
                UnityEngine.Object.Destroy( app.btl_efe_obj_id_tag[i] );
                app.btl_efe_obj_id_tag[i] = null;
            }
        }
        for( i = 0 ; i < 8; i ++ ){
            if( app.btl_efe_obj_id[i] != null ){
                UnityEngine.Object.Destroy( app.btl_efe_obj_id[i] );
                app.btl_efe_obj_id[i] = null;
            }
            if( app.btl_efe_obj_id_ijou[i] != null ){
                UnityEngine.Object.Destroy( app.btl_efe_obj_id_ijou[i] );
                app.btl_efe_obj_id_ijou[i] = null;
            }
            if( app.limit_efe_obj_id[i] != null ){
                UnityEngine.Object.Destroy( app.limit_efe_obj_id[i] );
                app.limit_efe_obj_id[i] = null;
            }
            // Also destroys objects named limit0 to limit7 through a name lookup, which finds one
            // active object per name whether or not the array held it.
            GameObject obj = GameObject.Find( String.Format("limit{0}",i) );
            if( obj != null ){
                UnityEngine.Object.Destroy( obj );
            }
        }
        for( i = 0 ; i < 4 ; i ++ ){
            if( app.btl_efe_obj_id_emy[i] != null ){
                UnityEngine.Object.Destroy( app.btl_efe_obj_id_emy[i] );
                app.btl_efe_obj_id_emy[i] = null;
            }
        }
        keep_read_tex_name_reset();

        //----------------------
        //   ＵＩスケーリング解除
        //----------------------
        gobj2d_tbl[1].transform.localScale = new Vector3( 1, 1, 1);
        // Runs after all battle resources above have been released and the UI scale reset.
        Project3D.FieldManager.OnBattleEnd();
    }

    //-------------------------------------------------------------------------
    // 敵画像
    short btl_chr_img_set( GameLib app ,int img_no ,int pal_flg ,int idx )
    {
        int j;
        int work = 0;
        int num ,num_max;
        short ret = -1;

        // Returns the image slot for img_no; a negative img_no returns KEY_DIR_3 at once.
        if( img_no < 0 ){
            ret = KEY_DIR_3;
            return( ret );
        }
        j = 0;
        // With pal_flg 0 an existing slot that already holds img_no is reused. A nonzero pal_flg
        // sets j to 4, which skips the reuse and forces a free slot to be claimed.
        if( pal_flg == 0 ){
            for( ; j < 4 ; j ++ ){
                if( app.mst_img_tbl[j] == img_no ){
                    break;
                }
            }
        }
        else{
            j = 4;
        }
        num = j;
        num_max = 4;
        // Example: with mst_img_tbl {12,-1,-1,-1} and pal_flg 0, img_no 12 returns KEY_DIR_9.
        // img_no 30 claims slot 1, zeroes all_ptn 5732 to 5735 ((1432+1)*4 onward) and returns
        // KEY_DIR_9+1. When all four slots are taken by other images, the result is -1.
        if( num < num_max ){
            ret = (short)(KEY_DIR_9 + num + (pal_flg * 4));
        }
        else{
            for( j = 0 ; j < 4 ; j ++ ){
                if( app.mst_img_tbl[j] < 0 ){
                    break;
                }
            }
            if( j < 4 ){
                app.mst_img_tbl[j] = (short)img_no;
                app.all_ptn[(1432 + j) * 4] = 0;
                app.all_ptn[(1432 + j) * 4 + 1] = 0;
                app.all_ptn[(1432 + j) * 4 + 2] = 0;
                app.all_ptn[(1432 + j) * 4 + 3] = 0;
                ret = (short)(KEY_DIR_9 + j);
            }
        }
        return( ret );
    }

    //--------------------------------------------------------
    // アイテム及び技のグラフィックパスデータデータ
    void btl_attack_dat_set( GameLib app )
    {
        int efe_num = -1 ,efe_num_no = -1;
        // q_num is the script variable at 269 indexed by the acting character in slot 0. An entry
        // of 100 or more at 514+q_num takes the attack path, whose effect number is read from
        // column 1 of that item's item_dat_tbl row.
        int q_num = app.scr_hensu[269 + app.btl_act_que_tbl[0]];

        if( app.scr_hensu[514 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]] >= 100 ){				// 通常攻撃
            efe_num = item_dat_tbl[app.scr_hensu[514 + q_num]][1];
        }
        app.skillIdxSta  = 0;

        // With auto-change off, sys_save[KEY_DIR_8] equal to 1 and auto battle off, the step time
        // is 15 with an attack wait of 5. Otherwise the time drops to 3, the wait to 0 and
        // atk_auto_flg is set.
        app.startbtlaniTime = app.btlaniTime = 15 ;			//次の状態に写る時間
        if( app.btl_auto_flg_chg_chk_flg != true && app.sys_save[KEY_DIR_8] == 1 && app.btl_auto_flg != true ){
            app.atk_btl_wait = 5;
        }
        else{
            app.btlaniTime = 3;
            app.atk_btl_wait = 0;
            app.atk_auto_flg = true;
        }
        app.selBtl = 0;
        app.btl_com_dat = 1;			//コマンド
        app.btl_effect = KEY_DIR_SC_DN;			//エフェクト
        app.btl_pha = 4;			//フェーズ	
        // Bit value 2 in the actor's btl_chr_flg marks an attack command. Phase 4 is also one of
        // the phases que_tbl_move_draw checks.
        app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 2;			//フラグ
        ply_charge( app ,app.btl_act_que_tbl[0] ,2);
    }

    //--------------------------------------------------------
    // スキルデータ
    void btl_skill_use_dat_set( GameLib app ,int s_idx ,int tag )
    {
        app.btl_com_dat = 2;			//コマンド
        // have_item_list[s_idx] is the skill number, stored in k_skl_idx, skillIdxSta and the
        // actor's btl_chr_skill. Bit value 4 in btl_chr_flg marks a skill command.
        app.k_skl_idx = app.have_item_list[s_idx];			//技の番号
        app.skillIdxSta = app.have_item_list[s_idx];
        app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 4;			//フラグ
        app.btl_chr_skill[app.btl_act_que_tbl[0]] = (short)app.k_skl_idx;			//技の番号

        app.btl_moji_flg |= 2048;
        app.btlaniTime = KEY_DIR_SC_UP;
        app.moji_time = 11;
        // Stored as sbyte, so tag must fit in -128 to 127.
        app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)tag;
        app.btl_effect = KEY_DIR_10;			//エフェクト
        app.btl_pha = 4;//フェーズ
        int q_num = app.scr_hensu[269 + app.btl_act_que_tbl[0]];
        // When column 4 of the skill's skill_data_tbl row differs from 10, a particle tagged
        // efe_wait<q_num> is spawned at efe_pos scaled by 1/100. It is then found by name into
        // btl_efe_obj_id[q_num], which btl_chr_img_init destroys. With 10, only non_pos_reset_flg
        // is set. btl_efe_obj_id is cleared over eight entries, so q_num is expected below 8.
        if( skill_data_tbl[app.skillIdxSta][4] - 10 != 0 ){
            string tmp =string.Format( "efe_wait{0}" ,q_num ); 
            efe_pos_set( app ,app.btl_act_que_tbl[0] ,1 );
            efe_particle_set( 5 //no
                     ,app.efe_pos[0]/100f   //x
                     ,app.efe_pos[1]/100f   //y
                     ,app.efe_pos[2]/100f  //z
                     ,0f    //nax_time
                     ,1f    //scale_x
                     ,1f    //scale_y
                     ,0f  //start_time
                     ,new Vector3(0f, 0f, 0f)    //vec
                     ,new Vector3(0f, 0f, 0f)    //locatescacle
                     ,tmp   //tagname
                );
            app.btl_efe_obj_id[q_num] = GameObject.Find( tmp ); 
        }
        else{
            app.non_pos_reset_flg = true;
        }

    }

    //--------------------------------------------------------
    // 技アイテムセット
    void btl_item_list_set( gameSystem.GameLib app ,int no_max ,int efe_min ,int efe_max )
    {
        // Appends each item id from script variables 1303 onward (count at 1302) that is below
        // no_max and whose item_dat_tbl column 2 lies in efe_min to efe_max. The id test runs
        // first, so item_dat_tbl is indexed only for ids below no_max. Entries are added after
        // whatever count have_item_list_max already holds.
        for( int i = 0 ; i < app.scr_hensu[1302] ; i ++ ){//アイテム数
            if( app.scr_hensu[1303 + i] < no_max && item_dat_tbl[app.scr_hensu[1303 + i]][2] >= efe_min && item_dat_tbl[app.scr_hensu[1303 + i]][2] <= efe_max ){	//効果範囲内
                app.have_item_list[app.have_item_list_max++] = app.scr_hensu[1303 + i];
            }
        }
    }

    //--------------------------------------------------------
    // キュー表示
    void que_tbl_move_draw( GameLib app )
    {
        int i ,j ,k ,co_idx,cox ,bak_col_no = 0 ,ico_size;
        int move_time ,move_ofx ,move_ofy ,like_ptn ,last_ptn;
        Color tmp_col;

        int[] player_ptn = {603 ,604 ,605 ,606 ,607 ,608 };
        int[] area_col = {0xffffff ,0xff0000 ,0x00ff00 ,0x0000ff ,0x0000ff ,0xffff00 };

        // The bar starts at x 102, and y is 100 shifted by screen_ofy.
        move_ofx = 102;
        move_ofy = 100 - screen_ofy;

        like_ptn = 371;
        // req_col2 is saved before setColor(0) and restored after it, so that call leaves req_col2
        // unchanged.
        tmp_col = req_col2;
        setColor(0);
        req_col2 = tmp_col;

        move_time = 0;

        //---------------------
        //   疑似団子確認
        move_ofy += move_time;
        // While turn_through_chr or active_copy_chr is set, slot 0 holds that character for
        // drawing only. The original is put back after each pass.
        if( app.turn_through_chr != -1 ){
            bak_col_no = app.btl_act_que_tbl[0];
            app.btl_act_que_tbl[0] = app.turn_through_chr;
        }
        else if( app.active_copy_chr != -1 ){
            bak_col_no = app.btl_act_que_tbl[0];
            app.btl_act_que_tbl[0] = app.active_copy_chr;
        }
        // cox is the full countdown span. An icon's x offset is 332*count/cox, clamped to 332, so
        // a count of 0 sits at the bar's start. For example, cox 3320 and count 1660 give an
        // offset of 166.
        cox = app.btl_act_stn_time * KEY_DIR_ANA_ALL;
        // Nothing is drawn in these phases while either btl_no_big flag is set.
        if( ( app.btl_no_big_flg3 == true || app.btl_no_big_flg2 == true ) &&
            ( app.btl_pha == KEY_DIR_19 || app.btl_pha == 4 || app.btl_pha == KEY_DIR_18 ) ){
            //何もしない
        }
        else{
            // Walks from the last slot to slot 0, so the next actor's icon is drawn last. Dead
            // characters and out-of-range entries are skipped.
            for( i = app.btl_chr_max - 1 ; i >= 0 ; i -- ){
                if( app.btl_act_que_tbl[i] < app.btl_chr_max && app.btl_chr_hp[app.btl_act_que_tbl[i]] > 0 ){
                    co_idx = (332 * app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]]) / cox;
                    if( co_idx > 332 ){
                        co_idx = 332;
                    }
                    // Player icons come from player_ptn through script variable 269+index. Enemies
                    // use attribute icon 595+zoku-1, or 598 when zoku is 0.
                    if( app.btl_act_que_tbl[i] < app.btl_ply_max ){
                        draw_ptn( app ,player_ptn[app.scr_hensu[269 + app.btl_act_que_tbl[i]]] ,move_ofx + co_idx ,move_ofy );
                    }
                    else{
                        ico_size = 100;
                        if( app.btl_mst_zoku[app.btl_act_que_tbl[i] - app.btl_ply_max] != 0 ){
                            draw_ptn( app ,595 + app.btl_mst_zoku[app.btl_act_que_tbl[i] - app.btl_ply_max] - 1 ,move_ofx + co_idx ,move_ofy );
                        }
                        else{
                            draw_ptn( app ,598 ,move_ofx + co_idx ,move_ofy );		// 団子
                        }
                        // An enemy whose btl_emy_no is 999 to 1004 with nonzero agility, or whose
                        // monster_dat_tbl KEY_DIR_7 column has bit 8, gets a filled rectangle.
                        // Other enemies get the body status icon chosen by area minus 5.
                        if( app.btl_emy_no[app.btl_act_que_tbl[i] - app.btl_ply_max] >= 999 && app.btl_emy_no[app.btl_act_que_tbl[i] - app.btl_ply_max] < 1005 && app.btl_chr_agl[app.btl_act_que_tbl[i]] != 0 ){
                            fillRectRGB( move_ofx + co_idx +6 ,move_ofy +4 ,KEY_DIR_26 ,KEY_DIR_30 ,unchecked((int)0xff00ffff) ,0 ,1 );
                        }
                        else if( ( app.monster_dat_tbl[app.btl_act_que_tbl[i] - app.btl_ply_max][KEY_DIR_7] & 8 ) != 0 ){
                            fillRectRGB( move_ofx + co_idx +6 ,move_ofy +4 ,KEY_DIR_26 ,KEY_DIR_30 ,unchecked((int)0xff00ffff) ,0 ,1 );
                        }
                        else{
                            draw_ptn_sub( app ,emy_ico_ptn_tbl[app.btl_chr_area[app.btl_act_que_tbl[i]] - 5] ,move_ofx + co_idx +5 ,move_ofy +5 ,ico_size ,ico_size ,0 );		// 身体ステータス
                        }
                    }
                }
            }
        }
        if( app.turn_through_chr != -1 || app.active_copy_chr != -1 ){
            app.btl_act_que_tbl[0] = (short)bak_col_no;
        }
        //---------------
        //  攻撃以降
        if( app.btl_pha == 7 || app.btl_pha == 6 || app.btl_pha == 4 ){		// ダメージ表示以降
            if( ( app.btl_no_big_flg3 == true || app.btl_no_big_flg2 == true ) &&
                ( app.btl_pha == KEY_DIR_19 || app.btl_pha == 4 || app.btl_pha == KEY_DIR_18 ) ){
                //何もしない
            }
            else{
                if( app.turn_through_chr != -1 ){
                    bak_col_no = app.btl_act_que_tbl[0];
                    app.btl_act_que_tbl[0] = app.turn_through_chr;
                }
                else if( app.active_copy_chr != -1 ){
                    bak_col_no = app.btl_act_que_tbl[0];
                    app.btl_act_que_tbl[0] = app.active_copy_chr;
                }
                if( app.Attack_Target != -1 ){
                    // que_tbl_reset packs living characters into the front slots, so this range
                    // covers them when btl_chr_death matches the number of dead.
                    for( i = app.btl_chr_max - app.btl_chr_death - 1 ; i >= 0 ; i -- ){
                        for( j = 0 ; j < 4000 ; j ++ ){
                            if( app.btl_act_que_tbl[i] == app.btl_tag_set_tbl[j] ){
                                break;
                            }
                        }
                        if( j < 4000 ){
                            co_idx = (332 * app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]]) / cox;
                            if( co_idx > 332 ){
                                co_idx = 332;
                            }
                            if( app.btl_act_que_tbl[i] < app.btl_ply_max ){
                            }
                            else{
                                ico_size = 100;
                                if( app.btl_mst_zoku[app.btl_act_que_tbl[i] - app.btl_ply_max] != 0 ){
                                    draw_ptn( app ,595 + app.btl_mst_zoku[app.btl_act_que_tbl[i] - app.btl_ply_max] - 1 ,move_ofx + co_idx ,move_ofy );
                                }
                                else{
                                    draw_ptn( app ,598 ,move_ofx + co_idx ,move_ofy );		// 団子
                                }
                                if( app.btl_emy_no[app.btl_act_que_tbl[i] - app.btl_ply_max] >= 999 && app.btl_emy_no[app.btl_act_que_tbl[i] - app.btl_ply_max] < 1005 && app.btl_chr_agl[app.btl_act_que_tbl[i]] != 0 ){
                                    fillRectRGB( move_ofx + co_idx +6 ,move_ofy +4 ,KEY_DIR_26 ,KEY_DIR_30 ,unchecked((int)0xff00ffff) ,0 ,1 );
                                }
                                else if( ( app.monster_dat_tbl[app.btl_act_que_tbl[i] - app.btl_ply_max][KEY_DIR_7] & 8 ) != 0 ){
                                    fillRectRGB( move_ofx + co_idx +6 ,move_ofy +4 ,KEY_DIR_26 ,KEY_DIR_30 ,unchecked((int)0xff00ffff) ,0 ,1 );
                                }
                                else{
                                    draw_ptn_sub( app ,emy_ico_ptn_tbl[app.btl_chr_area[app.btl_act_que_tbl[i]] - 5] ,move_ofx + co_idx +5 ,move_ofy +5 ,ico_size ,ico_size ,0 );		// 身体ステータス
                                }
                            }
                        }
                    }
                }
            }
            if( app.turn_through_chr != -1 || app.active_copy_chr != -1 ){
                app.btl_act_que_tbl[0] = (short)bak_col_no;
            }
        }
    }

    //--------------------------------------------------------
    // キュー移動チェック
    void que_tbl_move_chk( GameLib app )
    {
        int j;
        bool flg = false;
        int move_count = 0;

        // Does nothing while a character is acting, kakure_end_flg is set or a fusion act is
        // pending.
        if( ( app.act_chr_flg || app.kakure_end_flg || app.btl_fusion_act_flg != 0 ) == false ){
            while( true ){
                // If a living character is already at zero, the speed pass is skipped and only the
                // queue is resorted.
                flg = act_que_time_cnt_zero_chk( app );
                if( flg == false ){
                    for( j = 0 ; j < app.btl_chr_max ; j ++ ){
                        // Characters with 0x01000000 in btl_chr_flg do not advance.
                        if( app.btl_chr_hp[j] > 0 && ( app.btl_chr_flg[j] & 0x01000000 ) == 0 ){
                            // Speed is agility plus agl2, plus agility times the summed add
                            // percentages over 100, plus hinshi_param_get. Example: agility 50,
                            // add 20 percent and a bonus of 0 give 60.
                            int sokudo = app.btl_chr_agl[j] + app.btl_chr_agl2[j] + app.btl_chr_agl[j] * (app.btl_chr_add_agl[j] + app.btl_chr_add_agl2[j]) / 100 + hinshi_param_get(app, j, app.btl_chr_agl[j]);
                            if( app.btl_chr_hp_max[j] > 0 ){
                                int hp_per = (app.btl_chr_hp[j] * 100) / app.btl_chr_hp_max[j];
                                // Below 10 percent HP speed rises 15 percent, so 60 becomes 69;
                                // below KEY_DIR_16 percent it rises 5 percent. An hp_max of 0
                                // skips this step and the division.
                                if( hp_per < 10 ){
                                    sokudo = (sokudo * 115) / 100;
                                }
                                else if( hp_per < KEY_DIR_16 ){
                                    sokudo = (sokudo * 105) / 100;
                                }
                            }
                            // The 0x20000000 bit (+60 percent) takes precedence over
                            // transformation (doubling), so they never stack. The leader_kouka 8
                            // bonus applies only to enemies, and the flg2 top bit doubles the
                            // result again.
                            if( ( app.btl_chr_flg[j] & 0x20000000 ) != 0 ){		// ヒビキの精(マイナス)
                                sokudo += (sokudo * 6) / 10;
                            }
                            else if( ( app.btl_chr_flg[j] & 0x08000000 ) != 0 ){		// 変身
                                sokudo += sokudo;
                            }
                            if( app.leader_kouka == 8 && j >= app.btl_ply_max ){
                                sokudo += (sokudo * KEY_DIR_1) / 100;	// 疲労の香り
                            }
                            if( ( app.btl_chr_flg2[j] & 0x80000000 ) != 0 ){	// ヤドリギの種
                                sokudo += sokudo;
                            }
                            // Counts are floored at 0, so several characters can reach zero in the
                            // same pass; que_tbl_reset keeps the lower index first among them.
                            app.btl_act_que_time_cnt[j] -= sokudo;
                            if( app.btl_act_que_time_cnt[j] <= 0 ){
                                app.btl_act_que_time_cnt[j] = 0;
                            }
                        }
                    }
                    flg = act_que_time_cnt_zero_chk( app );
                }
                // The queue is resorted after every pass. Outside auto battle this is one pass per
                // call. In auto battle passes repeat until someone reaches zero, and after more
                // than 200 repeats act_chr_flg is forced on.
                que_tbl_reset( app );
                if( app.act_chr_flg || flg || app.btl_auto_flg != true ){
                    break;
                }
                else{
                    move_count ++;
                    if( move_count > 200 ){
                        app.act_chr_flg = true;
                        break;
                    }
                }
            }
        }
    }

    //--------------------------------------------------------
    // 時間切れで処理ストップ
    bool act_que_time_cnt_zero_chk( GameLib app )
    {
        int j;
        bool ret = false;
        // Takes the lowest-index living character at or below zero, zeroes it, resorts the queue
        // and sets act_chr_flg. If none is found it returns false and changes nothing.
        for( j = 0 ; j < app.btl_chr_max ; j ++ ){
            if( app.btl_chr_hp[j] > 0 && app.btl_act_que_time_cnt[j] <= 0 ){
                app.btl_act_que_time_cnt[j] = 0;
                que_tbl_reset( app );
                app.act_chr_flg = true;
                ret = true;
                break;
            }
        }
        return( ret );
    }

    //--------------------------------------------------------
    // キューテーブルのソート
    void que_tbl_reset( GameLib app )
    {
        // While scr_btl_wait_idx is set and btl_tut_flg is nonzero, the order is left as it is.
        if( app.scr_btl_wait_idx != -1 && app.btl_tut_flg != 0 ){	// スクリプト待機中
            return;
        }
        int cnt = 1 ,k ,l ,j;
        // An insertion sort of living indices by ascending count into slots 0 to cnt-1. Dead
        // characters are left out, and slots past the living count keep old values. On a tie the
        // newcomer goes after the equal entry. Counts {0:30, 1:10, 2:30} give [1,0,2].
        app.btl_act_que_tbl[0] = -1;
        for( j = 0 ; j < app.btl_chr_max ; j ++ ){
            if( app.btl_chr_hp[j] > 0 ){
                if( app.btl_act_que_tbl[0] == -1 ){
                    app.btl_act_que_tbl[0] = (short)j;
                }
                else{
                    for( k = cnt - 1 ; k >= 0 ; k -- ){
                        if( app.btl_act_que_time_cnt[app.btl_act_que_tbl[k]] == app.btl_act_que_time_cnt[j] ){
                            break;
                        }
                        else if( app.btl_act_que_time_cnt[app.btl_act_que_tbl[k]] > app.btl_act_que_time_cnt[j] ){
                            app.btl_act_que_tbl[k + 1] = app.btl_act_que_tbl[k];
                        }
                        else{
                            break;
                        }
                    }
                    app.btl_act_que_tbl[k + 1] = (short)j;
                    cnt ++;
                }
            }
        }
    }

    //--------------------------------------------------------
    // 行動の時間初期化
    void act_time_ini( GameLib app ,int mode ,int add_rnd = 0 )
    {
        int i;
        // co starts at the larger side's count minus one and steps per character in queue order,
        // so earlier slots get larger co and smaller factors.
        int co = app.btl_ply_max;

        if( app.btl_ply_max < app.btl_emy_max ){
            co = app.btl_emy_max;
        }
        co --;
        if( mode == 0 ){
            for( i = 0 ; i < app.btl_chr_max ; i ++ ){
                if( app.btl_act_que_tbl[i] < app.btl_ply_max ){
                    // The percent factor is truncated before use: with KEY_DIR_SC_DN*co equal to
                    // 83, (332-83)*100/332 is 75, so a count of 400 becomes 300. Mode 0 scales
                    // players only and can add KEY_DIR_6 times 0 to 8.
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = (app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] * ((332 - (KEY_DIR_SC_DN * co)) * 100 / 332)) / 100;

                    co --;

                    if( add_rnd != 0 ){		//少しランダムに状態を初期化
                        app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] += KEY_DIR_6 * (srnd( app ) % 9);
                    }
                }
            }
        }
        else if( mode == 1 ){
            for( i = 0 ; i < app.btl_chr_max ; i ++ ){
                if( app.btl_act_que_tbl[i] >= app.btl_ply_max ){
                    // Mode 1 scales enemies the same way and can add 140 times 1 to KEY_DIR_4,
                    // with co stepped after the random add.
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = (app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] * ((332 - (KEY_DIR_SC_DN * co)) * 100 / 332)) / 100;

                    if( add_rnd != 0 ){		//少しランダムに状態を初期化
                        app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] += 140 * (srnd( app ) % KEY_DIR_4 + 1);
                    }

                    co --;
                }
            }
        }
        else if( mode == 2 ){		// プレイヤーを先攻にする為
            // Mode 2 sets each player's count to stn_time*KEY_DIR_ANA_ALL*KEY_DIR_SC_DN*co/332.
            // The first player in queue order gets 0 and acts at once, and later players are
            // spaced along the bar. Enemies are then scaled as in mode 1, starting from
            // btl_emy_max minus one.
            co = 0;
            for( i = 0 ; i < app.btl_chr_max ; i ++ ){
                if( app.btl_act_que_tbl[i] < app.btl_ply_max ){
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = app.btl_act_stn_time * KEY_DIR_ANA_ALL * (KEY_DIR_SC_DN * co) / 332;
                    co ++;
                }
            }

            co = app.btl_emy_max - 1;
            for( i = 0 ; i < app.btl_chr_max ; i ++ ){
                if( app.btl_act_que_tbl[i] >= app.btl_ply_max ){
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = (app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] * ((332 - (KEY_DIR_SC_DN * co)) * 100 / 332)) / 100;
                    co --;
                }
            }
        }
        else if( mode == 3 ){		// 敵を先攻にする為
            // Mode 3 mirrors mode 2: enemies get the spaced counts starting at 0, and players are
            // scaled, starting from btl_ply_max minus one.
            co = 0;
            for( i = 0 ; i < app.btl_chr_max ; i ++ ){
                if( app.btl_act_que_tbl[i] >= app.btl_ply_max ){
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = app.btl_act_stn_time * KEY_DIR_ANA_ALL * (KEY_DIR_SC_DN * co) / 332;
                    co ++;
                }
            }

            co = app.btl_ply_max - 1;
            for( i = 0 ; i < app.btl_chr_max ; i ++ ){
                if( app.btl_act_que_tbl[i] < app.btl_ply_max ){
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = (app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] * ((332 - (KEY_DIR_SC_DN * co)) * 100 / 332)) / 100;
                    co --;
                }
            }
        }
    }

    //--------------------------------------------------------
    // キュー配列入れ替え（団子更新表示の為）
    void chg_act_que_tbl( GameLib app ,int chr_idx )
    {
        int i ,num = 0;
        // Finds chr_idx among the living slots and swaps it with slot 0 so it is drawn as the next
        // actor. Nothing changes when it is already at slot 0 or is not found, since num then
        // stays 0.
        for( i = 0 ; i < app.btl_chr_max - app.btl_chr_death ; i ++ ){
            if( app.btl_act_que_tbl[i] == chr_idx ){
                num = i ;
                break;
            }
        }
        if( num != 0 && i < app.btl_chr_max - app.btl_chr_death ){
            i = app.btl_act_que_tbl[0];
            app.btl_act_que_tbl[0] = app.btl_act_que_tbl[num];
            app.btl_act_que_tbl[num] = (short)i;
        }
    }
}
