// Stand-in for the Google Play services plugin (Android Native): GooglePlayResult. Not the service; only what the game calls.

/// <summary>
/// The outcome of a Google Play request.
/// </summary>
public class GooglePlayResult
{
    public bool IsSucceeded { get; private set; }

    public GooglePlayResult(bool isSucceeded)
    {
        IsSucceeded = isSucceeded;
    }
}
