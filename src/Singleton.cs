/*
 * Keeps one static instance per subclass: the newest Awake wins and destroys any earlier
 * instance's GameObject, and OnDestroy clears the field only while it still points here.
 */
using UnityEngine;

public abstract class Singleton <T> : DontDestroyOnLoad where T : Singleton<T> {
	public static T instance;
	
	protected Singleton<T> InstanceCheck(Singleton<T> instanceCheck) {
		if(instanceCheck != null && instanceCheck != this) {
			DestroyImmediate(instanceCheck.gameObject);
		}
		
		return this;
	}

	protected override void Awake() {
		instance = InstanceCheck(instance) as T;
	}

	protected virtual void OnDestroy() {
		if(instance == this) instance = null;
	}
}
