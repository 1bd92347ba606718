/*
 * Most clan features go through this class. It checks the arguments and the local user's clan
 * state and role, then calls the matching BackendServices method. While the request runs, a
 * LoadingThrobber waits on a per-call flag that both reply lambdas set, and the caller's success
 * or failure callback is then invoked. Every permission check reads one static role-to-action
 * table. Data of clans other than the local user's is cached and reused while fresh. Clan search
 * keeps one result per distinct parameter set, pages through it 50 clans at a time, and spaces out
 * requests with growing delays that reset after a quiet minute. The private SearchForClan must
 * first set a current result for the next/previous page methods, which all share the page index,
 * delay steps and one search throbber.
 */
using Core.Enums;
using ZenleRix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// As a PersistentSingleton, the cache, search results and delay state held here belong to that one
/// instance, and every caller sees the same values.
/// </summary>
public class ClanManager : PersistentSingleton<ClanManager>
{
    public const int MAX_TROPHIES_AMOUNT = 10000;

    /// <summary>
    /// Page size for clan search. Each page holds up to this many clans, request limits are set to
    /// it (doubled for one refill request), and skip offsets are the page index times it, so page 2
    /// starts at 100.
    /// </summary>
    public const int ClanSearchParametersLocalPageCapacity = 50;

    /// <summary>
    /// Cache of clans other than the local user's, keyed by clan ID. GetClan answers from an entry
    /// while its IsFresh is true, and AddClanToClansData replaces only stale entries. Nothing in
    /// this class removes entries.
    /// </summary>
    private Dictionary<string, ClanDataManaged> clansData = new Dictionary<string, ClanDataManaged>();

    /// <summary>
    /// One entry per distinct search parameter set, matched with DeepEquals in SearchForClan so
    /// that repeating a search reuses its cached pages. Entries are only ever added here.
    /// </summary>
    private List<ClanSearchResult> clanSearchResults = new List<ClanSearchResult>();
    /// <summary>
    /// The result the page methods work on. It stays null until a search reply arrives or a
    /// matching stored result is found.
    /// </summary>
    private ClanSearchResult currentClanSearchResult = null;
    /// <summary>
    /// Zero-based index of the page last handed to the caller. The page methods move it before
    /// knowing the outcome and move it back on each failure or refusal path.
    /// </summary>
    private int currentClanSearchResultPageIx = 0;

    /// <summary>
    /// Set when a search reply is handled or a search request fails. It starts at MinValue, so the
    /// first search sees a gap far above 60 seconds and runs without delay.
    /// </summary>
    private DateTime lastClanSearchTimeStamp = DateTime.MinValue;

    /// <summary>
    /// Selects which delay table and step GetClanSearchNewDelay advances and reads. None is handled
    /// by neither switch there, so it throws ArgumentOutOfRangeException.
    /// </summary>
    private enum ClanSearchType
    {
        None,
        NewParams,
        NewPage
    }

    /// <summary>
    /// A search made more than this long after the previous one resets both delay steps to 0, so
    /// the next request goes out at once.
    /// </summary>
    private const float clanSearchResetDelaysTime = 60f;                                    // seconds from the last search
    /// <summary>
    /// Time the throbber shows before a cached page is returned. It is also the minimum total
    /// throbber time for a request that had no delay.
    /// </summary>
    private const float clanSearchMinWaitTime = 1f;                                         // seconds
    /// <summary>
    /// A computed delay above this is not waited out: the request is refused with LongRequestDelay
    /// and the delay step is taken back.
    /// </summary>
    private const float clanSearchMaxWaitTime = 3f;                                         // seconds
    /// <summary>
    /// Per-step delays for searches with new parameters. Each such search within 60 s of the last
    /// moves one step along, stopping at the last entry, and waits the entry minus the seconds
    /// already elapsed. Example: step 2 at 1.5 s elapsed waits 4 - 1.5 = 2.5 s; step 3 at 1 s gives
    /// 5 - 1 = 4 s, above the 3 s cap, so it is refused.
    /// </summary>
    private readonly float[] clanSearchNewParamsDelays = new float[] { 0f, 3f, 4f, 5f, 6f, 7f, 10f };
    /// <summary>
    /// Page-fetch counterpart of the table above, with its own step. Example: at step 4 a request
    /// is refused unless more than 2 s have passed since the last search, because 5 - 2 = 3 is the
    /// largest delay accepted.
    /// </summary>
    private readonly float[] clanSearchNewPageDelays = new float[] { 0f, 2f, 3f, 4f, 5f };
    /// <summary>
    /// Current step in each table. Only GetClanSearchNewDelay advances or resets them; the refusal
    /// paths take one step back without going below 0.
    /// </summary>
    private int clanSearchNewParamsDelayIx = 0;
    private int clanSearchNewPageDelayIx = 0;

    /// <summary>
    /// Handle of the running search wait, kept so HideClanSearchThrobber can stop it and drop its
    /// pending callback.
    /// </summary>
    private Coroutine clanSearchThrobberCoroutine;
    /// <summary>
    /// True from the start of a search wait until HideClanSearchThrobber runs.
    /// ShowClanSearchThrobber reads it to end an earlier wait first.
    /// </summary>
    private bool isClanSearchThrobberOn = false;
    /// <summary>
    /// Read by the WaitFor condition set up in ShowClanSearchThrobberCoroutine; setting it to true
    /// lets that throbber wait end.
    /// </summary>
    private bool doRemoveClanSearchThrobber = false;




    #region LocalUser Clan Info

    /// <summary>
    /// Rights per role. Only Elder has the time-limited member kick, while CoLeader and Leader kick
    /// members freely. Only Leader may kick co-leaders, promote to CoLeader or Leader, demote
    /// co-leaders and remove the clan, and Leader lacks LeaveClan. A role that is not one of these
    /// four keys throws KeyNotFoundException on lookup.
    /// </summary>
    static readonly Dictionary<ClanRoleType, ClanActionType[]> clanRolesToCATs = new Dictionary<ClanRoleType, ClanActionType[]>()
    {
        {
            ClanRoleType.Member,
            new ClanActionType[]
            {
                ClanActionType.LeaveClan,
                ClanActionType.ReceiveClanMail,
                ClanActionType.RequestForCardsDonation,
                ClanActionType.DonateCards
            }
        },

        {
            ClanRoleType.Elder,
            new ClanActionType[]
            {
                ClanActionType.LeaveClan,
                ClanActionType.KickMemberTimeRestricted,
                ClanActionType.InviteUser,
                ClanActionType.AcceptInviteRequests,
                ClanActionType.RejectInviteRequests,
                ClanActionType.ReceiveClanMail,
                ClanActionType.RequestForCardsDonation,
                ClanActionType.DonateCards
            }
        },

        {
            ClanRoleType.CoLeader,
            new ClanActionType[]
            {
                ClanActionType.LeaveClan,
                ClanActionType.EditClanDetails,
                ClanActionType.KickMemberUnlimited,
                ClanActionType.KickElder,
                ClanActionType.InviteUser,
                ClanActionType.AcceptInviteRequests,
                ClanActionType.RejectInviteRequests,
                ClanActionType.SendClanMail,
                ClanActionType.ReceiveClanMail,
                ClanActionType.PromoteToElder,
                ClanActionType.DemoteElderToMember,
                ClanActionType.RequestForCardsDonation,
                ClanActionType.DonateCards
            }
        },

        {
            ClanRoleType.Leader,
            new ClanActionType[]
            {
                ClanActionType.RemoveClan,
                ClanActionType.EditClanDetails,
                ClanActionType.KickMemberUnlimited,
                ClanActionType.KickElder,
                ClanActionType.KickCoLeader,
                ClanActionType.InviteUser,
                ClanActionType.AcceptInviteRequests,
                ClanActionType.RejectInviteRequests,
                ClanActionType.SendClanMail,
                ClanActionType.ReceiveClanMail,
                ClanActionType.PromoteToElder,
                ClanActionType.PromoteToCoLeader,
                ClanActionType.PromoteToLeader,
                ClanActionType.DemoteElderToMember,
                ClanActionType.DemoteCoLeaderToMember,
                ClanActionType.RequestForCardsDonation,
                ClanActionType.DonateCards
            }
        },
    };

    /// <summary>
    /// Loaded data of the local user's clan, read from User.LocalUser. Null means it has not been
    /// loaded yet.
    /// </summary>
    public ClanData LocalUserClan
    {
        get
        {
            return User.LocalUser.CurrentClan;
        }
    }

    /// <summary>
    /// Judged only by the user's clan ID string, so this can be true while LocalUserClan is still
    /// null.
    /// </summary>
    public bool IsLocalUserInAnyClan
    {
        get
        {
            return !string.IsNullOrEmpty(User.LocalUser.Clan);
        }
    }

    /// <summary>
    /// Tests only that clan data is present, not that the local user belongs to it.
    /// </summary>
    public bool IsLocalUserClanInitialized
    {
        get { return LocalUserClan != null; }
    }

    /// <summary>
    /// Returns the array held in the static table itself, so any change a caller makes to it
    /// changes the rights of that role for every later check.
    /// </summary>
    public static ClanActionType[] GetCATsForRole(ClanRoleType clanRoleType)
    {
        return clanRolesToCATs[clanRoleType];
    }

    /// <summary>
    /// Linear search through the role's action array. Like GetCATsForRole, it throws for a role
    /// that is not in the table.
    /// </summary>
    public static bool CanRolePerformClanAction(ClanRoleType clanRoleType, ClanActionType clanActionType)
    {
        return GetCATsForRole(clanRoleType).Contains(clanActionType);
    }

