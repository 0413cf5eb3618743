// Stand-in for the Leanplum SDK's variables (LeanplumSDK.Var, Var<T>): an A/B variable defined with
// a default. With no service behind it each variable keeps its default, so ValueChanged never fires.
namespace LeanplumSDK
{
	public delegate void VariableChangedHandler();

	public abstract class Var
	{
		public static Var<U> Define<U>(string name, U defaultValue)
		{
			return new Var<U>(name, defaultValue);
		}
	}

	public class Var<T> : Var
	{
		private readonly T m_default_value;

		public Var(string name, T defaultValue)
		{
			m_default_value = defaultValue;
		}

		public event VariableChangedHandler ValueChanged;

		public T Value
		{
			get { return m_default_value; }
		}
	}
}
