/*
 * Registers ClanHelper as the IClanHelper service and supplies the clan visuals it is asked for.
 * Flags load straight from a country code. Emblems and backgrounds first look up an image name by
 * id in the clan model's lists, then load that name from their sprite folder. Colours are parsed
 * from the hex string stored with the matching colour id.
 */
using System;
using Common;
using Core;
using Data;
using Platform;
using Game;
using Server;
using Data.GameObjects;
using Data.GameObjects.Clan;
using Game.Auxiliary;
using GameGUI.Windows.Clan;
using UnityEngine;
using Object = UnityEngine.Object;

public class ClanHelperReg : IServiceInitializer
{
	public void registerServices(IIoC ioc)
	{
		ioc.register<IClanHelper, ClanHelper>();
	}
}

public class ClanHelper : IClanHelper
{
	private const string LogTag = "ClanHelper";
	private const string ClanFlagsPath = "GUI/Sprites/Flags";
	private const string ClanBackPath = "GUI/Sprites/Clan/Backgrounds";
	private const string ClanEmblemPath = "GUI/Sprites/Clan/Emblems";

	private IResourceManager _resourceManager;

	private LazyInjection<GameGUI.Windows.Clan.IClanModel> _clanModel = new LazyInjection<GameGUI.Windows.Clan.IClanModel>();
	private LazyInjection<ILog> _log = new LazyInjection<ILog>();

	public ClanHelper(IResourceManager resourceManager)
	{
		_resourceManager = resourceManager;
	}

	public Sprite getFlagSprite(string countryCode)
	{
		// The resource path is the folder and the code joined by a slash; for example, "RU" loads
		// "GUI/Sprites/Flags/RU".
		return _resourceManager.getResource<Sprite>(string.Format("{0}/{1}", ClanFlagsPath, countryCode));
	}

	public Sprite getEmblemSprite(string imgId)
	{
		// imgId is expected to match an entry in clanEmblems, because the image_name of the first
		// match is read directly and then appended to the emblem folder.
		string emblemName = _clanModel.instance.clanEmblems.Find(emblem => emblem.id == imgId).image_name;
		return _resourceManager.getResource<Sprite>(string.Format("{0}/{1}", ClanEmblemPath, emblemName));
	}

	public Sprite getBackgroundSprite(string imgId)
	{
		string emblemName = _clanModel.instance.clanBackgrounds.Find(back => back.id == imgId).image_name;
		return _resourceManager.getResource<Sprite>(string.Format("{0}/{1}", ClanBackPath, emblemName));
	}

	public Color getColor(string colorId)
	{
		// The colour id must match an entry in clanImgColours; its colorHex string is converted by
		// GUIUtils.hexToColor.
		return GameGUI.GUIUtils.hexToColor(_clanModel.instance.clanImgColours.Find(color => color.id == colorId).colorHex);
	}
}
