// Stand-in for the engine's UnityEngine.Assertions: the checks really run and throw
// AssertionException when they fail.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception
	{
		public AssertionException(string message, string userMessage)
			: base(userMessage != null ? message + "\n" + userMessage : message) {}
	}

	/// <summary>
	/// Unlike the engine, where these assertion methods are compiled in only when assertions are
	/// enabled and so disappear from release builds, these calls run in every build.
	/// </summary>
	public static class Assert
	{
		public static void IsTrue(bool condition) { IsTrue(condition, null); }
		public static void IsTrue(bool condition, string message) { if (!condition) throw new AssertionException("Value was False", message); }
		public static void IsFalse(bool condition) { IsFalse(condition, null); }
		public static void IsFalse(bool condition, string message) { if (condition) throw new AssertionException("Value was True", message); }
		public static void IsNull<T>(T value) where T : class { IsNull(value, null); }
		public static void IsNull<T>(T value, string message) where T : class { if (!is_null(value)) throw new AssertionException("Value was not Null", message); }
		public static void IsNotNull<T>(T value) where T : class { IsNotNull(value, null); }
		public static void IsNotNull<T>(T value, string message) where T : class { if (is_null(value)) throw new AssertionException("Value was Null", message); }
		public static void AreEqual<T>(T expected, T actual) { AreEqual(expected, actual, null); }

		public static void AreEqual<T>(T expected, T actual, string message)
		{
			if (!EqualityComparer<T>.Default.Equals(expected, actual))
				throw new AssertionException("Values are not equal.\nExpected: " + expected + " == " + actual, message);
		}

		public static void AreNotEqual<T>(T expected, T actual) { AreNotEqual(expected, actual, null); }

		public static void AreNotEqual<T>(T expected, T actual, string message)
		{
			if (EqualityComparer<T>.Default.Equals(expected, actual))
				throw new AssertionException("Values are equal.\nExpected: " + expected + " != " + actual, message);
		}

		private static bool is_null(object value)
		{
			Object o = value as Object;
			return (object)o != null ? o == null : value == null;
		}
	}
}
