using UnityEngine;
using Prime31;

/// <summary>
/// A distinct FlyoffCandy kind with no added behaviour.
/// </summary>
public class FlyoffCandyBox : FlyoffCandy
{
}
