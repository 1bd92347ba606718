namespace ZenleRix
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Creates the web requests of the game, so every request goes through one place: each one is
    /// logged with its method and counted.
    /// </summary>
    public static class WWWProfiler
    {
        public static int RequestCount { get; private set; }

        public static WWW CreateWWW(string url)
        {
            Register("GET", url);
            return new WWW(url);
        }

        public static WWW CreateWWW(string url, WWWForm form)
        {
            Register(form != null ? "POST" : "GET", url);
            return new WWW(url, form);
        }

        public static WWW CreateWWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            Register(postData != null ? "POST" : "GET", url);
            return new WWW(url, postData, headers);
        }

        /// <summary>
        /// A download that may come from the local cache when the same version was loaded before.
        /// </summary>
        public static WWW LoadFromCacheOrDownloadWWW(string url, int version)
        {
            Register("CACHE/GET v" + version, url);
            return WWW.LoadFromCacheOrDownload(url, version);
        }

        private static void Register(string method, string url)
        {
            RequestCount++;
            Debug.Log("[WWW] " + method + " " + url + " at " + Time.realtimeSinceStartup);
        }
    }
}
