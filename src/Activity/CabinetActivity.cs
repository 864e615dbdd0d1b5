/*
 * Shows the current debitor's profile: company name, Inn/Kpp, phone and both addresses.
 * LoadSyncElements binds the text views and their long-press copy handlers. LoadAsyncElements
 * fetches the user info for the current debitor into _answer. SetDatasAfterLoad then fills or
 * clears the views from that field, so the fetch must complete before the views are filled. A
 * debitor change reruns the whole load.
 */
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using PhoneNumbers;
using Xamarin.Essentials;
using DalleVia.Helpers;
using DalleVia.Models.Database;
using DalleVia.WebService;
using RalmeFen.Activity.Supers;
using RalmeFen.Helpers;
using RalmeFen.Models.Cabinet;
using Shared.Helpers;
using Shared.Models;

namespace RalmeFen.Activity
{
  [Activity(Theme = "@style/MyCustomTheme"
    , Label = "RalmeFen"
    , Icon = "@drawable/icon"
    , NoHistory = true
  )]
  public class CabinetActivity : BurgerActivity
  {
    private TextView _actualAddress;
    private UserInfoAnswer _answer;
    private TextView _companyName;
    private TextView _innKpp;
    private TextView _innKppTitle;
    private TextView _legalAddress;
    private TextView _phone;

    protected override int ResourceId => Resource.Layout.Cabinet;
    protected override string TitleBar => "Профиль";
    protected override bool IsShowLoader => true;

    protected override void LoadSyncElements()
    {
      base.LoadSyncElements();
      _companyName = FindViewById<TextView>(Resource.Id.company);
      _innKpp = FindViewById<TextView>(Resource.Id.innKpp);
      _innKppTitle = FindViewById<TextView>(Resource.Id.innKppTitle);
      _phone = FindViewById<TextView>(Resource.Id.phone);
      _actualAddress = FindViewById<TextView>(Resource.Id.actualAddress);
      _legalAddress = FindViewById<TextView>(Resource.Id.legalAddress);
      _companyName.LongClick += (sender, args) => CopyHelper.Copy(_companyName.Text, this);
      _actualAddress.LongClick += (sender, args) => CopyHelper.Copy(_actualAddress.Text, this);
      _legalAddress.LongClick += (sender, args) => CopyHelper.Copy(_legalAddress.Text, this);
      // The phone is copied from the raw answer value, not the formatted text shown in the view;
      // before any answer has arrived this passes null.
      _phone.LongClick += (sender, args) => CopyHelper.Copy(_answer?.Phone, this);
      _innKpp.LongClick += (sender, args) => CopyHelper.Copy(_innKpp.Text, this);
    }

    protected override void LoadAsyncElements()
    {
      base.LoadAsyncElements();
      var debitor = DebitorsHelper.GetCurrentDebitor();
      // With no current debitor nothing is requested and _answer keeps its previous value; the
      // toast goes through RunOnUiThread so it is shown on the UI thread.
      if (debitor is null)
      {
        RunOnUiThread(() => { Toast.MakeText(this, "Ошибка! Возможно, нет доступа в интернет", ToastLength.Short).Show(); });
        return;
      }
      var (answer, err) = WSRequestServices.GetUserInfo(debitor.DebitorId);
      // The error is shown but the answer is stored anyway, so a failed request leaves _answer
      // null and SetDatasAfterLoad clears the fields.
      TryShowError(err);
      _answer = answer;
    }
    
    protected override void AfterDebitorChanged()
    {
      LoadData();
    }

    /// <summary>
    /// Blanks every field so that a previously loaded debitor's values do not stay on screen after
    /// a failed reload.
    /// </summary>
    private void ClearFields()
    {
      _companyName.Text = string.Empty;
      _innKpp.Text = string.Empty;
      _innKppTitle.Text = string.Empty;
      _phone.Text = string.Empty;
      _actualAddress.Text = string.Empty;
      _legalAddress.Text = string.Empty;
    }

    protected override void SetDatasAfterLoad()
    {
      base.SetDatasAfterLoad();
      if (_answer is null)
      {
        ClearFields();
        return;
      }
      
      _companyName.Text = _answer.Name;
      RenderInnKpp();
      _actualAddress.Text = _answer.Actual_address;
      _legalAddress.Text = _answer.Legal_address;
      _phone.Text = new FormatPhone(_answer.Phone).ToString();
    }

    /// <summary>
    /// Chooses the label and value from which of Inn and Kpp are non-empty. With both present, Inn
    /// A and Kpp B give the label "инн/кпп" and the value "A/B"; with one present, that one is
    /// shown under its own label; with neither, both views are blanked. Requires _answer to be
    /// non-null.
    /// </summary>
    private void RenderInnKpp()
    {
      if (!string.IsNullOrEmpty(_answer.Inn) && !string.IsNullOrEmpty(_answer.Kpp))
      {
        _innKppTitle.Text = "инн/кпп";
        _innKpp.Text = _answer.Inn + "/" + _answer.Kpp;
      }
      else if (!string.IsNullOrEmpty(_answer.Inn) && string.IsNullOrEmpty(_answer.Kpp))
      {
        _innKppTitle.Text = "инн";
        _innKpp.Text = _answer.Inn;
      }
      else if (string.IsNullOrEmpty(_answer.Inn) && !string.IsNullOrEmpty(_answer.Kpp))
      {
        _innKppTitle.Text = "кпп";
        _innKpp.Text = _answer.Kpp;
      }
      else
      {
        _innKppTitle.Text = string.Empty;
        _innKpp.Text = string.Empty;
      }
    }
  }
}
