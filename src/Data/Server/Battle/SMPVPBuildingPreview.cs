/*
 * Message for the pvp_building_preview command, carrying a building type string; answerByName is
 * always true.
 */
namespace Data.Server.Battle
{
	public class SMPVPBuildingPreview : SMBase
	{
		public const string CommandName = "pvp_building_preview";
		
		public string type;
		
		public SMPVPBuildingPreview() : base(CommandName) {}
		
		public SMPVPBuildingPreview(string type) : base(CommandName) {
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
