/// <summary>
/// Base effect: it does nothing when activated and ends on its first update.
/// </summary>
public abstract class Effect
{
    protected Effect()
    {
    }

    public virtual void OnActivate(Board board, EffectManager effectManager)
    {
    }

    public virtual bool OnUpdate(Board board, float time)
    {
        return (false);
    }
}
