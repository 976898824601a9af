/// <summary>
/// Values of the field characters' gchr_flg, gchr_flg2 and gchr_atr_type. The gchr_flg statuses
/// share the word with bits that the code tests by number and the scripts set, so they take bits
/// that nothing else uses.
/// </summary>
public static class gframe
{
	public enum flag
	{
		// gchr_chk_life and the free-slot checks read bit 1 as a set-up character.
		GCHR_STATUS_APPEAR = 0x00000001,
		GCHR_STATUS_FLY = 0x00000004,
		GCHR_STATUS_ADD_BLEND = 0x00001000,
		GCHR_STATUS_MAP = 0x00008000,
		GCHR_STATUS_HANTE = 0x00010000,
		GCHR_STATUS_OPEN = 0x08000000,
	}

	public enum flag2
	{
		// Not 2, which marks a parked slot for sub_mst_make_ctrl and sub_obj_make_ctrl.
		GCHR2_EVE = 0x0001,
	}

	public enum map_atr_mode
	{
		// A board that has fallen over gets 2 instead.
		HITATR_HIT = 1,
	}
}
