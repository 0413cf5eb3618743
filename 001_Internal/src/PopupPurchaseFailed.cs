/*
 * Declares a popup with no behaviour of its own beyond PopupBase.
 */
using UnityEngine;

public class PopupPurchaseFailed : PopupBase
{	
}
