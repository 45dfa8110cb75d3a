using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon
{
    /// <summary>
    /// Raw TS packet data.
    /// </summary>
    [Guid("8A41E3BE-6D16-42d9-A479-6128E52D338D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface IRawTsData : ITsData, IDisposable
    {
        /// <summary>
        /// Releases the TS data.
        /// </summary>
        new void Dispose();

        /// <summary>
        /// TS data size.
        /// </summary>
        new int Size
        {
            // The new keyword hides ITsData.Size, so COM sees a separate vtable slot for it here.
            // Implementations should return the same value for both.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// RAW TS packet data.
        /// </summary>
        IntPtr RawData
        {
            // Returned as a pointer-sized integer (SysInt), so its width follows the process
            // bitness. It points at memory the object still owns, so the pointer should not be
            // used after Dispose.
            [return: MarshalAs(UnmanagedType.SysInt)]
            get;
        }
    }
}
