/*
 * Exposes two evolve icon sprites, orange and green, as serialized component fields.
 */
using UnityEngine;

public class CollectionCardReferenceContainer : MonoBehaviour
{
    public Sprite evolveIconOrange;
    public Sprite evolveIconGreen;
}
