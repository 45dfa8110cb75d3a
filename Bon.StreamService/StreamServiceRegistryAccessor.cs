/*
 * Reads and writes the stream service's settings as values under a LocalMachine subkey named after
 * the service. Each setting is a typed property whose category, description and default attributes
 * serve a property grid. Scalar getters fall back to a default when no value is stored, and string
 * and number setters reject empty or non-positive input before writing; sizes are stored in
 * megabytes but exposed in bytes. Settings without a constant default pair a static GetDefault
 * method with ShouldSerialize and Reset methods, which designer tooling finds by name. The two
 * dictionary settings wrap a subkey in a new RegistryDictionary on every read, and the caller must
 * dispose it.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Bon
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	internal sealed class StreamServiceRegistryAccessor : IDisposable
	{
		/// <summary>
		/// Passed to each RegistryDictionary so the dictionary subkeys open with the same access as
		/// key_.
		/// </summary>
		private readonly bool writable_;
		/// <summary>
		/// Culture used to convert raw registry values to numbers and strings; AutoStart uses the
		/// invariant culture instead.
		/// </summary>
		private readonly CultureInfo cultureInfo_;
		/// <summary>
		/// The open settings key; it is null after Dispose.
		/// </summary>
		private RegistryKey key_;
		
		/// <summary>
		/// Fills lpszPath with a shell folder path and creates the folder when fCreate is true; the
		/// caller sizes the buffer.
		/// </summary>
		[DllImport("shell32.dll")]
		private static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, [Out] StringBuilder lpszPath, int nFolder,  bool fCreate);
		/// <summary>
		/// Shell folder ID for the all-users video folder, used only by GetDefaultStoragePaths.
		/// </summary>
		private static readonly int CSIDL_COMMON_VIDEO = 0x0037;
	
		public StreamServiceRegistryAccessor(bool writable, CultureInfo cultureInfo)
		{
			writable_ = writable;
			cultureInfo_ = cultureInfo;
			// OpenSubKey returns null when the key is absent, so for a read-only accessor every
			// property that reads key_ then throws; opening read-only makes every setter throw as well.
			key_ = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\BonSDK\" + StreamService.ServiceName, writable_);
			if (key_ == null && writable_)
				key_ = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\BonSDK\" + StreamService.ServiceName);
		}
		
		/// <summary>
		/// Closes the key if Dispose was never called.
		/// </summary>
		~StreamServiceRegistryAccessor()
		{
			Dispose();
		}
		
		public void Dispose()
		{
			// Repeated calls do nothing; finalization is suppressed only once the key has actually
			// been closed.
			if (key_ != null) {
				key_.Close();
				key_ = null;
				GC.SuppressFinalize(this);
			}
		}

		[Category(@"General")]
		[Description(@"Auto start stream service.")]
		[DefaultValue(true)]
		public bool AutoStart {
			get {
				using (var serviceKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + StreamService.ServiceName, false)) {
					// Start value 2 is automatic and 3 is manual; a missing value, or a service that
					// is not installed, reads as manual, so AutoStart shows false.
					var start = Convert.ToInt32(serviceKey?.GetValue(@"Start", 3) ?? 3, CultureInfo.InvariantCulture);
					return start == 2;
				}
			}
			set {
				using (var serviceKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + StreamService.ServiceName, true)) {
					// Writes 2 (automatic) or 3 (manual) directly into the service registration
					// rather than into key_.
					serviceKey.SetValue(@"Start", value ? 2 : 3);
				}
			}
		}

		[Category(@"General")]
		[Description(@"Enable local web server.")]
		[DefaultValue(true)]
		public bool EnableLocalWebServer {
			// Stored as a DWORD 1 or 0; any positive value reads as true, and an absent value
			// counts as 1.
			get { return Convert.ToInt32(key_.GetValue(@"EnableLocalWebServer", 1), cultureInfo_) > 0; }
			set { key_.SetValue(@"EnableLocalWebServer", value ? 1 : 0); }
		}

		public static string GetDefaultLocalWebServerRootPath()
		{
			var assembly = Assembly.GetExecutingAssembly();
			// The default is the wwwroot folder next to the executing assembly's file.
			return Path.Combine(Path.GetDirectoryName(assembly.Location), @"wwwroot");
		}
		
		[Category(@"General")]
		[Description(@"Local web server root path. (Root path mapped to StreamBasePath)")]
		public string LocalWebServerRootPath {
			get { return Convert.ToString(key_.GetValue(@"LocalWebServerRootPath", GetDefaultLocalWebServerRootPath()), cultureInfo_); }
			set {
				if (String.IsNullOrEmpty(value))
					throw new ArgumentException("Invalid setup file path.");
				key_.SetValue(@"LocalWebServerRootPath", value); 
			}
		}
	
		/// <summary>
		/// Designer serialization finds this by name; the path is persisted only when it differs,
		/// by ordinal comparison, from the computed default.
		/// </summary>
		private bool ShouldSerializeLocalWebServerRootPath()
		{
			return LocalWebServerRootPath != GetDefaultLocalWebServerRootPath();
		}
		
		/// <summary>
		/// Writes the default explicitly rather than deleting the value, so afterwards the key
		/// holds the computed path.
		/// </summary>
		public void ResetLocalWebServerRootPath()
		{
			LocalWebServerRootPath = GetDefaultLocalWebServerRootPath();
		}

		[Category(@"General")]
		[Description(@"Enable auto firewall management.")]
		[DefaultValue(false)]
		public bool EnableAutoFirewallManagement {
			// Uses the same DWORD encoding as EnableLocalWebServer; an absent value reads as true.
			get { return Convert.ToInt32(key_.GetValue(@"EnableAutoFirewallManagement", 1), cultureInfo_) > 0; }
			set { key_.SetValue(@"EnableAutoFirewallManagement", value ? 1 : 0); }
		}
		
		[Category(@"General")]
		[Description(@"Firewall scope policy is free.")]
		[DefaultValue(false)]
		public bool FirewallScopeIsFree {
			get { return Convert.ToInt32(key_.GetValue(@"FirewallScopeIsFree", 1), cultureInfo_) > 0; }
			set { key_.SetValue(@"FirewallScopeIsFree", value ? 1 : 0); }
		}

		[Category(@"Streaming")]
		[Description(@"Using HTTP streaming port.")]
		[DefaultValue(26110)]
		public int StreamPort {
			// Ports are only checked to be positive; 26110 is returned when no value is stored.
			get { return Convert.ToInt32(key_.GetValue(@"StreamPort", 26110), cultureInfo_); }
			set {
				if (value <= 0) throw new ArgumentException("Invalid stream port.");
				key_.SetValue(@"StreamPort", value);
			}
		}

		[Category(@"Streaming")]
		[Description(@"Using HTTP resource base.")]
		[DefaultValue(@"/stream")]
		public string StreamBasePath {
			get { return Convert.ToString(key_.GetValue(@"StreamBasePath", @"/stream"), cultureInfo_); }
			set {
				if (String.IsNullOrEmpty(value))
					throw new ArgumentException("Invalid stream base path.");
				key_.SetValue(@"StreamBasePath", value);
			}
		}

		[Category(@"Streaming")]
		[Description(@"Using HTTP resource name. ""{0}"" is tuner class name, ""{1}"" is tuner ID number.")]
		[DefaultValue(@"{0}{1}.ts")]
		public string StreamNameFormat {
			get { return Convert.ToString(key_.GetValue(@"StreamNameFormat", @"{0}{1}.ts"), cultureInfo_); }
			set {
				if (String.IsNullOrEmpty(value))
					throw new ArgumentException("Invalid stream name format.");
				// Formats a sample with the two arguments a stream name uses, so unbalanced braces
				// or an index above 1 throw FormatException before anything is stored; the default
				// {0}{1}.ts gives Test0.ts.
				String.Format(value, @"Test", 0);	// Pre-validation.
				key_.SetValue(@"StreamNameFormat", value);
			}
		}

		[Category(@"Streaming")]
		[Description(@"Using HTTP streaming content type.")]
		[DefaultValue(@"video/mpeg")]
		public string StreamContentType {
			get { return Convert.ToString(key_.GetValue(@"StreamContentType", @"video/mpeg"), cultureInfo_); }
			set {
				if (String.IsNullOrEmpty(value))
					throw new ArgumentException("Invalid content type.");
				key_.SetValue(@"StreamContentType", value);
			}
		}
		
		[Category(@"Remoting")]
		[Description(@"Using .NET remoting port.")]
		[DefaultValue(26111)]
		public int RemotePort {
			get { return Convert.ToInt32(key_.GetValue(@"RemotePort", 26111), cultureInfo_); }
			set {
				if (value <= 0) throw new ArgumentException("Invalid remote port.");
				key_.SetValue(@"RemotePort", value);
			}
		}

		[Category(@"Remoting")]
		[Description(@"Using .NET URI base.")]
		[DefaultValue(@"/remote")]
		public string RemoteBasePath {
			get { return Convert.ToString(key_.GetValue(@"RemoteBasePath", @"/remote"), cultureInfo_); }
			set {
				if (String.IsNullOrEmpty(value))
					throw new ArgumentException("Invalid remote base path.");
				key_.SetValue(@"RemoteBasePath", value);
			}
		}

		[Category(@"Recorder")]
		[Description(@"Enable recorder service.")]
		[DefaultValue(true)]
		public bool EnableRecorder {
			get { return Convert.ToInt32(key_.GetValue(@"EnableRecorder", 1), cultureInfo_) > 0; }
			set { key_.SetValue(@"EnableRecorder", value ? 1 : 0); }
		}
		
		[Category(@"Recorder")]
		[Description(@"Allow recording if storage spaces is larger than this value.")]
		[DefaultValue(1024L * 1024 * 100)]
		public long MinimumSpaceRequirements {
			// Stored as whole megabytes; the default 100 reads as 104857600 bytes.
			get { return Convert.ToInt64(key_.GetValue(@"MinimumSpaceRequirements", 100), cultureInfo_) * 1024 * 1024; }
			set {		// MB -> Byte translation.
				// Integer division truncates: 157286400 bytes stores 150, 1.5 MB stores 1, and
				// anything under 1048576 bytes gives 0 and is rejected.
				var requirements = (int)(value / 1024 / 1024);
				if (requirements <= 0) throw new ArgumentException("Invalid storage space size.");
				key_.SetValue(@"MinimumSpaceRequirements", requirements);
			}
		}

		[Category(@"Recorder")]
		[Description(@"Using buffer size with recording.")]
		[DefaultValue(1024 * 1024 * 4)]
		public int BufferSize {
			// The default 4 reads as 4194304; the product is computed in int.
			get { return Convert.ToInt32(key_.GetValue(@"BufferSize", 4), cultureInfo_) * 1024 * 1024; }
			set {		// MB -> Byte translation.
				// Uses the same truncating bytes-to-megabytes conversion as
				// MinimumSpaceRequirements.
				var bufferSize = (value / 1024 / 1024);
				if (bufferSize <= 0) throw new ArgumentException("Invalid buffer size.");
				key_.SetValue(@"BufferSize", bufferSize);
			}
		}
		
		public static TimeSpan GetDefaultExtraTimeSpan()
		{
			return new TimeSpan(0, 0, 30);
		}

		[Category(@"Recorder")]
		[Description(@"Extra time span with registered recording.")]
		public TimeSpan ExtraTimeSpan {
			// Stored as TimeSpan's string form, for example 00:00:30 for the default, and parsed
			// again on every read; a stored string that TimeSpan.Parse cannot read throws here.
			get { return TimeSpan.Parse(Convert.ToString(key_.GetValue(@"ExtraTimeSpan", GetDefaultExtraTimeSpan().ToString()), cultureInfo_)); }
			set { key_.SetValue(@"ExtraTimeSpan", value.ToString()); }
		}

		private bool ShouldSerializeExtraTimeSpan()
		{
			return ExtraTimeSpan != GetDefaultExtraTimeSpan();
		}
		
		public void ResetExtraTimeSpan()
		{
			ExtraTimeSpan = GetDefaultExtraTimeSpan();
		}

		public static string GetDefaultDatabasePath()
		{
			var appData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			// The default database is BonSDK\Recorder.db under the all-users application data
			// folder.
			return Path.Combine(appData, @"BonSDK\Recorder.db");
		}

		[Category(@"Recorder")]
		[Description(@"Recorder states database path.")]
		public string DatabasePath {
			get { return Convert.ToString(key_.GetValue(@"DatabasePath", GetDefaultDatabasePath()), cultureInfo_); }
			set {
				if (String.IsNullOrEmpty(value))
					throw new ArgumentException("Invalid database path.");
				key_.SetValue(@"DatabasePath", value); 
			}
		}

		private bool ShouldSerializeDatabasePath()
		{
			return DatabasePath != GetDefaultDatabasePath();
		}
		
		public void ResetDatabasePath()
		{
			DatabasePath = GetDefaultDatabasePath();
		}
		
		/// <summary>
		/// Counts are compared first, so checking each lhs key against rhs is enough to prove both
		/// hold the same pairs; values compare ordinally.
		/// </summary>
		private static bool DictionaryEquals(IDictionary<string, string> lhs, IDictionary<string, string> rhs)
		{
			if (lhs.Count != rhs.Count)
				return false;

			foreach (var lhsPair in lhs) {
				string value = null;
				if (!rhs.TryGetValue(lhsPair.Key, out value))
					return false;
				if (lhsPair.Value != value)
					return false;
			}

			return true;
		}

		public static IDictionary<string, string> GetDefaultStoragePaths()
		{
			var dic = new SortedDictionary<string, string>();
			// Buffer of 260 characters, the Win32 MAX_PATH; if the shell call fails, the path is
			// built under common application data instead.
			var path = new StringBuilder(260);

			if (SHGetSpecialFolderPath(IntPtr.Zero, path, CSIDL_COMMON_VIDEO, true)) {
				// Placeholders follow the StoragePath.Value description: {0} is the file name, {2}
				// the start time and {6} the real start time in UTC, so each recording lands in a
				// folder for the UTC day of its real start.
				dic[@"Default"] = Path.Combine(path.ToString(), @"Bon.StreamService\{6:yyyyMMdd}\{0}_{2:yyyyMMdd}_{2:HHmmss}_{6:yyyyMMdd}_{6:HHmmss}.ts");
			} else {
				dic[@"Default"] = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"BonSDK\Storage\{6:yyyyMMdd}\{0}_{2:yyyyMMdd}_{2:HHmmss}_{6:yyyyMMdd}_{6:HHmmss}.ts");
			}

			return dic;
		}

		[Category(@"Recorder")]
		[Description(@"Definitions of storage paths. (Name is identity of storage, Value is formattable path)")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor(typeof(SelectableDictionaryEditor<StoragePath>), typeof(UITypeEditor))]
		public RegistryDictionary StoragePaths {
			// Each read opens a new RegistryDictionary over the StoragePaths subkey; the caller
			// owns it and disposes it, as the methods below do.
			get { return new RegistryDictionary(key_, @"StoragePaths", writable_, cultureInfo_); }
		}

		private bool ShouldSerializeStoragePaths()
		{
			// Persisted only when the stored entries differ from the defaults computed now.
			using (var dic = StoragePaths) {
				return !DictionaryEquals(dic, GetDefaultStoragePaths());
			}
		}
		
		public void ResetStoragePaths()
		{
			using (var dic = StoragePaths) {
				// Clears every stored entry before re-adding the defaults, so entries under other
				// names are dropped.
				dic.Clear();
				foreach (var pair in GetDefaultStoragePaths())
					dic.Add(pair.Key, pair.Value);
			}
		}
		
		public static IDictionary<string, string> GetDefaultDefaultPlayers()
		{
			var dic = new SortedDictionary<string, string>();

			// Keys are platform IDs; the values keep their environment variable references
			// unexpanded.
			dic[@"Windows-INTEL"] = @"%ProgramFiles%\VideoLAN\VLC\vlc.exe";
			dic[@"Windows-AMD64"] = @"%ProgramFiles(x86)%\VideoLAN\VLC\vlc.exe";
			
			return dic;
		}
		
		[Category(@"Player")]
		[Description(@"Definitions of default player application paths. (Name is identity of platform, Value is application path)")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor(typeof(SelectableDictionaryEditor<DefaultPlayer>), typeof(UITypeEditor))]
		public RegistryDictionary DefaultPlayers {
			get { return new RegistryDictionary(key_, @"DefaultPlayers", writable_, cultureInfo_); }
		}

		private bool ShouldSerializeDefaultPlayers()
		{
			using (var dic = DefaultPlayers) {
				return !DictionaryEquals(dic, GetDefaultDefaultPlayers());
			}
		}
		
		public void ResetDefaultPlayers()
		{
			using (var dic = DefaultPlayers) {
				dic.Clear();
				foreach (var pair in GetDefaultDefaultPlayers())
					dic.Add(pair.Key, pair.Value);
			}
		}
	
		/// <summary>
		/// Name/value row type for the StoragePaths editor; its nested lists offer the default
		/// names and paths as choices.
		/// </summary>
		public sealed class StoragePath : SelectableNameValueBase
		{
			public StoragePath()
			{
			}

			/// <summary>
			/// Filled from a fresh default dictionary at construction, so it holds the default keys
			/// in sorted order; for storage paths that is just Default.
			/// </summary>
			public sealed class DefaultNames : List<string>
			{
				public DefaultNames()
				{
					var items = GetDefaultStoragePaths();
					AddRange(items.Keys);
				}
			}

			/// <summary>
			/// Overridden only to attach the converter and description; the value itself stays in
			/// the base class.
			/// </summary>
			[TypeConverter(typeof(SelectableValueConverter<DefaultNames>))]
			[Description(@"Storage ID")]
			public override string Name {
				get { return base.Name; }
				set { base.Name = value; }
			}

			public sealed class DefaultValues : List<string>
			{
				public DefaultValues()
				{
					var items = GetDefaultStoragePaths();
					AddRange(items.Values);
				}
			}

			[TypeConverter(typeof(SelectableValueConverter<DefaultValues>))]
			[Description(@"Formattable storage path. ({0}:FileName, {1}:RegisteredID, {2}:StartTime, {3}:StartTime(UTC), {4}:Duration, {5}:RealStartTime, {6}:RealStartTime(UTC), {7}:RealDuration, {8}:TuningSpace, {9}:Channel, {10}:ServiceID, {11}:RegisteredTime, {12}:RegisteredTime(UTC))")]
			public override string Value {
				get { return base.Value; }
				set { base.Value = value; }
			}
		}

		/// <summary>
		/// Row type for the DefaultPlayers editor, built the same way as StoragePath but from
		/// GetDefaultDefaultPlayers.
		/// </summary>
		public sealed class DefaultPlayer : SelectableNameValueBase
		{
			public DefaultPlayer()
			{
			}

			public sealed class DefaultNames : List<string>
			{
				public DefaultNames()
				{
					var items = GetDefaultDefaultPlayers();
					AddRange(items.Keys);
				}
			}

			[TypeConverter(typeof(SelectableValueConverter<DefaultNames>))]
			[Description(@"Platform ID. ([PlatformName]-[ArchitectureName], Ex:""Windows-INTEL"",""Windows-AMD64"")")]
			public override string Name {
				get { return base.Name; }
				set { base.Name = value; }
			}
			
			/// <summary>
			/// Lists the default application paths in key order, with their environment variables
			/// unexpanded.
			/// </summary>
			public sealed class DefaultValues : List<string>
			{
				public DefaultValues()
				{
					var items = GetDefaultDefaultPlayers();
					AddRange(items.Values);
				}
			}

			[TypeConverter(typeof(SelectableValueConverter<DefaultValues>))]
			[Description(@"Application path.")]
			public override string Value {
				get { return base.Value; }
				set { base.Value = value; }
			}
		}
	}
}
