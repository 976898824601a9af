using UnityEngine;
using Xunit;

// The first map's shopkeeper, a tile above the player's start, opens shop 1 (items 0, 1 and 5 at
// 20, 40 and 120 gold): walked up to and tapped, its message, then the shop's drum, whose select
// row is at (480,280): 買う there, 売る below it; in the buy list item 0 there and item 5 above it.
public class ShopTests
{
	static gameSystem.GameLib Open(Host host)
	{
		Field.Run(host, "key UpArrow 10", "wait 10", "tap 480 260", "wait 5", "tap 480 300", "wait 10");
		return host.Game.gameLibWork;
	}

	static int Gold(gameSystem.GameLib app) => (app.scr_hensu[308] & 0xffff) + app.scr_hensu[309] * 0x10000;

	[Fact]
	public void ABuyTakesGoldAndAddsTheItemOrIsRefusedAndASaleGivesGold() => Isolated.Run(typeof(ShopTests), nameof(BuyAndSell));

	static void BuyAndSell()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = Open(host);
		int gold = Gold(app);
		Assert.Contains("(479,280) 買う", ScreenText.Read());
		Field.Run(host, "tap 480 280", "wait 10", "tap 480 280", "wait 10");
		Assert.Equal(gold - 20, Gold(app));
		Assert.Equal(1, Field.Call(host, "item_get", app, 0));
		Assert.Contains("所持数　1", ScreenText.Read());
		Field.Run(host, "tap 480 220", "wait 5");
		Assert.Contains("ゴールドが足りません。", ScreenText.Read());
		Assert.Equal(gold - 20, Gold(app));
		Assert.Equal(0, Field.Call(host, "item_get", app, 5));
		Field.Run(host, "tap 480 300", "wait 10", "back", "wait 10", "tap 480 340", "wait 10");
		Assert.Contains("(479,280) アイテム0　10G", ScreenText.Read());
		Field.Run(host, "tap 480 280", "wait 10");
		Assert.Equal(gold - 10, Gold(app));
		Assert.Equal(0, Field.Call(host, "item_get", app, 0));
		Assert.Contains("(479,280) 買う", ScreenText.Read());
		Field.Run(host, "back", "wait 10");
		Assert.Equal(0, app.scr_hensu[301]);
		Assert.DoesNotContain("ショップ", ScreenText.Read());
		Assert.Equal(0, EngineLoop.exceptions);
	}

	// Refusals leave the gold and the bag: 売る with nothing held, and a buy of an item the bag holds
	// 99 of; after the shop closes the player walks again.
	[Fact]
	public void ASaleWithNothingHeldAndABuyIntoAFullBagAreRefused() => Isolated.Run(typeof(ShopTests), nameof(Refusals));

	static void Refusals()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = Open(host);
		int gold = Gold(app);
		Field.Run(host, "tap 480 340", "wait 5");
		Assert.Contains("売れる物を持っていません。", ScreenText.Read());
		Field.Run(host, "tap 480 300", "wait 10");
		Assert.Equal(1, app.shop_mode);
		Field.Call(host, "item_set", app, 0, 99);
		Field.Run(host, "tap 480 280", "wait 10", "tap 480 280", "wait 5");
		Assert.Contains("これ以上持てません。", ScreenText.Read());
		Assert.Equal(gold, Gold(app));
		Assert.Equal(99, Field.Call(host, "item_get", app, 0));
		Field.Run(host, "tap 480 300", "wait 10", "back", "wait 10", "back", "wait 10");
		int y = app.gchr_y[app.plyIdx];
		Field.Run(host, "key DownArrow 10", "wait 5");
		Assert.True(app.gchr_y[app.plyIdx] > y);
		Assert.Equal(0, EngineLoop.exceptions);
	}
}
