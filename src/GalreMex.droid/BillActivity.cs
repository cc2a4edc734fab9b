/*
 * Shows the bills of one bill group for the selected person and lets the user add, edit, delete,
 * mark as paid and calculate them. OnCreate looks up the group, loads ConstProps.bills from
 * billRepo and inflates the layout. Setup then wires the toolbar buttons, and SetupItems renders
 * each bill as an ItemViewModel row through ViewFuncs. State is shared through static ConstProps
 * fields (bills, SelectedPerson, SelectedGroupBill, SelectedBill) rather than passed between
 * methods. Selection mode is on exactly while selectedBills is non-null: tvSel toggles it, row
 * checkboxes fill it, and Calculate and Delete act on it.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using GalreMex.droid.Lib;
using GalreMex.droid.Lib.ViewModel;
using GalreMex.droid.Libs;
using GalreMex.Models;
using GalreMex.Repo;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GalreMex.droid
{
    [Activity(Label = "BillActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class BillActivity : Activity
    {
        TextView tvCal, tvSel, tvMenu, tvDel, tvAdd;
        /// <summary>
        /// Ids of the checked bills. It is null while selection mode is off.
        /// </summary>
        List<int> selectedBills;
        LinearLayout billLayout;

        /// <summary>
        /// The group being shown. Its Id and Title are read without a null check, so
        /// ConstProps.SelectedGroupBill must match a group in ConstProps.billGroups.
        /// </summary>
        BillGroup gBill;
        /// <summary>
        /// The layout is set only after the bills are loaded, so Setup and SetupItems render the
        /// freshly read list.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            ConstProps.LastActivity = this;
            gBill = ConstProps.billGroups.FirstOrDefault(m => m.Id == ConstProps.SelectedGroupBill);
            ConstProps.bills = await ConstProps.billRepo.ReadAll(ConstProps.SelectedPerson, gBill.Id);
            SetContentView(Resource.Layout.activity_bill);
            
            Setup();
        }

        public override void OnBackPressed()
        {
            BackPage();
        }

        /// <summary>
        /// Opens GroupBillActivity and finishes this activity, so going back does not leave this
        /// screen on the stack.
        /// </summary>
        private void BackPage()
        {
            PagingLib.changeActivity(this, typeof(GroupBillActivity));
            Finish();
        }

        private void SetupFont(string title)
        {
            // Titles longer than 10 characters are cut to their first 10 plus "...". For example,
            // "Electricity bills" becomes "Electricit...". Titles of 10 characters or fewer are
            // shown unchanged.
            string name = title.Length > 10 ? title.Substring(0, 10) + "..." : title;
            var tvBack = (TextView)FindViewById(Resource.Id.tvMainTitBack);
            ((TextView)FindViewById(Resource.Id.tvMainTit)).Text = name;
            tvBack.Typeface = ConstProps.font900;
            tvBack.Click += delegate { BackPage(); };

            tvCal.Typeface = ConstProps.font900;
            tvSel.Typeface = ConstProps.font400;
            tvMenu.Typeface = ConstProps.font900;
            tvAdd.Typeface = ConstProps.font900;
            tvDel.Typeface = ConstProps.font900;
        }

        /// <summary>
        /// Opens the bill dialog prefilled with the bill. If it returns a changed bill, that bill
        /// replaces the old entry at the same index so the row keeps its position. It is then
        /// passed to ConstProps.AddItem with false, unlike the plain add in tvAdd, and the list is
        /// re-rendered.
        /// </summary>
        private async Task EditItem(int id)
        {
            var bill = ConstProps.bills?.FirstOrDefault(m => m.Id == id);
            Bill chBill = await PagingLib.showAddBill(this, ConstProps.moneyTypes, bill);
            if (chBill != null)
            {
                var index = ConstProps.bills.FindIndex(m => m.Id == id);
                if (index > -1)
                {
                    ConstProps.bills.RemoveAt(index);
                    ConstProps.bills.Insert(index, chBill);
                }
                ConstProps.AddItem(chBill, ref ConstProps.bills, ConstProps.billRepo, false);
                SetupItems();
            }
        }

        /// <summary>
        /// The row stays dark red while the edit dialog is open, then goes back to its own
        /// BackColor.
        /// </summary>
        private async void OnClickItem(ItemViewModel item)
        {
            RunOnUiThread(() =>
            {
                item.MainView.SetBackgroundColor(Color.DarkRed);
            });
            await EditItem((int)item.Data);

            RunOnUiThread(() =>
            {
                item.MainView.SetBackgroundColor(item.BackColor);
            });
        }

        /// <summary>
        /// Adds or removes the row's bill id, without duplicates. Calculate and Delete are enabled
        /// only while at least one bill is selected.
        /// </summary>
        private void OnSelectItem(ItemViewModel item, bool isSelected)
        {
            if (isSelected)
            {
                if (!selectedBills.Contains((int)item.Data))
                    selectedBills.Add((int)item.Data);
            }
            else
            {
                if (selectedBills.Contains((int)item.Data))
                    selectedBills.Remove((int)item.Data);
            }

            // If selectedBills is null, the lifted comparison null > 0 is false, so the buttons
            // are disabled.
            tvCal.Enabled = selectedBills?.Count > 0;
            tvDel.Enabled = selectedBills?.Count > 0;
        }

        /// <summary>
        /// Rebuilds every row from ConstProps.bills. Data carries the bill Id, which the handlers
        /// cast back to int. A null or empty list renders an empty set of rows, so stale rows are
        /// cleared.
        /// </summary>
        private async void SetupItems()
        {
            if (ConstProps.bills?.Count > 0)
            {
                var itemViewModels = ConstProps.bills.Select(m =>
                {
                    // Paid bills are white, unpaid debts are IndianRed, and other unpaid bills are
                    // LightSeaGreen.
                    var colord = m.IsDebt ? Color.IndianRed : Color.LightSeaGreen;
                    return new ItemViewModel
                    {
                        Data = m.Id,
                        Title = m.Title,
                        Subtitle = m.GetSubTitle(ConstProps.moneyTypeRepo, "Paied"),
                        PictureResource = Resource.Drawable.check_sel,
                        BackColor = m.IsPaied ? Color.White : colord,
                        OnClick = OnClickItem,
                        OnSelect = OnSelectItem,
                        OnLongPress = OnLongPress
                    };
                }).ToList();
                // SetupItems is async void, so callers continue before the rows are added.
                await ViewFuncs.AddItemToView(billLayout, itemViewModels);
            }
            else
                await ViewFuncs.AddItemToView(billLayout, new List<ItemViewModel>());
        }

        /// <summary>
        /// Must run after SetContentView, because every lookup here depends on the inflated layout.
        /// </summary>
        private void Setup()
        {
            billLayout = (LinearLayout)FindViewById(Resource.Id.lilPersons);
            tvCal = (TextView)FindViewById(Resource.Id.tvCal);
            tvSel = (TextView)FindViewById(Resource.Id.tvSel);
            tvMenu = (TextView)FindViewById(Resource.Id.tvMenu);
            tvDel = (TextView)FindViewById(Resource.Id.tvDel);
            tvAdd = (TextView)FindViewById(Resource.Id.tvAdd);

            // Highlights the button, asks for calculation details and, only if the user confirms,
            // fetches the selected bills for the current group and person from the repository to
            // show the result. The button colour is then reset.
            tvCal.Click += async delegate
            {
                tvCal.SetTextColor(Color.ParseColor(ConstProps.SelectedColor));
                if (selectedBills?.Count > 0)
                {
                    var det = await PagingLib.GetCalculateDetail(this, ConstProps.moneyTypes);
                    if (det != null)
                    {
                        var bills = await ConstProps.billRepo.GetBills(selectedBills, ConstProps.SelectedGroupBill, ConstProps.SelectedPerson);
                        await ConstProps.ShowBill(det, bills);
                    }
                }

                // tvMenu's colours serve as the neutral colour for every button reset in this
                // class.
                tvCal.SetTextColor(tvMenu.TextColors);
            };

            tvMenu.Click += async delegate
            {
                // The activity finishes only when MenuIsClicked reports true.
                if (await ConstProps.MenuIsClicked("People"))
                    Finish();
            };

            tvAdd.Click += async delegate
            {
                tvAdd.SetTextColor(Color.ParseColor(ConstProps.SelectedColor));
                Bill chBill = await PagingLib.showAddBill(this, ConstProps.moneyTypes);
                if (chBill != null)
                {
                    ConstProps.AddItem(chBill, ref ConstProps.bills, ConstProps.billRepo);
                    SetupItems();
                }
                tvAdd.SetTextColor(tvMenu.TextColors);
            };

            tvDel.Click += async delegate
            {
                tvDel.SetTextColor(Color.ParseColor(ConstProps.SelectedColor));
                await DeleteItem();
                tvDel.SetTextColor(tvMenu.TextColors);
            };


            // Entering selection mode starts with an empty list. Leaving it discards the whole
            // selection and hides the Calculate and Delete controls.
            tvSel.Click += delegate
            {
                if (selectedBills == null)
                {
                    selectedBills = new List<int>();
                    tvSel.SetTextColor(Color.ParseColor(ConstProps.SelectedColor));
                    SetSelection(true);
                }
                else
                {
                    selectedBills = null;
                    tvSel.SetTextColor(tvMenu.TextColors);
                    SetSelection(false);
                }
            };

            // SetupFont sets typefaces on tvCal, tvSel and the other buttons, so it must follow
            // the lookups above.
            SetupFont(gBill.Title);
            SetupItems();
        }

        /// <summary>
        /// Stores the pressed bill's id in ConstProps.SelectedBill and then acts on the option
        /// chosen from the menu. The row stays dark red until the chosen action finishes.
        /// </summary>
        private async void OnLongPress(ItemViewModel item)
        {
            RunOnUiThread(() =>
            {
                item.MainView.SetBackgroundColor(Color.DarkRed);
            });

            ConstProps.SelectedBill = (int)item.Data;
            var res = await PagingLib.showLongPressMenu(this);
            switch (res)
            {
                case "Edit":
                    await EditItem((int)item.Data);
                    break;
                case "Delete":
                    // Delete temporarily replaces the selection with just the pressed bill, then
                    // restores it. For example, with {3,5} selected, long-pressing bill 7 deletes
                    // only 7 and leaves {3,5} selected. setSelection: false leaves the selection
                    // controls as they are.
                    var lastSelected = selectedBills;
                    selectedBills = new List<int>() { ConstProps.SelectedBill };
                    await DeleteItem(setSelection: false);
                    selectedBills = lastSelected;
                    break;
                case "Paied":
                    if (await PagingLib.showConfirm(this, "Note", "Are you sure?"))
                    {
                        await ConstProps.billRepo.SetOneBillPaid(ConstProps.SelectedPerson, ConstProps.SelectedGroupBill, ConstProps.SelectedBill);
                        // The whole list is reloaded from the repository, not patched locally, so
                        // the row picks up its paid state.
                        ConstProps.bills = await ConstProps.billRepo.ReadAll(ConstProps.SelectedPerson, gBill.Id);
                        SetupItems();
                    }

                    break;
            }

            RunOnUiThread(() =>
            {
                item.MainView.SetBackgroundColor(item.BackColor);
            });
        }

        /// <summary>
        /// Asks for confirmation once, then deletes each selected id from the repository. A bill is
        /// removed from ConstProps.bills only when the repository reports success, so a bill whose
        /// delete fails stays on screen.
        /// </summary>
        private async Task DeleteItem(bool setSelection = true)
        {
            if (await PagingLib.showConfirm(this, "Note", "Are you sure?"))
            {
                foreach (var item in selectedBills)
                {
                    if (await ConstProps.billRepo.Delete(ConstProps.SelectedPerson, item, gBill.Id))
                    {
                        var index = ConstProps.bills.FindIndex(m => m.Id == item);
                        if (index > -1)
                            ConstProps.bills.RemoveAt(index);
                    }
                }

                SetupItems();
                if (setSelection)
                {
                    // After a 100 ms pause, selection visibility is applied again to the rebuilt
                    // rows.
                    await Task.Delay(100);
                    await ViewFuncs.ChangeSelectionVisibillty(true);
                }
                tvCal.Enabled = false;
                tvDel.Enabled = false;
            }
        }

        /// <summary>
        /// Shows or hides Calculate and Delete. Invisible keeps their layout space. Both are reset
        /// to the neutral colour and disabled until a row is checked. The ViewFuncs call that
        /// toggles the row selection controls is not awaited.
        /// </summary>
        private void SetSelection(bool enabled)
        {
            tvCal.Visibility = enabled ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Invisible;
            tvDel.Visibility = enabled ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Invisible;

            tvCal.SetTextColor(tvMenu.TextColors);
            tvDel.SetTextColor(tvMenu.TextColors);

            tvCal.Enabled = false;
            tvDel.Enabled = false;

            _ = ViewFuncs.ChangeSelectionVisibillty(enabled);
        }
    }
}
