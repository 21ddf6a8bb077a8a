// Stand-in for the Google Play services plugin (Android Native): GooglePlayConnection. Not the service; only what the game calls.
using System;

/// <summary>
/// Sign-in to Google Play. There is no network here: signing in always succeeds, as a local
/// player, and the result is sent before Connect returns.
/// </summary>
public class GooglePlayConnection
{
    public const string LOCAL_PLAYER_NAME = "Local Player";

    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

    private static GooglePlayConnection s_Instance;

    public static GooglePlayConnection Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new GooglePlayConnection();
            }
            return s_Instance;
        }
    }

    public bool IsConnected { get; private set; }

    public void Connect()
    {
        IsConnected = true;
        Console.WriteLine("Google Play: signed in as " + LOCAL_PLAYER_NAME);

        Action<GooglePlayConnectionResult> handlers = ActionConnectionResultReceived;
        if (handlers != null)
        {
            handlers(new GooglePlayConnectionResult(true));
        }
    }

    /// <summary>
    /// For tests: signed out, with no one listening, as when the program starts.
    /// </summary>
    public static void ResetForTest()
    {
        ActionConnectionResultReceived = null;
        s_Instance = null;
    }
}
