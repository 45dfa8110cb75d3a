using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.ConstrainedExecution;
using Bon.Internal;

namespace Bon
{
	/// <summary>
	/// Buffers handed from the tuner to one consumer; queued_ stays signalled while items remain or
	/// after Close.
	/// </summary>
	public class DataQueue : IDisposable
	{
		private Tuner parent_;
		private readonly int maxQueueUnits_;

		private readonly Queue<KeyValuePair<byte[], int>> queue_;
		private readonly System.Threading.ManualResetEvent queued_;

		internal DataQueue(Tuner parent, int maxQueueUnits)
		{
			parent_ = parent;
			maxQueueUnits_ = maxQueueUnits;

			queue_ = new Queue<KeyValuePair<byte[], int>>();
			queued_ = new System.Threading.ManualResetEvent(false);
		}

		internal void Close()
		{
			using (ManagedLock dummy = new ManagedLock(queue_))
			{
				queue_.Clear();
				// Left set after Close so waiting Dequeue calls wake up and see an empty queue.
				queued_.Set();
			}
		}

		private void DisposeProc()
		{
			if (parent_ != null)
			{
				// Detaching first keeps the tuner from enqueuing into a closed queue.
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
				// Once detached, the event stays set so Dequeue never blocks forever.
				if (parent_ != null)
					queued_.Reset();
			}
		}

		public System.Threading.WaitHandle CanDequeueHandle
		{
			get { return queued_; }
		}

		public void Enqueue(KeyValuePair<byte[], int> data)
		{
			using (ManagedLock dummy = new ManagedLock(queue_))
			{
				queue_.Enqueue(data);
				// Only the empty-to-nonempty transition needs to signal; the event is already set
				// otherwise.
				if (queue_.Count == 1)
					queued_.Set();
			}
		}

		public KeyValuePair<byte[], int> Dequeue()
		{
			// Waits outside the lock so Enqueue can take it meanwhile.
			queued_.WaitOne();
			using (ManagedLock dummy = new ManagedLock(queue_))
			{
				// Only reached after Close, since the event is otherwise reset whenever the queue
				// empties.
				if (queue_.Count == 0)
					throw new ObjectDisposedException("DataQueue disposed");
				KeyValuePair<byte[], int> data = queue_.Dequeue();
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
	}

	public partial class Tuner : CriticalFinalizerObject , IDisposable
	{
		unsafe private ITsSourceTuner* pTsSourceTuner_;
		unsafe private ITsPacketSync* pTsPacketSync_;
		unsafe private IProgAnalyzer* pProgAnalyzer_;
		unsafe private ITsDescrambler* pTsDescrambler_;
		unsafe private DataQueueManager* pManager_;

		#region IDisposable Members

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
