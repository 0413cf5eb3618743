using UnityEngine;

/// <summary>
/// Behavior for shop footer widget
/// </summary>
public class WidgetScrollableShopFooter : WidgetScrollable
{
    public override ISortable Data
    {
        // The footer carries no sortable data.
        get { return null; }
    }

    public override void populate(object data)
    {
        // Data is ignored; the footer is always shown.
        NGUITools.SetActive(this, true);
    }
}
