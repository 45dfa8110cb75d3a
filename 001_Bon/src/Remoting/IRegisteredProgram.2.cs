using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon.Remoting
{
    /// <summary>
    /// Restores the recording program information.
    /// </summary>
    [Guid("0FB5862D-D9D9-44a0-BC1A-28EE2821B43B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface IRegisteredProgram
    {
        /// <summary>
        /// Gets a registored ID.
        /// </summary>
        [Category("General")]
        Guid RegisteredID
        {
            // Identifies the task in every IRemoteRecorder call that takes registeredID.
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }

        /// <summary>
        /// Gets a registered time.
        /// </summary>
        [Category("General")]
        DateTime RegisteredTime
        {
            // Returned with UnmanagedType.Struct.
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }

        /// <summary>
        /// Gets a storage ID.
        /// </summary>
        [Category("General")]
        string StorageID
        {
            // Must be one of IRemoteRecorder.StorageIDs.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Gets a file name to save.
        /// </summary>
        [Category("General")]
        string FileName
        {
            // Returned as a BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Gets an aborted exception, if an error has occurred.
        /// </summary>
        [Category("General")]
        Exception AbortedException
        {
            // An Exception is returned as an interface pointer. It is only set after a failure;
            // check RecordingStates.RecordingAborted.
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Gets a URL for tuner stream service.
        /// </summary>
        [Category("Target Stream")]
        IUrl TunerStreamUrl
        {
            // Holds the stream URL the recorder connects to.
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Gets a tuning space number.
        /// </summary>
        [Category("Target Stream")]
        int TuningSpace
        {
            // Returned as an I4.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Gets a channel number.
        /// </summary>
        [Category("Target Stream")]
        int Channel
        {
            // Returned as an I4.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Gets a service ID.
        /// </summary>
        [Category("Target Stream")]
        int ServiceID
        {
            // Returned as an I4.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Gets a program ID.
        /// </summary>
        [Category("Target Stream")]
        int ProgramID
        {
            // Manual recordings are started without a programID argument.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Gets a start time.
        /// </summary>
        [Category("Recording Time")]
        DateTime StartTime
        {
            // Returned with UnmanagedType.Struct.
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }

        /// <summary>
        /// Gets an end time.
        /// </summary>
        [Category("Recording Time")]
        DateTime EndTime
        {
            // Can be changed with IRemoteRecorder.ResetTime.
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
    }
}
