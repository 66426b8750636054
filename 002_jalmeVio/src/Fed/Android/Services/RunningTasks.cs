/*
 * Runs one database sync per timer tick with the saved token and turns the result into login state
 * in shared preferences. A non-empty error message clears the login flags, and while the app is in
 * front it also shows an account-disabled dialog on the activity that last resumed, whose Ok
 * button sends the user to login. A successful sync that returns a sync time stores it as the last
 * sync.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Fed.Helpers;
using Java.Util;
using _jalmeVio.Android;
using _jalmeVio.Android.Helpers;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace Fed.Android.Services
{
    class RunningTasks : TimerTask
    {
        public int counter = 0;
        /// <summary>
        /// Set on each Run; the button callback in ShowDialog writes through the same editor.
        /// </summary>
        ISharedPreferences prefs;
        ISharedPreferencesEditor editor;
        AlertDialog.Builder builder;
        public override async void Run()
        {
            try
            {
                prefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
                editor = prefs.Edit();
                var syncResult = await SyncHelper.SyncDatabaseAsync(prefs.GetString("token", string.Empty));

                // Activities set isApplicationRunning true in OnResume and false when going to
                // background, so the dialog appears only while one is in front; RunOnUiThread is
                // needed because Run executes on the timer's thread.
                if (prefs.GetBoolean("isApplicationRunning", false) && !string.IsNullOrEmpty(syncResult.ErrorMessage))
                {
                    ActivityHelper.activity.RunOnUiThread(() =>
                    {
                        ShowDialog(ActivityHelper.activity);
                    });
                }

                // The flags are cleared even when no dialog is shown, so the next activity to
                // resume sees loggedIn false and goes to login.
                if (!string.IsNullOrEmpty(syncResult.ErrorMessage))
                {
                    editor.PutBoolean("loggedIn", false);
                    editor.PutBoolean("rememberMe", false);
                    editor.Apply();
                }
                else
                if (!string.IsNullOrEmpty(syncResult.SyncTime))
                {
                    editor.PutString("lastsync", syncResult.SyncTime);
                    editor.Apply();
                }
            }
            catch (Exception)
            {
            }
        }

        void ShowDialog(Activity activity)
        {
            builder = new AlertDialog.Builder(activity, Resource.Style.AlertDialogTheme);
            builder.SetMessage("Your account is disabled. If you believe this to be an error, contact your company's administrator.");
            builder.SetPositiveButton("Ok", (a, b) =>
            {
                editor.PutBoolean("loggedIn", false);
                editor.Apply();
                activity.StartActivity(typeof(LoginActivity));
                activity.FinishAffinity();
            });

            var dialog = builder.Create();
            dialog.Show();
            DisplayMetrics displayMetrics = new DisplayMetrics();
            activity.WindowManager.DefaultDisplay.GetMetrics(displayMetrics);
            int width = displayMetrics.WidthPixels;
            WindowManagerLayoutParams windowManagerLayoutParams = new WindowManagerLayoutParams();
            windowManagerLayoutParams.CopyFrom(dialog.Window.Attributes);
            // The dialog takes 90% of the screen width, e.g. 1080 px gives 972.
            windowManagerLayoutParams.Width = (int)(width * 0.9);
            dialog.Window.Attributes = windowManagerLayoutParams;
        }
    }
}
