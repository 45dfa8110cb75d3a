/*
 * Lets installation tools find this assembly through RunInstaller(true) and run a COM registration
 * installer, which the constructor adds as its only child. If adding the child throws, the
 * constructor disposes the base installer before the exception leaves. Dispose releases the
 * designer container, if one exists, and then always reaches the base Dispose.
 */
using System.ComponentModel;
using System.Configuration.Install;

namespace Bon.Internal
{
	[DesignTimeVisible(false),
	RunInstaller(true)]
	public sealed class InteropServicesInstaller : Installer
	{
        private System.ComponentModel.Container components = null;

        private void InitializeComponent()
        {
        }

		public InteropServicesInstaller()
		{
			// The flag stays false only when Add throws, which is the one case where the finally
			// block cleans up.
			bool success = false;
			try {
				this.Installers.Add(new ComRegisterInstaller());
				success = true;
			}
			finally {
				if (!success) {
					base.Dispose(true);
				}
			}
		}

		protected override sealed void Dispose(bool disposing)
		{
			try {
                if (disposing) {
                    if (this.components != null) {
                        this.components.Dispose();
                    }
                }
			}
			finally {
				// Runs in finally so base cleanup still happens if disposing the container throws.
				base.Dispose(disposing);
			}
		}
	}
}
