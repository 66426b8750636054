// Stand-in for Android.Content, Android.Runtime, Android.Util and Android.Resource of Mono.Android,
// which can't be had here: only the members the app calls, run by the phone stand-in (Phone).
using System;
using System.Collections.Generic;
using Android.App;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string NotificationService = "notification";

        public Java.Lang.Object GetSystemService(string name)
        {
            // Other names give null here, unlike Android, which also serves names such as the
            // window manager.
            return name == LayoutInflaterService ? new Views.LayoutInflater() : name == NotificationService ? new NotificationManager() : null;
        }

        public void StartService(Intent service)
        {
            Phone.StartService(service);
        }

        public void StartForegroundService(Intent service)
        {
            // Same as StartService here; Android also expects the service to call StartForeground
            // soon after.
            Phone.StartService(service);
        }

        public void SendBroadcast(Intent intent)
        {
            // Only the named component receives it; an intent without one throws on the queue,
            // where Android delivers by action to matching receivers instead.
            Phone.Post(() => ((BroadcastReceiver)Activator.CreateInstance(intent.Component, true)).OnReceive(Application.Context, intent));
        }
    }

    public class Intent : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        internal Type Component { get; }

        public Intent PutExtra(string name, string value)
        {
            Extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            Extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name)
        {
            return Extras.TryGetValue(name, out var value) ? value as string : null;
        }

        public int GetIntExtra(string name, int defaultValue)
        {
            return Extras.TryGetValue(name, out var value) && value is int number ? number : defaultValue;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class DialogClickEventArgs : EventArgs
    {
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        void Apply();
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        KeyboardHidden = 32,
        Orientation = 128,
        ScreenSize = 1024,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
    }
}

namespace Android.Runtime
{
    public static class Extensions
    {
        public static T JavaCast<T>(this Java.Lang.Object instance) where T : class
        {
            return (T)(object)instance;
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
    }
}

namespace Android
{
    public static class Resource
    {
        public static class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleListItemActivated1 = 17367062;
        }
    }
}
