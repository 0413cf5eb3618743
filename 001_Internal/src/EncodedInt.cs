/*
 * Keeps an int split across random byte strings instead of a plain field, persisting it through
 * SaveSystem. Each instance owns a table of 8 to 15 base64 slots of 32 random bytes; a 5-byte
 * lookup key (4-byte slot number plus 1-byte offset) points to where the 4 value bytes currently
 * sit. Every write, and also every read, moves the value to a freshly chosen slot and offset and
 * rewrites the key. load must run before Value is used, since it creates the table and the key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EncodedInt
{
    private const string SAVE_KEY_VALUE = "EncodedIntValue::";

    private const string SAVE_KEY_LOOKUP = "EncodedIntLookup::";

    private const string SAVE_KEY_SLOT_COUNT = "EncodedIntSlotCount::";

    private const int ENCODED_STRING_LENGTH = 32;

    private const int MIN_SLOTS = 8;

    private const int MAX_SLOTS = 16;

    private const int MAX_INDEX = 16;

    /// <summary>
    /// Static tables keyed by instance reference (EncodedInt has no Equals override), holding each
    /// instance's slot count and slot strings.
    /// </summary>
    private static Dictionary<EncodedInt, int> s_slot_counts = new Dictionary<EncodedInt, int>();

    private static Dictionary<EncodedInt, string[]> s_encoded_values = new Dictionary<EncodedInt, string[]>();

    private string m_lookup_key = string.Empty;

    public EncodedInt()
    {
    }

    public int Value
    {
        get
        {
            if (string.IsNullOrEmpty(this.m_lookup_key))
            {
                return 0;
            }
            // The key decodes to 5 bytes: bytes 0 to 3 are the slot number, byte 4 is the offset
            // inside that slot.
            byte[] bytes = Convert.FromBase64String(this.m_lookup_key);
            int num = BitConverter.ToInt32(bytes, 0);
            int num2 = (int)bytes[4];
            byte[] array = new byte[4];
            byte[] bytes2 = Convert.FromBase64String(EncodedInt.s_encoded_values[this][num]);
            Buffer.BlockCopy(bytes2, num2, array, 0, 4);
            int result = BitConverter.ToInt32(array, 0);
            // A read also moves the value: it is copied to a new random slot and offset, and the
            // key is updated, so the old bytes are no longer referenced.
            this.generate_next_slot_and_index(out num, out num2);
            Buffer.BlockCopy(array, 0, bytes2, num2, 4);
            EncodedInt.s_encoded_values[this][num] = Convert.ToBase64String(bytes2);
            return result;
        }
        set
        {
            if (string.IsNullOrEmpty(this.m_lookup_key))
            {
                return;
            }
            int slot;
            int index;
            this.generate_next_slot_and_index(out slot, out index);
            byte[] bytes = BitConverter.GetBytes(value);
            byte[] bytes2 = Convert.FromBase64String(EncodedInt.s_encoded_values[this][slot]);
            // The offset is at most 15, so the 4 bytes end by byte 18, inside the 32-byte slot.
            Buffer.BlockCopy(bytes, 0, bytes2, index, 4);
            EncodedInt.s_encoded_values[this][slot] = Convert.ToBase64String(bytes2);
        }
    }

    public virtual void load(string save_key_id, int default_value)
    {
        if (!SaveSystem.has_key("EncodedIntLookup::" + save_key_id, SaveKeyType.Other))
        {
            // Int Random.Range excludes its maximum, so this gives 8 to 15 slots; the count must
            // exist before generate_next_slot_and_index reads it.
            EncodedInt.s_slot_counts[this] = UnityEngine.Random.Range(8, 16);
            EncodedInt.s_encoded_values[this] = new string[EncodedInt.s_slot_counts[this]];
            int num;
            int num2;
            // Called for its side effect: it sets m_lookup_key, without which the Value setter
            // below would return without storing default_value.
            this.generate_next_slot_and_index(out num, out num2);
            this.populate_encoding_table();
            this.Value = default_value;
        }
        else
        {
            this.m_lookup_key = SaveSystem.get_string("EncodedIntLookup::" + save_key_id, string.Empty);
            EncodedInt.s_slot_counts[this] = SaveSystem.get_int("EncodedIntSlotCount::" + save_key_id, 0);
            EncodedInt.s_encoded_values[this] = new string[EncodedInt.s_slot_counts[this]];
            for (int i = 0; i < EncodedInt.s_slot_counts[this]; i++)
            {
                // Each slot has its own key, the id followed by the slot number, e.g. id "coins"
                // slot 3 gives "EncodedIntValue::coins3".
                EncodedInt.s_encoded_values[this][i] = SaveSystem.get_string("EncodedIntValue::" + save_key_id + i, string.Empty);
            }
        }
    }

    public virtual void save(string save_key_id)
    {
        SaveSystem.set_string("EncodedIntLookup::" + save_key_id, this.m_lookup_key);
        SaveSystem.set_int("EncodedIntSlotCount::" + save_key_id, EncodedInt.s_slot_counts[this]);
        for (int i = 0; i < EncodedInt.s_slot_counts[this]; i++)
        {
            SaveSystem.set_string("EncodedIntValue::" + save_key_id + i, EncodedInt.s_encoded_values[this][i]);
        }
    }

    private void populate_encoding_table()
    {
        System.Random random = new System.Random();
        byte[] array = new byte[32];
        for (int i = 0; i < EncodedInt.s_slot_counts[this]; i++)
        {
            random.NextBytes(array);
            EncodedInt.s_encoded_values[this][i] = Convert.ToBase64String(array);
        }
    }

    private void generate_next_slot_and_index(out int slot, out int index)
    {
        // Offset 0 to 15 and slot 0 to count minus 1; the key is rebuilt from these two numbers.
        index = UnityEngine.Random.Range(0, 16);
        slot = UnityEngine.Random.Range(0, EncodedInt.s_slot_counts[this]);
        List<byte> list = new List<byte>();
        list.AddRange(BitConverter.GetBytes(slot));
        list.Add((byte)index);
        this.m_lookup_key = Convert.ToBase64String(list.ToArray());
    }
}
