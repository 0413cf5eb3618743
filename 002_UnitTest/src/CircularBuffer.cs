using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A circular/ring/rolling buffer implementation.
/// </summary>
public class CircularBuffer<T> : IEnumerable<T>
{
	/// <summary>
	/// The number of items in the buffer.
	/// </summary>
	public int Count { get; private set; }
	/// <summary>
	/// The number of items the buffer can hold.
	/// </summary>
	public int Capacity { get { return m_buffer.Length; } }

	/// <summary>
	/// Gets or sets the <see cref="CircularBuffer`1"/> at the specified index.
	/// </summary>
	public T this[int index]
	{
		get {
			if (index < 0 || index >= Count) {
				throw new IndexOutOfRangeException(string.Format("Index {0} is out of range. The number of elements is {1}.", index, Count));
			}
			var actual_index = get_actual_index(index);
			return m_buffer[actual_index];
		}
		set {
			if (index < 0 || index >= Count) {
				throw new IndexOutOfRangeException(string.Format("Index {0} is out of range. The number of elements is {1}.", index, Count));
			}
			var actual_index = get_actual_index(index);
			m_buffer[actual_index] = value;
		}
	}

	/// <summary>
	/// Slots in use run from m_start_index for Count entries, wrapping past the array end.
	/// m_end_index is the next slot to write and equals m_start_index whenever the buffer is full.
	/// </summary>
	private T[]	m_buffer;
	private int	m_start_index;
	private int m_end_index;

	/// <summary>
	/// Initializes a new instance of the <see cref="CircularBuffer`1"/> class with empty slots allocated. 
	/// The buffer itself is considered <b>empty</b> and has to be filled up externally.
	/// </summary>
	/// <param name="capacity">The number of slots to allocate.</param>
	public CircularBuffer(int capacity) : this(capacity, new T[0])
	{}

	/// <summary>
	/// Initializes a new instance of the <see cref="CircularBuffer`1"/> class.
	/// </summary>
	/// <param name="capacity">The number of total buffer slots to use.</param>
	/// <param name="source">The source items to fill the buffer with.</param>
	public CircularBuffer(int capacity, IEnumerable<T> source)
	{
		if (capacity <= 0) {
			throw new ArgumentException("Capacity must be greater than zero.", "capacity");
		}
		if (source == null) {
			throw new ArgumentNullException("source");
		}

		m_buffer = new T[capacity];
		// Check whether source is a collection. If so, use the available information to copy the elements. 
		// O(n) complexity where n is the sources size.
		var collection = source as ICollection<T>;
		if (collection != null) {
			if (collection.Count > capacity) {
				throw new ArgumentException("Source has too many items for the specified capacity.", "source");
			}
			if (collection.Count != 0) {
				collection.CopyTo(m_buffer, 0); // takes O(n)
			}
			Count = collection.Count;
		} 
		// Iterate through the source and add each item. This way we can make sure we do not overrun the buffers capacity.
		// O(n) complexity where n is the sources size.
		else {
			int i = 0;
			foreach (var item in source) {
				if (i >= m_buffer.Length) {
					throw new ArgumentException("Source has too many items for the specified capacity.", "source");
				}
				m_buffer[i++] = item;
			}
			Count = i;
		}

		// A full source wraps the write position back to slot 0, which is also the start, so the
		// next Add overwrites the oldest item. Example: capacity 3 with 3 items gives end 0.
		m_end_index = (Count == Capacity) ? 0 : Count;
	}

	/// <summary>
	/// Adds item at the end of buffer. If the buffer is full, the item at the current start position is removed.
	/// O(1) complexity.
	/// </summary>
	/// <param name="item">Item to add to the buffer.</param>
	public void Add(T item)
	{
		//  Always append an element where the 'end' is, then sift the 'end' right.
		m_buffer[m_end_index] = item;

		// If the buffer was full, sift the 'start' to the right (one forward), to remove last entry before we overwrote it with 'end'.
		if (Count == Capacity) {
			// When full, the slot just written held the oldest item, so start moves with end and
			// Count stays at Capacity.
			wrap_increment(ref m_end_index);
			m_start_index = m_end_index;
		} 
		// If the buffer was not full already, sift to 'end' (and increase the count), retaining the 'start' index.
		else {
			wrap_increment(ref m_end_index);
			++Count;
		}
	}

	/// <summary>
	/// Taking the modulo by Count is valid here because every caller has already checked Count &gt;
	/// 0 and index &lt; Count. Example: capacity 4, start 3, Count 4, index 2 gives slot 1.
	/// </summary>
	private int get_actual_index(int external_index)
	{
		return (m_start_index + external_index) % Count;
	}

	private void wrap_increment(ref int index)
	{
		if (++index == Capacity) {
			index = 0;
		}
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < Count; i++) {
			var index = get_actual_index(i);
			yield return m_buffer[index];
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		for (int i = 0; i < Count; i++) {
			var index = get_actual_index(i);
			yield return m_buffer[index];
		}
	}

	/// <summary>
	/// Creates a new array with a copy of the contents of this buffer.
	/// </summary>
	/// <returns>An array with a copy of the contents of this buffer.</returns>
	public T[] ToArray()
	{
		var new_array = new T[Count];
		if (Count == 0) {
			return new_array;
		}

		// When start < end the items are contiguous and one copy is enough. Otherwise the first
		// copy runs from start to the array end and the second from slot 0 up to end. Example:
		// capacity 4, start 2, end 1 copies 2 and then 1.
		var first_copy_count = (m_start_index < m_end_index) ? (m_end_index - m_start_index) : (m_buffer.Length - m_start_index);
		Array.Copy(m_buffer, m_start_index, new_array, 0, first_copy_count);
		var second_copy_start = first_copy_count;
		var second_copy_source_index = (m_start_index < m_end_index) ? m_end_index : 0;
		// A full buffer has start == end, so it takes the wrapped branch. This also covers start
		// 0, where the first copy takes the whole array and the second takes 0 items.
		var second_copy_count = (m_start_index < m_end_index) ? 0 : m_end_index;
		Array.Copy(m_buffer, second_copy_source_index, new_array, second_copy_start, second_copy_count);

		return new_array;
	}
}
