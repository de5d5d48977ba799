/*
 * Holds search criteria shaped after CutsceneSequence: hero queries, special name, nullable action
 * and category, arena as a string, and a sub-name.
 */
using System.Collections.Generic;
using Data;

namespace Game.Sequences
{
	public class SequenceQuery
	{
		public List<HeroQuery> heroes;
		public string specialName;
		public SequenceType? action;
		public CutsceneSequenceCategory? category;
		public string arena;
        public string sequenceSubName;
    }

	public class HeroQuery
	{
		public HeroRole? heroRole;
		public HeroType? heroType; 
		public string heroName;
	}
}
