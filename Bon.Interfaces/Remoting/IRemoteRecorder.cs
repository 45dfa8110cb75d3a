using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon.Remoting
{
    /// <summary>
    /// Manages to make recordings.
    /// </summary>
    [Guid("52CE9B15-15AF-4670-82A7-AA47D0C324B2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface IRemoteRecorder : IEnumerable
    {
        /// <summary>
        /// Gets a value indicating whether this BonSDK.Recorder.Recorder enables.
        /// </summary>
        bool Enabled
        {
            // Returned as a VariantBool.
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        /// <summary>
        /// Gets the number of registered programs.
        /// </summary>
        int Count
        {
            // Counts both registered programs and manual recording tasks.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Gets a RegisteredProgram object for comparing.
        /// </summary>
        /// <param name="registeredID">Unique identifier for registered program or manual recording task.</param>
        [return: MarshalAs(UnmanagedType.Interface)]
        IRegisteredProgram this[Guid registeredID]
        {
            // The key is the Guid returned by RegisterProgram or StartRecord.
            get;
        }

        /// <summary>
        /// Gets a minimum space requirements.
        /// </summary>
        long MinimumSpaceRequirements
        {
            // Returned as an I8, so the value is 64-bit to allow sizes beyond 2 GB.
            [return: MarshalAs(UnmanagedType.I8)]
            get;
        }

        /// <summary>
        /// Gets areas list for recording.
        /// </summary>
        string[] StorageIDs
        {
            // Each ID here is a valid storageID for the methods below.
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
            get;
        }

        /// <summary>
        /// Gets number of free disk space for recording.
        /// </summary>
        /// <param name="storageID">StorageID</param>
        [return: MarshalAs(UnmanagedType.I8)]
        long GetCurrentSpaces([In, MarshalAs(UnmanagedType.BStr)] string storageID);

        /// <summary>
        /// Registers the program for recording when specified time arrives.
        /// </summary>
        /// <param name="tunerStreamUrl">TS stream serving URL for target tuner.</param>
        /// <param name="tuningSpace">Tuning space number.</param>
        /// <param name="channel">Channel number.</param>
        /// <param name="serviceID">Service ID.</param>
        /// <param name="programID">Program ID.</param>
        /// <param name="startTime">Recording start time.</param>
        /// <param name="endTime">Recording end time.</param>
        /// <param name="storageID">Storage ID for saving recorded stream.</param>
        /// <param name="fileName">File name for recorded stream.</param>
        [return: MarshalAs(UnmanagedType.Struct)]
        Guid RegisterProgram(
            [In, MarshalAs(UnmanagedType.Interface)] IUrl tunerStreamUrl,
            [In, MarshalAs(UnmanagedType.I4)] int tuningSpace,
            [In, MarshalAs(UnmanagedType.I4)] int channel,
            [In, MarshalAs(UnmanagedType.I4)] int serviceID,
            [In, MarshalAs(UnmanagedType.I4)] int programID,
            [In, MarshalAs(UnmanagedType.Struct)] DateTime startTime,
            [In, MarshalAs(UnmanagedType.Struct)] DateTime endTime,
            [In, MarshalAs(UnmanagedType.BStr)] string storageID,
            [In, MarshalAs(UnmanagedType.BStr)] string fileName
            );

        /// <summary>
        /// Starts the recording manually.
        /// </summary>
        /// <param name="tunerStreamUrl">TS stream serving URL for target tuner.</param>
        /// <param name="tuningSpace">Tuning space number.</param>
        /// <param name="channel">Channel number.</param>
        /// <param name="serviceID">Service ID.</param>
        /// <param name="storageID">Storage ID for saving recorded stream.</param>
        /// <param name="fileName">File name for recorded stream.</param>
        [return: MarshalAs(UnmanagedType.Struct)]
        Guid StartRecord(
            [In, MarshalAs(UnmanagedType.Interface)] IUrl tunerStreamUrl,
            [In, MarshalAs(UnmanagedType.I4)] int tuningSpace,
            [In, MarshalAs(UnmanagedType.I4)] int channel,
            [In, MarshalAs(UnmanagedType.I4)] int serviceID,
            [In, MarshalAs(UnmanagedType.BStr)] string storageID,
            [In, MarshalAs(UnmanagedType.BStr)] string fileName
            );

        /// <summary>
        /// Gets stream recording status.
        /// </summary>
        /// <param name="registeredID">Unique identifier for registered program or manual recording task.</param>
        /// <returns>Stream recording status.</returns>
        RecordingStates GetRecordingStatus([In, MarshalAs(UnmanagedType.Struct)] Guid registeredID);

        /// <summary>
        /// Starts the stoped task manually.
        /// </summary>
        /// <param name="registeredID">Unique identifier for registered program or manual recording task.</param>
        void StartRecord([In, MarshalAs(UnmanagedType.Struct)] Guid registeredID);

        /// <summary>
        /// Adjusts record task start & stop time.
        /// </summary>
        /// <param name="registeredID">Unique identifier for registered program or manual recording task.</param>
        /// <param name="startTime">Recording start time.</param>
        /// <param name="endTime">Recording end time.</param>
        void ResetTime(
            [In, MarshalAs(UnmanagedType.Struct)] Guid registeredID,
            [In, MarshalAs(UnmanagedType.Struct)] DateTime startTime,
            [In, MarshalAs(UnmanagedType.Struct)] DateTime endTime
            );

        /// <summary>
        /// Stops the recording manually.
        /// </summary>
        /// <param name="registeredID">Unique identifier for registered program or manual recording task.</param>
        void StopRecord([In, MarshalAs(UnmanagedType.Struct)] Guid registeredID);

        /// <summary>
        /// Unregisters the task and remove from the scheduled.
        /// </summary>
        /// <param name="registeredID">Unique identifier for registered program or manual recording task.</param>
        void Remove([In, MarshalAs(UnmanagedType.Struct)] Guid registeredID);

        /// <summary>
        /// Gets an enumerator.
        /// </summary>
        new System.Collections.IEnumerator GetEnumerator();
    }
}
