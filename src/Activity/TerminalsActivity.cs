/*
 * Lists terminals from the JSON in the local GetTerminals record, sorted by city name and then
 * address, with a search box that filters by city, region or address. LoadAsyncElements builds the
 * list. ShowTerminals renders it after loading and again on every text change, each time replacing
 * the adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Shared.Models.Common;
using Shared.WSSettings;
using RalmeFen.Activity.Supers;
using RalmeFen.Adapters;

namespace RalmeFen.Activity
{
    [Activity(Theme = "@style/MyCustomTheme",
        Label = "RalmeFen",
        Icon = "@drawable/icon",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class TerminalsActivity : BurgerActivity
    {
        private EditText _search;
        private ListView _terminalsList;
        private TextView _notFind;
        /// <summary>
        /// Starts empty, so a text change before loading finishes shows nothing instead of failing.
        /// </summary>
        private List<Terminal> _terminals = new List<Terminal>();

        protected override int ResourceId => Resource.Layout.terminals;
        protected override string TitleBar => WSString.TerminalsTitle;

        protected override void LoadSyncElements()
        {
            base.LoadSyncElements();
            _search = FindViewById<EditText>(Resource.Id.terminals_search);
            _search.Hint = WSString.TerminalsSearchPlaceholder;
            _search.TextChanged += (sender, e) => ShowTerminals();
            _terminalsList = FindViewById<ListView>(Resource.Id.terminals_list);
            _notFind = FindViewById<TextView>(Resource.Id.terminals_not_find);
        }

        protected override void LoadAsyncElements()
        {
            base.LoadAsyncElements();
            try
            {
                // A missing record falls back to "[]"; a JSON literal null gives a null list,
                // whose Where throws and lands in the catch.
                var terminals = JsonConvert.DeserializeObject<List<Terminal>>(LocalDb.GetTerminals()?.TerminalJson ?? "[]");
                // Terminals without a City are dropped, so the t.City.Name calls here and in
                // ShowTerminals never meet null.
                _terminals = terminals.Where(t => t.City != null).OrderBy(t => t.City.Name).ThenBy(t => t.Address).ToList();
            }
            catch (Exception)
            {
                _terminals = new List<Terminal>();
            }
        }

        protected override void SetDatasAfterLoad()
        {
            base.SetDatasAfterLoad();
            ShowTerminals();
        }

        private void ShowTerminals()
        {
            var text = _search.Text?.Trim() ?? "";
            // A terminal matches when any of the three fields contains the text, so a term
            // matching a street name can also find terminals in other cities.
            var found = _terminals.Where(t => string.IsNullOrEmpty(text)
                || Contains(t.City?.Name, text) || Contains(t.Region?.Name, text) || Contains(t.Address, text)).ToArray();

            _terminalsList.Adapter = new SearchTerminalAdapter(this, Resource.Layout.search_terminal_item, found);
            _notFind.Visibility = found.Length == 0 ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// A case-insensitive substring test in the current culture; a null field never matches.
        /// </summary>
        private static bool Contains(string where, string text)
        {
            return where != null && where.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }
}
