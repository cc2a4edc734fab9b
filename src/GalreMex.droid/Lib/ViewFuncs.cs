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
                ConstProps.LastActivity.RunOnUiThread(()=> linear.RemoveAllViews());
                foreach (var item in items)
                {
                    string title = item.Title.Length > 21 ? item.Title.Substring(0, 21) + "..." : item.Title;
                    var dialogView = ConstProps.LastActivity.LayoutInflater.Inflate(Resource.Layout.adapter_items, null);
                    
                    item.MainView = dialogView;
                    dialogView.SetBackgroundColor(item.BackColor);
                    dialogView.Click += (o, e) => itemClicked(o, item);
                    dialogView.LongClick += (o, e) =>
                    {
                        if (item.CanSelect)
                        {
                            itemClicked(o, item);
                            return;
                        }
                        item.OnLongPress?.Invoke(item);
                    };
                    dialogView.FindViewById<ImageView>(Resource.Id.imgIns).SetImageResource(item.PictureResource);
                    dialogView.FindViewById<TextView>(Resource.Id.txtFirst).Text = title;
                    dialogView.FindViewById<TextView>(Resource.Id.txtSecond).Text = item.Subtitle;
                    var checkb = dialogView.FindViewById<CheckBox>(Resource.Id.checkBox);
                    checkb.CheckedChange += (o, e) => itemClicked(o, item);
                    item.CheckBoxLayout = checkb;
                    checkb.Visibility = Android.Views.ViewStates.Invisible;
                    checkb.Checked = false;
                    ConstProps.LastActivity.RunOnUiThread(() => linear.AddView(dialogView));
                    
                    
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
                if(checkbox.Checked == data.IsSelected)
                {
                    checkbox.Checked = !data.IsSelected;
                    return;
                }
                data.IsSelected = !data.IsSelected;
                if (data.IsSelected)
                    ((View)data.MainView).SetBackgroundColor(Color.ForestGreen);
                else
                    ((View)data.MainView).SetBackgroundColor(data.BackColor);
                data.OnSelect?.Invoke(data, data.IsSelected);
                return;
            }
            data.OnClick?.Invoke(data);
        }
        public static Task ChangeSelectionVisibillty(bool visible)
        {
            Task task = Task.Run(() =>
            {
                isChanging = true;
                foreach (var item in _items)
                {
                    ConstProps.LastActivity.RunOnUiThread(() => {
                        try
                        {
                            item.CanSelect = visible;
                            item.IsSelected = false;
                            ((CheckBox)item.CheckBoxLayout).Checked = false;
                        }
                        catch { }
                        });
                        
                        
                        
                    
                }
                Task.Delay(100).Wait();
                ConstProps.LastActivity.RunOnUiThread(() => isChanging = false);
            });
            return task;
        }
    }
}
