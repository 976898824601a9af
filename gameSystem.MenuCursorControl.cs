/*
 * system.c
 */
public partial class gameSystem
{
	/*
	 * ローカル変数定義
	 */
	// (type, level) slot pairs of each character's first weapon, characters 0-7
	private short[][] ini_wep_slot_tbl = new short[][]{
		new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 },
		new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 },
	};
	// item_type_tbl index of each equipment slot 0-12 (soubi_idx_tbl)
	private int[] soubi_type_tbl = new int[]{ 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };
	// kind bit (item_dat_tbl column 0) of each slot: 1 weapon, 8 the six missile slots 3-8 (item_soubi_sub)
	private int[] item_type_tbl = new int[]{ 1, 2, 4, 8, 8, 8, 8, 8, 8, 0x100, 0x200, 0x400, 0x800 };
	// scr_hensu bases: four elements per character at 864 + chr * 4 (game_data_init fills 864-867),
	// and the level cap of each in runs of eight no other code uses
	private int[] hen_zoku_idx = new int[]{ 864, 865, 866, 867 };
	/// <summary>
	/// item_soubi_sub indexes this with hen_lim_idx[n] + soubi_chr, one short per character, and
	/// writes 0 when a weapon is equipped or changed, then 25, 50 or 99 for each element the weapon
	/// carries.
	/// </summary>
	private int[] hen_lim_idx = new int[]{ 816, 840, 848, 856 };
	/// <summary>
	/// Only efe_wait_set_wait is read in this code. While it is nonzero, disp_efe_ctrl_sub holds
	/// efe_draw_time still, and efe_wait_ctrl lowers it by one per call. efe_wait_init resets the
	/// other two to -1.
	/// </summary>
	private int efe_wait_set_pha, efe_wait_set_center, efe_wait_set_wait;
	/// <summary>
	/// A two-step latch. setEnableLockFadeOut arms it, and lockFadeOut turns an armed latch into a
	/// lock and disarms it in the same call, so one enable yields at most one lock. unlockFadeOut
	/// clears the lock but does not re-arm it.
	/// </summary>
	private bool isLockFadeOut, isEnableLockFadeOut;
	/// <summary>
	/// Indexed [map][item][entry] and cached per map. It stays null until make_eve_field_map_tbl
	/// allocates 15 map slots, and each slot stays null until that map is built. chk_event reads
	/// it.
	/// </summary>
	private short[][][] eve_field_map_tbl;

	/* エフェクト画面制御 */
	/* リターン TRUE=表示完了 */
	bool disp_efe_ctrl_sub(GameLib app)
	{
        // ret becomes true only on the call where the countdown reaches zero, so the completion
        // work below runs once per effect.
        bool ret = false;
        // The countdown has not moved yet, so this is the effect's first frame. It also repeats on
        // every call while efe_wait_set_wait freezes the countdown. These flag types clear
        // scr_flg[59] at their start.
        if (app.efe_draw_time == app.efe_draw_st_time)
        {
            if (app.efe_draw_flg == 2 || app.efe_draw_flg == 4
            || app.efe_draw_flg == 8 || app.efe_draw_flg == 11
            || app.efe_draw_flg == 13 || app.efe_draw_flg == 15
            || app.efe_draw_flg == 19)
            {
                app.scr_flg[59] = 0;
                if (app.scr_flg[177] == 2)
                    app.scr_flg[177] = 0;
            }
        }
        // A zero time means no effect is running. The method returns false without decrementing,
        // so completion can't fire a second time.
        if (app.efe_draw_time == 0)
        {
            return ret;
        }
        // A pending efe_wait_set_wait pauses the effect. The countdown resumes once efe_wait_ctrl
        // has brought the wait down to zero.
        if (efe_wait_set_wait == 0)
            app.efe_draw_time -= 1;
        if (app.efe_draw_time == 0)
        {
            ret = true;
            // These types end by setting not_flip_cnt and scr_flg[59]. Type 16 sets scr_flg[59] to
            // 3, and the others set it to 1.
            if (app.efe_draw_flg == 3 || app.efe_draw_flg == 6
            || app.efe_draw_flg == 5 || app.efe_draw_flg == 9
            || app.efe_draw_flg == 12 || app.efe_draw_flg == 14
            || app.efe_draw_flg == 16 || app.efe_draw_flg == 20
            || app.efe_draw_flg == 22)
            {
                app.not_flip_cnt = 1;
                if (app.efe_draw_flg != 16)
                    app.scr_flg[59] = 1;
                else
                    app.scr_flg[59] = 3;
            }
            else if (app.efe_draw_flg == 21)
            {
                // Type 21 applies efe_draw_spd as a percentage zoom, for example 50 gives 0.5.
                // Only an exact 100 also sets zoom_normal_flg and puts the camera zoom back to 60.
                layer_zoom[1] = app.efe_draw_spd / 100.0f;
                if (app.efe_draw_spd == 100)
                {
                    zoom_normal_flg = 1;
                    Project3D.FieldManager.SetCameraZoom(60.0f);
                }
            }
            // Bit 0x80 marks the effect as finished while the type stays in the low seven bits.
            // That is why the check further down masks with 0x7f before comparing against 14.
            app.efe_draw_flg |= 0x80;
            // When game_end_flg is above 1, the wait-phase and next-phase handling is skipped, and
            // only the finished mark is applied.
            if (app.game_end_flg <= 1)
            {
                // Phase 1 comes from efe_wait_set(…, 1). When it finishes, any pending warp is
                // carried out, and then, unless scr_hensu[6] is nonzero, the phase-3 effect
                // starts. When that phase-3 effect finishes, efe_wait_pha and efe_draw_flg both go
                // back to 0, which also clears the 0x80 mark.
                if (app.efe_wait_pha == 1)
                {
                    app.efe_wait_pha = 2;
                    // efe_wait_worp_x of -1 means no warp is pending. Resetting it to -1 after the
                    // warp makes the warp happen once.
                    if (app.efe_wait_worp_x != -1)
                    {
                        chara_worp(app, new UnityEngine.Vector3((float)app.efe_wait_worp_x, 9999.0f, (float)app.efe_wait_worp_y), (float)app.efe_wait_worp_muki);
                        // The warp coordinates are scaled by 60 for emy_pos_area_set. A nonzero
                        // result re-initialises the enemy data and pops all enemies at the new
                        // spot.
                        if (emy_pos_area_set(app, app.efe_wait_worp_x * 60,
                                                app.efe_wait_worp_y * 60) != 0)
                        {
                            emy_data_init(app, 1);
                            emy_all_pop(app);
                        }
                        app.efe_wait_worp_x = -1;
                    }
                    if (app.scr_hensu[6] == 0)
                        efe_wait_set(app, 3, 0, 0);
                }
                else if (app.efe_wait_pha == 3)
                {
                    app.efe_wait_pha = 0;
                    app.efe_draw_flg = 0;
                }
                // Both 0 and -1 mean no follow-up game phase. Otherwise gamPha switches and the
                // request is cleared to -1. A finished type-14 effect also chains a type-13
                // effect.
                if (app.efe_end_next_pha != 0 && app.efe_end_next_pha != -1)
                {
                    app.gamPha = app.efe_end_next_pha;
                    app.efe_end_next_pha = -1;
                    if ((app.efe_draw_flg & 0x7f) == 14)
                        efe_set(app, 13, 5, 0, 0, 0);
                }
            }
        }
        return ret;
    }

	void efe_wait_init()
    {
        efe_wait_set_pha = -1;
        efe_wait_set_center = -1;
        efe_wait_set_wait = 0;
    }

    /// <summary>
    /// Lowers the wait by one per call and stops at 0. A negative wait is left as it is.
    /// </summary>
    void efe_wait_ctrl(GameLib app)
    {
        if (efe_wait_set_wait > 0)
            efe_wait_set_wait -= 1;
    }

    /// <summary>
    /// Builds the effect centre as screen coordinates plus 30 and starts the effect for pha. pha 1
    /// starts type 12 and arms phase 1. pha 3 starts type 11 and arms phase 3. pha 4 starts type 12
    /// without a phase, so disp_efe_ctrl_sub does no phase work for it. Any other pha only stores
    /// the wait. For example, gchr_x 500 with scr_now_x 300 gives x = 230.
    /// </summary>
    void efe_wait_set(GameLib app, int pha, int center = 0, int wait = 0)
    {
        int x, y;

        efe_wait_set_wait = wait;
        if (app.scr_hensu[290] > 0)
        {
            int play_idx = app.plyIdx;
            int idx;
            // With a split view active (count in scr_hensu[290]), the list at scr_hensu[291..] is
            // searched from the top index down for the player. The view found supplies the scroll
            // origin and offset.
            for (idx = app.scr_hensu[290]; idx >= 0; idx -= 1)
            {
                if (app.scr_hensu[291 + idx] == play_idx)
                    break;
            }
            x = app.gchr_x[play_idx] - app.v2_scr_x[idx] + 30 + app.v2_scr_ofs_x[idx];
            y = app.gchr_y[play_idx] - app.v2_scr_y[idx] + 30 + app.v2_scr_ofs_y[idx];
        }
        else if (center == 0)
        {
            x = app.gchr_x[app.v2_scr_chr] - app.scr_now_x + 30;
            y = app.gchr_y[app.v2_scr_chr] - app.scr_now_y + 30;
        }
        else
        {
            // A nonzero center without a split view passes 9999 for both coordinates instead of a
            // character position.
            x = 9999;
            y = 9999;
        }
        switch (pha)
        {
            case 1:
                efe_set(app, 12, 4, x, y, 0);
                app.efe_wait_pha = 1;
                break;
            case 3:
                efe_set(app, 11, 4, x, y, 0);
                app.efe_wait_pha = 3;
                break;
            case 4:
                efe_set(app, 12, 4, x, y, 0);
                break;
        }
    }

    bool isLockJoy;

    /* キー入力ロックの初期化: ロックなしで始める */
    void initLockJoy()
    {
        isLockJoy = false;
    }

    /* ロックフェードアウトの初期化 */
    void initLockFadeOut()
    {
        isLockFadeOut = false;
        isEnableLockFadeOut = false;
    }

    /* ロックフェードアウトを有効化 */
    void setEnableLockFadeOut()
    {
        isEnableLockFadeOut = true;
    }

    /* ロックフェードアウトをかける */
    void lockFadeOut()
    {
        // Locking works only while armed, so repeated lockFadeOut calls after one
        // setEnableLockFadeOut have no further effect.
        if (isEnableLockFadeOut)
        {
            isLockFadeOut = true;
            isEnableLockFadeOut = false;
        }
    }

    /* ロックフェードアウトを解除 */
    void unlockFadeOut()
    {
        // Because this does not re-arm, another setEnableLockFadeOut is needed before the next
        // lock can take hold.
        isLockFadeOut = false;
    }

    /* ロックフェードアウトを描画 */
    void drawLockFadeOut()
    {
        // Covers the full 960×640 area in opaque black. The cast is unchecked because 0xff000000
        // is larger than int.MaxValue.
        fillRectRGB(0, 0, 960, 640, unchecked((int)0xff000000), 0, 1);
    }

    /* 指定の配列のアドレスからシナリオスクリプトの区切りならtrueを返す */
    bool isScrLabelData(GameLib app, int idx)
    {
        bool ret = false;
        // A label boundary is the byte pair 0xff, 0xfc at idx and idx+1. Masking with 0xff makes
        // the test independent of the element's sign. An idx outside 0..171237 never counts as a
        // label.
        if ((idx >= 0)
         && (idx < 171238)
         && ((app.scr_data[idx] & 0xff) == 0xff)
         && ((app.scr_data[idx + 1] & 0xff) == 0xfc))
        {
            ret = true;
        }
    
        return ret;
    }

    /* 指定のアドレスからshort型の値を返す */
    int getScrShortData(GameLib app, int idx)
    {
            // Reads a little-endian 16-bit word: the low byte at idx and the high byte at idx+1.
            // For example, bytes 0x34, 0x12 give 0x1234. An out-of-range idx gives 0.
            int ret = 0;
            if ((idx >= 0) && (idx < 171238))
            {
                ret = (app.scr_data[idx] & 0xff);
                ret += (app.scr_data[idx + 1] & 0xff) << 8;
            }
    
            return ret;
    }
    
    /* フィールドマップ用テーブルの初期化 */
    void init_eve_field_map_tbl(GameLib app)
    {
      // Only drops the reference. The next make_eve_field_map_tbl call then rebuilds every map it
      // is asked for.
      eve_field_map_tbl = null;
    }
    
    /* フィールドマップ用テーブルの破棄 */
    void delete_eve_field_map_tbl(GameLib app)
    {
      if (eve_field_map_tbl != null)
      {
        eve_field_map_tbl = null;
      }
    }
    
    /* フィールドマップ用テーブルの生成用計算 */
    void calc_eve_field_map_tbl(GameLib app, int idx, ref int itemMax, ref int[] paraMax, int mapNum)
    {
    	// Walks 16-bit words from idx up to the next label. Word 0xa5a5 closes an item. A word
    	// with any bit of 0xfe00 set is a condition followed by one operand word, or two for
    	// 0x4000. Any other word is stored as it is. With mapNum -1 the pass only counts, and
    	// paraMax, when given, receives each item's entry count.
    	int data, para, item, itemPara;
    
    	item = itemPara = 0;
    	while (!(isScrLabelData(app, idx)))
    	{
    		data = getScrShortData(app, idx);
    		if (data == 0xa5a5)
    		{
    			// When paraMax is null or already full, the count for this item is dropped, but
    			// item still advances, so itemMax can grow past paraMax.
    			if ((paraMax != null) && (item < itemMax))
    				paraMax[item] = itemPara;
    			itemPara = 0;
    			item++;
    		}
    		else
    		{
    			if ((data & 0xfe00) != 0)
    			{
    				idx += 2;
    				para =  getScrShortData(app, idx);
    				// Opcode 0x4000 reads a kind and a character and folds them into one item
    				// number, item_base_tbl[kind] + chr. Kinds of 6 or more are treated as kind 0.
    				if (data == 0x4000)
    				{
    					/* キャラ専用アイテム */
    					int itemKind;
    					idx += 2;
    					int chrIdx = getScrShortData(app, idx);
    					itemKind = para;
    					if (itemKind >= 6)
    						itemKind = 0;
    					para = item_base_tbl[itemKind];
    					para += chrIdx;
    				}
    				// The operand keeps 9 bits and is merged into the opcode word, so one stored
    				// short holds the opcode in the high bits and the operand in the low bits.
    				// Example: words 0x2000, 0x0010 become 0x2010.
    				para &= 0x1ff;
    				data |= para;
    				if (mapNum != -1)
    				{
    					eve_field_map_tbl[mapNum][item][itemPara] = (short)(data);
    				}
    				itemPara++;
    			}
    			else
    			{
    				if (mapNum != -1)
    				{
    					eve_field_map_tbl[mapNum][item][itemPara] = (short)(data);
    				}
    				itemPara++;
    			}
    		}
    		idx += 2;
    	}
    	// itemMax ends as the number of 0xa5a5 terminators seen, or the caller's value if that is
    	// larger. Example: words 5, 0x2000, 0x10, 0xa5a5, then a label, give one item [5, 0x2010],
    	// with paraMax[0] = 2 and itemMax = 1.
    	if (itemMax < item)
    		itemMax = item;
    	item = 0;
    }

	/* マップ用テーブルの生成 */
    void make_eve_field_map_tbl(GameLib app, int idx)
    {
		// Builds the table for the map in scr_hensu[299] once, in three passes over the same
		// script. The first counts items, the second records each item's entry count, and the
		// third fills the rows. A map that is already built is not read again.
		if (eve_field_map_tbl == null)
		{
			eve_field_map_tbl = new short[15][][];
		}

		if (eve_field_map_tbl != null)
		{
	      int mapNum = app.scr_hensu[299];
	      if (eve_field_map_tbl[mapNum] == null)
			{
				int itemMax = 0;
				int[] paraMax = null;

	          calc_eve_field_map_tbl(app, idx, ref itemMax, ref paraMax, -1);
				if (itemMax > 0)
				{
					paraMax = new int[itemMax];
	              if (paraMax != null)
	              {
	                  calc_eve_field_map_tbl(app, idx, ref itemMax, ref paraMax, -1);

	                  eve_field_map_tbl[mapNum] = new short[itemMax][];
	                  if (eve_field_map_tbl[mapNum] != null)
	                  {
	                  	int i;
	                      bool result = true;
	                      for (i = 0; i < itemMax; i++)
	                      {
	                          if (paraMax[i] > 0)
	                          {
	                              eve_field_map_tbl[mapNum][i] = new short[paraMax[i]];
	                          }
	                          else
	                          {
	                              result = false;
	                              break;
	                          }
	                      }
	                      if (result)
	                      {
	                          calc_eve_field_map_tbl(app, idx, ref itemMax, ref paraMax, mapNum);
	                      }
	                  }
	              }
	          }
	      }
	    }
	}

	/// <summary>
	/// Returns the number of the first item in map chk_num whose conditions all hold, or 9999 when
	/// none match or the map isn't built. Each item's first short is its number, and a negative
	/// number ends the scan. Continuing the example above: event 5 is chosen when scr_flg[235] is
	/// zero and scr_flg[16] is nonzero.
	/// </summary>
	short chk_event(GameLib app, int place, int chk_num)
	{
		if ((eve_field_map_tbl == null) || (eve_field_map_tbl[chk_num] == null))
			return 9999;

	  short i, work, chk_work, sw, para, n, ret = 0;
	  int para_max;
	  short mapEvnum = 9999;
	  short[][][] tbl_ptr = eve_field_map_tbl;

	  int itemMax = tbl_ptr[chk_num].Length;
	  for (i = 0; i < itemMax; i++)
	  {
	  	short num = tbl_ptr[chk_num][(int)i][0];
	  	if (num < 0)
	  		break;
	       // Numbers below 100 are considered only while scr_flg[230 + num] is zero. Numbers of
	       // 100 or more are always checked.
	       if (num >= 100 || app.scr_flg[ 230 + num] == 0)
	       {
	           ret = 0;
	         if (tbl_ptr[chk_num][(int)i].Length > 1)
	           {
	               n = 1;
	             for (para_max = tbl_ptr[chk_num][(int)i].Length; n < para_max; n++)
	             {
	             	// Each entry is split into the opcode (high 7 bits) and the operand (low 9
	             	// bits). Entries with no opcode bits match no case and pass.
	             	sw = (short)(tbl_ptr[chk_num][(int)i][(int)n] & 0xfe00);
	             	chk_work = (short)(tbl_ptr[chk_num][(int)i][(int)n] & 0x1ff);
	             	work = 0;
	                   // Opcodes 0x0200, 0x0400, 0x0800 and 0x4000 take the next short as their
	                   // compare value. Advancing n here keeps the loop from treating that value
	                   // as a condition.
	                   if ((sw & 0x4e00) != 0)
	                   {
	                       n++;
	                       work = tbl_ptr[chk_num][(int)i][(int)n];
	                   }
	                   // ret 1 means the item fails. 0x2000 needs the flag set, 0x1000 needs it
	                   // clear, 0x0200 needs the variable ≥ value, 0x0400 needs it equal, 0x0800
	                   // needs it ≤ value, and 0x4000 needs at least value of the item held.
	                   switch (sw)
	                   {
	                       case 0x2000:
	                           if (app.scr_flg[chk_work] == 0)
	                               ret = 1;
	                           break;
	                       case 0x1000:
	                           if (app.scr_flg[chk_work] != 0)
	                               ret = 1;
	                           break;
	                       case 0x0200:
	                           if (app.scr_hensu[chk_work] < work)
	                               ret = 1;
	                           break;
	                       case 0x0400:
	                           if (app.scr_hensu[chk_work] != work)
	                               ret = 1;
	                           break;
	                       case 0x0800:
	                           if (app.scr_hensu[chk_work] > work)
	                               ret = 1;
	                           break;
	                       case 0x4000:
	                           para = (short)(get_have_item_num(app, chk_work, 0, 0));
	                           if (para < work)
	                               ret = 1;
	                           break;
	                   }
	                   if (ret != 0)
	                       break;
	               }
	           }

	           if (ret == 0)
	           {
	               mapEvnum = num;
	               break;
	           }
	       }
	   }

	   return mapEvnum;
  }

    void item_soubi(GameLib app, int mode, int item_no, int soubi_chr, int ini_soubi, int hp_mode)
    {
        // The plain equip: list_mode 0 does the full inventory exchange, and isCheck is left
        // false.
        item_soubi_sub(app, mode, item_no, soubi_chr, ini_soubi, hp_mode, 0);
    }

    /// <summary>
    /// Puts weapon_no into equipment slot mode for soubi_chr, recomputes elements and stats, and
    /// then does the inventory bookkeeping chosen by list_mode. ini_soubi &lt; 0 takes item_no as
    /// the item. ini_soubi with bits in 0xf000 builds a starting weapon. Any other ini_soubi is the
    /// item itself.
    /// </summary>
    void item_soubi_sub(GameLib app, int mode, int item_no, int soubi_chr, int ini_soubi, int hp_mode, int list_mode, bool isCheck = false)
    {
        int kazu, n, save_value, weapon_no;
        int work = item_type_tbl[soubi_type_tbl[mode]];
    	int temp, value, cnt;
      int num = 0;

      if (ini_soubi < 0)
      {
      	weapon_no = item_no;
      }
      else if ((ini_soubi & 0xf000) != 0)
      {
          // Each row of ini_wep_slot_tbl holds (type, level) pairs, and the row length divided by
          // two picks how many pairs go to add_have_wep_item. The weapon is added only to read its
          // slot byte and is removed again right after.
          temp = ini_wep_slot_tbl[soubi_chr].Length;
          if (temp > 0)
          {
              if (temp / 2 == 1)
                  n = add_have_wep_item(app, ini_soubi & 0xfff, 0, new short[] { 0, ini_wep_slot_tbl[soubi_chr][0], ini_wep_slot_tbl[soubi_chr][1] });
              else if (temp / 2 == 2)
                  n = add_have_wep_item(app, ini_soubi & 0xfff, 0, new short[] { 0, ini_wep_slot_tbl[soubi_chr][0], ini_wep_slot_tbl[soubi_chr][1], ini_wep_slot_tbl[soubi_chr][2], ini_wep_slot_tbl[soubi_chr][3] });
              else if (temp / 2 == 3)
                  n = add_have_wep_item(app, ini_soubi & 0xfff, 0, new short[] { 0, ini_wep_slot_tbl[soubi_chr][0], ini_wep_slot_tbl[soubi_chr][1], ini_wep_slot_tbl[soubi_chr][2], ini_wep_slot_tbl[soubi_chr][3], ini_wep_slot_tbl[soubi_chr][4], ini_wep_slot_tbl[soubi_chr][5] });
              else
                  n = add_have_wep_item(app, ini_soubi & 0xfff, 0, new short[] { 0, ini_wep_slot_tbl[soubi_chr][0], ini_wep_slot_tbl[soubi_chr][1], ini_wep_slot_tbl[soubi_chr][2], ini_wep_slot_tbl[soubi_chr][3], ini_wep_slot_tbl[soubi_chr][4], ini_wep_slot_tbl[soubi_chr][5], ini_wep_slot_tbl[soubi_chr][6], ini_wep_slot_tbl[soubi_chr][7] });
          }
          else
              n = add_have_wep_item(app, ini_soubi & 0xfff, 0, new short[] { });

          // The high byte of the added weapon's scr_hensu entry moves up to bits 16–23. For
          // example, 0x0300 with ini_soubi 0x1065 gives 0x30065. The low 16 bits are the item, and
          // the upper half is what goes into scr_hensu[1734 + chr].
          weapon_no = (((app.scr_hensu[1740 + n] & 0xff00) << 8) | (ini_soubi & 0xfff));
          ini_soubi &= 0xfff;
          del_have_wep_item(app, n, 1);
      }
      else{
      		weapon_no = ini_soubi;
      }
      value = weapon_no;
      weapon_no &= 0xffff;

      // The previous occupant (kazu) and, for the weapon slot, its upper value (num) are saved
      // before being overwritten, so they can be handed back to the inventory below.
      kazu = app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr];
      if (mode == 0)
          num = app.scr_hensu[1734 + soubi_chr];

      // Item 9999 empties the slot to -1, and for the weapon slot it also zeroes the stored upper
      // value.
      if (weapon_no == 9999)
      {
          app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] = -1;
          if (mode == 0)
              app.scr_hensu[1734 + soubi_chr] = 0;
      }
      else
      {
          app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] = (short)(weapon_no);
          if ((mode == 0) && (isCheck == false))
              app.scr_hensu[1734 + soubi_chr] = (short)(value >> 16 & 0xffff);
      }
      save_value = app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr];

      // For a weapon slot, all four element slots reset to -1 and their caps to 0. Weapon
      // parameters 10–13 that hold 27–29 are then packed, as 0–2, into the first free element
      // slots. Each one's cap comes from the matching parameter 2–5: up to 25 gives 25, up to 50
      // gives 50, anything higher gives 99. Example: parameter 11 = 28 with parameter 3 = 40 gives
      // element 1 with cap 50.
      if (work == 1)
      {
          for (n = 0; n < 4; n++)
          {
              app.scr_hensu[hen_zoku_idx[n] + soubi_chr * 4] = -1;
              app.scr_hensu[hen_lim_idx[n] + soubi_chr] = 0;
          }
          if ((app.scr_hensu[514 + soubi_chr] != -1) && (app.scr_hensu[1734 + soubi_chr] > 0))
          {
              /* 反映 */
              cnt = 0;
              for (n = 0; n < 4; n++)
              {
                  temp = get_wep_param(app, app.scr_hensu[1734 + soubi_chr], 10 + n);
                  if (((temp >= 27) && (temp <= 29)))
                  {
                      app.scr_hensu[hen_zoku_idx[cnt] + soubi_chr * 4] = (short)(temp - 27);
                      work = get_wep_param(app, app.scr_hensu[1734 + soubi_chr], 2 + n);
                      if (work <= 25)
                          app.scr_hensu[hen_lim_idx[cnt] + soubi_chr] = 25;
                      else if (work <= 50)
                          app.scr_hensu[hen_lim_idx[cnt] + soubi_chr] = 50;
                      else
                          app.scr_hensu[hen_lim_idx[cnt] + soubi_chr] = 99;
                      cnt++;
                  }
              }
          }
      }
      else if (work == 8)
      {
          /* ミサイル */
          cnt = 0;
          for (n = 0; n < 6; n++)
          {
              cnt = app.scr_hensu[soubi_idx_tbl[3 + n] + soubi_chr];
          }
          ace_soubi_hensu_chk(app);
      }

      // Runs after the slot writes, so the recomputed stats see the new equipment.
      all_stat_add(app, soubi_chr, hp_mode);

      // list_mode 0 moves items. The new weapon leaves the weapon list, looked up by (value >> 8 &
      // 0xff00) | (weapon_no − 100), for example 0x30065 gives 0x0301, and the old weapon returns
      // with its upper value in bits 16 and up. Other slots use item_add with +1 for the old item
      // and −1 for the new one. list_mode 2 only clears the old weapon's work entry.
      if (list_mode == 0)
      {
          if (mode == 0)
          {
              if ((ini_soubi < 0) && (weapon_no != 9999))
              {
                  del_have_wep_item(app, get_have_wep_list_idx(app, (value >> 8 & 0xff00) | (weapon_no - 100 & 0xff)), 1);
              }
              if ((kazu >= 0) && (num > 0))
                  add_have_wep_item(app, (num & 0xff) << 16 | kazu, 1, new short[] { });
          }
          else
          {
              if (kazu >= 0)
                  item_add(app, kazu, 1);
              if ((ini_soubi < 0) && (weapon_no != 9999))
                  item_add(app, weapon_no, -1);
          }
      }
      else if (list_mode == 2)
      {
          if ((mode == 0) && (kazu >= 0) && (num > 0))
              wep_work_clr(app, num);
      }
    }

    int get_soubi_dat(GameLib app, int item_no)
    {
        int ret = 0;

        // Items 100–219 read weapon strength and 220–299 read armour defence. Anything else gives
        // 0. For example, item 105 reads wep_str_tbl[5].
        if ((item_no >= 100) && (item_no < 220))
        {
            ret = wep_str_tbl[item_no - 100];
        }
        else if ((item_no >= 220) && (item_no < 300))
        {
            ret = amr_def_tbl[item_no - 220];
        }

        return ret;
    }

    int get_soubi_dat_chr(GameLib app, int chr, int item_no)
    {
        int ret = 0;

        // Equips the item with list_mode 1, so there is no inventory change, and recomputes stats.
        // It then adds four per-character scr_hensu bonuses to the base value. The item stays in
        // the slot afterwards, and nothing here puts the previous one back.
        if ((item_no >= 100) && (item_no < 220))
        {
            ret = wep_str_tbl[item_no - 100];
            item_soubi_sub(app, 0, item_no, chr, -1, 1, 1);
            ret += app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr]
                   + app.scr_hensu[936 + chr] + app.scr_hensu[968 + chr];
        }
        else if ((item_no >= 220) && (item_no < 300))
        {
            ret = amr_def_tbl[item_no - 220];
            item_soubi_sub(app, 1, item_no, chr, -1, 1, 1);
            ret += app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr]
                   + app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr];
        }

        return ret;
    }


    /* メニューのカーソル制御 */
    void opt_csr_ctrl(GameLib app, int dsp_max, int max)
    {
        // Works in coordinates relative to selOptSta, so the shared routine sees a list starting
        // at 0. Example: selOptSta 3 and selOpt 5 give csr {2, 0}, and the results are shifted
        // back by 3.
        int[] csr = new int[2] { app.selOpt - app.selOptSta, app.selOptSta - app.selOptSta };
        app.item_csr_mode = 0;
        item_csr_move_sub(app, csr, dsp_max, max, 1);
        app.selOpt = csr[0] + app.selOptSta;
        app.selOptSta = csr[1] + app.selOptSta;
    }

    /* アイテムオプションのカーソル制御 */
    void item_csr_ctrl(GameLib app, int dsp_max, int max, int retu)
    {
        // One column uses list mode 0. Several columns use mode 1, where left and right wrap
        // inside the row.
        int[] csr = new int[2] { app.itemIdx, app.itemIdxSta };

        if (retu == 1)
            app.item_csr_mode = 0;
        else
            app.item_csr_mode = 1;
        item_csr_move_sub(app, csr, dsp_max, max, retu);
        app.itemIdx = csr[0];
        app.itemIdxSta = csr[1];
    }

    /* アイテムオプションのカーソル制御2 */
    void item_csr_ctrl2(GameLib app, int dsp_max, int max, int retu)
    {
        int[] csr = new int[2] { app.itemIdx, app.itemIdxSta };

        // Mode 2 keeps up and down within the visible page instead of scrolling.
        if (retu == 1)
            app.item_csr_mode = 0;
        else
            app.item_csr_mode = 2;
        item_csr_move_sub(app, csr, dsp_max, max, retu);
        app.itemIdx = csr[0];
        app.itemIdxSta = csr[1];
    }

    /* アイテムオプションのカーソル制御3 */
    void item_csr_ctrl3(GameLib app, int dsp_max, int max, int retu, ref int csr_idx, ref int csr_start)
    {
        int[] csr = new int[2] { csr_idx, csr_start };

        // An item_csr_mode already set to 3 is kept, so up and down wrap within the page instead
        // of stopping.
        if (retu == 1)
            app.item_csr_mode = 0;
        else if (app.item_csr_mode != 3)
            app.item_csr_mode = 2;
        item_csr_move_sub(app, csr, dsp_max, max, retu);
        // When the shared routine changed the page start, the new start is not applied. A page
        // slide or flick starts instead. The page number is start / (dsp_max·retu). Example:
        // dsp_max 4, retu 3, start 24 is page 2, and max 30 makes (29)/12 = 2 the last page.
        if (csr_start != csr[1])
        {
            if ((app.joyCnt & 0x80L) != 0)
            {
                if ((csr_start / (dsp_max * retu)) > 0)
                {
                    app.menu_pos_add_x = 0;
                    app.menu_pos_spd_x = 1;
                    // The kept cursor moves from the leftmost to the rightmost column of its row.
                    // With retu 3, index 24 becomes 26.
                    csr_idx = csr_idx + (retu - 1);
                }
                else
                {
                    menu_flick_set(app, ((max - 1) / (dsp_max * retu)), csr_idx, dsp_max * retu, 1, 1);
                    app.menu_flick_jump_csr = app.menu_flick_jump_idx + csr_idx + (retu - 1);
                }
            }
            else if ((app.joyCnt & 0x40L) != 0)
            {
                if ((csr_start / (dsp_max * retu)) < ((max - 1) / (dsp_max * retu)))
                {
                    app.menu_pos_add_x = 0;
                    app.menu_pos_spd_x = -1;
                    csr_idx = csr_idx - (retu - 1);
                }
                else
                {
                    menu_flick_set(app, 0, csr_idx, dsp_max * retu, 1, 1);
                    // The cursor's position within the page is kept and moved to the leftmost
                    // column, ready for the flick back to page 0.
                    app.menu_flick_jump_csr = (csr_idx % (dsp_max * retu)) - (retu - 1);
                }
            }
        }
        else if ((app.joyTrg & 0x1000L) != 0)
        {
            snd_req_sub(app, 10, 1);
            if ((csr_start / (dsp_max * retu)) > 0)
            {
                app.menu_pos_add_x = 0;
                app.menu_pos_spd_x = 1;
            }
            else{
                menu_flick_set(app, ((max - 1) / (dsp_max * retu)), csr_idx, dsp_max * retu, 1, 1);
            }
        }
        else if ((app.joyTrg & 0x2000L) != 0)
        {
            snd_req_sub(app, 10, 1);
            if ((csr_start / (dsp_max * retu)) < ((max - 1) / (dsp_max * retu)))
            {
                app.menu_pos_add_x = 0;
                app.menu_pos_spd_x = -1;
            }
            else{
                menu_flick_set(app, 0, csr_idx, dsp_max * retu, 1, 1);
            }
        }
        else{
            // The routine's results are adopted only when no page change or page key was involved.
            csr_idx = csr[0];
            csr_start = csr[1];
        }
    }

    /* アイテムオプションのカーソル制御4 */
    void item_csr_ctrl4(GameLib app, int dsp_max, int max, int retu)
    {
        int[] csr = new int[2] { app.itemIdx, app.itemIdxSta };

        if (retu == 1)
            app.item_csr_mode = 0;
        else
            app.item_csr_mode = 4;
        item_csr_move_sub(app, csr, dsp_max, max, retu);
        app.itemIdx = csr[0];
        app.itemIdxSta = csr[1];
    }

    /* セレクトカーソルの初期化: vec 0 は縦、1 は横、2 は xlen 列の升目 */
    void sel_ctrl_init(GameLib app, int vec, int num, int max)
    {
        sel_ctrl_sub_init(app, vec, num, max, 1, 1);
    }

    /* loop_mode 0 は端で止まり、1 は反対の端へ回る */
    void sel_ctrl_sub_init(GameLib app, int vec, int num, int max, int xlen, int loop_mode)
    {
        app.selVec = vec;
        app.selNum = num;
        app.selMax = max;
        app.selXlen = xlen;
        app.selLoopMode = loop_mode;
    }

    /* セレクトカーソル制御: joyCnt で selNum を動かして返す */
    int sel_ctrl(GameLib app)
    {
        // vec 1 steps with bits 0x80/0x40. Other vecs use 0x01/0x08, and on the grid (vec 2)
        // 0x80/0x40 override these with single steps.
        int num = app.selNum;
        int add = 0;
        long prev = (app.selVec == 1) ? 0x80L : 0x01L;
        long next = (app.selVec == 1) ? 0x40L : 0x08L;

        if ((app.joyCnt & prev) != 0)
        {
            add = -1;
        }
        else if ((app.joyCnt & next) != 0)
        {
            add = 1;
        }
        // On the grid, up and down move a whole row of xlen, and left and right move one.
        if (app.selVec == 2)
        {
            add *= app.selXlen;
            if ((app.joyCnt & 0x80L) != 0)
            {
                add = -1;
            }
            else if ((app.joyCnt & 0x40L) != 0)
            {
                add = 1;
            }
        }
        // No key or an empty list leaves selNum unchanged and plays no sound.
        if (add == 0 || app.selMax <= 0)
        {
            return app.selNum;
        }
        num += add;
        if (num < 0 || num >= app.selMax)
        {
            if (app.selLoopMode == 0)
            {
                return app.selNum;
            }
            // Double modulo so negative values wrap as well. With selMax 6, −1 becomes 5. On a
            // grid with xlen 4 and selMax 8, going up from 1 gives −3, which wraps to 5, the same
            // column on the last row.
            num = (num % app.selMax + app.selMax) % app.selMax;
        }
        // The sound plays only when the cursor actually moved.
        snd_req_sub(app, KEY_DIR_10, 1);
        app.selNum = num;
        return num;
    }

    /* アイテムカーソル制御サブ
     * csr[0]: カーソル位置
     * csr[1]: カーソル開始位置
     */
    void item_csr_move_sub(GameLib app, int[] csr, int dsp_max, int max, int retu)
    {
        int block, work, con, online, jyoken;

        // The starting position is kept so the sound at the end plays only if the cursor index
        // changed.
        jyoken = csr[0];
        if (max <= 0)
            return;
        if (retu == 1)
        {
            block = max;
            con = (int)app.joyCnt;
        }
        else
        {
            // block is max rounded up to a whole row. For example, max 10 with retu 3 gives 12.
            block = ((max + retu - 1) / retu) * retu;
            con = (int)app.joyCnt;
        }
        // Bit 0x01, or trigger 0x1000 when item_csr_mode2 is set, moves up one row.
        if (((app.joyCnt & 0x01L) != 0) || ((app.item_csr_mode2 != 0) && ((app.joyTrg & 0x1000L) != 0)))
        {
            if ((app.item_csr_mode == 2) || (app.item_csr_mode == 3))
            {
                /* 移動 */
                csr[0] -= retu;
                if (csr[0] < csr[1])
                {
                    if (app.item_csr_mode == 2)
                    {
                        csr[0] += retu;
                    }
                    else
                    {
                        // Mode 3 wraps to the bottom row of the page, stepping up until the index
                        // is below max. Example: dsp_max 4, retu 3, max 8, index 1 goes to −2,
                        // then 10, then 7.
                        csr[0] += dsp_max * retu;
                        while (csr[0] >= max)
                        {
                            csr[0] -= retu;
                        }
                    }
                }
            }
            else
            {
                /* 移動 */
                csr[0] -= retu;
                if (csr[0] < csr[1])
                {
                    // The view scrolls up one row. Past the top, it wraps to the last page.
                    // Example in mode 1: retu 3, dsp_max 2, max 10, index 1 gives start 12 − 6 = 6
                    // and index −2 + 12 = 10, pulled back to 7.
                    csr[1] -= retu;
                    if (csr[1] < 0)
                    {
                        if (max <= (dsp_max * retu))
                        {
                            csr[1] = 0;
                        }
                        else{
                            csr[1] = block - (dsp_max * retu);
                        }
                        if (app.item_csr_mode == 0)
                        {
                            csr[0] = max - 1;
                        }
                        else{
                            csr[0] += block;
                            if (csr[0] >= max)
                            {
                                csr[0] -= retu;
                            }
                        }
                    }
                }
            }
        }
        else if (((app.joyCnt & 0x08L) != 0) || ((app.item_csr_mode2 != 0) && ((app.joyTrg & 0x2000L) != 0)))
        {
            // Moves down one row. The branches below handle leaving the visible page or the end of
            // the list.
            csr[0] += retu;
            if (csr[0] >= (csr[1] + (dsp_max * retu)))
            {
                if ((app.item_csr_mode == 2) || (app.item_csr_mode == 3))
                {
                    if (app.item_csr_mode == 2)
                        csr[0] -= retu;
                    else
                        csr[0] = csr[1] + (csr[0] % retu);
                }
                else if (max <= (dsp_max * retu))
                {
                    /* 移動 */
                    if (csr[0] >= max)
                    {
                        if (app.item_csr_mode == 0)
                        {
                            csr[0] = 0;
                        }
                        else{
                            csr[0] %= retu;
                        }
                    }
                    else
                    {
                        csr[0] %= max;
                    }
                }
                else
                {
                    /* 移動 */
                    csr[1] += retu;
                    // Scrolling past the last page start, or landing past max, wraps to the first
                    // page. Mode 0 goes to index 0, and the other modes keep the column.
                    if ((csr[1] > (block - (dsp_max * retu))) || (csr[0] >= max))
                    {
                        csr[1] = 0;
                        if (app.item_csr_mode == 0)
                        {
                            csr[0] = 0;
                        }
                        else{
                            csr[0] %= retu;
                        }
                    }
                }
            }
            else
            {
                if ((app.item_csr_mode == 2) || (app.item_csr_mode == 3))
                {
                    /* 移動 */
                    if (csr[0] >= max)
                    {
                        if (app.item_csr_mode == 2)
                            csr[0] -= retu;
                        else
                            csr[0] = csr[1] + (csr[0] % retu);
                    }
                }
                else if (csr[0] >= max)
                {
                    /* 移動 */
                    if (app.item_csr_mode == 0)
                    {
                        csr[0] = 0;
                    }
                    else
                    {
                        csr[0] = csr[0] % retu;
                    }
                    csr[1] = 0;
                }
                else{
                    csr[0] %= max;
                }
            }
        }
        else if ((con & 0x80) != 0)
        {
            // With one column, bit 0x80 moves the page start back by dsp_max without moving
            // csr[0]. Only when the start wraps past 0 is the new start added to csr[0].
            if (retu == 1)
            {
                if (max > dsp_max)
                {
                    online = csr[1];
                    csr[1] -= dsp_max;
                    if (csr[1] < 0)
                    {
                        csr[1] += block;
                        csr[0] += csr[1];
                    }
                }
            }
            else if (app.item_csr_mode == 0)
            {
                /* 移動 */
                csr[0] -= 1;
                if (csr[0] < csr[1])
                {
                    csr[1] -= retu;
                    if (csr[1] < 0)
                    {
                        if (block <= (dsp_max * retu))
                        {
                            csr[1] = 0;
                        }
                        else{
                            csr[1] = block - (dsp_max * retu);
                        }
                        csr[0] = max - 1;
                    }
                }
            }
            else if (app.item_csr_mode == 1)
            {
                /* 移動 */
                online = csr[0] / retu;
                csr[0] -= 1;
                // Mode 1 wraps to the row's last column, clamped below max. With retu 3, index 3
                // becomes 2, which changes rows, so it goes to 5, or to 4 when max is 5.
                if ((csr[0] < 0) || ((csr[0] / retu) != online))
                {
                    csr[0] += retu;
                    while (csr[0] >= max)
                    {
                        csr[0] -= 1;
                    }
                }
            }
            else if (app.item_csr_mode == 4)
            {
                /* 移動 */
                csr[0] -= 1;
                if (csr[0] < csr[1])
                {
                    csr[1] -= 1;
                }
                if (csr[1] < 0)
                {
                    if (max <= dsp_max)
                    {
                        csr[1] = 0;
                    }
                    else{
                        csr[1] = max - dsp_max;
                    }
                    csr[0] = max - 1;
                }
            }
            else
            {
                /* 移動 */
                online = csr[0] / retu;
                csr[0] -= 1;
                // In modes 2 and 3, stepping left from the leftmost column goes to the previous
                // page's rightmost column, or from page 0 to the last page. Example: page 12, max
                // 30, index 0 gives start 24 and index 26.
                if ((csr[0] < 0) || ((csr[0] / retu) != online))
                {
                    csr[0] += 1;
                    if (max <= (dsp_max * retu))
                    {
                        csr[0] += (retu - 1);
                        if (csr[0] >= max)
                            csr[0] = max - 1;
                    }
                    else if ((csr[1] - (dsp_max * retu)) < 0)
                    {
                        csr[1] = (max / (dsp_max * retu)) * (dsp_max * retu);
                        // When max is an exact multiple of the page size, floor(max/page)·page
                        // would start an empty page, so the start is one page earlier.
                        if (csr[1] == max)
                        {
                            csr[1] = max - (dsp_max * retu);
                            csr[0] += ((max - (dsp_max * retu)) / (dsp_max * retu) * (dsp_max * retu));
                        }
                        else
                        {
                            csr[0] += (max / (dsp_max * retu) * (dsp_max * retu));
                        }
                        csr[0] += (retu - 1);
                        if (csr[0] >= max)
                            csr[0] = max - 1;
                    }
                    else
                    {
                        csr[1] -= (dsp_max * retu);
                        csr[0] -= (dsp_max * retu);
                        csr[0] += (retu - 1);
                    }
                }
            }
        }
        else if ((con & 0x40) != 0)
        {
            if (retu == 1)
            {
                if (max > dsp_max)
                {
                    online = csr[1];
                    csr[1] += dsp_max;
                    // With one column, bit 0x40 moves the start on by a page. Past the end, the
                    // start returns to 0 and the cursor keeps its offset within the page.
                    if (csr[1] >= max)
                    {
                        csr[1] = 0;
                        csr[0] = csr[0] % dsp_max;
                    }
                }
            }
            else if (app.item_csr_mode == 0)
            {
                /* 移動 */
                csr[0] += 1;
                if (csr[0] >= (csr[1] + (dsp_max * retu)))
                {
                    if (max < (dsp_max * retu))
                    {
                        csr[0] = csr[0] % max;
                    }
                    else
                    {
                        csr[1] += retu;
                        if (csr[1] > (block - (dsp_max * retu)))
                        {
                            csr[1] = 0;
                            csr[0] = 0;
                        }
                    }
                }
                else if (csr[0] == max)
                {
                    csr[0] = 0;
                    csr[1] = 0;
                }
                else
                {
                    csr[0] = csr[0] % max;
                }
            }
            else if (app.item_csr_mode == 1)
            {
                /* 移動 */
                online = csr[0] / retu;
                csr[0] += 1;
                // Mode 1 wraps to the row's first column. Past max in a partial last row, it also
                // goes back to that row's start.
                if ((csr[0] / retu) != online)
                {
                    csr[0] -= retu;
                }
                else if (csr[0] >= max)
                {
                    csr[0] = online * retu;
                }
            }
            else if (app.item_csr_mode == 4)
            {
                /* 移動 */
                csr[0] += 1;
                if (max < dsp_max)
                {
                    if (csr[0] >= max)
                    {
                        csr[0] = 0;
                    }
                }
                else if (csr[0] >= (csr[1] + dsp_max))
                {
                    csr[1] += 1;
                    if ((csr[1] + dsp_max) > max)
                    {
                        csr[1] = 0;
                        csr[0] = 0;
                    }
                }
            }
            else
            {
                /* 移動 */
                online = csr[0] / retu;
                csr[0] += 1;
                // In modes 2 and 3, stepping right from the rightmost column goes to the next
                // page's leftmost column, or from the last page back to the first.
                if ((csr[0] / retu) != online)
                {
                    csr[0] -= 1;
                    if (max <= (dsp_max * retu))
                    {
                        csr[0] -= (retu - 1);
                        if (csr[0] >= max)
                            csr[0] = max - 1;
                    }
                    else if ((csr[1] + (dsp_max * retu)) >= max)
                    {
                        csr[1] = 0;
                        csr[0] = csr[0] % (dsp_max * retu);
                        csr[0] -= (retu - 1);
                    }
                    else{
                        csr[1] += (dsp_max * retu);
                        csr[0] += (dsp_max * retu);
                        csr[0] -= (retu - 1);
                        // A target past max is clamped to the first column of the last row. For
                        // example, max 30 with retu 3 gives 27.
                        if (csr[0] >= max)
                            csr[0] = (max - 1) / retu * retu;
                    }
                }
                else if (csr[0] >= max)
                {
                    if (max <= (dsp_max * retu))
                    {
                        csr[0] = online * retu;
                    }
                    else
                    {
                        csr[1] = 0;
                        csr[0] = online * retu;
                        csr[0] = csr[0] % (dsp_max * retu);
                    }
                }
            }
        }

        // Page-only changes, such as the one-column left/right case, leave the index unchanged and
        // stay silent.
        if (jyoken != csr[0])
        {
            snd_req_sub(app, 10, 1);
        }
    }

    /* アイテム表示数のセット */
    void set_quest_list(GameLib app, int mode)
    {
        int num, max, i, hit;
        short[] dat = new short[5];

        num = 0;
        max = quest_narabi_tbl[0].Length;
        if (mode != 0)
        {
            num = 0;
            max = quest_narabi_tbl[1].Length;
        }
      hit = 0;
      // Finds the last table position whose scr_flg[400 + quest] is nonzero. The second loop then
      // lists the flagged quests in table order up to that position, with have_item_list_max as
      // their count.
      for (i = num; i < max; i++)
      {
          if (app.scr_flg[400 + quest_narabi_tbl[mode][i]] != 0)
          {
              if ((mode == 0) || (app.scr_flg[400 + quest_narabi_tbl[mode][i]] >= 1))
              {
                  hit = i;
              }
          }
      }

      app.have_item_list_max = 0;
      if (hit >= 0)
      {
          for (i = num; i < (hit + 1); i++)
          {
              if (app.scr_flg[400 + quest_narabi_tbl[mode][i]] != 0)
              {
                  app.have_item_list[app.have_item_list_max++] = quest_narabi_tbl[mode][i];
              }
          }
      }
    }

    /* アイテム表示数の取得 */
    short get_quest_num(GameLib app, int flg, int mode)
    {
        int i, num, max;
        short ret_num = 0;

        num = 0;
        max = quest_narabi_tbl[0].Length;
        if (mode != 0)
        {
            num = 0;
            max = quest_narabi_tbl[1].Length;
        }
        for (i = num; i < max; i++)
        {
            // flg 0 counts only quests whose flag equals 2. Any other flg counts every nonzero
            // flag.
            if (flg == 0)
            {
                if (app.scr_flg[400 + quest_narabi_tbl[mode][i]] == 2)
                {
                    ret_num++;
                }
            }
            else if (app.scr_flg[400 + quest_narabi_tbl[mode][i]] != 0)
            {
                ret_num++;
            }
        }

        return ret_num;
    }

    /// <summary>
    /// The type is the row of quest_narabi_tbl that lists the quest; a quest in no row gives 0.
    /// </summary>
    int get_quest_type(GameLib app, int quest_no)
    {
        int i;
        for (i = 0; i < quest_narabi_tbl.Length; i++)
        {
            // When more than one row lists the quest, the lowest row index wins.
            if (System.Array.IndexOf<short>(quest_narabi_tbl[i], (short)quest_no) >= 0)
            {
                return i;
            }
        }
        return 0;
    }

    /* アイテム表示数の取得 */
    short get_quest_no_end_num(GameLib app, int flg, int now_csr, int vec)
    {
        short ret_num;
        int i;

        // Returns the nearest entry before now_csr (vec 0) or after it (other vec) that is ≥ 9000
        // or has flag 1, wrapping around the list. It returns −1 when none qualifies. The wrapped
        // search can return now_csr itself.
        ret_num = -1;
        if (vec == 0)
        {
            for (i = now_csr - 1; i >= 0; i--)
            {
                // Testing ≥ 9000 first means scr_flg is never indexed for those entries.
                if ((app.have_item_list[i] >= 9000) || (app.scr_flg[400 + app.have_item_list[i]] == 1))
                {
                    ret_num = (short)i;
                    break;
                }
            }
            if (i < 0)
            {
                for (i = app.have_item_list_max - 1; i >= 0; i--)
                {
                    if ((app.have_item_list[i] >= 9000) || (app.scr_flg[400 + app.have_item_list[i]] == 1))
                    {
                        ret_num = (short)i;
                        break;
                    }
                }
            }
        }
        else
        {
            for (i = now_csr + 1; i < app.have_item_list_max; i++)
            {
                if ((app.have_item_list[i] >= 9000) || (app.scr_flg[400 + app.have_item_list[i]] == 1))
                {
                    ret_num = (short)i;
                    break;
                }
            }
            // The loop exits with i at the list end only when nothing was found, so the wrapped
            // search starts from 0. Example: max 5, now_csr 3, only index 1 qualifies, so 4 is
            // checked, then 0, and 1 is returned.
            if (i >= app.have_item_list_max)
            {
                for (i = 0; i < app.have_item_list_max; i++)
                {
                    if ((app.have_item_list[i] >= 9000) || (app.scr_flg[400 + app.have_item_list[i]] == 1))
                    {
                        ret_num = (short)i;
                        break;
                    }
                }
            }
        }

        return ret_num;
    }


}
