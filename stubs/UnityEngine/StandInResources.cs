// The Unity stand-in's control for assets that are not files (no Unity counterpart): a host may answer Resources.Load
// for objects a Unity project keeps as assets (prefabs), which the stand-in cannot read from ResourcesFolder.
using System;

namespace UnityEngine
{
	public static partial class StandIn
	{
		// Asked by Resources.Load (path, type) when no file under ResourcesFolder answers; null when it has nothing.
		public static Func<string, Type, Object> ResourceProvider;
	}
}
