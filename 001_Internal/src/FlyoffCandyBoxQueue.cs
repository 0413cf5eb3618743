/*
 * Queued candy box flyoff, adding nothing to FlyoffCandyBox.
 */
using UnityEngine;

public class FlyoffCandyBoxQueue : FlyoffCandyBox
{
}
