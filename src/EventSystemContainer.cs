/*
 * Persistent singleton holding event-system references; on Start it forces the touch input module
 * active and destroys the standalone module.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventSystemContainer : PersistentSingleton<EventSystemContainer> {
	public EventSystem eventSystem;
	public StandaloneInputModule standaloneInputModule;
	public TouchInputModule touchInputModule;
	// Use this for initialization
	void Start () {
		touchInputModule.forceModuleActive = true;
		DestroyImmediate(standaloneInputModule);
	}
}
