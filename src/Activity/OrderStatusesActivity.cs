/*
 * Looks up the status history of a cargo number passed in the "number" intent extra and shows it
 * as an expandable list. LoadSyncElements reads the number, places the group indicator near the
 * right edge and hides the not-found text. LoadAsyncElements requests the statuses, retrying on a
 * connection fault, and saves the latest status to the local history. SetDatasAfterLoad then shows
 * either the list, with its first group open, or the not-found text.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using DalleVia.Helpers;
using DalleVia.Models.Database;
using DalleVia.WebService;
using RalmeFen.Activity.Supers;
using RalmeFen.Adapters;
using RalmeFen.Models;
using RalmeFen.Models.FindOrder;
using RalmeFen.Models.Order;

namespace RalmeFen.Activity
{
  [Activity(Theme = "@style/MyCustomTheme"
    , Label = "RalmeFen"
    , Icon = "@drawable/icon"
    , ScreenOrientation = ScreenOrientation.Portrait
  )]
  public class OrderStatusesActivity : ReturnActivity, ExpandableListView.IOnGroupClickListener
  {
    private ExpandableList _statuses;
    private OrderStatusesAnswer _orderStatuses;
    private TextView _notFindTextView;
    private ImageButton _clearBtn;

    protected override int ResourceId => Resource.Layout.OrderStatuses;
    protected override string TitleBar => "Поиск груза";
    protected override bool IsShowLoader => true;

    private string Number { get; set; }

    protected override void LoadSyncElements()
    {
      base.LoadSyncElements();
      SetColorToolBar();
      var displayMetrics = new Android.Util.DisplayMetrics();
      WindowManager.DefaultDisplay.GetMetrics(displayMetrics);
      var width = displayMetrics.WidthPixels;
      
      _statuses = FindViewById<ExpandableList>(Resource.Id.statuses);
      
      // The indicator spans from 50 dp to 10 dp left of the screen edge; at a width of 1080 px and
      // density 3, the bounds are 930 and 1050.
      _statuses.SetIndicatorBounds(width - GetPixelFromDips(50f),
        width - GetPixelFromDips(10f));

      _notFindTextView = FindViewById<TextView>(Resource.Id.notFind);
      _notFindTextView.Visibility = ViewStates.Gone;

      var number = Intent.GetStringExtra("number");
      SupportActionBar.Title = "№ " + number;
      Number = number;
    }

    protected override void LoadAsyncElements()
    {
      base.LoadAsyncElements();
      if (!string.IsNullOrEmpty(Number))
      {
        var currentUser = AuthorizeHelper.GetCurrentUser();
        // The flag passed is whether no user is signed in.
        var (orderStatuses, error) = WSRequestServices.GetOrderStatus(Number, currentUser is null);
        // Only this exact fault string triggers retries: up to ten more requests, stopping as soon
        // as the fault differs. The last answer and error are kept either way.
        if (orderStatuses?.faultstring == "Could not connect to host")
          for (int i = 0; i < 10; i++)
          {
            (orderStatuses, error) = WSRequestServices.GetOrderStatus(Number, currentUser is null);
            if (orderStatuses?.faultstring != "Could not connect to host")
              break;
          }

        TrySaveToDb(orderStatuses);
        TryShowError(error);
        _orderStatuses = orderStatuses;
      }
    }

    private void TrySaveToDb(OrderStatusesAnswer orderAnswer)
    {
      // Saves only when at least one status exists. The last status in the list becomes the
      // history entry, stored under the number in upper case.
      if (orderAnswer is { Status : { } } && orderAnswer.Status.Any())
      {
        var lastStatus = orderAnswer.Status.LastOrDefault();
        
        var historyItem = new HistoryItemOrder()
        {
          Cargo_number = Number.ToUpper(),
          StatusCode = lastStatus?.Code,
          StatusString = lastStatus?.Name,
          Date = lastStatus?.Date,
        };
        LocalDb.SaveItem(historyItem);
      }
    }

    protected override void SetDatasAfterLoad()
    {
      base.SetDatasAfterLoad();
      if (_orderStatuses?.Status is { } && _orderStatuses.Status.Any())
      {
        var adapter = new StatusAdapter(this, _orderStatuses, false);

        _statuses.Visibility = ViewStates.Visible;
        _notFindTextView.Visibility = ViewStates.Gone;

        _statuses.SetAdapter(adapter);
        _statuses.ExpandGroup(0);
        _statuses.SetOnGroupClickListener(this);
        _statuses.Clickable = false;
      }
      else
      {
        _statuses.Visibility = ViewStates.Gone;
        _notFindTextView.Visibility = ViewStates.Visible;
      }
    }

    private int GetPixelFromDips(float dips)
    {
      var scale = Resources.DisplayMetrics.Density;
      // Adding 0.5 before the cast rounds positive values to the nearest pixel: 33 dp at density
      // 1.5 gives 49.5 + 0.5 = 50.
      return (int)(dips * scale + 0.5f);
    }

    /// <summary>
    /// Returning true consumes every group click, so the first group, expanded on load, stays open
    /// and no group can be toggled.
    /// </summary>
    public bool OnGroupClick(ExpandableListView parent, Android.Views.View clickedView, int groupPosition, long id)
    {
      return true;
    }
  }
}
