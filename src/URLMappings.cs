/*
 * Maps each download file category to a base URL, with one table for development and one for
 * production, and builds the replay upload URL from the dynamic host. The two tables differ only
 * for QualityData and Bundles, which point at the development assets host in the dev table.
 * Lookups use the dictionary indexer, so a category missing from a table throws
 * KeyNotFoundException.
 */
using System.Collections.Generic;

public class URLMappings
{
    private const string dynamicUrl = @"https://dynamic.game-backend.example/";
    private const string assetsUrlDev = @"http://unitydata.dev-assets.example/data/";
    private const string assetsUrlProd = @"https://cdn.game-assets.example/";
    private const string replaysUrlProd = @"https://replays.game-backend.example/";

    /// <summary>
    /// The directory constants used here are declared further down; because they are const, they
    /// are already set when these static tables are built.
    /// </summary>
    private static readonly Dictionary<WWWFileCategory, string> fileCategoryToUrlDownloadDev = new Dictionary<WWWFileCategory, string>()
    {
        {WWWFileCategory.Replay, replaysUrlProd},
        {WWWFileCategory.InitData, assetsUrlProd + initDataDir},
        {WWWFileCategory.CampaignData, assetsUrlProd + campaignDataDir},
        {WWWFileCategory.TutorialData, assetsUrlProd + tutorialDataDir},
        {WWWFileCategory.GameConfig, assetsUrlProd},
        {WWWFileCategory.Images, assetsUrlProd + imagesDir},
        {WWWFileCategory.Localization, assetsUrlProd + localizationDir},
        {WWWFileCategory.QualityData, assetsUrlDev},
        {WWWFileCategory.Bundles, assetsUrlDev},
    };

    private static readonly Dictionary<WWWFileCategory, string> fileCategoryToUrlDownloadProd = new Dictionary<WWWFileCategory, string>()
    {
        {WWWFileCategory.Replay, replaysUrlProd},
        {WWWFileCategory.InitData, assetsUrlProd + initDataDir},
        {WWWFileCategory.CampaignData, assetsUrlProd + campaignDataDir},
        {WWWFileCategory.TutorialData, assetsUrlProd + tutorialDataDir},
        {WWWFileCategory.GameConfig, assetsUrlProd},
        {WWWFileCategory.Images, assetsUrlProd + imagesDir},
        {WWWFileCategory.Localization, assetsUrlProd + localizationDir},
        {WWWFileCategory.QualityData, assetsUrlProd},
        {WWWFileCategory.Bundles, assetsUrlProd},
    };



    public const string imagesDir = @"images/";
    public const string localizationDir = @"localization/";
    public const string initDataDir = @"initData/";
    public const string campaignDataDir = @"campaign/";
    public const string tutorialDataDir = @"tutorial/";
    private const string uploadReplayScriptName = @"uploadReplay.php";

    public static string DynamicURL { get { return dynamicUrl; } }
    /// <summary>
    /// Joins the dynamic host and the script name with no extra separator, relying on the host
    /// ending in '/'.
    /// </summary>
    public static string UploadReplayScriptURL { get { return DynamicURL + uploadReplayScriptName; } }

    public static string GetDevUrlForFileCategory(WWWFileCategory fileCategory)
    {
        // GameConfig maps to the bare assets host with no directory, so callers add the file name
        // themselves.
        return fileCategoryToUrlDownloadDev[fileCategory];
    }

    public static string GetProdUrlForFileCategory(WWWFileCategory fileCategory)
    {
        return fileCategoryToUrlDownloadProd[fileCategory];
    }
}
