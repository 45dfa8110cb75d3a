using System;
using System.Runtime.InteropServices;

namespace Bon
{
    /// <summary>
    /// Event sink for packet synchronization event.
    /// </summary>
    [Guid("612F7116-A36B-4de3-B455-DF0A456BACA3")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IPacketSyncEvent
    {
        /// <summary>
        /// Caught when Bon.Tuner loses synchronization of incoming stream.
        /// </summary>
        /// <param name="count">Error count.</param>
        void OnSynchronizedError(
            [In, MarshalAs(UnmanagedType.I4)]
			int count
            );

        /// <summary>
        /// Caught when Bon.Tuner receives an incoming packet which has a format error.
        /// </summary>
        /// <param name="count">Error count.</param>
        void OnFormatError(
            [In, MarshalAs(UnmanagedType.I4)]
			int count
			);

        /// <summary>
        /// Caught when Bon.Tuner receives an incoming packet which detects a transport error indicator.
        /// </summary>
        /// <param name="count">Error count.</param>
        void OnTransportError(
            [In, MarshalAs(UnmanagedType.I4)]
			int count
            );

        /// <summary>
        /// Caught when Bon.Tuner receives an incoming packet which detects invalid or wrong continuity counter sequence.
        /// </summary>
        /// <param name="count">Error count.</param>
        void OnContinuityError(
            [In, MarshalAs(UnmanagedType.I4)]
			int count
            );
    }
}
