using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon.Remoting
{
    /// <summary>
    /// Remote stream client.
    /// </summary>
    [Guid("8A0670BB-7E93-4eaf-A724-FAE484F7C103")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IStreamClient : System.Runtime.InteropServices.ComTypes.IStream
    {
        /// <summary>
        /// Connects remote stream host.
        /// </summary>
        /// <param name="url">Remote service URL.</param>
        /// <param name="tuningSpace">Tuning space number.</param>
        /// <param name="channel">Channel number.</param>
        /// <param name="serviceID">Service ID.</param>
        /// <param name="programID">Program ID.</param>
        /// <param name="connectTimeout">A value in milliseconds.</param>
        /// <param name="streamTimeout">A value in milliseconds.</param>
        /// <param name="locked">Tries to lock the tuner, otherwise share the tuner to multiple clients.</param>
        /// <param name="userAgent">CAS (conditional access system) process program, leave empty where possible.</param>
        void Connect(
            [In, MarshalAs(UnmanagedType.Interface)] IUrl url,
            [In, MarshalAs(UnmanagedType.I4)] int tuningSpace,
            [In, MarshalAs(UnmanagedType.I4)] int channel,
            [In, MarshalAs(UnmanagedType.I4)] int serviceID,
            [In, MarshalAs(UnmanagedType.I4)] int programID,
            [In, MarshalAs(UnmanagedType.I4)] int connectTimeout,
            [In, MarshalAs(UnmanagedType.I4)] int streamTimeout,
            [In, MarshalAs(UnmanagedType.VariantBool)] bool locked,
            [In, MarshalAs(UnmanagedType.BStr)] string userAgent
            );

        /// <summary>
        /// Disconnects from stream host.
        /// </summary>
        void Close();

        /// <summary>
        /// Gets a client's end-point of a socket.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        IStreamEndPoint LocalEndPoint
        {
            // Pass this endpoint to IRemoteTuner methods to act on this client's stream.
            get;
        }

        /// <summary>
        /// Reads some TS packet data.
        /// </summary>
        /// <param name="buffer">An array of type System.Byte that is the location in memory to store data read from the data stream.</param>
        /// <param name="offset">The location in buffer to begin storing the data to.</param>
        /// <param name="count">The number of bytes to read into buffer.</param>
        /// <returns>The number of bytes read into buffer.</returns>
        [return: MarshalAs(UnmanagedType.I4)]
        int Read([In, Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1), ComAliasName("System.Byte[]")] byte[] buffer, [In, MarshalAs(UnmanagedType.I4)] int offset, [In, MarshalAs(UnmanagedType.I4)] int count);

        /// <summary>
        /// This method is not functional.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [return: MarshalAs(UnmanagedType.Interface)]
        System.IAsyncResult BeginRead(
            [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1), ComAliasName("System.Byte[]")] byte[] buffer,
            [In, MarshalAs(UnmanagedType.I4)] int offset,
            [In, MarshalAs(UnmanagedType.I4)] int count,
            [MarshalAs(UnmanagedType.Interface)] System.AsyncCallback callback,
            [MarshalAs(UnmanagedType.Interface)] object state
            );

        /// <summary>
        /// This method is not functional.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [return: MarshalAs(UnmanagedType.I4)]
        int EndRead([In, MarshalAs(UnmanagedType.Interface)] System.IAsyncResult asyncResult);

        /// <summary>
        /// Copies a specified number of bytes from the current seek pointer in the stream to the current seek pointer in another stream.
        /// </summary>
        /// <param name="pstm">The destination stream.</param>
        /// <param name="cb">The number of bytes to copy.</param>
        /// <param name="pcbRead">Receives the number of bytes read.</param>
        /// <param name="pcbWritten">Receives the number of bytes written.</param>
        new void CopyTo(
            [In, MarshalAs(UnmanagedType.Interface)] System.Runtime.InteropServices.ComTypes.IStream pstm,
            [In, MarshalAs(UnmanagedType.I8)] long cb,
            [In] IntPtr pcbRead,
            [In] IntPtr pcbWritten
            );

        /// <summary>
        /// Reads a specified number of bytes from the stream into memory.
        /// </summary>
        /// <param name="pv">The buffer to read the stream data into.</param>
        /// <param name="cb">The number of bytes to read.</param>
        /// <param name="pcbRead">Receives the number of bytes read.</param>
        new void Read(
            [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pv,
            [In, MarshalAs(UnmanagedType.I4)] int cb,
            [In] IntPtr pcbRead
            );
    }
}
