using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Core.InitData;
using Core.Settings;
using Core.Enums;

[Serializable]
public class UserDefendSettings
{
    /// Entities list that holds the data of entities (path coordinate, level, entity code name, etc.)
    public List<Core.Settings.EntityInstance> Entities;
    /// Deck to be used.
    public List<string> Deck0 = new List<string>();
    public List<string> Deck1 = new List<string>();

    /// Id of the deck to be used. Either 0 or 1
    public int UsedDeckId = 0;
    /// Entities in buildable environment placeholders.
    public List<BuildableEnvironmentInstance> Growables;

    public UserDefendSettings()
    {
        Entities = new List<EntityInstance>();
    }

    /// Converts a PlayerDefendSettings object into user's UserDefendSettings object
    public static UserDefendSettings FromPlayerDefendSettings(PlayerDefendSettings playerSettings)
    {
        var userSettings = new UserDefendSettings();
        userSettings.Entities = playerSettings.entities;
        userSettings.Growables = playerSettings.growables;
        userSettings.UsedDeckId = playerSettings.DefendDeckId;
        if (playerSettings.DefendDeckId == 0)
        {
            userSettings.Deck0 = playerSettings.guardianSkillCodeNames;
        }
        else
        {
            userSettings.Deck1 = playerSettings.guardianSkillCodeNames;
        }
        return userSettings;
    }

    /// Converts this object into a PlayerDefendSettings object. (User speciifc config.)
    public PlayerDefendSettings ToPlayerDefendSettings(User user)
    {
        if (user == null)
        {
            Debug.LogError("User is null");
            return null;
        }

        PlayerDefendSettings playerDefendSettings = new PlayerDefendSettings();
        playerDefendSettings.entities = Entities;
        playerDefendSettings.DefendDeckId = UsedDeckId;

        //Updating BaseCampLevel
        foreach (EntityInstance item in playerDefendSettings.entities)
        {
            // Any entity whose code name contains "Base" gets its level reset from the player
            // level config on every conversion.
            if (item.CodeName.Contains("Base"))
            {
                if (item.Settings == null)
                {
                    item.Settings = new Core.Settings.EntitySettings();
                }
                item.Settings.entityCodeName = item.CodeName;
                item.Settings.level = PersistentSingleton<Core.InitData.InitDataManager>.instance.GetPlayerLevelConfig(user.Level).mainBaseLevel;
            }
        }

        playerDefendSettings.growables = Growables;
        playerDefendSettings.guardianSkillCodeNames = new List<string>();

        //Deck code name to guardian skill codename
        List<string> deck = GetDeck(UsedDeckId);
        foreach (string cardCodeName in deck)
        {
            // Deck entries are base code names; cards the user no longer owns or that lack init
            // data are skipped silently.
            UserGameCard fixedCardCodeName = user.FindGameCardByBaseCodeName(cardCodeName, true);
            if (fixedCardCodeName == null)
            {
                continue;
            }
            GameCard gameCard = PersistentSingleton<Core.InitData.InitDataManager>.instance.FindGameCard(fixedCardCodeName.CodeName, true);
            if (gameCard == null)
            {
                continue;
            }
            //handling this skill "differently" because of BLIZ032042-44 (enchant) skill id is the same as spell id
            if (gameCard.category != CardCategory.Spell)
            {
                playerDefendSettings.guardianSkillCodeNames.Add(Card.CardToSkillCodeName(fixedCardCodeName.CodeName));
            }
            else
            {
                playerDefendSettings.guardianSkillCodeNames.Add(Card.CardToSimpleCodeName(fixedCardCodeName.CodeName));
            }
        }

        playerDefendSettings.boss = null;

        // this applies as runtime value
        var dragon = user.GetCurrentDragon();
        playerDefendSettings.dragon = dragon;

        return playerDefendSettings;
    }

    public string ToJson()
    {
        // Types of JsonConverter(s)
        // https://github.com/JamesNK/Newtonsoft.Json/blob/master/Src/Newtonsoft.Json/JsonConvert.cs#L1465

        // Custom JsonConverters
        // https://github.com/JamesNK/Newtonsoft.Json/blob/master/Src/Newtonsoft.Json/Converters/StringEnumConverter.cs
        // https://www.newtonsoft.com/json/help/html/ConvertersCustom.htm

        JsonConverter[] converters = { new Vector2Converter() };
        // Serialize with Newtonsoft JsonConverter(s) (e.g. Vector2 -> "x" and "y" properties only)
        return JsonConvert.SerializeObject(this, converters);
    }

    /// Change the entity code name of the entity instance
    public void TryToUpdateEntityInstance(string oldEntityCodeName, string newEntityCodeName)
    {
        // Only the first matching entity is updated.
        foreach (EntityInstance entity in Entities)
        {
            if (entity.CodeName == oldEntityCodeName)
            {
                entity.UpdateInstance(newEntityCodeName);
                break;
            }
        }
    }

    // Wrapper properties for Deck0 & Deck1

    [JsonIgnore]
    public List<string> CurrentDeck
    {
        get
        {
            return GetDeck(UsedDeckId);
        }
    }

    /// <summary>
    /// Any id other than 0 selects Deck1.
    /// </summary>
    public List<string> GetDeck(int deckId)
    {
        return deckId == 0 ? Deck0 : Deck1;
    }

    public void SetDeck(List<string> deck, int deckId)
    {
        if (deckId == 0)
        {
            Deck0 = deck;
        }
        else
        {
            Deck1 = deck;
        }
    }
}
