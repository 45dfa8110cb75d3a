/*
 * Keeps one program's service ID, its video, audio and PCR IDs, its service name and its EPG data,
 * all fixed at construction. The properties return the stored values unchanged. The only reference
 * it holds is the EPG data, which it shares with whoever created the object.
 */
namespace Bon
{
	internal sealed class ProgramInformation : IProgramInformation
	{
		private readonly int       serviceID_;
		private readonly int       programVideoID_;
		private readonly int       programAudioID_;
		private readonly int       programPcrID_;
		private readonly string    serviceName_;
		/// <summary>
		/// Stored by reference, so the object returned by EpgData is the one passed in, not a copy.
		/// </summary>
		private readonly IEpgData  epgData_;

		/// <summary>
		/// No value is checked; negative IDs or a null name are kept as given.
		/// </summary>
		internal ProgramInformation(int serviceID, int programVideoID, int programAudioID, int programPcrID, string serviceName, IEpgData epgData)
		{
			serviceID_      = serviceID;
			programVideoID_ = programVideoID;
			programAudioID_ = programAudioID;
			programPcrID_   = programPcrID;
			serviceName_    = serviceName;
			epgData_        = epgData;
		}

		#region IProgramInformation メンバ

		public int ServiceID
		{
			get {
				return serviceID_;
			}
		}

		public int ProgramVideoID
		{
			get {
				return programVideoID_;
			}
		}

		public int ProgramAudioID
		{
			get {
				return programAudioID_;
			}
		}

		public int ProgramPcrID
		{
			get {
				return programPcrID_;
			}
		}

		public string ServiceName
		{
			get {
				return serviceName_;
			}
		}

		public IEpgData EpgData
		{
			get {
				return epgData_;
			}
		}

		#endregion
	}
}
