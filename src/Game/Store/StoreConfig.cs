/*
 * Data holder for the store config: a revision number and a list of item strings.
 */
using System.Collections.Generic;

namespace Game.Store
{
    /// <summary>
    /// Store config.
    /// </summary>
    public class StoreConfig
    {
        public int store_rev;
        public List<string> items = new List<string>();
    }
}
