/*
 * Queues LongShadow objects whose textures need refreshing and updates each one once after the
 * camera renders; the static Instance is whichever component ran Awake last.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CameraManager : MonoBehaviour
{
    // Singleton
    private static CameraManager m_Instance;
    public static CameraManager Instance { get { return m_Instance; } }
    private void Awake()
    {
        m_Instance = this;
    }

    List<LongShadow> m_UpdateList = new List<LongShadow>();

    // A cookie is scheduled to be updated at the end of this frame
    public void ScheduleTextureUpdate(LongShadow longShadow)
    {
        // Repeat requests before the next pass are ignored, so each shadow updates at most once
        // per pass.
        if (!m_UpdateList.Contains(longShadow))
        {
            m_UpdateList.Add(longShadow);
        }
    }

    // Callback unity event
    protected void OnPostRender()
    {
        UpdateShadows();
    }

    public void UpdateShadows()
    {
        if (m_UpdateList.Count == 0)
            return;

        for (int i = 0; i < m_UpdateList.Count; i++)
        {
            m_UpdateList[i].UpdateTexture();
        }
        // Emptied after the pass so the next frame starts with no pending shadows.
        m_UpdateList.Clear();
    }

}
