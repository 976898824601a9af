public static class UiDefine
{
	/// <summary>
	/// The trans_mode of a drawn image as the draw_ptn_sub functions read it: the low two bits are
	/// quarter turns and 4 adds the left-right mirror (sprite_hanten_flg). So a vertical flip is
	/// the mirror turned by 180, and both flips are a turn by 180.
	/// </summary>
	public enum AppTransModeType
	{
		TRANS_MODE_NONE = 0,
		TRANS_MODE_NANAME = 1,
		TRANS_MODE_HVFLIP = 2,
		TRANS_MODE_NANAME2 = 3,
		TRANS_MODE_HFLIP = 4,
		TRANS_MODE_NANAME3 = 5,
		TRANS_MODE_VFLIP = 6,
		TRANS_MODE_NANAME4 = 7,
	}
}
