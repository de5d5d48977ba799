/*
 * Loads hero gear templates from the "heroes_gear.json" file through the shared SimpleLibrary
 * base, reading entries under the "heroes" root.
 */
using Common;



using Platform.Storage;


namespace Game.Gear
{
	public class HeroGearLibrary : SimpleLibrary<HeroGearTemplate>
	{
		private const string TemplatesFilePath = "heroes_gear.json";

		public HeroGearLibrary(ILog log, ISimpleDiskStorage simpleStorage) : base(log, simpleStorage, TemplatesFilePath)
		{
		}

		protected override string rootName { get { return "heroes"; } }
	}
}
