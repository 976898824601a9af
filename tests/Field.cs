using System;
using System.IO;
using Xunit;

// A new game's first field through the host, as the player reaches it: the title's new game, the
// EULA agreed, the confirm, the hero's name and the map load; the opening event's two pages are
// left to the caller.
public static class Field
{
	public static Host NewGame()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "field-test-" + Guid.NewGuid()));
		Host host = new Host();
		host.Boot();
		Run(host, "wait 10", "tap 478 285", "wait 2", "tap 478 285", "wait 3", "tap 588 363", "wait 3", "tap 588 363", "wait 2", "tap 588 363", "wait 5",
			"type ユウ", "wait 2", "tap 278 345", "wait 3", "tap 278 340", "wait 40");
		return host;
	}

	// The field after the opening event's two pages.
	public static Host Entered()
	{
		Host host = NewGame();
		Run(host, "tap 480 300", "wait 5", "tap 480 300", "wait 5");
		return host;
	}

	public static void Run(Host host, params string[] lines)
	{
		foreach (string line in lines) host.Run(line);
	}
}
