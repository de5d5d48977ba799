/*
 * Loads clan colour, background and emblem templates from a JSON file in simple disk storage once,
 * at construction, into clanImagesGO.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Platform.Storage;
using UnityEngine;

public class ClanImages
{
    #region FIELDS

    private const string FilePath = "clan_images.json";
    public ClanImgObj clanImagesGO;
    
    public class ColourTemplate
    {
        public string id;
        public string colorHex;
    }
    
    public class ImageTemplate
    {
        public string id;
        public string image_name;
    }

    [UsedImplicitly]
    public class ClanImagesFile
    {
        public ClanImgObj objects;
    }

    [UsedImplicitly]
    public class ClanImgObj
    {
        public List<ColourTemplate> colours;
        public List<ImageTemplate> backgrounds;
        public List<ImageTemplate> emblems;
    }   

    #endregion
    
    #region CTOR

    public ClanImages(ILog log, ISimpleDiskStorage simpleStorage)
    {
        var files = simpleStorage.readObject<ClanImagesFile>(FilePath);
        // When readObject returns null, a new ClanImgObj is used, but its three lists stay null,
        // so callers must still check them.
        clanImagesGO = files != null ? files.objects : new ClanImgObj();
    }
    #endregion
}
