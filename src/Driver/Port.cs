/*
 * Base class for transports that expect replies. Each sent message arms a 500 ms timer keyed by
 * its MessageID. A matching reply removes the timer; if it elapses first, it is disposed and
 * ResponseTimeout is raised with that ID. All access to the list goes through timerLock, because
 * the timers fire on thread-pool threads.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace Driver
{
    public abstract class Port : ModelBase
    {
        private object timerLock = new object();
        private List<(MessageID, Timer)> timers = new List<(MessageID, Timer)>();

        public event EventHandler<MessageID> ResponseTimeout;

        protected void AddTimer(MessageID id)
        {
            var t = new Timer(500);
            t.Elapsed += Timer_Elapsed;
            t.Start();
            lock (timerLock)
            {
                timers.Add((id, t));
            }
        }

        protected void RemoveTimer(MessageID id)
        {
            lock(timerLock)
            {
                // When several timers are pending for one ID, only the oldest is removed.
                var items = timers.Where(x => x.Item1 == id);
                if(items.Count() > 0)
                {
                    var item = items.First();
                    item.Item2.Dispose();
                    timers.Remove(item);
                }
            }
        }

        protected void ClearTimers()
        {
            lock(timerLock)
            {
                foreach(var t in timers)
                {
                    t.Item2.Dispose();
                }

                timers.Clear();
            }
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Timer timer = sender as Timer;
            MessageID id = MessageID.BOOT_UP;
            bool found = false;
            lock (timerLock)
            {
                var items = timers.Where(x => x.Item2 == timer);
                if(items.Count() > 0)
                {
                    (MessageID,Timer) item = items.First();
                    id = item.Item1;
                    // Disposing on the first Elapsed makes each timer fire once, even though it
                    // auto-resets.
                    timer.Dispose();
                    timers.Remove(item);
                    found = true;
                }
            }

            // Skips timers already removed by a reply or by ClearTimers. The event is raised
            // outside the lock so that handlers cannot block other timer operations.
            if(found)
                ResponseTimeout?.Invoke(this, id);
        }
    }
}
