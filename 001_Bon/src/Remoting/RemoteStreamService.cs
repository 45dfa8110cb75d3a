using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;

namespace Bon.Remoting
{
	/// <summary>
	/// Client side of a stream service's .NET Remoting: registers an HTTP (SOAP) client channel
	/// and gets the remote objects that the service publishes under its base URL.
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
			channel_ = new HttpClientChannel(properties, new SoapClientFormatterSinkProvider());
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
	}
}
