/*
 * Installs the service to run as LocalSystem with automatic start, together with an Application
 * event log source named after it. HTTPFilter is added as a dependency only when its registry key
 * holds values. Install then appends a switch to the service's registered ImagePath and writes
 * default settings through StreamServiceRegistryAccessor. Commit starts the service and Uninstall
 * stops it before removal; both ignore errors.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Bon
{
	[RunInstaller(true)]
	[DesignTimeVisible(false)]
	public class StreamServiceInstaller : Installer
	{
		private IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
		}

		public StreamServiceInstaller()
		{
			InitializeComponent();
			ServiceProcessInstaller serviceProcessInstaller = new ServiceProcessInstaller();
			serviceProcessInstaller.Account = ServiceAccount.LocalSystem;
			Installers.Add(serviceProcessInstaller);
			ServiceInstaller serviceInstaller = new ServiceInstaller();
			serviceInstaller.StartType = ServiceStartMode.Automatic;
			serviceInstaller.ServiceName = StreamService.ServiceName;
			serviceInstaller.DisplayName = "BonSDK StreamService";
			serviceInstaller.Description = "BonSDK MPEG-TS Streaming service";
			try
			{
				// OpenSubKey returns null when the key is absent, so key.ValueCount throws and the
				// catch below chooses the dependency list without HTTPFilter.
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\HTTPFilter"))
				{
					if (key.ValueCount == 0)
					{
						serviceInstaller.ServicesDependedOn = new string[] { "SCardSvr", "RpcSs" };
					}
					else
					{
						serviceInstaller.ServicesDependedOn = new string[] { "HTTPFilter", "SCardSvr", "RpcSs" };
					}
				}
			}
			catch
			{
				serviceInstaller.ServicesDependedOn = new string[] { "SCardSvr", "RpcSs" };
			}
			Installers.Add(serviceInstaller);

			EventLogInstaller logInstaller = new EventLogInstaller();
			logInstaller.Log = "Application";
			logInstaller.Source = StreamService.ServiceName;
			Installers.Add(logInstaller);
		}

		public override void Install(IDictionary stateSaver)
		{
			// Runs after base.Install so that the service key already exists. Any failure is
			// logged under a separate event source and rethrown, which makes the installer roll
			// back.
			base.Install(stateSaver);
			try
			{
				if (!HttpListener.IsSupported)
				{
					throw new InvalidOperationException("Architecture not supported. (Require Windows XP SP2 or later)");
				}

				// サービスパスの書き換え
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + StreamService.ServiceName, true))
				{
					// For example, an ImagePath of C:\Bon\svc.exe becomes "C:\Bon\svc.exe
					// /service".
					string imagePath = (string)key.GetValue("ImagePath") + " /service";
					key.SetValue("ImagePath", imagePath);
				}

				using (StreamServiceRegistryAccessor registry = new StreamServiceRegistryAccessor(true, CultureInfo.InvariantCulture))
				{
					registry.ResetLocalWebServerRootPath();
					registry.ResetDatabasePath();
					registry.ResetExtraTimeSpan();
					registry.ResetStoragePaths();
					registry.ResetDefaultPlayers();
				}
			}
			catch (Exception e)
			{
				EventLog.WriteEntry("StreamServiceInstaller", e.ToString(), EventLogEntryType.Error);
				throw;
			}
		}

		public override void Commit(IDictionary savedState)
		{
			base.Commit(savedState);
			try
			{
				using (ServiceController ctlr = new ServiceController(StreamService.ServiceName))
				{
					// A failure to start is swallowed and leaves the installation committed.
					ctlr.Start();
				}
			}
			catch
			{
				// none
			}
		}

		public override void Uninstall(IDictionary savedState)
		{
			try
			{
				using (ServiceController ctlr = new ServiceController(StreamService.ServiceName))
				{
					ctlr.Stop();
					// Waits at most 30 seconds. A timeout throws, is ignored like any other error,
					// and removal goes ahead.
					ctlr.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 30));
				}
			}
			catch
			{
				// none
			}
			base.Uninstall(savedState);
		}
	}
}
