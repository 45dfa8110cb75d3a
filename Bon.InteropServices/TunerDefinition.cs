/*
 * Describes one tuner type: its name, device name, tuning spaces and the device class to open.
 * CreateTuner builds a Tuner from this definition and a CAS card reader name. Every
 * ITunerDefinition member is virtual, so a subclass can change the names, tuning spaces, default
 * reader or the tuner it creates.
 */
namespace Bon
{
	internal class TunerDefinition : ITunerDefinition
	{
		private readonly string tunerName_;
		private readonly string deviceName_;
		/// <summary>
		/// Stored and returned as the same array reference, so changes to its elements are seen by
		/// every caller.
		/// </summary>
		private readonly ITuningSpaceInformation[] tuningSpaces_;
		private readonly System.Type deviceType_;

		internal TunerDefinition(
			string tunerName,
			string deviceName,
			ITuningSpaceInformation[] tuningSpaces,
			System.Type deviceType)
		{
			deviceType_   = deviceType;
			tunerName_    = tunerName;
			deviceName_   = deviceName;
			tuningSpaces_ = tuningSpaces;
		}

		/// <summary>
		/// The ITunerDevice class that tuners of this definition open.
		/// </summary>
		internal System.Type DeviceType
		{
			get {
				return deviceType_;
			}
		}

		#region ITunerDefinition メンバ

		public virtual string TunerName
		{
			get {
				return tunerName_;
			}
		}

		public virtual string DeviceName
		{
			get {
				return deviceName_;
			}
		}

		public virtual ITuningSpaceInformation[] TuningSpaces
		{
			get {
				return tuningSpaces_;
			}
		}

		public virtual string DefaultCasCardReader
		{
			get {
				// A fixed reader name that callers can pass back into CreateTuner.
				return "CCasCardReader";
			}
		}

		public virtual ITuner CreateTuner(string casCardReader)
		{
			// Each call creates a new Tuner and passes this definition to it, along with the
			// reader name unchanged.
			return new Tuner(this, casCardReader);
		}

		#endregion
	}
}
