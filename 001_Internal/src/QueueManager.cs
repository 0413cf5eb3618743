/*
 * Keeps two persisted queues of pending board items, candies and eggs, whose lengths are stored in
 * SaveSystem and whose entries each save under keys built for their position. setup must run
 * first: it creates the lists, reloads entries by index, drops any whose definition no longer
 * resolves, compacts the saved indices and rewrites the counts. enqueue adds items and raises the
 * change event with true. dequeue turns the front item into a board box, eggs before candies,
 * renumbers the rest and raises the event with false.
 */
using System;
using System.Collections.Generic;

public class QueueManager : ManagerSingleton<QueueManager>
{
    /// <summary>
    /// Cap on candies and eggs combined; IsMaxed becomes true once their sum reaches it.
    /// </summary>
    public const int QUEUE_LIMIT = 999;

    private const string SAVE_KEY_NUM_CANDY = "QueueManager::NumCandy";
    private const string SAVE_KEY_NUM_EGG = "QueueManager::NumEgg";

    private static LinkedList<QueuedCandy> s_queue_candy = null;
    private static LinkedList<QueuedEgg> s_queue_egg = null;

    public static event Action<QueuedCandy, bool> on_queue_candy_changed_event;
    public static event Action<QueuedEgg, bool> on_queue_egg_changed_event;

    public static int NumCandy { get { return SaveSystem.get_int(SAVE_KEY_NUM_CANDY, 0); }
        private set { SaveSystem.set_int(SAVE_KEY_NUM_CANDY, value); } }
    public static int NumEgg { get { return SaveSystem.get_int(SAVE_KEY_NUM_EGG, 0); }
        private set { SaveSystem.set_int(SAVE_KEY_NUM_EGG, value); } }
    public static bool IsMaxed { get { return NumCandy + NumEgg >= QUEUE_LIMIT; } }
    public static int NumQueued { get { return NumCandy + NumEgg; } }

    public static void setup()
    {
        add_listeners();
        // Runs before NumCandy is read, so a count copied from old_key_num_queue is already in
        // place.
        patch();

        int num_candy = NumCandy;
        int num_egg = NumEgg;
        s_queue_candy = new LinkedList<QueuedCandy>();
        s_queue_egg = new LinkedList<QueuedEgg>();
        for(int i = 0; i < num_candy; ++i)
        {
            // Loads the entry saved at index i; an entry whose stored data maps to no definition
            // is left out.
            QueuedCandy queued_candy = new QueuedCandy(i);
            if (queued_candy.Definition != null) s_queue_candy.AddLast(queued_candy);
        }
        for(int i = 0; i < num_egg; ++i)
        {
            QueuedEgg queued_egg = new QueuedEgg(i);
            if (queued_egg.Definition != null) s_queue_egg.AddLast(queued_egg);
        }

        renumber(s_queue_candy);
        renumber(s_queue_egg);

        // Counts are rewritten because dropped entries leave the list shorter than the stored
        // count.
        NumCandy = s_queue_candy.Count;
        NumEgg = s_queue_egg.Count;
        QueuedCandy.IsPatchComplete = true;
    }

    public static bool dequeue()
    {
        // Eggs are always served before any candy.
        if(s_queue_egg.Count > 0) return dequeue_egg();
        if (s_queue_candy.Count > 0) return dequeue_candy();
        return false;
    }

    public static bool enqueue(CandyDefinition definition, CandySource source)
    { 
        if(definition == null || IsMaxed) return false;

        //enqueue the queued candy object
        QueuedCandy queued_candy = new QueuedCandy(definition, s_queue_candy.Count, source);
        // The new entry saves at index Count, the next free slot. An Enqueue source puts it at the
        // front of the list, but the saved indices only match the list order after renumber runs
        // in setup or dequeue.
        if (source == CandySource.Enqueue) s_queue_candy.AddFirst(queued_candy);
        else s_queue_candy.AddLast(queued_candy);
        NumCandy = s_queue_candy.Count;
        if(on_queue_candy_changed_event != null) on_queue_candy_changed_event(queued_candy, true);

        return true;
    }

