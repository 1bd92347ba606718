/*
 * Singleton exposing request timeline data: event counts, a node timeline and start, success and
 * failure counters, all settable only inside the class. Awake initializes it automatically when
 * autoInit is set.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.DebugTools.RequestAnalytic;

public class RequestAnalytic : Singleton<RequestAnalytic> {
	
	public Dictionary<string, int> EventOccurences {
		get;
		private set;
	}
	public LinkedList<Assets.Scripts.DebugTools.RequestAnalytic.RequestAnalyticNode> TimeLine {
		get;
		private set;
	}
	public bool Initialized {
		get;
		private set;
	}

	LinkedList<RequestAnalyticNode> closeNode;
	LinkedList<RequestAnalyticNode> openNode;

	public int StartNodeNb {
		get;
		private set;
	}
	public int SuccessEndNodeNb {
		get;
		private set;
	}
	public int FailEndNodeNb {
		get;
		private set;
	}

    public int maxLogCount = 2048;

    public bool autoInit; 
	public void Initialize() {
	}

	public void StartEvent(Request r, string key) {
    }


    public void EndEvent(Request r, string key, bool isSuccess) {
    }

    /// <summary>
    /// Base Awake runs first, then Initialize runs only if autoInit is set and Initialized is still
    /// false.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        if (autoInit && !Initialized) {
            Initialize();
        }
    }

}
