/*
 * Registers ClanModel as the IClanModel implementation, so resolving IClanModel from the container
 * yields a ClanModel.
 */
using Core;
using System;
using Common;
using Data;
using Data.GameObjects;
using Data.GameObjects.Clan;
using Data.Server;
using Data.Server.Clan;
using Game;
using Platform;
using Game.Clan;
using Server;
using Object = UnityEngine.Object;
using GameGUI.Windows.Clan;


namespace GameGUI.Windows.Clan
{
	public class ClanModelReg : IServiceInitializer
	{
		public void registerServices(IIoC ioc)
		{
			ioc.register<IClanModel, ClanModel>();
		}
	}
}
