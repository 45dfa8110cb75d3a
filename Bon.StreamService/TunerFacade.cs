using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Lifetime;
using Bon.Remoting;

namespace Bon
{
    /// <summary>Represents tuner facade class.</summary>
    /// <remarks>Tuner module is not thread-safe, so facade class locks the calls that change tuner or stream state.</remarks>
    internal sealed class TunerFacade : MarshalByRefObject, IRemoteTuner
    {
        /// <summary>Initializes a new instance of the TunerFacade class.</summary>
        public TunerFacade(ITuner tuner, string[] addresses, int port, string path, Dictionary<string, string> defaultPlayers)
        {
            tuner_ = tuner;
            defaultPlayers_ = defaultPlayers;
            // One URL is built per listening address, so the order of streamUrls_ follows the
            // order of addresses.
            streamUrls_ = new IUrl[addresses.Length];
            for (int i = 0; i < streamUrls_.Length; i++)
                streamUrls_[i] = new UrlBuilder("http", addresses[i], port, path).Url;
        }

        /// <summary>Prevents objects from expirations.</summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, Flags = System.Security.Permissions.SecurityPermissionFlag.Infrastructure)]
        public override object InitializeLifetimeService()
        {
            // Setting InitialLeaseTime to zero gives an infinite lease, so the remoting
            // infrastructure never collects this facade while the service runs; the lease can only
            // be changed while it is still in the Initial state.
            ILease lease = (ILease)base.InitializeLifetimeService();
            if (lease.CurrentState == LeaseState.Initial)
                lease.InitialLeaseTime = TimeSpan.Zero;
            return lease;
        }

        /// <summary>Adds remote endpoint and data queue to lookup.</summary>
        /// <param name="endPoint">Remote endpoint to add.</param>
        /// <param name="queue">Data queue to add.</param>
        internal void AddEndPoint(IStreamEndPoint endPoint, IDataQueue queue)
        {
            // Adding an endpoint that is already registered throws, because Dictionary.Add rejects
            // duplicate keys.
            lock (queues_) queues_.Add(endPoint, queue);
        }

        /// <summary>Removes remote endpoint and data queue from lookup.</summary>
        /// <param name="endPoint">Remote endpoint to remove.</param>
        internal void RemoveEndPoint(IStreamEndPoint endPoint)
        {
            // Removing an unknown endpoint is a no-op; the queue itself is not disposed here.
            lock (queues_) queues_.Remove(endPoint);
        }

        #region IRemoteTuner メンバ

        /// <summary>Gets information about tuning spaces.</summary>
        public IRemoteTuningSpaceInformation[] GetTuningSpaces()
        {
            ITuningSpaceInformation[] source = tuner_.TuningSpaces;
            IRemoteTuningSpaceInformation[] destination = new IRemoteTuningSpaceInformation[source.Length];
            for (int i = 0; i < destination.Length; i++)
                destination[i] = new RemoteTuningSpaceInformation(source[i]);
            return destination;
        }

        /// <summary>Gets default player path.</summary>
        public string GetDefaultPlayerPath(string architectureName)
        {
            // An unknown architecture name throws KeyNotFoundException back to the remote caller.
            return defaultPlayers_[architectureName];
        }

        /// <summary>Gets information about tuner status.</summary>
        public IRemoteTunerStatus GetTunerStatus()
        {
            // The keys are copied under the lock, so AddEndPoint or RemoveEndPoint on another thread
            // cannot change them meanwhile.
            lock (queues_) return new RemoteTunerStatus(tuner_, streamUrls_, new List<IStreamEndPoint>(queues_.Keys).ToArray());
        }

        /// <summary>Gets information about programs.</summary>
        public IRemoteProgramInformation[] GetPrograms()
        {
            IProgramInformation[] source = tuner_.Programs;
            IRemoteProgramInformation[] destination = new IRemoteProgramInformation[source.Length];
            for (int i = 0; i < destination.Length; i++)
                destination[i] = new RemoteProgramInformation(source[i]);
            return destination;
        }

        /// <summary>Enables or disables EMM process.</summary>
        public void SetEmmProcess(bool enable)
        {
            // queues_ doubles as the single lock that serializes every call changing tuner state,
            // since the tuner module is not thread-safe.
            lock (queues_) tuner_.EnableEmmProcess = enable;
        }

        /// <summary>Enables or disables LNB power.</summary>
        public void SetLnbPower(bool enable)
        {
            lock (queues_) tuner_.EnableLnbPower = enable;
        }

        /// <summary>Sets channel and begins transmission.</summary>
        /// <param name="tuningSpace">Finds a tuning space identifier. If tuning space cannot identify, then tuning space identifier does not change.</param>
        /// <param name="channel">Finds a channel. If channel cannot identify, then channel does not change.</param>
        /// <param name="serviceID">Finds a service identifier. If service identifier is zero, then serivce identifier does not change.</param>
        public void SetChannel(int tuningSpace, int channel, int serviceID)
        {
            // Holding the queue lock also keeps streams from being added, removed or retargeted
            // while the channel changes.
            lock (queues_) tuner_.SetChannel(tuningSpace, channel, serviceID);
        }

        /// <summary>Gets program identifier of destinated stream.</summary>
        public int GetServiceID(IStreamEndPoint endPoint)
        {
            try
            {
                // An unknown endpoint raises KeyNotFoundException inside the lock, which is
                // rewrapped with the endpoint for the remote caller.
                lock (queues_) return queues_[endPoint].ServiceID;
            }
            catch (Exception e)
            {
                throw new BonException(e, "Cannot get program ID: endPoint={0}", endPoint);
            }
        }

        /// <summary>Sets program identifier of destinated stream.</summary>
        public void SetServiceID(IStreamEndPoint endPoint, int serviceID)
        {
            try
            {
                lock (queues_) queues_[endPoint].ServiceID = serviceID;
            }
            catch (Exception e)
            {
                throw new BonException(e, "Cannot set program ID: endPoint={0}, serviceID={1}", endPoint, serviceID);
            }
        }

        /// <summary>Purges destinated stream.</summary>
        public void PurgeStream(IStreamEndPoint endPoint)
        {
            try
            {
                // Failures, including an unknown endpoint, are swallowed so a client can purge
                // without first checking that its stream exists.
                lock (queues_) queues_[endPoint].Purge();
            }
            catch
            {
            }
        }

        /// <summary>Disconnects the stream of the speciaed endpoint.</summary>
        public void DisconnectStream(IStreamEndPoint endPoint)
        {
            try
            {
                // The queue is disposed but stays in the lookup; the entry is only dropped through
                // RemoveEndPoint.
                lock (queues_) queues_[endPoint].Dispose();
            }
            catch
            {
            }
        }
        #endregion

        #region メンバ変数
        /// <summary>The begining address for the stream URIs.</summary>
        private readonly IUrl[] streamUrls_;

        /// <summary>The default player paths by architecture name.</summary>
        private readonly Dictionary<string, string> defaultPlayers_;

        /// <summary>The collection association queue with end pont.</summary>
        private readonly Dictionary<IStreamEndPoint, IDataQueue> queues_ = new Dictionary<IStreamEndPoint, IDataQueue>();

        /// <summary>The tuner object.</summary>
        private readonly ITuner tuner_;
        #endregion
    }
}
