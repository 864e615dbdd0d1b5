/*
 * Delivery form screen set to the ChangeDeliveryDate request type with its own title; everything
 * else comes from CommonDeliveryFormActivity.
 */
using Android.App;
using Shared.Models.Common;

namespace RalmeFen.Activity.DeliveryForm
{
    [Activity(Theme = "@style/MyCustomTheme", Label = "RalmeFen", Icon = "@drawable/icon", NoHistory = true)]
    public class ChangeDeliveryDateActivity : CommonDeliveryFormActivity
    {
        protected override string TitleBar => "Изменить дату доставки груза";
        protected override DeliveryFormType DeliveryFormType => DeliveryFormType.ChangeDeliveryDate;
    }
}
