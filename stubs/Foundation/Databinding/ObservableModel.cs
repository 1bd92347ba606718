// Stand-in for the Foundation databinding library for Unity (Foundation.Databinding): the observable models that
// binders bind to. IObservableModel raises PropertyChanged(memberName, value) on NotifyProperty; ObservableBehaviour
// is the MonoBehaviour model (the GUI view models), ObservableObject the plain-object model (it runs its coroutines on
// the library's ObservableHandler), ObservableCollection<T> a list that announces its changes.
using System.Collections;
using UnityEngine;

namespace Foundation.Databinding
{
	public delegate void PropertyChangedHandler(string memberName, object value);

	public interface IObservableModel
	{
		/// <summary>Raised with the member's name and its new value each time the model notifies a change.</summary>
		event PropertyChangedHandler PropertyChanged;

		void NotifyProperty(string memberName, object value);
	}

	public class ObservableBehaviour : MonoBehaviour, IObservableModel
	{
		public event PropertyChangedHandler PropertyChanged;

		public void NotifyProperty(string memberName, object value)
		{
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler(memberName, value);
			}
		}

		/// <summary>Subclasses call it first from their own Awake; the base needs no set-up.</summary>
		protected virtual void Awake()
		{
		}

		/// <summary>A destroyed model drops its listeners.</summary>
		protected virtual void OnDestroy()
		{
			PropertyChanged = null;
		}
	}

	public class ObservableObject : IObservableModel
	{
		public event PropertyChangedHandler PropertyChanged;

		public void NotifyProperty(string memberName, object value)
		{
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler(memberName, value);
			}
		}

		/// <summary>Runs the coroutine on the library's ObservableHandler, as a plain object has no frame loop of its own.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return ObservableHandler.Instance.StartCoroutine(routine);
		}

		/// <summary>Stops a coroutine started with StartCoroutine.</summary>
		public void StopCoroutine(IEnumerator routine)
		{
			ObservableHandler.Instance.StopCoroutine(routine);
		}
	}

	/// <summary>A list that raises CollectionChanged on each change (the BCL's ObservableCollection).</summary>
	public class ObservableCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>
	{
	}
}
