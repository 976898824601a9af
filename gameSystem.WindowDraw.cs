public partial class gameSystem {
    // window background pattern by colour 0-13 (col_num up to 11, plus the blink offset up to 2)
    private int[] win_col_ptn_tbl = new int[]{ 356, 356, 356, 356, 356, 356, 356, 356, 356, 356, 356, 356, 356, 356 };

    /// <summary>
    /// Draws one window at x, y of size wh by ht. The mode bits are tested in a fixed order, from
    /// 0x81 down to 0x40000, and only the first family that matches is drawn, so 0x81 beats 0x200
    /// when both are set. If no family bit is set, nothing is drawn. Bits 0x100000, 0x4000, 0x8000,
    /// 0x2000 and 0x10000 only adjust alpha, colour or pattern choice. Most families lay out
    /// 20-pixel corners and stretch edge pieces over wh - 40 and ht - 40.
    /// </summary>
    private void window_draw(GameLib app, int x, int y, int wh, int ht, int mode, int col_num, int rgb_alpha) {
        int alpha_per = 100;
        int back_ptn = 0;
        int[] back_ptn_tbl = new int[] { 357, 358, 359 };
        
        // Bit 0x100 of col_num is a flag, not part of the colour index. It is stripped before
        // col_num is used as an index, and it halves rgb_alpha, so 80 becomes 40.
        if ((col_num & 0x100) != 0) {
            col_num &= ~0x100;
            rgb_alpha = rgb_alpha * 50 / 100;
        }
        
        // Blink takes precedence over colour cycling. alpha_per switches between 50 and 100, changing
        // every two sysTim ticks.
        if ((mode & 0x100000) != 0) {
            // With sysTim 0 or 1 this gives 50, with 2 or 3 it gives 100, and then it repeats.
            alpha_per = 50 + ((app.sysTim / 2) & 1) * 50;
        } else if ((mode & 0x4000) != 0) {
            // The cycled col_num is later used as an index into back_ptn_tbl and win_col_ptn_tbl,
            // so the sum has to stay inside those tables.
            col_num += win_col_ofs_get(2, app.sysTim);
        }
        
        // Dims to 30 on its own. With 0x4000 it halves alpha_per instead, so 0x4000 with blink gives 25
        // or 50 and 0x4000 alone gives 50.
        if ((mode & 0x8000) != 0) {
            alpha_per = ((mode & 0x4000) == 0) ? 30 : (alpha_per / 2);
        }
        
        // Only the 0x10 and 0x40000 families read alpha_per; every other family draws with
        // rgb_alpha as it stands after the col_num flag. Here the edges are drawn first, then the
        // centre piece 379, then the four corners, so the corners sit over the ends of the edges.
        // With wh 200, the top and bottom edges are stretched to 160 pixels divided by pattern
        // 213's width.
        if ((mode & 0x81) != 0) {
            float zoom_x = (((float)(wh - 40)) / get_ptn_width(app, 213));
            float zoom_y = (((float)(ht - 40)) / get_ptn_height(app, 215));
            draw_ptn_sub2f(app, 213, x + 20, y, zoom_x, 1f, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2f(app, 218, x + 20, (y + ht) - 20, zoom_x, 1f, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2f(app, 215, x, y + 20, 1f, zoom_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2f(app, 216, (x + wh) - 20, y + 20, 1f, zoom_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2f(app, 379, x + 20, y + 20, zoom_x, zoom_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 212, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 214, (x + wh) - 20, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 219, (x + wh) - 20, (y + ht) - 20, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 217, x, (y + ht) - 20, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
        } else if ((mode & 0x200) != 0) {
            // This fill runs ht - 20 high, down to the bottom edge, unlike the ht - 40 of other
            // families. Each channel is scaled by rgb_alpha percent, and the ORed constant sets
            // the alpha byte to 0xFF. With rgb_alpha 50 the channels come out as 44, 36 and 31.
            fillRectRGB(x + 20, y + 20, wh - 40, ht - 20, ((89 * rgb_alpha) / 100 << 0x10) | (((0x49 * rgb_alpha) / 100) << 8) | ((0x3f * rgb_alpha) / 100) | -16777216, 0, 1);
            float zoom_x = (((float)(wh - 40)) / get_ptn_width(app, 213));
            draw_ptn_sub2f(app, 213, x + 20, y, zoom_x, 1f, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 212, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 214, (x + wh) - 20, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            // The side edges span ht - 46, so they are skipped when that is zero or less rather
            // than drawn with a zero or negative stretch.
            if ((ht - 0x2e) > 0) {
                float zoom_y = (((float)(ht - 0x2e)) / get_ptn_height(app, 215));
                draw_ptn_sub2f(app, 215, x, y + 20, 1f, zoom_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2f(app, 216, (x + wh) - 20, y + 20, 1f, zoom_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            }
            // The bottom corner pieces here are placed 26 pixels up and nudged 4 pixels outwards,
            // so their size differs from the 20-pixel top corners.
            draw_ptn_sub2(app, 220, x - 4, (y + ht) - 26, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 0xdd, (x + wh) - 25 + 4, (y + ht) - 26, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
        } else if ((mode & 0x400) != 0) {
            // The fill and side edges need a positive inner height. The bottom corners and top and
            // bottom edges are drawn even when ht is 40 or less.
            if ((ht - 40) > 0) {
                fillRectRGB(x + 20, y + 20, wh - 40, ht - 40, ((89 * rgb_alpha) / 100 << 0x10) | (((0x49 * rgb_alpha) / 100) << 8) | ((0x3f * rgb_alpha) / 100) | -16777216, 0, 1);
                float zoom_y = (((float)(ht - 40)) / get_ptn_height(app, 215));
                draw_ptn_sub2f(app, 215, x, y + 20, 1f, zoom_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2f(app, 216, (x + wh) - 20, y + 20, 1f, zoom_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            }
            draw_ptn_sub2(app, 222, x, (y + ht) - 20, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 0xe0, (x + wh) - 20, (y + ht) - 20, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            float zoom_x = (((float)(wh - 40)) / get_ptn_width(app, 213));
            draw_ptn_sub2f(app, 213, x + 20, y, zoom_x, 1f, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            // The bottom edge drawn is 0xdf, but its stretch is measured on pattern 226's width.
            zoom_x = (((float)(wh - 40)) / get_ptn_width(app, 226));
            draw_ptn_sub2f(app, 0xdf, x + 20, (y + ht) - 20, zoom_x, 1f, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 212, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 214, (x + wh) - 20, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
        } else if ((mode & 0x800) != 0) {
            // The top row uses pieces 0xe1, 0xe2 and 0xe3, while the bottom row reuses 217, 218
            // and 219 from the 0x81 frame. The stretch of 0xe2 is measured on 226's width.
            draw_ptn_sub2(app, 0xe1, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 0xe3, (x + wh) - 20, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            float zoom_x = (((float)(wh - 40)) / get_ptn_width(app, 226));
            draw_ptn_sub2f(app, 0xe2, x + 20, y, zoom_x, 1f, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            zoom_x = (((float)(wh - 40)) / get_ptn_width(app, 218));
            draw_ptn_sub2f(app, 218, x + 20, (y + ht) - 20, zoom_x, 1f, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            if ((ht - 40) > 0) {
                fillRectRGB(x + 20, y + 20, wh - 40, ht - 40, ((89 * rgb_alpha) / 100 << 0x10) | (((0x49 * rgb_alpha) / 100) << 8) | ((0x3f * rgb_alpha) / 100) | -16777216, 0, 1);
                float zoom_y = (((float)(ht - 40)) / get_ptn_height(app, 215));
                draw_ptn_sub2f(app, 215, x, y + 20, 1f, zoom_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2f(app, 216, (x + wh) - 20, y + 20, 1f, zoom_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            }
            draw_ptn_sub2(app, 217, x, (y + ht) - 20, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 219, (x + wh) - 20, (y + ht) - 20, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
        } else if ((mode & 0x1000) != 0) {
            // The fill comes first so the frame covers its border. Unlike the 0x400 and 0x800
            // families, this family has no guard on ht. Pattern 226's width sets the stretch of
            // both the top and the bottom edge.
            fillRectRGB(x + 20, y + 20, wh - 40, ht - 40, ((89 * rgb_alpha) / 100 << 0x10) | (((0x49 * rgb_alpha) / 100) << 8) | ((0x3f * rgb_alpha) / 100) | -16777216, 0, 1);
            float zoom_x = (((float)(wh - 40)) / get_ptn_width(app, 226));
            float zoom_y = (((float)(ht - 40)) / get_ptn_height(app, 215));
            draw_ptn_sub2f(app, 226, x + 20, y, zoom_x, 1f, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2f(app, 0xdf, x + 20, (y + ht) - 20, zoom_x, 1f, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2f(app, 215, x, y + 20, 1f, zoom_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2f(app, 216, (x + wh) - 20, y + 20, 1f, zoom_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 0xe1, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 0xe3, (x + wh) - 20, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 0xe0, (x + wh) - 20, (y + ht) - 20, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 0xde, x, (y + ht) - 20, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
        } else if ((mode & 0xc) != 0) {
            // col_num 11 leaves the inside unfilled, so only the frame is drawn. Mode 4 fills with
            // alpha byte 0xCC, which is partly transparent, and mode 8 fills with 0xFF.
            if (col_num != 11) {
                if ((mode & 4) != 0) {
                    fillRectRGB(x + 20, y + 20, wh - 40, ht - 40, ((89 * rgb_alpha) / 100 << 0x10) | (((0x49 * rgb_alpha) / 100) << 8) | ((0x3f * rgb_alpha) / 100) | -872415232, 0, 1);
                } else {
                    fillRectRGB(x + 20, y + 20, wh - 40, ht - 40, ((89 * rgb_alpha) / 100 << 0x10) | (((0x49 * rgb_alpha) / 100) << 8) | ((0x3f * rgb_alpha) / 100) | -16777216, 0, 1);
                }
            }
            // Mode 4 uses its own pattern set, 0xe4 to 0xeb. Mode 8 uses the same eight pieces as
            // the 0x81 frame but no centre piece.
            if ((mode & 4) != 0) {
                float zoom_x = (((float)(wh - 40)) / get_ptn_width(app, 0xe5));
                float zoom_y = (((float)(ht - 40)) / get_ptn_height(app, 0xe7));
                draw_ptn_sub2f(app, 0xe5, x + 20, y, zoom_x, 1f, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2f(app, 0xea, x + 20, (y + ht) - 20, zoom_x, 1f, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2f(app, 0xe7, x, y + 20, 1f, zoom_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2f(app, 0xe8, (x + wh) - 20, y + 20, 1f, zoom_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 0xe4, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 230, (x + wh) - 20, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 0xeb, (x + wh) - 20, (y + ht) - 20, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 0xe9, x, (y + ht) - 20, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            } else {
                float zoom_x = (((float)(wh - 40)) / get_ptn_width(app, 213));
                float zoom_y = (((float)(ht - 40)) / get_ptn_height(app, 215));
                draw_ptn_sub2f(app, 213, x + 20, y, zoom_x, 1f, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2f(app, 218, x + 20, (y + ht) - 20, zoom_x, 1f, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2f(app, 215, x, y + 20, 1f, zoom_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2f(app, 216, (x + wh) - 20, y + 20, 1f, zoom_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 212, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 214, (x + wh) - 20, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 219, (x + wh) - 20, (y + ht) - 20, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 217, x, (y + ht) - 20, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            }
        } else if ((mode & 0x10) != 0) {
            // ptn_alpha is passed as the pattern alpha, apart from rgb_alpha. Bit 0x2000 lowers it
            // to 80 for the background and all frame pieces.
            int ptn_alpha = 100;
            if ((mode & 0x2000) != 0) {
                ptn_alpha = 80;
            }
            // The frame pieces sit at fixed offsets from frame_ptn: 0 top-left, 1 top edge, 2
            // top-right, 3 left edge, 4 right edge, 5 bottom-left, 6 bottom edge and 7
            // bottom-right. Blinking and bit 0x10000 pick the same set, and blinking wins over
            // colour cycling.
            int frame_ptn = 0x10b;
            back_ptn = 0x164;
            if ((mode & 0x100000) != 0) {
                frame_ptn = 0x123;
                back_ptn = 0x167;
            } else if ((mode & 0x4000) != 0) {
                // Each colour has a block of eight patterns. col_num 1 gives 0x113 + 8 = 0x11b,
                // and back_ptn_tbl holds three entries, so this lookup needs col_num from 0 to 2.
                frame_ptn = 0x113 + (col_num * 8);
                back_ptn = back_ptn_tbl[col_num];
            } else if ((mode & 0x10000) != 0) {
                frame_ptn = 0x123;
                back_ptn = 0x167;
            }
            // alpha_per is folded in here, so blinking and dimming reach both the background and the
            // frame.
            rgb_alpha = (rgb_alpha * alpha_per) / 100;
            // The background is stretched over the inner area from both of its own dimensions.
            // col_num 11 skips it, as in the 0xc family.
            if (col_num != 11) {
                float back_zoom_x = (((float)(wh - 40)) / get_ptn_width(app, back_ptn));
                float back_zoom_y = (((float)(ht - 40)) / get_ptn_height(app, back_ptn));
                draw_ptn_sub2f(app, back_ptn, x + 20, y + 20, back_zoom_x, back_zoom_y, 0, ptn_alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
            }
            float zoom_x = (((float)(wh - 40)) / get_ptn_width(app, frame_ptn + 1));
            float zoom_y = (((float)(ht - 40)) / get_ptn_height(app, frame_ptn + 3));
            draw_ptn_sub2f(app, frame_ptn + 1, x + 20, y, zoom_x, 1f, 0, ptn_alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2f(app, frame_ptn + 6, x + 20, (y + ht) - 20, zoom_x, 1f, 0, ptn_alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2f(app, frame_ptn + 3, x, y + 20, 1f, zoom_y, 0, ptn_alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2f(app, frame_ptn + 4, (x + wh) - 20, y + 20, 1f, zoom_y, 0, ptn_alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, frame_ptn, x, y, 100, 100, 0, ptn_alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, frame_ptn + 2, (x + wh) - 20, y, 100, 100, 0, ptn_alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, frame_ptn + 7, (x + wh) - 20, (y + ht) - 20, 100, 100, 0, ptn_alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, frame_ptn + 5, x, (y + ht) - 20, 100, 100, 0, ptn_alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
        } else if ((mode & 0x20) != 0) {
            // This is a three-piece bar with no height stretch and with rgb_alpha ignored. The
            // left cap is 78 pixels wide and the right cap goes at x + wh - 78, so the middle
            // fills wh - 156. With wh 300 the middle is 144 pixels wide.
            int mid_wh = wh - 0x9c;
            if (mid_wh > 0) {
                draw_ptn_sub2(app, 0xf7, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2f(app, 0xf8, x + 0x4e, y, ((float)mid_wh) / get_ptn_width(app, 0xf8), 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 0xf9, (x + 0x4e) + mid_wh, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            } else {
                // When wh is 156 or less, the middle is dropped and the two caps sit side by side,
                // so the bar never shrinks below its fixed size.
                draw_ptn_sub2(app, 0xf7, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 0xf9, x + 0x4e, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            }
        } else if ((mode & 0x100) != 0) {
            // Fixed-point percent of a 4px edge piece. Adding 0xe666 rounds up only when the
            // fraction reaches about 0.9. For wh 100, 38/4 = 9.5 becomes 950%. Widths past about
            // 1370 overflow int in fix_zoom_x*100.
            int fix_zoom_x = ((wh - 0x3e) * 0xffff) / 4;
            // Same fixed-point percent as the width, over ht minus 62.
            int fix_zoom_y = ((ht - 0x3e) * 0xffff) / 4;
            int zoom_x = ((fix_zoom_x * 100) + 0xe666) / 0xffff;
            int zoom_y = ((fix_zoom_y * 100) + 0xe666) / 0xffff;
            // The edges are drawn only for a positive percent. wh 62 gives 0 and is skipped, and
            // wh 63 gives 25%.
            if (zoom_x > 0) {
                draw_ptn_sub2(app, 0x35, x + 0x1f, y, zoom_x, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 0x3a, x + 0x1f, (y + ht) - 0x23, zoom_x, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            }
            if (zoom_y > 0) {
                draw_ptn_sub2(app, 0x37, x, y + 0x1f, 100, zoom_y, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 0x38, (x + wh) - 0x23, y + 0x1f, 100, zoom_y, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            }
            // The corners are 35 pixels and drawn last, over the 31-pixel edge starts. This family
            // draws with full alpha and ignores rgb_alpha.
            draw_ptn_sub2(app, 0x34, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 0x36, (x + wh) - 0x23, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 0x3b, (x + wh) - 0x23, (y + ht) - 0x23, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 0x39, x, (y + ht) - 0x23, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        } else if ((mode & 0x40) != 0) {
            // The centre piece 380 is drawn first, inset 24 pixels. Its width is wh - 49 because
            // the right column starts at wh - 25, one pixel further in than the 24-pixel left
            // column.
            float zoom_x = (((float)(wh - 49)) / get_ptn_width(app, 380));
            float zoom_y = (((float)(ht - 48)) / get_ptn_height(app, 380));
            draw_ptn_sub2f(app, 380, x + 24, y + 24, zoom_x, zoom_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            zoom_x = (((float)(wh - 49)) / get_ptn_width(app, 0xed));
            zoom_y = (((float)(ht - 48)) / get_ptn_height(app, 0xef));
            draw_ptn_sub2f(app, 0xed, x + 24, y, zoom_x, 1f, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2f(app, 0xf2, x + 24, (y + ht) - 24, zoom_x, 1f, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2f(app, 0xef, x, y + 24, 1f, zoom_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2f(app, 240, (x + wh) - 25, y + 24, 1f, zoom_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 0xec, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 0xee, (x + wh) - 25, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 0xf3, (x + wh) - 25, (y + ht) - 24, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 0xf1, x, (y + ht) - 24, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
        } else if ((mode & 0x20000) != 0) {
            // Frame only: no fill or centre piece, and rgb_alpha is ignored.
            float zoom_x = (((float)(wh - 40)) / get_ptn_width(app, 0x15c));
            float zoom_y = (((float)(ht - 40)) / get_ptn_height(app, 350));
            draw_ptn_sub2f(app, 0x15c, x + 20, y, zoom_x, 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2f(app, 0x162, x + 20, (y + ht) - 20, zoom_x, 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2f(app, 350, x, y + 20, 1f, zoom_y, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2f(app, 0x160, (x + wh) - 20, y + 20, 1f, zoom_y, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 0x15b, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 0x15d, (x + wh) - 20, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 0x163, (x + wh) - 20, (y + ht) - 20, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 0x161, x, (y + ht) - 20, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        } else if ((mode & 0x40000) != 0) {
            // The background is stretched as if it were 8 pixels wide, but vertically by its real
            // height. With wh 200 the fixed value is 192 * 65535 / 8 = 1572840, and the percent is
            // (157284000 + 58982) / 65535 = 2400.
            int fix_zoom_x = ((wh - 8) * 0xffff) / 8;
            int fix_zoom_y = ((ht - 8) * 0xffff) / get_ptn_height(app, this.win_col_ptn_tbl[col_num]);
            int zoom_x = ((fix_zoom_x * 100) + 0xe666) / 0xffff;
            int zoom_y = ((fix_zoom_y * 100) + 0xe666) / 0xffff;
            // This is the only place that multiplies alpha_per into rgb_alpha in this family. The
            // frame pieces below use plain rgb_alpha and do not blink.
            draw_ptn_sub2(app, this.win_col_ptn_tbl[col_num], x + 4, y + 4, zoom_x, zoom_y, 0, 100, (alpha_per * rgb_alpha) / 100, 0, 0, 0, 0, 0, 0);
            // The edges are treated as 16-pixel pieces. The bottom edge spans wh - 32 between the
            // 16-pixel bottom corners. The side edges run from y down ht - 16, and there is no top
            // edge or top corner.
            fix_zoom_x = ((wh - 0x20) * 0xffff) / 0x10;
            fix_zoom_y = ((ht - 0x10) * 0xffff) / 0x10;
            zoom_x = ((fix_zoom_x * 100) + 0xe666) / 0xffff;
            zoom_y = ((fix_zoom_y * 100) + 0xe666) / 0xffff;
            draw_ptn_sub2(app, 50, x + 0x10, (y + ht) - 0x10, zoom_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 0x2f, x, y, 100, zoom_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 0x30, (x + wh) - 0x10, y, 100, zoom_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 0x33, (x + wh) - 0x10, (y + ht) - 0x10, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 0x31, x, (y + ht) - 0x10, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
        }
    }

    /// <summary>
    /// Draws the same three-piece bar as mode 0x20 at a fixed layout, ignoring wh and ht. The
    /// middle of 172 pixels ends at x + 250, where the right cap starts. It returns the constant 52
    /// whatever the arguments.
    /// </summary>
    private int name_window_draw(GameLib app, int x, int y, int wh, int ht) {
        draw_ptn_sub2(app, 0xf7, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        draw_ptn_sub2f(app, 0xf8, x + 0x4e, y, ((float)0xac) / get_ptn_width(app, 0xf8), 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        draw_ptn_sub2(app, 0xf9, (x + 0x196) - 0x9c, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        return 0x34;
    }

    private void msg_window_draw(GameLib app, int x, int y, int mode) {
        // mode is not read, and the single pattern is drawn 32 pixels left of x.
        draw_ptn_sub2(app, 0x17d, x - 0x20, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
    }

    private void msg_window_draw2(GameLib app, int x, int y, int mode, int heigth) {
        // The gradient spans screen_width starting at x, not screen_width - x, so a positive x
        // runs past the right side of the screen.
        fillRectGradationRGB(x, y, this.screen_width, heigth, 0x38495a, 0x1e2533, 70, 70, 0);
        // The top and bottom lines are stretched by screen_width / 948 in percent. screen_width
        // 948 gives (6553500 + 58982) / 65535 = 100, the natural size.
        int fix_zoom_x = (this.screen_width * 0xffff) / 0x3b4;
        int zoom_x = ((fix_zoom_x * 100) + 0xe666) / 0xffff;
        draw_ptn_sub(app, 0, x, y, zoom_x, 100, 0);
        // The second line sits 4 pixels above the bottom of the gradient. mode is not read.
        draw_ptn_sub(app, 0, x, (y + heigth) - 4, zoom_x, 100, 0);
    }

    /// <summary>
    /// Plate behind a label or a value, in the message bar's gradient. It is KEY_DIR_12 high, so
    /// text of font_size sits centred (KEY_DIR_12 - font_size) / 2 below y. Mode 1 is the only
    /// plate.
    /// </summary>
    private void sub_window_draw(GameLib app, int x, int y, int wh, int mode) {
        // Only wh sets the size; the height is fixed and mode is not read.
        fillRectGradationRGB(x, y, wh, KEY_DIR_12, 0x38495a, 0x1e2533, 70, 70, 0);
    }

    /// <summary>
    /// Backdrop of the field menus: frame pieces 592, 593 (stretched to 770) and 594 from y 70,
    /// the pieces the battle item and skill lists draw squashed under their lower layout.
    /// </summary>
    private void draw_menu_back(GameLib app) {
        draw_ptn_sub2(app, 592, KEY_DIR_4, 70, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        // The middle piece starts at 96 and is stretched to 770 pixels, so it ends exactly at 866,
        // where the right piece is drawn.
        draw_ptn_sub2f(app, 593, 96, 70, 770f / get_ptn_width(app, 593), 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        draw_ptn_sub2(app, 594, 866, 70, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
    }

    private void sel_window_draw(GameLib app, int x, int y, string[] str_tbl, string[] btn_str_tbl, int sel_max, int sel, int key_start, int key_add, int str_ofs = 0) {
        // Forwards to sel_window_draw_sub with null and two zeros in its extra parameters, and
        // passes str_ofs through unchanged.
        sel_window_draw_sub(app, x, y, str_tbl, btn_str_tbl, null, sel_max, sel, key_start, key_add, 0, 0, str_ofs);
    }
}
