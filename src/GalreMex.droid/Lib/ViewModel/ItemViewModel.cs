/*
 * Holds one row's display data, its inflated view and checkbox, its selection state, and the
 * callbacks ViewFuncs invokes on tap, long press and selection change.
 */
using System;
using Android.Graphics;

namespace GalreMex.droid.Lib.ViewModel
{
    public class ItemViewModel
    {
        public Android.Views.View MainView { get; set; }
        public object CheckBoxLayout { get; set; }
        public int PictureResource { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public bool IsSelected { get; set; }
        private bool _CanSelect { get; set; }
        /// <summary>
        /// The setter casts CheckBoxLayout to View and uses MainView, so both must be set first, as
        /// AddItemToView does. It shows the checkbox only when true and resets the background to
        /// BackColor, which clears the selection green.
        /// </summary>
        public bool CanSelect
        {
            get => _CanSelect;
            set
            {
                _CanSelect = value;
                ((Android.Views.View)CheckBoxLayout).Visibility = value ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Invisible;
                MainView.SetBackgroundColor(BackColor);
            }
        }
        public Color BackColor { get; set; } = Color.White;
        public object Data { get; set; }
        public Action<ItemViewModel> OnLongPress { get; set; }
        public Action<ItemViewModel> OnClick { get; set; }
        public Action<ItemViewModel,bool> OnSelect { get; set; }
    }
}
