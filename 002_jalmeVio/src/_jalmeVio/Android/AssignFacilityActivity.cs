/*
 * Lets the user pick a facility for a lock, given by serial code and current facility ID in the
 * intent, and returns the choice to the calling activity. Facility names and IDs from the local
 * repository sit in two parallel lists behind a spinner, with a Select placeholder at index 0.
 * Done validates the choice and sets an Ok result; Back and Cancel both go back. Login checks,
 * isApplicationRunning and BackgroundEvent follow the same lifecycle pattern as the lock list
 * screen, and configuration changes are handled in place without recreating the activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Preferences;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Fed.Models.ServerResponses;
using _jalmeVio.Android.Helpers;

namespace _jalmeVio.Android
{
    [Activity(Label = "", Theme = "@style/Theme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden)]
    public class AssignFacilityActivity : Activity
    {
        ImageView btnBack;
        AppCompatButton btnDone, btnCancel;
        AppCompatTextView txtSerialCode;
        Spinner spinnerFacility;
        ISharedPreferences prefs;
        ISharedPreferencesEditor editor;
        /// <summary>
        /// Parallel to facilityNameList: the spinner position indexes both, so entries must be
        /// added to the two lists in step.
        /// </summary>
        List<int> facilityIdList;
        /// <summary>
        /// isClicked is true only from OnCreate until the first OnResume, so the first resume
        /// raises no BackgroundEvent; every later pause and resume does.
        /// </summary>
        bool isClicked, isResumed;
        WindowManagerLayoutParams windowManagerLayoutParams;
        DisplayMetrics displayMetrics;
        AlertDialog.Builder builder;
        AlertDialog alertDialog;
        int width;
        List<string> facilityNameList;
        public static event EventHandler BackgroundEvent;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.assign_facility);
            Initialize();
            isClicked = true;
            isResumed = false;
        }

        protected override void OnPause()
        {
            base.OnPause();
            isResumed = true;
            // Handlers removed here are re-attached in OnResume once isResumed is true, so each
            // button holds one subscription while in front.
            btnDone.Click -= BtnDone_Click;
            btnBack.Click -= BtnBack_Click;
            btnCancel.Click -= BtnBack_Click;
            if (!isClicked)
            {
                editor.PutBoolean("isApplicationRunning", false);
                editor.Apply();
                BackgroundEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            ActivityHelper.activity = this;
            if (isResumed)
            {
                btnDone.Click += BtnDone_Click;
                btnBack.Click += BtnBack_Click;
                btnCancel.Click += BtnBack_Click;
            }
            isResumed = true;
            // When a background sync has cleared loggedIn, the user is sent to login and the task
            // is finished.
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

            isClicked = false;
            editor.PutBoolean("isApplicationRunning", true);
            editor.Apply();
        }

        void Initialize()
        {
            windowManagerLayoutParams = new WindowManagerLayoutParams();
            btnBack = FindViewById<ImageView>(Resource.Id.viewLockInfoBack);
            btnDone = FindViewById<AppCompatButton>(Resource.Id.btnLockInfoChangeFacilityDone);
            btnCancel = FindViewById<AppCompatButton>(Resource.Id.btnLockInfoChangeFacilityCancel);
            txtSerialCode = FindViewById<AppCompatTextView>(Resource.Id.txtLockInfoChangeFacilityLockSerialCode);
            spinnerFacility = FindViewById<Spinner>(Resource.Id.spinnerLockInfoChangeFacilityList);
            prefs = PreferenceManager.GetDefaultSharedPreferences(this);
            displayMetrics = new DisplayMetrics();
            editor = prefs.Edit();
            facilityNameList = new List<string>();
            facilityIdList = new List<int>();
            // Index 0 is the placeholder with ID 0, which ValidateFacility rejects.
            facilityNameList.Add("Select");
            facilityIdList.Add(0);
            // Ordering by ID keeps the spinner order the same between loads, which lets
            // OnConfigurationChanged restore a selection by position.
            var list = SQL.Repository.Find<Facility>(x => true).OrderBy(x => x.FacilityID);
            // With no facilities, an "N/A" entry with ID 0 sits at index 1.
            if (list.Count() == 0)
            {
                facilityNameList.Add("N/A");
                facilityIdList.Add(0);
            }
            foreach (var item in list)
            {
                facilityNameList.Add(item.FacilityName);
                facilityIdList.Add(item.FacilityID);
            }

            var adapter = new ArrayAdapter(this, global::Android.Resource.Layout.SimpleListItem1, facilityNameList);
            adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleListItemActivated1);
            spinnerFacility.Adapter = adapter;
            // Picks the first index whose ID matches FACILITY_ID; a missing extra or an unknown ID
            // leaves the placeholder. E.g. facilities 4 and 7 give IDs [0, 4, 7], and FACILITY_ID
            // 7 selects position 2.
            int position = 0;
            int facilityID = Intent.GetIntExtra("FACILITY_ID", 0);
            for (int i = 0; i < facilityIdList.Count; i++)
            {
                if (facilityIdList[i] == facilityID)
                {
                    position = i;
                    break;
                }
            }
            spinnerFacility.SetSelection(position);
            spinnerFacility.ItemSelected += SpinnerFacility_ItemSelected;

            txtSerialCode.Text = Intent.GetStringExtra("SERIAL_CODE");
            if (!btnDone.HasOnClickListeners)
            {
                btnDone.Click += BtnDone_Click;
            }
            if (!btnBack.HasOnClickListeners)
            {
                btnBack.Click += BtnBack_Click;
            }
            if (!btnCancel.HasOnClickListeners)
                btnCancel.Click += BtnBack_Click;
        }
        void SpinnerFacility_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {

        }
        void BtnDone_Click(object sender, EventArgs e)
        {
            if (ValidateFacility())
            {
                Intent intent = new Intent();
                intent.PutExtra("SERIAL_CODE", txtSerialCode.Text);
                // The spinner position is mapped back to a facility ID through facilityIdList.
                intent.PutExtra("FACILITY_ID", facilityIdList[spinnerFacility.SelectedItemPosition]);
                // ITEM_POSITION is echoed from the incoming intent, defaulting to 0.
                intent.PutExtra("ITEM_POSITION", Intent.GetIntExtra("ITEM_POSITION", 0));
                SetResult(Result.Ok, intent);
                Finish();
            }
        }

        bool ValidateFacility()
        {
            // Only the placeholder position is rejected; the alert is sized after Show, once its
            // window attributes exist, to 90% of the screen width, e.g. 720 px gives 648.
            if (spinnerFacility.SelectedItemPosition == 0)
            {
                builder = new AlertDialog.Builder(this, Resource.Style.AlertDialogTheme);
                builder.SetMessage("You need to select a facility before proceeding.");
                // The handler does nothing beyond the dialog's own dismissal, so the screen stays
                // open for another choice.
                builder.SetPositiveButton("Ok", (a, b) =>
                {
                    return;
                });
                alertDialog = builder.Create();
                alertDialog.Show();
                WindowManager.DefaultDisplay.GetMetrics(displayMetrics);
                int width = displayMetrics.WidthPixels;
                windowManagerLayoutParams.CopyFrom(alertDialog.Window.Attributes);
                windowManagerLayoutParams.Width = (int)(width * 0.9);
                alertDialog.Window.Attributes = windowManagerLayoutParams;
                return false;
            }
            return true;
        }
        void BtnBack_Click(object sender, EventArgs e)
        {
            // Both buttons leave through the normal back path, so no Ok result is set.
            OnBackPressed();
        }

        public override void OnConfigurationChanged(global::Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Initialize builds fresh views and reloads facilities; the selection made before the
            // change is put back on the new spinner.
            var selectedPosition = spinnerFacility.SelectedItemPosition;
            SetContentView(Resource.Layout.assign_facility);
            isResumed = false;
            Initialize();
            spinnerFacility.SetSelection(selectedPosition);

            // The activity is not recreated on rotation because of its ConfigurationChanges, so an
            // open alert survives and is resized to 90% of the new width.
            if (alertDialog != null && alertDialog.IsShowing)
            {
                WindowManager.DefaultDisplay.GetMetrics(displayMetrics);
                width = displayMetrics.WidthPixels;
                windowManagerLayoutParams.CopyFrom(alertDialog.Window.Attributes);
                windowManagerLayoutParams.Width = (int)(width * 0.9);
                alertDialog.Window.Attributes = windowManagerLayoutParams;
            }
        }

    }
}
