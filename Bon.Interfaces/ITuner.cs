using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon
{
    /// <summary>
    /// Tuner interface.
    /// </summary>
    [Guid("428586CC-0B11-4828-BB59-988827953A7E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface ITuner : IDisposable
    {
        /// <summary>
        /// Tuner name. (Klass name)
        /// </summary>
        string TunerName
        {
            // Holds the tuner class name, not the device name.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Gets the tuner device name.
        /// </summary>
        string DeviceName
        {
            // Names the physical device. Two tuners of the same class differ here and in DeviceID.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Gets an array of supported tuning space objects.
        /// </summary>
        ITuningSpaceInformation[] TuningSpaces
        {
            // Returned as a SAFEARRAY of VT_DISPATCH, so every element must implement IDispatch.
            // The index in this array appears to be the tuning space number used by SetChannel.
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)]
            get;
        }

        /// <summary>
        /// Gets the identifier of the device.
        /// </summary>
        int DeviceID
        {
            // Returned as an I4.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Gets a value indicating whether this instance has tuner locked.
        /// </summary>
        bool IsLocked
        {
            // Becomes true once a client holds the lock obtained through SetChannelWithLock.
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        /// <summary>
        /// Unlocks from another client.
        /// </summary>
        void Unlock([In] Guid cookie);

        /// <summary>
        /// Gets a value indicating whether the device is run.
        /// </summary>
        bool IsRunning
        {
            // Returned as a VariantBool.
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        /// <summary>
        /// Gets CAS (conditional access system) card ID.
        /// </summary>
        byte[] CardID
        {
            // The ID is returned as raw bytes in a SAFEARRAY of VT_UI1.
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
            get;
        }

        /// <summary>
        /// EMM process for CAS (conditional access system) card.
        /// </summary>
        bool EnableEmmProcess
        {
            // Both the getter and the setter use VariantBool. They must match, or script clients
            // will see the values inverted.
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
            [param: MarshalAs(UnmanagedType.VariantBool)]
            set;
        }

        /// <summary>
        /// Gets or sets the power on a LNB(Low Noize Block downconverter).
        /// </summary>
        bool EnableLnbPower
        {
            // LNB power can be switched through this setter while the tuner is open.
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
            [param: MarshalAs(UnmanagedType.VariantBool)]
            set;
        }

        /// <summary>
        /// Gets the tuning space signal level.
        /// </summary>
        float SignalLevel
        {
            // Returned as a 4-byte float (R4).
            [return: MarshalAs(UnmanagedType.R4)]
            get;
        }

        /// <summary>
        /// Gets the current tuning space number.
        /// </summary>
        int TuningSpace
        {
            // This may differ from the value last requested if tuning failed.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Gets the current channel number.
        /// </summary>
        int Channel
        {
            // Returned as an I4.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Gets the current tuning space and channel numbers.
        /// </summary>
        /// <returns>Bon.ISelectedChannel</returns>
        [return: MarshalAs(UnmanagedType.Interface)]
        ISelectedChannel GetChannel();

        /// <summary>
        /// Tunes to the specific tuning space and channel.
        /// </summary>
        /// <param name="tuningSpace">Tuning space number</param>
        /// <param name="channel">Channel number</param>
        /// <param name="serviceID">Service ID</param>
        void SetChannel(
            [In, MarshalAs(UnmanagedType.I4)] int tuningSpace,
            [In, MarshalAs(UnmanagedType.I4)] int channel,
            [In, MarshalAs(UnmanagedType.I4)] int serviceID
            );

        /// <summary>
        /// Tunes to the specific tuning space and channel with client lock.
        /// </summary>
        /// <param name="tuningSpace">Tuning space number</param>
        /// <param name="channel">Channel number</param>
        /// <param name="serviceID">Service ID</param>
        /// <returns>Unique identifier that represents the lock.</returns>
        [return: MarshalAs(UnmanagedType.Struct)]
        Guid SetChannelWithLock(
            [In, MarshalAs(UnmanagedType.I4)] int tuningSpace,
            [In, MarshalAs(UnmanagedType.I4)] int channel,
            [In, MarshalAs(UnmanagedType.I4)] int serviceID
            );

        /// <summary>
        /// Gets the current tuning stream network identifier.
        /// </summary>
        int NetworkID
        {
            // Describes the stream that is currently tuned, so it changes after SetChannel.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Gets the current tuning stream network name.
        /// </summary>
        string NetworkName
        {
            // Returned as a BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Gets the current tuning stream transport stream identifier.
        /// </summary>
        int TransportStreamID
        {
            // Returned as an I4.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Gets the start time for current tuning stream; This is quoted by the tuner.
        /// </summary>
        DateTime StreamTime
        {
            // The time comes from the broadcast stream, not the local clock.
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }

        /// <summary>
        /// Gets programs (services) data on current tuning stream; If the time has elapsed since the tunes, this property will be updated automatically.
        /// </summary>
        IProgramInformation[] Programs
        {
            // Each call may return a different array, because the set of programs is refreshed as
            // the stream is received.
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)]
            get;
        }

        /// <summary>
        /// Descramling status for current service.
        /// </summary>
        DescramblingStates DescramblingStatus
        {
            // Returned as an I4 of DescramblingStates.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Creates a queue instance and start captures the RAW TS packets at same time. 
        /// </summary>
        /// <param name="serviceID">Service ID.</param>
        /// <param name="programID">Program ID.</param>
        /// <param name="maxSize">Maximum queue buffer size.</param>
        /// <param name="locked">Use locking. (not locks in the event)</param>
        /// <returns>Bon.IDataQueue</returns>
        [return: MarshalAs(UnmanagedType.Interface)]
        IDataQueue CreateQueue(
            [In, MarshalAs(UnmanagedType.I4)] int serviceID,
            [In, MarshalAs(UnmanagedType.I4)] int programID,
            [In, MarshalAs(UnmanagedType.I8)] long maxSize,
            [In, MarshalAs(UnmanagedType.VariantBool)] bool locked
            );

        /// <summary>
        /// Register an event on TS stream.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        void RegisterEvent(
            [In, MarshalAs(UnmanagedType.Interface)] IPacketSyncEvent packetSync
            );

        /// <summary>
        /// Register an event on TS stream.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        void RegisterEvent(
            [In, MarshalAs(UnmanagedType.Interface)] IDescrambleEvent descramble
            );

        /// <summary>
        /// Unregister an event on TS stream.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        void UnregisterEvent(
            [In, MarshalAs(UnmanagedType.Interface)] IPacketSyncEvent packetSync
            );

        /// <summary>
        /// Unregister an event on TS stream.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        void UnregisterEvent(
            [In, MarshalAs(UnmanagedType.Interface)] IDescrambleEvent descramble
            );
    }
}
