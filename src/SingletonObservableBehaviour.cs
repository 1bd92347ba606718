/*
 * Gives an ObservableBehaviour the same newest-wins static instance as Singleton, and also keeps
 * its object alive across scene loads.
 */
using UnityEngine;
using Foundation.Databinding;

public abstract class SingletonObservableBehaviour<T> : ObservableBehaviour where T : SingletonObservableBehaviour<T> {
	public static T instance;

	protected SingletonObservableBehaviour<T> InstanceCheck(SingletonObservableBehaviour<T> instanceCheck) {
		if(instanceCheck != null && instanceCheck != this) {
			DestroyImmediate(instanceCheck.gameObject);
		}
		
		return this;
	}

	protected override void Awake() {
		base.Awake();

		instance = InstanceCheck(instance) as T;

		// An ancestor with a DontDestroyOnLoad component is taken to handle persistence for the
		// hierarchy, so the call is then skipped.
		for(Transform tp = transform.parent; tp != null; tp = tp.parent)
			if(tp.GetComponent<DontDestroyOnLoad>()) return;

		DontDestroyOnLoad(gameObject);
	}

	protected override void OnDestroy() {	
		base.OnDestroy();

		if(instance == this) instance = null;
	}
}
