/*
 * Lets the user choose which notices to receive for the current debitor on each channel: email,
 * SMS or push. LoadAsyncElements fetches both the notice list and the user info, and
 * SetDatasAfterLoad then opens the email channel. Each channel click records the channel in _mode,
 * shows the matching contact and rebuilds the list adapter for that mode. Push hides the list and
 * shows its own layer instead. The apply button sends the whole _notices list to the web service
 * for the current debitor, and a debitor change reruns the load.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using PhoneNumbers;
using Shared.Helpers;
using Shared.Models.Notification;
using DalleVia.Helpers;
using DalleVia.Models.Database;
using DalleVia.WebService;
using RalmeFen.Activity.Supers;
using RalmeFen.Adapters;
using RalmeFen.Helpers;
using RalmeFen.Models.Cabinet;

namespace RalmeFen.Activity
{
  [Activity(Theme = "@style/MyCustomTheme"
    , Label = "RalmeFen"
    , Icon = "@drawable/icon"
    , ScreenOrientation = ScreenOrientation.Portrait
    , NoHistory = true
  )]
  public class NotificationSettingsActivity : BurgerActivity
  {
    private ListView _options;
    private List<Notice> _notices;
    private UserInfoAnswer _userInfo;
    private TextView _sms;
    private TextView _contactsType;
    private TextView _email;
    private TextView _push;
    private View _smsCheck;
    private View _emailCheck;
    private View _pushCheck;
    private TextView _contacts;
    private Button _apply;
    private LinearLayout _pushLayer;
    private LinearLayout _contactsLayer;
    /// <summary>
    /// Selected channel, one of "email", "sms" or "push"; SetDataAfterChangeCompany reads it to
    /// recolor the active tab.
    /// </summary>
    private string _mode;
    private NotificationSettingsAdapter _adapter;

    protected override int ResourceId => Resource.Layout.NotificationSettings;
    protected override string TitleBar => "Настройка оповещений";
    protected override bool IsShowLoader => true;

    protected override void LoadSyncElements()
    {
      base.LoadSyncElements();
      _options = FindViewById<ListView>(Resource.Id.options);
      _options.VerticalScrollBarEnabled = false;
      _sms = FindViewById<TextView>(Resource.Id.sms);
      _sms.SetBackgroundColor(ColoringTheme.DalleVia);
      _sms.Click += OnSmsClick;
      _smsCheck = FindViewById<View>(Resource.Id.smsCheck);
      // These initial check states do not last past loading, because SetDatasAfterLoad always
      // selects email.
      _smsCheck.Visibility = ViewStates.Gone;
      _smsCheck.Click += OnSmsClick;
      _email = FindViewById<TextView>(Resource.Id.email);
      _email.SetBackgroundColor(ColoringTheme.DalleVia);
      _email.Click += OnEmailClick;
      _emailCheck = FindViewById<View>(Resource.Id.emailCheck);
      _emailCheck.Visibility = ViewStates.Visible;
      _emailCheck.Click += OnEmailClick;
      _push = FindViewById<TextView>(Resource.Id.push);
      _push.Click += OnPushClick;
      _pushCheck = FindViewById<View>(Resource.Id.pushCheck);
      _pushCheck.Visibility = ViewStates.Visible;
      _pushCheck.Click += OnPushClick;
      _contactsLayer= FindViewById<LinearLayout>(Resource.Id.contacsLayer);
      _pushLayer = FindViewById<LinearLayout>(Resource.Id.pushLayer);
      _contacts = FindViewById<TextView>(Resource.Id.contacts);
      _contactsType = FindViewById<TextView>(Resource.Id.contactsType);
      _apply = FindViewById<Button>(Resource.Id.apply);
      _apply.Click += OnApplyBtnClick;
      _contacts.LongClick += (o, ee) => CopyHelper.Copy(_contacts.Text, this);
    }

    /// <summary>
    /// Push mode shows no notice list: the adapter is detached, the list is hidden, and only the
    /// push layer stays visible.
    /// </summary>
    private void OnPushClick(object sender, System.EventArgs e)
    {
      _mode = "push";
      _options.Adapter = null;
      _options.Visibility = ViewStates.Gone;
      _pushLayer.Visibility = ViewStates.Visible;
      _contactsLayer.Visibility = ViewStates.Gone;
      _pushCheck.Visibility = ViewStates.Visible;
      _pushCheck.SetBackgroundColor(Color.Rgb(51, 73, 139));
      _push.SetTextColor(Color.Rgb(255, 255, 255));
      _emailCheck.Visibility = ViewStates.Gone;
      _email.SetTextColor(Color.Rgb(0, 47, 96));
      _sms.SetTextColor(Color.Rgb(0, 47, 96));
      _smsCheck.Visibility = ViewStates.Gone;
    }

    /// <summary>
    /// Async void click handler. The web call runs on the thread pool through Task.Run so the UI
    /// thread is not blocked, and the result toast is shown after the await.
    /// </summary>
    private async void OnApplyBtnClick(object sender, System.EventArgs e)
    {
      // _notices is null when the fetch failed or has not finished, so there is nothing to send.
      if (_notices is null)
      {
        Toast.MakeText(this, "Ошибка! Возможно, нет доступа в интернет", ToastLength.Short)
          .Show();
        return;
      }

      var debitor = DebitorsHelper.GetCurrentDebitor();

      if (debitor is null)
      {
        Toast.MakeText(this, "Ошибка! Возможно, нет доступа в интернет", ToastLength.Short)
          .Show();
        return;
      }

      // The returned value is discarded; only the error decides between showing the error and the
      // success toast.
      var (_, err) = await System.Threading.Tasks.Task.Run(() => WSRequestServices.SetNotices(_notices, debitor.DebitorId));
      if (err != null)
      {
        TryShowError(err);
        return;
      }

      Toast.MakeText(this, "Изменения установлены", ToastLength.Long)
        .Show();
    }

    /// <summary>
    /// Also serves as the default selection after each load. When the user info is missing, null is
    /// assigned as the contact text.
    /// </summary>
    private void OnEmailClick(object sender, System.EventArgs e)
    {
      _mode = "email";
      _contactsLayer.Visibility = ViewStates.Visible;
      _contactsType.Text = "Почта";
      _contacts.Text = _userInfo?.Email;
      _options.Visibility = ViewStates.Visible;
      _pushLayer.Visibility = ViewStates.Gone;
      // The adapter is rebuilt with the new mode on every switch, so the list reflects the
      // selected channel.
      SetNotificationAdapter(_mode);
      _emailCheck.SetBackgroundColor(ColoringTheme.DalleVia);
      _emailCheck.Visibility = ViewStates.Visible;
      _sms.SetTextColor(Color.Rgb(0, 47, 96));
      _email.SetTextColor(Color.Rgb(255, 255, 255));
      _smsCheck.Visibility = ViewStates.Gone;
      _pushCheck.Visibility = ViewStates.Gone;
      _push.SetTextColor(Color.Rgb(0, 47, 96));
    }

    private void OnSmsClick(object sender, System.EventArgs e)
    {
      // SMS cannot be selected without a phone in the user info; the click is ignored and the
      // previous mode stays active.
      if (_userInfo?.Phone is null)
        return;

      _mode = "sms";
      _contactsLayer.Visibility = ViewStates.Visible;
      _contactsType.Text = "Телефон";
      _contacts.Text = new FormatPhone(_userInfo?.Phone).ToString();
      _options.Visibility = ViewStates.Visible;
      _pushLayer.Visibility = ViewStates.Gone;
      SetNotificationAdapter(_mode);
      _smsCheck.SetBackgroundColor(ColoringTheme.DalleVia);
      _emailCheck.Visibility = ViewStates.Gone;
      _sms.SetTextColor(Color.Rgb(255, 255, 255));
      _email.SetTextColor(Color.Rgb(0, 47, 96));
      _smsCheck.Visibility = ViewStates.Visible;
      _pushCheck.Visibility = ViewStates.Gone;
      _push.SetTextColor(Color.Rgb(0, 47, 96));
    }

    protected override void LoadAsyncElements()
    {
      base.LoadAsyncElements();
      var debiror = DebitorsHelper.GetCurrentDebitor();
      if (debiror is null)
      {
        RunOnUiThread(() =>
        {
          Toast.MakeText(this, "Ошибка! Возможно, нет доступа в интернет", ToastLength.Short)
            .Show();
        });
        return;
      }

      // The two requests run one after the other, and each result is stored even when its call
      // failed.
      var (notices, err) = WSRequestServices.GetNotices(debiror.DebitorId);
      _notices = notices;
      var (userInfo, errUser) = WSRequestServices.GetUserInfo(debiror.DebitorId);
      _userInfo = userInfo;
      // Only the first non-null error is shown, so a notice error hides any user-info error.
      TryShowError(err ?? errUser);
    }

    protected override void SetDatasAfterLoad()
    {
      base.SetDatasAfterLoad();
      // Email is selected after every completed load, including after a debitor change, whatever
      // mode was active before.
      OnEmailClick(this, System.EventArgs.Empty);
    }

    protected override void AfterDebitorChanged()
    {
      LoadData();
    }

    /// <summary>
    /// Does nothing while _notices is null, which leaves any earlier adapter in place. Each new
    /// adapter gets a fresh array built from the list.
    /// </summary>
    private void SetNotificationAdapter(string mode)
    {
      if (_notices is null)
        return;
      _adapter = new NotificationSettingsAdapter(this, 0, _notices.ToArray(), mode);
      _options.Adapter = _adapter;
      _options.Divider = null;
      _options.SetListViewHeightBasedOnChildren(0);
    }

    /// <summary>
    /// Reapplies the theme color to the SMS and email tabs and to the selected tab's check. Returns
    /// at once when the views are not bound yet, which shows as _sms still being null. Push uses
    /// fixed colors and therefore has no case here.
    /// </summary>
    protected override void SetDataAfterChangeCompany()
    {
      if (_sms is null) return;
      _sms.SetBackgroundColor(ColoringTheme.DalleVia);
      _email.SetBackgroundColor(ColoringTheme.DalleVia);
      switch (_mode)
      {
        case "email":
          _emailCheck.SetBackgroundColor(ColoringTheme.DalleVia);
          _email.SetTextColor(Color.Rgb(255, 255, 255));
          break;

        case "sms":
          _smsCheck.SetBackgroundColor(ColoringTheme.DalleVia);
          _sms.SetTextColor(Color.Rgb(255, 255, 255));
          break;
      }
    }
  }
}
