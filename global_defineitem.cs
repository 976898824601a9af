/// <summary>Item numbers, as item_nam_tbl and item_chk take them.</summary>
public enum global_defineitem
{
	item_IDM060 = 60,
	item_IDM062 = 62,
	item_IDM066 = 66,
	item_IDM082 = 82,
	item_IDM084 = 84,
	item_IDM090 = 90,
	item_IDM092 = 92,
	item_IDM094 = 94,
	item_IDM096 = 96,
	item_IDM098 = 98,
	item_IDM100 = 100,
	item_IDM102 = 102,
	item_IDM104 = 104,
	item_IDM108 = 108,
	item_IDM112 = 112,
	item_IDM118 = 118,
	item_IDM120 = 120,
}
