using Android.App;
using Android.Content;
using Android.OS;
using Java.Util;

namespace Fed.Android.Services
{
    /// <summary>
    /// Runs RunningTasks on a timer for as long as it lives, and asks to be started again when
    /// the system destroys it.
    /// </summary>
    [Service]
    class BackgroundService : Service
    {
        const long SyncPeriodMilliseconds = 5 * 60 * 1000;
        const int NotificationId = 1001;
        const string ChannelId = "background_sync";
        Timer timer;

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // A service started with StartForegroundService must go to the foreground, and from
            // API 26 its notification needs a channel.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var notificationManager = (NotificationManager)GetSystemService(NotificationService);
                notificationManager.CreateNotificationChannel(new NotificationChannel(ChannelId, "Sync", NotificationImportance.Low));
                StartForeground(NotificationId, new Notification.Builder(this, ChannelId).SetContentTitle("Syncing locks").Build());
            }

            timer?.Cancel();
            timer = new Timer();
            timer.ScheduleAtFixedRate(new RunningTasks(), SyncPeriodMilliseconds, SyncPeriodMilliseconds);
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            timer?.Cancel();
            SendBroadcast(new Intent(this, typeof(BackgroundServiceRestarterBroadcast)));
        }
    }
}
