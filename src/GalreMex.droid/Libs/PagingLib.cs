/*
 * Shows modal dialogs and switches screens for an Android app, one dialog at a time. All dialog
 * methods share the static alertDialog and the isDialogShowing flag, and most open by closing
 * whatever dialog is already up. The awaitable dialog methods build the dialog and wire button
 * handlers that set Resault, store a local answer and call removeDialog. They then poll
 * isDialogShowing every 500 ms on the thread pool and return that answer, or null or false when
 * Resault is false. showAddBill uses MakeBill to build the Bill it returns, and uses
 * GetResultPrise to show a live preview while the user types.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;
using GalreMex.Models;
using GalreMex.droid.Lib;
using GalreMex.droid.Lib.BillWords;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GalreMex.droid.Libs
{
    public static class PagingLib
    {
        /// <summary>
        /// The one dialog currently on screen. Every show method replaces it, and removeDialog
        /// closes it and sets it back to null.
        /// </summary>
        private static AlertDialog alertDialog { get; set; }
        /// <summary>
        /// The polling loops in the show methods wait on this flag. Only removeDialog sets it to
        /// false, so whatever closes a dialog must go through removeDialog or the awaiting caller
        /// keeps polling.
        /// </summary>
        public static bool isDialogShowing { get; private set; } = false;
        /// <summary>
        /// Set by the confirm or choice buttons and read after polling ends. The dialogs that
        /// return an answer reset it to false when they open, so a Cancel press yields false or
        /// null.
        /// </summary>
        public static bool Resault { get; private set; } = false;
        public static int intRes { get; private set; } = 0;
        /// <summary>
        /// Waits delay milliseconds (5000 by default, none when 0), then swaps the activity's
        /// layout for resource id and runs callBack. The method is async void, so the caller gets
        /// control back at the first await and cannot wait for the swap.
        /// </summary>
        public static async void changePage(int id, Activity activity, int delay = 5000, Action callBack = null)
        {
            if (delay != 0) await Task.Delay(delay);
            activity.SetContentView(id);
            callBack?.Invoke();
        }
        /// <summary>
        /// Starts a new activity of type Page from the given activity after the same optional
        /// delay. The caller cannot await it.
        /// </summary>
        public static async void changeActivity(Activity activity, Type Page, int delay = 5000)
        {
            if (delay != 0) await Task.Delay(delay);
            var intent = new Intent(activity, Page);
            activity.StartActivity(intent);
        }
        /// <summary>
        /// Starting an activity from a Service needs the NewTask flag, because a service context
        /// has no task of its own.
        /// </summary>
        public static async void changeActivity(Android.App.Service service, Type Page, int delay = 5000)
        {
            if (delay != 0) await Task.Delay(delay);
            var intent = new Intent(service, Page);
            intent.SetFlags(ActivityFlags.NewTask);
            service.StartActivity(intent);
        }
        /// <summary>
        /// Shows a caller-supplied view as an untitled loading dialog. It has no buttons, so only
        /// removeDialog closes it, and nothing polls for it.
        /// </summary>
        public static async void showLoading(Activity activity, View dialogView, int delay = 0)
        {
            if (isDialogShowing) removeDialog();
            // The flag is raised before the optional delay, so removeDialog can lower it during
            // the wait even though the dialog has not been created yet.
            isDialogShowing = true;
            if (delay != 0) await Task.Delay(delay);
            alertDialog = new AlertDialog.Builder(activity).Create();
            // The title feature has to be requested before Show to take effect.
            alertDialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            // Touching outside the dialog does not close it, so the user has to use one of the
            // dialog's own buttons.
            alertDialog.SetCanceledOnTouchOutside(false);
            alertDialog.SetView(dialogView);
            alertDialog.Show();
        }
        /// <summary>
        /// Asks a yes/no question in the Yes_No_Message layout. The result is true only when OK was
        /// pressed, and false after Cancel.
        /// </summary>
        public static async Task<bool> showConfirm(Activity activity, String title = "Note", String message = "Are you sure?", String cancel = "Cancel", String ok = "OK", int delay = 0)
        {
            if (isDialogShowing) removeDialog();
            isDialogShowing = true;
            Resault = false;
            // The view is inflated before the delay, and its fields are filled after Show. This
            // works because the handlers and texts are set on the same view object that was handed
            // to the dialog.
            View dialogView = activity.LayoutInflater.Inflate(Resource.Layout.Yes_No_Message, null);
            if (delay != 0) await Task.Delay(delay);
            alertDialog = new AlertDialog.Builder(activity).Create();
            alertDialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            alertDialog.SetCanceledOnTouchOutside(false);
            alertDialog.SetView(dialogView);
            alertDialog.Show();
            TextView tvtitle = dialogView.FindViewById<TextView>(Resource.Id.tvtitle);
            tvtitle.Text = title;
            TextView tvmessage = dialogView.FindViewById<TextView>(Resource.Id.tvmessage);
            tvmessage.Text = message;
            Button bcancel = dialogView.FindViewById<Button>(Resource.Id.bcancel);
            bcancel.Text = cancel;
            Button bok = dialogView.FindViewById<Button>(Resource.Id.bok);
            bok.Text = ok;

            bcancel.Click += (o, e) =>
            {
                Resault = false;
                removeDialog();
            };
            bok.Click += (o, e) =>
            {
                Resault = true;
                removeDialog();
            };
            // The wait runs on a thread-pool task so the UI thread stays free to deliver the
            // button clicks. Because of the 500 ms poll, the answer can arrive up to about half a
            // second after the click.
            return await Task.Run(async () =>
            {
                while (isDialogShowing)
                {
                    await Task.Delay(500);
                }
                return Resault;
            });
        }
        /// <summary>
        /// Offers three menu targets and returns "People", "Money Type" or "Money Value", or null
        /// on Cancel. The button matching currentItem is disabled so the user cannot pick the
        /// screen they are already on.
        /// </summary>
        public static async Task<string> showMenu(Activity activity, string currentItem = "People", int delay = 0)
        {
            if (isDialogShowing) removeDialog();
            isDialogShowing = true;
            Resault = false;
            string resMenu = "";
            View dialogView = activity.LayoutInflater.Inflate(Resource.Layout.menu, null);
            if (delay != 0) await Task.Delay(delay);
            alertDialog = new AlertDialog.Builder(activity).Create();
            alertDialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            alertDialog.SetCanceledOnTouchOutside(false);
            alertDialog.SetView(dialogView);
            alertDialog.Show();
            Button bpeople = dialogView.FindViewById<Button>(Resource.Id.bPeople);
            Button bmtype = dialogView.FindViewById<Button>(Resource.Id.bMoneyType);
            Button bmvalue = dialogView.FindViewById<Button>(Resource.Id.bMoneyValue);
            Button bcancel = dialogView.FindViewById<Button>(Resource.Id.bcancel);
            bcancel.Click += (o, e) =>
            {
                Resault = false;
                removeDialog();
            };
            bpeople.Click += (o, e) =>
            {
                Resault = true;
                resMenu = "People";
                removeDialog();
            };
            bmtype.Click += (o, e) =>
            {
                Resault = true;
                resMenu = "Money Type";
                removeDialog();
            };
            bmvalue.Click += (o, e) =>
            {
                Resault = true;
                resMenu = "Money Value";
                removeDialog();
            };
            // These are exact string matches. A currentItem that matches none of the three leaves
            // every button enabled.
            if (currentItem == "People") bpeople.Enabled = false;
            if (currentItem == "Money Type") bmtype.Enabled = false;
            if (currentItem == "Money Value") bmvalue.Enabled = false;
            return await Task.Run(async () =>
            {
                while (isDialogShowing)
                {
                    await Task.Delay(500);
                }
                return Resault ? resMenu : null;
            });
        }
        /// <summary>
        /// Shows the long-press menu for an item and returns "Edit", "Paied", "Delete", or null on
        /// Cancel. The long_press_menu layout reuses the button ids bPeople, bMoneyType and
        /// bMoneyValue for these three actions.
        /// </summary>
        public static async Task<string> showLongPressMenu(Activity activity, bool hasPaidItem = true, int delay = 0)
        {
            if (isDialogShowing) removeDialog();
            isDialogShowing = true;
            Resault = false;
            string resMenu = "";
            View dialogView = activity.LayoutInflater.Inflate(Resource.Layout.long_press_menu, null);
            if (delay != 0) await Task.Delay(delay);
            alertDialog = new AlertDialog.Builder(activity).Create();
            alertDialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            alertDialog.SetCanceledOnTouchOutside(false);
            alertDialog.SetView(dialogView);
            alertDialog.Show();
            Button bedit = dialogView.FindViewById<Button>(Resource.Id.bPeople);
            Button bpaid = dialogView.FindViewById<Button>(Resource.Id.bMoneyType);
            Button bdelete = dialogView.FindViewById<Button>(Resource.Id.bMoneyValue);
            Button bcancel = dialogView.FindViewById<Button>(Resource.Id.bcancel);
            bcancel.Click += (o, e) =>
            {
                Resault = false;
                removeDialog();
            };
            bedit.Click += (o, e) =>
            {
                Resault = true;
                resMenu = "Edit";
                removeDialog();
            };
            bpaid.Click += (o, e) =>
            {
                Resault = true;
                resMenu = "Paied";
                removeDialog();
            };
            bdelete.Click += (o, e) =>
            {
                Resault = true;
                resMenu = "Delete";
                removeDialog();
            };
            // With hasPaidItem false, the Paied button is set to Gone, so it is hidden and takes
            // no space in the layout.
            bpaid.Visibility = hasPaidItem ? ViewStates.Visible : ViewStates.Gone;
            return await Task.Run(async () =>
            {
                while (isDialogShowing)
                {
                    await Task.Delay(500);
                }
                return Resault ? resMenu : null;
            });
        }
        /// <summary>
        /// Asks for a single name, prefilled with text. OK is ignored until the input has at least
        /// minLen characters. For example, with minLen 3, "ab" leaves the dialog open, while "abc"
        /// closes it and returns "abc". Cancel returns null.
        /// </summary>
        public static async Task<string> showAddItem(Activity activity, String text = "", int minLen = 3, int delay = 0)
        {
            if (isDialogShowing) removeDialog();
            isDialogShowing = true;
            Resault = false;
            string nameRes = "";
            View dialogView = activity.LayoutInflater.Inflate(Resource.Layout.add_item, null);
            if (delay != 0) await Task.Delay(delay);
            alertDialog = new AlertDialog.Builder(activity).Create();
            alertDialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            alertDialog.SetCanceledOnTouchOutside(false);
            alertDialog.SetView(dialogView);
            alertDialog.Show();
            Button bcancel = dialogView.FindViewById<Button>(Resource.Id.bcancel);
            Button bok = dialogView.FindViewById<Button>(Resource.Id.bok);
            EditText name = dialogView.FindViewById<EditText>(Resource.Id.etname);
            name.Text = text;
            bcancel.Click += (o, e) =>
            {
                Resault = false;
                removeDialog();
            };
            bok.Click += (o, e) =>
            {
                // A null Text makes the comparison false, so OK does nothing in that case.
                if (name.Text?.Length >= minLen)
                {
                    nameRes = name.Text;
                    Resault = true;
                    removeDialog();
                }
            };
            return await Task.Run(async () =>
            {
                while (isDialogShowing)
                {
                    await Task.Delay(500);
                }
                return Resault ? nameRes : null;
            });
        }
        /// <summary>
        /// Edits the given Person, or a new one when null is passed. Its fields are written only
        /// when OK is accepted, and the same object is then returned. Cancel returns null and
        /// leaves the person untouched.
        /// </summary>
        public static async Task<Person> showAddPerson(Activity activity, Person person = null, int delay = 0)
        {
            if (isDialogShowing) removeDialog();
            isDialogShowing = true;
            Resault = false;
            if (person == null) person = new Person();
            View dialogView = activity.LayoutInflater.Inflate(Resource.Layout.add_person, null);
            if (delay != 0) await Task.Delay(delay);
            alertDialog = new AlertDialog.Builder(activity).Create();
            alertDialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            alertDialog.SetCanceledOnTouchOutside(false);
            alertDialog.SetView(dialogView);
            alertDialog.Show();
            Button bcancel = dialogView.FindViewById<Button>(Resource.Id.bcancel);
            Button bok = dialogView.FindViewById<Button>(Resource.Id.bok);
            Button bsex = dialogView.FindViewById<Button>(Resource.Id.bsex);
            // The sex button shows the enum name. The toggle and the save both compare that text
            // with "Woman".
            bsex.Text = person.Sex.ToString();
            bsex.Click += (o, e) =>
            {
                // Any text other than "Woman", including the initial "Man", flips to "Woman".
                // "Woman" flips to "Man".
                bsex.Text = bsex.Text == "Woman" ? "Man" : "Woman";
            };
            EditText name = dialogView.FindViewById<EditText>(Resource.Id.etname);
            name.Text = person.Name;
            EditText number = dialogView.FindViewById<EditText>(Resource.Id.etnumber);
            number.Text = person.Number;
            bcancel.Click += (o, e) =>
            {
                Resault = false;
                removeDialog();
            };
            bok.Click += (o, e) =>
            {
                // Accepts only a name of at least 3 characters and a number of at least 9
                // characters. Otherwise OK does nothing.
                if (name.Text?.Length >= 3 && number.Text?.Length >= 9)
                {
                    person.Name = name.Text;
                    person.Number = number.Text;
                    person.Sex = bsex.Text == "Woman" ? Sex.Woman : Sex.Man;
                    Resault = true;
                    removeDialog();
                }
            };
            return await Task.Run(async () =>
            {
                while (isDialogShowing)
                {
                    await Task.Delay(500);
                }
                return Resault ? person : null;
            });
        }
        /// <summary>
        /// Edits an exchange rate from one money type to another. From and To are chosen by tapping
        /// buttons that cycle through moneyTypes. The method returns the updated price, or null on
        /// Cancel or when there are not enough money types. With isEdit set, both type buttons are
        /// locked.
        /// </summary>
        public static async Task<MoneyPrice> showAddPrice(Activity activity, List<MoneyType> moneyTypes, MoneyPrice price = null,bool isEdit = false, int delay = 0)
        {
            // isDialogShowing is not raised until the type checks below pass, because they may
            // show and await an error alert first.
            if (isDialogShowing) removeDialog();
            if (price == null) price = new MoneyPrice();
            // An id of 0 marks a new price, which defaults to the first type. Otherwise the stored
            // id is looked up, and an id not found in moneyTypes gives null.
            MoneyType typeFrom = price.fk_from_moneyType_moneyPrice_id == 0 ? moneyTypes.FirstOrDefault() : moneyTypes.FirstOrDefault(m => m.Id == price.fk_from_moneyType_moneyPrice_id);
            if (typeFrom == null)
            {
                await showAlert(activity, "Error", "Please first add Money Type!");
                return null;
            }
            // For a new price, To defaults to the first type that differs from From. With only one
            // type this is null, and the method shows an error and returns.
            MoneyType typeTo = price.fk_to_moneyType_moneyPrice_id == 0 ? moneyTypes.FirstOrDefault(m => typeFrom.Id != m.Id) : moneyTypes.FirstOrDefault(m => m.Id == price.fk_to_moneyType_moneyPrice_id);
            if (typeTo == null)
            {
                await showAlert(activity, "Error", "Please first add Money Type!");
                return null;
            }
            // These positions are where the cycling click handlers continue from.
            int typeIndex = moneyTypes.FindIndex(m => m.Id == typeFrom.Id);
            int type2Index = moneyTypes.FindIndex(m => m.Id == typeTo.Id);
            // Guards the two-type case, where each button's handler clicks the other one. The flag
            // lets that chain run only one step.
            bool justTwo = false;
            isDialogShowing = true;
            Resault = false;
            View dialogView = activity.LayoutInflater.Inflate(Resource.Layout.add_price, null);
            if (delay != 0) await Task.Delay(delay);
            alertDialog = new AlertDialog.Builder(activity).Create();
            alertDialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            alertDialog.SetCanceledOnTouchOutside(false);
            alertDialog.SetView(dialogView);
            alertDialog.Show();
            TextView resultText = dialogView.FindViewById<TextView>(Resource.Id.tvResult);
            Button bcancel = dialogView.FindViewById<Button>(Resource.Id.bcancel);
            Button bok = dialogView.FindViewById<Button>(Resource.Id.bok);
            Button bFrom = dialogView.FindViewById<Button>(Resource.Id.bsex);
            bFrom.Text = typeFrom.Name;
            Button bTo = dialogView.FindViewById<Button>(Resource.Id.bsexTo);
            bTo.Text = typeTo.Name;
            EditText pricing = dialogView.FindViewById<EditText>(Resource.Id.etname);
            pricing.Text = price.Price.ToString(CultureInfo.InvariantCulture);
            bFrom.Click += (o, e) =>
            {
                // With three or more types, From advances with wrap-around and skips the type
                // currently chosen as To. For example, with A, B, C, From A and To B, a tap moves
                // to B, which equals To, and then to C.
                if (moneyTypes.Count > 2)
                {
                    typeIndex++;
                    if (typeIndex >= moneyTypes.Count) typeIndex = 0;
                    typeFrom = moneyTypes[typeIndex];
                    while (typeTo.Id == typeFrom.Id)
                    {
                        typeIndex++;
                        if (typeIndex >= moneyTypes.Count) typeIndex = 0;
                        typeFrom = moneyTypes[typeIndex];
                    }
                }
                else
                {
                    // With exactly two types, no third type exists, so From takes the old To and
                    // the handler then clicks bTo once so that To takes the other type. For A to
                    // B, From becomes B, the nested bTo click sets To to A and resets justTwo, and
                    // the result is B to A, a swap.
                    typeFrom = moneyTypes.FirstOrDefault(m => m.Id != typeFrom.Id && m.Id != typeTo.Id) ?? typeTo;
                    if (!justTwo)
                    {
                        justTwo = true;
                        bTo.PerformClick();
                    }
                    else justTwo = false;
                }
                bFrom.Text = typeFrom.Name;
                // Assigning the text to itself fires AfterTextChanged, which redraws resultText
                // with the new type names.
                pricing.Text = pricing.Text;
            };
            bTo.Click += (o, e) =>
            {
                if (moneyTypes.Count > 2)
                {
                    type2Index++;
                    if (type2Index >= moneyTypes.Count) type2Index = 0;
                    typeTo = moneyTypes[type2Index];
                    while (typeTo.Id == typeFrom.Id)
                    {
                        type2Index++;
                        if (type2Index >= moneyTypes.Count) type2Index = 0;
                        typeTo = moneyTypes[type2Index];
                    }
                }
                else
                {
                    // This mirrors the From handler. With two types, To takes the old From and
                    // bFrom is clicked once so that the pair swaps.
                    typeTo = moneyTypes.FirstOrDefault(m => m.Id != typeFrom.Id && m.Id != typeTo.Id) ?? typeFrom;
                    if (!justTwo)
                    {
                        justTwo = true;
                        bFrom.PerformClick();
                    }
                    else justTwo = false;
                }
                bTo.Text = typeTo.Name;
                pricing.Text = pricing.Text;
            };
            pricing.AfterTextChanged += (o, e) =>
            {
                // Text that does not parse under the invariant culture is shown as a rate of 0.
                // Parsed rates are formatted N2, for example 1234.5 as 1,234.50 under an English
                // culture.
                if (!Double.TryParse(pricing.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double rate))
                {
                    resultText.Text = $"1 {typeFrom.Name} => 0 {typeTo.Name}";
                }
                else resultText.Text = $"1 {typeFrom.Name} =>  {rate.ToString("N2")} {typeTo.Name}";
            };
            // The initial text round-trips price.Price through invariant formatting and parsing,
            // so it parses back to the same number.
            resultText.Text = $"1 {typeFrom.Name} => {Double.Parse(pricing.Text, CultureInfo.InvariantCulture).ToString("N2")} {typeTo.Name}";
            bTo.Enabled = !isEdit;
            bFrom.Enabled = !isEdit;
            bcancel.Click += (o, e) =>
            {
                Resault = false;
                removeDialog();
            };
            bok.Click += (o, e) =>
            {
                // Only rates that parse and are zero or more are saved. A negative or unparsable
                // value leaves the dialog open.
                if (double.TryParse(pricing.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double num))
                {
                    if (num >= 0)
                    {
                        price.fk_from_moneyType_moneyPrice_id = typeFrom.Id;
                        price.fk_to_moneyType_moneyPrice_id = typeTo.Id;
                        price.Price = num;
                        Resault = true;
                        removeDialog();
                    }
                }
            };
            return await Task.Run(async () =>
            {
                while (isDialogShowing)
                {
                    await Task.Delay(500);
                }
                return Resault ? price : null;
            });
        }
        /// <summary>
        /// Creates or edits a Bill. It returns null without opening a dialog when there are no
        /// money types, and null on Cancel. On OK it returns a newly built Bill that keeps the
        /// original Id.
        /// </summary>
        public static async Task<Bill> showAddBill(Activity activity, List<MoneyType> moneyTypes, Bill bill = null, int delay = 0)
        {
            if (isDialogShowing) removeDialog();
            if (moneyTypes == null || moneyTypes.Count == 0)
            {
                await showAlert(activity, "Error", "Please first add Money Type!");
                return null;
            }
            if (bill == null) bill = new Bill();
            // A money type id of 0, or one not found in the list, falls back to the first type.
            MoneyType curPType = bill.fk_moneyType_bill_id == 0 ? moneyTypes[0] : moneyTypes.FirstOrDefault(m => m.Id == bill.fk_moneyType_bill_id);
            if (curPType == null) curPType = moneyTypes[0];
            // The discount type is kept as an int so that the toggle below can flip it between the
            // enum values 0 and 1.
            int curDType = (int)bill.DiscountType;
            isDialogShowing = true;
            Resault = false;
            View dialogView = activity.LayoutInflater.Inflate(Resource.Layout.add_bill_dialog, null);
            if (delay != 0) await Task.Delay(delay);
            alertDialog = new AlertDialog.Builder(activity).Create();
            alertDialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            alertDialog.SetCanceledOnTouchOutside(false);
            alertDialog.SetView(dialogView);
            alertDialog.Show();
            TextView resultText = dialogView.FindViewById<TextView>(Resource.Id.tvResult);
            Button bcancel = dialogView.FindViewById<Button>(Resource.Id.bcancel);
            Button bok = dialogView.FindViewById<Button>(Resource.Id.bok);
            Button bPType = dialogView.FindViewById<Button>(Resource.Id.bTPrice);
            bPType.Text = curPType.Name;
            Button bDiscType = dialogView.FindViewById<Button>(Resource.Id.bDiscType);
            bDiscType.Text = ((DiscountType)curDType).ToString();
            EditText etName = dialogView.FindViewById<EditText>(Resource.Id.etname);
            etName.Text = bill.Title;
            EditText etBillDate = dialogView.FindViewById<EditText>(Resource.Id.etBillDate);
            // Dates are shown as dd.MM.yyyy and parsed back on OK with exactly that format.
            etBillDate.Text = bill.CreationTime.ToString("dd.MM.yyyy");
            EditText etPaiedDate = dialogView.FindViewById<EditText>(Resource.Id.etPaiedDate);
            // DateTime.MinValue stands for "not paid" and is shown as an empty field.
            etPaiedDate.Text = bill.PaiedTime == DateTime.MinValue ? "" : bill.PaiedTime.ToString("dd.MM.yyyy");
            EditText etCount = dialogView.FindViewById<EditText>(Resource.Id.etCount);
            etCount.Text = bill.Count.ToString();
            EditText etPrise = dialogView.FindViewById<EditText>(Resource.Id.etPrise);
            // The comma is swapped for a dot so that numbers formatted in a comma-decimal culture
            // parse under the invariant culture on save. For example, "12,5" becomes "12.5".
            etPrise.Text = bill.Price.ToString().Replace(",", ".");
            EditText etDiscount = dialogView.FindViewById<EditText>(Resource.Id.etDiscount);
            etDiscount.Text = bill.Discount.ToString().Replace(",", ".");
            CheckBox chIspaid = dialogView.FindViewById<CheckBox>(Resource.Id.chIspaid);
            chIspaid.Checked = bill.IsPaied;
            CheckBox chIsdebit = dialogView.FindViewById<CheckBox>(Resource.Id.chIsdebit);
            chIsdebit.Checked = bill.IsDebt;
            etPaiedDate.Enabled = chIspaid.Checked;
            bPType.Click += (o, e) =>
            {
                // Moves to the next type. Past the end, ElementAtOrDefault gives null and the
                // selection wraps to the first type. The preview is then recomputed.
                curPType = moneyTypes.ElementAtOrDefault(moneyTypes.IndexOf(curPType) + 1);
                if (curPType == null) curPType = moneyTypes[0];
                bPType.Text = curPType.Name;
                GetResultPrise(resultText, etCount.Text, etPrise.Text, etDiscount.Text, (DiscountType)curDType, curPType);
            };
            bDiscType.Click += (o, e) =>
            {
                // Alternates between discount type 0 and discount type 1.
                curDType = curDType == 0 ? 1 : 0;
                bDiscType.Text = ((DiscountType)curDType).ToString();
                GetResultPrise(resultText, etCount.Text, etPrise.Text, etDiscount.Text, (DiscountType)curDType, curPType);
            };
            chIspaid.CheckedChange += (o, e) =>
            {
                etPaiedDate.Enabled = chIspaid.Checked;
                // Checking Paid fills in today's date and enables the field. Unchecking clears and
                // disables it.
                if (chIspaid.Checked) etPaiedDate.Text = DateTime.Now.ToString("dd.MM.yyyy");
                else etPaiedDate.Text = "";
            };
            etDiscount.AfterTextChanged += (o, e) =>
            {
                GetResultPrise(resultText, etCount.Text, etPrise.Text, etDiscount.Text, (DiscountType)curDType, curPType);
            };
            etCount.AfterTextChanged += (o, e) =>
            {
                GetResultPrise(resultText, etCount.Text, etPrise.Text, etDiscount.Text, (DiscountType)curDType, curPType);
            };
            etPrise.AfterTextChanged += (o, e) =>
            {
                GetResultPrise(resultText, etCount.Text, etPrise.Text, etDiscount.Text, (DiscountType)curDType, curPType);
            };
            // Draws the preview once for the initial values, because the text watchers fire only
            // on later edits.
            GetResultPrise(resultText, etCount.Text, etPrise.Text, etDiscount.Text, (DiscountType)curDType, curPType);
            bcancel.Click += (o, e) =>
            {
                Resault = false;
                removeDialog();
            };
            bok.Click += (o, e) =>
            {
                DateTime paiedDate = DateTime.MinValue;
                // These checks must all hold before saving. The name needs at least 3 characters
                // and the count must not be empty. Price and discount must parse under the
                // invariant culture, and the bill date must match dd.MM.yyyy exactly. The paid
                // date is parsed only when Paid is checked, so for an unpaid bill paiedDate stays
                // MinValue.
                if (etName.Text?.Length >= 3 && etCount.Text?.Length >= 1 && double.TryParse(etPrise.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _) && double.TryParse(etDiscount.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _) && DateTime.TryParseExact(etBillDate.Text, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime createDate) && (!chIspaid.Checked || chIspaid.Checked && DateTime.TryParseExact(etPaiedDate.Text, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out paiedDate)))
                {
                    // The person and bill group come from ConstProps.SelectedPerson and
                    // ConstProps.SelectedGroupBill, not from the incoming bill. The local bill is
                    // replaced by a new object, so the instance passed in is not modified.
                    bill = MakeBill(bill.Id, ConstProps.SelectedPerson, ConstProps.SelectedGroupBill, etName.Text, etCount.Text, etPrise.Text, etDiscount.Text, (DiscountType)curDType, chIspaid.Checked, chIsdebit.Checked, createDate, paiedDate, curPType);
                    Resault = true;
                    removeDialog();
                }
            };
            return await Task.Run(async () =>
            {
                while (isDialogShowing)
                {
                    await Task.Delay(500);
                }
                return Resault ? bill : null;
            });
        }
        /// <summary>
        /// Collects output options for a calculation: the final money type, checkbox flags, and
        /// whether PDF output is wanted. It returns null right away when moneyTypes is empty, and
        /// null on Cancel.
        /// </summary>
        public static async Task<CalculateDetail> GetCalculateDetail(Activity activity, List<MoneyType> moneyTypes, int delay = 0)
        {
            if (isDialogShowing) removeDialog();
            CalculateDetail cal = new CalculateDetail();
            MoneyType type = moneyTypes.FirstOrDefault();
            if (type == null) return null;
            int typeIndex = 0;
            isDialogShowing = true;
            Resault = false;
            View dialogView = activity.LayoutInflater.Inflate(Resource.Layout.get_calculate, null);
            if (delay != 0) await Task.Delay(delay);
            alertDialog = new AlertDialog.Builder(activity).Create();
            alertDialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            alertDialog.SetCanceledOnTouchOutside(false);
            alertDialog.SetView(dialogView);
            alertDialog.Show();
            Button bcancel = dialogView.FindViewById<Button>(Resource.Id.bcancel);
            Button bok = dialogView.FindViewById<Button>(Resource.Id.bok);
            Button bpdf = dialogView.FindViewById<Button>(Resource.Id.bPdfRes);
            Button btype = dialogView.FindViewById<Button>(Resource.Id.btype);
            btype.Text = type.Name;
            CheckBox chPersion = dialogView.FindViewById<CheckBox>(Resource.Id.chPersion);
            CheckBox chSex = dialogView.FindViewById<CheckBox>(Resource.Id.chSex);
            CheckBox chDate = dialogView.FindViewById<CheckBox>(Resource.Id.chDate);
            CheckBox chPaid = dialogView.FindViewById<CheckBox>(Resource.Id.chPaid);
            // Cycles the final money type through the list with wrap-around.
            btype.Click += (o, e) =>
            {
                typeIndex++;
                if (typeIndex >= moneyTypes.Count) typeIndex = 0;
                type = moneyTypes[typeIndex];
                btype.Text = type.Name;
            };
            bcancel.Click += (o, e) =>
            {
                Resault = false;
                removeDialog();
            };
            // Marks PDF output and then runs the OK handler, so the checkbox values are still
            // collected. The same cal object is returned.
            bpdf.Click += (o, e) =>
            {
                cal.IsPDF = true;
                bok.PerformClick();
            };
            bok.Click += (o, e) =>
            {
                cal.IsPersian = chPersion.Checked;
                cal.AddDate = chDate.Checked;
                cal.AddPaied = chPaid.Checked;
                cal.AddSex = chSex.Checked;
                cal.FinalType = type;
                Resault = true;
                removeDialog();
            };
            return await Task.Run(async () =>
            {
                while (isDialogShowing)
                {
                    await Task.Delay(500);
                }
                return Resault ? cal : null;
            });
        }
        /// <summary>
        /// Builds a throwaway Bill with zero ids and an empty title from the raw field texts, then
        /// shows its GetSubTitle text, passing "Paied", as the live preview.
        /// </summary>
        private static void GetResultPrise(TextView resultText, string count, string prise, string discount, DiscountType discountType, MoneyType moneyType)
        {
            Bill bill = MakeBill(0, 0, 0, "", count, prise, discount, discountType, false, false, DateTime.Now, DateTime.Now, moneyType);
            resultText.Text = bill.GetSubTitle(ConstProps.moneyTypeRepo, "Paied");
        }
        /// <summary>
        /// Turns the raw field texts into a Bill. An empty count, price or discount becomes "0".
        /// Price and discount are parsed as invariant floats that allow thousands separators, and
        /// fall back to 0 when unparsable. For example, "1,234.5" gives 1234.5. Count is parsed as
        /// a plain integer.
        /// </summary>
        private static Bill MakeBill(int id, int person, int gbill, String title, String count, String prise, String discount, DiscountType discountType, bool isPaied, bool isDebt, DateTime createDate, DateTime paiedDate, MoneyType moneyType)
        {
            if (String.IsNullOrEmpty(count)) count = "0";
            if (String.IsNullOrEmpty(prise)) prise = "0";
            if (String.IsNullOrEmpty(discount)) discount = "0";
            Bill bill = new Bill
            {
                Id = id,
                fk_person_bill_id = person,
                fk_billGroup_bill_id = gbill,
                Count = int.Parse(count),
                Price = double.TryParse(prise, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double priceValue) ? priceValue : 0,
                Discount = double.TryParse(discount, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double discountValue) ? discountValue : 0,
                DiscountType = discountType,
                IsPaied = isPaied,
                IsDebt = isDebt,
                CreationTime = createDate,
                PaiedTime = paiedDate,
                Title = title,
                fk_moneyType_bill_id = moneyType.Id
            };
            return bill;
        }
        private static void removeFocuse(Activity act, EditText et1, EditText et2)
        {
            InputMethodManager imm = (InputMethodManager)act.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(et1.WindowToken, 0);
            imm.HideSoftInputFromWindow(et2.WindowToken, 0);
        }
        /// <summary>
        /// Shows the built-in loading layout with no buttons. Only removeDialog closes it.
        /// </summary>
        public static async void showLoading(Activity activity, int delay = 0)
        {
            if (isDialogShowing) removeDialog();
            isDialogShowing = true;
            View dialogView = activity.LayoutInflater.Inflate(Resource.Layout.loading, null);
            if (delay != 0) await Task.Delay(delay);
            alertDialog = new AlertDialog.Builder(activity).Create();
            alertDialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            alertDialog.SetCanceledOnTouchOutside(false);
            alertDialog.SetView(dialogView);
            alertDialog.Show();
        }
        /// <summary>
        /// Shows a one-button message. The returned task completes with true once the dialog is
        /// closed, which lets showAddPrice and showAddBill await the error before returning null.
        /// </summary>
        public static async Task<bool> showAlert(Activity activity, string title = "Error", string message = "Some error occurd!", int delay = 0)
        {
            if (isDialogShowing) removeDialog();
            if (delay != 0) await Task.Delay(delay);
            alertDialog = new AlertDialog.Builder(activity).Create();
            alertDialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            alertDialog.SetCanceledOnTouchOutside(false);
            View view = activity.LayoutInflater.Inflate(Resource.Layout.message_dialog, null);
            alertDialog.SetView(view);
            alertDialog.Show();
            // The flag is raised only after Show, and it is raised here even though the method has
            // no answer to return. It lets the poll below wait for the OK press.
            isDialogShowing = true;
            Button but = view.FindViewById<Button>(Resource.Id.btok);
            TextView tvtitle = view.FindViewById<TextView>(Resource.Id.tvtitle);
            tvtitle.Text = title;
            TextView tvmessage = view.FindViewById<TextView>(Resource.Id.tvmessage);
            tvmessage.Text = message;

            but.Click += (o, e) => removeDialog();
            return await Task.Run(async () =>
            {
                while (isDialogShowing)
                {
                    await Task.Delay(500);
                }
                return true;
            });
        }
        /// <summary>
        /// Shows text in a read-only dialog. The left button copies the text to the clipboard and
        /// keeps the dialog open, and OK closes it. isPersian switches the text direction to
        /// right-to-left. The task completes with true once the dialog is closed.
        /// </summary>
        public static async Task<bool> showText(Activity activity, bool isPersian, string text, int delay = 0)
        {
            if (isDialogShowing) removeDialog();
            if (delay != 0) await Task.Delay(delay);
            alertDialog = new AlertDialog.Builder(activity).Create();
            alertDialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            alertDialog.SetCanceledOnTouchOutside(false);
            View view = activity.LayoutInflater.Inflate(Resource.Layout.show_text, null);
            alertDialog.SetView(view);
            alertDialog.Show();
            isDialogShowing = true;
            Button bcancel = view.FindViewById<Button>(Resource.Id.bcancel);
            Button bok = view.FindViewById<Button>(Resource.Id.bok);

            bcancel.Click += (o, e) =>
            {
                setClipboard(text);
            };
            bok.Click += (o, e) =>
            {
                removeDialog();
            };
            TextView tvText = view.FindViewById<TextView>(Resource.Id.tvmeesage);
            tvText.Text = text;
            tvText.TextDirection = isPersian ? TextDirection.Rtl : TextDirection.Ltr;
            return await Task.Run(async () =>
            {
                while (isDialogShowing)
                {
                    await Task.Delay(500);
                }
                return true;
            });
        }
        /// <summary>
        /// Closes the current dialog, after an optional delay that applies only when a dialog
        /// exists. Cancel, Dismiss and Dispose are each wrapped in their own try, so one failing
        /// does not stop the others.
        /// </summary>
        public static async void removeDialog(int delay = 0)
        {
            if (alertDialog != null)
            {
                if (delay != 0) await Task.Delay(delay);
                try
                {
                    alertDialog.Cancel();
                }
                catch { }
                try
                {
                    alertDialog.Dismiss();
                }
                catch { }
                try
                {
                    alertDialog.Dispose();
                }
                catch { }
                // Clearing the field makes a repeated call do nothing except lower the flag.
                alertDialog = null;
            }
            // Lowering the flag ends every polling loop that is waiting, which lets the awaiting
            // show method return its answer.
            isDialogShowing = false;
        }
        /// <summary>
        /// Copies text to the system clipboard using ConstProps.LastActivity as the context, then
        /// confirms with a short toast. Any failure is swallowed, and in that case no toast
        /// appears.
        /// </summary>
        public static void setClipboard(String text)
        {
            try
            {
                ClipboardManager clipboard = (ClipboardManager)ConstProps.LastActivity.GetSystemService(Context.ClipboardService);
                ClipData clip = ClipData.NewPlainText("Copied Text", text);
                clipboard.PrimaryClip = clip;
                Toast.MakeText(ConstProps.LastActivity, "Text just copied!", ToastLength.Short).Show();
            }
            catch { }
        }
    }
}
