/*
 * Activity that only displays the catalogue help layout, with no data or handlers.
 */
using Android.App;
using Android.OS;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Ajuda do catálogo: só mostra o seu layout.
    /// </summary>
    [Activity(Label = "Ajuda do Catálogo", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class ACN_CatalogoAjuda : ACN_Base
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // All content comes from this layout resource, so changing the help means editing the
            // layout.
            SetContentView(Resource.Layout.LAN_ACN_CatalogoAjuda);
        }
    }
}
