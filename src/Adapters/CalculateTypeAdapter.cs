/*
 * Backs an expandable list where each calculation result type is one group and its detail services
 * are the children. The constructor copies every type's Detail into a parallel list, so _types[i]
 * and _groups[i] describe the same group. Group rows show the delivery time in Russian working
 * days, with a chevron turned by the expanded state. Child rows show a service name and price in
 * the parent type's currency. Views read _types and _groups directly and are inflated afresh on
 * every call.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Shared.Models;
using System.Collections.Generic;
using System.Globalization;
using Shared.Models.Calculator;
using DalleVia.Helpers;
using Object = Java.Lang.Object;

namespace RalmeFen.Adapters
{
    public class CalculateTypeAdapter : BaseExpandableListAdapter
    {
        private readonly Context _context;
        private readonly List<CalculateResultType> _types;

        /// <summary>
        /// Holds one list of services per type, in the same order as _types; GetChildrenCount and
        /// GetChildView index it by group position.
        /// </summary>
        private readonly List<List<CalculateService>> _groups;

        public CalculateTypeAdapter(Context context, List<CalculateResultType> types)
        {
            _context = context;
            _types = types;
            _groups = new List<List<CalculateService>>();
            foreach (CalculateResultType type in types)
            {
                List<CalculateService> services = new List<CalculateService>();
                // Iterating Detail requires it to be non-null for every type passed in.
                foreach (CalculateService service in type.Detail)
                {
                    services.Add(service);
                }

                _groups.Add(services);
            }
        }

        public override Object GetChild(int groupPosition, int childPosition)
        {
            return true;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return _groups[groupPosition].Count;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            CalculateService child = _groups[groupPosition][childPosition];
            CalculateResultType parentType = _types[groupPosition];
                
            LayoutInflater inflater = (LayoutInflater) _context.GetSystemService (Context.LayoutInflaterService);
            convertView = inflater.Inflate (Resource.Layout.activity_calculate_result_terminal_sub_item, null);
            convertView.FindViewById<TextView>(Resource.Id.subItemName).Text = child.Name;
            // The currency comes from the parent type, not the service. When Price is null the
            // whole formatting chain yields null, leaving only a space and the currency text;
            // otherwise 250 shows as "250" and 99.9 as "99,90".
            convertView.FindViewById<TextView>(Resource.Id.subItemCost).Text = child.Price?.ToString("N", new NumberFormatInfo() { NumberDecimalSeparator = ",", NumberGroupSeparator = " " }).Replace(",00", "").Replace(".00", "") + " " + new CurrencyCodeFormat(parentType.Currency_code);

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
            CalculateResultType type = _types[groupPosition];
            
            LayoutInflater inflater = (LayoutInflater) _context.GetSystemService (Context.LayoutInflaterService);
            convertView = inflater.Inflate (Resource.Layout.activity_calculate_result_terminal_parent_item, null);
            convertView.FindViewById<TextView>(Resource.Id.parentType).Text = RenderDays(type.Time);
            ImageView chevronImage = convertView.FindViewById<ImageView>(Resource.Id.chevronImage);
            // The chevron is rotated 180 degrees while the group is expanded and 0 when collapsed.
            chevronImage.Rotation = isExpanded ? 180 : 0;

            return convertView;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return false;
        }

        public override int GroupCount => _groups.Count;

        /// <summary>
        /// Ids are the positions themselves, which stay stable because neither list changes after
        /// construction.
        /// </summary>
        public override bool HasStableIds => true;

        /// <summary>
        /// Picks the Russian word form from the digits of time. 1 and 21 end in 1 and get "рабочий
        /// день"; 11 also ends in 1, but the 10–20 check then resets it to "рабочих дней". 3 and
        /// 22, being outside 10–20, get "рабочих дня", and 5 keeps the default. Later checks
        /// override earlier ones, so their order matters.
        /// </summary>
        private string RenderDays(int time)
        {
            string day = $"{time.ToString()} рабочих дней";
            if (time.ToString().EndsWith("1"))
            {
                day = $"{time.ToString()} рабочий день";
            }
            if (time >= 10 && time <= 20)
            {
                day = $"{time.ToString()} рабочих дней";
            }
            if ((time < 10 || time > 20) && (time.ToString().EndsWith("2") || time.ToString().EndsWith("3") || time.ToString().EndsWith("4")))
            {
                day = $"{time.ToString()} рабочих дня";
            }

            return day;
        }
    }
}
