// Stand-in for Android.Views.LayoutInflater (Mono.Android) and Android.Util.IAttributeSet: views made from Resources/layout/*.xml.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Support.Design.Widget;
using Android.Util;
using Android.Widget;
using Phone;

namespace Android.Util
{
    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeValue(string namespaceUri, string name);
    }
}

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var xml = ResourceTable.Xml("layout", resource).Root;
            if (xml.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new InvalidOperationException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                Children(xml, root);
                return root;
            }
            var view = Create(xml);
            if (root != null && attachToRoot) { root.AddView(view); return root; }
            if (root != null) view.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            return view;
        }

        View Create(XElement e)
        {
            var type = TypeOf(e.Name.LocalName);
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            View view;
            try { view = (View)(ctor != null ? ctor.Invoke(new object[] { Context, new Attributes(e) }) : Activator.CreateInstance(type, Context)); }
            catch (TargetInvocationException x) when (x.InnerException != null) { throw x.InnerException; }
            // Every view gets WrapContent for both sides, whatever its android:layout_width and
            // layout_height say, unlike Android, which builds the layout parameters from those
            // attributes.
            view.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            Apply(e, view);
            if (view is NavigationView nav)
            {
                var menu = (string)e.Attribute(ResourceTable.AppNs + "menu");
                var header = (string)e.Attribute(ResourceTable.AppNs + "headerLayout");
                if (menu != null) nav.InflateMenu(ResourceTable.IdOf(menu));
                if (header != null) nav.InflateHeaderView(ResourceTable.IdOf(header));
            }
            if (view is ViewGroup group) Children(e, group);
            else if (e.HasElements) throw new InvalidOperationException(type.Name + " cannot hold child views");
            return view;
        }

        void Children(XElement parent, ViewGroup group)
        {
            foreach (var e in parent.Elements())
            {
                if (e.Name.LocalName != "include") { group.AddView(Create(e)); continue; }
                var layout = (string)e.Attribute("layout") ?? throw new InvalidOperationException("<include> without layout");
                var before = group.ChildCount;
                Inflate(ResourceTable.IdOf(layout), group, true);
                // Unlike Android, which takes only id, visibility and layout attributes from an
                // include tag, Apply also copies enabled, text, hint and checked onto the included
                // view.
                if (group.ChildCount == before + 1) Apply(e, group.GetChildAt(before));
            }
        }

        static void Apply(XElement e, View view)
        {
            string A(string name) => (string)e.Attribute(ResourceTable.AndroidNs + name);
            if (A("id") is string id) view.Id = ResourceTable.IdOf(id);
            if (A("visibility") is string vis) view.Visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            if (A("enabled") == "false") view.Enabled = false;
            if (view is TextView text)
            {
                if (A("text") is string t) text.DeviceText = ResourceTable.Text(t);
                if (A("hint") is string h) text.Hint = ResourceTable.Text(h);
            }
            if (view is CompoundButton check && A("checked") == "true") check.DeviceChecked = true;
        }

        // Tag names: Android's short names, or full names matched without regard to case against the stand-in's and the app's views.
        static Type TypeOf(string tag)
        {
            lock (_types)
            {
                if (_types.TryGetValue(tag, out var known)) return known;
                var views = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types).Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract).ToList();
                var own = typeof(View).Assembly;
                var type = tag.Contains('.')
                    ? views.FirstOrDefault(t => string.Equals(t.FullName, tag, StringComparison.OrdinalIgnoreCase))
                      ?? views.FirstOrDefault(t => t.Assembly == own && t.Name == tag.Substring(tag.LastIndexOf('.') + 1))
                    : new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }.Select(ns => own.GetType(ns + tag)).FirstOrDefault(t => t != null);
                return _types[tag] = type ?? throw new InvalidOperationException("no view class for <" + tag + ">");
            }
        }

        static IEnumerable<Type> Types(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        sealed class Attributes : Java.Lang.Object, IAttributeSet
        {
            readonly XElement _e;
            public Attributes(XElement e) { _e = e; }
            public int AttributeCount => _e.Attributes().Count(a => !a.IsNamespaceDeclaration);
            public string GetAttributeValue(string namespaceUri, string name) => (string)_e.Attribute(XNamespace.Get(namespaceUri ?? "") + name);
        }
    }
}
