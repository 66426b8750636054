/*
 * Restarts the background service each time this receiver gets a broadcast, using a foreground
 * start on Android 8.0 and later, where plain background service starts are restricted.
 */
using Android.App;
using Android.Content;
using Android.OS;

namespace Fed.Android.Services
{
    [BroadcastReceiver(Enabled =true)]
    class BackgroundServiceRestarterBroadcast : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                context.StartForegroundService(new Intent(context, typeof(BackgroundService)));
            }
            else
            {
                context.StartService(new Intent(context, typeof(BackgroundService)));
            }
        }
    }
}
