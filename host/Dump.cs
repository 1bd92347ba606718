using System;
using System.Linq;
using UnityEngine;
using Core.InGameModels;
namespace Host
{
	public static class Dump
	{
		static bool once;
		public static void Run()
		{
			foreach (var e in UnityEngine.Object.FindObjectsOfType<Entity>())
			{
				if (!(e is Hero)) continue;
				Console.WriteLine("DUMP " + e.CodeName + " state=" + e.State + " pos=" + e.Position + " local=" + e.transform.localPosition + " parent=" + (e.transform.parent ? e.transform.parent.name + e.transform.parent.position : "-"));
				var pf = ((Mover)e).Pathfinder; var ac = AvoidanceController.instance;
				Console.WriteLine("   push=" + pf.AvoidancePushDir + " ac=" + (ac ? ac.LeftBot + " size=" + ac.Size + " rt=" + (ac.RenderTex ? ac.RenderTex.width + "x" + ac.RenderTex.height : "null") + " cam=" + (ac.Cam ? ac.Cam.isActiveAndEnabled + " tgt=" + (ac.Cam.targetTexture != null) : "null") : "none"));
				if (!once) { once = true; Console.WriteLine("COMPS " + string.Join(",", e.GetComponents<Component>().Select(c => c.GetType().Name))); }
			}
		}
	}
}
