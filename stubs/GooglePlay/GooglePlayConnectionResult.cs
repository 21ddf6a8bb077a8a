// Stand-in for the Google Play services plugin (Android Native): GooglePlayConnectionResult. Not the service; only what the game calls.

/// <summary>
/// The outcome of a sign-in.
/// </summary>
public class GooglePlayConnectionResult
{
    public bool IsSuccess { get; private set; }

    public GooglePlayConnectionResult(bool isSuccess)
    {
        IsSuccess = isSuccess;
    }
}
