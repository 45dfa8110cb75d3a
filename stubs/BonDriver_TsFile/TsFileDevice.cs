// Stand-in for a tuner device: it plays the .ts files of a folder as broadcast channels. Each
// subfolder is a tuning space and each .ts file in it a channel (names from the file names, in
// ordinal order). The folder is the environment variable BON_TSFILE_FOLDER, or TsFiles beside this
// assembly. It offers two devices; a tuned device delivers its file at a steady pace and starts
// again at its end.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Bon.Stubs
{
	public sealed class TsFileDevice : ITunerDevice
	{
		public const string FolderVariable = "BON_TSFILE_FOLDER";
		private const int Devices = 2;
		private const int BytesPerSecond = 2 * 1024 * 1024;

		private static readonly bool[] opened_ = new bool[Devices];

		private readonly string[] spaceFolders_;
		private readonly ManualResetEvent closed_ = new ManualResetEvent(false);
		private readonly Stopwatch clock_ = new Stopwatch();
		private int deviceIndex_ = -1;
		private FileStream file_;
		private long delivered_;
		private bool lnbPower_;

		public TsFileDevice()
		{
			string folder = Environment.GetEnvironmentVariable(FolderVariable);
			if (string.IsNullOrEmpty(folder))
				folder = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "TsFiles");
			spaceFolders_ = Directory.Exists(folder) ? Directory.GetDirectories(folder) : new string[0];
			Array.Sort(spaceFolders_, StringComparer.Ordinal);
		}

		public string TunerName
		{
			get { return "TsFile"; }
		}

		public string DeviceName
		{
			get { return deviceIndex_ < 0 ? "TS file player" : "TS file player #" + deviceIndex_; }
		}

		public int DeviceCount
		{
			get { return Devices; }
		}

		public string[] TuningSpaces
		{
			get { return Array.ConvertAll(spaceFolders_, Path.GetFileName); }
		}

		private string[] GetChannelFiles(int tuningSpace)
		{
			string[] files = Directory.GetFiles(spaceFolders_[tuningSpace], "*.ts");
			Array.Sort(files, StringComparer.Ordinal);
			return files;
		}

		public string[] GetChannels(int tuningSpace)
		{
			return Array.ConvertAll(GetChannelFiles(tuningSpace), Path.GetFileNameWithoutExtension);
		}

		public bool Open(int deviceIndex)
		{
			lock (opened_) {
				if (deviceIndex_ >= 0 || opened_[deviceIndex])
					return false;
				opened_[deviceIndex] = true;
				deviceIndex_ = deviceIndex;
				return true;
			}
		}

		public void SetChannel(int tuningSpace, int channel)
		{
			if (tuningSpace < 0 || tuningSpace >= spaceFolders_.Length)
				throw new ArgumentException("Tuning space not found: " + tuningSpace);
			string[] files = GetChannelFiles(tuningSpace);
			if (channel < 0 || channel >= files.Length)
				throw new ArgumentException("Channel not found: " + tuningSpace + "-" + channel);
			FileStream file = new FileStream(files[channel], FileMode.Open, FileAccess.Read, FileShare.Read);
			lock (clock_) {
				if (file_ != null)
					file_.Dispose();
				file_ = file;
				delivered_ = 0;
				clock_.Restart();
			}
		}

		/// <summary>
		/// The delivered rate in Mbit/s, as file sources report it.
		/// </summary>
		public float SignalLevel
		{
			get {
				lock (clock_) {
					double seconds = clock_.Elapsed.TotalSeconds;
					return (file_ == null || seconds <= 0) ? 0.0f : (float)(delivered_ * 8 / seconds / 1000000);
				}
			}
		}

		public bool LnbPower
		{
			get { return lnbPower_; }
			set { lnbPower_ = value; }
		}

		public int Read(byte[] buffer, int offset, int count)
		{
			for (;;) {
				int wait;
				lock (clock_) {
					if (closed_.WaitOne(0))
						return 0;
					if (file_ == null) {
						wait = 50;
					}
					else {
						long allowed = (long)(clock_.Elapsed.TotalSeconds * BytesPerSecond) - delivered_;
						if (allowed >= Math.Min(count, 188 * 64)) {
							int read = file_.Read(buffer, offset, (int)Math.Min(count, allowed));
							if (read == 0) {
								// The end of the file: the broadcast starts again.
								file_.Position = 0;
								read = file_.Read(buffer, offset, (int)Math.Min(count, allowed));
							}
							delivered_ += read;
							if (read > 0)
								return read;
						}
						wait = 10;
					}
				}
				closed_.WaitOne(wait);
			}
		}

		public void Dispose()
		{
			lock (clock_) {
				closed_.Set();
				if (file_ != null) {
					file_.Dispose();
					file_ = null;
				}
			}
			lock (opened_) {
				if (deviceIndex_ >= 0) {
					opened_[deviceIndex_] = false;
					deviceIndex_ = -1;
				}
			}
		}
	}
}
