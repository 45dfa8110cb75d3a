using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon
{
    /// <summary>
    /// Class of Bon.Tuner definition.
    /// </summary>
    [Guid("A9B972F2-4A0E-4e24-96D9-CFBEA2DED5C9")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface ITunerDefinition
    {
        /// <summary>
        /// Tuner name. (Klass name)
        /// </summary>
        string TunerName
        {
            // Should match ITuner.TunerName for tuners created from this definition.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Tuner device name.
        /// </summary>
        string DeviceName
        {
            // Returned as a BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Gets tuning space information for supported by this tuner device definition.
        /// </summary>
        ITuningSpaceInformation[] TuningSpaces
        {
            // Returned as a SAFEARRAY of VT_DISPATCH.
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)]
            get;
        }

        /// <summary>
        /// Defalult SmartCardReader name for using CasProcess.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        string DefaultCasCardReader
        {
            // CreateTuner is given this reader name when the caller has no other reader to pass.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Creates a Tuner object.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        ITuner CreateTuner([In, MarshalAs(UnmanagedType.BStr)] string casCardReader);
    }
}
