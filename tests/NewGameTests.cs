using System;
using System.IO;
using UnityEngine;
using Xunit;

public class NewGameTests
{
	// A new game from the title, the EULA agreed: the confirm, the hero's name, the first map's
	// load, its opening message page by page (a tap each), and the field after it.
	[Fact]
	public void ANewGameReachesTheFieldThroughTheOpeningEvent() => Isolated.Run(typeof(NewGameTests), nameof(NewGame));

	static void NewGame()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "newgame-test-" + Guid.NewGuid()));
		Host host = new Host();
		host.Boot();
		gameSystem.GameLib app = host.Game.gameLibWork;
		foreach (string line in new[] { "wait 10", "tap 478 285", "wait 2", "tap 478 285", "wait 3", "tap 588 363", "wait 3", "tap 588 363", "wait 2", "tap 588 363", "wait 5" }) {
			host.Run(line);
		}
		Assert.Equal(39, app.gamPha);
		Assert.Equal(8, app.scr_hensu[299]);
		host.Run("type ユウ");
		foreach (string line in new[] { "wait 2", "tap 278 345", "wait 3", "tap 278 340", "wait 40" }) {
			host.Run(line);
		}
		Assert.Equal(13, app.gamPha);
		Assert.Contains("旅立ちの朝がきた。", ScreenText.Read());
		Assert.Equal(0, app.scr_flg[100]);

		host.Run("tap 480 300");
		host.Run("wait 5");
		Assert.Contains("まずは村を歩いてみよう。", ScreenText.Read());
		host.Run("tap 480 300");
		host.Run("wait 5");
		Assert.Equal(1, app.scr_flg[100]);
		Assert.Equal(0, app.scr_flg[36]);
		Assert.DoesNotContain("まずは", ScreenText.Read());

		int x = app.gchr_x[app.plyIdx];
		host.Run("key RightArrow");
		host.Run("wait 30");
		Assert.True(app.gchr_x[app.plyIdx] > x, "walked " + x + " -> " + app.gchr_x[app.plyIdx]);
		Assert.Equal(13, app.gamPha);
		Assert.Equal(0, EngineLoop.exceptions);
	}
}
