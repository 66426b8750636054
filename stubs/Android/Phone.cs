// Stand-in for the parts of an Android phone that the app runs on: the UI thread's queue, the
// activity stack and its lifecycle calls, dialogs, services, timers, permissions and the layout
// inflater. The device stand-in (stubs/Device) drives it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    internal static class Phone
    {
        private static readonly Queue<Action> queue = new Queue<Action>();
        private static int pending;

        internal static readonly List<Java.Util.TimerTask> Tasks = new List<Java.Util.TimerTask>();
        internal static readonly List<Activity> Activities = new List<Activity>();
        internal static readonly List<Dialog> Dialogs = new List<Dialog>();
        internal static readonly List<Exception> Crashes = new List<Exception>();
        internal static readonly Dictionary<Type, Service> Services = new Dictionary<Type, Service>();
        internal static readonly HashSet<string> Granted = new HashSet<string>();
        internal static SynchronizationContext UiContext = new PhoneContext(true);
        internal static Thread UiThread;
        internal static Type Resource;
        internal static int Width = 1080;

        internal static Activity Top => Activities.LastOrDefault();

        /// <summary>
        /// Forgets everything a running app holds, as a new process would; files stay.
        /// </summary>
        internal static void Reset(Type resource)
        {
            lock (Tasks)
            {
                Tasks.ToList().ForEach(task => task.Cancel());
            }

            lock (queue)
            {
                queue.Clear();
                pending = 0;
            }

            Activities.Clear();
            Dialogs.Clear();
            Crashes.Clear();
            Services.Clear();
            Granted.Clear();
            Preferences.PreferenceManager.Default = null;
            Width = 1080;
            Resource = resource;
            UiThread = Thread.CurrentThread;
        }

        internal static void Post(Action action)
        {
            lock (queue)
            {
                queue.Enqueue(action);
                Monitor.PulseAll(queue);
            }
        }

        private static void Count(int change)
        {
            lock (queue)
            {
                pending += change;
                Monitor.PulseAll(queue);
            }
        }

        /// <summary>
        /// Runs the UI queue until it is empty and no async work of the app is pending; false when
        /// the time runs out first.
        /// </summary>
        internal static bool RunUntilIdle(TimeSpan limit)
        {
            var deadline = DateTime.UtcNow + limit;
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(UiContext);
            try
            {
                while (true)
                {
                    Action next;
                    lock (queue)
                    {
                        while (queue.Count == 0)
                        {
                            var left = deadline - DateTime.UtcNow;
                            if (pending == 0 || left <= TimeSpan.Zero)
                            {
                                return pending == 0;
                            }

                            Monitor.Wait(queue, left);
                        }

                        next = queue.Dequeue();
                    }

                    try
                    {
                        next();
                    }
                    catch (Exception exception)
                    {
                        Crashes.Add(exception);
                    }
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>
        /// Runs a timer task as the timer's own thread does: off the UI thread, its async work
        /// counted as pending.
        /// </summary>
        internal static void RunTask(Java.Util.TimerTask task)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new PhoneContext(false));
            try
            {
                task.Run();
            }
            catch (Exception exception)
            {
                Post(() => Crashes.Add(exception));
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        internal static void RunOnUiThread(Action action)
        {
            if (Thread.CurrentThread == UiThread && SynchronizationContext.Current == UiContext)
            {
                action();
            }
            else
            {
                Post(action);
            }
        }

        internal static void Launch(Intent intent, Activity caller, int requestCode)
        {
            Post(() =>
            {
                Pause(Top);
                var activity = (Activity)Activator.CreateInstance(intent.Component);
                activity.Intent = intent;
                activity.Caller = caller;
                activity.RequestCode = requestCode;
                Activities.Add(activity);
                Create(activity, null);
            });
        }

        private static void Create(Activity activity, Bundle state)
        {
            activity.OnCreate(state);
            if (!activity.IsFinishing && activity == Top)
            {
                Resume(activity);
            }
        }

        private static void Resume(Activity activity)
        {
            activity.Resumed = true;
            activity.OnResume();
        }

        private static void Pause(Activity activity)
        {
            if (activity != null && activity.Resumed)
            {
                activity.Resumed = false;
                activity.OnPause();
            }
        }

        internal static void Remove(Activity activity)
        {
            var wasTop = activity == Top;
            if (!Activities.Contains(activity))
            {
                return;
            }

            Pause(activity);
            Activities.Remove(activity);
            activity.OnDestroy();
            if (activity.RequestCode >= 0 && Activities.Contains(activity.Caller))
            {
                // Here the caller hears the result after the finished activity's OnDestroy;
                // Android delivers it first and destroys the finished activity later.
                activity.Caller.OnActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
            }

            if (wasTop && Top != null && !Top.IsFinishing)
            {
                Resume(Top);
            }
        }

        /// <summary>
        /// Turns the phone: an activity that handles orientation itself is told, any other is
        /// recreated with its intent.
        /// </summary>
        internal static void Rotate()
        {
            Width = Width == 1080 ? 1920 : 1080;
            var activity = Top;
            if (activity == null)
            {
                return;
            }

            if ((activity.GetType().GetCustomAttribute<ActivityAttribute>()?.ConfigurationChanges ?? 0).HasFlag(ConfigChanges.Orientation))
            {
                activity.OnConfigurationChanged(new Content.Res.Configuration());
                return;
            }

            Pause(activity);
            activity.OnDestroy();
            var recreated = (Activity)Activator.CreateInstance(activity.GetType());
            recreated.Intent = activity.Intent;
            recreated.Caller = activity.Caller;
            recreated.RequestCode = activity.RequestCode;
            Activities[Activities.IndexOf(activity)] = recreated;
            // The new activity gets an empty Bundle here, where Android passes what
            // OnSaveInstanceState wrote in the old one.
            Create(recreated, new Bundle());
        }

        internal static void StartService(Intent intent)
        {
            Post(() =>
            {
                if (!Services.TryGetValue(intent.Component, out var service))
                {
                    service = Services[intent.Component] = (Service)Activator.CreateInstance(intent.Component, true);
                    service.OnCreate();
                }

                // The start id is the count of running services here; Android gives each start
                // request of a service its own rising id.
                service.OnStartCommand(intent, 0, Services.Count);
            });
        }

        internal static int Value(string group, string name)
        {
            return (int)Resource.GetNestedType(group).GetField(name).GetValue(null);
        }

        internal static string Name(string group, int value)
        {
            return Resource.GetNestedType(group).GetFields().FirstOrDefault(x => (int)x.GetValue(null) == value)?.Name;
        }

        /// <summary>
        /// Builds the views of an app layout: the element's name picks the view type, android:id
        /// maps through Resource.Id, android:text and android:visibility set the view.
        /// </summary>
        internal static View Inflate(int layout)
        {
            var name = Name("Layout", layout) ?? throw new ArgumentException("no layout " + layout);
            using (var stream = Resource.Assembly.GetManifestResourceStream("layout/" + name + ".xml"))
            {
                return Build(XDocument.Load(stream).Root);
            }
        }

        private static View Build(XElement element)
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var typeName = element.Name.LocalName.Split('.').Last();
            var type = typeof(View).Assembly.GetTypes().First(x => x.Name == typeName && typeof(View).IsAssignableFrom(x));
            var view = (View)Activator.CreateInstance(type);
            var id = (string)element.Attribute(android + "id");
            if (id != null)
            {
                view.Id = Value("Id", id.Split('/').Last());
            }

            if (view is Widget.TextView text)
            {
                text.Text = (string)element.Attribute(android + "text") ?? string.Empty;
            }

            if ((string)element.Attribute(android + "visibility") == "gone")
            {
                view.Visibility = ViewStates.Gone;
            }

            foreach (var child in element.Elements())
            {
                ((ViewGroup)view).Children.Add(Build(child));
            }

            return view;
        }

        private class PhoneContext : SynchronizationContext
        {
            private readonly bool ui;

            public PhoneContext(bool ui)
            {
                this.ui = ui;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                if (ui)
                {
                    Phone.Post(() => d(state));
                }
                else
                {
                    base.Post(d, state);
                }
            }

            public override void OperationStarted()
            {
                Count(1);
            }

            public override void OperationCompleted()
            {
                Count(-1);
            }
        }
    }
}
