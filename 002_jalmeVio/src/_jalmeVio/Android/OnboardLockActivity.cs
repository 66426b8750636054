/*
 * Keeps an in-memory list of OnboardLock entries that the adapter renders, and the list lasts only
 * as long as this activity. Adding a code validates it locally and then goes through
 * AssignFacilityActivity with StartActivityForResult. OnActivityResult appends a new entry, or for
 * an edit updates the facility at the position carried back in the intent. Activate sends the
 * whole list with the stored token to SerialManager. On success it clears the list and hands the
 * returned locks to ActivateLockActivity as JSON. OnResume sends the user back to login whenever
 * loggedIn is false.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Fed.Constants;
using Fed.Helpers;
using Fed.Managers;
using Fed.Models.ServerResponses;
using Newtonsoft.Json;
using _jalmeVio.Android.Adapter;
using _jalmeVio.Android.Helpers;

namespace _jalmeVio.Android
{
    /// <summary>
    /// Collects serial codes, each with a facility from AssignFacilityActivity, and onboards them
    /// in one request; the answer opens ActivateLockActivity.
    /// </summary>
    [Activity(Label = "", Theme = "@style/Theme")]
    public class OnboardLockActivity : BaseActivity
    {
        /// <summary>
        /// Request codes that let OnActivityResult tell a new entry from an edit.
        /// </summary>
        const int AddLockRequest = 1;
        const int EditLockRequest = 2;
        /// <summary>
        /// A code must be exactly this many characters.
        /// </summary>
        const int SerialCodeLength = 8;

        AppCompatEditText txtSerialCode;
        AppCompatButton btnAdd, btnActivateLock;
        CardView layoutListHead;
        ListView listViewOnboardLock;
        OnboardLockAdapter adapter;
        ProgressDialog progressDialog;
        ISharedPreferences prefs;
        ISharedPreferencesEditor editor;
        /// <summary>
        /// The adapter is given this same instance, so changes made here appear once UpdateList
        /// notifies it.
        /// </summary>
        readonly List<OnboardLock> onboardLocks = new List<OnboardLock>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.onboard_lock);
            prefs = PreferenceManager.GetDefaultSharedPreferences(this);
            editor = prefs.Edit();
            progressDialog = new ProgressDialog(this, AlertDialog.ThemeDeviceDefaultLight);
            progressDialog.SetCancelable(false);
            txtSerialCode = FindViewById<AppCompatEditText>(Resource.Id.txtOnboardLockSerialCode);
            btnAdd = FindViewById<AppCompatButton>(Resource.Id.btnOnboardLockAdd);
            btnActivateLock = FindViewById<AppCompatButton>(Resource.Id.btnOnboardLockActivate);
            layoutListHead = FindViewById<CardView>(Resource.Id.layoutOnboardLockListHead);
            listViewOnboardLock = FindViewById<ListView>(Resource.Id.listViewOnboardLock);
            adapter = new OnboardLockAdapter(this, onboardLocks, ImgEdit_Click, ImgDelete_Click, layoutListHead, btnActivateLock);
            listViewOnboardLock.Adapter = adapter;
            btnAdd.Click += BtnAdd_Click;
            btnActivateLock.Click += BtnActivateLock_Click;
            // With an empty list this hides the head and the activate button from the start.
            UpdateList();
        }

        protected override void OnResume()
        {
            base.OnResume();
            ActivityHelper.activity = this;
            // A logged-out user has rememberMe cleared so the next launch shows the login form,
            // and FinishAffinity closes this screen and those below it.
            if (!prefs.GetBoolean("loggedIn", false))
            {
                editor.PutBoolean("rememberMe", false);
                editor.Apply();
                StartActivity(typeof(LoginActivity));
                FinishAffinity();
            }

            editor.PutBoolean("isApplicationRunning", true);
            editor.Apply();
        }

        protected override void OnPause()
        {
            base.OnPause();
            editor.PutBoolean("isApplicationRunning", false);
            editor.Apply();
        }

        void BtnAdd_Click(object sender, EventArgs e)
        {
            // The text is not trimmed. Checks run in order: empty, space, length, duplicate. "AB12
            // CD3" is 8 characters but fails on the space, "AB12CD3" fails on length, and the
            // duplicate test is case-sensitive, so "AB12CD34" and "ab12cd34" both pass.
            var serialCode = txtSerialCode.Text;
            if (string.IsNullOrEmpty(serialCode))
            {
                ShowAlert(Messages.ValidationAlert.emptySerialCodeAlert);
            }
            else if (serialCode.Contains(" "))
            {
                ShowAlert(Messages.serialCodeCannotContainSpace);
            }
            else if (serialCode.Length != SerialCodeLength)
            {
                ShowAlert(Messages.ValidationAlert.notEnoughCharacterSerialCodeAlert);
            }
            else if (onboardLocks.Exists(x => x.SerialCode == serialCode))
            {
                ShowAlert(Messages.ValidationAlert.alreadyExistSerialCodeAlert);
            }
            else
            {
                var intent = new Intent(this, typeof(AssignFacilityActivity));
                intent.PutExtra(Messages.Lock.SerialCode, serialCode);
                // Nothing is added yet; the entry appears only when AssignFacilityActivity returns
                // Ok.
                StartActivityForResult(intent, AddLockRequest);
            }
        }

        void ImgEdit_Click(object sender, EventArgs e)
        {
            // The row index is read from the tapped image's Tag.
            var position = (int)(sender as ImageView).Tag;
            var intent = new Intent(this, typeof(AssignFacilityActivity));
            intent.PutExtra(Messages.Lock.SerialCode, onboardLocks[position].SerialCode);
            // The preselected facility comes from adapter.selectedValue, a single field on the
            // adapter, not from this row's FacilityID.
            intent.PutExtra(Messages.Lock.FacilityID, adapter.selectedValue);
            // The index travels through the intent so OnActivityResult can find the row to update.
            intent.PutExtra(Messages.Lock.ItemPosition, position);
            StartActivityForResult(intent, EditLockRequest);
        }

        void ImgDelete_Click(object sender, EventArgs e)
        {
            var position = (int)(sender as ImageView).Tag;
            var builder = new AlertDialog.Builder(this, Resource.Style.AlertDialogTheme);
            builder.SetMessage(Messages.onboardDeleteLockConfirmation);
            builder.SetPositiveButton(Messages.AlertBoxButton.deleteAlertBox, (a, b) =>
            {
                // Removes by the index captured when the dialog was built.
                onboardLocks.RemoveAt(position);
                UpdateList();
            });
            builder.SetNegativeButton(Messages.AlertBoxButton.cancelAlertBox, (a, b) => { });
            builder.Create().Show();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Back or cancel in AssignFacilityActivity leaves the list unchanged; data is read
            // only after this check.
            if (resultCode != Result.Ok)
            {
                return;
            }

            // A missing extra gives facility 0.
            var facilityId = data.GetIntExtra(Messages.Lock.FacilityID, 0);
            if (requestCode == EditLockRequest)
            {
                // A missing position extra gives 0, the first row.
                onboardLocks[data.GetIntExtra(Messages.Lock.ItemPosition, 0)].FacilityID = facilityId;
            }
            else
            {
                // The code comes back in the result intent, so later typing in the field does not
                // affect it; the field is cleared only after an add.
                onboardLocks.Add(new OnboardLock { SerialCode = data.GetStringExtra(Messages.Lock.SerialCode), FacilityID = facilityId });
                txtSerialCode.Text = string.Empty;
            }

            UpdateList();
        }

        async void BtnActivateLock_Click(object sender, EventArgs e)
        {
            if (ConcurrentClick.IsConcurrentClick(500))
            {
                return;
            }

            if (!await IsOnlineAsync())
            {
                return;
            }

            progressDialog.SetMessage(Messages.activatingLocksMessage);
            progressDialog.Show();
            try
            {
                // With no stored token an empty string is sent, and the whole list goes in one
                // request.
                var response = await new SerialManager().ActivateLockSyncAsync(prefs.GetString("token", string.Empty), onboardLocks, CancellationTokenSource);
                if (!response.IsSuccess || response.Data == null)
                {
                    // The server's message is shown when present; the list is kept so the user can
                    // retry.
                    ShowAlert(string.IsNullOrEmpty(response.Message) ? Messages.syncFailedMessage : response.Message);
                    return;
                }

                // Cleared only after a successful answer.
                onboardLocks.Clear();
                UpdateList();
                var intent = new Intent(this, typeof(ActivateLockActivity));
                // The locks cross to the next screen as one JSON string extra.
                intent.PutExtra(Messages.Lock.ApiResult, JsonConvert.SerializeObject(response.Data.Locks));
                StartActivity(intent);
            }
            catch (Exception)
            {
                // Any exception, network or parsing, shows the generic sync failure and keeps the
                // list.
                ShowAlert(Messages.syncFailedMessage);
            }
            finally
            {
                progressDialog.Dismiss();
            }
        }

        /// <summary>
        /// The list's head and the onboard button show only while there is a lock to onboard.
        /// </summary>
        void UpdateList()
        {
            adapter.NotifyDataSetChanged();
            layoutListHead.Visibility = onboardLocks.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
            // The button simply mirrors the head's visibility.
            btnActivateLock.Visibility = layoutListHead.Visibility;
        }
    }
}
