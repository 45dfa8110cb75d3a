using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon.Remoting
{
	/// <summary>
	/// リモート アプリケーション用のサービスの情報。
	/// Service information.
	/// </summary>
	[Guid("EE6B3934-F403-45d0-A513-FD20BF2CA7C6")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[ComVisible(true)]
	public interface IRemoteServiceInformation
	{
		/// <summary>
		/// サービス名を取得します。
		/// The service name.
		/// </summary>
		[Category("Service")]
		string Name {
			// Name of the service, copied once on the server side.
			// Returned as a BSTR.
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// サービス ID を取得します。
		/// Gets the unique identifier of the service.
		/// </summary>
		[Category("Service")]
		int ServiceID {
			// Use this ID, not Name, to match a service against ServiceID elsewhere.
			// Returned as an I4.
			[return: MarshalAs(UnmanagedType.I4)]
			get;
		}
	}
}
