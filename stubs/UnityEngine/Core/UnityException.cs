// Stand-in for the engine's UnityException and the MissingReferenceException family.
using System;

namespace UnityEngine
{
	public class UnityException : Exception
	{
		public UnityException() {}
		public UnityException(string message) : base(message) {}
		public UnityException(string message, Exception inner) : base(message, inner) {}
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException() {}
		public MissingReferenceException(string message) : base(message) {}
	}

	public class MissingComponentException : Exception
	{
		public MissingComponentException() {}
		public MissingComponentException(string message) : base(message) {}
	}
}
