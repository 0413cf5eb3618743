// Stand-in for the UI toolkit (NGUI): UIPopupList, a drop-down list of strings. It keeps its
// items and selected value, and a change of value runs onChange with UIPopupList.current set.
// No list is shown.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : UIWidgetContainer
{
	/// <summary>The popup list whose onChange delegates are running.</summary>
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<object> itemData = new List<object>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mSelectedItem;

	/// <summary>The selected item; setting it runs onChange when it changes.</summary>
	public string value
	{
		get { return mSelectedItem; }
		set { Set(value); }
	}

	/// <summary>The data of the selected item.</summary>
	public object data
	{
		get
		{
			int index = items.IndexOf(mSelectedItem);
			return index > -1 && index < itemData.Count ? itemData[index] : null;
		}
	}

	public void Set(string value, bool notify = true)
	{
		if (mSelectedItem != value)
		{
			mSelectedItem = value;
			if (mSelectedItem == null) return;
			if (notify) TriggerCallbacks();
		}
	}

	protected void TriggerCallbacks()
	{
		if (current != this)
		{
			UIPopupList old = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = old;
		}
	}

	public void Clear()
	{
		items.Clear();
		itemData.Clear();
	}

	public void AddItem(string text)
	{
		items.Add(text);
		itemData.Add(null);
	}

	public void AddItem(string text, object data)
	{
		items.Add(text);
		itemData.Add(data);
	}
}
