/*
 * Drives the app's activities end to end through a Phone whose Run takes a text command (type,
 * tap, check, pick, dialog, tick, start, rotate, back) and returns the resulting screen as text.
 * The tests read that text by its markers: "[Name]" for the current activity, "(dialog) message"
 * for an open dialog, "[index] field: value | ..." for list rows, and "*" before a spinner's
 * selected item. They then check shared preferences and the local Repository tables. xUnit builds
 * a new instance for each test, so the constructor's Stand.Reset runs before every test.
 */
using System.Linq;
using _jalmeVio.Android;
using _jalmeVio.Android.Helpers;
using _jalmeVio.SQL;
using Android.Content.PM;
using Android.Preferences;
using Fed.Constants;
using Fed.Models.ServerResponses;
using Xunit;
using Phone = Device.Device;

namespace Tests
{
    /// <summary>
    /// The app's screens, driven through the device stand-in as the README's start does.
    /// </summary>
    public class AppTests
    {
        public AppTests()
        {
            Stand.Reset();
        }

        /// <summary>
        /// Fills the login form on a fresh Phone but leaves the sign-in tap to the caller, so each
        /// test decides when the request goes out; rememberMe ticks the checkbox the next-start
        /// tests depend on.
        /// </summary>
        private static Phone SignIn(bool rememberMe = false, string email = "manager@storage.test")
        {
            var phone = new Phone();
            phone.Run("type txtLoginEmail " + email);
            phone.Run("type txtLoginPassword secret12");
            if (rememberMe)
            {
                phone.Run("check chkLoginRememberMe");
            }

            return phone;
        }

        /// <summary>
        /// Reads from the default shared preferences with no context passed; a key that was never
        /// written counts as false.
        /// </summary>
        private static bool Pref(string key)
        {
            return PreferenceManager.GetDefaultSharedPreferences(null).GetBoolean(key, false);
        }

        [Fact]
        public void SignIn_ChecksEachFieldBeforeAskingTheServer()
        {
            // Each tap stops at the first invalid field, and "dialog Ok" dismisses that dialog
            // before the next attempt. The email without a dotted domain is refused as invalid,
            // and the five-character password falls under the six-character minimum.
            var phone = new Phone();
            Assert.Contains("(dialog) " + Messages.EmptyEmailMessage, phone.Run("tap btnLoginSignIn"));
            phone.Run("dialog Ok");
            phone.Run("type txtLoginEmail manager@storage");
            Assert.Contains("(dialog) " + Messages.InvalidEmailMessage, phone.Run("tap btnLoginSignIn"));
            phone.Run("dialog Ok");
            phone.Run("type txtLoginEmail manager@storage.test");
            Assert.Contains("(dialog) " + Messages.EmptyPasswordMessage, phone.Run("tap btnLoginSignIn"));
            phone.Run("dialog Ok");
            phone.Run("type txtLoginPassword 12345");
            Assert.Contains("(dialog) " + Messages.InvalidPasswordMessage, phone.Run("tap btnLoginSignIn"));
            phone.Run("dialog Ok");
            phone.Run("type txtLoginPassword secret13");
            // DefaultWebProxy is process-wide, so it is saved here and restored in the finally
            // block; otherwise later steps and other tests would also be cut off from the server.
            var previous = System.Net.WebRequest.DefaultWebProxy;
            System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy("http://127.0.0.1:9");
            try
            {
                Assert.Contains("(dialog) " + Messages.NoInternetConnectionMessage, phone.Run("tap btnLoginSignIn"));
            }
            finally
            {
                System.Net.WebRequest.DefaultWebProxy = previous;
            }

            phone.Run("dialog Ok");
            // With the proxy restored, the wrong password reaches the server, so the refusal now
            // comes back as the login-fail message instead of the no-connection one.
            Assert.Contains("(dialog) " + Messages.LoginFailMessage, phone.Run("tap btnLoginSignIn"));
            Assert.False(Pref("loggedIn"));
        }

