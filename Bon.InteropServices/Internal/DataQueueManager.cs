using System.Collections.Generic;

namespace Bon.Internal
{
	/// <summary>
	/// Pool of the TsData buffers that the queues of one tuner hand out.
	/// </summary>
	internal sealed class DataQueueManager
	{
		/// <summary>
		/// Size of one queue unit: the most that one read of the device delivers.
		/// </summary>
		internal const int UnitSize = TsPacketSync.PacketSize * 348;
		private const int MaxPooledBuffers = 64;

		private readonly Stack<TsData> pool_ = new Stack<TsData>();

		/// <summary>
		/// Gets a buffer holding a copy of the data, with one reference for the caller.
		/// </summary>
		internal unsafe TsData Allocate(byte[] data, int size)
		{
			TsData buffer = null;
			lock (pool_) {
				if (pool_.Count > 0)
					buffer = pool_.Pop();
			}
			if (buffer == null || buffer.BufferSize < size)
				buffer = new TsData(this, System.Math.Max(size, UnitSize));
			fixed (byte* p = data)
				buffer.Append(p, size);
			buffer.AddRef();
			return buffer;
		}

		internal void RecycleBuffer(TsData data)
		{
			lock (pool_) {
				if (pool_.Count < MaxPooledBuffers)
					pool_.Push(data);
			}
		}
	}
}
