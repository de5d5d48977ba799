/*
 * Message types for the battle_preview, battle_start and battle_finish commands; each passes its
 * command name to SMBase. The parameter types carry fields named as the server expects.
 * SMBattleFinish flattens its parameter object into a positional array, so the order of the
 * entries is part of the message format.
 */
using System.Collections.Generic;
using System.Linq;

namespace Data.Server.Battle
{
	public class SMBattlePreviewParams
	{
		public string ident;
		public string enemy_id;
		public string mission;
		public string episode;
		public string event_id;
		public string war_id;
	}
	
	public class SMBattleFinishParams
	{
		public int qte_count;
		public int free_attacks_count;
		public int dmg;
		public int dmg_taken;
		public int heal;
		public int[] enemy_killed;
		public int[] team_killed;
		
		/// <summary>
		/// Sent as an int flag, not a bool; the finish constructor passes it through unchanged.
		/// </summary>
		public int is_flawless_victory;
		public int enemy_set_killed;
	}

	public class SMBattlePreview : SMBase
	{
		public const string CommandName = "battle_preview";

		public string type;
		public SMBattlePreviewParams @params;
		
		public SMBattlePreview() : base(CommandName) {}
		
		public SMBattlePreview(string type, SMBattlePreviewParams @params) : base(CommandName) {
			this.type = type;
			this.@params = @params;
		}

		/// <summary>
		/// True only when type is exactly "pvp_building"; false for every other preview type.
		/// </summary>
		public override bool answerByName
		{
			get { return type == "pvp_building"; }
		}
	}
	
	public class SMBattleStart : SMBase
	{
		public const string CommandName = "battle_start";
		
		public string battle_id;
		public BattleParameters @params;

		public SMBattleStart() : base(CommandName) {}
		public SMBattleStart(string battleId, bool isAutobattle) : base(CommandName) {
			battle_id = battleId;
			// The bool is encoded as 1 or 0.
			@params = new BattleParameters(){is_autobattle = isAutobattle ? 1 : 0};
		}

		public class BattleParameters
		{
			public int is_autobattle;
		}
	}
	
	public class SMBattleFinish : SMBase
	{
		public const string CommandName = "battle_finish";
		
		public string battle_id;
		public int result;
		public object[] @params;
		
		public SMBattleFinish() : base(CommandName) {}
		public SMBattleFinish(string battleId, int result, SMBattleFinishParams @params) : base(CommandName) {
			battle_id = battleId;
			this.result = result;
			
			var list = new List<object>();
			list.Add(@params.qte_count);
			list.Add(@params.free_attacks_count);
			list.Add(@params.dmg);
			list.Add(@params.dmg_taken);
			list.Add(@params.heal);
			list.Add(@params.enemy_killed);
			list.Add(@params.team_killed);
			list.Add(new[]{ @params.is_flawless_victory, @params.enemy_set_killed});

            this.@params = list.ToArray();
		}
	}
}
