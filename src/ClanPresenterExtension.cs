/*
 * Builds the data for a clan's activity pie chart. getChart turns the quest, boss and war slices
 * of a clan's activity data into three coloured Chart entries through the toChart overloads. Each
 * entry's details come from reading the fields of that activity's info object by reflection. When
 * every slice is zero, the entries are swapped for one placeholder slice.
 */
using System.Collections.Generic;
using Data;
using Data.GameObjects.Clan;
using Facebook.MiniJSON;
using Game;
using GameGUI.Windows.Profile;
using Platform;
using Server;
using UnityEngine;

public static class ClanPresenterExtension
{
    public static List<Chart> getChart(GOExtraClanInfo clan)
    {
        var chart = new List<Chart>();

        chart.Add(clan.activities.pie.quest.toChart(GameGUI.GUIConstant.ColorInfo, "events"));
        chart.Add(clan.activities.pie.boss.toChart(GameGUI.GUIConstant.ColorWarning, "bosses"));
        chart.Add(clan.activities.pie.war.toChart(GameGUI.GUIConstant.ColorActionExtra, "wars"));

        // If the quest, boss and war values are all zero, the three real entries are discarded. A
        // single dummy slice of value 1 in the paltry colour takes their place, so the chart still
        // draws a full circle rather than an empty one.
        if (!Common.Utils.has(chart, value => value.value != 0))
        {
            chart.Clear();
            chart.Add(new Chart(GameGUI.GUIConstant.ColorPaltry, 1, string.Empty, new Chart.ChartDetail[0]) {dummy = true});
        }

        return chart;
    }

    //------------------------------------------------------------------------------------------------------------//

    public static Chart toChart(this ClanActivities.Quest item, Color color, string name)
    {
        // The slice value is the activity's own value. Its info object is expanded into details
        // whose names all begin with the slice name, so the legend can tell slices apart.
        return new Chart(color,
                         item.value,
                         name,
                         toChartDetail(item.info, name));
    }

    public static Chart toChart(this ClanActivities.Boss item, Color color, string name)
    {
        // Same mapping as the quest overload; the three overloads differ only in the activity type
        // they accept.
        return new Chart(color,
                         item.value,
                         name,
                         toChartDetail(item.info, name));
    }

    public static Chart toChart(this ClanActivities.War item, Color color, string name)
    {
        return new Chart(color,
                         item.value,
                         name,
                         toChartDetail(item.info, name));
    }

    //------------------------------------------------------------------------------------------------------------//

    private static Chart.ChartDetail[] toChartDetail(this object item, string prependToName)
    {
        // GetFields() with no arguments returns the public fields of the runtime type, in no
        // guaranteed order. Each field becomes one detail named prefix_field, so a field "x" read
        // with prefix "bosses" gives "bosses_x", paired with its boxed value.
        var fields = item.GetType().GetFields();
        var ret = new Chart.ChartDetail[fields.Length];

        for (int i = 0; i < fields.Length; i++)
        {
            var field = fields[i];
            var value = field.GetValue(item);
            var name = string.Format("{0}_{1}", prependToName, field.Name);
            ret[i] = new Chart.ChartDetail(name, value);
        }

        return ret;
    }
}
