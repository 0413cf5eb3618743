/*
 * Serialized definition of one habitat: its sprite names, world object, the animal types it
 * unlocks, and its lineage, category and type. The display name and sort order are derived from
 * the habitat type.
 */
using System;
using UnityEngine;

[Serializable]
public class HabitatDefinition : DefinitionBase
{
    [SerializeField]
    private string m_sprite_name;

    [SerializeField]
    private string m_sprite_name_small;

    [SerializeField]
    private ResourceID m_world_object_id;

    [SerializeField]
    private AnimalType[] m_animal_types_unlocked;

    [HideInInspector]
    [SerializeField]
    private LineageType m_lineage_type = LineageType.Invalid;

    [SerializeField]
    private HabitatCategory m_habitat_category = HabitatCategory.Invalid;

    [SerializeField]
    private HabitatType m_habitat_type = HabitatType.Invalid;

    public AnimalType[] AnimalTypesUnlocked
    {
        get
        {
            return this.m_animal_types_unlocked;
        }
    }

    public override string DisplayName
    {
        get
        {
            // The name comes from a cached table keyed by habitat type, not from a serialized
            // field.
            return StringCache.DISPLAY_NAMES_HABITAT_TYPE[this.m_habitat_type];
        }
    }

    public HabitatCategory HabitatCategory
    {
        get
        {
            return this.m_habitat_category;
        }
    }

    public HabitatType HabitatType
    {
        get
        {
            return this.m_habitat_type;
        }
    }

    public bool IsHabitable
    {
        get
        {
            return this.m_habitat_type.is_habitable();
        }
    }

    public LineageType LineageType
    {
        get
        {
            return this.m_lineage_type;
        }
    }

    public override int SortWeight
    {
        get
        {
            // Sorts by the habitat type's position in its lineage's list. A type missing from that
            // list falls back to its numeric enum value.
            HabitatType[] habitatTypes = LineageManager.get_habitat_types(this.m_lineage_type);
            int index = habitatTypes.index_of(this.m_habitat_type);
            if (index >= 0)
            {
                return index;
            }
            return (int)this.m_habitat_type;
        }
        // Sort order is always derived, so any assigned value is discarded.
        set
        {
        }
    }

    public string SpriteName
    {
        get
        {
            return this.m_sprite_name;
        }
    }

    public string SpriteNameSmall
    {
        get
        {
            return this.m_sprite_name_small;
        }
    }

    public ResourceID WorldObjectID
    {
        get
        {
            return this.m_world_object_id;
        }
    }
}
