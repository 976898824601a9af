/*
 * Moves the player to a new position and facing. If a warp comes in while efe_wait_pha is 1, it is
 * only stored in the efe_wait_worp fields. A scr_hensu[261] of 0 also sets q_save_flg.
 * chara_worp_3d turns 60-unit coordinates and a facing of 0 to 3 into a Vector3 and an angle.
 */
using UnityEngine;

/* Partial class — contains chara_worp overloads, worp_pos_para_set. */
public partial class gameSystem {

    private void chara_worp_3d(GameLib app, short chipx, short chipy, short chipz, short muki)
    {
        float r;
        // Facing 1 gives 0, 2 gives 270, 3 gives 180, and 0 gives 90, since (0 - 1) & 3 is 3.
        r=(360-((muki-1)&3)*90)%360;
        float gx=(float)chipx/60;
        float gy=(float)chipy/60;
        float gz=(float)chipz/60;
        chara_worp(app,new Vector3(gx,gy,gz),r);
    }

    private void chara_worp(GameLib app, Vector3 pos, float muki)
    {
        if (app.scr_hensu[261] == 0) {
            app.q_save_flg = true;
        }

        if (app.efe_wait_pha == 1) {
            app.efe_wait_worp_x = (short)pos.x;
            // The stored target keeps x and z, truncated to short, and drops y.
            app.efe_wait_worp_y = (short)pos.z;
            app.efe_wait_worp_muki = (short)muki;
            return;
        }

        gctrl_chara_worp(app, app.plyIdx, pos, muki);
        app.scr_flg[28] = 16;
    }

    private void chara_worp(GameLib app, short chipx, short chipy, short muki)
    {
        if (app.scr_hensu[261] == 0) {
            app.q_save_flg = true;
        }

        if (app.efe_wait_pha == 1) {
            app.efe_wait_worp_x = chipx;
            app.efe_wait_worp_y = chipy;
            app.efe_wait_worp_muki = muki;
            return;
        }

        gctrl_chara_worp(app, app.plyIdx, chipx, chipy, muki);
        // Only this overload calls ply_next_pos_init after the move.
        ply_next_pos_init(app);
        app.scr_flg[28] = 16;
    }

    private void worp_pos_para_set(GameLib app) {
        app.makParCnt = 3;
        app.makParDat[0] = (int)app.gchr_make_x[app.plyIdx];
        app.makParDat[1] = (int)app.gchr_make_y[app.plyIdx];
        app.makParDat[2] = app.gchr_make_muki[app.plyIdx];
    }
}
