/*
 * Static registry that groups animal world objects by habitat type, with each list capped at the
 * habitat's socket count from HabitatManager. Lists are created on first lookup and kept, so reads
 * through get_animals also populate the dictionary. register, remove and the lookups all go
 * through get_animals. An object sits in at most one list, because register rejects anything
 * already found in any habitat.
 */
using System.Collections.Generic;

public static class WorldObjectManager
{
    #region Static Methods
    public static HabitatType get_registered_habitat_type(WorldObjectAnimal world_object)
    {
        if (world_object == null)
        {
            return HabitatType.Invalid;
        }

        // Scans every habitat type in EnumList.HABITAT_TYPE, creating an empty list for each one
        // not seen yet.
        foreach (HabitatType habitat_type in EnumList.HABITAT_TYPE)
        {
            List<WorldObjectAnimal> world_object_animals =
                get_animals(habitat_type);

            for (int i = 0; i < world_object_animals.Count; i++)
            {
                if (world_object_animals[i] != world_object)
                {
                    continue;
                }

                return habitat_type;
            }
        }

        return HabitatType.Invalid;
    }

    public static List<WorldObjectAnimal>
        get_animals(HabitatType habitat_type)
    {
        List<WorldObjectAnimal> world_objects = null;
        
        // A missing key and a null entry both get a fresh list, sized to the socket count and
        // stored.
        if (s_world_object_animals.
                TryGetValue(habitat_type, out world_objects) &&
            world_objects != null)
        {
            return world_objects;
        }

        int num_sockets =
            HabitatManager.get_num_sockets(habitat_type);

        world_objects = new List<WorldObjectAnimal>(num_sockets);

        s_world_object_animals[habitat_type] = world_objects;

        return world_objects;
    }

    public static WorldObjectAnimal get_world_object(Animal animal)
    {
        // Only animals marked as in a habitat are searched, and the match is by Animal reference.
        if (animal == null ||
            !animal.IsInHabitat)
        {
            return null;
        }
        
        List<WorldObjectAnimal> world_objects =
            get_animals(animal.HabitatType);

        for (int i = 0; i < world_objects.Count; i++)
        {
            WorldObjectAnimal world_object = world_objects[i];

            if (world_object == null ||
                (object)world_object.Animal != (object)animal)
            {
                continue;
            }

            return world_object;
        }
        
        return null;
    }

    public static bool is_registered(WorldObjectAnimal world_object)
    {
        return get_registered_habitat_type(world_object) !=
               HabitatType.Invalid;
    }

    public static void register(WorldObjectAnimal world_object,
                                HabitatType habitat_type)
    {
        if (world_object == null)
        {
            return;
        }

        // This also makes registering under Invalid a no-op for an unregistered object, since the
        // lookup returns Invalid.
        if (get_registered_habitat_type(world_object) == habitat_type)
        {
            return;
        }

        // An object registered under another habitat is ignored; it must be removed first to move.
        if (is_registered(world_object))
        {
            return;
        }

        List<WorldObjectAnimal> animals = get_animals(habitat_type);

        if (animals.Contains(world_object))
        {
            return;
        }

        // Full habitats reject new entries. Example: with 3 sockets and 3 registered, a fourth is
        // ignored.
        if (animals.Count == HabitatManager.get_num_sockets(habitat_type))
        {
            return;
        }

        animals.Add(world_object);
    }

    public static void remove(WorldObjectAnimal world_object)
    {
        if (world_object == null)
        {
            return;
        }

        // Uses the object's own HabitatType, and only the list for that type is searched.
        remove(world_object, world_object.HabitatType);
    }

    public static void remove(WorldObjectAnimal world_object,
                              HabitatType habitat_type)
    {
        if (world_object == null)
        {
            return;
        }

        List<WorldObjectAnimal> animals = get_animals(habitat_type);

        if (animals.Contains(world_object))
        {
            animals.Remove(world_object);
        }
    }
    #endregion
    
    #region Fields
    private static Dictionary<HabitatType, List<WorldObjectAnimal>>
        s_world_object_animals =
            new Dictionary<HabitatType, List<WorldObjectAnimal>>
                (new EnumEqualityComparer<HabitatType>());
    #endregion
}
