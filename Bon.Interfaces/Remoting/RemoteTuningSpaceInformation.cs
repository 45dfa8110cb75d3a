/*
 * Serializable snapshot of a tuning space: its name plus an array of remote channel copies, built
 * once in the constructor in enumeration order. Channels returns that same array each time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Bon.Remoting
{
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class RemoteTuningSpaceInformation : IRemoteTuningSpaceInformation
	{
		private readonly string name_;
		private readonly IRemoteChannelInformation[] channels_;

		public RemoteTuningSpaceInformation(ITuningSpaceInformation tuningSpaceInformation)
		{
			name_ = tuningSpaceInformation.Name;

			List<IRemoteChannelInformation> list = new List<IRemoteChannelInformation>();
			// The foreach casts each enumerated item to IChannelInformation; any other item type
			// throws InvalidCastException.
			foreach (IChannelInformation channel in tuningSpaceInformation)
				list.Add(new RemoteChannelInformation(channel));
			channels_ = list.ToArray();
		}

		#region IRemoteTuningSpaceInformation メンバ

		[Category("Tuning Space")]
		public string Name {
			get { return name_; }
		}

		[Category("Channel")]
		public IRemoteChannelInformation[] Channels {
			get { return channels_; }
		}

		#endregion
	}
}
