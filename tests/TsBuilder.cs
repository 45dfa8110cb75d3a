using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Bon.Tests
{
	/// <summary>
	/// Builds transport streams for the tests: packets, PSI/SI sections and broadcast text.
	/// </summary>
	internal sealed class TsBuilder
	{
		private readonly Dictionary<int, int> counters_ = new Dictionary<int, int>();
		private readonly MemoryStream stream_ = new MemoryStream();

		public byte[] ToArray() => stream_.ToArray();

		public int PacketCount => (int)(stream_.Length / 188);

		private int NextCounter(int pid)
		{
			counters_.TryGetValue(pid, out int cc);
			counters_[pid] = (cc + 1) & 0x0F;
			return cc;
		}

		/// <summary>
		/// A payload-only packet; the payload is padded with 0xFF.
		/// </summary>
		public static byte[] Packet(int pid, int counter, bool unitStart, byte[] payload, int offset = 0, int count = -1)
		{
			if (count < 0) count = payload.Length - offset;
			byte[] packet = new byte[188];
			for (int i = 0; i < packet.Length; i++) packet[i] = 0xFF;
			packet[0] = 0x47;
			packet[1] = (byte)((unitStart ? 0x40 : 0) | (pid >> 8));
			packet[2] = (byte)pid;
			packet[3] = (byte)(0x10 | (counter & 0x0F));
			Buffer.BlockCopy(payload, offset, packet, 4, count);
			return packet;
		}

		public void Add(byte[] packet) => stream_.Write(packet, 0, packet.Length);

		/// <summary>
		/// A packet of elementary stream data whose bytes tell the PID.
		/// </summary>
		public void AddData(int pid)
		{
			byte[] payload = new byte[184];
			for (int i = 0; i < payload.Length; i++) payload[i] = (byte)(pid + i);
			Add(Packet(pid, NextCounter(pid), false, payload));
		}

		/// <summary>
		/// A section behind a pointer field, split over as many packets as it needs.
		/// </summary>
		public void AddSection(int pid, byte[] section)
		{
			byte[] payload = new byte[section.Length + 1];
			Buffer.BlockCopy(section, 0, payload, 1, section.Length);
			for (int pos = 0; pos < payload.Length; pos += 184)
				Add(Packet(pid, NextCounter(pid), pos == 0, payload, pos, Math.Min(184, payload.Length - pos)));
		}

		/// <summary>
		/// A long-form section (with section syntax) and its CRC.
		/// </summary>
		public static byte[] Section(int tableID, int extension, int version, int number, byte[] body)
		{
			var s = new List<byte> { (byte)tableID, 0, 0, (byte)(extension >> 8), (byte)extension, (byte)(0xC1 | (version << 1)), (byte)number, (byte)number };
			s.AddRange(body);
			int length = s.Count - 3 + 4;
			s[1] = (byte)(0xB0 | (length >> 8));
			s[2] = (byte)length;
			uint crc = Crc32(s.ToArray());
			s.AddRange(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
			return s.ToArray();
		}

		public static uint Crc32(byte[] data)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in data) {
				crc ^= (uint)b << 24;
				for (int bit = 0; bit < 8; bit++) crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ 0x04C11DB7 : crc << 1;
			}
			return crc;
		}

		public static byte[] Descriptor(int tag, params byte[][] parts)
		{
			var d = new List<byte> { (byte)tag, 0 };
			foreach (byte[] part in parts) d.AddRange(part);
			d[1] = (byte)(d.Count - 2);
			return d.ToArray();
		}

		public static byte[] Bytes(params int[] values) => Array.ConvertAll(values, v => (byte)v);

		public static byte[] Concat(params byte[][] parts)
		{
			var all = new List<byte>();
			foreach (byte[] part in parts) all.AddRange(part);
			return all.ToArray();
		}

		/// <summary>
		/// A length byte and the bytes.
		/// </summary>
		public static byte[] WithLength(byte[] text) => Concat(Bytes(text.Length), text);

		/// <summary>
		/// Kanji text as the 8-unit coding carries it with its initial G0: JIS X 0208 in GL.
		/// </summary>
		public static byte[] Kanji(string text)
		{
			byte[] euc = Encoding.GetEncoding("euc-jp").GetBytes(text);
			return Array.ConvertAll(euc, b => (byte)(b & 0x7F));
		}

		/// <summary>
		/// Alphanumeric text: LS1 invokes G1 (alphanumeric) into GL.
		/// </summary>
		public static byte[] Alphanumeric(string text) => Concat(Bytes(0x0E), Encoding.ASCII.GetBytes(text));

		/// <summary>
		/// An MJD date with a BCD time.
		/// </summary>
		public static byte[] Time(DateTime time)
		{
			int mjd = (int)(time.Date - new DateTime(1858, 11, 17)).TotalDays;
			return Bytes(mjd >> 8, mjd, Bcd(time.Hour), Bcd(time.Minute), Bcd(time.Second));
		}

		public static int Bcd(int value) => (value / 10) << 4 | value % 10;
	}
}
