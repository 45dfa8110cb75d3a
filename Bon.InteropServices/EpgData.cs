/*
 * Holds one event's EPG fields, each starting at an unset default (-1, DateTime.MinValue, an empty
 * string, Undefined or an empty genre array), and a flag set recording which groups have been
 * filled. Each Set method overwrites its group of fields and ORs in its flag; no method clears a
 * flag, so a repeated call replaces the values while the status stays the same. The getters only
 * return what was stored.
 */
using System;

namespace Bon
{
	/// <summary>
	/// The present event of a service, as the EIT carries it; each Set call stores one part and
	/// sets its EpgDataStates flag.
	/// </summary>
	internal unsafe partial class EpgData
	{
		/// <summary>
		/// Starts as Empty and only gains bits, so a caller tests a flag to know whether the
		/// matching getters hold received data or the defaults.
		/// </summary>
		private EpgDataStates status_ = EpgDataStates.Empty;
		private int programID_ = -1;
		private DateTime startTime_ = DateTime.MinValue;
		private DateTime endTime_ = DateTime.MinValue;
		private bool isScrambled_;
		private string eventTitle_ = string.Empty;
		private string eventInfo_ = string.Empty;
		private string eventDetail_ = string.Empty;
		private int videoResolution_ = -1;
		private bool isVideoProgressive_;
		private bool isVideoAspectWide_;
		private bool isVideoPanAndScan_;
		private AudioModes audioMode_ = AudioModes.Undefined;
		private byte[] genres_ = new byte[0];

		internal void SetEvent(int programID, DateTime startTime, DateTime endTime, bool isScrambled)
		{
			programID_ = programID;
			startTime_ = startTime;
			endTime_ = endTime;
			isScrambled_ = isScrambled;
			status_ |= EpgDataStates.EventIDStored;
		}

		internal void SetShortInfo(string eventTitle, string eventInfo)
		{
			eventTitle_ = eventTitle;
			eventInfo_ = eventInfo;
			status_ |= EpgDataStates.ShortInfoStored;
		}

		internal void SetExtendInfo(string eventDetail)
		{
			eventDetail_ = eventDetail;
			status_ |= EpgDataStates.ExtendInfoStored;
		}

		internal void SetVideoInfo(int resolution, bool isProgressive, bool isAspectWide, bool isPanAndScan)
		{
			videoResolution_ = resolution;
			isVideoProgressive_ = isProgressive;
			isVideoAspectWide_ = isAspectWide;
			isVideoPanAndScan_ = isPanAndScan;
			status_ |= EpgDataStates.VideoInfoStored;
		}

		internal void SetAudioInfo(AudioModes audioMode)
		{
			audioMode_ = audioMode;
			status_ |= EpgDataStates.AudioInfoStored;
		}

		/// <summary>
		/// Each byte is one content descriptor entry: level 1 in the high nibble, level 2 in the
		/// low one.
		/// </summary>
		internal void SetContentInfo(byte[] genres)
		{
			// The array is kept by reference, not copied; it must not be null, because Genre and
			// both level getters read its Length.
			genres_ = genres;
			status_ |= EpgDataStates.ContentInfoStored;
		}

		protected virtual void Dispose(bool disposing)
		{
			pEpgItem_ = null;
		}

		#region IEpgData メンバ

		public EpgDataStates EpgDataStatus
		{
			get { return status_; }
		}

		public int ProgramID
		{
			get { return programID_; }
		}

		public DateTime StartTime
		{
			get { return startTime_; }
		}

		public DateTime EndTime
		{
			get { return endTime_; }
		}

		public bool IsScrambled
		{
			get { return isScrambled_; }
		}

		public string EventTitle
		{
			get { return eventTitle_; }
		}

		public string EventInfo
		{
			get { return eventInfo_; }
		}

		public string EventDetail
		{
			get { return eventDetail_; }
		}

		public int VideoResolution
		{
			get { return videoResolution_; }
		}

		public bool IsVideoProgressive
		{
			get { return isVideoProgressive_; }
		}

		public bool IsVideoAspectWide
		{
			get { return isVideoAspectWide_; }
		}

		public bool IsVideoPanAndScan
		{
			get { return isVideoPanAndScan_; }
		}

		public AudioModes AudioMode
		{
			get { return audioMode_; }
		}

		/// <summary>
		/// The first content entry, or -1 when none is stored.
		/// </summary>
		public int Genre
		{
			// Returns the whole entry byte, both levels together; for an entry 0x35 this is 53.
			get { return genres_.Length > 0 ? genres_[0] : -1; }
		}

		public int GetGenreLevel1(int index)
		{
			// For an entry byte 0x35, level 1 is 3 and level 2 is 5; an index outside the array
			// gives -1 from both getters.
			return (index >= 0 && index < genres_.Length) ? genres_[index] >> 4 : -1;
		}

		public int GetGenreLevel2(int index)
		{
			return (index >= 0 && index < genres_.Length) ? genres_[index] & 0x0F : -1;
		}

		#endregion
	}
}
