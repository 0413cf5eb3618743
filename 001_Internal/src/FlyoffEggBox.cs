using UnityEngine;
using Prime31;

/// <summary>
/// A distinct FlyoffEgg kind with no added behaviour.
/// </summary>
public class FlyoffEggBox : FlyoffEgg
{
}
