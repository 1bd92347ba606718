/*
 * Holds build metadata as a Unity asset and turns it into display strings, an analytics tag and a
 * creation time parsed from an ISO string. The static GetBundlesFolder builds an asset bundle
 * folder name from stage, branch and revision, and the instance overload passes its own fields.
 */
using System;
using UnityEngine;

public class VersionInfo : ScriptableObject {	
	public string buildRevision = string.Empty;
	public string buildNumber = string.Empty;
	public string buildBranch = string.Empty;

	public Stage buildStage;
	public string buildVersion;
	public bool isUsingODR;
	public bool isUsingBundles;

	public Builder builder = Builder.LOCAL;
	public Store storeTarget;

	public string createDateISO;

	public string PrintedBuilder
	{
		get
		{
			return string.Format("Builder: "+builder);
		}
	}

	public string PrintedVersion
	{
		get
		{
			return string.Format("{0} {1} Store:{2}", PrintedRevision, buildStage, storeTarget);
		}
	}

	public string PrintedRevision
	{
		get
		{
			return buildRevision + "@" + buildBranch;
		}
	}

	public string RevisionAnalyticsString
	{
		get
		{
			// Puts the branch first, the reverse of PrintedRevision.
			return buildBranch + "|" + buildRevision;
		}
	}

	public DateTime? CreateDate
	{
		get
		{
			return createDateISO.ParseToUTCTime(DateTime.UtcNow);
		}
	}


	public static string GetBundlesFolder(VersionInfo instance)
	{
		return GetBundlesFolder(instance.buildStage, instance.buildBranch, instance.buildRevision);
	}

	public static string GetBundlesFolder(Stage buildStage, string buildBranch, string buildRevision)
	{
		string versionBranch = string.Empty;

		//if we have a branch name that includes brackets ("[ ]"), relocate bundles to a common, non-revision-specific bundle folder
		var split = buildBranch.Split(new char[] { '[', ']' });
		// For example, "feat[x]" splits into "feat", "x" and "" and becomes "feat-x". A branch
		// with no brackets gives one element and two bracket pairs give five, so both keep the
		// branch unchanged.
		if (split.Length == 3)  //if the split contains 3 elements, the bracket exists in the build branch
		{//((<stuff>)<branchname>(<stuff>))
			versionBranch = buildBranch.Replace("[", "-").Replace("]", string.Empty);
		}
		else
		{
			versionBranch = buildBranch;
		}

		// Only these two stages add the revision, so "main" at revision "42" becomes "main-42",
		// while other stages share one folder per branch.
		if (buildStage == Stage.STABLE || buildStage == Stage.PRODUCTION)
		{
			versionBranch += "-" + buildRevision;
		}

		return versionBranch;
	}


}
