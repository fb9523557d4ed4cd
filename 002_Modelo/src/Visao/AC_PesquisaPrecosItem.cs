/*
 * Shows one product of a client's price survey and lets the user record, change or remove the
 * surveyed sale price, with purchase price, brand and derivation fields shown only when their
 * global parameters are on. The caller's intent supplies client code, product code and
 * description. IniciaActivity builds the MD_ItemPesquisaPrecos model from them, and
 * CarregaItemSelecionado copies the model into the fields. _itemControle is the state every
 * handler reads and replaces, and with derivations on, each spinner selection rebuilds it for that
 * derivation. Saving or removing either finishes with a result holding product code, value and
 * brand, or reloads the derivation spinner and stays open.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Landix;
using Modelo;
using DORTATIX;


namespace Visao
{
    [Activity(Label = "Item", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustResize)]
    public class AC_PesquisaPrecosItem : ACN_Base
    {
        /// <summary>
        /// In this class, keys starting with INTENT_E_ are only read from the starting intent,
        /// INTENT_S_ keys are only written to the result, and INTENT_ES_COD_PRODUTO is used both
        /// ways.
        /// </summary>
        public const String INTENT_E_COD_CLIENTE = "com.landix.flex.AC_PesquisaPrecosItem.INTENT_E_COD_CLIENTE";
        public const String INTENT_E_DESC_PROD = "com.landix.flex.AC_PesquisaPrecosItem.INTENT_E_DESC_PROD";
        public const String INTENT_ES_COD_PRODUTO = "com.landix.flex.AC_PesquisaPrecosItem.INTENT_ES_COD_PRODUTO";
        public const String INTENT_S_VLR_VENDA = "com.landix.flex.AC_PesquisaPrecosItem.INTENT_S_VLR_VENDA";
        public const String INTENT_S_DESC_MARCA = "com.landix.flex.AC_PesquisaPrecosItem.INTENT_S_DESC_MARCA";

        private COB_Spinner spn_derivacao;
        private EditText edt_vlrVenda;
        private EditText edt_vlrCompra;
        private EditText edt_marca;
        private ImageButton ibt_gravar;
        private ImageButton ibt_remover;

        /// <summary>
        /// Current survey row for the client, product and, when used, derivation. Its IsEmpty
        /// decides between insert and update in GravaItem and whether the remove button is shown.
        /// </summary>
        private MD_ItemPesquisaPrecos _itemControle;

        /// <summary>
        /// Set only inside AtualizaNegociacaoDerivacao while the spinner is reloaded and
        /// reselected. Any selection events fired then return early in CarregaItemSelecionado
        /// instead of rebuilding the model halfway through the reload.
        /// </summary>
        private bool _lockChange = false;
        /// <summary>
        /// Derivation table feeding the spinner; replaced on every spinner reload and disposed in
        /// OnDestroy.
        /// </summary>
        private Ldx_DbDataTable _DTDERIV;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            ProcessaActivityResult(requestCode, resultCode, data);
        }

        protected override void OnDestroy()
        {
            // The table exists only if the spinner was loaded, which happens only with the
            // derivation parameter on.
            if (_DTDERIV != null)
                _DTDERIV.Dispose();

            base.OnDestroy();
        }

        /** Monta retorno da activity e chama métodod da classe base */
        public override void OnBackPressed()
        {
            // The returned value comes from the model's ValorPesquisadoProduto, not from the price
            // field, so a price typed but not saved is not sent back. The brand, however, is read
            // from the brand field.
            Intent iRetorno = new Intent();
            iRetorno.PutExtra(INTENT_ES_COD_PRODUTO, _itemControle.CodItem);
            iRetorno.PutExtra(INTENT_S_VLR_VENDA, (float)_itemControle.ValorPesquisadoProduto());
            iRetorno.PutExtra(INTENT_S_DESC_MARCA, MDN_GlobalVars.ParametrosGlobais.IdfUtilizaMarcVlCompPesqPrec ? edt_marca.Text : "");
            SetResult(Result.Ok, iRetorno);

            this.Finish();
        }

        private void spn_derivacao_ItemSelected(object sender, Android.Widget.AdapterView.ItemSelectedEventArgs e)
        {
            // Rebuilds the model for the chosen derivation without reloading the spinner and
            // overwrites the fields with that derivation's stored values.
            CarregaItemSelecionado(false, false);
        }

        #region "Métodos Sobrecarregados"

        protected override void OnResume()
        {
            base.OnResume();
            // Refreshes the unread message indicator for this client every time the screen comes
            // to the front.
            this.AtualizaStatusMensagensNaoLidas(EN_Modulos.PESQUISA_PRECOS, _itemControle.CodCliente);
        }
        #endregion


        #region "Métodos Privados"

        /** Método que inicializa os componentes da activity */
        private void IniciaActivity()
        {
            CarregaComponentesVisuais();

            // Model for client and product only; with derivations on, CarregaItemSelecionado
            // replaces it once the spinner has a selection.
            _itemControle = new MD_ItemPesquisaPrecos(Intent.GetStringExtra(INTENT_E_COD_CLIENTE), Intent.GetStringExtra(INTENT_ES_COD_PRODUTO));

            GetTextView(Resource.Id.tvw_titulo).Text = Intent.GetStringExtra(INTENT_E_DESC_PROD);
            GetTextView(Resource.Id.tvw_titulo).SetSingleLine(false);

            // Int64.Parse drops leading zeros, so a code "000123" shows as "123". It needs a
            // purely numeric code that fits in a long.
            if (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda)
                GetTextView(Resource.Id.edt_item).Text = Int64.Parse(_itemControle.CodItem).ToString();
            else
                GetTextView(Resource.Id.edt_item).Text = _itemControle.CodItem;

            //Grava Log de Visualização do Módulo
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.LEVANTAR_ESTOQUE, ENN_AcaoDireito.VISUALIZAR, "CLIENTE: " + _itemControle.CodCliente + " - PRODUTO: " + _itemControle.CodItem);
            GetImageButton(Resource.Id.ibt_mensagens).Click += (sen, e) =>
            {
                AbreModuloMensagens(EN_Modulos.PESQUISA_PRECOS, _itemControle.CodCliente);
            };

            // With this parameter off, the brand and purchase price rows are hidden and GravaItem
            // skips both.
            if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaMarcVlCompPesqPrec)
            {
                //Linhas da marca e valor de compra
                GetTableRow(Resource.Id.trw_marca).Visibility = ViewStates.Gone;
                GetTableRow(Resource.Id.trw_vlrCompra).Visibility = ViewStates.Gone;
            }

            if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {
                //Linha da derivação
                GetTableRow(Resource.Id.trw_derivacao).Visibility = ViewStates.Gone;
            }
            // true loads the derivation spinner from the database first, and false lets the
            // model's stored values overwrite the fields.
            CarregaItemSelecionado(true, false);
        }

        private void CarregaComponentesVisuais()
        {
            // The layout must be set before any of the Get lookups below can find their views.
            SetContentView(Resource.Layout.ACN_PesquisaPrecosItem);

            GetFrameLayout(Resource.Id.fly_toolbar).Visibility = ViewStates.Visible;
            edt_vlrVenda = GetEditText(Resource.Id.edt_vlrVenda);
            edt_vlrCompra = GetEditText(Resource.Id.edt_vlrCompra);
            edt_marca = GetEditText(Resource.Id.edt_marca);
            spn_derivacao = GetCobSpinner(Resource.Id.spn_derivacao);
            spn_derivacao.ItemSelected += new EventHandler<Android.Widget.AdapterView.ItemSelectedEventArgs>(spn_derivacao_ItemSelected);
            ibt_gravar = GetImageButton(Resource.Id.ibt_gravar);
            ibt_remover = GetImageButton(Resource.Id.ibt_remover);

            GetImageButton(Resource.Id.ibt_buscaMarca).Click += (sender, e) =>
            {
                AbreBuscaMarca();
            };

            // A long press only explains the button with a toast; the action runs on a normal
            // click.
            ibt_gravar.LongClick += (sender, e) =>
            {
                ShowToast("Gravar o item", ToastLength.Short);
            };

            ibt_remover.LongClick += (sender, e) =>
            {
                ShowToast("Excluir o item", ToastLength.Short);
            };

            ibt_gravar.Click += (sender, e) =>
            {
                GravaItem();
            };

            ibt_remover.Click += (sender, e) =>
            {
                // Removal runs only if the user confirms the dialog.
                Ldx_AlertDialog.Confirmar("Deseja realmente remover este item da pesquisa?", this, (DialogSender, DialogEvent) =>
                {
                    RemoveItem();
                }, null, true);
            };

            // Limits both price fields to unsigned decimal input, so the decimal.Parse calls in
            // GravaItem get no sign.
            edt_vlrVenda.SetFilters(Ldx_InputFilter.DecinalSemSinal(edt_vlrVenda, 11, 2, "0"));
            edt_vlrCompra.SetFilters(Ldx_InputFilter.DecinalSemSinal(edt_vlrCompra, 11, 2, "0"));

            // Registered with the base class so these views are disposed along with the activity.
            AddDisposable(edt_vlrVenda);
            AddDisposable(edt_vlrCompra);
            AddDisposable(edt_marca);
            AddDisposable(spn_derivacao);
            AddDisposable(ibt_gravar);
            AddDisposable(ibt_remover);
        }

        /// <summary>
        /// carregaDerivacao reloads the spinner from the database first, and manterValorDigitado
        /// keeps the user's typed values instead of rewriting them from the model. With derivations
        /// on but nothing selected, the model becomes one built with no arguments. The remove
        /// button then follows that model's IsEmpty.
        /// </summary>
        private void CarregaItemSelecionado(bool carregaDerivacao, bool manterValorDigitado)
        {
            if (_lockChange)
                return;

            if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {
                if (carregaDerivacao)
                {
                    CarregaSpinnerDerivacao();
                }
                    
                if (spn_derivacao.IsSelected())
                    _itemControle = new MD_ItemPesquisaPrecos(_itemControle.CodCliente, _itemControle.CodItem, spn_derivacao.GetSelectedValue());
                else
                    _itemControle = new MD_ItemPesquisaPrecos();
            }

            if(!manterValorDigitado)
            {
                edt_vlrVenda.Text = new Ldx_Object(_itemControle.VlrItem).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
                edt_vlrCompra.Text = new Ldx_Object(_itemControle.VlrComp).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;

                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaMarcVlCompPesqPrec)
                    edt_marca.Text = new Ldx_Object(MD_Marca.BuscaMarca(_itemControle.CodMarcaItem)).AsString;
            }

            if (_itemControle.IsEmpty)
                ibt_remover.Visibility = ViewStates.Gone;
            else
                ibt_remover.Visibility = ViewStates.Visible;
        }

        /** Método que carrega o spinner de derivação */
        private void CarregaSpinnerDerivacao()
        {
            // Derivations offered for this product and client; the spinner shows DSDRIT and
            // returns CDDRIT as the selected value.
            _DTDERIV = MD_ProdutoPesquisaPrecos.SelecionaDerivacoes(_itemControle.CodItem, _itemControle.CodCliente);

            spn_derivacao.ConfiguraSpinner(this, Resource.Layout.Spinner, Resource.Layout.SpinnerDrop, _DTDERIV);
            spn_derivacao.SetDisplayColumn("DSDRIT");
            spn_derivacao.SetValueColumn("CDDRIT");
        }

        /** Método para gravar o item na pesquisa */
        private void GravaItem()
        {
            // Purchase price is parsed first, with an empty field counted as 0. A missing brand
            // stops the save and opens the brand search from the alert.
            if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaMarcVlCompPesqPrec)
            {
                _itemControle.VlrComp = decimal.Parse(edt_vlrCompra.Text.Trim().Length > 0 ? edt_vlrCompra.Text.Trim() : "0");

                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaMarcVlCompPesqPrec && edt_marca.Text == "")
                {
                    Ldx_AlertDialog.Alerta("Selecione uma marca!", this, (DialogSender, DialogEvent) =>
                    {
                        AbreBuscaMarca();
                    }, true, ENN_TipoAlerta.NENHUM);
                    return;
                }
            }
            
            // An empty sale price counts as 0, so both "" and "0" fail here. The field is selected
            // and focused so the user can retype it.
            if (decimal.Parse(edt_vlrVenda.Text.Trim().Length > 0 ? edt_vlrVenda.Text.Trim() : "0") <= 0)
            {
                Ldx_AlertDialog.Alerta("O preço de venda não pode ser zero!", this, null, true, ENN_TipoAlerta.NENHUM);
                edt_vlrVenda.SelectAll();
                edt_vlrVenda.RequestFocus();
                return;
            }

            // The field is known to be non-empty and positive here, so it is parsed again without
            // the empty check.
            _itemControle.VlrItem =  decimal.Parse(edt_vlrVenda.Text.Trim());
            _itemControle.DataPesquisa = DateTime.Now;

            // An empty model means no stored row yet, so a new code is drawn from the
            // INC_TMVSCLPESQ generator and the user's team is attached before inserting.
            if (_itemControle.IsEmpty)
            {
                //Insert
                _itemControle.CodEquipe = MDN_GlobalVars.Usuario.Equipe.Codigo;
                _itemControle.Codigo = new MDN_Generator(EN_Generator.INC_TMVSCLPESQ.ToString()).NextVal();

                // A row count of zero or less counts as failure: it is logged, an error is shown,
                // and the screen stays open with the typed values.
                if (_itemControle.Insert() <= 0)
                {
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.PESQUISA_PRECOS, ENN_AcaoDireito.INCLUIR, "ERRO ITEM [CLIENTE: " + _itemControle.CodCliente + " ITEM: " + _itemControle.CodItem + "]");
                    Ldx_AlertDialog.Erro("Não foi possível inserir o item!", this, null, true);
                    return;
                }

                ShowToast("Item incluído com sucesso!", ToastLength.Short);
            }
            else
            {
                if (_itemControle.Update() <= 0)
                {
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.PESQUISA_PRECOS, ENN_AcaoDireito.EDITAR, "ERRO ITEM [CLIENTE: " + _itemControle.CodCliente + " ITEM: " + _itemControle.CodItem + "]");
                    Ldx_AlertDialog.Erro("Não foi possível editar o item!", this, null, true);
                    return;
                }

                ShowToast("Item alterado com sucesso!", ToastLength.Short);
            }

            // With derivations the screen stays open for the other derivations, and the reload
            // keeps the typed values because delete is false.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                AtualizaNegociacaoDerivacao(false);
            else
            {
                Intent intRetorno = new Intent();
                intRetorno.PutExtra(INTENT_ES_COD_PRODUTO, _itemControle.CodItem);
                intRetorno.PutExtra(INTENT_S_VLR_VENDA, (float)_itemControle.ValorPesquisadoProduto());
                intRetorno.PutExtra(INTENT_S_DESC_MARCA, MDN_GlobalVars.ParametrosGlobais.IdfUtilizaMarcVlCompPesqPrec ? edt_marca.Text : "");
                SetResult(Result.Ok, intRetorno);
                this.Finish();
            }
        }

        /** Método que remove o item */
        private void RemoveItem()
        {
            // Same failure handling as a save: log, alert and stay open.
            if (_itemControle.Delete() <= 0)
            {
                MDN_GlobalVars.GravaLogModulo(EN_Modulos.PESQUISA_PRECOS, ENN_AcaoDireito.EXCLUIR, "ERRO ITEM [CLIENTE: " + _itemControle.CodCliente + " ITEM: " + _itemControle.CodItem + "]");
                Ldx_AlertDialog.Alerta("Não foi possível excluir o item da pesquisa!", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }

            ShowToast("Item removido com sucesso!", ToastLength.Short);

            // After a removal, delete is true, so the fields are rewritten from the reloaded model
            // instead of keeping the old typed values.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                AtualizaNegociacaoDerivacao(true);
            else
            {
                Intent iRetorno = new Intent();
                iRetorno.PutExtra(INTENT_ES_COD_PRODUTO, _itemControle.CodItem);
                // A value of 0 and an empty brand tell the caller that the item was removed.
                iRetorno.PutExtra(INTENT_S_VLR_VENDA, 0);
                iRetorno.PutExtra(INTENT_S_DESC_MARCA, "");
                SetResult(Result.Ok, iRetorno);
                this.Finish();
            }
        }

        /// <summary>
        /// Reloads the spinner so the list reflects the stored change and reselects the derivation
        /// just handled while _lockChange silences selection events. Then it runs
        /// CarregaItemSelecionado once without reloading, which rebuilds the model for that
        /// derivation.
        /// </summary>
        private void AtualizaNegociacaoDerivacao(bool delete)
        {
            _lockChange = true;
            CarregaSpinnerDerivacao();
            spn_derivacao.SetSelectedValue(_itemControle.CodDerivacaoItem);
            _lockChange = false;

            CarregaItemSelecionado(false, !delete);
        }

        /** Método que chama a BuscaGenérica para consultar Marca */
        private void AbreBuscaMarca()
        {
            Intent intBuscaGenerica = new Intent(this, typeof(ACN_BuscaGenerica));

            intBuscaGenerica.PutExtra(ACN_BuscaGenerica.INTENT_E_TITLE, "Marcas");
            // Lists each brand as "code - description", searches on that combined column and
            // returns CDMARC under INTENT_ES_CAMPO_RETORNO.
            intBuscaGenerica.PutExtra(ACN_BuscaGenerica.INTENT_E_SELECT, "SELECT CDMARC, (CDMARC || ' - ' || DSMARC) AS CDDSMA FROM TMVOMARCA ORDER BY CDDSMA");
            intBuscaGenerica.PutExtra(ACN_BuscaGenerica.INTENT_E_CAMPO_BUSCA, "CDDSMA");
            intBuscaGenerica.PutExtra(ACN_BuscaGenerica.INTENT_ES_CAMPO_RETORNO, "CDMARC");

            // The brand search is the only activity started for a result here, so
            // ProcessaActivityResult does not check the request code.
            StartActivityForResult(intBuscaGenerica, 0);
        }

        private void ProcessaActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (resultCode == Result.Ok)
            {
                // An Ok result sets the model's brand code and shows its description, while a
                // cancelled search leaves the brand unchanged. The brand code is saved only by a
                // later GravaItem.
                _itemControle.CodMarcaItem = data.GetStringExtra(ACN_BuscaGenerica.INTENT_ES_CAMPO_RETORNO);
                edt_marca.Text = new MD_Marca(_itemControle.CodMarcaItem).Descricao;
            }
        }
        #endregion
    }
}
