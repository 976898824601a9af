using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

// The services that the field reaches: the notice of a story flag (400 and up) that a script
// changes, analytics events sent only while sys_save[48] allows them, and the field menu's share
// button (drawn while sys_save[72] is set) with its prompt, whose Twitter button (at (120..200,
// 376..456) with the blank art) opens the share URL.
public class ServiceTests
{
	const string Page = "tap 480 300", Talk = "tap 776 498";

	// The villager's message sets story flag 400 and sends analytics event 1.
	[Fact]
	public void AStoryFlagShowsItsNoticeAndAnalyticsFollowTheOption() => Isolated.Run(typeof(ServiceTests), nameof(NoticeAndAnalytics));

	static void NoticeAndAnalytics()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = host.Game.gameLibWork;
		Field.Run(host, "tap 600 320", "wait 20", Page, "wait 3", Page, "wait 3");
		Assert.Equal(1, app.scr_flg[400]);
		Assert.Contains("クエスト情報が更新されました。", ScreenText.Read());
		Assert.Empty(Analytics.events);
		Field.Run(host, "wait 120");
		Assert.DoesNotContain("クエスト情報", ScreenText.Read());

		// Again with analytics on: the event goes out, and the flag, already set, shows no notice.
		app.sys_save[48] = 1;
		Field.Run(host, Talk, "wait 3", Page, "wait 3", Page, "wait 3");
		Assert.Equal(new[] { "event1 {value=1}" }, Analytics.events);
		Assert.DoesNotContain("クエスト情報", ScreenText.Read());
	}

	// Without sys_save[72] there is no share button; with it a share opens the URL and gives the
	// day's three tickets, and a second share the same day gives none.
	[Fact]
	public void TheShareButtonOpensTheShareUrlAndGivesTheTicketsOncePerDay() => Isolated.Run(typeof(ServiceTests), nameof(Share));

	static void Share()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = host.Game.gameLibWork;
		app.sys_save[72] = 0;
		Field.Run(host, "key Menu", "wait 5", "tap 478 445", "wait 5");
		Assert.DoesNotContain("シェアする", ScreenText.Read());
		Assert.DoesNotContain("シェアしてみませんか", ScreenText.Read());

		app.sys_save[72] = 1;
		Field.Run(host, "wait 2", "tap 478 445", "wait 10");
		Assert.Contains("冒険の内容を皆とシェアしてみませんか？", ScreenText.Read());
		Field.Run(host, "tap 160 410", "wait 5");
		Assert.Single(Application.openedURLs);
		Assert.StartsWith("https://twitter.com/intent/tweet?&text=", Application.openedURLs[0]);
		Assert.EndsWith("http%3a%2f%2fshare.example%2fja", Application.openedURLs[0]);
		Assert.Contains("３枚を手に入れた！", ScreenText.Read());
		Assert.Equal(3, Field.Call(host, "item_get", app, 479));

		Field.Run(host, Page, "wait 20", "tap 478 445", "wait 10", "tap 160 410", "wait 5");
		Assert.Equal(2, Application.openedURLs.Count);
		Assert.DoesNotContain("手に入れた", ScreenText.Read());
		Assert.Equal(3, Field.Call(host, "item_get", app, 479));
		Assert.Equal(0, EngineLoop.exceptions);
	}
}