    /// <summary>
    /// There are three outcomes. It returns false when the user has no clan ID. It throws when the
    /// ID is set but the clan data is not loaded, or is loaded without the local user among its
    /// members. Otherwise it returns true. Actions that start with this call therefore throw,
    /// rather than fail, until the clan is loaded.
    /// </summary>
    public bool IsLocalUserInInitializedClan()
    {
        if (string.IsNullOrEmpty(User.LocalUser.Clan))
        {
            return false;
        }
        
        if (LocalUserClan == null)
        {
            throw new Exception("LocalUserClan property is not initialized, but Local User is in clan! Initialize LocalUserClan first!");
        }

        if (!LocalUserClan.clanMembers.ContainsKey(User.LocalUser.UserId))
        {
            throw new Exception(string.Format("!!! WARNING !!! Black magic occured. LocalUser is in clan: {0}, ID: {1}, but somehow he/she is NOT member of it. LocalUser ID: {2}, clanID: {3}.", LocalUserClan.name, LocalUserClan.clanId, User.LocalUser.UserId, User.LocalUser.Clan));
        }

        return true;
    }

    /// <summary>
    /// Loads the local user's clan through GetClan. Without reinitialize, a second call only logs
    /// and returns, invoking neither callback. With no clan ID, GetClan's parameter check fails and
    /// failCallback runs.
    /// </summary>
    public void InitializeLocalUserClan(bool reinitialize = false, Action<ClanData> successCallback = null, Action failCallback = null, bool showThrobber = true)
    {
        if (!reinitialize && IsLocalUserClanInitialized)
        {
            Debug.LogError("You can't initialize already initialized LocalUserClan. But you can reinitialize.");
            return;
        }

        // GetClan never serves the local clan from the cache, so this makes a backend request
        // whenever the clan ID is non-empty.
        GetClan(User.LocalUser.Clan, successCallback, failCallback, showThrobber);
    }

    /// <summary>
    /// Makes sure clan data is loaded before successCallback runs. It runs at once when the user is
    /// in no clan, or when the data is present and no reload is asked; otherwise it runs after the
    /// load, adapted from the ClanData callback. failCallback runs only if that load fails.
    /// </summary>
    public void CheckLocalUserClanInitialization(Action successCallback, Action failCallback = null, bool reinitialize = false)
    {
        if (IsLocalUserInAnyClan)
        {
            if (reinitialize || !IsLocalUserClanInitialized)
            {
                InitializeLocalUserClan(reinitialize, (ClanData newClanData) =>
                    {
                        successCallback?.Invoke();
                    },
                    failCallback
                );
            }
            else
            {
                successCallback?.Invoke();
            }
        }
        else
        {
            successCallback?.Invoke();
        }
    }

    /// <summary>
    /// Combines the membership check with the role table. The logs flag controls only logging; the
    /// exception IsLocalUserInInitializedClan throws for unloaded clan data passes through either
    /// way.
    /// </summary>
    public bool IsLocalUserInClanAndCanPerformClanAction(ClanActionType clanActionType, bool logs = false)
    {
        if (!IsLocalUserInInitializedClan())
        {
            if (logs)
            {
                Debug.LogError("Clan actions can't be performed, while LocalUser is not in any clan.");
            }
            return false;
        }

        // The key is present, since IsLocalUserInInitializedClan has just confirmed it.
        ClanMemberData clanMemberData = LocalUserClan.clanMembers[User.LocalUser.UserId];

        if (!CanRolePerformClanAction(clanMemberData.role, clanActionType))
        {
            if (logs)
            {
                Debug.LogError(string.Format("Local user role: {0} do not have privilages to do {1}.", clanMemberData.role, clanActionType));
            }
            return false;
        }

        return true;
    }

    #endregion




    #region BObSON Clans API

    /// <summary>
    /// Fetches one clan. For any clan other than the local user's, a fresh cached entry is returned
    /// at once with no throbber and no request. The local clan is always requested and never cached
    /// here. A null or empty ID calls failCallback before any request.
    /// </summary>
    public void GetClan(string clanID, Action<ClanData> successCallback, Action failCallback = null, bool showThrobber = true)
    {
        if (!CheckRequestParameters(new object[]
        {
            clanID
        }))
        {
            Debug.LogError("GetClan have incorrect parameters.");
            failCallback?.Invoke();
            return;
        }

        if (clanID != User.LocalUser.Clan)
        {
            ClanDataManaged clanDataManaged = GetClanFromClansData(clanID);
            if (clanDataManaged != null && clanDataManaged.IsFresh)
            {
                successCallback?.Invoke(clanDataManaged.ClanData);
                return;
            }
        }

        // Local captured by the WaitFor condition and both reply lambdas, so each call's throbber
        // ends when that call's own reply arrives.
        bool doRemoveThrobber = false;

        if (showThrobber)
        {
            LoadingThrobber.instance.WaitFor(() => doRemoveThrobber, shaddow: true);
        }

        BackendServices.instance.GetClan(clanID,
            (newClanData) =>
            {
                doRemoveThrobber = true;

                // Only other clans' data enters the cache, and AddClanToClansData keeps an entry
                // that became fresh while this request was running.
                if (clanID != User.LocalUser.Clan)
                {
                    AddClanToClansData(clanID, newClanData);
                }

                successCallback?.Invoke(newClanData);
            },
            () =>
            {
                doRemoveThrobber = true;

                failCallback?.Invoke();
            }
        );
    }

    /// <summary>
    /// CheckRequestParameters rejects only nulls and empty strings. The enum and int arguments
    /// arrive boxed and always pass, so name, avatarCode and description are the values actually
    /// tested. The trophy requirement is not range-checked here.
    /// </summary>
    public void CreateLocalUserClan(string name, string avatarCode, ClanLocationType location, string description, ClanRecrutationType recrutationType, int requiredMemberTrophies, Action<ClanData> successCallback, Action failCallback = null)
    {
        if (!CheckRequestParameters(new object[]
        {
            name, avatarCode, location, description, recrutationType, requiredMemberTrophies
        }))
        {
            Debug.LogError("CreateLocalUserClan have incorrect parameters.");
            failCallback?.Invoke();
            return;
        }

        // This call also throws when the user has a clan ID whose data is not loaded. The created
        // clan is only passed to successCallback; LocalUserClan is not set here.
        if (IsLocalUserInInitializedClan())
        {
            Debug.LogError("You can't create clan while already have one. Your clan ID: " + User.LocalUser.Clan);
            failCallback?.Invoke();
            return;
        }

        bool doRemoveThrobber = false;
        LoadingThrobber.instance.WaitFor(() => doRemoveThrobber, shaddow: true);

        BackendServices.instance.CreateClan(name, avatarCode, location, description, recrutationType, requiredMemberTrophies,
            (newClanData) =>
            {
                doRemoveThrobber = true;

                successCallback?.Invoke(newClanData);
            },
            () =>
            {
                doRemoveThrobber = true;

                failCallback?.Invoke();
            }
        );
    }

    /// <summary>
    /// Partial update: a null value, or an empty string, keeps the current setting, but at least
    /// one value must be given. The backend always receives a full set, with each missing field
    /// filled from LocalUserClan. After success, only the given fields are written into
    /// LocalUserClan.
    /// </summary>
    public void UpdateLocalUserClan(string avatarCode = null, ClanLocationType? location = null, string description = null, ClanRecrutationType? recrutationType = null,
        int? requiredMemberTrophies = null, Action successCallback = null, Action failCallback = null)
    {
        // Empty strings count as not given, so this method cannot set an empty description or
        // avatar.
        if
        (
            avatarCode.IsEmptyOrNull() &&
            location == null &&
            description.IsEmptyOrNull() &&
            recrutationType == null &&
            requiredMemberTrophies == null
        )
        {
            Debug.LogError("You have to specify at least one parameter to update clan info.");
            failCallback?.Invoke();
            return;
        }

        // Requires EditClanDetails, which only CoLeader and Leader hold. Passing this check also
        // means LocalUserClan is loaded for the fallbacks below.
        if (!IsLocalUserInClanAndCanPerformClanAction(ClanActionType.EditClanDetails, logs: true))
        {
            failCallback?.Invoke();
            return;
        }

        bool doRemoveThrobber = false;
        LoadingThrobber.instance.WaitFor(() => doRemoveThrobber, shaddow: true);

        // Example: when only location is given, the clan's current recrutationType,
        // requiredMemberTrophies, description and avatar are sent along with the new location. The
        // argument order here is the backend method's, not this method's.
        BackendServices.instance.ChangeClanFullData(
            recrutationType != null ? recrutationType.Value : LocalUserClan.recrutationType,
            requiredMemberTrophies != null ? requiredMemberTrophies.Value : LocalUserClan.requiredMemberTrophies,
            !string.IsNullOrEmpty(description) ? description : LocalUserClan.description,
            !string.IsNullOrEmpty(avatarCode) ? avatarCode : LocalUserClan.avatar,
            location != null ? location.Value : LocalUserClan.location,
            () =>
            {
                doRemoveThrobber = true;

                // The server keeps the details sent; the clan held takes them too, so the screens
                // showing it show them.
                if (recrutationType != null)
                {
                    LocalUserClan.recrutationType = recrutationType.Value;
                }
                if (requiredMemberTrophies != null)
                {
                    LocalUserClan.requiredMemberTrophies = requiredMemberTrophies.Value;
                }
                if (!string.IsNullOrEmpty(description))
                {
                    LocalUserClan.description = description;
                }
                if (!string.IsNullOrEmpty(avatarCode))
                {
                    LocalUserClan.avatar = avatarCode;
                    // The avatar is also copied into User.LocalUser.ClanAvatar, so that value
                    // matches the clan.
                    User.LocalUser.ClanAvatar = avatarCode;
                }
                if (location != null)
                {
                    LocalUserClan.location = location.Value;
                }

                successCallback?.Invoke();
            },
            () =>
            {
                doRemoveThrobber = true;

                failCallback?.Invoke();
            }
        );
    }

