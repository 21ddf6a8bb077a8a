/*
 * Runs queued effects one at a time in the order they were queued. Update adds frame time to the
 * current effect's timer, except while the board is paused. The effect stays current while its
 * OnUpdate returns true. When OnUpdate returns false, the next pending effect is activated, its
 * timer is reset, and it is updated at once. As a result, effects that end immediately all run
 * within one frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectManager
{
    List<Effect>			m_PendingEffects = new List<Effect>();
    Effect					m_CurrentEffect;
    float					m_Timer;
		
    public EffectManager()
    {
    }

    public bool IsPlayingFX()
    {
        return (m_CurrentEffect != null || m_PendingEffects.Count > 0);
    }

    public void Update(Board board)
    {
        bool doneThisFrame = false;
        if (m_CurrentEffect != null)
        {
            if (!board.IsPaused())
            {
                m_Timer += Time.deltaTime;
            }
            doneThisFrame = m_CurrentEffect.OnUpdate(board, m_Timer);
        }

        while (!doneThisFrame)
        {
            if (m_PendingEffects.Count > 0)
            {
                m_CurrentEffect = m_PendingEffects[0];
                m_PendingEffects.RemoveAt(0);
                m_CurrentEffect.OnActivate(board, this);
                m_Timer = 0.0f;
                // A new effect gets its first update with a time of 0 in the same frame it is
                // activated.
                doneThisFrame = m_CurrentEffect.OnUpdate(board, m_Timer);
            }
            else
            {
                m_CurrentEffect = null;
                doneThisFrame = true;
            }
        }
    }

    public void Queue(Effect effect)
    {
        m_PendingEffects.Add(effect);
    }

    public void RemoveEffectsOfType<T>()
    {
        for (int i = 0; i < m_PendingEffects.Count; ++i)
        {
            if (m_PendingEffects[i] is T)
            {
                // Only pending effects are removed, and the current one keeps running.
                // Decrementing i makes the loop recheck the element that shifted into the removed
                // slot.
                m_PendingEffects.RemoveAt(i--);
            }
        }
    }
}
