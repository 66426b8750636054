// Stand-in for the Java.Lang and Java.Util bindings of Mono.Android, which can't be had here: only
// the members the app calls. Timers run on the device stand-in (see Phone).
using System.Collections.Generic;

namespace Java.Lang
{
    public class Object
    {
        private object value;

        public static implicit operator Object(int value)
        {
            return new Object { value = value };
        }

        public static explicit operator int(Object instance)
        {
            return (int)instance.value;
        }
    }
}

namespace Java.Util
{
    public abstract class TimerTask : Java.Lang.Object
    {
        internal System.Threading.Timer Timer;

        public abstract void Run();

        public bool Cancel()
        {
            Timer?.Dispose();
            lock (Android.App.Phone.Tasks)
            {
                return Android.App.Phone.Tasks.Remove(this);
            }
        }
    }

    public class Timer : Java.Lang.Object
    {
        private readonly List<TimerTask> tasks = new List<TimerTask>();

        /// <summary>
        /// Unlike java.util.Timer, which runs its tasks on one background thread and throws when a
        /// task is already scheduled or the timer cancelled, this stub gives each task its own pool
        /// timer and never checks.
        /// </summary>
        public void ScheduleAtFixedRate(TimerTask task, long delay, long period)
        {
            tasks.Add(task);
            lock (Android.App.Phone.Tasks)
            {
                Android.App.Phone.Tasks.Add(task);
            }

            task.Timer = new System.Threading.Timer(_ => Android.App.Phone.RunTask(task), null, delay, period);
        }

        public void Cancel()
        {
            tasks.ForEach(task => task.Cancel());
            tasks.Clear();
        }
    }
}
