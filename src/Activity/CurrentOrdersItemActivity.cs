/*
 * Shows one order's full details: route, cargo size, bill, payment type, statuses, services and
 * requisites, plus buttons that open delivery forms and the files screen. The sale number, cargo
 * number and currency code arrive as intent extras. The views are found and hidden in
 * LoadSyncElements. LoadAsyncElements then fetches the order and a document of type code "03", and
 * SetDatasAfterLoad shows the layout and fills it from _order. The delivery-form buttons pass the
 * whole order as JSON.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Shared.Models.Common;
using Shared.Models.Order;
using DalleVia.Helpers;
using DalleVia.WebService;
using RalmeFen.Activity.DeliveryForm;
using RalmeFen.Activity.Supers;
using RalmeFen.Adapters;
using RalmeFen.Models;
using RalmeFen.Models.FindOrder;
using System.Globalization;
using RalmeFen.Activity.CurrentOrdersItemFiles;
using Shared.Helpers;
using Shared.Models;
using System.Linq;
using RalmeFen.Helpers;

namespace RalmeFen.Activity
{
    [Android.App.Activity(Label = "RalmeFen", Theme = "@style/MyCustomTheme", Icon = "@drawable/icon", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CurrentOrdersItemActivity : ReturnActivity
    {
        /// <summary>
        /// Status list for the order, filled with a StatusAdapter only when the order carries
        /// statuses.
        /// </summary>
        private ExpandableList _statuses;
        private RecyclerView _services;
        private ExpandableList _requisites;
        /// <summary>
        /// Sale number used for the GetOrder and GetDocuments requests and passed on to the files
        /// screen.
        /// </summary>
        private string _number;
        private string _cargo_number;
        private OrderAnswer _order;
        private TextView _cityA;
        private TextView _cityB;
        private TextView _size;
        private TextView _bill;
        private TextView _payment;
        private Button _showFilesBtn;
        private NestedScrollView _scroll;
        /// <summary>
        /// Never null after a load attempt; an empty DocumentForm stands in when no matching
        /// document is found or loading fails.
        /// </summary>
        private DocumentForm _document;
        /// <summary>
        /// Currency code from the list screen, formatted after the bill amount.
        /// </summary>
        private string _currencyCode;

        protected override int ResourceId => Resource.Layout.burger_current_orders_item;

        protected override string TitleBar => "";

        protected override bool IsShowLoader => true;
        protected override void LoadSyncElements()
        {
            base.LoadSyncElements();
            SetColorToolBar();
            // Reads the extras put by CurrentOrdersActivity.OnOrderClick; a missing extra leaves
            // the field null.
            _number = Intent.GetStringExtra("number");
            _cargo_number = Intent.GetStringExtra("cargo_number");
            _currencyCode = Intent.GetStringExtra("currencyCode");

            SetTitle(_cargo_number);
            // A long press on the toolbar copies the title, which is the cargo number set just
            // above.
            Toolbar.LongClick += (sender, args) => {
                CopyHelper.Copy(SupportActionBar.Title, this);
            }; 

            _cityA = FindViewById<TextView>(Resource.Id.current_item_adrA_text);
            _cityB = FindViewById<TextView>(Resource.Id.current_item_adrB_text);
            _size = FindViewById<TextView>(Resource.Id.current_item_size_text);
            _bill = FindViewById<TextView>(Resource.Id.current_item_bill_text);
            _payment = FindViewById<TextView>(Resource.Id.current_item_payment_text);

            FontHelper.SetFont(_cityA, this);
            FontHelper.SetFont(_cityB, this);
            FontHelper.SetFont(_bill, this);

            _statuses = FindViewById<ExpandableList>(Resource.Id.current_item_statuses);
            _services = FindViewById<RecyclerView>(Resource.Id.current_item_services);
            // Nested scrolling is off so the services list scrolls with the surrounding
            // NestedScrollView instead of by itself.
            _services.NestedScrollingEnabled = false;
            var servicesLayoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
            _services.SetLayoutManager(servicesLayoutManager);

            _requisites = FindViewById<ExpandableList>(Resource.Id.current_item_requisites);

            _showFilesBtn = FindViewById<Button>(Resource.Id.current_item_files_button);
            _showFilesBtn.Click += OnShowFilesBtnClick;
            _scroll = FindViewById<NestedScrollView>(Resource.Id.current_item_nested_scroll);

            // The content layout stays hidden until SetDatasAfterLoad shows it.
            HideElements();
        }

        private Button InitGetDeliveryButton(OrderAnswer order)
        {
            Button deliveryBtn = FindViewById<Button>(Resource.Id.current_item_deliver_button);
            // The whole order is sent as JSON under the key the delivery form activities share.
            deliveryBtn.Click += (object sender, EventArgs args) =>
            {
                Intent intent = new Intent(this, typeof(GetDeliveryActivity));
                intent.PutExtra(CommonDeliveryFormActivity.OrderIntentId, JsonConvert.SerializeObject(order));
                StartActivity(intent);
            };

            // The button shows only when the flag is exactly true; false or null hides it. The two
            // methods below follow the same pattern.
            if (order.DeliveryRequest.IsThereDelivering == true)
            {
                deliveryBtn.Visibility = ViewStates.Visible;
            }
            else
            {
                deliveryBtn.Visibility = ViewStates.Gone;
            }
            return deliveryBtn;
        }

        /// <summary>
        /// Same pattern as InitGetDeliveryButton, but opens ChangeReceiptDateActivity and is shown
        /// by IsThereChangingReceiptDate.
        /// </summary>
        private Button InitChangeReceiptDateButton(OrderAnswer order)
        {
            Button changeReceiptBtn = FindViewById<Button>(Resource.Id.current_item_change_receipt_button);
            changeReceiptBtn.Click += (object sender, EventArgs args) =>
            {
                Intent intent = new Intent(this, typeof(ChangeReceiptDateActivity));
                intent.PutExtra(CommonDeliveryFormActivity.OrderIntentId, JsonConvert.SerializeObject(order));
                StartActivity(intent);
            };

            if (order.DeliveryRequest.IsThereChangingReceiptDate == true)
            {
                changeReceiptBtn.Visibility = ViewStates.Visible;
            }
            else
            {
                changeReceiptBtn.Visibility = ViewStates.Gone;
            }
            return changeReceiptBtn;
        }

        /// <summary>
        /// Same pattern again, opening ChangeDeliveryDateActivity and shown by
        /// IsThereChangingDeliveryDate.
        /// </summary>
        private Button InitChangeDeliveryDateButton(OrderAnswer order)
        {
            Button changeDeliveryBtn = FindViewById<Button>(Resource.Id.current_item_change_delivery_button);
            changeDeliveryBtn.Click += (object sender, EventArgs args) =>
            {
                Intent intent = new Intent(this, typeof(ChangeDeliveryDateActivity));
                intent.PutExtra(CommonDeliveryFormActivity.OrderIntentId, JsonConvert.SerializeObject(order));
                StartActivity(intent);
            };

            if (order.DeliveryRequest.IsThereChangingDeliveryDate == true)
            {
                changeDeliveryBtn.Visibility = ViewStates.Visible;
            }
            else
            {
                changeDeliveryBtn.Visibility = ViewStates.Gone;
            }
            return changeDeliveryBtn;
        }

        private void OnShowFilesBtnClick(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(CurrentOrdersItemFilesActivity));
            intent.PutExtra("saleNumber", _number);
            StartActivity(intent);
        }

        /// вывод на странице списка с полным описанием заказа
        protected override void LoadAsyncElements()
        {
            // Each error path exits with _order null; SetDatasAfterLoad then shows only the layout
            // and the files button.
            base.LoadAsyncElements();
            try
            {
                var debitor = DebitorsHelper.GetCurrentDebitor();
                if (debitor == null)
                {
                    RunOnUiThread(() =>
                    {
                        Toast.MakeText(this, "Ошибка! Возможно, нет доступа в интернет", ToastLength.Short).Show();
                    });
                    return;
                }
                // _order is stored even when GetOrder returns errors; TryShowError reports them
                // and a null order skips all binding later.
                var (order, errors) = WSRequestServices.GetOrder(_number, debitor.DebitorId);
                TryShowError(errors);
                _order = order;
                var (documents, documentsError) = WSRequestServices.GetDocuments(_number, debitor.DebitorId);
                // Takes the first document with type code "03"; a null list or no match gives an
                // empty DocumentForm.
                _document = documents?.FirstOrDefault(c => c.Type_code == "03") ?? new DocumentForm();
            }
            catch (Exception ex)
            {
                _order = null;
                _document = new DocumentForm();
                RunOnUiThread(() =>
                {
                    Toast.MakeText(this, "Не удалось загрузить заказ.", ToastLength.Short).Show();
                });
            }
        }

        protected override void SetDatasAfterLoad()
        {
            base.SetDatasAfterLoad();
            ShowElements();
            // The files button is shown whether or not the order loaded, since it needs only the
            // sale number.
            _showFilesBtn.Visibility = ViewStates.Visible;

            if (_order !=null)
            {
                InitGetDeliveryButton(_order);
                InitChangeReceiptDateButton(_order);
                InitChangeDeliveryDateButton(_order);

                _cityA.Text = _order.From?.Name;
                _cityB.Text = _order.To?.Name;
                _size.Text = _order?.About_cargo?.ToString();

                try
                {
                    // Formats with the "N" pattern using a space group separator and a comma
                    // decimal separator, then removes a zero fraction. For example, 12345 becomes
                    // "12 345,00", then "12 345" with the currency after it, while 12345.5 stays
                    // "12 345,50". When Total is null the parse fails and the bill text is left
                    // unchanged.
                    if (decimal.TryParse(_order?.Total?.Price.ToString(), out var price))
                        _bill.Text = price.ToString("N", new NumberFormatInfo
                        {
                            NumberGroupSeparator = " ",
                            NumberDecimalSeparator = ","
                        }).Replace(",00", "").Replace(".00", "") + " " + new CurrencyCodeFormat(_currencyCode)?.ToString();
                }
                catch (Exception e)
                {
                }
                _payment.Text = _order.Payment?.Name;
                SetPaymentColor(_order.Payment, _payment);
                // Wraps the order's status data in the answer type StatusAdapter expects and binds
                // it only when there is a status.
                var statusesArray = new OrderStatusesAnswer() { Status = _order.Status };
                if (statusesArray.Status != null){
                    var statuses = new StatusAdapter(this, statusesArray, true);
                    _statuses.SetAdapter(statuses);
                }
                if (_order.Service != null)
                {
                    var services = new ServiceAdapter(this, 0, _order.Service?.ToArray());
                    _services.SetAdapter(services);
                }
                var displayMetrics = new DisplayMetrics();
                WindowManager.DefaultDisplay.GetMetrics(displayMetrics);

                var width = displayMetrics.WidthPixels;
                // Places the expand indicator between 50dp and 10dp from the right edge of the
                // screen. For example, with a 1080px screen at density 2.0, the bounds are 979 to
                // 1060.
                _requisites.SetIndicatorBounds(width - GetPixelFromDips(50), width - GetPixelFromDips(10));
                var requisites = new RequisitesAdapter(this, _order.Customer, _order.Sender, _order.Recipient, _scroll);
                _requisites.SetAdapter(requisites);
            }
        }

        /// <summary>
        /// Converts density-independent pixels to pixels, rounding to the nearest value with +0.5
        /// before truncation. For example, 50dp at density 1.5 gives 75.5, which becomes 75.
        /// </summary>
        private int GetPixelFromDips(float dips)
        {
            // Get the screen's density scale
            var scale = Resources.DisplayMetrics.Density;
            // Convert the dps to pixels, based on density scale
            return (int)(dips * scale + 0.5f);
        }

        /// <summary>
        /// Colours the payment text by payment code: blue for "1", red for "2", orange for "3". Any
        /// other code, or a null payment, keeps the existing colour.
        /// </summary>
        private void SetPaymentColor(Payment payment, TextView paymentTextView)
        {
            if (payment == null)
            {
                return;
            }
            switch (payment.Code)
            {
                case "1":
                    paymentTextView.SetTextColor(Color.Rgb(51, 73, 139));
                    break;
                case "2":
                    paymentTextView.SetTextColor(Color.Rgb(232, 1, 1));
                    break;
                case "3":
                    paymentTextView.SetTextColor(Color.Rgb(224, 126, 0));
                    break;
            }
        }

        protected override void ShowElements()
        {
            base.ShowElements();
            // The details layout is toggled together with the base class's own elements, so it
            // appears only once loading ends.
            FindViewById<LinearLayout>(Resource.Id.scroll_view_layout).Visibility = ViewStates.Visible;
        }

        protected override void HideElements()
        {
            base.HideElements();
            FindViewById<LinearLayout>(Resource.Id.scroll_view_layout).Visibility = ViewStates.Gone;
        }
    }
}
