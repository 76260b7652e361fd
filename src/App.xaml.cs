/*
 * Keeps a single running instance: startup takes a named mutex, a later instance that finds it
 * already owned shuts down, and exit releases it.
 */
using System.Threading;
using System.Windows;

namespace GoodNightMonitor
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        private Mutex mutex;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            bool createdNew;
            mutex = new Mutex(true, "{FA2AFDF1-0031-48A6-8B05-D2602257841A}", out createdNew);
            if (!createdNew)
            {
                mutex.Dispose();
                // Nulled so Application_Exit skips releasing a mutex this instance never owned.
                mutex = null;
                Shutdown();
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            if (mutex != null)
            {
                mutex.ReleaseMutex();
                mutex.Dispose();
            }
        }
    }
}
