/*
 * Holds a monitor lock on an object from construction until Dispose, so a using block brackets a
 * critical section.
 */
using System;
using System.Runtime.InteropServices;

namespace Bon.Internal
{
	class ManagedLock : IDisposable
	{
		private object target_;

		public ManagedLock(object target)
		{
			target_ = target;
			System.Threading.Monitor.Enter(target_);
		}


		/// <summary>
		/// Must run on the thread that entered the monitor, since Monitor.Exit throws otherwise.
		/// </summary>
		private void Close()
		{
			// モニタを解放する
			System.Threading.Monitor.Exit(target_);
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
				Close();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

}