        [Fact]
        public void SignIn_SyncsAndGoesOn_OrRefusesADisabledAccount()
        {
            // A disabled account must leave the app on the login screen with the not-authorized
            // dialog, whereas the enabled account goes straight on to onboarding.
            Stand.Disable("former@storage.test");
            var screen = SignIn(email: "former@storage.test").Run("tap btnLoginSignIn");
            Assert.Contains("[LoginActivity]", screen);
            Assert.Contains("(dialog) " + Messages.NotAuthorizedMessage, screen);

            Assert.Contains("[OnboardLockActivity]", SignIn().Run("tap btnLoginSignIn"));
            Assert.True(Pref("loggedIn"));
            // The sign-in sync fills the local tables; the two facilities and three locks are the
            // records the reset data gives the signed-in account.
            Assert.Equal(2, Repository.Find<Facility>().Count);
            Assert.Equal(3, Repository.Find<Lock>().Count);
        }

        [Fact]
        public void RememberMe_SkipsTheFormOnTheNextStart()
        {
            SignIn(rememberMe: true).Run("tap btnLoginSignIn");
            // A new Phone means a fresh app start: with the remembered login it opens on
            // onboarding without showing the form.
            Assert.Contains("[OnboardLockActivity]", new Phone().Screen());

            // Resetting before the second half means the sign-in without remember-me starts from
            // the same state as the first, so the next start must show the form again.
            Stand.Reset();
            SignIn().Run("tap btnLoginSignIn");
            Assert.Contains("[LoginActivity]", new Phone().Screen());
        }

        [Fact]
        public void BackgroundSync_PushesEditsThenLogsOutADisabledAccount()
        {
            var phone = SignIn();
            phone.Run("tap btnLoginSignIn");
            Stand.StoreEdit(2, 1005, "B1");
            // A tick runs the background sync, which is expected to push the stored edit of lock 2
            // to the server and then empty the local queue of edits.
            phone.Run("tick");
            Assert.Equal(1005, (int)Stand.Lock(2)["SecondaryLockStatus"]);
            Assert.Empty(Repository.Find<Fed.Models.SerialCodeDetailsModel>());

            // Once the account is disabled, the next tick with a pending edit must show the
            // not-authorized dialog. Confirming it returns to login and clears loggedIn, while
            // lastsync keeps the value set by the earlier successful tick.
            Stand.Disable();
            Stand.StoreEdit(1, 1002, null);
            Assert.Contains("(dialog) " + Messages.NotAuthorizedMessage, phone.Run("tick"));
            Assert.Contains("[LoginActivity]", phone.Run("dialog Ok"));
            Assert.False(Pref("loggedIn"));
            Assert.NotEmpty(PreferenceManager.GetDefaultSharedPreferences(null).GetString("lastsync", string.Empty));
        }

        [Fact]
        public void Onboarding_SendsTheListAndShowsEachResult()
        {
            var phone = SignIn();
            phone.Run("tap btnLoginSignIn");
            // Each code is given spinner index 2; the default "*Select" sits at index 0, so index
            // 2 is Harbor Self Storage.
            foreach (var serialCode in new[] { "NEW00004", "NEW00005", "UNKNOWN1", "ZZZZZZZZ" })
            {
                phone.Run("type txtOnboardLockSerialCode " + serialCode);
                Assert.Contains("spinnerLockInfoChangeFacilityList: *Select | Northside Storage | Harbor Self Storage", phone.Run("tap btnOnboardLockAdd"));
                phone.Run("pick spinnerLockInfoChangeFacilityList 2");
                phone.Run("tap btnLockInfoChangeFacilityDone");
            }

            // Row 1 is NEW00005; its edit screen opens with Harbor preselected, and picking index
            // 1 moves it to Northside.
            Assert.Contains("*Harbor Self Storage", phone.Run("tap imgEdit 1"));
            phone.Run("pick spinnerLockInfoChangeFacilityList 1");
            Assert.Contains("[1] tvSerialCode: NEW00005 | tvFacilityAssigned: Northside Storage", phone.Run("tap btnLockInfoChangeFacilityDone"));
            // Row 3 is ZZZZZZZZ; it is removed only after the delete confirmation, so it is never
            // sent for activation.
            Assert.Contains(Messages.onboardDeleteLockConfirmation, phone.Run("tap imgDelete 3"));
            Assert.DoesNotContain("ZZZZZZZZ", phone.Run("dialog Delete"));

            // NEW00004 and NEW00005 come back active with their unlock codes, while UNKNOWN1 fails
            // with N/A. The trailing newline on the inactive count pins the singular "1 Inactive
            // Lock", which would otherwise also match "1 Inactive Locks".
            var results = phone.Run("tap btnOnboardLockActivate");
            Assert.Contains("[ActivateLockActivity]", results);
            Assert.Contains("[0] tvSerialCode: NEW00004 | tvUnlockCode: 4567 | tvFacilityName: Harbor Self Storage | tvLockStatus: Success", results);
            Assert.Contains("[1] tvSerialCode: NEW00005 | tvUnlockCode: 5678 | tvFacilityName: Northside Storage | tvLockStatus: Success", results);
            Assert.Contains("[2] tvSerialCode: UNKNOWN1 | tvUnlockCode: N/A | tvFacilityName: Harbor Self Storage | tvLockStatus: Failed", results);
            Assert.Contains("txtActivateLockActiveStatus: 2 Active Locks", results);
            Assert.Contains("txtActivateLockDeactiveStatus: 1 Inactive Lock\n", results);

            // Done returns to an emptied onboarding list, which also removes the Activate button.
            var emptied = phone.Run("tap btnActivateLockDone");
            Assert.Contains("[OnboardLockActivity]", emptied);
            Assert.DoesNotContain("[0]", emptied);
            Assert.DoesNotContain("btnOnboardLockActivate", emptied);
        }

