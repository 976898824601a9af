using System.Collections.Generic;

public partial class gameSystem
{
	/// <summary>
	/// Names of the 3D models under "3D/Models/", by image number: 0-127 the field characters
	/// (gchr_image_num), from 128 the battle monsters by monster image (0-255). The game's own
	/// model names are not in this checkout; these name the models that Resources/ holds.
	/// </summary>
	public static readonly string[] ModelNameList = model_name_list_make();

	/// <summary>
	/// scr_hensu entries that a new game sets to 1. The game's list is not in this checkout, so
	/// it is empty.
	/// </summary>
	public static readonly int[] InitSkillLevelIndex = { };

	/// <summary>
	/// Skills whose text the status menu centres. The game's list is not in this checkout, so it
	/// is empty.
	/// </summary>
	public static readonly HashSet<int> CenterTextSkillID = new HashSet<int>();

	static string[] model_name_list_make()
	{
		string[] list = new string[128 + 256];
		for (int i = 0; i < list.Length; i++) {
			list[i] = (i < 128) ? string.Format("chr{0:D3}", i) : string.Format("mon{0:D3}", i - 128);
		}
		return list;
	}
}
