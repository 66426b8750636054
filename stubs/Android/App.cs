// Stand-in for Android.App, Android.OS and Android.Preferences of Mono.Android, which can't be had
// here: only the members the app calls, run by the phone stand-in (Phone).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
    }

    public enum StartCommandFlags
    {
    }

    public enum StartCommandResult
    {
        NotSticky = 2,
        Sticky = 1,
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        private View content;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal bool Resumed;

        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }
        public IWindowManager WindowManager { get; } = new Display();
        internal View Content => content;

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnResume()
        {
        }

        protected internal virtual void OnPause()
        {
        }

        protected internal virtual void OnDestroy()
        {
        }

        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnConfigurationChanged(Content.Res.Configuration newConfig)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public void SetContentView(int layoutResID)
        {
            content = Phone.Inflate(layoutResID);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return content?.FindViewById<T>(id);
        }

        public void SetActionBar(Widget.Toolbar toolbar)
        {
        }

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }

        public void StartActivity(Intent intent)
        {
            Phone.Launch(intent, null, -1);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Phone.Launch(intent, this, requestCode);
        }

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void Finish()
        {
            if (!IsFinishing)
            {
                IsFinishing = true;
                Phone.Post(() => Phone.Remove(this));
            }
        }

        /// <summary>
        /// Finishes this activity and every one below it in the task.
        /// </summary>
        public void FinishAffinity()
        {
            Phone.Activities.Take(Phone.Activities.IndexOf(this) + 1).ToList().ForEach(x => x.Finish());
        }

        public void RunOnUiThread(Action action)
        {
            Phone.RunOnUiThread(action);
        }

        public Permission CheckSelfPermission(string permission)
        {
            return Phone.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
        }
    }

    public abstract class Service : Context
    {
        public abstract IBinder OnBind(Intent intent);

        public virtual void OnCreate()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public virtual void OnDestroy()
        {
        }

        /// <summary>
        /// Does nothing here; on Android it shows the notification and makes the service a
        /// foreground service.
        /// </summary>
        public void StartForeground(int id, Notification notification)
        {
        }
    }

    public class Notification : Java.Lang.Object
    {
        public class Builder
        {
            public Builder(Context context, string channelId)
            {
            }

            public Builder SetContentTitle(string title)
            {
                return this;
            }

            public Notification Build()
            {
                return new Notification();
            }
        }
    }

    public enum NotificationImportance
    {
        Low = 2,
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public void CreateNotificationChannel(NotificationChannel channel)
        {
        }
    }

    public class Dialog : Java.Lang.Object
    {
        public Window Window { get; } = new Window();
        public bool IsShowing => Phone.Dialogs.Contains(this);
        internal bool Cancelable = true;

        public void Show()
        {
            if (!IsShowing)
            {
                Phone.Dialogs.Add(this);
            }
        }

        public void Dismiss()
        {
            Phone.Dialogs.Remove(this);
        }

        public void SetCancelable(bool flag)
        {
            Cancelable = flag;
        }
    }

    public class AlertDialog : Dialog
    {
        public const int ThemeDeviceDefaultLight = 5;
        internal string Message;
        internal readonly List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> Buttons = new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

        public void SetMessage(string message)
        {
            Message = message;
        }

        public class Builder
        {
            private readonly AlertDialog dialog = new AlertDialog();

            public Builder(Context context, int themeResId)
            {
            }

            public Builder SetMessage(string message)
            {
                dialog.Message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler));
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                // Stored in the same list as a positive button, unlike Android, where a dialog's
                // positive and negative buttons are separate.
                return SetPositiveButton(text, handler);
            }

            public AlertDialog Create()
            {
                return dialog;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context, int theme)
        {
        }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public interface IBinder
    {
    }

    public enum BuildVersionCodes
    {
        O = 26,
        P = 28,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at 28 here, so every check against O passes; on Android it reports the
            /// device's API level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }
}

namespace Android.Preferences
{
    /// <summary>
    /// Default preferences kept as Android keeps them: an XML map in the app's personal folder.
    /// </summary>
    public static class PreferenceManager
    {
        internal static Preferences Default;

        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            return Default ?? (Default = new Preferences());
        }

        internal class Preferences : ISharedPreferences, ISharedPreferencesEditor
        {
            private readonly string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), "shared_prefs", "default_preferences.xml");
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public Preferences()
            {
                if (File.Exists(file))
                {
                    foreach (var element in XDocument.Load(file).Root.Elements())
                    {
                        values[(string)element.Attribute("name")] = element.Name == "boolean" ? (bool)element.Attribute("value") : (object)element.Value;
                    }
                }
            }

            public string GetString(string key, string defValue)
            {
                lock (values)
                {
                    return values.TryGetValue(key, out var value) && value is string text ? text : defValue;
                }
            }

            public bool GetBoolean(string key, bool defValue)
            {
                lock (values)
                {
                    // A stored value of another type gives defValue here, unlike Android, which
                    // throws ClassCastException.
                    return values.TryGetValue(key, out var value) && value is bool flag ? flag : defValue;
                }
            }

            public ISharedPreferencesEditor Edit()
            {
                // Returns the preferences themselves, so a Put is visible to Get before Apply;
                // Android stages edits until Apply or Commit.
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                lock (values)
                {
                    values[key] = value;
                }

                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value)
            {
                lock (values)
                {
                    values[key] = value;
                }

                return this;
            }

            public void Apply()
            {
                lock (values)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    // Writes the file synchronously inside the lock, while Android's Apply updates
                    // memory at once and writes to disk in the background.
                    new XElement("map", values.Select(x => x.Value is bool
                        ? new XElement("boolean", new XAttribute("name", x.Key), new XAttribute("value", x.Value))
                        : new XElement("string", new XAttribute("name", x.Key), x.Value))).Save(file);
                }
            }
        }
    }
}
