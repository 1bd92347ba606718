/*
 * Holds one player's profile, filled either from account data (id, nickname, level, rank) or from
 * Facebook data (names, gender), depending on which constructor runs. Both constructors first set
 * every string to empty, so fields not supplied read as empty rather than null, and later setters
 * overwrite single fields. Name and location properties are derived on read. Setting Photo builds
 * a sprite and raises onRefreshData, while the other setters raise nothing, so callers use
 * TriggerDataRefresh. HasFacebookConnected changes only when ValidateFacebook runs.
 */
using Core.Enums;
using System;
using UnityEngine;

public class UserProfileData
{
    #region Properties

    string _id;
    string _nickName;

    string _level;
    string _rank;

    /// <summary>
    /// Set only by ValidateFacebook, so it stays false after SetFacebookId until that method is
    /// called.
    /// </summary>
    bool _facebookConnected;

    string _facebookId;
    string _firstName;
    string _middleName;
    string _lastName;
    string _gender;
    string _location;

    Texture2D _photo;
    /// <summary>
    /// Cached sprite made from the last non-null photo.
    /// </summary>
    Sprite _photoSprite;

    SocialMediaPlatoform _socialPlatform;

    #region Interface

    public string ID
    {
        get
        {
            return _id;
        }
    }

    public string NickName
    {
        get
        {
            return _nickName;
        }
    }

    public string Level
    {
        get
        {
            return this._level;
        }
    }

    public string Rank
    {
        get
        {
            return this._rank;
        }
    }

    public bool HasFacebookConnected
    {
        get
        {
            return _facebookConnected;
        }
    }

    public string FacebookId
    {
        get
        {
            return _facebookId;
        }
    }

    public string FirstName
    {
        get
        {
            return _firstName;
        }
    }

    public string MiddleName
    {
        get
        {
            return _middleName;
        }
    }

    public string LastName
    {
        get
        {
            return _lastName;
        }
    }

    public string Gender
    {
        get { return _gender; }
    }

    public string Location
    {
        get { return _location; }
    }

    /// <summary>
    /// With an empty middle name, "Ann" and "Lee" give "Ann Lee"; with middle name "May" they give
    /// "Ann May Lee". A missing first name still leaves the leading space.
    /// </summary>
    public string FullName
    {
        get
        {
            if (string.IsNullOrEmpty(_middleName))
            {
                return _firstName + " " + _lastName;
            }

            return _firstName + " " + _middleName + " " + _lastName;
        }
    }

    public string NameSecondPart
    {
        get
        {
            if (string.IsNullOrEmpty(_middleName))
            {
                return _lastName;
            }

            return _middleName + " " + _lastName;
        }
    }

    /// <summary>
    /// Removes every space before splitting on commas, so "Paris, France" yields "Paris" but "New
    /// York, USA" yields "NewYork". A location with no comma yields an empty string.
    /// </summary>
    public string LocationCity
    {
        get
        {
            if (StringExtensions.IsNullOrEmpty(_location))
                return string.Empty;
            var array = _location.Replace(" ", string.Empty).Split(',');
            if (array.Length < 2)
                return string.Empty;
            return array[0];
        }
    }

    /// <summary>
    /// Takes the second comma-separated part, so "Lyon, France, EU" yields "France".
    /// </summary>
    public string LocationCountry
    {
        get
        {
            if (StringExtensions.IsNullOrEmpty(_location))
                return string.Empty;
            var array = _location.Replace(" ", string.Empty).Split(',');
            if (array.Length < 2)
                return string.Empty;
            return array[1];
        }
    }

    public SocialMediaPlatoform Platform
    {
        get
        {
            return _socialPlatform;
        }
    }

    public Sprite PhotoAsSprite
    {
        get
        {
            return _photoSprite;
        }
    }

    /// <summary>
    /// Each non-null set makes a new sprite spanning the whole texture with a centred pivot.
    /// Setting null keeps the previous sprite, and listeners are notified in both cases.
    /// </summary>
    public Texture2D Photo
    {
        set
        {
            _photo = value;

            if (_photo != null)
            {
                _photoSprite = Sprite.Create(_photo, new Rect(0, 0, _photo.width, _photo.height), new Vector2(0.5f, 0.5f));
            }

            TriggerDataRefresh();
        }

        get
        {
            return _photo;
        }
    }

    #endregion Interface

    #endregion Properties

    #region Actions

    public event Action onRefreshData;

    #endregion Actions

    /// <summary>
    /// The platform defaults to the account source when it is not given.
    /// </summary>
    public UserProfileData(string id, string nickName, string level, string rank, SocialMediaPlatoform platform = SocialMediaPlatoform.GameSparks)
    {
        InitializeFieldsWithDefaults();

        this._id = id;
        this._nickName = nickName;

        this._socialPlatform = platform;

        this._level = level;
        this._rank = rank;
    }

    public UserProfileData(string facebookId, string firstName, string middleName, string lastName, string gender, SocialMediaPlatoform platform = SocialMediaPlatoform.Facebook)
    {
        InitializeFieldsWithDefaults();

        this._facebookId = facebookId;

        this._firstName = firstName;
        this._middleName = middleName;
        this._lastName = lastName;
        this._gender = gender;

        this._socialPlatform = platform;
    }

    public void TriggerDataRefresh()
    {
        // Does nothing when no one has subscribed.
        if (onRefreshData != null)
            onRefreshData();
    }

    /// <summary>
    /// Does not touch _facebookConnected or _photoSprite, which keep their C# defaults on a new
    /// object.
    /// </summary>
    void InitializeFieldsWithDefaults()
    {
        this._id = string.Empty;
        this._nickName = string.Empty;

        this._level = string.Empty;
        this._rank = string.Empty;

        this._facebookId = string.Empty;
        this._firstName = string.Empty;
        this._middleName = string.Empty;
        this._lastName = string.Empty;
        this._gender = string.Empty;
        this._location = string.Empty;

        this._socialPlatform = SocialMediaPlatoform.None;

        this._photo = null;
    }

    public void SetGameSparksId(string id)
    {
        this._id = id;
    }

    public void SetNickName(string nickName)
    {
        this._nickName = nickName;
    }

    /// <summary>
    /// The flag reflects whether a Facebook id is present at the time of this call.
    /// </summary>
    public void ValidateFacebook()
    {
        this._facebookConnected = !string.IsNullOrEmpty(this._facebookId);
    }

    public void SetFacebookId(string facebookId)
    {
        _facebookId = facebookId;
    }

    public void SetFacebookData(string firstName, string middleName, string lastName, string gender)
    {
        _firstName = firstName;
        _middleName = middleName;
        _lastName = lastName;
        _gender = gender;
    }

    public void SetLocation(string location)
    {
        // Expected as a comma-separated city and country for LocationCity and LocationCountry.
        _location = location;
    }
}
