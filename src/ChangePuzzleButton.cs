/*
 * Press-and-hold control that steps the displayed puzzle number up or down, as Increment selects,
 * and writes the choice to GameInfo only on release. A press steps once at once. Holding repeats
 * the step after one second and then ever faster.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ChangePuzzleButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler 
{
	public MenuPanel MenuPanel;
    public UndoButton UndoButton;

	/// <summary>
	/// -1 means no press is active, and Update steps only while it holds another value.
	/// </summary>
	int m_DisplayedPuzzleIndex = -1;
    public bool Increment;

    float m_Timer;
    float m_TimerDelay;

    public void SetInteractable( bool value )
    {
        gameObject.SetActive( value);
    }

    public void OnPointerDown( PointerEventData data )
    {
        SoundManager.Instance.OnButtonDown();

        UndoButton.RestoreMissionState();

        m_DisplayedPuzzleIndex = GameInfo.Instance.GetCurrentPuzzleIndex();
        OnChangePuzzleIndex();

        m_TimerDelay = 0.1f;
        m_Timer = 1.0f;
    }

    public void OnPointerUp( PointerEventData data )
    {
        SoundManager.Instance.OnButtonUp();

        GameInfo.Instance.SetCurrentPuzzleIndex( m_DisplayedPuzzleIndex );
        MenuPanel.OnPuzzleIndexChanged();

        m_DisplayedPuzzleIndex = -1;
    }

    public void Update()
    {
        if ( m_DisplayedPuzzleIndex != -1 )
        {
            m_Timer -= Time.deltaTime;
            if ( m_Timer <= 0.0f )
            {
                OnChangePuzzleIndex();

                m_Timer = m_TimerDelay;
                // The repeat interval shrinks 10% per step down to a floor of 0.02 s: 0.1, 0.09,
                // 0.081 and so on.
                m_TimerDelay = Mathf.Max( m_TimerDelay * 0.9f, 0.02f );
            }
        }
    }
    
    void OnChangePuzzleIndex()
    {
        if ( Increment )
        {
            m_DisplayedPuzzleIndex++;
        }
        else
        {
            m_DisplayedPuzzleIndex--;
        }

        // Kept between 0 and the last unlocked puzzle, and the text shows it 1-based.
        m_DisplayedPuzzleIndex = Mathf.Clamp( m_DisplayedPuzzleIndex, 0, GameInfo.Instance.GetLastUnlockedPuzzleIndex() );
        MenuPanel.PuzzleNumberText.text = ( m_DisplayedPuzzleIndex + 1 ).ToString();
    }
}
