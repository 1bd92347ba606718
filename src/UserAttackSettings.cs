/*
 * Holds one attack loadout, a hero id and a deck of card code names, which is stored as JSON. The
 * TryChange methods set IsDirty only when a value really changes. ToPlayerAttackSettingsSecured
 * turns the deck into skill and entity settings by looking each card up in init data and in the
 * user's cards. It reports false if any card had to be skipped. FromPlayerAttackSettings goes the
 * other way and rebuilds a deck from skill settings.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Core.Settings;
using Core.Enums;
using Core.InitData;

[System.Serializable]
public class UserAttackSettings
{
    /// <summary>
    /// Left out of JSON, and set only by the TryChange methods; nothing here resets it.
    /// </summary>
    [JsonIgnore]
    public bool IsDirty
    {
        get;
        set;
    }

    public UserAttackSettings()
    {
        // A new instance starts with this hero and an empty deck.
        HeroId = "HeroLich_l";
        Deck = new List<string>();
    }

    //HeroCardCodeName
    public string HeroId
    {
        get;
        set;
    }

    public List<string> Deck
    {
        get;
        set;
    }


    /// <summary>
    /// Equal ids leave IsDirty untouched.
    /// </summary>
    public void TryChangeHeroId(string heroId)
    {
        if (HeroId != heroId)
        {
            HeroId = heroId;
            IsDirty = true;
        }
    }

    /// <summary>
    /// A changed count replaces the deck at once; otherwise the first differing element does. The
    /// caller's list itself is stored, not a copy, and a null list throws on Count.
    /// </summary>
    public void TryChangeDeck(List<string> list)
    {
        if (list.Count != Deck.Count)
        {
            Deck = list;
            IsDirty = true;
        }
        else
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] != Deck[i])
                {
                    Deck = list;
                    IsDirty = true;
                    break;
                }
            }
        }
    }

    public string ToJson()
    {
        // IsDirty is skipped, so only HeroId and Deck are written.
        return JsonConvert.SerializeObject(this);
    }

    /// <summary>
    /// The hero id comes from user.AttackSettings at the given index, while the cards come from
    /// this instance's Deck. The returned flag says whether every non-blank card converted.
    /// </summary>
    public bool ToPlayerAttackSettingsSecured(User user, int playerAttackSettingsIndex, out PlayerAttackSettings playerAttackSettings)
    {
        bool hadIssueInSettings = false;
        playerAttackSettings = new PlayerAttackSettings();

        playerAttackSettings.AttackDeckId = playerAttackSettingsIndex;
        playerAttackSettings.heroId = user.AttackSettings[playerAttackSettingsIndex].HeroId;
        string dynamicHeroSkillBaseCodeName = Card.SimpleToCardCodeName(playerAttackSettings.heroId);

        // Looked up by the hero code name, which UserInventory cuts at the first underscore.
        playerAttackSettings.heroInventory = user.Inventory.GetHeroInventoryByCodeName(playerAttackSettings.heroId);

        playerAttackSettings.skillSettings = new List<SkillSettings>();
        playerAttackSettings.entitySettings = new List<EntitySettings>();

        if (Deck != null)
        {
            foreach (string cardId in Deck)
            {
                try
                {
                    // Null or empty entries are logged and skipped but do not mark the settings as
                    // faulty.
                    if (cardId.IsNullOrEmpty())
                    {
                        this.LogError("CardCodeName null/empty, Deck: {0}", JsonConvert.SerializeObject(Deck));
                        continue;
                    }

                    string cleanCardId = cardId.Trim();
                    // The trimmed "empty" placeholder is skipped without logging.
                    if (cleanCardId == "empty")
                    {
                        continue;
                    }

                    SkillSettings skillSettings = new SkillSettings();
                    // Find the card
                    GameCard gameCard = PersistentSingleton<Core.InitData.InitDataManager>.instance.FindGameCard(cleanCardId, true);
                    // Non-spell cards map to their skill code name and spells to their simple code
                    // name. A card not found in init data throws here, and the catch below records
                    // it.
                    if (gameCard.category != CardCategory.Spell)
                    {
                        skillSettings.skillCodeName = Card.CardToSkillCodeName(cleanCardId);
                    }
                    else
                    {
                        skillSettings.skillCodeName = Card.CardToSimpleCodeName(cleanCardId);
                    }

                    // Find the usercard
                    UserGameCard userGameCard = user.FindGameCard(cleanCardId, true);
                    // A deck card the user doesn't own is logged, marks an issue and adds nothing.
                    if (userGameCard == null)
                    {
                        Debug.LogError("Not found user card in deck " + cleanCardId);
                        hadIssueInSettings = true;
                        continue;
                    }
                    else
                    {
                        skillSettings.level = userGameCard.EntityLevel;
                        // Level is raised to at least 1 so the level - 1 index below is never
                        // negative.
                        if (skillSettings.level < 1)
                        {
                            // Level zero bug fix
                            skillSettings.level = 1;
                        }
                    }

                    SkillInitData initData = PersistentSingleton<Core.InitData.InitDataManager>.instance.GetSkillData(skillSettings.skillCodeName, true);
                    string entityId;
                    // Entity ids are read per level at index level - 1; for example, a level 3
                    // card reads index 2. Only skills with an entity id add entity settings, at
                    // the same level.
                    if (initData.TryGetScriptableVal(SkillInputType.EntityId, skillSettings.level - 1, out entityId))
                    {
                        EntitySettings entitySettings = new EntitySettings();
                        entitySettings.entityCodeName = entityId;
                        entitySettings.level = skillSettings.level;
                        playerAttackSettings.entitySettings.Add(entitySettings);
                    }

                    playerAttackSettings.skillSettings.Add(skillSettings);
                }
                catch (Exception e)
                {
                    // Any failure on one card is logged and flagged, and the loop moves on to the
                    // next card.
                    Debug.LogError("Error for: " + cardId + "\n" + e);
                    hadIssueInSettings = true;
                }
            }
        }

        playerAttackSettings.playerLevel = user.Level;

        // The settings object is filled either way; false means at least one card was dropped.
        return !hadIssueInSettings;
    }

    public PlayerAttackSettings ToPlayerAttackSettings(User user, int playerAttackSettingsIndex)
    {
        PlayerAttackSettings playerAttackSettings = null;
        // The success flag is ignored, so callers get the settings even when cards were dropped.
        ToPlayerAttackSettingsSecured(user, playerAttackSettingsIndex, out playerAttackSettings);
        return playerAttackSettings;
    }

    ///Converts the given paramater to a new UserAttackSettings Object
    internal static UserAttackSettings FromPlayerAttackSettings(Core.Settings.PlayerAttackSettings settings)
    {
        // The new instance starts with the default hero and a clean IsDirty, and both are replaced
        // below.
        UserAttackSettings userSettings = new UserAttackSettings();

        //Setting the Deck
        userSettings.Deck = new System.Collections.Generic.List<string>();
        foreach (var skillSettings in settings.skillSettings)
        {
            var skillData = PersistentSingleton<Core.InitData.InitDataManager>.instance.GetSkillData(skillSettings.skillCodeName, true);
            // Skills with no init data are logged and left out of the rebuilt deck.
            if (skillData == null)
            {
                Debug.LogError("Not found SkillInitData: " + skillSettings.skillCodeName);
                continue;
            }
            string simpleCodeName = string.Empty;

            // For summon skills, the deck entry comes from the entity id at level - 1 instead of
            // from the skill code name.
            if (skillData.category == SkillCategory.Summon)
            {
                //handling this skill "differently" because of BLIZ032042-44 (enchant) skill id is the same as spell id
                simpleCodeName = Card.SimpleToCardCodeName(skillData.GetScriptableVal(SkillInputType.EntityId, skillSettings.level - 1));
            }
            else
            {
                simpleCodeName = Card.SimpleToCardCodeName(skillSettings.skillCodeName);
            }
            userSettings.Deck.Add(simpleCodeName);
        }

        // Setting the heroId
        userSettings.HeroId = settings.heroId;

        // The returned object has IsDirty false, since its fields were set directly.
        return userSettings;
    }
}
