/*
 * Holds a list of cutscene sequences and filters it against a SequenceQuery. A query field left
 * null or empty adds no constraint, and every field that is set must hold. Query heroes are
 * checked twice: as participants the sequence must provide, and against the sequence's own hero
 * filters. selectSequences returns the matches in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

namespace Game.Sequences
{
	public class SequenceManager
	{
		private const string LogTag = "SequenceManager";

		private List<CutsceneSequence> _sequences;
		
		public SequenceManager(ILog log, List<CutsceneSequence> sequences)
		{
			_sequences = sequences;
		}

		/// <summary>
		/// Returns the list given to the constructor, not a copy.
		/// </summary>
		public List<CutsceneSequence> getAllSequences()
		{
			return _sequences;
		}
		
		public List<CutsceneSequence> selectSequences(SequenceQuery query)
		{
			List<CutsceneSequence> result = new List<CutsceneSequence>();

			foreach (var sequence in _sequences)
			{
				if (isSequenceTheOneILookingFor(sequence, query))
				{
					result.Add(sequence);
				}
			}
			

			return result;
		}

		private static bool isSequenceTheOneILookingFor(CutsceneSequence sequence, SequenceQuery query)
		{
			if (query.category != null)
			{
				if (sequence.category != query.category.Value)
				{
					return false;
				}
			}

			if (query.heroes != null)
			{
				if (!hasHeroesINeed(sequence.heroes, query.heroes))
				{
					return false;
				}
				if (!areHeroesMatchFilters(sequence.heroFilters, query.heroes))
				{
					return false;
				}
			}

			if (query.specialName != null)
			{
				if (sequence.specialName != query.specialName)
				{
					return false;
				}
			}

			if (query.action != null)
			{
				if (sequence.sequenceType != query.action.Value)
				{
					return false;
				}
			}
			
			// A sequence marked BattleArena.All matches any arena once the earlier checks have
			// passed. Any other sequence is compared by enum name with query.arena, and an empty
			// query arena accepts it.
			if(sequence.arena == BattleArena.All)
			{
				return true;
			}
			
			if(!string.IsNullOrEmpty(query.arena))
			{
				if (sequence.arena.ToString() != query.arena)
				{
					return false;
				}
			}
			
			return true;
		}

		/// <summary>
		/// Each query hero must claim a different sequence hero, because matches are removed from a
		/// copy of the list. So two query heroes that both fit only one sequence hero fail on the
		/// second one. Matching takes the first fitting hero in list order.
		/// </summary>
		private static bool hasHeroesINeed(List<CutsceneSequenceHero> heroes, List<HeroQuery> heroesInQuery)
		{
			List<CutsceneSequenceHero> heroesTmp = new List<CutsceneSequenceHero>(heroes);
			
			foreach (HeroQuery heroInQuery in heroesInQuery)
			{
				var index = heroesTmp.FindIndex((CutsceneSequenceHero x) => isSutableHero(x, heroInQuery));
				if (index != -1)
				{
					heroesTmp.RemoveAt(index);
				}
				else
				{
					return false;
				}
			}
			
			return true;
		}

		private static bool isSutableHero(CutsceneSequenceHero hero, HeroQuery heroInQuery)
		{
			if (heroInQuery.heroRole != null)
			{
				if (hero.heroRole != heroInQuery.heroRole.Value)
				{
					return false;
				}
			}
			if (heroInQuery.heroType != null)
			{
				// heroType matches on shared bits: with values 5 and 4 the AND is 4, a match,
				// while 5 and 2 give 0, no match.
				if ((hero.heroType & heroInQuery.heroType ?? 0) == 0)
				{
					return false;
				}
			}

			return true;
		}
		
		/// <summary>
		/// An OnlyFor filter needs at least one query hero to match it, and an Exclude filter needs
		/// none to. A sequence without filters passes, and filters of any other type add no
		/// constraint.
		/// </summary>
		private static bool areHeroesMatchFilters(List<SequenceFilterHero> heroFilters, List<HeroQuery> heroesInQuery)
		{
			if (heroFilters == null || heroFilters.Count <= 0)
			{
				return true;
			}
			
			foreach (SequenceFilterHero heroInFilter in heroFilters)
			{
				int index = heroesInQuery.FindIndex((HeroQuery x) => isMatchHeroFilter(heroInFilter, x));

				if (heroInFilter.filterType == SequenceFilterHero.FilterType.OnlyFor && index < 0)
				{
					return false;
				}

				if (heroInFilter.filterType == SequenceFilterHero.FilterType.Exclude && index >= 0)
				{
					return false;
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// The role is compared only when the query gives one, and names only when both sides have
		/// one, so a filter with no name matches any hero name.
		/// </summary>
		private static bool isMatchHeroFilter(SequenceFilterHero hero, HeroQuery heroInQuery)
		{
			if (heroInQuery.heroRole != null)
			{
				if (hero.heroRole != heroInQuery.heroRole.Value)
				{
					return false;
				}
			}

			if (!string.IsNullOrEmpty(heroInQuery.heroName) && !string.IsNullOrEmpty(hero.heroName) && hero.heroName != heroInQuery.heroName)
			{
				return false;
			}
			
			return true;
		}
	}
}
