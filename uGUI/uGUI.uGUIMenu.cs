using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace uGUI
{
	// The status and growth-board screens, one character of Chara at a time. The game runs them
	// from menu_uGUIMenu_ctrl: it hands over flicks, calls Run once a frame, plays SoundID
	// (1 decide, 2 cursor) and asks OnBackButton on a back press. Keys are the game's joyTrg bits:
	// 1 up, 8 down, 128 left, 64 right, 1024 select. Texts are what the screen shows; a touch on a
	// row moves the cursor there, a touch on the row under the cursor selects it.
	public class uGUIMenu : uGUIObject
	{
		// Frames the page slides for when the shown character changes.
		const int SWIPE_FRAMES = 8;

		static uGUIMenu menu;
		static int swipe;
		static int swipeDir;

		public static List<CharaStatus> Chara;
		public static bool Enabled;
		public static bool KeyMode;
		// The side of the back button: true on the left.
		public static bool BackButtonFlag;
		public static int SoundID;

		// Set by a flick, cleared by a key: the last input to the menu was a touch.
		public static bool KeyLock { get; private set; }
		public static MenuID Page { get; private set; }
		public static int CharaIndex { get; private set; }
		public static int Cursor { get; private set; }

		public static string Name { get; private set; }
		public static int[] Param { get; private set; }
		// Status_TOP: Cursor 0 is the weapon, 1 to 3 the other slots; select opens the list of
		// what the character can put in that slot, and select in the list equips the row.
		public static WeaponData Weapon { get; private set; }
		public static ItemData[] Equip { get; private set; }
		public static List<WeaponData> Weapons { get; private set; }
		public static List<ItemData> Items { get; private set; }
		public static int ListCursor { get; private set; }
		// GrowthBoard_TOP: Cursor runs over the cells of the character's boards; select opens the
		// cell under it when the character's GP pay for it, and the cell's stat rises.
		public static int GP { get; private set; }
		public static int Boards { get; private set; }
		public static List<Node> Nodes { get; private set; }
		public static List<RebornData> Reborn { get; private set; }

		// The rows: the top one's centre, the step down and the height a touch takes.
		const int ROW_Y = 200, ROW_H = 50;
		static readonly string[] ParamName = { "HP", "MP", "STR", "VIT", "MND", "SPD" };

		public static bool ActiveFlag => menu;
		// The game draws its time and gold panel over the menu while no list is open.
		public static bool CockDrawFlag => menu && !ListOpen;
		public static bool SwaipeFlag => swipe > 0;

		static bool ListOpen => Weapons != null || Items != null;

		protected override void OnCreate()
		{
			menu = this;
			Enabled = false;
			SoundID = 0;
			KeyLock = false;
			swipe = 0;
			CharaIndex = 0;
			CloseList();
		}

		public static void ChangeMenu(MenuID id)
		{
			Page = id;
			Cursor = 0;
			swipe = 0;
			CloseList();
			Load();
		}

		public static void OnFlick(int dir)
		{
			KeyLock = true;
			Swipe(dir);
		}

		public static void Run()
		{
			if (swipe > 0)
			{
				if (--swipe == 0)
				{
					CharaIndex = (CharaIndex + swipeDir + Chara.Count) % Chara.Count;
					Cursor = 0;
					Load();
				}
				return;
			}
			if (!Enabled) return;
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch t = Input.GetTouch(i);
				int row = (int)(Screen.height - t.position.y - ROW_Y + ROW_H / 2) / ROW_H;
				if (t.phase != TouchPhase.Began || Screen.height - t.position.y < ROW_Y - ROW_H / 2 || row >= Rows) continue;
				KeyLock = true;
				if (row == RowCursor) Decide();
				else Move(row - RowCursor);
				return;
			}
			long key = Glb.Wk.game_system.gameLibWork.joyTrg;
			if ((key & (1 | 8 | 64 | 128 | 1024)) == 0) return;
			KeyLock = false;
			if ((key & 1024) != 0) Decide();
			else if ((key & 1) != 0) Move(-1);
			else if ((key & 8) != 0) Move(1);
			else if ((key & 128) != 0) Swipe(-1);
			else Swipe(1);
		}

		// True when the menu closes; with a list open, back closes the list only.
		public static bool OnBackButton()
		{
			if (ListOpen)
			{
				CloseList();
				return false;
			}
			return true;
		}

		public static void Delete()
		{
			if (menu) Destroy(menu.gameObject);
			menu = null;
			Enabled = false;
			swipe = 0;
			CloseList();
		}

		// dir > 0 shows the next character, dir < 0 the one before.
		static void Swipe(int dir)
		{
			if (!Enabled || ListOpen || swipe > 0 || Chara.Count < 2) return;
			swipeDir = dir > 0 ? 1 : -1;
			swipe = SWIPE_FRAMES;
			SoundID = 2;
		}

		// The cursor of the rows shown: the open list's, else the page's.
		static int RowCursor => ListOpen ? ListCursor : Cursor;

		static int Rows => Weapons != null ? Weapons.Count : Items != null ? Items.Count : Page == MenuID.Status_TOP ? 4 : Nodes.Count;

		static void Move(int d)
		{
			int rows = Rows;
			if (rows == 0) return;
			if (ListOpen) ListCursor = (ListCursor + d + rows) % rows;
			else Cursor = (Cursor + d + rows) % rows;
			SoundID = 2;
		}

		static void Decide()
		{
			gameSystem game = Glb.Wk.game_system;
			int chr = Chara[CharaIndex].ID;
			if (Page == MenuID.GrowthBoard_TOP)
			{
				Node node = Nodes.Count > 0 ? Nodes[Cursor] : null;
				if (node == null || !game.OpenGrowthNode(chr, node)) return;
				CharaStatus c = Chara[CharaIndex];
				switch (node.Param)
				{
				case 0: c.MaxHP += node.Value; break;
				case 1: c.MaxMP += node.Value; break;
				case 2: c.STR += node.Value; break;
				case 3: c.VIT += node.Value; break;
				case 4: c.MND += node.Value; break;
				default: c.SPD += node.Value; break;
				}
				game.updateGrowthBoard(game.gameLibWork);
				Load();
				SoundID = 1;
				return;
			}
			if (!ListOpen)
			{
				// Read at once: the lists come from the game's shared have_item_list.
				if (Cursor == 0) Weapons = game.GetHaveWeapons(chr).ToList();
				else Items = game.GetHaveItems(chr, Cursor - 1).ToList();
				ListCursor = 0;
				SoundID = 1;
				return;
			}
			int count = Weapons != null ? Weapons.Count : Items.Count;
			if (count == 0) return;
			// Row 9999 is the remove entry.
			int id = Weapons != null ? Weapons[ListCursor].ID : Items[ListCursor].ID;
			game.SetEquip(chr, id, Cursor, id != 9999);
			CloseList();
			Load();
			SoundID = 1;
		}

		static void CloseList()
		{
			Weapons = null;
			Items = null;
			ListCursor = 0;
		}

		static void Load()
		{
			gameSystem game = Glb.Wk.game_system;
			gameSystem.GameLib app = game.gameLibWork;
			int chr = Chara[CharaIndex].ID;
			Name = game.GetName(app, chr);
			Param = game.GetParam(app, chr);
			if (Page == MenuID.Status_TOP)
			{
				Weapon = game.GetCharaWeapon(chr);
				Equip = Enumerable.Range(0, 3).Select(i => game.GetCharaItem(chr, i)).ToArray();
			}
			else
			{
				GP = game.GetGP(chr);
				Boards = game.BoardOpenNum(app, chr);
				Nodes = game.GetGrowthBoard(chr);
				Reborn = game.GetRebornData(Nodes.Count > 0 ? Nodes[Cursor] : null);
			}
		}

		// What the screen shows, each text at its centre (x, y) on the 960x640 screen: the
		// character's name and figures, then the rows; the cursor's row is marked.
		public static List<(int x, int y, string text)> Texts()
		{
			List<(int, int, string)> texts = new List<(int, int, string)>();
			if (!menu || Param == null) return texts;
			texts.Add((480, 100, Name + "  Lv" + Param[0]));
			List<string> rows;
			if (Page == MenuID.GrowthBoard_TOP)
			{
				texts.Add((480, 150, "GP " + GP + "  HP " + Param[2] + "  MP " + Param[4] + "  STR " + Param[7] + "  VIT " + Param[8] + "  MND " + Param[10] + "  SPD " + Param[9]));
				rows = Nodes.Select(n => ParamName[n.Param] + "+" + n.Value + "  " + n.GP + "GP" + (n.Open ? "  済" : "")).ToList();
			}
			else
			{
				texts.Add((480, 150, "HP " + Param[1] + "/" + Param[2] + "  MP " + Param[3] + "/" + Param[4] + "  ATK " + Param[5] + "  DEF " + Param[6]));
				rows = Weapons != null ? Weapons.Select(w => w.title).ToList()
					: Items != null ? Items.Select(it => it.title).ToList()
					: new[] { Weapon.title }.Concat(Equip.Select(it => it.title)).ToList();
			}
			for (int i = 0; i < rows.Count; i++)
			{
				texts.Add((480, ROW_Y + i * ROW_H, (i == RowCursor ? "▶" : "") + rows[i]));
			}
			return texts;
		}
	}
}