    public static bool enqueue(CandyDefinition definition, int amount, CandySource source)
    {
        // Refused when the total after adding would reach the limit: with 990 queued, amount 9
        // gives 999 and is refused, so a bulk add brings the total to 998 at most. Each item still
        // goes through the single enqueue and raises its own event; the result is false if any
        // item failed.
        if (definition == null || (amount + NumCandy + NumEgg) >= QUEUE_LIMIT) return false;
        bool is_queued = true;
        for (int i = 0; i < amount; ++i) is_queued &= enqueue(definition, source);
        return is_queued;
    }

    public static bool enqueue(EggDefinition definition, EggSource source)
    {
        if(definition == null || IsMaxed) return false;

        //enqueue the queued egg object
        QueuedEgg queued_egg = new QueuedEgg(definition, s_queue_egg.Count, source);
        if (source == EggSource.Enqueue) s_queue_egg.AddFirst(queued_egg);
        else s_queue_egg.AddLast(queued_egg);
        NumEgg = s_queue_egg.Count;
        if(on_queue_egg_changed_event != null) on_queue_egg_changed_event(queued_egg, true);

        return true;
    }

    public static bool enqueue(EggDefinition definition, int amount, EggSource source)
    {
        if (definition == null || (amount + NumCandy + NumEgg) >= QUEUE_LIMIT) return false;
        bool is_queued = true;
        for (int i = 0; i < amount; ++i) is_queued &= enqueue(definition, source);
        return is_queued;
    }

    public static LinkedList<QueuedCandy> get_queue_candy()
    {
        return s_queue_candy;
    }

    public static LinkedList<QueuedEgg> get_queue_egg()
    {
        return s_queue_egg;
    }

    public static QueuedCandy peek_queue_candy()
    {
        if (s_queue_candy.is_null_or_empty()) return null;
        var node = s_queue_candy.First;
        return node != null ? node.Value : null;
    }

    public static QueuedEgg peek_queue_egg()
    {
        if (s_queue_egg.is_null_or_empty()) return null;
        var node = s_queue_egg.First;
        return node != null ? node.Value : null;
    }

    private static void add_listeners()
    {
        remove_listeners();
    }

    private static void remove_listeners()
    {
    }

    private static bool dequeue_candy()
    {
        if (s_queue_candy.Count == 0) return false;

        CandyBox candy_box = null;
        QueuedCandy queued_candy = peek_queue_candy();
        if(queued_candy == null) return false;

        // The entry leaves the list and the count before the box is made. The return value reports
        // only whether BoardManager produced a box; the entry is gone either way.
        s_queue_candy.RemoveFirst();
        NumCandy = s_queue_candy.Count;
        candy_box = BoardManager.create_candy_box(queued_candy.Definition, CandySource.Dequeue);
        queued_candy.destroy();

        // Closes the gap at the front so the remaining entries save under indices 0 to Count - 1.
        renumber(s_queue_candy);

        if (on_queue_candy_changed_event != null) on_queue_candy_changed_event(queued_candy, false);
        return candy_box != null;
    }

    private static bool dequeue_egg()
    {
        if (s_queue_egg.Count == 0) return false;

        EggBox egg_box = null;
        QueuedEgg queued_egg = peek_queue_egg();
        if(queued_egg == null) return false;

        s_queue_egg.RemoveFirst();
        NumEgg = s_queue_egg.Count;
        egg_box = BoardManager.create_egg_box(queued_egg.Definition, EggSource.Dequeue);
        queued_egg.destroy();

        renumber(s_queue_egg);

        if (on_queue_egg_changed_event != null) on_queue_egg_changed_event(queued_egg, false);
        return egg_box != null;
    }

    private static void renumber<T>(LinkedList<T> queue) where T : QueuedObject
    {
        // Two passes are needed: every entry first reads its values from its current keys, then
        // each rewrites them under its new index. With list order [saved at 3, saved at 0], a
        // single pass would write the first entry into key 0 before the second entry had read it.
        foreach (T queued in queue) queued.cache_values();
        int queue_index = 0;
        foreach (T queued in queue) queued.set_priority(queue_index++);
    }

    private static void patch()
    {
        // Copies the count stored under this key into the candy count key with CopyOld patching.
        string old_key_num_queue = "Merge::NumQueued";
        SaveSystem.patch_int(old_key_num_queue, SAVE_KEY_NUM_CANDY, SavePatchType.CopyOld);
    }
}
