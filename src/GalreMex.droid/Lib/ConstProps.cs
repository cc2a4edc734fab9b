/*
 * Holds the app's shared static state: the repositories, the cached lists read from them, the
 * current activity, fonts and the selected ids, plus helpers for adding records, menu navigation,
 * currency conversion and bill output. LoadProps must run after localPath is set, because it
 * builds the database folder from it and fills the money type, person and price caches.
 * GetConvertPrise reads the moneyPrices cache, so it depends on LoadProps having succeeded. The
 * menu and bill helpers act on LastActivity, so it must point to the activity currently shown.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GalreMex;
using GalreMex.Repo;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using System.IO;
using System.Linq;

namespace GalreMex.droid.Lib
{
    public static class ConstProps
    {
        #region database
        /// <summary>
        /// These repository instances are shared, and ShowBill also passes them on to MakeBill.
        /// </summary>
        public static MoneyTypeRepo moneyTypeRepo = new MoneyTypeRepo();
        public static MoneyPriceRepo moneyPriceRepo = new MoneyPriceRepo();
        public static PersonRepo personRepo = new PersonRepo();
        public static BillRepo billRepo = new BillRepo();
        public static BillGoupRepo billGoupRepo = new BillGoupRepo();

        /// <summary>
        /// LoadProps fills moneyTypes, persons and moneyPrices; bills and billGroups are only
        /// assigned from outside this class, so they stay null until then.
        /// </summary>
        public static List<Models.MoneyType> moneyTypes;
        public static List<Models.MoneyPrice> moneyPrices;
        public static List<Models.Person> persons;
        public static List<Models.Bill> bills;
        public static List<Models.BillGroup> billGroups;
        #endregion

        public static string localPath { get; set; }
        public static string DownloadPath { get; set; }
        public static Service LastService { get; set; }
        public static Activity LastActivity { get; set; }
        public static Typeface font400 { get; set; }
        public static Typeface font900 { get; set; }
        public static string ResultHtml { get; set; }
        public static Action<bool> runFrontService { get; set; }
        public const string SelectedColor = "#cb5476";
        public const string NormalColor = "#555555";

        #region selection
        public static int SelectedPerson { get; set; }
        public static int SelectedGroupBill { get; set; }
        public static int SelectedBill { get; set; }
        #endregion

        /// <summary>
        /// Returns false instead of throwing on any failure, including a null localPath. The DB
        /// folder is created before any read so the repositories find their path. A null read
        /// result becomes an empty list, so callers can enumerate these three caches after a true
        /// result.
        /// </summary>
        public static async Task<bool> LoadProps()
        {
            try
            {
                SharedConstProp.DBPath = Path.Combine(localPath, "DB");
                Directory.CreateDirectory(SharedConstProp.DBPath);
                moneyTypes = await moneyTypeRepo.ReadAll() ?? new List<Models.MoneyType>();
                persons = await personRepo.ReadAll() ?? new List<Models.Person>();
                moneyPrices = await moneyPriceRepo.ReadAll() ?? new List<Models.MoneyPrice>();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Waits on the repository's Add by reading Result, so the caller is held until it
        /// completes. The list is passed by ref so a null cache can be replaced with a new list. If
        /// Add returns null, nothing changes. With add false the record is still saved and a null
        /// list is still created, but the record is not cached. A saved record goes to index 0, so
        /// the newest item comes first.
        /// </summary>
        public static void AddItem<T>(T item, ref List<T> items,IRepo<T> repo,bool add=true) where T : class, new()
        {
            var res = repo.Add(item).Result;
            if (res != null)
            {
                if (items == null)
                    items = new List<T>();
                if (add)
                    items.Insert(0, res);
            }

        }

        /// <summary>
        /// Same steps as the IRepo overload, for the separate bill repository interface.
        /// </summary>
        public static void AddItem<T>(T item, ref List<T> items, IBillRepo<T> repo, bool add = true) where T : class, new()
        {
            var res = repo.Add(item).Result;
            if (res != null)
            {
                if (items == null)
                    items = new List<T>();
                if (add)
                    items.Insert(0, res);
            }
        }
        /// <summary>
        /// Same steps again, for the group bill repository interface.
        /// </summary>
        public static void AddItem<T>(T item, ref List<T> items, IGroupBillRepo<T> repo, bool add = true) where T : class, new()
        {
            var res = repo.Add(item).Result;
            if (res != null)
            {
                if (items == null)
                    items = new List<T>();
                if (add)
                    items.Insert(0, res);
            }

        }

        /// <summary>
        /// Returns true only when a menu item was picked and mapped to an activity, after switching
        /// to it.
        /// </summary>
        public static async Task<bool> MenuIsClicked(string currentItem = "People")
        {
            var menuItem = await Libs.PagingLib.showMenu(LastActivity, currentItem, 0);
            if (menuItem != null)
            {
                var nxt = GetTypeMenu(menuItem);
                if (nxt != null)
                {
                    Libs.PagingLib.changeActivity(LastActivity, nxt, 0);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Labels not listed here return null, so MenuIsClicked stays on the current screen.
        /// </summary>
        private static Type GetTypeMenu(string selectedMenu)
        {

            switch (selectedMenu)
            {
                case "People": return typeof(Main);
                case "Money Type": return typeof(MoneyTypeActivity);
                case "Money Value": return typeof(MoneyValueActivity);
            }
            return null;
        }
        /// <summary>
        /// A stored rate from fromType to toType is used as is. Otherwise the reverse rate is
        /// inverted. Example: 10 from type 1 to type 2 with only a 2→1 price of 4 gives 10 × 0.25 =
        /// 2.5. With no rate in either direction it returns 0.
        /// </summary>
        public static double GetConvertPrise(double prise, int fromType, int toType)
        {
            var m = moneyPrices.FirstOrDefault(x => x.fk_from_moneyType_moneyPrice_id == fromType && x.fk_to_moneyType_moneyPrice_id == toType);
            var isDirect = true;
            if (m == null)
            {
                m = moneyPrices.FirstOrDefault(x => x.fk_from_moneyType_moneyPrice_id == toType && x.fk_to_moneyType_moneyPrice_id == fromType);
                isDirect = false;
            }
            if (m == null)
                return 0;
            double rate = isDirect ? m.Price : 1 / m.Price;
            return prise * rate;
        }




        /// <summary>
        /// Paid bills are removed unless det.AddPaied is set. An empty result produces no output.
        /// </summary>
        public static async Task ShowBill(BillWords.CalculateDetail det, List<Models.Bill> bills)
        {
            if (!det.AddPaied)
                bills = bills.Where(m => !m.IsPaied).ToList();

            if (bills?.Count > 0)
            {
                BillWords.IBillWords words;
                if (det.IsPersian)
                    words = new BillWords.PerBill();
                else
                    words = new BillWords.EnBill();
                if (det.IsPDF)
                {
                    // The HTML is kept in ResultHtml, then the app switches to the ResultHtml
                    // activity and finishes the current one.
                    ResultHtml = await MakeBill.Html(bills, words, det.FinalType, personRepo, billGoupRepo, moneyTypeRepo);
                    Libs.PagingLib.changeActivity(LastActivity, typeof(droid.ResultHtml), 0);
                    LastActivity.Finish();
                }
                else
                {
                    // The text version is shown in place, on the current activity.
                    var res = await MakeBill.Txt(bills, words, det.AddSex, det.AddDate, det.AddPaied, det.FinalType, personRepo, billGoupRepo, moneyTypeRepo);
                    await Libs.PagingLib.showText(LastActivity, det.IsPersian, res, 0);
                }
            }
        }
    }
}
