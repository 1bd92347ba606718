/// <summary>
/// Single instance of a plain class, created on first use of Instance.
/// </summary>
public abstract class StaticSingleton<T> where T : class, new()
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new T();
			}

			return instance;
		}
	}
}
