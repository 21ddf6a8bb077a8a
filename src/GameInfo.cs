using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The game's state: the data the scene holds (skins, training puzzles, random-puzzle settings
/// and missions, filled from Resources), and the player's progress, kept in PersistentData and
/// saved to Application.persistentDataPath each time it changes. Initialization happens in Start;
/// IsInitialized is true from then on.
/// </summary>
public class GameInfo : MonoBehaviour
{
    public static GameInfo Instance { get { return m_Instance; } }

    private const string SAVE_FILE_NAME = "PersistentData.json";
    /// <summary>
    /// Seconds of play after an ad before the next one is due.
    /// </summary>
    private const float AD_INTERVAL = 120.0f;
    private const int DEFAULT_FRAME_RATE = 60;
    private const int POWER_SAVING_FRAME_RATE = 30;

    public List<Skin> Skins = new List<Skin>();
    public List<PuzzleInfo> TrainingPuzzles = new List<PuzzleInfo>();
    public RandomPuzzleSettings RandomPuzzleSettings;
    public List<MissionInfo> Missions = new List<MissionInfo>();

    private PersistentData m_Data;
    private bool m_Initialized;
    private SocialManager m_SocialManager;
    /// <summary>
    /// Not stored: each launch starts at the last unlocked puzzle.
    /// </summary>
    private int m_CurrentPuzzleIndex;
    private float m_LastAdTime;
    /// <summary>
    /// Whether the current time attack's clock has been started in this launch.
    /// </summary>
    private bool m_TimeAttackRunning;

    static GameInfo m_Instance;
    void Awake()
    {
        m_Instance = this;
        m_SocialManager = new SocialManager();
    }

    void Start()
    {
        LoadData();

        SkinManager skinManager = SkinManager.Instance;
        if (skinManager != null)
            skinManager.SetActiveSkin(Skins[m_Data.ActiveSkinIndex]);

        LocalizationManager localizationManager = LocalizationManager.Instance;
        if (localizationManager != null)
            localizationManager.SetLanguage(m_Data.Language);

        ApplyPowerSaving();

        m_CurrentPuzzleIndex = m_Data.LastUnlockedPuzzleIndex;

        // The hints of the training puzzles follow their solutions, which the data doesn't hold.
        for (int i = 0; i < TrainingPuzzles.Count; ++i)
        {
            TrainingPuzzles[i].Solutions = PuzzleAnalyser.GetSolutions(TrainingPuzzles[i]);
        }

        ResetAdTimer();
        m_Initialized = true;
    }

    /// <summary>
    /// Runs the time attack's clock while a puzzle is being played; when it runs out the mission
    /// fails.
    /// </summary>
    void Update()
    {
        if (!m_Initialized || !m_TimeAttackRunning || m_Data.MissionStatus != MissionStatus.InProgress)
        {
            return;
        }

        MissionInfo mission = GetCurrentMission();
        if (mission == null || mission.Type != MissionType.TimeAttack || !IsPuzzlePlaying())
        {
            return;
        }

        if (!mission.UpdateTimer(Time.deltaTime))
        {
            m_TimeAttackRunning = false;
            SetMissionStatus(MissionStatus.Failed);
        }
    }

    public bool IsInitialized()
    {
        return m_Initialized;
    }

    public SocialManager GetSocialManager()
    {
        return m_SocialManager;
    }

    // Puzzles

    public int GetCurrentPuzzleIndex()
    {
        return m_CurrentPuzzleIndex;
    }

    /// <summary>
    /// Going past the last unlocked puzzle unlocks it. Another puzzle starts with no hint used.
    /// </summary>
    public void SetCurrentPuzzleIndex(int index)
    {
        if (index != m_CurrentPuzzleIndex)
        {
            SetActivatedHints(0);
        }
        m_CurrentPuzzleIndex = index;
        if (index > Data.LastUnlockedPuzzleIndex)
        {
            Data.LastUnlockedPuzzleIndex = index;
            Save();
        }
    }

    public int GetLastUnlockedPuzzleIndex()
    {
        return Data.LastUnlockedPuzzleIndex;
    }

    // Hints

    /// <summary>
    /// Hints used on the current puzzle.
    /// </summary>
    public int GetActivatedHints()
    {
        return Data.ActivatedHints;
    }

    public void SetActivatedHints(int activatedHints)
    {
        Data.ActivatedHints = activatedHints;
        Save();
    }

    public bool HasUsedHint()
    {
        return Data.ActivatedHints > 0;
    }

    // Credits

    public int GetNumCredits()
    {
        return Data.NumCredits;
    }

    /// <summary>
    /// A negative amount spends credits.
    /// </summary>
    public void GiveCredits(int amount)
    {
        Data.NumCredits += amount;
        Save();
    }

    // Skins: they unlock in order, so the unlocked ones are 0 to the last unlocked index.

    public int GetActiveSkinIndex()
    {
        return Data.ActiveSkinIndex;
    }

    public void SetActiveSkinIndex(int index)
    {
        Data.ActiveSkinIndex = index;
        Save();

        SkinManager skinManager = SkinManager.Instance;
        if (skinManager != null)
            skinManager.SetActiveSkin(Skins[index]);
    }

