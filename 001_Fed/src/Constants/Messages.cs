/*
 * Central store of the app's text: alerts, confirmations, progress notes, button captions, screen
 * titles and menu entries, plus key strings, web addresses and the REST endpoint paths that the
 * managers join to the base address. Nested static classes group the values by use. Callers read
 * them directly, so there is no state and no call order. Validations, SyncHelper and the managers
 * take their messages and endpoints from here. A const value is copied into every assembly that
 * references it, so an edit reaches that code only after it is recompiled.
 */
namespace Fed.Constants
{
    public static class Messages
    {
        public const string NoInternetConnectionMessage = "No Internet Available.";
        public const string EmptyEmailMessage = "Email address cannot be empty.";
        public const string InvalidEmailMessage = "Please enter a valid email address.";
        public const string LoginFailMessage = "Invalid email address or password.";
        public const string DataSyncFailedMessage = "Data Sync Failed.";
        public const string EmptyPasswordMessage = "Password field can't be empty.";
        public const string EmptyNewPasswordMessage = "New Password field can't be empty.";
        public const string EmptyConfirmPasswordMessage = "Confirm password field can't be empty.";
        /// <summary>
        /// The 6 to 20 range is the one Validations.PasswordValidation and ResetPasswordValidation
        /// enforce, so this text and those checks must change together.
        /// </summary>
        public const string InvalidPasswordMessage = "Password length should be between 6 to 20 characters.";
        public const string PasswordNotSameMessage = "New Password and Confirm Password don't match!";
        /// <summary>
        /// ReportSentSuccessfully and reportSendSuccessMessage below carry identical text but are
        /// separate constants, so editing one leaves the other unchanged.
        /// </summary>
        public const string ReportsNotSent = "One or more lock statuses are unresolved. Report not sent.";
        public const string NoRecordFound = "No records available to send report.";
        public const string ReportSentSuccessfully = "Report email sent successfully.";
        public const string LinkExpiredMessage = "The link has already expired.";
        public const string NotAuthorizedMessage = "Your account is disabled. If you believe this to be an error, contact your company's administrator.";
        public const string DataChangedMessage = "The data for this lock has been changed. Are you sure you want to discard it?";

        /// <summary>
        /// Same text as ValidationAlert.enterSerialToSearchAlert, held as a separate value.
        /// </summary>
        public const string enterSerialNumberToSearchMessage = "Enter serial code to locate.";
        public const string serialCodeCannotContainSpace = "Serial Code field cannot contain blank space.";
        /// <summary>
        /// States the unlock code rule: exactly four digits.
        /// </summary>
        public const string combinationMustBe4Digits = "Unlock Code must be 4 numeric digits.";

        /// <summary>
        /// Questions meant for a confirm or cancel prompt before the action goes ahead.
        /// </summary>
        public const string transferRequiresAvailable = "Transferring a lock will reset the status to Available. Do you want to continue?";
        public const string unitNumberCanNotBeEmpty = "Assigned to unit number field can not be empty.";
        public const string unitNumberDoesNotExistInFacility = "Unit number does not exist in this facility.";
        public const string unitNumberNotDelinquentMessage = "Unit doesn't appear to be delinquent. Are you sure you want assign this lock to it?";

        /// <summary>
        /// SyncHelper returns syncFailedMessage in its SyncResult when a sync request is rejected,
        /// except on status 403, where the server's own message is passed on instead.
        /// </summary>
        public const string syncFailedMessage = "Sync failed.";
        public const string syncCancelledMessage = "Sync canceled.";

        /// <summary>
        /// Onboarding prompts warning that deleting an entry or leaving the screen discards what
        /// was entered.
        /// </summary>
        public const string onboardDeleteLockConfirmation = "Are you sure you want to delete the lock from the list?";
        public const string onboardGoBackConfirmation = "You might lose your data. Are you sure you want to go back?";
        public const string onboardGoToConfirmation = "You might lose your data. Are you sure you want to leave?";

