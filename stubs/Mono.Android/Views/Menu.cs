// Stand-in for Android.Views.IMenu, IMenuItem and MenuInflater (Mono.Android): menus read from Resources/menu/*.xml.
using System.Xml.Linq;
using Android.Content;

namespace Android.Views
{
    public interface IMenu
    {
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
        void Clear();
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
    }

    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context) { }

        public void Inflate(int menuRes, IMenu menu) => Add((Phone.MenuImpl)menu, Phone.ResourceTable.Xml("menu", menuRes).Root);

        static void Add(Phone.MenuImpl menu, XElement parent)
        {
            foreach (var e in parent.Elements())
            {
                if (e.Name.LocalName == "item")
                    menu.Items.Add(new Phone.MenuItemImpl(Phone.ResourceTable.IdOf(Attr(e, "id")), Phone.ResourceTable.Text(Attr(e, "title")))
                        .SetVisible(Attr(e, "visible") != "false").SetEnabled(Attr(e, "enabled") != "false") as Phone.MenuItemImpl);
                // Recursion puts the items of groups and of nested menu elements straight into
                // this menu, unlike Android, which builds a submenu for an item's nested menu and
                // applies a group's attributes to its items.
                Add(menu, e);
            }
        }

        static string Attr(XElement e, string name) => (string)e.Attribute(Phone.ResourceTable.AndroidNs + name);
    }
}
