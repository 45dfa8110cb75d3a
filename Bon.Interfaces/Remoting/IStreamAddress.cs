using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon.Remoting
{
    /// <summary>
    /// Provides stream address.
    /// </summary>
    [Guid("1AFFDB7A-0242-41a0-9289-82199433D204")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [TypeConverter(typeof(StreamAddressConverter))]
    public interface IStreamAddress
    {
        /// <summary>
        /// Creates a stream address from specify string.
        /// </summary>
        /// <param name="address">Address string.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        IStreamAddress CreateFromString([In, MarshalAs(UnmanagedType.BStr)] string address);

        /// <summary>
        /// Gets this stream address string.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        string ToString();
    }
}
