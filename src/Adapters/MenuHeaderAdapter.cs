/*
 * Drives a menu header as an expandable list with exactly one group, built from a CurrentDebitor,
 * whose children are a list of Debitor entries. Group and child rows both show a name and balance
 * text coloured by the balance's sign. Tapping a child raises OnClick with that entry, and views
 * are inflated anew on each call.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Shared.Models;
using System.Collections.Generic;
using Debitor = Shared.Models.Common.Debitor;
using Object = Java.Lang.Object;

namespace RalmeFen.Adapters
{
    public class MenuHeaderAdapter : BaseExpandableListAdapter
    {
        private readonly Context _context;
        private readonly CurrentDebitor _group;
        private readonly List<Debitor> _childs;
        /// <summary>
        /// Starts with an empty handler, so the event always has at least one subscriber.
        /// </summary>
        public event Action<Debitor> OnClick = debitor => { };

        public MenuHeaderAdapter(Context context, CurrentDebitor group, List<Debitor> childs)
        {
            _context = context;
            _group = group;
            _childs = childs;
        }

        /// <summary>
        /// With exactly one group, GetGroupView is only asked for position 0, and the group
        /// position is ignored elsewhere.
        /// </summary>
        public override int GroupCount => 1;

        public override bool HasStableIds => true;

        public override Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return _childs.Count;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView,
            ViewGroup parent)
        {
            // Children are indexed by childPosition alone, since there is only one group.
            Debitor child = _childs[childPosition];
            
            LayoutInflater inflater =
                (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
            convertView = inflater.Inflate(Resource.Layout.activity_menu_item, null);
            convertView.FindViewById<TextView>(Resource.Id.itemName).Text = child.GetName();
            TextView itemBalance = convertView.FindViewById<TextView>(Resource.Id.itemBalance);
            itemBalance.Text = child.GetStringBalance();
            itemBalance.SetTextColor(child.Balance < 0 ? Color.Rgb(219, 82, 75) : Color.Rgb(148, 178, 209));
            // The click handler is attached to the freshly inflated row and captures its entry, so
            // each row reports its own Debitor.
            convertView.Click += delegate(object sender, EventArgs args)
            {
                OnClick?.Invoke(child);
            };

            return convertView;
        }

        public override Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            LayoutInflater inflater =
                (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
            convertView = inflater.Inflate(Resource.Layout.activity_menu_header, null);
            ImageView chevronImage = convertView.FindViewById<ImageView>(Resource.Id.chevronImage);

            // With no children there is nothing to expand, so the chevron is hidden; otherwise it
            // turns 180 degrees when expanded.
            if (_childs.Count == 0)
            {
                chevronImage.Visibility = ViewStates.Gone;
            }
            else
            {
                chevronImage.Rotation = isExpanded ? 180 : 0;
            }

            convertView.FindViewById<TextView>(Resource.Id.headerName).Text = _group.GetName();
            TextView headerBalance = convertView.FindViewById<TextView>(Resource.Id.headerBalance);
            headerBalance.Text = _group.GetStringBalance();
            // Negative balances use one colour and zero or positive balances another, the same
            // rule as for child rows.
            headerBalance.SetTextColor(_group.Balance < 0 ? Color.Rgb(219, 82, 75) : Color.Rgb(148, 178, 209));

            return convertView;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }
    }
}
