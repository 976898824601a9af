using Xunit;

// The first map's jobs as the player reaches them (tests/Field.cs has the way from the title):
// field 8 holds the player at tile (5,5), the villager (7,5), the innkeeper (3,5), a chest (7,8)
// and a warp (5,10) to field 9, whose warp (3,6) leads to the world map. A tile is 60 pixels; the
// talk button is at (776,498).
public class FieldTests
{
	const string Talk = "tap 776 498", Page = "tap 480 300";

	// A drag on the pad (centred at (132,420)) walks the player that way, up to the villager who
	// stands in the way.
	[Fact]
	public void ADragOnThePadWalksThePlayer() => Isolated.Run(typeof(FieldTests), nameof(Walk));

	static void Walk()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = host.Game.gameLibWork;
		Field.Run(host, "drag 132 420 232 420 20");
		Assert.Equal(384, app.gchr_x[0]);
		Assert.Equal(300, app.gchr_y[0]);
	}

	// A tap on the villager walks the player to him and shows his message; the talk button facing
	// the innkeeper runs the inn: HP restored for 10 gold.
	[Fact]
	public void ATapOnAVillagerTalksAndTheInnHeals() => Isolated.Run(typeof(FieldTests), nameof(TalkAndInn));

	static void TalkAndInn()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = host.Game.gameLibWork;
		Field.Run(host, "tap 600 320", "wait 20");
		Assert.Contains("やあ、旅の人。", ScreenText.Read());
		Field.Run(host, Page, "wait 3", Page, "wait 3");
		Assert.Equal(0, app.scr_flg[36]);

		Field.Run(host, "key LeftArrow 40");
		Field.Call(host, "add_chr_hp", app, 0, -30);
		Field.Run(host, Talk, "wait 3");
		Assert.Contains("ひと晩10ゴールド", ScreenText.Read());
		Field.Run(host, Page, "wait 3", Page, "wait 3");
		Assert.Equal(51, Field.Call(host, "chr_para_get", app, 0, 6));
		Assert.Equal(90, Field.Call(host, "sint_get", app, app.scr_hensu, 308));
	}

	// The chest gives its item once: a second open gives nothing.
	[Fact]
	public void TheChestGivesItsItemOnce() => Isolated.Run(typeof(FieldTests), nameof(Chest));

	static void Chest()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = host.Game.gameLibWork;
		Field.Run(host, "key DownArrow 20", "key RightArrow 20", "key DownArrow 2", Talk, "wait 3");
		Assert.Contains("アイテム73を手に入れた！", ScreenText.Read());
		Assert.Equal(1, Field.Call(host, "item_get", app, 73));
		Field.Run(host, "wait 10", Page, "wait 3");
		Assert.Equal(0, app.dialogFlg);
		Field.Run(host, Talk, "wait 3");
		Assert.DoesNotContain("手に入れた", ScreenText.Read());
		Assert.Equal(1, Field.Call(host, "item_get", app, 73));
	}

	// The warp at (5,10) loads field 9 with the player at its target, and field 9's warp the
	// world map, whose two visited points lead back into field 8.
	[Fact]
	public void WarpsLoadTheNextMapAndTheWorldMapEntersAField() => Isolated.Run(typeof(FieldTests), nameof(WarpAndWorld));

	static void WarpAndWorld()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = host.Game.gameLibWork;
		Field.Run(host, "key DownArrow 60", "wait 60");
		Assert.Equal(9, app.scr_hensu[299]);
		Assert.Equal(13, app.gamPha);
		Assert.Equal(180, app.gchr_x[0]);
		Assert.Equal(180, app.gchr_y[0]);

		Field.Run(host, "key DownArrow 40", "wait 60");
		Assert.Equal(41, app.gamPha);
		Assert.Contains("探索地選択", ScreenText.Read());
		Assert.Equal(2, app.mnuMax);
		Field.Run(host, "key RightArrow", "wait 3");
		Assert.Equal(1, app.menu_csr);
		Field.Run(host, "tap 49 179", "wait 3", "tap 49 179", "wait 3");
		Assert.Contains("マップ8へ移動しますか？", ScreenText.Read());
		Field.Run(host, "tap 418 333", "wait 3", "tap 418 333", "wait 60");
		Assert.Equal(13, app.gamPha);
		Assert.Equal(8, app.scr_hensu[299]);
		Assert.Equal(0, UnityEngine.EngineLoop.exceptions);
	}
}
