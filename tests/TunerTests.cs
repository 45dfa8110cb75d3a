/*
 * Tests a tuner that plays TS files from a temporary folder, one tuning space per subfolder and
 * one channel per file. Each test builds a TsFolder first, which writes the files and sets
 * BON_TSFILE_FOLDER, and only then creates a tuner through TunerFactory. The tests check playback,
 * locking, shutdown, queue overflow and packet error counting. Data reaches a test only by
 * dequeuing chunks from a queue or through the counts reported to a registered IPacketSyncEvent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

namespace Bon.Tests
{
	/// <summary>
	/// A folder of TS files for the stand-in tuner device: one tuning space a subfolder.
	/// </summary>
	internal sealed class TsFolder : IDisposable
	{
		/// <summary>
		/// A fresh GUID gives every instance its own folder, so tests never see each other's files.
		/// </summary>
		public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "bon-ts-" + Guid.NewGuid().ToString("N"));

		public TsFolder(params (string space, string channel, byte[] data)[] channels)
		{
			// Tuples that share a space share a subfolder: ("Files", "Alpha") and ("Files",
			// "Beta") give Files/Alpha.ts and Files/Beta.ts.
			foreach (var (space, channel, data) in channels) {
				string folder = System.IO.Path.Combine(Path, space);
				Directory.CreateDirectory(folder);
				File.WriteAllBytes(System.IO.Path.Combine(folder, channel + ".ts"), data);
			}
			// The variable is process-wide and stays set after Dispose.
			Environment.SetEnvironmentVariable("BON_TSFILE_FOLDER", Path);
		}

		public void Dispose()
		{
			Directory.Delete(Path, true);
		}

		/// <summary>
		/// Packets of one PID whose continuity counter runs on across the end of the file.
		/// </summary>
		public static byte[] Stream(int packets, int pid = 0x100)
		{
			// Packet i carries counter i & 0x0F, so a count that is a multiple of 16 ends on
			// counter 15. For 64 packets, the loop back to counter 0 is then no jump.
			var ts = new TsBuilder();
			for (int i = 0; i < packets; i++) ts.AddData(pid);
			return ts.ToArray();
		}

		public static byte[] Read(IDataQueue queue, int bytes)
		{
			var received = new MemoryStream();
			// Whole chunks are copied, so the result can run past the requested length. Each chunk
			// is disposed once its bytes are copied.
			while (received.Length < bytes) {
				using (ITsData data = queue.Dequeue())
					received.Write(data.Data, 0, data.Size);
			}
			return received.ToArray();
		}
	}

	public class TunerTests
	{
		private static ITuner CreateTuner(out ITunerDefinition definition)
		{
			var factory = new TunerFactory();
			Assert.Equal(1, factory.Count);
			definition = factory[0];
			return definition.CreateTuner(definition.DefaultCasCardReader);
		}

		[Fact]
		public void TunerStreamsTheFileOfItsChannel()
		{
			byte[] file = TsFolder.Stream(64);
			using (new TsFolder(("Files", "Alpha", TsFolder.Stream(32, 0x200)), ("Files", "Beta", file)))
			using (ITuner first = CreateTuner(out ITunerDefinition definition))
			using (ITuner second = definition.CreateTuner(definition.DefaultCasCardReader)) {
				Assert.Throws<BonException>(() => definition.CreateTuner(definition.DefaultCasCardReader));
				Assert.Equal("Files", definition.TuningSpaces[0].Name);
				Assert.Equal(new[] { 0, 1 }, new[] { first.DeviceID, second.DeviceID });
				Assert.Equal(DescramblingStates.CardNotOpen, first.DescramblingStatus);

				// Channel 1 of space 0 is Beta, the 64-packet file the received bytes are compared
				// against.
				first.SetChannel(0, 1, 0);
				using (IDataQueue queue = first.CreateQueue(0, -1, 1024 * 1024, false)) {
					// Three file lengths make the comparison cover at least two wraps of the file.
					byte[] received = TsFolder.Read(queue, file.Length * 3);
					// The queue joins the broadcast somewhere in the file; from there it is the file
					// again and again.
					int start = -1;
					// Every packet of this file has the same payload, and byte 4 is always the
					// same. Only the counter in byte 3 tells packets apart. Any offset with the
					// matching counter therefore lines up: if reception begins at counter 5, start
					// is 5 * 188.
					for (int p = 0; p < file.Length && start < 0; p += 188)
						if (received[3] == file[p + 3] && received[4] == file[p + 4]) start = p;
					Assert.True(start >= 0);
					for (int i = 0; i < received.Length; i++)
						Assert.Equal(file[(start + i) % file.Length], received[i]);
				}
				Assert.Equal(1, first.GetChannel().Channel);
			}
		}

		[Fact]
		public void LockedTunerRefusesAnotherClient()
		{
			using (new TsFolder(("Files", "Alpha", TsFolder.Stream(16)), ("Files", "Beta", TsFolder.Stream(16))))
			using (ITuner tuner = CreateTuner(out _)) {
				Guid cookie = tuner.SetChannelWithLock(0, 0, 0);
				Assert.True(tuner.IsLocked);
				Assert.Throws<BonException>(() => tuner.SetChannel(0, 1, 0));
				Assert.Throws<BonException>(() => tuner.SetChannelWithLock(0, 1, 0));
				// A cookie other than the one SetChannelWithLock returned leaves the lock in
				// place.
				tuner.Unlock(Guid.NewGuid());
				Assert.True(tuner.IsLocked);
				tuner.Unlock(cookie);
				// A channel or tuning space the tuner does not have is refused; a negative one keeps the current one.
				Assert.Throws<BonException>(() => tuner.SetChannel(0, 5, 0));
				Assert.Throws<BonException>(() => tuner.SetChannel(1, 0, 0));
				tuner.SetChannel(-1, 1, 0);
				tuner.SetChannel(0, -1, 0);
				Assert.Equal((0, 1), (tuner.TuningSpace, tuner.Channel));
			}
		}

		[Fact]
		public void DisposeEndsBlockedDequeue()
		{
			using (new TsFolder(("Files", "Alpha", TsFolder.Stream(16)))) {
				ITuner tuner = CreateTuner(out _);
				IDataQueue queue = tuner.CreateQueue(0, -1, 1024 * 1024, false);
				Exception caught = null;
				// The reader blocks in Dequeue, because no channel is set. The sleep lets it block
				// before the tuner is disposed.
				var reader = new Thread(() => { try { queue.Dequeue(); } catch (Exception ex) { caught = ex; } });
				reader.Start();
				Thread.Sleep(200);
				tuner.Dispose();
				Assert.True(reader.Join(5000));
				Assert.IsType<ObjectDisposedException>(caught);
			}
		}

		[Fact]
		public void FullQueueDropsDataWithoutBlockingTheTuner()
		{
			using (new TsFolder(("Files", "Alpha", TsFolder.Stream(64))))
			using (ITuner tuner = CreateTuner(out _))
			using (IDataQueue full = tuner.CreateQueue(0, -1, 1, false)) {
				tuner.SetChannel(0, 0, 0);
				Thread.Sleep(300);
				using (IDataQueue other = tuner.CreateQueue(0, -1, 1024 * 1024, false)) {
					Assert.Equal(1, full.Count);
					Assert.True(full.TotalSize <= full.MaxSize);
					Assert.True(TsFolder.Read(other, 188 * 1000).Length >= 188 * 1000);
				}
			}
		}

		private sealed class SyncEvents : IPacketSyncEvent
		{
			/// <summary>
			/// Each callback overwrites its field, so a field holds the last count reported.
			/// </summary>
			public int Sync, Format, Transport, Continuity;
			public void OnSynchronizedError(int count) => Sync = count;
			public void OnFormatError(int count) => Format = count;
			public void OnTransportError(int count) => Transport = count;
			public void OnContinuityError(int count) => Continuity = count;
		}

		[Fact]
		public void PacketSyncCountsErrors()
		{
			// 32 good packets, then garbage, a transport error, a format error and a counter jump.
			var ts = new TsBuilder();
			for (int i = 0; i < 32; i++) ts.AddData(0x100);
			// Three stray bytes move every later packet off the 188-byte grid, so sync is lost
			// once per pass.
			ts.Add(new byte[] { 0x00, 0x11, 0x22 });
			byte[] transportError = TsBuilder.Packet(0x101, 0, false, new byte[184]);
			// Sets the transport error indicator bit.
			transportError[1] |= 0x80;
			ts.Add(transportError);
			byte[] formatError = TsBuilder.Packet(0x102, 0, false, new byte[184]);
			// Adaptation field control 00 leaves the packet with neither adaptation field nor
			// payload.
			formatError[3] = 0x00;
			ts.Add(formatError);
			// The 32 packets before it end on counter 15, so counter 5 is a jump.
			ts.Add(TsBuilder.Packet(0x100, 5, false, new byte[184]));
			for (int i = 0; i < 10; i++) ts.AddData(0x103);

			var events = new SyncEvents();
			using (new TsFolder(("Files", "Errors", ts.ToArray())))
			using (ITuner tuner = CreateTuner(out _)) {
				tuner.RegisterEvent(events);
				tuner.SetChannel(0, 0, 0);
				// Waits up to 5 seconds, 100 times 50 ms, for two sync losses, that is at least
				// two passes of the file.
				for (int i = 0; i < 100 && events.Sync < 2; i++) Thread.Sleep(50);
				tuner.UnregisterEvent(events);
			}
			// Each pass of the file: one sync loss, one transport error, one format error, and the
			// jump of PID 0x100 to 5 and back to 0 at the start again.
			Assert.True(events.Sync >= 2);
			Assert.True(events.Transport >= 2 && events.Transport <= events.Sync + 1);
			Assert.True(events.Format >= 2 && events.Format <= events.Sync + 1);
			Assert.True(events.Continuity >= 3);
		}
	}
}
