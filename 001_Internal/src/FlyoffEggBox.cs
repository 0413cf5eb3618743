/*
 * Egg box variant of the egg flyoff, with no added members.
 */
using UnityEngine;

public class FlyoffEggBox : FlyoffEgg
{
}
