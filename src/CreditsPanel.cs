/*
 * Credits overlay that opens by activating itself. Any pointer press plays a press sound and its
 * close animation, and the overlay deactivates when OnAnimationEnd is called.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CreditsPanel : MonoBehaviour, IDragHandler, IPointerDownHandler
{
    public Animator Animator;

    public void Open()
    {
        gameObject.SetActive( true );
    }

    public void OnPointerDown( PointerEventData data )
    {
        SoundManager.Instance.OnButtonPress();
        Animator.Play( "CreditsPanelClose" );
    }

    public void OnDrag( PointerEventData data )
    {
        ;
    }

    public void OnAnimationEnd()
    {
        gameObject.SetActive( false );
    }
}
