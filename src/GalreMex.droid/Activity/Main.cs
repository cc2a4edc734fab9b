/*
 * Lists every person in the shared ConstProps.persons list; GroupBillActivity returns to this
 * screen. OnCreate refreshes each person's Bills from ConstProps.personRepo, then Setup finds the
 * action views, wires their handlers and draws one row per person, with the person's Id as the
 * row's Data. Tapping a row stores that Id in ConstProps.SelectedPerson and opens
 * GroupBillActivity, which reads it to load that person's groups. The selectedPersons field is
 * both the selection-mode flag and the list of checked Ids used by the calculate and delete
 * actions.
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

using Xamarin.Essentials;
using GalreMex.droid.Resources.values;

namespace GalreMex.droid
{
    [Activity(Label = "Main", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Main : Activity
    {
        TextView tvCal;
        TextView tvSel;
        TextView tvMenu;
        TextView tvDel;
        TextView tvAdd;
        /// <summary>
        /// Null while selection mode is off; otherwise it holds the Ids of the checked persons,
        /// each at most once.
        /// </summary>
        List<int> selectedPersons;
        LinearLayout personLayout;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ConstProps.LastActivity = this;
            SetContentView(Resource.Layout.main);
            // Select refreshes each person's Bills in place, and ToList makes this run for every
            // person before Setup draws the rows. ConstProps.persons must already be filled.
            ConstProps.persons = ConstProps.persons.Select(m =>
            {
                m.Bills = ConstProps.personRepo.GetBills(m.Id);
                return m;
            }).ToList();

            Setup();
        }

        private void SetupFont()
        {
            TextView tvBack = (TextView)FindViewById(Resource.Id.txt_back);
            tvBack.Typeface = ConstProps.font400;
            tvCal.Typeface = ConstProps.font900;
            tvSel.Typeface = ConstProps.font400;
            tvMenu.Typeface = ConstProps.font900;
            tvAdd.Typeface = ConstProps.font900;
            tvDel.Typeface = ConstProps.font900;
        }

        private async void SetupItems()
        {
            // A null or an empty list takes the else branch, which still passes an empty list to
            // the view helper.
            if (ConstProps.persons?.Count > 0)
            {
                
                // Data holds the person Id so that the handlers can map a row back to its person;
                // the picture follows the person's Sex.
                var itemViewModels = ConstProps.persons.Select(m => new ItemViewModel
                {
                    Data = m.Id,
                    Title = m.Name,
                    Subtitle = GetBillGroup(m),
                    PictureResource = GetSexRes(m),
                    OnClick = OnClickItem,
                    OnSelect = OnSelectItem,
                    OnLongPress = OnLongPress
                }).ToList();

                await ViewFuncs.AddItemToView(personLayout, itemViewModels);
            }
            else
                await ViewFuncs.AddItemToView(personLayout, new List<ItemViewModel>());

        }
        string GetBillGroup(Person person)
        {
            // A Bills value of 2 gives "Open group bills: 2"; Bills is formatted through its
            // ToString.
            return string.Format("Open group bills: {0}",  person.Bills);
        }

        int GetSexRes(Person person)
        {
            // Unknown gets the green picture and Woman the red one; any other value falls through
            // to blue.
            switch (person.Sex)
            {
                case Sex.Unknown:
                    return Resource.Drawable.personGreen;
                case Sex.Woman:
                    return Resource.Drawable.personRed;
            }
            return Resource.Drawable.personBlue;
        }

        void OnClickItem(ItemViewModel item)
        {
            // GroupBillActivity looks up the saved Id in ConstProps.persons; this activity
            // finishes after starting it.
            RunOnUiThread(() =>
            {
                item.MainView.SetBackgroundColor(Android.Graphics.Color.DarkRed);
                ConstProps.SelectedPerson = (int)item.Data;
                PagingLib.changeActivity(this, typeof(GroupBillActivity), paging.back);
                Finish();
            });
        }
        
        async void OnLongPress(ItemViewModel item)
        {
            RunOnUiThread(() =>
            {
                item.MainView.SetBackgroundColor(Android.Graphics.Color.DarkRed);
            });
            // Stored in the shared property because the delete and paid branches read the Id from
            // there.
            ConstProps.SelectedPerson = (int)item.Data;
            var res = await PagingLib.showLongPressMenu(this);

            if (res == "Edit")
            {
                var person = ConstProps.persons?.FirstOrDefault(m => m.Id == (int)item.Data);
                // The dialog starts from the current person. A non-null result is saved with
                // AddItem's false form, used here for an existing entry, and the rows are redrawn.
                var resPerson = await PagingLib.showAddPerson(this, person);
                if (resPerson != null)
                {
                    person = resPerson;
                    ConstProps.AddItem(person, ref ConstProps.persons, ConstProps.personRepo, false);
                    SetupItems();
                }
            }
            else if (res == "Delete")
            {
                // DeleteItem works on selectedPersons, so the list is swapped for one holding only
                // the pressed person and restored afterwards, null included; false skips showing
                // the selection markers again.
                var lastSelected = selectedPersons;
                selectedPersons = new List<int> { ConstProps.SelectedPerson };
                await DeleteItem(false);
                selectedPersons = lastSelected;
            }
            else if (res == "Paied")
            {
                var isOk = await PagingLib.showConfirm(this, "Note", "Are you sure?");

                if (isOk)
                {
                    // After the person's group bills are marked paid, only that person's Bills is
                    // reloaded before the redraw. First expects the person to still be in the
                    // list.
                    await ConstProps.billGoupRepo.SetGroupBillPaid(ConstProps.SelectedPerson);
                    ConstProps.persons.First(m => m.Id == ConstProps.SelectedPerson).Bills = ConstProps.personRepo.GetBills(ConstProps.SelectedPerson);
                    SetupItems();
                }
            }
            // The row is set back to white whichever menu option was taken, including none.
            RunOnUiThread(() =>
            {
                item.MainView.SetBackgroundColor(Android.Graphics.Color.White);
            });
        }

        void OnSelectItem(ItemViewModel item, bool isSelected)
        {
            if (isSelected)
            {
                // selectedPersons is used directly here, so selection should be reported only
                // after selection mode has created the list; the Contains checks prevent duplicate
                // Ids.
                if (!selectedPersons.Contains((int)item.Data))
                    selectedPersons.Add((int)item.Data);
            }
            else
            {
                if (selectedPersons.Contains((int)item.Data))
                    selectedPersons.Remove((int)item.Data);
            }
            // A null list makes the lifted comparison false, so both actions stay disabled until
            // at least one person is checked.
            tvCal.Enabled = selectedPersons?.Count > 0;
            tvDel.Enabled = selectedPersons?.Count > 0;
        }

        void Setup()
        {
            personLayout = (LinearLayout)FindViewById(Resource.Id.personLayout);
            tvCal = (TextView)FindViewById(Resource.Id.textAction1);
            tvSel = (TextView)FindViewById(Resource.Id.textAction2);
            tvMenu = (TextView)FindViewById(Resource.Id.textAction3);
            tvDel = (TextView)FindViewById(Resource.Id.textAction4);
            tvAdd = (TextView)FindViewById(Resource.Id.textAction5);

            tvCal.Click += async (o, e) =>
            {
                tvCal.SetTextColor(Color.ParseColor(ConstProps.SelectedColor));
                if (selectedPersons?.Count > 0)
                {
                    // A null detail stops here. Otherwise the bills of all checked persons are
                    // gathered through personRepo, which is given the group and bill repositories,
                    // and are then shown.
                    var det = await PagingLib.GetCalculateDetail(this, ConstProps.moneyTypes);
                    if (det != null)
                    {
                        var bills = await ConstProps.personRepo.GetBills(selectedPersons,
                            ConstProps.billGoupRepo, ConstProps.billRepo);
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
                var person = await PagingLib.showAddPerson(this, null);

                if (person != null)
                {
                    // Only a name that no existing person has is added. If ConstProps.persons is
                    // null, the lifted result is null, the comparison with -1 is false, and the
                    // error alert is shown instead.
                    if (ConstProps.persons?.FindIndex(m => m.Name == person.Name) == -1)
                    {
                        ConstProps.AddItem(person, ref ConstProps.persons, ConstProps.personRepo);
                        SetupItems();
                    }
                    else
                        PagingLib.showAlert(this, "Error", "There is same person with the name: " + person.Name);
                }

                tvAdd.SetTextColor(tvMenu.TextColors);
            };
            tvDel.Click += async (o, e) =>
            {
                tvDel.SetTextColor(Color.ParseColor(ConstProps.SelectedColor));
                await DeleteItem();

                tvDel.SetTextColor(tvMenu.TextColors);
            };
            tvSel.Click += (o, e) =>
            {
                // A new empty list turns selection mode on and shows calculate and delete. Null
                // turns the mode off, hides them and discards any checks.
                if (selectedPersons == null)
                {
                    selectedPersons = new List<int>();
                    tvSel.SetTextColor(Color.ParseColor(ConstProps.SelectedColor));
                    SetSelection(true);
                }
                else
                {
                    selectedPersons = null;
                    tvSel.SetTextColor(tvMenu.TextColors);
                    SetSelection(false);
                }
            };

            // SetupFont must follow the FindViewById calls above, because it sets typefaces
            // through these fields.
            SetupFont();
            SetupItems();
        }

        async Task DeleteItem(bool setSelection = true)
        {
            // Nothing is deleted unless the user confirms.
            var isOk = await PagingLib.showConfirm(this, "Note", "Are you sure?");
            if (isOk)
            {
                foreach (var item in selectedPersons)
                {
                    // A person leaves the in-memory list only when the repository reports the
                    // delete succeeded.
                    if (await ConstProps.personRepo.Delete(item))
                    {
                        var index = ConstProps.persons.FindIndex(m => m.Id == item);
                        if (index > -1)
                            ConstProps.persons.RemoveAt(index);
                    }
                }
                // SetupItems is async void and not awaited, so the 100 ms pause comes before the
                // selection markers are shown again over the rebuilt rows.
                SetupItems();
                if(setSelection)
                {
                    await Task.Delay(100);
                    await ViewFuncs.ChangeSelectionVisibillty(true);
                }
                // Both actions stay disabled until OnSelectItem sees a checked person again.
                tvCal.Enabled = false;
                tvDel.Enabled = false;
            }
        }
        
        void SetSelection(bool enabled)
        {
            // Invisible keeps the hidden actions' layout space. Both actions are reset to the
            // normal colour and disabled, and the helper call is not awaited.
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
