/*
 * Measures how much frame rate groups of scene objects cost by disabling each group for a second
 * and comparing FPS before and after. StartAnalyse creates a host object whose Start coroutine
 * starts an FPS counter, waits for its first reading, then runs the animator pass and the renderer
 * pass. Costs from both passes collect in keyToFPSCost and are logged as JSON with the largest
 * first, after which the host destroys itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PerformanceOfObjectsAnalyser : MonoBehaviour
{
	public static void StartAnalyse()
	{
		new GameObject("PerformanceOfObjectsAnalyser").AddComponent<PerformanceOfObjectsAnalyser>();
	}

	public IEnumerator Start()
	{
		base.StartCoroutine(this.UpdateFPS());
		// currentFPS stays 0 until UpdateFPS completes its first one-second sample, and every
		// baseline needs that reading.
		while (this.currentFPS <= 0f)
		{
			yield return null;
		}
		yield return base.StartCoroutine(this.CheckAnimators());
		yield return base.StartCoroutine(this.CheckRenderers());
		yield return null;
		List<PerformanceOfObjectsAnalyser.FPSCostToGroupName> outputList = new List<PerformanceOfObjectsAnalyser.FPSCostToGroupName>();
		// A group whose removal lowered FPS gets a negative cost, which is clamped to 0 here.
		foreach (KeyValuePair<string, float> keyValuePair in this.keyToFPSCost)
		{
			outputList.Add(new PerformanceOfObjectsAnalyser.FPSCostToGroupName
			{
				fpsCost = Mathf.Max(0f, keyValuePair.Value),
				groupName = keyValuePair.Key
			});
		}
		outputList.Sort(new Comparison<PerformanceOfObjectsAnalyser.FPSCostToGroupName>(this.FPSListCompare));
		Debug.Log(Newtonsoft.Json.JsonConvert.SerializeObject(outputList));
		UnityEngine.Object.Destroy(base.gameObject);
		yield break;
	}

	/// <summary>
	/// Compares y to x, so sorting puts the largest cost first.
	/// </summary>
	private int FPSListCompare(PerformanceOfObjectsAnalyser.FPSCostToGroupName x, PerformanceOfObjectsAnalyser.FPSCostToGroupName y)
	{
		return y.fpsCost.CompareTo(x.fpsCost);
	}

	private IEnumerator CheckAnimators()
	{
		this.groups = new Dictionary<string, List<object>>();
		Debug.Log("Check Animators");
		Animator[] animators = UnityEngine.Object.FindObjectsOfType<Animator>();
		for (int i = 0; i < animators.Length; i++)
		{
			if (animators[i].enabled)
			{
				// Only enabled animators are grouped, so none that started disabled gets switched
				// on; animators without a controller share the "NULL" group.
				this.AddObjectToGroup((!animators[i].runtimeAnimatorController) ? "NULL" : animators[i].runtimeAnimatorController.name, animators[i]);
			}
		}
		int c = 0;
		foreach (KeyValuePair<string, List<object>> g in this.groups)
		{
			// For each group: take a baseline, disable the members, wait one second, record the
			// FPS change, re-enable them, then wait one more second to settle before the next
			// group.
			yield return new WaitForEndOfFrame();
			this.StartRegisterFPS("Animators:" + g.Key);
			yield return null;
			foreach (object o in g.Value)
			{
				((Animator)o).enabled = false;
			}
			yield return new WaitForSeconds(1f);
			this.StopRegisterFPS("Animators:" + g.Key);
			foreach (object o2 in g.Value)
			{
				((Animator)o2).enabled = true;
			}
			c++;
			Debug.Log("Progress: " + c + "/" + this.groups.Count);
			yield return new WaitForSeconds(1f);
		}
		yield return null;
		yield break;
	}

	private IEnumerator CheckRenderers()
	{
		this.groups = new Dictionary<string, List<object>>();
		Debug.Log("Check Renderers");
		Renderer[] renderers = UnityEngine.Object.FindObjectsOfType<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			if (renderers[i].enabled)
			{
				// Groups renderers by shared material name; renderers without a material share the
				// "NULL" group.
				this.AddObjectToGroup((!renderers[i].sharedMaterial) ? "NULL" : renderers[i].sharedMaterial.name, renderers[i]);
			}
		}
		int c = 0;
		foreach (KeyValuePair<string, List<object>> g in this.groups)
		{
			yield return new WaitForEndOfFrame();
			this.StartRegisterFPS("Renderers:" + g.Key);
			yield return null;
			foreach (object o in g.Value)
			{
				((Renderer)o).enabled = false;
			}
			yield return new WaitForSeconds(1f);
			this.StopRegisterFPS("Renderers:" + g.Key);
			foreach (object o2 in g.Value)
			{
				((Renderer)o2).enabled = true;
			}
			c++;
			Debug.Log("Progress: " + c + "/" + this.groups.Count);
			yield return new WaitForSeconds(1f);
		}
		yield return null;
		yield break;
	}

	private IEnumerator CheckObjects()
	{
		this.groups = new Dictionary<string, List<object>>();
		Debug.Log("Check Objects");
		GameObject[] gameObjects = UnityEngine.Object.FindObjectsOfType<GameObject>();
		for (int i = 0; i < gameObjects.Length; i++)
		{
			// Only root objects and their direct children are grouped, by name, so objects with
			// equal names are toggled together.
			if (gameObjects[i].transform.parent == null || gameObjects[i].transform.parent.parent == null)
			{
				this.AddObjectToGroup(gameObjects[i].name, gameObjects[i]);
			}
		}
		foreach (KeyValuePair<string, List<object>> g in this.groups)
		{
			yield return new WaitForEndOfFrame();
			this.StartRegisterFPS("Objects:" + g.Key);
			yield return null;
			foreach (object o in g.Value)
			{
				((GameObject)o).SetActive(false);
			}
			yield return new WaitForSeconds(1f);
			this.StopRegisterFPS("Objects:" + g.Key);
			foreach (object o2 in g.Value)
			{
				((GameObject)o2).SetActive(true);
			}
			yield return new WaitForSeconds(1f);
		}
		yield return null;
		yield break;
	}

	private void StartRegisterFPS(string key)
	{
		Debug.Log("Start register FPS for: " + key);
		this.keyToFPSCost[key] = this.currentFPS;
	}

	private void StopRegisterFPS(string key)
	{
		// Cost is the current FPS minus the baseline that StartRegisterFPS stored; for example, 40
		// before and 52 with the group off gives 12.
		float fpsCost = this.currentFPS - this.keyToFPSCost[key];
		this.keyToFPSCost[key] = fpsCost;
		Debug.Log("Stop register FPS for: " + key + " result: " + fpsCost);
	}

	private void AddObjectToGroup(string groupName, object obj)
	{
		List<object> list = null;
		if (!this.groups.TryGetValue(groupName, out list))
		{
			list = (this.groups[groupName] = new List<object>());
		}
		list.Add(obj);
	}

	private IEnumerator UpdateFPS()
	{
		// Loops until the host is destroyed; realtimeSinceStartup keeps the samples independent of
		// Time.timeScale.
		for (;;)
		{
			float startTime = Time.realtimeSinceStartup;
			int frames = 0;
			while (startTime + 1f > Time.realtimeSinceStartup)
			{
				yield return new WaitForEndOfFrame();
				frames++;
			}
			// For example, 58 frames over 1.02 s of real time gives about 56.9 FPS.
			this.currentFPS = frames / (Time.realtimeSinceStartup - startTime);
		}
	}

	private float currentFPS;

	/// <summary>
	/// Replaced at the start of each pass, so it holds only the groups of the pass in progress.
	/// </summary>
	private Dictionary<string, List<object>> groups = new Dictionary<string, List<object>>();

	/// <summary>
	/// Keys are prefixed per pass, for example "Animators:", so equal group names from different
	/// passes stay separate.
	/// </summary>
	private Dictionary<string, float> keyToFPSCost = new Dictionary<string, float>();

	[Serializable]
	public class FPSCostToGroupName
	{
		public float fpsCost;

		public string groupName;
	}
}
