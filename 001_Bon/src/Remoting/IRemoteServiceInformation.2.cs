using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon.Remoting
{
    /// <summary>
    /// Service information.
    /// </summary>
    [Guid("DFDAA859-5313-4403-A7F8-1073D2F64F7F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface IRemoteServiceInformation
    {
        /// <summary>
        /// The service name.
        /// </summary>
        [Category("Service")]
        string Name
        {
            // Returned as a BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Gets the unique identifier of the service.
        /// </summary>
        [Category("Service")]
        int ServiceID
        {
            // Returned as an I4.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }
    }
}
