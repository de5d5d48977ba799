/*
 * Custom attribute holding a tactic name, set once in the constructor and read back through
 * TacticName.
 */
using UnityEngine;
using System;

namespace Game.Battle
{
	public class BattleTacticAttribute : Attribute
	{
		private string _tacticName;

		public BattleTacticAttribute (string tacticName)
		{
			this._tacticName = tacticName;
		}

		public string TacticName {
			get {
				return this._tacticName;
			}
		}
	}
}
