/*
 * Edits the stock-count quantity recorded for one product at one client and sends the product code
 * and its counted total back to the calling screen. The client and product codes arrive in the
 * launch intent. IniciaActivity checks them and fills the header, then CarregaDadosItemSelecionado
 * builds the record shown in the form. The quantity can be typed or stepped with the +/- buttons.
 * AdicionaItem inserts or updates the record and RemoveItem deletes it. When the derivation
 * parameter is on, the user picks a derivation from a spinner, each pick reloads the record, and
 * the screen stays open after a save or delete so other derivations can be counted.
 */
using Modelo;
using System;
using System.Globalization;
using System.Landix;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Item", WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden, ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_LevantamentoEstoqueItem : ACN_Base
    {
        #region INTENTs

        /// <summary>
        /// Caller puts the client code under this key. It is only read on entry.
        /// </summary>
        public const string INTENT_E_COD_CLIENTE = "com.landix.flex.AC_LevantamentoEstoqueItem.INTENT_E_COD_CLIENTE";
        /// <summary>
        /// Used both ways: read on entry as the product code and written into the result intent on
        /// exit.
        /// </summary>
        public const string INTENT_ES_COD_PRODUTO = "com.landix.flex.AC_LevantamentoEstoqueItem.INTENT_E_COD_PRODUTO";
        /// <summary>
        /// Result key for the product's counted total, sent as an int.
        /// </summary>
        public const string INTENT_S_QTD_ESTOQUE = "com.landix.flex.AC_LevantamentoEstoqueItem.INTENT_S_QTD_ESTOQUE";

        #endregion

        #region VARIÁVEIS

        private COB_Spinner spn_derivacao;
        private EditText edt_estoque;
        private ImageButton ibt_gravar;
        private ImageButton ibt_remover;

        /// <summary>
        /// Record being edited. It is replaced by a new instance every time the derivation
        /// selection is reloaded, so unsaved values on the old instance are dropped.
        /// </summary>
        private MD_LevantamentoEstoque _itemEstoque;
        /// <summary>
        /// Set while CarregaDadosItemSelecionado runs, so that selection and text events raised by
        /// its own spinner and text updates return early instead of re-entering it.
        /// </summary>
        private bool _lockChange;
        /// <summary>
        /// Derivation rows bound to the spinner, with the value in CDDRV and the label in DSDRV. It
        /// is only loaded when derivation is enabled, and AtualizaNegociacaoDerivacao rewrites the
        /// labels in place.
        /// </summary>
        private Ldx_DbDataTable _DTDERIV;

        #endregion

        #region ACTIVITY

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        /// <summary>
        /// Back always returns Result.Ok with the product code and the current counted total, even
        /// if nothing was saved.
        /// </summary>
        public override void OnBackPressed()
        {
            Intent resultIntent = new Intent();
            resultIntent.PutExtra(INTENT_ES_COD_PRODUTO, _itemEstoque.Produto.Codigo);
            // The cast to int drops any fractional part of the total.
            resultIntent.PutExtra(INTENT_S_QTD_ESTOQUE, (int)_itemEstoque.QuantidadeLevantadaProduto());
            SetResult(Result.Ok, resultIntent);
            Finish();
        }

        /// <summary>
        /// Passes false so the spinner list is not reloaded and the user's pick stays selected.
        /// </summary>
        void spn_derivacao_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            CarregaDadosItemSelecionado(false);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Refreshes the unread-message indicator for this client each time the screen comes
            // back to the foreground.
            AtualizaStatusMensagensNaoLidas(EN_Modulos.LEVANTAR_ESTOQUE, _itemEstoque.Cliente.Codigo);
        }

        #endregion

        #region MÉTODOS

        private void IniciaActivity()
        {
            CarregaComponentesVisuais();

            // Model objects are built from the intent codes. The IsEmpty checks below stop setup
            // when either lookup found nothing.
            _itemEstoque = new MD_LevantamentoEstoque(new MD_Cliente(Intent.GetStringExtra(INTENT_E_COD_CLIENTE)), new MD_Produto(Intent.GetStringExtra(INTENT_ES_COD_PRODUTO)));

            if (_itemEstoque.Cliente.IsEmpty)
            {
                // Closing the alert calls CancelaAbertura, and the return skips the rest of setup.
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do cliente!", this, delegate
                {
                    CancelaAbertura();
                }, false, ENN_TipoAlerta.NENHUM);
                return;
            }

            if (_itemEstoque.Produto.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do prodtuo!", this, delegate
                {
                    CancelaAbertura();
                }, false, ENN_TipoAlerta.NENHUM);
                return;
            }

            GetTextView(Resource.Id.txv_titulo).Text = _itemEstoque.Produto.Descricao;
            GetTextView(Resource.Id.txv_titulo).SetSingleLine(false);
            // With this parameter on, the code is parsed as a long, so leading zeros drop out:
            // "000123" is shown as "123".
            if (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda)
                GetTextView(Resource.Id.txv_codigo_produto).Text = _itemEstoque.Produto.IsEmpty ? " - " : long.Parse(_itemEstoque.Produto.Codigo).ToString();
            else
                GetTextView(Resource.Id.txv_codigo_produto).Text = _itemEstoque.Produto.Codigo;

            MDN_GlobalVars.GravaLogModulo(EN_Modulos.LEVANTAR_ESTOQUE, ENN_AcaoDireito.VISUALIZAR, "CLIENTE: " + _itemEstoque.Cliente.Codigo + " - PRODUTO: " + _itemEstoque.Produto.Codigo);

            GetImageButton(Resource.Id.btn_cabecalho).Click += delegate
            {
                AbreModuloMensagens(EN_Modulos.LEVANTAR_ESTOQUE, _itemEstoque.Cliente.Codigo);
            };

            // true makes the first load also fill the derivation spinner.
            CarregaDadosItemSelecionado(true);
        }

        private void CarregaComponentesVisuais()
        {
            // The layout must be set before any of the view lookups below.
            SetContentView(Resource.Layout.visao_levantamento_item);
            GetFrameLayout(Resource.Id.cabecalho).Visibility = ViewStates.Visible;

            spn_derivacao = GetCobSpinner(Resource.Id.spn_derivacao);

            edt_estoque = GetEditText(Resource.Id.edt_estoque);

            ibt_gravar = GetImageButton(Resource.Id.ibt_ok);
            ibt_remover = GetImageButton(Resource.Id.ibt_remover);

            ibt_gravar.LongClick += delegate
            {
                ShowToast("Gravar o item", ToastLength.Short);
            };
            ibt_remover.LongClick += delegate
            {
                ShowToast("Excluir o item", ToastLength.Short);
            };

            ibt_gravar.Click += delegate
            {
                AdicionaItem();
            };
            ibt_remover.Click += delegate
            {
                Ldx_AlertDialog.Confirmar("Tem certeza que deseja excluir este item do levantamento?", this, delegate
                {
                    RemoveItem();
                });
            };

            GetImageButton(Resource.Id.ibt_incrementar).Click += delegate
            {
                IncrementaQuantidade(1);
            };
            GetImageButton(Resource.Id.ibt_decrementar).Click += delegate
            {
                IncrementaQuantidade(-1);
            };

            spn_derivacao.ItemSelected += spn_derivacao_ItemSelected;

            // Allows only an unsigned integer of up to 9 digits, which matches the 999999999 cap
            // in IncrementaQuantidade.
            edt_estoque.SetFilters(Ldx_InputFilter.InteiroSemSinal(edt_estoque, 9, "0"));
            // Every edit is written back to the record, so the +/- buttons step from the value the
            // user typed.
            edt_estoque.TextChanged += delegate
            {
                _itemEstoque.Quantidade = LeQuantidadeCampo();
            };

            AddDisposable(spn_derivacao);
            AddDisposable(edt_estoque);
            AddDisposable(ibt_gravar);
            AddDisposable(ibt_remover);
        }

        /// <summary>
        /// Rebuilds the record for the current derivation choice, shows its stored quantity and
        /// hides the remove button when nothing is stored. Pass true to reload the derivation list
        /// first.
        /// </summary>
        private void CarregaDadosItemSelecionado(bool carregaDerivacao)
        {
            if (_lockChange)
                return;

            _lockChange = true;

            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {
                if (carregaDerivacao)
                    CarregaSpinnerDerivacao();

                // With a derivation selected, the product is keyed by product code plus derivation
                // code. Without one, it is keyed by product code only.
                if (spn_derivacao.IsSelected())
                    _itemEstoque = new MD_LevantamentoEstoque(_itemEstoque.Cliente, new MD_Produto(_itemEstoque.Produto.Codigo, spn_derivacao.GetSelectedValue()));
                else
                    _itemEstoque = new MD_LevantamentoEstoque(_itemEstoque.Cliente, new MD_Produto(_itemEstoque.Produto.Codigo));
            }
            else
                GetTableRow(Resource.Id.tbr_derivacao).Visibility = ViewStates.Gone;

            // Setting the text fires TextChanged, which writes the same value back to the record.
            edt_estoque.Text = _itemEstoque.Quantidade.ToString();

            // An empty record has nothing stored to delete, so the remove button is hidden.
            if (_itemEstoque.IsEmpty)
                ibt_remover.Visibility = ViewStates.Gone;
            else
                ibt_remover.Visibility = ViewStates.Visible;

            _lockChange = false;
        }

        private void CarregaSpinnerDerivacao()
        {
            // Derivations offered depend on both the product and the client.
            _DTDERIV = MD_Produto.SelecionaDerivacoes(_itemEstoque.Produto.Codigo, _itemEstoque.Cliente.Codigo);
            spn_derivacao.ConfiguraSpinner(this, Resource.Layout.spinner_definitivo, Resource.Layout.spinner_top, _DTDERIV);
            spn_derivacao.SetDisplayColumn("DSDRV");
            spn_derivacao.SetValueColumn("CDDRV");
        }

        /// <summary>
        /// Returns 0 for a blank field. Otherwise a comma becomes a dot and the text is parsed with
        /// the invariant culture, then rounded to an int: "5,000" gives 5, and "12,6" gives 13.
        /// </summary>
        private int LeQuantidadeCampo()
        {
            string texto = edt_estoque.Text.Trim();
            return texto.Length <= 0 ? 0 : Convert.ToInt32(decimal.Parse(texto.Replace(',', '.'), CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Adds qtd to the quantity, clamps the result to 0..999999999 and writes it back to the
        /// field. Decrementing from 0 gives -1, which is clamped to 0.
        /// </summary>
        private void IncrementaQuantidade(int qtd)
        {
            _itemEstoque.Quantidade += qtd;

            if (_itemEstoque.Quantidade < 0)
                _itemEstoque.Quantidade = 0;
            else if (_itemEstoque.Quantidade > 999999999)
                _itemEstoque.Quantidade = 999999999;

            // Fractional products are shown with 3 decimals and a comma separator, such as
            // "5,000". Non-fractional products are shown with none. LeQuantidadeCampo reads either
            // form back through TextChanged.
            if (_itemEstoque.Produto.IdfQtdeFracionaria)
                edt_estoque.Text = new Ldx_Object(_itemEstoque.Quantidade).DecimalFormat(3).Point2Coma().AsString;
            else
                edt_estoque.Text = new Ldx_Object(_itemEstoque.Quantidade).DecimalFormat(0).Point2Coma().AsString;
        }

        /// <summary>
        /// Saves the form. An empty record is inserted with the user's team and a freshly generated
        /// code, and an existing one is updated. A return above 0 from Insert or Update counts as
        /// success.
        /// </summary>
        private void AdicionaItem()
        {
            // With derivation on, a save is refused until a derivation is picked, because the
            // record is keyed by it.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                if (!spn_derivacao.IsSelected())
                {
                    Ldx_AlertDialog.Alerta("Selecione uma derivação!", this, null);
                    return;
                }

            // Reads the field again instead of trusting the value held on the record.
            _itemEstoque.Quantidade = LeQuantidadeCampo();
            _itemEstoque.DataLevantamento = DateTime.Now;

            if (_itemEstoque.IsEmpty)
            {
                _itemEstoque.Equipe = MDN_GlobalVars.Usuario.Equipe;
                _itemEstoque.Codigo = new MDN_Generator(EN_Generator.INC_TMVSLVCL.ToString()).NextVal();
                if (_itemEstoque.Insert() > 0)
                {
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                        AtualizaNegociacaoDerivacao(true);
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.LEVANTAR_ESTOQUE, ENN_AcaoDireito.INCLUIR, "CLIENTE: " + _itemEstoque.Cliente.Codigo + " - PRODUTO: " + _itemEstoque.Produto.Codigo + " - QTDE: " + _itemEstoque.Quantidade.ToString());
                    ShowToast("Item incluído com sucesso!", ToastLength.Short);
                }
                else
                    Ldx_AlertDialog.Erro("Não foi possível adicionar o item selecionado!", this, null);
            }
            else
            {
                if (_itemEstoque.Update() > 0)
                {
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                        AtualizaNegociacaoDerivacao(true);
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.LEVANTAR_ESTOQUE, ENN_AcaoDireito.EDITAR, "CLIENTE: " + _itemEstoque.Cliente.Codigo + " - PRODUTO: " + _itemEstoque.Produto.Codigo + " - QTDE: " + _itemEstoque.Quantidade.ToString());
                    ShowToast("Item alterado com sucesso!", ToastLength.Short);
                }
                else
                    Ldx_AlertDialog.Erro("Não foi possível editar o item selecionado!", this, null);
            }

            //Fecha o Modulo caso não utilize derivação
            if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {
                // Runs after either branch when derivation is off, returning the product total and
                // closing the screen.
                Intent resultIntent = new Intent();
                resultIntent.PutExtra(INTENT_ES_COD_PRODUTO, _itemEstoque.Produto.Codigo);
                resultIntent.PutExtra(INTENT_S_QTD_ESTOQUE, (int)_itemEstoque.QuantidadeLevantadaProduto());
                base.SetResult(Result.Ok, resultIntent);
                Finish();
            }
        }

        /// <summary>
        /// Deletes the stored record. On success it reloads the form, so the record becomes empty
        /// and the remove button hides. It then either clears the spinner mark (derivation on) or
        /// closes with the new total (derivation off).
        /// </summary>
        private void RemoveItem()
        {
            if (_itemEstoque.DeleteChave())
            {
                bool buscouLocal = false;
                _itemEstoque.QuantidadeLevantadaProduto(ref buscouLocal);
                MDN_GlobalVars.GravaLogModulo(EN_Modulos.LEVANTAR_ESTOQUE, ENN_AcaoDireito.EXCLUIR, "CLIENTE: " + _itemEstoque.Cliente.Codigo + " - PRODUTO: " + _itemEstoque.Produto.Codigo);
                CarregaDadosItemSelecionado(false);
                ShowToast("Item removido com sucesso!", ToastLength.Short);

                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                    AtualizaNegociacaoDerivacao(false);
                else
                {
                    //Fecha o Modulo caso não utilize derivação
                    Intent resultIntent = new Intent();
                    resultIntent.PutExtra(INTENT_ES_COD_PRODUTO, _itemEstoque.Produto.Codigo);
                    resultIntent.PutExtra(INTENT_S_QTD_ESTOQUE, (int)_itemEstoque.QuantidadeLevantadaProduto());
                    base.SetResult(Result.Ok, resultIntent);
                    Finish();
                }
            }
            else
                Ldx_AlertDialog.Erro("Não foi possível remover o item!", this, null);
        }

        /// <summary>
        /// Finds the spinner row for the current derivation code and rewrites its label with a
        /// check mark. For example, add=true with description "AZUL" gives "[X] AZUL", and
        /// add=false gives "[  ] AZUL". It then refreshes the spinner and reloads the record.
        /// </summary>
        private void AtualizaNegociacaoDerivacao(bool add)
        {
            // The derivation code is placed inside quotes in the filter expression, so it must not
            // contain a quote.
            _DTDERIV.Locate("CDDRV = '" + _itemEstoque.Produto.CodDerivacao + "'");
            _DTDERIV.Edit();
            _DTDERIV.FieldByName("DSDRV").AsString = "[" + (add ? "X" : "  ") + "] " + _itemEstoque.Produto.DescricaoDerivacao;
            _DTDERIV.Post();
            spn_derivacao.NotifyDataSetChanged();
            // Reloads without refetching the list, so the edited label and the current selection
            // are kept.
            CarregaDadosItemSelecionado(false);
        }

        #endregion
    }
}
