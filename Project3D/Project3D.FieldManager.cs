using System;
using System.Collections.Generic;
using UnityEngine;

namespace Project3D
{
	/// <summary>
	/// The 3D field: the map (its areas from MapData, as blank placeholders), the field objects by
	/// id, and the camera pose that the game copies to its 3D camera. Positions are world units,
	/// one map tile each (gchr_x / 60); angles are degrees as in FieldObject; times are seconds.
	/// 9999 in a position or an angle keeps it, and a height of 9999 is the ground. Object 9999 is
	/// the camera's view object. Update() is the per-frame step.
	/// </summary>
	public static class FieldManager
	{
		public const float chr_size = 1f;
		const float Keep = 9999f;
		const int ViewID = 9999;
		const float CameraDistance = 10f;
		const float CameraPitch = 50f;
		const float CameraFollow = 10f;

		static readonly Dictionary<int, FieldObject> objects = new Dictionary<int, FieldObject>();
		static GameObject root;
		static GameObject mapObj;
		static GameObject miniMap;
		static GameObject battleMap;
		static bool showBeforeBattle = true;
		static PlayerObject player;
		static int moveAngleAdd;
		static bool eventHit;

		static int camTarget = -1;
		static bool camPosFlg;
		static Vector3 look;
		static Vector3 blendFrom;
		static float blendTime;
		static float blendElapsed;
		static Vector3 camOffset;
		static Vector3 camOffsetTo;
		static float camOffsetSpeed;
		static float camZoom = 60f;
		static Vector3 camPos;
		static Quaternion camRot = Quaternion.identity;

		public static MapData Map { get; private set; } = ScriptableObject.CreateInstance<MapData>();
		public static int AreaID { get; private set; }
		// False while no field runs (before the first map, during a battle): Update does nothing.
		public static bool ActiveFlag;
		// Set by the field loop; a new map waits for it before its objects move.
		public static bool UpdateFlag;
		public static bool EventFlag;
		// Frames left at full speed; counted down by Update.
		public static int speed_max_cnt;

		public static bool ShowFlag
		{
			get { return Root().activeSelf; }
			set { Root().SetActive(value); }
		}

		public static bool SaveFlag
		{
			get { return ActiveFlag && !EventFlag && player != null && GetIsGround(player.ID) && !PlayerRopeFlag; }
		}

		public static int PlayerLiftID
		{
			get { return player != null ? player.LiftID : 0; }
		}

		public static bool PlayerRopeFlag
		{
			get
			{
				if (player == null)
				{
					return false;
				}
				foreach (FieldObject fo in objects.Values)
				{
					if (fo != null && fo.Gimmick == MapGimmickID.Rope && fo.gameObject.activeSelf && Overlap(player, fo))
					{
						return true;
					}
				}
				return false;
			}
		}

		public static void Init()
		{
			if (root != null)
			{
				GameObject.Destroy(root);
			}
			if (battleMap != null)
			{
				GameObject.Destroy(battleMap);
			}
			root = null;
			battleMap = null;
			objects.Clear();
			player = null;
			Map = ScriptableObject.CreateInstance<MapData>();
			AreaID = 0;
			ActiveFlag = UpdateFlag = EventFlag = eventHit = false;
			speed_max_cnt = 0;
			moveAngleAdd = 0;
			showBeforeBattle = true;
			camTarget = -1;
			camPosFlg = false;
			look = blendFrom = camOffset = camOffsetTo = camPos = Vector3.zero;
			blendTime = 0f;
			camZoom = 60f;
			camRot = Quaternion.identity;
			Root();
		}

		//------------------------------------------------------------------------
		// map and areas
		//------------------------------------------------------------------------
		// Loads Resources "3D/MapData/map_NNN" for the map and starts the view at (x, z) in the area.
		// A map without data is one open area whose floor is at 0.
		public static void TransistMap(int map, int area, int x, int z)
		{
			string path = "3D/MapData/map_" + map.ToString("D3");
			MapData data = Resources.Load<MapData>(path);
			if (data == null)
			{
				if (map > 0)
				{
					Debug.LogWarning("FieldManager: no map data " + path);
				}
				data = ScriptableObject.CreateInstance<MapData>();
			}
			Map = data;
			Root();
			GameObject.Destroy(mapObj);
			mapObj = Child(root, "Map");
			BuildAreas(mapObj, data);
			AreaID = area;
			if (player != null)
			{
				player.LiftID = 0;
			}
			moveAngleAdd = 0;
			look = new Vector3(x, Ground(x, z), z);
			blendTime = 0f;
			camOffset = camOffsetTo = Vector3.zero;
			camPosFlg = true;
			ActiveFlag = true;
			UpdateFlag = false;
			Pose();
		}

