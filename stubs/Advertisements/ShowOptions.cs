// Stand-in for Unity Ads (UnityEngine.Advertisements): ShowOptions. Not the service; only what the game calls.
using System;

namespace UnityEngine.Advertisements
{
    public class ShowOptions
    {
        /// <summary>
        /// Told how the ad ended.
        /// </summary>
        public Action<ShowResult> resultCallback { get; set; }
    }
}
