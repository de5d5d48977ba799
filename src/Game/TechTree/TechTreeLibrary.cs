/*
 * Defines the ship templates of the tech tree, loaded from tech_tree.json. Each ship has a name,
 * unlock time, price and a map from buff id to a buff template with requirements, a level range
 * and data for each level. The library is registered as ISimpleLibrary<TechTree>.
 */
using System.Collections.Generic;
using Platform.Storage;
using Game.Auxiliary;
using Game.Requirements;
using Core;

namespace Game.TechTree
{

    public class TechTreeLibraryServiceInitializer : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<ISimpleLibrary<TechTree>, TechTreeLibrary>();
        }
    }

    public class TechTreeBuff
    {
        public List<Requirement> reqs = null;
        public int min_level = 0;
        public int max_level = 0;
        public int hide_reqs = 0;
        /// <summary>
        /// Each level entry is a list. TechTreeModel.getRefundCount parses element 1 of it as a
        /// reward and adds up its tech points.
        /// </summary>
        public List<List<object>> levels = null;
    }

    public class TechTree
    {
        public string ship_name = null;
        public int unlock_time = 0;
        public RecompenseHelper ship_price = null;
        public Dictionary<string, TechTreeBuff> buffs = null;
    }

    public class TechTreeLibrary : SimpleLibrary<TechTree>
    {
        private const string TemplatesFilePath = "tech_tree.json";

        public TechTreeLibrary(ILog log, ISimpleDiskStorage simpleStorage) :
            base(log, simpleStorage, TemplatesFilePath)
        {
        }
    }

}
