// Runs the stand-in for the backend API and CDN on 127.0.0.1. Port: the first argument, else SERVER_PORT,
// else 8080. Data folder: SERVER_DATA, else data/ beside the executable. Point the app at it as its
// HTTP proxy (http_proxy=http://127.0.0.1:PORT).
using System;
using System.IO;
using System.Threading;

static class Program
{
	static void Main(string[] args)
	{
		string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SERVER_PORT") ?? "8080";
		string data = Environment.GetEnvironmentVariable("SERVER_DATA") ?? Path.Combine(AppContext.BaseDirectory, "data");
		var server = new StandInServer(data, int.Parse(port));
		server.Start();
		Console.WriteLine($"listening on 127.0.0.1:{server.Port}, data {data}");
		Thread.Sleep(Timeout.Infinite);
	}
}