		// Puts the player at pos facing muki, in the area that holds pos.
		public static void TransistArea(Vector3 pos, float muki)
		{
			int area = GetMapArea(pos);
			if (area >= 0)
			{
				AreaID = area;
			}
			if (player == null)
			{
				return;
			}
			player.LiftID = 0;
			Place(player, pos.x, Keep, pos.z);
			Face(player, muki);
		}

		// Ends the camera's transitions: the offset and the view are at their targets at once.
		public static void Transistreset()
		{
			camOffset = camOffsetTo;
			CameraJmpTarget();
		}

		// The index of the area holding pos (x, z), or -1.
		public static int GetMapArea(Vector3 pos)
		{
			MapArea[] areas = Map.areas;
			for (int i = 0; i < areas.Length; i++)
			{
				MapArea a = areas[i];
				if (pos.x >= a.x && pos.x < a.x + a.width && pos.z >= a.z && pos.z < a.z + a.depth)
				{
					return i;
				}
			}
			return -1;
		}

		// True when the object stands in the current area (always, on a map without areas).
		public static bool AreaCheck(int id)
		{
			FieldObject fo = Get(id);
			if (fo == null)
			{
				return false;
			}
			return Map.areas.Length == 0 || GetMapArea(fo.transform.position) == AreaID;
		}

		public static void MapSetShow(bool show)
		{
			Root();
			mapObj.SetActive(show);
		}

		// 0 hides the minimap; 1 and 2 show it small and large.
		public static void MiniMapCtrl(int mode)
		{
			Root();
			miniMap.SetActive(mode != 0);
			if (mode != 0)
			{
				miniMap.transform.localScale = Vector3.one * mode;
			}
		}

		// True when an enemy may stand on tile (x, z): inside an area and clear of solid objects.
		public static bool CheckEnemyPos(int x, int h, int z)
		{
			Vector3 p = new Vector3(x * chr_size, h, z * chr_size);
			if (Map.areas.Length > 0 && GetMapArea(p) < 0)
			{
				return false;
			}
			foreach (FieldObject fo in objects.Values)
			{
				if (fo != null && fo.Collision && !fo.IsTrigger && fo.Type != ObjectID.Enemy && fo.ID != ViewID && fo.gameObject.activeSelf && Contains(fo, p))
				{
					return false;
				}
			}
			return true;
		}

		// The enemy whose box touches the player's, or -1. m is 1 when the player meets it from
		// behind, 2 when it meets the player from behind, else 0.
		public static int GetEnemyID(out int m)
		{
			m = 0;
			if (player == null || eventHit)
			{
				return -1;
			}
			foreach (FieldObject fo in objects.Values)
			{
				if (fo == null || fo.Type != ObjectID.Enemy || !fo.gameObject.activeSelf || !Overlap(player, fo))
				{
					continue;
				}
				Vector3 d = fo.transform.position - player.transform.position;
				d.y = 0f;
				d = d.normalized;
				float pf = Vector3.Dot(Forward(player), d);
				float ef = Vector3.Dot(Forward(fo), d);
				if (pf > 0.5f && ef > 0.5f)
				{
					m = 1;
				}
				else if (pf < -0.5f && ef < -0.5f)
				{
					m = 2;
				}
				return fo.ID;
			}
			return -1;
		}

		// The character in front of the player (half a tile ahead, or a tile with far), or -1.
		public static int GetCharaID(bool far)
		{
			if (player == null)
			{
				return -1;
			}
			Vector3 p = player.transform.position + Forward(player) * (far ? 1f : 0.5f);
			int id = -1;
			float best = float.MaxValue;
			foreach (FieldObject fo in objects.Values)
			{
				if (fo == null || fo == player || fo.ID >= 5000 || !fo.gameObject.activeSelf || !Contains(fo, p))
				{
					continue;
				}
				Vector3 d = fo.transform.position - p;
				d.y = 0f;
				if (d.magnitude < best)
				{
					best = d.magnitude;
					id = fo.ID;
				}
			}
			return id;
		}

