/*
 * Critical-hit animal text flyoff for lucky events, adding nothing to its parent.
 */
using UnityEngine;

public class FlyoffAnimalTextCriticalHitLuckyEvent : FlyoffAnimalTextCriticalHit
{
}
