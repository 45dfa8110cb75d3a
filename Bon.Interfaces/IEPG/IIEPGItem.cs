using System;
using System.Runtime.InteropServices;

namespace Bon.IEPG
{
    /// <summary>
    /// Broadcast type definition for IEPGF.
    /// </summary>
    [Guid("0C9AD999-39CA-4276-B2D9-AB32F5ED5EEB")]
    [ComVisible(true)]
    public enum BroadcastType : int
    {
        /// <summary>
        /// Unknown (or Error)
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// DFS.
        /// </summary>
        DFS = 1,

        /// <summary>
        /// BSDT.
        /// </summary>
        BSDT = 2,

        /// <summary>
        /// CSDT.
        /// </summary>
        CSDT = 3,
    }

    /// <summary>
    /// Represents an item in an IEPGF stream.
    /// </summary>
    [Guid("552398C2-03E8-4ad2-AE30-FFDBAFC8D4B2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IIEPGItem
    {
        /// <summary>
        /// Gets broadcast type.
        /// </summary>
        BroadcastType BroadcastType
        {
            // Returns Unknown (0) when the type could not be determined.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Gets service ID.
        /// </summary>
        int ServiceID
        {
            // Returned as an I4.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Gets transport stream name.
        /// </summary>
        string TransportStreamName
        {
            // Returned as a BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Gets event start time.
        /// </summary>
        DateTime StartTime
        {
            // Returned with UnmanagedType.Struct, in the same way as IEpgData.StartTime.
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }

        /// <summary>
        /// Gets event end time.
        /// </summary>
        DateTime EndTime
        {
            // Returned with UnmanagedType.Struct.
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }

        /// <summary>
        /// Gets event title.
        /// </summary>
        string Title
        {
            // Returned as a BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Gets event ID.
        /// </summary>
        int ProgramID
        {
            // Named ProgramID to match IEpgData, although it holds the event ID.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Gets event body.
        /// </summary>
        string Body
        {
            // Returned as a BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Gets a field value by its name.
        /// </summary>
        /// <param name="name">Field name.</param>
        string this[[In, MarshalAs(UnmanagedType.BStr)] string name]
        {
            // Looks up a raw field by its name in the IEPGF item. This gives access to fields that
            // have no typed property.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
}
