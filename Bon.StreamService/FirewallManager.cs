/*
 * Registers named TCP or UDP port entries with the Windows Firewall through its COM interfaces,
 * and removes them again on disposal. Add builds each entry's name and native protocol and records
 * it in a list under a lock on the instance. Commit starts a worker thread that, under the same
 * lock, either updates the firewall entry with a matching name or creates a new one. The worker
 * retries while the firewall service is not yet registered. Dispose stops that thread and then
 * removes every recorded port from the current profile, but only once Commit has started it.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using NetFwTypeLib;
using System.Threading;

namespace Bon
{
    /// <summary>Represents firewall manager class.</summary>
    internal sealed class FirewallManager : IDisposable
    {
        /// <summary>Initializes a new instance of the FirewallManager class.</summary>
        public FirewallManager(string policyName, bool scopeFree)
        {
            policyName_ = policyName;
            scopeFree_ = scopeFree;
        }

        /// <summary>Finalizes an instance of the FirewallManager class.</summary>
        ~FirewallManager()
        {
            // Runs the same cleanup as Dispose, so ports opened after Commit are also removed when
            // the owner never disposes the instance.
            Dispose();
        }

        #region IDisposable メンバ

        /// <summary>Closes opened entry in Windows firewall.</summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);

            // Ports are only removed once Commit has started the worker; without Commit nothing
            // was written to the firewall.
            if (thread_ != null)
            {
                // Abort stops a worker that may still be sleeping between retries, and Join waits
                // for it, so it cannot add entries after the removal below.
                thread_.Abort();
                thread_.Join();
                thread_ = null;

                INetFwMgr firewallMgr = (INetFwMgr)Activator.CreateInstance(firewallManagerType_);
                INetFwProfile profile = firewallMgr.LocalPolicy.CurrentProfile;
                lock (this)
                {
                    foreach (PortInformation port in openPorts_)
                    {
                        try
                        {
                            // Removal goes by port and protocol, not by name; a COMException on
                            // one entry is swallowed so the remaining entries are still removed.
                            profile.GloballyOpenPorts.Remove(port.Port, port.Protocol);
                        }
                        catch (COMException)
                        {
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>Gets whether the FirewallManager class can function.</summary>
        public static bool HasWindowsFirewall
        {
            // GetTypeFromProgID with throwOnError false returns null when the ProgID is not
            // registered, so this is false where these COM classes are absent.
            get { return firewallManagerType_ != null && openPortType_ != null; }
        }

        /// <summary>Adds specified port to firewall list.</summary>
        public void Add(string name, ProtocolType protocol, int port)
        {
            lock (this)
            {
                NET_FW_IP_PROTOCOL_ nativeProtocol;
                switch (protocol)
                {
                    case ProtocolType.Tcp: nativeProtocol = NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP; break;
                    case ProtocolType.Udp: nativeProtocol = NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP; break;
                    // Only TCP and UDP map to firewall protocols; any other protocol throws and
                    // nothing is recorded.
                    default: throw new ArgumentException("Cannot filter protocol: " + protocol.ToString());
                }
                // For example, policy "Svc" and name "Http" give "Svc (Http)". OpenPortEntry uses
                // this name to find an existing firewall entry.
                string nativeName = string.Format("{0} ({1})", policyName_, name);

                PortInformation info = new PortInformation(nativeName, nativeProtocol, port);
                openPorts_.Add(info);
            }
        }

        /// <summary>Commits settings.</summary>
        public void Commit()
        {
            thread_ = new Thread(new ThreadStart(OpenPortEntry));
            // The worker runs in a multithreaded COM apartment and creates its own manager object;
            // Dispose creates a separate one on its calling thread.
            thread_.SetApartmentState(ApartmentState.MTA);
            thread_.Start();
        }

        private void OpenPortEntry()
        {
            try
            {
                INetFwMgr firewallMgr = (INetFwMgr)Activator.CreateInstance(firewallManagerType_);

                // With the one-second sleep below, this waits about fifty seconds for the firewall
                // service before giving up.
                int retryCount = 50;
                while (true)
                {
                    try
                    {
                        INetFwProfile profile = firewallMgr.LocalPolicy.CurrentProfile;

                        lock (this)
                        {
                            foreach (PortInformation info in openPorts_)
                            {
                                bool added = false;

                                foreach (INetFwOpenPort nativeInfo in profile.GloballyOpenPorts)
                                {
                                    // Matching by name reuses an entry, for example one left by an
                                    // earlier run, instead of adding a second one; its protocol,
                                    // port and scope are overwritten.
                                    if (nativeInfo.Name == info.Name)
                                    {
                                        nativeInfo.Protocol = info.Protocol;
                                        nativeInfo.Port = info.Port;
                                        // When scopeFree_ is true the port is open to all
                                        // addresses; otherwise it is open only to the local
                                        // subnet.
                                        nativeInfo.Scope = scopeFree_ ? NET_FW_SCOPE_.NET_FW_SCOPE_ALL : NET_FW_SCOPE_.NET_FW_SCOPE_LOCAL_SUBNET;
                                        nativeInfo.Enabled = true;
                                        added = true;
                                        break;
                                    }
                                }

                                if (!added)
                                {
                                    INetFwOpenPort nativeInfo = (INetFwOpenPort)Activator.CreateInstance(openPortType_);
                                    nativeInfo.Name = info.Name;
                                    nativeInfo.Protocol = info.Protocol;
                                    nativeInfo.Port = info.Port;
                                    nativeInfo.Scope = scopeFree_ ? NET_FW_SCOPE_.NET_FW_SCOPE_ALL : NET_FW_SCOPE_.NET_FW_SCOPE_LOCAL_SUBNET;
                                    nativeInfo.Enabled = true;
                                    profile.GloballyOpenPorts.Add(nativeInfo);
                                }
                            }
                        }
                        // Leaves the retry loop once every recorded entry has been applied.
                        break;
                    }
                    catch (COMException e)
                    {
                        // Only EPT_S_NOT_REGISTERED is retried; any other COM error is rethrown to
                        // the outer catch, which logs it.
                        if (Marshal.GetHRForException(e) != EPT_S_NOT_REGISTERED)
                            throw;

                        // The counter starts at 50, so the fiftieth retryable failure brings it to
                        // zero and rethrows.
                        if (--retryCount <= 0)
                            throw;
                    }
                    // Reached only after a retryable failure, because success breaks out above.
                    Thread.Sleep(1000);
                }
                Logger.Write("Open ports with windows firewall.");
            }
            catch (Exception e)
            {
                // Failures are logged rather than propagated, because an exception escaping a
                // thread's entry method would end the process.
                Logger.Write(e);
            }
        }

        #region メンバ変数
        /// <summary>The localized name of port entry.</summary>
        private readonly string policyName_;

        /// <summary>If the service doesn't check scopes, then true.</summary>
        private readonly bool scopeFree_;

        /// <summary>Holds the thread to configure the firewall setting.</summary>
        private Thread thread_;
        #endregion

        #region クラス定義
        /// <summary>Represents informations of the opened port.</summary>
        private sealed class PortInformation
        {
            public PortInformation(string name, NET_FW_IP_PROTOCOL_ protocol, int port)
            {
                name_ = name;
                protocol_ = protocol;
                port_ = port;
            }

            /// <summary>Gets name of port.</summary>
            public string Name
            {
                get { return name_; }
            }

            /// <summary>Gets protocol of port.</summary>
            public NET_FW_IP_PROTOCOL_ Protocol
            {
                get { return protocol_; }
            }

            /// <summary>Gets number of port.</summary>
            public int Port
            {
                get { return port_; }
            }

            private readonly string name_;
            private readonly NET_FW_IP_PROTOCOL_ protocol_;
            private readonly int port_;
        }

        /// <summary>The HRESULT returned while the firewall service is not yet available.</summary>
        private const int EPT_S_NOT_REGISTERED = -2147023143;

        /// <summary>
        /// Both COM types are resolved once per process and are shared by all instances.
        /// </summary>
        private static readonly Type firewallManagerType_ = Type.GetTypeFromProgID("HNetCfg.FwMgr", false);
        private static readonly Type openPortType_ = Type.GetTypeFromProgID("HNetCfg.FWOpenPort", false);
        private readonly List<PortInformation> openPorts_ = new List<PortInformation>();
        #endregion
    }
}
