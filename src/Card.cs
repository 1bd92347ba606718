using System;
using Newtonsoft.Json;
using Core.Enums;
using UnityEngine;

/// <summary>
///     Merging <see cref="SkillData" /> and <see cref="MazeCard" />.<br />
///     Types that Inherit this type are: <see cref="GameCard" /> <br />
///     Get the cardCodeName that represents it's properties if needed,
///     use <see cref="PropertyCardCodeName" />
/// </summary>
[Serializable]
public abstract class Card
{
    public string codeName;

    public Rarity rarity;

    protected Card()
    {
    }

    [SerializeField]
    public string BaseCodeName
    {
        // Recomputed from codeName on every read.
        get { return CardToBaseCodeName(codeName); }
    }

    public enum CardClassType
    {
        Card,
        GameCard
    }

    [JsonIgnore]
    public virtual CardClassType ClassType
    {
        get { return CardClassType.Card; }
    }

    public static string SimpleToCardCodeName(string codeName)
    {
        return codeName + "Card";
    }

    public static string CardToSimpleCodeName(string cardCodeName)
    {
        // Removes every "Card", not only the suffix, so a name containing "Card" in the middle
        // loses that too.
        return cardCodeName.Replace("Card", string.Empty);
    }

    public static string CardToBaseCodeName(string cardCodeName)
    {
        // A name whose first underscore is at index 0, or that has none, is returned unchanged;
        // "Archery_CCard" gives "Archery".
        var index = cardCodeName.IndexOf('_');
        return index < 1 ? cardCodeName : cardCodeName.Substring(0, index);
    }

    public static string CardToSkillCodeName(string cardCodeName)
    {
        // Will not modify the input
        return "Spawn" + cardCodeName.Replace("Card", string.Empty);
    }

    public static string SkillToCardCodeName(string skillCodeName)
    {
        // Remove "Spawn" prefix from the card name.  Assumes any card name that starts with Spawn is a "real" Spawn card
        // if it is not a real Spawn card then it will just get the Card suffix appended to it
        // Since real Spawn cards follow the convention of Spawn{BaseName}Card this will work
        if (skillCodeName.StartsWith("Spawn", StringComparison.OrdinalIgnoreCase) && skillCodeName.Length > 5)
        {
            // "SpawnFatZombie" gives "FatZombieCard"; the length check keeps a bare "Spawn" from
            // becoming just "Card".
            return skillCodeName.Substring(5, skillCodeName.Length - 5) + "Card";
        }
        
        return skillCodeName + "Card";
    }

    public static string SkillToBaseCodeName(string skillCodeName)
    {
        return CardToBaseCodeName(CardToSimpleCodeName(skillCodeName));
    }

    // This will work with any card codeName including generic skills ex: "spawnFatZombie"(from Maze and Battle skills) or
    // "SpawnFatZombieCard"
    public static string AnyToLocalizationKey(string anyCodeName)
    {
        // Normalizes through card and simple forms first, so "SpawnFatZombieCard" and
        // "spawnFatZombie" style inputs both end as a base name.
        return "CARD_" + CardToBaseCodeName(CardToSimpleCodeName(SkillToCardCodeName(anyCodeName)));
    }

    public static string AnyToDescriptionLocalizationKey(string anyCodeName)
    {
        return "CARD_" + CardToBaseCodeName(CardToSimpleCodeName(SkillToCardCodeName(anyCodeName))) + "_DESC";
    }

    /// Deprecated
    public static Rarity CodeNameToRarity(string codeName)
    {
        // With no underscore the index is -1 and Substring throws, so every name passed here must
        // contain one.
        var index = codeName.IndexOf('_');
        // Easy parsing for all our cards that "end" in, for example: Archery_CCard
        // Take the char after the underscore and interpret it as Rarity Letter
        return codeName.Substring(index)[1].ToString().ToRarity();
    }

    public override string ToString()
    {
        return codeName;
    }
}
