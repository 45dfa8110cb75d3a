using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon.Remoting
{
    /// <summary>
    /// Managed the tuner.
    /// </summary>
    [Guid("F7A12C71-032C-4188-B118-5925F618097F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface IRemoteTuner
    {
        /// <summary>
        /// Gets tuning space information.
        /// </summary>
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)]
        IRemoteTuningSpaceInformation[] GetTuningSpaces();

        /// <summary>
        /// Gets default player path, It isn't system default player.
        /// </summary>
        /// <param name="architectureName">String from System.Reflection.ProcessorArchitecture.ToString().</param>
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDefaultPlayerPath([MarshalAs(UnmanagedType.BStr)] string architectureName);

        /// <summary>
        /// Gets remote object of Bon.Tuner status.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        IRemoteTunerStatus GetTunerStatus();

        /// <summary>
        /// Gets remote object of current tuning stream program information.
        /// </summary>
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)]
        IRemoteProgramInformation[] GetPrograms();

        /// <summary>
        /// Enables EMM process for conditional access system (CAS) card.
        /// </summary>
        void SetEmmProcess([In, MarshalAs(UnmanagedType.VariantBool)] bool enable);

        /// <summary>
        /// Enables the power on a LNB(Low Noize Block downconverter).
        /// </summary>
        void SetLnbPower([In, MarshalAs(UnmanagedType.VariantBool)] bool enable);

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
        /// Gets the programs ID for a specific remote stream client.
        /// </summary>
        /// <param name="endPoint">The remote stream endpoint object.</param>
        [return: MarshalAs(UnmanagedType.I4)]
        int GetServiceID([In, MarshalAs(UnmanagedType.Interface)] IStreamEndPoint endPoint);

        /// <summary>
        /// Specifies programs (service) on current tuning stream.
        /// </summary>
        /// <param name="endPoint">The remote stream endpoint object.</param>
        /// <param name="serviceID">Specific service ID.</param>
        void SetServiceID(
            [In, MarshalAs(UnmanagedType.Interface)] IStreamEndPoint endPoint,
            [In, MarshalAs(UnmanagedType.I4)] int serviceID
            );

        /// <summary>
        /// Purges and clears the stream of the specific remote end-point on the tuner service.
        /// </summary>
        /// <param name="endPoint">The remote stream endpoint object.</param>
        void PurgeStream([In, MarshalAs(UnmanagedType.Interface)] IStreamEndPoint endPoint);

        /// <summary>
        /// Disconnects from a remote stream host.
        /// </summary>
        /// <param name="endPoint">The remote stream endpoint object.</param>
        void DisconnectStream([In, MarshalAs(UnmanagedType.Interface)] IStreamEndPoint endPoint);
    }
}
