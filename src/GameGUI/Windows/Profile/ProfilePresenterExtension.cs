/*
 * Turns profile statistic items into Chart slices for the profile pies. Each typed overload copies
 * the item's value and name and builds detail entries from its info object by reflection. As a
 * result, the details follow the public fields of whatever info type the data carries, and the
 * chart name becomes the prefix of every detail name.
 */
using Common;
using Data.GameObjects;
using static Data.GameObjects.ProfilePvE;
using static Data.GameObjects.ProfilePvP;
using GameGUI;
using UnityEngine;

namespace GameGUI.Windows.Profile
{
	public static class ProfilePresenterExtension
	{
		public static Chart toChart(this ProfileGeneral.BattleItem item, Color color, string name)
		{
			return new Chart(color, item.value, name, toChartDetail(item.info, name));
		} 
		
		public static Chart toChart(this ProfilePvE.Encounters item, Color color, string name)
		{
			return new Chart(color, item.value, name, toChartDetail(item.info, name));
		}

		public static Chart toChart(this ProfilePvE.Special item, Color color, string name)
		{
			return new Chart(color, item.value, name, toChartDetail(item.info, name));
		}

		public static Chart toChart(this ProfilePvP.PvPBuilding item, Color color, string name)
		{
			return new Chart(color, item.value, name, toChartDetail(item.info, name));
		}

		public static Chart toChart(this ProfilePvP.Tournament item, Color color, string name)
		{
			return new Chart(color, item.value, name, toChartDetail(item.info, name));
		}

		public static Chart toChart(this ProfilePvP.PvPShip item, Color color, string name)
		{
			return new Chart(color, item.value, name, toChartDetail(item.info, name));
		}

        public static Chart toChart(this ProfilePvP.ClanWars item, Color color, string name)
        {
            return new Chart(color, item.value, name, toChartDetail(item.info, name));
        }

        public static Chart toChart(this ProfileClan.EventData item, Color color, string name)
        {
            return new Chart(color, item.value, name, toChartDetail(item.info, name));
        }

        public static Chart toChart(this ProfileClan.BossData item, Color color, string name)
        {
            return new Chart(color, item.value, name, toChartDetail(item.info, name));
        }

        public static Chart toChart(this ProfileClan.WarData item, Color color, string name)
        {
            return new Chart(color, item.value, name, toChartDetail(item.info, name));
        }

		public static Chart toChart(this ProfileDefenders.PieItem item, Color color, string name)
        {
            return new Chart(color, item.value, name, toChartDetail(item.info, name));
        }

        /// <summary>
        /// Makes one detail per public field of the runtime type of item, in reflection order. Each
        /// is named prefix_field, so a field named wins under pvp_tour gives pvp_tour_wins. Values
        /// are passed as boxed objects. Item must be non-null because GetType is called on it.
        /// </summary>
        private static Chart.ChartDetail[] toChartDetail(this object item, string prependToName)
        {
            var fieldInfos =  item.GetType().GetFields();
            var detail = new Chart.ChartDetail[fieldInfos.Length];
            for (var i = 0; i < fieldInfos.Length; i++)
            {
                var fieldInfo = fieldInfos[i];
                var itemValue = fieldInfo.GetValue(item);
                var name = string.Format("{0}_{1}", prependToName, fieldInfo.Name);
                detail[i] = new Chart.ChartDetail(name, itemValue);
            }
            return detail;
        }
	}
}