        [Fact]
        public void Onboarding_RefusesBadSerialCodes_AndLeavingAssignAddsNothing()
        {
            var phone = SignIn();
            phone.Run("tap btnLoginSignIn");
            // Serial codes are checked in order: empty, then containing a space, then too short
            // (NEW0004 has seven characters, one fewer than the accepted NEW00004).
            Assert.Contains(Messages.ValidationAlert.emptySerialCodeAlert, phone.Run("tap btnOnboardLockAdd"));
            phone.Run("dialog Ok");
            phone.Run("type txtOnboardLockSerialCode NEW 0004");
            Assert.Contains(Messages.serialCodeCannotContainSpace, phone.Run("tap btnOnboardLockAdd"));
            phone.Run("dialog Ok");
            phone.Run("type txtOnboardLockSerialCode NEW0004");
            Assert.Contains(Messages.ValidationAlert.notEnoughCharacterSerialCodeAlert, phone.Run("tap btnOnboardLockAdd"));
            phone.Run("dialog Ok");

            phone.Run("type txtOnboardLockSerialCode NEW00004");
            phone.Run("tap btnOnboardLockAdd");
            phone.Run("pick spinnerLockInfoChangeFacilityList 1");
            // Cancel and the back key both leave the assign screen without adding the lock, even
            // though a facility was picked.
            Assert.DoesNotContain("[0]", phone.Run("tap btnLockInfoChangeFacilityCancel"));
            phone.Run("tap btnOnboardLockAdd");
            phone.Run("pick spinnerLockInfoChangeFacilityList 1");
            Assert.DoesNotContain("[0]", phone.Run("back"));
            phone.Run("tap btnOnboardLockAdd");
            // Done with "Select" still chosen keeps the assign screen open behind the facility
            // alert.
            Assert.Contains("(dialog) " + Messages.ValidationAlert.selectFacilityAlert, phone.Run("tap btnLockInfoChangeFacilityDone"));
            Assert.Contains("[AssignFacilityActivity]", phone.Run("dialog Ok"));
            phone.Run("pick spinnerLockInfoChangeFacilityList 1");
            phone.Run("tap btnLockInfoChangeFacilityDone");
            phone.Run("type txtOnboardLockSerialCode NEW00004");
            // Adding a serial code already in the list is refused, and the list stays at one row.
            Assert.Contains(Messages.ValidationAlert.alreadyExistSerialCodeAlert, phone.Run("tap btnOnboardLockAdd"));
            Assert.DoesNotContain("[1]", phone.Run("dialog Ok"));
        }

