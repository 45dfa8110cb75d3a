/*
 * Stores transport stream bytes in a fixed-size buffer that Append fills from native memory.
 * AddRef and Release count holders with Interlocked operations. When the count falls back to zero,
 * the size resets and the buffer goes back to the DataQueueManager so it can be reused. Dispose is
 * the public path to Release, so each AddRef needs one Dispose.
 */
using System;
using System.Configuration.Install;
using System.Runtime.InteropServices;
using System.Management;
using System.Threading;
using System.Security.Permissions;

namespace Bon
{
	internal sealed class TsData : ITsData
	{
		private readonly Internal.DataQueueManager dataQueueManager_;
		private readonly byte[] buffer_;
		private int    dataSize_;
		/// <summary>
		/// Holder count starts at zero; only AddRef raises it.
		/// </summary>
		private int    lockCount_;

		internal TsData(Internal.DataQueueManager dataQueueManager, int bufferSize)
		{
			dataQueueManager_ = dataQueueManager;
			buffer_           = new byte[bufferSize];
			dataSize_         = 0;
		}

		internal void AddRef()
		{
			System.Threading.Interlocked.Increment(ref lockCount_);
		}

		internal unsafe bool Append(byte* pData, int size)
		{
			// With a 1000-byte buffer holding 900 bytes, appending 200 gives 1100, so nothing is
			// copied and false is returned; a write never fills the buffer partly.
			int newSize = dataSize_ + size;
			if (newSize > buffer_.Length)
				return false;
			IntPtr data = new IntPtr(pData);
			// Copies size bytes from the native pointer, placing them right after the bytes
			// already stored.
			Marshal.Copy(data, buffer_, dataSize_, size);
			dataSize_ = newSize;
			return true;
		}

		internal int BufferSize
		{
			get {
				return buffer_.Length;
			}
		}

		private void Release()
		{
			int count = System.Threading.Interlocked.Decrement(ref lockCount_);
			// Clearing dataSize_ before recycling lets the reused buffer start empty.
			if (count == 0) {
				dataSize_ = 0;
				dataQueueManager_.RecycleBuffer(this);
			}else if (count < 0) {
				System.Threading.Interlocked.Increment(ref lockCount_);
			}
		}

		#region ITsData メンバ

		public int Size
		{
			get {
				return dataSize_;
			}
		}

		public byte[] Data
		{
			get {
				return buffer_;
			}
		}

		protected void Dispose(bool disposing)
		{
			if (disposing) {
				Release();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		#endregion
	}
}
