/*
 * Feeds an ExpandableListView with a single group built from an order-status answer. The collapsed
 * header shows the current status, and expanding it lists every status as a child row. GroupCount
 * is 1 only when there are statuses, so the header code can rely on a non-empty list. Every row
 * view is inflated anew and convertView is not reused. The isOrder flag chooses between showing
 * the chevron and showing the answer's address and message.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using RalmeFen.Helpers;
using RalmeFen.Models;
using RalmeFen.Models.FindOrder;
using Object = Java.Lang.Object;

namespace RalmeFen.Adapters
{
    public class StatusAdapter : BaseExpandableListAdapter
    {
        private readonly Context _context;
        private readonly OrderStatusesAnswer _answer;
        private readonly List<Status> _statuses;
        private readonly bool _isOrder;

        public StatusAdapter(Context context, OrderStatusesAnswer answer, bool isOrder)
        {
            _context = context;
            _answer = answer;
            // A null answer or a null status list gives an empty list, and therefore no group.
            _statuses = answer?.Status ?? new List<Status>();
            _isOrder = isOrder;
        }

        public override int GroupCount => _statuses.Count > 0 ? 1 : 0;

        public override bool HasStableIds => true;

        public override Object GetChild(int groupPosition, int childPosition)
        {
            // Row views read _statuses directly, so no item object is returned.
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return _statuses.Count;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            Status status = _statuses[childPosition];

            LayoutInflater inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
            // Inflated afresh on every call with no parent.
            convertView = inflater.Inflate(Resource.Layout.status_child_item, null);
            convertView.FindViewById<ImageView>(Resource.Id.statusChildIcon).SetImageDrawable(StatusHelper.GetIcon(_context, status.Code));
            convertView.FindViewById<TextView>(Resource.Id.statusChildName).Text = status.Name;
            convertView.FindViewById<TextView>(Resource.Id.statusChildDate).Text = RenderDate(status);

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
            // The current status is the last one whose code is null or does not start with "F";
            // when all codes start with "F", the last status is used. Example: codes A, B, F1 give
            // B.
            Status current = _statuses.LastOrDefault(s => s.Code == null || !s.Code.StartsWith("F")) ?? _statuses.Last();

            LayoutInflater inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
            convertView = inflater.Inflate(Resource.Layout.status_group_item, null);
            convertView.FindViewById<ImageView>(Resource.Id.statusGroupIcon).SetImageDrawable(StatusHelper.GetIcon(_context, current.Code));
            convertView.FindViewById<TextView>(Resource.Id.statusGroupName).Text = current.Name;
            convertView.FindViewById<TextView>(Resource.Id.statusGroupDate).Text = RenderDate(current);

            TextView info = convertView.FindViewById<TextView>(Resource.Id.statusGroupInfo);
            // _answer is not null here, since a group exists only when it supplied statuses. The
            // non-blank address and message are joined by a newline, and the view is hidden when
            // nothing remains or for orders.
            string text = _isOrder ? null : string.Join("\n", new[] { _answer.Address, _answer.Message }.Where(s => !string.IsNullOrWhiteSpace(s)));
            info.Text = text;
            info.Visibility = string.IsNullOrEmpty(text) ? ViewStates.Gone : ViewStates.Visible;

            ImageView chevronImage = convertView.FindViewById<ImageView>(Resource.Id.chevronImage);
            chevronImage.Visibility = _isOrder ? ViewStates.Visible : ViewStates.Gone;
            // The chevron turns 180 degrees while the group is expanded.
            chevronImage.Rotation = isExpanded ? 180 : 0;

            return convertView;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return false;
        }

        private static string RenderDate(Status status)
        {
            // A date the current culture can parse is rewritten as dd.MM.yyyy; anything else,
            // including null, is kept as given, and Trim removes the gap left by an empty part.
            var date = System.DateTime.TryParse(status.Date, out var parsed) ? parsed.ToString("dd.MM.yyyy") : status.Date;
            return $"{date} {status.Time}".Trim();
        }
    }
}
