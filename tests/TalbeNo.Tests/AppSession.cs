using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// The app keeps its state in static fields: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalbeNo.Tests
{
	/// <summary>
	/// The app on the phone stand-in, in a process of its own: a command in, the screen out.
	/// </summary>
	sealed class AppSession : IDisposable
	{
		readonly Process _process;

		public AppSession(string api, string dataHome)
		{
			var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Phone.dll"))
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true
			};
			start.Environment["SELRONEX_API"] = api;
			start.Environment["XDG_DATA_HOME"] = dataHome;
			_process = Process.Start(start);
			_process.ErrorDataReceived += (s, e) => { };
			_process.BeginErrorReadLine();
			Screen = Read();
		}

		/// <summary>
		/// What the phone showed at start.
		/// </summary>
		public string Screen { get; }

		public string Do(string command)
		{
			_process.StandardInput.WriteLine(command);
			return Read();
		}

		string Read()
		{
			var text = new StringBuilder();
			string line;
			while (!string.IsNullOrEmpty(line = _process.StandardOutput.ReadLine()))
				text.AppendLine(line);
			Assert.False(line == null, "the phone stopped:\n" + text);
			return text.ToString();
		}

		/// <summary>
		/// The number of the row whose line holds text.
		/// </summary>
		public static string Row(string screen, string text) => Numbers(screen, text).First();

		/// <summary>
		/// The number of the last tap target on the line that holds text (a row's thumb).
		/// </summary>
		public static string Thumb(string screen, string text) => Numbers(screen, text).Last();

		static string[] Numbers(string screen, string text) =>
			Regex.Matches(screen.Split('\n').First(l => l.Contains(text)), @"\[(\d+)\]").Select(m => m.Groups[1].Value).ToArray();

		public static string NewDataHome() => Directory.CreateTempSubdirectory("selronex-data").FullName;

		/// <summary>
		/// An address on this machine where nothing answers.
		/// </summary>
		public static string NoServer() => "http://127.0.0.1:" + FreePort();

		public static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public void Dispose()
		{
			if (!_process.HasExited)
			{
				_process.StandardInput.WriteLine("quit");
				if (!_process.WaitForExit(5000))
					_process.Kill();
			}
			_process.Dispose();
		}
	}

	/// <summary>
	/// The event API stand-in on a loopback port, serving a copy of its data file that a test may
	/// change; Restore puts the copy back.
	/// </summary>
	public sealed class EventsApi : IDisposable
	{
		public static readonly string Source = FindDataFile();
		readonly Process _process;
		readonly string _root = Directory.CreateTempSubdirectory("selronex-api").FullName;

		public EventsApi()
		{
			DataFile = Path.Combine(_root, "selronex.json");
			Restore();
			Url = "http://127.0.0.1:" + AppSession.FreePort();
			var start = new ProcessStartInfo("dotnet", new[] { Path.Combine(AppContext.BaseDirectory, "EventsApi.dll"), "--urls", Url, "--contentRoot", _root })
			{
				RedirectStandardOutput = true
			};
			start.Environment["Logging__LogLevel__Default"] = "Warning";
			_process = Process.Start(start);
			_process.OutputDataReceived += (s, e) => { };
			_process.BeginOutputReadLine();
			using (var client = new System.Net.Http.HttpClient())
				for (var i = 0; ; i++)
				{
					try
					{
						client.GetStringAsync(Url + "/selronex").Wait();
						break;
					}
					catch (AggregateException) when (i < 100)
					{
						Thread.Sleep(200);
					}
				}
		}

		public string Url { get; }

		public string DataFile { get; }

		public void Restore() => File.Copy(Source, DataFile, true);

		static string FindDataFile()
		{
			var dir = new DirectoryInfo(AppContext.BaseDirectory);
			while (!File.Exists(Path.Combine(dir.FullName, "stubs", "EventsApi", "selronex.json")))
				dir = dir.Parent;
			return Path.Combine(dir.FullName, "stubs", "EventsApi", "selronex.json");
		}

		public void Dispose()
		{
			_process.Kill();
			_process.Dispose();
			Directory.Delete(_root, true);
		}
	}

	[CollectionDefinition("app")]
	public class AppCollection : ICollectionFixture<EventsApi>
	{
	}
}
