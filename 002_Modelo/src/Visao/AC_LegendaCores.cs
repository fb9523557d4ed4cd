/*
 * Shows a color legend whose rows and styling depend on an application kind read from the
 * launching Intent, and for some kinds hands the tapped state code back to the caller. OnCreate
 * runs IniciaActivity, which picks the kind, builds the layout and header, and then loads the
 * rows. CarregaLegendas needs both _listaLegenda and ltv_legenda set first. The rows are loaded
 * into a data table, pruned by profile parameters, filtered by excluded codes from the Intent and
 * bound through Ldx_ListAdapter, whose Customize callback colors each row from the matching state.
 * For client, product and derivation product lists, tapping a row or the clear-filter button
 * finishes the activity with Result.Ok.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Modelo;
using System.Landix;
using Android.Views;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Legenda de Cores", WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_LegendaCores : ACN_Base
    {
        /// <summary>
        /// Input extra holding the integer value of EN_TipoAplicacaoCores that selects the legend.
        /// A missing extra is read as 0 and cast to the enum as is.
        /// </summary>
        public const string INTENT_E_IDF_LEGENDA = "com.landix.flex.AC_LegendaCores.INTENT_E_IDF_LEGENDA";
        /// <summary>
        /// Output extra sent with Result.Ok. It holds either the tapped row's state code, taken
        /// from its Tag, or 0 when LimpaFiltro is used.
        /// </summary>
        public const string INTENT_S_IDF_ESTADO = "com.landix.flex.AC_LegendaCores.INTENT_S_IDF_ESTADO";
        /// <summary>
        /// Input extra holding an int array of CDEST codes to leave out of the list. A null or
        /// empty array adds no exclusions.
        /// </summary>
        public const string INTENT_E_IDF_NAO_EXIBIR = "com.landix.flex.AC_LegendaCores.INTENT_E_IDF_NAO_EXIBIR";

        /// <summary>
        /// List of legend rows; CarregaLegendas sets its adapter and Customize reads that adapter's
        /// table.
        /// </summary>
        private ListView ltv_legenda;
        /// <summary>
        /// Holds the chosen application kind and its states. It is assigned first in
        /// IniciaActivity, and CarregaComponentesVisuais, CarregaLegendas, the click handler and
        /// Customize all read it afterwards.
        /// </summary>
        private MDN_Aplicacao _listaLegenda;


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Runs on every resume, not only after creation, passing no module and no extra
            // argument.
            AtualizaStatusMensagensNaoLidas(EN_Modulos.NENHUM, null);
        }

        //------------------------------------------------

        private void ltv_legenda_Click(object sender, EventArgs e)
        {
            // These are the same three kinds for which Customize attaches this handler and
            // CarregaComponentesVisuais wires the clear-filter button. No other kind returns a
            // result from here.
            if (_listaLegenda.IdfAplicacao == EN_TipoAplicacaoCores.LISTA_CLIENTES_MD1 || _listaLegenda.IdfAplicacao == EN_TipoAplicacaoCores.LISTA_PRODUTOS_MD1 || _listaLegenda.IdfAplicacao == EN_TipoAplicacaoCores.LISTA_PRODUTOS_DRV_MD1)
            {
                Intent intent = new Intent();
                // Reads back the state code that Customize stored in the row's Tag, so the caller
                // gets the EN_EstadoAplicacao value as an int.
                intent.PutExtra(INTENT_S_IDF_ESTADO, (int)((View)sender).Tag);
                SetResult(Result.Ok, intent);
                Finish();
            }
        }

        //------------------------------------------------

        private void IniciaActivity()
        {

            // Casts the extra to the enum. Any value that is not one of the five listed kinds
            // falls to the default case and builds an MDN_Aplicacao for NONE.
            switch ((EN_TipoAplicacaoCores)this.Intent.GetIntExtra(INTENT_E_IDF_LEGENDA, 0))
            {
                case EN_TipoAplicacaoCores.LISTA_CLIENTES_MD1: _listaLegenda = new MDN_Aplicacao(EN_TipoAplicacaoCores.LISTA_CLIENTES_MD1); break;
                case EN_TipoAplicacaoCores.LISTA_PRODUTOS_MD1: _listaLegenda = new MDN_Aplicacao(EN_TipoAplicacaoCores.LISTA_PRODUTOS_MD1); break;
                case EN_TipoAplicacaoCores.LISTA_PESQUISA_PRECOS: _listaLegenda = new MDN_Aplicacao(EN_TipoAplicacaoCores.LISTA_PESQUISA_PRECOS); break;
                case EN_TipoAplicacaoCores.LISTA_PRODUTOS_DRV_MD1: _listaLegenda = new MDN_Aplicacao(EN_TipoAplicacaoCores.LISTA_PRODUTOS_DRV_MD1); break;
                case EN_TipoAplicacaoCores.LISTA_PEDIDOS_APROVACAO: _listaLegenda = new MDN_Aplicacao(EN_TipoAplicacaoCores.LISTA_PEDIDOS_APROVACAO); break;
                default: _listaLegenda = new MDN_Aplicacao(EN_TipoAplicacaoCores.NONE); break;
            }

            // Must run after _listaLegenda is set, because the button wiring depends on the kind.
            // It also sets the layout that the header lookup below and CarregaLegendas rely on.
            CarregaComponentesVisuais();

            GetTextView(Resource.Id.ntvCabTitulo).Text = "Legenda de Cores";

            CarregaLegendas();
        }

        //------------------------------------------------

        private void CarregaComponentesVisuais()
        {
            // Inflates the layout before any FindViewById or Get* lookup, since every lookup below
            // searches this content view.
            this.SetContentView(Resource.Layout.PL_LegendaCores);

            ltv_legenda = FindViewById<ListView>(Resource.Id.ltv_legenda);

            // The clear-filter button works only for the three kinds that return a chosen state.
            // For the others it is set to Gone, so it takes no space in the layout.
            if (_listaLegenda.IdfAplicacao == EN_TipoAplicacaoCores.LISTA_CLIENTES_MD1 || _listaLegenda.IdfAplicacao == EN_TipoAplicacaoCores.LISTA_PRODUTOS_MD1 || _listaLegenda.IdfAplicacao == EN_TipoAplicacaoCores.LISTA_PRODUTOS_DRV_MD1)
            {
                GetButton(Resource.Id.nbtMprLimparFiltro).Click += delegate
                {
                    this.LimpaFiltro();
                };
            }
            else
            {
                GetButton(Resource.Id.nbtMprLimparFiltro).Visibility = Android.Views.ViewStates.Gone;
            }
           
            // The message area is shown for every kind, and its image button opens the messages
            // module with no module and no extra argument.
            GetFrameLayout(Resource.Id.fmgMensagem).Visibility = Android.Views.ViewStates.Visible;

            GetImageButton(Resource.Id.nibMensagem).Click += delegate(Object sender, EventArgs e)
            {
                AbreModuloMensagens(EN_Modulos.NENHUM, null);
            };
            
            // Passes the list view to the base class's AddDisposable registration.
            AddDisposable(ltv_legenda);

        }

        //------------------------------------------------

        private void CarregaLegendas()
        {
            // The do-while below reads CDEST before calling Next for the first time, so it expects
            // the table's cursor to start on a row.
            Ldx_DbDataTable dataTable = _listaLegenda.DataSetCarregaDescricaoLegenda();
            int i;

            // Remove o item de estado caso o perfil nao permita a opcao de validar roteiro
            do
            {
                // CDEST is the state code of the current legend row. Both pruning checks test this
                // value.
                i = dataTable.FieldByName("CDEST").AsInteger;
                // Deleting the current row leaves the cursor where Next moves to the following
                // row, so no row is skipped.
                if (i.Equals((int)EN_EstadoAplicacao.CLIENTE_ATENDIDO_NA_SEQUENCIA_DE_VISITA) && !MDN_GlobalVars.ParametrosPerfil.IdfPermiteConsultaValidaRoteiro)
                {
                    dataTable.Delete();
                }
                else
                {
                    // Rows for the transmitted-order state are dropped when
                    // NumDiasLegendaClientesPedTransmitido is 0 or less. For example, a value of 3
                    // keeps the row, while 0 removes it.
                    i = dataTable.FieldByName("CDEST").AsInteger;
                    if (i.Equals((int)EN_EstadoAplicacao.CLIENTE_PEDIDO_TRANSMITIDO) &&
                        MDN_GlobalVars.ParametrosPerfil.NumDiasLegendaClientesPedTransmitido <= 0) {
                        dataTable.Delete();
                    }
                }
            } while (dataTable.Next());
            // Rewinds the cursor after the pruning pass so that the table is back on its first
            // remaining row before filtering and binding.
            dataTable.First();
            
            // Gera filtro
            String filter = "";
            // Builds a NOT IN clause from the excluded codes. For example, the extra {5, 7}
            // becomes "CDEST NOT IN ('5', '7', " and, after trimming, "CDEST NOT IN ('5', '7') ".
            if (Intent.GetIntArrayExtra(INTENT_E_IDF_NAO_EXIBIR) != null && Intent.GetIntArrayExtra(INTENT_E_IDF_NAO_EXIBIR).Length > 0)
            {
                filter = "CDEST" + " NOT IN (";

                foreach (int id in Intent.GetIntArrayExtra(INTENT_E_IDF_NAO_EXIBIR))
                {
                    filter += "'" + id + "', ";
                }

                // Strips the trailing ", " left by the last pass of the loop so that the closing
                // parenthesis follows the last quoted code.
                filter = filter.Substring(0, filter.Length - 2);
                filter += ")" + " ";
            }
            // Applies whatever the filter string holds after the steps above, including when no
            // codes were excluded.
            dataTable.Filter(filter);     

            // The adapter binds each row's DSEST text to the description TextView and calls
            // Customize for each row to set its colors, icons and click behavior.
            ltv_legenda.Adapter = new Ldx_ListAdapter(this, Resource.Layout.PL_ComponenteListaDeLegenda, dataTable);
            ((Ldx_ListAdapter)ltv_legenda.Adapter).Customize = Customize;
            ((Ldx_ListAdapter)ltv_legenda.Adapter).AddCampoLista("DSEST", Resource.Id.ntvCltStatusCorDescricao, false);
        }

        //------------------------------------------------

        private void AplicaVisualCliente(View view, MDN_AplicacaoEstado estado, bool idfPedido, bool idfNaoVenda, bool idfOrcamento)
        {
            //Encontra componentes visuais
            TextView tvw = view.FindViewById<TextView>(Resource.Id.ntvCltStatusCorDescricao);
            // Paints the indicator with the state's BackCor and the description with its ForeCor.
            // The indicator image is shown only when one of the order, no-sale or quote flags is
            // true.
            ImageView ivw = view.FindViewById<ImageView>(Resource.Id.niwCltStatusCorIndicador);

            // Aplicar cor de fundo do indicador
            view.FindViewById<View>(Resource.Id.nipStatusCor).SetBackgroundColor(estado.BackCor);

            // Aplicar cor do texto de descricao
            tvw.SetTextColor(estado.ForeCor);

            // Controla a visibilidade da mensagem caso seja para exibir pedido total, pedido parcial ou motico de nao venda
            if (idfPedido || idfNaoVenda || idfOrcamento)
            {
                ivw.Visibility = Android.Views.ViewStates.Visible;
            }
            else
            {
                ivw.Visibility = Android.Views.ViewStates.Gone;
            }


            // Aplicar desenho de acordo com informacao de pedido ou orcamento
            if (idfPedido) { tvw.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.iCanPedido, 0, 0, 0); return; }
            // The checks run in order and the first true flag wins. If idfPedido and idfOrcamento
            // were both true, only iCanPedido would be drawn. Customize passes at most one true
            // flag, because each flag compares the same state to a different value.
            if (idfNaoVenda) { tvw.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.iCanX, 0, 0, 0); return; }
            if (idfOrcamento) { tvw.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.iOrcatamentoTotal, 0, 0, 0); return; }
            // When no flag is set, all four compound drawables are cleared, so the description
            // shows no left icon.
            tvw.SetCompoundDrawablesWithIntrinsicBounds(0, 0, 0, 0);
        }

        //------------------------------------------------

        private void AplicaVisualProduto(View view, MDN_AplicacaoEstado estado, bool idfExibeSimilar)
        {
            // Encontra componentes visuais
            TextView tvw = view.FindViewById<TextView>(Resource.Id.ntvCltStatusCorDescricao);
            // Applies the same coloring as for clients. The indicator image is hidden unless
            // idfExibeSimilar is true, in which case it gets the similar-product icon.
            ImageView ivw = view.FindViewById<ImageView>(Resource.Id.niwCltStatusCorIndicador);

            // Aplicar cor de fundo do indicador
            view.FindViewById<View>(Resource.Id.nipStatusCor).SetBackgroundColor(estado.BackCor);

            // Aplicar cor do texto de descricao
            tvw.SetTextColor(estado.ForeCor);

            if (!idfExibeSimilar)
            {
                ivw.Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                ivw.SetImageResource(Resource.Drawable.niCamadaS);
            }
        }

        //------------------------------------------------

        private void AplicaVisualPesquisaPrecos(View view, MDN_AplicacaoEstado estado, bool concorrencia)
        {
            // Encontra componentes visuais

            TextView tvw = view.FindViewById<TextView>(Resource.Id.ntvCltStatusCorDescricao);
            // Applies the same coloring. The indicator image is hidden unless the row is the
            // competition state, in which case it gets the competition icon.
            ImageView ivw = view.FindViewById<ImageView>(Resource.Id.niwCltStatusCorIndicador);

            // Aplicar cor de fundo do indicador
            view.FindViewById<View>(Resource.Id.nipStatusCor).SetBackgroundColor(estado.BackCor);

            // Aplicar cor do texto de descricao
            tvw.SetTextColor(estado.ForeCor);

            if (!concorrencia)
            {
                ivw.Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                ivw.SetImageResource(Resource.Drawable.iCamadaQ);
            }
        }


        //------------------------------------------------

        public void Customize(View view, Ldx_DbDataTable dataTable, int position)
        {
            ((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.Position = position;
            // Customize runs after the position line above has moved the adapter table's cursor to
            // this row. Each branch then scans _listaLegenda.Estados for the state whose code
            // equals the row's CDEST, limited to the codes that branch accepts. The first match
            // styles the row and, in every branch except approval, returns. A CDEST outside a
            // branch's list leaves the row unstyled.
            if (_listaLegenda.IdfAplicacao == EN_TipoAplicacaoCores.LISTA_CLIENTES_MD1)
            {
                foreach (MDN_AplicacaoEstado estado in _listaLegenda.Estados)
                {
                    // Each clause requires both that the row's CDEST equals one listed code and
                    // that the state being scanned is that same code. For example, a row whose
                    // CDEST is CLIENTE_PEDIDO_MD1 matches only the CLIENTE_PEDIDO_MD1 state, and
                    // that state then drives idfPedido to true.
                    if ((((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.CLIENTE_PEDIDO_MD1 && estado.Estado == EN_EstadoAplicacao.CLIENTE_PEDIDO_MD1) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.CLIENTE_ORCAMENTO_MD1 && estado.Estado == EN_EstadoAplicacao.CLIENTE_ORCAMENTO_MD1) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.CLIENTE_MOTIVO_MD1 && estado.Estado == EN_EstadoAplicacao.CLIENTE_MOTIVO_MD1) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.CLIENTE_BLOQUEADO_MD1 && estado.Estado == EN_EstadoAplicacao.CLIENTE_BLOQUEADO_MD1) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.CLIENTE_LIMITE_MD1 && estado.Estado == EN_EstadoAplicacao.CLIENTE_LIMITE_MD1) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.CLIENTE_TITULO_VENCIDO_MD1 && estado.Estado == EN_EstadoAplicacao.CLIENTE_TITULO_VENCIDO_MD1) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.CLIENTE_LIMITE_E_TITULO_VENCIDO_MD1 && estado.Estado == EN_EstadoAplicacao.CLIENTE_LIMITE_E_TITULO_VENCIDO_MD1) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.CLIENTE_RUPTURA_MD1 && estado.Estado == EN_EstadoAplicacao.CLIENTE_RUPTURA_MD1) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.CLIENTE_TOTALMENTEPOSITIVADO_MD1 && estado.Estado == EN_EstadoAplicacao.CLIENTE_TOTALMENTEPOSITIVADO_MD1) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.CLIENTE_PARCIALMENTEPOSITIVADO_MD1 && estado.Estado == EN_EstadoAplicacao.CLIENTE_PARCIALMENTEPOSITIVADO_MD1) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.CLIENTE_NAOPOSITIVADO_MD1 && estado.Estado == EN_EstadoAplicacao.CLIENTE_NAOPOSITIVADO_MD1) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.CLIENTE_COM_PESQUISA && estado.Estado == EN_EstadoAplicacao.CLIENTE_COM_PESQUISA) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.CLIENTE_COM_PESQUISA_RESPONDIDA && estado.Estado == EN_EstadoAplicacao.CLIENTE_COM_PESQUISA_RESPONDIDA) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.PRODUTO_SEMESTOQUE && estado.Estado == EN_EstadoAplicacao.PRODUTO_SEMESTOQUE) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.CLIENTE_ATENDIDO_NA_SEQUENCIA_DE_VISITA && estado.Estado == EN_EstadoAplicacao.CLIENTE_ATENDIDO_NA_SEQUENCIA_DE_VISITA) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.CLIENTE_PEDIDO_TRANSMITIDO && estado.Estado == EN_EstadoAplicacao.CLIENTE_PEDIDO_TRANSMITIDO)
                        )
                    {
                        // These steps make the row tappable and route the tap to
                        // ltv_legenda_Click. The Tag holds the state code that the handler returns
                        // in INTENT_S_IDF_ESTADO.
                        view.Clickable = true;
                        view.Click += new EventHandler(this.ltv_legenda_Click);
                        view.Tag = (int)estado.Estado;
                        // Passes at most one true flag: order when the state is
                        // CLIENTE_PEDIDO_MD1, no-sale when it is CLIENTE_MOTIVO_MD1, and quote
                        // when it is CLIENTE_ORCAMENTO_MD1.
                        AplicaVisualCliente(view, estado, (estado.Estado == EN_EstadoAplicacao.CLIENTE_PEDIDO_MD1), (estado.Estado == EN_EstadoAplicacao.CLIENTE_MOTIVO_MD1), (estado.Estado == EN_EstadoAplicacao.CLIENTE_ORCAMENTO_MD1));
                        return;
                    }
                }
            }
            else if (_listaLegenda.IdfAplicacao == EN_TipoAplicacaoCores.LISTA_PRODUTOS_MD1)
            {
                foreach (MDN_AplicacaoEstado estado in _listaLegenda.Estados)
                {
                    // Product list rows accept the product codes listed here. A matching row
                    // becomes tappable and returns its code the same way as client rows.
                    if ((((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.PRODUTO_PROMOCAO_MD1 && estado.Estado == EN_EstadoAplicacao.PRODUTO_PROMOCAO_MD1) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.PRODUTO_PROMOCAO_CLIENTE_MD1 && estado.Estado == EN_EstadoAplicacao.PRODUTO_PROMOCAO_CLIENTE_MD1) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.PRODUTO_DESC_QUANTIDADE_MD1 && estado.Estado == EN_EstadoAplicacao.PRODUTO_DESC_QUANTIDADE_MD1) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.PRODUTO_VENDIDO_MD1 && estado.Estado == EN_EstadoAplicacao.PRODUTO_VENDIDO_MD1) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.PRODUTO_TEM_POLITICA_COMERCIAL && estado.Estado == EN_EstadoAplicacao.PRODUTO_TEM_POLITICA_COMERCIAL) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.PRODUTO_RESTRITIVO_DA_POLITICA_COMERCIAL && estado.Estado == EN_EstadoAplicacao.PRODUTO_RESTRITIVO_DA_POLITICA_COMERCIAL) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.PRODUTO_GERA_BRINDE && estado.Estado == EN_EstadoAplicacao.PRODUTO_GERA_BRINDE) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.PRODUTO_POSITIVADO && estado.Estado == EN_EstadoAplicacao.PRODUTO_POSITIVADO) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.PRODUTO_NAOPOSITIVADO && estado.Estado == EN_EstadoAplicacao.PRODUTO_NAOPOSITIVADO) || 
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.PRODUTO_SEMESTOQUE && estado.Estado == EN_EstadoAplicacao.PRODUTO_SEMESTOQUE) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.PRODUTO_EM_OFERTA && estado.Estado == EN_EstadoAplicacao.PRODUTO_EM_OFERTA) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.PRODUTO_POSITIVADO_CLIENTE && estado.Estado == EN_EstadoAplicacao.PRODUTO_POSITIVADO_CLIENTE) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.PRODUTO_COM_SIMILAR && estado.Estado == EN_EstadoAplicacao.PRODUTO_COM_SIMILAR) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.PRODUTO_CAMPANHA_DESCONTO && estado.Estado == EN_EstadoAplicacao.PRODUTO_CAMPANHA_DESCONTO) ||
						(((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.PRODUTO_ESTOQUE_BAIXO && estado.Estado == EN_EstadoAplicacao.PRODUTO_ESTOQUE_BAIXO) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.PRODUTO_PRECO_FIXO && estado.Estado == EN_EstadoAplicacao.PRODUTO_PRECO_FIXO))
                    {
                        view.Clickable = true;
                        view.Click += new EventHandler(this.ltv_legenda_Click);
                        view.Tag = (int)estado.Estado;
                        // Among the product states, only PRODUTO_COM_SIMILAR turns on the
                        // indicator image.
                        AplicaVisualProduto(view, estado, (estado.Estado == EN_EstadoAplicacao.PRODUTO_COM_SIMILAR));
                        return;
                    }
                }
            }
            else if (_listaLegenda.IdfAplicacao == EN_TipoAplicacaoCores.LISTA_PESQUISA_PRECOS)
            {
                foreach (MDN_AplicacaoEstado estado in _listaLegenda.Estados)
                {
                    // Price search rows get colors and, for the competition state, an icon. No
                    // click handler or Tag is set, so tapping them returns nothing.
                    if ((((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.ITEM_PESQUISADO && estado.Estado == EN_EstadoAplicacao.ITEM_PESQUISADO) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.ITEM_CONCORRENCIA && estado.Estado == EN_EstadoAplicacao.ITEM_CONCORRENCIA))
                    {
                        AplicaVisualPesquisaPrecos(view, estado, (estado.Estado == EN_EstadoAplicacao.ITEM_CONCORRENCIA));
                        return;
                    }
                }
            }
            else if (_listaLegenda.IdfAplicacao == EN_TipoAplicacaoCores.LISTA_PRODUTOS_DRV_MD1)
            {
                foreach (MDN_AplicacaoEstado estado in _listaLegenda.Estados)
                {
                    // Derivation product rows accept these five codes. Only
                    // PRODUTO_COM_SIMILAR_MD1 shows the similar icon.
                    if ((((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.PRODUTO_POSITIVADO_MD1 && estado.Estado == EN_EstadoAplicacao.PRODUTO_POSITIVADO_MD1) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.PRODUTO_NAOPOSITIVADO_MD1 && estado.Estado == EN_EstadoAplicacao.PRODUTO_NAOPOSITIVADO_MD1) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.PRODUTO_DERIVACAO_CAMPANHA_DESCONTO && estado.Estado == EN_EstadoAplicacao.PRODUTO_DERIVACAO_CAMPANHA_DESCONTO) ||
						(((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.PRODUTO_DERIVACAO_ESTOQUE_BAIXO && estado.Estado == EN_EstadoAplicacao.PRODUTO_DERIVACAO_ESTOQUE_BAIXO) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.PRODUTO_COM_SIMILAR_MD1 && estado.Estado == EN_EstadoAplicacao.PRODUTO_COM_SIMILAR_MD1))
                    {
                        view.Clickable = true;
                        view.Click += new EventHandler(this.ltv_legenda_Click);
                        view.Tag = (int)estado.Estado;
                        AplicaVisualProduto(view, estado, (estado.Estado == EN_EstadoAplicacao.PRODUTO_COM_SIMILAR_MD1));
                        return;
                    }
                }
            }
            else if (_listaLegenda.IdfAplicacao == EN_TipoAplicacaoCores.LISTA_PEDIDOS_APROVACAO)
            {

                // Approval rows are marked not clickable and get no Tag. There is no return after
                // a match, so the scan goes on through the rest of the states.
                foreach (MDN_AplicacaoEstado estado in _listaLegenda.Estados)
                {
                    if ((((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.APROVACAO_EXCEDIDO_PEDIDO && estado.Estado == EN_EstadoAplicacao.APROVACAO_EXCEDIDO_PEDIDO) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.APROVACAO_EXCEDIDO_PE_PEDIDO && estado.Estado == EN_EstadoAplicacao.APROVACAO_EXCEDIDO_PE_PEDIDO) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.APROVACAO_SEM_ALCADA && estado.Estado == EN_EstadoAplicacao.APROVACAO_SEM_ALCADA) ||
                        (((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger == (int)EN_EstadoAplicacao.APROVACAO_EXCEDIDO_AMBOS && estado.Estado == EN_EstadoAplicacao.APROVACAO_EXCEDIDO_AMBOS))
                    {
                        view.Clickable = false;
                        AplicaVisualProduto(view, estado, (estado.Estado == EN_EstadoAplicacao.PRODUTO_COM_SIMILAR_MD1));
                    }
                }
   
            }
        }

        /// <summary>
        /// Finishes with Result.Ok and 0 in INTENT_S_IDF_ESTADO instead of a state code. It uses
        /// the same extra that a row tap sets.
        /// </summary>
        private void LimpaFiltro()
        {
            Intent intent = new Intent();
            intent.PutExtra(INTENT_S_IDF_ESTADO, 0);
            SetResult(Result.Ok, intent);
            Finish();
        }

    }
}
