using System;
using System.Collections.Generic;

namespace Assets.Scripts.Utilities.ReplaySystem2.Structures
{
    /// <summary>
    /// The defender's base as it was at the start of a recorded battle: its chests and whether the
    /// base was shielded.
    /// </summary>
    [Serializable]
    public class MainBaseInfo
    {
        public List<ChestInfo> chestInfos = new List<ChestInfo>();
        public bool isProtected;
    }
}
