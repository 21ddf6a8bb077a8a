/*
 * Drives a button's press animation through two Animator bools, "Interactable" and "ButtonDown",
 * in response to pointer events, and plays the shared button sounds through SoundManager. A press
 * shows the down state only while the button is both interactable and enabled. Dragging off and
 * back onto the pressed button clears and restores that state, and pointer up always clears it.
 * SetInteractable checks the GamePanel found in the scene, so buttons under that panel stay inert
 * while its UI is hidden. Subclasses supply OnClick, which runs on a click that passes the same
 * checks.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Base class for all buttons that animates a button when pressed.
/// </summary>
public abstract class BaseButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public Animator Animator;
    private GamePanel m_GamePanel;
    private bool m_IsInteractable;
    /// <summary>
    /// Separate from interactability: it blocks input without touching the Animator's
    /// "Interactable" parameter, so the button keeps its look.
    /// </summary>
    private bool m_Enabled = true;

    /// <summary>
    /// Called when this button is clicked.
    /// </summary>
    public abstract void OnClick();

    private void Awake()
    {
        // Every button starts inert and released until something calls SetInteractable(true);
        // Animator must already be assigned here, because both internal setters use it.
        SetInteractableInternal(false);
        SetButtonDownInternal(false);
    }

    public virtual void SetInteractable(bool interactable)
    {
        if (m_GamePanel == null)
        {
            // The lookup result is cached; a null result is looked up again on the next call.
            m_GamePanel = FindObjectOfType<GamePanel>();
        }

        // Only requests to enable are overridden: a button under the panel's transform while
        // IsUIVisible is false is forced off. For example, SetInteractable(true) while the UI is
        // hidden leaves it inert. Buttons outside the panel are not affected.
        if (interactable && m_GamePanel != null && transform.IsChildOf(m_GamePanel.transform) && !m_GamePanel.IsUIVisible())
        {
            interactable = false;
        }
        SetInteractableInternal(interactable);
    }

    public virtual void SetButtonEnabled(bool enabled)
    {
        m_Enabled = enabled;
    }

    public void OnPointerDown(PointerEventData data)
    {
        if (m_IsInteractable && m_Enabled)
        {
            OnButtonDownSFX();
            SetButtonDownInternal(true);
        }
    }

    public void OnPointerUp(PointerEventData data)
    {
        // Released unconditionally, so the down animation clears even if the button was disabled
        // during the press.
        SetButtonDownInternal(false);
    }

    public void OnPointerEnter(PointerEventData data)
    {
        // pointerPress equals this object only when the press began here, so hovering over the
        // button without pressing it does not show the down state.
        if (m_IsInteractable && m_Enabled && data.pointerPress == gameObject)
        {
            SetButtonDownInternal(true);
        }
    }

    public void OnPointerExit(PointerEventData data)
    {
        if (m_IsInteractable && m_Enabled && data.pointerPress == gameObject)
        {
            SetButtonDownInternal(false);
        }
    }

    public void OnPointerClick(PointerEventData data)
    {
        if (m_IsInteractable && m_Enabled)
        {
            // The action fires on the click event, not on pointer down or pointer up.
            OnButtonUpSFX();
            OnClick();
        }
    }

    protected virtual void OnButtonDownSFX()
    {
        SoundManager.Instance.OnButtonDown();
    }

    protected virtual void OnButtonUpSFX()
    {
        SoundManager.Instance.OnButtonUp();
    }

    private void SetInteractableInternal(bool interactable)
    {
        Animator.SetBool("Interactable", interactable);
        m_IsInteractable = interactable;
    }

    private void SetButtonDownInternal(bool buttonDown)
    {
        Animator.SetBool("ButtonDown", buttonDown);
    }
}
