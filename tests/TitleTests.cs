using System;
using System.IO;
using UnityEngine;
using Xunit;

// The tests share the process's environment and console: one runs at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TitleTests
{
	// Positions on the 960x640 screen: the title's rows are 300x48 at x 330 from y 262, one every
	// 54 (without a quick save: new game, load, options, help, store); the two answers of a
	// question are "yes" at x 535 and "no" at x 199, y 328.
	const string NewGame = "tap 480 286", Options = "tap 480 394", Yes = "tap 590 363", No = "tap 254 363";

	// The title as the player runs it: the boot reaches the title menu; the back key there asks to
	// end the game; a press on a choice moves the cursor there and a second press takes it; new
	// game asks for the EULA until it is agreed to, and not after; ending the game quits the
	// application.
	[Fact]
	public void TheTitleMenuLeadsToItsChoicesAndKeepsTheEulaInForce() => Isolated.Run(typeof(TitleTests), nameof(Title));

	static void Title()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "title-test-" + Guid.NewGuid()));
		Host host = new Host();
		host.Boot();
		gameSystem.GameLib app = host.Game.gameLibWork;

		host.Run("wait 10");
		Assert.Equal(7, app.gamPha);

		host.Run("back");
		host.Run("wait 3");
		Assert.Equal(3, app.game_end_flg);
		Press(host, No);
		host.Run("wait 3");
		Assert.Equal(0, app.game_end_flg);

		Press(host, NewGame);
		Assert.Equal(9, app.gamPha);
		Press(host, No);
		Assert.Equal(7, app.gamPha);

		Press(host, Options);
		Assert.Equal(7, app.gamPha);
		Assert.Equal(2, app.selNum);
		Press(host, Options);
		Assert.Equal(17, app.gamPha);
		host.Run("wait 2");
		host.Run("back");
		host.Run("wait 2");
		Assert.Equal(7, app.gamPha);

		Press(host, NewGame);
		Press(host, NewGame);
		Assert.Equal(9, app.gamPha);
		Press(host, Yes);
		Assert.Equal(57, app.gamPha);
		ReturnToTitle(host);
		Press(host, NewGame);
		Assert.Equal(57, app.gamPha);
		Assert.Equal(0, EngineLoop.exceptions);

		ReturnToTitle(host);
		host.Run("back");
		Press(host, Yes);
		Press(host, Yes);
		host.Run("wait 20");
		Assert.True(host.Quit);
	}

	// A press a moment after the screen changed, as a player's comes.
	static void Press(Host host, string tap)
	{
		host.Run("wait 2");
		host.Run(tap);
	}

	// The back key's question, answered yes; the fade ends at the title.
	static void ReturnToTitle(Host host)
	{
		host.Run("back");
		Press(host, Yes);
		Press(host, Yes);
		host.Run("wait 40");
	}
}
