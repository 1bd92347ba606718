/*
 * Holds one news popup entry: its type, action, ISO start and end dates, group requirements and a
 * set of typed string inputs. The inputs are kept in two forms, the inputPairs list and a
 * dictionary read through the inputs property, which rebuilds the dictionary from the list when
 * they disagree. TryLoadImagesCoroutine reads the background and button image file names from
 * those inputs and downloads them one after the other through FileDownloader. It waits up to about
 * five seconds for each and reports progress through the Waiting flags.
 */
using Core;
using Core.InitData;
using Core.Enums;

using Newtonsoft.Json;

using System;
using System.Collections;

using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class News
{
    public NewsType newsType;
    public NewsActionType actionType;
    public string startDateISO;
    public string endDateISO;

    public string reqBalanceGroup;
    public string reqPromotionGroup;

    public bool showTimerToEndDate;


    [JsonIgnore]
    public List<NewsInputPair> inputPairs = new List<NewsInputPair>();

    [JsonIgnore]
    private Dictionary<NewsInputType, string> inputsDict = new Dictionary<NewsInputType, string>();

    //In order to help with our news generation tool, let's have a default code name for our popups ('cause they're substituted by content codeName when such exist)
    public string codeName = "Generic";

    public News()
    {
    }

    public News(NewsType type) : base()
    {
        newsType = type;
    }

    [SerializeField]
    public Dictionary<NewsInputType, string> inputs
    {
        get
        {
            // Only a null dictionary or a count mismatch triggers a rebuild. Changes that leave
            // both counts equal are not picked up here.
            if (inputsDict == null || inputsDict.Count != inputPairs.Count)
            {
                ReloadInputsDict();
            }

            return inputsDict;
        }
        set
        {
            inputsDict = value;
            // The list is rebuilt from the new dictionary so that the next getter call finds equal
            // counts and keeps this dictionary.
            ReloadInputsPairs();
        }
    }


    // Texture.
    // Loaded from inputs.
    public Texture2D BackgroundImage { get; private set; }

    // Texture.
    // Loaded from inputs, can also be set from outside.
    public Texture2D ButtonImage { get; set; }


    // For outdated news.
    public DateTime EndDate
    {
        get
        {
            return endDateISO.ParseToUTCTime(TimeManager.CurrentUTCTime).Value;
        }
    }

    // Are we still loading background/button images?
    public bool WaitingForImages
    {
        get
        {
            return WaitingForBackgroundImage || WaitingForButtonImage;
        }
    }

    // Texture loading indicator.
    public bool WaitingForBackgroundImage
    {
        get;
        private set;
    }

    // Texture loading indicator.
    public bool WaitingForButtonImage
    {
        get;
        private set;
    }

    // Alternative to inputs[inputType] = param;
    public void AddInput(NewsInputType inputType, string param)
    {
        // Null or empty values are dropped, so no input with empty data is ever stored through
        // this method.
        if (param.IsNullOrEmpty())
        {
            return;
        }

        NewsInputPair pair = new NewsInputPair();
        pair.type = inputType;
        pair.data = param;

        inputPairs.Add(pair);
        // Adding the same type twice leaves two pairs in the list but one dictionary entry. For
        // example, AddInput(X,"a") then AddInput(X,"b") gives counts 2 and 1, so the next inputs
        // read rebuilds the dictionary and X ends up as "b".
        inputsDict[inputType] = param;
    }

    public void ReloadInputsDict()
    {
        inputsDict = new Dictionary<NewsInputType, string>();

        foreach (var pair in inputPairs)
        {
            // When several pairs share a type, the last one in the list wins.
            inputsDict[pair.type] = pair.data;
        }
    }

    public void ReloadInputsPairs()
    {
        // The list is recreated in the dictionary's enumeration order, one pair per key.
        inputPairs = new List<NewsInputPair>();

        foreach (var kv in inputsDict)
        {
            var pair = new NewsInputPair();
            pair.data = kv.Value;
            pair.type = kv.Key;

            inputPairs.Add(pair);
        }
    }

    // Alternative to inputs[inputType];
    public string GetInput(NewsInputType inputType)
    {
        string result = string.Empty;
        // Reading through the inputs property resyncs the dictionary first. A missing input
        // returns null rather than an empty string.
        if(inputs.TryGetValue(inputType, out result))
        {
            return result;
        }

        return null;
    }

    // non-blocking loading
    public IEnumerator TryLoadImagesCoroutine()
    {
        // One wait object is reused for every 0.1 s poll in both loops.
        WaitForSeconds wait = new WaitForSeconds(0.1f);

        // loading the background image
        string backgroudImageFileName = GetInput(NewsInputType.BackgroundImage);
        if (backgroudImageFileName.IsNotNullOrEmpty())
        {
            // Real time since startup is used, so Time.timeScale does not stretch the five-second
            // limit.
            float startTime = Time.realtimeSinceStartup;

            WaitingForBackgroundImage = true;

            PersistentSingleton<FileDownloader>.instance
                .DownloadImage(
                backgroudImageFileName,
                (fileName, texture) =>
                {
                    // This callback can run after the wait below has given up, and it still stores
                    // the texture and clears the flag.
                    WaitingForBackgroundImage = false;
                    BackgroundImage = texture;
                },
                true, false);


            while (WaitingForBackgroundImage)
            { // wait until loaded
                if (Time.realtimeSinceStartup - startTime >= 5f)
                { // waiting for no more than 5 secs..
                    // On timeout the flag stays true, so WaitingForImages keeps reporting true
                    // until the download callback arrives.
                    break;
                }

                yield return wait;
            }
        }

        // loading the button image
        string buttonImage = GetInput(NewsInputType.ButtonImage);
        // The button image is only requested after the background wait has finished or timed out,
        // so the worst case is about ten seconds.
        if (buttonImage.IsNotNullOrEmpty())
        {
            float startTime = Time.realtimeSinceStartup;

            WaitingForButtonImage = true;

            PersistentSingleton<FileDownloader>.instance
                .DownloadImage(
                buttonImage,
                (fileName, texture) =>
                {
                    WaitingForButtonImage = false;
                    ButtonImage = texture;
                },
                true, false);

            while (WaitingForButtonImage)
            { // wait until loaded
                if (Time.realtimeSinceStartup - startTime >= 5f)
                { // waiting for no more than 5 secs..
                    break;
                }

                yield return wait;
            }
        }
    }
}
