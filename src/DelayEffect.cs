/// <summary>
/// Queued effect that keeps running until its elapsed time reaches the delay.
/// </summary>
public class DelayEffect : Effect
{
    float	m_Delay;
    public DelayEffect(float delay)
    {
        m_Delay = delay;
    }

    public override bool OnUpdate(Board board, float time)
    {
        return (time < m_Delay);
    }
}
