using System;
using System.Collections.Generic;
using Data.GameObjects;

namespace Game.Battle.Modification {
	/// <summary>
	/// A battle modification (fog, rain, ambush...): changes the heroes before the battle and tells
	/// the battle which cutscenes show it.
	/// </summary>
	public interface IModification {
		bool isShowOnIntro { get; }
		bool isShowOnDodge { get; }
		bool isShowOnDamage { get; }
		string introModifier { get; }
		void init (List<GOHero> heroes, ModificationData modificationData);
		void beforeBattle ();
	}

	/// <summary>
	/// Base of the modifications; used as is, it is the battle without modification.
	/// </summary>
	public class Modification : IModification {
		protected const string LogTag = "Modification";
		protected ILog _log;
		protected List<GOHero> _heroes = new List<GOHero> ();
		protected ModificationData _modificationData = new ModificationData ();

		public Modification (ILog log) {
			_log = log;
		}

		public virtual bool isShowOnIntro { get { return false; } }
		public virtual bool isShowOnDodge { get { return false; } }
		public virtual bool isShowOnDamage { get { return false; } }
		public virtual string introModifier { get { return string.Empty; } }

		/// <summary>
		/// The hero list is shared with the generator, not copied.
		/// </summary>
		public void init (List<GOHero> heroes, ModificationData modificationData) {
			_heroes = heroes;
			_modificationData = modificationData ?? new ModificationData ();
		}

		public virtual void beforeBattle () {
			_log.LogFormat (LogTag, "Before battle: {0}", GetType ().Name);
		}
	}

	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
	public class ModificationAttribute : Attribute {
		public string ModificationName { get; private set; }

		public ModificationAttribute (string modificationName) {
			ModificationName = modificationName;
		}
	}

	/// <summary>
	/// One entry of battle_modifiers.json.
	/// </summary>
	public class ModificationData {
		public int initiative_mod;
		public float dodge_mod;
		public float poison_dmg;
		public float range_attack_mod;
	}
}
