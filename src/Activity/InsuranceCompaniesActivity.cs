/*
 * Shows insurance companies to pick from and returns the choice to the caller. A "haveDoc" intent
 * extra and a cargo type code read from shared preferences are passed to the list adapter. The
 * company list comes from a web request whose flag is true when no user is signed in. The chosen
 * entry's name and code go back as the activity result.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Shared.Models.Order;
using RalmeFen.Activity.Supers;
using RalmeFen.Adapters;
using RalmeFen.Helpers;
using DalleVia.Helpers;
using DalleVia.WebService;
using SearchView = Android.Support.V7.Widget.SearchView;
using DalleVia.Models.Database;

namespace RalmeFen.Activity
{
    [Activity(Theme = "@style/MyCustomTheme",
        Label = "RalmeFen",
        Icon = "@drawable/icon",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class InsuranceCompaniesActivity : ReturnActivity, AdapterView.IOnItemClickListener
    {
        private ListView _companies;
        private Shared.Models.Calculator.InsuranceCompanies.InsuranceCompaniesAnswer _answer;
        private bool _haveDoc;
        private string _cargoTypeCode;

        protected override int ResourceId => Resource.Layout.insuranceCompany;
        protected override string TitleBar => "Страховая компания";
        protected override bool IsShowLoader => true;

        protected override void LoadSyncElements()
        {
            base.LoadSyncElements();

            SetColorToolBar();

            _companies = FindViewById<ListView>(Resource.Id.companies);
            // Only the string "1" counts as true; a missing extra reads as false.
            _haveDoc = Intent.GetStringExtra("haveDoc") == "1";
            var prefs = Application.Context.GetSharedPreferences("CargoType", FileCreationMode.Private);
            _cargoTypeCode = prefs.GetString("cargoType", "").Trim();
        }

        protected override void LoadAsyncElements()
        {
            base.LoadAsyncElements();

            var user = AuthorizeHelper.GetCurrentUser();
            var answer = WSRequestServices.GetInsuranceCompanies(user == null);
            // Item2 of the reply goes to error display; Item1 is the answer, which
            // SetDatasAfterLoad checks for null.
            TryShowError(answer.Item2);
            _answer = answer.Item1;
        }

        protected override void SetDatasAfterLoad()
        {
            base.SetDatasAfterLoad();
            if (_answer == null)
            {
                return;
            }
            // With no cargo type, the fetched companies are dropped, leaving only the placeholder
            // added below.
            if (_cargoTypeCode == null || string.IsNullOrEmpty(_cargoTypeCode)) { _answer.Agent = new System.Collections.Generic.List<Shared.Models.Calculator.InsuranceCompanies.Agent>(); }
            // The placeholder "Не выбрано" ("not selected") sits at index 0 and sets only a name,
            // so choosing it returns no code from this activity.
            _answer.Agent.Insert(0, new Shared.Models.Calculator.InsuranceCompanies.Agent() { Name = "Не выбрано" });
            var listAdapter = new InsuranceCompaniesAdapter(this, 0, _answer, _haveDoc, _cargoTypeCode);
            _companies.Adapter = listAdapter;
            ListViewHelper.SetListViewHeightBasedOnChildren(_companies, 0);

            _companies.OnItemClickListener = this;
        }

        /// <summary>
        /// position indexes _answer.Agent directly, with the placeholder at 0.
        /// </summary>
        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            var intent = new Intent();
            intent.PutExtra("name", _answer.Agent[position].Name);
            intent.PutExtra("code", _answer.Agent[position].Code);

            SetResult(Result.Ok, intent);
            Finish();
        }
    }
}