    /// <summary>
    /// Only Leader holds RemoveClan. The local clan data and the user's clan ID are not changed
    /// here; the caller learns of success only through successCallback.
    /// </summary>
    public void RemoveLocalUserClan(Action successCallback, Action failCallback = null)
    {
        if (!IsLocalUserInClanAndCanPerformClanAction(ClanActionType.RemoveClan, logs: true))
        {
            failCallback?.Invoke();
            return;
        }

        bool doRemoveThrobber = false;
        LoadingThrobber.instance.WaitFor(() => doRemoveThrobber, shaddow: true);

        BackendServices.instance.RemoveClan(
            () =>
            {
                doRemoveThrobber = true;

                successCallback?.Invoke();
            },
            () =>
            {
                doRemoveThrobber = true;

                failCallback?.Invoke();
            }
        );
    }

    /// <summary>
    /// The checks run in this order: the argument, a loaded local clan, the target's membership,
    /// then either the self-leave path or the role-based kick rules.
    /// </summary>
    public void KickUserFromClan(string userID, Action successCallback, Action failCallback = null)
    {
        if (!CheckRequestParameters(new object[]
        {
            userID
        }))
        {
            Debug.LogError("KickUserFromClan have incorrect parameters.");
            failCallback?.Invoke();
            return;
        }

        if (!IsLocalUserInInitializedClan())
        {
            Debug.LogError("Clan actions can't be performed, while LocalUser is not in any clan.");
            failCallback?.Invoke();
            return;
        }

        if (!LocalUserClan.clanMembers.ContainsKey(userID))
        {
            Debug.LogError(string.Format("User with specified userID: {0}, is not in LocalUserClan: {1}, ID: {2}.", userID, LocalUserClan.name, LocalUserClan.clanId));
            failCallback?.Invoke();
            return;
        }

        // Kicking user from clan due to wish to leave. Only the LeaveClan permission is needed.
        if (userID == User.LocalUser.UserId)
        {
            // Leader lacks LeaveClan in the role table, so a leader is refused here and cannot
            // leave this way.
            if (!IsLocalUserInClanAndCanPerformClanAction(ClanActionType.LeaveClan, logs: true))
            {
                failCallback?.Invoke();
                return;
            }

            bool doRemoveThrobber = false;
            LoadingThrobber.instance.WaitFor(() => doRemoveThrobber, shaddow: true);

            BackendServices.instance.RemoveUserFromClan(userID,
                () =>
                {
                    doRemoveThrobber = true;

                    successCallback?.Invoke();
                },
                () =>
                {
                    doRemoveThrobber = true;

                    failCallback?.Invoke();
                }
            );

            return;
        }

        // Both lookups succeed: the local user was checked by IsLocalUserInInitializedClan and the
        // target just above.
        ClanMemberData localUserClanData = LocalUserClan.clanMembers[User.LocalUser.UserId];
        ClanMemberData kickedUserClanData = LocalUserClan.clanMembers[userID];

        bool isKickCorrect = false;

        // The right needed depends on the target's role and is looked up for the local user's
        // role. Example: a CoLeader kicking an Elder needs KickElder, which CoLeader has; kicking
        // another CoLeader needs KickCoLeader, which only Leader has.
        switch (kickedUserClanData.role)
        {
            case ClanRoleType.Member:
                // Only Elder holds the time-limited kick, so this branch is the Elder path, and it
                // also needs the kick cool-down to have ended. CoLeader and Leader go on to the
                // unlimited kick, and Member holds neither right.
                if (CanRolePerformClanAction(localUserClanData.role, ClanActionType.KickMemberTimeRestricted))
                {
                    bool canKickNow = CheckIfCanKickNowAsElder(out _, logs: true);
                    if (!canKickNow)
                    {
                        failCallback?.Invoke();
                        return;
                    }

                    isKickCorrect = true;
                }
                else if (CanRolePerformClanAction(localUserClanData.role, ClanActionType.KickMemberUnlimited))
                {
                    isKickCorrect = true;
                }
                else
                {
                    isKickCorrect = false;
                }
            break;

            case ClanRoleType.Elder:
                if (CanRolePerformClanAction(localUserClanData.role, ClanActionType.KickElder))
                {
                    isKickCorrect = true;
                }
                else
                {
                    isKickCorrect = false;
                }
            break;

            case ClanRoleType.CoLeader:
                if (CanRolePerformClanAction(localUserClanData.role, ClanActionType.KickCoLeader))
                {
                    isKickCorrect = true;
                }
                else
                {
                    isKickCorrect = false;
                }
            break;

            // Nobody can kick a Leader through this method.
            case ClanRoleType.Leader:
                isKickCorrect = false;
            break;

            default:
                isKickCorrect = false;
                Debug.LogError("Unknown ClanRoleType: " + kickedUserClanData.role);
            break;
        }

        if (!isKickCorrect)
        {
            Debug.LogError(string.Format("User with userID: {0}, role: {1}, can not be kicked from LocalUserClan: {2}, ID: {3}. Probably LocalUser do not have privilages to do that, LocalUser clan role: {4}", userID, kickedUserClanData.role, LocalUserClan.name, LocalUserClan.clanId, localUserClanData.role));
            failCallback?.Invoke();
            return;
        }
        else
        {
            // This is the same backend request as the self-leave path; only the permission checks
            // before it differ.
            bool doRemoveThrobber = false;
            LoadingThrobber.instance.WaitFor(() => doRemoveThrobber, shaddow: true);

            BackendServices.instance.RemoveUserFromClan(userID,
                () =>
                {
                    doRemoveThrobber = true;

                    successCallback?.Invoke();
                },
                () =>
                {
                    doRemoveThrobber = true;

                    failCallback?.Invoke();
                }
            );
        }
    }

    /// <summary>
    /// Reports whether the local user's kick cool-down has passed, using userKickBanEndTime on the
    /// local user's own member record. The kick is blocked while that time is at or after
    /// TimeManager.CurrentTime, and allowed when it is null or already past. The role is not
    /// checked, so any member without a ban time gets true. The out value is null when the user has
    /// no clan.
    /// </summary>
    public bool CheckIfCanKickNowAsElder(out DateTime? userKickBanEndTime, bool logs = false)
    {
        if (!IsLocalUserInInitializedClan())
        {
            if (logs)
            {
                Debug.LogError("Clan actions can't be performed, while LocalUser is not in any clan.");
            }
            userKickBanEndTime = null;
            return false;
        }

        ClanMemberData localUserClanData = LocalUserClan.clanMembers[User.LocalUser.UserId];
        userKickBanEndTime = localUserClanData.userKickBanEndTime;

        if (userKickBanEndTime != null && userKickBanEndTime.Value >= TimeManager.CurrentTime)
        {
            if (logs)
            {
                Debug.LogError(string.Format("Due to Elder role restrictions, you can't kick that user NOW. You must wait untill: {0}.", userKickBanEndTime.Value.ToLocalTime()));
            }
            return false;
        }

        return true;
    }

    /// <summary>
    /// InviteUser is held by Elder, CoLeader and Leader.
    /// </summary>
    public void InviteUserToClan(string userID, Action successCallback = null, Action failCallback = null)
    {
        if (!CheckRequestParameters(new object[]
        {
            userID
        }))
        {
            Debug.LogError("InviteUserToClan have incorrect parameters.");
            failCallback?.Invoke();
            return;
        }

        if (!IsLocalUserInClanAndCanPerformClanAction(ClanActionType.InviteUser, logs: true))
        {
            failCallback?.Invoke();
            return;
        }

        bool doRemoveThrobber = false;
        LoadingThrobber.instance.WaitFor(() => doRemoveThrobber, shaddow: true);

        BackendServices.instance.SendMemberInvitationToClan(userID,
            () =>
            {
                doRemoveThrobber = true;

                successCallback?.Invoke();
            },
            () =>
            {
                doRemoveThrobber = true;

                failCallback?.Invoke();
            }
        );
    }

    /// <summary>
    /// Joins a clan by accepting its invitation. The ClanData the backend returns is not passed on;
    /// successCallback takes no arguments.
    /// </summary>
    public void AcceptInvitationToClan(string clanID, Action successCallback, Action failCallback = null)
    {
        if (!CheckRequestParameters(new object[]
        {
            clanID
        }))
        {
            Debug.LogError("AcceptInvitationToClan have incorrect parameters.");
            failCallback?.Invoke();
            return;
        }

        // Invitation could be accepted only while user is not in any clan.
        if (IsLocalUserInInitializedClan() || !string.IsNullOrEmpty(User.LocalUser.Clan))
        {
            // Reached when the user's clan is loaded. When a clan ID is set but its data is not
            // loaded, the first check above throws before this point.
            Debug.LogError(string.Format("LocalUser ID: {0} is already in clan ID: {1} and can't accept invitation to any other clans.", User.LocalUser.UserId, User.LocalUser.Clan));
            failCallback?.Invoke();
            return;
        }

        bool doRemoveThrobber = false;
        LoadingThrobber.instance.WaitFor(() => doRemoveThrobber, shaddow: true);

        BackendServices.instance.AcceptMemberInvitationToClan(clanID,
            (clanData) =>
            {
                doRemoveThrobber = true;

                successCallback?.Invoke();
            },
            () =>
            {
                doRemoveThrobber = true;

                failCallback?.Invoke();
            }
        );
    }

