// Stand-in for Unity Ads (UnityEngine.Advertisements), an ad service: every placement is ready, and
// a shown ad is printed and ends finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) { return true; }

        public static void Show(string placementId) { Show(placementId, new ShowOptions()); }

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Unity ad " + placementId + " shown");
            options.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
