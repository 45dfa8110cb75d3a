using System;
using System.Threading;

namespace Bon.Internal
{
	/// <summary>
	/// The TS source of a tuner: one opened device and the thread that reads it and hands each read
	/// to the receiver.
	/// </summary>
	internal sealed class TsSourceTuner : IDisposable
	{
		private readonly ITunerDevice device_;
		private readonly int deviceID_;
		private readonly Action<byte[], int> receiver_;
		private readonly Thread thread_;

		private TsSourceTuner(ITunerDevice device, int deviceID, Action<byte[], int> receiver)
		{
			device_ = device;
			deviceID_ = deviceID;
			receiver_ = receiver;
			thread_ = new Thread(ReadEntry);
			thread_.IsBackground = true;
			thread_.Name = string.Format("Tuner reader: {0}{1}", device.TunerName, deviceID);
		}

		/// <summary>
		/// Opens the first free device of the class; throws BonException when none is left.
		/// </summary>
		internal static TsSourceTuner Open(Type deviceType, Action<byte[], int> receiver)
		{
			ITunerDevice device = (ITunerDevice)Activator.CreateInstance(deviceType);
			for (int i = 0; i < device.DeviceCount; ++i) {
				if (device.Open(i))
					return new TsSourceTuner(device, i, receiver);
			}
			string tunerName = device.TunerName;
			device.Dispose();
			throw new BonException("No free tuner device: TunerName={0}", tunerName);
		}

		internal ITunerDevice Device
		{
			get { return device_; }
		}

		internal int DeviceID
		{
			get { return deviceID_; }
		}

		internal bool IsRunning
		{
			get { return thread_.IsAlive; }
		}

		internal void Start()
		{
			thread_.Start();
		}

		private void ReadEntry()
		{
			byte[] buffer = new byte[DataQueueManager.UnitSize];
			try {
				for (;;) {
					int read = device_.Read(buffer, 0, buffer.Length);
					if (read <= 0)
						break;
					receiver_(buffer, read);
				}
			}
			catch (Exception ex) {
				BonTrace.BON_TRACE(BonTraceType.Error, "Tuner reader stopped: {0}{1}\r\n{2}", device_.TunerName, deviceID_, ex);
			}
		}

		/// <summary>
		/// Releases the device, which ends the reads, and waits for the reader.
		/// </summary>
		public void Dispose()
		{
			device_.Dispose();
			if (thread_.IsAlive && thread_ != Thread.CurrentThread)
				thread_.Join();
		}
	}
}
