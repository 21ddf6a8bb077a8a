/// <summary>
/// Languages the game distinguishes; English is zero, the default value.
/// </summary>
public enum Language
{
    English,
    French
}
