// Stand-in for the download server that the game fetches its version text, hash files and data
// parts from: it serves the files of one folder over HTTP on this machine's loopback address, a
// file by its name under the folder, and 404 for a name that is not there.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

public sealed class DownloadServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	readonly string folder;

	public DownloadServer(string folder, int port)
	{
		this.folder = Path.GetFullPath(folder);
		url = "http://127.0.0.1:" + port + "/";
		listener.Prefixes.Add(url);
		listener.Start();
		Task.Run(Serve);
	}

	// The base URL that the game's setting DOWNLOAD_URL takes.
	public string url { get; }

	async Task Serve()
	{
		while (true) {
			HttpListenerContext context;
			try {
				context = await listener.GetContextAsync();
			} catch (Exception) when (!listener.IsListening) {
				return;
			}
			_ = Task.Run(() => Answer(context));
		}
	}

	// Sends the file that the request names, or 404; a client that goes away before the end of
	// its file is told on the console.
	void Answer(HttpListenerContext context)
	{
		string path = Path.Combine(folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
		try {
			using (HttpListenerResponse response = context.Response) {
				if (!File.Exists(path)) {
					response.StatusCode = 404;
					return;
				}
				byte[] data = File.ReadAllBytes(path);
				response.ContentLength64 = data.Length;
				response.OutputStream.Write(data, 0, data.Length);
			}
		} catch (Exception e) when (e is HttpListenerException || e is IOException) {
			Console.Error.WriteLine("download server: " + path + ": " + e.Message);
		}
	}

	public void Dispose() { listener.Close(); }
}
