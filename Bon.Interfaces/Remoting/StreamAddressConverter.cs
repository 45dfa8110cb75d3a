/*
 * Lets TypeDescriptor and designers turn a string into a StreamAddress and any IStreamAddress back
 * into its string, handing every other source or target type to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Bon.Remoting
{
	/// <summary>
	/// Converts an IStreamAddress to and from its string form.
	/// </summary>
	public sealed class StreamAddressConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string address)
				return new StreamAddress(address.Trim());
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// The string form is exactly ToString of the address, so a round trip through
			// ConvertFrom gives back an equal address unless the text had surrounding whitespace.
			if (destinationType == typeof(string) && value is IStreamAddress)
				return value.ToString();
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
