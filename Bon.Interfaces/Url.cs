/*
 * Stores the URL text and a parsed Uri; the constructor parses at once, so an invalid string
 * throws there. After deserialization the NonSerialized Uri is null and the private Uri property
 * rebuilds it from the stored text on first access. Every getter except OriginalString goes
 * through that property.
 */
using System;
using System.Runtime.InteropServices;

namespace Bon
{
	/// <summary>
	/// IUrl over System.Uri. Only the string is serialized, so the object travels through remoting
	/// and the recorder's SOAP database; the Uri is parsed again on first use.
	/// </summary>
	[Serializable]
	[Guid("FFC42E0B-CC99-4BE5-95AB-AD2CFD4E9C5E")]
	[ComDefaultInterface(typeof(IUrl))]
	[ComVisible(true)]
	public sealed class Url : IUrl
	{
		private readonly string url_;
		[NonSerialized]
		private Uri uri_;

		public Url(string url)
		{
			uri_ = new Uri(url);
			url_ = url;
		}

		private Uri Uri {
			// Parses only while uri_ is null, which happens after deserialization, since the
			// constructor already filled it.
			get { return uri_ ??= new Uri(url_); }
		}

		#region IUrl メンバ

		public string AbsolutePath {
			get { return Uri.AbsolutePath; }
		}

		public string AbsoluteUrl {
			get { return Uri.AbsoluteUri; }
		}

		public string Authority {
			get { return Uri.Authority; }
		}

		public string DnsSafeHost {
			get { return Uri.DnsSafeHost; }
		}

		public string Fragment {
			get { return Uri.Fragment; }
		}

		public string Host {
			get { return Uri.Host; }
		}

		public bool IsAbsoluteUrl {
			get { return Uri.IsAbsoluteUri; }
		}

		public bool IsDefaultPort {
			get { return Uri.IsDefaultPort; }
		}

		public bool IsFile {
			get { return Uri.IsFile; }
		}

		public bool IsLoopback {
			get { return Uri.IsLoopback; }
		}

		public bool IsUnc {
			get { return Uri.IsUnc; }
		}

		public string LocalPath {
			get { return Uri.LocalPath; }
		}

		public string OriginalString {
			get { return url_; }
		}

		public string PathAndQuery {
			get { return Uri.PathAndQuery; }
		}

		public int Port {
			get { return Uri.Port; }
		}

		public string Query {
			get { return Uri.Query; }
		}

		public string Scheme {
			get { return Uri.Scheme; }
		}

		public string[] Segments {
			get { return Uri.Segments; }
		}

		public bool UserEscaped {
			get { return Uri.UserEscaped; }
		}

		public string UserInfo {
			get { return Uri.UserInfo; }
		}

		/// <summary>
		/// Compares parsed Uris, parsing the other URL's original text again, so two texts that Uri
		/// equality treats as the same address are equal even when their strings differ, such as in
		/// host case.
		/// </summary>
		public bool Equals(IUrl url)
		{
			return url != null && Uri.Equals(new Uri(url.OriginalString));
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as IUrl);
		}

		public override int GetHashCode()
		{
			return Uri.GetHashCode();
		}

		public override string ToString()
		{
			// Returns the canonical Uri form, not OriginalString, so the text can differ from the
			// one given to the constructor.
			return Uri.ToString();
		}

		#endregion
	}
}
