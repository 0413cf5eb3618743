/// <summary>
/// Base of the plain (non-component) singletons: the one instance is created on first use of
/// Instance, or by instantiate.
/// </summary>
public class Singleton<T> where T : class, new()
{
	private static T s_instance = null;

	public static T Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new T();
			}

			return s_instance;
		}
	}

	/// <summary>
	/// Creates the instance now if it does not exist yet.
	/// </summary>
	public static void instantiate()
	{
		if (s_instance == null)
		{
			s_instance = new T();
		}
	}
}
