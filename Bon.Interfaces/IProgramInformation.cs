using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon
{
    /// <summary>
    /// Program (service) information about tunnel.
    /// </summary>
    [Guid("C2B1511F-079E-499f-9F5F-122180844AD4")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface IProgramInformation
    {
        /// <summary>
        /// Service ID.
        /// Gets the unique identifier of the service.
        /// </summary>
        int ServiceID
        {
            // This ServiceID is the value that ITuner.SetChannel and CreateQueue take as
            // serviceID.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Program's video ID.
        /// </summary>
        int ProgramVideoID
        {
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Program's audio ID.
        /// </summary>
        int ProgramAudioID
        {
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Program's PCR ID.
        /// </summary>
        int ProgramPcrID
        {
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Program's service name.
        /// </summary>
        string ServiceName
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// EPG - Gets the epg data item from this program information.
        /// </summary>
        IEpgData EpgData
        {
            // Returned as an interface pointer. The EPG data is reached through this program
            // record rather than being copied into it.
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
