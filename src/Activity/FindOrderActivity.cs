/*
 * Looks up an order by cargo number and shows past searches in a list. The last searched number is
 * kept in shared preferences and put back into the field when the screen loads. A search checks
 * the number with RegexHelper, saves it and opens OrderStatusesActivity for a result. Picking a
 * history item fills the field, searches, then empties the field. The history list is reloaded
 * from LocalDb on every resume.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Shared.Helpers;
using Shared.Models.Order;
using RalmeFen.Activity.Supers;
using RalmeFen.Adapters;
using RalmeFen.Helpers;
using RalmeFen.Models.Order;

namespace RalmeFen.Activity
{
    [Activity(Theme = "@style/MyCustomTheme",
        Label = "RalmeFen",
        Icon = "@drawable/icon")]
    public class FindOrderActivity : BurgerActivity
    {
        private EditText _findOrderEditText;
        private ImageView _findOrderBtn;

        private global::Android.Support.V7.Widget.RecyclerView _historyOrderListView;
        private HistoryItemOrderAdapter _historyOrderAdapter;
        private global::Android.Support.V7.Widget.LinearLayoutManager _ordersLayoutManager;
        private XamarinRecyclerViewOnScrollListener _onScrollListener;

        private const int FindResult = 1;

        protected override int ResourceId => Resource.Layout.find_order;
        protected override string TitleBar => "Отследить груз";

        /// <summary>
        /// Reads the history anew on each call; OnOrderClick relies on it returning items in the
        /// same order the adapter got them.
        /// </summary>
        public List<HistoryItemOrder> GetList() { return LocalDb.GetOrderSearchHistory(); }

        public void InitHistoryList()
        {
            _ordersLayoutManager = new global::Android.Support.V7.Widget.LinearLayoutManager(this);
            _historyOrderListView = FindViewById<global::Android.Support.V7.Widget.RecyclerView>(Resource.Id.historyOrderListView);
            _historyOrderListView.SetLayoutManager(_ordersLayoutManager);
            _onScrollListener = new XamarinRecyclerViewOnScrollListener(_ordersLayoutManager);
            _onScrollListener.LoadMoreEvent += LoadMore;
            _historyOrderListView.AddOnScrollListener(_onScrollListener);

            InitHistoryData();
        }

        /// <summary>
        /// The first call creates and attaches the adapter. Later calls refill its existing Answer
        /// list in place and notify it, keeping the same adapter and click handler.
        /// </summary>
        private void InitHistoryData()
        {
            if (_historyOrderAdapter == null)
            {
                _historyOrderAdapter = new HistoryItemOrderAdapter(this, GetList());
                _historyOrderAdapter.ItemClick += OnOrderClick;
                _historyOrderListView.SetAdapter(_historyOrderAdapter);
            }
            else
            {
                _historyOrderAdapter.Answer.Clear();
                _historyOrderAdapter.Answer.AddRange(GetList());
                _historyOrderAdapter.NotifyDataSetChanged();
            }
        }

        private void LoadMore(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// position comes from the adapter and indexes a freshly read list. The field is emptied
        /// only after SearchOrder has stored the number and started the next screen.
        /// </summary>
        private void OnOrderClick(object sender, int position)
        {
            var list = GetList();
            var item = list[position];
                    
            _findOrderEditText.Text = item.Cargo_number;
            SearchOrder();
            _findOrderEditText.Text = "";
        }

        protected override void LoadSyncElements()
        {
            base.LoadSyncElements();
           
            _findOrderEditText = FindViewById<EditText>(Resource.Id.find_order_num);
            _findOrderEditText.KeyPress += (sender, e) =>
            {
                // Keys are left unhandled by default so normal typing still works; only Enter on
                // key-down runs the search and is consumed.
                e.Handled = false;
                if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
                {
                    SearchOrder();
                    e.Handled = true;
                }
            };
            // The search icon shows only while the field has text. This handler uses
            // _findOrderBtn, which is assigned below before any text is set here.
            _findOrderEditText.TextChanged += (sender, e) =>
            {
                if (string.IsNullOrEmpty(_findOrderEditText.Text))
                {
                    _findOrderBtn.Visibility = ViewStates.Gone;
                }
                else
                {
                    _findOrderBtn.Visibility = ViewStates.Visible;
                }
            };
            
            _findOrderBtn = FindViewById<ImageView>(Resource.Id.find_order_btn);
            _findOrderBtn.Click += Search;
            // Hidden first. Setting the saved number right after fires TextChanged, which shows
            // the icon again when the number is not empty.
            _findOrderBtn.Visibility = ViewStates.Gone;
            var prefs = Application.Context.GetSharedPreferences("FindOrder", FileCreationMode.Private);
            var number = prefs.GetString("CargoNumber", "");
            _findOrderEditText.Text = number;

            InitHistoryList();
        }

        private void Search(object sender, EventArgs e)
        {
            SearchOrder();
        }

        private void SearchOrder()
        {
            // An invalid number stops here with a toast, so it is neither saved nor searched.
            if (!RegexHelper.TestCargoNumber(_findOrderEditText.Text))
            {
                Toast.MakeText(this, "Номер заказа введен неправильно", ToastLength.Short).Show();
                return;
            }

             var prefs = Application.Context.GetSharedPreferences("FindOrder", FileCreationMode.Private);
             var editor = prefs.Edit();
             editor.PutString("CargoNumber", _findOrderEditText.Text);
             // Apply writes the preference asynchronously, so the next screen opens without
             // waiting for storage.
             editor.Apply();

             var intent = new Intent(BaseContext, typeof(OrderStatusesActivity));
             intent.PutExtra("number", _findOrderEditText.Text);
             // FindResult tags this request so OnActivityResult can pick out its reply.
             StartActivityForResult(intent, FindResult);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // On an OK result, the field is emptied when the number returned under the "Numer"
            // extra differs from the text in the field; a matching number stays.
            if (requestCode == FindResult && resultCode == Result.Ok)
            {
                var number = data.GetStringExtra("Numer");
                if (number != _findOrderEditText.Text)
                {
                    _findOrderEditText.Text = "";
                }
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Reloads the history each time the screen comes back into view.
            InitHistoryData();
        }
    }
}