		//------------------------------------------------------------------------
		// objects
		//------------------------------------------------------------------------
		public static FieldObject CreateObject(int id, int image, ObjectID type, MapGimmickID gimmick, Vector3 pos, float angle, Vector3 collSize,
			Vector3 modelScale, float height, int charaType, bool sphereCol, bool isTrigger, float[] gimParam)
		{
			FieldObject fo = Make(id, image, type, pos, angle, collSize, modelScale, height, charaType, true, true);
			fo.Gimmick = gimmick;
			fo.SphereCol = sphereCol;
			fo.IsTrigger = isTrigger;
			fo.GimParam = gimParam;
			return fo;
		}

		// sizeX and sizeZ are the collision box in tiles; zoom is the model's scale in percent.
		public static FieldObject CreateObject(int id, int image, int type, float x, float y, float z, float angle, float sizeX, float sizeZ,
			float height, int zoom, int charaType = -1, bool collision = true)
		{
			return Make(id, image, (ObjectID)type, new Vector3(x, y, z), angle, new Vector3(sizeX, 1f, sizeZ) * 0.5f, Vector3.one * (zoom / 100f),
				height, charaType, collision, true);
		}

		// Builds the battle's map from its data and puts the field away until OnBattleEnd.
		public static void CreateBattleMapObject(MapData data)
		{
			if (battleMap != null)
			{
				GameObject.Destroy(battleMap);
			}
			else
			{
				showBeforeBattle = ShowFlag;
			}
			battleMap = new GameObject("BattleMap");
			if (data == null)
			{
				Debug.LogWarning("FieldManager: no battle map data");
			}
			else
			{
				BuildAreas(battleMap, data);
			}
			ShowFlag = false;
			ActiveFlag = false;
		}

		public static void OnBattleEnd()
		{
			if (battleMap != null)
			{
				GameObject.Destroy(battleMap);
			}
			battleMap = null;
			ShowFlag = showBeforeBattle;
			ActiveFlag = true;
			Transistreset();
		}

		public static void DeleteObject(int id)
		{
			FieldObject fo;
			if (!objects.TryGetValue(id, out fo))
			{
				return;
			}
			objects.Remove(id);
			if (fo == player)
			{
				player = null;
			}
			if (fo != null)
			{
				GameObject.Destroy(fo.gameObject);
			}
		}

		public static FieldObject Object(int id)
		{
			return Get(id);
		}

		public static void PlayerSet(PlayerObject p)
		{
			player = p;
			if (p != null)
			{
				int area = GetMapArea(p.transform.position);
				if (area >= 0)
				{
					AreaID = area;
				}
			}
		}

		public static void SetActive(int id, bool active)
		{
			FieldObject fo = Get(id);
			if (fo != null)
			{
				fo.gameObject.SetActive(active);
			}
		}

		// Fades the model's alpha (0 to 1) over time.
		public static void SetAlpha(int id, float alpha, float time = 0f)
		{
			FieldObject fo = Get(id);
			if (fo == null)
			{
				return;
			}
			if (time <= 0f)
			{
				fo.fading = false;
				ApplyAlpha(fo, alpha);
				return;
			}
			fo.alphaFrom = fo.alpha;
			fo.alphaTo = alpha;
			fo.alphaTime = time;
			fo.alphaElapsed = 0f;
			fo.fading = true;
		}

		public static void SetShadow(int id, bool on)
		{
			FieldObject fo = Get(id);
			if (fo != null)
			{
				fo.Shadow.SetActive(on);
			}
		}

		public static void SetShadowScale(int id, float scale)
		{
			FieldObject fo = Get(id);
			if (fo != null)
			{
				fo.Shadow.transform.localScale = new Vector3(scale, 1f, scale);
			}
		}