    /// <summary>
    /// Declining an invitation has no clan-state or role check; only the clan ID is validated.
    /// </summary>
    public void RejectInvitationToClan(string clanID, Action successCallback, Action failCallback = null)
    {
        if (!CheckRequestParameters(new object[]
        {
            clanID
        }))
        {
            Debug.LogError("RejectInvitationToClan have incorrect parameters.");
            failCallback?.Invoke();
            return;
        }

        bool doRemoveThrobber = false;
        LoadingThrobber.instance.WaitFor(() => doRemoveThrobber, shaddow: true);

        BackendServices.instance.RemoveMemberInvitationToClan(clanID,
            () =>
            {
                doRemoveThrobber = true;

                successCallback?.Invoke();
            },
            () =>
            {
                doRemoveThrobber = true;

                failCallback?.Invoke();
            }
        );
    }

    /// <summary>
    /// Asks to join a clan. Like accepting an invitation, it is refused while the user has a clan
    /// ID.
    /// </summary>
    public void SendInviteRequestToClan(string clanID, Action successCallback, Action failCallback = null)
    {
        if (!CheckRequestParameters(new object[]
        {
            clanID
        }))
        {
            Debug.LogError("SendInviteRequestToClan have incorrect parameters.");
            failCallback?.Invoke();
            return;
        }

        // Invite request could be sent only while user is not in any clan.
        if (IsLocalUserInInitializedClan() || !string.IsNullOrEmpty(User.LocalUser.Clan))
        {
            Debug.LogError(string.Format("LocalUser ID: {0} is already in clan ID: {1} and can't accept invitation to any other clans.", User.LocalUser.UserId, User.LocalUser.Clan));
            failCallback?.Invoke();
            return;
        }

        bool doRemoveThrobber = false;
        LoadingThrobber.instance.WaitFor(() => doRemoveThrobber, shaddow: true);

        BackendServices.instance.SendMemberRequestToClan(clanID,
            () =>
            {
                doRemoveThrobber = true;

                successCallback?.Invoke();
            },
            () =>
            {
                doRemoveThrobber = true;

                failCallback?.Invoke();
            }
        );
    }

    /// <summary>
    /// Admits a user who asked to join. This needs AcceptInviteRequests, which Elder, CoLeader and
    /// Leader hold.
    /// </summary>
    public void AcceptInviteRequest(string userID, Action successCallback, Action failCallback = null)
    {
        if (!CheckRequestParameters(new object[]
        {
            userID
        }))
        {
            Debug.LogError("AcceptInviteRequest have incorrect parameters.");
            failCallback?.Invoke();
            return;
        }

        if (!IsLocalUserInClanAndCanPerformClanAction(ClanActionType.AcceptInviteRequests, logs: true))
        {
            failCallback?.Invoke();
            return;
        }

        bool doRemoveThrobber = false;
        LoadingThrobber.instance.WaitFor(() => doRemoveThrobber, shaddow: true);

        BackendServices.instance.AcceptMemberRequestToClan(userID,
            () =>
            {
                doRemoveThrobber = true;

                successCallback?.Invoke();
            },
            () =>
            {
                doRemoveThrobber = true;

                failCallback?.Invoke();
            }
        );
    }

    /// <summary>
    /// Declines a join request. This needs RejectInviteRequests, which the same three roles hold.
    /// </summary>
    public void RejectInviteRequest(string userID, Action successCallback, Action failCallback = null)
    {
        if (!CheckRequestParameters(new object[]
        {
            userID
        }))
        {
            Debug.LogError("RejectInviteRequest have incorrect parameters.");
            failCallback?.Invoke();
            return;
        }

        if (!IsLocalUserInClanAndCanPerformClanAction(ClanActionType.RejectInviteRequests, logs: true))
        {
            failCallback?.Invoke();
            return;
        }

        bool doRemoveThrobber = false;
        LoadingThrobber.instance.WaitFor(() => doRemoveThrobber, shaddow: true);

        BackendServices.instance.RemoveMemberRequestToClan(userID,
            () =>
            {
                doRemoveThrobber = true;

                successCallback?.Invoke();
            },
            () =>
            {
                doRemoveThrobber = true;

                failCallback?.Invoke();
            }
        );
    }

    /// <summary>
    /// Validates the arguments, confirms the target is a member, then applies
    /// CanChangeClanRoleOfClanMember with logging before asking the backend to change the role.
    /// Local member data is not updated here.
    /// </summary>
    public void ChangeClanRoleOfClanMember(string userID, ClanRoleType newClanRole, Action successCallback, Action failCallback = null)
    {
        if (!CheckRequestParameters(new object[]
        {
            userID, newClanRole
        }))
        {
            Debug.LogError("ChangeClanRoleOfClanMember have incorrect parameters.");
            failCallback?.Invoke();
            return;
        }

        if (!IsLocalUserInInitializedClan())
        {
            Debug.LogError("Clan actions can't be performed, while LocalUser is not in any clan.");
            failCallback?.Invoke();
            return;
        }

        if (!LocalUserClan.clanMembers.ContainsKey(userID))
        {
            Debug.LogError(string.Format("User with specified userID: {0}, is not in LocalUserClan: {1}, ID: {2}.", userID, LocalUserClan.name, LocalUserClan.clanId));
            failCallback?.Invoke();
            return;
        }

        if (!CanChangeClanRoleOfClanMember(userID, newClanRole, logs: true))
        {
            failCallback?.Invoke();
            return;
        }

        bool doRemoveThrobber = false;
        LoadingThrobber.instance.WaitFor(() => doRemoveThrobber, shaddow: true);

        BackendServices.instance.ChangeMemberClanRole(userID, newClanRole,
            () =>
            {
                doRemoveThrobber = true;

                successCallback?.Invoke();
            },
            () =>
            {
                doRemoveThrobber = true;

                failCallback?.Invoke();
            }
        );
    }

    /// <summary>
    /// Decides in three stages: the right required for the new role, then refusing a change to the
    /// same role, then refusing a move to a lower role other than Member. It indexes clanMembers
    /// directly, so it throws if called before the clan is loaded or with a non-member ID;
    /// ChangeClanRoleOfClanMember checks both first.
    /// </summary>
    public bool CanChangeClanRoleOfClanMember(string userID, ClanRoleType newClanRole, bool logs = false)
    {
        ClanMemberData localUserClanData = LocalUserClan.clanMembers[User.LocalUser.UserId];
        ClanMemberData promavableUserClanData = LocalUserClan.clanMembers[userID];

        bool isChangeCorrect = false;

        switch (newClanRole)
        {
            // For a demotion to Member, the right needed depends on the target's current role. An
            // Elder target needs DemoteElderToMember (CoLeader or Leader), and a CoLeader target
            // needs DemoteCoLeaderToMember (Leader only). A Member or Leader target is refused.
            case ClanRoleType.Member:
                ClanActionType requiredCatToProceed = ClanActionType.None;

                bool returnFalse = false;
                switch (promavableUserClanData.role)
                {
                    case ClanRoleType.Elder:
                        requiredCatToProceed = ClanActionType.DemoteElderToMember;
                    break;

                    case ClanRoleType.CoLeader:
                        requiredCatToProceed = ClanActionType.DemoteCoLeaderToMember;
                    break;

                    default:
                        returnFalse = true;
                        isChangeCorrect = false;
                        Debug.LogError("Unknown ClanRoleType: " + newClanRole);
                    break;
                }

                if (returnFalse)
                {
                    // Leaves the outer switch with isChangeCorrect still false.
                    break;
                }

                if (CanRolePerformClanAction(localUserClanData.role, requiredCatToProceed))
                {
                    isChangeCorrect = true;
                }
                else
                {
                    isChangeCorrect = false;
                }
            break;

            // Setting anyone to Elder needs PromoteToElder, which CoLeader and Leader hold.
            case ClanRoleType.Elder:
                if (CanRolePerformClanAction(localUserClanData.role, ClanActionType.PromoteToElder))
                {
                    isChangeCorrect = true;
                }
                else
                {
                    isChangeCorrect = false;
                }
            break;

            case ClanRoleType.CoLeader:
                if (CanRolePerformClanAction(localUserClanData.role, ClanActionType.PromoteToCoLeader))
                {
                    isChangeCorrect = true;
                }
                else
                {
                    isChangeCorrect = false;
                }
            break;

            // Only Leader holds PromoteToLeader.
            case ClanRoleType.Leader:
                if (CanRolePerformClanAction(localUserClanData.role, ClanActionType.PromoteToLeader))
                {
                    isChangeCorrect = true;
                }
                else
                {
                    isChangeCorrect = false;
                }
            break;

            default:
                isChangeCorrect = false;
                Debug.LogError("Unknown ClanRoleType: " + newClanRole);
            break;
        }

        if (!isChangeCorrect)
        {
            if (logs)
            {
                Debug.LogError(string.Format("Localuser with clan role: {0} can't change role of other clan member with role: {1}, to role: {2}.",
                    localUserClanData.role,
                    promavableUserClanData.role,
                    newClanRole));
            }
            return false;
        }

        // Refused even when the right is held, for example when an Elder would be set to Elder.
        if (newClanRole == promavableUserClanData.role)
        {
            if (logs)
            {
                Debug.LogError(string.Format("You can't change role to same as previous one. New clan role: {0}, specified user role: {1}", newClanRole, promavableUserClanData.role));
            }
            return false;
        }

        // Relies on the numeric order of ClanRoleType: a new role that compares below the target's
        // current one is allowed only when it is Member. Example: if Elder sorts below CoLeader, a
        // Leader changing a CoLeader to Elder passes the PromoteToElder check above but is stopped
        // here.
        if (newClanRole < promavableUserClanData.role && newClanRole != ClanRoleType.Member)
        {
            if (logs)
            {
                Debug.LogError(string.Format("You can only demote to Member. New clan role: {0}, specified user role: {1}", newClanRole, promavableUserClanData.role));
            }
            return false;
        }

        return true;
    }

