using Xunit;

public class NewGameTests
{
	// A new game from the title, the EULA agreed: the confirm, the hero's name, the first map's
	// load, its opening message page by page (a tap each), and the field after it.
	[Fact]
	public void ANewGameReachesTheFieldThroughTheOpeningEvent() => Isolated.Run(typeof(NewGameTests), nameof(NewGame));

	static void NewGame()
	{
		Host host = Field.NewGame();
		gameSystem.GameLib app = host.Game.gameLibWork;
		Assert.Equal(13, app.gamPha);
		Assert.Equal(8, app.scr_hensu[299]);
		Assert.Equal("ユウ", NameInput.text);
		Assert.Contains("旅立ちの朝がきた。", ScreenText.Read());
		Assert.Equal(0, app.scr_flg[100]);

		Field.Run(host, "tap 480 300", "wait 5");
		Assert.Contains("まずは村を歩いてみよう。", ScreenText.Read());
		Field.Run(host, "tap 480 300", "wait 5");
		Assert.Equal(1, app.scr_flg[100]);
		Assert.Equal(0, app.scr_flg[36]);
		Assert.DoesNotContain("まずは", ScreenText.Read());

		Field.Run(host, "wait 30");
		Assert.Equal(13, app.gamPha);
		Assert.Equal(0, UnityEngine.EngineLoop.exceptions);
	}
}
