using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.ComponentModel;

namespace Bon
{
    /// <summary>
    /// Tunig space information.
    /// </summary>
    [Guid("C2BFBDB3-78DD-4099-BEF3-ADD05DCF030D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface ITuningSpaceInformation : ICloneable, IEnumerable
    {
        /// <summary>
        /// Tuning space name.
        /// </summary>
        string Name
        {
            // Returned as a BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Creates a new instance of the object.
        /// </summary>
        /// <returns>Bon.ITuningSpaceInformation</returns>
        new ITuningSpaceInformation Clone();

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns>System.Collections.IEnumerator</returns>
        new IEnumerator GetEnumerator();
    }
}
