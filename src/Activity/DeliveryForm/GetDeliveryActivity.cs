/*
 * Delivery form screen set to the GetDelivery request type with its own title; everything else
 * comes from CommonDeliveryFormActivity.
 */
using Android.App;
using Shared.Models.Common;

namespace RalmeFen.Activity.DeliveryForm
{
    [Activity(Theme = "@style/MyCustomTheme", Label = "RalmeFen", Icon = "@drawable/icon", NoHistory = true)]
    public class GetDeliveryActivity : CommonDeliveryFormActivity
    {
        protected override string TitleBar => "Заказать доставку";
        protected override DeliveryFormType DeliveryFormType => DeliveryFormType.GetDelivery;
    }
}
