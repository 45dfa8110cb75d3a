using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Messaging;

namespace Bon.Remoting
{
	/// <summary>
	/// Client side of a stream service's .NET Remoting: registers an HTTP client channel (binary
	/// format, which the service's channel takes beside SOAP) and gets the remote objects that the
	/// service publishes under its base URL.
	/// </summary>
	[Guid("7D43A591-57DA-465A-B566-F2C541C2114C")]
	[ComDefaultInterface(typeof(IRemoteStreamService))]
	[ComVisible(true)]
	public sealed class RemoteStreamService : IRemoteStreamService
	{
		/// <summary>
		/// Object URIs under the base URL, shared with the service that publishes them.
		/// </summary>
		public const string TunerCollectionUri = "TunerCollection.rem";
		public const string RecorderUri = "Recorder.rem";

		private HttpClientChannel channel_;

		public RemoteStreamService()
		{
			Hashtable properties = new Hashtable();
			properties["name"] = "RemoteStreamService:" + Guid.NewGuid();
			properties["includeVersions"] = true;
			BinaryClientFormatterSinkProvider provider = new BinaryClientFormatterSinkProvider();
			provider.Next = new ResponseReaderSinkProvider();
			channel_ = new HttpClientChannel(properties, provider);
			ChannelServices.RegisterChannel(channel_, false);
		}

		private static string GetObjectUrl(IUrl streamServiceBaseUrl, string objectUri)
		{
			return streamServiceBaseUrl.ToString().TrimEnd('/') + "/" + objectUri;
		}

		#region IRemoteStreamService メンバ

		public IRemoteTunerCollection GetTunerCollection(IUrl streamServiceBaseUrl)
		{
			return (IRemoteTunerCollection)Activator.GetObject(typeof(IRemoteTunerCollection), GetObjectUrl(streamServiceBaseUrl, TunerCollectionUri));
		}

		public IRemoteRecorder GetRecorder(IUrl streamServiceBaseUrl)
		{
			return (IRemoteRecorder)Activator.GetObject(typeof(IRemoteRecorder), GetObjectUrl(streamServiceBaseUrl, RecorderUri));
		}

		public void Dispose()
		{
			if (channel_ != null) {
				ChannelServices.UnregisterChannel(channel_);
				channel_ = null;
			}
		}

		#endregion

		/// <summary>
		/// Reads each response whole and closes it. Mono's binary formatter sink leaves the response
		/// open, and with it the HTTP connection, until no connection to the service is left.
		/// </summary>
		private sealed class ResponseReaderSinkProvider : IClientChannelSinkProvider
		{
			public IClientChannelSinkProvider Next { get; set; }

			public IClientChannelSink CreateSink(IChannelSender channel, string url, object remoteChannelData)
			{
				return new ResponseReaderSink(Next.CreateSink(channel, url, remoteChannelData));
			}
		}

		private sealed class ResponseReaderSink : BaseChannelSinkWithProperties, IClientChannelSink
		{
			private readonly IClientChannelSink next_;

			public ResponseReaderSink(IClientChannelSink next)
			{
				next_ = next;
			}

			public IClientChannelSink NextChannelSink {
				get { return next_; }
			}

			public void ProcessMessage(IMessage msg, ITransportHeaders requestHeaders, Stream requestStream, out ITransportHeaders responseHeaders, out Stream responseStream)
			{
				Stream response;
				next_.ProcessMessage(msg, requestHeaders, requestStream, out responseHeaders, out response);
				MemoryStream copy = new MemoryStream();
				using (response)
					response.CopyTo(copy);
				copy.Position = 0;
				responseStream = copy;
			}

			public void AsyncProcessRequest(IClientChannelSinkStack sinkStack, IMessage msg, ITransportHeaders headers, Stream stream)
			{
				next_.AsyncProcessRequest(sinkStack, msg, headers, stream);
			}

			public void AsyncProcessResponse(IClientResponseChannelSinkStack sinkStack, object state, ITransportHeaders headers, Stream stream)
			{
				sinkStack.AsyncProcessResponse(headers, stream);
			}

			public Stream GetRequestStream(IMessage msg, ITransportHeaders headers)
			{
				return next_.GetRequestStream(msg, headers);
			}
		}
	}
}
