/*
 * Stores a service name and ID that never change. Both Clone paths build a new object holding the
 * same name reference and ID. The hash mixes the two values.
 */
using System;

namespace Bon
{
	internal sealed class ServiceInformation : IServiceInformation
	{
		private readonly string name_;
		private readonly int serviceID_;

		IServiceInformation IServiceInformation.Clone()
		{
			return new ServiceInformation(this);
		}

		object ICloneable.Clone()
		{
			return new ServiceInformation(this);
		}

		internal ServiceInformation(string name, int serviceID)
		{
			name_      = name;
			serviceID_ = serviceID;
		}

		private ServiceInformation(ServiceInformation rhs)
		{
			name_      = rhs.name_;
			serviceID_ = rhs.serviceID_;
		}

		public override sealed int GetHashCode()
		{
			// A null name throws NullReferenceException here. XOR means a name hash of 6 with ID 3
			// gives 5, and so does a name hash of 5 with ID 0.
			return name_.GetHashCode()
			     ^ serviceID_.GetHashCode();
		}

		public string Name
		{
			get {
				return name_;
			}
		}

		public int ServiceID
		{
			get {
				return serviceID_;
			}
		}

		public ServiceInformation Clone()
		{
			return new ServiceInformation(this);
		}
	}
}
