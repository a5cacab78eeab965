/*
 * Drives the app end to end: each test starts an AppSession, a phone process fed by the shared
 * EventsApi fixture, then sends commands and asserts on the text screens that come back. Most
 * tests use a fresh data home, so nothing saved by another test is read. The offline test reuses
 * one data home and then points the app at a port where nothing answers. Tap numbers are taken
 * from a screen's text and stay valid while the same list is shown, because each screen numbers
 * its targets afresh in the same order.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace TalbeNo.Tests
{
	/// <summary>
	/// One test a job of ../shared/JOBS.md, run as a person uses the app on the phone stand-in.
	/// </summary>
	[Collection("app")]
	public class JobTests
	{
		/// <summary>
		/// One API process serves every test in the app collection; only its data file is put back
		/// between tests.
		/// </summary>
		readonly EventsApi _api;

		public JobTests(EventsApi api)
		{
			_api = api;
			// Tests rewrite the served file to check refreshing, so the original payload is copied
			// back before each one.
			_api.Restore();
		}

		/// <summary>
		/// Throws InvalidOperationException when no line holds the text, which fails the test
		/// there.
		/// </summary>
		internal static string Line(string screen, string text) => screen.Split('\n').First(l => l.Contains(text));

		[Fact]
		public void StartListsTheFeedAndPullFetchesAgain()
		{
			using var app = new AppSession(_api.Url, AppSession.NewDataHome());

			Assert.Contains("tabs: *Social | Program | Speakers | Partners | About", app.Screen);
			// A running activity indicator would show as loading; the feed must already be in
			// place on the first screen.
			Assert.DoesNotContain("loading", app.Screen);
			// The leading bracket ends the row's tap number; the age is matched loosely because it
			// depends on when the test runs.
			Assert.Matches(@"\] https://images.events.example/profiles/selronex.png \| SelroNex \| .+ ago \| via Twitter \| https://images.events.example/media/program.jpg \| The program for SelroNex is out",
				Line(app.Screen, "The program for SelroNex"));
			Assert.Matches(@"\| Ana Horvat \| .+ ago \| via Instagram \| Packing my slides", Line(app.Screen, "Packing my slides"));
			Assert.Matches(@"\| via Facebook \| Early bird tickets", Line(app.Screen, "Early bird"));

			// The app only sees the changed text after pull fetches the feed again.
			File.WriteAllText(_api.DataFile, File.ReadAllText(_api.DataFile).Replace("Early bird tickets end on Friday.", "Doors open at eight."));
			Assert.Contains("Doors open at eight.", app.Do("pull"));
		}

		[Fact]
		public void TappingAPostOpensItsLinkInTheInternalBrowser()
		{
			using var app = new AppSession(_api.Url, AppSession.NewDataHome());

			var browser = app.Do("tap " + AppSession.Row(app.Screen, "Packing my slides"));
			Assert.Contains("title: Internal Browser", browser);
			Assert.Contains("https://photos.events.example/p/1002", browser);
			Assert.Contains("open: https://photos.events.example/p/1002", app.Do("tool Open"));
			Assert.Contains("title: Social", app.Do("back"));
		}

		[Fact]
		public void SavedDataAndLikesAreShownOnTheNextStartWithoutFetching()
		{
			var data = AppSession.NewDataHome();
			// Both sessions share this data home: the first likes a session and pulls, and what it
			// leaves there is all the second can read.
			using (var app = new AppSession(_api.Url, data))
			{
				var program = app.Do("tab Program");
				app.Do("tap " + AppSession.Thumb(program, "Streams over batches"));
				app.Do("tab Social");
				app.Do("pull");
			}

			// NoServer's port was freed and nothing answers there, so the feed on screen and the
			// lack of an alert show that start used the saved data.
			using var offline = new AppSession(AppSession.NoServer(), data);
			Assert.DoesNotContain("alert:", offline.Screen);
			Assert.Contains("The program for SelroNex is out", offline.Screen);
			var restored = offline.Do("tab Program");
			Assert.EndsWith("thumbup2.png", Line(restored, "Streams over batches"));
			// Tapping the thumb again unlikes the session, so My Program has nothing left to show.
			offline.Do("tap " + AppSession.Thumb(restored, "Streams over batches"));
			Assert.Contains("Nothing to follow...", offline.Do("tool My Program"));
		}

		[Fact]
		public void ProgramGroupsSessionsByTrackWithLikesAndSpeakerDetails()
		{
			using var app = new AppSession(_api.Url, AppSession.NewDataHome());

			var program = app.Do("tab Program");
			// Group headers start with # and show the track's number on a coloured circle.
			Assert.Contains("# circle #FFFFDE15 | 1 | DEVOPS TRACK", program);
			Assert.Contains("# circle #FFFFDE15 | 2 | DATA TRACK", program);
			Assert.Contains("# circle #FFFFDE15 | 3 | ARCHITECTURES TRACK", program);
			// A session row ends in a second tap target, its thumb, where thumbup1 means not
			// liked.
			Assert.Matches(@"\] 09:00 \| circle #FF00A651 \| https://images.events.example/speakers/ana.jpg \| Pipelines that deploy themselves \| Ana Horvat, Platform Engineer \| \[\d+\] thumbup1.png$",
				Line(program, "Pipelines that deploy"));

			var thumb = AppSession.Thumb(program, "Pipelines that deploy");
			// Each tap toggles the like, thumbup1 to thumbup2 and back; the same number stays
			// valid because the rows come back in the same order.
			Assert.EndsWith("thumbup2.png", Line(app.Do("tap " + thumb), "Pipelines that deploy"));
			Assert.EndsWith("thumbup1.png", Line(app.Do("tap " + thumb), "Pipelines that deploy"));

			// A break has no thumb, and tapping its row leaves the Program screen in place.
			Assert.DoesNotContain("thumbup", Line(program, "Coffee break"));
			Assert.Contains("title: Program", app.Do("tap " + AppSession.Row(program, "Coffee break")));

			var details = app.Do("tap " + AppSession.Row(program, "Pipelines that deploy"));
			Assert.Contains("title: Speaker Details\ntoolbar: Share\nhttps://images.events.example/speakers/ana.jpg\nAna Horvat\nPlatform Engineer\nAna builds delivery pipelines.\n" +
				"Pipelines that deploy themselves\nMonday, March 15 / 09:00 / DEVOPS TRACK\nHow a team went from weekly releases to forty a day.", details);
			Assert.Contains("share: Share: Can't wait for ", app.Do("tool Share"));

			program = app.Do("back");
			Assert.Contains("Observability on a budget\nMonday, March 15 / 10:30 / DEVOPS TRACK", app.Do("tap " + AppSession.Row(program, "Observability")));
			app.Do("back");
			File.WriteAllText(_api.DataFile, File.ReadAllText(_api.DataFile).Replace("The modular monolith", "Services, one at a time"));
			var pulled = app.Do("pull");
			Assert.Contains("Services, one at a time", pulled);
			// Once the refresh handler ends, the list is no longer refreshing, so its spinner
			// marker is gone.
			Assert.DoesNotContain("refreshing", pulled);
		}

		[Fact]
		public void MyProgramListsTheLikedSessionsByStartTimeWithHallNumbers()
		{
			using var app = new AppSession(_api.Url, AppSession.NewDataHome());
			app.Do("tab Program");

			Assert.Contains("Nothing to follow...", app.Do("tool My Program"));
			// Close dismisses the modal and gives back the Program screen whose thumb numbers are
			// used next.
			var program = app.Do("tool Close");
			app.Do("tap " + AppSession.Thumb(program, "The modular monolith"));
			app.Do("tap " + AppSession.Thumb(program, "Pipelines that deploy"));

			var mine = app.Do("tool My Program");
			// The phone lists tabs only when no modal is open, so their absence shows My Program
			// is modal.
			Assert.DoesNotContain("tabs:", mine);
			Assert.DoesNotContain("Nothing to follow...", mine);
			var rows = mine.Split('\n').Where(l => l.StartsWith("[")).ToArray();
			Assert.Equal(2, rows.Length);
			// Rows come in start-time order, 09:00 before 11:00, though the later session was
			// liked first, and each ends in its hall number on a circle.
			Assert.Matches(@"09:00 \| .* \| Pipelines that deploy themselves \| Ana Horvat, Platform Engineer \| circle #FFFFDE15 \| 1$", rows[0]);
			Assert.Matches(@"11:00 \| .* \| The modular monolith \| Lea Novak, Software Architect \| circle #FFFFDE15 \| 3$", rows[1]);
			Assert.Contains("title: Program", app.Do("tool Close"));
		}

		[Fact]
		public void SpeakersOpenTheirFirstSessionAndShareIt()
		{
			using var app = new AppSession(_api.Url, AppSession.NewDataHome());

			var speakers = app.Do("tab Speakers");
			Assert.Matches(@"\] forward.png \| https://images.events.example/speakers/lea.jpg \| Lea Novak \| Software Architect$", Line(speakers, "Lea Novak"));
			var details = app.Do("tap " + AppSession.Row(speakers, "Ana Horvat"));
			Assert.Contains("title: Speaker Details", details);
			Assert.Contains("Ana builds delivery pipelines.\nPipelines that deploy themselves\nMonday, March 15 / 09:00 / DEVOPS TRACK\nHow a team went", details);
			Assert.Contains("share: Share: Can't wait for Pipelines that deploy themselves at #SelroNexLT!", app.Do("tool Share"));
			Assert.Contains("title: Speakers", app.Do("back"));

			// With Program removed and the third speaker renamed, pull must still list the
			// speakers without an alert.
			var payload = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(_api.DataFile));
			payload["Program"] = null;
			payload["Speakers"][2]["Name"] = "Lea Kovac";
			File.WriteAllText(_api.DataFile, payload.ToString());
			var pulled = app.Do("pull");
			Assert.DoesNotContain("alert:", pulled);
			Assert.Contains("| Lea Kovac | Software Architect", pulled);
		}

		[Fact]
		public void PartnersOpenTheirDetailsAndLink()
		{
			using var app = new AppSession(_api.Url, AppSession.NewDataHome());

			var partners = app.Do("tab Partners");
			Assert.Matches(@"\] forward.png \| https://images.events.example/partners/databridge.png \| Databridge \| Silver partner$", Line(partners, "Databridge"));
			var details = app.Do("tap " + AppSession.Row(partners, "Cloudworks"));
			Assert.Contains("title: Partner Details\ntoolbar: Open\nhttps://images.events.example/partners/cloudworks.png\nCloudworks\nGold partner\nHosting for teams of every size.", details);
			Assert.Contains("open: https://cloudworks.events.example/", app.Do("tool Open"));

			app.Do("back");
			File.WriteAllText(_api.DataFile, File.ReadAllText(_api.DataFile).Replace("Databridge", "Datalink"));
			Assert.Contains("| Datalink | Silver partner", app.Do("pull"));
		}

		[Fact]
		public void MapOpensTheVenueFromSpeakersAndPartners()
		{
			using var app = new AppSession(_api.Url, AppSession.NewDataHome());

			// Both tabs carry a Map item that opens the same Venue modal; Close must come back to
			// the tab it came from.
			foreach (var tab in new[] { "Speakers", "Partners" })
			{
				app.Do("tab " + tab);
				var venue = app.Do("tool Map");
				Assert.DoesNotContain("tabs:", venue);
				Assert.Contains("title: Venue\ntoolbar: Close\nsale_hq.png", venue);
				Assert.Contains("title: " + tab, app.Do("tool Close"));
			}
		}

		[Fact]
		public void AboutShowsTheBlocksAndOpensTheLinks()
		{
			using var app = new AppSession(_api.Url, AppSession.NewDataHome());

			var about = app.Do("tab About");
			Assert.Contains("What is SelroNex\nA one-day conference on delivery, data and architecture.\nWho organises it\nA group of local developers and their companies.", about);
			// Each social icon is its own tap target, so its number is found by the icon's file
			// name.
			Assert.Contains("open: https://pages.events.example/selronex", app.Do("tap " + AppSession.Row(about, "facebook.png")));
			Assert.Contains("open: https://social.events.example/selronex", app.Do("tap " + AppSession.Row(about, "twitter.png")));
			Assert.Contains("open: https://people.events.example/company/selronex", app.Do("tap " + AppSession.Row(about, "linkedin.png")));
			Assert.Contains("open: mailto:contact@company.example", app.Do("tool Contact Us"));
		}

		[Fact]
		public void AServerThatCantBeReachedIsReported()
		{
			using var app = new AppSession(AppSession.NoServer(), AppSession.NewDataHome());

			// The phone prints each alert as title, message and the cancel text in brackets; with
			// no server, start shows this one.
			Assert.Contains("alert: SelroNex: Not connected to the Internet. Please check your connection and try again. [OK]", app.Screen);
		}
	}
}
