/*
 * Loads gear templates from the "gear.json" file through the shared SimpleLibrary base, reading
 * entries under the "items" root.
 */
using Common;

using Platform.Storage;



namespace Game.Gear
{
	public class GearLibrary : SimpleLibrary<GearTemplate>
	{
		private const string TemplatesFilePath = "gear.json";

		public GearLibrary(ILog log, ISimpleDiskStorage simpleStorage) : base(log, simpleStorage, TemplatesFilePath)
		{
		}

		protected override string rootName { get { return "items"; } }
	}
}
