/*
 * Opens one PC/SC connection to the named smart card reader in the constructor and holds its
 * context and card handles until Dispose. Descramble only looks at the scrambling bits of each
 * packet and leaves the bytes as they are. It tells every registered IDescrambleEvent the running
 * total of scrambled packets, and registration may happen on a thread other than the caller's.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Bon.Internal
{
	/// <summary>
	/// Descrambler over the smart card reader named by the tuner's casCardReader (PC/SC). Without
	/// an opened card nothing can be descrambled: scrambled packets pass unchanged and are reported
	/// through IDescrambleEvent.OnCannotDescramble.
	/// </summary>
	internal sealed class TsDescrambler : IDisposable
	{
		private const uint SCARD_SCOPE_USER = 0;
		private const uint SCARD_SHARE_SHARED = 2;
		private const uint SCARD_PROTOCOL_T1 = 2;
		private const uint SCARD_LEAVE_CARD = 0;

		[DllImport("winscard.dll")]
		private static extern int SCardEstablishContext(uint dwScope, IntPtr pvReserved1, IntPtr pvReserved2, out IntPtr phContext);

		[DllImport("winscard.dll", CharSet = CharSet.Unicode)]
		private static extern int SCardConnectW(IntPtr hContext, string szReader, uint dwShareMode, uint dwPreferredProtocols, out IntPtr phCard, out uint pdwActiveProtocol);

		[DllImport("winscard.dll")]
		private static extern int SCardDisconnect(IntPtr hCard, uint dwDisposition);

		[DllImport("winscard.dll")]
		private static extern int SCardReleaseContext(IntPtr hContext);

		/// <summary>
		/// Guarded by its own lock. Descramble copies it before calling out, so a sink may
		/// unregister during its own callback.
		/// </summary>
		private readonly List<IDescrambleEvent> sinks_ = new List<IDescrambleEvent>();
		private IntPtr context_;
		private IntPtr card_;
		/// <summary>
		/// Stays CardNotOpen unless both the context and the connection succeed.
		/// </summary>
		private DescramblingStates status_ = DescramblingStates.CardNotOpen;
		/// <summary>
		/// Never reset, so each report carries the total since construction.
		/// </summary>
		private int cannotDescramble_;

		internal TsDescrambler(string casCardReader)
		{
			try {
				// Connect is tried only when the context was established. A nonzero result from
				// either call is traced with the reader name and the code.
				int result = SCardEstablishContext(SCARD_SCOPE_USER, IntPtr.Zero, IntPtr.Zero, out context_);
				if (result == 0) {
					uint protocol;
					result = SCardConnectW(context_, casCardReader, SCARD_SHARE_SHARED, SCARD_PROTOCOL_T1, out card_, out protocol);
				}
				if (result == 0)
					status_ = DescramblingStates.NoError;
				else
					BonTrace.BON_TRACE(BonTraceType.Warning, "Cannot open CAS card: Reader={0}, Result=0x{1:X8}", casCardReader, result);
			}
			catch (Exception ex) {
				// A missing winscard.dll or another interop failure lands here and also leaves the
				// status at CardNotOpen.
				BonTrace.BON_TRACE(BonTraceType.Warning, "Cannot open CAS card reader: Reader={0}\r\n{1}", casCardReader, ex.Message);
			}
		}

		internal DescramblingStates Status
		{
			get { return status_; }
		}

		internal byte[] CardID
		{
			get { return new byte[0]; }
		}

		internal bool EnableEmmProcess { get; set; }

		internal void Register(IDescrambleEvent sink)
		{
			lock (sinks_) sinks_.Add(sink);
		}

		internal void Unregister(IDescrambleEvent sink)
		{
			lock (sinks_) sinks_.Remove(sink);
		}

		/// <summary>
		/// Passes a block of packets; the scrambled ones stay as they are and are counted.
		/// </summary>
		internal void Descramble(byte[] packets, int size)
		{
			int scrambled = 0;
			for (int pos = 0; pos < size; pos += TsPacketSync.PacketSize) {
				// The top two bits of the fourth header byte are the transport scrambling control,
				// so a byte of 0x80 or 0xC0 counts the packet and 0x10 does not.
				if ((packets[pos + 3] & 0xC0) != 0)
					++scrambled;
			}
			// A block with no scrambled packet raises no event.
			if (scrambled == 0)
				return;
			cannotDescramble_ += scrambled;
			IDescrambleEvent[] sinks;
			lock (sinks_) sinks = sinks_.ToArray();
			foreach (IDescrambleEvent sink in sinks) {
				try {
					sink.OnCannotDescramble(cannotDescramble_);
				}
				catch (Exception ex) {
					BonTrace.BON_TRACE(BonTraceType.Warning, "Descramble event failed: {0}", ex.Message);
				}
			}
		}

		public void Dispose()
		{
			if (card_ != IntPtr.Zero) {
				// The card is disconnected before its context is released, and each handle is
				// zeroed, so a second Dispose does nothing.
				SCardDisconnect(card_, SCARD_LEAVE_CARD);
				card_ = IntPtr.Zero;
			}
			if (context_ != IntPtr.Zero) {
				SCardReleaseContext(context_);
				context_ = IntPtr.Zero;
			}
		}
	}
}
