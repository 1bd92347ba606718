/*
 * Destroys every descendant of this object, active or not, while keeping the object itself, by
 * repeatedly destroying transforms that have no children left so each tree goes from the leaves
 * up. It stops once all are gone or after five real seconds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SceneCleaner : MonoBehaviour {
    private const float maxCleaningTime = 5f;
    private const bool doCleaningDiff = false;

    public void CleanGameObjects() {
        Transform[] sceneObjects = GetComponentsInChildren<Transform>(true);
        // Drops this object's own transform, which GetComponentsInChildren includes.
        sceneObjects = sceneObjects.Where(go => go != gameObject.transform).ToArray();
        int sceneObjectsCount = sceneObjects.Length;
        Debug.Log("SceneCleaner CleanGameObjects(), objsCount: " + sceneObjectsCount);
        if (sceneObjectsCount == 0) return;

        Dictionary<Transform, bool> leftToRemove = new Dictionary<Transform, bool>();
        for (int i = 0; i < sceneObjectsCount; i++)
            leftToRemove.Add(sceneObjects[i], true);
        Transform[] leftToRemoveKeys = leftToRemove.Keys.ToArray();

        int removedCount = 0;
        float startTime = Time.realtimeSinceStartup;
        while (removedCount < sceneObjectsCount) {
            for (int transformIndex = 0; transformIndex < leftToRemoveKeys.Length; transformIndex++) {
                // Destroyed transforms compare equal to null through Unity's overloaded equality,
                // and the flag keeps each one counted once.
                if (leftToRemoveKeys[transformIndex] != null && leftToRemove[leftToRemoveKeys[transformIndex]] &&
                    leftToRemoveKeys[transformIndex].childCount == 0) {
                    leftToRemove[leftToRemoveKeys[transformIndex]] = false;
                    removedCount++;
                    // DestroyImmediate detaches the object at once, so its parent can become a
                    // leaf in this or a later pass.
                    DestroyImmediate(leftToRemoveKeys[transformIndex].gameObject);
                }
            }

            // Checked only after a full pass, so one pass can run past the limit.
            if (Time.realtimeSinceStartup >= startTime + maxCleaningTime) {
                Debug.LogWarning("SceneCleaner CleanGameObjects() stopped due to out of time, maxCleaningTime: " +
                                 maxCleaningTime);
                break;
            }
        }

        Debug.Log(string.Format("SceneCleaner CleanGameObjects() done. Removed GameObjects: {0}, cleaning time: {1}.", removedCount, Time.realtimeSinceStartup - startTime));
    }
}
