/*
 * Regroups defend settings containers into one pack per balance group, each pack keeping a name
 * list and a settings list in parallel by index. ConvertContainers builds a pack from each
 * dictionary entry. It then aligns every other pack to the pack whose balance group is "default",
 * inserting that pack's entries wherever a name is missing or out of place. ToContainers reverses
 * the packing, and ToJSON serializes through Json.NET with a Vector2Converter.
 */
using System.Collections.Generic;
using Core.Settings;
using Newtonsoft.Json;

[System.Serializable]
public class CampaignDefendSettingsPack
{
    public List<PlayerDefendSettings> defendSettings = new List<PlayerDefendSettings>();
    public List<string> settingsNames = new List<string>(); // container names by order
    public string balanceGroup = "default";
    public int version = -1;

    public CampaignDefendSettingsPack()
    {

    }

    /// <summary>
    /// Stores the passed lists themselves rather than copies, so later changes to them show through
    /// this pack; version keeps its initial -1.
    /// </summary>
    public CampaignDefendSettingsPack(List<PlayerDefendSettings> defendSettings, List<string> settingsNames, string balanceGroup)
    {
        this.defendSettings = defendSettings;
        this.settingsNames = settingsNames;
        this.balanceGroup = balanceGroup;
    }

    public string ToJSON()
    {
        return JsonConvert.SerializeObject(this, new Vector2Converter());
    }

    /// <summary>
    /// Requires at least one entry whose first container has balance group "default". With none,
    /// defaultPack stays null and the sync loop throws NullReferenceException; with several, the
    /// last one enumerated becomes the reference.
    /// </summary>
    public static List<CampaignDefendSettingsPack> ConvertContainers(Dictionary<string, List<PlayerDefendSettingsContainer>> defendSettingsToSavePackedContainers)
    {
        List<CampaignDefendSettingsPack> campaigns = new List<CampaignDefendSettingsPack>();
        CampaignDefendSettingsPack defaultPack = null;

        foreach (var dict_item in defendSettingsToSavePackedContainers)
        {
            var campaign = ConvertContainerListToPack(dict_item.Value);
            campaigns.Add(campaign);
            if (campaign.balanceGroup == "default")
            {
                defaultPack = campaign;
            }
        }

        // sync settings
        foreach (var campaign in campaigns)
        {
            // The skip goes by group name, so every pack in the "default" group is left unchanged,
            // not only the chosen one.
            if (campaign.balanceGroup == defaultPack.balanceGroup)
            {
                continue;
            }
            // Bounded by the default pack's count; names past this pack's end are appended.
            for (int i = 0; i < defaultPack.defendSettings.Count; i++)
            {
                // Example: default names [A,B,C], pack names [A,X]; at i=1 X differs, so B is
                // inserted giving [A,B,X], and at i=2 X differs again, so C is inserted giving
                // [A,B,C,X]. Reading settingsNames under a defendSettings bound relies on both
                // lists having equal length.
                if (i >= campaign.settingsNames.Count || campaign.settingsNames[i] != defaultPack.settingsNames[i])
                {
                    campaign.settingsNames.Insert(i, defaultPack.settingsNames[i]);
                    campaign.defendSettings.Insert(i, defaultPack.defendSettings[i]);
                }
            }
        }

        return campaigns;
    }

    public static List<CampaignDefendSettingsPack> ConvertContainers(Dictionary<string, List<PlayerDefendSettingsContainerMirror>> defendSettingsToSavePackedContainers)
    {
        List<CampaignDefendSettingsPack> campaigns = new List<CampaignDefendSettingsPack>();
        CampaignDefendSettingsPack defaultPack = null;

        foreach (var dict_item in defendSettingsToSavePackedContainers)
        {
            var campaign = ConvertContainerListToPack(dict_item.Value);
            campaigns.Add(campaign);
            if (campaign.balanceGroup == "default")
            {
                defaultPack = campaign;
            }
        }

        //sync settings
        foreach (var campaign in campaigns)
        {
            // Same alignment as the other overload; a change to one merge loop has to be made in
            // both.
            if (campaign.balanceGroup == defaultPack.balanceGroup)
            {
                continue;
            }
            for (int i = 0; i < defaultPack.defendSettings.Count; i++)
            {
                if (i >= campaign.settingsNames.Count || campaign.settingsNames[i] != defaultPack.settingsNames[i])
                {
                    campaign.settingsNames.Insert(i, defaultPack.settingsNames[i]);
                    campaign.defendSettings.Insert(i, defaultPack.defendSettings[i]);
                }
            }
        }

        return campaigns;
    }

    /// <summary>
    /// Takes the balance group from the first container only, so an empty list throws
    /// ArgumentOutOfRangeException. Order is kept, so index i of both lists refers to the same
    /// container.
    /// </summary>
    private static CampaignDefendSettingsPack ConvertContainerListToPack(List<PlayerDefendSettingsContainer> list)
    {
        var pack = new CampaignDefendSettingsPack();
        pack.balanceGroup = list[0].balanceGroup;

        foreach (PlayerDefendSettingsContainer item in list)
        {
            pack.settingsNames.Add(item.name);
            pack.defendSettings.Add(item.defendSettings);
        }
        return pack;
    }

    private static CampaignDefendSettingsPack ConvertContainerListToPack(List<PlayerDefendSettingsContainerMirror> list)
    {
        var pack = new CampaignDefendSettingsPack();
        pack.balanceGroup = list[0].balanceGroup;

        foreach (PlayerDefendSettingsContainerMirror item in list)
        {
            pack.settingsNames.Add(item.settingName);
            pack.defendSettings.Add(item.defendSettings);
        }
        return pack;
    }

    /// <summary>
    /// Index i reads both lists, so settingsNames must be at least as long as defendSettings; every
    /// container gets the pack's single balance group.
    /// </summary>
    public List<PlayerDefendSettingsContainerMirror> ToContainers()
    {
        var containers = new List<PlayerDefendSettingsContainerMirror>();

        for (int i = 0; i < defendSettings.Count; i++)
        {
            var container = new PlayerDefendSettingsContainerMirror();
            container.balanceGroup = balanceGroup;
            container.defendSettings = defendSettings[i];
            container.settingName = settingsNames[i];
            containers.Add(container);
        }

        return containers;
    }
}
