/*
 * Lucky event flyoff, adding nothing beyond FlyoffBase behavior.
 */
using UnityEngine;

public class FlyoffLuckyEvent : FlyoffBase
{
}
