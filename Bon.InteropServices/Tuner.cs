/*
 * Buffers blocks of transport-stream packets for a consumer thread. Write passes each block
 * through a service filter, and Enqueue stores the result, dropping it once the block-count limit
 * is reached. Dequeue blocks on a manual-reset event that is set while data is queued, and a
 * monitor on queue_ guards all queue state. Close empties the queue and leaves the event set, so
 * waiting readers wake and throw ObjectDisposedException. Tuner runs its cleanup only on explicit
 * disposal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.ConstrainedExecution;
using Bon.Internal;

namespace Bon
{
	public class DataQueue : IDataQueue
	{
		private Tuner parent_;
		private readonly int maxQueueUnits_;
		private readonly DataQueueManager manager_;
		private readonly bool locked_;
		/// <summary>
		/// Sum of the valid lengths of queued blocks, not of buffer capacities, and read or written
		/// only under the queue_ lock.
		/// </summary>
		private long totalSize_;

		private readonly Queue<KeyValuePair<byte[], int>> queue_;
		private readonly System.Threading.ManualResetEvent queued_;

		internal DataQueue(Tuner parent, int maxQueueUnits, int serviceID, int programID, bool locked)
		{
			parent_ = parent;
			maxQueueUnits_ = maxQueueUnits;
			manager_ = parent.Manager;
			locked_ = locked;
			filter_ = new ServiceFilter(parent.Analyzer, serviceID, programID);

			queue_ = new Queue<KeyValuePair<byte[], int>>();
			queued_ = new System.Threading.ManualResetEvent(false);
		}

		internal void Close()
		{
			using (ManagedLock dummy = new ManagedLock(queue_))
			{
				queue_.Clear();
				totalSize_ = 0;
				// Leaving the event set wakes every thread blocked in Dequeue, which then finds
				// the queue empty and throws ObjectDisposedException.
				queued_.Set();
			}
		}

		private void DisposeProc()
		{
			if (parent_ != null)
			{
				parent_.RemoveQueue(this);
				parent_ = null;
			}
			Close();
		}

		public void Clear()
		{
			using (ManagedLock dummy = new ManagedLock(queue_))
			{
				queue_.Clear();
				totalSize_ = 0;
				// Once detached (parent_ null), the event stays set, so a closed queue keeps
				// releasing readers instead of blocking them.
				if (parent_ != null)
					queued_.Reset();
			}
		}

		public System.Threading.WaitHandle CanDequeue
		{
			get { return queued_; }
		}

		public void Enqueue(KeyValuePair<byte[], int> data)
		{
			using (ManagedLock dummy = new ManagedLock(queue_))
			{
				// A full queue drops the data rather than block the tuner.
				if (queue_.Count >= maxQueueUnits_)
					return;
				queue_.Enqueue(data);
				totalSize_ += data.Value;
				// Only the empty-to-nonempty transition needs to signal; for example, with two
				// blocks already queued the event is already set.
				if (queue_.Count == 1)
					queued_.Set();
			}
		}

		public KeyValuePair<byte[], int> Dequeue()
		{
			// Waits outside the lock so producers can still enqueue, and the count check below
			// catches a queue emptied by Close or Clear in between.
			queued_.WaitOne();
			using (ManagedLock dummy = new ManagedLock(queue_))
			{
				if (queue_.Count == 0)
					throw new ObjectDisposedException("DataQueue disposed");
				KeyValuePair<byte[], int> data = queue_.Dequeue();
				totalSize_ -= data.Value;
				if (queue_.Count == 0)
					queued_.Reset();
				return data;
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
				DisposeProc();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#region IDataQueue メンバ

		private readonly ServiceFilter filter_;

		public void Purge()
		{
			Clear();
		}

		public IntPtr CanDequeueHandle
		{
			get { return queued_.SafeWaitHandle.DangerousGetHandle(); }
		}

		public int Count
		{
			get {
				using (ManagedLock dummy = new ManagedLock(queue_))
					return queue_.Count;
			}
		}

		public long MaxSize
		{
			// The long cast comes before the multiplication, so a large block count cannot
			// overflow int arithmetic.
			get { return (long)maxQueueUnits_ * DataQueueManager.UnitSize; }
		}

		public long TotalSize
		{
			get {
				using (ManagedLock dummy = new ManagedLock(queue_))
					return totalSize_;
			}
		}

		public bool IsLocked
		{
			get { return locked_; }
		}

		public int ServiceID
		{
			get { return filter_.ServiceID; }
			set { filter_.ServiceID = value; }
		}

		public int ProgramID
		{
			get { return filter_.ProgramID; }
			set { filter_.ProgramID = value; }
		}

		ITsData IDataQueue.Dequeue()
		{
			KeyValuePair<byte[], int> data = Dequeue();
			// Wraps the buffer and its valid byte count in an ITsData allocated by the manager.
			return manager_.Allocate(data.Key, data.Value);
		}

		IRawTsData IDataQueue.RawDequeue()
		{
			return new RawTsData(((IDataQueue)this).Dequeue());
		}

		/// <summary>
		/// Queues what passes this queue's service filter of a block of synchronized packets.
		/// </summary>
		internal void Write(byte[] packets, int size)
		{
			int length;
			// The returned buffer may differ from packets; length counts its valid bytes, and zero
			// means nothing is queued.
			byte[] data = filter_.Filter(packets, size, out length);
			if (length > 0)
				Enqueue(new KeyValuePair<byte[], int>(data, length));
		}

		#endregion
	}

	public partial class Tuner : CriticalFinalizerObject , IDisposable
	{
		private TsSourceTuner tsSourceTuner_;
		private TsPacketSync tsPacketSync_;
		private ProgAnalyzer progAnalyzer_;
		private TsDescrambler tsDescrambler_;
		private DataQueueManager manager_;

		#region IDisposable Members

		/// <summary>
		/// With disposing false, as on a finalizer path, nothing is released here.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
				DisposeProc();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
