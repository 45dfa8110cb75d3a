using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon
{
    /// <summary>
    /// Describes an URL.
    /// </summary>
	[Guid("E214D4D7-7A31-45fd-86C9-E7351B58A85E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [TypeConverter(typeof(UriTypeConverter))]
    public interface IUrl
    {
        /// <summary>
        /// Gets a System.String representation of System.Url's architectural path.
        /// </summary>
        string AbsolutePath
        {
            // Each member of IUrl returns one component of a System.Uri as a BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Gets a System.String representation of System.Url's complete architectural form.
        /// </summary>
        string AbsoluteUrl
        {
            // Holds the full form of the URL.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Gets a System.String representation of System.Url's authority component.
        /// </summary>
        string Authority
        {
            // Holds the host, plus the port when the port is not the default for the scheme.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Gets a System.String representation of System.Url's dns safe host component.
        /// </summary>
        string DnsSafeHost
        {
            // Returned as a BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Gets a System.String representation of System.Url's fragment component.
        /// </summary>
        string Fragment
        {
            // Includes the leading '#' when a fragment is present.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Gets a System.String representation of System.Url's host component.
        /// </summary>
        string Host
        {
            // Returned as a BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Gets a System.Boolean that indicates whether this URL represents an absolute URI.
        /// </summary>
        bool IsAbsoluteUrl
        {
            // Returned as a VariantBool.
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        /// <summary>
        /// Gets a System.Boolean that indicates whether System.Url's port value is the default for this scheme.
        /// </summary>
        bool IsDefaultPort
        {
            // Returned as a VariantBool.
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        /// <summary>
        /// Gets a System.Boolean that indicates whether scheme is equal to  "file".
        /// </summary>
        bool IsFile
        {
            // Returned as a VariantBool.
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        /// <summary>
        /// Gets a System.Boolean that indicates whether this instance contains either the "localhost" or a System.Net.IP.IPAddress.Loopback host name.
        /// </summary>
        bool IsLoopback
        {
            // Returned as a VariantBool.
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        /// <summary>
        /// Gets a System.Boolean that indicates whether System.Url represents a universal naming convention (UNC) path.
        /// </summary>
        bool IsUnc
        {
            // Returned as a VariantBool.
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        /// <summary>
        /// Gets a System.String representation of the local operating-system representation of a file name.
        /// </summary>
        string LocalPath
        {
            // Only meaningful when IsFile or IsUnc is true.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Gets a System.String representation of the original string data as passed to this instance.
        /// </summary>
        string OriginalString
        {
            // Returns the string exactly as it was given, without normalization.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Gets a System.String representation of System.Url's path and query components.
        /// </summary>
        string PathAndQuery
        {
            // Returned as a BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Gets a System.Int32 representation of the port number of this URL.
        /// </summary>
        int Port
        {
            // Returned as an I4.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Gets a System.String representation of System.Url's query component.
        /// </summary>
        string Query
        {
            // Includes the leading '?' when a query is present.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Gets a System.String representation of the scheme name for this URL (converted to lowercase).
        /// </summary>
        string Scheme
        {
            // The scheme is returned in lowercase.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Gets the array of System.String containing the System.Url's path segments.
        /// </summary>
        string[] Segments
        {
            // Returned as a SAFEARRAY of BSTR.
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
            get;
        }

        /// <summary>
        /// Gets a System.Boolean that indicates whether this URL was originally specified with an explicit port.
        /// </summary>
        bool UserEscaped
        {
            // Despite the name, the summary describes this flag as recording whether an explicit
            // port was given.
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        /// <summary>
        /// User name, password, or other user specific information associated with the specified URI.
        /// </summary>
        string UserInfo
        {
            // May contain a password. Treat the returned value with the same care.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Compares an instance of a URL to this instance for equality.
        /// </summary>
        /// <param name="url">The url object for comparison.</param>
        /// <returns>ture if it's equals, else false.</returns>
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool Equals([In] IUrl url);

        /// <summary>
        /// Gets a System.String representation of this System.Url instance.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        string ToString();
    }
}
