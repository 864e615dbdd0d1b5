/*
 * Shows the documents and photos attached to one order, identified by the saleNumber intent extra,
 * and opens one when it is tapped. Files are fetched through OrderHelper.GetFiles in
 * LoadAsyncElements. UpdateData then splits them into a documents group and a photos group, each
 * with a heading, and hands the flat list to OrderFilesAdapter. A tap needs external storage
 * permission first. Documents are then downloaded by number off the UI thread, while photos
 * already carry their Base64 data; both are written to a file and opened through
 * WSFile.SaveAndOpenFromBase64String.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Widget;
using Microsoft.AppCenter.Crashes;
using Shared.Helpers;
using Shared.Models;
using Shared.Models.Common;
using Shared.Models.Order;
using DalleVia.WebService;
using RalmeFen.Activity.CurrentOrdersItemFiles.Components;
using RalmeFen.Activity.Supers;
using RalmeFen.Helpers;

namespace RalmeFen.Activity.CurrentOrdersItemFiles
{
    [Activity(Theme = "@style/MyCustomTheme", Label = "RalmeFen", Icon = "@drawable/icon",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class CurrentOrdersItemFilesActivity : ReturnActivity
    {
        private OrderFilesAdapter _recyclerViewAdapter;
        /// <summary>
        /// LoadAsyncElements sets this and UpdateData reads it, so the load must finish before
        /// SetDatasAfterLoad builds the list.
        /// </summary>
        private List<OrderFile> _files;

        protected override int ResourceId => Resource.Layout.activity_current_orders_item_files;
        protected override string TitleBar => "Документы по заказу";
        protected override bool IsShowLoader => true;
        /// <summary>
        /// Read from the intent again on every access.
        /// </summary>
        private string _saleNumber => Intent.GetStringExtra("saleNumber");

        protected override void LoadSyncElements()
        {
            base.LoadSyncElements();

            InitRecyclerView();
        }

        protected override void LoadAsyncElements()
        {
            base.LoadAsyncElements();

            var result = OrderHelper.GetFiles(_saleNumber);

            _files = result.files;
            string error = result.errorMessage;

            // A null errorMessage means the fetch succeeded. The toast goes through RunOnUiThread
            // so that it is shown on the UI thread.
            if (error != null)
            {
                RunOnUiThread(() =>
                {
                    Toast.MakeText(this, error, ToastLength.Short).Show();
                });
            }
        }

        protected override void SetDatasAfterLoad()
        {
            base.SetDatasAfterLoad();
            UpdateData();
        }
        
        /// <summary>
        /// Every group gets a heading; an empty group gets only an "absent" heading and no rows.
        /// Example: two documents and no photos give ["Документы", d1, d2, "Фотографии
        /// отсутствуют"].
        /// </summary>
        private void UpdateData()
        {
            List<OrderFile> documents = _files.Where(file => file.Type == OrderFileType.Document).ToList();
            List<OrderFile> photos = _files.Where(file => file.Type == OrderFileType.Photo).ToList();

            List<object> items = new List<object>();

            if (documents.Count > 0)
            {
                items.Add("Документы");
                items.AddRange(documents);
            }
            else
            {
                items.Add("Документы отсутствуют");
            }

            if (photos.Count > 0)
            {
                items.Add("Фотографии");
                items.AddRange(photos);
            }
            else
            {
                items.Add("Фотографии отсутствуют");
            }

            _recyclerViewAdapter.SetData(items);
        }
        

        /// <summary>
        /// The whole download runs inside Task.Run so the network call stays off the UI thread. The
        /// loader is shown only around GetDocument, and each toast is posted back to the UI thread.
        /// </summary>
        private async void OpenDocumentAsync(DocumentForm documentForm)
        {
            await Task.Run(() =>
            {
                ShowLoaderInMainThread();

                OrderDocument document = GetDocument(documentForm, _saleNumber);

                DissmissLoaderInMainThread();

                // Null means GetDocument failed. GetDocument has already shown its own toast, and
                // this second one follows it.
                if (document == null)
                {
                    RunOnUiThread(() =>
                    {
                        Toast.MakeText(this, "Не удалось скачать файл.", ToastLength.Short).Show();
                    });
                    return;
                }

                if (String.IsNullOrWhiteSpace(document.Data))
                {
                    RunOnUiThread(() =>
                    {
                        Toast.MakeText(this, "Пустые данные файла.", ToastLength.Short).Show();
                    });
                    return;
                }

                var data = document.Data;
                var extension = Base64Helper.GetFileExtension(data);
                // Example: Type_name "Акт сверки", Number "12 34" and extension "pdf" give
                // "Актсверки_1234.pdf". A null part leaves its segment empty around the
                // underscore.
                string fileName = $"{documentForm.Type_name?.Replace(" ", "")}_{documentForm.Number?.Replace(" ", "")}.{extension}";

                if (!String.IsNullOrWhiteSpace(data))
                {
                    WSFile.SaveAndOpenFromBase64String(this, data, fileName);
                }
            });
        }


        /// <summary>
        /// Fetches one document for the current debitor by sale number, type code and number. Any
        /// exception is shown as a toast and turned into a null result.
        /// </summary>
        private OrderDocument GetDocument(DocumentForm documentForm, string saleNumber)
        {
            try
            {
                var currentDebitor = DebitorsHelper.GetCurrentDebitor();
                var packet = WSRequestServices.GetDocument(
                    debitorId: currentDebitor.DebitorId,
                    saleNumber: saleNumber,
                    typeCode: documentForm.Type_code,
                    number: documentForm.Number);

                return packet.result;
            }
            catch
            {
                RunOnUiThread(() =>
                {
                    Toast.MakeText(this, $"Произошла ошибка во время скачивания документа.", ToastLength.Short).Show();
                });
                return null;
            }
        }

        private void InitRecyclerView()
        {
            RecyclerView recyclerView = FindViewById<RecyclerView>(Resource.Id.current_orders_item_files_recycler_view);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            _recyclerViewAdapter = new OrderFilesAdapter();

            _recyclerViewAdapter.OnClicked += (OrderFile clickedItem) =>
            {
                // Heading rows carry no model, so taps on them stop here.
                if (clickedItem == null)
                    return;

                // The permission is checked before both branches, because both write a file.
                if (!CheckExternalStoragePermissions())
                {
                    // The Snackbar length is given in milliseconds, here 1000.
                    Snackbar.Make(recyclerView, "Нет разрешения на сохранение файла.", 1000).Show(); 
                    return;
                }

                switch (clickedItem.Type)
                {
                    case OrderFileType.Document:
                        OpenDocumentAsync(clickedItem.Document);
                        break;
                    case OrderFileType.Photo:
                        SaveAndOpenPhoto(clickedItem.Photo);
                        break;
                }
            };

            recyclerView.SetAdapter(_recyclerViewAdapter);
        }

        private void SaveAndOpenPhoto(OrderPhoto orderPhoto)
        {
            string data = orderPhoto.Data;
            string extension = Base64Helper.GetFileExtension(data);
            // The name is built from the sale number and the current day in ddMMyyyy form, so all
            // photos of one order saved on the same day get the same name. For sale S1 on the 5th
            // of March, the name starts "S1_image_0503", then the four-digit year and the
            // extension.
            string imageName = $"{_saleNumber}_image_{DateTime.Now:ddMMyyyy}.{extension}";

            if (!String.IsNullOrWhiteSpace(data))
            {
                WSFile.SaveAndOpenFromBase64String(this, data, imageName);
            }
        }
    }
}