    /// <summary>
    /// amountToDonate is a boxed int, so it always passes the parameter check. The computed donate
    /// info is consulted only for CanDonate, and amountToDonate is sent to the backend as given.
    /// successCallback receives the count the backend reports.
    /// </summary>
    public void DonateCardsToClanMember(string userID, int amountToDonate, Action<int> successCallback, Action failCallback = null)
    {
        if (!CheckRequestParameters(new object[]
        {
            userID, amountToDonate
        }))
        {
            Debug.LogError("DonateCardToClanMember have incorrect parameters.");
            failCallback?.Invoke();
            return;
        }

        if (!IsLocalUserInClanAndCanPerformClanAction(ClanActionType.DonateCards, logs: true))
        {
            failCallback?.Invoke();
            return;
        }

        CardsDonateInfo cardToDonateInfo = GetAmountOfCardsToDonateToUser(userID);

        if (!cardToDonateInfo.CanDonate)
        {
            Debug.LogError("Cards can't be donated, reason: " + cardToDonateInfo.DonateCardException);
            failCallback?.Invoke();
            return;
        }

        bool doRemoveThrobber = false;
        LoadingThrobber.instance.WaitFor(() => doRemoveThrobber, shaddow: true);

        BackendServices.instance.DonateCardsClan(userID, amountToDonate,
            (donatedCards) =>
            {
                doRemoveThrobber = true;

                successCallback?.Invoke(donatedCards);
            },
            () =>
            {
                doRemoveThrobber = true;

                failCallback?.Invoke();
            }
        );
    }

    /// <summary>
    /// Works out how many cards the local user may give toward a member's card request. It returns
    /// zero with the first rule that fails, checked in this order: clan, right, target membership,
    /// open request, card owned, spare experience, daily limit, remaining need, this donor's
    /// per-request limit. The first four results carry an empty card name because the card is not
    /// known yet. IsLocalUserInInitializedClan can throw before any result when the clan data is
    /// not loaded.
    /// </summary>
    public CardsDonateInfo GetAmountOfCardsToDonateToUser(string userID)
    {
        if (!IsLocalUserInInitializedClan())
        {
            return new CardsDonateInfo(string.Empty, 0, DonateCardException.NotInClan);
        }

        if (!IsLocalUserInClanAndCanPerformClanAction(ClanActionType.DonateCards))
        {
            return new CardsDonateInfo(string.Empty, 0, DonateCardException.DoNotHavePrivilages);
        }

        if (LocalUserClan.clanMembers.ContainsKey(userID) == false)
        {
            return new CardsDonateInfo(string.Empty, 0, DonateCardException.TargetUserIsNotInYourClan);
        }

        if (LocalUserClan.cardRequests.ContainsKey(userID) == false)
        {
            return new CardsDonateInfo(string.Empty, 0, DonateCardException.TargetUserDidNoRequest);
        }
        
        ClanCardRequestData clanCardRequestData = LocalUserClan.cardRequests[userID];
        // The request's code name is reduced to its base form to find the shared LinkedCard. The
        // failure results below use the simple code name of its game card.
        LinkedCard card = BackendServices.instance.LinkedCards[Card.CardToBaseCodeName(clanCardRequestData.cardCodeName)];
        string cardCN = Card.SimpleToCardCodeName(card.GetGameCard().codeName);

        // A null UserCard means the local user does not own this card.
        if (card.UserCard == null)
        {
            return new CardsDonateInfo(cardCN, 0, DonateCardException.DoNotHaveCard);
        }

        // Experience beyond the rarity's xpForBurn is what can be given away. Example: Experience
        // 30 with xpForBurn 10 leaves 20; Experience of 10 or less returns DoNotHaveEnoughExp.
        int xpForBurn = PersistentSingleton<Core.InitData.InitDataManager>.instance.XpCardCosts[(int)card.Card.rarity].xpForBurn;
        long localUserRequestedCollectableCount = (long)(card.UserCard.Experience - xpForBurn);

        if (localUserRequestedCollectableCount <= 0)
        {
            return new CardsDonateInfo(cardCN, 0, DonateCardException.DoNotHaveEnoughExp);
        }


        // Donation clanArena restrictions check
        int clanArenaDonationCardsMaxAmountPerSingleDonation = User.LocalUser.GetCurrentArena().clanDonateCardDonationAmountPerRequest;
        // Both limits come from the local user's current arena, not the requester's.
        int clanArenaDonationCardsMaxAmountPerDay = User.LocalUser.GetCurrentArena().clanDonateCardDonationAmountPerDay;

        // How many cards local user can still donate today.
        int localUserAlreadyDonatedCardsToday = clanArenaDonationCardsMaxAmountPerDay - LocalUserClan.clanMembers[User.LocalUser.UserId].givenCardsDaily;

        // Example: a daily limit of 100 with givenCardsDaily at 90 leaves 10. At 100 or more,
        // donating stops for the day.
        if (localUserAlreadyDonatedCardsToday <= 0)
        {
            return new CardsDonateInfo(cardCN, 0, DonateCardException.DailyLimitExceed);
        }


        // Requested cards check
        int userRequestedCardsRemaining = clanCardRequestData.requiredCards - clanCardRequestData.receivedCards;
        // Cards the request still needs. For example, 40 required and 35 received leaves 5.
        if (userRequestedCardsRemaining <= 0)
        {
            return new CardsDonateInfo(cardCN, 0, DonateCardException.NoNeedToDonate);
        }

        // How many cards localUser can still donate to target user.
        int localUserAlreadyDonatedCardsToTargetUser = clanCardRequestData.donations.ContainsKey(User.LocalUser.UserId) ?
            clanArenaDonationCardsMaxAmountPerSingleDonation - clanCardRequestData.donations[User.LocalUser.UserId] :
            clanArenaDonationCardsMaxAmountPerSingleDonation;

        if (localUserAlreadyDonatedCardsToTargetUser <= 0)
        {
            return new CardsDonateInfo(cardCN, 0, DonateCardException.CanNotDonateMore);
        }


        // The minimal variable sets the cards to donate local user can do.
        long cardsToDonateAmount =
        Mathf.Min(
            Mathf.Min(
                Mathf.Min(
                    Mathf.Min(
                        (int)localUserRequestedCollectableCount,
                        clanArenaDonationCardsMaxAmountPerSingleDonation
                    ),
                    localUserAlreadyDonatedCardsToday
                ),
                userRequestedCardsRemaining
            ),
            localUserAlreadyDonatedCardsToTargetUser
        );

        // The success result uses the game card's code name as it is, whereas the failure results
        // use its simple code name.
        return new CardsDonateInfo(card.GetGameCard().codeName, (int)cardsToDonateAmount, DonateCardException.None);
    }

    /// <summary>
    /// Asks the clan for cards of one kind. Every role holds RequestForCardsDonation, so this needs
    /// only membership of a loaded clan.
    /// </summary>
    public void RequestForCardsDonation(string cardCodeName, Action successCallback, Action failCallback = null)
    {
        if (!CheckRequestParameters(new object[]
        {
            cardCodeName
        }))
        {
            Debug.LogError("RequestForCardsDonation have incorrect parameters.");
            failCallback?.Invoke();
            return;
        }

        if (!IsLocalUserInClanAndCanPerformClanAction(ClanActionType.RequestForCardsDonation, logs: true))
        {
            failCallback?.Invoke();
            return;
        }

        bool doRemoveThrobber = false;
        LoadingThrobber.instance.WaitFor(() => doRemoveThrobber, shaddow: true);

        BackendServices.instance.DonateRequestCardsClan(cardCodeName,
            () =>
            {
                doRemoveThrobber = true;

                successCallback?.Invoke();
            },
            () =>
            {
                doRemoveThrobber = true;

                failCallback?.Invoke();
            }
        );
    }

    #endregion




    #region Clan Search System

