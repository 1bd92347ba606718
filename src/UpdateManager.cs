/*
 * Runs registered UpdateBase components one after another in a coroutine. UpdateElements waits for
 * end of frame, then UpdateDelay seconds, then sorts the list by QueueIx. For each active element,
 * it waits UpdateStartDelay, calls DoUpdate and waits UpdateTime before moving on.
 * onUpdateElementsEnd fires after the last element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UpdateManager : MonoBehaviour {
    public Action onUpdateElementsEnd;
    public bool UpdateOnEnable;
	
	private bool isUpdating;
	public float UpdateDelay = 1;
    private List<UpdateBase> elementsToUpdate = new List<UpdateBase>();

    public void AddToUpdateList(UpdateBase eu) {
		// Registration and removal are ignored while a run is in progress, so the list does not
		// change while it is being waited on or enumerated; duplicates are never added.
		if (isUpdating) {
			return;
		}

        if (!elementsToUpdate.Contains(eu)) {
            elementsToUpdate.Add(eu);
        }
    }

	public void RemoveToUpdateList(UpdateBase eu) {
		if (isUpdating) {
			return;
		}

		if (elementsToUpdate.Contains(eu)) {
			elementsToUpdate.Remove(eu);
		}
	}

	/// <summary>
	/// Update elements here
	/// </summary>
    public void UpdateElements() {
        StartCoroutine(UpdateElementsCoroutine());
    }

	/// <summary>
	/// Update elements
	/// </summary>
	private IEnumerator UpdateElementsCoroutine() {
		yield return new WaitForEndOfFrame();
		isUpdating = true;
		if (elementsToUpdate.Count <= 0) {
			isUpdating = false;
			yield break;
		}

		yield return new WaitForSeconds(UpdateDelay);
        // OrderBy is stable, so elements with equal QueueIx keep their registration order.
        elementsToUpdate = elementsToUpdate.OrderBy(e => e.QueueIx).ToList();
        foreach (UpdateBase eu in elementsToUpdate) {
			if (eu.isActiveAndEnabled) {
				if (eu.UpdateStartDelay > 0) {
					yield return new WaitForSeconds(eu.UpdateStartDelay);
				}

                eu.DoUpdate();
                yield return new WaitForSeconds(eu.UpdateTime);
			}
        }

        if (onUpdateElementsEnd != null) {
            onUpdateElementsEnd();
        }

		isUpdating = false;
    }

    private void OnEnable() {
        if (UpdateOnEnable) {
			UpdateElements();
        }
    }
}
