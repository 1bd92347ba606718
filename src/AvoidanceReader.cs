/*
 * Runs the controller's pathfinder sampling right after the camera renders.
 */
using UnityEngine;

public class AvoidanceReader : MonoBehaviour
{
    void OnPostRender()
    {
        if(AvoidanceController.instance)        AvoidanceController.instance.UpdatePathfindersPosition();
    }
}
