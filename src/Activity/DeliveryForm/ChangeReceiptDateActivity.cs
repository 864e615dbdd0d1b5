/*
 * Delivery form screen set to the ChangeReceiptDate request type with its own title; everything
 * else comes from CommonDeliveryFormActivity.
 */
using Android.App;
using Shared.Models.Common;

namespace RalmeFen.Activity.DeliveryForm
{
    [Activity(Theme = "@style/MyCustomTheme", Label = "RalmeFen", Icon = "@drawable/icon", NoHistory = true)]
    public class ChangeReceiptDateActivity : CommonDeliveryFormActivity
    {
        protected override string TitleBar => "Изменить дату получения груза";
        protected override DeliveryFormType DeliveryFormType => DeliveryFormType.ChangeReceiptDate;
    }
}
