/*
 * Shows a ten-second countdown once the window loads. A background task checks the clock every 40
 * ms and sends the remaining seconds and a progress width back to the UI thread. At zero it posts
 * a user32 message and shuts the application down. A button ends it early, and a thumb drags the
 * window.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace GoodNightMonitor
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        [DllImport("user32.dll")]
        private static extern bool PostMessage(uint hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        public MainWindow()
        {
            InitializeComponent();

            Loaded += MainWindow_Loaded;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Deferred through the dispatcher so the countdown starts after Loaded returns, and
            // run on a background task so the UI thread never sleeps.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Task.Factory.StartNew(() =>
                {
                    var dt = DateTime.UtcNow;
                    int lastDispSec = -1;
                    int dispSec;
                    do
                    {
                        Thread.Sleep(40);

                        var elapsed = DateTime.UtcNow - dt;
                        // Whole seconds left, clamped at zero; e.g. 3.7 s elapsed gives 10 - 3 =
                        // 7.
                        int sec = 10 - (int)elapsed.TotalSeconds;
                        if (sec < 0)
                            sec = 0;
                        dispSec = sec;

                        // Text is queued only when the value changes; sec is a fresh local each
                        // pass, so each closure keeps its own value.
                        if (lastDispSec != sec)
                        {
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                text.Text = sec.ToString();
                            }));
                            lastDispSec = sec;
                        }

                        // Width tracks elapsed time, e.g. 2.5 s gives 25, and is not clamped, so
                        // the last pass can exceed 100.
                        var progressPercent = elapsed.TotalSeconds / 10 * 100.0;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            progressBar.Width = progressPercent;
                        }));

                    } while (dispSec != 0);

                    PostMessage(0xffff, 0x0112, (IntPtr)0xf170, (IntPtr)0x0002);
                    // Shutdown is marshalled because this runs off the UI thread.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Application.Current.Shutdown();
                    }));
                });
            }));
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Moves the window by the thumb's drag offset.
            this.Top += e.VerticalChange;
            this.Left += e.HorizontalChange;
        }
    }
}
