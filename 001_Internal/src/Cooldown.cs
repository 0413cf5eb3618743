/// <summary>
/// Cooldown whose reset time is kept in SaveSystem under the given key, so a running cooldown
/// survives restarts; a missing key reads as 0, meaning inactive.
/// </summary>
public class Cooldown : CooldownBase
{
    private string m_save_key_time_reset;

    public Cooldown(string save_key_time_reset)
    {
        this.m_save_key_time_reset = save_key_time_reset;
    }

    public override double TimeReset
    {
        get
        {
            return SaveSystem.get_double(this.m_save_key_time_reset, 0.0);
        }
        protected set
        {
            SaveSystem.set_double(this.m_save_key_time_reset, value);
        }
    }
}
