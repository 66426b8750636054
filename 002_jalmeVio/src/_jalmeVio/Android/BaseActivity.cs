/*
 * Base activity giving subclasses a cancellation token source, a one-button alert and a
 * connectivity check that alerts when offline.
 */
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;

namespace _jalmeVio.Android
{
    [Activity(Label = "")]
    public class BaseActivity : Activity
    {
        public bool WasCancelled { get; set; }
        /// <summary>
        /// Created in OnCreate, so it is null until base.OnCreate has run in a subclass.
        /// </summary>
        public CancellationTokenSource CancellationTokenSource { get; set; }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            CancellationTokenSource = new CancellationTokenSource();
        }

        protected void ShowAlert(string message)
        {
            var builder = new AlertDialog.Builder(this, Resource.Style.AlertDialogTheme);
            builder.SetMessage(message);
            // The Ok handler is empty; pressing the button just dismisses the dialog.
            builder.SetPositiveButton(Fed.Constants.Messages.AlertBoxButton.okAlertBox, (a, b) => { });
            builder.Create().Show();
        }

        /// <summary>
        /// False, after telling the user, when there is no connectivity.
        /// </summary>
        protected async Task<bool> IsOnlineAsync()
        {
            if (await Fed.Helpers.Connectivity.IsInternetAvailable())
            {
                return true;
            }

            ShowAlert(Fed.Constants.Messages.NoInternetConnectionMessage);
            return false;
        }
    }
}
