using UnityEngine;
using System;
using System.Collections.Generic;
public partial class BubbleManager : MonoBehaviour, ISkinnedElement
{
    public Material ShadowMaterial;
    public BubbleCategory[] BubbleCategories;
    public RectTransform CanvasTransform;
#region "Singleton"
    static BubbleManager m_Instance;
    public static BubbleManager Instance { get { return m_Instance; } }
#endregion
    List<Bubble> m_Bubbles = new List<Bubble>();
    float m_BubbleTime;

    /// <summary>
    /// Runs before any spawner's Awake can call PregenerateBubbles; Instance is null until this has
    /// run, and the last BubbleManager to wake wins.
    /// </summary>
    void Awake()
    {
        m_Instance = this;
        SkinManager skinManager = SkinManager.Instance;
        if (skinManager != null)
            skinManager.Register(this);

        // Percentages 0 to 1 spawn every category's full NumBubbles at once, and with no pool each
        // one is instantiated.
        SpawnBubbles(BubbleCategories, m_Bubbles, null, CanvasTransform, Vector2.zero, 0f, 1f);
    }

    /// <summary>
    /// Pregenerate bubbles from the provided list of categories and adds them to the provided pool.
    /// </summary>
    public void PregenerateBubbles(BubbleCategory[] spawnSpecs, List<Bubble> pool)
    {
        // SpawnBubble only toggles bubbles taken from a pool, so each one made here is despawned
        // into the pool, hidden until it is spawned.
        for (int i = 0; i < spawnSpecs.Length; ++i)
        {
            BubbleCategory category = spawnSpecs[i];
            for (int j = 0; j < category.NumBubbles; ++j)
            {
                Bubble bubble = SpawnBubble(category, null);
                DespawnBubble(bubble, pool);
            }
        }
    }

    /// <summary>
    /// From a given list of categories, spawn out bubbles and add them to the list provided.
    /// If a pool is provided the bubbles will be taken from the pool instead of being
    /// instantiated. The "percentage" count determines how many bubbles to spawn, this is
    /// so the bubbles can be spawned over time.
    /// </summary>
    public void SpawnBubbles(
        BubbleCategory[] spawnSpecs, List<Bubble> bubbles, List<Bubble> pool, RectTransform parentTransform,
        Vector2 offset, float oldPercentage, float newPercentage)
    {
        Vector2 minCorner, maxCorner;
        GetMinMaxCorners(parentTransform, out minCorner, out maxCorner);
        minCorner += offset;
        maxCorner += offset;
        for (int i = 0; i < spawnSpecs.Length; ++i)
        {
            BubbleCategory category = spawnSpecs[i];
            // Truncation makes consecutive calls cover disjoint, contiguous index ranges, so
            // calling with growing percentages spawns each bubble once in total. Example:
            // NumBubbles 10, 0.25 to 0.5 spawns indices 2 to 4.
            int oldBubbleCount = (int)(oldPercentage * category.NumBubbles);
            int newBubbleCount = (int)(newPercentage * category.NumBubbles);
            for (int j = oldBubbleCount; j < newBubbleCount && j < category.NumBubbles; ++j)
            {
                // An empty pool ends only this category; later categories still try, and
                // SpawnBubble never instantiates while the pool holds a matching bubble.
                if (pool != null && pool.Count == 0)
                    break;
                Bubble bubble = SpawnBubble(category, pool);
                InitializeBubble(ref bubble, minCorner, maxCorner);
                // InitializeBubble places the bubble just below the bottom edge; this overrides y
                // so the initial batch is spread over the whole height instead of arriving
                // together.
                bubble.RectTransform.anchoredPosition = new Vector2(bubble.RectTransform.anchoredPosition.x,
                                                                    UnityEngine.Random.Range(minCorner.y, maxCorner.y));
                bubbles.Add(bubble);
            }
        }
    }

    /// <summary>
    /// Spawn a bubble by either taking from the bubble pool or instantiating it.
    /// </summary>
    Bubble SpawnBubble(BubbleCategory category, List<Bubble> pool)
    {
        if (pool != null)
        {
            // Takes the first pooled bubble whose Category is this same instance; categories are
            // compared by reference.
            for (int i = 0; i < pool.Count; ++i)
            {
                if (pool[i].Category == category)
                {
                    Bubble poolBubble = pool[i];
                    SetBubbleActive(poolBubble, true);
                    pool.RemoveAt(i);
                    return poolBubble;
                }
            }
        }

        Bubble bubble = new Bubble();
        GameObject spawnedBubbleGo = GameObject.Instantiate(category.Prefab);
        RectTransform spawnedBubble = spawnedBubbleGo.GetComponent<RectTransform>();
        spawnedBubble.SetParent(transform, false);
        bubble.Category = category;
        bubble.RectTransform = spawnedBubble;
        // The shadow is reparented to the shadow layer so it draws beneath all bubbles; from then
        // on it no longer follows the bubble and has to be repositioned every frame.
        if (spawnedBubble.childCount > 0)
        {
            // Assumes there's a shadow for this bubble - will fail if not.
            bubble.ShadowTransform = (RectTransform)spawnedBubble.GetChild(0);
            bubble.ShadowTransform.SetParent(CanvasManager.Instance.ShadowsLayer);
        }
        return bubble;
    }

    /// <summary>
    /// Deactivate and add the bubble to the provided pool.
    /// </summary>
    void DespawnBubble(Bubble bubble, List<Bubble> pool)
    {
        SetBubbleActive(bubble, false);
        pool.Add(bubble);
    }

