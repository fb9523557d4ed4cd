/*
 * Bridges a message code to the HTML viewer: it builds the message summary file and passes its
 * path to ACN_Html, so this screen never shows content itself.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Modelo;
using System.Landix;

namespace Visao
{
    /// <summary>
    /// Detalhe da mensagem: gera o resumo em HTML (MDN_Mensagem.GeraResumoMensagem) e o abre no
    /// visualizador ACN_Html, fechando-se em seguida.
    /// </summary>
    [Activity(Label = "Detalhe da Mensagem", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class ACN_MensagemDetalhe : ACN_Base
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            string arquivo = "";
            MDN_Mensagem mensagem = new MDN_Mensagem(Intent.GetStringExtra(ACN_MensagemVisualizar.Extras.PARAMETRO_MENSAGEM_CODIGO));

            // GeraResumoMensagem fills arquivo through ref. On false, the error dialog is shown
            // and the viewer is not started.
            if (!mensagem.GeraResumoMensagem(ref arquivo))
            {
                ExibeDialogErro("Não foi possível gerar o detalhe da mensagem!", true);
                return;
            }

            Intent it = new Intent(this, typeof(ACN_Html));
            it.PutExtra(ACN_Html.INTENT_E_TITULO, "Detalhe da Mensagem");
            it.PutExtra(ACN_Html.INTENT_E_ARQUIVO, arquivo);
            StartActivity(it);
            // Finishing right after starting the viewer keeps this screen off the back stack.
            Finish();
        }
    }
}
