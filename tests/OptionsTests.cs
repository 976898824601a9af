using System;
using System.IO;
using Xunit;

public class OptionsTests
{
	// The help on the title (without a quick save, the fourth row), and on the help screen the
	// presses under the page that turn it back and forward.
	const string Help = "tap 480 448", PageBack = "tap 420 535", PageForward = "tap 830 535";

	// Options from the title, reached with the pad (its default confirm button, L): the BGM volume
	// turned down is saved at once and reaches the sound driver, a held key walks the rows, the
	// back key returns to the title menu, and the next start reads the volume back.
	[Fact]
	public void AnOptionChangedIsSavedAndReadByTheNextStart()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "options-test-" + Guid.NewGuid()));
		Isolated.Run(typeof(OptionsTests), nameof(Change));
		Isolated.Run(typeof(OptionsTests), nameof(Restart));
	}

	static void Change()
	{
		Host host = new Host();
		host.Boot();
		gameSystem.GameLib app = host.Game.gameLibWork;
		host.Run("wait 10");
		host.Run("key DownArrow");
		host.Run("key DownArrow");
		host.Run("key L");
		Assert.Equal(17, app.gamPha);

		host.Run("key LeftArrow");
		Assert.Equal(40, app.sys_save[2]);
		Assert.Equal(0.4f, Slb.SndDrv.bgm_vol);
		host.Run("key DownArrow 16");
		Assert.Equal(3, app.selOpt);
		host.Run("back");
		host.Run("wait 2");
		Assert.Equal(7, app.gamPha);
	}

	static void Restart()
	{
		Host host = new Host();
		host.Boot();
		host.Run("wait 10");
		Assert.Equal(40, host.Game.gameLibWork.sys_save[2]);
		Assert.Equal(0.4f, Slb.SndDrv.bgm_vol);
	}

	// Help from the title: the page turns forward and back by touch and stops at either end; the
	// back key returns to the title menu.
	[Fact]
	public void HelpPagesForwardAndBack() => Isolated.Run(typeof(OptionsTests), nameof(HelpPages));

	static void HelpPages()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "help-test-" + Guid.NewGuid()));
		Host host = new Host();
		host.Boot();
		gameSystem.GameLib app = host.Game.gameLibWork;
		host.Run("wait 10");
		host.Run(Help);
		host.Run("wait 2");
		host.Run(Help);
		host.Run("wait 2");
		Assert.Equal(14, app.gamPha);

		host.Run(PageForward);
		Assert.Equal(1, app.help_sub_idx);
		host.Run(PageForward);
		Assert.Equal(1, app.help_sub_idx);
		host.Run(PageBack);
		Assert.Equal(0, app.help_sub_idx);
		host.Run(PageBack);
		Assert.Equal(0, app.help_sub_idx);
		host.Run("back");
		host.Run("wait 2");
		Assert.Equal(7, app.gamPha);
	}
}
