// Stand-in for Android.Views, Android.Widget and the Support v4/v7 bindings of Mono.Android, which
// can't be had here: only the members the app calls. Views are built from the app's layouts by
// the phone stand-in (Phone).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public class View : Java.Lang.Object
    {
        private EventHandler click;

        public int Id { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public ViewStates Visibility { get; set; }
        public bool HasOnClickListeners => click != null;

        public event EventHandler Click
        {
            add { click += value; }
            remove { click -= value; }
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)Views().FirstOrDefault(x => x.Id == id);
        }

        public bool PerformClick()
        {
            click?.Invoke(this, EventArgs.Empty);
            return click != null;
        }

        /// <summary>
        /// This view and all below it, depth first.
        /// </summary>
        internal virtual IEnumerable<View> Views()
        {
            yield return this;
        }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();

        internal override IEnumerable<View> Views()
        {
            return base.Views().Concat(Children.SelectMany(x => x.Views()));
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        public View Inflate(int resource, ViewGroup root)
        {
            // Root is ignored: the new view comes back unattached, while Android with a root
            // attaches the view and returns the root.
            return Phone.Inflate(resource);
        }
    }

    public class WindowManagerLayoutParams : Java.Lang.Object
    {
        public int Width { get; set; }

        public int CopyFrom(WindowManagerLayoutParams o)
        {
            Width = o.Width;
            // Only Width is copied and 0 returned; Android copies every field and returns flags of
            // those that changed.
            return 0;
        }
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public class Display : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay => this;

        public void GetMetrics(DisplayMetrics outMetrics)
        {
            outMetrics.WidthPixels = Phone.Width;
        }
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        public string Text { get; set; } = string.Empty;
    }

    public class EditText : TextView
    {
    }

    public class Button : TextView
    {
    }

    public class CheckBox : Button
    {
        public bool Checked { get; set; }
    }

    public class ImageView : View
    {
    }

    public class LinearLayout : ViewGroup
    {
    }

    public class Toolbar : ViewGroup
    {
        public string Title { get; set; }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        /// <summary>
        /// Does nothing here; rows take new data only when the device binds them to print or search
        /// the screen.
        /// </summary>
        public void NotifyDataSetChanged()
        {
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class ArrayAdapter : BaseAdapter
    {
        private readonly IList objects;

        public ArrayAdapter(Context context, int textViewResourceId, IList objects)
        {
            this.objects = objects;
        }

        public override int Count => objects.Count;

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // The row layout id is ignored: each row is a bare TextView, not that layout inflated
            // as on Android.
            var view = convertView as TextView ?? new TextView();
            view.Text = objects[position]?.ToString();
            return view;
        }

        public void SetDropDownViewResource(int resource)
        {
        }
    }

    public class AdapterView : ViewGroup
    {
        private BaseAdapter adapter;
        internal readonly List<View> Rows = new List<View>();

        public BaseAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                Rows.Clear();
            }
        }

        /// <summary>
        /// Binds every row again, handing each position the view it had before, as a list
        /// recycles its rows.
        /// </summary>
        internal List<View> Bind()
        {
            for (var position = 0; position < (adapter?.Count ?? 0); position++)
            {
                var view = adapter.GetView(position, position < Rows.Count ? Rows[position] : null, this);
                if (position < Rows.Count)
                {
                    Rows[position] = view;
                }
                else
                {
                    Rows.Add(view);
                }
            }

            return Rows.Take(adapter?.Count ?? 0).ToList();
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }
    }

    public class ListView : AdapterView
    {
    }

    public class Spinner : AdapterView
    {
        public int SelectedItemPosition { get; private set; }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public void SetSelection(int position)
        {
            SelectedItemPosition = position;
            // Fires at once and even for the position already chosen; Android reports only a
            // change of selection.
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(position));
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class AppCompatTextView : TextView
    {
    }

    public class AppCompatEditText : EditText
    {
    }

    public class AppCompatButton : Button
    {
    }

    public class CardView : ViewGroup
    {
    }
}

namespace Android.Support.V7.App
{
    public class AlertDialog : Android.App.AlertDialog
    {
        public new class Builder : Android.App.AlertDialog.Builder
        {
            public Builder(Context context, int themeResId) : base(context, themeResId)
            {
            }
        }
    }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        /// <summary>
        /// The user allows every permission asked; the answer comes back on the UI thread.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Phone.Post(() =>
            {
                Phone.Granted.UnionWith(permissions);
                activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(x => Content.PM.Permission.Granted).ToArray());
            });
        }
    }
}
