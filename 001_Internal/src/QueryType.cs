/*
 * Primitive value kinds: Bool 0, Double 1, Int 2, String 3, and Invalid -1.
 */
using System;

public enum QueryType
{
	Invalid = -1,

	Bool = 0,
	Double,
	Int,
	String
}
