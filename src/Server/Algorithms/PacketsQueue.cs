/*
 * Ring buffer of string packets numbered in sequence. nextPacketId grows with every enqueue, and
 * the oldest held id is nextPacketId minus size, so packets dropped by overflow or cropping fall
 * below lastPacketId.
 */
namespace Server.Algorithms {
	public class PacketsQueue : CyclicQueue<string> {
		public PacketsQueue(int maxSize, int nextPacketId) : base(maxSize) {
			this.nextPacketId = nextPacketId;
		}

		public int nextPacketId { get; protected set; }
		public int lastPacketId { get { return nextPacketId - size; } }

		public void reset(int nextPacketId) {
			this.nextPacketId = nextPacketId;
			clean();
		}

		public override void enqueue(string item) {
			base.enqueue(item);
			nextPacketId++;
		}

		public bool havePacketsFrom(int id) {
			return id >= lastPacketId;
		}

		public void cropPacketsUntil(int id) {
			// Example: lastPacketId 10 and id 13 give three dequeues, leaving packet 13 as the
			// oldest; an id at or below lastPacketId removes nothing.
			var howMuchToDecline = id - lastPacketId;
			for (var i = 0; i < howMuchToDecline; i++) {
				dequeue();
			}
		}
	}
}
