/*
 * Plain data classes for the event content: sessions grouped into three tracks, speakers,
 * partners, social feed posts, venue and about text. Sessions link to speakers through SpeakerId
 * matched against Speaker.Id, and Helper turns these classes into the page lists.
 */
using System.Collections.Generic;

namespace TalbeNo
{
    /// <summary>
    /// One session. StartsAt is kept as text and parsed with DateTime.Parse wherever a time is
    /// shown or sorted, so it must parse under the current culture.
    /// </summary>
    public class Programum
    {
        public int Id { get; set; }

        public string StartsAt { get; set; }

        public string Topic { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Null for a session without a speaker: speaker fields then come out empty and the like
        /// thumb is hidden.
        /// </summary>
        public int? SpeakerId { get; set; }

        /// <summary>
        /// 0, 1 and 2 pick circle colors; other values reuse the color of 0.
        /// </summary>
        public int ColorId { get; set; }
    }

    /// <summary>
    /// If any of the three lists is null, Helper skips the whole program rebuild.
    /// </summary>
    public class Program
    {
        public List<Programum> DevOps { get; set; }

        public List<Programum> Data { get; set; }

        public List<Programum> Architectures { get; set; }
    }

    public class Gps
    {
        public double Lat { get; set; }

        public double Lon { get; set; }
    }

    public class Venue
    {
        public string Name { get; set; }

        public string Address { get; set; }

        public Gps Gps { get; set; }
    }

    public class Block
    {
        public string Title { get; set; }

        public string Text { get; set; }
    }

    /// <summary>
    /// Every string field is trimmed when the feed list is built, so none may be null.
    /// </summary>
    public class Feed
    {
        public string StatusId { get; set; }

        public string ProfileImageUrl { get; set; }

        public string ScreenName { get; set; }

        public string Username { get; set; }

        public string CreatedAt { get; set; }

        public string Text { get; set; }

        public string Link { get; set; }

        public string MediaUrl { get; set; }

        /// <summary>
        /// 1 Twitter, 2 Instagram, anything else Facebook (see Helper.GetSourceText).
        /// </summary>
        public int Source { get; set; }
    }

    public class Speaker
    {
        /// <summary>
        /// Matched against Programum.SpeakerId in every speaker lookup.
        /// </summary>
        public int Id { get; set; }

        public string Name { get; set; }

        public string Role { get; set; }

        public string Photo { get; set; }

        public string Bio { get; set; }

        public string Twitter { get; set; }

        public string LinkedIn { get; set; }
    }

    public class Partner
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string Type { get; set; }

        public string Photo { get; set; }

        public string Url { get; set; }
    }

    public class About
    {
        public List<Block> Blocks { get; set; }

        public string Facebook { get; set; }

        public string Twitter { get; set; }

        public string LinkedIn { get; set; }
    }
}
