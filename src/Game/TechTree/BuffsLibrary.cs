/*
 * Defines the Buff template, a type plus a value for each level. It loads those templates from
 * buffs.json through SimpleLibrary and registers the library as ISimpleLibrary<Buff>.
 */
using System.Collections.Generic;
using Platform.Storage;
using Core;

namespace Game.TechTree
{

    public class BuffsLibraryServiceInitializer : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<ISimpleLibrary<Buff>, BuffsLibrary>();
        }
    }
    
    public class Buff
    {
        public string type = null;
        /// <summary>
        /// CabinInfo indexes this list by the player's current level and shows the value times 100
        /// as a percent, so 0.05 shows as +5%.
        /// </summary>
        public List<float> levels = new List<float>();
    }

    public class BuffsLibrary : SimpleLibrary<Buff>
    {
        private const string TemplatesFilePath = "buffs.json";

        public BuffsLibrary(ILog log, ISimpleDiskStorage simpleStorage) :
            base(log, simpleStorage, TemplatesFilePath)
        {
        }
    }
}
