/*
 * Checks that a queue of capacity 3 drops its oldest item when a fourth arrives, keeps arrival
 * order, and returns null instead of throwing once empty.
 */
using Server.Algorithms;
using Xunit;

namespace Game.Tests
{
    public class CyclicQueueTests
    {
        [Fact]
        public void fullQueueDropsTheOldestAndKeepsOrder()
        {
            var queue = new CyclicQueue<string>(3);
            queue.enqueue("a");
            queue.enqueue("b");
            queue.enqueue("c");
            queue.enqueue("d");
            Assert.Equal(3, queue.size);
            Assert.Equal("b", queue.dequeue());
            Assert.Equal("c", queue.dequeue());
            Assert.Equal("d", queue.dequeue());
            Assert.Null(queue.dequeue());
            Assert.True(queue.empty);
        }
    }
}
