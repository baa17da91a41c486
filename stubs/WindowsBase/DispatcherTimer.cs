// Stand-in for WPF's DispatcherTimer (tests on Linux only): each tick is posted to the
// SynchronizationContext of the thread that made the timer, as WPF raises it on that thread.
using System.Threading;

namespace System.Windows.Threading
{
    public class DispatcherTimer
    {
        private readonly SynchronizationContext context = SynchronizationContext.Current ?? new SynchronizationContext();
        private readonly object tickLock = new object();
        private Timer timer;
        private bool enabled;

        public TimeSpan Interval { get; set; }

        public event EventHandler Tick;

        public void Start()
        {
            lock (tickLock)
            {
                timer?.Dispose();
                enabled = true;
                timer = new Timer(_ => context.Post(_ => OnTick(), null), null, Interval, Interval);
            }
        }

        /// <summary>
        /// Returns once a tick that is being handled has ended; no tick follows.
        /// </summary>
        public void Stop()
        {
            lock (tickLock)
            {
                enabled = false;
                timer?.Dispose();
                timer = null;
            }
        }

        private void OnTick()
        {
            lock (tickLock)
            {
                if (enabled)
                {
                    Tick?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
