/*
 * Debug GUI. Test01 records the public methods of obj01's runtime type as dictionary keys, and
 * Test02 reports whether each public method of obj02's runtime type is one of those keys.
 */
using UnityEngine;
using Core.InGameModels;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;

public class TestScript : MonoBehaviour {

    public Entity obj01;

    public Entity obj02;

    Dictionary<MethodInfo, bool> dic = new Dictionary<MethodInfo, bool>();

    /// <summary>
    /// Types are matched by simple name only, so methods declared on any type named Object,
    /// Component, Transform or MonoBehaviour are skipped.
    /// </summary>
    static List<string> _skip = new List<string>{"Component", "Transform", "MonoBehaviour", "Object"};

    void OnGUI()
    {
        if (GUILayout.Button("Test01"))
        {
            MethodInfo[] info = obj01.GetType().GetMethods();
            foreach (MethodInfo mi in info)
            {
                if (_skip.Contains(mi.DeclaringType.Name))
                    continue;
                this.LogError("Adding {0}:true", mi.Name);
                // Add throws on a key that is already present, for example on a second Test01
                // press with the same type.
                dic.Add(mi, true);
            }
        }

        if (GUILayout.Button("Test02"))
        {
            MethodInfo[] info = obj02.GetType().GetMethods();
            foreach (MethodInfo mi in info)
            {
                if (_skip.Contains(mi.DeclaringType.Name))
                    continue;
                this.LogError("Contains {0} ? {1}", mi.Name, dic.ContainsKey(mi));
            }
        }
    }

}
