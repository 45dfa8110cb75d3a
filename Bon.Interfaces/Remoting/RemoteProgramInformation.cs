/*
 * Serializable, immutable snapshot of an IProgramInformation, built in the constructor. The stream
 * PIDs, service ID and name are always copied. Each group of EPG fields is copied only when its
 * flag in EpgDataStatus is set; otherwise it keeps a sentinel default: -1 for IDs, resolution and
 * genre, DateTime.MinValue for times, empty strings for text, false for flags and Undefined for
 * the audio mode. A null EpgData leaves the status Empty and every EPG field at its default.
 */
using System;
using System.ComponentModel;

namespace Bon.Remoting
{
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class RemoteProgramInformation : IRemoteProgramInformation
	{
		// EPG 関連情報は自前でミラーするように実装した。
		// MarshalByRefObject だとエンド毎に再送／再推論することになるので、これを避ける。

		private readonly int serviceID_;
		/// <summary>
		/// Copied unconditionally, whatever the EPG state is.
		/// </summary>
		private readonly int programVideoID_;
		private readonly int programAudioID_;
		private readonly int programPcrID_;
		private readonly string serviceName_;
		/// <summary>
		/// Also keeps bits such as ScheduleChanged that gate no field here.
		/// </summary>
		private readonly EpgDataStates epgDataStatus_;

		private readonly bool isScrambled_;
		private readonly bool isVideoProgressive_;
		private readonly bool isVideoAspectWide_;
		private readonly bool isVideoPanAndScan_;
		private readonly AudioModes audioMode_;

		/// <summary>
		/// The initializers below are the values readers see when the corresponding flag is absent,
		/// so callers should test EpgDataStatus before trusting them.
		/// </summary>
		private readonly int programID_ = -1;
		private readonly DateTime startTime_ = DateTime.MinValue;
		private readonly DateTime endTime_ = DateTime.MinValue;
		private readonly string eventTitle_ = string.Empty;
		private readonly string eventInfo_ = string.Empty;
		private readonly string eventDetail_ = string.Empty;
		private readonly int videoResolution_ = -1;
		private readonly int genre_ = -1;

		/// <summary>
		/// program must not be null; its first member access would throw.
		/// </summary>
		public RemoteProgramInformation(IProgramInformation program)
		{
			serviceID_ = program.ServiceID;
			programVideoID_ = program.ProgramVideoID;
			programAudioID_ = program.ProgramAudioID;
			programPcrID_ = program.ProgramPcrID;
			serviceName_ = program.ServiceName;

			// With no EPG object, epgDataStatus_ keeps its default of 0 (Empty).
			if (program.EpgData != null) {
				epgDataStatus_ = program.EpgData.EpgDataStatus;
				// Each test is a masked comparison. For status 3 (EventIDStored|ShortInfoStored),
				// the ID, times, scrambled flag, title and info are copied, while detail stays "",
				// resolution -1 and genre -1.
				if ((epgDataStatus_ & EpgDataStates.EventIDStored) == EpgDataStates.EventIDStored) {
					programID_ = program.EpgData.ProgramID;
					startTime_ = program.EpgData.StartTime;
					endTime_ = program.EpgData.EndTime;
					isScrambled_ = program.EpgData.IsScrambled;
				}
				if ((epgDataStatus_ & EpgDataStates.ShortInfoStored) == EpgDataStates.ShortInfoStored) {
					eventTitle_ = program.EpgData.EventTitle;
					eventInfo_ = program.EpgData.EventInfo;
				}
				if ((epgDataStatus_ & EpgDataStates.ExtendInfoStored) == EpgDataStates.ExtendInfoStored) {
					eventDetail_ = program.EpgData.EventDetail;
				}
				// The four video values are copied together, so they are either all set or all
				// default.
				if ((epgDataStatus_ & EpgDataStates.VideoInfoStored) == EpgDataStates.VideoInfoStored) {
					videoResolution_ = program.EpgData.VideoResolution;
					isVideoProgressive_ = program.EpgData.IsVideoProgressive;
					isVideoAspectWide_ = program.EpgData.IsVideoAspectWide;
					isVideoPanAndScan_ = program.EpgData.IsVideoPanAndScan;
				}
				// Without this flag the audio mode stays 0 (Undefined).
				if ((epgDataStatus_ & EpgDataStates.AudioInfoStored) == EpgDataStates.AudioInfoStored) {
					audioMode_ = program.EpgData.AudioMode;
				}
				// ContentInfoStored (32) lies outside InfomationCompleted (31), so a "completed"
				// status can still leave genre at -1.
				if ((epgDataStatus_ & EpgDataStates.ContentInfoStored) == EpgDataStates.ContentInfoStored) {
					genre_ = program.EpgData.Genre;
				}
			}
		}

		#region IRemoteProgramInformation メンバ

		[Category("Program Information")]
		[Description("Service ID.")]
		public int ServiceID {
			get { return serviceID_; }
		}

		[Description("Program's video ID.")]
		[Category("Program Information")]
		public int ProgramVideoID {
			get { return programVideoID_; }
		}

		[Description("Program's audio ID.")]
		[Category("Program Information")]
		public int ProgramAudioID {
			get { return programAudioID_; }
		}

		[Category("Program Information")]
		[Description("Program's PCR ID.")]
		public int ProgramPcrID {
			get { return programPcrID_; }
		}

		[Category("Program Information")]
		[Description("Program's service name.")]
		public string ServiceName {
			get { return serviceName_; }
		}

		[Description("This information completion status.")]
		[Category("Program Information")]
		public EpgDataStates EpgDataStatus {
			get { return epgDataStatus_; }
		}

		[Category("Event ID")]
		[Description("Program's event ID.")]
		public int ProgramID {
			get { return programID_; }
		}

		[Category("Event ID")]
		[Description("Program's start time.")]
		public DateTime StartTime {
			get { return startTime_; }
		}

		[Category("Event ID")]
		[Description("Program's end time.")]
		public DateTime EndTime {
			get { return endTime_; }
		}

		[Category("Event ID")]
		[Description("Is program scrambled?")]
		public bool IsScrambled {
			get { return isScrambled_; }
		}

		[Description("Program's title.")]
		[Category("Short Information")]
		public string EventTitle {
			get { return eventTitle_; }
		}

		[Description("Program's information.")]
		[Category("Short Information")]
		public string EventInfo {
			get { return eventInfo_; }
		}

		[Category("Extend Information")]
		[Description("Program's information. (Detail)")]
		public string EventDetail {
			get { return eventDetail_; }
		}

		[Description("Program's video vertical resolution.")]
		[Category("Video Information")]
		public int VideoResolution {
			get { return videoResolution_; }
		}

		[Description("Is program video with progressive scan?")]
		[Category("Video Information")]
		public bool IsVideoProgressive {
			get { return isVideoProgressive_; }
		}

		[Category("Video Information")]
		[Description("Is program video with wide aspect ratio?")]
		public bool IsVideoAspectWide {
			get { return isVideoAspectWide_; }
		}

		[Category("Video Information")]
		[Description("Is program video with pan and scan?")]
		public bool IsVideoPanAndScan {
			get { return isVideoPanAndScan_; }
		}

		[Description("Program's audio mode.")]
		[Category("Audio Information")]
		public AudioModes AudioMode {
			get { return audioMode_; }
		}

		[Description("Program's genre code.")]
		[Category("Content Information")]
		public int Genre {
			get { return genre_; }
		}

		#endregion
	}
}
