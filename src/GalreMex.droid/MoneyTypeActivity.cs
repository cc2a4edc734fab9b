/*
 * Screen for the money-type list, built on the shared menu layout, that lets the user add, rename
 * and delete types held in ConstProps.moneyTypes and saved through moneyTypeRepo. Tapping an item,
 * or choosing Edit on a long press, opens a name dialog and saves with AddItem(…, false). The add
 * button checks that the name is unused and saves with AddItem(…, true). tvSel toggles selection
 * mode: selectedTypes is null outside it and holds the chosen ids inside it. DeleteItem removes
 * every id in selectedTypes from the repository and the list, then redraws.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

using GalreMex.droid.Lib;
using GalreMex.droid.Lib.ViewModel;
using GalreMex.droid.Libs;
using GalreMex.Models;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GalreMex.droid
{
    [Activity(Label = "MoneyTypeActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MoneyTypeActivity : Activity
    {
        private TextView tvSel;
        private TextView tvMenu, tvDel, tvAdd;
        /// <summary>
        /// Null means selection mode is off; OnSelectItem relies on it being a list whenever item
        /// selection controls are visible.
        /// </summary>
        private List<int> selectedTypes;
        private LinearLayout typeLayout;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Create your application here
            SetContentView(Resource.Layout.activity_menumults);
            ConstProps.LastActivity = this;

            Setup();
        }

        private async Task EditItem(int id)
        {
            // The dialog is prefilled with the current name, and a null result leaves the type
            // unchanged.
            var moneyT = ConstProps.moneyTypes?.FirstOrDefault(m => m.Id == id);
            var name = await PagingLib.showAddItem(this, moneyT?.Name);

            if (name != null)
            {
                moneyT.Name = name;

                // The last argument is false here for an update of an existing type, while the add
                // button passes true for a new one.
                ConstProps.AddItem(moneyT, ref ConstProps.moneyTypes, ConstProps.moneyTypeRepo, false);

                SetupItems();
            }
        }

        private async void OnLongPress(ItemViewModel item)
        {
            RunOnUiThread(() =>
            {
                // The row stays dark red while the menu and any follow-up dialog are open and is
                // reset to white afterwards.
                item.MainView.SetBackgroundColor(Color.DarkRed);
            });
            ConstProps.SelectedPerson = (int)item.Data;
            var res = await PagingLib.showLongPressMenu(this, false);
            if (res == "Edit")
            {
                await EditItem((int)item.Data);
            }
            else if (res == "Delete")
            {
                // DeleteItem works on selectedTypes, so it is swapped for a one-id list and then
                // restored, possibly to null. Passing false keeps the selection controls from
                // being re-shown.
                var lastSelected = selectedTypes;
                selectedTypes = new List<int> { ConstProps.SelectedPerson };
                await DeleteItem(false);
                selectedTypes = lastSelected;
            }
            RunOnUiThread(() =>
            {
                item.MainView.SetBackgroundColor(Color.White);
            });
        }

        private void SetupFont()
        {
            var tvTitle = (TextView)FindViewById(Resource.Id.tvTitle);
            tvTitle.Typeface = ConstProps.font900;
            tvSel.Typeface = ConstProps.font400;
            tvMenu.Typeface = ConstProps.font900;
            tvAdd.Typeface = ConstProps.font900;
            tvDel.Typeface = ConstProps.font900;
        }

        private async void OnClickItem(ItemViewModel item)
        {
            RunOnUiThread(() =>
            {
                item.MainView.SetBackgroundColor(Color.DarkRed);
            });
            await EditItem((int)item.Data);
            RunOnUiThread(() =>
            {
                item.MainView.SetBackgroundColor(Color.White);
            });
        }

        private void OnSelectItem(ItemViewModel item, bool isSelected)
        {
            if (isSelected)
            {
                // Adding and removing are guarded so each id appears at most once.
                if (!selectedTypes.Contains((int)item.Data))
                    selectedTypes.Add((int)item.Data);
            }
            else
            {
                if (selectedTypes.Contains((int)item.Data))
                    selectedTypes.Remove((int)item.Data);
            }



            // The delete button is enabled only while at least one id is selected. A null list
            // makes the comparison false.
            tvDel.Enabled = selectedTypes?.Count > 0;
        }

        private async void SetupItems()
        {
            if (ConstProps.moneyTypes?.Count > 0)
            {
                // Each row carries the type id as Data, which the click, select and long-press
                // handlers cast back to int. When there are no types, or the list is null, an
                // empty list is passed instead.
                var itemViewModels = ConstProps.moneyTypes.Select(m => new ItemViewModel()
                {
                    Data = m.Id,
                    Title = m.Name,
                    Subtitle = string.Empty,

                    PictureResource = Resource.Drawable.money_type_money_0,
                    OnClick = OnClickItem,
                    OnSelect = OnSelectItem,
                    OnLongPress = OnLongPress
                }).ToList();
                await ViewFuncs.AddItemToView(typeLayout, itemViewModels);
            }
            else
                await ViewFuncs.AddItemToView(typeLayout, new List<ItemViewModel>());
        }

        private void Setup()
        {
            typeLayout = (LinearLayout)FindViewById(Resource.Id.lytMenuItems);

            tvSel = (TextView)FindViewById(Resource.Id.tvSel);
            tvMenu = (TextView)FindViewById(Resource.Id.tvMenu);
            tvDel = (TextView)FindViewById(Resource.Id.tvDel);
            tvAdd = (TextView)FindViewById(Resource.Id.tvAdd);

            tvMenu.Click += async (o, e) =>
            {
                // The activity finishes only when MenuIsClicked reports true for this screen's
                // name.
                if (await ConstProps.MenuIsClicked("Money Type"))
                    Finish();
            };



            tvAdd.Click += async (o, e) =>
           {
               // The button shows SelectedColor while its dialog runs and takes tvMenu's colours
               // back afterwards.
               tvAdd.SetTextColor(Color.ParseColor(ConstProps.SelectedColor));
               var typeName = await PagingLib.showAddItem(this, "");
               if (typeName != null)
               {
                   // FindIndex returns -1 only when no existing type has exactly this name, so a
                   // repeated name shows the alert instead of being saved.
                   if (ConstProps.moneyTypes?.FindIndex(m => m.Name == typeName) == -1)
                   {
                       ConstProps.AddItem(new MoneyType() { Name = typeName }, ref ConstProps.moneyTypes, ConstProps.moneyTypeRepo, true);
                       SetupItems();
                   }
                   else
                       PagingLib.showAlert(this, "Error", $"There is same type with the name: {typeName}");
               }
               tvAdd.SetTextColor(tvMenu.TextColors);
           };

            tvDel.Click += async (o, e) =>
            {
                tvDel.SetTextColor(Color.ParseColor(ConstProps.SelectedColor));
                await DeleteItem(true);
                tvDel.SetTextColor(tvMenu.TextColors);
            };

            tvSel.Click += (o, e) =>
          {
              // Each tap flips selection mode: entering it starts an empty list, and leaving it
              // drops the list.
              if (selectedTypes == null)
              {
                  selectedTypes = new List<int>();
                  tvSel.SetTextColor(Color.ParseColor(ConstProps.SelectedColor));
                  SetSelection(true);
              }
              else
              {
                  selectedTypes = null;
                  tvSel.SetTextColor(tvMenu.TextColors);
                  SetSelection(false);
              }
          };

            SetupFont();
            SetupItems();
        }

        private async Task DeleteItem(bool setSelection = true)
        {
            if (await PagingLib.showConfirm(this, "Note", "Are you sure?", "Cancel", "OK"))
            {
                // An id leaves the in-memory list only when the repository reports a successful
                // delete, so failed deletes stay visible.
                foreach (var item in selectedTypes)
                {
                    if (await ConstProps.moneyTypeRepo.Delete(item))
                    {
                        var index = ConstProps.moneyTypes.FindIndex(m => m.Id == item);
                        if (index > -1)
                            ConstProps.moneyTypes.RemoveAt(index);
                    }
                }
                SetupItems();
                if (setSelection)
                {
                    // SetupItems is async void and is not awaited, so this short delay gives the
                    // redraw time before the selection controls are shown on the new rows.
                    await Task.Delay(100);
                    await ViewFuncs.ChangeSelectionVisibillty(true);
                }
                tvDel.Enabled = false;
            }
        }

        private void SetSelection(bool enabled)
        {
            // Entering or leaving selection mode always starts with the delete button disabled
            // until OnSelectItem finds a selected id.
            tvDel.Visibility = enabled ? ViewStates.Visible : ViewStates.Invisible;
            tvDel.SetTextColor(tvMenu.TextColors);
            tvDel.Enabled = false;
            ViewFuncs.ChangeSelectionVisibillty(enabled);
        }
    }
}
