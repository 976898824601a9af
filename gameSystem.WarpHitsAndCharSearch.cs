/*
 * Gives a grid-based field, 60 units per cell, its moving-floor carrying, weight plates,
 * pair-matching, warp hit tests and character lookups. Moving floors push any character whose
 * reference point lies on them and flip direction at their target cell. Warp checks test a
 * character or a point against each active warp rectangle; on a hit, all but mode 4 copy the
 * warp's destination into the warp character slot and into makParDat/makParCnt. Character search
 * runs the warp check first and only then scans the event characters. Every method reads and
 * writes the shared arrays of the GameLib passed in.
 */
using UnityEngine;

public partial class gameSystem {
    // weight of a character on the plates by the last digit of its weight
    private sbyte[] sikake_wit = new sbyte[]{ 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
    // rest y of the two plates; with the KEY_DIR_4 weight on them both stand at the midpoint 360
    private short[] sikake_pos = new short[]{ 342, 378 };
    // move type by think value 0-15
    private sbyte[][] mst_think_tbl = new sbyte[][]{
        new sbyte[]{ 0 }, new sbyte[]{ 0 }, new sbyte[]{ 0 }, new sbyte[]{ 0 }, new sbyte[]{ 0 }, new sbyte[]{ 0 }, new sbyte[]{ 0 }, new sbyte[]{ 0 },
        new sbyte[]{ 0 }, new sbyte[]{ 0 }, new sbyte[]{ 0 }, new sbyte[]{ 0 }, new sbyte[]{ 0 }, new sbyte[]{ 0 }, new sbyte[]{ 0 }, new sbyte[]{ 0 },
    };
    /// <summary>
    /// Scans event characters from the highest index down and tests each one's reference point
    /// against the floor's box from its x,y to x+59,y+59. With mode nonzero it only reports a hit
    /// by returning 1 and moves nothing. With mode 0 it moves each character found along the
    /// floor's direction and speed and returns 0 after the whole scan.
    /// </summary>
    private int mov_flor_hit_chk (gameSystem.GameLib app, int num, int x, int y, int mode) {
        int a, b, c, d, e, f;
        sbyte g = app.gchr_move_muki [num];
        b = app.gchr_x [num] + 59;
        c = app.gchr_y [num] + 59;
        for (a = app.eveChrCnt - 1; a >= 0; a--) {
            // Skips the floor itself, the acting character and move type 5. It also skips the sub
            // character while bit 2 of scr_hensu[3700] is clear, and character 0 while effect 1 is
            // counting. && binds tighter than ||, so the last two tests are separate alternatives.
            if (a == num || a == app.ply_act_num || app.gchr_move_type [a] == 5 || (a == app.ply_sub_num && (app.scr_hensu [3700] & 2) == 0 || a == 0 && app.ply_efe_num == 1 && app.ply_efe_cnt > 0)) {
                continue;
            }
            if (gchr_chk_life (app, a) && (app.gchr_flg [a] & KEY_DIR_18) == 0) {
                d = app.gchr_x [a] + KEY_DIR_16;
                // The reference point sits KEY_DIR_16 right of the character's x and 60 -
                // 60/cel_move_cnt below its y. With cel_move_cnt 4 that is y + 45. Integer
                // division needs cel_move_cnt nonzero.
                e = app.gchr_y [a] + (60 - 60 / cel_move_cnt);
                if (d >= app.gchr_x [num] && d <= b && e >= app.gchr_y [num] && e <= c) {
                    if (mode != 0) {
                        return 1;
                    }
                    app.now_mov_flg = 4;
                    // Bit 128 is set only for the length of the gctrl_gchr_move call and is
                    // cleared again just after it (-129 is ~128).
                    app.gchr_flg [a] |= 128;
                    if (app.plyIdx == a) {
                        app.flo_ply_sub_flg = 2;
                    }
                    gctrl_gchr_move (app, a, g, app.gchr_spd [num], 4, app.gchr_spd [num], 1);
                    app.gchr_flg [a] &= -129;
                    // When character 0 is carried and status flag 0 is on, the acting character is
                    // put above it. Example: character 0 at y 300 and acting size_y 60 give f =
                    // 300 - 59 + 8 = 249.
                    if (a == 0 && ply_status_chk (app, 0)) {
                        f = app.gchr_y [a] - (app.gchr_atr_size_y [app.ply_act_num] - 1) + 8;
                        app.gchr_x [app.ply_act_num] = app.gchr_object_x [app.ply_act_num] = app.gchr_x [a];
                        app.gchr_y [app.ply_act_num] = app.gchr_object_y [app.ply_act_num] = (short)f;
                        if (app.ply_act_num < 2) {
                            // Slots 0 and 1 also keep a 16.16 fixed-point position, so it is
                            // rebuilt from the new whole position to keep the two in step.
                            app.ply_fmov_x [app.ply_act_num] = app.gchr_x [app.ply_act_num] * 65536;
                            app.ply_fmov_y [app.ply_act_num] = app.gchr_y [app.ply_act_num] * 65536;
                        }
                    }
                    if (a == app.ply_sub_num) {
                        app.ply_sub_mov_flg = 1;
                    }
                }
            }
        }
        return 0;
    }
    /// <summary>
    /// Turns a moving floor around once it reaches or passes its target. The target is kept in
    /// gchr_bef_x for a horizontal floor (table column 2 zero) and in gchr_bef_y for a vertical
    /// one. Direction 2 runs toward smaller x and 0 toward larger x.
    /// </summary>
    private void mov_flor_think (gameSystem.GameLib app, int num, int x, int y) {
        int a;
        int b = app.gchr_think_val [num];
        sbyte c = app.gchr_move_muki [num];
        if (flo_thk_tbl [b][2] == 0) {
            a = app.gchr_bef_x [num];
            if (c == 2 && x <= a || c == 0 && x >= a) {
                // The floor snaps exactly onto the target, so any overshoot from its speed is
                // dropped.
                app.gchr_x [num] = app.gchr_object_x [num] = (short)a;
                a /= 60;
                // The next target toggles between the two table cells. Example: columns 3 and 4
                // hold 5 and 9 and the target was 300. Cell 5 equals column 3, so the new target
                // is cell 9, which is 540.
                a = a != flo_thk_tbl [b][3] ? flo_thk_tbl [b][3] : flo_thk_tbl [b][4];
                app.gchr_think_cnt [num] = (sbyte)flo_thk_tbl [b][5];
                app.gchr_bef_x [num] = (short)(a * 60);
                // (muki + 2) & 3 reverses the direction: 0 and 2 swap, 1 and 3 swap.
                app.gchr_move_muki [num] = (sbyte)(app.gchr_move_muki [num] + 2 & 3);
            }
        } else {
            a = app.gchr_bef_y [num];
            // Direction 1 runs toward smaller y and 3 toward larger y, the same as the horizontal
            // case.
            if (c == 1 && y <= a || c == 3 && y >= a) {
                app.gchr_y [num] = app.gchr_object_y [num] = (short)a;
                a /= 60;
                a = a != flo_thk_tbl [b][3] ? flo_thk_tbl [b][3] : flo_thk_tbl [b][4];
                app.gchr_think_cnt [num] = (sbyte)flo_thk_tbl [b][5];
                app.gchr_bef_y [num] = (short)(a * 60);
                app.gchr_move_muki [num] = (sbyte)(app.gchr_move_muki [num] + 2 & 3);
            }
        }
    }
    /// <summary>
    /// Mode 0 compares the distance between the two characters' centres, from sub_dis_get, with
    /// KEY_DIR_2. Any other mode tests inclusive box overlap, and only against a living idx whose
    /// KEY_DIR_18 flag is clear. It returns 1 on success and 0 otherwise.
    /// </summary>
    private int chr_succes_chk (gameSystem.GameLib app, int num, int idx, int mod) {
        int a, b, c, d, e;
        if (mod == 0) {
            // A size of zero or less counts as 60. Otherwise size - 1 is used, so a 60-wide
            // character has its centre at x + 29, while a zero size gives x + 30.
            int f = app.gchr_atr_size_x [num] <= 0 ? 60 : app.gchr_atr_size_x [num] - 1;
            int g = app.gchr_atr_size_y [num] <= 0 ? 60 : app.gchr_atr_size_y [num] - 1;
            b = app.gchr_x [num] + f / 2;
            c = app.gchr_y [num] + g / 2;
            f = app.gchr_atr_size_x [idx] <= 0 ? 60 : app.gchr_atr_size_x [idx] - 1;
            g = app.gchr_atr_size_y [idx] <= 0 ? 60 : app.gchr_atr_size_y [idx] - 1;
            d = app.gchr_x [idx] + f / 2;
            e = app.gchr_y [idx] + g / 2;
            a = sub_dis_get (app, b, c, d, e);
            if (a <= KEY_DIR_2) {
                return 1;
            }
        } else {
            b = app.gchr_x [num] + (app.gchr_atr_size_x [num] - 1);
            c = app.gchr_y [num] + (app.gchr_atr_size_y [num] - 1);
            if (gchr_chk_life (app, idx) && (app.gchr_flg [idx] & KEY_DIR_18) == 0) {
                d = app.gchr_x [idx] + (app.gchr_atr_size_x [idx] - 1);
                e = app.gchr_y [idx] + (app.gchr_atr_size_y [idx] - 1);
                if (app.gchr_x [num] <= d && b >= app.gchr_x [idx] && app.gchr_y [num] <= e && c >= app.gchr_y [idx]) {
                    return 1;
                }
            }
        }
        return 0;
    }
    /// <summary>
    /// Sums the plate weight of the characters standing in the square 432..576 by 288..432. Then it
    /// steps each plate one unit toward its rest y, moved by that sum, on each call. The puzzle is
    /// solved when the last plate sits at the midpoint and the KEY_DIR_4 weight has held for two
    /// calls in a row.
    /// </summary>
    private void eve_sikake_ctrl (gameSystem.GameLib app) {
        int a, b;
        int c = 0;
        int d = 0;
        a = app.eveChrCnt - 1;
        for (; a >= 0; a--) {
            // Characters of type 0, the acting character and those whose weight's last digit is
            // zero or negative are skipped. This keeps the sikake_wit index within 1..9.
            if (app.gchr_char_type [a] == 0 || app.gchr_weight [a] % 10 <= 0 || a == app.ply_act_num) {
                continue;
            }
            int e, f, g, h;
            g = h = 0;
            e = app.gchr_x [a] + (app.gchr_atr_size_x [a] - 1);
            f = app.gchr_y [a] + (app.gchr_atr_size_y [a] - 1);
            // g is how far the character reaches into the square horizontally. Either its right
            // edge is inside, giving edge - 432, or its left edge is inside, giving 576 - x.
            // Example: x 400 with size 60 gives a right edge of 459 and g = 27. h is the same in
            // y.
            if (e > 432 && e < 576) {
                g = e - 432;
            } else if (app.gchr_x [a] > 432 && app.gchr_x [a] < 576) {
                g = 576 - app.gchr_x [a];
            }
            if (f > 288 && f < 432) {
                h = f - 288;
            } else if (app.gchr_y [a] > 288 && app.gchr_y [a] < 432) {
                h = 432 - app.gchr_y [a];
            }
            // Only a character that overlaps by at least KEY_DIR_18 on both axes adds its weight.
            if (g >= KEY_DIR_18 && h >= KEY_DIR_18) {
                d += sikake_wit [app.gchr_weight [a] % 10];
            }
        }
        a = 0;
        for (; a < app.sikake_idx_max; a++) {
            c = app.sikake_num [a];
            if (d > 0) {
                b = d;
                // Plate 0 moves down by the weight and plate 1 moves up by the same amount, so the
                // plates stay mirrored about their midpoint.
                if (a == 1) {
                    b *= -1;
                }
                app.sikake_chk_y [a] = (short)(sikake_pos [a] + b);
            } else {
                app.sikake_chk_y [a] = sikake_pos [a];
            }
            // object_y takes one unit step toward the target, and gchr_y takes the value object_y
            // had just before that step, so gchr_y trails it. Only gchr_y is compared with the
            // target.
            if (app.gchr_y [c] != app.sikake_chk_y [a]) {
                short i;
                if (app.gchr_y [c] < app.sikake_chk_y [a]) {
                    short[] l = app.gchr_y;
                    int m = c;
                    ref short n = ref app.gchr_object_y [c];
                    n = (short)((i = n) + 1);
                    l[m] = i;
                } else {
                    short[] p = app.gchr_y;
                    int q = c;
                    ref short r = ref app.gchr_object_y [c];
                    r = (short)((i = r) - 1);
                    p[q] = i;
                }
            }
        }
        // Once solved, or with no plates, it returns before recording weight. The plates above
        // still follow the weight on every call. The zero-plate case also keeps c, still 0, from
        // being used below.
        if (app.scr_flg [1707] != 0 || app.sikake_idx_max == 0) {
            return;
        }
        app.omori_wit = d;
        // c is the last plate handled in the loop. omori_wit_old is updated at the end of each
        // unsolved call, so the weight must match across two consecutive calls.
        if (app.scr_flg [1707] == 0 && app.gchr_y [c] == (sikake_pos [0] + sikake_pos [1]) / 2 && app.omori_wit_old == app.omori_wit && app.omori_wit == KEY_DIR_4) {
            if (ply_status_chk (app, 2)) {
                ply_act_end (app, app.ply_act_num);
            }
            app.scr_hensu [0] = 3;
            // Setting flag 1707 makes later calls return early at the check above.
            app.scr_flg [1707] = 1;
            return;
        }
        app.omori_wit_old = app.omori_wit;
    }
    /// <summary>
    /// Runs a pair-matching event. An even mst_eve_cnt means the first pick of a pair and is always
    /// accepted. An odd count is accepted only when img equals the previous pick's pattern.
    /// Accepted picks are recorded and frozen with move type 1 and think value 0.
    /// </summary>
    private void eve_sinkei_ctrl (gameSystem.GameLib app, int num, int img, sbyte thk) {
        // When the count is even, the || stops evaluation, so index cnt - 1 is never read at count
        // 0.
        if (app.mst_eve_cnt % 2 == 0 || img == app.mst_eve_pat [app.mst_eve_cnt - 1]) {
            app.mst_eve_num [(int)app.mst_eve_cnt] = num;
            app.mst_eve_thk [(int)app.mst_eve_cnt] = thk;
            app.mst_eve_pat [(int)app.mst_eve_cnt] = img;
            app.gchr_move_type [num] = 1;
            app.gchr_think_val [num] = 0;
            // A pick that completes a pair plays a sound and adds a success. At 4 successes
            // scr_hensu[3702] becomes 4 and scr_hensu[0] becomes 3.
            if (app.mst_eve_cnt % 2 != 0) {
                snd_req_sub (app, KEY_DIR_11, 1);
                app.mst_eve_suc++;
                if (app.mst_eve_suc >= 4) {
                    app.scr_hensu [3702] = 4;
                    app.scr_hensu [0] = 3;
                }
            }
            app.mst_eve_cnt++;
        } else {
            // On a mismatch, every recorded pick gets back its saved think value and a move type
            // from mst_think_tbl. The current pick was never recorded, so it is left as it is.
            // Example: A and B both with image 3 match, then C with 5 and D with 7 do not, so A, B
            // and C are restored.
            app.scr_hensu [3702] = 2;
            int a = app.mst_eve_cnt - 1;
            for (; a >= 0; a--) {
                app.gchr_think_val [app.mst_eve_num [a]] = app.mst_eve_thk [a];
                app.gchr_move_type [app.mst_eve_num [a]] = mst_think_tbl [(int)app.mst_eve_thk [a]][0];
                app.mst_mov_typ [app.mst_eve_num [a]] = 0;
            }
            // c and d both refer to app, so these lines reset the success count and the pick count
            // to 0.
            gameSystem.GameLib c = app;
            gameSystem.GameLib d = app;
            int e = 0;
            sbyte b = (sbyte)e;
            d.mst_eve_suc = (sbyte)e;
            c.mst_eve_cnt = b;
            a = 0;
            // The pattern history is cleared over KEY_DIR_6 entries.
            for (; a < KEY_DIR_6; a++) {
                app.mst_eve_pat [a] = 0;
            }
        }
    }
    /// <summary>
    /// Maps flg 0 to 4 onto bits of scr_hensu[3700]: KEY_DIR_SC_UP, 4, 8, 2 and 128. Any other flg
    /// returns false.
    /// </summary>
    private bool ply_status_chk (gameSystem.GameLib app, int flg) {
        if (flg == 0) {
            if ((app.scr_hensu [3700] & KEY_DIR_SC_UP) != 0) {
                return true;
            }
        } else if (flg == 1) {
            if ((app.scr_hensu [3700] & 4) != 0) {
                return true;
            }
        } else if (flg == 2) {
            if ((app.scr_hensu [3700] & 8) != 0) {
                return true;
            }
        } else if (flg == 3) {
            if ((app.scr_hensu [3700] & 2) != 0) {
                return true;
            }
        } else if (flg == 4 && (app.scr_hensu [3700] & 128) != 0) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// x and y are cell coordinates. Returns true when the cell lies outside the half-open bounds.
    /// The bounds come from the character's view area when gctrl_v2_chr_view_idx_area_get returns
    /// an index of 0 or more, otherwise from 0 to the map size. Example: a view max_x of 600 gives
    /// 10, so x 10 is outside.
    /// </summary>
    private bool map_over_chk (gameSystem.GameLib app, int num, int x, int y) {
        int a, b, c;
        b = c = 0;
        int d = app.map_size_x;
        int e = app.map_size_y;
        a = gctrl_v2_chr_view_idx_area_get (app, num);
        if (a >= 0) {
            b = app.v2_scr_min_x [a] / 60;
            c = app.v2_scr_min_y [a] / 60;
            d = app.v2_scr_max_x [a] / 60;
            e = app.v2_scr_max_y [a] / 60;
        }
        if (x < b || x >= d || y < c || y >= e) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Uses the centres of the character and the warp. Both axis gaps must be under the warp's half
    /// sizes. Then the centre distance must be under the sub_dis_get length of the summed half
    /// sizes.
    /// </summary>
    private bool worp_area_in_chk (gameSystem.GameLib app, int num, int i) {
        bool a = false;
        int b, c, d, e;
        d = e = 0;
        int f = app.gchr_x [num] + app.gchr_atr_size_x [num] / 2;
        int g = app.gchr_y [num] + app.gchr_atr_size_y [num] / 2;
        b = f;
        c = g;
        int h, k, l, m;
        int n = app.worp_atr_size_x [i] / 2;
        int o = app.worp_atr_size_y [i] / 2;
        l = app.worp_x [i] + n;
        m = app.worp_y [i] + o;
        h = f - l;
        if (h < 0) {
            h *= -1;
        }
        k = g - m;
        if (k < 0) {
            k *= -1;
        }
        if (h < n && k < o) {
            int p = app.gchr_atr_size_x [num] / 2 + n;
            int q = app.gchr_atr_size_y [num] / 2 + o;
            int r = sub_dis_get (app, 0, 0, p, q);
            int s = sub_dis_get (app, f, g, l, m);
            if (s >= 0 && s < r) {
                // d and e are always set together, so the first test below passes exactly when
                // this distance check does.
                d = 1;
                e = 1;
            }
        }
        if (d == 1 && e == 1) {
            a = true;
        } else if (d != 0 && c == app.worp_y [i] - KEY_DIR_16) {
            int t, u, v;
            int w = app.atrWlk [9];
            int x = app.atrWlkCnt [9];
            if (x > 0) {
                t = b / 60;
                u = (c + 59) / 60;
                v = map_hit_get (app, num, t, u, 0);
                if (v >= w && v < w + x) {
                    a = true;
                }
            }
        }
        return a;
    }
    /// <summary>
    /// Tests a world position against each active warp, checking from the highest index down. A
    /// position of 1.0 equals 60 units. Returns the warp index for character type 1, the warp
    /// character slot on a hit for others, and -1 when there is no hit.
    /// </summary>
    private int gctrl_worp_hit_chk (gameSystem.GameLib app, int num, Vector3 pos, int mode) {
        // Callers that are neither the player nor type 1 set the warp slot's flags to KEY_DIR_3
        // and get -1.
        if (num != app.plyIdx && app.gchr_char_type [num] != 1) {
            app.gchr_flg [app.worp_chr_idx] = KEY_DIR_3;
            return -1;
        }
        for (int a = app.worp_chr_cnt - 1; a >= 0; a--) {
            if (app.worp_flg [a] != 0) {
                int b;
                Vector3 c;
                float d = app.worp_x [a] / 60f;
                float e = app.worp_y [a] / 60f;
                // A warp wider than a cell has its centre moved by half the excess. Example:
                // worp_x 120 and size 180 give 2 + 1 = 3. The half width is 1.5, so pos.x must lie
                // strictly between 1.5 and 4.5.
                if (app.worp_atr_size_x [a] > 60) {
                    d += (app.worp_atr_size_x [a] - 60) / 2f / 60f;
                }
                if (app.worp_atr_size_y [a] > 60) {
                    e += (app.worp_atr_size_y [a] - 60) / 2f / 60f;
                }
                c = new Vector3(d, 2f, e);
                d = pos.x - c.x;
                if (d < 0f) {
                    d *= -1f;
                }
                e = pos.z - c.z;
                if (e < 0f) {
                    e *= -1f;
                }
                float f = app.worp_atr_size_x [a];
                f = f / 60f / 2f;
                float g = app.worp_atr_size_y [a];
                g = g / 60f / 2f;
                if (d < f && e < g) {
                    // A warp may be used when it has 3 parameters, or when bit 8 of
                    // scr_hensu[3700] is clear, or when the caller is type 1.
                    if (app.worp_para_cnt [a] == 3 || (app.scr_hensu [3700] & 8) == 0 || app.gchr_char_type [num] == 1) {
                        if (app.gchr_char_type [num] == 1) {
                            return a;
                        }
                        int h = app.worp_chr_idx;
                        app.worp_on_flg = 1;
                        app.worp_hit_idx = a;
                        // Mode 4 only records worp_on_flg and worp_hit_idx and leaves the warp
                        // slot and makParDat untouched.
                        if (mode != 4) {
                            app.gchr_flg [h] = 1;
                            app.gchr_make_x [h] = app.gchr_old_x [h] = app.gchr_object_x [h] = app.gchr_x [h] = app.worp_x [a];
                            app.gchr_make_y [h] = app.gchr_old_y [h] = app.gchr_object_y [h] = app.gchr_y [h] = app.worp_y [a];
                            app.gchr_muki [h] = app.worp_muki [a];
                            // Stored directions above 3 are brought back into 0..3 for the slot
                            // and for makParDat[2].
                            if (app.gchr_muki [h] > 3) {
                                app.gchr_muki [h] -= 4;
                            }
                            if (h < 2) {
                                app.ply_fmov_x [h] = app.gchr_x [h] * 65536;
                                app.ply_fmov_y [h] = app.gchr_y [h] * 65536;
                                app.ply_fmov_muki [h] = app.gchr_muki [h];
                            }
                            b = 0;
                            for (; b < 4; b++) {
                                app.gchr_height [h][b] = app.worp_height [a];
                            }
                            app.makParCnt = app.worp_para_cnt [a];
                            b = 0;
                            for (; b < app.makParCnt; b++) {
                                app.makParDat [b] = app.worp_para [a][b];
                            }
                            if (app.worp_para [a][2] > 3) {
                                app.makParDat [2] -= 4;
                            }
                            // Flag 2 replaces the destination x with the caller's current cell
                            // column, and flag 4 replaces y with its row. Flag 8 shifts the
                            // destination away by (target size + 60) / 2: direction 2 subtracts
                            // from x, 0 adds to x, 1 subtracts from y and 3 adds to y. Example: a
                            // target size of 180 gives 120.
                            if ((app.worp_flg [a] & 2) != 0) {
                                app.makParDat [0] = app.gchr_object_x [num] / 60;
                            } else if ((app.worp_flg [a] & 4) != 0) {
                                app.makParDat [1] = app.gchr_object_y [num] / 60;
                            } else if ((app.worp_flg [a] & 8) != 0) {
                                if (app.makParDat [2] == 2) {
                                    app.makParDat [0] -= (app.worp_target_atr_size_x [a] + 60) / 2;
                                } else if (app.makParDat [2] == 0) {
                                    app.makParDat [0] += (app.worp_target_atr_size_x [a] + 60) / 2;
                                } else if (app.makParDat [2] == 1) {
                                    app.makParDat [1] -= (app.worp_target_atr_size_y [a] + 60) / 2;
                                } else if (app.makParDat [2] == 3) {
                                    app.makParDat [1] += (app.worp_target_atr_size_y [a] + 60) / 2;
                                }
                            }
                            app.gchr_atr_size_x [h] = app.worp_atr_size_x [a];
                            app.gchr_atr_size_y [h] = app.worp_atr_size_y [a];
                            app.worpPosAddX = app.worp_x_ofs [a];
                            app.worpPosAddY = app.worp_y_ofs [a];
                            if (app.worp_map_name [a] > 0) {
                                app.worp_name_bk = (sbyte)(app.worp_map_name [a] - 1);
                            }
                            if (app.worp_bit_num [a] > 0) {
                                app.worp_bit_bk = app.worp_bit_num [a];
                            }
                        }
                        return h;
                    }
                }
            }
        }
        return -1;
    }
    /// <summary>
    /// Same outcome as the world-position overload, but it tests a unit-space point against each
    /// warp rectangle widened by KEY_DIR_1 on every side.
    /// </summary>
    private int gctrl_worp_hit_chk (gameSystem.GameLib app, int num, short x, short y, int mode) {
        if (num != app.plyIdx && app.gchr_char_type [num] != 1) {
            app.gchr_flg [app.worp_chr_idx] = KEY_DIR_3;
            return -1;
        }
        for (int a = app.worp_chr_cnt - 1; a >= 0; a--) {
            if (app.worp_flg [a] != 0) {
                // && binds tighter than ||. With mode 1, worp_hani_chk alone can report a hit,
                // even when the rectangle test or the parameter-count gate fails.
                if (x >= app.worp_x [a] - KEY_DIR_1 && x < app.worp_x [a] + app.worp_atr_size_x [a] + KEY_DIR_1 && y >= app.worp_y [a] - KEY_DIR_1 && y < app.worp_y [a] + app.worp_atr_size_y [a] + KEY_DIR_1 && (app.worp_para_cnt [a] == 3 || (app.scr_hensu [3700] & 8) == 0 || app.gchr_char_type [num] == 1) || mode == 1 && worp_hani_chk (app, x, y, a)) {
                    if (app.gchr_char_type [num] == 1) {
                        return a;
                    }
                    // A hit that fails the centre test returns -1 at once, and lower warps are not
                    // tried.
                    if (!worp_area_in_chk (app, num, a)) {
                        return -1;
                    }
                    int b, c;
                    // While scr_flg[KEY_DIR_23] and scr_hensu[3871] are set, a living gchr_spc 2
                    // character at index 2 or above whose box holds the point can refuse the
                    // player's warp. Only the first such character found is checked.
                    if (num == app.plyIdx && app.scr_flg [KEY_DIR_23] != 0 && app.scr_hensu [3871] > 0) {
                        for (int d = app.eveChrCnt - 1; d >= 2; d--) {
                            if (app.gchr_spc [d] == 2 && gchr_chk_life (app, d) && (app.gchr_flg [d] & KEY_DIR_18) == 0 && x >= app.gchr_x [d] && x < app.gchr_x [d] + app.gchr_atr_size_x [d] && y >= app.gchr_y [d] && y < app.gchr_y [d] + app.gchr_atr_size_y [d]) {
                                int e = 0;
                                // Each facing refuses three move directions. Facing 0 refuses 2, 5
                                // and 6. Facing 2 refuses 0, 4 and 7. Facing 3 refuses 1, 5 and 4.
                                // Facing 1 refuses 3, 6 and 7.
                                switch (app.gchr_muki [d] & 3) {
                                case 0:
                                    if (app.gchr_move_muki [num] == 2 || app.gchr_move_muki [num] == 5 || app.gchr_move_muki [num] == 6) {
                                        e = 1;
                                    }
                                    break;
                                case 2:
                                    if (app.gchr_move_muki [num] == 0 || app.gchr_move_muki [num] == 4 || app.gchr_move_muki [num] == 7) {
                                        e = 1;
                                    }
                                    break;
                                case 3:
                                    if (app.gchr_move_muki [num] == 1 || app.gchr_move_muki [num] == 5 || app.gchr_move_muki [num] == 4) {
                                        e = 1;
                                    }
                                    break;
                                case 1:
                                    if (app.gchr_move_muki [num] == 3 || app.gchr_move_muki [num] == 6 || app.gchr_move_muki [num] == 7) {
                                        e = 1;
                                    }
                                    break;
                                }
                                if (e != 0) {
                                    return -1;
                                }
                                break;
                            }
                        }
                    }
                    c = app.worp_chr_idx;
                    app.worp_on_flg = 1;
                    app.worp_hit_idx = a;
                    if (mode != 4) {
                        app.gchr_flg [c] = 1;
                        app.gchr_make_x [c] = app.gchr_old_x [c] = app.gchr_object_x [c] = app.gchr_x [c] = app.worp_x [a];
                        app.gchr_make_y [c] = app.gchr_old_y [c] = app.gchr_object_y [c] = app.gchr_y [c] = app.worp_y [a];
                        app.gchr_muki [c] = app.worp_muki [a];
                        if (app.gchr_muki [c] > 3) {
                            app.gchr_muki [c] -= 4;
                        }
                        if (c < 2) {
                            app.ply_fmov_x [c] = app.gchr_x [c] * 65536;
                            app.ply_fmov_y [c] = app.gchr_y [c] * 65536;
                            app.ply_fmov_muki [c] = app.gchr_muki [c];
                        }
                        b = 0;
                        for (; b < 4; b++) {
                            app.gchr_height [c][b] = app.worp_height [a];
                        }
                        app.makParCnt = app.worp_para_cnt [a];
                        b = 0;
                        for (; b < app.makParCnt; b++) {
                            app.makParDat [b] = app.worp_para [a][b];
                        }
                        if (app.worp_para [a][2] > 3) {
                            app.makParDat [2] -= 4;
                        }
                        if ((app.worp_flg [a] & 2) != 0) {
                            app.makParDat [0] = app.gchr_object_x [num] / 60;
                        } else if ((app.worp_flg [a] & 4) != 0) {
                            app.makParDat [1] = app.gchr_object_y [num] / 60;
                        } else if ((app.worp_flg [a] & 8) != 0) {
                            // The offset is (target size + 60) / 2 along the axis of the
                            // destination direction when the target is larger than 60, otherwise
                            // 60. Example: direction 0 with target width 180 gives 120. Both
                            // coordinates then go through muki_pos_get with that offset.
                            if ((app.makParDat [2] == 2 || app.makParDat [2] == 0) && app.worp_target_atr_size_x [a] > 60) {
                                b = (app.worp_target_atr_size_x [a] + 60) / 2;
                            } else if ((app.makParDat [2] == 1 || app.makParDat [2] == 3) && app.worp_target_atr_size_y [a] > 60) {
                                b = (app.worp_target_atr_size_y [a] + 60) / 2;
                            } else {
                                b = 60;
                            }
                            app.makParDat [0] = muki_pos_get (app, 0, (short)app.makParDat [0], (sbyte)app.makParDat [2], b);
                            app.makParDat [1] = muki_pos_get (app, 1, (short)app.makParDat [1], (sbyte)app.makParDat [2], b);
                        }
                        app.gchr_atr_size_x [c] = app.worp_atr_size_x [a];
                        app.gchr_atr_size_y [c] = app.worp_atr_size_y [a];
                        app.worpPosAddX = app.worp_x_ofs [a];
                        app.worpPosAddY = app.worp_y_ofs [a];
                        if (app.worp_map_name [a] > 0) {
                            app.worp_name_bk = (sbyte)(app.worp_map_name [a] - 1);
                        }
                        if (app.worp_bit_num [a] > 0) {
                            app.worp_bit_bk = app.worp_bit_num [a];
                        }
                    }
                    return c;
                }
            }
        }
        return -1;
    }
    /// <summary>
    /// Returns 0 only when several things hold together: no warp hit is pending, the character's
    /// box overlaps a warp whose direction is above 3, no move key is held, and ply_next_talk_id -
    /// 1000 is not that warp's index. Otherwise it returns -1. Example: talk id 1003 rules out warp
    /// 3.
    /// </summary>
    private int gctrl_ex_worp_hit_chk (gameSystem.GameLib app, int num, short x, short y) {
        int a;
        int b = -1;
        if (app.now_worp_hit != 0) {
            return -1;
        }
        int c = gctrl_worp_idx_search (app, num, x, y);
        a = c;
        if (c >= 0 && app.worp_muki [a] > 3 && (app.joy & DEF_KEY_MOVE) == 0L && app.ply_next_talk_id - 1000 != a) {
            b = 0;
        }
        return b;
    }
    /// <summary>
    /// Box overlap between the character placed at x,y and each active warp, with the highest index
    /// winning. The character's far edge uses &gt;= with its full size, so simply touching counts.
    /// Example: x 0 with size 60 against warp x 60 passes the x test.
    /// </summary>
    public int gctrl_worp_idx_search (gameSystem.GameLib app, int num, short x, short y) {
        for (int a = app.worp_chr_cnt - 1; a >= 0; a--) {
            if (app.worp_flg [a] != 0 && x + app.gchr_atr_size_x [num] >= app.worp_x [a] && x < app.worp_x [a] + app.worp_atr_size_x [a] && y + app.gchr_atr_size_y [num] >= app.worp_y [a] && y < app.worp_y [a] + app.worp_atr_size_y [a]) {
                return a;
            }
        }
        return -1;
    }
    /// <summary>
    /// Offsets the point by KEY_DIR_16 on both axes, then finds the highest active warp whose
    /// half-open rectangle contains it.
    /// </summary>
    public int map_worp_chk (gameSystem.GameLib app, short x, short y) {
        x += KEY_DIR_16;
        y += KEY_DIR_16;
        for (int a = app.worp_chr_cnt - 1; a >= 0; a--) {
            if (app.worp_flg [a] != 0 && x >= app.worp_x [a] && x < app.worp_x [a] + app.worp_atr_size_x [a] && y >= app.worp_y [a] && y < app.worp_y [a] + app.worp_atr_size_y [a]) {
                return a;
            }
        }
        return -1;
    }
    private int gctrl_chr_idx_search (gameSystem.GameLib app, int num, Vector3 pos, int mode) {
        return gctrl_chr_idx_search_sub (app, num, pos, mode, 0);
    }
    /// <summary>
    /// Bit 128 of mode marks the search as a point search, and SYS_KEY_BUTTON_ON suppresses the
    /// warp check. Each flag is stripped from mode when found.
    /// </summary>
    private int gctrl_chr_idx_search_sub (gameSystem.GameLib app, int num, Vector3 pos, int mode, int sub) {
        float a, b;
        int c, d, e;
        int f = 0;
        float g, h, i, k, l, m;
        int n, o;
        int p = 0;
        o = 0;
        l = pos [0];
        m = pos [1];
        n = mode;
        a = pos [0];
        b = pos [1];
        if ((mode & 128) != 0) {
            mode &= -129;
            f = 1;
        }
        if ((mode & SYS_KEY_BUTTON_ON) != 0) {
            mode &= -257;
            p = 1;
        }
        if (sub == 0 && p == 0) {
            c = gctrl_worp_hit_chk (app, num, pos, 0);
            if (c >= 0) {
                // When a type 1 caller hits a warp, SYS_KEY_BUTTON_ON is returned in place of the
                // warp index. worp_ret = 1 marks that the result came from a warp.
                if (app.gchr_char_type [num] == 1) c = SYS_KEY_BUTTON_ON;
                app.worp_ret = 1;
                return c;
            }
        }
        if (mode == 1) {
            c = 0;
            d = 1;
            e = app.eveChrCnt;
        } else {
            c = app.eveChrCnt - 1;
            d = -1;
            e = -1;
        }
        i = pos [0];
        k = pos [1];
        if (f == 0) {
            // Unless bit 128 was set, the search point moves 0.5 ahead of the player's facing.
            pos += Project3D.FieldManager.ObjectPosForwardGet(app.plyIdx,0.5f);
            i = pos [0];
            k = pos [1];
        }
        g = pos [0];
        h = pos [2];
        int q = -1;
        // The result comes from FieldManager only while the player is on the ground. On the
        // top-level call, a -1 from GetCharaID(false) is retried with GetCharaID(true); otherwise
        // the result is -1.
        if (Project3D.FieldManager.GetIsGround (app.plyIdx)) {
            q = Project3D.FieldManager.GetCharaID (false);
            if (q == -1 && sub == 0) {
                q = Project3D.FieldManager.GetCharaID (true);
            }
        }
        return q;
    }
    private int gctrl_chr_idx_search (gameSystem.GameLib app, int num, short x, short y, int mode) {
        return gctrl_chr_idx_search_sub (app, num, x, y, mode, 0);
    }
    /// <summary>
    /// sub holds nudge bits, nonzero only on the single retry made from inside this method. Bit 1
    /// or 2 moves the probe x by +1 or -1, and bit 4 or 8 moves y by +1 or -1. Mode 1 scans upward
    /// from 0, any other mode downward. With bit 128 clear, the tested area is the caller's full
    /// box at x,y.
    /// </summary>
    private int gctrl_chr_idx_search_sub (gameSystem.GameLib app, int num, short x, short y, int mode, int sub) {
        int a, b, c, d, e;
        int f = 0;
        int g, h, i, k, l, m, n, o;
        int p = 0;
        o = 0;
        l = x;
        m = y;
        n = mode;
        a = app.gchr_x [num] + KEY_DIR_16;
        b = app.gchr_y [num] + KEY_DIR_16;
        if ((mode & 128) != 0) {
            mode &= -129;
            f = 1;
        }
        if ((mode & SYS_KEY_BUTTON_ON) != 0) {
            mode &= -257;
            p = 1;
        }
        if (sub == 0 && p == 0) {
            c = gctrl_worp_hit_chk (app, num, x, y, 0);
            if (c >= 0) {
                if (app.gchr_char_type [num] == 1) c = SYS_KEY_BUTTON_ON;
                app.worp_ret = 1;
                return c;
            }
        }
        if (mode == 1) {
            c = 0;
            d = 1;
            e = app.eveChrCnt;
        } else {
            c = app.eveChrCnt - 1;
            d = -1;
            e = -1;
        }
        i = x;
        k = y;
        if (f == 0) {
            i += app.gchr_atr_size_x [num] - 1;
            k += app.gchr_atr_size_y [num] - 1;
        }
        g = app.gchr_x [num] + app.gchr_atr_size_x [num] / 2;
        h = app.gchr_y [num] + app.gchr_atr_size_y [num] / 2;
        if ((sub & 1) != 0) {
            a++;
        } else if ((sub & 2) != 0) {
            a--;
        }
        if ((sub & 4) != 0) {
            b++;
        } else if ((sub & 8) != 0) {
            b--;
        }
        do {
            // Skips the caller, the acting character, the warp slot, dead or KEY_DIR_18-flagged
            // characters, and type 14.
            if (c != num && c != app.ply_act_num && c != app.worp_chr_idx && gchr_chk_life (app, c) && (app.gchr_flg [c] & KEY_DIR_18) == 0 && app.gchr_char_type [c] != 14) {
                if (app.gchr_move_type [c] == 5) {
                    // A move type 5 character matches when the caller's centre lies inside its
                    // inclusive box, on the top-level call only.
                    if (sub == 0 && g >= app.gchr_x [c] && g <= app.gchr_x [c] + (app.gchr_atr_size_x [c] - 1) && h >= app.gchr_y [c] && h <= app.gchr_y [c] + (app.gchr_atr_size_y [c] - 1)) {
                        return c;
                    }
                } else if (app.gchr_char_type [c] == 2 || app.gchr_char_type [c] == 9 || app.gchr_char_type [c] == 11 || app.gchr_char_type [c] == KEY_DIR_SC_UP) {
                    // For slots 0 and 1, the probe is compared with the target's centre. q and r
                    // are absolute offsets and s and t signed ones, so only a point strictly
                    // inside the half sizes matches. With scr_hensu[299] zero, character 2 also
                    // matches on its border.
                    if (num < 2) {
                        int q, r, s, t;
                        int u = app.gchr_atr_size_x [c] / 2;
                        q = app.gchr_x [c] + u;
                        s = q = a - q;
                        if (q < 0) {
                            q *= -1;
                        }
                        int v = app.gchr_atr_size_y [c] / 2;
                        r = app.gchr_y [c] + v;
                        t = r = b - r;
                        if (r < 0) {
                            r *= -1;
                        }
                        if (q < u && r < v || app.scr_hensu [299] == 0 && c == 2 && q <= u && r <= v) {
                            return c;
                        }
                        if (sub == 0) {
                            if (q <= u && r <= v) {
                                // A probe exactly on the border records which side it is on.
                                // Example: a target at x 120 with width 60 has centre 150 and u
                                // 30, and a probe at 180 gives q 30 and s ≥ 0, so bit 1 is set.
                                // The retry at 181 falls outside this target but strictly inside a
                                // neighbour starting at 180.
                                if (q == u || r == v) {
                                    int w = -1;
                                    if (q == u && r == v) {
                                        if (s < 0) {
                                            o |= 2;
                                        } else {
                                            o |= 1;
                                        }
                                        if (t < 0) {
                                            o |= 8;
                                        } else {
                                            o |= 4;
                                        }
                                    } else if (q == u) {
                                        if (s < 0) {
                                            o |= 2;
                                        } else {
                                            o |= 1;
                                        }
                                    } else if (t < 0) {
                                        o |= 8;
                                    } else {
                                        o |= 4;
                                    }
                                }
                            }
                            if (o != 0 && sub == 0) {
                                // The retry starts from the original x, y and mode. Its nonzero
                                // sub blocks the warp check and any further retry. Only a
                                // different character it finds is returned; otherwise the scan
                                // carries on.
                                int z = gctrl_chr_idx_search_sub (app, num, (short)l, (short)m, n, o);
                                if (z != -1 && z != c) {
                                    return z;
                                }
                                o = 0;
                            }
                        }
                    } else if (sub == 0 && a >= app.gchr_x [c] && a <= app.gchr_x [c] + (app.gchr_atr_size_x [c] - 1) && b >= app.gchr_y [c] && b <= app.gchr_y [c] + (app.gchr_atr_size_y [c] - 1)) {
                        return c;
                    }
                } else if (x <= app.gchr_x [c] + (app.gchr_atr_size_x [c] - 1) && i >= app.gchr_x [c] && y <= app.gchr_y [c] + (app.gchr_atr_size_y [c] - 1) && k >= app.gchr_y [c] && sub == 0) {
                    return c;
                }
            }
            c += d;
        }
        while (c != e);
        return -1;
    }
    /// <summary>
    /// Finds the nearest living on-screen type 1 character with hp above 0 in
    /// mst_idx_sta..mst_idx_max inclusive. Distance is the sum of the axis gaps between posX,posY
    /// and its top-left. The KEY_DIR_2 bit of height skips the height match; otherwise the height
    /// at its facing must equal height masked by KEY_DIR_1. Returns -1 if none qualify.
    /// </summary>
    private int near_mst_get (gameSystem.GameLib app, short posX, short posY, int height, short disChk) {
        int a, b, c, d, e;
        int f = height & KEY_DIR_2;
        height &= KEY_DIR_1;
        b = -1;
        c = int.MaxValue;
        // A positive disChk is an exclusive limit. Example: from 100,100 a character at 160,40 is
        // 120 away and is not taken with disChk 120.
        if (disChk > 0) {
            c = disChk;
        }
        for (a = app.mst_idx_sta; a <= app.mst_idx_max; a++) {
            if (gchr_chk_life (app, a) && scroll_area_chk (app, app.gchr_x [a], app.gchr_y [a]) != 0 && chk_scr_area (app, a, (int)app.gchr_x [a], (int)app.gchr_y [a], 0, 0) && app.gchr_hp [a] > 0 && app.gchr_char_type [a] == 1) {
                if (f != 0 || app.gchr_height [a][app.gchr_muki [a] & 3] == height) {
                    d = app.gchr_x [a] - posX;
                    e = app.gchr_y [a] - posY;
                    if (d < 0) {
                        d *= -1;
                    }
                    if (e < 0) {
                        e *= -1;
                    }
                    d += e;
                    // The strict comparison keeps the lower index on ties, since the scan runs
                    // upward.
                    if (c > d) {
                        c = d;
                        b = a;
                    }
                }
            }
        }
        return b;
    }
}
