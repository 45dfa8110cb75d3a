using System;
using System.Net;
using System.Runtime.InteropServices;

namespace Bon.Remoting
{
	/// <summary>
	/// Address and port of a stream client. Equal address and port give equal endpoints, so an
	/// endpoint that comes back from a remote client finds its entry in a dictionary.
	/// </summary>
	[Serializable]
	[Guid("6E48B748-DE3E-4293-9F57-08F054C20D89")]
	[ComDefaultInterface(typeof(IStreamEndPoint))]
	[ComVisible(true)]
	public sealed class StreamEndPoint : IStreamEndPoint
	{
		private IStreamAddress address_;
		private int port_;

		public StreamEndPoint(IStreamAddress address, int port)
		{
			address_ = address;
			port_ = port;
		}

		public StreamEndPoint(IPEndPoint endPoint)
			: this(new StreamAddress(endPoint.Address.ToString()), endPoint.Port)
		{
		}

		#region IStreamEndPoint メンバ

		public IStreamAddress Address {
			get { return address_; }
			set { address_ = value; }
		}

		public int Port {
			get { return port_; }
			set { port_ = value; }
		}

		public bool Equals(IStreamEndPoint endPoint)
		{
			return endPoint != null && port_ == endPoint.Port && object.Equals(address_, endPoint.Address);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as IStreamEndPoint);
		}

		public override int GetHashCode()
		{
			return (address_ == null ? 0 : address_.GetHashCode()) ^ port_;
		}

		public override string ToString()
		{
			return string.Format("{0}:{1}", address_, port_);
		}

		#endregion
	}
}
