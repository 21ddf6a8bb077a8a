/*
 * Opening activates the panel; closing plays an animation and leaves deactivation to
 * OnAnimationEnd.
 */
using UnityEngine;

public class NoAdsPanel : MonoBehaviour {
	public Animator Animator;

	public NoAdsPanel() {

	}

	public void Open() {
		gameObject.SetActive(true);
	}

	public void Close(){
		// The panel stays active until OnAnimationEnd runs.
		Animator.Play("CreditsPanelClose");
	}

	public void OnAnimationEnd() {
		gameObject.SetActive(false);
	}
}
