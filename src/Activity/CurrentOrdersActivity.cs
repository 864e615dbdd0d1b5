/*
 * Shows the current debitor's orders as a paged, pull-to-refresh list and asks for a permanent
 * password when the server reports one is needed. Pages of 25 orders come from
 * WSRequestServices.GetList, with _offset marking where the next page starts. The first page is
 * fetched in LoadAsyncElements and bound in SetDatasAfterLoad. Later pages are requested by the
 * scroll listener's LoadMoreEvent and appended on the UI thread. Refresh, debitor change and
 * internet return all reset paging through UpdateAll. The password dialog reuses one inflated
 * content view, and SetNewPassword reopens it until a change attempt produces a result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using DalleVia.Helpers;
using DalleVia.Models;
using DalleVia.Models.Database;
using DalleVia.WebService;
using RalmeFen.Activity.Supers;
using RalmeFen.Adapters;
using RalmeFen.Models.Order;
using Thread = Java.Lang.Thread;
using RalmeFen.Helpers;
using Shared.Helpers;
using Shared.Models;
using Shared.Models.Common;
using Shared.Models.Order;
using Shared.Requests;
using Shared.Responces;

namespace RalmeFen.Activity
{
    [Android.App.Activity(Label = "RalmeFen", Theme = "@style/MyCustomTheme", Icon = "@drawable/icon", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CurrentOrdersActivity : BurgerActivity
    {
        /// <summary>
        /// Page size sent to GetList and the step by which _offset advances after each page that
        /// returns a list.
        /// </summary>
        protected ProgressDialog ProgressDialog;

        private RecyclerView _currentOrderListView;
        private CurrentOrderAdapter _currentOrderAdapter;
        private LinearLayoutManager _ordersLayoutManager;
        private SwipeRefreshLayout _refresher;
        private FilterModel _filter;
        private List<OrderListAnswer> _answer;
        /// <summary>
        /// Set while a LoadMore request runs, so repeated scroll events at the bottom do not start
        /// overlapping page requests.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// Set once a page comes back empty; LoadMore then stops requesting until UpdateAll clears
        /// it.
        /// </summary>
        private bool _allLoaded;
        private const int COUNT_OF_ORDERS = 25;
        /// <summary>
        /// Starting index of the next page: 0 before any load, 25 after the first page, 50 after
        /// the second, and so on.
        /// </summary>
        private int _offset = 0;
        private XamarinRecyclerViewOnScrollListener _onScrollListener;
        private TextInputEditText _password;
        private TextInputEditText _confirmPassword;
        private View _contentView;
        private AlertDialog.Builder _dialogBuilder;
        private AlertDialog _dialog;

        internal static readonly string ChannelId = "my_notification_channel";
        
        protected override int ResourceId => Resource.Layout.burger_current_orders;

        protected override string TitleBar => "Текущие заказы";

        protected override bool IsShowLoader => true;

        protected override void LoadSyncElements()
        {
            base.LoadSyncElements();
            // Paging restarts from the first page each time the views are built.
            _offset = 0;
            // Falls back to an empty FilterModel when no filter is stored, so GetList always
            // receives a filter object.
            _filter = LocalDb.GetFilter() ?? new FilterModel();

            _ordersLayoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
            _refresher = FindViewById<SwipeRefreshLayout>(Resource.Id.SwipeRefresher);
            _refresher.SetColorScheme(Resource.Color.cardview_light_background,
                Resource.Color.accent_material_light, Resource.Color.colorPrimaryPale);
            _refresher.Refresh -= null;
            _refresher.Refresh += (sender, args) =>
            {
                UpdateAll();
            };
            _currentOrderListView = FindViewById<RecyclerView>(Resource.Id.current_recyclerView);
            _currentOrderListView.SetLayoutManager(_ordersLayoutManager);
            // The listener is given the same layout manager as the list so it can read the first
            // visible position.
            _onScrollListener = new XamarinRecyclerViewOnScrollListener(_ordersLayoutManager);
            _onScrollListener.LoadMoreEvent += LoadMore;
            _currentOrderListView.AddOnScrollListener(_onScrollListener);
        }

        protected override async void LoadAsyncElements()
        {
            base.LoadAsyncElements();
            // Inflates the password dialog view before the password check below can call
            // ShowDialog.
            Init();

            var debitor = DebitorsHelper.GetCurrentDebitor();
            if (debitor == null)
            {
                // The toast goes through RunOnUiThread so it shows on the UI thread whichever
                // thread runs this method.
                RunOnUiThread(() =>
                {
                    Toast.MakeText(this, "Ошибка! Возможно, нет доступа в интернет", ToastLength.Short).Show();
                });
                return;
            }
            // The first page uses the offset reset in LoadSyncElements, so this normally requests
            // orders 0 to 24.
            var (answer, errors) = WSRequestServices.GetList(COUNT_OF_ORDERS, _offset, _filter, debitor.DebitorId);
            TryShowError(errors);
            if (answer != null)
            {
                // The offset moves only when a list came back, so a failed request retries the
                // same page next time.
                _offset += COUNT_OF_ORDERS;
                _answer = answer;
            }

            // Runs the password-change check on a worker thread; ShowDialog marshals itself back
            // to the UI thread.
            await Task.Run(() =>
            {
                var (result, error) = WSRequestServices.NeedPasswordChange(false);
                if (result != null)
                {
                    if (result.IsChange)
                        ShowDialog();
                }
            });
        }

        private void Init()
        {
            // Inflated without a parent so it can later be attached to the dialog built in
            // ShowDialog.
            _contentView = LayoutInflater.Inflate(Resource.Layout.new_password, null);
            _password = _contentView.FindViewById<TextInputEditText>(Resource.Id.personal_password_input);
            _confirmPassword = _contentView.FindViewById<TextInputEditText>(Resource.Id.passord_confirm_input);
        }

        private void ShowDialog()
        {
            // All dialog work runs on the UI thread, because ShowDialog is also called from
            // Task.Run and after Task.Delay.
            RunOnUiThread(() =>
            {
                // The builder is created once and reused until the positive button clears it.
                if (_dialogBuilder == null)
                {
                    _dialogBuilder = new AlertDialog.Builder(this);
                    _dialogBuilder.SetView(_contentView);
                    _dialogBuilder.SetTitle("Постоянный пароль");
                    _dialogBuilder.SetMessage("После получения временного пароля, необходимо задать постоянный пароль");
                    // On save the dialog and builder are dropped and the content view is detached
                    // from its parent, because an Android view can have only one parent and a
                    // later ShowDialog attaches it to a new builder.
                    _dialogBuilder.SetPositiveButton("Сохранить", async (sender, args) =>
                    {
                        _dialog.Dismiss();
                        _dialog = null;
                        _dialogBuilder.Dispose();
                        _dialogBuilder = null;
                        (_contentView.Parent as ViewGroup)?.RemoveView(_contentView);
                            await SetNewPassword(_password.Text, _confirmPassword.Text);
                    });
                }
                // An existing dialog is shown again rather than rebuilt; IsFinishing keeps a
                // window from opening for an activity that is closing.
                if (_dialog != null)
                {
                    if (!IsFinishing)
                    {
                        _dialog.Show();
                    }
                    return;
                }
                if (!IsFinishing)
                {
                    _dialog = _dialogBuilder.Show();
                }
            });
        }

        private async Task SetNewPassword(string password, string confirmPassword)
        {
            // Stays false when the request returns no result, when validation fails, or when no
            // debitor is found after success. In each case the dialog is shown again after the
            // delay at the end.
            bool isShow = false;
            await Task.Run(() =>
                {
                    var (result, error) = WSRequestServices.ChangePassword(new ChangePasswordRequest() { PasswordConfirm = password, Password = confirmPassword }, true);
                    if (result != null && error == null)
                    {
                        if (result.Validate?.Count > 0)
                        {
                            // Joins every validation message across all keys, each followed by a
                            // space. For example, {"Password": ["too short", "no digits"]} gives
                            // "too short no digits ".
                            var message = result.Validate.Keys.Aggregate(string.Empty, (errorsText, validKey) => result.Validate[validKey].Aggregate(errorsText, (text, validError) => text + (validError + " ")));
                            RunOnUiThread(() => { Toast = Toast.MakeText(this, message, ToastLength.Long); Toast.Show(); });
                            isShow = false;
                            return;
                        }
                    }
                    if (result != null)
                    {
                        RunOnUiThread(() => { Toast = Toast.MakeText(this, result.Status ? "Успешная смена пароля" : "Ошибка смены пароля ", ToastLength.Long); Toast.Show(); });
                        // After a successful change the stored credentials are replaced, because
                        // the saved token was built from the old password.
                        if (result.Status)
                        {
                            var localUser = AuthorizeHelper.GetCurrentUser();
                            // The token is "login:password" encoded as UTF-8 bytes and then
                            // Base64, using the new password.
                            var token = $"{localUser.Login}:{password}";
                            var tokenBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(token));
                            AuthorizeHelper.Login(new LocalUser()
                            {
                                DateTime = DateTime.Now,
                                Token = tokenBase64,
                                Name = localUser.Login,
                                Login = localUser.Login
                            });
                            var debitor = DebitorsHelper.GetCurrentDebitor();
                            if (debitor == null)
                            {
                                RunOnUiThread(() =>
                                {
                                    Toast.MakeText(this, "Ошибка! Возможно, нет доступа в интернет", ToastLength.Short).Show();
                                });
                                return;
                            }
                            // The orders list reloads from the first page with the new credentials
                            // and is rebound on the UI thread.
                            _offset = 0;
                            var (answer, errors) = WSRequestServices.GetList(COUNT_OF_ORDERS, _offset, _filter, debitor.DebitorId);
                            TryShowError(errors);
                            if (answer != null)
                            {
                                _offset += COUNT_OF_ORDERS;
                                _answer = answer;
                                RunOnUiThread(SetDatasAfterLoad);
                            }
                        }
                        isShow = true;
                    }
                });

            if (!isShow)
            {
                await Task.Delay(500);
                ShowDialog();
            }
        }
        
        protected override void SetDatasAfterLoad()
        {
            base.SetDatasAfterLoad();
            // Nothing is bound when the first load returned no list, which leaves any current
            // adapter contents untouched.
            if (_answer == null)
            {
                return;
            }
            _answer.ForEach(w =>
            {
                // Clearing Action before subscribing ensures each order has exactly one
                // OnOrderClick handler, even when the same items are bound again.
                w.Action = null;
                w.Action += OnOrderClick;
            });
            if (_currentOrderAdapter == null)
            {
                _currentOrderAdapter = new CurrentOrderAdapter(this, _answer);
                _currentOrderAdapter.ItemClick += OnOrderClick;
                _currentOrderListView.SetAdapter(_currentOrderAdapter);
            }
            else
            {
                // Later loads refill the existing adapter's list instead of creating a new
                // adapter, so the RecyclerView keeps its adapter.
                _currentOrderAdapter.Answer.Clear();
                _currentOrderAdapter.Answer.AddRange(_answer);
                _currentOrderAdapter.NotifyDataSetChanged();
            }
        }

        private void OnOrderClick(object sender, int position)
        {
            try
            {
                // Reads from the adapter's list rather than _answer, because LoadMore appends
                // pages there.
                var order = _currentOrderAdapter.Answer[position];
                var intent = new Android.Content.Intent(this, typeof(CurrentOrdersItemActivity));
                // These extra keys are the ones CurrentOrdersItemActivity reads in its
                // LoadSyncElements.
                intent.PutExtra("number", order.Sale_number);
                intent.PutExtra("cargo_number", order.Cargo_number);
                intent.PutExtra("currencyCode", order.Currency_code);
                StartActivity(intent);
            }
            catch (Exception ex)
            {
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.main_order_filter, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        private void LoadMore(object sender, EventArgs e)
        {
            // Drops scroll-triggered calls while a page is loading or after an empty page has
            // marked the end of the list.
            if (_isLoading || _allLoaded)
                return;
            _isLoading = true;
            // The network call runs on a separate Java thread, and only the adapter update is
            // posted back to the UI thread.
            var newThread = new Thread(() =>
            {
                var debitor = DebitorsHelper.GetCurrentDebitor();
                if (debitor == null)
                {
                    RunOnUiThread(() =>
                    {
                        Toast.MakeText(this, "Ошибка! Возможно, нет доступа в интернет", ToastLength.Short).Show();
                    });
                    // The loading flag is cleared on this early exit too, otherwise no further
                    // page could ever load.
                    _isLoading = false;
                    return;
                }
                var (answer, errors) = WSRequestServices.GetList(COUNT_OF_ORDERS, _offset, _filter, debitor.DebitorId);
                TryShowError(errors);
                if (answer != null)
                {
                    _offset += COUNT_OF_ORDERS;
                    try
                    {
                        // The count is captured here so the UI-thread lambda notifies exactly the
                        // rows it inserts.
                        int itemCount = answer.Count;
                        if (itemCount > 0)
                        {
                            RunOnUiThread(() =>
                            {
                                // Inserted rows start at the current end. For example, with 25
                                // rows and 25 new orders, positions 25 to 49 are reported.
                                int positionStart = _currentOrderAdapter.Answer.Count;
                                _currentOrderAdapter.Answer.AddRange(answer);
                                _currentOrderAdapter.NotifyItemRangeInserted(positionStart, itemCount);
                            });
                        }
                        else
                        {
                            // An empty page means the server has no more orders; _offset has
                            // already advanced by 25 but is not used again until UpdateAll resets
                            // it.
                            _allLoaded = true;

                        }

                    }
                    catch (Exception ex)
                    {
                    }
                }
                // Cleared after both success and failure of the request so the next scroll can try
                // again.
                _isLoading = false;

            });
            newThread.Start();
        }
        private void UpdateAll()
        {
            // Resets paging so the reload starts at the first page and LoadMore is allowed again.
            _offset = 0;
            _allLoaded = false;
            LoadData();
            // The refresh spinner is turned off right after LoadData is called, not after the data
            // arrives.
            _refresher.Refreshing = false;
        }
        protected override void AfterDebitorChanged()
        {
            UpdateAll();
        }
        protected override void OnInternetAppeared()
        {
            UpdateAll();
        }


    }

    /// <summary>
    /// Raises LoadMoreEvent whenever a scroll leaves the last adapter item within the visible
    /// range.
    /// </summary>
    public class XamarinRecyclerViewOnScrollListener : RecyclerView.OnScrollListener
    {
        public delegate void LoadMoreEventHandler(object sender, EventArgs e);
        public event LoadMoreEventHandler LoadMoreEvent;

        private readonly LinearLayoutManager _layoutManager;

        public XamarinRecyclerViewOnScrollListener(LinearLayoutManager layoutManager)
        {
            _layoutManager = layoutManager;
        }

        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);
            var visibleItemCount = recyclerView.ChildCount;
            var totalItemCount = recyclerView.GetAdapter().ItemCount;
            var pastVisiblesItems = _layoutManager.FindFirstVisibleItemPosition();

            // True when the visible rows reach the end of the list. For example, with first
            // visible 18, 7 visible rows and 25 items, 18 + 7 = 25 >= 25 fires. The event repeats
            // on every scroll at the bottom, so the handler must guard against repeats.
            if (visibleItemCount + (pastVisiblesItems) >= totalItemCount)
            {
                LoadMoreEvent?.Invoke(this, null);
            }
        }
    }
}
