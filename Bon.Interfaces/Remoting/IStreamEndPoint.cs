using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon.Remoting
{
    /// <summary>
    /// Provides endpoint object.
    /// </summary>
    [Guid("D0F249F7-814B-4e21-B162-913F77EA96A5")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface IStreamEndPoint
    {
        /// <summary>
        /// Gets or sets the IStreamAddress of endpoint.
        /// </summary>
        IStreamAddress Address
        {
            // Both accessors pass an interface pointer.
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
            // Assigning a different address changes what Equals compares.
            [param: MarshalAs(UnmanagedType.Interface)]
            set;
        }

        /// <summary>
        /// Gets or sets the port number associated with endpoint.
        /// </summary>
        int Port
        {
            // Returned as an I4.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
            // Both accessors use I4.
            [param: MarshalAs(UnmanagedType.I4)]
            set;
        }

        /// <summary>
        /// Compares endpoint to a specific endpoint.
        /// </summary>
        /// <param name="endPoint">Endpoint object for comparing.</param>
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool Equals([In, MarshalAs(UnmanagedType.Interface)] IStreamEndPoint endPoint);

        /// <summary>
        /// Get the string representation of the specified stream endpoint.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        string ToString();
    }
}
