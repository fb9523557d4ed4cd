/*
 * Shows the colour legend layout. With the action bar setting on, the header shows the screen
 * title with the version line removed; otherwise the whole header is hidden.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

using Modelo;
using DORTATIX;

namespace Visao
{    
    [Activity (Label = "Legenda de Cores"
             , WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan
             , ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait
             , ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize
              )]
    public class ACN_LegendaCoresRetorno : ACN_Base
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.SetContentView(Resource.Layout.acn_legendacoresretorno);
            // The setting decides whether the in-layout header is used at all, and the title text
            // is written only when it is kept.
            if (MD_GlobalVars.IdfUtilizaActionBar)
            {
                this.GetTextView(Resource.Id.tv_header_title).Text = "Legenda de Cores";
                GetTextView(Resource.Id.tv_header_version).Visibility = ViewStates.Gone;
            }
            else
                GetLinearLayout(Resource.Id.llyt_header_root).Visibility = ViewStates.Gone;
        }
    }
}
