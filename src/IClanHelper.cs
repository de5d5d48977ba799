/*
 * Looks up clan flag, emblem and background sprites, and colours, by id.
 */
using UnityEngine;

public interface IClanHelper
{
    Sprite getFlagSprite(string countryCode);
    Sprite getEmblemSprite(string imgId);
    Sprite getBackgroundSprite(string imgId);
    Color getColor(string colorId);
}