    /// <summary>
    /// Entry point for a search from the UI. It rejects a null parameter object or negative minimum
    /// trophies with LocalFail, converts the rest to backend parameters and hands over to the
    /// private overload, which sets the result the page methods then work on.
    /// </summary>
    public void SearchForClan(ClanSearchParametersGUI clanSearchParametersGUI, Action<ClanSearchResultPage> successCallback, Action<ClanManagerClanSearchFailCallbackType> failCallback = null)
    {
        if (!CheckRequestParameters(new object[]
        {
            clanSearchParametersGUI
        }))
        {
            Debug.LogError("SearchForClans have incorrect parameters.");
            failCallback?.Invoke(ClanManagerClanSearchFailCallbackType.LocalFail);
            return;
        }

        if (clanSearchParametersGUI.minimumTrophies < 0)
        {
            Debug.LogError("searchParametersGUI minimumTrophies have to be greater than or equal to 0.");
            failCallback?.Invoke(ClanManagerClanSearchFailCallbackType.LocalFail);
            return;
        }

        ClanSearchParameters searchParameters = ConvertClanSearchParametersGUIToDB(clanSearchParametersGUI);
        SearchForClan(searchParameters, successCallback, failCallback);
    }

    /// <summary>
    /// Moves to the next page. The index is raised first and then compared with the cached page
    /// count. Below the count, a cached page is shown; equal to it, the page after the last cached
    /// one is needed; above it, the call is an error. Every failure or refusal steps the index
    /// back.
    /// </summary>
    public void GetNextPageOfCurrentClanSearchResult(Action<ClanSearchResultPage> successCallback, Action<ClanManagerClanSearchFailCallbackType> failCallback = null)
    {
        if (currentClanSearchResult == null)
        {
            Debug.LogError("CurrentClanSearchResult is null.");
            failCallback?.Invoke(ClanManagerClanSearchFailCallbackType.LocalFail);
            return;
        }

        ClanSearchResultPage clanSearchResultPage;
        float requestDelay = -1f;

        currentClanSearchResultPageIx++;

        // Asking for old result page. It shouldn't be updated this time.
        if (currentClanSearchResultPageIx < currentClanSearchResult.SearchResultsCount)
        {
            clanSearchResultPage = currentClanSearchResult.GetSearchResultsPage(currentClanSearchResultPageIx);

            // If that cached slot holds no page, control falls through to the request at the end
            // of the method, which then updates that slot.
            if (clanSearchResultPage != null)
            {
                ShowClanSearchThrobber(clanSearchMinWaitTime, 
                    () =>
                    {
                        HideClanSearchThrobber();

                        successCallback?.Invoke(clanSearchResultPage);
                    }
                );

                return;
            }
        }

        // Asking for next page. It should be requested from clan cards database first.
        else if (currentClanSearchResultPageIx == currentClanSearchResult.SearchResultsCount)
        {
            // Checking if previous page is server last page.
            clanSearchResultPage = currentClanSearchResult.GetSearchResultsPage(currentClanSearchResultPageIx - 1);
            // There are three outcomes. If the previous page exists and is the server's last page,
            // the caller gets the special empty page. If it exists but is not last, control falls
            // through to the single-page request at the end of the method. If it is missing, the
            // double-size request below runs.
            if (clanSearchResultPage != null)
            {
                if (clanSearchResultPage.IsLastPage)
                {
                    // Returning special empty page.
                    currentClanSearchResult.SetSpecifiedPageAsTheLastOneAndRemoveRestAfter(clanSearchResultPage.Index);
                    clanSearchResultPage = ClanSearchResultPage.SpecialEmptyPage;
                    currentClanSearchResultPageIx--;

                    ShowClanSearchThrobber(clanSearchMinWaitTime,
                        () =>
                        {
                            HideClanSearchThrobber();

                            successCallback?.Invoke(clanSearchResultPage);
                        }
                    );

                    return;
                }
            }
            else
            {
                requestDelay = GetClanSearchNewDelay(ClanSearchType.NewPage);

                // Refused: both the index and the page-delay step taken by GetClanSearchNewDelay
                // are undone (not below 0), so the refused attempt does not count.
                if (requestDelay > clanSearchMaxWaitTime)
                {
                    currentClanSearchResultPageIx--;
                    clanSearchNewPageDelayIx--;
                    clanSearchNewPageDelayIx = clanSearchNewPageDelayIx < 0 ? 0 : clanSearchNewPageDelayIx;
                    failCallback?.Invoke(ClanManagerClanSearchFailCallbackType.LongRequestDelay);
                    return;
                }

                // This is the page after a non-final page that was never split: fetch 2*capacity
                // from the start of the previous page, so the first half refreshes that page and
                // the second half becomes the new one. Example: with capacity 50 and new page
                // index 3, skip is 2*50 = 100, which is page 2's offset, and the request limit is
                // 100 for this request only; it is set back to 50 when the reply arrives.
                currentClanSearchResult.Parameters.skip = (currentClanSearchResultPageIx - 1) * ClanSearchParametersLocalPageCapacity;
                currentClanSearchResult.Parameters.limit = ClanSearchParametersLocalPageCapacity * 2;

                ShowClanSearchThrobber(requestDelay,
                    () =>
                    {
                        // Holds the start time now; the reply handler turns it into the time the
                        // request took.
                        float realTimeSpentOnRequest = Time.realtimeSinceStartup;

                        BackendServices.instance.SearchClansRequest(currentClanSearchResult.Parameters,
                            (List<ClanData> clansList) =>
                            {
                                // The limit goes back to one page as soon as a reply arrives,
                                // before the result is used; the failure handler does the same.
                                currentClanSearchResult.Parameters.limit = ClanSearchParametersLocalPageCapacity;
                                realTimeSpentOnRequest = Time.realtimeSinceStartup - realTimeSpentOnRequest;

                                Action realCallback =
                                () =>
                                {
                                    lastClanSearchTimeStamp = TimeManager.CurrentTime;

                                    HideClanSearchThrobber();

                                    // Sorted before splitting, so both halves follow the trophy
                                    // order of the whole reply.
                                    SortClansList(clansList);

                                    // Example: 73 clans refresh the previous page with the first
                                    // 50 and add a new page of 23. 30 clans only refresh the
                                    // previous page, which becomes the last one, and the caller
                                    // gets SpecialEmptyPage with the index back on that page. 0
                                    // clans mark the previous page as last and leave it unchanged.
                                    if (clansList.Count <= 0)
                                    {
                                        currentClanSearchResult.SetSpecifiedPageAsTheLastOneAndRemoveRestAfter(currentClanSearchResultPageIx - 1);
                                        clanSearchResultPage = ClanSearchResultPage.SpecialEmptyPage;
                                        currentClanSearchResultPageIx -= 1;
                                    }
                                    else if (clansList.Count <= ClanSearchParametersLocalPageCapacity)
                                    {
                                        currentClanSearchResult.UpdateSearchResultsPage(currentClanSearchResultPageIx - 1, clansList);
                                        currentClanSearchResult.SetSpecifiedPageAsTheLastOneAndRemoveRestAfter(currentClanSearchResultPageIx - 1);
                                        clanSearchResultPage = ClanSearchResultPage.SpecialEmptyPage;
                                        currentClanSearchResultPageIx -= 1;
                                    }
                                    else
                                    {
                                        List<ClanData> oldClanSearchResults = clansList.Take(ClanSearchParametersLocalPageCapacity).ToList();
                                        List<ClanData> newClanSearchResults = clansList.Skip (ClanSearchParametersLocalPageCapacity).ToList();

                                        currentClanSearchResult.UpdateSearchResultsPage(currentClanSearchResultPageIx - 1, oldClanSearchResults);
                                        clanSearchResultPage = currentClanSearchResult.AddSearchResultsPage(newClanSearchResults);
                                    }

                                    successCallback?.Invoke(clanSearchResultPage);
                                };

                                // With no delay, the throbber has been up only for the request
                                // itself, so it is held for the rest of the minimum wait. A 0.3 s
                                // request waits 0.7 s more, and a request longer than 1 s runs the
                                // handler after a zero wait. With a delay, the handler runs at
                                // once.
                                if (Math.Abs(requestDelay) < 0.001f)
                                {
                                    float waitingDuration = Mathf.Max(clanSearchMinWaitTime - realTimeSpentOnRequest, 0f);
                                    ShowClanSearchThrobber(waitingDuration, realCallback);
                                }
                                else
                                {
                                    realCallback.Invoke();
                                }
                            },
                            () =>
                            {
                                // Restores the one-page limit, stamps the time so the delay steps
                                // count this attempt, and steps the index back.
                                currentClanSearchResult.Parameters.limit = ClanSearchParametersLocalPageCapacity;
                                lastClanSearchTimeStamp = TimeManager.CurrentTime;

                                HideClanSearchThrobber();

                                currentClanSearchResultPageIx--;
                                failCallback?.Invoke(ClanManagerClanSearchFailCallbackType.DBFail);
                            }
                        );
                    }
                );

                return;
            }
        }

        else
        {
            // Reached only when the index is more than one past the cached pages; nothing is
            // requested.
            Debug.LogError(string.Format(
                "Manager was asked for a new page which is NOT next one. It is NOT allowed. Current pages count: {0}, asked for page with zero-based index: {1}",
                currentClanSearchResult.SearchResultsCount, currentClanSearchResultPageIx));
            currentClanSearchResultPageIx--;
            failCallback?.Invoke(ClanManagerClanSearchFailCallbackType.LocalFail);
            return;
        }

        
        // Single-page request, reached when the cached slot at the index held no page, or when the
        // previous page exists but is not the last. Example: index 2 gives skip 100 with the
        // one-page limit.
        requestDelay = GetClanSearchNewDelay(ClanSearchType.NewPage);

        if (requestDelay > clanSearchMaxWaitTime)
        {
            currentClanSearchResultPageIx--;
            clanSearchNewPageDelayIx--;
            clanSearchNewPageDelayIx = clanSearchNewPageDelayIx < 0 ? 0 : clanSearchNewPageDelayIx;
            failCallback?.Invoke(ClanManagerClanSearchFailCallbackType.LongRequestDelay);
            return;
        }

        currentClanSearchResult.Parameters.skip = currentClanSearchResultPageIx * ClanSearchParametersLocalPageCapacity;

        ShowClanSearchThrobber(requestDelay, 
            () =>
            {
                float realTimeSpentOnRequest = Time.realtimeSinceStartup;

                BackendServices.instance.SearchClansRequest(currentClanSearchResult.Parameters,
                    (List<ClanData> clansList) =>
                    {
                        realTimeSpentOnRequest = Time.realtimeSinceStartup - realTimeSpentOnRequest;

                        Action realCallback =
                        () =>
                        {
                            lastClanSearchTimeStamp = TimeManager.CurrentTime;

                            HideClanSearchThrobber();

                            // No clans at this offset: the previous page becomes the last one and
                            // the index steps back, as in the double-size case.
                            if (clansList.Count == 0)
                            {
                                currentClanSearchResult.SetSpecifiedPageAsTheLastOneAndRemoveRestAfter(currentClanSearchResultPageIx - 1);
                                clanSearchResultPage = ClanSearchResultPage.SpecialEmptyPage;
                                currentClanSearchResultPageIx -= 1;
                            }
                            else
                            {
                                SortClansList(clansList);

                                // An existing slot, one that returned no page from the cache, is
                                // updated in place; otherwise the page is appended.
                                if (currentClanSearchResultPageIx < currentClanSearchResult.SearchResultsCount)
                                {
                                    clanSearchResultPage = currentClanSearchResult.UpdateSearchResultsPage(currentClanSearchResultPageIx, clansList);
                                }
                                else
                                {
                                    clanSearchResultPage = currentClanSearchResult.AddSearchResultsPage(clansList);
                                }
                            }

                            successCallback?.Invoke(clanSearchResultPage);
                        };

                        if (Math.Abs(requestDelay) < 0.001f)
                        {
                            float waitingDuration = Mathf.Max(clanSearchMinWaitTime - realTimeSpentOnRequest, 0f);
                            ShowClanSearchThrobber(waitingDuration, realCallback);
                        }
                        else
                        {
                            realCallback.Invoke();
                        }
                    },
                    () =>
                    {
                        lastClanSearchTimeStamp = TimeManager.CurrentTime;

                        HideClanSearchThrobber();

                        currentClanSearchResultPageIx--;
                        failCallback?.Invoke(ClanManagerClanSearchFailCallbackType.DBFail);
                    }
                );
            }
        );
    }

