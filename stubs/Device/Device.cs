// Device stand-in: plays the phone the app runs on, as no Android device can be had here. It
// starts the app's launcher activity, then takes one command a line and prints the screen after
// each: the top activity, its views that have an id, list rows, and the dialogs that show.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Device
{
    public class Device
    {
        private static readonly TimeSpan limit = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan fingerPause = TimeSpan.FromMilliseconds(600);
        private static DateTime lastTap;
        private readonly Assembly app = typeof(_jalmeVio.Android.Resource).Assembly;
        private bool idle;

        /// <summary>
        /// A new start of the app: nothing of a running app is kept but its files.
        /// </summary>
        public Device()
        {
            Phone.Reset(typeof(_jalmeVio.Android.Resource));
            var launcher = app.GetTypes().First(x => x.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Phone.Launch(new Intent(Application.Context, launcher), null, -1);
            idle = Phone.RunUntilIdle(limit);
        }

        public static void Main(string[] args)
        {
            var device = new Device();
            Console.Write(device.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0)
                {
                    Console.WriteLine("> " + line.Trim());
                    Console.Write(device.Run(line.Trim()));
                }
            }
        }

        /// <summary>
        /// Carries out one command, lets the app finish what it started, and returns the screen.
        /// </summary>
        public string Run(string command)
        {
            var words = command.Split(' ', 3);
            string refusal = null;
            if (words[0] == "tick")
            {
                List<Java.Util.TimerTask> tasks;
                lock (Phone.Tasks)
                {
                    tasks = Phone.Tasks.ToList();
                }

                // Unlike java.util.Timer, which keeps each task's delay and period, every tick
                // runs each task in Phone.Tasks once, however long it has waited.
                tasks.ForEach(Phone.RunTask);
            }
            else
            {
                // Taps come no faster than a finger's, which the app's double-tap guard expects.
                if (words[0] == "tap" && DateTime.UtcNow - lastTap < fingerPause)
                {
                    System.Threading.Thread.Sleep(fingerPause - (DateTime.UtcNow - lastTap));
                }

                lastTap = words[0] == "tap" ? DateTime.UtcNow : lastTap;
                Phone.Post(() => refusal = Do(words));
            }

            idle = Phone.RunUntilIdle(limit);
            return (refusal == null ? string.Empty : "! " + refusal + "\n") + Screen();
        }

        private string Do(string[] words)
        {
            var argument = words.Length > 1 ? words[1] : string.Empty;
            var rest = words.Length > 2 ? words[2] : string.Empty;
            var dialog = Phone.Dialogs.LastOrDefault();
            switch (words[0])
            {
                case "start":
                    var type = app.GetTypes().FirstOrDefault(x => x.Name == argument && typeof(Activity).IsAssignableFrom(x));
                    if (type == null)
                    {
                        return "no activity " + argument;
                    }

                    var intent = new Intent(Application.Context, type);
                    foreach (Match extra in Regex.Matches(rest, @"(\w+)=(.*?)(?=\s+\w+=|$)"))
                    {
                        var value = extra.Groups[2].Value;
                        if (int.TryParse(value, out var number))
                        {
                            intent.PutExtra(extra.Groups[1].Value, number);
                        }
                        else
                        {
                            intent.PutExtra(extra.Groups[1].Value, value);
                        }
                    }

                    Phone.Launch(intent, null, -1);
                    return null;
                case "back":
                    if (dialog == null)
                    {
                        Phone.Top?.OnBackPressed();
                    }
                    else if (dialog.Cancelable)
                    {
                        dialog.Dismiss();
                    }

                    return null;
                case "rotate":
                    Phone.Rotate();
                    return null;
                case "dialog":
                    var button = (dialog as AlertDialog)?.Buttons.FirstOrDefault(x => string.Equals(x.Key, (argument + " " + rest).Trim(), StringComparison.OrdinalIgnoreCase));
                    if (button?.Key == null)
                    {
                        return "no dialog button " + argument;
                    }

                    button.Value.Value?.Invoke(dialog, new DialogClickEventArgs());
                    dialog.Dismiss();
                    return null;
            }

            if (dialog != null)
            {
                return "a dialog is in the way";
            }

            var view = FindView(argument, words[0] == "tap" && int.TryParse(rest, out var row) ? row : -1);
            switch (words[0])
            {
                case "type" when view is EditText field:
                    field.Text = rest;
                    return null;
                case "tap" when view != null:
                case "check" when view is CheckBox:
                    // Android's CheckBox toggles itself inside PerformClick; the stub view
                    // doesn't, so the toggle happens here, before the click handlers see it.
                    if (view is CheckBox box)
                    {
                        box.Checked = !box.Checked;
                    }

                    view.PerformClick();
                    return null;
                case "pick" when view is Spinner spinner && int.TryParse(rest, out var position) && position >= 0 && position < spinner.Adapter.Count:
                    spinner.SetSelection(position);
                    return null;
                case "type":
                case "tap":
                case "check":
                case "pick":
                    return "no such view or value: " + argument + " " + rest;
                default:
                    return "commands: start <Activity> [KEY=value ...], type <id> <text>, tap <id> [row], pick <id> <position>, check <id>, dialog <button>, back, rotate, tick";
            }
        }

        /// <summary>
        /// The shown view with that id on the top activity, or inside row `row` of one of its lists.
        /// </summary>
        private View FindView(string name, int row)
        {
            var id = Phone.Resource.GetNestedType("Id").GetField(name)?.GetValue(null) as int?;
            var shown = Shown(Phone.Top?.Content).ToList();
            if (row < 0)
            {
                return shown.FirstOrDefault(x => x.Id == id);
            }

            return shown.OfType<ListView>().Select(x => x.Bind()).Where(x => row < x.Count)
                .SelectMany(x => Shown(x[row])).FirstOrDefault(x => x.Id == id);
        }

        private static IEnumerable<View> Shown(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                return Enumerable.Empty<View>();
            }

            return new[] { view }.Concat((view as ViewGroup)?.Children.SelectMany(Shown) ?? Enumerable.Empty<View>());
        }

        public string Screen()
        {
            var screen = new StringBuilder();
            screen.AppendLine("[" + (Phone.Top?.GetType().Name ?? "no activity: the app is closed") + "]");
            foreach (var view in Shown(Phone.Top?.Content).Where(x => x.Id != 0))
            {
                screen.AppendLine(Describe(view));
                if (view is ListView list)
                {
                    var rows = list.Bind();
                    for (var position = 0; position < rows.Count; position++)
                    {
                        screen.AppendLine("  [" + position + "] " + string.Join(" | ", Shown(rows[position]).Where(x => x.Id != 0).Select(Describe)));
                    }
                }
            }

            foreach (var dialog in Phone.Dialogs.OfType<AlertDialog>())
            {
                screen.AppendLine((dialog is ProgressDialog ? "(progress) " : "(dialog) ") + dialog.Message + string.Concat(dialog.Buttons.Select(x => " [" + x.Key + "]")));
            }

            foreach (var crash in Phone.Crashes)
            {
                // Android ends the process on an uncaught exception; here it is only printed, then
                // forgotten, and the app keeps running.
                screen.AppendLine("FATAL EXCEPTION: " + crash.GetBaseException().GetType().Name + ": " + crash.GetBaseException().Message);
            }

            Phone.Crashes.Clear();
            if (!idle)
            {
                screen.AppendLine("(still busy after " + limit.TotalSeconds + " s)");
            }

            return screen.ToString();
        }

        private static string Describe(View view)
        {
            var name = Phone.Name("Id", view.Id);
            switch (view)
            {
                case CheckBox box:
                    return name + ": [" + (box.Checked ? "x" : " ") + "] " + box.Text;
                case TextView text:
                    return name + ": " + text.Text;
                case Toolbar toolbar:
                    return name + ": " + toolbar.Title;
                case Spinner spinner:
                    return name + ": " + string.Join(" | ", Enumerable.Range(0, spinner.Adapter?.Count ?? 0)
                        .Select(x => (x == spinner.SelectedItemPosition ? "*" : string.Empty) + (spinner.Adapter.GetView(x, null, spinner) as TextView)?.Text));
                default:
                    return name;
            }
        }
    }
}
