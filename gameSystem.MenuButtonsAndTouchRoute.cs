/*
 * Draws the menu buttons and registers their touch areas, maps tap-key bitmasks to indices, and
 * drives an analog scroll bar for item lists. It also turns a touched map position into a
 * direction key for the player each frame. menu_ckpt_item_draw picks a pattern and scale for each
 * button, then registers a hit box through sys_key_req. The tap-to-move state lives in the
 * ply_next_* fields of GameLib. ply_next_pos_set stores a target, ply_next_pos_key_get reads it
 * once per frame and may clear it, and ply_next_pos_init or talk_id -3 resets it. When
 * sys_save[28] is 1, all three hand off to their ...2 counterparts.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Only index 0 of these touch-position arrays is touched here: the talk_id -3 reset in
    /// ply_next_pos_set sets both to -1.
    /// </summary>
    [SerializeField] private int[] last_touch_pos_x = new int[3];
    [SerializeField] private int[] last_touch_pos_y = new int[3];
    // width, height of map monster images 0-28 (26-28 the bosses of map_chr_img_set2), one 60 px cell each
    [SerializeField] private int[] monster_image_size = new int[]{ 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, };
    // width, height of system images 0-2, one 60 px cell each
    [SerializeField] private int[] image_file_size = new int[]{ 60, 60, 60, 60, 60, 60 };
    // skill groups: 0-3 by zoku (skill_zoku_get), 4 + character 0-7; skills 80-82 are in no group
    [SerializeField] private int[] skl_start_tbl = new int[]{ 0, 10, 20, 30, 40, 45, 50, 55, 60, 65, 70, 75, };
    [SerializeField] private int[] skl_max_tbl = new int[]{ 10, 10, 10, 10, 5, 5, 5, 5, 5, 5, 5, 5, };
    // key n is bit n; the table starts at key 14 and runs to key 55 (KEY_DIR_ALL)
    private static long[] sc_key_tbl = new long[]{
        1L << 14, 1L << 15, 1L << 16, 1L << 17, 1L << 18, 1L << 19, 1L << 20, 1L << 21, 1L << 22, 1L << 23, 1L << 24, 1L << 25, 1L << 26, 1L << 27,
        1L << 28, 1L << 29, 1L << 30, 1L << 31, 1L << 32, 1L << 33, 1L << 34, 1L << 35, 1L << 36, 1L << 37, 1L << 38, 1L << 39, 1L << 40, 1L << 41,
        1L << 42, 1L << 43, 1L << 44, 1L << 45, 1L << 46, 1L << 47, 1L << 48, 1L << 49, 1L << 50, 1L << 51, 1L << 52, 1L << 53, 1L << 54, 1L << 55,
    };

    /// <summary>
    /// Draws menu button menu_item at (x, y) and, when key_req is nonzero, registers its touch
    /// area. While that key is held, the button is drawn at 110% scale, shifted so it stays
    /// centred.
    /// </summary>
    private void menu_ckpt_item_draw(gameSystem.GameLib app, int menu_item, int x, int y, int menu_item_type, int menu_item_sel, int key_req)
    {
        // Pattern shown behind an item, indexed by menu_item_type (0-5); a negative entry means
        // nothing is drawn.
        int[] typePtn = new int[]
        {
            -1,
            -1,
            -1,
            -1,
            -1,
            -1
        };
        // Per menu_item: column 0 or 1 is the pattern, chosen by bit 0 of menu_item_sel, and
        // column 2 is an index into sftKeyTbl for a label (-1 for none). menu_item indexes these
        // rows directly, so it must stay inside the table.
        int[][] itemPtn = new int[][]
        {
            new int[]
            {
                -1,
                -1,
                3
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                569,
                569,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                301,
                301,
                41
            },
            new int[]
            {
                498,
                498,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                511,
                511,
                12
            },
            new int[]
            {
                510,
                510,
                13
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            },
            new int[]
            {
                -1,
                -1,
                -1
            }
        };

        int rgbAlpha;
        int width;
        int height;

        // Percent values: alpha is opacity, scale is the draw size, and ofsX/ofsY keep a scaled
        // button centred on its unscaled box.
        int alpha = 100;
        int scale = 100;
        int ofsX = 0;
        int ofsY = 0;
        int basePtn;
        int iconOfs;
        int saveAlpha = 100;
        // Either branch leaves alpha equal to cock_draw_alpha; when cock_half_wait >= 20 and the
        // value is already 100, it is simply left at its 100 default.
        if (app.cock_half_wait < 20)
        {
            alpha = app.cock_draw_alpha;
        }
        else if (app.cock_draw_alpha != 100)
        {
            alpha = app.cock_draw_alpha;
        }
        // sys_save[44] acts as a percentage of the result, e.g. alpha 80 with sys_save[44] = 50
        // gives 40.
        alpha = alpha * app.sys_save[44] / 100;
        // Any visible alpha is forced to full when sys_save[28] is above 2, and cock_draw_alpha is
        // reset so later frames start from 100 too.
        if (alpha > 0 && app.sys_save[28] > 2)
        {
            alpha = 100;
            app.cock_draw_alpha = 100;
        }
        // The button looks pressed (scale 110) only while its key bit is set in app.joy.
        if (key_req != 0 && (app.joy & gameSystem.key_idx_flg_tbl[key_req]) != 0L)
        {
            scale = 110;
        }
        this.__setColor(app, 16777215);
        int boxHt;
        int iconHt;
        // Items 0 and 3 share one button, drawn only while soft_key_ret_hide is 0.
        if (menu_item == 0 || menu_item == 3)
        {
            if (app.soft_key_ret_hide == 0)
            {
                if (scale != 100)
                {
                    width = this.get_ptn_width(app, 496);
                    height = this.get_ptn_height(app, 496);
                    // Centring offset, e.g. a 72 px box at scale 110 draws 79 px wide, so ofsX =
                    // (72 - 79) / 2 = -3 and the button grows evenly both ways.
                    ofsX = (width - width * scale / 100) / 2;
                    ofsY = (height - height * scale / 100) / 2;
                }
                rgbAlpha = 100;
                basePtn = 1298;
                iconOfs = 0;
                // A nonzero sys_save[149] switches to base pattern 1299 and moves both icons 20 px
                // right.
                if (app.sys_save[149] != 0)
                {
                    basePtn = 1299;
                    iconOfs = 20;
                }
                // Box and icon heights at the current scale; (boxHt - iconHt) / 2 centres the icon
                // vertically inside the 46 px box.
                boxHt = 46 * scale / 100;
                iconHt = this.get_ptn_height(app, 496) * scale / 100;
                this.draw_ptn_sub2(app, basePtn, x + ofsX, y + ofsY, 100 * scale / 100, 100 * scale / 100, 0, 100, rgbAlpha, 0, 0, 0, 0, 0, 0);
                this.draw_ptn_sub2(app, 496, x + 16 + ofsX + iconOfs, y + (boxHt - iconHt) / 2 + ofsY + 6, 100 * scale / 100, 100 * scale / 100, 0, 100, rgbAlpha, 0, 0, 0, 0, 0, 0);
                this.draw_ptn_sub2(app, 299, x + ofsX - 6 + iconOfs, y + (boxHt - iconHt) / 2 + ofsY + 40, 100 * scale / 100, 100 * scale / 100, 0, 100, rgbAlpha, 0, 0, 0, 0, 0, 0);
                // The correction flag is cleared only for this registration and set back to 1
                // straight after; the draw_win_cur_area overloads do the same.
                if (key_req != 0)
                {
                    app.sys_key_req_hosei_flg = 0;
                    this.sys_key_req(key_req, x, y, 90, 80, 1, 2);
                    app.sys_key_req_hosei_flg = 1;
                }
            }
        }
        else if (menu_item == 21)
        {
            // This button only grows while menu_open_flg is 2; otherwise a held key leaves it at
            // normal size.
            if (app.menu_open_flg != 2)
            {
                scale = 100;
            }
            if (scale != 100)
            {
                width = 72;
                height = 72;
                ofsX = (width - width * scale / 100) / 2;
                ofsY = (height - height * scale / 100) / 2;
            }
            this.window_draw(app, x + ofsX, y + ofsY, 72 * scale / 100, 72 * scale / 100, 16, 0, alpha);

            this.draw_ptn_sub2(app, 498, x + 12 + ofsX, y + 2 + ofsY, scale, scale, 0, alpha, 100, 0, 0, 0, 0, 0, 0);

            // The label font follows the button scale and is put back to 24 afterwards, so later
            // text is unaffected.
            this.setFont(0, 18 * scale / 100);

            this.drawString_sub(app, "地図", x + 36, y + 42 + (18 - 18 * scale / 100) / 2, 9);

            this.setFont(0, 24);

            if (key_req != 0)
            {
                this.sys_key_req(key_req, x - 14, y - 5, 94, 78, 1, 2);
            }
        }
        else if (menu_item == 2)
        {
            // keyEnable stays true unless the button is drawn dimmed below.
            bool keyEnable = true;
            if (scale != 100)
            {
                width = 78;
                height = 89;
                ofsX = (width - width * scale / 100) / 2;
                ofsY = (height - height * scale / 100) / 2;
                // Offsets are worked out for a 110% box (78x89 gives -3, -4), then the drawn size
                // becomes 88% when pressed or 80% otherwise.
                scale = 88;
            }
            else
            {
                scale = 80;
            }
            rgbAlpha = 100;
            // When scr_hensu[261] is nonzero or FieldManager.SaveFlag is false, the button is
            // drawn at rgb 60 and gets no touch area.
            if (app.scr_hensu[261] != 0 || !Project3D.FieldManager.SaveFlag)
            {
                rgbAlpha = 60;
                keyEnable = false;
            }
            this.draw_ptn_sub2(app, itemPtn[menu_item][0], x + ofsX, y + ofsY, scale, scale, 0, alpha, rgbAlpha, 0, 0, 0, 0, 0, 0);

            if (key_req != 0 && keyEnable)
            {
                this.sys_key_req(key_req, x - 14, y - 5, 94, 78, 1, 2);
            }
        }
        else if (menu_item == 5)
        {
            // The window and icon scale together; the window is 138 px wide at scale 100.
            if (scale != 100)
            {
                width = this.get_ptn_width(app, itemPtn[menu_item][0]);
                height = this.get_ptn_height(app, itemPtn[menu_item][0]);
                ofsX = (width - width * scale / 100) / 2;
                ofsY = (height - height * scale / 100) / 2;
            }
            boxHt = 46 * scale / 100;
            iconHt = (this.get_ptn_height(app, itemPtn[menu_item][0]) - 4) * scale / 100;
            this.window_draw(app, x - 20 + ofsX, y + ofsY, 138 * scale / 100, boxHt, 16, 0, 100);

            // The icon's alpha comes straight from sys_save[44], not from the computed alpha, so
            // this item ignores cock_draw_alpha.
            this.draw_ptn_sub2(app, itemPtn[menu_item][0], x + 6 + ofsX, y + (boxHt - iconHt) / 2 + ofsY, 100 * scale / 100, 100 * scale / 100, 0, 100 * app.sys_save[44] / 100, 100, 0, 0, 0, 0, 0, 0);

            if (key_req != 0)
            {
                this.sys_key_req(key_req, x - 14, y - 5, 106, 90, 1, 2);
            }
        }
        else if (menu_item == 9 || menu_item == 8)
        {
            // Items 8 and 9 are always drawn at 100% scale; their touch area is the pattern's own
            // size.
            this.draw_ptn_sub2(app, itemPtn[menu_item][0], x, y, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);

            if (key_req != 0)
            {
                this.sys_key_req(key_req, x, y, this.get_ptn_width(app, itemPtn[menu_item][0]), this.get_ptn_height(app, itemPtn[menu_item][0]), 1, 2);
            }
        }
        else if (menu_item != 1)
        {
            // Generic path for any other item: the touch area takes the size of the last pattern
            // drawn, or stays 0x0 when none is drawn.
            width = (height = 0);
            if (typePtn[menu_item_type] >= 0)
            {
                this.draw_ptn(app, typePtn[menu_item_type], x, y);
                width = this.get_ptn_width(app, typePtn[menu_item_type]);
                height = this.get_ptn_height(app, typePtn[menu_item_type]);
            }
            // menu_item_sel & 1 picks column 0 or 1, so only the low bit of the selection matters.
            if (itemPtn[menu_item][menu_item_sel & 1] >= 0)
            {
                this.draw_ptn(app, itemPtn[menu_item][menu_item_sel & 1], x, y);
                // The label is drawn only when an item pattern was drawn and column 2 holds a
                // sftKeyTbl index.
                if (itemPtn[menu_item][2] >= 0)
                {
                    this.__setColor(app, 16777215);
                    this.setHutiColor(app, 0);
                    this.drawString_sub(app, gameSystem.sftKeyTbl[itemPtn[menu_item][2]], x + 50, y + 28, 9);
                }
                width = this.get_ptn_width(app, itemPtn[menu_item][menu_item_sel & 1]);

                height = this.get_ptn_height(app, itemPtn[menu_item][menu_item_sel & 1]);
            }
            if (key_req != 0)
            {
                this.sys_key_req(key_req, x, y, width, height, 1, 2);
            }
        }
        else
        {
            // Item 1: the button is dimmed to rgb 50 when FieldManager.SaveFlag is false.
            if (!Project3D.FieldManager.SaveFlag)
            {
                saveAlpha = 50;
            }
            // Same sizing as item 2: offsets for a 110% 78x89 box, then drawn at 88% when pressed
            // or 80% otherwise.
            if (scale != 100)
            {
                width = 78;
                height = 89;
                ofsX = (width - width * scale / 100) / 2;
                ofsY = (height - height * scale / 100) / 2;
                scale = 88;
            }
            else
            {
                scale = 80;
            }
            this.draw_ptn_sub2(app, 574, x + ofsX, y + ofsY, scale, scale, 0, alpha, saveAlpha, 0, 0, 0, 0, 0, 0);
            // The touch area is registered only when the button is not dimmed, and always with key
            // 8 rather than key_req.
            if (saveAlpha == 100)
            {
                this.sys_key_req(8, x - 14, y - 5, 94, 78, 1, 2);
            }
        }
    }

    /// <summary>
    /// Returns a pattern's width from all_ptn, which holds four ints per pattern, the width being
    /// the third.
    /// </summary>
    private int get_ptn_width(gameSystem.GameLib app, int ptn)
    {
        int ptnOfs = ptn * 4;
        int imgIdx = app.all_idx[ptn];
        // A pattern whose image entry in shared_data.all_img is -1 reports size 0, so the caller
        // registers no touch area for it.
        if (this.shared_data.all_img[imgIdx] == -1)
        {
            return 0;
        }
        return app.all_ptn[ptnOfs + 2];
    }

    /// <summary>
    /// Same lookup as get_ptn_width, but reads the fourth int of the pattern's record, its height.
    /// </summary>
    private int get_ptn_height(gameSystem.GameLib app, int ptn)
    {
        int ptnOfs = ptn * 4;
        int imgIdx = app.all_idx[ptn];
        if (this.shared_data.all_img[imgIdx] == -1)
        {
            return 0;
        }
        return app.all_ptn[ptnOfs + 3];
    }

    /// <summary>
    /// Draws a window with window_draw3 and, when key_req is nonzero, registers the same rectangle
    /// as a touch area. The key is cast to int for sys_key_req.
    /// </summary>
    private void draw_win_cur_area(gameSystem.GameLib app, int x, int y, int wh, int ht, int mode, long key_req)
    {
        this.window_draw3(app, x, y, wh, ht, mode);
        if (key_req != 0L)
        {
            app.sys_key_req_hosei_flg = 0;
            this.sys_key_req((int)key_req, x, y, wh, ht, 1, 2);
            app.sys_key_req_hosei_flg = 1;
        }
    }

    /// <summary>
    /// Same as above, but draws with window_draw, which takes a colour and rgb alpha.
    /// </summary>
    private void draw_win_cur_area(gameSystem.GameLib app, int x, int y, int wh, int ht, int mode, int col, int rgb_alpha, long key_req)
    {
        this.window_draw(app, x, y, wh, ht, mode, col, rgb_alpha);
        if (key_req != 0L)
        {
            app.sys_key_req_hosei_flg = 0;
            this.sys_key_req((int)key_req, x, y, wh, ht, 1, 2);
            app.sys_key_req_hosei_flg = 1;
        }
    }

    /// <summary>
    /// Like the previous overload, but the touch area is moved by key_ofsx and key_ofsy while
    /// keeping the window's size.
    /// </summary>
    private void draw_win_cur_area(gameSystem.GameLib app, int x, int y, int wh, int ht, int key_ofsx, int key_ofsy, int mode, int col, int rgb_alpha, long key_req)
    {
        this.window_draw(app, x, y, wh, ht, mode, col, rgb_alpha);
        if (key_req != 0L)
        {
            app.sys_key_req_hosei_flg = 0;
            this.sys_key_req((int)key_req, x + key_ofsx, y + key_ofsy, wh, ht, 1, 2);
            app.sys_key_req_hosei_flg = 1;
        }
    }

    /// <summary>
    /// Counts how many of the status bits 512 and 1024 are set in stat, giving 0, 1 or 2.
    /// </summary>
    private int sys_stat_ico_draw_sub(gameSystem.GameLib app, int x, int y, int stat, int mode, int scale)
    {
        int count = 0;
        if ((stat & 512) != 0)
        {
            count++;
        }
        if ((stat & 1024) != 0)
        {
            count++;
        }
        return count;
    }

    /// <summary>
    /// Returns the table index of the lowest key bit at or above key 14 set in key, i.e. key number
    /// minus 14, or -1 when none is set. For example, 1L &lt;&lt; 16 gives 2.
    /// </summary>
    private int get_sc_key_idx(long key)
    {
        int idx;
        int result = -1;
        for (idx = 0; idx < gameSystem.sc_key_tbl.Length; idx++)
        {
            if ((key & gameSystem.sc_key_tbl[idx]) != 0L)
            {
                result = idx;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Builds a mask of keyCnt consecutive keys starting at key keySta; keySta must be at least 14,
    /// and keySta - 14 + keyCnt must not exceed the table length. For example, keySta 20 and keyCnt
    /// 3 gives bits 20 to 22.
    /// </summary>
    private long tap_key_get(int keySta, int keyCnt)
    {
        keySta -= 14;
        long keys = 0L;
        int i = keySta;
        while (i < keySta + keyCnt)
        {
            keys |= gameSystem.sc_key_tbl[i];
            i++;
        }
        return keys;
    }

    /// <summary>
    /// Returns which of the keyCnt keys from keySta is set in trg, counting from 0. For example,
    /// keySta 20 with bit 21 in trg gives 7 - 6 = 1.
    /// </summary>
    private int get_tap_key_idx(long trg, int keySta, int keyCnt)
    {
        // When no key in the range is set, the -1 from get_sc_key_idx becomes -1 - (keySta - 14),
        // e.g. -7 for keySta 20, so callers must treat any negative result as no tap.
        int idx = this.get_sc_key_idx(trg & this.tap_key_get(keySta, keyCnt)) - (keySta - 14);
        return idx;
    }

    /// <summary>
    /// monster_image_size holds width/height pairs; size_flg 1 reads the height, any other value
    /// the width.
    /// </summary>
    private int get_mon_image_size(int idx, int size_flg)
    {
        int ofs = 0;
        if (size_flg == 1)
        {
            ofs = 1;
        }
        return this.monster_image_size[idx * 2 + ofs];
    }

    /// <summary>
    /// Same pair lookup as get_mon_image_size, on image_file_size.
    /// </summary>
    private int get_sys_image_size(int idx, int size_flg)
    {
        int ofs = 0;
        if (size_flg == 1)
        {
            ofs = 1;
        }
        return this.image_file_size[idx * 2 + ofs];
    }

    private void menu_bup_img_set(gameSystem.GameLib app)
    {
    }

    private void menu_bup_sub_img_del(gameSystem.GameLib app)
    {
    }

    private void menu_bup_img_reset(gameSystem.GameLib app)
    {
    }

    private void menu_bup_img_delete(gameSystem.GameLib app)
    {
    }

    /// <summary>
    /// Draws a button pattern and, when key_req is nonzero, registers a touch area. The area is the
    /// pattern's scaled size, shifted by ofx/ofy and widened by ofw/ofh.
    /// </summary>
    private void draw_menu_icon_button(gameSystem.GameLib app, int ptn, int x, int y, int scale, int key_req, int alpha, int rgb_alpha, int ofx, int ofy, int ofw, int ofh)
    {
        // rgb_alpha up to 100 is passed through. Anything above 100 instead draws the pattern at
        // 100 and then draws it again with mode 4096 at 70/70.
        if (rgb_alpha <= 100)
        {
            this.draw_ptn_sub2(app, ptn, x, y, scale, scale, 0, alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
        }
        else
        {
            this.draw_ptn_sub2(app, ptn, x, y, scale, scale, 0, alpha, 100, 0, 0, 0, 0, 0, 0);

            this.draw_ptn_sub2(app, ptn, x, y, scale, scale, 4096, 70, 70, 0, 0, 0, 0, 0, 0);
        }
        if (key_req != 0)
        {
            // Integer scaling truncates, e.g. a 45 px pattern at scale 110 gives 49.
            int width = this.get_ptn_width(app, ptn) * scale / 100;
            int height = this.get_ptn_height(app, ptn) * scale / 100;
            this.sys_key_req(key_req, x + ofx, y + ofy, width + ofw, height + ofh, 1, 2);
        }
    }

    /// <summary>
    /// Turns the analog gauge's screen position into an offset along a bar that starts at start and
    /// is dist long, clamped to 0..dist. Mode 0 reads the y gauge and screen_ofy, any other mode
    /// the x gauge and screen_ofx.
    /// </summary>
    private int get_analog_item_bar_cur_pos(gameSystem.GameLib app, int start, int dist, int mode, int ana_key_idx)
    {
        int pos;
        if (mode == 0)
        {
            pos = this.shared_data.analog_gage_y_w[ana_key_idx] - gameSystem.G2dCameraOffsetY - start - this.screen_ofy;
        }
        else
        {
            pos = this.shared_data.analog_gage_x_w[ana_key_idx] - gameSystem.G2dCameraOffsetX - start - this.screen_ofx;
        }
        // A touch before the bar's start gives 0 and one past its end gives dist, so the result
        // always lies on the bar.
        if (pos < 0)
        {
            pos = 0;
        }
        else if (pos > dist)
        {
            pos = dist;
        }
        return pos;
    }

    /// <summary>
    /// Draws a vertical scroll bar all_ht tall: pattern 79 caps the top, pattern 80 is stretched
    /// over the middle all_ht - 16 px, and pattern 81 caps the bottom. A cursor is placed for
    /// now_pos out of the scrollable base_ht - disp_ht.
    /// </summary>
    private void draw_item_bar_analog(gameSystem.GameLib app, int x, int y, int all_ht, int base_ht, int disp_ht, int now_pos)
    {
        int barHt = this.get_ptn_height(app, 80);
        this.draw_ptn_sub2(app, 79, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        // Pattern 80's height must be nonzero, or this ratio is not finite.
        float barScale = (float)(all_ht - 16) / (float)barHt;
        this.draw_ptn_sub2f(app, 80, x, y + 8, 1f, barScale, 0, 100, 100, 0, 0, 0, 0, 0, 0);

        this.draw_ptn_sub2(app, 81, x, y + all_ht - 8, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);

        // A cursor and touch key 52 appear only when the content is taller than the visible area;
        // otherwise the bar is filled solid.
        if (base_ht > disp_ht)
        {
            // Fixed-point position with 65535 as full scale. For example, now_pos 50, base_ht 300,
            // disp_ht 200 and all_ht 200 give 50*65535/100 = 32767, then 32767*200/65535 = 99 px
            // down the bar.
            int curPos = now_pos * 65535 / (base_ht - disp_ht);
            curPos *= all_ht;
            this.draw_ptn_sub(app, 86, x - 9, y - 17 + curPos / 65535, 100, 100, 0);
            this.sys_key_req(52, x - 17, y - 45, 63, all_ht + 90, 1, 2);
        }
        else
        {
            // Nothing scrolls in this case, so a plain rectangle in colour 16728878 fills the
            // bar's inside in place of a cursor.
            this.__setColor(app, 16728878);

            this._fillRect(x + 4, y + 4, 6, all_ht - 8);
        }
    }

    /// <summary>
    /// Sets idx_start, the first list entry shown, from where the analog gauge sits on the bar. The
    /// list has list_max entries in rows of retu, with disp_max entries visible and next_dist
    /// pixels per row. dist, retu and next_dist must be nonzero.
    /// </summary>
    private void analog_item_start_idx_move(gameSystem.GameLib app, int ana_key_idx, int start, int dist, int next_dist, int mode, int list_max, int disp_max, int retu, ref int idx_start)
    {
        int range;
        int pos = this.get_analog_item_bar_cur_pos(app, start, dist, mode, ana_key_idx);
        // pos now runs from 0 to 65535 along the bar.
        pos = pos * 65535 / dist;
        // range counts the entries the first visible row can move over, never negative.
        range = list_max - (disp_max - retu);
        if (range < 0)
        {
            range = 0;
        }
        // pos becomes a pixel offset over range / retu rows. For example, list_max 20, disp_max 8,
        // retu 2 and next_dist 40 give range 14, so 7 rows; at full gauge that is 7*40 = 280.
        pos = range / retu * next_dist * pos / 65535;
        // Rounds down to a whole row, so idx_start is always a multiple of retu: 280 / 40 * 2 =
        // 14.
        idx_start = pos / next_dist * retu;
        // If the last row would be cut off, the list is pinned to end on the last full row of a
        // row-rounded list.
        if (idx_start + disp_max > list_max)
        {
            // Example: (20 + 1) / 2 * 2 - 8 = 12, so entries 12-19 are shown; lists shorter than
            // disp_max are clamped to 0.
            idx_start = (list_max + (retu - 1)) / retu * retu - disp_max;
            if (idx_start < 0)
            {
                idx_start = 0;
            }
        }
    }

    /// <summary>
    /// Returns the group 0-3 whose skl_start_tbl/skl_max_tbl range holds skill_no, e.g. 25 gives 2.
    /// If several match, the last one wins; a skill outside groups 0-3 gives 0.
    /// </summary>
    private int skill_zoku_get(int skill_no)
    {
        int i = 0;
        int result = 0;
        for (; i < 4; i++)
        {
            if (this.skl_start_tbl[i] <= skill_no && this.skl_start_tbl[i] + this.skl_max_tbl[i] > skill_no)
            {
                result = i;
            }
        }
        return result;
    }

    /// <summary>
    /// Moves the key display offset; 9999 for either axis leaves that axis as it is. Values are
    /// truncated to short.
    /// </summary>
    private void key_pos_chg(int ofx, int ofy)
    {
        if (ofx != 9999)
        {
            this.shared_data.key_disp_ofs[0].ofsX = (short)ofx;
        }
        if (ofy != 9999)
        {
            this.shared_data.key_disp_ofs[0].ofsY = (short)ofy;
        }
    }

    /// <summary>
    /// Stores x and y in sys_save[200..203] as low byte then high byte, then saves the first 256
    /// bytes of sys_save. Only 16 bits per axis survive, e.g. x 300 is stored as 44 and 1.
    /// </summary>
    private void key_pos_save(gameSystem.GameLib app, int x, int y)
    {
        // Bytes above 127 become negative sbytes, e.g. 200 is stored as -56, so reading back needs
        // & 255 on each byte.
        app.sys_save[200] = (sbyte)(x & 255);
        app.sys_save[201] = (sbyte)(x >> 8 & 255);
        app.sys_save[202] = (sbyte)(y & 255);
        app.sys_save[203] = (sbyte)(y >> 8 & 255);
        this.data_idx_save(app, app.sys_save, 0, 0, 256);
    }

    /// <summary>
    /// Deletes image 79 and marks it to be rebuilt for chr by setting bits 160 over chr. The sbyte
    /// is negative, e.g. chr 3 gives 163, stored as -93.
    /// </summary>
    private void menu_stat_img_set(gameSystem.GameLib app, int chr)
    {
        this.image_delete(app, 79);
        // chr must fit under the 160 bits (0-31) or its value mixes with the flag.
        this.menu_stat_img_set_flg = (sbyte)(chr | 160);
    }

    /// <summary>
    /// Adds to base_per, per up type 13-18, the highest percentage among the learned skills 78-155
    /// of that type. base_per needs at least 8 entries; entries 6 and 7 gain 0.
    /// </summary>
    private void get_skill_per_up(gameSystem.GameLib app, int chr, int[] base_per)
    {
        int[] upType = new int[]
        {
            13,
            14,
            15,
            16,
            17,
            18
        };
        // Indexes 0-5 match upType; 6 and 7 stay 0.
        int[] upPer = new int[8];
        for (int i = 0; i < 8; i++)
        {
            upPer[i] = 0;
        }
        for (int j = 78; j < 156; j++)
        {
            // A skill counts when sint_bit_get on scr_hensu, from 3229 + chr * 32, finds bit j + 1
            // set and its type (column 2) lies in 13-18.
            if (this.sint_bit_get(app, app.scr_hensu, 3229 + chr * 32, 32, j + 1) != 0 && this.skill_data_tbl[j][2] >= 13 && this.skill_data_tbl[j][2] <= 18)
            {
                for (int k = 0; k < 6; k++)
                {
                    // Keeps the largest column-7 value per type, so two learned skills of one type
                    // don't add up.
                    if (upType[k] == this.skill_data_tbl[j][2] && upPer[k] < this.skill_data_tbl[j][7])
                    {
                        upPer[k] = this.skill_data_tbl[j][7];
                        break;
                    }
                }
            }
        }
        for (int l = 0; l < 8; l++)
        {
            base_per[l] += upPer[l];
        }
    }

    /// <summary>
    /// Returns the party slot 0-5 whose scr_hensu[269 + slot] equals chr, taking the first match,
    /// or -1 when chr is not in the party.
    /// </summary>
    private int get_party_idx(gameSystem.GameLib app, int chr)
    {
        int i;
        int result = -1;
        for (i = 0; i < 6; i++)
        {
            if (app.scr_hensu[269 + i] == chr)
            {
                result = i;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Records a touched map target (x, y) for the player to walk to, with talk_id to use on
    /// arrival. -3 clears everything, and -2 updates the walk target only.
    /// </summary>
    private void ply_next_pos_set(gameSystem.GameLib app, int x, int y, int talk_id)
    {
        // In mode 1 of sys_save[28] the whole routine is handled by ply_next_pos_set2.
        if (app.sys_save[28] == 1)
        {
            this.ply_next_pos_set2(app, x, y, talk_id);
            return;
        }
        // Reset path: clears the target, grid correction, direction and route state, and also the
        // first touch position. It does not reset talk_id, route_move or ply_next_pos_key, which
        // ply_next_pos_init does.
        if (talk_id == -3)
        {
            app.ply_next_pos_x = -1;
            app.ply_next_pos_y = -1;
            app.ply_next_pos_start_x = -1;
            app.ply_next_pos_start_y = -1;
            app.ply_next_pos_old_x = -1;
            app.ply_next_pos_old_y = -1;
            app.ply_next_key_dir = -1;
            app.ply_next_pos_disp_x = -1;
            app.ply_next_pos_disp_y = -1;
            app.ply_next_hosei_x = -1;
            app.ply_next_hosei_y = -1;
            this.last_touch_pos_x[0] = (this.last_touch_pos_y[0] = -1);
            GSYS.route_ctrl_init(0);
            return;
        }
        // First tap with no active target: set up grid correction and the preferred axis.
        if (app.ply_next_pos_x == -1)
        {
            // Snaps the player to the nearest 30 px grid point, e.g. 44 gives (44 + 15) / 30 * 30
            // = 30 and 46 gives 60. ply_next_pos_key_get walks to this point before heading for
            // the target.
            app.ply_next_hosei_x = (short)((app.gchr_x[app.plyIdx] + 15) / 30 * 30);
            app.ply_next_hosei_y = (short)((app.gchr_y[app.plyIdx] + 15) / 30 * 30);
            app.ply_next_pos_start_x = (short)(x - (app.gchr_x[app.plyIdx] + 15) / 30 * 30);
            app.ply_next_pos_start_y = (short)(y - (app.gchr_y[app.plyIdx] + 15) / 30 * 30);
            int distX = app.ply_next_pos_start_x;
            int distY = app.ply_next_pos_start_y;
            if (distX < 0)
            {
                distX *= -1;
            }
            if (distY < 0)
            {
                distY *= -1;
            }
            // Axis 0 (horizontal) is chosen when the horizontal distance is larger; ties go to
            // axis 1 (vertical).
            if (distX > distY)
            {
                app.ply_next_key_dir = 0;
            }
            else
            {
                app.ply_next_key_dir = 1;
            }
            app.ply_next_key_dir_cnt = 0;
        }
        // Tapping the same target again may replace it with GSYS.next_map_posi_ctrl's position,
        // unless that returns x -1. It always becomes -2, so the displayed target and talk id stay
        // as before.
        if (app.ply_next_pos_x == (short)x && app.ply_next_pos_y == (short)y)
        {
            if (app.ply_next_pos_disp_x != -1)
            {
                Pnt.Point2D point2D = new Pnt.Point2D(0, 0);
                point2D = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
                if (point2D.x != -1)
                {
                    x = point2D.x;
                    y = point2D.y;
                }
            }
            talk_id = -2;
        }
        app.ply_next_pos_x = (short)x;
        app.ply_next_pos_y = (short)y;
        // Only a new target updates the displayed position and talk id.
        if (talk_id != -2)
        {
            app.ply_next_pos_disp_x = (short)x;
            app.ply_next_pos_disp_y = (short)y;
            app.ply_next_talk_id = (short)talk_id;
        }
    }

    /// <summary>
    /// Clears the walk target, grid correction, direction, stuck counter base, talk id, stored key
    /// and route, so ply_next_pos_key_get returns 0 until a new ply_next_pos_set. Mode 1 of
    /// sys_save[28] uses ply_next_pos_init2 instead.
    /// </summary>
    private void ply_next_pos_init(gameSystem.GameLib app)
    {
        if (app.sys_save[28] == 1)
        {
            this.ply_next_pos_init2(app);
            return;
        }
        this.route_move = 0;
        app.ply_next_pos_before_x = -1;
        app.ply_next_pos_before_y = -1;
        app.ply_next_pos_x = -1;
        app.ply_next_pos_y = -1;
        app.ply_next_pos_start_x = -1;
        app.ply_next_pos_start_y = -1;
        app.ply_next_key_dir = -1;
        app.ply_next_pos_old_x = -1;
        app.ply_next_pos_old_y = -1;
        app.ply_next_pos_disp_x = -1;
        app.ply_next_pos_disp_y = -1;
        app.ply_next_talk_id = -1;
        app.ply_next_pos_key = 0L;
        app.ply_next_hosei_x = -1;
        app.ply_next_hosei_y = -1;
        GSYS.route_ctrl_init(0);
    }

    /// <summary>
    /// Returns this frame's direction key bits for tap-to-move: 128 for -x, 64 for +x, 1 for -y, 8
    /// for +y, or 0 for none. It can clear the target through ply_next_pos_init.
    /// </summary>
    private int ply_next_pos_key_get(gameSystem.GameLib app)
    {
        if (app.sys_save[28] == 1)
        {
            return this.ply_next_pos_key_get2(app);
        }
        int key;
        int speed;
        int absX;
        int absY;
        absX = (absY = 0);
        int stepX;
        int stepY;
        stepX = (stepY = 0);
        key = 0;
        speed = app.gchr_spd[app.plyIdx];
        // Step 1: walk to the snapped grid point, x before y. A distance under one speed step
        // gives no key and falls through to step 2.
        if (app.ply_next_hosei_x != -1 && app.ply_next_hosei_y != -1)
        {
            int diffX = app.ply_next_hosei_x - app.gchr_x[app.plyIdx];
            int diffY = app.ply_next_hosei_y - app.gchr_y[app.plyIdx];
            absX = diffX;
            if (absX < 0)
            {
                absX *= -1;
            }
            absY = diffY;
            if (absY < 0)
            {
                absY *= -1;
            }
            if (absX != 0)
            {
                if (diffX <= -speed)
                {
                    stepX = -1;
                    key |= 128;
                }
                else if (diffX >= speed)
                {
                    stepX = 1;
                    key |= 64;
                }
            }
            else if (absY != 0)
            {
                if (diffY <= -speed)
                {
                    stepY = -1;
                    key |= 1;
                }
                else if (diffY >= speed)
                {
                    stepY = 1;
                    key |= 8;
                }
            }
            else
            {
                // On the grid point, the correction is finished and cleared, so later frames skip
                // step 1.
                app.ply_next_hosei_x = -1;
                app.ply_next_hosei_y = -1;
            }
        }
        // Grid alignment takes priority over heading for the target.
        if (key != 0)
        {
            return key;
        }
        stepX = (stepY = 0);
        // Step 2: head for the stored target.
        if (app.ply_next_pos_x != -1 && app.ply_next_pos_y != -1)
        {
            speed = app.gchr_spd[app.plyIdx];
            int moveX = app.ply_next_pos_x - app.gchr_x[app.plyIdx];
            int moveY = app.ply_next_pos_y - app.gchr_y[app.plyIdx];
            // Not at the target but standing where it stood last frame counts as stuck. The
            // preferred axis flips each such frame, and after 5 in a row the target is dropped and
            // 0 returned.
            if ((moveX != 0 || moveY != 0) && app.ply_next_pos_old_x == app.gchr_x[app.plyIdx] && app.ply_next_pos_old_y == app.gchr_y[app.plyIdx])
            {
                app.ply_next_key_dir = (short)((app.ply_next_key_dir + 1) & 1);
                app.ply_next_key_dir_cnt += 1;
                if (app.ply_next_key_dir_cnt >= 5)
                {
                    key = 0;
                    this.ply_next_pos_init(app);
                    return key;
                }
            }
            else
            {
                app.ply_next_key_dir_cnt = 0;
            }
            app.ply_next_pos_old_x = app.gchr_x[app.plyIdx];
            app.ply_next_pos_old_y = app.gchr_y[app.plyIdx];
            absX = moveX;
            if (absX < 0)
            {
                absX *= -1;
            }
            absY = moveY;
            if (absY < 0)
            {
                absY *= -1;
            }
            int keyX = 0;
            int keyY = 0;
            // An axis gets a key only when at least one speed step remains, e.g. speed 4 and 10 px
            // left gives a key, 3 px left gives none.
            if (absX != 0 && app.ply_next_pos_x >= 0)
            {
                if (moveX <= -speed)
                {
                    keyX |= 128;
                    stepX = -1;
                }
                else if (moveX >= speed)
                {
                    stepX = 1;
                    keyX |= 64;
                }
            }
            if (absY != 0 && app.ply_next_pos_y >= 0)
            {
                if (moveY <= -speed)
                {
                    stepY = -1;
                    keyY |= 1;
                }
                else if (moveY >= speed)
                {
                    stepY = 1;
                    keyY |= 8;
                }
            }
            // Only on an exact 30 px grid point is the next cell checked; a 0 from
            // GSYS.easy_map_chk drops that axis.
            if (keyX != 0 && app.gchr_x[app.plyIdx] % 30 == 0 && app.gchr_y[app.plyIdx] % 30 == 0 && GSYS.easy_map_chk(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], stepX, 0) == 0)
            {
                keyX = 0;
            }
            if (keyY != 0 && app.gchr_x[app.plyIdx] % 30 == 0 && app.gchr_y[app.plyIdx] % 30 == 0 && GSYS.easy_map_chk(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0, stepY) == 0)
            {
                keyY = 0;
            }
            // With neither axis usable the target is cleared; both keys are 0, so 0 is returned
            // below.
            if (keyX == 0 && keyY == 0)
            {
                this.ply_next_pos_init(app);
            }
            // The preferred axis wins when both can move, and the other axis is used when the
            // preferred one is blocked.
            if (app.ply_next_key_dir == 0 && keyX != 0)
            {
                return keyX;
            }
            if (app.ply_next_key_dir == 1 && keyY != 0)
            {
                return keyY;
            }
            if (keyX != 0)
            {
                return keyX;
            }
            if (keyY != 0)
            {
                return keyY;
            }
        }
        return key;
    }
}
