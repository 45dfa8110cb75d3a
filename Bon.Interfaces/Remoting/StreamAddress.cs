/*
 * Wraps a non-null address string and compares it with ordinal, case-insensitive rules, so textual
 * addresses that differ only in letter case, such as hex digits, are equal and hash alike.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Bon.Remoting
{
	/// <summary>
	/// Address of a stream client as the stream server reports it (X-IPAddress header).
	/// </summary>
	[Serializable]
	[Guid("910AFA7E-C039-41FC-A97C-EAEB759DA172")]
	[ComDefaultInterface(typeof(IStreamAddress))]
	[ComVisible(true)]
	[TypeConverter(typeof(StreamAddressConverter))]
	public sealed class StreamAddress : IStreamAddress
	{
		private readonly string address_;

		public StreamAddress(string address)
		{
			// A null address is rejected here, so ToString and GetHashCode never see null.
			if (address == null)
				throw new ArgumentNullException("address");
			address_ = address;
		}

		public IStreamAddress CreateFromString(string address)
		{
			return new StreamAddress(address);
		}

		public override bool Equals(object obj)
		{
			// Compares against the other object's ToString, so any IStreamAddress implementation
			// whose text matches ignoring case counts as equal; GetHashCode uses the same comparer
			// to keep equal addresses in one hash bucket.
			return obj is IStreamAddress && string.Equals(address_, obj.ToString(), StringComparison.OrdinalIgnoreCase);
		}

		public override int GetHashCode()
		{
			return StringComparer.OrdinalIgnoreCase.GetHashCode(address_);
		}

		public override string ToString()
		{
			return address_;
		}
	}
}
