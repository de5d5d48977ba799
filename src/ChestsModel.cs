using UnityEngine;
using Common;
using System.Collections.Generic;
using Data.GameObjects;
using Game.Auxiliary;
using Data.Server;

/// <summary>
/// Chest settings: period length, chests per period and a per-region cap.
/// </summary>
public class ChestsSettings
{
    public int period;
    public int chestsPerPeriod;
    public Dictionary <string, int> maxChestsPerRegion = new Dictionary<string, int>();
}
public class ChestsData
{
    public int collectedChests; // количество уже собранных сундуков с момента последнего обнуления
    public int lostChests;      // количество упущенных сундуков
    public long questStartTime; // с какого времени различимы поисковые квесты в поисках сундуков
}
