// Stand-in for the Android host: Android.OS, Android.Runtime, Android.Graphics, Android.Print and Java.IO.
using System;
using System.Globalization;
using Android.App;

namespace Android.OS
{
    public class Bundle { }
    public interface IBinder { }

    public static class Build
    {
        public static class VERSION
        {
            public static int SdkInt => 29;
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";

        /// <summary>A folder under the user's home.</summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
            new Java.IO.File(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), type));
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public class GeneratedEnumAttribute : Attribute { }
}

namespace Java.IO
{
    public class File
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public string AbsolutePath { get; }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public byte A, R, G, B;
        public Color(int r, int g, int b, int a = 255) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }

        public static Color White => new Color(255, 255, 255);
        public static Color DarkRed => new Color(139, 0, 0);
        public static Color IndianRed => new Color(205, 92, 92);
        public static Color LightSeaGreen => new Color(32, 178, 170);
        public static Color ForestGreen => new Color(34, 139, 34);

        /// <summary>#RRGGBB or #AARRGGBB.</summary>
        public static Color ParseColor(string colorString)
        {
            var argb = uint.Parse(colorString.TrimStart('#'), NumberStyles.HexNumber);
            if (colorString.Length == 7) argb |= 0xFF000000;
            return new Color((int)(argb >> 16) & 255, (int)(argb >> 8) & 255, (int)argb & 255, (int)(argb >> 24));
        }

        public override string ToString() => $"#{R:X2}{G:X2}{B:X2}";
    }

    public class Typeface
    {
        public string Asset { get; private set; }
        public static Typeface CreateFromAsset(Content.Res.AssetManager mgr, string path) =>
            new Typeface { Asset = System.IO.Path.GetFileName(mgr.Path(path)) };
    }
}

namespace Android.Print
{
    public class PrintDocumentAdapter
    {
        public PrintDocumentAdapter(string documentName) { DocumentName = documentName; }
        public string DocumentName { get; }
    }

    public class PrintAttributes
    {
        public class Builder
        {
            public PrintAttributes Build() => new PrintAttributes();
        }
    }

    public class PrintJob { }

    public class PrintManager
    {
        /// <summary>Keeps the job's name and document name, as the phone's print queue shows them.</summary>
        public PrintJob Print(string printJobName, PrintDocumentAdapter documentAdapter, PrintAttributes attributes)
        {
            lock (Host.PrintJobs) Host.PrintJobs.Add(printJobName + " " + System.IO.Path.GetFileName(documentAdapter.DocumentName));
            return new PrintJob();
        }
    }
}
