using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon
{
    /// <summary>
    /// Service information.
    /// </summary>
    [Guid("D9AB387C-930C-4abb-9FB5-4BCAD3822C78")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface IServiceInformation : ICloneable
    {
        /// <summary>
        /// The service name.
        /// </summary>
        string Name
        {
            // Returned as a BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Gets the unique identifier of the service.
        /// </summary>
        int ServiceID
        {
            // Uses the same service numbering as IProgramInformation.ServiceID.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Creates a new instance of the object.
        /// </summary>
        /// <returns>Bon.IServiceInformation</returns>
        new IServiceInformation Clone();
    }
}
