/*
 * Caches other users' profiles by user ID and fetches missing or stale ones from the backend,
 * optionally behind a loading throbber. GetUserProfile answers from the cache while an entry is
 * fresh; otherwise it requests preview data and stores it through AddUserProfile before calling
 * back.
 */
using System;
using System.Collections.Generic;


public class UserProfileManager : PersistentSingleton<UserProfileManager>
{
    Dictionary<string, UserProfile> userProfiles = new Dictionary<string, UserProfile>();

    public void GetUserProfile(string userID, Action<UserProfile> successCallback, Action failCallback = null, bool showThrobber = true)
    {
        // Asking for the local user logs an error and returns without calling either callback;
        // User.LocalUser must be set here.
        if( userID == User.LocalUser.UserId)
        {
            UnityEngine.Debug.LogError("To acces local user use \"User.LocalUser\"");
            return;
        }

        if(userProfiles.ContainsKey(userID) && userProfiles[userID].IsFresh)
        {
            if (successCallback != null)
            {
                successCallback(userProfiles[userID]);
            }
            return;
        }

        //we are waiting for our response so showing the loading throbber
        bool doRemoveThrobber = false;

        if (showThrobber)
        {
            // The throbber polls the captured doRemoveThrobber, which either backend callback sets
            // to end the wait.
            LoadingThrobber.instance.WaitFor(() => doRemoveThrobber, null, true);
        }

        BackendServices.instance.GetUserPreviewData(userID, (User newUser, ClanMemberData newClanMemberData) => 
        {
            doRemoveThrobber = true;
            newUser.UserId = userID;
            // If a fresh entry already exists, AddUserProfile keeps it, so the callback gets that
            // cached profile rather than newUser.
            AddUserProfile(newUser, newClanMemberData);

            if (successCallback != null)
            {
                successCallback(userProfiles[userID]);
            }
        }, () =>
        {
            doRemoveThrobber = true;
            if (failCallback != null)
            {
                failCallback();
            }
        });
    }

    void AddUserProfile(User user, ClanMemberData clanMemberData)
    {
        if (userProfiles.ContainsKey(user.UserId))
        {
            if(!userProfiles[user.UserId].IsFresh)
            {
                userProfiles[user.UserId] = new UserProfile(user, clanMemberData);
            }       
        }
        else
        {
            userProfiles.Add(user.UserId, new UserProfile(user, clanMemberData));
        }
    }
}
