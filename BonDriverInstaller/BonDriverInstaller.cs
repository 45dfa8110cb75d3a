/*
 * Registers the BonDriver_StreamService event source in the Application log when the installer
 * runs.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;

namespace Bon
{
	[DesignTimeVisible(false)]
	[RunInstaller(true)]
	public sealed class BonDriverInstaller : Installer
	{
		public BonDriverInstaller()
		{
			bool succeeded = false;
			try
			{
				EventLogInstaller eventLogInstaller = new EventLogInstaller();
				eventLogInstaller.Log = "Application";
				eventLogInstaller.Source = "BonDriver_StreamService";
				Installers.Add(eventLogInstaller);
				succeeded = true;
			}
			finally
			{
				// If setup threw, the partly built installer is disposed before the exception
				// leaves the constructor.
				if (!succeeded)
				{
					Dispose(true);
				}
			}
		}
	}
}
