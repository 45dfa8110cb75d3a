/*
 * Captures a tuner's properties into readonly fields once, in the constructor, and returns them
 * unchanged from the getters, so the object can be serialized and shown in a property grid without
 * calls back to the live tuner. The Category and Description attributes group and label the
 * getters for display through ExpandableObjectConverter. A new instance is needed to see any later
 * change in the tuner.
 */
using System;
using System.ComponentModel;

namespace Bon.Remoting
{
	/// <summary>
	/// Serializable snapshot of a tuner's status, its stream URLs and its connected stream clients,
	/// taken at construction.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class RemoteTunerStatus : IRemoteTunerStatus
	{
		private readonly string tunerName_;
		private readonly string deviceName_;
		private readonly int deviceID_;
		private readonly bool isLocked_;
		private readonly int tuningSpace_;
		private readonly int channel_;
		/// <summary>
		/// Holds whatever array reference the tuner's CardID returned when the snapshot was taken.
		/// </summary>
		private readonly byte[] cardID_;
		private readonly bool enableEmmProcess_;
		private readonly bool enableLnbPower_;
		private readonly float signalLevel_;
		private readonly int networkID_;
		private readonly string networkName_;
		private readonly int transportStreamID_;
		private readonly DateTime streamTime_;
		private readonly DescramblingStates descramblingStatus_;
		private readonly IUrl[] streamUrls_;
		private readonly IStreamEndPoint[] clientEndPoints_;

		/// <summary>
		/// Each tuner property is read exactly once, one after another, so the values come from
		/// slightly different moments rather than one atomic read of the tuner.
		/// </summary>
		public RemoteTunerStatus(ITuner tuner, IUrl[] streamUrls, IStreamEndPoint[] clientEndPoints)
		{
			tunerName_ = tuner.TunerName;
			deviceName_ = tuner.DeviceName;
			deviceID_ = tuner.DeviceID;
			isLocked_ = tuner.IsLocked;
			tuningSpace_ = tuner.TuningSpace;
			channel_ = tuner.Channel;
			cardID_ = tuner.CardID;
			enableEmmProcess_ = tuner.EnableEmmProcess;
			enableLnbPower_ = tuner.EnableLnbPower;
			signalLevel_ = tuner.SignalLevel;
			networkID_ = tuner.NetworkID;
			networkName_ = tuner.NetworkName;
			transportStreamID_ = tuner.TransportStreamID;
			streamTime_ = tuner.StreamTime;
			descramblingStatus_ = tuner.DescramblingStatus;
			// Both arrays are kept as the caller's references, not copied, so a caller that
			// changes them after construction changes what the getters return.
			streamUrls_ = streamUrls;
			clientEndPoints_ = clientEndPoints;
		}

		#region IRemoteTunerStatus メンバ

		[Category("General")]
		[Description("Tuner name. (BonSDK tuner class name)")]
		public string TunerName {
			get { return tunerName_; }
		}

		[Category("General")]
		[Description("Tuner device name.")]
		public string DeviceName {
			get { return deviceName_; }
		}

		[Category("General")]
		[Description("Tuner device ID.")]
		public int DeviceID {
			get { return deviceID_; }
		}

		[Category("General")]
		[Description("Is tuner locked?")]
		public bool IsLocked {
			get { return isLocked_; }
		}

		[Category("Tuning Space")]
		[Description("Current tuning space number.")]
		public int TuningSpace {
			get { return tuningSpace_; }
		}

		[Category("Tuning Space")]
		[Description("Current channel number.")]
		public int Channel {
			get { return channel_; }
		}

		/// <summary>
		/// Returns the stored array itself, so a caller that writes into it alters this snapshot
		/// for every later reader.
		/// </summary>
		[Category("General")]
		[Description("CAS card ID.")]
		public byte[] CardID {
			get { return cardID_; }
		}

		[Category("Tuner Feature")]
		[Description("Enable CAS card EMM process.")]
		public bool EnableEmmProcess {
			get { return enableEmmProcess_; }
		}

		[Category("Tuner Feature")]
		[Description("Enable tuner LNB power.")]
		public bool EnableLnbPower {
			get { return enableLnbPower_; }
		}

		[Category("Current Status")]
		[Description("Current tuning signal level.")]
		public float SignalLevel {
			get { return signalLevel_; }
		}

		[Category("Current Status")]
		[Description("Current tuning network ID.")]
		public int NetworkID {
			get { return networkID_; }
		}

		[Category("Current Status")]
		[Description("Current tuning network name.")]
		public string NetworkName {
			get { return networkName_; }
		}

		[Category("Current Status")]
		[Description("Current tuning transport stream ID.")]
		public int TransportStreamID {
			get { return transportStreamID_; }
		}

		[Category("Current Status")]
		[Description("Current tuning stream start time.")]
		public DateTime StreamTime {
			get { return streamTime_; }
		}

		[Category("Current Status")]
		[Description("Current CAS descrambling status.")]
		public DescramblingStates DescramblingStatus {
			get { return descramblingStatus_; }
		}

		[Category("Stream Service")]
		[Description("Stream service acceptable URLs.")]
		public IUrl[] StreamUrls {
			get { return streamUrls_; }
		}

		[Category("Stream Service")]
		[Description("Current stream clients.")]
		public IStreamEndPoint[] ClientEndPoints {
			// May be null or empty exactly as the caller passed it; the constructor does no check.
			get { return clientEndPoints_; }
		}

		#endregion
	}
}
