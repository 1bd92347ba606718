/*
 * Abstract MonoBehaviour base for the Google Play and Game Center sign-in components; the virtual
 * properties default to null and SocialPlatformType.None.
 */
using UnityEngine;
using System;

public abstract class SocialPlatform : MonoBehaviour
{
    public virtual SocialPlatformType CurrentPlatformType { get { return SocialPlatformType.None; } }
    public virtual string UserID { get { return null; } }
    public virtual string SocialId { get { return null; } }
    public virtual string LoginFailedStringID { get { return null; } }

    /// <summary>
    /// Resolved through PersistentSingleton on every access, not cached.
    /// </summary>
    protected SocialManager socialManager { get { return PersistentSingleton<SocialManager>.instance; } }

    /// <summary>
    /// Calls made through a SocialPlatform reference get this default of true, even though the Game
    /// Center override declares false.
    /// </summary>
    public abstract void Login(bool loginFormMenu = true);

    public abstract void ProcessAuthenticationSuccess();

    public abstract void LoginToGamesparks(Action successCallback, Action<bool> failCallback);

    public abstract void CheckIfUserExistInGS();

    public abstract void OnSocialWarningYes();

    public abstract void ResetPlayerPrefs();

    public abstract void IncreaseAchievementScore(AchievementInitData achievementType, int currentTier);
}
