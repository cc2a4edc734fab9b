/*
 * Startup launcher activity that asks for storage and foreground-service permissions, records
 * itself and the app-data and Downloads paths in ConstProps, then hands off to Main. OnCreate
 * fires the permission request and starts NextAc without awaiting it. NextAc polls the flags that
 * OnRequestPermissionsResult (or the catch in OnCreate) sets. Once allowed, it loads saved props,
 * starts AppService if none is running, loads the icon fonts and switches to Main. A denied start
 * or failed load shows an alert and finishes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using GalreMex.droid.Lib;
using GalreMex.droid.Libs;

using Xamarin.Essentials;

using static Android.Manifest;
using Console = System.Console;


namespace GalreMex.droid
{
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : Android.Support.V7.App.AppCompatActivity
    {
        /// <summary>
        /// All four are requested in one call, and OnRequestPermissionsResult counts the denials
        /// among their results.
        /// </summary>
        private readonly string[] RequiredPermissions =
    {
            Manifest.Permission.WriteExternalStorage,
            Manifest.Permission.ReadExternalStorage,
            Manifest.Permission.ForegroundService,
            Manifest.Permission.InstantAppForegroundService
                            };


        private const int RequestPermissionsId = 0;
        bool isRequested = false;

        /// <summary>
        /// isRequested ends NextAc's wait loop and canStart picks between loading and the error
        /// alert. Both are set either in OnRequestPermissionsResult or in the catch in OnCreate.
        /// </summary>
        bool canStart = false;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            try
            {
                RequestPermissions(RequiredPermissions, RequestPermissionsId);
            }
            catch
            {
                // If the request call throws, no result callback follows, so the flags are set
                // here to let NextAc go on and start.
                isRequested = true;
                canStart = true;
            }
            SetContentView(Resource.Layout.activity_main);
            ConstProps.LastActivity = this;
            ConstProps.localPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            ConstProps.DownloadPath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;

            NextAc();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // Start is allowed while fewer than three results are Denied. With the four
            // permissions above, two denials still start the app and three do not.
            if (grantResults.Count(m => m == Android.Content.PM.Permission.Denied) < 3)
                canStart = true;
            isRequested = true;
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        private async Task ShowError()
        {
            await PagingLib.showAlert(this, "Error", "Some error occurd!");
            Finish();
        }

        private async void NextAc()
        {
            // Polls every 100 ms until the permission result is in, then waits a further 500 ms
            // before deciding.
            while (!isRequested)
                await Task.Delay(100);
            await Task.Delay(500);
            if (!canStart)
                await ShowError();
            else
            {
                if (await ConstProps.LoadProps())
                {
                    if (ConstProps.LastService == null)
                    {
                        Intent _service = new Intent(this, typeof(AppService));
                        StartService(_service);
                    }
                    // The fonts go into ConstProps before the switch to Main, because later
                    // screens such as the money activities read font400 and font900 in SetupFont.
                    ConstProps.font400 = Typeface.CreateFromAsset(Application.Assets, "fa-regular-400.ttf");
                    ConstProps.font900 = Typeface.CreateFromAsset(Application.Assets, "fa-solid-900.ttf");
                    PagingLib.changeActivity(this, typeof(Main));
                    Finish();
                }
                else
                    await ShowError();
            }
        }
    }
}
