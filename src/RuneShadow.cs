/*
 * Places, stretches and fades a drop shadow under one rune. Initialize binds the rune, and
 * UpdateShadow takes a position and a relative height each time it runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class RuneShadow : MonoBehaviour
{
    public CanvasGroup     CanvasGroup;
    public Image           ShadowImage;

    private Rune m_Rune;

    public void Initialize( Board board, Rune rune )
    {
        m_Rune = rune;
    }

    public void MoveToLayer( Transform layer )
    {
        transform.SetParent( layer, worldPositionStays: true );
        transform.SetAsFirstSibling();
    }

    public void UpdateShadow( Vector2 position, float relativeHeight )
    {
        // Enable/Disable
        if( relativeHeight < 0.01f )
        {
            ShadowImage.enabled = false;
        }
        else
        {
            ShadowImage.enabled = ( m_Rune.GetRuneType() != RuneType.None && m_Rune.CanMoveRune() );
        }

        // Size and Position
        RectTransform runeRT = m_Rune.transform as RectTransform;
        RectTransform shadowRT = transform as RectTransform;

        shadowRT.anchoredPosition = position;

        // Dimension 1 stretches by the rune's height and any other dimension by its width, each
        // divided by 90, so a size of 180 gives a y scale of 2.
        if( m_Rune.GetDimension() == 1 )
            transform.localScale = new Vector3( 1, runeRT.sizeDelta.y / 90.0f, 1 );
        else
            transform.localScale = new Vector3( 1, runeRT.sizeDelta.x / 90.0f, 1 );

        transform.localEulerAngles = new Vector3( 0.0f, 0.0f, m_Rune.GetDimension() == 0 ? 90.0f : 0.0f ) 
            + m_Rune.transform.localEulerAngles;

        // Alpha rises from 0 at height 0 to 0.75 at height 0.5, then falls to 0.5 at height 1. For
        // example, height 0.25 gives 0.5 × 0.875 = 0.4375.
        CanvasGroup.alpha = Mathf.Lerp( 0.0f, Mathf.Lerp( 1.0f, 0.5f, relativeHeight ), Mathf.Clamp01( relativeHeight * 2.0f ) );
    }
}
