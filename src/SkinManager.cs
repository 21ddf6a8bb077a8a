using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the active skin and tells every registered element when it changes. GameInfo sets the
/// active skin once it has loaded the player's choice; until then GetActiveSkin is null.
/// </summary>
public class SkinManager : MonoBehaviour
{
    public static SkinManager Instance { get { return m_Instance; } }

    private List<ISkinnedElement> m_Elements = new List<ISkinnedElement>();
    private Skin m_ActiveSkin;

    /// <summary>
    /// An element registered while a skin is active takes it at once.
    /// </summary>
    public void Register(ISkinnedElement element)
    {
        if (!m_Elements.Contains(element))
        {
            m_Elements.Add(element);
        }

        if (m_ActiveSkin != null)
        {
            element.OnSkinChanged(m_ActiveSkin);
        }
    }

    public void Unregister(ISkinnedElement element)
    {
        m_Elements.Remove(element);
    }

    public Skin GetActiveSkin()
    {
        return m_ActiveSkin;
    }

    /// <summary>
    /// Every registered element recolours. A copy of the list is walked, so elements may register
    /// or unregister while they are told.
    /// </summary>
    public void SetActiveSkin(Skin skin)
    {
        m_ActiveSkin = skin;

        List<ISkinnedElement> elements = new List<ISkinnedElement>(m_Elements);
        for (int i = 0; i < elements.Count; ++i)
        {
            elements[i].OnSkinChanged(skin);
        }
    }

    static SkinManager m_Instance;
    /// <summary>
    /// The last instance to wake wins. Instance is null until then.
    /// </summary>
    void Awake()
    {
        m_Instance = this;
    }
}
