using System;

namespace Bon
{
	/// <summary>
	/// A tuner device class. TunerFactory loads the assemblies named BonDriver_*.dll beside this
	/// assembly and takes each public class that implements this interface and has a public
	/// parameterless constructor; each instance drives at most one device of that class.
	/// </summary>
	public interface ITunerDevice : IDisposable
	{
		/// <summary>
		/// Name of the device class; the same for every device of the class.
		/// </summary>
		string TunerName { get; }

		/// <summary>
		/// Name of the device class before Open, and of the opened device after it.
		/// </summary>
		string DeviceName { get; }

		/// <summary>
		/// Number of devices of this class.
		/// </summary>
		int DeviceCount { get; }

		/// <summary>
		/// Names of the tuning spaces; the index is the tuning space number.
		/// </summary>
		string[] TuningSpaces { get; }

		/// <summary>
		/// Names of the channels of a tuning space; the index is the channel number.
		/// </summary>
		string[] GetChannels(int tuningSpace);

		/// <summary>
		/// Opens the device of this index; false when it is already in use.
		/// </summary>
		bool Open(int deviceIndex);

		/// <summary>
		/// Tunes the opened device; throws when the channel does not exist.
		/// </summary>
		void SetChannel(int tuningSpace, int channel);

		float SignalLevel { get; }

		bool LnbPower { get; set; }

		/// <summary>
		/// Reads received TS bytes, blocking until some arrive; returns 0 once the device is
		/// disposed.
		/// </summary>
		int Read(byte[] buffer, int offset, int count);
	}
}
