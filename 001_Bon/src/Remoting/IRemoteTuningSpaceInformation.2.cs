using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon.Remoting
{
    /// <summary>
    /// Tuning space informations.
    /// </summary>
    [Guid("1FF567D0-4136-4d0b-B7D7-F0854F61222D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface IRemoteTuningSpaceInformation
    {
        /// <summary>
        /// Tuning space name.
        /// </summary>
        [Category("Tuning Space")]
        string Name
        {
            // Returned as a BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Channel information.
        /// </summary>
        [Category("Channel")]
        IRemoteChannelInformation[] Channels
        {
            // Returned as a SAFEARRAY of VT_DISPATCH.
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)]
            get;
        }
    }
}
