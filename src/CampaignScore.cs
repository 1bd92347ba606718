/*
 * Records what one campaign earned and its star count, and resolves the campaign's init data by id
 * through InitDataManager on every access; the derived properties are kept out of JSON.
 */
using System.Collections.Generic;
using Core.InitData;
using Newtonsoft.Json;

[System.Serializable]
public class CampaignScore
{
    public string campaignId;

    public int earnedGold;
    public int earnedGems;
    public int earnedExp;
    public List<string> earnedCards;
    public int stars = 0;

    [JsonIgnore]
    public int CampaignStage
    {
        get
        {
            return CampaignInitData.stage;
        }
    }

    [JsonIgnore]
    public CampaignInitData CampaignInitData
    {
        get
        {
            var campaignInitData = PersistentSingleton<InitDataManager>.instance.FindCampaign(campaignId);
            return campaignInitData;
        }
    }

    [JsonIgnore]
    public bool IsFinished
    {
        // A campaign counts as finished only at exactly 3 stars.
        get { return stars == 3; }
    }
}
