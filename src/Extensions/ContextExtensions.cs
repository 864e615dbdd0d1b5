/*
 * Shows a list dialog of item titles and hands the tapped item to a callback.
 */
using Android.App;
using Android.Content;
using Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalmeFen.Extensions
{
    public static class ContextExtensions
    {
        public static void ShowItemsDialog<TObject>(this Context context, string title, List<TObject> items, Action<TObject> onItemSelected)
            where TObject : ITitle
        {
            string[] names = items.Select(i => i.Title).ToArray();
            var dialog = new AlertDialog.Builder(context)
                .SetTitle(title)
                .SetItems(names, (sender, args) =>
                {
                    // args.Which is the tapped row's index, and names was built from items in the
                    // same order, so it picks the matching item if the list is not changed while
                    // the dialog is open.
                    var item = items[args.Which];
                    onItemSelected(item);
                })
                .Create();

            dialog.Show();
        }
    }
}
