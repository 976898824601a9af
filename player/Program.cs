// Starts the game headless: dotnet run --project player -- [--frames N] [--script FILE]
// The script (or standard input) holds one command a line: tap X Y, drag X1 Y1 X2 Y2 [FRAMES],
// back, key NAME [FRAMES] (a Unity KeyCode, held FRAMES frames), type TEXT (into the open name field), wait N, screen (prints the text on the screen; the run ends
// with it too). Without --frames the run ends with the script; with
// --frames and no script, standard input is read only when it is redirected.
// dotnet run --project player -- --serve FOLDER [--port N] runs the stand-in download server
// instead, serving FOLDER at http://127.0.0.1:N/ (8080 by default) until it is stopped.
using System;
using System.IO;
using System.Threading;

public static class Program
{
	public static int Main(string[] args)
	{
		int frames = -1, port = 8080;
		TextReader script = null;
		string serve = null;
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--frames") frames = int.Parse(args[++i]);
			else if (args[i] == "--script") script = File.OpenText(args[++i]);
			else if (args[i] == "--serve") serve = args[++i];
			else if (args[i] == "--port") port = int.Parse(args[++i]);
			else { Console.Error.WriteLine("usage: player [--frames N] [--script FILE] | --serve FOLDER [--port N]"); return 2; }
		}
		if (serve != null) {
			using (DownloadServer server = new DownloadServer(serve, port)) {
				Console.WriteLine("serving " + serve + " at " + server.url);
				Thread.Sleep(Timeout.Infinite);
			}
		}
		if (script == null && (Console.IsInputRedirected || frames < 0)) script = Console.In;
		Host host = new Host();
		host.Boot();
		string line;
		while (script != null && !host.Quit && (line = script.ReadLine()) != null) host.Run(line);
		while (!host.Quit && host.Frame < frames) host.Step();
		if (!host.Quit) host.PrintScreen();
		Console.WriteLine(host.Quit ? "quit after " + host.Frame + " frames" : "stopped after " + host.Frame + " frames");
		return 0;
	}
}
