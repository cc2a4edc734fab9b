/*
 * Screen for the money-price list, on the shared menu layout, where each price links a from money
 * type to a to money type. Items live in ConstProps.moneyPrices and are saved through
 * moneyPriceRepo. Rows show the two type names as the title and the formatted price as the
 * subtitle. The flow matches the money-type screen: tap or long-press Edit opens the price dialog,
 * the add button rejects pairs that already exist in either direction, and tvSel toggles a
 * selection mode that DeleteItem uses. selectedPrices is null outside selection mode.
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
    [Activity(Label = "MoneyValueActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MoneyValueActivity : Activity
    {
        private TextView tvSel;
        private TextView tvMenu, tvDel, tvAdd;
        private List<int> selectedPrices;
        private LinearLayout priceLayout;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Create your application here
            SetContentView(Resource.Layout.activity_menumults);
            ConstProps.LastActivity = this;

            Setup();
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

        private async Task EditItem(int id)
        {
            var price = ConstProps.moneyPrices.FirstOrDefault(m => m.Id == id);
            // The dialog gets the type list and the current price, with true as the last argument.
            // A non-null result replaces the stored price and is saved as an update.
            var res = await PagingLib.showAddPrice(this, ConstProps.moneyTypes, price, true);

            if (res != null)
            {
                price = res;

                ConstProps.AddItem(price, ref ConstProps.moneyPrices, ConstProps.moneyPriceRepo, false);

                SetupItems();
            }
        }

        private async void OnLongPress(ItemViewModel item)
        {
            RunOnUiThread(() =>
            {
                item.MainView.SetBackgroundColor(Color.DarkRed);
            });
            // The id goes into ConstProps.SelectedPerson, and the Delete branch reads it back from
            // there.
            ConstProps.SelectedPerson = (int)item.Data;
            var res = await PagingLib.showLongPressMenu(this, false);
            if (res == "Edit")
            {
                await EditItem((int)item.Data);
            }
            else if (res == "Delete")
            {
                // DeleteItem iterates selectedPrices, so it is swapped for a one-id list and
                // restored afterwards, possibly to null. Passing false keeps the selection
                // controls hidden.
                var lastSelected = selectedPrices;
                selectedPrices = new List<int> { ConstProps.SelectedPerson };
                await DeleteItem(false);
                selectedPrices = lastSelected;
            }
            RunOnUiThread(() =>
            {
                item.MainView.SetBackgroundColor(Color.White);
            });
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
                if (!selectedPrices.Contains((int)item.Data))
                    selectedPrices.Add((int)item.Data);
            }
            else
            {
                if (selectedPrices.Contains((int)item.Data))
                    selectedPrices.Remove((int)item.Data);
            }

            // The delete button is enabled only while at least one price id is selected. A null
            // list makes the comparison false.
            tvDel.Enabled = selectedPrices?.Count > 0;
        }

        private void SetupItems()
        {
            // Building and adding the rows runs inside Task.Run, so SetupItems returns before the
            // list is redrawn.
            Task.Run(async () =>
            {
                if (ConstProps.moneyPrices?.Count > 0)
                {

                    // Both type ids are resolved against moneyTypes for each row. A missing type
                    // shows an empty name through the null-conditional access in GetTitle and
                    // GetSubTitle.
                    var itemViewModels = ConstProps.moneyPrices.Select(m => new ItemViewModel()
                    {
                        Data = m.Id,
                        Title = GetTitle(ConstProps.moneyTypes.FirstOrDefault(item => item.Id == m.fk_from_moneyType_moneyPrice_id), ConstProps.moneyTypes.FirstOrDefault(item => item.Id == m.fk_to_moneyType_moneyPrice_id)),
                        Subtitle = GetSubTitle(m, ConstProps.moneyTypes.FirstOrDefault(item => item.Id == m.fk_to_moneyType_moneyPrice_id)),

                        PictureResource = Resource.Drawable.money_value_t,
                        OnClick = OnClickItem,
                        OnSelect = OnSelectItem,
                        OnLongPress = OnLongPress
                    }).ToList();
                    await ViewFuncs.AddItemToView(priceLayout, itemViewModels);
                }
                else
                    await ViewFuncs.AddItemToView(priceLayout, new List<ItemViewModel>());
            });
        }

        /// <summary>
        /// With from type A and to type B, the title reads "A =&gt; B". If A no longer exists it
        /// reads " =&gt; B".
        /// </summary>
        string GetTitle(MoneyType t1, MoneyType t2) => $"{t1?.Name} => {t2?.Name}";
        /// <summary>
        /// N2 gives two decimals with current-culture grouping, so a price of 1234.5 into B shows
        /// as "1,234.50 B" in a culture that groups with commas.
        /// </summary>
        string GetSubTitle(MoneyPrice m, MoneyType t2) => $"{m.Price.ToString("N2")} {t2?.Name}";
        private void Setup()
        {
            priceLayout = (LinearLayout)FindViewById(Resource.Id.lytMenuItems);

            tvSel = (TextView)FindViewById(Resource.Id.tvSel);
            tvMenu = (TextView)FindViewById(Resource.Id.tvMenu);
            tvDel = (TextView)FindViewById(Resource.Id.tvDel);
            tvAdd = (TextView)FindViewById(Resource.Id.tvAdd);

            tvMenu.Click += async (o, e) =>
            {
                if (await ConstProps.MenuIsClicked("Money Value"))
                    Finish();
            };

            tvAdd.Click += async (o, e) =>
           {
               // The button shows SelectedColor while the price dialog runs and takes tvMenu's
               // colours back afterwards.
               tvAdd.SetTextColor(Color.ParseColor(ConstProps.SelectedColor));
               var res = await PagingLib.showAddPrice(this, ConstProps.moneyTypes);
               if (res != null)
               {
                   // A new pair is rejected if the same pair exists in either direction. Adding
                   // A→B fails when A→B or B→A is already stored.
                   if (!ConstProps.moneyPrices.Any(m => (m.fk_from_moneyType_moneyPrice_id == res.fk_from_moneyType_moneyPrice_id && m.fk_to_moneyType_moneyPrice_id == res.fk_to_moneyType_moneyPrice_id) || (m.fk_from_moneyType_moneyPrice_id == res.fk_to_moneyType_moneyPrice_id && m.fk_to_moneyType_moneyPrice_id == res.fk_from_moneyType_moneyPrice_id)))
                   {
                       ConstProps.AddItem(res, ref ConstProps.moneyPrices, ConstProps.moneyPriceRepo, true);
                       SetupItems();
                   }
                   else
                       PagingLib.showAlert(this, "Error", "Some error occurd!");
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
              // Each tap flips selection mode: entering it starts an empty id list, and leaving it
              // drops the list.
              if (selectedPrices == null)
              {
                  selectedPrices = new List<int>();
                  tvSel.SetTextColor(Color.ParseColor(ConstProps.SelectedColor));
                  SetSelection(true);
              }
              else
              {
                  selectedPrices = null;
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
                foreach (var item in selectedPrices)
                {
                    // An id leaves moneyPrices only after the repository confirms the delete, so
                    // failed deletes remain listed.
                    if (await ConstProps.moneyPriceRepo.Delete(item))
                    {
                        var index = ConstProps.moneyPrices.FindIndex(m => m.Id == item);
                        if (index > -1)
                            ConstProps.moneyPrices.RemoveAt(index);
                    }
                }
                SetupItems();
                if (setSelection)
                {
                    // The redraw from SetupItems runs on Task.Run and is not awaited, so the delay
                    // gives it time before the selection controls are re-shown.
                    await Task.Delay(100);
                    await ViewFuncs.ChangeSelectionVisibillty(true);
                }
                tvDel.Enabled = false;
            }
        }

        private void SetSelection(bool enabled)
        {
            // Entering or leaving selection mode starts with the delete button disabled until
            // OnSelectItem records a selected id.
            tvDel.Visibility = enabled ? ViewStates.Visible : ViewStates.Invisible;
            tvDel.SetTextColor(tvMenu.TextColors);
            tvDel.Enabled = false;
            ViewFuncs.ChangeSelectionVisibillty(enabled);
        }
    }
}
