/// <summary>
/// Index of each skin in GameInfo.Skins. Skin 0 is the default one; skins 1 to 19 are named after
/// SocialManager's achievements, in the same order, so skin i unlocks achievement i - 1. Pink and
/// Pink2 name the two pink skins, whose own colours would hide the mission texts.
/// </summary>
public enum BuildSkinIndex
{
    Default = 0,
    Aviation = 1,
    BloodyMary = 2,
    BlackRussian = 3,
    GinTonic = 4,
    Screwdriver = 5,
    BlueLagoon = 6,
    Margarita = 7,
    SingaporeSling = 8,
    Manhattan = 9,
    Daiquiri = 10,
    PinkLady = 11,
    MintJulep = 12,
    BlueberryFizz = 13,
    Hurricane = 14,
    PinaColada = 15,
    MelonBall = 16,
    ApricotBrandySour = 17,
    DarkStormy = 18,
    TequilaSunrise = 19,

    Pink = SingaporeSling,
    Pink2 = PinkLady
}
