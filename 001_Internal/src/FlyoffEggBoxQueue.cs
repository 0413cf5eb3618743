/*
 * Queued egg box variant of the egg flyoff, with no added members.
 */
using UnityEngine;

public class FlyoffEggBoxQueue : FlyoffEgg
{
}
