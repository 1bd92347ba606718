using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
using System;
#endif

using ZenleRix;

public class VersionManager : PersistentSingleton<VersionManager>
{
    #region Fields

    public static System.Action onVersionInfoLoaded;
    private static VersionInfo versionInfo;

    private static DebugConsole.DebugCommand versionCommand = delegate (string[] args)
    {
        return VersionManager.versionInfo.PrintedVersion;
    };

    #endregion

    public VersionManager() {}

    #region Properties and Accessors

    public static VersionInfo VersionInfo
    {
        get
        {
            if (versionInfo == null)
            {
                versionInfo = LoadVersionInfo();
                if (onVersionInfoLoaded != null) onVersionInfoLoaded();
            }

            return versionInfo;
        }
    }
    #endregion

    #region Static Methods

    public static VersionInfo LoadVersionInfo()
    {
        return Resources.Load(typeof(VersionInfo).Name, typeof(VersionInfo)) as VersionInfo;
    }

    public static VersionInfo CreateVersionInfo(Stage buildStage, string buildNumber, string buildRevision, string buildBranch, Store targetStore = Store.Unknown, bool isUsingBundles = true, bool isUsingODR = false, Builder builder = Builder.LOCAL)
    {
        VersionInfo newVersionInfo = ScriptableObject.CreateInstance(typeof(VersionInfo)) as VersionInfo;
        newVersionInfo.buildStage = buildStage;
        newVersionInfo.buildNumber = buildNumber;
        newVersionInfo.buildRevision = buildRevision;
        newVersionInfo.buildBranch = buildBranch;

        string[] buildBranchComponents = buildBranch.Split('[', ']');
        if (buildBranchComponents.Length == 3)
        {
            newVersionInfo.buildVersion = buildBranchComponents[1];
        }
        else
        {
            newVersionInfo.buildVersion = "0.0.0";
        }

        newVersionInfo.storeTarget = targetStore;
        newVersionInfo.builder = builder;
        newVersionInfo.isUsingBundles = isUsingBundles;
        newVersionInfo.isUsingODR = isUsingODR;

        newVersionInfo.createDateISO = System.DateTime.UtcNow.ToISOString();

        return newVersionInfo;
    }
    #endregion

    #region Unity Methods
    void Start()
    {
        DebugConsole.RegisterCommand("version", versionCommand);

        Debug.Log("BuildStage: " + VersionManager.VersionInfo.buildStage);
    }

    #endregion
}
