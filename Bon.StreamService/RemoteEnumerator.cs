/*
 * Wraps a local enumerator in a MarshalByRefObject so remoting clients can walk it by reference.
 * Current, MoveNext and Reset go straight to the wrapped instance. Its remoting lease is shortened
 * so that an abandoned proxy lets the server object be collected soon.
 */
using System;
using System.Collections;
using System.Runtime.Remoting.Lifetime;
using System.Security.Permissions;

namespace Bon
{
	/// <summary>
	/// リモート経由で<see cref="System.Collections.IEnumerator"/>を処理するために<see cref="System.MarshalByRefObject"/>を継承します。
	/// </summary>
	internal sealed class RemoteEnumerator : MarshalByRefObject, IEnumerator
	{
		private readonly IEnumerator enumerator_;

		/// <summary>
		/// <see cref="RemoteEnumerator"/>クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="enumerator">対象の列挙子</param>
		public RemoteEnumerator(IEnumerator enumerator)
		{
			enumerator_ = enumerator;
		}

        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.Infrastructure)]
        public override Object InitializeLifetimeService()
        {
            ILease lease = (ILease)base.InitializeLifetimeService();
            // Lease times can only be changed while the lease is still Initial. With these
            // settings the object first lives 30 seconds, and each remote call extends the time
            // left to at least 2 seconds. When the lease runs out, sponsors get 2 minutes to renew
            // it.
            if (lease.CurrentState == LeaseState.Initial)
            {
                lease.InitialLeaseTime = TimeSpan.FromSeconds(30.0);
                lease.SponsorshipTimeout = TimeSpan.FromMinutes(2.0);
                lease.RenewOnCallTime = TimeSpan.FromSeconds(2.0);
            }
            return lease;
        }

		/// <summary>
		/// 対象の<see cref="System.Collections.IEnumerator"/>に倣います。
		/// </summary>
		/// <seealso cref="IEnumerator.Current"/>
		public object Current {
			get { return enumerator_.Current; }
		}

		/// <summary>
		/// 対象の<see cref="System.Collections.IEnumerator"/>に倣います。
		/// </summary>
		/// <seealso cref="IEnumerator.MoveNext"/>
		public bool MoveNext()
		{
			return enumerator_.MoveNext();
		}

		/// <summary>
		/// 対象の<see cref="System.Collections.IEnumerator"/>に倣います。
		/// </summary>
		/// <seealso cref="IEnumerator.Reset"/>
		public void Reset()
		{
			enumerator_.Reset();
		}
	}
}
