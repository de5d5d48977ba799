/*
 * Message for the pvp_building_fortify command, carrying a building type string; answerByName is
 * always true.
 */
namespace Data.Server.Battle
{
	public class SMPVPBuildingFortify : SMBase
	{
		public const string CommandName = "pvp_building_fortify";
		
		public string type;
		
		public SMPVPBuildingFortify() : base(CommandName) {}
		
		public SMPVPBuildingFortify(string type) : base(CommandName) {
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
