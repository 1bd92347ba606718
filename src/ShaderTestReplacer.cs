/*
 * A persistent singleton that registers the replaceshaders debug console command. The command maps
 * each configured shader to its replacement by name and swaps the shader on every matching
 * material of the renderers found by FindObjectsOfType. It returns a message with the number of
 * material slots changed, and its arguments are ignored.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ZenleRix;
using ZenleRix;
using Object = UnityEngine.Object;

public class ShaderTestReplacer : PersistentSingleton<ShaderTestReplacer>
{
	[Serializable]
	public class ReplacePair
	{
		public Shader toReplace;
		public Shader replacement;
	}

	public List<ReplacePair> replaceList = new List<ReplacePair>();

	public void Start()
	{
		DebugConsole.RegisterCommand("replaceshaders", ReplaceShaders, null);
	}

	object ReplaceShaders(string[] args)
	{
		var replaceDict = new Dictionary<string, Shader>();
		foreach (var pair in replaceList)
		{
			// Lookup is by shader name; if two pairs name the same shader, the later pair wins.
			replaceDict[pair.toReplace.name] = pair.replacement;
		}

		var replacedMats = 0;
		var renderers = Object.FindObjectsOfType<Renderer>();
		foreach (var r in renderers)
		{
			// Shared materials are edited, so the change reaches every renderer that uses them.
			foreach (var mat in r.sharedMaterials)
			{
				if (mat != null)
				{
					Shader replacement = null;
					if (replaceDict.TryGetValue(mat.shader.name, out replacement))
					{
						mat.shader = replacement;
						++replacedMats;
					}
				}
			}
		}

		return "Replaced " + replacedMats;
	}
}
