/*
 * Checks that a CircularBuffer of capacity 3 fed 1 to 5 keeps 3, 4, 5, oldest first.
 */
using Xunit;

public class CircularBufferTests
{
	[Fact]
	public void full_buffer_drops_the_oldest_and_keeps_order()
	{
		var buffer = new CircularBuffer<int>(3);
		for (int i = 1; i <= 5; i++) {
			buffer.Add(i);
		}
		Assert.Equal(3, buffer.Count);
		Assert.Equal(new[] { 3, 4, 5 }, buffer.ToArray());
		Assert.Equal(4, buffer[1]);
	}
}
