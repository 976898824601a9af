using System;
using UnityEngine;
using Xunit;

// The field menu's other screens in a new game: the growth board (801,174), the monster book
// (システム (417,344), then 魔物図鑑 (769,209)), the farm (417,154), the weapons (287,344), the
// skills list from 作戦 (159,324) and スキル装備 (769,209); the quest board a clerk opens, the weapon
// workshop a smith opens; the message
// history off the menu; the trophies' counters.
public class ScreensTests
{
	static gameSystem.GameLib Open(Host host)
	{
		Field.Run(host, "key Menu", "wait 5");
		return host.Game.gameLibWork;
	}

	// The villager's reward for quest 463 (accepted at the clerk) gives 2 GP. One opens the MP cell:
	// MP max rises by its 10 and the cell shows as open; the STR cell, 2 GP, is refused with one
	// left, and an open cell is not bought twice.
	[Fact]
	public void GpSpentOnAGrowthBoardCellRaisesTheMembersStat() => Isolated.Run(typeof(ScreensTests), nameof(GrowthBoard));

	static void GrowthBoard()
	{
		Host host = Field.Entered();
		Field.Run(host, "key UpArrow 10", "wait 3", "key RightArrow 20", "wait 3", "key UpArrow 2", "wait 5", "tap 776 498", "wait 10", "tap 147 322", "wait 5", "tap 332 333", "wait 5",
			"tap 480 300", "wait 8", "back", "wait 8", "key DownArrow 2", "wait 5", "tap 776 498", "wait 10", "tap 480 300", "wait 10");
		gameSystem.GameLib app = Open(host);
		Field.Choose(host, 801, 174);
		Assert.Contains("GP 2  HP 51  MP 7", ScreenText.Read());
		Field.Choose(host, 480, 250);
		Assert.Equal(17, Field.Call(host, "chr_para_get", app, 0, 9));
		Assert.Contains("GP 1  HP 51  MP 17", ScreenText.Read());
		Assert.Contains("▶MP+10  1GP  済", ScreenText.Read());
		host.Run("tap 480 250");
		host.Run("wait 5");
		Field.Choose(host, 480, 300);
		Assert.Equal(17, Field.Call(host, "chr_para_get", app, 0, 9));
		Assert.Equal(2, Field.Call(host, "chr_para_get", app, 0, 2));
		Assert.Equal(1, app.scr_hensu[26403]);
		Assert.Equal(0, EngineLoop.exceptions);
	}

	// The monster fought (the weak symbol above the tile left of the start) is listed in the book
	// by name, and counted once: ＮＥＷ検索 (232,541) shows it; its 出現場所 (568,541) shows where it
	// lives on the world map, and back returns to the book.
	[Fact]
	public void AMonsterMetIsListedInTheMonsterBook() => Isolated.Run(typeof(ScreensTests), nameof(MonsterBook));

