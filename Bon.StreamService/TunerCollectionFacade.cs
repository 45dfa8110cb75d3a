/*
 * Exposes a fixed array of IRemoteTuner objects to remoting clients as a read-only, indexable
 * collection, and wraps its enumerators in RemoteEnumerator.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Security.Permissions;
using Bon.Remoting;

namespace Bon
{
	internal sealed class TunerCollectionFacade : MarshalByRefObject, IRemoteTunerCollection
	{
		private readonly IRemoteTuner[] tuners_;

		public TunerCollectionFacade(IRemoteTuner[] tuners)
		{
			tuners_ = tuners;
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, Flags = SecurityPermissionFlag.Infrastructure)]
		public override object InitializeLifetimeService()
		{
			ILease lease = (ILease)base.InitializeLifetimeService();
			if (lease.CurrentState == LeaseState.Initial)
			{
				// A zero initial lease time gives the object an infinite lease, so remoting does
				// not disconnect it while the server runs.
				lease.InitialLeaseTime = TimeSpan.Zero;
			}
			return lease;
		}

		#region IRemoteTunerCollection メンバ

		public int Count
		{
			get
			{
				return tuners_.Length;
			}
		}

		public IRemoteTuner this[int index]
		{
			get
			{
				// An index outside 0 to Count-1 throws IndexOutOfRangeException.
				return tuners_[index];
			}
		}
		#endregion

		#region IEnumerable メンバ

		public IEnumerator GetEnumerator()
		{
			return new RemoteEnumerator(tuners_.GetEnumerator());
		}

		#endregion
	}
}
