using System.Collections.Generic;

namespace TalbeNo
{
    /// <summary>
    /// One session in a track; StartsAt is kept as text and parsed wherever it is used.
    /// </summary>
    public class Programum
    {
        public int Id { get; set; }

        public string StartsAt { get; set; }

        public string Topic { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Null for sessions without a speaker; those rows show no like thumb.
        /// </summary>
        public int? SpeakerId { get; set; }

        public int ColorId { get; set; }
    }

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
}
