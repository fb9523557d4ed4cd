/*
 * Edits one product line of a sales order on an Android screen. A background load builds the
 * MD_PedidoItemMD1 model, then the price, tax, stock and campaign fields are shown or hidden
 * according to global and profile parameters. The price, unit price, discount, quantity, unit,
 * derivation, price table and payment condition fields are kept in step with the model. The shared
 * flag _lockChange stops the text and selection handlers from re-entering while code writes into
 * those fields. Saving goes ConfirmaItem → AST_ValidaNegociacaoItem, which runs in the background
 * and pauses for dialogs → OnPosPostExecuteAsyncTask → GravaItem or a related screen, whose answer
 * comes back through ProcessaActivityResult. Exit paths return an intent with product, condition,
 * negotiated quantity, gift flag, policy, campaign and filter values.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;
using Modelo;
using Persistencia;
using System.Landix;
using Android.Text;
using Android.Util;
using Android.Graphics;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// The activity handles orientation, keyboard and screen-size changes itself, so the platform
    /// does not recreate it and the loaded _itemControle and field state survive those events. The
    /// soft keyboard stays hidden on entry, the layout resizes around it, and the screen is fixed
    /// to portrait.
    /// </summary>
    [Activity(Label = "Item de Pedido", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.Keyboard | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class AC_PedidoItemMD1 : Visao.ACN_Base
    {
        /// <summary>
        /// The keys read here with Intent.GetStringExtra or GetBooleanExtra (order, product,
        /// description, last-sales flag, policy, campaign, balances) come from the launching
        /// screen. The keys written with PutExtra go back in the result intent built by
        /// OnBackPressed, FinalizaGravaItem, FinalizaDeletaItem, AbreListaProdutos and the
        /// division-result branch.
        /// </summary>
        public const string INTENT_ES_COD_PRODUTO = "com.landix.flex.AC_PedidoItemMD1.INTENT_ES_COD_PRODUTO";
        public const string INTENT_ES_COD_COND_PGTO = "com.landix.flex.AC_PedidoItemMD1.INTENT_ES_COD_COND_PGTO";
        public const string INTENT_E_COD_PEDIDO = "com.landix.flex.AC_PedidoItemMD1.INTENT_E_COD_PEDIDO";
        public const string INTENT_E_DESC_PRODUTO = "com.landix.flex.AC_PedidoItemMD1.INTENT_E_DESC_PRODUTO";
        public const string INTENT_E_ULTIMAS_VENDAS = "com.landix.flex.AC_PedidoItemMD1.INTENT_E_ULTIMAS_VENDAS";
        /// <summary>
        /// Negotiated quantity goes back as a float because it is put with the float overload of
        /// PutExtra.
        /// </summary>
        public const string INTENT_S_QTD_NEGOCIADA = "com.landix.flex.AC_PedidoItemMD1.INTENT_S_QTD_NEGOCIADA";
        public const string INTENT_S_ATUALIZOU_BRINDE = "com.landix.flex.AC_PedidoItemMD1.INTENT_S_ATUALIZOU_BRINDE";
        public const string INTENT_ES_COD_POCO = "com.landix.flex.AC_PedidoItemMD1.INTENT_ES_COD_POCO";
        public const string INTENT_ES_COD_CAMP = "com.landix.flex.AC_PedidoItemMD1.INTENT_ES_COD_CAMP";
        /// <summary>
        /// Both balance keys are shown as received text and are not recalculated here. In per-order
        /// mode the PREVISTO value fills the total balance label.
        /// </summary>
        public const string INTENT_E_SAL_DEB_CRED_PREVISTO = "com.landix.flex.AC_PedidoItemMD1.INTENT_E_SAL_DEB_CRED_PREVISTO";
        public const string INTENT_E_SAL_DEB_CRED_OFICIAL = "com.landix.flex.AC_PedidoItemMD1.INTENT_E_SAL_DEB_CRED_OFICIAL";
        public const string INTENT_ES_COD_ELEM_CAMP = "com.landix.flex.AC_PedidoItemMD1.INTENT_ES_COD_ELEM_CAMP";
        public const string INTENT_S_FILTRA = "com.landix.flex.AC_PedidoItemMD1.INTENT_S_FILTRA";


        /// <summary>
        /// The view fields are bound once in CarregaComponentesVisuais and registered with
        /// AddDisposable there.
        /// </summary>
        private ImageButton ibt_informacoes;
        private ImageButton ibt_imgProduto;
        private ImageButton ibt_gravar;
        private ImageButton ibt_remover;
        private ImageButton ibt_mais;
        private ImageButton ibt_menos;
        private ImageButton ibt_descCascata;
        private ImageButton ibt_divQtdNegociada;

        /// <summary>
        /// The four COB_Spinner fields are bound to data tables through ConfigureSpinner, with
        /// display and value columns set separately.
        /// </summary>
        private COB_Spinner spn_unidade;
        private COB_Spinner spn_derivacao;
        private COB_Spinner spn_tabelaPrecos;
        private COB_Spinner spn_condicaoPagamento;
        private EditText edt_vlrVenda;
        private EditText edt_vlrUnitario;
        private EditText edt_desconto;
        private EditText edt_quantidade;

        /// <summary>
        /// These are read-only labels refreshed after each recalculation; the four inc/dec buttons
        /// below only get click handlers when IdfIncDecPedido is on.
        /// </summary>
        private TextView txv_vlrIPI;
        private TextView txv_vlrST;
        private TextView txv_despAcessoria;
        private TextView txv_valorFrete;
        private TextView txv_subtotal;
        private TextView txv_vlrUnitario;
        private TextView txv_vlrTabela;
        private TextView txv_vlrSemST;
        private ImageButton ibt_incVlrVenda;
        private ImageButton ibt_decVlrVenda;
        private ImageButton ibt_incDesconto;
        private ImageButton ibt_decDesconto;
        private TextView txv_percMargemBruta;
        private TextView txv_vlrPrecoMedio;

        /// <summary>
        /// The model being negotiated. It is replaced as a whole when the derivation changes or
        /// when AST_InicializaItem finishes, so handlers read the field each time instead of
        /// keeping a copy.
        /// </summary>
        private MD_PedidoItemMD1 _itemControle;
        /// <summary>
        /// The step for the + and − quantity buttons. It is 1 unless minimum grouping applies; then
        /// it is the absolute AgrupMinimo or AgrupComplementar, set in CarregaCamposNegociacao and
        /// AlteraIncrementoAgrupamentoProduto.
        /// </summary>
        private decimal _qtdeIncremento = 1;
        /// <summary>
        /// Re-entrancy guard. Setting an EditText's Text raises TextChanged at once, and selecting
        /// a spinner value raises ItemSelected. Without this flag, AtualizaDesconto writing
        /// edt_vlrVenda would run AtualizaValorVenda, which writes edt_desconto back, and the
        /// handlers would chain.
        /// </summary>
        private bool _lockChange;
        /// <summary>
        /// Read once from the launching intent. It is passed into every MD_PedidoItemMD1 built here
        /// and to the product details screen.
        /// </summary>
        private bool _ultimasVendasCliente;
        /// <summary>
        /// Set from each validation result, or to true when removing the item also deletes its gift
        /// line. It is sent back to the caller under INTENT_S_ATUALIZOU_BRINDE.
        /// </summary>
        private bool _atualizouBrinde;
        /// <summary>
        /// Holds the quantity typed before the item is reloaded through the policy or campaign
        /// screens. After the reload the text is restored only when it differs from the default
        /// "1".
        /// </summary>
        private string _ultimaQtdDigitada = "1";
        /// <summary>
        /// The derivation table bound to spn_derivacao; Finish disposes it when it is set.
        /// </summary>
        private Ldx_DbDataTable _DTDERIV = null;
        private decimal _descMaximoElemento;
        /// <summary>
        /// Set by FinalizaGravaItem when a save leaves the screen open because quantity division is
        /// available. OnBackPressed uses it to decide between Ok and Canceled.
        /// </summary>
        private bool gravouItem;
        /// <summary>
        /// The catalog "desired" entry. It stays empty unless CarregaDadosItemSelecionado loads it
        /// for a new item; when filled, its unit and quantity take priority over the model's in the
        /// unit spinner and quantity field.
        /// </summary>
        private MDN_CatalogoItem _itemDesejado = new MDN_CatalogoItem();
        /// <summary>
        /// The value returned under INTENT_S_FILTRA by the result-building paths. AbreListaProdutos
        /// declares a local variable of the same name and sends that one instead.
        /// </summary>
        private string filtra = "NENHUM";

        // ****
        // Activity
        // ****

        private enum EN_RequestCode
        { INFO_ADICIONAIS, DESCONTO_CASCATA, POLITICA_COMERCIAL, CAMPANHA_DESCONTO, DIVISAO_QUANTIDADE };

        /// <summary>
        /// The ID stamped on each task so the shared callback OnPosPostExecuteAsyncTask can tell
        /// which task finished.
        /// </summary>
        private enum EN_IdAsyncTask
        { VALIDA_NEGOCIACAO, VALIDA_BRINDE, INICIALIZA_ITEM, RELACIONADO_POLITICA, VALIDA_EXCLUSAO };

        /// <summary>
        /// Entry points of the validation switch in RunInBackground. Later cases are reached from
        /// earlier ones through goto case, so starting at VALIDA_BRINDE skips the required-field,
        /// payment and insertion checks; ProcessaActivityResult uses this after the additional-info
        /// screen returns.
        /// </summary>
        private enum EN_InicioAsyncTaskValidacaoItem
        { VALIDA_NEGOCIACAO, VALIDA_INFOS_ADICIONAIS, VALIDA_BRINDE, VALIDA_POLITICA_COMERCIAL, VALIDA_CAMPANHA_DESCONTO, VALIDA_EXCLUSAO };

        /// <summary>
        /// Tells the UI thread what to do after validation. CONTINUA falls through to GravaItem;
        /// the ABRE_* values open another screen or recalculation; CANCELA only moves focus.
        /// </summary>
        private enum EN_ResultAsyncTaskValidacaoItem
        { ABRE_POLITICA_COMERCIAL, ABRE_CAMPANHA_DESCONTO, ABRE_TELA_CAMPANHA_DESCONTO, ABRE_INFOS_ADICIONAIS, CANCELA, CONTINUA, INICIA_ITEM_NA_CAMPANHA };

        /// <summary>
        /// Filled by AST_ValidaNegociacaoItem and read in OnPosPostExecuteAsyncTask. Being a struct
        /// held in a field of the task, the dialog callbacks change the task's own copy before it
        /// is returned.
        /// </summary>
        private struct ST_ResultAsyncTaskValidacaoItem
        {
            /// <summary>
            /// Starts as CONTINUA and may be overwritten by dialog callbacks while the background
            /// work is paused.
            /// </summary>
            public EN_ResultAsyncTaskValidacaoItem Result;
            /// <summary>
            /// Copied into _atualizouBrinde by the callback.
            /// </summary>
            public bool IdfAtualizouBrinde;
            /// <summary>
            /// A view resource id to focus when validation cancels; -1 means no field.
            /// </summary>
            public int IdViewFocus;
        }

        /// <summary>
        /// GC.Collect runs before the base setup. IniciaActivity then binds the views and starts
        /// the asynchronous item load; the fields are filled only when that task calls back.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            GC.Collect();
            base.OnCreate(bundle);
            IniciaActivity();
        }

        /// <summary>
        /// The activity is disposed after the platform teardown has run.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Dispose();
        }

        /// <summary>
        /// Refreshes the unread-message indicator for the order module every time the screen comes
        /// to the front, including on return from the sub-screens opened here.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            AtualizaStatusMensagensNaoLidas(EN_Modulos.PEDIDO, null);
        }

        /// <summary>
        /// The field and spinner handlers are detached before the base Finish so that no text or
        /// selection event reaches _itemControle during teardown. Afterwards a forced collection of
        /// this object's generation runs, followed by waiting for pending finalizers.
        /// </summary>
        public override void Finish()
        {
            edt_vlrVenda.TextChanged -= edt_vlrVenda_TextChanged;
            edt_desconto.TextChanged -= edt_desconto_TextChanged;
            edt_quantidade.TextChanged -= edt_quantidade_TextChanged;
            spn_derivacao.ItemSelected -= spn_derivacao_ItemSelected;
            spn_unidade.ItemSelected -= spn_unidade_ItemSelected;
            spn_tabelaPrecos.ItemSelected -= spn_tabelaPrecos_ItemSelected;
            spn_condicaoPagamento.ItemSelected -= spn_condicaoPagamento_ItemSelected;
            ibt_remover.Click -= ibt_remove_Click;

            // The derivation table is disposed only when it was loaded; it stays null when
            // derivations are not used.
            if (_DTDERIV != null) _DTDERIV.Dispose();

            base.Finish();
            GC.Collect(GC.GetGeneration(this), GCCollectionMode.Forced);
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Back navigation always returns the current product, condition, quantity, gift flag,
        /// policy and filter. The campaign code is empty when the order is not in campaign mode.
        /// The result is Ok only when this session saved the item, the product allows division of
        /// the negotiated quantity and no division text is recorded yet; otherwise it is Canceled
        /// with the same extras.
        /// </summary>
        public override void OnBackPressed()
        {
            var intent = new Intent();
            intent.PutExtra(INTENT_ES_COD_PRODUTO, _itemControle.Produto.Codigo);
            intent.PutExtra(INTENT_ES_COD_COND_PGTO, _itemControle.CondicaoPagamento.Codigo);
            // QuantidadeNegociadaProduto is a decimal and is narrowed to float for the extra, so
            // digits beyond float precision are lost.
            intent.PutExtra(INTENT_S_QTD_NEGOCIADA, (float)_itemControle.QuantidadeNegociadaProduto());
            intent.PutExtra(INTENT_S_ATUALIZOU_BRINDE, _atualizouBrinde);
            intent.PutExtra(INTENT_ES_COD_POCO, _itemControle.PoliticaComercial.Codigo);
            intent.PutExtra(INTENT_ES_COD_CAMP, _itemControle.Pedido.IsCampanhaDesconto ? _itemControle.Pedido.CampanhaDesconto.Codigo : "");
            intent.PutExtra(INTENT_S_FILTRA, filtra);

            // DesDivisaoQtdeNegociada is trimmed before the test, so a division text of only
            // spaces counts as not divided.
            if(gravouItem && _itemControle.Produto.IdfDivideQtadeNegociadaItem && string.IsNullOrEmpty(_itemControle.DesDivisaoQtdeNegociada.Trim())) SetResult(Result.Ok, intent);
            else SetResult(Result.Canceled, intent);

            base.OnBackPressed();
        }

        /// <summary>
        /// Every sub-screen result is routed to ProcessaActivityResult; the base handler is not
        /// called.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            ProcessaActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// All four text handlers follow one pattern: skip while locked, lock, recalculate from the
        /// field, unlock. The writes made by the recalculation therefore do not fire this or the
        /// other handlers.
        /// </summary>
        private void edt_vlrVenda_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_lockChange) return;
            _lockChange = true;
            AtualizaValorVenda();
            _lockChange = false;
        }

        private void edt_vlrUnitario_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_lockChange) return;
            _lockChange = true;
            AtualizaValorUnitario();
            _lockChange = false;
        }

        private void edt_desconto_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_lockChange) return;
            _lockChange = true;
            AtualizaDesconto(true);
            _lockChange = false;
        }

        private void edt_quantidade_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_lockChange) return;
            _lockChange = true;
            AtualizaQuantidade();
            _lockChange = false;
        }

        /// <summary>
        /// A unit change also reapplies the discount and rebuilds the information panel, because
        /// apenasUnidade is false.
        /// </summary>
        private void spn_unidade_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (_lockChange) return;
            _lockChange = true;
            // This runs only when a user picks a unit. Code that selects a unit while holding the
            // lock does not reach it.
            AtualizaUnidadeAlternativa(false);
            _lockChange = false;
        }

        /// <summary>
        /// No lock is taken here because CarregaDadosItemSelecionado takes and releases it itself
        /// and returns at once if it is already held.
        /// </summary>
        private void spn_derivacao_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (_lockChange) return;

            // When product alerts are enabled and derivations are used, a fresh item is built for
            // the chosen derivation only to check for an opening alert. The reload then waits
            // until the alert is closed.
            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeMsgAlertaProd && MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {
                // The payment condition is the spinner's when it is chosen per item ("1");
                // otherwise it is "0". With no derivation selected, an empty model is used.
                if (spn_derivacao.IsSelected()) _itemControle = new MD_PedidoItemMD1(_itemControle.Pedido, _itemControle.Produto.Codigo, spn_derivacao.GetSelectedValue(), _ultimasVendasCliente, (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1" ? spn_condicaoPagamento.GetSelectedValue() : "0"));
                else _itemControle = new MD_PedidoItemMD1();

                string msg = "";
                // The third argument asks for the derivation-level alert. If a message is found,
                // the return stops the direct reload below, and the dialog callback performs it
                // instead.
                if (_itemControle.ExisteAlerta(ref msg, EN_TipoAlertaProduto.ABERTURA, true))
                {
                    Ldx_AlertDialog.Alerta(msg, this, (b, c) => { CarregaDadosItemSelecionado(false); });
                    return;
                }
            }

            // This reload rebuilds _itemControle again from the selected derivation, replacing the
            // one built above.
            CarregaDadosItemSelecionado(false);
        }

        /// <summary>
        /// Changing the price table updates the model's table and unit, reapplies the current
        /// discount without clearing cascade percentages, and then rewrites both panels.
        /// </summary>
        private void spn_tabelaPrecos_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (_lockChange) return;
            _lockChange = true;
            AtualizaTabelaPrecos();
            // AtualizaDesconto ends by setting _lockChange to false.
            AtualizaDesconto(false);
            // The lock is set again so that the panel rewrites below do not fire the text and
            // selection handlers.
            _lockChange = true;
            CarregaCamposInformacoes();
            CarregaCamposNegociacao();
            _lockChange = false;
        }

        /// <summary>
        /// AtualizaCondicaoPagamento checks the lock itself, so code that selects a condition while
        /// holding the lock, such as CarregaCamposNegociacao, does not trigger a recalculation.
        /// </summary>
        private void spn_condicaoPagamento_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            AtualizaCondicaoPagamento();
        }

        /// <summary>
        /// Remover runs only when the user confirms; declining leaves the item as it is.
        /// </summary>
        private void ibt_remove_Click(object sender, EventArgs e)
        {
            Ldx_AlertDialog.Confirmar("Deseja realmente excluir este item do pedido?", this, (b, c) => { Remover(); });
        }

        /// <summary>
        /// Binds the views first, because the spinner value read below needs spn_condicaoPagamento
        /// bound. It then starts AST_InicializaItem with seven positional arguments in this order:
        /// order, product, policy, last-sales flag, recalculate flag, condition, campaign.
        /// RunInBackground reads them by index, so the order must match.
        /// </summary>
        private void IniciaActivity()
        {
            CarregaComponentesVisuais();

            string CD_CND_PGTO = "";

            // The description comes from the caller and is shown on several lines at once, before
            // the item has loaded.
            GetTextView(Resource.Id.txv_desproduto).Text = Intent.GetStringExtra(INTENT_E_DESC_PRODUTO);
            GetTextView(Resource.Id.txv_desproduto).SetSingleLine(false);
            // The default is false when the caller sends no flag.
            _ultimasVendasCliente = Intent.GetBooleanExtra(INTENT_E_ULTIMAS_VENDAS, false);
            // The callback sees ID INICIALIZA_ITEM and calls CarregaActivity on the UI thread.
            var task = new AST_InicializaItem();
            task.OnPosPostExecute += OnPosPostExecuteAsyncTask;
            task.ID = (int)EN_IdAsyncTask.INICIALIZA_ITEM;
            // Looks up the condition already stored for this product in the order, with derivation
            // "0". An empty result makes the calls below fall back to the spinner's current value
            // when the condition is chosen per item; otherwise "0" is sent.
            CD_CND_PGTO = MD_PedidoItemMD1.EncontraCondPgtoItem(Intent.GetStringExtra(INTENT_E_COD_PEDIDO), Intent.GetStringExtra(INTENT_ES_COD_PRODUTO), "0");
            // With combo rule "2" and a policy code other than "0", DeveRecalcularItem decides
            // whether the loaded item is recalculated; in every other case the recalculate flag is
            // false.
            if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2" && Intent.GetStringExtra(INTENT_ES_COD_POCO) != "0")
                task.Execute(Intent.GetStringExtra(INTENT_E_COD_PEDIDO), Intent.GetStringExtra(INTENT_ES_COD_PRODUTO), Intent.GetStringExtra(INTENT_ES_COD_POCO), _ultimasVendasCliente, MD_PedidoItemMD1.DeveRecalcularItem(Intent.GetStringExtra(INTENT_E_COD_PEDIDO), Intent.GetStringExtra(INTENT_ES_COD_PRODUTO), Intent.GetStringExtra(INTENT_ES_COD_POCO)), (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1" ? (CD_CND_PGTO == string.Empty ? spn_condicaoPagamento.GetSelectedValue() : CD_CND_PGTO) : "0"), Intent.GetStringExtra(INTENT_ES_COD_CAMP));
            else
                task.Execute(Intent.GetStringExtra(INTENT_E_COD_PEDIDO), Intent.GetStringExtra(INTENT_ES_COD_PRODUTO), Intent.GetStringExtra(INTENT_ES_COD_POCO), _ultimasVendasCliente, false, (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1" ? (CD_CND_PGTO == string.Empty ? spn_condicaoPagamento.GetSelectedValue() : CD_CND_PGTO) : "0"), Intent.GetStringExtra(INTENT_ES_COD_CAMP));
            // The progress dialog is hidden in CarregaActivity, on both its success path and its
            // empty-order path.
            ProgressDialogShow("Aguarde...").Show();
        }

        /// <summary>
        /// Runs when the load task completes. An empty order stops here with an alert whose OK
        /// cancels the opening. Otherwise visibility rules run first, since they read the order,
        /// client and product. The data load comes next, and the spinners last: the spinner loaders
        /// return early while _lockChange is held, and CarregaDadosItemSelecionado has released it
        /// by then.
        /// </summary>
        private void CarregaActivity(MD_PedidoItemMD1 pedidoItem)
        {
            _itemControle = pedidoItem;

            // A missing order shows an alert and cancels the opening through CancelaAbertura.
            if (_itemControle.Pedido.IsEmpty)
            {
                ProgressDialogHide();
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do pedido em negociação!", this, (b, c) => { CancelaAbertura(); });
                return;
            }
            // The order of these calls matters; see the method comment above.
            ControlaExibicaoCampos();
            ControlaExibicaoIncDecCampos();
            // true makes the derivation list load once here; later reloads pass false and keep the
            // list as it is.
            CarregaDadosItemSelecionado(true);
            // The price-table and condition spinners are filled only for the parameter
            // combinations tested in CarregaSpinners.
            CarregaSpinners();

            // Logs the opening of this order and product under the execute action.
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXECUTAR, "PEDIDO: " + _itemControle.Pedido.Codigo + " - PRODUTO: " + _itemControle.Produto.Codigo);

            ProgressDialogHide();
        }

        /// <summary>
        /// Binds every view and wires the handlers. The numeric filters for price, unit price and
        /// discount are set before the TextChanged handlers are attached, so the filters act on
        /// typed text before any recalculation sees it.
        /// </summary>
        private void CarregaComponentesVisuais()
        {
            RequestedOrientation = ScreenOrientation.Portrait;
            SetContentView(Resource.Layout.AC_PedidoItemMD1);

            // The fixed chat button opens the order module's messages.
            GetFrameLayout(Resource.Id.frm_chatfixo).Visibility = ViewStates.Visible;
            GetImageButton(Resource.Id.imb_chatfixo).Click += (b, c) => AbreModuloMensagens(EN_Modulos.PEDIDO, null);
            ibt_informacoes = GetImageButton(Resource.Id.ibt_informacoes);
            ibt_imgProduto = GetImageButton(Resource.Id.ibt_imgProduto);
            ibt_gravar = GetImageButton(Resource.Id.ibt_incluir);
            ibt_remover = GetImageButton(Resource.Id.ibt_remover);
            ibt_mais = GetImageButton(Resource.Id.ibt_mais);
            ibt_menos = GetImageButton(Resource.Id.ibt_menos);
            ibt_descCascata = GetImageButton(Resource.Id.ibt_descontocascata);
            ibt_divQtdNegociada = GetImageButton(Resource.Id.ibt_divqtdnegociada);
            ibt_decVlrVenda = GetImageButton(Resource.Id.ibt_decVlrVenda);
            ibt_incVlrVenda = GetImageButton(Resource.Id.ibt_incVlrVenda);
            ibt_decDesconto = GetImageButton(Resource.Id.ibt_decDesconto);
            ibt_incDesconto = GetImageButton(Resource.Id.ibt_incDesconto);

            spn_derivacao = GetCobSpinner(Resource.Id.spn_derivacao);
            spn_unidade = GetCobSpinner(Resource.Id.spn_unidade);
            spn_tabelaPrecos = GetCobSpinner(Resource.Id.spn_tabelaPrecos);
            spn_condicaoPagamento = GetCobSpinner(Resource.Id.spn_condicaopag);
            edt_desconto = GetEditText(Resource.Id.edt_desconto);
            edt_quantidade = GetEditText(Resource.Id.edt_quantidade);
            edt_vlrVenda = GetEditText(Resource.Id.edt_vlrvenda);
            edt_vlrUnitario = GetEditText(Resource.Id.edt_vlrUnitario);
            txv_despAcessoria = GetTextView(Resource.Id.txv_despAcessoria);
            txv_valorFrete = GetTextView(Resource.Id.edt_valorFrete);
            txv_subtotal = GetTextView(Resource.Id.txv_subtotal);
            txv_vlrIPI = GetTextView(Resource.Id.txv_vlrIPI);
            txv_vlrST = GetTextView(Resource.Id.txv_vlrst);
            txv_vlrUnitario = GetTextView(Resource.Id.edt_vlrUnitario2);
            txv_vlrTabela = GetTextView(Resource.Id.edt_vlrTabela);
            txv_vlrSemST = GetTextView(Resource.Id.edt_vlrsemst);            
            txv_percMargemBruta = GetTextView(Resource.Id.txv_percMargemBruta);
            txv_vlrPrecoMedio = GetTextView(Resource.Id.txv_vlrPrecoMedio);

            // Long presses only show a tooltip toast; the actions are on the Click handlers below.
            ibt_informacoes.LongClick += (object ob, View.LongClickEventArgs e) => {
                ShowToast("Informações do item");
            };

            ibt_imgProduto.LongClick += (object ob, View.LongClickEventArgs e) => {
                ShowToast("Imagens do Item");
            };

            ibt_gravar.LongClick += (object ob, View.LongClickEventArgs e) => {
                ShowToast("Gravar o item");
            };

            ibt_remover.LongClick += (object ob, View.LongClickEventArgs e) => {
                ShowToast("Excluir o item");
            };

            ibt_descCascata.LongClick += (object ob, View.LongClickEventArgs e) => {
                ShowToast("Desconto Cascata");
            };

            ibt_divQtdNegociada.LongClick += (object ob, View.LongClickEventArgs e) => {
                ShowToast("Divisão da Quantidade");
            };

            // Save starts validation through ConfirmaItem. Remove uses a named handler so that
            // Finish can detach it.
            ibt_descCascata.Click += (b, c) => AbreDescontoCascata();
            ibt_gravar.Click += (b, c) => ConfirmaItem();
            ibt_remover.Click += ibt_remove_Click;
            ibt_informacoes.Click += (b, c) => AbreDetalhesProduto();
            ibt_imgProduto.Click += (b, c) => AbreImagensProduto();
            ibt_divQtdNegociada.Click += (b, c) => AbreDivisaoQuantidadeNegociada();
            // The lambdas read _qtdeIncremento at click time, so later changes to the step take
            // effect without re-wiring.
            ibt_mais.Click += (b, c) => IncrementaQuantidade(_qtdeIncremento);
            ibt_menos.Click += (b, c) => IncrementaQuantidade(_qtdeIncremento * -1);

            // All three filters are configured with 9 and the global decimal count from
            // MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais.
            edt_vlrVenda.SetFilters(Ldx_InputFilter.DecinalComSinal(edt_vlrVenda, 9, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais, "0"));
            edt_vlrUnitario.SetFilters(Ldx_InputFilter.DecinalComSinal(edt_vlrUnitario, 9, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais, "0"));
            edt_desconto.SetFilters(Ldx_InputFilter.DecinalComSinal(edt_desconto, 9, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais, "0"));

            // edt_vlrUnitario's handler is attached here but is not among those removed in Finish.
            edt_vlrVenda.TextChanged += edt_vlrVenda_TextChanged;
            edt_vlrUnitario.TextChanged += edt_vlrUnitario_TextChanged;
            edt_desconto.TextChanged += edt_desconto_TextChanged;
            edt_quantidade.TextChanged += edt_quantidade_TextChanged;
            spn_derivacao.ItemSelected += spn_derivacao_ItemSelected;
            spn_unidade.ItemSelected += spn_unidade_ItemSelected;
            spn_tabelaPrecos.ItemSelected += spn_tabelaPrecos_ItemSelected;
            spn_condicaoPagamento.ItemSelected += spn_condicaoPagamento_ItemSelected;

            // Each bound view is registered with the base class through AddDisposable.
            AddDisposable(ibt_informacoes);
            AddDisposable(ibt_imgProduto);
            AddDisposable(ibt_gravar);
            AddDisposable(ibt_remover);
            AddDisposable(ibt_mais);
            AddDisposable(ibt_menos);
            AddDisposable(ibt_descCascata);
            AddDisposable(ibt_divQtdNegociada);
            AddDisposable(spn_derivacao);
            AddDisposable(spn_unidade);
            AddDisposable(edt_desconto);
            AddDisposable(edt_quantidade);
            AddDisposable(edt_vlrVenda);
            AddDisposable(edt_vlrUnitario);
            AddDisposable(txv_despAcessoria);
            AddDisposable(txv_valorFrete);
            AddDisposable(txv_subtotal);
            AddDisposable(txv_vlrIPI);
            AddDisposable(txv_vlrST);
            AddDisposable(txv_vlrUnitario);
            AddDisposable(txv_vlrTabela);
            AddDisposable(txv_vlrSemST);
            AddDisposable(txv_percMargemBruta);
            AddDisposable(txv_vlrPrecoMedio);
            AddDisposable(ibt_decDesconto);
            AddDisposable(ibt_decVlrVenda);
            AddDisposable(ibt_incVlrVenda);
            AddDisposable(ibt_incDesconto);
            AddDisposable(spn_tabelaPrecos);
            AddDisposable(spn_condicaoPagamento);
        }

        /// <summary>
        /// Fills only the spinners whose rows ControlaExibicaoCampos leaves visible, using the same
        /// parameter tests.
        /// </summary>
        private void CarregaSpinners()
        {
            // The price table is chosen per item only for table types "3" or "6" with selection by
            // ITEM.
            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" || MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "6")
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM)
                {
                    CarregaSpinnerTabelaPrecos();
                }
            }
            // The condition spinner is used only when the condition is chosen per item ("1").
            if (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1")
            {
                CarregaSpinnerCondicoesPagamento();
            }
        }

        /// <summary>
        /// Hides rows and buttons according to global and profile parameters, user rights and the
        /// loaded order, client and product. It must therefore run after _itemControle is set.
        /// </summary>
        private void ControlaExibicaoCampos()
        {
            if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao) GetTableRow(Resource.Id.lin_derivacao).Visibility = ViewStates.Gone;
            if (!MDN_GlobalVars.ParametrosPerfil.IdfPermiteDescontoCascata) GetImageButton(Resource.Id.ibt_descontocascata).Visibility = ViewStates.Gone;
            ControlaExibicaoIPI();
            ControlaExibicaoST();
            // Shown only when QtdVendaCalcMediaPercTroca > 0 and IdfTipoTroca is "0";
            // CarregaCamposInformacoes fills it under the same test.
            if (MDN_GlobalVars.ParametrosPerfil.QtdVendaCalcMediaPercTroca <= 0 || MDN_GlobalVars.ParametrosPerfil.IdfTipoTroca != "0") GetTableRow(Resource.Id.lin_percTroca).Visibility = ViewStates.Gone;
            if (MDN_GlobalVars.ParametrosPerfil.IdfOcultaEstoquePedido) GetTableRow(Resource.Id.lin_estoque).Visibility = ViewStates.Gone;
            // When the unit price is negotiated, the read-only unit price row is hidden and the
            // editable edt_vlrUnitario row is used instead. CarregaCamposNegociacao hides that
            // editable row in the opposite case.
            if (MDN_GlobalVars.ParametrosGlobais.IdfNegociaVlrUnit) GetTableRow(Resource.Id.lin_vlrunitario).Visibility = ViewStates.Gone;
            if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaUnidAlternativas) GetTableRow(Resource.Id.lin_unidade).Visibility = ViewStates.Gone;
            // The image button needs the view right on the product-image module.
            if (!new MDN_Direitos(MDN_GlobalVars.ParametrosPerfil.Perfil, new MDN_Modulo(EN_Modulos.VIS_IMAGENS_PRODUTO)).View) ibt_imgProduto.Visibility = ViewStates.Gone;
            if (MDN_GlobalVars.ParametrosPerfil.IdfOcultaDescontoMaximo) GetTableRow(Resource.Id.lin_desconto).Visibility = ViewStates.Gone;
            if (!MDN_GlobalVars.ParametrosPerfil.IdfCalculoMargemBruta) GetTableRow(Resource.Id.lin_margembruta).Visibility = ViewStates.Gone;
            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" || MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "6")
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM)
                {
                    GetTableRow(Resource.Id.lin_tabpreco).Visibility = ViewStates.Visible;
                }
                else GetTableRow(Resource.Id.lin_tabpreco).Visibility = ViewStates.Gone;
            }
            else GetTableRow(Resource.Id.lin_tabpreco).Visibility = ViewStates.Gone;

            if (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1")
            {
                GetTableRow(Resource.Id.lin_condicaopag).Visibility = ViewStates.Visible;
            }
            else GetTableRow(Resource.Id.lin_condicaopag).Visibility = ViewStates.Gone;

            if (!MDN_GlobalVars.ParametrosPerfil.IdfExibeDadosUltCompraItem) GetTableRow(Resource.Id.lin_dadosultcompra).Visibility = ViewStates.Gone;
            if (!MDN_GlobalVars.ParametrosPerfil.IdfExibeUltDevolucaoProduto) GetTableRow(Resource.Id.lin_dadosultdevolucao).Visibility = ViewStates.Gone;
            if (!MDN_GlobalVars.ParametrosGlobais.IdfExibeVlrSemST) GetTableRow(Resource.Id.lin_vlrsemst).Visibility = ViewStates.Gone;            
            // The accessory-expense row exists only for clients flagged with
            // IdfAplicDespAcessoria; AtualizaDespesaAcessoria uses the same flag.
            if (!_itemControle.Pedido.Cliente.IdfAplicDespAcessoria) GetTableRow(Resource.Id.lin_despesaacessoria).Visibility = ViewStates.Gone;
            // Freight is shown only in global freight mode "5" when the order's freight modality
            // calculates freight. AtualizaValorFreteItem uses the same test.
            if (MDN_GlobalVars.ParametrosGlobais.IdfFrete != "5" || !_itemControle.Pedido.TipoFreteModalidade.IdfCalculaFrete) GetTableRow(Resource.Id.lin_vlrFrete).Visibility = ViewStates.Gone;

            // Each note field is shown with its configured title and limited to its configured
            // length only when that length is above 0. GravaItem and CarregaCamposNegociacao read
            // the notes under the same test.
            if (MDN_GlobalVars.ParametrosGlobais.TamanhoMaxNota1 > 0)
            {
                GetTextView(Resource.Id.txt_nota1).Text = MDN_GlobalVars.ParametrosGlobais.TituloNota1;
                GetEditText(Resource.Id.edt_nota1).SetFilters(new Android.Text.IInputFilter[1] { new Android.Text.InputFilterLengthFilter(MDN_GlobalVars.ParametrosGlobais.TamanhoMaxNota1) });
            }
            else GetTableRow(Resource.Id.lin_nota1).Visibility = ViewStates.Gone;

            if (MDN_GlobalVars.ParametrosGlobais.TamanhoMaxNota2 > 0)
            {
                GetTextView(Resource.Id.txt_nota2).Text = MDN_GlobalVars.ParametrosGlobais.TituloNota2;
                GetEditText(Resource.Id.edt_nota2).SetFilters(new Android.Text.IInputFilter[1] { new Android.Text.InputFilterLengthFilter(MDN_GlobalVars.ParametrosGlobais.TamanhoMaxNota2) });
            }
            else GetTableRow(Resource.Id.lin_nota2).Visibility = ViewStates.Gone;

            // The barcode row is shown only when the profile asks for it; CarregaCamposInformacoes
            // fills it under that flag.
            if (!MDN_GlobalVars.ParametrosPerfil.IdfExibeCodBarraProdutoPedido)
            {
                GetTableRow(Resource.Id.lin_codbarPed).Visibility = ViewStates.Gone;
            }

            // Chooses which of the three debit/credit rows stay visible.
            ControlaExibicaoSaldoDebitoCredito();

            // The division button stays visible only with the view right on the division module
            // and a product that allows division. Its visibility later decides the save toast and
            // whether FinalizaGravaItem keeps the screen open.
            if (!new MDN_Direitos(MDN_GlobalVars.ParametrosPerfil.Perfil, new MDN_Modulo(EN_Modulos.DIVISAO_QTDE_NEGOCIADA)).View || !_itemControle.Produto.IdfDivideQtadeNegociadaItem) ibt_divQtdNegociada.Visibility = ViewStates.Gone;

            // Mean-price labels are refreshed elsewhere only under this same profile flag.
            if (!MDN_GlobalVars.ParametrosPerfil.IdfCalcExibePrMedioPed) GetTableRow(Resource.Id.lin_precomedioTitle).Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// When incremental buttons are off, all four are hidden and get no handlers. Otherwise the
        /// price buttons step by VlrIncDecPedido. The discount buttons are hidden when cascade
        /// discount is allowed and the display width is 400 or less; in every other case they are
        /// wired.
        /// </summary>
        private void ControlaExibicaoIncDecCampos()
        {
            if (!MDN_GlobalVars.ParametrosGlobais.IdfIncDecPedido)
            {
                ibt_decVlrVenda.Visibility = ViewStates.Gone;
                ibt_incVlrVenda.Visibility = ViewStates.Gone;
                ibt_decDesconto.Visibility = ViewStates.Gone;
                ibt_incDesconto.Visibility = ViewStates.Gone;
                return;
            }

            // Decrease uses VlrIncDecPedido × −1; IncrementaValorVenda clamps the result at 0.
            ibt_decVlrVenda.Click += (b, c) => IncrementaValorVenda(MDN_GlobalVars.ParametrosGlobais.VlrIncDecPedido * decimal.MinusOne);
            ibt_incVlrVenda.Click += (b, c) => IncrementaValorVenda(MDN_GlobalVars.ParametrosGlobais.VlrIncDecPedido);

            // Width comes from the default display and is compared in pixels as reported by the
            // platform.
            if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteDescontoCascata && Window.WindowManager.DefaultDisplay.Width <= 400)
            {
                ibt_decDesconto.Visibility = ViewStates.Gone;
                ibt_incDesconto.Visibility = ViewStates.Gone;
                return;
            }

            // new decimal(10000, 0, 0, sign, 4) is 10000 × 10⁻⁴, which is 1.0000 negative or
            // positive, so each tap moves the discount by one percentage point.
            ibt_decDesconto.Click += (b, c) => IncrementaDesconto(new decimal(10000, 0, 0, true, 4));
            ibt_incDesconto.Click += (b, c) => IncrementaDesconto(new decimal(10000, 0, 0, false, 4));
        }

        /// <summary>
        /// The IPI row stays visible only when IPI is calculated, taxes are not hidden by the
        /// profile, and, with branches in use, the order's branch does not have IdfNaoCalculaIPI
        /// "1".
        /// </summary>
        private void ControlaExibicaoIPI()
        {
            if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaIPI)
            {
                // The early return only ends the method; nothing follows the if/else.
                if ((MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais && _itemControle.Pedido.Filial.IdfNaoCalculaIPI == "1") || MDN_GlobalVars.ParametrosPerfil.IdfOcultaImpostoTelaItensPedido)
                {
                    GetTableRow(Resource.Id.lin_vlrIPI).Visibility = ViewStates.Gone;
                    return;
                }
            }
            else GetTableRow(Resource.Id.lin_vlrIPI).Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// The ST row is shown when ST is calculated, the order's condition type is not "C", and
        /// the profile does not hide taxes.
        /// </summary>
        private void ControlaExibicaoST()
        {
            if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaST != EN_Calculo_Sub_Tribu.NAO)
            {
                // Visibility is set explicitly in both branches, so a previous state of the row
                // does not carry over.
                if (_itemControle.Pedido.CondicaoPagamento.IdfTipo != "C" && !MDN_GlobalVars.ParametrosPerfil.IdfOcultaImpostoTelaItensPedido) GetTableRow(Resource.Id.lin_vlrST).Visibility = ViewStates.Visible;
                else GetTableRow(Resource.Id.lin_vlrST).Visibility = ViewStates.Gone;
            }
            else GetTableRow(Resource.Id.lin_vlrST).Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// With the profile flag off, all three rows are hidden. Otherwise: not calculated hides
        /// all three, per-seller keeps the forecast and official rows, and per-order keeps only the
        /// total. Other enum values leave all rows as laid out.
        /// </summary>
        private void ControlaExibicaoSaldoDebitoCredito()
        {
            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeSaldoDebitoCreditoTelaItemPedido)
            {
                // The same enum is checked again in CarregaCamposInformacoes to fill the rows kept
                // here.
                switch (MDN_GlobalVars.ParametrosPerfil.IdfMantemSaldoDebitoCredito)
                {
                    case EN_TipoDebitoCredito.NAO_CALCULA:
                        GetTableRow(Resource.Id.lin_delcretPrevisto).Visibility = ViewStates.Gone;
                        GetTableRow(Resource.Id.lin_debcretOficial).Visibility = ViewStates.Gone;
                        GetTableRow(Resource.Id.lin_saldototalDebCret).Visibility = ViewStates.Gone;
                        break;
                    case EN_TipoDebitoCredito.CALCULA_POR_VENDEDOR:
                        GetTableRow(Resource.Id.lin_saldototalDebCret).Visibility = ViewStates.Gone;
                        break;
                    case EN_TipoDebitoCredito.CALCULA_POR_PEDIDO:
                        GetTableRow(Resource.Id.lin_delcretPrevisto).Visibility = ViewStates.Gone;
                        GetTableRow(Resource.Id.lin_debcretOficial).Visibility = ViewStates.Gone;
                        break;
                }
            }
            else
            {
                GetTableRow(Resource.Id.lin_delcretPrevisto).Visibility = ViewStates.Gone;
                GetTableRow(Resource.Id.lin_debcretOficial).Visibility = ViewStates.Gone;
                GetTableRow(Resource.Id.lin_saldototalDebCret).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Central reload of the item and both panels. It returns at once if the lock is held, so
        /// callers holding the lock must release it first, as AtualizaNegociacaoDerivacao does.
        /// With derivations in use, the model is rebuilt for the selected derivation; with none
        /// selected it becomes an empty model.
        /// </summary>
        private void CarregaDadosItemSelecionado(bool carregaDerivacao)
        {
            // OnPosPostExecuteAsyncTask's INICIA_ITEM_NA_CAMPANHA branch also calls this, so it
            // must run outside any lock.
            if (_lockChange) return;
            _lockChange = true;

            string CD_CND_PGTO = "";

            // Without derivations the model loaded by the task is kept as it is.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {
                // Only the first load passes true. Later calls keep the existing list so that the
                // user's selection stays.
                if (carregaDerivacao) CarregaSpinnerDerivacao(true);
                // The condition is chosen inside the expression: with per-item selection ("1"),
                // CD_CND_PGTO receives the stored condition for this product and derivation; if
                // that is empty, the spinner's value is used; without per-item selection it is
                // "0".
                if (spn_derivacao.IsSelected()) _itemControle = new MD_PedidoItemMD1(_itemControle.Pedido, _itemControle.Produto.Codigo, spn_derivacao.GetSelectedValue(), _ultimasVendasCliente, (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1" ? (CD_CND_PGTO = MD_PedidoItemMD1.EncontraCondPgtoItem(_itemControle.Pedido.Codigo, _itemControle.Produto.Codigo, spn_derivacao.GetSelectedValue())) != string.Empty ? CD_CND_PGTO : spn_condicaoPagamento.GetSelectedValue() : "0"));
                else _itemControle = new MD_PedidoItemMD1();
            }

            // The desired catalog item is loaded only for a new item, with catalog view enabled,
            // the catalog right and the profile flag. Its unit and quantity then prefill the
            // fields.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaVisaoCatalogo && new MDN_Direitos(MDN_GlobalVars.ParametrosPerfil.Perfil, new MDN_Modulo(EN_Modulos.VISAO_CATALOGO)).View && MDN_GlobalVars.ParametrosPerfil.IdfExibeQtdadeUnidItemDesejado && _itemControle.IsEmpty) _itemDesejado = new MDN_CatalogoItem(_itemControle.CodPedido, _itemControle.Produto.Codigo, _itemControle.Produto.CodDerivacao);

            // Must run after the model is rebuilt, because the unit list and the selected unit
            // come from the current product and item.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaUnidAlternativas) CarregaSpinnerUnidades();

            // Automatic maximum discount is skipped when the order's condition type is "T" with
            // IdfTipoTroca "0" and IdfTipoDescontoTroca "0".
            if (!(_itemControle.Pedido.CondicaoPagamento.IdfTipo == "T" && MDN_GlobalVars.ParametrosPerfil.IdfTipoTroca == "0" && MDN_GlobalVars.ParametrosPerfil.IdfTipoDescontoTroca == "0"))
            {
                // Applies only to new items, so a saved discount is never overwritten on
                // reopening.
                if (_itemControle.AplicaDescontoAutomatico && _itemControle.IsEmpty) _itemControle.PercDescAcres = _itemControle.PercDescontoMax;
            }

            // The negotiation panel is written first because CarregaCamposInformacoes runs
            // AtualizaQuantidade on the quantity text written here.
            CarregaCamposNegociacao();
            CarregaCamposInformacoes();

            // Fractional products get the decimal filter with 9 and 3. Otherwise the integer
            // filter is set and the +/− buttons are made visible; the fractional branch does not
            // change their visibility.
            if (_itemControle.Produto.IdfQtdeFracionaria || _itemControle.Produto.IdfQtdeFracionariaComp) edt_quantidade.SetFilters(Ldx_InputFilter.DecinalSemSinal(edt_quantidade, 9, 3, "0"));
            else
            {
                edt_quantidade.SetFilters(Ldx_InputFilter.InteiroSemSinal(edt_quantidade, 9, "0"));
                ibt_mais.Visibility = ViewStates.Visible;
                ibt_menos.Visibility = ViewStates.Visible;
            }

            // The multiple-tax warning is checked when ST is calculated and either branches are
            // not used or the order's branch has DescricaoUF "0". It only warns; loading
            // continues.
            if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaST != EN_Calculo_Sub_Tribu.NAO)
            {
                if ((MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais == true && _itemControle.Pedido.Filial.DescricaoUF == "0") || MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais == false)
                {
                    // The message states that ST will not be calculated for this product.
                    if (_itemControle.SubstituicaoTributaria.ExistemVariasTributacoes())
                    {
                        Ldx_AlertDialog.Alerta("Atenção!\nFoi encontrada mais de uma tributação para o produto " + _itemControle.Produto.Codigo + "! O cálculo de ST não será realizado", this);
                    }
                }
            }

            // In campaign mode the campaign element and status are shown. With a negotiated
            // quantity, the stored TMVSITE row decides: a non-blank CDCAMP means the product is in
            // the campaign. A blank one marks it as not included, shows its subtotal in red, and
            // resets price to the table value and quantity to the minimum grouping.
            if (_itemControle.Pedido.IsCampanhaDesconto)
            {
                // Without a negotiated quantity there is no stored line to inspect; only the
                // item's element code, or '-', is shown.
                if (_itemControle.QuantidadeNegociadaProduto() > 0)
                {
                    // Single quotes in each value are doubled by EscapaSql before being placed
                    // inside the quoted literals; for example a'b becomes a''b.
                    string sql = "SELECT CDCAMP FROM TMVSITE WHERE CDPED = '" + EscapaSql(_itemControle.Pedido.Codigo) + "' AND CDPROD = '" + EscapaSql(_itemControle.Produto.Codigo) + "' AND CDDRV = '" + EscapaSql(_itemControle.CodDerivacao) + "'";
                    if (Conexao.Connection.SelectTable(sql).RecordCount > 0)
                    {
                        // Blank means spaces only, since the value is trimmed before the
                        // comparison.
                        if (!Conexao.Connection.SelectTable(sql).FieldByName("CDCAMP").AsString.Trim().Equals(""))
                        {
                            GetTextView(Resource.Id.txt_codelemcampanha).Text = "Elemento " + MD_CampanhaDescontoElemento.ObtemCodigoElementoPrioritarioProdutoParticipa(_itemControle.CampanhaDesconto, _itemControle.Produto);
                            GetTextView(Resource.Id.txt_statusprod).Visibility = ViewStates.Visible;
                            GetTextView(Resource.Id.txt_statusprod).Text = "Prod. Incluso";
                            GetTextView(Resource.Id.txt_statusprod).SetTextColor(Color.Rgb(33, 33, 33));
                            GetTextView(Resource.Id.txt_valSubtotal).Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            // Both branches show the same prioritized element code; only status,
                            // colour and subtotal differ.
                            GetTextView(Resource.Id.txt_codelemcampanha).Text = "Elemento " + MD_CampanhaDescontoElemento.ObtemCodigoElementoPrioritarioProdutoParticipa(_itemControle.CampanhaDesconto, _itemControle.Produto);
                            GetTextView(Resource.Id.txt_statusprod).Visibility = ViewStates.Visible;
                            GetTextView(Resource.Id.txt_statusprod).Text = "Prod. Não Incluso ";
                            GetTextView(Resource.Id.txt_statusprod).SetTextColor(Color.Red);
                            // The variable holds the same subtotal formula used in the panel
                            // (total + ST + IPI + accessory expense), despite its name.
                            Decimal percNaoIncluso = _itemControle.VlrTotal + _itemControle.VlrST + _itemControle.VlrIPI + _itemControle.VlrDespAcessoria;
                            GetTextView(Resource.Id.txt_valSubtotal).Visibility = ViewStates.Visible;
                            GetTextView(Resource.Id.txt_valSubtotal).Text = "(Subtotal: " + new Ldx_Object(percNaoIncluso).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + ")";
                            GetTextView(Resource.Id.txt_valSubtotal).SetTextColor(Color.Red);
                            // These writes happen while the lock is held, so the price and
                            // quantity handlers do not recalculate; the model keeps its previous
                            // values until a field is edited.
                            GetEditText(Resource.Id.edt_vlrvenda).Text = _itemControle.Produto.SelecionaVlrTabela(_itemControle).ToString();
                            GetEditText(Resource.Id.edt_quantidade).Text = _itemControle.Produto.AgrupMinimo.ToString();
                        }
                    }
                    else
                    {
                        // A missing TMVSITE row means the product is not stored for this order,
                        // product and derivation; the element comes from the item's campaign
                        // element.
                        GetTextView(Resource.Id.txt_codelemcampanha).Text = "Elemento " + (_itemControle.ElementoCampanha.Codigo.Length > 0 ? _itemControle.ElementoCampanha.Codigo : "'-'");
                        GetTextView(Resource.Id.txt_statusprod).Visibility = ViewStates.Gone;
                        GetTextView(Resource.Id.txt_valSubtotal).Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    GetTextView(Resource.Id.txt_codelemcampanha).Text = "Elemento " + (_itemControle.ElementoCampanha.Codigo.Length > 0 ? _itemControle.ElementoCampanha.Codigo : "'-'");
                    GetTextView(Resource.Id.txt_statusprod).Visibility = ViewStates.Gone;
                    GetTextView(Resource.Id.txt_valSubtotal).Visibility = ViewStates.Gone;
                }
            }
            // Released only at the end, so every field written above is free of handler side
            // effects.
            _lockChange = false;
        }

        /// <summary>
        /// A per-item condition change rebuilds the condition from the spinner. It recalculates
        /// before applying the initial discount, since that discount depends on the recalculated
        /// values, and then rewrites both panels under the lock.
        /// </summary>
        private void AtualizaCondicaoPagamento()
        {
            if (_lockChange) return;
            _lockChange = true;

            // The spinner value is a code (CDCNPG), from which a new condition object is built.
            _itemControle.CondicaoPagamento = new MD_CondicaoPagamento(spn_condicaoPagamento.GetSelectedValue());
            // false is passed as Recalcular's only argument; AST_InicializaItem and
            // AbreCampanhaDesconto make the same call.
            _itemControle.Recalcular(false);
            _itemControle.AtualizaDescontoInicial();
            CarregaCamposNegociacao();
            CarregaCamposInformacoes();
            _lockChange = false;
        }

        // ****
        // Spinners
        // ****

        private void CarregaSpinnerDerivacao(bool selecionaPrimeiro)
        {
            // Lists the derivations available for this product in this order, showing DSDRV and
            // storing CDDRV. Each call replaces _DTDERIV with a new table.
            _DTDERIV = Modelo.MD_Produto.SelecionaDerivacoes(_itemControle.Produto.Codigo, _itemControle.Pedido);
            spn_derivacao.ConfiguraSpinner(this, Resource.Layout.LayoutSpinnerSelectedDerivacaoMD1, Resource.Layout.LayoutSpinnerDropDownDerivacaoMD1, _DTDERIV);
            // spn_derivacao.GetSelectedValue therefore returns a CDDRV code.
            spn_derivacao.SetDisplayColumn("DSDRV");
            spn_derivacao.SetValueColumn("CDDRV");
        }

        /// <summary>
        /// Both columns are DSUNID, so the selected value is the unit description itself. The
        /// selection priority is the desired item's unit, then a saved item's unit, then the
        /// product's default unit.
        /// </summary>
        private void CarregaSpinnerUnidades()
        {
            spn_unidade.ConfiguraSpinner(this, Resource.Layout.LayoutSpinnerSelectedDerivacaoMD1, Resource.Layout.LayoutSpinnerDropDownDerivacaoMD1, _itemControle.Produto.SelecionaUnidadesAlternativas());
            spn_unidade.SetDisplayColumn("DSUNID");
            spn_unidade.SetValueColumn("DSUNID");

            // A non-empty desired item wins even when the item is already saved.
            if (_itemDesejado.IsEmpty)
            {
                if (_itemControle.IsEmpty) spn_unidade.SetSelectedValue(_itemControle.Produto.DesUnidade);
                else spn_unidade.SetSelectedValue(_itemControle.DesUnidade);
            }
            else spn_unidade.SetSelectedValue(_itemDesejado.DesUnidade);
        }

        /// <summary>
        /// Loads the table list and selects a default. Type "3" lists tables by team and client;
        /// otherwise tables are listed by restriction using the order's condition, payment form and
        /// branch. A saved item reselects its own table. A new item gets the first row, or the
        /// order's table with idfUtiTabPrecoEquipe (type 3), or the client's table with the first
        /// row as fallback, and then applies it. Returns early while locked.
        /// </summary>
        private void CarregaSpinnerTabelaPrecos()
        {
            if (_lockChange) return;
            _lockChange = true;

            // Type "3" and the other type use different selection sources, so the available tables
            // differ between the two.
            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3")
                spn_tabelaPrecos.ConfiguraSpinner(this, Resource.Layout.LayoutSpinnerSelectedDerivacaoMD1, Resource.Layout.LayoutSpinnerDropDownDerivacaoMD1, MD_CadTabelaPrecos.SelecionaTabelas(_itemControle.Pedido.Equipe.Codigo, _itemControle.Pedido.Cliente.Codigo, _itemControle));
            else
                spn_tabelaPrecos.ConfiguraSpinner(this, Resource.Layout.LayoutSpinnerSelectedDerivacaoMD1, Resource.Layout.LayoutSpinnerDropDownDerivacaoMD1, MD_CadTabelaPrecos.SelecionaTabelasPorRestricao(_itemControle.Pedido, _itemControle.Pedido.Equipe.Codigo, _itemControle.Pedido.CondicaoPagamento.Codigo, _itemControle.Pedido.FormaPagamento.Codigo, _itemControle.Pedido.Filial.Codigo, _itemControle));

            spn_tabelaPrecos.SetDisplayColumn("DSTAB");
            spn_tabelaPrecos.SetValueColumn("CDTAB");

            // This first pass only picks a default row for new items with a non-empty list; the
            // per-item block below may select again.
            if (_itemControle.IsEmpty && spn_tabelaPrecos.DataTable.RecordCount > 0)
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3")
                {
                    spn_tabelaPrecos.SetSelection(0);
                }
                else
                {
                    spn_tabelaPrecos.SetSelectedValue(_itemControle.Pedido.Cliente.CodTabelaPreco);
                    if (!spn_tabelaPrecos.IsSelected()) spn_tabelaPrecos.SetSelection(0);
                }
            }

            // For table selection per item, a saved item reselects its stored table. A new item
            // picks a default and then applies it with AtualizaTabelaPrecos, which also
            // recalculates the unit.
            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" || MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "6")
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM)
                {
                    // SetSelectedValue runs while the lock is held, so
                    // spn_tabelaPrecos_ItemSelected does not recalculate a saved item on
                    // reopening.
                    if (!_itemControle.IsEmpty) spn_tabelaPrecos.SetSelectedValue(_itemControle.CodTabelaPreco);
                    else
                    {
                        if (spn_tabelaPrecos.DataTable.RecordCount > 0)
                        {
                            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3")
                            {
                                if (MDN_GlobalVars.ParametrosPerfil.idfUtiTabPrecoEquipe) spn_tabelaPrecos.SetSelectedValue(_itemControle.Pedido.CodTabelaPreco);
                                else spn_tabelaPrecos.SetSelection(0);
                            }
                            else
                            {
                                spn_tabelaPrecos.SetSelectedValue(_itemControle.Pedido.Cliente.CodTabelaPreco);
                                if (!spn_tabelaPrecos.IsSelected()) spn_tabelaPrecos.SetSelection(0);
                            }
                        }
                        // Runs even when the list is empty; AtualizaTabelaPrecos then does nothing
                        // because no position is selected.
                        AtualizaTabelaPrecos();
                    }
                }
            }
            else if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "5" && _itemControle.IsEmpty)
            {
                // With table type "5" and a new item, the model takes the client's table for the
                // order's branch, freight type and product company, then the unit is recalculated.
                _itemControle.AtualizaTabelaPrecos(_itemControle.Pedido.Cliente.CodigoTabelaPreco(_itemControle.Pedido.Filial.Codigo, _itemControle.Pedido.IdfTipoFrete, _itemControle.Produto.Empresa.Codigo));
                AtualizaUnidadeAlternativa(true);
            }

            // The unlock always runs because no path returns between the lock and here.
            _lockChange = false;
        }

        /// <summary>
        /// Lists only the conditions whose IDTPCN equals the order's condition type, so a per-item
        /// condition stays within the type of the order's condition. It then preselects the code
        /// received in the intent. Returns early while locked.
        /// </summary>
        public void CarregaSpinnerCondicoesPagamento()
        {
            if (_lockChange) return;

            _lockChange = true;

            MD_PedidoMD1 MD_PedidoMD1;

            // The order is loaded again from "TMVSCAB" by the code in the intent, not taken from
            // _itemControle.
            MD_PedidoMD1 = new MD_PedidoMD1(Intent.GetStringExtra(INTENT_E_COD_PEDIDO), "TMVSCAB");

            // Conditions come from the client for the order's branch, team and price table.
            Ldx_DbDataTable dtCondicaoPagamento = MD_PedidoMD1.Cliente.SelecionaCondicaoPagamento(MD_PedidoMD1.Filial.Codigo, MD_PedidoMD1.Equipe.Codigo, MD_PedidoMD1.CodTabelaPreco);
           
            // The type is inserted into the quoted filter text, so the spinner shows only
            // conditions of that type.
            dtCondicaoPagamento.Filter("IDTPCN = '" + MD_PedidoMD1.CondicaoPagamento.IdfTipo + "' ");

            spn_condicaoPagamento.ConfiguraSpinner(this, Resource.Layout.LayoutSpinnerSelectedDerivacaoMD1, Resource.Layout.LayoutSpinnerDropDownDerivacaoMD1, dtCondicaoPagamento);

            spn_condicaoPagamento.SetDisplayColumn("DSCNPG");
            spn_condicaoPagamento.SetValueColumn("CDCNPG");

            // A code missing from the filtered list leaves no selection; OnPosPostExecuteAsyncTask
            // then compares the item's condition with whatever the spinner returns.
            spn_condicaoPagamento.SetSelectedValue(Intent.GetStringExtra(INTENT_ES_COD_COND_PGTO));

            _lockChange = false;
        }

        /// <summary>
        /// Rebuilds the read-only information panel from the model: code, packaging, barcode,
        /// stock, trade percentage, table and unit prices, maximum discount, last purchase or
        /// return, margin, mean price, debit/credit balances and freight.
        /// </summary>
        private void CarregaCamposInformacoes()
        {
            // Removing leading zeros parses the code as Int64, so "000123" shows as "123". This
            // requires the product code to be all digits, since Int64.Parse throws otherwise.
            if (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda)
                GetTextView(Resource.Id.txt_produto).Text = Int64.Parse(_itemControle.Produto.Codigo).ToString();
            else
                GetTextView(Resource.Id.txt_produto).Text = _itemControle.Produto.Codigo;
            GetTextView(Resource.Id.txt_apresentacao).Text = MD_GlobalVars.SubstituiVazio(_itemControle.Produto.DesEmbalagem, "-");

            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeCodBarraProdutoPedido)
            {
                GetTextView(Resource.Id.txt_codbarraProdPed).Text = MD_GlobalVars.SubstituiVazio(_itemControle.Produto.CodBarrasProduto, "-");
            }

            // With branch stock enabled, the stock is for the order's branch and team; otherwise
            // the product's average stock is shown.
            if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaEstoqueFilial) GetTextView(Resource.Id.txt_estoque).Text = new Ldx_Object(_itemControle.Produto.QtdEstoqueFilial(_itemControle.Pedido.Filial.Codigo, _itemControle.Pedido.Equipe.Codigo)).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            else GetTextView(Resource.Id.txt_estoque).Text = new Ldx_Object(_itemControle.Produto.QtdEstoqueMedio).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            // Shown only under the same condition that keeps lin_percTroca visible in
            // ControlaExibicaoCampos.
            if (MDN_GlobalVars.ParametrosPerfil.QtdVendaCalcMediaPercTroca > 0 && MDN_GlobalVars.ParametrosPerfil.IdfTipoTroca == "0") GetTextView(Resource.Id.txt_percTroca).Text = new Ldx_Object(_itemControle.PercentualTroca()).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%";
            txv_vlrTabela.Text = new Ldx_Object(_itemControle.VlrTabela).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            // Unit price is the sale price divided by units per package; for example 12.00 for a
            // package of 6 shows 2.00. QtdUnitaria must be non-zero, since decimal division by
            // zero throws.
            txv_vlrUnitario.Text = new Ldx_Object(_itemControle.VlrVenda / _itemControle.Produto.QtdUnitaria).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeVlrSemST)
            {
                // Needs the current item because SelecionaVlrSemST receives _itemControle.
                decimal vlrSemST = _itemControle.Produto.SelecionaVlrSemST(_itemControle);
                txv_vlrSemST.Text = new Ldx_Object(vlrSemST).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            }
            if (!MDN_GlobalVars.ParametrosPerfil.IdfOcultaDescontoMaximo)
            {
                // Re-applies the quantity from the field so that the maximum discount shown
                // matches it. This can open the quantity-discount confirmation, and its finishing
                // steps then run after the dialog closes.
                AtualizaQuantidade();
                GetTextView(Resource.Id.txt_descontomax).Text = new Ldx_Object(_itemControle.PercDescontoMax).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%";
            }

            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeDadosUltCompraItem) GetTextView(Resource.Id.txt_dadosultcompra).Text = _itemControle.DadosUltimaCompra();
            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeUltDevolucaoProduto) GetTextView(Resource.Id.txt_UltDevolucao).Text = _itemControle.UltimaDevolucaoProdutoCliente();
            if (MDN_GlobalVars.ParametrosPerfil.IdfCalculoMargemBruta) txv_percMargemBruta.Text = new Ldx_Object(_itemControle.PercMargemBruta).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%";
            if (MDN_GlobalVars.ParametrosPerfil.IdfCalcExibePrMedioPed) txv_vlrPrecoMedio.Text = new Ldx_Object(_itemControle.Pedido.VlrPrecoMedio).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;

            // The balance texts are taken as received from the caller, one pair for per-seller
            // mode and one total for per-order mode.
            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeSaldoDebitoCreditoTelaItemPedido)
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfMantemSaldoDebitoCredito == EN_TipoDebitoCredito.CALCULA_POR_VENDEDOR)
                {
                    GetTextView(Resource.Id.txt_delcretPrevisto).Text = Intent.GetStringExtra(INTENT_E_SAL_DEB_CRED_PREVISTO);
                    GetTextView(Resource.Id.txt_debcretOficial).Text = Intent.GetStringExtra(INTENT_E_SAL_DEB_CRED_OFICIAL);
                }
                else if (MDN_GlobalVars.ParametrosPerfil.IdfMantemSaldoDebitoCredito == EN_TipoDebitoCredito.CALCULA_POR_PEDIDO)
                {
                    GetTextView(Resource.Id.txt_saldototalDebCret).Text = Intent.GetStringExtra(INTENT_E_SAL_DEB_CRED_PREVISTO);
                }
            }

            // The campaign element row is hidden outside campaign mode.
            if (!_itemControle.Pedido.IsCampanhaDesconto) GetTableRow(Resource.Id.lin_codelemcamp).Visibility = ViewStates.Gone;
            // Freight is recomputed on every refresh of the panel, so a branch or product change
            // is reflected.
            AtualizaValorFreteItem();
        }

        /// <summary>
        /// Writes all editable negotiation fields and enables controls from the model. Callers hold
        /// _lockChange, because each Text assignment here would otherwise fire its handler and
        /// recalculate from half-written values.
        /// </summary>
        private void CarregaCamposNegociacao()
        {
            // The suggested discount is looked up by team, product group and client group; it is
            // used only for new items outside campaign mode when the profile enables it.
            MD_DescontoSugestivo descSugestivo = new MD_DescontoSugestivo(_itemControle.Pedido.Equipe.Codigo, _itemControle.Produto.Grupo.Codigo, _itemControle.Pedido.Cliente.CodGrupo);

            // Values are formatted with the global decimal count.
            edt_vlrVenda.Text = new Ldx_Object(_itemControle.VlrVenda).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            edt_vlrUnitario.Text = new Ldx_Object(_itemControle.VlrVenda / _itemControle.Produto.QtdUnitaria).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            edt_vlrUnitario.Text = new Ldx_Object(_itemControle.VlrVenda / _itemControle.Produto.QtdUnitaria).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;

            // The table tested for minimum grouping is the order's when tables are chosen per
            // order and the item's otherwise. IncrementaQuantidade repeats the same choice.
            MD_CadTabelaPrecos tabelaPedido;
            if (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.PEDIDO)
                tabelaPedido = _itemControle.Pedido.TabPreco;
            else
                tabelaPedido = _itemControle.TabPreco;
            // coloca desconto sugestivo
            if (MDN_GlobalVars.ParametrosPerfil.idfDescontoSugestivo == true && !descSugestivo.IsEmpty && _itemControle.IsEmpty && !_itemControle.Pedido.IsCampanhaDesconto)
                edt_desconto.Text = new Ldx_Object(descSugestivo.PercDescontoSugestivo).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            else
                edt_desconto.Text = new Ldx_Object(_itemControle.PercDescAcres).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            
            // Subtotal = total + ST + IPI + accessory expense; for example 100.00 + 8.00 + 5.00 +
            // 2.00 = 115.00. The same sum is repeated wherever prices change.
            txv_subtotal.Text = new Ldx_Object(_itemControle.VlrTotal + _itemControle.VlrST + _itemControle.VlrIPI + _itemControle.VlrDespAcessoria).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;

            // Fractional products show the quantity with the global decimals, whole-unit products
            // with 0. The desired catalog quantity, when present, replaces the model's.
            if (_itemControle.Produto.IdfQtdeFracionaria || _itemControle.Produto.IdfQtdeFracionariaComp)
            {
                if (!_itemDesejado.IsEmpty) edt_quantidade.Text = new Ldx_Object(_itemDesejado.QtdDesejada).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
                else edt_quantidade.Text = new Ldx_Object(_itemControle.QtdVenda).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            }
            else
            {
                if (!_itemDesejado.IsEmpty) edt_quantidade.Text = new Ldx_Object(_itemDesejado.QtdDesejada).DecimalFormat(0).AsString;
                else edt_quantidade.Text = new Ldx_Object(_itemControle.QtdVenda).DecimalFormat(0).AsString;
            }

            // The step uses grouping only when the product has a minimum grouping and both the
            // order's condition and the chosen table consider it. Example: minimum 6,
            // complementary 24 and complementary validation on give a step of 24 at quantity 30
            // and a step of 6 at quantity 12.
            if (_itemControle.Produto.AgrupMinimo != 0 && _itemControle.Pedido.CondicaoPagamento.IdfConsideraAgrupMinimo && tabelaPedido.IdfConsideraAgrupMin)
            {
                // Math.Abs keeps the step positive, because the − button negates it.
                if (MDN_GlobalVars.ParametrosPerfil.IdfValidaAgrupamentoComplementar && _itemControle.Produto.AgrupComplementar != 0 && _itemControle.QtdVenda >= _itemControle.Produto.AgrupComplementar) _qtdeIncremento = Math.Abs(_itemControle.Produto.AgrupComplementar);
                else _qtdeIncremento = Math.Abs(_itemControle.Produto.AgrupMinimo);
            }
            else _qtdeIncremento = 1;

            // The tax labels are written only when each tax is calculated, matching the visibility
            // rules.
            if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaIPI) txv_vlrIPI.Text = new Ldx_Object(_itemControle.VlrIPI).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaST != EN_Calculo_Sub_Tribu.NAO) txv_vlrST.Text = new Ldx_Object(_itemControle.VlrST).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;

            // Gift lines of a saved item cannot be edited: every input is disabled and save/remove
            // are hidden. Gift quantities change only through ValidaBrinde or RemoveItem on the
            // generating item.
            if (!_itemControle.IsEmpty && _itemControle.InseridoComoBrinde())
            {
                edt_vlrVenda.Enabled = false;
                edt_desconto.Enabled = false;
                edt_quantidade.Enabled = false;
                spn_unidade.Enabled = false;
                ibt_mais.Enabled = false;
                ibt_menos.Enabled = false;
                ibt_descCascata.Enabled = false;
                spn_tabelaPrecos.Enabled = false;
                ibt_decVlrVenda.Enabled = false;
                ibt_incVlrVenda.Enabled = false;
                ibt_decDesconto.Enabled = false;
                ibt_incDesconto.Enabled = false;

                // Hiding the save button is the only thing that keeps ConfirmaItem from running
                // for a gift line.
                ibt_gravar.Visibility = ViewStates.Gone;
                ibt_remover.Visibility = ViewStates.Gone;
            }
            else
            {
                edt_quantidade.Enabled = true;
                spn_unidade.Enabled = true;
                ibt_mais.Enabled = true;
                ibt_menos.Enabled = true;
                ibt_descCascata.Enabled = true;
                spn_tabelaPrecos.Enabled = true;
                ibt_decVlrVenda.Enabled = true;
                ibt_incVlrVenda.Enabled = true;
                ibt_decDesconto.Enabled = true;
                ibt_incDesconto.Enabled = true;

                // Remove is offered only for items already stored in the order.
                if (_itemControle.IsEmpty) ibt_remover.Visibility = ViewStates.Gone;
                else ibt_remover.Visibility = ViewStates.Visible;

                ibt_gravar.Visibility = ViewStates.Visible;
                // A promotional price locks price and discount unless the profile allows either a
                // discount or a markup on promotions.
                if (_itemControle.IdfPromocao && !MDN_GlobalVars.ParametrosPerfil.IdfPermiteDescPromocao && !MDN_GlobalVars.ParametrosPerfil.IdfPermiteAcrescPromocao)
                {
                    edt_vlrVenda.Enabled = false;
                    edt_desconto.Enabled = false;
                    ibt_descCascata.Enabled = false;
                    ibt_decVlrVenda.Enabled = false;
                    ibt_incVlrVenda.Enabled = false;
                    ibt_decDesconto.Enabled = false;
                    ibt_incDesconto.Enabled = false;
                }
                else
                {
                    edt_vlrVenda.Enabled = true;
                    edt_desconto.Enabled = true;
                    ibt_descCascata.Enabled = true;
                    ibt_decVlrVenda.Enabled = true;
                    ibt_incVlrVenda.Enabled = true;
                    ibt_decDesconto.Enabled = true;
                    ibt_incDesconto.Enabled = true;
                }
            }

            // When the unit price is negotiated, the package price and its +/− buttons are locked,
            // so price changes go through edt_vlrUnitario. Otherwise the editable unit-price row
            // is hidden. This runs after the blocks above and overrides their enabling of
            // edt_vlrVenda.
            if (MDN_GlobalVars.ParametrosGlobais.IdfNegociaVlrUnit)
            {
                edt_vlrVenda.Enabled = false;
                ibt_decVlrVenda.Enabled = false;
                ibt_incVlrVenda.Enabled = false;
            }
            else GetTableRow(Resource.Id.lin_vlrNegociado).Visibility = ViewStates.Gone;

            // Selecting while the lock is held keeps spn_condicaoPagamento_ItemSelected from
            // recalculating.
            if (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1" && !_itemControle.IsEmpty) spn_condicaoPagamento.SetSelectedValue(_itemControle.CondicaoPagamento.Codigo);
            // The note texts are loaded only when their fields are visible, so GravaItem reads
            // back what was shown.
            if (_itemControle.Pedido.Cliente.IdfAplicDespAcessoria) txv_despAcessoria.Text = new Ldx_Object(_itemControle.VlrDespAcessoria).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            if (MDN_GlobalVars.ParametrosGlobais.TamanhoMaxNota1 > 0) GetEditText(Resource.Id.edt_nota1).Text = _itemControle.DsNota1;
            if (MDN_GlobalVars.ParametrosGlobais.TamanhoMaxNota2 > 0) GetEditText(Resource.Id.edt_nota2).Text = _itemControle.DsNota2;
        }

        /// <summary>
        /// qtd is ± the current step and must be non-zero, because it is used as a modulo divisor.
        /// The shown callers pass _qtdeIncremento, which is either 1 or the absolute value of a
        /// non-zero grouping. Writing edt_quantidade without the lock fires
        /// edt_quantidade_TextChanged, which recalculates the model from the new text.
        /// </summary>
        private void IncrementaQuantidade(decimal qtd)
        {
            MD_CadTabelaPrecos tabelaPedido;
            if (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.PEDIDO)
                tabelaPedido = _itemControle.Pedido.TabPreco;
            else
                tabelaPedido = _itemControle.TabPreco;
            // At or above 999,999,999 only decreases are allowed.
            if (_itemControle.QtdVenda >= 999999999 && qtd > 0) return;

            // The modulo uses the typed text, not QtdVenda, so a quantity typed by hand is
            // realigned to the step before moving; an empty field is treated as 0.
            decimal qtdDigitada = edt_quantidade.Text.Trim().Length > 0 ? Convert.ToDecimal(edt_quantidade.Text.Trim()) : 0;
            // Example with step 6 and 10 typed: going up gives (trunc(10/6)+1)×6 = 12, going down
            // gives trunc(10/−6)×−6 = 6. With 12 typed, 12 % 6 is 0, so QtdVenda moves by one step
            // to 18.
            if (qtdDigitada % qtd != 0)
            {
                // decimal % keeps the sign of the dividend, so the remainder test works the same
                // for negative steps.
                if (qtd > 0)
                    _itemControle.QtdVenda = ((Math.Truncate(qtdDigitada / qtd)) + 1) * qtd;
                else _itemControle.QtdVenda = Math.Truncate(qtdDigitada / qtd) * qtd;
            }
            else
            {
                // This adds to QtdVenda, not to the typed value; the two match because the text
                // handler has already copied the typed quantity into the model.
                _itemControle.QtdVenda += qtd;
            }

            // Clamped to a range of 0 to 32767, unless IdfQtdeSup32767 allows more;
            // ValidaInsercaoItem enforces the same cap when saving.
            if (_itemControle.QtdVenda < 0) _itemControle.QtdVenda = 0;
            // The 32767 cap is the same one ValidaInsercaoItem rejects with a message.
            if (!MDN_GlobalVars.ParametrosPerfil.IdfQtdeSup32767 && _itemControle.QtdVenda > 32767) _itemControle.QtdVenda = 32767;
            if (_itemControle.Produto.IdfQtdeFracionaria) edt_quantidade.Text = new Ldx_Object(_itemControle.QtdVenda).AsDecimal.ToString();
            else edt_quantidade.Text = new Ldx_Object(_itemControle.QtdVenda).AsDecimal.ToString();

            // The grouping step switches only when complementary validation is on, both groupings
            // are non-zero with complementary > minimum, and the condition and table consider
            // grouping.
            if (MDN_GlobalVars.ParametrosPerfil.IdfValidaAgrupamentoComplementar && _itemControle.Produto.AgrupComplementar != 0 && _itemControle.Produto.AgrupComplementar > _itemControle.Produto.AgrupMinimo && _itemControle.Produto.AgrupMinimo != 0 && _itemControle.Pedido.CondicaoPagamento.IdfConsideraAgrupMinimo && tabelaPedido.IdfConsideraAgrupMin) AlteraIncrementoAgrupamentoProduto();
        }

        /// <summary>
        /// Switches the step between the minimum and complementary groupings as the quantity
        /// crosses AgrupComplementar, snapping the text. With minimum 6 and complementary 24: going
        /// up 24→30 finds 30−6 = 24, so the text becomes 48 with step 24. Going down 24→0 gives 4×6
        /// = 24, which equals complementary, so the text becomes 18 with step 6.
        /// </summary>
        private void AlteraIncrementoAgrupamentoProduto()
        {
            decimal quantidade = 0;
            quantidade = new Ldx_Object(edt_quantidade.Text).AsDecimal;


            // The step changes only when it is not already the target value, so repeated taps in
            // the same range step normally.
            if (quantidade > _itemControle.Produto.AgrupComplementar && _qtdeIncremento != _itemControle.Produto.AgrupComplementar)
            {
                decimal QtdDecrementado = quantidade - _itemControle.Produto.AgrupMinimo;
                if (QtdDecrementado == _itemControle.Produto.AgrupComplementar)
                {
                    edt_quantidade.Text = new Ldx_Object(QtdDecrementado + _itemControle.Produto.AgrupComplementar).AsDecimal.ToString();
                }
                else
                    edt_quantidade.Text = new Ldx_Object(_itemControle.Produto.AgrupComplementar).AsDecimal.ToString();

                _qtdeIncremento = Math.Abs(_itemControle.Produto.AgrupComplementar);
            }
            else if (quantidade < _itemControle.Produto.AgrupComplementar && _qtdeIncremento != _itemControle.Produto.AgrupMinimo)
            {
                // Rebuilds the largest multiple of the minimum up to the complementary value, then
                // moves one minimum step below it when it lands exactly on the complementary
                // value.
                edt_quantidade.Text = new Ldx_Object(new Ldx_Object(_itemControle.Produto.AgrupComplementar / _itemControle.Produto.AgrupMinimo).AsInteger * _itemControle.Produto.AgrupMinimo).AsDecimal.ToString();
                if (new Ldx_Object(edt_quantidade.Text).AsDecimal == _itemControle.Produto.AgrupComplementar) edt_quantidade.Text = new Ldx_Object(new Ldx_Object(edt_quantidade.Text).AsDecimal - _itemControle.Produto.AgrupMinimo).AsDecimal.ToString();

                _qtdeIncremento = Math.Abs(_itemControle.Produto.AgrupMinimo);
            }
        }

        /// <summary>
        /// Moves the sale price by qtd and clamps it at 0. The text is written under the lock, so
        /// AtualizaValorVenda is called directly instead of through the handler.
        /// </summary>
        private void IncrementaValorVenda(decimal qtd)
        {
            if (_lockChange) return;
            _lockChange = true;

            // The model's price is changed before the field, so the field shows the clamped value.
            _itemControle.VlrVenda += qtd;
            if (_itemControle.VlrVenda < 0) _itemControle.VlrVenda = 0;

            edt_vlrVenda.Text = new Ldx_Object(_itemControle.VlrVenda).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;

            // Recomputes discount, taxes and totals from the written text and clears cascade
            // discounts.
            AtualizaValorVenda();

            _lockChange = false;
        }

        /// <summary>
        /// Moves the discount by ±1 point and caps it at 100. There is no lower clamp, so pressing
        /// − repeatedly goes below 0, which the signed input accepts.
        /// </summary>
        private void IncrementaDesconto(decimal qtd)
        {
            if (_lockChange) return;
            _lockChange = true;

            // Example: 99.5 + 1 = 100.5 is capped to 100.
            _itemControle.PercDescAcres += qtd;
            if (_itemControle.PercDescAcres > 100) _itemControle.PercDescAcres = 100;

            edt_desconto.Text = new Ldx_Object(_itemControle.PercDescAcres).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;

            // true clears cascade percentages, since a manual change replaces them.
            AtualizaDesconto(true);

            _lockChange = false;
        }

        /// <summary>
        /// A lone "-" typed as the start of a negative number counts as empty, so the value is 0.
        /// Otherwise decimal.Parse reads the text in the current culture. The model derives the
        /// discount from the new price, and the dependent labels are refreshed. Callers hold the
        /// lock, so writing edt_desconto here does not re-enter.
        /// </summary>
        private void AtualizaValorVenda()
        {
            string vlrBase = "";
            // Without this test, decimal.Parse("-") would throw while the user is typing a sign.
            if (edt_vlrVenda.Text.Trim() != "-") vlrBase = edt_vlrVenda.Text.Trim();

            // Empty text means 0.
            _itemControle.AtualizaValorVenda(vlrBase.Length > 0 ? decimal.Parse(vlrBase) : 0);
            edt_desconto.Text = new Ldx_Object(_itemControle.PercDescAcres).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            // When the unit price is negotiated, its editable field is left alone here so that the
            // user's typing in it is not overwritten.
            if (!MDN_GlobalVars.ParametrosGlobais.IdfNegociaVlrUnit) txv_vlrUnitario.Text = new Ldx_Object(_itemControle.VlrVenda / _itemControle.Produto.QtdUnitaria).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            txv_subtotal.Text = new Ldx_Object(_itemControle.VlrTotal + _itemControle.VlrST + _itemControle.VlrIPI + _itemControle.VlrDespAcessoria).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            if (MDN_GlobalVars.ParametrosPerfil.IdfCalculoMargemBruta) txv_percMargemBruta.Text = new Ldx_Object(_itemControle.PercMargemBruta).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%";
            if (MDN_GlobalVars.ParametrosPerfil.IdfCalcExibePrMedioPed) txv_vlrPrecoMedio.Text = new Ldx_Object(_itemControle.Pedido.VlrPrecoMedio).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            AtualizaCamposST_IPI();
            // Cascade percentages are cleared after every manual price change.
            ZeraDescontosCascata();
        }

        /// <summary>
        /// Mirrors AtualizaValorVenda for the per-unit field: the model derives price and discount
        /// from the unit value, and both text fields are rewritten while the caller holds the lock.
        /// </summary>
        private void AtualizaValorUnitario()
        {
            string vlrBase = "";
            if (edt_vlrUnitario.Text.Trim() != "-") vlrBase = edt_vlrUnitario.Text.Trim();

            // A lone "-" or empty text is taken as 0.
            _itemControle.AtualizaValorUnitario(vlrBase.Length > 0 ? decimal.Parse(vlrBase) : 0);
            edt_desconto.Text = new Ldx_Object(_itemControle.PercDescAcres).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            edt_vlrVenda.Text = new Ldx_Object(_itemControle.VlrVenda).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            txv_subtotal.Text = new Ldx_Object(_itemControle.VlrTotal + _itemControle.VlrST + _itemControle.VlrIPI + _itemControle.VlrDespAcessoria).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            if (MDN_GlobalVars.ParametrosPerfil.IdfCalculoMargemBruta) txv_percMargemBruta.Text = new Ldx_Object(_itemControle.PercMargemBruta).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%";
            if (MDN_GlobalVars.ParametrosPerfil.IdfCalcExibePrMedioPed) txv_vlrPrecoMedio.Text = new Ldx_Object(_itemControle.Pedido.VlrPrecoMedio).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;

            AtualizaCamposST_IPI();
            ZeraDescontosCascata();
        }

        /// <summary>
        /// Recomputes each tax only when its calculation is enabled, and writes its label right
        /// after, so each label matches the model.
        /// </summary>
        private void AtualizaCamposST_IPI()
        {
            if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaIPI)
            {
                _itemControle.AtualizaValorIPI();
                txv_vlrIPI.Text = new Ldx_Object(_itemControle.VlrIPI).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            }
            if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaST != EN_Calculo_Sub_Tribu.NAO)
            {
                _itemControle.AtualizaValorST();
                txv_vlrST.Text = new Ldx_Object(_itemControle.VlrST).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            }
        }

        /// <summary>
        /// Manual edits of price, unit price or discount call this, so the five percentages from
        /// AC_DescontoCascata are dropped. The cascade result path calls AtualizaDesconto(false) to
        /// keep them.
        /// </summary>
        private void ZeraDescontosCascata()
        {
            _itemControle.PercCascata1 = 0;
            _itemControle.PercCascata2 = 0;
            _itemControle.PercCascata3 = 0;
            _itemControle.PercCascata4 = 0;
            _itemControle.PercCascata5 = 0;
        }

        /// <summary>
        /// Reads the discount; a lone "-" or empty text counts as 0. The model derives the price,
        /// which is written under the lock. This method always leaves _lockChange false, even when
        /// the caller held it, so callers that still need the guard set it again, as
        /// spn_tabelaPrecos_ItemSelected does.
        /// </summary>
        private void AtualizaDesconto(bool zeraDescCascata)
        {
            string desconto = "";
            if (edt_desconto.Text.Trim() != "-") desconto = edt_desconto.Text.Trim();

            // The model works out the sale price from the percentage, and the text fields are
            // refreshed from it below.
            _itemControle.AtualizaDesconto(desconto.Length > 0 ? decimal.Parse(desconto) : 0);
            // Writing the price fields here would otherwise fire their handlers and recompute the
            // discount from the rounded text.
            _lockChange = true;
            edt_vlrVenda.Text = new Ldx_Object(_itemControle.VlrVenda).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            // With unit-price negotiation, the editable unit field is updated; otherwise the
            // read-only label is.
            if (MDN_GlobalVars.ParametrosGlobais.IdfNegociaVlrUnit) edt_vlrUnitario.Text = new Ldx_Object(_itemControle.VlrVenda / _itemControle.Produto.QtdUnitaria).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            else txv_vlrUnitario.Text = new Ldx_Object(_itemControle.VlrVenda / _itemControle.Produto.QtdUnitaria).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            // Released before the labels, which have no handlers.
            _lockChange = false;
            txv_subtotal.Text = new Ldx_Object(_itemControle.VlrTotal + _itemControle.VlrST + _itemControle.VlrIPI + _itemControle.VlrDespAcessoria).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            if (MDN_GlobalVars.ParametrosPerfil.IdfCalculoMargemBruta) txv_percMargemBruta.Text = new Ldx_Object(_itemControle.PercMargemBruta).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%";
            if (MDN_GlobalVars.ParametrosPerfil.IdfCalcExibePrMedioPed) txv_vlrPrecoMedio.Text = new Ldx_Object(_itemControle.Pedido.VlrPrecoMedio).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            AtualizaCamposST_IPI();
            if (zeraDescCascata) ZeraDescontosCascata();
        }

        /// <summary>
        /// Reads the quantity (empty = 0) and updates the model. It then asks whether a quantity
        /// discount applies. With a confirmation message, the answer decides whether to apply or
        /// remove the discount, and FinalizaAtualizaQuantidade runs later from the dialog. Without
        /// a message, the discount is applied when exec is true.
        /// </summary>
        private void AtualizaQuantidade()
        {
            // decimal.Parse uses the current culture and expects the text allowed by the quantity
            // filter.
            _itemControle.AtualizaQuantidade(edt_quantidade.Text.Trim().Length > 0 ? decimal.Parse(edt_quantidade.Text.Trim()) : 0, true);

            string msgConfirma = "";
            // exec and the message are independent: a message means the user decides, and exec
            // alone applies without asking.
            bool exec = _itemControle.ValidaAplicaDescontoQuantidade(true, ref msgConfirma);

            // The dialog cannot be dismissed by tapping outside it (last argument false), so one
            // of the two callbacks always finishes the update.
            if (!string.IsNullOrEmpty(msgConfirma))
            {
                Ldx_AlertDialog.Confirmar(msgConfirma, this, (b, c) =>
               {
                   _itemControle.AplicaDescontoQuantidade(true);
                   FinalizaAtualizaQuantidade();
               }, (b, c) =>
               {
                   _itemControle.RemoverDescontoQuantidade(false);
                   FinalizaAtualizaQuantidade();
               }, false);
                // The return leaves the finishing steps to the dialog callbacks; running them here
                // too would refresh twice with the old discount.
                return;
            }

            // The argument true is passed to AplicaDescontoQuantidade both here and in the
            // dialog's yes branch.
            if (exec) _itemControle.AplicaDescontoQuantidade(true);

            FinalizaAtualizaQuantidade();
        }

        /// <summary>
        /// Refreshes everything that depends on quantity: accessory expense, taxes, maximum
        /// discount, table value, unit price and subtotal. Price fields and discount are written
        /// under the lock. Like AtualizaDesconto, it leaves the lock false.
        /// </summary>
        private void FinalizaAtualizaQuantidade()
        {
            AtualizaDespesaAcessoria();
            AtualizaCamposST_IPI();

            if (!MDN_GlobalVars.ParametrosPerfil.IdfOcultaDescontoMaximo)
            {
                GetTextView(Resource.Id.txt_descontomax).Text = new Ldx_Object(_itemControle.PercDescontoMax).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%";
            }

            txv_vlrTabela.Text = new Ldx_Object(_itemControle.VlrTabela).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            txv_vlrUnitario.Text = new Ldx_Object(_itemControle.VlrVenda / _itemControle.Produto.QtdUnitaria).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            txv_subtotal.Text = new Ldx_Object(_itemControle.VlrTotal + _itemControle.VlrST + _itemControle.VlrIPI + _itemControle.VlrDespAcessoria).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            // The writes below would otherwise fire the price and discount handlers.
            _lockChange = true;
            edt_vlrVenda.Text = new Ldx_Object(_itemControle.VlrVenda).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            edt_vlrUnitario.Text = new Ldx_Object(_itemControle.VlrVenda / _itemControle.Produto.QtdUnitaria).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            if (MDN_GlobalVars.ParametrosPerfil.IdfCalculoMargemBruta) txv_percMargemBruta.Text = new Ldx_Object(_itemControle.PercMargemBruta).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%";
            // The model's discount is shown when the item is stored or its quantity differs from
            // the previous one. Otherwise, in campaign mode, the maximum discount is shown; if
            // neither applies, the field keeps its text.
            if (_itemControle.VerificaItemInserido() || _itemControle.QuantidadeAnterior() != _itemControle.QtdVenda) edt_desconto.Text = new Ldx_Object(_itemControle.PercDescAcres).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            else if (_itemControle.Pedido.IsCampanhaDesconto) edt_desconto.Text = new Ldx_Object(_itemControle.PercDescontoMax).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            _lockChange = false;
            if (MDN_GlobalVars.ParametrosPerfil.IdfCalcExibePrMedioPed) AtualizaPrecoMedioPedido();
        }

        /// <summary>
        /// Returns Ok with a filter chosen from the item's quantity-discount type (GRUPO, SUBGRUPO
        /// or NENHUM), sent back under INTENT_S_FILTRA together with the usual item extras, and
        /// closes the screen.
        /// </summary>
        private void AbreListaProdutos()
        {
            string filtra = "NENHUM";
            // The local filtra hides the field of the same name, so only this method sends GRUPO
            // or SUBGRUPO.
            if (_itemControle.IdfTipoDescQuant == EN_TipoDescQuant.GRUPO) filtra = "GRUPO";
            else if (_itemControle.IdfTipoDescQuant == EN_TipoDescQuant.SUBGRUPO) filtra = "SUBGRUPO";

            var intent = new Intent();
            intent.PutExtra(INTENT_ES_COD_PRODUTO, _itemControle.Produto.Codigo);
            intent.PutExtra(INTENT_ES_COD_COND_PGTO, _itemControle.CondicaoPagamento.Codigo);
            intent.PutExtra(INTENT_S_QTD_NEGOCIADA, (float)_itemControle.QuantidadeNegociadaProduto());
            intent.PutExtra(INTENT_S_ATUALIZOU_BRINDE, _atualizouBrinde);
            intent.PutExtra(INTENT_ES_COD_POCO, _itemControle.PoliticaComercial.Codigo);
            intent.PutExtra(INTENT_ES_COD_CAMP, _itemControle.CampanhaDesconto.Codigo);
            intent.PutExtra(INTENT_S_FILTRA, filtra);

            // The campaign code is sent as it is, without the campaign-mode test used in
            // OnBackPressed.
            SetResult(Result.Ok, intent);
            Finish();
        }

        /// <summary>
        /// Does nothing when the spinner has no selection (position −1). Otherwise the model takes
        /// the table, and the unit is recalculated with apenasUnidade = true, so the discount and
        /// information panel are not rewritten here.
        /// </summary>
        private void AtualizaTabelaPrecos()
        {
            // An empty table list leaves the model's table unchanged.
            if (spn_tabelaPrecos.SelectedItemPosition >= 0)
            {
                _itemControle.AtualizaTabelaPrecos(spn_tabelaPrecos.GetSelectedValue());
                AtualizaUnidadeAlternativa(true);
            }
        }

        /// <summary>
        /// Applies the selected unit, or the product's default when nothing is selected. With
        /// apenasUnidade false, the discount is also reapplied (keeping cascade percentages) and
        /// the information panel rebuilt. Accessory expense and mean price are always refreshed.
        /// </summary>
        private void AtualizaUnidadeAlternativa(bool apenasUnidade)
        {
            // false is passed as the second argument in both branches.
            if (spn_unidade.IsSelected()) _itemControle.AtualizaUnidadeAlternativa(spn_unidade.GetSelectedValue(), false);
            else _itemControle.AtualizaUnidadeAlternativa(_itemControle.Produto.DesUnidade, false);

            // Callers coming from price-table changes pass true, because they rewrite the panels
            // themselves.
            if (!apenasUnidade)
            {
                AtualizaDesconto(false);
                CarregaCamposInformacoes();
            }

            // Accessory expense depends on the item values just updated, so it runs after the unit
            // change.
            AtualizaDespesaAcessoria();
            if (MDN_GlobalVars.ParametrosPerfil.IdfCalcExibePrMedioPed) AtualizaPrecoMedioPedido();
        }

        /// <summary>
        /// Only clients flagged with IdfAplicDespAcessoria have the expense calculated and shown.
        /// </summary>
        private void AtualizaDespesaAcessoria()
        {
            if (_itemControle.Pedido.Cliente.IdfAplicDespAcessoria)
            {
                _itemControle.CalculaDespesaAcessoria();
                txv_despAcessoria.Text = new Ldx_Object(_itemControle.VlrDespAcessoria).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            }
        }

        /// <summary>
        /// Keeps the screen open on the same product after a save or delete when derivations are
        /// used. The derivation list is reloaded under the lock, so ItemSelected does not rebuild
        /// the item, and the product's derivation is reselected. The lock is released before
        /// CarregaDadosItemSelecionado, which returns at once while it is held.
        /// </summary>
        private void AtualizaNegociacaoDerivacao()
        {
            // SetSelectedValue below would otherwise run spn_derivacao_ItemSelected with its alert
            // check.
            _lockChange = true;
            CarregaSpinnerDerivacao(false);
            spn_derivacao.SetSelectedValue(_itemControle.Produto.CodDerivacao);
            // Must be released here or CarregaDadosItemSelecionado would do nothing.
            _lockChange = false;
            CarregaDadosItemSelecionado(false);
        }

        /// <summary>
        /// Recomputes the order's mean price, which changes with this item's price and quantity.
        /// </summary>
        private void AtualizaPrecoMedioPedido()
        {
            _itemControle.Pedido.CalculaPrecoMedio();
            txv_vlrPrecoMedio.Text = new Ldx_Object(_itemControle.Pedido.VlrPrecoMedio).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
        }

        /// <summary>
        /// Resets the item's freight to 0 first, so items outside freight mode "5" or
        /// freight-calculating modalities store no freight. Otherwise freight = region freight ×
        /// product multiplier, rounded to the global decimals; for example 10.00 × 1.5 = 15.00.
        /// </summary>
        public void AtualizaValorFreteItem()
        {
            // The label is updated only in the freight branch; its row is hidden in the other
            // case.
            _itemControle.VlrFreteItem = 0;
            if (MDN_GlobalVars.ParametrosGlobais.IdfFrete == "5" && _itemControle.Pedido.TipoFreteModalidade.IdfCalculaFrete)
            {
                // Rounding happens before storage, so the saved value matches the label.
                _itemControle.VlrFreteItem = new Ldx_Object(_itemControle.Pedido.Cliente.RegiaoFrete.ValorFrete * _itemControle.Produto.VlrMultiplicadorFrete).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                txv_valorFrete.Text = new Ldx_Object(_itemControle.VlrFreteItem).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            }
        }

        /// <summary>
        /// Doubles each single quote for use inside a quoted SQL literal; null passes through
        /// unchanged.
        /// </summary>
        private static string EscapaSql(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        // ****
        // Itens
        // ****

        private void ConfirmaItem()
        {

            // The item limit applies only to new items; for example with a maximum of 50 and 50
            // items already negotiated, inclusion is refused, while editing a saved item is still
            // allowed.
            if (MDN_GlobalVars.ParametrosGlobais.QtdMaxItensPedido > 0 && _itemControle.IsEmpty && _itemControle.Pedido.QtdItensNegociados() >= MDN_GlobalVars.ParametrosGlobais.QtdMaxItensPedido)
            {
                Ldx_AlertDialog.Alerta("A quantidade máxima permitida de " + MDN_GlobalVars.ParametrosGlobais.QtdMaxItensPedido + " itens por pedido foi atingida!\n\n" +
                                       "Para inserir novos itens é necessário abrir um novo pedido para o cliente!", this, null, true);
                return;
            }

            string msgProdCli = "";
            // The client's maximum quantity per product is checked only for condition type "N"
            // when the profile asks for it.
            if (MDN_GlobalVars.ParametrosPerfil.IdfValidaQtdMaxProdCli && _itemControle.Pedido.CondicaoPagamento.IdfTipo == "N")
                if (!_itemControle.ValidaQtdMaxProdCli(ref msgProdCli))
                {
                    Ldx_AlertDialog.Alerta(msgProdCli, this, null, true);
                    return;
                }

            // When any condition-to-product release rows exist, the product must be released for
            // the order's condition.
            if (MD_Produto.ExisteRegTMVOCNDPGTOPROD())
            {
                if (!_itemControle.ValidaCondPgtoLibProd())
                {
                    Ldx_AlertDialog.Alerta("Este produto não pode ser negociado na condição de pagamento " + _itemControle.Pedido.CondicaoPagamento.Descricao, this, null, true);
                    return;
                }
            }

            // In campaign mode, promotion and quantity-discount flags and the range are cleared,
            // and debit/credit values are recomputed before validation, so the checks see campaign
            // pricing only.
            if (_itemControle.Pedido.IsCampanhaDesconto)
            {
                _itemControle.IdfPromocao = false;
                _itemControle.IdfDescontoQuantidade = false;
                _itemControle.NroInicioDescQuant = 0;
                _itemControle.NroFimDescQuant = 0;
                // The debit/credit table value is updated before the amount, which is derived from
                // it.
                _itemControle.AtualizaValorTabelaDebitoCredito();
                _itemControle.AtualizaValorDebitoCredito();
            }

            // Validation starts at VALIDA_NEGOCIACAO on a background task. Its result arrives in
            // OnPosPostExecuteAsyncTask, which may save, open another screen or stop.
            new AST_ValidaNegociacaoItem(_itemControle, this) { ID = (int)EN_IdAsyncTask.VALIDA_NEGOCIACAO, OnPosPostExecute = OnPosPostExecuteAsyncTask }.Execute(EN_InicioAsyncTaskValidacaoItem.VALIDA_NEGOCIACAO);
        }

        /// <summary>
        /// Runs only after validation returns CONTINUA. It prepares policy, campaign, notes,
        /// sequence, freight and status, then inserts a new item or updates a stored one. A result
        /// ≤ 0 logs and shows an error without leaving. On success it refreshes the mean price,
        /// warns when quantity-discount group items changed, and finishes.
        /// </summary>
        private void GravaItem()
        {
            bool exibeMsg = true;
            // A stored division whose quantity changed asks the user to redo the division. The
            // "division allowed" toast is then suppressed, and the save still continues.
            if (_itemControle.Produto.IdfDivideQtadeNegociadaItem && !string.IsNullOrEmpty(_itemControle.DesDivisaoQtdeNegociada.Trim()) && _itemControle.QuantidadeAnterior() != Decimal.Parse(edt_quantidade.Text.Trim()))
            {
                exibeMsg = false;
                Ldx_AlertDialog.Alerta("Confirme a divisão considerando a nova quantidade negociada!", this, (b, c) => { AbreDivisaoQuantidadeNegociada(); }, true, ENN_TipoAlerta.NEGATIVO);
            }

            // The policy comes from the launching intent, so an item opened with a policy code
            // keeps it on save.
            string CD_POCO = Intent.GetStringExtra(INTENT_ES_COD_POCO);
            string CD_CAMP = "";

            if (_itemControle.Pedido.IsCampanhaDesconto)
            {
                // With a negotiated quantity in campaign mode, price, discount and quantity are
                // recomputed from the current field texts before saving. These calls run without
                // the lock, so their writes also fire the field handlers.
                if (_itemControle.QuantidadeNegociadaProduto() > 0)
                {
                    AtualizaValorVenda();
                    AtualizaDesconto(false);
                    AtualizaQuantidade();
                }

                CD_CAMP = _itemControle.Pedido.CampanhaDesconto.Codigo;
            }

            // "0" and null both mean no policy.
            if (CD_POCO != "0" && CD_POCO != null) _itemControle.PoliticaComercial = new MD_PoliticaComercial(CD_POCO);
            if (CD_CAMP != "" && CD_CAMP != null)
            {
                _itemControle.CampanhaDesconto = new MD_CampanhaDesconto(CD_CAMP);
                // The quantity in the default unit starts as the sold quantity and is converted
                // from the selected unit when alternative units are used.
                _itemControle.QtdVendidaUnidadePadrao = _itemControle.QtdVenda;
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaUnidAlternativas)
                {
                    // With no unit selected, the product's default unit is used for the
                    // conversion.
                    if (spn_unidade.SelectedItemPosition >= 0) _itemControle.AtualizaQuantidadeVendidaNaUnidadePadrao(spn_unidade.GetSelectedValue());
                    else _itemControle.AtualizaQuantidadeVendidaNaUnidadePadrao(_itemControle.Produto.DesUnidade);
                }
            }

            // Note texts are trimmed and passed through Ldx_Object.DelSql before being stored.
            if (MDN_GlobalVars.ParametrosGlobais.TamanhoMaxNota1 > 0) _itemControle.DsNota1 = new Ldx_Object(GetEditText(Resource.Id.edt_nota1).Text.Trim()).DelSql().AsString;
            if (MDN_GlobalVars.ParametrosGlobais.TamanhoMaxNota2 > 0) _itemControle.DsNota2 = new Ldx_Object(GetEditText(Resource.Id.edt_nota2).Text.Trim()).DelSql().AsString;

            // The item gets the order's next sequence number on every save.
            _itemControle.AtualizaSequenciaItem(_itemControle.Pedido.GetProximoNroSequencia());
            AtualizaValorFreteItem();
            // Items saved while the order is in policy mode are stored with an open policy status.
            if (_itemControle.Pedido.IsPoliticaComercial) _itemControle.IdfStatusPoliticaComercial = EN_IdfStatusPoliticaComercial.ABERTA;

            // IsEmpty tells a new line from a stored one: new lines are inserted, stored ones
            // updated.
            if (_itemControle.IsEmpty)
            {
                // A return value of 0 or less counts as failure; the screen stays open with the
                // values typed.
                if (_itemControle.Insert() <= 0)
                {
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.INCLUIR, "ERRO ITEM [PEDIDO: " + _itemControle.Pedido.Codigo + " PRODUTO: " + _itemControle.Produto.Codigo + "]");
                    Ldx_AlertDialog.Erro("Não foi possível inserir o item!", this, null, true);
                    return;
                }
                else
                {
                    // The toast says whether division is available, based on the division button's
                    // visibility.
                    if (ibt_divQtdNegociada.Visibility != ViewStates.Visible) ShowToast("Item incluído com sucesso!");
                    else ShowToast("Item incluído com sucesso - Divisão da quantidade permitida!");
                }
            }
            else
            {
                if (_itemControle.Update() <= 0)
                {
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EDITAR, "ERRO ITEM [PEDIDO: " + _itemControle.Pedido.Codigo + " PRODUTO: " + _itemControle.Produto.Codigo + "]");
                    Ldx_AlertDialog.Erro("Não foi possível alterar o item!", this, null, true);
                    return;
                }
                else
                {
                    // On update, the division toast is skipped when the redo-division alert above
                    // was shown.
                    if (ibt_divQtdNegociada.Visibility != ViewStates.Visible)
                        ShowToast("Item alterado com sucesso!");
                    else if (exibeMsg)
                        ShowToast("Item alterado com sucesso - Divisão da quantidade permitida!");
                }
            }

            if (MDN_GlobalVars.ParametrosPerfil.IdfCalcExibePrMedioPed) AtualizaPrecoMedioPedido();

            // Saving can change other lines of the same quantity-discount group; the user is told
            // before the screen moves on.
            if (_itemControle.ExisteItemDescQuantInvalido())
            {
                Ldx_AlertDialog.Alerta("Ao alterar a quantidade desse item, um os mais itens desse grupo tiveram valor de venda alterado e/ou desconto zerado!", this, (b, c) => { FinalizaGravaItem(); }, true, ENN_TipoAlerta.NEGATIVO);
                return;
            }

            FinalizaGravaItem();
        }

        /// <summary>
        /// Three outcomes after a save. With derivations in use and the product list not shown
        /// after negotiation, the screen stays and reloads for the next derivation. When the
        /// division button is visible, the screen stays and gravouItem is set, so Back later
        /// returns Ok. Otherwise the screen returns Ok with the item's extras and closes.
        /// </summary>
        private void FinalizaGravaItem()
        {
            // The derivation test comes first, so with derivations the division branch is never
            // reached.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao && !MDN_GlobalVars.ParametrosPerfil.IdfExibeLstProdPosNeg) AtualizaNegociacaoDerivacao();
            else if (ibt_divQtdNegociada.Visibility == ViewStates.Visible)
            {
                // The screen stays open so the user can open the division next.
                gravouItem = true;
                return;
            }
            else
            {
                // Same extras as OnBackPressed, except that the campaign code is taken from the
                // item as it is.
                var intent = new Intent();
                intent.PutExtra(INTENT_ES_COD_PRODUTO, _itemControle.Produto.Codigo);
                intent.PutExtra(INTENT_ES_COD_COND_PGTO, _itemControle.CondicaoPagamento.Codigo);
                intent.PutExtra(INTENT_S_QTD_NEGOCIADA, (float)_itemControle.QuantidadeNegociadaProduto());
                intent.PutExtra(INTENT_S_ATUALIZOU_BRINDE, _atualizouBrinde);
                intent.PutExtra(INTENT_ES_COD_POCO, _itemControle.PoliticaComercial.Codigo);
                intent.PutExtra(INTENT_ES_COD_CAMP, _itemControle.CampanhaDesconto.Codigo);
                intent.PutExtra(INTENT_S_FILTRA, filtra);

                SetResult(Result.Ok, intent);
                Finish();
            }
        }

        /// <summary>
        /// Opens the policy screen with order, client, condition, product and derivation. An Ok
        /// result reloads the item under the chosen policy in ProcessaActivityResult.
        /// </summary>
        private void AbrePoliticaComercial()
        {
            var intent = new Intent(this, typeof(AC_PoliticaComercial));
            intent.PutExtra(AC_PoliticaComercial.INTENT_E_COD_PED, _itemControle.Pedido.Codigo);
            intent.PutExtra(AC_PoliticaComercial.INTENT_E_COD_CLIENTE, _itemControle.Pedido.Cliente.Codigo);
            intent.PutExtra(AC_PoliticaComercial.INTENT_E_COD_CND_PGTO, _itemControle.Pedido.CondicaoPagamento.Codigo);
            intent.PutExtra(AC_PoliticaComercial.INTENT_E_COD_PROD, _itemControle.Produto.Codigo);
            intent.PutExtra(AC_PoliticaComercial.INTENT_E_COD_DRV, _itemControle.Produto.CodDerivacao);
            // The request code routes the result back to the POLITICA_COMERCIAL branch.
            StartActivityForResult(intent, (int)EN_RequestCode.POLITICA_COMERCIAL);
        }

        /// <summary>
        /// Opens the campaign list. An Ok result recalculates and reloads the item under the
        /// returned campaign code.
        /// </summary>
        private void AbreTelaCampanhaDesconto()
        {
            var intent = new Intent(this, typeof(AC_CampanhaDesconto));
            intent.PutExtra(AC_CampanhaDesconto.INTENT_E_COD_PED, _itemControle.Pedido.Codigo);
            intent.PutExtra(AC_CampanhaDesconto.INTENT_E_COD_CLIENTE, _itemControle.Pedido.Cliente.Codigo);
            intent.PutExtra(AC_CampanhaDesconto.INTENT_E_COD_PROD, _itemControle.Produto.Codigo);
            intent.PutExtra(AC_CampanhaDesconto.INTENT_E_COD_DRV, _itemControle.Produto.CodDerivacao);

            StartActivityForResult(intent, (int)EN_RequestCode.CAMPANHA_DESCONTO);
        }

        /// <summary>
        /// Opens no screen: the item is recalculated under the order's current campaign
        /// environment, and both panels are rewritten under the lock. Callers set the campaign
        /// environment on the order beforehand. Returns at once while the lock is held.
        /// </summary>
        private void AbreCampanhaDesconto()
        {
            if (_lockChange) return;
            _lockChange = true;

            // The recalculation runs before the initial discount, in the same order as
            // AtualizaCondicaoPagamento and AST_InicializaItem.
            _itemControle.Recalcular(false);
            _itemControle.AtualizaDescontoInicial();
            CarregaCamposNegociacao();
            CarregaCamposInformacoes();
            _lockChange = false;
        }

        private void Remover()
        {
            // The policy and campaign prompts both return and remove nothing.
            if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2" && !_itemControle.Pedido.IsPoliticaComercial && _itemControle.PoliticaComercial.Codigo != "0")
            {
                // Only the yes button opens the policy screen; no closes the dialog and leaves the
                // item.
                Ldx_AlertDialog.Confirmar("Este produto está negociado em uma política comercial!\n\n" +
                                          "Deseja entrar no ambiente da política comercial?", this,
                (b, c) =>
                {
                    AbrePoliticaComercial();
                }, null, false);
                return;
            }

            // With combo rule "3", an item stored in a campaign while the order is outside
            // campaign mode asks to enter the campaign instead of removing.
            if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "3" && !_itemControle.Pedido.IsCampanhaDesconto && _itemControle.CampanhaDesconto.Codigo != "")
            {
                Ldx_AlertDialog.Confirmar("Este produto está negociado na campanha de desconto " + _itemControle.CampanhaDesconto.Codigo + " - " + _itemControle.CampanhaDesconto.Nome + ".\n Deseja entrar no ambiente da campanha de desconto?", this,
                (b, c) =>
                {
                    // The campaign environment is set on the order before AbreCampanhaDesconto
                    // recalculates under it.
                    _itemControle.Pedido.SetaAmbienteCampanhaDesconto(_itemControle.CampanhaDesconto.Codigo);
                    AbreCampanhaDesconto();
                }, null, false);
                return;
            }
            // Reached only when neither prompt applies.
            RemoveItem();
        }

        /// <summary>
        /// When the product generates a gift, the gift line this product and derivation generated
        /// is deleted first. On success an alert explains it and then deletes the item; on failure
        /// the item is kept. Otherwise, campaign orders run exclusion validation in the background
        /// before deleting, and other orders delete at once.
        /// </summary>
        private void RemoveItem()
        {
            // MD_Brinde looks up the gift rule for this product; an empty rule means no gift to
            // remove.
            var produtoBrinde = new MD_Brinde(_itemControle.Produto);
            if (!produtoBrinde.IsEmpty)
            {
                // The gift line is loaded with the item's condition when conditions are per item,
                // otherwise "0", matching how ValidaBrinde created it.
                var itemBrinde = new MD_PedidoItemMD1(_itemControle.Pedido, produtoBrinde.ProdutoBrinde.Codigo, produtoBrinde.ProdutoBrinde.CodDerivacao, false, (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1" ? _itemControle.CondicaoPagamento.Codigo : "0"));
                // Only a gift generated by this exact product and derivation is removed; a gift
                // from another product stays.
                if (!itemBrinde.IsEmpty && itemBrinde.CodProdGerouBrinde == _itemControle.Produto.Codigo && itemBrinde.CodDerivGerouBrinde == _itemControle.Produto.CodDerivacao)
                {
                    // A failed gift delete stops the whole removal, so the item is never deleted
                    // while its gift remains.
                    if (!itemBrinde.DeleteChave())
                    {
                        MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXCLUIR, "ERRO BRINDE [PEDIDO: " + _itemControle.Pedido.Codigo + " PRODUTO: " + _itemControle.Produto.Codigo + "]");
                        Ldx_AlertDialog.Erro("Não foi possível excluir o brinde do produto!", this, null, true);
                        return;
                    }
                    else
                    {
                        // Marks the change so the caller refreshes; DeletaItem then runs from the
                        // alert's OK.
                        _atualizouBrinde = true;
                        Ldx_AlertDialog.Alerta("Atenção!\n\nO brinde: " + produtoBrinde.Descricao + (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ? " " + produtoBrinde.DesDerivacao : "") + " foi excluído do pedido, pois estava relacionado ao produto: " + _itemControle.Produto.Descricao + (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ? " " + _itemControle.Produto.DescricaoDerivacao : "") + "!", this, (b, c) => { DeletaItem(); });
                        return;
                    }
                }
            }

            // The exclusion task may pause for a range-impact confirmation; the callback then
            // calls DeletaItem.
            if (_itemControle.Pedido.IsCampanhaDesconto)
            {
                new AST_ValidaNegociacaoItem(_itemControle, this) { ID = (int)EN_IdAsyncTask.VALIDA_EXCLUSAO, OnPosPostExecute = OnPosPostExecuteAsyncTask }.Execute(EN_InicioAsyncTaskValidacaoItem.VALIDA_EXCLUSAO);
            }
            else
                DeletaItem();
        }


        /// <summary>
        /// Deletes the stored line, renumbers the remaining sequences, and warns when lines of its
        /// quantity-discount group changed before finishing. A failed delete logs, shows an error
        /// and keeps the screen.
        /// </summary>
        private void DeletaItem()
        {
            if (!_itemControle.DeleteChave())
            {
                MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXCLUIR, "ERRO ITEM [PEDIDO: " + _itemControle.Pedido.Codigo + " PRODUTO: " + _itemControle.Produto.Codigo + "]");
                Ldx_AlertDialog.Erro("Não foi possível excluir o item do pedido!", this, null, true);
                return;
            }
            else
            {
                // Renumbering must follow the delete so that sequences stay contiguous.
                _itemControle.AtualizaSeqItensPosExclusao();

                // Same group check as after a save; the finishing step waits for the alert's OK.
                if (_itemControle.ExisteItemDescQuantInvalido())
                {
                    Ldx_AlertDialog.Alerta("Ao remover esse item, um os mais itens desse grupo tiveram valor de venda alterado e/ou desconto zerado!", this, (b, c) => { FinalizaDeletaItem(); }, true, ENN_TipoAlerta.NEGATIVO);
                    return;
                }

                FinalizaDeletaItem();
            }
        }

        /// <summary>
        /// With derivations in use, the screen stays and reloads the derivation list after a
        /// success toast. Otherwise it returns Ok with the item's extras, without the condition
        /// code, and closes.
        /// </summary>
        private void FinalizaDeletaItem()
        {
            // The derivation branch returns before the intent is built.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {
                ShowToast("Item excluído com sucesso!");
                AtualizaNegociacaoDerivacao();
                return;
            }

            // Unlike the other result intents, INTENT_ES_COD_COND_PGTO is not included here.
            var intent = new Intent();
            intent.PutExtra(INTENT_ES_COD_PRODUTO, _itemControle.Produto.Codigo);
            intent.PutExtra(INTENT_S_QTD_NEGOCIADA, (float)_itemControle.QuantidadeNegociadaProduto());
            intent.PutExtra(INTENT_S_ATUALIZOU_BRINDE, _atualizouBrinde);
            intent.PutExtra(INTENT_ES_COD_POCO, _itemControle.PoliticaComercial.Codigo);
            intent.PutExtra(INTENT_ES_COD_CAMP, _itemControle.CampanhaDesconto.Codigo);
            intent.PutExtra(INTENT_S_FILTRA, filtra);

            ShowToast("Item excluído com sucesso!");
            SetResult(Result.Ok, intent);
            Finish();
        }

        /// <summary>
        /// Sends the five cascade percentages and the table value as floats. The result's final
        /// value is written into the discount field in ProcessaActivityResult.
        /// </summary>
        private void AbreDescontoCascata()
        {
            var intent = new Intent(this, typeof(AC_DescontoCascata));
            intent.PutExtra(AC_DescontoCascata.INTENT_E_DESCRICAO, _itemControle.Produto.Descricao);
            intent.PutExtra(AC_DescontoCascata.INTENT_E_IDF_TIPO, (int)EN_TipoDescCascata.ITEM_PEDIDO);
            intent.PutExtra(AC_DescontoCascata.INTENT_ES_DESCONTO1, (float)_itemControle.PercCascata1);
            intent.PutExtra(AC_DescontoCascata.INTENT_ES_DESCONTO2, (float)_itemControle.PercCascata2);
            intent.PutExtra(AC_DescontoCascata.INTENT_ES_DESCONTO3, (float)_itemControle.PercCascata3);
            intent.PutExtra(AC_DescontoCascata.INTENT_ES_DESCONTO4, (float)_itemControle.PercCascata4);
            intent.PutExtra(AC_DescontoCascata.INTENT_ES_DESCONTO5, (float)_itemControle.PercCascata5);
            // The table value is the base from which the cascade is computed.
            intent.PutExtra(AC_DescontoCascata.INTENT_ES_VLR_BASE_FINAL, (float)_itemControle.VlrTabela);
            StartActivityForResult(intent, (int)EN_RequestCode.DESCONTO_CASCATA);
        }

        /// <summary>
        /// Opens the read-only details screen. The policy code is sent only in policy mode (else
        /// "0") and the campaign code only in campaign mode (else empty); the condition is sent
        /// only when chosen per item.
        /// </summary>
        private void AbreDetalhesProduto()
        {
            var intent = new Intent(this, typeof(AC_DetalhesProdutoMD1));
            intent.PutExtra(AC_DetalhesProdutoMD1.INTENT_E_COD_PRODUTO, _itemControle.Produto.Codigo);
            intent.PutExtra(AC_DetalhesProdutoMD1.INTENT_E_COD_DERIVACAO, _itemControle.Produto.CodDerivacao);
            intent.PutExtra(AC_DetalhesProdutoMD1.INTENT_E_COD_PEDIDO, _itemControle.Pedido.Codigo);
            intent.PutExtra(AC_DetalhesProdutoMD1.INTENT_E_VLR_VENDA, (float)_itemControle.VlrVenda);
            intent.PutExtra(AC_DetalhesProdutoMD1.INTENT_E_ULT_VEND_CLIENTE, _ultimasVendasCliente);
            // In these tests the order's mode decides, not whether the item itself has a policy or
            // campaign.
            if (_itemControle.Pedido.IsPoliticaComercial) intent.PutExtra(AC_DetalhesProdutoMD1.INTENT_E_COD_POCO, _itemControle.PoliticaComercial.Codigo);
            else intent.PutExtra(AC_DetalhesProdutoMD1.INTENT_E_COD_POCO, "0");

            if (_itemControle.Pedido.IsCampanhaDesconto) intent.PutExtra(AC_DetalhesProdutoMD1.INTENT_E_COD_CAMP, _itemControle.Pedido.CampanhaDesconto.Codigo);
            else intent.PutExtra(AC_DetalhesProdutoMD1.INTENT_E_COD_CAMP, "");

            if (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1") intent.PutExtra(AC_DetalhesProdutoMD1.INTENT_E_COD_COND_PGTO, _itemControle.CondicaoPagamento.Codigo);
            StartActivity(intent);
        }

        /// <summary>
        /// Builds the image mask as "pp" followed by the SKU or product code; with derivations "!"
        /// and the derivation code are appended. For example code 123 with derivation A gives
        /// "pp123!A".
        /// </summary>
        private void AbreImagensProduto()
        {
            var intent = new Intent(this, typeof(ACN_VisualizarImagens));
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {
                intent.PutExtra(ACN_VisualizarImagens.INTENT_E_TITLE, (_itemControle.Produto.Descricao + " - " + _itemControle.Produto.DescricaoDerivacao));
                // idfExibeImagensCodigoSku picks the SKU instead of the code in both branches.
                intent.PutExtra(ACN_VisualizarImagens.INTENT_E_MASCARA, "pp" + (MDN_GlobalVars.ParametrosPerfil.idfExibeImagensCodigoSku ? _itemControle.Produto.CodSKU : _itemControle.Produto.Codigo) + "!" + _itemControle.Produto.CodDerivacao);
            }
            else
            {
                intent.PutExtra(ACN_VisualizarImagens.INTENT_E_TITLE, (_itemControle.Produto.Descricao));
                intent.PutExtra(ACN_VisualizarImagens.INTENT_E_MASCARA, "pp" + (MDN_GlobalVars.ParametrosPerfil.idfExibeImagensCodigoSku ? _itemControle.Produto.CodSKU : _itemControle.Produto.Codigo));
            }

            StartActivity(intent);
        }

        /// <summary>
        /// Sends product, fabrication date as dd/MM/yyyy text and the exchange reason. The result
        /// returns the date as ticks (a long), which ProcessaActivityResult turns back into a
        /// DateTime.
        /// </summary>
        private void AbreInformacoesAdicionaisProduto()
        {
            var intent = new Intent(this, typeof(AC_InfoAdicionaisProduto));
            intent.PutExtra(AC_InfoAdicionaisProduto.INTENT_E_PRODUTO, _itemControle.Produto.Descricao);
            // The format string uses "/" literally per .NET custom format rules, which replace it
            // with the culture's date separator.
            intent.PutExtra(AC_InfoAdicionaisProduto.INTENT_ES_DATA_FABRICACAO, _itemControle.DataFabricacao.ToString("dd/MM/yyyy"));
            intent.PutExtra(AC_InfoAdicionaisProduto.INTENT_ES_MOTIVO_TROCA, _itemControle.MotivoTroca.Codigo);
            StartActivityForResult(intent, (int)EN_RequestCode.INFO_ADICIONAIS);
        }

        /// <summary>
        /// Division needs a stored item with a non-zero quantity; each rule shows an alert and
        /// stops. An Ok result closes this screen with Ok.
        /// </summary>
        private void AbreDivisaoQuantidadeNegociada()
        {
            if (_itemControle.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Item não negociado!\nÉ necessário inserir o item no pedido para aplicar a divisão da quantidade.", this);
                return;
            }

            // A stored line can still have quantity zero, so this is checked separately from
            // IsEmpty.
            if (_itemControle.ValidaItemQuantidadeZero())
            {
                Ldx_AlertDialog.Alerta("Item com quantidade de venda zero!\nÉ necessário quantidade maior que zero para aplicar a divisão da quantidade.", this);
                return;
            }

            var intent = new Intent(this, typeof(AC_DivisaoQuantidadeNegociada));
            intent.PutExtra(AC_DivisaoQuantidadeNegociada.INTENT_E_CDPED, _itemControle.CodPedido);
            intent.PutExtra(AC_DivisaoQuantidadeNegociada.INTENT_E_CDPROD, _itemControle.Produto.Codigo);
            intent.PutExtra(AC_DivisaoQuantidadeNegociada.INTENT_E_CDDRV, _itemControle.CodDerivacao);
            intent.PutExtra(AC_DivisaoQuantidadeNegociada.INTENT_E_CDCNPG, _itemControle.CondicaoPagamento.Codigo);
            StartActivityForResult(intent, (int)EN_RequestCode.DIVISAO_QUANTIDADE);
        }

        /// <summary>
        /// The single callback for both task types, run after the task finishes. Validation results
        /// are checked in a fixed order: cancel, info screen, policy, campaign screen, campaign
        /// recalculation, reload in campaign, and finally save. Exclusion always deletes.
        /// Initialization loads the screen.
        /// </summary>
        public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
        {
            // AsyncTasks de validação de negociação
            if (idAsyncTask == (int)EN_IdAsyncTask.VALIDA_NEGOCIACAO)
            {
                // The result is a boxed ST_ResultAsyncTaskValidacaoItem produced by
                // RunInBackground.
                var resultValida = (ST_ResultAsyncTaskValidacaoItem)result;
                // Overwritten on every validation, so a later validation without gift changes
                // clears it.
                _atualizouBrinde = resultValida.IdfAtualizouBrinde;

                // CANCELA focuses the offending field when one was recorded (not −1) and leaves
                // the screen open.
                if (resultValida.Result == EN_ResultAsyncTaskValidacaoItem.CANCELA)
                {
                    // FindViewById receives a resource id taken from the R.Id values of this
                    // layout.
                    if (resultValida.IdViewFocus != -1) FindViewById(resultValida.IdViewFocus).RequestFocus();
                    return;
                }

                if (resultValida.Result == EN_ResultAsyncTaskValidacaoItem.ABRE_INFOS_ADICIONAIS)
                {
                    AbreInformacoesAdicionaisProduto();
                    return;
                }

                if (resultValida.Result == EN_ResultAsyncTaskValidacaoItem.ABRE_POLITICA_COMERCIAL)
                {
                    AbrePoliticaComercial();
                    return;
                }

                if (resultValida.Result == EN_ResultAsyncTaskValidacaoItem.ABRE_TELA_CAMPANHA_DESCONTO)
                {
                    AbreTelaCampanhaDesconto();
                    return;
                }

                if (resultValida.Result == EN_ResultAsyncTaskValidacaoItem.ABRE_CAMPANHA_DESCONTO)
                {
                    AbreCampanhaDesconto();
                    return;
                }

                if (resultValida.Result == EN_ResultAsyncTaskValidacaoItem.INICIA_ITEM_NA_CAMPANHA)
                {
                    CarregaDadosItemSelecionado(false);
                    return;
                }
                // Only CONTINUA reaches this point.
                GravaItem();
            }
            else if (idAsyncTask == (int)EN_IdAsyncTask.VALIDA_EXCLUSAO)
            {
                // Deletion follows whenever this callback runs for the exclusion task.
                DeletaItem();
                return;
            }
            // AsyncTask para inicializar a activity
            else if (idAsyncTask == (int)EN_IdAsyncTask.INICIALIZA_ITEM)
            {
                // Loads the screen from the model built in the background.
                CarregaActivity((MD_PedidoItemMD1)result);
                // Restoring the text fires edt_quantidade_TextChanged, so the model takes the
                // quantity typed before the reload.
                if (_ultimaQtdDigitada != "1") edt_quantidade.Text = _ultimaQtdDigitada;
                // When the item's condition differs from the spinner's, the spinner's condition is
                // applied and the item recalculated.
                if (_itemControle.CondicaoPagamento.Codigo != spn_condicaoPagamento.GetSelectedValue()) AtualizaCondicaoPagamento();
            }
        }

        // ****
        // Activity Results
        // ****

        private void ProcessaActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Only Ok results are handled; a canceled sub-screen leaves the item untouched.
            if (resultCode == Result.Ok)
            {
                // Activity informações adicionais
                if (requestCode == (int)EN_RequestCode.INFO_ADICIONAIS)
                {
                    // The reason and date are stored, then validation restarts at VALIDA_BRINDE,
                    // so the checks already passed do not run or prompt again.
                    _itemControle.MotivoTroca = new MD_CadMotivoTroca(data.GetStringExtra(AC_InfoAdicionaisProduto.INTENT_ES_MOTIVO_TROCA));
                    _itemControle.DataFabricacao = new DateTime(data.GetLongExtra(AC_InfoAdicionaisProduto.INTENT_ES_DATA_FABRICACAO, 0));
                    // Default 0 ticks gives DateTime.MinValue when no date came back.
                    new AST_ValidaNegociacaoItem(_itemControle, this) { ID = (int)EN_IdAsyncTask.VALIDA_NEGOCIACAO, OnPosPostExecute = OnPosPostExecuteAsyncTask }.Execute(EN_InicioAsyncTaskValidacaoItem.VALIDA_BRINDE);
                }
                // Activity Desconto Cascata
                else if (requestCode == (int)EN_RequestCode.DESCONTO_CASCATA)
                {
                    // The float extras are cast to decimal, so the percentages carry float
                    // rounding.
                    _itemControle.PercCascata1 = (decimal)data.GetFloatExtra(AC_DescontoCascata.INTENT_ES_DESCONTO1, 0);
                    _itemControle.PercCascata2 = (decimal)data.GetFloatExtra(AC_DescontoCascata.INTENT_ES_DESCONTO2, 0);
                    _itemControle.PercCascata3 = (decimal)data.GetFloatExtra(AC_DescontoCascata.INTENT_ES_DESCONTO3, 0);
                    _itemControle.PercCascata4 = (decimal)data.GetFloatExtra(AC_DescontoCascata.INTENT_ES_DESCONTO4, 0);
                    _itemControle.PercCascata5 = (decimal)data.GetFloatExtra(AC_DescontoCascata.INTENT_ES_DESCONTO5, 0);
                    // The lock keeps edt_desconto_TextChanged from running, because that handler
                    // would clear the cascade percentages just received.
                    _lockChange = true;
                    // The cascade screen's final value under INTENT_ES_VLR_BASE_FINAL is written
                    // as the discount percentage.
                    edt_desconto.Text = new Ldx_Object((decimal)data.GetFloatExtra(AC_DescontoCascata.INTENT_ES_VLR_BASE_FINAL, 0)).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
                    AtualizaDesconto(false);
                    _lockChange = false;
                }
                // Activity Política Comercial
                else if (requestCode == (int)EN_RequestCode.POLITICA_COMERCIAL)
                {
                    // The typed quantity is kept so the reload can restore it.
                    _ultimaQtdDigitada = edt_quantidade.Text;
                    var task = new AST_InicializaItem();
                    task.OnPosPostExecute = OnPosPostExecuteAsyncTask;
                    task.ID = (int)EN_IdAsyncTask.INICIALIZA_ITEM;
                    // The item is reloaded with the policy returned by the screen; a stored item
                    // is recalculated, the condition passed is "0" and the campaign empty.
                    task.Execute(Intent.GetStringExtra(INTENT_E_COD_PEDIDO), Intent.GetStringExtra(INTENT_ES_COD_PRODUTO), data.GetStringExtra(AC_PoliticaComercial.INTENT_S_COD_POCO), _ultimasVendasCliente, !_itemControle.IsEmpty, "0", "");
                    ProgressDialogShow("Aguarde...").Show();
                }
                else if (requestCode == (int)EN_RequestCode.CAMPANHA_DESCONTO)
                {
                    // Recalculates under the current environment first, then reloads the item with
                    // the returned campaign code and no policy.
                    AbreCampanhaDesconto();
                    _ultimaQtdDigitada = edt_quantidade.Text;
                    var task = new AST_InicializaItem();
                    task.OnPosPostExecute = OnPosPostExecuteAsyncTask;
                    task.ID = (int)EN_IdAsyncTask.INICIALIZA_ITEM;
                    // The recalculate flag is true only when the item is already stored.
                    task.Execute(Intent.GetStringExtra(INTENT_E_COD_PEDIDO), Intent.GetStringExtra(INTENT_ES_COD_PRODUTO), "0", _ultimasVendasCliente, !_itemControle.IsEmpty, "0", data.GetStringExtra(AC_CampanhaDesconto.INTENT_S_COD_CAMP));
                    ProgressDialogShow("Aguarde...").Show();
                }
                else if (requestCode == (int)EN_RequestCode.DIVISAO_QUANTIDADE)
                {
                    // After a division the screen returns Ok with the item's extras and closes.
                    var intent = new Intent();
                    intent.PutExtra(INTENT_ES_COD_PRODUTO, _itemControle.Produto.Codigo);
                    intent.PutExtra(INTENT_ES_COD_COND_PGTO, _itemControle.CondicaoPagamento.Codigo);
                    intent.PutExtra(INTENT_S_QTD_NEGOCIADA, (float)_itemControle.QuantidadeNegociadaProduto());
                    intent.PutExtra(INTENT_S_ATUALIZOU_BRINDE, _atualizouBrinde);
                    intent.PutExtra(INTENT_ES_COD_POCO, _itemControle.PoliticaComercial.Codigo);
                    intent.PutExtra(INTENT_ES_COD_CAMP, _itemControle.CampanhaDesconto.Codigo);
                    intent.PutExtra(INTENT_S_FILTRA, filtra);
                    SetResult(Result.Ok, intent);
                    Finish();
                    return;
                }
            }
        }

        // ****
        // Inicialização AsyncTask
        // ****

        private class AST_InicializaItem : Ldx_AsyncTask<object, string, MD_PedidoItemMD1>
        {
            /// <summary>
            /// Runs off the UI thread with seven positional arguments: 0 order, 1 product, 2 policy
            /// ("0" = none), 3 last-sales flag, 4 recalculate flag, 5 condition, 6 campaign ("" =
            /// none). The item is always built with derivation "0".
            /// </summary>
            protected override MD_PedidoItemMD1 RunInBackground(params object[] parametros)
            {
                // The order is read from "TMVSCAB" by its code.
                var pedido = new MD_PedidoMD1(parametros[0].ToString(), "TMVSCAB");
                // The environments are set before the item is built, so its prices reflect the
                // policy or campaign.
                if (parametros[2].ToString() != "0") pedido.SetaAmbientePoliticaComercial(parametros[2].ToString());
                if (parametros[6].ToString() != "") pedido.SetaAmbienteCampanhaDesconto(parametros[6].ToString());
                // Arguments 3 and 5 are unboxed and converted as they stand; a caller passing
                // another type in those positions would fail here.
                var itemControle = new MD_PedidoItemMD1(pedido, parametros[1].ToString(), "0", (bool)parametros[3], (parametros[5].ToString()));
                // The recalculation runs only when requested, recalculating and then reapplying
                // the initial discount.
                if ((bool)parametros[4])
                {
                    itemControle.Recalcular(false);
                    itemControle.AtualizaDescontoInicial();
                }
                return itemControle;
            }
        }

        // ****
        // Validação de negociação
        // ****

        private class AST_ValidaNegociacaoItem : Ldx_AsyncTask<object, object[], ST_ResultAsyncTaskValidacaoItem>
        {
            /// <summary>
            /// The same item instance the activity uses. Validation changes it in place, for
            /// example debit/credit values and the order's campaign environment.
            /// </summary>
            private MD_PedidoItemMD1 _itemControle;
            private ProgressDialog _progressDialog;
            private Context _context;
            /// <summary>
            /// Shared between the background thread and the dialog callbacks: a callback sets
            /// Result while the background work is paused, and RunInBackground returns the final
            /// value.
            /// </summary>
            private ST_ResultAsyncTaskValidacaoItem _result;

            public AST_ValidaNegociacaoItem(MD_PedidoItemMD1 itemControle, Context context)
            {
                _itemControle = itemControle;
                _context = context;
            }

            /// <summary>
            /// Runs on the UI thread before the background work. The dialog cannot be dismissed by
            /// the user.
            /// </summary>
            protected override void OnPreExecute()
            {
                _progressDialog = new ProgressDialog(_context);
                // Without this the user could close the dialog and tap again during validation.
                _progressDialog.SetCancelable(false);
                _progressDialog.SetMessage("Aguarde...");
                _progressDialog.Show();
            }

            /// <summary>
            /// The progress dialog is closed and released before base.OnPostExecute runs.
            /// </summary>
            protected override void OnPostExecute(ST_ResultAsyncTaskValidacaoItem result)
            {
                _progressDialog.Dismiss();
                _progressDialog.Dispose();
                base.OnPostExecute(result);
            }

            /// <summary>
            /// Sends the message type, text and campaign code to the UI thread, then pauses the
            /// background work until ContinuaExecucao calls Continue, so each check waits for its
            /// dialog.
            /// </summary>
            private void ExibeMensagem(ENB_TipoMsgAsyncTask tipo, string msg, string codCampanha = "")
            {
                PublishProgress(new object[] { tipo, msg, codCampanha });
                // Each later check therefore sees any Result set by the dialog.
                Pause();
            }

            /// <summary>
            /// Na thread da tela: o Sim das perguntas de política e campanha muda o resultado
            /// (o Não segue com CONTINUA); confirmação negada cancela a negociação.
            /// </summary>
            protected override void OnProgressUpdate(object[] values)
            {
                // The progress dialog is hidden while a message is shown; ContinuaExecucao shows
                // it again.
                _progressDialog.Dismiss();
                string msg = (string)values[1];
                string codCampanha = (string)values[2];
                switch ((ENB_TipoMsgAsyncTask)values[0])
                {
                    // A toast needs no answer, so execution resumes at once; the check that sent
                    // it then returns false.
                    case ENB_TipoMsgAsyncTask.ERRO_TOAST:
                        Toast.MakeText(_context, msg, ToastLength.Long).Show();
                        ContinuaExecucao();
                        break;
                    case ENB_TipoMsgAsyncTask.ALERTA:
                        // Alerts resume on OK; the last argument false is passed as in the other
                        // dialogs here.
                        Ldx_AlertDialog.Alerta(msg, _context, (s, e) => ContinuaExecucao(), false);
                        break;
                    case ENB_TipoMsgAsyncTask.CONFIRMACAO_POLITICA_COMERCIAL:
                    case ENB_TipoMsgAsyncTask.ALTERACAO_POLITICA_COMERCIAL:
                        // Yes sets ABRE_POLITICA_COMERCIAL, and the chain stops after
                        // ValidaPoliticaComercial. No keeps CONTINUA, and the chain goes on to the
                        // campaign check.
                        Ldx_AlertDialog.Confirmar(msg, _context, (s, e) => { _result.Result = EN_ResultAsyncTaskValidacaoItem.ABRE_POLITICA_COMERCIAL; ContinuaExecucao(); }, (s, e) => ContinuaExecucao(), false);
                        break;
                    case ENB_TipoMsgAsyncTask.ABERTURA_TELA_CAMPANHA_DESCONTO:
                        // Yes sets ABRE_TELA_CAMPANHA_DESCONTO, so the campaign list opens; no
                        // keeps CONTINUA.
                        Ldx_AlertDialog.Confirmar(msg, _context, (s, e) => { _result.Result = EN_ResultAsyncTaskValidacaoItem.ABRE_TELA_CAMPANHA_DESCONTO; ContinuaExecucao(); }, (s, e) => ContinuaExecucao(), false);
                        break;
                    case ENB_TipoMsgAsyncTask.ABERTURA_CAMPANHA_DESCONTO:
                    case ENB_TipoMsgAsyncTask.ALTERACAO_CAMPANHA_DESCONTO:
                        // Como na remoção do item: entra no ambiente da campanha; o item novo abre a
                        // campanha, o já negociado é carregado de novo nela.
                        EN_ResultAsyncTaskValidacaoItem resultado = (ENB_TipoMsgAsyncTask)values[0] == ENB_TipoMsgAsyncTask.ABERTURA_CAMPANHA_DESCONTO ? EN_ResultAsyncTaskValidacaoItem.ABRE_CAMPANHA_DESCONTO : EN_ResultAsyncTaskValidacaoItem.INICIA_ITEM_NA_CAMPANHA;
                        // On yes the order's campaign environment is set on the UI thread before
                        // resuming, so AbreCampanhaDesconto or the reload runs under that
                        // campaign.
                        Ldx_AlertDialog.Confirmar(msg, _context, (s, e) =>
                        {
                            _itemControle.Pedido.SetaAmbienteCampanhaDesconto(codCampanha);
                            _result.Result = resultado;
                            ContinuaExecucao();
                        }, (s, e) => ContinuaExecucao(), false);
                        break;
                    default:
                        // This covers plain CONFIRMACAO: no releases the progress dialog and
                        // cancels the task, so none of the later checks run.
                        Ldx_AlertDialog.Confirmar(msg, _context, (s, e) => ContinuaExecucao(), (s, e) => { _progressDialog.Dispose(); Cancel(); }, false);
                        break;
                }
            }

            /// <summary>
            /// Shows the progress dialog again, then resumes the paused background work.
            /// </summary>
            private void ContinuaExecucao()
            {
                _progressDialog.Show();
                Continue();
            }

            /// <summary>
            /// Resets the result and runs a chain of checks joined by goto case: VALIDA_NEGOCIACAO
            /// → VALIDA_INFOS_ADICIONAIS → VALIDA_BRINDE → VALIDA_POLITICA_COMERCIAL →
            /// VALIDA_CAMPANHA_DESCONTO. Each break ends the chain with the current result.
            /// Entering at a later case skips the earlier ones.
            /// </summary>
            protected override ST_ResultAsyncTaskValidacaoItem RunInBackground(params object[] param)
            {
                // Focus −1 means no field to focus on cancel.
                _result.Result = EN_ResultAsyncTaskValidacaoItem.CONTINUA;
                _result.IdfAtualizouBrinde = false;
                _result.IdViewFocus = -1;

                // param[0] holds the entry point passed to Execute.
                switch ((EN_InicioAsyncTaskValidacaoItem)param[0])
                {
                    case EN_InicioAsyncTaskValidacaoItem.VALIDA_NEGOCIACAO:
                        // VALIDAÇÕES CAMPOS OBRIGATÓRIOS
                        if (!ValidaCamposObrigatorios())
                        {
                            _result.Result = EN_ResultAsyncTaskValidacaoItem.CANCELA;
                            break;
                        }

                        // VALIDAÇÕES CONDIÇÃO DE PAGAMENTO
                        if (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1")
                        {
                            MD_FormaPagamento formaTemp = new MD_FormaPagamento(_itemControle.Pedido.FormaPagamento.Codigo);
                            if (!ValidaCondicaoPagamento(formaTemp, _itemControle.CondicaoPagamento))
                            {
                                _result.Result = EN_ResultAsyncTaskValidacaoItem.CANCELA;
                                break;
                            }
                        }

                        // Debit/credit is computed before the insertion checks because the
                        // negative-balance check subtracts VlrDebitoCredito.
                        _itemControle.AtualizaValorDebitoCredito();

                        // VALIDAÇÕES REFERENTES A INSERÇÃO DO ITEM NA TABELA DO PEDIDO
                        if (!ValidaInsercaoItem())
                        {
                            _result.Result = EN_ResultAsyncTaskValidacaoItem.CANCELA;
                            break;
                        }

                        // Product confirmation alerts pause for the user; answering no cancels the
                        // task.
                        if (MDN_GlobalVars.ParametrosPerfil.IdfExibeMsgAlertaProd)
                        {
                            string msgAlerta = "";
                            if (_itemControle.ExisteAlerta(ref msgAlerta, EN_TipoAlertaProduto.CONFIRMACAO, MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao))
                            {
                                ExibeMensagem(ENB_TipoMsgAsyncTask.CONFIRMACAO, msgAlerta);
                            }
                        }

                        // In campaign mode only the range-impact confirmation is asked, then the
                        // chain stops with CONTINUA. Info, gift, policy and campaign checks do not
                        // run.
                        if (_itemControle.Pedido.IsCampanhaDesconto)
                        {
                            if (_itemControle.Pedido.PossuiItemNegociadoCampanha())
                            {
                                string msgSaida = string.Empty;
                                if (MD_PedidoMD1.ItemInfluenciaFaixa(_itemControle, ENN_AcaoPedido.ADICIONAR, ref msgSaida))
                                {
                                    ExibeMensagem(ENB_TipoMsgAsyncTask.CONFIRMACAO, msgSaida);
                                }
                            }
                            // The break leaves Result at CONTINUA, so the item is saved.
                            break;
                        }

                        goto case EN_InicioAsyncTaskValidacaoItem.VALIDA_INFOS_ADICIONAIS;

                    // Exclusion in campaign mode only asks about the range impact. Outside
                    // campaign mode it joins the info, gift, policy and campaign chain.
                    case EN_InicioAsyncTaskValidacaoItem.VALIDA_EXCLUSAO:
                        if (_itemControle.Pedido.IsCampanhaDesconto)
                        {
                            if (_itemControle.Pedido.PossuiItemNegociadoCampanha())
                            {
                                string msgSaida = "";
                                if (MD_PedidoMD1.ItemInfluenciaFaixa(_itemControle, ENN_AcaoPedido.EXCLUIR, ref msgSaida))
                                {
                                    ExibeMensagem(ENB_TipoMsgAsyncTask.CONFIRMACAO, msgSaida);

                                }
                            }
                            break;
                        }

                        goto case EN_InicioAsyncTaskValidacaoItem.VALIDA_INFOS_ADICIONAIS;


                    // Orders of condition type "T" with IdfApresentaInfAdicPredTroca require the
                    // additional-info screen first; its result restarts validation at
                    // VALIDA_BRINDE.
                    case EN_InicioAsyncTaskValidacaoItem.VALIDA_INFOS_ADICIONAIS:
                        if (!ValidaInfAdicPredidoTroca())
                        {
                            _result.Result = EN_ResultAsyncTaskValidacaoItem.ABRE_INFOS_ADICIONAIS;
                            break;
                        }

                        goto case EN_InicioAsyncTaskValidacaoItem.VALIDA_BRINDE;

                    // VALIDANDO BRINDE
                    case EN_InicioAsyncTaskValidacaoItem.VALIDA_BRINDE:
                        // Gift handling may insert, update or delete the gift line before the
                        // later checks run.
                        if (!ValidaBrinde())
                        {
                            break;
                        }

                        goto case EN_InicioAsyncTaskValidacaoItem.VALIDA_POLITICA_COMERCIAL;

                    // VALIDANDO POLITICA COMERCIAL
                    case EN_InicioAsyncTaskValidacaoItem.VALIDA_POLITICA_COMERCIAL:
                        // A policy prompt returns false. When accepted, Result is
                        // ABRE_POLITICA_COMERCIAL and the chain stops. When declined, it stays
                        // CONTINUA and falls through to the campaign check.
                        if (!ValidaPoliticaComercial())
                        {
                            if (_result.Result == EN_ResultAsyncTaskValidacaoItem.ABRE_POLITICA_COMERCIAL || _result.Result == EN_ResultAsyncTaskValidacaoItem.CANCELA)
                            {
                                break;
                            }
                        }

                        goto case EN_InicioAsyncTaskValidacaoItem.VALIDA_CAMPANHA_DESCONTO;

                    // VALIDANDO CAMPANHA DE DESCONTO
                    case EN_InicioAsyncTaskValidacaoItem.VALIDA_CAMPANHA_DESCONTO:
                        // Campaign handling is the last step. Any ABRE or INICIA value set by a
                        // dialog is returned; otherwise Result stays CONTINUA.
                        if (!ValidaCampanhaDesconto())
                        {
                            if (_result.Result == EN_ResultAsyncTaskValidacaoItem.INICIA_ITEM_NA_CAMPANHA || _result.Result == EN_ResultAsyncTaskValidacaoItem.ABRE_CAMPANHA_DESCONTO || _result.Result == EN_ResultAsyncTaskValidacaoItem.ABRE_TELA_CAMPANHA_DESCONTO)
                            {
                                break;
                            }
                        }
                        break;
                }
                return _result;
            }

            #region Funções
            /// <summary>
            /// Checks the fields the user must choose. A per-item table of "0" (for types "3" and
            /// "6") and an empty derivation when derivations are used are both refused with a
            /// toast.
            /// </summary>
            bool ValidaCamposObrigatorios()
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" || MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "6")
                {
                    if (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM)
                    {
                        // "0" is the model's value when no table is selected.
                        if (_itemControle.CodTabelaPreco == "0")
                        {
                            ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO_TOAST, "Selecione uma tabela de preços!", "");
                            return false;
                        }
                    }
                }

                // An empty derivation code is treated as no derivation selected.
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao && _itemControle.CodDerivacao.Equals(""))
                {
                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO_TOAST, "Selecione uma derivação!", "");
                    return false;
                }

                return true;
            }

            /// <summary>
            /// A boleto payment form needs a condition that accepts boleto. The condition's mean
            /// term must not exceed the form's maximum; for example 45 against 30 is refused.
            /// </summary>
            bool ValidaCondicaoPagamento(MD_FormaPagamento formaTemp, MD_CondicaoPagamento condicaoTemp)
            {
                if (formaTemp.IdfBoleto && (condicaoTemp.IdfAceitaBoleto == false))
                {
                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO_TOAST, "A condição de pagamento selecionada não aceita boleto como forma de pagamento!", "");
                    return false;
                }

                // Equal terms pass; only a longer condition term is refused.
                if (condicaoTemp.PrazoMedio > formaTemp.PrazoMedioMax)
                {
                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO_TOAST, "O prazo médio da condição de pagamento é maior que o prazo máximo da forma de pagamento!", "");
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Ordered insertion checks. Each error sets a focus field where one applies and
            /// returns false after a toast. CONFIRMACAO messages pause for the user, and answering
            /// no cancels the whole task. msgConfirmaInsercaoItem is reused as the output of
            /// several checks.
            /// </summary>
            bool ValidaInsercaoItem()
            {
                string msgConfirmaInsercaoItem = "";

                // The gift-line check does not apply to condition types "T" and "B".
                if (_itemControle.Pedido.CondicaoPagamento.IdfTipo != "T" && _itemControle.Pedido.CondicaoPagamento.IdfTipo != "B")
                {
                    if (_itemControle.InseridoComoBrinde())
                    {
                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO_TOAST, "O produto: " + _itemControle.Produto.Descricao + " já está incluído neste pedido como brinde!\n\nNão é possível negociá-lo neste pedido.");
                        return false;
                    }
                }

                // Table value and sale price must both be above 0.
                if (_itemControle.VlrTabela <= 0)
                {
                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO_TOAST, "Este produto está sem valor de tabela!");
                    return false;
                }

                if (_itemControle.VlrVenda <= 0)
                {
                    // The focus id is recorded before the message, so the callback can move focus
                    // on cancel.
                    _result.IdViewFocus = Resource.Id.edt_vlrvenda;
                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO_TOAST, "Este produto está sem valor de venda!");
                    return false;
                }

                if (_itemControle.QtdVenda <= 0)
                {
                    _result.IdViewFocus = Resource.Id.edt_quantidade;
                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO_TOAST, "Este produto está sem quantidade para negociação!");
                    return false;
                }

                // Same 32767 cap as IncrementaQuantidade, unless the profile allows larger
                // quantities.
                if (!MDN_GlobalVars.ParametrosPerfil.IdfQtdeSup32767 && _itemControle.QtdVenda > 32767)
                {
                    _result.IdViewFocus = Resource.Id.edt_quantidade;
                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO_TOAST, "Quantidade de venda maior que 32.767!\n\nNegociação não permitida.");
                    return false;
                }

                // ValidarCotaPeso fills the message used for the toast when it fails.
                if (!_itemControle.ValidarCotaPeso(ref msgConfirmaInsercaoItem))
                {
                    _result.IdViewFocus = Resource.Id.edt_quantidade;
                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO_TOAST, msgConfirmaInsercaoItem);
                    return false;
                }

                // new decimal(0, 0, 0, false, 4) is 0.0000, so these rules apply only to a
                // positive discount.
                if (_itemControle.PercDescAcres > new decimal(0, 0, 0, false, 4))
                {
                    if (_itemControle.IdfPromocao && !MDN_GlobalVars.ParametrosPerfil.IdfPermiteDescPromocao)
                    {
                        _result.IdViewFocus = Resource.Id.edt_desconto;
                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO_TOAST, "O valor do item é promocional!\n\nNão é permitido aplicar desconto.");
                        return false;
                    }
                    // For type "B" with bonus discount type "0" and type "T" with exchange
                    // discount type "0", no discount is allowed.
                    if (_itemControle.Pedido.CondicaoPagamento.IdfTipo == "B" && MDN_GlobalVars.ParametrosPerfil.IdfTipoDescontoBonificacao == "0")
                    {
                        _result.IdViewFocus = Resource.Id.edt_desconto;
                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO_TOAST, "Não é permitido aplicar descontos em pedidos de bonificação!");
                        return false;
                    }
                    if (_itemControle.Pedido.CondicaoPagamento.IdfTipo == "T" && MDN_GlobalVars.ParametrosPerfil.IdfTipoDescontoTroca == "0")
                    {
                        _result.IdViewFocus = Resource.Id.edt_desconto;
                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO_TOAST, "Não é permitido aplicar descontos em pedidos de troca!");
                        return false;
                    }
                    // The general permission and maximum-discount rules run for other condition
                    // types, and for "B" or "T" when their discount type is not "2"; with "2" they
                    // are skipped.
                    if ((_itemControle.Pedido.CondicaoPagamento.IdfTipo == "B" && MDN_GlobalVars.ParametrosPerfil.IdfTipoDescontoBonificacao != "2") || (_itemControle.Pedido.CondicaoPagamento.IdfTipo == "T" && MDN_GlobalVars.ParametrosPerfil.IdfTipoDescontoTroca != "2") || (_itemControle.Pedido.CondicaoPagamento.IdfTipo != "B" && _itemControle.Pedido.CondicaoPagamento.IdfTipo != "T"))
                    {
                        // Discount without permission is allowed only inside a commercial policy.
                        if (!MDN_GlobalVars.ParametrosPerfil.IdfPermiteDesconto && !_itemControle.Pedido.IsPoliticaComercial)
                        {
                            _result.IdViewFocus = Resource.Id.edt_desconto;
                            ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO_TOAST, "Não é permitido aplicar desconto!\n\nNegociação não permitida.");
                            return false;
                        }

                        // true with a message asks for confirmation; false refuses with the
                        // message.
                        if (_itemControle.ValidaDescontoMaximo(ref msgConfirmaInsercaoItem))
                        {
                            if (msgConfirmaInsercaoItem != "")
                            {
                                ExibeMensagem(ENB_TipoMsgAsyncTask.CONFIRMACAO, msgConfirmaInsercaoItem);
                            }
                        }
                        else
                        {
                            _result.IdViewFocus = Resource.Id.edt_desconto;
                            ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO_TOAST, msgConfirmaInsercaoItem);
                            return false;
                        }
                    }
                }

                // The markup limit is checked whatever the discount's sign.
                if (_itemControle.ValidaAcrescimoMaximo(ref msgConfirmaInsercaoItem))
                {
                    if (msgConfirmaInsercaoItem != "")
                    {
                        ExibeMensagem(ENB_TipoMsgAsyncTask.CONFIRMACAO, msgConfirmaInsercaoItem);
                    }
                }
                else
                {
                    _result.IdViewFocus = Resource.Id.edt_desconto;
                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO_TOAST, msgConfirmaInsercaoItem);
                    return false;
                }

                // Minimum and complementary grouping are checked on the quantity being saved.
                if (!_itemControle.ValidaVendaAgrupamentoMinimoComplementar(ref msgConfirmaInsercaoItem))
                {
                    _result.IdViewFocus = Resource.Id.edt_quantidade;
                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO_TOAST, msgConfirmaInsercaoItem);
                    return false;
                }

                decimal estoqueSaida = 0;
                // The average-stock check is skipped when the order has IdfOrcamento set;
                // estoqueSaida returns the available amount for the message.
                if (!_itemControle.Pedido.IdfOrcamento && MDN_GlobalVars.ParametrosPerfil.IdfValidaEstoqueMedio && !_itemControle.ValidaEstoqueMedioProduto(ref estoqueSaida))
                {
                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO_TOAST, "O estoque médio do produto: " + _itemControle.Produto.Descricao + " é de " + estoqueSaida + " – " + _itemControle.DesUnidade + " e não é suficiente!\n\nNegociação não permitida.");
                    return false;
                }

                // The product's mean term must be at least the condition's. The condition is the
                // order's when chosen per order ("0") and the item's otherwise; for example 30
                // against 45 is refused.
                if (MDN_GlobalVars.ParametrosPerfil.IdfVerificaPrazoMedioProduto)
                {
                    if (_itemControle.Produto.PrazoMedio < (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "0" ? _itemControle.Pedido.CondicaoPagamento.PrazoMedio : _itemControle.CondicaoPagamento.PrazoMedio))
                    {
                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO_TOAST, "O prazo médio do produto é menor do que o prazo médio da condição de pagamento do pedido!\n\nPrazo médio do produto: " + _itemControle.Produto.PrazoMedio + "\n" + "Prazo médio da condição: " + (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "0" ? _itemControle.Pedido.CondicaoPagamento.PrazoMedio : _itemControle.CondicaoPagamento.PrazoMedio) + "\n\n" + "Negociação não permitida.");
                        return false;
                    }
                }

                // Condition type "B" adds two limits: the group bonus percentage with restriction
                // type "2", and the count of bonus product groups against the team's
                // NumGruposBonif.
                if (_itemControle.Pedido.CondicaoPagamento.IdfTipo == "B")
                {
                    // ValidaPercentualBonificacaoGrupoProduto decides the group percentage limit.
                    if (MDN_GlobalVars.ParametrosPerfil.IdfTipoRestricaoBonifGrupoProd == "2")
                    {
                        if (!_itemControle.ValidaPercentualBonificacaoGrupoProduto())
                        {
                            ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO_TOAST, "O percentual máximo de bonificação deste grupo foi excedido!\n\nNegociação não permitida.\nDiminua a quantidade de itens bonificados.");
                            return false;
                        }
                    }

                    // The count includes groups already negotiated plus this product's.
                    if (MDN_GlobalVars.ParametrosPerfil.IdfVerificaGrupoProdMaxBonifc)
                    {
                        if (_itemControle.Pedido.QuantidadeGruposProdutosNegociados(_itemControle.Produto.Codigo, _itemControle.Produto.CodDerivacao) > MDN_GlobalVars.Usuario.Equipe.NumGruposBonif)
                        {
                            ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO_TOAST, "O número de grupos de produtos bonificados é maior que o permitido!\n\nNegociação não permitida!");
                            return false;
                        }
                    }
                }

                // In per-seller mode with a positive discount, and with negative item balances not
                // allowed, the balance excluding this product minus this item's debit/credit must
                // stay ≥ 0; for example 50 − 60 = −10 is refused. This is not checked for type
                // "T".
                if (_itemControle.Pedido.CondicaoPagamento.IdfTipo != "T")
                {
                    if (!_itemControle.Pedido.IdfOrcamento || MDN_GlobalVars.ParametrosPerfil.IdfHabltSaldoDebitoCretitoPedOrc)
                    {
                        if (MDN_GlobalVars.ParametrosPerfil.IdfMantemSaldoDebitoCredito == EN_TipoDebitoCredito.CALCULA_POR_VENDEDOR)
                        {
                            if (_itemControle.PercDescAcres > new decimal(0, 0, 0, false, 4) && !MDN_GlobalVars.ParametrosPerfil.IdfPermiteSaldoNegativoItem)
                            {
                                bool bHabltSaldoDebitoCredPedOrc = _itemControle.Pedido.IdfOrcamento ? MDN_GlobalVars.ParametrosPerfil.IdfHabltSaldoDebitoCretitoPedOrc : false;
                                // The IdfOrcamento flag of the order selects whether the quote
                                // setting is passed into the balance calculation.
                                if (new MD_SaldoDebitoCredito(_itemControle.Pedido.Equipe.Codigo, true).SaldoTotalSemProduto(_itemControle.Produto.Codigo, _itemControle.Produto.CodDerivacao, _itemControle.Pedido.Equipe.Codigo, bHabltSaldoDebitoCredPedOrc) - _itemControle.VlrDebitoCredito < decimal.Zero)
                                {
                                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO_TOAST, "Não é permitido saldos de débito/crédito negativos!\n\nNegociação não permitida!");
                                    return false;
                                }
                            }
                        }
                    }
                }

                // The closed-box check can confirm, or refuse with focus on quantity.
                if (_itemControle.ValidaQuantidadeNegociadaEmCaixaFechada(ref msgConfirmaInsercaoItem))
                {
                    if (msgConfirmaInsercaoItem != "")
                    {
                        ExibeMensagem(ENB_TipoMsgAsyncTask.CONFIRMACAO, msgConfirmaInsercaoItem);
                    }
                }
                else
                {
                    _result.IdViewFocus = Resource.Id.edt_quantidade;
                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO_TOAST, msgConfirmaInsercaoItem);
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Returns false, which requests the additional-info screen, only for type "T" orders
            /// when the profile asks for it.
            /// </summary>
            bool ValidaInfAdicPredidoTroca()
            {
                if (_itemControle.Pedido.CondicaoPagamento.IdfTipo == "T" && MDN_GlobalVars.ParametrosPerfil.IdfApresentaInfAdicPredTroca)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Creates, updates or deletes the gift line generated by this item, then reports
            /// through an alert or confirmation. It requires the gift right, a condition type other
            /// than "T" or "B", and a combo rule other than "1".
            /// </summary>
            bool ValidaBrinde()
            {
                if (new MDN_Direitos(MDN_GlobalVars.ParametrosPerfil.Perfil, new MDN_Modulo(EN_Modulos.BRINDES)).View && _itemControle.Pedido.CondicaoPagamento.IdfTipo != "T" && _itemControle.Pedido.CondicaoPagamento.IdfTipo != "B")
                {
                    // Reset so that only a path that actually changes the gift line reports an
                    // update.
                    _result.IdfAtualizouBrinde = false;

                    // Repeats the right and type test together with the combo rule.
                    if (new MDN_Direitos(MDN_GlobalVars.ParametrosPerfil.Perfil, new MDN_Modulo(EN_Modulos.BRINDES)).View && MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo != "1" && _itemControle.Pedido.CondicaoPagamento.IdfTipo != "T" && _itemControle.Pedido.CondicaoPagamento.IdfTipo != "B")
                    {
                        var produtoBrinde = new MD_Brinde(_itemControle.Produto);
                        if (!produtoBrinde.IsEmpty)
                        {
                            // The gift line is loaded for the gift product and derivation with the
                            // item's condition when chosen per item, else "0".
                            var itemBrinde = new MD_PedidoItemMD1(_itemControle.Pedido, produtoBrinde.ProdutoBrinde.Codigo, produtoBrinde.ProdutoBrinde.CodDerivacao, false, (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1" ? _itemControle.CondicaoPagamento.Codigo : "0"));
                            itemBrinde.CodTabelaPreco = _itemControle.CodTabelaPreco;
                            // The minimum is converted into the unit being sold. Factor type "0"
                            // divides (a factor ≤ 0 counts as 1) and other types multiply; for
                            // example a minimum of 12 with factor 6 and type "0" becomes 2.
                            decimal minVendaInsereBrinde = produtoBrinde.QtdeMinima;

                            // Without an alternative unit, the minimum is kept as it is.
                            if (!_itemControle.UnidadeAlternativa.IsEmpty)
                            {
                                if (_itemControle.UnidadeAlternativa.IdfFatorConversao == "0")
                                    minVendaInsereBrinde /= (_itemControle.UnidadeAlternativa.VlrFatorConversao > decimal.Zero ? _itemControle.UnidadeAlternativa.VlrFatorConversao : 1);
                                else
                                    minVendaInsereBrinde *= _itemControle.UnidadeAlternativa.VlrFatorConversao;
                            }

                            // Selling at least the converted minimum generates or updates the
                            // gift.
                            if (_itemControle.QtdVenda >= minVendaInsereBrinde)
                            {
                                // A product cannot be its own gift; the user is informed and the
                                // save continues without a gift.
                                if (produtoBrinde.ProdutoBrinde.Codigo == _itemControle.Produto.Codigo && produtoBrinde.ProdutoBrinde.CodDerivacao == _itemControle.Produto.CodDerivacao)
                                {
                                    _result.IdfAtualizouBrinde = false;
                                    ExibeMensagem(ENB_TipoMsgAsyncTask.CONFIRMACAO, "O brinde gerado pela negociação deste item é o mesmo produto que está sendo negociado!\n\nNão é possível gerar o brinde.");
                                    return true;
                                }

                                // An existing gift line blocks generation when it is sold at a
                                // price or was generated by another product or derivation.
                                if (!itemBrinde.IsEmpty)
                                {
                                    if (itemBrinde.VlrVenda > decimal.Zero)
                                    {
                                        _result.IdfAtualizouBrinde = false;
                                        ExibeMensagem(ENB_TipoMsgAsyncTask.CONFIRMACAO, "O brinde gerado pela negociação deste item já está negociado neste pedido como venda normal!\n\nNão é possível gerar o brinde.");
                                        return true;
                                    }
                                    // The derivation is compared only when derivations are used.
                                    if (itemBrinde.CodProdGerouBrinde != _itemControle.Produto.Codigo || (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao && itemBrinde.CodDerivGerouBrinde != _itemControle.Produto.CodDerivacao))
                                    {
                                        _result.IdfAtualizouBrinde = false;
                                        ExibeMensagem(ENB_TipoMsgAsyncTask.CONFIRMACAO, "O brinde gerado pela negociação deste item já foi incluído neste pedido como brinde!\n\nNão é possível gerar o brinde.");
                                        return true;
                                    }
                                }

                                // Multiples: trunc(quantity ÷ minimum) × gift quantity, for
                                // example trunc(5 ÷ 2) × 1 = 2. Otherwise the gift quantity is
                                // fixed.
                                if (produtoBrinde.QtdeMinima > decimal.Zero && produtoBrinde.IdfAceitaMultiplo)
                                    itemBrinde.QtdVenda = decimal.Truncate(_itemControle.QtdVenda / minVendaInsereBrinde) * produtoBrinde.QtdeBrinde;
                                else
                                    itemBrinde.QtdVenda = produtoBrinde.QtdeBrinde;

                                // A new gift line records its generating product and derivation
                                // and is set up as a gift before insertion; an existing one is
                                // updated.
                                if (itemBrinde.IsEmpty)
                                {
                                    itemBrinde.CodProdGerouBrinde = _itemControle.Produto.Codigo;
                                    itemBrinde.CodDerivGerouBrinde = _itemControle.Produto.CodDerivacao;
                                    itemBrinde.AtualizaComoBrinde();
                                    itemBrinde.Insert();
                                }
                                else itemBrinde.Update();

                                // The caller is told the gift line changed.
                                _result.IdfAtualizouBrinde = true;
                                ExibeMensagem(ENB_TipoMsgAsyncTask.ALERTA, "Produto brinde incluído no pedido!\n\nCom a compra de: " + _itemControle.QtdVenda + " – " + (_itemControle.UnidadeAlternativa.IsEmpty ? _itemControle.Produto.DesUnidade : _itemControle.UnidadeAlternativa.DesUnidade) + " do produto: " + _itemControle.Produto.Descricao + (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ? "" : " " + _itemControle.Produto.DescricaoDerivacao) + ", o cliente ganhou: " + itemBrinde.QtdVenda + " – " + produtoBrinde.DesUnidade + " do produto: " + produtoBrinde.Descricao + (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ? "" : " " + produtoBrinde.DesDerivacao) + "!");
                                return true;
                            }
                            else if (!itemBrinde.IsEmpty && itemBrinde.VlrVenda <= decimal.Zero && itemBrinde.CodProdGerouBrinde == _itemControle.Produto.Codigo && itemBrinde.CodDerivGerouBrinde == _itemControle.Produto.CodDerivacao)
                            {
                                // Selling below the minimum removes a free gift line that this
                                // item generated.
                                itemBrinde.DeleteChave();
                                _result.IdfAtualizouBrinde = true;
                                ExibeMensagem(ENB_TipoMsgAsyncTask.ALERTA, "Atenção!\n\nO brinde: " + produtoBrinde.Descricao + (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ? "" : " " + produtoBrinde.DesDerivacao) + " foi excluído do pedido, pois a quantidade vendida do produto: " + _itemControle.Produto.Descricao + (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ? "" : " " + _itemControle.Produto.DescricaoDerivacao) + " foi alterada e está menor que o mínimo de: " + produtoBrinde.QtdeMinima + " - " + produtoBrinde.Produto.DesUnidade + "!");
                                return true;
                            }
                        }
                    }
                }
                return true;
            }

            /// <summary>
            /// With combo rule "2", condition type "N", no IdfOrcamento and the order outside
            /// policy mode, a product found in any policy triggers a prompt and returns false. A
            /// new or policy-less item is asked to negotiate in a policy; a stored item with a
            /// policy is asked to change it.
            /// </summary>
            bool ValidaPoliticaComercial()
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2" && _itemControle.Pedido.CondicaoPagamento.IdfTipo == "N")
                {
                    if (!_itemControle.Pedido.IdfOrcamento && !_itemControle.Pedido.IsPoliticaComercial)
                    {
                        // The list depends on team, client, condition and product.
                        Ldx_DbDataTable DTPOCO = MD_PoliticaComercial.ListaPoliticasComerciais(_itemControle.Pedido.Equipe.Codigo, _itemControle.Pedido.Cliente.Codigo, _itemControle.Pedido.CondicaoPagamento.Codigo, _itemControle.Produto);
                        if (!DTPOCO.IsEmpty)
                        {
                            // The table is disposed on both paths once its emptiness is known.
                            DTPOCO.Dispose();

                            // Policy code "0" means the stored item is not in a policy.
                            if (_itemControle.IsEmpty || (!_itemControle.IsEmpty && _itemControle.PoliticaComercial.Codigo == "0"))
                            {
                                ExibeMensagem(ENB_TipoMsgAsyncTask.CONFIRMACAO_POLITICA_COMERCIAL, "Este produto participa de políticas comerciais!\n\nDeseja negociá-lo em política comercial?");
                            }
                            else if (!_itemControle.IsEmpty && _itemControle.PoliticaComercial.Codigo != "0")
                            {
                                ExibeMensagem(ENB_TipoMsgAsyncTask.ALTERACAO_POLITICA_COMERCIAL, "Este produto está negociado em uma política comercial!\n\nDeseja alterar a negociação nesta política comercial?");
                            }
                            // Returns false whether or not the user accepted; RunInBackground
                            // tells the two apart by Result.
                            return false;
                        }
                        DTPOCO.Dispose();
                    }
                }
                return true;
            }

            /// <summary>
            /// With combo rule "3", condition types "N", "G" or "C", no IdfOrcamento and the order
            /// outside campaign mode, a campaign is offered. A new item with exactly one campaign
            /// is offered that campaign by code; with several, the campaign screen is offered. A
            /// stored item already in a campaign is asked to change it. Always returns true.
            /// </summary>
            bool ValidaCampanhaDesconto()
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "3")
                {
                    if (_itemControle.Pedido.CondicaoPagamento.IdfTipo == "N" || _itemControle.Pedido.CondicaoPagamento.IdfTipo == "G" || _itemControle.Pedido.CondicaoPagamento.IdfTipo == "C")
                    {
                        if (!_itemControle.Pedido.IdfOrcamento && !_itemControle.Pedido.IsCampanhaDesconto)
                        {

                            if (_itemControle.IsEmpty)
                            {
                                // Available campaigns are listed for the client and product.
                                Ldx_DbDataTable DTPOCOEQUI = MD_CampanhaDesconto.ListaCampanhasDesconto(_itemControle.Pedido.Cliente, _itemControle.Produto);
                                // Closed campaigns containing this product in this order are added
                                // to the same table through ref.
                                MD_CampanhaDesconto.ListaCampanhasDescontoFechadasQueOProdutoParticipa(ref DTPOCOEQUI, _itemControle.Pedido.Codigo, _itemControle.Produto);

                                // With no rows, nothing is asked and Result stays CONTINUA.
                                if (DTPOCOEQUI.RecordCount > 0)
                                {
                                    // With exactly one row, the code is passed so that the dialog
                                    // can set the campaign environment.
                                    if (DTPOCOEQUI.RecordCount == 1)
                                    {
                                        // Code and name are read before the table is disposed.
                                        var codCampanha = DTPOCOEQUI.FieldByName("CDCAMP").AsString;
                                        var nmeCampanha = DTPOCOEQUI.FieldByName("NMCAMP").AsString;
                                        DTPOCOEQUI.Dispose();
                                        ExibeMensagem(ENB_TipoMsgAsyncTask.ABERTURA_CAMPANHA_DESCONTO, "O produto pode ser negociado através da campanha " + codCampanha + " - " + nmeCampanha + ".\n Deseja negociá-lo através da campanha de desconto?", codCampanha);
                                    }
                                    else
                                    {
                                        // With several rows, only the screen is offered and no
                                        // code is passed.
                                        DTPOCOEQUI.Dispose();
                                        ExibeMensagem(ENB_TipoMsgAsyncTask.ABERTURA_TELA_CAMPANHA_DESCONTO, "O produto pode ser negociado através de campanha já fechada.\nDeseja reabrir alguma campanha para incluir o produto através de campanha?");
                                    }
                                }
                                DTPOCOEQUI.Dispose();
                            }
                            else
                            {
                                // A stored item without a campaign code is not asked anything.
                                if (!_itemControle.IsEmpty && _itemControle.CampanhaDesconto.Codigo != "")
                                {
                                    ExibeMensagem(ENB_TipoMsgAsyncTask.ALTERACAO_CAMPANHA_DESCONTO, "Este produto está negociado na campanha de desconto " + _itemControle.CampanhaDesconto.Codigo + " - " + _itemControle.CampanhaDesconto.Nome + ".\n Deseja alterar a negociação nesta campanha?", _itemControle.CampanhaDesconto.Codigo);
                                }
                            }
                        }
                    }
                }
                // Result carries the outcome, so the return value does not.
                return true;
            }
            #endregion
        }
    }
}
