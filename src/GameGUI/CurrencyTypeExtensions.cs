/*
 * Maps a currency type to the Recompense member of the same name. Any parse failure, such as a
 * name with no matching member, yields Recompense.none.
 */
using System;
using Game.Auxiliary;
using UnityEngine;

namespace GameGUI
{
    public static class CurrencyTypeExtensions
    {
        public static Recompense getRecompenceType(this Currency.Type type)
        {
            try
            {
                return (Recompense) Enum.Parse(typeof(Recompense), type.ToString());
            }
            catch
            {
                return Recompense.none;
            }
        }
        
    }
}
