/*
 * Builds the scrolling list of unlocked skins, one SkinElement per skin stacked downward by row
 * height. The whole panel is hidden when fewer than two skins are unlocked. On enable it refreshes
 * the active markers and scrolls the active skin into view.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkinPanel : MonoBehaviour
{
    public GameObject SkinElementPrefab;
    public RectTransform Content;
    public HorizontalSlidePanel HorizontalSlidePanel;
    public NestedScrollRect ScrollView;

    private List<SkinElement> m_SkinElements = new List<SkinElement>();

    public void Awake()
    {
        RepopulateSkins();
    }

    public void RepopulateSkins()
    {
        // Rows are destroyed and rebuilt on every call, so calling this again after an unlock adds
        // the new skin.
        for (int j = 0; j < m_SkinElements.Count; ++j)
        {
            Destroy(m_SkinElements[j].gameObject);
        }
        m_SkinElements.Clear();

        GameInfo gameInfo = GameInfo.Instance;
        List<Skin> skins = gameInfo.Skins;
        int count = 0;

        for (int j = 0; j < skins.Count; ++j)
        {
            if (gameInfo.HasUnlockedSkin(j))
            {
                AddSkin(j);
                ++count;
            }
        }

        // Content height is the row count times the first row's height, for example 5 rows of 120
        // give 600.
        Content.sizeDelta = new Vector2(Content.sizeDelta.x, count * m_SkinElements[0].transform.GetComponent<RectTransform>().sizeDelta.y);

        gameObject.SetActive(m_SkinElements.Count > 1);
        HorizontalSlidePanel.Refresh();
    }

    public void OnEnable()
    {
        UpdateActive();

        int lastSkinIndex = GameInfo.Instance.GetLastUnlockedSkinIndex();

        float normalizedSkinDelta = 0.0f;
        // Each skin spans 1 / (lastIndex - 1) of the scroll range. With last index 5 and active
        // index 3, the position is 1 - (2.5 * 0.25) = 0.375, where 1 is the top. A last index of 1
        // or below gives a delta of 0, which keeps the list at the top.
        if (lastSkinIndex > 1)
        {
            normalizedSkinDelta = 1.0f / (lastSkinIndex - 1);
        }

        float normalizedActivePosition = (GameInfo.Instance.GetActiveSkinIndex() - 0.5f) * normalizedSkinDelta;
        normalizedActivePosition = Mathf.Clamp01(1.0f - normalizedActivePosition);

        ScrollView.verticalNormalizedPosition = normalizedActivePosition;
    }

    public void UpdateActive()
    {
        for (int j = 0; j < m_SkinElements.Count; ++j)
        {
            m_SkinElements[j].UpdateActive();
        }
    }

    private void AddSkin(int skinIndex)
    {
        SkinElement skinElement = Instantiate(SkinElementPrefab).GetComponent<SkinElement>();

        float y = skinElement.transform.GetComponent<RectTransform>().sizeDelta.y;
        skinElement.transform.SetParent(Content, false);
        // The count before adding places each row one height below the previous one, so the third
        // row sits at -2 * height.
        skinElement.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, -y * m_SkinElements.Count);
        skinElement.SetupSkin(this, skinIndex);

        m_SkinElements.Add(skinElement);
    }
}
