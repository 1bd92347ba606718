/*
 * Holds a serializable workingAtChest value that starts at -1.
 */
using UnityEngine;

[System.Serializable]
public class UserGoblinChestWorker
{
    public int workingAtChest = -1;

    public UserGoblinChestWorker()
    {
    }
}
