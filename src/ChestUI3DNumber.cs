/*
 * Component holding one public integer that Unity serializes.
 */
using UnityEngine;

public class ChestUI3DNumber : MonoBehaviour
{
    public int number;
}
