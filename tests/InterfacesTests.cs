/*
 * Tests for the types passed between client and server: URLs, stream end points and addresses,
 * program snapshots and registered programs, plus the stream client's HTTP handshake. RoundTrip
 * copies a value through binary serialization to check it survives the trip. Serve runs a local
 * HTTP listener that answers a single request with a chosen status and, optionally, end point
 * headers, and returns the query string the client sent. The client tests check how the connect
 * arguments become that query, and which answers make Connect throw.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Bon.Remoting;
using Xunit;

namespace Bon.Tests
{
	public class InterfacesTests
	{
		/// <summary>
		/// Serializes into memory and reads a new object back, which fails for any type that cannot
		/// be serialized.
		/// </summary>
		private static T RoundTrip<T>(T value)
		{
			var formatter = new BinaryFormatter();
			var stream = new MemoryStream();
			formatter.Serialize(stream, value);
			// Rewound, or Deserialize would start at the end of the data.
			stream.Position = 0;
			return (T)formatter.Deserialize(stream);
		}

		[Fact]
		public void UrlBuilderBuildsSerializableUrl()
		{
			var builder = new UrlBuilder("http", "localhost", 26110, "/stream/TsFile0.ts");
			IUrl url = builder.Url;
			((IUrlBuilder)builder).Port = 80;
			// The URL taken earlier keeps port 26110 after the builder changes, and port 80 is
			// left out of the builder's new string.
			Assert.Equal("http://localhost:26110/stream/TsFile0.ts", url.ToString());
			Assert.Equal("http://localhost/stream/TsFile0.ts", builder.Url.ToString());
			IUrl copy = RoundTrip(url);
			Assert.True(copy.Equals(url));
			// localhost counts as loopback after the copy.
			Assert.Equal((26110, "/stream/TsFile0.ts", true), (copy.Port, copy.AbsolutePath, copy.IsLoopback));
			Assert.False(copy.Equals(builder.Url));
		}

		/// <summary>
		/// Answers one request of a local HTTP server.
		/// </summary>
		private static string Serve(Action<StreamClient, string> connect, int status, bool endPointHeaders)
		{
			int port = ServiceHost.FreePort();
			var listener = new HttpListener();
			listener.Prefixes.Add($"http://localhost:{port}/stream/");
			listener.Start();
			string query = null;
			var server = new Thread(() => {
				HttpListenerContext context = listener.GetContext();
				query = context.Request.Url.Query;
				context.Response.StatusCode = status;
				if (endPointHeaders) {
					// These headers tell the client its end point, which LocalEndPoint then
					// reports.
					context.Response.AddHeader("X-IPAddress", "127.0.0.1");
					context.Response.AddHeader("X-Port", "5000");
				}
				byte[] body = { 0x47, 1, 2, 3 };
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			});
			server.Start();
			try {
				using (var client = new StreamClient())
					connect(client, $"http://localhost:{port}/stream/TsFile0.ts");
			}
			finally {
				server.Join(5000);
				listener.Close();
			}
			return query;
		}

		[Fact]
		public void StreamClientReadsTunerStream()
		{
			string query = Serve((client, url) => {
				client.Connect(new Url(url), 1, 2, 3, -1, 5000, 5000, true, "Test");
				Assert.Equal(new StreamEndPoint(new StreamAddress("127.0.0.1"), 5000), client.LocalEndPoint);
				byte[] buffer = new byte[4];
				Assert.Equal(4, client.Read(buffer, 0, 4));
				Assert.Equal(0x47, buffer[0]);
				client.Close();
				// After Close the client refuses to read.
				Assert.Throws<InvalidOperationException>(() => client.Read(buffer, 0, 4));
			}, 200, true);
			// Each Connect argument becomes one query parameter, in this order.
			Assert.Equal("?tuningSpace=1&channel=2&serviceID=3&programID=-1&locked=True", query);

			// Without a physical channel only the service and program go.
			query = Serve((client, url) => client.Connect(new Url(url), -1, 0, 3, 7, 5000, 5000, false, "Test"), 200, true);
			Assert.Equal("?serviceID=3&programID=7&locked=False", query);
		}

		[Fact]
		public void StreamClientRefusesOtherAnswers()
		{
			// Status 203 is refused as bad data and 404 as a web error; a 200 without end point
			// headers also fails, and then the client cannot read.
			Serve((client, url) => Assert.Throws<InvalidDataException>(() => client.Connect(new Url(url), 0, 0, 0, -1, 5000, 5000, false, "Test")), 203, true);
			Serve((client, url) => Assert.Throws<WebException>(() => client.Connect(new Url(url), 0, 0, 0, -1, 5000, 5000, false, "Test")), 404, true);
			Serve((client, url) => {
				Assert.ThrowsAny<Exception>(() => client.Connect(new Url(url), 0, 0, 0, -1, 5000, 5000, false, "Test"));
				Assert.Throws<InvalidOperationException>(() => client.Read(new byte[4], 0, 4));
			}, 200, false);
		}

		[Fact]
		public void StreamEndPointsCompareByAddressAndPort()
		{
			var endPoint = new StreamEndPoint(new IPEndPoint(IPAddress.Parse("192.0.2.7"), 5000));
			IStreamEndPoint copy = RoundTrip<IStreamEndPoint>(endPoint);
			Assert.True(endPoint.Equals(copy));
			// The copy's hash code must match, since equality depends on address and port.
			Assert.Equal(endPoint.GetHashCode(), copy.GetHashCode());
			Assert.Equal("192.0.2.7:5000", copy.ToString());
			copy.Port = 5001;
			// Changing only the port breaks equality.
			Assert.False(endPoint.Equals(copy));

			TypeConverter converter = TypeDescriptor.GetConverter(typeof(IStreamAddress));
			// The converter parses and prints the dotted address form.
			var address = (IStreamAddress)converter.ConvertFromInvariantString("192.0.2.7");
			Assert.Equal(endPoint.Address, address);
			Assert.Equal("192.0.2.7", converter.ConvertToInvariantString(address));
		}

		/// <summary>
		/// A fake with fixed values; EpgDataStatus chooses which parts count as stored.
		/// </summary>
		private sealed class Program : IProgramInformation, IEpgData
		{
			public EpgDataStates EpgDataStatus { get; set; }
			public int ServiceID => 1024;
			public int ProgramVideoID => 0x111;
			public int ProgramAudioID => 0x112;
			public int ProgramPcrID => 0x111;
			public string ServiceName => "Service";
			public IEpgData EpgData => this;
			public int ProgramID => 7;
			public DateTime StartTime => new DateTime(2026, 12, 13, 21, 0, 0);
			public DateTime EndTime => new DateTime(2026, 12, 13, 22, 0, 0);
			public bool IsScrambled => true;
			public string EventTitle => "Title";
			public string EventInfo => "Info";
			public string EventDetail => "Detail";
			public int VideoResolution => 1080;
			public bool IsVideoProgressive => false;
			public bool IsVideoAspectWide => true;
			public bool IsVideoPanAndScan => false;
			public AudioModes AudioMode => AudioModes.Stereo;
			public int Genre => 0x42;
			public int GetGenreLevel1(int index) => 4;
			public int GetGenreLevel2(int index) => 2;
		}

		[Fact]
		public void ProgramSnapshotCopiesOnlyStoredParts()
		{
			// With only the event ID and audio parts stored, the snapshot keeps the IDs, the
			// scrambled flag and the audio mode. Text parts come back empty, and resolution and
			// genre come back as -1.
			var partial = RoundTrip(new RemoteProgramInformation(new Program { EpgDataStatus = EpgDataStates.EventIDStored | EpgDataStates.AudioInfoStored }));
			Assert.Equal((1024, 7, true, AudioModes.Stereo), (partial.ServiceID, partial.ProgramID, partial.IsScrambled, partial.AudioMode));
			Assert.Equal((string.Empty, string.Empty, -1, -1), (partial.EventTitle, partial.EventDetail, partial.VideoResolution, partial.Genre));

			// A complete event with content info copies every part.
			var complete = new RemoteProgramInformation(new Program { EpgDataStatus = EpgDataStates.InfomationCompleted | EpgDataStates.ContentInfoStored });
			Assert.Equal(("Title", "Info", "Detail", 1080, true, 0x42), (complete.EventTitle, complete.EventInfo, complete.EventDetail, complete.VideoResolution, complete.IsVideoAspectWide, complete.Genre));
		}

		[Fact]
		public void RegisteredProgramFileNameReplacesBracesAndInvalidCharacters()
		{
			var program = new RegisteredProgram(new Url("http://localhost/stream/TsFile0.ts"), 0, 0, 0, -1, DateTime.Now, DateTime.Now, "Default", "a{1}/b\0c");
			// Each brace, the slash and the null character become underscores: "a{1}/b\0c" gives
			// "a_1__b_c".
			Assert.Equal("a_1__b_c", program.FileName);
		}
	}
}