    /// <summary>
    /// Moves to the previous page, refusing with LocalFail at index 0. A cached page is shown after
    /// the minimum wait. Otherwise the page at the new index is requested again and written into
    /// its slot. Failures step the index forward again.
    /// </summary>
    public void GetPreviousPageOfCurrentClanSearchResult(Action<ClanSearchResultPage> successCallback, Action<ClanManagerClanSearchFailCallbackType> failCallback = null)
    {
        if (currentClanSearchResult == null)
        {
            Debug.LogError("CurrentClanSearchResult is null.");
            failCallback?.Invoke(ClanManagerClanSearchFailCallbackType.LocalFail);
            return;
        }

        if (currentClanSearchResultPageIx - 1 < 0)
        {
            Debug.LogError("You can't ask for page with ix: " + currentClanSearchResultPageIx);
            failCallback?.Invoke(ClanManagerClanSearchFailCallbackType.LocalFail);
            return;
        }

        currentClanSearchResultPageIx--;

        ClanSearchResultPage clanSearchResultPage = currentClanSearchResult.GetSearchResultsPage(currentClanSearchResultPageIx);
        if (clanSearchResultPage != null)
        {
            ShowClanSearchThrobber(clanSearchMinWaitTime, 
                () =>
                {
                    HideClanSearchThrobber();

                    successCallback?.Invoke(clanSearchResultPage);
                }
            );
            return;
        }

        float requestDelay = GetClanSearchNewDelay(ClanSearchType.NewPage);

        // Refused: the index goes back up and the page-delay step is undone.
        if (requestDelay > clanSearchMaxWaitTime)
        {
            currentClanSearchResultPageIx++;
            clanSearchNewPageDelayIx--;
            clanSearchNewPageDelayIx = clanSearchNewPageDelayIx < 0 ? 0 : clanSearchNewPageDelayIx;
            failCallback?.Invoke(ClanManagerClanSearchFailCallbackType.LongRequestDelay);
            return;
        }

        // Example: stepping back to index 1 requests skip 50.
        currentClanSearchResult.Parameters.skip = currentClanSearchResultPageIx * ClanSearchParametersLocalPageCapacity;

        ShowClanSearchThrobber(requestDelay,
            () =>
            {
                float realTimeSpentOnRequest = Time.realtimeSinceStartup;

                BackendServices.instance.SearchClansRequest(currentClanSearchResult.Parameters,
                    (List<ClanData> clansList) =>
                    {
                        realTimeSpentOnRequest = Time.realtimeSinceStartup - realTimeSpentOnRequest;

                        Action realCallback =
                        () =>
                        {
                            lastClanSearchTimeStamp = TimeManager.CurrentTime;

                            HideClanSearchThrobber();

                            SortClansList(clansList);

                            clanSearchResultPage = currentClanSearchResult.UpdateSearchResultsPage(currentClanSearchResultPageIx, clansList);
                            successCallback?.Invoke(clanSearchResultPage);
                        };

                        if (Math.Abs(requestDelay) < 0.001f)
                        {
                            float waitingDuration = Mathf.Max(clanSearchMinWaitTime - realTimeSpentOnRequest, 0f);
                            ShowClanSearchThrobber(waitingDuration, realCallback);
                        }
                        else
                        {
                            realCallback.Invoke();
                        }
                    },
                    () =>
                    {
                        lastClanSearchTimeStamp = TimeManager.CurrentTime;

                        HideClanSearchThrobber();

                        currentClanSearchResultPageIx++;
                        failCallback?.Invoke(ClanManagerClanSearchFailCallbackType.DBFail);
                    }
                );
            }
        );
    }

    /// <summary>
    /// Starts a search by first looking for an earlier result with deep-equal parameters. If that
    /// result's first page is cached, it is returned after the minimum wait with no request.
    /// Otherwise the first page is requested after the new-parameters delay, and the reply either
    /// creates and stores a new result or refreshes page 0 of the matched one. The current result
    /// is restored only when the delay is refused.
    /// </summary>
    private void SearchForClan(ClanSearchParameters searchParams, Action<ClanSearchResultPage> successCallback, Action<ClanManagerClanSearchFailCallbackType> failCallback = null)
    {
        ClanSearchResultPage clanSearchResultPage;

        // Saving current search result.
        ClanSearchResult oldClanSearchResult = currentClanSearchResult;

        currentClanSearchResult = null;

        for (int i = 0; i < clanSearchResults.Count; ++i)
        {
            if (clanSearchResults[i].Parameters.DeepEquals(searchParams))
            {
                currentClanSearchResult = clanSearchResults[i];
                break;
            }
        }

        // If it is found locally.
        if (currentClanSearchResult != null)
        {
            // A matched result whose first page is missing falls through to the request below,
            // which updates its page 0.
            clanSearchResultPage = currentClanSearchResult.GetSearchResultsPage(0);

            if (clanSearchResultPage != null)
            {
                ShowClanSearchThrobber(clanSearchMinWaitTime,
                    () =>
                    {
                        HideClanSearchThrobber();

                        // The index is reset only when the cached page is actually delivered.
                        currentClanSearchResultPageIx = 0;
                        successCallback?.Invoke(clanSearchResultPage);
                    }
                );
                return;
            }
        }

        float requestDelay = GetClanSearchNewDelay(ClanSearchType.NewParams);

        if (requestDelay > clanSearchMaxWaitTime)
        {
            // Refused: the earlier current result and the new-parameters delay step are both
            // restored.
            currentClanSearchResult = oldClanSearchResult;
            clanSearchNewParamsDelayIx--;
            clanSearchNewParamsDelayIx = clanSearchNewParamsDelayIx < 0 ? 0 : clanSearchNewParamsDelayIx;
            failCallback?.Invoke(ClanManagerClanSearchFailCallbackType.LongRequestDelay);
            return;
        }

        // The first page starts at offset 0.
        searchParams.skip = 0;

        ShowClanSearchThrobber(requestDelay,
            () =>
            {
                float realTimeSpentOnRequest = Time.realtimeSinceStartup;

                BackendServices.instance.SearchClansRequest(searchParams, 
                    (List<ClanData> clansList) =>
                    {
                        realTimeSpentOnRequest = Time.realtimeSinceStartup - realTimeSpentOnRequest;

                        Action realCallback =
                        () =>
                        {
                            lastClanSearchTimeStamp = TimeManager.CurrentTime;

                            HideClanSearchThrobber();

                            currentClanSearchResultPageIx = 0;

                            SortClansList(clansList);

                            // Null here means no earlier result matched these parameters.
                            if (currentClanSearchResult == null)
                            {
                                currentClanSearchResult = new ClanSearchResult(searchParams);
                                clanSearchResultPage = currentClanSearchResult.AddSearchResultsPage(clansList);
                                clanSearchResults.Add(currentClanSearchResult);
                            }
                            else
                            {
                                clanSearchResultPage = currentClanSearchResult.UpdateSearchResultsPage(0, clansList);
                            }

                            successCallback?.Invoke(clanSearchResultPage);
                        };

                        if (Math.Abs(requestDelay) < 0.001f)
                        {
                            float waitingDuration = Mathf.Max(clanSearchMinWaitTime - realTimeSpentOnRequest, 0f);
                            ShowClanSearchThrobber(waitingDuration, realCallback);
                        }
                        else
                        {
                            realCallback.Invoke();
                        }
                    },
                    () =>
                    {
                        lastClanSearchTimeStamp = TimeManager.CurrentTime;

                        HideClanSearchThrobber();

                        failCallback?.Invoke(ClanManagerClanSearchFailCallbackType.DBFail);
                    }
                );
            }
        );
    }

