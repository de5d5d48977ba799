/*
 * Builds a registry of battle modifications when constructed. Each type in this assembly that
 * carries ModificationAttribute is instantiated once, through its public constructor taking a
 * single ILog, and stored under the attribute's name. getModification then returns that same
 * instance on every request for the name, or null for a name that was never registered.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Game.Battle.Modification;

namespace Game.Battle.Modification {
	public class ModificationFactory {
		private const string LogTag = "ModificationFactory";
		private ILog _log;
		private Dictionary<string, IModification> _modification = new  Dictionary<string, IModification> ();

		public ModificationFactory (ILog log) {
			this._log = log;
			loadAllModifications ();
		}

		private void loadAllModifications () {
			this._log.Log (LogTag, "Load modifications");
			Assembly assm = GetType ().Assembly;
			var types = assm.GetTypes ();
			for (int i = 0; i < types.Length; i++) {
				var atts = types [i].GetCustomAttributes (typeof(ModificationAttribute), true);
				for (int e = 0; e < atts.Length; e++) {
					var instance = types [i].GetConstructor (new Type[] { typeof(ILog) }).Invoke (new object[] { this._log });
					// Dictionary.Add throws on a repeated key, so two attributed types sharing one
					// name make the factory's constructor fail.
					_modification.Add ((atts [e] as ModificationAttribute).ModificationName, (instance as IModification));
				}
			}
			this._log.Log (LogTag, "Modifications loaded");
		}

		public IModification getModification (string modificationName) {
			if (!this._modification.ContainsKey (modificationName)) {
				return null;
			}
			return this._modification [modificationName];
		}
	}
}
