/*
 * Message for the pvp_building_claim_rewards command, carrying a building type string;
 * answerByName is always true.
 */
namespace Data.Server.Battle
{
	public class SMPVPBuildingClaimRewards : SMBase
	{
		public const string CommandName = "pvp_building_claim_rewards";
		
		public string type;
		
		public SMPVPBuildingClaimRewards() : base(CommandName) {}
		
		public SMPVPBuildingClaimRewards(string type) : base(CommandName) {
			this.type = type;
		}

		public override bool answerByName
		{
			get
			{
				return true;
			}
		}
	}
}
