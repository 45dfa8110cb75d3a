/*
 * Copies a channel's name and each of its services into fields at construction, wrapping every
 * service in a RemoteServiceInformation, so the object keeps no link to the live channel and later
 * changes to the channel are not seen. The services keep the order in which the channel enumerates
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Bon.Remoting
{
	/// <summary>
	/// Serializable copy of a channel's name and services, taken at construction.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class RemoteChannelInformation : IRemoteChannelInformation
	{
		private readonly string name_;
		private readonly IRemoteServiceInformation[] services_;

		public RemoteChannelInformation(IChannelInformation channel)
		{
			name_ = channel.Name;

			List<IRemoteServiceInformation> list = new List<IRemoteServiceInformation>();
			foreach (IServiceInformation service in channel)
				list.Add(new RemoteServiceInformation(service));
			services_ = list.ToArray();
		}

		#region IRemoteChannelInformation メンバ

		[Category("Channel")]
		public string Name {
			get { return name_; }
		}

		[Category("Service")]
		public IRemoteServiceInformation[] Services {
			get { return services_; }
		}

		#endregion
	}
}