    public bool HasUnlockedSkin(int index)
    {
        return index <= Data.LastUnlockedSkinIndex;
    }

    public int GetLastUnlockedSkinIndex()
    {
        return Data.LastUnlockedSkinIndex;
    }

    public int GetNextSkinIndexToUnlock()
    {
        return Data.LastUnlockedSkinIndex + 1;
    }

    /// <summary>
    /// Null once every skin is unlocked.
    /// </summary>
    public Skin GetNextSkinToUnlock()
    {
        int index = GetNextSkinIndexToUnlock();
        return index < Skins.Count ? Skins[index] : null;
    }

    public bool CanUnlockNewSkin()
    {
        Skin skin = GetNextSkinToUnlock();
        return skin != null && Data.NumCredits >= skin.CreditsCost;
    }

    /// <summary>
    /// Pays for the next skin and unlocks it; it is not made active here.
    /// </summary>
    public void UnlockNewSkin()
    {
        int index = GetNextSkinIndexToUnlock();
        Data.NumCredits -= Skins[index].CreditsCost;
        Data.LastUnlockedSkinIndex = index;
        Save();

        m_SocialManager.OnSkinUnlocked(index);
        CanvasManager.Instance.SkinPanel.RepopulateSkins();
    }

    // Rewards, rating and ads

    public int GetLastDailyGift()
    {
        return Data.LastDailyGift;
    }

    public void SetLastDailyGift(int day)
    {
        Data.LastDailyGift = day;
        Save();
    }

    public bool GetHasRated()
    {
        return Data.HasRated;
    }

    public void SetHasRated(bool hasRated)
    {
        Data.HasRated = hasRated;
        Save();
    }

    public bool GetHasNoAds()
    {
        return Data.HasNoAds;
    }

    /// <summary>
    /// Set by IAPManager once the store answers that the removal of ads is paid for.
    /// </summary>
    public void SetHasNoAds(bool hasNoAds)
    {
        Data.HasNoAds = hasNoAds;
        Save();
    }

    /// <summary>
    /// An ad is due when ads are on and AD_INTERVAL seconds have passed since the last one (or
    /// since the launch).
    /// </summary>
    public bool ShouldShowAd()
    {
        return !Data.HasNoAds && Time.time - m_LastAdTime >= AD_INTERVAL;
    }

    public void ResetAdTimer()
    {
        m_LastAdTime = Time.time;
    }

    // Options

    public bool IsMusicEnabled()
    {
        return Data.MusicEnabled;
    }

    public void SetMusicEnabled(bool enabled)
    {
        Data.MusicEnabled = enabled;
        Save();
    }

    public bool IsSoundFXEnabled()
    {
        return Data.SoundFXEnabled;
    }

    public void SetSoundFXEnabled(bool enabled)
    {
        Data.SoundFXEnabled = enabled;
        Save();
    }

    public bool IsPowerSavingEnabled()
    {
        return Data.PowerSavingEnabled;
    }

    public void SetPowerSavingEnabled(bool enabled)
    {
        Data.PowerSavingEnabled = enabled;
        Save();
        ApplyPowerSaving();
    }

    public Language GetLanguage()
    {
        return Data.Language;
    }

    /// <summary>
    /// Only stores the choice; the caller switches LocalizationManager itself.
    /// </summary>
    public void SetLanguage(Language language)
    {
        Data.Language = language;
        Save();
    }

    // Missions

    /// <summary>
    /// The mission being played, or null when there is none: during the training puzzles, or
    /// with no missions in the data. After the last mission they start again from the first.
    /// </summary>
    public MissionInfo GetCurrentMission()
    {
        if (Missions == null || Missions.Count == 0 || m_CurrentPuzzleIndex < TrainingPuzzles.Count)
        {
            return null;
        }
        return Missions[Data.CurrentMissionIndex % Missions.Count];
    }

    public MissionStatus GetMissionStatus()
    {
        return Data.MissionStatus;
    }

    public void SetMissionStatus(MissionStatus status)
    {
        Data.MissionStatus = status;
        Save();
    }

    public int GetMissionCounter()
    {
        return Data.MissionCounter;
    }

    public void SetMissionCounter(int counter)
    {
        Data.MissionCounter = counter;
        Save();
    }

    public bool IsMissionComplete()
    {
        return GetCurrentMission() != null && Data.MissionStatus == MissionStatus.Success;
    }

    /// <summary>
    /// The number of the time attack's puzzle being played, from 1 to the mission's Count; 0
    /// when the current mission is no time attack.
    /// </summary>
    public int GetTimeAttackPuzzleCount()
    {
        MissionInfo mission = GetCurrentMission();
        if (mission == null || mission.Type != MissionType.TimeAttack)
        {
            return 0;
        }
        return Mathf.Min(Data.MissionCounter + 1, mission.Count);
    }

    public void OnTurn()
    {
        AddMissionProgress(MissionType.Turns, 1);
    }

    public void OnDrop()
    {
        AddMissionProgress(MissionType.Drops, 1);
    }

    public void OnMove()
    {
        AddMissionProgress(MissionType.Moves, 1);
    }

