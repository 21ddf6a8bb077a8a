/*
 * Spawns a burst of rising bubbles spread over SpawnTime seconds each time SpawnBubbles is called.
 * It draws the bubbles from a pool filled on Awake and returns them to it when they rise out of
 * view or the spawner is disabled, while BubbleManager does the spawning, moving and pooling.
 */
using UnityEngine;
using System.Collections.Generic;
public class BubbleSpawner : MonoBehaviour
{
    public BubbleCategory[] SpawnSpecs;
    public RectTransform ParentTransform;
    public float SpawnTime;
    List<Bubble> m_Pool = new List<Bubble>();
    List<Bubble> m_Bubbles = new List<Bubble>();
    /// <summary>
    /// A negative value means idle; SpawnBubbles sets it to SpawnTime to start a burst.
    /// </summary>
    float m_SpawnTimer = -1f;
    float m_SpawnedAmount;
	
    public void Awake()
    {
        BubbleManager.Instance.PregenerateBubbles(SpawnSpecs, m_Pool);
    }

    public void OnDisable()
    {
        BubbleManager.Instance.DespawnBubbles(m_Bubbles, m_Pool);
    }
    
    public void SpawnBubbles()
    {
        m_SpawnTimer = SpawnTime;
        m_SpawnedAmount = 0;
    }
    
    void Update()
    {
        if (m_SpawnTimer >= 0f)
        {
            m_SpawnTimer -= Time.deltaTime;
            float newSpawnedAmount;
            // Sets the fraction of the burst that should exist by now, e.g. SpawnTime 2 with 1
            // second left gives 0.5; only the bubbles between the old and new fraction are
            // spawned.
            if (m_SpawnTimer < 0f)
                newSpawnedAmount = 1f;
            else
                newSpawnedAmount = 1f - m_SpawnTimer / SpawnTime;
            BubbleManager.Instance.SpawnBubbles(SpawnSpecs, m_Bubbles, m_Pool, 
                                                ParentTransform, Vector2.zero, 
                                                m_SpawnedAmount, newSpawnedAmount);
            m_SpawnedAmount = newSpawnedAmount;
        }

        // With no parent transform, bubbles that rise out of view go back to the pool rather than
        // restarting at the bottom.
        BubbleManager.Instance.UpdateBubbles(m_Bubbles, m_Pool, null);
    }
}