        [Fact]
        public void AssignFacility_OffersNAWithoutFacilities_AndKeepsAChoiceAcrossRotate()
        {
            var phone = SignIn();
            phone.Run("tap btnLoginSignIn");
            // FACILITY_ID=2 preselects Harbor, and the picked facility must survive a rotation of
            // the screen.
            Assert.Contains("spinnerLockInfoChangeFacilityList: Select | Northside Storage | *Harbor Self Storage", phone.Run("start AssignFacilityActivity SERIAL_CODE=NEW00004 FACILITY_ID=2"));
            phone.Run("pick spinnerLockInfoChangeFacilityList 1");
            Assert.Contains("Select | *Northside Storage | Harbor Self Storage", phone.Run("rotate"));
            phone.Run("back");

            // With the Facility table emptied, the spinner offers only "Select" and "N/A", and
            // choosing N/A still adds the lock.
            Repository.DeleteAll<Facility>();
            phone.Run("type txtOnboardLockSerialCode NEW00004");
            Assert.Contains("spinnerLockInfoChangeFacilityList: *Select | N/A", phone.Run("tap btnOnboardLockAdd"));
            phone.Run("pick spinnerLockInfoChangeFacilityList 1");
            Assert.Contains("[0] tvSerialCode: NEW00004 | tvFacilityAssigned: N/A", phone.Run("tap btnLockInfoChangeFacilityDone"));
        }

        [Fact]
        public void ActivateLock_CountsResults_AndShowsNothingForBadJson()
        {
            var phone = SignIn();
            phone.Run("tap btnLoginSignIn");
            // FacilityID 7 matches no stored facility and the result carries no unlock code, so
            // both show as N/A. The newline again pins the singular "1 Active Lock".
            var screen = phone.Run("start ActivateLockActivity RESULT=[{\"SerialCode\":\"NS000009\",\"FacilityID\":7,\"Active\":true}]");
            Assert.Contains("[0] tvSerialCode: NS000009 | tvUnlockCode: N/A | tvFacilityName: N/A | tvLockStatus: Success", screen);
            Assert.Contains("txtActivateLockActiveStatus: 1 Active Lock\n", screen);
            Assert.Contains("txtActivateLockDeactiveStatus: 0 Inactive Locks", screen);
            Assert.Contains("[OnboardLockActivity]", phone.Run("tap btnActivateLockDone"));

            // A RESULT that is not valid JSON gives an empty list with zero counts instead of a
            // crash.
            screen = phone.Run("start ActivateLockActivity RESULT={broken");
            Assert.Contains("txtActivateLockActiveStatus: 0 Active Locks", screen);
            Assert.DoesNotContain("[0]", screen);
        }

        [Fact]
        public void EveryScreen_SendsALoggedOutUserToSignIn()
        {
            var phone = SignIn(rememberMe: true);
            phone.Run("tap btnLoginSignIn");
            // Clears loggedIn behind the app's back while remember-me is still set; opening any
            // screen must then send the user to login and clear rememberMe. Going back from there
            // leaves no activity open.
            PreferenceManager.GetDefaultSharedPreferences(null).Edit().PutBoolean("loggedIn", false).Apply();
            Assert.Contains("[LoginActivity]", phone.Run("start AssignFacilityActivity SERIAL_CODE=NEW00004"));
            Assert.False(Pref("rememberMe"));
            Assert.Contains("no activity", phone.Run("back"));
        }

        [Fact]
        public void Permissions_AreAskedOfTheDevice()
        {
            var phone = new Phone();
            const string camera = "android.permission.CAMERA";
            // After the request, the permission is expected to show as granted only once the phone
            // has handled another command.
            Assert.False(ActivityHelper.IsPermissionGranted(camera));
            ActivityHelper.RequestPermission(camera);
            phone.Run("help");
            Assert.True(ActivityHelper.IsPermissionGranted(camera));

            // WasResultGranted looks the permission up by name across the parallel arrays: camera
            // is granted here although the first entry is denied. A denied result, or a permission
            // that is absent from empty arrays, gives false.
            Assert.True(ActivityHelper.WasResultGranted(camera, new[] { "a", camera }, new[] { Permission.Denied, Permission.Granted }));
            Assert.False(ActivityHelper.WasResultGranted(camera, new[] { camera }, new[] { Permission.Denied }));
            Assert.False(ActivityHelper.WasResultGranted(camera, new string[0], new Permission[0]));
        }
    }
}
