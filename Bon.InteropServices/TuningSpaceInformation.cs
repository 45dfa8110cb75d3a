/*
 * Holds a named tuning space and its channels. Both constructors clone every channel, so the
 * caller's array and a cloned source never share ChannelInformation objects with this one. The
 * clones also reach down to services through ChannelInformation.Clone. SetServices then changes
 * one of the channels this object owns. The hash mixes the name with every channel hash, and
 * enumeration yields the channels in order.
 */
using System;
using System.Collections;

namespace Bon
{
	internal sealed class TuningSpaceInformation : ITuningSpaceInformation
	{
		private readonly string name_;
		private readonly ChannelInformation[] channels_;

		ITuningSpaceInformation ITuningSpaceInformation.Clone()
		{
			return new TuningSpaceInformation(this);
		}

		object ICloneable.Clone()
		{
			return new TuningSpaceInformation(this);
		}

		internal TuningSpaceInformation(string name, ChannelInformation[] channels)
		{
			name_     = name;
			channels_ = new ChannelInformation[channels.Length];
			for (int i=0; i<channels_.Length; ++i) {
				// Cloning here means later SetServices calls on this object do not change the
				// channels in the caller's array; a null element throws NullReferenceException.
				channels_[i] = channels[i].Clone();
			}
		}

		private TuningSpaceInformation(TuningSpaceInformation rhs)
		{
			name_     = rhs.name_;
			channels_ = new ChannelInformation[rhs.channels_.Length];
			for (int i=0; i<channels_.Length; ++i) {
				channels_[i] = rhs.channels_[i].Clone();
			}
		}

		internal void SetServices(int channel, ServiceInformation[] services)
		{
			// The channel is a position in channels_, and one outside the array throws
			// IndexOutOfRangeException. The services array is stored without being copied.
			channels_[channel].SetServices(services);
		}

		public override sealed int GetHashCode()
		{
			int hash = name_.GetHashCode();
			for (int i=0; i<channels_.Length; ++i) {
				// XOR ignores channel order, so reordering the channels leaves the hash the same.
				hash ^= channels_[i].GetHashCode();
			}
			return hash;
		}

		public string Name
		{
			get {
				return name_;
			}
		}

		public TuningSpaceInformation Clone()
		{
			return new TuningSpaceInformation(this);
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return channels_.GetEnumerator();
		}
	}
}
