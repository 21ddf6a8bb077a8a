/*
 * A modal hint panel. Open pauses music, hides board hints, activates the panel, turns the menu
 * button into its close button and disables the hint button. Closing reverses these steps and
 * plays a close animation, and the panel is only deactivated when that animation reports its end.
 * On enable it fills in used and total hints and the credit balance.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class HintPanel : MonoBehaviour, IPointerClickHandler, IMenuButtonHandler
{
	public Animator Animator;
	public Image Darkener;
	public MenuButton MenuButton;
	public Text HintsUsedText;
	public GamePanel GamePanel;
	public Board Board;
	public BaseButton SpendCreditsButton;
	public BaseButton WatchAdButton;
	public Text RemainingCreditsText;
	public HintButton HintButton;

	protected void OnEnable()
	{
		string txt = LocalizationManager.Instance.Localize("%GameplayHintsUsed");
		txt = txt.Replace("{usedhints}", GameInfo.Instance.GetActivatedHints().ToString());
		// The total number of hints is the current puzzle's token count.
		txt = txt.Replace("{totalhints}", GamePanel.GetPuzzleManager().GetPuzzleInfo().Tokens.Count.ToString());
		HintsUsedText.text = txt;
		RemainingCreditsText.text = GameInfo.Instance.GetNumCredits().ToString() + "¢";
	}

	public bool OnBackPressed()
	{
		// An inactive panel leaves the back press unhandled by returning false.
		if (!gameObject.activeSelf)
			return false;

		Close();
		return true;
	}

	public float GetDarkenerAlpha()
	{
		if (gameObject.activeInHierarchy)
			return Darkener.color.a / 0.706f;
		return 0f;
	}

	public void Open()
	{
		MusicManager.Instance.OnPause(0.1f, 1f);

		Board.HideHints();
		gameObject.SetActive(true);
		MenuButton.TransformToCloseButton(this);
		HintButton.SetInteractable(false);
	}

	public void Close()
	{
		MenuButton.TransformToMenuButton();
		// The panel stays active after this call until OnAnimationEnd runs.
		OnMenuButtonClicked();
	}

	/// <summary>
	/// Also called by the menu button, which Open turned into this panel's close button.
	/// </summary>
	public void OnMenuButtonClicked()
	{
		MusicManager.Instance.OnUnpause(0.1f);

		Board.ShowHints();
		HintButton.SetInteractable(true);
		Animator.Play("HintPanelClose");		

		SoundManager.Instance.OnButtonPress();
	}

	public Transform GetMenuTransform()
	{
		return transform;
	}

	public void OnAnimationEnd()
	{
		MenuButton.OnMenuClosed();

		gameObject.SetActive(false);
	}

	public void OnPointerClick(PointerEventData data)
	{
		Close();
	}

	public void ShowSpendCreditsButton()
	{
		SpendCreditsButton.SetInteractable(true);
	}

	public void ShowWatchAdButton()
	{
		WatchAdButton.SetInteractable(true);
	}

	public void HideSpendCreditsButton()
	{
		SpendCreditsButton.SetInteractable(false);
	}

	public void HideWatchAdButton()
	{
		WatchAdButton.SetInteractable(false);
	}
}