		public static void ChangeModel(int id, int image)
		{
			FieldObject fo = Get(id);
			if (fo == null)
			{
				return;
			}
			int layer = fo.Model.layer;
			Vector3 scale = fo.Model.transform.localScale;
			GameObject.Destroy(fo.Model);
			fo.Image = image;
			fo.Model = MakeModel(fo.gameObject, image, scale, true);
			fo.Model.layer = layer;
			fo.animeBools.Clear();
			SetHigh(fo, fo.high);
			ApplyAlpha(fo, fo.alpha);
		}

		//------------------------------------------------------------------------
		// position and motion
		//------------------------------------------------------------------------
		// Puts the object at (x, y, z) and turns it to angle over time; 9999 keeps a value.
		// Objects on the ground keep to the floor whatever y says.
		public static void ObjectPosSet(int id, float x, float y, float z, float angle, float time)
		{
			FieldObject fo = Get(id);
			if (fo == null)
			{
				return;
			}
			Place(fo, x, y, z);
			if (angle != Keep)
			{
				Turn(fo, angle, time);
			}
		}

		// The object's feet.
		public static Vector3 ObjectPosGet(int id)
		{
			FieldObject fo = Get(id);
			return fo != null ? fo.transform.position : Vector3.zero;
		}

		// Where the model is drawn: the feet raised by the object's height.
		public static Vector3 ObjectPosGet3D(int id)
		{
			FieldObject fo = Get(id);
			return fo != null ? fo.Model.transform.position : Vector3.zero;
		}

		public static Vector3 ObjectPosForwardGet(int id, float dist)
		{
			FieldObject fo = Get(id);
			return fo != null ? Forward(fo) * dist : Vector3.zero;
		}

		// Moves the model's height above the feet to high over time; a baseHigh other than 9999
		// also lifts the feet off the ground to that height.
		public static void ObjectPosHigh(int id, int baseHigh, float high, float time)
		{
			FieldObject fo = Get(id);
			if (fo == null)
			{
				return;
			}
			if (baseHigh != 9999)
			{
				fo.ground = false;
				Vector3 p = fo.transform.position;
				p.y = baseHigh;
				fo.transform.position = p;
			}
			if (time <= 0f)
			{
				fo.highMoving = false;
				SetHigh(fo, high);
				return;
			}
			fo.highFrom = fo.high;
			fo.highTo = high;
			fo.highTime = time;
			fo.highElapsed = 0f;
			fo.highMoving = true;
		}

		// The facing in degrees, 0 to 360.
		public static float ObjectAngleGet(int id)
		{
			FieldObject fo = Get(id);
			return fo != null ? fo.yaw : 0f;
		}

		// The facing that the object is turning to, or has.
		public static float ObjectAngleGetL(int id)
		{
			FieldObject fo = Get(id);
			if (fo == null)
			{
				return 0f;
			}
			return fo.turning ? fo.turnTo : fo.yaw;
		}

		public static bool ObjectIsMove(int id)
		{
			FieldObject fo = Get(id);
			return fo != null && (fo.moving || fo.highMoving);
		}

		public static bool ObjectIsRotate(int id)
		{
			FieldObject fo = Get(id);
			return fo != null && fo.turning;
		}

		// A turn asked for again while it runs or after it ended is not started anew; after this
		// the next ObjectPosSet turn is.
		public static void ObjectTurnLogInit(int id)
		{
			FieldObject fo = Get(id);
			if (fo != null)
			{
				fo.turnLog = float.NaN;
			}
		}

		// Moves the object by (x, y, z) over time; y 9999 keeps the height.
		public static void SetMovePos(int id, float x, float y, float z, float time)
		{
			FieldObject fo = Get(id);
			if (fo == null)
			{
				return;
			}
			Vector3 from = fo.transform.position;
			Vector3 to = new Vector3(from.x + x, y == Keep ? from.y : from.y + y, from.z + z);
			StartMove(fo, from, to, to, false, time);
		}

		// Jumps the object by (x, y, z) over time along an arc through (ofsX, deep, ofsZ) from its
		// start, reached halfway.
		public static void SetJumpMovePos(int id, float x, float y, float z, float ofsX, float deep, float ofsZ, float time)
		{
			FieldObject fo = Get(id);
			if (fo == null)
			{
				return;
			}
			Vector3 from = fo.transform.position;
			Vector3 to = new Vector3(from.x + x, from.y, from.z + z);
			if (y != Keep)
			{
				to.y = from.y + y;
			}
			else if (fo.ground)
			{
				to.y = Ground(to.x, to.z);
			}
			Vector3 mid = from + new Vector3(ofsX, deep, ofsZ);
			StartMove(fo, from, to, mid * 2f - (from + to) * 0.5f, true, time);
		}

