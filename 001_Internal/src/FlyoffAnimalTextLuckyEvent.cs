/*
 * Lucky-event variant of the animal text flyoff, with no added members.
 */
using UnityEngine;

public class FlyoffAnimalTextLuckyEvent : FlyoffAnimalText
{
}
