/*
 * Records named timing intervals using Time.realtimeSinceStartup in one static FullFlowData that
 * every caller shares. RegisterFlowPoint opens a named interval, and RegisterEndFlowPoint closes
 * it and moves it into the step list. The data can be summarised, written to a file as JSON or
 * loaded from a file, and Start replaces it with a fresh empty set.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class GameFlowAnalyser : PersistentSingleton<GameFlowAnalyser>
{
    [Serializable]
    public class GameFlowStep
    {
        public string label;
        public float start;
        /// <summary>
        /// Stays -1 only when a step is created without an end value, for example a step
        /// deserialized from JSON that has no end field.
        /// </summary>
        public float end = -1f;
    }

    [Serializable]
    public class FullFlowData
    {
        public Dictionary<string, float> openFlows = new Dictionary<string, float>();
        public List<GameFlowStep> flowSteps = new List<GameFlowStep>();
    }

    /// <summary>
    /// Static, so it is shared across instances and survives scene loads; LoadFromFile and Start
    /// replace the whole object.
    /// </summary>
    private static FullFlowData data = new FullFlowData();

    public static Dictionary<string, float> OpenFlows => data.openFlows;
    public static List<GameFlowStep> FlowSteps => data.flowSteps;

    public static void RegisterFlowPoint(string name)
    {
        // Opening a name that is already open overwrites its start time, so each name has at most
        // one open interval.
        OpenFlows[name] = Time.realtimeSinceStartup;
    }

    public static void RegisterEndFlowPoint(string name, bool warnIfMissing = true)
    {
        float start;
        // Opened at 2.0 and ended at 5.5, a flow becomes a step {start 2.0, end 5.5} and is
        // removed from the open set.
        if (OpenFlows.TryGetValue(name, out start))
        {
            OpenFlows.Remove(name);
            RegisterCapturedFlow(name, start, Time.realtimeSinceStartup);
        }
        else if (warnIfMissing)
        {
            Debug.LogWarning("No open flow point " + name);
        }
    }

    public static void RegisterCapturedFlow(string name, float startTime, float endTime)
    {
        FlowSteps.Add(new GameFlowStep() {label = name, start = startTime, end = endTime});
    }

    public static List<GameFlowStep> TakeSummaryListOfSteps()
    {
        // The new list holds the same step objects; open flows are appended as zero-length steps
        // with end equal to start.
        List<GameFlowStep> steps = new List<GameFlowStep>(FlowSteps);
        foreach (var kvp in OpenFlows)
        {
            steps.Add(new GameFlowStep() {label = kvp.Key, start = kvp.Value, end = kvp.Value});
        }

        return steps;
    }

    public static void SaveToFile(string filePath)
    {
        var json = ToJSON();
        System.IO.File.WriteAllText(filePath, json);
        Debug.Log($"Saved flow to {filePath}");
    }

    public static string ToJSON()
    {
        var json =
            JsonConvert.SerializeObject(data);
        return json;
    }

    public static void LoadFromFile(string filePath)
    {
        // Skips the read when IsNullOrEmpty reports the path; otherwise the loaded data replaces
        // everything recorded so far.
        if(filePath.IsNullOrEmpty()) return;
        var json = System.IO.File.ReadAllText(filePath);
        data = JsonConvert.DeserializeObject<FullFlowData>(json);
    }

    protected void Start()
    {
        // Anything recorded before this Start runs is discarded.
        data = new FullFlowData();
    }
}
