using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gatya
{
	public class Item
	{
		public int Rarity;
		public int ItemID;
		public string text;

		public Item(int rarity, int itemID)
		{
			Rarity = rarity;
			ItemID = itemID;
		}
	}

	// The results of a multi-draw: they play for a number of frames from StartAnimation, then lie
	// in a grid of COLUMNS per row that the game draws from GetResultPosX/Y, with select on one.
	public class Object : MonoBehaviour
	{
		const int COLUMNS = 6;
		// Top-left of each result's 96-pixel cell, 112 apart. The grid is centred 120 below the
		// centre it is asked about, which puts it in the result window the game frames at y 280
		// to 536 once the game has lifted it by 32.
		const int CELL = 96;
		const int PITCH = 112;
		const int GRID_Y = 120;

		List<Item> list = new List<Item>();
		int frames;
		int startFrame = -1;
		int selectIdx;

		// Set when the animation starts, so the press that started the draw is not read as a skip.
		public int key;
		public bool endFlag { get; private set; }

		public bool endAnimation => endFlag || (startFrame >= 0 && Time.frameCount - startFrame >= frames);

		public int select
		{
			get => selectIdx;
			set => selectIdx = Math.Max(0, Math.Min(value, list.Count - 1));
		}

		// x and y are where the draw plays on the screen; frames is how long it plays.
		public static Object Init(int x, int y, int frames)
		{
			GameObject go = new GameObject("Gatya");
			go.transform.localPosition = new Vector3(x, y, 0f);
			Object obj = go.AddComponent<Object>();
			obj.frames = frames;
			return obj;
		}

		public void SetItemList(Item item)
		{
			list.Add(item);
		}

		public List<Item> GetList()
		{
			return list;
		}

		public void StartAnimation()
		{
			startFrame = Time.frameCount;
			endFlag = false;
			key = 1;
			selectIdx = 0;
		}

		public void EndAnimation()
		{
			endFlag = true;
		}

		public void MoveUp()
		{
			if (selectIdx >= COLUMNS) selectIdx -= COLUMNS;
		}

		public void MoveDown()
		{
			if (selectIdx / COLUMNS < (list.Count - 1) / COLUMNS) select = selectIdx + COLUMNS;
		}

		public int GetResultPosX(int idx, int x)
		{
			int row = idx / COLUMNS;
			int n = Math.Min(COLUMNS, list.Count - row * COLUMNS);
			return x + ((idx % COLUMNS) * 2 - (n - 1)) * PITCH / 2 - CELL / 2;
		}

		public int GetResultPosY(int idx, int y)
		{
			int rows = (list.Count + COLUMNS - 1) / COLUMNS;
			return y + GRID_Y - (rows * PITCH - (PITCH - CELL)) / 2 + (idx / COLUMNS) * PITCH;
		}

		public void Destroy()
		{
			UnityEngine.Object.Destroy(gameObject);
		}
	}
}
