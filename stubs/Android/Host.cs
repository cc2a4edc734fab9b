// Stand-in for the Android host: the phone's one UI thread, its activities, services, dialogs,
// the app's resources and what the phone would show (clipboard, toast, notification, print jobs).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;

namespace Android.App
{
    public static class Host
    {
        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly Thread uiThread = new Thread(Loop) { IsBackground = true, Name = "main" };
        static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
        static int startId;

        public static readonly List<Activity> Activities = new List<Activity>();
        public static readonly List<AlertDialog> Dialogs = new List<AlertDialog>();
        public static readonly List<string> PrintJobs = new List<string>();
        public static Content.ClipData Clip { get; set; }
        public static string Toast { get; set; }
        public static Notification Notification { get; set; }
        public static Assembly App { get; private set; }
        public static string Root => AppContext.BaseDirectory;
        public static bool OnUiThread => Thread.CurrentThread == uiThread;
        public static Activity Top { get { lock (Activities) return Activities.LastOrDefault(); } }
        public static AlertDialog Dialog { get { lock (Dialogs) return Dialogs.LastOrDefault(); } }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e) { Console.Error.WriteLine("crash on the UI thread: " + e); }
            }
        }

        public static void Post(Action action)
        {
            if (!uiThread.IsAlive) lock (uiThread) if (!uiThread.IsAlive) uiThread.Start();
            queue.Add(action);
        }

        /// <summary>Runs the action on the UI thread and waits for it, as the phone's input does.</summary>
        public static T Run<T>(Func<T> action)
        {
            if (OnUiThread) return action();
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null) throw error;
            return result;
        }

        /// <summary>Clears the phone and starts the app's launcher activity.</summary>
        public static void Start(Assembly app)
        {
            App = app;
            Run(() =>
            {
                lock (Activities) Activities.Clear();
                lock (Dialogs) Dialogs.Clear();
                PrintJobs.Clear();
                services.Clear();
                Clip = null; Toast = null; Notification = null;
                var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                Launch(new Content.Intent(null, launcher));
                return 0;
            });
        }

        internal static void Launch(Content.Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            lock (Activities) Activities.Add(activity);
            activity.Create();
        }

        internal static void Finished(Activity activity)
        {
            lock (Activities) Activities.Remove(activity);
            lock (Dialogs) Dialogs.RemoveAll(d => d.Owner == activity);
        }

        internal static void StartService(Content.Intent intent)
        {
            if (intent.Component.GetCustomAttribute<ServiceAttribute>() == null) return;
            if (!services.TryGetValue(intent.Component, out var service))
                services[intent.Component] = service = (Service)Activator.CreateInstance(intent.Component);
            service.OnStartCommand(intent, 0, ++startId);
        }

        /// <summary>The permissions that Properties/AndroidManifest.xml declares with uses-permission.</summary>
        public static HashSet<string> DeclaredPermissions() =>
            new HashSet<string>(XDocument.Load(Path.Combine(Root, "Properties", "AndroidManifest.xml"))
                .Descendants("uses-permission").Select(e => (string)e.Attribute(AndroidNs + "name")));

        static Type ResourceClass(string kind) =>
            App.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null).GetNestedType(kind);

        /// <summary>The name that the app's Resource class gives the id, or null.</summary>
        public static string ResourceName(string kind, int id) =>
            ResourceClass(kind)?.GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id)?.Name;

        public static int ResourceId(string kind, string name)
        {
            var field = ResourceClass(kind)?.GetField(name) ?? throw new Content.Res.Resources.NotFoundException($"Resource.{kind}.{name}");
            return (int)field.GetRawConstantValue();
        }

        /// <summary>The file of a resource under Resources/FOLDER, whatever its extension; throws where there is none.</summary>
        public static string ResourceFile(string folder, string kind, int id)
        {
            var name = ResourceName(kind, id);
            var dir = Path.Combine(Root, "Resources", folder);
            var file = name == null || !Directory.Exists(dir) ? null : Directory.GetFiles(dir, name + ".*").FirstOrDefault();
            return file ?? throw new Content.Res.Resources.NotFoundException($"{folder} resource {name ?? id.ToString()}");
        }

        public static string GetString(string name) =>
            XDocument.Load(Path.Combine(Root, "Resources", "values", "strings.xml")).Root.Elements("string")
                .FirstOrDefault(e => (string)e.Attribute("name") == name)?.Value
            ?? throw new Content.Res.Resources.NotFoundException("string " + name);

        static readonly Dictionary<string, object> systemServices = new Dictionary<string, object>
        {
            [Content.Context.NotificationService] = new NotificationManager(),
            [Content.Context.PrintService] = new Print.PrintManager(),
            [Content.Context.ClipboardService] = new Content.ClipboardManager(),
            [Content.Context.InputMethodService] = new Views.InputMethods.InputMethodManager(),
        };
        internal static object SystemService(string name) => systemServices.TryGetValue(name, out var s) ? s : null;

        class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Host.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Run(() => { d(state); return 0; });
        }
    }
}
