/*
 * Turns the event data held in Variables._SelroNexObject into the observable lists the pages bind
 * to, and keeps the user's liked sessions. Each Prepare method clears and refills one shared
 * collection in Variables. On the way it copies speaker details into session rows by id lookups
 * and formats times, sources and separators. LikeMeOrNot swaps a program row for a copy whose like
 * image is toggled by ChangeLikeStatus, which adds or removes the matching LikedProgramRows entry
 * and re-sorts that list by start time. The shared state lives in the static Variables class, and
 * ExecuteTaskAsync adapts RestSharp's callback call into a Task.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using RestSharp;
using Xamarin.Forms;

namespace TalbeNo
{
    public static class Helper
    {
        /// <summary>
        /// Wraps the callback form of RestClient.ExecuteAsync in a Task. A TaskCompletionSource is
        /// completed from the callback: the task faults with ErrorException when the response
        /// carries one and otherwise returns the response. A response with an HTTP error status but
        /// no ErrorException therefore still completes normally.
        /// </summary>
        public static Task<IRestResponse> ExecuteTaskAsync(this RestClient @this, RestRequest request)
        {
            // The explicit check is needed because an extension method can be called on a null
            // reference without the runtime throwing first.
            if (@this == null) throw new NullReferenceException();

            var tcs = new TaskCompletionSource<IRestResponse>();

            @this.ExecuteAsync(request, response =>
            {
                if (response.ErrorException != null)
                {
                    // TrySet rather than Set, so a second completion of the same source returns
                    // false instead of throwing.
                    tcs.TrySetException(response.ErrorException);
                }
                else
                {
                    tcs.TrySetResult(response);
                }
            });

            // Returns at once; the task completes only when RestSharp invokes the callback.
            return tcs.Task;
        }

        /// <summary>
        /// Order matters only in that every step reads Variables._SelroNexObject; each list is
        /// rebuilt only when its source section is non-null, otherwise the previous contents stay.
        /// </summary>
        public static void TransformToObservableCollections()
        {
            PrepareSocialFeedPageList();
            PrepareProgramPageList();
            PrepareSpeakersPageList();
            PreparePartnersPageList();
        }

        /// <summary>
        /// Rebuilds _PartnersPageList from the Partners section; a null section leaves the old list
        /// in place, while an empty one leaves it empty.
        /// </summary>
        public static void PreparePartnersPageList()
        {
            if (Variables._SelroNexObject.Partners != null)
            {
                Variables._PartnersPageList.Clear();

                for (int i = 0; i < Variables._SelroNexObject.Partners.Count; i++)
                {
                    var partner = Variables._SelroNexObject.Partners[i];
                    // GetSeparatorHeight gives each partner a separator of 1 except the last; with
                    // 3 partners, i = 0 and 1 get 1 and i = 2 gets 0.
                    Variables._PartnersPageList.Add(new PartnersPageList
                    {
                        Name = partner.Name,
                        Description = partner.Description,
                        Type = partner.Type,
                        Photo = partner.Photo,
                        Url = partner.Url,
                        SeparatorHeight = GetSeparatorHeight(i, Variables._SelroNexObject.Partners.Count - 1)
                    });
                }
            }
        }

        /// <summary>
        /// Rebuilds _SpeakersPageList. Topic, description and time-and-place come from the first
        /// session whose SpeakerId equals the speaker's Id, searched in DevOps, Data, Architectures
        /// order. They are empty strings when the speaker has no session.
        /// </summary>
        public static void PrepareSpeakersPageList()
        {
            if (Variables._SelroNexObject.Speakers != null)
            {
                Variables._SpeakersPageList.Clear();

                for (int i = 0; i < Variables._SelroNexObject.Speakers.Count; i++)
                {
                    var speaker = Variables._SelroNexObject.Speakers[i];
                    Variables._SpeakersPageList.Add(new SpeakersPageList
                    {
                        Name = speaker.Name,
                        Role = speaker.Role,
                        Photo = speaker.Photo,
                        Bio = speaker.Bio,
                        SeparatorHeight = GetSeparatorHeight(i, Variables._SelroNexObject.Speakers.Count - 1),
                        Topic = GetSpeakerTopic(speaker.Id),
                        Description = GetSpeakerDescription(speaker.Id),
                        TimeAndPlace = GetSpeakerTimeAndPlace(speaker.Id)
                    });
                }
            }
        }

        /// <summary>
        /// Rebuilds the tracks only when Program and all three of its lists are non-null, so one
        /// missing track keeps every track's old rows.
        /// </summary>
        public static void PrepareProgramPageList()
        {
            if (Variables._SelroNexObject.Program != null && Variables._SelroNexObject.Program.DevOps != null
                    && Variables._SelroNexObject.Program.Data != null && Variables._SelroNexObject.Program.Architectures != null)
            {
                // The same three ProgramPageList instances from Variables are put back in the
                // fixed order DevOps, Data, Architectures and then refilled. The group headers
                // therefore keep their LongRowName and ShortRowName, and anything holding these
                // instances sees the new rows.
                Variables._ProgramPageList.Clear();
                Variables._ProgramPageList.Add(Variables._DevOpsProgram);
                Variables._ProgramPageList.Add(Variables._DataProgram);
                Variables._ProgramPageList.Add(Variables._ArchitecturesProgram);
                Variables._DevOpsProgram.Clear();
                Variables._DataProgram.Clear();
                Variables._ArchitecturesProgram.Clear();

                // Speaker fields come from SpeakerId lookups, which give empty text (null for
                // Photo) when the session has no speaker. Time keeps only the 24-hour hour and
                // minute, so a 14:05 start shows as "14:05". If StartsAt doesn't parse under the
                // current culture, DateTime.Parse throws midway and leaves the tracks partly
                // filled.
                foreach (var item in Variables._SelroNexObject.Program.DevOps)
                {
                    Variables._DevOpsProgram.Add(new ProgramRow
                    {
                        Id = item.Id,
                        Time = DateTime.Parse(item.StartsAt).ToString("HH:mm"),
                        Title = item.Topic,
                        Description = item.Description,
                        Name = GetSpeakerName(item.SpeakerId),
                        Role = GetSpeakerRole(item.SpeakerId),
                        Bio = GetSpeakerBio(item.SpeakerId),
                        Photo = GetSpeakerPhoto(item.SpeakerId),
                        LinkedIn = GetSpeakerLinkedIn(item.SpeakerId),
                        Twitter = GetSpeakerTwitter(item.SpeakerId),
                        NameAndRole = GetSpeakerNameAndRole(item.SpeakerId),
                        TimeAndPlace = GetTimeAndPlace(item.StartsAt, "DEVOPS TRACK"),
                        BackgroundColor = GetCircleBackgroundColor(item.ColorId),
                        LikedOrNot = CheckIfLikedOrNot(item.Id),
                        RowId = item.Id.ToString(),
                        ThumbIsVisible = GetThumbVisibility(item.SpeakerId)
                    });
                }

                // Same mapping as the DevOps loop, differing only in the track label passed to
                // GetTimeAndPlace.
                foreach (var item in Variables._SelroNexObject.Program.Data)
                {
                    Variables._DataProgram.Add(new ProgramRow
                    {
                        Id = item.Id,
                        Time = DateTime.Parse(item.StartsAt).ToString("HH:mm"),
                        Title = item.Topic,
                        Description = item.Description,
                        Name = GetSpeakerName(item.SpeakerId),
                        Role = GetSpeakerRole(item.SpeakerId),
                        Bio = GetSpeakerBio(item.SpeakerId),
                        Photo = GetSpeakerPhoto(item.SpeakerId),
                        LinkedIn = GetSpeakerLinkedIn(item.SpeakerId),
                        Twitter = GetSpeakerTwitter(item.SpeakerId),
                        NameAndRole = GetSpeakerNameAndRole(item.SpeakerId),
                        TimeAndPlace = GetTimeAndPlace(item.StartsAt, "DATA TRACK"),
                        BackgroundColor = GetCircleBackgroundColor(item.ColorId),
                        LikedOrNot = CheckIfLikedOrNot(item.Id),
                        RowId = item.Id.ToString(),
                        ThumbIsVisible = GetThumbVisibility(item.SpeakerId)
                    });
                }

                // Same mapping again, with the architectures label.
                foreach (var item in Variables._SelroNexObject.Program.Architectures)
                {
                    Variables._ArchitecturesProgram.Add(new ProgramRow
                    {
                        Id = item.Id,
                        Time = DateTime.Parse(item.StartsAt).ToString("HH:mm"),
                        Title = item.Topic,
                        Description = item.Description,
                        Name = GetSpeakerName(item.SpeakerId),
                        Role = GetSpeakerRole(item.SpeakerId),
                        Bio = GetSpeakerBio(item.SpeakerId),
                        Photo = GetSpeakerPhoto(item.SpeakerId),
                        LinkedIn = GetSpeakerLinkedIn(item.SpeakerId),
                        Twitter = GetSpeakerTwitter(item.SpeakerId),
                        NameAndRole = GetSpeakerNameAndRole(item.SpeakerId),
                        TimeAndPlace = GetTimeAndPlace(item.StartsAt, "ARCHITECTURES TRACK"),
                        BackgroundColor = GetCircleBackgroundColor(item.ColorId),
                        LikedOrNot = CheckIfLikedOrNot(item.Id),
                        RowId = item.Id.ToString(),
                        ThumbIsVisible = GetThumbVisibility(item.SpeakerId)
                    });
                }
            }
        }

        /// <summary>
        /// Rebuilds _SocialFeedPageList from Feed. Every string field of every post is trimmed, so
        /// a post with a null StatusId, ProfileImageUrl, ScreenName, Username, CreatedAt, Text,
        /// Link or MediaUrl throws and leaves the list partly filled.
        /// </summary>
        public static void PrepareSocialFeedPageList()
        {
            if (Variables._SelroNexObject.Feed != null)
            {
                Variables._SocialFeedPageList.Clear();

                for (int i = 0; i < Variables._SelroNexObject.Feed.Count; i++)
                {
                    var feed = Variables._SelroNexObject.Feed[i];
                    // CreatedAt is parsed twice: trimmed for the relative text from TimeAgo, and
                    // untrimmed for the DateTime value. The trimmed MediaUrl decides both
                    // visibility and margins, so a URL of only spaces counts as no media.
                    Variables._SocialFeedPageList.Add(new SocialFeedPageList
                    {
                        StatusId = feed.StatusId.Trim(),
                        ProfileImageUrl = feed.ProfileImageUrl.Trim(),
                        ScreenName = feed.ScreenName.Trim(),
                        Username = feed.Username.Trim(),
                        CreatedAt = TimeAgo(DateTime.Parse(feed.CreatedAt.Trim())),
                        Text = feed.Text.Trim(),
                        Link = feed.Link.Trim(),
                        Source = GetSourceText(feed.Source),
                        MediaUrl = feed.MediaUrl.Trim(),
                        MediaVisibility = IsMediaVisible(feed.MediaUrl.Trim()),
                        MediaMargin = MediaMargins(feed.MediaUrl.Trim()),
                        DateTime = DateTime.Parse(feed.CreatedAt),
                        SeparatorHeight = GetSeparatorHeight(i, Variables._SelroNexObject.Feed.Count - 1)
                    });
                }
            }
        }

        /// <summary>
        /// True exactly when the session has a speaker, so the like thumb appears only on speaker
        /// sessions.
        /// </summary>
        static bool GetThumbVisibility(int? speakerId)
        {
            if (!speakerId.HasValue)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Toggles the like state of every program row, across all tracks, whose Id equals rowId.
        /// The row is replaced by a copy rather than changed in place. ProgramRow raises no change
        /// notifications, but replacing an item of an ObservableCollection raises a Replace event
        /// that bound lists react to.
        /// </summary>
        public static void LikeMeOrNot(int rowId)
        {
            for (int i = 0; i < Variables._ProgramPageList.Count; i++)
            {
                for (int j = 0; j < Variables._ProgramPageList[i].Count; j++)
                {
                    if (Variables._ProgramPageList[i][j].Id == rowId)
                    {
                        // The initializer reads the old row before the assignment stores the copy.
                        // ChangeLikeStatus runs once for each matching row, each time starting
                        // from that row's own LikedOrNot.
                        Variables._ProgramPageList[i][j] = new ProgramRow
                        {
                            Id = Variables._ProgramPageList[i][j].Id,
                            Time = Variables._ProgramPageList[i][j].Time,
                            Title = Variables._ProgramPageList[i][j].Title,
                            Description = Variables._ProgramPageList[i][j].Description,
                            Name = Variables._ProgramPageList[i][j].Name,
                            Role = Variables._ProgramPageList[i][j].Role,
                            Bio = Variables._ProgramPageList[i][j].Bio,
                            Photo = Variables._ProgramPageList[i][j].Photo,
                            LinkedIn = Variables._ProgramPageList[i][j].LinkedIn,
                            Twitter = Variables._ProgramPageList[i][j].Twitter,
                            NameAndRole = Variables._ProgramPageList[i][j].NameAndRole,
                            TimeAndPlace = Variables._ProgramPageList[i][j].TimeAndPlace,
                            BackgroundColor = Variables._ProgramPageList[i][j].BackgroundColor,
                            LikedOrNot = ChangeLikeStatus(Variables._ProgramPageList[i][j].LikedOrNot, Variables._ProgramPageList[i][j].Id, Variables._ProgramPageList[i][j]),
                            RowId = Variables._ProgramPageList[i][j].RowId,
                            ThumbIsVisible = Variables._ProgramPageList[i][j].ThumbIsVisible
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Returns "thumbup2.png" when the id is in _LikedProgramRows and "thumbup1.png" otherwise;
        /// these file names also serve as the liked and not-liked state that ChangeLikeStatus
        /// tests.
        /// </summary>
        public static string CheckIfLikedOrNot(int id)
        {
            foreach (var item in Variables._LikedProgramRows)
            {
                if (item.LikedRowId == id)
                    return "thumbup2.png";
            }

            return "thumbup1.png";
        }

        /// <summary>
        /// Maps a session id to "1", "2" or "3" by the track list that holds it, matching the
        /// ShortRowName values of the track collections; an unknown id gives an empty string.
        /// Program and all three track lists must be non-null here, unlike in GetSpeakerTopic.
        /// </summary>
        public static string GetHallNumber(int id)
        {
            foreach (var item in Variables._SelroNexObject.Program.DevOps)
            {
                if (item.Id == id)
                    return "1";
            }

            foreach (var item in Variables._SelroNexObject.Program.Data)
            {
                if (item.Id == id)
                    return "2";
            }

            foreach (var item in Variables._SelroNexObject.Program.Architectures)
            {
                if (item.Id == id)
                    return "3";
            }

            return string.Empty;
        }

        /// <summary>
        /// Finds the session's start by id in the same track order and parses it; an unknown id
        /// falls back to the current local time.
        /// </summary>
        public static DateTime GetStartsAtTime(int id)
        {
            foreach (var item in Variables._SelroNexObject.Program.DevOps)
            {
                if (item.Id == id)
                    return DateTime.Parse(item.StartsAt);
            }

            foreach (var item in Variables._SelroNexObject.Program.Data)
            {
                if (item.Id == id)
                    return DateTime.Parse(item.StartsAt);
            }

            foreach (var item in Variables._SelroNexObject.Program.Architectures)
            {
                if (item.Id == id)
                    return DateTime.Parse(item.StartsAt);
            }

            return DateTime.Now;
        }

        /// <summary>
        /// Only the exact string "thumbup1.png" counts as not liked. In that case it adds an entry
        /// built from the row plus hall number and start time, and returns "thumbup2.png". Any
        /// other value removes the first entry with this id, if present, and returns
        /// "thumbup1.png".
        /// </summary>
        public static string ChangeLikeStatus(string likedOrNot, int id, ProgramRow row)
        {
            if (likedOrNot == "thumbup1.png")
            {
                Variables._LikedProgramRows.Add(new LikedProgramRows
                {
                    LikedRowId = id,
                    Time = row.Time,
                    Photo = row.Photo,
                    Title = row.Title,
                    NameAndRole = row.NameAndRole,
                    HallNumber = GetHallNumber(id),
                    StartsAt = GetStartsAtTime(id)
                });
                // OrderBy with ToList builds a new list sorted by start time and the field is
                // pointed at it, so a reference to the previous list held elsewhere does not see
                // later changes.
                Variables._LikedProgramRows = Variables._LikedProgramRows.OrderBy(a => a.StartsAt).ToList();
                return "thumbup2.png";
            }
            else
            {
                foreach (var item in Variables._LikedProgramRows)
                {
                    if (item.LikedRowId == id)
                    {
                        Variables._LikedProgramRows.Remove(item);
                        // Leaving the loop right after Remove is required, since continuing to
                        // enumerate a List<T> after changing it throws InvalidOperationException.
                        break;
                    }
                }
                // Removal keeps the order sorted, but this still replaces the list instance just
                // as after an add.
                Variables._LikedProgramRows = Variables._LikedProgramRows.OrderBy(a => a.StartsAt).ToList();
                return "thumbup1.png";
            }
        }

        /// <summary>
        /// Returns the matching speaker's name and role joined by a comma and a space. A null or
        /// unknown id matches nothing and gives an empty string. Speakers must be non-null for the
        /// loop to run.
        /// </summary>
        public static string GetSpeakerNameAndRole(int? speakerId)
        {
            foreach (var item in Variables._SelroNexObject.Speakers)
            {

                if (item.Id == speakerId && speakerId != null)
                    return item.Name + ", " + item.Role;
            }

            return string.Empty;
        }

        /// <summary>
        /// ColorId 1 and 2 get their own colors; 0 and any other value share the case 0 color, so
        /// an out-of-range id never throws.
        /// </summary>
        public static Color GetCircleBackgroundColor(int colorId)
        {
            switch (colorId)
            {
                case 0:
                    return Color.FromHex("#ffffff");
                case 1:
                    return Color.FromHex("#00a651");
                case 2:
                    return Color.FromHex("#ffde15");
                default:
                    return Color.FromHex("#ffffff");
            }

        }

        /// <summary>
        /// Same lookup as GetSpeakerNameAndRole, returning the Twitter field or an empty string.
        /// </summary>
        public static string GetSpeakerTwitter(int? speakerId)
        {
            foreach (var item in Variables._SelroNexObject.Speakers)
            {

                if (item.Id == speakerId && speakerId != null)
                    return item.Twitter;
            }

            return string.Empty;
        }

        /// <summary>
        /// Same lookup, returning the LinkedIn field or an empty string.
        /// </summary>
        public static string GetSpeakerLinkedIn(int? speakerId)
        {
            foreach (var item in Variables._SelroNexObject.Speakers)
            {

                if (item.Id == speakerId && speakerId != null)
                    return item.LinkedIn;
            }

            return string.Empty;
        }

        /// <summary>
        /// Unlike the other speaker getters, no match returns null rather than an empty string, so
        /// Photo on a session without a speaker is null.
        /// </summary>
        public static string GetSpeakerPhoto(int? speakerId)
        {
            foreach (var item in Variables._SelroNexObject.Speakers)
            {

                if (item.Id == speakerId && speakerId != null)
                    return item.Photo;
            }

            return null;
        }

        /// <summary>
        /// Same lookup, returning Bio or an empty string.
        /// </summary>
        public static string GetSpeakerBio(int? speakerId)
        {
            foreach (var item in Variables._SelroNexObject.Speakers)
            {

                if (item.Id == speakerId && speakerId != null)
                    return item.Bio;
            }

            return string.Empty;
        }

        /// <summary>
        /// Same lookup, returning Role or an empty string.
        /// </summary>
        public static string GetSpeakerRole(int? speakerId)
        {
            foreach (var item in Variables._SelroNexObject.Speakers)
            {

                if (item.Id == speakerId && speakerId != null)
                    return item.Role;
            }

            return string.Empty;
        }

        /// <summary>
        /// Same lookup, returning Name or an empty string.
        /// </summary>
        public static string GetSpeakerName(int? speakerId)
        {
            foreach (var item in Variables._SelroNexObject.Speakers)
            {

                if (item.Id == speakerId && speakerId != null)
                    return item.Name;
            }

            return string.Empty;
        }

        /// <summary>
        /// Searches DevOps, Data, then Architectures for the first session given by this speaker
        /// and returns its topic. The ?. and ?? turn a missing Program or track into an empty list,
        /// so this works on partly loaded data. A speaker with several sessions gets only the first
        /// one's topic.
        /// </summary>
        public static string GetSpeakerTopic(int speakerId)
        {
            foreach (var item in Variables._SelroNexObject.Program?.DevOps ?? new List<Programum>())
            {
                if (item.SpeakerId == speakerId)
                    return item.Topic;
            }

            foreach (var item in Variables._SelroNexObject.Program?.Data ?? new List<Programum>())
            {
                if (item.SpeakerId == speakerId)
                    return item.Topic;
            }

            foreach (var item in Variables._SelroNexObject.Program?.Architectures ?? new List<Programum>())
            {
                if (item.SpeakerId == speakerId)
                    return item.Topic;
            }

            return string.Empty;
        }

        /// <summary>
        /// Same search order and fallbacks as GetSpeakerTopic, returning the first matching
        /// session's description.
        /// </summary>
        public static string GetSpeakerDescription(int speakerId)
        {
            foreach (var item in Variables._SelroNexObject.Program?.DevOps ?? new List<Programum>())
            {
                if (item.SpeakerId == speakerId)
                    return item.Description;
            }

            foreach (var item in Variables._SelroNexObject.Program?.Data ?? new List<Programum>())
            {
                if (item.SpeakerId == speakerId)
                    return item.Description;
            }

            foreach (var item in Variables._SelroNexObject.Program?.Architectures ?? new List<Programum>())
            {
                if (item.SpeakerId == speakerId)
                    return item.Description;
            }

            return string.Empty;
        }

        /// <summary>
        /// Formats the start as day name, month name and day number, a slash, 24-hour time, a
        /// slash, then the track label. Names follow the current culture, and an unparsable
        /// startsAt throws FormatException.
        /// </summary>
        public static string GetTimeAndPlace(string startsAt, string track)
        {
            return DateTime.Parse(startsAt).ToString("dddd, MMMM d / HH:mm") + " / " + track;
        }

        /// <summary>
        /// Same search as GetSpeakerTopic, labelled with the track where the first match is found.
        /// Both sides are int?, so a null speakerId would equal a session's null SpeakerId;
        /// PrepareSpeakersPageList passes Speaker.Id, which is never null.
        /// </summary>
        public static string GetSpeakerTimeAndPlace(int? speakerId)
        {
            foreach (var item in Variables._SelroNexObject.Program?.DevOps ?? new List<Programum>())
            {
                if (item.SpeakerId == speakerId)
                    return GetTimeAndPlace(item.StartsAt, "DEVOPS TRACK");
            }

            foreach (var item in Variables._SelroNexObject.Program?.Data ?? new List<Programum>())
            {
                if (item.SpeakerId == speakerId)
                    return GetTimeAndPlace(item.StartsAt, "DATA TRACK");
            }

            foreach (var item in Variables._SelroNexObject.Program?.Architectures ?? new List<Programum>())
            {
                if (item.SpeakerId == speakerId)
                    return GetTimeAndPlace(item.StartsAt, "ARCHITECTURES TRACK");
            }

            return string.Empty;
        }

        public static bool IsMediaVisible(string mediaUrl)
        {
            return !string.IsNullOrEmpty(mediaUrl);
        }

        /// <summary>
        /// Without media the top margin is 0, since no image sits above the text; with media every
        /// side is 16.
        /// </summary>
        public static Thickness MediaMargins(string mediaUrl)
        {
            return string.IsNullOrEmpty(mediaUrl) ? new Thickness(16, 0, 16, 16) : new Thickness(16, 16, 16, 16);
        }

        /// <summary>
        /// Returns 0 only for the last index: with total = Count - 1 = 2, indices 0, 1, 2 give 1,
        /// 1, 0, and a single item gets 0.
        /// </summary>
        public static int GetSeparatorHeight(int current, int total)
        {
            if (current == total)
                return 0;
            else
                return 1;
        }

        /// <summary>
        /// Source 1 and 2 have their own labels; 0, negative or any other value falls to the
        /// default.
        /// </summary>
        public static string GetSourceText(int source)
        {
            switch (source)
            {
                case 1:
                    return "via Twitter";
                case 2:
                    return "via Instagram";
                default:
                    return "via Facebook";
            }
        }

        /// <summary>
        /// Builds a relative age from the gap between UTC now and yourDate's ticks, picking a band
        /// by the absolute number of seconds. For example, 100 seconds gives "a minute ago", 50
        /// minutes (3000 s, past 45 minutes) gives "an hour ago", and 30 hours gives "yesterday".
        /// </summary>
        public static string TimeAgo(DateTime yourDate)
        {
            const int SECOND = 1;
            const int MINUTE = 60 * SECOND;
            const int HOUR = 60 * MINUTE;
            const int DAY = 24 * HOUR;
            // A month is fixed at 30 days, so 12 * MONTH is 360 days, not a calendar year.
            const int MONTH = 30 * DAY;

            TimeSpan ts = new TimeSpan(DateTime.UtcNow.Ticks - yourDate.Ticks);

            double delta = Math.Abs(ts.TotalSeconds);
            if (delta < MINUTE) { return ts.Seconds == 1 ? "one second ago" : ts.Seconds + " seconds ago"; }
            if (delta < (2 * MINUTE)) return "a minute ago";
            // ts.Minutes is the minutes component, which in this band equals the total minutes,
            // e.g. 44.
            if (delta < (45 * MINUTE)) { return ts.Minutes + " minutes ago"; }
            if (delta < (90 * MINUTE)) return "an hour ago";
            if (delta < (24 * HOUR)) { return ts.Hours + " hours ago"; }
            if (delta < (48 * HOUR)) return "yesterday";
            if (delta < (30 * DAY)) { return ts.Days + " days ago"; }
            if (delta < (12 * MONTH))
            {
                // Between 30 and 360 days: 40 days gives floor(40 / 30) = 1, shown as "one month
                // ago", and 200 days gives 6 months.
                int months = Convert.ToInt32(Math.Floor(ts.Days / 30.0));
                return months <= 1 ? "one month ago" : months + " months ago";
            }
            // From 360 days on: 362 days gives floor(362 / 365) = 0, still shown as "one year ago"
            // by the <= 1 test, and 800 days gives 2 years.
            int years = Convert.ToInt32(Math.Floor(ts.Days / 365.0));
            return years <= 1 ? "one year ago" : years + " years ago";
        }
    }

    /// <summary>
    /// Static state shared across the app: the REST client, the event data object, the liked rows
    /// and the collections the pages bind to.
    /// </summary>
    public static class Variables
    {
        public static string _ApiEndpoint = "https://api.events.example";
        /// <summary>
        /// Static field initializers run in textual order, so _ApiEndpoint must stay declared above
        /// this line or it would still be null here.
        /// </summary>
        public static RestSharp.RestClient _RestClient = new RestClient(_ApiEndpoint);

        public static OfflineObject _OfflineObject = new OfflineObject();
        /// <summary>
        /// The Prepare methods and lookups in Helper read their sections from this object.
        /// </summary>
        public static SelroNexObject _SelroNexObject = new SelroNexObject();

        public static ObservableCollection<SocialFeedPageList> _SocialFeedPageList = new ObservableCollection<SocialFeedPageList>();

        public static ObservableCollection<ProgramPageList> _ProgramPageList = new ObservableCollection<ProgramPageList>();
        /// <summary>
        /// These three instances are re-added to _ProgramPageList on each rebuild; their
        /// ShortRowName values match the numbers GetHallNumber returns.
        /// </summary>
        public static ProgramPageList _DevOpsProgram = new ProgramPageList { LongRowName = "DEVOPS TRACK", ShortRowName = "1" };
        public static ProgramPageList _DataProgram = new ProgramPageList { LongRowName = "DATA TRACK", ShortRowName = "2" };
        public static ProgramPageList _ArchitecturesProgram = new ProgramPageList { LongRowName = "ARCHITECTURES TRACK", ShortRowName = "3" };

        public static ObservableCollection<SpeakersPageList> _SpeakersPageList = new ObservableCollection<SpeakersPageList>();

        public static ObservableCollection<PartnersPageList> _PartnersPageList = new ObservableCollection<PartnersPageList>();

        /// <summary>
        /// A plain List kept sorted by StartsAt; ChangeLikeStatus replaces the instance on each
        /// toggle.
        /// </summary>
        public static List<LikedProgramRows> _LikedProgramRows = new List<LikedProgramRows>();

    }

    /// <summary>
    /// One liked session: copies of the row's display fields plus hall number and a parsed start
    /// time used as the sort key.
    /// </summary>
    public class LikedProgramRows
    {
        public int LikedRowId { get; set; }

        public string Time { get; set; }
        public string Title { get; set; }
        public string Photo { get; set; }
        public string NameAndRole { get; set; }
        public string HallNumber { get; set; }
        public DateTime StartsAt { get; set; }
    }

    /// <summary>
    /// A named group of session rows with a long and a short header name.
    /// </summary>
    public class ProgramPageList : ObservableCollection<ProgramRow>
    {
        public string LongRowName { get; set; }
        public string ShortRowName { get; set; }
    }

    /// <summary>
    /// Groups a data object, a list of liked rows and a time stamp in one value.
    /// </summary>
    public class OfflineObject
    {
        public SelroNexObject SelroNexObject { get; set; }
        public List<LikedProgramRows> LikedProgramRows { get; set; }
        public DateTime TimeStamp { get; set; }
    }

    /// <summary>
    /// One feed post as the Social list shows it.
    /// </summary>
    public class SocialFeedPageList
    {
        public string StatusId { get; set; }
        public string ProfileImageUrl { get; set; }
        public string ScreenName { get; set; }
        public string Username { get; set; }
        /// <summary>
        /// Relative text from TimeAgo; the parsed time is kept separately in DateTime.
        /// </summary>
        public string CreatedAt { get; set; }
        public string Text { get; set; }
        public string Link { get; set; }
        public string Source { get; set; }
        public string MediaUrl { get; set; }
        /// <summary>
        /// Derived from the trimmed MediaUrl: true when it is non-empty, with the matching margin
        /// from MediaMargins.
        /// </summary>
        public bool MediaVisibility { get; set; }
        public Thickness MediaMargin { get; set; }
        public DateTime DateTime { get; set; }
        /// <summary>
        /// 1 for each post except the last, which gets 0.
        /// </summary>
        public int SeparatorHeight { get; set; }
    }

    /// <summary>
    /// One session row of a track, with its speaker's details copied in.
    /// </summary>
    public class ProgramRow
    {
        public int Id { get; set; }
        public string Time { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public string Role { get; set; }
        public string Bio { get; set; }
        public string Photo { get; set; }
        public string LinkedIn { get; set; }
        public string Twitter { get; set; }
        public string NameAndRole { get; set; }
        public string TimeAndPlace { get; set; }
        /// <summary>
        /// Holds an image file name, "thumbup1.png" or "thumbup2.png", that also records the like
        /// state.
        /// </summary>
        public string LikedOrNot { get; set; }
        /// <summary>
        /// The session Id as a string.
        /// </summary>
        public string RowId { get; set; }
        public Color BackgroundColor { get; set; }
        /// <summary>
        /// True when the session has a SpeakerId.
        /// </summary>
        public bool ThumbIsVisible { get; set; }
    }

    /// <summary>
    /// A speaker with the topic, description and time-and-place of their first session.
    /// </summary>
    public class SpeakersPageList
    {
        public string Name { get; set; }
        public string Role { get; set; }
        public string Photo { get; set; }
        public string Bio { get; set; }
        public string Topic { get; set; }
        public string Description { get; set; }
        public string TimeAndPlace { get; set; }
        public int SeparatorHeight { get; set; }
    }

    /// <summary>
    /// A partner as the Partners list shows it.
    /// </summary>
    public class PartnersPageList : Partner
    {
        /// <summary>
        /// 0 for the last partner, 1 otherwise.
        /// </summary>
        public int SeparatorHeight { get; set; }
    }
}
