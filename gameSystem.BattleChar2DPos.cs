/*
 * Converts a battle character's position into screen pixels, using a camera projection of its
 * scene object when one exists and a fixed table entry otherwise, and stores the result as foot
 * and center points.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.PostProcessing;

using UnityEngine.iOS;
public partial class gameSystem
{
    /// <summary>
    /// Five viewport (x, y) pairs; for example, area 7 reads pair 2, giving (0.15, 0.65).
    /// </summary>
    float[] cpos_tbl = new float[10] 
    { 
0.15f, 0.5f, 
0.25f, 0.35f,
0.15f, 0.65f,
0.25f, 0.25f,
0.25f, 0.75f
    };

    private void btl_chr_2d_pos_set(GameLib app, int idx, int obj_idx)
    {

        Vector3 pos = new Vector3(0f, 0f, 0f);

        if (GSYS.cobj_data_obj[obj_idx] != null)
        {
            pos = gcam.GetComponent<Camera>().WorldToViewportPoint(GSYS.cobj_data_obj[obj_idx].transform.position);
        }
        else
        {
            if (idx < app.btl_ply_max)
            {
                pos.x = cpos_tbl[idx * 2];
                pos.y = cpos_tbl[idx * 2 + 1];
            }
            else
            {
                pos.x = cpos_tbl[((int)(app.btl_chr_area[idx]) - 5) * 2];
                pos.y = cpos_tbl[((int)(app.btl_chr_area[idx]) - 5) * 2 + 1];
            }
        }
        app.btl_chr_down_x[idx] = (short)(pos.x * screen_width);
        // Viewport y rises upward while screen y runs downward, so the value is flipped.
        app.btl_chr_down_y[idx] = (short)((1f - pos.y) * screen_height);

        app.btl_chr_cen_x[idx] = app.btl_chr_down_x[idx];
        // The center point sits half the character's height above the foot point.
        app.btl_chr_cen_y[idx] = (short)(app.btl_chr_down_y[idx] - (app.btl_chr_height[idx] >> 1));

    }



}
