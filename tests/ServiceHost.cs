/*
 * Starts a StreamManager with settings written to the registry before it starts, so it reads
 * ports, paths and recorder options chosen by the test. Each instance gets two free loopback
 * ports, a new temporary folder with a web root, and a remote base path numbered from a static
 * counter. Passing an existing folder reuses its database and storage, so a test can stop a host
 * and start another on the same recordings. Stop and Dispose can both be called; Dispose only
 * stops a running manager.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Bon.Remoting;
using Microsoft.Win32;

namespace Bon.Tests
{
	/// <summary>
	/// A StreamManager started as Program's /debug mode starts it, on loopback ports picked here,
	/// with its settings written as the settings dialog writes them.
	/// </summary>
	internal sealed class ServiceHost : IDisposable
	{
		private static int instances_;
		public readonly int StreamPort = FreePort(), RemotePort = FreePort();
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "bon-service-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Pre-increment, so the first host uses /remote1 and each later one gets a new path.
		/// </summary>
		public readonly string RemoteBasePath = "/remote" + ++instances_;
		public StreamManager Manager;

		static ServiceHost()
		{
			// As Windows registers it in HKEY_CLASSES_ROOT; Mono's registry starts empty.
			using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(".txt"))
				key.SetValue("Content Type", "text/plain");
			TunerFactory.SetTraceCallback((type, message) => Logger.Write(type, message));
		}

		/// <summary>
		/// The minimum space argument lets a test demand more free space than any disk has.
		/// </summary>
		public ServiceHost(string folder = null, bool enableRecorder = true, long minimumSpaceRequirements = 1024 * 1024)
		{
			if (folder != null) Folder = folder;
			Directory.CreateDirectory(Path.Combine(Folder, "wwwroot"));
			// Overwrites any copy already there, so a restart on the same folder works.
			File.Copy(Path.Combine(StreamServiceRegistryAccessor.GetDefaultLocalWebServerRootPath(), "Default.dpr"), Path.Combine(Folder, "wwwroot", "Default.dpr"), true);
			File.WriteAllText(Path.Combine(Folder, "wwwroot", "hello.txt"), "Hello");
			using (var registry = new StreamServiceRegistryAccessor(true, CultureInfo.InvariantCulture)) {
				registry.EnableAutoFirewallManagement = false;
				registry.EnableRecorder = enableRecorder;
				registry.StreamPort = StreamPort;
				registry.RemotePort = RemotePort;
				registry.RemoteBasePath = RemoteBasePath;
				registry.LocalWebServerRootPath = Path.Combine(Folder, "wwwroot");
				registry.DatabasePath = Path.Combine(Folder, "Recorder.db");
				// Zero extra time makes recordings start and stop at their registered times.
				registry.ExtraTimeSpan = TimeSpan.Zero;
				registry.MinimumSpaceRequirements = minimumSpaceRequirements;
				using (RegistryDictionary storages = registry.StoragePaths) {
					storages.Clear();
					storages["Test"] = Path.Combine(Folder, "Storage", "{0}.ts");
				}
			}
			// Constructed only after the settings are written.
			Manager = new StreamManager();
			Manager.Start();
		}

		public void Stop()
		{
			Manager.Stop();
			Manager.Dispose();
			Manager = null;
		}

		/// <summary>
		/// Binds port 0 so the system assigns an unused port, then releases it for the caller.
		/// </summary>
		public static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public string StreamUrl(string path = "TsFile0.ts") => $"http://localhost:{StreamPort}/stream/{path}";

		public IUrl RemoteUrl => new Url($"http://localhost:{RemotePort}{RemoteBasePath}");

		public void Dispose()
		{
			if (Manager != null) Stop();
		}
	}
}
