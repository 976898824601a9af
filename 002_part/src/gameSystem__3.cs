using UnityEngine;

/* Partial class — contains char_disp methods. */
public partial class gameSystem {

    /// <summary>
    /// Draws characters back to front. Types 2, 11, 12 and 14, and any character whose collision
    /// width is not 60 to 119, are drawn at once in loop order. Other characters and active enemies
    /// are queued, sorted by y, then drawn.
    /// </summary>
    private void char_disp(GameLib app) {
        int i, j, n, k, w;
        short[] disp_w = new short[200];

        // Enemy entries are stored as 20000 plus the enemy slot, so slot 5 becomes 20005. The sort
        // uses this to tell them apart from character indices.
        n = 0;
        for (i = 0; i < 30; i++) {
            if (app.emy_group_no[i] == -1) continue;
            if (app.emy_active[i] == 0) continue;
            disp_w[n++] = (short)(20000 + i);
        }

        // Reset each frame so that only a character found in this pass stays marked.
        gchr_rinsetu_idx = -1;

        for (i = app.eveChrCnt - 1; i >= 0; i--) {
            if (gchr_chk_life(app, i) == false) continue;
            if (chk_scr_area(app, i, (int)app.gchr_x[i], (int)app.gchr_y[i], 0) == false) continue;
            if (app.gchr_image_num[i] == 0) continue;
            if (app.gchr_char_type[i] == 15) continue;
            // When scr_flg[37] is 2 the player is skipped here, and char_disp_sub draws it
            // instead.
            if (i == app.plyIdx && app.scr_flg[37] == 2) continue;
            switch (app.gchr_spc_type[n]) {
            case 1:
                if (rinsetu_chk(app, n, 60) != 0) {
                    gchr_rinsetu_idx = n;
                }
                break;
            case 2:
                if (rinsetu_chk(app, n, 60) != 0) {
                    gchr_rinsetu_idx = n;
                }
                break;
            default:
                break;
            }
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

        // Bubble sort by ascending y, so entries lower on screen are drawn later and appear on
        // top.
        for (i = 0; i < n - 1; i++) {
            for (j = n - 1; j > i; j--) {
                var kosuu = disp_w[j];
                if (kosuu >= 20000) {
                    // Enemy y is in map cells; multiplying by 60 puts it on the pixel scale of
                    // gchr_y, so 2.5 becomes 150.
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

    /// <summary>
    /// Draws the characters char_disp skips: those with image number 0, and the player when
    /// scr_flg[37] is 2.
    /// </summary>
    private void char_disp_sub(GameLib app) {
        int i;
        for (i = app.eveChrCnt - 1; i >= 0; i--) {
            if (app.gchr_image_num[i] != 0 && (i != app.plyIdx || app.scr_flg[37] != 2)) {
                continue;
            }
            if (gchr_chk_life(app, i) == false) continue;
            if (chk_scr_area(app, i, (int)app.gchr_x[i], (int)app.gchr_y[i], 0) == false) continue;
            gchr_disp(app, i);
        }
    }

    /// <summary>
    /// Draws only type 15 characters, which char_disp leaves out.
    /// </summary>
    private void char_disp_sub2(GameLib app) {
        int i;
        for (i = app.eveChrCnt - 1; i >= 0; i--) {
            if (app.gchr_char_type[i] != 15) continue;
            if (gchr_chk_life(app, i) == false) continue;
            if (chk_scr_area(app, i, (int)app.gchr_x[i], (int)app.gchr_y[i], 0) == false) continue;
            gchr_disp(app, i);
        }
    }
}
