// Stand-in for the UI toolkit (NGUI): UIDrawCall. Nothing is drawn, so no widget has one; the
// type exists for the members the game reads when one is present.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public int renderQueue = 3000;
}
