/*
 * Draws the map's characters and field enemies in layers. char_disp draws most live, on-screen
 * characters at once in descending index order. It queues active enemies (as 20000 plus their
 * slot) and characters 60 to 119 px wide, sorts that queue by y and draws it last, so those
 * sprites overlap by depth. char_disp_sub and char_disp_sub2 draw the characters char_disp leaves
 * out. Every sprite goes through gchr_disp, chr_pat_get and gchr_draw_chr.
 */
using UnityEngine;

/* Partial class — contains char_disp methods. */
public partial class gameSystem {

    private void char_disp(GameLib app) {
        int i, j, n, k, w;
        short[] disp_w = new short[200];

        n = 0;
        for (i = 0; i < 30; i++) {
            if (app.emy_group_no[i] == -1) continue;
            if (app.emy_active[i] == 0) continue;
            disp_w[n++] = (short)(20000 + i);
        }

        // The scan runs from the highest index down, so this ends as the lowest index of spc_type
        // 1 or 2 that passes rinsetu_chk with 60, or -1 if there is none.
        gchr_rinsetu_idx = -1;

        for (i = app.eveChrCnt - 1; i >= 0; i--) {
            if (gchr_chk_life(app, i) == false) continue;
            if (chk_scr_area(app, i, (int)app.gchr_x[i], (int)app.gchr_y[i], 0) == false) continue;
            if (app.gchr_image_num[i] == 0) continue;
            if (app.gchr_char_type[i] == 15) continue;
            // Characters with no image, of type 15, or the player while scr_flg[37] is 2 are left
            // to char_disp_sub and char_disp_sub2.
            if (i == app.plyIdx && app.scr_flg[37] == 2) continue;
            switch (app.gchr_spc_type[i]) {
            case 1:
                if (rinsetu_chk(app, i, 60) != 0) {
                    gchr_rinsetu_idx = i;
                }
                break;
            case 2:
                if (rinsetu_chk(app, i, 60) != 0) {
                    gchr_rinsetu_idx = i;
                }
                break;
            default:
                break;
            }
            // Widths 60 to 119 give 1 after integer division; such characters of types other than
            // 2, 11, 12 and 14 are queued and drawn after all the others.
            if (app.gchr_atr_size_x[i] / 60 == 1
            && app.gchr_char_type[i] != 2
            && app.gchr_char_type[i] != 12
            && app.gchr_char_type[i] != 11
            && app.gchr_char_type[i] != 14) {
                disp_w[n++] = (short)i;
                continue;
            }
            gchr_disp(app, i);
        }

        // Bubble sort, ascending y: each pass carries the smallest remaining y down to slot i, so
        // lower sprites draw later and cover higher ones. Enemy y is in 60 px cells and is scaled
        // to pixels, e.g. enemy row 3 gives 180, which sorts before a character at y 200.
        for (i = 0; i < n - 1; i++) {
            for (j = n - 1; j > i; j--) {
                var kosuu = disp_w[j];
                if (kosuu >= 20000) {
                    k = (int)(app.emy_pos_y[kosuu - 20000] * 60);
                } else {
                    k = (int)app.gchr_y[kosuu];
                }
                var kosuu2 = disp_w[j - 1];
                if (kosuu2 >= 20000) {
                    w = (int)(app.emy_pos_y[kosuu2 - 20000] * 60);
                } else {
                    w = (int)app.gchr_y[kosuu2];
                }
                if (k < w) {
                    int swp_w;
                    swp_w = disp_w[j];
                    disp_w[j] = disp_w[j - 1];
                    disp_w[j - 1] = (short)swp_w;
                } else if (disp_w[j - 1] < 9999 && app.gchr_image_num[disp_w[j - 1]] == 0) {
                    int swp_w;
                    swp_w = disp_w[j];
                    disp_w[j] = disp_w[j - 1];
                    disp_w[j - 1] = (short)swp_w;
                }
            }
        }

        for (i = 0; i < n; i++) {
            gchr_disp(app, (int)disp_w[i]);
        }
    }

    private void char_disp_sub(GameLib app) {
        int i;
        for (i = app.eveChrCnt - 1; i >= 0; i--) {
            // Only characters with image number 0, and the player while scr_flg[37] is 2, get past
            // this test.
            if (app.gchr_image_num[i] != 0 && (i != app.plyIdx || app.scr_flg[37] != 2)) {
                continue;
            }
            if (gchr_chk_life(app, i) == false) continue;
            if (chk_scr_area(app, i, (int)app.gchr_x[i], (int)app.gchr_y[i], 0) == false) continue;
            gchr_disp(app, i);
        }
    }

    private void char_disp_sub2(GameLib app) {
        int i;
        for (i = app.eveChrCnt - 1; i >= 0; i--) {
            if (app.gchr_char_type[i] != 15) continue;
            if (gchr_chk_life(app, i) == false) continue;
            if (chk_scr_area(app, i, (int)app.gchr_x[i], (int)app.gchr_y[i], 0) == false) continue;
            gchr_disp(app, i);
        }
    }

    /// <summary>
    /// Draws character num on the map, facing its way in its walking frame; entries from 20000 are
    /// the field enemies char_disp sorts in with the characters.
    /// </summary>
    private void gchr_disp(GameLib app, int num) {
        if (num >= 20000) {
            int e = num - 20000;
            // Enemy cells are scaled to pixels, and enemies always take the opaque path in frame
            // 0.
            gchr_draw_chr(app, chr_ptn_idx_tbl[app.emy_chr_img[e]][1], app.emy_pos_x[e] * 60 - app.scr_x, app.emy_pos_y[e] * 60 - app.scr_y,
                (short)chr_pat_get(app, app.emy_chr_img[e], app.emy_pos_muki[e], 0), 100, 100, 1, 0);
            return;
        }
        // ptn_cnt >> 3 changes every 8 counts and chr_pat_get keeps only its low bit: counts 0-7
        // give frame 0, 8-15 give 1, and 16-23 give 0 again.
        gchr_draw_chr(app, chr_ptn_idx_tbl[app.gchr_image_num[num]][1], app.gchr_x[num] - app.scr_x, app.gchr_y[num] - app.scr_y,
            (short)chr_pat_get(app, app.gchr_image_num[num], app.gchr_muki[num], app.gchr_ptn_cnt[num] >> 3), app.gchr_alpha[num], 100, 1, 0);
    }

    /// <summary>
    /// Draws pattern pat of character sheet idx; opaque sprites take the plain path, as in
    /// top_draw_chr_disp.
    /// </summary>
    private void gchr_draw_chr(GameLib app, short idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int kage_ofy) {
        if (alpha == 100 && rgb_alpha == 100) {
            draw_chr(app, idx, x, y, pat, kage, kage_ofy);
        } else {
            draw_chr_alpha(app, idx, x, y, pat, alpha, rgb_alpha, kage, kage_ofy);
        }
    }

    /// <summary>
    /// The pattern of character image img facing muki (0 to 3) in walking frame 0 or 1: its patterns
    /// start at image_ptn[img] (bit 15 is a flag) and run two per facing.
    /// </summary>
    private int chr_pat_get(GameLib app, short img, int muki, int frame) {
        // E.g. image_ptn 0x8000 + 40, muki 2, frame 1 gives 40 + 4 + 1 = 45. Masking keeps
        // out-of-range muki and frame within this image's eight patterns.
        return (app.image_ptn[img] & 0x7fff) + (muki & 3) * 2 + (frame & 1);
    }

    /// <summary>
    /// Draws the balloon pattern gchr_fuk over each character showing one (see fukidasi_ctrl).
    /// </summary>
    private void fukidasi_draw(GameLib app) {
        for (int i = 0; i < app.eveChrCnt; i++) {
            if (app.gchr_fuk_mode[i] == 0 || gchr_chk_life(app, i) == false) continue;
            // Placed 30 px right of and 60 px above the character's screen position.
            draw_ptn(app, app.gchr_fuk[i], app.gchr_x[i] - app.scr_x + 30, app.gchr_y[i] - app.scr_y - 60);
        }
    }
}
