using System.Collections.Generic;
using UnityEngine;

namespace Project3D
{
	public enum ObjectID
	{
		None = 0,
		Player = 1,
		TalkEvent = 2,
		CollisionEvent = 3,
		// The enemies' CreateObject passes 4.
		Enemy = 4,
		AddForce = 5,
		RollingRock = 6,
		Pendulum = 7,
		Coin = 8,
		Rope = 9,
		Ladders = 10,
		HoldObject = 11,
		HoldLadders = 12,
	}

	public enum MapGimmickID
	{
		None = 0,
		Wind = 1,
		Rope = 2,
		Damage = 3,
		RollingRock = 4,
		Trampoline = 5,
		Pendulum = 6,
		Ladders = 7,
		BreakStone = 8,
		SmallHole = 9,
		HoldObject = 10,
	}

	/// <summary>
	/// One object of the field, driven by FieldManager. The GameObject stands at the object's feet
	/// (world units, one map tile each) and turns with its yaw; Model is the blank placeholder of
	/// its model, raised by the height above the feet, and Shadow its blob shadow.
	/// </summary>
	public class FieldObject : MonoBehaviour
	{
		public int ID;
		public int Image;
		public ObjectID Type;
		public MapGimmickID Gimmick;
		public float[] GimParam;
		public int CharaType;
		// Half extents of the collision box.
		public Vector3 CollSize;
		public bool SphereCol;
		public bool Collision;
		public bool IsTrigger;
		public GameObject Model;
		public GameObject Shadow;

		internal bool ground = true;
		internal bool dirLock;

		// Facing in degrees: 0 faces -z (map up), 90 +x, 180 +z, 270 -x.
		internal float yaw;
		internal bool turning;
		internal float turnFrom, turnBy, turnTo, turnTime, turnElapsed;
		internal float turnLog = float.NaN;

		internal bool moving, jumping;
		internal Vector3 moveFrom, moveTo, moveCtrl;
		internal float moveTime, moveElapsed;

		internal float high;
		internal bool highMoving;
		internal float highFrom, highTo, highTime, highElapsed;

		internal float alpha = 1f;
		internal bool fading;
		internal float alphaFrom, alphaTo, alphaTime, alphaElapsed;

		internal readonly List<string> animeBools = new List<string>();
	}

	public class PlayerObject : FieldObject
	{
		// The object the player rides, 0 for none.
		public int LiftID;
	}
}
