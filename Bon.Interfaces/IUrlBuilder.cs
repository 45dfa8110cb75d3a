using System;
using System.Runtime.InteropServices;

namespace Bon
{
    /// <summary>
    /// Class of url builder.
    /// </summary>
    [Guid("0226941C-6E47-498c-A24F-82D61518A92A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IUrlBuilder
    {
        /// <summary>
        /// Gets or sets part of URL.
        /// </summary>
        string Fragment
        {
            // Setting a member changes the result of Url, but not URLs obtained earlier.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Gets or sets host name.
        /// </summary>
        string Host
        {
            // Both accessors use BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Gets or sets password.
        /// </summary>
        string Password
        {
            // The password is stored as plain text and appears in UserInfo of the built Url.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Gets or sets path.
        /// </summary>
        string Path
        {
            // Both accessors use BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Gets or sets port number.
        /// </summary>
        int Port
        {
            // Both accessors use I4.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
            [param: MarshalAs(UnmanagedType.I4)]
            set;
        }

        /// <summary>
        /// Gets or sets part of URL.
        /// </summary>
        string Query
        {
            // Both accessors use BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Gets or sets scheme.
        /// </summary>
        string Scheme
        {
            // Both accessors use BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Gets a Bon.IUrl instance that is based from the contents of the Bon.IUrlBuilder object.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        IUrl Url
        {
            // No getter MarshalAs is given; the attribute on the property declaration applies
            // instead.
            get;
        }

        /// <summary>
        /// Gets or sets user name.
        /// </summary>
        string UserName
        {
            // Both accessors use BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }
}
