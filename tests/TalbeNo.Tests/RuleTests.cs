/*
 * Tests the app's display and caching rules by calling Helper directly and by driving an
 * AppSession against the EventsApi fixture. xUnit builds a new RuleTests for each fact, so the
 * constructor resets the shared static Variables before every test. It loads the payload into
 * Variables, clears the liked rows and rebuilds the page lists that later asserts read. The
 * session tests write a save file or change the served data file, then read the screen text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Xunit;

namespace TalbeNo.Tests
{
	/// <summary>
	/// The rules the jobs rest on: Helper's own, and the cache and error paths as the app takes them.
	/// </summary>
	[Collection("app")]
	public class RuleTests
	{
		readonly EventsApi _api;

		/// <summary>
		/// Variables must be set before TransformToObservableCollections, because it builds the
		/// page lists the facts check from _SelroNexObject and _LikedProgramRows.
		/// </summary>
		public RuleTests(EventsApi api)
		{
			_api = api;
			_api.Restore();
			Variables._SelroNexObject = Payload();
			Variables._LikedProgramRows = new List<LikedProgramRows>();
			Helper.TransformToObservableCollections();
		}

		/// <summary>
		/// Each call deserializes a fresh copy, so Saved can edit one without touching Variables.
		/// </summary>
		static SelroNexObject Payload() => JsonConvert.DeserializeObject<SelroNexObject>(File.ReadAllText(EventsApi.Source));

		[Fact]
		public void TimeAgoNamesEachRange()
		{
			// Each sample sits a few seconds inside its range, so test run time cannot push it
			// across a boundary. For example, 10 * 60 + 5 is still ten minutes.
			string Ago(double seconds) => Helper.TimeAgo(DateTime.UtcNow.AddSeconds(-seconds));
			const double Day = 24 * 3600;

			Assert.Equal("one second ago", Ago(1.2));
			Assert.Equal("30 seconds ago", Ago(30));
			Assert.Equal("a minute ago", Ago(90));
			Assert.Equal("10 minutes ago", Ago(10 * 60 + 5));
			Assert.Equal("an hour ago", Ago(60 * 60));
			Assert.Equal("5 hours ago", Ago(5 * 3600 + 5));
			// 30 hours is past one day but under two, which gives "yesterday" rather than a day
			// count.
			Assert.Equal("yesterday", Ago(30 * 3600));
			Assert.Equal("5 days ago", Ago(5 * Day + 5));
			Assert.Equal("one month ago", Ago(40 * Day));
			Assert.Equal("2 months ago", Ago(75 * Day));
			Assert.Equal("one year ago", Ago(400 * Day));
			Assert.Equal("2 years ago", Ago(800 * Day));
		}

		[Fact]
		public void SourceTextIsTwitterInstagramOrElseFacebook()
		{
			Assert.Equal("via Twitter", Helper.GetSourceText(1));
			Assert.Equal("via Instagram", Helper.GetSourceText(2));
			// 3 tests the fallback: any code other than 1 or 2 is expected to read Facebook.
			Assert.Equal("via Facebook", Helper.GetSourceText(3));
		}

		[Fact]
		public void OnlyTheLastRowOfAListHasNoSeparator()
		{
			// Only the last row of each list has height 0; the counts follow this payload's 3
			// posts, 3 speakers and 2 partners.
			Assert.Equal(new[] { 1, 1, 0 }, Variables._SocialFeedPageList.Select(row => row.SeparatorHeight));
			Assert.Equal(new[] { 1, 1, 0 }, Variables._SpeakersPageList.Select(row => row.SeparatorHeight));
			Assert.Equal(new[] { 1, 0 }, Variables._PartnersPageList.Select(row => row.SeparatorHeight));
		}

		[Fact]
		public void LikesToggleAndMyProgramKeepsThemByStartTimeWithTheirHall()
		{
			// The program list is grouped by track, so SelectMany flattens it; Single fails on a
			// missing or duplicated id.
			ProgramRow Row(int id) => Variables._ProgramPageList.SelectMany(track => track).Single(row => row.Id == id);

			Helper.LikeMeOrNot(5);
			Helper.LikeMeOrNot(3);
			Helper.LikeMeOrNot(4);
			Assert.Equal("thumbup2.png", Row(5).LikedOrNot);
			// Rows are kept in start-time order, not liking order, so liking 5, 3 and 4 gives 4,
			// 3, 5.
			Assert.Equal(new[] { 4, 3, 5 }, Variables._LikedProgramRows.Select(row => row.LikedRowId));
			Assert.Equal(new[] { "2", "1", "3" }, Variables._LikedProgramRows.Select(row => row.HallNumber));

			// A second like on the same id removes it and sets the icon back to thumbup1.
			Helper.LikeMeOrNot(3);
			Assert.Equal("thumbup1.png", Row(3).LikedOrNot);
			Assert.Equal(new[] { 4, 5 }, Variables._LikedProgramRows.Select(row => row.LikedRowId));
		}

		[Fact]
		public void ASaveOfTwoDaysOrMoreOrAnUnreadableOneIsFetchedAgain()
		{
			// Writes the save file into a new data home before the app starts, then returns its
			// first screen.
			string StartWith(string savedText)
			{
				var data = AppSession.NewDataHome();
				Directory.CreateDirectory(Path.Combine(data, "SelroNex"));
				File.WriteAllText(Path.Combine(data, "SelroNex", "data.json"), savedText);
				using var app = new AppSession(_api.Url, data);
				return app.Screen;
			}
			string Saved(double hoursAgo)
			{
				var payload = Payload();
				payload.Feed[0].Text = "A saved post";
				return JsonConvert.SerializeObject(new OfflineObject
				{
					SelroNexObject = payload,
					LikedProgramRows = new List<LikedProgramRows>(),
					TimeStamp = DateTime.Now.AddHours(-hoursAgo)
				});
			}

			// 47 and 49 hours sit on either side of the two-day limit. TimeStamp uses local
			// DateTime.Now, as the save does.
			Assert.Contains("A saved post", StartWith(Saved(47)));
			var stale = StartWith(Saved(49));
			Assert.DoesNotContain("A saved post", stale);
			Assert.Contains("The program for SelroNex is out", stale);
			Assert.Contains("The program for SelroNex is out", StartWith("{ not json"));
		}

		[Fact]
		public void AnAnswerOtherThan200OrABodyThatCantBeReadIsReportedAndTheDataShownStays()
		{
			// No data has loaded yet, so the loading screen stays up behind the alert.
			using (var missing = new AppSession(_api.Url + "/missing", AppSession.NewDataHome()))
			{
				Assert.Contains("alert: SelroNex: Sorry we ran into a problem. [OK]", missing.Screen);
				Assert.Contains("loading", missing.Screen);
			}

			using var app = new AppSession(_api.Url, AppSession.NewDataHome());
			// The HTML body fails JSON parsing, and the parser's message is shown while the
			// program already loaded stays on screen.
			File.WriteAllText(_api.DataFile, "<html>maintenance</html>");
			var pulled = app.Do("pull");
			Assert.Matches(@"alert: SelroNex: Unexpected character .+ \[OK\]", pulled);
			Assert.Contains("The program for SelroNex is out", pulled);

			// Each list's own pull ends its refreshing on a failure too.
			foreach (var tab in new[] { "Program", "Speakers", "Partners" })
			{
				app.Do("tab " + tab);
				File.WriteAllText(_api.DataFile, "<html>maintenance</html>");
				pulled = app.Do("pull");
				Assert.Contains("alert: SelroNex: Unexpected character", pulled);
				Assert.DoesNotContain("refreshing", pulled);
				File.Delete(_api.DataFile);
				pulled = app.Do("pull");
				Assert.Contains("alert: SelroNex: Sorry we ran into a problem. [OK]", pulled);
				Assert.DoesNotContain("refreshing", pulled);
			}
		}
	}
}
