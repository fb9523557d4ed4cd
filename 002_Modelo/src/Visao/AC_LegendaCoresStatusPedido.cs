/*
 * Shows a static order-status color legend from the PL_LegendaCoresStatusPedido layout, with no
 * data loading and no result. When MD_GlobalVars.IdfUtilizaActionBar is set, the header text is
 * filled in. Otherwise, the title panel is hidden.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Legenda de Cores", WindowSoftInputMode = Android.Views.SoftInput.StateHidden | Android.Views.SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_LegendaCoresStatusPedido : ACN_Base
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.SetContentView(Resource.Layout.PL_LegendaCoresStatusPedido);

            if (Modelo.MD_GlobalVars.IdfUtilizaActionBar)
                GetTextView(Resource.Id.ntvCabTitulo).Text = "Legenda de Cores";
            else
                GetLinearLayout(Resource.Id.nctMnuPainelTitulo).Visibility = Android.Views.ViewStates.Gone;
        }

    }
}
