/// <summary>
/// Cooldown held only in a field, so each new instance starts inactive at 0 and nothing is saved.
/// </summary>
public class CooldownVolatile : CooldownBase
{
    private double m_time_reset;

    public CooldownVolatile()
    {
    }

    public override double TimeReset
    {
        get
        {
            return this.m_time_reset;
        }
        protected set
        {
            this.m_time_reset = value;
        }
    }
}
