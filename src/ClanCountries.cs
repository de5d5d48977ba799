/*
 * Loads the clan country list from a JSON file in simple disk storage once, at construction, and
 * exposes it as countries.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Platform.Storage;
using UnityEngine;

public class ClanCountries
{
    #region FIELDS

    private const string FilePath = "clan_countries.json";
    public List<string> countries { get; private set; }

    [UsedImplicitly]
    private class ClanCountriesFile
    {
        public List<string> objects;
    }   

    #endregion
    
    #region CTOR

    public ClanCountries(ILog log, ISimpleDiskStorage simpleStorage)
    {
        var files = simpleStorage.readObject<ClanCountriesFile>(FilePath);
        // When readObject returns null, countries becomes an empty list, so callers can iterate it
        // without a null check.
        countries = files != null ? files.objects : new List<string>();
    }

    #endregion
}
