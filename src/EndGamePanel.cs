/*
 * Grants end-of-puzzle credits (daily gift, mission, clean first clear) when opened, then plays
 * them out over frames: reward panels open one after another, credits tick one per frame from each
 * reward panel into the Total panel, and only then does the next-level button become usable. Open
 * must run first, and the animation event OnStartCreditsAnimation starts the Update state machine,
 * which is driven by m_NextRewardAnimation and m_NextRewardTimer. Clicking next leads to a skin
 * unlock, the rate prompt, an ad or the next puzzle, and closes the panels.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serializable so it can be edited in the Unity Inspector, where Volume is limited to 0 through 1.
/// </summary>
[System.Serializable]
public class SoundSettings
{
    public AudioClip AudioClip;
    [Range(0, 1)] public float Volume = 1.0f;
    public float Pitch = 1.0f;
    public float Delay;
}

public class EndGamePanel : MonoBehaviour
{
    private const int PUZZLE_CLEARED_REWARD = 5;
    private const int MISSION_COMPLETE_REWARD = 10;
    private const int DAILY_REWARD = 25;
    public const int HINT_COST = 20;

    public GamePanel GamePanel;
    public GameObject ProgressIndicatorPrefab;
    public GameObject PlayNext;
    public Text PuzzleNumberText;
    public Animator Animator;
    public FacebookButton FacebookButton;
    public TwitterButton TwitterButton;
    public RewardPanel DailyGift;
    public RewardPanel MissionComplete;
    public RewardPanel PuzzleCleared;
    public RewardPanel Total;
    public NextLevelButton NextLevelButton;
    public SkinUnlockPanel SkinUnlockPanel;
    public RatePanel RatePanel;

    /// <summary>
    /// Panels shown this time, in display order; whenever any credits are granted, Total is last
    /// and receives the counted credits.
    /// </summary>
    private System.Collections.Generic.List<RewardPanel> m_RewardPanels = new System.Collections.Generic.List<RewardPanel>();
    /// <summary>
    /// -1 means idle; 0 to Count-1 is the next panel to open; Count means counting credits; Count+1
    /// enables the button; anything above means finished.
    /// </summary>
    private int m_NextRewardAnimation;
    private float m_NextRewardTimer;


    public void Open()
    {
        MusicManager.Instance.OnPause(1.5f, 1.5f);
		SoundManager.Instance.OnEndGamePanelOpen ();
        GameInfo gameInfo = GameInfo.Instance;

        PuzzleNumberText.text = (gameInfo.GetCurrentPuzzleIndex() + 1).ToString();
        gameObject.SetActive(true);
        m_RewardPanels.Clear();
        int totalCredits = 0;

        System.DateTime date = System.DateTime.Now;
        // DayOfYear runs from 1 to 366, so each local calendar day gets its own key and the gift
        // is given once per day.
        int day = date.Year * 366 + date.DayOfYear;
        if (day != gameInfo.GetLastDailyGift())
        {
            gameInfo.SetLastDailyGift(day);
            DailyGift.gameObject.SetActive(true);
            m_RewardPanels.Add(DailyGift);
            DailyGift.SetCredits(DAILY_REWARD);
            totalCredits += DAILY_REWARD;
        }
        else
            DailyGift.gameObject.SetActive(false);

        if (gameInfo.IsMissionComplete())
        {
            MissionComplete.gameObject.SetActive(true);
            m_RewardPanels.Add(MissionComplete);
            MissionComplete.SetCredits(MISSION_COMPLETE_REWARD);
            totalCredits += MISSION_COMPLETE_REWARD;
        }
        else
            MissionComplete.gameObject.SetActive(false);

        // Only when the player beats the newest unlocked puzzle and used no hint.
        if (gameInfo.GetCurrentPuzzleIndex() == gameInfo.GetLastUnlockedPuzzleIndex() && !gameInfo.HasUsedHint())
        {
            PuzzleCleared.gameObject.SetActive(true);
            m_RewardPanels.Add(PuzzleCleared);
            PuzzleCleared.SetCredits(PUZZLE_CLEARED_REWARD);
            totalCredits += PUZZLE_CLEARED_REWARD;
		}
        else
            PuzzleCleared.gameObject.SetActive(false);

        if (totalCredits > 0)
        {
            m_RewardPanels.Add(Total);
            // Total starts at the balance before this grant, because GiveCredits runs later; the
            // counting in Update adds each reward into it so it ends at the new balance.
            Total.SetCredits(gameInfo.GetNumCredits());
        }

        Skin skin = gameInfo.GetNextSkinToUnlock();
        if (skin != null)
            Total.ProgressIndicator.Init(gameInfo.GetNumCredits(), skin.CreditsCost);
        else
            Total.ProgressIndicator.InitInvisible();

        gameInfo.GiveCredits(totalCredits);

        // The index advances now, so OnNextLevelButtonClick already sees the next puzzle's index.
        gameInfo.SetCurrentPuzzleIndex(gameInfo.GetCurrentPuzzleIndex() + 1);

        NextLevelButton.SetInteractable(false);
        FacebookButton.SetInteractable(false);
        TwitterButton.SetInteractable(false);

        // Keeps Update idle until OnStartCreditsAnimation sets it to 0.
        m_NextRewardAnimation = -1;
    }

    public void OnStartCreditsAnimation()
    {
        m_NextRewardAnimation = 0;
        m_NextRewardTimer = 0.0f;
    }

    public void OnPlayFacebookTwitterSounds()
	{
		SoundManager.Instance.OnFacebookTwitter ();
	}

    public void OnShowFacebookButton()
    {
        FacebookButton.SetInteractable(true);
    }

    public void OnShowTwitterButton()
    {
        TwitterButton.SetInteractable(true);
    }

    public void OnHideFacebookButton()
    {
        FacebookButton.SetInteractable(false);
    }

    public void OnHideTwitterButton()
    {
        TwitterButton.SetInteractable(false);
    }

    void Update()
    {
        m_NextRewardTimer -= Time.deltaTime;
        if (m_NextRewardTimer > 0.0f)
            return;

        if (m_NextRewardAnimation >= 0 && m_NextRewardAnimation < m_RewardPanels.Count)
        {
            m_RewardPanels[m_NextRewardAnimation].Open();
            m_NextRewardAnimation++;

            // 0.25 s between panel openings, then a 0.5 s pause before counting begins.
            if (m_NextRewardAnimation < m_RewardPanels.Count)
                m_NextRewardTimer = 0.25f;
            else
			{
				// More than one panel means Total plus at least one reward, so there is something
				// to count.
				if(m_RewardPanels.Count > 1)
					SoundManager.Instance.OnStartCredits ();
                m_NextRewardTimer = 0.5f;
			}
        }
        else if (m_NextRewardAnimation == m_RewardPanels.Count)
        {
            int numCreditsAdded = 0;
            // Skips Total and takes one credit from the first panel that still has some, so
            // exactly one credit moves per frame; with rewards of 25 and 10, Total rises by 35
            // over 35 frames.
            for (int j = 0; j < m_RewardPanels.Count - 1; j++)
            {
                if (m_RewardPanels[j].GetCredits() > 0)
                {
                    m_RewardPanels[j].SetCredits(m_RewardPanels[j].GetCredits() - 1);
                    numCreditsAdded++;
                    break;
                }
            }

            if (numCreditsAdded > 0)
            {
                RewardPanel reward = m_RewardPanels[m_RewardPanels.Count - 1];
                reward.SetCredits(reward.GetCredits() + numCreditsAdded);
            }
            else
            {
				// Nothing left to move, so the counting sound stops and the button step follows
				// 0.1 s later.
				if(m_RewardPanels.Count > 1)
					SoundManager.Instance.OnStopCredits ();
                m_NextRewardAnimation++;
                m_NextRewardTimer = 0.1f;
            }
        }
        else if (m_NextRewardAnimation == m_RewardPanels.Count + 1)
        {
			SoundManager.Instance.OnPlayButton ();
            NextLevelButton.SetWinPrize(GameInfo.Instance.CanUnlockNewSkin());
            NextLevelButton.SetInteractable(true);
            m_NextRewardAnimation++;
        }
    }

    public void OnNextLevelButtonClick()
    {
        MusicManager.Instance.OnUnpause(2.0f);

        // Order of preference: skin unlock, a one-time rate prompt from puzzle index 30, an ad,
        // then the next puzzle.
        if (GameInfo.Instance.CanUnlockNewSkin())
            SkinUnlockPanel.Open(GameInfo.Instance.GetNextSkinIndexToUnlock());
        else if (GameInfo.Instance.GetCurrentPuzzleIndex() >= 30 && !GameInfo.Instance.GetHasRated())
        {
            RatePanel.Open();
            GameInfo.Instance.SetHasRated(true);
        }
        else if (GameInfo.Instance.ShouldShowAd())
            GamePanel.GetPuzzleManager().OnShowAd();
        else
            GamePanel.GetPuzzleManager().OnNextPuzzle(false);

		SoundManager.Instance.OnEndGamePanelClose ();
        Animator.Play("EndGamePanelClose");
        NextLevelButton.SetInteractable(false);

        for (int j = 0; j < m_RewardPanels.Count; j++)
        {
            // Staggered closing: delays of 0.1 s, 0.2 s, 0.3 s and so on.
            m_RewardPanels[j].Close((j * 0.1f) + 0.1f);
        }
    }

    /// <summary>
    /// Expected to be called at the end of the close animation to hide the panel.
    /// </summary>
    public void OnAnimationEnd()
    {
        gameObject.SetActive(false);
    }
}
