using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class StoreTests
{
	// Positions on the 960x640 screen: the title's new game and store choices, a question's yes, the intro's ＯＫ, the store's rows
	// (lottery, full game) and the first button of a two-button page, the lottery's next-page
	// arrow, its single draw, the question's yes and its other answer, the draw's skip button.
	const string NewGame = "tap 480 286", Agree = "tap 590 363", Store = "tap 480 501", Ok = "tap 478 460", Lottery = "tap 478 341", FullGame = "tap 478 411",
		Buy = "tap 478 411", NextPage = "tap 856 226", Draw = "tap 328 474", Yes = "tap 418 333", No = "tap 418 585", Skip = "tap 819 130";

	// The store from the title, with a new game begun: asking to buy the full game goes to the store stand-in, which
	// answers unpaid, so the trial stays and no points come; a draw on the lottery's second page
	// with the one premium ticket that the system save holds grants its prize and spends the
	// ticket; the next draw, with no ticket and no SEP, is refused.
	[Fact]
	public void TheStoreKeepsTheTrialAndDrawsOnlyWhatIsPaid() => Isolated.Run(typeof(StoreTests), nameof(Body));

	static void Body()
	{
		string dir = Path.Combine(Path.GetTempPath(), "store-test-" + Guid.NewGuid());
		Directory.CreateDirectory(dir);
		byte[] sys = new byte[256];
		sys[156] = 23 + 1;
		File.WriteAllBytes(Path.Combine(dir, "savedata0"), sys);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try {
			Host host = OpenStore();
			gameSystem.GameLib app = host.Game.gameLibWork;

			Press(host, FullGame);
			Press(host, FullGame);
			Press(host, Buy);
			host.Run("wait 5");
			Assert.Contains("priritec_point_buy", log.ToString());
			Assert.Equal(0, Field<int>(host, "kakin_req_flg"));
			Assert.True(Field<bool>(host, "kakin_taiken_flg"));
			Assert.Equal(0, app.kakin_hensu[0] | app.kakin_hensu[1]);
			Assert.Equal(0, app.selSys);

			Press(host, Lottery);
			Press(host, Lottery);
			Press(host, NextPage);
			Assert.Equal(1, host.Game.GetTicket(app));
			int held = Weapons(host, app);
			Press(host, Draw);
			Press(host, Yes);
			Assert.Equal(5, app.selItm);
			Assert.Equal(0, host.Game.GetTicket(app));
			Assert.True(File.Exists(Path.Combine(dir, "savedata5")));
			Assert.Equal(held + app.generate_data[3], Weapons(host, app));
			Press(host, Skip);
			host.Run("screen");
			Assert.Contains("を手に入れました！", log.ToString());
			Assert.DoesNotContain(Field<string[]>(host, "item_nam_tbl")[469] + "を", log.ToString());
			Press(host, "tap 480 320");

			Press(host, "back");
			Press(host, Draw);
			Press(host, Yes);
			Assert.Equal(0, app.selItm);
			Assert.Equal("所持しているSEPが足りません！", app.diaStr);
			Assert.Equal(0, EngineLoop.exceptions);
		} finally {
			Console.SetOut(console);
		}
	}

	// The lottery's first page (weapons, with premium tickets) and third (ふくびき, with its tickets,
	// item 479) draw what the tiers of gatya_rare_tbl[0] name, three times over, each result
	// naming the weapon drawn.
	[Fact]
	public void TheFirstPageDrawsWithPremiumTickets() => Isolated.Run(typeof(StoreTests), nameof(FirstPage));

	static void FirstPage() => DrawThrice(0, host => host.Game.GetTicket(host.Game.gameLibWork));

	[Fact]
	public void TheThirdPageDrawsWithLotteryTickets() => Isolated.Run(typeof(StoreTests), nameof(ThirdPage));

	static void ThirdPage() => DrawThrice(2, host => global::Field.Call(host, "item_get", host.Game.gameLibWork, 479));

	static void DrawThrice(int page, Func<Host, object> tickets)
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "store-test-" + Guid.NewGuid()));
		Host host = OpenStore();
		gameSystem.GameLib app = host.Game.gameLibWork;
		// The tickets are granted here alone: the store stand-in sells none.
		global::Field.Call(host, "AddTicket", app, 3);
		global::Field.Call(host, "item_set", app, 479, 3);
		Press(host, Lottery);
		Press(host, Lottery);
		for (int i = 0; i < page; i++) Press(host, NextPage);
		Press(host, Draw);
		int held = Weapons(host, app);
		for (int i = 1; i <= 3; i++) {
			Press(host, Yes);
			Assert.Equal(5, app.selItm);
			Assert.Equal(3 - i, Convert.ToInt32(tickets(host)));
			Assert.Equal(held + i, Weapons(host, app));
			Press(host, Skip);
			Assert.Contains(Field<string[]>(host, "item_nam_tbl")[app.generate_data[0]], app.code_put_work_str[0]);
			Press(host, "tap 480 320");
		}
		Assert.Equal(0, EngineLoop.exceptions);
	}

	// After a ふくびき draw the result names the prize whole, centred and without a stray code; the
	// question to draw again labels its answers as what they do, and the way out spends no ticket.
	[Fact]
	public void AfterADrawTheResultNamesThePrizeAndTheWayOutSpendsNothing() => Isolated.Run(typeof(StoreTests), nameof(AfterADraw));

	static void AfterADraw()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "store-test-" + Guid.NewGuid()));
		Host host = OpenStore();
		gameSystem.GameLib app = host.Game.gameLibWork;
		global::Field.Call(host, "item_set", app, 479, 3);
		foreach (string tap in new[] { Lottery, Lottery, NextPage, NextPage, Draw, Yes, Skip }) Press(host, tap);
		string name = Regex.Escape(Field<string[]>(host, "item_nam_tbl")[app.generate_data[0]]);
		Assert.Matches(new Regex(@"^\(47\d,240\) " + name + @"(\+\d+)?$", RegexOptions.Multiline), ScreenText.Read());
		Press(host, "tap 480 320");
		Assert.Contains("(478,231) 続けて、挑戦しますか？", ScreenText.Read());
		Assert.Contains("(418,333) 挑戦する", ScreenText.Read());
		Press(host, No);
		Press(host, No);
		Assert.Equal(0, app.selItm);
		Assert.Equal(2, global::Field.Call(host, "item_get", app, 479));
		Assert.Equal(0, EngineLoop.exceptions);
	}

	// With no game begun the work holds no weapon list, which counts as full: a draw on the first
	// page shows the full list's screen, keeps the ticket and saves nothing; a tap returns to the page.
	[Fact]
	public void WithNoGameBegunADrawShowsTheFullListAndSpendsNothing() => Isolated.Run(typeof(StoreTests), nameof(NoGame));

	static void NoGame()
	{
		string dir = Path.Combine(Path.GetTempPath(), "store-test-" + Guid.NewGuid());
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
		Host host = new Host();
		host.Boot();
		gameSystem.GameLib app = host.Game.gameLibWork;
		host.Run("wait 10");
		global::Field.Call(host, "AddTicket", app, 1);
		foreach (string tap in new[] { Store, Store, Ok, Lottery, Lottery, Draw, Yes }) Press(host, tap);
		Assert.Contains("(478,282) アイテムがいっぱいなので、これ以上", ScreenText.Read());
		Assert.Equal(1, host.Game.GetTicket(app));
		Assert.False(File.Exists(Path.Combine(dir, "savedata5")));
		Press(host, "tap 480 320");
		Assert.Equal(0, app.selItm);
		Assert.Equal(0, EngineLoop.exceptions);
	}

	// A new game begun (agreeing to the EULA), back to the title, the store opened and its intro taken.
	static Host OpenStore()
	{
		Host host = new Host();
		host.Boot();
		gameSystem.GameLib app = host.Game.gameLibWork;
		host.Run("wait 10");
		Press(host, NewGame);
		Press(host, Agree);
		Press(host, Agree);
		Assert.Equal(39, app.gamPha);
		host.Run("back");
		Press(host, Agree);
		Press(host, Agree);
		host.Run("wait 40");
		Press(host, Store);
		Press(host, Store);
		Assert.Equal(80, app.gamPha);
		Press(host, Ok);
		Assert.Equal(1, app.sys_save[47]);
		return host;
	}

	static void Press(Host host, string tap)
	{
		host.Run("wait 2");
		host.Run(tap);
		host.Run("wait 2");
	}

	// The weapons held: a draw adds its prize, generate_data[3] of it (item_chk_cnt).
	static int Weapons(Host host, gameSystem.GameLib app) =>
		(int)typeof(gameSystem).GetMethod("get_have_wep_num", BindingFlags.Instance | BindingFlags.NonPublic,
			new[] { typeof(gameSystem.GameLib) }).Invoke(host.Game, new object[] { app });

	static T Field<T>(Host host, string name) =>
		(T)typeof(gameSystem).GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic).GetValue(host.Game);
}
