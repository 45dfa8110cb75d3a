/*
 * End-to-end tests against a running ServiceHost over channel files: streaming over HTTP,
 * controlling tuners and the recorder through RemoteStreamService, and the stream server's error
 * and file answers. Get reads any HTTP answer, including error statuses, as status, content type
 * and body. WaitFor polls a recording until it reaches a state or gives up. The recorder test
 * stops its host and starts another on the same folder, to check that registered programs and
 * their states survive a restart.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Bon.Remoting;
using Xunit;

namespace Bon.Tests
{
	public class StreamServiceTests
	{
		private static (HttpStatusCode status, string type, string body) Get(string url)
		{
			HttpWebResponse response;
			try {
				// Error statuses throw a WebException that still carries the response, so its
				// status and body can be read; failures with no response still throw.
				response = (HttpWebResponse)WebRequest.Create(url).GetResponse();
			}
			catch (WebException ex) when (ex.Response != null) {
				response = (HttpWebResponse)ex.Response;
			}
			using (response)
			using (var reader = new StreamReader(response.GetResponseStream()))
				return (response.StatusCode, response.ContentType, reader.ReadToEnd());
		}

		[Fact]
		public void StreamsTunerToClientThatRemotingControls()
		{
			using (new TsFolder(("Air", "One", Broadcast.Build())))
			using (var host = new ServiceHost())
			using (var service = new RemoteStreamService())
			using (var client = new StreamClient()) {
				client.Connect(new Url(host.StreamUrl()), 0, 0, 0, -1, 10000, 10000, false, "Test");
				byte[] buffer = new byte[188];
				int read = 0;
				while (read < buffer.Length) read += client.Read(buffer, read, buffer.Length - read);
				Assert.Equal(0x47, buffer[0]);

				IRemoteTuner tuner = service.GetTunerCollection(host.RemoteUrl)[0];
				IStreamEndPoint endPoint = client.LocalEndPoint;
				// The remote tuner identifies each stream by the client's local end point.
				Assert.Contains(endPoint, tuner.GetTunerStatus().ClientEndPoints);
				Assert.Equal(0, tuner.GetServiceID(endPoint));
				tuner.SetServiceID(endPoint, 0x0402);
				Assert.Equal(0x0402, tuner.GetServiceID(endPoint));
				tuner.PurgeStream(endPoint);
				// An end point with no stream behind it is refused.
				Assert.Throws<BonException>(() => tuner.GetServiceID(new StreamEndPoint(new StreamAddress("192.0.2.1"), 1)));

				tuner.DisconnectStream(endPoint);
				try {
					// Reads until the server ends the stream, either by end of data or by an
					// IOException.
					while (client.Read(new byte[65536], 0, 65536) > 0) { }
				}
				catch (IOException) {
				}
				// Polls for up to 5 s until the tuner drops the client.
				for (int i = 0; i < 50 && tuner.GetTunerStatus().ClientEndPoints.Length > 0; i++) Thread.Sleep(100);
				Assert.Empty(tuner.GetTunerStatus().ClientEndPoints);
			}
		}

		[Fact]
		public void StreamServerAnswersErrorsAndLocalFiles()
		{
			using (new TsFolder(("Air", "One", Broadcast.Build())))
			using (var host = new ServiceHost()) {
				var bad = Get(host.StreamUrl() + "?serviceID=-2");
				Assert.Equal(HttpStatusCode.InternalServerError, bad.status);
				// The body gives the exception type and its message.
				Assert.Equal("ArgumentException: Invalid service ID: ID=-2", bad.body);
				Assert.Equal(HttpStatusCode.NotFound, Get(host.StreamUrl("Nothing.ts")).status);

				// An empty path returns the index page, which lists stream URLs and storages.
				var page = Get(host.StreamUrl(""));
				Assert.Equal(HttpStatusCode.OK, page.status);
				Assert.StartsWith("text/html", page.type);
				Assert.Contains("/stream/TsFile1.ts", page.body);
				Assert.Contains("Storages", page.body);

				var file = Get(host.StreamUrl("hello.txt"));
				Assert.Equal(("text/plain", "Hello"), (file.type, file.body));
			}
			using (var registry = new StreamServiceRegistryAccessor(true, CultureInfo.InvariantCulture))
				registry.RemoteBasePath = "remote";
			Assert.Throws<BonException>(() => new StreamManager());
		}

		[Fact]
		public void RemoteTunerCollectionControlsTuners()
		{
			using (new TsFolder(("Air", "One", Broadcast.Build()), ("Air", "Two", TsFolder.Stream(16))))
			using (var host = new ServiceHost())
			using (var service = new RemoteStreamService()) {
				IRemoteTunerCollection tuners = service.GetTunerCollection(host.RemoteUrl);
				Assert.Equal(2, tuners.Count);
				var ids = new List<int>();
				foreach (IRemoteTuner each in tuners) ids.Add(each.GetTunerStatus().DeviceID);
				Assert.Equal(new[] { 0, 1 }, ids);
				IRemoteTuner tuner = tuners[1];
				IRemoteTuningSpaceInformation[] spaces = tuner.GetTuningSpaces();
				Assert.Equal("Air", spaces[0].Name);
				Assert.Equal(new[] { "One", "Two" }, spaces[0].Channels.Select(c => c.Name));

				tuner.SetChannel(0, 0, 0);
				// The message names the unknown tuning space.
				Assert.Equal("Invalid tuning space: TuningSpace=7", Assert.Throws<BonException>(() => tuner.SetChannel(7, 0, 0)).Message);
				tuner.SetEmmProcess(true);
				tuner.SetLnbPower(true);
				// Polls for up to about 5 s until both services are known.
				for (int i = 0; i < 100 && tuner.GetPrograms().Length < 2; i++) Thread.Sleep(50);
				Assert.Equal(new[] { "日本放送", "ABC TV" }, tuner.GetPrograms().Select(p => p.ServiceName));
				IRemoteTunerStatus status = tuner.GetTunerStatus();
				Assert.Equal((0, 0, true, true, Broadcast.TransportStreamID), (status.TuningSpace, status.Channel, status.EnableEmmProcess, status.EnableLnbPower, status.TransportStreamID));
				Assert.Contains(status.StreamUrls, url => url.AbsolutePath == "/stream/TsFile1.ts" && url.Port == host.StreamPort);
				Assert.EndsWith("vlc.exe", tuner.GetDefaultPlayerPath("Windows-INTEL"));
			}
		}

		/// <summary>
		/// Polls at most 200 times, 50 ms apart (about 10 s), and returns the last state, so a
		/// timeout shows the actual state in the assertion.
		/// </summary>
		private static RecordingStates WaitFor(IRemoteRecorder recorder, Guid id, RecordingStates state)
		{
			for (int i = 0; i < 200 && recorder.GetRecordingStatus(id) != state; i++) Thread.Sleep(50);
			return recorder.GetRecordingStatus(id);
		}

		[Fact]
		public void RecorderRecordsAndKeepsItsProgramsAcrossRestart()
		{
			using (new TsFolder(("Air", "One", Broadcast.Build())))
			using (var host = new ServiceHost())
			using (var service = new RemoteStreamService()) {
				IRemoteRecorder recorder = service.GetRecorder(host.RemoteUrl);
				Assert.True(recorder.Enabled);
				Assert.Equal(new[] { "Test" }, recorder.StorageIDs);
				Assert.True(recorder.GetCurrentSpaces("Test") > 0);
				var url = new Url(host.StreamUrl());
				DateTime now = DateTime.Now;

				Guid scheduled = recorder.RegisterProgram(url, 0, 0, 0x0401, -1, now.AddDays(1), now.AddDays(1).AddHours(1), "Test", "sched{1}");
				// Moved from tomorrow to a window from 1 s to 3 s from now, so it records briefly
				// and finishes.
				recorder.ResetTime(scheduled, now.AddSeconds(1), now.AddSeconds(3));
				// The braces in the name become underscores.
				Assert.Equal("sched_1_", recorder[scheduled].FileName);
				Assert.Equal(RecordingStates.RecordingFnished, WaitFor(recorder, scheduled, RecordingStates.RecordingFnished));
				byte[] recorded = File.ReadAllBytes(Path.Combine(host.Folder, "Storage", "sched_1_.ts"));
				Assert.True(recorded.Length > 188 * 100);
				// Recorded with service 0x0401, so the other service's PID must be absent.
				Assert.DoesNotContain(Broadcast.Pids(recorded, new List<byte[]>()), pid => pid == 0x121);

				Guid manual = recorder.StartRecord(url, 0, 0, 0, "Test", "manual");
				Assert.Equal(RecordingStates.RecordingForManualStart, recorder.GetRecordingStatus(manual));
				Thread.Sleep(500);
				recorder.StopRecord(manual);
				Assert.Equal(RecordingStates.RecordingStoppedForManual, recorder.GetRecordingStatus(manual));

				// A missing stream path makes the recording abort, and its WebException is kept.
				Guid aborted = recorder.RegisterProgram(new Url(host.StreamUrl("Nothing.ts")), 0, 0, 0, -1, now, now.AddHours(1), "Test", "aborted");
				Assert.Equal(RecordingStates.RecordingAborted, WaitFor(recorder, aborted, RecordingStates.RecordingAborted));
				Assert.IsType<WebException>(recorder[aborted].AbortedException);

				Guid waiting = recorder.RegisterProgram(url, 0, 0, 0, -1, now.AddDays(1), now.AddDays(1).AddHours(1), "Test", "later");
				recorder.ResetTime(waiting, now.AddDays(2), now.AddDays(2).AddHours(1));
				Assert.Equal(now.AddDays(2), recorder[waiting].StartTime);
				// An empty file name and an unknown storage ID are both rejected.
				Assert.Throws<ArgumentException>(() => recorder.RegisterProgram(url, 0, 0, 0, -1, now, now, "Test", ""));
				Assert.Throws<ArgumentException>(() => recorder.RegisterProgram(url, 0, 0, 0, -1, now, now, "Unknown", "x"));

				host.Stop();
				// Same folder, so the same database; the minimum free space of 1L << 50 bytes is
				// more than the storage has, so the new recording below aborts with an
				// IOException.
				using (var restarted = new ServiceHost(host.Folder, minimumSpaceRequirements: 1L << 50)) {
					recorder = service.GetRecorder(restarted.RemoteUrl);
					var states = new Dictionary<Guid, RecordingStates>();
					foreach (IRegisteredProgram program in recorder) states[program.RegisteredID] = recorder.GetRecordingStatus(program.RegisteredID);
					Assert.Equal(RecordingStates.RecordingFnished, states[scheduled]);
					Assert.Equal(RecordingStates.RecordingStoppedForManual, states[manual]);
					Assert.Equal(RecordingStates.RecordingAborted, states[aborted]);
					Assert.Equal(RecordingStates.Waiting, states[waiting]);
					// Four were registered, so removing one leaves three.
					recorder.Remove(waiting);
					Assert.Equal(3, recorder.Count);
					Guid full = recorder.StartRecord(new Url(restarted.StreamUrl()), 0, 0, 0, "Test", "full");
					Assert.Equal(RecordingStates.RecordingAborted, WaitFor(recorder, full, RecordingStates.RecordingAborted));
					Assert.IsType<IOException>(recorder[full].AbortedException);
				}
			}
		}
	}
}
