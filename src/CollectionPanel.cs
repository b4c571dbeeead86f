/*
 * Drives a collapsible list of collectible groups inside a menu panel. On enable it numbers each
 * group's items upward from the group's own hierarchy index, clears both content text fields and
 * selects the header reset button. SetNavigation wires explicit up and down links through the
 * headers and, for open groups only, through their items, so controller navigation passes over
 * closed groups. SetItem turns a hierarchy index into a row position among the visible rows and
 * hands the row count and that position to the scroll helper.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class CollectionPanel : BasePanel 
{
	//inspector
	public Transform contentParent;
	public StoryID.StoryType panelType;
	public Text ContentHeader;
	public Text Contentfield;
	public Selectable headerRestButton;
	public Slider scrollSlider;

	public Color NormalColor;
	public Color HightlightedColor;

	public ScrollRect collectionScrollRect;
	public ScrollRectHelper buttonContainerHelper;
	public RectTransform contentPanel;
	public CollectibleMenuGroup GroupPrefab;

	public List<CollectibleMenuGroup> groups;

	private List<GameObject> navigation;

	[System.Serializable]
	public class CollectionHolder
	{
		public List<CollectibleMenuItem> collection;
	}



	void OnEnable()
	{
		foreach (var group in groups)
		{
			// Items are numbered from the group's index plus one, so a group at 10 with three
			// items gives them 11, 12 and 13; SetItem keeps the last match, so overlapping ranges
			// between groups would select the later row.
			int index = group.hierarchyIndex;
			foreach (var item in group.items)
			{
				index++;
				item.hierarchyIndex = index;
			}
		}
		ContentHeader.text = String.Empty;
		Contentfield.text = String.Empty;
		if (groups != null)
		{
			EventSystem.current.SetSelectedGameObject(headerRestButton.gameObject);
		}
	}

	public void SetNavigation()
	{
		for (var index = 0; index < groups.Count; index++)
		{
			var group = groups[index];

			//to header
			var headerNavigation = new Navigation();
			headerNavigation.mode = Navigation.Mode.Explicit;
			// Up from a header goes to the previous group's last item when that group is open,
			// otherwise to its header; the first header goes up to the reset button.
			headerNavigation.selectOnUp = (index != 0) ? (groups[index - 1].Open ? groups[index - 1].items[groups[index - 1].items.Count - 1].Selectable : groups[index - 1].selector) : this.headerRestButton;
			// Down from a header enters the group's first item when it is open, else goes to the
			// next header, and the last header of a closed group has no down target.
			headerNavigation.selectOnDown = (group.Open) ? group.items[0].Selectable : (index >= groups.Count - 1) ? null : groups[index + 1].selector;

			headerNavigation.selectOnLeft = scrollSlider;
			group.selector.navigation = headerNavigation;

			//to group items
			for (var itemIndex = 0; itemIndex < group.items.Count; itemIndex++)
			{
				var item = group.items[itemIndex];
				var itemNavigation = new Navigation();
				itemNavigation.mode = Navigation.Mode.Explicit;
				itemNavigation.selectOnUp = (itemIndex != 0) ? group.items[itemIndex - 1].Selectable : group.selector;
				// The last item of a group hands down to the next group's header, and the last
				// item of the last group has no down target.
				itemNavigation.selectOnDown = (itemIndex >= group.items.Count - 1) ? (index >= groups.Count - 1) ? null : groups[index + 1].selector : group.items[itemIndex + 1].Selectable;
				itemNavigation.selectOnLeft = scrollSlider;
				itemNavigation.selectOnRight = null;
				item.Selectable.navigation = itemNavigation;

			}

		}

	}

	public void SetItem(int index)
	{
		// realIndex counts visible rows, every header plus the items of open groups only. Example:
		// group A open with 2 items and group B closed give rows A, A1, A2, B, so realIndex ends
		// at 4 and B's header is row 3.
		var realIndex = 0;
		var selIndex = 0;
		for (int i = 0; i < groups.Count; i++)
		{
			var group = groups[i];
		
			if (group.hierarchyIndex == index)
			{
				selIndex = realIndex;
			}
			realIndex++;
			if (groups[i].Open)
			{
				for (int j = 0; j < groups[i].items.Count; j++)
				{
					var item = group.items[j];
					if (item.hierarchyIndex == index)
					{
						selIndex = realIndex;
					}
					realIndex++;
				}
			}
		}
		// Turning auto off makes the helper use FixedCount instead of counting the active children
		// of the scroll content, which would not match these logical rows.
		buttonContainerHelper.auto = false;
		buttonContainerHelper.FixedCount = realIndex;
		buttonContainerHelper.SetSelectedItem(selIndex);
	}

	void OnDisable()
	{

	}

}
