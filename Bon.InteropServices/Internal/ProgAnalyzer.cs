/*
 * Splits transport-stream packets into sections per PID and keeps the programs from the PAT and
 * PMTs, service names from the SDT, network ID and name from the NIT, each service's present event
 * from the EIT, and the stream time from the TDT/TOT. Input walks the packets, Payload follows the
 * unit start flag and pointer field, Append reassembles and cuts out whole sections, and Section
 * checks the CRC and dispatches by PID and table ID. Every reader takes the same lock as Input, so
 * it sees state between two blocks, and Reset clears everything for a new channel.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Bon.Internal
{
	/// <summary>
	/// Reads the tables of the received stream (MPEG-2 PSI with the broadcast SI): PAT, PMT, SDT,
	/// NIT, EIT present/following and TDT/TOT, for the tuner's programs, network, stream time and
	/// the service filters of its queues. All members lock this object.
	/// </summary>
	internal sealed class ProgAnalyzer
	{
		/// <summary>
		/// PIDs fixed by the standards for these tables; PMT PIDs are not fixed and come from the
		/// PAT.
		/// </summary>
		private const int PatPid = 0x0000, NitPid = 0x0010, SdtPid = 0x0011, EitPid = 0x0012, TotPid = 0x0014;

		/// <summary>
		/// One service of the PAT with what its PMT and the EIT tell of it.
		/// </summary>
		private sealed class Service
		{
			internal int ServiceID;
			internal int PmtPid;
			internal int PcrPid = -1;
			internal int VideoPid = -1;
			internal int AudioPid = -1;
			/// <summary>
			/// PMT, PCR, elementary stream and ECM PIDs; replaced whole, never changed in place.
			/// </summary>
			internal HashSet<int> Pids;
			internal EpgData Present;
			/// <summary>
			/// Starts at -1, so the first EIT section of any version 0 to 31 counts as new.
			/// </summary>
			internal int EitVersion = -1;
		}

		/// <summary>
		/// A section being gathered from the packets of one PID.
		/// </summary>
		private sealed class SectionBuffer
		{
			/// <summary>
			/// Room for a 4096-byte section plus one packet's payload, since the tail of a packet
			/// can already carry the start of the next section.
			/// </summary>
			internal byte[] Data = new byte[4096 + TsPacketSync.PacketSize];
			internal int Length;
			internal bool Active;
		}

		private readonly Dictionary<int, SectionBuffer> buffers_ = new Dictionary<int, SectionBuffer>();
		private readonly List<Service> services_ = new List<Service>();
		private readonly List<ServiceInformation> sdtServices_ = new List<ServiceInformation>();
		private int patVersion_;
		private int transportStreamID_;
		private int networkID_;
		private string networkName_;
		private DateTime streamTime_;

		/// <summary>
		/// Called with the services of the SDT each time they change.
		/// </summary>
		internal Action<ServiceInformation[]> ServicesChanged;

		internal ProgAnalyzer()
		{
			Reset();
		}

		/// <summary>
		/// Starts the analysis afresh, as for a new channel.
		/// </summary>
		internal void Reset()
		{
			lock (this) {
				buffers_.Clear();
				services_.Clear();
				sdtServices_.Clear();
				// -1 matches no 5-bit version, so the first PAT after a reset is always read.
				patVersion_ = -1;
				transportStreamID_ = 0;
				networkID_ = 0;
				networkName_ = string.Empty;
				streamTime_ = DateTime.MinValue;
			}
		}

		internal int TransportStreamID
		{
			get { lock (this) return transportStreamID_; }
		}

		internal int NetworkID
		{
			get { lock (this) return networkID_; }
		}

		internal string NetworkName
		{
			get { lock (this) return networkName_; }
		}

		internal DateTime StreamTime
		{
			get { lock (this) return streamTime_; }
		}

		internal IProgramInformation[] GetPrograms()
		{
			lock (this) {
				IProgramInformation[] programs = new IProgramInformation[services_.Count];
				for (int i = 0; i < programs.Length; ++i) {
					Service s = services_[i];
					// A service the SDT has not named yet gets an empty name.
					ServiceInformation info = sdtServices_.Find(service => service.ServiceID == s.ServiceID);
					programs[i] = new ProgramInformation(s.ServiceID, s.VideoPid, s.AudioPid, s.PcrPid, info == null ? string.Empty : info.Name, s.Present);
				}
				return programs;
			}
		}

		/// <summary>
		/// The service that a service ID of -1 stands for: the first of the PAT, still -1 before it.
		/// </summary>
		internal int Resolve(int serviceID)
		{
			lock (this) {
				if (serviceID != -1)
					return serviceID;
				return services_.Count > 0 ? services_[0].ServiceID : -1;
			}
		}

		/// <summary>
		/// PIDs of a service (PMT, elementary streams, PCR, ECM), or null before its PAT entry.
		/// </summary>
		internal HashSet<int> GetServicePids(int serviceID)
		{
			lock (this) {
				Service s = Find(serviceID);
				return s == null ? null : s.Pids;
			}
		}

		/// <summary>
		/// Whether the present event of the service (of any service for 0) is this event.
		/// </summary>
		internal bool IsPresentEvent(int serviceID, int eventID)
		{
			lock (this) {
				foreach (Service s in services_) {
					// A service without a present event never matches, so this is false until the
					// EIT has been read.
					if ((serviceID == 0 || s.ServiceID == serviceID) && s.Present != null && s.Present.ProgramID == eventID)
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Builds a PAT packet that lists only this service, or null before its PAT entry.
		/// </summary>
		internal byte[] BuildPat(int serviceID, int counter)
		{
			lock (this) {
				Service s = Find(serviceID);
				if (s == null)
					return null;
				// Bytes after the section stay 0xFF, the stuffing value after a section in a
				// packet.
				byte[] packet = new byte[TsPacketSync.PacketSize];
				for (int i = 0; i < packet.Length; ++i)
					packet[i] = 0xFF;
				// Packet header for PID 0 with unit start, payload only and the caller's 4-bit
				// counter, then pointer 0, table ID 0 and section length 13 (5 header bytes, one
				// 4-byte program entry, 4 CRC bytes), stream ID, version with current_next set,
				// section numbers 0 and 0, and the service with its PMT PID.
				byte[] header = {
					TsPacketSync.SyncByte, 0x40, 0x00, (byte)(0x10 | (counter & 0x0F)), 0x00,
					0x00, 0xB0, 13,
					(byte)(transportStreamID_ >> 8), (byte)transportStreamID_, (byte)(0xC1 | ((patVersion_ & 0x1F) << 1)), 0x00, 0x00,
					(byte)(s.ServiceID >> 8), (byte)s.ServiceID, (byte)(0xE0 | (s.PmtPid >> 8)), (byte)s.PmtPid,
				};
				Buffer.BlockCopy(header, 0, packet, 0, header.Length);
				// The CRC covers the 12 section bytes from the table ID at index 5 to the end of
				// the program entry and is stored big-endian in bytes 17 to 20.
				uint crc = Crc32(packet, 5, 12);
				packet[17] = (byte)(crc >> 24);
				packet[18] = (byte)(crc >> 16);
				packet[19] = (byte)(crc >> 8);
				packet[20] = (byte)crc;
				return packet;
			}
		}

		private Service Find(int serviceID)
		{
			foreach (Service s in services_) {
				if (s.ServiceID == serviceID)
					return s;
			}
			return null;
		}

		private bool IsPmtPid(int pid)
		{
			foreach (Service s in services_) {
				if (s.PmtPid == pid)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Reads the table packets of a block of synchronized packets.
		/// </summary>
		internal void Input(byte[] packets, int size)
		{
			lock (this) {
				// Only whole 188-byte packets are read, so blocks must start on a packet boundary
				// and a trailing partial packet is ignored.
				for (int pos = 0; pos + TsPacketSync.PacketSize <= size; pos += TsPacketSync.PacketSize) {
					int pid = TsPacketSync.ReadPid(packets, pos + 1);
					// Packets with the transport error indicator set are skipped.
					if ((packets[pos + 1] & 0x80) != 0)
						continue;
					if (pid != PatPid && pid != NitPid && pid != SdtPid && pid != EitPid && pid != TotPid && !IsPmtPid(pid))
						continue;
					// Bit 0 of adaptation_field_control means a payload follows; bit 1 means an
					// adaptation field, whose length byte is skipped along with it.
					int control = (packets[pos + 3] >> 4) & 0x03;
					if ((control & 0x01) == 0)
						continue;
					// With an adaptation field of length 7, the payload starts at pos + 4 + 1 + 7
					// = pos + 12.
					int start = pos + 4 + ((control & 0x02) != 0 ? 1 + packets[pos + 4] : 0);
					int end = pos + TsPacketSync.PacketSize;
					if (start < end)
						Payload(pid, packets, start, end, (packets[pos + 1] & 0x40) != 0);
				}
			}
		}

		private void Payload(int pid, byte[] packet, int start, int end, bool unitStart)
		{
			SectionBuffer buffer;
			if (!buffers_.TryGetValue(pid, out buffer))
				buffers_[pid] = buffer = new SectionBuffer();
			if (unitStart) {
				// The pointer field counts the bytes that finish the previous section before a new
				// one starts; they go to the old section only if one was being gathered and they
				// fit in the packet.
				int pointer = packet[start++];
				if (buffer.Active && start + pointer <= end)
					Append(pid, buffer, packet, start, start + pointer);
				start += pointer;
				// The buffer restarts at the new section, so an older section still unfinished
				// here is dropped.
				buffer.Length = 0;
				buffer.Active = true;
			}
			else if (!buffer.Active) {
				return;
			}
			if (start < end)
				Append(pid, buffer, packet, start, end);
		}

		/// <summary>
		/// Adds payload bytes to the PID's buffer and handles every section they complete.
		/// </summary>
		private void Append(int pid, SectionBuffer buffer, byte[] data, int start, int end)
		{
			int size = end - start;
			// On overflow the partial data is dropped and the PID waits for the next unit start.
			if (buffer.Length + size > buffer.Data.Length) {
				buffer.Length = 0;
				buffer.Active = false;
				return;
			}
			Buffer.BlockCopy(data, start, buffer.Data, buffer.Length, size);
			buffer.Length += size;

			int pos = 0;
			// Several sections may sit back to back; three bytes are needed to read a section
			// length.
			while (buffer.Length - pos >= 3) {
				if (buffer.Data[pos] == 0xFF) {
					// Stuffing: nothing more until the next unit start.
					buffer.Length = 0;
					buffer.Active = false;
					return;
				}
				// Example: bytes 0xB0 0x11 give a length of 17, so the whole section is 20 bytes.
				int total = 3 + (((buffer.Data[pos + 1] & 0x0F) << 8) | buffer.Data[pos + 2]);
				if (buffer.Length - pos < total)
					break;
				Section(pid, buffer.Data, pos, total);
				pos += total;
			}
			// The unfinished tail moves to the front so the next packet's bytes append after it.
			buffer.Length -= pos;
			Buffer.BlockCopy(buffer.Data, pos, buffer.Data, 0, buffer.Length);
		}

		private void Section(int pid, byte[] d, int pos, int total)
		{
			int tableID = d[pos];
			bool syntax = (d[pos + 1] & 0x80) != 0;
			if (syntax) {
				// Long-form sections need at least 12 bytes, a CRC over the whole section that
				// comes out 0, and current_next_indicator set.
				if (total < 12 || Crc32(d, pos, total) != 0 || (d[pos + 5] & 0x01) == 0)
					return;
			}
			// end stops before the CRC, so the readers never take it for data.
			int end = pos + total - (syntax ? 4 : 0);
			try {
				if (pid == PatPid && tableID == 0x00)
					ReadPat(d, pos, end);
				else if (tableID == 0x02 && IsPmtPid(pid))
					ReadPmt(pid, d, pos, end);
				else if (pid == SdtPid && tableID == 0x42)
					ReadSdt(d, pos, end);
				else if (pid == NitPid && tableID == 0x40)
					ReadNit(d, pos, end);
				else if (pid == EitPid && tableID == 0x4E)
					ReadEit(d, pos, end);
				else if (pid == TotPid && (tableID == 0x70 || tableID == 0x73) && total >= 8)
					streamTime_ = ReadTime(d, pos + 3);
			}
			catch (IndexOutOfRangeException) {
				// A section whose lengths run past its end is left out.
				BonTrace.BON_TRACE(BonTraceType.Debug, "Malformed section: PID=0x{0:X4}, TableID=0x{1:X2}", pid, tableID);
			}
		}

		private void ReadPat(byte[] d, int pos, int end)
		{
			int version = (d[pos + 5] >> 1) & 0x1F;
			// A PAT with the same version is ignored, so services keep their PMT and EIT data.
			if (version == patVersion_)
				return;
			patVersion_ = version;
			transportStreamID_ = (d[pos + 3] << 8) | d[pos + 4];
			List<Service> services = new List<Service>();
			for (int i = pos + 8; i + 4 <= end; i += 4) {
				int number = (d[i] << 8) | d[i + 1];
				int pmtPid = TsPacketSync.ReadPid(d, i + 2);
				// Program number 0 points to the NIT, not a service.
				if (number == 0)
					continue;
				Service s = Find(number);
				// A service whose PMT PID is unchanged keeps its object and data; otherwise it
				// starts fresh with only its PMT PID.
				if (s == null || s.PmtPid != pmtPid)
					s = new Service { ServiceID = number, PmtPid = pmtPid, Pids = new HashSet<int> { pmtPid } };
				services.Add(s);
			}
			// Services missing from the new PAT are dropped.
			services_.Clear();
			services_.AddRange(services);
		}

		private void ReadPmt(int pid, byte[] d, int pos, int end)
		{
			// The program number picks the service; a PMT on another PID than its PAT entry gave
			// is ignored.
			Service s = Find((d[pos + 3] << 8) | d[pos + 4]);
			if (s == null || s.PmtPid != pid)
				return;
			HashSet<int> pids = new HashSet<int> { pid };
			s.PcrPid = TsPacketSync.ReadPid(d, pos + 8);
			pids.Add(s.PcrPid);
			// program_info_length; the stream loop starts after those descriptors.
			int infoLength = ((d[pos + 10] & 0x0F) << 8) | d[pos + 11];
			AddEcmPids(pids, d, pos + 12, pos + 12 + infoLength);
			s.VideoPid = -1;
			s.AudioPid = -1;
			for (int i = pos + 12 + infoLength; i + 5 <= end; ) {
				int type = d[i];
				int esPid = TsPacketSync.ReadPid(d, i + 1);
				int esInfoLength = ((d[i + 3] & 0x0F) << 8) | d[i + 4];
				pids.Add(esPid);
				AddEcmPids(pids, d, i + 5, Math.Min(end, i + 5 + esInfoLength));
				// Only the first stream of a listed video or audio type is recorded; every
				// stream's PID still goes into the set.
				if (s.VideoPid < 0 && (type == 0x01 || type == 0x02 || type == 0x10 || type == 0x1B || type == 0x24))
					s.VideoPid = esPid;
				if (s.AudioPid < 0 && (type == 0x03 || type == 0x04 || type == 0x0F || type == 0x11 || type == 0x81))
					s.AudioPid = esPid;
				i += 5 + esInfoLength;
			}
			// A new set is assigned at the end, so a set already handed out by GetServicePids
			// never changes under its holder.
			s.Pids = pids;
		}

		/// <summary>
		/// Adds the ECM PIDs of the CA descriptors in a descriptor loop.
		/// </summary>
		private static void AddEcmPids(HashSet<int> pids, byte[] d, int start, int end)
		{
			for (int j = start; j + 2 <= end; j += 2 + d[j + 1]) {
				// A CA descriptor holds its ECM PID in bytes 4 and 5, read only when the
				// descriptor is long enough.
				if (d[j] == 0x09 && d[j + 1] >= 4 && j + 6 <= end)
					pids.Add(TsPacketSync.ReadPid(d, j + 4));
			}
		}

		private void ReadSdt(byte[] d, int pos, int end)
		{
			bool changed = false;
			// The service loop follows the 11-byte SDT header: 8 section bytes, the original
			// network ID and one reserved byte.
			for (int i = pos + 11; i + 5 <= end; ) {
				int serviceID = (d[i] << 8) | d[i + 1];
				int loopLength = ((d[i + 3] & 0x0F) << 8) | d[i + 4];
				int loopEnd = Math.Min(end, i + 5 + loopLength);
				for (int j = i + 5; j + 2 <= loopEnd; j += 2 + d[j + 1]) {
					// Only service descriptors that fit the loop are read; the name follows the
					// service type byte and the provider name.
					if (d[j] != 0x48 || j + 2 + d[j + 1] > loopEnd)
						continue;
					int providerLength = d[j + 3];
					int nameLength = d[j + 4 + providerLength];
					string name = AribString.Decode(d, j + 5 + providerLength, Math.Min(nameLength, loopEnd - (j + 5 + providerLength)));
					int index = sdtServices_.FindIndex(info => info.ServiceID == serviceID);
					// Entries are replaced, not changed, and ServicesChanged fires at most once
					// per section, with a copy of the list, only when a name is new or different.
					if (index < 0 || sdtServices_[index].Name != name) {
						if (index < 0)
							sdtServices_.Add(new ServiceInformation(name, serviceID));
						else
							sdtServices_[index] = new ServiceInformation(name, serviceID);
						changed = true;
					}
				}
				i += 5 + loopLength;
			}
			if (changed && ServicesChanged != null)
				ServicesChanged(sdtServices_.ToArray());
		}

		private void ReadNit(byte[] d, int pos, int end)
		{
			// The network name comes from the first descriptor loop; with several name descriptors
			// the last one wins.
			networkID_ = (d[pos + 3] << 8) | d[pos + 4];
			int length = ((d[pos + 8] & 0x0F) << 8) | d[pos + 9];
			int loopEnd = Math.Min(end, pos + 10 + length);
			for (int j = pos + 10; j + 2 <= loopEnd; j += 2 + d[j + 1]) {
				if (d[j] == 0x40)
					networkName_ = AribString.Decode(d, j + 2, Math.Min(d[j + 1], loopEnd - j - 2));
			}
		}

		/// <summary>
		/// Reads the present event (section 0) of an EIT present/following section.
		/// </summary>
		private void ReadEit(byte[] d, int pos, int end)
		{
			Service s = Find((d[pos + 3] << 8) | d[pos + 4]);
			int version = (d[pos + 5] >> 1) & 0x1F;
			// Only section 0 holds the present event; an unchanged version is skipped, so the
			// event is rebuilt only when the EIT changes.
			if (s == null || d[pos + 6] != 0 || s.EitVersion == version)
				return;
			s.EitVersion = version;
			int i = pos + 14;
			// The event loop follows the 14-byte header; with no room for a 12-byte event entry
			// the present event is cleared.
			if (i + 12 > end) {
				s.Present = null;
				return;
			}
			EpgData epg = new EpgData();
			DateTime start = ReadTime(d, i + 2);
			DateTime endTime = DateTime.MinValue;
			// The duration is three BCD bytes; all 0xFF leaves the end at MinValue, as does an
			// undefined start. Example: 20:00:00 with 01 30 00 ends at 21:30:00.
			if (start != DateTime.MinValue && !(d[i + 7] == 0xFF && d[i + 8] == 0xFF && d[i + 9] == 0xFF))
				endTime = start + new TimeSpan(Bcd(d[i + 7]), Bcd(d[i + 8]), Bcd(d[i + 9]));
			// Bit 4 of byte 10 is free_CA_mode, taken as scrambled.
			epg.SetEvent((d[i] << 8) | d[i + 1], start, endTime, (d[i + 10] & 0x10) != 0);

			int loopEnd = Math.Min(end, i + 12 + (((d[i + 10] & 0x0F) << 8) | d[i + 11]));
			List<byte[]> descriptions = new List<byte[]>();
			List<List<byte>> items = new List<List<byte>>();
			bool hasVideo = false, hasAudio = false, hasExtend = false;
			for (int j = i + 12; j + 2 <= loopEnd; j += 2 + d[j + 1]) {
				int tag = d[j], length = d[j + 1];
				int k = j + 2;
				// A descriptor running past the loop ends the scan.
				if (k + length > loopEnd)
					break;
				switch (tag) {
					case 0x4D: {							// short event
						// A 3-byte language code comes first, then the name and text, each with a
						// length byte.
						int nameLength = d[k + 3];
						int textLength = d[k + 4 + nameLength];
						epg.SetShortInfo(AribString.Decode(d, k + 4, nameLength), AribString.Decode(d, k + 5 + nameLength, textLength));
						break;
					}
					case 0x4E: {							// extended event: items go on across descriptors
						hasExtend = true;
						int itemsEnd = k + 5 + d[k + 4];
						for (int m = k + 5; m < itemsEnd; ) {
							int descriptionLength = d[m];
							int itemLength = d[m + 1 + descriptionLength];
							// An item with an empty description continues the previous item's
							// text, so text split across extended event descriptors is joined
							// before it is decoded.
							if (descriptionLength > 0 || items.Count == 0) {
								byte[] description = new byte[descriptionLength];
								Buffer.BlockCopy(d, m + 1, description, 0, descriptionLength);
								descriptions.Add(description);
								items.Add(new List<byte>());
							}
							for (int n = 0; n < itemLength; ++n)
								items[items.Count - 1].Add(d[m + 2 + descriptionLength + n]);
							m += 2 + descriptionLength + itemLength;
						}
						break;
					}
					case 0x50:								// component (video)
						if (!hasVideo) {
							hasVideo = true;
							int type = d[k + 1];
							int resolution;
							// The high nibble of the component type picks the line count and the
							// progressive flag; the low nibble of 2 or more counts as wide, and
							// exactly 2 as pan and scan.
							switch (type >> 4) {
								case 0x0: case 0xA: resolution = 480; break;
								case 0x9: resolution = 2160; break;
								case 0xB: case 0xE: resolution = 1080; break;
								case 0xC: resolution = 720; break;
								case 0xD: resolution = 240; break;
								default: resolution = 180; break;
							}
							int aspect = type & 0x0F;
							epg.SetVideoInfo(resolution, (type >> 4) != 0x0 && (type >> 4) != 0xB, aspect >= 2, aspect == 2);
						}
						break;
					case 0xC4:								// audio component
						if (!hasAudio) {
							hasAudio = true;
							int type = d[k + 1];
							epg.SetAudioInfo(type == 0x01 ? AudioModes.Monoral : type == 0x02 ? AudioModes.Dual :
								type == 0x03 ? AudioModes.Stereo : (type >= 0x04 && type <= 0x09) ? AudioModes.Surround : AudioModes.Undefined);
						}
						break;
					case 0x54: {							// content
						// Each content entry is two bytes and only the first is kept, so a 4-byte
						// descriptor yields two genre bytes.
						byte[] genres = new byte[length / 2];
						for (int m = 0; m < genres.Length; ++m)
							genres[m] = d[k + m * 2];
						epg.SetContentInfo(genres);
						break;
					}
				}
			}
			if (hasExtend) {
				StringBuilder detail = new StringBuilder();
				for (int m = 0; m < items.Count; ++m) {
					if (m > 0)
						detail.Append("\r\n");
					byte[] item = items[m].ToArray();
					// Each item is its description and text on separate lines, items separated by
					// a line break.
					detail.Append(AribString.Decode(descriptions[m], 0, descriptions[m].Length)).Append("\r\n").Append(AribString.Decode(item, 0, item.Length));
				}
				epg.SetExtendInfo(detail.ToString());
			}
			s.Present = epg;
		}

		private static int Bcd(byte value)
		{
			// Example: 0x45 gives 45.
			return (value >> 4) * 10 + (value & 0x0F);
		}

		/// <summary>
		/// Reads a time as the stream carries it (JST): an MJD date and a BCD time.
		/// </summary>
		private static DateTime ReadTime(byte[] d, int i)
		{
			int mjd = (d[i] << 8) | d[i + 1];
			if (mjd == 0xFFFF)
				return DateTime.MinValue;
			// An MJD of 0xFFFF means undefined and gives MinValue; otherwise the date and BCD time
			// are kept as sent, with no conversion of time zone.
			return new DateTime(1858, 11, 17).AddDays(mjd) + new TimeSpan(Bcd(d[i + 2]), Bcd(d[i + 3]), Bcd(d[i + 4]));
		}

		/// <summary>
		/// CRC-32 of MPEG-2 sections; over a whole section with its CRC it gives 0.
		/// </summary>
		internal static uint Crc32(byte[] data, int offset, int length)
		{
			// MSB-first with polynomial 0x04C11DB7, an all-ones start and no final XOR, computed
			// bit by bit without a table.
			uint crc = 0xFFFFFFFF;
			for (int i = offset; i < offset + length; ++i) {
				crc ^= (uint)data[i] << 24;
				for (int bit = 0; bit < 8; ++bit)
					crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ 0x04C11DB7 : crc << 1;
			}
			return crc;
		}
	}
}
