using UnityEngine;

/// <summary>
/// An integer that is never held plainly in memory or in PlayerPrefs: it is kept XORed with a random
/// mask and decoded on each read. load takes the saved pair, or the default when none was saved.
/// </summary>
public class SimpleEncodedInt
{
    private const string SAVE_KEY_VALUE = "SimpleEncodedIntValue::";

    private const string SAVE_KEY_MASK = "SimpleEncodedIntMask::";

    private int m_encoded_value = 0;

    private int m_mask = 0;

    /// <summary>
    /// Masks come from a generator of their own, so encoding leaves the game's random sequence alone.
    /// </summary>
    private static readonly System.Random s_mask_random = new System.Random();

    public SimpleEncodedInt()
    {
    }

    public int Value
    {
        get
        {
            int value = m_encoded_value ^ m_mask;
            // Each read re-masks the value, so its encoded form in memory does not stay the same.
            set_value(value);
            return value;
        }
    }

    public void load(string save_key_id, int default_value)
    {
        if (!PlayerPrefs.HasKey(SAVE_KEY_VALUE + save_key_id) || !PlayerPrefs.HasKey(SAVE_KEY_MASK + save_key_id))
        {
            set_value(default_value);
            return;
        }

        m_encoded_value = PlayerPrefs.GetInt(SAVE_KEY_VALUE + save_key_id, 0);
        m_mask = PlayerPrefs.GetInt(SAVE_KEY_MASK + save_key_id, 0);
    }

    public void save(string save_key_id)
    {
        PlayerPrefs.SetInt(SAVE_KEY_VALUE + save_key_id, m_encoded_value);
        PlayerPrefs.SetInt(SAVE_KEY_MASK + save_key_id, m_mask);
    }

    private void set_value(int value)
    {
        m_mask = s_mask_random.Next(int.MinValue, int.MaxValue);
        m_encoded_value = value ^ m_mask;
    }
}
