/*
 * Edits the additional services and insurance company used by the calculator. LoadSyncElements
 * reads the previously saved selection from the local database, and LoadAsyncElements fetches the
 * available services. SetDatasAfterLoad builds the list adapter, passing in the saved options when
 * present. Picking an insurance company opens a separate screen whose result sets the shown name
 * and _code. Applying stores the adapter's selection together with that company in the local
 * database and returns to the calculator.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;
using Gcm.Client;
using Newtonsoft.Json;
using Shared.Models.Calculator.LocalDbModels;
using Shared.Models.Common;
using Service = Shared.Models.Common.Service;
using DalleVia.Helpers;
using DalleVia.Models.Database;
using DalleVia.WebService;
using RalmeFen.Activity;
using RalmeFen.Activity.Supers;
using RalmeFen.Adapters;
using RalmeFen.Helpers;

namespace RalmeFen.Activity
{
  [Activity(Theme = "@style/MyCustomTheme"
    , Label = "RalmeFen"
    , Icon = "@drawable/icon"
    , ScreenOrientation = ScreenOrientation.Portrait
  )]
  public class ServicesActivity : ReturnActivity
  {
    private TextView _insuranceCompanyTextView;
    private ImageView _insuranceCompanyImageView;
    private ListView _options;
    private CalculatorServiceAdapter _adapter;
    private Button _apply;
    private List<Service> _services;
    /// <summary>
    /// Last saved selection, or null when none is stored; replaced by the adapter's result on
    /// apply.
    /// </summary>
    private ServicesModel _saveServices;
    private List<Service> _parseSaveServices;
    /// <summary>
    /// Insurance company code, taken first from the saved selection and then overwritten by each
    /// returned pick.
    /// </summary>
    private string _code;
    private bool _haveDoc;

    protected override int ResourceId => Resource.Layout.Services;
    protected override string TitleBar => "Дополнительные услуги";
    protected override bool IsShowLoader => true;

    protected override void LoadSyncElements()
    {
      base.LoadSyncElements();
      SetColorToolBar();
      _saveServices = LocalDb.GetSaveServices();
      _code = _saveServices?.InsuranceCompanyCode;
      // Saved options are kept as JSON in OptionsJson; with nothing saved, an empty list is used
      // instead.
      _parseSaveServices = _saveServices is { }
        ? JsonConvert.DeserializeObject<List<Service>>(_saveServices?.OptionsJson)
        : new List<Service>();
      
      _insuranceCompanyTextView = FindViewById<TextView>(Resource.Id.companyName);
      _insuranceCompanyTextView.Click += OnInsuranceCompanyClick;
      _insuranceCompanyImageView = FindViewById<ImageView>(Resource.Id.dock);
      _insuranceCompanyImageView.Click += OnInsuranceCompanyClick;
      _options = FindViewById<ListView>(Resource.Id.services);
      _apply = FindViewById<Button>(Resource.Id.apply);
      _apply.Click += OnApplyBtnClick;
      // Only "1" counts as true; the flag is forwarded unchanged as "1" or "0" to the insurance
      // company screen.
      _haveDoc = Intent.GetStringExtra("haveDoc") == "1";
    }

    private void OnInsuranceCompanyClick(object sender, System.EventArgs e)
    {
      var intent = new Intent(this, typeof(InsuranceCompaniesActivity));
      intent.PutExtra("haveDoc", _haveDoc ? "1" : "0");
      // Request code 1, which OnActivityResult does not check.
      StartActivityForResult(intent, 1);
    }

    private void OnApplyBtnClick(object sender, System.EventArgs e)
    {
      if (_adapter is null)
      {
        Toast.MakeText(this, "Ошибка! Возможно, нет доступа в интернет", ToastLength.Short)
          .Show();
        return;
      }

      // Any exception while building or saving the selection is reported as wrongly filled fields,
      // and the screen stays open.
      try
      {
        _saveServices = _adapter.GetSaveService();
        _saveServices.InsuranceCompanyName = _insuranceCompanyTextView.Text;
        _saveServices.InsuranceCompanyCode = _code;
        LocalDb.SaveItem(_saveServices);
        var intent = new Intent(this, typeof(CalculatorActivity));
        // ClearTop clears the activities above an existing calculator in the task, and Finish
        // closes this screen.
        intent.SetFlags(ActivityFlags.ClearTop);
        StartActivity(intent);
        Finish();
      }
      catch (Exception)
      {
        Toast.MakeText(this, "Некоторые поля заполнены неправильно", ToastLength.Short)
          .Show();
      }
    }

    protected override void LoadAsyncElements()
    {
      base.LoadAsyncElements();
      var currentUser = AuthorizeHelper.GetCurrentUser();
      var (services, error) = WSRequestServices.GetServices(currentUser is null);
      TryShowError(error);
      _services = services;
    }

    protected override void SetDatasAfterLoad()
    {
      base.SetDatasAfterLoad();
      if (_services is null) return;
      // The saved options go to the adapter whenever the parsed list exists, even when it is
      // empty.
      _adapter = _parseSaveServices is null
        ? new CalculatorServiceAdapter(this, 0, _services.ToArray())
        : new CalculatorServiceAdapter(this, 0, _services.ToArray(), _parseSaveServices);
      _options.Adapter = _adapter;
      _options.Divider = null;
      _options.DividerHeight = 30;
      _options.SetListViewHeightBasedOnChildren(0);
      // The placeholder title is shown while no company name has been saved.
      _insuranceCompanyTextView.Text = string.IsNullOrEmpty(_saveServices?.InsuranceCompanyName)
        ? "Страховая компания"
        : _saveServices.InsuranceCompanyName;
    }

    protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
    {
      base.OnActivityResult(requestCode, resultCode, data);
      // A missing result intent leaves both the shown name and _code unchanged.
      if (data is null) return;
      var name = data.GetStringExtra("name");
      _code = data.GetStringExtra("code");
      // Choosing "Не выбрано" brings back the placeholder title, while its returned code is still
      // kept in _code.
      _insuranceCompanyTextView.Text = name == "Не выбрано"
        ? "Страховая компания"
        : name;
    }
  }
}
