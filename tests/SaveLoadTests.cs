using System;
using System.IO;
using UnityEngine;
using Xunit;

// Save and load: the field menu's システム (417,344), セーブ (188,207); the slot list's button
// (478,425); the title's ロード (478,339, no resume slot).
public class SaveLoadTests
{
	const string Button = "tap 478 425";

	// A new game's field, past its opening event (flag 100), saved to slot 1; then the player walks
	// on and the flag is cleared in memory, the game returns to the title, and slot 1 loaded there
	// brings back field 8, the saved position and the flag.
	[Fact]
	public void ASlotSavedOnTheFieldLoadsFromTheTitle() => Isolated.Run(typeof(SaveLoadTests), nameof(SaveAndLoad));

	static void SaveAndLoad()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = host.Game.gameLibWork;
		Field.Run(host, "key RightArrow 10", "wait 5", "key Menu", "wait 5");
		Field.Choose(host, 417, 344);
		Field.Choose(host, 188, 207);
		Assert.Contains("セーブをする", ScreenText.Read());
		int x = app.gchr_x[app.plyIdx], y = app.gchr_y[app.plyIdx];
		Field.Run(host, Button, "wait 5");
		Assert.Contains("セーブしました。", ScreenText.Read());
		Assert.Equal(59818, new FileInfo(Path.Combine(Application.persistentDataPath, "savedata2")).Length);
		Field.Run(host, "tap 480 300", "wait 10", "back", "wait 5", "back", "wait 5", "back", "wait 5", "key LeftArrow 20", "wait 5");
		Assert.NotEqual(x, app.gchr_x[app.plyIdx]);
		app.scr_flg[100] = 0;
		Field.Run(host, "back", "wait 5", "tap 588 363", "wait 5", "tap 588 363", "wait 40");
		Assert.Equal(7, app.gamPha);

		Field.Choose(host, 478, 339);
		Assert.Contains("マップ8", ScreenText.Read());
		Field.Run(host, Button, "wait 60");
		Assert.Equal(13, app.gamPha);
		Assert.Equal(8, app.scr_hensu[299]);
		Assert.Equal(x, app.gchr_x[app.plyIdx]);
		Assert.Equal(y, app.gchr_y[app.plyIdx]);
		Assert.Equal(1, app.scr_flg[100]);
		Assert.Equal(0, EngineLoop.exceptions);
	}

	// A slot that holds a game is written only after the question (yes (418,333), no (418,585)) is
	// answered yes.
	[Fact]
	public void OverwritingASlotAsksFirst() => Isolated.Run(typeof(SaveLoadTests), nameof(Overwrite));

	static void Overwrite()
	{
		Host host = Field.Entered();
		gameSystem.GameLib app = host.Game.gameLibWork;
		string file = Path.Combine(Application.persistentDataPath, "savedata2");
		Field.Run(host, "key Menu", "wait 5");
		Field.Choose(host, 417, 344);
		Field.Choose(host, 188, 207);
		Field.Run(host, Button, "wait 5", "tap 480 300", "wait 10");
		app.scr_flg[100] = 0;
		Field.Run(host, Button, "wait 5");
		Assert.Contains("このデータに上書きしますか？", ScreenText.Read());
		Field.Run(host, "tap 418 585", "wait 5");
		Assert.Equal(1, File.ReadAllBytes(file)[100]);
		Field.Run(host, Button, "wait 5", "tap 418 333", "wait 5");
		Assert.Contains("セーブしました。", ScreenText.Read());
		Assert.Equal(0, File.ReadAllBytes(file)[100]);
		Assert.Equal(0, EngineLoop.exceptions);
	}

	// The load from the title with no save: the empty slot's button is refused, and back returns to
	// the title.
	[Fact]
	public void AnEmptySlotIsNotLoaded() => Isolated.Run(typeof(SaveLoadTests), nameof(EmptySlot));

	static void EmptySlot()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "load-test-" + Guid.NewGuid()));
		Host host = Title();
		gameSystem.GameLib app = host.Game.gameLibWork;
		Assert.DoesNotContain("つづきから", ScreenText.Read());
		Field.Choose(host, 478, 339);
		Field.Run(host, "tap 588 363", "wait 5");
		Assert.Equal(21, app.gamPha);
		Assert.Contains("－－－－－－－－－－", ScreenText.Read());
		Field.Run(host, Button, "wait 10");
		Assert.Equal(21, app.gamPha);
		Field.Run(host, "back", "wait 5");
		Assert.Equal(7, app.gamPha);
		Assert.Equal(0, EngineLoop.exceptions);
	}

	// The resume slot, written on the field as the lottery writes it (game_save 3), offers continue
	// at the next start, and continue enters the field where the game was saved.
	[Fact]
	public void ContinueEntersTheFieldOfTheResumeSlot()
	{
		Isolated.Run(typeof(SaveLoadTests), nameof(Resume));
		Isolated.Run(typeof(SaveLoadTests), nameof(Continue));
	}

	static void Resume()
	{
		Host host = Field.Entered();
		Field.Run(host, "key RightArrow 10", "wait 5");
		Field.Call(host, "game_save", host.Game.gameLibWork, 0L, 3);
	}

	static void Continue()
	{
		Host host = Title();
		gameSystem.GameLib app = host.Game.gameLibWork;
		Assert.Contains("(478,339) つづきから", ScreenText.Read());
		Field.Choose(host, 478, 339);
		Field.Run(host, "wait 60");
		Assert.Equal(13, app.gamPha);
		Assert.Equal(8, app.scr_hensu[299]);
		Assert.Equal(360, app.gchr_x[app.plyIdx]);
		Assert.Equal(1, app.scr_flg[100]);
		Assert.Equal(0, EngineLoop.exceptions);
	}

	static Host Title()
	{
		Host host = new Host();
		host.Boot();
		host.Run("wait 10");
		return host;
	}
}
