/*
 * Declares a disposable queue of TS data, read with Dequeue or RawDequeue. It exposes a wait
 * handle and a raw handle for dequeue readiness, an item count, sizes, a lock flag and settable
 * service and program IDs.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon
{
	[Guid("99DD6FA8-12A5-464c-8DB0-511FDA6C06D7")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[ComVisible(true)]
	public interface IDataQueue : IDisposable
	{
		void Purge();

		[Browsable(false)]
		[ComVisible(false)]		// DualInterface 不可
		WaitHandle CanDequeue {
			get;
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		IntPtr CanDequeueHandle {
			get;
		}

		int Count {
			get;
		}

		long MaxSize {
			get;
		}

		long TotalSize {
			get;
		}

		bool IsLocked {
			get;
		}

		int ServiceID {
			get;
			set;
		}

		int ProgramID {
			get;
			set;
		}

		ITsData Dequeue();

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		IRawTsData RawDequeue();
	}
}
