/*
 * Renders ItemViewModel rows into a LinearLayout and handles their tap, long-press and checkbox
 * selection. AddItemToView builds the rows on a background task and posts layout changes to the UI
 * thread of ConstProps.LastActivity. It also stores the list that ChangeSelectionVisibillty walks,
 * so it must run first. The shared isChanging flag mutes itemClicked while selection mode
 * switches.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using GalreMex.droid.Lib;
using GalreMex.droid.Lib.ViewModel;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalreMex.droid.Lib
{
    public static class ViewFuncs
    {
        private static List<ItemViewModel> _items;
        private static bool isChanging = false;
        public static Task AddItemToView(LinearLayout linear, List<ItemViewModel> items)
        {
            Task task = Task.Run(() =>
            {
                _items = items;
                // Posted UI work runs in posting order, so the old rows are removed before any new
                // row is added.
                ConstProps.LastActivity.RunOnUiThread(()=> linear.RemoveAllViews());
                foreach (var item in items)
                {
                    // Titles over 21 characters are cut to 21 plus "...", so a 30-character title
                    // shows as 24 characters.
                    string title = item.Title.Length > 21 ? item.Title.Substring(0, 21) + "..." : item.Title;
                    var itemView = ConstProps.LastActivity.LayoutInflater.Inflate(Resource.Layout.adapter_items, null);
                    
                    item.MainView = itemView;
                    itemView.SetBackgroundColor(item.BackColor);
                    itemView.Click += (o, e) => itemClicked(o, item);
                    itemView.LongClick += (o, e) =>
                    {
                        // In selection mode a long press toggles selection like a tap; otherwise
                        // it goes to OnLongPress.
                        if (item.CanSelect)
                        {
                            itemClicked(o, item);
                            return;
                        }
                        item.OnLongPress?.Invoke(item);
                    };
                    itemView.FindViewById<ImageView>(Resource.Id.imgIns).SetImageResource(item.PictureResource);
                    itemView.FindViewById<TextView>(Resource.Id.txtFirst).Text = title;
                    itemView.FindViewById<TextView>(Resource.Id.txtSecond).Text = item.Subtitle;
                    var checkb = itemView.FindViewById<CheckBox>(Resource.Id.checkBox);
                    checkb.CheckedChange += (o, e) => itemClicked(o, item);
                    item.CheckBoxLayout = checkb;
                    checkb.Visibility = Android.Views.ViewStates.Invisible;
                    checkb.Checked = false;
                    ConstProps.LastActivity.RunOnUiThread(() => linear.AddView(itemView));
                    
                    
                }
            });
            return task;
        }
        static void itemClicked(object view,ItemViewModel data)
        {
            if (isChanging)
                return;
            if (data.CanSelect)
            {
                var checkbox = (CheckBox)data.CheckBoxLayout;
                // Equal states mean the row was tapped rather than the checkbox. Flipping the
                // checkbox fires CheckedChange, which re-enters here with unequal states and does
                // the toggle. Example: both are false and the row is tapped, so the checkbox
                // becomes true. The second call then sets IsSelected, paints the row green and
                // calls OnSelect(item, true).
                if(checkbox.Checked == data.IsSelected)
                {
                    checkbox.Checked = !data.IsSelected;
                    return;
                }
                data.IsSelected = !data.IsSelected;
                if (data.IsSelected)
                    data.MainView.SetBackgroundColor(Color.ForestGreen);
                else
                    data.MainView.SetBackgroundColor(data.BackColor);
                data.OnSelect?.Invoke(data, data.IsSelected);
                return;
            }
            // Outside selection mode a tap only invokes OnClick.
            data.OnClick?.Invoke(data);
        }
        public static Task ChangeSelectionVisibillty(bool visible)
        {
            Task task = Task.Run(() =>
            {
                // Set before the checkbox resets so the CheckedChange events they fire return
                // early in itemClicked.
                isChanging = true;
                foreach (var item in _items)
                {
                    ConstProps.LastActivity.RunOnUiThread(() => {
                        try
                        {
                            // Setting CanSelect shows or hides the checkbox and restores the row's
                            // BackColor.
                            item.CanSelect = visible;
                            item.IsSelected = false;
                            ((CheckBox)item.CheckBoxLayout).Checked = false;
                        }
                        catch { }
                        });
                        
                        
                        
                    
                }
                Task.Delay(100).Wait();
                // Clearing the flag through a UI-thread post queues it behind every item reset
                // above, so each reset still runs while it is set.
                ConstProps.LastActivity.RunOnUiThread(() => isChanging = false);
            });
            return task;
        }
    }
}
