using UnityEngine;

/// <summary>
/// Base of the one-shot effects. The effect's animation ends with an OnAnimationEnd event, and the
/// effect then removes itself.
/// </summary>
public class BaseFX : MonoBehaviour
{
    /// <summary>
    /// Called from the animation event at the end of the effect's clip.
    /// </summary>
    public void OnAnimationEnd()
    {
        OnAnimationEndInternal();
    }

    /// <summary>
    /// Ends the effect by destroying its object. Overrides that add their own work call the base
    /// last.
    /// </summary>
    protected virtual void OnAnimationEndInternal()
    {
        Destroy(gameObject);
    }
}
