/*
 * Serializable record of one recording reservation: tuner URL, tuning space, channel, service and
 * program IDs, a start/end window, storage ID and file name. Each instance gets a fresh Guid and a
 * local-time stamp when created. The constructor passes the file name through SanitizeFileName,
 * using a character table the static constructor builds once. StartTime, EndTime and
 * AbortedException are the only values that can change after construction.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon.Remoting
{
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class RegisteredProgram : IRegisteredProgram
	{
		/// <summary>
		/// Field initializers, so every constructed reservation gets a new ID and the local time of
		/// its creation.
		/// </summary>
		private readonly Guid registeredID_ = Guid.NewGuid();
		private readonly DateTime registeredTime_ = DateTime.Now;

		private readonly IUrl tunerStreamUrl_;
		private readonly int tuningSpace_;
		private readonly int channel_;
		private readonly int serviceID_;
		private readonly int programID_;

		private DateTime startTime_;
		private DateTime endTime_;

		private readonly string storageID_;
		private readonly string fileName_;

		private Exception abortedException_;

		/// <summary>
		/// Combines the platform's invalid path and file-name characters with the braces;
		/// duplicates between the two sets are harmless to IndexOfAny.
		/// </summary>
		static RegisteredProgram()
		{
			List<char> cs = new List<char>();
			cs.AddRange(System.IO.Path.GetInvalidPathChars());
			cs.AddRange(System.IO.Path.GetInvalidFileNameChars());
			cs.Add('{');
			cs.Add('}');
			sanitizeChars_ = cs.ToArray();
		}

		public RegisteredProgram(IUrl tunerStreamUrl, int tuningSpace, int channel, int serviceID, int programID, DateTime startTime, DateTime endTime, string storageID, string fileName)
		{
			this.tunerStreamUrl_ = tunerStreamUrl;
			this.tuningSpace_ = tuningSpace;
			this.channel_ = channel;
			this.serviceID_ = serviceID;
			this.programID_ = programID;

			this.startTime_ = startTime;
			this.endTime_ = endTime;

			this.storageID_ = storageID;
			this.fileName_ = SanitizeFileName(fileName);
		}

		private static readonly char[] sanitizeChars_;
		/// <summary>
		/// Replaces each listed character with '_' while keeping the length, so indexes found in
		/// the original string stay valid in the builder; e.g. "news/{1}" becomes "news__1_". A
		/// null name yields an empty string, since the builder starts empty and the loop never
		/// runs.
		/// </summary>
		private static string SanitizeFileName(string fileName)
		{
			StringBuilder sb = new StringBuilder(fileName);

			int start = 0;
			while (start < sb.Length) {
				int index = fileName.IndexOfAny(sanitizeChars_, start);
				if (index == -1)
					break;

				sb[index] = '_';
				start = index + 1;
			}

			return sb.ToString();
		}

		[Category("General")]
		public Guid RegisteredID {
			get { return registeredID_; }
		}

		[Category("General")]
		public DateTime RegisteredTime {
			get { return registeredTime_; }
		}

		[Category("General")]
		public string StorageID {
			get { return storageID_; }
		}

		[Category("General")]
		public string FileName {
			get { return fileName_; }
		}

		[Category("General")]
		public Exception AbortedException {
			get { return abortedException_; }
			// Settable here though the interface exposes only a getter; null means no abort was
			// recorded.
			set { abortedException_ = value; }
		}

		[Category("Target Stream")]
		public IUrl TunerStreamUrl {
			get { return tunerStreamUrl_; }
		}

		[Category("Target Stream")]
		public int TuningSpace {
			get { return tuningSpace_; }
		}

		[Category("Target Stream")]
		public int Channel {
			get { return channel_; }
		}

		[Category("Target Stream")]
		public int ServiceID {
			get { return serviceID_; }
		}

		[Category("Target Stream")]
		public int ProgramID {
			get { return programID_; }
		}

		[Category("Recording Time")]
		public DateTime StartTime {
			get { return startTime_; }
			set { startTime_ = value; }
		}

		[Category("Recording Time")]
		public DateTime EndTime {
			get { return endTime_; }
			set { endTime_ = value; }
		}
	}
}
