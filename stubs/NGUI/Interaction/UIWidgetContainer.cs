// Stand-in for the UI toolkit (NGUI): UIWidgetContainer, the base of the toolkit's interactive
// containers (buttons, toggles, grids, tables, popup lists).
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour { }
