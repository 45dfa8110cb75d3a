/*
 * Declares an 8-byte IEpgItem layout and part of EpgData, which holds an IEpgItem pointer and
 * exposes the standard public Dispose.
 */
using System;
using System.Configuration.Install;
using System.Runtime.InteropServices;
using System.Management;
using System.Security.Permissions;

namespace Bon
{
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct IEpgItem
	{
		private long reserved_;
	}

	internal unsafe partial class EpgData : IEpgData, IDisposable
	{
		unsafe private IEpgItem* pEpgItem_;

		#region IDisposable メンバ

		public void Dispose()
		{
			// Runs the disposing cleanup path and then suppresses finalization, so a finalizer
			// does not repeat it.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
