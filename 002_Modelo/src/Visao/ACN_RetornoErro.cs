/*
 * Shows an error return that came back from the server. The caller puts the return code and the
 * message as string extras under the two keys below, and OnCreate writes them into the two text
 * views of its layout.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Modelo;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Mostra o código e a mensagem do retorno com erro que a descarga recebeu do servidor.
    /// </summary>
    [Activity(Label = "Erro no Retorno", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class ACN_RetornoErro : ACN_Base
    {
        public const string INTENT_E_COD_RETORNO = "com.landix.flex.ACN_RetornoErro.INTENT_E_COD_RETORNO";
        public const string INTENT_E_MSG_RETORNO = "com.landix.flex.ACN_RetornoErro.INTENT_E_MSG_RETORNO";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.LAN_ACN_RetornoErro);
            // A missing extra reads as null, so this label then shows only the "Código do retorno:
            // " prefix and the message view stays blank.
            GetTextView(Resource.Id.acn_retornoErro_txv_info1).Text = "Código do retorno: " + Intent.GetStringExtra(INTENT_E_COD_RETORNO);
            GetTextView(Resource.Id.acn_retornoErro_txv_mensagem).Text = Intent.GetStringExtra(INTENT_E_MSG_RETORNO);
        }
    }
}
