// Stand-in for the Android device: starts the app's launcher activity on the Android stand-in and
// takes taps and typing as typed commands, run on the phone's UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Device
{
    public static class Phone
    {
        public const string Commands = "screen | tap ID [N] | hold ID [N] | type ID TEXT | back | wait MS";

        public static void Start() => Host.Start(typeof(GalreMex.droid.MainActivity).Assembly);

        /// <summary>Runs one command line; returns what it prints, empty for none.</summary>
        public static string Do(string line)
        {
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            switch (words[0])
            {
                case "screen": return Host.Run(Screen);
                case "back": return Host.Run(() => { Host.Top?.OnBackPressed(); return ""; });
                case "wait" when words.Length == 2 && int.TryParse(words[1], out var ms):
                    System.Threading.Thread.Sleep(ms);
                    return "";
                case "tap" when words.Length >= 2: return Touch(words, v => v.Clickable, v => v.PerformClick());
                case "hold" when words.Length >= 2: return Touch(words, v => v.LongClickable, v => v.PerformLongClick());
                case "type" when words.Length >= 2:
                    return Host.Run(() =>
                    {
                        if (!(Find(words[1], 1) is EditText edit)) return "no text field " + words[1];
                        if (!Shown(edit) || !edit.Enabled) return "";
                        edit.Text = words.Length == 3 ? words[2] : "";
                        return "";
                    });
            }
            return "unknown command: " + line + Environment.NewLine + "commands: " + Commands;
        }

        /// <summary>A touch goes to the view, or to its nearest parent that takes it; a hidden or disabled view takes nothing.</summary>
        static string Touch(string[] words, Func<View, bool> takes, Func<View, bool> perform) => Host.Run(() =>
        {
            var n = words.Length == 3 && int.TryParse(words[2], out var i) ? i : 1;
            var view = Find(words[1], n);
            if (view == null) return $"no view {words[1]} {n}";
            if (!Shown(view) || !view.Enabled) return "";
            while (view != null && !takes(view)) view = view.Parent;
            if (view != null) perform(view);
            return "";
        });

        /// <summary>The N-th view with the id on the open dialog, else on the top activity.</summary>
        static View Find(string name, int n)
        {
            var root = Host.Dialog?.View ?? Host.Top?.ContentView;
            int id;
            try { id = Host.ResourceId("Id", name); }
            catch (Android.Content.Res.Resources.NotFoundException) { return null; }
            return root?.Tree().Where(v => v.Id == id).Skip(n - 1).FirstOrDefault();
        }

        static bool Shown(View view) => view == null || view.Visibility == ViewStates.Visible && Shown(view.Parent);

        public static string Screen()
        {
            var text = new StringBuilder();
            var top = Host.Top;
            text.AppendLine("activity: " + (top == null ? "none" : top.GetType().Name));
            Views(text, top?.ContentView, 1);
            if (Host.Dialog != null)
            {
                text.AppendLine("dialog:");
                Views(text, Host.Dialog.View, 1);
            }
            text.AppendLine("clipboard: " + Host.Clip?.Text);
            text.AppendLine("toast: " + Host.Toast);
            text.AppendLine("notification: " + Host.Notification?.ContentTitle);
            lock (Host.PrintJobs) foreach (var job in Host.PrintJobs) text.AppendLine("print: " + job);
            foreach (var web in (top?.ContentView?.Tree() ?? Enumerable.Empty<View>()).OfType<WebView>())
                text.AppendLine("webview: " + web.Data);
            return text.ToString().TrimEnd();
        }

        static void Views(StringBuilder text, View view, int depth)
        {
            if (view == null) return;
            var line = new List<string> { new string(' ', depth * 2) + (Host.ResourceName("Id", view.Id) ?? "-"), view.GetType().Name };
            if (view is TextView tv && !string.IsNullOrEmpty(tv.Text)) line.Add('"' + tv.Text.Replace("\n", "\\n") + '"');
            if (view is ImageView image) line.Add(image.Image);
            if (view.Background != null) line.Add("background " + view.Background);
            if (view.Visibility != ViewStates.Visible) line.Add(view.Visibility == ViewStates.Gone ? "gone" : "hidden");
            if (!view.Enabled) line.Add("disabled");
            if (view is CheckBox box && box.Checked) line.Add("checked");
            text.AppendLine(string.Join(" ", line));
            if (view is ViewGroup group)
                foreach (var child in group.Children.ToList()) Views(text, child, depth + 1);
        }
    }
}
