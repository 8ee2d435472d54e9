using System.Windows;
using System.Windows.Controls.Primitives;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using System;

namespace BelveNex.Recorder.Core.Controls
{
    public class AutoCloseDelayedPopup : Popup
    {
        /// <summary>
        /// DelayInterval is in milliseconds; the default 2000 closes the popup two seconds after it
        /// opens.
        /// </summary>
        public static readonly DependencyProperty DelayIntervalProperty =
            DependencyProperty.Register("DelayInterval", typeof(int), typeof(AutoCloseDelayedPopup),
                                        new FrameworkPropertyMetadata(2000));

        public int DelayInterval
        {
            get { return (int)GetValue(DelayIntervalProperty); }
            set { SetValue(DelayIntervalProperty, value); }
        }

        static AutoCloseDelayedPopup()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AutoCloseDelayedPopup),
                                                     new FrameworkPropertyMetadata(typeof(AutoCloseDelayedPopup)));
        }

        private DispatcherTimer m_Timer;

        public AutoCloseDelayedPopup()
        {
            // Outside clicks do not close the popup; closing is left to the timer.
            StaysOpen = true;
            Opened += AutoCloseDelayedPopup_Opened;
        }

        private void AutoCloseDelayedPopup_Opened(object sender, EventArgs e)
        {
            // A new timer starts on every open, reading DelayInterval at that moment, so changing
            // it while open doesn't affect the current one. The previous open's timer is stopped
            // so it cannot close this open early.
            m_Timer?.Stop();
            var time = m_Timer = new DispatcherTimer();
            time.Interval = TimeSpan.FromMilliseconds(DelayInterval);
            time.Start();
            time.Tick += (b, d) =>
            {
                IsOpen = false;
                // Stopping here makes each timer fire once.
                time.Stop();
            };
        }
    }
}
