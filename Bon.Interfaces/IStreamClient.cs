/*
 * Dual COM contract for a stream client's local endpoint; StreamClient implements it and makes it
 * its default COM interface.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Bon.Remoting;

namespace Bon
{
	/// <summary>
	/// 指定したチューナーからのストリームを受信するクライアント。
	/// </summary>
	[Guid("7044967B-2F40-4fbd-B3A3-F3E9EE6CD7DB")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[ComVisible(true)]
	public interface IStreamClient
	{
		[Browsable(false)]
		IStreamEndPoint LocalEndPoint {
			get;
		}
	}
}
