/*
 * Lets the user tick message recipients from TMVSUSU, listed by name. Codes passed in are
 * pre-checked, typing narrows the list by name prefix, and confirming returns the checked codes
 * under RETORNO_MENSAGEM_PARA.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Modelo;
using System.Landix;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Escolha dos destinatários da mensagem, irmã de ACN_MensagemSobre: recebe os códigos já
    /// marcados e devolve os marcados na mesma chave.
    /// </summary>
    [Activity(Label = "Mensagem Para", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class ACN_MensagemPara : ACN_Base
    {
        public const String RETORNO_MENSAGEM_PARA = "com.landix.nucleo.visao.ACN_MensagemPara.RETORNO_MENSAGEM_PARA";

        private Ldx_ListAdapter_CheckBox _adaptador;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.LAN_ACN_MensagemPara);

            // The extras or the array may be absent; either case starts with an empty selection
            // instead of null.
            string[] marcados = Intent.Extras == null ? null : Intent.Extras.GetStringArray(RETORNO_MENSAGEM_PARA);
            _adaptador = new Ldx_ListAdapter_CheckBox(this, MDN_GlobalVars.ExecutaSelectDataTable("SELECT CDUSU, DSNOME FROM TMVSUSU ORDER BY DSNOME"), "CDUSU", "DSNOME",
                marcados == null ? new System.Collections.Generic.List<string>() : marcados.ToList());
            GetListView(Android.Resource.Id.List).Adapter = _adaptador;

            EditText edtBusca = GetEditText(Resource.Id.edt_busca);
            // This is a prefix match only (no leading '%'), so 'Ma' finds names that start with Ma
            // but not names where Ma appears later. Doubled quotes keep a typed quote inside the
            // literal.
            edtBusca.AfterTextChanged += delegate { _adaptador.Filtrar("DSNOME LIKE '" + (edtBusca.Text ?? string.Empty).Replace("'", "''") + "%'"); };

            GetButton(Resource.Id.btn_confirmar).Click += delegate
            {
                Bundle params_ = new Bundle();
                // The result uses the key the caller passed in, so the returned array can be fed
                // back as the pre-checked codes on the next open.
                params_.PutStringArray(RETORNO_MENSAGEM_PARA, _adaptador.ListaCodigosMarcados.ToArray());

                Intent resultIntent = new Intent();
                resultIntent.PutExtras(params_);
                SetResult(Result.Ok, resultIntent);
                Finish();
            };
        }
    }
}
