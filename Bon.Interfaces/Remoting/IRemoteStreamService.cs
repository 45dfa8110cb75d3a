using System;
using System.Runtime.InteropServices;

namespace Bon.Remoting
{
    /// <summary>
    /// Stream service manager interface.
    /// </summary>
    [Guid("EBA0043D-EADC-4820-9020-CDACD821DF68")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IRemoteStreamService : IDisposable
    {
        /// <summary>
        /// Releases the stream service manager.
        /// </summary>
        new void Dispose();

        /// <summary>
        /// Gets a IRemoteTunerCollection remote object.
        /// </summary>
        /// <param name="streamServiceBaseUrl">URL for TcpBonService host.</param>
        [return: MarshalAs(UnmanagedType.Interface)]
        IRemoteTunerCollection GetTunerCollection([In, MarshalAs(UnmanagedType.Interface)] IUrl streamServiceBaseUrl);

        /// <summary>
        /// Gets a IRemoteRecorder remote object.
        /// </summary>
        /// <param name="streamServiceBaseUrl">URL for TcpBonService host.</param>
        [return: MarshalAs(UnmanagedType.Interface)]
        IRemoteRecorder GetRecorder([In, MarshalAs(UnmanagedType.Interface)] IUrl streamServiceBaseUrl);
    }
}
