using System;
using UnityEngine;

namespace Project3D
{
	/// <summary>
	/// The data of one 3D map, Resources "3D/MapData/&lt;name&gt;.asset" (JSON of these fields).
	/// Positions are world units, one map tile each (x = gchr_x / 60, z = gchr_y / 60).
	/// The gimmick tables are indexed by the gimmick id of the placement record.
	/// </summary>
	public class MapData : ScriptableObject
	{
		public MapArea[] areas = new MapArea[0];
		// [0]: length, [1]: number of rungs
		public float[][] ladders = new float[0][];
		// [0]: full length
		public float[][] ropes = new float[0][];
		public float[][] pendulums = new float[0][];
		public float[][] rollingRocks = new float[0][];
	}

	/// <summary>
	/// An area of the map: the rectangle from (x, z) of width by depth, whose floor is at y.
	/// </summary>
	[Serializable]
	public class MapArea
	{
		public float x;
		public float z;
		public float width;
		public float depth;
		public float y;
	}
}

public partial class gameSystem
{
	static float[][] MapGimParam_Ladders => Project3D.FieldManager.Map.ladders;
	static float[][] MapGimParam_Rope => Project3D.FieldManager.Map.ropes;
	static float[][] MapGimParam_Pendulum => Project3D.FieldManager.Map.pendulums;
	static float[][] MapGimParam_RollingRock => Project3D.FieldManager.Map.rollingRocks;
}
