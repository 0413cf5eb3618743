using UnityEngine;

/// <summary>
/// Persists one queued candy box as a level stored under a save key built from its queue priority.
/// </summary>
public class QueuedCandyBox
{
	private const string SAVE_KEY_BASE = "QueuedCandyBox::";
	private const string SAVE_KEY_LEVEL = "Level";

	private string m_save_key_level;

	/// <summary>
	/// Loads from save; a missing or non-positive level leaves Definition null.
	/// </summary>
	public QueuedCandyBox(int priority)
	{
		cache_save_keys(priority);

		if (Level <= 0)
		{
			return;
		}

		Definition = CandyManager.get_definition(Level);

		if (Definition == null)
		{
			Log.error("No candy found for {0}", Level);
			return;
		}
	}

	public QueuedCandyBox(CandyDefinition definition, int priority)
	{
		Definition = definition;
		reset(priority);
	}

	public CandyDefinition Definition { get; private set; }

	// CANDY_TYPE
	public CandyType CandyType { get { return CandyType.Default; } }

	public int Level { get { return SaveSystem.get_int(m_save_key_level, 0); } }

	public void destroy()
	{
		SaveSystem.delete_key(m_save_key_level, SaveKeyType.Other);
	}

	public void reset(int priority)
	{
		cache_save_keys(priority);

		if (Definition != null)
		{
			SaveSystem.set_int(m_save_key_level, Definition.Level);
		}
	}

	private void cache_save_keys(int priority)
	{
		// Priority 3 gives "QueuedCandyBox::03Level"; two-digit padding keeps keys aligned up to
		// priority 99.
		string base_key = SAVE_KEY_BASE + priority.ToString("00");

		m_save_key_level = base_key + SAVE_KEY_LEVEL;
	}
}
