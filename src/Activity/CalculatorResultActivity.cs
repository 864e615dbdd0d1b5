/*
 * Builds a shipping cost request from the saved cargo parameters, calculator options and services
 * in the local database, plus the route codes and document flag passed in the intent, then fetches
 * the quotes from the web service and lists them. LoadSyncElements reads all inputs and builds
 * _requestData. LoadAsyncElements sends it only if that succeeded and keeps the returned list in
 * _calculate. SetDatasAfterLoad then binds that list, or shows the not-found card when nothing
 * came back. The cargo type code comes from the "CargoType" shared preferences that
 * CargoParametersActivity writes when its form is applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Shared.Models.Calculator;
using Shared.Models.Calculator.LocalDbModels;
using Shared.Models.Common;
using Service = Shared.Models.Common.Service;
using DalleVia.Models;
using DalleVia.Models.Database;
using DalleVia.WebService;
using RalmeFen.Adapters;
using RalmeFen.Activity.Supers;
using DalleVia.Helpers;
using Xamarin.Essentials;

namespace RalmeFen.Activity
{
    [Activity(Theme = "@style/MyCustomTheme", ScreenOrientation = ScreenOrientation.Portrait, Label = "RalmeFen", Icon = "@drawable/icon")]
    public class CalculatorResultActivity : ReturnActivity
    {
        #region Property

        /// <summary>
        /// Card shown in place of the list when the service returns no result; it is hidden at
        /// start so only SetDatasAfterLoad can reveal it.
        /// </summary>
        private CardView _notFind;
        /// <summary>
        /// Quotes returned by GetCalculateResult; stays null when the request was never sent or the
        /// call gave no list, and SetDatasAfterLoad treats that as not found.
        /// </summary>
        private List<CalculateResult> _calculate;
        /// <summary>
        /// Request built in LoadSyncElements; null means the input could not be parsed and the
        /// activity is finishing, so LoadAsyncElements skips the call.
        /// </summary>
        private CalculateRequestData _requestData;
        private CalculatorModel _calculator;
        private CargoParametersModel _cargoParameters;
        private ServicesModel _services;

        #endregion
        private ListView _resultsListView;

        protected override int ResourceId => Resource.Layout.CalculatorResultActivity;
        protected override string TitleBar => "Стоимость заказа";
        protected override bool IsShowLoader => true;


        protected override void LoadSyncElements()
        {
            base.LoadSyncElements();
            SetColorToolBar();

            _calculator = LocalDb.GetCalculator();
            _cargoParameters = LocalDb.GetCargoParameters();
            _services = LocalDb.GetSaveServices();

            // Selected extra services are stored as a JSON list; a missing or empty string yields
            // an empty list, so no service codes are sent.
            var services = !string.IsNullOrEmpty(_services?.OptionsJson) ? JsonConvert.DeserializeObject<List<Service>>(_services.OptionsJson) : new List<Service>();
            
            _notFind = FindViewById<CardView>(Resource.Id.calculator_result_cardNotFind);
            _notFind.Visibility = ViewStates.Gone;

            _resultsListView = FindViewById<ListView>(Resource.Id.calculator_result_listResult);

            // Only the exact value "1" turns HaveDoc on; a missing extra or any other text means
            // false.
            string haveDoc = Intent.GetStringExtra("haveDoc");
            
            // Cargo type code saved by CargoParametersActivity on apply; an absent key gives an
            // empty code.
            var cargoTypeCode = Android.App.Application.Context.GetSharedPreferences("CargoType", Android.Content.FileCreationMode.Private).GetString("cargoType", "").Trim();
             

            // Decimal fields are parsed with the device's current culture and only a decimal point
            // allowed (no sign, spaces or thousands separator), so the text is first normalised to
            // "." here and, if that throws, to "," in the fallback below; for example "1.5" fails
            // on a culture that uses a comma and then parses as 1.5 once rewritten to "1,5".
            try
            {
                var codeFrom = Intent.GetStringExtra("code_from");
                var codeTo = Intent.GetStringExtra("code_to");

                // Insurance is requested exactly when a company code is saved, and CodValue is
                // parsed from Summ only when IsCod is set, so an empty Summ is harmless otherwise.
                _requestData = new CalculateRequestData
                {
                    From = codeFrom,
                    To = codeTo,

                    Height = decimal.Parse(_cargoParameters.Heigth.Replace(",", "."),
                        style: System.Globalization.NumberStyles.AllowDecimalPoint),
                    Width = decimal.Parse(_cargoParameters.Width.Replace(",", "."),
                        style: System.Globalization.NumberStyles.AllowDecimalPoint),
                    Length = decimal.Parse(_cargoParameters.Length.Replace(",", "."),
                        style: System.Globalization.NumberStyles.AllowDecimalPoint),

                    CountPlace = int.Parse(_cargoParameters.Quantity),
                    Weight = int.Parse(_cargoParameters.Weigth),
                    Volume = decimal.Parse(_cargoParameters.Amount.Replace(",", "."),
                        style: System.Globalization.NumberStyles.AllowDecimalPoint),
                    DeclaredPrice = int.Parse(_cargoParameters.Value),
                    CargoTypeCode = cargoTypeCode,

                    PickUp = _calculator.IsTakeAwayInCity,
                    Delivery = _calculator.IsDeliveryInCity,

                    Insurance = !string.IsNullOrEmpty(_services?.InsuranceCompanyCode),
                    InsuranceAgentCode = !string.IsNullOrEmpty(_services?.InsuranceCompanyCode) ? _services.InsuranceCompanyCode : string.Empty,

                    Cod = _calculator.IsCod,
                    CodValue = _calculator.IsCod ? int.Parse(_calculator.Summ) : 0,

                    Services = new List<string>(),
                    HaveDoc = haveDoc == "1"
                };

                // Only services marked Checked contribute their codes.
                foreach (var service in services.Where(c => c.Checked))
                {
                    _requestData.Services.Add(service.Code);
                }
            }
            catch (Exception exception)
            {
                // Retries the whole request with "." rewritten to ","; integer fields and missing
                // models fail the same way again and land in the inner catch.
                try
                {
                    var codeFrom = Intent.GetStringExtra("code_from");
                    var codeTo = Intent.GetStringExtra("code_to");

                    _requestData = new CalculateRequestData
                    {
                        From = codeFrom,
                        To = codeTo,

                        Height = decimal.Parse(_cargoParameters.Heigth.Replace(".", ","),
                            style: System.Globalization.NumberStyles.AllowDecimalPoint),
                        Width = decimal.Parse(_cargoParameters.Width.Replace(".", ","),
                            style: System.Globalization.NumberStyles.AllowDecimalPoint),
                        Length = decimal.Parse(_cargoParameters.Length.Replace(".", ","),
                            style: System.Globalization.NumberStyles.AllowDecimalPoint),

                        CountPlace = int.Parse(_cargoParameters.Quantity),
                        Weight = int.Parse(_cargoParameters.Weigth),
                        Volume = decimal.Parse(_cargoParameters.Amount.Replace(".", ","),
                            style: System.Globalization.NumberStyles.AllowDecimalPoint),
                        DeclaredPrice = int.Parse(_cargoParameters.Value),
                        CargoTypeCode = cargoTypeCode,

                        PickUp = _calculator.IsTakeAwayInCity,
                        Delivery = _calculator.IsDeliveryInCity,

                        Insurance = !string.IsNullOrEmpty(_services?.InsuranceCompanyCode),
                        InsuranceAgentCode = !string.IsNullOrEmpty(_services?.InsuranceCompanyCode) ? _services.InsuranceCompanyCode : string.Empty,

                        Cod = _calculator.IsCod,
                        CodValue = _calculator.IsCod ? int.Parse(_calculator.Summ) : 0,

                        Services = new List<string>(),
                        HaveDoc = haveDoc == "1"
                    };

                    foreach (var service in services.Where(c => c.Checked))
                    {
                        _requestData.Services.Add(service.Code);
                    }

                }
                catch (Exception e)
                {
                    // A failure on both attempts leaves _requestData null, shows a short toast
                    // about wrongly filled fields and closes the screen.
                    Toast.MakeText(this, "Некоторые поля заполнены неправильно", ToastLength.Short).Show();
                    Finish(); }
            }


        }

        protected override void LoadAsyncElements()
        {
            base.LoadAsyncElements();
            // Relies on LoadSyncElements having built the request; without it nothing is sent and
            // _calculate stays null.
            if (_requestData == null) return;

            // The second argument tells the service call whether no user is signed in, that is,
            // whether GetCurrentUser returned null.
            var user = AuthorizeHelper.GetCurrentUser();
            (List<CalculateResult> calculate, Error error) = WSRequestServices.GetCalculateResult(_requestData, user == null);
            // The error goes to TryShowError and the result is stored regardless, so a failed call
            // with a null list reaches SetDatasAfterLoad as not found.
            TryShowError(error);
            _calculate = calculate;
        }

        protected override void SetDatasAfterLoad()
        {
            base.SetDatasAfterLoad();

            // A null result swaps the list for the not-found card; an empty but non-null list
            // still goes to the adapter and simply shows no rows.
            if (_calculate == null)
            {
                _notFind.Visibility = ViewStates.Visible;
                _resultsListView.Visibility = ViewStates.Gone;

                return;
            }

            // The adapter receives the results as an array; setting Divider to null removes the
            // separator lines between rows.
            var adapter = new CalculateResultAdapter(this, 0, _calculate.ToArray());
            _resultsListView.Adapter = adapter;
            _resultsListView.Divider = null;
        }
    }

}
