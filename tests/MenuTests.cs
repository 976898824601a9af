using System;
using UnityEngine;
using Xunit;

// The field menu of a new game: soft key 1 (the device's menu key) opens it on the field, a touch on
// an icon moves the cursor there and a second touch opens its screen, back closes a screen and then
// the menu. Icons: items (159,174), equipment (287,154), status (545,154), 作戦 (159,324).
public class MenuTests
{
	static gameSystem.GameLib Open(Host host)
	{
		host.Run("key Menu");
		host.Run("wait 5");
		return host.Game.gameLibWork;
	}

	static void Back(Host host, int times)
	{
		for (int i = 0; i < times; i++) {
			host.Run("back");
			host.Run("wait 3");
		}
	}

	[Fact]
	public void TheMenuOpensItsScreensAndBackClosesThemAndThenTheMenu() => Isolated.Run(typeof(MenuTests), nameof(OpenAndClose));

	static void OpenAndClose()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = Open(host);
		Assert.Equal(32, app.mnuFlg);
		Assert.Contains("メニュー", ScreenText.Read());
		Field.Choose(host, 545, 154);
		Assert.Contains("ステータス", ScreenText.Read());
		Assert.Contains("名前変更", ScreenText.Read());
		Assert.DoesNotContain("Ｎｏｗ Ｌｏａｄｉｎｇ", ScreenText.Read());
		Back(host, 1);
		Assert.Contains("メニュー", ScreenText.Read());
		Assert.DoesNotContain("名前変更", ScreenText.Read());
		Back(host, 1);
		Assert.Equal(0, app.mnuFlg);
		int x = app.gchr_x[app.plyIdx];
		host.Run("key RightArrow");
		host.Run("wait 30");
		Assert.True(app.gchr_x[app.plyIdx] > x);
		Assert.Equal(0, EngineLoop.exceptions);
	}

	// Item 0 heals 30% of the maximum HP: chosen in the list, then used on the member's panel.
	[Fact]
	public void AnItemUsedOnAMemberRestoresHp() => Isolated.Run(typeof(MenuTests), nameof(UseItem));

	static void UseItem()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = host.Game.gameLibWork;
		app.item_chk_cnt = 2;
		Field.Call(host, "item_chk", app, 0, 1);
		Field.Call(host, "add_chr_hp", app, 0, -30);
		Open(host);
		Field.Choose(host, 159, 174);
		Assert.Contains("アイテム0", ScreenText.Read());
		Field.Choose(host, 206, 242);
		Assert.NotEqual(0, app.mnuFlg & 128);
		host.Run("tap 460 600");
		host.Run("wait 3");
		Assert.Equal(36, Field.Call(host, "chr_para_get", app, 0, 6));
		Assert.Equal(1, Field.Call(host, "item_get", app, 0));
		Assert.Contains("36", ScreenText.Read());
		// the panel takes a touch near its right edge too
		host.Run("tap 550 600");
		host.Run("wait 3");
		Assert.Equal(51, Field.Call(host, "chr_para_get", app, 0, 6));
		Assert.Equal(0, Field.Call(host, "item_get", app, 0));
		Assert.Equal(0, app.mnuFlg & 128);
		Assert.Equal(0, EngineLoop.exceptions);
	}

	// Taking the weapon off in its slot's list (外す) lowers ATK on the screen; the armour bought at
	// shop 1 (item 220, the drum's row (480,400)), put on in the 防具 slot (174,469), raises DEF by 80.
	[Fact]
	public void EquippingChangesTheMembersStats() => Isolated.Run(typeof(MenuTests), nameof(Equip));

	static void Equip()
	{
		Host host = Field.Entered();
		Field.Run(host, "key UpArrow 10", "wait 10", "tap 480 260", "wait 5", "tap 480 300", "wait 10", "tap 480 280", "wait 10", "tap 480 400", "wait 10", "back", "wait 10", "back", "wait 10");
		gameSystem.GameLib app = Open(host);
		Field.Choose(host, 287, 154);
		Assert.Contains("(444,569) 12", ScreenText.Read());
		Field.Choose(host, 201, 279);
		Field.Choose(host, 178, 242);
		Assert.Equal(2, Field.Call(host, "chr_para_get", app, 0, 0));
		Assert.Contains("ATK    (449,569) 2 ", ScreenText.Read());
		Assert.Contains("DEF    (449,609) 2 ", ScreenText.Read());
		Field.Choose(host, 174, 469);
		Field.Choose(host, 217, 242);
		Assert.Equal(220, app.scr_hensu[522]);
		Assert.Contains("DEF    (444,609) 82", ScreenText.Read());
		Assert.Equal(0, EngineLoop.exceptions);
	}

	// The hero's first weapon, taken off, goes back among the held weapons: ユウ's おまかせ装備,
	// confirmed, puts it on again and ATK rises from 2 to 12.
	[Fact]
	public void BestEquipmentPutsTheWeaponTakenOffBackOn() => Isolated.Run(typeof(MenuTests), nameof(BestEquipment));

	static void BestEquipment()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = Open(host);
		Field.Choose(host, 287, 154);
		Field.Choose(host, 201, 279);
		Field.Choose(host, 178, 242);
		Assert.Contains("ATK    (449,569) 2 ", ScreenText.Read());
		Field.Choose(host, 588, 480);
		Assert.Contains("装備を最強にしますか？", ScreenText.Read());
		Field.Choose(host, 418, 333);
		Assert.Contains("装備を最強にしました。", ScreenText.Read());
		Assert.Contains("(201,279) アイテム100", ScreenText.Read());
		Assert.Contains("ATK    (444,569) 12", ScreenText.Read());
		Assert.Equal(100, app.scr_hensu[514]);
		Assert.Equal(0, EngineLoop.exceptions);
	}

	// 作戦, 隊列: a second member joined, the first is picked and put in the second's cell; the
	// order holds after the menu closes. 命令: the second tactic for the member holds too.
	[Fact]
	public void TheOrderAndTheTacticsChosenHoldAfterTheMenuCloses() => Isolated.Run(typeof(MenuTests), nameof(OrderAndTactics));

	static void OrderAndTactics()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = host.Game.gameLibWork;
		app.scr_hensu[270] = 1;
		Open(host);
		Field.Choose(host, 159, 324);
		Assert.Contains("隊列", ScreenText.Read());
		Field.Choose(host, 189, 209);
		host.Run("tap 275 240");
		host.Run("wait 3");
		host.Run("tap 455 240");
		host.Run("wait 3");
		Assert.Equal(1, app.scr_hensu[269]);
		Assert.Equal(0, app.scr_hensu[270]);
		Back(host, 1);
		Field.Choose(host, 480, 209);
		Assert.Contains("一括設定", ScreenText.Read());
		Field.Choose(host, 197, 279);
		Field.Choose(host, 600, 266);
		Back(host, 3);
		Assert.Equal(0, app.mnuFlg);
		Assert.Equal(1, app.scr_hensu[269]);
		Assert.Equal(1, app.scr_hensu[1013 + 1]);
		Assert.Equal(0, EngineLoop.exceptions);
	}
}