		// The turn direction of the next turn that ObjectPosSet starts: 1 the positive way, 2 the
		// negative way, otherwise the shorter; bit 0x80 adds a whole turn.
		public static void SetMoveAngleAdd(int add)
		{
			moveAngleAdd = add;
		}

		public static void SetMoveAngleAddInit()
		{
			moveAngleAdd = 0;
		}

		// A locked object keeps its facing against ObjectPosSet; turn 0 also ends a turn at once.
		public static void SetDirLock(int id, bool dirlock, int turn = 1)
		{
			FieldObject fo = Get(id);
			if (fo == null)
			{
				return;
			}
			fo.dirLock = dirlock;
			if (turn == 0 && fo.turning)
			{
				Face(fo, fo.turnTo);
			}
		}

		// An object on the ground keeps its feet on the floor.
		public static void SetGroundFlag(int id, bool value)
		{
			FieldObject fo = Get(id);
			if (fo == null)
			{
				return;
			}
			fo.ground = value;
			SetFeet(fo, fo.transform.position);
		}

		public static bool GetIsGround(int id)
		{
			FieldObject fo = Get(id);
			if (fo == null || fo.jumping || fo.high != 0f)
			{
				return false;
			}
			return fo.ground || (fo == player && player.LiftID != 0);
		}

		// The player rides object id: it stands on its top and moves with it until it steps off.
		public static void SetPlayerLift(int id)
		{
			FieldObject lift = Get(id);
			if (player == null || lift == null || lift == player)
			{
				return;
			}
			player.LiftID = id;
			player.moving = player.jumping = false;
			Vector3 p = lift.transform.position;
			player.transform.position = new Vector3(p.x, LiftTop(lift), p.z);
		}

		public static void SetEventHit(bool on)
		{
			eventHit = on;
		}

		//------------------------------------------------------------------------
		// animation
		//------------------------------------------------------------------------
		// A trigger fires once; a state stays set until ObjectAnimeReset.
		public static void ObjectAnimeSet(int id, string anime, bool trg)
		{
			FieldObject fo = Get(id);
			if (fo == null)
			{
				return;
			}
			Animator an = fo.Model.GetComponent<Animator>();
			if (trg)
			{
				an.SetTrigger(anime);
			}
			else
			{
				an.SetBool(anime, true);
				fo.animeBools.Add(anime);
			}
		}

		public static void ObjectAnimeReset(int id)
		{
			FieldObject fo = Get(id);
			if (fo == null)
			{
				return;
			}
			Animator an = fo.Model.GetComponent<Animator>();
			foreach (string anime in fo.animeBools)
			{
				an.SetBool(anime, false);
			}
			fo.animeBools.Clear();
		}

		//------------------------------------------------------------------------
		// camera
		//------------------------------------------------------------------------
		// While the flag is set the game takes the camera pose from here; mode 1 sets the pose given.
		public static void CameraSetPosFlg(bool flg, int mode, Vector3? pos = null, Quaternion? rot = null)
		{
			camPosFlg = flg;
			if (mode != 0)
			{
				if (pos.HasValue)
				{
					camPos = pos.Value;
				}
				if (rot.HasValue)
				{
					camRot = rot.Value;
				}
			}
		}

		public static bool CameraGetPosFlg()
		{
			return camPosFlg;
		}

		public static Vector3 GetCameraPosition()
		{
			return camPos;
		}

		public static Quaternion GetCameraRotation()
		{
			return camRot;
		}

		// The camera follows object id, gliding from where it looks now over time.
		public static void SetCameraTarget(int id, float time = 0f)
		{
			if (id == camTarget)
			{
				return;
			}
			blendFrom = look;
			blendTime = time;
			blendElapsed = 0f;
			camTarget = id;
		}

		public static void CameraJmpTarget()
		{
			FieldObject t = Target();
			if (t != null)
			{
				look = t.Model.transform.position;
			}
			blendTime = 0f;
			Pose();
		}

