/*
 * Serializable snapshot of a service's name and ID, copied once in the constructor so that readers
 * never call back into the source object.
 */
using System;
using System.ComponentModel;

namespace Bon.Remoting
{
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class RemoteServiceInformation : IRemoteServiceInformation
	{
		private readonly string name_;
		private readonly int serviceID_;

		public RemoteServiceInformation(IServiceInformation service)
		{
			name_ = service.Name;
			serviceID_ = service.ServiceID;
		}

		#region IRemoteServiceInformation メンバ

		[Category("Service")]
		public string Name {
			get { return name_; }
		}

		[Category("Service")]
		public int ServiceID {
			get { return serviceID_; }
		}

		#endregion
	}
}
