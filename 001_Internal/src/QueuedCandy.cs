/*
 * Persists one queued candy as a level and a source under save keys that cache_save_keys builds
 * for its queue index, and rebuilds its definition from the saved level. QueueManager moves
 * entries by calling cache_values on all of them first and then set_priority with each new index.
 */
using UnityEngine;

public class QueuedCandy : QueuedObject
{
    private const string SAVE_KEY_BASE = "QueuedCandy::";
    private const string SAVE_KEY_IS_PATCH_REQUIRED = "QueuedCandy::IsPatchRequired";

    private CandySource m_cached_source = CandySource.Invalid;
    private int m_cached_level = 0;

    private string m_save_key_level;
    private string m_save_key_source;

    /// <summary>
    /// Stored under SAVE_KEY_IS_PATCH_REQUIRED; while it is false, cache_save_keys copies levels
    /// from two-digit decimal keys.
    /// </summary>
    public static bool IsPatchComplete { get { return SaveSystem.get_bool(SAVE_KEY_IS_PATCH_REQUIRED, false); } set { SaveSystem.set_bool(SAVE_KEY_IS_PATCH_REQUIRED, value); } }
    
    public CandyDefinition Definition { get; private set; }
    public CandyType CandyType { get { return CandyType.Default; } }
    public int Level { get { return SaveSystem.get_int(m_save_key_level, 0); } private set { SaveSystem.set_int(m_save_key_level, value); } }
    public CandySource Source { get { return SaveSystem.get_enum(m_save_key_source, CandySource.Invalid); } private set { SaveSystem.set_enum(m_save_key_source, value); } }
    protected override string SaveKeyBase { get { return SAVE_KEY_BASE; } }

    public QueuedCandy(int priority) : base()
    {
        cache_save_keys(priority);
        // A level of zero means nothing is saved at this index, so Definition stays null and setup
        // drops the entry.
        if (Level > 0) Definition = CandyManager.get_definition(Level);
    }

    /// <summary>
    /// Chains to the index constructor first, so the save keys exist before Level and Source are
    /// written here.
    /// </summary>
    public QueuedCandy(CandyDefinition definition, int priority, CandySource source) : this(priority)
    {
        Definition = definition;
        Level = definition != null ? definition.Level : 0;
        Source = source;
    }

    public override void cache_values()
    {
        m_cached_level = Level;
        m_cached_source = Source;
    }

    public override void set_priority(int priority)
    {
        // Does nothing unless cache_values found a valid level and source. The cache is cleared
        // after writing, so each cache_values call allows one move.
        if(m_cached_level == 0 || m_cached_source == CandySource.Invalid) return;
        cache_save_keys(priority);

        Level = m_cached_level;
        Source = m_cached_source;
        m_cached_level = 0;
        m_cached_source = CandySource.Invalid;
    }

    protected override void cache_save_keys(int priority)
    {
        base.cache_save_keys(priority); //the old Hex save keys

        string key = SaveKeyBase + Hex;
        m_save_key_level = key + "Level";
        m_save_key_source = key + "CandySource";

        //handle patching, if not yet patched
        if(IsPatchComplete) return;
        // For priority 5 this reads QueuedCandy::05Level and copies it to the new level key.
        string old_key_level = string.Format("{0}{1}{2}", SaveKeyBase, priority.ToString("00"), "Level");
        SaveSystem.patch_int(old_key_level, m_save_key_level, SavePatchType.CopyOld);
    }
}
