/*
 * Tests for the stream analyzer, run against a synthetic broadcast stored as a channel file.
 * Broadcast.Build writes the transport stream tables for two services: program association and
 * program maps, service names, network name, one present event with its EPG descriptors for the
 * first service, and a time table. It then adds media packets for both services. Broadcast.Tune
 * opens the first tuner on that channel and polls until the analyzer has read the tables. The
 * tests check what the tuner reports, how a queue filters packets and rewrites the program
 * association table, and how service names are decoded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;
using static Bon.Tests.TsBuilder;

namespace Bon.Tests
{
	/// <summary>
	/// A broadcast with two services, their names, a present event with every EPG part, and a TOT.
	/// </summary>
	internal static class Broadcast
	{
		public const int TransportStreamID = 0x7FE0, NetworkID = 0x7FE1, EventID = 0x1234;
		/// <summary>
		/// Start is the event start that the EPG must report, and Now is the time the TOT carries,
		/// which StreamTime must equal.
		/// </summary>
		public static readonly DateTime Start = new DateTime(2026, 12, 13, 21, 0, 0), Now = new DateTime(2026, 12, 13, 21, 15, 30);
		/// <summary>
		/// Repeated so its encoded form runs past the 200 bytes that the first extended event
		/// descriptor takes, leaving the rest for a second one.
		/// </summary>
		public static readonly string Detail = string.Concat(Enumerable.Repeat("番組の詳しい内容です。", 12));

		/// <summary>
		/// With no name given, the second service is named "ABC TV"; the decoder test passes
		/// hand-built bytes here instead.
		/// </summary>
		public static byte[] Build(byte[] secondName = null)
		{
			var ts = new TsBuilder();
			ts.AddSection(0x0000, Section(0x00, TransportStreamID, 0, 0, Bytes(0x00, 0x00, 0xE0, 0x10, 0x04, 0x01, 0xE1, 0xF0, 0x04, 0x02, 0xE1, 0xF1)));
			ts.AddSection(0x01F0, Section(0x02, 0x0401, 0, 0, Bytes(0xE1, 0x11, 0xF0, 0x00, 0x02, 0xE1, 0x11, 0xF0, 0x00, 0x0F, 0xE1, 0x12, 0xF0, 0x00)));
			ts.AddSection(0x01F1, Section(0x02, 0x0402, 0, 0, Bytes(0xE1, 0x21, 0xF0, 0x00, 0x1B, 0xE1, 0x21, 0xF0, 0x00, 0x0F, 0xE1, 0x22, 0xF0, 0x00)));
			ts.AddSection(0x0011, Section(0x42, TransportStreamID, 0, 0, Concat(Bytes(NetworkID >> 8, NetworkID, 0xFF),
				SdtService(0x0401, Kanji("日本放送")), SdtService(0x0402, secondName ?? Alphanumeric("ABC TV")))));
			// The name is stored as two text parts, which the analyzer joins into "東京Net".
			byte[] networkName = Descriptor(0x40, Kanji("東京"), Alphanumeric("Net"));
			ts.AddSection(0x0010, Section(0x40, NetworkID, 0, 0, Concat(Bytes(0xF0, networkName.Length), networkName, Bytes(0xF0, 0x00))));
			byte[] detail = Kanji(Detail);
			// The short event descriptor carries the title and info. The first extended descriptor
			// carries the item name and the first 200 detail bytes, and the second carries an
			// empty item name and the rest, so both parts must be joined into one item. The
			// remaining descriptors supply the video, audio and genre values the test checks.
			byte[] descriptors = Concat(
				Descriptor(0x4D, Encoding.ASCII.GetBytes("jpn"), WithLength(Kanji("ニュース")), WithLength(Alphanumeric("Today"))),
				Descriptor(0x4E, Bytes(0x01), Encoding.ASCII.GetBytes("jpn"), WithLength(Concat(WithLength(Kanji("内容")), WithLength(detail.Take(200).ToArray()))), Bytes(0)),
				Descriptor(0x4E, Bytes(0x11), Encoding.ASCII.GetBytes("jpn"), WithLength(Concat(Bytes(0), WithLength(detail.Skip(200).ToArray()))), Bytes(0)),
				Descriptor(0x50, Bytes(0xF1, 0xB3, 0x00), Encoding.ASCII.GetBytes("jpn")),
				Descriptor(0xC4, Bytes(0xF2, 0x03, 0x10, 0x0F, 0xFF, 0x7F), Encoding.ASCII.GetBytes("jpn")),
				Descriptor(0x54, Bytes(0x42, 0xFF, 0x71, 0xFF)));
			// The only event section, for service 0x0401, so the second service ends up with no
			// EPG; the duration bytes give the 90 minutes the end-time assertion expects.
			ts.AddSection(0x0012, Section(0x4E, 0x0401, 0, 0, Concat(Bytes(TransportStreamID >> 8, TransportStreamID, NetworkID >> 8, NetworkID, 0x01, 0x4E,
				EventID >> 8, EventID & 0xFF), Time(Start), Bytes(0x01, 0x30, 0x00, 0x80 | (descriptors.Length >> 8), descriptors.Length), descriptors)));
			byte[] tot = Concat(Bytes(0x73, 0x70, 11), Time(Now), Bytes(0xF0, 0x00));
			// This table gets its CRC computed here and appended big-endian before it is queued.
			uint crc = Crc32(tot);
			ts.AddSection(0x0014, Concat(tot, Bytes((int)(crc >> 24), (int)(crc >> 16), (int)(crc >> 8), (int)crc)));
			// Interleaved media packets for both services, so filtering tests can see which PIDs a
			// queue passes.
			for (int i = 0; i < 20; i++)
				foreach (int pid in new[] { 0x111, 0x112, 0x121, 0x122 }) ts.AddData(pid);
			return ts.ToArray();
		}

		private static byte[] SdtService(int serviceID, byte[] name)
		{
			byte[] descriptor = Descriptor(0x48, Bytes(0x01), WithLength(Alphanumeric("P")), WithLength(name));
			return Concat(Bytes(serviceID >> 8, serviceID, 0xFC, 0x80 | (descriptor.Length >> 8), descriptor.Length), descriptor);
		}

		/// <summary>
		/// Returns the tuner even if polling times out, so the caller's assertions report what is
		/// missing.
		/// </summary>
		public static ITuner Tune()
		{
			var factory = new TunerFactory();
			ITunerDefinition definition = factory[0];
			ITuner tuner = definition.CreateTuner(definition.DefaultCasCardReader);
			tuner.SetChannel(0, 0, 0);
			// Polls at most 100 times, 50 ms apart (about 5 s), until both programs, the first
			// one's EPG, the stream time and the network name are all known.
			for (int i = 0; i < 100 && !(tuner.Programs.Length == 2 && tuner.Programs[0].EpgData != null && tuner.StreamTime != DateTime.MinValue && tuner.NetworkName.Length > 0); i++)
				Thread.Sleep(50);
			return tuner;
		}

		/// <summary>
		/// The PIDs of the packets that a queue passes, and its PAT sections.
		/// </summary>
		public static List<int> Pids(byte[] data, List<byte[]> pats)
		{
			var pids = new List<int>();
			// Walks whole 188-byte packets; a trailing partial packet is ignored.
			for (int pos = 0; pos + 188 <= data.Length; pos += 188) {
				// The 13-bit PID is the low 5 bits of byte 1 followed by byte 2.
				int pid = ((data[pos + 1] & 0x1F) << 8) | data[pos + 2];
				pids.Add(pid);
				// Skips the 4-byte header and the pointer byte, then takes the 3 header bytes plus
				// the 12-bit section length, so the copy ends with the CRC.
				if (pid == 0) pats.Add(data.Skip(pos + 5).Take(3 + (((data[pos + 6] & 0x0F) << 8) | data[pos + 7])).ToArray());
			}
			return pids;
		}
	}

	public class AnalyzerTests
	{
		[Fact]
		public void StreamTablesGiveProgramsNetworkAndTime()
		{
			using (new TsFolder(("Air", "One", Broadcast.Build())))
			using (ITuner tuner = Broadcast.Tune()) {
				Assert.Equal(Broadcast.TransportStreamID, tuner.TransportStreamID);
				Assert.Equal(Broadcast.NetworkID, tuner.NetworkID);
				Assert.Equal("東京Net", tuner.NetworkName);
				Assert.Equal(Broadcast.Now, tuner.StreamTime);
				IProgramInformation[] programs = tuner.Programs;
				Assert.Equal(new[] { 0x0401, 0x0402 }, programs.Select(p => p.ServiceID));
				Assert.Equal(new[] { "日本放送", "ABC TV" }, programs.Select(p => p.ServiceName));
				// The video, audio and PCR PIDs of the first service; the PCR shares the video
				// PID.
				Assert.Equal(new[] { 0x111, 0x112, 0x111 }, new[] { programs[0].ProgramVideoID, programs[0].ProgramAudioID, programs[0].ProgramPcrID });
				Assert.Null(programs[1].EpgData);

				IEpgData epg = programs[0].EpgData;
				// A complete event whose content descriptor was also stored.
				Assert.Equal(EpgDataStates.InfomationCompleted | EpgDataStates.ContentInfoStored, epg.EpgDataStatus);
				Assert.Equal(Broadcast.EventID, epg.ProgramID);
				Assert.Equal(Broadcast.Start, epg.StartTime);
				Assert.Equal(Broadcast.Start.AddMinutes(90), epg.EndTime);
				Assert.False(epg.IsScrambled);
				Assert.Equal("ニュース", epg.EventTitle);
				Assert.Equal("Today", epg.EventInfo);
				// The detail runs over two descriptors and its section over several packets.
				Assert.Equal("内容\r\n" + Broadcast.Detail, epg.EventDetail);
				Assert.Equal(1080, epg.VideoResolution);
				Assert.False(epg.IsVideoProgressive);
				Assert.True(epg.IsVideoAspectWide);
				Assert.False(epg.IsVideoPanAndScan);
				Assert.Equal(AudioModes.Stereo, epg.AudioMode);
				Assert.Equal(0x42, epg.Genre);
				// Genre is the first content byte, 0x42. The level getters split each entry into
				// nibbles: 0x42 gives 4 and 2, and the second entry gives 7 and 1.
				Assert.Equal(new[] { 4, 2, 7, 1 }, new[] { epg.GetGenreLevel1(0), epg.GetGenreLevel2(0), epg.GetGenreLevel1(1), epg.GetGenreLevel2(1) });

				// The channel list of the first tuning space now carries the service names read
				// from the stream.
				var channel = (IChannelInformation)tuner.TuningSpaces[0].Cast<object>().First();
				Assert.Equal(new[] { "日本放送", "ABC TV" }, channel.Cast<IServiceInformation>().Select(s => s.Name));
			}
		}

		[Fact]
		public void ServiceQueueKeepsOnlyItsService()
		{
			using (new TsFolder(("Air", "One", Broadcast.Build())))
			using (ITuner tuner = Broadcast.Tune())
			using (IDataQueue queue = tuner.CreateQueue(0x0402, -1, 1024 * 1024, false)) {
				var pats = new List<byte[]>();
				List<int> pids = Broadcast.Pids(TsFolder.Read(queue, 188 * 400), pats);
				Assert.Contains(0x121, pids);
				Assert.Contains(0x122, pids);
				Assert.DoesNotContain(0x111, pids);
				Assert.DoesNotContain(0x112, pids);
				// 0x1F0 is the first service's map PID, so the queue drops other services' tables
				// as well as their media.
				Assert.DoesNotContain(0x1F0, pids);
				Assert.NotEmpty(pats);
				foreach (byte[] pat in pats) {
					// A section with a matching CRC gives a zero remainder when the CRC runs over
					// the whole section including its CRC.
					Assert.Equal(0u, TsBuilder.Crc32(pat));
					// Skipping the 8-byte section header and the 4-byte CRC leaves the program
					// loop, which must hold only this service's entry.
					Assert.Equal(Bytes(0x04, 0x02, 0xE1, 0xF1), pat.Skip(8).Take(pat.Length - 12).ToArray());
				}

				// From now on the queue passes the first service of the PAT.
				queue.ServiceID = -1;
				// Drops packets buffered under the old filter, so the next read reflects only the
				// new one.
				queue.Purge();
				pids = Broadcast.Pids(TsFolder.Read(queue, 188 * 400), pats);
				Assert.Contains(0x111, pids);
				Assert.DoesNotContain(0x121, pids);
			}
		}

		[Fact]
		public void ProgramQueueWaitsForItsEvent()
		{
			using (new TsFolder(("Air", "One", Broadcast.Build())))
			using (ITuner tuner = Broadcast.Tune())
			using (IDataQueue waiting = tuner.CreateQueue(0x0401, 0x0999, 1024 * 1024, false))
			using (IDataQueue present = tuner.CreateQueue(0x0401, Broadcast.EventID, 1024 * 1024, false)) {
				// The queue for the present event starts passing data within 5 s.
				Assert.True(present.CanDequeue.WaitOne(5000));
				// Gives the other queue time to receive anything it would wrongly pass.
				Thread.Sleep(300);
				Assert.Equal(0, waiting.Count);
				// Clearing the program ID releases the held queue.
				waiting.ProgramID = -1;
				Assert.True(waiting.CanDequeue.WaitOne(5000));
			}
		}

		[Fact]
		public void TextDecoderFollowsShiftsAndDesignations()
		{
			// LS1 alphanumerics, LS0 kanji, SS2 hiragana, LS3R katakana in GR, a colour code, JIS X
			// 0201 katakana designated to G0, a space, a size code and an escape to kanji again.
			byte[] name = Concat(Alphanumeric("AB"), Bytes(0x0F), Kanji("局"), Bytes(0x19, 0x22, 0x1B, 0x7C, 0xA2, 0x80, 0x1B, 0x28, 0x49, 0x31, 0x20, 0x89, 0x1B, 0x24, 0x42), Kanji("終"));
			// Only the control codes drop out, and each shift or designation carries over to the
			// bytes after it, which yields the expected name.
			using (new TsFolder(("Air", "One", Broadcast.Build(name))))
			using (ITuner tuner = Broadcast.Tune())
				Assert.Equal("AB局あアｱ 終", tuner.Programs[1].ServiceName);
		}
	}
}
