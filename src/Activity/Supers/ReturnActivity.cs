/*
 * Screen base with a back arrow that finishes the activity with a slide animation. Its toolbar and
 * status bar colours follow the company that owns the selected balance, read from cached company
 * JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Newtonsoft.Json;
using Shared;
using Shared.Helpers;
using Shared.Models.Common;
using DalleVia.Helpers;
using Xamarin.Essentials;

namespace RalmeFen.Activity.Supers
{
    public abstract class
        ReturnActivity : BaseActivity
    {
        protected override int? ResourceBar => Resource.Drawable.return_back;
        /// <summary>
        /// Set by SetColorToolBar, and only when its checks pass; it stays null until then.
        /// </summary>
        protected Company CurrentCompany;
        private List<Company> _companies;

        public virtual void ProgrammingBackButton(){}

        /// <summary>
        /// ProgrammingBackButton runs before Finish, so subclasses can act while the screen is
        /// still alive.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    ProgrammingBackButton();
                    Finish();
                    OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_left);
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Nothing changes when no user is signed in, or when the cached JSON is empty or an error
        /// marker. JSON that fails to parse becomes an empty company list.
        /// </summary>
        public void SetColorToolBar()
        {
            var companiesJson = LocalDb.GetCompanies()?.CompaniesJson;
            var isInCache = string.IsNullOrEmpty(companiesJson);

            if (AuthorizeHelper.GetCurrentUser() == null)
                return;

            if (string.IsNullOrEmpty(companiesJson) || companiesJson == "NotInternet" || companiesJson == "Incorrect")
                return;

            try
            {
                _companies = JsonConvert.DeserializeObject<List<Company>>(companiesJson);
            }
            catch (Exception e)
            {
                _companies = new List<Company>();
            }

            var menuModel = LocalDb.GetMenu();
            // Balances are flattened in company priority order, so when no name matches, the first
            // balance of the lowest-priority-value company wins.
            var balances = _companies.OrderBy(w => w.Priority).SelectMany(w => w.Balance).ToList();

            Balance first;

            if (menuModel != null)
            {
                // The balance named in the saved menu is preferred; otherwise the first one is
                // used.
                first = balances.FirstOrDefault(c => c.Name == menuModel.Name) ?? balances.FirstOrDefault();
            }
            else
            {
                first = balances.FirstOrDefault();
            }

            // With no balances, first is null and company is normally null, so CurrentCompany is
            // null and the orange colours apply.
            var company = _companies.FirstOrDefault(c => c.Balance.Contains(first));

            CurrentCompany = company;

            // Only code "dallevia" gets blue colours; any other or null company gets orange.
            if (company?.Code == "dallevia")
            {
                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                toolbar?.SetBackgroundColor(Color.Rgb(51, 73, 139));
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    var window = Window;
                    window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                    window.SetStatusBarColor(Color.Rgb(9, 66, 127));
                }
            }
            else
            {
                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                toolbar?.SetBackgroundColor(Color.Rgb(240, 128, 27));
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    var window = Window;
                    window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                    window.SetStatusBarColor(Color.Rgb(207, 105, 14));
                }
            }
        }
    }
}
