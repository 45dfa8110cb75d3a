using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.ComponentModel;

namespace Bon
{
    /// <summary>
    /// Class of Bon.Tuner definition collection.
    /// </summary>
    [Guid("85C5F3EB-CD88-448d-8BCE-5BEA8827EC10")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface ITunerFactory : IEnumerable
    {
        /// <summary>
        /// Updates the list of tuners.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        void Update();

        /// <summary>
        /// Tuners list count.
        /// </summary>
        int Count
        {
            // Valid indexes run from 0 to Count minus 1. Update can change Count.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Tuner definition object.
        /// </summary>
        /// <param name="index">Index number.</param>
        [return: MarshalAs(UnmanagedType.Interface)]
        ITunerDefinition this[int index]
        {
            // This indexer has no MarshalAs on the getter. The attribute on the indexer
            // declaration governs how the result is returned.
            get;
        }

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns>System.Collections.IEnumerator</returns>
        new IEnumerator GetEnumerator();
    }
}
