/*
 * Registers RegionTransporter as the implementation of IRegionTransporter in the given IoC
 * container.
 */
using UnityEngine;
using Core;
using GameGUI.ScreenManagement;

namespace Game.Mission
{
    public class RegionTransporterServiceInitializer : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IRegionTransporter, RegionTransporter>();
        }
    }
}
