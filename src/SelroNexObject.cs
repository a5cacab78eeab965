/*
 * Plain data holder whose settable properties group a success flag with feed, program, speaker,
 * partner, venue and about sections.
 */
using System.Collections.Generic;

namespace TalbeNo
{
    public class SelroNexObject
    {
        public SelroNexObject() { }

		public bool Success { get; set; }

		public List<Feed> Feed { get; set; }

		public Program Program { get; set; }

		public List<Speaker> Speakers { get; set; }

		public List<Partner> Partners { get; set; }

		public Venue Venue { get; set; }

		public About About { get; set; }
    }
}
