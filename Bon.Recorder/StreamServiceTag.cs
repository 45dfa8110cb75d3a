using Bon.Remoting;

namespace Bon
{
	/// <summary>
	/// One stream service as the recorder client sees it: its base URL, its recorder and its tuners,
	/// got through RemoteStreamService.
	/// </summary>
	internal sealed class StreamServiceTag
	{
		private readonly IUrl streamServiceBaseUrl_;
		private readonly IRemoteRecorder recorder_;
		private readonly IRemoteTunerCollection tuners_;

		public StreamServiceTag(IRemoteStreamService service, IUrl streamServiceBaseUrl)
		{
			streamServiceBaseUrl_ = streamServiceBaseUrl;
			recorder_ = service.GetRecorder(streamServiceBaseUrl);
			tuners_ = service.GetTunerCollection(streamServiceBaseUrl);
		}

		public IUrl StreamServiceBaseUrl
		{
			get { return streamServiceBaseUrl_; }
		}

		public IRemoteRecorder Recorder
		{
			get { return recorder_; }
		}

		public IRemoteTunerCollection Tuners
		{
			get { return tuners_; }
		}

		public override string ToString()
		{
			return streamServiceBaseUrl_.ToString();
		}
	}
}
