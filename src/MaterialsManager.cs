/*
 * Caches per-card Material copies, two per key: one with "_GrayscaleProgress" set to 1 and one set
 * to 0, each showing a card image loaded through AssetPool. LoadAllCardMaterials fills both
 * dictionaries from BackendServices' linked cards plus fixed lists of always-available textures,
 * hero skills and custom cards, skipping keys already present.
 * UnloadMaterialsForNotAttackerDeckCards destroys each cached material whose key is not in the
 * attacker deck, a fixed list or a one-shot ignore list. That ignore list only takes effect if
 * AddCardsToIngoreWhenEnteringGameplay fills it before the unload. Lookups log and return null for
 * absent keys.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;


public class MaterialsManager : PersistentSingleton<MaterialsManager>
{
    /// <summary>
    /// Template copied for linked cards, always-available textures and custom cards;
    /// heroSkilMaterial is the template for hero skills.
    /// </summary>
    public Material cardMaterial;
    public Material heroSkilMaterial;
    public Material UnlockableNormalMaterial;
    public Material UnlockableSelectedMaterial;
    public Material UnlockableLockedMaterial;
    public Material GrayscaleIcons;
    public Material cardBorderMaterial;
    /// <summary>
    /// Keys kept through every unload. They are loaded without the NoAsset fallback that linked
    /// cards and hero skills get.
    /// </summary>
    private string[] alwaysAvailableTextures = new string[] { "rewers", "empty" };
    [HideInInspector]
    public Dictionary<string, Material> cardsMaterialsGrayScaleOff = new Dictionary<string, Material>();
    [HideInInspector]
    public Dictionary<string, Material> cardsMaterialsGrayScaleOn = new Dictionary<string, Material>();

    private string[] heroSkills = new string[]{ "LichSelfLifeRegen", "ShamanDamageAura", "DruidSelfArmor", "VampireHeroRage", "ElfHeroSelfSpeedup", "GoblinHeroSelfDmgBoost",
                                                "LichPassiveSkill", "ShamanPassiveSkill", "DruidPassiveSkill", "VampireHeroPassiveSkill", "GoblinHeroPassiveSkill", "ElfHeroPassiveSkill"};

    /// <summary>
    /// Only consulted by the unload, which keeps entries with any of these names; the loader in
    /// this class does not add them.
    /// </summary>
    private string[] prefferedTargetIconNames = new string[] { "iconPrefferedTargetTower", "iconPrefferedTargetWall", "iconPrefferedTargetAirUnit", "iconPrefferedTargetMelee", "iconPrefferedTargetRanged",
                                                                "iconPrefferedTargetAirUnit", "iconPrefferedTargetLandUnit", "iconPrefferedTargetHero", "iconPrefferedTargetBoss", "iconPrefferedTargetTank","iconPrefferedTargetBoss" ,
                                                                "iconPrefferedTargetBuilding", "iconPrefferedTargetUnits"};

    // Custom cards, whose images are needed in certain occasions for showing in campaign etc,
    private string[] customCards = new string[] { "Exp", "Gold", "Gem" };


    /// <summary>
    /// Shader float written as 1 in the "on" copies and 0 in the "off" copies.
    /// </summary>
    private string cardMatProperty = "_GrayscaleProgress";
    private const string noAssetTextureName = "NoAsset";
    /// <summary>
    /// Becomes true only once the linked-card loop body runs. With no linked cards it stays false,
    /// and each unload loads everything again first.
    /// </summary>
    private bool areCardMaterialsLoaded = false;
    public bool AreCardMaterialsLoaded { get { return areCardMaterialsLoaded; } }

    /// <summary>
    /// One-shot list: the next unload keeps these cards and then clears it.
    /// </summary>
    List<string> cardsToIgnoreWhileEnteringGameplay = new List<string>();

    /// <summary>
    /// Builds the keep-set from the attacker deck, converting each skill code name with
    /// Card.SkillToBaseCodeName so it matches dictionary keys, then removes all other entries from
    /// both dictionaries.
    /// </summary>
    public void UnloadMaterialsForNotAttackerDeckCards()
    {
        // The materials were not loaded yet, so load them first
        if(!areCardMaterialsLoaded)
        {
            LoadAllCardMaterials();
        }

        // Keys are collected first and removed in a later loop, because removing from a Dictionary
        // while enumerating it throws InvalidOperationException.
        List<string> cardsToUnload = new List<string>();

        // Counts removals across both dictionaries, so a card present in both adds 2; for example,
        // one unused linked card after a full load logs 2.
        int cardsCount = 0;

        List<string> cardsInAttackerDeck = new List<string>();
        List<Core.Settings.SkillSettings> attackerSkillsSettings = PersistentSingleton<Core.GameManager>.instance.PlayerAttackSettings.skillSettings;
        foreach (Core.Settings.SkillSettings skillSetting in attackerSkillsSettings)
        {
            cardsInAttackerDeck.Add(Card.SkillToBaseCodeName(skillSetting.skillCodeName));
        }

        foreach(KeyValuePair<string, Material> pair in cardsMaterialsGrayScaleOn)
        {
            if (cardsInAttackerDeck.Contains(pair.Key) || alwaysAvailableTextures.Contains(pair.Key) || heroSkills.Contains(pair.Key) || cardsToIgnoreWhileEnteringGameplay.Contains(pair.Key) ||
                prefferedTargetIconNames.Contains(pair.Key) || customCards.Contains(pair.Key))
            {
                continue;
            }
            cardsCount++;
            cardsToUnload.Add(pair.Key);
        }

        // The same list is reused for the "off" pass below, so it also carries these "on" keys.
        // There, the indexer write adds any absent key as null and Remove takes it out again,
        // which leaves that dictionary unchanged for such keys.
        foreach (string cardName in cardsToUnload)
        {
            if (cardsMaterialsGrayScaleOn.ContainsKey(cardName))
            {
                if (cardsMaterialsGrayScaleOn[cardName] != null)
                {
                    // Materials made with new Material are Unity objects that are not freed by
                    // dropping the dictionary reference, so each one is destroyed explicitly.
                    Destroy(cardsMaterialsGrayScaleOn[cardName]);
                }
            }
            cardsMaterialsGrayScaleOn[cardName] = null;
            cardsMaterialsGrayScaleOn.Remove(cardName);
        }

        foreach (KeyValuePair<string, Material> pair in cardsMaterialsGrayScaleOff)
        {
            if (cardsInAttackerDeck.Contains(pair.Key) || alwaysAvailableTextures.Contains(pair.Key) || heroSkills.Contains(pair.Key) || cardsToIgnoreWhileEnteringGameplay.Contains(pair.Key) ||
                prefferedTargetIconNames.Contains(pair.Key) || customCards.Contains(pair.Key))
            {
                continue;
            }
            cardsCount++;
            cardsToUnload.Add(pair.Key);
        }

        foreach (string cardName in cardsToUnload)
        {
            if (cardsMaterialsGrayScaleOff.ContainsKey(cardName))
            {
                if (cardsMaterialsGrayScaleOff[cardName] != null)
                {
                    Destroy(cardsMaterialsGrayScaleOff[cardName]);
                }
            }
            cardsMaterialsGrayScaleOff[cardName] = null;
            cardsMaterialsGrayScaleOff.Remove(cardName);
        }

        // Clearing here makes the ignore list apply to this unload only.
        cardsToIgnoreWhileEnteringGameplay.Clear();

        Debug.Log("Finished unloading materials for non deck cards. Unloaded materials (textures): " + cardsCount);
    }

    /// <summary>
    /// Each source adds a key only when that dictionary lacks it, so calling this again after an
    /// unload rebuilds just the removed entries. cardCount counts materials created, two per fully
    /// new key.
    /// </summary>
    public void LoadAllCardMaterials()
    {
        TMP_MaterialManager.ClearMaterials();
        int cardCount = 0;
        foreach (LinkedCard linkedCard in PersistentSingleton<BackendServices>.instance.LinkedCards.Values)
        {

            if (!cardsMaterialsGrayScaleOn.ContainsKey(linkedCard.GetCardPackageName()))
            {
                Material imageMaterial = new Material(cardMaterial);
                imageMaterial.name = imageMaterial.name + "_" + linkedCard.GetCardPackageName();
                // A missing card image falls back to the "NoAsset" texture, so a package with no
                // image still gets both materials, showing that placeholder.
                Texture texture = AssetPool.Load<Texture>(linkedCard.GetCardPackageName(), AssetType.CardImage);
                if(texture == null)
                {
                    texture = AssetPool.Load<Texture>(noAssetTextureName, AssetType.CardImage);
                }
                imageMaterial.SetTexture("_MainTex", texture);
                imageMaterial.SetFloat(cardMatProperty, 1);
                cardsMaterialsGrayScaleOn.Add(linkedCard.GetCardPackageName(), imageMaterial);

                cardCount++;
            }


            if (!cardsMaterialsGrayScaleOff.ContainsKey(linkedCard.GetCardPackageName()))
            {
                Material imageMaterial = new Material(cardMaterial);
                imageMaterial.name = imageMaterial.name + "_" + linkedCard.GetCardPackageName();
                Texture texture = AssetPool.Load<Texture>(linkedCard.GetCardPackageName(), AssetType.CardImage);
                if (texture == null)
                {
                    texture = AssetPool.Load<Texture>(noAssetTextureName, AssetType.CardImage);
                }
                imageMaterial.SetTexture("_MainTex", texture);
                imageMaterial.SetFloat(cardMatProperty, 0);
                cardsMaterialsGrayScaleOff.Add(linkedCard.GetCardPackageName(), imageMaterial);

                cardCount++;
            }
            // Set inside the loop, so it depends on LinkedCards being non-empty rather than on the
            // whole method finishing.
            areCardMaterialsLoaded = true;
        }

        foreach(string alwaysAvailableTex in alwaysAvailableTextures)
        {
            if (!cardsMaterialsGrayScaleOn.ContainsKey(alwaysAvailableTex))
            {
                Material imageMaterial = new Material(cardMaterial);
                imageMaterial.name = imageMaterial.name + "_" + alwaysAvailableTex;
                imageMaterial.SetTexture("_MainTex", AssetPool.Load<Texture>(alwaysAvailableTex, AssetType.CardImage));
                imageMaterial.SetFloat(cardMatProperty, 1);
                cardsMaterialsGrayScaleOn.Add(alwaysAvailableTex, imageMaterial);

                cardCount++;
            }


            if (!cardsMaterialsGrayScaleOff.ContainsKey(alwaysAvailableTex))
            {
                Material imageMaterial = new Material(cardMaterial);
                imageMaterial.name = imageMaterial.name + "_" + alwaysAvailableTex;
                imageMaterial.SetTexture("_MainTex", AssetPool.Load<Texture>(alwaysAvailableTex, AssetType.CardImage));
                imageMaterial.SetFloat(cardMatProperty, 0);
                cardsMaterialsGrayScaleOff.Add(alwaysAvailableTex, imageMaterial);

                cardCount++;
            }
        }

        // Hero skills use heroSkilMaterial as the template, with the same NoAsset fallback as
        // linked cards.
        foreach (string skill in heroSkills)
        {
            if (!cardsMaterialsGrayScaleOn.ContainsKey(skill))
            {
                Material imageMaterial = new Material(heroSkilMaterial);
                imageMaterial.name = imageMaterial.name + "_" + skill;
                Texture texture = AssetPool.Load<Texture>(skill, AssetType.CardImage);
                if (texture == null)
                {
                    texture = AssetPool.Load<Texture>(noAssetTextureName, AssetType.CardImage);
                }
                imageMaterial.SetTexture("_MainTex", texture);
                imageMaterial.SetFloat(cardMatProperty, 1);
                cardsMaterialsGrayScaleOn.Add(skill, imageMaterial);

                cardCount++;
            }


            if (!cardsMaterialsGrayScaleOff.ContainsKey(skill))
            {
                Material imageMaterial = new Material(heroSkilMaterial);
                imageMaterial.name = imageMaterial.name + "_" + skill;
                Texture texture = AssetPool.Load<Texture>(skill, AssetType.CardImage);
                if (texture == null)
                {
                    texture = AssetPool.Load<Texture>(noAssetTextureName, AssetType.CardImage);
                }
                imageMaterial.SetTexture("_MainTex", texture);
                imageMaterial.SetFloat(cardMatProperty, 0);
                cardsMaterialsGrayScaleOff.Add(skill, imageMaterial);

                cardCount++;
            }
        }

        // Custom entries get no NoAsset fallback, the same as the always-available textures.
        foreach (string customName in customCards)
        {
            if (!cardsMaterialsGrayScaleOn.ContainsKey(customName))
            {
                Material imageMaterial = new Material(cardMaterial);
                imageMaterial.name = imageMaterial.name + "_" + customName;
                imageMaterial.SetTexture("_MainTex", AssetPool.Load<Texture>(customName, AssetType.CardImage));
                imageMaterial.SetFloat(cardMatProperty, 1);
                cardsMaterialsGrayScaleOn.Add(customName, imageMaterial);

                cardCount++;
            }

            if (!cardsMaterialsGrayScaleOff.ContainsKey(customName))
            {
                Material imageMaterial = new Material(cardMaterial);
                imageMaterial.name = imageMaterial.name + "_" + customName;
                imageMaterial.SetTexture("_MainTex", AssetPool.Load<Texture>(customName, AssetType.CardImage));
                imageMaterial.SetFloat(cardMatProperty, 0);
                cardsMaterialsGrayScaleOff.Add(customName, imageMaterial);

                cardCount++;
            }
        }

        Debug.Log("Finished loading all card materials. Loaded materials: " + cardCount);
    }

	/// <summary>
	/// Serves only the grayscale-off copy, read through the PersistentSingleton instance rather
	/// than this object's fields.
	/// </summary>
	public Material GetCardMaterial(string name)
	{
        Material imageMaterial;
        if (PersistentSingleton<MaterialsManager>.instance.cardsMaterialsGrayScaleOff.TryGetValue(name, out imageMaterial))
        {
            return imageMaterial;
        }
        else
        {
            Debug.Log("ImageMaterial is null for: " + name);
            return null;
        }
	}

    /// <summary>
    /// grayscaleOn picks the dictionary, and a miss in that dictionary returns null even if the
    /// other one has the key.
    /// </summary>
    public Material GetCardGrayScaleMaterial(string cardName, bool grayscaleOn)
    {
        Material imageMaterial;
        if (grayscaleOn)
        {
            if (PersistentSingleton<MaterialsManager>.instance.cardsMaterialsGrayScaleOn.TryGetValue(cardName, out imageMaterial))
            {
                return imageMaterial;
            }
        }
        else
        {
            if (PersistentSingleton<MaterialsManager>.instance.cardsMaterialsGrayScaleOff.TryGetValue(cardName, out imageMaterial))
            {
                return imageMaterial;
            }
        }
        Debug.Log("ImageMaterial is null for: " + cardName);
        return null;
    }

    /// <summary>
    /// Cards added here stay in effect until the next UnloadMaterialsForNotAttackerDeckCards clears
    /// them. A null array throws in the log call before anything is added.
    /// </summary>
    public void AddCardsToIngoreWhenEnteringGameplay(string[] cards)
    {
        Debug.Log("<color=green>Adding cards to ignore in MaterialsManager in AddCardsToIngoreWhenEnteringGameplay(): </color>" + cards.ToString());
        cardsToIgnoreWhileEnteringGameplay.AddRange(cards);
    }

    protected override void Awake()
    {
        base.Awake();
        // A missing cardMaterial is only logged here, not replaced.
        if (cardMaterial == null)
        {
            Debug.Log("Card material is null!", this);
        }
    }

}
