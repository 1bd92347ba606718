/*
 * Pairs a card code name with a float weight, and can copy itself.
 */
using System;

[Serializable]
public class CardWeight {

    public float weight;
    public string cardCodeName;
    public CardWeight Clone()
    {
        // A shallow copy is enough because a float and an immutable string are never shared
        // mutably.
        return (CardWeight)this.MemberwiseClone();
    }
}
