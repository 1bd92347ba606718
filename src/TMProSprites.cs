/*
 * Holds the sprite names for building, currency and UI icons, and maps building code names to
 * those icons. It builds TextMesh Pro inline sprite tags from them so strings can embed icons next
 * to text.
 */
using System.Collections.Generic;
using UnityEngine;

public class TMProSprites
{
    /// <summary>
    /// These are public static fields, not constants, so reassigning one changes every later lookup
    /// that uses it.
    /// </summary>
    public static string BuildingWall = "IconWall";
    public static string BuildingFrozenTower = "IconFrozenTower";
    public static string BuildingAntiAirTrap = "IconAATrap";
    public static string BuildingTower = "IconTower";
    public static string BuildingExplosiveTrap = "IconExplosiveTrap";


    public static string BuildingPortal = "IconPortal";
    public static string BuildingAntiAirTower = "IconAATower";
    public static string BuildingDecoy = "IconDecoy";
    public static string BuildingMortar = "IconMortar";
    public static string BuildingBalista = "IconBalista";

    public static string Trophy = "IconRanking";
    public static string Gem = "premiumCurrencyIcon";
    public static string Gold = "goldCurrencyIcon";
    public static string ArrowCompare = "ArrowCompare";

    // Gui icons
    public static string IconMinus = "IconMinus";
    public static string IconEXP = "IconEXP";
    public static string IconTicket = "IconTicket";
    public static string Crown = "IconCrownChest";

    public static string Star = "starGoldBase";

    private static Dictionary<string, int> cbs;

    public static string GetSpriteName(string baseCodeName)
    {
        var spriteName = string.Empty;
        // Both BaracksGoblins variants map to the portal icon and SniperTower to the balista icon.
        // Names not listed are returned unchanged, so an existing sprite name can be passed
        // straight through.
        switch(baseCodeName)
        {
            case "BaracksGoblins":
                spriteName = BuildingPortal;
                break;
            case "BaracksGoblinsTutorial":
                spriteName = BuildingPortal;
                break;
            case "Wall":
                spriteName = BuildingWall;
                break;
            case "UndeadTower":
                spriteName = BuildingTower;
                break;
            case "SniperTower":
                spriteName = BuildingBalista;
                break;
            case "Mortar":
                spriteName = BuildingMortar;
                break;
            case "AntiAirTrap":
                spriteName = BuildingAntiAirTrap;
                break;
            case "DecoyTrap":
                spriteName = BuildingDecoy;
                break;
            case "AntiAirTurret":
                spriteName = BuildingAntiAirTower;
                break;
            case "FrostTower":
                spriteName = BuildingFrozenTower;
                break;
            case "ExplosiveTrap":
                spriteName = BuildingExplosiveTrap;
                break;
            default:
                spriteName = baseCodeName;
                break;
        }

        return spriteName;
    }

    /// <summary>
    /// Entry that ends a line in a list of sprite strings.
    /// </summary>
    public static string newLineMarker = "\n";

    /// <summary>
    /// The sprite tag followed by its text, e.g. ("gold_currency_icon_1", "x5") gives
    /// "<sprite name=gold_currency_icon_1>x5".
    /// </summary>
    public static string SprintelBuilder(string spriteName, string text)
    {
        return GetSpriteString(spriteName) + text;
    }

    /// <summary>
    /// Wraps the name in TextMesh Pro's inline sprite tag, e.g. IconWall gives &lt;sprite
    /// name=IconWall&gt;.
    /// </summary>
    public static string GetSpriteString(string iconName)
    {
        return string.Format("<sprite name={0}>", iconName);
    }

    /// <summary>
    /// Translates the code name first, e.g. Wall gives &lt;sprite name=IconWall&gt; and UndeadTower
    /// gives &lt;sprite name=IconTower&gt;.
    /// </summary>
    public static string GetSpriteStringByCodeName(string codeName)
    {
         return string.Format("<sprite name={0}>", GetSpriteName(codeName));
    }
}