		// Shifts the view by (x, y, z) / 60 over time.
		public static void SetCameraOffset(float x, float y, float z, float time)
		{
			Vector3 to = new Vector3(x, y, z) / 60f;
			if (time <= 0f)
			{
				camOffset = camOffsetTo = to;
				return;
			}
			if (to == camOffsetTo)
			{
				return;
			}
			camOffsetTo = to;
			camOffsetSpeed = (to - camOffset).magnitude / time;
		}

		public static bool IsCameraOffset()
		{
			return camOffset != camOffsetTo;
		}

		// The field of view in degrees; 60 is the normal distance.
		public static void SetCameraZoom(float fov)
		{
			camZoom = fov;
		}

		//------------------------------------------------------------------------
		// the frame
		//------------------------------------------------------------------------
		public static void Update()
		{
			if (!ActiveFlag)
			{
				return;
			}
			float dt = Time.deltaTime;
			if (UpdateFlag)
			{
				if (speed_max_cnt > 0)
				{
					speed_max_cnt--;
				}
				FieldObject lift = player != null && player.LiftID != 0 ? Find(player.LiftID) : null;
				Vector3 liftPos = lift != null ? lift.transform.position : Vector3.zero;
				foreach (FieldObject fo in new List<FieldObject>(objects.Values))
				{
					if (fo != null)
					{
						Step(fo, dt);
					}
				}
				if (lift != null)
				{
					Ride(lift, liftPos);
				}
				else if (player != null)
				{
					player.LiftID = 0;
				}
			}
			CameraStep(dt);
		}

		static void Step(FieldObject fo, float dt)
		{
			if (fo.moving)
			{
				fo.moveElapsed += dt;
				float t = Math.Min(1f, fo.moveElapsed / fo.moveTime);
				Vector3 p;
				if (fo.jumping)
				{
					float u = 1f - t;
					p = fo.moveFrom * (u * u) + fo.moveCtrl * (2f * u * t) + fo.moveTo * (t * t);
				}
				else
				{
					p = Vector3.Lerp(fo.moveFrom, fo.moveTo, t);
				}
				if (t >= 1f)
				{
					fo.moving = fo.jumping = false;
				}
				SetFeet(fo, p);
			}
			else
			{
				SetFeet(fo, fo.transform.position);
			}
			if (fo.turning)
			{
				fo.turnElapsed += dt;
				if (fo.turnElapsed >= fo.turnTime)
				{
					Face(fo, fo.turnTo);
				}
				else
				{
					SetYaw(fo, fo.turnFrom + fo.turnBy * fo.turnElapsed / fo.turnTime);
				}
			}
			if (fo.highMoving)
			{
				fo.highElapsed += dt;
				float t = Math.Min(1f, fo.highElapsed / fo.highTime);
				SetHigh(fo, fo.highFrom + (fo.highTo - fo.highFrom) * t);
				fo.highMoving = t < 1f;
			}
			if (fo.fading)
			{
				fo.alphaElapsed += dt;
				float t = Math.Min(1f, fo.alphaElapsed / fo.alphaTime);
				ApplyAlpha(fo, fo.alphaFrom + (fo.alphaTo - fo.alphaFrom) * t);
				fo.fading = t < 1f;
			}
		}

		static void Ride(FieldObject lift, Vector3 before)
		{
			Vector3 p = player.transform.position + (lift.transform.position - before);
			if (!Contains(lift, p))
			{
				player.LiftID = 0;
				return;
			}
			p.y = LiftTop(lift);
			player.transform.position = p;
		}

		static void CameraStep(float dt)
		{
			FieldObject t = Target();
			if (t != null)
			{
				Vector3 goal = t.Model.transform.position;
				if (blendTime > 0f)
				{
					blendElapsed += dt;
					look = Vector3.Lerp(blendFrom, goal, blendElapsed / blendTime);
					if (blendElapsed >= blendTime)
					{
						blendTime = 0f;
					}
				}
				else
				{
					look = Vector3.Lerp(look, goal, dt * CameraFollow);
				}
			}
			if (camOffset != camOffsetTo)
			{
				Vector3 d = camOffsetTo - camOffset;
				float step = camOffsetSpeed * dt;
				camOffset = d.magnitude <= step ? camOffsetTo : camOffset + d.normalized * step;
			}
			if (camPosFlg)
			{
				Pose();
			}
		}

