// Stand-in for the Foundation databinding library for Unity (Foundation.Databinding): ObservableHandler, the hidden
// persistent GameObject component on which the library's plain objects (ObservableObject) run their coroutines. The
// game destroys these objects on a restart; the next use makes a new one.
using UnityEngine;

namespace Foundation.Databinding
{
	public class ObservableHandler : MonoBehaviour
	{
		static ObservableHandler instance;

		public static ObservableHandler Instance
		{
			get
			{
				if (instance == null)
				{
					var go = new GameObject("_ObservableHandler");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<ObservableHandler>();
				}
				return instance;
			}
		}
	}
}
