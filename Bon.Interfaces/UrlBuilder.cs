/*
 * COM-visible System.UriBuilder that hands out results as IUrl. Constructors pass straight to the
 * base. Uri and Url each build a new Url from the base Uri's string, so every read reflects the
 * current components. The explicit IUrlBuilder members forward to the matching base properties, so
 * COM callers can edit parts of the URL.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon
{
	[Guid("20C3B681-ADD9-4cab-BDD5-D8D1CC45731D")]
	[ComDefaultInterface(typeof(IUrlBuilder))]
	[ComVisible(true)]
	public sealed class UrlBuilder : System.UriBuilder, IUrlBuilder
	{
		public UrlBuilder()
			: base()
		{
		}

		public UrlBuilder(string uri)
			: base(uri)
		{
		}

		public UrlBuilder(System.Uri uri)
			: base(uri)
		{
		}

		public UrlBuilder(string schemeName, string hostName)
			: base(schemeName, hostName)
		{
		}

		public UrlBuilder(string scheme, string host, int portNumber)
			: base(scheme, host, portNumber)
		{
		}

		public UrlBuilder(string scheme, string host, int port, string pathValue)
			: base(scheme, host, port, pathValue)
		{
		}

		public UrlBuilder(string scheme, string host, int port, string path, string extraValue)
			: base(scheme, host, port, path, extraValue)
		{
		}

		/// <summary>
		/// Hides the base Uri from .NET and COM callers; a read throws if the current components do
		/// not form a valid URI.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[ComVisible(false)]
		public new IUrl Uri {
			get {
				return new Url(base.Uri.ToString());
			}
		}

		public IUrl Url {
			get {
				return new Url(base.Uri.ToString());
			}
		}

		#region IUrlBuilder メンバ

		/// <summary>
		/// Each explicit property reads and writes the base builder directly, so a change made
		/// through one interface is seen by all.
		/// </summary>
		string IUrlBuilder.Fragment {
			get {
				return base.Fragment;
			}
			set {
				base.Fragment = value;
			}
		}

		string IUrlBuilder.Host {
			get {
				return base.Host;
			}
			set {
				base.Host = value;
			}
		}

		string IUrlBuilder.Password {
			get {
				return base.Password;
			}
			set {
				base.Password = value;
			}
		}

		string IUrlBuilder.Path {
			get {
				return base.Path;
			}
			set {
				base.Path = value;
			}
		}

		int IUrlBuilder.Port {
			get {
				return base.Port;
			}
			set {
				base.Port = value;
			}
		}

		string IUrlBuilder.Query {
			get {
				return base.Query;
			}
			set {
				base.Query = value;
			}
		}

		string IUrlBuilder.Scheme {
			get {
				return base.Scheme;
			}
			set {
				base.Scheme = value;
			}
		}

		string IUrlBuilder.UserName {
			get {
				return base.UserName;
			}
			set {
				base.UserName = value;
			}
		}

		#endregion
	}
}
