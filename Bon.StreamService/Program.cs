/*
 * Entry point that picks a run mode from the first command-line argument. With no argument it
 * opens the settings window; "/service" hands a StreamService to the service control manager;
 * "/start" and "/stop" drive the installed service through a ServiceController and wait up to 30
 * seconds; "/debug" runs a StreamManager in this process until a message box is dismissed. Tuner
 * tracing is routed to Logger before any mode runs. Exceptions that escape Main are logged and,
 * unless isService_ is set, shown in an ExceptionForm, while exceptions on the settings window's
 * UI thread go through Application_ThreadException instead.
 */
using System;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;

namespace Bon
{
    public static class Program
    {
        #region Members
        /// <summary>
        /// Set only by the "/service" branch and read by Main's catch block, so it must be set
        /// before ServiceBase.Run to keep a failing service from trying to show a dialog.
        /// </summary>
        static bool isService_ = false;
        #endregion


        #region Static Methods
        [STAThread]
        static public void Main(string[] args)
        {
            Thread.CurrentThread.Name = "StreamService.Main";
            try
            {
                // Registered before ProcessArguments so trace messages raised in every mode,
                // including service startup, reach Logger.
                TunerFactory.SetTraceCallback(BonTraceCallback);

                ProcessArguments(args);
            }
            catch (Exception ex)
            {
                Logger.Write(ex);

                if (!isService_) // GUI mode
                {
                    using (ExceptionForm form = new ExceptionForm(ex))
                    {
                        form.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Adapter with the trace callback signature that passes type and message to Logger
        /// unchanged.
        /// </summary>
        static void BonTraceCallback(TraceType type, string message)
        {
            Logger.Write(type, message);
        }
        

        static void ProcessArguments(string[] args)
        {
            // A launch with no arguments is interactive: the settings window runs and this method
            // returns once it closes.
            if (args.Length == 0)
            {
                ShowSettingDialog();
                return;
            }
            // Only the first argument is examined, and lowering it makes the match
            // case-insensitive, so "/START" selects the "/start" branch; any further arguments are
            // ignored.
            string arg = args[0].ToLower();
            switch (arg)
            {
                case "/service":
                    {
                        isService_ = true;
                        using (StreamService service = new StreamService())
                        {
                            // ServiceBase.Run blocks until the service stops, so the service
                            // object is disposed only after it has finished running.
                            ServiceBase.Run(new ServiceBase[] { service });
                        }
                    } break;

                case "/start":
                    {
                        using (ServiceController controller = new ServiceController(
                            StreamService.ServiceName))
                        {
                            // The service is started only from Stopped; any other state, including
                            // a pending start, is reported as already running.
                            if (controller.Status == ServiceControllerStatus.Stopped)
                            {
                                controller.Start();
                                controller.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 30));
                                if (controller.Status != ServiceControllerStatus.Running)
                                {
                                    MessageBox.Show(
                                        "Cannot start streaming service.",
                                        "BonSDK MPEG-TS Streaming service",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning);
                                }
                            }
                            else
                                MessageBox.Show(
                                    "Streaming service is already running.",
                                    "BonSDK MPEG-TS Streaming service",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                        }
                    } break;

                case "/stop":
                    {
                        using (ServiceController controller = new ServiceController(
                            StreamService.ServiceName))
                        {
                            // Unlike "/start", an already stopped service is left alone without
                            // any message.
                            if (controller.Status != ServiceControllerStatus.Stopped)
                            {
                                controller.Stop();
                                controller.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 30));
                                if (controller.Status != ServiceControllerStatus.Stopped)
                                {
                                    MessageBox.Show(
                                        "Cannot stop streaming service.",
                                        "BonSDK MPEG-TS Streaming service",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning);
                                }
                            }
                        }
                    } break;

                case "/debug":
                    {
                        // The stream manager runs without the service control manager; the modal
                        // message box blocks this thread, so streaming lasts until the user
                        // presses OK, after which Stop runs and then Dispose.
                        using (StreamManager service = new StreamManager())
                        {
                            service.Start();
                            MessageBox.Show(
                                "Streaming service is manually running ...",
                                "BonSDK MPEG-TS Streaming service",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                            service.Stop();
                        }
                    } break;

                // Reached for any unrecognized first argument.
                default:
                    MessageBox.Show(
                        "Invalid argument.\r\n" +
                        "usage: Bon.StreamService.exe [/{start|stop|debug}]",
                        "BonSDK MPEG-TS Streaming service",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    break;
            }
        }

        static void ShowSettingDialog()
        {
            // Visual styles and text rendering must be configured before the first window is
            // created, so both calls come before Application.Run.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // With this handler attached, an unhandled exception in a UI event handler is shown
            // here and the message loop keeps running rather than unwinding to Main's catch.
            Application.ThreadException +=
                new ThreadExceptionEventHandler(Application_ThreadException);
            // Blocks until SettingForm closes.
            Application.Run(new SettingForm());
        }

        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            using (ExceptionForm form = new ExceptionForm(e.Exception))
            {
                // The dialog's owner is the first open form, walked up to its outermost parent
                // form; if that form is disposed the dialog is shown without an owner.
                Form owner = null;
                if (Application.OpenForms.Count > 0)
                {
                    owner = Application.OpenForms[0];
                    while (owner.Parent is Form)
                    {
                        owner = owner.Parent as Form;
                    }
                    if (owner.IsDisposed)
                        owner = null;
                }

                form.ShowDialog(owner);
            }
        }
        #endregion
    }
}