		// The camera stands behind the view on the -z side, looking down at it.
		static void Pose()
		{
			float dist = Math.Max(0.5f, CameraDistance * camZoom / 60f);
			float pitch = CameraPitch * Mathf.Deg2Rad;
			Vector3 at = look + camOffset;
			camPos = at + new Vector3(0f, (float)Math.Sin(pitch) * dist, -(float)Math.Cos(pitch) * dist);
			camRot = Quaternion.LookRotation(at - camPos);
		}

		//------------------------------------------------------------------------
		// helpers
		//------------------------------------------------------------------------
		static GameObject Root()
		{
			if (root == null)
			{
				root = new GameObject("FieldManager");
				mapObj = Child(root, "Map");
				miniMap = Child(root, "MiniMap");
				miniMap.SetActive(false);
			}
			return root;
		}

		static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go;
		}

		static void BuildAreas(GameObject parent, MapData data)
		{
			for (int i = 0; i < data.areas.Length; i++)
			{
				MapArea a = data.areas[i];
				GameObject go = Child(parent, "Area" + i);
				go.transform.localPosition = new Vector3(a.x + a.width / 2f, a.y, a.z + a.depth / 2f);
				go.transform.localScale = new Vector3(a.width, 1f, a.depth);
			}
		}

		// The floor under (x, z): that of its area, else of the current area.
		static float Ground(float x, float z)
		{
			int i = GetMapArea(new Vector3(x, 0f, z));
			if (i < 0)
			{
				i = AreaID;
			}
			return i >= 0 && i < Map.areas.Length ? Map.areas[i].y : 0f;
		}

		static FieldObject Find(int id)
		{
			FieldObject fo;
			if (objects.TryGetValue(id, out fo) && fo != null)
			{
				return fo;
			}
			return null;
		}

		// As Find; the view object is made where the camera looks when first named.
		static FieldObject Get(int id)
		{
			FieldObject fo = Find(id);
			if (fo == null && id == ViewID)
			{
				fo = Make(ViewID, 0, ObjectID.None, new Vector3(look.x, Keep, look.z), 0f, Vector3.zero, Vector3.one, Keep, -1, false, false);
			}
			return fo;
		}

		static FieldObject Target()
		{
			return camTarget >= 0 ? Get(camTarget) : null;
		}

		// height is gchr_h / 10: 999.9 (9999) is none, and from 10 up the model sinks below the
		// feet (15 gives -5).
		static FieldObject Make(int id, int image, ObjectID type, Vector3 pos, float angle, Vector3 collSize, Vector3 modelScale, float height,
			int charaType, bool collision, bool visible)
		{
			DeleteObject(id);
			GameObject go = Child(Root(), "Object" + id);
			FieldObject fo = type == ObjectID.Player ? go.AddComponent<PlayerObject>() : go.AddComponent<FieldObject>();
			fo.ID = id;
			fo.Image = image;
			fo.Type = type;
			fo.CharaType = charaType;
			fo.CollSize = collSize;
			fo.Collision = collision;
			fo.Model = MakeModel(go, image, modelScale, visible);
			fo.Shadow = Child(go, "Shadow");
			fo.Shadow.SetActive(visible);
			fo.ground = pos.y == Keep;
			SetFeet(fo, pos);
			Face(fo, angle);
			SetHigh(fo, height >= 999f ? 0f : (height >= 10f ? 10f - height : height));
			objects[id] = fo;
			return fo;
		}

		static GameObject MakeModel(GameObject parent, int image, Vector3 scale, bool visible)
		{
			GameObject model = Child(parent, "Model");
			model.transform.localScale = scale;
			model.AddComponent<Animator>();
			if (visible)
			{
				MeshRenderer r = model.AddComponent<MeshRenderer>();
				r.material = new Material(Shader.Find("Standard")) { name = "Model" + image };
			}
			return model;
		}

		static void Place(FieldObject fo, float x, float y, float z)
		{
			Vector3 p = fo.transform.position;
			if (x != Keep || z != Keep)
			{
				fo.moving = fo.jumping = false;
			}
			if (x != Keep)
			{
				p.x = x;
			}
			if (z != Keep)
			{
				p.z = z;
			}
			if (y != Keep)
			{
				p.y = y;
			}
			SetFeet(fo, p);
		}

