/*
 * Animal text flyoff, inheriting all behavior from FlyoffTextUp unchanged.
 */
using UnityEngine;

public class FlyoffAnimalText : FlyoffTextUp
{
}
