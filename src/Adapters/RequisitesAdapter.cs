/*
 * Shows the requisites of an order's customer, sender and recipient as an expandable list: one
 * group per partner that is not null, each with a single detail child. Group headers show the role
 * label and the partner's short name, with an arrow rotated when the group is open. A child shows
 * the tax identifiers, address, phone and name, hides empty fields, and adds long-press copy to
 * each. Each time a child view is built, the enclosing scroll view is pushed to the bottom.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using DalleVia.Helpers;
using RalmeFen.Helpers;
using RalmeFen.Models;
using Android.Support.V4.Widget;
using Java.Lang;

namespace RalmeFen.Adapters
{
    public class RequisitesAdapter : BaseExpandableListAdapter
    {
    private readonly Context _context;
    /// <summary>
    /// Parallel to _roles: index i of both lists describes the same group.
    /// </summary>
    private readonly List<List<Partner>> _groups;
    /// <summary>
    /// Role codes are 0 for customer, 1 for sender and 2 for recipient. Example: with no customer,
    /// the groups are sender then recipient and the roles are [1, 2].
    /// </summary>
    private readonly List<int> _roles = new List<int>();
    private readonly NestedScrollView _scroll;

        public RequisitesAdapter(Context context, Partner customer, Partner sender, Partner recipient, NestedScrollView scroll)
        {
            _context = context;
            _groups = new List<List<Partner>>();
            var partners = new List<Partner>();
            if (null != customer)
            {
                partners.Add(customer);
                _groups.Add(partners);
                _roles.Add(0);
            }
            if (null != sender)
            {
                partners = new List<Partner> { sender };
                _groups.Add(partners);
                _roles.Add(1);
            }
            if (null != recipient)
            {
                partners = new List<Partner> { recipient };
                _groups.Add(partners);
                _roles.Add(2);
            }

            _scroll = scroll;
        }

        /// <summary>
        /// Returns null; the views read partners from _groups directly.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }
        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }
        public override int GetChildrenCount(int groupPosition)
        {
            // Each group is built with exactly one partner, so this is 1.
            return _groups[groupPosition].Count;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView,
            ViewGroup parent)
        {
            // Always the group's only partner; childPosition is not needed.
            var data = _groups[groupPosition][0];
            var inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
            convertView = inflater.Inflate(Resource.Layout.currentOrder_recycler_requsites_item, null);
            var innKpp = convertView.FindViewById<TextView>(Resource.Id.currentOrderRecyclerRequisitesItemInnKpp);
            // Both identifiers give the combined label, for example Inn "123" and Kpp "456" give
            // "ИНН/КПП: 123/456"; one identifier alone gets its own label, and none leaves the
            // text empty.
            if (!string.IsNullOrEmpty(data.Inn) && !string.IsNullOrEmpty(data.Kpp))
            {
                innKpp.Text = "ИНН/КПП: " + data.Inn + "/" + data.Kpp;
            }
            else if (!string.IsNullOrEmpty(data.Inn) && string.IsNullOrEmpty(data.Kpp))
            {
                innKpp.Text = "ИНН: " + data.Inn;
            }
            else if (string.IsNullOrEmpty(data.Inn) && !string.IsNullOrEmpty(data.Kpp))
            {
                innKpp.Text = "КПП: " + data.Kpp;
            }
            else
            {
                innKpp.Text = string.Empty;
            }
            var address = convertView.FindViewById<TextView>(Resource.Id.currentOrderRecyclerRequisitesItemAddress);
            // Only hidden here, never reset, because the view is newly inflated on each call.
            if (string.IsNullOrEmpty(data.Actual_address))
            {
                address.Visibility = ViewStates.Gone;
            }
            else
            {
                address.Text = data.Actual_address;
            }
            var phone = convertView.FindViewById<TextView>(Resource.Id.currentOrderRecyclerRequisitesItemPhone);
            if (string.IsNullOrEmpty(data.Phone))
            {
                phone.Visibility = ViewStates.Gone;
            }
            else
            {
                var phoneNumber = data.Phone;
                // If FormatPhone throws, the raw phone string is shown instead.
                try
                {
                    phoneNumber = new FormatPhone(data.Phone).ToString();
                }
                catch { }
                phone.Text = phoneNumber;
            }
            var name = convertView.FindViewById<TextView>(Resource.Id.currentOrderRecyclerRequisitesItemName);
            if (string.IsNullOrEmpty(data.Name))
            {
                name.Visibility = ViewStates.Gone;
            }
            else
            {
                name.Text = data.Name;
            }

            // An address of "-" is hidden as well, even after the else branch above set its text.
            if (data.Actual_address == "-")
            {
                address.Visibility = ViewStates.Gone;
            }

            // Runs on every child build, so opening a group scrolls the page to its bottom.
            _scroll.FullScroll((int)FocusSearchDirection.Down);

            // Each field copies its displayed text on long press; the handlers are attached to
            // fresh views, so each field gets exactly one.
            innKpp.LongClick += (sender, args) => { CopyHelper.Copy(innKpp.Text, _context); };
            address.LongClick += (sender, args) => { CopyHelper.Copy(address.Text, _context); };
            phone.LongClick += (sender, args) => { CopyHelper.Copy(phone.Text, _context); };
            name.LongClick += (sender, args) => { CopyHelper.Copy(name.Text, _context); };

            return convertView;
        }
        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }
        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            var partner = _groups[groupPosition][0];
            var inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
            convertView = inflater.Inflate(Resource.Layout.currentOrder_recycler_requsites_header, null);
            var icon = convertView.FindViewById<ImageView>(Resource.Id.currentOrderRecyclerRequisitesHeaderIcon);
            // The arrow turns 180 degrees while the group is open.
            icon.Rotation = isExpanded ? 180 : 0;
            // Role codes map to the customer, sender and recipient labels; there are only three,
            // matching the constructor.
            switch (_roles[groupPosition])
            {
                case 0:
                    convertView.FindViewById<TextView>(Resource.Id.currentOrderRecyclerRequisitesHeaderType).Text =
                        "Заказчик";
                    break;
                case 1:
                    convertView.FindViewById<TextView>(Resource.Id.currentOrderRecyclerRequisitesHeaderType).Text =
                        "Отправитель";
                    break;
                case 2:
                    convertView.FindViewById<TextView>(Resource.Id.currentOrderRecyclerRequisitesHeaderType).Text =
                        "Получатель";
                    break;
            }
            convertView.FindViewById<TextView>(Resource.Id.currentOrderRecyclerRequisitesHeaderName).Text =
                partner.Short_name;
            return convertView;
        }
        /// <summary>
        /// Children cannot be selected, so the long presses above are their only interaction.
        /// </summary>
        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return false;
        }
        public override int GroupCount => _groups.Count;

        /// <summary>
        /// Ids are the group and child positions, which stay fixed because the groups never change
        /// after construction.
        /// </summary>
        public override bool HasStableIds => true;
    }
}
