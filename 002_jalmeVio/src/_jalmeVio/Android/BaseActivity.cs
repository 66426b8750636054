using System.Threading;
using Android.App;
using Android.OS;

namespace _jalmeVio.Android
{
    [Activity(Label = "")]
    public class BaseActivity : Activity
    {
        public bool WasCancelled { get; set; }
        public CancellationTokenSource CancellationTokenSource { get; set; }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Each OnCreate replaces the source with a fresh, uncancelled one.
            CancellationTokenSource = new CancellationTokenSource();
        }

        protected void ShowAlert(string message)
        {
            var builder = new AlertDialog.Builder(this, Resource.Style.AlertDialogTheme);
            builder.SetMessage(message);
            builder.SetPositiveButton(Fed.Constants.Messages.AlertBoxButton.okAlertBox, (a, b) => { });
            builder.Create().Show();
        }
    }
}
