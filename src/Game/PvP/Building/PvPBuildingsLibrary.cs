/*
 * Library of PvP building templates, which hands the base class the file "pvp_buildings.json" and
 * the root key "buildings".
 */
using Platform.Storage;

namespace Game.PvP.Building
{
	public class PvPBuildingsLibrary : SimpleLibrary<PvPBuildingTemplate>
	{
		private const string TemplatesFilePath = "pvp_buildings.json";

		public PvPBuildingsLibrary(ILog log, ISimpleDiskStorage simpleStorage)
			: base(log, simpleStorage, TemplatesFilePath)
		{
		}

		protected override string rootName
		{
			get
			{
				return "buildings";
			}
		}
	}
}
