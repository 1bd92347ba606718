/*
 * Converts a mission type whose flags all lie within the Campaign group into a zero-based index
 * taken from the last two digits of its enum name.
 */
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    public static class MissionTypeHelper
    {
        public static int CampaignTypeToID(this MissionType missionType)
        {
            if ((missionType | MissionType.Campaign) == MissionType.Campaign)
            {
                string typeName = missionType.ToString();

                // A name ending in "07" parses to 7 and becomes index 6, so the name must end in
                // two digits or int.Parse throws.
                int missionId = int.Parse(typeName.Substring(typeName.Length - 2));
                missionId--;

                return missionId;
            }

            Debug.LogError(string.Format("Parameter missionType: {0}, have to be included in 'MissionType.Campaign' group", missionType));
            return -1;
        }
    }
}