    /// <summary>
    /// Turn the different parts (bubble and shadow) on or off based on the active flag.
    /// </summary>
    static void SetBubbleActive(Bubble bubble, bool active)
    {
        bubble.RectTransform.gameObject.SetActive(active);
        if (bubble.ShadowTransform)
            bubble.ShadowTransform.gameObject.SetActive(active);
    }

    /// <summary>
    /// Reset the state of a bubble.
    /// </summary>
    void InitializeBubble(ref Bubble bubble, Vector2 minCorner, Vector2 maxCorner)
    {
        BubbleCategory category = bubble.Category;
        bubble.X = UnityEngine.Random.Range(minCorner.x, maxCorner.x);
        bubble.RectTransform.anchoredPosition = new Vector2(bubble.X, -bubble.RectTransform.sizeDelta.y);
        if (bubble.ShadowTransform != null)
            bubble.ShadowTransform.anchoredPosition = bubble.RectTransform.anchoredPosition;
        // The random phase offset of up to 2π keeps bubbles from swaying in sync.
        bubble.CreationTime = m_BubbleTime + UnityEngine.Random.Range(0f, Mathf.PI * 2);
        bubble.SinAmplitude = UnityEngine.Random.Range(category.SinAmplitude.x, category.SinAmplitude.y);
        bubble.SinSpeed = UnityEngine.Random.Range(category.SinSpeed.x, category.SinSpeed.y);
        bubble.UpwardSpeed = UnityEngine.Random.Range(category.UpwardSpeed.x, category.UpwardSpeed.y);
    }

    protected void OnDestroy()
    {
        SkinManager skinManager = SkinManager.Instance;
        if (skinManager != null)
            skinManager.Unregister(this);
    }

    public void OnSkinChanged(Skin skin)
    {
        ShadowMaterial.SetColor("_ColorTop", skin.ShadowColorTop);
        ShadowMaterial.SetColor("_ColorBot", skin.ShadowColorBot);
    }

    static Vector3[] m_WorldCorners = new Vector3[4];

    static float GetTimeFactor()
    {
        // Slows bubbles while the darkener is up: alpha 1 gives a factor of 0.35, alpha 0 gives 1.
        return 1f - Mathf.Clamp01(CanvasManager.Instance.GetDarkenerAlpha()) * .65f;
    }

    void Update()
    {
        m_BubbleTime += Time.deltaTime * GetTimeFactor();
        UpdateBubbles(m_Bubbles, null, CanvasTransform);
    }

#warning: If parentTransform is not the CanvasTransform the bubbles might break as the shadows aren't accounted for.
    public void UpdateBubbles(List<Bubble> bubbles, List<Bubble> pool, RectTransform parentTransform)
    {
        Vector2 minCorner = Vector2.zero, maxCorner = Vector2.zero;
        if (parentTransform != null)
            GetMinMaxCorners(parentTransform, out minCorner, out maxCorner);
        float deltaTime = Time.deltaTime * GetTimeFactor();
        for (int i = 0; i < bubbles.Count; ++i)
        {
            bool stateChanged = false;
            Bubble bubble = bubbles[i];
            Vector2 pos = bubble.RectTransform.anchoredPosition;
            // Only the local copy is changed here; the change reaches the list through the
            // stateChanged write-back below.
            if (bubble.Category.Acceleration > 0f)
            {
                bubble.UpwardSpeed += deltaTime * bubble.Category.Acceleration;
                stateChanged = true;
            }
            pos.y += deltaTime * bubble.UpwardSpeed;
            // Anchored y grows upward, so a bubble is recycled once it has risen a full bubble
            // height past the canvas height.
            if (pos.y > CanvasTransform.sizeDelta.y + bubble.RectTransform.sizeDelta.y)
            {
                // Bubble rose out of view completely, either despawn it or reset it
                // at the bottom.
                if (parentTransform != null)
                {
                    InitializeBubble(ref bubble, minCorner, maxCorner);
                    stateChanged = true;
                    pos = bubble.RectTransform.anchoredPosition;
                }
                else
                {
                    DespawnBubble(bubbles[i], pool);
                    // Decrementing i keeps the loop from skipping the element that shifts into the
                    // removed slot.
                    bubbles.RemoveAt(i--);
                    continue;
                }
            }

            float sway = Mathf.Sin((m_BubbleTime - bubble.CreationTime) * bubble.SinSpeed) * bubble.SinAmplitude;
            pos.x = bubble.X + sway;
            bubble.RectTransform.anchoredPosition = pos;

#warning: this assumes that the shadow is never transformed by anything other than the bubble - e.g. bubbles have to be children of the parentTransform.
            if (bubble.ShadowTransform != null)
                bubble.ShadowTransform.position = bubble.RectTransform.position;

            if (stateChanged)
                bubbles[i] = bubble;
        }
    }

    public void DespawnBubbles(List<Bubble> bubbles, List<Bubble> pool)
    {
        for (int i = 0; i < bubbles.Count; ++i)
            DespawnBubble(bubbles[i], pool);
        bubbles.Clear();
    }
}
[Serializable]
public class BubbleCategory
{
    public GameObject Prefab;
    public Vector2 SinAmplitude;
    public Vector2 SinSpeed;
    public Vector2 UpwardSpeed;
    public float Acceleration;
    public int NumBubbles;
}
