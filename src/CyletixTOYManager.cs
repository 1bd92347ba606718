/*
 * Drives a once-per-process sign-in sequence through NPAccount and relays its callbacks. Awake
 * starts EnterToy. OnResult receives every request result because this object passes itself as the
 * listener. On success it chains to GetUserInfo; on an auth-crash error it falls back to a guest
 * Login, whose success also leads to GetUserInfo. The user-info result stores the NPSN and token,
 * and a coroutine waits for BackendServices to log in before sending them for validation.
 * GameFlowAnalyser flow points open before each step and close in the matching OnResult case; the
 * other listener methods only log.
 */
using Newtonsoft.Json;
using NPA;
using SimpleJSON;
using System.Collections;
using UnityEngine;
using UnityEngine.Analytics;
using ZenleRix;

public class CyletixTOYManager : PersistentSingleton<CyletixTOYManager>, INPListener, INPOnCloseListener, INPRecvNotificationListener, INPEndingBannerListener, INPBannerListener, INPPlateListener, INPGCMListener, INPRuntimePermissionListener, NPA.INPListenerType 
{
	/// <summary>
	/// Static, so the start-up block in Awake runs once even if Awake runs again on another
	/// instance of this type.
	/// </summary>
	private static bool isInitialized;
    /// <summary>
    /// userNPSN and userNPToken stay null until a successful user-info result, and
    /// ValidateNPTokenCoroutine sends whatever they hold at that time.
    /// </summary>
    private string userNPSN;
    private string userNPToken;
    /// <summary>
    /// Set when the user-info request is sent, not when its result arrives, so it is already true
    /// if that request later fails.
    /// </summary>
    private bool isLoggedIn;

    public static bool IsInitialized { get { return isInitialized; } }
    public string UserNPSN { get { return userNPSN; } }
    public string UserNPToken { get { return userNPToken; } }
    public bool IsLoggedIn { get { return isLoggedIn; } }

