/// <summary>
/// Columns of touch_posi_work (one row per touch slot) and of sys_button_key (one row per
/// button). sys_button_key is also read by number: 0-3 the hit rectangle, 4-7 the rectangle as
/// set, 8-9 the part cut off at the screen edge, 11 the key, 12 the number, 13 the tag, 14 the
/// frames left before the button lapses. So a row of sys_button_key has 15 columns.
/// </summary>
public static class TOUCH_INDEX
{
	public const int BASE = 0;
	public const int DOWN_TIME = 1;
	public const int DOWN_X = 2;
	public const int DOWN_Y = 3;
	public const int DOUBLE_OK = 4;

	public const int KEY_SET_X = 0;
	public const int KEY_SET_Y = 1;
	public const int KEY_SIZE_X = 2;
	public const int KEY_SIZE_Y = 3;
	public const int KEY_ORG_X = 4;
	public const int KEY_ORG_Y = 5;
	public const int KEY_ORG_WIDTH = 6;
	public const int KEY_ORG_HEIGHT = 7;
	public const int KEY_OFS_X = 8;
	public const int KEY_OFS_Y = 9;
	public const int KEY_DIR = 11;
	public const int REQ_NUM = 12;
	public const int REQ_TAG = 13;
	public const int KEY_STAT = 14;
}
