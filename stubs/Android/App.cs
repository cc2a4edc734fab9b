// Stand-in for the Android host: Android.App (activities, services, dialogs, notifications),
// the support library's AppCompatActivity and NotificationCompat, and Xamarin.Essentials.Platform.
using System;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string ForegroundService = "android.permission.FOREGROUND_SERVICE";
            public const string InstantAppForegroundService = "android.permission.INSTANT_APP_FOREGROUND_SERVICE";
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute { }

    public class Application : Context
    {
        public Content.Res.AssetManager Assets { get; } = new Content.Res.AssetManager();
    }

    public class Activity : Context
    {
        static readonly Application application = new Application();
        public Application Application => application;
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public View ContentView { get; private set; }

        internal void Create() => OnCreate(null);
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public void SetContentView(int layoutResID) => ContentView = LayoutInflater.Inflate(layoutResID, null);
        public View FindViewById(int id) => ContentView?.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public void RunOnUiThread(Action action)
        {
            if (Host.OnUiThread) action();
            else Host.Post(action);
        }

        public void Finish() => Host.Finished(this);

        /// <summary>Answered later on the UI thread: Granted for what the manifest declares, Denied for the rest.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var declared = Host.DeclaredPermissions();
            var results = permissions.Select(p => declared.Contains(p) ? Permission.Granted : Permission.Denied).ToArray();
            Host.Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }

    public enum StartCommandResult { Sticky = 1 }
    [Flags] public enum StartCommandFlags { Redelivery = 1 }

    public abstract class Service : Context
    {
        public abstract IBinder OnBind(Intent intent);
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public void StartForeground(int id, Notification notification) => Host.Notification = notification;
        public void StopForeground(bool removeNotification) => Host.Notification = null;
    }

    public class AlertDialog : IDisposable
    {
        public Activity Owner { get; }
        public View View { get; private set; }
        AlertDialog(Activity owner) { Owner = owner; }

        public bool RequestWindowFeature(int featureId) => true;
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public void SetView(View view) => View = view;
        public void Show() { lock (Host.Dialogs) Host.Dialogs.Add(this); }
        public void Cancel() => Dismiss();
        public void Dismiss() { lock (Host.Dialogs) Host.Dialogs.Remove(this); }
        public void Dispose() { }

        public class Builder
        {
            readonly Activity owner;
            public Builder(Activity context) { owner = context; }
            public AlertDialog Create() => new AlertDialog(owner);
        }
    }

    public enum NotificationImportance { Low = 2 }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { }
    }

    public class NotificationManager
    {
        public void CreateNotificationChannel(NotificationChannel channel) { }
    }

    [Flags] public enum PendingIntentFlags { UpdateCurrent = 134217728 }

    public class PendingIntent
    {
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent();
    }

    public class Notification
    {
        public string ContentTitle { get; private set; }

        public class Builder
        {
            readonly Notification notification = new Notification();
            public Builder(Context context) { }
            public Builder SetContentTitle(string title) { notification.ContentTitle = title; return this; }
            public Builder SetSmallIcon(int icon) { Host.ResourceFile("drawable", "Drawable", icon); return this; }
            public Builder SetContentIntent(PendingIntent intent) => this;
            public Builder SetOngoing(bool ongoing) => this;
            public Builder SetShowWhen(bool show) => this;
            public Notification Build() => notification;
        }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.App.Activity { }
}

namespace Android.Support.V4.App
{
    public static class NotificationCompat
    {
        public class Builder : Android.App.Notification.Builder
        {
            public Builder(Context context, string channelId) : base(context) { }
        }
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Android.App.Activity activity, Bundle bundle) { }
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}
