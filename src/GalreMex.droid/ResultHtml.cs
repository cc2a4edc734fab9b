/*
 * Shows result HTML held in Lib.ConstProps.ResultHtml in a zoomable WebView, with buttons to print
 * it or go back to the Main screen. OnCreate inflates the layout and starts Setup. Setup wires
 * both buttons, sets the zoom options, waits half a second, then loads the HTML and calls the
 * shared runFrontService callback with true. Leaving by the back button or the hardware back key
 * calls that callback with false, then switches to Main and finishes this activity.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Android.Print;
using Android.Graphics;
using Java.IO;

namespace GalreMex.droid
{
    [Activity(Label = "ResultHtml")]
    public class ResultHtml : Activity
    {
        WebView wv;
        Button bback, bprint;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.resulthtml);

            Setup();

        }
        public override void OnBackPressed()
        {
            BackPage();
        }
        void BackPage()
        {
            Lib.ConstProps.runFrontService?.Invoke(false);
            Libs.PagingLib.changeActivity(this, typeof(Main), 0);
            this.Finish();
        }
        /// <summary>
        /// Setup is async void, so OnCreate returns at the delay, before the HTML is loaded.
        /// </summary>
        async void Setup()
        {
            wv = FindViewById<WebView>(Resource.Id.webView1);
            bback = FindViewById<Button>(Resource.Id.backbtn);
            bprint = FindViewById<Button>(Resource.Id.printbtn);

            bback.Click += delegate { BackPage(); };
            bprint.Click += delegate
            {
                var now = DateTime.Now;
                // The timestamp only goes down to the second, so two prints within the same second
                // get the same name.
                var file = System.IO.Path.Combine(Lib.ConstProps.DownloadPath,
                  "bill-" + now.ToString("dd.MM.yyyy.HH.mm.ss") + ".pdf");
                try
                {
                    // If deleting an older file with the same name fails, the error is ignored and
                    // printing still goes ahead.
                    if (System.IO.File.Exists(file)) System.IO.File.Delete(file);
                }
                catch { }

                try
                {
                    PrintManager printManager = (PrintManager)GetSystemService(Context.PrintService);
                    // The path is passed to the adapter only as the document name.
                    PrintDocumentAdapter printAdapter = wv.CreatePrintDocumentAdapter(file);
                    printManager.Print("MyPrintJob", printAdapter, new PrintAttributes.Builder().Build());
                }
                catch
                {
                    Libs.PagingLib.showAlert(this, "Error", "Some error occurd!", 0);
                }

            };
            wv.Settings.BuiltInZoomControls = true;
            wv.Settings.DisplayZoomControls = true;
            wv.Settings.DefaultZoom = WebSettings.ZoomDensity.Far;
            // Any error in these settings is swallowed, so the HTML still loads even if they fail.
            try
            {
                wv.SetInitialScale(1);
                wv.Settings.LoadWithOverviewMode = true;
                wv.Settings.UseWideViewPort = true;
            }
            catch { }

            await Task.Delay(500);
            wv.LoadData(Lib.ConstProps.ResultHtml, "text/html", null);
            Lib.ConstProps.runFrontService?.Invoke(true);
        }
    }
}
