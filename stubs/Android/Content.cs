// Stand-in for the Android host: Android.Content (contexts, intents, the clipboard),
// Android.Content.PM and Android.Content.Res.
using System;
using System.Reflection;
using Android.App;

namespace Android.Content
{
    public abstract class Context
    {
        public const string NotificationService = "notification";
        public const string PrintService = "print";
        public const string ClipboardService = "clipboard";
        public const string InputMethodService = "input_method";

        /// <summary>Creates the intent's activity later on the UI thread; only a class with [Activity] is declared.</summary>
        public void StartActivity(Intent intent)
        {
            if (intent.Component.GetCustomAttribute<ActivityAttribute>() == null)
                throw new ActivityNotFoundException(intent.Component.FullName);
            Host.Post(() => Host.Launch(intent));
        }

        /// <summary>Starts the intent's service later on the UI thread; only a class with [Service] is declared.</summary>
        public void StartService(Intent intent) => Host.Post(() => Host.StartService(intent));

        public object GetSystemService(string name) => Host.SystemService(name);
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base("No Activity found: " + message) { }
    }

    [Flags] public enum ActivityFlags { NewTask = 268435456 }

    public class Intent
    {
        public Intent(Context packageContext, Type type) { Component = type; }
        public Type Component { get; }
        public Intent SetFlags(ActivityFlags flags) => this;
    }

    public class ClipData
    {
        public string Text { get; private set; }
        public static ClipData NewPlainText(string label, string text) => new ClipData { Text = text };
    }

    public class ClipboardManager
    {
        public ClipData PrimaryClip { get => Host.Clip; set => Host.Clip = value; }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Granted = 0, Denied = -1 }
    public enum ScreenOrientation { Portrait = 1 }
}

namespace Android.Content.Res
{
    public class AssetManager
    {
        /// <summary>The path of an asset under Assets/; throws where there is none.</summary>
        public string Path(string name)
        {
            var path = System.IO.Path.Combine(Host.Root, "Assets", name);
            return System.IO.File.Exists(path) ? path : throw new System.IO.FileNotFoundException("asset " + name, path);
        }
    }

    public class ColorStateList
    {
        public ColorStateList(Graphics.Color color) { DefaultColor = color; }
        public Graphics.Color DefaultColor { get; }
    }

    public static class Resources
    {
        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}
