/*
 * Lets the user pick a commercial policy for an order. Policies are listed for the order's team,
 * the client, the payment condition and the product, all given by intent extras. Tapping a row
 * asks for confirmation, then ValidaGravar applies the policy to the shared order model and checks
 * it. On success the policy code is returned through INTENT_S_COD_POCO with an OK result and the
 * activity finishes. A long press shows the row's details in a dialog, and back only leaves after
 * a confirmation.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Modelo;
using System.Landix;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Política Comercial", WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateAlwaysHidden, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_PoliticaComercial : ACN_Base 
    {
        public const string INTENT_E_COD_CLIENTE = "com.landix.flex.AC_PoliticaComercial.INTENT_E_COD_CLIENTE";
        public const string INTENT_E_COD_CND_PGTO = "com.landix.flex.AC_PoliticaComercial.INTENT_E_COD_CND_PGTO";
        public const string INTENT_E_COD_PROD = "com.landix.flex.AC_PoliticaComercial.INTENT_E_COD_PROD";
        public const string INTENT_E_COD_DRV = "com.landix.flex.AC_PoliticaComercial.INTENT_E_COD_DRV";
        public const string INTENT_E_COD_PED = "com.landix.flex.AC_PoliticaComercial.INTENT_E_COD_PED";
        /// <summary>
        /// Result extra that holds the chosen CDPOCO when the result is OK.
        /// </summary>
        public const string INTENT_S_COD_POCO = "com.landix.flex.AC_PoliticaComercial.INTENT_S_COD_POCO";

        private ListView ltv_politicas;
        /// <summary>
        /// Static, so it is shared by every instance of this activity. It is replaced on each
        /// IniciaActivity, and ValidaGravar changes its policy state.
        /// </summary>
        private static MD_PedidoMD1 _pedido;
        private MD_Cliente _clienteControle;
        private MD_CondicaoPagamento _cndPgtoControle;
        private MD_Produto _produtoControle;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        private void ltv_politicas_ItemClick(Object sender, AdapterView.ItemClickEventArgs args)
        {
            // CDPOCO is read at the tapped position twice: once for the question, and again inside
            // the callback that only runs when the user confirms.
            Ldx_AlertDialog.Confirmar("Deseja realmente participar da política " + ((Ldx_ListAdapter)ltv_politicas.Adapter).GetColumnValue(args.Position, "CDPOCO") + "?", this, delegate(Object b, EventArgs c)
                { Participar(((Ldx_ListAdapter)ltv_politicas.Adapter).GetColumnValue(args.Position, "CDPOCO")); });
        }

        private void ltv_politicas_LongClick(Object sender, AdapterView.ItemLongClickEventArgs args)
        {
            AbreInfosPolitica(args.Position);
        }

        public override void OnBackPressed()
        {
            // No result is set on this path, so under Android's default the caller receives a
            // cancelled result.
            Ldx_AlertDialog.Confirmar("Deseja sair da politica comercial?", this, delegate { base.OnBackPressed(); }, null, false);
        }

        protected override void OnResume()
        {
            base.OnResume();
            AtualizaStatusMensagensNaoLidas(EN_Modulos.NENHUM, _clienteControle.Codigo);
        }

        private void IniciaActivity()
        {
            CarregaComponentesVisuais();

            // All four models are built from the extras before any check, and only the client's
            // emptiness is tested afterwards.
            _pedido = new MD_PedidoMD1(Intent.GetStringExtra(INTENT_E_COD_PED), "TMVSCAB");
            _clienteControle = new MD_Cliente(Intent.GetStringExtra(INTENT_E_COD_CLIENTE));
            _cndPgtoControle = new MD_CondicaoPagamento(Intent.GetStringExtra(INTENT_E_COD_CND_PGTO));
            _produtoControle = new MD_Produto(Intent.GetStringExtra(INTENT_E_COD_PROD), (Intent.GetStringExtra(INTENT_E_COD_DRV)));

            // The return skips the titles and the list. CancelaAbertura runs when the alert is
            // dismissed.
            if (_clienteControle.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do cliente selecionado!", this,
                    delegate { CancelaAbertura(); });
                return;
            }

            GetTextView(Resource.Id.txv_toptitulo1).Text = "Política Comercial";
            GetTextView(Resource.Id.txv_toptitulo2).Text = _clienteControle.RazaoSocial;
            GetImageButton(Resource.Id.ibt_topbtnmsg).Click += delegate { AbreModuloMensagens(EN_Modulos.NENHUM, _clienteControle.Codigo); };

            CarregaListaPoliticas();
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.AC_PoliticaComercial);
            GetFrameLayout(Resource.Id.flm_topbtnmsg).Visibility = ViewStates.Visible;
            ltv_politicas = FindViewById<ListView>(Resource.Id.ltv_politicacomercial_lista);
            ltv_politicas.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(ltv_politicas_ItemClick);
            ltv_politicas.ItemLongClick += new EventHandler<AdapterView.ItemLongClickEventArgs>(ltv_politicas_LongClick);
            AddDisposable(ltv_politicas);
        }

        private void CarregaListaPoliticas()
        {
            // The query receives the order's team code, the client and payment condition codes,
            // and the whole product model.
            Ldx_DbDataTable dt = MD_PoliticaComercial.ListaPoliticasComerciais(_pedido.Equipe.Codigo, _clienteControle.Codigo, _cndPgtoControle.Codigo, _produtoControle);
            // An empty result only raises the alert. The empty adapter is still bound below, and
            // the opening is cancelled when the alert is dismissed.
            if (dt.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não existe política comercial disponível!", this,
                    delegate { CancelaAbertura(); });
            }

            ltv_politicas.Adapter = new Ldx_ListAdapter(this, Resource.Layout.lila_politicacomercial, dt);
            ((Ldx_ListAdapter)ltv_politicas.Adapter).AddCampoLista("CDPOCO", Resource.Id.txv_politicacomercial_codigo, false);
            ((Ldx_ListAdapter)ltv_politicas.Adapter).AddCampoLista("DSPOCO", Resource.Id.txv_politicacomercial_descricao, false);
            ((Ldx_ListAdapter)ltv_politicas.Adapter).AddCampoLista("IDTPPC", Resource.Id.txv_politicacomercial_tipo, false);
        }

        private void AbreInfosPolitica(int position)
        {
            ((Ldx_ListAdapter)ltv_politicas.Adapter).DataTable.Position = position;

            Ldx_AlertDialog ald = new Ldx_AlertDialog(this);

            ald.PreparaLayoutPropriedadeValor(_clienteControle.RazaoSocial + " ");

            ald.AddPropriedadeValor("Código", ((Ldx_ListAdapter)ltv_politicas.Adapter).DataTable.FieldByName("CDPOCO").AsString);
            ald.AddPropriedadeValor("Descrição", ((Ldx_ListAdapter)ltv_politicas.Adapter).DataTable.FieldByName("DSPOCO").AsString);
            ald.AddPropriedadeValor("Tipo", ((Ldx_ListAdapter)ltv_politicas.Adapter).DataTable.FieldByName("IDTPPC").AsString);
            // Both dates are shown as day/month/year. For example, the first of March 2024 is
            // shown as 01/03/2024.
            ald.AddPropriedadeValor("Data de início", ((Ldx_ListAdapter)ltv_politicas.Adapter).DataTable.FieldByName("DTINI").AsDateTime.ToString("dd/MM/yyyy"));
            ald.AddPropriedadeValor("Data de fim", ((Ldx_ListAdapter)ltv_politicas.Adapter).DataTable.FieldByName("DTFIM").AsDateTime.ToString("dd/MM/yyyy"));
            ald.AddPropriedadeValor("Descrição detalhada", MDN_GlobalVars.SubstituiVazio(((Ldx_ListAdapter)ltv_politicas.Adapter).DataTable.FieldByName("DSPCDT").AsString, "-"));
            
            ald.Show();
        }

        /// <summary>
        /// Applies the given policy to the order before checking it, so a policy that passes stays
        /// applied when Participar returns it. If a non-BRINDE policy fails the conflict check,
        /// SetaAmbientePedido is called before returning false.
        /// </summary>
        public bool ValidaGravar(String politica)
        {
            _pedido.SetaAmbientePoliticaComercial(politica);

            // The null test comes first, so IsEmpty is never read on a null policy.
            if ((_pedido.PoliticaComercial == null) || (_pedido.PoliticaComercial.IsEmpty))
            {
                Ldx_AlertDialog.Alerta("Política selecionada não e válida!", this);
                return false;
            }

            // Short-circuit: ExisteConflitoEntrePoliticas is only called for non-BRINDE types, so
            // a BRINDE policy passes even if a conflict exists.
            if ((_pedido.PoliticaComercial.IdfTpPoliticaComercial != EN_IdfTipoPoliticaComercial.BRINDE) && _pedido.ExisteConflitoEntrePoliticas())
            {
                Ldx_AlertDialog.Alerta("Conflito entre políticas comerciais! Já foi aplicada uma política comercial que conflita com esta. Não é possível aplicar esta política comercial neste pedido!", this);
                _pedido.SetaAmbientePedido();
                return false;
            }

            return true;
        }

        /// <summary>
        /// On failure the alert has already been shown and the activity stays open, so the user can
        /// pick another policy.
        /// </summary>
        private void Participar(String politica)
        {
            if (ValidaGravar(politica))
            {
                var data = new Intent();
                data.PutExtra(INTENT_S_COD_POCO, politica);
                SetResult(Result.Ok, data);
                Finish();
            }
        }
    }
}
