// Stand-in for Android's menu implementation (com.android.internal.view.menu): the options menu and NavigationView menus.
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Phone
{
    /// <summary>
    /// The context is ignored, and items come only through the Items list, with none of Android's
    /// Add methods.
    /// </summary>
    public class MenuImpl : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItemImpl> Items = new List<MenuItemImpl>();

        public MenuImpl(Context context) { }

        public IMenuItem FindItem(int id) => Items.Find(i => i.ItemId == id);
        public IMenuItem GetItem(int index) => Items[index];
        public int Size() => Items.Count;
        public void Clear() => Items.Clear();
    }

    public class MenuItemImpl : Java.Lang.Object, IMenuItem
    {
        public MenuItemImpl(int itemId, string title) { ItemId = itemId; Title = title; }

        public int ItemId { get; }
        public string Title { get; private set; }
        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;

        public IMenuItem SetTitle(string title) { Title = title; return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
    }
}
