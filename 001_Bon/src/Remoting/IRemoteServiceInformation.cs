using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon.Remoting
{
	/// <summary>
	/// リモート アプリケーション用のサービスの情報。
	/// </summary>
	[Guid("EE6B3934-F403-45d0-A513-FD20BF2CA7C6")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[ComVisible(true)]
	public interface IRemoteServiceInformation
	{
		/// <summary>
		/// サービス名を取得します。
		/// </summary>
		string Name {
			// Name of the service, copied once on the server side.
			get;
		}

		/// <summary>
		/// サービス ID を取得します。
		/// </summary>
		int ServiceID {
			// Use this ID, not Name, to match a service against ServiceID elsewhere.
			get;
		}
	}
}
