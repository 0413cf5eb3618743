/*
 * Debug menu widget with no members beyond those of WidgetBase.
 */
using UnityEngine;

public class DebugMenu : WidgetBase
{
}
