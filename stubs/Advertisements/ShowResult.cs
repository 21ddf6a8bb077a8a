// Stand-in for Unity Ads (UnityEngine.Advertisements): ShowResult. Not the service; only what the game calls.
namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Finished = 2
    }
}
