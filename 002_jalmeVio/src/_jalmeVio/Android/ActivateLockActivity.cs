/*
 * Shows the locks passed in as JSON in the RESULT extra, with counts of active and inactive ones,
 * and closes when Done is pressed. Two flags track the lifecycle: isClicked tells a Done press or
 * first start apart from leaving the app, and isResumed tells whether the Done handler needs
 * re-attaching. Each resume checks the login flag and marks the app as running; a pause not caused
 * by Done marks it not running and raises BackgroundEvent.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Preferences;
using Android.Support.V7.Widget;
using Android.Widget;
using _jalmeVio.Android.Adapter;
using Newtonsoft.Json;
using Fed.Models.ServerResponses;
using _jalmeVio.Android.Helpers;
using Toolbar = Android.Widget.Toolbar;
namespace _jalmeVio.Android
{
    [Activity(Label = "", Theme = "@style/Theme")]
    public class ActivateLockActivity : Activity
    {

        ListView listViewActivatedLock;
        AppCompatButton btnDone;
        AppCompatTextView txtActiveStatus, txtInactiveStatus;
        List<LockModel> _activateLockItem = new List<LockModel>();
        ProgressDialog progressDialog;
        bool isClicked, isResumed;
        ISharedPreferencesEditor editor;
        ISharedPreferences prefs;
        /// <summary>
        /// Raised when the activity goes to or comes back from the background, but not on first
        /// start or after Done.
        /// </summary>
        public static event EventHandler BackgroundEvent;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activate_lock);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            toolbar.Title = "";
            SetActionBar(toolbar);
            Initialize();

            isClicked = true;
            isResumed = false;
        }

        protected override void OnResume()
        {
            base.OnResume();
            ActivityHelper.activity = this;
            // On the first resume Initialize has already attached the handler; later resumes
            // re-attach what OnPause removed.
            if (isResumed)
            {
                btnDone.Click += BtnDone_Click;
            }
            isResumed = true;
            // A background sync that cleared loggedIn sends the user back to login and finishes
            // the whole task.
            if (!prefs.GetBoolean("loggedIn", false))
            {
                editor.PutBoolean("rememberMe", false);
                editor.Apply();
                StartActivity(typeof(LoginActivity));
                FinishAffinity();
            }
            if (!isClicked)
            {
                BackgroundEvent?.Invoke(this, EventArgs.Empty);
            }

            // From here on, a pause not caused by Done counts as going to background.
            isClicked = false;
            editor.PutBoolean("isApplicationRunning", true);
            editor.Apply();
        }

        protected override void OnPause()
        {
            base.OnPause();
            isResumed = true;
            btnDone.Click -= BtnDone_Click;
            if (!isClicked)
            {
                editor.PutBoolean("isApplicationRunning", false);
                editor.Apply();
                BackgroundEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        void Initialize()
        {
            prefs = PreferenceManager.GetDefaultSharedPreferences(this);
            editor = prefs.Edit();
            if (progressDialog == null)
            {
                progressDialog = new ProgressDialog(this, AlertDialog.ThemeDeviceDefaultLight);
            }
            try
            {
                // If the extra is missing or does not parse, the exception is ignored and the list
                // keeps its previous contents, empty on first creation, so the counts read 0.
                _activateLockItem = JsonConvert.DeserializeObject<List<LockModel>>(Intent.GetStringExtra("RESULT"));
            }
            catch (Exception)
            {

            }
            listViewActivatedLock = FindViewById<ListView>(Resource.Id.listViewUserActivateLock);
            btnDone = FindViewById<AppCompatButton>(Resource.Id.btnActivateLockDone);
            txtActiveStatus = FindViewById<AppCompatTextView>(Resource.Id.txtActivateLockActiveStatus);
            txtInactiveStatus = FindViewById<AppCompatTextView>(Resource.Id.txtActivateLockDeactiveStatus);
            listViewActivatedLock.Adapter = new ActivateLockAdapter(this, _activateLockItem);
            // A count gets the singular label only when it is exactly one, e.g. 1 gives "1 Active
            // Lock" and 3 gives "3 Active Locks".
            txtActiveStatus.Text = _activateLockItem.FindAll(x => x.Active == true).Count + (_activateLockItem.FindAll(x => x.Active == true).Count == 1 ? " Active Lock" : " Active Locks");
            txtInactiveStatus.Text = _activateLockItem.FindAll(x => x.Active == false).Count + (_activateLockItem.FindAll(x => x.Active == false).Count == 1 ? " Inactive Lock" : " Inactive Locks");


            // The listener check stops a second subscription when the button already has one.
            if (!btnDone.HasOnClickListeners)
            {
                btnDone.Click += BtnDone_Click;
            }
        }

        void BtnDone_Click(object sender, EventArgs e)
        {
            // Setting the flag before Finish keeps OnPause from treating this exit as going to
            // background.
            isClicked = true;
            Finish();
        }
        public override void OnConfigurationChanged(global::Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            SetContentView(Resource.Layout.activate_lock);
            // Initialize attaches the handler to the new button, so the next resume must not add
            // it again.
            isResumed = false;
            Initialize();
        }

    }
}
