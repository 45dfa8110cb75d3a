/*
 * A named channel that can be cloned and enumerated; Clone and GetEnumerator are redeclared with
 * new so Clone returns IChannelInformation instead of object.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Bon
{
	/// <summary>
	/// チャンネルの情報を保持するインターフェースです。
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[Guid("B72BEFF7-49F5-46ab-AE94-37E3B77DC523")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IChannelInformation : ICloneable, IEnumerable
	{
		string Name {
			get;
		}

		new IChannelInformation Clone();
		new IEnumerator GetEnumerator();
	}
}
