/*
 * Debug console handlers, each taking an argument array, running one action and returning a line
 * of text that describes it. The TOY handlers call into CyletixTOYManager when an instance exists.
 * The others replay the arena-change popup and print the current dragon's stats.
 */
using Core;
using ZenleRix;
using UnityEngine;

namespace Assets.Scripts.DebugTools {
    public class ConsoleCommands : MonoBehaviour {
        #region TOY
        private object TOYEnter(string[] args) {
            string strRet = "[TOY] - Enter";
            // When the manager instance is missing, a note is appended and nothing is called.
            if (CyletixTOYManager.instance == null) {
                strRet += " (CyletixTOYManager is null)";
            }
            else {
                CyletixTOYManager.instance.TOYEnter();
            }
            return strRet;
        }
        private object TOYLogin(string[] args) {
            string strRet = "[TOY] - Login";
            if (CyletixTOYManager.instance == null) {
                strRet += " (CyletixTOYManager is null)";
            }
            else {
                // Logs in with the guest login type.
                CyletixTOYManager.instance.TOYLogin(NPA.NPLoginType.NPLoginTypeGuest);
            }
            return strRet;
        }
        private object TOYGetUserInfo(string[] args) {
            string strRet = "[TOY] - Get User Info";
            if (CyletixTOYManager.instance == null) {
                strRet += " (CyletixTOYManager is null)";
            }
            else {
                CyletixTOYManager.instance.TOYGetUserInfo();
            }
            return strRet;
        }
        private object TOYGetLoginStatus(string[] args) {
            string strRet = "[TOY] - Login Status: ";
            if (CyletixTOYManager.instance == null) {
                strRet += " (CyletixTOYManager is null)";
            }
            else {
                // Each value is appended only when non-empty, and TOYEnter is then called as well.
                if (CyletixTOYManager.instance.UserNPSN.IsNotNullOrEmpty()) {
                    strRet += "UserNPSN = " + CyletixTOYManager.instance.UserNPSN;
                }
                if (CyletixTOYManager.instance.UserNPToken.IsNotNullOrEmpty()) {
                    strRet += "\tUserNPToken = " + CyletixTOYManager.instance.UserNPToken;
                }
                CyletixTOYManager.instance.TOYEnter();
            }
            return strRet;
        }
        #endregion //TOY
        #region Arena
        private object ArenaChangePopupShow(string[] args) {
            string strRet = "[Arena] - ";
            string strPrev = string.Empty;
            string strCurr = string.Empty;
            string strBest = string.Empty;
            // Without a stored arena name, only the prefix "[Arena] - " is returned.
            if (PlayerPrefsManager.HasKey("currentArenaCodeName")) {
                strPrev = PlayerPrefsManager.GetString("currentArenaCodeName");
                strCurr = User.LocalUser.GetCurrentArena().arenaCodeName;
                strBest = User.LocalUser.GetTheBestArena().arenaCodeName;
                strRet += "Prev: " + strPrev + " Curr: " + strCurr + " Best: " + strBest;

                // Example: stored A and current B shows the A-to-B popup, stores B and requests
                // the shop list; repeating the command then only prints text until the current
                // arena changes again. The best arena appears only in the returned text.
                if (strPrev != strCurr) {
                    GUIBuildArenaChagedPopupDataModel dataModel = new GUIBuildArenaChagedPopupDataModel(strPrev, strCurr);
                    GUIBuild.instance.arenaChangedWindow.Prepare(dataModel);
                    GUIBuild.instance.arenaChangedWindow.Show();

                    // Saving the current name means the popup appears once per arena change.
                    PlayerPrefsManager.SetString("currentArenaCodeName", strCurr);
                    PlayerPrefsManager.Save();

                    ShopManager.instance.GetShopItemsList(null);
                }
            }
            return strRet;
        }
        #endregion // Arena
        private object ShowDragonStats(string[] args) {
            // Placeholders pair current and maximum values for feed, training and happiness,
            // giving for example "[FEED: 3/10] - [FIT: 0/5] - [HAPP:7/8]".
            string strRet = "[FEED: {0}/{1}] - [FIT: {2}/{3}] - [HAPP:{4}/{5}]";
            UserDragon dragon = User.LocalUser.GetCurrentDragon();
            Core.InitData.DragonLevelInitData data = dragon.GetCurrentLevelInitData();
            strRet = string.Format(strRet, dragon.TrueFeedPoints, data.maxFeedPoints,
                                             dragon.TrueTrainingPoints, data.maxTrainingPoints,
                                             dragon.TrueHappinessPoints, data.maxHappinessPoints);
            return strRet;
        }
    }
}
