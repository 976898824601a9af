using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using Xunit;

public class DownloadTests
{
	// The boot against the stand-in server: the version text's EVENT line grants its DATE count of
	// tickets, shown before the title menu; the ten parts are joined into the data file and
	// deleted, and the counter is saved as the build's date number; the dialog with the gauge shows
	// meanwhile.
	[Fact]
	public void TheBootDownloadsTheVersionTextAndTheDataParts() => Isolated.Run(typeof(DownloadTests), nameof(Download));

	static void Download()
	{
		string saves = Folder();
		using (DownloadServer server = new DownloadServer(Served("[START]\nEVENT=1\nDATE=3\n[END]\n", 1), FreePort())) {
			Host host = Boot(server.url, saves);
			Assert.Equal(8, host.Game.gameLibWork.gamPha);
			Assert.Equal(3, host.Game.GetTicket(host.Game.gameLibWork));
		}
		Assert.Contains("データをダウンロードしています", gauge);
		Assert.Equal(Enumerable.Range(1, 10).Select(i => (byte)i), File.ReadAllBytes(Path.Combine(saves, "data00.bin")));
		Assert.Empty(Directory.GetFiles(saves, "*.dat"));
		Assert.Equal(180329, BitConverter.ToInt32(File.ReadAllBytes(Path.Combine(saves, "savedata0")), 33));
	}

	// A download broken off after four parts resumes at the fifth: the parts on disk are kept and
	// joined with those fetched now.
	[Fact]
	public void AnUnfinishedDownloadResumesAtItsNextPart() => Isolated.Run(typeof(DownloadTests), nameof(Resume));

	static void Resume()
	{
		string saves = Folder();
		for (int i = 1; i <= 4; i++) Part(saves, i);
		byte[] sys = new byte[256];
		BitConverter.GetBytes(9004).CopyTo(sys, 33);
		File.WriteAllBytes(Path.Combine(saves, "savedata0"), sys);
		using (DownloadServer server = new DownloadServer(Served("[START]\n[END]\n", 5), FreePort())) {
			Assert.Equal(7, Boot(server.url, saves).Game.gameLibWork.gamPha);
		}
		Assert.Equal(Enumerable.Range(1, 10).Select(i => (byte)i), File.ReadAllBytes(Path.Combine(saves, "data00.bin")));
	}

	// A part that can't be written (a folder stands in its place) fails the download: the counter
	// stays at the four parts written before it, so the next try fetches that part again.
	[Fact]
	public void APartThatCannotBeWrittenIsNotCountedAsFetched() => Isolated.Run(typeof(DownloadTests), nameof(Unwritten));

	static void Unwritten()
	{
		string saves = Folder();
		Directory.CreateDirectory(Path.Combine(saves, "data00_005.dat"));
		using (DownloadServer server = new DownloadServer(Served("[START]\n[END]\n", 1), FreePort())) {
			Assert.Equal(7, Boot(server.url, saves).Game.gameLibWork.gamPha);
		}
		Assert.Equal(9004, BitConverter.ToInt32(File.ReadAllBytes(Path.Combine(saves, "savedata0")), 33));
	}

	// Joined parts that do not match the downloaded hash are not taken: the counter stays and the
	// title opens after the retries.
	[Fact]
	public void ADownloadNotMatchingItsHashIsNotTaken() => Isolated.Run(typeof(DownloadTests), nameof(Mismatch));

	static void Mismatch()
	{
		string saves = Folder(), served = Served("[START]\n[END]\n", 1);
		File.WriteAllBytes(Path.Combine(served, "data00_hs.bin"), new byte[16]);
		using (DownloadServer server = new DownloadServer(served, FreePort())) {
			Assert.Equal(7, Boot(server.url, saves).Game.gameLibWork.gamPha);
		}
		Assert.Equal(0, BitConverter.ToInt32(File.ReadAllBytes(Path.Combine(saves, "savedata0")), 33));
	}

	// With the server down the version text fails four times, a second apart; the boot then opens
	// the title without tickets and without the data.
	[Fact]
	public void WithTheServerDownTheBootGivesUpAndOpensTheTitle() => Isolated.Run(typeof(DownloadTests), nameof(ServerDown));

	static void ServerDown()
	{
		string saves = Folder();
		Host host = Boot("http://127.0.0.1:" + FreePort() + "/", saves);
		Assert.Equal(7, host.Game.gameLibWork.gamPha);
		Assert.Equal(0, host.Game.GetTicket(host.Game.gameLibWork));
		Assert.False(File.Exists(Path.Combine(saves, "data00.bin")));
	}

	// Boots with the download server at url until the boot has left phase 0 and the title has
	// drawn (at most 30 seconds), keeping the screen of the last frame that showed the gauge.
	static string gauge;

	static Host Boot(string url, string saves)
	{
		Environment.SetEnvironmentVariable("DOWNLOAD_URL", url);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", saves);
		Host host = new Host();
		host.Boot();
		Environment.SetEnvironmentVariable("DOWNLOAD_URL", null);
		DateTime end = DateTime.Now.AddSeconds(30);
		while (host.Game.gameLibWork.gamPha == 0 && DateTime.Now < end) {
			host.Run("wait 1");
			if (host.Game.gameLibWork.draw_gage_flg != 0) gauge = ScreenText.Read();
		}
		host.Run("wait 5");
		return host;
	}

	// A folder to serve: the version text, the data file's hash and its parts from first to the tenth.
	static string Served(string version, int first)
	{
		string served = Folder();
		File.WriteAllText(Path.Combine(served, "version.txt"), version);
		File.WriteAllBytes(Path.Combine(served, "data00_hs.bin"), MD5.HashData(Enumerable.Range(1, 10).Select(i => (byte)i).ToArray()));
		for (int i = first; i <= 10; i++) Part(served, i);
		return served;
	}

	// Part i of the data file holds the byte i.
	static void Part(string folder, int i) => File.WriteAllBytes(Path.Combine(folder, $"data00_{i:d3}.dat"), new byte[] { (byte)i });

	static string Folder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "download-test-" + Guid.NewGuid())).FullName;

	static int FreePort()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}
}
