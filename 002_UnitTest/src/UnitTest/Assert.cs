using System.Runtime.CompilerServices;

namespace UnitTest
{
	/// <summary>
	/// The checks a test method makes. A failed check throws TestException, which TestCase records
	/// as the test's failure. Each check throws itself, with no helper in between, because
	/// TestException takes the file and line from the frame two above its constructor: the test
	/// method that called the check. For the same reason the checks are never inlined.
	/// </summary>
	public static class Assert
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void isTrue(bool condition)
		{
			if (!condition)
				throw new TestException("Expected true, was false");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void isFalse(bool condition)
		{
			if (condition)
				throw new TestException("Expected false, was true");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void isNotNull(object value)
		{
			if (value == null)
				throw new TestException("Expected a value, was null");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void isEqual<T>(T expected, T actual)
		{
			if (!object.Equals(expected, actual))
				throw new TestException("Expected: " + format(expected) + ", was: " + format(actual));
		}

		private static string format(object value)
		{
			return value == null ? "null" : "'" + value + "'";
		}
	}
}
