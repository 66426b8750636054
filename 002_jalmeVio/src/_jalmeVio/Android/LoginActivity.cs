/*
 * Shown at launch. When preferences hold both loggedIn and rememberMe as true, it forwards to
 * onboarding without inflating its layout. Otherwise sign-in validates the form, checks
 * connectivity and calls LoginManager, then stores the access token and the rememberMe choice. It
 * then runs a full database sync with that token. Only when the sync returns a sync time are
 * lastsync and loggedIn stored and the user moved on. Shared preferences carry the state other
 * screens read, such as loggedIn and token, and OnResume/OnPause flag isApplicationRunning.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Support.V7.Widget;
using Android.Widget;
using Fed.Android.Services;
using Fed.Constants;
using Fed.Helpers;
using Fed.Managers;
using _jalmeVio.Android.Helpers;

namespace _jalmeVio.Android
{
    /// <summary>
    /// Sign in, then a first full sync; only after both succeed is the user let in. A remembered
    /// session skips the form.
    /// </summary>
    [Activity(Label = "", Theme = "@style/Theme", MainLauncher = true)]
    public class LoginActivity : BaseActivity
    {
        AppCompatEditText txtEmail, txtPassword;
        CheckBox chkRememberMe;
        AppCompatButton btnSignIn;
        ProgressDialog progressDialog;
        ISharedPreferences prefs;
        ISharedPreferencesEditor editor;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            prefs = PreferenceManager.GetDefaultSharedPreferences(this);
            // One editor kept for the activity's life and reused by the lifecycle handlers and
            // sign-in.
            editor = prefs.Edit();
            if (prefs.GetBoolean("loggedIn", false) && prefs.GetBoolean("rememberMe", false))
            {
                // The early return leaves the views and progressDialog unassigned.
                GoOn();
                return;
            }

            SetContentView(Resource.Layout.login);
            txtEmail = FindViewById<AppCompatEditText>(Resource.Id.txtLoginEmail);
            txtPassword = FindViewById<AppCompatEditText>(Resource.Id.txtLoginPassword);
            chkRememberMe = FindViewById<CheckBox>(Resource.Id.chkLoginRememberMe);
            btnSignIn = FindViewById<AppCompatButton>(Resource.Id.btnLoginSignIn);
            progressDialog = new ProgressDialog(this, AlertDialog.ThemeDeviceDefaultLight);
            progressDialog.SetCancelable(false);
            btnSignIn.Click += BtnSignIn_Click;
        }

        protected override void OnResume()
        {
            base.OnResume();
            ActivityHelper.activity = this;
            editor.PutBoolean("isApplicationRunning", true);
            editor.Apply();
        }

        protected override void OnPause()
        {
            base.OnPause();
            editor.PutBoolean("isApplicationRunning", false);
            editor.Apply();
        }

        async void BtnSignIn_Click(object sender, EventArgs e)
        {
            if (ConcurrentClick.IsConcurrentClick(500))
            {
                return;
            }

            // The password is checked only when the email passes, so message holds the first
            // failure's text.
            if (!Validations.EmailValidation(txtEmail.Text, out string message) || !Validations.PasswordValidation(txtPassword.Text, out message))
            {
                ShowAlert(message);
                return;
            }

            // Returns with no alert of its own here.
            if (!await IsOnlineAsync())
            {
                return;
            }

            progressDialog.SetMessage(Messages.signInMessage);
            progressDialog.Show();
            try
            {
                // The email is trimmed but the password is sent exactly as typed.
                var login = await new LoginManager().LoginAsync(txtEmail.Text.Trim(), txtPassword.Text, CancellationTokenSource);
                // A success status with no data still counts as a failed login.
                if (!login.IsSuccess || login.Data == null)
                {
                    // A disabled account says why; any other refusal reads as wrong credentials.
                    ShowAlert(login.StatusCode == 403 && !string.IsNullOrEmpty(login.Message) ? login.Message : Messages.LoginFailMessage);
                    return;
                }

                // The token and rememberMe are saved before the sync, but loggedIn stays false
                // until the sync succeeds, so a failed sync shows the form again on the next
                // launch.
                editor.PutString("token", login.Data.AccessToken);
                editor.PutBoolean("rememberMe", chkRememberMe.Checked);
                editor.Apply();
                progressDialog.SetMessage(Messages.syncingMessage);
                var sync = await SyncHelper.SyncDatabaseAsync(login.Data.AccessToken, true, CancellationTokenSource);
                // The sync result signals success only through a non-empty SyncTime.
                if (string.IsNullOrEmpty(sync.SyncTime))
                {
                    ShowAlert(string.IsNullOrEmpty(sync.ErrorMessage) ? Messages.DataSyncFailedMessage : sync.ErrorMessage);
                    return;
                }

                editor.PutString("lastsync", sync.SyncTime);
                editor.PutBoolean("loggedIn", true);
                editor.Apply();
                GoOn();
            }
            catch (Exception)
            {
                ShowAlert(Messages.LoginFailMessage);
            }
            finally
            {
                // Also runs on the early returns inside the try, so the dialog never stays up.
                progressDialog.Dismiss();
            }
        }

        /// <summary>
        /// Starts the background sync and opens the onboarding screen in place of this one.
        /// </summary>
        void GoOn()
        {
            // StartActivity comes before Finish, and finishing keeps Back from returning to this
            // screen.
            SendBroadcast(new Intent(this, typeof(BackgroundServiceRestarterBroadcast)));
            StartActivity(typeof(OnboardLockActivity));
            Finish();
        }
    }
}