    /// <summary>
    /// Orders the clans in place by clanTrophies, highest first. List.Sort is not stable, so clans
    /// with equal trophies may come out in any order.
    /// </summary>
    private void SortClansList(List<ClanData> clansList)
    {
        clansList.Sort
        (
            delegate (ClanData e1, ClanData e2)
            {
                if (e1.clanTrophies < e2.clanTrophies)
                {
                    return 1;
                }
                else if (e1.clanTrophies == e2.clanTrophies)
                {
                    return 0;
                }

                return -1;
            }
        );
    }

    /// <summary>
    /// Both branches set the same name, location, minimum trophies as a greater-or-equal bound with
    /// no upper bound, and a one-page limit. onlyICanJoin adds a WithEmptySpaces size filter and
    /// excludes the user's own clan; otherwise size is unrestricted and the own clan may appear.
    /// skip is set later by the search methods.
    /// </summary>
    private ClanSearchParameters ConvertClanSearchParametersGUIToDB(ClanSearchParametersGUI clanSearchParametersGUI)
    {
        ClanSearchParameters newClanSearchParameters = new ClanSearchParameters();

        if (clanSearchParametersGUI.onlyICanJoin)
        {
            newClanSearchParameters.name = clanSearchParametersGUI.clanName;
            newClanSearchParameters.location = clanSearchParametersGUI.location;
            newClanSearchParameters.clanSize = ClanSize.WithEmptySpaces;
            newClanSearchParameters.clanTrophies = clanSearchParametersGUI.minimumTrophies;
            newClanSearchParameters.clanTrophiesSearch = SearchAlgorithm.GreaterThenEqual;
            newClanSearchParameters.clanTrophiesMax = null;                                        // Optional.
            newClanSearchParameters.clanTrophiesMaxSearch = null;                                  // Optional.
            newClanSearchParameters.limit = ClanSearchParametersLocalPageCapacity;
            newClanSearchParameters.excludeMyClan = true;
        }
        else
        {
            newClanSearchParameters.name = clanSearchParametersGUI.clanName;
            newClanSearchParameters.location = clanSearchParametersGUI.location;
            newClanSearchParameters.clanSize = null;                                               // Optional.
            newClanSearchParameters.clanTrophies = clanSearchParametersGUI.minimumTrophies;
            newClanSearchParameters.clanTrophiesSearch = SearchAlgorithm.GreaterThenEqual;
            newClanSearchParameters.clanTrophiesMax = null;                                        // Optional.
            newClanSearchParameters.clanTrophiesMaxSearch = null;                                  // Optional.
            newClanSearchParameters.limit = ClanSearchParametersLocalPageCapacity;
            newClanSearchParameters.excludeMyClan = false;
        }

        return newClanSearchParameters;
    }

    /// <summary>
    /// Works out how long to wait before the next request and advances the delay step. Within 60 s
    /// of the last handled search, the step for this search type rises by one, stopping at the
    /// table's last entry; after 60 s both types reset to step 0. The delay is that step's value
    /// minus the elapsed time, never below 0. Example: NewPage at step 1 with 0.5 s elapsed moves
    /// to step 2 and returns 3 - 0.5 = 2.5 s.
    /// </summary>
    private float GetClanSearchNewDelay(ClanSearchType clanSearchType)
    {
        double timeFromLastSearch = (TimeManager.CurrentTime - lastClanSearchTimeStamp).TotalSeconds;

        if (timeFromLastSearch <= clanSearchResetDelaysTime)
        {
            switch (clanSearchType)
            {
                case ClanSearchType.NewParams:
                    clanSearchNewParamsDelayIx += 1;
                    clanSearchNewParamsDelayIx = clanSearchNewParamsDelayIx > clanSearchNewParamsDelays.Length - 1 ? clanSearchNewParamsDelays.Length - 1 : clanSearchNewParamsDelayIx;
                break;

                case ClanSearchType.NewPage:
                    clanSearchNewPageDelayIx += 1;
                    clanSearchNewPageDelayIx = clanSearchNewPageDelayIx > clanSearchNewPageDelays.Length - 1 ? clanSearchNewPageDelays.Length - 1 : clanSearchNewPageDelayIx;
                break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(clanSearchType));
            }
        }
        else
        {
            // Both tables reset here, not only the one for this search type.
            clanSearchNewParamsDelayIx = 0;
            clanSearchNewPageDelayIx = 0;
        }

        double newDelay = 0;

        switch (clanSearchType)
        {
            case ClanSearchType.NewParams:
                newDelay = clanSearchNewParamsDelays[clanSearchNewParamsDelayIx] - timeFromLastSearch;
            break;

            case ClanSearchType.NewPage:
                newDelay = clanSearchNewPageDelays[clanSearchNewPageDelayIx] - timeFromLastSearch;
            break;

            default:
                throw new ArgumentOutOfRangeException(nameof(clanSearchType));
        }

        newDelay = newDelay < 0 ? 0 : newDelay;
        
        return (float)newDelay;
    }

    /// <summary>
    /// Shows the loading throbber for duration seconds, then runs callback. Only one search wait is
    /// tracked: if one is on, it is stopped, its pending callback is dropped, and
    /// LoadingThrobber.HideThrobber is called before the new wait starts.
    /// </summary>
    private void ShowClanSearchThrobber(float duration, Action callback)
    {
        if (isClanSearchThrobberOn)
        {
            HideClanSearchThrobber();
            LoadingThrobber.instance.HideThrobber();
        }

        // Unity runs the coroutine up to its first yield inside StartCoroutine, so the flags are
        // set before this returns. With a zero duration, the callback itself also runs before this
        // returns.
        clanSearchThrobberCoroutine = StartCoroutine(ShowClanSearchThrobberCoroutine(duration, callback));
    }

    private IEnumerator ShowClanSearchThrobberCoroutine(float duration, Action callback)
    {
        // Uses real time, so the wait ignores Time.timeScale.
        float startRealTime = Time.realtimeSinceStartup;
        doRemoveClanSearchThrobber = false;
        // The condition reads the shared field, so resetting it to false above also turns any
        // earlier WaitFor condition on this field false again.
        LoadingThrobber.instance.WaitFor(() => doRemoveClanSearchThrobber, shaddow: true);
        isClanSearchThrobberOn = true;

        while (Time.realtimeSinceStartup < startRealTime + duration)
        {
            yield return null;
        }

        callback?.Invoke();
    }

    /// <summary>
    /// Does nothing unless a wait is on. Stopping the coroutine drops a callback that has not run
    /// yet, and setting the flag lets the throbber's WaitFor condition come true.
    /// </summary>
    private void HideClanSearchThrobber()
    {
        if (isClanSearchThrobberOn)
        {
            if (clanSearchThrobberCoroutine != null)
            {
                StopCoroutine(clanSearchThrobberCoroutine);
            }
            doRemoveClanSearchThrobber = true;
            isClanSearchThrobberOn = false;
        }
    }

    #endregion




    #region Common

    /// <summary>
    /// Returns null when the ID is not cached; checking freshness is left to the caller.
    /// </summary>
    private ClanDataManaged GetClanFromClansData(string clanID)
    {
        ClanDataManaged clanDataManaged = null;
        clansData.TryGetValue(clanID, out clanDataManaged);

        return clanDataManaged;
    }

    /// <summary>
    /// Adding new clan data to clans data, unless a fresh one is already there.
    /// </summary>
    private void AddClanToClansData(string clanID, ClanData clanData)
    {
        // A fresh entry is kept even when newer data arrives. GetClan reaches this only after
        // finding the entry missing or stale, unless another request for the same ID refreshed it
        // in between.
        if (clansData.ContainsKey(clanID))
        {
            if (!clansData[clanID].IsFresh)
            {
                clansData[clanID] = new ClanDataManaged(clanData);
            }
        }
        else
        {
            clansData.Add(clanID, new ClanDataManaged(clanData));
        }
    }

    /// <summary>
    /// Rejects the first argument that is null or an empty string and logs its position in the
    /// array. Value-type arguments such as enums and ints arrive boxed and never fail. Example: in
    /// CreateLocalUserClan an empty description logs index 3.
    /// </summary>
    private bool CheckRequestParameters(object[] parameters)
    {
        for (int i = 0; i < parameters.Length; ++i)
        {
            if (parameters[i] == null)
            {
                Debug.LogError(string.Format("Parameter with ix: {0} is null!", i));
                return false;
            }

            if (parameters[i] is string && ((string)parameters[i]).IsEmptyOrNull())
            {
                Debug.LogError(string.Format("Parameter with ix: {0} is a string value but is empty!", i));
                return false;
            }
        }

        return true;
    }

    #endregion
}
