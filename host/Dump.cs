using System;
using UnityEngine;
namespace Host
{
	public static class Dump
	{
		public static void Run()
		{
			foreach (var t in new Type[] { typeof(MapSettings), typeof(CameraController), typeof(Core.GameplayManager) })
			{
				var all = UnityEngine.Object.FindObjectsOfType(t, true);
				Console.WriteLine("DUMP " + t.Name + ": " + all.Length);
				foreach (var o in all) Console.WriteLine("   " + ((Component)o).gameObject.name + " scene=" + ((Component)o).gameObject.scene.name + " active=" + ((Component)o).gameObject.activeInHierarchy);
			}
			Console.WriteLine("MapSettings.instance=" + (MapSettings.instance == null ? "null" : "set"));
		}
	}
}
