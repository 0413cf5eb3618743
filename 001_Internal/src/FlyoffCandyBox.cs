/*
 * Candy box variant of the candy flyoff, with no added members.
 */
using UnityEngine;

public class FlyoffCandyBox : FlyoffCandy
{
}