		static void StartMove(FieldObject fo, Vector3 from, Vector3 to, Vector3 ctrl, bool jump, float time)
		{
			if (time <= 0f)
			{
				fo.moving = fo.jumping = false;
				SetFeet(fo, to);
				return;
			}
			fo.moveFrom = from;
			fo.moveTo = to;
			fo.moveCtrl = ctrl;
			fo.moveTime = time;
			fo.moveElapsed = 0f;
			fo.jumping = jump;
			fo.moving = true;
		}

		static void SetFeet(FieldObject fo, Vector3 p)
		{
			if (fo.ground && !fo.jumping && !(fo == player && player.LiftID != 0))
			{
				p.y = Ground(p.x, p.z);
			}
			fo.transform.position = p;
		}

		static void SetHigh(FieldObject fo, float high)
		{
			fo.high = high;
			fo.Model.transform.localPosition = new Vector3(0f, high, 0f);
		}

		static void Turn(FieldObject fo, float angle, float time)
		{
			if (fo.dirLock)
			{
				return;
			}
			float to = Norm(angle);
			if (fo.turnLog == to)
			{
				return;
			}
			fo.turnLog = to;
			float by = Norm(to - fo.yaw);
			if (by > 180f)
			{
				by -= 360f;
			}
			int add = moveAngleAdd;
			moveAngleAdd = 0;
			if ((add & 3) == 1 && by < 0f)
			{
				by += 360f;
			}
			else if ((add & 3) == 2 && by > 0f)
			{
				by -= 360f;
			}
			if ((add & 0x80) != 0)
			{
				by += by < 0f ? -360f : 360f;
			}
			if (time <= 0f || by == 0f)
			{
				Face(fo, to);
				return;
			}
			fo.turnFrom = fo.yaw;
			fo.turnBy = by;
			fo.turnTo = to;
			fo.turnTime = time;
			fo.turnElapsed = 0f;
			fo.turning = true;
		}

		static void Face(FieldObject fo, float angle)
		{
			fo.turning = false;
			SetYaw(fo, angle);
			fo.turnLog = fo.yaw;
		}

		// Yaw 0 faces -z, so the transform's forward is (sin yaw, 0, -cos yaw).
		static void SetYaw(FieldObject fo, float angle)
		{
			fo.yaw = Norm(angle);
			fo.transform.rotation = Quaternion.Euler(0f, 180f - fo.yaw, 0f);
		}

		static Vector3 Forward(FieldObject fo)
		{
			float r = fo.yaw * Mathf.Deg2Rad;
			return new Vector3((float)Math.Sin(r), 0f, -(float)Math.Cos(r));
		}

		static float Norm(float angle)
		{
			angle %= 360f;
			return angle < 0f ? angle + 360f : angle;
		}

		static void ApplyAlpha(FieldObject fo, float alpha)
		{
			fo.alpha = alpha;
			foreach (Renderer r in fo.Model.GetComponentsInChildren<Renderer>())
			{
				foreach (Material m in r.materials)
				{
					Color c = m.color;
					c.a = alpha;
					m.color = c;
				}
			}
		}

		static float LiftTop(FieldObject lift)
		{
			return lift.transform.position.y + lift.CollSize.y * 2f;
		}

		static bool Contains(FieldObject fo, Vector3 p)
		{
			Vector3 c = fo.transform.position;
			float dx = p.x - c.x;
			float dz = p.z - c.z;
			if (fo.SphereCol)
			{
				float r = Math.Max(fo.CollSize.x, fo.CollSize.z);
				return dx * dx + dz * dz <= r * r;
			}
			return Math.Abs(dx) <= fo.CollSize.x && Math.Abs(dz) <= fo.CollSize.z;
		}

		static bool Overlap(FieldObject a, FieldObject b)
		{
			Vector3 d = b.transform.position - a.transform.position;
			return Math.Abs(d.x) < a.CollSize.x + b.CollSize.x && Math.Abs(d.z) < a.CollSize.z + b.CollSize.z;
		}
	}
}

public partial class gameSystem
{
	public static int FieldManagerOn;
}
