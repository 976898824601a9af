/// <summary>
/// Indices of script variables (scr_hensu). The battle camera offsets, in hundredths of a unit,
/// are set by the scripts beside the field camera offset (5864-5866).
/// </summary>
public static class scr_hensu_pos
{
	// The party's character numbers, one per slot.
	public const int SCRH_KEY_PLY_NO = 269;

	public const int SCRH_BTL_CAM_SET_X = 5867;
	public const int SCRH_BTL_CAM_SET_Y = 5868;
	public const int SCRH_BTL_CAM_SET_Z = 5869;
	public const int SCRH_BTL_CAM_MISS1_X = 5870;
	public const int SCRH_BTL_CAM_MISS1_Y = 5871;
	public const int SCRH_BTL_CAM_MISS1_Z = 5872;
	public const int SCRH_BTL_CAM_MISS2_X = 5873;
	public const int SCRH_BTL_CAM_MISS2_Y = 5874;
	public const int SCRH_BTL_CAM_MISS2_Z = 5875;
	public const int SCRH_BTL_CAM_ANA_X = 5876;
	public const int SCRH_BTL_CAM_ANA_Y = 5877;
	public const int SCRH_BTL_CAM_ANA_Z = 5878;
	public const int SCRH_BTL_CAM_SIN_X = 5879;
	public const int SCRH_BTL_CAM_SIN_Y = 5880;
	public const int SCRH_BTL_CAM_SIN_Z = 5881;
	public const int SCRH_BTL_CAM_BELNOVAN_X = 5882;
	public const int SCRH_BTL_CAM_BELNOVAN_Y = 5883;
	public const int SCRH_BTL_CAM_BELNOVAN_Z = 5884;
}