        public const string NotVacantConfirmation = "Unit doesn't appear to be vacant. Are you sure you want to assign this lock to it?";
        public const string reportSendSuccessMessage = "Report email sent successfully.";
        public const string proceedToSignInMessage = "Proceed to Sign in";
        public const string logoutMessage = "Are you sure you want to logout?";
        public const string logoutFailedMessage = "Logout Failed.";

        /// <summary>
        /// Progress texts shown while a request runs. Misc.SyncingMessage repeats the text of
        /// syncingMessage.
        /// </summary>
        public const string sendingEmailMessage = "Sending email...";
        public const string searchingMessage = "Searching...";
        public const string signInMessage = "Signing in...";
        public const string signOutMessage = "Signing out...";
        public const string updatingMessage = "Updating...";
        public const string applyingChangesMessage = "Applying changes...";
        public const string syncingMessage = "Syncing...";
        public const string sendingReportMessage = "Sending report...";
        public const string pleaseWaitMessage = "Please wait...";
        public const string activatingLocksMessage = "Onboarding Locks...";

        public const string invalidSerialCodeMessage = "Invalid Serial Code";

        /// <summary>
        /// Captions for alert dialog buttons.
        /// </summary>
        public static class AlertBoxButton
        {
            public const string deleteAlertBox = "Delete";
            public const string cancelAlertBox = "Cancel";
            public const string okAlertBox = "Ok";
            public const string updateAlertBox = "Update";
            public const string logoutAlertBox = "Logout";
            public const string doneAlertBox = "Done";
            public const string loginNowAlertBox = "Login Now";
            public const string yesAlertBox = "Yes";
            public const string noAlertBox = "No";
        }

        /// <summary>
        /// Upper-case values are identifiers, not display text. GoBackMessage is the only entry
        /// here that users see.
        /// </summary>
        public static class Lock
        {
            public const string SerialCode = "SERIAL_CODE";
            public const string FacilityID = "FACILITY_ID";
            public const string ItemPosition = "ITEM_POSITION";
            public const string ApiResult = "RESULT";
            public const string GoBackMessage = "Your data will be lost.";
        }

        /// <summary>
        /// Each starts with a space so it can follow a count: 1 plus activeLock gives "1 Active
        /// Lock", and 3 plus activeLocks gives "3 Active Locks". The caller picks the singular or
        /// plural form.
        /// </summary>
        public static class LockActiveStatus
        {
            public const string inactiveLock = " Inactive Lock";
            public const string inactiveLocks = " Inactive Locks";
            public const string activeLock = " Active Lock";
            public const string activeLocks = " Active Locks";
        }

        /// <summary>
        /// Side menu captions. report reads "Returned Locks", the same words as
        /// Titles.reportTitles.
        /// </summary>
        public static class MenuItem
        {
            public const string report = "Returned Locks";
            public const string serialCodes = "Serial Codes";
            public const string locateLock = "Locate Lock";
            public const string sync = "Sync";
            public const string settings = "Settings";
            public const string help = "Help";

            public const string unitList = "Unit Tasks";
        }

        public static class Misc
        {
            /// <summary>
            /// Placeholder entries for spinners: a prompt and a not-applicable choice.
            /// </summary>
            public const string selectSpinner = "Select";
            public const string NASpinner = "N/A";

            /// <summary>
            /// The trailing space lets the serial code be appended directly.
            /// </summary>
            public const string resultForLockSerialPreText = "Result for serial code ";
            public const string SyncingMessage = "Syncing...";
            public const string turnOnFlashMessage = "Turn on flash";
            public const string turnOffFlashMessage = "Turn off flash";
            /// <summary>
            /// Ends in a newline, so a SyncResult.SyncTime appended to it, in the form "HH:mm hrs,
            /// dd MMM yyyy", appears on its own line.
            /// </summary>
            public const string lastSyncPreText = "Last Sync\n";

