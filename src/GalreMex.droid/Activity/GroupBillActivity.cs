/*
 * Shows the bill groups of the person whose Id is in ConstProps.SelectedPerson, and lets the user
 * open, add, rename, delete, mark paid or total them. OnCreate loads the groups into the shared
 * ConstProps.billGroups list through ConstProps.billGoupRepo and attaches each group's Bills.
 * Setup then finds the action views, wires their handlers and draws the rows. Each row carries its
 * group Id as Data, which the click, select and long-press handlers cast back. The selectedGroups
 * field is both the selection-mode flag and the list of checked groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using GalreMex.droid.Lib;
using GalreMex.droid.Lib.ViewModel;
using GalreMex.droid.Libs;
using GalreMex.Models;
using GalreMex.Repo;

using Xamarin.Essentials;
using GalreMex.droid.Resources.values;

namespace GalreMex.droid
{
    [Activity (Label = "GroupBillActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class GroupBillActivity : Activity
    {
        TextView tvCal;
        TextView tvSel;
        TextView tvMenu;
        TextView tvDel;
        TextView tvAdd;
        /// <summary>
        /// Null while selection mode is off; once the select action turns it on, it holds the Ids
        /// of the checked groups.
        /// </summary>
        List<int> selectedGroups;
        LinearLayout groupLayout;
        /// <summary>
        /// The person whose groups are listed, looked up once in OnCreate and used for repository
        /// calls, new groups and the title.
        /// </summary>
        Person person;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.group_bills);
            ConstProps.LastActivity = this;
            person = ConstProps.persons.FirstOrDefault(m => m.Id == ConstProps.SelectedPerson);
            // Setup runs only after this load and the Bills pass below, because it draws rows
            // straight from ConstProps.billGroups.
            ConstProps.billGroups = await ConstProps.billGoupRepo.ReadAll(person.Id);
            // Select changes each group in place to attach its Bills from the repository, and
            // ToList forces that to run now for every group.
            ConstProps.billGroups = ConstProps.billGroups.Select(m =>
            {
                m.Bills = ConstProps.billGoupRepo.GetBills(person.Id, m.Id);
                return m;
            }).ToList();

            Setup();
        }

        public override void OnBackPressed()
        {
            BackPage();
        }

        void BackPage()
        {
            PagingLib.changeActivity(this, typeof(Main), paging.back);
            Finish();
        }

        void SetupFont(string userName)
        {
            // Long names are cut for the title: a 14-character name keeps its first 10 characters
            // plus "...", and a name of 10 or fewer characters is shown whole.
            var name = userName.Length > 10 ? userName.Substring(0, 10) + "..." : userName;

            TextView tvBack = (TextView)FindViewById(Resource.Id.txt_back);
            TextView tvTitle = (TextView)FindViewById(Resource.Id.edt_customerName);
            tvTitle.Text = name;
            tvBack.Typeface = ConstProps.font900;
            tvBack.Click += (o, e) => BackPage();
            tvCal.Typeface = ConstProps.font900;
            tvSel.Typeface = ConstProps.font400;
            tvMenu.Typeface = ConstProps.font900;
            tvAdd.Typeface = ConstProps.font900;
            tvDel.Typeface = ConstProps.font900;
        }

        void OnClickItem(ItemViewModel item)
        {
            // The row's Data is the group Id, saved so that BillActivity can read which group to
            // open; this activity then finishes.
            RunOnUiThread(() =>
            {
                item.MainView.SetBackgroundColor(Android.Graphics.Color.DarkRed);
                ConstProps.SelectedGroupBill = (int)item.Data;
                PagingLib.changeActivity(this, typeof(BillActivity), paging.back);
                Finish();
            });
        }
        void OnSelectItem(ItemViewModel item, bool isSelected)
        {
            // selectedGroups is used directly here, so rows should report selection only after
            // selection mode has created the list; the Contains checks keep each Id in it at most
            // once.
            if (isSelected)
            {
                if (!selectedGroups.Contains((int)item.Data))
                    selectedGroups.Add((int)item.Data);
            }
            else
            {
                if (selectedGroups.Contains((int)item.Data))
                    selectedGroups.Remove((int)item.Data);
            }
            // With a null list the lifted comparison is false, so both actions stay disabled; they
            // are enabled as soon as one group is checked.
            tvCal.Enabled = selectedGroups?.Count > 0;
            tvDel.Enabled = selectedGroups?.Count > 0;
        }

        async void SetupItems()
        {
            // A null or an empty ConstProps.billGroups both take the else branch, which still
            // hands an empty list to the view helper.
            if (ConstProps.billGroups?.Count > 0)
            {
                // Data holds the group Id so that the handlers can find the group again; every row
                // uses the same picture.
                var itemViewModels = ConstProps.billGroups.Select(m => new ItemViewModel
                {
                    Data = m.Id,
                    Title = m.Title,
                    Subtitle = GetBillGroup(m),
                    PictureResource = Resource.Drawable.personBlue,
                    OnClick = OnClickItem,
                    OnSelect = OnSelectItem,
                    OnLongPress = OnLongPress
                }).ToList();

                await ViewFuncs.AddItemToView(groupLayout, itemViewModels);
            }
            else
                await ViewFuncs.AddItemToView(groupLayout, new List<ItemViewModel>());

        }
        string GetBillGroup(BillGroup billGroup)
        {
            // Bills is formatted through its ToString, and the creation time as two-digit year,
            // month and day, then hours and minutes; a Bills value of 3 gives "Open bills: 3, on "
            // followed by that stamp.
            return string.Format("Open bills: {0}, on {1}", billGroup.Bills, billGroup.CreationTime.ToString("yy/MM/dd.HH:mm"));
        }

        void Setup()
        {
            // The action views must be found before SetupFont runs, because it sets their
            // typefaces through these fields.
            groupLayout = (LinearLayout)FindViewById(Resource.Id.personLayout);
            tvCal = (TextView)FindViewById(Resource.Id.textAction1);
            tvSel = (TextView)FindViewById(Resource.Id.textAction2);
            tvMenu = (TextView)FindViewById(Resource.Id.textAction3);
            tvDel = (TextView)FindViewById(Resource.Id.textAction4);
            tvAdd = (TextView)FindViewById(Resource.Id.textAction5);

            tvCal.Click += async (o, e) =>
            {
                // The highlight lasts only while the handler awaits its dialogs; the last line
                // restores the colours taken from the menu label.
                tvCal.SetTextColor(Color.ParseColor(ConstProps.SelectedColor));
                if (selectedGroups?.Count > 0)
                {
                    // A null detail ends the calculation here; otherwise the bills of all selected
                    // groups of the selected person are fetched and shown with that detail.
                    var det = await PagingLib.GetCalculateDetail(this, ConstProps.moneyTypes);
                    if (det != null)
                    {
                        var bills = await ConstProps.billGoupRepo.GetBills(selectedGroups, ConstProps.SelectedPerson, ConstProps.billRepo);
                        await ConstProps.ShowBill(det, bills);
                    }
                }
                tvCal.SetTextColor(tvMenu.TextColors);
            };

            tvMenu.Click += async (o, e) =>
            {
                if (await ConstProps.MenuIsClicked("People"))
                    Finish();
            };
            tvAdd.Click += async (o, e) =>
            {
                tvAdd.SetTextColor(Color.ParseColor(ConstProps.SelectedColor));
                // The name dialog starts empty, and a null name means nothing is added. AddItem
                // gets the shared list by ref, so it can replace that list before the rows are
                // redrawn.
                var groupName = await PagingLib.showAddItem(this, "");

                if (groupName != null)
                {
                    ConstProps.AddItem(new BillGroup { Title = groupName, fk_person_billGroup_id = person.Id },
                           ref ConstProps.billGroups, ConstProps.billGoupRepo);
                    SetupItems();
                }

                tvAdd.SetTextColor(tvMenu.TextColors);
            };
            tvDel.Click += async (o, e) =>
            {
                tvDel.SetTextColor(Color.ParseColor(ConstProps.SelectedColor));
                await DeleteItem();

                tvDel.SetTextColor(tvMenu.TextColors);
            };
            // Creating an empty list turns selection mode on and shows calculate and delete.
            // Setting it back to null turns the mode off, hides them and drops any checks.
            tvSel.Click += (o, e) =>
            {
                if (selectedGroups == null)
                {
                    selectedGroups = new List<int>();
                    tvSel.SetTextColor(Color.ParseColor(ConstProps.SelectedColor));
                    SetSelection(true);
                }
                else
                {
                    selectedGroups = null;
                    tvSel.SetTextColor(tvMenu.TextColors);
                    SetSelection(false);
                }
            };

            SetupFont(person.Name);
            SetupItems();
        }
        async void OnLongPress(ItemViewModel item)
        {
            // The row stays marked while the long-press menu is open and is set back to white at
            // the end, whatever option was chosen.
            RunOnUiThread(() =>
            {
                item.MainView.SetBackgroundColor(Android.Graphics.Color.DarkRed);
            });
            ConstProps.SelectedGroupBill = (int)item.Data;
            var res = await PagingLib.showLongPressMenu(this);

            if (res == "Edit")
            {
                // The group is renamed in place; AddItem is given false for this existing group,
                // unlike the add action.
                var billG = ConstProps.billGroups?.FirstOrDefault(m => m.Id == (int)item.Data);
                var name = await PagingLib.showAddItem(this, billG?.Title);
                if (name != null)
                {
                    billG.Title = name;
                    ConstProps.AddItem(billG, ref ConstProps.billGroups, ConstProps.billGoupRepo, false);
                    SetupItems();
                }
            }
            else if (res == "Delete")
            {
                // DeleteItem always works on selectedGroups, so the list is swapped for one
                // holding only the pressed group, then restored as it was, null included. Passing
                // false keeps the selection markers from being shown again.
                var lastSelected = selectedGroups;
                selectedGroups = new List<int> { ConstProps.SelectedGroupBill };
                await DeleteItem(false);
                selectedGroups = lastSelected;
            }
            else if (res == "Paied")
            {
                var isOk = await PagingLib.showConfirm(this, "Note", "Are you sure?");
                if (isOk)
                {
                    // Only this group's Bills is reloaded after the paid update; First expects the
                    // group to still be in the shared list.
                    await ConstProps.billRepo.SetBillPaid(ConstProps.SelectedPerson, ConstProps.SelectedGroupBill);
                    ConstProps.billGroups.First(m => m.Id == ConstProps.SelectedGroupBill).Bills = ConstProps.billGoupRepo.GetBills(ConstProps.SelectedPerson, ConstProps.SelectedGroupBill);
                    SetupItems();
                }
            }
                RunOnUiThread(() =>
                {
                    item.MainView.SetBackgroundColor(Android.Graphics.Color.White);
                });
        }

        async Task DeleteItem(bool setSelection = true)
        {
            var isOk = await PagingLib.showConfirm(this, "Note", "Are you sure?");
            if (isOk)
            {
                foreach (var item in selectedGroups)
                {
                    // A group leaves the in-memory list only when the repository reports a
                    // successful delete, so a group that fails to delete keeps its row.
                    if (await ConstProps.billGoupRepo.Delete(person.Id, item))
                    {
                        var index = ConstProps.billGroups.FindIndex(m => m.Id == item);
                        if (index > -1)
                            ConstProps.billGroups.RemoveAt(index);
                    }
                }

                // SetupItems is async void and is not awaited here, so the 100 ms pause comes
                // before the selection markers are switched back on over the redrawn rows.
                SetupItems();
                if (setSelection)
                {
                    await Task.Delay(100);
                    await ViewFuncs.ChangeSelectionVisibillty(true);
                }
                tvCal.Enabled = false;
                tvDel.Enabled = false;
            }
        }

        void SetSelection(bool enabled)
        {
            // Invisible keeps the hidden actions' space in the layout. Both actions start disabled
            // in the normal colour, and the helper call is not awaited.
            tvCal.Visibility = enabled ? ViewStates.Visible : ViewStates.Invisible;
            tvDel.Visibility = enabled ? ViewStates.Visible : ViewStates.Invisible;

            tvCal.SetTextColor(tvMenu.TextColors);
            tvDel.SetTextColor(tvMenu.TextColors);

            tvCal.Enabled = false;
            tvDel.Enabled = false;

            ViewFuncs.ChangeSelectionVisibillty(enabled);
        }
    }
}
