/*
 * Shows one row per notice, each with a name and a switch bound to either its SMS or its email
 * flag, chosen by the mode string. Toggling a switch writes the new value straight into the
 * matching notice in the adapter's list. Callers read the edited notices back through GetNotices
 * and the mode through GetMode.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Shared.Models.Notification;

namespace RalmeFen.Adapters
{
    public class NotificationSettingsAdapter : ArrayAdapter<Notice>
    {
        private readonly Context _context;
        private readonly List<Notice> _notices;
        /// <summary>
        /// Only "sms" and "email" are acted on; any other mode leaves each switch in its layout
        /// default and records no toggles.
        /// </summary>
        private readonly string _mode;
        public NotificationSettingsAdapter(Context context, int textViewResourceId, Notice[] objects, string mode) : base(
            context, textViewResourceId, objects)
        {
            _context = context;
            // The list holds the same Notice objects as the passed array, so edits made here are
            // also visible through that array.
            _notices = objects.ToList();
            _mode = mode;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var notice = _notices[position];
            var inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
            // A new view is inflated on every call and convertView is ignored, so no switch ever
            // carries a handler from an earlier row.
            convertView = inflater.Inflate(Resource.Layout.notification_settings_item, null);
            var name = convertView.FindViewById<TextView>(Resource.Id.notificationSettingsItemName);
            name.Text = notice.Name;
            var setting = convertView.FindViewById<Switch>(Resource.Id.notificationSettingsItemToggle);
            
            // The initial state is set before the handler is attached, so loading the value does
            // not write it back.
            switch (_mode)
            {
                case "sms":
                    setting.Checked = notice.Sms;
                    break;
                case "email":
                    setting.Checked = notice.Email;
                    break;
            }
            
            setting.CheckedChange -= Setting_CheckedChange;
            setting.CheckedChange += Setting_CheckedChange;
            
            // Captures this call's position, so each switch updates only the notice it was built
            // for.
            void Setting_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs args)
            {
                var curPos = position;
                switch (_mode)
                {
                    case "sms":
                        _notices[curPos].Sms = args.IsChecked;
                        break;
                    case "email":
                        _notices[curPos].Email = args.IsChecked;
                        break;
                }
            }
            
            return convertView;
        }
        /// <summary>
        /// Returns the live list, including any toggles made so far.
        /// </summary>
        public List<Notice> GetNotices()
        {
            return _notices;
        }

        public string GetMode()
        {
            return _mode;
        }
    }
}
