using System;
using Xunit;

// A battle of the first map, from the field through the host: walking into a symbol enemy starts
// it; from the tile left of the start, the weak monster above (cell 4,2) falls to the third attack
// command (900,210) and has struck the hero before it, the strong one below (cell 4,8) beats the
// party and brings the game-over menu.
public class BattleTests
{
	static gameSystem.GameLib Encounter(Host host, string key)
	{
		gameSystem.GameLib app = host.Game.gameLibWork;
		host.Run("key LeftArrow 10");
		for (int i = 0; i < 6 && app.gamPha == 13; i++) host.Run("key " + key + " 5");
		for (int i = 0; i < 100 && app.btl_pha != 2 && !app.zenmetu_flg; i++) host.Run("wait 2");
		return app;
	}

	static int Gold(Host host) => (int)Field.Call(host, "sint_get", host.Game.gameLibWork, host.Game.gameLibWork.scr_hensu, 308);

	static int Exp(Host host) => (int)Field.Call(host, "sint_get", host.Game.gameLibWork, host.Game.gameLibWork.scr_hensu, 808 + 2 * host.Game.gameLibWork.scr_hensu[269]);

	[Fact]
	public void AWonBattleAddsExpAndGoldAndReturnsToTheField() => Isolated.Run(typeof(BattleTests), nameof(Won));

	static void Won()
	{
		Host host = Field.Entered();
		int gold = Gold(host), exp = Exp(host);
		gameSystem.GameLib app = Encounter(host, "UpArrow");
		Assert.Equal(34, app.gamPha);
		Assert.Contains("通常攻撃", ScreenText.Read());
		for (int i = 0; i < 10 && app.btl_pha == 2; i++) {
			host.Run("tap 900 210");
			for (int j = 0; j < 100 && app.btl_pha != 2 && app.btl_pha != gameSystem.KEY_DIR_5; j++) host.Run("wait 2");
		}
		host.Run("wait 2");
		Assert.Contains("戦闘に勝利した！", ScreenText.Read());
		Assert.True(Gold(host) > gold);
		Assert.True(Exp(host) > exp);
		host.Run("tap 480 300");
		for (int i = 0; i < 60 && app.gamPha != 13; i++) host.Run("wait 2");
		Assert.Equal(13, app.gamPha);
		Assert.Equal(0, app.emy_active[0]);
		Assert.True((int)Field.Call(host, "chr_para_get", app, 0, 6) < (int)Field.Call(host, "chr_para_get", app, 0, 8));
	}

	[Fact]
	public void ALostBattleShowsTheGameOverMenuWhoseRetryRestoresTheStart() => Isolated.Run(typeof(BattleTests), nameof(Lost));

	static void Lost()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = Encounter(host, "DownArrow");
		Assert.True(app.zenmetu_flg);
		host.Run("wait 3");
		Assert.Contains("リトライする", ScreenText.Read());
		Field.Choose(host, 478, 347);
		for (int i = 0; i < 60 && (app.gamPha != 34 || app.btl_pha == 0); i++) host.Run("wait 1");
		Assert.False(app.zenmetu_flg);
		Assert.Equal(app.btl_chr_hp_max[0], app.btl_chr_hp[0]);
		Assert.Contains("があらわれた！", ScreenText.Read());
	}

	[Fact]
	public void ATalkWhoseMessageSetsBattleKeysStartsTheBattle() => Isolated.Run(typeof(BattleTests), nameof(Scripted));

	static void Scripted()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = host.Game.gameLibWork;
		Field.Run(host, "key RightArrow 10", "wait 3", "key DownArrow", "wait 3", "tap 776 498", "wait 10", "tap 480 300");
		for (int i = 0; i < 100 && app.btl_pha != 2; i++) host.Run("wait 2");
		Assert.Equal(34, app.gamPha);
		Assert.Equal(8, app.btl_emy_no[0]);
		Assert.Contains("通常攻撃", ScreenText.Read());
	}

	[Fact]
	public void AnItemChosenInBattleHealsItsTargetAndIsUsedUp() => Isolated.Run(typeof(BattleTests), nameof(Item));

	// Item 0 bought at the shop; the hero comes to the battle hurt (his HP at 10, as a battle
	// before would leave it) and uses it on himself from the item command (880,450): the list's row
	// (197,322) taken, then his window (876,185).
	static void Item()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = host.Game.gameLibWork;
		Field.Run(host, "key UpArrow 10", "wait 10", "tap 480 260", "wait 5", "tap 480 300", "wait 10", "tap 480 280", "wait 10", "tap 480 280", "wait 10", "back", "wait 10", "back", "wait 10");
		Assert.Equal(1, Field.Call(host, "item_get", app, 0));
		Field.Call(host, "sint_set2", app, app.scr_hensu, 394 + app.scr_hensu[269], 1115 + app.scr_hensu[269], 10);
		Encounter(host, "UpArrow");
		Assert.Equal(10, app.btl_chr_hp[0]);
		Field.Run(host, "tap 880 450", "wait 10");
		Assert.Contains("アイテム0", ScreenText.Read());
		Field.Run(host, "tap 197 322", "wait 3", "tap 197 322", "wait 10", "tap 876 185", "wait 2");
		Assert.Contains("アイテム0", ScreenText.Read());
		for (int i = 0; i < 50 && app.btl_pha != 5; i++) host.Run("wait 1");
		Assert.Equal(0, Field.Call(host, "item_get", app, 0));
		Assert.Equal(Math.Min(110, app.btl_chr_hp_max[0]), app.btl_chr_hp[0]);
	}

	[Fact]
	public void ASkillChosenInBattleCostsItsSpAndHitsTheEnemyChosen() => Isolated.Run(typeof(BattleTests), nameof(Skill));

	// The hero's skill 0 from the skill command (900,290): the list's row (197,322), then the
	// enemy area's window (876,487).
	static void Skill()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = Encounter(host, "UpArrow");
		int sp = app.btl_chr_sp[0], hp = app.btl_chr_hp[1];
		Field.Run(host, "tap 900 290", "wait 10");
		Assert.Contains("スキル0の説明", ScreenText.Read());
		Field.Run(host, "tap 197 322", "wait 10", "tap 876 487", "wait 2");
		for (int i = 0; i < 50 && app.btl_pha == 4; i++) host.Run("wait 1");
		Assert.Equal(sp - 4, app.btl_chr_sp[0]);
		Assert.True(app.btl_chr_hp[1] < hp);
	}

	[Fact]
	public void TheWeakMonstersConditionRecordUsesItsSkillOnAMember() => Isolated.Run(typeof(BattleTests), nameof(Think));

	// The weak monster's row of condition records (btl_mst_thk, set1_022 field 13) fires on its
	// second turn: its skill 0, named in the battle's message, strikes the hero; the battle goes on
	// to its end.
	static void Think()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = Encounter(host, "UpArrow");
		for (int i = 0; i < 300 && !ScreenText.Read().Contains("スキル0"); i++) host.Run(app.btl_pha == 2 ? "tap 900 210" : "wait 1");
		int hp = app.btl_chr_hp[0];
		Assert.Equal(2, app.btl_chr_turn[1]);
		for (int i = 0; i < 50 && app.btl_pha == 4; i++) host.Run("wait 1");
		Assert.True(app.btl_chr_hp[0] < hp);
		for (int i = 0; i < 300 && app.btl_pha != gameSystem.KEY_DIR_5; i++) host.Run(app.btl_pha == 2 ? "tap 900 210" : "wait 1");
		host.Run("wait 2");
		Assert.Contains("戦闘に勝利した！", ScreenText.Read());
	}
}
