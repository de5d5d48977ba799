/*
 * Message for the pvp_building_change_troops command, carrying a building type string;
 * answerByName is always true.
 */
namespace Data.Server.Battle
{
	public class SMPVPBuildingChangeTroops : SMBase
	{
		public const string CommandName = "pvp_building_change_troops";
		
		public string type;
		
		public SMPVPBuildingChangeTroops() : base(CommandName) {}
		
		public SMPVPBuildingChangeTroops(string type) : base(CommandName) {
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
