// Stand-in for Unity Ads (UnityEngine.Advertisements): Advertisement. Not the service; only what the game calls.
using System;

namespace UnityEngine.Advertisements
{
    /// <summary>
    /// An ad is always ready, and showing one prints it and reports it watched to the end.
    /// </summary>
    public static class Advertisement
    {
        /// <summary>
        /// Ads shown since the program started (or the last ResetForTest).
        /// </summary>
        public static int ShownCount { get; private set; }

        public static bool IsReady()
        {
            return true;
        }

        public static bool IsReady(string placementId)
        {
            return true;
        }

        /// <summary>
        /// The result reaches the options' callback before this returns.
        /// </summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShownCount++;
            Console.WriteLine("ad shown: " + placementId);
            if (showOptions != null && showOptions.resultCallback != null)
            {
                showOptions.resultCallback(ShowResult.Finished);
            }
        }

        /// <summary>
        /// For tests: no ad shown yet.
        /// </summary>
        public static void ResetForTest()
        {
            ShownCount = 0;
        }
    }
}