    public void OnMerge()
    {
        AddMissionProgress(MissionType.Merges, 1);
    }

    /// <summary>
    /// The lines the drop cleared count for a line mission.
    /// </summary>
    public void OnPostDrop(Board board)
    {
        AddMissionProgress(MissionType.ClearLines, board.GetLastMove().Count);
    }

    /// <summary>
    /// An undo counts for no mission; the undoable counts are taken back by UndoState, which
    /// saved them before the move.
    /// </summary>
    public void OnUndo()
    {
    }

    public void OnUseHint()
    {
        AddMissionProgress(MissionType.UseHintsTotal, 1);
        AddMissionProgress(MissionType.UseHintsGame, 1);
    }

    /// <summary>
    /// Called as a puzzle starts: a completed mission gives way to the next, a failed one starts
    /// over, a hints-in-one-game mission counts this game afresh, and a time attack whose clock
    /// has not run in this launch starts over.
    /// </summary>
    public void OnPuzzleStart()
    {
        MissionInfo mission = GetCurrentMission();
        if (mission == null)
        {
            return;
        }

        if (Data.MissionStatus == MissionStatus.Success)
        {
            Data.CurrentMissionIndex++;
            StartMission();
        }
        else if (Data.MissionStatus == MissionStatus.Failed)
        {
            StartMission();
        }
        else if (mission.Type == MissionType.UseHintsGame)
        {
            Data.MissionCounter = 0;
        }
        else if (mission.Type == MissionType.TimeAttack && !m_TimeAttackRunning)
        {
            StartMission();
        }
        Save();
    }

    /// <summary>
    /// Called when the board is cleared: the leaderboard hears of it and it counts for a puzzle
    /// mission, and for a time attack while its clock runs.
    /// </summary>
    public void OnPuzzleEnd()
    {
        m_SocialManager.OnPuzzleCompleted(m_CurrentPuzzleIndex);

        AddMissionProgress(MissionType.ClearPuzzles, 1);
        if (m_TimeAttackRunning)
        {
            AddMissionProgress(MissionType.TimeAttack, 1);
            if (Data.MissionStatus == MissionStatus.Success)
            {
                m_TimeAttackRunning = false;
            }
        }
    }

    /// <summary>
    /// Counts toward the current mission if it is of the given type and in progress; reaching its
    /// Count completes it.
    /// </summary>
    private void AddMissionProgress(MissionType type, int amount)
    {
        MissionInfo mission = GetCurrentMission();
        if (mission == null || mission.Type != type || amount <= 0 || Data.MissionStatus != MissionStatus.InProgress)
        {
            return;
        }

        Data.MissionCounter = Mathf.Min(Data.MissionCounter + amount, mission.Count);
        if (Data.MissionCounter >= mission.Count)
        {
            Data.MissionStatus = MissionStatus.Success;
        }
        Save();
    }

    private void StartMission()
    {
        Data.MissionStatus = MissionStatus.InProgress;
        Data.MissionCounter = 0;

        MissionInfo mission = GetCurrentMission();
        m_TimeAttackRunning = mission.Type == MissionType.TimeAttack;
        if (m_TimeAttackRunning)
        {
            mission.RestartTimer();
        }
    }

    /// <summary>
    /// The time attack's clock runs only while a puzzle can be played: not in the menu, and not
    /// from the clear of the board to the next puzzle.
    /// </summary>
    private bool IsPuzzlePlaying()
    {
        CanvasManager canvasManager = CanvasManager.Instance;
        if (canvasManager == null)
        {
            return false;
        }

        GamePanel gamePanel = canvasManager.GamePanel;
        PuzzleManager puzzleManager = gamePanel.GetPuzzleManager();
        return gamePanel.gameObject.activeInHierarchy && !gamePanel.IsMenuOpened() && puzzleManager != null && !puzzleManager.IsPuzzleComplete();
    }

    private void ApplyPowerSaving()
    {
        Application.targetFrameRate = Data.PowerSavingEnabled ? POWER_SAVING_FRAME_RATE : DEFAULT_FRAME_RATE;
    }

    // Saving and loading

    /// <summary>
    /// Loaded on first use, so a caller that wakes before Start still reads the stored state.
    /// </summary>
    private PersistentData Data
    {
        get
        {
            if (m_Data == null)
            {
                LoadData();
            }
            return m_Data;
        }
    }

    private static string GetSavePath()
    {
        return Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME);
    }

    /// <summary>
    /// The stored state, or a first-time player's when there is none or it can't be read.
    /// </summary>
    private void LoadData()
    {
        if (m_Data != null)
        {
            return;
        }

        string path = GetSavePath();
        if (File.Exists(path))
        {
            try
            {
                m_Data = JsonUtility.FromJson<PersistentData>(File.ReadAllText(path));
            }
            catch (System.Exception exception)
            {
                Debug.Log("Could not read " + path + ": " + exception.Message);
            }
        }

        if (m_Data == null)
        {
            m_Data = new PersistentData();
        }
    }

    private void Save()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(GetSavePath(), JsonUtility.ToJson(m_Data));
    }
}