            public const string SuccessPreText = "Success";
            public const string FailedPreText = "Failed";
        }

        /// <summary>
        /// Screen titles, all written in upper case.
        /// </summary>
        public static class Titles
        {
            public const string lockActivatedTitles = "ONBOARDING RESULTS";
            public const string unitListTitles = "UNIT TASKS";
            public const string unitListDetailsTitles = "UNIT DETAILS";
            public const string onboardLocksTitles = "ONBOARD LOCKS";
            public const string onboardDetailsTitles = "ONBOARDING DETAILS";

            public const string serialCodeDetailsTitles = "SERIAL CODE DETAILS";
            public const string serialCodeTitles = "SERIAL CODES";
            public const string legalTitles = "LEGAL";
            public const string locateLockTitles = "LOCATE LOCK";
            public const string lockScanTitles = "SCAN LOCK";
            public const string reportTitles = "RETURNED LOCKS";
            public const string settingsTitles = "SETTINGS";
            public const string helpTitles = "HELP";
        }

        /// <summary>
        /// Identifiers for a list position and a go-to-next flag, not display text.
        /// </summary>
        public static class UnitList
        {
            public const string UnitListPosition = "POSITION";
            public const string GoToNext = "GoToNext";
        }

        /// <summary>
        /// Addresses of the legal page, the help page and the sign-up page.
        /// </summary>
        public static class Url
        {
            public const string LegalUrl = "https://www.unitguard.example/mobile/legal.html";
            public const string HelpUrl = "https://www.unitguard.example/mobile/help.html";
            public const string SignUpUrl = "https://www.unitguard.example/";
        }

        public static class ValidationAlert
        {
            /// <summary>
            /// Eight characters is the serial code length these alerts describe.
            /// </summary>
            public const string emptySerialCodeAlert = "Serial Code field cannot be empty.";
            public const string notEnoughCharacterSerialCodeAlert = "Serial Code should be 8 characters long.";
            public const string alreadyExistSerialCodeAlert = "This lock has already been added.";
            public const string selectFacilityAlert = "You need to select a facility before proceeding.";
            public const string enterSerialToSearchAlert = "Enter serial code to locate.";
            public const string noRecordFoundAlert = "Could not find serial code.";
            public const string emptyPasswordAlert = "Password cannot be empty.";
            public const string passwordCharacterLengthAlert = "Password should be between 6 to 20 characters in length.";
            public const string noRecordAvailableAlert = "Report not sent since no serial codes are in it.";
            public const string linkExpiredAlert = "Link Expired";
            public const string forgetPasswordAlert = "Forgot Password";
        }

        /// <summary>
        /// Base address and endpoint paths for the REST calls made by LoginManager and
        /// SerialManager.
        /// </summary>
        public static class Web
        {
            /// <summary>
            /// Declared static readonly rather than const because the value is read at run time:
            /// the environment variable if it is set, otherwise the built-in default. The default
            /// ends in '/', so Path.Combine in the managers joins the endpoint paths without adding
            /// a separator.
            /// </summary>
            public static readonly string BaseUrl = System.Environment.GetEnvironmentVariable("JALMEVIO_API_URL") ?? "https://www.unitguard.example/api/";
            /// <summary>
            /// Paths are relative, with no leading slash. Path.Combine would drop the base address
            /// if a path began with '/'.
            /// </summary>
            public const string LoginEndPoint = "account/login";
            public const string LogoutEndPoint = "account/logout";
            public const string ExchangeTokenEndPoint = "account/exchange-token";
            public const string SyncEndPoint = "serial/sync";
            public const string EmailReportEndPoint = "serial/report";
            public const string ActivateLockEndPoint = "serial/activate";
            public const string LogRevealLockCombinationEndPoint = "serial/reveal";
            
            public const string ForgotPasswordEndPoint = "account/forgot";
            public const string ResetPasswordEndPoint = "account/reset";
        }
    }
}
