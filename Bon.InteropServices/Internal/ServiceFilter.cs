using System;
using System.Collections.Generic;

namespace Bon.Internal
{
	/// <summary>
	/// What one queue passes of the stream. Service 0 keeps the whole stream; another service keeps
	/// its PMT, elementary streams, PCR and ECM, the SI tables and a PAT that lists only it, and -1
	/// takes the first service of the PAT. A program ID other than -1 holds the output back until
	/// that event is present.
	/// </summary>
	internal sealed class ServiceFilter
	{
		/// <summary>
		/// PIDs below this one carry the PAT and the SI tables.
		/// </summary>
		private const int FirstServicePid = 0x0030;

		private readonly ProgAnalyzer analyzer_;
		private volatile int serviceID_;
		private volatile int programID_;
		private volatile bool started_;
		private int patCounter_;

		internal ServiceFilter(ProgAnalyzer analyzer, int serviceID, int programID)
		{
			analyzer_ = analyzer;
			serviceID_ = serviceID;
			ProgramID = programID;
		}

		internal int ServiceID
		{
			get { return serviceID_; }
			set { serviceID_ = value; }
		}

		internal int ProgramID
		{
			get { return programID_; }
			set {
				programID_ = value;
				started_ = value == -1;
			}
		}

		/// <summary>
		/// Returns a new buffer with what passes of a block of synchronized packets.
		/// </summary>
		internal byte[] Filter(byte[] packets, int size, out int length)
		{
			length = 0;
			int serviceID = analyzer_.Resolve(serviceID_);
			if (serviceID < 0)
				return null;
			if (!started_) {
				if (!analyzer_.IsPresentEvent(serviceID, programID_))
					return null;
				started_ = true;
			}
			byte[] output = new byte[size];
			if (serviceID == 0) {
				Buffer.BlockCopy(packets, 0, output, 0, size);
				length = size;
				return output;
			}
			HashSet<int> pids = analyzer_.GetServicePids(serviceID);
			for (int pos = 0; pos + TsPacketSync.PacketSize <= size; pos += TsPacketSync.PacketSize) {
				int pid = TsPacketSync.ReadPid(packets, pos + 1);
				if (pid == 0) {
					byte[] pat = ((packets[pos + 1] & 0x40) != 0) ? analyzer_.BuildPat(serviceID, patCounter_) : null;
					if (pat == null)
						continue;
					patCounter_ = (patCounter_ + 1) & 0x0F;
					Buffer.BlockCopy(pat, 0, output, length, pat.Length);
				}
				else if (pid < FirstServicePid || (pids != null && pids.Contains(pid))) {
					Buffer.BlockCopy(packets, pos, output, length, TsPacketSync.PacketSize);
				}
				else {
					continue;
				}
				length += TsPacketSync.PacketSize;
			}
			return output;
		}
	}
}
