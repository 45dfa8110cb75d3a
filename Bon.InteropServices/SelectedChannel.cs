/*
 * Stores a tuning space number and a channel number, both fixed at construction and returned
 * unchanged.
 */
namespace Bon
{
	internal sealed class SelectedChannel : ISelectedChannel
	{
		private readonly int tuningSpace_;
		private readonly int channel_;

		/// <summary>
		/// Neither value is range-checked.
		/// </summary>
		internal SelectedChannel(int tuningSpace, int channel)
		{
			tuningSpace_ = tuningSpace;
			channel_     = channel;
		}
		#region ISelectedChannel メンバ

		public int TuningSpace
		{
			get {
				return tuningSpace_;
			}
		}

		public int Channel
		{
			get {
				return channel_;
			}
		}

		#endregion
	}
}
