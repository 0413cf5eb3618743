/*
 * Persists one queued egg as an egg type and a source under save keys that cache_save_keys builds
 * for its queue index, and resolves its definition from the saved type. It uses the same
 * cache_values then set_priority sequence as queued candies, without key patching.
 */
using UnityEngine;

public class QueuedEgg : QueuedObject
{
    private const string SAVE_KEY_BASE = "QueuedEgg::";

    private EggSource m_cached_egg_source = EggSource.Invalid;
    private EggType m_cached_egg_type = EggType.Invalid;

    private string m_save_key_egg_type;
    private string m_save_key_egg_source;

    public EggDefinition Definition { get; private set; }
    public EggSource Source { get { return SaveSystem.get_enum(m_save_key_egg_source, EggSource.Invalid); } 
        private set { SaveSystem.set_enum(m_save_key_egg_source, value); } }
    public EggType EggType { get { return SaveSystem.get_enum(m_save_key_egg_type, EggType.Invalid); }
        private set { SaveSystem.set_enum(m_save_key_egg_type, value); } }
    protected override string SaveKeyBase { get { return SAVE_KEY_BASE; } }

    public QueuedEgg(int priority) : base()
    {
        cache_save_keys(priority);
        // An Invalid saved type means the slot is empty; Definition stays null and setup skips the
        // entry.
        if (EggType != EggType.Invalid) Definition = EggManager.get_definition(EggType);
    }

    public QueuedEgg(EggDefinition definition, int priority, EggSource source) : this(priority)
    {
        Definition = definition;
        EggType = definition != null ? definition.EggType : EggType.Invalid;
        Source = source;
    }

    public override void cache_values()
    {
        m_cached_egg_type = EggType;
        m_cached_egg_source = Source;
    }

    public override void set_priority(int priority)
    {
        // Skips entries that lack a valid cached type or source. Clearing the cache afterwards
        // makes each cache_values call good for one move.
        if (m_cached_egg_type == EggType.Invalid || m_cached_egg_source == EggSource.Invalid) return;
        cache_save_keys(priority);

        EggType = m_cached_egg_type;
        Source = m_cached_egg_source;
        m_cached_egg_type = EggType.Invalid;
        m_cached_egg_source = EggSource.Invalid;
    }

    protected override void cache_save_keys(int priority)
    {
        base.cache_save_keys(priority);

        string key = SaveKeyBase + Hex;
        m_save_key_egg_type = key + "EggType";
        m_save_key_egg_source = key + "EggSource";
    }
}
