using System.Collections.Generic;
using Core;
using Game.Auxiliary;
using Platform.Storage;

namespace Game.Store
{
    /// <summary>
    /// A hero booster from boosters.json, bought for its price; all_of gives heroes of every listed rarity, one_of of one.
    /// </summary>
    public class Booster
    {
        public string product_id;
        public RecompenseHelper price;
        public List<BoosterGenerateParameters> all_of;
        public Dictionary<string, BoosterGenerateParameters> one_of;
        public ProductClient client = new ProductClient();
    }

    /// <summary>
    /// How many heroes a booster gives of the rarity named by hero.hero_id.column_name: amount is [min, max].
    /// </summary>
    public class BoosterGenerateParameters
    {
        public List<int> amount;
        public HeroFilter hero;

        public class HeroFilter
        {
            public Column hero_id;
        }

        public class Column
        {
            public string column_name;
        }
    }

    public class BoosterLibraryServiceInitializer : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<ISimpleLibrary<Booster>, BoosterLibrary>();
        }
    }

    public class BoosterLibrary : SimpleLibrary<Booster>
    {
        public BoosterLibrary(ILog log, ISimpleDiskStorage simpleStorage) :
            base(log, simpleStorage, StoreScreenModel.BoostersFileName)
        {
        }
    }
}
