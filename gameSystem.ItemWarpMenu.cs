public partial class gameSystem
{
    // by map id (world point): the world map cell landed on, one below the point's map_pos_tbl cell; the vehicles land there too
    private short[][] map_jump_pos_tbl = new short[][]{
        new short[]{ 0, 1 }, new short[]{ 15, 16 }, new short[]{ 40, 16 }, new short[]{ 65, 16 }, new short[]{ 90, 16 }, new short[]{ 115, 16 }, new short[]{ 140, 16 }, new short[]{ 165, 16 },
        new short[]{ 15, 56 }, new short[]{ 40, 56 }, new short[]{ 65, 56 }, new short[]{ 90, 56 }, new short[]{ 115, 56 }, new short[]{ 140, 56 }, new short[]{ 165, 56 }, new short[]{ 15, 96 },
        new short[]{ 40, 96 }, new short[]{ 65, 96 }, new short[]{ 90, 96 }, new short[]{ 115, 96 }, new short[]{ 140, 96 }, new short[]{ 165, 96 }, new short[]{ 15, 136 }, new short[]{ 40, 136 },
        new short[]{ 65, 136 }, new short[]{ 90, 136 }, new short[]{ 115, 136 }, new short[]{ 140, 136 }, new short[]{ 165, 136 },
    };
    /// <summary>
    /// Landing cells for the ship, one pair of x and y per destination id. It is read with the same
    /// index as map_jump_pos_tbl, and every entry currently matches that table. Multiplying by 60
    /// gives the ship's world coordinates.
    /// </summary>
    private short[][] ship_jump_pos_tbl = new short[][]{
        new short[]{ 0, 1 }, new short[]{ 15, 16 }, new short[]{ 40, 16 }, new short[]{ 65, 16 }, new short[]{ 90, 16 }, new short[]{ 115, 16 }, new short[]{ 140, 16 }, new short[]{ 165, 16 },
        new short[]{ 15, 56 }, new short[]{ 40, 56 }, new short[]{ 65, 56 }, new short[]{ 90, 56 }, new short[]{ 115, 56 }, new short[]{ 140, 56 }, new short[]{ 165, 56 }, new short[]{ 15, 96 },
        new short[]{ 40, 96 }, new short[]{ 65, 96 }, new short[]{ 90, 96 }, new short[]{ 115, 96 }, new short[]{ 140, 96 }, new short[]{ 165, 96 }, new short[]{ 15, 136 }, new short[]{ 40, 136 },
        new short[]{ 65, 136 }, new short[]{ 90, 136 }, new short[]{ 115, 136 }, new short[]{ 140, 136 }, new short[]{ 165, 136 },
    };
    /// <summary>
    /// Landing cells for the air ship, indexed by the same destination id. The values currently
    /// match map_jump_pos_tbl.
    /// </summary>
    private short[][] air_ship_jump_pos_tbl = new short[][]{
        new short[]{ 0, 1 }, new short[]{ 15, 16 }, new short[]{ 40, 16 }, new short[]{ 65, 16 }, new short[]{ 90, 16 }, new short[]{ 115, 16 }, new short[]{ 140, 16 }, new short[]{ 165, 16 },
        new short[]{ 15, 56 }, new short[]{ 40, 56 }, new short[]{ 65, 56 }, new short[]{ 90, 56 }, new short[]{ 115, 56 }, new short[]{ 140, 56 }, new short[]{ 165, 56 }, new short[]{ 15, 96 },
        new short[]{ 40, 96 }, new short[]{ 65, 96 }, new short[]{ 90, 96 }, new short[]{ 115, 96 }, new short[]{ 140, 96 }, new short[]{ 165, 96 }, new short[]{ 15, 136 }, new short[]{ 40, 136 },
        new short[]{ 65, 136 }, new short[]{ 90, 136 }, new short[]{ 115, 136 }, new short[]{ 140, 136 }, new short[]{ 165, 136 },
    };
    /// <summary>
    /// Landing cells used when the rikka ride flag is set. The values currently match
    /// map_jump_pos_tbl, so its block moves the player to the same spot as the others.
    /// </summary>
    private short[][] rikka_jump_pos_tbl = new short[][]{
        new short[]{ 0, 1 }, new short[]{ 15, 16 }, new short[]{ 40, 16 }, new short[]{ 65, 16 }, new short[]{ 90, 16 }, new short[]{ 115, 16 }, new short[]{ 140, 16 }, new short[]{ 165, 16 },
        new short[]{ 15, 56 }, new short[]{ 40, 56 }, new short[]{ 65, 56 }, new short[]{ 90, 56 }, new short[]{ 115, 56 }, new short[]{ 140, 56 }, new short[]{ 165, 56 }, new short[]{ 15, 96 },
        new short[]{ 40, 96 }, new short[]{ 65, 96 }, new short[]{ 90, 96 }, new short[]{ 115, 96 }, new short[]{ 140, 96 }, new short[]{ 165, 96 }, new short[]{ 15, 136 }, new short[]{ 40, 136 },
        new short[]{ 65, 136 }, new short[]{ 90, 136 }, new short[]{ 115, 136 }, new short[]{ 140, 136 }, new short[]{ 165, 136 },
    };

    /// <summary>
    /// Runs once per frame for the warp list. It moves through three stages: picking a destination,
    /// a yes/no confirm (genFlg = 1), and waiting for the effect started by efe_set (efe_draw_flg
    /// nonzero). The warp is applied only after that effect sets bit 0x80.
    /// </summary>
    private void menu_item_warp_ctrl(gameSystem.GameLib app)
    {
        int work;
        int Flg = 0;

        // While genCnt is nonzero, the frame only counts it down, so input and effects wait until
        // it reaches zero.
        if (app.genCnt == 0)
        {
            if (app.efe_draw_flg == 0)
            {
                if (app.genFlg == 0)
                {
                    // selOpt is the list cursor. It is later used to index shop_item_list to get
                    // the destination id.
                    app.selOpt = dram_item_list_ctrl(app, 0, app.joyCnt);
                    
                    if ((app.joyTrg & _KEY_DIR_SELECT) != 0x0)
                    {
                        snd_req_sub(app, KEY_DIR_11, 1);
                        app.genFlg = 1;
                        app.selAsk = 0;
                    }
                }
                else
                {
                    // A shortcut press (bit 16384 or 32768) counts only when none of the listed
                    // keys are held. 16384*3 equals 16384|32768, so get_sc_key_idx sees just those
                    // two bits.
                    if ((app.joyCnt & (1024|128|64|8|1)) == 0x0 && (app.joyTrg & (16384|32768)) != 0x0)
                    {
                        app.selAsk = get_sc_key_idx(app.joyTrg & (16384 * 3));
                        Flg = 1;
                    }

                    if ((app.joyTrg & 1024) != 0 || Flg != 0)
                    {
                        snd_req_sub(app,KEY_DIR_11,1);

                        // An answer of 0 goes back. Because genFlg is nonzero here,
                        // menu_item_warp_ret only clears genFlg, which returns the player to the
                        // list. Any other answer starts effect 14.
                        if (app.selAsk == 0)
                            menu_item_warp_ret(app);
                        else
                        {
                            efe_set(app,14,10,0,0,0);
                            app.sftKeyChg = 0;
                        }
                    }
                    else
                    {
                        if ((app.joyCnt & (64|128)) != 0)
                        {
                            // The answer is masked to 0 or 1, so it alternates on every frame in
                            // which bit 64 or 128 is set in joyCnt.
                            app.selAsk = (app.selAsk + 1) & 1;
                            snd_req_sub(app,KEY_DIR_10,1);
                        }
                    }
                }
            }
            else
            {
               disp_efe_ctrl(app);
               
               // Bit 0x80 marks the effect as finished. Clearing the flag first ensures this block
               // runs only once.
               if ((app.efe_draw_flg & 0x80) != 0)
               {
                   app.efe_draw_flg = 0;
                   
                   // Mode 1 is the item path. Any other mode pays for the warp skill instead: the
                   // SP cost is looked up, subtracted through add_chr_sp with a negative amount,
                   // and skill experience is added.
                   if (app.item_use_mode == 1)
                       item_chk( app, app.use_item_num, 0);
                   else
                   {
                       work= ace_shouhi_sp_get(app,btl_narabi_idx_get(app,app.use_item_chr),skill_data_tbl[ app.use_item_num][0],app.use_item_num,0);
                  
                       Update_Counter( app, 1101, 1 );
                       add_chr_sp( app, app.use_item_chr, -work);

                       bskill_exp_add( app, btl_narabi_idx_get( app, app.use_item_chr), app.use_item_num );
                   }
                   // work is reused here. It changes from the SP cost to the destination id, and
                   // the id is read before the menus are closed.
                   work=app.shop_item_list[app.selOpt];
                   kill_menu_ret_all(app);
                   app.gamPha = 11;
                   
                   // Table cells are scaled by 60 into world coordinates. For example, id 1 maps
                   // to cell (15, 16), which becomes (900, 960). The largest value, 165*60 = 9900,
                   // still fits in a short.
                   app.worpPosX = map_jump_pos_tbl[work][0]*60;
                   app.worpPosY = map_jump_pos_tbl[work][1]*60;
                   app.worpMuki = 3;
                   app.scr_hensu[260] = (short)get_now_world(app);
                   // The current world number is stored in scr_hensu[260] and also, shifted left
                   // by two, in worpMap.
                   app.worpMap = get_now_world(app)<<2;
                   
                   app.worpFlg = 2;
                   app.scr_hensu[6] = 6;

                   efe_set(app,KEY_DIR_SC_DN,10,0,0,0);
                   
                   app.map_effect_mode = 2;

                   // The ship moves with the party if it is marked on the world map, or if
                   // scr_flg[KEY_DIR_23] is 1. Its position goes to the ship character slot, the
                   // player slot, scr_hensu 253/254 and ride record 0. The direction value 3
                   // matches worpMuki.
                   if (world_flg_ride_map_get(app,1) != 0 || app.scr_flg[KEY_DIR_23] == 1)
                   {
                       app.scr_flg[KEY_DIR_25] = 3;
                       app.scr_flg[KEY_SENSOR_INIT] = 1;

                       app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[app.plyIdx] = (short)(ship_jump_pos_tbl[work][0]*60);
                       app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[app.plyIdx] = (short)(ship_jump_pos_tbl[work][1]*60);
                       world_flg_ride_map_set(app,1,1);
                       world_ride_pos_set(app,0,0,app.scr_hensu[253]);
                       world_ride_pos_set(app,0,1,app.scr_hensu[254]);
                       world_ride_pos_set(app,0,2,app.scr_flg[KEY_DIR_25]);
                   }

                   // The air ship moves when its ride flag is set or scr_flg[KEY_DIR_23] is 2, 3
                   // or 4. Its height offsets are reset to zero, and the position is written to
                   // character slot 2, scr_hensu 93/94 and ride record 1.
                   if (world_flg_ride_map_get(app,2) != 0 || app.scr_flg[KEY_DIR_23] == 2 || app.scr_flg[KEY_DIR_23] == 3 || app.scr_flg[KEY_DIR_23] == 4)
                   {
                       app.air_ship_addy = 0;
                       app.air_ship_ofy = 0;
                       app.scr_flg[KEY_DIR_26] = 3;
                       app.scr_flg[58] = 1;
                       app.scr_hensu[93] = app.gchr_x[2] = app.gchr_x[app.plyIdx] = (short)(air_ship_jump_pos_tbl[work][0]*60);
                       app.scr_hensu[94] = app.gchr_y[2] = app.gchr_y[app.plyIdx] = (short)(air_ship_jump_pos_tbl[work][1]*60);
                       world_flg_ride_map_set(app,2,1);
                       world_ride_pos_set(app,1,0,app.scr_hensu[93]);
                       world_ride_pos_set(app,1,1,app.scr_hensu[94]);
                       world_ride_pos_set(app,1,2,app.scr_flg[KEY_DIR_26]);
                   }

                   // For ride flag 3 or scr_flg[KEY_DIR_23] value 5, only the player slot is
                   // moved. The position is kept in scr_hensu 95/96 and ride record 2.
                   if (world_flg_ride_map_get(app,3) != 0 || app.scr_flg[KEY_DIR_23] == 5)
                   {
                       app.air_ship_addy = 0;
                       app.air_ship_ofy = 0;
                       app.scr_flg[KEY_DIR_17] = 3;
                       app.scr_flg[65] = 1;
                       app.scr_hensu[95] = app.gchr_x[app.plyIdx] = (short)(rikka_jump_pos_tbl[work][0]*60);
                       app.scr_hensu[96] = app.gchr_y[app.plyIdx] = (short)(rikka_jump_pos_tbl[work][1]*60);
                       world_flg_ride_map_set(app,3,1);
                       world_ride_pos_set(app,2,0,app.scr_hensu[95]);
                       world_ride_pos_set(app,2,1,app.scr_hensu[96]);
                       world_ride_pos_set(app,2,2,app.scr_flg[KEY_DIR_17]);
                   }

                   // The boarding state is cleared after every block has read it, so none of the
                   // blocks sees a value that another block has already reset.
                   app.scr_flg[KEY_DIR_23] = 0;
				   shared_data.key_spr_not_draw = 0;
               }
            }
        }
        else
            app.genCnt--;
    }

    /// <summary>
    /// Handles a back request. While an effect runs it only sets menu_ret_snd_cancel_flg. From the
    /// confirm stage it returns to the list. From the list it closes the warp menu.
    /// </summary>
    private void menu_item_warp_ret(gameSystem.GameLib app)
    {
        if (app.efe_draw_flg == 0)
        {
            if (app.genFlg == 0)
            {
                // Closing undoes the warp menu's state: image slot 1 is freed, bit 0x100000 of
                // mnuFlg is cleared, and the item, mode and character selections are reset to -1
                // before the title goes back to the item menu's.
                image_delete( app, 1 );

                app.mnuFlg &= ~0x100000;
                app.use_item_num = -1;
                app.item_use_mode = -1;
                app.use_item_chr = -1;
                app.menu_title = "アイテム";
                kill_menu();
            }
            else
                app.genFlg = 0;
        }
        else
            menu_ret_snd_cancel_flg = 1;
    }

	/// <summary>
	/// Sets up the weapon screen: soft-key mode, the character shown first, the cursors, selection
	/// control, the flick and touch handlers, and a title.
	/// </summary>
	private void menu_custom_init(gameSystem.GameLib app)
	{
		app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;

		app.show_chr_sel = 1;
		app.show_chr = 0;
		app.selEqu = 0;
		app.selGrp = 0;
		app.selOptSta = 1;

		sel_ctrl_init( app, 0, app.show_chr, 3 );

		// With mnuFlg nonzero the screen uses the management title and starts in group 2.
		// Otherwise it takes the workshop title and keeps group 0.
		if (app.mnuFlg != 0)
		{
			app.menu_title = "武器管理";
			app.selGrp = 2;
		}
		else
			app.menu_title = "武器工房";

		menu_flick_init(app);

		page_window_touch_init(app);

		// Control, draw and return handlers are registered here only when mnuFlg is nonzero. When
		// it is zero, this method adds no menu.
		if (app.mnuFlg != 0 )
			add_menu( new gameSystem.Delegate(menu_custom_ctrl),
						new gameSystem.Delegate(menu_custom_draw),
						new gameSystem.Delegate(menu_custom_ret) );
	}
}
