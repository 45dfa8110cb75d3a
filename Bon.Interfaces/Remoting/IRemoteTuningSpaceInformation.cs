using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon.Remoting
{
	/// <summary>
	/// リモート アプリケーション用にシリアライズされたチューニング空間の情報。
	/// Tuning space informations.
	/// </summary>
	[Guid("6B16F50A-3758-40a2-910D-A6DAF8FFFE08")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[ComVisible(true)]
	public interface IRemoteTuningSpaceInformation
	{
		/// <summary>
		/// チューニング空間の名前を取得します。
		/// Tuning space name.
		/// </summary>
		[Category("Tuning Space")]
		string Name {
			// Name of the tuning space; Channels keeps the source's order.
			// Returned as a BSTR.
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// 受信できるチャンネルの情報の配列を取得します。
		/// Channel information.
		/// </summary>
		[Category("Channel")]
		IRemoteChannelInformation[] Channels {
			// The array itself is returned, not a copy.
			// Returned as a SAFEARRAY of VT_DISPATCH.
			[return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)]
			get;
		}
	}
}
