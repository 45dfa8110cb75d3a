using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon
{
    /// <summary>
    /// Currently selected tuning space and channel;
    /// </summary>
    [Guid("B0AC24BA-F48B-4cd2-B9BD-764241EE4DBF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface ISelectedChannel
    {
        /// <summary>
        /// Gets the currently selected tuning space number.
        /// </summary>
        int TuningSpace
        {
            // Uses the same numbering as ITuner.TuningSpace and the tuningSpace argument of
            // SetChannel.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Gets the currently selected channel number.
        /// </summary>
        int Channel
        {
            // Interpreted within TuningSpace; a channel number alone does not identify a channel.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }
    }
}
