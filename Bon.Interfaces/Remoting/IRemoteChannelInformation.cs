using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon.Remoting
{
    /// <summary>
    /// Channel definition informations.
    /// </summary>
    [Guid("FF64007F-3343-4859-84D6-AC2A6A92797F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface IRemoteChannelInformation
    {
        /// <summary>
        /// Gets a channel name.
        /// </summary>
        [Category("Channel")]
        string Name
        {
            // Returned as a BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Gets a services available in the context of the channel.
        /// </summary>
        [Category("Service")]
        IRemoteServiceInformation[] Services
        {
            // Returned as a SAFEARRAY of VT_DISPATCH.
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)]
            get;
        }
    }
}
