/*
 * Holds a channel name and the services found on it. Cloning copies the name and clones every
 * ServiceInformation into a new array, so a clone never shares the services array with its source.
 * SetServices instead stores the caller's array as it is. The hash combines the name with every
 * service, and enumeration walks the services directly.
 */
using System;

namespace Bon
{
	internal sealed class ChannelInformation : IChannelInformation
	{
		private readonly string name_;
		private ServiceInformation[] services_;

		IChannelInformation IChannelInformation.Clone()
		{
			return new ChannelInformation(this);
		}

		object ICloneable.Clone()
		{
			return new ChannelInformation(this);
		}

		internal ChannelInformation(string name)
		{
			name_     = name;
			// Starting with an empty array lets GetHashCode, cloning and enumeration work before
			// SetServices is ever called.
			services_ = new ServiceInformation[0];
		}

		private ChannelInformation(ChannelInformation rhs)
		{
			name_     = rhs.name_;
			services_ = new ServiceInformation[rhs.services_.Length];
			for (int i=0; i<services_.Length; ++i) {
				services_[i] = rhs.services_[i].Clone();
			}
		}

		internal void SetServices(ServiceInformation[] services)
		{
			// The array is kept by reference, so later changes the caller makes to its elements
			// show up here.
			services_ = services;
		}

		public override sealed int GetHashCode()
		{
			int hash = name_.GetHashCode();
			for (int i=0; i<services_.Length; ++i) {
				// XOR ignores order, so the same services in any order give the same hash; two
				// equal service hashes cancel each other out.
				hash ^= services_[i].GetHashCode();
			}
			return hash;
		}

		public string Name
		{
			get {
				return name_;
			}
		}

		public ChannelInformation Clone()
		{
			return new ChannelInformation(this);
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return services_.GetEnumerator();
		}
	}
}
