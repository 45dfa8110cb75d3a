using System;
using System.Collections.Generic;

namespace Bon.Internal
{
	/// <summary>
	/// Keeps 188-byte packet sync over the device reads and counts sync, format, transport-error
	/// and continuity errors, raising IPacketSyncEvent with the running count.
	/// </summary>
	internal sealed class TsPacketSync
	{
		internal const int PacketSize = 188;
		internal const byte SyncByte = 0x47;

		private readonly List<IPacketSyncEvent> sinks_ = new List<IPacketSyncEvent>();
		private readonly int[] lastCounters_ = new int[0x2000];
		private byte[] work_ = new byte[0];
		private byte[] output_ = new byte[0];
		private int pending_;
		private bool synchronized_;
		private int syncErrors_;
		private int formatErrors_;
		private int transportErrors_;
		private int continuityErrors_;

		/// <summary>
		/// Reads a 13-bit PID, as packet headers and PSI tables carry it, from two bytes.
		/// </summary>
		internal static int ReadPid(byte[] data, int index)
		{
			return ((data[index] & 0x1F) << 8) | data[index + 1];
		}

		internal TsPacketSync()
		{
			Reset();
		}

		internal void Register(IPacketSyncEvent sink)
		{
			lock (sinks_) sinks_.Add(sink);
		}

		internal void Unregister(IPacketSyncEvent sink)
		{
			lock (sinks_) sinks_.Remove(sink);
		}

		/// <summary>
		/// Forgets the stream before a new channel: pending bytes, sync and continuity counters.
		/// </summary>
		internal void Reset()
		{
			pending_ = 0;
			synchronized_ = false;
			for (int i = 0; i < lastCounters_.Length; ++i)
				lastCounters_[i] = -1;
		}

		/// <summary>
		/// Takes a device read and returns the whole synchronized packets found so far; the rest
		/// waits for the next read.
		/// </summary>
		internal byte[] Synchronize(byte[] data, int size, out int length)
		{
			int total = pending_ + size;
			if (work_.Length < total) {
				byte[] work = new byte[total];
				Buffer.BlockCopy(work_, 0, work, 0, pending_);
				work_ = work;
				output_ = new byte[total];
			}
			Buffer.BlockCopy(data, 0, work_, pending_, size);

			length = 0;
			int pos = 0;
			while (total - pos >= PacketSize) {
				if (!synchronized_) {
					// Two sync bytes one packet apart lock the sync.
					if (total - pos <= PacketSize)
						break;
					if (work_[pos] != SyncByte || work_[pos + PacketSize] != SyncByte) {
						++pos;
						continue;
					}
					synchronized_ = true;
				}
				else if (work_[pos] != SyncByte) {
					synchronized_ = false;
					int count = ++syncErrors_;
					Raise(sink => sink.OnSynchronizedError(count));
					++pos;
					continue;
				}
				Check(work_, pos);
				Buffer.BlockCopy(work_, pos, output_, length, PacketSize);
				length += PacketSize;
				pos += PacketSize;
			}
			pending_ = total - pos;
			Buffer.BlockCopy(work_, pos, work_, 0, pending_);
			return output_;
		}

		/// <summary>
		/// Counts the errors of one packet; the packet passes unchanged.
		/// </summary>
		private void Check(byte[] packet, int pos)
		{
			if ((packet[pos + 1] & 0x80) != 0) {
				int count = ++transportErrors_;
				Raise(sink => sink.OnTransportError(count));
				return;
			}
			int control = (packet[pos + 3] >> 4) & 0x03;
			int adaptationLength = packet[pos + 4];
			if (control == 0 || (control == 2 && adaptationLength != 183) || (control == 3 && adaptationLength > 182)) {
				int count = ++formatErrors_;
				Raise(sink => sink.OnFormatError(count));
				return;
			}
			int pid = ReadPid(packet, pos + 1);
			if (pid == 0x1FFF)
				return;
			int counter = packet[pos + 3] & 0x0F;
			bool discontinuity = (control & 0x02) != 0 && adaptationLength > 0 && (packet[pos + 5] & 0x80) != 0;
			int last = lastCounters_[pid];
			lastCounters_[pid] = counter;
			if (last >= 0 && !discontinuity) {
				// A packet with payload steps the counter; a repeat of the last one is allowed.
				bool ok = (control & 0x01) != 0 ? (counter == ((last + 1) & 0x0F) || counter == last) : counter == last;
				if (!ok) {
					int count = ++continuityErrors_;
					Raise(sink => sink.OnContinuityError(count));
				}
			}
		}

		private void Raise(Action<IPacketSyncEvent> action)
		{
			IPacketSyncEvent[] sinks;
			lock (sinks_) sinks = sinks_.ToArray();
			foreach (IPacketSyncEvent sink in sinks) {
				try {
					action(sink);
				}
				catch (Exception ex) {
					BonTrace.BON_TRACE(BonTraceType.Warning, "Packet sync event failed: {0}", ex.Message);
				}
			}
		}
	}
}
