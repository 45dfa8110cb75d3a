using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Bon.Remoting;

namespace Bon
{
	internal static class Program
	{
		/// <summary>
		/// Manages the recorders of the stream services whose base URLs are given (by default the
		/// local service's); the window opens on the first.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
			try {
				using (RemoteStreamService service = new RemoteStreamService()) {
					List<StreamServiceTag> tags = new List<StreamServiceTag>();
					foreach (string url in args.Length > 0 ? args : new string[] { "http://localhost:26111/remote" })
						tags.Add(new StreamServiceTag(service, new Url(url)));
					Application.Run(new RecorderForm(tags[0], tags));
				}
			}
			catch (Exception ex) {
				using (ExceptionForm form = new ExceptionForm(ex)) {
					form.ShowDialog();
				}
			}
		}

		static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			using (ExceptionForm form = new ExceptionForm(e.Exception)) {
				form.ShowDialog(Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null);
			}
		}
	}
}