    /// <summary>
    /// base.Awake runs first so the singleton set-up is done before any SDK call. The flow point
    /// pair brackets EnterToy and the wrapper start-up, while EnterToy's own outcome is reported
    /// later through OnResult.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if(!CyletixTOYManager.isInitialized)
        {
            GameFlowAnalyser.RegisterFlowPoint("Toy trigger initialize");
            EnterToy();
            CyletixMAPWrapper.Initialize();
            GameFlowAnalyser.RegisterEndFlowPoint("Toy trigger initialize", true);
            CyletixTOYManager.isInitialized = true;
        }
    }

    private void EnterToy()
    {
        GameFlowAnalyser.RegisterFlowPoint("EnterToy");
        NPAccount.Instance.EnterToy(this);
    }

    /// <summary>
    /// Guest login, used here only as the fallback when OnResult sees an auth-crash error; its
    /// "ToyLogin" flow point is closed in OnResult's guest, email and Twitter case.
    /// </summary>
    private void Login()
    {
        GameFlowAnalyser.RegisterFlowPoint("ToyLogin");
        NPAccount.Instance.Login(NPLoginType.NPLoginTypeGuest, (INPListener)this);
    }

    /// <summary>
    /// Not called within this class; callers decide when to register for push with this object as
    /// listener.
    /// </summary>
    public void RegisterPush()
    {
        NPA.NPAccount.Instance.RegisterPush(this);
    }

    /// <summary>
    /// Each path to user info in the sign-in sequence goes through here, after EnterToy or a guest,
    /// email or Twitter login succeeds.
    /// </summary>
    private void GetUserInfo()
    {
        GameFlowAnalyser.RegisterFlowPoint("Toy GetUserInfo");
        isLoggedIn = true;
        NPA.NPAccount.Instance.GetUserInfo(this);
    }

    /// <summary>
    /// Polls once per frame until BackendServices reports a login, so the token is not sent before
    /// a backend session exists; the loop keeps waiting for as long as that login does not happen.
    /// </summary>
    private IEnumerator ValidateNPTokenCoroutine()
    {
        while (!PersistentSingleton<BackendServices>.instance.IsLoggedIn)
        {
            yield return null;
        }

        PersistentSingleton<BackendServices>.instance.ValidateNPToken(userNPSN, userNPToken, OnNPTokenValidationSucceeded, OnNPTokenValidationFailed);
    }

    private void OnNPTokenValidationSucceeded()
    {
        Debug.LogWarning("[CyletixTOYManager] OnNPTokenValidationSucceeded");
    }

    private void OnNPTokenValidationFailed()
    {
        Debug.LogWarning("[CyletixTOYManager] OnNPTokenValidationFailed");
    }

    #region INPListener implementation
    /// <summary>
    /// Single dispatch point for every request made with this object as listener, including the
    /// public TOY* methods. An errorCode of 0 is treated as success in each case below.
    /// </summary>
    public void OnResult(NPResult npResult)
    {
        int errorCode = npResult.resultJson["errorCode"].AsInt;

        string debugString = JsonConvert.DeserializeObject<string>((string)npResult.resultJson); //Może nie być sensu, nie znalazłem gdzieś tego użytego
        Debug.LogWarning("[CyletixTOYManager] OnResult RequestTag: " + npResult.requestTag);
        Debug.LogWarning("[CyletixTOYManager] OnResult JSON:  " + npResult.resultJson.ToString());
        switch (npResult.requestTag)
        {
            // These login tags only log on success; unlike the guest, email and Twitter group they
            // do not go on to fetch user info.
            case NPRequestTypeTag.NPRequestTypeLoginWithGPlus:
            case NPRequestTypeTag.NPRequestTypeLoginWithFB:
            case NPRequestTypeTag.NPRequestTypeLoginWithNX:
            case NPRequestTypeTag.NPRequestTypeLogin:
            case NPRequestTypeTag.NPRequestTypeLoginWithGameCenter:
                if (errorCode == 0)
                {//SUCCESS
                    Debug.LogWarning("NPRequestTypeLoginWithGPlus success");
                }
                else
                {//FAILURE
                }
                break;
            case NPRequestTypeTag.ConnectGamePlatform:
                if (errorCode == 0)
                {//SUCCESS
                    Debug.LogWarning("ConnectGamePlatform success");
                }
                else
                {//FAILURE
                }
                break;
            case NPRequestTypeTag.NPRequestTypeGetTokenList:
                if (errorCode == 0)
                    Debug.LogWarning("NPRequestTypeGetTokenList success");
                break;
            // On success these logins continue to GetUserInfo. The "ToyLogin" flow point is closed
            // whether or not the login succeeded.
            case NPRequestTypeTag.NPRequestTypeLoginWithTwitter:
            case NPRequestTypeTag.NPRequestTypeLoginWithEmail:
            case NPRequestTypeTag.NPRequestTypeLoginWithGuest:
                if (errorCode == 0)
                {
                    Debug.LogWarning("[CyletixTOYManager] NPRequestTypeLogin Success");
                    GetUserInfo();
                }
                else
                {
                    if (NPAccount.Instance.isAuthCrashError(errorCode))
                    {
                        //This is used when Cyletix ID session is invalid
                    }
                }
                GameFlowAnalyser.RegisterEndFlowPoint("ToyLogin", false);
                break;
            // An auth-crash error falls back to a guest Login. Any other error ends the sequence
            // here, with only the flow point closed.
            case NPRequestTypeTag.NPRequestTypeEnterToy:
                if (errorCode == 0)
                {
                    Debug.LogWarning("[CyletixTOYManager] NPRequestTypeEnterToy Success");
                    GetUserInfo();
                }
                else
                {
                    if (NPAccount.Instance.isAuthCrashError(errorCode))
                    {
                        //This is used when Cyletix ID session is invalid
                        Login();
                    }
                }
                GameFlowAnalyser.RegisterEndFlowPoint("EnterToy", false);
                break;

            // Success stores npsn and npToken from the "result" object and starts validation. Each
            // auth-crash result here issues a new Login, which on success requests user info
            // again.
            case NPRequestTypeTag.NPRequestTypeGetUserInfo:
                if (errorCode == 0)
                {
                    Debug.LogWarning("[CyletixTOYManager] NPRequestTypeGetUserInfo Success");
                    userNPSN = (string)npResult.resultJson["result"]["npsn"];
                    userNPToken = (string)npResult.resultJson["result"]["npToken"];
                    Debug.LogWarning("[CyletixTOYManager] npsn:" + userNPSN);
                    // Only whether a token arrived is logged, not its value.
                    Debug.LogWarning("[CyletixTOYManager] npToken received:" + !string.IsNullOrEmpty(userNPToken));
                    StartCoroutine(ValidateNPTokenCoroutine());
                }
                else
                {
                    if (NPAccount.Instance.isAuthCrashError(errorCode))
                    {
                        //This is used when Cyletix ID session is invalid
                        Login();
                    }
                    else if (errorCode == -9)
                    {
                        Debug.LogError("[CyletixTOYManager] " + npResult.resultJson["errorText"].ToString());
                    }
                    else
                    {
                        Debug.LogError("[CyletixTOYManager] " + npResult.resultJson["errorText"].ToString());
                    }
                }
                GameFlowAnalyser.RegisterEndFlowPoint("Toy GetUserInfo", false);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// The public TOY* methods call the SDK directly, without the flow points or the isLoggedIn
    /// flag that EnterToy and GetUserInfo set; their results still reach OnResult.
    /// </summary>
    public void TOYEnter()
    {
        NPAccount.Instance.EnterToy(this);
    }

    public void TOYGetUserInfo()
    {
        NPAccount.Instance.GetUserInfo(this);
    }

    /// <summary>
    /// Uses the SDK's overload without a login type; the overload below passes the type explicitly.
    /// </summary>
    public void TOYLogin()
    {
        NPAccount.Instance.Login((INPListener)this);
    }
    public void TOYLogin(NPA.NPLoginType type)
    {
        NPAccount.Instance.Login(type, (INPListener)this);
    }

    #endregion

    #region INPOnCloseListener implementation
    /// <summary>
    /// The listener callbacks from here to the end only pass their data to NPAccount.ToyDebugLog
    /// and change no state.
    /// </summary>
    public void OnClose(NPCloseResult npResult)
    {
        NPAccount.ToyDebugLog("[CyletixTOYManager] OnClose: " + npResult.resultJson);
    }
    #endregion

    #region INPRecvNotificationListener implementation
    public void OnRecvNotification(JSONNode recvNotification)
    {
        NPAccount.ToyDebugLog("[CyletixTOYManager] OnRecvNotification: " + recvNotification);
    }
    #endregion

    #region INPEndingBannerListener implementation
    public void OnEndingBannerClick(string landInfo)
    {
        NPAccount.ToyDebugLog("[CyletixTOYManager] OnEndingBannerClick: " + landInfo);
    }

    public void OnEndingBannerFailed(NPResult npResult)
    {
        NPAccount.ToyDebugLog("[CyletixTOYManager] OnEndingBannerFailed: " + npResult.resultJson);
    }

    public void OnEndingBannerDismiss()
    {
        NPAccount.ToyDebugLog("[CyletixTOYManager] OnEndingBannerDismiss");
    }

    public void OnEndingBannerExit()
    {
        NPAccount.ToyDebugLog("[CyletixTOYManager] OnEndingBannerExit");
    }
    #endregion

    #region INPBannerListener implementation
    public void OnBannerClick(string landInfo)
    {
        NPAccount.ToyDebugLog("[CyletixTOYManager] OnBannerClick");
    }

    public void OnBannerFailed(NPResult npResult)
    {
        NPAccount.ToyDebugLog("[CyletixTOYManager] OnBannerFailed: " + npResult.resultJson);
    }

    public void OnBannerDismiss()
    {
        NPAccount.ToyDebugLog("[CyletixTOYManager] OnBannerDismiss");
    }
    #endregion

    #region INPPlateListener implementation
    public void OnActionPerformedResult(NPResult npResult)
    {
        NPAccount.ToyDebugLog("[CyletixTOYManager] OnActionPerformedResult: " + npResult.resultJson);
    }
    #endregion

    #region INPGCMListener implementation
    public void OnGCMResult(int errorCode)
    {
        NPAccount.ToyDebugLog("[CyletixTOYManager] OnGCMResult: " + errorCode);
    }
    #endregion

    #region INPRuntimePermissionListener implementation
    public void OnRequestPermissionsResult(int requestCode, string[] permissions, int[] grantResults)
    {
        NPAccount.ToyDebugLog("[CyletixTOYManager] OnRequestPermissionsResult");
    }
    #endregion
}
