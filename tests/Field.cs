using System;
using System.IO;
using System.Reflection;
using Xunit;

// A new game's first field through the host, as the player reaches it: the title's new game, the
// EULA agreed, the confirm, the hero's name and the map load; Entered also pages through the
// opening event, to the free field.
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

	// Runs one of the game's own methods on the host's game.
	public static object Call(Host host, string name, params object[] args)
	{
		foreach (MethodInfo m in typeof(gameSystem).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)) {
			if (m.Name == name && m.GetParameters().Length == args.Length) return m.Invoke(host.Game, args);
		}
		throw new MissingMethodException(name);
	}

	// A touch on a choice: the first moves the cursor there, the second takes it.
	public static void Choose(Host host, int x, int y)
	{
		host.Run("tap " + x + " " + y);
		host.Run("wait 3");
		host.Run("tap " + x + " " + y);
		host.Run("wait 5");
	}
}
