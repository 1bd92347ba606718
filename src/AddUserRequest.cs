/*
 * Builds an AddUser request from the device IP, platform, store target and app version. On success
 * it records an analytics instance. It then turns the returned userData into a User and sends the
 * first analytics events for the new account. Because the response parser calls OnLoadedFromDB
 * before any reads, the user is ready when those events go out.
 */
using Newtonsoft.Json;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

public class AddUserRequest : RequestWithOutput<User>
{
    public AddUserRequest() : base ("AddUser")
    {
        Debug.Log("Trying to add user for DB");

        AddAttribute("ipAddress", PersistentSingleton<GeographyChecker>.instance.Data.ip);
        AddAttribute("platform", Application.platform.ToString());
        AddAttribute("storeTarget", VersionManager.VersionInfo.storeTarget.ToString());
        // appVersion joins the build version and the revision string with a pipe.
        AddAttribute("appVersion", VersionManager.VersionInfo.buildVersion + "|" + VersionManager.VersionInfo.RevisionAnalyticsString);
    }

    protected override void SuccessCallback(LogEventResponse response)
    {
        AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
        base.SuccessCallback(response);
    }

    protected override User Response(LogEventResponse response)
    {
        // GetObject is called twice, once here to test for the entry and once more to read it.
        if(response.ScriptData.GetObject("userData") != null)
        {
            User user = JsonConvert.DeserializeObject<User>(response.ScriptData.GetObject("userData").JSON);
            // This runs before the user is logged or read for analytics.
            user.OnLoadedFromDB();
            Debug.Log("User created: " + user.UserId);
            AnalyticsManager.SendGainInitialResourcesEvent(user.UserId);
            // Campaign progress starts at zero on the first entry of CampaignSettings, so an empty
            // list would throw here.
            AnalyticsManager.SendCampaignProgressChange(PersistentSingleton<Core.InitData.InitDataManager>.instance.CampaignSettings[0].levelCodeName, 0, true, 0);
            // Users who arrive with the tutorial already finished get a finish and a skip event;
            // everyone else gets a start event.
            if(user.TutorialFinished)
            {
                AnalyticsManager.SendTutorialProgressChange(Core.Enums.TutorialStageType.Finish, Core.Enums.TutorialStepType.Finish, false, false);
                AnalyticsManager.SendTutorialSkip(eventKey);
            }
            else
            {
                AnalyticsManager.SendTutorialProgressChange(Core.Enums.TutorialStageType.Start, Core.Enums.TutorialStepType.Start, true, false);
            }

            return user;
        }
        else
        {
            // A response without userData gives null instead of a user.
            Debug.LogError("No user data in add user...");
            return null;
        }
    }
}
