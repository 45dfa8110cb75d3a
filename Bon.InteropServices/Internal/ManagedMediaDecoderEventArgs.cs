/*
 * Defines event arguments that carry a raw IMediaDecoder pointer, an event ID and a 64-bit
 * parameter. MediaDecoderEventHandler receives them. The two structs only fix sequential layouts
 * of 56 and 8 bytes.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Bon.Internal
{
	[StructLayout(LayoutKind.Sequential, Size = 56)]
	internal struct MediaDecoderHandlerTrampoline
	{
		private long reserved_;
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct IMediaDecoder
	{
		private long reserved_;
	}

	internal delegate void MediaDecoderEventHandler(MediaDecoderEventArgs e);

	internal class MediaDecoderEventArgs : EventArgs
	{
		/// <summary>
		/// The pointer is stored exactly as given and nothing here frees it, so it is only valid
		/// for as long as the code that raised the event keeps it valid.
		/// </summary>
		private readonly unsafe IMediaDecoder* pDecoder_;
		private readonly int   eventID_;
		private readonly ulong param_;

		/// <summary>
		/// All three values are stored without checks; a null pointer or any event ID is accepted.
		/// </summary>
		public unsafe MediaDecoderEventArgs(IMediaDecoder* pDecoder,
		                             int    eventID,
		                             ulong param)
			: base()
		{
			pDecoder_ = pDecoder;
			eventID_  = eventID;
			param_    = param;
		}

		public unsafe IMediaDecoder* MediaDecoder
		{
			get {
				return pDecoder_;
			}
		}

		public int EventID
		{
			get {
				return eventID_;
			}
		}

		/// <summary>
		/// Returned unchanged as the raw 64-bit value passed to the constructor; its meaning
		/// depends on EventID.
		/// </summary>
		public ulong Parameter
		{
			get {
				return param_;
			}
		}
	}
}
