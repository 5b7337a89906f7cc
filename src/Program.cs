using System;
using System.Threading;
using System.Windows.Forms;
using Aspose.Pdf;
using Sentry;

namespace PdfSplitter
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            // Initialized before anything else, so errors during startup can also be reported.
            SentrySdk.Init(o =>
            {
                // The DSN is the SENTRY_DSN setting; an empty one turns Sentry off.
                o.Dsn = Environment.GetEnvironmentVariable("SENTRY_DSN") ?? "";
                o.Debug = true;
                o.AttachStacktrace = true;
                o.TracesSampleRate = 1.0;
            });
            
            // UI-thread exceptions are routed to ThreadException, so the handler below reports them
            // and shows them to the user.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.ThreadException += ApplicationThreadException;
            var license = new License();
            // The Aspose license is loaded before any form is created, ahead of any PDF work.
            license.SetLicense("PdfSplitter.Aspose.Pdf.lic");
            license.Embedded = true;

            // Without a genuine licence the user is asked to re-verify; anything but OK ends the
            // program. The second check reads the edition before the window opens.
            try
            {
                LicenseManager.Validate();
            }
            catch
            {
                using (var reVerify = new ReVerifyNow())
                {
                    if (reVerify.ShowDialog() != DialogResult.OK)
                    {
                        //app cannot be started
                        Environment.Exit(1);
                    }
                }

                LicenseManager.Validate();
            }

            StandardForm form = new StandardForm();
            Presenter presenter = new Presenter(form);
            presenter.Start();
            
            Application.Run(form);
        }

        private static void ApplicationThreadException(object sender, ThreadExceptionEventArgs e)
        {
            SentrySdk.CaptureException(e.Exception);
            // Shows the full exception text, including its stack trace, to the user after
            // reporting it.
            MessageBox.Show("Fatal Error." + (e.Exception != null ? " " + e.Exception : ""), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
