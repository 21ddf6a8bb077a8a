/*
 * Serializable container for saved settings and progress. Music and sound start on, power saving
 * starts off, and the counters start at zero.
 */
using UnityEngine;


[System.Serializable]
class PersistentData
{
    public bool PowerSavingEnabled = false;
    public bool MusicEnabled = true;
    public bool SoundFXEnabled = true;
    public int LastUnlockedPuzzleIndex = 0;
    public int ActivatedHints = 0;
    public int ActiveSkinIndex = 0;
    public int NumCredits = 0;
    public int LastDailyGift = 0;
    public int CurrentMissionIndex = 0;
    public MissionStatus MissionStatus;
    public int MissionCounter;
    public int LastUnlockedSkinIndex;
    public Language Language;
    public bool HasRated;
    public bool HasNoAds;

    /// <summary>
    /// The starting language follows the device: French when the system language is French, and
    /// English for every other language.
    /// </summary>
    public PersistentData()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.French:
                Language = global::Language.French;
                break;

            default:
                Language = global::Language.English;
                break;
        }
    }
}
