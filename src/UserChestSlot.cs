/*
 * Scene references for one chest slot; its collider object identifies tapped slots.
 */
using UnityEngine;

public class UserChestSlot : MonoBehaviour
{
    public bool freeChestSlot;
    public GameObject transparentChest;
    public GameObject ray;
    public GameObject collider;
}
