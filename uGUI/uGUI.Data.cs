namespace uGUI
{
	public enum MenuID
	{
		Status_TOP,
		GrowthBoard_TOP,
	}

	// The kind of point a revival item works on; the reset stone is outside the per-item tables.
	public enum POINT
	{
		Reset,
	}

	// A party member as the menu holds it: the character id, and the amounts AddCharaParam adds.
	public class CharaStatus
	{
		public int ID;
		public int MaxHP;
		public int MaxMP;
		public int STR;
		public int VIT;
		public int MND;
		public int SPD;

		public CharaStatus(int id)
		{
			ID = id;
		}
	}

	public class ItemData
	{
		public int ID;
		public string title;
		public string text;
		public int Num;
		public int iconID;

		public ItemData()
		{
		}

		public ItemData(int id, string title, string text, int num, int iconID)
		{
			ID = id;
			this.title = title;
			this.text = text;
			Num = num;
			this.iconID = iconID;
		}
	}

	public class WeaponData
	{
		public int ID;
		public string title;
		public string ATK;
		public string text;
		public int Num;
		public int iconID;
		public int[] Params;
		public int[] states;

		public WeaponData()
		{
		}

		public WeaponData(int id, string title, string atk, string text, int num, int iconID, int[] param, int[] states)
		{
			ID = id;
			this.title = title;
			ATK = atk;
			this.text = text;
			Num = num;
			this.iconID = iconID;
			Params = param;
			this.states = states;
		}
	}

	public class RebornData
	{
		public int ID;
		public string title;
		public string text;
		public int Num;
		public POINT Type;
		public bool Kakin;
		public int PosNum;
	}

	// A place on the growth board (GetGrowthBoard): the stat it raises (Param: 0 MaxHP, 1 MaxMP,
	// 2 STR, 3 VIT, 4 MND, 5 SPD, as CharaStatus), by Value, for GP; Open once the member has it.
	public class Node
	{
		public int ID;
		public int Board;
		public int Param;
		public int Value;
		public int GP;
		public bool Open;
	}
}
