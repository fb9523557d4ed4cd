/*
 * Lets the user pick a discount campaign for an order and sends the chosen campaign code back to
 * the calling activity. OnCreate reads the order, client and product codes from the intent and
 * fills the header. It then loads the campaign list through AST_Generica, whose work method lists
 * the client's campaigns and, when a product was given, also runs a second query for closed
 * campaigns involving that product. Customize puts each row's campaign code in the Tag of the row
 * and of its info button, so the click handlers read the code from the sender. Tapping a row asks
 * for confirmation, ValidaGravar checks the campaign against the order, and Participar returns it
 * with Result.Ok.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using System.Landix;
using Android.Views;

using Modelo;
using Android.Graphics;
using Java.Lang;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Campanhas de Desconto", WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden)]
    public class AC_CampanhaDesconto : ACN_Base
    {
        #region Objetos Visuais
        private ListView ltv_campanhas;
        #endregion

        #region Variáveis Auxiliares
        /// <summary>
        /// Extras named INTENT_E_ are read from the starting intent in IniciaActivity;
        /// INTENT_S_COD_CAMP is the extra Participar puts on the result intent for the caller.
        /// </summary>
        public const string INTENT_E_COD_CLIENTE = "com.landix.flex.AC_CampanhaDesconto.INTENT_E_COD_CLIENTE";
        public const string INTENT_E_COD_PROD = "com.landix.flex.AC_CampanhaDesconto.INTENT_E_COD_PROD";
        public const string INTENT_E_COD_DRV = "com.landix.flex.AC_CampanhaDesconto.INTENT_E_COD_DRV";
        public const string INTENT_E_COD_PED = "com.landix.flex.AC_CampanhaDesconto.INTENT_E_COD_PED";
        public const string INTENT_S_COD_CAMP = "com.landix.flex.AC_CampanhaDesconto.INTENT_S_COD_CAMP";

        /// <summary>
        /// Static, so one order object is shared by every instance of this activity and is replaced
        /// each time IniciaActivity runs.
        /// </summary>
        private static MD_PedidoMD1 _pedido;
        private MD_Cliente _clienteControle;
        private MD_Produto _produtoControle;
        #endregion
        #region Acesso a Banco de Dados

        #endregion


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        #region Eventos de Componentes Visuais
        /// <summary>
        /// The Tag read here is the campaign code set in Customize; Participar runs only from the
        /// confirm callback, so declining the dialog changes nothing.
        /// </summary>
        private void ltv_campanhas_ItemClick(object sender, EventArgs args)
        {
            Ldx_AlertDialog.Confirmar("Deseja realmente participar da campanha " + ((View)sender).Tag.ToString() + "?", this,
                (b, c) =>
                {
                    Participar(((View)sender).Tag.ToString());
                });
        }

        /// <summary>
        /// Leaving goes through a confirmation: base.OnBackPressed runs only inside the confirm
        /// callback, so declining keeps the activity open.
        /// </summary>
        public override void OnBackPressed()
        {
            Ldx_AlertDialog.Confirmar("Deseja sair da campanha de desconto?", this, (b, c) => { base.OnBackPressed(); }, null, false);
        }

        /// <summary>
        /// Relies on _clienteControle having been built in OnCreate, which Android runs before
        /// OnResume.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            AtualizaStatusMensagensNaoLidas(EN_Modulos.NENHUM, _clienteControle.Codigo);
        }

        private void ibt_visualizarCampanha_Click(object sender, EventArgs e)
        {
            AbreInfosCampanha(((ImageButton)sender).Tag.ToString());
        }
        #endregion

        #region Visão
        private void IniciaActivity()
        {
            // Order, client and product are rebuilt from the intent extras; the product is built
            // from both the product code and the INTENT_E_COD_DRV value.
            _pedido          = new MD_PedidoMD1(Intent.GetStringExtra(INTENT_E_COD_PED), "TMVSCAB");
            _clienteControle = new MD_Cliente(Intent.GetStringExtra(INTENT_E_COD_CLIENTE));
            _produtoControle = new MD_Produto(Intent.GetStringExtra(INTENT_E_COD_PROD), Intent.GetStringExtra(INTENT_E_COD_DRV));

            CarregaComponentesVisuais();
            // With an unloaded client the method stops here, so the header text, message button
            // and campaign list are never set up, and CancelaAbertura runs from the alert's
            // callback.
            if (_clienteControle.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do cliente selecionado!", this, (b, c) => { CancelaAbertura(); }, false);
                return;
            }

            GetTextView(Resource.Id.tv_header).Text       = "Campanhas de Desconto";
            GetTextView(Resource.Id.tv_cod_razao).Text    = _clienteControle.RazaoSocial;

            GetImageButton(Resource.Id.ibt_mensagens_header).Click +=
                (b, c) =>
                {
                    AbreModuloMensagens(EN_Modulos.NENHUM, _clienteControle.Codigo);
            };

            CarregaListaCampanhas();
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.COM_CampanhaDesconto);

            GetFrameLayout(Resource.Id.frl_botoes_header).Visibility = ViewStates.Visible;

            ltv_campanhas = FindViewById<ListView>(Resource.Id.ltv_campanhas);

            AddDisposable(ltv_campanhas);
        }

        private void CarregaListaCampanhas()
        {
            // The three Execute arguments reach the object[] overload of CarregaListaCampanhas as
            // param[0], param[1] and param[2] in this order; MetodoExecucao binds to that overload
            // by its delegate signature, and PosCarregaListaCampanhas receives the table it
            // returns.
            new AST_Generica() { Context = this, ExibeProgressDialog = true, MetodoExecucao = CarregaListaCampanhas, OnPosPostExecute = PosCarregaListaCampanhas }.Execute(_pedido.Codigo,
                                                                                                                                                                              _pedido.Cliente,
                                                                                                                                                                              _produtoControle);

        }

        private object CarregaListaCampanhas(object[] param)
        {
            string codPedido = (string)param[0];
            MD_Cliente cliente = (MD_Cliente)param[1];
            MD_Produto produto = (MD_Produto)param[2];

            // An empty product is passed as null and the closed-campaign query below is skipped,
            // so the result then comes from this single query.
            Ldx_DbDataTable dataTable = MD_CampanhaDesconto.ListaCampanhasDesconto(cliente, produto.IsEmpty ? null : produto);

            // dataTable goes by ref, so this call, which also takes the order code, may change or
            // replace the table returned below.
            if (!produto.IsEmpty)
                MD_CampanhaDesconto.ListaCampanhasDescontoFechadasQueOProdutoParticipa(ref dataTable, codPedido, produto);

            return dataTable;
        }

        private void PosCarregaListaCampanhas(int id, object result)
        {
            Ldx_DbDataTable dataTable = (Ldx_DbDataTable)result;

            // The alert does not end the method: the adapter is still set below, and
            // CancelaAbertura runs from the alert's callback.
            if (dataTable.IsEmpty)
                Ldx_AlertDialog.Alerta("Não existe nenhuma campanha disponível para o cliente!", this, (b, c) => { CancelaAbertura(); }, false);

            ltv_campanhas.Adapter = new Ldx_ListAdapter(this, Resource.Layout.COM_CampanhaDescontoItem, dataTable);

            ((Ldx_ListAdapter)ltv_campanhas.Adapter).AddCampoLista("CDCAMP", Resource.Id.tv_cod_camp, false);
            ((Ldx_ListAdapter)ltv_campanhas.Adapter).AddCampoLista("NMCAMP", Resource.Id.tv_nome_camp, false);

            ((Ldx_ListAdapter)ltv_campanhas.Adapter).Customize = Customize;
        }

        private void Customize(View view, Ldx_DbDataTable dataTable, int position)
        {
            // The adapter passes the row index; moving the table's cursor there makes FieldByName
            // read this row's CDCAMP.
            dataTable.Position = position;

            view.Tag = dataTable.FieldByName("CDCAMP").AsString;

            // Removing before adding keeps a single subscription when Customize runs again for the
            // same view object, so one tap raises one confirmation dialog; the info button below
            // follows the same pattern.
            view.Click -= ltv_campanhas_ItemClick;
            view.Click += ltv_campanhas_ItemClick;

            view.FindViewById<ImageButton>(Resource.Id.ibt_informacoes).Tag = dataTable.FieldByName("CDCAMP").AsString;
            view.FindViewById<ImageButton>(Resource.Id.ibt_informacoes).Click -= ibt_visualizarCampanha_Click;
            view.FindViewById<ImageButton>(Resource.Id.ibt_informacoes).Click += ibt_visualizarCampanha_Click;
        }
        #endregion

        #region Métodos Auxiliares
        private void AbreInfosCampanha(string campanha)
        {
            // Locate moves the adapter table's cursor to the row whose CDCAMP matches the tapped
            // code, so the FieldByName calls below read that campaign's name, dates and
            // description.
            Ldx_AlertDialog add_ldx;

            ((Ldx_ListAdapter)ltv_campanhas.Adapter).DataTable.Locate("CDCAMP = '" + campanha + "' ");

            add_ldx = new Ldx_AlertDialog(this);
            add_ldx.PreparaLayoutPropriedadeValor(_clienteControle.RazaoSocial + " ", 0);
            add_ldx.AddPropriedadeValor("Código", ((Ldx_ListAdapter)ltv_campanhas.Adapter).DataTable.FieldByName("CDCAMP").AsString);
            add_ldx.AddPropriedadeValor("Nome", ((Ldx_ListAdapter)ltv_campanhas.Adapter).DataTable.FieldByName("NMCAMP").AsString);
            add_ldx.AddPropriedadeValor("Data de início", ((Ldx_ListAdapter)ltv_campanhas.Adapter).DataTable.FieldByName("DTINI").AsDateTime.ToString("dd/MM/yyyy"));
            add_ldx.AddPropriedadeValor("Data de fim", ((Ldx_ListAdapter)ltv_campanhas.Adapter).DataTable.FieldByName("DTFIM").AsDateTime.ToString("dd/MM/yyyy"));
            add_ldx.AddPropriedadeValor("Descrição detalhada", MDN_GlobalVars.SubstituiVazio(((Ldx_ListAdapter)ltv_campanhas.Adapter).DataTable.FieldByName("DSDTCA").AsString, "-"));
            add_ldx.Show();
        }

        /// <summary>
        /// Sets the order up with the chosen campaign, then rejects it if the campaign did not load
        /// or if it conflicts with one already applied; returns true only when both checks pass.
        /// </summary>
        public bool ValidaGravar(string campanha)
        {
            _pedido.SetaAmbienteCampanhaDesconto(campanha);

            if(_pedido.CampanhaDesconto == null || _pedido.CampanhaDesconto.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Campanha selecionada não e válida!", this);
                return false;
            }

            // The conflict check counts only when PossuiItemNegociadoCampanha is false; if the
            // order already has an item negotiated in a campaign, the campaign is accepted without
            // it.
            if (!_pedido.PossuiItemNegociadoCampanha() && _pedido.ExisteConflitoEntreCampanhas())
            {
                // On conflict, SetaAmbientePedido is called from the alert callback, after the
                // campaign set-up done by SetaAmbienteCampanhaDesconto above.
                Ldx_AlertDialog.Alerta("Conflito entre campanhas de desconto! Já foi aplicada uma campanha de desconto que conflita com esta. Não é possível aplicar esta campanha de desconto neste pedido!", this, (b, c) => { _pedido.SetaAmbientePedido(); });
                return false;
            }
            
            return true;
        }

        private void Participar(string campanha)
        {
            if (ValidaGravar(campanha))
            {
                Intent intent = new Intent();

                intent.PutExtra(INTENT_S_COD_CAMP, campanha);

                // The caller reads the campaign code from INTENT_S_COD_CAMP on a Result.Ok result;
                // when validation fails nothing is returned and the screen stays open.
                SetResult(Result.Ok, intent);

                Finish();
            }
        }
        #endregion
    }
}
