/*
 * A list view of division rows that also draws labelled separator objects between groups of rows.
 * On each refresh it destroys the old separators, then places one clone of the separator template
 * per distinct extra position. Each clone is labelled with the localized text from the data
 * source's separatorText. It also forwards each pooled row's clan-war click to its own
 * onClanWarClick event.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Controls;
using Data.GameObjects.Clan;
using Data;

public class DivisionView : ListView<DivisionElement, GOClanMeta>
{
	[SerializeField]
	private GameObject separator;

	private readonly LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();

	public event Action<GOClanMeta> onClanWarClick;

	/// <summary>
	/// Null when the bound data source is not an ExtraDataSource.
	/// </summary>
	private ExtraDataSource<GOClanMeta> _data
	{
		get { return DataSource as ExtraDataSource<GOClanMeta>; }
	}

	protected override void RefreshData()
	{
		base.RefreshData();

		// Returns if there are no extra positions or no separator template.
		var separatorPositions = GetExtraPositions();
		if (separatorPositions == null || separator == null) return;

		// Clones made by Instantiate keep the template name with a "(Clone)" suffix, so a name
		// match finds every separator from earlier refreshes.
		var listChildren = transform
			.Cast<Transform>()
			.Where(child => child.name.Contains(separator.name))
			.Select(child => child.gameObject)
			.ToList();

		listChildren.ForEach(child => Destroy(child));

		var distinctSeparatorPositions = separatorPositions.Distinct().ToList();
		// The count is capped by both lists, so a position without matching text gets no
		// separator.
		for (var i = 0; i < distinctSeparatorPositions.Count && i < _data.separatorText.Count; i++)
		{
			var separatorGO = Instantiate(separator);
			separatorGO.transform.parent = transform;
			separatorGO.transform.localScale = Vector3.one;
			// With the pivot at the top (y == 1) rows grow downward, so the stored y is negated.
			var local_pos_y = (ListPivot.y == 1f) ? distinctSeparatorPositions[i].y * -1f : distinctSeparatorPositions[i].y;
			separatorGO.transform.localPosition = new Vector2(distinctSeparatorPositions[i].x, local_pos_y);

			var textComponent = separatorGO.GetComponentInChildren<Text>();
			if (textComponent != null && _data != null)
			{
				textComponent.text = _localization.instance.localizedOrKey(_data.separatorText.ElementAt(i));
			}

			separatorGO.SetActive(true);
		}
	}

	protected override void SetupPoolItem(DivisionElement item)
	{
		base.SetupPoolItem(item);

		// Subscribed once per pooled item, so reused items do not stack handlers.
		item.onClanWarClick += clanData => 
		{
			if (onClanWarClick != null)
				onClanWarClick (clanData);
		};
	}
}
