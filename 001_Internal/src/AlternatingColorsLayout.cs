/*
 * Declares a ValidationBehavior subclass that adds no fields or methods.
 */
using UnityEngine;

public class AlternatingColorsLayout : ValidationBehavior { }
