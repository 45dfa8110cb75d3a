/*
 * Pins the byte array of an ITsData so that RawData returns a fixed address native code can use.
 * The pin lasts until Dispose, which frees the handle once and sets data_ to null. That null then
 * marks the object as freed.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Bon
{
	internal sealed class RawTsData : IRawTsData
	{
		private ITsData       data_;
		private GCHandle      handle_;

		internal RawTsData(ITsData data)
		{
			data_   = data;
			// Pinning stops the garbage collector from moving the array, which keeps the address
			// from RawData valid.
			handle_ = GCHandle.Alloc(data.Data, GCHandleType.Pinned);
		}

		private void FreeRawBuffer()
		{
			// The null check prevents a second Free on the same handle, which would throw
			// InvalidOperationException.
			if (data_ != null) {
				handle_.Free();
				data_ = null;
			}
		}

		private void Destruct()
		{
			System.GC.SuppressFinalize(this);
			if (data_ != null) {
				handle_.Free();
				data_ = null;
			}
		}

		#region IRawTsData メンバ

		public int Size
		{
			get {
				// After disposal data_ is null, so reading Size or Data then throws
				// NullReferenceException.
				return data_.Size;
			}
		}

		public byte[] Data
		{
			get {
				return data_.Data;
			}
		}

		public IntPtr RawData
		{
			get {
				return handle_.AddrOfPinnedObject();
			}
		}

		/// <summary>
		/// Both branches free the pin only once.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			if (disposing) {
				System.GC.SuppressFinalize(this);
				if (data_ != null) {
					handle_.Free();
					data_ = null;
				}
			}else {
				FreeRawBuffer();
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
