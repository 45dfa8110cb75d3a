using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon.Remoting
{
    /// <summary>
    /// Tuner collection.
    /// </summary>
    [Guid("A539D1E3-FB18-4387-AEF5-A906B1C0DCE2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface IRemoteTunerCollection : IEnumerable
    {
        /// <summary>
        /// Gets a value that indicates the number of tuners in the collection.
        /// </summary>
        int Count
        {
            // Valid indexes run from 0 to Count minus 1.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Gets a Bon.Remoting.IRemoteTuner object that represents the item at a specific position in the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the Bon.Remoting.IRemoteTuner to return.</param>
        [return: MarshalAs(UnmanagedType.Interface)]
        IRemoteTuner this[int index]
        {
            // No getter MarshalAs is given; the indexer attribute applies instead.
            get;
        }

        /// <summary>
        /// Gets an enumerator.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        new IEnumerator GetEnumerator();
    }
}
