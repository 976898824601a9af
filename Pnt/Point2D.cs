namespace Pnt
{
	/// <summary>A map point; next_map_posi_get and next_map_posi_ctrl give -1 when there is none.</summary>
	public struct Point2D
	{
		public int x;
		public int y;

		public Point2D(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}
}
