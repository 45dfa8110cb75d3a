using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon.Remoting
{
    /// <summary>
    /// Tuner status.
    /// </summary>
    [Guid("8901547A-020A-41c2-961F-6BD20EDE329A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface IRemoteTunerStatus
    {
        /// <summary>
        /// Tuner name. (BonSDK tuner class name)
        /// </summary>
        [Category("General")]
        [Description("Tuner name. (BonSDK tuner class name)")]
        string TunerName
        {
            // Holds a snapshot of the tuner status.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Tuner device name.
        /// </summary>
        [Category("General")]
        [Description("Tuner device name.")]
        string DeviceName
        {
            // Returned as a BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Tuner device ID.
        /// </summary>
        [Category("General")]
        [Description("Tuner device ID.")]
        int DeviceID
        {
            // Returned as an I4.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Is tuner locked?
        /// </summary>
        [Category("General")]
        [Description("Is tuner locked?")]
        bool IsLocked
        {
            // Returned as a VariantBool.
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        /// <summary>
        /// Current tuning space number.
        /// </summary>
        [Category("Tuning Space")]
        [Description("Current tuning space number.")]
        int TuningSpace
        {
            // Returned as an I4.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Current channel number.
        /// </summary>
        [Category("Tuning Space")]
        [Description("Current channel number.")]
        int Channel
        {
            // Returned as an I4.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// CAS card ID.
        /// </summary>
        [Category("General")]
        [Description("CAS card ID.")]
        byte[] CardID
        {
            // Returned as a SAFEARRAY of VT_UI1.
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
            get;
        }

        /// <summary>
        /// Enable CAS card EMM process.
        /// </summary>
        [Category("Tuner Feature")]
        [Description("Enable CAS card EMM process.")]
        bool EnableEmmProcess
        {
            // Read-only here. Use IRemoteTuner.SetEmmProcess to change it.
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        /// <summary>
        /// Enable tuner LNB power.
        /// </summary>
        [Category("Tuner Feature")]
        [Description("Enable tuner LNB power.")]
        bool EnableLnbPower
        {
            // Read-only here. Use IRemoteTuner.SetLnbPower to change it.
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        /// <summary>
        /// Current tuning signal level.
        /// </summary>
        [Category("Current Status")]
        [Description("Current tuning signal level.")]
        float SignalLevel
        {
            // Returned as an R4.
            [return: MarshalAs(UnmanagedType.R4)]
            get;
        }

        /// <summary>
        /// Current tuning network ID.
        /// </summary>
        [Category("Current Status")]
        [Description("Current tuning network ID.")]
        int NetworkID
        {
            // Returned as an I4.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Current tuning network name.
        /// </summary>
        [Category("Current Status")]
        [Description("Current tuning network name.")]
        string NetworkName
        {
            // Returned as a BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Current tuning transport stream ID.
        /// </summary>
        [Category("Current Status")]
        [Description("Current tuning transport stream ID.")]
        int TransportStreamID
        {
            // Returned as an I4.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Current tuning stream start time.
        /// </summary>
        [Category("Current Status")]
        [Description("Current tuning stream start time.")]
        DateTime StreamTime
        {
            // Returned with UnmanagedType.Struct.
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }

        /// <summary>
        /// Current CAS descrambling status.
        /// </summary>
        [Category("Current Status")]
        [Description("Current CAS descrambling status.")]
        DescramblingStates DescramblingStatus
        {
            // Returned as an I4.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Stream service acceptable URLs.
        /// </summary>
        [Category("Stream Service")]
        [Description("Stream service acceptable URLs.")]
        IUrl[] StreamUrls
        {
            // Each element must implement IDispatch, because it is returned as VT_DISPATCH.
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)]
            get;
        }

        /// <summary>
        /// Current stream clients.
        /// </summary>
        [Category("Stream Service")]
        [Description("Current stream clients.")]
        IStreamEndPoint[] ClientEndPoints
        {
            // The endpoints listed here are the ones IRemoteTuner.SetServiceID, PurgeStream and
            // DisconnectStream accept.
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)]
            get;
        }
    }
}
