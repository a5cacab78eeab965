// Stand-in for the Plugin.Share package, which no registry here serves. The share sheet is the
// phone's own: this one writes "share: <title>: <text>" to standard output and reports success.
using System;
using System.Threading.Tasks;

namespace Plugin.Share
{
	public class CrossShare
	{
		public static CrossShare Current { get; } = new CrossShare();

		public Task<bool> Share(string message, string title)
		{
			Console.WriteLine("share: " + title + ": " + message);
			return Task.FromResult(true);
		}
	}
}
