using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;

namespace Bon.IEPG
{
    /// <summary>
    /// Provides interface to parse IEPGF stream.
    /// </summary>
    [Guid("3D752D7C-7080-486b-A59A-AF238CB4DB71")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IIEPGParser : IEnumerable
    {
        /// <summary>
        /// Gets or sets default encoding.
        /// </summary>
        Encoding DefaultEncoding
        {
            // The encoding object crosses COM as an interface pointer.
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
            // Set this before calling Parse so that it takes effect for that parse.
            [param: MarshalAs(UnmanagedType.Interface)]
            set;
        }

        /// <summary>
        /// Gets a value that indicates the number of parsed items.
        /// </summary>
        int Count
        {
            // Valid indexes for the indexer run from 0 to Count minus 1.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Gets parsed IEPGF item.
        /// </summary>
        /// <param name="index">Index of items.</param>
        IIEPGItem this[int index]
        {
            // Returned as an interface pointer.
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Adds a new station name.
        /// </summary>
        /// <param name="stationName">Station name.</param>
        /// <param name="stationV2Name">Second name for station name. You can specify null to omit this param.</param>
        void AddStation([In] string stationName, [In, Optional] string stationV2Name);

        /// <summary>
        /// Parses a IEPGF stream.
        /// Do NOT attempt, complex string conversion with System.Text.Encoding.
        /// In case that fails to convert string, specify empty encoder by System.Text.Encoding.BigEndianUnicode with RestrictBigEndian option. 
        /// </summary>
        /// <param name="stream">The COM object of stream to parse.</param>
        void Parse(
            [In, MarshalAs(UnmanagedType.Interface)] System.Runtime.InteropServices.ComTypes.IStream stream
            );

        /// <summary>
        /// Parses a IEPGF stream.
        /// Do NOT attempt, complex string conversion with System.Text.Encoding.
        /// In case that fails to convert string, specify empty encoder by System.Text.Encoding.BigEndianUnicode with RestrictBigEndian option. 
        /// </summary>
        /// <param name="stream">The stream to parse.</param>
        void Parse(
            [In, MarshalAs(UnmanagedType.Interface)] Stream stream
            );

        /// <summary>
        /// Parses a IEPGF from a TextReader.
        /// Do NOT attempt, complex string conversion with System.Text.Encoding.
        /// In case that fails to convert string, specify empty encoder by System.Text.Encoding.BigEndianUnicode with RestrictBigEndian option. 
        /// </summary>
        /// <param name="reader">The System.IO.TextReader to parse.</param>
        void Parse(
            [In, MarshalAs(UnmanagedType.Interface)] TextReader reader
            );
    }
}
