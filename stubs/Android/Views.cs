// Stand-in for the Android host: Android.Views, Android.Widget and Android.Webkit. Views keep their
// state and raise their events; LayoutInflater builds them from the app's Resources/layout/NAME.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum WindowFeatures { NoTitle = 1 }
    public enum TextDirection { Ltr = 3, Rtl = 4 }

    public class View
    {
        public int Id { get; set; }
        public ViewGroup Parent { get; internal set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public Color? Background { get; private set; }
        public IBinder WindowToken => null;
        public event EventHandler Click;
        public event EventHandler LongClick;

        public virtual bool Clickable => Click != null;
        public bool LongClickable => LongClick != null;
        public void SetBackgroundColor(Color color) => Background = color;

        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public bool PerformLongClick()
        {
            LongClick?.Invoke(this, EventArgs.Empty);
            return LongClick != null;
        }

        /// <summary>This view and the views under it, in the order of the layout.</summary>
        public virtual IEnumerable<View> Tree() { yield return this; }
        public View FindViewById(int id) => Tree().FirstOrDefault(v => v.Id == id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();
        public IReadOnlyList<View> Children => children;

        public void AddView(View child)
        {
            child.Parent = this;
            children.Add(child);
        }

        public void RemoveAllViews() => children.Clear();
        public override IEnumerable<View> Tree() => new[] { this }.Concat(children.ToList().SelectMany(c => c.Tree()));
    }

    public class LayoutInflater
    {
        static readonly Dictionary<string, Func<View>> views = new Dictionary<string, Func<View>>
        {
            ["LinearLayout"] = () => new LinearLayout(),
            ["ScrollView"] = () => new ScrollView(),
            ["TextView"] = () => new TextView(),
            ["Button"] = () => new Button(),
            ["EditText"] = () => new EditText(),
            ["CheckBox"] = () => new CheckBox(),
            ["ImageView"] = () => new ImageView(),
            ["WebView"] = () => new WebView(),
        };

        public LayoutInflater(Context context) { }

        public View Inflate(int resource, ViewGroup root)
        {
            var view = Build(XDocument.Load(Host.ResourceFile("layout", "Layout", resource)).Root);
            root?.AddView(view);
            return view;
        }

        static View Build(XElement element)
        {
            if (!views.TryGetValue(element.Name.LocalName, out var make))
                throw new InvalidOperationException("Binary XML: Error inflating class " + element.Name.LocalName);
            var view = make();
            string Attr(string name) => (string)element.Attribute(Host.AndroidNs + name);
            var id = Attr("id");
            if (id != null) view.Id = Host.ResourceId("Id", id.Substring(id.IndexOf('/') + 1));
            var text = Attr("text");
            if (text != null && view is TextView textView)
                textView.Text = text.StartsWith("@string/") ? Host.GetString(text.Substring(8)) : text;
            view.Visibility = Attr("visibility") == "gone" ? ViewStates.Gone : Attr("visibility") == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            view.Enabled = Attr("enabled") != "false";
            if (view is CheckBox checkBox) checkBox.Checked = Attr("checked") == "true";
            if (view is ViewGroup group)
                foreach (var child in element.Elements()) group.AddView(Build(child));
            return view;
        }
    }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager
    {
        public bool HideSoftInputFromWindow(IBinder windowToken, int flags) => true;
    }
}

namespace Android.Widget
{
    public class LinearLayout : ViewGroup { }
    public class ScrollView : ViewGroup { }

    public class TextView : View
    {
        string text;
        public string Text
        {
            get => text;
            set
            {
                if (text == value) return;
                text = value;
                AfterTextChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler AfterTextChanged;
        public Typeface Typeface { get; set; }
        public TextDirection TextDirection { get; set; }
        public Color TextColor { get; private set; } = new Color(0x55, 0x55, 0x55);
        public ColorStateList TextColors => new ColorStateList(TextColor);
        public void SetTextColor(Color color) => TextColor = color;
        public void SetTextColor(ColorStateList colors) => TextColor = colors.DefaultColor;
    }

    public class Button : TextView { }
    public class EditText : TextView { }

    public class CheckBox : Button
    {
        bool isChecked;
        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                CheckedChange?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler CheckedChange;
        public override bool Clickable => true;

        /// <summary>A tap toggles the box, as on Android.</summary>
        public override bool PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
            return true;
        }
    }

    public class ImageView : View
    {
        /// <summary>The drawable's file name; the drawable must be under Resources/drawable.</summary>
        public string Image { get; private set; }
        public void SetImageResource(int resId) => Image = Path.GetFileName(Host.ResourceFile("drawable", "Drawable", resId));
    }

    public enum ToastLength { Short = 0 }

    public class Toast
    {
        string text;
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };
        public void Show() => Host.Toast = text;
    }
}

namespace Android.Webkit
{
    public class WebSettings
    {
        public enum ZoomDensity { Far }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; }
        public ZoomDensity DefaultZoom { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
    }

    public class WebView : View
    {
        public WebSettings Settings { get; } = new WebSettings();
        public string Data { get; private set; }
        public void SetInitialScale(int scaleInPercent) { }
        public void LoadData(string data, string mimeType, string encoding) => Data = data;
        public Print.PrintDocumentAdapter CreatePrintDocumentAdapter(string documentName) => new Print.PrintDocumentAdapter(documentName);
    }
}
