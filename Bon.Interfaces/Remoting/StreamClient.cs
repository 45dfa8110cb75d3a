/*
 * Client for a tuner stream over HTTP. Connect sends a GET, checks for status 200 and reads the
 * local endpoint from the X-IPAddress and X-Port headers. The response body is then exposed both
 * as a forward-only, read-only .NET Stream and as a minimal COM IStream. Connect must run before
 * Read, BeginRead or CopyTo; the response stream is opened lazily by the first read. Close aborts
 * the request and clears the shared request, response and stream fields, after which reads throw
 * again.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;

namespace Bon.Remoting
{
	[ComVisible(true)]
	[Guid("A45D0C23-F593-40a2-B76D-8F02AFA314B2")]
	[ComDefaultInterface(typeof(IStreamClient))]
	public sealed class StreamClient : System.IO.Stream, IStreamClient, System.Runtime.InteropServices.ComTypes.IStream
	{
		/// <summary>
		/// These four fields are shared by Connect, Close and the read paths.
		/// </summary>
		private HttpWebRequest webRequest_;
		private HttpWebResponse webResponse_;
		private IStreamEndPoint localEndPoint_;
		private System.IO.Stream stream_;

		public StreamClient()
		{
		}

		public void Connect(IUrl url, int tuningSpace, int channel, int serviceID, int programID, int connectTimeout, int streamTimeout, bool locked, string userAgent)
		{
			// リクエストします。

			string requestUri = null;
			// Physical addressing is used only when both tuningSpace and channel are non-negative.
			// For example, 0 and 13 with serviceID 1024, programID -1 and locked true give
			// "<url>?tuningSpace=0&channel=13&serviceID=1024&programID=-1&locked=True". A negative
			// channel gives "<url>?serviceID=1024&programID=-1&locked=True".
			if (tuningSpace >= 0 && channel >= 0) {
				// 物理チャンネル指定でのリクエスト

				requestUri = string.Format("{0}?tuningSpace={1}&channel={2}&serviceID={3}&programID={4}&locked={5}", 
					url, tuningSpace, channel, serviceID, programID, locked);
			}
			else {
				// 論理チャンネル指定でのリクエスト

				requestUri = string.Format("{0}?serviceID={1}&programID={2}&locked={3}", 
					url, serviceID, programID, locked);
			}

			webRequest_ = (HttpWebRequest) WebRequest.Create(requestUri);
			webRequest_.ProtocolVersion = HttpVersion.Version11;
			webRequest_.Method = "GET";
			webRequest_.Credentials = CredentialCache.DefaultNetworkCredentials;
			webRequest_.AllowAutoRedirect = true;
			// With keep-alive off, the connection is not reused after this response.
			webRequest_.KeepAlive = false;

			// 接続のタイムアウト
			webRequest_.Timeout = connectTimeout;
			// 受信のタイムアウト
			webRequest_.ReadWriteTimeout = streamTimeout;

			// UserAgentの変更を禁止はしませんが、推奨しません。
			webRequest_.UserAgent = userAgent;

			// 応答を取得します。
			webResponse_ = (HttpWebResponse) webRequest_.GetResponse();
			// Error statuses usually surface as a WebException from GetResponse; this check also
			// rejects other non-200 codes and leaves the object unconnected.
			if (webResponse_.StatusCode != HttpStatusCode.OK) {
				var statusCode = webResponse_.StatusCode;

				// リクエストを中断します。
				webRequest_.Abort();
				webRequest_ = null;
				webResponse_ = null;

				throw new System.IO.InvalidDataException("Http response status code is not OK: StatusCode=" + statusCode);
			}

			// ストリームの接続元を取得します。
			try {
				// A missing or non-numeric X-Port makes int.Parse throw. The catch closes the
				// request and rethrows, so the caller sees the original exception.
				var ipAddress = webResponse_.Headers["X-IPAddress"];
				var port = webResponse_.Headers["X-Port"];
				localEndPoint_ = new StreamEndPoint(new StreamAddress(ipAddress), int.Parse(port));
			}
			catch {
				this.Close();
				throw;
			}
		}

		/// <summary>
		/// ストリームを閉じます。また、リソースも解放します。
		/// </summary>
		public override void Close()
		{
			// The null check makes repeated calls harmless. localEndPoint_ is kept after closing.
			if (webRequest_ != null) {
				webRequest_.Abort();
				webRequest_ = null;
				webResponse_ = null;
				stream_ = null;
			}
		}

		public IStreamEndPoint LocalEndPoint
		{
			get { return localEndPoint_; }
		}

		public override bool CanRead
		{
			get { return true; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		public override bool CanTimeout
		{
			get { return true; }
		}

		public override void Flush()
		{
		}

		/// <summary>
		/// A live network stream has no known length or position, so these members cannot be used.
		/// </summary>
		public override long Length
		{
			get { throw new InvalidOperationException("The method or operation is not implemented."); }
		}

		public override long Position
		{
			get {
				throw new InvalidOperationException("The method or operation is not implemented.");
			}
			set {
				throw new InvalidOperationException("The method or operation is not implemented.");
			}
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (webResponse_ == null)
				throw new InvalidOperationException("Stream not opened.");
			// Shared with BeginRead. Whichever read comes first fetches the response stream, and
			// later reads reuse it; a return of 0 means the stream has ended.
			if (stream_ == null)
				stream_ = webResponse_.GetResponseStream();
			return stream_.Read(buffer, offset, count);
		}

		public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
		{
			if (webResponse_ == null)
				throw new InvalidOperationException("Stream not opened.");
			if (stream_ == null)
				stream_ = webResponse_.GetResponseStream();
			return stream_.BeginRead(buffer, offset, count, callback, state);
		}

		/// <summary>
		/// Depends on stream_, which the matching BeginRead has set.
		/// </summary>
		public override int EndRead(IAsyncResult asyncResult)
		{
			return stream_.EndRead(asyncResult);
		}

		public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
		{
			throw new InvalidOperationException("The method or operation is not implemented.");
		}

		public override void EndWrite(IAsyncResult asyncResult)
		{
			throw new InvalidOperationException("The method or operation is not implemented.");
		}

		public override long Seek(long offset, System.IO.SeekOrigin origin)
		{
			throw new InvalidOperationException("The method or operation is not implemented.");
		}

		public override void SetLength(long value)
		{
			throw new InvalidOperationException("The method or operation is not implemented.");
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new InvalidOperationException("The method or operation is not implemented.");
		}

		#region 簡易 IStream の実装

		// Webサーバーから受信するストリームを普通の IStream 化のために実装

		public void CopyTo(System.Runtime.InteropServices.ComTypes.IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
		{
			// Up to cb bytes are copied in 64 KB chunks, stopping early when the stream ends. For
			// cb = 150000 with full reads, the chunks are 65536, 65536 and 18928.
			long totalRead = 0;
			long totalWritten = 0;

			// cb バイトの size がほしいので普通に 4096 バイトずつ書いてたらサイズ合わない
			// ので独自にバッファを確保して読んで書く
			byte[] readBuf = new byte[64 * 1024];		// 64 KB

			// Four-byte unmanaged buffer that receives each target write count; the finally block
			// frees it.
			IntPtr pcbTargetWritten = Marshal.AllocHGlobal(4);
			try {
				while (totalRead < cb) {
					// The minimum never exceeds 65536, so the cast to int cannot overflow.
					int read = this.Read(readBuf, 0, (int)Math.Min(readBuf.Length, cb - totalRead));
					if (read == 0)
						break;
					totalRead += read;

					pstm.Write(readBuf, read, pcbTargetWritten);
					int written = Marshal.ReadInt32(pcbTargetWritten);
					// A short write from the target stops the copy; totals are reported only when
					// the loop finishes normally.
					if (written != read)
						throw new IOException("Copy failed.");
					totalWritten += written;
				}
			}
			finally {
				Marshal.FreeHGlobal(pcbTargetWritten);
			}

			Marshal.WriteInt64(pcbRead, totalRead);
			Marshal.WriteInt64(pcbWritten, totalWritten);
		}

		public void Read(byte[] pv, int cb, IntPtr pcbRead)
		{
			// cb バイトの size がほしいので普通の Stream.Read でやる

			int read = this.Read(pv, 0, cb);
			// The count may be below cb; 0 tells the COM caller the stream has ended.
			Marshal.WriteInt32(pcbRead, read);
		}

		void System.Runtime.InteropServices.ComTypes.IStream.Clone(out System.Runtime.InteropServices.ComTypes.IStream ppstm)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Commit, LockRegion and Revert do nothing, since there is no local state to commit or
		/// lock.
		/// </summary>
		void System.Runtime.InteropServices.ComTypes.IStream.Commit(int grfCommitFlags)
		{
		}

		void System.Runtime.InteropServices.ComTypes.IStream.LockRegion(long libOffset, long cb, int dwLockType)
		{
		}

		void System.Runtime.InteropServices.ComTypes.IStream.Revert()
		{
		}

		void System.Runtime.InteropServices.ComTypes.IStream.Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
		{
			throw new InvalidOperationException("The method or operation is not implemented.");
		}

		void System.Runtime.InteropServices.ComTypes.IStream.SetSize(long libNewSize)
		{
			throw new InvalidOperationException("The method or operation is not implemented.");
		}

		void System.Runtime.InteropServices.ComTypes.IStream.Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
		{
			throw new InvalidOperationException("The method or operation is not implemented.");
		}

		void System.Runtime.InteropServices.ComTypes.IStream.UnlockRegion(long libOffset, long cb, int dwLockType)
		{
			throw new InvalidOperationException("The method or operation is not implemented.");
		}

		void System.Runtime.InteropServices.ComTypes.IStream.Write(byte[] pv, int cb, IntPtr pcbWritten)
		{
			throw new InvalidOperationException("The method or operation is not implemented.");
		}

		#endregion
	}
}
