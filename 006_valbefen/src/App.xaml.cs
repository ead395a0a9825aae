/*
 * Logs exceptions that reach the WPF dispatcher unhandled and marks them handled, so the
 * application keeps running instead of shutting down.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using hs_client_framework;

namespace valbefen
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void MainExHandler(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // If writing the log entry fails, that error is dropped so the handler itself cannot
            // throw.
            try
            {
                CLog.logError("Global-Exception: " + e.Exception.ToString());
            }
            catch (Exception)
            {
            }
            e.Handled = true;
        }
    }
}
