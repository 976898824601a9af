public static partial class Glb
{
	/// <summary>
	/// Named integer constants for the sprite blend modes and the image map set numbers.
	/// </summary>
	public static class Def
	{
		public const int SPR_BLEND_NORMAL = 0;

		public const int SPR_BLEND_ADD = 16;

		public const int IMG_MAP_SET_FONT = 0;

		public const int IMG_MAP_SET_JYOU = 1;

		public const int IMG_MAP_SET_HIJYOU = 2;
	}
}
