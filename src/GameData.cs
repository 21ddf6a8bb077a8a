/*
 * Scene holder for shared prefabs, rune and tile data and a smoothing curve, reached through a
 * static instance.
 */
using UnityEngine;
public class GameData : MonoBehaviour
{
    public RuneSharedData RuneSharedData;
    public TileSharedData TileSharedData;
    public GameObject ConnectorPrefab;
    public GameObject DragFXPrefab;
    public AnimationCurve SmoothCurve;
#region "Singleton"
    static GameData m_Instance;
    public static GameData Instance
    {
        get
        {
            // Before Awake has run, each call searches the scene again and does not cache the
            // result.
            if (m_Instance != null)
                return m_Instance;
            return FindObjectOfType<GameData>();
        }
    }

    void Awake()
    {
        m_Instance = this;
    }
#endregion //"Singleton"
}
