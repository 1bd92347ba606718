/*
 * Opens a plate or a customer-service view through the account captured in Start, passing an
 * NPCSInfo filled with the local user's id and name, the server region code, the build version and
 * the store target. ShowPlate also builds ticketId from the user id and the current UTC time in
 * ISO form and reports a Started state. OnActionPerformedResult, the listener callback for that
 * plate, logs the error code, request tag and result JSON, then reports Finished or Failed under
 * the same ticketId. Start must have run before either public method is called, since both use
 * account.
 */
using UnityEngine;
using NPA;
using Core.Enums;

public class CustomerSupportManager : PersistentSingleton<CustomerSupportManager>, INPPlateListener
{
    private NPAccount account;
    private string sendTicketDateISO;
    private string ticketId;

    private void Start()
    {
        account = NPAccount.Instance;
    }

    public void ShowPlate()
    {
        sendTicketDateISO = TimeManager.CurrentUTCTime.ToISOString();
        // Pairing the user id with the send time gives one key, which links the Started report
        // here to the later Finished or Failed report.
        ticketId = User.LocalUser.UserId + "_" + sendTicketDateISO;

        AnalyticsManager.SendReportBugState(ticketId, AnalyticsActionState.Started);

        NPCSInfo npcsInfo = new NPCSInfo();

        npcsInfo["UserId"] = User.LocalUser.UserId.ToString();
        npcsInfo["UserName"] = User.LocalUser.Name;
        npcsInfo["Region"] = PersistentSingleton<GameWebConfig>.instance.Data.serverCode;
        npcsInfo["Version"] = VersionManager.VersionInfo.buildVersion;
        npcsInfo["StoreTarget"] = VersionManager.VersionInfo.storeTarget.ToString();

        account.ShowPlate(0, npcsInfo, this);
    }

    public void CustomerSupport()
    {
        NPCSInfo npcsInfo = new NPCSInfo();

        npcsInfo["UserId"] = User.LocalUser.UserId.ToString();
        npcsInfo["UserName"] = User.LocalUser.Name;
        npcsInfo["Region"] = PersistentSingleton<GameWebConfig>.instance.Data.serverCode;
        npcsInfo["Version"] = VersionManager.VersionInfo.buildVersion;
        npcsInfo["StoreTarget"] = VersionManager.VersionInfo.storeTarget.ToString();
        npcsInfo.questionInfos = new string[2] { "GameVersion", "CHRACTERID" };

        account.ShowCustomerService(npcsInfo);
    }

    public void OnActionPerformedResult(NPResult npResult)
    {
        int errorCode = npResult.resultJson["errorCode"].AsInt;
        string resultJson = npResult.resultJson.ToString();

        string s = "Error code: " + errorCode;
        s += "\nrquest tag: " + npResult.requestTag.ToString();
        s += "\nResult JSON: " + resultJson;

        // Only a successful plate button click reads a result string, which is then appended to
        // the log as Meta.
        if (npResult.requestTag == NPRequestTypeTag.NPRequestTypePlateButtonClick && errorCode == 0)
        {
            var actionValue = (string)npResult.resultJson["result"];
            s = s + "\n\nMeta: " + actionValue;
        }

        Debug.LogWarning(s);

        if (errorCode == 0)
        {
            AnalyticsManager.SendReportBugState(ticketId, AnalyticsActionState.Finished);
        }
        else
        {
            AnalyticsManager.SendReportBugState(ticketId, AnalyticsActionState.Failed);
        }
    }
}