	static void MonsterBook()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = host.Game.gameLibWork;
		Field.Run(host, "key LeftArrow 10", "key UpArrow 30", "wait 100");
		for (int i = 0; i < 20 && app.gamPha != 13; i++) Field.Run(host, "tap 900 210", "wait 30");
		Open(host);
		Field.Choose(host, 417, 344);
		Field.Choose(host, 769, 209);
		Field.Run(host, "tap 232 541", "wait 10");
		Assert.Contains("(734,123) モンスター8", ScreenText.Read());
		Assert.DoesNotContain("モンスター9", ScreenText.Read());
		Assert.Equal(1, app.scr_hensu[3190]);
		Field.Run(host, "tap 568 541", "wait 10");
		Assert.Contains("(479,66) マップ" + app.zukan_monster_dat_tbl[5], ScreenText.Read());
		Field.Run(host, "back", "wait 10");
		Assert.Equal(0, app.zukan_jump_flg);
		Assert.DoesNotContain("(479,66)", ScreenText.Read());
		Assert.Equal(0, EngineLoop.exceptions);
	}

	// A leaf planted in the first plot grows on the clock; with the plot's start moved back a day
	// it is ready and a touch harvests its fruit.
	[Fact]
	public void ALeafPlantedInTheFarmIsHarvestedOnceItsTimeHasPassed() => Isolated.Run(typeof(ScreensTests), nameof(Farm));

	static void Farm()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = host.Game.gameLibWork;
		app.item_chk_cnt = 1;
		Field.Call(host, "item_chk", app, 25, 1);
		Open(host);
		Field.Choose(host, 417, 154);
		Assert.Contains("リーフを植える", ScreenText.Read());
		Field.Run(host, "tap 195 540", "wait 5", "tap 212 242", "wait 5");
		Field.Choose(host, 418, 333);
		Assert.Equal(25, app.scr_hensu[3201]);
		Assert.Equal(0, Field.Call(host, "item_get", app, 25));
		Assert.Contains("残り時間", ScreenText.Read());
		Field.Run(host, "tap 195 540", "wait 5");
		Assert.Contains("リーフ強化剤が足りません", ScreenText.Read());
		Field.Run(host, "tap 480 300", "wait 5");
		Assert.Equal(0, Field.Call(host, "item_get", app, 38));
		DateTime t = DateTime.UtcNow.AddDays(-1);
		short[] start = { (short)t.Year, (short)t.Month, (short)t.Day, (short)t.Hour, (short)t.Minute, (short)t.Second };
		for (int i = 0; i < 6; i++) app.scr_hensu[3210 + i * 3] = start[i];
		int fruit = app.scr_hensu[3207];
		Field.Run(host, "wait 2", "tap 195 540", "wait 5");
		Assert.Contains("収穫した！", ScreenText.Read());
		Assert.Equal(fruit, Field.Call(host, "item_get", app, 38));
		Assert.Equal(0, app.scr_hensu[3201]);
		Assert.Equal(0, EngineLoop.exceptions);
	}

	// The clerk (7,3) opens the quest board; the first quest accepted is refused a second time, and
	// the villager then gives its reward, three leaves, and marks it solved: the board drops it.
	[Fact]
	public void AMissionAcceptedOnTheBoardIsRewardedAndLeavesTheBoard() => Isolated.Run(typeof(ScreensTests), nameof(Mission));

	static void Mission()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = host.Game.gameLibWork;
		Field.Run(host, "key UpArrow 10", "wait 3", "key RightArrow 20", "wait 3", "key UpArrow 2", "wait 5", "tap 776 498", "wait 10");
		Assert.Contains("(147,322) 依頼463", ScreenText.Read());
		Field.Run(host, "tap 147 322", "wait 5", "tap 332 333", "wait 5");
		Assert.Contains("クエストを受けました。", ScreenText.Read());
		Assert.Equal(1, app.scr_flg[863]);
		Field.Run(host, "tap 480 300", "wait 5", "tap 147 322", "wait 5");
		Assert.Contains("このクエストはすでに受けています！", ScreenText.Read());
		Field.Run(host, "tap 480 300", "wait 8", "back", "wait 8");
		Assert.Equal(0, app.scr_hensu[3]);
		Field.Run(host, "key DownArrow 2", "wait 5", "tap 776 498", "wait 10", "tap 480 300", "wait 10");
		Assert.Equal(3, Field.Call(host, "item_get", app, 25));
		Assert.Equal(2, app.scr_flg[863]);
		Field.Run(host, "key UpArrow 2", "wait 5", "tap 776 498", "wait 10");
		Assert.Contains("(147,322) 依頼464", ScreenText.Read());
		Assert.Equal(0, EngineLoop.exceptions);
	}

	// 武器管理 lists the first group's weapons, the one equipped first and a weapon held; the held
	// weapon chosen twice is locked, and once more unlocked.
	[Fact]
	public void AWeaponChosenInTheWeaponListIsLocked() => Isolated.Run(typeof(ScreensTests), nameof(Weapons));

	static void Weapons()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = host.Game.gameLibWork;
		int idx = (int)Field.Call(host, "add_have_wep_item", app, 180, 2, new short[] { 0 });
		int work = (app.scr_hensu[1740 + idx] >> 8) & 255;
		Open(host);
		Field.Choose(host, 287, 344);
		Assert.Contains("武器管理", ScreenText.Read());
		Field.Choose(host, 360, 298);
		Assert.Contains("(217,225) アイテム100    (607,225) アイテム180", ScreenText.Read());
		Field.Choose(host, 607, 225);
		Assert.Equal(1, Field.Call(host, "get_wep_param", app, work, 14));
		host.Run("tap 607 225");
		host.Run("wait 5");
		Assert.Equal(0, Field.Call(host, "get_wep_param", app, work, 14));
		Assert.Equal(0, EngineLoop.exceptions);
	}

	// The smith (9,3) opens the weapon workshop, at the first talk with 300 and 5 of its materials; the
	// first custom row (240 and 1) puts its option on the equipped weapon's first slot and spends
	// them, and is refused with the 60 left; back closes the workshop and the smith's message goes on.
	[Fact]
	public void AWeaponCustomisedInTheWorkshopTakesItsOptionAndSpendsItsMaterials() => Isolated.Run(typeof(ScreensTests), nameof(Workshop));

	static void Workshop()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = host.Game.gameLibWork;
		Field.Run(host, "key UpArrow 10", "wait 3", "key RightArrow 40", "wait 3", "key UpArrow 2", "wait 5", "tap 776 498", "wait 10", "tap 480 300", "wait 10");
		Assert.Contains("武器工房", ScreenText.Read());
		Assert.Equal(300, app.scr_hensu[3575]);
		Field.Run(host, "tap 622 31", "wait 5");
		Field.Choose(host, 360, 298);
		Field.Choose(host, 612, 228);
		Field.Run(host, "tap 354 408", "wait 5");
		Field.Choose(host, 418, 333);
		int work = app.scr_hensu[1734];
		Assert.Equal(1, Field.Call(host, "get_wep_param", app, work, 10));
		Assert.Equal(1, Field.Call(host, "get_wep_param", app, work, 2));
		Assert.Equal(60, app.scr_hensu[3575]);
		Assert.Equal(4, app.scr_hensu[3576]);
		Field.Run(host, "tap 480 300", "wait 5");
		Field.Choose(host, 360, 298);
		Field.Choose(host, 612, 228);
		Assert.Equal(2, app.selEqu);
		Assert.Equal(0, app.selSys);
		Field.Run(host, "back", "wait 5", "back", "wait 5", "back", "wait 5");
		Assert.Contains("またどうぞ。", ScreenText.Read());
		Field.Run(host, "tap 480 300", "wait 10");
		Assert.Equal(0, app.scr_flg[36]);
		Assert.Equal(0, app.scr_hensu[276]);
		Assert.Equal(0, EngineLoop.exceptions);
	}

	// Every page shown goes into the history, the opening's second page too, left 5 frames after it
	// showed, and the villager's two pages under his name (\(N=14)), which his talk shows in the name
	// window, the narration under none; the history key opens it and back closes it.
	[Fact]
	public void TheHistoryHoldsEveryPageShown() => Isolated.Run(typeof(ScreensTests), nameof(History));

	static void History()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = host.Game.gameLibWork;
		for (int i = 0; i < 9; i++) Field.Run(host, "key RightArrow", "wait 1");
		Field.Run(host, "tap 776 498", "wait 12");
		Assert.Contains("(174,408) 村人", ScreenText.Read());
		Field.Run(host, "tap 480 300", "wait 12", "tap 480 300", "wait 12", "key Z", "wait 12");
		Assert.Equal(1, app.rireki_disp_flg);
		Assert.Contains("(204,69) 旅立ちの朝がきた。", ScreenText.Read());
		Assert.Contains("まずは村を歩いてみよう。", ScreenText.Read());
		Assert.Contains("(140,133) 村人", ScreenText.Read());
		Assert.Contains("やあ、旅の人。", ScreenText.Read());
		Assert.Contains("南の出口から洞窟へ行けるよ。", ScreenText.Read());
		Field.Run(host, "back", "wait 5");
		Assert.Equal(0, app.rireki_disp_flg);
		Assert.DoesNotContain("やあ、旅の人。", ScreenText.Read());
		Assert.Equal(0, EngineLoop.exceptions);
	}

	// The tenth weapon customised latches trophy 27 (10 of counter 1048), which marks the records.
	[Fact]
	public void ACounterPastItsMarkLatchesItsTrophy() => Isolated.Run(typeof(ScreensTests), nameof(Trophy));

	static void Trophy()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = host.Game.gameLibWork;
		for (int i = 0; i < 9; i++) Field.Call(host, "Update_Counter", app, 1048, 1);
		Assert.Equal(0, app.scr_flg[1730 + 27]);
		Assert.Equal(0, Field.Call(host, "rireki_trophy_chk", app));
		Field.Call(host, "Update_Counter", app, 1048, 1);
		Assert.Equal(1, app.scr_flg[1730 + 27]);
		Assert.Equal(0, app.scr_flg[1730 + 28]);
		Assert.Equal(1, Field.Call(host, "rireki_trophy_chk", app));
	}

	// The skill equip screen's left panel opens the member's skills; back returns to the panel.
	[Fact]
	public void TheSkillEquipScreenOpensTheSkillsAndBackReturnsToIt() => Isolated.Run(typeof(ScreensTests), nameof(Skills));

	static void Skills()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = Open(host);
		Field.Choose(host, 159, 324);
		Field.Choose(host, 769, 209);
		Field.Run(host, "key UpArrow", "wait 5", "key RightArrow", "wait 5");
		Assert.Contains("(144,37) 魔法・スキル", ScreenText.Read());
		Field.Run(host, "back", "wait 5");
		Assert.Equal("スキル装備", app.menu_title);
		Assert.Equal(2, app.selOptSta);
		Assert.Contains("未装備", ScreenText.Read());
		Assert.Equal(0, EngineLoop.exceptions);
	}

	// The status pages' weapon list names each held weapon by its item, not by its place in the list.
	[Fact]
	public void TheStatusPagesWeaponListNamesTheWeaponsHeld() => Isolated.Run(typeof(ScreensTests), nameof(StatusWeapons));

	static void StatusWeapons()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = host.Game.gameLibWork;
		Field.Call(host, "add_have_wep_item", app, 100, 2, new short[] { 0 });
		Open(host);
		Field.Choose(host, 673, 154);
		Field.Run(host, "tap 480 200", "wait 5");
		Assert.Contains("(480,250) アイテム100", ScreenText.Read());
		Assert.Equal(0, EngineLoop.exceptions);
	}
}
