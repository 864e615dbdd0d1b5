/*
 * Lists terminals with a city label and address, and opens the terminal card screen when a row is
 * tapped. Each row is freshly inflated, and its click handler passes the terminal's ids and the
 * shown city label to the next activity.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using RalmeFen.Activity;

namespace RalmeFen.Adapters
{
    public class SearchTerminalAdapter : ArrayAdapter<Shared.Models.Common.Terminal>
    {
        private readonly List<Shared.Models.Common.Terminal> _terminals;
        private readonly Context _context;
        public SearchTerminalAdapter(Context context, int textViewResourceId, Shared.Models.Common.Terminal[] objects) : base(context, textViewResourceId, objects)
        {
            _terminals = objects.ToList();
            _context = context;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var terminal = _terminals[position];
            var inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
            // convertView is ignored, so every call builds a new row with one click handler.
            convertView = inflater.Inflate(Resource.Layout.search_terminal_item, null);
            TextView nameTextView = convertView.FindViewById<TextView>(Resource.Id.searchTerminalItemName);
            TextView addressTextView = convertView.FindViewById<TextView>(Resource.Id.searchTerminalItemAddress);
            // Without a region the label is just the city name, or empty if that is null. With a
            // region it becomes, for example, "A (B)" for city "A" and region "B".
            nameTextView.Text = terminal.Region == null ? terminal.City.Name?? "" : terminal.City.Name + " (" + terminal.Region.Name + ")";
            // The handler captures this row's terminal, so a tap always opens the terminal it
            // shows.
            convertView.Click += (sender, args) =>
            {
                var intent = new Intent(_context, (typeof(TerminalsCardActivity)));
                // Ids are sent as strings, and the city name is taken from the label as displayed,
                // including any region suffix.
                intent.PutExtra("cityId", terminal.GeographyId.ToString());
                intent.PutExtra("addressId", terminal.Id.ToString());
                intent.PutExtra("cityName", nameTextView.Text);
                _context.StartActivity(intent);
            };
            addressTextView.Text = terminal.Address;
            return convertView;
        }
    }
}
