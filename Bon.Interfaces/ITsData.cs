using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon
{
    /// <summary>
    /// TS packet data.
    /// </summary>
    [Guid("73E3DEE4-3F59-4216-A992-ABB5F16D7C8D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface ITsData : IDisposable
    {
        /// <summary>
        /// Releases the TS data.
        /// </summary>
        new void Dispose();

        /// <summary>
        /// TS data size.
        /// </summary>
        int Size
        {
            // Gives the number of valid bytes in Data.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Byte type TS packets data.
        /// </summary>
        byte[] Data
        {
            // Returned as a SAFEARRAY of VT_UI1, so every read copies the packets across the
            // interop boundary. Use IRawTsData.RawData to avoid that copy.
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
            get;
        }
    }
}
