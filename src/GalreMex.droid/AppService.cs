/*
 * An Android service that, on each start command, records itself in ConstProps.LastService and
 * publishes a callback, ConstProps.runFrontService, that other code calls to move the service into
 * or out of the foreground. On API 26 and above it first creates a low-importance notification
 * channel. The callback then builds an ongoing notification whose tap opens MainActivity, using
 * NotificationCompat on 26+ and Notification.Builder below that. A static isRunning flag stops the
 * service from being put in the foreground twice, and it is cleared again on failure or stop.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Widget;
using GalreMex.droid.Lib;
using GalreMex.Repo;

namespace GalreMex.droid
{
    [Service]
    public class AppService : Service
    {
        /// <summary>
        /// Binding is not offered, so the service can only be started, not bound.
        /// </summary>
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        /// <summary>
        /// Static, so it is shared by every instance. It is set before the foreground attempt,
        /// which makes a repeated run=true call a no-op until the flag is cleared.
        /// </summary>
        static bool isRunning = false;
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            ConstProps.LastService = this;
            // The callback is reassigned on every start command, so it always captures the most
            // recent service instance.
            RunOnForground();
            // Sticky asks Android to recreate the service after the system kills it.
            return StartCommandResult.Sticky;
        }

        private void RunOnForground()
        {
            // SDK 26 (Android 8.0) requires every notification to belong to a channel. The channel
            // created here uses the same id that RegisterForegroundServiceO posts to.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
            {
                string NOTIFICATION_CHANNEL_ID = "com.GalreMex.bill.2370";
                NotificationChannel notificationChannel = new NotificationChannel(NOTIFICATION_CHANNEL_ID, "GalreMexService", NotificationImportance.Low);
                NotificationManager manager = (NotificationManager)GetSystemService(Context.NotificationService);
                manager.CreateNotificationChannel(notificationChannel);
            }

            ConstProps.runFrontService = run =>
            {
                if (run)
                {
                    if (!isRunning)
                    {
                        isRunning = true;

                        try
                        {
                            if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
                                RegisterForegroundServiceO("GalreMex is running!");
                            else
                            {
                                RegisterForegroundService("GalreMex is running!");
                            }
                        }
                        catch
                        {
                            // Clearing the flag lets a later run=true call retry the registration.
                            isRunning = false;
                        }
                    }
                }
                else
                {
                    // The flag is cleared before stopping so the next run=true registers again.
                    // StopForeground(true) also removes the notification, and any exception it
                    // throws is swallowed.
                    isRunning = false;
                    try
                    {
                        StopForeground(true);
                    }
                    catch { }
                }
            };
        }

        private void RegisterForegroundService(string message)
        {
            Notification notification = new Notification.Builder(this)
                                                    .SetContentTitle(message)
                                                    .SetSmallIcon(Resource.Drawable.icon)
                                                    .SetContentIntent(ShowMainActivity())
                                                    .SetOngoing(true)
                                                    .SetShowWhen(false)
                                                    .Build();
            // Both branches use the same notification id, so a later registration replaces the
            // earlier notification.
            StartForeground(936, notification);
        }

        private void RegisterForegroundServiceO(string message)
        {
            string NOTIFICATION_CHANNEL_ID = "com.GalreMex.bill.2370";

            // This id must match the channel created in RunOnForground, or the notification has no
            // channel on API 26+.
            NotificationCompat.Builder notificationCompat = new NotificationCompat.Builder(this, NOTIFICATION_CHANNEL_ID);
            var pendingIntent = ShowMainActivity();
            Android.App.Notification notification = notificationCompat
                .SetContentTitle(message)
               .SetSmallIcon(Resource.Drawable.icon)
               .SetContentIntent(pendingIntent)
                .SetOngoing(true)
                .SetShowWhen(false)
                .Build();
            StartForeground(936, notification);
        }

        /// <summary>
        /// Returns null if building the intent fails, and the notification is then built with a
        /// null content intent.
        /// </summary>
        private PendingIntent ShowMainActivity()
        {
            PendingIntent pi;
            try
            {
                Intent mainIntent = new Intent(this, typeof(MainActivity));
                // NewTask is set because the activity is launched from the service's context
                // rather than from an activity. UpdateCurrent reuses an existing pending intent
                // with request code 10 and replaces its extras.
                mainIntent.SetFlags(ActivityFlags.NewTask);
                pi = PendingIntent.GetActivity(this, 10, mainIntent, PendingIntentFlags.UpdateCurrent);
            }
            catch { pi = null; }

            return pi;
        }
    }
}
