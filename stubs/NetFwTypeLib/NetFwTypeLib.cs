// Stand-in for the Windows Firewall COM type library (NetFwTypeLib): only the interfaces and enums
// that FirewallManager calls. The objects themselves come from COM (HNetCfg.FwMgr, HNetCfg.FWOpenPort),
// which Mono cannot activate.
using System.Collections;

namespace NetFwTypeLib
{
	public enum NET_FW_IP_PROTOCOL_
	{
		NET_FW_IP_PROTOCOL_TCP = 6,
		NET_FW_IP_PROTOCOL_UDP = 17,
	}

	public enum NET_FW_SCOPE_
	{
		NET_FW_SCOPE_ALL = 0,
		NET_FW_SCOPE_LOCAL_SUBNET = 1,
	}

	public interface INetFwMgr
	{
		INetFwPolicy LocalPolicy { get; }
	}

	public interface INetFwPolicy
	{
		INetFwProfile CurrentProfile { get; }
	}

	public interface INetFwProfile
	{
		INetFwOpenPorts GloballyOpenPorts { get; }
	}

	public interface INetFwOpenPorts : IEnumerable
	{
		void Add(INetFwOpenPort port);
		void Remove(int portNumber, NET_FW_IP_PROTOCOL_ ipProtocol);
	}

	public interface INetFwOpenPort
	{
		string Name { get; set; }
		NET_FW_IP_PROTOCOL_ Protocol { get; set; }
		int Port { get; set; }
		NET_FW_SCOPE_ Scope { get; set; }
		bool Enabled { get; set; }
	}
}
